/*
 * Lists the process names found in the project file named in the settings and keeps the saved
 * current process consistent with that list. Refresh runs once from the constructor and can be
 * called again later. Each run clears Processes, refills it through the convertor, corrects
 * Settings.Default.CurrentProcess, and then raises a change for SelectPrompt so the label follows
 * the new count.
 */
using BluePrismCnv.Business.Sherpa;
using Helpers;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Universal;
using Universal.UI;

namespace BluePrismCnv.ViewModels;

public class BluePrismProcessesViewModel : BaseViewModel<ConvertViewModel>
{
    private readonly IConvertor _convertor;

    public BluePrismProcessesViewModel(IConvertor convertor)
    {
        _convertor = convertor;
        Refresh();
    }

    public ObservableCollection<string> Processes { get; } = [];

    public void Refresh()
    {
        Processes.Clear();
        try
        {
            // When the project file does not exist, the list stays empty and CurrentProcess keeps
            // its saved value.
            if (File.Exists(Settings.Default.BluePrismProjectFile))
            {
                // refill processes list

                string projectFile = Settings.Default.BluePrismProjectFile;
                // A property cannot be passed by ref, so the setting is copied into a local first;
                // whatever the call leaves in that local is not written back to the settings.
                IEnumerable<string> processNames = _convertor.GetBluePrismProcessesNames(ref projectFile);

                foreach (string process in processNames)
                {
                    Processes.Add(process);
                }

                // устанавливаем процесс, если в настройках он отсутствует, или нет процессов, или найденные процессы не включают сохраненный 
                if (!processNames.Contains(Settings.Default.CurrentProcess))
                {
                    // When the saved name is not among those found, the first name becomes
                    // current, or null when none were found.
                    Settings.Default.CurrentProcess = processNames.FirstOrDefault();
                }
                else if (processNames.Count() == 0)
                {
                    Settings.Default.CurrentProcess = string.Empty;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure clears the current process and shows the full exception chain in a
            // message box owned by the main window, invoked on the UI thread.
            Settings.Default.CurrentProcess = string.Empty;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, ex.ToStringWithInners(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            });
        }
        finally
        {
            // Raised in finally so the prompt is refreshed after success, failure or a missing
            // file alike.
            OnPropertyChanged(nameof(SelectPrompt));
        }
    }

    /// <summary>
    /// For example, three processes give "Choose a process (3):", while zero or one give
    /// "Process:".
    /// </summary>
    public string SelectPrompt => Processes.Count() > 1 ? $"Choose a process ({Processes.Count()}):" : "Process:";
}

/*
 * Shows the text carried by a DuplicatesResultMessage and offers three actions: save that text to
 * a file, return to the main page, or close the application. The constructor subscribes to the
 * messenger. Each received message replaces LogText, which the save command later reads.
 */
using BluePrismCnv.Infrastructure;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Helpers;
using System;
using System.IO;
using System.Windows;
using Universal.UI;

namespace BluePrismCnv.ViewModels;

public class DuplicatesMapResultsViewModel : BaseViewModel<DuplicatesMapResultsViewModel>
{
   public const string DefaultTitle = "Duplicates Mapping Results page";

   private readonly INavigationService _navigationService;

   public DuplicatesMapResultsViewModel(INavigationService navigationService)
   {
      _navigationService = navigationService;

      // Subscribe for the DuplicatesResultMessage
      WeakReferenceMessenger.Default.Register<DuplicatesResultMessage>(this, (r, m) => { LogText = m.Value; });
   }


   public IRelayCommand SaveCommand { get; } = new RelayCommand(() =>
   {
      var dialog = new Microsoft.Win32.SaveFileDialog()
                   {
                      FileName = "diagramDuplicatesMap.txt",
                      InitialDirectory = Path.Combine(FileHelper.ExeFolder, "app_data"),
                      DefaultExt = ".txt",
                      Filter = "Text documents (.txt)|*.txt",
                   };

      // Cancelling the dialog returns false, so nothing is written.
      if (dialog.ShowDialog() == true)
      {
         File.WriteAllText(dialog.FileName, _this.LogText);
      }
   });

   public IRelayCommand RestartCommand { get; } = new RelayCommand(() => _this._navigationService.NavigateToView("MainPage"));

   public IRelayCommand FinishCommand { get; } = new RelayCommand(() => Application.Current.Shutdown());

   private string _logText = string.Empty;
   public string LogText
   {
      get => _logText;
      private set
      {
         // The ordinal comparison skips the change notification when identical text arrives again.
         if (string.Equals(_logText, value, StringComparison.Ordinal)) { return; }
         _logText = value;
         OnPropertyChanged();
      }
   }
}

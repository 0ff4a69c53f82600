/*
 * Drives the last step of a Blue Prism to Sherpa conversion: the user picks a result folder,
 * starts the conversion, watches its progress and can cancel it. ConvertCommand resets the four
 * stage properties, then runs the update check, the convertor, HTML log creation and navigation on
 * a worker task. Every change the UI sees from that task goes through the dispatcher or the
 * weak-reference messenger. The progress value and the cancellation object are shared between that
 * task and the commands. The finally block always resets progress, the title and IsConverting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using SherpaCore.Models;

using Xceed.Wpf.Toolkit;

using BluePrismCnv.Business;
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Infrastructure;
using BluePrismCnv.Models;
using BluePrismCnv.Properties;
using BluePrismCnv.Views;

using Helpers;

using Universal.UI;

using Application = System.Windows.Application;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
using StageEm = BluePrismCnv.Views.StageEm;

namespace BluePrismCnv.ViewModels;

using static Helper;
using static FileHelper;


/// <summary>
/// Commands and bindable state for the result-folder page. Each stage property moves from Inactive
/// to Working to Done as the convertor fires its start and end callbacks.
/// </summary>
public class ChooseResultFolderAndConvertingViewModel : BaseViewModel<ChooseResultFolderAndConvertingViewModel>
{
    const string defaultTitle = "Сhoose result folder page";
    /// <summary>
    /// Fractions of the taskbar progress bar. They are reached in order: 0.25 when conversion
    /// starts, 0.6 after arrangement, 0.85 when saving starts, 0.9 after saving, then 1.0 once
    /// Convert returns.
    /// </summary>
    const double PROGRESS_START = 0.25;
    const double PROGESS_ARRANGEMENT_DONE = 0.6;
    const double PROGESS_SAVE = 0.85;
    const double PROGESS_SAVE_DONE = 0.9;
    private readonly INavigationService _navigationService;
    private readonly IConvertor _convertor;
    private readonly UpdateAppChecker.IUpdateChecker _updateChecker;
    private bool _HasErrorSherpaProjectFolder;
    private double _progressValue = 0;
    /// <summary>
    /// Null until the first ConvertCommand run. Each run replaces it with a new instance, and
    /// CanCancel reads it.
    /// </summary>
    private ICancellation? _cancellation = null;
    private bool _IsConverting;
    private StageEm _ConvertStage = StageEm.Inactive;
    private StageEm _LinkStage = StageEm.Inactive;
    private StageEm _ArrangementStage = StageEm.Inactive;
    private StageEm _SaveStage = StageEm.Inactive;


    /// <summary>
    /// The commands are created before the injected services are stored in fields. Their lambdas
    /// only read those fields when invoked, so this order has no effect.
    /// </summary>
    public ChooseResultFolderAndConvertingViewModel(INavigationService navigationService, 
                                                    IConvertor convertor, 
                                                    UpdateAppChecker.IUpdateChecker updateChecker,
                                                    CleanObjFilesDecisionVM cleanObjFilesDecisionVM)
    {
        Title = defaultTitle;


        // Opens a folder picker seeded from the saved ResultFolder. Only an OK result overwrites
        // the setting.
        SetSherpaProjectFolderCommand = new RelayCommand(
            () =>
            {
                using var folderDialog = new FolderBrowserDialog();
                var folder = Settings.Default.ResultFolder;
                folderDialog.SelectedPath = FileHelper.GetInitialFolderForFolder(ref folder);

                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Default.ResultFolder = folderDialog.SelectedPath;
                    // CanConvert depends on ResultFolder, so bound controls must be told to
                    // re-evaluate it.
                    _this.OnPropertyChanged(nameof(CanConvert));
                }
            }
        );

        // Goes back through the injected navigation service.
        BackCommand = new RelayCommand(
            () =>
            {
                _this._navigationService.GoBack();
            }
        );

        // The command parameter is the child window that asks whether obj files should be cleaned.
        // It is captured for the decision callback below.
        ConvertCommand = new RelayCommand<ChildWindow>(
            (cleanObjFilesDecisionWin) =>
            {
                // Clears the stage markers left by an earlier run before the new one starts.
                _this.ConvertStage = _this.LinkStage = _this.ArrangementStage = _this.SaveStage = StageEm.Inactive;
                // The cancellation is created with a callback that throws
                // OperationCanceledException. The catch block below handles that exception by
                // showing the collected log messages.
                _this._cancellation = ICancellation.Create(() => throw new OperationCanceledException());
                _this.OnPropertyChanged(nameof(CanCancel));
                _this.IsConverting = true;
                WeakReferenceMessenger.Default.Send(new UpdateTitleMessage("Converting"));
                _this._progressValue = 0;
                // _progressValue is zeroed first, because _incProgressValue only raises the value.
                // Without the reset, a second run would stay at the last run's 1.0.
                _this._incProgressValue(PROGRESS_START);
                // Every log message from the convertor goes into this set. It feeds the HTML log
                // on success and the error box on cancellation.
                var logSet = new HashSet<LogMessage>();

                // The conversion runs off the UI thread. That is why each stage update and dialog
                // below is marshalled through Application.Current.Dispatcher.Invoke.
                Task.Factory.StartNew(async () =>
                {
                    var stats = new ConvertStatistics();

                    try
                    {
                        ConvertResult? res = null;

                        // check update
                        var isUpToDate = await _this._updateChecker.CheckForUpdate();
                        // When the update check reports the app is outdated, the run stops here.
                        // No conversion happens, but the finally block still resets progress, the
                        // title and IsConverting.
                        if (isUpToDate == false)
                            return;

                        stats.Start();

                        // Maps each convertor phase to a stage property. Arrangement and Save also
                        // raise the progress bar at their boundaries.
                        var startEnd = new ProgessCallback(
                                Convert: new StartEndCallback(
                                    () => Application.Current.Dispatcher.Invoke(() => _this.ConvertStage = StageEm.Working),
                                    () => Application.Current.Dispatcher.Invoke(() => _this.ConvertStage = StageEm.Done)
                                ),
                                Link: new StartEndCallback(
                                    () => Application.Current.Dispatcher.Invoke(() => _this.LinkStage = StageEm.Working),
                                    () => Application.Current.Dispatcher.Invoke(() => _this.LinkStage = StageEm.Done)
                                ),
                                Arrangement: new StartEndCallback(
                                    () => Application.Current.Dispatcher.Invoke(() => _this.ArrangementStage = StageEm.Working),
                                    () =>
                                    {
                                        _this._incProgressValue(PROGESS_ARRANGEMENT_DONE);
                                        Application.Current.Dispatcher.Invoke(() => _this.ArrangementStage = StageEm.Done);
                                    }
                                ),
                                Save: new StartEndCallback(
                                    () =>
                                    {
                                        _this._incProgressValue(PROGESS_SAVE);
                                        Application.Current.Dispatcher.Invoke(() => _this.SaveStage = StageEm.Working);
                                    },
                                    () =>
                                    {
                                        _this._incProgressValue(PROGESS_SAVE_DONE);
                                        Application.Current.Dispatcher.Invoke(() => _this.SaveStage = StageEm.Done);
                                    }
                                )
                            );

                        // Conversion options are read from the user settings at the moment the run
                        // starts.
                        var settings = new ConvertSettings(
                                IsCleanFolder: Settings.Default.IsCleanProjectResultFolder,
                                IsCollapsedToDoContainers: Settings.Default.IsCollapsedToDoContainers,
                                IsAddStopForToDoContainers: Settings.Default.IsAddStopForToDoContainers,
                                IsOuterXmlAsToDoName: Settings.Default.IsOuterXmlAsToDoName,
                                LibraryFolder: Settings.Default.ObjectsLibraryFolder,
                                VBOFolder: Settings.Default.VBOFolder,
                                DllFolder: Settings.Default.ExternalDllsFolder,
                                PoliticsPaths: PoliticsHelper.ActualPoliticsPaths,
                                CleanObjFilesDecisionCallback: async (objPath) =>
                                {
                                    _this.CleanObjFilesDecisionVM.ObjectPath = objPath;
                                    
                                    // When ForAllDecision is set, the window's earlier
                                    // DialogResult is reused without showing the dialog again.
                                    // Otherwise the dialog is shown for this object path. In both
                                    // cases only an explicit true counts as yes.
                                    return _this.CleanObjFilesDecisionVM.ForAllDecision
                                        ? cleanObjFilesDecisionWin.DialogResult == true
                                        : (await cleanObjFilesDecisionWin.ShowDialogAsync()) == true;
                                }
                            );
                        // Log messages are added to logSet through the callback. Cancellation and
                        // stage callbacks are passed in with the statistics collector.
                        res = _this._convertor.Convert(Settings.Default.BluePrismProjectFile
                                                    , Settings.Default.CurrentProcess
                                                    , Settings.Default.ResultFolder
                                                    , in settings
                                                    , (level, page, message, stage) => logSet.Add(new(level, page, message, stage))
                                                    , _this._cancellation, startEnd
                                                    , stats);
                        // Forces the bar to full once Convert returns, then waits 100 ms before
                        // building the log and navigating.
                        _this._incProgressValue(1.0);
                        await Task.Delay(100);


                        string? logFilePath = null;

                        // A null result skips the log, so logFilePath stays null. The result page
                        // is still shown, and its message then carries nulls.
                        if (res is not null)
                        {
                            string? projectFolder = Path.GetDirectoryName(res.SherpaProjectFilePath);
                            var duration = stats.Done();
                            string? statisticsText = stats.ToText(duration);
                            logFilePath = HtmlLogHelper.CreateLog(logSet, statisticsText, projectFolder);

                            if (Settings.Default.IsOpenLogInBrowser)
                            {
                                Process.Start(new ProcessStartInfo(logFilePath)
                                {
                                    UseShellExecute = true,
                                    Verb = "open"
                                });
                            }
                        }
                        // Explorer is only opened when the setting is on and the produced project
                        // file exists on disk.
                        if (Settings.Default.IsOpenFolderAfterConvert
                            && res != null
                            && File.Exists(res.SherpaProjectFilePath))
                        {
                            var filePath = res.SherpaProjectFilePath;
                            Explorer.OpenFolderAndSelectItem(ref filePath);
                        }

                        // Navigation and the result message both run on the UI thread. The message
                        // carries the project file path and the log path, either of which can be
                        // null.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _this._navigationService.NavigateToView("ResultPage");
                            WeakReferenceMessenger.Default.Send(new ConvertResultMessage((res?.SherpaProjectFilePath, logFilePath, null)));
                        });
                    }
                    catch (OperationCanceledException)
                    {
                        // Joins every collected message, one per line. If nothing was logged
                        // before cancellation, no dialog is shown.
                        string? errorMessage = string.Join(Environment.NewLine, logSet.Select(x => x.Message));
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(Application.Current.MainWindow, errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is shown with its inner exceptions included.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(Application.Current.MainWindow, ex.ToStringWithInners(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                    }
                    finally
                    {
                        // Runs on every exit path, including the early return after the update
                        // check. It zeroes the taskbar progress and restores the page title.
                        stats.Done();
                        _this._progressValue = 0;
                        WeakReferenceMessenger.Default.Send(new TaskbarProgessMessage(_this._progressValue));
                        Application.Current.Dispatcher.Invoke(() => WeakReferenceMessenger.Default.Send(new UpdateTitleMessage("Results page")));
                        _this.IsConverting = false;
                    }
                });


            }
        );

        _navigationService = navigationService;
        _convertor = convertor;
        _updateChecker = updateChecker;
        CleanObjFilesDecisionVM = cleanObjFilesDecisionVM;
    }




    public string Title { get; }
    /// <summary>
    /// The setter raises CanConvert as well as its own name, because CanConvert depends on this
    /// flag.
    /// </summary>
    public bool HasErrorSherpaProjectFolder
    {
        get => _HasErrorSherpaProjectFolder;
        set
        {
            if (_HasErrorSherpaProjectFolder == value) return;
            _HasErrorSherpaProjectFolder = value;

            OnPropertyChanged(nameof(CanConvert));
            OnPropertyChanged(nameof(HasErrorSherpaProjectFolder));
        }
    }
    public CleanObjFilesDecisionVM CleanObjFilesDecisionVM { get; }


    /// <summary>
    /// Conversion is blocked when the folder has an error flag, or when the result folder equals
    /// the folder of the Blue Prism project file. For example, a project at C:\bp\proj.bpr with
    /// result folder C:\bp gives false. Both paths go through NormalizePath before comparing.
    /// </summary>
    public bool CanConvert
        => !HasErrorSherpaProjectFolder
        && NormalizePath(Settings.Default.ResultFolder) != NormalizePath(Path.GetDirectoryName(Settings.Default.BluePrismProjectFile) ?? "");
    public IRelayCommand SetSherpaProjectFolderCommand { get; }
    public IRelayCommand BackCommand { get; }
    public IRelayCommand ConvertCommand { get; }

    /// <summary>
    /// Progress is monotonic, because Math.Max keeps the larger value. For example, at 0.6 a call
    /// with 0.25 leaves 0.6 and sends 0.6 again. Each call sends a taskbar message.
    /// </summary>
    void _incProgressValue(in double newValue) => WeakReferenceMessenger.Default.Send(new TaskbarProgessMessage(_progressValue = System.Math.Max(_progressValue, newValue)));

    /// <summary>
    /// False before any run and after Cancel has been requested. True while a fresh cancellation is
    /// pending.
    /// </summary>
    public bool CanCancel => !(_cancellation is null || _cancellation.IsCancellationRequested);

    /// <summary>
    /// Each property setter below raises PropertyChanged only when the value actually changes.
    /// </summary>
    public bool IsConverting { get => _IsConverting; private set { if (_IsConverting == value) return; _IsConverting = value; OnPropertyChanged(nameof(IsConverting)); } }
    public StageEm ConvertStage { get => _ConvertStage; private set { if (_ConvertStage == value) return; _ConvertStage = value; OnPropertyChanged(nameof(ConvertStage)); } }
    public StageEm LinkStage { get => _LinkStage; private set { if (_LinkStage == value) return; _LinkStage = value; OnPropertyChanged(nameof(LinkStage)); } }
    public StageEm ArrangementStage { get => _ArrangementStage; private set { if (_ArrangementStage == value) return; _ArrangementStage = value; OnPropertyChanged(nameof(ArrangementStage)); } }
    public StageEm SaveStage { get => _SaveStage; private set { if (_SaveStage == value) return; _SaveStage = value; OnPropertyChanged(nameof(SaveStage)); } }



    /// <summary>
    /// Requests cancellation on the current run's object through _this, then refreshes CanCancel so
    /// the cancel control can disable itself.
    /// </summary>
    public IRelayCommand CancelCommand { get; } = new RelayCommand(
        () =>
        {
            _this._cancellation!.Cancel();
            _this.OnPropertyChanged(nameof(CanCancel));
        }
    );
}

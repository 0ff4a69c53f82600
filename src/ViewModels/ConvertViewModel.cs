/*
 * Drives the conversion screen: the user picks a Blue Prism project file, a result folder and a
 * set of politics, and the code then runs a conversion or a statistics pass on a background task.
 * Settings.Default is the shared state. The dialogs and commands write it, and CanConvert and both
 * workers read it. During a conversion, four start/end callback pairs move the stage properties on
 * the UI thread and push monotonic taskbar progress through the messenger. Each run creates a
 * fresh cancellation object, which CancelCommand needs. LoadedCommand must run before a conversion
 * ends, because it captures the WebView2 that shows the HTML log written next to the result
 * project.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BluePrismCnv.Business;
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Business.Presentations.Models;
using BluePrismCnv.Models;
using BluePrismCnv.Properties;
using BluePrismCnv.Views;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Helpers;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using SherpaCore.Models;
using Universal.UI;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using CtWindow = Xceed.Wpf.Toolkit.ChildWindow;
using Msg = Xceed.Wpf.Toolkit.MessageBox;
using WinDialog=System.Windows.Forms.FolderBrowserDialog;
using SearchOption =System.IO.SearchOption;
using StageEm = BluePrismCnv.Views.StageEm;
using static Helpers.Helper;
using Application = System.Windows.Application;
using BluePrismCnv.Infrastructure;
using static Helpers.StringExtentions;

namespace BluePrismCnv.ViewModels;

public class ConvertViewModel(
    IConvertor convertor,
    OptionsViewModel optionsViewModel,
    BluePrismProcessesViewModel processesViewModel,
    CleanObjFilesDecisionVM cleanObjFilesDecisionVM
  )
  : BaseViewModel<ConvertViewModel>
{
  /// <summary>
  /// The converter does the real work; this view model only gathers settings, wires callbacks and
  /// reports the outcome.
  /// </summary>
  private readonly IConvertor _convertor = convertor;
  private readonly OptionsViewModel _optionsViewModel = optionsViewModel;
  /// <summary>
  /// Refreshed whenever a new project file is chosen or typed, so its list of processes matches
  /// Settings.Default.BluePrismProjectFile.
  /// </summary>
  private readonly BluePrismProcessesViewModel _processesViewModel = processesViewModel;

  /// <summary>
  /// Built once when the instance is created; later changes to the available politics are not
  /// picked up.
  /// </summary>
  public ObservableCollection<PoliticVM> PoliticsVm { get; } = _CreatePoliticsVm();

  private static ObservableCollection<PoliticVM> _CreatePoliticsVm()
  {
    // Each politic from GetPolitics starts selected only when its Name appears in this initial
    // list.
    IEnumerable<string> selected = PoliticsHelper.InitActualPolitics();
    return new(
        from nd in PoliticsHelper.GetPolitics()
        let isSelected = selected.Contains(nd.Name)
        select new PoliticVM(nd, isSelected)
    );
  }

  public string SelectedPolitics =>
      _SelectedPoliticsNames().Count == 0 ? "<none>"
      : String.Join(", ", _SelectedPoliticsNames());
  private List<string> _SelectedPoliticsNames() =>
      PoliticsVm.Where(x => x.IsSelected).Select(x => x.Name).ToList();


  public IRelayCommand PoliticsSelectionChangedCommand { get; } =
      new RelayCommand(() =>
      {
        string politics= _this.SelectedPolitics;
        Settings.Default.SelectedPolitics = politics == "<none>" ? "" : _this.SelectedPolitics;
        _this.OnPropertyChanged(nameof(_this.SelectedPolitics));
      });

  /// <summary>
  /// Toggles the drop-down on each click and ignores a null parameter.
  /// </summary>
  public IRelayCommand PoliticsContentClickCommand { get; } = 
      new RelayCommand<DropDownButton>(ddButton =>
      { if (ddButton != null) 
          { 
          ddButton.IsOpen = !ddButton.IsOpen;
          }
      });

  /// <summary>
  /// Constant, so any binding to it never sees true.
  /// </summary>
  public bool IsStatisticsOnly => false;

  public CleanObjFilesDecisionVM CleanObjFilesDecisionVM { get; } = cleanObjFilesDecisionVM;

  [Notify(leadTo: nameof(CanConvert))]
  public bool HasErrorBluePrismProjectFile { get; set; } = false;
  
  [Notify(leadTo: nameof(CanConvert))]
  public bool HasErrorSherpaProjectFolder  { get; set; } = false;
  
  /// <summary>
  /// Conversion is allowed only when all of these hold: no input errors here or on the options
  /// screen, a process is chosen, and the result folder differs from the project file's folder
  /// after both are normalized. GetDirectoryName returns null for a null or root path, so the ??
  /// keeps the comparison on strings.
  /// </summary>
  public bool CanConvert =>
      !HasErrorBluePrismProjectFile &&
      !HasErrorSherpaProjectFolder &&
      FileHelper.NormalizePath(Settings.Default.ResultFolder)
      != FileHelper.NormalizePath(Path.GetDirectoryName(Settings.Default.BluePrismProjectFile) ?? "") &&
      !_optionsViewModel.HasErrorObjectsLibraryFolder &&
      !_optionsViewModel.HasErrorVBOFolder &&
      !_optionsViewModel.HasErrorExternalDllsFolder &&
      !string.IsNullOrWhiteSpace(Settings.Default.CurrentProcess);
      

  [Notify]
  public Uri LogFileUri { get; set; } = new (new Uri("file://"), "C:\\VS\\rpa\\log\\log.html");

  /// <summary>
  /// Captures the view's WebView2 so the conversion worker can later point it at the generated log
  /// file.
  /// </summary>
  public IRelayCommand LoadedCommand { get; } =
    new RelayCommand<ConvertControl>(view => _this.logWebView2 = view.logWebView);

  private WebView2 logWebView2 = null;

  public IRelayCommand RaiseCanConvertChangedCommand { get; } =
    new RelayCommand(() => _this.OnPropertyChanged(nameof(_this.CanConvert)));

  public IRelayCommand SetBluePrismProjectFileCommand { get; } =
    new RelayCommand(() =>
    {
      // Starts in a folder derived from the current project file and offers only .bpprocess and
      // .bprelease files.
      OpenFileDialog dlg = new OpenFileDialog
      {
          InitialDirectory = FileHelper.GetInitialFolderForFile(Settings.Default.BluePrismProjectFile),
          Filter = "BluePrism project|*.bpprocess;*.bprelease"
      };
      // On cancel nothing changes. On accept the process list is reloaded before CanConvert is
      // re-evaluated, since CanConvert depends on the chosen process.
      if (dlg.ShowDialog() == true)
      {
          Settings.Default.BluePrismProjectFile = dlg.FileName;
          _this._processesViewModel.Refresh();
          _this.OnPropertyChanged(nameof(_this.CanConvert));
      }
    });
  public IRelayCommand BluePrismProjectFileChangedCommand { get; }
    = new  RelayCommand<TextChangedEventArgs>(e =>
    {
      // Refreshes only when the typed text names an existing file, so partial paths typed
      // character by character do not trigger reloads. The cast assumes the event comes from a
      // TextBox.
      if(e !=null && File.Exists(((TextBox)e.Source).Text))
      {
        _this._processesViewModel.Refresh();
      }
    });

  public IRelayCommand SetSherpaProjectFolderCommand { get; } =
    new RelayCommand(() =>
    {
      // The WinForms folder dialog is disposable, hence the using declaration.
      using var dlg = new WinDialog
      {
        SelectedPath = FileHelper.GetInitialFolderForFolder(Settings.Default.ResultFolder)
      };
      if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        Settings.Default.ResultFolder = dlg.SelectedPath;
        _this.OnPropertyChanged(nameof(_this.CanConvert));
      }
    });

  public IRelayCommand ExpandAllCommand { get; } =
    new RelayCommand<TreeView>(tv =>
    {
      // Only top-level items whose containers have already been generated are expanded.
      // ContainerFromItem gives null otherwise, and the ?. skips them.
      foreach (var item in tv.Items)
      {
          (tv.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem)?.ExpandSubtree();
      }
    });
  public IRelayCommand CollapseAllCommand { get; } =
    new RelayCommand<TreeView>(tv => tv.SetExpansion(false));

  public IRelayCommand ConvertCommand { get; } =
    new RelayCommand<ConvertParameter>(async parameter =>
    {
      // Every stage is reset before the run, so indicators left from a previous conversion do not
      // show through.
      _this.ConvertStage = _this.LinkStage = _this.ArrangementStage = _this.SaveStage = StageEm.Inactive;

      // A new cancellation object for each run. Its callback throws OperationCanceledException,
      // which the worker's first catch swallows so a cancelled run ends without an error box.
      _this._cancellation = ICancellation.Create(() => throw new OperationCanceledException());
      _this.OnPropertyChanged(nameof(_this.CanCancel));
      _this.IsConverting = true;

      // Clearing ForAllDecision makes the first object-file question of this run show the dialog
      // again instead of reusing the last answer.
      _this.CleanObjFilesDecisionVM.ForAllDecision = false;
      _this.CleanObjFilesDecisionVM.ObjectPath = ""; //for correct vm update and win hide at first
      
      TextBlock logTextBlock = parameter.Log;
      CtWindow? cleanObjFilesDecisionWin = parameter.CleanObjFilesDecisionWin;

      logTextBlock.Inlines.Clear();

      // Filled from the converter's log callback on the worker thread. Entries that compare equal
      // are stored once.
      HashSet<LogMessage> logSet = new ();
    
      _this._progressValue = 0d;
      // Progress only rises through _incProgressValue. The sequence is .25 here, .6 when
      // arrangement ends, .85 when saving starts, .9 when saving ends, and 1 after Convert
      // returns.
      _this._incProgressValue(.25d);

      await Task
            .Factory
            .StartNew(
                async () =>
                {
                    ConvertStatistics convertStatistics = new ();
                    convertStatistics.Start();

                    try
                    {
                        // The four callback pairs map in order to the convert, link, arrangement
                        // and save stages. They run on the worker, so each stage change is
                        // marshalled through the dispatcher because the stage properties feed the
                        // UI.
                        ProgessCallback progessCallback =
                          new ProgessCallback
                          (
                              new StartEndCallback(
                                  Start: () =>
                                           Application.Current.Dispatcher.Invoke(() =>
                                                                                    _this.ConvertStage = StageEm.Working),
                                  End: () =>
                                           Application.Current.Dispatcher.Invoke(() =>
                                                                                    _this.ConvertStage = StageEm.Done)
                              ),
                              new StartEndCallback(
                                  Start: () =>
                                           Application.Current.Dispatcher.Invoke(() =>
                                                                                    _this.LinkStage = StageEm.Working),
                                  End: () =>
                                           Application.Current.Dispatcher.Invoke(() =>
                                                                                    _this.LinkStage = StageEm.Done)
                              ),
                              new StartEndCallback(
                                  Start: () =>
                                           Application.Current.Dispatcher.Invoke(() =>
                                                                                    _this.ArrangementStage = StageEm.Working),
                                  End: () =>
                                  {
                                        _this._incProgressValue(.6d);
                                        Application.Current.Dispatcher.Invoke(() =>
                                                                                _this.ArrangementStage = StageEm.Done);
                                  }
                              ),
                              new StartEndCallback(
                                  Start: () =>
                                         {
                                             _this._incProgressValue(.85d);
                                             Application.Current.Dispatcher.Invoke(() =>
                                                                                     _this.SaveStage = StageEm.Working);
                                         },
                                  End: () =>
                                       {
                                         _this._incProgressValue(.9d);
                                         Application.Current.Dispatcher.Invoke(() =>
                                                                                 _this.SaveStage = StageEm.Done);
                                       }
                              )
                          );
                        // The last argument answers, for each object path, whether its files
                        // should be cleaned. With ForAllDecision set, the window's previous
                        // DialogResult is reused without showing it again. Otherwise the dialog is
                        // awaited, and anything other than true counts as no.
                        ConvertSettings convertSettings = new ConvertSettings(
                            Settings.Default.IsCleanProjectResultFolder,
                            Settings.Default.IsCollapsedToDoContainers,
                            Settings.Default.IsAddStopForToDoContainers,
                            Settings.Default.IsOuterXmlAsToDoName,
                            Settings.Default.ObjectsLibraryFolder,
                            Settings.Default.VBOFolder,
                            Settings.Default.ExternalDllsFolder,
                            PoliticsHelper.ActualPoliticsPaths,
                            async objPath =>
                            {
                              _this.CleanObjFilesDecisionVM.ObjectPath = objPath;
                              return _this.CleanObjFilesDecisionVM.ForAllDecision ?
                                        cleanObjFilesDecisionWin.DialogResult == true :
                                        await cleanObjFilesDecisionWin.ShowDialogAsync() == true;
                            }
                            );
                        // Convert is called synchronously on this worker thread and reports
                        // through logSet, the cancellation object, the stage callbacks and
                        // convertStatistics.
                        ConvertResult? convertResult = _this._convertor.Convert
                        (
                            Settings.Default.BluePrismProjectFile,
                            Settings.Default.CurrentProcess,
                            Settings.Default.ResultFolder,
                            in convertSettings,
                            (level, page, message, stage) => logSet.Add(new LogMessage(level, page, message, stage)),
                            _this._cancellation,
                            progessCallback,
                            convertStatistics
                        );

                        _this._incProgressValue(1d);
                        await Task.Delay(100); // time for logging last message

                        // Accumulates this run's statistics into a shared file in the application
                        // data folder.
                        GlobalStatistics.Update(convertStatistics, Path.Combine(SherpaCore.AppData.AppDatasFolder, "_global_stat.txt"));
                        convertStatistics.Done();
                        // A null result skips both the HTML log and opening the folder. The log
                        // file is written into the folder of the produced project file and shown
                        // in the captured WebView2 on the UI thread.
                        if(convertResult!=null)
                        {
                            var projDir =Path.GetDirectoryName(convertResult.SherpaProjectFilePath);
                            var statisticsString =  convertStatistics.ToText(convertStatistics.ElapsedTime);
                            var logFilePath = HtmlLogHelper.CreateLog(logSet, statisticsString, saveFolderPath: projDir);
                            Application.Current.Dispatcher.Invoke(() =>
                              _this.logWebView2.Source = new Uri(new Uri("file://"), logFilePath)
                            );
                        }
                        // Explorer opens only when the setting is on and the project file really
                        // exists on disk.
                        if(convertResult!=null && Settings.Default.IsOpenFolderAfterConvert && File.Exists(convertResult.SherpaProjectFilePath))
                        {
                          Explorer.OpenFolderAndSelectItem(convertResult.SherpaProjectFilePath);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception x)
                    {
                        // Any other failure is shown on the UI thread with the text of all inner
                        // exceptions.
                        Application.Current.Dispatcher.Invoke(() =>
                            Msg.Show(Application.Current.MainWindow, x.ToStringWithInners(), @"Error", MessageBoxButton.OK, MessageBoxImage.Error)
                        );
                    }
                    finally
                    {
                        convertStatistics.Done();
                        // Reset directly rather than through _incProgressValue, whose Math.Max
                        // would keep the value at 1. Zero is then sent so the taskbar indicator
                        // clears.
                        _this._progressValue = 0d;
                        WeakReferenceMessenger.Default.Send(new TaskbarProgessMessage(_this._progressValue));
                        _this.IsConverting = false;
                    }
                }
            );
    });

  /// <summary>
  /// Runs without a progress bar or stage updates. The task is not awaited, so the command returns
  /// at once.
  /// </summary>
  public IRelayCommand CollectStatisticsCommand { get; } =
      new RelayCommand<System.Windows.Controls.TextBlock>(logTextBlock =>
      {
        _this._cancellation = ICancellation.Create(() => throw new OperationCanceledException());
        _this.OnPropertyChanged(nameof(_this.CanCancel));
        _this.IsConverting = true;

        logTextBlock.Inlines.Clear();
        _ = Task.Factory.StartNew(() =>
        {
          Stopwatch sw = Stopwatch.StartNew();
          try
          {
            HashSet<LogMessage> logSet = [];
            Statistics statistics = new();
            _this._convertor.CollectStatistics(
              Settings.Default.BluePrismProjectFile,
              Settings.Default.CurrentProcess,
              (level, page, message, stage) => logSet.Add(new LogMessage(level, page, message, stage)),
              _this._cancellation,
              statistics
              );
            logSet.Add(new LogMessage(MsgLevelEm.INFO, "", $"Done! Elapsed time: {sw.Elapsed.ToString(@"hh\:mm\:ss")}."));
            logSet.Add(new LogMessage(MsgLevelEm.INFO, "", $"{Replicate(Environment.NewLine, 2)}-----------------{Replicate(Environment.NewLine, 2)}"));
            logSet.Add(new LogMessage(MsgLevelEm.INFO, "", $"Statistics:{Replicate(Environment.NewLine, 2)}"));
            logSet.Add(new LogMessage(MsgLevelEm.ToDo, "", statistics.ToText()));

            // The whole log is written into the TextBlock at once on the UI thread, only when
            // collection succeeded.
            Application.Current.Dispatcher.Invoke(() => LogHelper.AddMessagesToLog(in logTextBlock, logSet)); 
          }
          catch (OperationCanceledException)
          {
          }
          catch (Exception x)
          {
              Application.Current.Dispatcher.Invoke(() =>
                Msg.Show(Application.Current.MainWindow, x.ToStringWithInners(), @"Error", MessageBoxButton.OK, MessageBoxImage.Error)
              );
          }
          finally
          {
              sw.Stop();
              _this.IsConverting = false;
          }
              });
      });

  /// <summary>
  /// Keeps progress monotonic by taking the larger value. For example, at .6 a call with .25 leaves
  /// .6, and the unchanged value is still re-sent to the taskbar.
  /// </summary>
  private void _incProgressValue(in double newValue)
  {
    _progressValue = Math.Max(_progressValue,  newValue);
    WeakReferenceMessenger.Default.Send(new TaskbarProgessMessage(_progressValue));
  }

  private double _progressValue = 0d;

  /// <summary>
  /// Null until the first conversion or statistics run. After that it keeps the last run's object,
  /// so CanCancel depends only on whether that object was cancelled.
  /// </summary>
  private ICancellation? _cancellation = null;
  public bool CanCancel =>_cancellation != null && !_cancellation.IsCancellationRequested;

  [Notify]
  public bool IsConverting { get; private set; } = false;

  [Notify]
  public StageEm ConvertStage { get; private set;  } = StageEm.Inactive;

  [Notify]
  public StageEm LinkStage { get; private set;  } = StageEm.Inactive;

  [Notify]
  public StageEm ArrangementStage { get; private set;  } = StageEm.Inactive;

  [Notify]
  public StageEm SaveStage { get; private set;  } = StageEm.Inactive;
  
  public IRelayCommand CancelCommand { get; } =
        new RelayCommand(() =>
        {
          // The null-forgiving operator relies on a run having created _cancellation first.
          // CanCancel is re-raised so the cancel control reflects the request.
          _this._cancellation!.Cancel();
          _this.OnPropertyChanged(nameof(_this.CanCancel));
        });
}

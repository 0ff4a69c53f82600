/*
 * Lets the user pick a projects folder, which is kept in application settings, then runs
 * DuplicatesMappingCreator on it in a background task, writes the returned text under app_data and
 * passes that text to a result page. The generate command creates a new cancellation object, which
 * the cancel command and CanCancel then share. Progress callbacks set FilesCount and FileNum, and
 * those two feed ProgessText. CanGenerate combines the running flag with a folder-error flag, and
 * each setter raises change notifications for the derived properties it affects.
 */
using BluePrismCnv.Business.BluePrism;
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Infrastructure;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Helpers;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Universal.UI;

namespace BluePrismCnv.ViewModels
{
    public class ChooseAllProjectsFolderViewModel : BaseViewModel<ChooseAllProjectsFolderViewModel>
    {
        private const string defaultTitle = "Сhoose all projects folder page";

        public string Title { get; }

        private readonly INavigationService _navigationService;
        private readonly ISnippetsGenerator _snippetsGenerator;

        private ICancellation _cancellation;

        /// <summary>
        /// False before the first run and again once cancel has been requested, so the cancel
        /// control stays disabled until generation starts.
        /// </summary>
        public bool CanCancel => _cancellation != null && !_cancellation.IsCancellationRequested;

        public ChooseAllProjectsFolderViewModel(INavigationService navigationService, ISnippetsGenerator snippetsGenerator)
        {
            Title = defaultTitle;

            // Re-raises the change notification for CanGenerate, so the view can ask for the
            // computed value again when nothing else has raised it.
            RaiseCanGenerateChangedCommand = new RelayCommand(() => _this.OnPropertyChanged(nameof(CanGenerate)));

            AllBluePrismProjectsFolderCommand = new RelayCommand(() =>
            {
                using var d = new System.Windows.Forms.FolderBrowserDialog();
                d.SelectedPath = FileHelper.GetInitialFolderForFolder(
                    BluePrismCnv.Properties.Settings.Default.AllBluePrismProjectsFolder);

                // The chosen path is saved only on OK. Dismissing the dialog leaves the stored
                // folder as it was.
                if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    BluePrismCnv.Properties.Settings.Default.AllBluePrismProjectsFolder = d.SelectedPath;
                }
            });

            GenerateCommand = new RelayCommand(() =>
            {
                // Each run gets its own cancellation object. Its delegate throws
                // OperationCanceledException, which the first catch below swallows, so a cancelled
                // run ends without an error box.
                _cancellation = ICancellation.Create(() => throw new OperationCanceledException());
                _this.OnPropertyChanged(nameof(CanCancel));

                _this.IsGenerating = true;
                // Resets the counters before the task starts, so ProgessText shows "0 / 0" rather
                // than the numbers from the previous run.
                _this.FilesCount = _this.FileNum = 0;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The two callbacks report the total file count and the current file
                        // number. For example, 3 and 10 make ProgessText read "3 / 10".
                        var dmc = new DuplicatesMappingCreator(x => _this.FilesCount = x, x => _this.FileNum = x);
                        // The log callback discards its messages. Only the returned text is kept.
                        string logText = dmc.CreateMap(BluePrismCnv.Properties.Settings.Default.AllBluePrismProjectsFolder, messageToLog => { }, _cancellation);
                        string filePath = Path.Combine(FileHelper.ExeFolder, "app_data", "diagramDuplicatesMap.txt");
                        // Before the new output is written, the previous map is copied to
                        // diagramDuplicatesMap_prev.txt, overwriting it, so exactly one earlier
                        // result is kept.
                        if (File.Exists(filePath))
                        {
                            File.Copy(filePath, Path.Combine(Path.GetDirectoryName(filePath),
                                Path.GetFileNameWithoutExtension(filePath) + "_prev.txt"), overwrite: true);
                        }

                        File.WriteAllText(filePath, logText);

                        // Explorer opens only when the settings flag is on and the app_data folder
                        // exists.
                        if (BluePrismCnv.Properties.Settings.Default.IsOpenFolderAfterDuplicatesMappingGeneration &&
                            Directory.Exists(Path.GetDirectoryName(filePath)))
                        {
                            Explorer.OpenFolderAndSelectItem(filePath);
                        }

                        // Navigation and sending the message run on the UI thread through the
                        // dispatcher, because this code runs inside a background task.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _this._navigationService.NavigateToView("DuplicatesMapResultPage");
                            WeakReferenceMessenger.Default.Send(new DuplicatesResultMessage(logText));
                        });
                    }
                    catch (OperationCanceledException) { /* Do nothing */}
                    catch (Exception ex)
                    {
                        // Any other failure is shown on the UI thread, with the inner exceptions
                        // included in the text.
                        Application.Current.Dispatcher.Invoke(() => Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, ex.ToStringWithInners(), "Error", MessageBoxButton.OK, MessageBoxImage.Error));
                    }
                    finally
                    {
                        // Runs on success, on cancellation and on error, so CanGenerate becomes
                        // true again after every run.
                        _this.IsGenerating = false;
                    }
                });
            });

            BackCommand = new RelayCommand(() =>
            {
                _this._navigationService.GoBack();
            });

            CancelCommand = new RelayCommand(() =>
            {
                // Uses the object created by the latest generate call.
                _this._cancellation.Cancel();
                _this.OnPropertyChanged(nameof(CanCancel));
            });

            _navigationService = navigationService;
            _snippetsGenerator = snippetsGenerator;
        }

        public bool IsGenerating
        {
            get => _isGenerating;
            private set
            {
                // Skips the notifications when the value has not changed. Otherwise CanGenerate
                // and IsGenerating are both raised, because CanGenerate depends on this flag.
                if (_isGenerating == value) return;
                _isGenerating = value;
                OnPropertyChanged(nameof(CanGenerate));
                OnPropertyChanged(nameof(IsGenerating));
            }
        }
        private bool _isGenerating;

        /// <summary>
        /// Generation is allowed only while no run is active and no folder error is flagged.
        /// </summary>
        public bool CanGenerate => !IsGenerating && !HasErrorAllBluePrismProjectsFolder;

        public IRelayCommand RaiseCanGenerateChangedCommand { get; }

        public bool HasErrorAllBluePrismProjectsFolder
        {
            get => _hasErrorAllBluePrismProjectsFolder;
            set
            {
                if (_hasErrorAllBluePrismProjectsFolder == value) return;
                _hasErrorAllBluePrismProjectsFolder = value;
                OnPropertyChanged(nameof(CanGenerate));
                OnPropertyChanged(nameof(HasErrorAllBluePrismProjectsFolder));
            }
        }
        private bool _hasErrorAllBluePrismProjectsFolder;

        public IRelayCommand AllBluePrismProjectsFolderCommand { get; }

        public string ProgessText => $"{FileNum} / {FilesCount}";

        /// <summary>
        /// Raises ProgessText together with this value, so the progress text follows each callback
        /// from the creator.
        /// </summary>
        public int FilesCount
        {
            get => _filesCount;
            set
            {
                if (_filesCount == value) return;
                _filesCount = value;
                OnPropertyChanged(nameof(ProgessText));
                OnPropertyChanged(nameof(FilesCount));
            }
        }
        private int _filesCount;

        public int FileNum
        {
            get => _fileNum;
            set
            {
                if (_fileNum == value) return;
                _fileNum = value;
                OnPropertyChanged(nameof(ProgessText));
                OnPropertyChanged(nameof(FileNum));
            }
        }
        private int _fileNum;

        public IRelayCommand GenerateCommand { get; }

        public IRelayCommand BackCommand { get; }
        public IRelayCommand CancelCommand { get; }
    }
}

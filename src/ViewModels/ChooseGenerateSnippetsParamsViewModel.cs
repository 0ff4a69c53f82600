/*
 * View model for the page where the user picks the object folder and the Sherpa library folder and
 * starts snippet generation. Folder choices are stored in Settings.Default, and generation reads
 * them back from there. GenerateSnippetsCommand runs the generator on a background task with a
 * fresh cancellation object that CancelCommand signals. On success it navigates to the result page
 * and sends the collected log; on failure it shows an error. CanSnippetsGenerate combines the busy
 * flag and both folder error flags so the view can enable or disable generation.
 */
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Infrastructure;
using BluePrismCnv.Properties;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Universal.UI;
using Xceed.Wpf.Toolkit;

namespace BluePrismCnv.ViewModels
{
    public class ChooseGenerateSnippetsParamsViewModel :
        BaseViewModel<ChooseGenerateSnippetsParamsViewModel>
    {
        #region ─── Fields ───────────────────────────────────────────────
        private const string defaultTitle = "Сhoose parameters of snippets generation page";
        private readonly INavigationService _navigationService;
        private readonly ISnippetsGenerator _snippetsGenerator;
        private ICancellation _cancellation;
        private bool _isGenerating;
        private bool _hasErrorVBOFolderForSnippets;
        private bool _hasErrorSherpaLibraryFolder;
        #endregion Fields

        #region ─── Constructors ─────────────────────────────────────────
        public ChooseGenerateSnippetsParamsViewModel(
            INavigationService navigationService,
            ISnippetsGenerator snippetsGenerator)
        {
            Title = defaultTitle;

            // Lets the view ask for CanSnippetsGenerate to be re-read without changing any flag.
            RaiseCanGenerateChangedCommand = new RelayCommand(() =>
                _this.OnPropertyChanged(nameof(CanSnippetsGenerate)));

            SetVBOFolderCommand = new RelayCommand(() =>
            {
                using var dialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    SelectedPath = FileHelper.GetInitialFolderForFolder(
                        Settings.Default.VBOFolderForSnippets)
                };
                // Only an OK result writes the setting; cancelling the dialog leaves the stored
                // folder unchanged.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Default.VBOFolderForSnippets = dialog.SelectedPath;
                }
            });

            SetSherpaLibraryFolderCommand = new RelayCommand(() =>
            {
                using var dialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    SelectedPath = FileHelper.GetInitialFolderForFolder(
                        Settings.Default.SherpaLibraryFolder)
                };
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Default.SherpaLibraryFolder = dialog.SelectedPath;
                }
            });

            GenerateSnippetsCommand = new RelayCommand(() =>
            {
                // Each run gets a new cancellation object, so cancelling one run does not affect
                // the next. The action passed to Create throws OperationCanceledException, which
                // the empty catch below absorbs so a cancelled run neither navigates nor shows an
                // error.
                _this._cancellation = ICancellation.Create(() => throw new OperationCanceledException());
                // CanCancel depends on _cancellation, so the view is told to re-read it once the
                // new object is in place.
                _this.OnPropertyChanged(nameof(CanCancel));
                _this.IsGenerating = true;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Every message from the generator is appended with a newline: messages
                        // "A" then "B" give "A\nB\n", which is sent as the result log.
                        var logText = string.Empty;
                        _this._snippetsGenerator.GenerateSnippets(
                            Settings.Default.VBOFolderForSnippets,
                            Settings.Default.SherpaLibraryFolder,
                            messageToLog => logText += messageToLog + Environment.NewLine,
                            _this._cancellation);
                        // Checking that the directory exists first means Process.Start runs only
                        // on a real folder path. UseShellExecute lets the shell open that folder.
                        if (Settings.Default.IsOpenFolderAfterSnippetsGeneration && Directory.Exists(Settings.Default.SherpaLibraryFolder))
                        {
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = Settings.Default.SherpaLibraryFolder,
                                UseShellExecute = true,
                                Verb = "open"
                            });
                        }
                        // Navigation and messaging touch the UI, so they are marshalled from the
                        // background task to the dispatcher thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _this._navigationService.NavigateToView("SnippetsResultPage");
                            WeakReferenceMessenger.Default.Send(new SnippetsGenerationResultMessage(logText));
                        });
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception x)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, x.ToStringWithInners(),
                                "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                    }
                    finally
                    {
                        // Runs after success, cancellation and error alike, so generation is
                        // re-enabled on every path.
                        _this.IsGenerating = false;
                    }
                });
            });
            BackCommand = new RelayCommand(() => _this._navigationService.GoBack());
            CancelCommand = new RelayCommand(() =>
            {
                _this._cancellation.Cancel();
                _this.OnPropertyChanged(nameof(CanCancel));
            });
            // The command lambdas read these fields only when they run, after the constructor has
            // assigned them.
            _navigationService = navigationService;
            _snippetsGenerator = snippetsGenerator;
        }
        #endregion Constructors

        #region ─── Properties ───────────────────────────────────────────
        public string Title { get; }
        /// <summary>
        /// Before the first generation _cancellation is null, so CanCancel is false.
        /// </summary>
        public bool CanCancel => _cancellation != null && !_cancellation.IsCancellationRequested;
        public bool IsGenerating
        {
            get => _isGenerating;
            // The equality check keeps repeated sets from raising notifications. Each change also
            // raises CanSnippetsGenerate, which depends on this flag.
            private set { if (_isGenerating == value) return; _isGenerating = value; OnPropertyChanged(nameof(CanSnippetsGenerate)); OnPropertyChanged(nameof(IsGenerating)); }
        }
        /// <summary>
        /// Generation is allowed only when nothing is running and neither folder is flagged as
        /// having an error.
        /// </summary>
        public bool CanSnippetsGenerate => !IsGenerating && !HasErrorVBOFolderForSnippets && !HasErrorSherpaLibraryFolder;
        public IRelayCommand RaiseCanGenerateChangedCommand { get; }
        /// <summary>
        /// As with IsGenerating, a real change also raises CanSnippetsGenerate.
        /// </summary>
        public bool HasErrorVBOFolderForSnippets { get => _hasErrorVBOFolderForSnippets; set { if (_hasErrorVBOFolderForSnippets == value) return; _hasErrorVBOFolderForSnippets = value; OnPropertyChanged(nameof(CanSnippetsGenerate)); OnPropertyChanged(nameof(HasErrorVBOFolderForSnippets)); } }
        public IRelayCommand SetVBOFolderCommand { get; }
        public bool HasErrorSherpaLibraryFolder { get => _hasErrorSherpaLibraryFolder; set { if (_hasErrorSherpaLibraryFolder == value) return; _hasErrorSherpaLibraryFolder = value; OnPropertyChanged(nameof(CanSnippetsGenerate)); OnPropertyChanged(nameof(HasErrorSherpaLibraryFolder)); } }
        public IRelayCommand SetSherpaLibraryFolderCommand { get; }
        public IRelayCommand GenerateSnippetsCommand { get; }
        public IRelayCommand BackCommand { get; }
        public IRelayCommand CancelCommand { get; }
        #endregion
    }
}

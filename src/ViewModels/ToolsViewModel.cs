/*
 * Backs a tools page with two groups of actions. The three class-creation commands ask
 * CsClassesCreater for generated text, place it on the clipboard and report failures in a message
 * box. The snippet commands let the user pick a VBO folder and a Sherpa library folder, both
 * stored in application settings, and then run the snippet generator on a background task. That
 * task shares its cancellation object with CancelCommand. Validation state from the view arrives
 * through the two HasError properties, which together decide CanSnippetsGenerate.
 */
using BluePrismCnv.Business.Sherpa;
using CommunityToolkit.Mvvm.Input;
using Helpers;
using SherpaCore;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Universal.UI;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BluePrismCnv.ViewModels;

public class ToolsViewModel : BaseViewModel<ToolsViewModel>
{
   private readonly CsClassesCreater _csClassesCreater;
   private readonly ISnippetsGenerator _snippetsGenerator;
   private readonly BlocksPalette _blocksPalette;

   public ToolsViewModel(CsClassesCreater csClassesCreater,
                         ISnippetsGenerator snippetsGenerator,
                         BlocksPalette blocksPalette)
   {
      // The commands are built before the fields below are assigned. This works because their
      // bodies read the fields only when executed.
      CreateBlocksCsClassesCommand = new RelayCommand(() =>
      {
         try
         {
            var classesContent = _this._csClassesCreater.CreateBlocksClasses();
            // Success shows no dialog, so a short beep after the clipboard copy is the only
            // signal.
            Clipboard.SetDataObject(classesContent);
            finishMessage();
         }
         catch (Exception ex)
         {
            MessageBox.Show(Application.Current.MainWindow!, ex.ToStringWithInners(), "Error", icon: MessageBoxImage.Error);
         }
      });

      CreatePropertiesCsClassesCommand = new RelayCommand(() =>
      {
         try
         {
            var classesContent = _this._csClassesCreater.CreatePropertiesClasses();
            Clipboard.SetDataObject(classesContent);
            finishMessage();
         }
         catch (Exception ex)
         {
            MessageBox.Show(Application.Current.MainWindow!, ex.ToStringWithInners(), "Error", icon: MessageBoxImage.Error);
         }
      });

      CreateConnectionsCsClassesCommand = new RelayCommand(() =>
      {
         try
         {
            var classesContent = _this._csClassesCreater.CreateConnectionsClasses();
            Clipboard.SetDataObject(classesContent);
            finishMessage();
         }
         catch (Exception ex)
         {
            MessageBox.Show(Application.Current.MainWindow!, ex.ToStringWithInners(), "Error", icon: MessageBoxImage.Error);
         }
      });

      // Lets the view force CanSnippetsGenerate to be re-read without changing either error flag.
      RaiseCanGenerateChangedCommand = new RelayCommand(() => _this.OnPropertyChanged(nameof(CanSnippetsGenerate)));

      SetVBOFolderCommand = new RelayCommand(() =>
      {
         using var dialog = new FolderBrowserDialog();
         var selectedFolder = Properties.Settings.Default.VBOFolderForSnippets;
         // The stored folder is passed by reference to choose the dialog's starting folder. The
         // setting changes only when the user confirms with OK.
         dialog.SelectedPath = FileHelper.GetInitialFolderForFolder(ref selectedFolder);
         if (dialog.ShowDialog() == DialogResult.OK) { Properties.Settings.Default.VBOFolderForSnippets = dialog.SelectedPath; }
      });

      SetSherpaLibraryFolderCommand = new RelayCommand(() =>
      {
         using var dialog = new FolderBrowserDialog();
         var selectedFolder = Properties.Settings.Default.SherpaLibraryFolder;
         dialog.SelectedPath = FileHelper.GetInitialFolderForFolder(ref selectedFolder);
         if (dialog.ShowDialog() == DialogResult.OK) { Properties.Settings.Default.SherpaLibraryFolder = dialog.SelectedPath; }
      });

      GenerateSnippetsCommand = new RelayCommand(() =>
      {
         // A fresh cancellation is created for every run. Its callback throws
         // OperationCanceledException, which the matching catch below swallows, so a cancelled run
         // ends without any message.
         _this._cancellation = ICancellation.Create(() => throw new OperationCanceledException());
         // CanCancel depends on the new object, so this notification must come after the
         // assignment.
         _this.OnPropertyChanged(nameof(CanCancel));
         _this.IsConverting = true;
         Task.Factory.StartNew(() =>
         {
            try
            {
               // Each generator message is appended as its own line, and the whole log is shown
               // once after generation finishes.
               var logText = string.Empty;
               var vboFolder = Properties.Settings.Default.VBOFolderForSnippets;
               var sherpaFolder = Properties.Settings.Default.SherpaLibraryFolder;
               // The folder settings are copied into locals because the generator takes them by
               // reference.
               _this._snippetsGenerator.GenerateSnippets(ref vboFolder, ref sherpaFolder, messageToLog =>
               {
                  logText += messageToLog + Environment.NewLine;
               }, _this._cancellation);
               // This code runs on a worker task, so the message box is shown on the UI thread
               // through the dispatcher.
               Application.Current.Dispatcher.Invoke(() =>
                                                     {
                                                        MessageBox.Show(Application.Current.MainWindow!, logText, "Log", icon: MessageBoxImage.Information);
                                                     });
            }
            catch (OperationCanceledException)
            { }
            catch (Exception ex)
            {
               Application.Current.Dispatcher.Invoke(() =>
                                                     {
                                                        MessageBox.Show(Application.Current.MainWindow!, ex.ToStringWithInners(), "Error", icon: MessageBoxImage.Error);
                                                     });
            }
            finally { _this.IsConverting = false; }
         });
      });

      ActualTestCommand = new RelayCommand(() =>
      {
         try
         {
         }
         catch (Exception ex)
         {
            MessageBox.Show(Application.Current.MainWindow!, ex.ToStringWithInners(), "Error", icon: MessageBoxImage.Error);
         }
      });

      _csClassesCreater = csClassesCreater;
      _snippetsGenerator = snippetsGenerator;
      _blocksPalette = blocksPalette;
   }


   // PROPERTIES
   public bool CanCreateCsClasses => Directory.Exists(Properties.Settings.Default.ToolboxXamlFolder);

   /// <summary>
   /// Console.Beep takes a frequency and a duration, so this is a 500 Hz tone lasting 200 ms.
   /// </summary>
   private static void finishMessage() => Console.Beep(500, 200);

   public IRelayCommand CreateBlocksCsClassesCommand { get; }

   public IRelayCommand CreatePropertiesCsClassesCommand { get; }

   public IRelayCommand CreateConnectionsCsClassesCommand { get; }

   private ICancellation? _cancellation;
   /// <summary>
   /// False before the first run and once the current run's cancellation has been requested.
   /// </summary>
   public bool CanCancel => _cancellation is not null && !_cancellation.IsCancellationRequested;

   private bool _isConverting = false;
   public bool IsConverting
   {
      get => _isConverting;
      private set
      {
         if (_isConverting == value) { return; }
         _isConverting = value;
         OnPropertyChanged();
      }
   }


   /// <summary>
   /// Generation is allowed only when the view reports neither folder as invalid. Both flags start
   /// false, so generation is allowed until an error is reported.
   /// </summary>
   public bool CanSnippetsGenerate => !HasErrorVBOFolderForSnippets && !HasErrorSherpaLibraryFolder;
   public IRelayCommand RaiseCanGenerateChangedCommand { get; }

   private bool _hasErrorVBOFolderForSnippets;
   public bool HasErrorVBOFolderForSnippets
   {
      get => _hasErrorVBOFolderForSnippets;
      set
      {
         if (_hasErrorVBOFolderForSnippets == value) { return; }
         _hasErrorVBOFolderForSnippets = value;
         // CanSnippetsGenerate is computed and has no setter, so each error setter raises its
         // notification alongside its own.
         OnPropertyChanged(nameof(CanSnippetsGenerate));
         OnPropertyChanged(nameof(HasErrorVBOFolderForSnippets));
      }
   }
   public IRelayCommand SetVBOFolderCommand { get; }

   private bool _hasErrorSherpaLibraryFolder;
   public bool HasErrorSherpaLibraryFolder
   {
      get => _hasErrorSherpaLibraryFolder;
      set
      {
         if (_hasErrorSherpaLibraryFolder == value) { return; }
         _hasErrorSherpaLibraryFolder = value;
         OnPropertyChanged(nameof(CanSnippetsGenerate));
         OnPropertyChanged(nameof(HasErrorSherpaLibraryFolder));
      }
   }
   public IRelayCommand SetSherpaLibraryFolderCommand { get; }

   public IRelayCommand GenerateSnippetsCommand { get; }

   /// <summary>
   /// Enabled through CanCancel, so a run's cancellation exists when it is pressed.
   /// </summary>
   public IRelayCommand CancelCommand { get; } = new RelayCommand(() =>
   {
      // Cancelling turns CanCancel false, and this notification lets the view pick up that change.
      _this._cancellation!.Cancel();
      _this.OnPropertyChanged(nameof(CanCancel));
   });


   public IRelayCommand ActualTestCommand { get; }
}

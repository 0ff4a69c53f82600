/*
 * Backs an options screen with four boolean error flags the view can bind to, and four commands.
 * Each command opens a folder picker and, when the user confirms, writes the chosen folder into
 * the application settings. Each flag setter raises a change notification through
 * OptionsPropertyChangedArgs only when the value actually changes. The toolbox XAML folder is
 * stored relative to SherpaCore.AppData.DefaultFolder, while the other three are stored as the
 * absolute path the dialog returns.
 */
using BluePrismCnv.Properties;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Helpers;
using SherpaCore;
using System.IO;
using System.Windows.Forms;
using Universal.UI;

namespace BluePrismCnv.ViewModels
{
    public class OptionsViewModel : BaseViewModel<OptionsViewModel>
    {
        /// <summary>
        /// Backing fields for the four error flags, written only through their properties so no
        /// change notification is skipped.
        /// </summary>
        private bool _HasErrorToolboxXamlFolder;
        private bool _HasErrorObjectsLibraryFolder;
        private bool _HasErrorVBOFolder;
        private bool _HasErrorExternalDllsFolder;

        public bool HasErrorToolboxXamlFolder
        {
            get => _HasErrorToolboxXamlFolder;
            set
            {
                // Returning early on an unchanged value keeps bindings from receiving redundant
                // change notifications.
                if (_HasErrorToolboxXamlFolder == value) return;
                _HasErrorToolboxXamlFolder = value;
                OnPropertyChanged(OptionsPropertyChangedArgs.HasErrorToolboxXamlFolder);
            }
        }

        public OptionsViewModel()
        {
            // Created in the constructor, unlike the other three commands. The stored setting goes
            // through FileHelper.GetAbsolutePath and then GetInitialFolderForFile, against
            // AppData.AppDatasFolder, to pick the dialog's start folder.
            SetToolboxXamlFolderCommand = new RelayCommand(() =>
            {
                string confVal = Settings.Default.ToolboxXamlFolder;
                string initialFolder = FileHelper.GetAbsolutePath(ref confVal);
                FolderBrowserDialog folderBrowserDialog = new()
                {
                    SelectedPath = FileHelper.GetInitialFolderForFile(ref initialFolder, AppData.AppDatasFolder)
                };
                using (folderBrowserDialog)
                {
                    // Cancelling the dialog leaves the setting unchanged.
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                    {
                        // Stored relative to the default folder: with DefaultFolder C:\App, a
                        // picked C:\App\Toolbox becomes "Toolbox". A folder on another drive
                        // shares no root, so Path.GetRelativePath returns it unchanged.
                        Settings.Default.ToolboxXamlFolder = Path.GetRelativePath(SherpaCore.AppData.DefaultFolder, folderBrowserDialog.SelectedPath);
                    }
                }
            });
        }
        public IRelayCommand SetToolboxXamlFolderCommand { get; }

        public bool HasErrorObjectsLibraryFolder
        {
            get => _HasErrorObjectsLibraryFolder;
            set
            {
                if (_HasErrorObjectsLibraryFolder == value) return;
                _HasErrorObjectsLibraryFolder = value;
                OnPropertyChanged(OptionsPropertyChangedArgs.HasErrorObjectsLibraryFolder);
            }
        }
        
        /// <summary>
        /// This property-initializer lambda captures no instance state. It opens the picker at a
        /// folder derived from the current setting and saves the absolute selection.
        /// </summary>
        public IRelayCommand SetObjectsLibraryFolderCommand { get; } = new RelayCommand(() =>
        {
            using FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = FileHelper.GetInitialFolderForFolder(Settings.Default.ObjectsLibraryFolder);
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                Settings.Default.ObjectsLibraryFolder = folderBrowserDialog.SelectedPath;
            }
        });

        public bool HasErrorVBOFolder
        {
            get => _HasErrorVBOFolder;
            set
            {
                if (_HasErrorVBOFolder == value) return;
                _HasErrorVBOFolder = value;
                OnPropertyChanged(OptionsPropertyChangedArgs.HasErrorVBOFolder);
            }
        }
        
        /// <summary>
        /// Same flow as the objects library command, applied to the VBO folder setting.
        /// </summary>
        public IRelayCommand SetVBOFolderCommand { get; } = new RelayCommand(() =>
        {
            using FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = FileHelper.GetInitialFolderForFolder(Settings.Default.VBOFolder);
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                Settings.Default.VBOFolder = folderBrowserDialog.SelectedPath;
            }
        });

        public bool HasErrorExternalDllsFolder
        {
            get => _HasErrorExternalDllsFolder;
            set
            {
                if (_HasErrorExternalDllsFolder == value) return;
                _HasErrorExternalDllsFolder = value;
                OnPropertyChanged(OptionsPropertyChangedArgs.HasErrorExternalDllsFolder);
            }
        }
        
        /// <summary>
        /// Same flow again for the external DLLs folder, storing the selected absolute path as is.
        /// </summary>
        public IRelayCommand SetExternalDllsFolderCommand { get; } = new RelayCommand(() =>
        {
            using FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = FileHelper.GetInitialFolderForFolder(Settings.Default.ExternalDllsFolder);
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                Settings.Default.ExternalDllsFolder = folderBrowserDialog.SelectedPath;
            }
        });
    }
}

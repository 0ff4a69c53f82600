/*
 * Backs the page where the user picks a BluePrism project file, three folders and a set of
 * politics, and then either moves on to the next page or collects statistics. Each picker command
 * saves its choice straight into Settings.Default and raises the computed flags that depend on it.
 * The HasError… flags have public setters, so they are set from outside, and together with
 * IsConverting and the current process they decide CanNextPage and CanCollectStatistics.
 * Collecting statistics runs the convertor on a background task that reports back through
 * Dispatcher.Invoke and messenger messages, and CancelCommand stops it through the shared
 * _cancellation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Infrastructure;
using BluePrismCnv.Models;
using BluePrismCnv.Properties;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Xceed.Wpf.Toolkit;
using Helpers;
using Universal.UI;
using BluePrismCnv.Business.Presentations.Models;



namespace BluePrismCnv.ViewModels
{

	public class ChooseBluePrismProjectViewModel : BaseViewModel<ChooseBluePrismProjectViewModel>
	{
		private readonly INavigationService _navigationService;
		private readonly IConvertor _convertor;
		private readonly BluePrismProcessesViewModel _processesViewModel;



		public ChooseBluePrismProjectViewModel( INavigationService navigationService, IConvertor convertor, BluePrismProcessesViewModel processesViewModel )
		{
			// Each politic from GetPolitics becomes a PoliticVM that starts selected only if its
			// Name is among the names returned by InitActualPolitics.
			IEnumerable<string> selectedPolitics = PoliticsHelper.InitActualPolitics();
			PoliticsVm = new ObservableCollection<PoliticVM>(
				PoliticsHelper.GetPolitics().Select(nd =>
				{
					bool isSelected = selectedPolitics.Contains( nd.Name );
					return new PoliticVM( in nd, in isSelected );
				} )
			);
			PoliticsSelectionChangedCommand = new RelayCommand( () =>
			{
				string val = _this.SelectedPolitics;

				Settings.Default.SelectedPolitics = (val == "<none>") ? "" : _this.SelectedPolitics;

				_this.OnPropertyChanged( nameof( SelectedPolitics ) );
			} );
			// Opens or closes the drop-down that was passed in, and does nothing when the
			// parameter is null.
			PoliticsContentClickCommand = new RelayCommand<DropDownButton>( ddButton =>
			{
				if (ddButton != null)
				{
					ddButton.IsOpen = !ddButton.IsOpen;
				}
			} );

			_navigationService = navigationService;
			_convertor = convertor;
			_processesViewModel = processesViewModel;

			// The dialog starts in a folder derived from the saved project path. Only on OK is the
			// new path saved, the process list refreshed and CanNextPage re-evaluated.
			SetBluePrismProjectFileCommand = new RelayCommand( () =>
			{
				Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
				{
					InitialDirectory = FileHelper.GetInitialFolderForFile( Settings.Default.BluePrismProjectFile, null ),
					Filter = "BluePrism project|*.bpprocess;*.bprelease"
				};
				if (dlg.ShowDialog() == true)
				{
					Settings.Default.BluePrismProjectFile = dlg.FileName;
					_this._processesViewModel.Refresh();
					_this.OnPropertyChanged( nameof( CanNextPage ) );
				}
			} );

			// Refreshes only when the typed text names an existing file, so a half-typed path does
			// not trigger a refresh.
			BluePrismProjectFileChangedCommand = new RelayCommand<System.Windows.Controls.TextChangedEventArgs>( e =>
			{
				if (e != null && File.Exists( ((System.Windows.Controls.TextBox)e.Source).Text ))
					_this._processesViewModel.Refresh();
			} );

			// The using declaration disposes the folder dialog when the lambda returns.
			SetObjectsLibraryFolderCommand = new RelayCommand( () =>
			{
				using System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog
				{
					SelectedPath = FileHelper.GetInitialFolderForFolder( Settings.Default.ObjectsLibraryFolder, null ),
				};
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					Settings.Default.ObjectsLibraryFolder = dlg.SelectedPath;
					_this.OnPropertyChanged( nameof( CanNextPage ) );
				}
			} );

			SetVBOFolderCommand = new RelayCommand( () =>
			{
				using System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog
				{
					SelectedPath = FileHelper.GetInitialFolderForFolder( Settings.Default.VBOFolder, null ),
				};
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					Settings.Default.VBOFolder = dlg.SelectedPath;
					_this.OnPropertyChanged( nameof( CanNextPage ) );
				}
			} );

			// Unlike the other two folder pickers, this one does not raise CanNextPage after
			// saving.
			SetExternalDllsFolderCommand = new RelayCommand( () =>
			{
				using System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog
				{
					SelectedPath = FileHelper.GetInitialFolderForFolder( Settings.Default.ExternalDllsFolder, null ),
				};
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					Settings.Default.ExternalDllsFolder = dlg.SelectedPath;
				}
			} );

			BackCommand = new RelayCommand( () => _this._navigationService.NavigateToView( "MainPage" ) );

			NextPageCommand = new RelayCommand( () => _this._navigationService.NavigateToView( "ChooseResultFolderPage" ) );

			// The cancellation is created before CanCancel is raised, so bindings see it as true.
			// Setting IsConverting then turns off CanNextPage and CanCollectStatistics for the
			// length of the run.
			CollectStatisticsCommand = new RelayCommand( () =>
			{
				// Cancelling makes this callback throw OperationCanceledException, which the empty
				// catch below swallows, so a cancelled run ends silently.
				_this._cancellation = ICancellation.Create( () => throw new OperationCanceledException() );
				_this.OnPropertyChanged( nameof( CanCancel ) );
				_this.IsConverting = true;

				WeakReferenceMessenger.Default.Send( new UpdateTitleMessage( "Collect statistics... please wait" ) );
				// The convertor runs off the UI thread, and every UI action inside goes through
				// Dispatcher.Invoke.
				Task.Factory.StartNew( () =>
				{
					try
					{
						Statistics statistics = new Statistics();
						// A HashSet keeps only one of each LogMessage that compares equal.
						HashSet<SherpaCore.Models.LogMessage> logSet = new HashSet<SherpaCore.Models.LogMessage>();
						_this._convertor.CollectStatistics( Settings.Default.BluePrismProjectFile,
														   Settings.Default.CurrentProcess,
														   (level, page, message, stage) => logSet.Add( new SherpaCore.Models.LogMessage( level, page, message, stage ) ),
														   _this._cancellation,
														   statistics );
						logSet.Add( new SherpaCore.Models.LogMessage( SherpaCore.Models.MsgLevelEm.ToDo, "", statistics.ToText() ) );

						System.Windows.Application.Current.Dispatcher.Invoke( () =>
						{
							_this._navigationService.NavigateToView( "ResultPage" );
							// Sends the project file name without its extension, a null, and the
							// collected log set.
							WeakReferenceMessenger.Default.Send( new ConvertResultMessage( (Path.GetFileNameWithoutExtension( Settings.Default.BluePrismProjectFile ), null, logSet) ) );
						} );
					}
					catch (OperationCanceledException)
					{
					}
					catch (Exception x)
					{
						System.Windows.Application.Current.Dispatcher.Invoke( () =>
						{ Xceed.Wpf.Toolkit.MessageBox.Show( System.Windows.Application.Current.MainWindow, x.ToStringWithInners(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error ); } );
					}
					finally
					{
						// Runs after success, cancellation or error alike, restoring the title and
						// clearing IsConverting.
						System.Windows.Application.Current.Dispatcher.Invoke( () =>
						{ WeakReferenceMessenger.Default.Send( new UpdateTitleMessage( $"Results page" ) ); } );
						_this.IsConverting = false;
					}
				} );
			} );

			CancelCommand = new RelayCommand( () =>
			{
				// Once the request is made, CanCancel reads false because IsCancellationRequested
				// becomes true.
				_this._cancellation.Cancel();
				_this.OnPropertyChanged( nameof( CanCancel ) );
			} );
		}

		public ObservableCollection<PoliticVM> PoliticsVm { get; }
		public string SelectedPolitics
		{
			get
			{
				List<string> lst = PoliticsVm.Where( x => x.IsSelected )
														  .Select( x => x.Name )
														  .ToList();

				return lst.Count == 0 ? "<none>" : string.Join( ", ", PoliticsVm.Where( x => x.IsSelected )
																			 .Select( x => x.Name ) );
			}
		}
		public IRelayCommand PoliticsSelectionChangedCommand { get; }
		public IRelayCommand PoliticsContentClickCommand { get; }

		/// <summary>
		/// Constant false; no code here ever changes it.
		/// </summary>
		public bool IsStatisticsOnly => false;

		private bool _hasErrorBluePrismProjectFile = false;
		/// <summary>
		/// The setter raises notifications only when the value actually changes. Besides itself, it
		/// refreshes both CanNextPage and CanCollectStatistics, since a bad project file blocks
		/// both actions.
		/// </summary>
		public bool HasErrorBluePrismProjectFile
		{
			get => _hasErrorBluePrismProjectFile;
			set
			{
				if (_hasErrorBluePrismProjectFile != value)
				{
					_hasErrorBluePrismProjectFile = value;
					OnPropertyChanged( nameof( CanNextPage ) );
					OnPropertyChanged( nameof( CanCollectStatistics ) );
					OnPropertyChanged( nameof( HasErrorBluePrismProjectFile ) );
				}
			}
		}
		public IRelayCommand SetBluePrismProjectFileCommand { get; }
		public IRelayCommand BluePrismProjectFileChangedCommand { get; }

		private bool _hasErrorObjectsLibraryFolder = false;
		/// <summary>
		/// This error, and the VBO and external DLLs errors below, block only CanNextPage;
		/// statistics can still be collected.
		/// </summary>
		public bool HasErrorObjectsLibraryFolder
		{
			get => _hasErrorObjectsLibraryFolder;
			set
			{
				if (_hasErrorObjectsLibraryFolder != value)
				{
					_hasErrorObjectsLibraryFolder = value;
					OnPropertyChanged( nameof( CanNextPage ) );
					OnPropertyChanged( nameof( HasErrorObjectsLibraryFolder ) );
				}
			}
		}
		public IRelayCommand SetObjectsLibraryFolderCommand { get; }

		private bool _hasErrorVBOFolder = false;
		public bool HasErrorVBOFolder
		{
			get => _hasErrorVBOFolder;
			set
			{
				if (_hasErrorVBOFolder != value)
				{
					_hasErrorVBOFolder = value;
					OnPropertyChanged( nameof( CanNextPage ) );
					OnPropertyChanged( nameof( HasErrorVBOFolder ) );
				}
			}
		}
		public IRelayCommand SetVBOFolderCommand { get; }

		private bool _hasErrorExternalDllsFolder = false;
		public bool HasErrorExternalDllsFolder
		{
			get => _hasErrorExternalDllsFolder;
			set
			{
				if (_hasErrorExternalDllsFolder != value)
				{
					_hasErrorExternalDllsFolder = value;
					OnPropertyChanged( nameof( CanNextPage ) );
					OnPropertyChanged( nameof( HasErrorExternalDllsFolder ) );
				}
			}
		}
		public IRelayCommand SetExternalDllsFolderCommand { get; }


		/// <summary>
		/// True only when all four error flags are clear, no run is in progress, and CurrentProcess
		/// is not blank. For example, a valid file and valid folders with an empty CurrentProcess
		/// still give false.
		/// </summary>
		public bool CanNextPage => !HasErrorBluePrismProjectFile &&
								   !HasErrorObjectsLibraryFolder &&
								   !HasErrorVBOFolder &&
								   !HasErrorExternalDllsFolder &&
								   !IsConverting &&
									!string.IsNullOrWhiteSpace(Settings.Default.CurrentProcess);
		public IRelayCommand BackCommand { get; }
		public IRelayCommand NextPageCommand { get; }

		/// <summary>
		/// Needs only a valid project file and no run in progress; the folder errors do not affect
		/// it.
		/// </summary>
		public bool CanCollectStatistics => !HasErrorBluePrismProjectFile && !IsConverting;
		public IRelayCommand CollectStatisticsCommand { get; }

		/// <summary>
		/// False before the first statistics run and after cancellation has been requested.
		/// </summary>
		public bool CanCancel => _cancellation != null && !_cancellation.IsCancellationRequested;
		private ICancellation _cancellation;

		private bool _isConverting = false;
		/// <summary>
		/// Private setter, so only the statistics run changes it, and each change re-raises both
		/// Can… flags.
		/// </summary>
		public bool IsConverting
		{
			get => _isConverting;
			private set
			{
				if (_isConverting != value)
				{
					_isConverting = value;
					OnPropertyChanged( nameof( CanCollectStatistics ) );
					OnPropertyChanged( nameof( CanNextPage ) );
					OnPropertyChanged( nameof( IsConverting ) );
				}
			}
		}
		public IRelayCommand CancelCommand { get; }
	}
}

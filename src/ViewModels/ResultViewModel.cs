using BluePrismCnv.Infrastructure;
using BluePrismCnv.Models;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Universal.UI;

namespace BluePrismCnv.ViewModels;

/// <summary>
/// Shows the result of a conversion (the project and its HTML log) or of a statistics collection
/// (its log messages).
/// </summary>
public class ResultViewModel : BaseViewModel<ResultViewModel>
{
   private readonly INavigationService _navigationService;

   public ResultViewModel(INavigationService navigationService)
   {
      _navigationService = navigationService;

      WeakReferenceMessenger.Default.Register<ConvertResultMessage>(this, (r, m) =>
      {
         SherpaProject = m.Value.sherpaProject;
         // The web view refuses a null source, so a result without an HTML log shows a blank page.
         LogFileUri = new Uri(m.Value.conversionStatistics ?? "about:blank");
         LogText = m.Value.log is null ? string.Empty : LogHelper.ToText(m.Value.log);
      });
   }

   public IRelayCommand RestartCommand { get; } = new RelayCommand(() => _this._navigationService.NavigateToView("MainPage"));

   public IRelayCommand FinishCommand { get; } = new RelayCommand(() => Application.Current.Shutdown());

   private string? _sherpaProject;
   public string? SherpaProject { get => _sherpaProject; private set => SetProperty(ref _sherpaProject, value); }

   private Uri _logFileUri = new("about:blank");
   public Uri LogFileUri { get => _logFileUri; private set => SetProperty(ref _logFileUri, value); }

   private string _logText = string.Empty;
   public string LogText { get => _logText; private set => SetProperty(ref _logText, value); }
}

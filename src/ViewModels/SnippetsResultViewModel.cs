/*
 * Receives the log text of a snippets generation through the weak-reference messenger, exposes it
 * as LogText, and offers commands to return to the main page or shut down.
 */
using BluePrismCnv.Infrastructure;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Universal.UI;

namespace BluePrismCnv.ViewModels;

/// <summary>
/// Shows the log of a snippets generation.
/// </summary>
public class SnippetsResultViewModel : BaseViewModel<SnippetsResultViewModel>
{
   private readonly INavigationService _navigationService;

   public SnippetsResultViewModel(INavigationService navigationService)
   {
      _navigationService = navigationService;

      // No message is buffered, so the text only arrives if this view model is registered before
      // the send; each message replaces the previous text.
      WeakReferenceMessenger.Default.Register<SnippetsGenerationResultMessage>(this, (r, m) => LogText = m.Value);
   }

   public IRelayCommand RestartCommand { get; } = new RelayCommand(() => _this._navigationService.NavigateToView("MainPage"));

   public IRelayCommand FinishCommand { get; } = new RelayCommand(() => Application.Current.Shutdown());

   private string _logText = string.Empty;
   public string LogText { get => _logText; private set => SetProperty(ref _logText, value); }
}

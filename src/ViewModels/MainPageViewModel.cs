/*
 * Drives the wizard's start page. Three boolean properties act as a choice between the Convert,
 * Snippets and Duplicates modes, and all three are backed by the single WizardType string in the
 * application settings. The next-page command reads that same string to pick the first page of the
 * chosen mode. Because each getter compares against the stored string, setting one mode to true
 * makes the other two read false without their setters running.
 */
using BluePrismCnv.Infrastructure;
using BluePrismCnv.Models;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Text;
using System.Windows;
using Universal.UI;

namespace BluePrismCnv.ViewModels;

public class MainPageViewModel : BaseViewModel<MainPageViewModel>
{
   private readonly INavigationService _navigationService;
   private readonly UpdateAppChecker.IUpdateChecker _updateChecker;

   public string WelcomeTitle { get; } = "Welcome to the BluePrism - Sherpa RPA Converter Wizard";
   public string WelcomeText { get; } = "This wizard helps you to convert structure, stages and actions, selectors and expressions of BluePrism robotic automation project into the similar Sherpa RPA project.";
   public IRelayCommand PageLoadedCommand { get; } = new RelayCommand(() => _this._updateChecker.ShowNeedToInitMessage());
   public IRelayCommand NextConvertPageCommand { get; } = new RelayCommand(() =>
   {
      // Enum.Parse throws before the switch is reached if the stored string is not a name of
      // WizardTypeEm. The default arm only catches names that parse but have no page listed here.
      _this._navigationService.NavigateToView(Enum.Parse<WizardTypeEm>(Properties.Settings.Default.WizardType) switch
                                             {
                                                WizardTypeEm.Convert => "ChooseBluePrismProjectPage",
                                                WizardTypeEm.Snippets => "ChooseGenerateSnippetsParamsPage",
                                                WizardTypeEm.Duplicates => "ChooseAllProjectsFolderPage",
                                                _ => throw new Exception($"Unknown Wizard Type - '{Properties.Settings.Default.WizardType}'.")
                                             });
   });


   public MainPageViewModel(INavigationService navigationService, UpdateAppChecker.IUpdateChecker updateChecker)
   {
      _navigationService = navigationService;
      _updateChecker = updateChecker;
   }


   public bool IsStatisticsOnly => false;

   public bool IsConvert
   {
      get => Properties.Settings.Default.WizardType == WizardTypeEm.Convert.ToString();
      set
      {
         // A notification is raised only on a change. Assigning false stores nothing, so the
         // getter keeps returning true; only assigning true to another mode moves the setting.
         if (IsConvert == value) return;
         if (value is true) { Properties.Settings.Default.WizardType = nameof(WizardTypeEm.Convert); }
         OnPropertyChanged();
      }
   }
   public bool IsSnippets
   {
      get => Properties.Settings.Default.WizardType == WizardTypeEm.Snippets.ToString();
      set
      {
         if (IsSnippets == value) return;
         if (value is true) { Properties.Settings.Default.WizardType = nameof(WizardTypeEm.Snippets); }
         OnPropertyChanged();
      }
   }
   public bool IsDuplicates
   {
      get => Properties.Settings.Default.WizardType == WizardTypeEm.Duplicates.ToString();
      set
      {
         if (IsDuplicates == value) return;
         if (value is true) { Properties.Settings.Default.WizardType = nameof(WizardTypeEm.Duplicates); }
         OnPropertyChanged();
      }
   }
}

/*
 * Registers the app's services and view models in one container and publishes it through the
 * toolkit's global Ioc.Default, where pages and view models later resolve them. Every registration
 * is a singleton, so a page revisited during navigation gets the same view model with its earlier
 * state. Configure must run once, before the first resolution.
 */
using System.IO;
using BluePrismCnv.ViewModels;
using BluePrismCnv.Business.Sherpa;
using CommunityToolkit.Mvvm.DependencyInjection;

using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using BluePrismCnv.Infrastructure;
using SherpaCore;
using BluePrismCnv.Business;
using UpdateAppChecker;

namespace BluePrismCnv;

public static class Startup
{
    public static void Configure()
    {
        configureIoc();
    }

    static void configureIoc()
    {
        var services = new ServiceCollection();

        // All consumers share the toolkit's default messenger, which holds recipients weakly so
        // view models that were never unregistered can still be collected.
        services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);

        //navigation
        services.AddSingleton<ConvertViewModel>();
        services.AddSingleton<ToolsViewModel>();
        services.AddSingleton<OptionsViewModel>();
        // A factory is needed because the checker takes constructor arguments: an options file
        // path under the app data folder and two version strings.
        services.AddSingleton<IUpdateChecker>((d) => 
            new UpdateChecker(Path.Combine(AppData.AppDatasFolder, "updateCheckerOptions.json"), "2025.05.05", "2023.04.25"));

        //navigation
        services.AddSingleton<INavigationService, NavigationService>();
        services.AddSingleton<MainPageViewModel>();

        //pages
        services.AddSingleton<ChooseBluePrismProjectViewModel>();
        services.AddSingleton<ChooseResultFolderAndConvertingViewModel>();
        services.AddSingleton<ResultViewModel>();

        services.AddSingleton<BluePrismProcessesViewModel>();
        services.AddSingleton<CleanObjFilesDecisionVM>();


        //генерация сниппетов
        services.AddSingleton<ChooseGenerateSnippetsParamsViewModel>();
        services.AddSingleton<SnippetsResultViewModel>();
        
        // генерация всех проектов
        services.AddSingleton<ChooseAllProjectsFolderViewModel>();
        // генерация результата
        services.AddSingleton<DuplicatesMapResultsViewModel>();

        //converter services
        services.AddSingleton<IConvertor, Convertor>();
        services.AddSingleton<ISnippetsGenerator, SnippetsGenerator>();
        // Also a factory, since the palette needs the app data folder as a constructor argument.
        services.AddSingleton((d) => new BlocksPalette(AppData.AppDatasFolder));
        services.AddSingleton<ILinker, Linker>();
        services.AddSingleton<IPositionsArranger, PositionsArranger>();
        services.AddSingleton<CsClassesCreater>();


        // Ioc.Default accepts configuration only once and throws on a second call, so this method
        // must not run twice.
        Ioc.Default.ConfigureServices(services.BuildServiceProvider());
    }
}

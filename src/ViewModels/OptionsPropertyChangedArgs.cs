/*
 * Holds one PropertyChangedEventArgs per HasError property of OptionsViewModel, created once so
 * that raising them allocates nothing. Because nameof ties each name to its property, renaming a
 * property there breaks the build here rather than sending a stale name.
 */
using System.ComponentModel;

namespace BluePrismCnv.ViewModels;

/// <summary>
/// Cached event arguments for the HasError properties that OptionsViewModel raises.
/// </summary>
internal static class OptionsPropertyChangedArgs
{
    public static readonly PropertyChangedEventArgs HasErrorToolboxXamlFolder = new(nameof(OptionsViewModel.HasErrorToolboxXamlFolder));
    public static readonly PropertyChangedEventArgs HasErrorObjectsLibraryFolder = new(nameof(OptionsViewModel.HasErrorObjectsLibraryFolder));
    public static readonly PropertyChangedEventArgs HasErrorVBOFolder = new(nameof(OptionsViewModel.HasErrorVBOFolder));
    public static readonly PropertyChangedEventArgs HasErrorExternalDllsFolder = new(nameof(OptionsViewModel.HasErrorExternalDllsFolder));
}

/*
 * Exposes the program's user-scoped settings as typed properties over ApplicationSettingsBase.
 * Each property reads and writes the indexer under its own name, so a renamed property stores
 * under a new key and no longer sees values saved under the old one. Text settings default to
 * empty, flags to false, and WizardType to "Convert".
 */
using System.Configuration;

namespace BluePrismCnv.Properties;

/// <summary>
/// The user's settings, saved per user by the default settings provider.
/// </summary>
public sealed class Settings : ApplicationSettingsBase
{
    /// <summary>
    /// Synchronized makes access to the values lock, so one instance can be shared across threads.
    /// </summary>
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    /// <summary>
    /// The default is an empty text, not null, so the getter's cast gives "" until a path is
    /// stored.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("")]
    public string AllBluePrismProjectsFolder
    {
        get => (string)this[nameof(AllBluePrismProjectsFolder)];
        // Setting a value changes it in memory only; it reaches the user's settings file when Save
        // is called on the instance.
        set => this[nameof(AllBluePrismProjectsFolder)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string BluePrismProjectFile
    {
        get => (string)this[nameof(BluePrismProjectFile)];
        set => this[nameof(BluePrismProjectFile)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string CurrentProcess
    {
        get => (string)this[nameof(CurrentProcess)];
        set => this[nameof(CurrentProcess)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string ExternalDllsFolder
    {
        get => (string)this[nameof(ExternalDllsFolder)];
        set => this[nameof(ExternalDllsFolder)] = value;
    }

    /// <summary>
    /// Defaults are written as text; the provider converts "False" to the bool false, so the
    /// unboxing cast in the getter has a value to unbox from the first read.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsAddStopForToDoContainers
    {
        get => (bool)this[nameof(IsAddStopForToDoContainers)];
        set => this[nameof(IsAddStopForToDoContainers)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsCleanProjectResultFolder
    {
        get => (bool)this[nameof(IsCleanProjectResultFolder)];
        set => this[nameof(IsCleanProjectResultFolder)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsCollapsedToDoContainers
    {
        get => (bool)this[nameof(IsCollapsedToDoContainers)];
        set => this[nameof(IsCollapsedToDoContainers)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsOpenFolderAfterConvert
    {
        get => (bool)this[nameof(IsOpenFolderAfterConvert)];
        set => this[nameof(IsOpenFolderAfterConvert)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsOpenFolderAfterDuplicatesMappingGeneration
    {
        get => (bool)this[nameof(IsOpenFolderAfterDuplicatesMappingGeneration)];
        set => this[nameof(IsOpenFolderAfterDuplicatesMappingGeneration)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsOpenFolderAfterSnippetsGeneration
    {
        get => (bool)this[nameof(IsOpenFolderAfterSnippetsGeneration)];
        set => this[nameof(IsOpenFolderAfterSnippetsGeneration)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsOpenLogInBrowser
    {
        get => (bool)this[nameof(IsOpenLogInBrowser)];
        set => this[nameof(IsOpenLogInBrowser)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsOuterXmlAsToDoName
    {
        get => (bool)this[nameof(IsOuterXmlAsToDoName)];
        set => this[nameof(IsOuterXmlAsToDoName)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string Location
    {
        get => (string)this[nameof(Location)];
        set => this[nameof(Location)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string ObjectsLibraryFolder
    {
        get => (string)this[nameof(ObjectsLibraryFolder)];
        set => this[nameof(ObjectsLibraryFolder)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string ResultFolder
    {
        get => (string)this[nameof(ResultFolder)];
        set => this[nameof(ResultFolder)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string SelectedPolitics
    {
        get => (string)this[nameof(SelectedPolitics)];
        set => this[nameof(SelectedPolitics)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string SherpaLibraryFolder
    {
        get => (string)this[nameof(SherpaLibraryFolder)];
        set => this[nameof(SherpaLibraryFolder)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string ToolboxXamlFolder
    {
        get => (string)this[nameof(ToolboxXamlFolder)];
        set => this[nameof(ToolboxXamlFolder)] = value;
    }

    [UserScopedSetting, DefaultSettingValue("")]
    public string VBOFolder
    {
        get => (string)this[nameof(VBOFolder)];
        set => this[nameof(VBOFolder)] = value;
    }

    /// <summary>
    /// This is a separate entry from VBOFolder, so choosing a folder for snippets leaves the
    /// conversion's folder unchanged.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("")]
    public string VBOFolderForSnippets
    {
        get => (string)this[nameof(VBOFolderForSnippets)];
        set => this[nameof(VBOFolderForSnippets)] = value;
    }

    /// <summary>
    /// This is free text, not an enum, so any stored value comes back as it is, whether or not it
    /// names a wizard.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("Convert")]
    public string WizardType
    {
        get => (string)this[nameof(WizardType)];
        set => this[nameof(WizardType)] = value;
    }
}

// Stand-in for the maker's update checker (UpdateAppChecker), which no registry serves. The update
// source is a file on this machine named by the options file: {"LatestReleaseFile": "<path>"},
// holding the newest release date as yyyy.MM.dd.
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Windows;

namespace UpdateAppChecker;

public interface IUpdateChecker
{
    /// <summary>
    /// True when this release is the newest, false (after telling the user) when a newer one is
    /// out, null when the source is not set up.
    /// </summary>
    Task<bool?> CheckForUpdate();

    void ShowNeedToInitMessage();
}

public class UpdateChecker(string optionsFilePath, string releaseDate, string firstReleaseDate) : IUpdateChecker
{
    const string dateFormat = "yyyy.MM.dd";

    static DateTime parseDate(string text) => DateTime.ParseExact(text.Trim(), dateFormat, CultureInfo.InvariantCulture);

    /// <summary>
    /// Null when the options file, its source file or a valid date is missing.
    /// </summary>
    DateTime? readLatestRelease()
    {
        if (!File.Exists(optionsFilePath))
            return null;
        string? sourceFile;
        try
        {
            sourceFile = JsonDocument.Parse(File.ReadAllText(optionsFilePath)).RootElement
                                     .GetProperty("LatestReleaseFile").GetString();
        }
        catch (Exception ex) when (ex is JsonException or KeyNotFoundException or InvalidOperationException)
        {
            return null;
        }
        return File.Exists(sourceFile)
               && DateTime.TryParseExact(File.ReadAllText(sourceFile).Trim(), dateFormat, CultureInfo.InvariantCulture,
                                         DateTimeStyles.None, out DateTime latest)
               && latest >= parseDate(firstReleaseDate) ? latest : null;
    }

    static void show(string text, MessageBoxImage icon) =>
        Application.Current.Dispatcher.Invoke(() => MessageBox.Show(Application.Current.MainWindow, text, "Update", MessageBoxButton.OK, icon));

    public Task<bool?> CheckForUpdate() => Task.Run(() =>
    {
        DateTime? latest = readLatestRelease();
        if (latest is null)
            return (bool?)null;
        if (latest > parseDate(releaseDate))
        {
            show($"A newer release ({latest.Value.ToString(dateFormat)}) than this one ({releaseDate}) is out. Please update the program before converting.", MessageBoxImage.Warning);
            return false;
        }
        return true;
    });

    public void ShowNeedToInitMessage()
    {
        if (readLatestRelease() is null)
            show($"The update check is not set up. Write {{\"LatestReleaseFile\": \"<path>\"}} into '{optionsFilePath}', "
                 + $"and the newest release date as {dateFormat} (not before {firstReleaseDate}) into that file.", MessageBoxImage.Information);
    }
}

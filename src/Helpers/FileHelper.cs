using System.IO;

namespace Helpers;

public static class FileHelper
{
    public static string ExeFolder => AppContext.BaseDirectory;

    /// <summary>
    /// The folder when it exists, else its nearest existing parent, else the default folder (the
    /// exe folder when none is given).
    /// </summary>
    public static string GetInitialFolderForFolder(string? folder, string? defaultFolder = null)
    {
        string? current = string.IsNullOrWhiteSpace(folder) ? null : folder.GetAbsolutePath();
        while (current != null && !Directory.Exists(current))
            current = Path.GetDirectoryName(current);
        return current ?? defaultFolder ?? ExeFolder;
    }

    public static string GetInitialFolderForFolder(ref string folder) => GetInitialFolderForFolder(folder, null);

    /// <summary>
    /// The folder of the file, on the same terms as <see cref="GetInitialFolderForFolder(string?, string?)"/>.
    /// </summary>
    public static string GetInitialFolderForFile(string? file, string? defaultFolder = null) =>
        GetInitialFolderForFolder(string.IsNullOrWhiteSpace(file) ? null : Path.GetDirectoryName(file.GetAbsolutePath()), defaultFolder);

    public static string GetInitialFolderForFile(ref string path, string defaultFolder) => GetInitialFolderForFile(path, defaultFolder);

    /// <summary>
    /// A relative path resolves under the exe folder.
    /// </summary>
    public static string GetAbsolutePath(this string path) => Path.GetFullPath(path, ExeFolder);

    public static string GetAbsolutePath(ref string path) => path.GetAbsolutePath();

    /// <summary>
    /// The full path without a trailing separator, upper-cased for case-insensitive comparison; an
    /// empty text stays empty.
    /// </summary>
    public static string NormalizePath(string path) =>
        string.IsNullOrWhiteSpace(path) ? string.Empty
        : Path.TrimEndingDirectorySeparator(Path.GetFullPath(path)).ToUpperInvariant();

    public static void EnsureFolderExists(ref string folder) => Directory.CreateDirectory(folder);
}

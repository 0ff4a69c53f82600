using System.Diagnostics;

namespace Helpers;

public static class Explorer
{
    /// <summary>
    /// Opens Explorer with the item selected.
    /// </summary>
    public static void OpenFolderAndSelectItem(string path) =>
        Process.Start("explorer.exe", $"/select,\"{path}\"");

    public static void OpenFolderAndSelectItem(ref string path) => OpenFolderAndSelectItem(path);
}

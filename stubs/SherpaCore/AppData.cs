// Stand-in for the Sherpa core library (SherpaCore), which no registry serves: only the members
// this program calls.
using System.IO;
using System.Text;

namespace SherpaCore;

public static class AppData
{
    /// <summary>
    /// The folder of the running program.
    /// </summary>
    public static string DefaultFolder => AppContext.BaseDirectory;

    public static string AppDatasFolder => Path.Combine(DefaultFolder, "app_data");
}

public static class DataTableFwSerializer
{
    public static Encoding Encoding { get; set; } = Encoding.UTF8;
}

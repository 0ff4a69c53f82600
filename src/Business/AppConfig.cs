using System.IO;
using System.Text;

namespace BluePrismCnv.Business;

/// <summary>
/// The program's fixed configuration.
/// </summary>
public class AppConfig
{
    public static AppConfig Instance { get; } = new();

    /// <summary>
    /// Relative to AppData.DefaultFolder.
    /// </summary>
    public string LogTemplateFilePath { get; } = Path.Combine("app_data", "LogTemplate.html");

    public Encoding ChildProcessConsoleEncoding { get; } = Encoding.UTF8;
}

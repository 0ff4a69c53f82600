/*
 * Builds the HTML migration log by filling a template file with the statistics text and a
 * JavaScript array of log messages. It saves the page in a folder under a timestamped name and
 * returns the path.
 */
using BluePrismCnv.Business;
using SherpaCore;
using SherpaCore.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace BluePrismCnv.Models;

public static class HtmlLogHelper
{
    const string _statisticsLabel = "__STATISTICS__";
    const string _contentLabel = "__MESSAGES__";

    public static string CreateLog(in IEnumerable<LogMessage> messages, in string statisticsText, in string saveFolderPath)
    {
        // The template path is relative to AppData.DefaultFolder, and each placeholder occurrence
        // is replaced.
        string template = File.ReadAllText(Path.Combine(AppData.DefaultFolder, AppConfig.Instance.LogTemplateFilePath));
        string completedFile = template.Replace(_statisticsLabel, statisticsText)
                                   .Replace(_contentLabel, GetMessages(messages));
        string savePath = ResolveFilePath(in saveFolderPath);
        File.WriteAllText(savePath, completedFile);
        return savePath;
    }


    /// <summary>
    /// Serializes with camelCase names, enums as strings, and an encoder that leaves non-Latin
    /// characters unescaped. It then unquotes the level, place, message and stage keys so the
    /// output is a JavaScript object literal. Those replacements match only when the properties
    /// appear in that order with string values.
    /// </summary>
    internal static string GetMessages(in IEnumerable<LogMessage> messages)
    {
        var options = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.All),
            WriteIndented = false,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };
        options.Converters.Add(new JsonStringEnumConverter());
        var txt = JsonSerializer.Serialize(messages, options);
        txt = txt.TrimStart('{')
                 .TrimEnd('}')
                 .Trim()
                 .Replace("{\"level\":\"", "{level:\"")
                 .Replace("\",\"place\":\"", "\",place:\"")
                 .Replace("\",\"message\":\"", "\",message:\"")
                 .Replace("\",\"stage\":\"", "\",stage:\"");
        txt = "const logMessagesData=" + txt + ";";
        return txt;
    }


    internal static string ResolveFilePath(in string destinationFolder)
    {
        // The name uses local time to the minute with underscores instead of colons, so two logs
        // in the same minute get the same path and the later write overwrites the earlier.
        var dt = System.DateTime.Now.ToString("yyyy-MM-dd HH_mm");

        return Path.Combine(destinationFolder, $"MigrationLog ({dt}).html");
    }
}

/*
 * Scans a folder tree for Blue Prism exports, reads every page of every process and object in
 * them, and groups the pages by a signature of their stages. The first constructor callback gets
 * the file count once. The second gets the one-based number of each file as it is read. Only
 * signatures found in more than one place become groups in the returned text.
 */
using System.IO;
using System.Text;
using BluePrismCnv.Business.BluePrism.Models;
using BluePrismCnv.Business.Sherpa;

namespace BluePrismCnv.Business.BluePrism;

/// <summary>
/// Finds the duplicate pages across the Blue Prism projects under a folder: pages whose stages
/// have the same types, names and resources in the same order.
/// </summary>
public class DuplicatesMappingCreator(Action<int> filesCountCallback, Action<int> fileNumCallback)
{
    static readonly string[] extensions = [".bprelease", ".bpprocess", ".bpobject"];

    /// <summary>
    /// Gives one line per stage. For example, an Action stage "Login" calling object Web, action
    /// Open gives "Action|Login|Web|Open"; other stages end with an empty field. Ids and positions
    /// are left out, so copied pages match.
    /// </summary>
    static string signature(XPage page) => string.Join("\n", page.Stages.Select(x =>
        $"{x.Type}|{x.Name}|{(x is XAction action ? action.Resource.Object + "|" + action.Resource.Action : "")}"));

    public string CreateMap(string folder, Action<string> log, ICancellation cancellation)
    {
        // The extension check is case-insensitive, so ".BPObject" counts too.
        List<string> files = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                                      .Where(x => extensions.Contains(Path.GetExtension(x).ToLowerInvariant()))
                                      .ToList();
        filesCountCallback(files.Count);

        Dictionary<string, List<string>> places = [];
        for (int i = 0; i < files.Count; i++)
        {
            // Cancellation is checked between files, not within one file's pages.
            cancellation.Check();
            fileNumCallback(i + 1);
            log(files[i]);
            foreach (XProcess process in BluePrismReader.Read(files[i]))
                foreach (XPage page in process.Pages)
                {
                    string key = signature(page);
                    if (!places.TryGetValue(key, out List<string>? pagePlaces))
                        places.Add(key, pagePlaces = []);
                    pagePlaces.Add($"{files[i]} > {process.Name} > {page.Name}");
                }
        }

        List<List<string>> groups = places.Values.Where(x => x.Count > 1).ToList();
        if (groups.Count == 0)
            return $"No duplicate pages in the {files.Count} files under '{folder}'.";

        var text = new StringBuilder($"Duplicate pages in the {files.Count} files under '{folder}': {groups.Count} groups.\n");
        for (int i = 0; i < groups.Count; i++)
        {
            text.Append($"\nGroup {i + 1} ({groups[i].Count} pages):\n");
            foreach (string place in groups[i])
                text.Append($"   {place}\n");
        }
        return text.ToString();
    }
}

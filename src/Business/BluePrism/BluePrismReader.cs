/*
 * Loads a Blue Prism export and turns each process element into an XProcess whose pages hold their
 * stages. Read accepts either a root process element or a root whose contents items hold process
 * children. readProcess groups the stages by their subsheetid, so each subsheet becomes a page,
 * and puts a main page for the stages without one in front.
 */
using System.IO;
using System.Xml.Linq;
using BluePrismCnv.Business.BluePrism.Models;

namespace BluePrismCnv.Business.BluePrism;

public record XPage(string Id, string Name, IReadOnlyList<XStage> Stages);

/// <summary>
/// A Blue Prism process or object (IsObject) with its pages, the main page first.
/// </summary>
public record XProcess(string Name, bool IsObject, IReadOnlyList<XPage> Pages);

/// <summary>
/// Reads .bpprocess, .bpobject and .bprelease files by local names, namespaces ignored.
/// </summary>
public static class BluePrismReader
{
    public static IReadOnlyList<XProcess> Read(string file)
    {
        XElement root = XDocument.Load(file).Root!;
        // A root that is not a process and has no contents element gives an empty list rather than
        // an error.
        IEnumerable<XElement> processes = root.Name.LocalName == "process"
            ? [root]
            : root.Child("contents")?.Elements().SelectMany(item => item.Children("process")) ?? [];
        return processes.Select(readProcess).ToList();
    }

    static XProcess readProcess(XElement process)
    {
        bool isObject = (string?)process.Attribute("type") == "object";
        // Stages with no subsheetid are keyed by the empty string, which is the id that readPage
        // gives the main page below.
        ILookup<string, XElement> stagesByPage = process.Children("stage").ToLookup(x => x.Child("subsheetid")?.Value ?? "");
        string mainPage = isObject ? "Initialise" : "Main Page";

        // A page with no stages gets an empty list, because a lookup returns an empty sequence for
        // a missing key.
        XPage readPage(string id, string name) => new(id, name, stagesByPage[id].Select(x => XStage.Create(x, name)).ToList());

        return new((string?)process.Attribute("name") ?? "", isObject,
                   process.Children("subsheet")
                          .Select(x => readPage((string?)x.Attribute("subsheetid") ?? "", x.Child("name")?.Value ?? ""))
                          .Prepend(readPage("", mainPage))
                          .ToList());
    }
}

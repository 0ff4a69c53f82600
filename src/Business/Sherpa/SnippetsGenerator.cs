/*
 * Reads every .bpobject and .bprelease file directly in the given folder through BluePrismReader,
 * keeps only the objects among the processes read, and hands each to the one PageConverter built
 * from the palette, linker and arranger. The converter writes the object's snippets into a folder
 * named after it under the library folder and yields each one. Conversion messages go through
 * LogMessage.ToText to the caller's log. Cancellation is checked before each object, and the ref
 * overload only forwards its values.
 */
using System.IO;
using BluePrismCnv.Business.BluePrism;
using SherpaCore.Models;

namespace BluePrismCnv.Business.Sherpa;

/// <summary>
/// Converts each page of the Blue Prism objects in a folder into the snippet
/// "&lt;library folder&gt;/&lt;Object&gt;/&lt;Page&gt;.process", which conversions call.
/// </summary>
public class SnippetsGenerator(BlocksPalette palette, ILinker linker, IPositionsArranger arranger) : ISnippetsGenerator
{
    private readonly PageConverter _pageConverter = new(palette, linker, arranger);

    public void GenerateSnippets(ref string vboFolder, ref string sherpaLibraryFolder, Action<string> log, ICancellation cancellation) =>
        GenerateSnippets(vboFolder, sherpaLibraryFolder, log, cancellation);

    public void GenerateSnippets(string vboFolder, string sherpaLibraryFolder, Action<string> log, ICancellation cancellation)
    {
        // Only the library folder is set: the four flags are off, the other texts are empty, the
        // list is empty, and the callback always completes with false.
        var settings = new ConvertSettings(false, false, false, false, sherpaLibraryFolder, "", "", [], _ => Task.FromResult(false));
        var context = new ConversionContext(settings, new Dictionary<string, string>(),
                                            (level, page, message, stage) => log(new LogMessage(level, page, message, stage).ToText()),
                                            cancellation, null, sherpaLibraryFolder);
        int count = 0;
        // GetFiles searches the top folder only; one file can give several processes through
        // SelectMany, and those that are not objects are dropped.
        foreach (XProcess xObject in Directory.GetFiles(vboFolder, "*.bpobject").Concat(Directory.GetFiles(vboFolder, "*.bprelease"))
                                              .SelectMany(BluePrismReader.Read).Where(x => x.IsObject))
        {
            cancellation.Check();
            foreach (string snippet in _pageConverter.ConvertToFolder(xObject, Path.Combine(sherpaLibraryFolder, xObject.Name), context))
            {
                log($"Snippet: {snippet}");
                count++;
            }
        }
        // The count is the number of snippet names yielded, so it is 0 when the folder holds no
        // objects.
        log($"Done: {count} snippets generated.");
    }
}

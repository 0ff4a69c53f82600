/*
 * Loads the Block elements of every .xaml file in the folder, without recursing into subfolders,
 * into one dictionary of blocks keyed by name.
 */
using System.IO;
using System.Xml.Linq;

namespace BluePrismCnv.Business.Sherpa;

public record PaletteBlock(string Name, IReadOnlyList<string> Properties, IReadOnlyList<string> Connections);

/// <summary>
/// The Sherpa blocks of every *.xaml palette in a folder:
/// &lt;Palette&gt;&lt;Block Name=".."&gt;&lt;Property Name=".."/&gt;&lt;Connection Name=".."/&gt;&lt;/Block&gt;&lt;/Palette&gt;.
/// </summary>
public class BlocksPalette
{
    public BlocksPalette(string folder)
    {
        static IReadOnlyList<string> names(XElement block, string kind) =>
            block.Elements(kind).Select(x => (string)x.Attribute("Name")!).ToList();

        // A block name that appears twice, in one file or across files, makes ToDictionary throw
        // ArgumentException, so the whole palette fails to load.
        Blocks = Directory.GetFiles(folder, "*.xaml")
                          .SelectMany(file => XDocument.Load(file).Root!.Elements("Block"))
                          .Select(x => new PaletteBlock((string)x.Attribute("Name")!, names(x, "Property"), names(x, "Connection")))
                          .ToDictionary(x => x.Name);
    }

    public IReadOnlyDictionary<string, PaletteBlock> Blocks { get; }
}

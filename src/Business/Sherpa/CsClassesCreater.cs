using System.IO;
using System.Text;
using SherpaCore;

namespace BluePrismCnv.Business.Sherpa;

/// <summary>
/// C# source text of constants for the palette in the ToolboxXamlFolder setting (relative to
/// AppData.DefaultFolder): block names, and property and connection names per block.
/// </summary>
public class CsClassesCreater
{
    static BlocksPalette readPalette() => new(Path.Combine(AppData.DefaultFolder, Settings.Default.ToolboxXamlFolder));

    /// <summary>
    /// A name made into a valid identifier: other characters become '_', a leading digit gets a '_'.
    /// </summary>
    static string identifier(string name)
    {
        string id = new(name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
        return id.Length == 0 || char.IsDigit(id[0]) ? "_" + id : id;
    }

    static string staticClass(string className, IEnumerable<string> names)
    {
        var text = new StringBuilder($"public static class {identifier(className)}\n{{\n");
        foreach (string name in names)
            text.Append($"    public const string {identifier(name)} = \"{name}\";\n");
        return text.Append("}\n").ToString();
    }

    public string CreateBlocksClasses() => staticClass("Blocks", readPalette().Blocks.Keys);

    public string CreatePropertiesClasses() =>
        string.Join("\n", readPalette().Blocks.Values.Select(x => staticClass(x.Name + "Properties", x.Properties)));

    public string CreateConnectionsClasses() =>
        string.Join("\n", readPalette().Blocks.Values.Select(x => staticClass(x.Name + "Connections", x.Connections)));
}

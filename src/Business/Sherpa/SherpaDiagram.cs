/*
 * Holds a converted page in memory: its blocks with positions and properties, the connections
 * between them, and the page's variables. PageConverter fills it through Add, Linker then adds
 * connections by block id, PositionsArranger sets X and Y, and ToXml writes the result.
 */
using System.Xml.Linq;
using BluePrismCnv.Business.BluePrism;
using BluePrismCnv.Business.BluePrism.Models;

namespace BluePrismCnv.Business.Sherpa;

/// <summary>
/// A block of a diagram, made from a stage; a ToDo container holds child blocks.
/// </summary>
public class SherpaBlock(string type, string name, XStage? stage)
{
    /// <summary>
    /// Empty until SherpaDiagram.Add assigns it. Blocks that only sit inside a container keep it
    /// empty.
    /// </summary>
    public string Id { get; set; } = "";
    public string Type { get; } = type;
    public string Name { get; } = name;
    public XStage? Stage { get; } = stage;
    public double X { get; set; }
    public double Y { get; set; }
    public bool Collapsed { get; set; }
    public Dictionary<string, string> Properties { get; } = [];
    public List<SherpaBlock> Children { get; } = [];
}

public record SherpaConnection(string From, string Port, string To);

public record SherpaVariable(string Name, string Type, string Value);

/// <summary>
/// One Blue Prism page as a Sherpa diagram, saved as "&lt;page&gt;.process".
/// </summary>
public class SherpaDiagram(XPage page)
{
    public XPage Page { get; } = page;
    public string FileName => Page.Name + ".process";
    public List<SherpaVariable> Variables { get; } = [];
    public List<SherpaBlock> Blocks { get; } = [];
    public List<SherpaConnection> Connections { get; } = [];

    public SherpaBlock Add(SherpaBlock block)
    {
        // Ids follow the order of insertion. For example, the third block added gets "b3".
        block.Id = "b" + (Blocks.Count + 1);
        Blocks.Add(block);
        return block;
    }

    /// <summary>
    /// Child blocks are written with their Type only. Collapsed appears only when true, because
    /// XElement skips null content.
    /// </summary>
    public XElement ToXml() => new("Diagram", new XAttribute("Name", Page.Name),
        Variables.Select(v => new XElement("Variable", new XAttribute("Name", v.Name), new XAttribute("Type", v.Type), new XAttribute("Value", v.Value))),
        Blocks.Select(b => new XElement("Block", new XAttribute("Id", b.Id), new XAttribute("Type", b.Type), new XAttribute("Name", b.Name),
                                        new XAttribute("X", b.X), new XAttribute("Y", b.Y),
                                        b.Collapsed ? new XAttribute("Collapsed", true) : null,
                                        b.Properties.Select(p => new XElement("Property", new XAttribute("Name", p.Key), new XAttribute("Value", p.Value))),
                                        b.Children.Select(c => new XElement("Block", new XAttribute("Type", c.Type))))),
        Connections.Select(c => new XElement("Connection", new XAttribute("From", c.From), new XAttribute("Port", c.Port), new XAttribute("To", c.To))));
}

/*
 * Models a Blue Prism stage element as read-only fields plus links and inputs that are read from
 * the element on each access. Subclasses for Action and Navigate stages add the called resource or
 * the navigation steps. Create picks the subclass from the raw type attribute. The extension
 * helpers match child elements by local name only, so namespaced and plain exports read alike.
 */
using System.Xml.Linq;

namespace BluePrismCnv.Business.BluePrism.Models;

/// <summary>
/// One Blue Prism stage, read by local names.
/// </summary>
public class XStage
{
    protected XStage(XElement element, string page)
    {
        Element = element;
        Page = page;
        Id = (string?)element.Attribute("stageid") ?? "";
        Name = (string?)element.Attribute("name") ?? "";
        // The match is case-sensitive. A missing attribute or an unmatched name gives Undefined.
        Type = Enum.TryParse((string?)element.Attribute("type"), out StageTypesEm type) ? type : StageTypesEm.Undefined;
        XElement? display = element.Child("display");
        // A stage with no display element, or no x or y, sits at 0. A value that is not a number
        // makes the explicit cast throw FormatException.
        X = (double?)display?.Attribute("x") ?? 0;
        Y = (double?)display?.Attribute("y") ?? 0;
    }

    /// <summary>
    /// Builds the model class that fits the stage's type.
    /// </summary>
    public static XStage Create(XElement element, string page) => (string?)element.Attribute("type") switch
    {
        nameof(StageTypesEm.Action) => new XAction(element, page),
        nameof(StageTypesEm.Navigate) => new XNavigate(element, page),
        _ => new XStage(element, page)
    };

    public string Id { get; }
    public string Name { get; }
    public StageTypesEm Type { get; }
    public string Page { get; }
    public double X { get; }
    public double Y { get; }
    public XElement Element { get; }
    public string OuterXml => Element.ToString();

    /// <summary>
    /// Each returns null where its link child is absent. Linker follows these values as stage ids.
    /// </summary>
    public string? OnSuccess => Element.Child("onsuccess")?.Value;
    public string? OnTrue => Element.Child("ontrue")?.Value;
    public string? OnFalse => Element.Child("onfalse")?.Value;

    /// <summary>
    /// The stage's inputs as name and expression.
    /// </summary>
    public IEnumerable<(string Name, string Value)> Inputs =>
        Element.Child("inputs")?.Children("input").Select(x => ((string?)x.Attribute("name") ?? "", (string?)x.Attribute("expr") ?? "")) ?? [];
}

public record XResource(string Object, string Action);

public class XAction : XStage
{
    /// <summary>
    /// A missing resource element or attribute gives empty strings, so the mapping key
    /// PageConverter builds for such a stage is "/".
    /// </summary>
    internal XAction(XElement element, string page) : base(element, page)
    {
        XElement? resource = element.Child("resource");
        Resource = new((string?)resource?.Attribute("object") ?? "", (string?)resource?.Attribute("action") ?? "");
    }

    public XResource Resource { get; }
}

public class XNavigate : XStage
{
    /// <summary>
    /// The steps are read once, into a list, when the stage is built.
    /// </summary>
    internal XNavigate(XElement element, string page) : base(element, page) =>
        Steps = element.Children("step").Select(x => new XStep(x)).ToList();

    public IEnumerable<XStep> Steps { get; }
}

public record XStepAction(string Id, IReadOnlyList<(string Name, string Value)> Arguments);

/// <summary>
/// One step of a Navigate stage; Action is null where the step has none.
/// </summary>
public class XStep(XElement element)
{
    /// <summary>
    /// Each argument pairs its id child with its value child, and a missing child becomes an empty
    /// string.
    /// </summary>
    public XStepAction? Action { get; } = element.Child("action") is { } action
        ? new(action.Child("id")?.Value ?? "",
              action.Child("arguments")?.Children("argument").Select(x => (x.Child("id")?.Value ?? "", x.Child("value")?.Value ?? "")).ToList() ?? [])
        : null;
}

internal static class XElementExtensions
{
    public static IEnumerable<XElement> Children(this XElement element, string localName) =>
        element.Elements().Where(x => x.Name.LocalName == localName);

    /// <summary>
    /// Returns the first matching child, or null when there is none.
    /// </summary>
    public static XElement? Child(this XElement element, string localName) => element.Children(localName).FirstOrDefault();
}

using System.IO;
using System.Text.Json;
using BluePrismCnv.Business.BluePrism;
using BluePrismCnv.Business.BluePrism.Models;
using SherpaCore.Models;

namespace BluePrismCnv.Business.Sherpa;

/// <summary>
/// What one conversion run shares: its settings, the policies' mappings, the log, the
/// cancellation, the statistics (none for snippets) and the objects converted so far.
/// </summary>
internal record ConversionContext(ConvertSettings Settings, IReadOnlyDictionary<string, string> Mappings, LogCallback Log,
                                  ICancellation Cancellation, IConvertStatistics? Statistics, string ProjectFolder)
{
    /// <summary>
    /// Object names handled in this run. They are added before any file work, so an object whose
    /// pages call its own actions does not recurse.
    /// </summary>
    public HashSet<string> ConvertedObjects { get; } = [];
}

/// <summary>
/// Converts Blue Prism pages into Sherpa diagrams; shared by the convertor and the snippets
/// generator.
/// </summary>
internal class PageConverter(BlocksPalette palette, ILinker linker, IPositionsArranger arranger)
{
    /// <summary>
    /// Merges the policies in order: "Object/Action", "Navigate/&lt;action id&gt;" or a stage type
    /// name to a palette block. A mapping to a block that the palette lacks is logged and ignored.
    /// </summary>
    public Dictionary<string, string> LoadPolitics(IEnumerable<string> paths, LogCallback log)
    {
        // The indexer assigns, so a later file overrides an earlier one for the same key. For
        // example, if two policies both map "Web/Open", the second file's block wins.
        Dictionary<string, string> mappings = [];
        foreach (string path in paths)
        {
            using JsonDocument policy = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            // The root must be a JSON object. GetString throws for numbers, booleans, arrays and
            // objects, which stops the whole load.
            foreach (JsonProperty mapping in policy.RootElement.EnumerateObject())
            {
                string block = mapping.Value.GetString()!;
                // Only blocks the palette has are kept, so createBlock's palette lookup cannot
                // fail for a mapped name.
                if (palette.Blocks.ContainsKey(block))
                    mappings[mapping.Name] = block;
                else
                    log(MsgLevelEm.WARN, Path.GetFileName(path), $"'{mapping.Name}' is mapped to the block '{block}', which the palette lacks; ignored.", null);
            }
        }
        return mappings;
    }

    /// <summary>
    /// Pages are converted in their stored order, so the main page comes first in the result.
    /// </summary>
    public List<SherpaDiagram> ConvertPages(XProcess process, ConversionContext context) =>
        process.Pages.Select(page => convertPage(process, page, context)).ToList();

    /// <summary>
    /// The folder is created first, so an object's nested folder needs no setup of its own. An
    /// existing file of the same name is overwritten.
    /// </summary>
    public static string Save(SherpaDiagram diagram, string folder)
    {
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, diagram.FileName);
        diagram.ToXml().Save(path);
        return path;
    }

    /// <summary>
    /// Converts, links, arranges and saves every page into the folder; returns the saved files.
    /// </summary>
    public List<string> ConvertToFolder(XProcess process, string folder, ConversionContext context)
    {
        // Uses the same Link, Arrange and Save order as Convertor.Convert, but without progress
        // reporting. convertObject calls it for VBO objects.
        List<SherpaDiagram> diagrams = ConvertPages(process, context);
        diagrams.ForEach(linker.Link);
        diagrams.ForEach(arranger.Arrange);
        return diagrams.Select(diagram => Save(diagram, folder)).ToList();
    }

    SherpaDiagram convertPage(XProcess process, XPage page, ConversionContext context)
    {
        var diagram = new SherpaDiagram(page);
        foreach (XStage stage in page.Stages)
        {
            // Checked before each stage. The filter below lets OperationCanceledException through,
            // while any other failure only marks this stage.
            context.Cancellation.Check();
            ConvertStatusEm status;
            try
            {
                status = convertStage(process, stage, diagram, context);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // The failing stage is logged as critical and recorded as Exception, and the loop
                // goes on. Blocks it added before throwing stay in the diagram.
                context.Log(MsgLevelEm.CRITICAL, page.Name, ex.Message, stage.Name);
                status = ConvertStatusEm.Exception;
            }
            context.Statistics?.Add(stage, status);
        }
        return diagram;
    }

    ConvertStatusEm convertStage(XProcess process, XStage stage, SherpaDiagram diagram, ConversionContext context)
    {
        // Local helpers read the stage's own element. add creates one block and reports Half when
        // createBlock met a property that the block lacks.
        string? attribute(string child, string name) => (string?)stage.Element.Child(child)?.Attribute(name);
        string text(string child) => stage.Element.Child(child)?.Value ?? "";
        ConvertStatusEm add(string blockName, IEnumerable<(string Name, string Value)> properties)
        {
            bool isHalf = false;
            diagram.Add(createBlock(blockName, stage, properties, ref isHalf, context));
            return isHalf ? ConvertStatusEm.Half : ConvertStatusEm.Converted;
        }

        switch (stage.Type)
        {
            case StageTypesEm.Start:
            case StageTypesEm.End:
                // These use the palette block with the same name as the stage type. If the palette
                // lacks it, createBlock throws and the stage becomes Exception.
                return add(stage.Type.ToString(), []);
            case StageTypesEm.Decision:
                return add("If", [("Condition", attribute("decision", "expression") ?? "")]);
            case StageTypesEm.Calculation:
                return add("Assign", [("Variable", attribute("calculation", "stage") ?? ""), ("Expression", attribute("calculation", "expression") ?? "")]);
            case StageTypesEm.SubSheet:
                // A SubSheet stage names the called page by its id in processid. An id that
                // matches no page of this process throws, and the stage becomes Exception.
                XPage called = process.Pages.FirstOrDefault(x => x.Id == text("processid"))
                               ?? throw new InvalidDataException($"The called page '{text("processid")}' is not in '{process.Name}'.");
                return add("CallDiagram", [("Diagram", called.Name + ".process")]);
            case StageTypesEm.Note:
                // Adds a Comment block but always reports Comment, even when createBlock would
                // have made the stage Half.
                add("Comment", [("Text", text("narrative"))]);
                return ConvertStatusEm.Comment;
            case StageTypesEm.Data:
            case StageTypesEm.Collection:
                // Adds no block, only a variable holding the stage's name, data type text and
                // initial value text.
                diagram.Variables.Add(new(stage.Name, text("datatype"), text("initialvalue")));
                return ConvertStatusEm.Converted;
            case StageTypesEm.Anchor:
            // Adds nothing. Linker passes through an Anchor to the stage its onsuccess points to.
            case StageTypesEm.ProcessInfo:
            case StageTypesEm.SubSheetInfo:
                return ConvertStatusEm.Converted;
            case StageTypesEm.Action when stage is XAction action:
                if (context.Mappings.TryGetValue($"{action.Resource.Object}/{action.Resource.Action}", out string? mapped))
                    return add(mapped, stage.Inputs);
                string snippet = Path.Combine(context.Settings.LibraryFolder, action.Resource.Object, action.Resource.Action + ".process");
                // Directory.Exists is false for an empty setting, so an unset folder skips this
                // branch instead of resolving the file against the working directory.
                if (Directory.Exists(context.Settings.LibraryFolder) && File.Exists(snippet))
                    return add("CallSnippet", stage.Inputs.Prepend(("Snippet", snippet)));
                string objectFile = Path.Combine(context.Settings.VBOFolder, action.Resource.Object + ".bpobject");
                if (Directory.Exists(context.Settings.VBOFolder) && File.Exists(objectFile))
                {
                    // The object is converted before the call block is added. If it throws, for
                    // example because the object has no such page, no CallDiagram block is left
                    // behind.
                    convertObject(objectFile, action.Resource, context);
                    // The path is relative, so it matches the Objects folder that convertObject
                    // writes under the project folder.
                    return add("CallDiagram", stage.Inputs.Prepend(("Diagram", Path.Combine("Objects", action.Resource.Object, action.Resource.Action + ".process"))));
                }
                break;
            // A Navigate stage with no steps skips this case and falls through to the stage-type
            // mapping below.
            case StageTypesEm.Navigate when stage is XNavigate navigate && navigate.Steps.Any():
                ConvertStatusEm navigateStatus = ConvertStatusEm.Converted;
                foreach (XStep step in navigate.Steps)
                {
                    ConvertStatusEm stepStatus = step.Action != null && context.Mappings.TryGetValue($"Navigate/{step.Action.Id}", out string? stepBlock)
                        ? add(stepBlock, step.Action.Arguments)
                        : toDo(stage, diagram, context, $"The Navigate step '{step.Action?.Id}' is not converted.");
                    context.Statistics?.Add(step, stepStatus);
                    // The overall status takes the first non-Converted step status, and is then
                    // pinned to Unconverted once any step is Unconverted. For example, Converted,
                    // Half, Converted gives Half, and Half, Unconverted gives Unconverted.
                    if (stepStatus == ConvertStatusEm.Unconverted || navigateStatus == ConvertStatusEm.Converted)
                        navigateStatus = stepStatus;
                }
                return navigateStatus;
        }
        // Remaining stages look up a policy keyed by the enum name, for example "Code". An unknown
        // type looks up "Undefined".
        return context.Mappings.TryGetValue(stage.Type.ToString(), out string? typeBlock)
            ? add(typeBlock, stage.Inputs)
            : toDo(stage, diagram, context, $"The {stage.Element.Attribute("type")?.Value} stage is not converted.");
    }

    /// <summary>
    /// Inputs and step arguments fill the block's properties of the same name; one that has no
    /// such property is logged and makes the stage Half.
    /// </summary>
    SherpaBlock createBlock(string blockName, XStage stage, IEnumerable<(string Name, string Value)> properties, ref bool isHalf, ConversionContext context)
    {
        // An unknown block name throws KeyNotFoundException, which convertPage turns into an
        // Exception status.
        PaletteBlock paletteBlock = palette.Blocks[blockName];
        var block = new SherpaBlock(blockName, stage.Name, stage);
        foreach ((string name, string value) in properties)
        {
            // Property names are matched case-sensitively. If the same input name appears twice,
            // the last value is kept.
            if (paletteBlock.Properties.Contains(name))
                block.Properties[name] = value;
            else
            {
                context.Log(MsgLevelEm.WARN, stage.Page, $"The block '{blockName}' has no property '{name}'.", stage.Name);
                // isHalf is only ever set, never cleared, so one unmatched property marks the
                // whole stage Half.
                isHalf = true;
            }
        }
        return block;
    }

    static ConvertStatusEm toDo(XStage stage, SherpaDiagram diagram, ConversionContext context, string message)
    {
        // With IsOuterXmlAsToDoName the container is named by the stage's whole XML text;
        // otherwise it is named by the stage's name.
        SherpaBlock container = diagram.Add(new("ToDo", context.Settings.IsOuterXmlAsToDoName ? stage.OuterXml : stage.Name, stage)
        {
            Collapsed = context.Settings.IsCollapsedToDoContainers
        });
        // The Stop child does not go through diagram.Add, so it gets no id and is saved as a bare
        // nested Block.
        if (context.Settings.IsAddStopForToDoContainers)
            container.Children.Add(new("Stop", "", null));
        context.Log(MsgLevelEm.ToDo, stage.Page, message, stage.Name);
        return ConvertStatusEm.Unconverted;
    }

    /// <summary>
    /// Converts the object's pages into "&lt;project&gt;/Objects/&lt;Object&gt;/" once a run and
    /// copies its references found in the DLL folder. Files already there are kept unless the
    /// decision callback answers true.
    /// </summary>
    void convertObject(string objectFile, XResource resource, ConversionContext context)
    {
        // First throws when the file holds no object. The page check runs on every call, even for
        // an object that is already converted.
        XProcess xObject = BluePrismReader.Read(objectFile).First(x => x.IsObject);
        if (!xObject.Pages.Any(x => x.Name == resource.Action))
            throw new InvalidDataException($"The object '{resource.Object}' has no page '{resource.Action}'.");
        // Add returns false for an object seen earlier in this run, and then nothing more is done.
        if (!context.ConvertedObjects.Add(resource.Object))
            return;

        string folder = Path.Combine(context.ProjectFolder, "Objects", resource.Object);
        if (Directory.Exists(folder) && Directory.EnumerateFileSystemEntries(folder).Any())
        {
            // The callback is waited on synchronously. A false answer keeps the existing files and
            // converts nothing, but the object still counts as converted for this run.
            if (!context.Settings.CleanObjFilesDecisionCallback(folder).GetAwaiter().GetResult())
                return;
            Directory.Delete(folder, true);
        }
        ConvertToFolder(xObject, folder, context);

        // References are the text of any reference element inside the object's ProcessInfo stages.
        // Each DLL found is copied to the project folder root, overwriting any earlier copy.
        foreach (string reference in xObject.Pages.SelectMany(x => x.Stages).Where(x => x.Type == StageTypesEm.ProcessInfo)
                                            .SelectMany(x => x.Element.Descendants().Where(e => e.Name.LocalName == "reference")).Select(x => x.Value))
        {
            string dll = Path.Combine(context.Settings.DllFolder, reference);
            if (Directory.Exists(context.Settings.DllFolder) && File.Exists(dll))
                File.Copy(dll, Path.Combine(context.ProjectFolder, reference), true);
            else
                context.Log(MsgLevelEm.WARN, resource.Object, $"The reference '{reference}' is not in the DLL folder.", null);
        }
    }
}

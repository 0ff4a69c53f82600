/*
 * Converts one named process, never an object, from a project file, and hands the page work to a
 * shared PageConverter. Convert runs Convert, Link, Arrangement and Save in that order, each over
 * all diagrams before the next starts, and brackets each phase with the progress callbacks. The
 * project file is written last and lists every diagram, with the first one as Main.
 */
using System.IO;
using System.Xml.Linq;
using BluePrismCnv.Business.BluePrism;
using BluePrismCnv.Business.BluePrism.Models;
using SherpaCore.Models;

namespace BluePrismCnv.Business.Sherpa;

public class Convertor(BlocksPalette palette, ILinker linker, IPositionsArranger arranger) : IConvertor
{
    private readonly PageConverter _pageConverter = new(palette, linker, arranger);

    /// <summary>
    /// Takes the first non-object process with exactly that name. A missing process throws, so
    /// callers get an error rather than an empty result.
    /// </summary>
    static XProcess readProcess(string projectFile, string processName) =>
        BluePrismReader.Read(projectFile).FirstOrDefault(x => !x.IsObject && x.Name == processName)
        ?? throw new InvalidDataException($"'{projectFile}' has no process '{processName}'.");

    /// <summary>
    /// projectFile is passed by ref but only read here.
    /// </summary>
    public IEnumerable<string> GetBluePrismProcessesNames(ref string projectFile) =>
        BluePrismReader.Read(projectFile).Where(x => !x.IsObject).Select(x => x.Name).ToList();

    public void CollectStatistics(string projectFile, string processName, LogCallback log, ICancellation cancellation, IStatistics statistics)
    {
        // Cancellation is checked once per page. The statistics receive every stage, including
        // unknown ones, which are also logged as warnings.
        foreach (XPage page in readProcess(projectFile, processName).Pages)
        {
            cancellation.Check();
            foreach (XStage stage in page.Stages)
            {
                statistics.Add(page.Name, stage);
                if (stage.Type == StageTypesEm.Undefined)
                    log(MsgLevelEm.WARN, page.Name, $"Unknown stage type '{stage.Element.Attribute("type")?.Value}'.", stage.Name);
            }
        }
    }

    /// <summary>
    /// Writes "&lt;result folder&gt;/&lt;process&gt;/&lt;process&gt;.sherpa" and a diagram per page
    /// beside it, in the phases Convert, Link, Arrangement and Save.
    /// </summary>
    public ConvertResult? Convert(string projectFile, string processName, string resultFolder, in ConvertSettings settings,
                                  LogCallback log, ICancellation cancellation, IProgessCallback progress, IConvertStatistics statistics)
    {
        XProcess process = readProcess(projectFile, processName);
        string projectFolder = Path.Combine(resultFolder, process.Name);
        // Cleaning deletes this process's whole earlier output, including the converted objects
        // stored under it.
        if (settings.IsCleanFolder && Directory.Exists(projectFolder))
            Directory.Delete(projectFolder, true);
        // Policies are loaded once per run. A new context is built each run, so its set of
        // converted objects also starts empty each time.
        var context = new ConversionContext(settings, _pageConverter.LoadPolitics(settings.PoliticsPaths, log), log, cancellation, statistics, projectFolder);

        progress.Convert.Start();
        List<SherpaDiagram> diagrams = _pageConverter.ConvertPages(process, context);
        progress.Convert.End();

        progress.Link.Start();
        diagrams.ForEach(linker.Link);
        progress.Link.End();

        progress.Arrangement.Start();
        diagrams.ForEach(arranger.Arrange);
        progress.Arrangement.End();

        progress.Save.Start();
        diagrams.ForEach(diagram => PageConverter.Save(diagram, projectFolder));
        string projectFilePath = Path.Combine(projectFolder, process.Name + ".sherpa");
        // diagrams[0] is the main page, because BluePrismReader always puts that page first and
        // ConvertPages keeps the page order.
        new XElement("Project", new XAttribute("Name", process.Name), new XAttribute("Main", diagrams[0].FileName),
                     diagrams.Select(x => new XElement("Diagram", new XAttribute("File", x.FileName))))
            .Save(projectFilePath);
        progress.Save.End();

        return new ConvertResult(projectFilePath);
    }
}

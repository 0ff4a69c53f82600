/*
 * Runs the converter from the test environment over sample Blue Prism files and checks what it
 * writes: the project file, the blocks, connections, variables and positions of each diagram, the
 * statistics text, the order of the progress phases, the log and the HTML log. Other facts cover a
 * faulty policy, an object with its DLLs and kept files, cancellation, and the global statistics
 * file.
 */
using System.Xml.Linq;
using BluePrismCnv.Business;
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Models;
using SherpaCore.Models;
using Xunit;

namespace BluePrismCnv.Tests;

public class ConvertTests
{
    /// <summary>
    /// Resolved per test, since xUnit builds a new class instance for each one.
    /// </summary>
    readonly IConvertor _convertor = TestEnv.Get<IConvertor>();

    (ConvertResult? result, ConvertStatistics statistics, TestEnv.Log log, List<string> phases) convert(
        string processName, string resultFolder, ConvertSettings settings, string project = "Invoice.bprelease")
    {
        var phases = new List<string>();
        // Each phase adds "<name> start" and "<name> end", so a test can assert the order of
        // Convert, Link, Arrangement and Save.
        StartEndCallback phase(string name) => new(() => phases.Add(name + " start"), () => phases.Add(name + " end"));
        var statistics = new ConvertStatistics();
        var log = new TestEnv.Log();
        ConvertResult? result = _convertor.Convert(TestEnv.Data(project), processName, resultFolder, in settings, log.Add, TestEnv.NotCancelled(),
                                                   new ProgessCallback(phase("Convert"), phase("Link"), phase("Arrangement"), phase("Save")), statistics);
        return (result, statistics, log, phases);
    }

    /// <summary>
    /// Renders each Block as Id:Type(property values joined by ';'), for example b2:Delay(5); a
    /// missing Id or Type attribute throws.
    /// </summary>
    static string blocks(XElement diagram) => string.Join(", ", diagram.Elements("Block").Select(b =>
        $"{b.Attribute("Id")!.Value}:{b.Attribute("Type")!.Value}({string.Join(";", b.Elements("Property").Select(p => p.Attribute("Value")!.Value))})"));

    /// <summary>
    /// Renders From-Port-To, for example b3-True-b4 for b3's True port.
    /// </summary>
    static string connections(XElement diagram) => string.Join(", ", diagram.Elements("Connection").Select(c =>
        $"{c.Attribute("From")!.Value}-{c.Attribute("Port")!.Value}-{c.Attribute("To")!.Value}"));

    [Fact]
    public void AProcessBecomesAProjectWithADiagramPerPage()
    {
        string resultFolder = TestEnv.NewFolder();
        var (result, statistics, log, phases) = convert("Invoice", resultFolder, TestEnv.Settings());

        string projectFolder = Path.Combine(resultFolder, "Invoice");
        Assert.Equal(Path.Combine(projectFolder, "Invoice.sherpa"), result!.SherpaProjectFilePath);
        Assert.Equal("<Project Name=\"Invoice\" Main=\"Main Page.process\"><Diagram File=\"Main Page.process\" /><Diagram File=\"Details.process\" /></Project>",
                     XElement.Load(result.SherpaProjectFilePath).ToString(SaveOptions.DisableFormatting));

        XElement main = XElement.Load(Path.Combine(projectFolder, "Main Page.process"));
        Assert.Equal("b1:Start(), b2:Delay(5), b3:If([Count] > 0), b4:CallDiagram(Details.process), b5:ToDo(), b6:Comment(Checks the invoices), b7:End()", blocks(main));
        // b3's False port goes straight to End b7, so both branches meet there.
        Assert.Equal("b1-Out-b2, b2-Out-b3, b3-True-b4, b3-False-b7, b4-Out-b5, b5-Out-b7", connections(main));
        Assert.Equal("<Variable Name=\"Count\" Type=\"number\" Value=\"0\" />", main.Element("Variable")!.ToString());
        Assert.Equal("<Block Id=\"b5\" Type=\"ToDo\" Name=\"Wait 5\" X=\"0\" Y=\"240\" Collapsed=\"true\"><Block Type=\"Stop\" /></Block>",
                     main.Elements("Block").ElementAt(4).ToString(SaveOptions.DisableFormatting));

        XElement details = XElement.Load(Path.Combine(projectFolder, "Details.process"));
        Assert.Equal("b1:Start(), b2:Click(), b3:ToDo(), b4:ToDo(), b5:End()", blocks(details));
        Assert.Equal("b1-Out-b2, b2-Out-b3, b3-Out-b4, b4-Out-b5", connections(details));
        // With one block per row, Y steps by 60 from 0 while X stays 0.
        Assert.Equal(["0,0", "0,60", "0,120", "0,180", "0,240"], details.Elements("Block").Select(b => $"{b.Attribute("X")!.Value},{b.Attribute("Y")!.Value}"));

        // Of 12 activities, 9 are converted, which gives 9/12 = 75%; Hover is nested under
        // Navigate. Line endings are normalized so the text matches on any platform.
        Assert.Equal("Total activities: 12\nConverted: 9\nConverted %: 75\nCommented: 1\nUnconverted, total count: 3\nUnconverted, by activities names:\n"
                     + " - WaitStart: 1\n - Navigate: 1\n      Navigate - Hover: 1\n - Undefined: 1\n", statistics.ToText().ReplaceLineEndings("\n"));
        Assert.Equal(["Convert start", "Convert end", "Link start", "Link end", "Arrangement start", "Arrangement end", "Save start", "Save end"], phases);
        Assert.Equal(3, log.Count(x => x.Level == MsgLevelEm.ToDo));

        string html = File.ReadAllText(HtmlLogHelper.CreateLog(log, statistics.ToText(TimeSpan.Zero), projectFolder));
        Assert.Contains("Converted %: 75", html);
        // The HTML log embeds each message as an object with its level, place, message and stage.
        Assert.Contains("{level:\"ToDo\",place:\"Details\",message:\"The Frobnicate stage is not converted.\",stage:\"Frobnicate\"}", html);
    }

    [Fact]
    public void FaultyStagesAreLoggedAndCounted()
    {
        string policy = Path.Combine(TestEnv.NewFolder(), "Faulty.json");
        // Sleep maps to Delay, which exists, while Click maps to a block that does not.
        File.WriteAllText(policy, "{ \"Utility - General/Sleep\": \"Delay\", \"Navigate/Click\": \"NoSuchBlock\" }");
        var (result, statistics, log, _) = convert("Broken", TestEnv.NewFolder(), TestEnv.Settings(politics: policy), "Broken.bpprocess");

        Assert.Equal("b1:Start(), b2:Delay(1), b3:End()",
                     blocks(XElement.Load(Path.Combine(Path.GetDirectoryName(result!.SherpaProjectFilePath)!, "Main Page.process"))));
        // Sleep counts as half converted and the SubSheet stage as an exception, once each.
        Assert.Equal(1, statistics.HalfConvertedActivitiesDic["Action {Utility - General} Sleep"]);
        Assert.Equal(1, statistics.ExceptionActivitiesDic["SubSheet"]);
        // The expected order is a warning placed at the policy file, then a warning and a critical
        // message on Main Page.
        Assert.Equal([(MsgLevelEm.WARN, "Faulty.json"), (MsgLevelEm.WARN, "Main Page"), (MsgLevelEm.CRITICAL, "Main Page")],
                     log.Select(x => (x.Level, x.Place)));
    }

    [Fact]
    public void AnObjectIsConvertedIntoTheProjectAndItsFilesKeptWhenAsked()
    {
        string resultFolder = TestEnv.NewFolder(), dllFolder = TestEnv.NewFolder();
        File.WriteAllText(Path.Combine(dllFolder, "mail.dll"), "dll");
        var asked = new List<string>();

        // The list records each folder the conversion asks about; the first run into an empty
        // result folder asks about none.
        var (result, _, log, _) = convert("Payments", resultFolder, TestEnv.Settings(TestEnv.Data("vbo"), dllFolder, false, asked));

        string projectFolder = Path.GetDirectoryName(result!.SherpaProjectFilePath)!;
        string objectFolder = Path.Combine(projectFolder, "Objects", "Mail");
        Assert.Equal(["Initialise.process", "Send.process"], Directory.GetFiles(objectFolder).Select(Path.GetFileName).Order());
        // The call in Main Page names the snippet by its path relative to the project folder.
        Assert.Contains("<Property Name=\"Diagram\" Value=\"" + Path.Combine("Objects", "Mail", "Send.process") + "\" />",
                        File.ReadAllText(Path.Combine(projectFolder, "Main Page.process")));
        Assert.True(File.Exists(Path.Combine(projectFolder, "mail.dll")));
        // mail.dll is copied beside the project, while missing.dll, absent from the DLL folder,
        // only gives a warning.
        Assert.Contains(log, x => x.Level == MsgLevelEm.WARN && x.Message.Contains("missing.dll"));
        Assert.Empty(asked);

        // Once a file in the object folder has been changed, the second run asks about that folder
        // once and leaves the file as it was.
        File.WriteAllText(Path.Combine(objectFolder, "Send.process"), "kept");
        convert("Payments", resultFolder, TestEnv.Settings(TestEnv.Data("vbo"), dllFolder, false, asked));
        Assert.Equal([objectFolder], asked);
        Assert.Equal("kept", File.ReadAllText(Path.Combine(objectFolder, "Send.process")));
    }

    [Fact]
    public void CancelledConversionStops()
    {
        ConvertSettings settings = TestEnv.Settings();
        var phase = new StartEndCallback(() => { }, () => { });
        // A cancellation already signalled ends the conversion with OperationCanceledException
        // instead of a result.
        Assert.Throws<OperationCanceledException>(() => _convertor.Convert(TestEnv.Data("Invoice.bprelease"), "Invoice", TestEnv.NewFolder(), in settings,
            (_, _, _, _) => { }, TestEnv.Cancelled(), new ProgessCallback(phase, phase, phase, phase), new ConvertStatistics()));
    }

    [Fact]
    public void GlobalStatisticsAddToTheFileAndKeepThePreviousOne()
    {
        var (_, statistics, _, _) = convert("Invoice", TestEnv.NewFolder(), TestEnv.Settings());
        string file = Path.Combine(TestEnv.NewFolder(), "_global_stat.txt");
        // Each line holds a count right-aligned to width 3, then U+2022, then a name.
        File.WriteAllLines(file, ["  2 \u2022 WaitStart", "  4 \u2022 Code"]);

        GlobalStatistics.Update(statistics, file);

        // Counts add up by name (WaitStart 2 + 1 = 3) and new names are appended, sorted from the
        // highest count; Navigate appears only as Navigate - Hover.
        Assert.Equal(["  4 \u2022 Code", "  3 \u2022 WaitStart", "  1 \u2022 Navigate - Hover", "  1 \u2022 Undefined"], File.ReadAllLines(file));
        // The previous content is kept unchanged in a file of the same name with _prev added.
        Assert.Equal(["  2 \u2022 WaitStart", "  4 \u2022 Code"], File.ReadAllLines(Path.ChangeExtension(file, null) + "_prev.txt"));
    }
}

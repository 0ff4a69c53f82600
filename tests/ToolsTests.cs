/*
 * Tests tool services: snippet generation from object files, mapping of duplicate pages across
 * processes, and C# constant classes built from Blocks.xaml. Each test checks exact log lines,
 * counters or text fragments.
 */
using System.Xml.Linq;
using BluePrismCnv.Business.BluePrism;
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Properties;
using Xunit;

namespace BluePrismCnv.Tests;

public class ToolsTests
{
    [Fact]
    public void SnippetsAreGeneratedForEachPageOfEachObject()
    {
        string library = TestEnv.NewFolder();
        var log = new List<string>();
        // Each log line goes into the list, so the exact messages can be compared afterwards.
        TestEnv.Get<ISnippetsGenerator>().GenerateSnippets(TestEnv.Data("vbo"), library, log.Add, TestEnv.NotCancelled());

        string[] snippets = [Path.Combine(library, "Mail", "Initialise.process"), Path.Combine(library, "Mail", "Send.process")];
        Assert.All(snippets, x => Assert.True(File.Exists(x)));
        // The log must list one line per snippet, in this order, then a closing count.
        Assert.Equal(["Snippet: " + snippets[0], "Snippet: " + snippets[1], "Done: 2 snippets generated."], log);
    }

    [Fact]
    public void CancelledSnippetsGenerationStops()
    {
        Assert.Throws<OperationCanceledException>(() =>
            TestEnv.Get<ISnippetsGenerator>().GenerateSnippets(TestEnv.Data("vbo"), TestEnv.NewFolder(), _ => { }, TestEnv.Cancelled()));
    }

    [Fact]
    public void DuplicatePagesAreGroupedWithTheirPlaces()
    {
        int filesCount = 0, fileNum = 0;
        // The two callbacks receive the file count and the current file number.
        string map = new DuplicatesMappingCreator(x => filesCount = x, x => fileNum = x)
            .CreateMap(TestEnv.Data("duplicates"), _ => { }, TestEnv.NotCancelled());

        // Both counters end at 2 after the two process files are read.
        Assert.Equal((2, 2), (filesCount, fileNum));
        Assert.Contains("1 groups", map);
        // Each page is listed as file > process > page, indented three spaces and ending in \n.
        Assert.Contains($"Group 1 (2 pages):\n   {TestEnv.Data("duplicates", "A.bpprocess")} > A > Login\n   {TestEnv.Data("duplicates", "B.bpprocess")} > B > Sign in\n", map);
        // Main Page must not be grouped here, even if both files have one.
        Assert.DoesNotContain("Main Page", map);
        // A folder without duplicates gives a map starting with the no-duplicates text.
        Assert.StartsWith("No duplicate pages", new DuplicatesMappingCreator(_ => { }, _ => { }).CreateMap(TestEnv.Data("vbo"), _ => { }, TestEnv.NotCancelled()));
    }

    [Fact]
    public void CsClassesNameEveryBlockPropertyAndConnection()
    {
        // This changes the shared Settings.Default for the rest of the process.
        Settings.Default.ToolboxXamlFolder = "app_data";
        var creater = TestEnv.Get<CsClassesCreater>();
        // The three outputs are joined so one Contains check can search them all.
        string text = creater.CreateBlocksClasses() + creater.CreatePropertiesClasses() + creater.CreateConnectionsClasses();

        foreach (XElement block in XElement.Load(Path.Combine(AppContext.BaseDirectory, "app_data", "Blocks.xaml")).Elements("Block"))
        {
            string name = block.Attribute("Name")!.Value;
            Assert.Contains($"public const string {name} = \"{name}\";", text);
            foreach (string kind in new[] { "Property", "Connection" })
            {
                // The expected members use a four-space indent and \n endings. A block with no
                // such elements expects an empty body, "{\n}\n".
                string members = string.Concat(block.Elements(kind).Select(x => $"    public const string {x.Attribute("Name")!.Value} = \"{x.Attribute("Name")!.Value}\";\n"));
                // The class name is the block name plus Properties or Connections.
                Assert.Contains($"public static class {name}{(kind == "Property" ? "Properties" : "Connections")}\n{{\n{members}}}\n", text);
            }
        }
    }
}

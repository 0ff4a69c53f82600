/*
 * Tests reading of release and process files through the IConvertor taken from the program's
 * services. They cover listing process names and per-page statistics with a logged warning. They
 * also cover throwing when collection is already cancelled or the named process is absent.
 */
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Models;
using SherpaCore.Models;
using Xunit;

namespace BluePrismCnv.Tests;

public class ReadingTests
{
    readonly IConvertor _convertor = TestEnv.Get<IConvertor>();

    [Fact]
    public void ProcessNamesOfAReleaseLeaveOutItsObjects()
    {
        string release = TestEnv.Data("Invoice.bprelease");
        // Assert.Equal compares the sequences in order, so the names must come back in exactly
        // this order. The expected list holds only process names.
        Assert.Equal(["Invoice", "Payments"], _convertor.GetBluePrismProcessesNames(ref release));

        string process = TestEnv.Data("Broken.bpprocess");
        // A lone process file still yields a one-item list holding its own name.
        Assert.Equal(["Broken"], _convertor.GetBluePrismProcessesNames(ref process));
    }

    [Fact]
    public void StatisticsCountEveryPageAndWarnOfUnknownStages()
    {
        var log = new TestEnv.Log();
        var statistics = new Statistics();
        // log.Add binds to the four-argument overload of TestEnv.Log, so every callback lands in
        // the list.
        _convertor.CollectStatistics(TestEnv.Data("Invoice.bprelease"), "Invoice", log.Add, TestEnv.NotCancelled(), statistics);

        string text = statistics.ToText();
        Assert.Contains("   Total activities: 16", text);
        Assert.Contains("'Main Page' page:", text);
        Assert.Contains("'Details' page:", text);
        // Line endings are normalised first, so the nested Navigate lines match on any platform.
        Assert.Contains(" - Navigate: 2\n      Navigate - Click: 1\n      Navigate - Hover: 1", text.ReplaceLineEndings("\n"));
        Assert.Contains(" - Undefined: 1", text);
        // Exactly one message may be logged, and it is the unknown stage's warning.
        LogMessage warning = Assert.Single(log);
        Assert.Equal((MsgLevelEm.WARN, "Details", "Frobnicate"), (warning.Level, warning.Place, warning.Stage));
    }

    [Fact]
    public void CancelledCollectionStops()
    {
        // The token is already cancelled, so the call must throw OperationCanceledException.
        Assert.Throws<OperationCanceledException>(() =>
            _convertor.CollectStatistics(TestEnv.Data("Invoice.bprelease"), "Invoice", (_, _, _, _) => { }, TestEnv.Cancelled(), new Statistics()));
    }

    [Fact]
    public void AMissingProcessIsAnError()
    {
        // No process named Mail is expected in this release, so the call must throw
        // InvalidDataException.
        Assert.Throws<InvalidDataException>(() =>
            _convertor.CollectStatistics(TestEnv.Data("Invoice.bprelease"), "Mail", (_, _, _, _) => { }, TestEnv.NotCancelled(), new Statistics()));
    }
}

/*
 * Resolves services by running Startup.Configure once and then reading the default Ioc container.
 * It also gives tests data paths, fresh temporary folders, cancellation objects, convert settings
 * and a list-backed log.
 */
using BluePrismCnv;
using BluePrismCnv.Business;
using BluePrismCnv.Business.Sherpa;
using CommunityToolkit.Mvvm.DependencyInjection;
using SherpaCore.Models;

namespace BluePrismCnv.Tests;

/// <summary>
/// The program's services as Startup joins them, the test data and scratch folders.
/// </summary>
internal static class TestEnv
{
    /// <summary>
    /// Lazy runs Configure only on the first Get, and at most once for the whole test run.
    /// </summary>
    static readonly Lazy<IServiceProvider> services = new(() =>
    {
        Startup.Configure();
        return Ioc.Default;
    });

    /// <summary>
    /// The cast is unchecked, so tests rely on the type being registered by Startup.
    /// </summary>
    public static T Get<T>() where T : notnull => (T)services.Value.GetService(typeof(T))!;

    /// <summary>
    /// For example, Data("duplicates", "A.bpprocess") gives the base directory, then data,
    /// duplicates and A.bpprocess.
    /// </summary>
    public static string Data(params string[] parts) => Path.Combine([AppContext.BaseDirectory, "data", .. parts]);

    public static string NewFolder()
    {
        // The "N" format gives 32 hex digits without hyphens, so each call makes a distinct
        // folder. Nothing here deletes it.
        string folder = Path.Combine(Path.GetTempPath(), "bpcnv-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static ICancellation Cancelled()
    {
        // The callback given to Create throws OperationCanceledException, and Cancel is called at
        // once, so the object starts cancelled.
        ICancellation cancellation = ICancellation.Create(() => throw new OperationCanceledException());
        cancellation.Cancel();
        return cancellation;
    }

    /// <summary>
    /// The same throwing callback, but Cancel is never called.
    /// </summary>
    public static ICancellation NotCancelled() => ICancellation.Create(() => throw new OperationCanceledException());

    public static ConvertSettings Settings(string vboFolder = "", string dllFolder = "", bool answer = false, List<string>? asked = null,
                                           params string[] politics) =>
        new(false, true, true, false, "", vboFolder, dllFolder,
            politics.Length == 0 ? [Path.Combine(AppContext.BaseDirectory, "convert_politics", "Base.json")] : politics,
            folder =>
            {
                // Each asked folder is recorded when a list is supplied, and every question gets
                // the fixed answer.
                asked?.Add(folder);
                return Task.FromResult(answer);
            });

    public sealed class Log : List<LogMessage>
    {
        /// <summary>
        /// Adapts the four-argument log callback into LogMessage entries.
        /// </summary>
        public void Add(MsgLevelEm level, string page, string message, string? stage) => Add(new LogMessage(level, page, message, stage));
    }
}

/*
 * Declares the contracts between the Blue Prism to Sherpa conversion engine and its caller. A
 * converter lists a project's processes, collects their statistics, or converts one into a result
 * folder, reporting through a log callback, per-stage or per-step statistics sinks, and a progress
 * callback with a start and end action per phase. Cancellation is cooperative: one shared object
 * carries a flag that the caller sets and the worker polls.
 */
using BluePrismCnv.Business.BluePrism.Models;
using SherpaCore.Models;

namespace BluePrismCnv.Business.Sherpa;

public delegate void LogCallback(MsgLevelEm level, string page, string message, string? stage);

/// <summary>
/// Outcome of converting one stage or step, passed to IConvertStatistics.Add.
/// </summary>
public enum ConvertStatusEm
{
    Converted,
    Unconverted,
    Half,
    Comment,
    Exception
}

public interface IConvertor
{
    /// <summary>
    /// The names of the processes (not objects) in the project file.
    /// </summary>
    IEnumerable<string> GetBluePrismProcessesNames(ref string projectFile);

    void CollectStatistics(string projectFile, string processName, LogCallback log, ICancellation cancellation, IStatistics statistics);

    ConvertResult? Convert(string projectFile, string processName, string resultFolder, in ConvertSettings settings,
                           LogCallback log, ICancellation cancellation, IProgessCallback progress, IConvertStatistics statistics);
}

public interface ISnippetsGenerator
{
    void GenerateSnippets(string vboFolder, string sherpaLibraryFolder, Action<string> log, ICancellation cancellation);

    void GenerateSnippets(ref string vboFolder, ref string sherpaLibraryFolder, Action<string> log, ICancellation cancellation);
}

public interface IStatistics
{
    void Add(in string processName, in XStage xStage);
}

public interface IConvertStatistics
{
    void Add(in XStage xStage, in ConvertStatusEm status);

    void Add(in XStep xStep, in ConvertStatusEm status);
}

public interface IStartEndCallback
{
    Action Start { get; }

    Action End { get; }
}

/// <summary>
/// The four phases of a conversion.
/// </summary>
public interface IProgessCallback
{
    IStartEndCallback Convert { get; }

    IStartEndCallback Link { get; }

    IStartEndCallback Arrangement { get; }

    IStartEndCallback Save { get; }
}

public interface ICancellation
{
    bool IsCancellationRequested { get; }

    /// <summary>
    /// Only marks the request; the worker's next <see cref="Check"/> reacts to it.
    /// </summary>
    void Cancel();

    /// <summary>
    /// Calls the onCancelled action, which throws, once cancellation was requested.
    /// </summary>
    void Check();

    /// <summary>
    /// Static interface factory, the only way to obtain the private Cancellation implementation.
    /// </summary>
    static ICancellation Create(Action onCancelled) => new Cancellation(onCancelled);

    private sealed class Cancellation(Action onCancelled) : ICancellation
    {
        /// <summary>
        /// Volatile so that a Cancel on one thread, such as the UI, is seen by Check on the worker
        /// thread.
        /// </summary>
        private volatile bool _isCancellationRequested;

        public bool IsCancellationRequested => _isCancellationRequested;

        public void Cancel() => _isCancellationRequested = true;

        public void Check()
        {
            // The flag is never reset, so every Check after a request calls onCancelled again.
            if (_isCancellationRequested)
                onCancelled();
        }
    }
}

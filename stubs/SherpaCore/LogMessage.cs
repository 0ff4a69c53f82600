// Stand-in for the Sherpa core library (SherpaCore), which no registry serves: only the members
// this program calls.
namespace SherpaCore.Models;

public enum MsgLevelEm
{
    INFO,
    WARN,
    CRITICAL,
    ToDo
}

/// <summary>
/// One log line; equal messages compare equal.
/// </summary>
public record LogMessage(MsgLevelEm Level, string Place, string Message, string? Stage = null)
{
    public string ToText() =>
        string.IsNullOrEmpty(Stage) ? $"{Level} [{Place}] {Message}" : $"{Level} [{Place}] '{Stage}': {Message}";
}

/*
 * Messenger payload carrying one conversion result: the project text, optional statistics text,
 * and the log entries produced.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using SherpaCore.Models;

namespace BluePrismCnv.Infrastructure;

public class ConvertResultMessage : ValueChangedMessage<(string sherpaProject, string? conversionStatistics, IEnumerable<LogMessage> log)>
{
    public ConvertResultMessage((string sherpaProject, string? conversionStatistics, IEnumerable<LogMessage> log) log) : base(log)
    {
    }
}

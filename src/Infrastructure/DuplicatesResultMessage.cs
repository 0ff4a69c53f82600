/*
 * Messenger payload carrying the result of the duplicates run as one string.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace BluePrismCnv.Infrastructure;

public class DuplicatesResultMessage : ValueChangedMessage<string>
{
    public DuplicatesResultMessage(string log) : base(log)
    {
    }
}

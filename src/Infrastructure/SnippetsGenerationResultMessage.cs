/*
 * Messenger payload carrying the snippet generation result as a single string.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace BluePrismCnv.Infrastructure;

public class SnippetsGenerationResultMessage : ValueChangedMessage<string>
{
    public SnippetsGenerationResultMessage(string log) : base(log)
    {
    }
}

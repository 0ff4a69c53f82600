/*
 * Messenger payload carrying the new text for a window title.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace BluePrismCnv.Infrastructure;

public class UpdateTitleMessage : ValueChangedMessage<string>
{
    public UpdateTitleMessage(string title) : base(title)
    {
    }
}

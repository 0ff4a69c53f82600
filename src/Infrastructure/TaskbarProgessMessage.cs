/*
 * Messenger payload carrying a numeric progress value for the taskbar progress indicator.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace BluePrismCnv.Infrastructure;

public class TaskbarProgessMessage : ValueChangedMessage<double>
{
    public TaskbarProgessMessage(double progressValue) : base(progressValue)
    {
    }
}

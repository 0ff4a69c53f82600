using System.Text;
using Xceed.Wpf.Toolkit;

namespace Helpers;

public static class Helper
{
    /// <summary>
    /// Type and message of the exception and of each inner one, then the stack trace.
    /// </summary>
    public static string ToStringWithInners(this Exception exception)
    {
        var text = new StringBuilder();
        for (Exception? ex = exception; ex != null; ex = ex.InnerException)
            text.AppendLine($"{ex.GetType().FullName}: {ex.Message}");
        return text.AppendLine().Append(exception.StackTrace).ToString();
    }

    /// <summary>
    /// Shows the window on its own dispatcher, so it can be called from a worker thread, and
    /// completes with its DialogResult once it closes.
    /// </summary>
    public static Task<bool?> ShowDialogAsync(this ChildWindow window)
    {
        var result = new TaskCompletionSource<bool?>();
        window.Dispatcher.Invoke(() =>
        {
            void closed(object? sender, EventArgs e)
            {
                window.Closed -= closed;
                result.SetResult(window.DialogResult);
            }
            window.Closed += closed;
            window.Show();
        });
        return result.Task;
    }
}

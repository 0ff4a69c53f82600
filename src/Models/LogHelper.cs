/*
 * Writes log messages into a WPF TextBlock as coloured Runs, one per message, and adds per-level
 * counts. It can also flatten the messages to plain text.
 */
using BluePrismCnv.Business;
using SherpaCore.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BluePrismCnv.Models;

public static class LogHelper
{
    /// <summary>
    /// Each of these expression-bodied properties builds a new Style on every access. Plain and
    /// info text are black, warnings blue and critical red.
    /// </summary>
    static Style textStyle => new(typeof(Run))
    {
        Setters =
        {
            new Setter(TextElement.ForegroundProperty, Brushes.Black)
        }
    };

    static Style infoStyle => new(typeof(Run))
    {
        Setters =
        {
            new Setter(TextElement.ForegroundProperty, Brushes.Black)
        }
    };

    static Style warrningStyle => new(typeof(Run))
    {
        Setters =
        {
            new Setter(TextElement.ForegroundProperty, Brushes.Blue)
        }
    };

    static Style criticalStyle => new(typeof(Run))
    {
        Setters =
        {
            new Setter(TextElement.ForegroundProperty, Brushes.Red)
        }
    };


    /// <summary>
    /// Each message gets its own Run ending in a newline and styled by its level.
    /// </summary>
    public static void AddMessagesToLog(in TextBlock logTextBlock, in IEnumerable<LogMessage> messages)
    {
        foreach (var msg in messages)
            logTextBlock.Inlines.Add(new Run
            {
                Text = msg.ToText() + Environment.NewLine,
                Style = GetStyle(msg.Level)
            });
    }

    /// <summary>
    /// The sequence is enumerated three times, once per level count. A blank line follows the info
    /// count to separate it from the messages.
    /// </summary>
    public static void AddLogStatistics(in TextBlock logTextBlock, in IEnumerable<LogMessage> messages)
    {
        logTextBlock.Inlines.Add(new Run
        {
            Text = $"Critical messages: {messages.Count(x => x.Level == MsgLevelEm.CRITICAL)}" + Environment.NewLine,
            Style = criticalStyle
        });
        logTextBlock.Inlines.Add(new Run
        {
            Text = $"Warrning messages: {messages.Count(x => x.Level == MsgLevelEm.WARN)}" + Environment.NewLine,
            Style = warrningStyle
        });
        logTextBlock.Inlines.Add(new Run
        {
            Text = $"Info messages: {messages.Count(x => x.Level == MsgLevelEm.INFO)}" + Environment.NewLine + Environment.NewLine,
            Style = infoStyle
        });
    }


    /// <summary>
    /// Messages are joined with newlines and no trailing newline.
    /// </summary>
    public static string ToText(in IEnumerable<LogMessage> messages) =>
        string.Join(Environment.NewLine, messages.Select(x => x.ToText()).ToArray());


    /// <summary>
    /// Levels other than INFO, WARN and CRITICAL use the plain black text style.
    /// </summary>
    internal static Style GetStyle(in MsgLevelEm level) =>
        level switch
        {
            MsgLevelEm.INFO => infoStyle,
            MsgLevelEm.WARN => warrningStyle,
            MsgLevelEm.CRITICAL => criticalStyle,
            _ => textStyle
        };
}

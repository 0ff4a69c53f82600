/*
 * Tallies how many BluePrism stages and steps fall into each conversion outcome, times the run,
 * and renders the totals as text. Callers call Start, feed every stage and step through the Add
 * overloads with its status, then call Done and one of the ToText methods. All counts live in
 * per-outcome dictionaries keyed by a readable label, and ToText derives the totals and
 * percentages from their sums.
 */
using BluePrismCnv.Business.BluePrism.Models;
using BluePrismCnv.Business.Sherpa;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace BluePrismCnv.Models;

public abstract class StatisticsBase
{
    protected static readonly string navigateName = StageTypesEm.Navigate.ToString();
}

public class ConvertStatistics : StatisticsBase, IConvertStatistics
{
    /// <summary>
    /// Counts an occurrence: a new key starts at 1 and an existing key is incremented.
    /// </summary>
    static void addToDic(in IDictionary<string, int> dic, in string key)
    {
        if (dic.ContainsKey(key))
            dic[key]++;
        else
            dic.Add(key, 1);
    }


    public IReadOnlyDictionary<string, int> TotalActivitiesDic => _TotalActivitiesDic;
    public IReadOnlyDictionary<string, int> ConvertedActivitiesDic => _ConvertedActivitiesDic;
    public IReadOnlyDictionary<string, int> UnconvertedActivitiesDic => _UnconvertedActivitiesDic;
    public IReadOnlyDictionary<string, int> UnconvertedNavigatesDic => _UnconvertedNavigatesDic;
    public IReadOnlyDictionary<string, int> HalfConvertedActivitiesDic => _HalfConvertedActivitiesDic;
    public IReadOnlyDictionary<string, int> CommentedActivitiesDic => _CommentedActivitiesDic;
    public IReadOnlyDictionary<string, int> ExceptionActivitiesDic => _ExceptionActivitiesDic;
    /// <summary>
    /// Picks the counter dictionary for a status; any status without a case, including an undefined
    /// enum value, throws.
    /// </summary>
    private IDictionary<string, int> _getTargetDic(in ConvertStatusEm status) => status switch
    {
        ConvertStatusEm.Converted => _ConvertedActivitiesDic,
        ConvertStatusEm.Unconverted => _UnconvertedActivitiesDic,
        ConvertStatusEm.Half => _HalfConvertedActivitiesDic,
        ConvertStatusEm.Comment => _CommentedActivitiesDic,
        ConvertStatusEm.Exception => _ExceptionActivitiesDic,
        _ => throw new Exception($"Unknown statistics status: {status}")
    };


    public TimeSpan ElapsedTime { get; private set; }

    public void Start() => _stopwatch.Start();

    /// <summary>
    /// Elapsed is read before Stop, so the returned time covers everything since the first Start,
    /// including earlier Start calls that resumed the same stopwatch.
    /// </summary>
    public TimeSpan Done()
    {
        ElapsedTime = _stopwatch.Elapsed;
        _stopwatch.Stop();
        return ElapsedTime;
    }


    /// <summary>
    /// Step outcomes are keyed as "Navigate - &lt;action id&gt;" or "Navigate - without action" and
    /// are never added to the total dictionary.
    /// </summary>
    public void Add(in XStep xStep, in ConvertStatusEm status)
    {
        var d = _getTargetDic(in status);
        var txt = navigateName + " - " + (xStep.Action == null ? "without action" : xStep.Action.Id.ToString());

        // An unconverted step adds 1 under the plain Navigate key, so the summary shows one
        // Navigate line, and the per-action detail goes to the separate navigate dictionary that
        // ToText nests under it.
        if (status == ConvertStatusEm.Unconverted)
        {
            addToDic(in d, in navigateName);
            IDictionary<string, int> m = _UnconvertedNavigatesDic;
            addToDic(in m, in txt);
        }
        else
            addToDic(in d, in txt);
    }

    /// <summary>
    /// Every stage is counted in the total by its type name, whatever its status.
    /// </summary>
    public void Add(in XStage xStage, in ConvertStatusEm status)
    {
        var key = xStage.Type.ToString();

        IDictionary<string, int> m = _TotalActivitiesDic;
        addToDic(in m, in key);

        var d = _getTargetDic(in status);

        if (xStage is XAction act)
        {
            var txt = "Action {" + act.Resource.Object + "} " + act.Resource.Action;
            addToDic(in d, in txt);
        }
        else if (xStage is XNavigate nav)
        {
            // A navigate stage adds to the status dictionary only when it has no steps; one with
            // steps adds nothing here.
            if (nav.Steps.Count() == 0)
            {
                var txt = key + " - without steps";
                addToDic(in d, in txt);
            }
        }
        else
            addToDic(in d, in key);
    }


    /// <summary>
    /// Commented entries are taken out of the total, and converted is total minus unconverted,
    /// clamped at 0. For example, 12 stages with 2 commented and 3 unconverted give total 10,
    /// converted 7 and 70%. Half-converted and exception counts are not printed.
    /// </summary>
    public string ToText()
    {
        var txtBlder = new StringBuilder();

        var sCommentedActivities = CommentedActivitiesDic.Values.Sum();
        var sTotalActivities = TotalActivitiesDic.Values.Sum() - sCommentedActivities;
        txtBlder.AppendLine($"Total activities: {sTotalActivities}");

        var sUnconvertedActivities = UnconvertedActivitiesDic.Values.Sum();
        var sConvertedActivities = Math.Max(0, sTotalActivities - sUnconvertedActivities);
        txtBlder.AppendLine($"Converted: {sConvertedActivities}");
        // With no activities the rate is reported as 100 rather than dividing by zero.
        txtBlder.AppendLine($"Converted %: {(sTotalActivities == 0 ? 100d : Math.Min(100d, Math.Round(100d * sConvertedActivities / sTotalActivities)))}");
        txtBlder.AppendLine($"Commented: {sCommentedActivities}");

        txtBlder.AppendLine($"Unconverted, total count: {sUnconvertedActivities}");
        if (UnconvertedActivitiesDic.Count > 0)
        {
            txtBlder.AppendLine("Unconverted, by activities names:");
            foreach (var item in UnconvertedActivitiesDic.OrderByDescending(kv => kv.Value))
            {
                txtBlder.AppendLine($" - {item.Key}: {item.Value}");
                // The nested navigate detail is printed only under the Navigate entry.
                if (item.Key == navigateName)
                    foreach (var item2 in UnconvertedNavigatesDic.OrderByDescending(kv => kv.Value))
                        txtBlder.AppendLine($"      {item2.Key}: {item2.Value}");
            }

        }

        return txtBlder.ToString();
    }

    public string ToText(in TimeSpan elapsedTime)
    {
        var log = new StringBuilder();
        // The "hh" format shows only the hours component, so days in a run longer than 24 hours
        // are not shown.
        log.AppendLine("<br/>")
            .AppendLine($"Done! Elapsed time: {elapsedTime.ToString("hh\\:mm\\:ss")}.<br/>")
            .AppendLine("-----------------<br/>")
            .AppendLine("Statistics:<br/>")
            .AppendLine(ToText());
        return log.ToString();
    }



    public ConvertStatistics()
    {
    }

    void IConvertStatistics.Add(in XStage xStage, in ConvertStatusEm status) => Add(in xStage, in status);
    void IConvertStatistics.Add(in XStep xStep, in ConvertStatusEm status) => Add(in xStep, in status);

    private readonly Dictionary<string, int> _TotalActivitiesDic = [];
    private readonly Dictionary<string, int> _ConvertedActivitiesDic = [];
    private readonly Dictionary<string, int> _UnconvertedActivitiesDic = [];
    private readonly Dictionary<string, int> _UnconvertedNavigatesDic = [];
    private readonly Dictionary<string, int> _HalfConvertedActivitiesDic = [];
    private readonly Dictionary<string, int> _CommentedActivitiesDic = [];
    private readonly Dictionary<string, int> _ExceptionActivitiesDic = [];
    private readonly Stopwatch _stopwatch = new();
}

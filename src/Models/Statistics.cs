/*
 * Collects per-process counts of Blue Prism stage types and renders them as a text report. Add is
 * called once per stage, and each process gets its own dictionary of stage key to count. ToText
 * merges all processes into a total section, followed by one section per process ordered by name.
 * Navigate stages are counted under the plain type name and also under a detailed key. The report
 * lists the detailed keys indented beneath the first Navigate line.
 */
using BluePrismCnv.Business.BluePrism.Models;
using BluePrismCnv.Business.Sherpa;
using System.Text;

namespace BluePrismCnv.Models;

public class Statistics : StatisticsBase, IStatistics
{
    /// <summary>
    /// The outer dictionary is keyed by process name. Each inner dictionary maps a stage key to its
    /// count.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, int>> _activitiesDic = [];

    // key - Blue Prism process name, value:
    //     key - stage name
    //     value = stages count

    public void Add(in string processName, in XStage xStage)
    {
        if (!_activitiesDic.TryGetValue(processName, out Dictionary<string, int>? statDic))
        {
            // new process
            _activitiesDic.Add(processName, statDic = []);
        }

        // The plain stage key is the text of the stage's Type value.
        string stageName = xStage.Type.ToString();

        List<string> stages = [];

        if (xStage is XNavigate navigate)
        {
            // A Navigate with no steps adds one to the plain key and one to "<name> - without
            // steps".
            if (navigate.Steps.Count() == 0)
            {
                // Navigate without steps
                stages.Add(stageName);
                stages.Add(stageName + " - without steps");
            }
            else
            {
                // Each step adds one to the plain key and one to a key ending in its action Id. A
                // Navigate with two steps sharing action Id A adds 2 to the plain key and 2 to
                // "<name> - A".
                foreach (XStep step in navigate.Steps)
                {
                    stages.Add(stageName);
                    stages.Add(stageName + " - " + (step.Action == null ? "without action" : step.Action.Id.ToString()));
                }
            }
        }
        else
        {
            // other stages
            stages.Add(stageName);
        }

        // The stages list may repeat a key, and each repeat adds one more.
        foreach (string stage in stages)
        {
            if (statDic.ContainsKey(stage))
            {
                statDic[stage] = statDic[stage] + 1;
            }
            else
            {
                statDic.Add(stage, 1);
            }
        }
    }

    public string ToText()
    {
        StringBuilder sb = new();
        sb.AppendLine("Total statistics:");
        // Sums each key across all processes into one dictionary. dic[kv.Key] here is just
        // kv.Value.
        Dictionary<string, int> total = [];
        foreach (Dictionary<string, int> dic in _activitiesDic.Values)
        {
            foreach (KeyValuePair<string, int> kv in dic)
            {
                if (total.ContainsKey(kv.Key))
                {
                    total[kv.Key] += dic[kv.Key];
                }
                else
                {
                    total.Add(kv.Key, dic[kv.Key]);
                }
            }
        }

        // The sum covers every key, detailed Navigate keys included. A Navigate with one step adds
        // 2 to this figure.
        sb.AppendLine($"   Total activities: {total.Values.Sum()}");

        // Keys go in descending count order. The first key starting with navigateName prints its
        // line, and AppendNavigateDetails then lists the detailed keys. Later keys starting with
        // navigateName are skipped, because they were already listed.
        bool notNavigateYet = true;
        foreach (KeyValuePair<string, int> kv in total.OrderByDescending(kv => kv.Value))
        {
            bool isNavigate = kv.Key.StartsWith(navigateName);
            if (!notNavigateYet && isNavigate)
            {
                // nothing to do
            }
            else if (isNavigate)
            {
                notNavigateYet = false;
                sb.AppendLine($" - {kv.Key}: {kv.Value}");

                AppendNavigateDetails(in sb, total);
            }
            else
            {
                sb.AppendLine($" - {kv.Key}: {kv.Value}");
            }
        }

        sb.AppendLine().AppendLine("-----------------").AppendLine();
        sb.AppendLine("Statistics by pages:");

        // The per-process sections repeat the same layout, using each process's own dictionary.
        // The flag is reset for every process.
        foreach (KeyValuePair<string, Dictionary<string, int>> bpObj in _activitiesDic.OrderBy(kv => kv.Key))
        {
            sb.AppendLine().AppendLine($"'{bpObj.Key}' page:");
            sb.AppendLine($"   Total activities: {bpObj.Value.Values.Sum()}");

            notNavigateYet = true;
            foreach (KeyValuePair<string, int> kv in bpObj.Value.OrderByDescending(kv => kv.Value))
            {
                bool isNavigate = kv.Key.StartsWith(navigateName);
                if (!notNavigateYet && isNavigate)
                {
                    // nothing to do
                }
                else if (isNavigate)
                {
                    notNavigateYet = false;
                    sb.AppendLine($" - {kv.Key}: {kv.Value}");

                    AppendNavigateDetails(in sb, bpObj.Value);
                }
                else
                {
                    sb.AppendLine($" - {kv.Key}: {kv.Value}");
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Lists keys that start with navigateName but are not equal to it, indented and largest count
    /// first. The plain Navigate key is left out because the caller already printed it.
    /// </summary>
    internal static void AppendNavigateDetails(in StringBuilder resultSb, IReadOnlyDictionary<string, int> statDic)
    {
        foreach (KeyValuePair<string, int> kv in statDic.Where(kv => kv.Key.StartsWith(navigateName) && kv.Key != navigateName).OrderByDescending(kv => kv.Value))
        {
            resultSb.AppendLine($"      {kv.Key}: {kv.Value}");
        }
    }
}

/*
 * Keeps a running tally of unconverted activity kinds across runs in a text file. Update reads the
 * existing lines, adds the counts from one ConvertStatistics, and copies the old file to a
 * "_prev.txt" sibling. It then rewrites the file sorted by descending count. No lines are removed,
 * so counts only accumulate over runs.
 */
using System.IO;
using BluePrismCnv.Business.Sherpa;

namespace BluePrismCnv.Models;

internal class GlobalStatistics
{
    private string _name { get; init; } = null!;
    private int _count = 0;

    private const char sep = '\u2022'; // •

    public static void Update(in ConvertStatistics statistics, in string statFilePath)
    {
        // Each line is split on the bullet with whitespace trimmed, so "  7 • X" gives count 7 and
        // name X. A line without a bullet or with a non-numeric count throws here.
        List<GlobalStatistics> globalStat = File.Exists(statFilePath)
            ? File.ReadLines(statFilePath)
                .Select(line => line.Split(sep, StringSplitOptions.TrimEntries))
                .Select(parts => new GlobalStatistics
                {
                    _name = parts[1],
                    _count = int.Parse(parts[0])
                })
                .ToList()
            : [];

        // Navigate is not stored as one entry. It is replaced by its per-kind counts from
        // UnconvertedNavigatesDic.
        foreach (KeyValuePair<string, int> actKv in statistics.UnconvertedActivitiesDic)
        {
            if (actKv.Key == "Navigate")
            {
                foreach (KeyValuePair<string, int> navKv in statistics.UnconvertedNavigatesDic)
                {
                    AddCount(in globalStat, navKv.Key, navKv.Value);
                }
            }
            else
            {
                AddCount(in globalStat, actKv.Key, actKv.Value);
            }
        }

        if (File.Exists(statFilePath))
        {
            // The backup overwrites any earlier one, so only the previous run's file is kept.
            File.Copy(statFilePath, Path.Combine(Path.GetDirectoryName(statFilePath)!, Path.GetFileNameWithoutExtension(statFilePath) + "_prev.txt"), true);
        }

        // Counts are right-aligned to width 3, so count 7 with name X is written as "  7 • X",
        // which the reader above parses back.
        File.WriteAllLines(statFilePath,
            globalStat.OrderByDescending(x => x._count)
            .Select(x => $"{x._count,3} {sep} {x._name}")
        );
    }

    internal static void AddCount(in List<GlobalStatistics> globalStat, string name, in int count)
    {
        // Names match exactly and case-sensitively. An unseen name starts at zero before the count
        // is added.
        GlobalStatistics? gStat = globalStat.FirstOrDefault(x => x._name == name);

        if (gStat == null)
        {
            gStat = new()
            {
                _name = name
            };
            globalStat.Add(gStat);
        }

        gStat._count += count;
    }
}

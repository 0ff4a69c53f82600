/*
 * Lists the policy JSON files in the convert_politics folder and keeps the comma-separated
 * SelectedPolitics setting in line with the files that exist. GetPolitics reads each file for a
 * description line. The selection helpers filter the stored names and turn them into full paths.
 */
using Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BluePrismCnv.ViewModels;

public record PolicyNameDescription(string Name, string? Description);

internal static class PoliticsHelper
{
   private const string politics_folder = "convert_politics";

   public static IEnumerable<PolicyNameDescription> GetPolitics()
   {
      // Takes the text after the first "//#description:" marker up to the end of that line,
      // trimmed. For the line "//#description:  Keep names " the result is "Keep names"; a file
      // without the marker gives null.
      static string? getDescription(in string path)
      {
         string? result = null;
         var content = File.ReadAllText(path);
         var match = descriptionRegex.Match(content);
         if (match.Success)
         {
            result = match.Groups["description"].Value.Trim();
         }
         return result;
      }

      var folder = politics_folder.GetAbsolutePath();
      var result = new List<PolicyNameDescription>();
      // A missing folder yields an empty list instead of an exception.
      if (Directory.Exists(folder))
      {
         foreach (var path in Directory.GetFiles(folder, "*.json", SearchOption.TopDirectoryOnly))
            result.Add(new PolicyNameDescription(Path.GetFileNameWithoutExtension(path), getDescription(in path)));
      }
      return result.OrderBy(x => x.Name).ToList();
   }


   public const string EmptyPolicy = "<none>";

   private static readonly Regex descriptionRegex = new(@"//#description:\s*(?<description>.+)",
                                                        RegexOptions.Compiled);

   private static string getPolicyPath(in string policyName) => $@"{Path.Combine(politics_folder.GetAbsolutePath(), policyName)}.json";

   /// <summary>
   /// Names are trimmed, then dropped when empty or without a matching file. For the setting "a,
   /// ,b" with only a.json present, the result is just "a".
   /// </summary>
   private static IEnumerable<string> getActualPoliticsNames()
      => Properties.Settings.Default.SelectedPolitics
                                    .Split(',')
                                    .Select(x => x.Trim())
                                    .Where(x => !string.IsNullOrEmpty(x) && File.Exists(getPolicyPath(in x)))
                                    .ToList();

   public static IEnumerable<string> InitActualPolitics()
   {
      var result = getActualPoliticsNames();
      // Writes the filtered list back, so the setting no longer holds blank names or names whose
      // files are gone.
      Properties.Settings.Default.SelectedPolitics = string.Join(',', result);
      return result;
   }


   public static IEnumerable<string> ActualPoliticsPaths => getActualPoliticsNames().Select(x => getPolicyPath(in x)).ToList();
}

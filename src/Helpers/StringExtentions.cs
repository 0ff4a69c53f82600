/*
 * Replicate("ab", 3) gives "ababab", and a count of 0 gives an empty text.
 */
namespace Helpers;

public static class StringExtentions
{
    public static string Replicate(string text, int count) => string.Concat(Enumerable.Repeat(text, count));
}

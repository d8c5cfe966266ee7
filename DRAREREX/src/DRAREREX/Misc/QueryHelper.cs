/*
 * Escapes text for a query pattern by wrapping ], [, * and % in brackets and doubling single
 * quotes. For example, "50%'s" becomes "50[%]''s".
 */
using System.Text.RegularExpressions;

namespace DRAREREX.Misc {
  /// <summary>
  /// contains helpers methods for use somewhere in a query code 
  /// </summary>
  public static class QueryHelper {
    // https://msdn.microsoft.com/en-us/library/aa201760(v=office.11).aspx
    // https://msdn.microsoft.com/en-us/library/aa196734(v=office.10).aspx
    private static readonly Regex RegexEscapes = new Regex(REGEX_ESCAPE_PATTERN);
    /// <summary>
    /// The pattern is a compile-time constant, so the static Regex declared above it can still use
    /// it.
    /// </summary>
    private const string REGEX_ESCAPE_PATTERN = @"\]|\[|\*|%|'";
    private const string SINGLE_QUOTES = @"'";
    private const string DOUBLE_QUOTES = @"''";
    private const string BRACKETS_FORMAT = @"[{0}]";

    private static string matchEvaluator(Match match) {
      return match.Value == SINGLE_QUOTES ? DOUBLE_QUOTES : string.Format(BRACKETS_FORMAT, match.Value);
    }

    public static string EscapeQuery(string query) {
      return RegexEscapes.Replace(query, matchEvaluator);
    }

  }
}

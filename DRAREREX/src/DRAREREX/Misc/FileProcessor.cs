/*
 * Replaces every regex match in a text file with a fixed string. A private evaluator counts the
 * matches, so the file is rewritten only when something matched. Any failure, such as a missing
 * file or a bad pattern, is traced and reported as false.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DRAREREX.Misc {
  public static class FileProcessor {
    public static bool Replace(string fileName, string pattern, string replacement) {
      return Replace(fileName, pattern, replacement, Encoding.Default);
    }

    public static bool Replace(string fileName, string pattern, string replacement, Encoding encoding) {
      try {
        string text = File.ReadAllText(fileName, encoding);
        var regex = new Regex(pattern);
        var processor = new MatchProcessor(replacement);
        // The evaluator's result is inserted literally, so group references like $1 in the
        // replacement are not expanded.
        string newText = regex.Replace(text, processor.OnMatch);
        if(processor.MatchCount > 0) {
          File.WriteAllText(fileName, newText, encoding);
        }
        return true;
      }
      catch(Exception ex) {
        ExceptionHelper.Trace(ex);
      }
      return false;
    }

    private class MatchProcessor {
      private string _replacement;

      public MatchProcessor(string replacement) {
        _replacement = replacement;
      }

      public string OnMatch(Match match) {
        ++MatchCount;
        return _replacement;
      }

      public int MatchCount { get; private set; }
    }
  }
}

/*
 * Turns an exception chain into text for tracing, and finds the innermost exception of a chain.
 */
using System;
using System.Diagnostics;
using Environment = System.Environment;

namespace DRAREREX.Misc {
  public static class ExceptionHelper {
    public static string ToString(Exception ex) {
      string str = string.Empty;
      // Collects messages from the outermost exception to the innermost, one per line; a null
      // exception gives an empty string.
      while(ex != null) {
        str += ex.Message + Environment.NewLine;
        ex = ex.InnerException;
      }
      return str;
    }

    public static void Trace(Exception ex) {
      System.Diagnostics.Trace.TraceError(ToString(ex));
    }

    public static Exception InnerException(Exception ex) {
      while(ex.InnerException != null) {
        ex = ex.InnerException;
      }
      return ex;
    }

  }
}

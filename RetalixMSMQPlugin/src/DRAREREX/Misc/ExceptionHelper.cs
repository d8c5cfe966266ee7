/*
 * Helpers that flatten an exception chain into text, send it to trace output, or find the
 * innermost exception.
 */
using System;
using Diag = System.Diagnostics;

namespace DRAREREX.Misc
{
    public static class ExceptionHelper
    {
        public static string ToString(Exception ex)
        {
            string res = string.Empty;
            // Follows InnerException down the chain and ends each message with a newline, so a
            // null exception yields an empty string.
            for (; ex != null; ex = ex.InnerException)
                res += ex.Message + Environment.NewLine;
            return res;
        }

        public static void Trace(Exception ex)
        {
            Diag.Trace.TraceError(ToString(ex));
        }

        public static Exception InnerException(Exception ex)
        {
            // Throws NullReferenceException when ex is null; returns ex itself when it has no
            // inner exception.
            for (; ex.InnerException != null; ex = ex.InnerException)
                ;
            return ex;
        }
    }
}

/*
 * Splits a byte stream into CR- or LF-terminated lines and raises OnDataReady for lines containing
 * an EVENT108 marker. State lives in two builders that persist across ProcessData calls, so a line
 * may span several chunks; callers must not share one instance between concurrent streams.
 */
using System;
using System.Linq;
using System.Text;
using ForwardContracts;

namespace Micros9700Plugin
{
    public class Micros9700Plugin : IPosPlugin2
    {
        #region runtime
        public string GetPluginType()
        {
            return "Micros9700Plugin";
        }

        public string GetFullDescription()
        {
            return "Micros9700 splitter";
        }
        #endregion runtime

        #region stream
        private readonly StringBuilder _rawStringBuilder = new StringBuilder();
        private readonly StringBuilder _stringBuilder = new StringBuilder();

        /// <summary>
        /// Captures the two digits after EVENT108, e.g. "EVENT10807" yields id "07".
        /// </summary>
        private readonly System.Text.RegularExpressions.Regex _regex = new System.Text.RegularExpressions.Regex(@"EVENT108(?<id>[0-9]{2})");

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            foreach (var c in data)
            {
                // Every byte, including control bytes and the terminator, goes into the raw text
                // passed to subscribers.
                _rawStringBuilder.Append(Encoding.ASCII.GetString(new[] { c }));
                // Bytes 0 to 4 and 28 are kept out of the matched text only.
                if (!(c > 4) || c == 28) continue;
                if (c == 13 || c == 10)
                {
                    var s = _stringBuilder.ToString();
                    // The second byte of a CRLF pair gives an empty line, which is skipped.
                    if (!string.IsNullOrEmpty(s))
                    {
                        var m = _regex.Match(s);
                        if (m.Success)
                        {
                            var id = m.Groups["id"].Value;
                            if (OnDataReady != null) OnDataReady(this, new DataReadyEventArgs(id, _rawStringBuilder.ToString()));
                        }
                    }
                    // Both buffers reset at each terminator, whether or not the line matched.
                    _stringBuilder.Length = 0; _rawStringBuilder.Length = 0;
                }
                else
                {
                    _stringBuilder.Append(Encoding.ASCII.GetString(new[] { c }));
                }
            }
        }
        #endregion stream

        #region events
        public event EventHandler<DataReadyEventArgs> OnDataReady;
        public event EventHandler<ResponseEventArgs> OnResponse;
        public event EventHandler<PosErrorEventArgs> OnPosError;
        #endregion events
    }
}

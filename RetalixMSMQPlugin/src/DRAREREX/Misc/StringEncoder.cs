/*
 * Converts strings to and from Base64 through a chosen text encoding, and decodes strings of hex
 * digits; decode failures are traced rather than thrown.
 */
using System;
using System.Text;

namespace DRAREREX.Misc
{
    public static class StringEncoder
    {
        public static string EncodeBase64(string s)
        {
            // Encoding.Unicode is UTF-16 little-endian, so text encoded here must be decoded with
            // the matching overload.
            return EncodeBase64(s, Encoding.Unicode);
        }

        public static string DecodeBase64(string base64)
        {
            return DecodeBase64(base64, Encoding.Unicode);
        }

        public static string EncodeBase64(string s, Encoding encoding)
        {
            ParameterHelper.CheckNull(encoding);
            // Null or empty input gives null, not an empty Base64 string.
            if (!string.IsNullOrEmpty(s))
                return Convert.ToBase64String(encoding.GetBytes(s));
            return null;
        }

        public static string DecodeBase64(string base64, Encoding encoding)
        {
            ParameterHelper.CheckNull(encoding);
            if (!string.IsNullOrEmpty(base64))
                try
                {
                    return encoding.GetString(Convert.FromBase64String(base64));
                }
                catch (Exception e)
                {
                    // Malformed Base64 ends up here, and the method returns null, the same as for
                    // empty input.
                    ExceptionHelper.Trace(e);
                }
            return null;
        }

        public static string DecodeHex(string source)
        {
            if (!string.IsNullOrEmpty(source))
                try
                {
                    var bytes = new System.Collections.Generic.List<byte>();
                    // Reads two characters per byte; with an odd length the last character is
                    // dropped, so "41A" yields one byte.
                    for (int i = 0; i < source.Length - 1; i += 2)
                    {
                        string hex = source.Substring(i, 2);
                        var val = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
                        bytes.Add(val);
                    }
                    // Encoding.Default varies between runtimes and machines, so the same bytes can
                    // decode differently elsewhere.
                    return System.Text.Encoding.Default.GetString(bytes.ToArray());
                }
                catch (Exception e)
                {
                    ExceptionHelper.Trace(e);
                }
            // Empty or unparsable input returns an empty string here, unlike DecodeBase64, which
            // returns null.
            return string.Empty;
        }
    }
}

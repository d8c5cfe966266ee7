using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Diagnostics;

namespace DRAREREX.Misc
{
	/// <summary>
	/// Кодировщик строки
	/// </summary>
	public static class StringEncoder
	{
		/// <summary>
		/// Кодировать строку в алгоритме Base64 в CodePage "Unicode"
		/// </summary>
		/// <param name="s">Строка для кодирования</param>
		/// <returns>Base64-строка</returns>
		static public string EncodeBase64( string s )
		{
			// Encoding.Unicode is UTF-16 little-endian, so each character takes two bytes before
			// encoding.
			return EncodeBase64(s, Encoding.Unicode);
		}

		/// <summary>
		/// Декодировать строку, закодированную алгоритмом Base64, в CodePage "Unicode"
		/// </summary>
		/// <param name="base64">Строка для декодирования</param>
		/// <returns>Декодированная строка</returns>
		static public string DecodeBase64( string base64 )
		{
			return DecodeBase64(base64, Encoding.Unicode);
		}
		
		/// <summary>
		/// Кодировать строку в алгоритме Base64
		/// </summary>
		/// <param name="s">Строка для кодирования</param>
		/// <param name="encoding">Кодировка для строки</param>
		/// <returns>Base64-строка</returns>
		static public string EncodeBase64( string s, Encoding encoding )
		{
			ParameterHelper.CheckNull(encoding);
			// Null or empty input gives null, not an empty string.
			return ( !String.IsNullOrEmpty(s) ) ? Convert.ToBase64String(encoding.GetBytes(s)) : null;
		}

		/// <summary>
		/// Декодировать строку, закодированную алгоритмом Base64
		/// </summary>
		/// <param name="base64">Строка для декодирования</param>
		/// <param name="encoding">Кодировка для строки</param>
		/// <returns>Декодированная строка</returns>
		static public string DecodeBase64( string base64, Encoding encoding )
		{
			ParameterHelper.CheckNull(encoding);
			if( !String.IsNullOrEmpty(base64) ) {
				try {
					// Malformed Base64 is traced and turns into null.
					return encoding.GetString(Convert.FromBase64String(base64));
				} catch( Exception e ) {
					ExceptionHelper.Trace(e);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Декодировть строку, состоящую из байт в виде шестнадцатеричных символов
		/// </summary>
		/// <param name="source">Шестнадцатиричный строка</param>
		/// <returns>Декодированная строка</returns>
		public static string DecodeHex( string source )
		{
			if( !String.IsNullOrEmpty(source) ) {
				try {
					List<byte> result = new List<byte>();
					// Reads two characters at a time; an odd trailing character is ignored, so
					// "414" is read as one byte.
					for( int i = 0; i < source.Length - 1; i += 2 ) {
						string hexNumber = source.Substring(i, 2);
						byte b = byte.Parse(hexNumber, NumberStyles.HexNumber);
						result.Add(b);
					}
					// Bytes are read in the system ANSI code page, so the result depends on
					// machine settings.
					return Encoding.Default.GetString(result.ToArray());
				} catch( Exception e ) {
					ExceptionHelper.Trace(e);
				}
			}
			return string.Empty;
		}
	}
}

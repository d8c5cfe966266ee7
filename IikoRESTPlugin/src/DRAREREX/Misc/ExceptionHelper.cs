using System;
using System.Diagnostics;

namespace DRAREREX.Misc
{
	/// <summary>
	/// Вспомогательный класс для трассировки исключений
	/// </summary>
	public static class ExceptionHelper
	{
		/// <summary>
		/// Сконвертировать исключение в строку
		/// </summary>
		public static string ToString(Exception ex)
		{
			string result = string.Empty;
			// Walks the chain outermost first, one message per line; a null exception gives an
			// empty string.
			for( ; ex != null; ex = ex.InnerException )
				result += ex.Message + Environment.NewLine;
			
			return result;
		}
		
		/// <summary>
		/// Протроссировать заданное исключение
		/// </summary>
		public static void Trace(Exception ex)
		{
			System.Diagnostics.Trace.TraceError(ToString(ex));
		}
		
		/// <summary>
		/// Получить InnerException
		/// </summary>
		public static Exception InnerException(Exception ex)
		{
			// Returns the innermost exception; the argument must not be null, since InnerException
			// is read before any check.
			for( ; ex.InnerException != null; ex = ex.InnerException )
				;
			return ex;
		}
	}
}

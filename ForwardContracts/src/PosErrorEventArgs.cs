/*
 * Wraps the exception sent with OnPosError; the constructor accepts null, so Data may be null.
 */
using System;


namespace ForwardContracts
{
	public class PosErrorEventArgs : EventArgs
	{
		protected Exception _exception;
		public PosErrorEventArgs(Exception exception)
		{
			_exception = exception;
		}

		public Exception Data
		{
			get { return _exception; }
		}
	}
}

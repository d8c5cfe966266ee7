/*
 * Carries response bytes for IPosPlugin2.OnResponse; a null array throws ArgumentNullException, an
 * empty one is kept.
 */
using System;

namespace ForwardContracts
{
	public class ResponseEventArgs : EventArgs
	{
		private byte[] _data;
		public ResponseEventArgs(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException();
			}
			_data = data;
		}

		public byte[] Data
		{
			get { return _data; }
		} 
		
	}
}

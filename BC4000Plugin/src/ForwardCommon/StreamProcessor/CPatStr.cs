/*
 * Detects a byte pattern in a stream fed byte by byte: Set loads the pattern and resets state,
 * then each Find reports whether the latest byte completes it.
 */
namespace ForwardCommon.StreamProcessor
{
	using System;
	
	
	internal class CPatStr
	{
		
		private byte[] _pattern = new byte[0];
		
		private int _length;
		
		private bool[] _matches = new bool[0];
		
		private int _maxMatch;
		
		
		public void Set(byte[] pattern)
		{
			if (pattern == null)
			{
				throw new System.ArgumentNullException();
			}
			this._pattern = pattern;
			this._length = this._pattern.Length;
			this._matches = new bool[this._length];
			this._maxMatch = 0;
		}
		
		public bool Find(byte b)
		{
			if (this._length > 0)
			{
				// Only prefixes up to one past the longest earlier partial match can grow, so
				// scanning starts there.
				int start = System.Math.Min(_maxMatch + 1, this._length - 1);
				this._maxMatch = 0;
				for (int i = start; i >= 0; i--)
				{
					// Scanning downward keeps matches[i - 1] holding the previous byte's result;
					// for pattern {1,2}, byte 1 sets matches[0], then byte 2 finds it at i=1 and
					// returns true.
					if (i == 0 || this._matches[i - 1])
					{
						if (b == this._pattern[i])
						{
							if (i == this._length - 1)
							{
								System.Array.Clear(this._matches, 0, this._matches.Length);
								return true;
							}
							this._matches[i] = true;
							this._maxMatch = System.Math.Max(this._maxMatch, i);
							continue;
						}
					}
					this._matches[i] = false;
				}
			}
			return false;
		}

		public byte[] GetPattern()
		{
			return _pattern.Clone() as byte[];
		}
	}
}

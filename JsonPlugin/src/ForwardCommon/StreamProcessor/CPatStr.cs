using System;

namespace ForwardCommon.StreamProcessor
{
	#region Support Type Definitions

	/// <summary>
	/// Pattern key representation.
	/// </summary>
	internal class CPatStr
	{
		#region Fields

		/// <summary>
		/// Pattern to be searched.
		/// </summary>
		private byte[] _pattern = new byte[0];

		/// <summary>
		/// Length of the pattern.
		/// </summary>
		private int _length = 0;

		/// <summary>
		/// Pattern bit image used in search.
		/// </summary>
		private bool[] _matches = new bool[0];

		/// <summary>
		/// Pattern bit image maximal match position.
		/// </summary>
		private int _maxMatch = 0;

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets new pattern for search.
		/// </summary>
		/// <param name="pattern">Pattern to be searched.</param>
		public void Set(byte[] pattern)
		{
			if (pattern == null)
			{
				throw new ArgumentNullException();
			}

			// The array is kept by reference, so later changes to the caller's array alter the
			// pattern.
			_pattern = pattern;
			_length = _pattern.Length;
			_matches = new bool[_length];
			_maxMatch = 0;
		}

		/// <summary>
		/// Processes the next byte of the stream.
		/// </summary>
		/// <param name="b">The byte to be assessed.</param>
		/// <returns>True if the entire pattern was found.</returns>
		public bool Find(byte b)
		{
			// An empty pattern never matches.
			if (_length > 0)
			{
				// get maximum match position
				int maxPos = Math.Min(_maxMatch + 1, _length - 1);

				// reset maximum match position
				_maxMatch = 0;

				// start from the last matched position for optimization purposes
				for (int offset = maxPos; offset >= 0; offset--)
				{
					// match position found
					if (offset == 0 || _matches[offset - 1])
					{
						// check pattern
						if (b == _pattern[offset])
						{
							// pattern is found
							if (offset == _length - 1)
							{
								// reset pattern matches			
								Array.Clear(_matches, 0, _matches.Length);

								// request complete evaluation
								return true;
							}
							else
							{
								// mark pattern char
								_matches[offset] = true;

								// update maximal match position
								_maxMatch = Math.Max(_maxMatch, offset);

								// check next position
								continue;
							}
						}	
					}

					// reset match
					_matches[offset] = false;		
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the pattern.
		/// </summary>
		/// <returns>The control pattern.</returns>
		public byte[] GetPattern()
		{
			// A copy is returned so callers cannot modify the stored pattern.
			return ((byte[])_pattern.Clone());
		}

		#endregion
	}

	#endregion
}

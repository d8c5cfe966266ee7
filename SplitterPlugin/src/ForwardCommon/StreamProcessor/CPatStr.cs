/*
 * Matches a fixed byte pattern against a stream fed one byte at a time, and returns true on the
 * byte that completes an occurrence. _matches[i] records that the first i+1 pattern bytes end at
 * the previous byte. _maxMatch is the longest such prefix and limits the next scan.
 */
namespace ForwardCommon.StreamProcessor
{
    using System;

    internal class CPatStr
    {
        private byte[] _pattern = new byte[0];
        private bool[] _matches = new bool[0];
        private int _length = 0;
        private int _maxMatch = 0;

        public void Set(byte[] pattern)
        {
            if (pattern == null) throw new ArgumentNullException();

            _pattern = pattern;
            _length = _pattern.Length;
            _matches = new bool[_length];
            _maxMatch = 0;
        }

        public bool Find(byte b)
        {
            if (_length > 0)
            {
                int start = _maxMatch + 1;
                _maxMatch = 0;

                // The scan runs downward so that _matches[i - 1] is read before this byte
                // overwrites it. Only indices up to _maxMatch + 1 are checked, since no longer
                // prefix can grow. For pattern "</T>" after "</", the byte "T" sets _matches[2]
                // and clears indices 1 and 0.
                for (int i = start; i >= 0; i--)
                {
                    if (i == 0 || _matches[i - 1])
                    {
                        if (b == _pattern[i])
                        {
                            if (i == _length - 1)
                            {
                                // The prefix flags are cleared, so none survives a full match.
                                Array.Clear(_matches, 0, _matches.Length);
                                // Overlapping occurrences are therefore missed, because the
                                // completing byte never starts another occurrence.
                                return true;
                            }
                            else
                            {
                                _matches[i] = true;
                                _maxMatch = Math.Max(_maxMatch, i);
                            }
                        }
                        else
                        {
                            _matches[i] = false;
                        }
                    }
                    else
                    {
                        _matches[i] = false;
                    }
                }
            }

            return false;
        }

        public byte[] GetPattern()
        {
            // A copy is returned, so callers cannot change the pattern being matched.
            return _pattern.Clone() as byte[];
        }
    }
}

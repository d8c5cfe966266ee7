/*
 * Detects a fixed byte pattern in a stream fed one byte per Find call, carrying partial matches
 * from call to call; Set loads a pattern and resets that state.
 */
using System;

namespace ForwardCommon.StreamProcessor
{
    class CPatStr
    {
        private byte[] _pattern = new byte[0];
        private int _length;
        /// <summary>
        /// _matches[i] is true when the last bytes fed equal the pattern's first i+1 bytes, and
        /// _maxMatch is the highest such i.
        /// </summary>
        private bool[] _matches = new bool[0];
        private int _maxMatch;

        public void Set(byte[] pattern)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException();
            }

            _pattern = pattern;
            _length = _pattern.Length;
            _matches = new bool[_length];
            _maxMatch = 0;
        }

        public bool Find(byte b)
        {
            if (_length <= 0)
            {
                return false;
            }
            int i;
            int endpos = Math.Min(_maxMatch + 1, _length - 1);

            _maxMatch = 0;
            // Going downward lets slot i read the previous call's _matches[i-1] before it is
            // overwritten; e.g. for "ab", 'a' sets _matches[0], then 'b' completes at i=1, which
            // clears every slot, so matches never overlap.
            for (i = endpos; i >= 0; i--)
            {
                if (i == 0 || _matches[i - 1])
                {
                    if (b == _pattern[i])
                    {
                        if (i == _length - 1)
                        {
                            Array.Clear(_matches, 0, _matches.Length);
                            return true;
                        }
                        _matches[i] = true;
                        _maxMatch = Math.Max(_maxMatch, i);
                        continue;
                    }
                }
                _matches[i] = false;
            }

            return false;
        }

        public byte[] GetPattern()
        {
            return _pattern.Clone() as byte[];
        }
    }
}

/*
 * Recognises a byte pattern one byte at a time, returning true on the byte that completes it.
 * _matches[i] records that the last i+1 bytes seen equal the first i+1 pattern bytes, so
 * overlapping partial matches are tracked together without buffering input.
 */
using System;
using System.Linq;

namespace ForwardCommon.StreamProcessor
{
    internal class CPatStr
    {
        public void Set(byte[] pattern)
        {
            if (pattern == null)
                throw new ArgumentNullException();

            _pattern = pattern;
            _length = _pattern.Length;
            _matches = new bool[_length];
            _maxMatch = 0;
        }

        public bool Find(byte b)
        {
            if (_length > 0)
            {
                // Only prefixes up to one past the longest partial match can advance, so the scan
                // starts there. It runs downward so that _matches[i-1] still holds the previous
                // byte's state when _matches[i] is decided. For pattern ab and input a, a, b: each
                // a sets _matches[0], and b at i = 1 completes the match.
                int i = _maxMatch + 1;
                _maxMatch = 0;
                for (; i >= 0; i--)
                {
                    if ( (i == 0) || (_matches[i - 1]) )
                    {
                        if (b == _pattern[i])
                        {
                            if (i == (_length - 1))
                            {
                                // All partial-match flags are cleared, so the next match starts
                                // after this one.
                                Array.Clear(_matches, 0, _matches.Length);
                                return true;
                            }
                            else
                            {
                                _matches[i] = true;
                                _maxMatch = Math.Max(_maxMatch, i);
                                continue;
                            } 
                        }
                    }
                    _matches[i] = false;
                }
            }
            return false;
        }

        public byte[] GetPattern()
        {
            return _pattern.Clone() as byte[];
        }

        int _length = 0;
        byte[] _pattern = new byte[0];
        bool[] _matches = new bool[0];
        int _maxMatch = 0;
    }
}

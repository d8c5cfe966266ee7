/*
 * Detects a fixed byte pattern in a stream fed one byte at a time. Set installs the pattern and
 * resets progress, and Find consumes the next byte and returns true at the byte that completes an
 * occurrence, even when occurrences overlap partial matches.
 */
using System;
namespace ForwardCommon.StreamProcessor {
    class CPatStr {
        private byte[] _pattern = new byte[0];
        private int _length = 0;
        /// <summary>
        /// Entry i is true when pattern bytes 0..i matched, ending at the previous byte.
        /// </summary>
        private bool[] _matches = new bool[0];
        private int _maxMatch = 0;

        public void Set(byte[] pattern) {
            if (pattern == null) {
                throw new ArgumentNullException();
            }
            _pattern = pattern;
            _length = _pattern.Length;
            _matches = new bool[_length];
            _maxMatch = 0;
        }

        public bool Find(byte b) {
            if (_length > 0) {
                // Scanning stops one past the longest partial match; for pattern "ab" after 'a', m
                // is 1, so 'b' completes it.
                int m = Math.Min(_maxMatch + 1, _length - 1);
                _maxMatch = 0;
                // Descending order reads entry i-1 from the previous byte before that entry is
                // overwritten for this byte.
                for (int i = m; i >= 0; --i) {
                    if (i == 0 || _matches[i - 1]) {
                        if (b == _pattern[i]) {
                            if (i == _length - 1) {
                                // A completed match clears all progress, so matches never overlap.
                                Array.Clear(_matches, 0, _matches.Length);
                                return true;
                            } else {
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

        public byte[] GetPattern() {
            return (_pattern.Clone() as byte[]);
        }
    }

}

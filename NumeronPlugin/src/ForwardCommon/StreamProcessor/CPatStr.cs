using System;

namespace ForwardCommon.StreamProcessor
{
    /// <summary>
    /// Создает из образца вариант поиска,
    /// который в дальнейшем будет работать с поиском в потоке.
    /// </summary>
    class CPatStr
    {
        /// <summary>Pattern</summary>
        private byte[] _pattern = new byte[0];
        /// <summary>Matches</summary>
        private bool[] _matches = new bool[0];
        /// <summary>Length</summary>
        private int _length;

        /// <summary>
        /// Самое неподходящее место в образце.
        /// Т.е. там, где произошла ошибка последний раз.
        /// Это позволяет не начинать поиск с начала после вхождения,
        /// а продолжить его сразу после ошибки.
        /// </summary>
        private int _maxMatch;

        /// <summary>Устанавливает образец для поиска</summary>
        /// <param name="pattern">Образец</param>
        public void Set(byte[] pattern)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException();
            }

            // The array is kept by reference, not copied. Match state is reset so a new key starts
            // from nothing.
            _pattern = pattern;
            _length = _pattern.Length;
            _matches = new bool[_length];
            _maxMatch = 0;
        }

        /// <summary>
        /// Проверяет вхождение образца в поток байт, которые
        /// передавались в этот метолд младшему байту подряд.
        /// </summary>
        /// <param name="b">Byte</param>
        /// <returns>
        /// <b>false</b> - образец не пройден.<br/>
        /// <b>true</b> - образец пройден.
        /// </returns>
        public bool Find(byte b)
        {
            // Результат
            if (_length > 0)
            {
                // Поиск
                var start = _maxMatch + 1;
                // _matches[i] is true when the last i + 1 bytes equal the first i + 1 pattern
                // bytes. Only positions up to the previous best + 1 can become true, so the scan
                // starts there and _maxMatch is rebuilt from this byte.
                _maxMatch = 0;

                // The loop runs downward so _matches[i - 1] still holds the previous byte's state
                // when position i is tested. With pattern {1, 2, 1, 3} and stream 1, 2, 1, 2, 1,
                // 3, the mismatch at the fourth byte keeps the partial match 1, 2 begun at the
                // third byte, and the sixth byte returns true.
                for (var i = start; i >= 0; i--)
                {
                    // Ищем с самого некорректного места = [maxMatch + 1]

                    // Если первый или не первый, но предыдущий прошел
                    if (i == 0 || _matches[i - 1])
                    {
                        if (b == _pattern[i])
                        {
                            // Образец пройден
                            if (i == _length - 1)
                            {
                                // All partial matches are cleared on a hit, so the next occurrence
                                // must start after this one and cannot share bytes with it.
                                Array.Clear(_matches, 0, _length);
                                return true;
                            }

                            // Ставим тот факт, что данное место подошло
                            _matches[i] = true;

                            // И на какое место мы пришли - максимальное
                            _maxMatch = Math.Max(_maxMatch, i);
                        }
                        else
                        {
                            // Не подошло
                            _matches[i] = false;
                        }
                    }
                    else
                    {
                        // Ставим тот факт, что данное место не подошло
                        _matches[i] = false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Возвращает образец.
        /// </summary>
        /// <returns>Образец</returns>
        public byte[] GetPattern()
        {
            // A copy is returned so the caller cannot change the stored pattern.
            return _pattern.Clone() as byte[];
        }
    }
}

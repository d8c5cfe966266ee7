/*
 * An exception that only carries a message and adds nothing to Exception.
 */
using System;

namespace PosAggregator.Data
{
    public class AggregatorException : Exception
    {
        public AggregatorException(string message)
            : base(message)
        {
        }
    }
}

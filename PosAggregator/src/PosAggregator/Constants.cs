/*
 * Shared constants: a local connection host and port, the names of control messages and of their
 * parameters, and timing values kept as TimeSpan.
 */
using System;

namespace PosAggregator
{
    /// <summary>
    /// Константы проекта. 
    /// </summary>
    public class Constants
    {
        public const string CONNECTION_ID = "";
        public const string CONNECTION_IP = "127.0.0.1";
        /// <summary>
        /// Unlike the TimeSpan fields below, these are const, so their values are compiled into
        /// every assembly that uses them.
        /// </summary>
        public const int CONNECTION_PORT = 2245;

        public const string MSG_SETUP = "SETUP";
        public const string MSG_ACTIVATE = "ACTIVATE";
        public const string MSG_DEACTIVATE = "DEACTIVATE";
        public const string MSG_DELETE = "DELETE";
        public const string MSG_PULLDATA = "PULLDATA";

        public const string PARAM_SLAVE_ID = "__slave_id";
        public const string PARAM_SERVER = "SERVER";
        public const string PARAM_SLAVE = "slave";
        public const string PARAM_TIMEOUT = "timeout";
        public const string PARAM_CONNECTIONSTRING = "connectionstring";
        public const string PARAM_ACTIVE = "active";
        public const string PARAM_DAYS = "days";

        /// <summary>
        /// Four timeout steps in ascending order: 1, 5, 10 and 20 minutes.
        /// </summary>
        public static TimeSpan[] TIMEOUTS = { 
            TimeSpan.FromMinutes(1),TimeSpan.FromMinutes(5),
            TimeSpan.FromMinutes(10),TimeSpan.FromMinutes(20) };

        public static TimeSpan MINIMUM_TIMER_DELAY = TimeSpan.FromSeconds(5);

        public static TimeSpan DEFAULT_AGGREGATION_DELAY =
            TimeSpan.FromMinutes(30);

        /// <summary>
        /// The cap in seconds that failures can raise a slave's timeout to: the longest step of
        /// TIMEOUTS, 20 minutes.
        /// </summary>
        public const uint LIMIT_IMPACT_SLAVE_TIMEOUT = 20 * 60;

    }
}

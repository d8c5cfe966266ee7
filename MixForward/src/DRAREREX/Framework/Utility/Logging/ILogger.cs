/*
 * Declares a leveled logging contract: Configure takes a configuration file path, and each of five
 * levels accepts an entry alone or with an exception.
 */
using System;

namespace DRAREREX.Framework.Utility.Logging
{
    interface ILogger
    {
        void Configure(string configFile);
        void Debug(object logEntry);
        void Debug(Exception t, object logEntry);
        void Info(object logEntry);
        void Info(Exception t, object logEntry);
        void Warn(object logEntry);
        void Warn(Exception t, object logEntry);
        void Error(object logEntry);
        void Error(Exception t, object logEntry);
        void Fatal(object logEntry);
        void Fatal(Exception t, object logEntry);
    }
}

namespace DRAREREX.Logger
{
    /// <summary>
    /// A listener of the log lines Logger hands out.
    /// </summary>
    interface ILoggerEvents
    {
        void WriteLine(string message);
    }
}

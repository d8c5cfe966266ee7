namespace DRAREREX.Clients
{
    /// <summary>
    /// Where a client writes its log lines.
    /// </summary>
    public interface ILogWriter
    {
        void WriteLog(string msg);
    }
}

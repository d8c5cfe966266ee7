namespace PosAggregator.Data
{
    /// <summary>
    /// Runs the central database's procedures: replication of one slave and the clean-up.
    /// </summary>
    public interface IStoredProcRunner
    {
        IReplicateResult Run(string slave, string connectionString);

        void ClearData(int days);
    }
}

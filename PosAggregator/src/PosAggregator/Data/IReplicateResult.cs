using System;

namespace PosAggregator.Data
{
    /// <summary>
    /// The outcome of one replication of a slave, as sp_Replicate returns it.
    /// </summary>
    public interface IReplicateResult
    {
        string Server { get; }
        string Source { get; }
        string User { get; }
        string Message { get; }
        DateTime StartTime { get; }
        DateTime? FinishTime { get; }
        DateTime? LastTime { get; }
        int? DetailCount { get; }
        int? EventCount { get; }
        int? MasterCount { get; }
        int? StatusLogCount { get; }
    }
}

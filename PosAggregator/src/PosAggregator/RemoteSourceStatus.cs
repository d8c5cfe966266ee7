/*
 * Scheduling state for one replication source: NextTime is the later of the last success and the
 * last failure, plus Timeout in seconds. Failures lengthen Timeout, up to a fixed limit.
 */
using System;
using PosAggregator.Data;
using PosAggregator.Data.MsSql;

namespace PosAggregator
{
	/// <summary>
	/// Состояние репликации источника
	/// </summary>
	public class RemoteSourceStatus
	{
		/// <summary>
		/// Строка подключения
		/// </summary>
		public string ConnectionString { get; set; }
		public string Slave { get; set; }
		public uint Timeout { get; set; }
		public DateTime LastSuccessTime { get; set; }
		public DateTime LastFailTime { get; set; }
		public bool IsRunning { get; set; }
		public bool Active { get; set; }

		public DateTime NextTime
		{
			get
			{
				// With success at 10:00, no failure and Timeout 60, NextTime is 10:01; with both
				// times at MinValue, it is far in the past.
				return LastFailTime > LastSuccessTime ? LastFailTime.AddSeconds(Timeout) : LastSuccessTime.AddSeconds(Timeout);
			}
		}

		public TimeSpan NextTimeout
		{
			get
			{
				return NextTime - DateTime.Now;
			}
		}

		public void IncreaseTimeout()
		{
			// Adds 60 seconds and caps the result, so 120 becomes 180 unless
			// LIMIT_IMPACT_SLAVE_TIMEOUT is lower.
			Timeout = (Timeout += 60) < Constants.LIMIT_IMPACT_SLAVE_TIMEOUT ? Timeout : Constants.LIMIT_IMPACT_SLAVE_TIMEOUT;
		}

	}

}

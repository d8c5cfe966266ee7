/*
 * Schedules replication of remote sources that Setup reads from a message. armTimer picks the
 * active, idle source with the earliest NextTime, unless the parallel limit is reached, and starts
 * a one-shot timer. When it fires, startNextAggregation marks that source running, runs Runner.Run
 * on the thread pool and raises the started, complete or fail events. It updates the source's
 * times, and the timer is armed again both when the timer fires and when each task ends. A
 * background worker calls Runner.ClearData with Days every three minutes, or sooner when woken.
 * _lock guards the source list, source state and timer; _daysLock guards Days.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Clients;
using DRAREREX.Misc;
using PosAggregator.BL;
using PosAggregator.Data;
using PosAggregator.Properties;
using PosAggregator.Data.MsSql;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

namespace PosAggregator
{
	/// <summary>
	/// Клиент агрегации PosPlay
	/// </summary>
	public class PosAggregatorClient : DRAREREXClient
	{
		/// <summary>
		/// Set after a timer fire finds no source, and cleared once a source starts; while set, it
		/// silences the repeated "next delay" and "no items" log lines.
		/// </summary>
		private bool _logAboutNoItemForAggregationDisabled = false;

		public event EventHandler<RemoteSourceEventArgs> TaskStarted;

		public event EventHandler<RemoteSourceEventArgs> TaskComplete;

		public event EventHandler<RemoteSourceEventArgs> TaskFail;

		/// <summary>
		/// getNextItem returns null once this many sources are running; it is read from settings
		/// once per process.
		/// </summary>
		private static readonly int _parallelRunningLimitValue = Settings.Default.ParallelRunningLimit;

        /// <summary>
        /// Ticks of the last source dump; traceRemoteSources uses it to log at most once every five
        /// minutes.
        /// </summary>
        private long _lastTraceTicks = 0;

		#region Events
		private void onTaskStarted(RemoteSourceStatus s)
		{
			Trace.WriteLine(string.Format("{1} notifyStart {0}", s.Slave, DateTime.Now));
			TaskStarted.RaiseEvent(this, new RemoteSourceEventArgs(s));
		}

		private void onTaskComplete(RemoteSourceStatus s, IReplicateResult result, bool restoreFromFail)
		{
			Trace.WriteLine(string.Format("{1} notifyComplete {0}", s.Slave, DateTime.Now));
			TaskComplete.RaiseEvent(this, new RemoteSourceEventArgs(s, result, restoreFromFail));
		}

		private void onTaskFail(RemoteSourceStatus s, string reason)
		{
			Trace.WriteLine(string.Format("{1} notifyFail {0}", s.Slave, DateTime.Now));
			TaskFail.RaiseEvent(this, new RemoteSourceEventArgs(s, reason));
		}
		#endregion Events

		#region Свойства
		public IStoredProcRunner Runner { get; private set; }

		public ILogWriter Logger { get; private set; }

		readonly object _lock = new object();

		/// <summary>
		/// Replaced wholesale by Setup and emptied by Delete; every read and write happens under
		/// _lock.
		/// </summary>
		private List<RemoteSourceStatus> _remoteSources = new List<RemoteSourceStatus>();

		/// <summary>
		/// _dataExist wakes the clear loop before its wait ends; _exitEvent is set when that loop
		/// leaves, and Dispose waits on it.
		/// </summary>
		readonly AutoResetEvent _dataExist = new AutoResetEvent(false);

		readonly AutoResetEvent _exitEvent = new AutoResetEvent(false);
		
		private readonly TimeSpan CLEAR_TIMEOUT = new TimeSpan(0, 3, 0);

		public int Days { get; private set; }

		private readonly object _daysLock = new object();
		#endregion Свойства
		
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="type">Тип клиента</param>
		/// <param name="id">Идентификационный номер клиента</param>
		/// <param name="name">Наименование клиента</param>
		public PosAggregatorClient(string type, string id, string name, string slave, ILogWriter logger)
			: base(type, id, name)
		{
			Runner = createRunner();
			Logger = logger;
			// The worker is only created here; Setup starts it.
			_clearWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
			_clearWorker.DoWork += clearWorker_DoWork;
		}

		/// <summary>
		/// The runner named by the setting StoredProcRunner (an assembly-qualified type name);
		/// ReplicationRunner when the setting is empty.
		/// </summary>
		private static IStoredProcRunner createRunner()
		{
			string typeName = Settings.Default.StoredProcRunner;
			if (string.IsNullOrEmpty(typeName))
				return new ReplicationRunner();
			// With throwOnError set to true, an unresolvable type name throws here, and Activator
			// needs a parameterless constructor.
			return (IStoredProcRunner)Activator.CreateInstance(System.Type.GetType(typeName, true));
		}

		#region clearWorker
		void clearWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			int days;
			// Each pass copies Days under its lock, purges, then sleeps until CLEAR_TIMEOUT ends
			// or _dataExist is set, whichever comes first.
			while (!_clearWorker.CancellationPending)
			{
				bool locked = false;
				try
				{
					// The ref flag makes sure finally releases only a lock that was actually taken.
					Monitor.Enter(_daysLock, ref locked);
					days = Days;
				}
				finally
				{
					if (locked)
						Monitor.Exit(_daysLock);
				}

				try
				{
					Runner.ClearData(days);
				}
				catch (Exception ex)
				{
					// A failed purge is only traced; the loop carries on and tries again after the
					// next wait.
					Trace.WriteLine(string.Format("ClearDataError: {0}", ex.Message));
				}
				_dataExist.WaitOne(CLEAR_TIMEOUT);
			}
			_exitEvent.Set();
		}

		private BackgroundWorker _clearWorker;
		#endregion clearWorker

		/// <summary>
		/// Monitor is reentrant, so armTimer can call this while it already holds _lock.
		/// </summary>
		private void stopTimer()
		{
			bool locked = false;
			try
			{
				Monitor.Enter(_lock, ref locked);
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}

			}
			finally
			{
				if (locked)
					Monitor.Exit(_lock);
			}
		}

		private void armTimer()
		{

			// getNextItem and getNextDelay each take the lock separately, so the chosen item can
			// change before the timer fires; startNextAggregation checks it again.
			traceRemoteSources();
			RemoteSourceStatus item = getNextItem();
			TimeSpan delay = getNextDelay(item);
			// With a source due 30 seconds from now, delay is 30 s and ms is 30000. When no source
			// can start or the source is already due, delay is MINIMUM_TIMER_DELAY.
			int ms = (int)delay.TotalMilliseconds;
			if (!_logAboutNoItemForAggregationDisabled)
			{
				Logger.WriteLog(string.Format("{0} next delay {1}", DateTime.Now, ms));
			}
			bool locked = false;
			try
			{
				Monitor.Enter(_lock, ref locked);
				stopTimer();
				// No timer is armed while the list is empty, which is how Delete leaves the client
				// idle until the next Setup.
				if (_remoteSources.Count > 0)
					_timer = new System.Threading.Timer((s) => startNextAggregation(item), null, ms, Timeout.Infinite);
			}
			finally
			{
				if (locked)
					Monitor.Exit(_lock);
			}
		}

		#region Battle logic
		public void Setup(Msg msg)
		{
			Logger.WriteLog(string.Format("{0} Setup", DateTime.Now));
			// Order matters: the timer is stopped before Days and the list are replaced, then
			// armed again, and only then is the clear worker started or woken so that it uses the
			// new Days.
			stopTimer();
			bool locked1 = false;
			try
			{
				Monitor.Enter(_daysLock, ref locked1);
				Days = msg.GetParamAsInt32("days");
			}
			finally
			{
				if (locked1)
					Monitor.Exit(_daysLock);
			}

			bool locked2 = false;
			try
			{
				Monitor.Enter(_lock, ref locked2);
				// Every new status has both times at MinValue, so its NextTime lies in the past
				// and it is due at once. Tasks already running keep updating their old objects,
				// which are no longer in the list.
				_remoteSources =
				msg.GetUnion("SERVER").Select(
					s => new RemoteSourceStatus
					{
						Slave = s.GetParam("slave"),
						Timeout = (uint)s.GetParamAsInt32("timeout"),
						ConnectionString = s.GetParam("connectionstring"),
						Active = s.GetParamAsBool("active"),
						LastSuccessTime = DateTime.MinValue,
						LastFailTime = DateTime.MinValue,
						IsRunning = false
					}).ToList();
			}
			finally
			{
				if (locked2)
					Monitor.Exit(_lock);
			}
			armTimer();
			if (!_clearWorker.IsBusy)
				_clearWorker.RunWorkerAsync();
			else
				_dataExist.Set();
		}

		private RemoteSourceStatus getNextItem()
		{
			bool locked = false;
			try
			{
				Monitor.Enter(_lock, ref locked);
				// For example, with a limit of 2 and two sources running, no new source is chosen.
				var runningCount = _remoteSources.Count(s => s.IsRunning) ;
				return runningCount >= _parallelRunningLimitValue 
					? null 
					: _remoteSources.Where(s => s.Active && !s.IsRunning)
					.OrderBy(s => s.NextTime).FirstOrDefault();
			}
			finally
			{
				if (locked)
					Monitor.Exit(_lock);
			}
		}

		private TimeSpan getNextDelay(RemoteSourceStatus item)
		{
			bool locked = false;
			try
			{
				Monitor.Enter(_lock, ref locked);
				// A source already due, or no source at all, gives the minimum delay; otherwise
				// the delay is the time left until NextTime.
				return item != null && (item.NextTime > DateTime.Now) ? item.NextTimeout : Constants.MINIMUM_TIMER_DELAY;
			}
			finally
			{
				if (locked)
					Monitor.Exit(_lock);
			}
		}

		private System.Threading.Timer _timer;

		private void startNextAggregation(RemoteSourceStatus item)
		{
			bool locked0 = false;
			try
			{
				Monitor.Enter(_lock, ref locked0);
				// Rechecked and marked running under the lock before the work is queued: another
				// timer may have started the item meanwhile, and the armTimer calls below skip it.
				if (item != null && item.IsRunning)
					item = null;
				else if (item != null)
					item.IsRunning = true;
			}
			finally
			{
				if (locked0)
					Monitor.Exit(_lock);
			}

			if (null != item)
				_logAboutNoItemForAggregationDisabled = false;

			if (!_logAboutNoItemForAggregationDisabled)
			{
				Logger.WriteLog(string.Format("{0} startNextAggregation fired (item = {1})", DateTime.Now, null != item ? item.Slave : "<null>"));
			}
			traceRemoteSources();

			if (item != null)
			{
				ThreadPool.QueueUserWorkItem(o =>
				{
					try
					{
						// синхронизация
						bool restoreFromFail;
						bool locked1 = false;
						try
						{
							Monitor.Enter(_lock, ref locked1);
							// A previous failure, with no success since, makes the completion
							// event report a recovery.
							restoreFromFail = item.LastFailTime != DateTime.MinValue;
						}
						finally
						{
							if (locked1)
								Monitor.Exit(_lock);
						}
						// The event handlers run inside this try, so an exception thrown by a
						// TaskStarted or TaskComplete handler is handled as a failed run.
						onTaskStarted(item);
						IReplicateResult result = Runner.Run(item.Slave, item.ConnectionString);
						onTaskComplete(item, result, restoreFromFail);
						bool locked2 = false;
						try
						{
							Monitor.Enter(_lock, ref locked2);
							item.LastSuccessTime = DateTime.Now;
							item.LastFailTime = DateTime.MinValue;
							item.IsRunning = false;
						}
						finally
						{
							if (locked2)
								Monitor.Exit(_lock);
						}
					}
					catch (Exception ex)
					{
						onTaskFail(item, ex.Message);
						bool locked2 = false;
						try
						{
							Monitor.Enter(_lock, ref locked2);
							// A failure sets LastFailTime, which moves NextTime forward, and adds
							// 60 seconds to the source's Timeout.
							item.LastFailTime = DateTime.Now;
							item.IncreaseTimeout();
							item.IsRunning = false;
						}
						finally
						{
							if (locked2)
								Monitor.Exit(_lock);
						}
					}
					Logger.WriteLog("armTimer on task completion!!!");
					armTimer();
				});
			}
			else if (!_logAboutNoItemForAggregationDisabled)
			{
				Logger.WriteLog(string.Format("{0} no items", DateTime.Now));
			}
			// Arming again at once lets further sources start in parallel, up to the limit, while
			// this task runs.
			armTimer();
			if (item == null)
			{
				if (!_logAboutNoItemForAggregationDisabled)
				{
					Logger.WriteLog(string.Format("{0} disable duplicate log messages", DateTime.Now));
				}
				_logAboutNoItemForAggregationDisabled = true;
			}
		}



		[Conditional("DEBUG")]
		private void traceThreads()
		{
			int a, p;
			ThreadPool.GetAvailableThreads(out a, out p);
			Trace.TraceInformation(@"
Available threads: workerThreads {0}, completionPortThreads {1}", a, p);
		}

		private void traceRemoteSources()
		{
			// For example, after a dump at 10:00, every call before 10:05 returns here.
			if (this._lastTraceTicks > DateTime.Now.AddMinutes(-5).Ticks)
			{
				return;
			}
			this._lastTraceTicks = DateTime.Now.Ticks;
			
			// The lists read a copy of the sources taken under _lock, which Delete holds while it
			// clears them.
			List<RemoteSourceStatus> sources;
			bool locked = false;
			try
			{
				Monitor.Enter(_lock, ref locked);
				sources = _remoteSources.ToList();
			}
			finally
			{
				if (locked)
					Monitor.Exit(_lock);
			}
			var disabledF = (from s in sources
						 where !s.Active
						 select string.Format("{0}|LastSuccess-{1}|LastFail-{2}(next{3}) ", s.Slave, s.LastSuccessTime.TimeOfDay, s.LastFailTime.TimeOfDay, s.NextTime.TimeOfDay)).ToList();
			// Disabled sources also appear in this list, because the condition is Active false or
			// IsRunning false.
			var stoppedF = (from s in sources
						  where !s.Active || !s.IsRunning
						  select string.Format("{0}|LastSuccess-{1}|LastFail-{2}(next{3}) ", s.Slave, s.LastSuccessTime.TimeOfDay, s.LastFailTime.TimeOfDay, s.NextTime.TimeOfDay)).ToList();
			var runningF = (from s in sources
						   where s.Active && s.IsRunning
						   select string.Format("{0}|LastSuccess-{1}|LastFail-{2}(next{3}) ", s.Slave, s.LastSuccessTime.TimeOfDay, s.LastFailTime.TimeOfDay, s.NextTime.TimeOfDay)).ToArray();

			Logger.WriteLog(string.Format("Running {0}", string.Join("\n", runningF)));
			Logger.WriteLog(string.Format("Stopped {0}", string.Join("\n", stoppedF)));
			Logger.WriteLog(string.Format("Disabled {0}", string.Join("\n", disabledF)));
		}

		/// <summary>
		/// Makes every active source that is not running due now and re-arms the timer. A failed
		/// source keeps its failure time, so its next success still tells RestoreFromFail.
		/// </summary>
		public void PullData(Msg msg)
		{
			Logger.WriteLog(string.Format("{0} PullData", DateTime.Now));
			bool locked = false;
			try
			{
				Monitor.Enter(_lock, ref locked);
				DateTime now = DateTime.Now;
				// With Timeout 120 at 12:00, a failed source gets LastFailTime 11:58, so its
				// NextTime is 12:00; a source that never failed falls back to MinValue plus
				// Timeout. Either way it is due.
				foreach (RemoteSourceStatus s in _remoteSources.Where(s => s.Active && !s.IsRunning))
				{
					s.LastSuccessTime = DateTime.MinValue;
					if (s.LastFailTime != DateTime.MinValue)
						s.LastFailTime = now.AddSeconds(-s.Timeout);
				}
			}
			finally
			{
				if (locked)
					Monitor.Exit(_lock);
			}
			armTimer();
		}

		public void Delete()
		{
			Logger.WriteLog(string.Format("{0} Delete", DateTime.Now));
			bool locked = false;
			try
			{
				Monitor.Enter(_lock, ref locked);
				// Running tasks still finish and call armTimer, but with the list empty no timer
				// is set.
				_remoteSources.Clear();
			}
			finally
			{
				if (locked)
					Monitor.Exit(_lock);
			}
			stopTimer();
		}
		#endregion Battle logic
		
		public override void Dispose()
		{
			stopTimer();
			// Cancelling alone would not end the worker's three-minute wait, so _dataExist is set
			// as well, and waiting on _exitEvent ensures the loop has left before the worker is
			// disposed.
			if (_clearWorker.IsBusy)
			{
				_clearWorker.CancelAsync();
				_dataExist.Set();
				_exitEvent.WaitOne();
				_clearWorker.Dispose();
				_clearWorker = null;
			}
			base.Dispose();
		}
	}
}

/*
 * Tests for PosAggregatorClient. Each client test first hands a runner to TestRunner.Use, then
 * builds a client, calls Setup with a message built by Messages, and waits with a time limit for
 * the effect: central rows in PostgreSQL read through Pg, runs recorded by ScriptedRunner, or
 * TaskFail events. Finally blocks delete and dispose the client even when an assertion fails. The
 * last test calls RemoteSourceStatus.IncreaseTimeout directly, with no client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using PosAggregator;
using PosAggregator.Data;
using PosAggregator.Stubs;
using Xunit;

namespace Aggregator.Tests
{
    public class ClientTests
    {
        private static PosAggregatorClient newClient()
        {
            return new PosAggregatorClient("POS_AGGREGATOR", "1", "test", "", new NullLog());
        }

        private static void close(PosAggregatorClient client)
        {
            client.Delete();
            client.Dispose();
        }

        [Fact]
        public void Setup_ClearsCentralDataOlderThanTheDays()
        {
            TestRunner.Use(new NpgsqlStoredProcRunner());
            string server = Pg.NewServerName();
            // Two events for one server: one 10 days old and one 1 day old. With the 5 passed to
            // Messages.Setup below, only the 10-day row is older than the limit.
            Pg.Scalar(Pg.Central, @"INSERT INTO pos_event (server, source_id, event_time, event_type) VALUES
                (@s, 1, now() - interval '10 days', 'old'), (@s, 2, now() - interval '1 day', 'new')", Pg.P("s", server));
            var client = newClient();
            try
            {
                client.Setup(Messages.Setup("1", 5));
                // Setup may return before the clearing is done, so the count is polled every 200
                // ms for up to 15 s. The assertion then checks which row stayed, not just how
                // many.
                DateTime end = DateTime.Now.AddSeconds(15);
                while (Pg.CentralCount("pos_event", server) != 1 && DateTime.Now < end)
                    System.Threading.Thread.Sleep(200);

                Assert.Equal("new", Pg.Scalar(Pg.Central, "SELECT string_agg(event_type, ',') FROM pos_event WHERE server = @s", Pg.P("s", server)));
            }
            finally
            {
                close(client);
                Pg.Scalar(Pg.Central, "DELETE FROM pos_event WHERE server = @s", Pg.P("s", server));
            }
        }

        /// <summary>
        /// Records the slaves run and fails the ones named "bad".
        /// </summary>
        class ScriptedRunner : IStoredProcRunner
        {
            /// <summary>
            /// A BlockingCollection, so the test can wait with a timeout for each run as it is
            /// added.
            /// </summary>
            public readonly BlockingCollection<string> Runs = new BlockingCollection<string>();

            public IReplicateResult Run(string slave, string connectionString)
            {
                Runs.Add(slave);
                // Any slave whose name starts with "bad" fails, not only one named exactly "bad".
                if (slave.StartsWith("bad"))
                    throw new AggregatorException("slave unreachable");
                return new PosAggregator.Data.MsSql.sp_ReplicateResult { Server = slave, StartTime = DateTime.Now };
            }

            public void ClearData(int days)
            {
            }
        }

        [Fact]
        public void Scheduler_TakesTheActiveSlaveDueFirst_AndBacksOffAFailedOne()
        {
            var runner = new ScriptedRunner();
            TestRunner.Use(runner);
            var failed = new BlockingCollection<RemoteSourceEventArgs>();
            var client = newClient();
            client.TaskFail += (s, e) => failed.Add(e);
            try
            {
                // The third argument of Messages.Server is the slave's timeout. "bad" (100) is
                // expected to run first and "late" (300) second, and "off", passed false, is never
                // expected. After bad fails, its timeout goes from 100 to 160.
                client.Setup(Messages.Setup("1", 0,
                    Messages.Server("late", "", 300),
                    Messages.Server("bad", "", 100),
                    Messages.Server("off", "", 1, false)));

                Assert.Equal("bad", Messages.Take(runner.Runs, 15));
                RemoteSourceStatus bad = Messages.Take(failed, 5).Server;
                Assert.Equal("late", Messages.Take(runner.Runs, 15));

                Assert.Equal(160u, bad.Timeout);
                Assert.InRange((bad.NextTime - bad.LastFailTime).TotalSeconds, 159.9, 160.1);
                // NextTime lies 160 s after the failure. Up to about 20 s of waiting (5 s for the
                // event, 15 s for the next run) may pass before this check, hence the range 140 to
                // 160.
                Assert.InRange((bad.NextTime - DateTime.Now).TotalSeconds, 140, 160);
            }
            finally
            {
                close(client);
            }
        }

        [Fact]
        public void Dispose_StopsTheSchedule()
        {
            var runner = new ScriptedRunner();
            TestRunner.Use(runner);
            var client = newClient();
            try
            {
                client.Setup(Messages.Setup("1", 0, Messages.Server("due", "", 60)));
                // Dispose comes right after Setup. No run in the next 8 s, although the slave is
                // due after 5 s, shows the schedule stopped. Delete is still called in finally.
                client.Dispose();

                string slave;
                Assert.False(runner.Runs.TryTake(out slave, TimeSpan.FromSeconds(8)));  // due after 5 s
            }
            finally
            {
                client.Delete();
            }
        }

        [Fact]
        public void Failures_RaiseTheTimeoutBy60sUpToTheLimit()
        {
            // Starting 30 below the limit, one raise of 60 would overshoot, so the timeout stops
            // at the limit, and a second raise leaves it there.
            var status = new RemoteSourceStatus { Timeout = Constants.LIMIT_IMPACT_SLAVE_TIMEOUT - 30 };

            status.IncreaseTimeout();
            Assert.Equal(Constants.LIMIT_IMPACT_SLAVE_TIMEOUT, status.Timeout);
            status.IncreaseTimeout();
            Assert.Equal(Constants.LIMIT_IMPACT_SLAVE_TIMEOUT, status.Timeout);
        }
    }
}

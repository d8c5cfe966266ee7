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
        public void Setup_ReplicatesTheSlaveIntoTheCentralDatabase()
        {
            TestRunner.Use(new NpgsqlStoredProcRunner());
            Pg.FreshSlave();
            string server = Pg.NewServerName();
            var done = new BlockingCollection<RemoteSourceEventArgs>();
            var client = newClient();
            client.TaskComplete += (s, e) => done.Add(e);
            client.TaskFail += (s, e) => done.Add(e);
            try
            {
                client.Setup(Messages.Setup("1", 0, Messages.Server(server, Pg.SlaveOleDb, 600)));
                var result = Messages.Take(done, 30);

                Assert.Null(result.Message);
                Assert.Equal(server, result.Result.Server);
                Assert.Equal(new int?[] { 2, 1, 2, 1 }, new[] { result.Result.EventCount, result.Result.MasterCount, result.Result.DetailCount, result.Result.StatusLogCount });
                Assert.Equal(2, Pg.CentralCount("pos_event", server));
                Assert.Equal(2, Pg.CentralCount("pos_detail", server));
            }
            finally
            {
                close(client);
            }
        }

        [Fact]
        public void PullData_RunsAgainAtOnceAndTakesOnlyTheNewRows()
        {
            TestRunner.Use(new NpgsqlStoredProcRunner());
            Pg.FreshSlave();
            string server = Pg.NewServerName();
            var done = new BlockingCollection<RemoteSourceEventArgs>();
            var client = newClient();
            client.TaskComplete += (s, e) => done.Add(e);
            client.TaskFail += (s, e) => done.Add(e);
            try
            {
                client.Setup(Messages.Setup("1", 0, Messages.Server(server, Pg.SlaveOleDb, 600)));
                Assert.Equal(2, Messages.Take(done, 30).Result.EventCount);
                Pg.Scalar(Pg.Slave, "INSERT INTO pos_event (terminal, event_type) VALUES ('T2', 'open')");

                // the slave is due again only in 600 s
                client.PullData(new DRAREREX.Misc.Msg("POS_AGGREGATOR", "1", "PULLDATA"));
                var second = Messages.Take(done, 20);

                Assert.Equal(new int?[] { 1, 0 }, new[] { second.Result.EventCount, second.Result.MasterCount });
                Assert.Equal(3, Pg.CentralCount("pos_event", server));
            }
            finally
            {
                close(client);
            }
        }

        [Fact]
        public void Setup_ClearsCentralDataOlderThanTheDays()
        {
            TestRunner.Use(new NpgsqlStoredProcRunner());
            string server = Pg.NewServerName();
            Pg.Scalar(Pg.Central, @"INSERT INTO pos_event (server, source_id, event_time, event_type) VALUES
                (@s, 1, now() - interval '10 days', 'old'), (@s, 2, now() - interval '1 day', 'new')", Pg.P("s", server));
            var client = newClient();
            try
            {
                client.Setup(Messages.Setup("1", 5));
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
            public readonly BlockingCollection<string> Runs = new BlockingCollection<string>();

            public IReplicateResult Run(string slave, string connectionString)
            {
                Runs.Add(slave);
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
                client.Setup(Messages.Setup("1", 0,
                    Messages.Server("late", "", 300),
                    Messages.Server("bad", "", 100),
                    Messages.Server("off", "", 1, false)));

                Assert.Equal("bad", Messages.Take(runner.Runs, 15));
                RemoteSourceStatus bad = Messages.Take(failed, 5).Server;
                Assert.Equal("late", Messages.Take(runner.Runs, 15));

                Assert.Equal(160u, bad.Timeout);
                Assert.InRange((bad.NextTime - bad.LastFailTime).TotalSeconds, 159.9, 160.1);
                Assert.InRange((bad.NextTime - DateTime.Now).TotalSeconds, 140, 160);
            }
            finally
            {
                close(client);
            }
        }

        [Fact]
        public void Failures_RaiseTheTimeoutBy60sUpToTheLimit()
        {
            var status = new RemoteSourceStatus { Timeout = Constants.LIMIT_IMPACT_SLAVE_TIMEOUT - 30 };

            status.IncreaseTimeout();
            Assert.Equal(Constants.LIMIT_IMPACT_SLAVE_TIMEOUT, status.Timeout);
            status.IncreaseTimeout();
            Assert.Equal(Constants.LIMIT_IMPACT_SLAVE_TIMEOUT, status.Timeout);
        }
    }
}

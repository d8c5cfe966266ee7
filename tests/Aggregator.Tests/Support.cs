/*
 * Shared helpers for the aggregator tests. The program's StoredProcRunner setting is pointed at
 * TestRunner, which forwards each call to the runner in its static Current, so a test calls Use
 * before it creates clients. Pg reaches the slave and central PostgreSQL databases to reset and
 * count rows. Messages builds SETUP messages and takes queue items with a time limit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DRAREREX.Clients;
using DRAREREX.Misc;
using Npgsql;
using PosAggregator.Data;

namespace Aggregator.Tests
{
    /// <summary>
    /// The runner the program's setting StoredProcRunner names during the tests; it hands each
    /// call to the runner the running test chose.
    /// </summary>
    public class TestRunner : IStoredProcRunner
    {
        /// <summary>
        /// The program creates its own instances from the type name, so this static field is the
        /// only link from those instances to the test's runner.
        /// </summary>
        public static IStoredProcRunner Current;

        /// <summary>
        /// Sets the program's setting (as PosAggregator.exe.config would) to this type and makes
        /// the clients created from now on use runner.
        /// </summary>
        public static void Use(IStoredProcRunner runner)
        {
            Current = runner;
            // Settings is reached by reflection, and the indexer changes the value only in this
            // process's memory.
            var settings = typeof(PosAggregator.PosAggregatorClient).Assembly.GetType("PosAggregator.Properties.Settings", true)
                .GetProperty("Default").GetValue(null) as System.Configuration.ApplicationSettingsBase;
            settings["StoredProcRunner"] = typeof(TestRunner).AssemblyQualifiedName;
        }

        public IReplicateResult Run(string slave, string connectionString)
        {
            // Current must have been set by Use first; with it null this call throws
            // NullReferenceException.
            return Current.Run(slave, connectionString);
        }

        public void ClearData(int days)
        {
            Current.ClearData(days);
        }
    }

    class NullLog : ILogWriter
    {
        public void WriteLog(string msg)
        {
        }
    }

    /// <summary>
    /// The PostgreSQL stand-in set up by stubs/postgres/setup.sh.
    /// </summary>
    static class Pg
    {
        public const string Slave = "Host=127.0.0.1;Username=pos;Password=pos;Database=pos_slave";
        public const string Central = "Host=127.0.0.1;Username=pos;Password=pos;Database=pos_central";
        public const string SlaveOleDb = "Provider=SQLOLEDB.1;Data Source=127.0.0.1;Initial Catalog=pos_slave;User ID=pos;Password=pos";

        public static object Scalar(string connectionString, string sql, params KeyValuePair<string, object>[] parameters)
        {
            using (var db = new NpgsqlConnection(connectionString))
            {
                db.Open();
                using (var cmd = new NpgsqlCommand(sql, db))
                {
                    foreach (var p in parameters)
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                    return cmd.ExecuteScalar();
                }
            }
        }

        public static KeyValuePair<string, object> P(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        /// <summary>
        /// Empties the slave (ids go on growing) and adds 2 events, 1 receipt with 2 lines and 1
        /// status entry.
        /// </summary>
        public static void FreshSlave()
        {
            // currval('pos_master_id_seq') below yields the id just given to receipt R1 in this
            // session, so both detail lines attach to it whatever the sequence has reached.
            Scalar(Slave, "TRUNCATE pos_detail, pos_master, pos_event, pos_statuslog");
            Scalar(Slave, @"INSERT INTO pos_event (terminal, event_type, data) VALUES ('T1', 'open', 'a'), ('T1', 'close', 'b');
                INSERT INTO pos_master (terminal, receipt_no, total) VALUES ('T1', 'R1', 10);
                INSERT INTO pos_detail (master_id, item, quantity, price) VALUES (currval('pos_master_id_seq'), 'tea', 1, 4), (currval('pos_master_id_seq'), 'cake', 1, 6);
                INSERT INTO pos_statuslog (terminal, status) VALUES ('T1', 'online');");
        }

        public static long CentralCount(string table, string server)
        {
            // count(*) arrives as bigint, hence the cast to long. The table name is pasted into
            // the SQL text, so it must be a plain table name.
            return (long)Scalar(Central, "SELECT count(*) FROM " + table + " WHERE server = @s", P("s", server));
        }

        public static string NewServerName()
        {
            // Takes the first 12 of the GUID's 32 hex digits, giving a 17-character name such as
            // "test-" followed by 12 digits.
            return "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }
    }

    static class Messages
    {
        /// <summary>
        /// SETUP of one aggregator object as the core sends it: days and a SERVER list.
        /// </summary>
        public static Msg Setup(string id, int days, params Tuple<string, string, int, bool>[] servers)
        {
            Msg msg = new Msg("POS_AGGREGATOR", id, "SETUP");
            msg.SetParam("name", "test");
            msg.SetParamInt("days", days);
            var list = new List<Msg>();
            foreach (var s in servers)
            {
                // Each SERVER gets its list position as its id: 0, 1, 2 and so on.
                Msg server = new Msg("SERVER", list.Count.ToString(), "SETUP");
                server.SetParam("slave", s.Item1);
                server.SetParam("connectionstring", s.Item2);
                server.SetParam<int>("timeout", s.Item3);
                server.SetParam("active", s.Item4);
                list.Add(server);
            }
            msg.SetUnion("SERVER", list);
            return msg;
        }

        /// <summary>
        /// The tuple order is the one Setup reads: slave, connection string, timeout, and the
        /// active flag, which defaults to true.
        /// </summary>
        public static Tuple<string, string, int, bool> Server(string slave, string cs, int timeout, bool active = true)
        {
            return Tuple.Create(slave, cs, timeout, active);
        }

        public static T Take<T>(BlockingCollection<T> queue, int seconds)
        {
            T item;
            // Waits at most the given number of seconds, so an empty queue fails the test with a
            // TimeoutException instead of hanging it.
            if (!queue.TryTake(out item, TimeSpan.FromSeconds(seconds)))
                throw new TimeoutException("nothing came within " + seconds + " s");
            return item;
        }
    }
}

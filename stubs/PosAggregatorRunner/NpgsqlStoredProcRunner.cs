// Stand-in for SQL Server behind PosAggregator: Mono's LINQ to SQL speaks only to SQL Server, so
// this IStoredProcRunner calls the PostgreSQL functions sp_replicate / sp_cleardata of
// stubs/postgres/pos.sql over Npgsql. PosAggregator uses it when its setting StoredProcRunner is
// "PosAggregator.Stubs.NpgsqlStoredProcRunner, PosAggregatorStubs"; the central database is, as
// for the given ReplicationRunner, the "POS" connection string of the host (cs.dll / libcs.so).
using System;
using System.Data.OleDb;
using DRAREREX.IIDK;
using Npgsql;
using PosAggregator.Data;
using PosAggregator.Data.MsSql;

namespace PosAggregator.Stubs
{
    public class NpgsqlStoredProcRunner : IStoredProcRunner
    {
        private const int COMMAND_TIMEOUT = 86400;

        private readonly string _connectionString;

        public NpgsqlStoredProcRunner()
            : this(DrarerexConnectionString.Get("POS"))
        {
        }

        /// <summary>
        /// Takes the central database's OLE DB style connection string (Data Source, Initial
        /// Catalog, User ID, Password).
        /// </summary>
        public NpgsqlStoredProcRunner(string centralConnectionString)
        {
            var ole = new OleDbConnectionStringBuilder(centralConnectionString);
            _connectionString = new NpgsqlConnectionStringBuilder
            {
                Host = ole["Data Source"] as string,
                Database = ole["Initial Catalog"] as string,
                Username = ole["User ID"] as string,
                Password = ole["Password"] as string
            }.ConnectionString;
        }

        public IReplicateResult Run(string slave, string connectionString)
        {
            var connection = new OleDbConnectionStringBuilder(connectionString);
            using (var db = new NpgsqlConnection(_connectionString))
            {
                db.Open();
                using (var cmd = new NpgsqlCommand("SELECT * FROM sp_replicate(@server, @datasrc, @catalog, @user, @password)", db))
                {
                    cmd.CommandTimeout = COMMAND_TIMEOUT;
                    cmd.Parameters.AddWithValue("server", slave ?? string.Empty);
                    cmd.Parameters.AddWithValue("datasrc", (object)(connection["Data Source"] as string) ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("catalog", (object)(connection["Initial Catalog"] as string) ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("user", (object)(connection["User ID"] as string) ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("password", (object)(connection["Password"] as string) ?? DBNull.Value);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (!reader.Read())
                            throw new AggregatorException("sp_replicate returned no row");
                        return new sp_ReplicateResult
                        {
                            id = reader.GetInt32(reader.GetOrdinal("id")),
                            Server = get<string>(reader, "server"),
                            Source = get<string>(reader, "source"),
                            User = get<string>(reader, "user"),
                            StartTime = reader.GetDateTime(reader.GetOrdinal("starttime")),
                            FinishTime = get<DateTime?>(reader, "finishtime"),
                            LastTime = get<DateTime?>(reader, "lasttime"),
                            EventCount = get<int?>(reader, "eventcount"),
                            MasterCount = get<int?>(reader, "mastercount"),
                            StatusLogCount = get<int?>(reader, "statuslogcount"),
                            DetailCount = get<int?>(reader, "detailcount"),
                            Message = get<string>(reader, "message"),
                            Error = get<int?>(reader, "error")
                        };
                    }
                }
            }
        }

        public void ClearData(int days)
        {
            using (var db = new NpgsqlConnection(_connectionString))
            {
                db.Open();
                using (var cmd = new NpgsqlCommand("SELECT sp_cleardata(@days)", db))
                {
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("days", days);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static T get<T>(NpgsqlDataReader reader, string name)
        {
            int i = reader.GetOrdinal(name);
            return reader.IsDBNull(i) ? default(T) : (T)reader.GetValue(i);
        }
    }
}

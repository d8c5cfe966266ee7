/*
 * Runs the aggregation database's stored procedures: replication of one source through a LINQ to
 * SQL context, and purging of old data through a plain SqlCommand. Both share one connection
 * string, normalized once in the constructor.
 */
using PosAggregator.Data.MsSql;
using System.Linq;
using System.Data.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using PosAggregator.Properties;

namespace PosAggregator.Data
{
	/// <summary>
	/// Хранилище данных о событиях PosPlay
	/// </summary>
	class PosStorage
	{
		#region Свойства
        private readonly string _connectionString;

        private const bool _defaultObjectTrackingEnabledValue = false;

        private static readonly int _defaultCommandTimeoutValue = Settings.Default.DefaultCommandTimeoutValue;
		#endregion Свойства

		#region Инициализация
		/// <summary>
		/// Конструктор хранилища событий
		/// </summary>
		/// <param name="connectionString">Строка подключения к БД</param>
		public PosStorage(string connectionString)
		{
			// Parses the string as OLE DB and blanks its Provider entry before
			// SqlConnectionStringBuilder parses it again, so that a string written for OLE DB can
			// be handed over.
			var olecon = new OleDbConnectionStringBuilder(connectionString) { Provider = string.Empty };
			var sqlcon = new SqlConnectionStringBuilder(olecon.ConnectionString);
            _connectionString = sqlcon.ConnectionString;
		}
        #endregion Инициализация

        private PosDataContext createContext()
        {
            // Object tracking is off, so the context only reads; the timeout comes from settings,
            // read once when the type is initialized.
            return new PosDataContext(_connectionString) { ObjectTrackingEnabled = _defaultObjectTrackingEnabledValue, CommandTimeout = _defaultCommandTimeoutValue };
        }

		public IReplicateResult Replicate(string server, string datasrc, string catalog, string user, string password)
		{
			using (PosDataContext dc = createContext())
				return dc.sp_Replicate(server, datasrc, catalog, user, password).ToList().Cast<IReplicateResult>().First();
		}

		public void ClearData(int days)
		{
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();
				using (SqlCommand cmd = new SqlCommand("sp_ClearData", connection))
				{
					// Zero means no timeout, so a long purge is never cut off by the client.
					cmd.CommandTimeout = 0;
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add("@days", SqlDbType.Int).Value = days;
					cmd.ExecuteNonQuery();
				}
			}
		}
	}
}

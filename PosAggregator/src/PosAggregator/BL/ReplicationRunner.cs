using System.Data.OleDb;
using PosAggregator.Data;
using PosAggregator.Data.MsSql;
using DRAREREX.IIDK;

namespace PosAggregator.BL
{
    /// <summary>
    /// Настоящая реализация для запуска реплицирования данных путем 
    /// вызова хранимой процедуры в БД.
    /// </summary>
    public class ReplicationRunner : IStoredProcRunner
    {
        private readonly PosStorage _posStorage;
        /// <summary>
        /// Проверяет параметры системы на предмет присутствия необходимых
        /// параметров, устанавливает начальные параметры.
        /// </summary>
        public ReplicationRunner()
        {
            // The central database connection is read from the native helper under "POS". A failed
            // read hands PosStorage an empty string.
            string posConnection =
            DrarerexConnectionString.Get("POS" );


            _posStorage = new PosStorage(posConnection);

        }


        #region IStoredProcRunner Members

        public IReplicateResult Run(string slave, string connectionString)
        {
            // The source's OLE DB string is split into parts because the procedure takes server,
            // catalog and credentials separately. A non-string value becomes null.
            var connection = new OleDbConnectionStringBuilder(connectionString);
            var pwd = connection["Password"] as string;
            var user = connection["User ID"] as string;
            var dataSrc = connection["Data Source"] as string;
            var catalog = connection["Initial Catalog"] as string;
            return _posStorage.Replicate( slave, dataSrc, catalog, user, pwd);
        }


        /// <summary>
        /// The number of days is passed through unchanged.
        /// </summary>
        public void ClearData(int days)
        {
            _posStorage.ClearData(days);
        }
        #endregion
    }
}

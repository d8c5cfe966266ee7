/*
 * Stands in for a replication run: it traces the slave and the user, data source and catalog
 * parsed from the connection string, blocks for ten seconds, throws on some calls and returns
 * null. ClearData does nothing.
 */
using System.Diagnostics;
using System.Threading;
using PosAggregator.Data;
using System.Data.OleDb;

namespace PosAggregator.BL
{
    /// <summary>
    /// Имитация прогона хранимой процедуры.
    /// </summary>
    class MockStoredProcRunner : IStoredProcRunner
    {
        public IReplicateResult Run(string slave, string connectionString)
        {
            Trace.WriteLine(string.Format(" ==> IStoredProcRunner.Run {0}", slave));
            var connection = new OleDbConnectionStringBuilder(connectionString);
            var pwd = connection["Password"];
            var user = connection["User ID"] as string;
            var dataSrc = connection["Data Source"] as string;
            var catalog = connection["Initial Catalog"] as string;
            Trace.WriteLine(string.Format("     {0}|{1}|{2}|{3}", slave, user, dataSrc, catalog));
            Thread.Sleep(10000);
            // The shared counter makes every call whose earlier count leaves remainder 1 modulo 5
            // fail, that is the 2nd, 7th, 12th call and so on.
            if((g_randomError++%5)==1) throw new AggregatorException("some error occured");
            Trace.WriteLine(string.Format(" <== IStoredProcRunner.Run {0}", slave));

            return null;
        }

        static int g_randomError=0;

        #region IStoredProcRunner Members


        public void ClearData(int days)
        {
        }

        #endregion
    }
}

/*
 * LINQ to SQL context for the pos database that exposes the dbo.sp_Replicate stored procedure as a
 * typed method. Every constructor passes a mapping source to DataContext. Those without one share
 * a single static AttributeMappingSource, which reads the mapping from the Database, Function and
 * Parameter attributes.
 */
using System.Data;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Reflection;

namespace PosAggregator.Data.MsSql
{
    [Database(Name="pos")]
    public class PosDataContext : DataContext
    {
        private static MappingSource mappingSource = new AttributeMappingSource();

        public PosDataContext() :
            base(global::PosAggregator.Properties.Settings.Default.posConnectionString, mappingSource)
        {
        }

        public PosDataContext(string connection) :
            base(connection, mappingSource)
        {
        }

        public PosDataContext(IDbConnection connection) :
            base(connection, mappingSource)
        {
        }

        public PosDataContext(string connection, MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        public PosDataContext(IDbConnection connection, MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        [Function(Name = "dbo.sp_Replicate")]
        public ISingleResult<sp_ReplicateResult> sp_Replicate([Parameter(DbType = "NVarChar(255)")] string server, [Parameter(DbType = "NVarChar(4000)")] string datasrc, [Parameter(DbType = "NVarChar(255)")] string catalog, [Parameter(DbType = "NVarChar(255)")] string user, [Parameter(DbType = "NVarChar(255)")] string password)
        {
            // ExecuteMethodCall reads this method's Function and Parameter attributes to build the
            // procedure call, passing the five arguments in declaration order; its ReturnValue
            // holds the result set, cast here to a single-result sequence.
            IExecuteResult r = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), server, datasrc, catalog, user, password);
            return ((ISingleResult<sp_ReplicateResult>)(r.ReturnValue));
        }

    }
}

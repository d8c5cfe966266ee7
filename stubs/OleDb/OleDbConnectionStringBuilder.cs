// Stand-in for System.Data.OleDb.OleDbConnectionStringBuilder, whose constructor throws
// NotImplementedException under Mono ("OleDb is not implemented"). Compiled into the parts that
// parse OLE DB connection strings; being internal and in source, it takes the place of the
// framework's type there (CS0436) and nowhere else.
using System.Data.Common;

namespace System.Data.OleDb
{
    /// <summary>
    /// Splits an OLE DB connection string into its keys (case-insensitive, quoted values allowed).
    /// </summary>
    internal sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        private const string PROVIDER = "Provider";

        public OleDbConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString ?? string.Empty;
        }

        /// <summary>
        /// An empty provider removes the key, so the remaining string carries no Provider at all.
        /// </summary>
        public string Provider
        {
            get
            {
                object value;
                return TryGetValue(PROVIDER, out value) ? (string)value : string.Empty;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    Remove(PROVIDER);
                else
                    this[PROVIDER] = value;
            }
        }

        /// <summary>
        /// A missing key reads as null instead of throwing.
        /// </summary>
        public override object this[string keyword]
        {
            get
            {
                object value;
                return TryGetValue(keyword, out value) ? value : null;
            }
            set { base[keyword] = value; }
        }
    }
}

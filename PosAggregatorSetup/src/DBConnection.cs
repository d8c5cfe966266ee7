using System;

namespace PosAggregatorSetup
{
    /// <summary>
    /// One grid row: a slave and the connection to its database. The guid and flags are kept from
    /// the loaded message and written back unchanged.
    /// </summary>
    public class DBConnection
    {
        private readonly Guid _guid;
        private readonly int _flags;

        public DBConnection(Guid guid, int flags)
        {
            _guid = guid;
            _flags = flags;
        }

        public string Slave { get; set; }
        public string ConnectionString { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public uint Timeout { get; set; }
        public bool Active { get; set; }

        public Guid GetGuid()
        {
            return _guid;
        }

        public int GetFlags()
        {
            return _flags;
        }
    }
}

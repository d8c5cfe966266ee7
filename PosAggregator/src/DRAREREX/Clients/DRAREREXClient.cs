/*
 * Holds the type, id and name of one core object. Create can set these again after construction,
 * and Release leads to the virtual Dispose, which does nothing here and which derived clients can
 * override.
 */
using System;
using DRAREREX.Clients.Interface;

namespace DRAREREX.Clients
{
    /// <summary>
    /// A client of one core object, known by its type and id.
    /// </summary>
    public class DRAREREXClient : IITVClient, IDisposable
    {
        public DRAREREXClient(string type, string id, string name)
        {
            Create(type, id, name);
        }

        public string Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// True when Id is null or empty.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Id);
        }

        public void Create(string type, string id, string name)
        {
            Type = type;
            // The two-argument Create leaves Type as it was.
            Create(id, name);
        }

        public void Create(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public void Release()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
        }
    }
}

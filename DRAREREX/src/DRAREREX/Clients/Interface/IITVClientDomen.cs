namespace DRAREREX.Clients.Interface
{
    /// <summary>
    /// Интерфейс описывает объекты, зранящие в себе список клиентов.
    /// </summary>
    public interface IITVClientDomen
    {
        IITVClient AddClient(IITVClient client);
        /// <summary>
        /// Clients are looked up, tested and removed by their string Id.
        /// </summary>
        IITVClient GetClient(string id);
        void RemoveClient(string id);
        void RemoveAll();
        bool ContainsClient(string id);
    }
}

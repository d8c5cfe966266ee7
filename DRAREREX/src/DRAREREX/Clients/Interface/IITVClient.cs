namespace DRAREREX.Clients.Interface
{
    /// <summary>
    /// Интерфейс описывает объекты, умеющие создавать прототипы таких объектов.
    /// </summary>
    public interface IITVClient
    {
        bool IsEmpty();
        /// <summary>
        /// Создать клиента с заданными параметрами
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        void Create(string type, string id, string name);
        /// <summary>
        /// Create fills Id, Type and Name on an existing instance. This overload takes no type.
        /// </summary>
        void Create(string id, string name);

        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        void Release();
        
        /// <summary>
        /// Id is the key that IITVClientDomen uses for lookup and removal.
        /// </summary>
        string Id { get; set; }
        string Type { get; set; }
        string Name { get; set; }
    }
}

namespace DRAREREX.Serialization
{
    /// <summary>Описывает сериализатор того или иного типа.</summary>
    /// <typeparam name="T">Тип сериализуемого объекта</typeparam>
    public interface ISerializer<T>
    {
        /// <summary>Сериализует данные в пример класса <b>T</b></summary>
        /// <remarks>Используется для сериализации в трассу.</remarks>
        bool Serialize(T value);

        /// <summary>Десериализует данные в пример класса <b>T</b></summary>
        /// <remarks>Используется для десериализации.</remarks>
        T Deserialize();
    }
}

/*
 * Generic contract to write a value and read one back, where Serialize reports success as a bool.
 */
namespace DRAREREX.Serialization
{
    public interface ISerializer<T>
    {
        bool Serialize(T value);
        T Deserialize();
    }
}

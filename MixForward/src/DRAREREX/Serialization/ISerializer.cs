/*
 * Contract that writes a value, reporting success, and reads one back.
 */
namespace DRAREREX.Serialization
{
    public interface ISerializer<T>
    {
        bool Serialize(T value);

        T Deserialize();
    }
}

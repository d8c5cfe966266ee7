/*
 * Saves a T, reporting success as a bool, and reads one back.
 */
namespace DRAREREX.Serialization
{
    public interface ISerializer<T>
    {
        bool Serialize(T value);

        T Deserialize();
    }
}

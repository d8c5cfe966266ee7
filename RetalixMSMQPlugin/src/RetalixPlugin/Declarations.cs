/*
 * Holds a schema version constant; being const, its value is compiled into each caller.
 */
namespace RetalixPlugin
{
    public struct Declarations
    {
        public const string SchemaVersion = "";
    }
}

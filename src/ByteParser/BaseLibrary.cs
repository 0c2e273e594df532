namespace Obravel.ByteParser
{
    /// <summary>
    /// Base of the libraries that plug type handlers into the byte parser. Methods finds every
    /// derived class by reflection and asks its public static
    /// <c>bool TryCreateType(Type type, out BaseDataType baseDataType)</c> for a type that it has
    /// no handler for.
    /// </summary>
    public abstract class BaseLibrary
    {
    }
}

/*
 * Converts objects to byte-keyed dictionaries and back; Get requires a parameterless constructor.
 */
using System.Collections.Generic;

namespace Obravel.Protocol.Mapper
{
    public interface IObjectMapper
    {
        Dictionary<byte, object> ToDictionary<T>(T data);
        T Get<T>(Dictionary<byte, object> data) where T : new();
    }
}

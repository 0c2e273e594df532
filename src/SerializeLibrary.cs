using System;
using System.Linq;
using Obravel.ByteParser;
using Obravel.ByteParser.DataTypes;
using Obravel.Protocol.DataTransferObjects;

namespace Obravel.Serializer
{
    public class SerializeLibrary : BaseLibrary
    {
        public static bool TryCreateType(Type type, out BaseDataType baseDataType)
        {
            // Any concrete type that implements IBaseDTO gets an IBaseDTODataType closed over that
            // exact type; other types, the interface itself and abstract classes among them, return
            // false so other handlers can try.
            if (type.IsAbstract == false && type.GetInterfaces().Contains(typeof(IBaseDTO)))
            {
                var gType = typeof(IBaseDTODataType<>).MakeGenericType(type);
                // Activator needs the public parameterless constructor, which the new() constraint
                // on T makes sure exists.
                baseDataType = (BaseDataType)Activator.CreateInstance(gType);
                return true;
            }
            baseDataType = null;
            return false;
        }
    }
}

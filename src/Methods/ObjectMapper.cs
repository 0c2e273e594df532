/*
 * Converts objects to and from dictionaries keyed by a byte parsed from each DataMember
 * attribute's Name, so the same numbers link both directions. ToDictionary reads property values
 * out, while Get builds a new instance and fills it from a dictionary. Write passes one value to
 * DataTypeExt for binary output.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Obravel.Protocol.DataTransferObjects;
using Obravel.Protocol.Mapper;
using Obravel.Extentions;
using Obravel.ByteParser.DataTypes;

namespace Obravel.Serializer.Methods
{
    public partial class ObjectMapper : IObjectMapper
    {
        public static void Write(BinaryWriter writer, object value)
        {
            DataTypeExt.ToBytes(value, writer);
        }

        Dictionary<byte, object> IObjectMapper.ToDictionary<T>(T data)
        {
            // A null input yields an empty dictionary rather than an exception.
            if(data == null) {
                return new Dictionary<byte, object>();
            }

            var properties = data.GetType().GetCachedProperties<DataMemberAttribute>();
            var result = new Dictionary<byte, object>(properties.Count);

            foreach (var prop in properties) {

                // byte.Parse throws unless Name is a number from 0 to 255, so "7" gives key 7, and
                // two properties sharing a number make Add throw.
                result.Add(
                    byte.Parse (
                        prop.AttributeT.Name), 
                        prop.PropertyInfo.GetValue(data, null)
                    );
            }

            return result;
        }

        T IObjectMapper.Get<T>(Dictionary<byte, object> data)
        {
            T dto = new T();

            SetObjectFromDictionary(data, dto);

            return dto;
        }

        private static void SetObjectFromDictionary(Dictionary<byte, object> data, object dto)
        {
            foreach (var prop in dto.GetType().GetCachedProperties<DataMemberAttribute>())
            {
                object value;
                // Keys absent from the dictionary leave the property at whatever value the new
                // instance already had.
                if (data.TryGetValue(byte.Parse(prop.AttributeT.Name), out value))
                    prop.SetValue(dto, value);
            }
        }
    }
}

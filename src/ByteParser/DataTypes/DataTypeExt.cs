/*
 * Extension methods that look up a handler through Methods.GetDataType and use it to write or view
 * any value.
 */
using System;
using System.IO;

namespace Obravel.ByteParser.DataTypes
{
    public static class DataTypeExt
    {
        /// <summary>
        /// Writes the value with the handler of its runtime type.
        /// </summary>
        public static void ToBytes(this object value, BinaryWriter writer)
        {
            // The runtime type comes from value.GetType(), so a null value throws here; the
            // overload that takes a type passes null on to the handler.
            value.ToBytes(value.GetType(), writer);
        }

        public static void ToBytes(this object value, Type type, BinaryWriter writer)
        {
            Methods.GetDataType(type).WriteObject(writer, value);
        }

        public static string ToViewString(this object value, Type type)
        {
            return Methods.GetDataType(type).ViewObject(value);
        }
    }
}

using System.IO;

namespace Obravel.ByteParser.DataTypes
{
    /// <summary>
    /// A handler that reads, writes and prints values of one type, seen without that type.
    /// </summary>
    public abstract class BaseDataType
    {
        /// <summary>
        /// Bytes a value takes, or 0 where that depends on the value.
        /// </summary>
        public abstract byte Size { get; }
        public abstract object ReadObject(BinaryReader reader);
        public abstract void WriteObject(BinaryWriter writer, object value);
        public abstract string ViewObject(object value);
    }
}

/*
 * Most of the eight plain types get a PlainDataType from Methods, built with the matching
 * BinaryReader and BinaryWriter calls.
 */
using System;
using System.IO;

namespace Obravel.ByteParser.DataTypes
{
    /// <summary>
    /// Handler of a plain type that BinaryReader and BinaryWriter read and write themselves.
    /// </summary>
    public class PlainDataType<T> : BaseDataType<T>
    {
        private readonly byte size;
        private readonly Func<BinaryReader, T> read;
        private readonly Action<BinaryWriter, T> write;

        public PlainDataType(byte size, Func<BinaryReader, T> read, Action<BinaryWriter, T> write)
        {
            this.size = size;
            this.read = read;
            this.write = write;
        }

        public override byte Size { get { return size; } }
        /// <summary>
        /// default(T) is 0 or false for the value types, and null for string.
        /// </summary>
        protected override T DefaultObject { get { return default(T); } }

        protected override T Read(BinaryReader reader)
        {
            return read(reader);
        }

        public override void WriteData(BinaryWriter writer, T data)
        {
            write(writer, data);
        }

        public override T CustomParse(string value)
        {
            // Convert.ChangeType uses the current culture, so "36" becomes 36 for int, and a
            // decimal point follows the culture's format.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public override string ToViewString(T data)
        {
            // T is generic here, so the object overload of Convert.ToString is used, and a null
            // becomes an empty string.
            return Convert.ToString(data);
        }
    }
}

/*
 * Typed base of most handlers: a subclass implements the typed Read, WriteData and ToViewString,
 * and the object-based overrides cast and forward to them.
 */
using System.IO;

namespace Obravel.ByteParser.DataTypes
{
    public abstract class BaseDataType<T> : BaseDataType
    {
        /// <summary>
        /// What is written in place of a null value.
        /// </summary>
        protected abstract T DefaultObject { get; }
        protected abstract T Read(BinaryReader reader);
        public abstract void WriteData(BinaryWriter writer, T data);
        public abstract T CustomParse(string value);
        public abstract string ToViewString(T data);

        public override object ReadObject(BinaryReader reader)
        {
            return Read(reader);
        }

        public override void WriteObject(BinaryWriter writer, object value)
        {
            // A null value is replaced by DefaultObject before the cast, so WriteData never
            // receives a null through this path unless DefaultObject is null.
            WriteData(writer, value == null ? DefaultObject : (T)value);
        }

        public override string ViewObject(object value)
        {
            return ToViewString((T)value);
        }
    }
}

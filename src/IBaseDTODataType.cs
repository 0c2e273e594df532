/*
 * Serializes objects that implement IBaseDTO to and from a binary stream, using only their
 * DataMemberAttribute members sorted by Order. WriteData first writes a presence mask with one
 * flag per member, then the bytes of each member whose flag is set. Read gets the mask back
 * through ReadMask and fills only the flagged members through ByteParser.Methods.ToObject, leaving
 * the rest as new T() built them. The mask starts with a count of extra bytes, written as a run of
 * set bits that a clear stop bit ends, so a reader learns the mask's length from the bits
 * themselves. Writer and reader line up only because both sort the same cached member list the
 * same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Obravel.ByteParser;
using Obravel.ByteParser.DataTypes;
using Obravel.Extentions;

namespace Obravel.Serializer
{
    public class IBaseDTODataType<T> : BaseDataType<T> where T : Protocol.DataTransferObjects.IBaseDTO, new()
    {
        public override byte Size { get { return 0; } }
        protected override T DefaultObject { get { return new T(); } }
        protected override T Read(BinaryReader reader)
        {
            var type = typeof(T);
            var obj = new T();
            var properties = type.GetCachedProperties<DataMemberAttribute>();
            // WriteData writes a mask even for a DTO with no members, so it is always read.
            var bits = ReadMask(reader);
            if (properties != null && properties.Count > 0)
            {
                // This must sort the same way as WriteData, so that flag i refers to the same
                // member on both sides. Padding can give the mask more flags than there are
                // members, and this loop ignores those extra flags.
                properties = properties.OrderBy(x => x.AttributeT.Order).ToList();
                for (int i = 0; i < properties.Count; i++)
                {
                    // A member whose bit is clear is left as new T() built it.
                    if (i >= bits.Count || bits[i] == false)
                    {
                        if (properties[i].AttributeT.IsRequired == true)
                            throw new Exception(string.Format("Property {0} must have a value.", properties[i].PropertyInfo.Name));
                        continue;
                    }
                    var dataType = properties[i].PropertyInfo.PropertyType;
                    var objectValue = ByteParser.Methods.ToObject(dataType, reader);
                    properties[i].SetValue(obj, objectValue);
                }
            }
            return obj;
        }
        public override void WriteData(BinaryWriter writer, T data)
        {
            // A null DTO produces no bytes at all, not even a mask.
            if (data == null)
                return;
            var properties = typeof(T).GetCachedProperties<DataMemberAttribute>();
            if (properties == null || properties.Count <= 0)
            {
                WriteMask(writer, null);
                return;
            }
            // propertyHasValues keeps a flag for every member. propertiesWithValues keeps only the
            // members whose bytes follow the mask, in the same order.
            var propertyHasValues = new bool[properties.Count];
            var propertiesWithValues = new List<CachedProperty<DataMemberAttribute>>();

            properties = properties.OrderBy(x => x.AttributeT.Order).ToList();
            for (int i = 0; i < properties.Count; i++)
            {
                var attr = properties[i];
                var value = attr.GetValue(data);
                if (attr.PropertyInfo.PropertyType.IsValueType)
                {
                    // A non-required value-type member equal to its default, such as an int of 0
                    // or a bool false, is left out. For a Nullable<int> the default is null, so a
                    // null is skipped but a stored 0 is written.
                    if (attr.AttributeT.IsRequired == false)
                    {
                        var defaultValue = Activator.CreateInstance(attr.PropertyInfo.PropertyType);
                        if (value == null || value.Equals(defaultValue) == true)
                        {
                            propertyHasValues[i] = false;
                            continue;
                        }
                    }
                }
                else
                {
                    if (value == null)
                    {
                        // A null reference member is left out unless it is required, in which case
                        // serialization stops with an exception.
                        if (attr.AttributeT.IsRequired == true)
                            throw new Exception(string.Format("Property {0} is required and must have a value.", attr.PropertyInfo.Name));
                        propertyHasValues[i] = false;
                        continue;
                    }
                }
                propertyHasValues[i] = true;
                propertiesWithValues.Add(attr);
            }
            // The mask goes out before any member bytes so that Read knows which values follow.
            WriteMask(writer, propertyHasValues);


            foreach (var attr in propertiesWithValues)
            {
                var value = attr.GetValue(data);
                var dataType = attr.PropertyInfo.PropertyType;
                value.ToBytes(dataType, writer);
            }
        }
        public void WriteMask(BinaryWriter writer, bool[] propertyHasValues)
        {
            // One extra byte is added for every 7 members. With 6 members one byte is enough: a
            // stop bit and 6 flags. With 7 members it takes 2 bytes: one prefix bit, the stop bit,
            // 7 flags and 7 padding bits.
            var extraBytes = propertyHasValues == null ? 0 : propertyHasValues.Length / 7;
            var mask = new BitArray((extraBytes + 1) * 8);
            var index = 0;
            // BitArray.CopyTo puts bit 0 into the lowest bit of the first byte, so the run of set
            // bits starts at the low end of the first byte.
            for (int i = 0; i < extraBytes; i++)
                mask[index++] = true;
            mask[index++] = false;
            if (propertyHasValues != null)
            {
                for (int i = 0; i < propertyHasValues.Length; i++)
                    mask[index++] = propertyHasValues[i];
            }


            var data = new byte[extraBytes + 1];
            mask.CopyTo(data, 0);
            writer.Write(data);
        }
        public BitArray ReadMask(BinaryReader reader)
        {
            //read until first byte indications mask size, then read mask.
            byte extraBytes = 0;
            bool ok = true;
            BitArray mask = null;
            int index = 0;
            int bytesRead = 0;
            while (ok == true)
            {
                // Bytes are read one at a time so that a run longer than 8 set bits can go on into
                // the next byte. bytesRead counts the mask bytes already consumed.
                var bits = new BitArray(new byte[] { reader.ReadByte() });
                bytesRead++;
                for (int i = 0; i < bits.Count; i++)
                {
                    if (bits[i] == true)
                        extraBytes++;
                    else
                    {
                        ok = false;
                        // Sizes the mask to the flag bits left after prefix and stop bit, 7 for
                        // every byte. For 1 extra byte: 16 - 2, giving 14.
                        mask = new BitArray(7 * (extraBytes + 1));
                        i++;
                        for (; i < bits.Count; i++)
                            mask[index++] = bits[i];
                        break;
                    }
                }
            }
            if (extraBytes > 0)
            {
                // The mask is extraBytes + 1 bytes long in total, less those already read. For 1
                // extra byte, the first byte gave 6 flags and this read supplies the remaining 8
                // of 14.
                var extraBits = new BitArray(reader.ReadBytes(extraBytes + 1 - bytesRead));
                if (extraBits.Length != mask.Length - index)
                    throw new Exception(string.Format("Different length, bits.Length={0}, propertyHasValues={1}", extraBits.Length, mask.Length - index));
                var bitIndex = 0;
                for (; index < mask.Length; index++)
                {
                    mask[index] = extraBits[bitIndex];
                    bitIndex++;
                }
            }
            return mask;
        }

        public override T CustomParse(string value)
        {
            // Parsing a DTO from text is not offered, so every call throws.
            throw new NotSupportedException();
        }

        public override string ToViewString(T data)
        {
            if (data == null)
                return "{}";
            var properties = typeof(T).GetCachedProperties<DataMemberAttribute>();
            if (properties == null || properties.Count <= 0)
                return "{}";
            var sb = new StringBuilder("{\r\n");
            properties = properties.OrderBy(x => x.AttributeT.Order).ToList();
            // This skips nulls and non-required value-type members at their default, matching the
            // rules WriteData uses to leave out value-type members.
            for (int i = 0; i < properties.Count; i++)
            {
                var attr = properties[i];
                var value = attr.GetValue(data);
                if (value == null)
                    continue;
                var type = attr.PropertyInfo.PropertyType;
                if (type.IsValueType == true && attr.AttributeT.IsRequired == false)
                {
                    var defaultValue = Activator.CreateInstance(type);
                    if (value.Equals(defaultValue) == true)
                        continue;
                }
                // A nested view that spans several lines is indented one level further by adding
                // four spaces after each newline.
                sb.AppendFormat("    {0}: {1}", attr.PropertyInfo.Name, value.ToViewString(type).Replace("\n", "\n    "));
                sb.AppendLine();
            }
            sb.AppendLine("}");
            return sb.ToString();
        }
    }
}

/*
 * Keeps one handler per Type in a concurrent dictionary seeded with the eight plain types. Any
 * other type gets its handler on its first request: every loaded assembly is scanned for
 * BaseLibrary subclasses, and each one's static TryCreateType is called by reflection until one
 * accepts the type. GetOrAdd stores that handler, so later requests skip the scan. A type that no
 * library accepts throws NotSupportedException and is not stored, so each later request scans
 * again.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Obravel.ByteParser.DataTypes;

namespace Obravel.ByteParser
{
    /// <summary>
    /// The registry of type handlers. Types other than the plain ones get their handler from the
    /// libraries derived from BaseLibrary, and keep it.
    /// </summary>
    public static class Methods
    {
        /// <summary>
        /// Size 0 marks string as variable length, because BinaryWriter writes a length prefix
        /// before its characters.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, BaseDataType> dataTypes = new ConcurrentDictionary<Type, BaseDataType>
        {
            [typeof(bool)] = new PlainDataType<bool>(1, x => x.ReadBoolean(), (x, v) => x.Write(v)),
            [typeof(byte)] = new PlainDataType<byte>(1, x => x.ReadByte(), (x, v) => x.Write(v)),
            [typeof(short)] = new PlainDataType<short>(2, x => x.ReadInt16(), (x, v) => x.Write(v)),
            [typeof(int)] = new PlainDataType<int>(4, x => x.ReadInt32(), (x, v) => x.Write(v)),
            [typeof(long)] = new PlainDataType<long>(8, x => x.ReadInt64(), (x, v) => x.Write(v)),
            [typeof(float)] = new PlainDataType<float>(4, x => x.ReadSingle(), (x, v) => x.Write(v)),
            [typeof(double)] = new PlainDataType<double>(8, x => x.ReadDouble(), (x, v) => x.Write(v)),
            [typeof(string)] = new PlainDataType<string>(0, x => x.ReadString(), (x, v) => x.Write(v)),
        };

        public static object ToObject(Type type, BinaryReader reader)
        {
            return GetDataType(type).ReadObject(reader);
        }

        public static BaseDataType GetDataType(Type type)
        {
            // GetOrAdd may run CreateDataType more than once when threads race on the same type,
            // but only one result is kept and returned to all of them.
            return dataTypes.GetOrAdd(type, CreateDataType);
        }

        private static BaseDataType CreateDataType(Type type)
        {
            var libraries = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes())
                .Where(x => x.IsSubclassOf(typeof(BaseLibrary)));
            foreach (var library in libraries)
            {
                // Invoke copies the out parameter back into this array, so arguments[1] holds the
                // handler once the call returns.
                var arguments = new object[] { type, null };
                // Libraries are tried in assembly and type enumeration order, and the first that
                // returns true wins.
                if ((bool)library.GetMethod("TryCreateType").Invoke(null, arguments) == true)
                    return (BaseDataType)arguments[1];
            }
            throw new NotSupportedException(string.Format("No data type handles {0}.", type.FullName));
        }
    }
}

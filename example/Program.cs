/*
 * Runs a PersonDTO through two round trips: binary writing and reading over a MemoryStream, then
 * conversion to a byte-code dictionary and back, printing the bytes and a readable view at each
 * step. Height is never set, so it stays 0 in both round trips.
 */
using System;
using System.IO;
using Obravel.ByteParser;
using Obravel.ByteParser.DataTypes;
using Obravel.Protocol.Mapper;
using Obravel.Serializer.Methods;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var person = new PersonDTO { Name = "Ada", Age = 36, Address = new AddressDTO { City = "London", Number = 12 } };

            var stream = new MemoryStream();
            ObjectMapper.Write(new BinaryWriter(stream), person);
            var bytes = stream.ToArray();
            // BitConverter.ToString prints each byte as two hex digits, joined by dashes.
            Console.WriteLine("Bytes: {0}", BitConverter.ToString(bytes));

            // The new stream wraps the copied bytes and starts at position 0, so reading begins at
            // the first byte that was written.
            var read = (PersonDTO)Methods.ToObject(typeof(PersonDTO), new BinaryReader(new MemoryStream(bytes)));
            Console.WriteLine("Read back: {0}", read.ToViewString(typeof(PersonDTO)));

            IObjectMapper mapper = new ObjectMapper();
            var dictionary = mapper.ToDictionary(read);
            Console.WriteLine("Dictionary codes: {0}", string.Join(", ", dictionary.Keys));
            var mapped = mapper.Get<PersonDTO>(dictionary);
            Console.WriteLine("Mapped back: {0}", mapped.ToViewString(typeof(PersonDTO)));
        }
    }
}

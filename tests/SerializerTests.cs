/*
 * xUnit tests that write through ObjectMapper.Write and read through Methods.ToObject over
 * in-memory streams. They check the exact bytes, the round-tripped values, the indented view, the
 * byte-code dictionary mapping, which types the DTO library accepts, the mask encoding, and the
 * failure cases. The nested DTOs are the fixtures, Ann builds the shared sample, and Write and
 * Read hide the stream plumbing so each test works on byte arrays. Each test builds its own
 * objects and streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Obravel.ByteParser;
using Obravel.ByteParser.DataTypes;
using Obravel.Protocol.DataTransferObjects;
using Obravel.Protocol.Mapper;
using Obravel.Serializer;
using Obravel.Serializer.Methods;
using Xunit;

namespace Tests
{
    public class SerializerTests
    {
        /// <summary>
        /// Smaller versions of the example DTOs: the address has only City, and the person has no
        /// Height.
        /// </summary>
        public class AddressDTO : IBaseDTO
        {
            [DataMember(Order = 0, Name = "1")]
            public string City { get; set; }
        }

        public class PersonDTO : IBaseDTO
        {
            [DataMember(Order = 0, Name = "1", IsRequired = true)]
            public string Name { get; set; }
            [DataMember(Order = 1, Name = "2")]
            public int Age { get; set; }
            [DataMember(Order = 2, Name = "3")]
            public AddressDTO Address { get; set; }
        }

        // Eight members need a second mask byte; Order starts at 1 on purpose.
        public class AllTypesDTO : IBaseDTO
        {
            [DataMember(Order = 1)]
            public bool Flag { get; set; }
            [DataMember(Order = 2)]
            public byte Small { get; set; }
            [DataMember(Order = 3)]
            public short Short { get; set; }
            [DataMember(Order = 4)]
            public int Int { get; set; }
            [DataMember(Order = 5)]
            public long Long { get; set; }
            [DataMember(Order = 6)]
            public float Single { get; set; }
            [DataMember(Order = 7)]
            public double Double { get; set; }
            [DataMember(Order = 8)]
            public string Text { get; set; }
        }

        /// <summary>
        /// Has no DataMember properties, so nothing but its framing is written.
        /// </summary>
        public class EmptyDTO : IBaseDTO
        {
        }

        public class PriceDTO : IBaseDTO
        {
            [DataMember(Order = 0)]
            public decimal Price { get; set; }
        }

        private static PersonDTO Ann()
        {
            return new PersonDTO { Name = "Ann", Age = 30, Address = new AddressDTO { City = "Oslo" } };
        }

        private static byte[] Write(object value)
        {
            // ToArray returns every byte written no matter where the stream position ends.
            var stream = new MemoryStream();
            ObjectMapper.Write(new BinaryWriter(stream), value);
            return stream.ToArray();
        }

        private static T Read<T>(byte[] bytes)
        {
            return (T)Methods.ToObject(typeof(T), new BinaryReader(new MemoryStream(bytes)));
        }

        [Fact]
        public void WriteGivesMaskThenOnlyPresentValues()
        {
            // The expected bytes are a mask byte 0x02 with only Name's bit set, then Name as
            // BinaryWriter writes a string: the length prefix 3 and the three characters. Age 0
            // and the null Address add nothing.
            Assert.Equal(new byte[] { 0x02, 3, (byte)'A', (byte)'n', (byte)'n' }, Write(new PersonDTO { Name = "Ann" }));
        }

        [Fact]
        public void ReadGivesBackNestedDTO()
        {
            var person = Read<PersonDTO>(Write(Ann()));

            Assert.Equal("Ann", person.Name);
            Assert.Equal(30, person.Age);
            Assert.Equal("Oslo", person.Address.City);

            // Reading an empty DTO must consume exactly the bytes written for it, leaving Position
            // equal to Length.
            var stream = new MemoryStream(Write(new EmptyDTO()));
            Methods.ToObject(typeof(EmptyDTO), new BinaryReader(stream));
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void ViewIndentsNestedDTOAndSkipsDefaults()
        {
            var person = Ann();
            // Age is set to its default 0 so the view can be checked for skipping it; each nesting
            // level adds four spaces.
            person.Age = 0;

            var view = person.ToViewString(typeof(PersonDTO));

            Assert.Contains("    Name: Ann", view);
            Assert.Contains("    Address: {", view);
            Assert.Contains("        City: Oslo", view);
            Assert.DoesNotContain("Age", view);
        }

        [Fact]
        public void ToDictionaryKeysByNameCode()
        {
            IObjectMapper mapper = new ObjectMapper();
            var person = Ann();

            // Keys are the numeric Name codes 1 to 3. AddressDTO does not override Equals, so the
            // value must be the same instance. A null object gives an empty dictionary.
            Assert.Equal(new Dictionary<byte, object> { { 1, "Ann" }, { 2, 30 }, { 3, person.Address } }, mapper.ToDictionary(person));
            Assert.Empty(mapper.ToDictionary<PersonDTO>(null));
        }

        [Fact]
        public void GetFillsMembersFromCodes()
        {
            IObjectMapper mapper = new ObjectMapper();

            // Code 3 is absent, so Address keeps the null from construction.
            var person = mapper.Get<PersonDTO>(new Dictionary<byte, object> { { 1, "Ann" }, { 2, 30 } });

            Assert.Equal("Ann", person.Name);
            Assert.Equal(30, person.Age);
            Assert.Null(person.Address);
        }

        [Fact]
        public void SerializeLibraryHandlesDTOsOnly()
        {
            BaseDataType dataType;

            // A class implementing IBaseDTO is accepted, a plain string is refused with a null
            // handler, and the interface itself is refused.
            Assert.True(SerializeLibrary.TryCreateType(typeof(PersonDTO), out dataType));
            Assert.IsType<IBaseDTODataType<PersonDTO>>(dataType);
            Assert.False(SerializeLibrary.TryCreateType(typeof(string), out dataType));
            Assert.Null(dataType);
            Assert.False(SerializeLibrary.TryCreateType(typeof(IBaseDTO), out dataType));
        }

        [Fact]
        public void DTOWithTwoMaskBytesRoundTrips()
        {
            // Short stays 0, so one of the eight members is absent. Long holds 1L << 40 =
            // 1099511627776, which needs more than 32 bits.
            var all = new AllTypesDTO { Flag = true, Small = 7, Int = -5, Long = 1L << 40, Single = 1.5f, Double = -2.25, Text = "x" };

            var bytes = Write(all);
            var read = Read<AllTypesDTO>(bytes);

            // With eight members, the low bit of the first mask byte is expected to be set.
            Assert.Equal(1, bytes[0] & 1);
            // Assert.Equivalent compares the public properties of the two objects one by one.
            Assert.Equivalent(all, read);
        }

        [Fact]
        public void MaskOfAnyLengthRoundTrips()
        {
            var handler = new IBaseDTODataType<PersonDTO>();
            // Counts 0 to 70 cover many mask lengths. With every third flag set, count 10 marks
            // indices 0, 3, 6 and 9.
            for (int count = 0; count <= 70; count++)
            {
                var flags = new bool[count];
                for (int i = 0; i < count; i += 3)
                    flags[i] = true;
                var stream = new MemoryStream();
                handler.WriteMask(new BinaryWriter(stream), flags);
                // Rewinding is needed, or ReadMask would start at the end of what was written.
                stream.Position = 0;

                var mask = handler.ReadMask(new BinaryReader(stream));

                Assert.Equal(stream.Length, stream.Position);
                for (int i = 0; i < count; i++)
                    Assert.Equal(flags[i], mask[i]);
            }
            // An empty stream must throw, so the count 0 case passes only if WriteMask writes at
            // least one byte.
            Assert.Throws<EndOfStreamException>(() => handler.ReadMask(new BinaryReader(new MemoryStream())));
        }

        [Fact]
        public void RequiredMemberWithoutValueThrows()
        {
            // Assert.Throws requires the exact type Exception, not a subclass. Here the required
            // Name is null.
            Assert.Throws<Exception>(() => Write(new PersonDTO()));
            // A lone 0x00 mask byte marks no member present, so the required Name is missing on
            // read.
            Assert.Throws<Exception>(() => Read<PersonDTO>(new byte[] { 0x00 }));
        }

        [Fact]
        public void MemberTypeWithoutHandlerThrowsNotSupported()
        {
            // decimal has no entry in the plain table. The test expects no library to accept it,
            // so the NotSupportedException from CreateDataType comes out of Write.
            Assert.Throws<NotSupportedException>(() => Write(new PriceDTO { Price = 1 }));
        }
    }
}

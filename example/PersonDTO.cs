/*
 * Person DTO whose four DataMember properties give a position by Order and a numeric Name as code;
 * only Name is marked IsRequired.
 */
using System.Runtime.Serialization;
using Obravel.Protocol.DataTransferObjects;

namespace Example
{
    public class PersonDTO : IBaseDTO
    {
        [DataMember(Order = 0, Name = "1", IsRequired = true)]
        public string Name { get; set; }
        [DataMember(Order = 1, Name = "2")]
        public int Age { get; set; }
        [DataMember(Order = 2, Name = "3")]
        public double Height { get; set; }
        [DataMember(Order = 3, Name = "4")]
        public AddressDTO Address { get; set; }
    }
}

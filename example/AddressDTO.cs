/*
 * Address DTO nested in PersonDTO, with City and Number at Order 0 and 1 and codes "1" and "2".
 */
using System.Runtime.Serialization;
using Obravel.Protocol.DataTransferObjects;

namespace Example
{
    public class AddressDTO : IBaseDTO
    {
        [DataMember(Order = 0, Name = "1")]
        public string City { get; set; }
        [DataMember(Order = 1, Name = "2")]
        public int Number { get; set; }
    }
}

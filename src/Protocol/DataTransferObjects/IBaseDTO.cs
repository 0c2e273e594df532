namespace Obravel.Protocol.DataTransferObjects
{
    /// <summary>
    /// Marks a data transfer object: its public properties with a DataMember attribute are what
    /// gets serialized and mapped.
    /// </summary>
    public interface IBaseDTO
    {
    }
}

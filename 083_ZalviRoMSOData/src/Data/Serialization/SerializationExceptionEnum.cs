/*
 * Serialization error codes; Zero is 0, later members count upward.
 */
namespace ZalviRo.MS.OData.Data.Serialization
{
    public enum SerializationExceptionEnum {
        Zero = 0,
        Generic,
        SingleValueExpected
    };
}

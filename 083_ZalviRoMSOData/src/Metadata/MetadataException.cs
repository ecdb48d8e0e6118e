/*
 * Metadata error that carries a MetadataExceptionEnum category; the four constructors differ only
 * in whether an inner exception is passed and whether the category defaults to Generic.
 */
using ZalviRo.Core;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.Metadata
{
    public class MetadataException : Exception<MetadataExceptionEnum>
    {
        public MetadataException(string msg, MetadataExceptionEnum type)
                : base(msg, null, type) { }
        public MetadataException(string msg)
                : base(msg, null, MetadataExceptionEnum.Generic) { }
        public MetadataException(string msg, System.Exception innerException, MetadataExceptionEnum type)
                : base(msg, innerException, type) { }
        public MetadataException(string msg, System.Exception innerException)
                : base(msg, innerException, MetadataExceptionEnum.Generic) { }
    }
}

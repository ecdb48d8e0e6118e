/*
 * Defines the exception raised for metadata problems, carrying a MetadataExceptionEnum category.
 */
using System;

namespace ZalviRo.MS.OData.Metadata
{
    public class MetadataException : Core.Exception<MetadataExceptionEnum>
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MetadataException(string msg, MetadataExceptionEnum type) : base(msg, null, type) { }
        /// <summary>
        /// Overloads without a category use MetadataExceptionEnum.Generic, and those without an
        /// inner exception pass null to the base.
        /// </summary>
        public MetadataException(string msg) : base(msg, null, MetadataExceptionEnum.Generic) { }

        public MetadataException(string msg, Exception innerException, MetadataExceptionEnum type) : base(msg, innerException, type) { }
        public MetadataException(string msg, Exception innerException) : base(msg, innerException, MetadataExceptionEnum.Generic) { }
        #endregion
    }
}

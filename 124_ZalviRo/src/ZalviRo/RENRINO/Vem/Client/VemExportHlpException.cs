/*
 * An exception carrying a category from the enum below; constructors without a category use
 * Generic, and all pass the message and optional inner exception to the base.
 */
using ZalviRo.Core;
using System;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemExportHlpException : Core.Exception<VemExportHlpExceptionEnum>
    {
        public VemExportHlpException(string msg, VemExportHlpExceptionEnum type) : base(msg, null, type) {}
        public VemExportHlpException(string msg) : base(msg, null, VemExportHlpExceptionEnum.Generic) {}
        public VemExportHlpException(string msg, System.Exception innerException, VemExportHlpExceptionEnum type) : base(msg, innerException, type) {}
        public VemExportHlpException(string msg, System.Exception innerException) : base(msg, innerException, VemExportHlpExceptionEnum.Generic) {}
    }

    /// <summary>
    /// Zero is the first member, so it is the enum's default value.
    /// </summary>
    public enum VemExportHlpExceptionEnum
    {
        Zero,
        Generic,
        PrepareNewExportError
    }
}

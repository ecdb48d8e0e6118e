/*
 * Defines the exception kinds for the export helper and an exception type that carries one of them
 * through the generic base. Constructors without a kind use Generic, and those without an inner
 * exception pass null, so none of them chooses Zero on its own.
 */
using System;
using ZalviRo.Core;

namespace ZalviRo.RENRINO.Vem.Client
{
    public enum VemExportHlpExceptionEnum
    {
        Zero = 0,
        Generic = 1,
        PrepareNewExportError = 2
    }

    public class VemExportHlpException : Exception<VemExportHlpExceptionEnum>
    {
        public VemExportHlpException(string msg, VemExportHlpExceptionEnum type)
            : base(msg, null, type)
        { }
        public VemExportHlpException(string msg)
            : base(msg, null, VemExportHlpExceptionEnum.Generic)
        { }

        public VemExportHlpException(string msg, System.Exception innerException, VemExportHlpExceptionEnum type)
            : base(msg, innerException, type)
        { }

        public VemExportHlpException(string msg, System.Exception innerException)
            : base(msg, innerException, VemExportHlpExceptionEnum.Generic)
        { }
    }


}

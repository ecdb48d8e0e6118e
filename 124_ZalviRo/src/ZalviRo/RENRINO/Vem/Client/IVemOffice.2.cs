/*
 * Adds disposal and an export manager getter keyed by subscriber ID to IVEMOffice.
 */
using System;

using D7VEMLib;

namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IVemOffice : IVEMOffice, IDisposable
    {
        IVemExportManager GetExportManager(string subscriberId);
    }

}

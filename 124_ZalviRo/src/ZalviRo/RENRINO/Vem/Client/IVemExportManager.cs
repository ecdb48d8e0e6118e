/*
 * Adds disposal to the COM export manager; item lookup returns disposable wrappers.
 */
using D7VEMLib;
using System;

namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IVemExportManager : IVEMExportManager, IDisposable
    {
        new IVemExportItem GetExportItem(int id);
    }
}

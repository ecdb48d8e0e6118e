/*
 * Adds disposal to the COM office and returns disposable managers per subscriber id.
 */
using D7VEMLib;
using System;

namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IVemOffice : IVEMOffice, IDisposable
    {
        IVemExportManager GetExportManager(string subscriberId);                
    }
}

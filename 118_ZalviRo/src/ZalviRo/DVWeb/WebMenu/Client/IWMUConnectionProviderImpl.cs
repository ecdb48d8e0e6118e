/*
 * Keeps one WMUConnection for a file path and builds a new one whenever the file's last write time
 * changes. GetWMUConnection asks needToLoad, which returns true on first use or when the stored
 * time differs from the current one. After each load it records the write time. Dispose releases
 * the cached connection if that connection is disposable, and clears the reference.
 */
using System;
using System.IO;
using VelreRixexLib;
using D7WMUX1Lib;

namespace ZalviRo.DVWeb.WebMenu.Client
{
    public class IWMUConnectionProviderImpl : IWMUConnectionProvider, IDisposable
    {
        private string filePath;
        private IWMUConnection cnx = null;
        private DateTime? lastDateTime = null;

        public IWMUConnectionProviderImpl(string filePath)
        {
            this.filePath = filePath;
        }

        public IWMUConnection GetWMUConnection()
        {
            DateTime? currentDateTime = null;
            if (needToLoad(ref currentDateTime))
            {
                cnx = new WMUConnection(filePath);
                // On first use needToLoad returns before reading the time, so currentDateTime is
                // still null and the time is read here instead.
                lastDateTime = currentDateTime ?? File.GetLastWriteTime(filePath);
            }
            return cnx;
        }

        private bool needToLoad(ref DateTime? currentDateTime)
        {
            if  (cnx == null || !lastDateTime.HasValue)
                return true;

            currentDateTime = File.GetLastWriteTime(filePath);
            if (currentDateTime != lastDateTime)
                return true;

            return false;
        }
        
        public void Dispose()
        {
            if (cnx != null)
            {
                if (cnx is IDisposable)
                {
                    (cnx as IDisposable).Dispose();
                }
                cnx = null;
            }
        }
    }
}

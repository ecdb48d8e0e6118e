using System;
using System.Collections.Generic;
using System.Linq;
using d7vnrtEXLib;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Project
{
    /// <summary>
    /// Wraps a single engine project instance. Dispose closes and releases it.
    /// </summary>
    public class WFVProject : IDisposable
    {
        private IZalviRoProject _projectInst;

        public WFVProject()
        {
        }

        private void CreateProjectInst()
        {
            ICnDvnrt inst = null;
            try
            {
                // Creates the engine coclass (CLSID B839B03F-EADB-4911-B9F9-588C1BB5E387), takes a
                // project from it, and then releases the factory. The project reference stays alive
                // on its own. (Mono has no GetTypeFromCLSID; `new` reaches the same coclass.)
                inst = new CnDvnrtEXO();
                _projectInst = inst.GetProject();
            }
            finally
            {
                // Only a COM object has a reference to release; the engine stand-in is managed.
                if (inst != null && Marshal.IsComObject(inst))
                    Marshal.ReleaseComObject(inst);
            }
        }
        /// <summary>
        /// Open a WFV project from file path.
        /// </summary>
        public void Open(string path)
        {
            // Closes any project already open so its COM reference is released before it is
            // replaced.
            if (_projectInst != null)
                this.Close();
            this.CreateProjectInst();
            // The path travels as a string VARIANT to Open2.
            _projectInst.Open2(path);
        }

        /// <summary>
        /// Open a WFV project from bytes.
        /// </summary>
        private void Open(byte[] data)
        {
            if (_projectInst != null)
                this.Close();
            this.CreateProjectInst();
            // The bytes travel as an array VARIANT to the same Open2 as a path.
            _projectInst.Open2(data);
        }

        /// <summary>
        /// Close the open project instance.
        /// </summary>
        public void Close()
        {
            if (_projectInst != null)
            {
                // Closes inside the engine before the runtime wrapper is released, because the
                // object cannot be called after release.
                _projectInst.Close();
                if (Marshal.IsComObject(_projectInst))
                    Marshal.ReleaseComObject(_projectInst);
                _projectInst = null;
            }
        }

        /// <summary>
        /// Save the project to the opened file path.
        /// </summary>
        public void Save()
        {
            // Passes null to SaveAs so the engine chooses the target.
            this.SaveAs(null);
        }
        /// <summary>
        /// Save the project to the specified file path.
        /// </summary>
        public void SaveAs(string path)
        {
            // Does nothing when no project is open.
            if (_projectInst != null)
            {
                _projectInst.SaveAs(path);
            }
        }


        /// <summary>
        /// Returns null when no project is open. The caller owns the result and must dispose it.
        /// </summary>
        public WFVMetaData GetMetaData()
        {
            if (_projectInst != null)
            {
                return new WFVMetaData(_projectInst.GetMetaData());
            }
            return null;
        }

        /// <summary>
        /// Check if the WFV project from the bytes is valid.
        /// </summary>
        public static bool IsValid(byte[] data)
        {
            // Any exception thrown while opening counts as invalid data. The project is closed
            // again at once.
            try
            {
                using (WFVProject wfv = new WFVProject())
                {
                    wfv.Open(data);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Return the list of queries in a wfv file.
        /// </summary>
        public static List<string> GetQueriesNames(string wfvFilePath)
        {
            List<string> names = new List<string>();
            using (WFVProject wfv = new WFVProject())
            {
                wfv.Open(wfvFilePath);
                // The collection is iterated while the project is open. The names are copied out
                // before the using block closes it.
                foreach (IZalviRoPrjItemQueryBase item in wfv._projectInst.Queries)
                    names.Add(item.Name);
            }
            return names;
        }

        /// <summary>
        /// Return the list of reports in a wfv file.
        /// </summary>
        public static List<string> GetReportsName(string wfvFilePath)
        {
            List<string> names = new List<string>();
            using (WFVProject wfv = new WFVProject())
            {
                wfv.Open(wfvFilePath);
                foreach (IZalviRoPrjItemReport item in wfv._projectInst.Reports)
                    names.Add(item.Name);
            }
            return names;
        }

        /// <summary>
        /// Return the list of cubes in a wfv file.
        /// </summary>
        public static List<string> GetCubesNames(string wfvFilePath)
        {
            List<string> names = new List<string>();
            using (WFVProject wfv = new WFVProject())
            {
                wfv.Open(wfvFilePath);
                foreach (d7vnrtEXLib.IZalviRoPrjItemCubeBase item in wfv._projectInst.Cubes)
                    names.Add(item.Name);
            }
            return names;
        }

        /// <summary>
        /// Return the list of pivots in a wfv file.
        /// </summary>
        public static List<string> GetPivotsNames(string wfvFilePath)
        {
            List<string> names = new List<string>();
            using (WFVProject wfv = new WFVProject())
            {
                wfv.Open(wfvFilePath);
                foreach (d7vnrtEXLib.IZalviRoPrjItemPivot item in wfv._projectInst.Pivots)
                    names.Add(item.Name);
            }
            return names;
        }

        /// <summary>
        /// Only closes the project. No finalizer exists, so a project that is never disposed is not
        /// released here.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}

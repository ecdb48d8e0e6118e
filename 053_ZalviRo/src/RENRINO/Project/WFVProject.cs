/*
 * Drives a late-bound COM project object created from the Vision.Project ProgID, calling its
 * methods by name through reflection. Open builds a fresh COM pair, the vision object and the
 * project it hands out, and loads a file into it. Save, SaveAs and GetMetaData act on that project
 * and do nothing or return null when none is open. Close and Dispose release both references,
 * after which Open may be called again.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;

namespace ZalviRo.RENRINO.Project {
    public class WFVProject: IDisposable {
        private System.Type _visionType = null;
        /// <summary>
        /// Both COM references are null until Open and again after Close.
        /// </summary>
        private object _visionInst = null;

        private Type _projectType = null;
        private object _projectInst = null;

        public WFVProject() {
        }

        private void CreateProjectInst() {
            // If the ProgID is not registered this yields null and CreateInstance throws, so Open
            // fails.
            _visionType = System.Type.GetTypeFromProgID("Vision.Project");
            _visionInst = Activator.CreateInstance(_visionType);

            _projectInst = _visionType.InvokeMember("GetProject",
                                System.Reflection.BindingFlags.InvokeMethod,
                                null,
                                _visionInst,
                                null);
            _projectType = _projectInst.GetType();
        }

        public void Open(string path) {
            // Reopening releases the previous COM pair first so it is not leaked.
            if (_projectInst != null) {
                Close();
            }
            CreateProjectInst();
            _projectType.InvokeMember("Open2",
                                System.Reflection.BindingFlags.InvokeMethod,
                                null,
                                _projectInst,
                                new object[]{path});
        }

        /// <summary>
        /// Only IsValid uses this byte-array overload; the same Open2 method receives the array
        /// instead of a path.
        /// </summary>
        private void Open(byte[] data) {
            if (_projectInst != null) {
                Close();
            }
            CreateProjectInst();
            _projectType.InvokeMember("Open2",
                                System.Reflection.BindingFlags.InvokeMethod,
                                null,
                                _projectInst,
                                new object[]{data});
        }

        public void Close() {
            if (_projectInst != null) {
                // The project is closed before its reference is released, and the vision object
                // goes last; calling Close when nothing is open does nothing.
                _projectType.InvokeMember("Close",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null,
                                    _projectInst,
                                    null);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_projectInst);
                _projectInst = null;
            }
            if (_visionInst != null) {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_visionInst);
                _visionInst = null;
            }
        }

        public void Save() {
            SaveAs(null);
        }

        public void SaveAs(string path) {
            // With no open project this silently does nothing; Save sends null as the path.
            if (_projectInst != null) {
                _projectType.InvokeMember("SaveAs",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null,
                                    _projectInst,
                                    new object[]{path});
            }
        }

        public WFVMetaData GetMetaData() {
            // Returns null when nothing is open; the caller owns the returned wrapper and should
            // dispose it to release the metadata COM object.
            if (_projectInst != null) {
                object data = _projectType.InvokeMember("GetMetaData",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null,
                                    _projectInst,
                                    new object[]{});
                return new WFVMetaData(data);
            }
            return null;
        }

        public static Boolean IsValid(byte[] data) {
            // Any exception, including a missing COM registration, counts as invalid; using closes
            // the temporary project either way.
            try {
                using (WFVProject project = new WFVProject()) {
                    project.Open(data);
                }
                return true;
            }
            catch {
                return false;
            }
        }

        public void Dispose() {
            // Close
            Close();
        }
    }
}

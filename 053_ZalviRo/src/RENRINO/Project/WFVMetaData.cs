/*
 * Wraps a late-bound metadata object and forwards string Get and Set calls to its methods of the
 * same names through reflection. WFVProject.GetMetaData builds one from its open project, and
 * Dispose releases the wrapped object as a COM reference.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Project {
    public class WFVMetaData: IDisposable {
        private Type _metadataType = null;
        private object _metadataInst = null;

        internal WFVMetaData(object inst) {
            _metadataInst = inst;
            // inst must not be null, or GetType throws here.
            _metadataType = inst.GetType();
        }

        public string Get(string name) {
            // A non-string return value makes this cast throw.
            return (string)_metadataType.InvokeMember(
                        "Get",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        _metadataInst,
                        new object[]{name});
        }

        public void Set(string name, string value) {
            _metadataType.InvokeMember(
                        "Set",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        _metadataInst,
                        new object[]{name, value});
        }

        public void Dispose() {
            // Release
            if (_metadataInst != null) {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_metadataInst);
            }
        }
    }
}

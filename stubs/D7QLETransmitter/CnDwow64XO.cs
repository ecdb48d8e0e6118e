// Stand-in for the native WOW64 bridging COM object ZalroRel.CnDwow64XO (CLSID
// DB758A94-E7B5-4C43-A0D2-D91D14AE5203) that creates the event transmitter for 32-bit callers:
// the only object asked of it, "d7QLETransmitter.QLETransmitter.1", is the transmitter stand-in.
using System;
using System.Runtime.InteropServices;

namespace ZalroRel
{
    [Guid("DB758A94-E7B5-4C43-A0D2-D91D14AE5203")]
    public class CnDwow64XO : ICnDwow64
    {
        public object CreateInstance(string guid, int dwClsContext)
        {
            if (guid == "d7QLETransmitter.QLETransmitter.1")
                return new D7QLETRANSMITTERLib.QLETransmitter();
            throw new COMException("Class not registered: " + guid, unchecked((int)0x80040154));
        }
    }
}

/*
 * Declares an embedded COM interface that carries a client process ID, a client thread ID and an
 * extra VARIANT value. Each property's getter and setter share one DispId, as COM property get and
 * put pairs do.
 */
using System;
using System.Runtime.InteropServices;

namespace D7VEMLib
{
    [Guid("947C05F6-88A8-4741-BFA1-732A8FF582B1")]
    [ComImport]
    [TypeIdentifier]
    public interface IVEMGetDatabaseConnectionImpersonationInfos
    {
        int ClientProcessID
        {
            [DispId(1)]

            get;

            [param: In]
            [DispId(1)]

            set;
        }

        int ClientThreadID
        {
            [DispId(2)]

            get;

            [param: In]
            [DispId(2)]

            set;
        }

        object extra
        {

            [DispId(3)]
            [return: MarshalAs(UnmanagedType.Struct)]

            get;

            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]

            [DispId(3)]

            set;
        }
    }
}

/*
 * Reports module-load failures and runs cleanup when the current AppDomain unloads or the process
 * exits. ModuleLoadExceptionHandlerException keeps a second, nested exception beside the primary
 * inner one, serializes it, and prints both in ToString. ModuleUninitializer is a singleton stack
 * of EventHandler delegates: AddHandler pushes them, and SingletonDomainUnload runs them newest
 * first when either event fires, with both methods holding one shared static lock. The region at
 * the end declares value types that reserve fixed byte sizes for native data and expose no
 * members.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

namespace ModuleLoading
{
    /// <summary>
    /// Base failure type whose three constructors only forward to Exception; the protected one is
    /// the deserialization path, where Exception restores the message and inner exception from
    /// info.
    /// </summary>
    [Serializable]
    class ModuleLoadException : Exception
    {
        /// <summary>
        /// Fixed message text ending in a newline, for a failure that happened after the primary
        /// one.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
        public ModuleLoadException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
        public ModuleLoadException(string message)
            : base(message)
        {

        }
    }
    /// <summary>
    /// Pairs two failures: InnerException holds the primary one and NestedException holds a later
    /// one, and both survive serialization and appear in ToString.
    /// </summary>
    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Four slots: {0} is the runtime type, {1} the message, {2} the primary (inner) exception
        /// text and {3} the nested exception text, each wrapped in Start/End marker lines.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";


        /// <summary>
        /// Null means no nested failure was recorded.
        /// </summary>
        private Exception nestedException;

        /// <summary>
        /// Reads the entry GetObjectData wrote; the name and the declared type Exception must match
        /// what it added, or GetValue throws a SerializationException.
        /// </summary>
        protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            String umentString = "NestedException";
            Type type = typeof(Exception);
            NestedException = (Exception)info.GetValue(umentString, type);
            // Only keeps this instance reachable until this point; it has no effect on the
            // restored state.
            GC.KeepAlive(this);
        }
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        /// <summary>
        /// Settable after construction, so a nested failure can be attached to an existing
        /// instance.
        /// </summary>
        public Exception NestedException
        {
            get
            {
                return nestedException;
            }
            set
            {
                nestedException = value;
            }
        }

        /// <summary>
        /// Every null part becomes an empty string, so both marker blocks always print. With
        /// message "load failed", a null inner exception and a nested exception set, the primary
        /// block is empty but its Start/End lines still appear.
        /// </summary>
        public override string ToString()
        {
            string s1;
            if (InnerException != null)
            {
                s1 = InnerException.ToString();
            }
            else
            {
                s1 = string.Empty;
            }
            string text = s1;
            if (NestedException != null)
            {
                s1 = NestedException.ToString();
            }
            else
            {
                s1 = string.Empty;
            }
            string nested = s1;
            object[] objArray = new object[4];
            // GetType is not virtual, so this still yields the runtime type, and a derived class
            // prints its own name.
            Type type = base.GetType();
            objArray[0] = type;
            if (Message != null)
            {
                s1 = Message;
            }
            else
            {
                s1 = string.Empty;
            }
            objArray[1] = s1;
            if (text != null)
            {
                s1 = text;
            }
            else
            {
                s1 = string.Empty;
            }
            objArray[2] = s1;
            if (nested != null)
            {
                s1 = nested;
            }
            else
            {
                s1 = string.Empty;
            }
            objArray[3] = s1;
            // The Type argument formats as its full name, so output begins
            // "\nModuleLoading.ModuleLoadExceptionHandlerException: load failed\n--- Start of
            // primary exception ---".
            string text1 = string.Format(formatString, objArray);
            GC.KeepAlive(this);
            return text1;
        }

        /// <summary>
        /// The base class stores the message and inner exception first, then NestedException goes
        /// in under the name the serialization constructor reads; a null nested exception is stored
        /// as null.
        /// </summary>
        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            String umentString = "NestedException";
            Exception exception1 = NestedException;
            Type type = typeof(Exception);
            info.AddValue(umentString, exception1, type);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Derives from the non-generic Stack, so entries are stored as object, and enumeration runs
    /// from the most recently pushed entry down.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {

        /// <summary>
        /// The only instance, since the constructor is private; the static constructor creates it,
        /// and that subscribes it to the unload events.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;
        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload, so a push from another thread waits
        /// while the stored handlers are being run.
        /// </summary>
        private static object @lock = new object();
        /// <summary>
        /// The Enter overload with a ref bool sets the flag only once the lock is held, so finally
        /// releases the lock only when it was really taken, even if Enter is interrupted.
        /// PrepareDelegate prepares the handler ahead of time so it can run inside a constrained
        /// region during unload.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool onlyFromCAS = false;
            // Marks the following try as a constrained execution region, so its finally block is
            // prepared before the try runs and the lock release cannot fail for lack of
            // preparation.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref onlyFromCAS);
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                if (onlyFromCAS)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }
        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate is attached to both events, so domain unload and process exit share the
            // same handler list.
            EventHandler handler1 = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler1;
            AppDomain.CurrentDomain.ProcessExit += handler1;
        }

        /// <summary>
        /// Runs every stored handler with the event's own source and arguments, newest first.
        /// Handlers stay on the stack after running. An exception from one handler skips the rest
        /// and propagates after finally releases the lock.
        /// </summary>
        [System.Security.SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool onlyFromCAS = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref onlyFromCAS);
                // foreach casts each stored object to EventHandler.
                foreach (EventHandler handler1 in this)
                {
                    handler1(source, arguments);
                }
            }
            finally
            {
                if (onlyFromCAS)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

    }
}

    #region native structure layouts

/// <summary>
/// Each type reserves at least the byte count given by Size. Its single field only fixes the
/// alignment, and the rest is unnamed space, so managed code moves these values whole without
/// reading members. NativeCppClass marks a type as unmanaged, and UnsafeValueType marks it as
/// holding a buffer that could overflow.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 30)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock30
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 31)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock31
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 33)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock33
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 34)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock34
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 35)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock35
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock36A
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock38
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock40
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 41)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock41
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 42)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock42
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock43
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 47)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock47
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 52)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock52
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 22)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock22
{
    Int64 data;
}
/// <summary>
/// An int field gives 4-byte alignment, unlike the Int64 blocks above.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28A
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeBlock36B
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44A
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock20
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28B
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeBlock36C
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44B
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12
{
    int data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AFX_EXCEPTION_LINK
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AFX_MAINTAIN_STATE2
{
    Int64 data;
}
/// <summary>
/// 264 bytes with 8-byte alignment from the Int64 field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 264)]
[UnsafeValueType]
[NativeCppClass]
internal struct AFX_MODULE_STATE
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct AFX_MSGMAP
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 112)]
[NativeCppClass]
internal struct CArchive
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct CArchiveException
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct CByteArray
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CCStringGetReleaseBuffer
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 376)]
[NativeCppClass]
internal struct CZalviRoDataDdiUnsafeApp
{
    Int64 data;
}
/// <summary>
/// An Int32 field with a 412-byte size gives 4-byte alignment over a large block.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 412)]
[UnsafeValueType]
[NativeCppClass]
internal struct CDataSetServerCodeDecodePassword
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 128)]
[NativeCppClass]
internal struct CDynLinkLibrary
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CException
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CObject
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct COleVariant
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CReadObjectFromSafeByteArray
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CReadObjectFromSharedFile
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct CRuntimeClass
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CSimpleList
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CSystemHandleHolder
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeBlock16A
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeBlock16B
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 376)]
[NativeCppClass]
internal struct CWinApp
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct CWordArray
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CWriteObjectToSafeByteArray
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CWriteObjectToSharedFile
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 412)]
[UnsafeValueType]
[NativeCppClass]
internal struct Cd3des
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct EHExceptionRecord
{
    Int64 data;
}
/// <summary>
/// Size matches the single Int32 field, so this block has no spare space.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICorRuntimeHost
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IUnknown
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct PostDllMain
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct _GUID
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 64)]
[UnsafeValueType]
[NativeCppClass]
internal struct _IMAGE_DOS_HEADER
{
    /// <summary>
    /// The Int16 field gives only 2-byte alignment across the 64-byte block.
    /// </summary>
    Int16 data;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[UnsafeValueType]
[NativeCppClass]
internal struct _IMAGE_TLS_DIRECTORY64
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct __s_GUID
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct __std_exception_data
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct _com_error
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct _s__CatchableType
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
internal struct _s__RTTIBaseClassDescriptor
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct _s__RTTIClassHierarchyDescriptor
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct _s__RTTICompleteObjectLocator2
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct _s__ThrowInfo
{
    Int32 data;
}
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct _variant_t
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct clCharBuffer
{
    Int64 data;
}
[StructLayout(LayoutKind.Sequential, Size = 248)]
[NativeCppClass]
internal struct clDDICnx
{
    Int64 data;
}
/// <summary>
/// Public, unlike the other types here, so it is visible outside the assembly.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 312)]
[NativeCppClass]
[UnsafeValueType]
public struct clDDISRV_DDI_CONNECTION_INFOS
{
    Int64 data;
}

    #endregion

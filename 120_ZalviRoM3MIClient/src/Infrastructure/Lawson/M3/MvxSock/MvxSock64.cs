/*
 * Declares the same entry points as MvxSock with identical signatures, bound to MvxSockx64.dll
 * instead, so either class can be called with the same SERVER_ID and arguments. As in MvxSock,
 * private imports that fill caller buffers or return native string pointers sit behind public
 * wrappers. The wrappers allocate the StringBuilder or convert the pointer and hand back a managed
 * string. Strings use ANSI marshaling unless an import sets CharSet.Unicode or MarshalAs LPWStr.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3.MvxSock
{
  internal class MvxSock64
  {
      /// <summary>
      /// The DLL is resolved when the first of these methods is called. A process that cannot load
      /// MvxSockx64.dll fails at that point with an exception such as DllNotFoundException or
      /// BadImageFormatException.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockVersion")]
      public static extern ushort Version();

      /// <summary>
      /// Every string argument, including the password, is marshaled as ANSI text because no
      /// CharSet is set.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockConnect")]
      public static extern uint Connect(ref SERVER_ID sid, string host,
      int port, string user, string pwd, string mi, string key);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSetup")]
      public static extern uint Setup(ref SERVER_ID sid, string host,
        int port, string application, int crypt, string key);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockConfig")]
      public static extern uint Config(ref SERVER_ID sid,
        string configfile);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockInit")]
      public static extern uint Init(ref SERVER_ID sid,
        string ConoDivi, string user, string pwd, string mi);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockClose")]
      public static extern uint Close(ref SERVER_ID sid);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockShowLastError")]
      public static extern uint ShowLastError(ref SERVER_ID sid,
        string msg);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockGetLastError")]
      private static extern nint MvxSockGetLastError(ref SERVER_ID sid,
        StringBuilder msg, int size);

      /// <summary>
      /// Creates a 256-character StringBuilder and passes 256 as the size. It discards the native
      /// nint result and returns whatever text the call left in the buffer.
      /// </summary>
      public static string GetLastError(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(256);
          MvxSockGetLastError(ref sid, temp, 256);
          return temp.ToString();
      }

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockGetLastErrorW", CharSet = CharSet.Unicode)]
      private static extern nint MvxSockGetLastErrorW(ref SERVER_ID sid,
        StringBuilder msg, int size);

      /// <summary>
      /// Unicode twin of GetLastError; the buffer is marshaled as UTF-16 because the import sets
      /// CharSet.Unicode.
      /// </summary>
      public static string GetLastErrorW(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(256);
          MvxSockGetLastErrorW(ref sid, temp, 256);
          return temp.ToString();
      }

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockGetLastMessageID")]
      private static extern nint MvxSockGetLastMessageID(ref SERVER_ID sid,
        StringBuilder msg, int size);

      /// <summary>
      /// Same wrapper shape with a 10-character buffer, matching GetLastBadField.
      /// </summary>
      public static string GetLastMessageID(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(10);
          MvxSockGetLastMessageID(ref sid, temp, 10);
          return temp.ToString();
      }


      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockGetLastBadField")]
      private static extern nint MvxSockGetLastBadField(ref SERVER_ID sid,
        StringBuilder msg, int size);

      public static string GetLastBadField(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(10);
          MvxSockGetLastBadField(ref sid, temp, 10);
          return temp.ToString();
      }


      /// <summary>
      /// The reply is written into ret. size travels by reference, so its value after the call may
      /// differ from what the caller passed.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockTrans")]
      public static extern uint Trans(ref SERVER_ID sid,
        string send, StringBuilder ret, ref uint size);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockTransW", CharSet = CharSet.Unicode)]
      public static extern uint TransW(ref SERVER_ID sid,
        string send, StringBuilder ret, ref uint size);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockReceive")]
      public static extern uint Receive(ref SERVER_ID sid,
        StringBuilder ret, ref uint size);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockReceiveW", CharSet = CharSet.Unicode)]
      public static extern uint ReceiveW(ref SERVER_ID sid,
        StringBuilder ret, ref uint size);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSend")]
      public static extern uint Send(ref SERVER_ID sid, string send);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSendW", CharSet = CharSet.Unicode)]
      public static extern uint SendW(ref SERVER_ID sid, string send);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockAccess")]
      public static extern uint Access(ref SERVER_ID sid, string trn);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockGetField")]
      private static extern nint MvxSockGetField(ref SERVER_ID sid,
        string field);

      /// <summary>
      /// Converts the returned pointer with PtrToStringAnsi, which yields null for a zero pointer.
      /// </summary>
      public static string GetField(ref SERVER_ID sid, string field)
      {
          return Marshal.PtrToStringAnsi(MvxSockGetField(ref sid, field));
      }

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockGetFieldW")]
      private static extern nint MvxSockGetFieldW(ref SERVER_ID sid,
        string field);

      /// <summary>
      /// Reads the pointer as UTF-16 through PtrToStringUni, while the field name is passed as ANSI
      /// since this import sets no CharSet.
      /// </summary>
      public static string GetFieldW(ref SERVER_ID sid, string field)
      {
          return Marshal.PtrToStringUni(MvxSockGetFieldW(ref sid, field));
      }

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSetField")]
      public static extern void SetField(ref SERVER_ID sid, string name,
        string value);

      /// <summary>
      /// MarshalAs LPWStr applies only to value; name is marshaled as ANSI.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSetFieldW")]
      public static extern void SetFieldW(ref SERVER_ID sid, string name,
        [MarshalAs(UnmanagedType.LPWStr)] string value);

      /// <summary>
      /// The bool result uses the default 4-byte BOOL marshaling, so any nonzero value reads as
      /// true.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockMore")]
      public static extern bool More(ref SERVER_ID sid);

      /// <summary>
      /// No calling convention is given here. On x64 there is only one, so the Cdecl setting used
      /// in MvxSock would change nothing.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockClearFields")]
      public static extern void ClearFields(ref SERVER_ID sid);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSetTrimFields")]
      public static extern void SetTrimFields(ref SERVER_ID sid, int trim);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSetMaxWait")]
      public static extern uint SetMaxWait(ref SERVER_ID sid, uint milli);

      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSetZippedTransactions")]
      public static extern uint SetZippedTransactions(ref SERVER_ID sid,
        uint mode);

      /// <summary>
      /// ref byte passes one byte's address, so passing an array's first element by reference hands
      /// the array's memory to native code.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockSetBlob")]
      public static extern uint SetBlob(ref SERVER_ID sid,
        ref byte blob, uint size);

      /// <summary>
      /// Same as SetBlob, except that size is passed by reference and may be changed by the call.
      /// </summary>
      [DllImport("MvxSockx64.dll", EntryPoint = "MvxSockGetBlob")]
      public static extern uint GetBlob(ref SERVER_ID sid,
        ref byte blob, ref uint size);
  }
}

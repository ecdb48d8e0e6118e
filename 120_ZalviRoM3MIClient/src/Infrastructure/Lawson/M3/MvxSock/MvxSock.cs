/*
 * Binds the exports of MvxSock.dll as static extern methods through platform invoke. Each one
 * takes the caller's SERVER_ID by reference, so every call on a connection reads and updates the
 * same state. Functions that write text into a caller buffer or return a native string pointer are
 * kept private. Public wrappers allocate the StringBuilder or convert the pointer and return a
 * managed string. Imports without a CharSet marshal strings as ANSI, while those ending in W use
 * UTF-16.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3.MvxSock
{
  internal class MvxSock
  {
      /// <summary>
      /// The library is loaded on the first call to any of these methods. If MvxSock.dll cannot be
      /// found, the failure surfaces then as DllNotFoundException rather than when the class loads.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockVersion")]
      public static extern ushort Version();

      /// <summary>
      /// The password arrives as a plain string and, like host, user, mi and key, is marshaled as
      /// ANSI text.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockConnect")]
      public static extern uint Connect(ref SERVER_ID sid, string host,
      int port, string user, string pwd, string mi, string key);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSetup")]
      public static extern uint Setup(ref SERVER_ID sid, string host,
        int port, string application, int crypt, string key);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockConfig")]
      public static extern uint Config(ref SERVER_ID sid,
        string configfile);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockInit")]
      public static extern uint Init(ref SERVER_ID sid,
        string ConoDivi, string user, string pwd, string mi);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockClose")]
      public static extern uint Close(ref SERVER_ID sid);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockShowLastError")]
      public static extern uint ShowLastError(ref SERVER_ID sid,
        string msg);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockGetLastError")]
      private static extern nint MvxSockGetLastError(ref SERVER_ID sid,
        StringBuilder msg, int size);

      /// <summary>
      /// Allocates a 256-character buffer and passes 256 as its size. The native nint result is
      /// dropped and only the buffer's text is returned.
      /// </summary>
      public static string GetLastError(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(256);
          MvxSockGetLastError(ref sid, temp, 256);
          return temp.ToString();
      }

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockGetLastErrorW", CharSet = CharSet.Unicode)]
      private static extern nint MvxSockGetLastErrorW(ref SERVER_ID sid,
        StringBuilder msg, int size);

      /// <summary>
      /// Same pattern as GetLastError, with the buffer marshaled as UTF-16 because the import sets
      /// CharSet.Unicode.
      /// </summary>
      public static string GetLastErrorW(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(256);
          MvxSockGetLastErrorW(ref sid, temp, 256);
          return temp.ToString();
      }

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockGetLastMessageID")]
      private static extern nint MvxSockGetLastMessageID(ref SERVER_ID sid,
        StringBuilder msg, int size);

      /// <summary>
      /// Same wrapper shape with a 10-character buffer, which GetLastBadField below also uses.
      /// </summary>
      public static string GetLastMessageID(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(10);
          MvxSockGetLastMessageID(ref sid, temp, 10);
          return temp.ToString();
      }

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockGetLastBadField")]
      private static extern nint MvxSockGetLastBadField(ref SERVER_ID sid,
        StringBuilder msg, int size);

      public static string GetLastBadField(ref SERVER_ID sid)
      {
          var temp = new StringBuilder(10);
          MvxSockGetLastBadField(ref sid, temp, 10);
          return temp.ToString();
      }

      /// <summary>
      /// send goes out as ANSI text and the reply is written into ret. size travels by reference,
      /// so its value after the call may differ from the one the caller passed.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockTrans")]
      public static extern uint Trans(ref SERVER_ID sid,
        string send, StringBuilder ret, ref uint size);

      /// <summary>
      /// Unicode form of Trans, where both send and ret are marshaled as UTF-16.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockTransW", CharSet = CharSet.Unicode)]
      public static extern uint TransW(ref SERVER_ID sid,
        string send, StringBuilder ret, ref uint size);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockReceive")]
      public static extern uint Receive(ref SERVER_ID sid,
        StringBuilder ret, ref uint size);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockReceiveW", CharSet = CharSet.Unicode)]
      public static extern uint ReceiveW(ref SERVER_ID sid,
        StringBuilder ret, ref uint size);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSend")]
      public static extern uint Send(ref SERVER_ID sid, string send);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSendW", CharSet = CharSet.Unicode)]
      public static extern uint SendW(ref SERVER_ID sid, string send);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockAccess")]
      public static extern uint Access(ref SERVER_ID sid, string trn);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockGetField")]
      private static extern nint MvxSockGetField(ref SERVER_ID sid,
        string field);

      /// <summary>
      /// The native call returns a pointer to text. PtrToStringAnsi copies that text into a managed
      /// string and returns null when the pointer is zero.
      /// </summary>
      public static string GetField(ref SERVER_ID sid, string field)
      {
          return Marshal.PtrToStringAnsi(MvxSockGetField(ref sid, field));
      }

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockGetFieldW")]
      private static extern nint MvxSockGetFieldW(ref SERVER_ID sid,
        string field);

      public static string GetFieldW(ref SERVER_ID sid, string field)
      {
          return Marshal.PtrToStringUni(MvxSockGetFieldW(ref sid, field));
      }

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSetField")]
      public static extern void SetField(ref SERVER_ID sid, string name,
        string value);

      /// <summary>
      /// MarshalAs LPWStr applies only to value; name keeps the default ANSI marshaling.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSetFieldW")]
      public static extern void SetFieldW(ref SERVER_ID sid, string name,
        [MarshalAs(UnmanagedType.LPWStr)] string value);

      /// <summary>
      /// bool uses the default 4-byte Win32 BOOL marshaling, so any nonzero native result reads as
      /// true.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockMore")]
      public static extern bool More(ref SERVER_ID sid);

      /// <summary>
      /// ClearFields is the only import in this class declared Cdecl; the others use the platform
      /// default convention.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockClearFields", CallingConvention = CallingConvention.Cdecl)]
      public static extern void ClearFields(ref SERVER_ID sid);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSetTrimFields")]
      public static extern void SetTrimFields(ref SERVER_ID sid, int trim);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSetMaxWait")]
      public static extern uint SetMaxWait(ref SERVER_ID sid, uint milli);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSetZippedTransactions")]
      public static extern uint SetZippedTransactions(ref SERVER_ID sid,
        uint mode);

      /// <summary>
      /// ref byte passes the address of a single byte, so passing the first element of an array by
      /// reference hands native code the array's memory.
      /// </summary>
      [DllImport("MvxSock.dll", EntryPoint = "MvxSockSetBlob")]
      public static extern uint SetBlob(ref SERVER_ID sid,
        ref byte blob, uint size);

      [DllImport("MvxSock.dll", EntryPoint = "MvxSockGetBlob")]
      public static extern uint GetBlob(ref SERVER_ID sid,
        ref byte blob, ref uint size);
  }
}

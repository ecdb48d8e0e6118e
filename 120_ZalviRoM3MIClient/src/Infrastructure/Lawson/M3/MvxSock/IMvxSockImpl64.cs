/*
 * Adapts the static MvxSock64 class to the IMvxSock interface, with the same members and
 * signatures as IMvxSockImpl but with each call routed to MvxSock64 instead of MvxSock. Code
 * written against IMvxSock can therefore work with either class without change. Every method is a
 * direct pass-through, with no validation, no retries and no translation of the uint status codes.
 * The SERVER_ID passed by ref carries the session state between calls, so the caller must keep one
 * variable per session and reuse it.
 */
using System;
using System.Text;

namespace ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3.MvxSock
{
    internal class IMvxSockImpl64 : IMvxSock
    {
        /// <summary>
        /// Has no fields to set up, since instances exist only to route interface calls; the
        /// constructor is visible only inside this assembly.
        /// </summary>
        internal IMvxSockImpl64()
        {
        }
        public ushort Version()
        {
            return MvxSock64.Version();
        }
        /// <summary>
        /// Connect is forwarded with the password as a plain string, and the status code from
        /// MvxSock64 is returned without interpretation.
        /// </summary>
        public uint Connect(ref SERVER_ID sid, string host, int port, string user, string pwd, string mi, string key)
        {
            return MvxSock64.Connect(ref sid, host, port, user, pwd, mi, key );
        }
        public uint Setup(ref SERVER_ID sid, string host, int port, string application, int crypt, string key)
        {
            return MvxSock64.Setup(ref sid, host, port, application, crypt, key );
        }
        public uint Config(ref SERVER_ID sid, string configfile)
        {
            return MvxSock64.Config(ref sid, configfile );
        }
        public uint Init(ref SERVER_ID sid, string ConoDivi, string user, string pwd, string mi)
        {
            return MvxSock64.Init(ref sid, ConoDivi, user, pwd, mi );
        }
        public uint Close(ref SERVER_ID sid)
        {
            return MvxSock64.Close(ref sid );
        }
        public uint ShowLastError(ref SERVER_ID sid, string msg)
        {
            return MvxSock64.ShowLastError(ref sid, msg );
        }
        /// <summary>
        /// Both ret and size are under the callee's control: ret may be filled in, and size, being
        /// ref, may hold a new value on return.
        /// </summary>
        public uint Trans(ref SERVER_ID sid, string send, System.Text.StringBuilder ret, ref uint size)
        {
            return MvxSock64.Trans(ref sid, send, ret, ref size );
        }
        public uint TransW(ref SERVER_ID sid, string send, System.Text.StringBuilder ret, ref uint size)
        {
            return MvxSock64.TransW(ref sid, send, ret, ref size );
        }
        public uint Receive(ref SERVER_ID sid, StringBuilder ret, ref uint size)
        {
            return MvxSock64.Receive(ref sid, ret, ref size );
        }
        public uint ReceiveW(ref SERVER_ID sid, StringBuilder ret, ref uint size)
        {
            return MvxSock64.ReceiveW(ref sid, ret, ref size );
        }
        public uint Send(ref SERVER_ID sid, string send)
        {
            return MvxSock64.Send(ref sid, send );
        }
        public uint SendW(ref SERVER_ID sid, string send)
        {
            return MvxSock64.SendW(ref sid, send );
        }
        public uint Access(ref SERVER_ID sid, string trn)
        {
            return MvxSock64.Access(ref sid, trn );
        }
        public void SetField(ref SERVER_ID sid, string name, string value)
        {
            MvxSock64.SetField(ref sid, name, value );
        }
        public void SetFieldW(ref SERVER_ID sid, string name, string value)
        {
            MvxSock64.SetFieldW(ref sid, name, value );
        }
        /// <summary>
        /// More's bool is returned as it is; this class keeps no record cursor of its own.
        /// </summary>
        public bool More(ref SERVER_ID sid)
        {
            return MvxSock64.More(ref sid );
        }
        public void ClearFields(ref SERVER_ID sid)
        {
            MvxSock64.ClearFields(ref sid );
        }
        public void SetTrimFields(ref SERVER_ID sid, int trim)
        {
            MvxSock64.SetTrimFields(ref sid, trim );
        }
        public uint SetMaxWait(ref SERVER_ID sid, uint milli)
        {
            return MvxSock64.SetMaxWait(ref sid, milli );
        }
        public uint  SetZippedTransactions(ref SERVER_ID sid, uint mode)
        {
            return MvxSock64.SetZippedTransactions(ref sid, mode );
        }
        /// <summary>
        /// SetBlob passes one byte by ref plus a separate size, while GetBlob takes size by ref so
        /// that it can come back changed.
        /// </summary>
        public uint SetBlob(ref SERVER_ID sid, ref byte blob, uint size)
        {
            return MvxSock64.SetBlob(ref sid, ref blob, size );
        }
        public uint GetBlob(ref SERVER_ID sid, ref byte blob, ref uint size)
        {
            return MvxSock64.GetBlob(ref sid, ref blob, ref size );
        }
        public string GetField(ref SERVER_ID sid, string field)
        {
            return MvxSock64.GetField(ref sid, field );
        }
        public string GetFieldW(ref SERVER_ID sid, string field)
        {
            return MvxSock64.GetFieldW(ref sid, field );
        }
        /// <summary>
        /// The error queries take the session's sid and return MvxSock64's strings directly, with
        /// no caching here.
        /// </summary>
        public string GetLastError(ref SERVER_ID sid)
        {
            return MvxSock64.GetLastError(ref sid );
        }
        public string GetLastErrorW(ref SERVER_ID sid)
        {
            return MvxSock64.GetLastErrorW(ref sid );
        }
        public string GetLastMessageID(ref SERVER_ID sid)
        {
            return MvxSock64.GetLastMessageID(ref sid );
        }
        public string GetLastBadField(ref SERVER_ID sid)
        {
            return MvxSock64.GetLastBadField(ref sid );
        }
    }
}

/*
 * Implements IMvxSock by forwarding every call, with its arguments and return value unchanged, to
 * the static MvxSock class. The class keeps no state of its own. The session lives in the
 * SERVER_ID each caller passes by ref, so whatever the callee writes into it shows up in the
 * caller's variable, and that same variable must be passed to every later call on the session.
 * Return codes are not checked here, so callers must inspect them and use GetLastError or the
 * related methods on the same SERVER_ID for details.
 */
using System;
using System.Text;

namespace ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3.MvxSock
{
    internal class IMvxSockImpl : IMvxSock
    {
        /// <summary>
        /// Internal, so only code in this assembly can create one; it needs no arguments because
        /// every member is a static forward.
        /// </summary>
        internal IMvxSockImpl()
        {
        }
        public ushort Version()
        {
            return MvxSock.Version();
        }
        /// <summary>
        /// The password arrives as a plain string and is handed on as it is; the uint result is
        /// MvxSock's status code, untouched.
        /// </summary>
        public uint Connect(ref SERVER_ID sid, string host, int port, string user, string pwd, string mi, string key)
        {
            return MvxSock.Connect(ref sid, host, port, user, pwd, mi, key );
        }
        public uint Setup(ref SERVER_ID sid, string host, int port, string application, int crypt, string key)
        {
            return MvxSock.Setup(ref sid, host, port, application, crypt, key );
        }
        public uint Config(ref SERVER_ID sid, string configfile)
        {
            return MvxSock.Config(ref sid, configfile );
        }
        public uint Init(ref SERVER_ID sid, string ConoDivi, string user, string pwd, string mi)
        {
            return MvxSock.Init(ref sid, ConoDivi, user, pwd, mi );
        }
        public uint Close(ref SERVER_ID sid)
        {
            return MvxSock.Close(ref sid );
        }
        public uint ShowLastError(ref SERVER_ID sid, string msg)
        {
            return MvxSock.ShowLastError(ref sid, msg );
        }
        /// <summary>
        /// ret is the caller's buffer and size is passed by ref, so both the buffer content and the
        /// size value may come back changed from MvxSock.
        /// </summary>
        public uint Trans(ref SERVER_ID sid, string send, System.Text.StringBuilder ret, ref uint size)
        {
            return MvxSock.Trans(ref sid, send, ret, ref size );
        }
        public uint TransW(ref SERVER_ID sid, string send, System.Text.StringBuilder ret, ref uint size)
        {
            return MvxSock.TransW(ref sid, send, ret, ref size );
        }
        public uint Receive(ref SERVER_ID sid, StringBuilder ret, ref uint size)
        {
            return MvxSock.Receive(ref sid, ret, ref size );
        }
        public uint ReceiveW(ref SERVER_ID sid, StringBuilder ret, ref uint size)
        {
            return MvxSock.ReceiveW(ref sid, ret, ref size );
        }
        public uint Send(ref SERVER_ID sid, string send)
        {
            return MvxSock.Send(ref sid, send );
        }
        public uint SendW(ref SERVER_ID sid, string send)
        {
            return MvxSock.SendW(ref sid, send );
        }
        public uint Access(ref SERVER_ID sid, string trn)
        {
            return MvxSock.Access(ref sid, trn );
        }
        /// <summary>
        /// SetField, SetFieldW, ClearFields and SetTrimFields return nothing, so this layer reports
        /// no status for them.
        /// </summary>
        public void SetField(ref SERVER_ID sid, string name, string value)
        {
            MvxSock.SetField(ref sid, name, value );
        }
        public void SetFieldW(ref SERVER_ID sid, string name, string value)
        {
            MvxSock.SetFieldW(ref sid, name, value );
        }
        public bool More(ref SERVER_ID sid)
        {
            return MvxSock.More(ref sid );
        }
        public void ClearFields(ref SERVER_ID sid)
        {
            MvxSock.ClearFields(ref sid );
        }
        public void SetTrimFields(ref SERVER_ID sid, int trim)
        {
            MvxSock.SetTrimFields(ref sid, trim );
        }
        public uint SetMaxWait(ref SERVER_ID sid, uint milli)
        {
            return MvxSock.SetMaxWait(ref sid, milli );
        }
        public uint  SetZippedTransactions(ref SERVER_ID sid, uint mode)
        {
            return MvxSock.SetZippedTransactions(ref sid, mode );
        }
        /// <summary>
        /// blob is passed as a reference to a single byte with its size given separately; the
        /// caller owns whatever storage blob refers to.
        /// </summary>
        public uint SetBlob(ref SERVER_ID sid, ref byte blob, uint size)
        {
            return MvxSock.SetBlob(ref sid, ref blob, size );
        }
        public uint GetBlob(ref SERVER_ID sid, ref byte blob, ref uint size)
        {
            return MvxSock.GetBlob(ref sid, ref blob, ref size );
        }
        public string GetField(ref SERVER_ID sid, string field)
        {
            return MvxSock.GetField(ref sid, field );
        }
        public string GetFieldW(ref SERVER_ID sid, string field)
        {
            return MvxSock.GetFieldW(ref sid, field );
        }
        /// <summary>
        /// These read error details for the session held in sid, so they must be given the same
        /// SERVER_ID as the call that failed.
        /// </summary>
        public string GetLastError(ref SERVER_ID sid)
        {
            return MvxSock.GetLastError(ref sid );
        }
        public string GetLastErrorW(ref SERVER_ID sid)
        {
            return MvxSock.GetLastErrorW(ref sid );
        }
        public string GetLastMessageID(ref SERVER_ID sid)
        {
            return MvxSock.GetLastMessageID(ref sid );
        }
        public string GetLastBadField(ref SERVER_ID sid)
        {
            return MvxSock.GetLastBadField(ref sid );
        }
    }
}

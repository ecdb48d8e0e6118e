/*
 * Declares a set of client calls that, except Version, all take one SERVER_ID by reference, so the
 * caller keeps a single value that every call can read and change. Most calls return a uint, the
 * Get methods return strings, More returns a bool, and the field setters and ClearFields return
 * nothing.
 */
using ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3.MvxSock;
using System.Text;

namespace ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3
{
    public interface IMvxSock
    {
        ushort Version();

        uint Connect(ref SERVER_ID sid, string host, int port, string user, string pwd, string mi, string key);

        uint Setup(ref SERVER_ID sid, string host, int port, string application, int crypt, string key);

        uint Config(ref SERVER_ID sid, string configfile);

        uint Init(ref SERVER_ID sid, string ConoDivi, string user, string pwd, string mi);

        uint Close(ref SERVER_ID sid);

        uint ShowLastError(ref SERVER_ID sid, string msg);

        /// <summary>
        /// The caller supplies the StringBuilder to be filled, and size is passed by reference, so
        /// the call can both read and change it.
        /// </summary>
        uint Trans(ref SERVER_ID sid, string send, StringBuilder ret, ref uint size);

        uint TransW(ref SERVER_ID sid, string send, StringBuilder ret, ref uint size);

        uint Receive(ref SERVER_ID sid, StringBuilder ret, ref uint size);

        uint ReceiveW(ref SERVER_ID sid, StringBuilder ret, ref uint size);

        uint Send(ref SERVER_ID sid, string send);

        uint SendW(ref SERVER_ID sid, string send);

        uint Access(ref SERVER_ID sid, string trn);

        void SetField(ref SERVER_ID sid, string name, string value);

        void SetFieldW(ref SERVER_ID sid, string name, string value);

        bool More(ref SERVER_ID sid);

        void ClearFields(ref SERVER_ID sid);

        void SetTrimFields(ref SERVER_ID sid, int trim);

        uint SetMaxWait(ref SERVER_ID sid, uint milli);

        uint SetZippedTransactions(ref SERVER_ID sid, uint mode);

        /// <summary>
        /// Passing blob as ref byte lets a caller hand over the first element of a byte array, with
        /// size as its length.
        /// </summary>
        uint SetBlob(ref SERVER_ID sid, ref byte blob, uint size);

        uint GetBlob(ref SERVER_ID sid, ref byte blob, ref uint size);

        string GetField(ref SERVER_ID sid, string field);

        string GetFieldW(ref SERVER_ID sid, string field);

        string GetLastError(ref SERVER_ID sid);

        string GetLastErrorW(ref SERVER_ID sid);

        string GetLastMessageID(ref SERVER_ID sid);

        string GetLastBadField(ref SERVER_ID sid);
    }
}

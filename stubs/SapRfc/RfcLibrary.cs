// Stand-in for the SAP RFC library (librfc32): the statistics record that the library keeps for
// each open RFC handle. No SAP system can be reached here; whoever opens an RFC connection
// registers its handle with Open and drops it with Close.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SapRfc
{
    /// <summary>
    /// The statistics record as the library writes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public unsafe struct RFC_STATISTIC
    {
        public const int TextLength = 32;
        public const int ConversationIdLength = 8;

        public uint statistic;
        public fixed double values[15];
        public fixed byte ip[TextLength];
        public fixed byte rip[TextLength];
        public fixed byte dest[TextLength];
        public fixed byte rdest[TextLength];
        public fixed byte progname[TextLength];
        public fixed byte funcname[TextLength];
        public fixed byte userid[TextLength];
        public fixed byte rfc_caller[TextLength];
        public fixed byte rfc_cclient[TextLength];
        public fixed byte start[TextLength];
        public fixed byte rfc_tid[TextLength];
        public fixed byte conversation_id[ConversationIdLength];

        public static string Text(byte* field, int length)
        {
            int n = 0;
            while (n < length && field[n] != 0) n++;
            return Encoding.ASCII.GetString(field, n);
        }

        public static void SetText(byte* field, int length, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value ?? "");
            for (int i = 0; i < length; i++)
            {
                field[i] = i < bytes.Length ? bytes[i] : (byte)0;
            }
        }
    }

    public static class RfcLibrary
    {
        private class Connection
        {
            public string Destination;
            public string User;
            public string ConversationId;
            public DateTime Start;
        }

        private static readonly ConcurrentDictionary<IntPtr, Connection> s_open = new ConcurrentDictionary<IntPtr, Connection>();
        private static int s_lastHandle;
        private static int s_lastConversation = 10000000;

        /// <summary>
        /// Registers an open connection and gives its handle; each connection gets its own
        /// eight-digit conversation id.
        /// </summary>
        public static IntPtr Open(string destination, string user)
        {
            var handle = new IntPtr(Interlocked.Increment(ref s_lastHandle));
            s_open[handle] = new Connection
            {
                Destination = destination,
                User = user,
                ConversationId = Interlocked.Increment(ref s_lastConversation).ToString(),
                Start = DateTime.Now
            };
            return handle;
        }

        public static void Close(IntPtr handle)
        {
            s_open.TryRemove(handle, out _);
        }

        /// <summary>
        /// Fills the record of an open handle; 0 on success, 1 for a handle that is not open.
        /// </summary>
        public static unsafe int RfcGetStatistic(IntPtr handle, RFC_STATISTIC* statistic)
        {
            if (!s_open.TryGetValue(handle, out Connection connection))
            {
                return 1;
            }
            *statistic = new RFC_STATISTIC();
            RFC_STATISTIC.SetText(statistic->dest, RFC_STATISTIC.TextLength, connection.Destination);
            RFC_STATISTIC.SetText(statistic->userid, RFC_STATISTIC.TextLength, connection.User);
            RFC_STATISTIC.SetText(statistic->start, RFC_STATISTIC.TextLength, connection.Start.ToString("yyyyMMddHHmmss"));
            RFC_STATISTIC.SetText(statistic->conversation_id, RFC_STATISTIC.ConversationIdLength, connection.ConversationId);
            return 0;
        }
    }
}

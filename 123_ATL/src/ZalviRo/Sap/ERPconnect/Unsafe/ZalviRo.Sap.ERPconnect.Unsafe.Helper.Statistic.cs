using System;
using SapRfc;

namespace ZalviRo.Sap.ERPconnect.Unsafe
{
    public partial class Helper
    {
        /// <summary>
        /// The statistics the RFC library keeps for an open RFC handle, among them the
        /// conversation id of the connection.
        /// </summary>
        public static unsafe SAP_RFC_STATISTIC GetStatistic(IntPtr rfcHandle)
        {
            global::SAP_RFC_STATISTIC native;
            if (RfcLibrary.RfcGetStatistic(rfcHandle, (RFC_STATISTIC*)&native) != 0)
            {
                throw new InvalidOperationException("No statistics for RFC handle " + rfcHandle.ToString());
            }
            return new SAP_RFC_STATISTIC(&native);
        }

        private void ReleaseManaged()
        {
        }
    }

    public partial class SAP_RFC_STATISTIC
    {
        private unsafe void init(global::SAP_RFC_STATISTIC* data)
        {
            var s = (RFC_STATISTIC*)data;
            const int n = RFC_STATISTIC.TextLength;
            m_statistic = s->statistic;
            m_data_rcv = s->values[0];
            m_dsum_rcv = s->values[1];
            m_sum_rcv = s->values[2];
            m_data_snd = s->values[3];
            m_sum_snd = s->values[4];
            m_dsum_snd = s->values[5];
            m_sum_rexe = s->values[6];
            m_sum_exe = s->values[7];
            m_sum_call = s->values[8];
            m_dsum_call = s->values[9];
            m_sum_wtime = s->values[10];
            m_dsum_wtime = s->values[11];
            m_sum_rtime = s->values[12];
            m_dsum_rtime = s->values[13];
            m_calls = s->values[14];
            m_ip = RFC_STATISTIC.Text(s->ip, n);
            m_rip = RFC_STATISTIC.Text(s->rip, n);
            m_dest = RFC_STATISTIC.Text(s->dest, n);
            m_rdest = RFC_STATISTIC.Text(s->rdest, n);
            m_progname = RFC_STATISTIC.Text(s->progname, n);
            m_funcname = RFC_STATISTIC.Text(s->funcname, n);
            m_userid = RFC_STATISTIC.Text(s->userid, n);
            m_rfc_caller = RFC_STATISTIC.Text(s->rfc_caller, n);
            m_rfc_cclient = RFC_STATISTIC.Text(s->rfc_cclient, n);
            m_start = RFC_STATISTIC.Text(s->start, n);
            m_rfc_tid = RFC_STATISTIC.Text(s->rfc_tid, n);
            m_conversation_id = new byte[m_st_RFC_CONV_ID_LN];
            for (int i = 0; i < m_conversation_id.Length; i++)
            {
                m_conversation_id[i] = s->conversation_id[i];
            }
        }
    }
}

/*
 * Managed holder for one set of SAP RFC statistics taken from the native 568-byte
 * SAP_RFC_STATISTIC block. The constructor passes the native pointer to init, and callers then
 * read or change the values through plain get/set properties that never validate or copy. Dispose
 * follows the standard pattern, routing through Dispose(true) to ReleaseManaged before suppressing
 * finalization.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Security;

namespace ZalviRo.Sap.ERPconnect.Unsafe
{
    public partial class SAP_RFC_STATISTIC : IDisposable
    {
        /// <summary>
        /// Backs statistic; as a UInt32 it holds 0 to 4294967295, so negative values cannot be
        /// stored.
        /// </summary>
        private UInt32 m_statistic;

        /// <summary>
        /// This and the following Double fields, fifteen in all, each back the public property of
        /// the same name without the m_ prefix; the setters accept any Double, including negatives
        /// and NaN.
        /// </summary>
        private Double m_data_rcv;

        private Double m_dsum_rcv;

        private Double m_sum_rcv;

        private Double m_data_snd;

        private Double m_sum_snd;

        private Double m_dsum_snd;

        private Double m_sum_rexe;

        private Double m_sum_exe;

        private Double m_sum_call;

        private Double m_dsum_call;

        private Double m_sum_wtime;

        private Double m_dsum_wtime;

        private Double m_sum_rtime;

        private Double m_dsum_rtime;

        private Double m_calls;

        /// <summary>
        /// The eleven String fields from here on stay null until assigned, so their getters can
        /// return null.
        /// </summary>
        private String m_ip;

        private String m_rip;

        private String m_dest;

        private String m_rdest;

        private String m_progname;

        private String m_funcname;

        private String m_userid;

        private String m_rfc_caller;

        private String m_rfc_cclient;

        private String m_start;

        private String m_rfc_tid;

        /// <summary>
        /// The array reference is stored and returned as is, so a caller that edits the returned
        /// array changes this object's data too.
        /// </summary>
        private byte[] m_conversation_id;

        /// <summary>
        /// Every property below only reads or writes its backing field, with no checks or side
        /// effects.
        /// </summary>
        public UInt32 statistic
        {
            get
            {
                return this.m_statistic;
            }
            set
            {
                this.m_statistic = value;
            }
        }

        public Double data_rcv
        {
            get
            {
                return this.m_data_rcv;
            }
            set
            {
                this.m_data_rcv = value;
            }
        }

        public Double dsum_rcv
        {
            get
            {
                return this.m_dsum_rcv;
            }
            set
            {
                this.m_dsum_rcv = value;
            }
        }

        public Double sum_rcv
        {
            get
            {
                return this.m_sum_rcv;
            }
            set
            {
                this.m_sum_rcv = value;
            }
        }

        public Double data_snd
        {
            get
            {
                return this.m_data_snd;
            }
            set
            {
                this.m_data_snd = value;
            }
        }

        public Double sum_snd
        {
            get
            {
                return this.m_sum_snd;
            }
            set
            {
                this.m_sum_snd = value;
            }
        }

        public Double dsum_snd
        {
            get
            {
                return this.m_dsum_snd;
            }
            set
            {
                this.m_dsum_snd = value;
            }
        }

        public Double sum_rexe
        {
            get
            {
                return this.m_sum_rexe;
            }
            set
            {
                this.m_sum_rexe = value;
            }
        }

        public Double sum_exe
        {
            get
            {
                return this.m_sum_exe;
            }
            set
            {
                this.m_sum_exe = value;
            }
        }

        public Double sum_call
        {
            get
            {
                return this.m_sum_call;
            }
            set
            {
                this.m_sum_call = value;
            }
        }

        public Double dsum_call
        {
            get
            {
                return this.m_dsum_call;
            }
            set
            {
                this.m_dsum_call = value;
            }
        }

        public Double sum_wtime
        {
            get
            {
                return this.m_sum_wtime;
            }
            set
            {
                this.m_sum_wtime = value;
            }
        }

        public Double dsum_wtime
        {
            get
            {
                return this.m_dsum_wtime;
            }
            set
            {
                this.m_dsum_wtime = value;
            }
        }

        public Double sum_rtime
        {
            get
            {
                return this.m_sum_rtime;
            }
            set
            {
                this.m_sum_rtime = value;
            }
        }

        public Double dsum_rtime
        {
            get
            {
                return this.m_dsum_rtime;
            }
            set
            {
                this.m_dsum_rtime = value;
            }
        }

        public Double calls
        {
            get
            {
                return this.m_calls;
            }
            set
            {
                this.m_calls = value;
            }
        }

        public String ip
        {
            get
            {
                return this.m_ip;
            }
            set
            {
                this.m_ip = value;
            }
        }

        public String rip
        {
            get
            {
                return this.m_rip;
            }
            set
            {
                this.m_rip = value;
            }
        }

        public String dest
        {
            get
            {
                return this.m_dest;
            }
            set
            {
                this.m_dest = value;
            }
        }

        public String rdest
        {
            get
            {
                return this.m_rdest;
            }
            set
            {
                this.m_rdest = value;
            }
        }

        public String progname
        {
            get
            {
                return this.m_progname;
            }
            set
            {
                this.m_progname = value;
            }
        }

        public String funcname
        {
            get
            {
                return this.m_funcname;
            }
            set
            {
                this.m_funcname = value;
            }
        }

        public String userid
        {
            get
            {
                return this.m_userid;
            }
            set
            {
                this.m_userid = value;
            }
        }

        public String rfc_caller
        {
            get
            {
                return this.m_rfc_caller;
            }
            set
            {
                this.m_rfc_caller = value;
            }
        }

        public String rfc_cclient
        {
            get
            {
                return this.m_rfc_cclient;
            }
            set
            {
                this.m_rfc_cclient = value;
            }
        }

        public String start
        {
            get
            {
                return this.m_start;
            }
            set
            {
                this.m_start = value;
            }
        }

        public String rfc_tid
        {
            get
            {
                return this.m_rfc_tid;
            }
            set
            {
                this.m_rfc_tid = value;
            }
        }

        /// <summary>
        /// Setting this stores the caller's array without copying; later changes to that array show
        /// through here.
        /// </summary>
        public byte[] conversation_id
        {
            get
            {
                return this.m_conversation_id;
            }
            set
            {
                this.m_conversation_id = value;
            }
        }

        /// <summary>
        /// A public, non-readonly static set to 8; it is shared by every instance and any code can
        /// reassign it.
        /// </summary>
        public static Int32 m_st_RFC_CONV_ID_LN = 8;

        /// <summary>
        /// global:: is needed because inside this namespace the plain name would resolve to this
        /// class instead of the native struct; the pointer must stay valid while init reads it.
        /// </summary>
        public unsafe SAP_RFC_STATISTIC(global::SAP_RFC_STATISTIC* data)
        {
            this.init(data);
        }

        /// <summary>
        /// Dispose(true) calls this; its body is empty, so the fields are left as they are.
        /// </summary>
        private void ReleaseManaged()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
        }

        /// <summary>
        /// Runs the disposing path, then stops finalization; KeepAlive keeps this object reachable
        /// until both calls return.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}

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
        /// Plain unsigned 32-bit value; the numeric fields below are doubles, so large native
        /// counts keep magnitude but may lose low digits.
        /// </summary>
        private UInt32 m_statistic;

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
        /// The string fields are null until init sets them; callers should allow null values.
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
        /// Settable array; the getter returns the same instance, so changes made by a caller are
        /// seen by this object.
        /// </summary>
        private byte[] m_conversation_id;

        public UInt32 statistic
        {
            get
            {
                var result = this.m_statistic;
                return result;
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
                var result = this.m_data_rcv;
                return result;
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
                var result = this.m_dsum_rcv;
                return result;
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
                var result = this.m_sum_rcv;
                return result;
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
                var result = this.m_data_snd;
                return result;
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
                var result = this.m_sum_snd;
                return result;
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
                var result = this.m_dsum_snd;
                return result;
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
                var result = this.m_sum_rexe;
                return result;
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
                var result = this.m_sum_exe;
                return result;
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
                var result = this.m_sum_call;
                return result;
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
                var result = this.m_dsum_call;
                return result;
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
                var result = this.m_sum_wtime;
                return result;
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
                var result = this.m_dsum_wtime;
                return result;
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
                var result = this.m_sum_rtime;
                return result;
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
                var result = this.m_dsum_rtime;
                return result;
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
                var result = this.m_calls;
                return result;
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
                var result = this.m_ip;
                return result;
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
                var result = this.m_rip;
                return result;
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
                var result = this.m_dest;
                return result;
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
                var result = this.m_rdest;
                return result;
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
                var result = this.m_progname;
                return result;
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
                var result = this.m_funcname;
                return result;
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
                var result = this.m_userid;
                return result;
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
                var result = this.m_rfc_caller;
                return result;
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
                var result = this.m_rfc_cclient;
                return result;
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
                var result = this.m_start;
                return result;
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
                var result = this.m_rfc_tid;
                return result;
            }
            set
            {
                this.m_rfc_tid = value;
            }
        }

        /// <summary>
        /// Returns the stored array itself, not a copy; setting it replaces the reference without
        /// checking its length.
        /// </summary>
        public byte[] conversation_id
        {
            get
            {
                var result = this.m_conversation_id;
                return result;
            }
            set
            {
                this.m_conversation_id = value;
            }
        }

        /// <summary>
        /// Public, mutable static field shared by all instances; changing it affects every later
        /// use across the AppDomain.
        /// </summary>
        public static Int32 m_st_RFC_CONV_ID_LN = 8;

        /// <summary>
        /// The native record must be valid for the duration of init; after construction no native
        /// memory is referenced.
        /// </summary>
        public unsafe SAP_RFC_STATISTIC(global::SAP_RFC_STATISTIC* data)
        {
            this.init(data);
        }

        /// <summary>
        /// Empty, so disposing releases nothing; the type implements IDisposable only for a uniform
        /// lifetime pattern.
        /// </summary>
        private void __no_seh_scalar_destructor()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                this.__no_seh_scalar_destructor();
            }
        }

        /// <summary>
        /// Disposal does nothing observable here; repeated calls are harmless.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}

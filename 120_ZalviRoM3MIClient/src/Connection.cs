/*
 * Wraps one native MvxSock session to a single MI program and turns its numeric return codes into
 * M3MIException. A connection is bound to the thread that constructed it, and each public call
 * except Version's underlying native call first checks that thread and that a program is open.
 * Busy state moves through Trans/Receive for reply lists and through Access/More for record lists.
 * CheckBusy consults that state before a new transaction to abort, disconnect or throw according
 * to PendingTransactionCheckMode. Any failing return code resets the state and normally closes the
 * session. Static and per-instance events report creation, connect, close, busy failures and
 * disposal.
 */
using ZalviRo.Core.Strings;
using ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;

namespace ZalviRo.M3.MI.Client
{
    public class Connection : IConnection, IDisposable
    {
        /// <summary>
        /// Captured in the constructor; CheckThreadId compares every later call against it, so only
        /// the constructing thread may use the connection (the finalizer path is the one
        /// exemption).
        /// </summary>
        private int _threadId;

        private IMvxSock _mvxSock;
        /// <summary>
        /// Native session handle passed by ref to every MvxSock call; replaced with a fresh value
        /// on each Connect.
        /// </summary>
        private Infrastructure.Lawson.M3.MvxSock.SERVER_ID _sid;

        /// <summary>
        /// Non-null exactly while a session is open: set only after Connect's return code passes,
        /// cleared by InternalDisconnect and by Connect's failure path.
        /// </summary>
        private string _currentMI;
        private IReadOnlyConnectionParameters _connectionParameters;
        /// <summary>
        /// Command or transaction name of the pending list, used only in error texts and ToString;
        /// reset to empty whenever the busy state returns to Zero.
        /// </summary>
        private string _currentTransaction = string.Empty;
        private BusyKind _busy;

        /// <summary>
        /// Trans means a Trans reply started with REP and more lines await Receive;
        /// AccessBeforeMore means a multi-record Access ran but More has not; AccessAfterMore means
        /// More returned true. Abort drains each differently.
        /// </summary>
        private enum BusyKind //according to the specification of MvxSock, this is more restrictive than only using a boolean busy flag...
        {
            Zero,
            Trans,
            AccessBeforeMore,
            AccessAfterMore
        }

        /// <summary>
        /// Connect always forces the value to 0 afterwards, and Ping resends whatever is stored
        /// here.
        /// </summary>
        private int _lstMaxRec = -1; //set LstMaxRec to transparently just do this once; means query all records

        /// <summary>
        /// Shared by all connections; it only matters for return code 8, which otherwise leaves the
        /// session open.
        /// </summary>
        public static bool DisconnectOnErrorFromMvxSockAccess { get; set; }

        private static long _lastConnectionNumber;
        /// <summary>
        /// Interlocked keeps numbers unique across threads; the first connection gets 1.
        /// </summary>
        private static long GetNextConnectionNumber()
        {
            return Interlocked.Increment(ref _lastConnectionNumber);
        }

        public static event NewConnectionHandler StaticOnNewConnection;

        public static event ConnectionDisposedHandler StaticOnConnectionDisposed;

        public static event ConnectionEstablishedHandler StaticOnConnectionEstablished;

        public static event ConnectionClosedHandler StaticOnConnectionClosed;

        public static event ConnectionBusyExceptionHandler StaticOnConnectionBusyException;

        protected ConnectionEstablishedHandler _onConnectionEstablished = null;
        public virtual event ConnectionEstablishedHandler OnConnectionEstablished
        {
            add { _onConnectionEstablished += value; }
            remove { _onConnectionEstablished -= value; }
        }


        protected ConnectionClosedHandler _onConnectionClosed = null;
        public virtual event ConnectionClosedHandler OnConnectionClosed
        {
            add { _onConnectionClosed += value; }
            remove { _onConnectionClosed -= value; }
        }

        protected ConnectionBusyExceptionHandler _onConnectionBusyException = null;
        public virtual event ConnectionBusyExceptionHandler OnConnectionBusyException
        {
            add { _onConnectionBusyException += value; }
            remove { _onConnectionBusyException -= value; }
        }


        public long ConnectionNumber { get; private set; }


        /// <summary>
        /// The native wrapper is picked by process bitness. The new-connection event fires last,
        /// after ConnectionNumber is assigned.
        /// </summary>
        public Connection()
        {
            _threadId = AppDomain.GetCurrentThreadId();
            //MvxSock instantiation when 64-bit platform
            if (Environment.Is64BitProcess)
                _mvxSock = new Infrastructure.Lawson.M3.MvxSock.IMvxSockImpl64();
            else
                _mvxSock = new Infrastructure.Lawson.M3.MvxSock.IMvxSockImpl();

            ConnectionNumber = GetNextConnectionNumber();

            // Default: a busy connection is drained by Abort and the new call still throws.
            PendingTransactionCheckMode = PendingTransactionCheckMode.SkipAndThrow;

            if (StaticOnNewConnection != null)
                StaticOnNewConnection(this, new ConnectionEventArgs { Connection = this });
        }

        private PendingTransactionCheckMode _pendingTransactionCheckMode;
        public PendingTransactionCheckMode PendingTransactionCheckMode
        {
            get
            {
                return _pendingTransactionCheckMode;
            }
            set
            {
                _pendingTransactionCheckMode = value;
            }
        }

        /// <summary>
        /// The finalizer runs on another thread, so it passes fromDtor to skip the thread check;
        /// exceptions are swallowed because one escaping a finalizer would end the process.
        /// </summary>
        ~Connection()
        {
            try
            {
                InternalDisconnect(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Indicates if-and-only-if a connection successfully exists, this will always work.
        /// </summary>
        public bool Connected => _currentMI != null; //it is the only way to know exactly...


        public IReadOnlyConnectionParameters ConnectionParameters { get { return _connectionParameters; } }

        /// <summary>
        /// The plain copy is wiped in finally, on success as well as failure; the inner overload
        /// additionally wipes it on failure.
        /// </summary>
        public void Connect(string host, int port, string user, SecureString pwd, string mi,
            string key = null)
        {
            string str = null;
            try
            {
                str = pwd.ToNonSecureString();
                Connect(host, port, user, str, mi, key);
            }
            finally
            {
                if (str != null)
                    str.Wipe();
            }
        }


        /// <summary>
        /// Any open session is closed first, so reconnecting raises the closed events for the old
        /// one. The password is wiped only when connecting fails and wipePassword is true; on
        /// success the caller's string is left as is.
        /// </summary>
        public void Connect(string host, int port, string user, string pwd, string mi, string key = null, bool wipePassword = true)
        {
            try
            {
                Disconnect();

                _connectionParameters = new ConnectionParameters
                {
                    Host = host,
                    Port = port,
                    User = user,
                    Mi = mi,
                    Key = key
                };

                _sid = new Infrastructure.Lawson.M3.MvxSock.SERVER_ID();

                uint rc = _mvxSock.Connect(ref _sid, host, port, user, pwd, mi, key);
                CheckRC(rc);
                // Assigned after CheckRC so Connected stays false when the native connect fails,
                // and before SetLstMaxRec because that call requires a connection.
                _currentMI = mi;

                // Forced with alwaysSetLstMaxRec because _lstMaxRec may still hold 0 from an
                // earlier session and would otherwise skip the send.
                SetLstMaxRec(false, 0, true);  //always do this after connect to set "MAXRECS" to 0 (ie, unlimited records)

                if (StaticOnConnectionEstablished != null)
                    StaticOnConnectionEstablished(this, new ConnectionEventArgs { Connection = this });
                if (_onConnectionEstablished != null)
                    _onConnectionEstablished(this, new ConnectionEventArgs { Connection = this });
            }
            catch (Exception)
            {
                if (wipePassword)
                    pwd.Wipe();
                try { InternalDisconnect(false); }
                catch (Exception) { }
                // Cleared again in case InternalDisconnect threw before it reset the field.
                _currentMI = null;
                throw;
            }
        }

        public void Connect(IConnectionParameters parameters)
        {
            Connect(parameters.Host, parameters.Port, parameters.User, parameters.Password, parameters.Mi, parameters.Key);
        }

        /// <summary>
        /// Same host and credentials, but opens the given program instead of the one in parameters.
        /// </summary>
        public void Connect(IConnectionParameters parameters, string mi)
        {
            Connect(parameters.Host, parameters.Port, parameters.User, parameters.Password, mi, parameters.Key);
        }

        /// <summary>
        /// A failing return code goes through CheckRC and so normally closes the session.
        /// </summary>
        public void SetMaxWait(uint receiveTimeoutInMS)
        {
            CheckConnected();
            uint rc = _mvxSock.SetMaxWait(ref _sid, receiveTimeoutInMS);
            CheckRC(rc);
        }


        public void Disconnect()
        {
            InternalDisconnect(false);
        }

        /// <summary>
        /// Locks on the instance so a Dispose and the finalizer cannot close the same handle twice.
        /// It does nothing when no session is open, so repeated calls are harmless. The closed
        /// events fire before _currentMI is cleared, so handlers still see Connected as true. The
        /// Close return code is ignored unless checkRc is set.
        /// </summary>
        private void InternalDisconnect(bool fromDtor, bool checkRc = false)
        {
            lock (this)
            {
                if (!fromDtor)
                {
                    CheckThreadId();
                }
                if (_currentMI != null)
                {
                    uint rc = _mvxSock.Close(ref _sid);
                    if (StaticOnConnectionClosed != null)
                        StaticOnConnectionClosed(this, new ConnectionEventArgs { Connection = this });
                    if (_onConnectionClosed != null)
                        _onConnectionClosed(this, new ConnectionEventArgs { Connection = this });
                    _currentMI = null;
                    _busy = BusyKind.Zero;
                    _currentTransaction = string.Empty;
                    if (checkRc)
                    {
                        CheckRC(rc);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a real round trip by resending the current LstMaxRec. alwaysThrowIfBusy makes a
        /// pending list throw instead of being aborted, unless the check mode is Off.
        /// </summary>
        public void Ping()
        {
            CheckConnected();
            SetLstMaxRec(true, _lstMaxRec, true);
        }

        public ushort Version()
        {
            CheckConnected();
            return _mvxSock.Version();
        }

        public bool IsBusy => (_busy != BusyKind.Zero);

        /// <summary>
        /// Public setter path: only sends when the value changes, and busy handling follows
        /// PendingTransactionCheckMode.
        /// </summary>
        public void SetLstMaxRec(int lstMaxRec)
        {
            SetLstMaxRec(false, lstMaxRec, false);
        }

        public int LstMaxRec
        {
            get
            {
                return _lstMaxRec;
            }
            set
            {
                SetLstMaxRec(value);
            }
        }


        /// <summary>
        /// The command name is padded to 15 characters, so 100 becomes "SetLstMaxRec   100". It
        /// calls _mvxSock.Trans directly, so the busy state is untouched, and it stores the new
        /// value only after the return code passes.
        /// </summary>
        private void SetLstMaxRec(bool alwaysThrowIfBusy, int lstMaxRec, bool alwaysSetLstMaxRec)
        {
            CheckConnected();
            CheckBusy(alwaysThrowIfBusy);
            if ((_lstMaxRec != lstMaxRec) || alwaysSetLstMaxRec)
            {
                string setCommand = "SetLstMaxRec   " + lstMaxRec.ToString();
                StringBuilder data = new StringBuilder(1024);
                uint cch = (uint)data.Capacity;
                uint rc = _mvxSock.Trans(ref _sid, setCommand, data, ref cch);
                CheckRC(rc);
                _lstMaxRec = lstMaxRec;
            }
        }

        /// <summary>
        /// The buffer's capacity is the maximum reply length and cch comes back as the actual
        /// length. The first 15 characters, trimmed, name the transaction in errors. A reply
        /// starting with REP marks further lines for Receive, so the state becomes Trans. Unlike
        /// Access, no busy check runs here.
        /// </summary>
        public uint Trans(string command, StringBuilder data)
        {
            CheckConnected();
            uint cch = (uint)data.Capacity;
            uint rc = _mvxSock.Trans(ref _sid, command, data, ref cch);
            CheckRC(rc, command.SmartSubString(0, 15).Trim());
            if (data.ToString(0, 3) != "REP") //no more records...
            {
                _busy = BusyKind.Zero;
                _currentTransaction = string.Empty;
            }
            else
            {
                _busy = BusyKind.Trans;
                _currentTransaction = command;
            }
            return cch;
        }

        /// <summary>
        /// Stays busy while replies still start with REP; the first other reply ends the list.
        /// </summary>
        public uint Receive(StringBuilder data)
        {
            CheckConnected();
            uint cch = (uint)data.Capacity;
            uint rc = _mvxSock.Receive(ref _sid, data, ref cch);
            CheckRC(rc);
            if (data.ToString(0, 3) != "REP")
            {
                _busy = BusyKind.Zero;
                _currentTransaction = string.Empty;
            }
            return cch;
        }

        /// <summary>
        /// No return code is checked, and the value is sent with the next Access.
        /// </summary>
        public void SetField(string fieldName, string value)
        {
            CheckConnected();
            _mvxSock.SetField(ref _sid, fieldName, value);
        }

        /// <summary>
        /// Only exactly "S" means single-record; any other value, null included, starts a list.
        /// </summary>
        public void Access(string SIMU, string transactionName, IDictionary<string, string> mapParamValue = null)
        {
            Access(SIMU == "S", transactionName, mapParamValue);
        }

        /// <summary>
        /// With a name, a pending list is checked and old input fields are cleared before the map
        /// is applied. A null name reads the next record of the running list and ignores the map.
        /// Only a named multi-record access marks the connection busy; single access leaves the
        /// state as it was.
        /// </summary>
        public void Access(bool single, string transactionName = null, IDictionary<string, string> mapParamValue = null)
        {
            CheckConnected();
            if (transactionName != null)
            {
                CheckBusy();
                _mvxSock.ClearFields(ref _sid);
            }
            else
            {
                mapParamValue = null;
            }


            if (mapParamValue != null)
            {
                foreach (var kvp in mapParamValue)
                {
                    _mvxSock.SetField(ref _sid, kvp.Key, kvp.Value);
                }
            }

            uint rc = _mvxSock.Access(ref _sid, transactionName);
            CheckRC(rc, transactionName);
            if(transactionName != null && single == false)
            {
                _busy = BusyKind.AccessBeforeMore;
                _currentTransaction = transactionName;
            }
        }

        public void Access(string transactionName = null, IDictionary<string, string> mapParamValue = null)
        {
            Access(false, transactionName, mapParamValue);
        }

        /// <summary>
        /// No return code is checked. False ends the list; true means a record was fetched, so the
        /// next step is Access with a null name.
        /// </summary>
        public bool More()
        {
            CheckConnected();
            bool retVal = _mvxSock.More(ref _sid);
            if (!retVal)
            {
                _busy = BusyKind.Zero;
                _currentTransaction = string.Empty;
            }
            else
                _busy = BusyKind.AccessAfterMore;
            return retVal;
        }


        /// <summary>
        /// Reads from the record most recently returned by Access.
        /// </summary>
        public string GetField(string fieldName)
        {
            CheckConnected();
            return _mvxSock.GetFieldW(ref _sid, fieldName);
        }

        /// <summary>
        /// Drains a record list so a new transaction can start. Before More has run it loops More
        /// then Access; after More returned true a record is already pending, so it reads first. A
        /// Trans reply list cannot be drained and throws with the state left busy. Native return
        /// codes are not checked here.
        /// </summary>
        public void Abort()
        {
            CheckThreadId();
            switch (_busy)
            {
                case BusyKind.AccessBeforeMore:
                    while (_mvxSock.More(ref _sid))
                    {
                        _mvxSock.Access(ref _sid, null);
                    }
                    break;
                case BusyKind.AccessAfterMore:
                    do
                    {
                        _mvxSock.Access(ref _sid, null);
                    } while (_mvxSock.More(ref _sid));
                    break;
                case BusyKind.Trans:
                    throw new M3MIException("Can't abort.");
                default:
                    break;
            }
            _busy = BusyKind.Zero;
        }

        /// <summary>
        /// Example result: "3/MYMI, Connected, busy=Trans, GetData", with the transaction cut to 15
        /// characters.
        /// </summary>
        public override string ToString()
        {
            string currentTransaction = _currentTransaction ?? string.Empty;
            return ConnectionNumber.ToString() + '/' + (_currentMI ?? string.Empty) + ", " + (Connected ? "Connected" : "Disconnected") + ", busy=" + _busy.ToString() + ", " + currentTransaction.Substring(0, Math.Min(currentTransaction.Length, 15));
        }

        /// <summary>
        /// The thread check sits outside the try, so wrong-thread errors skip the busy events. With
        /// mode Off nothing happens. When busy and either forced or in DisconnectAndThrow mode, it
        /// throws, closing the session first in that mode. Otherwise it aborts and then throws
        /// under SkipAndThrow, or lets the call proceed under any other mode. Every exception here,
        /// including Abort's, fires the busy events before it is rethrown.
        /// </summary>
        private void CheckBusy(bool alwaysThrowIfBusy = false)
        {
            CheckThreadId();
            try
            {
                if ((this.PendingTransactionCheckMode != PendingTransactionCheckMode.Off) && (_busy != BusyKind.Zero))
                {
                    if ((alwaysThrowIfBusy) || (this.PendingTransactionCheckMode == PendingTransactionCheckMode.DisconnectAndThrow))
                    {
                        var msg = "Another transaction was still active (" + (_currentMI ?? string.Empty) + '.' + _currentTransaction + ")";
                        if (this.PendingTransactionCheckMode == PendingTransactionCheckMode.DisconnectAndThrow)
                        {
                            Disconnect();
                            msg += "; Diconnected.";
                        }
                        throw new M3MIException(msg, M3MIExceptionKind.AnotherTransactionWasStillActive);
                    }
                    Abort();
                    if (this.PendingTransactionCheckMode == PendingTransactionCheckMode.SkipAndThrow)
                    {
                        throw new M3MIException("Another transaction was still active (" + (_currentMI ?? string.Empty) + '.' + _currentTransaction + ")", M3MIExceptionKind.AnotherTransactionWasStillActive);
                    }
                }
            }
            catch (Exception ex)
            {
                if (StaticOnConnectionBusyException != null)
                    StaticOnConnectionBusyException(this, new ConnectionBusyExceptionEventArgs { Connection = this, ex = ex });
                if (_onConnectionBusyException != null)
                    _onConnectionBusyException(this, new ConnectionBusyExceptionEventArgs { Connection = this, ex = ex });
                throw;
            }
        }

        /// <summary>
        /// MI and transaction are copied before InternalDisconnect clears them, so the thrown
        /// message still names them. An explicit transaction argument takes precedence over
        /// _currentTransaction.
        /// </summary>
        private void CheckRC(uint rc, string transaction = null)
        {
            if (rc != 0)
            {
                string currentMI = _currentMI;
                string tran = transaction ?? _currentTransaction;
                _busy = BusyKind.Zero;
                var lastErr = _mvxSock.GetLastError(ref _sid); //always do it first...
                var lastMessageId = _mvxSock.GetLastMessageID(ref _sid);
                //The docs state that insufficient authorization doesn't cause the native Disconnect within MvxSock but the .Net wrapper implementation still does a disconnect. An MVXERR_NORIGHTS error code is returned.
                if (8u != rc || DisconnectOnErrorFromMvxSockAccess) //ErrorFromMvxSockAccess
                {
                    try { InternalDisconnect(false); }
                    catch (Exception) { }
                }
                M3MIException.ThrowM3MIException(rc, lastErr, lastMessageId, tran, currentMI);
            }
        }

        /// <summary>
        /// The stack trace is appended when available; failing to read it does not stop the
        /// exception.
        /// </summary>
        private void CheckThreadId()
        {
            if (AppDomain.GetCurrentThreadId() != _threadId)
            {
                string msg = "Connection was used from a wrong thread.";
                try
                {
                    string stackTrace = Environment.StackTrace;
                    if (stackTrace != null)
                        msg = msg + Environment.NewLine + stackTrace;
                }
                catch (Exception)
                {
                }
                throw new M3MIException(msg, M3MIExceptionKind.WrongThread);
            }
        }

        /// <summary>
        /// Also clears a stale busy state, so a later reconnect starts idle.
        /// </summary>
        private void CheckConnected()
        {
            CheckThreadId();
            if (_currentMI == null)
            {
                _busy = BusyKind.Zero;
                throw new M3MIException("Not connected.", M3MIExceptionKind.NotConnected);
            }
        }

        private bool _disposed = false;
        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the first call acts, raising the disposed event before disconnecting. The finalizer
        /// may still run afterwards, but it finds no open session and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            bool dtorInvoked = !disposing;

            if (!_disposed)
            {
                _disposed = true;

                if (StaticOnConnectionDisposed != null)
                    StaticOnConnectionDisposed(this, new ConnectionEventArgs { Connection = this });

                try
                {
                    if (dtorInvoked)
                    {
                        InternalDisconnect(true);
                    }
                    else
                    {
                        Disconnect();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

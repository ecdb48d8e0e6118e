/*
 * Runs one RFC server registration against a single configured SAP gateway and forwards what it
 * receives to a local queue. The constructor resolves the host to an IPv4 address once.
 * StartServer creates, configures and starts the RFCServer, registers the notify function and
 * wires the callbacks. Each incoming function call or IDoc becomes a flat "nelrf" XML element of
 * name/value "a" children that is pushed through a queue client. Internal RFC errors queue a
 * restart on a pool thread unless the owning Server is stopping, and start and stop are serialized
 * by locking on the instance.
 */
using ZalviRo.dordelix;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Network;
using ERPConnect;
using ERPConnect.Idocs;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using NRFILTERENGINELib;
using System.IO;

namespace DradaVia
{
    /// <summary>
    /// Class that implements server that point to one Sap Host
    /// One Sap Host can have many systems
    /// </summary>
    class OneSapHostServer
    {

        /// <summary>
        /// Owning Server: supplies the logger, the fallback log directory, this machine's IP and
        /// the ServerStopping flag.
        /// </summary>
        private Server server;

        /// <summary>
        /// Set once by updateHostsIP during construction and not refreshed on restart.
        /// </summary>
        public string SapHostIP { get; set; }

        private OneSapHostConfig config;

        public OneSapHostConfig Config
        {
            get
            {
                return this.config;
            }
        }

        /// <summary>
        /// Null when no RFC server is held; StartServer treats non-null as already started, and
        /// StopServer resets it to null even when stopping throws.
        /// </summary>
        private RFCServer rfcServer { get; set; }

        /// <summary>
        /// Throws DradaViaException with CantGetSapServerIP if the host cannot be resolved, so no
        /// instance is created for that host.
        /// </summary>
        public OneSapHostServer(Server server, OneSapHostConfig oneSapHostConfig)
        {
            this.server = server;
            this.config = oneSapHostConfig;

            this.updateHostsIP();
        }

        public void StartServer()
        {
            StartServer(false);
        }

        public void StartServer(bool restart)
        {
            // Locks the same instance as StopServer, so a restart from a pool thread cannot
            // interleave with a stop.
            lock (this)
            {
                try
                {
                    if (restart)
                    {
                        this.StopServer();
                    }

                    // Without restart, a call while a server is held returns here and changes
                    // nothing.
                    if (this.rfcServer != null)
                    {
                        return;
                    }

                    // The gateway service comes from the two-digit system number, e.g.
                    // SystemNumber 5 gives "sapgw05".
                    this.rfcServer = new RFCServer(config.Host, "sapgw" + config.SystemNumber.ToString("00"), this.config.ServerName);

                    // local server options
                    string _logDir = config.LogDir;

                    // Log directory precedence: the host's own LogDir, then Config.LogDir; blank
                    // counts as empty, and if both are empty the RFC server's LogDir is left
                    // unset.
                    _logDir = Converter.EmptyStringIfNull(_logDir).Trim();

                    if (_logDir == String.Empty)
                    {
                        _logDir = Converter.EmptyStringIfNull(server.Config.LogDir).Trim();
                    }

                    if (String.Empty != _logDir)
                    {
                        this.rfcServer.LogDir = _logDir;
                    }

                    // IDoc server options
                    this.rfcServer.CanReceiveIdocs = this.config.IDocServer;


                    // events
                    this.rfcServer.IncomingCall += new RFCServer.OnIncomingCall(Server_IncomingCall);
                    // Errors reported here lead to a queued restart, see Server_InternalException.
                    this.rfcServer.InternalException += new RFCServer.OnInternalException(Server_InternalException);
                    this.rfcServer.TRFCCheckTID += new RFCServer.OnTRFCCheckTID(Server_TRFCCheckTID);

                    this.rfcServer.Reconnected += new RFCServer.OnReconnected(this.rfcServer_Reconnected);

                    this.rfcServer.IncomingIdoc += new RFCServer.OnIncomingIdoc(this.rfcServer_IncomingIdoc);
                    // register our RFM

                    RFCServerFunction zFunctionCall = this.rfcServer.RegisteredFunctions.Add("ZZ_ZALVIRO_QUAVEVIO_NOTIFY");
                    // The function and parameter names must match those checked in
                    // doBackgroundWork, which reads I_EVENTID as int and I_DATA as string.
                    zFunctionCall.Imports.Add("I_EVENTID", RFCTYPE.RFCTYPE_INT);
                    zFunctionCall.Imports.Add("I_DATA", RFCTYPE.RFCTYPE_STRING);

                    // start...
                    this.rfcServer.Start();

                    // Inform Windows that the application is running
                    this.server.Logger.WriteEvent(1, "Server Started; " + ToString(), EventLogEntryType.Information, true);

                    return;
                }
                catch (Exception _ex)
                {
                    // Start failures are logged and not rethrown; if the failure came after the
                    // RFCServer was built, rfcServer stays set and a later StartServer without
                    // restart returns early.
                    this.server.Logger.WriteEvent(2, _ex.Message + "; " + ToString(), EventLogEntryType.Error, true);
                }
            }
        }

        private void rfcServer_Reconnected(RFCServer Sender)
        {
        }

        /// <summary>
        /// WaitCallBack allows to stop the server from a thread 
        /// because the Server.stop would otherwise (callback of server reconnection) now allow the stop to terminate and so block
        /// </summary>
        /// <param name="state"></param>
        public void StopServerWaitCallback(object state)
        {
            this.StopServer();
        }

        public void StopServer()
        {
            lock (this)
            {
                if (this.rfcServer != null)
                {
                    try
                    {
                        // If the server was not running when stopping began, ERPExceptions from
                        // Stop are retried up to 20 times 3 s apart, after which the loop just
                        // ends; if it was running, the first ERPException is logged and rethrown.
                        int _timeoutIndex = 20;
                        bool _isRunning = this.rfcServer.IsRunning;
                        while (_timeoutIndex > 0)
                        {
                            try
                            {
                                this.rfcServer.Stop();
                                this.server.Logger.WriteEvent(3, "Server Stopped; " + ToString(), EventLogEntryType.Information, true);
                                // Zero ends the loop after a successful stop.
                                _timeoutIndex = 0;
                            }
                            catch(ERPException _erpEx)
                            {
                                this.server.Logger.WriteEvent(44, _erpEx.Message + "; " + ToString(), EventLogEntryType.Error, true);

                                if (_isRunning)
                                {
                                    throw;
                                }

                                if (_timeoutIndex <= 0)
                                {
                                    throw;
                                }

                                Thread.Sleep(3000);
                                _timeoutIndex = _timeoutIndex - 1;
                            }
                            catch (Exception _ex)
                            {
                                this.server.Logger.WriteEvent(4, _ex.Message + "; " + ToString(), EventLogEntryType.Error, true);
                                throw;
                            }
                        }
                    }
                    finally
                    {
                        // Runs on success and on rethrow, so the next StartServer always builds a
                        // new RFCServer.
                        this.rfcServer = null;
                    }
                }
            }
        }

        private void Server_TRFCCheckTID(RFCServer Sender, string TID, ref bool OK)
        {
            // Accepts every transaction ID without recording it.
            OK = true;
        }

        private void Server_InternalException(RFCServer Sender, Exception e)
        {
            try
            {
                // Logging failures are swallowed so the restart step below still runs.
                this.server.Logger.WriteEvent(5, e.Message + "; " + ToString(), EventLogEntryType.Error, true);
            }
            catch
            {
            }

            try
            {
                // Skipped while Server.Stop or a Server restart is in progress, so a restart does
                // not undo a stop.
                if (!this.server.ServerStopping)
                {
                    // The restart runs on a pool thread, because stopping from this callback
                    // thread would block.
                    ThreadPool.QueueUserWorkItem(state => this.StartServer(true));
                }
            }
            catch (Exception _ex)
            {
                this.server.Logger.WriteEvent(6, _ex.Message + "; " + ToString(), EventLogEntryType.Error, true);
            }
        }

        private void addA(XmlDocument doc, XmlElement nerlf, string name, string value)
        {

            // Builds one a element with attributes n=name and v1=value; because values go into
            // attributes, the XML writer escapes them.
            XmlElement _aElement = doc.CreateElement("a");
            XmlAttribute _nAttribute = doc.CreateAttribute("n");
            _nAttribute.Value = name;
            _aElement.Attributes.Append(_nAttribute);

            XmlAttribute _v1Attribute = doc.CreateAttribute("v1");
            _v1Attribute.Value = value;
            _aElement.Attributes.Append(_v1Attribute);
            nerlf.AppendChild(_aElement);

        }

        private void Server_IncomingCall(RFCServer Sender, RFCServerFunction CalledFunction)
        {
            // Runs synchronously on the RFC server's callback thread; an exception rethrown there
            // propagates into the RFC server's event call.
            doBackgroundWork(CalledFunction);
        }


        private void rfcServer_IncomingIdoc(RFCServer Sender, Idoc idoc)
        {
            doBackgroundIDocWork(idoc);
        }

        public void doBackgroundWork(object state)
        {
            try
            {
                // parameter always passed, so cast it...
                RFCServerFunction Function = (RFCServerFunction)state;

                // check function name
                if (Function.FunctionName == "ZZ_ZALVIRO_QUAVEVIO_NOTIFY")
                {
                    // get the params
                    int _id = (int)Function.Imports["I_EVENTID"].ParamValue;
                    String _data = (String)Function.Imports["I_DATA"].ParamValue;

                    // Example: event 12 with data "x" on system 0 yields a nelrf element with
                    // a-children _type, _ip, _time, sapserver, sapsystem "00", id "12" and data
                    // "x".
                    XmlDocument _xmlDoc = new XmlDocument();
                    XmlElement _nelrfElement = _xmlDoc.CreateElement("nelrf");

                    // create nelrf xml
                    this.addA(_xmlDoc, _nelrfElement, "_type", config.FilterName);
                    this.addA(_xmlDoc, _nelrfElement, "_ip", this.server.ServerIP);
                    // Local time to the second, with no time zone recorded.
                    this.addA(_xmlDoc, _nelrfElement, "_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    this.addA(_xmlDoc, _nelrfElement, "sapserver", this.SapHostIP);
                    this.addA(_xmlDoc, _nelrfElement, "sapsystem", config.SystemNumber.ToString("00"));

                    this.addA(_xmlDoc, _nelrfElement, "id", _id.ToString());
                    this.addA(_xmlDoc, _nelrfElement, "data", _data);

                    _xmlDoc.AppendChild(_nelrfElement);

                    // A new queue client is created per call, and the whole element is sent as one
                    // XML string.
                    NRNQueueClientX nrnClient = new NRFILTERENGINELib.NRNQueueClientX();
                    nrnClient.Add(_xmlDoc.InnerXml);

                }
                else
                {
                    // Unknown function names take the same log-and-rethrow path as other failures.
                    throw new ERPException("Function unknown");
                }

            }
            catch (Exception _ex)
            {
                this.server.Logger.WriteEvent(7, _ex.Message + "; " + ToString(), EventLogEntryType.Error, true);
                throw;
            }
        }

        public void doBackgroundIDocWork(object state)
        {
            try
            {
                // parameter always passed, so cast it...
                Idoc idoc = (Idoc)state;

                StringBuilder sb = new StringBuilder();
                using (StringWriter w = new StringWriter(sb))
                {
                    // The IDoc's XML is carried as the data attribute's string value, so it
                    // arrives escaped.
                    idoc.SaveXMLData(w);
                }

                XmlDocument _xmlDoc = new XmlDocument();
                XmlElement _nelrfElement = _xmlDoc.CreateElement("nelrf");

                    // create nelrf xml
                    this.addA(_xmlDoc, _nelrfElement, "_type", config.FilterName);
                    this.addA(_xmlDoc, _nelrfElement, "_ip", this.server.ServerIP);
                    this.addA(_xmlDoc, _nelrfElement, "_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    this.addA(_xmlDoc, _nelrfElement, "sapserver", this.SapHostIP);
                    this.addA(_xmlDoc, _nelrfElement, "sapsystem", config.SystemNumber.ToString("00"));

                    // IDocs carry no event id, so "0" fills the id slot to keep the same attribute
                    // set as function calls.
                    this.addA(_xmlDoc, _nelrfElement, "id", "0");
                    this.addA(_xmlDoc, _nelrfElement, "data", sb.ToString());

                    _xmlDoc.AppendChild(_nelrfElement);

                    NRNQueueClientX nrnClient = new NRFILTERENGINELib.NRNQueueClientX();
                    nrnClient.Add(_xmlDoc.InnerXml);

                }

                
            catch (Exception _ex)
            {
                // Shares event id 7 with doBackgroundWork failures.
                this.server.Logger.WriteEvent(7, _ex.Message + "; " + ToString(), EventLogEntryType.Error, true);
                throw;
            }
        }


        private void updateHostsIP()
        {
            try
            {

                // Resolves config.Host once; any failure becomes a DradaViaException with
                // CantGetSapServerIP and keeps the original as the inner exception.
                this.SapHostIP = Helpers.GetFirstIPV4Address(this.config.Host);
            }
            catch (Exception _ex)
            {
                throw new DradaViaException(_ex.Message, _ex, DradaViaExceptionEnum.CantGetSapServerIP);
            }
        }
        public override string ToString()
        {
            // Appended to every log entry to identify the host, e.g. "SapHost=[h],
            // SystemNumber=[00], IP=[...], ServerName=[...]".
            return "SapHost=[" + this.config.Host + "], SystemNumber=[" + this.config.SystemNumber.ToString("00") + "], IP=[" + this.SapHostIP + "], ServerName=[" + this.config.ServerName + "]";
        }
    }
}

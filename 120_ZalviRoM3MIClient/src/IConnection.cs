/*
 * Defines one client connection. It connects from separate values, from an IConnectionParameters,
 * or from parameters plus an mi string. Work is sent either as raw text through Trans and Receive,
 * or by setting fields, calling Access, then stepping with More and reading with GetField. Events
 * report connect, close and busy errors. Because the interface extends IDisposable, callers
 * release a connection with Dispose, which CacheableConnection overrides to keep a cached one
 * open.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace ZalviRo.M3.MI.Client
{
  public interface IConnection : IDisposable
  {
    event ConnectionEstablishedHandler OnConnectionEstablished;
    event ConnectionClosedHandler OnConnectionClosed;
    event ConnectionBusyExceptionHandler OnConnectionBusyException;

    long ConnectionNumber { get; }

    bool Connected { get; }
    IReadOnlyConnectionParameters ConnectionParameters { get; }
    PendingTransactionCheckMode PendingTransactionCheckMode { get; set; }

    void Connect(string host, int port, string user, SecureString pwd, string mi, string key = null);
    /// <summary>
    /// The plain-string overload adds wipePassword, which defaults to true; the SecureString
    /// overload has no such flag.
    /// </summary>
    void Connect(string host, int port, string user, string pwd, string mi, string key = null, bool wipePassword = true);
    void Connect(IConnectionParameters parameters);
    void Connect(IConnectionParameters parameters, string mi);
    void SetMaxWait(uint receiveTimeoutInMS);
    void Disconnect();
    void Ping();

    ushort Version();

    bool IsBusy { get; }

    void SetLstMaxRec(int lstMaxRec);
    int LstMaxRec { get; set; }

    uint Trans(string command, StringBuilder data);

    uint Receive(StringBuilder data);

    void SetField(string fieldName, string value);

    void Access(string SIMU,
        string transactionName,
        IDictionary<string, string> mapParamValue = null);

    //To Access/execute a transaction
    void Access(bool single,
        string transactionName = null,
        IDictionary<string, string> mapParamValue = null);

    //To Access/execute a transaction
    void Access(string transactionName = null,
        IDictionary<string, string> mapParamValue = null);

    bool More();

    string GetField(string fieldName);

    void Abort();

    string ToString();
  }
}

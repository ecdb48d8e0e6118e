/*
 * Wraps an IRowsProvider2 so that streaming its object[] rows stops once the HTTP response reports
 * that the client has gone. AsEnumerable pulls rows lazily from the inner provider and checks
 * HttpResponse.IsClientConnected before yielding each one. On a disconnect it writes a debug trace
 * and raises OnClientDisconnected. It then either throws or just ends the sequence, depending on
 * ThrowWhenClientIsDisconnected. Fields passes straight through, and Dispose releases the inner
 * provider once.
 */
using ZalviRo.MS.OData.Metadata;
using System;
using System.Collections.Generic;
using System.Web;

namespace BelmeZa.OData.Data
{
    internal class RowsProvider2WithClientConnectedCheck : ZalviRo.MS.OData.Data.IRowsProvider2, IDisposable
    {
        internal class ClientDisconnectedEventArgs : EventArgs
        {
        }
        internal delegate void OnClientDisconnectedEventHandler(object sender, ClientDisconnectedEventArgs e);
        internal event OnClientDisconnectedEventHandler OnClientDisconnected;

        /// <summary>
        /// When true, a disconnect surfaces as OperationCanceledException. When false, which is the
        /// default for a bool, the row sequence simply ends early and the caller sees a shorter
        /// result.
        /// </summary>
        public bool ThrowWhenClientIsDisconnected { get; set; }
        private HttpResponse _response;
        private ZalviRo.MS.OData.Data.IRowsProvider2 _rowsProvider2;
        private bool _disposed;

        public RowsProvider2WithClientConnectedCheck(ZalviRo.MS.OData.Data.IRowsProvider2 rowsProvider2, HttpResponse response)
        {
            _response = response;
            _rowsProvider2 = rowsProvider2;
        }

        public ZalviRo.MS.OData.Metadata.IFieldInfo[] Fields
        {
            get { return _rowsProvider2.Fields; }
        }

        public IEnumerable<object[]> AsEnumerable()
        {
            foreach (var row in _rowsProvider2.AsEnumerable())
            {
                // The check runs after the inner provider has already produced the row, so that
                // row is dropped rather than sent.
                if (!_response.IsClientConnected)
                {
                    ZalviRo.Core.Win32.Kernel.OutputDebugString("RowsProvider2WithClientConnectedCheck.AsEnumerable() stopping (ThrowWhenClientIsDisconnected=" + ThrowWhenClientIsDisconnected.ToString() + ") because _response.IsClientConnected is false." + Environment.NewLine);
                    if (OnClientDisconnected != null)
                    {
                        // Subscribers are notified before the throw-or-break decision, so they
                        // hear of the disconnect in both modes.
                        OnClientDisconnected(this, new ClientDisconnectedEventArgs());
                    }
                    if (ThrowWhenClientIsDisconnected)
                    {
                        throw new OperationCanceledException("Operation cancelled because the http client has disconnected.");
                    }

                    break;
                }

                yield return row;
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                if (_rowsProvider2 != null)
                {
                    // NOTE: Disposing the rows provider will hi SQL server to kill the request if (!_response.IsClientConnected) becomes true.
                    _rowsProvider2.Dispose();
                    // The field is cleared so the inner provider is disposed only once, even if
                    // Dispose runs again.
                    _rowsProvider2 = null;
                }
            }
        }
    }
}

/*
 * Same client-connected guard as the IRowsProvider2 wrapper, here around an IRowsProvider whose
 * rows are string arrays. Each row pulled from the inner provider is yielded only while
 * HttpResponse.IsClientConnected is true. On a disconnect the code traces, raises
 * OnClientDisconnected, and then either throws OperationCanceledException or stops enumerating
 * quietly, depending on ThrowWhenClientIsDisconnected. Disposal releases the wrapped provider a
 * single time.
 */
using ZalviRo.MS.OData.Metadata;
using System;
using System.Collections.Generic;
using System.Web;

namespace BelmeZa.OData.Data
{
    internal class RowsProviderWithClientConnectedCheck : ZalviRo.MS.OData.Data.IRowsProvider, IDisposable
    {
        internal class ClientDisconnectedEventArgs : EventArgs
        {
        }
        internal delegate void OnClientDisconnectedEventHandler(object sender, ClientDisconnectedEventArgs e);
        internal event OnClientDisconnectedEventHandler OnClientDisconnected;

        /// <summary>
        /// Defaults to false, meaning a disconnected client yields a truncated but otherwise normal
        /// sequence instead of an exception.
        /// </summary>
        public bool ThrowWhenClientIsDisconnected { get; set; }
        private HttpResponse _response;
        private ZalviRo.MS.OData.Data.IRowsProvider _rowsProvider;
        private bool _disposed;

        public RowsProviderWithClientConnectedCheck(ZalviRo.MS.OData.Data.IRowsProvider rowsProvider, HttpResponse response)
        {
            _response = response;
            _rowsProvider = rowsProvider;
        }

        public ZalviRo.MS.OData.Metadata.IFieldInfo[] Fields
        {
            get { return _rowsProvider.Fields; }
        }

        public IEnumerable<string[]> AsEnumerable()
        {
            foreach (var row in _rowsProvider.AsEnumerable())
            {
                // The row already fetched from the inner provider is discarded when this check
                // fails.
                if (!_response.IsClientConnected)
                {
                    ZalviRo.Core.Win32.Kernel.OutputDebugString("RowsProviderWithClientConnectedCheck.AsEnumerable() stopping (ThrowWhenClientIsDisconnected=" + ThrowWhenClientIsDisconnected.ToString() + ") because _response.IsClientConnected is false." + Environment.NewLine);
                    if (OnClientDisconnected != null)
                    {
                        // Raised before throwing or breaking, so handlers run whichever mode is
                        // set.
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

                if (_rowsProvider != null)
                {
                    // NOTE: Disposing the rows provider will hi SQL server to kill the request if (!_response.IsClientConnected) becomes true.
                    _rowsProvider.Dispose();
                    // Nulling the reference makes a second Dispose skip the inner provider even
                    // without the _disposed flag.
                    _rowsProvider = null;
                }
            }
        }
    }
}

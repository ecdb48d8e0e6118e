using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using System.Web;
using ZalviRo.Core.Win32;
using ZalviRo.Core;

namespace BelmeZa.OData.Data
{
	/// <summary>
	/// Wrapper around IRowsProvider, it will callback a event if the client has disconnected.
	/// </summary>
	internal class RowsProviderWithClientConnectedCheck : IRowsProvider, IDisposable
	{
		/// <summary>
		/// When true a disconnect surfaces as OperationCanceledException after the event fires;
		/// when false enumeration just ends early, so callers cannot tell a cut-short result from a
		/// complete one.
		/// </summary>
		public bool ThrowWhenClientIsDisconnected{ get; set; }
		internal class ClientDisconnectedEventArgs : EventArgs
		{
		}
		internal delegate void OnClientDisconnectedEventHandler(object sender, ClientDisconnectedEventArgs e);
		internal event OnClientDisconnectedEventHandler OnClientDisconnected;
		private HttpResponse _response;
		private IRowsProvider _rowsProvider;
		public RowsProviderWithClientConnectedCheck(IRowsProvider rowsProvider, HttpResponse response)
		{
			_response = response;
			_rowsProvider = rowsProvider;
		}
		public IFieldInfo[] Fields
		{
			get
			{
				return _rowsProvider.Fields;
			}
		}
		public IEnumerable<string[]> AsEnumerable()
		{
			foreach (var row in _rowsProvider.AsEnumerable())
			{
				// The connection is checked before each row is yielded, so the row already fetched
				// at disconnect is dropped and nothing more is read from the inner provider.
				if (_response.IsClientConnected == false)
				{
					Kernel.OutputDebugString("RowsProviderWithClientConnectedCheck.AsEnumerable() stopping (ThrowWhenClientIsDisconnected="+ThrowWhenClientIsDisconnected+") because _response.IsClientConnected is false." + Environment.NewLine);
					if (OnClientDisconnected != null)
					{
						// The event always fires before any throw, so subscribers are notified in
						// both modes.
						OnClientDisconnected(this, new ClientDisconnectedEventArgs());
					}
					if (ThrowWhenClientIsDisconnected)
					{
						throw new OperationCanceledException("Operation cancelled because the http client has disconnected.");
					}
					// Having found the client has disconnected, do nothing further (it's possible the caller won't realise that we've come to the end (not all rows had been sent) and could cause other issues.
					yield break;
				}
				yield return row;
			}
		}
		private bool _disposed;
		/// <summary>
		/// Disposing twice is a no-op; after disposal Fields and AsEnumerable would fail because
		/// the inner provider is released.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				// release managed resources
				if (_rowsProvider != null)
				{
					_rowsProvider.Dispose();
					_rowsProvider = null;
				}
			}
		}
	}
}

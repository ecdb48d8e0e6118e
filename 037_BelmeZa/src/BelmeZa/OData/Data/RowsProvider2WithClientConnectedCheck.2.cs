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
	/// Wrapper around IRowsProvider2, it will callback a event if the client has disconnected.
	/// </summary>
	internal class RowsProvider2WithClientConnectedCheck : IRowsProvider2, IDisposable
	{
		/// <summary>
		/// Same contract as RowsProviderWithClientConnectedCheck, but rows are object arrays from
		/// IRowsProvider2: true means throw OperationCanceledException on disconnect, false means
		/// stop silently.
		/// </summary>
		public bool ThrowWhenClientIsDisconnected{ get; set; }
		internal class ClientDisconnectedEventArgs : EventArgs
		{
		}
		internal delegate void OnClientDisconnectedEventHandler(object sender, ClientDisconnectedEventArgs e);
		internal event OnClientDisconnectedEventHandler OnClientDisconnected;
		private HttpResponse _response;
		private IRowsProvider2 _rowsProvider2;
		public RowsProvider2WithClientConnectedCheck(IRowsProvider2 rowsProvider2, HttpResponse response)
		{
			_response = response;
			_rowsProvider2 = rowsProvider2;
		}
		public IFieldInfo[] Fields
		{
			get
			{
				return _rowsProvider2.Fields;
			}
		}
		public IEnumerable<object[]> AsEnumerable()
		{
			foreach (var row in _rowsProvider2.AsEnumerable())
			{
				// Checked before yielding each row; the row read when the client is found gone is
				// never returned.
				if (_response.IsClientConnected == false)
				{
					Kernel.OutputDebugString("RowsProvider2WithClientConnectedCheck.AsEnumerable() stopping (ThrowWhenClientIsDisconnected=" + ThrowWhenClientIsDisconnected + ") because _response.IsClientConnected is false." + Environment.NewLine);
					if (OnClientDisconnected != null)
					{
						// Subscribers are told of the disconnect before the optional throw,
						// whatever ThrowWhenClientIsDisconnected holds.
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
		/// Only the first call disposes the wrapped provider; it is then set to null, so later use
		/// of this wrapper fails.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				// release managed resources
				if (_rowsProvider2 != null)
				{
					_rowsProvider2.Dispose();
					_rowsProvider2 = null;
				}
			}
		}
	}
}

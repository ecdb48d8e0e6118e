using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ZalviRo.SqlCells.Wrapper
{
	public partial class CellHolder : System.IDisposable, ICloneable
	{
		private bool m_autoDelete;

		private unsafe clSQLCell* m_pCell;
	
		//  Note that SWIG detects any method named 'ToString' and creates a toString JNI method
		//  for it, but does not link the method properly.
		public string ASSTRING;

		private unsafe clSQLCell* GetclSQLCell()
		{
			return ((this).m_pCell);
		}

		private void SetAutoDelete([MarshalAs(UnmanagedType.U1)] bool b)
		{
			m_autoDelete = b;
		}

		/// <summary>
		/// Hands the native cell to the caller and leaves this holder empty, so its own cleanup no
		/// longer sees that pointer.
		/// </summary>
		private unsafe clSQLCell* Detach()
		{
			clSQLCell* pCell;

			//  The following lines must be exactly as is, with the intermediate
			//  Temp variable, since the old pointer is set to NULL _before_ the
			//  Delete call is made.
			clSQLCell* Temp = ((this).m_pCell);
			(this).m_pCell = (clSQLCell*) 0;
			pCell = Temp;

			return pCell;
		}

		// Private Methods
		private void Dispose_()
		{
			Finalize_();
		}

		private void Finalize_()
		{
			freeCellIfNeeded();
		}

		/// <summary>
		/// Both branches end in freeCellIfNeeded; the disposing flag only chooses the path taken.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Dispose_();
			}
			else
			{
				//  finalization code here
				Finalize_();
			}
		}

		private unsafe void checkNullCell(char* Where)
		{
			checkNullCell(this, Where);
		}

		// Public Properties
		public string ClassName
		{
			get
			{
				// A holder without a cell reports a null class name instead of asking the cell for
				// one.
				return IsNull() ? null : GetClassName();
			}
		}

		public bool AutoDelete
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_autoDelete;
			}
		}

		public void Dispose()
		{
			// disposing will be true because the user called the Dispose() method
			Dispose(true);

			// The cell has already been handled, so the finalizer need not run again; KeepAlive
			// keeps this object reachable until this point.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

	};

}

/*
 * Win32Exception whose Message puts the native error code and HResult, each in decimal and
 * eight-digit hex, before the base message; FromWin32Exception copies a framework exception and
 * keeps its native code for that text.
 */
using System;
using System.ComponentModel;

namespace ZalviRo.Core.Exceptions
{
	// --------------------------------------------------
	public class Win32Exception : System.ComponentModel.Win32Exception
	{
		// --------------------------------------------------
		int? _nativeErrorCode = null;

		// --------------------------------------------------
		public override string Message
		{
			get
			{

				string msg = string.Empty;

				int nativeErrorCode;
				// _nativeErrorCode is set only by FromWin32Exception; otherwise the base's code is
				// used.
				if(_nativeErrorCode.HasValue)
					nativeErrorCode = _nativeErrorCode.Value;
				else
					nativeErrorCode = this.NativeErrorCode;
				if (nativeErrorCode != 0)
				{
					int val = nativeErrorCode;
					string val2 = "0x" + nativeErrorCode.ToString("X8");
					msg += "Native Code=" + val.ToString() + " (" + val2 + ")";
				}

				// Example: code 5 with HResult -2147467259 yields "Native Code=5 (0x00000005):
				// hr=-2147467259 (0x80004005): " plus the base message; a zero value is left out.
				if (this.HResult != 0)
				{
					if(!string.IsNullOrWhiteSpace(msg))
						msg += ": ";
					string val0 = this.HResult.ToString();
					string val1 = "0x" + this.HResult.ToString("X8");
					msg += "hr=" + val0 + " (" + val1 + ")";
				}
				if (!string.IsNullOrWhiteSpace(msg))
					msg += ": ";
				msg += base.Message;

				return msg;
			}
		}

		// --------------------------------------------------
		public Win32Exception()
		{
		}

		public Win32Exception(int error) : base(error)
		{
		}

		public Win32Exception(string message) : base(message)
		{
		}

		public Win32Exception(int error, string message) : base(error, message)
		{
		}

		public Win32Exception(string message, Exception innerException) : base(message, innerException)
		{
		}

		// --------------------------------------------------
		public static Win32Exception FromWin32Exception(System.ComponentModel.Win32Exception ex)
		{
			var w = new Win32Exception(ex.Message, ex.InnerException);
			// Only Message reads this; NativeErrorCode still returns the base value.
			w._nativeErrorCode = ex.NativeErrorCode;
			return w;
		}
	}
}

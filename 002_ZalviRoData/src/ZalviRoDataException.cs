/*
 * Defines the data-layer exception, which passes a message, an optional inner exception and a kind
 * to the generic base, and a helper that throws one for an unexpected path.
 */
using System;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.Data {
	/// <summary>
	/// Data-layer exception that carries a ZalviRoDataExceptionEnum kind; constructors without a
	/// kind use Generic.
	/// </summary>
	public class ZalviRoDataException : ZalviRo.dordelix.ZalviRoException<
		ZalviRoDataExceptionEnum> {

		public ZalviRoDataException(string msg, 
			ZalviRoDataExceptionEnum type) : base(msg, null, type) {
		}

		public ZalviRoDataException(string msg) : base(msg, null,
			ZalviRoDataExceptionEnum.Generic) {
		}

		public ZalviRoDataException(string msg, Exception innerException,
			ZalviRoDataExceptionEnum type) : base(msg, innerException, type) {
		}
		public ZalviRoDataException(string msg, Exception innerException) : base(msg, innerException,
			ZalviRoDataExceptionEnum.Generic) {
		}






		/// <summary>
		/// Always throws; the path appears in brackets in the message and the kind is Generic.
		/// </summary>
		public static void ThrowUnexpectedPath(string path) {
			ZalviRoDataException cnde = new ZalviRoDataException(
				"Unexpected path [" + path + "]");

			throw cnde;
		}
	}
}

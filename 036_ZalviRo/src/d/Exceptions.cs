/*
 * Declares a serializable exception that carries a second "nested" exception next to the usual
 * inner exception. It prints both exceptions in a framed report and keeps the nested one through
 * serialization. The rest of the file declares fixed-size sequential structs marked
 * NativeCppClass. Each struct has one long or int field, and its StructLayout Size sets the byte
 * count the runtime reserves for it. CellHolder keeps a clSQLCell pointer, so clSQLCell is the one
 * struct here that managed wrapper code uses directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Security;

namespace d
{
	/// <summary>
	/// The Serializable attribute works with the protected constructor and GetObjectData below, so
	/// the nested exception survives a serialize and deserialize round trip.
	/// </summary>
	[Serializable()]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// This is kept apart from Exception.InnerException, so one instance can report two
		/// unrelated failures.
		/// </summary>
		private Exception m_nestedException;

		 /// <summary>
		 /// This is the deserialization path. The base constructor restores the message and inner
		 /// exception, then the nested exception is read under the key "NestedException". That key
		 /// must match the one GetObjectData writes, or GetValue throws a SerializationException.
		 /// </summary>
		 protected ModuleLoadExceptionHandlerException(
		 		SerializationInfo info,
		 		StreamingContext context) : base(info, context)
		 {
		 	m_nestedException = (Exception) info.GetValue("NestedException", typeof(Exception));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The placeholders are {0} for the runtime type, {1} for the message, {2} for the inner
		/// exception text and {3} for the nested text. With no inner exception, the primary block
		/// is printed empty but its start and end markers still appear.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
		/// <summary>
		/// The message and inner exception go to the base Exception, and the nested exception goes
		/// through the property setter.
		/// </summary>
		public ModuleLoadExceptionHandlerException (string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			this.NestedException = nestedException;
		}

		public Exception NestedException
		{
			get
			{
				return m_nestedException;
			}
			set
			{
				m_nestedException = value;
			}
		}

		/// <summary>
		/// A null inner or nested exception becomes an empty string before formatting, so the
		/// report always has all four sections.
		/// </summary>
		public override string ToString()
		{
			string innerText = InnerException != null ? InnerException.ToString() : String.Empty;
			string nestedText = NestedException != null ? NestedException.ToString() : String.Empty;
			string result = String.Format(
				ModuleLoadExceptionHandlerException.formatString,
				GetType(),
				Message ?? String.Empty,
				innerText ?? String.Empty,
				nestedText ?? String.Empty);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The base state is written first, then the nested exception. Because the declared type is
		/// Exception, a null nested value is stored too and comes back as null on deserialization.
		/// </summary>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(Exception));
			GC.KeepAlive(this);
		}
	}

}

/// <summary>
/// Size makes this struct 30 bytes even though its only field is an 8-byte long, and the runtime
/// pads the remainder. UnsafeValueType flags the type as holding a buffer that might overflow.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 30)]
[UnsafeValueType]
[NativeCppClass]
struct LongRecord30
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 33)]
[NativeCppClass]
[UnsafeValueType]
struct LongRecord33
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 34)]
[NativeCppClass]
[UnsafeValueType]
struct LongRecord34
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
struct LongRecord36
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 45)]
[UnsafeValueType]
[NativeCppClass]
struct LongRecord45
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 49)]
[UnsafeValueType]
[NativeCppClass]
struct LongRecord49
{
	long data;
};

/// <summary>
/// The int-field variants work the same way: for example, IntRecord20 pads one 4-byte field out to
/// 20 bytes.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
struct IntRecord20
{
	int data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
struct IntRecord28
{
	int data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
struct IntRecord36
{
	int data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
struct IntRecord44
{
	int data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
struct IntRecord12
{
	int data;
};

/// <summary>
/// From here the structs carry names of native types. Each one still holds one field, and its Size
/// attribute alone decides how many bytes a value of it occupies.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct AFX_EXCEPTION_LINK
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct AFX_MAINTAIN_STATE2
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 264)]
[UnsafeValueType]
[NativeCppClass]
struct AFX_MODULE_STATE
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
struct LongRecord24
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 376)]
[NativeCppClass]
struct CZalviRoSqlCellsWrapperApp
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 128)]
[NativeCppClass]
struct CDynLinkLibrary
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct CException
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
struct CObArray
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
struct CObject
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
struct CRuntimeClass
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct CSimpleList
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct LongRecord16
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct LongRecord16Second
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 376)]
[NativeCppClass]
struct CWinApp
{
	long data;
};

/// <summary>
/// Here Size 4 equals the int field, so no padding is added.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
struct HINSTANCE__
{
	int data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct PostDllMain
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 264)]
[NativeCppClass]
[UnsafeValueType]
struct SSException
{
	long data;
};

/// <summary>
/// A single 4-byte int is padded to the declared 16 bytes.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
struct _GUID
{
	int data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
struct _RTL_CRITICAL_SECTION
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
struct _bstr_t
{
	long data;

	/// <summary>
	/// Data_t has its own 24-byte layout, separate from the enclosing 8-byte _bstr_t. Nesting only
	/// scopes the name and adds nothing to the outer struct's size.
	/// </summary>
	[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	internal struct Data_t
	{
		long data;
	};
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
struct _com_error
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
struct clObArray
{
	long data;
};

/// <summary>
/// This is the only public struct here; the others default to internal. CLSCompliant(false) marks
/// it as outside the CLS surface, since CellHolder exposes it only through unsafe pointers.
/// </summary>
[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[CLSCompliant(false)]
public struct clSQLCell
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
struct clSQLCellAsIs
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
struct clSQLCellList
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
struct clSQLColumnPath
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
struct clSQLIdentifier2
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
struct clSQLSelectElementWithAlias
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
struct clSQLTablePathBase
{
	long data;
};

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
struct LongRecord8
{
	long data;
};

namespace d
{
	/// <summary>
	/// This struct is declared inside namespace d, unlike the global structs above, and reserves 8
	/// bytes.
	/// </summary>
	[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	struct LanguageSupport
	{
		long data;
	};
}

/*
 * Declares three sealed internal types that differ only in name. Each derives from jAv and adds
 * nothing of its own, so every constructor hands its code, its message and an optional inner
 * exception straight to the matching base constructor.
 */
using System;
using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using StructLayoutAttribute = System.Runtime.InteropServices.StructLayoutAttribute;
using LayoutKind = System.Runtime.InteropServices.LayoutKind;
using MarshalAs = System.Runtime.InteropServices.MarshalAsAttribute;
using DllImport = System.Runtime.InteropServices.DllImportAttribute;
using CallingConvention = System.Runtime.InteropServices.CallingConvention;
using IntPtr    = System.IntPtr;

namespace ipc220B
{
	/// <summary>
	/// Has no members of its own, so only its type name sets it apart from the other two.
	/// </summary>
	internal sealed class EncryptErrorA :  jAv
	{
		internal EncryptErrorA(int code, string message) : base(code, message) {}

		/// <summary>
		/// Same as the two-argument form, but also passes the given inner exception to the base
		/// first.
		/// </summary>
		internal EncryptErrorA(Exception innerException, int code, string message) : base(innerException, code, message) {}
	}
	/// <summary>
	/// Matches EncryptErrorA member for member.
	/// </summary>
	internal sealed class EncryptErrorB :  jAv
	{
		internal EncryptErrorB(int code, string message) : base(code, message) {}

		internal EncryptErrorB(Exception innerException, int code, string message) : base(innerException, code, message) {}
	}
	/// <summary>
	/// Matches the other two exactly; only its type name differs.
	/// </summary>
	internal sealed class EncryptErrorC :  jAv
	{
		internal EncryptErrorC(int code, string message) : base(code, message) {}

		internal EncryptErrorC(Exception innerException, int code, string message) : base(innerException, code, message) {}
	}


}

/*
 * Defines two interop value types: a record holding a handle, two fixed-length Ansi text fields
 * and a flag value.
 */
using System;
using Common;
using System.Runtime.InteropServices;
namespace TlsHandshake
{
	//Structures
	public struct Timestamp {
		public IntPtr Handle;
		public FixedString FirstId;
		public FixedString SecondId;
		public int Flags;
	}
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct FixedString{
		/// <summary>
		/// With SizeConst 16, the text field marshals as an inline buffer that includes the
		/// terminating null, so at most 15 characters survive.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr,  SizeConst=16)] 
		public string Text;
	}
}

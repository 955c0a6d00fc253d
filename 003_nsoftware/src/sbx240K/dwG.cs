/*
 * Computes CRC32 and CRC32C checksums through native functions in SBHWCrypto.dll. F reports
 * whether the hardware path may be used: it needs both the global permission switch and a true
 * answer from the native probe W. R (CRC32 via E) and J (CRC32C via i) each copy the requested
 * slice of a managed array into a freshly allocated unmanaged buffer, pass it with the running
 * checksum to the native routine and free the buffer afterwards. R and J do not consult F
 * themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using SBBaseClasses;
using SBConstants;
using SBUtils;

#pragma warning disable 1718
#pragma warning disable 219
#pragma warning disable 649

namespace sbx240K
{
	
	internal sealed class dwG : TSBDisposableBase
	{

		[DllImport("SBHWCrypto.dll", EntryPoint = "IsHardwareCRC32Supported", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		[SecurityCritical]
		protected static extern bool W();
		
		[DllImport("SBHWCrypto.dll", EntryPoint = "CRC32HW", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		[SecurityCritical]
		protected static extern uint E(IntPtr buffer, int length, int crc);
		
		[DllImport("SBHWCrypto.dll", EntryPoint = "CRC32CHW", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		[SecurityCritical]
		protected static extern uint i(IntPtr buffer, int length, int crc);

		#region Public Methods

		[SecuritySafeCritical]
		public static bool F()
		{
			if (!SBUtils.__Global.HardwareCRC32CryptoAccelerationAllowed())
				return false;
			// Any exception from the native probe, such as the DLL or its entry point not being
			// found, is reported as no hardware support.
			try
			{
				return W();
			}
			catch(Exception)
			{
				return false;
			}
		}

		
		[SecuritySafeCritical]
		public static uint R(byte[] data, int offset, int count, uint crc)
		{
			var buffer = IntPtr.Zero;
			try
			{
				// The buffer holds exactly count bytes, the slice handed to the native routine.
				buffer = Marshal.AllocHGlobal(count);
				uint dWord;
				// Marshal.Copy throws if offset plus count runs past the end of data; the finally
				// block still frees the buffer.
				Marshal.Copy(data, offset, buffer, count);
				// The unsigned running CRC is passed as int; in an unchecked context the bits are
				// kept, so 0xFFFFFFFF arrives as -1.
				dWord = E(buffer, count, (int) crc);
				return dWord;
			}
			finally
			{
				// If allocation failed, buffer is still IntPtr.Zero, and FreeHGlobal ignores a
				// zero pointer.
				Marshal.FreeHGlobal(buffer);
			}
		}

		[SecuritySafeCritical]
		public static uint J(byte[] data, int offset, int count, uint crc)
		{
			var buffer = IntPtr.Zero;
			try
			{
				// Same copy, call and free sequence as R, but the native routine called is i.
				buffer = Marshal.AllocHGlobal(count);
				Marshal.Copy(data, offset, buffer, count);
				var dWord = i(buffer, count, (int) crc);
				return dWord;
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
		#endregion
	}
}

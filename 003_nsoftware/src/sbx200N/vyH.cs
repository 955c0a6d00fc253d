/*
 * Gives access to hardware CRC-32 and CRC-32C through native entry points in SBHWCrypto.dll. I()
 * reports support only when SBUtils allows hardware CRC32 acceleration and the native check
 * returns true. k and y copy the requested bytes into unmanaged memory, run CRC32HW or CRC32CHW on
 * them with the running crc, and free the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using SBArrayUtils;
using SBConstants;
using SBStrUtils;
using SBUtils;

namespace sbx200N
{
	internal sealed  class vyH : SBBaseClasses.TSBDisposableBase
	{
		[SecurityCritical] [DllImport("SBHWCrypto.dll", EntryPoint = "IsHardwareCRC32Supported", CharSet = CharSet.Auto, CallingConvention=CallingConvention.StdCall)] extern protected static bool IsHardwareCrc32Supported();
		[SecurityCritical] [DllImport("SBHWCrypto.dll", EntryPoint = "CRC32HW", CharSet = CharSet.Auto, CallingConvention=CallingConvention.StdCall)] extern protected static uint Crc32Hardware(IntPtr p0, int p1, int p2);
		[SecurityCritical] [DllImport("SBHWCrypto.dll", EntryPoint = "CRC32CHW", CharSet = CharSet.Auto, CallingConvention=CallingConvention.StdCall)] extern protected static uint Crc32CHardware(IntPtr p0, int p1, int p2);
		
		#pragma warning disable 109

		[SecuritySafeCritical]
		public static bool I()
		{
			if (SBUtils.__Global.HardwareCRC32CryptoAccelerationAllowed())
			{
				try
				{
					return IsHardwareCrc32Supported();
				}
				catch (System.Exception)
				{
					// SBHWCrypto.dll may not be present.
					return false;
				}
			}
			else
				return false;
		}
		
		/// <summary>
		/// crc is passed to the native function reinterpreted as int. The buffer is freed in
		/// finally even when the copy or the call throws, and FreeHGlobal accepts the zero IntPtr
		/// left when allocation fails.
		/// </summary>
		[SecuritySafeCritical]
		public static uint k(byte[] data, int offset, int length, uint crc)
		{
			IntPtr buffer = new IntPtr();
			try
			{
				buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);
				System.Runtime.InteropServices.Marshal.Copy(data, offset, buffer, length);
				return Crc32Hardware(buffer, length, (int)crc);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
			}
		}
		
		/// <summary>
		/// Same copy, call and free sequence as k, using the CRC32CHW entry point.
		/// </summary>
		[SecuritySafeCritical]
		public static uint y(byte[] data, int offset, int length, uint crc)
		{
			IntPtr buffer = new IntPtr();
			try
			{
				buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);
				System.Runtime.InteropServices.Marshal.Copy(data, offset, buffer, length);
				return Crc32CHardware(buffer, length, (int)crc);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
			}
		}
	}
}

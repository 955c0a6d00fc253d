/*
 * Computes CRC-32 and CRC-32C checksums through native routines in SBHWCrypto.dll. IsSupported
 * first checks a library-wide acceleration setting and then the native probe. Each compute method
 * copies the requested slice into an unmanaged buffer, passes it to the native routine with a
 * seed, and frees the buffer afterwards.
 */
using System;
using System.Runtime.InteropServices;
using SBCRC;
using SBUtils;
using SBBaseClasses;
namespace sbx200N
{
	internal sealed class HardwareCRC32 : TSBDisposableBase
	{
		[DllImport("SBHWCrypto.dll", EntryPoint = "IsHardwareCRC32Supported", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		protected static extern bool IsHardwareCRC32Supported();
		[DllImport("SBHWCrypto.dll", EntryPoint = "CRC32HW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		protected static extern uint CRC32HW(IntPtr buffer, int length, int initialValue);
		[DllImport("SBHWCrypto.dll", EntryPoint = "CRC32CHW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		protected static extern uint CRC32CHW(IntPtr buffer, int length, int initialValue);
		public static bool IsSupported()
		{
			if (!global::SBUtils.__Global.HardwareCRC32CryptoAccelerationAllowed())
			{
				return false;
			}
			// If the native library or its entry point cannot be loaded, the call throws here, and
			// that is reported as unsupported.
			try
			{
				return IsHardwareCRC32Supported();
			}
			catch (global::System.Exception)
			{
				return false;
			}
		}
		public static uint ComputeCRC32(byte[] data, int offset, int count, uint initialValue)
		{
			IntPtr ptr = default(IntPtr);
			try
			{
				// The slice is copied out of managed memory so the native code gets a fixed
				// pointer. The seed is cast to int bit for bit, so 0xFFFFFFFF arrives as -1.
				ptr = Marshal.AllocHGlobal(count);
				Marshal.Copy(data, offset, ptr, count);
				return CRC32HW(ptr, count, (int)initialValue);
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
		}
		public static uint ComputeCRC32C(byte[] data, int offset, int count, uint initialValue)
		{
			IntPtr ptr = default(IntPtr);
			try
			{
				ptr = Marshal.AllocHGlobal(count);
				Marshal.Copy(data, offset, ptr, count);
				return CRC32CHW(ptr, count, (int)initialValue);
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
		}
		public HardwareCRC32()
		{
		}
	}
}

/*
 * Gives managed callers hardware-accelerated CRC32 and CRC32C by calling into the native
 * SBHWCrypto.dll. IsSupported checks the global acceleration switch and then asks the native
 * library, turning any failure into false. Crc32 and Crc32C catch nothing, so callers should
 * consult IsSupported first.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using SBBaseClasses;
using SBUtils;

namespace velsaNo
{

internal sealed class HardwareCrc32Wrapper : TSBDisposableBase
{
	[SecuritySafeCritical]
	public static bool IsSupported()
	{
		bool result;
		if (!SBUtils.__Global.HardwareCRC32CryptoAccelerationAllowed())
		{
			result = false;
			return result;
		}
		try
		{
			// Exceptions such as a missing DLL or entry point are caught here, so the caller
			// simply sees false and can fall back.
			result = IsHardwareCRC32Supported();
		}
		catch (Exception)
		{
			result = false;
		}
		return result;
	}

	[SecuritySafeCritical]
	public static uint Crc32(byte[] data, int offset, int count, uint crc)
	{
		IntPtr buffer = IntPtr.Zero;
		try
		{
			// The requested slice is copied into unmanaged memory for the native call. The running
			// crc is passed as an int with the same bits. The buffer is freed in finally even if
			// the copy or the native call throws.
			buffer = Marshal.AllocHGlobal(count);
			Marshal.Copy(data, offset, buffer, count);
			return CRC32HW(buffer, count, (int)crc);
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
	}

	[SecuritySafeCritical]
	public static uint Crc32C(byte[] data, int offset, int count, uint crc)
	{
		IntPtr buffer = IntPtr.Zero;
		try
		{
			buffer = Marshal.AllocHGlobal(count);
			Marshal.Copy(data, offset, buffer, count);
			// Same copy, call and free sequence as Crc32, but calls the CRC32C entry point.
			return CRC32CHW(buffer, count, (int)crc);
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
	}

	[DllImport("SBHWCrypto.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, EntryPoint = "IsHardwareCRC32Supported")]
	[SecurityCritical]
	protected static extern bool IsHardwareCRC32Supported();

	[DllImport("SBHWCrypto.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, EntryPoint = "CRC32HW")]
	[SecurityCritical]
	protected static extern uint CRC32HW(IntPtr buffer, int count, int crc);

	[DllImport("SBHWCrypto.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, EntryPoint = "CRC32CHW")]
	[SecurityCritical]
	protected static extern uint CRC32CHW(IntPtr buffer, int count, int crc);
}
}

// Written from its callers (TElSymmetricKeyMaterial.Reset, TElSymmetricCrypto.DecryptUpdateWin32): the CryptoAPI imports of the
// SBWinCrypt unit's __Global are absent from the first commit (only the three functions called). Windows-only (advapi32); the
// callers reach them only with a CryptoAPI key or provider handle, which nothing creates under Mono.
using System;
using System.Runtime.InteropServices;

namespace SBWinCrypt
{
	public partial class __Global
	{
		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool CryptDestroyKey(IntPtr hKey);

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern uint CryptDecrypt(IntPtr hKey, nint hHash, int Final, uint dwFlags, IntPtr pbData, ref uint pdwDataLen);
	}
}

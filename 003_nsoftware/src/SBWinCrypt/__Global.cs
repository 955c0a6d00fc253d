// Written from its callers (TElSymmetricKeyMaterial.Reset, TElSymmetricCrypto.DecryptUpdateWin32, SBX509.OpenSystemStoreByName): the CryptoAPI imports of the
// SBWinCrypt unit's __Global are absent from the first commit (only the functions called). Windows-only (advapi32, crypt32); the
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

		// SBX509.OpenSystemStoreByName (crypt32).
		[DllImport("crypt32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern nint CertOpenStore([MarshalAs(UnmanagedType.LPStr)] string lpszStoreProvider, uint dwEncodingType, nint hCryptProv, uint dwFlags, IntPtr pvPara);

		[DllImport("crypt32.dll", EntryPoint = "CertOpenSystemStoreW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern nint CertOpenSystemStore(nint hProv, string szSubsystemProtocol);
	}
}

/*
 * Bridges managed byte arrays and CoreFoundation data references, finds hex-encoded handles in
 * string lists, reads CF numbers and turns CF error objects into exceptions. A string handle
 * reaches the platform by HandleToCFData, which Base16-decodes it and hands the bytes to
 * ByteArrayToCFData to build a CFData. CFDataToByteArray goes the other way, and both conversions
 * map a null reference and zero length to each other, so an empty array and SB_NULL round-trip.
 * ReportOSError consumes a CF error reference, releasing it and raising
 * EElAppleCryptoProviderError with the platform code as the supplementary code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBSecureBlackbox;
using SBUtils;
using SBStrUtils;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBColObjectStorage;
using SBCryptoProv;
using SBCRL;
using SBConstants;
using SBRSA;
using SBDSA;
using SBECC;
using SBEdDSA;
using SBSymmetricCrypto;
using SBRSABase;
using SBMD;
using SBSHA;
using SBEncoding;
using SBPKCS12;
using SBCustomCertStorage;
using SBPFX;
using SBASN1P15;
using SBAppleCommon;
using SBCommonCrypto;

using SBCryptoProvApple;

namespace SBCryptoProvApple
{
// Global routines and definitions

public class __Global
{
	/// <summary>
	/// Messages ending in ": " expect detail text appended by the caller, while those containing
	/// {0} are format templates for the format overloads of the error types.
	/// </summary>
	public const string SKeychainOpeningFailed = @"Failed to open a keychain: ";
	public const string SKeychainNoResult = @"No keychain reference returned";
	public const string SCertificatesListingFailed = @"Failed to list certificates: ";
	public const string SKeysListingFailed = @"Failed to list keys: ";
	public const string SKeychainNotSupported = @"File keychains are not supported";
	public const string SKeychainBadObjectData = @"Bad object data";
	public const string SKeychainSecretExportFailed = @"Failed to export a secret from the keychain: {0}";
	public const string SKeychainImportFailed = @"Failed to import a certificate to the kechain: {0}";
	public const string SKeychainInvalidSecretData = @"Invalid secret data: {0}";
	public const string SKeychainCannotSaveCertificateToPKCS12 = @"Failed to save certificate to PKCS#12. Error: {0}";

	/// <summary>
	/// Null CF reference used for every comparison and empty result in these helpers.
	/// </summary>
	internal static readonly IntPtr SB_NULL = IntPtr.Zero;

	/// <summary>
	/// Returns an empty array, never null, for both a null reference and a zero-length CFData;
	/// otherwise it copies Len bytes out of the CF buffer into a new managed array, so the result
	/// stays valid after the CFData is released.
	/// </summary>
	internal static byte[] CFDataToByteArray(IntPtr Data)
	{
		byte[] result = null;
		int Len;
		if (Data == SB_NULL)
		{
			result = SBUtils.__Global.EmptyArray();
			return result;
		}

		Len = SBAppleCommon.__Global.SB_CFDataGetLength(Data);
		if (Len == 0)
		{
			result = SBUtils.__Global.EmptyArray();
			return result;
		}

		SBUtils.__Global.SetLength(ref result, Len);
		System.Runtime.InteropServices.Marshal.Copy(SBAppleCommon.__Global.SB_CFDataGetBytePtr(Data), result, 0, Len);

		return result;
	}

	/// <summary>
	/// An empty or null array yields SB_NULL instead of a zero-length CFData, which
	/// CFDataToByteArray turns back into an empty array.
	/// </summary>
	internal static System.IntPtr ByteArrayToCFData(byte[] Arr)
	{
		System.IntPtr result;
		int Len;
		System.IntPtr Ptr;

		result = SB_NULL;

		if (Arr != null) Len = ((System.Array)Arr).Length; else Len = 0;
		if (Len == 0)
		{
			return result;
		}

		// The bytes are staged in an unmanaged buffer that the finally block frees right after
		// SB_CFDataCreate, so the returned CFData must own its own copy; the returned reference
		// itself is not released here.
		Ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Len);
		try
		{
			System.Runtime.InteropServices.Marshal.Copy(Arr, 0, Ptr, Len);
			result = SBAppleCommon.__Global.SB_CFDataCreate(SBAppleCommon.__Global.SB_kCFAllocatorDefault(), Ptr, Len);
		}
		finally
		{
			System.Runtime.InteropServices.Marshal.FreeHGlobal(Ptr);
		}

		return result;
	}

	/// <summary>
	/// Decodes a Base16 handle to bytes, for example "0A1B" to {0x0A, 0x1B}, giving a 2-byte
	/// CFData; the temporary array is released in the finally block even when the conversion
	/// throws.
	/// </summary>
	internal static System.IntPtr HandleToCFData(string Handle)
	{
		byte[] Arr = SBEncoding.__Global.Base16DecodeString(Handle);
		try
		{
			return ByteArrayToCFData(Arr);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Arr);
		}
	}

	/// <summary>
	/// Linear search returning the first index whose entry matches Handle ignoring case, or -1 when
	/// none does; with entries ["ab12", "AB12"] and Handle "AB12" the result is 0, because the
	/// first entry already matches.
	/// </summary>
	internal static int IndexOfHandle(SBStringList.TElStringList List, string Handle)
	{
		int result;
		int n;
		int i;
		string s;

		result = -1;

		n = List.Count - 1;
		for (i = 0; i <= n; i++)
		{
			s = List[i];
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(Handle, s))
			{
				result = i;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Falls back to Default both for a null reference and when the value cannot be read.
	/// </summary>
	internal static int CFNumberToInt(IntPtr Number, int Default)
	{
		int result;

		result = Default;
		if (Number == SB_NULL)
		{
			return result;
		}

		if (!SBAppleCommon.__Global.SB_CFNumberGetValue(Number, 3, ref result))
		{
			// result was passed by reference and may have been altered by the failed read, so it
			// is reset to Default.
			result = Default;
		}

		return result;
	}

	/// <summary>
	/// Does nothing for a null reference; for any other value it never returns normally. It
	/// releases Error itself before throwing, so callers must not release it again.
	/// </summary>
	internal static void ReportOSError(System.IntPtr Error)
	{
		int Code;
		System.IntPtr Ptr;
		string s;

		if (Error == SB_NULL)
		{
			return;
		}

		Code = SBAppleCommon.__Global.SB_CFErrorGetCode(Error);

		// The copied description is converted to a managed string and freed before the error
		// object, so no CF reference remains once the exception is raised.
		Ptr = SBAppleCommon.__Global.SB_CFErrorCopyDescription(Error);
		s = SBAppleCommon.__Global.CFStringToString(Ptr);
		SBAppleCommon.__Global.FreeAndNilCF(ref Ptr);

		SBAppleCommon.__Global.FreeCF(Error);
		// The fixed first argument is the provider's own error code, while Code from the platform
		// goes in the supplementary slot and s becomes the message.
		throw new SBCryptoProvApple.EElAppleCryptoProviderError(88265, Code, s);
	}
}

/// <summary>
/// Raised by ReportOSError; like the base-package errors, it only forwards to
/// EElCryptoProviderError and adds no state.
/// </summary>
public class EElAppleCryptoProviderError : SBCryptoProv.EElCryptoProviderError
{
	public EElAppleCryptoProviderError(string AMessage) : base(AMessage)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElAppleCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Inherits every static member of __Global unchanged, so the helpers and message constants are
/// also reachable through this name.
/// </summary>
public class Unit : __Global
{
}
}

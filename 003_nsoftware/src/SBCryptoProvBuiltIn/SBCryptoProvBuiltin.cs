/*
 * Registers the library's built-in error messages and declares integer and string constants for
 * component IDs, crypto error codes, key file formats, key types, storage kinds, encodings,
 * symmetric modes and paddings, Argon2 variants and provider feature levels. Callers use these
 * constant classes as lightweight enumerations instead of C# enums. ErrorMessageRegistry is the
 * only part with behaviour beyond constants: its single method hands a fixed message table and a
 * numeric code range to the shared SBErrors registry. ConnectionInfoCopier fills a
 * ConnectionInfoCore by loading it from an SSL client's current connection info.
 */
using System;
using System.Collections;


using SBUtils;
using SBLists;
using SBConstants;
using SBCryptoProv;


// Core.ArrayCache and Core.CacheEntry moved unchanged to Core/ArrayCache.cs.
namespace Core
{
	/// <exclude/>
	internal class ErrorMessageRegistry
	{
		/// <summary>
		/// Hands the whole ErrorMessages table to the global error registry in one call, together
		/// with the first and last codes of the range it covers; nothing else in this class keeps
		/// registration state.
		/// </summary>
		public static void RegisterErrors()
		{
			// The range 1048577 through 1048585 is inclusive and spans nine codes (1048585 −
			// 1048577 + 1 = 9), which equals the nine strings in ErrorMessages, so the table and
			// the bounds have to change together.
			SBErrors.__Global.RegisterErrors(ErrorMessages, 1048577, 1048585);
		}

		/// <summary>
		/// Adding or removing an entry here without moving the upper bound passed in RegisterErrors
		/// leaves the message count out of step with the registered code range, so the order and
		/// length of this array are tied to that call.
		/// </summary>
		public static readonly string[] ErrorMessages =
		{
			"Invalid parameter",
			"Invalid configuration",
			"Invalid state",
			"Invalid value",
			"Private key not found",
			"Cancelled by the user",
			"The file was not found",
			"Unsupported feature or operation",
			"General error",
		};
	}
}
namespace Core
{
	/// <exclude/>
	public class ConnectionInfoIds
	{
		public const int SB_SA_ID_CONNECTION_INFO = 2352;
	}
}
namespace Core
{
	/// <exclude/>
	public class ConnectionInfoCopier
	{
		/// <summary>
		/// Copies by delegating entirely to Dest.Load with the client's ConnectionInfo, so whatever
		/// Load copies or replaces defines the result; neither argument is checked, and a null
		/// Source or Dest raises a NullReferenceException before anything is copied.
		/// </summary>
		public static void TakeInfo(SBSimpleSSL.TElCustomSimpleSSLClient Source, ConnectionInfoCore Dest)
		{
			Dest.Load(Source.ConnectionInfo);
		}
	}
}
namespace Core
{
	/// <exclude/>
	public class CryptoErrorCodes
	{
		/// <exclude/>
		public const int SB_ERROR_CRYPTO_CANNOT_CHANGE_ALGORITHM = 42991617;
		/// <exclude/>
		public const int SB_ERROR_CRYPTO_FILE_NOT_EXISTS = 42991618;
		/// <exclude/>
		public const int SB_ERROR_CRYPTO_DECRYPTION_FAILED = 42991619;

		/// <exclude/>
		public const int SB_ERROR_CRYPTO_FIRST = SB_ERROR_CRYPTO_CANNOT_CHANGE_ALGORITHM;
		/// <exclude/>
		public const int SB_ERROR_CRYPTO_LAST = SB_ERROR_CRYPTO_DECRYPTION_FAILED;
	}
}
namespace Core
{
	/// <exclude/>
	public class CryptoComponentIds
	{
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_BASE = 5376;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_KEY = 5377;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_KEY_MANAGER = 5378;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_KEY_STORAGE = 5379;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_JWSETTINGS = 5380;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_SYMMETRIC = 5381;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_PUBLIC = 5382;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_HASH_FUNCTION = 5383;
		/// <exclude/>
		public const int SB_SA_ID_CRYPTO_RANDOM = 5384;

	}
}
namespace Core
{
	/// <exclude/>
	[ClassName("KeyFileFormat")]
	public class KeyFileFormat
	{
		/// <exclude/>
		public const int None = 0;
		/// <exclude/>
		public const int Pkcs1 = 1;
		/// <exclude/>
		public const int Pkcs8 = 2;
		/// <exclude/>
		public const int Pem = 3;
		/// <exclude/>
		public const int Der = 4;
	}
}
namespace Core
{
	/// <exclude/>
	[ClassName("KeyTypeEnum")]
	public class KeyTypeEnum
	{
		/// <exclude/>
		public const int Unspecified = 0;
		/// <exclude/>
		public const int Private = 1;
		/// <exclude/>
		public const int Public = 2;
	}
}
namespace Core
{
	/// <exclude/>
	public class KeyStorageKinds
	{
		/// <exclude/>
		public const string UnspecifiedStorage = "unspecified";
		/// <exclude/>
		public const string MemoryStorage = "memory";
		/// <exclude/>
		public const string NoStorage = "";
		/// <exclude/>
		public const string FileStorage = "file";
		/// <exclude/>
		public const string Pkcs11Storage = "pkcs11";
	}
}
namespace Core
{
	/// <exclude/>
	[ClassName("CryptoEncodingType")]
	public class CryptoEncodingType
	{
		/// <exclude/>
		public const int Binary = 0;
		/// <exclude/>
		public const int Pem = 1;
		/// <exclude/>
		public const int Der = 2;
		/// <exclude/>
		public const int Base64 = 3;
		/// <exclude/>
		public const int Hex = 4;
	}
}
namespace Core
{
	/// <exclude/>
	[ClassName("SymmetricCryptoMode")]
	public class SymmetricCryptoMode
	{
		/// <exclude/>
		public const int Ecb = 0;
		/// <exclude/>
		public const int Cbc = 1;
		/// <exclude/>
		public const int Cfb = 2;
		/// <exclude/>
		public const int Ofb = 3;
		/// <exclude/>
		public const int Ctr = 4;
		/// <exclude/>
		public const int Gcm = 5;
		/// <exclude/>
		public const int Ccm = 6;
		/// <exclude/>
		public const int Cts = 7;
		/// <exclude/>
		public const int Xts = 8;
	}
}
namespace Core
{
	/// <exclude/>
	[ClassName("SymmetricCryptoPadding")]
	public class SymmetricCryptoPadding
	{
		/// <exclude/>
		public const int None = 0;
		/// <exclude/>
		public const int Pkcs5 = 1;
		/// <exclude/>
		public const int Zeros = 2;
	}
}
namespace Core
{
	/// <exclude/>
	[ClassName("Argon2Type")]
	public class Argon2Type
	{
		/// <exclude/>
		public const int Argon2D = 0;
		/// <exclude/>
		public const int Argon2I = 1;
		/// <exclude/>
		public const int Argon2Id = 2;
	}
}
namespace Core
{
	/// <exclude/>
	public class ProviderFeatureKind
	{
		/// <exclude/>
		public const int None = 0;
		/// <exclude/>
		public const int Standard = 1;
		/// <exclude/>
		public const int Extended = 2;
		/// <exclude/>
		public const int Custom = 3;
	}
}

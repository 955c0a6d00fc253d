/*
 * Holds the shared constants of the X.509 unit: validity values, format codes, error codes, bit
 * flags and message texts. It also holds small helpers. One group works on PVK key files: it
 * serializes the 24-byte header, derives an RC4 key from a SHA-1 hash of salt and password, and
 * tests a candidate key by decrypting 4 bytes. Other helpers turn error codes into exceptions and
 * open a Windows system store, retrying once on failure. Serial numbers are compared by two
 * methods that read the same mutable static flag, so changing that flag changes both results at
 * once.
 */
using System;
using System.Runtime.InteropServices;

namespace SBX509
{
  /// <summary>
  /// The global unit.
  /// </summary>
  public class __Global  
  {
    /// <summary>
    /// Re-export the TSBCertificateValidity members as constants, so callers can name them through
    /// __Global without the enum prefix.
    /// </summary>
    public const TSBCertificateValidity cvOk = TSBCertificateValidity.cvOk;
    public const TSBCertificateValidity cvSelfSigned = TSBCertificateValidity.cvSelfSigned;
    public const TSBCertificateValidity cvInvalid = TSBCertificateValidity.cvInvalid;
    public const TSBCertificateValidity cvStorageError = TSBCertificateValidity.cvStorageError;
    public const TSBCertificateValidity cvChainUnvalidated = TSBCertificateValidity.cvChainUnvalidated;

    /// <summary>
    /// Sequential short codes starting at 0 for the unknown case; the kff group below follows the
    /// same pattern with its own range.
    /// </summary>
    public const short cfUnknown = 0;
    public const short cfDER = 1;
    public const short cfPEM = 2;
    public const short cfPFX = 3;
    public const short cfSPC = 4;

    public const short kffUnknown = 0;
    public const short kffDER = 1;
    public const short kffPEM = 2;
    public const short kffPFX = 3;
    public const short kffPVK = 4;
    public const short kffNET = 5;
    public const short kffPKCS8 = 6;

    /// <summary>
    /// Each X.509 error code is the facility base 20480 plus an offset from 1 to 25; for example,
    /// 20481 is the base plus 1.
    /// </summary>
    public const Int32 ERROR_FACILITY_X509 = 20480;
    public const Int32 SB_X509_ERROR_INVALID_PVK_FILE = 20481;
    public const Int32 SB_X509_ERROR_INVALID_PASSWORD = 20482;
    public const Int32 SB_X509_ERROR_NO_PRIVATE_KEY = 20483;
    public const Int32 SB_X509_ERROR_UNSUPPORTED_ALGORITHM = 20484;
    public const Int32 SB_X509_ERROR_INVALID_PRIVATE_KEY = 20485;
    public const Int32 SB_X509_ERROR_INTERNAL_ERROR = 20486;
    public const Int32 SB_X509_ERROR_BUFFER_TOO_SMALL = 20487;
    public const Int32 SB_X509_ERROR_NO_CERTIFICATE = 20488;
    public const Int32 SB_X509_ERROR_UNRECOGNIZED_FORMAT = 20489;
    public const Int32 SB_X509_ERROR_EMPTY_ISSUER = 20490;
    public const Int32 SB_X509_ERROR_EMPTY_SUBJECT = 20491;
    public const Int32 SB_X509_ERROR_BLOB_SIZE_TOO_SMALL = 20492;
    public const Int32 SB_X509_ERROR_INVALID_TBS_CERTIFICATE = 20493;
    public const Int32 SB_X509_ERROR_CERTIFICATE_TOO_LONG = 20494;
    public const Int32 SB_X509_ERROR_INVALID_KEY_MATERIAL = 20495;
    public const Int32 SB_X509_ERROR_INVALID_PUBKEY_PARAMS = 20496;
    public const Int32 SB_X509_ERROR_CANT_SET_FRIENDLY_NAME = 20497;
    public const Int32 SB_X509_ERROR_UNSUPPORTED_KEY_TYPE = 20498;
    public const Int32 SB_X509_ERROR_FAILED_TO_CLONE_CONTEXT = 20499;
    public const Int32 SB_X509_ERROR_PRIVATE_KEY_NONEXTRACTABLE = 20500;
    public const Int32 SB_X509_ERROR_MATCHING_KEY_NOT_FOUND = 20501;
    public const Int32 SB_X509_ERROR_FAILED_TO_OPEN_STORE = 20502;
    public const Int32 SB_X509_ERROR_WIN32_ERROR = 20503;
    public const Int32 SB_X509_ERROR_INDEX_OUT_OF_BOUNDS = 20504;
    public const Int32 SB_X509_ERROR_DELETE_FAILED = 20505;

    /// <summary>
    /// Each value is a distinct power of two, so several of them can be ORed into one mask and
    /// tested with a bitwise AND.
    /// </summary>
    public const Int32 BT_WINDOWS = 1;
    public const Int32 BT_PKCS11 = 2;
    public const Int32 BT_WAB = 4;
    public const Int32 BT_OUTLOOK = 8;
    public const Int32 BT_FILE = 16;
    public const Int32 BT_APPLE = 32;

    /// <summary>
    /// Each value is a single bit from 1 up to 524288, so several results can be combined in one
    /// Int32; for example, 4 | 8 sets both vrNotYetValid and vrExpired.
    /// </summary>
    public const Int32 vrBadData = 1;
    public const Int32 vrRevoked = 2;
    public const Int32 vrNotYetValid = 4;
    public const Int32 vrExpired = 8;
    public const Int32 vrInvalidSignature = 16;
    public const Int32 vrUnknownCA = 32;
    public const Int32 vrCAUnauthorized = 64;
    public const Int32 vrCRLNotVerified = 128;
    public const Int32 vrOCSPNotVerified = 256;
    public const Int32 vrIdentityMismatch = 512;
    public const Int32 vrNoKeyUsage = 1024;
    public const Int32 vrBlocked = 2048;
    public const Int32 vrFailure = 4096;
    public const Int32 vrChainLoop = 8192;
    public const Int32 vrWeakAlgorithm = 16384;
    public const Int32 vrUnused1 = 32768;
    public const Int32 vrUnused2 = 65536;
    public const Int32 vrUnused3 = 131072;
    public const Int32 vrUnused4 = 262144;
    public const Int32 vrUserEnforced = 524288;

    /// <summary>
    /// Six 4-byte fields make 24 bytes, the exact buffer PVKHeaderToByteArray fills.
    /// </summary>
    public const Int32 SizeOf_TPVKHeader = 24;

    public const string SInvalidSignatureAlgorithm = "Invalid signature algorithm";
    public const string SPrivateKeyNotFound = "Private key not found";
    public const string SPrivateKeyNotExtractable = "Private key not extractable";
    public const string sInvalidPVKFormat = "Invalid file format (possibly not a PVK?)";
    public const string sIncorrectPassphrase = "Incorrect password";
    public const string sNotEnoughBufferSpace = "Not enough buffer space";
    public const string SInvalidtbsCert = "Invalid certificate data";
    public const string SInvalidPointer = "Invalid pointer";
    public const string SInvalidRequestSignature = "Invalid request signature";
    public const string SUnknownAlgorithm = "Unknown algorithm";
    public const string SInternalError = "Internal Error. Please contact SecureBlackbox support for details.";
    public const string SNoCertificateFound = "No certificate found";
    public const string SInvalidCertificate = "No X.509 certificate data found";
    public const string SInvalidPrivateKey = "No private key found";
    public const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";
    public const string SCertAlgorithmMismatch = "Certificate algorithm mismatch";
    public const string SInvalidPublicKeyAlgorithm = "Invalid public key algorithm";
    public const string SCertIsNotBeingGenerated = "Certificate is not being generated (use BeginGenerate() method)";
    public const string SCertificateTooLong = "Certificate is too long";
    public const string SPublicKeyTooLong = "Public key is too long";
    public const string SInvalidPKCS15ASN1Data = "Invalid PKCS#15 ASN.1 data";
    public const string SInvalidPassword = "Invalid password";
    public const string SInvalidParameter = "Invalid parameter";
    public const string SInvalidPublicKey = "Invalid public key";
    public const string SFailedToSetFriendlyName = "Failed to set certificate friendly name";
    /// <summary>
    /// These two texts contain {0} and {1} placeholders and must be passed through string.Format
    /// before use; the other texts are used as they stand.
    /// </summary>
    public const string SInvalidPublicKeyPar = "Invalid or unsupported public key in certificate <{0}>";
    public const string SInvalidPublicKeyParInnEx = "Invalid or unsupported public key in certificate <{0}> (inner exception: {1})";
    public const string SAlgorithmUnsupportedByCryptoProvider = "Algorithm unsupported by the underlying cryptographic provider";

    public const Int32 SB_MAX_CERT_LENGTH = 32768;
    public const Int32 SB_CERT_BUFFER_SIZE = 4096;



    /// <summary>
    /// Writes the header's six DWORD fields in declaration order, little-endian, at offsets 0, 4,
    /// 8, 12, 16 and 20.
    /// </summary>
    public static byte[] PVKHeaderToByteArray (TPVKHeader Header) 
    {
      byte[] Result = null;

      // The buffer is sized by SizeOf_TPVKHeader, so adding a header field requires changing both
      // that constant and the writes below.
      SBUtils.__Global.SetLength(ref Result, SizeOf_TPVKHeader);
      
      SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.magic, Result, 0);
      SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.reserved, Result, 4);
      SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.keytype, Result, 8);
      SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.encrypted, Result, 12);
      SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.saltlen, Result, 16);
      SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.keylen, Result, 20);

      return Result;
    }



    /// <summary>
    /// Returns a 16-byte key taken from the 20-byte SHA-1 digest of Salt followed by Password.
    /// </summary>
    public static byte[] PVK_DeriveKey(byte[] Password, byte[] Salt, bool AWeakMethod)
    {
      // The salt comes before the password in the hashed input; swapping them yields a different
      // key.
      SBTypes.TMessageDigest160 M = SBSHA.__Global.HashSHA1(SBBufferUtils.__Global.SBConcatArrays(Salt, Password));

      byte[] Result = null;
      SBUtils.__Global.SetLength(ref Result, 16);
    
      // In weak mode only the first 5 digest bytes (40 bits) are kept and bytes 5 through 15 are
      // zeroed. Otherwise the first 16 of the 20 digest bytes are copied.
      if (AWeakMethod)
      {
        SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray160(M), 0, Result, 0, 5);
        SBBufferUtils.__Global.ZeroBytes(Result, 5, 11);
      }
      else
        SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray160(M), 0, Result, 0, Result?.Length ?? 0);
        
      return Result;
    }


    /// <summary>
    /// Tests Key by decrypting the 4 bytes at InBuffer[InStartIndex] and comparing them to a fixed
    /// 32-bit value. On a match it writes those 4 plaintext bytes to OutBuffer at OutStartIndex.
    /// </summary>
    internal static Boolean PVK_CheckKey(byte[] Key, byte[] InBuffer, Int32 InStartIndex, ref byte[] OutBuffer, Int32 OutStartIndex, ref SBRC4.TRC4Context Context)
    {
      byte[] Decrypted = null;
      // The caller's Context is reinitialized from Key, so any earlier state is discarded. On
      // return it has used 4 bytes of keystream, and further decryption with it continues after
      // them.
      SBRC4.__Global.Initialize(ref Context, Key);
      
      SBUtils.__Global.SetLength(ref Decrypted, 4);
      SBBufferUtils.__Global.SBMove(InBuffer, InStartIndex, Decrypted, 0, 4);
      
      // The 4 bytes are decrypted in place in a private copy, so InBuffer itself is never
      // modified.
      SBRC4.__Global.Decrypt(ref Context, Decrypted, ref Decrypted, 4u);

      // BitConverter reads the bytes in the platform's byte order.
      Boolean B = BitConverter.ToInt32(Decrypted, 0) == 0x3241_5352;

      // OutBuffer is left untouched when the key does not match.
      if (B)
        SBBufferUtils.__Global.SBMove(Decrypted, 0, OutBuffer, OutStartIndex, 4);

      return B;
    }


    /// <summary>
    /// Raises an exception corresponding to the specified error code.
    /// </summary>
    public static void RaiseX509Error(Int32 ErrorCode) 
    {
      // Only the seven codes listed below throw. Any other value, including 0 and the codes from
      // 20488 upward, returns without an exception.
      switch (ErrorCode) 
      {
        case SB_X509_ERROR_INVALID_PVK_FILE: 
					throw new EElX509Error(ErrorCode, sInvalidPVKFormat, ErrorCode);
					
        case SB_X509_ERROR_INVALID_PASSWORD:
    			throw new EElX509Error(ErrorCode, sIncorrectPassphrase, ErrorCode);

				case SB_X509_ERROR_NO_PRIVATE_KEY: 
					throw new EElX509Error(ErrorCode, SPrivateKeyNotFound, ErrorCode);
					
				case SB_X509_ERROR_UNSUPPORTED_ALGORITHM:
          throw new EElX509Error(ErrorCode, SUnknownAlgorithm, ErrorCode);
          
        case SB_X509_ERROR_INVALID_PRIVATE_KEY:
          throw new EElX509Error(ErrorCode, SInvalidPrivateKey, ErrorCode);

				case SB_X509_ERROR_INTERNAL_ERROR:
          throw new EElX509Error(ErrorCode, SInternalError, ErrorCode);
          
        case SB_X509_ERROR_BUFFER_TOO_SMALL:
          throw new EElX509Error(ErrorCode, sNotEnoughBufferSpace, ErrorCode);
      }
    }

		/// <summary>
		/// Shared by SerialNumberCorresponds and GetOriginalSerialNumber; setting it to false makes
		/// both use the stored serial exactly as it is.
		/// </summary>
		public static bool NegativeSerialWorkaround = true;

		/// <summary>
		/// Checks whether Serial matches Cert's serial number. When Cert.NegativeSerial is set and
		/// the workaround is on, the stored serial is expected to carry one extra leading zero
		/// byte.
		/// </summary>
		public static bool SerialNumberCorresponds(TElX509Certificate Cert, byte[] Serial)
		{
			bool Result;

			// For example, Serial {0x80, 0x01} matches a stored {0x00, 0x80, 0x01} in this branch,
			// but in the else branch it matches only {0x80, 0x01}.
			if (Cert.NegativeSerial && NegativeSerialWorkaround)
				Result = SBBufferUtils.__Global.CompareContent(Cert.SerialNumber, SBBufferUtils.__Global.SBConcatArrays((byte) 0, Serial));
			else
				Result = SBBufferUtils.__Global.CompareContent(Cert.SerialNumber, Serial);
			
			return Result;
		}

		/// <summary>
		/// Gets the serial number of the certificate, dropping its first byte when the negative serial workaround applies.
		/// </summary>
		public static byte[] GetOriginalSerialNumber(TElX509Certificate Cert)
		{
			// Returns a copy, so callers can modify the result without affecting
			// Cert.SerialNumber.
			byte[] Result = SBBufferUtils.__Global.CloneArray(Cert.SerialNumber);

			if (Cert.NegativeSerial && NegativeSerialWorkaround)
				Result = SBBufferUtils.__Global.CloneArray(Result, 1);
			
			return Result;
		}

		/// <summary>
		/// Tells if algorithm is any of EdDSA public key algorithms.
		/// </summary>
		public static bool IsEdDSAPublicKeyAlgorithm(Int32 Alg)
		{
			return Alg == 92 || 
				Alg == 88 ||
				Alg == 89 ||
				Alg == 90 ||
				Alg == 91;
		}

		/// <summary>
		/// Tells if algorithm is any of ML-DSA public key algorithms.
		/// </summary>
		public static bool IsMLDSAPublicKeyAlgorithm(Int32 Alg)
		{
			return Alg == 96 ||
			       Alg == 97 ||
			       Alg == 98 ||
			       Alg == 99 ||
			       Alg == 100 ||
                   Alg == 101;
		}

		/// <summary>
		/// Tells if algorithm is any of ML-KEM public key algorithms.
		/// </summary>
		public static bool IsMLKEMPublicKeyAlgorithm(Int32 Alg)
		{
			return Alg == 102 ||
			       Alg == 103 ||
			       Alg == 104;
		}

		/// <summary>
		/// Maps Access to a system-store location flag and opens the named store through the
		/// "System" provider with X.509 and PKCS#7 encodings. If that yields a zero handle, it
		/// retries with CertOpenSystemStore.
		/// </summary>
		internal static nint OpenSystemStoreByName(string Name, SBWinCertStorage.TSBStorageAccessType Access)
		{
			const uint CERT_SYSTEM_STORE_CURRENT_USER              = 0x10000;
			const uint CERT_SYSTEM_STORE_LOCAL_MACHINE             = 0x20000;
			const uint CERT_SYSTEM_STORE_CURRENT_SERVICE           = 0x40000;
			const uint CERT_SYSTEM_STORE_SERVICES                  = 0x50000;
			const uint CERT_SYSTEM_STORE_USERS                     = 0x60000;
			const uint CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY = 0x70000;
			const uint CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY = 0x80000;
			const uint CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE  = 0x90000;
			const uint X509_ASN_ENCODING   = 0x1;
			const uint PKCS_7_ASN_ENCODING = 0x10000;
			
			uint dwFlags;

			// An access type with no case here gives flags 0, so no location bit is passed to
			// CertOpenStore.
			switch (Access)
			{
				case SBWinCertStorage.TSBStorageAccessType.atCurrentService:
					dwFlags = CERT_SYSTEM_STORE_CURRENT_SERVICE;
					break;
				case SBWinCertStorage.TSBStorageAccessType.atCurrentUser:
					dwFlags = CERT_SYSTEM_STORE_CURRENT_USER;
					break;
				case SBWinCertStorage.TSBStorageAccessType.atCurrentUserGroupPolicy:
					dwFlags = CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY;
					break;
				case SBWinCertStorage.TSBStorageAccessType.atLocalMachine:
					dwFlags = CERT_SYSTEM_STORE_LOCAL_MACHINE;
					break;
				case SBWinCertStorage.TSBStorageAccessType.atLocalMachineEnterprise:
					dwFlags = CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE;
					break;
				case SBWinCertStorage.TSBStorageAccessType.atLocalMachineGroupPolicy:
					dwFlags = CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY;
					break;
				case SBWinCertStorage.TSBStorageAccessType.atServices:
					dwFlags = CERT_SYSTEM_STORE_SERVICES;
					break;
				case SBWinCertStorage.TSBStorageAccessType.atUsers:
					dwFlags = CERT_SYSTEM_STORE_USERS;
					break;
				default:
					dwFlags = 0;
					break;
			}

			// The name is copied into unmanaged memory as a UTF-16 string for the native call. The
			// finally block frees it even if CertOpenStore throws.
			IntPtr Param = Marshal.StringToCoTaskMemUni(Name);
			nint Result;

			try
			{
				Result = SBWinCrypt.__Global.CertOpenStore("System", X509_ASN_ENCODING | PKCS_7_ASN_ENCODING,
					0, dwFlags, Param);
			}
			finally
			{
				Marshal.FreeCoTaskMem(Param);
			}
			
			// The retry passes only the name, so the Access location is not used in this fallback.
			if (Result == IntPtr.Zero)
				Result = SBWinCrypt.__Global.CertOpenSystemStore(0, Name);

			return Result;
		}

	    /// <summary>
	    /// Compares two byte arrays as big integers and allows one extra leading zero byte on
	    /// either side. A null array counts as length 0.
	    /// </summary>
	    internal static bool CompareInt32Mem(byte[] Buffer1, byte[] Buffer2)
	    {
		    Int32 Sz1, Sz2;
		    bool Result = false;
		    
		    Sz1 = Buffer1?.Length ?? 0;
    			
		    Sz2 = Buffer2?.Length ?? 0;

		    // Lengths that differ by 2 or more can never match, so the method returns false before
		    // reading any content.
		    if (Sz1 != Sz2 && Sz1 + 1 != Sz2 && Sz1 - 1 != Sz2)
			    return Result;

		    // Equal lengths compare directly. Otherwise the longer array must start with 0 and its
		    // remaining bytes must equal the shorter one. For example, {0x00, 0x85} against {0x85}
		    // gives sizes 2 and 1, Buffer1[0] is 0, and byte 0x85 is compared with 0x85.
		    if (Sz1 == Sz2)
			    Result = SBBufferUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 0);
		    else
			    if (Sz1 + 1 == Sz2)
				    Result = Buffer2[0] == 0 && SBBufferUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 1);
			    else 
				    if (Sz1 - 1 == Sz2)
					    Result = Buffer1[0] == 0 && SBBufferUtils.__Global.CompareMem(Buffer1, 1, Buffer2, 0);

		    return Result;
	    }
	}
  

}

/*
 * Maps CryptoAPI error codes to messages, holds flag, OID, provider-type and tag constants, and
 * wraps native key and certificate-store calls. RSA private keys come in two forms. A native key
 * blob is read by ReadKeyBlob/ReadKeyBlobCore, which walk an unmanaged copy field by field. An
 * encoded structure is read by ParseRsaKey through Asn1Node. Both forms can reverse each integer's
 * byte order. CryptoKeyContainer owns one provider handle and one key handle: AcquireContextCore
 * fills the provider handle that GetUserKey, GenerateKey and ImportKey then use, and each of those
 * writes its result into the shared key handle. Failures surface as MailException or
 * CryptoApiException carrying a numeric code.
 */
using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;
namespace TlsHandshake
{
    //CryptoAPI error codes and their messages.
    internal class CryptoApiException : MailException
    {
        /// <summary>
        /// The codes are consecutive, each one greater than the one before, running from BadUid up
        /// to BaseError, and GetErrorMessage switches on exactly these values.
        /// </summary>
        public const int BadUid = -2146893823;
        public const int BadHash = -2146893822;
        public const int BadKey = -2146893821;
        public const int BadLength = -2146893820;
        public const int BadData = -2146893819;
        public const int InvalidSignature = -2146893818;
        public const int BadProviderVersion = -2146893817;
        public const int InvalidAlgorithm = -2146893816;
        public const int InvalidFlags = -2146893815;
        public const int InvalidType = -2146893814;
        public const int KeyInvalidForState = -2146893813;
        public const int HashInvalidForState = -2146893812;
        public const int KeyNotFound = -2146893811;
        public const int OutOfMemory = -2146893810;
        public const int ObjectExists = -2146893809;
        public const int AccessDenied = -2146893808;
        public const int ObjectNotFound = -2146893807;
        public const int DataAlreadyEncrypted = -2146893806;
        public const int InvalidProvider = -2146893805;
        public const int InvalidProviderType = -2146893804;
        public const int ProviderPublicKeyInvalid = -2146893803;
        public const int KeysetNotFound = -2146893802;
        public const int ProviderTypeNotDefined = -2146893801;
        public const int ProviderTypeRegistrationInvalid = -2146893800;
        public const int KeysetNotDefined = -2146893799;
        public const int KeysetRegistrationInvalid = -2146893798;
        public const int ProviderTypeMismatch = -2146893797;
        public const int SignatureFileCorrupt = -2146893796;
        public const int ProviderDllInitFailed = -2146893795;
        public const int ProviderDllNotFound = -2146893794;
        public const int KeysetParameterInvalid = -2146893793;
        public const int InternalError = -2146893792;
        public const int BaseError = -2146893791;

        /// <summary>
        /// Keeps the caller's message instead of the table text, so ImportKeyCore and the NCrypt
        /// wrappers can pair the last native error code with a description of the call that failed.
        /// </summary>
        public CryptoApiException(int code, string message) : base(code, message)
        {
        }

        /// <summary>
        /// Fills the message from GetErrorMessage; a code outside the table still builds an
        /// exception, with the generic unknown-error text.
        /// </summary>
        public CryptoApiException(int code) : base(code, GetErrorMessage(code))
        {
        }

        /// <summary>
        /// Pure lookup with no side effects: KeysetNotFound (-2146893802) yields "Keyset does not
        /// exist", and any other integer, zero and positive values included, falls to the default
        /// branch.
        /// </summary>
        public static string GetErrorMessage(int code)
        {
            switch (code)
            {
                case BadUid:
                    return "Bad UID.";
                case BadHash:
                    return "Bad hash.";
                case BadKey:
                    return "Bad key.";
                case BadLength:
                    return "Bad length.";
                case BadData:
                    return "Bad data.";
                case InvalidSignature:
                    return "Invalid signature.";
                case BadProviderVersion:
                    return "Bad version of provider.";
                case InvalidAlgorithm:
                    return "Invalid algorithm specified.";
                case InvalidFlags:
                    return "Invalid flags specified.";
                case InvalidType:
                    return "Invalid type specified.";
                case KeyInvalidForState:
                    return "Key not valid for use in specified state.";
                case HashInvalidForState:
                    return "Hash not valid for use in specified state.";
                case KeyNotFound:
                    return "Key does not exist.";
                case OutOfMemory:
                    return "Insufficient memory available for the operation.";
                case ObjectExists:
                    return "Object already exists.";
                case AccessDenied:
                    return "Access denied.";
                case ObjectNotFound:
                    return "Object was not found.";
                case DataAlreadyEncrypted:
                    return "Data already encrypted.";
                case InvalidProvider:
                    return "Invalid provider specified.";
                case InvalidProviderType:
                    return "Invalid provider type specified.";
                case ProviderPublicKeyInvalid:
                    return "Provider's public key is invalid.";
                case KeysetNotFound:
                    return "Keyset does not exist";
                case ProviderTypeNotDefined:
                    return "Provider type not defined.";
                case ProviderTypeRegistrationInvalid:
                    return "Provider type as registered is invalid.";
                case KeysetNotDefined:
                    return "The keyset is not defined.";
                case KeysetRegistrationInvalid:
                    return "Keyset as registered is invalid.";
                case ProviderTypeMismatch:
                    return "Provider type does not match registered value.";
                case SignatureFileCorrupt:
                    return "The digital signature file is corrupt.";
                case ProviderDllInitFailed:
                    return "Provider DLL failed to initialize correctly.";
                case ProviderDllNotFound:
                    return "Provider DLL could not be found.";
                case KeysetParameterInvalid:
                    return "The keyset parameter is invalid.";
                case InternalError:
                    return "An internal error occurred.";
                case BaseError:
                    return "A base error occurred.";
                default:
                    return "Unknown CryptoAPI error.";
            }
        }
    }
    //Other constants used for CryptoAPI and miscellaneous helper functions.
    internal class CryptoConstants
    {
        //Provider names.
        internal const String UnifiedSecurityProviderName = "Microsoft Unified Security Protocol Provider";

        /// <summary>
        /// Several names here share one value (Flag2, Flag2Alt and Flag2Beta are all 2); each is a
        /// separate const, so editing one leaves its twins unchanged.
        /// </summary>
        internal const int Flag128 = 128;
        internal const int Flag64 = 64;
        internal const int Flag32 = 32;
        internal const int Flag16 = 16;
        internal const int Flag8 = 8;
        internal const int Flag4 = 4;
        internal const int Flag2 = 2;
        internal const int Flag2Alt = 2;
        internal const int Flag1 = 1;
        internal const int Flag1Alt = 1;
        internal const int Flag2Beta = 2;
        internal const int Flag16Alt = 16;
        internal const int Flag65536 = 65536;
        internal const int Flag131072 = 131072;
        internal const int Flag1Beta = (0x00000001);
        internal const int Flag2Gamma = (0x00000002);
        internal const int Flag4Alt = (0x00000004);
        internal const int Flag8Alt = (0x00000008);
        internal const int Flag32768 = 32768;
        internal const int Flag1Gamma = (01);

        internal const int Alg6 =     (0x00000006);
        internal const int Alg7 =     (0x00000007);
        internal const int Alg8 =     (0x00000008);
        internal const int Alg9 =     (0x00000009);
        internal const int Alg10 =    (0x0000000a);
        internal const int Alg11 =  (0x0000000b);

        // Object ID strings
        internal const String OidRsaBase = "1.2.840.113549";
        /// <summary>
        /// Each OID in this block extends one of the base arcs above it by further components;
        /// OidPkcs7Digested and OidPkcs7DigestedAlt hold the same string.
        /// </summary>
        internal const String OidPkcs = "1.2.840.113549.1";
        internal const String OidDigestBase = "1.2.840.113549.2";
        internal const String OidEncryptionBase = "1.2.840.113549.3";
        internal const String OidPkcs1 = "1.2.840.113549.1.1";
        internal const String OidPkcs2 = "1.2.840.113549.1.2";
        internal const String OidPkcs3 = "1.2.840.113549.1.3";
        internal const String OidPkcs4 = "1.2.840.113549.1.4";
        internal const String OidPkcs5 = "1.2.840.113549.1.5";
        internal const String OidPkcs6 = "1.2.840.113549.1.6";
        internal const String OidPkcs7 = "1.2.840.113549.1.7";
        internal const String OidPkcs8 = "1.2.840.113549.1.8";
        internal const String OidPkcs9 = "1.2.840.113549.1.9";
        internal const String OidPkcs10 = "1.2.840.113549.1.10";
        internal const String OidPkcs12 = "1.2.840.113549.1.12";

        internal const String OidRsaEncryption = "1.2.840.113549.1.1.1";
        internal const String OidRsaOaep = "1.2.840.113549.1.1.2";
        internal const String OidRsaMd2Rsa = "1.2.840.113549.1.1.3";
        internal const String OidRsaMd4Rsa = "1.2.840.113549.1.1.4";
        internal const String OidRsaMd5Rsa = "1.2.840.113549.1.1.5";
        internal const String OidRsaSha1Rsa = "1.2.840.113549.1.1.6";
        internal const String OidRsaRsaOaep7 = "1.2.840.113549.1.1.7";
        internal const String OidRsaPss = "1.2.840.113549.1.1.8";
        internal const String OidRsaPssSha1 = "1.2.840.113549.1.1.9";
        internal const String OidRsaMgf1 = "1.2.840.113549.1.1.10";
        internal const String OidRsaSha256 = "1.2.840.113549.1.1.11";
        internal const String OidRsaSha384 = "1.2.840.113549.1.1.12";
        internal const String OidRsaSha512 = "1.2.840.113549.1.1.13";
        internal const String OidRsaSha224 = "1.2.840.113549.1.1.14";
        internal const String OidRsaMd2Digest = "1.2.840.113549.1.3.1";
        internal const String OidPkcs7Data = "1.2.840.113549.1.7.1";
        internal const String OidPkcs7Signed = "1.2.840.113549.1.7.2";
        internal const String OidPkcs7Enveloped = "1.2.840.113549.1.7.3";
        internal const String OidPkcs7SignedEnveloped = "1.2.840.113549.1.7.4";
        internal const String OidPkcs7Digested = "1.2.840.113549.1.7.5";
        internal const String OidPkcs7DigestedAlt = "1.2.840.113549.1.7.5";
        internal const String OidPkcs7Encrypted = "1.2.840.113549.1.7.6";
        internal const String OidEmailAddress = "1.2.840.113549.1.9.1";
        internal const String OidUnstructuredName = "1.2.840.113549.1.9.2";
        internal const String OidContentType = "1.2.840.113549.1.9.3";
        internal const String OidMessageDigest = "1.2.840.113549.1.9.4";
        internal const String OidSigningTime = "1.2.840.113549.1.9.5";
        internal const String OidCounterSignature = "1.2.840.113549.1.9.6";
        internal const String OidChallengePassword = "1.2.840.113549.1.9.7";
        internal const String OidUnstructuredAddress = "1.2.840.113549.1.9.8";
        internal const String OidExtensionRequest = "1.2.840.113549.1.9.9";
        internal const String OidSmimeCaps = "1.2.840.113549.1.9.14";
        internal const String OidSmime = "1.2.840.113549.1.9.15";
        internal const String OidSmimeAlt = "1.2.840.113549.1.9.15.1";
        internal const String OidSmimeSigning = "1.2.840.113549.1.9.16.3";
        internal const String OidSmimeSigningV5 = "1.2.840.113549.1.9.16.3.5";
        internal const String OidSmimeSigningV6 = "1.2.840.113549.1.9.16.3.6";
        internal const String OidSmimeSigningV7 = "1.2.840.113549.1.9.16.3.7";


        internal const String OidHmacMd5 = "1.2.840.113549.2.2";
        internal const String OidHmacSha1 = "1.2.840.113549.2.4";
        internal const String OidHmacSha256 = "1.2.840.113549.2.5";

        internal const String OidDesCbc = "1.2.840.113549.3.2";
        internal const String OidRc2Cbc = "1.2.840.113549.3.4";
        internal const String OidDes3Cbc = "1.2.840.113549.3.7";
        internal const String OidRc4 = "1.2.840.113549.3.9";

        //DSA-style.
        internal const String OidDhBase = "1.2.840.10046";
        /// <summary>
        /// The DH and DSA identifiers sit under their own arcs, OidDhBase and OidDsaBase, not under
        /// the RSA arc used by the constants above.
        /// </summary>
        internal const String OidDhPublic = "1.2.840.10046.2.1";
        internal const String OidDsaBase = "1.2.840.10040";
        internal const String OidDsaSig = "1.2.840.10040.4.1";
        internal const String OidDsaSha1 = "1.2.840.10040.4.3";


        internal const int Code5 = 5;
        internal const int Code6 = 6;
        internal const int Code7 = 7;
        internal const int Code8 = 8;
        internal const int Code8Alt = 8;
        internal const int Code9 = 9;
        internal const int Code10 = 10;
        internal const int Code10Alt = 10;
        internal const int Code11 = 11;
        internal const int Code12 = 12;
        internal const int Code13 = 13;
        internal const int Code13Alt = 13;
        internal const int Code14 = 14;
        internal const int Code14Alt = 14;
        internal const int Code15 = 15;
        internal const int Code15Alt = 15;
        internal const int Code16 = 16;
        internal const int Code16Alt = 16;

        internal const int Code3 = 3;
        internal const int Code4 = 4;

        internal const uint FlagBit1 = 0x00000001;
        internal const uint FlagBit2 = 0x00000002;
        internal const uint FlagBit4 = 0x00000004;
        /// <summary>
        /// HighWordMask keeps the upper 16 bits of a 32-bit value, which is the half into which
        /// GenerateKeyCore shifts the key length.
        /// </summary>
        internal const uint HighWordMask = 0xffff0000;

        internal const int OptionOne = 0x1;
        internal const int OptionTwo = 0x2;

        internal const int OptionOneAlt = 0x00000001;
        internal const int OptionTwoAlt = 0x00000002;
        internal const int OptionThree = 0x00000003;
        internal const int OptionFour = 0x00000004;
        internal const int OptionFourAlt = 0x00000004;
        internal const int OptionZero = 0x00000000;

        internal const int Flag67108864 = 0x04000000;

        internal const int Usage1 = 0x01;
        internal const int Usage2 = 0x02;
        internal const int Usage4 = 0x04;
        internal const int Usage16 = 0x10;
        internal const int Usage64 = 0x40;
        internal const int Usage128 = 0x80;
        internal const int Usage256 = 0x0100;
        internal const int Usage512 = 0x0200;
        internal const int Usage1024 = 0x0400;
        internal const int Usage2048 = 0x0800;
        internal const int Usage32768 = 0x8000;
        internal const int Usage16384 = 0x4000;
        internal const int Usage8192 = 0x2000;
        internal const int Usage4096 = 0x1000;

        internal const int Usage256Alt = 0x0100;
        internal const int Usage512Alt = 0x200;
        internal const int Usage1024Alt = 0x0400;
        internal const int Usage2048Alt = 0x0800;
        internal const int Usage4096Alt = 0x1000;

        internal const uint Mask1 = 0x00000001;
        internal const uint Mask2 = 0x00000002;

        internal const uint Mask1Alt = 1;
        internal const uint Mask2Alt = 2;
        internal const uint Mask3 = 3;
        internal const uint Mask4 = 4;
        internal const uint Mask8 = 8;
        internal const uint Mask12 = 12;
        internal const uint Mask16 = 16;
        internal const uint Mask32 = 32;
        internal const uint Mask48 = 48;
        internal const uint Mask64 = 64;
        internal const uint Mask128 = 128;
        internal const uint Mask192 = 192;
        internal const uint Mask256 = 0x00000100;
        internal const uint Mask512 = 0x00000200;
        internal const uint Mask768 = 0x00000300;
        internal const uint Mask1024 = 0x00000400;
        internal const uint Mask2048 = 0x00000800;
        internal const uint Mask3072 = 0x00000c00;
        internal const uint Mask4096 = 0x00001000;
        internal const uint Mask8192 = 0x00002000;
        internal const uint Mask12288 = 0x00003000;
        internal const uint Mask160 = 160;
        internal const uint Mask80 = 80;
        internal const uint Mask240 = 240;
        internal const uint Bit30 = 0x40000000;
        internal const uint Bit31 = 0x80000000;
        /// <summary>
        /// Mask3221225472 is Bit30 and Bit31 combined: 0x40000000 | 0x80000000 = 0xc0000000.
        /// </summary>
        internal const uint Mask3221225472 = 0xc0000000;

        internal const ushort Bits8192 = 0x2000;
        internal const ushort Bits24576 = 0x6000;
        /// <summary>
        /// The unchecked casts wrap negative ints into ushort range: -32768 becomes 0x8000 (32768)
        /// and -24576 becomes 0xA000 (40960), matching the names.
        /// </summary>
        internal const ushort Bits32768 = unchecked((ushort) -32768);
        internal const ushort Bits40960 = unchecked((ushort) -24576);
        internal const ushort ZeroShort = 0x0;

        /// <summary>
        /// Shifting by 8 puts the small value in the high byte: 4 &lt;&lt; 8 = 0x0400 = 1024, and
        /// 10 &lt;&lt; 8 = 0x0A00 = 2560.
        /// </summary>
        internal const ushort Bits1024 = 4 << 8;
        internal const ushort Bits1536 = 6 << 8;
        internal const ushort Bits2048 = 8 << 8;
        internal const ushort Bits2560 = 10 << 8;

        internal const ushort ZeroShortAlt = 0x0;

        internal const ushort TwoShort = 2;
        internal const ushort TwoShortAlt = 2;
        internal const ushort OneShort = 1;
        internal const ushort OneShortAlt = 1;
        internal const ushort ThreeShort = 3;
        internal const ushort TwelveShort = 12;
        internal const ushort TenShort = 10;
        internal const ushort ThreeShortAlt = 3;
        internal const ushort FourShort = 4;
        internal const ushort FourShortAlt = 4;

        internal const ushort FourteenShort = 14;
        internal const ushort FifteenShort = 15;
        internal const ushort SixteenShort = 16;
        internal const ushort SeventeenShort = 17;

        internal const ushort TwelveShortAlt = 12;
        internal const ushort ThirteenShort = 13;
        internal const ushort FourteenShortAlt = 14;

        /// <summary>
        /// Each name carries the decimal form of its hex literal, for example 0xaa04 = 43524 and
        /// 0x660c = 26124.
        /// </summary>
        internal const ushort Tag43524 = 0xaa04;
        internal const ushort Tag41984 = 0xa400;
        internal const ushort Tag9216 = 0x2400;

        internal const ushort Tag43522 = 0xaa02;
        internal const ushort Tag44550 = 0xae06;
        internal const ushort Tag32771 = 0x8003;
        internal const ushort Tag32772 = 0x8004;
        internal const ushort Tag26113 = 0x6601;
        internal const ushort Tag26115 = 0x6603;
        internal const ushort Tag26114 = 0x6602;
        internal const ushort Tag26625 = 0x6801;
        internal const ushort Tag26124 = 0x660c;
        internal const ushort Tag26122 = 0x660a;
        internal const ushort Tag26126 = 0x660e;
        internal const ushort Tag26127 = 0x660f;
        internal const ushort Tag26128 = 0x6610;
        internal const ushort Tag26129 = 0x6611;
        internal const ushort Tag32780 = 0x800c;
        internal const ushort Tag32781 = 0x800d;
        internal const ushort Tag32782 = 0x800e;

        internal const uint Level1 = 0x00000001;
        internal const uint Level2 = 0x00000002;
        internal const uint Level3 = 0x00000003;
        internal const uint Level4 = 0x00000004;

        internal const uint Step1 = 0x00000001;
        internal const uint Step2 = 0x00000002;
        internal const uint Step3 = 0x00000003;
        internal const uint Step4 = 0x00000004;
        internal const uint Step5 = 0x00000005;
        internal const uint Step6 = 0x00000006;
        internal const uint Step7 = 0x00000007;
        internal const uint Step8 = 0x00000008;
        internal const uint Step9 = 0x00000009;
        internal const uint Step10 = 0x0000000A;
        internal const uint Step11 = 0x0000000B;
        internal const uint Step12 = 0x0000000C;
        internal const uint Step13 = 0x0000000D;
        internal const uint Step14 = 0x0000000E;
        internal const uint Step15 = 0x0000000F;

        internal const uint Method1 = 0x00000001;
        internal const uint Method2 = 0x00000002;

        // Helper functions.
        internal static KEYBLOB ReadKeyBlob(byte[] data, int length)
        {
            // Keeps every integer field in the byte order it has inside the blob.
            return ReadKeyBlobCore(data, length, false);
        }

        /// <summary>
        /// Reads a header struct, an RSAPUBKEY struct and then seven integers laid back to back.
        /// Their sizes come from bitlen: full length (bitlen/8) for the modulus and private
        /// exponent, half length (bitlen/16) for the five values between them. For a 2048-bit key
        /// that is 256 bytes, then five runs of 128, then 256, so the reads expect length to cover
        /// both structs plus 1152 bytes.
        /// </summary>
        internal static KEYBLOB ReadKeyBlobCore(byte[] data, int length, bool reverse)
        {
            IntPtr buffer;
            // The bytes are copied to unmanaged memory so PtrToStructure can map the native header
            // and public-key structs directly onto them.
            buffer = Marshal.AllocHGlobal(length);
            Marshal.Copy(data, 0, buffer, length);
            // offset is the running read address, held as a long and advanced by each struct's
            // marshalled size and then by each field's byte count.
            long offset = (long)buffer;
            // A fresh KEYBLOB; its array fields are filled only by the ReadBlobField calls below.
            KEYBLOB blob = new KEYBLOB();
            blob.blobheader = (BLOBHEADER)Marshal.PtrToStructure((IntPtr)offset, typeof(BLOBHEADER));
            // Marshal.SizeOf gives the native size of the struct, so the next read starts exactly
            // where the native layout places the public-key struct.
            offset += Marshal.SizeOf(blob.blobheader);
            blob.rsapubkey = (RSAPUBKEY)Marshal.PtrToStructure((IntPtr)offset, typeof(RSAPUBKEY));
            offset += Marshal.SizeOf(blob.rsapubkey);
            // This magic comparison is the only format check; any other value rejects the blob
            // with code 280 before any integer field is read.
            if (blob.rsapubkey.magic != 843141970)
            {
                String message = "The certificate could not be decoded: corrupt RSA key blob.";
                throw new MailException(280, message);
            }
            // The call order mirrors the blob layout, and every call advances offset, so
            // reordering these lines would shift every later field.
            ReadBlobField(ref offset, ref blob.modulus, blob.rsapubkey.bitlen / 8, reverse);
            ReadBlobField(ref offset, ref blob.prime1, blob.rsapubkey.bitlen / (2 * 8), reverse);
            ReadBlobField(ref offset, ref blob.prime2, blob.rsapubkey.bitlen / (2 * 8), reverse);
            ReadBlobField(ref offset, ref blob.exponent1, blob.rsapubkey.bitlen / (2 * 8), reverse);
            ReadBlobField(ref offset, ref blob.exponent2, blob.rsapubkey.bitlen / (2 * 8), reverse);
            ReadBlobField(ref offset, ref blob.coefficient, blob.rsapubkey.bitlen / (2 * 8), reverse);
            ReadBlobField(ref offset, ref blob.privateExponent, blob.rsapubkey.bitlen / 8, reverse);

            // The buffer is freed only after all fields have been copied into managed arrays,
            // because ReadBlobField reads straight from it.
            Marshal.FreeHGlobal(buffer);
            return blob;
        }

        /// <summary>
        /// Allocates a new array of size bytes, copies from the current address and moves offset
        /// past it, so successive calls walk the blob in order. When reverse is set, only this
        /// field is flipped, e.g. {1,2,3} becomes {3,2,1}.
        /// </summary>
        private static void ReadBlobField(ref long offset, ref byte[] field, int size, bool reverse)
        {
            field = new byte[size];
            Marshal.Copy(new IntPtr(offset), field, 0, size);
            offset += size;
            if (reverse)
            {
                Array.Reverse(field, 0, size);
            }
        }

        /// <summary>
        /// Takes the key fields through _iXi at indices 1 and 3 to 8, and the public exponent
        /// through _6WG at index 2, cast to uint. This index order (modulus, public exponent,
        /// private exponent, primes, CRT exponents, coefficient) differs from the native blob order
        /// that ReadKeyBlobCore follows.
        /// </summary>
        internal static RsaKey ParseRsaKey(byte[] encoded, bool reverse)
        {
            try
            {
                Asn1Node node = new Asn1Node(encoded);
                node._Qo();
                node._iXi(0);
                RsaKey key;
                key = default(RsaKey);
                key.modulus = node._iXi(1);
                key.publicExponent = (uint)node._6WG(2);
                key.privateExponent = node._iXi(3);
                key.prime1 = node._iXi(4);
                key.prime2 = node._iXi(5);
                key.exponent1 = node._iXi(6);
                key.exponent2 = node._iXi(7);
                key.coefficient = node._iXi(8);
                // The public exponent is a uint rather than a byte array, so it is the one value
                // left out of the reversal.
                if (reverse)
                {
                    Array.Reverse(key.modulus);
                    Array.Reverse(key.privateExponent);
                    Array.Reverse(key.prime1);
                    Array.Reverse(key.prime2);
                    Array.Reverse(key.exponent1);
                    Array.Reverse(key.exponent2);
                    Array.Reverse(key.coefficient);
                }
                return key;
            }
            catch (MailException ex)
            {
                // A MailException raised while parsing is rewrapped under code 280, the same code
                // ReadKeyBlobCore uses for a bad blob, with the inner message embedded; exceptions
                // of other types pass through unchanged.
                String message = String.Format("The certificate could not be decoded: {0}.", ex.GetErrorMessage());
                throw new MailException(280, message);
            }
        }

        // Opens the specified certificate store.
        internal static IntPtr OpenCertificateStore(int flags, String storeName)
        {
            // Only flags and storeName come from the caller; the first three arguments are fixed.
            // A zero handle is treated as failure and becomes MailException 271 with the formatted
            // last native error, so this method never returns a zero handle.
            IntPtr store = WinSSL.CertOpenStore(10, 0, (IntPtr)0, flags, storeName);
            if (store == new IntPtr(0))
            {
                String message = "Cannot open certificate store: " + NSSystem.FormatLastError();
                throw new MailException(271, message);
            }
            return store;
        }
    }

    // CryptoAPI provider context and key helpers.
    internal partial class CryptoKeyContainer
    {
        // Provider types
        internal const uint ProviderTypeRsaFull = 1;
        /// <summary>
        /// ParseProviderName maps names only to RsaFull, Dss, DssDh, DhSchannel, RsaAes or
        /// RsaSchannel; any other type in this list reaches the native call only as a numeric
        /// suffix on the name.
        /// </summary>
        internal const uint ProviderTypeRsaSig = 2;
        internal const uint ProviderTypeDss = 3;
        internal const uint ProviderTypeFortezza = 4;
        internal const uint ProviderTypeMsExchange = 5;
        internal const uint ProviderTypeSsl = 6;
        internal const uint ProviderTypeRsaSchannel = 12;
        internal const uint ProviderTypeDssDh = 13;
        internal const uint ProviderTypeEcdsaSig = 14;
        internal const uint ProviderTypeEcnraSig = 15;
        internal const uint ProviderTypeEcdsaFull = 16;
        internal const uint ProviderTypeEcnraFull = 17;
        internal const uint ProviderTypeDhSchannel = 18;
        internal const uint ProviderTypeSpyrus = 20;
        internal const uint ProviderTypeRng = 21;
        internal const uint ProviderTypeIntelSec = 22;
        internal const uint ProviderTypeRsaAesX = 23;
        internal const uint ProviderTypeRsaAes = 24;
        /// <summary>
        /// Both handles start as IntPtr.Zero; AcquireContextCore runs ReleaseHandles before writing
        /// a new provider handle, and the key calls below write their result into hKey by
        /// reference.
        /// </summary>
        IntPtr hProv;    //HCRYPTPROV
        IntPtr hKey;    //HCRYPTKEY

        internal CryptoKeyContainer() : base()
        {
            hProv = IntPtr.Zero;
            hKey = IntPtr.Zero;
        }

        /// <summary>
        /// The finalizer runs the same ReleaseHandles sequence that AcquireContextCore runs before
        /// acquiring, so both paths call _dob and then _WHB in that order.
        /// </summary>
        ~CryptoKeyContainer()
        {
            ReleaseHandles();
        }

        /// <summary>
        /// Returns the current raw handle, which is IntPtr.Zero on a new instance; a later
        /// AcquireContextCore can replace it.
        /// </summary>
        internal IntPtr ProviderHandle()
        {
            return hProv;
        }

        /// <summary>
        /// Returns the key handle last written by TryGetUserKey, GenerateKeyCore or ImportKeyCore;
        /// it is IntPtr.Zero on a new instance.
        /// </summary>
        internal IntPtr KeyHandle()
        {
            return hKey;
        }

        internal void ReleaseHandles()
        {
            _dob();
            _WHB();
        }

        /// <summary>
        /// Resolves a provider type and may rewrite the name through ref. When StringUtil._Hch
        /// accepts the name, RsaFull is returned and the name is left as is. A suffix after a colon
        /// sets the type directly: "MyCSP:24" yields 24 and the name becomes "MyCSP". Otherwise the
        /// name is matched ordinally and case-insensitively against a fixed table, and RsaFull is
        /// the fallback for anything unmatched.
        /// </summary>
        static public uint ParseProviderName(ref String providerName)
        {
            uint providerType = ProviderTypeRsaFull;
            if (StringUtil._Hch(providerName))
            {
                return providerType;
            }
            // The test colon > 0 excludes a leading colon, so ":24" is not split and goes to the
            // name table whole.
            int colon = providerName.IndexOf(':');
            if (colon > 0)
            {
                try
                {
                    // The name is shortened only after the parse succeeds. A suffix such as "x",
                    // "-1" or a value above uint.MaxValue throws, lands in the empty catch, and
                    // leaves the caller's string intact with its colon, so it then falls through
                    // to the table.
                    providerType = UInt32.Parse(providerName.Substring(colon + 1));
                    providerName = providerName.Substring(0, colon);
                    return providerType;
                }
                catch (Exception)
                {
                }
            }
            // Two different names map to DssDh, and a name matched here keeps its text, since only
            // the suffix path rewrites it.
            if (0 == String.Compare(providerName, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", StringComparison.OrdinalIgnoreCase))
                return ProviderTypeDssDh;
            else if (0 == String.Compare(providerName, "Microsoft Base DSS Cryptographic Provider", StringComparison.OrdinalIgnoreCase))
                return ProviderTypeDss;
            else if (0 == String.Compare(providerName, "Microsoft DH SChannel Cryptographic Provider", StringComparison.OrdinalIgnoreCase))
                return ProviderTypeDhSchannel;
            else if (0 == String.Compare(providerName, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", StringComparison.OrdinalIgnoreCase))
                return ProviderTypeDssDh;
            else if (0 == String.Compare(providerName, "Microsoft Enhanced RSA and AES Cryptographic Provider", StringComparison.OrdinalIgnoreCase))
                return ProviderTypeRsaAes;
            else if (0 == String.Compare(providerName, "Microsoft RSA SChannel Cryptographic Provider", StringComparison.OrdinalIgnoreCase))
                return ProviderTypeRsaSchannel;
            else
                return providerType;
        }

        internal void AcquireContext(String providerName)
        {
            // Shared path with no container name and flags 0.
            AcquireContextCore(providerName, null, 0);
        }

        internal void AcquireContextWithContainer(String providerName, String container)
        {
            // Same as AcquireContext, but names the key container to open or create.
            AcquireContextCore(providerName, container, 0);
        }

        // If the container exists, it is opened.
        // Otherwise, a new key container is created.
        internal void AcquireContextCore(String providerName, String container, uint flags)
        {
            // Handles from any earlier acquire go through ReleaseHandles first, because
            // CryptAcquireContext writes a new provider handle into hProv.
            ReleaseHandles();
            // An empty name becomes null before parsing, so both ParseProviderName and the native
            // call see null rather than an empty string.
            if (providerName != null && providerName.Length == 0)
                providerName = null;
            uint providerType = ParseProviderName(ref providerName);
            // By this point ParseProviderName may have stripped a ":type" suffix, so the native
            // call gets the bare name and the type as separate arguments.
            if (!WinSSL.CryptAcquireContext.Invoke(ref hProv, container, providerName, providerType, flags))
            {
                // When the caller's flags already contain the bit valued 16, a failed acquire
                // returns without a retry or an exception.
                if ((flags & ProviderTypeEcdsaFull) != ProviderTypeEcdsaFull)
                {
                    // Only a missing keyset leads to a second attempt, which ORs 8 into the
                    // caller's flags and keeps every other argument. Any other error, and a failed
                    // retry, raise MailException 221 with the formatted last error.
                    if (CryptoApiException.KeysetNotFound == NSSystem.GetLastError())
                    {
                        if (!WinSSL.CryptAcquireContext.Invoke(ref hProv, container, providerName, providerType, 8u | flags))
                        {
                            String message = String.Format("Could not create new keyset: {0}", NSSystem.FormatLastError());
                            throw new MailException(221, message);
                        }
                    }
                    else
                    {
                        String message = String.Format("Could not acquire CSP: {0}", NSSystem.FormatLastError());
                        throw new MailException(221, message);
                    }

                }
            }
        }

        /// <summary>
        /// Throwing form of TryGetUserKey: a false result becomes MailException 221, otherwise the
        /// handle it stored in hKey is returned.
        /// </summary>
        internal IntPtr GetUserKey(int keySpec)
        {
            if (!TryGetUserKey(keySpec))
            {
                throw new MailException(221, "Cannot find user key.");
            }
            return hKey;
        }

        /// <summary>
        /// Calls _WHB before CryptGetUserKey writes the key for keySpec into hKey; hProv is
        /// expected to come from a successful acquire.
        /// </summary>
        internal bool TryGetUserKey(int keySpec)
        {
            _WHB();
            return WinSSL.CryptGetUserKey.Invoke(hProv, keySpec, ref hKey);
        }

        internal void GenerateKey(int algorithm, uint keyLength)
        {
            // Passes flags 1, which GenerateKeyCore places in the low 16 bits.
            GenerateKeyCore(algorithm, keyLength, 1);
        }

        internal void GenerateKeyCore(int algorithm, uint keyLength, int flags)
        {
            // The key length occupies the upper 16 bits and the flags the lower ones: a 2048-bit
            // request with flags 1 gives (2048 << 16) | 1 = 0x08000001. Bits of keyLength above 16
            // are shifted out of the uint, so 65536 would encode as 0.
            if (!WinSSL.CryptGenKey.Invoke(hProv, algorithm, (keyLength << 16) | (uint)flags, ref hKey))
            {
                throw new MailException(222, "Could not generate key.");
            }
        }

        internal void ImportKey(byte[] keyBlob)
        {
            // Imports with flags 1.
            ImportKeyCore(keyBlob, 1);
        }

        internal void ImportKeyCore(byte[] keyBlob, uint flags)
        {
            // keyBlob must be non-null, since its Length supplies the size. On failure the last
            // native error code becomes the exception code and the fixed message is kept, so
            // GetErrorMessage text is not used.
            if (!WinSSL.CryptImportKey.Invoke(hProv, keyBlob, keyBlob.Length, IntPtr.Zero, flags, ref hKey))
            {
                throw new CryptoApiException(NSSystem.GetLastError(), "Could not import key.");
            }
        }

        internal void SetKeyProperty(IntPtr handle, String property, byte[] value, int valueLength, uint flags)
        {
            // Unlike the CryptoAPI calls above, NCryptSetProperty reports failure as a nonzero
            // return rather than false, yet the exception code still comes from the last native
            // error and not from that return value.
            if (0 != WinSSL.NCryptSetProperty.Invoke(handle, property, value, valueLength, flags))
            {
                throw new CryptoApiException(NSSystem.GetLastError(), "Failed on invoking NCryptSetProperty.");
            }
        }

        internal void ExportKey(IntPtr key, IntPtr exportKey, String blobType, IntPtr parameterList, byte[] output, int outputLength, out int resultLength, int flags)
        {
            // Follows the same nonzero-failure pattern. No buffer is allocated here: the caller's
            // output array and stated length are passed as given, and resultLength is set by the
            // native call.
            if (0 != WinSSL.NCryptExportKey.Invoke(key, exportKey, blobType, parameterList, output, outputLength, out resultLength, flags))
            {
                throw new CryptoApiException(NSSystem.GetLastError(), "Failed on invoking NCryptExportKey.");
            }
        }
    }
}

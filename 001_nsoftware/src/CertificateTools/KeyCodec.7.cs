namespace CertificateTools
{
    // Constants KeyCodec's other pieces read (curve ids as CurveParameters/EcdhKeyExchange number them,
    // OpenSSH key-type names and magic, the KeyFormat setting).
    internal partial class KeyCodec
    {
        public const int CurveSecp256k1 = 10;
        public const int CurveBrainpoolP160R1 = 11, CurveBrainpoolP192R1 = 12, CurveBrainpoolP224R1 = 13, BP256CurveId = 14,
            CurveBrainpoolP320R1 = 15, BlockSize = 16, BP512CurveId = 17;
        public const int CurveBrainpoolP160T1 = 18, CurveBrainpoolP192T1 = 19, CurveBrainpoolP224T1 = 20, BcfksFileFormat = 21,
            BcfksFormat = 22, CurveBrainpoolP384T1 = 23, ByteShift3 = 24;
        public const int ByteMask = 255;

        public const string RsaKeyType = "ssh-rsa";
        public const string DsaKeyType = "ssh-dss";
        public const string EcdsaNistP256KeyType = "ecdsa-sha2-nistp256";
        public const string EcdsaNistP384KeyType = "ecdsa-sha2-nistp384";
        public const string EcdsaNistP521KeyType = "ecdsa-sha2-nistp521";
        public const string Ed25519KeyType = "ssh-ed25519";
        public const string Ed448KeyType = "ssh-ed448";
        public const string OpenSshKeyMagic = "openssh-key-v1";

        /// <summary>KeyFormat setting: 1 = PEM output.</summary>
        public static int DefaultIndex = 0;

        /// <summary>Lower-case hex digest (MD5, SHA1, SHA256…) of data, the form thumbprints are compared in.</summary>
        public static string ComputeKeyDigest(string hashName, byte[] data)
        {
            using (System.Security.Cryptography.HashAlgorithm h = System.Security.Cryptography.HashAlgorithm.Create(hashName.ToUpperInvariant().Replace("-", "")))
            {
                if (h == null) throw new NativeException(272, "Unsupported thumbprint hash algorithm.");
                return StringUtil.ToHex(h.ComputeHash(data)).ToLowerInvariant();
            }
        }

        /// <summary>Base64 of data; singleLine false breaks it into 64-character lines.</summary>
        public static string EncodeBase64Bytes(byte[] data, bool singleLine)
        {
            return System.Convert.ToBase64String(data, singleLine ? System.Base64FormattingOptions.None : System.Base64FormattingOptions.InsertLineBreaks);
        }

        /// <summary>Store type name (User, Machine, PFXFile…) for messages.</summary>
        public static string FormatName(int storeType)
        {
            string name = System.Enum.GetName(typeof(nsoftware.@async.IPWorks.CertStoreTypes), storeType);
            return name == null ? storeType.ToString() : name.Substring(3);
        }
    }
}

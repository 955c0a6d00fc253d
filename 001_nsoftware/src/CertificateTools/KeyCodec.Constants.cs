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
            /// <summary>True when the text is non-empty Base64 (white space allowed), so it is decoded before use.</summary>
        public static bool IsBase64Text(string data)
        {
            string compact = System.Text.RegularExpressions.Regex.Replace(data ?? "", "\\s", "");
            if (compact.Length == 0 || compact.Length % 4 != 0 || !System.Text.RegularExpressions.Regex.IsMatch(compact, "^[A-Za-z0-9+/]*={0,2}$"))
                return false;
            return true;
        }

        /// <summary>True for the store types whose Store value names a file (PFXFile, JKSFile, PEMKeyFile…).</summary>
        public static bool IsStringTag(int storeType)
        {
            switch (storeType)
            {
                case 2: case 4: case 6: case 8: case 11: case 13: case 14: case 16: case 18: case 21: return true;
                default: return false;
            }
        }

        public static Certificate2[] ToCertificateArray(Asn1Support.ObjectList chain)
        {
            Certificate2[] result = new Certificate2[chain.Count];
            for (int i = 0; i < chain.Count; i++) result[i] = (Certificate2)chain[i];
            return result;
        }

        /// <summary>Every "CERTIFICATE" PEM block of the file at path, in file order.</summary>
        public static System.Collections.Generic.List<Certificate2> SplitPemCertificates(string path)
        {
            System.Collections.Generic.List<Certificate2> result = new System.Collections.Generic.List<Certificate2>();
            string text = System.IO.File.ReadAllText(path);
            const string begin = "-----BEGIN CERTIFICATE-----", end = "-----END CERTIFICATE-----";
            for (int start = text.IndexOf(begin); start >= 0; start = text.IndexOf(begin, start + 1))
            {
                int stop = text.IndexOf(end, start);
                if (stop < 0) break;
                result.Add(new Certificate2(StringUtil.GetBytes(text.Substring(start, stop + end.Length - start))));
            }
            return result;
        }

        /// <summary>Whether the macOS Security framework (the system trust store) is there to evaluate chains.</summary>
        public static bool IsCfAvailable()
        {
            return System.IO.Directory.Exists("/System/Library/Frameworks/Security.framework");
        }
            /// <summary>ASN.1 time of a certificate validity bound: UTCTime (tag 23) for 1950-2049, else
        /// GeneralizedTime (tag 24), reported through tag[0].</summary>
        public static string FormatAsn1Time(System.DateTime time, int[] tag)
        {
            bool utc = time.Year >= 1950 && time.Year < 2050;
            tag[0] = utc ? 23 : 24;
            return new Asn1DateTime(time).ToAsn1String(utc);
        }

        /// <summary>RSA key in the XML key-value form (the private fields when asked).</summary>
        public static string RsaToXml(System.Security.Cryptography.RSAParameters key, bool includePrivate)
        {
            string xml = "<RSAKeyValue>" + XmlField("Modulus", key.Modulus) + XmlField("Exponent", key.Exponent);
            if (includePrivate)
                xml += XmlField("P", key.P) + XmlField("Q", key.Q) + XmlField("DP", key.DP) + XmlField("DQ", key.DQ) + XmlField("InverseQ", key.InverseQ) + XmlField("D", key.D);
            return xml + "</RSAKeyValue>";
        }

        /// <summary>DSA key in the XML key-value form (X when asked).</summary>
        public static string DsaToXml(System.Security.Cryptography.DSAParameters key, bool includePrivate)
        {
            string xml = "<DSAKeyValue>" + XmlField("P", key.P) + XmlField("Q", key.Q) + XmlField("G", key.G) + XmlField("Y", key.Y);
            if (includePrivate) xml += XmlField("X", key.X);
            return xml + "</DSAKeyValue>";
        }

        private static string XmlField(string name, byte[] value)
        {
            return value == null ? "" : "<" + name + ">" + System.Convert.ToBase64String(value) + "</" + name + ">";
        }
            /// <summary>The certificate's EC public key as a CurveParameters (curve id, X and Y padded to the field length).</summary>
        public static object ExportEcKeyObject(Certificate2 certificate)
        {
            IConnectionHandler ecKey = (IConnectionHandler)certificate.GetPublicKey();
            CurveParameters curve = new CurveParameters();
            curve.Curve = CurveRegistry.FindCurve(ecKey.GetStateHolder());
            curve.X = CurveParameters.Pad(CurveRegistry.ToUnsigned(ecKey.GetHandler().GetAffineXCoord()), curve.GetFieldLength());
            curve.Y = CurveParameters.Pad(CurveRegistry.ToUnsigned(ecKey.GetHandler().GetAffineYCoord()), curve.GetFieldLength());
            return curve;
        }

        /// <summary>The certificate's EdDSA public key as a CurveParameters (curve id and raw key).</summary>
        public static object ExportEdKeyObject(Certificate2 certificate)
        {
            EdPublicKey edKey = (EdPublicKey)certificate.GetPublicKey();
            return new CurveParameters { CurveId = edKey.GetCurve().GetId(), PublicKey = edKey.GetKeyBytes() };
        }
    }
}

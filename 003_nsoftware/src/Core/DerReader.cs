using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Core {
    /// <summary>
    /// DER pieces of the X.509, CRL and OCSP path: signed-object splitting, signature checks with
    /// the issuer's key, distribution points and OCSP locations of a certificate.
    /// </summary>
    internal static class DerReader {
        internal const string OidCrlDistributionPoints = "2.5.29.31";
        internal const string OidAuthorityInfoAccess = "1.3.6.1.5.5.7.1.1";
        internal const string OidOcsp = "1.3.6.1.5.5.7.48.1";
        internal const string OidOcspBasic = "1.3.6.1.5.5.7.48.1.1";

        internal static string FormatDate(DateTime a) {
            return a.Millisecond == 0 ? a.ToString("yyyy-MM-dd HH:mm:ss") : a.ToString("yyyy-MM-dd HH:mm:ss.FFF");
        }

        /// <summary>Splits SEQUENCE { tbs, AlgorithmIdentifier, BIT STRING } into its parts.</summary>
        internal static void SplitSigned(ReadOnlyMemory<byte> der, out ReadOnlyMemory<byte> tbs, out string algOid, out byte[] signature) {
            var outer = new AsnReader(der, AsnEncodingRules.DER).ReadSequence();
            tbs = outer.ReadEncodedValue();
            var alg = outer.ReadSequence();
            algOid = alg.ReadObjectIdentifier();
            signature = outer.ReadBitString(out _);
        }

        /// <summary>Checks a signature over data with the public key of signer (RSA or ECDSA).</summary>
        internal static bool VerifySignature(X509Certificate2 signer, string algOid, byte[] data, byte[] signature) {
            HashAlgorithmName hash;
            bool ec;
            switch (algOid) {
                case "1.2.840.113549.1.1.5": hash = HashAlgorithmName.SHA1; ec = false; break;
                case "1.2.840.113549.1.1.11": hash = HashAlgorithmName.SHA256; ec = false; break;
                case "1.2.840.113549.1.1.12": hash = HashAlgorithmName.SHA384; ec = false; break;
                case "1.2.840.113549.1.1.13": hash = HashAlgorithmName.SHA512; ec = false; break;
                case "1.2.840.10045.4.1": hash = HashAlgorithmName.SHA1; ec = true; break;
                case "1.2.840.10045.4.3.2": hash = HashAlgorithmName.SHA256; ec = true; break;
                case "1.2.840.10045.4.3.3": hash = HashAlgorithmName.SHA384; ec = true; break;
                case "1.2.840.10045.4.3.4": hash = HashAlgorithmName.SHA512; ec = true; break;
                default: return false;
            }
            try {
                if (!ec) {
                    using (RSA rsa = signer.GetRSAPublicKey()) {
                        return rsa != null && rsa.VerifyData(data, signature, hash, RSASignaturePadding.Pkcs1);
                    }
                }
                using (ECDsa key = signer.GetECDsaPublicKey()) {
                    return key != null && key.VerifyData(data, EcdsaDerToRaw(signature, (key.KeySize + 7) / 8), hash);
                }
            } catch (CryptographicException) {
                return false;
            } catch (NotImplementedException) {
                return false;
            }
        }

        private static byte[] EcdsaDerToRaw(byte[] der, int size) {
            var seq = new AsnReader(der, AsnEncodingRules.DER).ReadSequence();
            byte[] raw = new byte[size * 2];
            for (int i = 0; i < 2; i++) {
                byte[] v = seq.ReadIntegerBytes().ToArray();
                int skip = v.Length > size ? v.Length - size : 0;
                Buffer.BlockCopy(v, skip, raw, i * size + size - (v.Length - skip), v.Length - skip);
            }
            return raw;
        }

        /// <summary>True when cert was signed by issuer (names match and the signature checks out).</summary>
        internal static bool IsSignedBy(X509Certificate2 cert, X509Certificate2 issuer) {
            if (!SameName(cert.IssuerName, issuer.SubjectName)) {
                return false;
            }
            SplitSigned(cert.RawData, out ReadOnlyMemory<byte> tbs, out string alg, out byte[] sig);
            return VerifySignature(issuer, alg, tbs.ToArray(), sig);
        }

        internal static bool IsSelfSigned(X509Certificate2 cert) {
            return SameName(cert.IssuerName, cert.SubjectName);
        }

        internal static bool SameName(X500DistinguishedName a, X500DistinguishedName b) {
            if (a.RawData.AsSpan().SequenceEqual(b.RawData)) {
                return true;
            }
            return string.Equals(a.Decode(X500DistinguishedNameFlags.None), b.Decode(X500DistinguishedNameFlags.None), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Serial number as an unsigned big-endian magnitude, for comparisons.</summary>
        internal static BigInteger Serial(ReadOnlySpan<byte> bigEndian) {
            byte[] le = bigEndian.ToArray();
            Array.Reverse(le);
            return new BigInteger(le);
        }

        internal static BigInteger Serial(X509Certificate2 cert) {
            byte[] le = cert.GetSerialNumber();
            return new BigInteger(le);
        }

        /// <summary>The HTTP(S) locations of the CRL distribution points extension.</summary>
        internal static List<string> CrlLocations(X509Certificate2 cert) {
            var result = new List<string>();
            X509Extension ext = cert.Extensions[OidCrlDistributionPoints];
            if (ext == null) {
                return result;
            }
            var points = new AsnReader(ext.RawData, AsnEncodingRules.DER).ReadSequence();
            while (points.HasData) {
                var dp = points.ReadSequence();
                if (!dp.HasData || !dp.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0))) {
                    continue;
                }
                var dpName = dp.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0));
                if (dpName.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0))) {
                    ReadUris(dpName.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)), result);
                }
            }
            return result;
        }

        /// <summary>The OCSP responder locations of the authority information access extension.</summary>
        internal static List<string> OcspLocations(X509Certificate2 cert) {
            var result = new List<string>();
            X509Extension ext = cert.Extensions[OidAuthorityInfoAccess];
            if (ext == null) {
                return result;
            }
            var seq = new AsnReader(ext.RawData, AsnEncodingRules.DER).ReadSequence();
            while (seq.HasData) {
                var ad = seq.ReadSequence();
                string method = ad.ReadObjectIdentifier();
                var name = new List<string>();
                ReadUris(ad, name);
                if (method == OidOcsp) {
                    result.AddRange(name);
                }
            }
            return result;
        }

        // GeneralName uniformResourceIdentifier is [6] IMPLICIT IA5String; other choices are skipped.
        private static void ReadUris(AsnReader names, List<string> into) {
            var uriTag = new Asn1Tag(TagClass.ContextSpecific, 6);
            while (names.HasData) {
                if (names.PeekTag().HasSameClassAndValue(uriTag)) {
                    into.Add(names.ReadCharacterString(UniversalTagNumber.IA5String, uriTag));
                } else {
                    names.ReadEncodedValue();
                }
            }
        }

        /// <summary>Reads UTCTime or GeneralizedTime.</summary>
        internal static DateTime ReadTime(AsnReader r) {
            if (r.PeekTag().HasSameClassAndValue(Asn1Tag.UtcTime)) {
                return r.ReadUtcTime().UtcDateTime;
            }
            return r.ReadGeneralizedTime().UtcDateTime;
        }

        internal static bool NextIsTime(AsnReader r) {
            if (!r.HasData) {
                return false;
            }
            Asn1Tag t = r.PeekTag();
            return t.HasSameClassAndValue(Asn1Tag.UtcTime) || t.HasSameClassAndValue(Asn1Tag.GeneralizedTime);
        }
    }
}

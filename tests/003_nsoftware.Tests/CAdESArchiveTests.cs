using System.Collections.Generic;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests003
{
    /// <summary>CAdES archive timestamps made by Core.CadesSigner (as CAdESLevelsTests): the archive-time-stamp-v3 imprint
    /// recomputed from the saved bytes (ETSI EN 319 122-1 5.5.3, with the ats-hash-index-v3 its token carries) and the
    /// first-commit SBCMS reader's check of the archive timestamp.</summary>
    public class CAdESArchiveTests
    {
        // The TLVs inside a BER element (one-octet tags; an indefinite length ends at an end-of-contents).
        static List<byte[]> Fields(byte[] tlv)
        {
            var r = new List<byte[]>();
            for (int p = Header(tlv, 0, out _), e; p < tlv.Length && tlv[p] != 0; p = e) { e = End(tlv, p); r.Add(tlv.Skip(p).Take(e - p).ToArray()); }
            return r;
        }
        static int End(byte[] b, int p)
        {
            int q = Header(b, p, out int len);
            if (b[p + 1] != 0x80) return q + len;
            while (b[q] != 0) q = End(b, q);
            return q + 2;
        }
        static int Header(byte[] b, int p, out int len)
        {
            p++; len = b[p++];
            if (len > 0x80) { int n = len & 0x7f; len = 0; while (n-- > 0) len = len * 256 + b[p++]; }
            return p;
        }
        // The first signer's fields and its unsigned attributes (type, value SET) of a SignedData ContentInfo.
        static List<List<byte[]>> Unsigned(byte[] contentInfo, out List<byte[]> signedData, out List<byte[]> signer)
        {
            signedData = Fields(Fields(Fields(contentInfo)[1])[0]);
            signer = Fields(Fields(signedData.Last())[0]);
            return Fields(signer.Last()).Select(Fields).ToList();
        }
        static bool Is(byte[] oid, string s) { return oid.SequenceEqual(new Org.BouncyCastle.Asn1.DerObjectIdentifier(s).GetEncoded()); }
        static byte[] H(string alg, params byte[][] parts) { return DigestUtilities.CalculateDigest(alg, parts.SelectMany(x => x).ToArray()); }

        /// <summary>Recomputes the archive-time-stamp-v3 imprint: content type, content hash, the signer's fields up to its
        /// signature value, the hash index (whose certificate and unsigned attribute value hashes are checked too).</summary>
        static bool ImprintMatches(byte[] signed)
        {
            var attrs = Unsigned(signed, out var sd, out var si);
            var ats = attrs.Single(a => Is(a[0], "0.4.0.1733.2.4"));
            byte[] token = Fields(ats[1])[0];
            var info = new Org.BouncyCastle.Tsp.TimeStampToken(Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(token)).TimeStampInfo;
            string alg = info.MessageImprintAlgOid;
            byte[] index = Fields(Unsigned(token, out _, out _).Single(a => Is(a[0], "0.4.0.19122.1.5"))[1])[0];
            var hashes = Fields(index).Select(f => Fields(f).Select(o => o.Skip(2).ToArray()).ToList()).ToList();
            Assert.Equal(Fields(sd.Single(f => f[0] == 0xA0)).Select(c => H(alg, c)), hashes[1]);
            Assert.Equal(attrs.Where(a => a != ats).SelectMany(a => Fields(a[1]).Select(v => H(alg, a[0], v))), hashes[3]);
            byte[] imprint = H(alg, new[] { Fields(sd[2])[0], H(alg, Encoding.ASCII.GetBytes("long-term content")) }.Concat(si.Take(6)).Concat(new[] { index }).ToArray());
            return imprint.SequenceEqual(info.GetMessageImprintDigest());
        }

        static bool ReaderAccepts(byte[] signed)
        {
            var msg = new SBCMS.TElSignedCMSMessage();
            msg.Open(new System.IO.MemoryStream(signed), null);
            var ts = msg[0].get_ValidationTimestamps(msg[0].ValidationTimestampCount - 1);
            return ts.TimestampType == SBCMS.TSBCMSTimestampType.cvtArchive3 && ts.Validate();
        }

        [Theory]
        [InlineData(5, 0, 5)]   // baseline LTA made
        [InlineData(4, 5, 5)]   // baseline LT upgraded to LTA
        [InlineData(14, 16, 28)] // XL upgraded to A (archive v3 by default; signing-certificate-v2: read as extended)
        public void ArchiveTimestampImprintIsRecomputed(int level, int upgradeTo, int readLevel)
        {
            byte[] signed = CAdESLevelsTests.Sign(level, false, upgradeTo);
            Assert.True(ImprintMatches(signed));
            Assert.True(ReaderAccepts(signed));
            var engine = new Core.CadesVerifier(new nsoftware.SecureBlackbox.CAdESVerifier(), new object());
            engine.SetRawCertificate(signed);
            engine.Verify();
            Assert.Equal(readLevel, ((Core.CadesSignatureSettings)engine.NewSignatures.GetEntry(0)).GetSigningLevel());
        }

        [Fact]
        public void ChangedSignatureValueBreaksTheImprint()
        {
            byte[] signed = CAdESLevelsTests.Sign(5, false);
            Unsigned(signed, out _, out var si);
            byte[] value = si[5];
            int at = Enumerable.Range(0, signed.Length - value.Length).First(i => signed.Skip(i).Take(value.Length).SequenceEqual(value));
            signed[at + value.Length - 1] ^= 1;
            Assert.False(ImprintMatches(signed));
            Assert.False(ReaderAccepts(signed));
        }
    }
}

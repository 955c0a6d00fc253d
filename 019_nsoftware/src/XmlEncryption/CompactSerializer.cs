/*
 * Static helpers: ParseSegments hands s and the separator "." to a StringSplitter and appends each
 * item it yields to v. CopyStreamAsync pumps is0 into os0 through one 131072-byte array until a
 * read returns zero, rethrowing an IOException as ArchiveException 113. CreateKeyResult imports a
 * certificate's key data into a new EcKey.
 */
using System;
using System.IO;
using telvinor240O.System;
using telvinor240O.System.IO;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace XmlEncryption {
  internal sealed class CompactSerializer {

    public static void ParseSegments(string s, StringList v) {
      StringSplitter tok = new StringSplitter();
      tok.X(s, ".");
      tok.X(false);

      while (tok.o()) {
        v.e(tok.v());
      }
    }

    public static async Task CopyStreamAsync(ByteStream is0, ByteBuffer3 os0) {
      int ebs;
      byte[] ab;
      try {
        ebs = 0;
        ab = new byte[131072];
        while ((ebs = await is0.Vu(ab)) > 0) {
          os0.Y(ab, ebs);
        }
      } catch (IOException e) {
        throw new ArchiveException(113, "An I/O exception has occurred: " + ArchiveException.k(e));
      }
    }

    public static EcKey CreateKeyResult(CertificateRef certificate) {
      EcKeyData etbs0;
      EcKey bs = new EcKey();
      etbs0 = AsymmetricCryptoTransform.GetKeyFromCertificate(certificate);
      bs.ImportKey(etbs0, true);
      return bs;
    }
  }
}

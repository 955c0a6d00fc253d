using System;
using System.Globalization;
using Asn1Support;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;

namespace CertificateTools {
  /// <summary>
  /// Absent store session over a PKCS#7 certificate bundle (P7B file or blob, store types 11 and 12),
  /// written from its callers, with the builder the chain and P7B exports use. No private key is
  /// loaded; the lookups work only on the certificates of the bundle.
  /// </summary>
  internal class SystemStore : CertificateStoreBase {
    protected internal SystemStore() : base() {
    }

    /// <summary>
    /// Type 11 names a file, which is read first. The bundle is DER, PEM with "BEGIN PKCS7" at the
    /// start, or text with "BEGIN PKCS #7 SIGNED DATA" markers. Certificates are appended, so a
    /// second load keeps those of the first.
    /// </summary>
    public override void Load(int storeType, byte[] data, string password) {
      if (storeType == 11) {
        string fileName = StringUtil.BytesToString(data);
        if (!System.IO.File.Exists(fileName)) {
          throw new NativeException(ErrorCannotOpenFile, "Could not open file (" + fileName + ").");
        }
        try {
          data = KeyCodec.ReadFileBytes(fileName);
        } catch (Exception) {
          throw new NativeException(ErrorCannotReadFile, "Could not read file (" + fileName + ").");
        }
      }
      byte[] beginMarker = StringUtil.ToBytes("-----BEGIN PKCS7-----");
      string text = StringUtil.BytesToString(data);
      if (data.Length >= beginMarker.Length && StringUtil.BytesEqual(beginMarker, StringUtil.CopyRange(data, 0, beginMarker.Length))) {
        int end = text.LastIndexOf("-----END PKCS7-----", StringComparison.Ordinal);
        if (end < 0) {
          throw new NativeException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
        }
        data = StringUtil.Base64Decode(text.Substring(beginMarker.Length, end - beginMarker.Length).Trim('\r', '\n'));
      } else if (!StringUtil.IsBinary(data)) {
        int begin = text.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----", StringComparison.Ordinal);
        if (begin >= 0) {
          int finish = text.IndexOf("-----END PKCS #7 SIGNED DATA-----", begin, StringComparison.Ordinal);
          // Without a later end marker the text goes on undecoded.
          if (finish > begin) {
            begin = begin + "-----BEGIN PKCS #7 SIGNED DATA-----".Length;
            string body = text.Substring(begin, finish - begin).Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");
            try {
              data = StringUtil.Base64Decode(body);
            } catch (Exception) {
            }
          }
        }
      }
      ParseCertificates(data);
    }

    private void ParseCertificates(byte[] blob) {
      SignedData signedData;
      try {
        ContentInfo message = ContentInfo.GetInstance(Asn1Object.FromByteArray(blob));
        if (!CmsObjectIdentifiers.SignedData.Equals(message.ContentType)) {
          throw new NativeException(271, "Blob is not a correct PKCS7 structure.");
        }
        signedData = SignedData.GetInstance(message.Content);
      } catch (NativeException) {
        throw;
      } catch (Exception) {
        throw new NativeException(271, "Blob is not a correct PKCS7 structure.");
      }
      if (signedData.Certificates != null) {
        foreach (Asn1Encodable certificate in signedData.Certificates) {
          CertificateRecord record = new CertificateRecord();
          record.Certificate = new RawCertificate();
          record.Certificate.Decode(certificate.GetEncoded());
          Certificates.Add(record);
        }
      }
      SortChain(Certificates);
    }

    /// <summary>
    /// Orders the list from the end entity up: issuers of the first certificate go in front, then
    /// the certificates issued below the first one are appended. Names compare exactly.
    /// </summary>
    private void SortChain(ObjectList chain) {
      if (chain.Count <= 1) {
        return;
      }
      ObjectList sorted = new ObjectList();
      CertificateRecord current = (CertificateRecord)chain[0];
      chain.RemoveAt(0);
      sorted.Add(current);
      while (true) {
        CertificateRecord next = TakeRelated(current, chain, true);
        if (next == null) {
          break;
        }
        current = next;
        sorted.Insert(0, current);
      }
      current = (CertificateRecord)sorted[sorted.Count - 1];
      while (true) {
        CertificateRecord next = TakeRelated(current, chain, false);
        if (next == null) {
          break;
        }
        current = next;
        sorted.Add(current);
      }
      for (int i = 0; i < chain.Count; i++) {
        sorted.Add(chain[i]);
      }
      chain.Clear();
      for (int i = 0; i < sorted.Count; i++) {
        chain.Add(sorted[i]);
      }
    }

    // Removes and returns the issuer (findIssuer) or the certificate issued by entry, else null.
    private CertificateRecord TakeRelated(CertificateRecord entry, ObjectList list, bool findIssuer) {
      string subject = GetSubject(entry.Certificate);
      string issuer = GetIssuer(entry.Certificate);
      for (int i = 0; i < list.Count; i++) {
        CertificateRecord candidate = (CertificateRecord)list[i];
        if (findIssuer ? issuer.Equals(GetSubject(candidate.Certificate)) : subject.Equals(GetIssuer(candidate.Certificate))) {
          list.RemoveAt(i);
          return candidate;
        }
      }
      return null;
    }

    // The base subject search, except that "*" takes the last certificate of the sorted bundle
    // (the end entity) rather than the first.
    public override CertificateHandle WriteFile(string subject, byte[] encoded) {
      if (subject.Equals("*") && Certificates.Count > 0) {
        return SelectCertificate("", "", "", GetEncoded(((CertificateRecord)Certificates[Certificates.Count - 1]).Certificate), null);
      }
      return base.WriteFile(subject, encoded);
    }

    // Empty PKCS#7 signed data (no signer, no content) that certificates are added to.
    public static DerWriter2 CreateBuilder() {
      DerWriter2 result = new DerWriter2();
      result.ContentType.Oid = "1.2.840.113549.1.7.2";
      result.Contents.Content = BuildSignedData(new Asn1EncodableVector());
      return result;
    }

    // Appends a DER certificate to the signed data of the message; decode errors reach the caller.
    public static void AddCertificate(DerWriter2 message, byte[] certificate) {
      Asn1EncodableVector certificates = new Asn1EncodableVector();
      byte[] current = message.Contents.Content as byte[];
      if (current != null && current.Length > 0) {
        SignedData signedData = SignedData.GetInstance(Asn1Object.FromByteArray(current));
        if (signedData.Certificates != null) {
          foreach (Asn1Encodable item in signedData.Certificates) certificates.Add(item);
        }
      } else {
        message.ContentType.Oid = "1.2.840.113549.1.7.2";
      }
      certificates.Add(X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(certificate)));
      message.Contents.Content = BuildSignedData(certificates);
    }

    private static byte[] BuildSignedData(Asn1EncodableVector certificates) {
      SignedData signedData = new SignedData(new DerSet(), new ContentInfo(CmsObjectIdentifiers.Data, null), new DLSet(certificates), null, new DerSet());
      return signedData.GetEncoded(Asn1Encodable.DL);
    }

    public static DerWriter2 _uIb() { return CreateBuilder(); }
    public static void _d8(DerWriter2 message, byte[] certificate) { AddCertificate(message, certificate); }

    /// <summary>
    /// The DER of the end entity: the certificate whose issuer is another entry's subject while no
    /// entry names it as issuer. Null when there is none (a single certificate too) or on error.
    /// </summary>
    public byte[] GetCertificateData() {
      if (Certificates.Count == 0) return null;
      try {
        string[] issuers = new string[Certificates.Count];
        string[] subjects = new string[Certificates.Count];
        for (int i = 0; i < Certificates.Count; i++) {
          issuers[i] = GetIssuer(((CertificateRecord)Certificates[i]).Certificate);
          subjects[i] = GetSubject(((CertificateRecord)Certificates[i]).Certificate);
        }
        for (int i = 0; i < Certificates.Count; i++) {
          bool issuedByEntry = false, issuesEntry = false;
          for (int j = 0; j < Certificates.Count; j++) {
            if (j != i) {
              if (issuers[i].Equals(subjects[j])) issuedByEntry = true;
              if (subjects[i].Equals(issuers[j])) issuesEntry = true;
            }
          }
          if (issuedByEntry && !issuesEntry) {
            return GetEncoded(((CertificateRecord)Certificates[i]).Certificate);
          }
        }
        return null;
      } catch (Exception) {
        return null;
      }
    }
  }
}

using System;

namespace CertificateTools {
	// Absent certificate record of a store, written from its callers: the fields a store fills in when it
	// finds a certificate (encoding, dates, names, key and signature algorithms, serial number,
	// thumbprints, extensions, friendly name) and that Certificate2 reads back. The record's id, by which
	// the store finds the certificate again, is the friendly name, else the subject.
	internal class CertificateHandle {
		private byte[] encoded = new byte[0];
		private string notBefore = "", notAfter = "", issuer = "", issuerRaw = "", subject = "", subjectRaw = "", subjectEncoded = "";
		private string displayName = "", friendlyName = "", keyAlgorithm = "", serialNumber = "", signatureAlgorithm = "", version = "";
		private string thumbprintMd5 = "", thumbprintSha1 = "", thumbprintSha256 = "", keyName = "";
		private int keySize;
		private bool isRequest, archived;
		private ObjectList extensions = new ObjectList();

		public byte[] GetEncoded() { return encoded; }
		public void SetEncoded(byte[] value) { encoded = value ?? new byte[0]; }
		public string GetNotBefore() { return notBefore; }
		public string GetNotBeforeText() { return notBefore; }
		public void SetEffectiveDate(string value) { notBefore = value ?? ""; }
		public string GetNotAfter() { return notAfter; }
		public void SetExpirationDate(string value) { notAfter = value ?? ""; }
		public ObjectList GetExtensions() { return extensions; }
		public void SetExtensions(ObjectList value) { extensions = value ?? new ObjectList(); }
		public string GetIssuer() { return issuer; }
		public void SetIssuer(string value) { issuer = value ?? ""; }
		public void SetIssuerRaw(string value) { issuerRaw = value ?? ""; }
		public string GetIssuerDn() { return issuer; }
		public string GetIssuerReversed() { return Reverse(issuer); }
		public string GetSubject() { return subject; }
		public void SetSubject(string value) { subject = value ?? ""; }
		public void SetSubjectRaw(string value) { subjectRaw = value ?? ""; }
		public void SetSubjectEncoded(string value) { subjectEncoded = value ?? ""; }
		public string GetSubjectDn() { return subject; }
		public string GetSubjectReversed() { return Reverse(subject); }
		public string GetKeySubject() { return subject; }
		public void SetDisplayName(string value) { displayName = value ?? ""; }
		public void SetFriendlyName(string value) { friendlyName = value ?? ""; }
		public string GetId() { return friendlyName.Length > 0 ? friendlyName : subject; }
		public string GetPublicKeyAlgorithm() { return keyAlgorithm; }
		public void SetPublicKeyAlgorithm(string value) { keyAlgorithm = value ?? ""; }
		public void SetKeySize(int value) { keySize = value; }
		public string GetSerialNumber() { return serialNumber; }
		public void SetSerialNumber(string value) { serialNumber = value ?? ""; }
		public string GetSignatureAlgorithm() { return signatureAlgorithm; }
		public void SetSignatureAlgorithm(string value) { signatureAlgorithm = value ?? ""; }
		// The hash part of the signature algorithm name ("sha256RSA" gives "SHA256").
		public string GetSignatureHash() {
			string s = signatureAlgorithm.ToUpperInvariant();
			foreach (string h in new string[] { "SHA512", "SHA384", "SHA256", "SHA224", "SHA1", "MD5", "MD2" })
				if (s.Contains(h) || s.Contains(h.Replace("SHA", "SHA-"))) return h;
			return "";
		}
		public int GetVersion() { int v; return int.TryParse(version.Trim().TrimStart('V', 'v'), out v) ? v : 0; }
		public void SetVersion(string value) { version = value ?? ""; }
		public void SetThumbprintMD5(string value) { thumbprintMd5 = value ?? ""; }
		public void SetThumbprintSHA1(string value) { thumbprintSha1 = value ?? ""; }
		public void SetThumbprintSHA256(string value) { thumbprintSha256 = value ?? ""; }
		// The SHA-1 thumbprint (hex), as the JWT "x5t" header and chain anchors compare it.
		public string GetPublicKeyParameters() { return thumbprintSha1; }
		public string GetPublicKeyHash() { return thumbprintSha256; }
		public void SetKeyName(string value) { keyName = value ?? ""; }
		public void SetIsRequest(bool value) { isRequest = value; }
		public bool IsArchived() { return archived; }

		// "CN=a, O=b" in the other order: "O=b, CN=a".
		private static string Reverse(string dn) {
			string[] parts = dn.Split(new string[] { ", " }, StringSplitOptions.None);
			Array.Reverse(parts);
			return string.Join(", ", parts);
		}
	}
}

/*
 * Wraps one system X509 certificate store, for the current user or the local machine. It looks up
 * certificates, exports their keys as PEM or as provider key objects, builds issuer chains, and
 * adds or removes certificates. Import must run first: it saves the store name, location and
 * password and opens the read-only handle that most lookups enumerate, and Close releases that
 * handle. FindCertificate saves the subject and encoded key it was given, plus the data and
 * certificate it found, and EncryptData later reuses them to pick the issuing key. Writes and
 * GetRawKey open their own short-lived handle from the saved name and location.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace KerberosClient {
internal class WindowsCertificateStore : PlatformInfo, CertStore, IDisposable {
/// <summary>
/// Result of the most recent FindCertificate, replaced on every call even when nothing matched.
/// EncryptData reads its subject as the issuer name and its display name to locate the signing key.
/// </summary>
private CertificateData _certData;
/// <summary>
/// Certificate matched by the last successful FindCertificate. GetPublicKeyPem uses it as its
/// starting candidate, so a later lookup that matches nothing still yields this certificate.
/// </summary>
private X509Certificate2 _lastCertificate;
private X509Store _store;
/// <summary>
/// Subject given to the last FindCertificate, or the found certificate's subject when none was
/// given. GetRawKey matches against it, and the value "*" matches every certificate.
/// </summary>
private string _subject = "";
/// <summary>
/// Password saved by Import. SignHash and SignMessage use it both to create and to reload the
/// generated certificate, and an empty value becomes a null password.
/// </summary>
private string _password = "";
private string _storeName = "";
private StoreLocation _storeLocation = StoreLocation.CurrentUser;
/// <summary>
/// Copy of the encoded key given to the last FindCertificate. EncryptData passes it on to the
/// public-key lookups.
/// </summary>
private byte[] _encodedKey = PlatformInfo.EmptyBytes;
protected internal WindowsCertificateStore() : base(new Object()) {
}
/// <summary>
/// Closes the store handle only when disposing explicitly, then lets the base class release the
/// rest.
/// </summary>
public override void ReleaseResources(bool disposing) {
if (disposing) {
Close();
}
base.ReleaseResources(disposing);
}
/// <summary>
/// Location 0 maps to CurrentUser and every other value maps to LocalMachine. The handle is opened
/// read-only, so additions and removals open their own read-write handle instead.
/// </summary>
public virtual void Import(int location, byte[] storeName, string password) {
_password = password;
_storeLocation = (location == 0) ? StoreLocation.CurrentUser : StoreLocation.LocalMachine;
_storeName = TextUtil.BytesToString(storeName);
_store = new X509Store(_storeName, _storeLocation);
_store.Open(OpenFlags.ReadOnly);
}
/// <summary>
/// Nulls the field after closing, so a second call does nothing. Lookups that enumerate the store
/// need a fresh Import after this.
/// </summary>
public virtual void Close() {
if (_store != null) {
_store.Close();
_store = null;
}
}
/// <summary>
/// Passes empty issuer, serial and subject so only the thumbprint drives the search.
/// </summary>
public virtual CertificateData GetByThumbprint(string thumbprint) {
return FindCertificate("", "", "", null, thumbprint);
}
/// <summary>
/// Passes only subject and encoded bytes. An exact subject match wins, then a partial subject
/// match, then a DER comparison.
/// </summary>
public virtual CertificateData GetCertificate(string subject, byte[] encoded) {
return FindCertificate("", "", subject, encoded, null);
}
/// <summary>
/// Both issuer and serial must be non-empty for this criterion to apply in FindCertificate.
/// </summary>
public virtual CertificateData GetByIssuerSerial(string issuer, string serialNumber) {
return FindCertificate(issuer, serialNumber, "", null, null);
}
/// <summary>
/// Search priority runs from thumbprint, to issuer plus serial, to exact subject, to partial
/// subject, to DER bytes. The first non-empty criterion decides which branch each certificate is
/// tested by.
/// </summary>
public virtual CertificateData FindCertificate(string issuer, string serialNumber, string subject, byte[] encoded, string thumbprint) {
X509Certificate2 found = null;
_subject = subject;
_encodedKey = TextUtil.CloneBytes(encoded);
string hashAlgorithm = null;
// The hex length of the thumbprint selects the hash: 32 characters give MD5, 40 give SHA1 and 64
// give SHA256. Any other length throws. Lowercasing makes the comparison case-insensitive.
if (thumbprint != null && thumbprint.Length > 0) {
thumbprint = thumbprint.ToLower();
if (thumbprint.Length == 32) {
hashAlgorithm = "MD5";
}
else if (thumbprint.Length == 40) {
hashAlgorithm = "SHA1";
}
else if (thumbprint.Length == 64) {
hashAlgorithm = "SHA256";
}
else {
throw new MailException(272,"Unsupported thumbprint hash algorithm.");
}
}
// The loop never breaks, so a later matching certificate replaces an earlier one. The last match
// in enumeration order wins, except for partial subject matches, which apply only while nothing
// has been found yet.
foreach (X509Certificate2 cert in _store.Certificates) {
if (thumbprint != null && thumbprint.Length > 0) {
// SHA1 compares against the built-in Thumbprint property. The other algorithms hash RawData
// through the helper and compare its hex result.
if (hashAlgorithm.Equals("SHA1") && cert.Thumbprint.ToLower().Equals(thumbprint)) {
found = cert;
}
else if (CertificateHelper.ComputeHash(hashAlgorithm,cert.RawData).Equals(thumbprint)) {
found = cert;
}
}
else if (issuer.Length > 0 && serialNumber.Length > 0) {
if (issuer.Equals(cert.Issuer) && serialNumber.Equals(cert.SerialNumber)) {
found = cert;
}
}
else if (subject.Length > 0 && subject.Equals(cert.Subject)) {
found = cert;
}
else if (found == null && subject.Length > 0 && CertificateHelper.SubjectMatches(subject,cert.Subject)) {
found = cert;
}
else if (TextUtil.BytesEqual(CertificateHelper.ToDer(encoded),cert.Export(X509ContentType.Cert))) {
found = cert;
}
}
// A fresh object is created even on failure. A miss returns it empty and leaves _lastCertificate
// unchanged.
_certData = new CertificateData();
if (found == null) {
return _certData;
}
_certData.SetEncoded(TextUtil.CloneBytes(found.RawData));
_certData.SetValidFrom(GetValidFrom(found));
_certData.SetValidTo(GetValidTo(found));
_certData.SetExtensions(GetExtensions(found));
// The readable Issuer and Subject strings are stored in reversed component order. The
// DistinguishedName variants are decoded separately from the raw name bytes.
_certData.SetIssuer(ReverseDistinguishedName(found.Issuer));
_certData.SetIssuerDistinguishedName(CertificateHelper.DecodeName(found.IssuerName.RawData,true));
_certData.SetDisplayName(GetDisplayName(found));
_certData.SetKeyAlgorithm(GetKeyAlgorithmName(found));
_certData.SetPathLength(GetPathLength(found));
_certData.SetSerialNumber(found.SerialNumber);
_certData.SetSignatureAlgorithm(GetSignatureAlgorithmName(found));
_certData.SetSubject(ReverseDistinguishedName(found.Subject));
_certData.SetSubjectDistinguishedName(CertificateHelper.DecodeName(found.SubjectName.RawData,true));
_certData.SetMd5Thumbprint(CertificateHelper.ComputeHash("MD5",found.RawData));
_certData.SetSha1Thumbprint(CertificateHelper.ComputeHash("SHA1",found.RawData));
_certData.SetSha256Thumbprint(CertificateHelper.ComputeHash("SHA256",found.RawData));
_certData.SetVersion(GetVersionString(found));
_certData.SetFriendlyName(found.FriendlyName);
_lastCertificate = found;
// Records the found subject so that GetRawKey and EncryptData have a subject to match when the
// search used another criterion.
if (string.IsNullOrEmpty(_subject)) {
_subject = _certData.GetSubject();
}
return _certData;
}
/// <summary>
/// Splits on ", " and prepends each part, reversing the order, and trims stray commas from each
/// part. For example, "CN=a, O=b, C=c" becomes "C=c, O=b, CN=a". A value that itself contains ", "
/// is split as well.
/// </summary>
private string ReverseDistinguishedName(string name) {
 string [] parts = name.Split(new string[]{", "},StringSplitOptions.RemoveEmptyEntries);
name = "";
foreach (string part in parts) {
name = ((name.Length > 0) ? part.Trim(',') + ", " + name : part.Trim(','));
}
return name;
}
/// <summary>
/// Uses a separate read-write handle and removes every certificate whose friendly name or subject
/// equals the name exactly.
/// </summary>
public virtual void RemoveCertificate(string name) {
X509Store store = new X509Store(_storeName, _storeLocation);
store.Open(OpenFlags.ReadWrite);
foreach (X509Certificate2 cert in store.Certificates) {
if (name.Equals(cert.FriendlyName) || name.Equals(cert.Subject)) {
store.Remove(cert);
}
}
store.Close();
}
/// <summary>
/// Formats NotBefore with a day, three-letter month, four-digit year and 24-hour time pattern.
/// </summary>
protected internal string GetValidFrom(X509Certificate2 cert) {
return DateFormatter.Format(cert.NotBefore,"dd-MMM-yyyy HH:mm:ss");
}
protected internal string GetValidTo(X509Certificate2 cert) {
return DateFormatter.Format(cert.NotAfter,"dd-MMM-yyyy HH:mm:ss");
}
/// <summary>
/// Each extension becomes a NamedBlob holding its OID, raw DER value and critical flag, kept in
/// certificate order.
/// </summary>
protected internal IPWorks.KeyChecks.ObjectList GetExtensions(X509Certificate2 cert) {
IPWorks.KeyChecks.ObjectList list = new IPWorks.KeyChecks.ObjectList();
foreach (X509Extension extension in cert.Extensions) {
list.Add(new NamedBlob(extension.Oid.Value,extension.RawData,extension.Critical));
}
return list;
}
/// <summary>
/// Falls back to the subject when the friendly name is empty.
/// </summary>
protected internal string GetDisplayName(X509Certificate2 cert) {
if (cert.FriendlyName.Length <= 0) {
return cert.Subject;
}
return cert.FriendlyName;
}
/// <summary>
/// Tries RSA, then DSA. Any other key type, or a certificate without a private key, yields null.
/// </summary>
private static AsymmetricAlgorithm GetPrivateKeyAlgorithm(X509Certificate2 cert) {
if (cert.GetRSAPrivateKey() != null) {
return cert.GetRSAPrivateKey();
}
if (cert.GetDSAPrivateKey() != null) {
return cert.GetDSAPrivateKey();
}
return null;
}
/// <summary>
/// Returns a new certificate that carries the key. Key types other than RSA and DSA yield null.
/// </summary>
private static X509Certificate2 AttachPrivateKey(X509Certificate2 cert,AsymmetricAlgorithm key) {
if (key is RSA) {
return cert.CopyWithPrivateKey((RSA)key);
}
if (key is DSA) {
return cert.CopyWithPrivateKey((DSA)key);
}
return null;
}
/// <summary>
/// Same RSA-then-DSA order as the private-key variant, but reads the public key.
/// </summary>
private static AsymmetricAlgorithm GetPublicKeyAlgorithm(X509Certificate2 cert) {
if (cert.GetRSAPublicKey() != null) {
return cert.GetRSAPublicKey();
}
if (cert.GetDSAPublicKey() != null) {
return cert.GetDSAPublicKey();
}
return null;
}
/// <summary>
/// Selects the last certificate whose friendly name or subject equals the name. It exports the
/// private parameters, so the key must be exportable. The RSA branch builds a PKCS#1 RSAPrivateKey
/// and wraps it in a PKCS#8 PrivateKeyInfo under the rsaEncryption OID.
/// </summary>
public string GetPrivateKeyPem(string name) {
X509Certificate2 cert = null;
foreach (X509Certificate2 candidate in _store.Certificates) {
if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject)) {
cert = candidate;
}
}
if (cert != null) {
AsymmetricAlgorithm key = GetPrivateKeyAlgorithm(cert);
if (key is RSA) {
RSAParameters rsaParams = ((RSA)key).ExportParameters(true);
RsaPrivateKeyAsn rsaKey = new RsaPrivateKeyAsn();
rsaKey.Version.IntValue = 0;
rsaKey.Modulus.Contents = new AsnInteger(1,rsaParams.Modulus).ToByteArray();
rsaKey.PublicExponent.Contents = new AsnInteger(1,rsaParams.Exponent).ToByteArray();
rsaKey.PrivateExponent.Contents = new AsnInteger(1,rsaParams.D).ToByteArray();
rsaKey.Prime1.Contents = new AsnInteger(1,rsaParams.P).ToByteArray();
rsaKey.Prime2.Contents = new AsnInteger(1,rsaParams.Q).ToByteArray();
rsaKey.Exponent1.Contents = new AsnInteger(1,rsaParams.DP).ToByteArray();
rsaKey.Exponent2.Contents = new AsnInteger(1,rsaParams.DQ).ToByteArray();
rsaKey.Coefficient.Contents = new AsnInteger(1,rsaParams.InverseQ).ToByteArray();
rsaKey.OtherPrimeInfos.Present = false;
return TextUtil.AsciiToString(TextUtil.ToPem(new PrivateKeyInfoAsn {
	Version = {
		IntValue=0
	},
	Algorithm = {
		Oid = {
			Value="1.2.840.113549.1.1.1"
		}
	},
	PrivateKey = {
		Contents = rsaKey.Encode()
	},
	Attributes = {
		Present = false
	}
}.Encode(),"PRIVATE KEY"));
}
// For DSA, the domain values P, Q and G go into the algorithm parameters, and only X is encoded as
// the private key contents.
if (key is DSA) {
DSAParameters dsaParams = ((DSA)key).ExportParameters(true);
DsaParametersAsn domain = new DsaParametersAsn();
domain.P.Contents = new AsnInteger(1,dsaParams.P).ToByteArray();
domain.Q.Contents = new AsnInteger(1,dsaParams.Q).ToByteArray();
domain.G.Contents = new AsnInteger(1,dsaParams.G).ToByteArray();
DsaPrivateKeyAsn dsaKey = new DsaPrivateKeyAsn();
dsaKey.Contents = new AsnInteger(1,dsaParams.X).ToByteArray();
PrivateKeyInfoAsn keyInfo = new PrivateKeyInfoAsn {
	Version = {
		IntValue=0
	},
	Algorithm = {
		Oid = {
			Value="1.2.840.10040.4.1"
		}
	}
};
keyInfo.Algorithm.Parameters.SetPresent(true);
keyInfo.Algorithm.Parameters = domain;
keyInfo.PrivateKey.Contents = dsaKey.Encode();
keyInfo.Attributes.Present = false;
return TextUtil.AsciiToString(TextUtil.ToPem(keyInfo.Encode(),"PRIVATE KEY"));
}
}
// Returned when no certificate matches, when it has no private key, or when its key is neither RSA
// nor DSA.
return "";
}
/// <summary>
/// Uses the same last-match name lookup as the other key methods. A missing certificate gives
/// false.
/// </summary>
public bool HasPrivateKey(string name) {
X509Certificate2 cert = null;
foreach (X509Certificate2 candidate in _store.Certificates) {
if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject)) {
cert = candidate;
}
}
return cert != null && cert.HasPrivateKey;
}
/// <summary>
/// CSP-backed keys report their key container name and CNG keys report their key name. Any other
/// case returns an empty string.
/// </summary>
public string GetContainerName(string name) {
X509Certificate2 cert = null;
foreach (X509Certificate2 candidate in _store.Certificates) {
if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject)) {
cert = candidate;
}
}
if (cert != null) {
AsymmetricAlgorithm key = GetPrivateKeyAlgorithm(cert);
if (key is ICspAsymmetricAlgorithm) {
return ((ICspAsymmetricAlgorithm)key).CspKeyContainerInfo.KeyContainerName;
}
if (key is RSACng) {
return ((RSACng)key).Key.KeyName;
}
if (key is DSACng) {
return ((DSACng)key).Key.KeyName;
}
}
return "";
}
/// <summary>
/// Starts from _lastCertificate, so partial subject matching applies only when no earlier
/// FindCertificate succeeded. An exact subject or a byte-equal encoded public key still overrides
/// it.
/// </summary>
public string GetPublicKeyPem(string subject,byte[] encodedKey) {
X509Certificate2 cert = _lastCertificate;
foreach (X509Certificate2 candidate in _store.Certificates) {
if (subject.Equals(candidate.Subject)) {
cert = candidate;
}
else if (cert == null && CertificateHelper.SubjectMatches(subject,candidate.Subject)) {
cert = candidate;
}
else if (TextUtil.BytesEqual(encodedKey,candidate.PublicKey.EncodedKeyValue.RawData)) {
cert = candidate;
}
}
if (cert != null) {
// GetPublicKey returns the bare key value. A leading zero byte is prepended as the BIT STRING
// unused-bits count, so for example 270 bytes become 271.
if (cert.PublicKey.Oid.Value.Equals("1.2.840.113549.1.1.1")) {
byte[] keyBytes =cert.GetPublicKey();
byte[] padded = new byte[keyBytes.Length + 1];
Array.Copy(keyBytes,0,padded,1,keyBytes.Length);
return TextUtil.AsciiToString(TextUtil.ToPem(new PublicKeyInfoAsn {
	Algorithm = {
		Oid = {
			Value="1.2.840.113549.1.1.1"
		}
	},
	PublicKey = {
		Contents = padded
	}
}.Encode(),"PUBLIC KEY"));
}
// For DSA, the domain parameters are decoded from the certificate's encoded parameters, with 48
// set as the DER SEQUENCE tag. They are then attached to the algorithm identifier before the
// padded key is added.
if (cert.PublicKey.Oid.Value.Equals("1.2.840.10040.4.1")) {
DsaAlgorithmParamsAsn dsaParams = new DsaAlgorithmParamsAsn();
dsaParams.SetTag(48);
dsaParams.Decode(cert.PublicKey.EncodedParameters.RawData);
byte[] keyBytes = cert.GetPublicKey();
byte[] padded = new byte[keyBytes.Length + 1];
Array.Copy(keyBytes,0,padded,1,keyBytes.Length);
PublicKeyInfoAsn keyInfo = new PublicKeyInfoAsn();
keyInfo.Algorithm.Oid.Value = "1.2.840.10040.4.1";
keyInfo.Algorithm.Parameters.Present = true;
keyInfo.Algorithm.Parameters.Tag = 48;
keyInfo.Algorithm.Parameters = dsaParams;
keyInfo.PublicKey.Contents = padded;
return TextUtil.AsciiToString(TextUtil.ToPem(keyInfo.Encode(),"PUBLIC KEY"));
}
}
return "";
}
/// <summary>
/// Maps the RSA and DSA key OIDs to fixed names. Any other OID gives an empty string.
/// </summary>
protected internal string GetKeyAlgorithmName(X509Certificate2 cert) {
string oid = cert.GetKeyAlgorithm();
if (oid.Equals("1.2.840.113549.1.1.1")) {
return "RSA_RSA";
}
if (oid.Equals("1.2.840.10040.4.1")) {
return "X957_DSA";
}
return "";
}
/// <summary>
/// Any exception while parsing or reading the basic constraints gives 0.
/// </summary>
protected internal int GetPathLength(X509Certificate2 cert) {
try {
return new CertificateHandle(cert.RawData).BasicConstraints.GetPathLength();
}
catch (Exception ) {
}
return 0;
}
protected internal string GetSignatureAlgorithmName(X509Certificate2 cert) {
return CertificateHelper.OidToAlgorithmName(cert.SignatureAlgorithm.Value);
}
/// <summary>
/// The numeric certificate version 1 to 3 maps to "V1" to "V3". Any other value gives an empty
/// string.
/// </summary>
protected internal string GetVersionString(X509Certificate2 cert) {
switch (cert.Version) {
case 1:
return "V1";
case 2:
return "V2";
case 3:
return "V3";
default:
return "";
}
}
/// <summary>
/// For each certificate in the open store, it PEM-encodes and parses the certificate, then reports
/// the PEM, subject, issuer, signature algorithm and private-key presence to the component, in
/// store order.
/// </summary>
public virtual void ExportCertificates(CertificateComponent component) {
for (int index = 0;index < _store.Certificates.Count;index++) {
byte[] pem = TextUtil.ToPem(_store.Certificates[index].RawData,"CERTIFICATE");
Certificate certificate = new Certificate(pem);
component.ReportCertListItem(pem,certificate.GetSubject(),certificate.GetIssuer(),certificate.GetSignatureAlgorithm(),_store.Certificates[index].HasPrivateKey);
}
}
/// <summary>
/// Uses the same name lookup as GetPrivateKeyPem, but builds a provider key object. For DSA, X
/// comes first, followed by P, Q and G. It returns null when nothing usable is found.
/// </summary>
public IPrivateKey GetPrivateKey(string name) {
X509Certificate2 cert = null;
foreach (X509Certificate2 candidate in _store.Certificates) {
if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject)) {
cert = candidate;
}
}
if (cert != null) {
AsymmetricAlgorithm key = GetPrivateKeyAlgorithm(cert);
if (key is RSA) {
RSAParameters rsaParams = ((RSA)key).ExportParameters(true);
IKeyParameters rsaKeyParams = new RsaPrivateKeyParameters(
new AsnInteger(1,rsaParams.Modulus),
new AsnInteger(1,rsaParams.Exponent),
new AsnInteger(1,rsaParams.D),
new AsnInteger(1,rsaParams.P),
new AsnInteger(1,rsaParams.Q),
new AsnInteger(1,rsaParams.DP),
new AsnInteger(1,rsaParams.DQ),
new AsnInteger(1,rsaParams.InverseQ)
);
return CryptoProviderFactory.GetProvider("RSA").CreatePrivateKey(rsaKeyParams);
}
if (key is DSA) {
DSAParameters dsaParams = ((DSA)key).ExportParameters(true);
IKeyParameters dsaKeyParams = new DsaPrivateKeyParameters(
new AsnInteger(1,dsaParams.X),
new AsnInteger(1,dsaParams.P),
new AsnInteger(1,dsaParams.Q),
new AsnInteger(1,dsaParams.G)
);
return CryptoProviderFactory.GetProvider("DSA").CreatePrivateKey(dsaKeyParams);
}
}
return null;
}
/// <summary>
/// Same matching as GetPublicKeyPem but starting from null, so it has no fallback to the last found
/// certificate.
/// </summary>
public AsymmetricKeyBase GetPublicKeyByName(string subject,byte[] encodedKey) {
X509Certificate2 cert = null;
foreach (X509Certificate2 candidate in _store.Certificates) {
if (subject.Equals(candidate.Subject)) {
cert = candidate;
}
else if (cert == null && CertificateHelper.SubjectMatches(subject,candidate.Subject)) {
cert = candidate;
}
else if (TextUtil.BytesEqual(encodedKey,candidate.PublicKey.EncodedKeyValue.RawData)) {
cert = candidate;
}
}
if (cert != null) {
AsymmetricAlgorithm key = GetPublicKeyAlgorithm(cert);
if (key is RSA) {
RSAParameters rsaParams = ((RSA)key).ExportParameters(false);
AsnInteger modulus = new AsnInteger(1,rsaParams.Modulus);
AsnInteger exponent = new AsnInteger(1,rsaParams.Exponent);
IKeyParameters rsaKeyParams = new RsaPublicKeyParameters(modulus,exponent);
return CryptoProviderFactory.GetProvider("RSA").CreatePublicKey(rsaKeyParams);
}
if (key is DSA) {
DSAParameters dsaParams = ((DSA)key).ExportParameters(false);
AsnInteger y = new AsnInteger(1,dsaParams.Y);
AsnInteger p = new AsnInteger(1,dsaParams.P);
AsnInteger q = new AsnInteger(1,dsaParams.Q);
AsnInteger g = new AsnInteger(1,dsaParams.G);
IKeyParameters dsaKeyParams = new DsaPublicKeyParameters(y,p,q,g);
return CryptoProviderFactory.GetProvider("DSA").CreatePublicKey(dsaKeyParams);
}
}
return null;
}
/// <summary>
/// No native handle is kept, so this is always zero.
/// </summary>
public IntPtr GetHandle() {
return IntPtr.Zero;
}
public void SetHandle(IntPtr handle) {
throw new MailException(ErrorUnsupported,"Functionality not available");
}
public int GetKeyAlgorithm2() {
return -1;
}
/// <summary>
/// The chain starts with the named certificate itself, and BuildChain then appends its issuers in
/// leaf-to-root order. With no match, the array is empty.
/// </summary>
public Certificate[] GetChain(string name) {
IPWorks.KeyChecks.ObjectList chain = new IPWorks.KeyChecks.ObjectList();
X509Certificate2 cert = null;
foreach (X509Certificate2 candidate in _store.Certificates) {
if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject)) {
cert = candidate;
}
}
if (cert != null) {
byte[] pem = TextUtil.ToPem(cert.RawData,"CERTIFICATE");
chain.Add(new Certificate(pem));
BuildChain(cert,chain);
}
return CertificateHelper.ToCertificateArray(chain);
}
/// <summary>
/// Recursion stops at a self-signed certificate, where subject equals issuer. Current-user stores
/// are searched before local-machine stores. At each level, the first candidate whose subject
/// equals the issuer and which passes IsIssuedBy is appended, and the search continues from it. If
/// no candidate passes, the chain ends there.
/// </summary>
private void BuildChain(X509Certificate2 cert,IPWorks.KeyChecks.ObjectList chain) {
string subject = cert.Subject;
string issuer = cert.Issuer;
if (subject.Equals(issuer)) {
return;
}
CertificateComponent component = new CertificateComponent(null,new Object());
string[] userStores = null;
// On Windows, the current-user store names come from the component's listing, split on
// ListSeparator. Elsewhere, a fixed list of store names is used.
userStores = ((!PlatformInfo.IsWindowsPlatform()) ? new string[]{"My","AddressBook","AuthRoot","CertificateAuthority","TrustedPeople","TrustedPublisher","Root","Intermediate"} : TextUtil.Split(component.ListCurrentUserStores(),ListSeparator,true,false));
for (int index = 0;index < userStores.Length;index++) {
X509Store store = new X509Store(userStores[index],StoreLocation.CurrentUser);
store.Open(OpenFlags.ReadOnly);
foreach (X509Certificate2 candidate in store.Certificates) {
if (issuer.Equals(candidate.Subject)) {
byte[] pem = TextUtil.ToPem(candidate.RawData,"CERTIFICATE");
store.Close();
if (CertificateHelper.IsIssuedBy(cert.RawData,pem)) {
chain.Add(new Certificate(pem));
BuildChain(candidate,chain);
return;
}
}
}
store.Close();
}
string[] machineStores = ((!PlatformInfo.IsWindowsPlatform()) ? new string[]{"Root"} : TextUtil.Split(component.ListLocalMachineStores(),ListSeparator,true,false));
for (int index = 0;index < machineStores.Length;index++) {
X509Store store = new X509Store(machineStores[index],StoreLocation.LocalMachine);
store.Open(OpenFlags.ReadOnly);
foreach (X509Certificate2 candidate in store.Certificates) {
if (issuer.Equals(candidate.Subject)) {
byte[] pem = TextUtil.ToPem(candidate.RawData,"CERTIFICATE");
store.Close();
if (CertificateHelper.IsIssuedBy(cert.RawData,pem)) {
chain.Add(new Certificate(pem));
BuildChain(candidate,chain);
return;
}
}
}
store.Close();
}
}
/// <summary>
/// Creates a certificate through the helper using the saved password, reloads it with an
/// exportable, persisted key in the user or machine key set that matches the open store's location,
/// and adds it to the store.
/// </summary>
public void SignHash(string subject,int serialNumber,int startDays,int validDays,Certificate issuer,CertificateData issuerData,IPWorks.KeyChecks.ObjectList extensions,string container,int keySize,string hashAlgorithm,string keyUsage,string extendedKeyUsage,string subjectAltNames) {
byte[] certBytes = CertificateHelper.CreateCertificate(subject,serialNumber,_password,startDays,validDays,issuer,issuerData,extensions,keySize,hashAlgorithm,keyUsage,extendedKeyUsage,subjectAltNames);
X509Certificate2 cert = null;
cert = ((_password.Length <= 0) ? new X509Certificate2(certBytes,(string)null,X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | ((_store.Location == StoreLocation.CurrentUser) ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet)) : new X509Certificate2(certBytes,_password,X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | ((_store.Location == StoreLocation.CurrentUser) ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet)));
AddToStore(cert);
}
/// <summary>
/// Uses its own read-only handle and exports the first certificate matching the saved subject. It
/// tries PKCS#12 first and falls back to a plain DER export if that throws. An empty password is
/// passed as null, and no match returns empty bytes.
/// </summary>
public byte[] GetRawKey(string password) {
byte[] data = PlatformInfo.EmptyBytes;
X509Store store = new X509Store(_storeName,_storeLocation);
store.Open(OpenFlags.ReadOnly);
foreach (X509Certificate2 cert in store.Certificates) {
if (_subject.Equals("*") || CertificateHelper.SubjectMatches(_subject,cert.Subject)) {
try {
data = cert.Export(X509ContentType.Pkcs12,(password.Length == 0) ? null : password);
break;
}
catch  {
data = cert.Export(X509ContentType.Cert,(password.Length == 0) ? null : password);
break;
}
}
}
store.Close();
return data;
}
/// <summary>
/// Accepts either binary or base64 text: text that looks like base64 is decoded before loading. The
/// key is persisted in the key set matching the store location.
/// </summary>
public void ImportCertificate(byte[] data,string password,string name) {
string text = TextUtil.DecodeText(data);
if (CertificateHelper.IsBase64Text(text)) {
data = TextUtil.Base64Decode(text);
}
X509Certificate2 cert = new X509Certificate2(data,(password.Length == 0) ? null : password,X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | ((_store.Location == StoreLocation.CurrentUser) ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet));
AddToStore(cert);
}
/// <summary>
/// Same flow as SignHash, except the helper receives an empty key usage.
/// </summary>
public void SignMessage(string subject,int serialNumber,int startDays,int validDays,Certificate issuer,CertificateData issuerData,IPWorks.KeyChecks.ObjectList extensions,string container,int keySize,string hashAlgorithm,string extendedKeyUsage,string subjectAltNames) {
byte[] certBytes = CertificateHelper.CreateCertificate(subject,serialNumber,_password,startDays,validDays,issuer,issuerData,extensions,keySize,hashAlgorithm,"",extendedKeyUsage,subjectAltNames);
X509Certificate2 cert = null;
cert = ((_password.Length <= 0) ? new X509Certificate2(certBytes,(string)null,X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | ((_store.Location == StoreLocation.CurrentUser) ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet)) : new X509Certificate2(certBytes,_password,X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | ((_store.Location == StoreLocation.CurrentUser) ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet)));
AddToStore(cert);
}
/// <summary>
/// Issues a certificate from a PEM certificate request, using the certificate found by the last
/// FindCertificate as the issuer. It depends on _certData, _subject and _encodedKey from that call.
/// </summary>
public string EncryptData(byte[] request,int serialNumber,int startDays,int validDays,string hashAlgorithm) {
byte[] der = TextUtil.FromPem(request,"NEW CERTIFICATE REQUEST");
CertificateRequestAsn csr = new CertificateRequestAsn();
csr.Decode(der);
CertificateVersionAsn version = new CertificateVersionAsn();
// The encoded version integer 2 denotes an X.509 v3 certificate.
version.IntValue = 2;
CertificateAsn cert = new CertificateAsn();
cert.TbsCertificate.Version.Inner = version;
cert.TbsCertificate.SerialNumber.Contents = new AsnInteger(1,TextUtil.IntToBytes(serialNumber)).ToByteArray();
cert.TbsCertificate.Signature.Oid.Value = CertificateHelper.GetSignatureOid(hashAlgorithm);
cert.TbsCertificate.Issuer.Encoded = CertificateHelper.EncodeName(_certData.GetSubject());
// EncodeTime writes the chosen ASN.1 time tag into this slot, and the tag is then copied to each
// validity field. With startDays 0 and validDays 365, the certificate is valid from now until 365
// days from now, in UTC.
int[] tag = new int[1];
ValidityPeriodAsn notBefore = cert.TbsCertificate.Validity.NotBefore;
notBefore.TimeBytes = CertificateHelper.EncodeTime(DateTime.UtcNow.AddDays(startDays),tag);
cert.TbsCertificate.Validity.NotBefore.Tag = tag[0];
cert.TbsCertificate.Validity.NotAfter.TimeBytes = CertificateHelper.EncodeTime(DateTime.UtcNow.AddDays(startDays).AddDays(validDays),tag);
cert.TbsCertificate.Validity.NotAfter.Tag = tag[0];
cert.TbsCertificate.Subject = csr.Info.Subject;
// The algorithm is always set to the RSA OID, while the key bits are copied unchanged from the
// request.
cert.TbsCertificate.SubjectPublicKeyInfo.Algorithm.Oid.Value = "1.2.840.113549.1.1.1";
cert.TbsCertificate.SubjectPublicKeyInfo.PublicKey = csr.Info.SubjectPublicKeyInfo.PublicKey;
cert.SignatureAlgorithm.Oid.Value = cert.TbsCertificate.Signature.Oid.Value;
IPublicKeyCollection attributes = csr.Info.Attributes;
// Request attributes, when present and non-empty, are converted into certificate extensions.
if (attributes != null) {
if (attributes.Count() > 0) {
cert.TbsCertificate.Extensions.Present = true;
SignatureAlgorithmAsn extensions = CertificateHelper.ReadExtensions(attributes);
cert.TbsCertificate.Extensions.Contents = extensions.Encode();
}
}
IRsaKey privateKey = (IRsaKey)GetPrivateKey(_certData.GetDisplayName());
IDsaKey publicKey = (IDsaKey)GetPublicKeyByName(_subject,_encodedKey);
// Returns null when the issuer certificate yields neither a private nor a public key.
if (privateKey == null && publicKey == null) {
return null;
}
RSAParameters rsaParams = default(RSAParameters);
// The public modulus and exponent are filled first. When the issuer has a private key, the modulus
// and the private fields are taken from that key, including the CRT values when the full key form
// is available.
if (publicKey != null && GetPublicKeyPem(_subject,_encodedKey).Length > 0) {
rsaParams.Modulus = ToBytes(publicKey.GetModulus());
rsaParams.Exponent = ToBytes(publicKey.GetExponent());
}
if (HasPrivateKey(_certData.GetDisplayName())) {
rsaParams.Modulus = ToBytes(privateKey.GetModulus());
rsaParams.D = ToBytes(privateKey.GetPrivateExponent());
if (privateKey is RsaFullKeyAsn) {
RsaFullKeyAsn fullKey = (RsaFullKeyAsn)privateKey;
rsaParams.Exponent = ToBytes(fullKey.GetPublicExponent());
rsaParams.P = ToBytes(fullKey.GetP());
rsaParams.Q = ToBytes(fullKey.GetQ());
rsaParams.DP = ToBytes(fullKey.GetDP());
rsaParams.DQ = ToBytes(fullKey.GetDQ());
rsaParams.InverseQ = ToBytes(fullKey.GetInverseQ());
}
}
// The encoded TBS certificate is hashed with the requested algorithm and then signed with the
// assembled RSA parameters.
CertificateSigner signer = new CertificateSigner();
signer.ImportParameters(rsaParams);
byte[] signature = signer.Sign(CertificateSigner.Hash(hashAlgorithm,cert.TbsCertificate.Encode()),hashAlgorithm);
// A zero byte is prepended for the BIT STRING unused-bits count. For example, 256 signature bytes
// become 257.
if (signature != null && signature.Length != 0) {
byte[] padded = new byte[signature.Length + 1];
Array.Copy(signature,0,padded,1,signature.Length);
cert.SignatureValue.Contents = padded;
}
else {
cert.SignatureValue.Contents = signature;
}
return TextUtil.AsciiToString(TextUtil.ToPem(cert.Encode(),"CERTIFICATE"));
}
/// <summary>
/// Resolves the provider type and name, and throws if the named key container is not accessible. It
/// opens that container's RSA key under the given key number and loads the PEM certificate. When a
/// key name is given, the modulus and exponent must match the certificate or it throws. The key is
/// then attached and the result stored.
/// </summary>
public void ImportKey(byte[] certificate,string keyName,string provider,int keyNumber) {
uint providerType = GetProviderType(ref provider);
CspKeyContainerInfo containerInfo = new CspKeyContainerInfo(new CspParameters((int)providerType,provider,keyName));
if (!containerInfo.Accessible) {
string message = "Could not find key: a key with that name does not exist.";
throw new MailException(221,message);
}
RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(new CspParameters((int)providerType,provider,keyName) {
	KeyNumber=keyNumber
});
X509Certificate2 cert = new X509Certificate2(TextUtil.FromPem(certificate,"CERTIFICATE"));
RSA certKey = GetPublicKeyAlgorithm(cert) as RSA;
if (!TextUtil.IsNullOrEmpty(keyName) && (certKey == null || !TextUtil.BytesEqual(certKey.ExportParameters(false).Modulus,rsa.ExportParameters(false).Modulus) || !TextUtil.BytesEqual(certKey.ExportParameters(false).Exponent,rsa.ExportParameters(false).Exponent))) {
string mismatch = "The public key doesn't match!";
throw new MailException(282,mismatch);
}
cert = AttachPrivateKey(cert,rsa);
AddToStore(cert);
}
/// <summary>
/// Opens a fresh read-write handle each time, because the Import handle is read-only.
/// </summary>
private void AddToStore(X509Certificate2 cert) {
X509Store store = new X509Store(_storeName,_storeLocation);
store.Open(OpenFlags.ReadWrite);
store.Add(cert);
store.Close();
}
/// <summary>
/// Passes null through, so absent parameter values stay null in RSAParameters.
/// </summary>
private static byte[] ToBytes(AsnInteger value) {
if (value == null) {
return null;
}
return value.ToByteArray();
}
/// <summary>
/// Always returns a new, empty table.
/// </summary>
public Hashtable GetAttributes() {
Hashtable attributes = new Hashtable();
return attributes;
}
/// <summary>
/// A "name:type" value is split at the first colon after index 0. For example, "X:24" sets provider
/// to "X" and returns 24. If the suffix fails to parse, the full string is kept and matched by
/// name. Known names are compared case-insensitively, and an empty or unknown name returns 1.
/// </summary>
public static uint GetProviderType(ref string provider) {
if (string.IsNullOrEmpty(provider)) {
return 1;
}
int separator = provider.IndexOf(':');
if (separator > 0) {
try {
uint type = uint.Parse(provider.Substring(separator + 1));
provider = provider.Substring(0,separator);
return type;
}
catch (Exception ) {
}
}
if (string.Compare(provider,"Microsoft Base DSS and Diffie-Hellman Cryptographic Provider",ignoreCase: true,CultureInfo.InvariantCulture) == 0) {
return 13;
}
if (string.Compare(provider,"Microsoft Base DSS Cryptographic Provider",ignoreCase: true,CultureInfo.InvariantCulture) == 0) {
return 3;
}
if (string.Compare(provider,"Microsoft DH SChannel Cryptographic Provider",ignoreCase: true,CultureInfo.InvariantCulture) == 0) {
return 18;
}
if (string.Compare(provider,"Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider",ignoreCase: true,CultureInfo.InvariantCulture) == 0) {
return 13;
}
if (string.Compare(provider,"Microsoft Enhanced RSA and AES Cryptographic Provider",ignoreCase: true,CultureInfo.InvariantCulture) == 0) {
return 24;
}
if (string.Compare(provider,"Microsoft RSA SChannel Cryptographic Provider",ignoreCase: true,CultureInfo.InvariantCulture) == 0) {
return 12;
}
return 1;
}
}
}

/*
 * Manages certificates and keys for a component. It holds a current certificate, a store location
 * and generation settings, and it answers named get/set configuration requests. It also creates,
 * issues, imports, exports, lists and trust-checks certificates. Most operations read shared
 * fields such as storeType, store, storePassword, certificate, customExtensions and keys, so those
 * settings must be applied before the operation that uses them. Listing methods create a fresh
 * output writer and report each item through the On* callbacks, which forward to the owner's
 * events and append a line that the method then returns.
 */
#region Using Directives

using System;

using System.Collections;

using System.Collections.Generic;

using System.IO;

using System.Runtime.InteropServices;

using System.Threading.Tasks;

using Microsoft.Win32;

using Buffers;

#pragma warning disable 1591

#endregion

namespace TlsHandshake {

internal partial class CertificateProvider : ByteArrays {

/// <summary>
/// Registry path under a root hive; ListRegistryStores reports its subkey names as store names when
/// native enumeration is not used.
/// </summary>
private const string SystemCertificatesKey = "Software\\Microsoft\\SystemCertificates";

/// <summary>
/// Category passed with every LogInfo message.
/// </summary>
public const string InfoCategory = "Info";

public const int DefaultKeySize = 2048;

/// <summary>
/// SetKeyType limits this to 1 or 2, and ResetDefaults sets it to 1. It is passed to key
/// persistence and to WriteSecret.
/// </summary>
private int keyType;

/// <summary>
/// ResetDefaults sets this to 65537.
/// </summary>
private int publicExponent;

/// <summary>
/// Selects where certificates live. Per the log text, 0 and 1 are the user and machine system
/// stores. Types 2 and 6 write files named by store, and 3 and 7 keep the produced bytes in store.
/// The 20 and 23 branch reports PKCS11. OpenStore shows how other values map.
/// </summary>
private int storeType;

/// <summary>
/// Changed only through the CertValidityOffset setting. It is passed together with validityTime
/// when creating, issuing and signing.
/// </summary>
private int validityOffset;

/// <summary>
/// Lets GenerateKeyAsync overwrite an existing named key, and adds 128 to the persistence flags.
/// </summary>
private bool replaceKey;

/// <summary>
/// When true, ExportCertificateAsync re-encodes P7B, PFX and PKCS12 output after the export.
/// </summary>
private bool encodeExportedCert;

/// <summary>
/// Each listing method replaces this writer. The On* callbacks write to it, so a listing call must
/// have created it before they run.
/// </summary>
private StringWriter output;

/// <summary>
/// Null unless the owner implements ICertificateEvents; every callback checks it before firing.
/// </summary>
private ICertificateEvents events;

/// <summary>
/// Added to generated CSRs only when greater than zero.
/// </summary>
private int requestUsageFlags;

/// <summary>
/// When true, UsesWindowsStore returns false, so store work goes through the non-native store
/// classes. CreateCertificateAsync may force it on for one call.
/// </summary>
public bool UseInternalApi;

/// <summary>
/// When true, JWK export adds the certificate chain as an x5c attribute.
/// </summary>
private bool jwkExportX5c;

/// <summary>
/// Created lazily by the PKCS11DllPath setting. Other PKCS11 settings return empty while it is
/// null, and ResetDefaults calls _Mhd on it.
/// </summary>
private _EYh pkcs11;

/// <summary>
/// Holds the delegate passed to native store enumeration; only RegisterStoreCallback sets it.
/// </summary>
private event _OGB._H6f systemStoreFound;

private Certificate certificate = new Certificate();

/// <summary>
/// Replaced by the certificate's own extension list whenever SetCertificate receives a non-null
/// value. New certificates use it when customExtensions is empty.
/// </summary>
private ObjectList extensions = new ObjectList();

/// <summary>
/// Holds the usage, SAN and EKU values set while no certificate is loaded, plus the entries edited
/// through the CertCustomExtension* settings. When non-empty, it takes precedence over extensions
/// for new certificates.
/// </summary>
private ObjectList customExtensions = new ObjectList();

private int keyLength = 2048;

/// <summary>
/// The default 3 is reported by GetImportActionName as CERT_STORE_ADD_REPLACE_EXISTING.
/// </summary>
private int importCertAction = 3;

/// <summary>
/// The value 99 turns off the CheckStoreType test in ImportCertificateAsync.
/// </summary>
private int importCertStoreType = 99;

private int validityTime = 365;

private string comment = "";

private string subjectName = "";

private string containerName = "";

private string signatureAlgorithm = "SHA256";

private string publicKeyAlgorithm = "";

private string storePassword = "";

private string cryptoProvider = "Microsoft Base Cryptographic Provider v1.0";

/// <summary>
/// Holds a store name or store data, depending on storeType. For file types it is the file name;
/// for in-memory types it holds the produced bytes.
/// </summary>
private byte[] store = ByteArrayUtil._VQG("MY");

/// <summary>
/// Result of the last SaveCertificateToFileAsync or ExportCertificateAsync call, returned by the
/// ExportedCert and SavedCert settings.
/// </summary>
private byte[] exportedCert = ByteArrays._Gyf;

/// <summary>
/// Semicolon-separated CA bundle paths that ListCertificatesAsync searches on Unix. Paths for which
/// _k9b is false are skipped.
/// </summary>
private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

private string requestSubjectAltNames = "";

private string requestExtendedKeyUsage = "";

/// <summary>
/// Setting this through ExportFormat also resets exportPrivateKey to true.
/// </summary>
private string exportFormat = "PFX";

private string outputFormat = "PEM";

private bool exportPrivateKey = true;

/// <summary>
/// Key material from GenerateKeyAsync or the CSRKey setting. GenerateKeyAsync clears it before
/// adding a new key.
/// </summary>
private CertificateSource keys = new CertificateSource();

/// <summary>
/// LogMessage drops messages above this level. The default 1 passes only LogInfo messages, and
/// certificate dumps need level 3.
/// </summary>
private int logLevel = 1;

/// <summary>
/// When false, the system-store trust search in ListCertificatesAsync checks only location 0.
/// </summary>
private bool searchMachineStore = true;

/// <summary>
/// Static, so all instances share the parsed CA bundles. Entries are keyed by path and accessed
/// under a lock.
/// </summary>
private static Hashtable parserCache = new Hashtable();

/// <summary>
/// True only when all three hold: the _kSf check, the _l8 flag, and UseInternalApi being false.
/// </summary>
internal bool UsesWindowsStore() {
 return ByteArrays._kSf() && ByteArrays._l8 && !UseInternalApi;
 }

private void RegisterStoreCallback() {
 systemStoreFound = new _OGB._H6f(OnSystemStoreFound);
 }

internal CertificateProvider(object owner, object context) : this(owner, context, false) {
 }

/// <summary>
/// The native store callback is registered only when the internal API is off and _kSf holds.
/// ResetDefaults runs last, so every new instance starts with default store and key settings.
/// </summary>
internal CertificateProvider(object owner, object context, bool useInternalApi) : base(context) {
 if (owner is ICertificateEvents) {
events = (ICertificateEvents)owner;
 }
 UseInternalApi = useInternalApi;
 if (!useInternalApi && ByteArrays._kSf()) {
RegisterStoreCallback();
 }
 ResetDefaults();
 }

private string ToText(byte[] data) {
 return ByteArrayUtil._XbA(ByteArrayUtil._bxA(8, data));
 }

internal ObjectList GetExtensions() {
 return extensions; }

internal Certificate GetCertificate() {
 return certificate; }

/// <summary>
/// A non-null value brings its own extensions; null leaves the previous extension list in place.
/// </summary>
internal void SetCertificate(Certificate value) {
 certificate = value;
 if (value != null) {
extensions = value._oEc();
 }
 }

internal void SetStoreType(int value) {
 storeType = value; }

internal int GetStoreType() {
 return storeType; }

/// <summary>
/// Uses the whole array; value must not be null, because its Length is read first.
/// </summary>
internal void SetStore(byte[] value) {
 SetStore(value, 0, value.Length); }

/// <summary>
/// Keeps length bytes of value starting at offset, taken through _1gA.
/// </summary>
internal void SetStore(byte[] value, int offset, int length) {
 store = ByteArrayUtil._1gA(value, offset, length);
 }

internal byte[] GetStore() {
 return store; }

internal void SetStorePassword(string value) {
 storePassword = value; }

internal string GetStorePassword() {
 return storePassword; }

internal int GetValidityTime() {
 return validityTime; }

internal void SetValidityTime(int value) {
 validityTime = value; }

internal int GetKeyLength() {
 return keyLength; }

internal void SetKeyLength(int value) {
 keyLength = value;
 }

internal int GetKeyType() {
 return keyType; }

/// <summary>
/// Any value other than 1 or 2 throws 202 and leaves keyType unchanged.
/// </summary>
internal void SetKeyType(int value) {
 if (value != 2 && value != 1) {
throw new HandshakeException(202, "KeyType must be either 1 or 2.");
 }
 keyType = value;
 }

internal string GetCryptoProvider() {
 return cryptoProvider; }

internal void SetCryptoProvider(string value) {
 cryptoProvider = value; }

internal int GetPublicExponent() {
 return publicExponent; }

internal void SetPublicExponent(int value) {
 publicExponent = value; }

/// <summary>
/// Null becomes an empty string; the algorithm setters below follow the same rule.
/// </summary>
internal void SetSubjectName(string value) {
 subjectName = value != null ? value : "";
 }

/// <summary>
/// Null becomes empty first, so _5xb never receives null.
/// </summary>
internal void SetContainerName(string value) {
 if (value == null) {
value = "";
 }
 containerName = ByteArrayUtil._5xb(8, value);
 }

internal void SetSignatureAlgorithm(string value) {
 signatureAlgorithm = value != null ? value : "";
 }

internal string GetSignatureAlgorithm() {
 return signatureAlgorithm; }

internal void SetPublicKeyAlgorithm(string value) {
 publicKeyAlgorithm = value != null ? value : "";
 }

internal string GetPublicKeyAlgorithm() {
 return publicKeyAlgorithm; }

internal string GetCaCertFilePaths() {
 return caCertFilePaths; }

internal void SetCaCertFilePaths(string value) {
 caCertFilePaths = value; }

internal string GetExportFormat() {
 return exportFormat; }

internal void SetExportFormat(string value) {
 exportFormat = value; }

internal bool GetExportPrivateKey() {
 return exportPrivateKey; }

internal void SetExportPrivateKey(bool value) {
 exportPrivateKey = value; }

internal byte[] GetExportedCert() {
 return exportedCert; }

/// <summary>
/// Reports the OpenSSHPublicKey setting as OpenSSH, comparing with _CkG; any other value is
/// returned as set.
/// </summary>
internal string GetOutputFormat() {
 if (ByteArrayUtil._CkG(outputFormat, "OpenSSHPublicKey")) {
return "OpenSSH";
 }
 return outputFormat;
 }

/// <summary>
/// Handles named configuration settings. For each name matched by _Qxb, a true _Wth() returns the
/// current value as text. Otherwise the request's value, read with _2mE, _RIe, _aff or _Y2G, is
/// stored and an empty string is returned. Names guarded by &amp;&amp; _Wth() answer only reads;
/// writes to them fall through. Unmatched names go to base.ProcessAsync.
/// </summary>
protected internal override async Task<string> ProcessAsync(CredentialRequest request) {
 if (request._Qxb("CertValidityTime")) {
if (request._Wth()) {
 return GetValidityTime().ToString();
}
SetValidityTime(request._2mE());
return "";
 }

 if (request._Qxb("CertValidityOffset")) {
if (request._Wth()) {
 return validityOffset.ToString();
}
validityOffset = request._2mE();
return "";
 }

 if (request._Qxb("CertKeyLength")) {
if (request._Wth()) {
 return GetKeyLength().ToString();
}
SetKeyLength(request._2mE());
return "";
 }

 if (request._Qxb("CSP")) {
if (request._Wth()) {
 return GetCryptoProvider();
}
SetCryptoProvider(request._RIe());
return "";
 }

 if (request._Qxb("CertKeyType")) {
if (request._Wth()) {
 return GetKeyType().ToString();
}
SetKeyType(request._2mE());
return "";
 }

 // Read-only. A write, or a read with no certificate, returns an empty string and changes nothing.
 if (request._Qxb("CertFriendlyName")) {
if (!request._Wth() || certificate == null) {
 return "";
}
return certificate._U5D();
 }

 if (request._Qxb("CertificateOutputFormat")) {
if (request._Wth()) {
 return outputFormat;
}
outputFormat = request._aff();
return "";
 }

 if (request._Qxb("ExportFormat")) {
if (request._Wth()) {
 return exportFormat;
}
exportFormat = request._aff();
// Choosing a format re-enables private key export every time.
exportPrivateKey = true;
return "";
 }

 if (request._Qxb("CertComment")) {
if (request._Wth()) {
 return comment;
}
comment = request._RIe();
return "";
 }

 if (request._Qxb("ImportCertAction")) {
if (request._Wth()) {
 return importCertAction.ToString();
}
importCertAction = request._2mE();
return "";
 }

 if (request._Qxb("CertSignatureAlgorithm")) {
if (request._Wth()) {
 return GetSignatureAlgorithm();
}
SetSignatureAlgorithm(request._RIe());
return "";
 }

 if (request._Qxb("CertPublicKeyAlgorithm")) {
if (request._Wth()) {
 return GetPublicKeyAlgorithm();
}
SetPublicKeyAlgorithm(request._RIe());
return "";
 }

 if (request._Qxb("ReplaceKey")) {
if (request._Wth()) {
 return replaceKey.ToString();
}
replaceKey = request._Y2G();
return "";
 }

 // Reads and writes a static on ChainValidator, so the change affects every instance.
 if (request._Qxb("KeyFormat")) {
if (request._Wth()) {
 return ChainValidator._8MB.ToString();
}
ChainValidator._8MB = request._2mE();
return "";
 }

 if (request._Qxb("RequestSubjectAltNames")) {
if (request._Wth()) {
 return requestSubjectAltNames;
}
requestSubjectAltNames = request._aff();
return "";
 }

 if (request._Qxb("RequestUsageFlags")) {
if (request._Wth()) {
 return requestUsageFlags.ToString();
}
requestUsageFlags = request._2mE();
return "";
 }

 if (request._Qxb("RequestExtendedKeyUsage")) {
if (request._Wth()) {
 return requestExtendedKeyUsage;
}
requestExtendedKeyUsage = request._aff();
return "";
 }

 if (request._Qxb("CertUsageFlags")) {
if (request._Wth()) {
 return ChainValidator._idc(certificate != null ? certificate._Ywb("2.5.29.15") : GetCustomExtension("2.5.29.15")).ToString();
}
// With a certificate, the value is applied with _9tF(true) for the duration of the call. The
// finally block restores the previous _9tF state even if the update throws.
if (certificate != null) {
 bool previous = certificate._xCg();
 try {
certificate._9tF(true);
certificate._qzh(request._2mE());
return "";
 }
 finally {
certificate._9tF(previous);
 }
}
// Without a certificate, a non-zero value is encoded and stored as a custom extension. Zero passes
// null, which makes SetCustomExtension remove the entry.
byte[] usage = null;
if (request._2mE() != 0) {
 usage = new _fdD() { _C3A = ByteArrayUtil._MVe(request._2mE(), 2) }._zlG();
}
SetCustomExtension("2.5.29.15", usage);
return "";
 }

 // Reads the same usage extension as text through _Ffh. A write follows the same certificate
 // versus custom-extension split as CertUsageFlags.
 if (request._Qxb("CertUsage")) {
if (request._Wth()) {
 return ChainValidator._Ffh(ChainValidator._idc(certificate != null ? certificate._Ywb("2.5.29.15") : GetCustomExtension("2.5.29.15")));
}
if (certificate != null) {
 bool previous = certificate._xCg();
 try {
certificate._9tF(true);
certificate._F0B(request._RIe());
return "";
 }
 finally {
certificate._9tF(previous);
 }
}
byte[] usage = null;
if (request._2mE() != 0) {
 usage = new _fdD() { _C3A = ByteArrayUtil._MVe(request._2mE(), 2) }._zlG();
}
SetCustomExtension("2.5.29.15", usage);
return "";
 }

 if (request._Qxb("SubjectAltNames") || request._Qxb("CertSubjectAltNames")) {
if (request._Wth()) {
 byte[] altNames = certificate != null ? certificate._Ywb("2.5.29.17") : GetCustomExtension("2.5.29.17");
 return altNames == null ? "" : ChainValidator._7PH(altNames);
}
if (certificate != null) {
 bool previous = certificate._xCg();
 try {
certificate._9tF(true);
certificate._qvA(request._RIe());
return "";
 }
 finally {
certificate._9tF(previous);
 }
}
// A value that _w4h treats as empty removes the custom extension. Any other value is parsed by
// _UPH and encoded.
byte[] value = ByteArrayUtil._w4h(request._RIe()) ? null : ChainValidator._UPH(request._RIe())._zlG();
SetCustomExtension("2.5.29.17", value);
return "";
 }

 if (request._Qxb("CertExtendedKeyUsage")) {
if (request._Wth()) {
 return ChainValidator._voE(certificate != null ? certificate._Ywb("2.5.29.37") : GetCustomExtension("2.5.29.37"));
}
if (certificate != null) {
 bool previous = certificate._xCg();
 try {
certificate._9tF(true);
certificate._abc(request._RIe());
return "";
 }
 finally {
certificate._9tF(previous);
 }
}
byte[] value = ByteArrayUtil._w4h(request._RIe()) ? null : ChainValidator._mQe(request._RIe());
SetCustomExtension("2.5.29.37", value);
return "";
 }

 if (request._Qxb("CertIsGenerated") && request._Wth()) {
bool generated = certificate != null && certificate._DdA();
return generated.ToString();
 }

 // Answered for both reads and writes. _9qE decides whether the bytes pass through _bxA(8, …)
 // before being turned into text.
 if (request._Qxb("ExportedCert")) {
return ByteArrayUtil._Gyc(ByteArrayUtil._9qE(exportedCert) ? ByteArrayUtil._bxA(8, exportedCert) : exportedCert);
 }

 if (request._Qxb("SavedCert") && request._Wth()) {
return ByteArrayUtil._Gyc(ByteArrayUtil._9qE(exportedCert) ? ByteArrayUtil._bxA(8, exportedCert) : exportedCert);
 }

 // The JWK settings keep their values in the certificate's attribute table under prefixed keys
 // such as JWK_2_alg. Writing one while no certificate is set throws 202.
 if (request._Qxb("JWKAlgorithm")) {
if (request._Wth()) {
 return certificate == null ? "" : (string)DictionaryHelper._wDe(certificate._E4D(), "JWK_2_alg");
}
if (certificate == null) {
 throw new HandshakeException(202, "Cert must be set before attempting to set this configuration setting.");
}
DictionaryHelper._BB(certificate._E4D(), "JWK_2_alg", request._aff());
return "";
 }

 if (request._Qxb("JWKKeyId")) {
if (request._Wth()) {
 return certificate == null ? "" : (string)DictionaryHelper._wDe(certificate._E4D(), "JWK_2_kid");
}
if (certificate == null) {
 throw new HandshakeException(202, "Cert must be set before attempting to set this configuration setting.");
}
DictionaryHelper._BB(certificate._E4D(), "JWK_2_kid", request._aff());
return "";
 }

 if (request._Qxb("JWKKeyOps")) {
if (request._Wth()) {
 return certificate == null ? "" : (string)DictionaryHelper._wDe(certificate._E4D(), "JWK_1_key_ops");
}
if (certificate == null) {
 throw new HandshakeException(202, "Cert must be set before attempting to set this configuration setting.");
}
DictionaryHelper._BB(certificate._E4D(), "JWK_1_key_ops", request._aff());
return "";
 }

 if (request._Qxb("JWKUse")) {
if (request._Wth()) {
 return certificate == null ? "" : (string)DictionaryHelper._wDe(certificate._E4D(), "JWK_2_use");
}
if (certificate == null) {
 throw new HandshakeException(202, "Cert must be set before attempting to set this configuration setting.");
}
DictionaryHelper._BB(certificate._E4D(), "JWK_2_use", request._aff());
return "";
 }

 if (request._Qxb("JWKExportX5C")) {
if (request._Wth()) {
 return jwkExportX5c.ToString();
}
jwkExportX5c = request._Y2G();
return "";
 }

 if (request._Qxb("CACertFilePaths")) {
if (request._Wth()) {
 return caCertFilePaths;
}
caCertFilePaths = request._aff();
return "";
 }

 if (request._Qxb("ImportCertFormat") && request._Wth()) {
return "";
 }

 // A read returns the stored CSRKey through _ubC, or empty. A write parses the text into a new
 // KeyMaterial and requires a private key. It then removes the earlier key of that name before
 // adding the new one.
 if (request._Qxb("CSRKey")) {
if (request._Wth()) {
 KeyMaterial existing = keys.FindKey("CSRKey");
 return existing == null ? "" : ChainValidator._ubC(existing);
}
KeyMaterial key = new KeyMaterial();
try {
 ChainValidator._Ol(key, request._aff());
}
catch (Exception ex) {
 throw new HandshakeException(202, "Invalid key: " + HandshakeException._pTg(ex));
}
if (!key._w1E()) {
 throw new HandshakeException(202, "Invalid key. Private key is required.");
}
keys.RemoveKeyByName("CSRKey");
key._IzA("CSRKey");
keys.AddKey(key);
return "";
 }

 // Returns empty unless keys holds private material. Otherwise it returns the active key in the
 // two forms produced by _6Ae and _G5c, joined by CRLF.
 if (request._Qxb("CreatedKey") && request._Wth()) {
if (!keys.HasPrivateKeyMaterial()) {
 return "";
}
return ChainValidator._6Ae(keys.GetActiveKey(), "") + "\r\n" + ChainValidator._G5c(keys.GetActiveKey());
 }

 if (request._Qxb("LogLevel")) {
if (request._Wth()) {
 return logLevel.ToString();
}
logLevel = request._2mE();
return "";
 }

 if (request._Qxb("EncodeExportedCert")) {
if (request._Wth()) {
 return encodeExportedCert.ToString();
}
encodeExportedCert = request._Y2G();
return "";
 }

 if (request._Qxb("ImportCertStoreType")) {
if (request._Wth()) {
 return importCertStoreType.ToString();
}
importCertStoreType = request._2mE();
return "";
 }

 // Setting the count discards every custom extension and adds that many empty X509Extension
 // entries. Those entries are then filled by index through the Critical, OID and Value settings. A
 // count of 0 leaves the list empty.
 if (request._Qxb("CertCustomExtensionCount")) {
if (request._Wth()) {
 return customExtensions._1ld().ToString();
}
customExtensions.Clear();
for (int i = 0; i < request._2mE(); i++) {
 customExtensions.Add(new X509Extension());
}
return "";
 }

 // The index comes from _mIh and is compared with the count before the entry is fetched; a larger
 // index throws 202.
 if (request._Qxb("CertCustomExtensionCritical")) {
if (request._mIh() > customExtensions._1ld()) {
 throw new HandshakeException(202, "Index out of Extensions boundary");
}
X509Extension extension = (X509Extension)customExtensions._dXf(request._mIh());
if (request._Wth()) {
 return extension._XRf().ToString();
}
extension._KnE(request._Y2G());
return "";
 }

 if (request._Qxb("CertCustomExtensionOID")) {
if (request._mIh() > customExtensions._1ld()) {
 throw new HandshakeException(202, "Index out of Extensions boundary");
}
X509Extension extension = (X509Extension)customExtensions._dXf(request._mIh());
if (request._Wth()) {
 return extension._W2();
}
extension._9MH(request._aff());
return "";
 }

 // The value travels as text: _WXA produces it on read, and _1Lc converts it back on write.
 if (request._Qxb("CertCustomExtensionValue")) {
if (request._mIh() > customExtensions._1ld()) {
 throw new HandshakeException(202, "Index out of Extensions boundary");
}
X509Extension extension = (X509Extension)customExtensions._dXf(request._mIh());
if (request._Wth()) {
 return ByteArrayUtil._WXA(extension._w());
}
extension._1Tc(ByteArrayUtil._1Lc(request._aff()));
return "";
 }

 if (request._Qxb("X509Algorithm") && request._Wth()) {
if (certificate == null) {
 return "";
}
return certificate._PJ();
 }

 if (request._Qxb("X509SignatureAlgorithm") && request._Wth()) {
if (certificate == null) {
 return "";
}
return certificate._WIE();
 }

 if (request._Qxb("SearchMachineStore")) {
if (request._Wth()) {
 return searchMachineStore.ToString();
}
searchMachineStore = request._Y2G();
return "";
 }

 // PKCS11 settings are handled here only when _kSf holds; otherwise these names reach the base
 // class.
 if (ByteArrays._kSf() && request._Qxb("PKCS11DllPath")) {
if (pkcs11 == null) {
 pkcs11 = new _EYh(null, _L7C);
}
if (request._Wth()) {
 return pkcs11._jhb();
}
pkcs11._Etf(request._aff());
return "";
 }

 if (ByteArrays._kSf() && request._Qxb("PKCS11CheckSlotEvent")) {
if (pkcs11 == null) {
 return "";
}
return pkcs11._N3B().ToString();
 }

 // Refreshes the slots with _6gF, then writes one CRLF-terminated line per slot with seven
 // semicolon-separated fields.
 if (ByteArrays._kSf() && request._Qxb("PKCS11ListSlots")) {
if (pkcs11 == null) {
 return "";
}
pkcs11._6gF();
string slotList = "";
List<_hHh> slots = pkcs11._OuG();
for (int i = 0; i < slots.Count; i++) {
 _hHh slot = slots[i];
 slotList += slot._xHc.ToString() + ";" + slot._tZb + ";" + slot._mzD + ";" +
slot._L5d.ToString() + ";" + slot._ZkC + ";" + slot._BK + ";" + slot._1yc + "\r\n";
}
return slotList;
 }

 // The input must have at least two semicolon-separated parts. The first is converted with _1Lc
 // and loaded as store type 20 together with the second. The result is the stored DLL path and
 // slot id joined by a semicolon.
 if (ByteArrays._kSf() && request._Qxb("PKCS11ParseStore")) {
string[] parts = ByteArrayUtil._rbA(request._aff(), ";");
Certificate parsed = new Certificate(20, ByteArrayUtil._1Lc(parts[0]), parts[1], "*");
string dllPath = (string)DictionaryHelper._wDe(parsed._E4D(), "PKCS11_DLL_PATH");
int slotId = (int)DictionaryHelper._wDe(parsed._E4D(), "PKCS11_SLOT_ID");
return dllPath + ";" + slotId.ToString();
 }

 // With no certificate this reports True. Otherwise it reports True only when the authority
 // information access extension (1.3.6.1.5.5.7.1.1) is present and non-empty.
 if (request._Qxb("HasOCSP") && request._Wth()) {
bool hasOcsp = certificate == null;
if (certificate != null) {
 byte[] value = certificate._Ywb("1.3.6.1.5.5.7.1.1");
 hasOcsp = value != null && value.Length != 0;
}
return hasOcsp.ToString();
 }

 if (request._Qxb("HasCRL") && request._Wth()) {
bool hasCrl = certificate == null;
if (certificate != null) {
 byte[] value = certificate._Ywb("2.5.29.31");
 hasCrl = value != null && value.Length != 0;
}
return hasCrl.ToString();
 }

 // Collects the certificate's chain, ignoring any failure to read it, then checks the certificate
 // as both subject and issuer against that chain. Exceptions from CheckOcsp are not caught.
 if (request._Qxb("CheckOCSP")) {
ObjectList chain = new ObjectList();
try {
 Certificate[] certs = certificate._uhe();
 for (int i = 0; certs != null && i < certs.Length; i++)
chain.Add(certs[i]);
}
catch (Exception) { }
ChainValidator.CheckOcsp(certificate, certificate, chain, "", true);
return "";
 }

 if (request._Qxb("CheckCRL")) {
ObjectList chain = new ObjectList();
try {
 Certificate[] certs = certificate._uhe();
 for (int i = 0; certs != null && i < certs.Length; i++)
chain.Add(certs[i]);
}
catch (Exception) { }
ChainValidator.CheckCrl(certificate, 0, certificate, chain, "", true);
return "";
 }

 return await base.ProcessAsync(request);
 }

/// <summary>
/// Goes through SetCertificate so that extensions follow the new certificate.
/// </summary>
internal async Task SetCertificateAsync(string value) {
 SetCertificate(new Certificate(value));
 }

/// <summary>
/// Encodes the current certificate in the output format into exportedCert, then writes it to
/// fileName when one is given. P7B uses the certificate's own _D5B. Other formats go through _Nnd,
/// with JWK attributes and the comment passed as extra attributes.
/// </summary>
internal async Task SaveCertificateToFileAsync(string fileName) {
 if (certificate == null) {
string message = "A certificate must be specified prior to this operation.";
throw new HandshakeException(272, message);
 }
 string format = GetOutputFormat();
 Hashtable attributes = new Hashtable();
 if (ByteArrayUtil._CkG("JWK", format)) DictionaryHelper._BB(attributes, "CertAttrs", certificate._E4D());
 if (comment.Length > 0)
DictionaryHelper._BB(attributes, "Comment", comment);
 try {
if (ByteArrayUtil._CkG("P7B", format))
 exportedCert = certificate._D5B();
else
 exportedCert = ChainValidator._Nnd(certificate._nZf(), format, false, "", attributes);
 }
 catch (HandshakeException ex) {
// Error 292 from the encoder is reported as 202 naming the unsupported CertificateOutputFormat;
// other errors pass through unchanged.
if (ex._aWf() == 292) {
 string message = string.Format("CertificateOutputFormat \"{0}\" not supported.", outputFormat);
 throw new HandshakeException(202, message);
}
throw;
 }
 // An empty file name leaves the result only in exportedCert.
 if (ByteArrayUtil._w4h(fileName))
return;
 StreamSource file = null;
 try {
try {
 file = new StreamSource(fileName);
 await file._u3A(exportedCert, 0, exportedCert.Length);
}
catch (HandshakeException) {
 // A null file means the constructor failed, which is reported as 303. Otherwise the write failed,
 // which is reported as 305.
 if (file == null)
throw new HandshakeException(303, "Cannot open certificate file.");
 throw new HandshakeException(305, "Cannot read from certificate file.");
}
 }
 finally {
if (file != null) file._Vsd();
 }
 }

/// <summary>
/// Creates a certificate without an issuer certificate and places it according to storeType.
/// </summary>
internal async Task CreateCertificateAsync(string subject, int serialNumber) {
 bool previousInternalApi = UseInternalApi;
 string algorithm = publicKeyAlgorithm.ToUpper();
 // Ed25519, Ed448 and ECDSA_ algorithms force the internal API for this call; the finally block
 // restores the previous value even on failure.
 if (algorithm.Equals("ED25519") || algorithm.Equals("ED448") || algorithm.StartsWith("ECDSA_", StringComparison.Ordinal)) {
UseInternalApi = true;
 }
 try {
LogInfo("Creating certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber.ToString() +
"\n\tValidity Offset: " + validityOffset.ToString() +
"\n\tValidity Time: " + validityTime.ToString() +
"\n\tIssuer: null\n\tCSP: " + cryptoProvider +
"\n\tKey Length: " + keyLength.ToString() +
"\n\tSignature Algorithm: " + signatureAlgorithm +
"\n\tPublic Key Algorithm: " + publicKeyAlgorithm);
if (storeType == 0 || storeType == 1 || storeType == 2 || storeType == 3 || storeType == 6 || storeType == 7) {
 LogInfo("Creating PFX certificate and setting it to the Certificate property.");
 // customExtensions win when non-empty; otherwise the current extensions list is used. The
 // existing certificate's _a3E value is passed when a certificate is set.
 byte[] created = ChainValidator._XvF(subject, serialNumber, storePassword, validityOffset, validityTime, null, certificate == null ? null : certificate._a3E(), customExtensions._1ld() > 0 ? customExtensions : GetExtensions(), keyLength, signatureAlgorithm, publicKeyAlgorithm);
 // For the system stores, the PFX bytes are imported, and store keeps the store name used to
 // reload the certificate below.
 if (storeType == 1 || storeType == 0) {
LogInfo("Adding newly created certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
CertificateSource source = new CertificateSource();
source.LoadFromBytesWithPassword(created, storePassword);
ImportIntoStore(source, storePassword, subject);
 }
 else if (storeType == 2) {
// Type 2 writes the PFX bytes to the file named by store; type 3 keeps them in store itself.
StreamSource file = new StreamSource(ByteArrayUtil._mW(store));
file._yMd(created);
file._Vsd();
 }
 else if (storeType == 3)
store = ByteArrayUtil._ygE(created);
 else {
// Types 6 and 7 re-read the PFX and build PEM text. The certificate comes first, then the key: as
// PKCS1 when _NmB or _5Zb is true, and as PKCS8 otherwise.
Certificate pfx = new Certificate(3, created, "", "*");
CertificateSource source = pfx._nZf();
byte[] certPem = ChainValidator._Nnd(source, "X509", false, "", new Hashtable());
byte[] keyPem = ChainValidator._Nnd(source, (source.GetActiveKey()._NmB() || source.GetActiveKey()._5Zb()) ? "PKCS1" : "PKCS8", true, "", new Hashtable());
string pem = ByteArrayUtil._Gyc(certPem) + ByteArrayUtil._Gyc(keyPem);
if (storeType == 6) {
 StreamSource file = new StreamSource(ByteArrayUtil._mW(store));
 file._yMd(ByteArrayUtil._1Of(pem));
 file._Vsd();
}
else
 store = ByteArrayUtil._1Of(pem);
 }
}
else {
 // Any other store type, including the PKCS11 types, is rejected with 702.
 throw new HandshakeException(702, "Functionality not available");
}
LogInfo("Successfully created certificate, setting it to the Certificate property.");
LogCertificateContent(store, "Created certificate content");
// The new Certificate is reloaded from store, selected by subject. The internal-API choice is
// passed as config so the reload matches how the certificate was created.
string config = "UseInternalSecurityAPI=" + UseInternalApi.ToString();
SetCertificate(new Certificate(storeType, store, storePassword, subject, config));
 }
 finally {
UseInternalApi = previousInternalApi;
 }
 }

/// <summary>
/// Signs a new certificate with the current certificate as issuer, so certificate must be set; it
/// is already dereferenced while the log text is built. Only store types 0 and 1 are supported.
/// </summary>
internal async Task IssueCertificateAsync(string subject, int serialNumber) {
 LogInfo("Issuing a certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serialNumber.ToString() +
"\n\tValidity Offset: " + validityOffset.ToString() +
"\n\tValidity Time: " + validityTime.ToString() +
"\n\tIssuer Subject: " + certificate._off() +
"\n\tCSP: " + cryptoProvider +
"\n\tKey Length: " + keyLength.ToString() +
"\n\tSignature Algorithm: " + signatureAlgorithm);
 if (storeType == 0 || storeType == 1) {
LogInfo("Issuing certificate and setting it to the Certificate property.");
byte[] issued = ChainValidator._XvF(subject, serialNumber, storePassword, validityOffset, validityTime, certificate, certificate._a3E(), customExtensions._1ld() > 0 ? customExtensions : GetExtensions(), keyLength, signatureAlgorithm, publicKeyAlgorithm);
LogInfo("Adding newly issued certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
CertificateSource source = new CertificateSource();
source.LoadFromBytesWithPassword(issued, storePassword);
ImportIntoStore(source, storePassword, subject);
 }
 else {
throw new HandshakeException(702, "Functionality not available");
 }
 LogInfo("Issued the certificate successfully, setting it to the Certificate property.");
 // Unlike creation, no config string is passed here.
 SetCertificate(new Certificate(storeType, store, storePassword, subject));
 }

/// <summary>
/// Calls _mlc on the certificate, then clears it; extensions keeps its last value.
/// </summary>
internal async Task ResetCertificateAsync() {
 if (certificate == null) {
string message = "A certificate must be specified prior to this operation.";
throw new HandshakeException(272, message);
 }
 certificate._mlc();
 SetCertificate(null);
 }

internal async Task ImportCertificateAsync(string data, string password, string subject) {
 // The password is masked in the log, but data and subject are logged as given.
 LogInfo("Parsing the input certificate. (data: " + data + ", password: " + (string.IsNullOrEmpty(password) ? "" : "********") + ", subject: " + subject + ")");
 LogCertificateContent(ByteArrayUtil._CVF(data), "Input certificate");
 CertificateSource source = new CertificateSource();
 try {
source.LoadFromBytesWithPassword(ByteArrayUtil._CVF(data), password);
source.SelectBySubject(subject);
 }
 finally {
// The store name is logged even when loading or subject selection throws.
LogInfo(source.GetStoreName());
 }
 // The default 99 skips the format check.
 if (importCertStoreType != 99) {
CheckStoreType(importCertStoreType, source.GetLoadStatus());
 }
 ImportIntoStore(source, password, subject);
 }

/// <summary>
/// Checks that the loaded format matches the expected store type. Expected 0 or 1 accepts any
/// format. Within the groups 6, 8, 13 and 7, 9, 10, any member accepts the others; the other listed
/// types need an exact match, and unlisted types pass. For example, expected 8 with actual 6
/// passes, but expected 2 with actual 3 throws 271.
/// </summary>
private void CheckStoreType(int expected, int actual) {
 if (expected == 0 || expected == 1) {
return;
 }
 HandshakeException error = new HandshakeException(271, "Cannot open certificate store: invalid CertStoreType(expected: " + ChainValidator.GetFormatName(expected) + ", actual: " + ChainValidator.GetFormatName(actual) + ")");
 switch (expected) {
case 2:
case 3:
case 11:
case 12:
case 14:
case 15:
case 16:
case 17:
case 18:
case 19:
 if (actual != expected) throw error;
 return;
case 6:
case 8:
case 13:
 if (actual != 8 && actual != 6 && actual != 13) throw error;
 return;
case 7:
case 9:
case 10:
 if (actual != 9 && actual != 7 && actual != 10) throw error;
 return;
default:
 return;
 }
 }

/// <summary>
/// Only store types 0 and 1 accept imports; other types throw 282. The native path picks its import
/// call by the kind of entry the source holds. The fallback passes encoded data for store entries
/// and raw data for collections and wrapped certificates. In both paths the store is closed in a
/// finally block.
/// </summary>
private void ImportIntoStore(CertificateSource source, string password, string subject) {
 if (storeType != 1 && storeType != 0) {
string message = "Cannot import certificates into a " + ChainValidator.GetFormatName(storeType) + " store.";
throw new HandshakeException(282, message);
 }
 LogInfo("Importing the certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
 LogInfo("Import Certificate Action: " + importCertAction.ToString() + " (" + GetImportActionName(importCertAction) + ")");
 if (UsesWindowsStore()) {
_zWg windowsStore = new _zWg();
windowsStore.SendBlock(storeType, store, storePassword);
try {
 if (source.HasStoreEntry())
windowsStore._t0g(source.GetRawPublicKey(), subject, password, importCertAction);
 else if (source.HasCollectionEntry())
windowsStore._F6D(source.GetEncodedData(), subject, importCertAction);
 else if (source.HasWrappedCertificate())
windowsStore._OMA(source.GetRawData(), importCertAction);
 else
throw new HandshakeException(271, "Cannot import certificate of type (" + ChainValidator.GetFormatName(source.GetLoadStatus()) + ") to the Windows certificate store.");
}
finally {
 windowsStore.CloseAll();
}
return;
 }
 _SDe systemStore = new _SDe();
 systemStore.SendBlock(storeType, store, storePassword);
 try {
if (source.HasStoreEntry())
 systemStore._d5D(source.GetEncodedData(), password, subject);
else if (source.HasCollectionEntry() || source.HasWrappedCertificate())
 systemStore._d5D(source.GetRawData(), password, subject);
else
 throw new HandshakeException(271, "Cannot import certificate of type (" + ChainValidator.GetFormatName(source.GetLoadStatus()) + ") to the Windows certificate store.");
 }
 finally {
systemStore.CloseAll();
 }
 }

/// <summary>
/// Exports the current certificate into exportedCert and optionally to fileName. A store entry
/// exported with its key as PFX or PKCS12 is read straight from its store by ExportPfx. Every other
/// case is encoded by _Nnd with attribute hints.
/// </summary>
internal async Task ExportCertificateAsync(string fileName, string password) {
 if (certificate == null) {
string message = "A certificate must be specified prior to this operation.";
throw new HandshakeException(272, message);
 }
 string format = exportFormat;
 bool includeKey = exportPrivateKey;
 CertificateSource source = certificate._nZf();
 LogInfo("Exporting certificate: \n\tExport Format: " + format + "\n\tExport Private Key: " +
includeKey.ToString() + "\n\tPFXFile: " + fileName +
"\n\tPassword: " + (string.IsNullOrEmpty(password) ? "" : "********") +
"\n\tCurrent Certificate Type: " + ChainValidator.GetFormatName(source.GetLoadStatus()));
 if ((source.HasStoreEntry() & includeKey) && (ByteArrayUtil._CkG("PFX", format) || ByteArrayUtil._CkG("PKCS12", format))) {
exportedCert = ExportPfx(password);
 }
 else {
Hashtable attributes = new Hashtable();
if (ByteArrayUtil._CkG("JWK", format)) {
 // Builds x5c as a bracketed list of quoted _rtB encodings, one per chain certificate; two
 // certificates give ["A", "B"]. It is written into the certificate's attributes, so it remains
 // there for later exports.
 if (jwkExportX5c) {
Certificate[] chain = certificate._uhe();
if (chain != null && chain.Length != 0) {
 string x5c = "[";
 for (int i = 0; i < chain.Length; i++) {
if (i > 0) x5c += ", ";
string encoded = ByteArrayUtil._Gyc(ByteArrayUtil._rtB(chain[i]._6Pc(), false));
x5c += "\"" + encoded + "\"";
 }
 x5c += "]";
 DictionaryHelper._BB(certificate._E4D(), "JWK_6_x5c", x5c);
}
 }
 string details = "";
 IEnumerator attributeNames = DictionaryHelper._Ix(certificate._E4D());
 while (attributeNames.MoveNext()) {
// Attribute keys carry a six-character prefix, so JWK_2_alg is logged as alg and JWK_1_key_ops as
// key_ops.
string name = ((string)attributeNames.Current).Substring(6);
details += "\n\t" + name + ": " + DictionaryHelper._wDe(certificate._E4D(), attributeNames.Current)?.ToString();
 }
 if (details.Length > 0)
LogInfo(details);
 DictionaryHelper._BB(attributes, "CertAttrs", certificate._E4D());
}
if (comment.Length > 0) {
 LogInfo("\n\tComment: " + comment);
 DictionaryHelper._BB(attributes, "Comment", comment);
}
// PFX and PKCS12 exports pass the certificate subject under FakeCertSubject.
if (ByteArrayUtil._CkG("PFX", format) || ByteArrayUtil._CkG("PKCS12", format)) {
 DictionaryHelper._BB(attributes, "FakeCertSubject", certificate._off());
}
exportedCert = ChainValidator._Nnd(source, format, includeKey, password, attributes);
 }
 LogInfo("Successfully exported certificate.");
 LogCertificateContent(exportedCert, "Exported certificate content");
 // P7B output is wrapped with the PKCS7 label by _pme, and PFX or PKCS12 output goes through _Qyb.
 // Other formats are left unchanged.
 if (encodeExportedCert) {
if (ByteArrayUtil._CkG(format, "P7B") || ByteArrayUtil._CkG(format, "PKCS12") || ByteArrayUtil._CkG(format, "PFX")) {
 LogInfo("Encoding the exported certificate data in Base64 format.");
}
if (ByteArrayUtil._CkG(format, "P7B")) {
 exportedCert = ByteArrayUtil._pme(exportedCert, "PKCS7");
}
else if (ByteArrayUtil._CkG(format, "PFX") || ByteArrayUtil._CkG(format, "PKCS12")) {
 exportedCert = ByteArrayUtil._Qyb(exportedCert);
}
 }
 // Any failure to open or write the file becomes error 288. FileMode.Create replaces an existing
 // file.
 try {
if (!ByteArrayUtil._w4h(fileName)) {
 LogInfo("Writing exported certificate data to file: " + fileName + ".");
 using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
await file.WriteAsync(exportedCert, 0, exportedCert.Length);
 }
}
 }
 catch (Exception ex) {
string message = "Cannot export certificate: " + HandshakeException._pTg(ex);
throw new HandshakeException(288, message);
 }
 }

/// <summary>
/// Generates a key into keys. Where _kSf holds, a name that _OGB._g5A already knows is refused with
/// 221 unless replaceKey is set. That check runs before keys is cleared.
/// </summary>
internal async Task GenerateKeyAsync(string keyName) {
 if (ByteArrays._kSf() && _OGB._g5A(keyName) && !replaceKey)
throw new HandshakeException(221, "Could not generate key: A key with that name already exists.");
 keys.Clear();
 try {
string algorithm = ByteArrayUtil._w4h(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
// A provider name containing DSS forces DSA; an empty algorithm means RSA.
KeyMaterial key = ChainValidator._NwG(cryptoProvider.Contains("DSS") ? "DSA" : algorithm, keyLength);
if (ByteArrays._kSf() && !key._IAF()) {
 string pem = ChainValidator._6Ae(key, "");
 // The flags combine 128 for replaceKey and 32 for store type 1; with both set the value is 160.
 uint flags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));
 _OGB._UlG(keyName, ChainValidator._PZc(pem, "PRIVATE KEY"), flags, keyType);
}
key._IzA(keyName);
keys.AddKey(key);
 }
 catch (Exception ex) {
throw new HandshakeException(202, "Key creation failed: " + HandshakeException._pTg(ex));
 }
 }

/// <summary>
/// Builds a PEM certificate request for subject. Requested extensions come from the current
/// extensions, then the SAN, usage and EKU request settings, in that order. They are wrapped in one
/// extensionRequest attribute (1.2.840.113549.1.9.14) only if at least one was added.
/// </summary>
internal async Task<string> GenerateCsrAsync(string subject, string keyName) {
 try {
ObjectList attributes = new ObjectList();
Asn1Node requested = null;
// Creates the shared container on first use, so no attribute is produced when nothing was
// requested.
void AddRequested(string oid, byte[] value) {
 Asn1Node node = new Asn1Node();
 node._OFc();
 node._DvC(oid);
 node._GlA(value);
 if (requested == null) {
requested = new Asn1Node();
requested._OFc();
 }
 requested._GUF(node);
}
for (int i = 0; i < extensions._1ld(); i++) {
 X509Extension extension = (X509Extension)extensions[i];
 AddRequested(extension._W2(), extension._w());
}
if (!ByteArrayUtil._w4h(requestSubjectAltNames)) {
 _RRB altNames = ChainValidator._UPH(requestSubjectAltNames);
 AddRequested("2.5.29.17", altNames._zlG());
}
if (requestUsageFlags > 0) {
 _fdD usage = new _fdD();
 usage._C3A = ByteArrayUtil._MVe(requestUsageFlags, 2);
 AddRequested("2.5.29.15", usage._zlG());
}
if (!ByteArrayUtil._w4h(requestExtendedKeyUsage)) {
 AddRequested("2.5.29.37", ChainValidator._mQe(requestExtendedKeyUsage));
}
if (requested != null) {
 _nrB extensionRequest = new _nrB();
 _1QD values = new _1QD();
 values._sOd(requested._WE());
 extensionRequest._TvE._Pve = "1.2.840.113549.1.9.14";
 extensionRequest._MIg._W6A(values);
 attributes.Add(extensionRequest);
}
// Chooses the key in this order: the CSRKey setting, then a named key known to _OGB, else a
// freshly generated key that is not kept in keys.
KeyMaterial key = keys.FindKey("CSRKey");
if (key != null) {
 LogInfo("Using private key specified by the CSRKey setting.");
}
if (key == null) {
 if (ByteArrays._kSf() && _OGB._g5A(keyName)) {
key = new KeyMaterial();
byte[] keyData = _OGB._cFe(keyName);
ChainValidator._nKe(key, keyData, false, false, "");
 }
 else {
string algorithm = ByteArrayUtil._w4h(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
key = ChainValidator._NwG(cryptoProvider.Contains("DSS") ? "DSA" : algorithm, keyLength);
 }
}
return ByteArrayUtil._Gyc(ByteArrayUtil._pme(ChainValidator._p6e(key, subject, signatureAlgorithm, attributes)._zlG(), "CERTIFICATE REQUEST"));
 }
 catch (Exception ex) {
// Every failure is rethrown as 285 carrying the original exception.
throw new HandshakeException(ex, 285, ex.Message);
 }
 }

/// <summary>
/// Signs csr with the current certificate. The store-backed signer is tried first. An empty result,
/// or a logged exception, falls back to ChainValidator._L7b, and a failure there is reported as
/// 202.
/// </summary>
internal async Task<string> SignCsrAsync(byte[] csr, int serialNumber) {
 string signed = "";
 ICertificateStore signer = certificate._Faf();
 try {
signed = signer.EncodeBlock(csr, serialNumber, validityOffset, validityTime, signatureAlgorithm);
if (!ByteArrayUtil._w4h(signed)) {
 return signed;
}
 }
 catch (Exception ex) {
LogInfo("CSR signing via Windows API failed: " + HandshakeException._pTg(ex));
 }
 try {
signed = ChainValidator._L7b(csr, serialNumber, validityOffset, validityTime, certificate, signatureAlgorithm);
 }
 catch (Exception ex) {
throw new HandshakeException(202, "CSR signing failed: " + HandshakeException._pTg(ex));
 }
 return signed;
 }

/// <summary>
/// result serves as an out slot for _baB's second value. The field is assigned directly rather than
/// through SetCertificate, so extensions is not reloaded.
/// </summary>
internal async Task<string> LoadCertificateAsync(string value) {
 string[] result = new string[1];
 certificate = ChainValidator._baB(value, result);
 return result[0];
 }

internal async Task ImportSignedCsrAsync(byte[] data, string keyName) {
 // Runs only where _kSf holds. Data that starts with the PKCS7 PEM header is first unpacked
 // through a type-12 store. The result is written into the store chosen by OpenStore, which is
 // closed afterwards.
 if (!ByteArrays._kSf()) {
throw new HandshakeException(702, "Functionality not available on " + EmptyArrays._SoB() + ".");
 }
 ICertificateStore target = OpenStore();
 if (ByteBuffer._TWf(data, ByteArrayUtil._1Of("-----BEGIN PKCS7-----"))) {
LogInfo("Decoding signed CSR from PKCS#7 format.");
_asA pkcs7 = new _asA();
pkcs7.SendBlock(12, data, "");
data = pkcs7._5DD();
 }
 try {
LogInfo("Importing signed CSR into current certificate store.");
target.WriteSecret(data, keyName, cryptoProvider, keyType);
 }
 finally {
target.CloseAll();
 }
 LogInfo("Successfully imported signed CSR into current certificate store.");
 }

/// <summary>
/// Enumerates the key containers of the configured provider. The first call passes enum flag 1 and
/// later calls pass 0. length is reset before each call because it is passed by ref. Each container
/// is opened and reported through _GfC for types 1 and 2; if that fails, OnKeyListed reports it
/// with zero type and length.
/// </summary>
internal async Task<string> ListStoresAsync() {
 if (UsesWindowsStore()) {
uint contextFlags = 4026531840u;
uint enumFlags = 1u;
byte[] buffer = new byte[1000];
int length = buffer.Length - 1;
output = new StringWriter();
_CHF provider = new _CHF();
provider._VrF(cryptoProvider, null, contextFlags);
string container = "";
while (_OGB._Bkc.Invoke(provider._6K(), 2u, buffer, ref length, enumFlags)) {
 _qDC();
 enumFlags = 0u;
 container = ReadCString(buffer);
 length = buffer.Length - 1;
 _CHF keyProvider = new _CHF();
 try {
keyProvider._VrF(cryptoProvider, container, 0u);
_GfC(keyProvider, 1, container);
_GfC(keyProvider, 2, container);
 }
 catch {
OnKeyListed(container, 0, "", 0);
 }
}
_iAH();
return output.ToString();
 }
 throw new HandshakeException(702, "Functionality not available on " + EmptyArrays._SoB() + ".");
 }

/// <summary>
/// Decodes data up to the position that _Cwe finds for a single zero byte.
/// </summary>
private string ReadCString(byte[] data) {
 int end = ByteBuffer._Cwe(data, new byte[1]);
 return ByteArrayUtil._gkd(data, 0, end);
 }

internal async Task ResetSettingsAsync() {
 ResetDefaults();
 }

/// <summary>
/// Resets only the exponent, key type, certificate, store, password, subject and container name.
/// keyLength, the formats and the extensions keep their values. The container name is the current
/// tick count, so each reset yields a new name.
/// </summary>
private void ResetDefaults() {
 publicExponent = 65537;
 keyType = 1;
 SetCertificate(null);
 storeType = 0;
 store = ByteArrayUtil._VQG("MY");
 storePassword = "";
 subjectName = "";
 SetContainerName(DateTime.Now.Ticks.ToString());
 if (pkcs11 != null)
pkcs11._Mhd();
 }

/// <summary>
/// Lists the current user's stores, using native enumeration when UsesWindowsStore holds and the
/// registry subkeys under Registry.CurrentUser otherwise. A failed native enumeration becomes 279.
/// </summary>
internal async Task<string> ListRegistryStoresAsync() {
 if (!ByteArrays._kSf()) {
throw new HandshakeException(702, "Functionality not available on " + EmptyArrays._SoB() + ".");
 }
 output = new StringWriter();
 if (UsesWindowsStore()) {
if (!_OGB._ASd(65536, IntPtr.Zero, IntPtr.Zero, systemStoreFound)) {
 _qDC();
 string message = string.Format("Error enumerating certificate stores: {0}", _OGB._4uE());
 throw new HandshakeException(279, message);
}
 }
 else {
ListRegistryStores(Registry.CurrentUser);
 }
 return output.ToString();
 }

/// <summary>
/// Same as the user listing, but with the machine flag and Registry.LocalMachine.
/// </summary>
internal async Task<string> ListMachineStoresAsync() {
 if (!ByteArrays._kSf()) {
throw new HandshakeException(702, "Functionality not available on " + EmptyArrays._SoB() + ".");
 }
 output = new StringWriter();
 if (UsesWindowsStore()) {
if (!_OGB._ASd(131072, IntPtr.Zero, IntPtr.Zero, systemStoreFound)) {
 _qDC();
 string message = string.Format("Error enumerating certificate stores: {0}", _OGB._4uE());
 throw new HandshakeException(279, message);
}
 }
 else {
ListRegistryStores(Registry.LocalMachine);
 }
 return output.ToString();
 }

/// <summary>
/// A missing key lists nothing; each subkey name passes through _mtG before being reported.
/// </summary>
private void ListRegistryStores(RegistryKey root) {
 RegistryKey storesKey = root.OpenSubKey(SystemCertificatesKey);
 if (storesKey == null)
return;
 foreach (string name in storesKey.GetSubKeyNames()) {
string storeName = ByteArrayUtil._mtG(name);
OnStoreListed(storeName);
 }
 }

/// <summary>
/// Splits on commas with _MAh and joins the parts back with commas through _e2B.
/// </summary>
private string NormalizeList(string value) {
 return ByteArrayUtil._e2B(ByteArrayUtil._MAh(value, ",", true, false), ",");
 }

/// <summary>
/// PKCS11 store types 20 and 23 are read directly, and each certificate is reported through
/// OnCertListed. Every other type opens a store and hands the listing to ApplyOptions(this).
/// </summary>
internal async Task<string> ListStoreContentsAsync() {
 output = new StringWriter();
 if (storeType == 20 || storeType == 23) {
if (ByteArrays._kSf()) {
 _EYh reader = new _EYh(null, new object());
 try {
reader._yi(ByteArrayUtil._mW(store), storePassword);
ObjectList certs = reader._OGb();
for (int i = 0; i < certs._1ld(); i++) {
 Certificate cert = (Certificate)certs._dXf(i);
 OnCertListed(cert._NI(), cert._off(), cert._Roc(), cert._oGE(), cert._bxG());
}
 }
 finally {
reader._Mhd();
 }
 return output.ToString();
}
throw new HandshakeException(702, "PKCS11 is not supported in no-Windows platform.");
 }
 ICertificateStore opened = OpenStore();
 try {
opened.ApplyOptions(this);
 }
 finally {
opened.CloseAll();
 }
 return output.ToString();
 }

/// <summary>
/// The order of checks matters. Types 11 and 12 use _asA even when the native store is in use, and
/// otherwise the native store takes every type. Without it, 0 and 1 map to _SDe, 6 and above to
/// _0ID, and 2 and 3 to _dSF; 4, 5 and negative values throw 271. For example, type 7 without the
/// native store opens _0ID.
/// </summary>
private ICertificateStore OpenStore() {
 LogInfo("Opening certificate store: \nStore Type: " + ChainValidator.GetFormatName(storeType) + "\nPassword: " + (string.IsNullOrEmpty(storePassword) ? "" : "********"));
 LogCertificateContent(store, "Store content");
 ICertificateStore opened = null;
 if (storeType == 11 || storeType == 12) {
opened = new _asA();
 }
 else if (UsesWindowsStore()) {
opened = new _zWg();
 }
 else if (storeType == 0 || storeType == 1) {
opened = new _SDe();
 }
 else if (storeType >= 6) {
opened = new _0ID();
 }
 else if (storeType == 3 || storeType == 2) {
opened = new _dSF();
 }
 else {
throw new HandshakeException(271, "Store type not supported.");
 }
 opened.SendBlock(storeType, store, storePassword);
 LogInfo("Successfully opened certificate store.");
 return opened;
 }

internal int EvaluateClientTrust(byte[][] chain) {
 return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(chain);
 }

internal bool IsCoreFrameworkAvailable() {
 return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
 }

/// <summary>
/// Reports every chain certificate with one shared trust status. Native stores compute it through
/// _5ge. Otherwise status starts at 32 and becomes 0 when a trust anchor is found: by client trust
/// evaluation where available, by the CA bundle files on Unix, or else by searching the system
/// stores for the chain's last certificate.
/// </summary>
internal async Task<string> ListCertificatesAsync() {
 if (certificate == null) {
string message = "A certificate must be specified prior to this operation.";
throw new HandshakeException(272, message);
 }
 output = new StringWriter();
 int status = 0;
 int info = 0;
 Certificate[] chain = certificate._uhe();
 if (UsesWindowsStore()) {
_5ge(ref status, ref info);
 }
 else {
status = 32;
if (ByteArrays._YDd && (IsCoreFrameworkAvailable() || Environment.OSVersion.Platform == PlatformID.Unix)) {
 if (IsCoreFrameworkAvailable()) {
byte[][] encoded = new byte[chain.Length][];
for (int i = 0; i < chain.Length; i++)
 encoded[i] = chain[i]._6Pc();
int result = EvaluateClientTrust(encoded);
// Results 1 and 4 count as trusted; any other result is reported as the status.
switch (result) {
case 1:
case 4:
 status = 0;
 break;
default:
 status = result;
 break;
}
 }
 else if (Environment.OSVersion.Platform == PlatformID.Unix && caCertFilePaths != null) {
// Each bundle is parsed once and cached. A cached parser is reused only while its Hash equals the
// file's current _neG value, so a changed file is parsed again.
foreach (string path in caCertFilePaths.Split(';')) {
 FileEntry file = new FileEntry(path);
 if (!file._k9b())
continue;
 _0ID parser = null;
 lock (parserCache) {
if (parserCache.ContainsKey(path)) {
 ParserCacheEntry cached = (ParserCacheEntry)parserCache[path];
 if (cached.Hash == file._neG())
parser = cached.Parser;
}
if (parser == null) {
 parser = new _0ID();
 parser.SendBlock(6, ByteArrayUtil._CVF(path), null);
 ParserCacheEntry entry = new ParserCacheEntry();
 entry.Parser = parser;
 entry.Hash = file._neG();
 if (parserCache.ContainsKey(path))
parserCache[path] = entry;
 else
parserCache.Add(path, entry);
}
 }
 // Walks from the end of the chain toward the leaf. A subject match requires byte-equal encodings
 // through _NxD; an issuer match requires _IUh to accept the found certificate's data. Lookup
 // exceptions are ignored.
 for (int i = chain.Length - 1; i >= 0; i--) {
Certificate cert = chain[i];
global::KeyMaterial bySubject = null;
try { bySubject = parser.ImportCertificate(cert._off(), ByteArrays._Gyf); } catch { }
if (bySubject != null && !string.IsNullOrEmpty(bySubject._6kf()) && ByteBuffer._NxD(cert._6Pc(), bySubject._dgE())) {
 status = 0;
 break;
}
global::KeyMaterial byIssuer = null;
try { byIssuer = parser.ImportCertificate(cert._Roc(), ByteArrays._Gyf); } catch { }
if (byIssuer != null && !string.IsNullOrEmpty(byIssuer._6kf()) && ChainValidator._IUh(cert._6Pc(), byIssuer._dgE())) {
 status = 0;
 break;
}
 }
 if (status == 0)
break;
}
 }
}
else {
 Certificate root = chain[chain.Length - 1];
 _SDe systemStore = new _SDe();
 string[] storeNames = null;
 // When _zdA holds only Root is searched; otherwise CA is searched as well.
 if (ByteArrays._zdA()) storeNames = new string[] { "Root" }; else storeNames = new string[] { "Root", "CA" };
 // Bit 1 is set when any chain certificate has a non-zero _UKd, and it stays set whatever the root
 // search finds.
 for (int i = 0; i < chain.Length; i++) {
if (chain[i]._UKd() != 0)
 status |= 1;
 }
 // Locations are tried as 0 then 1. The first store where the root matches ends the search and
 // clears bit 32.
 int[] locations = new int[] { 0, 1 };
 if (!searchMachineStore) locations = new int[] { 0 };
 foreach (int location in locations) {
bool found = false;
for (int i = 0; i < storeNames.Length; i++) {
 systemStore.SendBlock(location, ByteArrayUtil._CVF(storeNames[i]), string.Empty);
 try {
global::KeyMaterial bySubject = systemStore.ImportCertificate(root._off(), ByteArrays._Gyf);
if (bySubject != null && !string.IsNullOrEmpty(bySubject._6kf()) && ByteBuffer._NxD(root._6Pc(), bySubject._dgE())) {
 status &= ~32;
 found = true;
 break;
}
global::KeyMaterial byIssuer = systemStore.ImportCertificate(root._Roc(), ByteArrays._Gyf);
if (byIssuer != null && !string.IsNullOrEmpty(byIssuer._6kf()) && ChainValidator._IUh(root._6Pc(), byIssuer._dgE())) {
 status &= ~32;
 found = true;
 break;
}
 }
 catch { }
 finally {
systemStore.CloseAll();
 }
}
if (found)
 break;
 }
}
 }
 foreach (Certificate cert in chain) {
OnCertChain(cert._fne(), cert._off(), cert._Roc(), cert._oGE(), status, info);
 }
 return output.ToString();
 }

/// <summary>
/// Only the two system store classes can read a PFX back out; any other source throws 288.
/// </summary>
private byte[] ExportPfx(string password) {
 ICertificateStore source = certificate._Faf();
 if (source is _zWg)
return source.ReadSecret(password);
 if (source is _SDe)
return source.ReadSecret(password);
 throw new HandshakeException(288, "Cannot export certificate to PFX.");
 }

/// <summary>
/// Reports each enumerated store name, and returns true only while _44f is null.
/// </summary>
private bool OnSystemStoreFound(nint storeName, uint flags, nint storeInfo, nint reserved, nint argument) {
 OnStoreListed(Marshal.PtrToStringUni(storeName));
 return _44f == null;
 }

/// <summary>
/// Status and info are written in hex, so a status of 33 appears as 21.
/// </summary>
internal virtual void OnCertChain(byte[] certEncoded, string subject, string issuer, string serialNumber, int trustStatus, int trustInfo) {
 if (events != null)
events.FireCertChain(certEncoded, subject, issuer, serialNumber, trustStatus, trustInfo);
 output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serialNumber, trustStatus, trustInfo);
 }

internal virtual void OnCertListed(byte[] certEncoded, string subject, string issuer, string serialNumber, bool hasPrivateKey) {
 if (events != null)
events.FireCertList(certEncoded, subject, issuer, serialNumber, hasPrivateKey);
 output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, serialNumber, hasPrivateKey);
 }

internal virtual void OnKeyListed(string keyContainer, int keyType, string algorithmId, int keyLength) {
 if (events != null)
events.FireKeyList(keyContainer, keyType, algorithmId, keyLength);
 output.WriteLine("{0}\t{1}\t{2}\t{3}", keyContainer, keyType, algorithmId, keyLength);
 }

/// <summary>
/// Errors go only to events; nothing is written to output.
/// </summary>
public override void _jdf(int errorCode, string description) {
 if (events != null)
events.FireError(errorCode, description);
 }

internal virtual void OnStoreListed(string certStore) {
 if (events != null)
events.FireStoreList(certStore);
 output.WriteLine(certStore);
 }

internal virtual void OnLog(int logLevel, string message, string logType) {
 if (events != null)
events.FireLog(logLevel, message, logType);
 }

/// <summary>
/// Runs only at logLevel 3 or above. If data names an existing file, that file's content is logged
/// instead. Data flagged by _9qE is converted with _bxA(1, …) first.
/// </summary>
public void LogCertificateContent(byte[] data, string label) {
 if (logLevel < 3) return;
 if (File.Exists(ByteArrayUtil._mW(data))) data = ChainValidator._G3D(ByteArrayUtil._mW(data));
 if (ByteArrayUtil._9qE(data)) data = ByteArrayUtil._bxA(1, data);
 LogMessage(3, label + ": \n" + ByteArrayUtil._Gyc(data), "Certificate Store");
 }

public void LogInfo(string message) {
 LogMessage(1, message, InfoCategory);
 }

/// <summary>
/// A message ending with _XIe loses its last two characters before delivery.
/// </summary>
public void LogMessage(int level, string message, string category) {
 if (level > logLevel)
return;
 if (message.EndsWith(_XIe, StringComparison.Ordinal))
message = message.Substring(0, message.Length - 2);
 OnLog(level, message, category);
 }

/// <summary>
/// Maps the import action numbers 1 to 7 to names for the log; other values get a fixed text.
/// </summary>
private string GetImportActionName(int action) {
 switch (action) {
case 1:
 return "CERT_STORE_ADD_NEW";
case 2:
 return "CERT_STORE_ADD_USE_EXISTING ";
case 3:
 return "CERT_STORE_ADD_REPLACE_EXISTING";
case 4:
 return "CERT_STORE_ADD_ALWAYS";
case 5:
 return "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
case 6:
 return "CERT_STORE_ADD_NEWER";
case 7:
 return "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
default:
 return "Unknown import certificate action value.";
 }
 }

private void SetCustomExtension(string oid, byte[] value) {
 for (int i = 0; i < customExtensions._1ld(); i++) {
X509Extension extension = (X509Extension)customExtensions._r(i);
if (oid.Equals(extension._W2())) {
 if (value == null || value.Length == 0) {
customExtensions._Nif(i);
return;
 }
 ((X509Extension)customExtensions._dXf(i))._1Tc(value);
 return;
}
 }
 if (value == null || value.Length == 0) {
return;
 }
 customExtensions.Add(new X509Extension(oid, value, false));
 }

/// <summary>
/// Returns the value of the first extension with this OID, or null when none matches.
/// </summary>
private byte[] GetCustomExtension(string oid) {
 for (int i = 0; i < customExtensions._1ld(); i++) {
X509Extension extension = (X509Extension)customExtensions._dXf(i);
if (oid.Equals(extension._W2())) {
 return extension._w();
}
 }
 return null;
 }

/// <summary>
/// Pairs a parsed bundle with the _neG value its file had when it was parsed.
/// </summary>
private class ParserCacheEntry {
public _0ID Parser;
public long Hash;
}

}

}

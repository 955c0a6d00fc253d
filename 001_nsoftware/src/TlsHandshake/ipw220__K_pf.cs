/*
 * Keeps a list of loaded certificate entries and a selection among them, and exposes the selected
 * entry's certificate and key material. Each CertificateEntry may carry a bare key, a bare
 * certificate, a key pair or one of several container kinds, and the accessors probe these members
 * in a fixed order. SelectBySubject sets selectedIndex, or with a single entry it picks the
 * certificate inside that entry's container. GetCurrentEntry falls back to the first entry when no
 * valid selection exists. Loading passes this object and its parse logger to
 * ChainValidator.ParseKeyInput, then records the reported status and the encoded bytes.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TlsHandshake {
internal class CertificateSource {
private Buffers.ObjectList entries = new Buffers.ObjectList();
private string selectedSubject = "";
private byte[] encodedData = ByteArrays.Empty;
private string pemText = "";
private IParseLogger parseLogger = new IParseLogger();
/// <summary>
/// -1 means nothing is selected, so GetCurrentEntry uses the first entry.
/// </summary>
private int selectedIndex = -1;
/// <summary>
/// Stays -1 until LoadFromBytesWithPassword stores the status reported by the parser.
/// </summary>
private int loadStatus = -1;

public CertificateSource() {
}

/// <summary>
/// An out-of-range index also falls back: with three entries and selectedIndex 5 the first entry is
/// returned, and with no entries the result is null.
/// </summary>
private CertificateEntry GetCurrentEntry() {
if ((selectedIndex >= 0) && (selectedIndex < entries.Count))
return (CertificateEntry) entries[selectedIndex];
else if (entries.Count > 0)
return (CertificateEntry) entries[0];
return null;
}

private CertificateEntry GetEntry(int i) {
return (CertificateEntry) entries[i];
}

/// <summary>
/// Returns the certificate of the first populated member in the order store, key pair, collection,
/// encoded, file, and only then the bare certificate, which may itself be null.
/// </summary>
public CertificateParser CurrentCertificate() {
CertificateEntry wrap = GetCurrentEntry();
if (wrap == null)
return null;
if (wrap.StoreEntry != null)
return wrap.StoreEntry.Certificate;
if (wrap.KeyPair != null)
return wrap.KeyPair.Certificate;
if (wrap.CollectionEntry != null)
return wrap.CollectionEntry.Certificate;
if (wrap.EncodedEntry != null)
return wrap.EncodedEntry.Certificate;
if (wrap.FileEntry != null)
return wrap.FileEntry.Certificate;
return wrap.Certificate;
}

/// <summary>
/// Resetting selectedIndex first means an empty, "*" or null subject, or an empty list, leaves the
/// first entry as current.
/// </summary>
public void SelectBySubject(string subject) {
selectedIndex = -1;
selectedSubject = subject;
// A null subject matches any certificate
if (subject == null || subject.Length == 0 || subject.Equals("*") || entries.Count == 0)
return;
// With exactly one entry the selection happens inside its containers and selectedIndex stays -1;
// store and collection misses throw 271, while a file-entry miss leaves that entry unchanged.
if (entries.Count == 1) {
if (((CertificateEntry) entries[0]).StoreEntry != null) {
PfxContainer store = ((CertificateEntry) entries[0]).StoreEntry;
int storeIndex = ChainValidator.FindSubjectIndex(store.Certificates, subject);
if (storeIndex >= 0) {
store.Certificate = new CertificateParser((ChainLink) store.Certificates[storeIndex]);
// The store's key is reloaded only when the matched certificate has a non-empty key name.
if (!ByteArrayUtil.IsNullOrEmpty((string) store.KeyNames[storeIndex]))
ChainValidator.AssignKey(store.Key, store.LoadKey((string) store.KeyNames[storeIndex]));
}
else
throw new HandshakeException(271, "No certificate in the store matches the given subject.");
}
if (((CertificateEntry) entries[0]).CollectionEntry != null) {
Pkcs7Container collection = ((CertificateEntry) entries[0]).CollectionEntry;
int collectionIndex = ChainValidator.FindSubjectIndex(collection.Certificates, subject);
if (collectionIndex >= 0)
collection.Certificate = new CertificateParser((ChainLink) collection.Certificates[collectionIndex]);
else
throw new HandshakeException(271, "No certificate in the store matches the given subject.");
}
var fileEntry = ((CertificateEntry) entries[0]).FileEntry;
if (fileEntry != null) {
int fileIndex = ChainValidator.FindSubjectIndex(fileEntry.Certificates, subject);
if (fileIndex >= 0) {
fileEntry.Certificate = new CertificateParser((ChainLink) fileEntry.Certificates[fileIndex]);
ChainValidator.AssignKey(fileEntry.Key, (string) fileEntry.KeyNames[fileIndex]);
}
}
return;
}
// more than one sub-certificate exists.

// first, make list of all potential sub-"certificates"
Buffers.ObjectList subjects = new Buffers.ObjectList();
// Each entry adds one subject per populated member, in the order store, key pair, collection,
// certificate, key, encoded, file, and the match position in that list becomes selectedIndex.
for (int i = 0; i < entries.Count; i++) {
var entry = (CertificateEntry) entries[i];
if (entry.StoreEntry != null) {
subjects.Add(entry.StoreEntry.Certificate.Subject);
}
if (entry.KeyPair != null) {
subjects.Add(entry.KeyPair.Certificate.Subject);
}
if (entry.CollectionEntry != null) {
subjects.Add(entry.CollectionEntry.Certificate.Subject);
}
if (entry.Certificate != null) {
subjects.Add(entry.Certificate.Subject);
}
if (entry.Key != null) {
subjects.Add(null); // keeps the indices in step with the entries
}
if (entry.EncodedEntry != null) {
subjects.Add(entry.EncodedEntry.Certificate?.Subject);
}
if (entry.FileEntry != null) {
subjects.Add(entry.FileEntry.Certificate?.Subject);
}
}
// now find match
selectedIndex = ChainValidator.FindSubjectIndex(subjects, subject);
// selectedIndex is already negative when this throws, so the current entry falls back to the first
// one.
if (selectedIndex < 0)
throw new HandshakeException(271, "No certificate in the store matches the given subject.");
}

/// <summary>
/// Only store entries carry a raw public key; any other current entry yields an empty array.
/// </summary>
public byte[] GetRawPublicKey() {
if (GetCurrentEntry() != null && GetCurrentEntry().StoreEntry != null)
return GetCurrentEntry().StoreEntry.RawPublicKey;
return ByteArrays.Empty;
}

public byte[] GetRawData() {
if (CurrentCertificate() != null)
return CurrentCertificate().GetEncoded();
return ByteArrays.Empty;
}
public byte[] GetEncodedData() {return encodedData;}
public string GetPemText() {return pemText;}
public int GetLoadStatus() {return loadStatus;}
// check if there are no certificates
public bool IsEmpty() {return entries.Count == 0;}
public bool HasStoreEntry() {return GetCurrentEntry() != null && GetCurrentEntry().StoreEntry != null;}
public bool HasKeyPair() {return GetCurrentEntry() != null && GetCurrentEntry().KeyPair != null;}
public bool HasCollectionEntry() {return GetCurrentEntry() != null && GetCurrentEntry().CollectionEntry != null;}
public bool HasWrappedCertificate() {return GetCurrentEntry() != null && GetCurrentEntry().Certificate != null;}
public bool HasKey() {return GetCurrentEntry() != null && GetCurrentEntry().Key != null;}
public bool HasEncodedEntry() {return GetCurrentEntry() != null && GetCurrentEntry().EncodedEntry != null;}
public bool HasFileEntry() {return GetCurrentEntry() != null && GetCurrentEntry().FileEntry != null;}
/// <summary>
/// These type checks go through GetActiveKey, so they answer for whichever key that method picks.
/// </summary>
public bool HasRsaKey() {return GetActiveKey() != null && GetActiveKey().IsRsa();}
public bool HasDsaKey() {return GetActiveKey() != null && GetActiveKey().IsDsa();}
public bool HasEcdsaKey() {return GetActiveKey() != null && GetActiveKey().IsEcdsa();}
public bool HasEdDsaKey() {return GetActiveKey() != null && GetActiveKey().IsEdDsa();}
public bool HasPrivateKeyMaterial() {return GetActiveKey() != null && GetActiveKey().HasPrivateKey();}
/// <summary>
/// Each export first confirms the active key's type and throws code 288 otherwise; ExportEdDsaKey
/// returns the same parameters as ExportEdDsaParameters.
/// </summary>
public RSAParameters ExportRsaPublicParameters() {
if (!HasRsaKey())
throw new HandshakeException(288, "Cannot export RSA key.");
return GetActiveKey().GetRsaPublicParameters();
}
public RSAParameters ExportRsaPrivateParameters() {
if (!HasRsaKey())
throw new HandshakeException(288, "Cannot export RSA key.");
return GetActiveKey().GetRsaPrivateParameters();
}
public DSAParameters ExportDsaPublicParameters() {
if (!HasDsaKey())
throw new HandshakeException(288, "Cannot export DSA key.");
return GetActiveKey().GetDsaPublicParameters();
}
public DSAParameters ExportDsaPrivateParameters() {
if (!HasDsaKey())
throw new HandshakeException(288, "Cannot export DSA key.");
return GetActiveKey().GetDsaPrivateParameters();
}
public CertificateConfig ExportEcdsaPublicParameters() {
if (!HasEcdsaKey())
throw new HandshakeException(288, "Cannot export ECDSA key.");
return GetActiveKey().GetEcdsaPublicParameters();
}
public CertificateConfig ExportEcdsaPrivateParameters() {
if (!HasEcdsaKey())
throw new HandshakeException(288, "Cannot export ECDSA key.");
return GetActiveKey().GetEcdsaPrivateParameters();
}
public CertificateConfig ExportEdDsaParameters() {
if (!HasEdDsaKey())
throw new HandshakeException(288, "Cannot export EdDSA key.");
return GetActiveKey().GetEdDsaParameters();
}

public CertificateConfig ExportEdDsaKey() {
if (!HasEdDsaKey())
throw new HandshakeException(288, "Cannot export EdDSA key.");
return GetActiveKey().GetEdDsaParameters();
}
/// <summary>
/// A bare key wins over every container; collection and bare-certificate entries yield their
/// certificate's public key rather than a separate key object.
/// </summary>
public KeyMaterial GetActiveKey() {
if (HasKey())
return GetCurrentEntry().Key;
if (HasStoreEntry())
return GetCurrentEntry().StoreEntry.Key;
if (HasKeyPair())
return GetCurrentEntry().KeyPair.Key;
if (HasCollectionEntry())
return GetCurrentEntry().CollectionEntry.Certificate.PublicKey;
if (HasWrappedCertificate())
return GetCurrentEntry().Certificate.PublicKey;
if (HasEncodedEntry())
return GetCurrentEntry().EncodedEntry.Key;
if (HasFileEntry())
return GetCurrentEntry().FileEntry.Key;
return null;
}
/// <summary>
/// Resets entries, selection, buffers and the parse logger; loadStatus keeps its last value.
/// </summary>
public void Clear() {
entries.Clear();
selectedSubject = "";
encodedData = ByteArrays.Empty;
pemText = "";
parseLogger.Reset();
selectedIndex = -1;
}
public void LoadFromText(string text) {
LoadFromBytes(ByteArrayUtil.FromString(text));
}
public void LoadFromBytes(byte[] data) {
LoadFromBytesWithPassword(data, "");
}
/// <summary>
/// status and isPem are one-element arrays filled by ParseKeyInput; PEM input keeps its text and
/// stores the decoded bytes, and other input is stored as given.
/// </summary>
public void LoadFromBytesWithPassword(byte[] data, string password) {
int[] status = new int[1];
bool[] isPem = new bool[1];
ChainValidator.ParseKeyInput(this, data, password, parseLogger, isPem, status);
loadStatus = status[0];
if (isPem[0]) {
pemText = ByteArrayUtil.ToText(data);
encodedData = ChainValidator.DecodePem(pemText);
}
else
encodedData = data;
}
public void AddEntry(CertificateEntry entry) {
entries.Add(entry);
}
public void AddKey(KeyMaterial key) {
CertificateEntry wrap = new CertificateEntry();
wrap.Key = key;
entries.Add(wrap);
}
/// <summary>
/// Only the first entry whose key name equals name is removed; entries without a bare key are
/// skipped.
/// </summary>
public void RemoveKeyByName(string name) {
for (int i = 0; i < entries.Count; i++) {
CertificateEntry wrap = (CertificateEntry) entries[i];
if (wrap.Key != null && wrap.Key.GetName().Equals(name)) {
entries.RemoveAt(i);
return;
}
}
}
public KeyMaterial FindKey(string name) {
for (int i = 0; i < entries.Count; i++) {
CertificateEntry wrap = (CertificateEntry) entries[i];
if (wrap.Key != null && wrap.Key.GetName().Equals(name))
return wrap.Key;
}
return null;
}
/// <summary>
/// Each entry contributes from only its first populated member in this else-if order. Containers
/// expand to new CertificateParser objects for every certificate they hold, bare and paired
/// certificates are added as the same objects, and key-only entries add nothing.
/// </summary>
public Buffers.ObjectList GetAllCertificates() {
Buffers.ObjectList certificates = new Buffers.ObjectList();
for (int i = 0; i < entries.Count; i++) {
CertificateEntry entry = (CertificateEntry) entries[i];
if (entry.StoreEntry != null) {
for (int j = 0; j < entry.StoreEntry.Certificates.Count; j++)
certificates.Add(new CertificateParser((ChainLink) entry.StoreEntry.Certificates[j]));
}
else if (entry.CollectionEntry != null) {
for (int j = 0; j < entry.CollectionEntry.Certificates.Count; j++)
certificates.Add(new CertificateParser((ChainLink) entry.CollectionEntry.Certificates[j]));
}
else if (entry.Certificate != null)
certificates.Add(entry.Certificate);
else if (entry.KeyPair != null)
certificates.Add(entry.KeyPair.Certificate);
else if (entry.EncodedEntry != null && entry.EncodedEntry.Certificate != null)
certificates.Add(entry.EncodedEntry.Certificate);
else if (entry.FileEntry != null) {
for (int j = 0; j < entry.FileEntry.Certificates.Count; j++)
certificates.Add(new CertificateParser((ChainLink) entry.FileEntry.Certificates[j]));
}
}
return certificates;
}
public string GetStoreName() {return parseLogger.GetName();}
/// <summary>
/// Only the current entry's store is closed.
/// </summary>
public void CloseStore() {
if (HasStoreEntry())
GetCurrentEntry().StoreEntry.Close();
}
/// <summary>
/// For each entry holding a private key, its public key is compared with every bare certificate. A
/// match moves that certificate into a new CertificateKeyPair on the certificate's entry and clears
/// its Certificate, so a later key cannot claim it. For example entries [key K, certificate C
/// matching K] end as [key K, key pair (K, C)], and the method returns true.
/// </summary>
public bool LinkKeysToCertificates() {
bool linked = false;
for (int i = 0; i < entries.Count; i++) {
if (GetEntry(i).Key != null && GetEntry(i).Key.HasPrivateKey()) {
KeyMaterial publicKey = GetEntry(i).Key.GetPublicKey();
for (int j = 0; j < entries.Count; j++) {
if (GetEntry(j).Certificate != null && GetEntry(j).Certificate.PublicKey.Matches(publicKey)) {
CertificateKeyPair pair = new CertificateKeyPair();
pair.Key = GetEntry(i).Key;
pair.Certificate = GetEntry(j).Certificate;
GetEntry(j).KeyPair = pair;
GetEntry(j).Certificate = null;
linked = true;
}
}
}
}
return linked;
}
}

/// <summary>
/// Filled by the loader; CurrentCertificate and GetActiveKey read its members in different orders,
/// so an entry holding several members can report its certificate and its key from different ones.
/// </summary>
internal class CertificateEntry {
public KeyMaterial Key;
public CertificateParser Certificate;
public PfxContainer StoreEntry;
public CertificateKeyPair KeyPair;
public Pkcs7Container CollectionEntry;
public SecurityKeyData EncodedEntry;
public BcfksContainer FileEntry;
public byte[] Data = ByteArrays.Empty;
public CertificateEntry() {
}
}

internal class CertificateKeyPair {
public CertificateParser Certificate;
public KeyMaterial Key;
public CertificateKeyPair() {
}
}
}

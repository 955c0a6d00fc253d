/*
 * Bridges the library's certificate and key objects to .NET and the operating system. It pulls
 * RSA, DSA, EC and Edwards key values out of a Certificate2 into parameter objects, renders RSA
 * and DSA values as XML, and builds private-key-info documents. Separately, it gathers trust
 * anchors from Windows certificate stores or from PEM bundle files on Unix, or asks a native
 * evaluator, and VerifyCertificateChain chooses among these by platform checks and reports through
 * a shared status array. Store and bundle results are memoised in _cache, keyed by fixed names or
 * resolved file paths. The rest covers password-based PEM encryption and decryption, SSH key text,
 * ASN.1 time strings and whole-file reads, with failures raised as MailException codes.
 */
namespace TlsHandshake {
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using Common;
internal partial class CertificateHelper {
/// <summary>
/// These are plain integers that other members also use as lengths or tags: AesBlockSize serves as
/// a 16-byte key size, CurveBrainpoolP512T1 as a 24-byte key size, and CurveBrainpoolP384T1 and
/// CurveBrainpoolP512T1 are the tag values EncodeUtcTime stores. Changing a value therefore changes
/// every one of those uses.
/// </summary>
public const int ErrorCancelled = 99;
public const int CodeZero = 0;
public const int CodeOne = 1;
public const int CodeTwo = 2;
public const int CodeThree = 3;
public const int CodeFour = 4;
public const int CodeFive = 5;
public const int CodeSix = 6;
public const int CodeSeven = 7;
public const int CodeEight = 8;
public const int CodeNine = 9;
public const int CurveSecp256k1 = 10;
public const int CurveBrainpoolP160R1 = 11;
public const int CurveBrainpoolP192R1 = 12;
public const int CurveBrainpoolP224R1 = 13;
public const int BrainpoolP256CurveId = 14;
public const int CurveBrainpoolP320R1 = 15;
public const int AesBlockSize = 16;
public const int BrainpoolP512CurveId = 17;
public const int CurveBrainpoolP160T1 = 18;
public const int CurveBrainpoolP192T1 = 19;
public const int CurveBrainpoolP224T1 = 20;
public const int BcfksFormat = 21;
public const int BcfksFileFormat = 22;
public const int CurveBrainpoolP384T1 = 23;
public const int CurveBrainpoolP512T1 = 24;
public const int NotFound = -1;
public const int PlatformWin32S = 0;
public const int PlatformWin32Windows = 1;
public const int PlatformWin32NT = 2;
public const int PlatformWinCE = 3;
public const int PlatformUnix = 4;
public const int ByteMask = 255;
public const int VersionZero = 0;
public const int VersionOne = 1;
public const int FlagOne = (1 << 0);
public const int FlagTwo = (1 << 1);
public const int FlagFour = (1 << 2);
public const int FlagEight = (1 << 3);
public const string EcdsaP256KeyType = "ecdsa-sha2-nistp256";
public const string EcdsaP384KeyType = "ecdsa-sha2-nistp384";
public const string EcdsaP521KeyType = "ecdsa-sha2-nistp521";
public const string SshRsaName = "ssh-rsa";
public const string SshDssName = "ssh-dss";
public const string SshEd25519Name = "ssh-ed25519";
public const string SshEd448Name = "ssh-ed448";
public const string OpenSshKeyMagic = "openssh-key-v1";
/// <summary>
/// The list is semicolon-separated, which is the separator LoadCasFromFiles splits on.
/// </summary>
public const string CaBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
private const int StateStart = 0;
private const int StateFirst = 1;
private const int StateSecond = 2;
private const int StateThird = 3;
private const int StateFourth = 4;
private const int StateFifth = 5;
private const int FinalState = 100;
/// <summary>
/// Returns true only for the eleven listed values: 99, 21, 4, 18, 11, 6, 2, 14, 8, 13 and 16. Every
/// other code, including 0 and -1, gives false.
/// </summary>
public static bool IsTransientError(int code)
{
{
return (code == ErrorCancelled || 
code == BcfksFormat || 
code == CodeFour || 
code == CurveBrainpoolP160T1 || 
code == CurveBrainpoolP160R1 || 
code == CodeSix || 
code == CodeTwo || 
code == BrainpoolP256CurveId || 
code == CodeEight || 
code == CurveBrainpoolP224R1 || 
code == AesBlockSize);
}
}
/// <summary>
/// Parses the time text and converts the result to UTC. The short form is assumed only when tag
/// equals CurveBrainpoolP384T1, which is the value EncodeUtcTime stores for its two-digit-year
/// output, so the two methods round-trip.
/// </summary>
public static DateTimeValue CreateLog(int tag, string text)
{
{
return DateTimeValue.ParseAsn1Time(text, tag == CurveBrainpoolP384T1).ToUtc();
}
}
/// <summary>
/// Converts the text to bytes with CertificateEncoder._MFC and loads them into a fresh blob through
/// _ndg; any decoding failure surfaces from those calls.
/// </summary>
public static SshKeyBlob DecodeSshKey(string text)
{
{
SshKeyBlob blob = new SshKeyBlob();
blob._ndg(CertificateEncoder._MFC(text));
return (SshKeyBlob)blob;
}
}
public static string EncodeSshKey(SshKeyBlob blob)
{
{
return EncodeKeyBlob(blob, false);
}
}
/// <summary>
/// Serialises the blob with _PTH and passes option as the third argument of _uWi, whereas
/// EncodeKeyBlobRaw passes it as the second; both leave the other flag false.
/// </summary>
public static string EncodeKeyBlob(SshKeyBlob blob, bool option)
{
{
return CertificateEncoder._uWi(blob._PTH(), false, option);
}
}
/// <summary>
/// Makes the same _uWi call on raw bytes, with option in the second position, as EncodeKeyBlobRaw
/// does.
/// </summary>
public static string BytesToString(byte[] data, bool option)
{
{
return CertificateEncoder._uWi(data, option, false);
}
}
public static string EncodeKeyBlobRaw(SshKeyBlob blob, bool option)
{
{
return CertificateEncoder._uWi(blob._PTH(), option, false);
}
}
/// <summary>
/// Chooses a text decoding from the element's tag. Tag 30 is read as UTF-16BE, tag
/// CurveBrainpoolP192R1 (12) goes to a separate StringUtil helper, and every other tag goes through
/// _FXI.
/// </summary>
private static string DecodeAsn1String(AsnElement element)
{
{
if (element._Nwh == 30)
return StringUtil._wf(element._aeh, "UTF-16BE");
if (element._Nwh == CurveBrainpoolP192R1)
return StringUtil._JM(element._aeh);
return StringUtil._FXI(element._aeh);
}
}
/// <summary>
/// The time is formatted as given, with no zone conversion, so callers must pass UTC for the
/// trailing Z to hold. Years before 2050 get a two-digit year: 2049-12-31 23:59:59 gives
/// "491231235959Z" with tag CurveBrainpoolP384T1. From 2050 on, the output takes the form
/// "20500101000000Z" with CurveBrainpoolP512T1. tag needs at least one element.
/// </summary>
public static string EncodeUtcTime(System.DateTime time, int[] tag)
{
{
string shortForm = time.ToString("yyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "Z";
string longForm = time.ToString("yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "Z";
if (time.Year < 2050)
{
tag[0] = CurveBrainpoolP384T1;
return shortForm;
}
tag[0] = CurveBrainpoolP512T1;
return longForm;
}
}
public static object ExtractRsaKey(Certificate2 certificate)
{
{
return ExtractRsaKeyObject(certificate, false);
}
}
/// <summary>
/// publicOnly skips fetching the private key. The public key object is kept only when
/// GetPemPrivateKey returns a non-empty value, and the private key only when HasPrivateKey is true.
/// If neither survives, BuildRsaParameters returns null.
/// </summary>
public static object ExtractRsaKeyObject(Certificate2 certificate, bool publicOnly)
{
{
PrivateKey privateKey = (publicOnly ? null : (PrivateKey)(certificate.GetPrivateKey()));
IExtendedKeyProvider publicKey = (IExtendedKeyProvider)(certificate.GetKeyObject());
if (certificate.GetPemPrivateKey().Length <= 0)
publicKey = null;
if (certificate.HasPrivateKey() == false)
privateKey = null;
return BuildRsaParameters(privateKey, publicKey);
}
}
/// <summary>
/// When both keys are present, the private key's modulus replaces the public one. The exponent and
/// the CRT fields (P, Q, DP, DQ, InverseQ) are taken from the private side only for
/// RsaPrivateKeyStruct. A plain PrivateKey therefore leaves Exponent as the public key set it, or
/// null. The result is returned boxed, so callers cast it back.
/// </summary>
public static object BuildRsaParameters(PrivateKey privateKey, IExtendedKeyProvider publicKey)
{
{
if (privateKey == null && publicKey == null)
return null;
RSAParameters parameters = new RSAParameters();
if (publicKey != null)
{
parameters.Modulus = ToByteArray(publicKey.GetPublicKey());
parameters.Exponent = ToByteArray(publicKey.GetKey());
}
if (privateKey != null)
{
parameters.Modulus = ToByteArray(privateKey.GetPublicKey());
parameters.D = ToByteArray(privateKey._ycd());
if (privateKey is RsaPrivateKeyStruct)
{
RsaPrivateKeyStruct crtKey = (RsaPrivateKeyStruct)privateKey;
parameters.Exponent = ToByteArray(crtKey._PLI());
parameters.P = ToByteArray(crtKey._NLA());
parameters.Q = ToByteArray(crtKey._KOj());
parameters.DP = ToByteArray(crtKey._gsA());
parameters.DQ = ToByteArray(crtKey._kgd());
parameters.InverseQ = ToByteArray(crtKey._FLE());
}
}
return (object)parameters;
}
}
/// <summary>
/// Applies the same keep-or-drop rules as ExtractRsaKeyObject but has no publicOnly switch, so the
/// private key is always requested.
/// </summary>
public static object ExtractDsaKey(Certificate2 certificate)
{
{
_MwI privateKey = (_MwI)(certificate.GetPrivateKey());
ISessionKeyProvider publicKey = (ISessionKeyProvider)(certificate.GetKeyObject());
if (certificate.GetPemPrivateKey().Length <= 0)
publicKey = null;
if (certificate.HasPrivateKey() == false)
privateKey = null;
return BuildDsaParameters(privateKey, publicKey);
}
}

/// <summary>
/// Y comes from the public key and X from the private key. The P, G, Q domain is read from the
/// private key's session when a private key exists, otherwise from the public key's, and stays null
/// if neither yields one.
/// </summary>
public static object BuildDsaParameters(_MwI privateKey, ISessionKeyProvider publicKey)
{
{
if (privateKey == null && publicKey == null)
return null;
DSAParameters parameters = new DSAParameters();
SessionState domain = null;
if (publicKey != null)
{
parameters.Y = ToByteArray(publicKey.GetSessionKey());
domain = publicKey.GetSession();
}
if (privateKey != null)
{
parameters.X = ToByteArray(privateKey._eHH());
domain = privateKey.GetSession();
}
if (domain != null)
{
parameters.P = ToByteArray(domain._ZlI());
parameters.G = ToByteArray(domain._21j());
parameters.Q = ToByteArray(domain._w7e());
}
return (object)parameters;
}
}
public static object ExtractEcKey(Certificate2 certificate)
{
{
return ExtractEcKeyObject(certificate, false);
}
}
public static object ExtractEcKeyObject(Certificate2 certificate, bool publicOnly)
{
{
_FO privateKey = (publicOnly ? null : (_FO)(certificate.GetPrivateKey()));
_Qpj publicKey = (_Qpj)(certificate.GetKeyObject());
if (certificate.GetPemPrivateKey().Length <= 0)
publicKey = null;
if (certificate.HasPrivateKey() == false)
privateKey = null;
return BuildEcParameters(privateKey, publicKey);
}
}
/// <summary>
/// The curve identifier is resolved once, from the private key when present, and reused to size the
/// public coordinates so both halves agree. Each byte value passes through AlgorithmParameters._GCD
/// with _wrc(curveId). If a curve was found but CurveNames._qXc maps it to -1, MailException 280 is
/// thrown. A null curve leaves _buI unset.
/// </summary>
public static object BuildEcParameters(_FO privateKey, _Qpj publicKey)
{
{
if (privateKey == null && publicKey == null)
return null;
AlgorithmParameters parameters = new AlgorithmParameters();
EcCurve curve = null;
int curveId = -1;
if (privateKey != null)
{
curve = privateKey._sTc();
curveId = CurveNames._qXc(curve);
parameters._4ei = AlgorithmParameters._GCD(ToByteArray(privateKey._glc()), AlgorithmParameters._wrc(curveId));
}
if (publicKey != null)
{
curve = publicKey._sTc();
if (curveId == -1)
curveId = CurveNames._qXc(curve);
parameters._SOJ = AlgorithmParameters._GCD(ToByteArray(publicKey._gkE()._DqE()), AlgorithmParameters._wrc(curveId));
parameters._GqD = AlgorithmParameters._GCD(ToByteArray(publicKey._gkE()._56I()), AlgorithmParameters._wrc(curveId));
}
if (curve != null)
{
if (curveId == -1)
{
throw new MailException(280, "Error decoding key: Unsupported EC algorithm.");
}
parameters._buI = curveId;
}
return (object)parameters;
}
}
public static object ExtractEdKey(Certificate2 certificate)
{
{
EcPrivateKey privateKey = (EcPrivateKey)(certificate.GetPrivateKey());
EdPrivateKey publicKey = (EdPrivateKey)(certificate.GetKeyObject());
if (certificate.GetPemPrivateKey().Length <= 0)
publicKey = null;
if (certificate.HasPrivateKey() == false)
privateKey = null;
return BuildEdParameters(privateKey, publicKey);
}
}
/// <summary>
/// Edwards keys keep raw bytes: the private value goes into _nXI and the public value into _diF,
/// and BuildEcKeyInfo later reads both fields. If _R1F returns -1, MailException 280 is thrown.
/// </summary>
public static object BuildEdParameters(EcPrivateKey privateKey, EdPrivateKey publicKey)
{
{
if (privateKey == null && publicKey == null)
return null;
AlgorithmParameters parameters = new AlgorithmParameters();
EdwardsCurve curve = null;
int curveId = -1;
if (privateKey != null)
{
curve = privateKey._2wi();
curveId = curve._R1F();
parameters._nXI = privateKey._kki();
}
if (publicKey != null)
{
curve = publicKey._FOb();
if (curveId == -1)
curveId = curve._R1F();
parameters._diF = publicKey._ZEB();
}
if (curveId == -1)
{
throw new MailException(280, "Error decoding key: Unsupported EdDSA algorithm.");
}
parameters._buI = curveId;
return (object)parameters;
}
}
/// <summary>
/// Only the key algorithm codes CodeOne and CodeTwo are handled, producing RSA and DSA XML
/// respectively. A null certificate, any other algorithm, or a certificate yielding no key values
/// returns an empty string.
/// </summary>
public static string ExportPublicKeyXml(Certificate2 certificate, bool includePrivate)
{
{
if (certificate == null)
return "";
if (certificate.GetKeyAlgorithm() == CodeOne)
{
object rsaParameters = ExtractRsaKey(certificate);
if (rsaParameters == null)
return "";
return RsaToXml((RSAParameters)rsaParameters, includePrivate);
}
if (certificate.GetKeyAlgorithm() == CodeTwo)
{
object dsaParameters = ExtractDsaKey(certificate);
if (dsaParameters == null)
return "";
return DsaToXml((DSAParameters)dsaParameters, includePrivate);
}
return "";
}
}
/// <summary>
/// ByteUtils._oAf is applied to the parameters before anything is written. Elements appear in the
/// order Modulus and Exponent, followed by P, Q, DP, DQ, InverseQ and D only when includePrivate is
/// set. Absent or empty values are omitted rather than written as empty elements.
/// </summary>
public static string RsaToXml(RSAParameters parameters, bool includePrivate)
{
{
TextBuilder builder = new TextBuilder();
ByteUtils._oAf(ref parameters);
builder.AppendString("<RSAKeyValue>");
WriteXmlElement(builder, "Modulus", parameters.Modulus);
WriteXmlElement(builder, "Exponent", parameters.Exponent);
if (includePrivate)
{
WriteXmlElement(builder, "P", parameters.P);
WriteXmlElement(builder, "Q", parameters.Q);
WriteXmlElement(builder, "DP", parameters.DP);
WriteXmlElement(builder, "DQ", parameters.DQ);
WriteXmlElement(builder, "InverseQ", parameters.InverseQ);
WriteXmlElement(builder, "D", parameters.D);
}
builder.AppendString("</RSAKeyValue>");
return builder.ToText();
}
}
/// <summary>
/// ByteUtils._QG is called on the parameters first. P, Q, G, Y and J are always attempted, with
/// empty ones skipped, and X is added only when includePrivate is set.
/// </summary>
public static string DsaToXml(DSAParameters parameters, bool includePrivate)
{
{
ByteUtils._QG(ref parameters);
TextBuilder builder = new TextBuilder();
builder.AppendString("<DSAKeyValue>");
WriteXmlElement(builder, "P", parameters.P);
WriteXmlElement(builder, "Q", parameters.Q);
WriteXmlElement(builder, "G", parameters.G);
WriteXmlElement(builder, "Y", parameters.Y);
WriteXmlElement(builder, "J", parameters.J);
if (includePrivate)
{
WriteXmlElement(builder, "X", parameters.X);
}
builder.AppendString("</DSAKeyValue>");
return builder.ToText();
}
}
/// <summary>
/// An element is emitted only for a non-empty value, with its bytes turned into text by
/// StringUtil._TdC and then _PQG. The name is inserted as given, and all callers pass fixed element
/// names.
/// </summary>
private static void WriteXmlElement(TextBuilder builder, string name, byte[] value)
{
{
if ((value != null && value.Length != 0))
{
builder.AppendString("<" + name + ">");
builder.AppendString(StringUtil._PQG(StringUtil._TdC(value, false)));
builder.AppendString("</" + name + ">");
}
}
}
/// <summary>
/// Null passes through as null, so missing key parts become null fields that WriteXmlElement skips.
/// </summary>
private static byte[] ToByteArray(BigNumber number)
{
{
if (number == null)
return null;
return number._eYA();
}
}
/// <summary>
/// Opens the store read-only and copies each certificate, by its raw bytes, into a Certificate2.
/// Any exception ends the scan silently and returns whatever was collected so far, which may be
/// empty. The store is closed in every case.
/// </summary>
private static System.Collections.Generic.List<Certificate2> LoadCertificatesFromStore(string storeName, System.Security.Cryptography.X509Certificates.StoreLocation location)
{
{
X509Store store = null;
System.Collections.Generic.List<Certificate2> certificates = new System.Collections.Generic.List<Certificate2>();
try
{
store = new X509Store(storeName, location);
store.Open(OpenFlags.ReadOnly);
foreach (X509Certificate2 certificate in store.Certificates)
{
certificates.Add(new Certificate2(certificate.RawData));
}
}
catch (System.Exception )
{
}
finally
{
if (store != null)
store.Close();
}
return (System.Collections.Generic.List<Certificate2>)certificates;
}
}
/// <summary>
/// Results are cached under separate keys for current-user only and for current-user plus machine,
/// so the two variants never share a list. When LicenseChecker._uFH() is true, no store is read and
/// the empty list is cached as well, so later calls also return empty. The list passed to
/// _cache.Put is the one returned.
/// </summary>
public static System.Collections.Generic.List<Certificate2> GetWindowsIntermediateCas(bool includeMachine)
{
{
System.Collections.Generic.List<Certificate2> certificates = _cache.Get(includeMachine ? "WINDOWS_INTERMEDIATE_CAS_ALL" : "WINDOWS_INTERMEDIATE_CAS");
if (certificates != null)
return certificates;
certificates = new System.Collections.Generic.List<Certificate2>();
if (LicenseChecker._uFH() == false)
{
certificates.AddRange(LoadCertificatesFromStore("CA",  System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser));
if (includeMachine)
certificates.AddRange(LoadCertificatesFromStore("CA",  System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine));
}
_cache.Put(includeMachine ? "WINDOWS_INTERMEDIATE_CAS_ALL" : "WINDOWS_INTERMEDIATE_CAS", certificates);
return certificates;
}
}
/// <summary>
/// Follows the same caching and store rules as GetWindowsIntermediateCas, but reads the Root store
/// instead of CA.
/// </summary>
public static System.Collections.Generic.List<Certificate2> GetWindowsTrustedRootCas(bool includeMachine)
{
{
System.Collections.Generic.List<Certificate2> certificates = _cache.Get(includeMachine ? "WINDOWS_TRUSTED_ROOT_CAS_ALL" : "WINDOWS_TRUSTED_ROOT_CAS");
if (certificates != null)
return certificates;
certificates = new System.Collections.Generic.List<Certificate2>();
if (LicenseChecker._uFH() == false)
{
certificates.AddRange(LoadCertificatesFromStore("Root",  System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser));
if (includeMachine)
certificates.AddRange(LoadCertificatesFromStore("Root", System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine));
}
_cache.Put(includeMachine ? "WINDOWS_TRUSTED_ROOT_CAS_ALL" : "WINDOWS_TRUSTED_ROOT_CAS", certificates);
return certificates;
}
}
/// <summary>
/// The whole load runs under a lock on _cache. The path list is split on semicolons and handed to
/// _cache.RetainOnly before any file is read. Each existing file is read as encoded certificates
/// and cached under its resolved path. A file that throws contributes nothing and is not cached, so
/// it is tried again on the next call.
/// </summary>
public static System.Collections.Generic.List<Certificate2> LoadCasFromFiles(string paths)
{
{
lock (_cache)
{
System.Collections.Generic.List<Certificate2> result = new System.Collections.Generic.List<Certificate2>();
string[] files = StringUtil._F2g(paths, ";", true, false);
_cache.RetainOnly(files);
for (int index = 0; index < files.Length; index++)
{
string path = files[index];
System.IO.FileInfo info = new System.IO.FileInfo(path);
// A symbolic link is followed one level: its target is combined with the link's directory, and
// Path.Combine returns the target unchanged when it is absolute. The resolved path, not the listed
// one, becomes the cache key.
if (StringUtil._Hch(info.LinkTarget) == false)
path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path) ?? "", info.LinkTarget);
LocalFile file = new LocalFile(path);
// Paths for which _d2h is false are skipped without error.
if ((file._d2h() == true))
{
System.Collections.Generic.List<Certificate2> cached = _cache.Get(path);
if (cached != null)
{
result.AddRange(cached);
continue;
}
cached = new System.Collections.Generic.List<Certificate2>();
try
{
CertificateCollection collection = new CertificateCollection();
collection.LoadFromEncodedText(path);
ObjectList entries = collection.GetCertificates();
for (int entry = 0; entry < entries._JjJ(); entry++)
{
// Each entry is re-encoded with GetEncoded and parsed into a new Certificate2, so the cached
// objects do not refer to the collection.
ExtendedCertificateOrCertificate certificate = ((CertificateData)entries._g5C(entry))._s6I;
cached.Add(new Certificate2((byte[])certificate.GetEncoded()));
}
_cache.Put(path, cached);
result.AddRange(cached);
}
catch (System.Exception )
{
}
}
}
return (System.Collections.Generic.List<Certificate2>)result;
}
}
}

/// <summary>
/// Passes the encoded bytes of every chain certificate to the native trust evaluator and returns
/// its integer result unchanged.
/// </summary>
internal static int EvaluateClientTrust(byte[][] chain)
{
{
return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(chain);
}
}
internal static bool IsCfAvailable()
{
{
return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
}
}
/// <summary>
/// Trust is tracked in status[0], which starts at 32 and counts as trusted only on reaching
/// CodeZero. Exactly one branch runs, chosen by LicenseChecker._Q0H, then _uFH, then Unix with a
/// non-empty bundle list. If none applies, or the native evaluator is unavailable, status stays 32
/// and the result is false. Null status or reason arrays are replaced by local ones, so the caller
/// then sees no value. chain must hold at least one certificate.
/// </summary>
public static bool VerifyCertificateChain(Certificate2[] chain, bool useNativeChain, bool includeMachine, string caBundlePaths, int[] status, int[] reason)
{
{
if (status == null)
status = new int[1];
status[0] = 32;
if (LicenseChecker._Q0H())
{
if (useNativeChain)
{
if (reason == null)
reason = new int[1];
status[0] = CodeZero;
// The native check starts from the leaf, chain[0], and writes status and reason directly.
_xOI(chain[0].GetHandle(), ref status[0], ref reason[0]);
}
else
{
System.Collections.Generic.List<Certificate2> roots = GetWindowsTrustedRootCas(includeMachine);
// Store-based checks look only at the last certificate, so the chain must be ordered leaf first
// and anchor last.
CheckCertificateTrust(chain[chain.Length - 1].GetRawCertificate(), roots, status);
}
}
else if (LicenseChecker._uFH())
{
if (IsCfAvailable())
{
byte[][] encoded = new byte[chain.Length][];
for (int index = 0; index < chain.Length; index++)
encoded[index] = chain[index].GetRawCertificate();
int result = EvaluateClientTrust(encoded);
// Results 1 and 4 are treated as trusted; any other value is passed back in status[0].
status[0] = (result == 1 || result == 4) ? CodeZero : result;
}
}
else if (System.Environment.OSVersion.Platform == System.PlatformID.Unix && StringUtil._Hch(caBundlePaths) == false)
{
System.Collections.Generic.List<Certificate2> roots = LoadCasFromFiles(caBundlePaths);
CheckCertificateTrust(chain[chain.Length - 1].GetRawCertificate(), roots, status);
}
return status[0] == CodeZero;
}
}
/// <summary>
/// Clears bit 32 in status[0] when the certificate is trusted and leaves other bits as they are. An
/// exact byte match with any root wins first. Otherwise, each root whose GetKeyName equals the
/// certificate's issuer is tried with VerifyCertificateBytes; an exception counts as failure and
/// the next candidate is tried. With no match, status is left unchanged.
/// </summary>
public static void CheckCertificateTrust(byte[] certificate, System.Collections.Generic.List<Certificate2> roots, int[] status)
{
{
int index = 0;
for (index = 0; index < roots.Count; index++)
{
byte[] root = ((byte[])roots[index].GetRawCertificate());
if (ByteBuffer.ArrayEquals(certificate, root))
{
status[0] = status[0] & ~32;
return;
}
}
Certificate2 parsed = new Certificate2(certificate);
for (index = 0; index < roots.Count; index++)
{
if (parsed.GetIssuer().Equals(roots[index].GetKeyName()) == true)
{
bool verified = false;
try
{
verified = VerifyCertificateBytes((byte[])certificate, (byte[])roots[index].GetRawCertificate());
}
catch (System.Exception )
{
}
if (verified)
{
status[0] = status[0] & ~32;
return;
}
}
}
}
}
/// <summary>
/// An open failure becomes MailException 303 and a read failure 305. The buffer is sized from
/// LocalFile._wvc before reading. A file that is shorter by then leaves offset short and raises the
/// 305 unexpected-EOF error, while bytes beyond that size are not read.
/// </summary>
public static byte[] ReadAllFileBytes(string fileName)
{
{
FileReadAdapter stream = null;
try
{
stream = new FileReadAdapter(fileName);
}
catch (System.IO.IOException )
{
string message = "Could not open file (" + fileName + ").";
throw new MailException(303, message);
}
LocalFile file = new LocalFile(fileName);
byte[] data = new byte[(int)file._wvc];
int read = 0;
int offset = 0;
try
{
// Reads until the stream returns 0 or the buffer is full, with each call requesting only the
// remaining space.
while ((read = stream.ReadInto(data, offset, data.Length - offset)) > 0 && offset < data.Length)
{
offset += read;
}
}
catch (System.IO.IOException )
{
throw new MailException(305, "Could not read file contents (" + fileName + ").");
}
finally
{
try
{
stream.Close();
}
catch (System.IO.IOException )
{
}
}
if (offset < data.Length)
{
string message = "Could not read file contents: Reached unexpected EOF (" + fileName + ").";
throw new MailException(305, message);
}
return (byte[])data;
}
}

/// <summary>
/// Hashes data with CryptoProvider.ComputeHash under the named algorithm, then encodes the hash
/// through _Nmj with FlagEight and _FXI. Null or empty data, or a null hash, returns an empty
/// string. An exception leaves LicenseChecker.Empty as the hash, and that value is encoded instead.
/// </summary>
public static string DecryptWithAlgorithm(string algorithm, byte[] data)
{
{
if ((data == null || data.Length == 0))
return "";
byte[] hash = LicenseChecker.Empty;
try
{
hash = CryptoProvider.ComputeHash(algorithm, data);
if (hash == null)
return "";
}
catch (System.Exception )
{
}
return StringUtil._FXI(StringUtil._Nmj(FlagEight, hash, CodeZero, hash.Length));
}
}
/// <summary>
/// Parses the bytes as PEM and returns the first block. Input that does not parse as PEM is
/// returned unchanged.
/// </summary>
protected internal static byte[] StripPemEncoding(byte[] data)
{
{
ObjectList headers = new ObjectList();
ObjectList names = new ObjectList();
ObjectList blocks = new ObjectList();
if (ParsePemBlocks(StringUtil._PQG(data), headers, names, blocks))
{
return (byte[])blocks[CodeZero];
}
return (byte[])data;
}
}
/// <summary>
/// When StringUtil._eUG is false for the bytes, they are converted with _mrE(VersionOne, ...);
/// otherwise the same array is returned.
/// </summary>
public static byte[] NormalizeDerEncoding(byte[] data)
{
{
if (StringUtil._eUG(data) == false)
data = StringUtil._mrE(VersionOne, data);
return (byte[])data;
}
}
public static byte[] EncryptPrivateKey(byte[] data, string password, string algorithm, byte[] salt, bool zeroIv)
{
{
return EncryptWithCipher(data, password, algorithm, salt, zeroIv, null, 0, null);
}
}
/// <summary>
/// Decrypts data with a key derived from password; a null algorithm or "none" returns data
/// unchanged. Key sizes are 24 bytes for 3DES, 16 for AES-128-CBC, 32 for AES-256-CBC, and 16 for
/// DES-CBC and RC2-CBC, which are later split. Unknown names throw MailException 271. Among the
/// 3DES names, only DES-EDE3-CBC gets PKCS7 padding; "3des-cbc" and DES-EDE3-CFB use none.
/// </summary>
public static byte[] EncryptWithCipher(byte[] data, string password, string algorithm, byte[] salt, bool zeroIv, string kdfAlgorithm, int iterations, byte[] iv)
{
{
if (algorithm != null && StringUtil._f4b(algorithm, "none") == false)
{
CryptoProvider cipher = new CryptoProvider();
byte[] key = null;
byte[] emptyIv = null;
string cipherName = "";
int keyLength = CodeZero;
bool splitKey = false;
PaddingMode padding = PaddingMode.None;
if (algorithm.Equals("DES-EDE3-CBC") || algorithm.Equals("3des-cbc") || algorithm.Equals("DES-EDE3-CFB"))
{
cipherName = "3des";
keyLength = CurveBrainpoolP512T1;
if (algorithm.Equals("DES-EDE3-CBC"))
padding = PaddingMode.PKCS7;
}
else if (StringUtil._f4b(algorithm, "AES-128-CBC"))
{
cipherName = "aes";
keyLength = AesBlockSize;
padding = PaddingMode.PKCS7;
}
else if (StringUtil._f4b(algorithm, "AES-256-CBC"))
{
cipherName = "aes";
keyLength = 32;
padding = PaddingMode.PKCS7;
}
else if (StringUtil._f4b(algorithm, "DES-CBC") || StringUtil._f4b(algorithm, "RC2-CBC"))
{
cipherName = StringUtil._f4b(algorithm, "DES-CBC") ? "des" : "rc2";
keyLength = AesBlockSize;
padding = PaddingMode.PKCS7;
splitKey = true;
}
else
{
string message = "Cannot open certificate store: Unknown algorithm identifier \"" + algorithm + "\".";
throw new MailException(271, message);
}
key = new byte[keyLength];
if (zeroIv)
emptyIv = new byte[FlagEight];
try
{
byte[] keySalt = salt;
byte[] initVector;
// A kdfAlgorithm containing "hmac" selects PBKDF2 with the given iteration count and key length.
// Anything else, including null, uses PasswordKeyDeriver, which is refused with error 9999 when
// LicenseChecker._8vh is set.
if (StringUtil._Hch(kdfAlgorithm) == false && kdfAlgorithm.Contains("hmac"))
{
key = CryptoProvider.DeriveKeyPbkdf2(kdfAlgorithm, StringUtil._1wG(password), keySalt, iterations, key.Length);
}
else
{
if (LicenseChecker._8vh)
{
throw new MailException(9999, "PBKDF1 is not supported in FIPS mode");
}
// The deriver receives at most the first 8 bytes of salt, while the IV below still uses the full
// salt.
if (salt != null && salt.Length > FlagEight)
{
keySalt = StringUtil._z0j(salt, CodeZero, FlagEight);
}
PasswordKeyDeriver deriver = new PasswordKeyDeriver();
if (kdfAlgorithm != null)
deriver._3QA(kdfAlgorithm);
deriver._4JE(password);
deriver._fy(keySalt);
deriver._pKG(iterations, key, null, zeroIv);
}
// The IV is chosen in this order. It starts as 8 zero bytes when zeroIv is set, otherwise the
// salt. A non-empty iv argument overrides that, and for DES and RC2 the split key overrides
// everything. For example, DES-CBC derives 16 bytes: bytes 8 to 15 become the IV and bytes 0 to 7
// the key.
initVector = (zeroIv ? emptyIv : salt);
if (iv != null && iv.Length != CodeZero)
{
initVector = iv;
}
if (splitKey == true)
{
initVector = StringUtil._z0j(key, FlagEight, FlagEight);
key = StringUtil._z0j(key, CodeZero, FlagEight);
}
// Cipher setup and decryption run under _cipherLock. The mode is CFB when the algorithm ends with
// "CFB" (an ordinal, case-sensitive check) and CBC otherwise.
lock (_cipherLock)
{
cipher.InitializeSymmetric(cipherName, key, initVector, true, (algorithm.EndsWith("CFB", System.StringComparison.Ordinal) ? CipherMode.CFB : CipherMode.CBC), padding);
data = (byte[])cipher.DecryptSymmetric(data, CodeZero, data.Length, true);
}
}
catch (System.Exception error)
{
// The FIPS refusal is thrown inside this try block, so it is rethrown as is rather than being
// wrapped into error 271.
if (error is MailException && ((MailException)error).GetErrorCode() == 9999)
{
throw (MailException)error;
}
string message = "Cannot open certificate store: Could not decrypt data (" + MailException.GetMessage((System.Exception)error) + ").";
throw new MailException((System.Exception)error, 271, message);
}
}
return (byte[])data;
}
}
/// <summary>
/// Encrypts with 3DES in CBC mode with PKCS7 padding, using a 24-byte key derived from password and
/// a salt trimmed to 8 bytes. CodeZero is passed as the first _pKG argument, the position where
/// EncryptWithCipher passes its iteration count. The IV is 8 zero bytes when zeroIv is set,
/// otherwise the whole salt. Any failure becomes MailException 271 without keeping the inner
/// exception.
/// </summary>
public static byte[] Encrypt3DesData(byte[] data, string password, byte[] salt, bool zeroIv)
{
{
try
{
CryptoProvider cipher = new CryptoProvider();
byte[] key = new byte[CurveBrainpoolP512T1];
PasswordKeyDeriver deriver = new PasswordKeyDeriver();
deriver._4JE(password);
if (salt != null && salt.Length > FlagEight)
{
deriver._fy(StringUtil._z0j(salt, CodeZero, FlagEight));
}
else
{
deriver._fy(salt);
}
deriver._pKG(CodeZero, key, null, zeroIv);
byte[] initVector = (zeroIv ? new byte[FlagEight] : salt);
cipher.InitializeSymmetric("3des", key, initVector, false, CipherMode.CBC, PaddingMode.PKCS7);
data = (byte[])cipher.EncryptSymmetric(data, CodeZero, data.Length, true);
}
catch (System.Exception error)
{
string message = "Could not encrypt data (" + MailException.GetMessage((System.Exception)error) + ").";
throw new MailException(271, message);
}
return (byte[])data;
}
}
/// <summary>
/// A fresh random 8-byte salt serves as both the derivation salt and the IV, since zeroIv is false.
/// It is written as text into the DEK-Info header, because decryption needs it. The headers end
/// with a blank line before _g1j wraps the ciphertext under label.
/// </summary>
public static byte[] EncryptPemBlock(byte[] data, string label, string password)
{
{
byte[] salt = CryptoProvider.GenerateRandomBytes(FlagEight);
byte[] encrypted = Encrypt3DesData(data, password, salt, false);
string headers = "Proc-Type: 4,ENCRYPTED\r\nDEK-Info: DES-EDE3-CBC," + StringUtil._PQG(StringUtil._ooc(FlagEight, salt, true)) + "\r\n\r\n";
return StringUtil._g1j(encrypted, label, 5, 64, headers);
}
}
/// <summary>
/// Every integer is padded with PadPositiveInteger. The inner RSA structure gets version CodeZero
/// and is serialised with _PTH into the document's key octets, under the RSA encryption OID.
/// </summary>
private static PrivateKeyInfoDocument BuildRsaPrivateKeyInfo(RSAParameters parameters)
{
{
PrivateKeyInfoDocument document = new PrivateKeyInfoDocument();
RsaPrivateKeyStructure rsaKey = new RsaPrivateKeyStructure();
rsaKey._aLd._5pC = CodeZero;
rsaKey._I8g._aeh = PadPositiveInteger(parameters.Modulus);
rsaKey._MAH._aeh = PadPositiveInteger(parameters.Exponent);
rsaKey._srj._aeh = PadPositiveInteger(parameters.D);
rsaKey._EkD._aeh = PadPositiveInteger(parameters.P);
rsaKey._PPe._aeh = PadPositiveInteger(parameters.Q);
rsaKey._eQC._aeh = PadPositiveInteger(parameters.DP);
rsaKey._OXi._aeh = PadPositiveInteger(parameters.DQ);
rsaKey._Xmg._aeh = PadPositiveInteger(parameters.InverseQ);
rsaKey._odG._qUG = false;
document._q2b._5pC = CodeZero;
document._gdi._ibc._PII = "1.2.840.113549.1.1.1";
document._YDh._aeh = rsaKey._PTH();
document._CNd._qUG = true;
return (PrivateKeyInfoDocument)document;
}
}
/// <summary>
/// DSA keeps P, Q and G in the algorithm parameters and puts only the private value X, encoded on
/// its own, in the key octets; Y is not stored.
/// </summary>
private static PrivateKeyInfoDocument BuildDsaKeyInfo(DSAParameters parameters)
{
{
PrivateKeyInfoDocument document = new PrivateKeyInfoDocument();
DsaPrivateKeyData domain = new DsaPrivateKeyData();
domain._ML._aeh = PadPositiveInteger(parameters.G);
domain._Zyc._aeh = PadPositiveInteger(parameters.P);
domain._xmI._aeh = PadPositiveInteger(parameters.Q);
DsaPublicKeyData privateValue = new DsaPublicKeyData();
privateValue._aeh = PadPositiveInteger(parameters.X);
document._q2b._5pC = CodeZero;
document._gdi._ibc._PII = "1.2.840.10040.4.1";
document._gdi._5UB = domain;
document._YDh._aeh = privateValue._PTH();
document._CNd._qUG = true;
return (PrivateKeyInfoDocument)document;
}
}
/// <summary>
/// Builds one of two layouts. When _MpA, _KWb or _5XH holds, the private bytes in _nXI are wrapped
/// as one node under the OID from _CNf, with no algorithm parameters; if _dBA also holds, the
/// version becomes VersionOne and _diF is added as the public key field. Otherwise, an EC private
/// key sequence is built (version 1, the private value sized by _wrc(_AiD()), then the public value
/// in a tagged field). That sequence sits under the EC public key OID, with the curve OID as
/// parameters.
/// </summary>
private static PrivateKeyInfoDocument BuildEcKeyInfo(AlgorithmParameters parameters)
{
{
PrivateKeyInfoDocument document = new PrivateKeyInfoDocument();
document._q2b._5pC = CodeZero;
if (parameters._MpA() || parameters._KWb() || parameters._5XH())
{
Asn1Node privateNode = new Asn1Node();
privateNode._7kD(parameters._nXI);
document._YDh._aeh = privateNode._yXg();
document._gdi._ibc._PII = parameters._CNf();
document._gdi._5UB._qUG = false;
document._CNd._qUG = false;
if (parameters._dBA())
{
document._q2b._5pC = VersionOne;
Asn1Node publicNode = new Asn1Node();
publicNode._DYi(parameters._diF, (1 << 0) | (1 << 7));
document._4EA = publicNode._yXg();
}
}
else
{
Asn1Node keyNode = new Asn1Node();
keyNode._tNj();
keyNode._KLF(VersionOne);
byte[] privateValue = AlgorithmParameters._GCD(parameters._4ei, AlgorithmParameters._wrc(parameters._AiD()));
keyNode._DYi(privateValue, PlatformUnix);
byte[] publicValue = parameters._Tob(false);
keyNode._p5g((1 << 7) | (1 << 5) | (1 << 0));
keyNode._Qni(publicValue, 3);
keyNode._Yee();
keyNode._pmB();
document._YDh._aeh = keyNode._yXg();
ObjectIdentifier2 curveOid = new ObjectIdentifier2();
curveOid._PII = parameters._CNf();
document._gdi._ibc._PII = "1.2.840.10045.2.1";
document._gdi._5UB = curveOid;
document._CNd._qUG = true;
}
return (PrivateKeyInfoDocument)document;
}
}
/// <summary>
/// Picks a key algorithm, creates a fresh key of keySize, issues a certificate with it, and packs
/// both into a store of storeFormat. An empty keyAlgorithm defaults to RSA unless the issuer's key
/// algorithm name, or failing that the settings' domain, names DSA, EC or EdDSA, which map to
/// "DSA", "ECDSA_P256" and "Ed25519". For example, with a null issuer and a settings domain of
/// "IdEcPublicKey", the result is "ECDSA_P256". An explicit "X957_DSA" becomes "DSA".
/// </summary>
public static byte[] ConvertKeyData(string subject, int serial, string password, int startOffset, int validity, Certificate2 issuer, ConnectionSettings2 settings, ObjectList extensions, int keySize, string signatureAlgorithm, string keyAlgorithm, string friendlyName, string storeFormat)
{
if (StringUtil._Hch(keyAlgorithm))
{
keyAlgorithm = "RSA";
if (issuer != null && issuer.GetKeyAlgorithmName().Equals("X957_DSA"))
{
keyAlgorithm = "DSA";
}
else if (issuer != null && issuer.GetKeyAlgorithmName().Equals("IdEcPublicKey"))
{
keyAlgorithm = "ECDSA_P256";
}
else if (issuer != null && issuer.GetKeyAlgorithmName().Equals("EdDSA"))
{
keyAlgorithm = "Ed25519";
}
else if (settings != null && settings.GetDomain().Equals("X957_DSA"))
{
keyAlgorithm = "DSA";
}
else if (settings != null && settings.GetDomain().Equals("IdEcPublicKey"))
{
keyAlgorithm = "ECDSA_P256";
}
else if (settings != null && settings.GetDomain().Equals("EdDSA"))
{
keyAlgorithm = "Ed25519";
}
}
else if (StringUtil._f4b(keyAlgorithm, "X957_DSA"))
{
keyAlgorithm = "DSA";
}
KeyMaterial2 key = CreateKeyFromAlgorithm(keyAlgorithm, keySize);
byte[] certificate = BuildCertificate(key, subject, serial, startOffset, validity, issuer, extensions, signatureAlgorithm);
return BuildPfx(certificate, password, key, issuer, friendlyName, storeFormat);
}

}
}

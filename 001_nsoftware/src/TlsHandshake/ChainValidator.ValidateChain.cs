/*
 * Checks a server certificate and returns a numeric status, where ChainStatusCodes.Ok means
 * success. It writes a readable reason into statusMessages[0], and into errorMessages[0] for
 * unexpected exceptions. The steps run in order: a validity check, a chain build with extra trust
 * anchors split from hostName, OCSP and CRL checks chosen by policyFlags, a server-name match, and
 * a signature-algorithm check. The chain build and the name match run only while the status is
 * still Ok. The revocation checks run even after a failed build, and the algorithm check runs
 * regardless and can replace any earlier status with 280.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace TlsHandshake {
internal partial class ChainValidator {
/// <summary>
/// statusMessages and errorMessages are one-element output slots, and only index 0 is written;
/// entries of errors are read as certificate text.
/// </summary>
public static async Task<uint> ValidateChainAsync(Certificate certificate, string[] statusMessages, string[] errorMessages, string serverName, string signatureAlgorithms, Buffers.ObjectList errors, string hostName, bool checkRevocation, string policy, int validationFlags, int policyFlags) {
string joinedChain = null;
uint chainStatus = ChainStatusCodes.Ok;
statusMessages[0] = "OK";
// Bit 1 of validationFlags skips this check; a failure gives NotTimeValid and skips the whole
// chain-building block below.
if ((validationFlags & 1) == 0 && certificate.CheckValidity() != 0) {
statusMessages[0] = "A required certificate is not within its validity period.";
chainStatus = ChainStatusCodes.NotTimeValid;
}
joinedChain = "";
// Entries A and B join as A, CRLF, B; an empty list leaves an empty string.
for (int i = 0; i < errors.Count; i++) {
if (joinedChain.Length > 0) {
joinedChain += "\r\n";
}
joinedChain += (string)errors[i];
}
try {
CertificateAuthorities builder = new CertificateAuthorities();
builder.SetCheckRevocation(checkRevocation);
Certificate effectiveCert = certificate;
// The joined text replaces the given certificate for building and revocation only when errors
// holds at least two entries.
if (errors.Count > 1 && joinedChain.Length > 0) {
effectiveCert = new Certificate(9, joinedChain, "", certificate.GetSubject());
}
if (chainStatus == ChainStatusCodes.Ok) {
if (!ByteArrayUtil.IsNullOrEmpty(hostName)) {
string[] trustedParts = SplitCertificateChain(hostName);
Buffers.ObjectList trusted = new Buffers.ObjectList();
for (int i = 0; i < trustedParts.Length; i++) {
Certificate trustedCert = new Certificate(7, trustedParts[i], "", "*");
trusted.Add((object)trustedCert);
}
builder.AddTrustedCertificates(trusted);
}
int buildResult = builder.Build(effectiveCert, policy, validationFlags);
if (buildResult != 0) {
chainStatus = ChainStatusCodes.UntrustedRoot;
statusMessages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
}
try {
// Bit 4 or 8 turns OCSP on and bit 8 makes it required; for example policyFlags 6 runs OCSP as
// optional and the leaf CRL check as required.
if ((policyFlags & 4) != 0 || (policyFlags & 8) != 0) {
bool ocspRequired = (policyFlags & 8) != 0;
await CheckOcspAsync(certificate, effectiveCert, errors, hostName, ocspRequired);
}
if ((policyFlags & 1) != 0 || (policyFlags & 2) != 0) {
bool crlRequired = (policyFlags & 2) != 0;
await CheckCrlAsync(certificate, 0, effectiveCert, errors, hostName, crlRequired);
// After the leaf at index 0, each further errors entry and each hostName part after the first is
// checked as optional, passing its position as the index.
for (int index = 1; index < errors.Count; index++) {
await CheckCrlAsync(new Certificate(9, (string)errors[index], "", "*"), index, effectiveCert, errors, hostName, false);
}
if (!ByteArrayUtil.IsNullOrEmpty(hostName)) {
string[] nameList = SplitCertificateChain(hostName);
for (int index = 1; index < nameList.Length; index++) {
await CheckCrlAsync(new Certificate(9, nameList[index], "", "*"), index, effectiveCert, errors, hostName, false);
}
}
}
}
catch (HandshakeException ex) {
// A HandshakeException supplies both code and message, overwriting an UntrustedRoot result.
chainStatus = (uint)ex.GetCode();
statusMessages[0] = ex.GetMessage();
}
}
}
catch (Exception ex) {
// statusMessages[0] keeps whatever it held here.
errorMessages[0] = "Error verifying certificate chain: " + HandshakeException.Describe(ex);
chainStatus = 275;
}
// Fails only when neither the subject nor any alternative name matches serverName.
if (chainStatus == ChainStatusCodes.Ok && !ByteArrayUtil.IsNullOrEmpty(serverName) && !ChainStatusCodes.MatchesSubject(certificate.GetSubject(), serverName) && !ChainStatusCodes.MatchesAltName(certificate.GetAltNames(), serverName)) {
chainStatus = 275;
statusMessages[0] = "Server name does not match server certificate";
}
// The trimmed name is compared case-insensitively with a fixed list, each mapped to a hash and key
// family; for example " ECDSA_SHA384 " is tested as sha384 with ecdsa.
if (!ByteArrayUtil.IsNullOrEmpty(signatureAlgorithms) && certificate != null && certificate.GetSignatureAlgorithm() != null) {
string text = certificate.GetSignatureAlgorithm().Trim();
bool supported = true;
if (ByteArrayUtil.EqualsIgnoreCase(text, "sha1RSA")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "DATA_STRUCTURE")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "dsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "dsa-with-sha256")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha256", "dsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "RSA_MD5")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "md5", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "RSA_MD5RSA")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "md5", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "RSA_SHA1RSA")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "RSA_SHA256RSA")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha256", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "RSA_SHA384RSA")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha384", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "RSA_SHA512RSA")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha512", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "RSA_SHA224RSA")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha224", "rsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "ECDSA_SHA1")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha1", "ecdsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "ECDSA_SHA224")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha224", "ecdsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "ECDSA_SHA256")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha256", "ecdsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "ECDSA_SHA384")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha384", "ecdsa");
}
else if (ByteArrayUtil.EqualsIgnoreCase(text, "ECDSA_SHA512")) {
supported = MatchesAlgorithmPolicy(signatureAlgorithms, "sha512", "ecdsa");
}
else {
// A name outside the list returns 280 at once, even after earlier success.
statusMessages[0] = "Unrecognized server certificate signature algorithm (" + text + ").";
return 280;
}
if (!supported) {
statusMessages[0] = "Unsupported certificate signature algorithm (" + text + "). Supported signature algorithms: " + signatureAlgorithms;
return 280;
}
}
return chainStatus;
}
}
}

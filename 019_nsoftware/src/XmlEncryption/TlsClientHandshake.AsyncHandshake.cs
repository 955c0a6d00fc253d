/*
 * Runs the client side of a TLS handshake asynchronously: two ServerHello parsers read the
 * server's choices into the shared context n, a Certificate handler collects the server's chain,
 * and CompleteHandshakeAsync sends and receives the remaining messages. The field bsm holds the
 * current handshake state. Each handler checks bsm on entry, calls si when the state is wrong, and
 * sets the next state. bsr records whether the session is resumed, and btn, set from the
 * negotiated version, picks which path CompleteHandshakeAsync takes.
 */
using nsoftware.IPWorksEncrypt;
using Microsoft.Win32;
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace XmlEncryption {
internal sealed partial class TlsClientHandshake : TlsConnectionBase {
/// <summary>
/// When btn is set, a resumed session (bsr) skips the ho/hF/Bp steps, and the next expected state
/// is 32, 3 or 8. Otherwise a non-null Session is copied into n.dup and finished through hk,
/// returning early. A new session runs W, then the hU/hl/hj/hV steps. Q is awaited in finally, so
/// it runs even when a step throws.
/// </summary>
private async Task CompleteHandshakeAsync(SessionSource Session) {
if (btn) {
await sc(n);
hh();
await sR(n);
if (!bsr) {
if (y && !n.h.S.AP()) {
await ho();
}
await hF();
await Bp();
}
await sa(n);
sX(true);
if (bua) {
n.Y(n.A, n.c);
n.h.W(n.c);
bsm = 32;
}
else {
bsm = (y && !n.h.S.AP()) ? 3 : 8;
}
return;
}
await sW(n);
bsm = 8;
if (bsl == null)
bsl = Ba();
if (Session != null) {
n.dup = Session.S();
bsr = true;
sG(n);
await hk();
await sa(n);
return;
}
W();
try {
if (B != null && !n.h.S.AP()) {
await hU();
}
await hl();
if (y && !n.h.S.AP()) {
await hj();
}
await hV();
}
finally {
await Q();
}
}

private async Task ProcessServerHelloAsync(HandshakeReader Reader, int RemainingLength) {
VE("ServerHello message received");
if (bsm != 0) {
await si("ServerHello");
}
short cipherSuite = Reader.d();
if (!sU(cipherSuite)) {
throw new ArchiveException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
}
// RemainingLength is reduced for each field read. With a 32-byte session id, 2+32+33+3 = 70 bytes
// are used, and anything left over is parsed as extensions.
RemainingLength -= 2;
n.u = Reader.nx(32);

El("ServerRandom", n.u);
RemainingLength -= 32;
n.dun = cipherSuite;
byte[] sessionId = Reader.nx((int) Reader.f());
RemainingLength -= sessionId.Length + 1;
// Masking with 0xffff keeps a value such as 0xC02F positive (49199) and stops it becoming a
// negative int.
int selectedValue = (int) (Reader.d() & 0xffff);
byte compressionMethod = (byte) Reader.f();
RemainingLength -= 3;
n.H = sessionId;
n.h.X(selectedValue);
n.h.p(compressionMethod);
n.V.X(selectedValue);
n.V.p(compressionMethod);
n.Y();
if (RemainingLength > 0) {
int extensionsLength = Reader.d();
A(Reader, extensionsLength);
}
VE(TlsClientHandshake.FY(n.dun));
VE("Selected " + (n.h.S != null ? n.h.S.ToString():"") + " cipher suite");
bsm = 1;
bsr = false;
if (bso != null && sessionId.Length != 0) {
if (bso.m(sessionId)) {
bsm = 8;
sG(n);
if (btj.Length > 0 && n.dun != 0x304) {
u("CLIENT_RANDOM", n.duq, n.dup);
}
if (bsl == null)
bsl = n;
else
bsl.Q(n);
bsr = true;
VE("Resuming previous SSL session.");
}
}
}

private async Task ProcessServerHelloKeyShareAsync(HandshakeReader Reader, int sessionIdLength) {
VE("ServerHello message received");
if (bsm != 0) {
await si("ServerHello");
}
ServerHelloParser parser = new ServerHelloParser();
// Parsing goes through ServerHelloParser. btn then decides between the older path (T) and the TLS
// 1.3 handling below.
int[] versionList = { Reader.n() };
parser.S(Reader.Q(), versionList);
int selectedVersion = parser.Y();
if (!sU((short) selectedVersion)) {
throw new ArchiveException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
}
n.u = parser.dvt;

El("ServerRandom", n.u);
n.dun = (short) selectedVersion;
btn = HandshakeContext.k(selectedVersion);
bool isRetryRequest = false;
if (!btn) {
byte[] downgradeMarker = null;
string downgradeMessage = "";

if (selectedVersion == 0x0303) {
downgradeMarker = EmptyMarker.yK;
downgradeMessage = "tls 1.2 downgrade attack detected.";
}
else {
downgradeMarker = EmptyMarker.yU;
downgradeMessage = "tls 1.1 downgrade attack detected.";
}
if (downgradeMarker != null) {
// Compares the tail of the server random with the marker, from the last byte backwards. Any
// mismatch breaks the loop early. downgradeIndex drops below zero only when every byte matches,
// and a full match aborts with alert 47.
int downgradeOffset = n.u.Length - downgradeMarker.Length;
int downgradeIndex;
for (downgradeIndex = downgradeMarker.Length - 1; downgradeIndex >= 0; downgradeIndex--) {
if (downgradeMarker[downgradeIndex] != n.u[downgradeOffset + downgradeIndex])
break;
}
if (downgradeIndex < 0) {
await E(47, downgradeMessage);
}
}
}
if (!btn) {
await T(Reader, sessionIdLength);
}
else {
isRetryRequest = false;

// A random equal to yN marks a retry request. n.X remembers that one was seen, so a second retry
// is rejected.
if (StringUtils.a(n.u, EmptyMarker.yN)) {
if (n.X) {
await E(10, "HELLO_RETRY_REQUEST can only be sent once.");
}
isRetryRequest = true;
n.X = true;
}
if (!sB(0x0304)) {
await E(70, "Invalid version.");
}
VE(TlsClientHandshake.FY(0x0304));
n.H = parser.E;
short cipherSuite = (short) parser.P;
bool cipherFound = false;

for (int cipherIndex = 0; cipherIndex < bto.Length; cipherIndex++) {
if (cipherSuite == bto[cipherIndex]) {
cipherFound = true;
break;
}
}
if (!cipherFound) {
await E(47, "Cipher suite invalid.");
}
VE("Selected cipher suite: " + CipherSuiteTable.S(cipherSuite));
n.h.X(cipherSuite);
n.V.X(cipherSuite);
byte compressionMethod = parser.dvu;

n.h.p((int) compressionMethod);
n.V.p((int) compressionMethod);
bsr = false;
byte[] groupKey = null;

// 44, 41 and 51 are the TLS 1.3 extension numbers for cookie, pre_shared_key and key_share. A
// pre_shared_key selection other than index 0 is rejected.
if (parser.k(44)) {
n.dvd = parser.S();
}
if (parser.k(41)) {
if (parser.k() != 0) {
await E(47, "Invalid EXT_PRE_SHARED_KEY.");
}
else {
bsr = true;
}
}
if (parser.k(51)) {
// A retry request only names a group id, which must be one of the listed group names as mapped by
// EmptyMarker.e.
if (isRetryRequest) {
bool groupFound = false;
int groupId = parser.l();

string[] supportedGroups = StringUtils.S("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" , ",", true, false);

for (int groupIndex = 0; groupIndex < supportedGroups.Length; groupIndex++) {
if (groupId == EmptyMarker.e(supportedGroups[groupIndex])) {
groupFound = true;
break;
}
}
if (!groupFound) {
await E(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId);
}
n.s = groupId;
}
else {
// A non-null n.B means a share was already accepted. Otherwise the server's group is matched
// against the groups in bts.
if (n.B != null) {
await E(47, "The server sent more than one server_share entry.");
}
KeyShare keyShareEntry = parser.n();
groupKey = keyShareEntry.k;

VE("Selected Group: " + EmptyMarker.r(keyShareEntry.W));
El("group_key", keyShareEntry.k);
for (int serverGroupIndex = 0; serverGroupIndex < bts.Count; serverGroupIndex++) {
KeyExchange keyShareGroup = (KeyExchange) bts[serverGroupIndex];
if (keyShareGroup.X() == keyShareEntry.W) {
n.B = keyShareGroup;
break;
}
}
if (n.B == null) {
await E(47, "No matching group found.");
}
}
}
if (!isRetryRequest) {
El("group_key", groupKey);
n.B.Vz(groupKey);
hh();
}
// Rebuilds bsn for a retry. The bytes before the retry message go through n.G. They are replaced
// by a 0xfe message with two zero bytes and a one-byte length, followed by the retry message
// bytes. For example, if bsn holds 300 bytes and Reader.Y() is 105, the first 200 bytes are
// condensed and the last 100 are kept.
if (isRetryRequest) {
n.H = null;
n.Y();
byte[] recordBytes = bsn.r();
int recordOffset = recordBytes.Length - (Reader.Y() - 4 - 1);
byte[] protectedBytes = n.G(bsn.L(0 , recordOffset));
bsn.k();
bsn.d(0xfe);
bsn.T(new byte[2]);
bsn.d(protectedBytes.Length);
bsn.T(protectedBytes);
bsn.P(recordBytes, recordOffset, recordBytes.Length - recordOffset);
await hN();
}
else {
bsm = 30;
}
}
}

private async Task ProcessCertificateAsync(HandshakeReader Reader, int messageLength) {
VE("Certificate message received");
// The expected state is 1 when bsh is set and 3 otherwise.
if ((bsh && bsm != 1) || (!bsh && bsm != 3)) {
await si("Certificate");
}
int bytesRead = 0;
EntryList certificates = new EntryList();
int certificateListLength = Reader.nY();
// Each entry has a 3-byte length prefix, so bytesRead grows by 3 plus the certificate's length. A
// zero-length entry adds only 3, and a false Y() stops the loop early.
while (bytesRead < certificateListLength) {
int certificateLength = Reader.nY();
bytesRead += 3;
if (certificateLength > 0) {
byte[] certificateBytes = Reader.nx(certificateLength);
certificates.Add(certificateBytes);
bytesRead += certificateLength;
if (Y() == false)
break;
}
}
if (certificates.Count > 0) {
n.dur = new CertificateRef((byte[]) certificates[0]);
}
if ((n.dur == null)) {
if ((bsh == false) && ((y == true))) {
throw new ArchiveException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
}
}
await Em(n.dur, certificates);
// For key-exchange types 13 and 14, an ECDH exchange is built from the first certificate's key and
// stored in n.B.
if ((n.h.S.AK() == 13) || (n.h.S.AK() == 14)) {
KeyExchange credential = KeyExchange.G();
EcdhKeyExchange keyExchange = (EcdhKeyExchange) (object) credential;
EcKeyData certificateEntry = (EcKeyData) KeyFormatter.n(n.dur);
keyExchange.a(certificateEntry);
n.B = credential;
}
if (!bsh)
bsm = 4;
btk = n.dur.kA();
}
}
}

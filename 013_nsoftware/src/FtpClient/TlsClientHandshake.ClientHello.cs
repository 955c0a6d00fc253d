/*
 * Parses an incoming TLS ClientHello on the server side and chooses the protocol version, cipher
 * suite, signature scheme and key-exchange group. It then answers with a ServerHello or, under TLS
 * 1.3, a HelloRetryRequest. HandleClientHelloAsync reads the fixed fields in wire order and
 * collects the extensions into parallel type/data lists. It then filters the client's offers
 * against the configured settings and the certificate. State is shared through fields such as
 * securityParameters, useTls13, the verify data and the transcript. SendHelloRetryRequestAsync
 * marks the parameters as resumed, so a following ClientHello keeps them and is aborted rather
 * than retried again.
 */
using System;

namespace FtpClient
{
	sealed partial class TlsClientHandshake:IEncryptionStream
	{
		private async System.Threading.Tasks.Task HandleClientHelloAsync(ByteReader Reader, int RecordLength)
		{
LogMessage("ClientHello message received");
// A ClientHello in state 10 is a renegotiation request; when renegotiation is disallowed it gets
// an alert and is otherwise ignored.
if (handshakeState == 10 && !IsRenegotiationAllowed())
{
LogMessage("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
await SendAlertAsync(1, 100);
return;
}

if (handshakeState != 10 && handshakeState != 2)
{
await HandleUnexpectedMessageAsync("ClientHello");
}
LogMessage(DescribeConnection());
// Under TLS 1.3 after a HelloRetryRequest (which sets IsResumed), the existing parameters are kept
// so the retried ClientHello continues the same negotiation.
if (!(useTls13 && securityParameters != null && securityParameters.IsResumed))
{
securityParameters = CreateSecurityParameters();
}
short SelectedVersion = Reader.ReadInt16();
securityParameters.NegotiatedCipher = SelectedVersion;

SelectedVersion = await NegotiateVersionAsync(SelectedVersion);
securityParameters.ProtocolVersion = SelectedVersion;
// The 32 bytes after the version are the client's random value in the ClientHello layout.
securityParameters.MasterSecret = Reader.ReadBytes(32);
byte[] SessionId = Reader.ReadBytes(Reader.ReadByte());
ResumableSession ResumedSession = FindSession(SessionId);
if (ResumedSession != null) LogMessage("Resuming previous SSL session.");
// The length prefix counts bytes and each suite is two bytes, so a prefix of 6 yields 3 suites.
int SuiteCount = Reader.ReadInt16() / 2;
int[] CipherSuites = new int[SuiteCount];
for (int SuiteIndex = 0; SuiteIndex < SuiteCount; SuiteIndex++)
{
// ReadInt16 is signed, so the mask restores the unsigned code, e.g. 0xC02F read as -16337 becomes
// 49199.
CipherSuites[SuiteIndex] = Reader.ReadInt16() & 0xFFFF;
}
LogMessage(DescribeCipherSuites(CipherSuites));
byte[] CompressionMethods = Reader.ReadBytes(Reader.ReadByte());
// Only the null method (0) is accepted; an empty list or one without 0 leaves -1 and the handshake
// fails.
int CompressionMethod = -1;
for (int CompressionIndex = 0; CompressionIndex < CompressionMethods.Length; CompressionIndex++)
{
if (CompressionMethods[CompressionIndex] == 0x00)
{
CompressionMethod = CompressionMethods[CompressionIndex];
break;
}
}
if (CompressionMethod != 0x00)
{
await SendAlertAsync(2, 40);
throw new EngineException(278, "Could not agree on a compression method");
}
ObjectList Extensions = new ObjectList();
ObjectList ExtensionData = new ObjectList();
int ExtensionsLength = Reader.Remaining();
if (ExtensionsLength > 0)
{
// The parsed byte count must cover every remaining byte, or trailing data makes the extension
// block invalid.
int ExtensionsParsed = ReadExtensionList(Reader, 2, 2, 2, Extensions, ExtensionData);
if (ExtensionsParsed != ExtensionsLength)
{
await AbortHandshakeAsync(50, "Invalid Extensions.");
}
}
ObjectList KeyShareGroups = new ObjectList();
ObjectList KeyShareData = new ObjectList();
ObjectList SupportedGroups = new ObjectList();
ObjectList ExtensionGroups = new ObjectList();
ObjectList SignatureSchemes = new ObjectList();
// Reset so that a ClientHello without a pre_shared_key extension reports no accepted identity.
pskIdentityIndex = -1;
for (int ExtensionIndex = 0; ExtensionIndex < Extensions.Count; ExtensionIndex++)
{
int ExtensionType = (int)Extensions[ExtensionIndex] & 0xFFFF;
byte[] ExtensionBytes = (byte[])ExtensionData[ExtensionIndex];
switch (ExtensionType)
{
case 0x2B:
ObjectList VersionList = new ObjectList();
ReadValueList(new ByteReader(ExtensionBytes), 1, 2, VersionList);
// Offered versions are tried in the client's order. A supported TLS 1.3 version is taken directly;
// any other version goes through NegotiateVersionAsync. If that throws, the exception is swallowed
// and the next offer is tried. The first success leaves the loop through the break inside the try.
for (int VersionIndex = 0; VersionIndex < VersionList.Count; VersionIndex++)
{
int VersionValue = (int)VersionList[VersionIndex];
SelectedVersion = (short)(VersionValue & 0xFFFF);
try
{
if (!(TlsSecurityParameters.IsTls13Version(SelectedVersion) && SupportsTls13()))
{
SelectedVersion = await NegotiateVersionAsync(SelectedVersion);
}
useTls13 = TlsSecurityParameters.IsTls13Version(SelectedVersion);
securityParameters.ProtocolVersion = SelectedVersion;
break;
}
catch (Exception)
{
}
}
break;
case 0xA:
ObjectList SupportedGroupList = new ObjectList();
int GroupListLength = ReadValueList(new ByteReader(ExtensionBytes), 2, 2, SupportedGroupList);
if (GroupListLength != ExtensionBytes.Length)
{
await AbortHandshakeAsync(50, "Invalid EXT_SUPPORTED_GROUPS");
}
string[] ConfiguredGroups = ByteSlicer.Split(supportedGroupsSetting, ",", true, false);
string[] ConfiguredCiphers = ByteSlicer.Split(ellipticCurvesSetting, ",", true, false);
// SupportedGroups keeps client groups matching supportedGroupsSetting (used for TLS 1.3);
// ExtensionGroups keeps those matching ellipticCurvesSetting (used for earlier versions). Both
// keep the client's order.
for (int GroupIndex = 0; GroupIndex < SupportedGroupList.Count; GroupIndex++)
{
int GroupId = (int)SupportedGroupList[GroupIndex];
for (int NameIndex = 0; NameIndex < ConfiguredGroups.Length; NameIndex++)
{
// A configured group is skipped only when RestrictedGroups is set and its name is not found in the
// listed names.
if (!(ILicenseGate.RestrictedGroups && "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(ConfiguredGroups[NameIndex]) == false))
{
int ServerGroupId = HostnameMatcher.GetGroupId(ConfiguredGroups[NameIndex]);
if (ServerGroupId == GroupId)
{
SupportedGroups.Add(GroupId);
break;
}
}
}
for (int CipherIndex = 0; CipherIndex < ConfiguredCiphers.Length; CipherIndex++)
{
int ServerCipherId = HostnameMatcher.GetGroupId(ConfiguredCiphers[CipherIndex]);
if (ServerCipherId == GroupId)
{
ExtensionGroups.Add(GroupId);
break;
}
}
}
break;
case 0x33:
ByteReader KeyShareReader = new ByteReader(ExtensionBytes);
int KeyShareLength = ReadExtensionList(KeyShareReader, 2, 2, 2, KeyShareGroups, KeyShareData);
if (KeyShareLength != ExtensionBytes.Length)
{
await AbortHandshakeAsync(50, "Invalid EXT_KEY_SHARE");
}
break;
case 0x2D:
ByteReader PskModesReader = new ByteReader(ExtensionBytes);
// psk_key_exchange_modes is only validated: the count byte and that many mode bytes must consume
// the whole extension.
int SignatureCount = PskModesReader.ReadByte();
while (SignatureCount > 0)
{
int SignatureAlgorithm = PskModesReader.ReadByte();
SignatureCount--;
}
if (PskModesReader.Remaining() != 0)
{
await AbortHandshakeAsync(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
}
break;
case 0x0:
case 0x10:
break;
case 0xD:
int SignatureListLength = ReadValueList(new ByteReader(ExtensionBytes), 2, 2, SignatureSchemes);
if (SignatureListLength != ExtensionBytes.Length)
{
await AbortHandshakeAsync(50, "Invalid EXT_SIG_ALG");
}
break;
case 0xFF01:
ByteReader RenegotiationReader = new ByteReader(ExtensionBytes);
// An empty renegotiation_info marks an initial handshake and clears both verify values. A
// non-empty one must have one of the two accepted lengths and equal the stored client verify data.
int RenegotiationLength = RenegotiationReader.ReadByte();
if (RenegotiationLength == 0)
{
clientVerifyData = serverVerifyData = ILicenseGate.EmptyBytes;
}
else if (RenegotiationLength != 12 && RenegotiationLength != 36)
{
await SendAlertAsync(2, 47);
throw new EngineException(286, "Invalid EXT_RENEGOTIATION_INFO");
}
else
{
if (ByteSlicer.AreEqual(RenegotiationReader.ReadBytes(RenegotiationLength), clientVerifyData) == false)
{
await SendAlertAsync(2, 47);
throw new EngineException(286, "Invalid EXT_RENEGOTIATION_INFO");
}
if (handshakeState == 10)
{
isRehandshake = true;
LogMessage("Rehandshake start");
}
}
secureRenegotiation = true;
break;
case 0x29:
byte[] ExtensionPayload = Reader.GetRange(5, RecordLength + 4);
int[] CertificateIndexRef = new int[] {-1};
// The binder check returns the accepted identity index through the one-element array; -1 means no
// PSK was accepted.
pskResult = VerifyPskBinders(ExtensionBytes, ExtensionPayload, CertificateIndexRef);
pskBinderData = ILicenseGate.EmptyBytes;
pskIdentityIndex = CertificateIndexRef[0];
pskAccepted = pskIdentityIndex >= 0;
break;
case 0x17:
// Extended master secret is used only if the client offers it and the setting enables it.
if (settings.ExtendedMasterSecret)
{
useExtendedMasterSecret = true;
}
break;
}
ExtensionBytes = null;
}
string CipherNames = "";
string GroupNames = "";
for (int ProtocolIndex = 0; ProtocolIndex < CipherSuites.Length; ProtocolIndex++)
{
// Suite 0x00FF is the renegotiation signalling value and has the same effect as an empty
// renegotiation_info extension.
if (CipherSuites[ProtocolIndex] == 0xFF)
{
secureRenegotiation = true;
clientVerifyData = serverVerifyData = ILicenseGate.EmptyBytes;
}
string ProtocolName = FtpClient.CipherNames.GetName(CipherSuites[ProtocolIndex]);
if (ProtocolName.StartsWith("Unknown", StringComparison.Ordinal))
{
continue;
}
if (CipherNames.Length > 0) CipherNames += ",";
CipherNames += ProtocolName;
ProtocolName = null;
}
for (int GroupNameIndex = 0; GroupNameIndex < SignatureSchemes.Count; GroupNameIndex++)
{
string GroupName = HostnameMatcher.GetSignatureSchemeName((int)SignatureSchemes[GroupNameIndex]);
// A scheme whose name is just its number has no known name and is left out of the list passed to
// the event.
if (GroupName.Equals(((int)SignatureSchemes[GroupNameIndex]).ToString() ?? ""))
{
continue;
}
if (GroupNames.Length > 0) GroupNames += ",";
GroupNames += GroupName;
GroupName = null;
}
string CertificateKeyType = ByteSlicer.Normalize(certificate.GetKey());
int[] CertificateIds = new int[] {certificate.GetId()};
string[] CertificateKeys = new string[] {CertificateKeyType};
string[] CertificateSubjects = new string[] {certificate.GetSubjectName()};
string[] CertificateIssuers = new string[] {certificate.GetIssuer()};
// The event handler may overwrite the one-element arrays. The certificate is replaced only when
// all three strings come back non-null and at least one of the four values differs.
RaiseConnectionRequest(CipherNames, GroupNames, CertificateIds, CertificateKeys, CertificateSubjects, CertificateIssuers);
if (CertificateKeys[0] != null && CertificateSubjects[0] != null && CertificateIssuers[0] != null && ((CertificateIds[0] != certificate.GetId()
|| !CertificateKeys[0].Equals(CertificateKeyType)
|| !CertificateSubjects[0].Equals(certificate.GetSubjectName())
) || !CertificateIssuers[0].Equals(certificate.GetIssuer())))
{
certificate = new CertificateHandle2(CertificateIds[0], CertificateKeys[0], CertificateSubjects[0], CertificateIssuers[0]);
securityParameters.Certificate = certificate;
LogMessage("The certificate is changed in the event SSLConnectionRequest.");
}
int ChosenGroup = 0;
if (SignatureSchemes.Count != 0)
{
// Picks the first scheme in the client's order that also appears in the list built from the
// certificate and the setting. ChosenGroup stays 0 if none match.
ObjectList MatchedGroups = GetSignatureSchemes(certificate, signatureAlgorithmsSetting);
for (int GroupOuterIndex = 0; GroupOuterIndex < SignatureSchemes.Count; GroupOuterIndex++)
{
int CandidateGroup = (int)SignatureSchemes[GroupOuterIndex];
for (int MatchedIndex = 0; MatchedIndex < MatchedGroups.Count; MatchedIndex++)
{
if (CandidateGroup == (int)MatchedGroups[MatchedIndex])
{
securityParameters.ClientHashLabel = CandidateGroup;
ChosenGroup = CandidateGroup;
break;
}
}
if (ChosenGroup != 0)
{
securityParameters.SignatureAlgorithm = ChosenGroup;
break;
}
}
if (verboseLogging)
{
LogVerbose("Selected Tls13_PeerSignatureScheme:" + HostnameMatcher.GetSignatureSchemeName(securityParameters.ClientHashLabel));
LogVerbose("Selected Tls13_OurSignatureScheme:" + HostnameMatcher.GetSignatureSchemeName(securityParameters.SignatureAlgorithm));
}
MatchedGroups = null;
}
if (allowedVersions == 0x3000 && useTls13 == false)
{
await SendAlertAsync(2, 40);
throw new EngineException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
}
if (useTls13 && ChosenGroup == 0)
{
await AbortHandshakeAsync(40, "Cannot find a matching signature scheme.");
}
// TLS 1.3 selects among groups filtered by supportedGroupsSetting, earlier versions among those
// filtered by ellipticCurvesSetting.
FtpClient.CipherNames CipherSuite = FtpClient.CipherNames.Select(CipherSuites, certificate, useTls13 ? SupportedGroups : ExtensionGroups, cipherSuitesSetting, cipherPreference, cipherOptions, useTls13, SelectedVersion);
if (CipherSuite == null)
{
await SendAlertAsync(2, 40);
throw new EngineException(278, "Could not agree on a cipher suite");
}
// A chosen suite that is not a 1.3 suite drops the connection back to the suite's own version.
if (useTls13 && CipherSuite.GetVersion() != 0x0304)
{
useTls13 = false;
SelectedVersion = (short)(CipherSuite.GetVersion() & 0xffff);
securityParameters.ProtocolVersion = SelectedVersion;
}
LogMessage(DescribeVersion(SelectedVersion));
LogMessage("Selected Cipher Suite: " + CipherSuite);
// When TLS 1.3 is supported but an older version was chosen, a version-specific marker overwrites
// the tail of SessionIdentifier.
if (SupportsTls13() && !TlsSecurityParameters.IsTls13Version(SelectedVersion) && useTls13 == false)
{
byte[] SelectedKeyMaterial = null;
if (SelectedVersion == 0x303)
SelectedKeyMaterial = HostnameMatcher.Tls12DowngradeMarker;
else if (SelectedVersion == 0x302)
SelectedKeyMaterial = HostnameMatcher.Tls11DowngradeMarker;
if (SelectedKeyMaterial != null)
{
Array.Copy(SelectedKeyMaterial, 0, securityParameters.SessionIdentifier, securityParameters.SessionIdentifier.Length - SelectedKeyMaterial.Length, SelectedKeyMaterial.Length);
}
SelectedKeyMaterial = null;
}
if (useTls13)
{
byte[] SelectedKeyShare = null;
int SelectedGroup = 0;
if (SupportedGroups.Count == 0)
{
await SendAlertAsync(2, 40);
throw new EngineException(278, "Could not agree on a group");
}
// Takes the first client key share, in client order, whose group is among SupportedGroups.
for (int GroupSearchIndex = 0; GroupSearchIndex < KeyShareData.Count; GroupSearchIndex++)
{
int ServerGroup = (int)KeyShareGroups[GroupSearchIndex];
for (int ClientGroupIndex = 0; ClientGroupIndex < SupportedGroups.Count; ClientGroupIndex++)
{
if ((int)SupportedGroups[ClientGroupIndex] == ServerGroup)
{
SelectedKeyShare = (byte[])KeyShareData[GroupSearchIndex];
SelectedGroup = ServerGroup;
break;
}
}
if (SelectedKeyShare != null)
{
break;
}
}
LogMessage("Selected Group: " + HostnameMatcher.GetGroupName(SelectedGroup));
if (SelectedKeyShare == null)
{
// Without a usable key share, a HelloRetryRequest asks for SupportedGroups[0]. After one retry
// IsResumed is set, so a second miss aborts instead.
if (SupportedGroups.Count > 0 && securityParameters.IsResumed == false)
{
securityParameters.ClientRandom = SessionId;
securityParameters.readState.SetCipherSuite(CipherSuite);
securityParameters.readState.SetCompression(CompressionMethod);
securityParameters.SelectHashAlgorithm();
// The transcript so far is replaced by a synthetic message: type 0xFE, a three-byte length whose
// high two bytes are zero, then the hash.
byte[] ServerKeyShare = securityParameters.ComputeFinishedHash(transcript.GetBytes());
transcript.Clear();
transcript.WriteByte(0xFE);
transcript.Write(new byte[2]);
transcript.WriteByte(ServerKeyShare.Length);
transcript.Write(ServerKeyShare);
await SendHelloRetryRequestAsync(securityParameters, CipherSuite.GetId(), (int)SupportedGroups[0]);
return;
}
else
{
await AbortHandshakeAsync(50, "Invalid key share for DHE group.");
}
}
KeyShareFactory KeyShareObject;
// Elliptic-curve groups get an ECDHE share with fresh keys; other groups get a finite-field share.
if (IsEllipticCurveGroup(SelectedGroup))
{
KeyShareObject = KeyShareFactory.CreateEllipticCurve();
EcdheKeyShare EcdheKeyShare = (EcdheKeyShare)KeyShareObject;
EcdheKeyShare.SetCurve(SelectedGroup, true);
EcdheKeyShare.GenerateKeys();
EcdheKeyShare = null;
}
else
{
KeyShareObject = KeyShareFactory.CreateFiniteField();
KeyShareObject.Initialize(false, SelectedGroup, true);
}
securityParameters.CustomKeyInfo = KeyShareObject;
LogBytes("selectedKeyShare", SelectedKeyShare);
securityParameters.CustomKeyInfo.SetPeerKey(SelectedKeyShare);
SelectedKeyShare = null;
KeyShareObject = null;
}
else if (CipherSuite.IsEcdhe())
{
int KeyShareGroup;
if (CipherSuite.IsEcdsa())
{
// ECDSA suites must use the certificate key's curve; other ECDHE suites take the first matching
// client group.
KeyShareGroup = EcdheKeyShare.FromCurve(((EcdsaKeyInfo)RevocationChecker.GetPublicKey(certificate)).Curve);
}
else if (ExtensionGroups.Count == 0)
{
await SendAlertAsync(2, 40);
throw new EngineException(278, "Could not agree on a group");
}
else
{
KeyShareGroup = (int)ExtensionGroups[0];
}
LogMessage("Selected Group: " + HostnameMatcher.GetGroupName(KeyShareGroup));
KeyShareFactory FallbackKeyShare = KeyShareFactory.CreateEllipticCurve();
((EcdheKeyShare)FallbackKeyShare).SetCurve(KeyShareGroup, false);
securityParameters.CustomKeyInfo = FallbackKeyShare;
FallbackKeyShare = null;
}
// Non-resumed pre-1.3 handshakes get a new session id; TLS 1.3 keeps the id the client sent.
if (useTls13 == false && ResumedSession == null)
{
SessionId = CreateSessionId();
}
securityParameters.ClientRandom = SessionId;
securityParameters.readState.SetCipherSuite(CipherSuite);
securityParameters.readState.SetCompression(CompressionMethod);
securityParameters.writeState.SetCipherSuite(CipherSuite);
securityParameters.writeState.SetCompression(CompressionMethod);
securityParameters.SelectHashAlgorithm();
await SendServerHelloAsync(ResumedSession);
}

/// <summary>
/// Builds a ServerHello-typed message (handshake type 2) carrying the fixed retry random value. It
/// echoes the stored session id, the chosen suite and compression. Its extensions are key_share,
/// holding only the requested group, and supported_versions.
/// </summary>
private async System.Threading.Tasks.Task SendHelloRetryRequestAsync(TlsSecurityParameters Context, int SelectedCipher, int KeyShareGroup)
		{
ByteReader Writer = null;
Writer = CreateHandshake(2);
// The fixed 0x0303 is written as the version field; the negotiated version travels in the
// supported_versions extension.
Writer.WriteUInt16(0x0303);
Writer.Write(HostnameMatcher.HelloRetryRequestRandom);
Writer.WriteByte(Context.ClientRandom.Length);
Writer.Write(Context.ClientRandom);
Writer.WriteUInt16(SelectedCipher);
Writer.WriteByte(Context.readState.GetCompression());
ByteReader ExtensionWriter = new ByteReader();
ExtensionWriter.WriteUInt16(0x33);
ExtensionWriter.WriteUInt16(2);
ExtensionWriter.WriteUInt16(KeyShareGroup);
ExtensionWriter.WriteUInt16(0x2B);
ExtensionWriter.WriteUInt16(2);
ExtensionWriter.WriteInt16(Context.ProtocolVersion);
Writer.WriteUInt16(ExtensionWriter.GetLength());
Writer.Write(ExtensionWriter.ToArray());
await SendHandshakeAsync(Writer);
LogMessage("HelloRetryRequest message sent");
// Setting IsResumed makes the next ClientHello reuse these parameters and prevents a further
// retry.
Context.IsResumed = true;
}

	}
}

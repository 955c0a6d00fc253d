/*
 * Handles an incoming ClientHello on the server side. It picks a protocol version, cipher suite,
 * named group, key share and signature scheme, then either continues the handshake or asks the
 * client to retry. ProcessClientHelloAsync parses the message and stores it in buc. If the agreed
 * version is not TLS 1.3, it writes a version-specific byte sequence into this.n.u and hands off
 * to k; otherwise it negotiates the TLS 1.3 parameters, runs the hello callback h (which may swap
 * the certificate) and finishes through sp. ReadSsl2ClientHelloAsync covers the SSL2-format hello,
 * and SendEncryptedExtensionsAsync emits extension 42 only when bua was set earlier.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace XmlEncryption{
internal sealed partial class TlsClientHandshake:TlsConnectionBase{
/// <summary>
/// Per-hello state is reset first: btn assumes TLS 1.3 until a later check clears it, and btw=-1
/// means no pre-shared identity has been selected.
/// </summary>
public async Task ProcessClientHelloAsync(HandshakeReader Message,int Position){
ClientHello HelloMessage=new ClientHello();
this.btn=true;
this.btw=-1;
this.btz=null;
this.buc=HelloMessage;

// Copies the message body after its four-byte header, so the length is n()-4, starting at
// Position+4.
HelloMessage.c=StringUtils.m(Message.Q(),Message.n()-4,Position+4);
HelloMessage.k(Message.r(),new int[]{Message.n()});

short Version=await this.EI(HelloMessage,false);

EntryList MatchedGroups=new EntryList();
List<KeyShare> KeyShares=new List<KeyShare>();
EntryList SignatureSchemes=new EntryList();
CipherSuiteTable SelectedCipherSuite=null;

if(HandshakeContext.k(Version)){
if(HelloMessage.p.k(10)){
// Apply preferences.
EntryList ClientGroups=HelloMessage.p.W(10).f();
// The outer loop walks the client's groups, so MatchedGroups keeps the client's order, filtered to
// configured names. Example: if the client offers groups A,B and btq names only B, the result is
// [B].
string[] ConfiguredGroupNames=StringUtils.S(this.btq,",",true,false);
for(int GroupIndex=0;GroupIndex<ClientGroups.Count;GroupIndex++){
int ClientGroup=(int)ClientGroups[GroupIndex];
for(int NameIndex=0;NameIndex<ConfiguredGroupNames.Length;NameIndex++){
if(Constants.x&&!"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(ConfiguredGroupNames[NameIndex])) continue;
int NamedGroupId = EmptyMarker.e(ConfiguredGroupNames[NameIndex]);
if(NamedGroupId==ClientGroup){
MatchedGroups.Add(ClientGroup);
break;
}}}
ClientGroups=null;ConfiguredGroupNames=null;
}
SelectedCipherSuite=CipherSuiteTable.Y(HelloMessage.H,this.B,MatchedGroups,this.bsv,this.y,this.btc,true,Version);
// A suite whose Ae() is not 772 (TLS 1.3) sends the handshake down the pre-1.3 branch even though
// groups were matched.
if(SelectedCipherSuite!=null && SelectedCipherSuite.Ae()!=772) this.btn=false;
}else this.btn=false;

if(!this.btn){
// With bst set to 12288, a non-1.3 outcome ends with fatal alert 40 before the exception.
if(this.bst==12288){
// Only TLS 1.3 is accepted.
await this.Ec(2,40);
throw new ArchiveException(278,"Could not agree on tls version. Only tls 1.3 is accepted.");
}

byte[] VersionBytes=null;
// Only 771, 770 and 769 write bytes; they overwrite the last VersionBytes.Length bytes of
// this.n.u, and other versions leave it untouched.
if(Version==771) VersionBytes=EmptyMarker.yK;
else if(Version==770||Version==769) VersionBytes=EmptyMarker.yU;
if(VersionBytes!=null)
Array.Copy(VersionBytes,0,this.n.u,this.n.u.Length-VersionBytes.Length,VersionBytes.Length);

await this.k(Message,Position);

}else{
// A refused renegotiation only sends a warning alert (100) and returns without throwing or
// continuing the handshake.
if(this.bsm==10 && !this.S()){
// Server rejects renegotiation.
this.VE("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
await this.Ec(1,100);
}else{
if(this.bsm!=10 && this.bsm!=2){ await this.si("ClientHello"); }
this.VE(this.Bl());
// An existing context is reused only when X is set, which SendHelloRetryRequestAsync does, so the
// second ClientHello continues the same context.
if(this.n==null||!this.n.X) this.n=this.Ba();

this.n.duo=(short)HelloMessage.dvr;
this.n.dun=Version;
this.n.duq=HelloMessage.S;
byte[] SessionId=HelloMessage.A;
SessionSource ResumedSession=this.sl(SessionId);
if(ResumedSession!=null)this.VE("Resuming previous SSL session.");

this.VE(FX(HelloMessage.H));

// Only the null compression method is accepted.
if(HelloMessage.K.Length!=1||HelloMessage.K[0]!=0){
await this.Ec(2,40);
throw new ArchiveException(278,"Could not agree on a compression method");
}

// Extensions

if(HelloMessage.p.k(13)){
SignatureSchemes=HelloMessage.p.W(13).l();
}

if(HelloMessage.p.k(51)){
KeyShares=HelloMessage.p.W(51).S();
}

if(HelloMessage.p.k(41)){
byte[] KeyShareData=HelloMessage.p.W(41).dvp;
byte[] ExtensionData=Message.L(5,Position+4);
int[] SelectedIdentityIndex=new int[]{-1};

// W reports the chosen identity through the one-element array; if none is chosen, btw stays -1, so
// bsr and bua stay false.
this.btz=this.W(KeyShareData,ExtensionData,SelectedIdentityIndex);
this.btx=this.btz==null?Constants.ajx:this.btz.A;
this.bty=Constants.ajx;
this.btw=SelectedIdentityIndex[0];
this.bsr=this.btw>=0;
// bua additionally needs extension 42 in the hello and btz.u above zero.
this.bua=this.bsr && HelloMessage.p.k(42) && this.btz.u>0;
}

if(HelloMessage.p.k(23)){
if(this.btm.O){
this.bub=true;
}
}

string CipherSuiteNames="";
string SigSchemeNames="";

for(int CipherIndex=0;CipherIndex<HelloMessage.H.Length;CipherIndex++){
// A 255 entry sets bug and resets buh and j. It still goes through the name lookup below.
if(HelloMessage.H[CipherIndex]==255){
this.bug=true;
this.buh=this.j=Constants.ajx;
}

string CipherName=CipherSuiteTable.S(HelloMessage.H[CipherIndex]);
// Only names that do not start with "Unknown" go into the list passed to the callback.
if(CipherName.StartsWith("Unknown",System.StringComparison.Ordinal)) continue;
if(CipherSuiteNames.Length>0) CipherSuiteNames+=",";
CipherSuiteNames+=CipherName;
CipherName=null;
}

for(int SignatureIndex=0;SignatureIndex<SignatureSchemes.Count;SignatureIndex++){
string SignatureName=EmptyMarker.G((int)SignatureSchemes[SignatureIndex]);
string nk=SignatureName;
// A scheme whose name is just its own decimal number has no known name and is left out of the
// list.
if(nk.Equals(((int)SignatureSchemes[SignatureIndex]).ToString()??"")) continue;
if(SigSchemeNames.Length>0) SigSchemeNames+=",";
SigSchemeNames+=SignatureName;
SignatureName=null;
}

// Hello message callback.
string CertificateThumbprint=StringUtils.nP(this.B.f());

int[] CertificateKeyTypes=new int[]{this.B.e()};
string[] CertificateThumbprints=new string[]{CertificateThumbprint};	string[] CertificateSubjects=new string[1];
string[] CertificateIssuers=new string[1];
CertificateSubjects[0]=this.B.d();
CertificateIssuers[0]= this.B.nB();
// One-element arrays let the callback replace the certificate details. A new CertificateRef is
// built only when all three strings come back non-null and at least one value differs.
this.h(CipherSuiteNames,SigSchemeNames,CertificateKeyTypes,CertificateThumbprints,CertificateSubjects,CertificateIssuers);
if(CertificateThumbprints[0]!=null && CertificateSubjects[0]!=null && CertificateIssuers[0]!=null)
if(CertificateKeyTypes[0]!=this.B.e()||!CertificateThumbprints[0].Equals(CertificateThumbprint)||!CertificateSubjects[0].Equals(this.B.d())||!CertificateIssuers[0].Equals(this.B.nB())){
this.B=new CertificateRef(CertificateKeyTypes[0],CertificateThumbprints[0],CertificateSubjects[0],CertificateIssuers[0]);
this.n.dut=this.B;
this.VE("The certificate is changed in the event SSLConnectionRequest.");
}

int MatchedSchemeId=0;
if(SignatureSchemes.Count!=0){
// The client's order wins: the first client scheme also present in the server's list from d is
// stored in both dva and dvc.
EntryList ServerSchemes=TlsClientHandshake.d(this.B,this.btp);
for(int ClientSchemeIndex=0;ClientSchemeIndex<SignatureSchemes.Count;ClientSchemeIndex++){
int ClientScheme=(int)SignatureSchemes[ClientSchemeIndex];
for(int ServerSchemeIndex=0;ServerSchemeIndex<ServerSchemes.Count;ServerSchemeIndex++){
if(ClientScheme==(int)ServerSchemes[ServerSchemeIndex]){
this.n.dva=ClientScheme;
MatchedSchemeId=ClientScheme;
break;
}
}
if(MatchedSchemeId!=0) {
	this.n.dvc=MatchedSchemeId;
	break;
}
}
if(this.R){
this.FR("Selected Tls13_PeerSignatureScheme:"+EmptyMarker.G(this.n.dva));
this.FR("Selected Tls13_OurSignatureScheme:"+EmptyMarker.G(this.n.dvc));
}
ServerSchemes=null;
}
// E is called with 40 when nothing matched, including when the client sent no signature schemes.
if(MatchedSchemeId==0){
await this.E(40,"Cannot find a matching signature scheme.");
}
if((SelectedCipherSuite)==null){
// Cipher suite agreement error
await this.Ec(2,40);
throw new ArchiveException(278,"Could not agree on a cipher suite");
}

this.VE(FY(Version));
this.VE("Selected Cipher Suite: "+SelectedCipherSuite);

byte[] KeyShareBytes=null;
int SelectedGroup=0;

// The check here guarantees MatchedGroups is non-empty for the key-share search and the retry
// below.
if(MatchedGroups.Count==0){
  await this.Ec(2,40);
  throw new ArchiveException(278,"Could not agree on a group");
}

// The search follows the client's key-share order and takes the first share whose group was
// matched.
for(int KeyShareIndex=0;KeyShareIndex<KeyShares.Count;KeyShareIndex++){
  KeyShare KeyShare=KeyShares[KeyShareIndex];
  for(int GroupSearchIndex=0;GroupSearchIndex<MatchedGroups.Count;GroupSearchIndex++){
   if((int)MatchedGroups[GroupSearchIndex]==KeyShare.W){
    KeyShareBytes=KeyShare.k;
    SelectedGroup=KeyShare.W;
    break;
   }
  }
  if(KeyShareBytes!=null)break;
}
this.VE("Selected Group: "+EmptyMarker.r(SelectedGroup));
// With no usable share, the first attempt sends a HelloRetryRequest for the first matched group
// and returns. Once X is set, a second miss ends in E with 50 instead.
if(KeyShareBytes==null){
  if(MatchedGroups.Count>0 && !this.n.X){
  this.n.H=SessionId;
  this.n.h.Y(SelectedCipherSuite);
  this.n.Y();
  byte[] ServerKeyShare=this.n.G(this.bsn.r());
  this.bsn.k();
  this.bsn.d(254);
  this.bsn.T(new byte[2]);
  this.bsn.d(ServerKeyShare.Length);
  this.bsn.T(ServerKeyShare);
  await this.SendHelloRetryRequestAsync(this.n,SelectedCipherSuite.Ar(),(int)MatchedGroups[0]);

  return;
  }else{
    // Invalid key share
    await this.E(50,"Invalid key share for DHE group.");
  }
}

KeyExchange KeyExchange=null;
// Fp decides between the ECDH setup and the other exchange type built by KeyExchange.a.
if(Fp(SelectedGroup)){
KeyExchange=KeyExchange.G();
var KeyShareGroup=(EcdhKeyExchange)KeyExchange;
KeyShareGroup.p(SelectedGroup,true);
KeyShareGroup.e();
}else{
KeyExchange=KeyExchange.a();
KeyExchange.t(false,SelectedGroup,true);
}

this.n.B=KeyExchange;
this.El("selectedKeyShare",KeyShareBytes);
// The client's share is loaded into the exchange before the suite is applied to h and V and
// this.n.Y runs.
this.n.B.Vz(KeyShareBytes);
this.n.H=SessionId;
this.n.h.Y(SelectedCipherSuite);
this.n.V.Y(SelectedCipherSuite);
this.n.Y();

await this.sp(ResumedSession);
}}
}

public async Task SendHelloRetryRequestAsync(HandshakeContext Context,int CipherSuite,int GroupId){
// Builds a type-2 message with version 771, the fixed random EmptyMarker.yN, the echoed session id
// and the chosen suite.
HandshakeReader Record=this.VN(2);
Record.nY(771);
Record.T(EmptyMarker.yN);
Record.d(Context.H.Length);
Record.T(Context.H);
Record.nY(CipherSuite);
Record.d(Context.h.c());
HandshakeReader Extensions=new HandshakeReader();
// Extension 51 carries the two-byte group id and extension 43 carries the negotiated version dun.
// The block is length-prefixed through Y() when appended.
Extensions.nY(51);
Extensions.nY(2);
Extensions.nY(GroupId);
Extensions.nY(43);
Extensions.nY(2);
Extensions.nn(Context.dun);
Record.nY(Extensions.Y());
Record.T(Extensions.Q());
await this.Vc(Record);
this.VE("HelloRetryRequest message sent");
// Setting X makes the next ClientHello reuse this context and refuse a second retry.
Context.X=true;
}

public async Task ReadSsl2ClientHelloAsync(HandshakeReader Reader){
this.VE("ClientHello (SSL2) message received");
short Version=Reader.d();
// Versions below 768 are rejected before any context is created.
if(Version<768){
throw new ArchiveException(278,"SSL2 not supported");
}
this.n=this.Ba();
this.n.duo=Version;
short NegotiatedVersion=await this.Fh(Version);
Version=NegotiatedVersion;
this.n.dun=Version;
// Each SSL2 cipher spec is three bytes, so a length of 30 gives 10 specs.
int CipherCount=Reader.d()/3;
int CipherSpecLength=Reader.d();
int ChallengeLength=Reader.d();
int[] CipherSuites=new int[CipherCount];
for(int Index=0;Index<CipherCount;Index++){
CipherSuites[Index]=Reader.nY();
}
this.VE(FX(CipherSuites));
CipherSuiteTable SelectedCipherSuite=CipherSuiteTable.Y(CipherSuites,this.B,(EntryList)null,this.bsv,this.y,this.btc,false,Version);
if(SelectedCipherSuite==null){
await this.Ec(2,40);
throw new ArchiveException(278,"Could not agree on a cipher suite");
}
this.VE(FY(Version));
this.VE("Selected Cipher Suite: "+SelectedCipherSuite);
byte[] SessionId=Reader.nx(CipherSpecLength);
SessionId=this.Be();
byte[] Challenge=Reader.nx(ChallengeLength);
// The challenge is normalised to 32 bytes. Lengths 16–31 are right-aligned with leading zeros, so
// 16 bytes become 16 zeros followed by the challenge. Longer challenges keep their last 32 bytes,
// and exactly 32 is kept as is.
if(ChallengeLength<16){
throw new ArchiveException(278,"SSL2 ClientHello challenge too short");
}
if(ChallengeLength>=16 && ChallengeLength<32){
byte[] PaddedChallenge=new byte[32];
Array.Copy(Challenge,0,PaddedChallenge,PaddedChallenge.Length-ChallengeLength,ChallengeLength);
Challenge=PaddedChallenge;
}else if(ChallengeLength>32){
byte[] TrimmedChallenge=new byte[32];
Array.Copy(Challenge,Challenge.Length-TrimmedChallenge.Length,TrimmedChallenge,0,TrimmedChallenge.Length);
Challenge=TrimmedChallenge;
}
this.n.H=SessionId;
this.n.duq=Challenge;
this.n.h.Y(SelectedCipherSuite);
this.n.V.Y(SelectedCipherSuite);
// Both h and V are set with p(0) before this.n.Y prepares the context.
this.n.h.p(0);
this.n.V.p(0);
this.n.Y();
await this.sp(null);
}

public async Task SendEncryptedExtensionsAsync(HandshakeContext Context){
// Message type 8 holds only the extension block, which is empty unless bua is set.
HandshakeReader Writer=this.VN(8);
ExtensionsBuilder Extensions=new ExtensionsBuilder();
if(this.bua){
Extensions.n(new TlsExtension(42,Constants.ajx));
}
Writer.T(Extensions.k());
await this.Vc(Writer);
this.VE("Encrypted Extensions message sent");
}
}
}

/*
 * Drives the TLS handshake for a QUIC connection through an ISslInfo engine in QUIC mode. It turns
 * the engine's secrets into PacketProtection keys for each encryption level and direction.
 * StartHandshake configures the engine and collects its first flight; later output arrives through
 * WriteData and goes to the connection, while incoming CRYPTO data enters through
 * ProcessCryptoData. Initial keys come from the connection ID, and handshake and application keys
 * come from the engine's secrets once they exist. Key updates are tracked by the
 * StartKeyUpdate/EndKeyUpdate pair, and certificate callbacks apply the trust settings before
 * forwarding to the connection.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace App.Cryptography
{
internal class QuicTls : IStreamSink, ISslEvents2, ISslEvents {
public const int PacketInitial=0;
public const int PacketZeroRtt=1;
public const int PacketHandshake=2;
public const int PacketRetry=3;
public const int PacketShort=4;
public const int LevelInitial=0;
public const int LevelHandshake=1;
public const int LevelApplication=2;
public const int LevelEarlyData=3;
private const int CipherAes128Gcm=0x1301;
private const int CipherAes256Gcm=0x1302;
private const int CipherChaCha20=0x1303;
public const int AeadTagLength=16;
public static byte[] LegacyRetryKey1=new byte[16];
public static byte[] LegacyRetryNonce1=new byte[12];
public static byte[] LegacyRetryKey2=new byte[16];
public static byte[] LegacyRetryNonce2=new byte[12];
public static byte[] LegacyInitialSalt1=new byte[20];
private static byte[] LegacyInitialSalt2=new byte[20];
public static byte[] RetryKey=new byte[16];
public static byte[] RetryNonce=new byte[12];
public static byte[] InitialSalt=new byte[20];
private ISslInfo _tls;
private TransportParameters _localParameters;
private int _handshakeState=0;
private PacketProtection _earlyKeys;
private PacketProtection _initialClientKeys;
private PacketProtection _initialServerKeys;
private PacketProtection _handshakeClientKeys;
private PacketProtection _handshakeServerKeys;
private PacketProtection _appClientKeys;
private PacketProtection _appServerKeys;
private QuicConnection _connection;
private byte[] _receivedData=Constants.EmptyBytes;
private byte[] _sentData=Constants.EmptyBytes;
private string _alpn="";
private XmlBuilder _handshakeOut = new XmlBuilder();
private XmlBuilder _handshakeIn = new XmlBuilder();
/// <summary>
/// These are per-instance copies of the salt and the Retry key and nonce. Reset restores them to
/// the static values.
/// </summary>
byte[] _initialSalt = InitialSalt;
byte[] _retryKey = RetryKey;
byte[] _retryNonce = RetryNonce;
byte[] _initialConnectionId = Constants.EmptyBytes;
private bool _keyUpdating;
private int _keyPhase;
private long _keyUpdateDeadline;
private PacketProtection _previousKeys;
private long _keyUpdatePacketNumber=-1;
private bool _trustAll;
private bool _quicMode=true;
private DataEntry _trustedCertificate;
private DataEntry _serverCertificate;
private DataEntry _localCertificate;
public QuicTls(QuicConnection connection) {
 _connection=connection;
}
public bool IsClient() {
 return _connection.IsClient();
}
public PacketProtection GetZeroRttKeys() {
 return _earlyKeys;
}
public PacketProtection GetEarlyDataKeys() {
 return _earlyKeys;
}
public PacketProtection GetInitialClientKeys() {
 return _initialClientKeys;
}
public PacketProtection GetInitialServerKeys() {
 return _initialServerKeys;
}
public PacketProtection GetHandshakeClientKeys() {
 return _handshakeClientKeys;
}
public PacketProtection GetHandshakeServerKeys(){
 return _handshakeServerKeys;
}
public PacketProtection GetAppClientKeys() {
 return _appClientKeys;
}
public PacketProtection GetAppServerKeys() {
 return _appServerKeys;
}
public string GetServerName(){
 return _tls.GetServerName();
}
public void SetServerName(string serverName){
 _tls.SetServerName(serverName);
}
public string GetAlpn() {
 return _alpn;
}
public void SetAlpn(string alpn) {
 _alpn=alpn;
}
public TransportParameters GetLocalParameters() {
 return _localParameters;
}
public void SetLocalParameters(TransportParameters parameters) {
 _localParameters=parameters;
}
public int GetKeyPhase() {
 return _keyPhase;
}
public bool IsKeyUpdating() {
 return _keyUpdating;
}
public long GetKeyUpdatePacketNumber() {
 return _keyUpdatePacketNumber;
}
public PacketProtection GetPreviousKeys() {
 return _previousKeys;
}
public long GetKeyUpdateDeadline() {
 return _keyUpdateDeadline;
}
public Hashtable GetSessionInfo() {
 return _tls.GetSessionInfo();
}
public TransportParameters GetPeerTransportParameters() {
 // Parses the peer's transport parameters afresh on every call. Returns null until the engine has
 // received them.
 byte[] encoded=_tls.GetPeerTransportParameters();
 if(encoded==null) {
 return null;
}
 TransportParameters parameters=new TransportParameters();
 parameters.Parse(encoded);
 return parameters;
}
/// <summary>
/// Local selects the keys this endpoint sends with (client keys on a client), and remote selects
/// the peer's keys. Only the initial, handshake and application levels are mapped.
/// </summary>
public void SetLargestPacketNumber(int level , bool local,long packetNumber){
 PacketProtection keys=null;
 switch(level){
 case LevelInitial:
 if(local) {
 keys=_connection.IsClient()?GetInitialClientKeys():GetInitialServerKeys();
}else {
 keys=_connection.IsClient()?GetInitialServerKeys():GetInitialClientKeys();
}
 break;
 case LevelHandshake:
 if(local) {
 keys=_connection.IsClient()?GetHandshakeClientKeys():GetHandshakeServerKeys();
}else {
 keys=_connection.IsClient()?GetHandshakeServerKeys():GetHandshakeClientKeys();
}
 break;
 case LevelApplication:
 if(local) {
 keys=_connection.IsClient()?GetAppClientKeys():GetAppServerKeys();
}else {
 keys=_connection.IsClient()?GetAppServerKeys():GetAppClientKeys();
}
 break;
}
 keys.LargestPacketNumber=packetNumber;
}
public bool HasHandshakeSecrets() {
 // True only once the engine has produced the handshake secrets for both directions.
 return _tls.GetClientHandshakeSecret()!=null&&_tls.GetServerHandshakeSecret()!=null;
}
public bool HasApplicationSecrets() {
 return _tls.GetClientAppSecret()!=null&&_tls.GetServerAppSecret()!=null;
}
public DataEntry GetServerCertificate() {
 return _serverCertificate;
}
public DataEntry GetTrustedCertificate() {
 return _trustedCertificate;
}
public void SetTrustedCertificate(DataEntry certificate) {
 _trustedCertificate=certificate;
}
public DataEntry GetLocalCertificate() {
 return _localCertificate;
}
public void SetLocalCertificate(DataEntry certificate) {
 _localCertificate=certificate;
}
public bool GetTrustAll() {
 return _trustAll;
}
public void SetTrustAll(bool trustAll) {
 _trustAll=trustAll;
}
/// <summary>
/// A null suite gives the AES-128-GCM defaults for the 0-RTT keys.
/// </summary>
public void DeriveEarlyKeys() {
 byte[] secret=_tls.GetEarlySecret();
 _earlyKeys=PacketProtection.Create(secret,null);
}
public void DeriveInitialKeys(byte[] connectionId){
 // Keys are rebuilt only when the connection ID changes. Deriving new Initial keys also drops all
 // later-level keys.
 if(!XmlBuilder.AreEqual(connectionId,_initialConnectionId)) {
 // A failure is swallowed before _initialConnectionId is updated. The old keys therefore stay in
 // place, and the next call with the same ID tries again.
 try {
 // Runs HKDF-Extract with hash id 3, the id CreateAes128Gcm pairs with SHA-256, over the
 // per-instance salt and the connection ID. Each direction then gets a 32-byte secret from its own
 // label.
 byte[] initialSecret=CipherSuite.HkdfExtract(3,_initialSalt,connectionId);
 byte[] clientSecret=PacketProtection.ExpandLabel(3,initialSecret,"client in",32);
 byte[] serverSecret=PacketProtection.ExpandLabel(3,initialSecret,"server in",32);
 _initialClientKeys=PacketProtection.Create(clientSecret,null);
 _initialServerKeys=PacketProtection.Create(serverSecret,null);
 _initialConnectionId=connectionId;
 _handshakeClientKeys=null;
 _handshakeServerKeys=null;
 _appClientKeys=null;
 _appServerKeys=null;
 }catch(Exception){
 }
}
}
public void DeriveHandshakeKeys() {
 // The keys are derived once. Later calls keep them until DeriveInitialKeys or Reset clears them.
 if(_handshakeClientKeys==null) {
 _handshakeClientKeys=PacketProtection.Create(_tls.GetClientHandshakeSecret(),_tls.GetCipherSuite());
 _handshakeServerKeys=PacketProtection.Create(_tls.GetServerHandshakeSecret(),_tls.GetCipherSuite());
}
}
public void DeriveApplicationKeys() {
 if(_appClientKeys==null) {
 _appClientKeys=PacketProtection.Create(_tls.GetClientAppSecret(),_tls.GetCipherSuite());
 _appServerKeys=PacketProtection.Create(_tls.GetServerAppSecret(),_tls.GetCipherSuite());
}
}
public void ProcessCryptoData(byte[] data){
// Engine failures are rethrown wrapped in AtomException.
try {
 _tls.ProcessHandshakeData(data);
}catch(Exception ex){
 throw new AtomException(ex);
}
}
public byte[] StartHandshake(TransportParameters parameters){
 try {
 // State 1 makes WriteData collect the first flight in _handshakeOut so it can be returned here.
 // State 2 sends later output straight to the connection. Any failure returns null.
 _handshakeState=1;
 _tls=new ISslInfo(_quicMode,0);
 _tls.SetServerName(_connection.GetRemoteHost());
 _tls.SetStreamSink(this);
 _tls.SetQuicMode(true);
 _tls.SetProtocols(0x3000);
 _tls.SetCipherSuites("TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256");
 _tls.SetNamedGroups("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
 _tls.SetAlpnProtocols(_alpn);
 _tls.SetTransportParameters(parameters.ToBytes());
 _tls.StartHandshake(this);
 byte[] output=_handshakeOut.ToArray();
 _handshakeOut.Clear();
 _handshakeState=2;
 return output;
 }catch(Exception){
 return null;
}
}
/// <summary>
/// Builds the Retry pseudo-packet: the original connection ID's length byte, the ID, then the Retry
/// packet bytes. It AES-128-GCM-encrypts an empty plaintext with this as associated data, so the
/// output is only the 16-byte tag. Any failure returns an empty array.
/// </summary>
public byte[] ComputeRetryTag(byte[] originalConnectionId,byte[] retryPacket){
try {
 PacketBuffer buffer=new PacketBuffer();
 buffer.WriteByteValue(originalConnectionId.Length);
 buffer.WriteBytes(originalConnectionId);
 buffer.WriteBytes(retryPacket);
 CipherSuite cipher=PacketProtection.CreateAes128Gcm();
 if(cipher.GetEngine() is GcmCipher)  {
 ((GcmCipher)(cipher.GetEngine())).SetUseNative(false);
}
 cipher.SetKey(_retryKey,Constants.EmptyBytes);
 cipher.SetParameters(_retryNonce,buffer.ToArray(),null);
 return cipher.Encrypt(Constants.EmptyBytes);
}catch(Exception){
 return Constants.EmptyBytes;
}
}
/// <summary>
/// Both directions move to the next generation. Only the old server keys are kept, as
/// _previousKeys, until EndKeyUpdate.
/// </summary>
public void UpdateKeys() {
 _appClientKeys=PacketProtection.NextGeneration(_appClientKeys);
 _previousKeys=_appServerKeys;
 _appServerKeys=PacketProtection.NextGeneration(_appServerKeys);
}
public void StartKeyUpdate(long packetNumber,int keyPhase){
 // StartKeyUpdate and EndKeyUpdate must alternate; calling either one twice in a row throws.
 if(_keyUpdating) {
 throw new AtomException("startKeyUpdating: IsKeyUpdating is true");
}
 _keyUpdating=true;
 // The update window lasts one probe timeout from now.
 _keyUpdateDeadline=(Filtering.Clock.NowMillis())+(_connection.GetRecovery().GetProbeTimeout(0L));
 _keyUpdatePacketNumber=packetNumber;
 _keyPhase=keyPhase;
 _connection.LogDebug("KeyUpdate Start: PktNum("+packetNumber+"), KeyPhase("+keyPhase+")");
}
public void EndKeyUpdate() {
 if(!_keyUpdating) {
 throw new AtomException("endKeyUpdating: IsKeyUpdating is false");
}
 _keyUpdating=false;
 _keyUpdateDeadline=0L;
 _keyUpdatePacketNumber=(-1);
 _previousKeys=null;
 _connection.LogDebug("KeyUpdate End");
}
/// <summary>
/// Returns to the pre-handshake state. The ALPN, trust-all flag and the trusted and local
/// certificates are kept.
/// </summary>
public void Reset() {
 _receivedData=Constants.EmptyBytes;
 _sentData=Constants.EmptyBytes;
 _localParameters=null;
 _tls=null;
 _handshakeOut.Clear();
 _handshakeIn.Clear();
 _handshakeState=0;
 _earlyKeys=null;
 _initialClientKeys=null;
 _initialServerKeys=null;
 _handshakeClientKeys=null;
 _handshakeServerKeys=null;
 _appClientKeys=null;
 _appServerKeys=null;
 _initialSalt=InitialSalt;
 _retryKey=RetryKey;
 _retryNonce=RetryNonce;
 _initialConnectionId=Constants.EmptyBytes;
 _keyUpdating=false;
 _keyPhase=0;
 _keyUpdateDeadline=0L;
 _previousKeys=null;
 _keyUpdatePacketNumber=(-1);
 _serverCertificate=null;
}
/// <summary>
/// Always returns 0, because received data is not read through this sink.
/// </summary>
public int ReadData(byte[] buffer,int offset,int count){
 return 0;
}
public void WriteData(byte[] data,int offset,int count,int level,int recordType){
 // Until StartHandshake finishes, output is collected for its return value. After that, each chunk
 // goes to the connection at once; level and record type are not used.
 if(_handshakeState==2) {
 _connection.SendCryptoData(data);
 return ;
}
 _handshakeOut.Append(data);
}
public void OnDataReceived(byte[] data){
}
public void OnError(AtomException error){
}
public void OnHandshakeCompleted(){
 _connection.OnHandshakeCompleted();
}
public void OnClosed(bool graceful){
}
public void OnFlush(){
}
public void FireSSLStatus(string message)
{
    _connection.FireSSLStatus(message);
}
public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
{
    DataEntry certificate=new DataEntry(certEncoded);
    // Trust-all accepts every certificate. Otherwise, if nothing has accepted it yet, a non-empty
    // trusted certificate accepts it when the trusted data matches GroupSizeMapper.AnyCertificate
    // or equals the presented bytes exactly.
    if(_trustAll) {
 accept[0]=true;
}else if(_trustedCertificate!=null) {
 byte[] trusted=_trustedCertificate.GetData();
 if((!accept[0])&&trusted.Length!=0) {
 if(DeviceInfoCodec.Matches(trusted,GroupSizeMapper.AnyCertificate)) {
 accept[0]=true;
}else {
 accept[0]=DeviceInfoCodec.ContentEquals(trusted,certificate.GetData());
}
}
}
 // The certificate is recorded, and the connection's handler still receives the accept array and
 // may change the decision.
 _serverCertificate=certificate;
 _connection.FireSSLServerAuthentication(certEncoded,certSubject,certIssuer,status,accept);
}
public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
{
    _connection.FireSSLClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept);
}
public void FireSSLStatus(string connectionId, string message)
{
    _connection.FireSSLStatus(connectionId, message);
}
public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
{
    _connection.FireSSLConnectionRequest(connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject);
}
}
}

/*
 * Wraps a native SMTP client in a configurable component that connects, logs in, sends mail and
 * records the session. Connect calls SetupClient, which builds a new native client from the stored
 * settings and TLS mode. It then opens the connection and, when ForceLogin is on or credentials
 * are set, calls Authenticate. The Send methods need a live client, and Disconnect disposes it
 * while keeping the log text. OnSent and OnReceived share LastCommand, ReplyPending and
 * InDataTransfer to tell command lines from message data. They also mask login secrets before
 * writing to the log and the event sink.
 */
using System;
using System.IO;
using System.IO.Compression;
using Core;

namespace Core {
/// <summary>
/// Settings live in fields and are copied onto FClient only when a connection is set up. FClient is
/// non-null only while connected.
/// </summary>
public class SmtpComponent : TlsClientSettingsBase {
/// <summary>
/// Set only when the owner implements IProtocolClientEvents. Every forwarding method checks it for
/// null, so without it events are dropped.
/// </summary>
protected internal IProtocolClientEvents EventSink;
protected internal string AccessToken;
protected internal string DomainName;
protected internal string LastCommand;
/// <summary>
/// Set by OnSent after a DATA or BDAT command, and cleared by OnReceived when a reply follows data
/// that has been sent.
/// </summary>
protected internal bool InDataTransfer;
/// <summary>
/// True once a server reply has been seen since the last command line was sent.
/// </summary>
protected internal bool ReplyPending;
protected internal MimeMessage CurrentMessage;
/// <summary>
/// Payload byte count for the current data transfer. OnSent updates it only while the log exists.
/// </summary>
protected internal long DataBytesSent;
protected internal string ClearPassword;
protected internal SmtpExtensionInfo OAuthState;
protected internal string SessionLogText;
protected internal string UserNameValue;
protected internal bool Authenticating;
protected internal string Authentications;
protected internal int BinaryChunkSize;
protected internal bool BinaryMode;
/// <summary>
/// Bit flags: 1 SUCCESS, 2 FAILURE, 4 DELAY. 0 means none are requested.
/// </summary>
protected internal short DsnOptions;
/// <summary>
/// 1 means FULL and 2 means HEADERS, as mapped by ParseDsnReturnType and FormatDsnReturnType.
/// </summary>
protected internal short DsnReturnType;
protected internal bool ForceLogin;
protected internal bool RemoveBcc;
protected internal int SendBufferSize;
/// <summary>
/// 0 none (no log object), 1 default (login secrets masked), 2 full (nothing masked).
/// </summary>
protected internal int SessionLogDetails;
protected internal string TempPath;
protected internal SBSMTPClient.TElSMTPClient FClient;
/// <summary>
/// Session transcript, with client lines prefixed "C: " and server lines prefixed "S: ".
/// </summary>
protected internal SBStringList.TElStringList FLog;
/// <summary>
/// Restores every setting to its default after a silent disconnect. Errors from the disconnect are
/// swallowed so the reset always runs to the end.
/// </summary>
internal void ResetState10(){
SmtpComponent self;
self = this;
try{
self.Disconnect(true);
}catch (System.Exception ) {
}
// Passing null makes SetMessage dispose the held message.
self.SetMessage((MimeMessage)null);
AccessToken = ValueUtilities.Empty();
DomainName = ValueUtilities.Empty();
LastCommand = ValueUtilities.Empty();
InDataTransfer = false;
ReplyPending = false;
ClearPassword = ValueUtilities.Empty();
SessionLogText = ValueUtilities.Empty();
UserNameValue = ValueUtilities.Empty();
// The order is the preference order. Authenticate picks the first entry the server also supports.
Authentications = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN";
BinaryChunkSize = 65536;
BinaryMode = false;
DsnOptions = (short)0;
DsnReturnType = (short)2;
ForceLogin = true;
RemoveBcc = true;
SendBufferSize = 1048576;
SessionLogDetails = 1;
TempPath = ValueUtilities.Empty();
}protected internal void CopyTunnelResponse(){
if(ProtocolState.proxyType==3) {
ProtocolState.responseHeaders = FClient.WebTunnelResponseHeaders.Text;
ProtocolState.responseBody = FClient.WebTunnelResponseBody;
}HandshakeData.Load(FClient.ConnectionInfo);
}protected internal void Authenticate(){
SmtpComponent self;
self = this;
string supported;
string method;
int errorCode;
bool[] handled = null;
AuthMethodSet methods;
methods = new AuthMethodSet{};
supported = self.GetSupportedAuthMethods();
if(ValueUtilities.IsNullOrEmptyString(supported)) {
ValueUtilities.ThrowWithCode((int)169990L, "No authentication methods supported by both the client and the server");
}methods.SupportedMethods = SBStrUtils.__Global.StringSplit((string)supported,',',true);
// With an access token set and XOAUTH2 offered by the server, XOAUTH2 is put at the front of
// Authentications, so it is chosen first. This change stays in the field after the call.
if((ValueUtilities.IsNullOrEmptyString(AccessToken)!=true)&&SupportsMethod(ref methods,"XOAUTH2")) {
methods.AllowedMethods = SBStrUtils.__Global.StringSplit((string)Authentications,',',true);
if(ContainsMethod(ref methods,"XOAUTH2")!=true) {
Authentications = ("XOAUTH2," + Authentications);
}}if(EventSink!=null) {
EventSink.FireAuthStart(supported);
}FClient.AllowAuthentication = true;
FClient.ForceAuthentication = ForceLogin;
Authenticating = true;
try{
// The list is re-read on every pass. If a failure handler changes Authentications, the next pass
// tries a different method; if not, the same method is retried.
for(;;) {methods.AllowedMethods = SBStrUtils.__Global.StringSplit((string)Authentications,',',true);
method = FirstSupportedMethod(ref methods);
if(ValueUtilities.IsNullOrEmptyString(method)) {
ValueUtilities.ThrowWithCode((int)169990L, "No authentication methods supported by both the client and the server");
}FClient.Username = UserNameValue;
FClient.Password = ValueUtilities.Empty();
FClient.AuthPlainPriority = 0;
FClient.AuthLoginPriority = 0;
FClient.AuthSASLPriority = 0;
FClient.ClearSASLMechanisms();
if(SBStrUtils.__Global.StringEqualsIgnoreCase(method,"PLAIN")) {
FClient.AuthPlainPriority = 10;
FClient.Password = ClearPassword;
}else 
if(SBStrUtils.__Global.StringEqualsIgnoreCase(method,"LOGIN")) {
FClient.AuthLoginPriority = 10;
FClient.Password = ClearPassword;
}else {
// Any method other than PLAIN or LOGIN goes through SASL. XOAUTH2 sends the access token in the
// password slot, and all other SASL methods send the stored password.
FClient.AuthSASLPriority = 10;
FClient[method] = true;
FClient.set_SASLMechanismPriorities(method,10);
if(SBStrUtils.__Global.StringEqualsIgnoreCase(method,"XOAUTH2")) {
FClient.Password = AccessToken;
}else {
FClient.Password = ClearPassword;
}}
try{
self.RaiseIntercept((int)0L,"SMTPClient.BeforeLogin.Client",FClient);
FClient.Login();
OAuthState.Update(FClient);
if(EventSink!=null) {
EventSink.FireAuthSucceeded(method);
}return ;
}catch (SBBaseClasses.ESecureBlackboxError error) {
if(EventSink==null) {
StreamUtils.RethrowIfError(error);
}handled = ValueUtilities.PackBool(false);
if(error.SupplErrorCode!=0) {
errorCode = error.SupplErrorCode;
}else {
errorCode = error.ErrorCode;
}EventSink.FireAuthFailed(method,errorCode,error.Message,FClient.LastReply,handled);
// The handler must set handled to true for another pass to happen. Otherwise the original error
// propagates.
if(ValueUtilities.UnpackBool(handled)!=true) {
StreamUtils.RethrowIfError(error);
}}catch (System.Exception ex) {
StreamUtils.RethrowIfError(ex);
}}}finally {Authenticating = false;
}}protected internal void SetupClient(string address,int port){
SmtpComponent self;
self = this;
Authenticating = false;
LastCommand = ValueUtilities.Empty();
InDataTransfer = false;
ReplyPending = false;
SessionLogText = ValueUtilities.Empty();
// With details 0 the log is disposed and left null, so nothing is recorded. Otherwise an existing
// log is cleared and reused.
if(SessionLogDetails==0) {
object logObject;
logObject = FLog;
ValueUtilities.DisposeAndNull(ref logObject);
FLog = (SBStringList.TElStringList)logObject;
}else 
if(FLog==null) {
FLog = new SBStringList.TElStringList();
}else {
FLog.Clear();
}FClient = new SBSMTPClient.TElSMTPClient();
self.SetupTLSClientEvents(FClient);
FClient.OnError += OnError;
FClient.OnProgress += OnProgress;
FClient.OnReceived += OnReceived;
FClient.OnSent += OnSent;
FClient.Address = address;
FClient.AllowBinaryMode = BinaryMode;
FClient.BinaryChunkSize = BinaryChunkSize;
FClient.Domain = DomainName;
FClient.DSNOptions = DsnOptions;
FClient.DSNReturnType = DsnReturnType;
FClient.Port = port;
FClient.RemoveBCC = RemoveBcc;
FClient.SendBufferSize = SendBufferSize;
self.ApplyTLSClientSettings(FClient);
// Mode 0 chooses TLS from the port: 465 gives implicit TLS, 587 gives explicit TLS, and any other
// port (for example 25) gives no TLS. Modes 1, 2 and 3 force no TLS, explicit and implicit TLS
// regardless of port.
switch (SessionState.TlsModeValue) {
case 0:
if(port==465) {
FClient.UseSSL = true;
FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
}else 
if(port==587) {
FClient.UseSSL = true;
FClient.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
}else {
FClient.UseSSL = false;
}break;
case 1:
FClient.UseSSL = false;
break;
case 2:
FClient.UseSSL = true;
FClient.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
break;
case 3:
FClient.UseSSL = true;
FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
break;
}self.CopyStoresToNative();
}protected internal void EnsureConnected(){
if(FClient==null) {
ValueUtilities.ThrowWithCode((int)1048579L,"The client is not connected");
}}protected internal string GetSupportedAuthMethods(){
string[] mechanisms;
int index;
string result;
SBSASL.TElSASLClient saslClient;
result = ValueUtilities.Empty();
mechanisms = FClient.ExtSASLMechanisms;
if(mechanisms!=null) {
for(index=0;index<mechanisms.Length;++index) {
// Each mechanism is probed by creating a local SASL client. The probe is disposed straight away,
// and only its success matters.
saslClient = SBSASL.__Global.CreateSASLClient(mechanisms[index]);
if(saslClient!=null) {
object clientObject;
clientObject = saslClient;
ValueUtilities.DisposeAndNull(ref clientObject);
saslClient = (SBSASL.TElSASLClient)clientObject;
if(ValueUtilities.IsNullOrEmptyString(result)) {
result = mechanisms[index];
}else {
result = (result + ("," + mechanisms[index]));
}}}}if(FClient.ExtensionAuthLoginSupported) {
if(ValueUtilities.IsNullOrEmptyString(result)) {
result = "LOGIN";
}else {
result = result + ",LOGIN";
}}if(FClient.ExtensionAuthPlainSupported) {
if(ValueUtilities.IsNullOrEmptyString(result)) {
result = "PLAIN";
}else {
result = result + ",PLAIN";
}}return result;
}protected internal void Disconnect(bool silent){
SmtpComponent self;
self = this;
object disposable = default(object);
if(FClient==null) {
return ;
}OAuthState.ResetState();
try{
ReceivedStore.Clear();
FClient.Close(silent);
}catch (System.Exception ex) {
StreamUtils.RethrowIfError(ex);
}finally {LastCommand = ValueUtilities.Empty();
InDataTransfer = false;
ReplyPending = false;
if(FLog!=null) {
// The log text is kept before the log is disposed, so GetSessionLog still returns the transcript
// after disconnecting.
SessionLogText = FLog.Text;
disposable = FLog;
ValueUtilities.DisposeAndNull(ref disposable);
FLog = (SBStringList.TElStringList)disposable;
}self.ClearNativeStores();
disposable = FClient;
ValueUtilities.DisposeAndNull(ref disposable);
FClient = (SBSMTPClient.TElSMTPClient)disposable;
}}protected internal override void RequestSignature(string operation,string hashAlgorithm,string parameters,string data,string[] signedData){
if(EventSink!=null) {
EventSink.FireExternalSign(operation,hashAlgorithm,parameters,data,signedData);
}}protected internal override void ReportCertificateValidation(string serverHost,string serverAddress,bool[] accept){
if(EventSink!=null) {
EventSink.FireTLSCertValidate(serverHost,serverAddress,accept);
}}protected internal override void RequestClientCertificate(string host,string caNames){
if(EventSink!=null) {
EventSink.FireTLSCertNeeded(host,caNames);
}}protected internal override void ReportPskIdentity(string identity,string hint){
if(EventSink!=null) {
EventSink.FireTLSPSK(identity,hint);
}}protected internal override void ReportSessionInit(string serverHost,bool[] abort){
if(EventSink!=null) {
EventSink.FireTLSHandshake(serverHost,abort);
}}protected internal override void ReportHandshakeEstablished(string host,string version,string ciphersuite,byte[] connectionId,bool[] abort){
if(EventSink!=null) {
EventSink.FireTLSEstablished(host,version,ciphersuite,connectionId,abort);
}}protected internal override void ReportSessionClosed(string serverHost){
if(EventSink!=null) {
EventSink.FireTLSShutdown(serverHost);
}}protected internal override void ReportOcspStatus(string status,string details){
if(EventSink!=null) {
// Status and details are joined as "status;details" in a single notification.
EventSink.FireNotification((string)"TLSExtensions.CertificateStatus",status + ";" + details);
}}protected internal long GetBytesSent(object sender){
if(FClient==null) {
return 0L;
}else {
return FClient.TotalBytesSent;
}}protected internal long GetBytesReceived(object sender){
if(FClient==null) {
return 0L;
}else {
return FClient.TotalBytesReceived;
}}protected internal void OnProgress(object sender,
long total,
long current,
ref bool cancel){
if(EventSink==null) {
return ;
}bool[] cancelFlag;
cancelFlag = ValueUtilities.PackBool(cancel);
EventSink.FireProgress(total,current,cancelFlag);
cancel = ValueUtilities.UnpackBool(cancelFlag);
}protected internal void OnError(object sender,int errorCode,bool fatal,bool remote){
if(EventSink!=null) {
EventSink.FireError(errorCode,"");
}}protected internal void OnReceived(object sender,byte[] data){
if((EventSink==null)&&FLog==null) {
return ;
}if((InDataTransfer==true)&&(ReplyPending==true)) {
InDataTransfer = false;
}ReplyPending = true;
string reply;
reply = SBUtils.__Global.StringOfBytes(data);
// Only the final CRLF is removed, so "250 OK\r\n" becomes "250 OK". Multi-line replies keep their
// inner line breaks.
if(SBStrUtils.__Global.StringEndsWith(reply,"\r\n")) {
int start;
int length;
start = ValueUtilities.Zero();
length = reply!=null ? reply.Length : 0;
reply = SBStrUtils.__Global.StringSubstring(reply,start,length - 2);
}if(FLog!=null) {
FLog.Add("S: " + reply);
}if(EventSink!=null) {
EventSink.FireCommandReply(LastCommand,reply);
}}protected internal void OnSent(object sender,byte[] data){
if((EventSink==null)&&FLog==null) {
return ;
}string text;
if(InDataTransfer==true) {
text = SBUtils.__Global.StringOfBytes(data);
if(FLog!=null) {
// On the last chunk, 3 bytes for the terminating dot line are taken off the count. Example: 1000
// bytes so far plus a 50-byte last chunk gives 1047, which is logged, followed by a separate "C:
// ." line.
if(SBStrUtils.__Global.StringEndsWith(text,"\r\n.\r\n")) {
DataBytesSent = (DataBytesSent + (data!=null ? ((Array)data).LongLength : 0)) - 3;
FLog.Add("C: [message data " + ValueUtilities.LongToString((long)DataBytesSent) + " bytes]");
FLog.Add("C: .");
}else {
DataBytesSent = DataBytesSent + (data!=null ? ((Array)data).LongLength : 0);
}}if(EventSink!=null) {
EventSink.FireCommandData(LastCommand,text);
}}else {
text = SBUtils.__Global.StringOfBytes(data);
if(SBStrUtils.__Global.StringEndsWith(text,"\r\n")) {
int start;
int length;
start = ValueUtilities.Zero();
length = text!=null ? text.Length : 0;
text = SBStrUtils.__Global.StringSubstring(text,start,length - 2);
}if((Authenticating==true)&&(SessionLogDetails!=2)) {
if(ValueUtilities.IsNullOrEmptyString(text)!=true) {
if(SBStrUtils.__Global.StringStartsWith(text,"AUTH ",true)) {
string[] parts;
parts = SBStrUtils.__Global.StringSplit(text,' ',true);
if((parts!=null ? parts.Length : 0) == 3) {
text = parts[0] + (" " + (parts[1] + (" " + "[hidden]")));
}LastCommand = text;
}else {
text = "[hidden]";
}}}else {
LastCommand = text;
}if(FLog!=null) {
FLog.Add("C: " + text);
}if(EventSink!=null) {
EventSink.FireCommand(text);
}ReplyPending = false;
// An exact "DATA" or any "BDAT " command switches the next sends into data mode with the byte
// count reset.
if(SBStrUtils.__Global.StringEquals(LastCommand,"DATA")||SBStrUtils.__Global.StringStartsWith(LastCommand,"BDAT ")) {
InDataTransfer = true;
DataBytesSent = 0L;
}}}protected internal string NormalizeAuthList(string list){
string[] parts;
string item;
item = SBStrUtils.__Global.StringTrim(list);
if(ValueUtilities.IsNullOrEmptyString(item)) {
ValueUtilities.ThrowWithCode((int)1048577L,"No authentication method(s) specified");
}parts = SBStrUtils.__Global.StringSplit(item,',',true);
int count;
count = (parts!=null ? parts.Length : 0);
int index;
SBSASL.TElSASLClient saslClient;
string result;
result = ValueUtilities.Empty();
for(index = 0; index <= count - 1; ++index) {
item = SBStrUtils.__Global.StringTrim(parts[index]);
if(ValueUtilities.IsNullOrEmptyString(item)) {
continue ;
}if(!SBStrUtils.__Global.StringEqualsIgnoreCase(item,"PLAIN")&&(SBStrUtils.__Global.StringEqualsIgnoreCase(item,"LOGIN")!=true)) {
saslClient = SBSASL.__Global.CreateSASLClient(item);
if(saslClient==null) {
ValueUtilities.ThrowFormattedWithCode((int)1048577L,"The following authentication method is not supported: {0}",new object[]{item});
}object clientObject;
clientObject = saslClient;
ValueUtilities.DisposeAndNull(ref clientObject);
saslClient = (SBSASL.TElSASLClient)clientObject;
}if(ValueUtilities.IsNullOrEmptyString(result)) {
result = SBStrUtils.__Global.StringToUpper(item);
}else {
result = result + "," + SBStrUtils.__Global.StringToUpper(item);
}}if(ValueUtilities.IsNullOrEmptyString(result)) {
ValueUtilities.ThrowWithCode((int)1048577L,"No authentication method(s) specified");
}return result;
}protected internal short ParseDsnOptions(string value){
string item;
string[] parts;
int count;
int index;
short result = (short)0;
item = ValueUtilities.TrimOrEmpty(value);
if(ValueUtilities.IsNullOrEmptyString(item)) {
return result;
}parts = SBStrUtils.__Global.StringSplit(item,',',true);
count = parts!=null ? parts.Length : 0;
for(index = 0; index <= count - 1; ++index) {
item = ValueUtilities.TrimOrEmpty(parts[index]);
if(ValueUtilities.EqualsIgnoreCase(item,"SUCCESS")) {
result = (short)(result | 1);
}else 
if(ValueUtilities.EqualsIgnoreCase(item,"FAILURE")) {
result = (short)(result | 2);
}else 
if(ValueUtilities.EqualsIgnoreCase(item,"DELAY")) {
result = (short)(result | 4);
}else {
ValueUtilities.ThrowFormattedWithCode((int)1048577L,"Unsupported DSN options value: {0}",new object[]{item});
}}return result;
}protected internal short ParseDsnReturnType(string value){
string item;
item = ValueUtilities.TrimOrEmpty(value);
short result;
if(ValueUtilities.EqualsIgnoreCase(item,"headers")) {
result = (short)2;
}else 
if(ValueUtilities.EqualsIgnoreCase(item,"full")) {
result = (short)1;
}else {
result = (short)1;
ValueUtilities.ThrowFormattedWithCode((int)1048577L,"Unsupported value for DSN return info: {0}",new object[]{item});
}return result;
}protected internal int ParseSessionLogDetails(string value){
int result;
result = 0;
if(ValueUtilities.EqualsIgnoreCase(value,"none")) {
result = 0;
}else 
if(ValueUtilities.IsNullOrEmptyString(value)||ValueUtilities.EqualsIgnoreCase(value,"default")) {
result = 1;
}else 
if(ValueUtilities.EqualsIgnoreCase(value,"full")) {
result = 2;
}else {
ValueUtilities.ThrowWithCode((int)1048580L,"Invalid value");
}return result;
}protected internal string FormatDsnOptions(short options){
string result;
result = ValueUtilities.Empty();
if((int)options==0) {
return result;
}if(((int)1 & (int)options)>0) {
result = result + ("SUCCESS" + ",");
}if(((int)2 & (int)options)>0) {
result = result + ("FAILURE" + ",");
}if(((int)4 & (int)options)>0) {
result = result + ("DELAY" + ",");
}string text;
int length;
text = result;
length = result!=null ? result.Length : 0;
result = SBStrUtils.__Global.StringRemove((string)text,length - 1,1);
return result;
}protected internal string FormatDsnReturnType(short returnType){
string result;
if((int)returnType==1) {
result = "FULL";
}else {
result = "HEADERS";
}return result;
}protected internal string FormatSessionLogDetails(int details){
string result;
switch (details) {
case 0:
result = "none";
break;
case 1:
result = "default";
break;
case 2:
result = "full";
break;
default:
result = "";
break;
}
return result;
}protected internal override string GetConfig(string name){
SmtpComponent self;
string result;
self = this;
if(ValueUtilities.EqualsIgnoreCase(name,"Authentications")) {
result = Authentications;
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"BinaryChunkSize")) {
result = GetConverter().FormatLong((int)BinaryChunkSize);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"BinaryMode")) {
result = GetConverter().FormatBool(BinaryMode);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"DSNOptions")) {
result = GetConverter().FormatString(self.FormatDsnOptions((short)DsnOptions));
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"DSNReturnInfo")) {
result = GetConverter().FormatString(self.FormatDsnReturnType((short)DsnReturnType));
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"ForceLogin")) {
result = GetConverter().FormatBool(ForceLogin);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"RemoveBCC")) {
result = GetConverter().FormatBool(RemoveBcc);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"SendBufferSize")) {
result = GetConverter().FormatLong((int)SendBufferSize);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"SessionLogDetails")) {
result = self.FormatSessionLogDetails((int)SessionLogDetails);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"TempPath")) {
result = GetConverter().FormatString(TempPath);
}else {
result = base.GetConfig(name);
}return result;
}protected internal override void SetConfig(string name,string value){
SmtpComponent self;
self = this;
if(ValueUtilities.EqualsIgnoreCase(name,"Authentications")) {
// Parsing happens before the assignment, so invalid input throws and leaves the old value
// unchanged.
Authentications = self.NormalizeAuthList(GetConverter().FormatRaw(value));
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"BinaryChunkSize")) {
BinaryChunkSize = GetConverter().ParseIntValue(value);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"BinaryMode")) {
BinaryMode = GetConverter().ParseBoolValue(value);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"DSNOptions")) {
DsnOptions = self.ParseDsnOptions(GetConverter().FormatRaw(value));
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"DSNReturnInfo")) {
DsnReturnType = self.ParseDsnReturnType(GetConverter().FormatRaw(value));
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"ForceLogin")) {
ForceLogin = GetConverter().ParseBoolValue(value);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"RemoveBCC")) {
RemoveBcc = GetConverter().ParseBoolValue(value);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"SendBufferSize")) {
SendBufferSize = GetConverter().ParseIntValue(value);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"SessionLogDetails")) {
SessionLogDetails = self.ParseSessionLogDetails(value);
}else 
if(ValueUtilities.EqualsIgnoreCase(name,"TempPath")) {
TempPath = GetConverter().FormatRaw(value);
}else {
base.SetConfig(name,value);
}}protected internal override void ClearState(){
SmtpComponent self;
self = this;
base.ClearState();
self.ResetState10();
}public SmtpComponent(object owner,object options):base(owner,options) {
SmtpComponent self;
self = this;
if(owner is IProtocolClientEvents) {
EventSink = (IProtocolClientEvents)owner;
}FClient = null;
FLog = null;
CurrentMessage = null;
OAuthState = new SmtpExtensionInfo();
HandshakeData.SentBytesHandler += GetBytesSent;
HandshakeData.ReceivedBytesHandler += GetBytesReceived;
self.ResetState10();
}public override void DisposeManaged(){
SmtpComponent self;
self = this;
try{
self.Disconnect(true);
}finally {
object disposable;
disposable = CurrentMessage;
ValueUtilities.DisposeAndNull(ref disposable);
CurrentMessage = (MimeMessage)disposable;
disposable = OAuthState;
ValueUtilities.DisposeAndNull(ref disposable);
OAuthState = (SmtpExtensionInfo)disposable;
base.DisposeManaged();
}}public static void RegisterFactory(){
RegisterComponent(ComponentFactory.Instance71);
}public static void UnregisterFactory(){
UnregisterComponent(ComponentFactory.Instance71);
}public void Connect(string address,int port){
SmtpComponent self;
self = this;
if(FClient!=null) {
ValueUtilities.ThrowWithCode((int)1048579L,"The component is already connected");
}self.SetupClient(address,port);
self.RaiseIntercept((int)0L,"SMTPClient.BeforeConnect.Client",FClient);
try{
FClient.Open();
}catch (System.Exception ex) {
try{
self.Disconnect(true);
}catch (System.Exception ) {
}
StreamUtils.RethrowIfError(ex);
}self.CopyTunnelResponse();
OAuthState.Update(FClient);
self.RaiseIntercept((int)0L,"SMTPClient.AfterConnect.Client",FClient);
// ForceLogin defaults to true, so by default Authenticate runs even with no user name or token.
if((ForceLogin==true)||(ValueUtilities.IsNullOrEmptyString(UserNameValue)!=true)||(ValueUtilities.IsNullOrEmptyString(AccessToken)!=true)) {
self.Authenticate();
}}public void Close(){
SmtpComponent self;
self = this;
self.Disconnect(false);
}public void SendFile(string fileName){
SmtpComponent self;
self = this;
if(ValueUtilities.IsNullOrEmptyString(fileName)) {
ValueUtilities.ThrowWithCode((int)1048577L,"The filename is not set");
}self.EnsureConnected();
try{
System.IO.Stream fileStream;
fileStream = StreamUtils.OpenReadStream(fileName);
try{
FClient.Send(fileStream);
}finally {
object streamObject;
streamObject = fileStream;
ValueUtilities.DisposeAndNull(ref streamObject);
fileStream = (System.IO.Stream)streamObject;
}
}catch (SecureBlackboxErrorBase ) {
throw ;
}catch (System.Exception ex) {
StreamUtils.RethrowIfError(ex);
}}public void SendMessage(){
SmtpComponent self;
self = this;
if(CurrentMessage==null) {
ValueUtilities.ThrowWithCode((int)1048578L,"No mail message has been provided");
}self.EnsureConnected();
try{
MailWriter2 writer;
string tempFile;
System.IO.Stream memoryStream;
object disposable;
if(!ValueUtilities.IsNullOrEmptyString(TempPath)) {
tempFile = SBStrUtils.__Global.PathConcatenate(TempPath,SBUtils.__Global.GenerateGUID());
try{
writer = new MailWriter2(null,null);
try{
writer.Message = CurrentMessage;
writer.WriteToFile(tempFile);
}finally {
disposable = writer;
ValueUtilities.DisposeAndNull(ref disposable);
writer = (MailWriter2)disposable;
}
self.SendFile(tempFile);
}finally {
ValueUtilities.TryDeleteFile(tempFile);
}}else {
memoryStream = new System.IO.MemoryStream();
try{
writer = new MailWriter2(null,null);
try{
writer.Message = CurrentMessage;
writer.WriteToStream((System.IO.Stream)memoryStream);
}finally {
disposable = writer;
ValueUtilities.DisposeAndNull(ref disposable);
writer = (MailWriter2)disposable;
}
// The stream must be rewound after writing, or the send would start at its end.
SBStreams.__Global.StreamRewind(memoryStream);
self.SendStream(memoryStream);
}finally {
disposable = memoryStream;
ValueUtilities.DisposeAndNull(ref disposable);
memoryStream = (System.IO.Stream)disposable;
}}}catch (SecureBlackboxErrorBase ) {
throw ;
}catch (System.Exception ex) {
StreamUtils.RethrowIfError(ex);
}}public void SendStream(System.IO.Stream stream){
SmtpComponent self;
self = this;
// A null stream is rejected before the connection check.
if(stream==null) {
ValueUtilities.ThrowWithCode((int)1048577L,"No input stream provided");
}self.EnsureConnected();
try{
FClient.Send(stream);
}catch (System.Exception ex) {
StreamUtils.RethrowIfError(ex);
}}public void SendBytes(byte[] data){
SmtpComponent self;
self = this;
self.EnsureConnected();
try{
System.IO.Stream dataStream;
dataStream = StreamUtils.CreateMemoryStream((byte[])data);
try{
FClient.Send(dataStream);
}finally {
object streamObject;
streamObject = dataStream;
ValueUtilities.DisposeAndNull(ref streamObject);
dataStream = (System.IO.Stream)streamObject;
}
}catch (SecureBlackboxErrorBase ) {
throw ;
}catch (System.Exception ex) {
StreamUtils.RethrowIfError(ex);
}}public string GetAccessToken(){
string result;
result = AccessToken;
return result;
}public string GetDomainName(){
string result;
result = DomainName;
return result;
}public MimeMessage GetMessage(){
MimeMessage result = default(MimeMessage);
result = CurrentMessage;
return result;
}public string GetPassword(){
string result;
result = ClearPassword;
return result;
}public SmtpExtensionInfo GetAuthenticator(){
SmtpExtensionInfo result = default(SmtpExtensionInfo);
result = OAuthState;
return result;
}public string GetSessionLog(){
string result;
if(FLog!=null) {
SessionLogText = FLog.Text;
}result = SessionLogText;
return result;
}public string GetUserName(){
string result;
result = UserNameValue;
return result;
}public void SetAccessToken(string value){
AccessToken = value;
}public void SetDomainName(string value){
DomainName = value;
}public void SetMessage(MimeMessage value){
if((object)value==(object)CurrentMessage) {
return ;
}if(value==null) {
object messageObject;
messageObject = CurrentMessage;
ValueUtilities.DisposeAndNull(ref messageObject);
CurrentMessage = (MimeMessage)messageObject;
}else {
if(CurrentMessage==null) {
CurrentMessage = new MimeMessage();
}CurrentMessage.CopyFrom(value);
}}public void SetPassword(string value){
ClearPassword = value;
if(FClient!=null) {
FClient.Password = value;
}}public void SetUserName(string value){
UserNameValue = value;
if(FClient!=null) {
FClient.Username = value;
}}public string Domain { 
get{
SmtpComponent self;
self = this;
return self.GetDomainName();
}
set{
SmtpComponent self;
self = this;
self.SetDomainName(value);
}}public MimeMessage Message { 
get{
SmtpComponent self;
self = this;
return self.GetMessage();
}
set{
SmtpComponent self;
self = this;
self.SetMessage(value);
}}public string Password { 
get{
SmtpComponent self;
self = this;
return self.GetPassword();
}
set{
SmtpComponent self;
self = this;
self.SetPassword(value);
}}public SmtpExtensionInfo AuthHandler { 
get{
SmtpComponent self;
self = this;
return self.GetAuthenticator();
}}public string UserName { 
get{
SmtpComponent self;
self = this;
return self.GetUserName();
}
set{
SmtpComponent self;
self = this;
self.SetUserName(value);
}}public override ComponentBase.ValueConverter GetConverter(){
return ComponentFactory.Instance71;
}public static void RegisterComponent(ComponentBase.ValueConverter converter){
TlsClientSettingsBase.ClientHelper.Instance2.Open2();
}public static void UnregisterComponent(ComponentBase.ValueConverter converter){
TlsClientSettingsBase.ClientHelper.Instance2.Close2();
}internal static bool ContainsMethod(ref AuthMethodSet methods,string method){
int index;
bool result = false;
for(index=0;index<=(methods.AllowedMethods!=null ? ((Array)methods.AllowedMethods).LongLength : 0) - 1;++index) {
if(ValueUtilities.EqualsIgnoreCase(method,methods.AllowedMethods[index])) {
return true;
}}result = false;
return result;
}internal static bool SupportsMethod(ref AuthMethodSet methods,string method){
int index;
bool result = false;
for(index=0;index<=(methods.SupportedMethods!=null ? ((Array)methods.SupportedMethods).LongLength : 0) - 1;++index) {
if(ValueUtilities.EqualsIgnoreCase(method,methods.SupportedMethods[index])) {
return true;
}}result = false;
return result;
}internal static string FirstSupportedMethod(ref AuthMethodSet methods){
int index;
string result;
for(index=0;index<=(methods.AllowedMethods!=null ? ((Array)methods.AllowedMethods).LongLength : 0) - 1;++index) {
if(SupportsMethod(ref methods,methods.AllowedMethods[index])) {
result = methods.AllowedMethods[index];
return result;
}}result = ValueUtilities.Empty();
return result;
}
/// <summary>
/// Singleton factory held in Instance71, which also serves as the component's value converter.
/// </summary>
public class ComponentFactory:TlsClientSettingsBase.ClientHelper {
public static readonly SmtpComponent.ComponentFactory Instance71;
protected internal ComponentFactory(){
}static ComponentFactory(){
Instance71 = new SmtpComponent.ComponentFactory();
}public override System.Type GetComponentType(){
return typeof(SmtpComponent);
}public override object CreateComponent(object owner,object options){
return new SmtpComponent(owner,options);
}public override void Open2(){
SmtpComponent.RegisterComponent(this);
}public override void Close2(){
SmtpComponent.UnregisterComponent(this);
}}internal struct AuthMethodSet {
public string[] AllowedMethods;
public string[] SupportedMethods;
}}}

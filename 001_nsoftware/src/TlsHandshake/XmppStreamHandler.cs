/*
 * Bridges an XMPP connection to a character-driven XML parser and supplies helper types for file
 * transfer, roster entries, connection settings and XML output. XmppStreamHandler feeds incoming
 * text to its base DocumentLoader one index at a time, copying each character into a buffer, and
 * uses element start and end events to cut that buffer into the stream opening and each top-level
 * stanza, which it passes to XmppSession. FileTransferSink pairs a local and a remote
 * StreamAdapter, counts bytes for progress, and closes only the streams it opened unless told
 * otherwise. XmlElementWriter appends tags and simple elements to a TextBuffer, with name and
 * value escaping switchable.
 */
using System;
using Common;
using Annotations;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
#pragma warning disable CS1574
#pragma warning disable CS1591
namespace TlsHandshake{
/// <summary>
/// Tracks element nesting in _depth: 0 is outside the stream, 1 is inside the stream element, and 2
/// or more is inside a stanza.
/// </summary>
internal class XmppStreamHandler : DocumentLoader{
private const string StreamNamespace =
"http://etherx.jabber.org/streams";
private XmppSession _session;
private volatile int _depth;
/// <summary>
/// Holds the raw characters fed since the last TakeText; it exists only when a session is given,
/// and every use of it is guarded by that null check or by _session being non-null.
/// </summary>
private Common.TextBuilder _textBuilder;
/// <summary>
/// Text collection in the base is turned off because this class keeps its own copy of the
/// characters in _textBuilder.
/// </summary>
public XmppStreamHandler(XmppSession e,object o) : base(null,o){
SetCollectText(false);
_session =e;
if(e!=null){
_textBuilder = new Common.TextBuilder();
}
}
/// <summary>
/// Each character is appended to the buffer before the connection check, then handed to the base
/// parser with one base call per index, followed by Advance. If the session reports it is not
/// connected, OnError(null) is raised and the loop stops. Other base failures while still connected
/// are rethrown as MailException.
/// </summary>
public async override Task WriteStringAsync(string e) {
if(!( e==null)&&!(e.Length==0)){
char x;
int i;
int l=e.Length;
i = 0;
while(i<l){
x=e[i];
if(_textBuilder!=null){
_textBuilder.AppendChar(x);
}
if(_session!=null&&!_session.IsConnected3()){
OnError(null);
break;
}
try{
await base.WriteStringAsync(StringUtil.Substring(e,i,i+1)).ConfigureAwait(false);
}
catch(Exception ex){
if(_session!=null&&!_session.IsConnected3()){
OnError(null);
_session.OnError(null);
break;
}
throw new MailException(ex);
}
Advance();
i++;
}
}
}
/// <summary>
/// Synchronous twin of WriteStringAsync with the same per-character loop, buffering and disconnect
/// handling.
/// </summary>
public override void WriteRaw(string e){
if(!( e==null)&&!(e.Length==0)){
char x;
int i;
int l=e.Length;
i = 0;
while(i<l){
x=e[i];
if(_textBuilder!=null){
_textBuilder.AppendChar(x);
}
if(_session!=null&&!_session.IsConnected3()){
OnError(null);
break;
}
try{
base.WriteRaw(StringUtil.Substring(e,i,i+1));
}
catch(Exception ex){
if(_session!=null&&!_session.IsConnected3()){
OnError(null);
_session.OnError(null);
break;
}
throw new MailException(ex);
}
Advance();
i++;
}
}
}
/// <summary>
/// Resets depth and drops buffered text before the base reset, so the next stream is checked again
/// from depth 0.
/// </summary>
public override void ResetParser(){
_depth=0;
if(_textBuilder!=null){
_textBuilder.SetLength(0);
}
base.ResetParser();
}
public async override Task ParseNextAsync() {
_depth=0;
if(_textBuilder!=null){
_textBuilder.SetLength(0);
}
await base.ParseNextAsync().ConfigureAwait(false);
}
/// <summary>
/// Returns everything buffered since the previous take and empties the buffer, so each take yields
/// only the text of the next unit.
/// </summary>
private string TakeText(){
string s=_textBuilder.ToText();
_textBuilder.SetLength(0);
return s;
}
/// <summary>
/// At depth 0 the element must be "stream" in the streams namespace, otherwise error 603 is raised
/// through OnError. The buffered opening is then sent, blocking on SendXmlAsync, and depth rises to
/// 1. With no session no depth is tracked at all.
/// </summary>
public override void TraceElementStart(string e,string o,string a,bool b){
if(!(_session==null)){
if(_depth==0){
if(!StringUtil.SameText(o,"stream")||!StringUtil.SameText(e,StreamNamespace)){
string z=
"XML data is invalid: expected \"stream\" open tag but found \""+o+
"\".";
OnError(new MailException(603,z));
}
// Taking the text here clears the buffer, so the next stanza's text starts after the stream
// opening.
Common.SyncExtensions.WaitSync(_session.SendXmlAsync(TakeText()));
}
_depth++;
}
}
public async override Task TraceElementStartAsync(string e,string o,string a,bool b) {
if(!(_session==null)){
if(_depth==0){
if(!StringUtil.SameText(o,"stream")||!StringUtil.SameText(e,StreamNamespace)){
string z=
"XML data is invalid: expected \"stream\" open tag but found \""+o+
"\".";
OnError(new MailException(603,z));
}
await _session.SendXmlAsync(TakeText()).ConfigureAwait(false);
}
_depth++;
}
}
/// <summary>
/// Depth drops first, so reaching 1 means a direct child of the stream has just closed. For input
/// like stream, message, body, /body, /message: depth goes 1, 2, 3, back to 2, then 1 at /message,
/// and only then is the buffered stanza handed to ProcessIncomingXml. Reaching 0 means the stream
/// element itself closed.
/// </summary>
public override void TraceElementEnd(string e,string o,string a,bool b){
if(!(_session==null)){
_depth--;
if(_depth==0){
if(!StringUtil.SameText(o,"stream")||!StringUtil.SameText(e,StreamNamespace)){
string z=
"XML data is invalid: expected \"stream\" close tag but found \""+o+
"\".";
OnError(new MailException(603,z));
// When Trimming is set and the local name is "stream:stream", a second OnError(null) follows the
// 603 error.
if(Trimming&&StringUtil.SameText(o,"stream:stream")){
OnError(null);
}
}
_session.SendStreamOpen(TakeText());
}
else if(_depth==1){
_session.ProcessIncomingXml(TakeText());
}
}
}
/// <summary>
/// Same depth logic as TraceElementEnd, except a completed stanza is sent through SendTextAsync
/// rather than ProcessIncomingXml.
/// </summary>
public async override Task TraceElementEndAsync(string e,string o,string a,bool b) {
if(!(_session==null)){
_depth--;
if(_depth==0){
if(!StringUtil.SameText(o,"stream")||!StringUtil.SameText(e,StreamNamespace)){
string z=
"XML data is invalid: expected \"stream\" close tag but found \""+o+
"\".";
OnError(new MailException(603,z));
if(Trimming&&StringUtil.SameText(o,"stream:stream")){
OnError(null);
}
}
_session.SendStreamOpen(TakeText());
}
else if(_depth==1){
await _session.SendTextAsync(TakeText()).ConfigureAwait(false);
}
}
}
}
internal class FileTransferSink : ProgressTracker{
internal Common.StreamAdapter LocalStream;
/// <summary>
/// True only when OpenFile opened the file itself; Close closes LocalStream without force only in
/// that case.
/// </summary>
internal bool IsLocal;
internal Common.StreamAdapter RemoteStream;
/// <summary>
/// True only when SetSource opened the path itself; a caller-supplied stream is left open by
/// Close(false).
/// </summary>
internal bool IsRemote;
internal long BytesWritten;
internal int BlockCount;
internal int MaxLength;
internal bool IsFinished;
internal string Description="";
internal string MimeType="";
internal string FileName="";
internal string ModifiedDate="";
internal FileTransferSink(int bl){
MaxLength = bl;
}
/// <summary>
/// A supplied stream takes precedence and is not owned. Otherwise a file named FileName is created
/// in directory e, with "/" added if missing, so FileName must already be set, for example by
/// SetSource. When overwrite is false and the file exists, error 613 is thrown. If the stream, the
/// directory or FileName is empty, nothing is opened.
/// </summary>
public void OpenFile(string e,Common.StreamAdapter o,bool a){
if(!(o==null)){
IsLocal = false;
LocalStream = o;
}
else{
if(!(e==null)&&!(e.Length==0)){
if(!(FileName==null)&&!(FileName.Length==0)){
IsLocal = true;
if(!e.EndsWith("/",StringComparison.Ordinal)){
e = e+"/";
}
if(!a){
Common.LocalFile f=new Common.LocalFile(e+FileName);
if(f.Exists()){
throw new MailException(613,
@"LocalFile exists and Overwrite is set to False.");
}
}
try{
LocalStream = Common.StreamAdapter.Wrap(new Common.ForwardingStream
(Common.StreamAdapter.GetStream(new Common.FileWriteAdapter(e+FileName))));
}
catch(System.IO.IOException x){
throw new MailException(x);
}
}
}
}
}
/// <summary>
/// A supplied stream is used as is, with FileName taken from a, or "unnamedfile" if a is empty.
/// Otherwise the path is opened for reading, FileName becomes its last segment, and ModifiedDate is
/// its last write time. The progress total is set from Available on whichever stream is present.
/// </summary>
public void SetSource(string e,Common.StreamAdapter o,string a){
if(!(o==null)){
IsRemote = false;
RemoteStream = o;
if(!(a==null)&&!(a.Length==0)){
FileName = a;
}
else{
FileName = "unnamedfile";
}
}
else if(!(e==null)&&!(e.Length==0)){
IsRemote = true;
RemoteStream = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(
Common.StreamAdapter.GetStream(new Common.FileReadAdapter(e))));
System.IO.FileInfo f=new System.IO.FileInfo(e);
FileName = f.Name;
ModifiedDate = DateTimeValue.FormatDate(f.LastWriteTime,
@"yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
}
if(!(RemoteStream==null)){
SetTotal(RemoteStream.Available());
}
}
/// <summary>
/// BytesWritten grows by the buffer length even when no LocalStream is set, so progress still
/// advances.
/// </summary>
public void Write(byte[] e){
if(!(e==null)&&!(e.Length==0)){
BytesWritten = BytesWritten+e.Length;
if(!(LocalStream==null)){
LocalStream.WriteBuffer(e);
}
}
}
/// <summary>
/// Fills the buffer from RemoteStream and adds only positive read counts to BytesWritten. The count
/// is returned, so a zero or negative result can signal end of data to the caller.
/// </summary>
public async Task<int> WriteAsync(byte[] e){
long c=0;
c = await RemoteStream.ReadAsync(e).ConfigureAwait(false);
if(c>0){
BytesWritten = BytesWritten+c;
}
return (int)c;
}
/// <summary>
/// Passing true closes both streams even if the caller supplied them.
/// </summary>
public void Close(bool e){
if(!(LocalStream==null)&&(IsLocal||e)){
LocalStream.Close();
}
if(!(RemoteStream==null)&&(IsRemote||e)){
RemoteStream.Close();
}
}
/// <summary>
/// Only IOException is swallowed; other exceptions from Close still propagate.
/// </summary>
public void TryClose(bool e){
try{
Close(e);
}
catch(System.IO.IOException){}
}
public int ComputeSize(){
return ComputePercent(BytesWritten);
}
}
internal class RosterItem : CancellableBase{
internal Jid Jid;
internal int Priority;
internal int Revision;
internal XmppSession Session;
internal string Status="";
internal string Description="";
internal string Nickname="";
internal string Show="";
internal string DefaultStatus=
"Available.";
public RosterItem(string e,string a,string o,string u,int i){
Nickname = e;
Jid = new TlsHandshake.Jid(a);
Description = o;
Status = u;
Priority = i;
}
public RosterItem(XmppSession e){
Nickname = "";
Jid = null;
Description = "";
Status = "";
Priority = 0;
Session = e;
}
public RosterItem() : this(null){
}
/// <summary>
/// Equality is decided by Jid alone: another RosterItem matches when its Jid is equal, and a bare
/// Jid is compared directly.
/// </summary>
public override bool Equals9(object e){
if(e is TlsHandshake.RosterItem){
return Jid.Equals(((TlsHandshake.RosterItem)(e)).Jid);
}
return e is TlsHandshake.Jid&&Jid.Equals(e);
}
public override int GetHashCode(){
return base.GetHashCode();
}
public string GetStatus(){
return Status;
}
public string GetShow(){
return Show;
}
public string GetNickname(){
return Nickname;
}
public string GetUserName(){
return Jid.FullJid;
}
public string GetDescription(){
return Description;
}
public string GetStatusMessage(){
return Status;
}
public int GetPriority(){
return Priority;
}
/// <summary>
/// The nickname is stored first; the update is sent to the server only when the item belongs to a
/// session.
/// </summary>
public async Task SetNicknameAsync(string e) {
Nickname =e;
if(!(Session==null)){
await Session.SendBuddyUpdateAsync(this).ConfigureAwait(false);
}
}
public void SetDescription(string e){
Description = e;
}
/// <summary>
/// MemberwiseClone is shallow, so the clone shares the same Jid and Session objects.
/// </summary>
public override object Clone(){
return MemberwiseClone();
}
}
internal class NameValuePair2 : CancellableBase{
internal string Name;
internal string Value;
public NameValuePair2() : this("",""){
}
public NameValuePair2(string e,string a){
Name = e;
Value = a;
}
public string GetName8(){
return Name;
}
public string GetValue(){
return Value;
}
public void SetName(string e){
Name = e;
}
public void SetValue(string e){
Value = e;
}
public override object Clone(){
return MemberwiseClone();
}
}
internal class ConnectionSettings2{
private int _port;
private bool _useTls;
private byte[] _secretKey=
LicenseChecker.Empty;
private string _host="";
private string _userName="";
private string _password="";
private string _resource="";
private string _domain="";
private string _mechanism="";
private string _realm="";
private string _nonce="";
private string _token="";
private string _language="";
private string _subject="";
private string _location="";
private string _comment="";
private string _identifier="";
private string _label="";
private Common.ObjectList _options=new Common.ObjectList();
internal ConnectionSettings2(){
}
public string GetIdentifier(){
return _identifier;
}
public void SetIdentifier(string e){
_identifier = e;
}
public string GetLabel(){
return _label;
}
public void SetLabel(string e){
_label = e;
}
/// <summary>
/// Returns the stored array itself, so changes made by the caller alter the settings.
/// </summary>
public byte[] GetSecretKey(){
return _secretKey;
}
public void SetSecretKey(byte[] e){
_secretKey = StringUtil.CopyBytes(e);
}
public string GetHost(){
return _host;
}
public void SetHost(string e){
_host = e;
}
public string GetUserName(){
return _userName;
}
public void SetUserName(string e){
_userName = e;
}
public Common.ObjectList GetOptions(){
return _options;
}
/// <summary>
/// Replaces the list reference, so the caller's list is then shared with these settings.
/// </summary>
public void SetOptions(Common.ObjectList e){
_options = e;
}
public string GetPassword(){
return _password;
}
public void SetPassword(string e){
_password = e;
}
public string GetResource(){
return _resource;
}
public void SetResource(string e){
_resource = e;
}
public string GetDomain(){
return _domain;
}
public void SetDomain(string e){
_domain = e;
}
public int GetPort(){
return _port;
}
public void SetPort(int e){
_port = e;
}
public string GetMechanism(){
return _mechanism;
}
public void SetMechanism(string e){
_mechanism = e;
}
public string GetRealm(){
return _realm;
}
public void SetRealm(string e){
_realm = e;
}
public string GetNonce(){
return _nonce;
}
public void SetNonce(string e){
_nonce = e;
}
public string GetToken(){
return _token;
}
public void SetToken(string e){
_token = e;
}
public string GetLanguage(){
return _language;
}
public void SetLanguage(string e){
_language = e;
}
public string GetSubject(){
return _subject;
}
public void SetSubject(string e){
_subject = e;
}
public string GetComment(){
return _comment;
}
public void SetComment(string e){
_comment = e;
}
public string GetLocation(){
return _location;
}
public void SetLocation(string e){
_location = e;
}
public bool GetUseTls(){
return _useTls;
}
public void SetUseTls(bool e){
_useTls = e;
}
}
internal class XmlElementWriter : TextBuffer{
/// <summary>
/// Controls escaping of element names and values in every writer except WriteOpenTag, which always
/// appends the name unescaped.
/// </summary>
private bool _escapeNames;
public XmlElementWriter(){
_escapeNames = true;
}
public void SetEscapeNames(bool e){
_escapeNames = e;
}
public int WriteOpenTagLine(string e){
return WriteOpenTag(e,true);
}
/// <summary>
/// Returns 0, as every writer here does; the result carries no length.
/// </summary>
public int WriteOpenTag(string e,bool a){
int rtn=0;
AppendChar('<');
Append(e);
AppendChar('>');
if(a){
Append("\r\n");
}
return rtn;
}
public int WriteCloseTag(string e){
int rtn=0;
Append("</");
if(_escapeNames){
AppendEscaped(e);
}
else{
Append(e);
}
Append(">\r\n");
return rtn;
}
public int WriteEmptyTag(string e){
int rtn=0;
AppendChar('<');
if(_escapeNames){
AppendEscaped(e);
}
else{
Append(e);
}
Append(" />\r\n");
return rtn;
}
/// <summary>
/// When a is false, a null or empty value writes nothing. With escaping on, WriteElement("size",
/// 42) yields "&lt;size&gt;42&lt;/size&gt;" plus CRLF, while WriteElement("note", "", true) yields
/// "&lt;note&gt;&lt;/note&gt;" plus CRLF.
/// </summary>
public int WriteElement(string e,string o,bool a){
int rtn=0;
if(!a){
if(o==null||GetLength(o)==0){
return 0;
}
}
AppendChar('<');
if(_escapeNames){
AppendEscaped(e);
}
else{
Append(e);
}
AppendChar('>');
if(_escapeNames){
AppendEscaped(o);
}
else{
Append(o);
}
Append("</");
if(_escapeNames){
AppendEscaped(e);
}
else{
Append(e);
}
Append(">\r\n");
return rtn;
}
public int WriteElement(TextBuffer e,string o,bool a){
return WriteElement(e.GetText(),o,a);
}
public int WriteElement(TextBuffer e,TextBuffer o,bool a){
return WriteElement(e.GetText(),o.GetText(),a);
}
public int WriteElement(string e,TextBuffer o,bool a){
return WriteElement(e,o.GetText(),a);
}
public int WriteElement(string e,int o,bool a){
return WriteElement(e,o.ToString(),a);
}
/// <summary>
/// Long values go through WriteElement2, which formats the number with ToString and then writes it
/// as a string element.
/// </summary>
public int WriteElement(string e,long o,bool a){
return WriteElement2(e,o,a);
}
public int WriteElement2(string e,long o){
return WriteElement(e,o,false);
}
public int WriteElement(TextBuffer e,int o,bool a){
return WriteElement(e.GetText(),o,a);
}
public int WriteElement(string e,string o){
return WriteElement(e,o,false);
}
public int WriteElement(TextBuffer e,string o){
return WriteElement(e,o,false);
}
public int WriteElement(TextBuffer e,TextBuffer o){
return WriteElement(e,o,false);
}
public int WriteElement(string e,TextBuffer o){
return WriteElement(e,o,false);
}
public int WriteElement(string e,int o){
return WriteElement(e,o,false);
}
public int WriteElement(TextBuffer e,int o){
return WriteElement(e,o,false);
}
private static int GetLength(string e){
if(e==null){return 0;}
return e.Length;
}
public int WriteElement2(string e,long o,bool a){
return WriteElement(e,o.ToString(),a);
}
public int WriteElement(string e,long o){
return WriteElement2(e,o,false);
}
}
}

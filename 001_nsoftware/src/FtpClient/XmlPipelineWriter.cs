/*
 * Connects an XML tokenizer and an XML serializer. Input comes from a named file, an assigned
 * stream or the in-memory input text, and is fed to the tokenizer in chunks. Output goes through
 * the serializer, which is opened lazily the first time anything is written. Parse events are
 * forwarded to an optional IXmlEventSink, and named configuration options are routed to the
 * tokenizer, the serializer or local flags. The usual order is to reset, set the input, read it,
 * then call FlushPending; the _outputOpened flag decides whether the tokenizer's node tree is
 * written there or explicit writes already produced the output.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Collections.Concurrent;
using System.Text;
using System.Threading.Tasks;
namespace FtpClient
{
/// <summary>
/// Each public Write* call opens the output first, so the overwrite check and the optional XML
/// declaration happen before the first written item, whichever write comes first.
/// </summary>
internal class XmlPipelineWriter:Defaults,IFtpCommands,IMessageWriter
{
/// <summary>
/// Reports whether the constructor received an object implementing IXmlEventSink; if it did not,
/// every Fire* forwarder below does nothing.
/// </summary>
public bool HasEventSink(){if(_eventSink==null){return false;}return true;}
private XmlTokenizer _tokenizer;
private XmlSerializer _serializer;
private PrefixMap _prefixMap=new PrefixMap();
private string _inputText="";
private System.Text.StringBuilder _outputBuffer=new System.Text.StringBuilder();
private string _inputFile="";
private string _outputFile="";
private bool _overwrite=false;
private bool _closeInput=false;
/// <summary>
/// Guards the one-time output setup in EnsureOutputOpened; FlushPending and both resets clear it,
/// so the next write sets up output again.
/// </summary>
private bool _outputOpened=false;
/// <summary>
/// Applies only to a stream given through AssignInput: a stream opened from _inputFile is always
/// closed after reading, while an assigned stream is closed only when this flag is true. The
/// CloseInputStreamAfterProcess option sets it, and neither reset changes it.
/// </summary>
private bool _closeInputAfterProcess=true;
FtpLogging.ByteStream _inputStream;
/// <summary>
/// Passed to the serializer each time output is opened; the CloseStream and
/// CloseOutputStreamAfterProcess options both set it.
/// </summary>
private bool _closeOutputStream=true;
FtpLogging.ByteStream _outputStream;
private bool _includeXmlDeclaration=true;
private IXmlEventSink _eventSink;
/// <summary>
/// Any other kind of sink object is ignored rather than rejected, which leaves _eventSink null.
/// </summary>
public XmlPipelineWriter(object eventSink,object owner):base(owner)
{
if(eventSink is IXmlEventSink){_eventSink=(IXmlEventSink)eventSink;}
_tokenizer=new XmlTokenizer(this,owner);
_serializer=new XmlSerializer(this,owner);
// An OAuthException from the initial reset is swallowed, so construction still completes.
try{ResetState();
}catch(OAuthException){}
}


/// <summary>
/// Disposal goes down to the tokenizer and serializer before the base class.
/// </summary>
public override void _pFd(bool disposing)
{
_tokenizer._pFd(disposing);
_serializer._pFd(disposing);
base._pFd(disposing);
}

public bool IsTokenizerReady()
{
return _tokenizer._WLi();
}

public void SetTokenizerFlag(bool value)
{
_tokenizer._RtG(value);
}


/// <summary>
/// The input text is parsed only when no input stream is assigned and _rCb gives no positive value
/// for _inputFile.
/// </summary>
public string GetInputText()
{
return _inputText;
}
public void SetInputText(string value)
{
_inputText=value;
}

/// <summary>
/// Takes the serializer's _MFA result and converts it through StringUtil._o4G.
/// </summary>
public string GetSerializedOutput()
{
return StringUtil._o4G(_serializer._MFA());
}
public void SetOutputBuffer(string value)
{
_outputBuffer=new System.Text.StringBuilder();
_outputBuffer.Append(value);
}

public string GetInputFile()
{
return _inputFile;
}
public void SetInputFile(string value)
{
_inputFile=value;
}

public string GetOutputFile()
{
return _outputFile;
}
public void SetOutputFile(string value)
{
_outputFile=value;
}

public bool GetOverwriteOutput()
{
return _overwrite;
}
public void SetOverwriteOutput(bool value)
{
_overwrite=value;
}

public bool IsTokenizerAtEnd()
{
return _tokenizer._l8g();
}
public void SetTokenizerEnd(bool value)
{
_tokenizer._eQD(value);
}

public int GetTokenizerDepth()
{
return _tokenizer._mrb();
}

public FtpLogging.ObjectList GetCurrentToken()
{
return _tokenizer._nj();
}
public FtpLogging.ObjectList CreateObjectList()
{
return new FtpLogging.ObjectList();
}

public string GetTokenizerName()
{
return _tokenizer._NDH();
}
public void SetTokenizerName(string value)
{if(!StringUtil.IsBlank(value))
{throw new OAuthException(_a3C,"Not yet implemented.");}
}

public NodeScope GetTokenizerState()
{
return _tokenizer._QPA;
}

public string GetTokenizerValue()
{
return _tokenizer._Wmi();
}

public string GetTokenizerText()
{
return _tokenizer._5qb();
}
public void SetTokenizerText(string value)
{
_tokenizer._s2f(value);
}

public string GetTokenizerPrefix()
{
return _tokenizer._F8b();
}

public string GetTokenizerLocalName()
{
return _tokenizer._gkf();
}
public void SetTokenizerLocalName(string value)
{
_tokenizer._7dF(value);
}

public string GetTokenizerNamespace()
{
return _tokenizer._6HA();
}
public void SetTokenizerNamespace(string value)
{if(!StringUtil.IsBlank(value))
{throw new OAuthException(_a3C,"Not yet implemented.");}
}

public string GetTokenizerAttribute()
{
return _tokenizer._tFd();
}
public void ValidateTokenizerAttribute(string value)
{if(!StringUtil.IsBlank(value))
{throw new OAuthException(_a3C,"Not yet implemented.");}
}

public FtpLogging.ObjectList GetNextToken()
{
return _tokenizer._W5E();
}
public FtpLogging.ObjectList GetPeekToken()
{
return _tokenizer._mqc();
}

/// <summary>
/// EnsureOutputOpened reads this map to decide on the XML declaration and supply its values. The
/// resets clear it in place with _NSh, so a map passed to SetPrefixMap is itself cleared.
/// </summary>
public PrefixMap GetPrefixMap()
{
return _prefixMap;
}
public void SetPrefixMap(PrefixMap value)
{
_prefixMap=value;
}

/// <summary>
/// Clears the same fields as ResetState but awaits the tokenizer's asynchronous reset. Assigned
/// input and output streams and both close flags survive a reset.
/// </summary>
public async Task ResetAsync()
{
_inputText="";
_outputBuffer=new System.Text.StringBuilder();
_inputFile="";
_outputFile="";
_prefixMap._NSh();
_overwrite=false;
_closeInput=false;
_outputOpened=false;
_includeXmlDeclaration=true;
await _tokenizer._u0C();
_serializer._1yD();
}

public void ResetState()
{
_inputText="";
_outputBuffer=new System.Text.StringBuilder();
_inputFile="";
_outputFile="";
_prefixMap._NSh();
_overwrite=false;
_closeInput=false;
_outputOpened=false;
_includeXmlDeclaration=true;
_tokenizer._Pob();
_serializer._1yD();
}

public async Task ReadInputAsync()
{
// A named file or an assigned stream takes priority over _inputText.
if(_inputStream!=null||_rCb(_inputFile)>0){
try{
await _tokenizer._u0C();
// When both are present, the file wins: a new stream replaces _inputStream and is always closed
// afterwards.
if(_rCb(_inputFile)>0){_inputStream=new FtpLogging.BodyStream(_inputFile);_closeInput=true;}
else{_closeInput=_closeInputAfterProcess;}
System.IO.TextReader reader=ArrayUtil._GkI(_inputStream,_4sf._SCf());
// Reads at most 131072 characters per pass and passes each piece on separately, so the tokenizer
// gets content split at arbitrary points. A 300000-character file arrives as at least three
// chunks, for example 131072, 131072 and 37856.
char[] buffer=new char[131072];
int count=0;
while((count=await reader.ReadAsync(buffer,0,buffer.Length))>0)
{
string chunk=new string(buffer,0,count);
await _tokenizer._qvH(chunk);
}
}catch(System.IO.IOException ex){throw new OAuthException(305,"Can't read file \""+_inputFile+"\": "+OAuthException._1TE(ex));}
finally{if(_closeInput&&_inputStream!=null){try{_inputStream._9fB();}catch(System.IO.IOException){}_inputStream=null;}}
}
else{await _tokenizer._qvH(_inputText);
}
}

/// <summary>
/// This synchronous version resets the tokenizer with _Pob, the call ResetState uses, and feeds
/// chunks through _e7E. An IOException while reading becomes an OAuthException naming the file. In
/// the finally block, errors from closing are ignored and _inputStream is set to null only when it
/// was closed, so a caller stream that was kept open stays assigned.
/// </summary>
public void ReadInput()
{if(_inputStream!=null||_rCb(_inputFile)>0){
try{
_tokenizer._Pob();
if(_rCb(_inputFile)>0){_inputStream=new FtpLogging.BodyStream(_inputFile);_closeInput=true;}
else{_closeInput=_closeInputAfterProcess;}
System.IO.TextReader reader=ArrayUtil._GkI(_inputStream,_4sf._SCf());
char[] buffer=new char[131072];
int count=0;
while((count=reader.Read(buffer,0,buffer.Length))>0)
{
string chunk=new string(buffer,0,count);
_tokenizer._e7E(chunk);
}
}catch(System.IO.IOException ex){throw new OAuthException(_u7D,"Can't read file \""+_inputFile+"\": "+OAuthException._1TE(ex));}
finally{if(_closeInput&&_inputStream!=null){try{_inputStream._9fB();}catch(System.IO.IOException){}_inputStream=null;}}
}
else{_tokenizer._e7E(_inputText);
}
}

/// <summary>
/// The tokenizer's tree is written only if no explicit write has opened output yet and _UCF returns
/// a node. Top-level nodes are visited by starting at _meI and following _tZG until null. The
/// serializer's closing call then runs and the flag is cleared, so a later write opens a fresh
/// output.
/// </summary>
public async Task FlushPendingAsync()
{if(!_outputOpened&&_tokenizer._UCF()!=null){
await EnsureOutputOpenedAsync();
NodeScope child=_tokenizer._meI();
while(child!=null)
{
await WriteNodeAsync(child);
child=child._tZG();
}
}
await _serializer._xrd();
_outputOpened=false;}

public void FlushPending()
{if(!_outputOpened&&_tokenizer._UCF()!=null){
EnsureOutputOpened();
for(NodeScope child=_tokenizer._meI();child!=null;child=child._tZG())
{
WriteNode(child);
}
}
_serializer._QOH();
_outputOpened=false;}

/// <summary>
/// Every write in this group opens output first and then makes one serializer call. The synchronous
/// calls here are the ones WriteNode reuses when replaying a tree.
/// </summary>
public async Task WriteStringAsync(string name,string value)
{
await EnsureOutputOpenedAsync();
await _serializer._7Qc(name,value);
}
public void WriteString(string name,string value)
{
EnsureOutputOpened();
_serializer._4md(name,value);
}

public async Task FlushOutputAsync()
{
await EnsureOutputOpenedAsync();
await _serializer._5fI();
}
public void FlushOutput()
{
EnsureOutputOpened();
_serializer._8Id();
}

public async Task WriteElementAsync(string name,string prefix,string value)
{
await EnsureOutputOpenedAsync();
await _serializer._JBf(name,prefix,value);
}
public void WriteElement(string name,string prefix,string value)
{
EnsureOutputOpened();
_serializer._kGe(name,prefix,value);
}

public async Task WriteNameAsync(string name)
{
await EnsureOutputOpenedAsync();
await _serializer._WrG(name);
}
public void WriteName(string name)
{
EnsureOutputOpened();
_serializer._SSg(name);
}

public async Task WriteTextAsync(string text)
{
await EnsureOutputOpenedAsync();
await _serializer._CXh(text);
}
public void WriteText(string text)
{
EnsureOutputOpened();
_serializer._loe(text);
}

public async Task WriteQualifiedAsync(string name,string prefix,string value)
{
await EnsureOutputOpenedAsync();
await _serializer._QKB(name,prefix,value);
}
public void WriteQualified(string name,string prefix,string value)
{
EnsureOutputOpened();
_serializer._xs(name,prefix,value);
}

public async Task WriteRawAsync(string text)
{
await EnsureOutputOpenedAsync();
await _serializer._RwD(text);
}
public void WriteRaw(string text)
{
EnsureOutputOpened();
_serializer._gBI(text);
}

public async Task WriteAttributeAsync(string text)
{
await EnsureOutputOpenedAsync();
await _serializer._9Jd(text);
}
public void WriteAttribute(string text)
{
EnsureOutputOpened();
_serializer._mzC(text);
}

public async Task NotImplementedWriteAsync(string text)
{
throw new OAuthException(702,"Not yet implemented.");
}
public void NotImplementedWrite(string text)
{
throw new OAuthException(_a3C,"Not yet implemented.");
}

/// <summary>
/// Enabling and disabling both go through the tokenizer's _ZQH, with true and false respectively.
/// </summary>
public async Task EnableReaderAsync()
{
_tokenizer._ZQH(true);
}
public void EnableReader()
{
_tokenizer._ZQH(true);
}

public async Task DisableReaderAsync()
{
_tokenizer._ZQH(false);
}
public void DisableReader()
{
_tokenizer._ZQH(false);
}

public async Task NotImplementedReadAsync(string text)
{
throw new OAuthException(702,"Not yet implemented.");
}
public void NotImplementedRead(string text)
{
throw new OAuthException(_a3C,"Not yet implemented.");
}

public async Task LoadEntityAsync(string name)
{
await _tokenizer._1jC(name);
}

public async Task ParseEntityAsync(string name)
{
await _tokenizer._ORG(name);
}

/// <summary>
/// The stream is only stored here. It is read on the next ReadInput and closed according to
/// _closeInputAfterProcess.
/// </summary>
public async Task AssignInputAsync(FtpLogging.ByteStream stream)
{
_inputStream=stream;
}
public void AssignInput(FtpLogging.ByteStream stream)
{
_inputStream=stream;
}

/// <summary>
/// The stream reaches the serializer only when output is next opened; an assignment made while
/// _outputOpened is true takes effect after the next flush or reset.
/// </summary>
public async Task AssignOutputAsync(FtpLogging.ByteStream stream)
{
_outputStream=stream;
}
public void AssignOutput(FtpLogging.ByteStream stream)
{
_outputStream=stream;
}

/// <summary>
/// ParseBool and the HasXPath option both return the tokenizer's _1QF result for the given string.
/// </summary>
public async Task<bool> ParseBoolAsync(string value)
{
return _tokenizer._1QF(value);
}
public bool ParseBool(string value)
{
return _tokenizer._1QF(value);
}

public async Task<bool> CheckNameAsync(string name)
{
return _tokenizer._VgH(name);
}
public bool CheckName(string name)
{
return _tokenizer._VgH(name);
}

public async Task<string> ParseTextAsync(string text)
{
return _tokenizer._glg(text);
}
public string ParseText(string text)
{
return _tokenizer._glg(text);
}

public async Task ResetReaderAsync()
{
await _tokenizer._LCG();
}
public void ResetReader()
{
_tokenizer._kwh();
}

/// <summary>
/// Handles three kinds of node. A node for which _iAh is true is cast to ElementEventArgs and
/// passed to _2EG. A node for which _rGF is true is cast to NodeEventArgs and written through _loe,
/// the call WriteText uses. Any other node is written as an element: an opening through _4md as in
/// WriteString, one _kGe call per entry of _oRf as in WriteElement, its _k6g children in index
/// order, then _mzC with _tvC and finally _8Id. Recursion goes as deep as the tree.
/// </summary>
private void WriteNode(NodeScope node)
{
if(node._iAh()){
_serializer._2EG(((ElementEventArgs)(object)node)._5d);return;}
if(node._rGF()){
_serializer._loe(((NodeEventArgs)(object)node)._BGg);return;}
_serializer._4md(node._HmE(),node._0zH());
for(int i=0;i<node._oRf.Count;i++)
{
SecurityToken attr=(SecurityToken)node._oRf[i];
_serializer._kGe(attr._N4B(),attr._gEG(),attr._j5H());
}
for(int i=0;i<node._k6g();i++)
{WriteNode(node._KDe(i));
}_serializer._mzC(node._tvC());
_serializer._8Id();
}

/// <summary>
/// Follows the same three cases and order as WriteNode but awaits the asynchronous serializer
/// calls.
/// </summary>
private async Task WriteNodeAsync(NodeScope node)
{
if(node._iAh()){
await _serializer._T8H(((ElementEventArgs)(object)node)._5d);}
else if(node._rGF()){
await _serializer._CXh(((NodeEventArgs)(object)node)._BGg);}
else{await _serializer._7Qc(node._HmE(),node._0zH());
for(int i=0;i<node._oRf.Count;i++)
{
SecurityToken attr=(SecurityToken)node._oRf[i];
await _serializer._JBf(attr._N4B(),attr._gEG(),attr._j5H());
}
for(int i=0;i<node._k6g();i++)
{await WriteNodeAsync(node._KDe(i));
}await _serializer._9Jd(node._tvC());
await _serializer._5fI();
}
}

/// <summary>
/// Runs its body only once per output session. If an output file is named, exists and _overwrite is
/// false, it throws before the serializer is given the file name or stream. A declaration is
/// written only when _GpB on the prefix map is false and _includeXmlDeclaration is true; setting
/// the IncludeXMLDeclaration option to false suppresses it whatever the map holds.
/// </summary>
private void EnsureOutputOpened()
{if(!_outputOpened){
if(_rCb(_outputFile)>0){
FtpLogging.ByteBufferStream outputFileInfo=new FtpLogging.ByteBufferStream(_outputFile);
if(!_overwrite&&outputFileInfo._4rg())
{throw new OAuthException(_v7g,"OutputFile already exists and Overwrite is False.");}
}
_serializer._m4B(_outputFile);_serializer._dwF(_outputStream);
_serializer._4xG(_closeOutputStream);
if(!_prefixMap._GpB()&&_includeXmlDeclaration){
_serializer._ODi(_prefixMap._gDh(),!StringUtil.IsBlank(_prefixMap._4AB()),_prefixMap._sXF());
}
_outputOpened=true;}
}

/// <summary>
/// Does the same setup as EnsureOutputOpened, but hands over the stream and writes the declaration
/// with awaited serializer calls. The flag is set only after all steps succeed, so a thrown
/// overwrite error leaves output unopened.
/// </summary>
private async Task EnsureOutputOpenedAsync()
{
if(_outputOpened==false)
{
if(_rCb(_outputFile)>0){
FtpLogging.ByteBufferStream outputFileInfo=new FtpLogging.ByteBufferStream(_outputFile);
if(_overwrite==false&&outputFileInfo._4rg())
{throw new OAuthException(304,"OutputFile already exists and Overwrite is False.");}
}
_serializer._m4B(_outputFile);await _serializer._ICe(_outputStream);_serializer._4xG(_closeOutputStream);
if(!_prefixMap._GpB()&&_includeXmlDeclaration){
await _serializer._m6b(_prefixMap._gDh(),!StringUtil.IsBlank(_prefixMap._4AB()),_prefixMap._sXF());
}
_outputOpened=true;
}
}


/// <summary>
/// Passes the text to the sink's FireCharacters. Like every forwarder that follows, this one and
/// its async twin check the sink for null and drop the event when there is none.
/// </summary>
public virtual void ChangeDirectory(string text)
{
if(_eventSink!=null){_eventSink.FireCharacters(text);}
}
public virtual async Task FireCharactersAsync(string text)
{if(_eventSink!=null){_eventSink.FireCharacters(text);}
}

/// <summary>
/// Sends a prefix and URI pair to FireStartPrefixMapping.
/// </summary>
public virtual void DownloadFile(string prefix,string uri)
{
if(_eventSink!=null){_eventSink.FireStartPrefixMapping(prefix,uri);}
}
public virtual async Task FireStartPrefixMappingAsync(string prefix,string uri)
{if(_eventSink!=null){_eventSink.FireStartPrefixMapping(prefix,uri);}
}

/// <summary>
/// Sends the prefix to FireEndPrefixMapping.
/// </summary>
public virtual void DeleteFile(string prefix)
{
if(_eventSink!=null){_eventSink.FireEndPrefixMapping(prefix);}
}
public virtual async Task FireEndPrefixMappingAsync(string prefix)
{if(_eventSink!=null){_eventSink.FireEndPrefixMapping(prefix);}
}

/// <summary>
/// Sends the text to FireIgnorableWhitespace.
/// </summary>
public virtual void MakeDirectory(string text)
{
if(_eventSink!=null){_eventSink.FireIgnorableWhitespace(text);}
}
public virtual async Task FireIgnorableWhitespaceAsync(string text)
{if(_eventSink!=null){_eventSink.FireIgnorableWhitespace(text);}
}

/// <summary>
/// Sends the entity name and its values array unchanged to FireEvalEntity.
/// </summary>
public virtual void SetPermissions(string entity,string[] values)
{
if(_eventSink!=null){_eventSink.FireEvalEntity(entity,values);}
}
public virtual async Task FireEvalEntityAsync(string entity,string[] values)
{if(_eventSink!=null){_eventSink.FireEvalEntity(entity,values);}
}

/// <summary>
/// Sends the element's local name, prefix, URI and empty flag to FireStartElement.
/// </summary>
public virtual void SetFileTimes(string localName,string prefix,string uri,bool isEmpty)
{
if(_eventSink!=null){_eventSink.FireStartElement(localName,prefix,uri,isEmpty);}
}
public virtual async Task FireStartElementAsync(string localName,string prefix,string uri,bool isEmpty)
{if(_eventSink!=null){_eventSink.FireStartElement(localName,prefix,uri,isEmpty);}
}

/// <summary>
/// Sends the same four values to FireEndElement.
/// </summary>
public virtual void RenameFile(string localName,string prefix,string uri,bool isEmpty)
{
if(_eventSink!=null){_eventSink.FireEndElement(localName,prefix,uri,isEmpty);}
}
public virtual async Task FireEndElementAsync(string localName,string prefix,string uri,bool isEmpty)
{if(_eventSink!=null){_eventSink.FireEndElement(localName,prefix,uri,isEmpty);}
}

/// <summary>
/// Sends the text to FirePI.
/// </summary>
public virtual void GetFileSize(string text)
{
if(_eventSink!=null){_eventSink.FirePI(text);}
}
public virtual async Task FirePIAsync(string text)
{if(_eventSink!=null){_eventSink.FirePI(text);}
}

/// <summary>
/// Sends the text to FireComment.
/// </summary>
public virtual void RemoveDirectory(string text)
{
if(_eventSink!=null){_eventSink.FireComment(text);}
}
public virtual async Task FireCommentAsync(string text)
{if(_eventSink!=null){_eventSink.FireComment(text);}
}

/// <summary>
/// Sends the text and the section type to FireSpecialSection.
/// </summary>
public virtual void UploadFile(string text,string sectionType)
{
if(_eventSink!=null){_eventSink.FireSpecialSection(text,sectionType);}
}
public virtual async Task FireSpecialSectionAsync(string text,string sectionType)
{if(_eventSink!=null){_eventSink.FireSpecialSection(text,sectionType);}
}

/// <summary>
/// Sends the text to FireMeta.
/// </summary>
public virtual void ListDirectory(string text)
{
if(_eventSink!=null){_eventSink.FireMeta(text);}
}
public virtual async Task FireMetaAsync(string text)
{if(_eventSink!=null){_eventSink.FireMeta(text);}
}

/// <summary>
/// Overrides the base method so the code and description reach the sink's FireError event.
/// </summary>
public override void WriteLine(int code,string description)
{
if(_eventSink!=null){_eventSink.FireError(code,description);}
}

public virtual void FireXML(string text)
{
if(_eventSink!=null){_eventSink.FireXML(text);}
}

/// <summary>
/// Each branch tests the option name with _I0d. Where a branch supports both directions, _odf
/// chooses between them: when false, the parsed value is applied and an empty string is returned;
/// when true, the current value is returned as text, with a null string value returned as empty.
/// HasXPath works only in the _odf-false direction, while XContents, RawText and Interrupt work
/// only in the true direction.
/// </summary>
protected internal override async Task<string> ProcessOptionAsync(ConfigLine e)
{
// These six names are handled entirely by the tokenizer's own option processing, and so is
// XPathCaseSensitive further down.
if(e._I0d("HTMLComments")||e._I0d("ErrorOnEmptyAttr")||e._I0d("CheckPendingException")||e._I0d("CurrentElementOffset")||e._I0d("ValidateLessThanSign")||e._I0d("AllowReservedCharacters")){return await _tokenizer.ProcessOptionAsync(e);}
else if(e._I0d("IgnoreBadAttributePrefixes")){
// Boolean settings read their value through _irB and report it with ToString. String settings such
// as EOL, Indent, ExtraSpaceChars and ExtraNameChars use _hvi, and QuoteChar keeps only the first
// character of that string.
if(!e._odf()){_tokenizer._X6D(e._irB());return "";}else{return _tokenizer._gIc().ToString();}
}
else if(e._I0d("IgnoreBadElementPrefixes"))
{if(!e._odf()){_tokenizer._6xi(e._irB());return "";}else{return _tokenizer._aUd().ToString();}
}
else if(e._I0d("CacheContent"))
{if(!e._odf()){_tokenizer._xdH(e._irB());return "";}else{return _tokenizer._q2G().ToString();}
}
else if(e._I0d("ResolveXPathOnSet"))
{if(!e._odf()){_tokenizer._15F(e._irB());return "";}else{return _tokenizer._0qH().ToString();}
}
else if(e._I0d("CustomNamespace"))
{if(!e._odf()){_tokenizer._nmd(e._hvi());return "";}else{return "";}
}
else if(e._I0d("PreserveWhitespace"))
{if(!e._odf()){_tokenizer._byB(e._irB());return "";}else{return _tokenizer._aAh().ToString();}
}
else if(e._I0d("HasXPath")&&!e._odf())
{return _tokenizer._1QF(e._hvi()).ToString();}
else if(e._I0d("XPathCaseSensitive")){return await _tokenizer.ProcessOptionAsync(e);}
else if(e._I0d("AllowLeadingDigit"))
{if(!e._odf()){_tokenizer._Pbh(e._irB());return "";}else{return _tokenizer._kZi().ToString();}
}
else if(e._I0d("FlushOnEOL"))
{if(!e._odf()){_tokenizer._zXG(e._irB());return "";}else{return _tokenizer._bTd().ToString();}
}
else if(e._I0d("XContents")&&e._odf())
{return _tokenizer._9Fb();}
else if(e._I0d("CloseInputStreamAfterProcess"))
{if(!e._odf()){_closeInputAfterProcess=e._irB();return "";}else{return _closeInputAfterProcess.ToString();}
}
else if(e._I0d("CloseStream")||e._I0d("CloseOutputStreamAfterProcess"))
{if(!e._odf()){_closeOutputStream=e._irB();return "";}else{return _closeOutputStream.ToString();}
}
else if(e._I0d("QuoteChar"))
{if(!e._odf()){_serializer._S2F(e._hvi()[0]);return "";}else{return _serializer._75E().ToString();}
}
else if(e._I0d("EOL"))
{if(!e._odf()){_serializer._nwH(e._hvi());return "";}else{return _serializer._RbB()??"";}
}
else if(e._I0d("IncludeXMLDeclaration"))
{if(!e._odf()){_includeXmlDeclaration=e._irB();return "";}else{return _includeXmlDeclaration.ToString();}
}
else if(e._I0d("Indent"))
{if(!e._odf()){_serializer._h0e(e._hvi());return "";}else{return _serializer._9sd()??"";}
}
else if(e._I0d("ExtraSpaceChars"))
{if(!e._odf()){_tokenizer._hBd(e._hvi());return "";}else{return _tokenizer._3IH()??"";}
}
else if(e._I0d("ExtraNameChars"))
{if(!e._odf()){_tokenizer._agi(e._hvi());return "";}else{return _tokenizer._QVF()??"";}
}
else if(e._I0d("Offset"))
{if(!e._odf()){
return "";}
else
{return _tokenizer._scg().ToString();}
}
else if(e._I0d("IncludeElementPrefix"))
{if(!e._odf()){_tokenizer._ErC(e._irB());return "";}else{return _tokenizer._iSg().ToString();}
}
else if(e._I0d("DisableEvalEntityEvent"))
{if(!e._odf()){_tokenizer._cwh(e._irB());return "";}else{return _tokenizer._ZLB().ToString();}
}
else if(e._I0d("FireAttributeEvent"))
{if(!e._odf()){_tokenizer._90C(e._irB());return "";}else{return _tokenizer._gwH().ToString();}
}
else if(e._I0d("StringProcessingOptions"))
{if(!e._odf()){_tokenizer._qhI(e._TOg());return "";}else{return _tokenizer._Txe().ToString();}
}
else if(e._I0d("RawText")&&e._odf())
{return _tokenizer._qJG();
}
else if(e._I0d("Interrupt")&&e._odf())
{_tokenizer._FTA();return "";
}
else if(e._I0d("ProcessNamespace"))
{if(!e._odf()){_tokenizer._9Of(e._irB());
// ProcessNamespace is applied to both the tokenizer and the serializer so parsing and writing use
// the same setting, but reading it reports only the tokenizer's value.
_serializer._5zE(e._irB());return "";}else{return _tokenizer._b0C().ToString();}
}
else if(e._I0d("PreserveAll"))
{if(!e._odf()){_tokenizer._5QG(e._irB());return "";}else{return _tokenizer._WZH().ToString();}
}
// Any name not matched above, including a read-only name asked for in the other direction, falls
// through to the base class.
return await BaseProcessOptionAsync(e);
}

/// <summary>
/// Lets the override reach the base implementation for names it does not handle.
/// </summary>
private Task<string> BaseProcessOptionAsync(ConfigLine e)
{
return base.ProcessOptionAsync(e);
}
}
}

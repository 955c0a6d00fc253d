/*
 * Builds SOAP 1.1 or 1.2 request envelopes from a method name, method namespace, optional header
 * XML and a parameter list, and turns responses into a DOM held by a DocumentLoader. Every public
 * action method calls RespondToChallengeAsync with an operation code, and this class overrides
 * that to reach PerformOperationAsync. That method rejects overlapping calls through the shared
 * _operation field, runs the chosen step, and on a MailException clears the body and stores the
 * error for ProcessStoredError. SerializeRequest writes the outgoing body, while ReadResponseBody
 * reloads the DOM, raises a fault error or refills _parameters from the first body element.
 * Navigation and fault getters move the loader's current node, which changes what later node reads
 * return.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
internal class SoapClient : HttpConnection {
	public const int ErrorBusy = 168;
	public const int ErrorInvalidState4 = 169;
	public const int ErrorInvalidArgument = 170;
	public const int ErrorNoMethodName = 171;
	public const int ErrorNoMethodUri = 172;
	public const int ErrorSoapFault = 173;
	public const int ErrorParameterNotFound = 174;

	/// <summary>
	/// Operation codes for PerformOperationAsync; 0 also means idle in _operation, which is why
	/// OpReset skips the busy check.
	/// </summary>
	private const int OpReset = 0;
	private const int OpSendRequest = 1;
	private const int OpProcessRequest = 2;
	private const int OpBuildPacket = 3;
	private const int OpSendPacket = 4;
	private const int OpEvalPacket = 5;

	/// <summary>
	/// Only exactly 1 selects SOAP 1.2 in the getters below, and only exactly 0 adds the SOAPAction
	/// header, so a value such as 2 gets the 1.1 envelope and content type but no SOAPAction line.
	/// </summary>
	private const int SoapVersion11 = 0;
	private const int SoapVersion12 = 1;

	/// <summary>
	/// Non-text parameter bytes are copied in slices of at most this size; a 150000-byte value goes
	/// in as 65536, 65536 and 18928 bytes.
	/// </summary>
	private const int ChunkSize = 65536;

	private const string DefaultEnvelopePrefix = "SOAP-ENV";
	private const string Soap11EnvelopeUri = "http://schemas.xmlsoap.org/soap/envelope/";
	private const string Soap12EnvelopeUri = "http://www.w3.org/2003/05/soap-envelope";
	private const string SoapEncodingUri = "http://schemas.xmlsoap.org/soap/encoding/";
	private const string Soap12NoEncodingUri = "http://www.w3.org/2003/05/soap-envelope/encoding/none";

	public const int ContentModeText = 0;
	public const int ContentModeEscaped = 1;
	public const int ContentModeXml = 2;

	private int _operation;
	private int _soapVersion;
	private DocumentLoader _xml;
	private IIPWorksComponent _events;
	/// <summary>
	/// Starts as ContentModeEscaped, so parameter values are copied into the envelope unescaped
	/// unless the mode is changed to ContentModeText.
	/// </summary>
	private int _encodingMode = 1;
	private string _encodingStyle = SoapEncodingUri;
	private string _headerXml = "";
	private string _methodName = "";
	private string _methodUri = "";
	private string _actionUri = "";
	private string _actionUriSeparator = "#";
	private ObjectList _parameters = new ObjectList();
	private string _methodNamespacePrefix = "m";
	private string _encodingStyleAttribute = "encodingStyle";
	private string _methodAttributes = "";
	/// <summary>
	/// When false, OpSendRequest skips parsing the reply and leaves _parameters and the DOM as they
	/// were.
	/// </summary>
	protected internal bool ParseResponse = true;

	/// <summary>
	/// The event sink stays null when e does not implement the interface, and every event hook
	/// below then does nothing. A MailException from setting the DOM flags or clearing the
	/// parameters is swallowed, so construction still completes.
	/// </summary>
	public SoapClient(object e, object o) : base(e, o) {
		if (e is IIPWorksComponent) {
			_events = (IIPWorksComponent) e;
		}
		
		SetRangeOffset(0L);
		_xml = new DocumentLoader(null, o);
		try {
			_xml.SetDomWasBuilt(true);
			_xml.SetBuildDom(true);
			SetParameterCount(0);
		}
		catch(MailException) {
		}
		SetFollowRedirects(true);
	}
	
	public override void Dispose3(bool e) {
		if (_xml != null) {
			_xml.Dispose();
		}
		base.Dispose3(e);
	}

	public string GetRequestPacket() {
		return StringUtil.GetString(GetBody());
	}
	/// <summary>
	/// A flag entry reads the current value and any other entry stores the raw value and returns an
	/// empty string; the four loader keys are passed to the DocumentLoader, and unknown keys go to
	/// the base class.
	/// </summary>
	protected internal override async Task<string> HandleRequestAsync(ConfigEntry e) {
		if (e.KeyEquals("IgnoreBadAttributePrefixes") || e.KeyEquals("IgnoreBadElementPrefixes") || e.KeyEquals("CacheContent") || e.KeyEquals("PreserveWhitespace")) {
			return await _xml.ReadValueAsync(e);
		}
		if (e.KeyEquals("MethodNamespacePrefix")) {
			if (e.IsFlag()) {
				return _methodNamespacePrefix;
			}
			_methodNamespacePrefix = e.GetRawValue();
			return "";
		}
		if (e.KeyEquals("EncodingStyleNamespacePrefix")) {
			if (e.IsFlag()) {
				return _encodingStyleAttribute;
			}
			_encodingStyleAttribute = e.GetRawValue();
			return "";
		}
		if (e.KeyEquals("XSubTree") && e.IsFlag()) {
			return GetNavigatorName();
		}
		if (e.KeyEquals("RequestPacket") && e.IsFlag()) {
			return GetRequestPacket();
		}
		if (e.KeyEquals("MethodAttributes")) {
			if (e.IsFlag()) {
				return _methodAttributes;
			}
			_methodAttributes = e.GetRawValue();
			return "";
		}
		if (e.KeyEquals("ActionURISeparator")) {
			if (e.IsFlag()) {
				return _actionUriSeparator;
			}
			
			// A null separator becomes empty, so a later SetMethodName would join namespace and
			// name with nothing between them.
			_actionUriSeparator = e.GetRawValue() != null ? e.GetRawValue() : "";
			return "";
		}
		if (e.KeyEquals("ParseResponse")) {
			if (e.IsFlag()) {
				return Convert.ToString( ParseResponse );
			}
			
			ParseResponse = e.GetBool();
			return "";
		}
		return await base.HandleRequestAsync(e);
	}
	
	/// <summary>
	/// Each public wrapper below only picks an operation code: Negotiate serializes, Close parses
	/// the current response text, CloseAsync2 resets, Interrupt runs the reset-and-advance step,
	/// Complete sends the existing body and Prepare serializes, sends and parses.
	/// </summary>
	public async Task NegotiateAsync() {
		await RespondToChallengeAsync(OpBuildPacket);
	}
	
	public async Task CloseAsync() {
		await RespondToChallengeAsync(OpEvalPacket);
	}
	
	public async override Task CloseAsync2() {
		await RespondToChallengeAsync(OpReset);
	}
	
	public async override Task InterruptAsync() {
		await RespondToChallengeAsync(OpProcessRequest);
	}
	
	public async Task CompleteAsync() {
		await RespondToChallengeAsync(OpSendPacket);
	}
	
	public async Task PrepareAsync() {
		await RespondToChallengeAsync(OpSendRequest);
	}
	
	/// <summary>
	/// Linear search on the label with case-sensitive string equality; with duplicate labels the
	/// first added wins, and a missing label throws error 174 instead of returning null.
	/// </summary>
	public async Task<string> GetParameterValueAsync(string e) {
		int c = _parameters.Count;
		for (int i = 0; i < c; i++) {
			TextMessage p = (TextMessage) _parameters[i];
			if (p.GetLabel().Equals(e)) {
				return p.GetText();
			}
		}
		throw new MailException(ErrorParameterNotFound, "The requested parameter was not found.");
	}
	
	public string GetParameterValue(string e) {
		for (int i = 0; i < _parameters.Count; i++) {
			TextMessage p = (TextMessage) _parameters[i];
			if (p.GetLabel().Equals(e)) {
				return p.GetText();
			}
		}
		throw new MailException(ErrorParameterNotFound, "The requested parameter was not found.");
	}
	
	/// <summary>
	/// Records a namespace declaration in the loader's list; SerializeRequest writes each one as an
	/// xmlns attribute on the Envelope, and GetEnvelopePrefix may take its prefix.
	/// </summary>
	public async Task AddHeaderAsync(string e, string o) {
		_xml.GetNamespaceList().Add(new XmlNamespace(o, e));
	}
	
	public void AddHeader(string e, string o) {
		_xml.GetNamespaceList().Add(new XmlNamespace(o, e));
	}
	
	public async Task AddParameterAsync(string e, string o) {
		_parameters.Add(new TextMessage(e, o));
	}
	
	public void AddParameter(string e, string o) {
		_parameters.Add(new TextMessage(e, o));
	}
	
	public async Task AddBinaryParameterAsync(string e, byte[] o, int u) {
		_parameters.Add(new TextMessage(e, o, u));
	}
	
	public void AddBinaryParameter(string e, byte[] o, int u) {
		_parameters.Add(new TextMessage(e, o, u));
	}
	
	public override int GetAuthState() {
		return _operation;
	}
	
	public string GetActionUri() {
		return _actionUri;
	}
	
	public void SetActionUri(string e) {
		_actionUri = (e != null) ? e : "";
	}
	
	public string GetMethodName() {
		return _methodName;
	}
	
	/// <summary>
	/// The action URI is rebuilt whenever name or namespace is non-empty, so namespace "urn:calc"
	/// and name "Add" give "urn:calc#Add", and a value set through SetActionUri is overwritten by
	/// the next call here or to SetMethodNamespace.
	/// </summary>
	public void SetMethodName(string e) {
		_methodName = (e != null) ? e : "";
		if (_methodUri.Length > 0 || _methodName.Length > 0) {
			_actionUri = _methodUri + _actionUriSeparator + _methodName;
		}
	}
	
	public string GetMethodNamespace() {
		return _methodUri;
	}
	
	public void SetMethodNamespace(string e) {
		_methodUri = (e != null) ? e : "";
		if (_methodUri.Length > 0 || _methodName.Length > 0) {
			_actionUri = _methodUri + _actionUriSeparator + _methodName;
		}
	}
	
	public int GetSoapVersion() {
		return _soapVersion;
	}
	
	/// <summary>
	/// Moving to 1.2 swaps only the default 1.1 encoding URI for the 1.2 "none" URI; a custom style
	/// is kept, and moving back to 1.1 does not restore the old value.
	/// </summary>
	public void SetSoapVersion(int e) {
		_soapVersion = e;
		if (e == SoapVersion12 && _encodingStyle.Equals(SoapEncodingUri)) {
			_encodingStyle = Soap12NoEncodingUri;
		}
	}
	
	public XmlNamespace GetHeader(int e) {
		return _xml.GetNamespaceAt(e);
	}
	
	public string GetNavigatorName() {
		return _xml.GetNodeRawValue();
	}
	
	public string GetNavigatorPath() {
		return _xml.GetNodeTailValue();
	}
	
	public ObjectList GetHeaders2() {
		return _xml.GetNamespaceList();
	}
	
	public int GetHeaderCount2() {
		return _xml.GetNamespaceCount();
	}
	
	public ObjectList GetParameters() {
		return _parameters;
	}
	
	public int GetParameterCount() {
		return _parameters.Count;
	}
	
	/// <summary>
	/// Negative counts are rejected with error 202; zero clears the list, which is how responses
	/// reset it.
	/// </summary>
	private void SetParameterCount(int e) {
		if (e < 0) {
			throw new MailException(202, "SOAPParamCount must be greater than or equal to 0.");
		}
		_parameters.SetCount(e);
	}
	
	public async Task AddParameterAsync(TextMessage e) {
		_parameters.Add(e);
	}
	
	public void AddParameter(TextMessage e) {
		_parameters.Add(e);
	}
	
	public async Task<string> GetValueAsync(string e) {
		return _xml.GetAttribute(e);
	}
	
	public string GetValue(string e) {
		return _xml.GetAttribute(e);
	}
	
	public async Task RemoveParameterAsync(int i) {
		_parameters.RemoveAt(i);
	}
	
	public void RemoveParameter(int i) {
		_parameters.RemoveAt(i);
	}
	
	public async Task<bool> HasPathAsync(string e) {
		return _xml.HasElement(e);
	}
	
	public bool HasPath(string e) {
		return _xml.HasElement(e);
	}
	
	public async Task<bool> MoveToPathAsync(string e) {
		return _xml.CanAcceptChild(e);
	}
	
	public bool MoveToPath(string e) {
		return _xml.CanAcceptChild(e);
	}
	
	/// <summary>
	/// Returns an empty string both for an empty list and for a null first entry.
	/// </summary>
	public string GetFirstParameterValue() {
		if (_parameters.Count == 0) {
			return "";
		}
		TextMessage p = (TextMessage) _parameters[0];
		if (p == null) {
			return "";
		}
		return p.GetText();
	}
	
	public string GetEncodingStyle() {
		return _encodingStyle;
	}
	
	public void SetEncodingStyle(string e) {
		_encodingStyle = (e != null) ? e : "";
	}
	
	public string GetHeaderXml() {
		return _headerXml;
	}
	
	public void SetHeaderXml(string e) {
		_headerXml = (e != null) ? e : "";
	}
	
	/// <summary>
	/// Prefers the bytes from GetRequestBody and falls back to GetBody only when that array is
	/// empty.
	/// </summary>
	public string GetResponseText() {
		byte[] r = GetRequestBody();
		return StringUtil.GetString((r.Length != 0) ? r : GetBody());
	}
	
	public void SetResponseText(string e) {
		SetBody((e != null) ? StringUtil.GetBytes(e) : LicenseChecker.Empty);
	}
	
	public int GetEncodingMode() {
		return _encodingMode;
	}
	
	public void SetEncodingMode(int e) {
		_encodingMode = e;
	}
	
	public int GetNodeCount() {
		return _xml.GetOptionFlags();
	}
	
	public void SelectNode(int e) {
		_xml.SetOptionFlags(e);
	}
	
	public ObjectList GetChildNodes() {
		return _xml.GetAttributeList();
	}
	
	public ObjectList GetBodyNodes() {
		return _xml.GetElements();
	}
	
	public int GetNodeDepth() {
		return _xml.GetNodeDepth();
	}
	
	public string GetNodeName() {
		return _xml.GetNodeValue();
	}
	
	public XmlNode GetAttribute(string e) {
		return _xml.SelectNode(e);
	}
	
	public string GetNodeNamespace() {
		return _xml.GetNodeLocalName();
	}
	
	public string GetNodeValue() {
		return _xml.GetParentValue();
	}
	
	public bool HasAttribute(string e) {
		return _xml.HasXPathMatch(e);
	}
	
	public string GetNodeText() {
		return _xml.GetCurrentXPath();
	}
	
	public void SelectPath(string e) {
		_xml.ValidateXPath(e);
	}
	
	public string GetDocumentText() {
		return _xml.GetNodeNamespace();
	}
	
	/// <summary>
	/// Mode 0 escapes the node text, mode 1 returns it as stored, mode 2 wraps it in its element,
	/// and any other mode returns an empty string.
	/// </summary>
	public string GetContent() {
		string r = "";
		switch (_encodingMode) {
			case ContentModeText:
				r = EscapeXml(_xml.GetNodeInnerText(), false);
				break;
			case ContentModeEscaped:
				r = _xml.GetNodeInnerText();
				break;
			case ContentModeXml:
				r = BuildElementXml();
				break;
		}
		return r;
	}
	
	public string GetNodeByPath(string e) {
		return _xml.GetAttributeValueByName(e);
	}
	
	public int GetChildCount() {
		return _xml.GetAttributeCount();
	}
	
	public string GetNodeValueAt(int i) {
		return _xml.GetAttributeName(i);
	}
	
	public string GetNodeNameAt(int i) {
		return _xml.GetAttributeValue(i);
	}
	
	/// <summary>
	/// A node named "a" with text "1" gives "&lt;a&gt;1&lt;/a&gt;", and empty text gives
	/// "&lt;a/&gt;"; the text is inserted without escaping.
	/// </summary>
	public string BuildElementXml() {
		if (_xml.GetNodeInnerText().Length > 0) {
			return "<" + _xml.GetNodeValue() + ">" + _xml.GetNodeInnerText() + "</" + _xml.GetNodeValue() + ">";
		}
		return "<" + _xml.GetNodeValue() + "/>";
	}
	
	public string GetEnvelopeNamespace() {
		if (GetSoapVersion() == SoapVersion12) {
			return Soap12EnvelopeUri;
		}
		return Soap11EnvelopeUri;
		
	}

	/// <summary>
	/// SOAP 1.2 carries the action inside the content type, while 1.1 sends it in the SOAPAction
	/// header written by OnHeadersReceived.
	/// </summary>
	public string GetContentType() {
		if (GetSoapVersion() == SoapVersion12) {
			return "application/soap+xml; action=\"" + _actionUri + "\";charset=UTF-8";
		}
		
		return "text/xml;charset=UTF-8";
	}
	public async override Task RespondToChallengeAsync(int e) {
		await PerformOperationAsync(e);
	}
	
	/// <summary>
	/// The event hooks below only forward to the sink and return at once when it is null.
	/// </summary>
	public async override Task ReportStatusAsync(int e, string i) {
		if (_events != null) {
			await _events.FireConnected(e, i, GetCancellationToken());
		}
	}
	
	public async override Task SendRequestAsync(String i, int e, String str, String str2, CancellationToken cancellationToken) {
		if (_events != null) {
			await _events.FireConnectionStatus(i, e, str, cancellationToken);
		}
	}
	
	public async override Task SendResponseAsync(int e, string i) {
		await base.SendResponseAsync(e, i);
		if (_events != null) {
			await _events.FireDisconnected(e, i, GetCancellationToken());
		}
	}
	
	public async override Task ApplyCredentialsAsync(String str, String str2, CancellationToken cancellationToken) {
		if (_events != null) {
			await _events.FireHeader(str, str2, cancellationToken);
		}
	}
	
	public async override Task SendFlagsAsync(string str, bool[] zArr, CancellationToken cancellationToken) {
		if(_events != null) {
			await _events.FireRedirect(str, zArr, cancellationToken);
		}
	}
	
	public async override Task OpenConnectionAsync(String str, String str2, String str3, String str4, String str5, bool z, CancellationToken cancellationToken) {
		if (_events != null) {
			await _events.FireSetCookie(str, str2, str3, str4, str5, z, cancellationToken);
		}
	}
	
	/// <summary>
	/// Only index 1 is forwarded; the same filter applies to the transfer and end hooks below.
	/// </summary>
	public async override Task WaitForReplyAsync(int i, CancellationToken cancellationToken) {
		if (i == 1 && _events != null) {
			await _events.FireStartTransfer(i, cancellationToken);
		}
	}
	
	public async override Task WriteChunkAsync(int i, long j, byte[] bArr, CancellationToken cancellationToken) {
		if (i == 1 && _events != null) {
			// The percentage comes from the counter kept for index 1 given the byte count j.
			await _events.FireTransfer(i, j, TransferCounters[i].GetPercent(j), cancellationToken);
		}
	}
	
	public async override Task ReadHeaderAsync(int i, CancellationToken cancellationToken) {
		if (i == 1 && _events != null) {
			await _events.FireEndTransfer(i, cancellationToken);
		}
	}
	
	public async override Task RaiseErrorAsync(int e, string i, CancellationToken cancellationToken) {
		if (_events != null) {
			await _events.FireError(e, i, cancellationToken);
		}
	}
	
	/// <summary>
	/// The synchronous variants block on the event task through WaitSync.
	/// </summary>
	public override void RaiseError(int e, string i) {
		if (_events != null) {
			_events.FireError(e, i, GetCancellationToken()).WaitSync();
		}
	}
	
	public async override Task ExchangeAsync(int e, string i, string str, CancellationToken cancellationToken) {
		if (_events != null) {
			await _events.FireLog(e, i, str, cancellationToken);
		}
	}
	
	public override void RaiseLog(int e, string i, string str) {
		if (_events != null) {
			_events.FireLog(e, i, str, GetCancellationToken()).WaitSync();
		}
	}

	/// <summary>
	/// Escapes &amp;, &lt; and &gt; always and double quotes only when z is true; apostrophes pass
	/// through. With z false, a&lt;b &amp; "c" becomes a&amp;lt;b &amp;amp; "c".
	/// </summary>
	private static String EscapeXml(String str, bool z) {
		var builder = new TextBuilder();
		int length = str.Length;
		for (int i = 0; i < length; i++) {
			char charAt = str[i];
			switch (charAt) {
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					builder.AppendChar(charAt);
					break;
				case '\"':
					if (z) {
						builder.AppendString("&quot;");
						break;
					} else {
						builder.AppendChar(charAt);
						break;
					}
				case '&':
					builder.AppendString("&amp;");
					break;
				case '<':
					builder.AppendString("&lt;");
					break;
				case '>':
					builder.AppendString("&gt;");
					break;
				default:
					builder.AppendChar(charAt);
					break;
			}
		}
		return builder.ToText();
	}

	/// <summary>
	/// OpReset runs ResetAsync without touching _operation. Any other code must find _operation at
	/// 0 inside the SyncRoot lock, so a second call during an operation throws error 168. The
	/// finally block always returns _operation to 0, even on failure, and handles a stored error
	/// 201 through HandleStoredErrorAsync before ProcessStoredError.
	/// </summary>
	private async Task PerformOperationAsync(int e) {
		if (e == OpReset) {
			await ResetAsync();
			return;
		}
		lock (SyncRoot) {
			if (_operation != 0) {
				throw new MailException(ErrorBusy, "Busy performing current operation.");
			}
			ResetCounters();
			_operation = e;
		}
		try {
			switch (e) {
				case OpSendRequest:
					SerializeRequest();
					try {
						// For error 151 or 163, when the Accept value contains "xml"
						// (case-sensitive), the body from GetRequestBody is parsed so fault
						// details can be read. If that parse finds a fault, its error 173 replaces
						// the original exception.
						await base.RespondToChallengeAsync(2);
					}
					catch (MailException x) {
						if (x.GetErrorCode() == 151 || x.GetErrorCode() == 163) {
							if (GetAccept().IndexOf("xml", StringComparison.Ordinal) >= 0) {
								SetBody(GetRequestBody());
								ReadResponseBody();
							}
						}
						throw x;
					}
					if (ParseResponse) {
						ReadResponseBody();
					}
					break;
				// Clears the body, advances the loader, empties the parameters and then sets state
				// 60 after the base call with code 4.
				case OpProcessRequest:
					SetBody(LicenseChecker.Empty);
					await _xml.ParseNextAsync();
					SetParameterCount(0);
					await base.RespondToChallengeAsync(4);
					SetState(60);
					break;
				case OpBuildPacket:
					SerializeRequest();
					break;
				// Sends the body already built by OpBuildPacket or SetResponseText without
				// serializing again, then clears the body after a successful call.
				case OpSendPacket:
					try {
						await base.RespondToChallengeAsync(2);
					}
					catch (MailException x) {
						if (x.GetErrorCode() == 151 || x.GetErrorCode() == 163) {
							if (GetAccept().IndexOf("xml", StringComparison.Ordinal) >= 0) {
								SetBody(GetRequestBody());
								ReadResponseBody();
							}
						}
						throw x;
					}
					SetBody(LicenseChecker.Empty);
					break;
				case OpEvalPacket:
					ReadResponseBody();
					break;
			}
		}
		catch(MailException se)
		{
			SetBody(LicenseChecker.Empty);
			StoreError(se);
		}
		finally {
			_operation = 0;
			if (StoredError != null) {
				if (StoredError.GetErrorCode() == 201) {
					await HandleStoredErrorAsync();
				}
				ProcessStoredError();
			}
		}
	}
	
	/// <summary>
	/// Added only for SOAP 1.1, and the action is written without surrounding quotes.
	/// </summary>
	protected internal override void OnHeadersReceived(TextBuilder builder) {
		if (GetSoapVersion() == SoapVersion11) {
			builder.AppendString("SOAPAction: " + _actionUri + Crlf);
		}
	}

	/// <summary>
	/// The first declared namespace whose URI equals the envelope URI supplies the prefix;
	/// SerializeRequest then skips that declaration so xmlns is not written twice. Without a match,
	/// "SOAP-ENV" is used.
	/// </summary>
	private string GetEnvelopePrefix() {
		int c = GetHeaders2().Count;
		string envelopeUri = GetEnvelopeNamespace();
		for (int i = 0; i < c; i++) {
			XmlNamespace a = (XmlNamespace) GetHeaders2()[i];
			if (StringUtil.AreEqual(envelopeUri, a.GetUri())) {
				return a.GetPrefix();
			}
		}
		return DefaultEnvelopePrefix;
	}

	/// <summary>
	/// The TextMessage takes its arguments in a different order: str3 is passed second and str2
	/// third.
	/// </summary>
	protected internal async Task AddTypedParameterAsync(string str, string str2, string str3) {
		await AddParameterAsync(new TextMessage(str, str3, str2));
	}
	
	/// <summary>
	/// Method name and namespace are both required. An empty user agent is replaced by the content
	/// type. With defaults, name "Add" and namespace "urn:calc", the body is the XML declaration,
	/// then a SOAP-ENV:Envelope with the 1.1 envelope and encodingStyle attributes, then
	/// SOAP-ENV:Body holding m:Add with xmlns:m="urn:calc", the parameters, and matching closing
	/// tags.
	/// </summary>
	protected internal void SerializeRequest() {
		if (_methodName.Length == 0) {
			throw new MailException(ErrorNoMethodName, "No method name. Please specify a valid MethodName.");
		}
		if (_methodUri.Length == 0) {
			throw new MailException(ErrorNoMethodUri, "No method URI. Please specify a valid MethodURI.");
		}
		if (StringUtil.IsEmpty(GetUserAgent2())) {
			SetUserAgent(GetContentType());
		}
		
		string s1 = GetEnvelopePrefix();
		string s2 = GetEnvelopeNamespace();
		
		ByteBuffer sb = new ByteBuffer();
		sb.WithEncoding("UTF-8");
		sb.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		sb.AppendText("<" + s1 + ":Envelope xmlns:" + s1 + "=\"" + s2 + "\"");
		if (_encodingStyle.Length > 0) {
			sb.AppendText(" " + s1 + ":" + _encodingStyleAttribute + "=\"" + _encodingStyle + "\"");
		}
		for (int i = 0; i < _xml.GetNamespaceCount(); i++) {
			XmlNamespace ns = _xml.GetNamespaceAt(i);
			if (!ns.MatchesUri(s2)) {
				sb.AppendText(" xmlns:" + ns.GetPrefix() + "=\"" + ns.GetUri() + "\"");
			}
		}
		
		sb.AppendText(">");
		if (_headerXml.Length > 0) {
			sb.AppendText("<" + s1 + ":Header>" + _headerXml + "</" + s1 + ":Header>");
		}
		
		sb.AppendText("<" + s1 + ":Body><");
		if (_methodNamespacePrefix.Length > 0) {
			sb.AppendText(_methodNamespacePrefix + ":");
		}
		sb.AppendText(_methodName);
		if (_methodUri.Length > 0) {
			sb.AppendText(" xmlns");
			if (_methodNamespacePrefix.Length > 0) {
				sb.AppendText(":" + _methodNamespacePrefix);
			}
			sb.AppendText("=\"" + _methodUri + "\"");
		}
		// A space is added only when the raw attribute text lacks a leading one.
		if (_methodAttributes != null && _methodAttributes.Length > 0) {
			if (!_methodAttributes.StartsWith(" ", StringComparison.Ordinal)) {
				sb.AppendText(" ");
			}
			sb.AppendText(_methodAttributes);
		}
		sb.AppendText(">");
		int cnt = _parameters.Count;
		for (int i2 = 0; i2 < cnt; i2++) {
			TextMessage p = (TextMessage) _parameters[i2];
			if (p != null) {
				
				string str = p.GetLabel();
				if (str == null) {
					str = "";
				}
				// The tag text becomes the element's attribute text, prefixed with a space so it
				// follows the element name.
				string str3 = p.GetTag();
				if (str3 == null) {
					str3 = "";
				} else if (str3.Length > 0) {
					if (_encodingMode == ContentModeEscaped) {
						str3 = EscapeXml(str3, true);
					}
					str3 = " " + str3;
				}
				sb.AppendText("<" + str + str3 + ">");
				// Size 0 gives an empty element pair. Mode 0 escapes the text; modes 1 and 2 copy
				// the stored bytes as they are, so the caller must already supply valid XML
				// content for them.
				int length = p.GetSize();
				if (length == 0) {
					sb.AppendText("");
				} else if (_encodingMode == ContentModeText) {
					string text = p.GetText();
					text = EscapeXml(text, false);
					sb.AppendText(text);
				} else {
					int offset = 0;
					int remaining = length;
					while (remaining > 0) {
						int length2 = (remaining > ChunkSize) ? ChunkSize : remaining;
						sb.AppendBytes(p.GetBytes(offset, length2));
						remaining -= length2;
						offset += length2;
					}
				}
				sb.AppendText("</" + str + ">");
			}
		}
		// The closing method tag must repeat the prefix used on the opening tag or the envelope is
		// not well formed.
		if (_methodNamespacePrefix.Length > 0) {
			sb.AppendText("</" + _methodNamespacePrefix + ":");
		} else {
			sb.AppendText("</");
		}
		sb.AppendText(_methodName + ">" + "</" + s1 + ":Body>");
		sb.AppendText("</" + s1 + ":Envelope>");
		SetBody(sb.ToArray());
	}
	
	protected internal void LoadResponse() {
		_xml.WriteElement(GetResponseText(), false);
	}
	
	/// <summary>
	/// On a Fault the current node stays on it for the fault getters and error 173 is thrown before
	/// _parameters is cleared. Otherwise each child of the first Body element becomes a parameter
	/// until a child path fails. The paths are written without namespace prefixes.
	/// </summary>
	protected internal void ReadResponseBody() {
		LoadResponse();
		if (_xml.HasXPathMatch("/Envelope/Body/Fault")) {
			_xml.ValidateXPath("/Envelope/Body/Fault");
			throw new MailException(ErrorSoapFault, "SOAP Fault. See the FaultCode or FaultString property for details.");
		}
		SetParameterCount(0);
		if (_xml.CanAcceptChild("/Envelope/Body/[1]")) {
			int cnt = _xml.GetElements().Count;
			for (int i = 1; i <= cnt; i++) {
				if (!_xml.CanAcceptChild("/Envelope/Body/[1]/[" + i + "]")) {
					break;
				}
				
				// Attributes are joined by local name with prefixes dropped: a child result with
				// xsi:type="xsd:int" and text 5 becomes label "result", text "5" and attribute
				// text type="xsd:int".
				var builder = new TextBuilder();
				bool flag = true;
				int count = _xml.Attributes.Count;
				for (int i2 = 0; i2 < count; i2++) {
					AttributeEntry2 attribute = (AttributeEntry2) _xml.Attributes[i2];
					if (!flag) {
						builder.AppendChar(' ');
					}
					builder.AppendString(attribute.GetLocalName()).AppendString("=\"").AppendString(attribute.GetValue()).AppendString("\"");
					flag = false;
				}
				_parameters.Add(new TextMessage(_xml.GetNodeValue(), _xml.GetNodeInnerText(), builder.ToText()));
			}
		}
	}
	/// <summary>
	/// SOAP 1.2 joins Code/Value and, if present, the sibling Subcode/Value with a space, giving
	/// for example "env:Sender m:BadInput"; 1.1 reads faultcode. The current node is left on the
	/// last match.
	/// </summary>
	public string GetFaultCode() {
		string r = "";
		if (GetSoapVersion() == SoapVersion12) {
			if (_xml.HasXPathMatch("/Envelope/Body/Fault/Code/Value")) {
				_xml.ValidateXPath("/Envelope/Body/Fault/Code/Value");
				r = _xml.GetNodeInnerText();
				if (_xml.HasXPathMatch("../Subcode/Value")) {
					_xml.ValidateXPath("../Subcode/Value");
					r = r + " " + _xml.GetNodeInnerText();
				}
			}
		}
		else if (_xml.HasXPathMatch("/Envelope/Body/Fault/faultcode")) {
			_xml.ValidateXPath("/Envelope/Body/Fault/faultcode");
			r = _xml.GetNodeInnerText();
		}
		return r;
	}
	
	public string GetFaultString() {
		if (GetSoapVersion() == SoapVersion12) {
			if (_xml.HasXPathMatch("/Envelope/Body/Fault/Reason/Text")) {
				_xml.ValidateXPath("/Envelope/Body/Fault/Reason/Text");
				return _xml.GetNodeInnerText();
			}
		}
		else if (_xml.HasXPathMatch("/Envelope/Body/Fault/faultstring")) {
			_xml.ValidateXPath("/Envelope/Body/Fault/faultstring");
			return _xml.GetNodeInnerText();
		}
		return "";
	}
	
	public string GetFaultActor() {
		if (GetSoapVersion() == SoapVersion12) {
			if (_xml.HasXPathMatch("/Envelope/Body/Fault/Role")) {
				_xml.ValidateXPath("/Envelope/Body/Fault/Role");
				return _xml.GetNodeInnerText();
			}
		}
		else if (_xml.HasXPathMatch("/Envelope/Body/Fault/faultactor")) {
			_xml.ValidateXPath("/Envelope/Body/Fault/faultactor");
			return _xml.GetNodeInnerText();
		}
		return "";
	}
	
	/// <summary>
	/// SOAP 1.2 looks under Detail and 1.1 under detail; these fault getters return an empty string
	/// when the element is missing.
	/// </summary>
	public string GetFaultErrorCode() {
		if (GetSoapVersion() == SoapVersion12) {
			if (_xml.HasXPathMatch("/Envelope/Body/Fault/Detail/errorcode")) {
				_xml.ValidateXPath("/Envelope/Body/Fault/Detail/errorcode");
				return _xml.GetNodeInnerText();
			}
		}
		else if (_xml.HasXPathMatch("/Envelope/Body/Fault/detail/errorcode")) {
			_xml.ValidateXPath("/Envelope/Body/Fault/detail/errorcode");
			return _xml.GetNodeInnerText();
		}
		return "";
	}
	
	public string GetFaultErrorString() {
		if (GetSoapVersion() == SoapVersion12) {
			if (_xml.HasXPathMatch("/Envelope/Body/Fault/Detail/errorstring")) {
				_xml.ValidateXPath("/Envelope/Body/Fault/Detail/errorstring");
				return _xml.GetNodeInnerText();
			}
		}
		else if (_xml.HasXPathMatch("/Envelope/Body/Fault/detail/errorstring")) {
			_xml.ValidateXPath("/Envelope/Body/Fault/detail/errorstring");
			return _xml.GetNodeInnerText();
		}
		return "";
	}
}
}

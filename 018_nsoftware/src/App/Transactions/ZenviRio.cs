/*
 * Serves a SOAP endpoint for a sync connector, writes the XML setup file that points the connector
 * at that endpoint, and defines a received-payment transaction record. QbwcSoapHandler takes
 * request XML either as a string or from an HTTP input stream. It picks the operation by the first
 * element under the SOAP Body and raises the matching event on its IConnectorEvents listener,
 * passing one-element arrays that the listener may fill. It then builds the reply from those
 * arrays and wraps it in a SOAP envelope. The call order is: supply the request, call
 * ReadRequestStream, then read GetResponseXml or call SendResponse. WriteQwcFile turns a
 * QwcFileInfo into a file, and ReceivePayment builds its fields in ResetState and adds auto-apply
 * and applied-to rules.
 */
namespace App.Transactions {
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.IO;
	using System.Web;
	using System.Net.Mail;
	using System.Security.Cryptography;

	#pragma warning disable 1591
	/// <summary>
	/// Implements IConnectorEvents itself and forwards each Fire call to the listener given at
	/// construction, so every Handle method raises its event through the same interface.
	/// </summary>
	internal sealed class QbwcSoapHandler : ConnectionBase, IConnectorEvents {
		bool overwriteExisting;
		/// <summary>
		/// Stays null when the ui argument does not implement IConnectorEvents; every Fire method
		/// then does nothing, and each handler builds its reply from the defaults it put in its
		/// arrays.
		/// </summary>
		IConnectorEvents events = null;
		/// <summary>
		/// requestXml and inputStream are alternatives: each setter clears the other, and
		/// ReadRequestStream reads the stream whenever it is non-null and the string otherwise.
		/// </summary>
		string requestXml = "";
		string responseXml = "";
		HttpStream inputStream = null;
		/// <summary>
		/// When set, HandleRequest also writes the enveloped reply to this stream; responseXml
		/// keeps the same text either way.
		/// </summary>
		HttpStream outputStream = null;
		QwcFileInfo qwcInfo = new QwcFileInfo();
		/// <summary>
		/// One reader is reused for every request; HandleRequest calls t and Z on it with the new
		/// data before any path lookup, and GetNodeText reads through it afterwards.
		/// </summary>
		SoapXmlReader xmlReader = new SoapXmlReader(null, new Object());
		public QbwcSoapHandler(object ui, object d) : base(d) {
			if (ui is IConnectorEvents) {
				events = (IConnectorEvents)ui;
			}
			overwriteExisting = false;
		}
		public QwcFileInfo GetQwcInfo() { return qwcInfo; }
		public void SetQwcInfo(QwcFileInfo value) { qwcInfo = value; }
		public bool GetOverwriteExisting() { return overwriteExisting; }
		public void SetOverwriteExisting(bool value) { overwriteExisting = value; }
		public string GetRequestXml() { return requestXml; }
		/// <summary>
		/// Dropping inputStream makes the next ReadRequestStream use this string.
		/// </summary>
		public void SetRequestXml(string value) { requestXml = value; inputStream = null; }
		public string GetResponseXml() { return responseXml; }
		public void SetResponseXml(string value) { responseXml = value; outputStream = null; }
		/// <summary>
		/// A non-null stream empties requestXml; passing null only detaches the stream and leaves
		/// requestXml as it is.
		/// </summary>
		public void SetInputStream(HttpStream value) { inputStream = value; if (inputStream != null) { requestXml = ""; } }
		/// <summary>
		/// A non-null stream empties responseXml until the next HandleRequest fills it again.
		/// </summary>
		public void SetOutputStream(HttpStream value) { outputStream = value; if (outputStream != null) { responseXml = ""; } }
		/// <summary>
		/// The whole document is built in memory before the file is touched. A missing required
		/// property (828) or an out-of-range enum code (829 to 831) therefore throws without
		/// creating or changing any file.
		/// </summary>
		public void WriteQwcFile(string file) {
			if (!(file != null && file.Length > 0)) {
				throw new QbStatus(825, "File path should not be empty.");
			}
			System.Text.StringBuilder xmlData = new System.Text.StringBuilder();
			xmlData.Append("<?xml version=\"1.0\"?>\r\n");
			xmlData.Append("<QBWCXML>\r\n");
			AppendElement(xmlData, "AppName", qwcInfo.GetAppName(), "AppName", true);
			// AppID is required but may be blank, so an empty AppId writes an empty AppID element
			// instead of throwing 828.
			AppendElement(xmlData, "AppID", qwcInfo.GetAppId(), "AppId", true, true);
			AppendElement(xmlData, "AppURL", qwcInfo.GetAppUrl(), "AppURL", true);
			AppendElement(xmlData, "AppDisplayName", qwcInfo.GetAppDisplayName(), "AppDisplayName", false);
			AppendElement(xmlData, "AppDescription", qwcInfo.GetAppDescription(), "AppDescription", true);
			AppendElement(xmlData, "AppSupport", qwcInfo.GetAppSupportUrl(), "AppSupportURL", true);
			AppendElement(xmlData, "AppUniqueName", qwcInfo.GetAppUniqueName(), "AppUniqueName", false);
			AppendElement(xmlData, "OwnerID", qwcInfo.GetOwnerId(), "OwnerId", true);
			AppendElement(xmlData, "FileID", qwcInfo.GetFileId(), "FileId", true);
			AppendElement(xmlData, "UserName", qwcInfo.GetUser(), "User", true);
			// ToQbTypeText never returns empty text, so the required check here cannot fail; a
			// QbType outside 0..1 throws 830 before this append.
			AppendElement(xmlData, "QBType", ToQbTypeText(qwcInfo.GetQbType()), "QBType", true);
			AppendElement(xmlData, "Style", qwcInfo.GetStyle(), "Style", false);
			// AuthFlags is written only for QbType 0; for QbType 1 it is left out even when set.
			if (qwcInfo.GetQbType() == 0) {
				AppendElement(xmlData, "AuthFlags", qwcInfo.GetAuthFlags(), "AuthFlags", false);
			}
			// ""+true gives "True", which is lowered to "true". This text is never empty, so these
			// optional elements are always written.
			AppendElement(xmlData, "IsReadOnly", (""+qwcInfo.GetIsReadOnly()).ToLower(), "IsReadOnly", false);
			AppendElement(xmlData, "Notify", (""+qwcInfo.GetNotify()).ToLower(), "Notify", false);
			AppendElement(xmlData, "PersonalDataPref", ToPersonalDataPrefText(qwcInfo.GetPersonalDataPref()), "PersonalDataPref", false);
			// A zero interval leaves out the Scheduler block. Any other int, including a negative
			// one, is written inside it as-is and is not escaped.
			if (qwcInfo.GetRunEveryNSeconds() != 0) {
				String runEveryNSeconds = "<Scheduler><RunEveryNSeconds>" + qwcInfo.GetRunEveryNSeconds() + "</RunEveryNSeconds></Scheduler>\r\n";
				xmlData.Append(runEveryNSeconds);
			}
			AppendElement(xmlData, "UnattendedModePref", ToUnattendedModeText(qwcInfo.GetUnattendedModePref()), "UnattendedModePref", false);
			xmlData.Append("</QBWCXML>");
			// When V() is false, P() is called and must return true: an IOException from it
			// becomes QbStatus 825 and a false result becomes NativeException 825. When V() is
			// true, the write goes ahead only if overwriteExisting is set.
			QwcFileHandle f = new QwcFileHandle(file);
			if (!(f.V())) {
				bool log = false;
				try {
					log = f.P();
				}
				catch (System.IO.IOException e) {
					throw new QbStatus(825, "Error creating file: " + NativeException.U(e));
				}
				if (!(log)) {
					throw new NativeException(825, "File creation failed.");
				}
			} else {
				if (!(overwriteExisting)) {
					throw new NativeException(825, "File exists but Overwrite property is false.");
				}
			}
			Stream fs = null;
			try {
				// Only a FileNotFoundException from opening the stream is turned into
				// NativeException 825; other exceptions pass through unchanged.
				fs = new QwcFileStream(f, false);
			}
			catch (System.IO.FileNotFoundException) {
				throw new NativeException(825, "File not found.");
			}
			try {
				// Write, Flush and Close share one try, so an IOException from any of them becomes
				// NativeException 825 carrying NativeException.U of the caught exception.
				System.IO.TextWriter sw = new System.IO.StreamWriter(fs, System.Text.Encoding.GetEncoding("UTF-8"));
				sw.Write(xmlData.ToString());
				sw.Flush();
				sw.Close();
			}
			catch (System.IO.IOException ex) {
				throw new NativeException(825, "Error when writing file: " + NativeException.U(ex));
			}
		}
		/// <summary>
		/// Short form for elements that may not be blank; it passes allowBlank as false.
		/// </summary>
		private void AppendElement(System.Text.StringBuilder build, string element, string attribute, string attName, bool required) {
			AppendElement(build, element, attribute, attName, required, false);
		}
		private void AppendElement(System.Text.StringBuilder build, string element, string attribute, string attName, bool required, bool allowBlank) {
			// For an empty or null value: optional elements are left out, required ones throw 828
			// unless blanks are allowed, in which case an empty element is written. Values are
			// XML-escaped before they are added.
			if (!(attribute != null && attribute.Length > 0)) {
				if (!(required)) return;
				if (!(allowBlank)) throw new QbStatus(828, "Property " + attName + " in QWCFileInfo is required.");
				attribute = "" ;
			}
			build.Append("<");
			build.Append(element);
			build.Append(">");
			// SecurityElement.Escape replaces &, <, >, double quote and apostrophe with entities,
			// so the value A&B is written as A&amp;B.
			build.Append(System.Security.SecurityElement.Escape(attribute));
			build.Append("</");
			build.Append(element);
			build.Append(">\r\n");
		}
		/// <summary>
		/// Points inputStream at the body of the current ASP.NET request. requestXml is not cleared
		/// here, but ReadRequestStream prefers the stream whenever it is non-null.
		/// </summary>
		public void AcquireHttpInputStream() {
			System.Web.HttpContext context = null; 
			context = System.Web.HttpContext.Current;
			if (context == null) {
				throw new QbStatus(833, "There is not a current HTTP Context.");
			}
			System.Web.HttpRequest request = context.Request; 
			if (request == null) {
				throw new QbStatus(833, "There is no valid HTTP session from which to read a request.");
			}
			// Everything inside this try is rethrown as a new QbStatus 835 built from
			// NativeException.U of the caught exception. That includes an InvalidCastException
			// from the cast to HttpStream and the 835 thrown for a null stream.
			try {
				inputStream = (HttpStream)request.InputStream;
				if (inputStream == null) {
					throw new QbStatus(835, "HTTP request input stream is null.");
				}
			} catch (Exception ex) {
				throw new QbStatus(835, NativeException.U(ex));
			}
		}
		/// <summary>
		/// Both paths end in HandleRequest, which fills responseXml. Empty input of either kind
		/// ends in QbStatus 826 there.
		/// </summary>
		public void ReadRequestStream() {
			if (inputStream == null) {
				HandleRequest(requestXml);
			} else {
				int read = 0;
				string data = "";
				try {
					MemoryBuffer memStream = new MemoryBuffer();
					byte[] buff = new byte[1024];
					int count = 0;
					// The loop reads into a 1024-byte buffer and stops only when Nl returns -1 or
					// less; a return of 0 does not end it.
					while ((count = inputStream.Nl(buff)) > -1) {
						memStream.A(buff, 0, count);
					}
					read = memStream.s();
					// With nothing read, data stays "" and HandleRequest throws 826.
					if (read > 0) {
						data = TextUtility.z(memStream.D());
					}
				}
				catch (System.IO.IOException e) {
					throw new QbStatus(825, "Error reading request stream: " + NativeException.U(e));
				}
				HandleRequest(data);
			}
		}
		/// <summary>
		/// Writes responseXml to the current HTTP response as text/xml and ends the request. It
		/// throws 837 unless a prior ReadRequestStream produced a reply.
		/// </summary>
		public void SendResponse() {
			if (responseXml.Length == 0) {
				throw new QbStatus(837, "Response data is empty, please execute ProcessRequest method first.");
			}
			// Any exception in this try is rethrown as NativeException 836 wrapping the original.
			// That includes the 834 errors raised for a missing context, response or output
			// stream.
			try {
				System.Web.HttpContext context = System.Web.HttpContext.Current;
				if (context == null) {
					throw new QbStatus(834, "There is no HTTP environment in which to send a response.");
				}
				System.Web.HttpResponse response = context.Response;
				if (response == null) {
					throw new QbStatus(834, "There is no HTTP session in which to send a response.");
				}
				HttpStream output = null; 
				output = (HttpStream)response.OutputStream;
				if (output == null) {
					throw new QbStatus(834, "HTTP response output stream is null.");
				}
				response.ContentType = "text/xml";
				output.NN(TextUtility.fN(responseXml));
				output.H();
				// The buffered body is flushed before CompleteRequest, which makes ASP.NET skip
				// the remaining pipeline events for this request.
				response.Flush();
				// A failure to complete the request is reported through FireError instead of being
				// thrown, so the caller sees no exception for a reply that was already flushed.
				try {
					context.ApplicationInstance.CompleteRequest();
				}
				catch (Exception e) {
					FireError(836, "Error in closing response: " + e.Message);
				}
			}
			catch (Exception ex) {
				throw new NativeException(ex, 836, NativeException.U(ex));
			}
		}
		/// <summary>
		/// Checks run in order: empty data gives 826, then a false hX result for the first element
		/// under Body gives 827, then the name is dispatched.
		/// </summary>
		private void HandleRequest(string data) {
			if (!(data != null && data.Length > 0)) throw new QbStatus(826, "Request data is empty.");
			this.xmlReader.t(true);
			xmlReader.Z(data); 
			bool good = xmlReader.hX("/Envelope/Body/[1]"); 
			if (!(good)) throw new QbStatus(827, "Request data is invalid.");
			String Request = xmlReader.sq(); 
			// Reset so that the previous request's reply cannot survive a name that matches no
			// branch.
			responseXml = ""; 
			// string.Equals is ordinal and case-sensitive, so "Authenticate" would match nothing
			// and end in 827.
			if (Request.Equals("authenticate")) {
				responseXml = this.HandleAuthenticate();
			}
			else 
			if (Request.Equals("clientVersion")) {
				responseXml = this.HandleClientVersion();
			}
			else 
			if (Request.Equals("closeConnection")) {
				responseXml = this.HandleCloseConnection();
			}
			else 
			if (Request.Equals("connectionError")) {
				responseXml = HandleConnectionError();
			}
			else 
			if (Request.Equals("getInteractiveURL")) {
				responseXml = HandleGetInteractiveUrl();
			}
			else 
			if (Request.Equals("getLastError")) {
				responseXml = HandleGetLastError();
			}
			else 
			if (Request.Equals("interactiveDone")) {
				responseXml = this.HandleInteractiveDone();
			}
			else 
			if (Request.Equals("interactiveRejected")) {
				responseXml = HandleInteractiveRejected();
			}
			else 
			if (Request.Equals("receiveResponseXML")) {
				responseXml = HandleReceiveResponse();
			}
			else 
			if (Request.Equals("sendRequestXML")) {
				responseXml = HandleSendRequest();
			}
			else 
			if (Request.Equals("serverVersion")) {
				responseXml = HandleServerVersion();
			}
			// Every handler returns non-empty XML, so reaching this throw means the name matched
			// none of the eleven operations.
			if (!(responseXml != null && responseXml.Length > 0)) {
				throw new QbStatus(827, "Request data is invalid.");
			}
			
			// wrap with SOAP response envelope
			responseXml = SoapEnvelopeStart() + responseXml;
			// add close tags
			responseXml += SoapEnvelopeEnd();
			
			// The enveloped reply also goes to outputStream when one is set. An IOException while
			// writing it becomes QbStatus 825.
			if (outputStream != null) {
				try {
					outputStream.NN(TextUtility.fN(responseXml));
				}
				catch (System.IO.IOException e) {
					throw new QbStatus(825, "Error writing response stream. " + NativeException.U(e));
				}
			} 
		}
		/// <summary>
		/// Guid.ToString() gives the 36-character hyphenated hex form; this is the default ticket,
		/// and the authenticate listener may replace it.
		/// </summary>
		private String NewTicket() {
			return Guid.NewGuid().ToString();
		}
		/// <summary>
		/// Each out value is a one-element array that the listener may overwrite; the defaults
		/// decide the reply when nothing changes them.
		/// </summary>
		private String HandleAuthenticate() {
			// Extract the parameters from the request
			String strUserName = GetNodeText("/Envelope/Body/authenticate/strUserName");
			String strPassword = GetNodeText("/Envelope/Body/authenticate/strPassword");
			// Fire event
			bool[] cancel;
			// cancel starts true, so with no listener the second string is webPage[0], which is
			// "". Reaching "nvu" requires the listener to clear cancel without setting busy or
			// none.
			cancel = new bool[] {true};
			bool[] authEventBuzy;
			authEventBuzy = new bool[] {false};
			bool[] authEventNone;
			authEventNone = new bool[] {false};
			String[] ticket; 
			ticket = new String[] {NewTicket()};
			String[] webPage;
			webPage = new String[] {""};
			int[] percentageCompleted;
			percentageCompleted = new int[] {-1};
			int[] warningCode;
			warningCode = new int[] {-1};
			FireAuthenticate(strUserName, strPassword, cancel, authEventBuzy, authEventNone, ticket, webPage, percentageCompleted, warningCode);
			// build the response string 
			String response;
			response = "<authenticateResponse xmlns=\"http://developer.intuit.com/\"><authenticateResult>";
			// The result holds four strings in order: ticket, status, percentage and warning code.
			// For the status, the first match wins among busy, none, web page and nvu. A null
			// ticket becomes an empty string.
			response += "<string>" + EmptyIfNull(ticket[0]) + "</string>";
			if (authEventBuzy[0])
			{
				response += "<string>busy</string>";
			}
			else if (authEventNone[0])
			{
				response += "<string>none</string>";
			}
			else if (cancel[0])
			{
				response += "<string>" + EmptyIfNull(webPage[0]) + "</string>";
			}
			else
			{
				response += "<string>nvu</string>";
			}
			// -1 means not set for both numbers and yields an empty <string />; for example,
			// percentageCompleted 40 gives <string>40</string>.
			if (percentageCompleted[0] != -1)
			{
				response += "<string>" + percentageCompleted[0] + "</string>";
			}
			else
			{
				response += "<string />";
			}
			if (warningCode[0] != -1)
			{
				response += "<string>" + warningCode[0] + "</string>";
			}
			else
			{
				response += "<string />";
			}
			response += "</authenticateResult></authenticateResponse>";
			return response; 
		}
		/// <summary>
		/// The first array whose R result is non-zero decides the reply: suggestedURL gives an "E:"
		/// prefix, supportedVersions "W:" and currentVersion "O:". When all three give 0,
		/// clientVersionResult is empty.
		/// </summary>
		private String HandleClientVersion() {
			String lowestSupportedVersion = GetNodeText("/Envelope/Body/clientVersion/strVersion");
			// Fire event
			String[] suggestedURL = new String[]{""};
			String[] supportedVersions = new String[]{""};
			String[] currentVersion = new String[]{""};
			FireClientVersion(lowestSupportedVersion, currentVersion, suggestedURL, supportedVersions);
		
			String response; 
			response = 
			"<clientVersionResponse xmlns=\"http://developer.intuit.com/\"><clientVersionResult>"; 
			if (R(suggestedURL[0]) != 0)
			{
				response += "E:" + EmptyIfNull(suggestedURL[0]);
			}
			else if (R(supportedVersions[0]) != 0)
			{
				response += "W:" + EmptyIfNull(supportedVersions[0]);
			}
			else if (R(currentVersion[0]) != 0)
			{
				response += "O:" + currentVersion[0];
			}
			response += "</clientVersionResult></clientVersionResponse>"; 
		
			return response;
		}
		/// <summary>
		/// The listener's result text is the whole closeConnectionResult; left unset or null, the
		/// result is empty.
		/// </summary>
		private String HandleCloseConnection() {
			// Extract the parameters from the request
			String ticket = GetNodeText("/Envelope/Body/closeConnection/ticket");
			// Fire event
			String[] result;
			result = new String[]{""};
			FireCloseConnection(ticket, result);
			// build the response string
			String response;
			response = "<closeConnectionResponse xmlns=\"http://developer.intuit.com/\"><closeConnectionResult>";
			response += EmptyIfNull(result[0]);
			response += "</closeConnectionResult></closeConnectionResponse>";
			return response;
			}
		/// <summary>
		/// When R of the listener's text gives 0, the result is the literal DONE; otherwise it is
		/// the listener's text.
		/// </summary>
		private String HandleConnectionError() {
			// Extract the parameters from the request
			string ticket = GetNodeText("/Envelope/Body/connectionError/ticket");
			string hresult = GetNodeText("/Envelope/Body/connectionError/hresult");
			string message = GetNodeText("/Envelope/Body/connectionError/message");
			// Fire event
			string[] retVal;
			retVal = new String[]{""};
			FireConnectionError(ticket, hresult, message, retVal);
			String response; 
			response = "<connectionErrorResponse xmlns=\"http://developer.intuit.com/\"><connectionErrorResult>";
			if (R(retVal[0]) == 0)
			{
				response += "DONE";
			}
			else
			{
				response += EmptyIfNull(retVal[0]);
			}
			response += "</connectionErrorResult></connectionErrorResponse>";
			return response;
			}
		/// <summary>
		/// The wcTicket value is passed on, and the listener's text, or "" for null, becomes the
		/// result.
		/// </summary>
		private String HandleGetInteractiveUrl() {
			// Extract the parameters from the request
			string ticket = GetNodeText("/Envelope/Body/getInteractiveURL/wcTicket");
			// Fire event
			string[] retVal;
			retVal = new String[]{""};
			FireGetInteractiveURL(ticket, retVal);
			String response; 
			response = "<getInteractiveURLResponse xmlns=\"http://developer.intuit.com/\"><getInteractiveURLResult>";
			response += EmptyIfNull(retVal[0]);
			response += "</getInteractiveURLResult></getInteractiveURLResponse>";
			return response;
		}
		/// <summary>
		/// noOp takes priority and gives "NoOp", then interactiveMode gives "Interactive mode", and
		/// only otherwise is the lastError text used.
		/// </summary>
		private String HandleGetLastError() {
			// Extract the parameters from the request
			string ticket = GetNodeText("/Envelope/Body/getLastError/ticket");
			// Fire event
			string[] lastError;
			lastError = new String[]{""};
			bool[] noOp;
			noOp = new bool[] {false};
			bool[] interactiveMode;
			interactiveMode = new bool[] {false};
			FireGetLastError(ticket, noOp, interactiveMode, lastError);
			// Build the response string
			String response; 
			response = "<getLastErrorResponse xmlns=\"http://developer.intuit.com/\">" + "<getLastErrorResult>"; 
			if (noOp[0])
				response += "NoOp";
			else if (interactiveMode[0])
				response += "Interactive mode";
			else
				response += EmptyIfNull(lastError[0]);
			response += "</getLastErrorResult></getLastErrorResponse>";
			return response;
		}
		/// <summary>
		/// The listener's text, or "" for null, becomes interactiveDoneResult.
		/// </summary>
		private String HandleInteractiveDone() {
			// Extract the parameters from the request
			string ticket = GetNodeText("/Envelope/Body/interactiveDone/wcTicket");
			// Fire event
			string[] retVal;
			retVal = new String[]{""};
			FireInteractiveDone(ticket, retVal);
			String response; 
			response = "<interactiveDoneResponse xmlns=\"http://developer.intuit.com/\"><interactiveDoneResult>";
			response += EmptyIfNull(retVal[0]);
			response += "</interactiveDoneResult></interactiveDoneResponse>";
			return response;
		}
		/// <summary>
		/// The ticket and reason go to the listener, and its text, or "" for null, becomes
		/// interactiveRejectedResult.
		/// </summary>
		private String HandleInteractiveRejected() {
			// Extract the parameters from the request
			string ticket = GetNodeText("/Envelope/Body/interactiveRejected/wcTicket");
			string reason = GetNodeText("/Envelope/Body/interactiveRejected/reason");
			// Fire event
			string[] retVal;
			retVal = new String[]{""};
			FireInteractiveRejected(ticket, reason, retVal);
			String response;  
			response = "<interactiveRejectedResponse xmlns=\"http://developer.intuit.com/\"><interactiveRejectedResult>";
			response += EmptyIfNull(retVal[0]);
			response += "</interactiveRejectedResult></interactiveRejectedResponse>";
			return response;
		}
		/// <summary>
		/// percentageCompleted starts at 100 and is returned as the result number unless the
		/// listener changes it. holdMessageState is true exactly when R of the hresult text gives
		/// 0.
		/// </summary>
		private String HandleReceiveResponse() {
			// Extract the parameters from the request
			string ticket = GetNodeText("/Envelope/Body/receiveResponseXML/ticket");
			string strHCPResponse = GetNodeText("/Envelope/Body/receiveResponseXML/response");
			string strHRESULT = GetNodeText("/Envelope/Body/receiveResponseXML/hresult");
			string strMessage = GetNodeText("/Envelope/Body/receiveResponseXML/message");
			// Fire event
			int[] percentageCompleted;
			percentageCompleted = new int[] {100};
			bool holdMessageState;
			holdMessageState =  (R(strHRESULT) == 0);
			FireReceiveResponse(ticket, strHCPResponse, strHRESULT, strMessage, holdMessageState, percentageCompleted);
			String response; 
			response = "<receiveResponseXMLResponse xmlns=\"http://developer.intuit.com/\"><receiveResponseXMLResult>";
			response += percentageCompleted[0];
			response += "</receiveResponseXMLResult></receiveResponseXMLResponse>";
			return response;
		}
		private String HandleSendRequest() {
			// Extract the parameters from the request
			string ticket = GetNodeText("/Envelope/Body/sendRequestXML/ticket");
			string strHCPResponse = GetNodeText("/Envelope/Body/sendRequestXML/strHCPResponse");
			string strCompanyFileName = GetNodeText("/Envelope/Body/sendRequestXML/strCompanyFileName");
			string qbXMLCountry = GetNodeText("/Envelope/Body/sendRequestXML/qbXMLCountry");
			// Both version parts go through L, and only the int results are passed to the
			// listener.
			int qbXMLMajorVers = L(GetNodeText("/Envelope/Body/sendRequestXML/qbXMLMajorVers"));
			int qbXMLMinorVers = L(GetNodeText("/Envelope/Body/sendRequestXML/qbXMLMinorVers"));
			int start;
			int end;
			// Fire event
			string[] requestXML;
			requestXML = new String[]{""};
			string companyRet;
			companyRet = "";
			string hostRet;
			hostRet = "";
			string prefRet;
			prefRet = "";
			if (strHCPResponse.Length != 0)
			{
				// Each slice needs both tags found and uses the first occurrence of each. The end
				// bound is the closing tag's index plus its length: 10, 13 and 17 are the lengths
				// of "</HostRet>", "</CompanyRet>" and "</PreferencesRet>". With "</HostRet>" at
				// index 40, the bound is 50.
				start = strHCPResponse.IndexOf("<HostRet");
				end = strHCPResponse.IndexOf("</HostRet>");
				if (start != -1 && end != -1)
					hostRet = TextUtility.s(strHCPResponse, start, end + 10);
				start = strHCPResponse.IndexOf("<CompanyRet");
				end = strHCPResponse.IndexOf("</CompanyRet>");
				if (start != -1 && end != -1)
					companyRet = TextUtility.s(strHCPResponse, start, end + 13);
				start = strHCPResponse.IndexOf("<PreferencesRet");
				end = strHCPResponse.IndexOf("</PreferencesRet>");
				if (start != -1 && end != -1)
					prefRet = TextUtility.s(strHCPResponse, start, end + 17);
			}
			FireSendRequest(ticket, companyRet, hostRet, prefRet, strCompanyFileName, qbXMLCountry, qbXMLMajorVers, qbXMLMinorVers, requestXML);
			
			String response = "<sendRequestXMLResponse xmlns=\"http://developer.intuit.com/\">" + 
			"<sendRequestXMLResult>";
			// The listener's request XML is passed through QbXmlRequest.EscapeXml before it
			// becomes the result text, and a null result becomes "".
			response += EmptyIfNull(QbXmlRequest.EscapeXml(requestXML[0]));
			response += "</sendRequestXMLResult></sendRequestXMLResponse>";
			return response;
		}
		/// <summary>
		/// The request carries no parameters; the listener's version text, or "", is the whole
		/// result.
		/// </summary>
		private String HandleServerVersion() {
			// Fire event
			string[] version;
			version = new String[]{""};
			FireServerVersion(version);
			// build the response string
			String response;
			response = "<serverVersionResponse xmlns=\"http://developer.intuit.com/\"><serverVersionResult>";
			response += EmptyIfNull(version[0]);
			response += "</serverVersionResult></serverVersionResponse>";
			return response; 
		}
		/// <summary>
		/// Returns "" whenever s(pathName) is false, and only then are he and sB skipped. Handlers
		/// therefore always receive a non-null string.
		/// </summary>
		private String GetNodeText(String pathName) {
			String retVal; 
			retVal = ""; 
			bool mg = xmlReader.s(pathName);
			if (mg) {
				xmlReader.he(pathName);
				retVal = xmlReader.sB();
			} 
			return retVal; 
		}
		/// <summary>
		/// Maps 0, 1 and 2 to pdpNotNeeded, pdpOptional and pdpRequired; any other value throws
		/// 829.
		/// </summary>
		private static String ToPersonalDataPrefText(int eventArgsType) {
			if (!(eventArgsType >= 0 && eventArgsType <= 2))
			{
				throw new QbStatus(829, "Invalid PersonalDataRef value.");
			}
			if (eventArgsType == 2) return "pdpRequired";
			if (eventArgsType == 1) return "pdpOptional";
			return "pdpNotNeeded";
		}
		/// <summary>
		/// Accepts only 0 and 1; WriteQwcFile also writes AuthFlags only for 0.
		/// </summary>
		private static String ToQbTypeText(int eventArgsType) {
			if (!(eventArgsType >= 0 && eventArgsType <= 1))
			{
				throw new QbStatus(830, "Invalid QBType value.");
			}
			if (eventArgsType == 0) return "QBFS";
			return "QBPOS";
		}
		/// <summary>
		/// Public, unlike the other two mappers: 1 gives umpRequired, 0 gives umpOptional, and
		/// anything else throws 831.
		/// </summary>
		public static String ToUnattendedModeText(int eventArgsType) {
			if (!(eventArgsType == 0 || eventArgsType == 1))
			{
				throw new QbStatus(831, "Invalid UnattendedModePref value.");
			}
			if (eventArgsType == 1) return "umpRequired";
			return "umpOptional";
		}
		/// <summary>
		/// With SoapEnvelopeEnd this brackets each handler's fragment; the fragment keeps its own
		/// xmlns on the response element.
		/// </summary>
		private static String SoapEnvelopeStart() {
			string outString;
			outString = "";
			outString += "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
			outString += "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
			outString += "<soap:Body>";
			return outString;
		}
		private static String SoapEnvelopeEnd() {
			string outString;
			outString = "";
			outString += "</soap:Body>";
			outString += "</soap:Envelope>";
			return outString;
		}
		/// <summary>
		/// Maps null to "" for values read back from listener arrays.
		/// </summary>
		private static String EmptyIfNull(String val) {
			if (val == null) return ""; 
			else return val;
		}
		/// <summary>
		/// Overrides the base hook so errors reach the listener; without a listener they are
		/// dropped.
		/// </summary>
		public override void FireError(int errorCode, String description) {
			if (events != null) events.FireError(errorCode, description);
		}
		/// <summary>
		/// Every Fire method forwards its arguments unchanged to the listener; with none, the
		/// arrays keep the defaults the handler set.
		/// </summary>
		public void FireAuthenticate(String strUserName, String strPassword, bool[] cancel, bool[] authEventBuzy, bool[] authEventNone, String[] ticket, String[] webPage, int[] percentageCompleted, int[] warningCode) {
			if (events != null) events.FireAuthenticate(strUserName, strPassword, cancel, authEventBuzy, authEventNone, ticket, webPage, percentageCompleted, warningCode);
		}
		public void FireClientVersion(String lowestSupportedVersion, String[] currentVersion, String[] suggestedURL, String[] supportedVersions) {
			if (events != null) events.FireClientVersion(lowestSupportedVersion, currentVersion, suggestedURL, supportedVersions);
		}
		public void FireCloseConnection(String ticket, String[] result) {
			if (events != null) events.FireCloseConnection(ticket, result);
		}
		public void FireConnectionError(String ticket, String hresult, String message, String[] retVal) {
			if (events != null) events.FireConnectionError(ticket, hresult, message, retVal);
		}
		public void FireGetInteractiveURL(String ticket, String[] retVal) {
			if (events != null) events.FireGetInteractiveURL(ticket, retVal);
		}
		public void FireGetLastError(String ticket, bool[] noOp, bool[] interactiveMode, String[] lastError) {
			if (events != null) events.FireGetLastError(ticket, noOp, interactiveMode, lastError);
		}
		public void FireInteractiveDone(String ticket, String[] retVal) {
			if (events != null) events.FireInteractiveDone(ticket, retVal);
		}
		public void FireInteractiveRejected(string ticket, string reason, string[] retVal) {
			if (events != null) events.FireInteractiveRejected(ticket, reason, retVal);
		}
		public void FireReceiveResponse(String ticket, String strHCPResponse, String strHRESULT, String strMessage, bool holdMessageState, int[] percentageCompleted) {
			if (events != null) events.FireReceiveResponse(ticket, strHCPResponse, strHRESULT, strMessage, holdMessageState, percentageCompleted);
		}
		public void FireSendRequest(String ticket, String hostRet, String compRet, String prefRet, String strCompanyFileName, String qbXMLCountry, int qbXMLMajorVers, int qbXMLMinorVers, String[] requestXML) {
			if (events != null) events.FireSendRequest(ticket, hostRet, compRet, prefRet, strCompanyFileName, qbXMLCountry, qbXMLMajorVers, qbXMLMinorVers, requestXML);
		}
		public void FireServerVersion(String[] version) {
			if (events != null) events.FireServerVersion(version);
		}
		/// <summary>
		/// Only the "QBType" and "Style" names are handled here. When Q() is true the current value
		/// is returned; otherwise A() or F() is stored and "" is returned. Every other name goes to
		/// the base class.
		/// </summary>
		protected internal override string ResolveRequestValue(ConnectorSettings vBDataType) {
			if (vBDataType.G("QBType")) {
				if (vBDataType.Q()) {
					return "" + qwcInfo.GetQbType();
				} else {
					qwcInfo.SetQbType(vBDataType.A()); 
				}
			} else 
			if (vBDataType.G("Style")) {
				if (vBDataType.Q()) {
					return qwcInfo.GetStyle();					
				} else {
					qwcInfo.SetStyle(vBDataType.F());
				}
			} else {
				return base.ResolveRequestValue(vBDataType);
			}
			return "";
		}
	}
	/// <summary>
	/// The int fields hold enum codes that the setters do not check. They are checked only when
	/// WriteQwcFile runs, so SetQbType(5) is accepted and later fails with 830.
	/// </summary>
	internal sealed class QwcFileInfo : System.ICloneable {
		bool isReadOnly;
		bool notify;
		int personalDataPref;
		int qbType;
		int runEveryNSeconds;
		int unattendedModePref;
		string appDescription = "";
		string appDisplayName = "";
		string appId = "";
		string appName = "";
		string appSupportUrl = "";
		string appUniqueName = "";
		string appUrl = "";
		string authFlags = "";
		string fileId = "";
		string ownerId = "";
		string style = "";
		string user = "";
		string customNote = "";
		public QwcFileInfo() {
			appDescription = "";
			appDisplayName = "";
			appId = "";
			appName = "";
			appSupportUrl = "";
			appUniqueName = "";
			this.appUrl = "";
			authFlags = "";
			fileId = "";
			isReadOnly = false;
			notify = false;
			ownerId = "";
			personalDataPref = 0;
			qbType = 0;
			runEveryNSeconds = 0;
			style = "";
			unattendedModePref = 0;
			user = "";
			this.customNote = "";
		}
		public string GetCustomNote() { return customNote; }
		public void SetCustomNote(string value) { customNote = value; }
		public string GetAppDescription() { return appDescription; }
		public void SetAppDescription(string value) { appDescription = value; }
		public string GetAppDisplayName() { return appDisplayName; }
		public void SetAppDisplayName(string value) { appDisplayName = value; }
		public string GetAppId() { return appId; }
		public void SetAppId(string value) { appId = value; }
		public string GetAppName() { return appName; }
		public void SetAppName(string value) { appName = value; }
		public string GetAppSupportUrl() { return appSupportUrl; }
		public void SetAppSupportUrl(string value) { appSupportUrl = value; }
		public string GetAppUniqueName() { return appUniqueName; }
		public void SetAppUniqueName(string value) { appUniqueName = value; }
		public string GetAppUrl() { return appUrl; }
		public void SetAppUrl(string value) { appUrl = value; }
		public string GetAuthFlags() { return authFlags; }
		public void SetAuthFlags(string value) { authFlags = value; }
		public string GetFileId() { return fileId; }
		public void SetFileId(string value) { fileId = value; }
		public bool GetIsReadOnly() { return isReadOnly; }
		public void SetIsReadOnly(bool value) { isReadOnly = value; }
		public bool GetNotify() { return notify; }
		public void SetNotify(bool value) { notify = value; }
		public string GetOwnerId() { return ownerId; }
		public void SetOwnerId(string value) { ownerId = value; }
		public int GetPersonalDataPref() { return personalDataPref; }
		public void SetPersonalDataPref(int value) { personalDataPref = value; }
		public int GetQbType() { return qbType; }
		public void SetQbType(int value) { qbType = value; }
		public int GetRunEveryNSeconds() { return runEveryNSeconds; }
		public void SetRunEveryNSeconds(int value) { runEveryNSeconds = value; }
		public string GetStyle() { return style; }
		public void SetStyle(string value) { style = value; }
		public int GetUnattendedModePref() { return unattendedModePref; }
		public void SetUnattendedModePref(int value) { unattendedModePref = value; }
		public string GetUser() { return user; }
		public void SetUser(string value) { user = value; }
		/// <summary>
		/// MemberwiseClone gives a shallow copy. Every field is a bool, an int or an immutable
		/// string, so the clone shares no changeable state with the original.
		/// </summary>
		public Object Clone() { return this.MemberwiseClone(); }
	}
	/// <summary>
	/// ResetState lays out the fields. GetOrSetField adds names for credit card info, applied-to
	/// lines and the home-currency total. BuildRequestBody enforces the auto-apply rule.
	/// </summary>
	internal sealed class ReceivePayment : TransactionOperation {
		internal TextField TransactionId;
		internal IntField TransactionNumber;
		internal TextField TimeCreated;
		internal TextField TimeModified;
		internal TextField EditSequence;
		internal ReferenceField Customer;
		internal ReferenceField ArAccount;
		internal DateField TransactionDate;
		internal TextField RefNumber;
		internal AmountField Amount;
		internal ReferenceField PaymentMethod;
		internal TextField Memo;
		internal ReferenceField DepositToAccount;
		internal AmountField UnusedPayment;
		internal AmountField UnusedCredits;
		internal AutoApplyBehavior DataExtensions;
		internal DateValueList AppliedTo;
		internal CreditCardTxnInfo CreditCardTxnInfo;
		internal ReferenceField Currency;
		/// <summary>
		/// Ranges 0 to 3 and is 2 after ResetState; 0 combined with an empty applied-to list blocks
		/// request kind 0.
		/// </summary>
		internal int AutoApplyMode;
		internal override string ObjectName() { return "ReceivePayment"; }
		internal override int GetParentIndex() { return (-1); }
		internal override int GetLineIndex() { return (-1); }
		/// <summary>
		/// Replaces every field object, so values set before a reset are lost. All twenty slots of
		/// Fields, 0 to 19, are filled; the index, not the assignment order, decides where each
		/// field sits.
		/// </summary>
		protected internal override void ResetState() {
			Fields = new QbField[20]; 
			FieldCount = 20; 
			TransactionId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
			TransactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2 , 0);
			RefNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			ArAccount = new ReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
			PaymentMethod = new ReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
			Memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
			DepositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
			Amount = new AmountField(this, "", "Amount", "TotalAmount", 1, 1, 2);
			UnusedPayment = new AmountField(this, "", "UnusedPayment", "UnusedPayment", 2, 2, 0);
			UnusedCredits = new AmountField(this, "", "UnusedCredits", "UnusedCredits", 2, 2, 0);
			CreditCardTxnInfo = new CreditCardTxnInfo(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
			AppliedTo = new DateValueList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 1, 1, 2);
			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			// ExchangeRate is assigned but not declared in this class, so it belongs to the base
			// type. Like Currency it requires version 8.0, but Flag is not called on it.
			ExchangeRate = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			CreditCardTxnInfo.SetRequiredVersion("4.1");
			CreditCardTxnInfo.Flag();
			((QbField)CreditCardTxnInfo).SetIncludeMode("EXCLUDE");
			DataExtensions = new AutoApplyBehavior(this); 
			Currency.SetRequiredVersion("8.0");
			Currency.Flag();
			ExchangeRate.SetRequiredVersion("8.0");
			AutoApplyMode = 2;
			Fields[0] = TransactionId;
			Fields[1] = this.TimeCreated;
			Fields[2] = this.TimeModified;
			Fields[3] = EditSequence;
			Fields[4] = TransactionNumber;
			Fields[8] = RefNumber;
			Fields[7] = TransactionDate;
			Fields[9] = Amount;
			Fields[10] = Currency;
			Fields[15] = UnusedPayment;
			Fields[16] = UnusedCredits;
			Fields[14] = DepositToAccount;
			Fields[6] = ArAccount;
			Fields[12] = PaymentMethod;
			Fields[5] = Customer;
			Fields[11] = ExchangeRate;
			Fields[13] = Memo;
			Fields[18] = DataExtensions;
			Fields[19] = AppliedTo;
			Fields[17] = CreditCardTxnInfo;
		}
		public ReceivePayment(object ui, object d) : base(d) {
			// Events is set only when ui implements IDataReceiver; the fields are then built by
			// ResetState.
			if (ui is IDataReceiver) Events = (IDataReceiver)ui;
			ResetState();
		}
		public int GetAutoApplyMode() { return AutoApplyMode; }
		/// <summary>
		/// Only 0 to 3 are stored; 4 or -1 throws QbStatus 104 and leaves the mode unchanged.
		/// </summary>
		public void SetAutoApplyMode(int value) { switch (value) { 
			case 0: 
			case 1:
			case 2:
			case 3:
				AutoApplyMode = value;
			break;
			default:
			throw new QbStatus(104, "Bad value for enumerated field AutoApply.");
			} 
		}
		public string GetTxnId() { return TransactionId.GetText(); }
		public string GetRefNumber() { return RefNumber.GetText(); }
		public string GetTransactionDate() { return TransactionDate.GetText(); }
		public string GetCustomerFullName() { return Customer.GetFullName(); }
		public string GetCustomerListId() { return Customer.GetListId(); }
		public string GetARAccountFullName() { return ArAccount.GetFullName(); }
		public string GetARAccountListId() { return ArAccount.GetListId(); }
		public string GetMemo() { return Memo.GetText(); }
		public string GetAmount() { return Amount.GetText(); }
		public string GetDepositToAccountFullName() { return DepositToAccount.GetFullName(); }
		public string GetDepositToAccountListId() { return DepositToAccount.GetListId(); }
		public string GetPaymentMethodFullName() { return PaymentMethod.GetFullName(); }
		public string GetPaymentMethodListId() { return PaymentMethod.GetListId(); }
		public string GetUnusedPayment() { return UnusedPayment.GetText(); }
		public string GetCreditCardTxnInfo() { return CreditCardTxnInfo.GetFormattedValue(); }
		public NativeList GetAppliedTo() { return AppliedTo.GetLines(); }
		public void SetRefNumber(string value) { RefNumber.AssignValue(value); }
		public void SetTransactionDate(string value) { TransactionDate.AssignValue(value); }
		public void SetCustomerFullName(string value) { Customer.SetFullName(value); }
		public void SetCustomerListId(string value) { Customer.SetListId(value); }
		public void SetARAccountFullName(string value) { ArAccount.SetFullName(value); }
		public void SetARAccountListId(string value) { ArAccount.SetListId(value); }
		public void SetMemo(string value) { Memo.AssignValue(value); }
		/// <summary>
		/// Amount goes through ParseAmount instead of AssignValue, unlike the text fields.
		/// </summary>
		public void SetAmount(string value) { Amount.ParseAmount(value); }
		public void SetDepositToAccountFullName(string value) { DepositToAccount.SetFullName(value); }
		public void SetDepositToAccountListId(string value) { DepositToAccount.SetListId(value); }
		public void SetPaymentMethodFullName(string value) { PaymentMethod.SetFullName(value); }
		public void SetPaymentMethodListId(string value) { PaymentMethod.SetListId(value); }
		/// <summary>
		/// The value sets the aggregate's include mode, while GetCreditCardTxnInfo returns its
		/// formatted value.
		/// </summary>
		public void SetCreditCardTxnInfo(string value) { CreditCardTxnInfo.SetIncludeMode(value); }
		/// <summary>
		/// Checks run in order and the first match handles the name. In each branch, Q() true
		/// returns a value, while Q() false stores F() and returns "".
		/// </summary>
		protected internal override string GetOrSetField(ConnectorSettings vBDataType) {
			if (vBDataType.G("CreditCardTxnInfo") || vBDataType.G("CCAggregate")) {
				if (vBDataType.Q()) return GetCreditCardTxnInfo();
				else SetCreditCardTxnInfo(vBDataType.F());
			} else
			if (vBDataType.c().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/")) {
				if (vBDataType.Q()) return CreditCardTxnInfo.GetChildValue(TextUtility.D(vBDataType.c(), 41));
				else CreditCardTxnInfo.SetChildValue(TextUtility.D(vBDataType.c(), 41), vBDataType.F());
			} else 
			if (vBDataType.c().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/")) {
				if (vBDataType.Q()) return CreditCardTxnInfo.GetChildValue(TextUtility.D(vBDataType.c(), 42));
				else CreditCardTxnInfo.SetChildValue(TextUtility.D(vBDataType.c(), 42), vBDataType.F());
			} else 
			if (vBDataType.G("TotalAmountInHomeCurrency") && vBDataType.Q()) {
				int lg; 
				lg = ResultNames.IndexOf(vBDataType.c());
				if (lg != -1) return (string)base.ResultValues.s(lg); 
				return "";
			} else
			if (vBDataType.G("AppliedToAggregate")) {
				// U() gives the line index. An index below 0, or not below GetLines().L(), returns
				// "" for both read and write; with L() at 3, index 3 returns "" and writes
				// nothing.
				int value = vBDataType.U();
				if (value < 0 || value >= AppliedTo.GetLines().L()) return "";
				AppliedToTxn az = (AppliedToTxn)AppliedTo.GetLines().i(value);

				if (vBDataType.Q()) {
					return az.GetFormattedValue();
				}
				// A write replaces that line's raw XML with F().
				az.SetRawXml(vBDataType.F());
			} else {
				return base.GetOrSetField(vBDataType);
			}
			return "";
		}
		/// <summary>
		/// Applied-to lines are parsed from the same request before the base class's own handling
		/// runs.
		/// </summary>
		protected internal override void OnParsed(QbXmlRequest v) {
			AppliedTo.ParseLines(v);
			base.OnParsed(v);
		}
		/// <summary>
		/// Updates require QBXMLVersion 6.0 or higher; older versions throw 752.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported() {
			if (!IsVersionSupported("6.0")) throw new QbStatus(752, "QBXMLVersion must be 6.0 or higher to modify Received Payments.");
		}
		/// <summary>
		/// For request kind 0, AutoApplyMode 0 with an empty applied-to list throws 201 before any
		/// body is built. Any other mode, or at least one applied line, lets the request through.
		/// </summary>
		protected internal override string BuildRequestBody(int value) {
			if (value == 0 && AutoApplyMode == 0 && GetAppliedTo().L() == 0) throw new QbStatus(201, "You must specify either the AutoApply property, or individual transactions in the ApplyTo array properties.");
			return base.BuildRequestBody(value);
		}
	}
	#pragma warning restore 1591
}

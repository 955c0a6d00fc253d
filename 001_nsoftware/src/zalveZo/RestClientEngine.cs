/*
 * Sends HTTP requests through the base component, or takes text or a local file, and feeds the
 * result to a parser whose callbacks are passed on to the events object. GET, POST and PUT each
 * set the URL, run the base action, can reject a response whose content type does not contain
 * "json", then decode the body and parse it with a fresh parser state. After any parse, if
 * errorPath is set and that path exists in the parsed data, the text found there is thrown as an
 * exception. Named configuration items go to parser settings or a local flag, and all other names
 * go to the base class.
 */
using System;
using System.IO;
using System.Threading.Tasks;
namespace zalveZo {
	internal sealed class RestClientEngine : HttpComponentBase, IParserCallbacks
	{
		/// <summary>
		/// Holds the UTF-8 byte order mark, set once by the static constructor; InputFileAsync
		/// skips these three bytes before decoding.
		/// </summary>
		private static byte[] utf8Bom;
		/// <summary>
		/// When true, SendAsync refuses any response whose content type lacks "json". It is changed
		/// through the RequireJSONContentType config item or the setter.
		/// </summary>
		private bool requireJsonContentType;

		public override void Dispose(bool disposing)
		{
			// The parser is disposed before the base class, and only if it exists.
			if (parser != null) parser.Dispose();
			base.Dispose(disposing);
		}
		public bool GetRequireJsonContentType()
		{
			return requireJsonContentType;
		}
		public void SetRequireJsonContentType(bool value)
		{
			requireJsonContentType = value;
		}
		/// <summary>
		/// Each name is matched with item.Is. A query returns the current value as a string, and
		/// any other call stores the new value and returns an empty string. Names not listed here
		/// go to the base class, and its answer is returned.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<string> ConfigAsync(ConfigItem item)
		{
			string result = "";
			if (item.Is("CacheContent")) {
				if (item.IsQuery())
				{
					result = parser.GetCacheContent().ToString() ?? "";
				} else {
					parser.SetCacheContent(item.BoolValue());
				}
			} else if (item.Is("RequireJSONContentType")) {
				if (item.IsQuery())
				{
					result = GetRequireJsonContentType().ToString() ?? "";
				} else {
					SetRequireJsonContentType(item.BoolValue());
				}
			} else if (item.Is("ReturnRawString")) {
				if (item.IsQuery())
				{
					// ReturnRawString is the opposite of the parser's unescape flag. Setting it to
					// true turns unescaping off, and a query reports the negated flag, so a value
					// that is set comes back unchanged.
					result = (!parser.GetUnescapeStrings()).ToString() ?? "";
				} else {
					parser.SetUnescapeStrings(!item.BoolValue());
				}
			} else if (item.Is("AttachedFile")) {
				if (item.IsQuery())
				{
					result = GetAttachedFile();
				} else {
					SetAttachedFile(item.StringValue());
				}
			} else if (item.Is("IgnoreExtraChars")) {
				if (item.IsQuery())
				{
					result = parser.GetIgnoreExtraChars().ToString() ?? "";
				} else {
					parser.SetIgnoreExtraChars(item.BoolValue());
				}
			} else if (item.Is("FireEventsOnBrackets")) {
				if (item.IsQuery())
				{
					result = parser.GetFireEventsOnBrackets().ToString() ?? "";
				} else {
					parser.SetFireEventsOnBrackets(item.BoolValue());
				}
			} else if (item.Is("XPathZeroBased")) {
				if (item.IsQuery())
				{
					result = parser.GetXPathZeroBased().ToString() ?? "";
				} else {
					parser.SetXPathZeroBased(item.BoolValue());
				}
			} else if (item.Is("TrackNameStackIndexes")) {
				if (item.IsQuery())
				{
					result = parser.GetTrackNameStackIndexes().ToString() ?? "";
				} else {
					parser.SetTrackNameStackIndexes(item.BoolValue());
				}
			} else if (item.Is("FireEndElementBeforeStackUpdate")) {
				if (item.IsQuery())
				{
					result = parser.GetFireEndElementBeforeStackUpdate().ToString() ?? "";
				} else {
					parser.SetFireEndElementBeforeStackUpdate(item.BoolValue());
				}
			} else if (item.Is("StringProcessingOptions")) {
				if (item.IsQuery())
				{
					result = parser.GetStringProcessingOptions().ToString() ?? "";
				} else {
					parser.SetStringProcessingOptions(item.IntValue());
				}
			} else if (item.Is("XpathNotation")) {
				if (item.IsQuery())
				{
					result = parser.GetXPathNotation().ToString() ?? "";
				} else {
					parser.SetXPathNotation(item.IntValue());
				}
			} else {
				result = await base.ConfigAsync(item);
			}
			return result;
		}
		/// <summary>
		/// Timeout goes back to -1, errorPath is cleared, auth goes to Basic, base action 4 runs,
		/// and content type goes to "text/xml", with the parser reset last. Reset below runs the
		/// same steps in the same order but blocks through TaskRunner.RunSync.
		/// </summary>
		public override async System.Threading.Tasks.Task ResetAsync()
		{
			SetTimeout(-1L);
			errorPath = "";
			SetAuthScheme(AuthScheme.Basic);
			await base.DoActionAsync(4);
			SetContentType("text/xml");
			parser.Reset();
		}
		public override void Reset()
		{
			SetTimeout(-1L);
			errorPath = "";
			SetAuthScheme(AuthScheme.Basic);
			TaskRunner.RunSync(base.DoActionAsync(4));
			SetContentType("text/xml");
			parser.Reset();
		}
		static RestClientEngine()
		{
			utf8Bom = new byte[]{239, 187, 191};
		}
		/// <summary>
		/// Passes false for reset, so the parser state is not cleared before this text is parsed,
		/// unlike files and responses.
		/// </summary>
		public async System.Threading.Tasks.Task InputTextAsync(string text)
		{
			await ParseAsync(text, false);
		}
		public async System.Threading.Tasks.Task InputFileAsync(string fileName)
		{
			// Reads the whole file into memory in chunks of 16384 bytes before any decoding
			// happens.
			ByteBuffer buffer = new ByteBuffer();
			FileInput input = null;
			try {
				try
				{
					input = new FileInput(fileName);
					byte[] chunk = new byte[16384];
					int read;
					while ((read = await input.ReadAsync(chunk, 0, chunk.Length)) > 0) {
						buffer.Write(chunk, 0, read);
					}
				}
				catch (System.IO.IOException) {
					// An IOException while opening or reading becomes error 305 with the file
					// name. An IOException on close is swallowed in the finally block.
					throw new ComponentException(305, "Can't read file \"" + fileName + "\".");
				}
			}
			finally {
				if (input != null) {
					try {
						input.Close();
					}
					catch (System.IO.IOException) {
					}
				}
			}
			byte[] data = buffer.ToArray();
			// With a BOM, decoding starts at offset 3. A 10-byte file that begins with the BOM
			// decodes its last 7 bytes with GetCharset(). Without a BOM, every byte is decoded.
			if (ByteBuffer.StartsWith(data, utf8Bom)) {
				await ParseAsync(TextCodec.Decode(data, utf8Bom.Length, data.Length - utf8Bom.Length, GetCharset()), true);
			} else {
				await ParseAsync(TextCodec.Decode(data, GetCharset()), true);
			}
		}
		public override async System.Threading.Tasks.Task GetAsync(string url)
		{
			await SendAsync(1, url);
		}
		public override async System.Threading.Tasks.Task PostAsync(string url)
		{
			await SendAsync(2, url);
		}
		public override async System.Threading.Tasks.Task PutAsync(string url)
		{
			await SendAsync(5, url);
		}
		/// <summary>
		/// The callers pass method codes 1 for GET, 2 for POST and 5 for PUT, and these go straight
		/// to DoActionAsync.
		/// </summary>
		private async System.Threading.Tasks.Task SendAsync(int method, string url)
		{
			SetUrl(url);
			await DoActionAsync(method);
			if (GetRequireJsonContentType()) {
				// The match is ordinal and case-sensitive. "application/json" passes, while
				// "APPLICATION/JSON" or "text/xml" throws error 10232 before the body is parsed.
				if (GetResponseContentType().IndexOf("json", StringComparison.Ordinal) < 0) {
					string message = "Server returned unexpected content type \"" + GetResponseContentType() + "\".";
					throw new ComponentException(10232, message);
				}
			}
			await ParseAsync(responseDecoder.Decode(GetResponseBody()), true);
		}
		/// <summary>
		/// If errorPath is non-empty and found in the parsed data, the parser is moved to that path
		/// and its text becomes the message of error 0. The parser is left positioned there
		/// afterwards.
		/// </summary>
		private async System.Threading.Tasks.Task ParseAsync(string text, bool reset)
		{
			if (reset) parser.Reset();
			await parser.ParseAsync(text);
			if (errorPath.Length > 0) {
				if (parser.HasXPath(errorPath)) {
					parser.SetXPath(errorPath);
					throw new ComponentException(0, parser.GetXText());
				}
			}
		}
		#region Event Firing Methods
		/// <summary>
		/// Each relay calls its handler only when events is set. The async versions contain no
		/// await, so they finish synchronously.
		/// </summary>
		public override async System.Threading.Tasks.Task FireConnectedAsync(int statusCode, string description)
		{
			if (events != null)
				events.OnConnected(statusCode, description);
		}
		public override void FireStatusLine(string httpVersion, int statusCode, string description, string headers)
		{
			if (events != null)
				events.OnStatusLine(httpVersion, statusCode, description);
		}
		public override async System.Threading.Tasks.Task FireDisconnectedAsync(int statusCode, string description)
		{
			if (events != null)
				events.OnDisconnected(statusCode, description);
		}
		public override void FireStartTransfer(int direction)
		{
			if (events != null)
				events.OnStartTransfer(direction);
		}
		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (events != null)
				events.OnTransfer(direction, bytesTransferred, percentDone, text);
		}
		public override void FireEndTransfer(int direction)
		{
			if (events != null)
				events.OnEndTransfer(direction);
		}
		public override void FireError(int errorCode, string description)
		{
			if (events != null)
				events.OnError(errorCode, description);
		}
		public override void FireHeader(string field, string value)
		{
			// Header and cookie events are suppressed while nestedClient is not null.
			if (events != null && nestedClient == null)
				events.OnHeader(field, value);
		}
		public override void FireServerAuthentication(string certificate, bool[] accept)
		{
			if (events != null)
				events.OnServerAuthentication(certificate, accept);
		}
		public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (events != null && nestedClient == null)
				events.OnSetCookie(name, value, expires, domain, path, secure);
		}
		public override void FireStatus(string httpVersion, int statusCode, string description)
		{
			if (events != null)
				events.OnStatus(httpVersion, statusCode, description);
		}
		public void FireCharacters(string text)
		{
			if (events != null)
				events.OnCharacters(text);
		}
		public async System.Threading.Tasks.Task FireCharactersAsync(string text)
		{
			if (events != null)
				events.OnCharacters(text);
		}
		public void FireIgnorableWhitespace(string text)
		{
			if (events != null)
				events.OnIgnorableWhitespace(text);
		}
		public async System.Threading.Tasks.Task FireIgnorableWhitespaceAsync(string text)
		{
			if (events != null)
				events.OnIgnorableWhitespace(text);
		}
		public void FireStartElement(string element)
		{
			if (events != null)
				events.OnStartElement(element);
		}
		public void FireEndElement(string element)
		{
			if (events != null)
				events.OnEndElement(element);
		}
		/// <summary>
		/// The start-document and end-document callbacks do nothing, so these parser notifications
		/// are not raised as events.
		/// </summary>
		public void FireStartDocument()
		{
		}
		public void FireEndDocument()
		{
		}
		public async System.Threading.Tasks.Task FireEndDocumentAsync()
		{
		}
		#endregion Event Firing Methods
	}
}

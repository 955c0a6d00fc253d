/*
 * Parses IMAP server replies into this client's per-mailbox and per-message fields and reports
 * what it finds through callbacks. Each parser tokenizes either the current Response line or a
 * parenthesized byte list with ResponseParser, then decodes tokens through DecodeToken and, for
 * header-like text, DecodeText. Untagged EXISTS and RECENT counts update messageCount and
 * messageCount2, LIST and ACL lines raise OnMailboxList and OnMailboxAcl, ENVELOPE data fills the
 * envelope fields and recipients, and BODYSTRUCTURE is walked recursively into OnMessagePart calls
 * with dotted section numbers. ResetState2 clears the per-message fields, and each async method
 * only seeds a state machine struct with this instance and its arguments and starts it.
 */
using System;

using FtpLogging;


using System.Globalization;

using System.IO;

using System.Runtime.CompilerServices;

using System.Threading.Tasks;

namespace FtpClient
{
	internal partial class ImapClient : ImapSessionBase
	{
		/// <summary>
		/// Error code carried by the OAuthException that RequireSelectedMailbox throws when no
		/// mailbox name is set.
		/// </summary>
		public const int MailboxNotSelectedCode = 314;
		/// <summary>
		/// Operation codes compared against BuildStoreCommand's argument: 24 prefixes the store
		/// item with "+", 25 with "-", any other value adds no sign.
		/// </summary>
		private const int FlagAddOperation = 24;
		private const int FlagRemoveOperation = 25;
		/// <summary>
		/// When currentOperation equals this value, ParseBodyStructure also reports a single-part
		/// message as section "1".
		/// </summary>
		private const int FetchBodyOperation = 56;
		/// <summary>
		/// IsIdle reports true only while this is zero.
		/// </summary>
		private int connectionState;
		private int currentOperation;
		private int messageCount;
		private long byteCount;
		private long byteCount2;
		/// <summary>
		/// Flat key/value array: each key sits at an even index and its value at the next odd
		/// index. Null when ParseExtraParameters found no '=' in its input.
		/// </summary>
		private string[] extraParameters;
		private int messageCount2;
		private bool isReadOnly;
		private bool fetchMimeHeaders;
		private bool isDeleted;
		/// <summary>
		/// Set by SetSelectedMailbox: 1 for read-only, 0 otherwise.
		/// </summary>
		private int mailboxAccessMode;
		private bool isIdleActive;
		private string mailboxFlags;
		private string bodyText2;
		private string charset2;
		private string contentType;
		private string charset;
		private string envelopeRawText;
		private string displayName;
		private string envelopeFrom;
		private ObjectList headers;
		private string contentId;
		private string envelopeInReplyTo;
		private string envelopeMessageId;
		private string envelopeReplyTo;
		private string envelopeSender;
		private string folderDelimiter;
		private string folderPrefix;
		private string folderAttributes;
		private string envelopeSubject;
		private ByteCollector messageBytes;
		private string bodyText;
		private string mimeSectionPath;
		private string commandTag;
		private string fetchItems;
		private string lastResponse;
		/// <summary>
		/// Gates encoded-word decoding in DecodeText and the decoding of extended FILENAME* values
		/// in ParseBodyPart.
		/// </summary>
		private bool decodeExtendedParams;
		private string tag;
		private string mailboxName;
		private string mimeTransferEncoding;
		/// <summary>
		/// Receives the charset parameter of the Content-Type header found in the matching
		/// BODY[section.MIME] item.
		/// </summary>
		private string cachedValue;
		private ObjectList recipients;
		private ObjectList bodyParts;
		private bool isConnected;
		/// <summary>
		/// Shared codec that converts mailbox names while isConnected is set and that decodes text
		/// in DecodeBytes. Its mode, input and format are reset on every DecodeBytes call.
		/// </summary>
		private BerWriter charsetCodec;
		protected internal string sessionKey;
		protected internal string sessionToken;
		private string gmailRaw;
		private string gmailMessageId;
		private string gmailThreadId;
		private string bodyStructureText;
		private string authorizationId;
		private string messageReference;
		private string fetchResult;
		/// <summary>
		/// Returns tag, which ParseSelectResponse fills with the trimmed UIDVALIDITY value.
		/// </summary>
		public string GetUidValidity2()
		{
			return tag;
		}

		public void SetReadOnly(bool value)
		{
			isReadOnly = value;
		}

		public string GetLastResponse()
		{
			return lastResponse;
		}

		public void SetLastResponse(string value)
		{
			// Null is stored as an empty string, so readers of lastResponse can use Length without
			// a null check.
			lastResponse = value != null ? value : "";
		}

		public string GetPartContent()
		{
			return authorizationId;
		}

		public void SetPartContent(string value)
		{
			authorizationId = value;
		}

		public string GetFetchResult()
		{
			return fetchResult;
		}

		public void SetFetchResult(string value)
		{
			fetchResult = value;
		}

		public string GetTextHeader()
		{
			return messageReference;
		}

		public void SetTextHeader(string value)
		{
			messageReference = value;
		}

		public string GetMessageSequence()
		{
			return gmailMessageId;
		}

		public void SetMessageSequence(string value)
		{
			gmailMessageId = value;
		}

		public string GetPendingSearch()
		{
			return gmailRaw;
		}

		public void SetPendingSearch(string value)
		{
			gmailRaw = value;
		}

		public string GetHeaderFields()
		{
			return gmailThreadId;
		}

		public void SetHeaderFields(string value)
		{
			gmailThreadId = value;
		}

		public string GetBodyStructureText()
		{
			return bodyStructureText;
		}

		public void SetBodyStructureText(string value)
		{
			bodyStructureText = value;
		}

		/// <summary>
		/// Always reports a body depth of zero for this client.
		/// </summary>
		protected internal override int GetBodyDepth()
		{
			return 0;
		}

		/// <summary>
		/// The async methods below share one pattern: State -1 marks the state machine as not
		/// started, and Builder.Start runs it synchronously up to its first incomplete await. The
		/// caller gets Builder.Task, which completes or faults with the machine.
		/// </summary>
		[AsyncStateMachine(typeof(FetchLiteralStateMachine))]
		internal override Task ExecuteAsync2()
		{
			FetchLiteralStateMachine stateMachine = default(FetchLiteralStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Any failure to parse, including null, empty, non-numeric or out-of-range text, yields 0.
		/// For example "12" gives 12 and "abc" gives 0, so callers cannot tell a real zero from bad
		/// input.
		/// </summary>
		internal static int ParseInt(string text)
		{
			try
			{
				return int.Parse(text);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Same contract as ParseInt for 64-bit values: every parse failure returns 0.
		/// </summary>
		internal static long ParseLong(string text)
		{
			try
			{
				return long.Parse(text);
			}
			catch (Exception)
			{
				return 0L;
			}
		}

		/// <summary>
		/// Reads the list as alternating name and value tokens. For example ("CHARSET" "UTF-8"
		/// "NAME" "a.txt") looked up with "name" returns "a.txt", because names match
		/// case-insensitively. A trailing name with no value, or no match, returns "". The value
		/// found goes through DecodeText.
		/// </summary>
		private string FindParameterValue(byte[] list, string name)
		{
			ResponseParser parser = new ResponseParser(list, true);
			while (parser.HasMore())
			{
				byte[] key = parser.ReadNext();
				if (!parser.HasMore())
				{
					return "";
				}
				byte[] value = parser.ReadNext();
				if (StringUtil.EqualsIgnoreCase(DecodeToken(key), name))
				{
					return DecodeText(DecodeToken(value));
				}
			}
			return "";
		}

		/// <summary>
		/// Skips the leading parenthesized child parts, whose first byte is 40 ('('), and unquotes
		/// the first value that follows, which is the subtype of a multipart structure. For example
		/// ((...)(...) "MIXED") yields MIXED. The loop always reads once because item starts as
		/// null. If no item is found, the result is "".
		/// </summary>
		private string ReadMultipartSubtype(byte[] data)
		{
			byte[] item = null;
			ByteCollector collector = new ByteCollector();
			for (ResponseParser parser = new ResponseParser(data, true); parser.HasMore() && (item == null || item[0] == 40); item = parser.ReadValue(false))
			{
			}
			if (item != null)
			{
				ResponseParser.ReadQuotedInto(item, 0, collector);
			}
			return collector.ToText();
		}

		/// <summary>
		/// Uses TextCodec's charset when one is configured, and otherwise falls back to
		/// StringUtil.BytesToString.
		/// </summary>
		private string DecodeToken(byte[] data)
		{
			if (TextCodec.GetCharset().Length > 0)
			{
				return TextCodec.GetString(data, 0, data.Length);
			}
			return StringUtil.BytesToString(data);
		}

		/// <summary>
		/// Handles the untagged lines of a SELECT. The first token, "*", is dropped. "* FLAGS
		/// (...)" stores the flag list, "* 12 EXISTS" sets messageCount to 12, "* 3 RECENT" sets
		/// messageCount2 to 3, and "* OK [UIDVALIDITY 42] ..." sets tag to "42". Any other line
		/// leaves state unchanged.
		/// </summary>
		private void ParseSelectResponse()
		{
			ResponseParser parser = new ResponseParser(StringUtil.ToBytes(Response));
			parser.ReadNext();
			string first = DecodeToken(parser.ReadNext());
			string second = DecodeToken(parser.ReadNext());
			if (StringUtil.EqualsIgnoreCase(first, "FLAGS"))
			{
				mailboxFlags = second;
				return;
			}
			if (StringUtil.EqualsIgnoreCase(second, "EXISTS"))
			{
				messageCount = ParseInt(first);
				return;
			}
			if (StringUtil.EqualsIgnoreCase(second, "RECENT"))
			{
				messageCount2 = ParseInt(first);
				return;
			}
			if (StringUtil.EqualsIgnoreCase(first, "OK"))
			{
				// Only the search is case-insensitive. The index found is reused on the original
				// Response, which relies on invariant lowering keeping the length of these ASCII
				// characters.
				int start = Response.ToLower(CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
				if (start == -1)
				{
					return;
				}
				start += "uidvalidity".Length;
				// Without a closing ']' after the keyword, tag keeps its previous value.
				int end = Response.IndexOf("]", start, StringComparison.Ordinal);
				if (end == -1)
				{
					return;
				}
				tag = StringUtil.Slice(Response, start, end).Trim();
			}
		}

		/// <summary>
		/// Interleaved EXISTS, RECENT or EXPUNGE lines are absorbed by HasSelectUpdate first.
		/// Otherwise a line such as "* LIST (\HasNoChildren) "/" INBOX" skips "*" and "LIST" and
		/// reads the attributes, the delimiter and the mailbox name, in that order.
		/// </summary>
		private void ParseListEntry()
		{
			if (HasSelectUpdate())
			{
				return;
			}
			ResponseParser parser = new ResponseParser(StringUtil.ToBytes(Response));
			parser.ReadNext();
			parser.ReadNext();
			string attributes = DecodeToken(parser.ReadNext());
			string delimiter = DecodeToken(parser.ReadNext());
			string name = DecodeMailboxName(DecodeToken(parser.ReadNext()));
			OnMailboxList(name, delimiter, attributes);
		}

		/// <summary>
		/// Splits "a=1,b=2" into ["a","1","b","2"]. An entry without '=', such as "c", gets an
		/// empty value. An entry that splits into more than two pieces leaves both of its slots
		/// null. Text that is blank or contains no '=' at all sets extraParameters to null.
		/// </summary>
		private void ParseExtraParameters(string text)
		{
			if (StringUtil.IsBlank(text) || !text.Contains("="))
			{
				extraParameters = null;
				return;
			}
			string[] pairs = StringUtil.Split(text, ",", true, false);
			extraParameters = new string[checked(pairs.Length * 2)];
			int last = pairs.Length - 1;
			for (int i = 0; i <= last; i = checked(i + 1))
			{
				string[] pair = StringUtil.Split(pairs[i], "=", true, false);
				if (pair.Length == 2 || (pair.Length == 1 && !StringUtil.IsBlank(pair[0])))
				{
					extraParameters[checked(i * 2)] = pair[0];
					extraParameters[checked(i * 2 + 1)] = pair.Length == 2 ? pair[1] : "";
				}
			}
		}

		/// <summary>
		/// Rebuilds the comma-joined text from the pairs. A null or blank key still gets its comma,
		/// so a skipped slot produces adjacent commas, as in "a=1,,c=3". Fewer than two slots gives
		/// "".
		/// </summary>
		private string BuildParameterString()
		{
			if (extraParameters == null || extraParameters.Length < 2)
			{
				return "";
			}
			string text = "";
			int last = checked(extraParameters.Length - 1);
			for (int i = 0; i <= last; i = checked(i + 2))
			{
				if (text.Length > 0)
				{
					text += ",";
				}
				if (extraParameters[i] != null && !StringUtil.IsBlank(extraParameters[i]))
				{
					text += extraParameters[i];
					text += "=";
					text += extraParameters[checked(i + 1)];
				}
			}
			return text;
		}

		[AsyncStateMachine(typeof(BusyStateMachine))]
		private Task SendCommandAsync3(string mailbox)
		{
			BusyStateMachine stateMachine = default(BusyStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Mailbox = mailbox;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		private string GetCommandTag()
		{
			return commandTag;
		}

		/// <summary>
		/// Looks a key up with ordinal, case-sensitive equality and returns its paired value. With
		/// pairs ["a","1"], "a" maps to "1" and "b" comes back unchanged, as does any name when
		/// there are no pairs.
		/// </summary>
		private string MapParameterValue(string name)
		{
			if (extraParameters == null || extraParameters.Length < 2 || name == null)
			{
				return name;
			}
			int last = checked(extraParameters.Length - 1);
			for (int i = 0; i <= last; i = checked(i + 2))
			{
				if (name.Equals(extraParameters[i]))
				{
					return extraParameters[checked(i + 1)];
				}
			}
			return name;
		}

		private Recipient ParseMailAddress(byte[] data)
		{
			ResponseParser parser = new ResponseParser(data, true);
			string rawName = DecodeToken(parser.ReadNext());
			string name = DecodeText(rawName);
			parser.ReadNext();
			string address = DecodeToken(parser.ReadNext());
			address = address + "@" + DecodeToken(parser.ReadNext());
			return new Recipient(name, address, "", 0);
		}

		/// <summary>
		/// Joins every address in the list as formatted by Recipient.Format, separated by ", ". An
		/// empty list or a bare "()" returns "". The loop ends at the first empty value the parser
		/// returns.
		/// </summary>
		private string FormatAddressList(byte[] data)
		{
			data = NormalizeBody(data);
			if (data.Length == 0 || (data.Length == 2 && data[0] == 40 && data[1] == 41))
			{
				return "";
			}
			ResponseParser parser = new ResponseParser(data, true);
			byte[] item = parser.ReadValue(false);
			TextBuilder builder = new TextBuilder(ParseMailAddress(item).Format());
			item = parser.ReadValue(false);
			while (item.Length != 0)
			{
				builder.Append(", ").Append(ParseMailAddress(item).Format());
				item = parser.ReadValue(false);
			}
			return builder.GetText();
		}

		/// <summary>
		/// Same walk as FormatAddressList, but returns the parsed Recipient objects; an empty list
		/// or "()" gives an empty ObjectList.
		/// </summary>
		private ObjectList ParseAddressCollection(byte[] data)
		{
			ObjectList list = new ObjectList();
			data = NormalizeBody(data);
			if (data.Length == 0 || (data.Length == 2 && data[0] == 40 && data[1] == 41))
			{
				return list;
			}
			ResponseParser parser = new ResponseParser(data, true);
			byte[] item = parser.ReadValue(false);
			list.Add(ParseMailAddress(item));
			item = parser.ReadValue(false);
			while (item.Length != 0)
			{
				list.Add(ParseMailAddress(item));
				item = parser.ReadValue(false);
			}
			return list;
		}

		/// <summary>
		/// Consumes the fields in IMAP ENVELOPE order: the first field (stored in charset),
		/// subject, from, sender, reply-to, to, cc, bcc, in-reply-to and message-id. The order of
		/// reads must not change, because each ReadNext or ReadValue advances the same parser.
		/// </summary>
		private void ParseEnvelope(byte[] data)
		{
			ResponseParser parser = new ResponseParser(data, true);
			charset = NormalizeString(DecodeToken(parser.ReadNext()));
			envelopeSubject = DecodeText(DecodeToken(parser.ReadNext()));
			envelopeFrom = FormatAddressList(parser.ReadValue(false));
			envelopeSender = FormatAddressList(parser.ReadValue(false));
			envelopeReplyTo = FormatAddressList(parser.ReadValue(false));
			ObjectList toList = ParseAddressCollection(parser.ReadValue(false));
			// To, cc and bcc entries are appended to recipients with kinds 0, 1 and 2. The list is
			// not cleared here; ResetState2 replaces it.
			int lastTo = checked(toList.Count - 1);
			for (int i = 0; i <= lastTo; i = checked(i + 1))
			{
				object item = toList[i];
				((Recipient)item).SetKind(0);
				recipients.Add(item);
			}
			ObjectList ccList = ParseAddressCollection(parser.ReadValue(false));
			int lastCc = checked(ccList.Count - 1);
			for (int j = 0; j <= lastCc; j = checked(j + 1))
			{
				object item2 = ccList[j];
				((Recipient)item2).SetKind(1);
				recipients.Add(item2);
			}
			ObjectList bccList = ParseAddressCollection(parser.ReadValue(false));
			int lastBcc = checked(bccList.Count - 1);
			for (int k = 0; k <= lastBcc; k = checked(k + 1))
			{
				object item3 = bccList[k];
				((Recipient)item3).SetKind(2);
				recipients.Add(item3);
			}
			envelopeInReplyTo = NormalizeString(DecodeToken(parser.ReadNext()));
			envelopeMessageId = NormalizeString(DecodeToken(parser.ReadNext()));
		}

		/// <summary>
		/// Checks only the built-in EXISTS, RECENT and EXPUNGE keywords, with no extra keywords.
		/// </summary>
		private bool HasSelectUpdate()
		{
			return ProcessMailboxUpdate("");
		}

		/// <summary>
		/// For "* 5 EXISTS" this sets messageCount to 5 and returns true. RECENT sets
		/// messageCount2, and EXPUNGE returns true without changing any state. Extra keywords match
		/// by ordinal substring search, and an empty keyword also matches whenever keywords is not
		/// blank.
		/// </summary>
		private bool ProcessMailboxUpdate(string keywords)
		{
			ResponseParser parser = new ResponseParser(StringUtil.ToBytes(Response));
			parser.ReadNext();
			string number = DecodeToken(parser.ReadNext());
			string keyword = DecodeToken(parser.ReadNext());
			if (StringUtil.EqualsIgnoreCase(keyword, "EXISTS"))
			{
				messageCount = ParseInt(number);
				return true;
			}
			if (StringUtil.EqualsIgnoreCase(keyword, "RECENT"))
			{
				messageCount2 = ParseInt(number);
				return true;
			}
			if (StringUtil.EqualsIgnoreCase(keyword, "EXPUNGE"))
			{
				return true;
			}
			if (!StringUtil.IsBlank(keywords) && keywords.IndexOf(keyword, StringComparison.Ordinal) >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears bodyParts, then handles one of two shapes. If the first item opens with '(', the
		/// message is multipart: contentType becomes "multipart/&lt;subtype&gt;" and each child is
		/// passed to ParseBodyPart as section 1, 2, 3 and so on, along with the subtype. Otherwise
		/// the fields are read as a single part.
		/// </summary>
		private void ParseBodyStructure(byte[] data)
		{
			ResponseParser parser = new ResponseParser(data, true);
			bodyParts.Clear();
			byte[] item = parser.ReadValue(false);
			if (item.Length != 0 && item[0] == 40)
			{
				string subtype = ReadMultipartSubtype(data);
				contentType = "multipart/" + subtype;
				int index = 1;
				while (item.Length != 0 && item[0] == 40)
				{
					int current = index;
					index = checked(current + 1);
					ParseBodyPart(item, current.ToString() ?? "", subtype);
					item = parser.ReadValue(false);
				}
				return;
			}
			// Single part: type/subtype, parameter list, id, description (skipped), encoding and
			// size, in that order. The size is stored in both byteCount and byteCount2.
			contentType = DecodeToken(item) + "/" + DecodeToken(parser.ReadNext());
			byte[] parameterBytes = parser.ReadNext();
			charset2 = FindParameterValue(parameterBytes, "CHARSET");
			string partId = NormalizeString(DecodeToken(parser.ReadNext()));
			parser.ReadNext();
			bodyText2 = DecodeToken(parser.ReadNext());
			item = parser.ReadNext();
			byteCount = (byteCount2 = ParseLong(DecodeToken(item)));
			if (currentOperation != FetchBodyOperation)
			{
				return;
			}
			string fileName = "";
			string disposition = "";
			// Stops at the first header whose name is exactly "Content-Disposition" (ordinal,
			// case-sensitive). Its filename parameter is used only when the value starts with a
			// lowercase "attachment".
			int lastHeader = checked(headers.Count - 1);
			for (int j = 0; j <= lastHeader; j = checked(j + 1))
			{
				HeaderEntry header = (HeaderEntry)headers[j];
				if (header.GetName().Equals("Content-Disposition"))
				{
					disposition = header.GetValue();
					if (!disposition.StartsWith("attachment", StringComparison.Ordinal))
					{
						break;
					}
					ObjectList parameters = HeaderParameter.Parse(disposition);
					int lastParameter = checked(parameters.Count - 1);
					for (int i = 0; i <= lastParameter; i = checked(i + 1))
					{
						HeaderParameter parameter = (HeaderParameter)parameters[i];
						if (parameter.NameEquals("filename"))
						{
							fileName = parameter.GetValue();
						}
					}
					break;
				}
			}
			string parameterText = DecodeToken(UnescapeLiteral(parameterBytes));
			OnMessagePart("1", byteCount, contentType, fileName, bodyText2, parameterText, "", partId, disposition);
		}

		/// <summary>
		/// Replaces IMAP literal markers of the form {n} followed by CRLF with the literal's bytes,
		/// so the result can be tokenized as ordinary text. Input that is empty, or that lacks
		/// either '{' or '}', is returned as is.
		/// </summary>
		private byte[] UnescapeLiteral(byte[] data)
		{
			int position = 0;
			byte[] openBrace = new byte[1] { 123 };
			byte[] closeBrace = new byte[1] { 125 };
			if (data.Length == 0 || ByteCollector.IndexOf(data, openBrace, 0) < 0 || ByteCollector.IndexOf(data, closeBrace, 0) < 0)
			{
				return data;
			}
			ByteCollector collector = new ByteCollector();
			while (position < data.Length)
			{
				int open = ByteCollector.IndexOf(data, openBrace, position);
				if (open >= position)
				{
					collector.AppendRange(data, position, open);
					int close = ByteCollector.IndexOf(data, closeBrace, open);
					if (close > open)
					{
						position = checked(close + 1);
						int length = ParseInt(StringUtil.RangeToString(data, checked(open + 1), checked(close - open - 1)));
						// A brace group that is not a literal, because n is 0, unparsable or not
						// followed by CRLF, is copied through its '}' unchanged and scanning
						// resumes after it.
						if (length > 0 && data[position] == 13 && data[checked(position + 1)] == 10)
						{
							collector.AppendRange(data, checked(position + 2), checked(position + length));
						}
						else
						{
							collector.AppendRange(data, open, position);
							continue;
						}
						position = checked(position + length);
					}
					else
					{
						collector.AppendRange(data, open, checked(open + 1));
						position = checked(open + 1);
					}
				}
				else
				{
					collector.AppendRange(data, position, data.Length);
					break;
				}
			}
			return collector.ToArray();
		}

		/// <summary>
		/// Recursive walk that builds dotted section paths. Under section "2", the children become
		/// "2.1", "2.2" and so on, and an empty section gives the children "1", "2" and so on.
		/// Multipart children pass their own subtype down as parentSubtype.
		/// </summary>
		private void ParseBodyPart(byte[] data, string section, string parentSubtype)
		{
			ResponseParser parser = new ResponseParser(data, true);
			byte[] item = parser.ReadValue(false);
			string prefix;
			if (item.Length != 0 && item[0] == 40)
			{
				string subtype = ReadMultipartSubtype(data);
				int index = 1;
				while (item.Length != 0 && item[0] == 40)
				{
					prefix = ((section.Length != 0) ? (section + ".") : section);
					int current = index;
					index = checked(current + 1);
					ParseBodyPart(item, prefix + current, subtype);
					item = parser.ReadValue(false);
				}
				return;
			}
			// Type and subtype are lowercased, so "TEXT" "PLAIN" becomes "text/plain".
			string type = DecodeToken(item).ToLower(CultureInfo.InvariantCulture) + "/" + DecodeToken(parser.ReadNext()).ToLower(CultureInfo.InvariantCulture);
			byte[] parameterBytes = UnescapeLiteral(parser.ReadNext());
			// From here on, prefix holds the decoded parameter list, which is passed to
			// OnMessagePart.
			prefix = DecodeToken(parameterBytes);
			string partId = NormalizeString(DecodeToken(parser.ReadNext()));
			parser.ReadNext();
			string encoding = DecodeToken(parser.ReadNext());
			long size = ParseLong(DecodeToken(parser.ReadNext()));
			byte[] disposition = Defaults.Standard;
			// A message/rfc822 part carries an envelope (skipped), a nested body structure and a
			// line count after its size, then an optional field (skipped) and the disposition. The
			// part itself is reported before its nested contents.
			if (StringUtil.EqualsIgnoreCase(type, "message/rfc822"))
			{
				parser.ReadNext();
				byte[] nested = parser.ReadValue(false);
				parser.ReadNext();
				if (parser.HasMore())
				{
					parser.ReadNext();
				}
				if (parser.HasMore())
				{
					disposition = NormalizeBody(parser.ReadNext());
				}
				disposition = UnescapeLiteral(disposition);
				OnMessagePart(section, size, type, "", encoding, prefix, parentSubtype, partId, DecodeToken(disposition));
				if (nested.Length == 0)
				{
					return;
				}
				// A nested body that starts with "((" is multipart, and its children number
				// directly under this section. A single nested body becomes section + ".1", as in
				// "3" to "3.1".
				prefix = ((nested.Length <= 1 || nested[1] == 40) ? section : (section + ".1"));
				ParseBodyPart(nested, prefix, "");
				return;
			}
			// Strips the outer parentheses from the parameter list. A 2-byte "()" becomes empty,
			// and lengths 0 and 1 keep Defaults.Standard.
			byte[] parameterList = Defaults.Standard;
			if (parameterBytes.Length - 2 >= 0)
			{
				parameterList = new byte[parameterBytes.Length - 2];
				Array.Copy(parameterBytes, 1, parameterList, 0, parameterBytes.Length - 2);
			}
			// Text parts carry a line count after the size, which is skipped before the optional
			// field and the disposition.
			if (type.StartsWith("text/", StringComparison.Ordinal))
			{
				parser.ReadNext();
			}
			if (parser.HasMore())
			{
				parser.ReadNext();
			}
			if (parser.HasMore())
			{
				disposition = NormalizeBody(parser.ReadNext());
			}
			string name = FindParameterValue(parameterList, "NAME");
			// The filename search runs unless isIdleActive is set. When it is set, the search runs
			// only if NAME is missing and a disposition exists. A FILENAME found here replaces
			// NAME.
			if (!isIdleActive || (name.Length == 0 && disposition.Length != 0))
			{
				string fileName = "";
				bool extended = false;
				// The first pass looks for FILENAME and the second for FILENAME*. Only the
				// extended form goes through DecodeExtendedValue, and only when
				// decodeExtendedParams is set.
				while (true)
				{
					ResponseParser dispositionParser = new ResponseParser(disposition, true);
					while (dispositionParser.HasMore() && fileName.Length == 0)
					{
						fileName = FindParameterValue(dispositionParser.ReadNext(), "FILENAME" + (extended ? "*" : ""));
					}
					if (fileName.Length > 0)
					{
						if (extended && decodeExtendedParams)
						{
							fileName = DecodeExtendedValue(fileName);
						}
						break;
					}
					if (extended)
					{
						break;
					}
					extended = true;
				}
				if (fileName.Length > 0)
				{
					name = fileName;
				}
			}
			disposition = UnescapeLiteral(disposition);
			OnMessagePart(section, size, type, name, encoding, prefix, parentSubtype, partId, DecodeToken(disposition));
		}

		/// <summary>
		/// Decodes an extended parameter of the form charset'language'percent-encoded. For example
		/// "utf-8'en'a%20b.txt" keeps "a%20b.txt", turns %20 into byte 0x20 and decodes the bytes
		/// as utf-8, giving "a b.txt". With fewer than two quotes, the whole value is decoded and
		/// the charset name is "".
		/// </summary>
		private string DecodeExtendedValue(string value)
		{
			if (StringUtil.IsBlank(value))
			{
				return value;
			}
			int first = value.IndexOf("'", StringComparison.Ordinal);
			int last = value.LastIndexOf("'", StringComparison.Ordinal);
			string charsetName = "";
			if (first != last && first != -1 && last != -1)
			{
				charsetName = StringUtil.Slice(value, 0, first);
				value = StringUtil.SliceFrom(value, checked(last + 1));
			}
			if (StringUtil.IsBlank(value))
			{
				return value;
			}
			byte[] bytes = StringUtil.GetBytes(value, TextCodec.GetCharset());
			ByteCollector collector = new ByteCollector();
			int lastIndex = checked(bytes.Length - 1);
			for (int i = 0; i <= lastIndex; i = checked(i + 1))
			{
				byte b = bytes[i];
				// A '%' in the last two bytes has no room for two hex digits and is copied
				// literally, so "a%2" stays "a%2".
				if (b == 37 && checked(i + 2) < bytes.Length)
				{
					collector.AppendByte((byte)(StringUtil.ParseHex(TextCodec.GetString(bytes, checked(i + 1), 2)) & 0xFF));
					i = checked(i + 2);
				}
				else
				{
					collector.AppendByte(b);
				}
			}
			return StringUtil.DecodeString(collector.ToArray(), charsetName);
		}

		[AsyncStateMachine(typeof(SendLineStateMachine2))]
		private Task ReceiveAsync()
		{
			SendLineStateMachine2 stateMachine = default(SendLineStateMachine2);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(FetchBodyStateMachine))]
		private Task LoginAsync(string line)
		{
			FetchBodyStateMachine stateMachine = default(FetchBodyStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Line = line;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Reads name/value fetch items until an empty name is found. Only the item named
		/// BODY[&lt;mimeSectionPath&gt;.MIME] is parsed, and only when fetchMimeHeaders is set;
		/// with a mimeSectionPath of "2", that is "BODY[2.MIME]". Its Content-Transfer-Encoding and
		/// Content-Type charset are kept, and later occurrences overwrite earlier ones.
		/// </summary>
		private void ParseMimeHeaders(ResponseParser parser)
		{
			string name;
			while ((name = DecodeToken(parser.ReadNext())).Length > 0)
			{
				string value = DecodeToken(parser.ReadValue(false));
				if (!fetchMimeHeaders || !StringUtil.EqualsIgnoreCase(name, "BODY[" + mimeSectionPath + ".MIME]"))
				{
					continue;
				}
				HeaderParser headerParser = new HeaderParser(value);
				int count = headerParser.GetCount();
				for (int i = 0; i < count; i = checked(i + 1))
				{
					string headerName = headerParser.GetName(i);
					if (StringUtil.EqualsIgnoreCase(headerName, "Content-Transfer-Encoding"))
					{
						mimeTransferEncoding = headerParser.GetValue(i);
						continue;
					}
					if (!StringUtil.EqualsIgnoreCase(headerName, "Content-Type"))
					{
						continue;
					}
					ObjectList parameters = HeaderParameter.Parse(headerParser.GetValue(i));
					int lastParameter = parameters.Count - 1;
					for (int j = 0; j <= lastParameter; j = checked(j + 1))
					{
						HeaderParameter parameter = (HeaderParameter)parameters[j];
						if (parameter.NameEquals("charset"))
						{
							cachedValue = parameter.GetValue();
						}
					}
				}
			}
		}

		[AsyncStateMachine(typeof(ParseBodyLineStateMachine))]
		private Task ListMailboxesAsync()
		{
			ParseBodyLineStateMachine stateMachine = default(ParseBodyLineStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Resets the per-message fields. messageBytes and recipients get new instances, while
		/// headers and bodyParts are cleared in place. byteCount2, the message counts and
		/// cachedValue are left untouched.
		/// </summary>
		private void ResetState2()
		{
			contentId = "";
			envelopeSubject = "";
			contentType = "";
			bodyText2 = "";
			envelopeInReplyTo = "";
			envelopeMessageId = "";
			displayName = "";
			envelopeFrom = "";
			envelopeSender = "";
			envelopeReplyTo = "";
			charset = "";
			envelopeRawText = "";
			messageBytes = new ByteCollector();
			bodyText = "";
			folderDelimiter = "";
			folderPrefix = "";
			folderAttributes = "";
			headers.Clear();
			byteCount = 0L;
			recipients = new ObjectList();
			bodyParts.Clear();
		}

		[AsyncStateMachine(typeof(ParseFetchItemsStateMachine))]
		private Task ProcessResponseAsync(string uid, ResponseParser tokens)
		{
			ParseFetchItemsStateMachine stateMachine = default(ParseFetchItemsStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Uid = uid;
			stateMachine.tokens = tokens;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(FetchUidStateMachine))]
		private Task DisconnectAsync3()
		{
			FetchUidStateMachine stateMachine = default(FetchUidStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(ProcessLinesStateMachine))]
		private Task AuthenticateAsync(string text)
		{
			ProcessLinesStateMachine stateMachine = default(ProcessLinesStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Client = this;
			stateMachine.Text = text;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Format 1 maps the text straight to raw bytes. Any other format runs the shared
		/// charsetCodec in decode mode. The setters must run before Convert, because the codec
		/// keeps its state from the last call. An OAuthException during conversion yields
		/// Defaults.Standard instead of propagating.
		/// </summary>
		private byte[] DecodeBytes(int format, string text)
		{
			if (format == 1)
			{
				return StringUtil.ToRawBytes(text);
			}
			charsetCodec.SetEncodeMode(false);
			charsetCodec.SetInput(TextCodec.GetBytes(text));
			charsetCodec.SetFormat(format);
			try
			{
				charsetCodec.Convert(1);
			}
			catch (OAuthException)
			{
				return Defaults.Standard;
			}
			return charsetCodec.GetOutput();
		}

		[AsyncStateMachine(typeof(DecodeBodyStateMachine))]
		private Task AppendLiteralAsync(string body, int index, ByteCollector decoder)
		{
			DecodeBodyStateMachine stateMachine = default(DecodeBodyStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Client = this;
			stateMachine.Body = body;
			stateMachine.Index = index;
			stateMachine.Decoder = decoder;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(ReadLiteralStateMachine))]
		private Task ReadGreetingAsync()
		{
			ReadLiteralStateMachine stateMachine = default(ReadLiteralStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Interleaved mailbox updates are absorbed first. For a line such as "* ACL INBOX user1
		/// lrs user2 lr", the two leading tokens are skipped, the mailbox name is decoded, and each
		/// identifier/rights pair raises OnMailboxAcl.
		/// </summary>
		private void ParseStoreResponse()
		{
			if (HasSelectUpdate())
			{
				return;
			}
			ResponseParser parser = new ResponseParser(StringUtil.ToBytes(Response));
			parser.ReadNext();
			parser.ReadNext();
			string mailbox = DecodeMailboxName(DecodeToken(parser.ReadNext()));
			string identifier = "";
			string rights = "";
			while (parser.HasMore())
			{
				identifier = DecodeToken(parser.ReadNext());
				rights = DecodeToken(parser.ReadNext());
				OnMailboxAcl(mailbox, identifier, rights);
			}
		}

		[AsyncStateMachine(typeof(SelectMailboxStateMachine))]
		private Task SetFlagAsync(string mailbox, bool readOnly)
		{
			SelectMailboxStateMachine stateMachine = default(SelectMailboxStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Mailbox = mailbox;
			stateMachine.ReadOnly = readOnly;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(SendLineStateMachine))]
		private Task StoreFlagsAsync(string line, bool checkOk, bool maskSecrets)
		{
			SendLineStateMachine stateMachine = default(SendLineStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Line = line;
			stateMachine.CheckOk = checkOk;
			stateMachine.MaskSecrets = maskSecrets;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(SendCommandStateMachine2))]
		private Task AppendMessageAsync(string command, string argument1, string argument2, string literal, bool readResponse)
		{
			SendCommandStateMachine2 stateMachine = default(SendCommandStateMachine2);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Client = this;
			stateMachine.Command = command;
			stateMachine.Argument1 = argument1;
			stateMachine.Argument2 = argument2;
			stateMachine.Literal = literal;
			stateMachine.ReadResponse = readResponse;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(ExecuteStateMachine))]
		private Task CreateMailboxAsync(string name)
		{
			ExecuteStateMachine stateMachine = default(ExecuteStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Client = this;
			stateMachine.Name = name;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(ExecuteWithArgsStateMachine))]
		private Task RenameMailboxAsync(string name, string value)
		{
			ExecuteWithArgsStateMachine stateMachine = default(ExecuteWithArgsStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Client = this;
			stateMachine.Name = name;
			stateMachine.Value = value;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(CommandArgsStateMachine))]
		private Task CopyMessageAsync(string argument1, string argument2, string argument3)
		{
			CommandArgsStateMachine stateMachine = default(CommandArgsStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Client = this;
			stateMachine.Argument1 = argument1;
			stateMachine.Argument2 = argument2;
			stateMachine.Argument3 = argument3;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Hands the host, the user name, the password and the tag to the state machine, which owns
		/// the rest of the exchange.
		/// </summary>
		[AsyncStateMachine(typeof(SendCommandStateMachine))]
		private Task SearchAsync(string host, string userName, string password, string commandTagValue)
		{
			SendCommandStateMachine stateMachine = default(SendCommandStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Host = host;
			stateMachine.UserName = userName;
			stateMachine.Password = password;
			stateMachine.Tag = commandTagValue;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(IdleStateMachine))]
		private Task SetIdleAsync(bool continuous)
		{
			IdleStateMachine stateMachine = default(IdleStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Continuous = continuous;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Throws with code 314 whenever mailboxName is empty, so commands that need a selected
		/// mailbox fail before anything is sent.
		/// </summary>
		internal void RequireSelectedMailbox()
		{
			if (mailboxName.Length == 0)
			{
				throw new OAuthException(MailboxNotSelectedCode, "Please select a mailbox first.");
			}
		}

		private void SetSelectedMailbox(string name, bool readOnly)
		{
			mailboxName = name;
			mailboxAccessMode = readOnly ? 1 : 0;
		}

		[AsyncStateMachine(typeof(ModeSwitchStateMachine))]
		private Task FetchMessageAsync(string context, int variant)
		{
			ModeSwitchStateMachine stateMachine = default(ModeSwitchStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Client = this;
			stateMachine.Context = context;
			stateMachine.Variant = variant;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(ValidateMessageSetStateMachine))]
		private Task ReadAllMessagesAsync()
		{
			ValidateMessageSetStateMachine stateMachine = default(ValidateMessageSetStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Only the first character is checked: "\Seen" becomes "(\Seen)", while text already
		/// starting with '(' is returned unchanged.
		/// </summary>
		private string WrapInParentheses(string text)
		{
			if (!text.StartsWith("(", StringComparison.Ordinal))
			{
				return "(" + text + ")";
			}
			return text;
		}

		/// <summary>
		/// When isDeleted is set and "UID" appears nowhere in fetchItems, UID is added to the item
		/// list. "(FLAGS)" becomes "(FLAGS UID)" and "FLAGS" becomes "(FLAGS UID)". Because the
		/// check is a substring search, any item containing "UID" suppresses the addition.
		/// </summary>
		private string BuildFetchItems()
		{
			if (!isDeleted)
			{
				return fetchItems;
			}
			if (fetchItems.IndexOf("UID", StringComparison.Ordinal) != -1)
			{
				return fetchItems;
			}
			string text = fetchItems;
			if (text.EndsWith(")", StringComparison.Ordinal))
			{
				text = StringUtil.Slice(text, 0, checked(text.Length - 1));
			}
			else
			{
				text = "(" + text;
			}
			text += " UID)";
			return text;
		}

		public bool IsIdle()
		{
			return connectionState == 0;
		}

		[AsyncStateMachine(typeof(ReadResponseStateMachine))]
		public Task FetchSummaryAsync(int responseTag)
		{
			ReadResponseStateMachine stateMachine = default(ReadResponseStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Tag = responseTag;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Restores the inherited retryCount to 3.
		/// </summary>
		internal override void ResetRetries()
		{
			retryCount = 3;
		}

		[AsyncStateMachine(typeof(CommandStateMachine2))]
		private Task WaitForResponseAsync(int responseTag)
		{
			CommandStateMachine2 stateMachine = default(CommandStateMachine2);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Tag = responseTag;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[AsyncStateMachine(typeof(CommandStateMachine))]
		private Task SendRawCommandAsync(int index, string line)
		{
			CommandStateMachine stateMachine = default(CommandStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.Index = index;
			stateMachine.Line = line;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// For operation 24 with an empty sessionKey and displayName "\Seen", the result is "+FLAGS
		/// (\Seen)". When sessionKey is set, it replaces FLAGS and sessionToken supplies the
		/// parenthesized value.
		/// </summary>
		private string BuildStoreCommand(int operation)
		{
			string text = "";
			if (operation == FlagAddOperation)
			{
				text += "+";
			}
			else if (operation == FlagRemoveOperation)
			{
				text += "-";
			}
			if (sessionKey.Length == 0)
			{
				return text + "FLAGS " + WrapInParentheses(displayName);
			}
			return text + sessionKey + " " + WrapInParentheses(sessionToken);
		}

		/// <summary>
		/// Quotes the name first, then encodes it through charsetCodec only while isConnected is
		/// set. An IOException from the codec is rethrown as an OAuthException.
		/// </summary>
		private string EncodeMailboxName(string name)
		{
			name = ResponseParser.QuoteString(name, true);
			if (isConnected)
			{
				try
				{
					name = charsetCodec.EncodeMailbox(name);
				}
				catch (IOException ex)
				{
					throw new OAuthException(ex);
				}
			}
			return name;
		}

		/// <summary>
		/// Inverse of EncodeMailboxName's codec step. It removes no quoting, and the name passes
		/// through unchanged when isConnected is false.
		/// </summary>
		private string DecodeMailboxName(string name)
		{
			if (isConnected)
			{
				try
				{
					name = charsetCodec.DecodeMailbox(name);
				}
				catch (IOException ex)
				{
					throw new OAuthException(ex);
				}
			}
			return name;
		}

		[AsyncStateMachine(typeof(SortStateMachine))]
		private Task ConnectAsync()
		{
			SortStateMachine stateMachine = default(SortStateMachine);
			stateMachine.Builder = AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Emits each header as "Name: value" followed by CrLf, in list order. When encode is set,
		/// TextCodec.EncodeHeader formats each header with a line limit of 72. No headers gives "".
		/// </summary>
		internal string BuildHeaders(bool encode)
		{
			string text = "";
			int lastHeader = checked(headers.Count - 1);
			for (int i = 0; i <= lastHeader; i = checked(i + 1))
			{
				HeaderEntry header = (HeaderEntry)headers[i];
				if (encode)
				{
					text = text + TextCodec.EncodeHeader(header.GetName() + ": ", header.GetValue(), 72) + CrLf;
				}
				else
				{
					text = text + header.GetName() + ": " + header.GetValue() + CrLf;
				}
			}
			return text;
		}

		/// <summary>
		/// Normalizes first, and empty results come back as "". The text passes through
		/// TextCodec.DecodeWords and HeaderParser.CleanValue only when decodeExtendedParams is set.
		/// </summary>
		private string DecodeText(string text)
		{
			text = NormalizeString(text);
			if (text.Length <= 0)
			{
				return "";
			}
			if (decodeExtendedParams)
			{
				return HeaderParser.CleanValue(TextCodec.DecodeWords(text));
			}
			return text;
		}

		public void AppendBody(byte[] data)
		{
			AppendBodyBytes(data, true);
		}

		/// <summary>
		/// Appends to the accumulated message bytes. clearText empties bodyText, so a stale decoded
		/// body is not read alongside the new bytes; AppendBody always passes true.
		/// </summary>
		public void AppendBodyBytes(byte[] data, bool clearText)
		{
			messageBytes.Append(data);
			if (clearText)
			{
				bodyText = "";
			}
		}

		public byte[] GetBodyBytes()
		{
			return messageBytes.ToArray();
		}
	}
}

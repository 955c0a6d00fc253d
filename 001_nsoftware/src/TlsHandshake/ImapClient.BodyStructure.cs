/*
 * Walks an IMAP BODYSTRUCTURE-style parenthesized list and reports each part through
 * UploadMessageAsync, recursing into multipart children and embedded message/rfc822 bodies with
 * dotted section numbers. ReadBodyAsync picks a BODY item out of the current response and hands
 * its value to StoreFlagsAsync. ListMailboxesAsync works out whether the response carries a {n}
 * literal, streams that many bytes line by line through WriteLiteralAsync between FlushAsync and
 * CloseAsync on segment 1, then sets bodyText. HasCapabilityAsync loads the capability string once
 * and then tests it for a token.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
namespace TlsHandshake {
	internal partial class ImapClient : TransferSession, IMailSession {
		/// <summary>
		/// A value that starts with '(' (0x28) marks a multipart list, and each child is handled
		/// recursively. Otherwise the fields are read in a fixed order: type, subtype, parameters,
		/// id, a skipped field, encoding and size.
		/// </summary>
		private async Task AppendMessageAsync(byte[] data, string sectionPrefix, string mailboxName) {
			ImapResponseParser msg = new ImapResponseParser(data, true);
			byte[] type = msg.ReadValue(false);
			if (type.Length > 0 && type[0] == 0x28) {
				string id = ExtractBodyText(data);
				int partNumber = 1;
				while (type.Length > 0 && type[0] == 0x28) {
					// Child sections are numbered from 1 under the current prefix: an empty prefix
					// gives "1", "2", and a prefix of "2" gives "2.1", "2.2".
					string count = (sectionPrefix.Length > 0?sectionPrefix + ".":sectionPrefix);
					await AppendMessageAsync(type, count + (partNumber++).ToString(), id).ConfigureAwait(false);
					type = msg.ReadValue(false);
				}
				return;
			}
			string contentType = DecodeBytes(type).ToLower(System.Globalization.CultureInfo.InvariantCulture) + "/" + DecodeBytes(msg.ReadNextValue()).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			byte[] bParameters = UnescapeLiteral(msg.ReadNextValue());
			string parameters = DecodeBytes(bParameters);
			string contentId = NullIfNil(DecodeBytes(msg.ReadNextValue()));
			// This value is read only to move past it; the position of every later field depends
			// on it.
			msg.ReadNextValue();
			string contentEncoding = DecodeBytes(msg.ReadNextValue());
			long size = ParseLong(DecodeBytes(msg.ReadNextValue()));
			byte[] content = LicenseChecker.Empty;
			// For message/rfc822 the part itself is reported with an empty name, and then its
			// embedded structure is walked.
			if (StringUtil._f4b(contentType, "message/rfc822")) {
				msg.ReadNextValue();
				byte[] embedded = msg.ReadValue(false);
				msg.ReadNextValue();
				if (msg.HasMore()) {
					msg.ReadNextValue();
				}
				if (msg.HasMore()) {
					content = EnsureNonEmptyBody(msg.ReadNextValue());
				}
				content = UnescapeLiteral(content);
				await UploadMessageAsync(sectionPrefix, size, contentType, "", contentEncoding, parameters, mailboxName, contentId, DecodeBytes(content)).ConfigureAwait(false);
				if(embedded.Length > 0) {
					string count = "";
					// When the second byte of the embedded structure is not '(', it is a single
					// part and is numbered prefix.1. Otherwise it is a multipart list and its
					// children take their numbers from the prefix directly.
					if (embedded.Length > 1 && embedded[1] != 0x28) {
						count = sectionPrefix + ".1";
					} else {
						count = sectionPrefix;
					}
					await AppendMessageAsync(embedded, count, "").ConfigureAwait(false);
				}
				embedded = null;
			} else {
				byte[] sub = LicenseChecker.Empty;
				// Strips the first and last bytes of the parameter list (its parentheses). Lists
				// shorter than two bytes leave sub empty.
				if (bParameters.Length - 2 >= 0) {
					sub = new byte[bParameters.Length - 2];
					Array.Copy(bParameters, 1, sub, 0, bParameters.Length - 2);
				}
				if (contentType.StartsWith("text/", StringComparison.InvariantCulture)) {
					msg.ReadNextValue();
				}
				if (msg.HasMore()) {
					msg.ReadNextValue();
				}
				if (msg.HasMore()) {
					content = EnsureNonEmptyBody(msg.ReadNextValue());
				}
				string name = FindHeaderValue(sub, "NAME");
				// A FILENAME parameter is searched for in the content list. If none is found,
				// FILENAME* is tried next, and only a FILENAME* value is passed through
				// DecodeQuotedPrintable, and only when decodeHeaders is set.
				if (!isAnswered || (name.Length == 0 && content.Length != 0)) {
					string file = "";
					bool extended = false;
					while (true) {
						ImapResponseParser c = new ImapResponseParser(content, true);
						while (c.HasMore() && file.Length == 0) {
							file = FindHeaderValue(c.ReadNextValue(), "FILENAME" + (extended ? "*" : ""));
						}
						if (file.Length > 0) {
							if (extended && decodeHeaders) {
								file = DecodeQuotedPrintable(file);
							}
							break;
						} else {
							if (extended) {
								break;
							}
							extended = true;
						}
					}
					if (file.Length > 0) {
						name = file;
					}
				}
				content = UnescapeLiteral(content);
				await UploadMessageAsync(sectionPrefix, size, contentType, name, contentEncoding, parameters, mailboxName, contentId, DecodeBytes(content)).ConfigureAwait(false);
			}
		}
		async Task ReadBodyAsync() {
			headers.Clear();
			// The first three values are skipped; the fourth must be a parenthesized list. The
			// scan stops at the first token starting with "BODY" or at the first empty token.
			ImapResponseParser msg = new ImapResponseParser(StringUtil.EncodeLabel(ResponseText));
			msg.ReadNextValue();
			DecodeBytes(msg.ReadNextValue());
			msg.ReadNextValue();
			ImapResponseParser bstruct = new ImapResponseParser(msg.ReadValue(false), true);
			string s;
			while ((s = DecodeBytes(bstruct.ReadNextValue())).Length > 0) {
				if (s.StartsWith("BODY", StringComparison.InvariantCulture)) {
					string partNumber = DecodeBytes(bstruct.ReadValue(false));
					sender = partNumber.Trim();
					await StoreFlagsAsync(sender).ConfigureAwait(false);
					break;
				}
			}
		}
		async Task ListMailboxesAsync() {
			if (CheckExistsStatus()) {
				return;
			}
			ImapResponseParser msg;
			int left = -1;
			int read = 0;
			// A trailing "{n}" gives the literal length, so "... {42}" sets left to 42.
			if (ResponseText.EndsWith("}", StringComparison.InvariantCulture)) {
				left = int.Parse(StringUtil._Cad(ResponseText, ResponseText.LastIndexOf("{", StringComparison.InvariantCulture)+1, ResponseText.Length-1));
			} else {
				int count = 0;
				bool quoted = false;
				// Counts parenthesis depth while ignoring characters inside quotes and anything
				// escaped with a backslash. A count of zero means the response is complete on this
				// line.
				for (int i = 0; i < ResponseText.Length; i++) {
					char ch = ResponseText[i];
					if (ch == '"') {
						quoted = !quoted;
					} else if (quoted && ch == '\\') {
						i++;
					} else if (ch == '(') {
						count++;
					} else if (ch == ')') {
						count--;
					}
				}
				msg = new ImapResponseParser(StringUtil.EncodeLabel(ResponseText));
				string type = DecodeBytes(msg.ReadQuotedString());
				if (count == 0) {
					if (StringUtil._Hch(type)) {
						return;
					}
					int last = ResponseText.LastIndexOf(type, StringComparison.InvariantCulture);
					// Only a value found directly after a quote replaces ResponseText. Otherwise
					// the method returns without writing anything.
					if (last > 0 && ResponseText[last-1] == '"') {
						ResponseText = type;
					} else {
						return;
					}
				}
			}
			messageBuffer = new ByteBuffer();
			if (HasPendingData2() && !isIdle) {
				try {
					if (RemotePath.Length != 0) {
						await OpenOutputFileAsync(0).ConfigureAwait(false);
					}
				} catch (MailException ex) {
					OnError(ex);
					await _waf(ex).ConfigureAwait(false);
				}
			}
			Segments[1]._C0D = left;
			await FlushAsync(1, _NRH()).ConfigureAwait(false);
			bool haveExtra = isEnabled && !isIdle && connectionState == StageUnsubscribe;
			// With no literal, the whole response is written at once, after any leading header
			// block up to the first blank line has been passed to StoreFlagsAsync.
			if (left < 0) {
				if (haveExtra && ResponseText.Contains("\r\n\r\n")) {
					int pos = ResponseText.IndexOf("\r\n\r\n", StringComparison.InvariantCulture);
					await StoreFlagsAsync(StringUtil._Cad(ResponseText, 0, pos)).ConfigureAwait(false);
					ResponseText = StringUtil._05G(ResponseText, pos+4);
				}
				await WriteLiteralAsync(ResponseText, read, null).ConfigureAwait(false);
			} else {
				StringBuilder exb = haveExtra? new StringBuilder(): null;
				ByteBuffer onr = new ByteBuffer();
				while (read < left) {
					await ReadResponseAsync().ConfigureAwait(false);
					// Each line is cut to the bytes still owed, and read then adds two bytes for
					// CRLF. With left=10, read=8 and the line "abcd", only "ab" is kept and read
					// becomes 12, which ends the loop.
					if (read + ResponseText.Length > left) {
						ResponseText = StringUtil._Cad(ResponseText, 0, left - read);
					}
					read += ResponseText.Length+2;
					// Lines are gathered until a blank line appears. The text before it goes to
					// StoreFlagsAsync once, and the rest of the buffer is written as literal data.
					if (haveExtra) {
						exb.Append(ResponseText+"\r\n");
						int idx = exb.ToString().IndexOf("\r\n\r\n", StringComparison.InvariantCulture);
						if (idx < 0) {
							continue;
						}
						ResponseText = exb.ToString();
						await StoreFlagsAsync(StringUtil._Cad(ResponseText, 0, idx)).ConfigureAwait(false);
						ResponseText = StringUtil._05G(ResponseText, idx+4);
						haveExtra = false;
						if (ResponseText.Length <= 0) {
							continue;
						}
					}
					await WriteLiteralAsync(ResponseText, read, onr).ConfigureAwait(false);
				}
			}
			await CloseAsync(1, _NRH()).ConfigureAwait(false);
			if (connectionState == StageUnsubscribe && lastSubject.Length > 0) {
				bodyText = lastSubject;
			} else if (isTrashed && charset2.Length > 0) {
				bodyText = charset2;
			} else {
				bodyText = "";
			}
		}
		async Task<bool> HasCapabilityAsync(string s) {
			// The capability string is fetched only while headerName is empty. A nonzero
			// connectionState is swapped to PhaseSend for the request and is restored in finally
			// even if the request throws.
			if (headerName.Length == 0) {
				if (connectionState == 0) {
					await WaitForResponseAsync(PhaseSend).ConfigureAwait(false);
				} else {
					int curr = connectionState;
					connectionState = PhaseSend;
					try {
						await DeleteMailboxAsync("CAPABILITY").ConfigureAwait(false);
					} finally {
						connectionState = curr;
					}
				}
			} 
			// A token matches only when a space comes before it and it is followed by a space or
			// the end of the string.
			return headerName.Contains(" "+s+" ") || headerName.EndsWith(" "+s, StringComparison.InvariantCulture);
		}
	}
}

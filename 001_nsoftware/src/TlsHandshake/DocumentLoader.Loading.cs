/*
 * Reads XML input from a file, stream, archive, string or char array into the parser's input
 * buffer, and maps named configuration entries onto parser options. For files,
 * ReadDeclarationAsync runs first: it works out the encoding from the leading bytes and writes the
 * XML declaration. LoadFileAsync then applies that encoding and feeds the rest of the stream to
 * the parser in chunks. ConfigAsync shares option fields with the load path: collectText decides
 * whether the buffer is compacted between chunks, and flushEnabled decides whether pending output
 * is flushed after each chunk.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class DocumentLoader : LicenseChecker
	{
		/// <summary>
		/// Splits at the first colon only when it is past index 0, so "x:item" gives prefix "x" and
		/// value "item", while ":item" keeps the whole text as value with an empty prefix; the
		/// namespace is then looked up from that prefix.
		/// </summary>
		internal async Task<QualifiedName> CreateQualifiedNameAsync(string input)
		{
			string value;
			string prefix;
			int colon;

			colon = input.IndexOf(':');
			if (colon > 0)
			{
				value = StringUtil.SubstringFrom(input, colon + 1);
				prefix = StringUtil.SubstringRange(input, 0, colon);
			}
			else
			{
				value = input;
				prefix = "";
			}
			string namespaceUri;
			namespaceUri = await ResolveElementNamespaceAsync(prefix).ConfigureAwait(false);
			return new QualifiedName(prefix, value, namespaceUri, input);
		}

		/// <summary>
		/// Detects the encoding from byte-order marks, or from the XML-standard "&lt;?" byte
		/// patterns, and stores it in declaredEncoding for the caller. Any bytes that belong to
		/// text are kept in header and decoded, so the declaration is written before the rest of
		/// the stream is read.
		/// </summary>
		internal async Task ReadDeclarationAsync(StreamAdapter source)
		{
			declaredEncoding = "";
			bool hasBom = false;
			ByteBuffer header = new ByteBuffer();

			int first;
			int second;
			int third;
			first = source.ReadByte() & 0xff;
			second = source.ReadByte() & 0xff;
			third = source.ReadByte() & 0xff;

			// A UTF-8 mark returns at once and nothing is written, since the three mark bytes are
			// consumed and no declaration bytes have been read yet.
			if ((first == 0xef) && (second == 0xbb) && (third == 0xbf))
			{
				declaredEncoding = "UTF-8";
				return;
			}

			int fourth;
			fourth = source.ReadByte() & 0xff;

			if ((first == 0) && (second == 0) && (third == 0xfe) && (fourth == 0xff))
			{
				declaredEncoding = "UTF-32BE";
			}
			else if ((first == 0xff) && (second == 0xfe) && (third == 0) && (fourth == 0))
			{
				declaredEncoding = "UTF-32LE";
			}
			else if ((first == 0xfe) && (second == 0xff))
			{
				declaredEncoding = "UTF-16BE";
				hasBom = true;
			}
			else if ((first == 0xff) && (second == 0xfe))
			{
				declaredEncoding = "UTF-16LE";
				hasBom = true;
			}

			if (StringUtil.IsEmpty(declaredEncoding) == false)
			{
				// UTF-32 marks also return here without writing anything; for UTF-16 marks only
				// the two bytes after the mark are text.
				if (hasBom == false) return;
				header.AppendBytes(new byte[] { (byte)third, (byte)fourth });
			}
			else
			{
				if (first == 0 && second == 0x3c && third == 0 && fourth == 0x3f)
				{
					declaredEncoding = "UTF-16BE";
				}
				else if (first == 0x3c && second == 0 && third == 0x3f && fourth == 0)
				{
					declaredEncoding = "UTF-16LE";
				}
				else
				{
					// Without a mark or a UTF-16 "<?" pattern the encoding falls back to UTF-8,
					// and all four bytes are kept as text.
					declaredEncoding = "UTF-8";
				}
				header.AppendBytes(new byte[] { (byte)first, (byte)second, (byte)third, (byte)fourth });
			}

			byte current;
			do
			{
				current = (byte)(source.ReadByte() & 0xff);
				header.AppendByte(current);
			}
			while ((current != 62) && (source.Available() > 0));

			string declaration;
			declaration = StringUtil.DecodeBytes(header.ToArray(), declaredEncoding);
			// In UTF-16LE, '>' is the byte 0x3E followed by 0x00, so stopping at 0x3E can leave
			// that character incomplete; bytes are added until the decoded text ends with ">".
			while ((declaration.EndsWith(">", StringComparison.Ordinal) == false)
				&& (source.Available() > 0))
			{
				header.AppendByte((byte)(source.ReadByte() & 0xff));
				declaration = StringUtil.DecodeBytes(header.ToArray(), declaredEncoding);
			}

			await WriteStringAsync(declaration).ConfigureAwait(false);
		}

		/// <summary>
		/// Each option works the same way: a flag entry returns the current value as text, and any
		/// other entry sets the value and returns "". Keys not matched here are handed to
		/// RunReadAsync.
		/// </summary>
		internal async Task<string> ConfigAsync(ConfigEntry entry)
		{
			if (entry.KeyEquals("IgnoreBadAttributePrefixes"))
			{
				if (entry.IsFlag()) return IsOptionStrict().ToString();
				SetOptionStrict(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("IgnoreBadElementPrefixes"))
			{
				if (entry.IsFlag()) return IsOptionRelaxed().ToString();
				SetOptionRelaxed(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("CacheContent"))
			{
				if (entry.IsFlag()) return GetCollectText().ToString();
				SetCollectText(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("DisableEvalEntityEvent"))
			{
				if (entry.IsFlag()) return IsInCData().ToString();
				SetInCData(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("HTMLComments"))
			{
				if (entry.IsFlag()) return commentStrict.ToString();
				commentStrict = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("ResolveXPathOnSet"))
			{
				if (entry.IsFlag()) return expandEntities.ToString();
				expandEntities = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("CustomNamespace"))
			{
				if (entry.IsFlag()) return "";
				AddNamespaceDeclaration(entry.GetValue());
				return "";
			}
			if (entry.KeyEquals("PreserveWhitespace"))
			{
				if (entry.IsFlag()) return ignoreMarkup.ToString();
				ignoreMarkup = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("ErrorOnEmptyAttr"))
			{
				if (entry.IsFlag()) return throwOnMissing.ToString();
				throwOnMissing = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("HasXPath") && !entry.IsFlag())
			{
				return HasXPathMatch(entry.GetValue()).ToString();
			}
			if (entry.KeyEquals("XPathCaseSensitive"))
			{
				// Setting this option also clears lastText and lastNode.
				if (entry.IsFlag()) return isSelfClosing ? "True" : "False";
				isSelfClosing = entry.GetBool();
				lastText = "";
				lastNode = null;
				return "";
			}
			if (entry.KeyEquals("CheckPendingException"))
			{
				if (entry.IsFlag()) return flushEnabled.ToString();
				flushEnabled = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("AllowLeadingDigit"))
			{
				if (entry.IsFlag()) return GetAllowDigits().ToString();
				SetAllowDigits(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("XContents") && entry.IsFlag())
			{
				return GetNodeTailValue();
			}
			if (entry.KeyEquals("RawText") && entry.IsFlag())
			{
				return GetTagText();
			}
			if (entry.KeyEquals("StringProcessingOptions"))
			{
				if (entry.IsFlag()) return GetMaxDepth().ToString();
				SetMaxDepth(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("CurrentElementOffset") && entry.IsFlag())
			{
				// When text is not collected, compaction has dropped characters from the buffer,
				// so their count is added back: with 4096 characters discarded and columnOffset
				// 10, the result is "4106".
				if (!collectText) return (discardedCharCount + columnOffset).ToString();
				return columnOffset.ToString();
			}
			if (entry.KeyEquals("ValidateLessThanSign"))
			{
				if (entry.IsFlag()) return strictLessThan.ToString();
				strictLessThan = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("AllowReservedCharacters"))
			{
				if (entry.IsFlag()) return allowDanglingText ? "True" : "False";
				allowDanglingText = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("TreatEntityAsText"))
			{
				if (entry.IsFlag()) return IsInDocType().ToString();
				SetInDocType(entry.GetBool());
				return "";
			}
			return await RunReadAsync(entry).ConfigureAwait(false);
		}

		internal async Task ParseAsync()
		{
			await ParseSegmentAsync(true).ConfigureAwait(false);
		}

		internal async Task LoadStringAsync(string text)
		{
			await WriteStringAsync(text).ConfigureAwait(false);
		}

		internal async Task LoadCharsAsync(char[] buffer, int start, int count)
		{
			await WriteCharsAsync(buffer, start, count).ConfigureAwait(false);
		}

		internal async Task LoadArchiveFileAsync(string name)
		{
			ArchiveReader archive = new ArchiveReader();
			await archive.ReadFileAsync(this, name).ConfigureAwait(false);
		}

		internal async Task LoadArchiveStreamAsync(StreamAdapter source)
		{
			ArchiveReader archive = new ArchiveReader();
			await archive.ReadStreamAsync(this, source, false).ConfigureAwait(false);
		}

		/// <summary>
		/// The source is first read by ReadDeclarationAsync, so the text reader is created only
		/// after the encoding is known, and it starts after the bytes that were already consumed.
		/// </summary>
		internal async Task LoadFileAsync(string path)
		{
			StreamAdapter source = null;
			TextReader reader = null;
			lastText = "";

			try
			{
				try
				{
					source = new FileReadAdapter(path);
					await ReadDeclarationAsync(source).ConfigureAwait(false);
					ApplyEncoding(declaredEncoding);
					reader = NetworkHelpers.CreateTextReaderWithEncoding(
						StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(source))),
						GetEncodingName());

					char[] chunk;
					int count;
					chunk = new char[BufferSize];
					while ((count = await reader.ReadAsync(chunk, 0, chunk.Length).ConfigureAwait(false)) > 0)
					{
						// When collecting text the buffer grows with every chunk; otherwise it is
						// compacted before each append.
						if (collectText == true) InputBuffer.Append(chunk, 0, count);
						else
						{
							CompactBuffer();
							InputBuffer.Append(chunk, 0, count);
						}

						// The parser is moved forward to the end of the chunk just added.
						await AdvanceBufferAsync(position + count).ConfigureAwait(false);
						if (flushEnabled) FlushPending();
					}

					if (FindFirstElement() != null) ValidateXPath("/");
				}
				catch (IOException ex)
				{
					// I/O failures are rethrown as MailException with code 303, and the original
					// exception is kept inside it.
					throw new MailException(ex, 303, "Could not parse XML file: " + MailException.GetMessage(ex));
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (IOException) { }
				}
				// Once the reader exists, only the reader is closed; the source is closed directly
				// only if the reader was never created.
				if (reader == null && source != null)
				{
					try
					{
						source.Close();
					}
					catch (Exception) { }
				}
			}
		}
	}
}

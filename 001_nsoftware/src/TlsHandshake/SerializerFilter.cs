/*
 * Turns XML text into a node tree and writes nodes back out as XML, and forwards parser events to
 * an optional sink. Input comes from a file name, a caller-supplied stream or a plain string, and
 * is passed to the DocumentLoader in chunks. Output goes through the AsyncXmlWriter, which is set
 * up lazily by EnsureOutputOpen on the first write and torn down by WriteDocumentAsync or a reset.
 * Most option getters, setters and keyed configuration entries are passed straight to the loader
 * or the writer. Nearly every operation exists as a blocking method and as a Task-returning
 * method, and the blocking event forwarders wait on the sink's tasks.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Common;

namespace TlsHandshake
{
	/// <summary>
	/// Holds one loader and one writer for its whole lifetime; Reset and ResetAsync clear the
	/// per-run state but reuse both objects.
	/// </summary>
	internal class SerializerFilter : LicenseChecker, IRemoteCommands, EventWriter
	{
		/// <summary>
		/// Owns the parsed tree and most parsing options; many public members below only pass
		/// through to it.
		/// </summary>
		private DocumentLoader _loader;
		/// <summary>
		/// Receives its path, stream and close flag only when EnsureOutputOpen runs, so stream or
		/// file changes made after that have no effect until output is reopened.
		/// </summary>
		private AsyncXmlWriter _writer;
		/// <summary>
		/// Consulted only when an output file name is set; while false, an existing file makes
		/// EnsureOutputOpen throw.
		/// </summary>
		private bool _overwriteOutput;
		/// <summary>
		/// Worked out again on each read; when true, the finally block closes _inputStream and sets
		/// it to null.
		/// </summary>
		private bool _closeInput;
		/// <summary>
		/// Either supplied by the caller or replaced by a FileReadAdapter when _inputFileName is
		/// non-empty, so a file name takes precedence over a supplied stream.
		/// </summary>
		private StreamAdapter _inputStream;
		private StreamAdapter _outputStream;
		/// <summary>
		/// Guards the one-time output setup; WriteDocumentAsync clears it, so the next write sets
		/// the writer up again and writes the declaration again.
		/// </summary>
		private bool _outputOpened;
		/// <summary>
		/// Stays null when the constructor's sink is not an EventSink2; in that case every event
		/// forwarder below does nothing.
		/// </summary>
		private EventSink2 _eventSink;

		public bool HasEventSink()
		{
			if (_eventSink == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Written to output only when its version is non-empty and _includeXmlDeclaration is true.
		/// </summary>
		private XmlDeclaration _declaration = new XmlDeclaration();
		/// <summary>
		/// Fallback input, parsed only when there is neither an input stream nor an input file
		/// name.
		/// </summary>
		private string _inputText = "";
		private StringBuilder _outputBuffer = new StringBuilder();
		private string _inputFileName = "";
		private string _outputFileName = "";
		/// <summary>
		/// Applies only to caller-supplied input streams; a stream opened from _inputFileName is
		/// always closed after reading. Changed through the CloseInputStreamAfterProcess key.
		/// </summary>
		private bool _closeInputAfterProcess = true;
		/// <summary>
		/// Handed to the writer at open time; changed through the CloseStream or
		/// CloseOutputStreamAfterProcess keys.
		/// </summary>
		private bool _closeOutputAfterProcess = true;
		/// <summary>
		/// Changed through the IncludeXMLDeclaration key and set back to true by every reset.
		/// </summary>
		private bool _includeXmlDeclaration = true;

		/// <summary>
		/// A sink of any other type is silently ignored rather than rejected. Both helpers receive
		/// this instance, and Initialize runs last so that each per-run field starts from its
		/// default.
		/// </summary>
		public SerializerFilter(object sink, object owner) : base(owner)
		{
			if (sink is EventSink2)
			{
				_eventSink = (EventSink2)sink;
			}
			_loader = new DocumentLoader(this, owner);
			_writer = new AsyncXmlWriter(this, owner);
			Initialize();
		}

		/// <summary>
		/// Leaves the streams, both close-after-process flags and all loader and writer options
		/// untouched, so those settings survive a reset.
		/// </summary>
		private void Initialize()
		{
			_inputText = "";
			_outputBuffer = new StringBuilder();
			_inputFileName = "";
			_outputFileName = "";
			_declaration.Reset();
			_overwriteOutput = false;
			_closeInput = false;
			_outputOpened = false;
			_includeXmlDeclaration = true;
		}

		/// <summary>
		/// Pauses or resumes the loader and the writer before the base class, so both helpers match
		/// the requested state by the time the base handles it.
		/// </summary>
		public override void SetPaused(bool paused)
		{
			_loader.SetPaused(paused);
			_writer.SetPaused(paused);
			base.SetPaused(paused);
		}

		public bool IsInputReady()
		{
			return _loader.IsBuildingDom();
		}

		public void SetInputReady(bool value)
		{
			_loader.SetBuildDom(value);
		}

		public string GetInputText()
		{
			return _inputText;
		}

		public void SetInputText(string value)
		{
			_inputText = value;
		}

		/// <summary>
		/// Converts the bytes held by the writer into a string with StringUtil.BytesToString.
		/// </summary>
		public string GetOutputContent()
		{
			return StringUtil.BytesToString(_writer.GetBufferBytes());
		}

		/// <summary>
		/// Discards any earlier content and starts a new builder that holds only value.
		/// </summary>
		public void SetOutputBuffer(string value)
		{
			_outputBuffer = new StringBuilder();
			_outputBuffer.Append(value);
		}

		public string GetInputFileName()
		{
			return _inputFileName;
		}

		public void SetInputFileName(string value)
		{
			_inputFileName = value;
		}

		public string GetOutputFileName()
		{
			return _outputFileName;
		}

		public void SetOutputFileName(string value)
		{
			_outputFileName = value;
		}

		public bool GetOverwriteOutput()
		{
			return _overwriteOutput;
		}

		public void SetOverwriteOutput(bool value)
		{
			_overwriteOutput = value;
		}

		/// <summary>
		/// Reports the loader's WasDomBuilt flag, and the setter below changes the same flag.
		/// </summary>
		public bool GetValidateLessThanSign()
		{
			return _loader.WasDomBuilt();
		}

		public void SetValidateLessThanSign(bool value)
		{
			_loader.SetDomWasBuilt(value);
		}

		public bool GetPreserveWhitespace()
		{
			return _loader.IsTagClosed();
		}

		public void SetPreserveWhitespace(bool value)
		{
			_loader.SetTagClosed(value);
		}

		public bool GetResolveXPathOnSet()
		{
			return _loader.GetExpandEntities();
		}

		public void SetResolveXPathOnSet(bool value)
		{
			_loader.SetExpandEntities(value);
		}

		/// <summary>
		/// The same loader value is also read and written through the StringProcessingOptions
		/// configuration key.
		/// </summary>
		public int GetStringProcessingOptions()
		{
			return _loader.GetMaxDepth();
		}

		public void SetStringProcessingOptions(int value)
		{
			_loader.SetMaxDepth(value);
		}

		/// <summary>
		/// Read-only; it returns the loader's current node depth.
		/// </summary>
		public int GetMaxCachedLength()
		{
			return _loader.GetNodeDepth();
		}

		public ObjectList GetNextItem()
		{
			return _loader.GetElements();
		}

		public ObjectList CreateEmptyItem()
		{
			// Returns a new list on every call and does not touch the loader.
			return new ObjectList();
		}

		public string GetInputValue()
		{
			return _loader.GetNodeValue();
		}

		/// <summary>
		/// Null or empty input is accepted as a no-op; any other value throws ErrorNotImplemented.
		/// The two validators below behave the same way.
		/// </summary>
		public void ValidateCharset(string value)
		{
			if (!StringUtil.IsEmpty(value))
			{
				throw new MailException(ErrorNotImplemented, "Not yet implemented.");
			}
		}

		public XmlNode GetCurrentNode()
		{
			return _loader.CurrentNode;
		}

		public string GetLocalName()
		{
			return _loader.GetParentValue();
		}

		public string GetNamespacePrefix()
		{
			return _loader.GetCurrentXPath();
		}

		/// <summary>
		/// Hands the value to the loader's ValidateXPath rather than storing it here.
		/// </summary>
		public void SetLocalName(string value)
		{
			_loader.ValidateXPath(value);
		}

		public string GetNamespaceUri()
		{
			return _loader.GetNodeRawValue();
		}

		public string GetValue()
		{
			return _loader.GetNodeInnerText();
		}

		/// <summary>
		/// Changes the value of the loader's current node in place.
		/// </summary>
		public void SetValue(string value)
		{
			_loader.ReplaceNodeValue(value);
		}

		public string GetBaseUri()
		{
			return _loader.GetNodeLocalName();
		}

		public void ValidateEncodingName(string value)
		{
			if (!StringUtil.IsEmpty(value))
			{
				throw new MailException(ErrorNotImplemented, "Not yet implemented.");
			}
		}

		public string GetText()
		{
			return _loader.GetNodeNamespace();
		}

		public void ValidateEncodingValue(string value)
		{
			if (!StringUtil.IsEmpty(value))
			{
				throw new MailException(ErrorNotImplemented, "Not yet implemented.");
			}
		}

		public ObjectList GetFirstItem()
		{
			return _loader.GetNamespaceList();
		}

		public ObjectList GetLastItem()
		{
			return _loader.GetAttributeList();
		}

		public XmlDeclaration GetDocType()
		{
			return _declaration;
		}

		/// <summary>
		/// Replaces the declaration object itself, so later resets call Reset on the object
		/// supplied here.
		/// </summary>
		public void SetDocType(XmlDeclaration value)
		{
			_declaration = value;
		}

		/// <summary>
		/// Clears the same fields as Initialize, then awaits the loader's ReadAllAsync and closes
		/// the writer, in that order.
		/// </summary>
		public async Task ResetAsync()
		{
			_inputText = "";
			_outputBuffer = new StringBuilder();
			_inputFileName = "";
			_outputFileName = "";
			_declaration.Reset();
			_overwriteOutput = false;
			_closeInput = false;
			_outputOpened = false;
			_includeXmlDeclaration = true;
			await _loader.ReadAllAsync();
			await _writer.CloseAsync();
		}

		/// <summary>
		/// Blocking counterpart of ResetAsync; WaitSync blocks until the writer has closed.
		/// </summary>
		public void Reset()
		{
			Initialize();
			_loader.ReadAll();
			SyncExtensions.WaitSync(_writer.CloseAsync());
		}

		/// <summary>
		/// Only marks the loader as end-pending; an input loop that is already running is not
		/// stopped here.
		/// </summary>
		public async Task InterruptAsync()
		{
			_loader.MarkEndPending();
		}

		public void Interrupt()
		{
			_loader.MarkEndPending();
		}

		/// <summary>
		/// Input precedence is file name first, then stream, then _inputText. A file or stream is
		/// read in chunks of 131072 characters, and each chunk goes to the loader's WriteTagAsync;
		/// for example, 300000 characters arrive as 131072, 131072 and 37856.
		/// </summary>
		public async Task ReadInputAsync()
		{
			if (_inputStream != null || GetLength(_inputFileName) > 0)
			{
				try
				{
					// Runs before any new input is attached, so the loader finishes its current
					// state first.
					await _loader.ReadAllAsync();
					if (GetLength(_inputFileName) > 0)
					{
						// Replaces any caller-supplied stream, and _closeInput is forced to true
						// because this method owns the stream it opened.
						_inputStream = new FileReadAdapter(_inputFileName);
						_closeInput = true;
					}
					else
					{
						_closeInput = _closeInputAfterProcess;
					}
					// Decodes with the default charset from EncodingHelper, not with any encoding
					// named in the document.
					var reader = NetworkHelpers.CreateTextReaderWithEncoding(_inputStream, EncodingHelper.GetDefaultCharset());
					char[] buffer = new char[131072];
					int count;
					while ((count = await reader.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
					{
						string chunk = new string(buffer, 0, count);
						await _loader.WriteTagAsync(chunk);
					}
					// Returns early so that _inputText is not parsed after stream input.
					return;
				}
				catch (System.IO.IOException ex)
				{
					// When input came from a stream with no file name, the message contains an
					// empty pair of quotes.
					throw new MailException(305, "Can't read file \"" + _inputFileName + "\": " + MailException.GetMessage(ex));
				}
				finally
				{
					// Runs on both success and failure; setting the field to null stops a later
					// call from reading a closed stream, and errors from Close are swallowed.
					if (_closeInput && _inputStream != null)
					{
						try
						{
							_inputStream.Close();
						}
						catch (System.IO.IOException) { }
						_inputStream = null;
					}
				}
			}
			// Reached only when there is neither a stream nor a file name.
			await _loader.WriteTagAsync(_inputText);
		}

		/// <summary>
		/// Blocking mirror of ReadInputAsync, but chunks go to the loader's WriteText and read
		/// errors use ErrorFileRead.
		/// </summary>
		public void ReadInput()
		{
			if (_inputStream == null && GetLength(_inputFileName) <= 0)
			{
				_loader.WriteText(_inputText);
				return;
			}
			try
			{
				_loader.ReadAll();
				bool fromFile = GetLength(_inputFileName) > 0;
				if (fromFile)
				{
					_inputStream = new FileReadAdapter(_inputFileName);
				}
				// A file is always closed; a supplied stream is closed only when
				// _closeInputAfterProcess is true.
				_closeInput = fromFile || _closeInputAfterProcess;
				System.IO.TextReader reader = NetworkHelpers.CreateTextReaderWithEncoding(_inputStream, EncodingHelper.GetDefaultCharset());
				char[] buffer = new char[131072];
				for (int count = reader.Read(buffer, 0, buffer.Length); count > 0; count = reader.Read(buffer, 0, buffer.Length))
				{
					_loader.WriteText(new string(buffer, 0, count));
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new MailException(ErrorFileRead, "Can't read file \"" + _inputFileName + "\": " + MailException.GetMessage(ex));
			}
			finally
			{
				if (_closeInput && _inputStream != null)
				{
					try
					{
						_inputStream.Close();
					}
					catch (System.IO.IOException) { }
					_inputStream = null;
				}
			}
		}

		/// <summary>
		/// Walks the tree only if output has not been opened yet and the loader has a first
		/// element. It starts at the root node and serializes each sibling in turn. If output was
		/// already opened by streaming writes, it only closes the open elements. Clearing the flag
		/// at the end makes the next write open output again.
		/// </summary>
		public async Task WriteDocumentAsync()
		{
			if (!_outputOpened && _loader.FindFirstElement() != null)
			{
				XmlNode e;
				await EnsureOutputOpenAsync();
				e = _loader.GetRootNode();
				while (e != null)
				{
					await WriteNodeAsync(e);
					e = e.GetNextSibling();
				}
			}
			await _writer.CloseOpenElementsAsync();
			_outputOpened = false;
		}

		/// <summary>
		/// Each public write method below first calls EnsureOutputOpen, so the declaration comes
		/// before the first piece of content.
		/// </summary>
		public async Task StartElementAsync(string name, string namespaceUri)
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteStartElementAsync(name, namespaceUri);
		}

		public void StartElement(string name, string namespaceUri)
		{
			EnsureOutputOpen();
			_writer.WriteStartElement(name, namespaceUri);
		}

		public async Task EndDocumentAsync()
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteEndElementAsync();
		}

		public void EndDocument()
		{
			EnsureOutputOpen();
			_writer.WriteEndElement();
		}

		public async Task WriteAttributeAsync(string prefix, string namespaceUri, string value)
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteAttributeStringAsync(prefix, namespaceUri, value);
		}

		public async Task WriteStringAsync(string text)
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteCDataAsync(text);
		}

		public async Task WriteTextNodeAsync(string text)
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteCommentAsync(text);
		}

		public async Task WriteQualifiedAttributeAsync(string prefix, string namespaceUri, string value)
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteElementStringAsync(prefix, namespaceUri, value);
		}

		public async Task WriteEntityRefAsync(string name)
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteRawAsync(name);
		}

		public void WriteEntityRef(string name)
		{
			EnsureOutputOpen();
			_writer.WriteRaw(name);
		}

		public async Task WriteCDataAsync(string text)
		{
			await EnsureOutputOpenAsync();
			await _writer.WriteStringAsync(text);
		}

		/// <summary>
		/// This group of methods changes the loader's state and never opens or writes to output.
		/// </summary>
		public async Task WriteProcessingInstructionAsync(string target, string data, string extra)
		{
			_loader.AddElement(target, data, extra);
		}

		public void WriteProcessingInstruction(string target, string data, string extra)
		{
			_loader.AddElement(target, data, extra);
		}

		public async Task WriteDocTypeAsync(string name, string publicId, string systemId)
		{
			_loader.AddAttribute(name, publicId, systemId);
		}

		public void WriteDocType(string name, string publicId, string systemId)
		{
			_loader.AddAttribute(name, publicId, systemId);
		}

		public async Task WriteDeclarationAsync(string name, string publicId, string systemId)
		{
			_loader.UpdateAttribute(name, publicId, systemId);
		}

		public void WriteDeclaration(string name, string publicId, string systemId)
		{
			_loader.UpdateAttribute(name, publicId, systemId);
		}

		public async Task WriteCommentAsync(string text)
		{
			_loader.RemoveAttribute(text);
		}

		public void WriteComment(string text)
		{
			_loader.RemoveAttribute(text);
		}

		public async Task EnableBufferingAsync()
		{
			_loader.PopElement(true);
		}

		public void EnableBuffering()
		{
			_loader.PopElement(true);
		}

		public async Task DisableBufferingAsync()
		{
			_loader.PopElement(false);
		}

		public void DisableBuffering()
		{
			_loader.PopElement(false);
		}

		public async Task WriteRawAsync(string text)
		{
			throw new MailException(702, "Not yet implemented.");
		}

		public void WriteRaw(string text)
		{
			throw new MailException(ErrorNotImplemented, "Not yet implemented.");
		}

		/// <summary>
		/// Feeds name to the loader as text to parse, and the next method hands it to
		/// ReadElementAsync; neither one touches the writer.
		/// </summary>
		public async Task WriteNameAsync(string name)
		{
			await _loader.ParseTextAsync(name);
		}

		public async Task WriteLocalNameAsync(string name)
		{
			await _loader.ReadElementAsync(name);
		}

		/// <summary>
		/// Used by the next ReadInput unless an input file name is set, in which case the file
		/// replaces it.
		/// </summary>
		public async Task SetInputStreamAsync(StreamAdapter stream)
		{
			_inputStream = stream;
		}

		public void SetInputStream(StreamAdapter stream)
		{
			_inputStream = stream;
		}

		/// <summary>
		/// Reaches the writer only at the next EnsureOutputOpen.
		/// </summary>
		public async Task SetOutputStreamAsync(StreamAdapter stream)
		{
			_outputStream = stream;
		}

		public void SetOutputStream(StreamAdapter stream)
		{
			_outputStream = stream;
		}

		public async Task<bool> HasAttributeAsync(string name)
		{
			return _loader.HasXPathMatch(name);
		}

		public bool HasAttribute(string name)
		{
			return _loader.HasXPathMatch(name);
		}

		public async Task<bool> IsValidNameAsync(string name)
		{
			return _loader.CanAcceptChild(name);
		}

		public bool IsValidName(string name)
		{
			return _loader.CanAcceptChild(name);
		}

		public async Task<string> LookupValueAsync(string name)
		{
			return _loader.GetAttribute(name);
		}

		public string LookupValue(string name)
		{
			return _loader.GetAttribute(name);
		}

		/// <summary>
		/// The async form awaits the loader's ParseAsync, while the blocking form calls
		/// BeginElement.
		/// </summary>
		public async Task FlushAsync()
		{
			await _loader.ParseAsync();
		}

		public void Flush()
		{
			_loader.BeginElement();
		}

		/// <summary>
		/// Handles both reading and writing of options. When IsFlag is true, the current value is
		/// returned as text, for example "True" or "False" from bool.ToString. Otherwise the
		/// entry's value is applied and "" is returned. Unknown keys go to the base class.
		/// </summary>
		protected internal async override Task<string> GetPropertyAsync(ConfigEntry entry)
		{
			// These keys are handed to the loader as a whole entry and its answer is returned
			// as-is.
			if (entry.KeyEquals("HTMLComments") || entry.KeyEquals("ErrorOnEmptyAttr") || entry.KeyEquals("CheckPendingException") || entry.KeyEquals("CurrentElementOffset") || entry.KeyEquals("ValidateLessThanSign") || entry.KeyEquals("AllowReservedCharacters"))
			{
				return await _loader.ReadValueAsync(entry);
			}
			if (entry.KeyEquals("IgnoreBadAttributePrefixes"))
			{
				if (entry.IsFlag())
				{
					return _loader.IsOptionStrict().ToString() ?? "";
				}
				else
				{
					_loader.SetOptionStrict(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("IgnoreBadElementPrefixes"))
			{
				if (entry.IsFlag())
				{
					return _loader.IsOptionRelaxed().ToString() ?? "";
				}
				else
				{
					_loader.SetOptionRelaxed(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("CacheContent"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetCollectText().ToString() ?? "";
				}
				else
				{
					_loader.SetCollectText(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("ResolveXPathOnSet"))
			{
				if (entry.IsFlag())
				{
					return GetResolveXPathOnSet().ToString() ?? "";
				}
				else
				{
					SetResolveXPathOnSet(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("CustomNamespace"))
			{
				if (entry.IsFlag())
				{
					return "";
				}
				else
				{
					_loader.AddNamespaceDeclaration(entry.GetValue());
				}
			}
			else if (entry.KeyEquals("PreserveWhitespace"))
			{
				if (entry.IsFlag())
				{
					return GetPreserveWhitespace().ToString() ?? "";
				}
				else
				{
					SetPreserveWhitespace(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("HasXPath") && !entry.IsFlag())
			{
				return _loader.HasXPathMatch(entry.GetValue()).ToString() ?? "";
			}
			else if (entry.KeyEquals("XPathCaseSensitive"))
			{
				return await _loader.ReadValueAsync(entry);
			}
			else if (entry.KeyEquals("AllowLeadingDigit"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetAllowDigits().ToString() ?? "";
				}
				else
				{
					_loader.SetAllowDigits(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("FlushOnEOL"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetNormalizeNewlines().ToString() ?? "";
				}
				else
				{
					_loader.SetNormalizeNewlines(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("XContents") && entry.IsFlag())
			{
				return _loader.GetNodeTailValue();
			}
			else if (entry.KeyEquals("CloseInputStreamAfterProcess"))
			{
				if (entry.IsFlag())
				{
					return _closeInputAfterProcess.ToString() ?? "";
				}
				else
				{
					_closeInputAfterProcess = entry.GetBool();
				}
			}
			else if (entry.KeyEquals("CloseStream") || entry.KeyEquals("CloseOutputStreamAfterProcess"))
			{
				if (entry.IsFlag())
				{
					return _closeOutputAfterProcess.ToString() ?? "";
				}
				else
				{
					_closeOutputAfterProcess = entry.GetBool();
				}
			}
			else if (entry.KeyEquals("QuoteChar"))
			{
				// Only the first character of the value is used, so "'x" sets a single quote; an
				// empty value throws IndexOutOfRangeException.
				if (entry.IsFlag())
				{
					return _writer.GetQuoteChar().ToString() ?? "";
				}
				else
				{
					_writer.SetQuoteChar(entry.GetValue()[0]);
				}
			}
			else if (entry.KeyEquals("EOL"))
			{
				if (entry.IsFlag())
				{
					return _writer.GetNewLineChars() ?? "";
				}
				else
				{
					_writer.SetNewLineChars(entry.GetValue());
				}
			}
			else if (entry.KeyEquals("IncludeXMLDeclaration"))
			{
				if (entry.IsFlag())
				{
					return _includeXmlDeclaration.ToString() ?? "";
				}
				else
				{
					_includeXmlDeclaration = entry.GetBool();
				}
			}
			else if (entry.KeyEquals("Indent"))
			{
				if (entry.IsFlag())
				{
					return _writer.GetIndentChars() ?? "";
				}
				else
				{
					_writer.SetIndentChars(entry.GetValue());
				}
			}
			else if (entry.KeyEquals("ExtraSpaceChars"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetExtraStartChars() ?? "";
				}
				else
				{
					_loader.AddExtraStartChars(entry.GetValue());
				}
			}
			else if (entry.KeyEquals("ExtraNameChars"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetExtraNameChars() ?? "";
				}
				else
				{
					_loader.AddExtraNameChars(entry.GetValue());
				}
			}
			else if (entry.KeyEquals("Offset"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetPosition().ToString() ?? "";
				}
			}
			else if (entry.KeyEquals("IncludeElementPrefix"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetTrimming().ToString() ?? "";
				}
				else
				{
					_loader.SetTrimming(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("DisableEvalEntityEvent"))
			{
				if (entry.IsFlag())
				{
					return _loader.IsInCData().ToString() ?? "";
				}
				else
				{
					_loader.SetInCData(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("FireAttributeEvent"))
			{
				if (entry.IsFlag())
				{
					return _loader.IsInProcessing().ToString() ?? "";
				}
				else
				{
					_loader.SetInProcessing(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("StringProcessingOptions"))
			{
				if (entry.IsFlag())
				{
					return GetStringProcessingOptions().ToString() ?? "";
				}
				else
				{
					SetStringProcessingOptions(entry.GetInt());
				}
			}
			else if (entry.KeyEquals("RawText") && entry.IsFlag())
			{
				return _loader.GetTagText();
			}
			else if (entry.KeyEquals("Interrupt") && entry.IsFlag())
			{
				_loader.MarkEndPending();
			}
			else if (entry.KeyEquals("ProcessNamespace"))
			{
				if (entry.IsFlag())
				{
					return _loader.IsNamespaceAware().ToString() ?? "";
				}
				else
				{
					// Updates both helpers together so that parsing and writing agree on namespace
					// handling.
					_loader.SetNamespaceAware(entry.GetBool());
					_writer.SetNamespaceHandling(entry.GetBool());
				}
			}
			else if (entry.KeyEquals("PreserveAll"))
			{
				if (entry.IsFlag())
				{
					return _loader.GetWalkElements().ToString() ?? "";
				}
				else
				{
					_loader.SetWalkElements(entry.GetBool());
				}
			}
			else
			{
				return await base.GetPropertyAsync(entry);
			}
			// Reached by every write path and by read-only keys that were set; all of them return
			// an empty string.
			return "";
		}

		/// <summary>
		/// Serializes one node depth-first. An attribute node is written as a processing
		/// instruction from its textValue, and a namespace node as a comment from its uriValue. Any
		/// other node becomes an element: attributes first, then every child recursively, then the
		/// node's own content, then the end tag. Recursion depth equals tree depth.
		/// </summary>
		private void WriteNode(XmlNode node)
		{
			if (node.IsAttribute())
			{
				_writer.WriteProcessingInstruction(((AttributeNode)node).textValue);
			}
			else if (node.IsNamespace())
			{
				_writer.WriteComment(((NamespaceNode)node).uriValue);
			}
			else
			{
				_writer.WriteStartElement(node.GetName5(), node.GetValue());
				for (int o = 0; o < node.attributes.Count; o++)
				{
					AttributeEntry2 attribute = (AttributeEntry2)node.attributes[o];
					// A prefix "x" with local name "id" becomes "x:id"; an empty prefix leaves
					// just "id".
					string name = attribute.GetPrefix().Length > 0 ? attribute.GetPrefix() + ":" + attribute.GetLocalName() : attribute.GetLocalName();
					_writer.WriteAttributeString(name, attribute.GetNamespaceUri(), attribute.GetValue());
				}
				for (int child = 0; child < node.CountChildren(); child++)
				{
					WriteNode(node.GetChildAt(child));
				}
				// Text content comes after all children, so a node with both children and text has
				// its text written just before its end tag.
				_writer.WriteString(node.GetContent());
				_writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Async mirror of WriteNode with the same order of writes.
		/// </summary>
		private async Task WriteNodeAsync(XmlNode node)
		{
			if (node.IsAttribute())
			{
				await _writer.WriteProcessingInstructionAsync(((AttributeNode)node).textValue);
			}
			else if (node.IsNamespace())
			{
				await _writer.WriteCommentAsync(((NamespaceNode)node).uriValue);
			}
			else
			{
				await _writer.WriteStartElementAsync(node.GetName5(), node.GetValue());
				for (int o = 0; o < node.attributes.Count; o++)
				{
					AttributeEntry2 attribute = (AttributeEntry2)node.attributes[o];
					string name = attribute.GetPrefix().Length > 0 ? attribute.GetPrefix() + ":" + attribute.GetLocalName() : attribute.GetLocalName();
					await _writer.WriteAttributeStringAsync(name, attribute.GetNamespaceUri(), attribute.GetValue());
				}
				for (int child = 0; child < node.CountChildren(); child++)
				{
					await WriteNodeAsync(node.GetChildAt(child));
				}
				await _writer.WriteStringAsync(node.GetContent());
				await _writer.WriteEndElementAsync();
			}
		}

		/// <summary>
		/// Runs once per output session. The existence check happens only when a file name is set,
		/// and the writer then receives the path, the stream and the close flag. The declaration
		/// gets a boolean showing whether an encoding is present, not the encoding name itself.
		/// </summary>
		private void EnsureOutputOpen()
		{
			if (!_outputOpened)
			{
				if (GetLength(_outputFileName) > 0)
				{
					LocalFile e = new LocalFile(_outputFileName);
					if (!_overwriteOutput && e.Exists())
					{
						throw new MailException(ErrorFileExists, "OutputFile already exists and Overwrite is False.");
					}
				}
				_writer.SetOutputPath(_outputFileName);
				_writer.SetOutputStream(_outputStream);
				_writer.SetCloseOutput(_closeOutputAfterProcess);
				// With an empty version no declaration is written, even when
				// _includeXmlDeclaration is true.
				if (!_declaration.IsVersionEmpty() && _includeXmlDeclaration)
				{
					_writer.WriteXmlDeclaration(_declaration.GetVersion(), !StringUtil.IsEmpty(_declaration.GetEncoding()), _declaration.GetStandalone());
				}
				// Set only after setup succeeds, so if the existence check throws, the next write
				// tries again.
				_outputOpened = true;
			}
		}

		/// <summary>
		/// Same steps as EnsureOutputOpen, but it awaits the writer's stream and declaration calls
		/// and reports an existing file with code 304.
		/// </summary>
		private async Task EnsureOutputOpenAsync()
		{
			if (!_outputOpened)
			{
				if (GetLength(_outputFileName) > 0)
				{
					LocalFile e = new LocalFile(_outputFileName);
					if (!_overwriteOutput && e.Exists())
					{
						throw new MailException(304, "OutputFile already exists and Overwrite is False.");
					}
				}
				_writer.SetOutputPath(_outputFileName);
				await _writer.SetOutputStreamAsync(_outputStream);
				_writer.SetCloseOutput(_closeOutputAfterProcess);
				if (!_declaration.IsVersionEmpty() && _includeXmlDeclaration)
				{
					await _writer.WriteXmlDeclarationAsync(_declaration.GetVersion(), !StringUtil.IsEmpty(_declaration.GetEncoding()), _declaration.GetStandalone());
				}
				_outputOpened = true;
			}
		}

		/// <summary>
		/// Async path for character data: it awaits the sink's FireCharacters with the caller's
		/// token, and does nothing without a sink.
		/// </summary>
		public virtual async Task RemoveFile(string text, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireCharacters(text, token);
			}
		}

		/// <summary>
		/// Each blocking forwarder below waits on the sink's task with this object's own
		/// cancellation token and returns only after the sink has finished.
		/// </summary>
		public virtual void OnCharacters(string text)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireCharacters(text, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Awaits FireStartPrefixMapping on the sink with the caller's token.
		/// </summary>
		public virtual async Task CopyFile(string prefix, string uri, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireStartPrefixMapping(prefix, uri, token);
			}
		}

		public virtual void OnStartPrefixMapping(string prefix, string uri)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireStartPrefixMapping(prefix, uri, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Awaits FireEndPrefixMapping on the sink with the caller's token.
		/// </summary>
		public virtual async Task RemoveDirectory(string prefix, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireEndPrefixMapping(prefix, token);
			}
		}

		public virtual void OnEndPrefixMapping(string prefix)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireEndPrefixMapping(prefix, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Awaits FireIgnorableWhitespace on the sink with the caller's token.
		/// </summary>
		public virtual async Task ChangeDirectory(string text, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireIgnorableWhitespace(text, token);
			}
		}

		public virtual void OnIgnorableWhitespace(string text)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireIgnorableWhitespace(text, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Passes the values array to FireEvalEntity unchanged.
		/// </summary>
		public virtual async Task ExecuteCommand(string name, string[] values, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireEvalEntity(name, values, token);
			}
		}

		public virtual void OnEvalEntity(string name, string[] values)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireEvalEntity(name, values, GetCancellationToken()));
			}
		}

		/// <summary>
		/// isEmpty is passed through, so the sink can tell a self-closing element from an open one.
		/// </summary>
		public virtual async Task OpenFile(string name, string prefix, string namespaceUri, bool isEmpty, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireStartElement(name, prefix, namespaceUri, isEmpty, token);
			}
		}

		public virtual void OnStartElement(string name, string prefix, string namespaceUri, bool isEmpty)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireStartElement(name, prefix, namespaceUri, isEmpty, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Awaits FireEndElement with the same four arguments the start event takes.
		/// </summary>
		public virtual async Task ChangeAttributes(string name, string prefix, string namespaceUri, bool isEmpty, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireEndElement(name, prefix, namespaceUri, isEmpty, token);
			}
		}

		public virtual void OnEndElement(string name, string prefix, string namespaceUri, bool isEmpty)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireEndElement(name, prefix, namespaceUri, isEmpty, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Awaits FirePI on the sink with the caller's token.
		/// </summary>
		public virtual async Task GetFileSize(string text, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FirePI(text, token);
			}
		}

		public virtual void OnProcessingInstruction(string text)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FirePI(text, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Awaits FireComment on the sink with the caller's token.
		/// </summary>
		public virtual async Task CreateDirectory(string text, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireComment(text, token);
			}
		}

		public virtual void OnComment(string text)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireComment(text, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Passes the section name and data to FireSpecialSection together.
		/// </summary>
		public virtual async Task RenameFile(string name, string data, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireSpecialSection(name, data, token);
			}
		}

		public virtual void OnSpecialSection(string name, string data)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireSpecialSection(name, data, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Awaits FireMeta on the sink with the caller's token.
		/// </summary>
		public virtual async Task ListDirectory(string text, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireMeta(text, token);
			}
		}

		public virtual void OnMeta(string text)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireMeta(text, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Reports errors only to the sink and does not call the base implementation, so without a
		/// sink an error raised through this path produces no output here.
		/// </summary>
		public async override Task OnErrorAsync(int code, string message, System.Threading.CancellationToken token)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireError(code, message, token);
			}
		}

		public override void OnError(int code, string message)
		{
			if (_eventSink != null)
			{
				SyncExtensions.WaitSync(_eventSink.FireError(code, message, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Uses this object's cancellation token rather than taking one as a parameter, and has no
		/// blocking counterpart.
		/// </summary>
		public virtual async Task OnXmlAsync(string text)
		{
			if (_eventSink != null)
			{
				await _eventSink.FireXML(text, GetCancellationToken());
			}
		}
	}
}

/*
 * Serializes JSON through a small state machine and parses JSON input, delegating all reading,
 * XPath navigation and DOM work to a JsonPathReader while forwarding parse callbacks to an
 * optional JsonEvents sink. Parsing takes its text from an input stream, an input file or the
 * InputData string, in that order of preference. Writing goes through the Start/End/Put methods,
 * which funnel into WriteToken or WriteTokenAsync; those check each token against the current
 * scope state, insert commas and optional indentation, and route every fragment to an output
 * stream, an output file or the OutputData buffer. When the outermost value or container closes,
 * the scope state becomes done and the output is flushed, and closed if this class opened it. Save
 * writes the reader's whole document in one step instead, and Reset and ResetAsync clear the file,
 * string and parser state.
 */
namespace TlsHandshake {
	using System;
	using System.Buffers;
	using System.Text;
	using System.IO;
    using System.Threading.Tasks;
	using System.Globalization;
	using Common;
	using Annotations;
    using System.Threading;
    #pragma warning disable 1591

    /// <summary>
    /// Every public operation exists in a synchronous and an asynchronous form with the same logic,
    /// so a change to one of a pair normally has to be repeated in the other.
    /// </summary>
    internal class DnsJsonResponse : ExpectSession, IAsyncStringOps {
	    /// <summary>
	    /// Public value kinds accepted by PutValue; each is mapped onto one of the private token
	    /// codes below before writing.
	    /// </summary>
	    public const int TypeObject = 0;
	    public const int TypeArray = 1;
	    public const int TypeString = 2;
	    public const int TypeNumber = 3;
	    public const int TypeBool = 4;
	    public const int TypeNull = 5;
	    public const int TypeRaw = 6;

	    /// <summary>
	    /// Token codes used by the writer. String through Raw (5 to 9) form one contiguous block
	    /// that WriteToken treats as a value, so their order must be kept.
	    /// </summary>
	    private const int TokenStartObject = 0;
	    private const int TokenEndObject = 1;
	    private const int TokenStartArray = 2;
	    private const int TokenEndArray = 3;
	    private const int TokenProperty = 4;
	    private const int TokenString = 5;
	    private const int TokenNumber = 6;
	    private const int TokenBool = 7;
	    private const int TokenNull = 8;
	    private const int TokenRaw = 9;

	    /// <summary>
	    /// Scope kinds pushed onto _scopes, followed by the writer states that CheckState checks
	    /// each token against.
	    /// </summary>
	    public const int ScopeObject = 0;
	    public const int ScopeArray = 1;
	    public const int ScopeOther = 2;
	    public const int StateStart = 0;
	    public const int StateObject = 1;
	    public const int StateAfterName = 2;
	    public const int StateArray = 3;
	    public const int StateDone = 4;

	    /// <summary>
	    /// Performs all parsing, XPath lookups, DOM building and string escaping; it is created
	    /// with this instance and disposed in OnGuiAvailable.
	    /// </summary>
	    private JsonPathReader _json;
	    /// <summary>
	    /// Stored and cleared by reset, but read nowhere in this class.
	    /// </summary>
	    private bool _completeProcessMode;
	    /// <summary>
	    /// Set each time a stream or file is opened for parsing; when true, the finally block in
	    /// Parse closes and drops the input stream.
	    /// </summary>
	    private bool _closeInput;
	    /// <summary>
	    /// Same role for output: decided in PrepareOutput and honoured by FinishOutput.
	    /// </summary>
	    private bool _closeOutput;

	    private StreamAdapter _inputStream; // input stream
	    private StreamAdapter _outputStream; // output stream
	    /// <summary>
	    /// Chooses GetPrettyJson over GetJson in Save and turns on indentation in WriteToken; it is
	    /// only set through the PrettyPrint option.
	    /// </summary>
	    private bool _prettyPrint;
		/// <summary>
		/// Stays null unless the constructor's sink is a JsonEvents, and every event method checks
		/// it, so a missing sink silently drops events.
		/// </summary>
		private JsonEvents _events;
        
		/// <summary>
		/// Text parsed when no input stream or file is set.
		/// </summary>
		private string _inputData = "";
	    /// <summary>
	    /// Receives written JSON when no output stream or file is set; PrepareOutput empties it at
	    /// the start of each document.
	    /// </summary>
	    private StringBuilder _outputData = new StringBuilder();
	    private string _inputFile = "";
	    private string _outputFile = "";
	    /// <summary>
	    /// Apply only to streams the caller supplies; streams opened from a file name are always
	    /// closed.
	    /// </summary>
	    private bool _closeInputStreamAfterProcess = true;
	    private bool _closeOutputStreamAfterProcess = true;
	    private string _processAfter = "";
	    private bool _enableNamespaces = true;
        private bool _escape8BitAscii = true;
        private bool _escapeForwardSlashes = true;
	    /// <summary>
	    /// Holds one entry per open object or array, along with a state and a count of entries
	    /// written in that scope, which drives comma placement.
	    /// </summary>
	    private ScopeStack _scopes = new ScopeStack();

	    /// <summary>
	    /// The base class receives only the owner; Settings passed to the reader come from that
	    /// base.
	    /// </summary>
	    public DnsJsonResponse(Object sink, Object owner) : base(owner) {
		    if (sink is JsonEvents) {
		        _events = (JsonEvents)sink; // event sink
		    }
		    _json = new JsonPathReader(this, Settings);
		    // UTF-8 is the charset used to decode parse input and encode written output until it
		    // is changed.
		    TextEncoding.SetCharset("UTF-8"); // set default
		    InitDefaults();
	    }

        /// <summary>
        /// Leaves the close-after-process flags, pretty printing and escaping options at their
        /// current values.
        /// </summary>
        private void InitDefaults() {
            _processAfter = "";
            _inputData = "";
            _outputData = new StringBuilder();
            _inputFile = "";
            _outputFile = "";
            _completeProcessMode = false;
            _enableNamespaces = true;
            _closeInput = false;
            _closeOutput = false;
        }

	    public bool GetBuildDom() { return _json.GetBuildDom(); } // BuildDOM
	    public void SetBuildDom(bool value) {
            _json.SetBuildDom(value);
        }

	    public string GetInputData() { return _inputData; } // InputData
	    public void SetInputData(string value) { _inputData = value; }

	    public string GetOutputData() { return _outputData.ToString(); } // OutputData
	    /// <summary>
	    /// Passing true empties the existing builder by setting its length to zero, so the text is
	    /// returned once and the next write starts from empty.
	    /// </summary>
	    public string GetOutputData(bool clear) {
		    string result = _outputData.ToString();
		    if (clear) {
                _outputData.Length = 0;
            }
		    return result;
	    }
	    /// <summary>
	    /// Replaces the builder rather than appending, so any earlier output is dropped.
	    /// </summary>
	    public void SetOutputData(string value) {
		    _outputData = new StringBuilder();
		    _outputData.Append(value);
	    }

	    public string GetInputFile() { return _inputFile; } // InputFile
	    public void SetInputFile(string value) { _inputFile = value; }

	    public string GetOutputFile() { return _outputFile; } // OutputFile
	    public void SetOutputFile(string value) { _outputFile = value; }

	    public bool GetCompleteProcessMode() { return _completeProcessMode; } // CompleteProcessMode
	    public void SetCompleteProcessMode(bool value) { _completeProcessMode = value; }

	    public bool GetEnableNamespaces() { return _enableNamespaces; } // EnableNamespaces
	    public void SetEnableNamespaces(bool value) { _enableNamespaces = value; }

	    public ObjectList GetErrorStack() { // ErrorStack
		    return _json.GetErrorStack();
	    }

	    public int GetErrorStackDepth() { // ErrorStackDepth
		    return _json.GetErrorStackDepth();
	    }

	    public string GetXml() { // Xml
		    return _json.GetXml();
	    }
	    public void SetXml(string value) {
		    if (!StringUtil.IsEmpty(value)) {
                throw new MailException(ErrorNotImplemented, "Not yet implemented.");
            }
	    }

	    public PathNode GetXPathItems() {
		    return _json.XPathItems; // XPathItems
	    }

	    public int GetXPathType() {
		    return _json.GetXPathType(); // XPathType
	    }

	    public string GetProcessAfter() { // ProcessAfter
		    return _processAfter;
	    }
	    public void SetProcessAfter(string value) { _processAfter = value; }

	    public string GetFindResult() { // FindResult
		    return _json.GetFindResult();
	    }

	    public string GetFindXPath() { // FindXPath
		    return _json.GetFindXPath();
	    }
	    public void SetFindXPath(string value) { _json.SetFindXPath(value); }

	    public string GetFoundAt() { // FoundAt
		    return _json.GetFoundAt();
	    }

	    public string GetError() { // Error
		    return _json.GetError();
	    }
	    public void SetError(string value) {
            if(!StringUtil.IsEmpty(value)) {
                throw new MailException(ErrorNotImplemented, "Not yet implemented.");
            }
        }

	    public int GetStringProcessingOptions() { // StringProcessingOptions
		    return _json.GetStringProcessingOptions();
	    }
	    public bool GetShowXTextForComplexElement() { // ShowXTextForComplexElement
		    return _json.GetShowXText();
	    }
	    public void SetStringProcessingOptions(int value) { _json.SetStringProcessingOptions(value); }

	    public void SetShowXTextForComplexElement(bool value) {
		    _json.SetShowXText(value);
	    }

	    public void SetEscape8BitAscii(bool value) {
		    _escape8BitAscii = value; // Escape8BitASCII
	    }

        /// <summary>
        /// The writer uses this flag in WriteToken, and the reader keeps its own copy so that the
        /// JSON it produces escapes slashes in the same way.
        /// </summary>
        public void SetEscapeForwardSlashes(bool value) {
            _escapeForwardSlashes = value; // EscapeForwardSlashes
            _json.SetEscapeForwardSlashes(value); // store this variable in the reader as well.
        }

	    public void SetFireEventsOnBrackets(bool value) {
		    _json.SetFireEventsOnBrackets(value); // FireEventsOnBrackets
	    }

	    public void SetCloseInputStreamAfterProcess(bool value) {
		    _closeInputStreamAfterProcess = value; // CloseInputStreamAfterProcess
	    }
	    /// <summary>
	    /// Also reachable as the CacheContent option in ProcessOptionAsync.
	    /// </summary>
	    public void SetCacheContent(bool value) { // CacheContent
		    _json.SetCacheContent(value);
	    }

	    /// <summary>
	    /// Resets the protocol to a default state.
	    /// </summary>
	    public async Task ResetAsync() {
            // Same steps as Reset: the string and file fields, the close flags and the parser and
            // scope state are cleared, while the streams, the escaping options and the
            // close-after-process settings keep their values.
            _processAfter = "";
            _inputData = "";
            _outputData = new StringBuilder();
            _inputFile = "";
            _outputFile = "";
            _completeProcessMode = false;
            _enableNamespaces = true;
            _closeInput = false;
            _closeOutput = false;
            // Clears the reader and the writer's scope stack, so a document left half written is
            // discarded and the next token starts again in the start state.
            _json.ResetParser();
            _scopes.Reset();
        }

	    public void Reset() {
            _processAfter = "";
            _inputData = "";
            _outputData = new StringBuilder();
            _inputFile = "";
            _outputFile = "";
            _completeProcessMode = false;
            _enableNamespaces = true;
            _closeInput = false;
            _closeOutput = false;
            _json.ResetParser();
            _scopes.Reset();
        }

        /// <summary>
        /// The only await happens when a stream or file is read; string input goes straight to
        /// ParseStringAsync.
        /// </summary>
        public async Task ParseAsync() {
            // Returns error 202 when the input format is anything other than 0 while DOM building
            // is enabled, before any input is touched.
            if (_json.GetInputFormat() != 0 && this.GetBuildDom()) {
                throw new MailException(202, "When InputFormat is not SINGLE(0), BuildDOM should be set to false.");
            }

            // A stream or file name selects chunked reading; only when both are absent is
            // _inputData parsed.
            if (_inputStream != null || SafeLength(_inputFile) > 0) { // to a file
                try {
                    // The parser is reset before chunks are fed in, so data from an earlier parse
                    // does not carry over into this one.
                    _json.ResetParser();
                    // A file name overrides any stream already set: a new file adapter replaces it
                    // and is always closed afterwards, while a caller's stream is closed only if
                    // CloseInputStreamAfterProcess is true (the default).
                    if (SafeLength(_inputFile) > 0) {
                        // not empty
                        _inputStream = new FileReadAdapter(_inputFile);
                        _closeInput = true;
                    }
                    else {
                        _closeInput = _closeInputStreamAfterProcess;
                    }
                    // Characters are decoded with the current charset, UTF-8 by default.
                    System.IO.TextReader reader = NetworkHelpers.CreateTextReaderWithEncoding(_inputStream, TextEncoding.GetCharset());
                    // The input is fed to the reader 131072 characters at a time, so for example a
                    // 300000-character file arrives as chunks of 131072, 131072 and 37856; the
                    // reader has to accept a value split across chunks.
                    char[] fr = new char[131072];
                    int charsRead = 0;
                    // The loop stops when ReadAsync returns 0, so an empty stream feeds nothing
                    // and leaves the reader in its reset state.
                    while ((charsRead = await reader.ReadAsync(fr, 0, fr.Length).ConfigureAwait(false)) > 0) {
                        await _json.InputAsync(fr, 0, charsRead).ConfigureAwait(false);
                    }
                }
                catch (System.IO.IOException e) {
                    // Any IOException during opening or reading is rethrown as ErrorFileAccess
                    // quoting _inputFile, which is empty when the source was a stream.
                    throw new MailException(ErrorFileAccess, "Can't read file \"" + _inputFile + "\": " + MailException.GetMessage(e));
                }
                finally {
                    // A failure while closing is swallowed so it cannot hide the read error, and
                    // the field is nulled so the next parse does not reuse a closed stream.
                    if (_closeInput && _inputStream != null) {
                        try {
                            _inputStream.Close();
                        }
                        catch (System.IO.IOException) {
                        }
                        _inputStream = null;
                    }
                }
            }
            else { // use the input string
                await _json.ParseStringAsync(_inputData).ConfigureAwait(false);
            }
            if (_processAfter.Length > 0 && _json.CheckXPath(_processAfter)) {
                _json.SetFindXPath(_processAfter);
                throw new MailException(0, _json.GetError());
            }
	    }

        /// <summary>
        /// Mirror of ParseAsync using blocking reads; see the comments there.
        /// </summary>
        public void Parse() {
            if (_json.GetInputFormat() != 0 && this.GetBuildDom()) {
                throw new MailException(202, "When InputFormat is not SINGLE(0), BuildDOM should be set to false.");
            }

            if (_inputStream != null || SafeLength(_inputFile) > 0) { // to a file
                try {
                    _json.ResetParser();
                    if (SafeLength(_inputFile) > 0) {
                        // not empty
                        _inputStream = new FileReadAdapter(_inputFile);
                        _closeInput = true;
                    }
                    else {
                        _closeInput = _closeInputStreamAfterProcess;
                    }
                    System.IO.TextReader reader = NetworkHelpers.CreateTextReaderWithEncoding(_inputStream, TextEncoding.GetCharset());
                    char[] fr = new char[131072];
                    int charsRead = 0;
                    while ((charsRead = reader.Read(fr, 0, fr.Length)) > 0) {
                        _json.Input(fr, 0, charsRead);
                    }
                }
                catch (System.IO.IOException e) {
                    throw new MailException(ErrorFileAccess, "Can't read file \"" + _inputFile + "\": " + MailException.GetMessage(e));
                }
                finally {
                    if (_closeInput && _inputStream != null) {
                        try {
                            _inputStream.Close();
                        }
                        catch (System.IO.IOException) {
                        }
                        _inputStream = null;
                    }
                }
            }
            else { // use the input string
                _json.ParseString(_inputData);
            }
            if (_processAfter.Length > 0 && _json.CheckXPath(_processAfter)) {
                _json.SetFindXPath(_processAfter);
                throw new MailException(0, _json.GetError());
            }
        }
        
        /// <summary>
        /// Calls FinishInput on the reader first, then refuses to flush while a written document is
        /// still open.
        /// </summary>
        public async Task FlushAsync() {
            _json.FinishInput();
            // An empty scope stack (nothing written yet) or the done state both pass; any open
            // object or array raises error 10232.
            if (!_scopes.IsEmpty() && _scopes.GetState() != StateDone) {
	            throw new MailException(10232, "Invalid Action: Flush operation is not permitted in the current state.");
            }
            if(_outputStream != null) {
		        try {
			        // Stream flush failures are reported as ErrorStreamFlush; output held in
			        // _outputData needs no flush.
			        await _outputStream.FlushAsync().ConfigureAwait(false);
		        } catch(System.IO.IOException e) {
                    throw new MailException(ErrorStreamFlush, MailException.GetMessage(e));
		        }
	        }
        }

        public void Flush() {
            _json.FinishInput();
            if (!_scopes.IsEmpty() && _scopes.GetState() != StateDone) {
	            throw new MailException(10232, "Invalid Action: Flush operation is not permitted in the current state.");
            }
            if(_outputStream != null) {
		        try {
			        _outputStream.Flush();
		        } catch(System.IO.IOException e) {
                    throw new MailException(ErrorStreamFlush, MailException.GetMessage(e));
		        }
	        }
        }

	    /// <summary>
	    /// Feeds one chunk straight to the reader for callers that stream input themselves;
	    /// FinishInput marks the end of such input.
	    /// </summary>
	    public async Task InputAsync(char[] buffer, int offset, int count) {
            await _json.InputAsync(buffer, offset, count).ConfigureAwait(false);
	    }
        
	    public void FinishInput() {
		    _json.FinishInput();
	    }

	    /// <summary>
	    /// Writes the reader's complete document in one call instead of building it token by token,
	    /// and bypasses the scope checks of WriteToken.
	    /// </summary>
	    public async Task SaveAsync() {
            this.PrepareOutput();
            // The output events fire once for the whole document here, not once per token.
            await WriteOutputAsync(_prettyPrint ? _json.GetPrettyJson() : _json.GetJson()).ConfigureAwait(false);
            await FinishOutputAsync().ConfigureAwait(false);
	    }

	    public void Save() {
            this.PrepareOutput();
            // Blocks on the asynchronous writer through WaitSync, then flushes and closes
            // synchronously.
            SyncExtensions.WaitSync(WriteOutputAsync(_prettyPrint ? _json.GetPrettyJson() : _json.GetJson()));
            FinishOutput();
	    }

		/// <summary>
		/// The container and property methods only choose a token code; all validation and
		/// formatting happens in WriteTokenAsync or WriteToken.
		/// </summary>
		public async Task StartObjectAsync() { // SendOpenBracket, Special for json.
            await WriteTokenAsync("{", TokenStartObject).ConfigureAwait(false);
		}

		public void StartObject() {
            WriteToken("{", TokenStartObject);
		}

		public async Task EndObjectAsync() { // SendCloseBracket, Special for json.
            await WriteTokenAsync("}", TokenEndObject).ConfigureAwait(false);
		}

		public void EndObject() {
            WriteToken("}", TokenEndObject);
		}

	    public async Task StartArrayAsync() { // SendOpenArray, Special for json.
            await WriteTokenAsync("[", TokenStartArray).ConfigureAwait(false);
	    }

	    public void StartArray() {
            WriteToken("[", TokenStartArray);
	    }

	    public async Task EndArrayAsync() { // SendCloseArray, Special for json.
            await WriteTokenAsync("]", TokenEndArray).ConfigureAwait(false);
        }

	    public void EndArray() {
            WriteToken("]", TokenEndArray);
        }

	    /// <summary>
	    /// The name is escaped and quoted later, and the writer then expects a value or a container
	    /// next.
	    /// </summary>
	    public async Task PutPropertyAsync(string name) { // PropertyName, Special for json.
            await WriteTokenAsync(name, TokenProperty).ConfigureAwait(false);
	    }

	    public void PutProperty(string name) {
            WriteToken(name, TokenProperty);
	    }

	    /// <summary>
	    /// Object, Array and Raw all become raw tokens, written exactly as given, so a caller can
	    /// insert a prebuilt JSON fragment; an unknown valueType is also written raw because type
	    /// starts as TokenRaw.
	    /// </summary>
	    public async Task PutValueAsync(string value, int valueType) { // GenericData, Special for json.
            int type = TokenRaw;
		    switch(valueType) {
			    case TypeObject:
				    type = TokenRaw;
				    break;
			    case TypeArray:
				    type = TokenRaw;
				    break;
			    case TypeString:
				    type = TokenString;
				    break;
			    case TypeNumber:
				    type = TokenNumber;
				    break;
			    // Boolean text is lowercased with the invariant culture and trimmed, so " TRUE "
			    // becomes "true"; anything other than true or false after that is rejected in the
			    // writer.
			    case TypeBool:
				    type = TokenBool;
				    value = value.ToLower(CultureInfo.InvariantCulture).Trim();
				    break;
			    // The value text is ignored for nulls, since the writer always emits the literal
			    // null.
			    case TypeNull:
				    type = TokenNull;
				    break;
			    case TypeRaw:
				    type = TokenRaw;
				    break;
		    }
		    await WriteTokenAsync(value, type).ConfigureAwait(false);
	    }

	    /// <summary>
	    /// Synchronous twin of PutValueAsync with the same mapping.
	    /// </summary>
	    public void PutValue(string value, int valueType) {
            int type = TokenRaw;
		    switch(valueType) {
			    case TypeObject:
				    type = TokenRaw;
				    break;
			    case TypeArray:
				    type = TokenRaw;
				    break;
			    case TypeString:
				    type = TokenString;
				    break;
			    case TypeNumber:
				    type = TokenNumber;
				    break;
			    case TypeBool:
				    type = TokenBool;
				    value = value.ToLower(CultureInfo.InvariantCulture).Trim();
				    break;
			    case TypeNull:
				    type = TokenNull;
				    break;
			    case TypeRaw:
				    type = TokenRaw;
				    break;
		    }
		    WriteToken(value, type);
	    }

	    /// <summary>
	    /// Writes a name and its value as two separate tokens, so both go through the full state
	    /// checks and a failure on the value leaves the name already written.
	    /// </summary>
	    public async Task PutPropertyValueAsync(string name, string value, int valueType) { // PropertyName GenericData, Special for json.
		    await PutPropertyAsync(name).ConfigureAwait(false);
            await PutValueAsync(value, valueType).ConfigureAwait(false);
	    }

	    public void PutPropertyValue(string name, string value, int valueType) {
		    PutProperty(name);
            PutValue(value, valueType);
	    }

	    /// <summary>
	    /// Shorthand for PutValue with TypeRaw: the text is emitted unescaped and unquoted.
	    /// </summary>
	    public async Task PutRawAsync(string value) {
            await PutValueAsync(value, TypeRaw).ConfigureAwait(false);
	    }

	    public void PutRaw(string value) {
            PutValue(value, TypeRaw);
	    }

	    /// <summary>
	    /// These Async wrappers run synchronously and return completed tasks; they exist to
	    /// complete the asynchronous surface.
	    /// </summary>
	    public async Task RestoreLastPropertyAsync() {
		    _json.RestoreLastProperty();
        }

	    public void RestoreLastProperty() { // RestoreLastProperty, Special for json.
		    _json.RestoreLastProperty();
	    }

	    public async Task SetTagNameAsync(string value) { // TagName
            _json.SetTagName(value);
	    }

	    public void SetTagName(string value) {
            _json.SetTagName(value);
	    }

	    public async Task SetJsonStringAsync(string value, int flags) { // JSONString
            _json.SetJsonString(value, flags);
	    }

	    public void SetJsonString(string value, int flags) {
            _json.SetJsonString(value, flags);
	    }

	    public async Task SetJsonAsync(string value, int first, int second) { // JSON
            _json.SetJson(value, first, second);
	    }

	    public void SetJson(string value, int first, int second) {
            _json.SetJson(value, first, second);
	    }

	    public async Task SetJsonAttributeAsync(string name, string value, int first, int second) {// JSONAttribute  - JSON attribute
            _json.SetJsonAttribute(name, value, first, second);
	    }

	    public void SetJsonAttribute(string name, string value, int first, int second) {
            _json.SetJsonAttribute(name, value, first, second);
	    }

	    /// <summary>
	    /// Stored only; Parse reads it on its next call, and a file name set at that time takes
	    /// precedence over it.
	    /// </summary>
	    public async Task SetInputStreamAsync(StreamAdapter stream) { // InputStream
            _inputStream = stream;
	    }

	    public void SetInputStream(StreamAdapter stream) {
		    _inputStream = stream;
	    }

	    /// <summary>
	    /// Stored only; PrepareOutput decides whether it is used and whether it will be closed.
	    /// </summary>
	    public async Task SetOutputStreamAsync(StreamAdapter stream) { // OutputStream
            _outputStream = stream;
	    }

	    public void SetOutputStream(StreamAdapter stream) {
		    _outputStream = stream;
	    }
        /// <summary>
        /// XPath and path stack queries are answered entirely by the reader.
        /// </summary>
        public async Task<bool> CheckXPathAsync(string path) {
            return _json.CheckXPath(path);
        }

        public async Task<bool> TryXPathAsync(string path) {
            return _json.TryXPath(path);
        }

        public bool CheckXPath(string path) {
            return _json.CheckXPath(path);
        }


        public bool TryXPath(string path) {
            return _json.TryXPath(path);
        }

        /// <summary>
        /// Position indexes into the reader's path stack; range handling is left to that stack.
        /// </summary>
        public async Task<int> GetPathIndexAsync(int position) {
            return _json.GetPathStack().GetIndex(position);
        }

        public int GetPathIndex(int position) {
            return _json.GetPathStack().GetIndex(position);
        }

        public async Task<string> GetPathNameAsync(int position) {
            return _json.GetPathStack().GetName(position);
        }

        public string GetPathName(int position) {
            return _json.GetPathStack().GetName(position);
        }

        public async Task<int> GetPathCountAsync() {
            return _json.GetPathStack().GetCount();
        }

        public int GetPathCount() {
            return _json.GetPathStack().GetCount();
        }

        public async Task<int> GetCurrentDepthAsync() {
            return _json.GetCurrentDepth();
        }

        public int GetCurrentDepth() {
            return _json.GetCurrentDepth();
        }

        #region "Convenience methods"
        /// <summary>
        /// Each known key either reports its current value as a string (when the entry is a flag
        /// query) or applies the entry's value and returns an empty string; any key not handled
        /// here goes to the base class.
        /// </summary>
        protected internal override async Task<String> ProcessOptionAsync(ConfigEntry entry) {
		    if(entry.KeyEquals("CacheContent")) {
			    if(entry.IsFlag()) {
				    return _json.GetCacheContent().ToString();
			    } else {
				    _json.SetCacheContent(entry.GetBool());
			    }
		    }
		    else if(entry.KeyEquals("ReturnRawString")) {
			    // This option is stored inverted: returning raw strings means the reader does not
			    // decode them, so true maps to DecodeStrings false.
			    if(entry.IsFlag()) {
				    return _json.GetDecodeStrings() ? Boolean.FalseString : Boolean.TrueString; 
			    } else {
				    _json.SetDecodeStrings(!entry.GetBool());
			    }
		    }
		    else if(entry.KeyEquals("IgnoreExtraChars")) {
			    if(entry.IsFlag()) {
				    return _json.GetIgnoreExtraChars().ToString();
			    } else {
				    _json.SetIgnoreExtraChars(entry.GetBool());
			    }
		    }
		    else if(entry.KeyEquals("FireEventsOnBrackets")) {
			    if(entry.IsFlag()) {
				    return _json.GetFireEventsOnBrackets().ToString();
			    } else {
				    _json.SetFireEventsOnBrackets(entry.GetBool());
			    }
		    }
		    else if(entry.KeyEquals("XPathZeroBased")) {
				if(entry.IsFlag()) {
					return _json.GetXPathZeroBased().ToString();
				} else {
					_json.SetXPathZeroBased(entry.GetBool());
				}
			}
		    else if(entry.KeyEquals("TrackNameStackIndexes")) {
			    if(entry.IsFlag()) {
				    return _json.GetTrackNameStackIndexes().ToString();
			    } else {
				    _json.SetTrackNameStackIndexes(entry.GetBool());
			    }
		    }
		    else if(entry.KeyEquals("FireEndElementBeforeStackUpdate")) {
			    if(entry.IsFlag()) {
				    return _json.GetFireEndElementBeforeStackUpdate().ToString();
			    } else {
				    _json.SetFireEndElementBeforeStackUpdate(entry.GetBool());
			    }
		    }
		    else if(entry.KeyEquals("StringProcessingOptions")) {
			    if(entry.IsFlag()) {
				    return GetStringProcessingOptions().ToString();
			    } else {
				    SetStringProcessingOptions(entry.GetInt());
			    }
		    }
		    else if(entry.KeyEquals("XpathNotation")) {
			    if(entry.IsFlag()) {
				    return _json.GetXPathNotation().ToString();
			    } else {
				    _json.SetXPathNotation(entry.GetInt());
			    }
		    }
		    else if(entry.KeyEquals("CloseInputStreamAfterProcess")) {
			    // Only kept in this class and applied by Parse when a caller's stream is used.
			    if(entry.IsFlag()) {
				    return _closeInputStreamAfterProcess == false ? Boolean.FalseString : Boolean.TrueString;   
			    } else {
				    SetCloseInputStreamAfterProcess(entry.GetBool());
			    }
		    }
		    else if(entry.KeyEquals("CloseOutputStreamAfterProcess")) {
			    if(entry.IsFlag()) {
				    return _closeOutputStreamAfterProcess == false ? Boolean.FalseString : Boolean.TrueString;  
			    } else {
				    _closeOutputStreamAfterProcess = entry.GetBool();
			    }
		    }
		    else if(entry.KeyEquals("Escape8BitASCII")) {
			    if(entry.IsFlag()) {
				    return _escape8BitAscii == false ? Boolean.FalseString : Boolean.TrueString; 
			    } else {
				    _escape8BitAscii = entry.GetBool();
			    }
		    }
		    else if(entry.KeyEquals("ShowXTextForComplexElement")) {
			if(entry.IsFlag()) {
				return GetShowXTextForComplexElement() == false ? Boolean.FalseString : Boolean.TrueString;
			} else {
				SetShowXTextForComplexElement(entry.GetBool());
			}
		    }
		    else if(entry.KeyEquals("RecordStartDelimiter")) {
			if(entry.IsFlag()) {
				return _json.GetRecordStartDelimiter();
			} else {
				_json.SetRecordStartDelimiter(entry.GetRawValue());
			}
		    }
		    else if(entry.KeyEquals("RecordEndDelimiter")) {
			if(entry.IsFlag()) {
				return _json.GetRecordEndDelimiter();
			} else {
				_json.SetRecordEndDelimiter(entry.GetRawValue());
			}
		    }
		    else if(entry.KeyEquals("InputFormat")) {
			    if(entry.IsFlag()) {
				    return _json.GetInputFormat().ToString();
			    } else {
				    _json.SetInputFormat(entry.GetInt());
			    }
		    }
		    else if(entry.KeyEquals("PrettyPrint")) {
			if(entry.IsFlag()) {
				return _prettyPrint == false ? Boolean.FalseString : Boolean.TrueString; 
			} else {
				_prettyPrint = entry.GetBool();
			}
		    }
		    else if(entry.KeyEquals("EscapeForwardSlashes")) {
			if(entry.IsFlag()) {
				return _escapeForwardSlashes == false ? Boolean.FalseString : Boolean.TrueString; 
			} else {
				SetEscapeForwardSlashes(entry.GetBool());
			}
		    }
		    else if(entry.KeyEquals("ElementXPath") && entry.IsFlag()) {
                return _json.GetElementXPath();
            }
		    else if(entry.KeyEquals("FireEventsForXML")) {
			if(entry.IsFlag()) {
				return _json.GetFireEventsForXml() == false ? Boolean.FalseString : Boolean.TrueString;
			} else {
				// Setting this option changes two reader flags together, while a query reports
				// only the second.
				SetFireEventsOnBrackets(entry.GetBool()); // FireEventsOnBrackets
				_json.SetFireEventsForXml(entry.GetBool()); // FireEventsForOutsideData
			}
		    }
		    else {
			    // Unknown keys, and a set of ElementXPath, are handled by the base class.
			    return await ProcessBaseOptionAsync(entry).ConfigureAwait(false);
		    }
		    return "";
	    }

	    /// <summary>
	    /// Releases the reader before the base class handles the notification.
	    /// </summary>
	    public override void OnGuiAvailable(bool disposing) {
		    if(_json != null) {
			    _json.Dispose();
		    }
		    base.OnGuiAvailable(disposing);
	    }
	    #endregion

	    #region "Event implementations"

	    /// <summary>
	    /// Both the override and the explicit IAsyncStringOps implementation end up here, so errors
	    /// raised by the reader reach the sink by either route.
	    /// </summary>
	    public override async Task OnErrorAsync(int code, string message, CancellationToken token) {
		    if(_events != null) {
			    await _events.FireError(code, message, token).ConfigureAwait(false);
		    }
	    }
	    Task IAsyncStringOps.ReportErrorAsync(int code, string message, CancellationToken token) {
		    return OnErrorAsync(code, message, token);
	    }

	    /// <summary>
	    /// The synchronous event forwarders block on the sink's task and pass the default
	    /// cancellation token.
	    /// </summary>
	    public override void OnError(int code, string message) {
		    if(_events != null) {
			    SyncExtensions.WaitSync(_events.FireError(code, message, DefaultToken()));
		    }
	    }

	    /// <summary>
	    /// Forwards character data to FireCharacters; despite the method's name, no file is
	    /// involved.
	    /// </summary>
	    public virtual async Task DeleteFile(string text, CancellationToken token) {
		    if(_events != null) {
			    await _events.FireCharacters(text, token).ConfigureAwait(false);
		    }
	    }

	    public virtual void OnCharacters(string text) {
		    if(_events != null) {
			    SyncExtensions.WaitSync(_events.FireCharacters(text, DefaultToken()));
		    }
	    }

	    /// <summary>
	    /// Forwards to FireEndElement.
	    /// </summary>
	    public virtual async Task CopyFile(string name, CancellationToken token) {
		    if(_events != null) {
			    await _events.FireEndElement(name, token).ConfigureAwait(false);
		    }
	    }

	    public virtual void OnEndElement(string name) {
		    if(_events != null) {
			    SyncExtensions.WaitSync(_events.FireEndElement(name, DefaultToken()));
		    }
	    }

	    /// <summary>
	    /// Forwards to FireIgnorableWhitespace.
	    /// </summary>
	    public virtual async Task MoveFile(string text, CancellationToken token) {
		    if(_events != null) {
			    await _events.FireIgnorableWhitespace(text, token).ConfigureAwait(false);
		    }
	    }

	    public virtual void OnIgnorableWhitespace(string text) {
		    if(_events != null) {
			    SyncExtensions.WaitSync(_events.FireIgnorableWhitespace(text, DefaultToken()));
		    }
	    }


	    /// <summary>
	    /// Forwards to FireStartElement.
	    /// </summary>
	    public virtual async Task RenameFile(string name, CancellationToken token) {
		    if(_events != null) {
			    await _events.FireStartElement(name, token).ConfigureAwait(false);
		    }
	    }

	    public virtual void OnStartElement(string name) {
		    if(_events != null) {
			    SyncExtensions.WaitSync(_events.FireStartElement(name, DefaultToken()));
		    }
	    }
        /// <summary>
        /// Called by WriteOutputAsync for every fragment written, including commas and indentation,
        /// so the sink sees the output exactly as it is produced.
        /// </summary>
        public virtual async Task OnJsonAsync(string text) { 
            if(_events != null) {
                await _events.FireJSON(text, DefaultToken()).ConfigureAwait(false);
            }
        }

        public virtual void OnJson(string text) { 
            if(_events != null) {
                SyncExtensions.WaitSync(_events.FireJSON(text, DefaultToken()));
		    }
	    }

	    /// <summary>
	    /// Forwards to FireStartDocument.
	    /// </summary>
	    public virtual async Task ConnectSession(CancellationToken token) {
		    if(_events != null) {
			    await _events.FireStartDocument(token).ConfigureAwait(false);
		    }
	    }

	    public virtual void OnStartDocument() {
		    if(_events != null) {
			    SyncExtensions.WaitSync(_events.FireStartDocument(DefaultToken()));
		    }
	    }
        
	    /// <summary>
	    /// Forwards to FireEndDocument.
	    /// </summary>
	    public virtual async Task DisconnectSession(CancellationToken token) {
		    if(_events != null) {
			    await _events.FireEndDocument(token).ConfigureAwait(false);
		    }
	    }

	    public virtual void OnEndDocument() {
		    if(_events != null) {
			    SyncExtensions.WaitSync(_events.FireEndDocument(DefaultToken()));
		    }
	    }
        #endregion

        /// <summary>
        /// Writes one token: p1 is the token text and p2 is its token code. The steps are fixed:
        /// validate against the current state, add a separator, update the scope stack, format,
        /// indent, write, and then update the state. For example, the calls StartObject,
        /// PutProperty("a"), PutValue("1", TypeNumber), PutProperty("b"), StartArray,
        /// PutValue("true", TypeBool), EndArray, EndObject produce {"a":1,"b":[true]} and end in
        /// the done state.
        /// </summary>
        private void WriteToken(string p1, int p2) {
	        // True for the value tokens String through Raw, the only tokens that count as a
	        // finished entry in their own right.
	        bool where = p2 >= TokenString && p2 <= TokenRaw;
	        // The state is read before anything is pushed or popped, so later checks that use
	        // level refer to the scope the token is written into.
	        int level = _scopes.GetState();
	        CheckState(level, p2);
	        if (p2 == TokenBool && !p1.Equals("true") && !p1.Equals("false")) throw new MailException(10232, "Bool values must be either 'true' or 'false'.");

	        // The first token of a document opens the output target, which also empties
	        // _outputData when no stream or file is used.
	        if (level == StateStart) this.PrepareOutput();
	        // A comma is needed only when the current scope already holds entries: before a
	        // property in an object, or before a value or nested container in an array; values
	        // after a property name never get one.
	        if ((level == StateObject && p2 == TokenProperty && _scopes.GetCounter()>0) || (level == StateArray && (where || p2 == TokenStartObject || p2 == TokenStartArray) && _scopes.GetCounter() > 0)) SyncExtensions.WaitSync(WriteOutputAsync(","));

			// Containers change the stack, while names and values only change their text.
			switch (p2) {
	        // A nested container counts as one entry of its parent, so the parent's counter is
	        // raised before the push; the matching end token then pops without counting again.
	        case TokenStartObject: if (_scopes.HasCurrent()) _scopes.Increment();
	            _scopes.Push(ScopeObject);
	            _scopes.SetState(StateObject);
	            break;
	        // Popping returns to the parent, whose state may still be the state after a property
	        // name; the block after the write resets it.
	        case TokenEndObject:
	            _scopes.Pop();
	            break;
	        case TokenStartArray: if (_scopes.HasCurrent()) _scopes.Increment();
	            _scopes.Push(ScopeArray);
	            break;
	        case TokenEndArray:
	            _scopes.Pop();
	            break;
	        // A name is escaped with the current 8-bit and slash settings, quoted, and followed by
	        // a colon.
	        case TokenProperty: p1 = "\"" + JsonPathReader.Escape(p1, _escape8BitAscii, _escapeForwardSlashes) + "\":";
	            break;
	        // A null string is written as the empty string "".
	        case TokenString:
              p1 = (p1 == null) ? "" : p1;
				p1 = "\"" + JsonPathReader.Escape(p1,_escape8BitAscii, _escapeForwardSlashes) + "\"";
	            break;
	        // Number formatting is left to the reader, and the result is written without quotes.
	        case TokenNumber:
				p1 = JsonPathReader.FormatNumber(p1);
	            break;
	        case TokenBool:
				if(!p1.Equals("true") && !p1.Equals("false")) throw new MailException(10232, "Bool values must be either 'true' or 'false'."); 
				break;
			case TokenNull:
				p1 = "null";
				break;
			case TokenRaw:
				break;
	        }

	        // Indentation is two spaces per level; a value that follows a name stays on that line
	        // after one space.
	        if (_prettyPrint) {
		        if (level != StateAfterName) {
			        string spc = "";
			        // if the name is getting added add the closing bracket spaces also
                    int v = _scopes.GetDepth();
                    if (p2 == TokenStartObject || p2 == TokenStartArray) v--;
                    for (int x = 0; x < v; x++) {
                        spc = spc + "  ";
                    }
                    p1 = spc + p1;
		        }
		        else {
			        p1 = " " + p1;
		        }
		        // Every token except the first of a document and the value after a name begins on
		        // a new line.
		        if (level != StateStart && level != StateAfterName) p1 = LineBreak + p1;
	        }
			SyncExtensions.WaitSync(WriteOutputAsync(p1));
			// After a value or a closing bracket, an empty stack means the top-level item is
			// complete; otherwise a pending name has now received its value and the object goes
			// back to expecting properties.
			if (where || p2 == TokenEndObject || p2 == TokenEndArray) {
		        if (!_scopes.HasCurrent()) {
			        _scopes.SetState(StateDone);
                }
		        else if (_scopes.GetState() == StateAfterName) {
			        _scopes.SetState(StateObject);
                }
            }
	            
	        // The next token must be a value or a container for this name.
	        if (p2 == TokenProperty) _scopes.SetState(StateAfterName);
	        // A plain value adds one to its scope's counter so the next entry is preceded by a
	        // comma; a top-level value has no scope and is not counted.
	        if (_scopes.HasCurrent() && where) _scopes.Increment();

	        // Closing the outermost item, or writing a bare top-level value such as PutValue("5",
	        // TypeNumber), flushes and, where this class opened the target, closes the output
	        // right away.
	        if (_scopes.GetState() == StateDone) FinishOutput();
        }

	    /// <summary>
	    /// Asynchronous twin of WriteToken with the same steps and state rules, awaiting writes
	    /// instead of blocking.
	    /// </summary>
	    private async Task WriteTokenAsync(string p1, int p2) {
			bool where = p2 >= TokenString && p2 <= TokenRaw;

			int level = _scopes.GetState();

	        CheckState(level, p2); // checks
	        if (p2 == TokenBool && !p1.Equals("true") && !p1.Equals("false")) throw new MailException(10232, "Bool values must be either 'true' or 'false'.");
	        if(level == StateStart) this.PrepareOutput();
	        // Same comma rule as in WriteToken: only a scope that already holds entries gets a
	        // separator.
	        if ((level == StateObject && p2 == TokenProperty && _scopes.GetCounter()>0) || (level == StateArray && (where || p2 == TokenStartObject || p2 == TokenStartArray) && _scopes.GetCounter() > 0)) await WriteOutputAsync(",").ConfigureAwait(false);

		    switch (p2) {
	        case TokenStartObject: if (_scopes.HasCurrent()) _scopes.Increment();
	            _scopes.Push(ScopeObject);
	            _scopes.SetState(StateObject);
	            break;
	        case TokenEndObject:
	            _scopes.Pop();
	            break;
	        case TokenStartArray: if (_scopes.HasCurrent()) _scopes.Increment();
	            _scopes.Push(ScopeArray);
	            break;
	        case TokenEndArray:
	            _scopes.Pop();
	            break;
	        case TokenProperty: p1 = "\"" + JsonPathReader.Escape(p1, _escape8BitAscii, _escapeForwardSlashes) + "\":";
	            break;
	        case TokenString:
				p1 = (p1 == null) ? "" : p1;
				p1 = "\"" + JsonPathReader.Escape(p1,_escape8BitAscii, _escapeForwardSlashes) + "\"";
	            break;
	        case TokenNumber:
				p1 = JsonPathReader.FormatNumber(p1);
	            break;
	        case TokenBool:
				if(!p1.Equals("true") && !p1.Equals("false")) throw new MailException(10232, "Bool values must be either 'true' or 'false'."); 
				break;
			case TokenNull:
				p1 = "null";
				break;
			case TokenRaw:
	            break;
	        }

	        if (_prettyPrint) {
		        if (level != StateAfterName) {
			        string spc = "";
			        // if the name is getting added add the closing bracket spaces also
			        int v = _scopes.GetDepth();
			        if (p2 == TokenStartObject || p2 == TokenStartArray) v--;
			        for (int x = 0; x < v; x++) {
				        spc = spc + "  ";
			        }
			        p1 = spc+p1;
		        }
		        else {
			        p1 = " " + p1;
		        }
		        // The asynchronous path writes a literal CRLF here, where the synchronous one uses
		        // LineBreak.
		        if (level != StateStart && level != StateAfterName) p1 = "\r\n" + p1;
	        }
			await WriteOutputAsync(p1).ConfigureAwait(false);    
			if (where || p2 == TokenEndObject || p2 == TokenEndArray) {
		        if (!_scopes.HasCurrent())
			        _scopes.SetState(StateDone);
		        else if (_scopes.GetState() == StateAfterName)
			        _scopes.SetState(StateObject);
	        }
	        if (p2 == TokenProperty) _scopes.SetState(StateAfterName);
	        if (_scopes.HasCurrent() && where) _scopes.Increment();

	        if (_scopes.GetState() == StateDone) await FinishOutputAsync().ConfigureAwait(false);
	    }

	    /// <summary>
	    /// Rejects tokens that would produce invalid JSON for the given state, always with error
	    /// 10232 and before anything is written.
	    /// </summary>
	    private void CheckState(int state, int token) {
		    switch (state) {
		        // At the start only a value or an opening bracket may come, so the document root
		        // may be a bare value.
		        case StateStart:
		            if (token == TokenEndObject || token == TokenEndArray || token == TokenProperty) {
		                throw new MailException(10232, "Invalid Action: EndObject, EndArray and Property operations are not permitted in the current state.");
		            }
		            break;
		        // Inside an object outside a property, only another name or the closing brace is
		        // legal.
		        case StateObject:
		            if ((token != TokenProperty) && (token != TokenEndObject)) {
		                throw new MailException(10232, "Invalid Action: Only properties may be written in the current state.");
		            }
		            break;
		        // After a name, any value or an opening bracket is accepted, while a closing
		        // bracket or a second name is refused.
		        case StateAfterName:
		            if (token == TokenEndObject || token == TokenEndArray || token == TokenProperty) {
		                throw new MailException(10232, "Invalid Action: EndObject, EndArray and Property operations are not allowed in the current state.");
		            }
		            break;
		        // Arrays accept values, nested containers and EndArray.
		        case StateArray:
		            if (token == TokenEndObject || token == TokenProperty) {
		                throw new MailException(10232, "Invalid Action: EndObject and Property operations are not allowed in the current state.");
		            }
		            break;
		        // Once the top-level item is finished nothing more may be written until a reset
		        // clears the scopes.
		        case StateDone:
		            throw new MailException(10232, "Invalid Action: Data cannot be written in the current state.");
	        }
	    }

	    /// <summary>
	    /// Chooses the target for a new document: an output file opened here, a caller's stream, or
	    /// the in-memory buffer.
	    /// </summary>
	    private void PrepareOutput() {
		    if (_outputStream != null || SafeLength(_outputFile) > 0) {
		        try {
			        // A file name overrides any stream already set and the new file is always
			        // closed afterwards; a caller's stream is closed only if
			        // CloseOutputStreamAfterProcess is true (the default).
			        if (SafeLength(_outputFile) > 0) {
				        // not to a stream
				        _outputStream = new FileWriteAdapter(_outputFile);
				        _closeOutput = true;
			        }
			        else {
				        _closeOutput = _closeOutputStreamAfterProcess;
			        }
		        }
		        catch (System.IO.IOException e) {
			        throw new MailException(ErrorFileAccess, "Cannot write file \"" + _outputFile + "\": " + MailException.GetMessage(e));
		        }
		    }
		    else { // clear output
		        // Text from an earlier document is dropped so OutputData holds only the one being
		        // written.
		        _outputData.Length = 0;
		    }
        }

        /// <summary>
        /// Each fragment is first reported through the JSON event and only then written, so a sink
        /// sees text even if the stream write fails.
        /// </summary>
        private async Task WriteOutputAsync(string p) {
            await OnJsonAsync(p).ConfigureAwait(false);
	        if (_outputStream != null) {
				try {
                    // Bytes are encoded with the current text encoding, UTF-8 by default.
                    byte[] bytes = StringUtil.GetBytes(p, TextEncoding.GetEncoding());
					await _outputStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
		        }
		        catch (System.IO.IOException e) {
			        // Write failures are reported as file access errors quoting _outputFile, which
			        // is empty when writing to a stream.
			        throw new MailException(ErrorFileAccess, "Cannot write file \"" + _outputFile + "\": " + MailException.GetMessage(e));
		        }
		    }
		    else {
		        _outputData.Append(p);
		    }
        }

        /// <summary>
        /// Called at the end of each document; flush errors are swallowed here, unlike in Flush.
        /// </summary>
        private void FinishOutput() {
	        if (_outputStream != null) {
		        try {
			        _outputStream.Flush();
		        }
		        catch (System.IO.IOException) {}
	        }
	        // Only targets marked for closing are closed, and the field is cleared so the next
	        // document needs a new stream or file.
	        if (_closeOutput) {
		        if (_outputStream != null) {
                    try {
                        _outputStream.Close();
                    }
                    catch (System.IO.IOException) {}
                    _outputStream = null;
		        }
	        }
        }

        /// <summary>
        /// Asynchronous twin of FinishOutput: it flushes with an await but closes synchronously.
        /// </summary>
        private async Task FinishOutputAsync() {
	        if (_outputStream != null) {
		        try {
			        await _outputStream.FlushAsync().ConfigureAwait(false);
		        }
		        catch (System.IO.IOException) {}
	        }
	        if (_closeOutput) {
		        if (_outputStream != null) {
                    try {
                        _outputStream.Close();
                    }
                    catch (System.IO.IOException) {}
                    _outputStream = null;
		        }
	        }
        }

			
		#region Support

		/// <summary>
		/// Lets the overridden option handler pass unrecognised keys on to the base class
		/// implementation.
		/// </summary>
		private Task<String> ProcessBaseOptionAsync(ConfigEntry entry) {
			return base.ProcessOptionAsync(entry);
	    }

	    #endregion
	}
	#pragma warning restore 1591
}

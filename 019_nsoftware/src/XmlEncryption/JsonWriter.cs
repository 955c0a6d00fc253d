/*
 * Writes JSON token by token and also feeds JSON text into JsonCoreWriter for parsing. Each Write
 * call goes through WriteTokenCore or its async twin. That method checks the move against the
 * state machine kept in WriterState, adds commas and optional indentation, and sends the text
 * through WriteOutput. WriteOutput writes to a caller-supplied IOutputTarget, a file target, or an
 * in-memory StringBuilder that GetOutput reads back. Output is opened on the first token and
 * flushed, and possibly closed, once the top-level value is complete; ProcessInput parses a file,
 * a stream or SetInputText text, and GetOptionAsync maps named settings onto the core or local
 * flags.
 */
namespace XmlEncryption {
    using System;

    /// <summary>
    /// The sync and async members are copies of each other, step for step: WriteTokenCore,
    /// ProcessInput, WriteOutput, FinishOutput and Reset each have an async twin, so a change to
    /// one must be made to its twin too.
    /// </summary>
    internal sealed class JsonWriter : WriterBase, IJsonWriter {
        /// <summary>
        /// Receives this writer when it is built; parsing, path queries, parsed values and most
        /// options are delegated to it.
        /// </summary>
        private JsonCoreWriter core;
        private bool busy;
        /// <summary>
        /// Null unless the constructor's owner implements IWriterListener; every Notify method and
        /// FireError checks it and does nothing when it is null.
        /// </summary>
        private IWriterListener listener;
        private String inputText = "";
        /// <summary>
        /// Holds the document when neither an output stream nor an output file is set;
        /// PrepareOutput empties it at the start of each document and Reset replaces it.
        /// </summary>
        private System.Text.StringBuilder outputData = new System.Text.StringBuilder();
        /// <summary>
        /// A non-empty name takes precedence over inputStream in ProcessInput.
        /// </summary>
        private String inputFile = "";
        /// <summary>
        /// A non-empty name takes precedence over outputStream in PrepareOutput.
        /// </summary>
        private String outputFile = "";
        /// <summary>
        /// Decided on each run: true when the writer opened the file itself, otherwise copied from
        /// closeInputAfterProcess.
        /// </summary>
        private bool closeInput = false;
        /// <summary>
        /// Decided in PrepareOutput in the same way as closeInput, using closeOutputAfterProcess
        /// for caller streams.
        /// </summary>
        private bool closeOutput = false;
        /// <summary>
        /// Set by SetInputStreamAsync and set back to null once ProcessInput closes it; Reset does
        /// not clear it.
        /// </summary>
        private IOutputTarget inputStream = null;
        private IOutputTarget outputStream = null;
        /// <summary>
        /// Both default to true, so a caller-supplied stream is closed when processing ends or when
        /// the written document is complete, unless the option is turned off through
        /// GetOptionAsync.
        /// </summary>
        private bool closeInputAfterProcess = true;
        private bool closeOutputAfterProcess = true;
        /// <summary>
        /// When true, tokens get CRLF line breaks and two spaces of indent per nesting level; the
        /// flag is read for each token as it is written.
        /// </summary>
        private bool prettyPrint = false;
        private String validationPath = "";
        private bool atStart = true;
        /// <summary>
        /// Passed to JsonCoreWriter.Escape for every property name and string value; Reset does not
        /// restore them.
        /// </summary>
        private bool escape8Bit = true;
        private bool escapeSlashes = true;
        /// <summary>
        /// Holds the writer state code (0 to 4), the stack of open containers, their depth and item
        /// counts; WriteTokenCore and CheckAction read and change it.
        /// </summary>
        private WriterState state = new WriterState();

        /// <summary>
        /// If the owner is not a listener, events are dropped. The exception from Reset is
        /// swallowed so that construction still succeeds.
        /// </summary>
        public JsonWriter(Object owner, Object context) : base(context) {
            if (owner is IWriterListener) {
                this.listener = (IWriterListener) owner;
            }

            // The core must exist before Reset runs, because Reset calls core.Reset().
            core = new JsonCoreWriter(this, RuntimeContext);
            EncodingSettings.SetEncoding("UTF-8");
            try {
                Reset();
            }
            catch (JsonWriterException) {
            }
        }

        public bool IsBuildDom() {
            return core.GetBuildDom();
        }

        public void SetBuildDom(bool value) {
            core.SetBuildDom(value);
        }

        public void SetInputText(String text) {
            inputText = text;
        }

        public String GetOutput() {
            return outputData.ToString();
        }

        public String GetCurrentText() {
            return core.GetCurrentText();
        }

        public int GetDepth() {
            return core.GetDepth();
        }

        public String GetPath() {
            return core.GetPath();
        }

        public void SetPath(String path) {
            core.SetPath(path);
        }

        public String GetRecordEnd() {
            return core.GetRecordEnd();
        }

        public int GetMaxDepth() {
            // Returns the core's string processing options; GetOptionAsync reports this value for
            // StringProcessingOptions.
            return core.GetStringProcessing();
        }

        public void SetStringProcessing(int options) {
            core.SetStringProcessing(options);
        }

        public void SetShowXText(bool value) {
            core.SetShowXText(value);
        }

        /// <summary>
        /// Same steps as Reset; it contains no await, so it completes synchronously.
        /// </summary>
        public async System.Threading.Tasks.Task ResetAsync() {
            validationPath = "";
            inputText = "";
            outputData = new System.Text.StringBuilder();
            inputFile = "";
            outputFile = "";
            busy = false;
            atStart = true;
            closeInput = false;
            closeOutput = false;
            core.Reset();
            state.Reset();
        }

        /// <summary>
        /// Clears per-document data, the core and the writer state so a new document can be written
        /// or parsed. Options, the listener and any stream set through SetInputStreamAsync or
        /// SetOutputStreamAsync are kept.
        /// </summary>
        public void Reset() {
            validationPath = "";
            inputText = "";
            outputData = new System.Text.StringBuilder();
            inputFile = "";
            outputFile = "";
            busy = false;
            atStart = true;
            closeInput = false;
            closeOutput = false;
            core.Reset();
            state.Reset();
        }

        public async System.Threading.Tasks.Task ProcessInputAsync() {
            // A non-SINGLE input format cannot be combined with BuildDom, so this combination
            // fails before any input is touched.
            if (core.GetInputFormat() != 0 && IsBuildDom()) throw new JsonWriterException(202, "When InputFormat is not SINGLE(0), BuildDOM should be set to false.");
            // Stream or file input wins; inputText is parsed only when neither is set.
            if (inputStream != null || SafeLength(inputFile) > 0) {
                try {
                    {
                        // Only this path resets the core first; the text path below parses into
                        // whatever state the core already holds.
                        core.Reset();
                        // A file name replaces any stream set earlier, and the file is always
                        // closed afterwards.
                        if (SafeLength(inputFile) > 0) {
                            inputStream = new FileTextSource(inputFile);
                            closeInput = true;
                        }
                        else {
                            closeInput = closeInputAfterProcess;
                        }

                        System.IO.TextReader reader = TextReaders.Create(inputStream, EncodingSettings.GetInputEncoding());
                        // Reads up to 131072 chars per pass. A 300000-char input takes three
                        // passes of 131072, 131072 and 37856 chars, then ReadAsync returns 0 and
                        // the loop ends.
                        char[] buffer = new char[131072];
                        int read = 0;
                        while ((read = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                            await core.ParseCharsAsync(buffer, 0, read);
                        }
                    }
                }
                catch (System.IO.IOException ex) {
                    // The message names inputFile, which is empty when the data came from a caller
                    // stream.
                    throw new JsonWriterException(305, "Can't read file \"" + inputFile + "\": " + JsonWriterException.GetMessage(ex));
                }
                finally {
                    // A failure while closing is swallowed so it cannot hide the read error. The
                    // field is cleared so the closed stream is not read again on the next call.
                    if (closeInput && inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (System.IO.IOException) {
                        }
                        inputStream = null;
                    }
                }
            }
            else {
                await core.ParseTextAsync(inputText);
            }

            // An empty validationPath, as left by Reset, skips this step. A match is reported by
            // throwing with code 0 and GetRecordEnd() as the message, after the core's path has
            // been moved to the matched path.
            if (validationPath.Length > 0) {
                if (core.TryMatch(validationPath)) {
                    core.SetPath(validationPath);
                    throw new JsonWriterException(0, core.GetRecordEnd());
                }
            }
        }

        public void ProcessInput() {
            if (core.GetInputFormat() != 0 && IsBuildDom()) throw new JsonWriterException(202, "When InputFormat is not SINGLE(0), BuildDOM should be set to false.");
            if (inputStream != null || SafeLength(inputFile) > 0) {
                try {
                    // Same flow as ProcessInputAsync, with blocking reads and parse calls.
                    core.Reset();
                    if (SafeLength(inputFile) > 0) {
                        inputStream = new FileTextSource(inputFile);
                        closeInput = true;
                    }
                    else {
                        closeInput = closeInputAfterProcess;
                    }

                    System.IO.TextReader reader = TextReaders.Create(inputStream, EncodingSettings.GetInputEncoding());
                    // Same 131072-char chunking as the async version.
                    char[] buffer = new char[131072];
                    int read = 0;
                    while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
                        core.ParseChars(buffer, 0, read);
                    }
                }
                catch (System.IO.IOException ex) {
                    throw new JsonWriterException(305, "Can't read file \"" + inputFile + "\": " + JsonWriterException.GetMessage(ex));
                }
                finally {
                    // A failure while closing is swallowed, and the field is cleared so a closed
                    // stream is never reused.
                    if (closeInput && inputStream != null) {
                        try {
                            inputStream.Close();
                        }
                        catch (System.IO.IOException) {
                        }
                        inputStream = null;
                    }
                }
            }
            else {
                // Text input is parsed in one call, without resetting the core first.
                core.ParseText(inputText);
            }

            // A non-empty validationPath that the core matches ends the call with a code-0
            // exception carrying the record end.
            if (validationPath.Length > 0) {
                if (core.TryMatch(validationPath)) {
                    core.SetPath(validationPath);
                    throw new JsonWriterException(0, core.GetRecordEnd());
                }
            }
        }

        public async System.Threading.Tasks.Task FlushAsync() {
            // The core's check runs first. The writer then allows a flush only when
            // state.IsEmpty() or when a full top-level value has been written (state 4).
            core.ValidateState();
            if (!state.IsEmpty() && !(state.GetState() == 4)) throw new JsonWriterException(10232, "Invalid Action: Flush operation is not permitted in the current state.");
            // With no output stream, the text is already in outputData and nothing needs flushing.
            if (outputStream != null) {
                try {
                    await outputStream.FlushAsync();
                }
                catch (System.IO.IOException ex) {
                    throw new JsonWriterException(304, JsonWriterException.GetMessage(ex));
                }
            }
        }

        public async System.Threading.Tasks.Task WriteCharsAsync(char[] buffer, int offset, int count) {
            await core.ParseCharsAsync(buffer, offset, count);
        }

        /// <summary>
        /// Opens output, writes the core's pretty or compact header depending on PrettyPrint, then
        /// flushes at once. With CloseOutputStreamAfterProcess on, a caller stream is closed right
        /// after the header.
        /// </summary>
        public async System.Threading.Tasks.Task StartOutputAsync() {
            PrepareOutput();
            await WriteOutputAsync(prettyPrint ? core.GetPrettyHeader() : core.GetHeader());
            await FinishOutputAsync();
        }

        public async System.Threading.Tasks.Task WriteStartObjectAsync() {
            await WriteTokenCoreAsync("{", 0);
        }

        public void WriteStartObject() {
            WriteTokenCore("{", 0);
        }

        public async System.Threading.Tasks.Task WriteEndObjectAsync() {
            await WriteTokenCoreAsync("}", 1);
        }

        public void WriteEndObject() {
            WriteTokenCore("}", 1);
        }

        public async System.Threading.Tasks.Task WriteStartArrayAsync() {
            await WriteTokenCoreAsync("[", 2);
        }

        public void WriteStartArray() {
            WriteTokenCore("[", 2);
        }

        public async System.Threading.Tasks.Task WriteEndArrayAsync() {
            await WriteTokenCoreAsync("]", 3);
        }

        public void WriteEndArray() {
            WriteTokenCore("]", 3);
        }

        public async System.Threading.Tasks.Task WritePropertyNameAsync(String name) {
            await WriteTokenCoreAsync(name, 4);
        }

        public void WritePropertyName(String name) {
            WriteTokenCore(name, 4);
        }

        /// <summary>
        /// Maps the public value type to an internal kind: 2 gives a quoted string, 3 a formatted
        /// number, 4 a bool, 5 null. Types 0, 1 and any unknown value are written as they stand,
        /// with no quoting or checks.
        /// </summary>
        public async System.Threading.Tasks.Task WriteTokenAsync(String value, int valueType) {
            int kind = 9;
            switch (valueType) {
                case 0:
                    kind = 9;
                    break;
                case 1:
                    kind = 9;
                    break;
                case 2:
                    kind = 5;
                    break;
                case 3:
                    kind = 6;
                    break;
                case 4:
                    kind = 7;
                    // Bool text is normalised before the strict check in WriteTokenCore, so " TRUE
                    // " becomes "true" and passes, while "yes" still fails.
                    value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
                    break;
                case 5:
                    kind = 8;
                    break;
                default:
                    kind = 9;
                    break;
            }
            await WriteTokenCoreAsync(value, kind);
        }

        /// <summary>
        /// Same mapping as WriteTokenAsync, including the bool normalisation.
        /// </summary>
        public void WriteToken(String value, int valueType) {
            int kind = 9;
            switch (valueType) {
                case 0:
                    kind = 9;
                    break;
                case 1:
                    kind = 9;
                    break;
                case 2:
                    kind = 5;
                    break;
                case 3:
                    kind = 6;
                    break;
                case 4:
                    kind = 7;
                    value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
                    break;
                case 5:
                    kind = 8;
                    break;
                default:
                    kind = 9;
                    break;
            }
            WriteTokenCore(value, kind);
        }

        /// <summary>
        /// The two calls are not tied together. If the value call throws, the property name is
        /// already written and the state stays at 2, waiting for a value.
        /// </summary>
        public async System.Threading.Tasks.Task WritePropertyAndTokenAsync(String name, String value, int valueType) {
            await WritePropertyNameAsync(name);
            await WriteTokenAsync(value, valueType);
        }

        public void WritePropertyAndToken(String name, String value, int valueType) {
            WritePropertyName(name);
            WriteToken(value, valueType);
        }

        public async System.Threading.Tasks.Task WriteStringValueAsync(String value) {
            // Type 2 maps to the string kind, so the value is quoted and escaped.
            await WriteTokenAsync(value, 2);
        }

        /// <summary>
        /// This and the delegating methods below contain no await. They run synchronously, and any
        /// exception from the core is carried on the returned task.
        /// </summary>
        public async System.Threading.Tasks.Task FinishAsync() {
            core.Finish();
        }

        public async System.Threading.Tasks.Task WriteTextAsync(String text) {
            core.WriteText(text);
        }

        public async System.Threading.Tasks.Task WriteRawAsync(String text, int mode) {
            core.WriteRaw(text, mode);
        }

        public async System.Threading.Tasks.Task WriteCharRangeAsync(String text, int start, int length) {
            core.WriteCharRange(text, start, length);
        }

        public async System.Threading.Tasks.Task WriteElementAsync(String name, String value, int valueType, int flags) {
            core.WriteElement(name, value, valueType, flags);
        }

        /// <summary>
        /// Only stores the stream; ProcessInput reads it and decides whether to close it.
        /// </summary>
        public async System.Threading.Tasks.Task SetInputStreamAsync(IOutputTarget stream) {
            inputStream = stream;
        }

        /// <summary>
        /// Only stores the target; PrepareOutput uses it on the next document's first token unless
        /// an output file name is set.
        /// </summary>
        public async System.Threading.Tasks.Task SetOutputStreamAsync(IOutputTarget stream) {
            outputStream = stream;
        }

        public async System.Threading.Tasks.Task<bool> TryMatchAsync(String path) {
            return core.TryMatch(path);
        }

        public async System.Threading.Tasks.Task<bool> IsValidTokenAsync(String token) {
            return core.IsValidToken(token);
        }

        public bool IsValidToken(String token) {
            return core.IsValidToken(token);
        }

        /// <summary>
        /// The index is passed through unchecked to core.GetValues(), which handles its range.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ReadIntAsync(int index) {
            return core.GetValues().GetInt(index);
        }

        public async System.Threading.Tasks.Task<String> ReadStringAsync(int index) {
            return core.GetValues().GetString(index);
        }

        public async System.Threading.Tasks.Task<int> ReadCountAsync() {
            return core.GetValues().GetCount();
        }

        public async System.Threading.Tasks.Task<int> ReadDepthAsync() {
            return core.GetReadDepth();
        }

        /// <summary>
        /// Each named option is a get-or-set pair. A get returns the current value as text, with
        /// bools as "True" or "False"; a set applies the request's value and returns an empty
        /// string. Names not matched here go to the base class.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<String> GetOptionAsync(JsonOptionRequest request) {
            String result;
            if (request.Is("CacheContent")) {
                if (request.IsGet()) {
                    result = core.GetCacheContent().ToString() ?? "";
                    return result;
                }
                core.SetCacheContent(request.GetBool());
                return "";
            }

            // Stored as the inverse of the core's decode flag, so setting ReturnRawString to true
            // turns string decoding off.
            if (request.Is("ReturnRawString")) {
                if (request.IsGet()) {
                    result = (!core.GetDecodeStrings()).ToString() ?? "";
                    return result;
                }
                core.SetDecodeStrings(!request.GetBool());
                return "";
            }

            if (request.Is("IgnoreExtraChars")) {
                if (request.IsGet()) {
                    result = core.GetIgnoreExtraChars().ToString() ?? "";
                    return result;
                }
                core.SetIgnoreExtraChars(request.GetBool());
                return "";
            }

            if (request.Is("FireEventsOnBrackets")) {
                if (request.IsGet()) {
                    result = core.GetFireEventsOnBrackets().ToString() ?? "";
                    return result;
                }
                core.SetFireEventsOnBrackets(request.GetBool());
                return "";
            }

            if (request.Is("XPathZeroBased")) {
                if (request.IsGet()) {
                    result = core.GetXPathZeroBased().ToString() ?? "";
                    return result;
                }
                core.SetXPathZeroBased(request.GetBool());
                return "";
            }

            if (request.Is("TrackNameStackIndexes")) {
                if (request.IsGet()) {
                    result = core.GetTrackNameStackIndexes().ToString() ?? "";
                    return result;
                }
                core.SetTrackNameStackIndexes(request.GetBool());
                return "";
            }

            if (request.Is("FireEndElementBeforeStackUpdate")) {
                if (request.IsGet()) {
                    result = core.GetFireEndElementBeforeStackUpdate().ToString() ?? "";
                    return result;
                }
                core.SetFireEndElementBeforeStackUpdate(request.GetBool());
                return "";
            }

            // Read and written through GetMaxDepth and SetStringProcessing, which both act on the
            // core's string processing options.
            if (request.Is("StringProcessingOptions")) {
                if (request.IsGet()) {
                    result = GetMaxDepth().ToString() ?? "";
                    return result;
                }
                SetStringProcessing(request.GetInt());
                return "";
            }

            if (request.Is("XpathNotation")) {
                if (request.IsGet()) {
                    result = core.GetXPathNotation().ToString() ?? "";
                    return result;
                }
                core.SetXPathNotation(request.GetInt());
                return "";
            }

            // Applies to the next ProcessInput that reads a caller stream; file input is closed
            // regardless of this flag.
            if (request.Is("CloseInputStreamAfterProcess")) {
                if (request.IsGet()) {
                    result = closeInputAfterProcess.ToString() ?? "";
                    return result;
                }
                closeInputAfterProcess = request.GetBool();
                return "";
            }

            // Applies when PrepareOutput next opens output for a caller stream; file output is
            // closed regardless.
            if (request.Is("CloseOutputStreamAfterProcess")) {
                if (request.IsGet()) {
                    result = closeOutputAfterProcess.ToString() ?? "";
                    return result;
                }
                closeOutputAfterProcess = request.GetBool();
                return "";
            }

            // Takes effect on the next property name or string that is written.
            if (request.Is("Escape8BitASCII")) {
                if (request.IsGet()) {
                    result = escape8Bit.ToString() ?? "";
                    return result;
                }
                escape8Bit = request.GetBool();
                return "";
            }

            if (request.Is("ShowXTextForComplexElement")) {
                if (request.IsGet()) {
                    result = core.GetShowXText().ToString() ?? "";
                    return result;
                }
                core.SetShowXText(request.GetBool());
                return "";
            }

            if (request.Is("RecordStartDelimiter")) {
                if (request.IsGet()) {
                    result = core.GetRecordStartDelimiter();
                    return result;
                }
                core.SetRecordStartDelimiter(request.GetString());
                return "";
            }

            if (request.Is("RecordEndDelimiter")) {
                if (request.IsGet()) {
                    result = core.GetRecordEndDelimiter();
                    return result;
                }
                core.SetRecordEndDelimiter(request.GetString());
                return "";
            }

            // A non-zero value makes ProcessInput fail if BuildDom is on.
            if (request.Is("InputFormat")) {
                if (request.IsGet()) {
                    result = core.GetInputFormat().ToString() ?? "";
                    return result;
                }
                core.SetInputFormat(request.GetInt());
                return "";
            }

            // Changing this mid-document mixes indented and compact tokens, since each token reads
            // the flag when it is written.
            if (request.Is("PrettyPrint")) {
                if (request.IsGet()) {
                    result = prettyPrint.ToString() ?? "";
                    return result;
                }
                prettyPrint = request.GetBool();
                return "";
            }

            if (request.Is("EscapeForwardSlashes")) {
                if (request.IsGet()) {
                    result = escapeSlashes.ToString() ?? "";
                    return result;
                }
                escapeSlashes = request.GetBool();
                return "";
            }

            // Handled here only for a get; a set request carries on through the remaining checks
            // and then to the base class.
            if (request.Is("ElementXPath")) {
                if (request.IsGet()) {
                    result = core.GetElementXPath();
                    return result;
                }
            }

            // A get reports only the XML flag, but a set applies the same value to
            // FireEventsOnBrackets as well.
            if (request.Is("FireEventsForXML")) {
                if (request.IsGet()) {
                    result = core.GetFireEventsForXml().ToString() ?? "";
                    return result;
                }
                core.SetFireEventsOnBrackets(request.GetBool());
                core.SetFireEventsForXml(request.GetBool());
                return "";
            }

            // Every name not matched above is answered by the base class's option handling.
            String baseResult = await GetBaseOptionAsync(request);
            return baseResult;
        }

        /// <summary>
        /// The core is disposed before the base class releases its own resources.
        /// </summary>
        public override void Dispose(bool disposing) {
            if (core != null) core.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Errors are reported only to the listener; with no listener they are dropped.
        /// </summary>
        public override void FireError(int code, String description) {
            if (this.listener != null) {
                this.listener.OnError(code, description);
            }
        }

        public void NotifyText(String text) {
            if (this.listener != null) {
                this.listener.OnText(text);
            }
        }

        /// <summary>
        /// The async notify variants call the listener synchronously.
        /// </summary>
        public async System.Threading.Tasks.Task NotifyTextAsync(String text) {
            if (this.listener != null) {
                this.listener.OnText(text);
            }
        }

        public void NotifyName(String name) {
            if (this.listener != null) {
                this.listener.OnName(name);
            }
        }

        public async System.Threading.Tasks.Task NotifyNameAsync(String name) {
            if (this.listener != null) {
                this.listener.OnName(name);
            }
        }

        public void NotifyValue(String value) {
            if (this.listener != null) {
                this.listener.OnValue(value);
            }
        }

        public void NotifyRaw(String text) {
            if (this.listener != null) {
                this.listener.OnRaw(text);
            }
        }

        public void NotifyWrite(String text) {
            if (this.listener != null) {
                this.listener.OnWrite(text);
            }
        }

        public void NotifyStart() {
            if (this.listener != null) {
                this.listener.OnStart();
            }
        }

        public void NotifyEnd() {
            if (this.listener != null) {
                this.listener.OnEnd();
            }
        }

        public async System.Threading.Tasks.Task NotifyEndAsync() {
            if (this.listener != null) {
                this.listener.OnEnd();
            }
        }

        /// <summary>
        /// Writes one token. Kinds are 0 start object, 1 end object, 2 start array, 3 end array, 4
        /// property name, 5 string, 6 number, 7 bool, 8 null, and 9 for text written as it stands.
        /// The order is: validate, open output, comma, update containers, format the token, indent,
        /// write, advance the state, then finish when the top-level value is complete.
        /// </summary>
        private void WriteTokenCore(String value, int kind) {
            // Kinds 5 to 9 are values; brackets and property names are not.
            bool isValue = kind >= 5 && !(kind > 9);
            int current = state.GetState();
            // Throws before anything is written, so a rejected call leaves both output and state
            // unchanged.
            this.CheckAction(current, kind);
            // The first token of a document opens the output target or clears the buffer.
            if (current == 0) PrepareOutput();
            // A comma is needed before a property once the object has items (state 1, count above
            // 0), or before any value or nested container in an array with items (state 3). For
            // example, {"a":1 followed by property "b" has count 1, so it writes ,"b":.
            bool needsComma = !(current != 1 || kind != 4 || state.GetCount() <= 0) || current == 3 && (isValue || kind == 0 || kind == 2) && state.GetCount() > 0;
            if (needsComma) this.WriteOutput(",");
            switch (kind) {
                case 0:
                    // A nested container counts as one item of its parent, so the next sibling
                    // gets a comma.
                    if (state.HasContainer()) state.IncrementCount();
                    state.PushContainer(0);
                    state.SetState(1);
                    break;
                case 1:
                    // The container is popped before indenting, so the closing bracket gets the
                    // outer depth and lines up with its opening bracket.
                    state.PopContainer();
                    break;
                case 2:
                    if (state.HasContainer()) state.IncrementCount();
                    state.PushContainer(1);
                    break;
                case 3:
                    state.PopContainer();
                    break;
                case 4:
                    // Property names are escaped and written with their trailing colon.
                    value = "\"" + JsonCoreWriter.Escape(value, escape8Bit, escapeSlashes) + "\":";
                    break;
                case 5:
                    // A null string is written as an empty quoted string.
                    if (value == null) value = "";
                    value = "\"" + JsonCoreWriter.Escape(value, escape8Bit, escapeSlashes) + "\"";
                    break;
                case 6:
                    value = JsonCoreWriter.FormatNumber(value);
                    break;
                case 7:
                    // The check is exact and case-sensitive; only WriteToken's type 4 lowercases
                    // and trims first.
                    if (!value.Equals("true") && !value.Equals("false")) throw new JsonWriterException(10232, "Bool values must be either 'true' or 'false'.");
                    break;
                case 8:
                    value = "null";
                    break;
                // Kind 9 text goes out without quoting or escaping.
                default:
                    break;
            }

            // Worked example with pretty printing of {"a":1}: "{" is the first token, so no
            // newline; "a" at depth 1 becomes CRLF plus two spaces plus "a":; the value follows a
            // property, so it becomes " 1"; "}" after the pop is at depth 0. The result is {, then
            // "a": 1, then } on three lines.
            if (prettyPrint) {
                if (!(current == 2)) {
                    String indent = "";
                    int depth = state.GetDepth();
                    // Opening brackets were already pushed, so the depth is reduced by one to
                    // indent them at their parent's level.
                    if (kind == 0 || kind == 2) depth--;
                    for (int i = 0; i < depth; i++) indent += "  ";
                    value = indent + value;
                }
                else {
                    // A value right after a property name stays on the same line, separated by one
                    // space.
                    value = " " + value;
                }

                // Every token except the first and values after a property name starts on a new
                // line.
                if (current != 0 && !(current == 2)) value = "\r\n" + value;
            }

            this.WriteOutput(value);
            // A value or closing bracket completes an item. With no container left, the document
            // is complete (state 4). Inside a container, the state after a property name (2)
            // returns to 1 so that another property may follow.
            if (!(!isValue && kind != 1) || kind == 3) {
                if (!state.HasContainer()) {
                    state.SetState(4);
                }
                else if (state.GetState() == 2) {
                    state.SetState(1);
                }
            }

            // After a property name only a value or container may come next, which CheckAction
            // enforces for state 2.
            if (kind == 4) state.SetState(2);
            // Values add to their container's count here; containers were counted when they were
            // opened.
            if (state.HasContainer() & isValue) state.IncrementCount();
            // Completing the top-level value flushes the output and may close it, so further
            // writes fail in CheckAction.
            if (state.GetState() == 4) FinishOutput();
        }

        /// <summary>
        /// Async twin of WriteTokenCore, awaiting the output writes and the final flush.
        /// </summary>
        private async System.Threading.Tasks.Task WriteTokenCoreAsync(String value, int kind) {
            bool isValue = kind >= 5 && !(kind > 9);
            int current = state.GetState();
            this.CheckAction(current, kind);
            if (current == 0) PrepareOutput();
            bool needsComma = !(current != 1 || kind != 4 || state.GetCount() <= 0) || current == 3 && (isValue || kind == 0 || kind == 2) && state.GetCount() > 0;
            if (needsComma) await this.WriteOutputAsync(",");
            switch (kind) {
                case 0:
                    if (state.HasContainer()) state.IncrementCount();
                    state.PushContainer(0);
                    state.SetState(1);
                    break;
                case 1:
                    state.PopContainer();
                    break;
                case 2:
                    if (state.HasContainer()) state.IncrementCount();
                    state.PushContainer(1);
                    break;
                case 3:
                    state.PopContainer();
                    break;
                case 4:
                    value = "\"" + JsonCoreWriter.Escape(value, escape8Bit, escapeSlashes) + "\":";
                    break;
                case 5:
                    if (value == null) value = "";
                    value = "\"" + JsonCoreWriter.Escape(value, escape8Bit, escapeSlashes) + "\"";
                    break;
                case 6:
                    value = JsonCoreWriter.FormatNumber(value);
                    break;
                case 7:
                    if (!value.Equals("true") && !value.Equals("false")) throw new JsonWriterException(10232, "Bool values must be either 'true' or 'false'.");
                    break;
                case 8:
                    value = "null";
                    break;
                default:
                    break;
            }

            if (prettyPrint) {
                if (!(current == 2)) {
                    String indent = "";
                    int depth = state.GetDepth();
                    if (kind == 0 || kind == 2) depth--;
                    for (int i = 0; i < depth; i++) indent += "  ";
                    value = indent + value;
                }
                else {
                    value = " " + value;
                }

                if (current != 0 && !(current == 2)) value = "\r\n" + value;
            }

            await this.WriteOutputAsync(value);
            if (!(!isValue && kind != 1) || kind == 3) {
                if (!state.HasContainer()) {
                    state.SetState(4);
                }
                else if (state.GetState() == 2) {
                    state.SetState(1);
                }
            }

            if (kind == 4) state.SetState(2);
            if (state.HasContainer() & isValue) state.IncrementCount();
            if (state.GetState() == 4) await FinishOutputAsync();
        }

        /// <summary>
        /// Rejects a token kind that would break JSON structure in the current state; it only
        /// throws and changes nothing.
        /// </summary>
        private void CheckAction(int current, int kind) {
            switch (current) {
                // Nothing written yet: closing brackets and property names have nothing to belong
                // to.
                case 0:
                    switch (kind) {
                        case 1:
                        case 3:
                        case 4:
                            throw new JsonWriterException(10232, "Invalid Action: EndObject, EndArray and Property operations are not permitted in the current state.");
                        default:
                            break;
                    }

                    break;
                case 1:
                    // Inside an object, waiting for a property: only a property name or EndObject
                    // is accepted.
                    if (kind != 4 && !(kind == 1)) throw new JsonWriterException(10232, "Invalid Action: Only properties may be written in the current state.");
                    break;
                // After a property name a value or a container must follow.
                case 2:
                    switch (kind) {
                        case 1:
                        case 3:
                        case 4:
                            throw new JsonWriterException(10232, "Invalid Action: EndObject, EndArray and Property operations are not allowed in the current state.");
                        default:
                            break;
                    }

                    break;
                case 3:
                    // Inside an array, values, nested containers and EndArray are accepted.
                    if (kind == 1 || kind == 4) throw new JsonWriterException(10232, "Invalid Action: EndObject and Property operations are not allowed in the current state.");
                    break;
                case 4:
                    // The top-level value is complete, so every further write is rejected.
                    throw new JsonWriterException(10232, "Invalid Action: Data cannot be written in the current state.");
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens output for a new document. A file name wins and is always closed at the end; a
        /// caller stream is closed only if closeOutputAfterProcess is set. With neither, the buffer
        /// is emptied so GetOutput returns only this document.
        /// </summary>
        private void PrepareOutput() {
            if (outputStream != null || SafeLength(outputFile) > 0) {
                try {
                    if (SafeLength(outputFile) > 0) {
                        outputStream = new FileTextTarget(outputFile);
                        closeOutput = true;
                    }
                    else {
                        closeOutput = closeOutputAfterProcess;
                    }
                }
                catch (System.IO.IOException ex) {
                    throw new JsonWriterException(305, "Cannot write file \"" + outputFile + "\": " + JsonWriterException.GetMessage(ex));
                }
            }
            else {
                outputData.Length = 0;
            }
        }

        /// <summary>
        /// The listener sees each piece of text before it is stored. Stream output is encoded piece
        /// by piece with the current output encoding.
        /// </summary>
        private void WriteOutput(String text) {
            NotifyWrite(text);
            if (outputStream != null) {
                try {
                    byte[] bytes = TextEncodings.GetBytes(text, EncodingSettings.GetOutputEncoding());
                    outputStream.Write(bytes, 0, bytes.Length);
                }
                catch (System.IO.IOException ex) {
                    // The message names outputFile, which is empty when writing to a caller
                    // stream.
                    throw new JsonWriterException(305, "Cannot write file \"" + outputFile + "\": " + JsonWriterException.GetMessage(ex));
                }
            }
            else {
                outputData.Append(text);
            }
        }

        private async System.Threading.Tasks.Task WriteOutputAsync(String text) {
            NotifyWrite(text);
            if (outputStream != null) {
                try {
                    byte[] bytes = TextEncodings.GetBytes(text, EncodingSettings.GetOutputEncoding());
                    await outputStream.WriteAsync(bytes, 0, bytes.Length);
                }
                catch (System.IO.IOException ex) {
                    throw new JsonWriterException(305, "Cannot write file \"" + outputFile + "\": " + JsonWriterException.GetMessage(ex));
                }
            }
            else {
                outputData.Append(text);
            }
        }

        /// <summary>
        /// A failed flush or close is swallowed, so completing a document never throws from here.
        /// </summary>
        private void FinishOutput() {
            if (outputStream != null) {
                try {
                    outputStream.Flush();
                }
                catch (System.IO.IOException) {
                }
            }

            if (closeOutput && outputStream != null) {
                try {
                    outputStream.Close();
                }
                catch (System.IO.IOException) {
                }

                // Cleared so the next document writes to the buffer unless a new stream or file is
                // supplied.
                outputStream = null;
            }
        }

        /// <summary>
        /// Async twin of FinishOutput; only the flush is awaited, and Close stays synchronous.
        /// </summary>
        private async System.Threading.Tasks.Task FinishOutputAsync() {
            if (outputStream != null) {
                try {
                    await outputStream.FlushAsync();
                }
                catch (System.IO.IOException) {
                }
            }

            if (closeOutput && outputStream != null) {
                try {
                    outputStream.Close();
                }
                catch (System.IO.IOException) {
                }

                outputStream = null;
            }
        }

        /// <summary>
        /// Lets the async option handler reach the base implementation for names it does not
        /// handle.
        /// </summary>
        private System.Threading.Tasks.Task<String> GetBaseOptionAsync(JsonOptionRequest request) => base.GetOptionAsync(request);
    }
}

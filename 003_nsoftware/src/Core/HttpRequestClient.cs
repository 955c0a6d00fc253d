/*
 * Wraps the lower-level HTTP client held in FClient with one entry method per HTTP verb. Each
 * entry method checks the URL, picks where the response body goes, runs the request and then
 * tidies up. Response bodies go to a file named by OutputFilePath, else to a stream the caller
 * set, else to a fresh MemoryStream that is read into ResponseBytes when caching applies;
 * GetResponseBytes and GetResponseText read that array back. Every request method calls
 * BeginSession before the request and StartSession in a finally block, closes the connection
 * afterwards unless KeepConnectionOpen is set, and detaches the output stream from FClient.
 * Request bodies can also be pulled on demand: SupplyDynamicData, hooked onto FClient in
 * SetupClientEvents, raises an event and then hands over bytes from RequestBytes.
 */
using Core;

namespace Core {
    /// <summary>
    /// Component whose state is the protected fields below. ResetState8 sets them together to their
    /// start values, both at construction and on ClearState.
    /// </summary>
    [TypeInfoAttribute("HTTPClient", 769, "")]
    public class HttpRequestClient : SecureHttpClient {
        /// <summary>
        /// Holds the handlers added through the DynamicDataNeeded event; add and remove combine
        /// into this one delegate.
        /// </summary>
        protected internal ReadDataEventHandler DynamicDataNeededDelegate ;
        /// <summary>
        /// Body of the last response when it was kept in memory. ResetState8 sets it to an empty
        /// array, and GetResponseBytes and GetResponseText read it back.
        /// </summary>
        protected internal byte[] ResponseBytes ;
        /// <summary>
        /// Bytes handed out by SupplyDynamicData when FClient asks for request data; set through
        /// SetRequestBytes.
        /// </summary>
        protected internal byte[] RequestBytes ;
        /// <summary>
        /// When non-empty, most request methods call FClient.CustomRequest with this verb instead
        /// of their own; empty means each method uses its normal verb. HttpPostWebForm does not
        /// look at it.
        /// </summary>
        protected internal string CustomMethod ;
        /// <summary>
        /// Decides whether response bodies are read into ResponseBytes; starts as true. PUT, POST
        /// and web-form requests honour it only when neither OutputFilePath nor OutputStreamTarget
        /// is set. HEAD, TRACE, DELETE and OPTIONS use it to decide whether to buffer the body at
        /// all.
        /// </summary>
        protected internal bool CacheStreamOutput ;
        /// <summary>
        /// Target file for response bodies. When non-empty, GetOutputTarget picks it ahead of
        /// OutputStreamTarget. It is also read and written through the OutputFile config name.
        /// </summary>
        protected internal string OutputFilePath ;
        /// <summary>
        /// Caller-owned stream for response bodies. Request methods never close it, because they
        /// only dispose an output that differs from this field.
        /// </summary>
        protected internal System.IO.Stream OutputStreamTarget ;
        /// <summary>
        /// Puts every field back to its start value: empty byte arrays and strings, no output
        /// stream, and caching on. Called from the constructor and from ClearState.
        /// </summary>
        internal void ResetState8()
        {
            RequestBytes = ValueUtilities.EmptyBytes() ;
            ResponseBytes = ValueUtilities.EmptyBytes() ;
            OutputFilePath = "" ;
            OutputStreamTarget = null ;
            CustomMethod = "" ;
            CacheStreamOutput = true ;
        }

        /// <summary>
        /// Handler for FClient.OnDynamicDataNeeded. It raises DynamicDataNeeded through EventSink
        /// with the requested size, then copies from the start of RequestBytes whatever the
        /// handlers left there, capped at maxSize. For example, with maxSize 4096 and 10000 bytes
        /// in RequestBytes, written becomes 4096 and only the first 4096 bytes are copied; each
        /// call starts again at offset 0. With no EventSink, or with a null or empty RequestBytes,
        /// written is 0.
        /// </summary>
        protected internal void SupplyDynamicData(object sender, byte[] buffer, int maxSize, ref int written)
        {
            if(EventSink != null){
                (EventSink as IDynamicDataEvents).FireDynamicDataNeeded(maxSize);
                // A null RequestBytes counts as length zero, so the copy below is skipped.
                written = RequestBytes == null ? 0 : RequestBytes.Length;
                if(written > 0){
                // Caps the count at maxSize so no more than the caller asked for is copied.
                written = (int)SBUtils.__Global.Min((long)maxSize, (long)written);
                ValueUtilities.CopyBytes(RequestBytes, 0, buffer, 0, written);
                }
            }
            else {
                written = 0;
            }
        }

        /// <summary>
        /// Stores the sink only when it implements IDynamicDataEvents, viewed as IHttpClientEvents.
        /// Any other sink leaves EventSink as it was.
        /// </summary>
        protected internal override void SetEventSink(object sink, object context)
        {
            if(sink is IDynamicDataEvents){
                EventSink = (IDynamicDataEvents)sink as IHttpClientEvents;
            }
        }

        /// <summary>
        /// Lets the base class wire its handlers first, then adds SupplyDynamicData so FClient can
        /// pull request bytes from this component.
        /// </summary>
        protected internal override void SetupClientEvents()
        {
            base.SetupClientEvents();
            FClient.OnDynamicDataNeeded += SupplyDynamicData;
        }

        /// <summary>
        /// Chooses the response destination in this order: a new write stream for OutputFilePath if
        /// one is set, else OutputStreamTarget, else a new MemoryStream. For example, with
        /// OutputFilePath empty and no stream set, the result is a MemoryStream that the request
        /// methods later read into ResponseBytes. Any result other than OutputStreamTarget is
        /// created here, so the calling method's finally block closes it.
        /// </summary>
        protected internal System.IO.Stream GetOutputTarget()
        {
            System.IO.Stream target ;
            if(!ValueUtilities.IsNullOrEmptyString(OutputFilePath)){
                target = StreamUtils.CreateWriteStream(OutputFilePath);
            }
            else {
                if(OutputStreamTarget == null){
                target = new System.IO.MemoryStream();
                }
                else {
                    target = OutputStreamTarget;
                }
            }
            
            return target;
        }

        public byte[] GetResponseBytes()
        {
            byte[] result = SBBufferUtils.__Global.CloneArray(ResponseBytes) ;
            return result;
        }

        public string GetOutputFilePath()
        {
            string result = OutputFilePath ;
            return result;
        }

        public System.IO.Stream GetOutputStream()
        {
            System.IO.Stream result = OutputStreamTarget ;
            return result;
        }

        /// <summary>
        /// Decodes ResponseBytes to text, and multipart responses are read as UTF-8. Otherwise the
        /// Content-Type response header is searched for "charset", the text from there on is split
        /// on '=', and the second part is used when the split gives exactly two parts; any other
        /// count falls back to utf-8. For example, "text/html; charset=ISO-8859-1" gives the tail
        /// "charset=ISO-8859-1", which splits into "charset" and "ISO-8859-1". That charset is then
        /// passed to DecodeString.
        /// </summary>
        public string GetResponseText()
        {
            string contentType, charset ;
            int index ;
            string [] parts ;
            string result ;
            if(FClient.IsResponseMultipart){
                result = SBStrUtils.__Global.UTF8ToStr(ResponseBytes);
            }
            else {
                contentType = FClient.GetHeaderByName(FClient.ResponseHeaders, "Content-Type");
                index = ValueUtilities.IndexOfOrdinal(contentType, "charset");
                if(index >= ValueUtilities.Zero()){
                contentType = ValueUtilities.SubstringFrom(contentType, index);
                parts = ValueUtilities.SplitByChar(contentType, '=', true);
                charset = (parts != null ? parts.Length : 0) == 2 ? parts[1] : "utf-8";
                result = SBStrUtils.__Global.DecodeString(ResponseBytes, charset);
                }
                else {
                    // No charset in the header, so UTF-8 is used.
                    result = SBStrUtils.__Global.UTF8ToStr(ResponseBytes);
                }
            }
            
            return result;
        }

        /// <summary>
        /// A non-empty path sends the response of every GET, PUT, POST and web-form request to that
        /// file instead of to memory or OutputStreamTarget. HEAD, TRACE, DELETE and OPTIONS ignore
        /// it.
        /// </summary>
        public void SetOutputFilePath(string path)
        {
            OutputFilePath = path;
        }

        /// <summary>
        /// The stream stays owned by the caller: request methods write to it but never close it,
        /// and a set OutputFilePath takes precedence over it.
        /// </summary>
        public void SetOutputStream(System.IO.Stream stream)
        {
            OutputStreamTarget = stream;
        }

        public byte[] GetRequestBytes()
        {
            byte[] result = SBBufferUtils.__Global.CloneArray(RequestBytes) ;
            return result;
        }

        /// <summary>
        /// Stores the bytes SupplyDynamicData will hand out on the next FClient request for data.
        /// </summary>
        public void SetRequestBytes(byte[] data)
        {
            RequestBytes = ValueUtilities.CloneBytes(data);
        }

        public string GetCustomMethod()
        {
            string result = CustomMethod ;
            return result;
        }

        public void SetCustomMethod(string method)
        {
            CustomMethod = method;
        }

        /// <summary>
        /// Handles two config names itself, compared without regard to case, and passes every other
        /// name to the base class. Values are formatted by the converter from GetConverter.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            string value ;
            if(ValueUtilities.EqualsIgnoreCase(name, "CacheStreamOutput")){
                value = GetConverter().FormatBool(CacheStreamOutput);
            }
            else if(ValueUtilities.EqualsIgnoreCase(name, "OutputFile")){
                value = GetConverter().FormatString(OutputFilePath);
            }
            else {
                value = base.GetConfig(name);
            }
            
            return value;
        }

        /// <summary>
        /// Mirrors GetConfig: CacheStreamOutput is parsed as a boolean and OutputFile is stored
        /// through FormatRaw; unknown names go to the base class.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            if(ValueUtilities.EqualsIgnoreCase(name, "CacheStreamOutput")){
                CacheStreamOutput = GetConverter().ParseBoolValue(value);
            }
            else if(ValueUtilities.EqualsIgnoreCase(name, "OutputFile")){
                OutputFilePath = GetConverter().FormatRaw(value);
            }
            else {
                base.SetConfig(name, value);
            }
            
        }

        /// <summary>
        /// Clears the base state first, then this class's fields, so ResponseBytes, RequestBytes
        /// and the output settings are empty after a clear.
        /// </summary>
        protected internal override void ClearState()
        {
            HttpRequestClient client = this;
            base.ClearState();
            client.ResetState8();
        }

        /// <summary>
        /// Base construction runs first; ResetState8 then sets the fields to their start values.
        /// </summary>
        public HttpRequestClient(object owner, object source) : base(owner, source)
        {
            HttpRequestClient client = this;
            client.ResetState8();
        }

        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        /// <summary>
        /// Sends a GET, or CustomMethod if one is set, with the response going to the target from
        /// GetOutputTarget. Unlike the PUT and POST methods, it keeps the in-memory body in
        /// ResponseBytes whenever no file and no stream target are set, without checking
        /// CacheStreamOutput.
        /// </summary>
        [MethodInfoAttribute("Get")]
        public void HttpGet(string url)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                // An empty or null URL stops the call before any session begins, with the same
                // code and text as the other request methods.
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            // Paired with StartSession in the finally block below, which runs whether the request
            // succeeds or throws.
            client.BeginSession();
            System.IO.Stream output = client.GetOutputTarget() ;
            try {
                // FClient writes the response body into this stream while the request runs.
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Get(url);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod);
                    }
                    
                    // Only the MemoryStream made by GetOutputTarget is read back; a file or caller
                    // stream keeps the body itself.
                    if(!ValueUtilities.IsNullOrEmptyString(OutputFilePath) ? false : OutputStreamTarget == null){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    // Any failure from FClient or from reading the body is passed to
                    // ThrowWithMessage with a message naming the operation; the finally block
                    // still runs.
                    StreamUtils.ThrowWithMessage(ex, "GET request failed");
                }
                
            }
            finally {
                client.StartSession();
                // Closes the connection after each request unless KeepConnectionOpen asks for it
                // to stay open.
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                // Detaches the stream from FClient before the stream is closed, so FClient holds
                // no reference to a closed stream.
                FClient.OutputStream = null;
                // A caller-supplied OutputStreamTarget is left open for its owner; the file or
                // memory stream created for this call is closed and disposed.
                if(output != OutputStreamTarget){
                output.Close();
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
                }
                
            }
            
        }

        /// <summary>
        /// PUT of a string body. It follows the same flow as HttpGet, but keeps the in-memory body
        /// only when no file or stream target is set and CacheStreamOutput is true. A custom method
        /// sends the same data with that verb.
        /// </summary>
        [MethodInfoAttribute("Put")]
        public void HttpPut(string url, string data)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            client.BeginSession();
            System.IO.Stream output = client.GetOutputTarget() ;
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Put(url, data);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod, data);
                    }
                    
                    // Caches only when OutputFilePath is empty, OutputStreamTarget is null and
                    // CacheStreamOutput is true; if either target is set, the ternary yields
                    // false.
                    if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to put data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                if(output != OutputStreamTarget){
                output.Close();
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
                }
                
            }
            
        }

        /// <summary>
        /// Same as HttpPut, but the body is a byte array passed to the byte overloads of Put and
        /// CustomRequest.
        /// </summary>
        [MethodInfoAttribute("PutBytes")]
        public void HttpPutBytes(string url, byte[] data)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            client.BeginSession();
            System.IO.Stream output = client.GetOutputTarget() ;
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Put(url, data);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod, data);
                    }
                    
                    if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to put data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                if(output != OutputStreamTarget){
                output.Close();
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
                }
                
            }
            
        }

        /// <summary>
        /// PUT of a file's contents. Both the URL and the file name must be non-empty, the file is
        /// opened for reading after BeginSession, and it is passed as the request stream. The outer
        /// finally disposes the input after the inner finally has dealt with the output.
        /// </summary>
        [MethodInfoAttribute("PutFile")]
        public void HttpPutFile(string url, string fileName)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            if(ValueUtilities.IsNullOrEmptyString(fileName)){
                ValueUtilities.ThrowWithCode(1048577, "The filename is not set");
            }
            
            client.BeginSession();
            // The input stream is opened here and owned by this method; the last finally block
            // disposes it.
            System.IO.Stream input = StreamUtils.OpenReadStream(fileName) ;
            System.IO.Stream output ;
            try {
                output = client.GetOutputTarget();
                try {
                    FClient.OutputStream = output;
                    try {
                        if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                        FClient.Put(url, input, false);
                        }
                        else {
                            FClient.CustomRequest(url, CustomMethod, input, false);
                        }
                        
                        // Same caching rule as HttpPut.
                        if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                        ResponseBytes = StreamUtils.ReadAllBytes(output);
                        }
                        
                    }
                    catch(System.Exception ex) {
                        StreamUtils.ThrowWithMessage(ex, "Failed to put data");
                    }
                    
                }
                finally {
                    client.StartSession();
                    if(!KeepConnectionOpen){
                    FClient.Close(true);
                    }
                    
                    FClient.OutputStream = null;
                    if(output != OutputStreamTarget){
                    output.Close();
                    object outputRef = output;
                    ValueUtilities.DisposeAndNull(ref outputRef);
                    }
                    
                }

            }
            finally {
                // Runs after the output handling above, whether or not the request succeeded.
                object inputRef = input;
                ValueUtilities.DisposeAndNull(ref inputRef);
            }
            
        }

        /// <summary>
        /// PUT from a caller's stream, which must not be null. Unlike HttpPutFile, this method
        /// never disposes input, so the caller keeps ownership of it.
        /// </summary>
        [MethodInfoAttribute("PutStream")]
        public void HttpPutStream(string url, System.IO.Stream input)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            if(input == null){
                ValueUtilities.ThrowWithCode(1048577, "No input stream provided");
            }
            
            client.BeginSession();
            System.IO.Stream output = client.GetOutputTarget() ;
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Put(url, input, false);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod, input, false);
                    }
                    
                    // Same caching rule as HttpPut.
                    if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to put data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                if(output != OutputStreamTarget){
                output.Close();
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
                }
                
            }
            
        }

        /// <summary>
        /// POST of a string body. The flow and caching rules match HttpPut, with Post as the
        /// default verb and its own failure message.
        /// </summary>
        [MethodInfoAttribute("Post")]
        public void HttpPost(string url, string data)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            client.BeginSession();
            System.IO.Stream output = client.GetOutputTarget() ;
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Post(url, data);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod, data);
                    }
                    
                    // Caches only when no file or stream target is set and CacheStreamOutput is
                    // true.
                    if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to post data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                if(output != OutputStreamTarget){
                output.Close();
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
                }
                
            }
            
        }

        /// <summary>
        /// POST of a byte array; otherwise the same as HttpPost.
        /// </summary>
        [MethodInfoAttribute("PostBytes")]
        public void HttpPostBytes(string url, byte[] data)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            client.BeginSession();
            System.IO.Stream output = client.GetOutputTarget() ;
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Post(url, data);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod, data);
                    }
                    
                    if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to post data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                if(output != OutputStreamTarget){
                output.Close();
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
                }
                
            }
            
        }

        /// <summary>
        /// POST of a file's contents; it opens the file and later disposes it, like HttpPutFile.
        /// </summary>
        [MethodInfoAttribute("PostFile")]
        public void HttpPostFile(string url, string fileName)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            if(ValueUtilities.IsNullOrEmptyString(fileName)){
                ValueUtilities.ThrowWithCode(1048577, "The filename is not set");
            }
            
            client.BeginSession();
            System.IO.Stream input = StreamUtils.OpenReadStream(fileName) ;
            System.IO.Stream output ;
            try {
                output = client.GetOutputTarget();
                try {
                    FClient.OutputStream = output;
                    try {
                        if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                        FClient.Post(url, input, false);
                        }
                        else {
                            FClient.CustomRequest(url, CustomMethod, input, false);
                        }
                        
                        if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                        ResponseBytes = StreamUtils.ReadAllBytes(output);
                        }
                        
                    }
                    catch(System.Exception ex) {
                        StreamUtils.ThrowWithMessage(ex, "Failed to post data");
                    }
                    
                }
                finally {
                    client.StartSession();
                    if(!KeepConnectionOpen){
                    FClient.Close(true);
                    }
                    
                    FClient.OutputStream = null;
                    if(output != OutputStreamTarget){
                    output.Close();
                    object outputRef = output;
                    ValueUtilities.DisposeAndNull(ref outputRef);
                    }
                    
                }

            }
            finally {
                // Releases the file opened above once the request and output cleanup are done.
                object inputRef = input;
                ValueUtilities.DisposeAndNull(ref inputRef);
            }
            
        }

        /// <summary>
        /// POST from a caller's stream. As in HttpPutStream, input is checked for null and left
        /// open afterwards.
        /// </summary>
        [MethodInfoAttribute("PostStream")]
        public void HttpPostStream(string url, System.IO.Stream input)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            if(input == null){
                ValueUtilities.ThrowWithCode(1048577, "No input stream provided");
            }
            
            client.BeginSession();
            System.IO.Stream output = client.GetOutputTarget() ;
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Post(url, input, false);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod, input, false);
                    }
                    
                    if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to post data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                if(output != OutputStreamTarget){
                output.Close();
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
                }
                
            }
            
        }

        /// <summary>
        /// HEAD request. The response never goes to OutputFilePath or OutputStreamTarget. When
        /// CacheStreamOutput is true, a private MemoryStream collects any body, which is read into
        /// ResponseBytes. When it is false, output stays null and FClient is given null as its
        /// output stream.
        /// </summary>
        [MethodInfoAttribute("Head")]
        public void HttpHead(string url)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            System.IO.Stream output = null  ;
            client.BeginSession();
            if(CacheStreamOutput){
            output = new System.IO.MemoryStream();
            }
            
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Head(url);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod);
                    }
                    
                    // Buffers only when the private MemoryStream was created above.
                    if(CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to request data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                // The local stream is passed to DisposeAndNull here in every case, because it is
                // never the caller's OutputStreamTarget.
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
            }
            
        }

        /// <summary>
        /// TRACE request; uses the same buffering rules as HttpHead.
        /// </summary>
        [MethodInfoAttribute("Trace")]
        public void HttpTrace(string url)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            System.IO.Stream output = null  ;
            client.BeginSession();
            if(CacheStreamOutput){
            output = new System.IO.MemoryStream();
            }
            
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Trace(url);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod);
                    }
                    
                    if(CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to request data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
            }
            
        }

        /// <summary>
        /// DELETE request; uses the same buffering rules as HttpHead, with CustomMethod replacing
        /// the verb when set.
        /// </summary>
        [MethodInfoAttribute("Delete")]
        public void HttpDelete(string url)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            System.IO.Stream output = null  ;
            client.BeginSession();
            if(CacheStreamOutput){
            output = new System.IO.MemoryStream();
            }
            
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Delete(url);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod);
                    }
                    
                    if(CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to request data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
            }
            
        }

        /// <summary>
        /// OPTIONS request; uses the same buffering rules as HttpHead.
        /// </summary>
        [MethodInfoAttribute("Options")]
        public void HttpOptions(string url)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            System.IO.Stream output = null  ;
            client.BeginSession();
            if(CacheStreamOutput){
            output = new System.IO.MemoryStream();
            }
            
            try {
                FClient.OutputStream = output;
                try {
                    if(ValueUtilities.IsNullOrEmptyString(CustomMethod)){
                    FClient.Options(url);
                    }
                    else {
                        FClient.CustomRequest(url, CustomMethod);
                    }
                    
                    if(CacheStreamOutput){
                    ResponseBytes = StreamUtils.ReadAllBytes(output);
                    }
                    
                }
                catch(System.Exception ex) {
                    StreamUtils.ThrowWithMessage(ex, "Failed to request data");
                }
                
            }
            finally {
                client.StartSession();
                if(!KeepConnectionOpen){
                FClient.Close(true);
                }
                
                FClient.OutputStream = null;
                object outputRef = output;
                ValueUtilities.DisposeAndNull(ref outputRef);
            }
            
        }

        /// <summary>
        /// Posts a web form. fieldsText is loaded into a TElStringList through its Text property
        /// and passed as the form fields. With a file name, the file is opened and sent under
        /// fileField under the name SBExtractFileName returns; without one, an empty name and a
        /// null stream are passed. Three nested finally blocks release, from the inside out, the
        /// output stream, the file stream and the field list.
        /// </summary>
        [MethodInfoAttribute("PostWebForm")]
        public void HttpPostWebForm(string url, string fieldsText, string fileField, string fileName, string contentType)
        {
            HttpRequestClient client = this;
            if(ValueUtilities.IsNullOrEmptyString(url)){
                ValueUtilities.ThrowWithCode(1048577, "The URL is empty");
            }
            
            SBStringList.TElStringList fields = null ;
            System.IO.Stream fileStream = null  ;
            client.BeginSession();
            fields = new SBStringList.TElStringList();
            try {
                fields.Text = fieldsText;
                // The file is opened only when a name is given, so fileStream stays null for forms
                // without a file.
                if(!ValueUtilities.IsNullOrEmptyString(fileName)){
                fileStream = StreamUtils.OpenReadStream(fileName);
                }
                
                System.IO.Stream output ;
                try {
                    output = client.GetOutputTarget();
                    try {
                        FClient.OutputStream = output;
                        try {
                            if(fileStream == null){
                            FClient.PostWebForm(url, fields, fileField, "", null, contentType, false);
                            }
                            else {
                                FClient.PostWebForm(url, fields, fileField, SBStrUtils.__Global.SBExtractFileName(fileName), fileStream, contentType, false);
                            }
                            
                            // Same caching rule as the PUT and POST methods.
                            if(!(ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamTarget == null) ? false : CacheStreamOutput){
                            ResponseBytes = StreamUtils.ReadAllBytes(output);
                            }
                            
                        }
                        catch(System.Exception ex) {
                            StreamUtils.ThrowWithMessage(ex, "Failed to post data");
                        }
                        
                    }
                    finally {
                        client.StartSession();
                        if(!KeepConnectionOpen){
                        FClient.Close(true);
                        }
                        
                        FClient.OutputStream = null;
                        if(output != OutputStreamTarget){
                        output.Close();
                        object outputRef = output;
                        ValueUtilities.DisposeAndNull(ref outputRef);
                        }
                        
                    }

                }
                finally {
                    // fileStream may still be null here when no file name was given.
                    object fileRef = fileStream;
                    ValueUtilities.DisposeAndNull(ref fileRef);
                }
                
            }
            finally {
                // The field list is created by this method and released last.
                object fieldsRef = fields;
                ValueUtilities.DisposeAndNull(ref fieldsRef);
            }
            
        }

        /// <summary>
        /// Read-only view of GetResponseText, so the decoding runs again on each read.
        /// </summary>
        public string ResponseText {
            get {
                HttpRequestClient client = this;
                return client.GetResponseText();
            }
        }

        /// <summary>
        /// Read-only view that returns GetResponseBytes.
        /// </summary>
        public byte[] ResponseData {
            get {
                HttpRequestClient client = this;
                return client.GetResponseBytes();
            }
        }

        /// <summary>
        /// Property form of CustomMethod; an empty value restores each method's normal verb.
        /// </summary>
        public string CustomRequestMethod {
            get {
                HttpRequestClient client = this;
                return client.GetCustomMethod();
            }

            set {
                HttpRequestClient client = this;
                client.SetCustomMethod(value);
            }
        }


        /// <summary>
        /// Handlers added here are combined into DynamicDataNeededDelegate. Removing a handler that
        /// was never added leaves the delegate unchanged, as delegate subtraction does.
        /// </summary>
        [EventInfoAttribute("DynamicDataNeeded")]
        public event ReadDataEventHandler DynamicDataNeeded
        {
            add {
                DynamicDataNeededDelegate = DynamicDataNeededDelegate + value;
            }

            remove {
                DynamicDataNeededDelegate = DynamicDataNeededDelegate - value;
            }
        }

        /// <summary>
        /// Returns the shared ClassDescriptor instance, which serves as the value converter for
        /// GetConfig and SetConfig.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return HttpRequestClient.ClassDescriptor.Instance49;
        }

        /// <summary>
        /// Factory descriptor for this component. Its single instance, built by the static
        /// constructor, reports the component type and creates new clients from an owner and a
        /// source.
        /// </summary>
        public class ClassDescriptor : SecureHttpClient.ClientFactory {
            public static readonly HttpRequestClient.ClassDescriptor Instance49 ;
            protected internal ClassDescriptor()
            {
            }


            /// <summary>
            /// The static constructor runs once, before the type is first used, so Instance49 is
            /// set before GetConverter can read it.
            /// </summary>
            static ClassDescriptor()
            {
                Instance49 = new HttpRequestClient.ClassDescriptor();
            }

            public override System.Type GetComponentType()
            {
                return typeof(HttpRequestClient);
            }

            /// <summary>
            /// Creates a client through the public constructor, so the new instance starts with its
            /// fields reset.
            /// </summary>
            public override object CreateComponent(object owner, object source)
            {
                return new HttpRequestClient(owner, source);
            }

        }

    }

}

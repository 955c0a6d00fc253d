/*
 * Sends SOAP requests over HTTP(S) and turns each reply into an operation result or a list of SOAP
 * faults, on top of the secure HTTP client it extends. A send first calls ResetResponse, then
 * WriteRequestToStream turns the input file, stream or bytes into an envelope, wrapping plain XML
 * when needed. ApplyContentType sets the version-specific headers, the inner client posts the
 * request, and ProcessReply saves, checks and parses the reply. Parsed results live in shared
 * fields that the public getters read: the response DOM, the first body element, the fault list
 * and a stage counter. The constructor must create the fault list before ResetFields runs, because
 * ResetFields clears it.
 */
using System;

namespace Core
{

    /// <summary>
    /// SOAP client component. Settings and results sit in internal fields, reached through Get/Set
    /// pairs, wrapper properties and named config entries handled by GetConfig and SetConfig.
    /// </summary>
    [TypeInfoAttribute("SOAPClient", 925, "")]
    public class SoapClient : SecureHttpClient
    {
        /// <summary>
        /// Codes passed to the throw helpers, each paired at its throw site with the message shown
        /// there. CustomDataEvent is the event kind given to every RaiseIntercept call, and the
        /// string tag beside it names the hook point.
        /// </summary>
        private const int ErrorCantAssignValue = 1048577;
        private const int ErrorCantAssignValueBoth = 1048578;
        private const int ErrorInvalidPropValue = 1048580;
        private const int ErrorFileNotFound = 33554433;
        private const int ErrorUnexpectedStatusCode = 33554437;
        private const int ErrorSoapServiceFailed = 33554438;
        private const int CustomDataEvent = 0;

        #region Properties
        #region Internal
        /// <summary>
        /// Request source. WriteRequestToStream uses InputFileName2 when it is non-empty,
        /// InputBytes when InputStream2 is null, and InputStream2 otherwise. A file name together
        /// with a stream is rejected before anything is read.
        /// </summary>
        internal string InputFileName2 { get; set; }
        /// <summary>
        /// Reply destinations handed to SaveStreamData with TempPath. Setting both a file name and
        /// a stream makes WriteRequestToStream throw before the request is posted.
        /// </summary>
        internal string OutputFileName2 { get; set; }
        /// <summary>
        /// Attachment source for outgoing parts, chosen with the same precedence as the request:
        /// file name, then AttachmentBytes2 when no stream is set, then the stream.
        /// </summary>
        internal string AttachmentFileName { get; set; }
        internal string MultipartBoundary2 { get; set; }
        internal System.IO.Stream InputStream2 { get; set; }
        internal System.IO.Stream OutputStream { get; set; }
        internal System.IO.Stream AttachmentInputStream { get; set; }
        internal System.IO.Stream MultipartOutputStream2 { get; set; }
        internal byte[] InputBytes { get; set; }
        /// <summary>
        /// ResponseBytes2 is whatever SaveStreamData returns for the envelope.
        /// AttachmentResponseBytes2 is overwritten for every received attachment, so after
        /// ProcessReply it reflects the last one.
        /// </summary>
        internal byte[] ResponseBytes2 { get; set; }
        internal byte[] AttachmentBytes2 { get; set; }
        internal byte[] AttachmentResponseBytes2 { get; set; }
        /// <summary>
        /// Charset is appended to Content-Type and also used when the envelope is saved. An empty
        /// value leaves the charset parameter out of the header.
        /// </summary>
        internal string Charset { get; set; }
        internal string ContentType { get; set; }
        internal string SoapAction2 { get; set; }
        /// <summary>
        /// 1 or 2 fixes the SOAP version. 0 lets a parsed input or reply set it, and an envelope
        /// built while it is still 0 uses version 2.
        /// </summary>
        internal int SoapVersion2 { get; set; }
        internal bool UseSoapAction { get; set; }
        /// <summary>
        /// SkipInputProcessing sends the input bytes unchanged. SkipOutputParsing keeps no parsed
        /// reply and only looks for faults in small replies.
        /// </summary>
        internal bool SkipInputProcessing { get; set; }
        internal bool SkipOutputParsing { get; set; }
        /// <summary>
        /// Name and namespace of a wrapper element that WriteRequestToStream puts around plain XML
        /// input when the input root does not already match it.
        /// </summary>
        internal string RequestElementName { get; set; }
        internal string RequestNamespace { get; set; }
        internal string SoapPrefix { get; set; }
        /// <summary>
        /// Start-info and type parameters passed to the multipart/related post. An empty
        /// RelatedType falls back to ContentType or the version default.
        /// </summary>
        internal string RelatedStartInfo { get; set; }
        internal string RelatedType { get; set; }
        /// <summary>
        /// Metadata copied onto each outgoing attachment part. AttachmentFilename also receives
        /// each incoming part's file name just before the receive event fires, so a handler can
        /// read it.
        /// </summary>
        internal string AttachmentFilename { get; set; }
        internal string AttachmentContentDescription { get; set; }
        internal string AttachmentContentId { get; set; }
        internal string AttachmentContentType { get; set; }
        /// <summary>
        /// Shows how far the last reply got: 0 means not handled, 1 means the status was accepted,
        /// 2 means the XML loaded and 3 means it parsed as a SOAP message. ResponseType exposes
        /// this value.
        /// </summary>
        internal int ProcessingStage { get; set; }
        /// <summary>
        /// FResponseXMLDocument owns the parsed reply. FOperationResponseXMLElement points into
        /// that document, so every place that disposes the document also nulls the element. FFaults
        /// owns the fault objects it holds.
        /// </summary>
        internal SBXMLCore.TElXMLDOMDocument FResponseXMLDocument { get; set; }
        internal SBXMLCore.TElXMLDOMElement FOperationResponseXMLElement { get; set; }
        internal SBLists.ArrayList FFaults { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Returns every setting and result to its default: empty strings, null streams, empty
        /// arrays, utf-8, SOAPAction on and automatic version. Faults and the response document are
        /// disposed rather than just dropped, and FFaults must already exist because ClearFaults
        /// reads it.
        /// </summary>
        internal void ResetFields()
        {
            var self = this;
            InputFileName2 = "";
            OutputFileName2 = "";
            AttachmentFileName = "";
            MultipartBoundary2 = "";
            InputStream2 = null;
            OutputStream = null;
            AttachmentInputStream = null;
            MultipartOutputStream2 = null;
            InputBytes = ValueUtilities.EmptyBytes();
            ResponseBytes2 = ValueUtilities.EmptyBytes();
            AttachmentBytes2 = ValueUtilities.EmptyBytes();
            AttachmentResponseBytes2 = ValueUtilities.EmptyBytes();
            Charset = "utf-8";
            ContentType = "";
            SoapAction2 = "";
            SoapVersion2 = 0;
            UseSoapAction = true;
            SkipInputProcessing = false;
            SkipOutputParsing = false;
            RequestElementName = "";
            RequestNamespace = "";
            SoapPrefix = "";
            RelatedStartInfo = "";
            RelatedType = "";
            AttachmentFilename = "";
            AttachmentContentDescription = "";
            AttachmentContentId = "";
            AttachmentContentType = "";
            ProcessingStage = 0;
            self.ClearFaults();
            // The document is disposed through an object-typed ref and cast back, so the field
            // ends up null. The element that pointed into it is cleared next.
            object document = FResponseXMLDocument;
            ValueUtilities.DisposeAndNull(ref document); FResponseXMLDocument = (SBXMLCore.TElXMLDOMDocument)document;
            FOperationResponseXMLElement = null;
        }

        /// <summary>
        /// Clears only the outcome of the previous send (faults, parsed document, operation
        /// element, stage and received bytes) and keeps all request settings. Every send calls it
        /// first, because LoadFaults appends to FFaults and would otherwise mix faults from several
        /// replies.
        /// </summary>
        internal void ResetResponse()
        {
            var self = this;
            self.ClearFaults();
            object document = FResponseXMLDocument;
            ValueUtilities.DisposeAndNull(ref document); FResponseXMLDocument = (SBXMLCore.TElXMLDOMDocument)document;
            FOperationResponseXMLElement = null;
            ProcessingStage = 0;
            ResponseBytes2 = ValueUtilities.EmptyBytes();
            AttachmentResponseBytes2 = ValueUtilities.EmptyBytes();
        }

        /// <summary>
        /// Disposes each fault and then empties the list, so no disposed object stays reachable
        /// through FFaults or the fault getters.
        /// </summary>
        internal void ClearFaults()
        {
            SBXMLSOAPClient.TElXMLSOAPFault fault;
            int index;
            int last;
            // The do-while runs over 0..Count-1. With Count 3, last becomes 2 and then 3, so the
            // loop visits 0, 1 and 2. With Count 0, last is -1 and the loop is skipped.
            last = FFaults.Count - 1;
            index = 0;
            if (index <= last)
            {
                last += 1;
                do
                {
                    fault = FFaults[index] as SBXMLSOAPClient.TElXMLSOAPFault;
                    object toDispose = fault;
                    ValueUtilities.DisposeAndNull(ref toDispose); fault = (SBXMLSOAPClient.TElXMLSOAPFault)toDispose;
                    index += 1;
                }
                while (!(index == last));
            }
            FFaults.Clear();
        }

        /// <summary>
        /// Writes the request body into destination and rewinds it. Raw input is copied as is.
        /// Otherwise the input is parsed, kept if it is already a SOAP message, or wrapped in a new
        /// envelope, then saved in Charset. Streams and documents created here are disposed before
        /// it returns, and the caller's InputStream2 is left open.
        /// </summary>
        internal void WriteRequestToStream(System.IO.Stream destination)
        {
            var self = this;
            // Both checks run before any stream is opened, so a conflicting setup or a missing
            // file fails without side effects.
            if (!ValueUtilities.IsNullOrEmptyString(InputFileName2) && !(InputStream2 == null))
            {
                ValueUtilities.ThrowWithCode(ErrorCantAssignValueBoth, "Either input filename or input stream should be specified, but not both");
            }
            if (!ValueUtilities.IsNullOrEmptyString(InputFileName2) && !System.IO.File.Exists(InputFileName2))
            {
                ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The input file does not exist");
            }
            if (!ValueUtilities.IsNullOrEmptyString(OutputFileName2) && !(OutputStream == null))
            {
                ValueUtilities.ThrowWithCode(ErrorCantAssignValueBoth, "Either output filename or output stream should be specified, but not both");
            }
            System.IO.Stream source;
            // Precedence example: with InputFileName2 "req.xml" set, the file is read even if
            // InputBytes is filled. With no file and InputStream2 null, InputBytes is wrapped in a
            // memory stream.
            if (!ValueUtilities.IsNullOrEmptyString(InputFileName2))
            {
                source = StreamUtils.OpenReadStream(InputFileName2);
            }
            else if (InputStream2 == null)
            {
                source = StreamUtils.CreateMemoryStream(InputBytes);
            }
            else
            {
                source = InputStream2;
            }
            SBXMLCore.TElXMLDOMElement requestElement;
            SBXMLCore.TElXMLDOMNode node;
            try
            {
                if (SkipInputProcessing)
                {
                    // Raw mode copies the whole source from offset 0 to its full size. No SOAP
                    // version detection happens, so SoapVersion2 keeps its current value.
                    SBStreams.__Global.CopyStream(source, destination, 0, SBStreams.__Global.StreamSize(source), false);
                }
                else
                {
                    SBXMLCore.TElXMLDOMDocument inputDocument = new SBXMLCore.TElXMLDOMDocument();
                    SBXMLCore.TElXMLDOMDocument envelopeDocument = null;
                    SBXMLSOAP.TElXMLSOAPMessage message = new SBXMLSOAP.TElXMLSOAPMessage(null);
                    try
                    {
                        try
                        {
                            // A load failure is rethrown with a wrapping message, which stops the
                            // send before any connection work.
                            inputDocument.LoadFromStream(source);
                        }
                        catch (System.Exception ex) { StreamUtils.ThrowWithMessage(ex, "Failed to load the file"); }
                        var needsEnvelope = false;
                        try
                        {
                            // If the input already parses as a SOAP message it is sent unchanged.
                            // Its version is adopted only when SoapVersion2 is 0, so an explicit 1
                            // or 2 is never overridden here.
                            message.LoadFromXML(inputDocument);
                            if (SoapVersion2 == 0)
                            {
                                if (message.SOAPVersion == 1)
                                {
                                    SoapVersion2 = 1;
                                }
                                else if (message.SOAPVersion == 2)
                                {
                                    SoapVersion2 = 2;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // Any failure to read the input as an envelope is taken to mean plain
                            // XML that needs wrapping. The error itself is discarded.
                            needsEnvelope = true;
                        }
                        if (needsEnvelope)
                        {
                            envelopeDocument = new SBXMLCore.TElXMLDOMDocument();
                            short version;
                            // Only an explicit 1 gives a version 1 envelope. Both 2 and 0
                            // (automatic) give version 2.
                            if (SoapVersion2 == 1)
                            {
                                version = (short)1;
                            }
                            else
                            {
                                version = (short)2;
                            }
                            string prefix;
                            prefix = SoapPrefix;
                            int prefixLength;
                            // A null prefix counts as empty, so CreateEnvelope is called without a
                            // prefix and the message uses its own default.
                            if (prefix != null)
                            {
                                prefixLength = prefix.Length;
                            }
                            else
                            {
                                prefixLength = 0;
                            }
                            if (prefixLength > 0)
                            {
                                message.CreateEnvelope(envelopeDocument, version, SoapPrefix);
                            }
                            else
                            {
                                message.CreateEnvelope(envelopeDocument, version);
                            }
                            message.Envelope.CreateBody();
                            // encodingStyle is set on the Body in the envelope's own namespace, so
                            // it follows the version just chosen.
                            message.Envelope.Body.XMLElement.SetAttributeNS(message.Envelope.XMLElement.NamespaceURI, "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");
                            // Wrapping example: with RequestElementName "ns:GetPrice" and an input
                            // root named Item, "Item" differs from "GetPrice", so a GetPrice
                            // element is built around the input. An input whose root is already
                            // GetPrice in RequestNamespace is cloned directly.
                            if (!ValueUtilities.IsNullOrEmptyString(RequestElementName) && (inputDocument.DocumentElement.LocalName != SBXMLCore.__Global.XMLGetLocalName(RequestElementName) || inputDocument.DocumentElement.NamespaceURI != RequestNamespace))
                            {
                                requestElement = envelopeDocument.CreateElementNS(RequestNamespace, RequestElementName);
                                // Every top-level node of the input document, not just the root
                                // element, is cloned into the wrapper.
                                for (node = inputDocument.FirstChild; StreamUtils.IsNotNull(node); node = node.NextSibling)
                                {
                                    requestElement.AppendChild(node.CloneNode(true, envelopeDocument));
                                }
                            }
                            else
                            {
                                requestElement = (SBXMLCore.TElXMLDOMElement)inputDocument.DocumentElement.CloneNode(true, envelopeDocument);
                            }
                            message.Envelope.Body.XMLElement.AppendChild(requestElement);
                            // Reloads the Body entries so the message sees the element appended to
                            // the DOM.
                            message.Envelope.Body.ReloadEntries();
                            // The input document is disposed and the envelope takes its place.
                            // Nulling envelopeDocument stops the finally block from disposing the
                            // same document twice.
                            object oldDocument = inputDocument;
                            ValueUtilities.DisposeAndNull(ref oldDocument); inputDocument = (SBXMLCore.TElXMLDOMDocument)oldDocument;
                            inputDocument = envelopeDocument;
                            envelopeDocument = null;
                        }
                        // Intercept hooks get the message and the final document before it is
                        // serialized, so a handler can still change what is sent.
                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.PrepareMessage.SOAPMessage", message);
                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.PrepareMessage.XMLDocument", inputDocument);
                        inputDocument.SaveToStream(destination, 0, Charset);
                    }
                    finally
                    {
                        // Runs on success and failure alike. envelopeDocument is null unless
                        // building the envelope failed partway.
                        object toDispose = message;
                        ValueUtilities.DisposeAndNull(ref toDispose); message = (SBXMLSOAP.TElXMLSOAPMessage)toDispose;
                        toDispose = inputDocument;
                        ValueUtilities.DisposeAndNull(ref toDispose); inputDocument = (SBXMLCore.TElXMLDOMDocument)toDispose;
                        toDispose = envelopeDocument;
                        ValueUtilities.DisposeAndNull(ref toDispose); envelopeDocument = (SBXMLCore.TElXMLDOMDocument)toDispose;
                    }
                }
            }
            finally
            {
                // Only streams opened or created here are disposed. The caller's InputStream2
                // stays open and is not rewound.
                if (source != InputStream2)
                {
                    object toDispose = source;
                    ValueUtilities.DisposeAndNull(ref toDispose); source = (System.IO.Stream)toDispose;
                }
            }
            // Rewinds destination so the post reads the request from its start.
            destination.Position = 0;
        }

        /// <summary>
        /// Sets the request Content-Type, and for version 1 the SOAPAction header, from
        /// ContentType, Charset, UseSoapAction and SoapVersion2. Any version other than 1,
        /// including 0, takes the SOAP 1.2 style branch.
        /// </summary>
        internal void ApplyContentType()
        {
            string contentType;
            if (SoapVersion2 == 1)
            {
                if (!ValueUtilities.IsNullOrEmptyString(ContentType))
                {
                    contentType = ContentType;
                }
                else
                {
                    contentType = "text/xml";
                }
                if (!ValueUtilities.IsNullOrEmptyString(Charset))
                {
                    contentType = contentType + "; charset=" + Charset;
                }
                FClient.RequestParameters.ContentType = contentType;
                if (UseSoapAction)
                {
                    // The header is written even when SoapAction2 is empty, giving an empty
                    // SOAPAction value.
                    SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(FClient.RequestParameters.CustomHeaders, "SOAPAction", SoapAction2);
                }
            }
            else
            {
                if (!ValueUtilities.IsNullOrEmptyString(ContentType))
                {
                    contentType = ContentType;
                }
                else
                {
                    contentType = "application/soap+xml";
                }
                if (!ValueUtilities.IsNullOrEmptyString(Charset))
                {
                    contentType = contentType + "; charset=" + Charset;
                }
                if (UseSoapAction)
                {
                    // Example: with Charset "utf-8" and SoapAction2 "Op", the header becomes
                    // application/soap+xml; charset=utf-8; action="Op".
                    contentType = contentType + "; action=\"" + SoapAction2 + "\"";
                }
                FClient.RequestParameters.ContentType = contentType;
            }
        }

        /// <summary>
        /// Handles the reply after a post. It picks the envelope (the first multipart part or the
        /// whole body), saves it and any attachments, and checks the status. It then either probes
        /// small replies for faults or fully parses the reply into FResponseXMLDocument, the
        /// operation element or FFaults. Parse errors are swallowed and leave ProcessingStage
        /// showing how far parsing got. A SOAP fault is raised as an exception at the end.
        /// </summary>
        internal void ProcessReply()
        {
            var self = this;
            System.IO.Stream response;
            SBXMLCore.TElXMLDOMDocument document;
            SBXMLSOAP.TElXMLSOAPMessage message;
            SBHTTPSCommon.TElHTTPMultipartReaderList parts;
            int statusCode;
            bool isMultipart;
            var isFault = false;
            parts = null;
            isMultipart = FClient.IsResponseMultipart;
            if (isMultipart)
            {
                try
                {
                    parts = FClient.MultipartResponse;
                    // The first part must exist and must not itself be multipart, since it is read
                    // as the SOAP envelope.
                    if (parts.Count < 1 || parts.get_ValuesByIndex(0).IsMultipart)
                    {
                        throw new SBHTTPSCommon.EElHTTPSContentError("This format is not supported. Please use MultipartResponse property instead.");
                    }
                }
                catch (System.Exception)
                {
                    // Before rethrowing, the raw reply is still saved, so ResponseBytes and the
                    // output file hold what arrived.
                    ResponseBytes2 = StreamUtils.SaveStreamData(FClient.OutputStream, OutputFileName2, OutputStream, TempPath);
                    throw;
                }
                // The first part is copied into a memory stream that this method owns and disposes
                // in its finally block.
                response = StreamUtils.CreateMemoryStream(parts.get_ValuesByIndex(0).Content);
            }
            else
            {
                // In the plain case this is the stream SendMessage bound to the client. The caller
                // disposes it, so the finally block leaves it alone.
                response = FClient.OutputStream;
            }
            int index;
            int last;
            try
            {
                ResponseBytes2 = StreamUtils.SaveStreamData(response, OutputFileName2, OutputStream, TempPath);
                if (isMultipart)
                {
                    // Attachments are parts 1..Count-1. With three parts the loop handles indexes
                    // 1 and 2. With a single part it is skipped.
                    last = parts.Count - 1;
                    index = 1;
                    if (index <= last)
                    {
                        last += 1;
                        do
                        {
                            // The file name is set before the event, so a handler can read
                            // AttachmentFilename and change MultipartBoundary2 or
                            // MultipartOutputStream2 before this part is saved.
                            AttachmentFilename = parts.get_ValuesByIndex(index).FileName;
                            self.NotifyBeforeReceiveAttachment();
                            AttachmentResponseBytes2 = StreamUtils.SaveBytesData(parts.get_ValuesByIndex(index).Content, MultipartBoundary2, MultipartOutputStream2, TempPath);
                            index += 1;
                        }
                        while (!(index == last));
                    }
                }
                statusCode = FClient.ServerStatusCode;
                // Only 2xx and 5xx are accepted. For example, 404 throws here, while 500 passes on
                // as a probable SOAP fault.
                if (statusCode < 200 || (statusCode > 299 && statusCode < 500) || statusCode > 599)
                {
                    ValueUtilities.ThrowFormattedWithCode(ErrorUnexpectedStatusCode, "Unexpected HTTP status code: {0}", new object[] { statusCode });
                }
                if (statusCode >= 500)
                {
                    isFault = true;
                }
                // Stage 1 is set before any parsing, so a reply that later fails to parse still
                // reports that its status was accepted.
                ProcessingStage = 1;
                if (SkipOutputParsing)
                {
                    // Only replies under 16384 bytes are probed for faults. A larger reply in this
                    // mode raises a failure only when the status was 5xx.
                    if (SBStreams.__Global.StreamSize(response) < 16384)
                    {
                        try
                        {
                            document = new SBXMLCore.TElXMLDOMDocument();
                            try
                            {
                                response.Position = 0;
                                document.LoadFromStream(response);
                                message = new SBXMLSOAP.TElXMLSOAPMessage(null);
                                try
                                {
                                    message.LoadFromXML(document);
                                    this.DetectSoapVersion(message);
                                    if (!isFault)
                                    {
                                        isFault = IsFaultMessage(message);
                                    }
                                    if (isFault)
                                    {
                                        LoadFaults(message);
                                    }
                                }
                                finally
                                {
                                    object toDispose = message;
                                    ValueUtilities.DisposeAndNull(ref toDispose); message = (SBXMLSOAP.TElXMLSOAPMessage)toDispose;
                                }
                            }
                            finally
                            {
                                object toDispose = document;
                                ValueUtilities.DisposeAndNull(ref toDispose); document = (SBXMLCore.TElXMLDOMDocument)toDispose;
                            }
                        }
                        catch (System.Exception) { }
                    }
                    if (isFault)
                    {
                        self.RaiseSoapFailure();
                    }
                    // Skip mode keeps no document, so the operation getters return empty strings
                    // afterwards.
                    return;
                }
                FResponseXMLDocument = new SBXMLCore.TElXMLDOMDocument();
                try
                {
                    response.Position = 0;
                    FResponseXMLDocument.LoadFromStream(response);
                    // Stage 2 means the XML loaded. Stage 3 below means it also parsed as a SOAP
                    // message.
                    ProcessingStage = 2;
                    this.RaiseIntercept(CustomDataEvent, "SOAPClient.ProcessReply.XMLDocument", FResponseXMLDocument);
                    message = new SBXMLSOAP.TElXMLSOAPMessage(null);
                    try
                    {
                        message.LoadFromXML(FResponseXMLDocument);
                        ProcessingStage = 3;
                        this.DetectSoapVersion(message);
                        if (!isFault)
                        {
                            isFault = this.IsFaultMessage(message);
                        }
                        // A fault reply fills FFaults. Otherwise the first Body entry becomes the
                        // operation result, and an empty Body leaves it null.
                        if (isFault)
                        {
                            this.LoadFaults(message);
                        }
                        else if (message.Envelope.Body.EntryCount > 0)
                        {
                            FOperationResponseXMLElement = message.Envelope.Body[0].XMLElement;
                        }
                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.ProcessReply.SOAPMessage", message);
                    }
                    finally
                    {
                        object toDispose = message;
                        ValueUtilities.DisposeAndNull(ref toDispose); message = (SBXMLSOAP.TElXMLSOAPMessage)toDispose;
                    }
                }
                catch (System.Exception)
                {
                    object toDispose = FResponseXMLDocument;
                    ValueUtilities.DisposeAndNull(ref toDispose); FResponseXMLDocument = (SBXMLCore.TElXMLDOMDocument)toDispose;
                    FOperationResponseXMLElement = null;
                }
                // Raised outside the inner try so the failure reaches the caller instead of being
                // swallowed by the catch above.
                if (isFault)
                {
                    self.RaiseSoapFailure();
                }
            }
            finally
            {
                if (isMultipart)
                {
                    object toDispose = response;
                    ValueUtilities.DisposeAndNull(ref toDispose); response = (System.IO.Stream)toDispose;
                }
            }
        }

        /// <summary>
        /// Fires the receive event only when a sink was accepted by SetEventSink. The sink is cast
        /// back to IAttachmentEvents for the call.
        /// </summary>
        internal void NotifyBeforeReceiveAttachment()
        {
            if (EventSink != null)
            {
                (((object)EventSink) as IAttachmentEvents).FireBeforeReceiveAttachment();
            }
        }

        /// <summary>
        /// Asks the sink whether the current attachment is the last one. The flag starts as true
        /// and the sink may set it to false to request another pass. With no sink the result is
        /// true, so exactly one attachment is sent.
        /// </summary>
        internal bool NotifyBeforeSendAttachment()
        {
            bool[] lastFlag;
            bool result = true;
            if (EventSink != null)
            {
                lastFlag = ValueUtilities.PackBool(true);
                (((object)EventSink) as IAttachmentEvents).FireBeforeSendAttachment(lastFlag);
                result = ValueUtilities.UnpackBool(lastFlag);
            }
            return result;
        }

        /// <summary>
        /// Reads fault data for config names. "FaultCount" returns the list size, and other names
        /// select a field of one fault by an optional bracket index that defaults to 0.
        /// </summary>
        internal string GetFaultProperty(string name)
        {
            string result = default;
            try
            {
                if (ValueUtilities.EqualsIgnoreCase(name, "FaultCount"))
                {
                    result = GetConverter().FormatLong(FFaults.Count);
                    return result;
                }
                string baseName;
                int index;
                // Example: "FaultString[2]" gives the base name "FaultString" and index 2. A plain
                // "FaultCode" uses index 0.
                if (ValueUtilities.HasBracketIndex(name))
                {
                    baseName = ValueUtilities.ExtractBaseName(name);
                    index = ValueUtilities.ExtractBracketInt(name);
                }
                else
                {
                    baseName = name;
                    index = 0;
                }
                // The bound check also applies to unindexed names, so reading "FaultCode" with no
                // faults throws instead of returning empty.
                if (index < 0 || index >= FFaults.Count)
                {
                    ValueUtilities.ThrowWithCode(ErrorInvalidPropValue, "Property index out of bound");
                }
                SBXMLSOAPClient.TElXMLSOAPFault fault = FFaults[index] as SBXMLSOAPClient.TElXMLSOAPFault;
                if (ValueUtilities.EqualsIgnoreCase(baseName, "FaultXML"))
                {
                    // Each value passes through StringToXMLString before formatting. This differs
                    // from the FaultCode and similar properties, which return the raw fault
                    // strings.
                    result = GetConverter().FormatString(SBXMLUtils.__Global.StringToXMLString(fault.XMLElement.OuterXML));
                }
                else if (ValueUtilities.EqualsIgnoreCase(baseName, "FaultActor"))
                {
                    result = GetConverter().FormatString(SBXMLUtils.__Global.StringToXMLString(fault.FaultActor));
                }
                else if (ValueUtilities.EqualsIgnoreCase(baseName, "FaultCode"))
                {
                    result = GetConverter().FormatString(SBXMLUtils.__Global.StringToXMLString(fault.FaultCode));
                }
                else if (ValueUtilities.EqualsIgnoreCase(baseName, "FaultDetail"))
                {
                    result = GetConverter().FormatString(SBXMLUtils.__Global.StringToXMLString(fault.Detail));
                }
                else if (ValueUtilities.EqualsIgnoreCase(baseName, "FaultString"))
                {
                    result = GetConverter().FormatString(SBXMLUtils.__Global.StringToXMLString(fault.FaultString));
                }
                else
                {
                    ValueUtilities.ThrowError("Unknown config property name: " + name);
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                StreamUtils.ThrowWithCode(ex, ErrorInvalidPropValue, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// A sink is stored only if it implements IAttachmentEvents. Otherwise EventSink keeps its
        /// current value. The stored reference is cast to IHttpClientEvents for the base class.
        /// </summary>
        protected internal override void SetEventSink(object sink, object context)
        {
            if (sink is IAttachmentEvents)
            {
                EventSink = (object)((IAttachmentEvents)sink) as IHttpClientEvents;
            }
        }

        protected internal override void SetupClientEvents()
        {
            base.SetupClientEvents();
        }

        #region Properties
        #region Public
        /// <summary>
        /// Plain accessor pairs over the internal fields. The wrapper properties further down call
        /// these methods and add no checks of their own.
        /// </summary>
        public string GetInputFileName()
        {
            string result = InputFileName2;
            return result;
        }

        public void SetInputFileName(string value)
        {
            InputFileName2 = value;
        }

        public string GetOutputFileName()
        {
            string result = OutputFileName2;
            return result;
        }

        public void SetOutputFileName(string value)
        {
            OutputFileName2 = value;
        }

        public string GetAttachmentFileName()
        {
            string result = AttachmentFileName;
            return result;
        }

        public void SetAttachmentFileName(string value)
        {
            AttachmentFileName = value;
        }

        public string GetMultipartBoundary()
        {
            string result = MultipartBoundary2;
            return result;
        }

        public void SetMultipartBoundary(string value)
        {
            MultipartBoundary2 = value;
        }

        public System.IO.Stream GetInputStream()
        {
            System.IO.Stream result = InputStream2;
            return result;
        }

        public void SetInputStream(System.IO.Stream value)
        {
            InputStream2 = value;
        }

        public System.IO.Stream GetOutputStream()
        {
            System.IO.Stream result = OutputStream;
            return result;
        }

        public void SetOutputStream(System.IO.Stream value)
        {
            OutputStream = value;
        }

        public System.IO.Stream GetAttachmentInputStream()
        {
            System.IO.Stream result = AttachmentInputStream;
            return result;
        }

        public void SetAttachmentInputStream(System.IO.Stream value)
        {
            AttachmentInputStream = value;
        }

        public System.IO.Stream GetMultipartOutputStream()
        {
            System.IO.Stream result = MultipartOutputStream2;
            return result;
        }

        public void SetMultipartOutputStream(System.IO.Stream value)
        {
            MultipartOutputStream2 = value;
        }

        public byte[] GetInputBytes()
        {
            byte[] result = InputBytes;
            return result;
        }

        /// <summary>
        /// The stored array is whatever CloneBytes returns, while GetInputBytes hands back the
        /// stored array itself.
        /// </summary>
        public void SetInputBytes(byte[] value)
        {
            InputBytes = ValueUtilities.CloneBytes(value);
        }

        /// <summary>
        /// Filled only by ProcessReply and cleared by ResetResponse. There is no setter.
        /// </summary>
        public byte[] GetResponseBytes()
        {
            byte[] result = ResponseBytes2;
            return result;
        }

        public byte[] GetAttachmentBytes()
        {
            byte[] result = AttachmentBytes2;
            return result;
        }

        public void SetAttachmentBytes(byte[] value)
        {
            AttachmentBytes2 = ValueUtilities.CloneBytes(value);
        }

        public byte[] GetAttachmentResponseBytes()
        {
            byte[] result = AttachmentResponseBytes2;
            return result;
        }

        public string GetCharset()
        {
            string result = Charset;
            return result;
        }

        public void SetCharset(string value)
        {
            Charset = value;
        }

        public string GetContentType()
        {
            string result = ContentType;
            return result;
        }

        public void SetContentType(string value)
        {
            ContentType = value;
        }

        public string GetSoapAction()
        {
            string result = SoapAction2;
            return result;
        }

        public void SetSoapAction(string value)
        {
            SoapAction2 = value;
        }

        public int GetSoapVersion()
        {
            int result = SoapVersion2;
            return result;
        }

        /// <summary>
        /// Any value other than 1 or 2 becomes 0 (automatic). For example, 3 or -1 both store 0.
        /// </summary>
        public void SetSoapVersion([LabelAttribute("SOAPProtocolVersion")] int value)
        {
            if (value != 1 && value != 2)
            {
                SoapVersion2 = 0;
            }
            else
            {
                SoapVersion2 = value;
            }
        }

        public string GetRequestElementName()
        {
            string result = RequestElementName;
            return result;
        }

        public void SetRequestElementName(string value)
        {
            RequestElementName = value;
        }

        public string GetRequestNamespace()
        {
            string result = RequestNamespace;
            return result;
        }

        public void SetRequestNamespace(string value)
        {
            RequestNamespace = value;
        }

        /// <summary>
        /// The operation getters return empty strings unless a reply was fully parsed and its first
        /// Body entry was not a fault.
        /// </summary>
        public string GetOperationName()
        {
            string result;
            if (StreamUtils.IsNotNull(FOperationResponseXMLElement) && StreamUtils.IsNotNull(FResponseXMLDocument))
            {
                result = SBXMLUtils.__Global.XMLStringToString(FOperationResponseXMLElement.LocalName);
            }
            else
            {
                result = "";
            }
            return result;
        }

        public string GetOperationNamespace()
        {
            string result;
            if (StreamUtils.IsNotNull(FOperationResponseXMLElement) && StreamUtils.IsNotNull(FResponseXMLDocument))
            {
                result = SBXMLUtils.__Global.XMLStringToString(FOperationResponseXMLElement.NamespaceURI);
            }
            else
            {
                result = "";
            }
            return result;
        }

        public string GetOperationXml()
        {
            string result;
            if (StreamUtils.IsNotNull(FOperationResponseXMLElement) && StreamUtils.IsNotNull(FResponseXMLDocument))
            {
                result = SBXMLUtils.__Global.XMLStringToString(FOperationResponseXMLElement.OuterXML);
            }
            else
            {
                result = "";
            }
            return result;
        }

        public string GetOperationText()
        {
            string result;
            if (StreamUtils.IsNotNull(FOperationResponseXMLElement) && StreamUtils.IsNotNull(FResponseXMLDocument))
            {
                result = SBXMLUtils.__Global.XMLStringToString(FOperationResponseXMLElement.TextContent);
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Returns ProcessingStage, a value from 0 to 3 as described at the field.
        /// </summary>
        public int GetResponseType()
        {
            int result = ProcessingStage;
            return result;
        }

        /// <summary>
        /// These fault getters read only the first fault and return "" when the list is empty.
        /// Indexed access goes through the "Fault..." config names.
        /// </summary>
        public string GetFaultActor()
        {
            string result;
            if (FFaults.Count > 0)
            {
                result = (FFaults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultActor;
            }
            else
            {
                result = "";
            }
            return result;
        }

        public string GetFaultCode()
        {
            string result;
            if (FFaults.Count > 0)
            {
                result = (FFaults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultCode;
            }
            else
            {
                result = "";
            }
            return result;
        }

        public string GetFaultDetail()
        {
            string result;
            if (FFaults.Count > 0)
            {
                result = (FFaults[0] as SBXMLSOAPClient.TElXMLSOAPFault).Detail;
            }
            else
            {
                result = "";
            }
            return result;
        }

        public string GetFaultString()
        {
            string result;
            if (FFaults.Count > 0)
            {
                result = (FFaults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultString;
            }
            else
            {
                result = "";
            }
            return result;
        }
        #endregion
        #endregion

        /// <summary>
        /// Config names are matched without regard to case. Names not handled here go to the base
        /// class, except any name starting with "Fault", which GetFaultProperty handles and which
        /// throws if unknown.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            var self = this;
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "UseSOAPAction"))
            {
                result = GetConverter().FormatBool(UseSoapAction);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SOAPPrefix"))
            {
                result = GetConverter().FormatString(SoapPrefix);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SkipInputProcessing"))
            {
                result = GetConverter().FormatBool(SkipInputProcessing);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SkipOutputParsing"))
            {
                result = GetConverter().FormatBool(SkipOutputParsing);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedStartInfo"))
            {
                result = GetConverter().FormatString(RelatedStartInfo);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedType"))
            {
                result = GetConverter().FormatString(RelatedType);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentFilename"))
            {
                result = GetConverter().FormatString(AttachmentFilename);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentContentDescription"))
            {
                result = GetConverter().FormatString(AttachmentContentDescription);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentContentId"))
            {
                result = GetConverter().FormatString(AttachmentContentId);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentContentType"))
            {
                result = GetConverter().FormatString(AttachmentContentType);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "Fault", true))
            {
                result = self.GetFaultProperty(name);
            }
            else
            {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// Boolean entries parse through ParseBoolValue and text entries through FormatRaw. There
        /// is no "Fault" branch here, so fault entries can only be read.
        /// </summary>
        protected internal override void SetConfig(string name, string value)
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "UseSOAPAction"))
            {
                UseSoapAction = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SOAPPrefix"))
            {
                SoapPrefix = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SkipInputProcessing"))
            {
                SkipInputProcessing = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "SkipOutputParsing"))
            {
                SkipOutputParsing = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedStartInfo"))
            {
                RelatedStartInfo = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedType"))
            {
                RelatedType = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentFilename"))
            {
                AttachmentFilename = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentContentDescription"))
            {
                AttachmentContentDescription = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentContentId"))
            {
                AttachmentContentId = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "AttachmentContentType"))
            {
                AttachmentContentType = GetConverter().FormatRaw(value);
            }
            else
            {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// The base state is cleared first, then every SOAP setting and result is reset.
        /// </summary>
        protected internal override void ClearState()
        {
            var self = this;
            base.ClearState();
            self.ResetFields();
        }

        /// <summary>
        /// FFaults must be created before ResetFields, because ResetFields calls ClearFaults, which
        /// reads FFaults.Count.
        /// </summary>
        public SoapClient(object owner, object context) : base(owner, context)
        {
            var self = this;
            FResponseXMLDocument = null;
            FOperationResponseXMLElement = null;
            FFaults = new SBLists.ArrayList();
            self.ResetFields();
        }

        /// <summary>
        /// Faults are disposed individually before the list itself, then the response document is
        /// released and the element pointing into it is dropped, before base cleanup runs.
        /// </summary>
        public override void DisposeManaged()
        {
            var self = this;
            self.ClearFaults();
            object toDispose = FFaults;
            ValueUtilities.DisposeAndNull(ref toDispose); FFaults = (SBLists.ArrayList)toDispose;
            toDispose = FResponseXMLDocument;
            ValueUtilities.DisposeAndNull(ref toDispose); FResponseXMLDocument = (SBXMLCore.TElXMLDOMDocument)toDispose;
            FOperationResponseXMLElement = null;
            base.DisposeManaged();
        }

        #region ComponentFactory
        /// <summary>
        /// Factory for this component. Its single Instance also serves as the value converter that
        /// GetConverter returns.
        /// </summary>
        public class ComponentFactory : SecureHttpClient.ClientFactory
        {
            /// <summary>
            /// Created once in the static constructor and shared by RegisterClass, UnregisterClass
            /// and GetConverter.
            /// </summary>
            public static readonly SoapClient.ComponentFactory Instance;
            protected internal ComponentFactory() : base()
            {
            }
            static ComponentFactory()
            {
                Instance = new SoapClient.ComponentFactory();
            }
            #region Methods
            #region Public
            public override System.Type GetComponentType()
            {
                return typeof(SoapClient);
            }

            public override object CreateComponent(object owner, object context)
            {
                return new SoapClient(owner, context);
            }

            /// <summary>
            /// Open2 and Close2 call RegisterWith and UnregisterFrom, which open or close the base
            /// client factory's shared helper.
            /// </summary>
            public override void Open2()
            {
                SoapClient.RegisterWith(this);
            }

            public override void Close2()
            {
                SoapClient.UnregisterFrom(this);
            }
            #endregion

            #endregion

        }
        #endregion
        #region Methods
        #region Public
        public static void RegisterClass()
        {
            RegisterWith(SoapClient.ComponentFactory.Instance);
        }

        public static void UnregisterClass()
        {
            UnregisterFrom(SoapClient.ComponentFactory.Instance);
        }

        /// <summary>
        /// Sends the configured input as one SOAP request and processes the reply into the result
        /// fields. Errors other than the component's own are rethrown with "Failed to send the
        /// message".
        /// </summary>
        [MethodInfoAttribute("SendMessage")]
        public void SendMessage(string url)
        {
            var self = this;
            // The previous outcome is cleared before the URL check, so even a rejected call leaves
            // no stale results.
            self.ResetResponse();
            if (ValueUtilities.IsNullOrEmptyString(url))
            {
                ValueUtilities.ThrowWithCode(ErrorCantAssignValue, "The URL is empty");
            }
            try
            {
                System.IO.Stream request = new System.IO.MemoryStream();
                System.IO.Stream response;
                try
                {
                    // The request is fully built before BeginSession, so input errors surface
                    // before the session is begun.
                    self.WriteRequestToStream(request);
                    self.BeginSession();
                    response = new System.IO.MemoryStream();
                    try
                    {
                        // The reply goes into a memory stream owned by this call. ProcessReply
                        // copies what it needs out of it into fields and files.
                        FClient.OutputStream = response;
                        self.ApplyContentType();

                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.BeforeSendMessage.HTTPSClient", FClient);
                        FClient.Post(url, request, false);
                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.AfterSendMessage.HTTPSClient", FClient);
                        self.ProcessReply();
                    }
                    finally
                    {
                        // The cleanup order is StartSession, then close the connection, unbind the
                        // output stream and dispose it. This runs even when the post or
                        // ProcessReply throws.
                        self.StartSession();
                        FClient.Close(true);
                        FClient.OutputStream = null;
                        object toDispose = response;
                        ValueUtilities.DisposeAndNull(ref toDispose); response = (System.IO.Stream)toDispose;
                    }
                }
                finally
                {
                    object toDispose = request;
                    ValueUtilities.DisposeAndNull(ref toDispose); request = (System.IO.Stream)toDispose;
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                StreamUtils.ThrowWithMessage(ex, "Failed to send the message");
            }
        }

        /// <summary>
        /// Posts a multipart/related request. The envelope is the root part with Content-ID
        /// startContentId, and one or more attachment parts are gathered through
        /// NotifyBeforeSendAttachment. The reply is processed as in SendMessage.
        /// </summary>
        [MethodInfoAttribute("SendMessageWithAttachments")]
        public void SendMessageWithAttachments(string url, string startContentId)
        {
            var self = this;
            self.ResetResponse();
            if (ValueUtilities.IsNullOrEmptyString(url))
            {
                ValueUtilities.ThrowWithCode(ErrorCantAssignValue, "The URL is empty");
            }
            try
            {
                System.IO.Stream request = default, response = default, attachment = default;
                SBHTTPSCommon.TElHTTPMultipartWriterList parts = new SBHTTPSCommon.TElHTTPMultipartWriterList();
                request = new System.IO.MemoryStream();
                try
                {
                    self.WriteRequestToStream(request);
                    // Fallback order for the related type: RelatedType, then ContentType, then the
                    // version default. Version 0 gets application/soap+xml here as well.
                    string relatedType = RelatedType;
                    if (ValueUtilities.IsNullOrEmptyString(relatedType))
                    {
                        if (!ValueUtilities.IsNullOrEmptyString(ContentType))
                        {
                            relatedType = ContentType;
                        }
                        else if (SoapVersion2 == 1)
                        {
                            relatedType = "text/xml";
                        }
                        else
                        {
                            relatedType = "application/soap+xml";
                        }
                    }
                    SBHTTPSCommon.TElHTTPMultipartWriterPart rootPart = new SBHTTPSCommon.TElHTTPMultipartWriterPart();
                    parts.Insert(0, rootPart);
                    rootPart.ContentID = startContentId;
                    // The envelope part's content type is set first (read before, it was empty or the previous multipart/related).
                    self.ApplyContentType();
                    rootPart.ContentType = FClient.RequestParameters.ContentType;
                    rootPart.ContentTransferEncoding = "8bit";
                    rootPart.Stream = request;
                    // CloseStream is false because request is disposed by this method's own
                    // finally block.
                    rootPart.CloseStream = false;
                    SBHTTPSCommon.TElHTTPMultipartWriterPart attachmentPart;
                    int partIndex;
                    // Each pass fires the send event, so a handler can set AttachmentFileName,
                    // stream, bytes and metadata for the next part. The loop ends when the handler
                    // leaves the last flag true.
                    while (true)
                    {
                        var isLast = self.NotifyBeforeSendAttachment();
                        if (!ValueUtilities.IsNullOrEmptyString(AttachmentFileName) && !(AttachmentInputStream == null))
                        {
                            ValueUtilities.ThrowWithCode(ErrorCantAssignValueBoth, "Either input filename or input stream should be specified, but not both");
                        }
                        if (!ValueUtilities.IsNullOrEmptyString(AttachmentFileName) && !System.IO.File.Exists(AttachmentFileName))
                        {
                            ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The input file does not exist");
                        }
                        if (!ValueUtilities.IsNullOrEmptyString(AttachmentFileName))
                        {
                            attachment = StreamUtils.OpenReadStream(AttachmentFileName);
                        }
                        else if (AttachmentInputStream == null)
                        {
                            attachment = StreamUtils.CreateMemoryStream(AttachmentBytes2);
                        }
                        else
                        {
                            attachment = AttachmentInputStream;
                        }
                        // Rewinds the source before adding it, which requires a seekable stream,
                        // including the caller's AttachmentInputStream.
                        attachment.Position = 0;
                        // The final argument is true only for streams opened here, not for the
                        // caller's AttachmentInputStream. The part list is disposed in the finally
                        // block below.
                        partIndex = parts.AddContentStream(AttachmentContentId, AttachmentContentType, attachment, !(attachment == AttachmentInputStream));
                        attachmentPart = parts[partIndex];
                        attachmentPart.Filename = AttachmentFilename;
                        attachmentPart.ContentDescription = AttachmentContentDescription;
                        if (isLast)
                        {
                            break;
                        }
                    }
                    self.BeginSession();
                    response = new System.IO.MemoryStream();
                    try
                    {
                        FClient.OutputStream = response;
                        // ApplyContentType runs again after BeginSession and after the output
                        // stream is bound, right before the post, so the client carries the
                        // version-specific headers when the request goes out.
                        self.ApplyContentType();
                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient", FClient);
                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList", parts);
                        // The related parameters come from startContentId, RelatedStartInfo and
                        // the related type worked out above.
                        FClient.PostMultipart(url, SBHTTPSCommon.TSBHTTPMultipartMode.hmpRelated, startContentId, RelatedStartInfo, relatedType, parts);
                        self.RaiseIntercept(CustomDataEvent, "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient", FClient);
                        self.ProcessReply();
                    }
                    finally
                    {
                        self.StartSession();
                        FClient.Close(true);
                        FClient.OutputStream = null;
                        object toDispose = response;
                        ValueUtilities.DisposeAndNull(ref toDispose); response = (System.IO.Stream)toDispose;
                    }
                }
                finally
                {
                    // Disposes the request and then the part list, on both success and failure.
                    object toDispose = request;
                    ValueUtilities.DisposeAndNull(ref toDispose); request = (System.IO.Stream)toDispose;
                    toDispose = parts;
                    ValueUtilities.DisposeAndNull(ref toDispose); parts = (SBHTTPSCommon.TElHTTPMultipartWriterList)toDispose;
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                StreamUtils.ThrowWithMessage(ex, "Failed to send the message");
            }
        }

        /// <summary>
        /// Public properties that only forward to the Get/Set methods above.
        /// </summary>
        public string InputFileName
        {
            get
            {
                var self = this;
                return self.GetInputFileName();
            }
            set
            {
                var self = this;
                self.SetInputFileName(value);
            }
        }

        public string OutputFileName
        {
            get
            {
                var self = this;
                return self.GetOutputFileName();
            }
            set
            {
                var self = this;
                self.SetOutputFileName(value);
            }
        }

        public string AttachmentFileName2
        {
            get
            {
                var self = this;
                return self.GetAttachmentFileName();
            }
            set
            {
                var self = this;
                self.SetAttachmentFileName(value);
            }
        }

        public string MultipartBoundary
        {
            get
            {
                var self = this;
                return self.GetMultipartBoundary();
            }
            set
            {
                var self = this;
                self.SetMultipartBoundary(value);
            }
        }

        public System.IO.Stream InputStream
        {
            get
            {
                var self = this;
                return self.GetInputStream();
            }
            set
            {
                var self = this;
                self.SetInputStream(value);
            }
        }

        public System.IO.Stream OutputStream2
        {
            get
            {
                var self = this;
                return self.GetOutputStream();
            }
            set
            {
                var self = this;
                self.SetOutputStream(value);
            }
        }

        public System.IO.Stream AttachmentInputStream2
        {
            get
            {
                var self = this;
                return self.GetAttachmentInputStream();
            }
            set
            {
                var self = this;
                self.SetAttachmentInputStream(value);
            }
        }

        public System.IO.Stream MultipartOutputStream
        {
            get
            {
                var self = this;
                return self.GetMultipartOutputStream();
            }
            set
            {
                var self = this;
                self.SetMultipartOutputStream(value);
            }
        }

        public byte[] InputBytes2
        {
            get
            {
                var self = this;
                return self.GetInputBytes();
            }
            set
            {
                var self = this;
                self.SetInputBytes(value);
            }
        }

        /// <summary>
        /// Read-only view of the reply bytes saved by ProcessReply.
        /// </summary>
        public byte[] ResponseBytes
        {
            get
            {
                var self = this;
                return self.GetResponseBytes();
            }
        }

        public byte[] AttachmentBytes
        {
            get
            {
                var self = this;
                return self.GetAttachmentBytes();
            }
            set
            {
                var self = this;
                self.SetAttachmentBytes(value);
            }
        }

        public byte[] AttachmentResponseBytes
        {
            get
            {
                var self = this;
                return self.GetAttachmentResponseBytes();
            }
        }

        public string Charset2
        {
            get
            {
                var self = this;
                return self.GetCharset();
            }
            set
            {
                var self = this;
                self.SetCharset(value);
            }
        }

        public string ContentType2
        {
            get
            {
                var self = this;
                return self.GetContentType();
            }
            set
            {
                var self = this;
                self.SetContentType(value);
            }
        }

        public string SoapAction
        {
            get
            {
                var self = this;
                return self.GetSoapAction();
            }
            set
            {
                var self = this;
                self.SetSoapAction(value);
            }
        }

        /// <summary>
        /// Setter normalizes through SetSoapVersion, so reading back after setting an unsupported
        /// value gives 0.
        /// </summary>
        [LabelAttribute("SOAPProtocolVersion")]
        public int SoapVersion
        {
            get
            {
                var self = this;
                return self.GetSoapVersion();
            }
            set
            {
                var self = this;
                self.SetSoapVersion(value);
            }
        }

        /// <summary>
        /// Read-only stage of the last reply, from 0 to 3.
        /// </summary>
        [LabelAttribute("SOAPResponseTypeEnum")]
        public int ResponseType
        {
            get
            {
                var self = this;
                return self.GetResponseType();
            }
        }

        public string RequestElementName2
        {
            get
            {
                var self = this;
                return self.GetRequestElementName();
            }
            set
            {
                var self = this;
                self.SetRequestElementName(value);
            }
        }

        public string RequestNamespace2
        {
            get
            {
                var self = this;
                return self.GetRequestNamespace();
            }
            set
            {
                var self = this;
                self.SetRequestNamespace(value);
            }
        }

        /// <summary>
        /// Read-only views of the parsed operation element. Each is empty unless a non-fault reply
        /// was fully parsed.
        /// </summary>
        public string OperationName
        {
            get
            {
                var self = this;
                return self.GetOperationName();
            }
        }

        public string OperationNamespace
        {
            get
            {
                var self = this;
                return self.GetOperationNamespace();
            }
        }

        public string OperationXml
        {
            get
            {
                var self = this;
                return self.GetOperationXml();
            }
        }

        public string OperationText
        {
            get
            {
                var self = this;
                return self.GetOperationText();
            }
        }

        /// <summary>
        /// Read-only fields of the first SOAP fault. Each is empty when the last reply held none.
        /// </summary>
        public string FaultActor
        {
            get
            {
                var self = this;
                return self.GetFaultActor();
            }
        }

        public string FaultCode
        {
            get
            {
                var self = this;
                return self.GetFaultCode();
            }
        }

        public string FaultDetail
        {
            get
            {
                var self = this;
                return self.GetFaultDetail();
            }
        }

        public string FaultString
        {
            get
            {
                var self = this;
                return self.GetFaultString();
            }
        }

        /// <summary>
        /// Every Format and Parse call in this class goes through the shared factory instance.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return SoapClient.ComponentFactory.Instance;
        }

        /// <summary>
        /// Both methods act on the base client factory's shared helper, opening it on register and
        /// closing it on unregister.
        /// </summary>
        public static void RegisterWith(ComponentBase.ValueConverter converter)
        {
            ((TlsClientSettingsBase.ClientHelper)SecureHttpClient.ClientFactory.Instance40).Open2();
        }

        public static void UnregisterFrom(ComponentBase.ValueConverter converter)
        {
            ((TlsClientSettingsBase.ClientHelper)SecureHttpClient.ClientFactory.Instance40).Close2();
        }

        #endregion
        #endregion

        /// <summary>
        /// Builds the failure message from the first fault. With a code and a string, both appear.
        /// With only a code, only the code appears. Otherwise, for example a 5xx reply with no
        /// parsed faults, a generic message is thrown.
        /// </summary>
        internal void RaiseSoapFailure()
        {
            var self = this;
            if (!ValueUtilities.IsNullOrEmptyString(self.FaultCode) && !ValueUtilities.IsNullOrEmptyString(self.FaultString))
            {
                ValueUtilities.ThrowFormattedWithCode(ErrorSoapServiceFailed, "SOAP service failed, code: {0}, message: {1}", new object[] { self.FaultCode, self.FaultString });
            }
            else if (!ValueUtilities.IsNullOrEmptyString(self.FaultCode))
            {
                ValueUtilities.ThrowFormattedWithCode(ErrorSoapServiceFailed, "SOAP service failed, code: {0}", new object[] { self.FaultCode });
            }
            else
            {
                ValueUtilities.ThrowWithCode(ErrorSoapServiceFailed, "SOAP service failed");
            }
        }

        /// <summary>
        /// Copies the message version into SoapVersion2 when it is 1 or 2. A reply can therefore
        /// change the version used for the next request built from plain XML.
        /// </summary>
        internal void DetectSoapVersion(SBXMLSOAP.TElXMLSOAPMessage SOAPMessage)
        {
            if (SOAPMessage.SOAPVersion == 1)
            {
                SoapVersion2 = 1;
            }
            else if (SOAPMessage.SOAPVersion == 2)
            {
                SoapVersion2 = 2;
            }
        }

        /// <summary>
        /// Only the first Body entry is checked. It counts as a fault when its local name is
        /// "Fault" and its namespace equals the envelope's namespace.
        /// </summary>
        internal bool IsFaultMessage(SBXMLSOAP.TElXMLSOAPMessage SOAPMessage)
        {
            SBXMLCore.TElXMLDOMElement element;
            bool result = false;
            if (SOAPMessage.Envelope.Body.EntryCount > 0)
            {
                element = SOAPMessage.Envelope.Body[0].XMLElement;
                if (element.LocalName == "Fault" && element.NamespaceURI == SOAPMessage.Envelope.XMLElement.NamespaceURI)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Turns every Body entry into a fault object and appends it to FFaults without clearing
        /// the list first.
        /// </summary>
        internal void LoadFaults(SBXMLSOAP.TElXMLSOAPMessage SOAPMessage)
        {
            SBXMLCore.TElXMLDOMElement element;
            SBXMLSOAPClient.TElXMLSOAPFault fault;
            int index;
            int last;
            last = SOAPMessage.Envelope.Body.EntryCount - 1;
            index = 0;
            if (index <= last)
            {
                last += 1;
                do
                {
                    element = SOAPMessage.Envelope.Body[index].XMLElement;
                    // Each fault is built with the message's version and envelope namespace so it
                    // reads its child elements in that version's layout.
                    fault = new SBXMLSOAPClient.TElXMLSOAPFault(SOAPMessage.SOAPVersion, SOAPMessage.Envelope.NamespaceURI);
                    try
                    {
                        fault.LoadFromXML(element);
                        FFaults.Add(fault);
                    }
                    catch (System.Exception)
                    {
                        object toDispose = fault;
                        ValueUtilities.DisposeAndNull(ref toDispose); fault = (SBXMLSOAPClient.TElXMLSOAPFault)toDispose;
                    }
                    index += 1;
                }
                while (!(index == last));
            }
        }
    }
}

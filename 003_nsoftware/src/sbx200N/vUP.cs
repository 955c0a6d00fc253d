/*
 * Builds a SOAP request from a file, a stream or a byte buffer. It posts the request through cwz,
 * either as a single body or as a multipart/related message with attachments. It then parses the
 * reply into a response document, a body element and a list of faults. Mg and S share one path:
 * ResetResults clears the earlier results, PrepareMessage writes the envelope into a memory
 * stream, SetContentType derives the headers from soapVersion, and ProcessReply reads the status,
 * the parts and the XML. PrepareMessage can set soapVersion from the input document, so it has to
 * run before SetContentType. Options beyond the accessors go through the string-keyed td and s
 * overrides, and per-fault details go through GetFaultProperty.
 */
using System;
using System.IO;
using System.Collections;

using FT = SBXMLCore.TElXMLDOMDocument;
using QT = SBXMLCore.TElXMLDOMNode;
using OT = SBXMLCore.TElXMLDOMElement;
using uT = SBXMLSOAPClient.TElXMLSOAPFault;

namespace sbx200N
{
    /// <summary>
    /// Holds the request settings and the results of the last reply. ResetResults clears the result
    /// fields at the start of each send, so values read after a send belong to that send.
    /// </summary>
    [fW("SOAPClient", 925, "")]
    public class vUP : PJ
    {
        /// <summary>
        /// File path for the request body. When it is non-empty it takes priority over inStream and
        /// inputBytes in PrepareMessage. Giving it together with inStream leads to a Di.w call with
        /// code 1048578.
        /// </summary>
        private string inputFile;
        private string outputFile;
        private string attachmentInputFile;
        private string attachmentOutputFile;
        /// <summary>
        /// Caller-owned streams. PrepareMessage never frees inStream. S passes false as the last
        /// AddContentStream argument for attachmentInStream, unlike for the streams it opens
        /// itself.
        /// </summary>
        private System.IO.Stream inStream;
        private System.IO.Stream outStream;
        private System.IO.Stream attachmentInStream;
        private System.IO.Stream attachmentOutStream;
        private byte[] inputBytes;
        private byte[] outputBytes;
        private byte[] attachmentInputBytes;
        private byte[] attachmentOutputBytes;
        private string encoding;
        private string customContentType;
        private string soapAction;
        /// <summary>
        /// Only 0, 1 or 2, because Mv maps anything else to 0. With 0, PrepareMessage adopts the
        /// version of an input that already parses as a SOAP message. ProcessReply overwrites this
        /// field with the reply's version, and SetContentType treats every value other than 1 like
        /// 2.
        /// </summary>
        private int soapVersion;
        private bool useSOAPAction;
        /// <summary>
        /// When true, PrepareMessage copies the input unparsed and adds no envelope.
        /// skipOutputParsing likewise stops ProcessReply after the status check, leaving
        /// responseType at 1.
        /// </summary>
        private bool skipInputProcessing;
        private bool skipOutputParsing;
        private string entryElementName;
        private string entryElementNamespace;
        private string soapPrefix;
        private string relatedStartInfo;
        private string relatedType;
        private string attachmentFilename;
        private string attachmentContentDescription;
        private string attachmentContentId;
        private string attachmentContentType;
        /// <summary>
        /// Records how far reply parsing got: 0 before a reply, 1 once the status is accepted, 2
        /// once the body loads as XML, and 3 once it loads as a SOAP message. A parse failure
        /// leaves the last stage reached.
        /// </summary>
        private int responseType;
        private FT responseDocument;
        /// <summary>
        /// Points into responseDocument and is never freed on its own. Every place that frees the
        /// document also nulls this field.
        /// </summary>
        private OT responseElement;
        /// <summary>
        /// Owns the uT fault objects parsed from the last reply. ClearFaults hands each one to
        /// FreeObject before the list is emptied.
        /// </summary>
        private System.Collections.ArrayList faults;

        /// <summary>
        /// Passes obj through Di.L's object reference parameter and writes back whatever Di.L
        /// leaves there, so typed fields and locals can be handed over without a cast at each call
        /// site.
        /// </summary>
        private static void FreeObject<TObj>(ref TObj obj) where TObj : class
        {
            object o = obj;
            Di.L(ref o);
            obj = (TObj)o;
        }

        private void ResetResults()
        {
            // Faults go through FreeObject because each list entry owns its object. The response
            // element is only nulled, since it belongs to responseDocument.
            ClearFaults();
            FreeObject(ref responseDocument);
            responseElement = null;
            responseType = 0;
            outputBytes = Di.w();
            attachmentOutputBytes = Di.w();
        }

        private void ClearFaults()
        {
            {
                // Walks indices 0 to Count-1. With an empty list stop is -1, the guard fails and
                // the body never runs. Each entry is read with as, so a non-uT entry reaches
                // FreeObject as null.
                int stop = faults.Count - 1;
                int i = 0;
                if (i <= stop)
                {
                    int to = stop + 1;
                    do
                    {
                        uT fault;
                        fault = faults[i] as uT;
                        FreeObject(ref fault);
                        i++;
                    }
                    while (i != to);
                }
            }
            // Clear removes the references only after every entry has been passed to FreeObject.
            faults.Clear();
        }

        private void PrepareMessage(System.IO.Stream s)
        {
            // With file and stream both set, Di.w is called with code 1048578; a missing input
            // file gives code 33554433. The output pair is checked here too, so both conflicts
            // show up before anything is sent.
            if (!Di.N(inputFile) && inStream != null)
                Di.w(1048578, "Either input filename or input stream should be specified, but not both");
            if (!Di.N(inputFile) && !System.IO.File.Exists(inputFile))
                Di.w(33554433, "The input file does not exist");
            if (!Di.N(outputFile) && outStream != null)
                Di.w(1048578, "Either output filename or output stream should be specified, but not both");
            System.IO.Stream inputStream;
            // Source priority: a non-empty inputFile first, then inputBytes when inStream is null,
            // then inStream. Only the first two produce streams created here, and the outer
            // finally frees those.
            if (!Di.N(inputFile))
                inputStream = fQ.P(inputFile);
            else if (inStream == null)
                inputStream = fQ.r(inputBytes);
            else
                inputStream = inStream;
            try
            {
                // Raw mode copies the input into s unparsed, so soapVersion stays as configured
                // and no envelope is added.
                if (skipInputProcessing)
                    SBStreams.__Global.CopyStream(inputStream, s, 0, SBStreams.__Global.StreamSize(inputStream), false);
                else
                {
                    FT doc = new FT();
                    FT envDoc = null;
                    SBXMLSOAP.TElXMLSOAPMessage msg = new SBXMLSOAP.TElXMLSOAPMessage(null);
                    try
                    {
                        try
                        {
                            // A load failure goes to fQ.S with the message text. doc stays under
                            // the finally block either way.
                            doc.LoadFromStream(inputStream);
                        }
                        catch (Exception E)
                        {
                            fQ.S(E, "Failed to load the file");
                        }
                        bool needsEnvelope = false;
                        try
                        {
                            // The input is first tried as a complete SOAP message. Only an unset
                            // version (0) is replaced by the one found; an explicit 1 or 2 is kept
                            // even if the input's envelope differs.
                            msg.LoadFromXML(doc);
                            if (soapVersion == 0)
                            {
                                if (msg.SOAPVersion == 1)
                                    soapVersion = 1;
                                else if (msg.SOAPVersion == 2)
                                    soapVersion = 2;
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure to read an envelope, whatever its cause, is taken to
                            // mean the input is a bare payload that must be wrapped.
                            needsEnvelope = true;
                        }
                        if (needsEnvelope)
                        {
                            envDoc = new FT();
                            short suggestedVersion;
                            // suggestedVersion is 1 only when soapVersion is 1. Both 0 and 2 give
                            // 2, matching the default branch of SetContentType.
                            if (soapVersion == 1)
                                suggestedVersion = 1;
                            else
                                suggestedVersion = 2;
                            // A non-empty soapPrefix names the envelope prefix. A null prefix
                            // counts as length 0 and uses the overload without a prefix.
                            if ((soapPrefix != null ? soapPrefix.Length : 0) > 0)
                                msg.CreateEnvelope(envDoc, suggestedVersion, soapPrefix);
                            else
                                msg.CreateEnvelope(envDoc, suggestedVersion);
                            msg.Envelope.CreateBody();
                            // Marks the body with an encodingStyle attribute in the envelope's own
                            // namespace, pointing at the SOAP encoding URI.
                            msg.Envelope.Body.XMLElement.SetAttributeNS(msg.Envelope.XMLElement.NamespaceURI, "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");
                            OT elem;
                            // A wrapper element is made only when entryElementName is set and the
                            // input root differs from it in local name or namespace. Example:
                            // entryElementName m:GetQuote in urn:q with input root Symbol gives
                            // Body/m:GetQuote/Symbol. An input whose root is already GetQuote in
                            // urn:q is copied as is.
                            if (!Di.N(entryElementName) &&
                                (doc.DocumentElement.LocalName != SBXMLCore.__Global.XMLGetLocalName(entryElementName) || doc.DocumentElement.NamespaceURI != entryElementNamespace))
                            {
                                elem = envDoc.CreateElementNS(entryElementNamespace, entryElementName);
                                QT child;
                                // Every top-level node of the document is deep-cloned into the
                                // wrapper in document order, not only the root element.
                                // Document-level comments or processing instructions therefore end
                                // up inside it too.
                                child = doc.FirstChild;
                                while (true)
                                {
                                    if (child == null)
                                        break;
                                    elem.AppendChild(child.CloneNode(true, envDoc));
                                    child = child.NextSibling;
                                }
                            }
                            else
                                elem = (OT)doc.DocumentElement.CloneNode(true, envDoc);
                            msg.Envelope.Body.XMLElement.AppendChild(elem);
                            // ReloadEntries refreshes the body's entry list after the element is
                            // appended, so the message object passed to O below reflects the XML.
                            msg.Envelope.Body.ReloadEntries();
                            // After the swap, doc holds the envelope and envDoc is null, so the
                            // finally block frees each document once.
                            FreeObject(ref doc);
                            doc = envDoc;
                            envDoc = null;
                        }
                        O(0, "SOAPClient.PrepareMessage.SOAPMessage", msg);
                        O(0, "SOAPClient.PrepareMessage.XMLDocument", doc);
                        // Writes the final XML into s using the configured encoding string.
                        doc.SaveToStream(s, 0, encoding);
                    }
                    finally
                    {
                        FreeObject(ref msg);
                        FreeObject(ref doc);
                        FreeObject(ref envDoc);
                    }
                }
            }
            finally
            {
                // The caller's inStream is left open. A stream opened from inputFile or inputBytes
                // is freed here, even when parsing failed.
                if (inputStream != inStream)
                    FreeObject(ref inputStream);
            }
            // Rewinds s so the send reads the message from its first byte.
            s.Position = 0;
        }

        private void SetContentType()
        {
            // Example: soapVersion 1, encoding utf-8 and no custom type give text/xml;
            // charset=utf-8. A separate SOAPAction header is also written, even with an empty
            // soapAction, as long as useSOAPAction is true.
            if (soapVersion == 1)
            {
                string contentType;
                if (!Di.N(customContentType))
                    contentType = customContentType;
                else
                    contentType = "text/xml";
                if (!Di.N(encoding))
                    contentType = contentType + "; charset=" + encoding;
                cwz.RequestParameters.ContentType = contentType;
                if (useSOAPAction)
                    SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(cwz.RequestParameters.CustomHeaders, "SOAPAction", soapAction);
            }
            else
            {
                // Any version other than 1, including 0, takes this branch, and the action travels
                // as a quoted content-type parameter instead of a header. Example: encoding utf-8
                // and soapAction urn:buy give application/soap+xml; charset=utf-8;
                // action="urn:buy". A custom type replaces only the base type; charset and action
                // are still appended.
                string contentType;
                if (!Di.N(customContentType))
                    contentType = customContentType;
                else
                    contentType = "application/soap+xml";
                if (!Di.N(encoding))
                    contentType = contentType + "; charset=" + encoding;
                if (useSOAPAction)
                    contentType = contentType + "; action=\"" + soapAction + "\"";
                cwz.RequestParameters.ContentType = contentType;
            }
        }

        private void ProcessReply()
        {
            bool hasFault = false;
            SBHTTPSCommon.TElHTTPMultipartReaderList respReaders = null;
            // In a multipart reply the SOAP message comes from the first part and the later parts
            // are attachments. A plain reply is read straight from cwz.OutputStream.
            bool msgIsMultipart = cwz.IsResponseMultipart;
            System.IO.Stream messageStream;
            if (msgIsMultipart)
            {
                try
                {
                    respReaders = cwz.MultipartResponse;
                    // Rejects an empty part list or a first part that is itself multipart. The
                    // catch still sets outputBytes from fQ.b over the raw output before
                    // rethrowing.
                    if (respReaders.Count < 1 || respReaders.get_ValuesByIndex(0).IsMultipart)
                        throw new SBHTTPSCommon.EElHTTPSContentError("This format is not supported. Please use MultipartOutput property instead.");
                }
                catch (Exception)
                {
                    outputBytes = fQ.b(cwz.OutputStream, outputFile, outStream, cxi);
                    throw;
                }
                // This stream is created here and freed in the finally block. The non-multipart
                // stream belongs to the send method and is left alone.
                messageStream = fQ.r(respReaders.get_ValuesByIndex(0).Content);
            }
            else
                messageStream = cwz.OutputStream;
            try
            {
                outputBytes = fQ.b(messageStream, outputFile, outStream, cxi);
                if (msgIsMultipart)
                {
                    // Parts 1 to Count-1 are attachments; with a single part the guard fails and
                    // none are read. attachmentOutputBytes is reassigned for each part, so
                    // afterwards it holds the value from the last one.
                    int to = respReaders.Count - 1;
                    int i = 1;
                    if (i <= to)
                    {
                        to++;
                        do
                        {
                            // attachmentFilename is set before the receive event, and the
                            // attachment output fields are read after it. A handler therefore sees
                            // this part's name, and any change it makes to those fields applies to
                            // this part.
                            attachmentFilename = respReaders.get_ValuesByIndex(i).FileName;
                            OnBeforeReceiveAttachment();
                            attachmentOutputBytes = fQ.O(respReaders.get_ValuesByIndex(i).Content, attachmentOutputFile, attachmentOutStream, cxi);
                            i++;
                        }
                        while (i != to);
                    }
                }
                int code = cwz.ServerStatusCode;
                // Accepted codes are 200-299 and 500-599. Example: 302 or 404 reach Di.m with code
                // 33554689, while 500 passes and sets hasFault.
                if (code < 200 || (code > 299 && code < 500) || code > 599)
                    Di.m(33554689, "Unexpected HTTP status code: {0}", new object[] { code });
                if (code >= 500)
                    hasFault = true;
                // Stage 1: status accepted. With skipOutputParsing the raw bytes are the only
                // result, and a 5xx status goes to Di.w without fault details.
                responseType = 1;
                if (skipOutputParsing)
                {
                    if (hasFault)
                        Di.w(33554690, "SOAP service failed");
                    return;
                }
                responseDocument = new FT();
                try
                {
                    // Rewinds before loading so the XML is read from the first byte, whatever
                    // position earlier steps left.
                    messageStream.Position = 0;
                    responseDocument.LoadFromStream(messageStream);
                    responseType = 2;
                    O(0, "SOAPClient.ProcessReply.XMLDocument", responseDocument);
                    {
                        SBXMLSOAP.TElXMLSOAPMessage msg = new SBXMLSOAP.TElXMLSOAPMessage(null);
                        try
                        {
                            msg.LoadFromXML(responseDocument);
                            // Stage 3. The reply's version always replaces soapVersion, so it
                            // carries over into the next send unless it is set again.
                            responseType = 3;
                            if (msg.SOAPVersion == 1)
                                soapVersion = 1;
                            else if (msg.SOAPVersion == 2)
                                soapVersion = 2;
                            // On a 5xx reply every body entry is tried as a fault; entries that
                            // fail to load are freed and dropped, so FaultCount can be lower than
                            // the entry count. Otherwise only the first body entry becomes
                            // responseElement.
                            if (hasFault)
                            {
                                int to = msg.Envelope.Body.EntryCount - 1;
                                int i = 0;
                                if (i <= to)
                                {
                                    to++;
                                    do
                                    {
                                        OT faultElement = msg.Envelope.Body[i].XMLElement;
                                        uT fault = new uT(msg.SOAPVersion, msg.Envelope.NamespaceURI);
                                        try
                                        {
                                            fault.LoadFromXML(faultElement);
                                            faults.Add(fault);
                                        }
                                        catch (Exception)
                                        {
                                            FreeObject(ref fault);
                                        }
                                        i++;
                                    }
                                    while (i != to);
                                }
                            }
                            else if (msg.Envelope.Body.EntryCount > 0)
                                responseElement = msg.Envelope.Body[0].XMLElement;
                            O(0, "SOAPClient.ProcessReply.SOAPMessage", msg);
                        }
                        finally
                        {
                            FreeObject(ref msg);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any parse error after the document was created is swallowed here. The
                    // document is freed, the element cleared, and responseType keeps the last
                    // stage reached, e.g. 2 for well-formed XML that is not an envelope. Faults
                    // already added stay in the list.
                    FreeObject(ref responseDocument);
                    responseElement = null;
                }
                // The failure text uses the first fault's code and string through FX and Fz: both,
                // the code only, or neither. If no fault was parsed, the plain message is used.
                if (hasFault)
                {
                    if (!Di.N(FX()) && !Di.N(Fz()))
                        Di.m(33554690, "SOAP service failed, code: {0}, message: {1}", new object[] { FX(), Fz() });
                    else if (!Di.N(FX()))
                        Di.m(33554690, "SOAP service failed, code: {0}", new object[] { FX() });
                    else
                        Di.w(33554690, "SOAP service failed");
                }
            }
            finally
            {
                // Only the stream built from the first multipart part is freed. cwz.OutputStream
                // belongs to the caller of ProcessReply.
                if (msgIsMultipart)
                    FreeObject(ref messageStream);
            }
        }

        private void OnBeforeReceiveAttachment()
        {
            // Does nothing until tp has stored a vUl in cwy.
            if (cwy != null)
                ((vUl)cwy).FireBeforeReceiveAttachment();
        }

        private bool OnBeforeSendAttachment()
        {
            // Defaults to true, which ends the attachment loop in S after the current attachment.
            // A handler receives the value through the array from Di.xx, and the result is read
            // back with Di.xp.
            bool result = true;
            if (cwy != null)
            {
                bool[] skipAttachment = Di.xx(true);
                ((vUl)cwy).FireBeforeSendAttachment(skipAttachment);
                result = Di.xp(skipAttachment);
            }
            return result;
        }

        private string GetFaultProperty(string strIndex)
        {
            string result = default;
            try
            {
                // FaultCount is matched case-insensitively and takes no index.
                if (SBStrUtils.__Global.StringEquals(strIndex, "FaultCount", true))
                {
                    result = oB().oi(faults.Count);
                    return result;
                }
                string Name;
                int index;
                // When Di.E accepts strIndex, the name and index come from Di.q and Di.S.
                // Otherwise the whole string is the name and the index is 0. With no faults
                // parsed, even index 0 fails the bounds check with code 1048580.
                if (Di.E(strIndex))
                {
                    Name = Di.q(strIndex);
                    index = Di.S(strIndex);
                }
                else
                {
                    Name = strIndex;
                    index = 0;
                }
                if (index < 0 || index >= faults.Count)
                    Di.w(1048580, "Property index out of bound");
                uT entry = faults[index] as uT;
                // Each value passes through StringToXMLString before oB().oi. An unknown name goes
                // to Di.T with the full original key.
                if (SBStrUtils.__Global.StringEquals(Name, "FaultXML", true))
                    result = oB().oi(SBXMLUtils.__Global.StringToXMLString(entry.XMLElement.OuterXML));
                else if (SBStrUtils.__Global.StringEquals(Name, "FaultActor", true))
                    result = oB().oi(SBXMLUtils.__Global.StringToXMLString(entry.FaultActor));
                else if (SBStrUtils.__Global.StringEquals(Name, "FaultCode", true))
                    result = oB().oi(SBXMLUtils.__Global.StringToXMLString(entry.FaultCode));
                else if (SBStrUtils.__Global.StringEquals(Name, "FaultDetail", true))
                    result = oB().oi(SBXMLUtils.__Global.StringToXMLString(entry.Detail));
                else if (SBStrUtils.__Global.StringEquals(Name, "FaultString", true))
                    result = oB().oi(SBXMLUtils.__Global.StringToXMLString(entry.FaultString));
                else
                    Di.T("Unknown config property name: " + strIndex);
            }
            catch (DT)
            {
                throw;
            }
            catch (Exception E)
            {
                fQ.A(E, 1048580, "Invalid value");
            }
            return result;
        }

        protected override void tp(object sender, object application)
        {
            // Only a vUl sender is stored; any other sender leaves cwy unchanged.
            if (sender is vUl)
                cwy = (vUl)sender;
        }

        protected override void pi()
        {
            base.pi();
        }

        /// <summary>
        /// Plain field accessors. The file and stream pairs are not cross-checked here; conflicts
        /// are reported when a send starts.
        /// </summary>
        public string D() { return inputFile; }
        public void g(string value) { inputFile = value; }
        public string b() { return outputFile; }
        public void L(string value) { outputFile = value; }
        public string K() { return attachmentInputFile; }
        public void I(string value) { attachmentInputFile = value; }
        public string A() { return attachmentOutputFile; }
        public void H(string value) { attachmentOutputFile = value; }
        public System.IO.Stream y() { return inStream; }
        public void c(System.IO.Stream value) { inStream = value; }
        public System.IO.Stream Fs() { return outStream; }
        public void q(System.IO.Stream value) { outStream = value; }
        public System.IO.Stream FF() { return attachmentInStream; }
        public void O(System.IO.Stream value) { attachmentInStream = value; }
        public System.IO.Stream Fq() { return attachmentOutStream; }
        public void w(System.IO.Stream value) { attachmentOutStream = value; }
        public byte[] Fe() { return inputBytes; }
        /// <summary>
        /// The input buffer setters store Di.xE(value) rather than the argument itself.
        /// </summary>
        public void U(byte[] value) { inputBytes = Di.xE(value); }
        /// <summary>
        /// Output buffers have no setters. ProcessReply fills them and ResetResults resets them.
        /// </summary>
        public byte[] FC() { return outputBytes; }
        public byte[] FL() { return attachmentInputBytes; }
        public void MJ(byte[] value) { attachmentInputBytes = Di.xE(value); }
        public byte[] Fj() { return attachmentOutputBytes; }
        public string Fv() { return encoding; }
        public void MM(string value) { encoding = value; }
        public string Fn() { return customContentType; }
        public void MB(string value) { customContentType = value; }
        public string Fu() { return soapAction; }
        public void Me(string value) { soapAction = value; }
        public int FH() { return soapVersion; }
        /// <summary>
        /// Clamps the value: 1 and 2 are kept, and anything else, including negative values,
        /// becomes 0.
        /// </summary>
        public void Mv([DX("SOAPProtocolVersion")] int value)
        {
            if (value == 1 || value == 2)
                soapVersion = value;
            else
                soapVersion = 0;
        }
        public string Fg() { return entryElementName; }
        public void MP(string value) { entryElementName = value; }
        public string FD() { return entryElementNamespace; }
        public void Ms(string value) { entryElementNamespace = value; }
        /// <summary>
        /// Reads from the first body entry of the last reply. Both null checks are needed because
        /// responseElement lives inside responseDocument. Returns an empty string when the reply
        /// had no usable body entry or was not parsed.
        /// </summary>
        public string Fb()
        {
            if (responseElement != null && responseDocument != null)
                return SBXMLUtils.__Global.XMLStringToString(responseElement.LocalName);
            return "";
        }
        public string Ft()
        {
            if (responseElement != null && responseDocument != null)
                return SBXMLUtils.__Global.XMLStringToString(responseElement.NamespaceURI);
            return "";
        }
        public string FR()
        {
            if (responseElement != null && responseDocument != null)
                return SBXMLUtils.__Global.XMLStringToString(responseElement.OuterXML);
            return "";
        }
        public string FK()
        {
            if (responseElement != null && responseDocument != null)
                return SBXMLUtils.__Global.XMLStringToString(responseElement.TextContent);
            return "";
        }
        public int Fm() { return responseType; }
        /// <summary>
        /// These four read only the first parsed fault; GetFaultProperty with an index reaches the
        /// others. Each returns an empty string when no fault was parsed.
        /// </summary>
        public string FA()
        {
            if (faults.Count > 0)
                return (faults[0] as uT).FaultActor;
            return "";
        }
        public string Fp()
        {
            if (faults.Count > 0)
                return (faults[0] as uT).FaultCode;
            return "";
        }
        public string FW()
        {
            if (faults.Count > 0)
                return (faults[0] as uT).Detail;
            return "";
        }
        public string Fo()
        {
            if (faults.Count > 0)
                return (faults[0] as uT).FaultString;
            return "";
        }

        /// <summary>
        /// Extra options are matched case-insensitively. Any key starting with Fault, including
        /// FaultCount, is read through GetFaultProperty, and unknown keys fall to the base class.
        /// </summary>
        protected override string td(string p)
        {
            if (SBStrUtils.__Global.StringEquals(p, "UseSOAPAction", true))
                return oB().oi(useSOAPAction);
            else if (SBStrUtils.__Global.StringEquals(p, "SOAPPrefix", true))
                return oB().oi(soapPrefix);
            else if (SBStrUtils.__Global.StringEquals(p, "SkipInputProcessing", true))
                return oB().oi(skipInputProcessing);
            else if (SBStrUtils.__Global.StringEquals(p, "SkipOutputParsing", true))
                return oB().oi(skipOutputParsing);
            else if (SBStrUtils.__Global.StringEquals(p, "RelatedStartInfo", true))
                return oB().oi(relatedStartInfo);
            else if (SBStrUtils.__Global.StringEquals(p, "RelatedType", true))
                return oB().oi(relatedType);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentFilename", true))
                return oB().oi(attachmentFilename);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentDescription", true))
                return oB().oi(attachmentContentDescription);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentId", true))
                return oB().oi(attachmentContentId);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentType", true))
                return oB().oi(attachmentContentType);
            else if (SBStrUtils.__Global.StringStartsWith(p, "Fault", true))
                return GetFaultProperty(p);
            else
                return base.td(p);
        }

        /// <summary>
        /// The Fault keys have no branch here, so writing one reaches base.s. Boolean options pass
        /// the current value to oB().b as a second argument.
        /// </summary>
        protected override void s(string p, string v)
        {
            if (SBStrUtils.__Global.StringEquals(p, "UseSOAPAction", true))
                useSOAPAction = oB().b(v, useSOAPAction);
            else if (SBStrUtils.__Global.StringEquals(p, "SOAPPrefix", true))
                soapPrefix = oB().A(v);
            else if (SBStrUtils.__Global.StringEquals(p, "SkipInputProcessing", true))
                skipInputProcessing = oB().b(v, skipInputProcessing);
            else if (SBStrUtils.__Global.StringEquals(p, "SkipOutputParsing", true))
                skipOutputParsing = oB().b(v, skipOutputParsing);
            else if (SBStrUtils.__Global.StringEquals(p, "RelatedStartInfo", true))
                relatedStartInfo = oB().A(v);
            else if (SBStrUtils.__Global.StringEquals(p, "RelatedType", true))
                relatedType = oB().A(v);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentFilename", true))
                attachmentFilename = oB().A(v);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentDescription", true))
                attachmentContentDescription = oB().A(v);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentId", true))
                attachmentContentId = oB().A(v);
            else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentType", true))
                attachmentContentType = oB().A(v);
            else
                base.s(p, v);
        }

        /// <summary>
        /// Defaults: utf-8 encoding, useSOAPAction on, and soapVersion 0, so the version is taken
        /// from the input or the envelope defaults to 2. File, stream and result fields start
        /// empty.
        /// </summary>
        public vUP(object a0, object a1)
            : base(a0, a1)
        {
            inputFile = "";
            outputFile = "";
            attachmentInputFile = "";
            attachmentOutputFile = "";
            inStream = null;
            outStream = null;
            attachmentInStream = null;
            attachmentOutStream = null;
            inputBytes = Di.w();
            outputBytes = Di.w();
            attachmentInputBytes = Di.w();
            attachmentOutputBytes = Di.w();
            encoding = "utf-8";
            customContentType = "";
            soapAction = "";
            soapVersion = 0;
            useSOAPAction = true;
            skipInputProcessing = false;
            skipOutputParsing = false;
            entryElementName = "";
            entryElementNamespace = "";
            soapPrefix = "";
            relatedStartInfo = "";
            relatedType = "";
            attachmentFilename = "";
            attachmentContentDescription = "";
            attachmentContentId = "";
            attachmentContentType = "";
            responseType = 0;
            responseDocument = null;
            responseElement = null;
            // The fault list is created once here and lives until oh.
            faults = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Fault objects are freed before the list itself, and the element is nulled along with its
        /// document. base.oh runs last.
        /// </summary>
        public override void oh()
        {
            ClearFaults();
            FreeObject(ref faults);
            FreeObject(ref responseDocument);
            responseElement = null;
            base.oh();
        }
        [fZ("SendMessage")]
        public void Mg(string URL)
        {
            // Results of the previous send are cleared before the URL check, so they are gone even
            // if the call stops early.
            ResetResults();
            if (Di.N(URL))
                Di.w(1048577, "The URL is empty");
            try
            {
                System.IO.Stream msgInput = new System.IO.MemoryStream();
                try
                {
                    // PrepareMessage runs before SetContentType because it can change soapVersion
                    // from the input document.
                    PrepareMessage(msgInput);
                    T();
                    System.IO.Stream response = new System.IO.MemoryStream();
                    try
                    {
                        // The reply is written into a fresh memory stream that ProcessReply reads
                        // back.
                        cwz.OutputStream = response;
                        SetContentType();
                        O(0, "SOAPClient.BeforeSendMessage.HTTPSClient", cwz);
                        cwz.Post(URL, msgInput, false);
                        O(0, "SOAPClient.AfterSendMessage.HTTPSClient", cwz);
                        ProcessReply();
                    }
                    finally
                    {
                        // Cleanup runs whether or not the post or ProcessReply succeeded.
                        // OutputStream is detached before response is freed.
                        base.g();
                        cwz.Close(true);
                        cwz.OutputStream = null;
                        FreeObject(ref response);
                    }
                }
                finally
                {
                    FreeObject(ref msgInput);
                }
            }
            catch (DT)
            {
                throw;
            }
            catch (Exception E)
            {
                fQ.S(E, "Failed to send the message");
            }
        }

        [fZ("SendMessageWithAttachments")]
        public void S(string URL, string messageID)
        {
            // Same flow as Mg, except the body goes out as multipart/related with the SOAP part
            // first and the attachments after it.
            ResetResults();
            if (Di.N(URL))
                Di.w(1048577, "The URL is empty");
            try
            {
                SBHTTPSCommon.TElHTTPMultipartWriterList partList = new SBHTTPSCommon.TElHTTPMultipartWriterList();
                System.IO.Stream msgInput = new System.IO.MemoryStream();
                string mainTypeAttr;
                SBHTTPSCommon.TElHTTPMultipartWriterPart msgPart;
                try
                {
                    PrepareMessage(msgInput);
                    // Type for the multipart header: relatedType if set, else customContentType,
                    // else a default for the version. It is computed after PrepareMessage so an
                    // adopted version counts. Example: no overrides with soapVersion 1 give
                    // text/xml.
                    mainTypeAttr = relatedType;
                    if (Di.N(mainTypeAttr))
                    {
                        if (!Di.N(customContentType))
                            mainTypeAttr = customContentType;
                        else if (soapVersion == 1)
                            mainTypeAttr = "text/xml";
                        else
                            mainTypeAttr = "application/soap+xml";
                    }
                    msgPart = new SBHTTPSCommon.TElHTTPMultipartWriterPart();
                    // Inserted at index 0 so the SOAP part is first, the same layout ProcessReply
                    // reads from replies.
                    partList.Insert(0, msgPart);
                    msgPart.ContentID = messageID;
                    // The SOAP part takes the content type computed for the current message.
                    SetContentType();
                    msgPart.ContentType = cwz.RequestParameters.ContentType;
                    msgPart.ContentTransferEncoding = "8bit";
                    msgPart.Stream = msgInput;
                    // CloseStream is set false; msgInput is freed by the finally block below.
                    msgPart.CloseStream = false;
                    // The send event fires before the attachment fields are read, so they can
                    // differ per attachment. The loop repeats until the event result is true, and
                    // a true result still adds the current attachment. With no handler the result
                    // is true at once, so exactly one attachment is added.
                    do
                    {
                        bool skipAttachment = OnBeforeSendAttachment();
                        if (!Di.N(attachmentInputFile) && attachmentInStream != null)
                            Di.w(1048578, "Either input filename or input stream should be specified, but not both");
                        if (!Di.N(attachmentInputFile) && !System.IO.File.Exists(attachmentInputFile))
                            Di.w(33554433, "The input file does not exist");
                        // Same source priority and checks as PrepareMessage: a non-empty
                        // attachmentInputFile, then attachmentInputBytes when the stream is null,
                        // then attachmentInStream.
                        System.IO.Stream inputStream;
                        if (!Di.N(attachmentInputFile))
                            inputStream = fQ.P(attachmentInputFile);
                        else if (attachmentInStream == null)
                            inputStream = fQ.r(attachmentInputBytes);
                        else
                            inputStream = attachmentInStream;
                        inputStream.Position = 0;
                        // The last argument is true only for streams opened here, never for the
                        // caller's attachmentInStream.
                        int index = partList.AddContentStream(attachmentContentId, attachmentContentType, inputStream, !(inputStream == attachmentInStream));
                        SBHTTPSCommon.TElHTTPMultipartWriterPart attPart = partList[index];
                        attPart.Filename = attachmentFilename;
                        attPart.ContentDescription = attachmentContentDescription;
                        if (skipAttachment == true) break;
                    }
                    while (true);
                    T();
                    System.IO.Stream response = new System.IO.MemoryStream();
                    try
                    {
                        cwz.OutputStream = response;
                        SetContentType();
                        O(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient", cwz);
                        O(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList", partList);
                        cwz.PostMultipart(URL, SBHTTPSCommon.TSBHTTPMultipartMode.hmpRelated, messageID, relatedStartInfo, mainTypeAttr, partList);
                        O(0, "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient", cwz);
                        ProcessReply();
                    }
                    finally
                    {
                        base.g();
                        cwz.Close(true);
                        cwz.OutputStream = null;
                        FreeObject(ref response);
                    }
                }
                finally
                {
                    FreeObject(ref msgInput);
                    FreeObject(ref partList);
                }
            }
            catch (DT)
            {
                throw;
            }
            catch (Exception E)
            {
                fQ.S(E, "Failed to send the message");
            }
        }
        /// <summary>
        /// Property form of FH and Mv, so the same clamping to 0, 1 or 2 applies.
        /// </summary>
        [DX("SOAPProtocolVersion")]
        public int f
        {
            get { return FH(); }
            set { Mv(value); }
        }
        /// <summary>
        /// Read-only view of responseType, the parse stage from 0 to 3.
        /// </summary>
        [DX("SOAPResponseTypeEnum")]
        public int gq_
        {
            get { return Fm(); }
        }
        /// <summary>
        /// The first fault's code and string, used by ProcessReply to build the failure message.
        /// </summary>
        public string FX()
        {
            return Fp();
        }
        public string Fz()
        {
            return Fo();
        }
        /// <summary>
        /// Every instance returns the same static Xf instance.
        /// </summary>
        public override Dr.Az oB()
        {
            return Xf.a;
        }
        /// <summary>
        /// C passes its two arguments to the vUP constructor, and oR reports vUP as the type. The
        /// static constructor builds the single instance stored in a.
        /// </summary>
        public class Xf : PJ.AT
        {
            internal static readonly vUP.Xf a;
            public Xf()
            {
            }
            public override System.Type oR()
            {
                return typeof(vUP);
            }
            static Xf()
            {
                a = new vUP.Xf();
            }
            public override object C(object a0, object a1)
            {
                return new vUP(a0, a1);
            }
            public override void on()
            {
                base.on();
            }
            public override void ov()
            {
                base.ov();
            }
        }
    }

    internal sealed class vUs
    {
        public string H;
        public bool U;
        public byte[] X;
    }
}

/*
 * The duG class is a SOAP client. It turns an input document from a file, a stream or a byte array
 * into a SOAP envelope, wrapping it when needed. It posts the envelope through the HTTP client
 * held in eaq, either alone or as the root of a multipart/related request with attachments. It
 * then reads the reply, records how far parsing got, keeps the first body entry and collects any
 * SOAP faults. Each send runs ResetReply, PrepareMessage, SetRequestContentType, the post and
 * ProcessReply in that order. soapVersion is shared along this path: it can be filled in from the
 * request and is overwritten by the version found in the reply.
 */
using SBHTTPSCommon;
using SBStreams;
using SBXMLCore;
using SBXMLSOAP;
using SBXMLSOAPClient;
using SBXMLUtils;
using System;
using System.Collections;
using System.IO;

namespace sbx240K
{
    /// <summary>
    /// Has no members; its attribute carries the same name as the az attribute on jB's parameter
    /// and on the D property.
    /// </summary>
    [aQ("SOAPProtocolVersion")]
    public class duC
    {
    }

    /// <summary>
    /// This component implements a SOAP (Simple Object Access Protocol) client.
    /// </summary>
    [an("SOAPClient", 925, "")]
    public class duG : pa
    {
        /// <summary>
        /// The request body has three alternative sources. PrepareMessage takes the inputFile
        /// branch first, then inputStream when it is non-null, and inputBytes otherwise.
        /// </summary>
        private string inputFile;
        private string outputFile;
        private string attachmentInputFile;
        private string attachmentOutputFile;
        private System.IO.Stream inputStream;
        private System.IO.Stream outputStream;
        private System.IO.Stream attachmentInputStream;
        private System.IO.Stream attachmentOutputStream;
        /// <summary>
        /// outputBytes and attachmentOutputBytes have getters only: ProcessReply fills them, and
        /// ResetReply clears them before each send.
        /// </summary>
        private byte[] inputBytes;
        private byte[] outputBytes;
        private byte[] attachmentInputBytes;
        private byte[] attachmentOutputBytes;
        private string encoding;
        private string contentType;
        private string soapAction;
        /// <summary>
        /// 0 means no version is chosen yet; jB stores only 1 or 2 and turns anything else into 0.
        /// 1 gives the text/xml content type plus a SOAPAction header (SOAP 1.1 style). 0 and 2
        /// both give application/soap+xml with an action parameter (SOAP 1.2 style).
        /// </summary>
        private int soapVersion;
        private bool useSOAPAction;
        /// <summary>
        /// When set, the input is copied to the request byte for byte, with no envelope check,
        /// wrapping or version detection.
        /// </summary>
        private bool skipInputProcessing;
        /// <summary>
        /// When set, the reply is stored but not kept as a DOM; only short replies are checked for
        /// faults.
        /// </summary>
        private bool skipOutputParsing;
        private string operationName;
        private string operationNamespace;
        private string soapPrefix;
        /// <summary>
        /// These attachment settings are read and written only through the Yi and q configuration
        /// names. attachmentFilename is also overwritten from each received part.
        /// </summary>
        private string relatedStartInfo;
        private string relatedType;
        private string attachmentFilename;
        private string attachmentContentDescription;
        private string attachmentContentId;
        private string attachmentContentType;
        /// <summary>
        /// Records the reply stage reached: 0 no reply, 1 HTTP reply received, 2 reply loaded as
        /// XML, 3 reply loaded as a SOAP message.
        /// </summary>
        private int responseType;
        private SBXMLCore.TElXMLDOMDocument replyDocument;
        private SBXMLCore.TElXMLDOMElement replyElement;
        private System.Collections.ArrayList faults;

        /// <summary>
        /// Restores every option and all reply state to defaults, with UTF-8 as the encoding. It
        /// runs from the constructor and from ve. It calls ClearFaults, so faults must already
        /// exist.
        /// </summary>
        private void Initialize()
        {
            this.inputFile = "";
            this.outputFile = "";
            attachmentInputFile = "";
            attachmentOutputFile = "";
            inputStream = null;
            outputStream = null;
            attachmentInputStream = null;
            attachmentOutputStream = null;
            inputBytes = Qe.u();
            outputBytes = Qe.u();
            attachmentInputBytes = Qe.u();
            attachmentOutputBytes = Qe.u();
            encoding = "utf-8";
            contentType = "";
            soapAction = "";
            soapVersion = 0;
            useSOAPAction = true;
            skipInputProcessing = false;
            skipOutputParsing = false;
            operationName = "";
            operationNamespace = "";
            soapPrefix = "";
            this.relatedStartInfo = "";
            relatedType = "";
            attachmentFilename = "";
            attachmentContentDescription = "";
            attachmentContentId = "";
            attachmentContentType = "";
            responseType = 0;
            ClearFaults();
            { object tmpObject = replyDocument; Qe.G(ref tmpObject); replyDocument = (TElXMLDOMDocument)tmpObject; };
            replyElement = null;
        }

        /// <summary>
        /// Clears only reply-side state and keeps all options. jm and Yi call it before validating
        /// the URL, so a failed call never leaves values from an earlier reply behind.
        /// </summary>
        private void ResetReply()
        {
            ClearFaults();
            { object tmpObject = replyDocument; Qe.G(ref tmpObject); replyDocument = (TElXMLDOMDocument)tmpObject; };
            replyElement = null;
            responseType = 0;
            outputBytes = Qe.u();
            attachmentOutputBytes = Qe.u();
        }

        /// <summary>
        /// Each stored fault is passed to Qe.G before the list is emptied. The loop runs j from 0
        /// to Count-1. With 2 faults the limit becomes 2, so j takes 0 and 1. With an empty list
        /// the body is skipped entirely.
        /// </summary>
        private void ClearFaults()
        {
            int loopLimit4 = faults.Count - 1;
            int j = 0;
            if (j <= loopLimit4)
            {
                loopLimit4++;
                do
                {
                    TElXMLSOAPFault x = faults[j] as TElXMLSOAPFault;
                    { object tmpObject = x; Qe.G(ref tmpObject); x = (TElXMLSOAPFault)tmpObject; };
                    j++;
                }
                while (j != loopLimit4);
            }
            faults.Clear();
        }

        /// <summary>
        /// Writes the request XML into output and rewinds it. The steps are: validate the sources,
        /// pick one, then either copy it raw or parse it, detect the version and wrap it in an
        /// envelope if it is not already SOAP.
        /// </summary>
        private void PrepareMessage(System.IO.Stream output)
        {
            if (!Qe.W(inputFile) && inputStream != null) Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
            if (!Qe.W(inputFile) && !System.IO.File.Exists(inputFile)) Qe.y(33554433, "The input file does not exist");
            // The output targets are checked here, before any network traffic. A conflicting
            // output setting therefore fails before the request is sent, not after the reply
            // arrives.
            if (!Qe.W(outputFile) && outputStream != null) Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
            System.IO.Stream aInput;
            if (!Qe.W(inputFile))
                aInput = zs.d(inputFile);
            else if (inputStream == null)
                aInput = zs.X(inputBytes);
            else
                aInput = inputStream;
            try
            {
                // With skipping on, soapVersion is never detected from the input. A version left
                // at 0 therefore makes SetRequestContentType use the application/soap+xml form.
                if (skipInputProcessing)
                    SBStreams.__Global.CopyStream(aInput, output, 0L, SBStreams.__Global.StreamSize(aInput), false);
                else
                {
                    TElXMLDOMDocument document = new TElXMLDOMDocument();
                    TElXMLDOMDocument soapDocument = null;
                    TElXMLSOAPMessage message = new TElXMLSOAPMessage(null);
                    try
                    {
                        try
                        {
                            document.LoadFromStream(aInput);
                        }
                        catch (Exception E2)
                        {
                            zs.u(E2, "Failed to load the file");
                        }
                        bool need_wrap = false;
                        try
                        {
                            // If the input already loads as a SOAP message, it is sent unchanged.
                            // Its version is adopted only when none was configured, so an explicit
                            // 1 or 2 is kept even if the envelope says otherwise.
                            message.LoadFromXML(document);
                            if (soapVersion == 0)
                            {
                                if (message.SOAPVersion == 1)
                                    soapVersion = 1;
                                else if (message.SOAPVersion == 2)
                                    soapVersion = 2;
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure to read the input as a SOAP message, whatever its cause,
                            // means the input is treated as a body payload to be wrapped.
                            need_wrap = true;
                        }
                        if (need_wrap)
                        {
                            soapDocument = new TElXMLDOMDocument();
                            short envelopeVersion;
                            // Only a configured version of 1 gives a version 1 envelope. The
                            // default 0 gives version 2, matching the content type chosen later.
                            if (soapVersion == 1)
                                envelopeVersion = 1;
                            else
                                envelopeVersion = 2;
                            // A non-empty prefix from the SOAPPrefix configuration name is passed
                            // on. Otherwise the library's default prefix is used.
                            if ((soapPrefix == null ? 0 : soapPrefix.Length) > 0)
                                message.CreateEnvelope(soapDocument, envelopeVersion, soapPrefix);
                            else
                                message.CreateEnvelope(soapDocument, envelopeVersion);
                            message.Envelope.CreateBody();
                            // Marks the Body with the SOAP encoding style. The attribute is put in
                            // the envelope's own namespace.
                            message.Envelope.Body.XMLElement.SetAttributeNS(message.Envelope.XMLElement.NamespaceURI, "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");
                            TElXMLDOMElement entry;
                            // A wrapper element is added only when operationName is set and the
                            // input root differs from it in local name or namespace. For example,
                            // with operationName "m:GetQuote", a root GetQuote in
                            // operationNamespace is copied as is, but a root symbol becomes
                            // m:GetQuote containing symbol. The wrapper receives clones of every
                            // top-level node of the input document.
                            if (!Qe.W(operationName) && (document.DocumentElement.LocalName != SBXMLCore.__Global.XMLGetLocalName(operationName) || document.DocumentElement.NamespaceURI != operationNamespace))
                            {
                                entry = soapDocument.CreateElementNS(operationNamespace, operationName);
                                TElXMLDOMNode node = document.FirstChild;
                                while (zs.dB(node))
                                {
                                    entry.AppendChild(node.CloneNode(true, soapDocument));
                                    node = node.NextSibling;
                                }
                            }
                            else
                                entry = document.DocumentElement.CloneNode(true, soapDocument) as TElXMLDOMElement;
                            message.Envelope.Body.XMLElement.AppendChild(entry);
                            // The entry was appended straight to the Body's XML, so the message's
                            // entry list is rebuilt from it.
                            message.Envelope.Body.ReloadEntries();
                            { object tmpObject = document; Qe.G(ref tmpObject); document = (TElXMLDOMDocument)tmpObject; };
                            // document now refers to the envelope and soapDocument is set to null.
                            // The finally block therefore hands the envelope to Qe.G once, through
                            // document, and never twice.
                            document = soapDocument;
                            soapDocument = null;
                        }
                        J(0, "SOAPClient.PrepareMessage.SOAPMessage", message);
                        J(0, "SOAPClient.PrepareMessage.XMLDocument", document);
                        // The configured encoding is used here and also as the charset parameter
                        // in SetRequestContentType, so the two agree.
                        document.SaveToStream(output, 0, encoding);
                    }
                    finally
                    {
                        { object tmpObject = message; Qe.G(ref tmpObject); message = (TElXMLSOAPMessage)tmpObject; };
                        { object tmpObject = document; Qe.G(ref tmpObject); document = (TElXMLDOMDocument)tmpObject; };
                        { object tmpObject = soapDocument; Qe.G(ref tmpObject); soapDocument = (TElXMLDOMDocument)tmpObject; };
                    }
                }
            }
            finally
            {
                // The caller's own inputStream is never passed to Qe.G. Only streams opened here
                // from the file or the bytes are.
                if (aInput != inputStream)
                    { object tmpObject = aInput; Qe.G(ref tmpObject); aInput = (System.IO.Stream)tmpObject; };
            }
            // Rewinds the request so the post reads it from the start.
            output.Position = 0L;
        }

        /// <summary>
        /// Must run after PrepareMessage, since that can change soapVersion. Example: version 1, no
        /// contentType, encoding utf-8 and action "urn:a" give "text/xml; charset=utf-8" plus a
        /// SOAPAction header of "urn:a". Versions 0 and 2 give "application/soap+xml;
        /// charset=utf-8; action="urn:a"".
        /// </summary>
        private void SetRequestContentType()
        {
            if (soapVersion == 1)
            {
                string cType;
                if (!Qe.W(contentType))
                    cType = contentType;
                else
                    cType = "text/xml";
                if (!Qe.W(encoding))
                    cType = cType + "; charset=" + encoding;
                eaq.RequestParameters.ContentType = cType;
                // The header is set to whatever soapAction holds, including an empty string,
                // whenever useSOAPAction is on.
                if (useSOAPAction)
                    SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(eaq.RequestParameters.CustomHeaders, "SOAPAction", soapAction);
            }
            else
            {
                string cType;
                if (!Qe.W(contentType))
                    cType = contentType;
                else
                    cType = "application/soap+xml";
                if (!Qe.W(encoding))
                    cType = cType + "; charset=" + encoding;
                if (useSOAPAction)
                    cType = cType + "; action=\"" + soapAction + "\"";
                eaq.RequestParameters.ContentType = cType;
            }
        }

        /// <summary>
        /// Reads the reply either from eaq.OutputStream or from the first part of a multipart
        /// reply. It stores the reply and any attachments, checks the HTTP status, then parses the
        /// reply for faults according to skipOutputParsing. Any fault ends in RaiseServiceFault.
        /// </summary>
        private void ProcessReply()
        {
            bool fault = false;
            TElHTTPMultipartReaderList parts = null;
            bool isMultipart = eaq.IsResponseMultipart;
            System.IO.Stream replyStream;
            if (isMultipart)
            {
                try
                {
                    parts = eaq.MultipartResponse;
                    // A first part that is itself multipart is rejected. The catch still assigns
                    // outputBytes from the whole response stream before rethrowing, so the raw
                    // reply stays available.
                    if (parts.Count >= 1 && parts.get_ValuesByIndex(0).IsMultipart)
                        throw new EElHTTPSContentError("This format is not supported. Please use MultipartResponse property instead.");
                    else
                        replyStream = zs.X(parts.get_ValuesByIndex(0).Content);
                }
                catch (Exception)
                {
                    outputBytes = zs.d(eaq.OutputStream, this.outputFile, outputStream, eaz);
                    throw;
                }
            }
            else
                replyStream = eaq.OutputStream;
            try
            {
                outputBytes = zs.d(replyStream, this.outputFile, outputStream, eaz);
                if (isMultipart)
                {
                    // Covers parts 1 to Count-1. With 3 parts the limit becomes 3 and w takes 1
                    // and 2. attachmentFilename is set before the receive event so a handler can
                    // see it. attachmentOutputBytes is overwritten for each part and ends up
                    // holding the last one.
                    int loopLimit4 = parts.Count - 1;
                    int w = 1;
                    if (w <= loopLimit4)
                    {
                        loopLimit4++;
                        do
                        {
                            this.attachmentFilename = parts.get_ValuesByIndex(w).FileName;
                            DoBeforeReceiveAttachment();
                            attachmentOutputBytes = zs.f(parts.get_ValuesByIndex(w).Content, attachmentOutputFile, attachmentOutputStream, eaz);
                            w++;
                        }
                        while (w != loopLimit4);
                    }
                }
                // The status is checked only after the reply and attachments are stored. 2xx and
                // 5xx pass this check, and any other code is reported with 33554437: 404 is
                // rejected, while 500 passes and flags a fault even before the body is read.
                int statusCode = eaq.ServerStatusCode;
                if (statusCode < 200 || statusCode > 299 && statusCode < 500 || statusCode > 599)
                    Qe.d(33554437, "Unexpected HTTP status code: {0}", new object[]{statusCode});
                if (statusCode >= 500)
                    fault = true;
                responseType = 1;
                if (skipOutputParsing)
                {
                    // Only replies under 16384 bytes are parsed here. Every parse error is
                    // swallowed, so a large or non-SOAP 2xx reply yields no fault. A 5xx status
                    // still raises the generic fault message with empty fault fields.
                    if (SBStreams.__Global.StreamSize(replyStream) < 16384L)
                    {
                        try
                        {
                            TElXMLDOMDocument document = new TElXMLDOMDocument();
                            try
                            {
                                replyStream.Position = 0L;
                                document.LoadFromStream(replyStream);
                                TElXMLSOAPMessage message = new TElXMLSOAPMessage(null);
                                try
                                {
                                    message.LoadFromXML(document);
                                    UpdateSOAPVersion(message);
                                    if (!fault)
                                        fault = IsFaultMessage(message);
                                    if (fault)
                                        LoadFaults(message);
                                }
                                finally
                                {
                                    { object tmpObject = message; Qe.G(ref tmpObject); message = (TElXMLSOAPMessage)tmpObject; };
                                }
                            }
                            finally
                            {
                                { object tmpObject = document; Qe.G(ref tmpObject); document = (TElXMLDOMDocument)tmpObject; };
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (fault)
                        RaiseServiceFault();
                }
                else
                {
                    // responseType moves to 2 after the XML loads and to 3 after the SOAP message
                    // loads. If an exception occurs, the document is discarded and the stage
                    // already reached is kept.
                    replyDocument = new TElXMLDOMDocument();
                    try
                    {
                        replyStream.Position = 0L;
                        replyDocument.LoadFromStream(replyStream);
                        responseType = 2;
                        J(0, "SOAPClient.ProcessReply.XMLDocument", replyDocument);
                        TElXMLSOAPMessage message = new TElXMLSOAPMessage(null);
                        try
                        {
                            message.LoadFromXML(replyDocument);
                            responseType = 3;
                            UpdateSOAPVersion(message);
                            if (!fault)
                                fault = IsFaultMessage(message);
                            if (fault)
                                LoadFaults(message);
                            else if (message.Envelope.Body.EntryCount > 0)
                                replyElement = message.Envelope.Body[0].XMLElement;
                            J(0, "SOAPClient.ProcessReply.SOAPMessage", message);
                        }
                        finally
                        {
                            { object tmpObject = message; Qe.G(ref tmpObject); message = (TElXMLSOAPMessage)tmpObject; };
                        }
                    }
                    catch (Exception)
                    {
                        { object tmpObject = replyDocument; Qe.G(ref tmpObject); replyDocument = (TElXMLDOMDocument)tmpObject; };
                        replyElement = null;
                    }
                    // Runs outside the try, so its error propagates. Fault details gathered before
                    // a parse failure are still used.
                    if (fault)
                        RaiseServiceFault();
                }
            }
            finally
            {
                // In the multipart case replyStream was created here from the first part.
                // Otherwise it is the caller's eaq.OutputStream, which is left alone.
                if (isMultipart)
                    { object tmpObject = replyStream; Qe.G(ref tmpObject); replyStream = (System.IO.Stream)tmpObject; };
            }
        }

        /// <summary>
        /// The event reaches only an owner of type dus stored by YK. Without one, nothing happens.
        /// </summary>
        private void DoBeforeReceiveAttachment()
        {
            if (eap != null)
            {
                ((dus)eap).FireBeforeReceiveAttachment();
            }
        }

        /// <summary>
        /// cancel starts true and is passed to the handler through tmp3, which can change it. Yi
        /// stops adding attachments once this returns true, so with no handler exactly one
        /// attachment is sent. A handler answering false, false, true yields three.
        /// </summary>
        private bool DoBeforeSendAttachment()
        {
            bool cancel = true;
            if (eap != null)
            {
                bool[] tmp3 = Qe.vq(cancel);
                ((dus)eap).FireBeforeSendAttachment(tmp3);
                cancel = Qe.vj(tmp3);
            }
            return cancel;
        }

        /// <summary>
        /// "FaultCount" returns the number of faults. Other names are split into a name and index
        /// when Qe.vF accepts them, and use index 0 otherwise. An index outside the list is an
        /// error, so reading FaultCode with no faults fails here, while Jr returns an empty string.
        /// </summary>
        private string GetFaultProperty(string aName)
        {
            string result = default(string);
            try
            {
                // The count check comes first, so "FaultCount" never reaches the index lookup.
                if (Qe.d(aName, "FaultCount"))
                    return vl().vo((long)faults.Count);
                string prefix;
                int index;
                if (Qe.vF(aName))
                {
                    prefix = Qe.vl(aName);
                    index = Qe.vW(aName);
                }
                else
                {
                    prefix = aName;
                    index = 0;
                }
                if (index < 0 || index >= faults.Count) Qe.y(1048580, "Property index out of bound");
                TElXMLSOAPFault fault = faults[index] as TElXMLSOAPFault;
                if (Qe.d(prefix, "FaultXML"))
                    result = vl().vo(SBXMLUtils.__Global.StringToXMLString(fault.XMLElement.OuterXML));
                else if (Qe.d(prefix, "FaultActor"))
                    result = vl().vo(SBXMLUtils.__Global.StringToXMLString(fault.FaultActor));
                else if (Qe.d(prefix, "FaultCode"))
                    result = vl().vo(SBXMLUtils.__Global.StringToXMLString(fault.FaultCode));
                else if (Qe.d(prefix, "FaultDetail"))
                    result = vl().vo(SBXMLUtils.__Global.StringToXMLString(fault.Detail));
                else if (Qe.d(prefix, "FaultString"))
                    result = vl().vo(SBXMLUtils.__Global.StringToXMLString(fault.FaultString));
                else
                    Qe.X("Unknown config property name: " + aName);
            }
            catch (Qr)
            {
                // Errors of type Qr pass through unchanged. Any other exception is handed to zs.l
                // with 1048580 and "Invalid value".
                throw;
            }
            catch (Exception E)
            {
                zs.l(E, 1048580, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// eap is set only when the owner is a dus. With any other owner the attachment events go
        /// nowhere.
        /// </summary>
        protected override void YK(object AOwner, object APattern)
        {
            if (AOwner is dus)
                eap = (dus)AOwner;
        }

        protected override void gp()
        {
            base.gp();
        }

        /// <summary>
        /// The accessors below are plain get/set pairs over the fields, except where noted.
        /// </summary>
        public string b() => inputFile;
        public void F(string value) => inputFile = value;
        public string s() => outputFile;
        public void k(string value) => outputFile = value;
        public string M() => attachmentInputFile;
        public void s(string value) => attachmentInputFile = value;
        public string u() => attachmentOutputFile;
        public void d(string value) => attachmentOutputFile = value;
        public System.IO.Stream JC() => inputStream;
        public void I(System.IO.Stream value) => inputStream = value;
        public System.IO.Stream JJ() => outputStream;
        public void h(System.IO.Stream value) => outputStream = value;
        public System.IO.Stream Jy() => attachmentInputStream;
        public void y(System.IO.Stream value) => attachmentInputStream = value;
        public System.IO.Stream Jv() => attachmentOutputStream;
        public void W(System.IO.Stream value) => attachmentOutputStream = value;
        public byte[] Jo() => inputBytes;
        public void X(byte[] value) => inputBytes = Qe.WM(value);
        public byte[] JX() => outputBytes;
        public byte[] Ji() => attachmentInputBytes;
        public void Q(byte[] value) => attachmentInputBytes = Qe.WM(value);
        public byte[] JN() => attachmentOutputBytes;
        public string Jt() => encoding;
        public void Z(string value) => encoding = value;
        public string Jg() => contentType;
        public void jU(string value) => contentType = value;
        public string JH() => soapAction;
        public void jj(string value) => soapAction = value;

        public int Jf() => soapVersion;
        /// <summary>
        /// Example: jB(3) stores 0, which lets PrepareMessage take the version from the input
        /// envelope.
        /// </summary>
        public void jB([az("SOAPProtocolVersion")] int value)
        {
            if (value == 1 || value == 2)
                soapVersion = value;
            else
                soapVersion = 0;
        }

        public string Ja() => operationName;
        public void jE(string value) => operationName = value;
        public string Je() => operationNamespace;
        public void jG(string value) => operationNamespace = value;

        /// <summary>
        /// This accessor and the three after it return an empty string unless a parsed reply
        /// document and its first body element are both held.
        /// </summary>
        public string Jd()
        {
            if (zs.dB(replyElement) && zs.dB(replyDocument))
                return SBXMLUtils.__Global.XMLStringToString(replyElement.LocalName);
            return "";
        }

        public string JL()
        {
            if (zs.dB(replyElement) && zs.dB(replyDocument))
                return SBXMLUtils.__Global.XMLStringToString(replyElement.NamespaceURI);
            return "";
        }

        public string JP()
        {
            if (zs.dB(replyElement) && zs.dB(replyDocument))
                return SBXMLUtils.__Global.XMLStringToString(replyElement.OuterXML);
            return "";
        }

        public string JK()
        {
            if (zs.dB(replyElement) && zs.dB(replyDocument))
                return SBXMLUtils.__Global.XMLStringToString(replyElement.TextContent);
            return "";
        }

        public int Jq() => responseType;

        /// <summary>
        /// This accessor and the three after it report only the first fault, and return an empty
        /// string when there is none.
        /// </summary>
        public string Jw()
        {
            if (faults.Count > 0)
                return (faults[0] as TElXMLSOAPFault).FaultActor;
            return "";
        }

        public string Jr()
        {
            if (faults.Count > 0)
                return (faults[0] as TElXMLSOAPFault).FaultCode;
            return "";
        }

        public string Jb()
        {
            if (faults.Count > 0)
                return (faults[0] as TElXMLSOAPFault).Detail;
            return "";
        }

        public string Js()
        {
            if (faults.Count > 0)
                return (faults[0] as TElXMLSOAPFault).FaultString;
            return "";
        }

        /// <summary>
        /// Names starting with "Fault" are answered by GetFaultProperty. q has no such branch, so
        /// writes to those names go to the base class.
        /// </summary>
        protected override string Yi(string aProperty)
        {
            if (Qe.d(aProperty, "UseSOAPAction"))
                return vl().vo(useSOAPAction);
            if (Qe.d(aProperty, "SOAPPrefix"))
                return vl().vo(soapPrefix);
            if (Qe.d(aProperty, "SkipInputProcessing"))
                return vl().vo(skipInputProcessing);
            if (Qe.d(aProperty, "SkipOutputParsing"))
                return vl().vo(skipOutputParsing);
            if (Qe.d(aProperty, "RelatedStartInfo"))
                return vl().vo(relatedStartInfo);
            if (Qe.d(aProperty, "RelatedType"))
                return vl().vo(relatedType);
            if (Qe.d(aProperty, "AttachmentFilename"))
                return vl().vo(attachmentFilename);
            if (Qe.d(aProperty, "AttachmentContentDescription"))
                return vl().vo(attachmentContentDescription);
            if (Qe.d(aProperty, "AttachmentContentId"))
                return vl().vo(attachmentContentId);
            if (Qe.d(aProperty, "AttachmentContentType"))
                return vl().vo(attachmentContentType);
            if (SBStrUtils.__Global.StringStartsWith(aProperty, "Fault", true))
                return GetFaultProperty(aProperty);
            return base.Yi(aProperty);
        }

        protected override void q(string aProperty, string aValue)
        {
            if (Qe.d(aProperty, "UseSOAPAction"))
                useSOAPAction = vl().V(aValue);
            else if (Qe.d(aProperty, "SOAPPrefix"))
                soapPrefix = vl().E(aValue);
            else if (Qe.d(aProperty, "SkipInputProcessing"))
                skipInputProcessing = vl().V(aValue);
            else if (Qe.d(aProperty, "SkipOutputParsing"))
                skipOutputParsing = vl().V(aValue);
            else if (Qe.d(aProperty, "RelatedStartInfo"))
                relatedStartInfo = vl().E(aValue);
            else if (Qe.d(aProperty, "RelatedType"))
                relatedType = vl().E(aValue);
            else if (Qe.d(aProperty, "AttachmentFilename"))
                attachmentFilename = vl().E(aValue);
            else if (Qe.d(aProperty, "AttachmentContentDescription"))
                attachmentContentDescription = vl().E(aValue);
            else if (Qe.d(aProperty, "AttachmentContentId"))
                attachmentContentId = vl().E(aValue);
            else if (Qe.d(aProperty, "AttachmentContentType"))
                attachmentContentType = vl().E(aValue);
            else
                base.q(aProperty, aValue);
        }

        /// <summary>
        /// Runs the base step first, then restores this class's own defaults.
        /// </summary>
        protected override void ve()
        {
            base.ve();
            Initialize();
        }

        public duG(object AOwner, object APattern) : base(AOwner, APattern)
        {
            replyDocument = null;
            replyElement = null;
            // faults must exist before Initialize, because Initialize calls ClearFaults, which
            // reads faults.Count.
            faults = new System.Collections.ArrayList();
            Initialize();
        }

        /// <summary>
        /// Each fault is handed to Qe.G first, then the list itself and the reply document, before
        /// the base class runs.
        /// </summary>
        public override void vo()
        {
            ClearFaults();
            { object tmpObject = faults; Qe.G(ref tmpObject); faults = (System.Collections.ArrayList)tmpObject; };
            { object tmpObject = replyDocument; Qe.G(ref tmpObject); replyDocument = (TElXMLDOMDocument)tmpObject; };
            replyElement = null;
            base.vo();
        }

        /// <summary>
        /// Sends a SOAP message.
        /// </summary>
        [aJ("SendMessage")]
        public void jm(string aURL)
        {
            // The message is built fully in memory before anything is posted, so input errors
            // surface before any network call.
            ResetReply();
            if (Qe.W(aURL)) Qe.y(1048577, "The URL is empty");
            try
            {
                System.IO.Stream messageStream = new System.IO.MemoryStream();
                try
                {
                    PrepareMessage(messageStream);
                    W();
                    System.IO.Stream replyStream = new System.IO.MemoryStream();
                    try
                    {
                        // The reply lands in this memory stream, and ProcessReply reads it back
                        // through eaq.OutputStream.
                        eaq.OutputStream = replyStream;
                        SetRequestContentType();
                        J(0, "SOAPClient.BeforeSendMessage.HTTPSClient", eaq);
                        eaq.Post(aURL, messageStream, false);
                        J(0, "SOAPClient.AfterSendMessage.HTTPSClient", eaq);
                        ProcessReply();
                    }
                    finally
                    {
                        F();
                        eaq.Close(true);
                        // Clearing OutputStream keeps the client from holding the stream that is
                        // passed to Qe.G on the next line.
                        eaq.OutputStream = null;
                        { object tmpObject = replyStream; Qe.G(ref tmpObject); replyStream = (System.IO.Stream)tmpObject; };
                    }
                }
                finally
                {
                    { object tmpObject = messageStream; Qe.G(ref tmpObject); messageStream = (System.IO.Stream)tmpObject; };
                }
            }
            catch (Qr)
            {
                // Qr errors propagate unchanged. Any other exception is passed to zs.u with
                // "Failed to send the message".
                throw;
            }
            catch (Exception E2)
            {
                zs.u(E2, "Failed to send the message");
            }
        }

        /// <summary>
        /// Sends a SOAP message with attachments.
        /// </summary>
        [aJ("SendMessageWithAttachments")]
        public void Yi(string aURL, string aWSAMessageID)
        {
            // Posts the envelope as the root part of a multipart/related request, followed by one
            // or more attachments chosen through the send event.
            ResetReply();
            if (Qe.W(aURL)) Qe.y(1048577, "The URL is empty");
            try
            {
                TElHTTPMultipartWriterList multipart = new TElHTTPMultipartWriterList();
                System.IO.Stream messageStream = new System.IO.MemoryStream();
                try
                {
                    PrepareMessage(messageStream);
                    // The type parameter comes from relatedType, otherwise contentType, otherwise
                    // the version. Example: both empty and version 1 give "text/xml". It is
                    // computed after PrepareMessage, so a version detected from the input is used.
                    string m_Type = relatedType;
                    if (Qe.W(m_Type))
                    {
                        if (!Qe.W(contentType))
                            m_Type = contentType;
                        else if (soapVersion == 1)
                            m_Type = "text/xml";
                        else
                            m_Type = "application/soap+xml";
                    }
                    TElHTTPMultipartWriterPart part = new TElHTTPMultipartWriterPart();
                    multipart.Insert(0, part);
                    // The same identifier is also passed to PostMultipart as the start reference,
                    // tying the root part to it.
                    part.ContentID = aWSAMessageID;
                    // The root part takes the client's current request content type until
                    // SetRequestContentType runs for this call, and it is set again after that.
                    part.ContentType = eaq.RequestParameters.ContentType;
                    part.ContentTransferEncoding = "8bit";
                    part.Stream = messageStream;
                    // The part must not close messageStream; the outer finally handles it.
                    part.CloseStream = false;
                    while (true)
                    {
                        // The handler runs before each attachment is read, so it can set the
                        // source and metadata for that attachment and say whether it is the last.
                        bool cancel = DoBeforeSendAttachment();
                        if (!Qe.W(attachmentInputFile) && attachmentInputStream != null) Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
                        if (!Qe.W(attachmentInputFile) && !System.IO.File.Exists(attachmentInputFile)) Qe.y(33554433, "The input file does not exist");
                        System.IO.Stream aFile;
                        if (!Qe.W(attachmentInputFile))
                            aFile = zs.d(attachmentInputFile);
                        else if (attachmentInputStream == null)
                            aFile = zs.X(attachmentInputBytes);
                        else
                            aFile = attachmentInputStream;
                        // Every source is rewound, including a caller-supplied stream, so it is
                        // sent from its start.
                        aFile.Position = 0L;
                        // The last argument is false only for the caller's own
                        // attachmentInputStream.
                        int index = multipart.AddContentStream(attachmentContentId, attachmentContentType, aFile, aFile != attachmentInputStream);
                        TElHTTPMultipartWriterPart item = multipart[index];
                        item.Filename = attachmentFilename;
                        item.ContentDescription = attachmentContentDescription;
                        if (cancel) break;
                    }
                    W();
                    System.IO.Stream replyStream = new System.IO.MemoryStream();
                    try
                    {
                        eaq.OutputStream = replyStream;
                        SetRequestContentType();
                        part.ContentType = eaq.RequestParameters.ContentType;
                        J(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient", eaq);
                        J(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList", multipart);
                        // Uses the related multipart mode, with relatedStartInfo and the type
                        // chosen above.
                        eaq.PostMultipart(aURL, TSBHTTPMultipartMode.hmpRelated, aWSAMessageID, relatedStartInfo, m_Type, multipart);
                        J(0, "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient", eaq);
                        ProcessReply();
                    }
                    finally
                    {
                        F();
                        eaq.Close(true);
                        eaq.OutputStream = null;
                        { object tmpObject = replyStream; Qe.G(ref tmpObject); replyStream = (System.IO.Stream)tmpObject; };
                    }
                }
                finally
                {
                    { object tmpObject = messageStream; Qe.G(ref tmpObject); messageStream = (System.IO.Stream)tmpObject; };
                    { object tmpObject = multipart; Qe.G(ref tmpObject); multipart = (TElHTTPMultipartWriterList)tmpObject; };
                }
            }
            catch (Qr)
            {
                throw;
            }
            catch (Exception E2)
            {
                zs.u(E2, "Failed to send the message");
            }
        }

        /// <summary>
        /// D and B expose the version and the response stage through the named attribute types; B
        /// is read-only.
        /// </summary>
        [az("SOAPProtocolVersion")]
        public int D
        {
            get
            {
                return Jf();
            }
            set
            {
                jB(value);
            }
        }

        [az("SOAPResponseTypeEnum")]
        public int B
        {
            get
            {
                return Jq();
            }
        }

        /// <summary>
        /// Jz and yC supply the first fault's code and string to RaiseServiceFault.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string Jz()
        {
            return Jr();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string yC()
        {
            return Js();
        }

        public override QH.Xe vl() => Ni.C;

        /// <summary>
        /// Ni.C is the one static instance that vl returns. Its w builds a new duG from an owner
        /// and a pattern.
        /// </summary>
        public new class Ni : pa.oH
        {
            internal static readonly Ni C;
            public override Type vf() => typeof(duG);
            static Ni()
            {
                C = new Ni();
            }
            public override object w(object O, object L) => new duG(O, L);
            public override void vr() => base.vr();
            public override void vq() => base.vq();
            public Ni()
            {
            }
        }

        /// <summary>
        /// Chooses the richest message available, and every branch uses 33554438. Example: code
        /// "soap:Server" with an empty string gives the code-only form; no code at all gives the
        /// plain message.
        /// </summary>
        private void RaiseServiceFault()
        {
            if (!Qe.W(Jz()) && !Qe.W(yC())) Qe.d(33554438, "SOAP service failed, code: {0}, message: {1}", new object[]{Jz(), yC()});
            else if (!Qe.W(Jz())) Qe.d(33554438, "SOAP service failed, code: {0}", new object[]{Jz()});
            else Qe.y(33554438, "SOAP service failed");
        }

        /// <summary>
        /// Unlike the request side, this overwrites any configured version. Values other than 1 or
        /// 2 leave it unchanged.
        /// </summary>
        private void UpdateSOAPVersion(TElXMLSOAPMessage aMessage)
        {
            if (aMessage.SOAPVersion == 1)
                soapVersion = 1;
            else if (aMessage.SOAPVersion == 2)
                soapVersion = 2;
        }

        /// <summary>
        /// Only the first body entry is checked. It counts as a fault only if it is named Fault and
        /// lies in the envelope's own namespace.
        /// </summary>
        private bool IsFaultMessage(TElXMLSOAPMessage aMessage)
        {
            bool result = false;
            if (aMessage.Envelope.Body.EntryCount > 0)
            {
                TElXMLDOMElement entry = aMessage.Envelope.Body[0].XMLElement;
                if (entry.LocalName == "Fault" && entry.NamespaceURI == aMessage.Envelope.XMLElement.NamespaceURI)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Tries every body entry, not just the first. Entries that fail to load as faults are
        /// handed to Qe.G and dropped, so faults can end up shorter than EntryCount.
        /// </summary>
        private void LoadFaults(TElXMLSOAPMessage aMessage)
        {
            int loopLimit4 = aMessage.Envelope.Body.EntryCount - 1;
            int j = 0;
            if (j <= loopLimit4)
            {
                loopLimit4++;
                do
                {
                    TElXMLDOMElement entry = aMessage.Envelope.Body[j].XMLElement;
                    TElXMLSOAPFault fault = new TElXMLSOAPFault(aMessage.SOAPVersion, aMessage.Envelope.NamespaceURI);
                    try
                    {
                        fault.LoadFromXML(entry);
                        faults.Add(fault);
                    }
                    catch (Exception)
                    {
                        { object tmpObject = fault; Qe.G(ref tmpObject); fault = (TElXMLSOAPFault)tmpObject; };
                    }
                    j++;
                }
                while (j != loopLimit4);
            }
        }
    }
}

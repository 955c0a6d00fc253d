/*
 * Builds a SOAP request from an input file, stream or byte buffer, posts it over HTTP through cth,
 * and turns the reply into a response document, a first body element or a list of faults. GP and b
 * each start with ResetState. PrepareMessage then writes the envelope into a memory stream,
 * SetRequestHeaders chooses the headers, and ProcessReply finishes; b also packs the envelope and
 * its attachments into a multipart related body. The protocol version in edp is shared:
 * PrepareMessage may take it from the input, it steers the content type, and the parsed reply
 * overwrites it. Results last until the next send or SU: edz and eea hold the parsed reply, R the
 * faults and edy how far parsing got, while Cv and G expose extra settings by name.
 */
using System;
using System.Collections;

namespace sbx200d {
/// <summary>
/// A SOAP web service client.
/// </summary>
[CK("SOAPClient", 925, "")]
public partial class Tqx : LP {

    /// <summary>
    /// Clears the previous call's results so the getters never report a stale reply. It clears the
    /// faults, hands the reply document edz to ga.L and stores back what ga.L leaves, nulls the
    /// first-body-element pointer eea, zeroes the progress level edy and resets both output
    /// buffers.
    /// </summary>
    void ResetState() {
        Tqx client = this;
        client.ClearFaults();
        object item = edz;
        ga.L(ref item);
        edz = (SBXMLCore.TElXMLDOMDocument) item;
        eea = null;
        edy = 0;
        edl = ga.I();
        i = ga.I();
    }

    /// <summary>
    /// Hands each fault in R to ga.L, then empties the list. The bound starts at Count - 1 and is
    /// raised by one, so with three faults last becomes 3 and indexes 0, 1 and 2 are visited. With
    /// no faults last is -1 and the loop body never runs.
    /// </summary>
    void ClearFaults() {
        int last = R.Count - 1;
        int index = 0;
        if (index <= last) {
            last++;
            do {
                SBXMLSOAPClient.TElXMLSOAPFault fault =
                    R[index] as SBXMLSOAPClient.TElXMLSOAPFault;
                object item = fault;
                ga.L(ref item);
                fault = (SBXMLSOAPClient.TElXMLSOAPFault) item;
                ++index;
            } while (index != last);
        }
        R.Clear();
    }

    /// <summary>
    /// Writes the outgoing message into output and rewinds it. The input comes from file S, stream
    /// edh or buffer edk. With SkipInputProcessing (l) it is copied byte for byte. Otherwise it is
    /// parsed as XML and, if it does not read as a SOAP message, wrapped in a new envelope whose
    /// body holds the input.
    /// </summary>
    void PrepareMessage(System.IO.Stream output) {
        Tqx client = this;
        // A file input and a stream input cannot both be given, and a named file must exist; both
        // checks run before any stream is opened.
        if (!ga.f(S) && edh != null) ga.I(1048578, "Either input filename " +
            "or input stream should be specified, but not both");
        if (!ga.f(S) && !System.IO.File.Exists(S)) ga.I(33554433, "The " +
            "input file does not exist");
        // The output pair is checked here too, before anything is sent, although the reply is only
        // written to U or W later in ProcessReply.
        if (!ga.f(U) && (System.IO.Stream) this.W != null) ga.I(1048578, "Either " +
            "output filename or output stream should be specified, but not both");
        System.IO.Stream input;
        // The order is file first, then the caller's stream edh, then a stream that Cj.c builds
        // from the edk buffer. The choice matters in the outer finally block, which releases only
        // streams that the caller did not supply.
        if (!ga.f(S)) input = Cj.b(S); else if (edh == null) input =
            Cj.c(edk); else input = edh;
        SBXMLCore.TElXMLDOMDocument document, envelopeDocument;
        SBXMLSOAP.TElXMLSOAPMessage message;
        bool notSoap;
        short version;
        SBXMLCore.TElXMLDOMElement bodyElement;
        SBXMLCore.TElXMLDOMNode node;
        object item;
        try {
            // In raw mode no envelope is built and edp keeps the caller's value, so
            // SetRequestHeaders later treats 0 the same way as version 2.
            if (l) SBStreams.__Global.CopyStream(input, output, 0L,
                SBStreams.__Global.StreamSize(input), false); else {
                document = new SBXMLCore.TElXMLDOMDocument();
                envelopeDocument = null;
                message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase) null);
                try {
                    try {
                        document.LoadFromStream(input);
                    } catch (Exception e) {
                        Cj.s(e, "Failed to load the file");
                    }
                    notSoap = false;
                    try {
                        message.LoadFromXML(document);
                        // The else binds to the inner if, so the version is taken from the input
                        // only while edp is 0. An explicit 1 or 2 set by the caller is kept even
                        // when the input uses the other version.
                        if (edp == 0) if (message.SOAPVersion == 1) edp = 1;
                        else if (message.SOAPVersion == 2) edp = 2;
                    } catch (Exception) {
                        // Failing to read the document as a SOAP message is not an error here; it
                        // only marks the input as plain XML to be wrapped below.
                        notSoap = true;
                    }
                    if (notSoap) {
                        envelopeDocument = new SBXMLCore.TElXMLDOMDocument();
                        // An unset edp (0) gives a version 2 envelope, but edp itself stays 0.
                        if (edp == 1) version = 1; else version = 2;
                        string prefix = edu;
                        int prefixLength;
                        if (prefix != null) prefixLength = prefix.Length; else {
                            prefixLength = 0;
                        }
                        // The SOAPPrefix setting (edu) is used only when it is non-empty; a null
                        // or empty prefix takes the overload without a prefix.
                        if (prefixLength > 0) message.CreateEnvelope(envelopeDocument, version, edu); else
                            message.CreateEnvelope(envelopeDocument, version);
                        message.Envelope.CreateBody();
                        message.Envelope.Body.XMLElement.SetAttributeNS
                            (message.Envelope.XMLElement.NamespaceURI,
                             "encodingStyle",
                             "http://schemas.xmlsoap.org/soap/encoding/");
                        // A wrapper element named eds in namespace edt is added unless the input
                        // root already matches. The root's local name is compared with what
                        // XMLGetLocalName returns for eds, and its namespace with edt. On a match
                        // the root itself is cloned into the body; an empty eds skips wrapping
                        // altogether.
                        if (!ga.f(eds) && (document.DocumentElement.LocalName !=
                            SBXMLCore.__Global.XMLGetLocalName(eds) ||
                            document.DocumentElement.NamespaceURI != edt)) {
                            bodyElement = envelopeDocument.CreateElementNS(edt, eds);
                            node = document.FirstChild;
                            while (true) {
                                if (node == null) {
                                    break;
                                }
                                // Every top-level node of the input document is cloned into the
                                // wrapper, starting from FirstChild and following siblings, not
                                // only the root element.
                                bodyElement.AppendChild(node.CloneNode(true, envelopeDocument));
                                node = node.NextSibling;
                            }
                        } else bodyElement =
                            (SBXMLCore.TElXMLDOMElement) document.DocumentElement.CloneNode
                                (true, envelopeDocument);
                        message.Envelope.Body.XMLElement.AppendChild(bodyElement);
                        message.Envelope.Body.ReloadEntries();
                        item = document;
                        ga.L(ref item);
                        document = (SBXMLCore.TElXMLDOMDocument) item;
                        // The envelope document takes the place of the input document, which was
                        // released just above. envelopeDocument is nulled so the finally block
                        // releases the envelope only once, through document.
                        document = envelopeDocument;
                        envelopeDocument = null;
                    }
                    // Both objects are passed to P under fixed names before they are saved, while
                    // they are still alive; the finally block releases them afterwards.
                    client.P(0, "SOAPClient.PrepareMessage.SOAPMessage", message);
                    client.P(0, "SOAPClient.PrepareMessage.XMLDocument", document);
                    // The envelope is written with the encoding in O. SetRequestHeaders appends
                    // the same O as the charset, so the body and its header name one encoding.
                    document.SaveToStream(output, 0, O);
                } finally {
                    item = message;
                    ga.L(ref item);
                    message = (SBXMLSOAP.TElXMLSOAPMessage) item;
                    item = document;
                    ga.L(ref item);
                    document = (SBXMLCore.TElXMLDOMDocument) item;
                    item = envelopeDocument;
                    ga.L(ref item);
                    envelopeDocument = (SBXMLCore.TElXMLDOMDocument) item;
                }
            }
        } finally {
            // The caller's edh stream is left as it is; a stream opened here from S or edk is
            // handed to ga.L.
            if (input != edh) {
                item = input;
                ga.L(ref item);
                input = (System.IO.Stream) item;
            }
        }
        // Rewinding lets the HTTP post or the multipart writer read the request from its start.
        output.Position = 0L;
    }

    /// <summary>
    /// Chooses the request Content-Type from edp. Version 1 uses text/xml with a separate
    /// SOAPAction header; any other value, including 0, uses application/soap+xml with the action
    /// as a parameter. A non-empty edn replaces only the media type. Example: edp 2, edn empty, O
    /// "utf-8", edq true and edo "urn:Get" give application/soap+xml; charset=utf-8;
    /// action="urn:Get".
    /// </summary>
    void SetRequestHeaders() {
        string contentType;
        if (edp == 1) {
            if (!ga.f(edn)) contentType = edn; else contentType = "text/xml";
            if (!ga.f(O)) contentType = contentType + "; charset=" + O;
            cth.RequestParameters.ContentType = contentType;
            // When UseSOAPAction is on, this call is made even when edo is empty.
            if (edq) SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(cth.
                RequestParameters.CustomHeaders, "SOAPAction", edo);
        } else {
            if (!ga.f(edn)) contentType = edn; else contentType = "application/soap+xml";
            if (!ga.f(O)) contentType = contentType + "; charset=" + O;
            if (edq) contentType = contentType + "; action=\"" + edo + "\"";
            cth.RequestParameters.ContentType = contentType;
        }
    }

    /// <summary>
    /// Reads the HTTP reply from cth and turns it into results. In a multipart reply the first part
    /// is the SOAP content and the rest are attachments. The content goes to Cj.h together with U
    /// and W, and the HTTP status is checked. Unless SkipOutputParsing is on, the XML is then
    /// parsed into edz, eea or R. A 5xx status is still parsed but reported as a failure at the
    /// end.
    /// </summary>
    void ProcessReply() {
        Tqx client = this;
        bool failed = false;
        SBHTTPSCommon.TElHTTPMultipartReaderList parts = null;
        bool multipart = cth.IsResponseMultipart;
        System.IO.Stream content;
        if (multipart) {
            try {
                parts = cth.MultipartResponse;
                // Only a flat multipart reply with at least one part is handled; an empty list or
                // a nested multipart first part is rejected.
                if (parts.Count < 1 ||
                    parts.get_ValuesByIndex(0).IsMultipart) throw new
                    SBHTTPSCommon.EElHTTPSContentError("This format is not " +
                    "supported. Please use MultipartOutput property instead.");
            } catch (Exception) {
                // Before the error is rethrown, the whole raw response is still passed to Cj.h and
                // its result is stored in edl.
                edl = Cj.h(cth.OutputStream, U, this.W, ctm);
                throw;
            }
            // Cj.c builds a new stream from the first part's content. That stream belongs to this
            // method and is released in the finally block, unlike cth.OutputStream in the
            // single-part case.
            content = Cj.c(parts.get_ValuesByIndex(0).Content);
        } else content = cth.OutputStream;
        int last, index, statusCode;
        SBXMLSOAP.TElXMLSOAPMessage message;
        SBXMLCore.TElXMLDOMElement entry;
        SBXMLSOAPClient.TElXMLSOAPFault fault;
        object item;
        try {
            edl = Cj.h(content, U, this.W, ctm);
            if (multipart) {
                // Parts after the first are attachments. For each one, edw takes the part's
                // filename before the BeforeReceiveAttachment event fires, so the
                // AttachmentFilename setting reads that name during the event. Cj.d then receives
                // the part's content, C and edj, and its result is stored in i.
                last = parts.Count - 1;
                index = 1;
                if (index <= last) {
                    last++;
                    do {
                        edw = parts.get_ValuesByIndex(index).FileName;
                        client.DoBeforeReceiveAttachment();
                        this.i = Cj.d(parts.get_ValuesByIndex(index).Content, C, edj,
                            ctm);
                        ++index;
                    } while (index != last);
                }
            }
            statusCode = cth.ServerStatusCode;
            // Only 2xx and 5xx statuses pass. 404 (between 300 and 499), 199 and 600 are reported
            // here. 500 passes and marks the call as failed, so a SOAP fault in the body can still
            // be parsed.
            if (statusCode < 200 || statusCode > 299 && statusCode < 500 ||
                statusCode > 599) ga.w(33554689,
                                       "Unexpected HTTP "
                                       + "status code: {0}",
                                       new object[] {
                                           statusCode
                                       });
            if (statusCode >= 500) failed = true;
            // edy 1 means a reply with an accepted status arrived. It becomes 2 once the XML loads
            // and 3 once the XML reads as a SOAP message.
            edy = 1;
            // With SkipOutputParsing on, edz, eea and R stay empty. A 5xx status then gets only
            // the generic failure message, because no fault was read.
            if (edr) {
                if (failed) ga.I(33554690, "SOAP service failed");
                return;
            }
            edz = new SBXMLCore.TElXMLDOMDocument();
            try {
                // The stream has already been handed to Cj.h, so it is rewound before loading.
                content.Position = 0L;
                edz.LoadFromStream(content);
                edy = 2;
                client.P(0, "SOAPClient.ProcessReply.XMLDocument", edz);
                message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase) null);
                try {
                    message.LoadFromXML(edz);
                    edy = 3;
                    // The reply's version overrides edp whatever the caller set, so later version
                    // reads report what the service used.
                    if (message.SOAPVersion == 1) edp = 1; else if (message.SOAPVersion
                        == 2) edp = 2;
                    // On a failed status every body entry is tried as a fault. Entries that do not
                    // load are released and skipped, so R can hold fewer items than the body has
                    // entries.
                    if (failed) {
                        last = message.Envelope.Body.EntryCount - 1;
                        index = 0;
                        if (index <= last) {
                            last++;
                            do {
                                entry = message.Envelope.Body[index].XMLElement;
                                fault = new
                                    SBXMLSOAPClient.TElXMLSOAPFault
                                    (message.SOAPVersion,message.Envelope.NamespaceURI);
                                try {
                                    fault.LoadFromXML(entry);
                                    R.Add(fault);
                                } catch (Exception) {
                                    item = fault;
                                    ga.L(ref item);
                                    fault = (SBXMLSOAPClient.TElXMLSOAPFault) item;
                                }
                                ++index;
                            } while (index != last);
                        }
                    } else if (message.Envelope.Body.EntryCount > 0) eea =
                        message.Envelope.Body[0].XMLElement;
                    client.P(0, "SOAPClient.ProcessReply.SOAPMessage", (object) message);
                } finally {
                    item = message;
                    ga.L(ref item);
                    message = (SBXMLSOAP.TElXMLSOAPMessage) item;
                }
            } catch (Exception) {
                item = edz;
                ga.L(ref item);
                edz = (SBXMLCore.TElXMLDOMDocument) item;
                eea = null;
            }
            // The failure message uses the first fault in R. It shows the code and string when
            // both are non-empty, the code alone when only the code is set, and otherwise a
            // generic text, which is also used when R is empty.
            if (failed) if (!ga.f(client.hi()) && !ga.f(client.ho())) ga.w(33554690, "SOAP " +
                                                                "service " +
                                                                "failed, code: " 
                                                                + "{0}, " +
                                                                "message: {1}",
                                                              new object[] {
                                                                  client.hi(),
                                                                  client.ho()
                                                              }); else if (!
                ga.f(client.hi())) ga.w(33554690, "SOAP service failed, code: {0}",
                                   new object[] {
                                       client.hi()
                                   }); else ga.I(33554690, "SOAP service " +
                                                 "failed");
        } finally {
            // Only the stream made from a multipart part is released here; in the single-part case
            // the content is cth.OutputStream, which GP and b own.
            if (multipart) {
                item = content;
                ga.L(ref item);
                content = (System.IO.Stream) item;
            }
        }
    }

    /// <summary>
    /// The event fires only when a TqY handler was attached through CC.
    /// </summary>
    void DoBeforeReceiveAttachment() {
        object handler = D;
        if (handler != null) (handler as TqY).FireBeforeReceiveAttachment();
    }

    /// <summary>
    /// Asks the handler whether the attachment just prepared is the last one. The flag array comes
    /// from ga.Oe(true) and is read back with ga.OO after the event. With no handler the answer
    /// stays true, so b sends exactly one attachment.
    /// </summary>
    bool DoBeforeSendAttachment() {
        bool lastAttachment = true;
        object handler = D;
        if (handler != null) {
            bool[] flag = ga.Oe(true);
            (handler as TqY).FireBeforeSendAttachment(flag);
            lastAttachment = ga.OO(flag);
        }
        return lastAttachment;
    }

    /// <summary>
    /// Serves the Fault names for Cv. FaultCount returns the size of R. Any other name addresses
    /// one fault: when ga.u accepts the name, ga.t and ga.Q supply the property and the index;
    /// otherwise the index is 0. With R empty, every name except FaultCount fails the bound check.
    /// </summary>
    string GetFaultProperty(string name) {
        string result = default;
        try {
            if (SBStrUtils.__Global.StringEquals(name, "FaultCount", true)) {
                result = Sl().CH(R.Count);
                return result;
            }
            string propertyName;
            int index;
            if (ga.u(name)) {
                propertyName = ga.t(name);
                index = ga.Q(name);
            } else {
                propertyName = name;
                index = 0;
            }
            if (index < 0 || index >= R.Count) ga.I(1048580, "Property index out " +
                                                      "of bound");
            SBXMLSOAPClient.TElXMLSOAPFault fault =
                R[index] as SBXMLSOAPClient.TElXMLSOAPFault;
            // Each value passes through StringToXMLString and Sl().CH before it is returned.
            // FaultXML gives the fault element's whole outer XML.
            if (SBStrUtils.__Global.StringEquals(propertyName, "FaultXML", true)) result =
                Sl().CH(SBXMLUtils.__Global.StringToXMLString(fault.XMLElement.
                                                                OuterXML));
            else if (SBStrUtils.__Global.StringEquals(propertyName, "FaultActor", true)) result =
                Sl().CH(SBXMLUtils.__Global.StringToXMLString(fault.FaultActor));
            else if (SBStrUtils.__Global.StringEquals(propertyName, "FaultCode", true)) result =
                Sl().CH(SBXMLUtils.__Global.StringToXMLString(fault.FaultCode));
            else if (SBStrUtils.__Global.StringEquals(propertyName, "FaultDetail", true)) result
                = Sl().CH(SBXMLUtils.__Global.StringToXMLString(fault.Detail));
            else if (SBStrUtils.__Global.StringEquals(propertyName, "FaultString", true)) result
                = Sl().CH(SBXMLUtils.__Global.StringToXMLString(fault.FaultString));
            else ga.r("Unknown config property name: " + name);
        } catch (gY) {
            // gY errors pass on unchanged; any other exception goes to Cj.R with code 1048580 and
            // "Invalid value".
            throw;
        } catch (Exception e) {
            Cj.R(e, 1048580, "Invalid value");
        }

        return result;
    }

    /// <summary>
    /// Only a TqY becomes the event target D; an object of any other type leaves D unchanged.
    /// </summary>
    protected override void CC(object p, object q) {
        if (p is TqY) D = (TqY) p;
    }

    protected override void SJ() {
        base.SJ();
    }

    /// <summary>
    /// Specifies the input filename.
    /// </summary>
    public string y() {
        return S;
    }

    /// <summary>
    /// Specifies the input filename.
    /// </summary>
    public void w(string p) {
        S = p;
    }

    /// <summary>
    /// Specifies the output file name.
    /// </summary>
    public string r() {
        return U;
    }

    /// <summary>
    /// Specifies the output file name.
    /// </summary>
    public void m(string p) {
        U = p;
    }

    /// <summary>
    /// Specifies the file with the attachment's content.
    /// </summary>
    public string u() {
        return n;
    }

    /// <summary>
    /// Specifies the file with the attachment's content.
    /// </summary>
    public void I(string p) {
        n = p;
    }

    /// <summary>
    /// Specifies the file to receive the attachment's content.
    /// </summary>
    public string d() {
        return C;
    }

    /// <summary>
    /// Specifies the file to receive the attachment's content.
    /// </summary>
    public void u(string p) {
        C = p;
    }

    /// <summary>
    /// Input stream with the SOAP message.
    /// </summary>
    public System.IO.Stream a() {
        return edh;
    }

    /// <summary>
    /// Input stream with the SOAP message.
    /// </summary>
    public void h(System.IO.Stream p) {
        edh = p;
    }

    /// <summary>
    /// Output stream to receive the SOAP message.
    /// </summary>
    public System.IO.Stream s() {
        return this.W;
    }

    /// <summary>
    /// Output stream to receive the SOAP message.
    /// </summary>
    public void Q(System.IO.Stream p) {
        this.W = p;
    }

    /// <summary>
    /// Specifies the input stream with the attachment's content.
    /// </summary>
    public System.IO.Stream o() {
        return edi;
    }

    /// <summary>
    /// Specifies the input stream with the attachment's content.
    /// </summary>
    public void E(System.IO.Stream p) {
        edi = p;
    }

    /// <summary>
    /// Specifies an output stream to receive the attachment's content.
    /// </summary>
    public System.IO.Stream m() {
        return edj;
    }

    /// <summary>
    /// Specifies an output stream to receive the attachment's content.
    /// </summary>
    public void k(System.IO.Stream p) {
        edj = p;
    }

    /// <summary>
    /// In-memory input buffer with the SOAP message.
    /// </summary>
    public byte[] L() {
        return edk;
    }

    /// <summary>
    /// In-memory input buffer with the SOAP message.
    /// </summary>
    public void t(byte[] p) {
        edk = ga.OQ(p);
    }

    /// <summary>
    /// In-memory output buffer for the SOAP message.
    /// </summary>
    public byte[] j() {
        // Holds what Cj.h returned in ProcessReply, including when a multipart reply was rejected;
        // ResetState empties it at the start of each send.
        return edl;
    }

    /// <summary>
    /// In-memory input buffer with the attachment's content.
    /// </summary>
    public byte[] V() {
        return edm;
    }

    /// <summary>
    /// In-memory input buffer with the attachment's content.
    /// </summary>
    public void V(byte[] p) {
        edm = ga.OQ(p);
    }

    /// <summary>
    /// In-memory output buffer for the attachment's content.
    /// </summary>
    public byte[] hg() {
        // Filled from the attachment parts of a multipart reply, with each part assigning it in
        // turn.
        return this.i;
    }

    /// <summary>
    /// The encoding to use when the SOAP envelope is created and sent to the
    /// service.
    /// </summary>
    public string hh() {
        return O;
    }

    /// <summary>
    /// The encoding to use when the SOAP envelope is created and sent to the
    /// service.
    /// </summary>
    public void f(string p) {
        O = p;
    }

    /// <summary>
    /// Overrides the Content-Type value otherwise chosen by the SOAP
    /// protocol version.
    /// </summary>
    public string ht() {
        return edn;
    }

    /// <summary>
    /// Overrides the Content-Type value otherwise chosen by the SOAP
    /// protocol version.
    /// </summary>
    public void j(string p) {
        edn = p;
    }

    /// <summary>
    /// Explicitly defined SOAPAction, used in conjunction with the
    /// UseSOAPAction config property.
    /// </summary>
    public string hF() {
        return edo;
    }

    /// <summary>
    /// Explicitly defined SOAPAction, used in conjunction with the
    /// UseSOAPAction config property.
    /// </summary>
    public void y(string p) {
        edo = p;
    }

    /// <summary>
    /// SOAP protocol version used to communicate to the service.
    /// </summary>
    public int hb() {
        return edp;
    }

    /// <summary>
    /// SOAP protocol version used to communicate to the service.
    /// </summary>
    public void Z([gu("SOAPProtocolVersion")] int p) {
        // Any value other than 1 or 2 becomes 0, the automatic mode. PrepareMessage then takes the
        // version from a SOAP input and builds a version 2 envelope for plain XML. Example: Z(3)
        // stores 0.
        if (p == 1 || p == 2) edp = p; else
            edp = 0;
    }

    /// <summary>
    /// Optional name of the element that wraps the input content inside the
    /// SOAP body.
    /// </summary>
    public string hC() {
        return eds;
    }

    /// <summary>
    /// Optional name of the element that wraps the input content inside the
    /// SOAP body.
    /// </summary>
    public void Gc(string p) {
        eds = p;
    }

    /// <summary>
    /// Namespace URI of the element that wraps the input content inside the
    /// SOAP body.
    /// </summary>
    public string hX() {
        return edt;
    }

    /// <summary>
    /// Namespace URI of the element that wraps the input content inside the
    /// SOAP body.
    /// </summary>
    public void GG(string p) {
        edt = p;
    }

    /// <summary>
    /// The local name of the first element of the Body section of the service
    /// response.
    /// </summary>
    public string hE() {
        // Both eea and edz must be set. eea is assigned only after a successful parse of a reply
        // whose status was not 5xx, and edz holds the element. Otherwise an empty string is
        // returned, as in the three getters below.
        if (eea != null && edz != null) return SBXMLUtils.__Global.XMLStringToString(eea.LocalName); else
            return "";
    }

    /// <summary>
    /// The namespace URI of the first element of the Body section of the
    /// service response.
    /// </summary>
    public string hW() {
        if (eea != null && edz != null) return
            SBXMLUtils.__Global.XMLStringToString(eea.NamespaceURI); else
            return "";
    }

    /// <summary>
    /// The XML of the first element of the Body section of the service
    /// response.
    /// </summary>
    public string hq() {
        if (eea != null && edz != null) return
            SBXMLUtils.__Global.XMLStringToString(eea.OuterXML); else return "";
    }

    /// <summary>
    /// The text content of the first element of the Body section of the
    /// service response.
    /// </summary>
    public string hK() {
        if (eea != null && edz != null) return
            SBXMLUtils.__Global.XMLStringToString(eea.TextContent); else
            return "";
    }

    /// <summary>
    /// Indicates how far the service response was parsed.
    /// </summary>
    public int hp() {
        // 0 means no reply yet or just reset, 1 an accepted status, 2 a reply that is XML and 3 a
        // reply that is a SOAP message; ProcessReply sets these values.
        return edy;
    }

    /// <summary>
    /// A FaultActor element returned by the service, if any.
    /// </summary>
    public string hy() {
        // These four fault getters read only the first fault in R; the other faults are reachable
        // through the indexed Fault config names.
        if (R.Count > 0) return (R[0] as
            SBXMLSOAPClient.TElXMLSOAPFault).FaultActor; else return "";
    }

    /// <summary>
    /// A FaultCode element returned by the service, if any.
    /// </summary>
    public string hr() {
        if (R.Count > 0) return (R[0] as
            SBXMLSOAPClient.TElXMLSOAPFault).FaultCode; else return "";
    }

    /// <summary>
    /// A Detail element returned by the service, if any.
    /// </summary>
    public string hu() {
        if (R.Count > 0) return (R[0] as SBXMLSOAPClient.TElXMLSOAPFault)
            .Detail; else
            return "";
    }

    /// <summary>
    /// A FaultString element returned by the service, if any.
    /// </summary>
    public string hd() {
        if (R.Count > 0) return (R[0] as
            SBXMLSOAPClient.TElXMLSOAPFault).FaultString; else return "";
    }
    /// <summary>
    /// Reads named settings. The attachment names return values that b uses as outgoing part
    /// headers; ProcessReply also sets AttachmentFilename for incoming parts. Exact names are tried
    /// first, then any name that starts with Fault goes to GetFaultProperty, and unknown names go
    /// to base.Cv.
    /// </summary>
    protected override string Cv(string p) {
        Tqx client = this;
        if (SBStrUtils.__Global.StringEquals(p, "UseSOAPAction", true)) return
            Sl().CH(edq);
        else if (SBStrUtils.__Global.StringEquals(p, "SOAPPrefix", true))
            return Sl().CH(edu);
        else if (SBStrUtils.__Global.StringEquals(p, "SkipInputProcessing",
                                                  true)) return Sl().CH(l);
        else if (SBStrUtils.__Global.StringEquals(p, "SkipOutputParsing", true))
            return Sl().CH(edr);
        else if (SBStrUtils.__Global.StringEquals(p, "RelatedStartInfo", true))
            return Sl().CH(J);
        else if (SBStrUtils.__Global.StringEquals(p, "RelatedType", true))
            return Sl().CH(edv);
        else if (SBStrUtils.__Global
                     .StringEquals(p, "AttachmentFilename", true)) return Sl()
                .CH(edw);
        else if (SBStrUtils.__Global.StringEquals(p,
                                                  "AttachmentContentDescription",
                                                  true)) return Sl().CH(T);
        else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentId", true))
            return Sl().CH(edx);
        else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentType",
                                                  true)) return
                Sl().CH(Y); else if (SBStrUtils.__Global.StringStartsWith(p,
                                                                          "Fault",
                                                                          true))
            return client.GetFaultProperty(p); else return base.Cv(p);
    }

    /// <summary>
    /// Writes named settings. Booleans are parsed by Sl().c with the current value as the second
    /// argument, and strings by Sl().n. There is no Fault branch, so fault names fall through to
    /// base.G.
    /// </summary>
    protected override void G(string p, string q) {
        if (SBStrUtils.__Global.StringEquals(p, "UseSOAPAction", true)) edq =
            Sl().c(q, edq);
        else if (SBStrUtils.__Global.StringEquals(p, "SOAPPrefix", true)) edu =
            Sl().n(q);
        else if (SBStrUtils.__Global.StringEquals(p, "SkipInputProcessing",
                                                  true)) l = Sl().c(q, l);
        else if (SBStrUtils.__Global.StringEquals(p, "SkipOutputParsing", true))
            edr = Sl().c(q, edr);
        else if (SBStrUtils.__Global.StringEquals(p, "RelatedStartInfo", true))
            J = Sl().n(q);
        else if (SBStrUtils.__Global.StringEquals(p, "RelatedType", true)) edv =
            Sl().n(q);
        else if (SBStrUtils.__Global
                     .StringEquals(p, "AttachmentFilename", true)) edw =
                     Sl().n(q);
        else if (SBStrUtils.__Global.StringEquals(p,
                                                  "AttachmentContentDescription",
                                                  true)) T = Sl().n(q);
        else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentId", true))
            edx = Sl().n(q);
        else if (SBStrUtils.__Global.StringEquals(p, "AttachmentContentType",
                                                  true)) Y = Sl().n(q);
        else
            base.G(p, q);
    }

    /// <summary>
    /// Defaults are UTF-8 encoding, UseSOAPAction on, automatic version (0), input and output
    /// processing on, empty names and paths, and no reply state.
    /// </summary>
    public Tqx(object p, object q) : base(p, q) {
        S = "";
        U = "";
        n = "";
        C = "";
        edh = null;
        this.W = null;
        edi = null;
        edj = null;
        edk = ga.I();
        edl = ga.I();
        edm = ga.I();
        i = ga.I();
        O = "utf-8";
        edn = "";
        edo = "";
        edp = 0;
        edq = true;
        l = false;
        edr = false;
        eds = "";
        edt = "";
        edu = "";
        J = "";
        edv = "";
        edw = "";
        T = "";
        edx = "";
        Y = "";
        edy = 0;
        edz = null;
        eea = null;
        R = new System.Collections.ArrayList();
    }

    /// <summary>
    /// ClearFaults must run before R itself is handed to ga.L, because it reads and clears the
    /// list. eea is nulled because it points into edz.
    /// </summary>
    public override void SU() {
        Tqx client = this;
        client.ClearFaults();
        object item = R;
        ga.L(ref item);
        R = (System.Collections.ArrayList) item;
        item = edz;
        ga.L(ref item);
        edz = (SBXMLCore.TElXMLDOMDocument) item;
        eea = null;
        base.SU();
    }

    /// <summary>
    /// Sends the prepared request to the SOAP service.
    /// </summary>
    [CM("SendMessage")]
    public void GP(string p) {
        // Sends a single-part request in a fixed order: ResetState, PrepareMessage, base.b and
        // then SetRequestHeaders. The headers come after the envelope is built because
        // PrepareMessage may set edp from the input. Post and ProcessReply follow, and the finally
        // blocks clean up however the send ends.
        Tqx client = this;
        client.ResetState();
        if (ga.f(p)) ga.I(1048577, "The URL is empty");
        try {
            System.IO.Stream request = new System.IO.MemoryStream();
            System.IO.Stream response;
            object item;
            try {
                client.PrepareMessage(request);
                // base.b is paired with base.L in the inner finally block, which also runs when
                // posting or reply processing fails.
                base.b();
                response = new System.IO.MemoryStream();
                try {
                    // The reply bytes land in response through cth.OutputStream, which
                    // ProcessReply reads in the single-part case. The property is cleared before
                    // response is released.
                    cth.OutputStream = response;
                    client.SetRequestHeaders();
                    client.P(0, "SOAPClient.BeforeSendMessage.HTTPSClient",
                         cth);
                    // PrepareMessage rewound the request stream, so Post sends it from its start.
                    cth.Post(p, request, false);
                    client.P(0, "SOAPClient.AfterSendMessage.HTTPSClient",
                         cth);
                    client.ProcessReply();
                } finally {
                    base.L();
                    cth.Close(true);
                    cth.OutputStream = null;
                    item = response;
                    ga.L(ref item);
                    response = (System.IO.Stream) item;
                }
            } finally {
                item = request;
                ga.L(ref item);
                request = (System.IO.Stream) item;
            }
        } catch (gY) {
            // gY errors keep their identity; any other exception goes to Cj.s with "Failed to send
            // the message".
            throw;
        } catch (Exception e) {
            Cj.s(e, "Failed to send the message");
        }
    }

    /// <summary>
    /// Sends the prepared request, along with the attachment, to the SOAP
    /// service.
    /// </summary>
    [CM("SendMessageWithAttachments")]
    public void b(string p, string q) {
        // Sends the envelope as the first part of a multipart related request, with content ID q,
        // followed by one or more attachments. After each attachment is added, the
        // BeforeSendAttachment handler is asked whether it was the last.
        Tqx client = this;
        client.ResetState();
        if (ga.f(p)) ga.I(1048577, "The URL is empty");
        try {
            SBHTTPSCommon.TElHTTPMultipartWriterList parts = new
                SBHTTPSCommon.TElHTTPMultipartWriterList();
            System.IO.Stream request = new System.IO.MemoryStream();
            string relatedType;
            SBHTTPSCommon.TElHTTPMultipartWriterPart messagePart;
            bool lastAttachment;
            System.IO.Stream attachment;
            int partIndex;
            SBHTTPSCommon.TElHTTPMultipartWriterPart attachmentPart;
            System.IO.Stream response;
            object item;
            try {
                client.PrepareMessage(request);
                relatedType = edv;
                // The related type is RelatedType (edv), or else the Content-Type override edn, or
                // else the default for the version. edp is read after PrepareMessage, so a version
                // taken from the input counts. Example: with edv and edn empty, edp 1 gives
                // text/xml, and edp 0 or 2 gives application/soap+xml.
                if (ga.f(relatedType)) if (!ga.f(edn)) relatedType = edn; else if (edp == 1) relatedType =
                    "text/xml"; else relatedType = "application/soap+xml";
                messagePart = new SBHTTPSCommon.TElHTTPMultipartWriterPart();
                // The envelope part sits at index 0 and carries the content ID q, which is also
                // passed to PostMultipart.
                parts.Insert(0, messagePart);
                messagePart.ContentID = q;
                // Read after SetRequestHeaders runs in this call, so it holds the content type
                // for this message.
                client.SetRequestHeaders();
                messagePart.ContentType = cth.RequestParameters.ContentType;
                messagePart.ContentTransferEncoding = "8bit";
                messagePart.Stream = request;
                // The writer is told not to close request, because the outer finally block
                // releases it.
                messagePart.CloseStream = false;
                // Each pass checks the attachment source by the same rules as the message input.
                // File n and stream edi cannot both be given, a named file must exist, and with
                // neither given the edm buffer is used.
                while (true) {
                    lastAttachment = client.DoBeforeSendAttachment();
                    if (!ga.f(n) && edi != null) ga.I(1048578, "Either input " +
                                                              "filename or "
                                                              + "input stream "
                                                              + "should be "
                                                              + "specified, "
                                                              + "but not " +
                                                              "both");
                    if (!ga.f(n) && !System.IO.File.Exists(n)) ga.I(33554433,
                                                                    "The input " 
                                                                    + "file " +
                                                                    "does not "
                                                                    + "exist");
                    if (!ga.f(n)) attachment = Cj.b(n); else if (edi == null) attachment = Cj.c
                                                             (edm); else attachment =
                        edi;
                    attachment.Position = 0L;
                    // The last argument is true for streams opened here from n or edm and false
                    // for the caller's stream edi, so parts marks the two kinds differently.
                    partIndex = parts.AddContentStream(edx, Y, attachment, attachment != edi);
                    attachmentPart = parts[partIndex];
                    attachmentPart.Filename = edw;
                    attachmentPart.ContentDescription = T;
                    // The loop ends only when DoBeforeSendAttachment reports the last attachment.
                    if (lastAttachment) {
                        break;
                    }
                }
                base.b();
                response = new System.IO.MemoryStream();
                try {
                    cth.OutputStream = response;
                    client.SetRequestHeaders();
                    client.P(0,
                         "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient",
                         cth);
                    client.P(0,
                         "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList",
                         parts);
                    // Posts in related mode with the envelope's content ID q, RelatedStartInfo J
                    // and the related type chosen above; the reply then goes through the same
                    // ProcessReply as in GP.
                    cth.PostMultipart(p,
                                      SBHTTPSCommon.TSBHTTPMultipartMode.hmpRelated,
                                      q, J, relatedType, parts);
                    client.P(0,
                         "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient",
                         cth);
                    client.ProcessReply();
                } finally {
                    base.L();
                    cth.Close(true);
                    cth.OutputStream = null;
                    item = response;
                    ga.L(ref item);
                    response = (System.IO.Stream) item;
                }
            } finally {
                // The request stream is released here rather than by the writer, because its part
                // was created with CloseStream false; the part list follows.
                item = request;
                ga.L(ref item);
                request = (System.IO.Stream) item;
                item = parts;
                ga.L(ref item);
                parts = (SBHTTPSCommon.TElHTTPMultipartWriterList) item;
            }
        } catch (gY) {
            throw;
        } catch (Exception e) {
            Cj.s(e, "Failed to send the message");
        }
    }

    /// <summary>
    /// SOAP protocol version used to communicate to the service.
    /// </summary>
    [gu("SOAPProtocolVersion")]
    public int F {
        // Forwards to hb, the same accessor the getter pair uses.
        get {
            Tqx client = this;
            return client.hb();
        }
        // Goes through Z, so an out-of-range value stores 0.
        set {
            Tqx client = this;
            client.Z(value);
        }
    }

    /// <summary>
    /// Indicates how far the service response was parsed.
    /// </summary>
    [gu("SOAPResponseTypeEnum")]
    public int B {
        // Read-only view of edy through hp.
        get {
            Tqx client = this;
            return client.hp();
        }
    }

    /// <summary>
    /// A FaultCode element returned by the service, if any.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string hi() {
        // ProcessReply uses this for its failure message; it is empty when R holds no faults.
        Tqx client = this;
        return client.hr();
    }

    /// <summary>
    /// A FaultString element returned by the service, if any.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public string ho() {
        // Like hi, but returns the first fault's string.
        Tqx client = this;
        return client.hd();
    }
    /// <summary>
    /// Returns the shared cW instance, whose CH, c and n methods the settings code above calls.
    /// </summary>
    public override Zx.VO Sl() {
        return cW.F;
    }

    /// <summary>
    /// SW reports Tqx as the type, and O creates instances from the two constructor arguments.
    /// </summary>
    public class cW :LP.VV {

        public override Type SW() {
            return typeof(Tqx);
        }

        public cW() {
        }

        /// <summary>
        /// The static constructor creates F once, before cW is first used.
        /// </summary>
        static cW() {
            F = new cW();
        }

        public override object O(object p, object q) {
            return new Tqx(p, q);
        }

        public override void SA() {
            base.SA();
        }

        public override void Sp() {
            base.Sp();
        }
    }

}

}

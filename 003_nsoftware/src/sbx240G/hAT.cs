/*
 * Builds a SOAP request from an input file, stream or byte array and posts it through F. The
 * request goes either alone or as the first part of a multipart/related body with attachments, and
 * the reply is parsed into a response document, a first body element and a list of faults. Each
 * send method calls ClearResponse, writes the request into a memory stream with PrepareMessage,
 * calls SetRequestContentType, posts, and hands the reply to ProcessReply. PrepareMessage and
 * ProcessReply can both change soapVersion, so the content type and the default related type are
 * worked out only after the request is prepared. Extra settings such as the SOAP prefix, the skip
 * flags and the attachment details are read and written by name through RV and x, and fault
 * details are read by name through GetFaultProperty.
 */
using nsoftware.SecureBlackbox;
using SBBaseClasses;
using SBHTTPSCommon;
using SBStreams;
using SBStrUtils;
using SBXMLCore;
using SBXMLSOAP;
using SBXMLSOAPClient;
using SBXMLUtils;
using System;
using System.Collections;
using System.IO;

namespace sbx240G
{
  [YA("SOAPClient", 925, "")]
  public class hAT : ak
  {
    private string inputFile;
    private string outputFile;
    private string attachmentInputFile;
    private string attachmentOutputFile;
    private Stream inputStream;
    private Stream outputStream;
    private Stream attachmentInputStream;
    private Stream attachmentOutputStream;
    private byte[] inputBytes;
    private byte[] outputBytes;
    private byte[] attachmentInputBytes;
    private byte[] attachmentOutputBytes;
    /// <summary>
    /// Used both as the charset when the request XML is saved and as the charset parameter of the
    /// request content type.
    /// </summary>
    private string encoding;
    private string requestContentType;
    private string soapAction;
    /// <summary>
    /// 0 means not fixed, while 1 and 2 pick the envelope version. PrepareMessage fills a 0 from a
    /// parsed input message, and any parsed reply that reports 1 or 2 overwrites it.
    /// </summary>
    private int soapVersion;
    private bool useSoapAction;
    /// <summary>
    /// When true, the input bytes are copied into the request unchanged, with no SOAP parsing or
    /// wrapping.
    /// </summary>
    private bool skipInputProcessing;
    /// <summary>
    /// When true, the reply is saved but no response document is kept; small replies are parsed
    /// only to learn the version and detect faults.
    /// </summary>
    private bool skipOutputParsing;
    private string operationName;
    private string operationNamespace;
    private string soapPrefix;
    private string relatedStartInfo;
    private string relatedType;
    private string attachmentFilename;
    private string attachmentContentDescription;
    private string attachmentContentId;
    private string attachmentContentType;
    /// <summary>
    /// Stage reached while reading the reply: 0 none, 1 reply saved, 2 loaded as XML, 3 parsed as a
    /// SOAP message.
    /// </summary>
    private int responseType;
    private TElXMLDOMDocument responseDocument;
    /// <summary>
    /// First body entry of a non-fault reply; it lives inside responseDocument, so it is set to
    /// null wherever that document is released.
    /// </summary>
    private TElXMLDOMElement responseElement;
    /// <summary>
    /// Holds TElXMLSOAPFault objects loaded from a fault reply; the first entry backs kX, kn, kg
    /// and kP.
    /// </summary>
    private ArrayList faults;

    /// <summary>
    /// Restores every setting and all response state to its default; it calls ClearFaults, so
    /// faults must already exist when this runs.
    /// </summary>
    private void InitializeDefaults()
    {
      this.inputFile = "";
      this.outputFile = "";
      this.attachmentInputFile = "";
      this.attachmentOutputFile = "";
      this.inputStream = (Stream) null;
      this.outputStream = (Stream) null;
      this.attachmentInputStream = (Stream) null;
      this.attachmentOutputStream = (Stream) null;
      this.inputBytes = YF.X();
      this.outputBytes = YF.X();
      this.attachmentInputBytes = YF.X();
      this.attachmentOutputBytes = YF.X();
      this.encoding = "utf-8";
      this.requestContentType = "";
      this.soapAction = "";
      this.soapVersion = 0;
      this.useSoapAction = true;
      this.skipInputProcessing = false;
      this.skipOutputParsing = false;
      this.operationName = "";
      this.operationNamespace = "";
      this.soapPrefix = "";
      this.relatedStartInfo = "";
      this.relatedType = "";
      this.attachmentFilename = "";
      this.attachmentContentDescription = "";
      this.attachmentContentId = "";
      this.attachmentContentType = "";
      this.responseType = 0;
      this.ClearFaults();
      object document = this.responseDocument;
      YF.Y(ref document);
      this.responseDocument = (TElXMLDOMDocument) document;
      this.responseElement = (TElXMLDOMElement) null;
    }

    /// <summary>
    /// Resets only what the previous send produced (faults, response document and element, response
    /// type, output and attachment output bytes) and keeps every setting; both send methods call it
    /// first.
    /// </summary>
    private void ClearResponse()
    {
      this.ClearFaults();
      object document = this.responseDocument;
      YF.Y(ref document);
      this.responseDocument = (TElXMLDOMDocument) document;
      this.responseElement = (TElXMLDOMElement) null;
      this.responseType = 0;
      this.outputBytes = YF.X();
      this.attachmentOutputBytes = YF.X();
    }

    /// <summary>
    /// Passes each stored fault to YF.Y, then empties the list; with an empty list lastIndex is -1
    /// and the loop is skipped.
    /// </summary>
    private void ClearFaults()
    {
      int lastIndex = this.faults.Count - 1;
      int index = 0;
      if (index <= lastIndex)
      {
        int num = lastIndex + 1;
        do
        {
          object fault = this.faults[index] as TElXMLSOAPFault;
          YF.Y(ref fault);
          ++index;
        }
        while (index != num);
      }
      this.faults.Clear();
    }

    /// <summary>
    /// Writes the request body into output. The source is inputFile, else inputStream, else
    /// inputBytes, in that order of precedence; the first two checks cover a file name given
    /// together with a stream, and a file name that does not exist on disk.
    /// </summary>
    private void PrepareMessage(Stream output)
    {
      if (!YF.f(this.inputFile) && this.inputStream != null)
        YF.A(1048578, "Either input filename or input stream should be specified, but not both");
      if (!YF.f(this.inputFile) && !File.Exists(this.inputFile))
        YF.A(33554433, "The input file does not exist");
      // The output settings are checked here as well, before anything is posted, even though they
      // are used only when the reply is saved.
      if (!YF.f(this.outputFile) && this.outputStream != null)
        YF.A(1048578, "Either output filename or output stream should be specified, but not both");
      Stream source = !YF.f(this.inputFile) ? LE.A(this.inputFile) : (this.inputStream != null ? this.inputStream : (Stream) LE.B(this.inputBytes));
      try
      {
        // Raw mode: the whole source is copied as it is, so nothing is parsed, wrapped or
        // re-encoded.
        if (this.skipInputProcessing)
        {
          SBStreams.__Global.CopyStream(source, output, 0L, SBStreams.__Global.StreamSize(source), false);
        }
        else
        {
          TElXMLDOMDocument staticNode = new TElXMLDOMDocument();
          TElXMLDOMDocument loadNode = (TElXMLDOMDocument) null;
          TElXMLSOAPMessage elxmlsoapMessage = new TElXMLSOAPMessage((TSBComponentBase) null);
          object obj;
          try
          {
            try
            {
              staticNode.LoadFromStream(source);
            }
            catch (Exception ex)
            {
              LE.M(ex, "Failed to load the file");
            }
            bool flag1 = false;
            // If the input already parses as a SOAP message it is sent as loaded; its version
            // fills soapVersion only when that was 0, so a version set by the caller is kept.
            try
            {
              elxmlsoapMessage.LoadFromXML(staticNode);
              if (this.soapVersion == 0)
              {
                if (elxmlsoapMessage.SOAPVersion == 1)
                  this.soapVersion = 1;
                else if (elxmlsoapMessage.SOAPVersion == 2)
                  this.soapVersion = 2;
              }
            }
            catch (Exception)
            {
              // Any parse failure makes the input a bare payload that gets wrapped in a new
              // envelope below.
              flag1 = true;
            }
            if (flag1)
            {
              loadNode = new TElXMLDOMDocument();
              short num;
              // An unset soapVersion (0) gives a version 2 envelope, and because soapVersion stays
              // 0, SetRequestContentType also takes its non-1 branch, so envelope and content type
              // match.
              if (this.soapVersion == 1)
                num = (short) 1;
              else
                num = (short) 2;
              string str = this.soapPrefix;
              int length;
              if (str != null)
                length = str.Length;
              else
                length = 0;
              // A non-empty soapPrefix replaces the default envelope prefix.
              if (length > 0)
                elxmlsoapMessage.CreateEnvelope(loadNode, num, this.soapPrefix);
              else
                elxmlsoapMessage.CreateEnvelope(loadNode, num);
              elxmlsoapMessage.Envelope.CreateBody();
              // The encodingStyle attribute on Body is placed in the envelope's own namespace.
              elxmlsoapMessage.Envelope.Body.XMLElement.SetAttributeNS(elxmlsoapMessage.Envelope.XMLElement.NamespaceURI, "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");
              TElXMLDOMElement xmldomElement1;
              // A new operation element is built only when operationName is set and its local name
              // or operationNamespace differs from the input root. Example: root GetPrice in urn:a
              // with operationName GetPrice and namespace urn:a clones the root unchanged; with
              // operationName m:Quote, a new Quote element wraps every top-level node of the
              // input, root included.
              if (!YF.f(this.operationName) && (SBXMLCore.__Global.XMLGetLocalName(this.operationName) != staticNode.DocumentElement.LocalName || staticNode.DocumentElement.NamespaceURI != this.operationNamespace))
              {
                xmldomElement1 = loadNode.CreateElementNS(this.operationNamespace, this.operationName);
                for (TElXMLDOMNode firstChild = staticNode.FirstChild; firstChild != null; firstChild = firstChild.NextSibling)
                  xmldomElement1.AppendChild(firstChild.CloneNode(true, loadNode));
              }
              else
                xmldomElement1 = (TElXMLDOMElement) staticNode.DocumentElement.CloneNode(true, loadNode);
              elxmlsoapMessage.Envelope.Body.XMLElement.AppendChild((TElXMLDOMNode) xmldomElement1);
              // Reloads the Body entries so the message includes the element appended just above.
              elxmlsoapMessage.Envelope.Body.ReloadEntries();
              // The input document is passed to YF.Y and the envelope document takes its place;
              // loadNode is nulled so the finally block below reaches that document only once,
              // through staticNode.
              obj = staticNode;
              YF.Y(ref obj);
              staticNode = (TElXMLDOMDocument) obj;
              staticNode = loadNode;
              loadNode = (TElXMLDOMDocument) null;
            }
            this.d(0, "SOAPClient.PrepareMessage.SOAPMessage", elxmlsoapMessage);
            this.d(0, "SOAPClient.PrepareMessage.XMLDocument", staticNode);
            // Saved with this.encoding, the same value SetRequestContentType later names as
            // charset.
            staticNode.SaveToStream(output, (short) 0, this.encoding);
          }
          finally
          {
            obj = elxmlsoapMessage;
            YF.Y(ref obj);
            elxmlsoapMessage = (TElXMLSOAPMessage) obj;
            obj = staticNode;
            YF.Y(ref obj);
            staticNode = (TElXMLDOMDocument) obj;
            obj = loadNode;
            YF.Y(ref obj);
            loadNode = (TElXMLDOMDocument) obj;
          }
        }
      }
      finally
      {
        // The caller's inputStream is left to the caller; only sources built here from the file
        // name or the bytes are passed to YF.Y.
        if (source != this.inputStream)
        {
          object obj = source;
          YF.Y(ref obj);
          source = (Stream) obj;
        }
      }
      // Rewound so the post or the multipart part reads the request from its start.
      output.Position = 0L;
    }

    /// <summary>
    /// Example with the default encoding, soapAction urn:do and version 1: content type text/xml;
    /// charset=utf-8 plus a SOAPAction header urn:do. With any other version, 0 included:
    /// application/soap+xml; charset=utf-8; action="urn:do" and no header. A set requestContentType
    /// replaces the base type in both branches.
    /// </summary>
    private void SetRequestContentType()
    {
      if (this.soapVersion == 1)
      {
        string str = !YF.f(this.requestContentType) ? this.requestContentType : "text/xml";
        if (!YF.f(this.encoding))
          str = str + "; charset=" + this.encoding;
        this.F.RequestParameters.ContentType = str;
        if (!this.useSoapAction)
          return;
        TElHTTPUtils.SetHeaderByName(this.F.RequestParameters.CustomHeaders, "SOAPAction", this.soapAction);
      }
      else
      {
        string contentType = !YF.f(this.requestContentType) ? this.requestContentType : "application/soap+xml";
        if (!YF.f(this.encoding))
          contentType = contentType + "; charset=" + this.encoding;
        if (this.useSoapAction)
          contentType = contentType + "; action=\"" + this.soapAction + "\"";
        this.F.RequestParameters.ContentType = contentType;
      }
    }

    /// <summary>
    /// Saves the reply to the output targets and any attachments to the attachment targets, checks
    /// the status code, then parses the reply into responseDocument, responseElement and faults,
    /// raising the fault error when the status or the body shows a fault. For a plain reply the
    /// stream is F.OutputStream, owned by the caller; for a multipart reply it is built here from
    /// the first part and released in the finally block.
    /// </summary>
    private void ProcessReply()
    {
      bool flag = false;
      TElHTTPMultipartReaderList httpMultipartReaderList = (TElHTTPMultipartReaderList) null;
      bool responseMultipart = this.F.IsResponseMultipart;
      Stream stream;
      if (responseMultipart)
      {
        try
        {
          httpMultipartReaderList = this.F.MultipartResponse;
          // Only a multipart reply whose first part is itself a plain part is handled; otherwise
          // the whole raw reply is still saved to the output targets before the exception is
          // rethrown.
          if (httpMultipartReaderList.Count < 1 || httpMultipartReaderList.get_ValuesByIndex(0).IsMultipart)
            throw new EElHTTPSContentError("This format is not supported. Please use MultipartResponse property instead.");
        }
        catch (Exception)
        {
          this.outputBytes = LE.n(this.F.OutputStream, this.outputFile, this.outputStream, ebt);
          throw;
        }
        stream = LE.B(httpMultipartReaderList.get_ValuesByIndex(0).Content);
      }
      else
        stream = this.F.OutputStream;
      try
      {
        object obj;
        this.outputBytes = LE.n(stream, this.outputFile, this.outputStream, ebt);
        if (responseMultipart)
        {
          // Parts from index 1 on are attachments. For each one attachmentFilename is set from the
          // part before the receive handler runs, so the handler sees it and settings it changes,
          // such as attachmentOutputFile, apply to that part; attachmentOutputBytes ends up
          // holding only the last part.
          int index1 = httpMultipartReaderList.Count - 1;
          int index2 = 1;
          if (index2 <= index1)
          {
            int num = index1 + 1;
            do
            {
              this.attachmentFilename = httpMultipartReaderList.get_ValuesByIndex(index2).FileName;
              this.DoBeforeReceiveAttachment();
              this.attachmentOutputBytes = LE.s(httpMultipartReaderList.get_ValuesByIndex(index2).Content, this.attachmentOutputFile, this.attachmentOutputStream, ebt);
              ++index2;
            }
            while (index2 != num);
          }
        }
        int serverStatusCode = this.F.ServerStatusCode;
        // 2xx passes; 500 to 599 passes as a possible SOAP fault and sets flag; anything else
        // reaches the unexpected status call. Example: 404 meets the middle test and takes that
        // call, 503 sets flag, 204 does neither.
        if (serverStatusCode < 200 || serverStatusCode > 299 && serverStatusCode < 500 || serverStatusCode > 599)
          YF.f(33554437, "Unexpected HTTP status code: {0}", new object[] { (object) serverStatusCode });
        if (serverStatusCode >= 500)
          flag = true;
        // The reply is saved at this point (1); the parse below raises this to 2 and then 3.
        this.responseType = 1;
        if (this.skipOutputParsing)
        {
          // Skip mode parses only replies under 16384 bytes, and only to learn the version and
          // load faults; any failure in that parse is ignored and the document is not kept.
          if (SBStreams.__Global.StreamSize(stream) < 16384L)
          {
            try
            {
              TElXMLDOMDocument document = new TElXMLDOMDocument();
              try
              {
                stream.Position = 0L;
                document.LoadFromStream(stream);
                TElXMLSOAPMessage elxmlsoapMessage = new TElXMLSOAPMessage((TSBComponentBase) null);
                try
                {
                  elxmlsoapMessage.LoadFromXML(document);
                  this.UpdateSoapVersion(elxmlsoapMessage);
                  if (!flag)
                    flag = this.IsFaultResponse(elxmlsoapMessage);
                  if (flag)
                    this.LoadFaults(elxmlsoapMessage);
                }
                finally
                {
                  obj = elxmlsoapMessage;
                  YF.Y(ref obj);
                  elxmlsoapMessage = (TElXMLSOAPMessage) obj;
                }
              }
              finally
              {
                obj = document;
                YF.Y(ref obj);
                document = (TElXMLDOMDocument) obj;
              }
            }
            catch (Exception)
            {
            }
          }
          // A 5xx status raises the fault error even when the body could not be parsed.
          if (flag)
            this.RaiseFaultError();
          return;
        }
        this.responseDocument = new TElXMLDOMDocument();
        try
        {
          stream.Position = 0L;
          this.responseDocument.LoadFromStream(stream);
          this.responseType = 2;
          this.d(0, "SOAPClient.ProcessReply.XMLDocument", this.responseDocument);
          TElXMLSOAPMessage elxmlsoapMessage = new TElXMLSOAPMessage((TSBComponentBase) null);
          try
          {
            elxmlsoapMessage.LoadFromXML(this.responseDocument);
            this.responseType = 3;
            this.UpdateSoapVersion(elxmlsoapMessage);
            if (!flag)
              flag = this.IsFaultResponse(elxmlsoapMessage);
            // responseElement is set only for a non-fault reply whose body has at least one entry.
            if (flag)
              this.LoadFaults(elxmlsoapMessage);
            else if (elxmlsoapMessage.Envelope.Body.EntryCount > 0)
              this.responseElement = elxmlsoapMessage.Envelope.Body[0].XMLElement;
            this.d(0, "SOAPClient.ProcessReply.SOAPMessage", elxmlsoapMessage);
          }
          finally
          {
            obj = elxmlsoapMessage;
            YF.Y(ref obj);
            elxmlsoapMessage = (TElXMLSOAPMessage) obj;
          }
        }
        catch (Exception)
        {
          // A reply that is not XML, or not a SOAP message, drops the document and element but
          // keeps the responseType stage already reached; a 5xx status still raises the fault
          // error below.
          obj = this.responseDocument;
          YF.Y(ref obj);
          this.responseDocument = (TElXMLDOMDocument) obj;
          this.responseElement = (TElXMLDOMElement) null;
        }
        if (flag)
          this.RaiseFaultError();
      }
      finally
      {
        if (responseMultipart)
        {
          object obj = stream;
          YF.Y(ref obj);
          stream = (Stream) obj;
        }
      }
    }

    /// <summary>
    /// Runs the receive-attachment handler when one was registered through Rq, and does nothing
    /// otherwise.
    /// </summary>
    private void DoBeforeReceiveAttachment()
    {
      if (this.ebk == null)
        return;
      ((object) this.ebk as hAK).FireBeforeReceiveAttachment();
    }

    /// <summary>
    /// Returns true when there is no handler, so exactly one attachment is added; a handler gets a
    /// one-element array preset to true, and the value it leaves there is returned, false asking
    /// for another attachment.
    /// </summary>
    private bool DoBeforeSendAttachment()
    {
      bool flag = true;
      if (this.ebk != null)
      {
        bool[] result = YF.Cf(true);
        ((object) this.ebk as hAK).FireBeforeSendAttachment(result);
        flag = YF.CC(result);
      }
      return flag;
    }

    /// <summary>
    /// FaultCount returns the number of faults. Any other name reads one field of one fault, with
    /// the index taken from YF.j when YF.h holds and 0 otherwise. Text values go through
    /// StringToXMLString and FJ().Fp; YL exceptions pass through unchanged, and any other exception
    /// goes to LE.A with Invalid value.
    /// </summary>
    private string GetFaultProperty(string name)
    {
      string str = null;
      try
      {
        if (YF.g(name, "FaultCount"))
        {
          str = this.FJ().Fp((long) this.faults.Count);
        }
        else
        {
          string propertyName;
          int index;
          if (YF.h(name))
          {
            propertyName = YF.M(name);
            index = YF.j(name);
          }
          else
          {
            propertyName = name;
            index = 0;
          }
          // With no faults stored, every index, including the default 0, fails this check.
          if (index < 0 || index >= this.faults.Count)
            YF.A(1048580, "Property index out of bound");
          TElXMLSOAPFault elxmlsoapFault = this.faults[index] as TElXMLSOAPFault;
          if (YF.g(propertyName, "FaultXML"))
            str = this.FJ().Fp(SBXMLUtils.__Global.StringToXMLString(elxmlsoapFault.XMLElement.OuterXML));
          else if (YF.g(propertyName, "FaultActor"))
            str = this.FJ().Fp(SBXMLUtils.__Global.StringToXMLString(elxmlsoapFault.FaultActor));
          else if (YF.g(propertyName, "FaultCode"))
            str = this.FJ().Fp(SBXMLUtils.__Global.StringToXMLString(elxmlsoapFault.FaultCode));
          else if (YF.g(propertyName, "FaultDetail"))
            str = this.FJ().Fp(SBXMLUtils.__Global.StringToXMLString(elxmlsoapFault.Detail));
          else if (YF.g(propertyName, "FaultString"))
            str = this.FJ().Fp(SBXMLUtils.__Global.StringToXMLString(elxmlsoapFault.FaultString));
          else
            YF.Q("Unknown config property name: " + name);
        }
      }
      catch (YL)
      {
        throw;
      }
      catch (Exception ex)
      {
        LE.A(ex, 1048580, "Invalid value");
      }
      return str;
    }

    /// <summary>
    /// Keeps the handler only when it is an hAK; any other handler leaves ebk as it was.
    /// </summary>
    protected override void Rq(object handler, object context)
    {
      if (!(handler is hAK))
        return;
      this.ebk = (hAK) handler;
    }

    protected override void bC() => base.bC();

    public string n() => this.inputFile;

    public void Q(string value) => this.inputFile = value;

    public string g() => this.outputFile;

    public void X(string value) => this.outputFile = value;

    public string P() => this.attachmentInputFile;

    public void g(string value) => this.attachmentInputFile = value;

    public string M() => this.attachmentOutputFile;

    public void Y(string value) => this.attachmentOutputFile = value;

    public Stream A() => this.inputStream;

    public void S(Stream value) => this.inputStream = value;

    public Stream B() => this.outputStream;

    public void k(Stream value) => this.outputStream = value;

    public Stream W() => this.attachmentInputStream;

    public void i(Stream value) => this.attachmentInputStream = value;

    public Stream T() => this.attachmentOutputStream;

    public void M(Stream value) => this.attachmentOutputStream = value;

    public byte[] Q() => this.inputBytes;

    public void j(byte[] value) => this.inputBytes = YF.Ch(value);

    public byte[] v() => this.outputBytes;

    public byte[] d() => this.attachmentInputBytes;

    public void h(byte[] value) => this.attachmentInputBytes = YF.Ch(value);

    public byte[] Z() => this.attachmentOutputBytes;

    public string ke() => this.encoding;

    public void L(string value) => this.encoding = value;

    public string kk() => this.requestContentType;

    public void B(string value) => this.requestContentType = value;

    public string kh() => this.soapAction;

    public void v(string value) => this.soapAction = value;

    public int kC() => this.soapVersion;

    /// <summary>
    /// Only 1 and 2 are kept; any other value, such as 3 or -1, stores 0, which leaves the version
    /// to be taken from the input or the reply.
    /// </summary>
    public void n([YT("SOAPProtocolVersion")] int value)
    {
      if (value == 1 || value == 2)
        this.soapVersion = value;
      else
        this.soapVersion = 0;
    }

    public string ky() => this.operationName;

    public void Cf(string value) => this.operationName = value;

    public string kr() => this.operationNamespace;

    public void CC(string value) => this.operationNamespace = value;

    /// <summary>
    /// The four response getters return an empty string unless both a response element and its
    /// document are present, which holds only after a parsed non-fault reply.
    /// </summary>
    public string kO()
    {
      return this.responseElement == null || this.responseDocument == null ? "" : SBXMLUtils.__Global.XMLStringToString(this.responseElement.LocalName);
    }

    public string kj()
    {
      return this.responseElement == null || this.responseDocument == null ? "" : SBXMLUtils.__Global.XMLStringToString(this.responseElement.NamespaceURI);
    }

    public string kS()
    {
      return this.responseElement == null || this.responseDocument == null ? "" : SBXMLUtils.__Global.XMLStringToString(this.responseElement.OuterXML);
    }

    public string kl()
    {
      return this.responseElement == null || this.responseDocument == null ? "" : SBXMLUtils.__Global.XMLStringToString(this.responseElement.TextContent);
    }

    public int ku() => this.responseType;

    /// <summary>
    /// The fault getters read only the first fault and return an empty string when there is none.
    /// </summary>
    public string kX()
    {
      return this.faults.Count <= 0 ? "" : (this.faults[0] as TElXMLSOAPFault).FaultActor;
    }

    public string kn()
    {
      return this.faults.Count <= 0 ? "" : (this.faults[0] as TElXMLSOAPFault).FaultCode;
    }

    public string kg()
    {
      return this.faults.Count <= 0 ? "" : (this.faults[0] as TElXMLSOAPFault).Detail;
    }

    public string kP()
    {
      return this.faults.Count <= 0 ? "" : (this.faults[0] as TElXMLSOAPFault).FaultString;
    }

    /// <summary>
    /// Names are matched one at a time; names starting with Fault go to GetFaultProperty, and every
    /// other unmatched name goes to base.RV.
    /// </summary>
    protected override string RV(string name)
    {
      if (YF.g(name, "UseSOAPAction"))
        return this.FJ().Fp(this.useSoapAction);
      if (YF.g(name, "SOAPPrefix"))
        return this.FJ().Fp(this.soapPrefix);
      if (YF.g(name, "SkipInputProcessing"))
        return this.FJ().Fp(this.skipInputProcessing);
      if (YF.g(name, "SkipOutputParsing"))
        return this.FJ().Fp(this.skipOutputParsing);
      if (YF.g(name, "RelatedStartInfo"))
        return this.FJ().Fp(this.relatedStartInfo);
      if (YF.g(name, "RelatedType"))
        return this.FJ().Fp(this.relatedType);
      if (YF.g(name, "AttachmentFilename"))
        return this.FJ().Fp(this.attachmentFilename);
      if (YF.g(name, "AttachmentContentDescription"))
        return this.FJ().Fp(this.attachmentContentDescription);
      if (YF.g(name, "AttachmentContentId"))
        return this.FJ().Fp(this.attachmentContentId);
      if (YF.g(name, "AttachmentContentType"))
        return this.FJ().Fp(this.attachmentContentType);
      return SBStrUtils.__Global.StringStartsWith(name, "Fault", true) ? this.GetFaultProperty(name) : base.RV(name);
    }

    /// <summary>
    /// Write side of RV for the same names; it has no Fault branch, so Fault names go to base.x.
    /// </summary>
    protected override void x(string name, string value)
    {
      if (YF.g(name, "UseSOAPAction"))
        this.useSoapAction = this.FJ().g(value);
      else if (YF.g(name, "SOAPPrefix"))
        this.soapPrefix = this.FJ().k(value);
      else if (YF.g(name, "SkipInputProcessing"))
        this.skipInputProcessing = this.FJ().g(value);
      else if (YF.g(name, "SkipOutputParsing"))
        this.skipOutputParsing = this.FJ().g(value);
      else if (YF.g(name, "RelatedStartInfo"))
        this.relatedStartInfo = this.FJ().k(value);
      else if (YF.g(name, "RelatedType"))
        this.relatedType = this.FJ().k(value);
      else if (YF.g(name, "AttachmentFilename"))
        this.attachmentFilename = this.FJ().k(value);
      else if (YF.g(name, "AttachmentContentDescription"))
        this.attachmentContentDescription = this.FJ().k(value);
      else if (YF.g(name, "AttachmentContentId"))
        this.attachmentContentId = this.FJ().k(value);
      else if (YF.g(name, "AttachmentContentType"))
        this.attachmentContentType = this.FJ().k(value);
      else
        base.x(name, value);
    }

    /// <summary>
    /// Runs the base step first, then restores this class's defaults.
    /// </summary>
    protected override void Fm()
    {
      base.Fm();
      this.InitializeDefaults();
    }

    /// <summary>
    /// faults is created before InitializeDefaults because that method calls ClearFaults, which
    /// reads faults.Count.
    /// </summary>
    public hAT(object owner, object context)
      : base(owner, context)
    {
      this.responseDocument = (TElXMLDOMDocument) null;
      this.responseElement = (TElXMLDOMElement) null;
      this.faults = new ArrayList();
      this.InitializeDefaults();
    }

    /// <summary>
    /// Passes each fault, then the list, then the response document to YF.Y before the base step;
    /// responseElement is cleared along with the document that holds it.
    /// </summary>
    public override void Ft()
    {
      this.ClearFaults();
      object obj = this.faults;
      YF.Y(ref obj);
      this.faults = (ArrayList) obj;
      obj = this.responseDocument;
      YF.Y(ref obj);
      this.responseDocument = (TElXMLDOMDocument) obj;
      this.responseElement = (TElXMLDOMElement) null;
      base.Ft();
    }

    /// <summary>
    /// Sends a plain SOAP request to url. The request and response memory streams exist only for
    /// this call, and F is closed and its OutputStream detached before the response stream is
    /// released. YL exceptions pass through, and any other failure goes to LE.M with Failed to send
    /// the message.
    /// </summary>
    [Yw("SendMessage")]
    public void CE(string url)
    {
      this.ClearResponse();
      if (YF.f(url))
        YF.A(1048577, "The URL is empty");
      try
      {
        Stream request = (Stream) new MemoryStream();
        object obj;
        try
        {
          this.PrepareMessage(request);
          // base.Q() is paired with base.T() in the finally block, so T runs even when the post or
          // reply processing fails.
          base.Q();
          Stream stream = (Stream) new MemoryStream();
          try
          {
            this.F.OutputStream = stream;
            // Called after PrepareMessage because that may have set soapVersion from the input,
            // and the version picks the content type.
            this.SetRequestContentType();
            this.d(0, "SOAPClient.BeforeSendMessage.HTTPSClient", this.F);
            this.F.Post(url, request, false);
            this.d(0, "SOAPClient.AfterSendMessage.HTTPSClient", this.F);
            this.ProcessReply();
          }
          finally
          {
            base.T();
            this.F.Close(true);
            this.F.OutputStream = (Stream) null;
            obj = stream;
            YF.Y(ref obj);
            stream = (Stream) obj;
          }
        }
        finally
        {
          obj = request;
          YF.Y(ref obj);
          request = (Stream) obj;
        }
      }
      catch (YL)
      {
        throw;
      }
      catch (Exception ex)
      {
        LE.M(ex, "Failed to send the message");
      }
    }

    /// <summary>
    /// Sends the prepared envelope as the part named by contentId in a multipart/related request,
    /// followed by one or more attachments.
    /// </summary>
    [Yw("SendMessageWithAttachments")]
    public void B(string url, string contentId)
    {
      this.ClearResponse();
      if (YF.f(url))
        YF.A(1048577, "The URL is empty");
      try
      {
        TElHTTPMultipartWriterList wml = new TElHTTPMultipartWriterList();
        Stream memoryStream = (Stream) new MemoryStream();
        object obj;
        try
        {
          this.PrepareMessage(memoryStream);
          // Related type: relatedType, else requestContentType, else text/xml for version 1 and
          // application/soap+xml otherwise; it is worked out after PrepareMessage so a version
          // found in the input counts.
          string contentType = this.relatedType;
          if (YF.f(contentType))
            contentType = !YF.f(this.requestContentType) ? this.requestContentType : (this.soapVersion != 1 ? "application/soap+xml" : "text/xml");
          TElHTTPMultipartWriterPart wa = new TElHTTPMultipartWriterPart();
          wml.Insert(0, wa);
          wa.ContentID = contentId;
          // This part holds the content type left on the client by an earlier call until
          // SetRequestContentType runs for this call, and it is set again after that.
          wa.ContentType = this.F.RequestParameters.ContentType;
          wa.ContentTransferEncoding = "8bit";
          wa.Stream = memoryStream;
          // CloseStream is off because memoryStream is passed to YF.Y in this method's own finally
          // block.
          wa.CloseStream = false;
          // Each pass runs the send handler, then adds one attachment from attachmentInputFile,
          // attachmentInputStream or attachmentInputBytes, in that order of precedence, with the
          // current attachment settings. The handler runs before the checks, so it can set the
          // source for the part added in the same pass. The loop ends once the handler result is
          // true.
          while (true)
          {
            bool flag = this.DoBeforeSendAttachment();
            if (!YF.f(this.attachmentInputFile) && this.attachmentInputStream != null)
              YF.A(1048578, "Either input filename or input stream should be specified, but not both");
            if (!YF.f(this.attachmentInputFile) && !File.Exists(this.attachmentInputFile))
              YF.A(33554433, "The input file does not exist");
            Stream attachment;
            if (!YF.f(this.attachmentInputFile))
              attachment = LE.A(this.attachmentInputFile);
            else
              attachment = this.attachmentInputStream == null ? (Stream) LE.B(this.attachmentInputBytes) : this.attachmentInputStream;
            attachment.Position = 0L;
            // The last argument is true only for streams built here, never for the caller's
            // attachmentInputStream.
            int num = wml.AddContentStream(this.attachmentContentId, this.attachmentContentType, attachment, attachment != this.attachmentInputStream);
            TElHTTPMultipartWriterPart httpMultipartWriterPart = wml[num];
            httpMultipartWriterPart.Filename = this.attachmentFilename;
            httpMultipartWriterPart.ContentDescription = this.attachmentContentDescription;
            if (flag)
              break;
          }
          base.Q();
          Stream responseStream = (Stream) new MemoryStream();
          try
          {
            this.F.OutputStream = responseStream;
            this.SetRequestContentType();
            wa.ContentType = this.F.RequestParameters.ContentType;
            this.d(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient", this.F);
            this.d(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList", wml);
            this.F.PostMultipart(url, TSBHTTPMultipartMode.hmpRelated, contentId, this.relatedStartInfo, contentType, wml);
            this.d(0, "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient", this.F);
            this.ProcessReply();
          }
          finally
          {
            base.T();
            this.F.Close(true);
            this.F.OutputStream = (Stream) null;
            obj = responseStream;
            YF.Y(ref obj);
            responseStream = (Stream) obj;
          }
        }
        finally
        {
          obj = memoryStream;
          YF.Y(ref obj);
          memoryStream = (Stream) obj;
          obj = wml;
          YF.Y(ref obj);
          wml = (TElHTTPMultipartWriterList) obj;
        }
      }
      catch (YL)
      {
        throw;
      }
      catch (Exception ex)
      {
        LE.M(ex, "Failed to send the message");
      }
    }

    /// <summary>
    /// Property form of kC and n, so the same 0, 1 or 2 rule applies.
    /// </summary>
    [YT("SOAPProtocolVersion")]
    public int af_
    {
      get => this.kC();
      set => this.n(value);
    }

    [YT("SOAPResponseTypeEnum")]
    public int ag_ => this.ku();

    /// <summary>
    /// kB and kW repeat kn and kP, the first fault's code and string, for RaiseFaultError.
    /// </summary>
    public string kB() => this.kn();

    public string kW() => this.kP();

    public override Yx.Ah FJ() => hAT.QM.C;

    /// <summary>
    /// Picks the message from the first fault. Example: code soap:Server with string Busy gives
    /// SOAP service failed, code: soap:Server, message: Busy; a string with no code gives only SOAP
    /// service failed, as does a 5xx reply with no parsed faults.
    /// </summary>
    private void RaiseFaultError()
    {
      if (!YF.f(this.kB()) && !YF.f(this.kW()))
        YF.f(33554438, "SOAP service failed, code: {0}, message: {1}", new object[] { this.kB(), this.kW() });
      else if (!YF.f(this.kB()))
        YF.f(33554438, "SOAP service failed, code: {0}", new object[] { this.kB() });
      else
        YF.A(33554438, "SOAP service failed");
    }

    /// <summary>
    /// Changes soapVersion only when the message reports 1 or 2; any other value leaves it as it
    /// was.
    /// </summary>
    private void UpdateSoapVersion(TElXMLSOAPMessage message)
    {
      if (message.SOAPVersion == 1)
        this.soapVersion = 1;
      else if (message.SOAPVersion == 2)
        this.soapVersion = 2;
    }

    /// <summary>
    /// A reply is a fault when its first body entry is named Fault in the envelope's namespace; an
    /// empty body never counts as a fault.
    /// </summary>
    private bool IsFaultResponse(TElXMLSOAPMessage message)
    {
      bool flag = false;
      if (message.Envelope.Body.EntryCount > 0)
      {
        TElXMLDOMElement xmlElement = message.Envelope.Body[0].XMLElement;
        if (xmlElement.LocalName == "Fault" && xmlElement.NamespaceURI == message.Envelope.XMLElement.NamespaceURI)
          flag = true;
      }
      return flag;
    }

    /// <summary>
    /// Tries every body entry as a fault, not only the first; entries that fail to load are passed
    /// to YF.Y and skipped, so faults can hold fewer items than the body has entries.
    /// </summary>
    private void LoadFaults(TElXMLSOAPMessage message)
    {
      int index1 = message.Envelope.Body.EntryCount - 1;
      int index2 = 0;
      if (index2 > index1)
        return;
      int num = index1 + 1;
      do
      {
        TElXMLDOMElement xmlElement = message.Envelope.Body[index2].XMLElement;
        TElXMLSOAPFault elxmlsoapFault = new TElXMLSOAPFault(message.SOAPVersion, message.Envelope.NamespaceURI);
        try
        {
          elxmlsoapFault.LoadFromXML(xmlElement);
          this.faults.Add((object) elxmlsoapFault);
        }
        catch (Exception)
        {
          object obj = elxmlsoapFault;
          YF.Y(ref obj);
          elxmlsoapFault = (TElXMLSOAPFault) obj;
        }
        ++index2;
      }
      while (index2 != num);
    }

    /// <summary>
    /// Type descriptor for hAT: C is its single static instance, Fz reports hAT as the type, and s
    /// builds a new hAT for the given owner and context.
    /// </summary>
    public class QM : ak.AX
    {
      internal static readonly QM C;

      public QM()
      {
      }

      public override Type Fz() => typeof (hAT);

      static QM() => hAT.QM.C = new QM();

      public override object s(object owner, object context) => (object) new hAT(owner, context);

      public override void bK() => base.bK();

      public override void bR() => base.bR();
    }
  }
}

/*
 * Receives a GISB transmission over HTTP and answers it with an acknowledgement receipt. It reads
 * the raw request and splits the headers from the body, then parses the multipart form parts into
 * sender, receiver, version and receipt settings. It runs the input-data part through the PGP
 * helper, which verifies signatures and decrypts, and writes the resulting payload to a stream or
 * file. ProcessRequest runs ParseRequest and then CreateResponse, which builds either a plain HTML
 * receipt (Tx) or a multipart/report receipt (TP), signed when PGP signing is requested;
 * SendResponse writes s and cyq to the HTTP response. ResetRequestState clears per-request state
 * such as V, D and the parsed fields at the start of ParseFormData, while Reset restores the
 * settings as well. Logging goes through cyt and is controlled by the comma-separated log options;
 * the listener callbacks set _wasEncrypted and _wasSigned.
 */
using System;
using System.IO;
using System.Web;
using System.Security.Cryptography;
   
namespace ibe160C
  {
   /// <summary>
   /// Implements zY itself, and the zY callbacks near the end pass each event on to an owner that
   /// is also a zY, adding logging or the signed and encrypted flags on the way.
   /// </summary>
   internal sealed class GisbReceiverEngine : Jt,
            Ifn, zY
   {
	
	#region Internal Fields
	
	/// <summary>
	/// Sender code, set from the "from" form part; ValidateFields fails with EEDM100 while it is
	/// still empty.
	/// </summary>
	public string cyh = "";
	/// <summary>
	/// Receiver code from the "to" form part; an empty value fails validation with EEDM101.
	/// </summary>
	public string cyi = "";
	/// <summary>
	/// Version of the transmission: "1.4" after ResetRequestState, overwritten by a "version" part
	/// and raised to "1.6" by the receipt fields; CreateResponse picks the receipt form from it.
	/// </summary>
	public string cyj = "";
	/// <summary>
	/// Server id written into every receipt; BuildReceiptContent fills in "Default Server" when it
	/// is empty.
	/// </summary>
	public string cyk = "";
	/// <summary>
	/// Error text; ProcessPgp fills it from the payload when the input format is "error".
	/// </summary>
	public string cyl = "";
	/// <summary>
	/// Value of the receipt-disposition-to part; when it is empty, CreateResponse falls back to the
	/// plain HTML receipt.
	/// </summary>
	public string cym = "";
	/// <summary>
	/// Receipt signing protocol; the value "pgp-signature" makes TP sign the receipt through the
	/// PGP helper.
	/// </summary>
	public string cyn = "";
	/// <summary>
	/// Value of the receipt-report-type part; only "gisb-acknowledgement-receipt" leads to the
	/// multipart/report receipt.
	/// </summary>
	public string cyo = "";
	/// <summary>
	/// Request status sent back to the sender: "ok" on success, or an EEDM code with text on
	/// failure. Its first character chooses the title in TP.
	/// </summary>
	public string V = "";
	private string _trace = "";
	/// <summary>
	/// Transaction id, made anew for each request by CreateTransactionId and echoed in the
	/// receipt's trans-id line.
	/// </summary>
	public string D = "";
	
	/// <summary>
	/// Every form part except input-data, stored with its lowercased part name and its value as
	/// text; cleared for each request.
	/// </summary>
	private EngineArrayList _parameters = new EngineArrayList();
	// From request
	private byte[] _inputData = um.X;
	// From outgoing response
	public byte[] s = um.X;
	public string cyq = "";
	
	/// <summary>
	/// True while cyy and cyz may still hold an unsplit request. SetRequestB, SetRequestHeaders and
	/// Reset set it; ReadRequest and kr clear it.
	/// </summary>
	private bool _parseHeaders = true;
	  	
	#endregion
	
	#region Protected members
	
	/// <summary>
	/// ParseRequest runs ParseFormData while this is true.
	/// </summary>
	private bool _parseForm = true;
	
	public string cys = "";
	
	/// <summary>
	/// Receives all log output; each entry is given an extension such as .log, .req, .dat, .err or
	/// .receipt, chosen by the log options.
	/// </summary>
	protected internal Ivd cyt = null;
	private string _encryptionInfo = "";
	private string _signatureInfo = "";
	private byte[] _extraData = um.X;
	private string _inputDataHeaders = "";
	private string _inputDataType = "";
	/// <summary>
	/// Raw receipt-security-selection value, checked by CheckReceiptSecuritySelection.
	/// </summary>
	private string _receiptSecuritySelection = "";
	private Iln _message = new Iln();
	private string _contentType = "";
	protected internal string cyy = "";
	protected internal byte[] cyz = um.X;
	private IuK _owner = null;
	private zY _listener = null;
	private IEu _pgp = null;
	/// <summary>
	/// Format handed to Ivd.e for the time-c receipt line; it can be changed through the
	/// TimeCFormat setting.
	/// </summary>
	private string _timeCFormat = "yyyyMMddHHmmss";
	private string _timeCQualifier = "";
	/// <summary>
	/// Captured once, when the engine is built. An engine built outside a request keeps null here,
	/// so SendResponse fails with 721 and LogRequest writes no IP line.
	/// </summary>
	private HttpContext _httpContext = HttpContext.Current;
	/// <summary>
	/// When true, CreateResponse moves the content-type header to the start of the response body
	/// and changes the header to text/plain.
	/// </summary>
	private bool _contentTypeInPayload = false;
	private bool _requireEncryption = false;
	private bool _requireSignature = false;
	/// <summary>
	/// _wasEncrypted and _wasSigned are set only by the Es and cY callbacks and are cleared for
	/// each request; ProcessPgp checks them against the Require settings.
	/// </summary>
	private bool _wasEncrypted = false;
	private bool _wasSigned = false;
	/// <summary>
	/// Comma-separated option list tested by o(); the default logs status and errors only.
	/// </summary>
	private string _logOptions = "status,errors";
	
	#endregion
	
	private static string OptionAll = "all";
	private static string OptionStatus = "status";
	private static string OptionErrors = "errors";
	private static string OptionRequest = "request";
	private static string OptionPayload = "payload";
	private static string OptionReceipt = "receipt";
	
	/// <summary>
	/// The owner is tested for IuK and for zY separately. One object can therefore receive both the
	/// FireLog calls and the listener callbacks, only one of them, or neither.
	/// </summary>
	public GisbReceiverEngine(object owner, object c): base(c)
	  {
	    if (owner is IuK)
	      _owner = (IuK)owner;

	    if (owner is zY)
	      _listener = (zY)owner;
	    
	    cyt = new Ivd(this);
	    _pgp = new IEu(this, c);
	  } // constructor

	#region Event Properties

	
	public string T()
		{
		    return this._logOptions;
		  }
	public void v( string value)
		{
		    this._logOptions = value;
		  }
	
	/// <summary>
	/// Substring test on the option list, in which "all" turns on every option. With
	/// "status,errors", o("status") is true and o("payload") is false. The test is case-sensitive,
	/// which is why the LogOptions setting is lowercased.
	/// </summary>
	protected internal bool o(string op)
		{
		    return this._logOptions.IndexOf(OptionAll) != -1 || this._logOptions.IndexOf(op) != -1;
		  } // checkOp
	public string GetDataFrom()
	    {
	      return cyh;
	    }
	
	public string GetDataTo()
	    {
	      return cyi;
	    }
	
	public string GetGISBVersion()
	    {
	      return cyj;
	    }
	
	public string GetErrorMessage()
	    {
	      return cyl;
	    }
	
	public string GetEncryptionType()
	    {
	      return _encryptionInfo;
	    }
	
	public Iln GetGISBData()
	    {
	      return _message;
	    }
	
	public String GetLogFile()
	    {
	      return cyt.l();
	    }
	
	public String GetLogDirectory()
	    {
	      return cyt.x();
	    }
	
	public void SetLogDirectory(String value)
	    {
	      cyt.U(value);
	    }
	
	public byte[] GetResponseB()
	    {
	      return s;
	    }
	
	public string GetResponseHeaders()
	    {
	      return cyq;
	    }
	
	public string GetReceiptSigningProtocol()
	    {
	      return cyn;
	    }
	public void SetReceiptSigningProtocol( string value)
	    {
	      cyn = value;
	    }
	
	public string GetServerId()
	    {
	      return cyk;
	    }
	public void SetServerId( string value)
	    {
	      cyk = value;
	    }
	
	public string GetPGPProvider()
	    {
	      return _pgp.m();
	    }
	public void SetPGPProvider( string value)
	    {
	      _pgp.q(value);
	    }
	
	public bool j()
	    {
	      return _requireEncryption;
	    }
	public void A( bool value)
	    {
	      _requireEncryption = value;
	    }
	
	public bool r()
	    {
	      return _requireSignature;
	    }
	public void j( bool value)
	    {
	      _requireSignature = value;
	    }
	
	public byte[] GetRequestB()
	    {
	      return cyz == null ? um.X : cyz;
	    }
	/// <summary>
	/// New raw request bytes, like new headers below, set _parseHeaders so that the next kr splits
	/// and checks the request again.
	/// </summary>
	public void SetRequestB( byte[] value)
	    {
	      _parseHeaders = true;

	      cyz = value;
	    }
	
	public string GetRequestHeaders()
	    {
	      return cyy;
	    }
	public void SetRequestHeaders( string value)
	    {
	      _parseHeaders = true;

	      cyy = value;
	    }
	
	public string GetReceiptType()
	    {
	      return cyo;
	    }
	
	public string GetRequestStatus()
	    {
	      return V;
	    }
	public void SetRequestStatus( string value)
	    {
	      V = value;
	    }
	
	public string GetSignatureType()
	    {
	      return _signatureInfo;
	    }
	
	public string GetTransactionId()
	    {
	      return D;
	    }
	public void SetTransactionId( string value)
	    {
	      D = value;
	    }
	
	public EngineArrayList GetDataElements()
									    {
									      return _parameters;
									    }
							
	public string kS()
	    {
	      return cyt.o();
	    }
	public void b( string value)
	    {
	      cyt.w(value);
	    }
	
	public int ko()
	    {
	      return _pgp.F();
	    }
	public void S( int value)
	    {
	      _pgp.A(value);
	    }
	public void SetPGPParam( string directoryPath, string key)
	    {
	      _pgp.w(directoryPath, key);
	    }
	
	
	#endregion
	

	/// <summary>
	/// Writes the transaction id when the TransactionId attribute is asked for, and returns false
	/// for any other attribute.
	/// </summary>
	public bool Eg( TextBuilder thisElem, string attr )
	    {
	      if (Pb.fq(attr, "TransactionId"))
	        {
	          thisElem.hg(D);
	        }
	      else
	        {
	          return false;
	        } // if

	      return true;
	    } // Eg


	/// <summary>
	/// Under the status option, the headers and body go to .log between BEGIN and END REQUEST
	/// markers; under the request option they also go to .req. The client address is added to .log
	/// whenever an HTTP request is present, whatever the options.
	/// </summary>
	private void LogRequest()
	  {
	    HttpContext httpCon;
	    HttpRequest httpReq;

	    if (this.o(OptionStatus))
	      {
	        this.cyt.e(".log", "\r\n---BEGIN REQUEST---\r\n");
	        this.cyt.e(".log", this.cyy+"\r\n");
	        this.cyt.o(".log", cyz);
	        this.cyt.e(".log", "\r\n---END REQUEST---\r\n");
	      } // if
	      
	    if (this.o(OptionRequest))
	      {
	        this.cyt.e(".req", this.cyy+"\r\n");
	        this.cyt.o(".req", cyz);
	      } // if
	      
			httpCon = _httpContext;
	    if (httpCon != null)
	      {
	        httpReq = httpCon.Request;
	        if (httpReq != null)  
	          {
	            this.cyt.e(".log", "IP: " + httpReq.UserHostAddress + "\r\n");
	          } // if
	      } // if
	  } // LogRequest
	
	
	/// <summary>
	/// Logs the signature and encryption details and the payload from _message.K(). Payloads up to
	/// 1,000,000 bytes are logged whole. A larger one appears in .log as a 10,000-byte buffer
	/// filled through EngineClock.t plus a note with both lengths, and it goes in full to .dat only
	/// when the status option is on. Example: 2,500,000 bytes with status on gives the buffer, a
	/// note naming 10000 and 2500000, and all bytes in .dat.
	/// </summary>
	private void LogEdiData()
	  {
	    byte[] edidata;
	    byte[] left;

	    if (this.o(OptionStatus))
	      {
	        if (this._signatureInfo!=null && !this._signatureInfo.Equals(""))
	          {
	            this.cyt.e(".log", "\r\nSignature: " + this._signatureInfo + "\r\n");
	          } // if

	        if (this._encryptionInfo!=null && !this._encryptionInfo.Equals(""))
	          {
	            this.cyt.e(".log", "\r\nEncryption: " + this._encryptionInfo + "\r\n");
	          } // if
	        
	        this.cyt.e(".log", "\r\n---BEGIN EDI DATA---\r\n");
	      } // if
	      
	    // get the EDI data
	    edidata = this._message.K();

	    // limit logging to at most 1MB per data file
	    if (edidata.Length <= 1000000)
	      { 
	        // log the entire EDI data
	        if (this.o(OptionStatus))
	          {
	            this.cyt.o(".log", edidata);
	          } // if
	          
	        if (this.o(OptionPayload))
	          {
	            this.cyt.o(".dat", edidata);
	          } // if
	      }
	    else 
	      { 
	        // log truncated EDI data
	        left = new byte[10000];
	        EngineClock.t(edidata, 0, left, 0, left.Length);
	        if (this.o(OptionStatus)) 
	          {
	            this.cyt.o(".log", left);
	            this.cyt.e(".log", "\r\n\r\nEDI data truncated at " + left.Length 
	              + " bytes. Full length was " + edidata.Length + " bytes. Please see the .dat file for the full data.");

	            // log full EDI data to .dat file
	            this.cyt.o(".dat", edidata);

	            this.cyt.e(".log", "\r\n---END EDI DATA---\r\n");
	          } // if
	      } // if
	  } // LogEdiData
	  
	
	/// <summary>
	/// Error text goes to .err under the errors option and to .log under status, so the default
	/// options write it to both.
	/// </summary>
	private void LogError(string description)
	  {
	    if (this.o(OptionErrors))
	      {
	        this.cyt.e(".err", "\r\nERROR: " + description + "\r\n");
	      }
	      
	    if (this.o(OptionStatus))
	      {
	        this.cyt.e(".log", "\r\nERROR: " + description + "\r\n");
	      }
	  } // LogError
	
	/// <summary>
	/// Logs the outgoing headers cyq and body s: to .log under the status option and to .receipt
	/// under the receipt option.
	/// </summary>
	private void LogResponse()
	  {
	    if (this.o(OptionStatus))
	      {
	        this.cyt.e(".log", "\r\n---BEGIN RESPONSE---\r\n");
	        this.cyt.e(".log", this.cyq+"\r\n");
	        this.cyt.o(".log", s);
	        this.cyt.e(".log", "\r\n---END RESPONSE---\r\n");
	      } // if

	    if (this.o(OptionReceipt))
	      {
	        this.cyt.e(".receipt", this.cyq+"\r\n");
	        this.cyt.o(".receipt", s);
	      } // if
	  } // LogResponse


	/// <summary>
	/// Takes the body and headers from Ifh as separate values, so _parseHeaders is cleared and
	/// SplitHeaders has nothing to split afterwards.
	/// </summary>
	public void ReadRequest()
	  {
	    Ifh hr;

	      hr = new Ifh();
	            
	      this._trace += "[GISBReceiver] Reading request.\r\n";
	      _parseHeaders = false;
	      
	      cyz = hr.r();
	      this.cyy = hr.e();

	      this._trace += "[GISBReceiver] Finished reading request.\r\n";
	  } // kF

	
	/// <summary>
	/// Rebuilds the header list from cyy on every call and looks up headerName with tO.S.
	/// </summary>
	private string GetHeader(string headerName, bool transportOnly)
	  {
	    EngineArrayList headers = new EngineArrayList();

	    // convert raw headers to EngineArrayList structure of headers
	    MimeHeaders.F(headers, this.cyy);

	    return tO.S(headers, headerName);
	  } // GetHeader

	/// <summary>
	/// Only a Content-Type equal to multipart/form-data, ignoring case, fails with 703; a value
	/// with parameters after it does not match.
	/// </summary>
	private void CheckContentType(bool transportOnly)
	  {
	    this._contentType = GetHeader("Content-Type", transportOnly);

	    if(this._contentType.ToLower().Equals("multipart/form-data"))
	      {
	        throw new EdiEngineException(703, "Post does not appear to be a valid GISB post.");	          
	      } // if
	   } // CheckContentType
	
	
	/// <summary>
	/// Needs the HTTP context captured at construction. Each header in cyq is copied onto the
	/// response and Content-Length is set from s; then the body is written and flushed, and the
	/// response is closed.
	/// </summary>
	public void SendResponse()
	  {
	    HttpContext httpCon;
	    HttpResponse httpRes;
        
	    try
	      {
	        httpCon = _httpContext;
	        if(httpCon == null)
	          {
	            throw new EdiEngineException(721, "There is no HTTP environment in which to send a response.");
	          } // if 

	        httpRes = httpCon.Response;

           // The response is logged before the null check, so an attempt with no response still
           // leaves its log entries.
           this.LogResponse();

	        if (this.s == null)
	          {
	            throw new EdiEngineException(705, "There is no response to send.");
	          } // if 

	        MimeHeaders hd = new MimeHeaders();
	        hd.m(this.cyq);
	        hd.K();

	        for(int i = 0; i < hd.x(); i++)
	          {
	            httpRes.AddHeader(hd.F(i), hd.H(i));
	          } // for
            
	        httpRes.AddHeader("Content-Length", "" + this.s.Length);
	        httpRes.BinaryWrite(this.s);
	        httpRes.Flush();
	        httpRes.Close();
	      }
	    catch(Exception ox)
	      {
	        // handle all unexpected exceptions here
	        this.LogError(EdiEngineException.G(ox));
	 	      
	        // Every failure is logged first. An EdiEngineException keeps its code, and any other
	        // exception becomes 771.
	        if(ox is EdiEngineException)
	          throw (EdiEngineException)ox;

	        throw new EdiEngineException(771, "Exception: " + EdiEngineException.G(ox));
	      } // try
	  } // kw
	
	/// <summary>
	/// Splits the raw request in cyz into headers (cyy) and body only while cyy is empty. A request
	/// read by ReadRequest, or given headers through SetRequestHeaders, skips the split. Any
	/// parsing failure becomes 702.
	/// </summary>
	private void SplitHeaders()
	  {
	    Ifm buf;
	    
	    if (!this.cyy.Equals(""))
	      {
	        // headers are already split, done
	        return;
	      } // if 
	     
	    if (this.cyz == null)
	      {
	        throw new EdiEngineException(704, "No message to process.");
	      } // if 
	    
	    try
	      {
	        buf = new Ifm(this.cyz);

	        this.cyy = buf.X;
	        this.cyz = buf.crn;
	      }
	    catch(Exception)
	      {
	        throw new EdiEngineException(702, "Request does not contain headers, or the headers could not be parsed.");
	      } // try
	  } // SplitHeaders
	  
	
	/// <summary>
	/// Makes sure a request body exists, then splits and checks the headers once. Later calls only
	/// add the trace line until _parseHeaders is set again.
	/// </summary>
	public void kr()
	  {
	    this.EnsureRequest();

	    // Parse the message.
	    if(this._parseHeaders)
	      {
	        this.SplitHeaders();
	        this.CheckContentType(false);
	        this._parseHeaders = false;
	      } // if  
	 
	    this._trace += "[GISBReceiver] Finished parsing headers.\r\n";
	  } // kr
	
	/// <summary>
	/// An empty body triggers a read from the HTTP request; if the body is still empty afterwards,
	/// 704 is thrown.
	/// </summary>
	private void EnsureRequest()
	  {
	    if(this.cyz == null || this.cyz.Length == 0)
	      {
	        // read the message from the HTTP request
	        this.ReadRequest();
	      } // if

	    if(this.cyz == null || this.cyz.Length == 0)
	      {
	        throw new EdiEngineException(704, "No request specified.");
	      } // if
			} // EnsureRequest
	
	/// <summary>
	/// Returns the quoted value of attr inside a header such as a part's header line, or "" when
	/// attr=" is absent or no closing quote follows it.
	/// </summary>
	private string GetAttribute(string attr, string tag)
	  {
	    int pos = tag.IndexOf(attr + "=\"");
			int start;
      bool quoted = false;
      int endQuote = 0, position, stop;
	    
	    if (pos == -1) 
	      {
	        return "";
	      } // if

	    // Skips the attribute name, the equals sign and the opening quote. Example: attr "name" in
	    // form-data; name="from" puts start just past the opening quote and endQuote at the next
	    // quote, giving the value from.
	    start = pos + attr.Length + 2;
	    position = start;
      stop = -1;
      
      // Because stop is set to -1 on each pass, the first closing quote after start ends the loop.
      while(!quoted)
        {
          endQuote = tag.IndexOf("\"", position);
          
          if(endQuote == -1)
            {
              quoted = true;
              break;
            } // if
            
          stop = -1;
          
          if (stop == -1 || !(stop < endQuote))
            {
              quoted = true; 
            }
          else
            {
              position = endQuote + 1;
            } 
        } // while
      
      if(endQuote == -1)
        {
          return "";
        } // if
        
			return Pb.W(tag, start, endQuote);
  	}
  	
	/// <summary>
	/// Restores every per-request value and every setting to its default, including the log
	/// options, the log directory and the time-c format. It also replaces the PGP helper, so a PGP
	/// provider and parameters set earlier are lost. The Require flags, ContentTypeInPayload,
	/// owner, listener and HTTP context are kept.
	/// </summary>
	public void Reset()
	  {
	    cyh = "";
	    cyi = "";
	    cyj = "";
	    cyk = "";
	    cyl = "";
	    cym = "";
	    cyn = "";
	    cyo = "";
	    V = "";
	    _trace = "";
	    D = "";
			_parameters = new EngineArrayList();
	    _inputData = um.X;
	    s = um.X;
	    cyq = "";
			_parseHeaders = true;
			_parseForm = true;
			cys = "";
	    cyt.w();
	    cyt.U("");
	    cyt.o("");
			_encryptionInfo = "";
			_signatureInfo = "";
			_extraData = um.X;
			_inputDataHeaders = "";
			_inputDataType = "";
			_receiptSecuritySelection = "";
			_message = new Iln();
			_contentType = "";
			cyy = "";
			cyz = um.X;
			_pgp = null;
			_timeCFormat = "yyyyMMddHHmmss";
			_timeCQualifier = "";
	    _wasSigned = false;
	    _wasEncrypted = false;
	    
		  _logOptions = "status,errors";
		  _pgp = new IEu(this, adf);
	  } // Tk
	  
  /// <summary>
  /// Clears what the previous request left behind without touching any setting. ParseFormData calls
  /// it after the headers are split and before the form parts are read.
  /// </summary>
  private void ResetRequestState()
    {
      // s is set to null here, not to an empty array. SendResponse treats null as "no response to send".
      s = null;

  		cyq = "";
  		cyl = "";
  		_encryptionInfo = "";
  		_signatureInfo = "";
  		cyh = "";
  		cyi = "";
  		cyl = "";
  		// Null here, so a request without an input-data part fails ValidateFields with EEDM103.
  		_inputData = null;
  		cyn = "";
			_parameters.Clear();

  		// Defaults to version 1.4. ParseFormData raises this to 1.6 only when 1.6 receipt fields are present.
  		cyj = "1.4";

  		// A new id for each request, so the receipt carries an id even when parsing fails later.
  		D = CreateTransactionId();
  		_wasSigned = false;
  		_wasEncrypted = false;
    } // ResetRequestState

  /// <summary>
  /// Accepts any value that contains pgp-signature, ignoring case, and records it in cyn so that
  /// the receipt is signed. Any other value sets EEDM113 and throws 663. An empty value means no
  /// selection was made.
  /// </summary>
  private void CheckReceiptSecuritySelection()
    {
      string resType;
      
      if (_receiptSecuritySelection.Equals(""))
        {
          // no receipt-security-selection given
          return;
        } // if 
      
      resType = (_receiptSecuritySelection.ToLower());
      
      // pgp-signature is currently the only option to consider.
      if (resType.IndexOf("pgp-signature") == -1)
        {
          V = "EEDM113: Invalid \"receipt-security-selection\"";
          string mesg = "Did not understand receipt-security-selection in request: " + _receiptSecuritySelection;	          
          throw new EdiEngineException(663, mesg);
        } // if

      cyn = "pgp-signature";
    } // CheckReceiptSecuritySelection

  /// <summary>
  /// Checks from, to, input format and input data in that order. The first missing one sets its
  /// EEDM code in V and throws 651, so the receipt reports only that one.
  /// </summary>
  private void ValidateFields()
  	{
  	  if (cyh.Equals(""))
  	    {
	        V = "EEDM100: Missing \"from\" Common Code Identifier code";
	        throw new EdiEngineException(651, "From field not specified in message.");
	      } // if

  	  if (cyi.Equals(""))
  	    {
	        V = "EEDM101: Missing \"to\" Common Code Identifier";
	        throw new EdiEngineException(651, "To field not specified in message.");
	      } // if

  	  if (_message.T().Equals(""))
  	    {
	        V = "EEDM102: Missing input format";
	        throw new EdiEngineException(651, "Input format field not specified in message.");
	      } // if

  	  if (_inputData == null || _inputData.Length == 0)
  	    {
	        V = "EEDM103: Missing data file";
	        throw new EdiEngineException(651, "Input data field not specified in message.");
	      } // if
  	} // ValidateFields

  /// <summary>
  /// Reads each multipart form part by its name attribute. Parts other than input-data are stored
  /// as text in _parameters, and known names fill the matching fields. The input-data part keeps
  /// its raw bytes, headers and type for PGP processing.
  /// </summary>
  public void ParseFormData()
  	{
			MimeMessage headerSet;

  		this.kr();

    		this.ResetRequestState();

		headerSet = new MimeMessage(null, new object());
		headerSet.K(this.cyy);
		headerSet.A(this.cyz);
		headerSet.j();
			for(int i = 0; i < headerSet.KU().j(); ++i) {
	      string partHeader;
	      string headerName;
	      byte[] right;

	      partHeader = headerSet.Bm(i).l();
	      // Names are lowercased, so a part named From still fills cyh.
	      headerName = this.GetAttribute("name", partHeader);

	      headerName = headerName.ToLower();
	
	      right = headerSet.Bm(i).w();
	
	      if (!headerName.Equals("input-data"))
	        { 
	          // add all parameters except the input data
						this._parameters.Add(new IlY(headerName, Pb.Dj(right)));
	        } // if

	      if (headerName.Equals("from"))
	        {
	          this.cyh = Pb.Dj(right);
	        } // if
	
	      if (headerName.Equals("to"))
	        {
	          this.cyi = Pb.Dj(right);
	        } // if
	
	      if (headerName.Equals("input-format"))
	        {
	          this._message.C(Pb.Dj(right));
	        } // if
	
	      if (headerName.Equals("input-data"))
	        {
	          this._inputData = right;
	          this._inputDataHeaders = headerSet.Bm(i).x();
	          this._inputDataType = headerSet.Bm(i).i();
	          this._message.y(headerSet.Bm(i).EN());
	        } // if
	
	      if (headerName.Equals("version"))
	        {
	          this.cyj = Pb.Dj(right);
	        } // if
	
	      // A receipt field lifts the version from empty or 1.4 to 1.6, but a version part that
	      // comes later overwrites it again. Example: version=1.4 followed by receipt-report-type
	      // gives 1.6.
	      if (headerName.Equals("receipt-disposition-to"))
	        {
	// 1.6 related
	          if (this.cyj.Length == 0 || this.cyj.Equals("1.4")) {
	            this.cyj = "1.6";
	          } // if
	          this.cym = Pb.Dj(right);
	        } // if

	      if (headerName.Equals("receipt-report-type"))
	        {
	// 1.6 related
	          if (this.cyj.Length == 0 || this.cyj.Equals("1.4")) {
	            this.cyj = "1.6";
	          } // if
	          this.cyo = Pb.Dj(right);
	        } // if

	      if (headerName.Equals("receipt-security-selection"))
	        {
	          this._receiptSecuritySelection = Pb.Dj(right);
	        } // if
	
        // Runs after every part. It returns at once until the security selection part has been
        // seen, and it checks again on each later part.
        this.CheckReceiptSecuritySelection();
	
	      // Any receipt-delivery-option part, whatever its value, stops parsing with 771.
	      if (headerName.Equals("receipt-delivery-option"))
	        {
	          string mesg = "An asynchronous receipt was requested." +
	            " This software only supports the" +
	            " sending of synchronous receipts";	          
	          throw new EdiEngineException(771, mesg);
	        } // if
	    } // for

  	  // Runs only after all parts are read, so the order of the parts does not change which fields
  	  // count as present.
  	  this.ValidateFields();
  	} // Tv
  	
  /// <summary>
  /// Loads the input data and its type into the PGP helper and handles signed and encrypted types
  /// in a loop. It then checks the Require settings and stores the resulting payload.
  /// </summary>
  private void ProcessPgp()
  	{
  	  EdiEngineException ex = null;
			this._pgp.b();
			this._pgp.m(this._inputDataType);
			this._pgp.w(this._inputData);

	    bool processed = false;
	    // Each pass tests the value from _pgp.S(). The loop ends only through a break: on a
	    // failure, or on a value that is neither signed nor encrypted.
	    for(;;)
	    {
				// discern the type of encryption
				string encType = this._pgp.S().ToLower();
				if(encType.IndexOf("multipart/signed") != -1)
				{
					processed = true;
					bool verifySigRes = true;
					try
					{
						// A EdiEngineException thrown during verification is treated the same as a failed
						// verification, giving EEDM604 and 732.
						verifySigRes = this._pgp.QF();
					}
					catch(EdiEngineException)
					{
						verifySigRes = false;
					}
					// A failed verification stops the loop with EEDM604 and 732. The payload is
					// still taken from the helper below before the exception is thrown.
					if(!verifySigRes) {
					  this.V = "EEDM604: The signature could not be verified.";
					  ex = new EdiEngineException(732, "The signature could not be validated.");
					  break;
					}
				}
				else if(encType.IndexOf("multipart/encrypted") != -1)
				{
					processed = true;
					try 
						{
						  this._pgp.o();
						} catch(EdiEngineException _ex)
						{
							this.V = "EEDM699: Decryption Error";
						  ex = _ex;
						  break;
						} // try
				} // if
				else
				{
					// neither signed nor encrypted.
					if(!processed)
					{
						try 
						{
							// Checked only when the first pass finds neither type. A payload
							// framed by the ASCII-armored PGP message markers with CRLF line ends
							// goes to _pgp.o(), as in the encrypted branch.
							string payloadCon = Pb.Dx(this._pgp.l());
							if(payloadCon.StartsWith("-----BEGIN PGP MESSAGE-----\r\n") && payloadCon.EndsWith("\r\n-----END PGP MESSAGE-----\r\n"))
							{
								this._pgp.o();
							}
						} 
						catch(EdiEngineException _ex)
						{
							this.V = "EEDM699: Decryption Error";
						  ex = _ex;
						} // try
					} // if
				  break;
				} // if
	    } // for
	    
		  // if one of the RequireXX params was true, make sure that
		  // the appropriate operation(s) were performed.
		  if(ex == null && this._pgp.r() == 1)
		    {
		      // Reached only when no earlier error occurred and _pgp.r() is 1. If both checks
		      // fail, the signature error replaces the encryption error, so 667 is thrown.
		      if(this.j() && this._wasEncrypted == false)
		        {
		          this.V = "EEDM602: File Not Encrypted.";
		          ex = new EdiEngineException(666, "The transmission was not encrypted.");
		        } // if

		      if(this.r() && _wasSigned == false)
		        {
		          this.V = "EEDM604: The transmission was not signed.";
		          ex = new EdiEngineException(667, "The transmission was not signed.");
		        } // if
		    } // if

	    // reset the current payload value
	    this._inputData = this._pgp.l();
	    // When the input format is error, the payload becomes the error message text instead of
	    // the message data.
	    if(this._message.T().ToLower().Equals("error"))
	      {
 	        this.cyl = Pb.Dj(this._inputData);
	      }
	    else
	      {
	        this._message.v(this._inputData);
	      } // if
	    
	    if(ex == null)
	      {
	        this.V = "ok";
	        return;
	      }

	    throw ex;
   } // ProcessPgp

	/// <summary>
	/// The order matters here. First the request is read, then headers and form are parsed, the
	/// request is logged, the PGP data is processed, the payload is logged, and last the payload is
	/// written. Any EdiEngineException is logged and then thrown again after the rest of the body is skipped.
	/// </summary>
	public void ParseRequest()
		{
    		EdiEngineException ex = null;
            bool newContainer;

		// Depending on cyt.m(), either cyt.v() or cyt.w() is called before anything is logged for
		// this request.
		newContainer = cyt.m();

		if(!newContainer)
       {
    		  cyt.v();
		   }
		   else
		   {
		    cyt.w();
		   }

		ex = null;
    			
		    try 
		      {
		        // Each step needs the one before it: form parsing needs the split headers, and the
		        // request log uses them.
		        this.EnsureRequest();
		        
		        if(this._parseHeaders)
		          {
		            this.kr();
		          }

		        if(this._parseForm)
		          {
		            ParseFormData();
		          }

		        LogRequest();

		        if(this.o(OptionStatus))
		          {
		            this.cyt.e(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
		          }
		
		        // process EDI Doc
		        ProcessPgp();
		       
		        if (this.o(OptionStatus))
		          {
		            this.cyt.e(".log", "\r\n---END PROCESS OPENPGP---\r\n" + "\r\n");
		          }
		          
		        // write out the file to log and dat if needed
		        LogEdiData();

		        // write out the edi data
		        if(this._message.S() != null || this._message.P().Length > 0)
		          {
		            EngineStream os = this._message.S();
		            try 
		              {
		                try 
		                  {
		                    if(os == null) 
		                      {
		                        // With no stream supplied, the payload goes to a new file at the
		                        // path from _message.P().
		                        os = new FileOutputStream(this._message.P());
		                      }
		                      
		                    os.cz(this._message.K());
		                  } 
		                catch(IOException ioe)
		                  {
		                    throw new EdiEngineException(751, EdiEngineException.G(ioe));
		                  }
		              }
		              finally 
		                {
		                  if(os != null)
		                    {
		                      try 
		                        {
		                          os.EV();
		                        } 
		                      catch(IOException) {}
		                    } // if
		                  // The message data is dropped in the finally block, after a failed write
		                  // as well as after a successful one.
		                  this._message.v(null);
		                } // try
		          } // if

		      } 
		    catch(EdiEngineException pe)
		      {
		        // Only EdiEngineException is caught here; other exceptions leave without this log
		        // entry.
		        this.LogError(EdiEngineException.G(pe));
		         
		        ex = pe;
		      } // try  

		    if(ex != null)
		      {
		        throw ex;
		      } // if
	} // Tl

	
	/// <summary>
	/// Random.Next excludes its upper bound, so the first digit is 1 to 8 and each of the other 14
	/// digits is 0 to 8, giving a 15-character id. A new Random is made on each call.
	/// </summary>
	private string CreateTransactionId()
    {
      string result = "";

		  Random rd = new Random();
		  result = result + (rd.Next(0, 8)+1);

      // fill 14 more random digits, the 1st digit is not zero.
      for (int i = 1; i < 15; i++)
        {
        result = result + rd.Next(0, 9);
        } // for

      return result;      
    } // CreateTransactionId

  private void SetDefaultServerId()
    {
      cyk = "Default Server";
		} // SetDefaultServerId
		     
  /// <summary>
  /// Each line is key=value followed by *\r\n. Example: status ok and an empty server id give
  /// request-status=ok* and server-id=Default Server*; the time-c line comes first, built from
  /// _timeCFormat, and trans-id comes last.
  /// </summary>
  private string BuildReceiptContent()
    {
      string content;
      
      if(this.cyk.Equals(""))
      {
        this.SetDefaultServerId();
      } // if

      content = "";
      content = content + "time-c=" + Ivd.e(this._timeCFormat) + "*\r\n";
      // add time-c-qualifier if it is defined, i.e., is not ""
      if(this._timeCQualifier != null && this._timeCQualifier.Length > 0)
        {
          content = content + "time-c-qualifier=" + this._timeCQualifier + "*\r\n";
        } // if
            
      content = content + "request-status=" + V + "*\r\n";
      content = content + "server-id=" + GetServerId() + "*\r\n";
      content = content + "trans-id=" + this.GetTransactionId() + "*\r\n";
      
      return content;
    } // BuildReceiptContent
  
  /// <summary>
  /// Plain HTML acknowledgement: the receipt lines inside html tags, passed through Pb.Dy into s.
  /// cyq is not changed here.
  /// </summary>
  public void Tx()
    {
      string msg = "<html>\r\n";
      msg = msg + BuildReceiptContent();
      msg = msg + "</html>\r\n";

      this.s = Pb.Dy(msg);
    } // Tx
  
  /// <summary>
  /// Builds a multipart/report with report-type gisb-acknowledgement-receipt, holding an HTML part
  /// and a text/plain part that carry the same receipt lines.
  /// </summary>
  public void TP()
    {
      MimeMessage tempEntity = new MimeMessage(null, this);
      MimePart part1 = new MimePart();
      string msg;
      
      part1.q("text/html");
      msg = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
      
      // The first character of V picks the title: EEDM codes start with E and give Error, and ok
      // gives Success.
      switch(this.V[0])
        {
          case 'E':
            msg = msg + "Error";
            break;
          case 'W':
            msg = msg + "Warning";
            break;
          default:
            msg = msg + "Success";
            break;
        } // switch

      msg = msg + "</TITLE></HEAD> <BODY><P>\r\n\r\n";
      msg = msg + BuildReceiptContent();
      msg = msg + "\r\n</P> </BODY></HTML>\r\n";

      part1.Ib(Pb.Dy(msg));
      
      tempEntity.KU().Clear();
      tempEntity.KU().K(part1);
      
      MimePart part2 = new MimePart();      
      part2.q("text/plain");
      part2.Ib(Pb.Dy(this.BuildReceiptContent()));

      tempEntity.KU().K(part2);
             
      tempEntity.d("multipart/report");
      tempEntity.j("report-type=gisb-acknowledgement-receipt");
          
      tempEntity.l();
      
      // When signing is requested, s and cyq come from the helper instead of the unsigned entity.
      // The END marker is logged even when _pgp.tk throws.
      if(this.cyn.Equals("pgp-signature"))
        {
          // sign the receipt
       this._pgp.b();
       this._pgp.w(tempEntity.Ks());
       this._pgp.m(tempEntity.KO());
	        try
	          {
          if(this.o(OptionStatus))
            {
              this.cyt.e(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
            } // if
	            
	          this._pgp.tk(true);
	          } finally 
	            {
                if(this.o(OptionStatus))
                  {
                    this.cyt.e(".log", "\r\n---END PROCESS OPENPGP---\r\n");
                  } // if
	            } // try
       this.s = this._pgp.l();
       this.cyq = this._pgp.S();
        }
      else
        {
          // use the entity already in the receipt
          this.s = tempEntity.Ks();
          this.cyq = tempEntity.KO();
        } // if
    } // TP
    
  /// <summary>
  /// Picks the receipt form, then moves the content type into the body when that is configured.
  /// </summary>
  public void CreateResponse()
    {
      EngineArrayList ed;
      HeaderField headerBody;
      ByteBuffer entity;

      // Example: version 1.6, with receipt-disposition-to given and receipt-report-type
      // gisb-acknowledgement-receipt, goes to TP. Version 1.4, an empty disposition, or any other
      // report type gives the HTML receipt from Tx.
      if(this.cyj.Equals("1.4"))
        {
          // acknowledgementStatus receipt.
          this.Tx();
        }
      else if(this.cym.Equals(""))
        {
          // acknowledgementStatus receipt 1.6.
          this.Tx();
        }
      else if(!this.cyo.Equals("gisb-acknowledgement-receipt"))
        {
          // no other options avail.
          this.Tx();
        }
      else
        {
          // acknowledgement receipt report 1.6.
          TP();
        } // if

      // A line built from headerBody.v() and headerBody.C(), followed twice by um.acy, is placed
      // in front of s. headerBody.w then sets text/plain, and cyq is rebuilt from the list.
      // Nothing changes when cyq has no content-type header.
      if(this._contentTypeInPayload)
        {
          ed = new EngineArrayList();
          MimeHeaders.F(ed, this.cyq);
          headerBody = MimeHeaders.P(ed, "content-type");
          if(headerBody != null)
            {
              entity = new ByteBuffer(headerBody.v() + ": " 
                + headerBody.C());
              entity.d(um.acy).d(um.acy);

              entity.d(this.s);

              this.s = entity.S();
              headerBody.w("text/plain");
              this.cyq = MimeHeaders.G(ed);
            } // if
        } // if
    } // TS
  
  /// <summary>
  /// Runs processing and then always builds a receipt, even when processing failed, so the sender
  /// gets the error status. A processing error takes priority over a receipt error. Non-EdiEngineException receipt
  /// errors are wrapped as 801.
  /// </summary>
  public void ProcessRequest()
    {
      EdiEngineException ex = null;
	    
	    try
	    {
	      // Exceptions other than EdiEngineException from ParseRequest are not caught here; the
	      // receipt is still built in the finally block before they leave.
	      try
	      {
	        this.ParseRequest();
	      }
	      catch(EdiEngineException pe)
	      {
	        ex = pe;
	      } // try
	    }
	    finally
	    {
	      try
	        {
            // create an acknowledgement receipt
            this.CreateResponse();
	        }
	      catch(Exception _ex) 
	        {
	          if(ex == null)
	            {
                if(_ex is EdiEngineException)
                  {
                    ex = (EdiEngineException)_ex;
                  }
                else
                  {
                    ex = new EdiEngineException(801, EdiEngineException.G(_ex));
                  } // if
              }
	        } // try
	    } // try

	  	    
      if(ex != null)
        {
          throw ex;
        } // if

    } // To
    

	/// <summary>
	/// Handles one named setting. When configParser.r() is true, the current value comes back as
	/// text; otherwise the new value is read from the parser and "" is returned. Names not matched
	/// here go to the base class.
	/// </summary>
	protected internal override string cs(qz configParser)
    {
      if(configParser.w("TimeCFormat"))
        {
          if(configParser.r())
            {
              return _timeCFormat;
            } // if

          this._timeCFormat = configParser.U();
        }
      else
        {
      if(configParser.w("TimeCQualifier"))
        {
          if(configParser.r())
            {
              return this._timeCQualifier;
            } // if

          this._timeCQualifier = configParser.U();
        }
      else
        {
      if(configParser.w("LogFilename"))
        {
          if(configParser.r())
            {
              return this.kS();
            } // if

          this.b(configParser.U());
        }
      else
        {
      if(configParser.w("ContentTypeInPayload"))
        {
          if(configParser.r())
            {
              return string.Concat("", this._contentTypeInPayload);
            } // if

          this._contentTypeInPayload = configParser.x();
        }
      else
        {
      if(configParser.w("VerifyHeaders"))
        {
          if(configParser.r())
            {
              return string.Concat("", _pgp.H());
            } // if

          _pgp.i(configParser.x());
        }
      else
        {
      if(configParser.w("PGPProviderType"))
        {
          if(configParser.r())
            {
              return string.Concat("", _pgp.r());
            } // if

          _pgp.G(configParser.m());
        }
      else
        {
      if(configParser.w("ValidatePGPParams"))
        {
          if(configParser.r())
            {
              return string.Concat("", _pgp.e());
            } // if

          _pgp.e(configParser.x());
        }
      else
        {
      if(configParser.w("LogLevel"))
        {
          if(configParser.r())
            {
              return string.Concat("", this.ko());
            } // if

          this.S(configParser.m());
        }
      else
        {
      if(configParser.w("RequireEncryption"))
        {
          if(configParser.r())
            {
              return string.Concat("", this.j());
            } // if

          this.A(configParser.x());
        }
      else
        {
      if(configParser.w("LogOptions"))
        {
          if(configParser.r())
            {
              return this.T();
            } // if

          // Lowercased because o() matches option names case-sensitively.
          this.v(configParser.j().ToLower());
        }
      else
        {
      if(configParser.w("RequireSignature"))
        {
          if(configParser.r())
            {
              return string.Concat("", this.r());
            } // if

          this.j(configParser.x());
        }
      else
        {
          return base.cs(configParser);
        }
        }
        }
        }
        }
        }
        }
        }
        }
        }
        }

      return "";
  	}
  	
  	/// <summary>
  	/// Passes the status on to the listener and also logs it under the status option.
  	/// </summary>
  	public void kI(string status)
  	  {
  	    if (this._listener != null)
          this._listener.kI(status);

        if(this.o(OptionStatus))
          {
            this.cyt.e(".log", status + um.acz);
          }	    
	    } // kI
	    
  	public void cI(string category, string message, string[] fields)
  	  {
  	    if (this._listener != null)
          this._listener.cI(category, message, fields);
	    } // cI

  	/// <summary>
  	/// Besides passing the event on, records that a decryption event happened, which ProcessPgp
  	/// checks when RequireEncryption is set.
  	/// </summary>
  	public void Es(string topic, string msg)
  	  {
  	    if (this._listener != null)
          this._listener.Es(topic, msg);

       this._wasEncrypted = true;
	    } // Es
			    
  	/// <summary>
  	/// Records that a signature event happened, which ProcessPgp checks when RequireSignature is
  	/// set.
  	/// </summary>
  	public void cY(string topic, string msg, string signerKeyId)
	    {
  	    if (this._listener != null)
          this._listener.cY(topic, msg, signerKeyId);

       this._wasSigned = true;
	    } // cY
 	  
  	public void Ec(string topic, int msg)
  	  {
  	    if (this._listener != null)
          this._listener.Ec(topic, msg);
	    } // Ec
	   
  	public void cs(long flags, int nRecipients, int nSignatures, bool[] isEndRecipientList)
  	  {
  	    if (this._listener != null)
          this._listener.cs(flags, nRecipients, nSignatures, isEndRecipientList);
	    } // cs

  	/// <summary>
  	/// Passes log data to the owner's FireLog when the owner is an IuK; otherwise the data is
  	/// dropped.
  	/// </summary>
  	public void Eh(String tag, byte[] data)
  	{
			if (this._owner != null)
	  		{
	  		this._owner.FireLog(tag,data);
	  		
	  		}
	}	
      
  } // class GisbReceiverEngine

} // namespace ibe160C

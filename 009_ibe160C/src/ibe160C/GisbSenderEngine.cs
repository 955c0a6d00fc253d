/*
 * Sends EDI data as a multipart/form-data HTTP POST, optionally PGP-signed and/or encrypted
 * through pgpMime, and then checks the receipt that comes back. Post first calls wa, which checks
 * the required fields, loads the data from a stream or file if needed and builds the form body
 * into dai along with its Content-Type header. It then calls the base client's y with the URL,
 * stores the reply headers in s and the reply body in czm, and wY verifies any signature and the
 * request status. PostToFile does the same preparation but writes the request to a file.
 * ProcessReceiptFile loads a saved receipt into s and czm and runs wY on it. Writes to the czp
 * logs are gated by the comma-separated logOptions string through d.
 */
using System;
using System.IO;
using ibe160C;

namespace ibe160C
{
    internal sealed class GisbSenderEngine : HttpClientBase, Ifn, zY
    {
        /// <summary>
        /// baseSocket may implement Iut (the event owner), zY (the log listener), both or neither.
        /// A field that stays null makes the matching forwarders drop their events. czp.w is the
        /// setter behind LogFilename, so the default log name template is set here.
        /// </summary>
        public GisbSenderEngine(object baseSocket, object delegateData) : base(baseSocket, delegateData)
        {
            if (baseSocket is Iut) this.owner = (Iut)baseSocket;
            if (baseSocket is zY) this.logListener = (zY)baseSocket;
            this.pgpMime = new IEu(this, delegateData);

            ky("1.1");
            SetUserAgent("EDI Integrator GISBSender Component - www.componentvendor.example");

            this.czp = new Ivd(this);
            czp.w("%Timestamp%-sent");
        }

#region Methods
        /// <summary>
        /// Puts per-message state back to the field initializer values and empties the custom
        /// fields and headers. The flags set through cs (dontQuoteBoundary, extractResponse,
        /// includeHeaders and the others) and W are not reset, so they carry over to the next
        /// message.
        /// </summary>
        public override void ca()
        {	
            base.ResetHeaders();
            
            this.J = new Iln();
            this.J.C("X12");

            this.O = "";
            this.U = "";
            this.czj = "1.6";
            this.M = "";
            // This value is only sent, as receipt-security-selection, when the version is not
            // "1.4", M is non-empty and this value is non-empty (see BuildMultipartForm).
            this.H = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
            this.czk = "gisb-acknowledgement-receipt";
            this.czl = "";
            this.czm = new byte[0];
            this.a = "";
            this.s = "";
            this.g = false;
            this.czn = false;
            this.czo = "";
            this.L = "";

            logOptions = "status,errors";

            otherFields.Clear();
            otherHeaderNames.Clear();
            otherHeaderValues.Clear();
        }

        /// <summary>
        /// Reads or writes one named setting. When setting.r() is false, the current value is
        /// returned as text. Otherwise the value is parsed (x for flags, m for integers, j or U for
        /// text) and stored, and "" is returned. Names not listed here go to the base class.
        /// PostToFile and ProcessReceiptFile run actions instead of storing a value.
        /// </summary>
        protected internal override string cs(qz setting)
        {
            if (setting.w("DontQuoteBoundary")) {
				if (!setting.r()) {
					return "" + this.dontQuoteBoundary;
				}

				this.dontQuoteBoundary = setting.x();
                // The same flag is passed on to pgpMime, so the form and the PGP layer both
                // receive it.
                this.pgpMime.d(this.dontQuoteBoundary);
			} else if (setting.w("AllowBlankLineBeforeHeaders")) {
				if (!setting.r()) {
					return "" + this.allowBlankLineBeforeHeaders;
				}

				this.allowBlankLineBeforeHeaders = setting.x();
                this.pgpMime.H(this.allowBlankLineBeforeHeaders);
			} else if (setting.w("DontFoldHeaders")) {
				if (!setting.r()) {
					return "" + this.dontFoldHeaders;
				}

				this.dontFoldHeaders = setting.x();
			} else if (setting.w("ExtractResponse")) {
				if (!setting.r()) {
					return "" + this.extractResponse;
				}

				this.extractResponse = setting.x();
			} else if (setting.w("ContentType")) {
				if (!setting.r()) {
					return this.customContentType;
				}

				this.customContentType = setting.j();
			} else if (setting.w("EncryptHeaders")) {
				if (!setting.r()) {
					return "" + this.pgpMime.A();
				}

				this.pgpMime.n(setting.x());
			} else if (setting.w("AuthScheme")) {
				if (!setting.r()) {
					return "" + this.jS();
				}

				this.Pn(setting.m());
			} else if (setting.w("Password")) {
				if (!setting.r()) {
					return this.jq();
				}

				this.Pi(setting.U());
			} else if (setting.w("User")) {
				if (!setting.r()) {
					return this.jy();
				}

				this.Pw(setting.U());
			} else if (setting.w("LogFilename")) {
				if (!setting.r()) {
					return this.wQ();
				}

				this.P(setting.U());
			} else if (setting.w("ContentTypeInReceiptPayload")) {
				if (!setting.r()) {
					return "" + this.contentTypeInReceiptPayload;
				}

				this.contentTypeInReceiptPayload = setting.x();
			} else if (setting.w("SignHeaders")) {
				if (!setting.r()) {
					return "" + this.pgpMime.C();
				}

				this.pgpMime.b(setting.x());
			} else if (setting.w("VerifyHeaders")) {
				if (!setting.r()) {
					return "" + this.pgpMime.H();
				}

				this.pgpMime.i(setting.x());
			} else if (setting.w("PGPProviderType")) {
				if (!setting.r()) {
					return "" + this.pgpMime.r();
				}

				this.pgpMime.G(setting.m());
			} else if (setting.w("PGPCombineSignAndEncrypt")) {
				if (!setting.r()) {
					return "" + this.combineSignAndEncrypt;
				}

				this.combineSignAndEncrypt = setting.x();
			} else if (setting.w("ValidatePGPParams")) {
				if (!setting.r()) {
					return "" + this.pgpMime.e();
				}

				this.pgpMime.e(setting.x());
			} else if (setting.w("LogLevel")) {
				if (!setting.r()) {
					return "" + this.wu();
				}

				this.q(setting.m());
			} else if (setting.w("AllowOldPacketType")) {
				if (!setting.r()) {
					return "" + this.pgpMime.K();
				}

				this.pgpMime.r(setting.x());
			} else if (setting.w("PostToFile")) {
				if (!setting.r()) {
					return "";
				}

				this.PostToFile(setting.j());
			} else if (setting.w("LogOptions")) {
				if (!setting.r()) {
					return this.w();
				}

				// The value is lowercased because d compares with the lowercase option constants
				// using IndexOf, which is case-sensitive.
				this.x(setting.j().ToLower());
			} else if (setting.w("IncludeHeaders")) {
				if (!setting.r()) {
					return this.includeHeaders ? "True" : "False";
				}

				this.includeHeaders = setting.x();
			} else if (setting.w("MessageHeaders") && setting.r()) {
				return this.messageHeaders;
			} else if (setting.w("ProcessReceiptFile")) {
				if (!setting.r()) {
					return "";
				}

				// Loads the saved receipt into s and czm, then validates it exactly as after a
				// live Post. Any signature or status failure is thrown from here.
				this.LoadReceiptFile(setting.j());
				this.wY();
			} else {
				return base.cs(setting);
			}

			return "";
        }
        public string w()
	    {
	    	return this.logOptions;
	    }

	    public void x(string value)
	    {
	    	this.logOptions = value;
	    }
	    /// <summary>
	    /// Substring test on logOptions, and "all" turns on every option. Example: with
	    /// "status,errors", d("status") and d("errors") are true, while d("request") is false.
	    /// </summary>
	    protected internal bool d(string option)
	    {
	    	return (this.logOptions.IndexOf(LogAll) != -1) || (this.logOptions.IndexOf(option) != -1);
	    }

	    public string GetDataFrom()
	    {
	    	return this.O;
	    }

	    public void SetDataFrom(string value)
	    {
	    	this.O = value;
	    }

	    public string GetDataTo()
	    {
	    	return this.U;
	    }

	    public void SetDataTo(string value)
	    {
	    	this.U = value;
	    }

	    public string GetPGPProvider()
	    {
	    	return this.pgpMime.m();
	    }

	    public void SetPGPProvider(string value)
	    {
	    	this.pgpMime.q(value);
	    }

	    public string GetGISBVersion()
	    {
	    	return this.czj;
	    }

	    public void SetGISBVersion(string value)
	    {
	    	this.czj = value;
	    }

	    public Iln GetGISBData()
	    {
	    	return this.J;
	    }

	    public void SetGISBData(Iln value)
	    {
	    	this.J = value;	
	    }

	    public bool GetEncryptData()
	    {
	    	return this.czn;
	    }

	    public void SetEncryptData(bool value)
	    {
	    	this.czn = value;
	    }

	    public bool GetSignData()
	    {
	    	return this.g;
	    }

	    public void SetSignData(bool value)
	    {
	    	this.g = value;
	    }

	    public string GetLogFile()
	    {
	    	return this.czp.l();
	    }

	    public string GetLogDirectory()
	    {
	    	return this.czp.x();
	    }

	    public void SetLogDirectory(string value)
	    {
	    	this.czp.U(value);
	    }

	    public string GetReceiptSecurity()
	    {
	    	return this.H;
	    }

	    public void SetReceiptSecurity(string value)
	    {
	    	this.H = value;
	    }

	    public string GetReceiptTo()
	    {
	    	return this.M;
	    }

	    public void SetReceiptTo(string value)
	    {
	    	this.M = value;
	    }

	    public string GetReceiptType()
	    {
	    	return this.czk;
	    }

	    public void SetReceiptType(string value)
	    {
	    	this.czk = value;
	    }

	    public string GetTransactionId()
	    {
	    	return this.czo;
	    }

	    public string GetReceiptSigningProtocol()
	    {
	    	return this.a;
	    }

	    public byte[] GetResponseContentB()
	    {
	    	return this.czm;
	    }

	    public string GetReplyHeaders()
	    {
	    	return this.s;
	    }

	    public string GetRequestStatus()
	    {
	    	return this.W;
	    }

	    public string GetSubject()
	    {
	    	return this.L;
	    }

	    public void SetSubject(string value)
	    {
	    	this.L = value;
	    }	    

	    public EngineArrayList GetDataElements()
	    {
	    	return this.otherFields;
	    }

	    public string wQ()
	    {
	    	return this.czp.o();
	    }

	    public void P(string value)
	    {
	    	this.czp.w(value);
	    }

	    public int wu()
	    {
	    	return this.pgpMime.F();
	    }

	    public void q(int value)
	    {
	    	this.pgpMime.A(value);
	    }

	    public void SetPGPParam(string name, string value)
	    {
	        this.pgpMime.w(name, value);
	    }

        /// <summary>
        /// Connection and disconnection events go only to owner and are dropped when baseSocket was
        /// not an Iut.
        /// </summary>
        public override void k(int code, string description)
        {
            if (this.owner != null) {
                this.owner.FireConnected(code, description);
            }
        }

        public override void V(int code, string description)
        {
            if (this.owner != null) {
				this.owner.FireDisconnected(code, description);
			}
        }

        public override void FireError(int code, string description)
        {
            if (this.owner != null) {
				this.owner.FireError(code, description);
			}
        }

        public override void FireHeader(string field, string value)
        {
            if (this.owner != null) {
				this.owner.FireHeader(field, value);
			}
        }

        public override void FireSSLStatus(string message)
		{
			if (this.owner != null) this.owner.FireSSLStatus(message);
		}

		public override void FireSSLServerAuthentication(byte[] serverCert, string certEncoded, string certSubject, string certIssuer, bool[] accept)
		{
			if (this.owner != null) this.owner.FireSSLServerAuthentication(serverCert, certEncoded, certSubject, certIssuer, accept);
		}

        /// <summary>
        /// Direction 0 is the outgoing request. Its start is marked in .log, followed by the base
        /// class's ajz. Any exception from logging is discarded so the transfer goes on.
        /// </summary>
        public override void FireStartTransfer(int direction)
        {
            base.FireStartTransfer(direction);

            if ((direction == 0)) {
				try {
					if (this.d(LogStatus)) {
						this.czp.e(".log", "---BEGIN REQUEST---\r\n");
						this.czp.o(".log", this.ajz);
					}

					if (this.requestCapture != null) {
						this.requestCapture.d(this.ajz);
					}
				} catch (Exception e) {
				}
			}
        }

        /// <summary>
        /// At the end of the request, the separator that opens the response section is written. At
        /// the end of the response, the whole response is logged here only when extractResponse is
        /// set: jp, then the headers from jn, then the body from jA. Otherwise Q logs the body
        /// chunks as they arrive.
        /// </summary>
        public override void FireEndTransfer(int direction)
        { 
            if (!this.d(LogStatus)) {
				return;
			}

			try {
				if (direction == 0) {
					this.czp.e(".log", "\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
					return;
				}

				if (!this.extractResponse) {
					return;
				}

				this.czp.e(".log", this.jp());
				this.czp.e(".log", "\r\n");
				this.czp.e(".log", this.jn());
				this.czp.e(".log", "\r\n");
				this.czp.o(".log", this.jA());
			} catch (Exception e) {
			}
        }

        public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            if (this.owner != null) {
				this.owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
        }

        /// <summary>
        /// Called with each chunk of received data. The response is captured and logged before
        /// base.Q runs. oR() is appended once, when endOfData is true.
        /// </summary>
        public override void Q(byte[] data, bool endOfData)
        {
            if (this.responseCapture != null)	{
				this.responseCapture.d(data);
				if (endOfData) {
					this.responseCapture.d(this.oR());
				}
			}

            if (!this.extractResponse && this.d(LogStatus))
			{
				try {
					this.czp.o(".log", data);
					if (endOfData) {
						this.czp.o(".log", this.oR());
					}
				} catch (Exception e) {
				}
			}

            base.Q(data, endOfData);
        }

        /// <summary>
        /// Outgoing data chunks go to the request capture and to .log before being passed to the
        /// base class.
        /// </summary>
        public override void p(int type, byte[] data)
        {
            if (this.requestCapture != null) {
				this.requestCapture.d(data);
			}

			if (this.d(LogStatus)) {
				try {
					this.czp.o(".log", data);
				} catch (Exception e) {
				}
			}

            base.p(type, data);
        }



	    public void Eh(string logType, byte[] logMessage)
	    {
            if (this.owner != null)
            {
				this.owner.FireLog(logType, logMessage);
			}
	    }


	    /// <summary>
	    /// The message always goes to the listener. It is added to .log, followed by um.acz, only
	    /// when status logging is on.
	    /// </summary>
	    public void kI(string message)
	    { 
	        if (this.logListener != null) {
				this.logListener.kI(message);
			}

			if (!this.d(LogStatus)) {
				return;
			}

			this.czp.e(".log", message + um.acz);
	    }


	    public void cI(string key, string value, string[] values)
	    { 
	        if (this.logListener != null)
            {
				this.logListener.cI(key, value, values);
			}
	    }


	    public void Es(string key, string value)
	    { 
	        if (this.logListener != null)
            {
				this.logListener.Es(key, value);
			}
	    }


	    public void cY(string first, string second, string third)
	    { 
	        if (this.logListener != null)
            {
				this.logListener.cY(first, second, third);
			}
	    }


	    public void Ec(string message, int level)
	    { 
	        if (this.logListener != null)
            {
				this.logListener.Ec(message, level);
			}
	    }


	    public void cs(long position, int offset, int length, bool[] flags)
	    {
            if (this.logListener != null)
            {
				this.logListener.cs(position, offset, length, flags);
			}
	    }

	    /// <summary>
	    /// Linear search of otherHeaderNames using Pb.fq. It returns the index of the first match
	    /// or -1. The index is used with otherHeaderValues, so the two lists must stay the same
	    /// length and in the same order.
	    /// </summary>
	    public int F(string headerName)
	    {
	    	for (int i = 0; i < this.otherHeaderNames.j(); i++) {
				if (ibe160C.Pb.fq(headerName, ((string)this.otherHeaderNames.q(i)))) {
					return i;
				}
			}

			return -1;
	    }

        private void ApplyOtherHeaders()
		{
            int i;
			if ((i = this.F("Accept")) != -1) {
				this.PF(((string)this.otherHeaderValues.q(i)));
			}

			if ((i = this.F("From")) != -1) {
				this.Pz(((string)this.otherHeaderValues.q(i)));
			}

			if ((i = this.F("Referer")) != -1) {
				this.kk(((string)this.otherHeaderValues.q(i)));
			}

			if ((i = this.F("Pragma")) != -1) {
				this.kl(((string)this.otherHeaderValues.q(i)));
			}
        }

        /// <summary>
        /// Fills in the TransactionId placeholder by appending czo, the trans-id from the last
        /// receipt. It returns false for any other name and appends nothing.
        /// </summary>
        public bool Eg(TextBuilder target, string name)
        {
            if (ibe160C.Pb.fq(name, "TransactionId")) {
				((target)).hg(this.czo);
			} else {
				return false;
			}

			return true;
        }


        private void LogTransmissionInfo()
        {
            if (!this.GetURL().Equals(""))
			{
				this.czp.e(".log", "OUTGOING TRANSMISSION TO " + this.GetURL() + "\r\n");
			}

			this.czp.e(".log", "Originator: " + this.GetDataFrom() + "\r\n");
			this.czp.e(".log", "Recipient: " + this.GetDataTo() + "\r\n");
			this.czp.e(".log", "Signature: " + (this.g ? "on" : "off") + "\r\n");
			this.czp.e(".log", "Encryption: " + (this.czn ? "on" : "off") + "\r\n");
			if (!this.M.Equals(""))
			{
				this.czp.e(".log", "Receipt Requested to " + this.M);
			}
        }

		private void LogEdiData()
		{
			this.czp.e(".log", "\r\n---BEGIN EDI DATA---\r\n");
			byte[] bytes = this.J.K();

            // Payloads over 1,000,000 bytes are not logged in full. Only the first 10,000 bytes
            // are written, followed by a note giving both lengths.
            if ((bytes.Length > 1000000)) 
            {
				byte[] array = new byte[10000];
				EngineClock.t(bytes, 0, array, 0, array.Length);
				this.czp.o(".log", array);
				this.czp.e(".log", "\r\n\r\nEDI data truncated at " + array.Length + " bytes. Full length was " + bytes.Length + " bytes.");
			}

            else 
            {
			    this.czp.o(".log", bytes);
			}

			this.czp.e(".log", "\r\n---END EDI DATA---\r\n\r\n");
		}

        private void LogSuccess()
		{
			if (this.d(LogStatus))
			{
				this.czp.e(".log", "\r\nTransmission was successful.\r\n");
			}
        }

        /// <summary>
        /// Reads the whole source into memory in 4096-byte chunks and stores it in J through v. The
        /// source is J's stream, or, when that is null, the file named by J.P(). An IOException
        /// becomes EdiEngineException 751.
        /// </summary>
        public void wl()
		{
			try 
            {
				ByteBuffer bytesArrayList = new ByteBuffer();
				byte[] buffer = new byte[4096];
				int num = 0;

                EngineStream bytesReader = this.J.j();
                if ((bytesReader == null)) {
					bytesReader = new FileInputStream(this.J.P());
				}

                while ((num = bytesReader.ca(buffer)) > 0) {
					bytesArrayList.o(buffer, 0, num);
				}

				this.J.v(bytesArrayList.S());

				// The reader is closed when it was opened here from the file, or when afs is set.
				// A stream supplied through J is otherwise left open.
				if (this.J.j() == null || this.afs)
				{
					bytesReader.EV();
				}

            } 
            catch (IOException e) 
            {				
                throw new EdiEngineException(751, EdiEngineException.G(e));
			}
        }

        private void AddField(string name, string value)
        {
            this.fieldNames.Add(name);
            this.fieldValues.Add(value);
        }

        /// <summary>
        /// The content type comes from customContentType if set, otherwise application/edi-x12 when
        /// J.T() is "X12", otherwise application/octet-stream. The first argument to tk and S is
        /// false only for version "1.4". Example: version "1.6" with both sign and encrypt on and
        /// combineSignAndEncrypt off calls tk(true) and then S(true, false). Version "1.4" with
        /// both on makes a single S(false, true) call.
        /// </summary>
        private void PreparePayload()
        {
            string contentType = "application/octet-stream";
            if (this.customContentType.Length > 0) {
				contentType = this.customContentType;
			} else if (this.J.T().Equals("X12")) {
				contentType = "application/edi-x12";
			}

            this.pgpMime.w(this.J.K());
            this.pgpMime.m("Content-Type: " + contentType + "\r\n");
			if ((this.g && this.czn)  && ((this.combineSignAndEncrypt || this.czj.Equals("1.4")))) {
				this.pgpMime.S(!this.czj.Equals("1.4"), true);
			} else{
				if (this.g)
				{
					this.pgpMime.tk(!this.czj.Equals("1.4"));
				}
				if (this.czn)
				{
					this.pgpMime.S(!this.czj.Equals("1.4"), false);
				}
			}
        }

		/// <summary>
		/// The parts are added in this order: from, to, version and the receipt fields (not for
		/// version "1.4"), input-format, the input-data part, receipt-security-selection, then the
		/// caller's extra fields. The encoded body goes into dai, and the boundary is placed into
		/// the Content-Type header.
		/// </summary>
		private void BuildMultipartForm()
		{
			MimeMessage multipartForm = new MimeMessage(null, new object());
            multipartForm.Bc(false);
			multipartForm.y(this.dontQuoteBoundary);
			multipartForm.m(this.dontFoldHeaders);
			this.fieldNames = new EngineArrayList();
			this.fieldValues = new EngineArrayList();
			this.AddField("from", this.O);
			this.AddField("to", this.U);
			if (!this.czj.Equals("1.4")) {
				this.AddField("version", this.czj);
			}
			if (!this.czj.Equals("1.4")) {
				if (!this.M.Equals(""))
				{
                    this.AddField("receipt-disposition-to", this.M);
					this.AddField("receipt-report-type", this.czk);
				}
			}
            this.AddField("input-format", this.J.T());
            int num = this.fieldNames.j();
			for (int i = 0; i < num; i++) {
				string headers = "Content-Disposition: form-data; name=\"" + ((string)this.fieldNames.T(i)) + "\"\r\n";
				byte[] databytes = ibe160C.Pb.Dy((string)this.fieldValues.T(i));
				MimePart data = new MimePart(headers, 0, databytes);
				multipartForm.KU().K(data);
			}
			// Both lists are cleared because the second loop below walks them from index 0.
			// Leaving the first batch in place would add those parts a second time.
			this.fieldNames.Clear();
			this.fieldValues.Clear();
			this.PreparePayload();
			string dataFile = this.J.y();
			// The part header combines the form-data disposition with the headers from
			// pgpMime.S(). The filename is "edi.dat" when J.y() is empty.
			string headers2 = "Content-Disposition: form-data; name=\"input-data\"; filename=\"" + ((dataFile.Length > 0) ? dataFile : "edi.dat") + "\"\r\n" + this.pgpMime.S();
			byte[] databytes2 = this.pgpMime.l();
			MimePart data2 = new MimePart(headers2, 0, databytes2);
			multipartForm.KU().K(data2);
			if ((!this.czj.Equals("1.4") && !this.M.Equals("")) && this.H.Length > 0)
			{
                this.AddField("receipt-security-selection", this.H);
			}
			for (int i = 0; i < this.otherFields.j(); i++) {
				IlY kvp = (IlY)this.otherFields.q(i);
                this.AddField(kvp.o(), kvp.j());
            }

			num = this.fieldNames.j();
			for (int i = 0; i < num; i++) {
				string headers = "Content-Disposition: form-data; name=\"" + ((string)this.fieldNames.T(i)) + "\"\r\n";
				byte[] databytes = ibe160C.Pb.Dy((string)this.fieldValues.T(i));
				MimePart data = new MimePart(headers, 0, databytes);
				multipartForm.KU().K(data);
			}
			multipartForm.l();
			this.dai = multipartForm.Ks();
			// The boundary is quoted unless dontQuoteBoundary is set, which matches the flag given
			// to the MimeMessage above.
			if (this.dontQuoteBoundary)
			{
				this.km("Content-Type: multipart/form-data; boundary=" + multipartForm.KF());
			}
			else
			{
				this.km("Content-Type: multipart/form-data; boundary=\"" + multipartForm.KF() + "\"");
			}
		}

        /// <summary>
        /// Shared preparation for Post and PostToFile, and the order of steps matters. First the
        /// log target is chosen: czp.v when a log directory is set, czp.w otherwise. Next DataFrom
        /// and DataTo are checked (651). Then the data is loaded from a stream or file only if J
        /// has no bytes yet, and the method fails if it is still empty. Finally the base request
        /// state is reset, the extra headers are applied and the form is built.
        /// </summary>
        public void wa()
		{
			if (!this.GetLogDirectory().Equals(""))
			{
				this.czp.v();
			}
			else
			{
				this.czp.w();
			}
			if (this.O.Equals(""))
			{
				throw new EdiEngineException(651, "You must set DataFrom before posting.");
			}
			if (this.U.Equals(""))
			{
				throw new EdiEngineException(651, "You must set DataTo before posting.");
			}
			// Bytes already set on J win. The stream or file is read only when J is empty and a
			// stream or a non-empty file name exists.
			if ((this.J.K().Length == 0) && ((this.J.j() != null) || !this.J.P().Equals("")))
			{
				this.wl();
			}
			if (this.J.K().Length == 0)
			{
				throw new EdiEngineException(651, "You must set GISBData before posting.");
			}
			if (this.d(LogPayload))
			{
				if (this.J.K().Length > 0) {
					this.czp.o(".dat", this.J.K());
				}
			}
			// Pj gets null here. Post calls it again with dai once the body has been built.
			this.Pj(null);
			this.kS(0L);
			this.ApplyOtherHeaders();
			if (this.d(LogStatus))
			{
				this.LogTransmissionInfo();
				this.czp.e(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
			}
			this.BuildMultipartForm();
			if (this.d(LogStatus))
			{
				this.czp.e(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
				this.LogEdiData();
			}
		}

        /// <summary>
        /// Searches case-insensitively for "name=" and cuts from just past '=' up to the first '*'
        /// found from that position. The slice is taken from the original text, so the value keeps
        /// its case. It returns "" when either marker is missing. Example: in
        /// "request-status=ok*trans-id=123*", for trans-id the start is 18+1+8=27 and the end is
        /// the '*' at 30.
        /// </summary>
        private string GetParameter(string text, string name)
		{
			string lowerText = text.ToLower();
			int num;
            
			if ((num = lowerText.IndexOf(name.ToLower() + "=")) == -1) {
				return "";
			}
			int num2;

            if ((num2 = lowerText.IndexOf("*", num)) == -1) {
				return "";
			}

            return ibe160C.Pb.W(text, num + 1 + name.ToLower().Length, num2);
		}

        /// <summary>
        /// When contentTypeInReceiptPayload is set, the loop reads one um.Y-separated line at a
        /// time from the start of the body. When it finds a Content-Type line, that value replaces
        /// or adds the content-type entry in s, and everything up to and including that line is cut
        /// from czm. The scan stops when um.Y is not found past position 0.
        /// </summary>
        public void wY()
		{
			if (this.contentTypeInReceiptPayload)
			{
				ByteBuffer pf = new ByteBuffer(this.czm);
				int num = pf.KK(um.Y);
                while (num > 0)
				{
					string text = pf.T(0, num);
					string obj = MimeHeaders.P(text).ToLower();
					if (obj.Equals("content-type"))
					{
						string gs = MimeHeaders.T(MimeHeaders.C(text));
						EngineArrayList ci = new EngineArrayList();
						MimeHeaders.F(ci, this.s);
						HeaderField af;
						if ((af = MimeHeaders.P(ci, "content-type")) != null)
						{
							af.w(gs);
						}
						else
						{
							ci.Add(new HeaderField(obj, gs));
						}
						this.s = MimeHeaders.G(ci);
						this.czm = pf.Kj(num + um.Y.Length);
						break;
					}
					pf = new ByteBuffer(pf.Kj(num + um.Y.Length));
					num = pf.KK(um.Y);
				}
			}

            string text2 = this.s;
			string gs2 = this.s.ToLower();
			int num2 = gs2.IndexOf("multipart/signed");
			// A multipart/signed reply must use pgp-signature (otherwise 733) and must verify
			// through pgpMime.QF (otherwise 732). After it passes, czm and the header text are
			// replaced by the verified inner content.
			if (num2 != -1)
			{

                if (gs2.IndexOf("pgp-signature") == -1)
				{
					string message = "The receipt was signed with a protocol other than PGP.";
					throw new EdiEngineException(733, message);
				}
				this.a = "application/pgp-signature";
				this.pgpMime.w(this.czm);
				this.pgpMime.m(this.s);
				try
				{
					if (this.d(LogStatus))
					{
						this.czp.e(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
					}
					if ((this.pgpMime.QF() == false))
					{
						throw new EdiEngineException(732, "The signature could not be validated.");
					}
				}
				finally
				{
					if (this.d(LogStatus))
					{
						this.czp.e(".log", "\r\n---END PROCESS OPENPGP---\r\n");
					}
				}
				this.czm = this.pgpMime.l();
				gs2 = this.pgpMime.S().ToLower();
				text2 = this.pgpMime.S();
			}
			else if ((!this.M.Equals("") && !this.H.Equals("")))
            {
				throw new EdiEngineException(0, "A signed receipt was requested, but not provided.");
            }

            // The status and trans-id are parsed from the body before the headers are joined onto
            // it. From here on, czm, and so GetResponseContentB, holds the headers followed by the
            // body.
            string gs3 = ibe160C.Pb.Dj(this.czm);
			byte[] array = new ByteBuffer().d(ibe160C.Pb.Dy(text2)).d(this.czm).S();
			this.czm = array;

			this.W = this.GetParameter(gs3, "request-status");
			this.czo = this.GetParameter(gs3, "trans-id");
			// The check ignores case, so "OK" and "ok" both pass. Any other value, including an
			// empty one when request-status is missing, throws 662.
			if (!this.W.ToLower().Equals("ok"))
			{
				throw new EdiEngineException(662, "Bad request status reported by server: " + this.W);
			}
        }

        /// <summary>
        /// The finally block keeps the reply headers and body even when y throws, so they can still
        /// be read after a failed transfer. Only EdiEngineException is recorded in czz and the logs
        /// before it is rethrown. Other exception types pass through without being logged here.
        /// </summary>
        public void Post()
		{
			this.wa();
			try
			{
				this.Pj(this.dai);
				if (this.d(LogRequest))
				{
					this.czp.e(".req", base.n("POST"));
					this.czp.o(".req", this.dai);
				}
				try
				{
                    ((HttpClientBase) this).y(this.GetURL());
				}
				finally
				{
					this.s = this.jn();
					this.czm = this.jA();
					// The .receipt file is written when receipt logging is on, unless Pb.Dp(s)
					// holds and the body is empty.
					if (((!ibe160C.Pb.Dp(this.s) || ((this.czm != null) && (this.czm.Length > 0))) && this.d(LogReceipt)))
					{
						this.czp.e(".receipt", this.jp());
						this.czp.e(".receipt", "\r\n\r\n");
						this.czp.e(".receipt", this.s);
						this.czp.e(".receipt", "\r\n");
						this.czp.o(".receipt", this.czm);
					}
				}
				if (this.d(LogStatus))
				{
					this.czp.e(".log", "\r\n---END RESPONSE---\r\n");
				}
				this.wY();
				this.LogSuccess();
			}
			catch (EdiEngineException ex) { 
                this.czz += "[GISBSender] ERROR: " + ex.w() + "\r\n";
				if (this.d(LogStatus))
				{
					this.czp.e(".log", "\r\n\r\nFAILURE: " + ex.w() + "\r\n");
				}
				if (this.d(LogErrors))
				{
					this.czp.e(".err", "FAILURE: " + ex.w() + "\r\n");
				}
                throw ex;
			}
		}


        /// <summary>
        /// Builds the same request as Post but writes it to fileName. With includeHeaders set, the
        /// header block from base.n("POST") is written ahead of the body. Otherwise the header
        /// block from i("POST") is kept in messageHeaders and only the body goes to the file. Any
        /// failure is logged and rethrown as 1224. Errors raised while closing are ignored.
        /// </summary>
        private void PostToFile(string fileName)
		{
			this.wa();
            FileOutputStream writer = null;
			try
			{
				writer = new FileOutputStream(new FilePath(fileName));
				if (this.includeHeaders)
				{
					writer.cz(base.n("POST"));
				}else
				{
					this.messageHeaders = this.i("POST");
				}
				writer.Q(this.dai, 0, this.dai.Length);
			}
			catch (Exception ex)
			{
				this.czz += "[GISBSender] ERROR: " + EdiEngineException.G(ex) + "\r\n";
				if (this.d(LogStatus))
				{
					this.czp.e(".log", "\r\n\r\nFAILURE: " + EdiEngineException.G(ex) + "\r\n");
				}
				if (this.d(LogErrors))
				{
					this.czp.e(".err", "FAILURE: " + EdiEngineException.G(ex) + "\r\n");
				}
				throw new EdiEngineException(1224, EdiEngineException.G(ex));
			}
			finally
			{
				try
				{
					if (writer != null)
					{
						writer.EV();
					}
				}
				catch(IOException ex2)
				{
				}
			}
        }

        /// <summary>
        /// The file is read in 4096-byte chunks. It is split at the first um.Y: the part before
        /// becomes the header text s and the part after becomes the body czm. An EdiEngineException
        /// passes through unchanged, while other errors, or a missing separator, become 305.
        /// </summary>
        private void LoadReceiptFile(string fileName)
		{
            EngineStream bytesReader = null;
			ByteBuffer bytesArrayList = new ByteBuffer();
			try
			{
				bytesReader = new FileInputStream(fileName);
				byte[] buffer = new byte[4096];
				int num = bytesReader.ca(buffer);
				while (num > 0)
				{
					bytesArrayList.o(buffer, 0, num);
					num = bytesReader.ca(buffer);
				}
			}
			catch (EdiEngineException ex)
			{
                throw ex;
			}
			catch (Exception ex)
			{
				throw new EdiEngineException(305, "Failed to process Receipt file (" + EdiEngineException.G(ex) + ").");
			}
			finally 
            {
				if (bytesReader != null)
				{
					try
					{
						bytesReader.EV();
						bytesReader = null;
					}
					catch (Exception ex)
					{
					}
				}
			}
			int num2 = bytesArrayList.KK(um.Y);
			if (num2 >= 0)
			{
				this.s = ibe160C.Pb.Dx(bytesArrayList.e(0, num2));
				this.czm = bytesArrayList.Kj(num2 + um.Y.Length);
			}
			else
			{
				throw new EdiEngineException(305, "Can not find headers separator(CRLFCRLF) of Receipt file.");
			}
        }

#endregion 
		
#region Log option names
	
	    /// <summary>
	    /// Each option gates one log file: status writes to .log, errors to .err, request to .req,
	    /// payload to .dat and receipt to .receipt.
	    /// </summary>
	    private static string LogAll = "all";

		private static string LogStatus = "status";

		private static string LogErrors = "errors";

		private static string LogRequest = "request";

		private static string LogPayload = "payload";

		private static string LogReceipt = "receipt";

#endregion

#region Fields

	    /// <summary>
	    /// Target for connection, error, header, SSL, transfer and log events. It stays null unless
	    /// baseSocket is an Iut.
	    /// </summary>
	    private Iut owner;

		/// <summary>
		/// Receives the zY callbacks. It stays null unless baseSocket is a zY.
		/// </summary>
		private zY logListener;

	    /// <summary>
	    /// Source of the data. Its K() bytes are checked, logged and sent as the input-data part,
	    /// and its T() value is sent as input-format.
	    /// </summary>
	    public Iln J = new Iln();

	    public string O = "";

		public string U = "";

		/// <summary>
		/// A value of "1.4" leaves out the version and receipt fields and changes the first
		/// argument used in PreparePayload.
		/// </summary>
		public string czj = "1.6";

		/// <summary>
		/// Address for receipt-disposition-to. When it is empty, no receipt fields are sent and an
		/// unsigned reply is accepted.
		/// </summary>
		public string M = "";

		public string czk = "gisb-acknowledgement-receipt";

		public string H = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";

		public string czl = "";

		public string a = "";

		/// <summary>
		/// Holds the reply body after a Post, then the headers and body together once wY has run.
		/// </summary>
		public byte[] czm = um.X;

		public bool g = false;

		public bool czn = false;

		/// <summary>
		/// The trans-id parsed from the last receipt. It is also used by Eg for the TransactionId
		/// placeholder.
		/// </summary>
		public string czo = "";

		/// <summary>
		/// The request-status parsed from the last receipt. Anything other than "ok" makes wY
		/// throw.
		/// </summary>
		public string W = "";

		/// <summary>
		/// Writes the log files. Each call names the file extension it writes to.
		/// </summary>
		protected internal Ivd czp = null;

		private string logOptions = "status,errors";

		/// <summary>
		/// Reply header text. wY may rewrite its content-type entry or replace it with the headers
		/// of the verified inner content.
		/// </summary>
		public string s = "";

		private bool dontQuoteBoundary = false;

		private bool allowBlankLineBeforeHeaders = false;

		private bool dontFoldHeaders = false;

		private bool extractResponse = false;

		/// <summary>
		/// Items of type IlY. Each one is added as an extra form field, using o() as the name and
		/// j() as the value, after the standard fields.
		/// </summary>
		private EngineArrayList otherFields = new EngineArrayList();

		private EngineArrayList otherHeaderNames = new EngineArrayList();

		private EngineArrayList otherHeaderValues = new EngineArrayList();

		public string L = "";

		/// <summary>
		/// Collects one "[GISBSender] ERROR" line for each failed Post or PostToFile.
		/// </summary>
		protected internal string czz = "";

        private IEu pgpMime = null;

		private string customContentType = "";

		private bool contentTypeInReceiptPayload = false;

		private bool combineSignAndEncrypt = false;

		private bool includeHeaders = true;

		private string messageHeaders = "";

		private ByteBuffer requestCapture = null;

        private ByteBuffer responseCapture = null;

		private EngineArrayList fieldNames = null;

		private EngineArrayList fieldValues = null;

		/// <summary>
		/// The encoded multipart body built by BuildMultipartForm, used by Post and PostToFile.
		/// </summary>
		protected internal byte[] dai = null;

#endregion

	}
}

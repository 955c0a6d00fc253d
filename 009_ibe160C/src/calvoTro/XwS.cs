/*
 * Receives an HTTP form post carrying EDI data, checks and unwraps it, stores the data, and
 * answers with an acknowledgement receipt. The usual order is: ul reads the request into chv
 * (headers) and chw (body), uE splits and checks the headers, uI parses the form fields into the
 * message fields, and uh runs the OpenPGP step through pgp and writes the EDI data out. Xb then
 * builds the receipt into chp and N, and us sends it through the current HttpResponse. Xo runs uh
 * and Xb together so that a receipt is built even when processing fails, with cho carrying the
 * status. The headersPending and parseRequest flags let callers supply headers or a body
 * themselves and skip steps that are already done.
 */
using System;
using System.IO;

namespace calvoTro {

    internal sealed class XwS : ag, XXN, Bi {
        /// <summary>
        /// These fields are filled while a message is processed. s and i come from the "from" and
        /// "to" fields, chj is the version, chm and o are the receipt-disposition-to and
        /// receipt-report-type fields, chl holds the decoded data when the input format is "error",
        /// and cho is the request status written into the receipt.
        /// </summary>
        public string s = "";
        public string i = "";
        public string chj = "";
        public string chk = "";
        public string chl = "";
        public string chm = "";
        public string chn = "";
        public string o = "";
        public string cho = "";
        private string trace = "";
        public string G = "";
        /// <summary>
        /// Every posted field except input-data is stored here as a name/value XwN, with the name
        /// lowercased.
        /// </summary>
        private aB formFields = new aB();
        /// <summary>
        /// Holds the raw input-data part after uI; after ProcessSecurity it holds the data returned
        /// by pgp.r.
        /// </summary>
        private byte[] inputData = fm.n;
        /// <summary>
        /// chp is the response body and N its header block; Xb fills both and us sends them.
        /// </summary>
        public byte[] chp = fm.n;
        public string N = "";
        /// <summary>
        /// True when chv/chw may still hold an unsplit request. The setters O and Y set it again so
        /// that uE re-parses data supplied by the caller.
        /// </summary>
        private bool headersPending = true;
        private bool parseRequest = true;
        public string chq = "";
        private bool savePost = false;
        protected internal XuB chr = null;
        private string encryptionInfo = "";
        private string signatureInfo = "";
        private byte[] signatureData = fm.n;
        private string inputDataType = "";
        private string inputDataHeaders = "";
        private string receiptSecuritySelection = "";
        private XwN ediData = new XwN();
        private string contentType = "";
        /// <summary>
        /// chv holds the request headers and chw the request body (or the whole request before
        /// SplitHeaders separates them).
        /// </summary>
        protected internal string chv = "";
        protected internal byte[] chw = fm.n;
        private Xti component = null;
        private Bi eventSink = null;
        private XHQ pgp = null;
        /// <summary>
        /// timeCFormat is passed to XuB.N to produce the time-c receipt field. timeCQualifier is
        /// only written when it is non-empty.
        /// </summary>
        private string timeCFormat = "yyyyMMddHHmmss";
        private string timeCQualifier = "";
        private bool contentTypeInPayload = false;

        /// <summary>
        /// The source may implement both Xti and Bi. If it implements neither, log and event
        /// forwarding silently does nothing.
        /// </summary>
        public XwS  (object source, object config) : base ( config ) {
            if ( source is Xti ) {
                component = (Xti) source;
            }
            if ( source is Bi ) {
                eventSink = (Bi) source;
            }
            chr = new XuB ( this );
            pgp = new XHQ ( this, config );
        }

        /// <summary>
        /// Returns the "from" value that uI parsed.
        /// </summary>
        public string V (  ) {
            return s;
        }

        public string u (  ) {
            return this.i;
        }

        public string Y (  ) {
            return chj;
        }

        public string b (  ) {
            return chl;
        }

        public string a (  ) {
            return encryptionInfo;
        }

        public XwN d (  ) {
            return ediData;
        }

        public string r (  ) {
            return chr.b (  );
        }

        public string l (  ) {
            return chr.O (  );
        }

        public void b ( string value ) {
            chr.H ( value );
        }

        public byte[] Q (  ) {
            return chp;
        }

        public string k (  ) {
            return this.N;
        }

        public string w (  ) {
            return chn;
        }

        public void c ( string value ) {
            chn = value;
        }

        public string I (  ) {
            return chk;
        }

        public void P ( string value ) {
            chk = value;
        }

        public string uV (  ) {
            return pgp.M (  );
        }

        public void l ( string value ) {
            pgp.d ( value );
        }

        public byte[] uu (  ) {
            return chw == null ? fm.n : chw;
        }

        /// <summary>
        /// Replacing the body marks the headers as pending, so the next uE splits and checks them
        /// again.
        /// </summary>
        public void O ( byte[] value ) {
            this.headersPending = true;
            chw = value;
        }

        public string uX (  ) {
            return chv;
        }

        /// <summary>
        /// Replacing the header block marks it as pending, for the same reason as O.
        /// </summary>
        public void Y ( string value ) {
            this.headersPending = true;
            chv = value;
        }

        public string uY (  ) {
            return o;
        }

        public string ub (  ) {
            return cho;
        }

        public void T ( string value ) {
            cho = value;
        }

        public string uo (  ) {
            return signatureInfo;
        }

        public string ut (  ) {
            return G;
        }

        public void F ( string value ) {
            G = value;
        }

        public aB ua (  ) {
            return formFields;
        }

        public string uJ (  ) {
            return chr.M (  );
        }

        public void S ( string value ) {
            chr.O ( value );
        }

        public int ud (  ) {
            return pgp.P (  );
        }

        public void M ( int value ) {
            pgp.T ( value );
        }

        public void x ( string name, string value ) {
            pgp.k ( name, value );
        }

        /// <summary>
        /// Answers only the "TransactionId" name, handing G to the target and returning true. Any
        /// other name returns false so the caller can handle it elsewhere.
        /// </summary>
        public bool LX ( Lt target, string name ) {
            if ( Vm.XR ( name, "TransactionId" ) ) {
                target.Cq ( G );
            }
            else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the request headers and body between BEGIN/END markers under ".log". When
        /// savePost is set, it also writes them under ".post". When an HTTP context exists, the
        /// client address is added.
        /// </summary>
        private void LogRequest (  ) {
            chr.w ( ".log", "\r\n---BEGIN REQUEST---\r\n" );
            chr.w ( ".log", chv + "\r\n" );
            chr.V ( ".log", chw );
            if ( savePost ) {
                chr.w ( ".post", chv + "\r\n" );
                chr.V ( ".post", chw );
            }
            chr.w ( ".log", "\r\n---END REQUEST---\r\n" );
            System.Web.HttpContext context = XXC.P (  );
            if ( context != null ) {
                System.Web.HttpRequest request = context.Request;
                if ( request != null )
                    chr.w ( ".log", "IP: " + request.UserHostAddress + "\r\n" );
            }
        }

        /// <summary>
        /// The full data always goes under ".dat", but ".log" gets only the first 10,000 bytes once
        /// the data exceeds 1,000,000 bytes. For example, 2,500,000 bytes logs 10,000 bytes plus a
        /// note giving both lengths.
        /// </summary>
        private void LogEdiData (  ) {
            if ( signatureInfo != null && !signatureInfo.Equals ( "" ) ) {
                chr.w ( ".log", "\r\nSignature: " + signatureInfo + "\r\n" );
            }
            if ( encryptionInfo != null && !encryptionInfo.Equals ( "" ) ) {
                chr.w ( ".log", "\r\nEncryption: " + encryptionInfo + "\r\n" );
            }
            chr.w ( ".log", "\r\n---BEGIN EDI DATA---\r\n" );
            byte[] data = ediData.T (  );
            if ( !( data.Length > 1000000 ) )
                chr.V ( ".log", data );
            else {
                byte[] head = new byte[10000];
                gm.e ( data, 0, head, 0, head.Length );
                chr.V ( ".log", head );
                chr.w ( ".log", "\r\n\r\nEDI data truncated at " + head.Length + " bytes. Full length was " + data.Length + " bytes. Please see the .dat file for the full data." );
            }
            chr.V ( ".dat", data );
            chr.w ( ".log", "\r\n---END EDI DATA---\r\n" );
        }

        /// <summary>
        /// Each error is written twice, under ".err" and ".log", so it appears both on its own and
        /// in context.
        /// </summary>
        private void LogError ( string message ) {
            chr.w ( ".err", "\r\nERROR: " + message + "\r\n" );
            chr.w ( ".log", "\r\nERROR: " + message + "\r\n" );
        }

        private void LogResponse (  ) {
            chr.w ( ".log", "\r\n---BEGIN RESPONSE---\r\n" );
            chr.w ( ".log", this.N + "\r\n" );
            chr.V ( ".log", chp );
            chr.w ( ".log", "\r\n---END RESPONSE---\r\n" );
        }

        /// <summary>
        /// Data read here comes with headers and body already separated, so headersPending is
        /// cleared and uE skips SplitHeaders and CheckContentType.
        /// </summary>
        public void ul (  ) {
            XXC reader = new XXC (  );
            trace += "[GISBReceiver] Reading request.\r\n";
            this.headersPending = false;
            chw = reader.w (  );
            chv = reader.r (  );
            trace += "[GISBReceiver] Finished reading request.\r\n";
        }

        /// <summary>
        /// Re-parses chv into a fresh collection on every call, so it always reflects the current
        /// header block.
        /// </summary>
        private string GetHeader ( string name, bool unused ) {
            aB headers = new aB (  );
            Sm.y ( headers, chv );
            return OO.Y ( headers, name );
        }

        /// <summary>
        /// The match is an exact string comparison. A value with parameters, such as one that
        /// includes a boundary, does not equal "multipart/form-data" and is not rejected here.
        /// </summary>
        private void CheckContentType ( bool unused ) {
            contentType = GetHeader ( "Content-Type", unused );
            if ( contentType.ToLower (  ).Equals ( "multipart/form-data" ) ) {
                throw new VC ( 703, "Post does not appear to be a valid GISB post." );
            }
        }

        /// <summary>
        /// Needs an HttpContext.Current (error 721) and a non-null chp (error 705). The response is
        /// logged before those checks.
        /// </summary>
        public void us (  ) {
            try {
                System.Web.HttpContext context = System.Web.HttpContext.Current;
                if ( context == null ) {
                    throw new VC ( 721, "There is no HTTP environment in which to send a response." );
                }
                System.Web.HttpResponse response = context.Response;
                this.LogResponse (  );
                if ( chp == null ) {
                    throw new VC ( 705, "There is no response to send." );
                }
                // The header lines in N are parsed and added one by one, then Content-Length is
                // taken from chp.Length.
                Sm headers = new Sm (  );
                headers.O ( this.N );
                headers.Ui (  );
                for ( int index = 0; index < headers.Un (  ); index++ ) {
                    response.AddHeader ( headers.Q ( index ), headers.G ( index ) );
                }
                response.AddHeader ( "Content-Length", "" + chp.Length );
                response.BinaryWrite ( chp );
                response.Flush (  );
                response.Close (  );
            }
            catch ( Exception ex ) {
                this.LogError ( VC.Q ( ex ) );
                if ( ex is VC ) {
                    throw (VC) ex;
                }
                string message = "Exception: " + VC.Q ( ex );
                throw new VC ( 771, message );
            }
        }

        /// <summary>
        /// Only runs when no separate header block exists. XXg then splits chw into headers (V) and
        /// body (L), and any parse failure becomes VC 702.
        /// </summary>
        private void SplitHeaders (  ) {
            if ( chv.Equals ( "" ) ) {
                if ( chw == null ) {
                    throw new VC ( 704, "No message to process." );
                }
                try {
                    XXg parsed = new XXg ( chw );
                    chv = parsed.V;
                    chw = parsed.L;
                }
                catch ( Exception ) {
                    throw new VC ( 702, "Request does not contain headers, or the headers could not be parsed." );
                }
            }
        }

        /// <summary>
        /// If no body is present, EnsureRequest reads one from HTTP, and ul clears headersPending.
        /// So splitting and the content-type check only happen for data set through O or Y.
        /// </summary>
        public void uE (  ) {
            this.EnsureRequest (  );
            if ( this.headersPending ) {
                this.SplitHeaders (  );
                this.CheckContentType ( false );
                this.headersPending = false;
            }
            trace += "[GISBReceiver] Finished parsing headers.\r\n";
        }

        /// <summary>
        /// Tries to read the request only when chw is null or empty, and throws 704 if it is still
        /// empty afterwards.
        /// </summary>
        private void EnsureRequest (  ) {
            if ( !( chw != null && chw.Length != 0 ) ) {
                ul (  );
            }
            if ( !( chw != null && chw.Length != 0 ) ) {
                throw new VC ( 704, "No request specified." );
            }
        }

        /// <summary>
        /// Finds name="..." in a part's header text. For name "name", start = index + 4 + 2, which
        /// skips past name=". The result is the text up to the next quote. Returns "" when the
        /// attribute or its closing quote is missing.
        /// </summary>
        private string GetAttribute ( string name, string header ) {
            int index = header.IndexOf ( name + "=\"" );
            if ( index == -1 ) {
                return "";
            }
            int start = index + name.Length + 2;
            int end = header.IndexOf ( "\"", start );
            if ( end == -1 ) {
                return "";
            }
            return Vm.a ( header, start, end );
        }

        /// <summary>
        /// Returns every field to its constructor value and replaces pgp with a new XHQ built from
        /// the config in L. contentTypeInPayload is left as it is.
        /// </summary>
        public void un (  ) {
            s = "";
            this.i = "";
            chj = "";
            chk = "";
            chl = "";
            chm = "";
            chn = "";
            o = "";
            cho = "";
            trace = "";
            G = "";
            formFields = new aB (  );
            inputData = fm.n;
            chp = fm.n;
            this.N = "";
            this.headersPending = true;
            parseRequest = true;
            chq = "";
            savePost = false;
            chr.I (  );
            chr.H ( "" );
            chr.Y ( "" );
            encryptionInfo = "";
            signatureInfo = "";
            this.signatureData = fm.n;
            inputDataType = "";
            inputDataHeaders = "";
            receiptSecuritySelection = "";
            ediData = new XwN (  );
            contentType = "";
            chv = "";
            chw = fm.n;
            timeCFormat = "yyyyMMddHHmmss";
            timeCQualifier = "";
            pgp = new XHQ ( this, ((fm)this).L );
        }

        /// <summary>
        /// Per-message reset run before fields are parsed. chj defaults to "1.4" so that a post
        /// without a "version" field is treated as 1.4, and G gets a fresh transaction id for the
        /// receipt.
        /// </summary>
        private void ResetMessage (  ) {
            chp = null;
            this.N = "";
            chl = "";
            encryptionInfo = "";
            signatureInfo = "";
            s = "";
            this.i = "";
            chl = "";
            inputData = null;
            chn = "";
            formFields.Clear (  );
            chj = "1.4";
            G = this.NewTransactionId (  );
        }

        /// <summary>
        /// Runs after every field in uI's loop, so it applies as soon as receipt-security-selection
        /// has been seen. A selection without "pgp-signature" sets the EEDM113 status and throws
        /// 663. Otherwise, chn is set so that XY signs the receipt.
        /// </summary>
        private void CheckReceiptSecurity (  ) {
            if ( !receiptSecuritySelection.Equals ( "" ) ) {
                string selection = receiptSecuritySelection.ToLower (  );
                if ( selection.IndexOf ( "pgp-signature" ) == -1 ) {
                    cho = "EEDM113: Invalid \"receipt-security-selection\"";
                    string message = "Did not understand receipt-security-selection in request: " + receiptSecuritySelection;
                    throw new VC ( 663, message );
                }
                chn = "pgp-signature";
            }
        }

        /// <summary>
        /// Checks run in the order from, to, input-format, input-data. Each sets its own EEDM
        /// status in cho for the receipt before throwing 651, so only the first missing field is
        /// reported.
        /// </summary>
        private void ValidateMessage (  ) {
            if ( s.Equals ( "" ) ) {
                cho = "EEDM100: Missing \"from\" Common Code Identifier code";
                throw new VC ( 651, "From field not specified in message." );
            }
            if ( this.i.Equals ( "" ) ) {
                cho = "EEDM101: Missing \"to\" Common Code Identifier";
                throw new VC ( 651, "To field not specified in message." );
            }
            if ( ediData.x (  ).Equals ( "" ) ) {
                cho = "EEDM102: Missing input format";
                throw new VC ( 651, "Input format field not specified in message." );
            }
            if ( inputData == null || inputData.Length == 0 ) {
                cho = "EEDM103: Missing data file";
                throw new VC ( 651, "Input data field not specified in message." );
            }
        }

        /// <summary>
        /// Fields are handled in the order they are posted. A receipt-disposition-to or
        /// receipt-report-type field raises chj from "" or "1.4" to "1.6", but a later "version"
        /// field overwrites chj again.
        /// </summary>
        public void uI (  ) {
            this.uE (  );
            this.ResetMessage (  );
            iL message = new iL ( null, new object (  ) );
            message.Z ( chv );
            message.x ( chw );
            message.k (  );
            // Each part's name attribute selects which message field the decoded part value goes
            // into.
            for ( int index = 0; index < message.BQ (  ).Q (  ); index++ ) {
                string partHeaders = message.eW ( index ).Y (  );
                string fieldName = GetAttribute ( "name", partHeaders );
                fieldName = fieldName.ToLower (  );
                byte[] value = message.eW ( index ).M (  );
                if ( !fieldName.Equals ( "input-data" ) ) {
                    formFields.Add ( new XwN ( fieldName, Vm.Ue ( value ) ) );
                }
                if ( fieldName.Equals ( "from" ) ) {
                    s = Vm.Ue ( value );
                }
                if ( fieldName.Equals ( "to" ) ) {
                    this.i = Vm.Ue ( value );
                }
                if ( fieldName.Equals ( "input-format" ) ) {
                    ediData.H ( Vm.Ue ( value ) );
                }
                // Only the input-data part keeps its raw bytes. Its type and headers are kept too,
                // so that ProcessSecurity can tell what wrapping it has.
                if ( fieldName.Equals ( "input-data" ) ) {
                    inputData = value;
                    inputDataType = message.eW ( index ).I (  );
                    inputDataHeaders = message.eW ( index ).d (  );
                    ediData.I ( message.eW ( index ).Es (  ) );
                }
                if ( fieldName.Equals ( "version" ) ) {
                    chj = Vm.Ue ( value );
                }
                if ( fieldName.Equals ( "receipt-disposition-to" ) ) {
                    if ( !( chj.Length != 0 && !chj.Equals ( "1.4" ) ) ) {
                        chj = "1.6";
                    }
                    chm = Vm.Ue ( value );
                }
                if ( fieldName.Equals ( "receipt-report-type" ) ) {
                    if ( !( chj.Length != 0 && !chj.Equals ( "1.4" ) ) ) {
                        chj = "1.6";
                    }
                    o = Vm.Ue ( value );
                }
                if ( fieldName.Equals ( "receipt-security-selection" ) ) {
                    receiptSecuritySelection = Vm.Ue ( value );
                }
                this.CheckReceiptSecurity (  );
                // Any receipt-delivery-option field fails the request with 771, whatever its
                // value.
                if ( fieldName.Equals ( "receipt-delivery-option" ) ) {
                    string error = "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts";
                    throw new VC ( 771, error );
                }
            }
            this.ValidateMessage (  );
        }

        /// <summary>
        /// Unwraps the input data layer by layer. The loop only exits through a break, and it
        /// continues while pgp.w() reports a signed or encrypted type: it verifies signatures and
        /// decrypts encryption. When the data is neither signed nor encrypted, pgp.x() is attempted
        /// once with its errors ignored.
        /// </summary>
        private void ProcessSecurity (  ) {
            VC error = null;
            pgp.j (  );
            pgp.S ( inputDataHeaders );
            pgp.x ( inputData );
            bool processed = false;
            while ( true ) {
                string partType = pgp.w (  ).ToLower (  );
                if ( partType.IndexOf ( "multipart/signed" ) != -1 ) {
                    processed = true;
                    if ( !pgp.d (  ) ) {
                        cho = "EEDM604: The signature could not be verified.";
                        error = new VC ( 732, "The signature could not be validated." );
                        break;
                    }
                }
                else if ( partType.IndexOf ( "multipart/encrypted" ) != -1 ) {
                    processed = true;
                    try {
                        pgp.x (  );
                    }
                    catch ( VC ex ) {
                        cho = "EEDM699: Decryption Error";
                        error = ex;
                        break;
                    }
                }
                else {
                    if ( !processed ) {
                        try {
                            pgp.x (  );
                        }
                        catch ( VC ) {
                        }
                    }
                    break;
                }
            }
            // The data is taken from pgp even when an error stopped the loop, so the logs and
            // stored data reflect what was unwrapped.
            inputData = pgp.r (  );
            // An input format of "error" means the payload is decoded into chl rather than stored
            // as EDI data.
            if ( ediData.x (  ).ToLower (  ).Equals ( "error" ) )
                chl = Vm.Ue ( inputData );
            else ediData.N ( inputData );
            // The status becomes "ok" only with no error. Otherwise, the EEDM code set in the loop
            // stays in cho and the saved VC is thrown.
            if ( error == null ) {
                cho = "ok";
            }
            else {
                throw error;
            }
        }

        /// <summary>
        /// Runs the stages after reading: header split and field parsing if still pending, then
        /// logging, the OpenPGP step, and writing the data out. Only VC errors are logged here and
        /// rethrown; other exception types propagate directly.
        /// </summary>
        public void uh (  ) {
            VC error;
            if ( !chr.S (  ) )
                chr.N (  );
            else chr.I (  );
            error = null;
            try {
                this.EnsureRequest (  );
                if ( this.headersPending )
                    this.uE (  );
                if ( parseRequest )
                    uI (  );
                this.LogRequest (  );
                chr.w ( ".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n" );
                this.ProcessSecurity (  );
                chr.w ( ".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n" );
                LogEdiData (  );
                // Output happens when ediData has an output object from Y() or a non-empty name
                // from S(). In the second case, a Li is created from that name.
                if ( !( ediData.Y (  ) == null && !( ediData.S (  ).Length > 0 ) ) ) {
                    pX output = ediData.Y (  );
                    try {
                        if ( output == null )
                            output = new Li ( ediData.S (  ) );
                        output.LX ( ediData.T (  ) );
                    }
                    catch ( IOException ioError ) {
                        throw new VC ( 751, VC.Q ( ioError ) );
                    }
                    finally {
                        if ( output != null ) {
                            try {
                                output.ED (  );
                            }
                            catch ( IOException ) {
                            }
                        }
                        ediData.N ( null );
                    }
                }
            }
            catch ( VC ex ) {
                this.LogError ( VC.Q ( ex ) );
                error = ex;
            }
            if ( error != null ) {
                throw error;
            }
        }

        /// <summary>
        /// Builds a 15-digit id. The first digit is Next(0, 8) + 1, giving 1 to 8, so the id never
        /// starts with 0. The other 14 digits come from Next(0, 9), giving 0 to 8.
        /// </summary>
        private string NewTransactionId (  ) {
            string id = "";
            Random random = new Random (  );
            id += random.Next ( 0, 8 ) + 1;
            for ( int digit = 1; digit < 15; digit++ ) {
                id += "" + random.Next ( 0, 9 );
            }
            return id;
        }

        private void SetDefaultServerId (  ) {
            chk = "Default Server";
        }

        /// <summary>
        /// Each receipt field is written as name=value followed by "*" and CRLF, for example
        /// "request-status=ok*". An empty server id is replaced by "Default Server" first.
        /// </summary>
        private string BuildReceiptFields (  ) {
            if ( chk.Equals ( "" ) ) {
                this.SetDefaultServerId (  );
            }
            string fields = "";
            fields = fields + "time-c=" + XuB.N ( timeCFormat ) + "*\r\n";
            if ( !( timeCQualifier == null || !( timeCQualifier.Length > 0 ) ) ) {
                fields = fields + "time-c-qualifier=" + timeCQualifier + "*\r\n";
            }
            fields = fields + "request-status=" + cho + "*\r\n";
            fields = fields + "server-id=" + I (  ) + "*\r\n";
            fields = fields + "trans-id=" + this.ut (  ) + "*\r\n";
            return fields;
        }

        /// <summary>
        /// Wraps the receipt fields in plain &lt;html&gt; lines. N is not changed, so it keeps the
        /// value set by ResetMessage.
        /// </summary>
        public void XX (  ) {
            string html = "<html>\r\n";
            html += this.BuildReceiptFields (  );
            html += "</html>\r\n";
            chp = Vm.UG ( html );
        }

        /// <summary>
        /// Builds a multipart/report receipt with an HTML part and a plain-text part holding the
        /// same fields. cho must be non-empty, because its first character picks the title: 'E'
        /// gives Error, 'W' gives Warning, and anything else gives Success.
        /// </summary>
        public void XY (  ) {
            iL report = new iL ( null, this );
            Ng htmlPart = new Ng (  );
            htmlPart.T ( "text/html" );
            {
                string html = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
                switch ( cho [0] ) {
                    case 'E' : html += "Error";
                    break;
                    case 'W' : html += "Warning";
                    break;
                    default : html += "Success";
                    break;
                }
                html += "</TITLE></HEAD> <BODY><P>\r\n\r\n";
                html += this.BuildReceiptFields (  );
                html += "\r\n</P> </BODY></HTML>\r\n";
                htmlPart.hy ( Vm.UG ( html ) );
            }
            report.BQ (  ).Clear (  );
            report.BQ (  ).r ( htmlPart );
            Ng textPart = new Ng (  );
            textPart.T ( "text/plain" );
            textPart.hy ( Vm.UG ( this.BuildReceiptFields (  ) ) );
            report.BQ (  ).r ( textPart );
            report.Q ( "multipart/report" );
            report.N ( "report-type=gisb-acknowledgement-receipt" );
            report.M (  );
            // When a signed receipt was requested, pgp signs the assembled report's body and
            // headers, and the signed output replaces them as the response.
            if ( chn.Equals ( "pgp-signature" ) ) {
                pgp.j (  );
                pgp.x ( report.BO (  ) );
                pgp.S ( report.BD (  ) );
                try {
                    chr.w ( ".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n" );
                    pgp.Z ( true );
                }
                finally {
                    chr.w ( ".log", "\r\n---END PROCESS OPENPGP---\r\n" );
                }
                chp = pgp.r (  );
                this.N = pgp.w (  );
            }
            else {
                chp = report.BO (  );
                this.N = report.BD (  );
            }
        }

        /// <summary>
        /// Only a version "1.4" request with a receipt-disposition-to value and report type
        /// "gisb-acknowledgement-receipt" gets the multipart report from XY. For example, chj "1.6"
        /// or an empty chm gives the simple HTML from XX.
        /// </summary>
        public void Xb (  ) {
            if ( !chj.Equals ( "1.4" ) ) {
                this.XX (  );
            }
            else {
                if ( chm.Equals ( "" ) ) {
                    this.XX (  );
                }
                else {
                    if ( !o.Equals ( "gisb-acknowledgement-receipt" ) ) {
                        this.XX (  );
                    }
                    else {
                        this.XY (  );
                    }
                }
            }
            // Moves the Content-Type header line into the body, followed by fm.H twice, then
            // relabels the outer header as text/plain.
            if ( contentTypeInPayload ) {
                aB headers = new aB (  );
                Sm.y ( headers, this.N );
                iX contentTypeHeader = Sm.S ( headers, "content-type" );
                if ( contentTypeHeader != null ) {
                    Vg payload = new Vg ( contentTypeHeader.T (  ) + ": " + contentTypeHeader.x (  ) );
                    payload.O ( fm.H ).O ( fm.H );
                    payload.O ( chp );
                    chp = payload.l (  );
                    contentTypeHeader.l ( "text/plain" );
                    this.N = Sm.a ( headers );
                }
            }
        }

        /// <summary>
        /// Xb always runs, even when uh fails, so a receipt carrying the failure status in cho is
        /// still built. The first error wins, and a non-VC error from Xb is wrapped as VC 801.
        /// </summary>
        public void Xo (  ) {
            VC error = null;
            try {
                uh (  );
            }
            catch ( VC ex ) {
                error = ex;
            }
            finally {
                try {
                    Xb (  );
                }
                catch ( Exception ex ) {
                    if ( error == null ) {
                        if ( ex is VC ) {
                            error = (VC) ex;
                        }
                        else {
                            error = new VC ( 801, VC.Q ( ex ) );
                        }
                    }
                }
            }
            if ( error != null ) {
                throw error;
            }
        }

        /// <summary>
        /// For each known setting name, setting.I() selects a read, which returns the current value
        /// as text; otherwise the value is stored and "" is returned. Unknown names go to the base
        /// class.
        /// </summary>
        protected internal override string z ( VY setting ) {
            if ( setting.O ( "TimeCFormat" ) ) {
                if ( setting.I (  ) ) {
                    return timeCFormat;
                }
                timeCFormat = setting.T (  );
            }
            else if ( setting.O ( "TimeCQualifier" ) ) {
                if ( setting.I (  ) ) {
                    return timeCQualifier;
                }
                timeCQualifier = setting.T (  );
            }
            else if ( setting.O ( "LogFilename" ) ) {
                if ( setting.I (  ) ) {
                    return this.uJ (  );
                }
                S ( setting.T (  ) );
            }
            else if ( setting.O ( "ContentTypeInPayload" ) ) {
                if ( setting.I (  ) ) {
                    return "" + contentTypeInPayload;
                }
                contentTypeInPayload = setting.G (  );
            }
            else if ( setting.O ( "VerifyHeaders" ) ) {
                if ( setting.I (  ) ) {
                    return "" + pgp.N (  );
                }
                pgp.I ( setting.G (  ) );
            }
            else if ( setting.O ( "PGPProviderType" ) ) {
                if ( setting.I (  ) ) {
                    return "" + pgp.F (  );
                }
                pgp.P ( setting.r (  ) );
            }
            else if ( setting.O ( "ValidatePGPParams" ) ) {
                if ( setting.I (  ) ) {
                    return "" + pgp.c (  );
                }
                pgp.c ( setting.G (  ) );
            }
            else if ( setting.O ( "LogLevel" ) ) {
                if ( setting.I (  ) ) {
                    return "" + this.ud (  );
                }
                M ( setting.r (  ) );
            }
            else {
                return base.z ( setting );
            }
            return "";
        }

        /// <summary>
        /// Besides forwarding to the event sink, the message is always written under ".log" with
        /// fm.vo appended.
        /// </summary>
        public void ho ( string message ) {
            if ( eventSink != null ) eventSink.ho ( message );
            chr.w ( ".log", message + fm.vo );
        }

        public void LD ( string first, string second, string[] values ) {
            if ( eventSink != null ) eventSink.LD ( first, second, values );
        }

        public void Ly ( string first, string second ) {
            if ( eventSink != null ) eventSink.Ly ( first, second );
        }

        public void Lo ( string first, string second, string third ) {
            if ( eventSink != null ) eventSink.Lo ( first, second, third );
        }

        public void Lf ( string text, int code ) {
            if ( eventSink != null ) eventSink.Lf ( text, code );
        }

        public void z ( long total, int done, int percent, bool[] cancel ) {
            if ( eventSink != null ) eventSink.z ( total, done, percent, cancel );
        }

        /// <summary>
        /// Log data is forwarded only when the source is an Xti.
        /// </summary>
        public void Lz ( string name, byte[] data ) {
            if ( component != null ) component.FireLog ( name, data );
        }
    }
}

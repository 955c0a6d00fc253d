/*
 * Two helpers for a client's sign-on traffic. SecretRedactingLogger takes two values from its
 * client when built, masks one registered secret in RedactText and the values of known credential
 * fields in WriteLog, then passes each log line to the client under a source prefixed with "SSO".
 * ClientSettings keeps an access key, secret key, session token, region and endpoint, each in its
 * own BodyBuilder that is written with _ucc and read with _B2i.
 */
namespace FtpClient{
    using System;

    internal class SecretRedactingLogger : HttpConnection {
        private ClientBase client;
        /// <summary>
        /// Starts empty, so RedactText changes nothing until AddSecret is given a non-empty string.
        /// </summary>
        private string secret = "";

        public SecretRedactingLogger(ClientBase client) : base(null, new Object()) {
            this.client = client;
            if (this.client != null) {
                // With a null client these two values are never copied, and WriteLog still masks
                // text but forwards it nowhere.
                _rrD(this.client._Jxb());
                _Pkf(this.client._yvb());
            }
        }

        /// <summary>
        /// Only one secret is held, so each call replaces the last; s must not be null, because
        /// RedactText reads its Length.
        /// </summary>
        public void AddSecret(string s) {
            secret = s;
        }

        protected internal override string RedactText(string log) {
            // The length check matters because string.Replace throws on an empty search value, and
            // the default secret is empty.
            if (secret.Length > 0 && _yvb() == true)
                return log.Replace(secret, _dvg);

            return log;
        }

        public override void WriteLog(int level, string text, string source) {
            //Masks sensitive information
            if (_yvb() == true) {
                // Matching is ordinal and case-sensitive, so both camel and Pascal spellings of
                // the AWS keys are listed.
                string[] sensitiveElems = {"clientSecret", "accessToken", "refreshToken",
                                         "secretAccessKey", "sessionToken" , "SecretAccessKey" , "SessionToken"};
                // For each name the JSON form wins: the XML tag form is searched only when no JSON
                // key for that name is present.
                for (int i = 0; i < sensitiveElems.Length; i++)
                {
                    // JSON format
                    if (text.Contains("\"" + sensitiveElems[i] + "\":"))
                    {
                        string elem = "\"" + sensitiveElems[i] + "\":";
                        int start = text.IndexOf(elem, StringComparison.Ordinal);
                        while (start >= 0)
                        {
                            int next = start + elem.Length;
                            // For {"accessToken":"abc"} the key spans indices 1 to 14, so
                            // maskStart is the opening quote at 15 and maskEnd the closing quote
                            // at 19.
                            int maskStart = text.IndexOf("\"", start + elem.Length, StringComparison.Ordinal);
                            if (maskStart >= 0)
                            {
                                int maskEnd = text.IndexOf("\"", maskStart + 1, StringComparison.Ordinal);
                                if (maskEnd >= 0)
                                {
                                    text = StringUtil._q0h(text, 0, maskStart) + _dvg + StringUtil._tvh(text, maskEnd);
                                    // The next search resumes after the inserted mask, so the mask
                                    // text is never scanned again as a value.
                                    next = maskStart + _dvg.Length;
                                }
                            }
                            // When no quotes follow, next stays just past the key, so each pass
                            // moves forward and the loop ends.
                            start = text.IndexOf(elem, next, StringComparison.Ordinal);
                        }
                    }
                    // XML format
                    else if (text.Contains("<" + sensitiveElems[i] + ">"))
                    {
                        string elem = "<" + sensitiveElems[i] + ">";
                        int start = text.IndexOf(elem, StringComparison.Ordinal );

                        while (start >= 0)
                        {
                            int maskStart = start + elem.Length;
                            int next = maskStart;
                            // For <sessionToken>t</sessionToken> the opening tag is 14 characters,
                            // so maskStart is 14 and the closing tag is found at 15.
                            int maskEnd = text.IndexOf("</" + sensitiveElems[i] + ">", maskStart + 1, StringComparison.Ordinal);
                            if (maskEnd >= 0)
                            {
                                text = StringUtil._q0h(text, 0, maskStart) + _dvg + StringUtil._tvh(text, maskEnd);
                                next = maskStart + _dvg.Length;
                            }
                            // Without a closing tag, next is just past the opening tag, so the
                            // loop still moves on.
                            start = text.IndexOf(elem, next, StringComparison.Ordinal);
                        }
                    }
                }
            }
            if (client != null)
                client._kMF(level, text, "SSO" + source );
        }
    }

    internal class ClientSettings : ICloneable {
        private BodyBuilder accessKey = new BodyBuilder();
        private BodyBuilder secretKey = new BodyBuilder();
        private BodyBuilder sessionToken = new BodyBuilder();
        private BodyBuilder region = new BodyBuilder();
        private BodyBuilder endpoint = new BodyBuilder();
        public ClientSettings () {
        }
        
        /// <summary>
        /// Endpoint is not taken here and keeps the empty holder made by its initializer.
        /// </summary>
        public ClientSettings(string accesskey ,string secretkey ,string sessiontoken ,string regionname ) {
            accessKey._ucc(accesskey);
            secretKey._ucc(secretkey);
            sessionToken._ucc(sessiontoken);
            region._ucc(regionname);
        }
        
        public string GetAccessKey () {
            return accessKey._B2i();
        }

        public void SetAccessKey ( string value) {
            accessKey._ucc( value);
        }
        
        public string GetSecretKey () {
            return secretKey._B2i();
        }

        public void SetSecretKey ( string value) {
            secretKey._ucc( value);
        }

        public string GetSessionToken () {
            return sessionToken._B2i();
        }

        public void SetSessionToken ( string value) {
            sessionToken._ucc( value);
        }
        
        public string GetRegion () {
            return region._B2i();
        }

        public void SetRegion ( string value) {
            region._ucc( value);
        }
        
        public string GetEndpoint () {
            return endpoint._B2i();
        }

        public void SetEndpoint ( string value) {
            endpoint._ucc( value);
        }

        public object Clone() {
            // Each holder of the clone is a new one holding a copy of the original's value.
            ClientSettings copy = (ClientSettings)MemberwiseClone();
            copy.accessKey = new BodyBuilder();
            copy.accessKey._ucc(GetAccessKey());
            copy.secretKey = new BodyBuilder();
            copy.secretKey._ucc(GetSecretKey());
            copy.sessionToken = new BodyBuilder();
            copy.sessionToken._ucc(GetSessionToken());
            copy.region = new BodyBuilder();
            copy.region._ucc(GetRegion());
            copy.endpoint = new BodyBuilder();
            copy.endpoint._ucc(GetEndpoint());
            return copy;
        }
    }
}

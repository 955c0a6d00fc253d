/*
 * Signs HTTP requests for AWS services with Signature Version 2 (HMAC-SHA1) or Version 4
 * (HMAC-SHA256), and reads credentials from AWS CLI-style config and credentials files. A caller
 * first sets credentials and options, then calls SignV2 or SignRequestV4. Each signer adds
 * timestamp and signing entries to the caller's header or query lists, sorts those lists in place,
 * builds the canonical text and writes the signature into an output buffer. SignRequestV4 also
 * keeps its canonical request and string to sign in fields. LoadProfileAsync fills a separate set
 * of profile fields, and the scratch buffer is working space shared by several methods within one
 * call.
 */
using global::System;
using global::System.Threading.Tasks;
namespace TlsHandshake {
    internal  class AwsRequestSigner
        : ByteArrays
    {
        private const int MaxExpires = 604800; //60 seconds x 60 x 24 x 7
        /// <summary>
        /// Error code for a missing access key or secret key, used both when signing and when
        /// checking profiles.
        /// </summary>
        private const int ErrorMissingCredentials = 603;


        /// <summary>
        /// Callers can pass this as payloadHash; SignRequestV4 puts payloadHash unchanged on the
        /// last line of the canonical request.
        /// </summary>
        public const string UnsignedPayloadHash = "UNSIGNED-PAYLOAD";

        /// <summary>
        /// Seconds after the Unix epoch, used as the signing time when positive; zero or a negative
        /// value makes GetTimestamps take the current UTC time.
        /// </summary>
        private long signingTime;
        /// <summary>
        /// Lifetime in seconds written to X-Amz-Expires for presigned URLs. It must be between 1
        /// and MaxExpires when SignRequestV4 generates a URL, and it is not checked otherwise.
        /// </summary>
        private int expires;
        /// <summary>
        /// When true, SplitHostAndPath replaces each '*' in the V4 path with %2A.
        /// </summary>
        private  bool encodeAsterisk;
        /// <summary>
        /// When false, SplitHostAndPath turns %2F in the V4 path back into '/'; when true, that
        /// sequence is left as given.
        /// </summary>
        private  bool encodeSlash;

        /// <summary>
        /// Set by SetCredentials and emptied by Reset. Both signers refuse to run while the access
        /// key or secret key is empty, and V4 also requires the service name.
        /// </summary>
        private readonly IParseLogger accessKey = new IParseLogger();
        /// <summary>
        /// Hold the canonical request and string to sign built by the most recent SignRequestV4
        /// call; SignV2 does not write them.
        /// </summary>
        private readonly IParseLogger canonicalRequest = new IParseLogger();
        private readonly IParseLogger secretKey = new IParseLogger();
        private readonly IParseLogger serviceName = new IParseLogger();
        private readonly IParseLogger stringToSign = new IParseLogger();
        /// <summary>
        /// Filled by LoadProfileAsync and kept apart from the signing credentials; only
        /// ClearProfileFields empties them, and Reset leaves them alone.
        /// </summary>
        private readonly IParseLogger profileAccessKey = new IParseLogger();
        private readonly IParseLogger profileRegion = new IParseLogger();
        private readonly IParseLogger profileSecretKey = new IParseLogger();
        private readonly IParseLogger profileSessionToken = new IParseLogger();
        private readonly IParseLogger profileRoleArn = new IParseLogger();
        private readonly IParseLogger profileSourceProfile = new IParseLogger();
        /// <summary>
        /// Shared working buffer used by CollectAmzHeaders, AppendCanonicalHeaders and several
        /// steps of SignRequestV4 and LoadProfileAsync, so its contents only hold between adjacent
        /// steps of one call.
        /// </summary>
        private readonly IParseLogger scratch = new IParseLogger();

        public AwsRequestSigner(  object owner)
            : base(owner)
        {
            // Reset sets the defaults (asterisks encoded, slashes left decoded) and empties the
            // credentials; the profile fields need their own clear because Reset does not touch
            // them.
            Reset();
            ClearProfileFields();
        }
        /// <summary>
        /// Restores the signing options and empties the credentials and the last V4 results,
        /// leaving profile data in place.
        /// </summary>
        public  void Reset() {
            signingTime = 0;
            expires = 0;
            encodeAsterisk = true;
            encodeSlash = false;
            accessKey._GId();
            canonicalRequest._GId();
            secretKey._GId();
            serviceName._GId();
            stringToSign._GId();
            scratch._GId();
        }
        public  void SetCredentials(  string access, 
                                                                                                                                                                             string secret, 
                                                                                                                                                                             string service) {
            accessKey._9OB(access); 
            accessKey._YIf();
            secretKey._9OB(secret); secretKey._YIf();
            serviceName._9OB(service); serviceName._YIf();
        }
        public  void ClearProfileFields() {
            profileAccessKey._GId();
            profileRegion._GId();
            profileSecretKey._GId();
            profileSessionToken._GId();
            profileRoleArn._GId();
            profileSourceProfile._GId();
        }

        /// <summary>
        /// Both return text built by the most recent SignRequestV4 call, which is useful for
        /// comparing against what the service expected.
        /// </summary>
        public  string GetCanonicalRequest() { return canonicalRequest._3fA();   }
        public  string GetStringToSign()   { return stringToSign._3fA();   }
        /// <summary>
        /// These setters only store values; each takes effect at the next signing call.
        /// </summary>
        public  void SetSigningTime( long value)      { signingTime = value; }
        public  void SetExpires(int value)      { expires = value; }
        public  void SetEncodeAsterisk( bool value)  { encodeAsterisk = value; }
        public  void SetEncodeSlash( bool value) { encodeSlash = value; }
        public  string GetProfileAccessKey()         { return profileAccessKey._3fA(); }
        public  string GetProfileRegion()         { return profileRegion._3fA(); }
        public  string GetProfileSecretKey()         { return profileSecretKey._3fA(); }
        public  string GetProfileSessionToken()          { return profileSessionToken._3fA(); }
        public  string GetProfileRoleArn()         { return profileRoleArn._3fA(); }
        public  string GetProfileSourceProfile()       { return profileSourceProfile._3fA(); }

        // header authentication (signature version 2)
        // -the authorization header's value is appended to authorization
        public  int SignV2(  string method, 
                                                    string url, 
                                                    string contentType, 
                                                    Buffers.ObjectList queryParams, 
                                                    Buffers.ObjectList headers, 
                                                    IParseLogger authorization ) {
            // Builds the V2 string to sign from the method, Content-MD5, Content-Type, an empty
            // date line, the x-amz- header block and the canonical resource, separated by
            // newlines. The date line stays empty because x-amz-date is added to the headers and
            // so travels in the x-amz- block.
            IParseLogger signature = new IParseLogger();
            IParseLogger amzHeaders = new IParseLogger();
            IParseLogger resource = new IParseLogger();
            IParseLogger contentMd5 = new IParseLogger();
            IParseLogger toSign = new IParseLogger();
            IParseLogger httpDate = new IParseLogger();
            IParseLogger amzDate = new IParseLogger();

            // The credential checks run before any list is touched, so a rejected call leaves
            // headers and queryParams as they were.
            if( accessKey._CPd() == 0) {
                throw new HandshakeException(ErrorMissingCredentials, "AccessKey must be specified.");
            }
            if (secretKey._CPd()==0) {
                throw new HandshakeException(ErrorMissingCredentials, "SecretKey must be specified.");
            }

            // x-amz-date is added before sorting and collecting, so it lands in sorted position
            // inside the signed x-amz- block.
            GetTimestamps( httpDate, amzDate );
            AddHeader(headers, "x-amz-date", amzDate._3fA());

            // Sorting first makes the x-amz- lines and the subresource query string come out in
            // sorted order, because both are built by walking the lists front to back.
            SortHeaders( headers, true );
            SortHeaders( queryParams, true ); 

            CollectAmzHeaders( headers, amzHeaders, contentMd5 );

            // The resource is the bucket taken from a virtual-host name, then the path, then any
            // S3 subresources from the query, for example /bkt/dir/a.txt?acl.
            BuildCanonicalResource( url, resource );
            AppendSubresources( queryParams, resource);

            toSign._9OB(method); toSign._K1e("\n"); toSign._K1e(contentMd5._3fA()); toSign._K1e("\n"); toSign._K1e(contentType); toSign._K1e("\n"); toSign._K1e("\n"); toSign._K1e(amzHeaders._3fA()); toSign._K1e(resource._3fA());
            ComputeHmacSha1(secretKey, toSign, signature);
            // The result has the form AWS <access key>:<signature>, appended to whatever
            // authorization already held; the return value is whatever the final append returns.
            authorization._K1e("AWS "); authorization._K1e(accessKey._3fA()); authorization._K1e(":"); return authorization._K1e(signature._3fA());
        }

        // sign string to be hmaced using hmac http encoding the result in base64
        public  int ComputeHmacSha1( IParseLogger key, IParseLogger data, IParseLogger output ) {
            // The key and data buffers go to the HMAC in their byte forms. Any exception raised in
            // the hashing and encoding chain, not only a missing algorithm, is reported as a
            // HandshakeException with the same message, and the encoded text is then written to
            // output along with its length.
            IParseLogger encoded = new IParseLogger();

            try {
                encoded._9OB(ByteArrayUtil._Gyc(ByteArrayUtil._Qyb(HmacFactory._xW("hmacSHA1",key._h0C(),data._h0C()))));
            } catch (Exception) {
                throw new HandshakeException(_cSB, "Cryptographic packages not available, unable to compute HMAC");
            }
            return output._4SE(encoded._3fA(), encoded._CPd());
        }

        private  void CollectAmzHeaders(  Buffers.ObjectList headers, 
                                                                           IParseLogger amzHeaders, 
                                                                           IParseLogger contentMd5) {
            // Walks the sorted headers once. Names starting with x-amz- become name:value lines
            // ending in a newline, in list order. A content-md5 header supplies the MD5 line, and
            // the last one wins if it repeats. All other headers are ignored. The name written is
            // the scratch copy after _Ych, while the value is used exactly as given.
            HeaderEntry header=null;
            for(int i=0;i < headers.Count;i++){ header = (HeaderEntry) headers[i];
                scratch._9OB(header._YXC()); scratch._Ych();
                if(scratch._YDE("x-amz-")) { 
                    amzHeaders._K1e(scratch._3fA()); amzHeaders._3Ng(':'); amzHeaders._K1e(header._gMf());amzHeaders._3Ng('\n');
                } else if(scratch._kzC("content-md5")){
                    contentMd5._9OB(header._gMf());
                    continue;
                }
            }
        }

        private  void AppendSubresources(  Buffers.ObjectList queryParams, 
                                                                    IParseLogger resource) {
            // Only names accepted by IsSubresource are appended. The first gets '?' and later ones
            // '&', and '=value' is added only when the value is non-empty. For example, [prefix=x,
            // acl, versionId=3] gives ?acl&versionId=3.
            IParseLogger name = new IParseLogger(); 
            IParseLogger value = new IParseLogger(); 
            HeaderEntry param = null;
            int count=0;

            for(int i=0;i < queryParams.Count;i++){
                param = (HeaderEntry) queryParams[i];
                name._9OB(param._YXC());
                value._9OB(param._gMf());
                if(IsSubresource(name)){ // these go on the request - as query parameters
                    resource._3Ng((count==0) ? '?' : '&');
                    resource._K1e(name._3fA());
                    if(value._CPd() > 0) {
                        resource._3Ng('=');
                        resource._K1e(value._3fA());
                    }
                    count++;
                }
            }
        }

        private  void BuildCanonicalResource(  string url, 
                                                IParseLogger resource) {
            IParseLogger host = new IParseLogger(); 
            IParseLogger bucket = new IParseLogger();
            IParseLogger path = new IParseLogger();

            host._9OB(url);

            int index = host._j3c("://");
            if(index > -1){ // remove the scheme
                host._MlC(index + 3); 
            }
            // The path keeps its leading '/' because it is cut from the slash onward, while the
            // host keeps everything before the slash.
            index = host._j3c("/");
            if(index > -1) {
                path._LGf( host ); 
                path._MlC(index);        // grab the rest chars after /, strip the query string.
                host._M2F(0,index); 
                index = path._j3c("?");
                if (index > -1){
                    path._M2F(0, index);
                }
            }

            // Only a host containing .s3 yields a bucket: the text before it becomes /bkt ahead of
            // the path, giving /bkt/dir/a.txt. A host without .s3 adds no bucket, and an empty
            // path becomes '/'.
            index = host._j3c(".s3");
            if(index > -1){
                host._M2F(0,index); 
                bucket._K1e("/"); 
                bucket._K1e(host._3fA());
                resource._K1e(bucket._3fA()); 
            }
            if(path._CPd() == 0) {
                path._K1e("/");
            }
            resource._K1e(path._3fA());
        }

        // determines whether a query parameter should be included in the signature
        private  bool IsSubresource( IParseLogger name) {
            // Each fixed name is tested in turn with _kzC. Any query parameter not in this list is
            // left out of the V2 resource and therefore out of the signature.
            if(name._kzC("acl") ||
                name._kzC("lifecycle") ||
                name._kzC("location") ||
                name._kzC("logging") ||
                name._kzC("notification") ||
                name._kzC("partNumber") ||
                name._kzC("policy") ||
                name._kzC("requestPayment") ||
                name._kzC("uploadId") ||
                name._kzC("uploads") ||
                name._kzC("versioning") ||
                name._kzC("versions") ||
                name._kzC("website") ||
                name._kzC("delete") ||
                name._kzC("torrent") ||
                name._kzC("versionId") ||
                name._kzC("accelerate")
                ) {
                return true;
            }
            return false;
            }

        // build a list of the authentication and credentials headers ready for request inclusion.
        // - the request signing guidline defines the steps required to build this header.

        // generateUrl implies that the signature is to be supplied as a query parameter
        // in the final url. if this flag is false, and not header auth; then the
        // signed list of headers and the authorization header are simply added to the request.

        public  void SignRequestV4( bool generateUrl, 
                                           string method, 
                                           string region, 
                                           string url, 
                                           Buffers.ObjectList queryParams, 
                                           Buffers.ObjectList headers, 
                                           string payloadHash, 
                                           IParseLogger output ) {
            // Credentials and the service name are checked first, and the expiry range only in URL
            // mode, so a rejected call leaves the caller's lists unchanged.
            if (accessKey._CPd() == 0) {
                throw new HandshakeException(ErrorMissingCredentials, "AccessKey must be specified.");
            }
            if (secretKey._CPd() == 0) {
                throw new HandshakeException(ErrorMissingCredentials, "SecretKey must be specified.");
            }
            if (serviceName._CPd() == 0) {
            throw new HandshakeException(_cSB, "Service name must be populated.");
            }
            if (generateUrl) {
                if (expires < 1 || expires > MaxExpires) {
                    throw new HandshakeException(202,  "Expires must be a value between 1 and 604800 (inclusive).");
                }
            }

            IParseLogger credential = new IParseLogger(); 
            IParseLogger host = new IParseLogger(); 
            IParseLogger path = new IParseLogger(); 
            IParseLogger httpDate = new IParseLogger(); 
            IParseLogger amzDate = new IParseLogger();
            // Host and path come from the URL with its query removed. The path is kept without its
            // leading slash, which the canonical request adds back.
            SplitHostAndPath( url, host, path );

            GetTimestamps( httpDate, amzDate );

            // only need yyyymmdd
            credential._9OB(accessKey._3fA()); 
            credential._3Ng('/'); 
            // The credential ends up as access/yyyyMMdd/region/service/aws4_request. The string to
            // sign later relies on the access key coming first in this text.
            credential._CCB(amzDate._3fA(), 8); 
            credential._3Ng('/'); 
            credential._K1e(region); 
            credential._3Ng('/'); 
            credential._K1e(serviceName._3fA()); 
            credential._K1e("/aws4_request");

            // In URL mode, the five X-Amz parameters are added before the canonical query is
            // built, so they are signed themselves; only X-Amz-Signature, added at the end, stays
            // outside the signature.
            if(generateUrl) {
                // items which need to be encoded in a query string when signing headers
                scratch._GId();
                // expires is turned into text in scratch here and read back straight away for
                // X-Amz-Expires.
                scratch._rvc( expires );
                AddHeader(queryParams, "X-Amz-Algorithm", "AWS4-HMAC-SHA256");
                AddHeader(queryParams, "X-Amz-Credential", credential._3fA());
                AddHeader(queryParams, "X-Amz-Date", amzDate._3fA());
                AddHeader(queryParams, "X-Amz-Expires", scratch._3fA());
                AddHeader(queryParams, "X-Amz-SignedHeaders", "host");
            } else {
                // **we do NOT append signedHeaders or authorization when in generateUrl mode.
                AddHeader(headers, "Date", httpDate._3fA());
                // Date, x-amz-date and host are added to the caller's headers and then sorted, so
                // the canonical header block and the SignedHeaders list come out in sorted order.
                AddHeader(headers, "x-amz-date", amzDate._3fA());
                AddHeader(headers, "host", host._3fA());

                SortHeaders(headers, true);
            }
            // Query parameters are sorted in both modes, passing false as the comparison option,
            // unlike the header sorts.
            SortHeaders(queryParams, false);

            // Both V4 fields are rebuilt on every call, so the getters reflect only this request.
            canonicalRequest._GId(); 
            stringToSign._GId();
            IParseLogger signedHeaders = new IParseLogger();

            // Canonical request layout, one item per line: the method, '/' plus the path, the
            // canonical query, the header lines, a blank line, the signed header names, then
            // payloadHash.
            canonicalRequest._9OB(method); 
            canonicalRequest._K1e("\n/");
            canonicalRequest._K1e(path._3fA()); 
            canonicalRequest._3Ng('\n');

            // canonicalized query parms
            AppendCanonicalQuery( queryParams, canonicalRequest); 
            canonicalRequest._3Ng('\n');

            //** canonicalized headers (headers being included in request)
            // presigned urls dont place headers on the actual request, but in the query / url
            if(generateUrl) {
                // Presigned URLs sign only host, so the header block is the single host line,
                // followed by the blank line and the signed list 'host'.
                canonicalRequest._K1e("host:"); 
                canonicalRequest._K1e(host._3fA()); 
                canonicalRequest._K1e("\n\nhost"); 
                signedHeaders._K1e("host");
            }  else {
                // Writes a name:value line for every header, then a blank line and the ';'-joined
                // names, and fills signedHeaders for the Authorization value at the same time.
                AppendCanonicalHeaders( headers, signedHeaders, canonicalRequest);

                // remove host, but keep track
                for(int i = 0; i < headers.Count; i++){
                    if(_jxh("host", ((HeaderEntry) headers [i])._YXC())==0){
                        headers._Nif(i);
                        break;
                    }
                }
            }
            canonicalRequest._3Ng('\n'); 

            // request payload hash
            canonicalRequest._K1e(payloadHash);

            // String to sign: the algorithm line, the full amzDate timestamp, the credential
            // scope, and the SHA-256 digest text of the canonical request.
            stringToSign._9OB("AWS4-HMAC-SHA256\n"); 
            stringToSign._K1e(amzDate._3fA()); 
            stringToSign._3Ng('\n'); 
            // Example: with access key AKID, the credential
            // AKID/yyyyMMdd/region/service/aws4_request loses its first 5 characters, the key plus
            // its slash.
            stringToSign._K1e(credential._Dzd(accessKey._CPd()+1));  // credential scope without the access key
            stringToSign._3Ng('\n');

            // hash the canonical request
            AppendSha256Hex(canonicalRequest,scratch); 
            stringToSign._K1e(scratch._3fA());

            IParseLogger mac = new IParseLogger(); 
            // Signing-key chain: the key starts as AWS4 plus the secret key. Each HMAC-SHA256
            // result becomes the key for the next step, over date, region, service and
            // aws4_request in that order, and the last key signs the string to sign.
            scratch._9OB("AWS4"); 
            scratch._K1e(secretKey._3fA()); 
            // amzDate is cut to yyyyMMdd only here, after the string to sign has already taken the
            // full timestamp; cutting it earlier would change the signed text.
            amzDate._M2F(0,8);
            HmacSha256(scratch, amzDate._3fA(), mac); 
            scratch._gxE( mac._h0C(), mac._CPd());
            HmacSha256(scratch, region, mac); 
            scratch._gxE( mac._h0C(), mac._CPd());
            HmacSha256(scratch, serviceName._3fA(), mac); 
            scratch._gxE( mac._h0C(), mac._CPd());
            HmacSha256(scratch, "aws4_request", mac); 
            scratch._gxE( mac._h0C(), mac._CPd());
            HmacSha256(scratch, stringToSign._3fA(), mac);
            // The final MAC is turned into its text form in scratch, and that text is the
            // signature used in both modes.
            AppendHexSha256Ascii(mac,scratch);

            // use the final signature as a query parm when generating a url (AWS v4 presigned-url)
            if(generateUrl) {
                // In URL mode, the signature parameter is added after signing and the signature
                // alone is the output; no Authorization value is built.
                AddHeader(queryParams, "X-Amz-Signature", scratch._3fA());
                output._9OB( scratch._3fA() ); 
                return; 
            }

            // nonurl signed mode:
            output._9OB("AWS4-HMAC-SHA256 Credential="); 
            output._K1e(credential._3fA()); 
            output._K1e(",SignedHeaders="); 
            output._K1e(signedHeaders._3fA()); 
            output._K1e(",Signature="); 
            output._K1e(scratch._3fA());
        }

        private  void AppendCanonicalHeaders(  Buffers.ObjectList headers, 
                                                                    IParseLogger signedHeaders, 
                                                                    IParseLogger canonical) {
            // Expects the headers already sorted. The index i controls the ';' separator, so names
            // come out as a;b;c with nothing before the first. An empty list gives just a newline
            // and an empty signed list.
            HeaderEntry header=null ;
            for(int i=0;i < headers.Count;i++)
            {
                header = (HeaderEntry) headers[i];
                if(i > 0) {
                    signedHeaders._3Ng(';');
                }

                scratch._9OB(header._YXC());
                scratch._Ych();
                signedHeaders._K1e(scratch._3fA()); 
                canonical._K1e(scratch._3fA()); canonical._3Ng(':'); canonical._K1e(header._gMf()); canonical._3Ng('\n');
            }

            canonical._3Ng('\n'); 
            canonical._K1e(signedHeaders._3fA());
        }
        private  void AppendCanonicalQuery(  Buffers.ObjectList queryParams, 
                                                               IParseLogger canonical) {
            // Each name and value is URL-encoded and joined as name=value pairs separated by '&',
            // in the list's current order; a parameter with an empty value still gets its '='.
            for (int i = 0; i < queryParams.Count; i++)
            {
                HeaderEntry param = (HeaderEntry) queryParams[i];
                if(i > 0) { 
                    canonical._3Ng('&');
                }          
                AppendUrlEncoded(param._YXC(), canonical);
                canonical._3Ng('=');
                AppendUrlEncoded(param._gMf(), canonical);
            }
        }
        private  void GetTimestamps( IParseLogger httpDate, 
                                               IParseLogger amzDate) {
            // A positive signingTime is read as seconds after the Unix epoch in UTC; otherwise the
            // current UTC clock is used. A fixed signingTime therefore gives identical timestamps
            // on repeated calls.
            global::System.DateTime now;
            if (signingTime > 0) {
                global::System.DateTime epoch = new global::System.DateTime(1970, 1, 1, 0, 0, 0, 0, global::System.DateTimeKind.Utc);
                epoch = epoch.AddSeconds(signingTime);
                now = epoch.ToUniversalTime();
            } else {
                now = global::System.DateTime.UtcNow;
            }
            // amzDate uses the compact yyyyMMddTHHmmssZ form with the invariant culture, and
            // httpDate uses the 'R' pattern, the HTTP date format.
            amzDate._9OB(now.ToString("yyyyMMddTHHmmssZ",global::System.Globalization.CultureInfo.InvariantCulture));
            httpDate._9OB(now.ToString( "R" ));
        }


        private  void SplitHostAndPath(  string url, 
                                                IParseLogger host, 
                                                IParseLogger path) {
            host._9OB( url );

            path._GId();
            int index = host._dpc('?');
            if(index >= 0){
                host._M2F(0,index); 
            }
            index = host._j3c("://");
            if(index >= 0){
                host._MlC(index + 3); 
            }
            // The path is taken only when the slash is not the last character, so h.host/ gives an
            // empty path. A slash at position 0 leaves the host untouched and the path empty.
            index = host._dpc('/');
            if(index > 0) {
                if(index < host._CPd() -1){
                    path._9OB(host._Dzd(index + 1));
                    if(!encodeSlash){
                        path._bnB("%2F","/");
                    }
                    if(encodeAsterisk) {
                        path._bnB("*","%2A");
                    }
                }
                host._M2F(0,index);
            }
        }

        
        public  async  Task LoadProfileAsync( string profileName, 
                                                            string directory) {
            // The profile fields are cleared first, so an empty profile name returns with no
            // profile data and no error.
            ClearProfileFields();

            if (_ZTD(profileName) == 0) {
                return;
            }

            IParseLogger configDir = new IParseLogger();
            // A given directory is used with backslashes turned into '/' and a trailing '/'
            // ensured. Otherwise the .aws folder under USERPROFILE or HOME is used, chosen by
            // ByteArrays._kSf().
            if (_ZTD(directory) > 0) {
                configDir._9OB(directory);
                configDir._bnB("\\", "/");
                if (!configDir._3n("/")) {
                    configDir._3Ng('/');
                }
            } else {
                configDir._9OB(Environment.GetEnvironmentVariable( ByteArrays._kSf() ? "USERPROFILE" : "HOME"));
                configDir._bnB("\\", "/");
                if (!configDir._3n("/")) {
                    configDir._3Ng('/');
                }
                configDir._K1e(".aws/");
            }
            bool found;
            // config is read before credentials, so a key present in both ends up with the
            // credentials value. The call fails only when neither file has the section.
            found = await ParseProfileFileAsync( configDir._3fA(), "config", profileName );
            bool any = found;
            found = await ParseProfileFileAsync( configDir._3fA(), "credentials", profileName);
            any |= found;
            if (!any) {
                scratch._ycg("Could not find information about the profile '%s' in the directory \"%s\".", new object[] { profileName, configDir._3fA() });
                throw new HandshakeException(202, scratch._3fA());
            }
            // When there is a role_arn and a source_profile naming a different profile, that
            // profile's section in the credentials file is read next and may overwrite the keys
            // just loaded; a missing section is an error.
            if (profileSourceProfile._CPd() > 0 && profileRoleArn._CPd() > 0 && !profileSourceProfile._kzC(profileName)) {
                found = await ParseProfileFileAsync( configDir._3fA(), "credentials", profileSourceProfile._3fA());
                any = found;
                if (!any) {
                    scratch._ycg("Could not find information about the source_profile '%s'.", new object[] { profileSourceProfile._3fA() });
                    throw new HandshakeException(202, scratch._3fA());
                }
            }
            any = false;
            // At least one of access key, region, secret key or session token must have been
            // found; role_arn and source_profile alone do not count.
            any = profileAccessKey._CPd() > 0 || profileRegion._CPd() > 0 || profileSecretKey._CPd() > 0 || profileSessionToken._CPd() > 0;
            if (!any) {
                throw new HandshakeException(202, "The specified profile does not contain any supported elements.");
            }
            // Credentials must come as a pair: a secret key or session token without an access key
            // is rejected, and so is an access key without a secret key. A region-only profile
            // passes.
            if (profileAccessKey._CPd() == 0) {
                if (profileSecretKey._CPd() > 0) {
                    throw new HandshakeException(ErrorMissingCredentials, "The specified profile contains a secret key, but is missing an access key.");
                }
                if (profileSessionToken._CPd() > 0) {
                    throw new HandshakeException(ErrorMissingCredentials, "The specified profile contains a session token, but is missing an access key and secret key.");
                }
            } else if (profileSecretKey._CPd() == 0 && profileAccessKey._CPd() > 0) {
                throw new HandshakeException(ErrorMissingCredentials, "The specified profile contains an access key, but is missing a secret key.");
            }
        }
        
        private  async  Task<bool> ParseProfileFileAsync(  string directory, 
                                                    string fileName, 
                                                    string profileName) {
            // Section headers differ by file: in config, a non-default profile is written [profile
            // name], while in credentials, and for default, it is [name].
            bool isConfig = _fuF("config", fileName) == 0;
            IParseLogger path = new IParseLogger();
            
            IParseLogger content = new IParseLogger();
            CertificateListBuilder lines = new CertificateListBuilder();

            try { 
                path._9OB(directory);
                path._K1e(fileName);
                await ReadFileBytesAsync(path._3fA(), content);

                // Lines are split on CRLF when the text contains any, and on LF otherwise; they
                // are trimmed, empty lines are dropped and duplicates are kept.
                SplitLines(content._3fA(), content._ojF("\r\n") ? "\r\n" : "\n", lines, true, false, true);
                content._ycg("[%s%s]", new object[] { isConfig && _fuF("default", profileName) != 0 ? "profile " : "", profileName });
                // A missing header, or a header on the last line with nothing after it, counts as
                // not found.
                var start = lines._Mlh(content._3fA());
                if ((start < 0) || (start == lines._J5c() - 1)) {
                    return false;
                }
                start++;
                // Keys are matched by how each line starts, from the line after the header up to
                // the next line starting with '['. Region is taken only from config, and a key
                // with an empty value leaves any earlier value in place.
                for (int i = start; i < lines._J5c(); i++) {
                    content._9OB(lines._XaG(i));
                    if (content._YDE("aws_access_key_id")) {
                        ExtractValue(content);
                        if (content._CPd() > 0) {
                            profileAccessKey._9OB(content._3fA());
                        }
                    } else if (content._YDE("aws_secret_access_key")) {
                        ExtractValue(content);
                        if (content._CPd() > 0) {
                            profileSecretKey._9OB(content._3fA());
                        }
                    } else if (content._YDE("aws_session_token")) {
                        ExtractValue(content);
                        if (content._CPd() > 0) {
                            profileSessionToken._9OB(content._3fA());
                        }
                    } else if (isConfig && content._YDE("region")) {
                        ExtractValue(content);
                        if (content._CPd() > 0) {
                            profileRegion._9OB(content._3fA());
                        }
                    } else if (content._YDE("role_arn")) {
                        ExtractValue(content);
                        if (content._CPd() > 0) {
                            profileRoleArn._9OB(content._3fA());
                        }
                    } else if (content._YDE("source_profile")) {
                        ExtractValue(content);
                        if (content._CPd() > 0) {
                            profileSourceProfile._9OB(content._3fA());
                        }
                    } else if (content._YDE("[")) {
                        break;
                    }
                }
                // A found header returns true even when its section held none of the keys; any
                // exception, such as a file that cannot be read, returns false.
                return true;
            } catch (Exception ) {
            }
            return false;
        }

        private static  void ExtractValue(  IParseLogger line) {
            // Keeps only the text after the first '=', passed through _YIf on both sides. A line
            // with no '=', or with '=' as its last character, is emptied.
            line._YIf();
            int index = line._dpc('=');
            if (index < 0 || index == line._CPd() - 1) {
                line._GId();
                return;
            }
            index++;
            line._MlC(index);
            line._YIf();
        }

        public  async  Task ReadProfileLinesAsync( string directory, 
                                   CertificateListBuilder output) {
            // Without a directory, the default .aws folder under USERPROFILE or HOME is used; a
            // given directory is only normalised later, as each file path is built.
            IParseLogger baseDir = new IParseLogger();
            if (_ZTD(directory) == 0) {
                baseDir._9OB(Environment.GetEnvironmentVariable( ByteArrays._kSf() ? "USERPROFILE" : "HOME"));
                baseDir._bnB("\\","/");
                if(! baseDir._3n("/")){
                    baseDir._3Ng('/');
                }
                baseDir._K1e(".aws/");
            } else {
                baseDir._9OB(directory);
            }
            CertificateListBuilder fileNames = new CertificateListBuilder();
            // Both files are read in this order into one profile list, so a profile named in both
            // files is merged into a single entry.
            fileNames._9eD("config"); fileNames._9eD("credentials");
            Buffers.ObjectList profiles = new Buffers.ObjectList();

            // Each profile is a list holding an empty first item, the profile name, then
            // alternating key and value items; this layout is copied to output unchanged.
            CertificateListBuilder current = null;

            IParseLogger path = new IParseLogger();
            IParseLogger text = new IParseLogger();
            CertificateListBuilder lines = new CertificateListBuilder();
            IParseLogger line = new IParseLogger();

            int fileIndex = 0;
            while (fileIndex < fileNames._J5c()) {
                try {
                    path._9OB(baseDir._3fA());
                    path._bnB("\\","/");
                    if(! path._3n("/")){
                        path._3Ng('/');
                    }
                    path._K1e(fileNames._XaG(fileIndex));
                    text._GId();
                    await ReadFileBytesAsync(path._3fA(), text);
                    SplitLines(text._3fA(), text._ojF("\r\n") ? "\r\n" : "\n", lines, true, false, true);
                    for (int i = 0; i < lines._J5c(); i++) {
                        line._9OB(lines._XaG(i));
                        // [profile x] loses its 9-character prefix and the closing bracket (length
                        // minus 10), and [x] loses both brackets (length minus 2), so names from
                        // config and credentials meet under the same key.
                        if (line._YDE("[") && line._3n("]")) {
                             if(line._YDE("[profile ")){
                                text._4SE(line._Dzd(9), line._CPd() - 10);
                            }else {
                                text._4SE(line._Dzd(1), line._CPd() - 2);
                            } 
                            
                            // The profile is looked up by the name held in item 1 of each entry,
                            // and a new entry is created only if none matches.
                            current = null;
                            for (int j = 0; j < profiles.Count; j++) {
                                if (_fuF( ((CertificateListBuilder) profiles[j])._XaG(1), text._3fA()) == 0) {
                                    current = (CertificateListBuilder) profiles[j];
                                    break;
                                }
                            }
                            if (current == null) {
                                current = new CertificateListBuilder();
                                current._9eD("");
                                current._9eD(text._3fA());
                                profiles.Add(current);
                            }
                        } else {
                            // Only lines with '=' after position 0 add a pair. The name and value
                            // are each passed through _8JH before being added to the current
                            // profile.
                            int eq = line._dpc('=');
                            if (eq > 0) {
                                text._4SE(line._3fA(), eq);
                                text._8JH();
                                current._9eD(text._3fA());
                                text._9OB(line._Dzd(eq + 1));
                                text._8JH();
                                current._9eD(text._3fA());
                            }
                        }
                    }
        
                } catch (Exception ) {
                }
                // A file that fails while being read or parsed keeps whatever it had already
                // added, and the next file is still read.
                fileIndex++;
            }
            // Profiles are flattened in first-seen order, giving output such as '', name, key,
            // value, key, value, '', next name, and so on.
            for (int p = 0; p < profiles.Count; p++) {
                current = (CertificateListBuilder) profiles[p];
                for (int k = 0; k < current._J5c(); k++) {
                    output._9eD(current._XaG(k));
                }
            }

        }

        protected internal  static  void AppendUrlEncoded(  string value, 
                                                                      IParseLogger output ) {
            // Characters are encoded according to the UnreservedChars mask, and the empty third
            // argument is passed as it is.
            output._XIf( value, UnreservedChars, "");
        }

        /// <summary>
        /// Mask handed to _XIf by AppendUrlEncoded when query names and values are encoded for the
        /// V4 canonical query.
        /// </summary>
        private readonly static bool[] UnreservedChars = new bool []{  
            false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, false, 
            true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, false, false, 
            true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
            true, true, true, true, true, true, true, true, false, false, false, false, true, false, true, true, 
            true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
            true, true, true, true, true, true, false, false, false, true, false
        };
        
        private static  void AddHeader(  Buffers.ObjectList list, 
                                                                string name, 
                                                                string value) {
            // Entries are always appended at the end, and an existing entry with the same name is
            // not replaced; callers rely on SortHeaders afterwards for order.
            HeaderEntry entry = new HeaderEntry();

            entry._xoC( name );
            entry ._n6F( value );
            list.Add( entry );
        }

        private static  async  Task ReadFileBytesAsync( string filePath, 
                                                                IParseLogger destination) {
            Buffers.FileChunkReader reader = null;

            // Reads the file in 1 MiB chunks, appending count bytes of each chunk to destination
            // until the reader returns zero or less.
            const int BufferSize = 1048576;
            int count;
            try {
                reader = new Buffers.FileChunkReader(filePath);
                byte[] buffer = new byte [BufferSize];
                while ( (count = await reader._wsg( buffer )) > 0) {
                    
                    destination._j5C( buffer, count );  
                }
                buffer = null;
            } catch (global::System.IO.IOException r) {
                // Only an IOException is wrapped, as code 611 together with the path. The reader
                // is released in finally whenever it was created, and an error while releasing it
                // is ignored.
                throw new HandshakeException(611, "Failed to read data from file '" + filePath + "': " + HandshakeException._pTg(r));
            } finally {
                if (reader != null) {
                    try {
                        reader._Vsd();
                    } catch (Exception) { }
                }
            }
        }

        public  static  void ConvertHexToLatin1( IParseLogger input, 
                                                IParseLogger output) {
            // The input text goes through ByteArrayUtil._1Of and SignedEncoder._5kF, and the
            // result is read as ISO-8859-1 text into output.
            string text = ByteArrayUtil._l1A(SignedEncoder._5kF( ByteArrayUtil._1Of(input._3fA())),"ISO-8859-1");
            output._9OB(text);
        }

        public  static  void AppendHexSha256Ascii( IParseLogger input, 
                                                 IParseLogger output) {
            // Produces the text SignRequestV4 uses for both the canonical request digest and the
            // final signature. It is read as US-ASCII after SignedEncoder._iZE with false, and
            // output receives it through _9OB.
            string text = ByteArrayUtil._l1A(SignedEncoder._iZE(ByteArrayUtil._1Of(input._3fA()),false),"US-ASCII");
            output._9OB(text);
        }

        public  static  void Sha256Hash( IParseLogger input, 
                                                 IParseLogger output) {
            byte[] data = ByteArrayUtil._1Of(input._3fA());
            // The hash starts as _Gyf and is replaced by the SHA-256 digest; any exception raised
            // while hashing is reported with code _cSB and a fixed message.
            byte[] hash = _Gyf; 
            try {
                hash = HmacFactory._gMg("sha-256",data);
            } catch (Exception) {
                throw new HandshakeException(_cSB, "Error when hashing data with hash method 'sha-256'.");
            }
            output._J6b( hash );

        }

        public  static  void AppendSha256Hex( IParseLogger input, 
                                                 IParseLogger output) {
            IParseLogger hash = new IParseLogger();
            // Two steps: digest the input's text, then turn the digest into text in output.
            // SignRequestV4 uses this for the digest line of the string to sign.
            Sha256Hash( input, hash);
            AppendHexSha256Ascii( hash, output);
        }

        private static  void HmacSha256(  IParseLogger key, 
                                                            string data, 
                                                            IParseLogger output) {
            // data is copied into a buffer so that both key and message can be passed as bytes. In
            // SignRequestV4 the key buffer holds the previous MAC, which is what chains the
            // signing key.
            IParseLogger message = new IParseLogger(); 
            message._9OB(data); 
            IParseLogger mac = new IParseLogger(); 
            try {
                mac._9OB(ByteArrayUtil._Gyc(HmacFactory._xW("HMACSHA256",key._h0C(),message._h0C()))); 
            } catch (Exception) { 
                throw new HandshakeException(_cSB, "Cryptographic packages not available, unable to compute HMAC"); 
            } 
            output._4SE(mac._3fA(), mac._CPd());
        }
   
        private  void SplitLines( string text, 
                                      string separator, 
                                      CertificateListBuilder lines, 
                                      bool trim, 
                                      bool keepEmpty, 
                                      bool allowDuplicates) {
            // Empty text returns at once; otherwise lines is cleared and refilled from the
            // splitter.
            if (_ZTD( text ) == 0) {
                return;
            }
            LineSplitter splitter = new LineSplitter(text, separator, false);
            splitter._yhD(!keepEmpty);
            lines._1ZD();
            IParseLogger line = new IParseLogger();
            while (splitter._k7B()) {
                line._9OB(splitter._Sre());
                // With trim on, a line that is empty after trimming is dropped unless keepEmpty is
                // set. With allowDuplicates off, a line already in the list is skipped.
                if (trim) {
                    line._8JH();
                    if (!keepEmpty && line._CPd() == 0) {
                        continue;
                    }
                }
                if (allowDuplicates || lines._Mlh(line._3fA()) < 0) {
                    lines._9eD(line._3fA());
                }
            }
        }
        
        private static  void SortHeaders(  Buffers.ObjectList list, 
                                                                        bool option) {
            // Bubble sort: each pass walks from the end toward i and moves an entry down one place
            // when its predecessor compares greater. Equal entries are never swapped, so they keep
            // their order, and a pass with no swap ends the sort early. Example: [c, a, b] becomes
            // [a, c, b], then [a, b, c].
            int count = list.Count;
            if (count <= 1) {
                return;
            }
            bool swapped = false;
            for (int i = 0; i < count - 1; i++) {
                swapped = false;
                for (int j = count - 1; j > i; j--) {
                    if (((HeaderEntry) list [j - 1])._sDE( (HeaderEntry) list [j], option) > 0) {
                        HeaderEntry entry = (HeaderEntry) list [j];
                        list._Nif(j);
                        list._WSg(entry, j - 1);
                        swapped = true;
                    }
                }
                if (!swapped) {
                    return;
                }
            }
        }
    }
}

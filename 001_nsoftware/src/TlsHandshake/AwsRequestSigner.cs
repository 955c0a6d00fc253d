/*
 * Signs HTTP requests for AWS services and loads credentials from the shared config and
 * credentials files. SignRequest builds a Signature Version 4 canonical request and string to sign
 * from the instance's access key, secret key and service name. It derives the signing key through
 * a chain of HMAC-SHA256 rounds and returns either an Authorization header value or, when
 * presigning, a signature that is also added to the query list; BuildAuthorizationHeader produces
 * the HMAC-SHA1 "AWS key:signature" form instead. VerifySignature repeats the Version 4 steps
 * statically over flat name/value string lists and compares the result with the request's
 * Authorization header. LoadProfileAsync reads one named profile, following source_profile and
 * sso-session links, while LoadConfigFilesAsync lists every section of both files; all methods
 * share the scratch buffer, so calls on one instance must not overlap.
 */
using Common;
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    /// <summary>
    /// Inherits from LicenseChecker, whose constructor takes the owner object and which supplies
    /// the helpers used here unqualified, such as CompareText, CompareIgnoreCase, SafeLength,
    /// IsWindows and InternalError.
    /// </summary>
    internal class AwsRequestSigner : LicenseChecker
    {

        /// <summary>
        /// Upper bound for a presigned URL's lifetime, checked by SignRequest only when presigning:
        /// 604800 passes, while 604801 or 0 throws.
        /// </summary>
        private const int MaxExpiresSeconds = 604800; // 1 week
        /// <summary>
        /// Error code thrown when an access or secret key is absent, both at signing time and when
        /// a loaded profile holds an incomplete key pair.
        /// </summary>
        private const int MissingCredentialsError = 603;

        /// <summary>
        /// A caller can pass this as payloadHash to SignRequest; it is appended verbatim as the
        /// last line of the canonical request.
        /// </summary>
        public const string UnsignedPayload = "UNSIGNED-PAYLOAD";

        /// <summary>
        /// Starts with no credentials, current-time signing, asterisk encoding on and single path
        /// encoding, and with empty profile data.
        /// </summary>
        public AwsRequestSigner(object owner) : base(owner)
        {
            ResetSigningState();
            ClearProfileFields();
        }

        /// <summary>
        /// Restores signing settings and clears keys and last results; profile fields filled by
        /// LoadProfileAsync are left alone, so the two reset methods are independent.
        /// </summary>
        public void ResetSigningState()
        {
            signingTime = 0;
            expiresSeconds = 0;
            // With these defaults, '*' in the path becomes %2A and %2F is turned back into '/'
            // before signing (see SplitUrl).
            encodeAsterisk = true;
            doubleEncodePath = false;

            accessKey.Clear();          // AccessKey
            canonicalRequest.Clear();
            secretKey.Clear();          // SecretKey
            serviceName.Clear();        // Service
            stringToSign.Clear();
            scratch.Clear();            // Temporary

        }

        /// <summary>
        /// Trims each value after storing it, so surrounding whitespace never reaches the
        /// credential scope or the HMAC key.
        /// </summary>
        public void SetCredentials(string key, string secret, string service)
        {
            accessKey.Set(key);
            accessKey.Trim();

            secretKey.Set(secret);
            secretKey.Trim();

            serviceName.Set(service);
            serviceName.Trim();
        }

        /// <summary>
        /// Empties everything ReadProfileSectionAsync can fill; it does not touch the keys set by
        /// SetCredentials, and the signing methods here never read the profile fields.
        /// </summary>
        public void ClearProfileFields()
        {
            profileAccessKey.Clear();       // AWS_ACCESS_KEY_ID
            profileRegion.Clear();          // REGION
            profileSecretKey.Clear();       // AWS_SECRET_ACCESS_KEY
            profileSessionToken.Clear();    // AWS_SESSION_TOKEN

            profileRoleArn.Clear();         // ROLE_ARN
            profileSourceProfile.Clear();   // SOURCE_PROFILE

            ssoSession = "";
            ssoRoleName = "";
            ssoAccountId = "";
            ssoStartUrl = "";
            ssoRegion = "";
            ssoScopes = "";
        }

        /// <summary>
        /// Text built by the most recent SignRequest call; it is empty before the first call and
        /// after ResetSigningState.
        /// </summary>
        public string GetCanonicalRequest()
        {
            return canonicalRequest.GetText();
        }

        public string GetStringToSign()
        {
            return stringToSign.GetText();
        }

        /// <summary>
        /// Zero or negative makes FormatDates use the current time; a positive value is multiplied
        /// by 1000 before becoming the DateTimeValue used for both date formats.
        /// </summary>
        public void SetSigningTime(long value)
        {
            signingTime = value;
        }

        /// <summary>
        /// Read only when SignRequest presigns, and must then lie in 1 to 604800.
        /// </summary>
        public void SetExpiresSeconds(int value)
        {
            expiresSeconds = value;
        }

        public void SetEncodeAsterisk(bool value)
        {
            encodeAsterisk = value;
        }

        /// <summary>
        /// When false, SplitUrl turns %2F in the path back into '/' before it enters the canonical
        /// request; when true the escape is kept as is.
        /// </summary>
        public void SetDoubleEncodePath(bool value)
        {
            doubleEncodePath = value;
        }

        public string GetProfileAccessKey()
        {
            return profileAccessKey.GetText();
        }

        public string GetProfileRegion()
        {
            return profileRegion.GetText();
        }

        public string GetProfileSecretKey()
        {
            return profileSecretKey.GetText();
        }

        /// <summary>
        /// Session token read from the files; it is checked during profile validation but never
        /// used in signing here.
        /// </summary>
        public string GetSessionToken()
        {
            return profileSessionToken.GetText();
        }

        public string GetRoleArn()
        {
            return profileRoleArn.GetText();
        }

        public string GetSourceProfile()
        {
            return profileSourceProfile.GetText();
        }

        public string GetSsoSession()
        {
            return ssoSession;
        }

        public string GetSsoRoleName()
        {
            return ssoRoleName;
        }

        public string GetSsoAccountId()
        {
            return ssoAccountId;
        }

        public string GetSsoStartUrl()
        {
            return ssoStartUrl;
        }

        public string GetSsoRegion()
        {
            return ssoRegion;
        }

        public string GetSsoScopes()
        {
            return ssoScopes;
        }

        /// <summary>
        /// Builds the HMAC-SHA1 value 'AWS &lt;accessKey&gt;:&lt;base64 signature&gt;' and appends
        /// it to output. It adds x-amz-date to the caller's headers and sorts both caller lists in
        /// place, case-insensitively. The string to sign joins the method, the Content-MD5 value,
        /// contentType, an empty date line, the x-amz-* headers and the canonical resource with
        /// newlines. Returns whatever the final output.Append returns.
        /// </summary>
        public int BuildAuthorizationHeader(string method, string url, string contentType, ObjectList queryParams, ObjectList headers, TextBuffer output)
        {
            TextBuffer signature = new TextBuffer();
            TextBuffer amzHeaders = new TextBuffer();
            TextBuffer resource = new TextBuffer();
            TextBuffer contentMd5 = new TextBuffer();
            TextBuffer toSign = new TextBuffer();
            TextBuffer httpDate = new TextBuffer();
            TextBuffer amzDate = new TextBuffer();

            // Both key checks run before any list is changed, so a throw leaves headers and
            // queryParams untouched.
            if (accessKey.GetLength() == 0)
                throw new MailException(MissingCredentialsError, "AccessKey must be specified.");

            if (secretKey.GetLength() == 0)
                throw new MailException(MissingCredentialsError, "SecretKey must be specified.");

            // Only amzDate is used here: the date travels in the x-amz-date header, which is why
            // the date slot in the string to sign below stays empty.
            FormatDates(httpDate, amzDate);
            AddEntry(headers, "x-amz-date", amzDate.GetText());

            // Sorting first makes CollectAmzHeaders and AppendSubresources emit their parts in
            // name order.
            SortEntries(headers, true);
            SortEntries(queryParams, true);

            // contentMd5 stays empty when no Content-MD5 header is present, which leaves its line
            // blank in the string to sign.
            CollectAmzHeaders(headers, amzHeaders, contentMd5);
            AppendCanonicalUri(url, resource);
            AppendSubresources(queryParams, resource);

            // For a GET with no Content-MD5 and contentType text/plain this yields
            // 'GET\n\ntext/plain\n\nx-amz-date:<date>\n' followed by the resource, for example
            // /mybucket/key.
            toSign.Set(method);
            toSign.Append("\n");
            toSign.Append(contentMd5.GetText());
            toSign.Append("\n");
            toSign.Append(contentType);
            toSign.Append("\n\n");
            toSign.Append(amzHeaders.GetText());
            toSign.Append(resource.GetText());
            // Signs with the raw secret key bytes; the base64 result becomes the part after the
            // colon.
            ComputeHmacSha1(secretKey, toSign, signature);
            output.Append("AWS ");
            output.Append(accessKey.GetText());
            output.Append(":");
            return output.Append(signature.GetText());
        }

        /// <summary>
        /// Computes HMAC-SHA1 over data under key, base64-encodes the digest and stores it in
        /// output, returning what SetLeft returns; any crypto failure is rethrown as a
        /// MailException carrying InternalError.
        /// </summary>
        public int ComputeHmacSha1(TextBuffer key, TextBuffer data, TextBuffer output)
        {
            TextBuffer result = new TextBuffer();
            try
            {
                result.Set(StringUtil.BytesToString(StringUtil.Base64Encode(CryptoProvider.ComputeHmac("hmacSHA1", key.GetBytes(), data.GetBytes()))));
            }
            catch (Exception ex)
            {
                throw new MailException(InternalError, "Cryptographic packages not available, unable to compute HMAC. Error message : " + MailException.GetMessage(ex));
            }
            return output.SetLeft(result.GetText(), result.GetLength());
        }

        /// <summary>
        /// Writes each header whose lowercased name starts with x-amz- as 'name:value\n' in list
        /// order, and copies a Content-MD5 value into contentMd5, where the last one wins if it
        /// repeats. Names are lowercased through the shared scratch buffer, and values are kept as
        /// given.
        /// </summary>
        private void CollectAmzHeaders(ObjectList headers, TextBuffer amzHeaders, TextBuffer contentMd5)
        {
            NameValueEntry entry = null;
            for (int i = 0; i < headers.Count; i++)
            {
                entry = (NameValueEntry)headers[i];

                scratch.Set(entry.GetName());
                scratch.ToLowerCase();

                if (scratch.StartsWith("x-amz-"))
                {
                    amzHeaders.Append(scratch.GetText());
                    amzHeaders.AppendChar(':');
                    amzHeaders.Append(entry.GetValue());
                    amzHeaders.AppendChar('\n');
                }
                else if (scratch.EqualsText("content-md5"))
                    contentMd5.Set(entry.GetValue());
            }
        }

        /// <summary>
        /// Appends recognised subresource parameters to the resource. Example: sorted params
        /// acl='', prefix='x', versionId='3' give '?acl&amp;versionId=3'; prefix is skipped because
        /// IsSubresource does not list it.
        /// </summary>
        private void AppendSubresources(ObjectList queryParams, TextBuffer output)
        {
            TextBuffer name = new TextBuffer();
            TextBuffer value = new TextBuffer();

            NameValueEntry entry = null;
            int count = 0;
            for (int i = 0; i < queryParams.Count; i++)
            {
                entry = (NameValueEntry)queryParams[i];

                name.Set(entry.GetName());
                value.Set(entry.GetValue());

                if (IsSubresource(name))
                {
                    // count, not i, chooses between '?' and '&', so skipped parameters never
                    // produce a stray separator; '=value' follows only for non-empty values.
                    output.AppendChar(count == 0 ? '?' : '&');
                    output.Append(name.GetText());

                    if (value.GetLength() > 0)
                    {
                        output.AppendChar('=');
                        output.Append(value.GetText());
                    }

                    count++;
                }
            }
        }

        // The host header determines the bucket; any slash in the path may be part of the key.
        public static void AppendCanonicalUri(string url, TextBuffer output)
        {
            TextBuffer host = new TextBuffer();
            TextBuffer bucketPath = new TextBuffer();
            TextBuffer path = new TextBuffer();

            host.Set(url);
            int pos = host.IndexOf("://");
            if (pos > -1)
                host.RemoveFirst(pos + 3);

            pos = host.IndexOf("/");
            if (pos > -1)
            {
                path.CopyFrom(host);
                path.RemoveFirst(pos);
                host.KeepRange(0, pos);

                pos = path.IndexOf("?");
                if (pos > -1)
                    path.KeepRange(0, pos);
            }

            // A host containing '.s3' contributes its part before '.s3' as a leading /bucket, so
            // the example above yields /mybucket/dir/file; a host without '.s3' adds nothing, and
            // the path is used alone.
            pos = host.IndexOf(".s3");
            if (pos > -1)
            {
                host.KeepRange(0, pos);
                bucketPath.Append("/");
                bucketPath.Append(host.GetText());
                output.Append(bucketPath.GetText());
            }

            // A URL with no path still yields '/', or '/mybucket/' when the host names a bucket.
            if (path.GetLength() == 0)
                path.Append("/");
            output.Append(path.GetText());
        }

        /// <summary>
        /// Exact name match against a fixed list; any other query parameter is left out of the
        /// HMAC-SHA1 resource.
        /// </summary>
        private bool IsSubresource(TextBuffer name)
        {
            if (name.EqualsText("acl") || name.EqualsText("lifecycle") || name.EqualsText("location") || name.EqualsText("logging") || name.EqualsText("notification") || name.EqualsText("partNumber") || name.EqualsText("policy") || name.EqualsText("requestPayment") || name.EqualsText("uploadId") || name.EqualsText("uploads") || name.EqualsText("versioning") || name.EqualsText("versions") || name.EqualsText("website") || name.EqualsText("delete") || name.EqualsText("torrent") || name.EqualsText("versionId") || name.EqualsText("accelerate"))
                return true;
            return false;
        }

        /// <summary>
        /// Builds a Version 4 signature and changes both caller lists in place. With presign it
        /// adds the X-Amz-* authentication fields to queryParams, signs only the host header and
        /// returns the hex signature, which is also added as X-Amz-Signature. Otherwise it adds
        /// Date, x-amz-date and host to headers, signs every header and returns the full
        /// Authorization header value. canonicalRequest and stringToSign keep the intermediate
        /// texts.
        /// </summary>
        public void SignRequest(bool presign, string method, string region, string url, ObjectList queryParams, ObjectList headers, string payloadHash, TextBuffer output)
        {
            if (accessKey.GetLength() == 0)
                throw new MailException(MissingCredentialsError, "AccessKey must be specified.");

            if (secretKey.GetLength() == 0)
                throw new MailException(MissingCredentialsError, "SecretKey must be specified.");

            // The service name goes into both the credential scope and the key chain, so it is
            // required here, though BuildAuthorizationHeader does not need it.
            if (serviceName.GetLength() == 0)
                throw new MailException(InternalError, "Service name must be populated.");

            if (presign)
            {
                // Checked before any list is touched, so a bad Expires value leaves queryParams
                // unchanged.
                if (expiresSeconds < 1 || expiresSeconds > MaxExpiresSeconds)
                    throw new MailException(202, "Expires must be a value between 1 and 604800 (inclusive).");
            }

            TextBuffer credential = new TextBuffer();
            TextBuffer host = new TextBuffer();
            TextBuffer path = new TextBuffer();
            TextBuffer httpDate = new TextBuffer();
            TextBuffer amzDate = new TextBuffer();

            // host comes back without scheme, path or query; path lacks its leading '/', which is
            // restored when the canonical request is written.
            SplitUrl(url, host, path);
            FormatDates(httpDate, amzDate);

            // Credential is '<accessKey>/<yyyyMMdd>/<region>/<service>/aws4_request'; AppendLeft
            // takes the first 8 of the 16 characters of amzDate, which are its date part.
            credential.Set(accessKey.GetText());
            credential.AppendChar('/');
            credential.AppendLeft(amzDate.GetText(), 8);
            credential.AppendChar('/');
            credential.Append(region);
            credential.AppendChar('/');
            credential.Append(serviceName.GetText());
            credential.Append("/aws4_request");

            if (presign)
            {
                // scratch holds the Expires number as text only long enough to add it as a query
                // value.
                scratch.Clear();
                scratch.AppendInt(expiresSeconds);

                AddEntry(queryParams, "X-Amz-Algorithm", "AWS4-HMAC-SHA256");
                AddEntry(queryParams, "X-Amz-Credential", credential.GetText());
                AddEntry(queryParams, "X-Amz-Date", amzDate.GetText());
                AddEntry(queryParams, "X-Amz-Expires", scratch.GetText());
                // Presigned requests sign only host, so the header list is neither read nor
                // changed in this branch.
                AddEntry(queryParams, "X-Amz-SignedHeaders", "host");
            }
            else
            {
                // Every header in the list becomes a signed header, Date included; the
                // case-insensitive sort puts them in the name order that AppendSignedHeaders then
                // writes.
                AddEntry(headers, "Date", httpDate.GetText());
                AddEntry(headers, "x-amz-date", amzDate.GetText());
                AddEntry(headers, "host", host.GetText());
                SortEntries(headers, true);
            }

            // Query parameters are sorted case-sensitively after the presign fields have been
            // added, so those fields take their sorted place too.
            SortEntries(queryParams, false);

            canonicalRequest.Clear();
            stringToSign.Clear();
            TextBuffer signedHeaders = new TextBuffer();

            // Canonical request lines: method, '/' plus path, encoded query, canonical headers, a
            // blank line, the signed header names, then payloadHash.
            canonicalRequest.Set(method);
            canonicalRequest.Append("\n/");
            canonicalRequest.Append(path.GetText());
            canonicalRequest.AppendChar('\n');

            AppendCanonicalQuery(queryParams, canonicalRequest);

            canonicalRequest.AppendChar('\n');

            if (presign)
            {
                // For presign the header block is fixed: 'host:<host>\n', the blank line, then the
                // single signed name 'host'.
                canonicalRequest.Append("host:");
                canonicalRequest.Append(host.GetText());
                canonicalRequest.Append("\n\nhost");

                signedHeaders.Append("host");
            }
            else
            {
                AppendSignedHeaders(headers, signedHeaders, canonicalRequest);

                // host was added only to be signed, so it is removed again once the canonical text
                // exists; the caller's list keeps Date and x-amz-date, and only the first host
                // entry is removed.
                for (int i = 0; i < headers.Count; i++)
                {
                    if (CompareText("host", ((NameValueEntry)headers[i]).GetName()) == 0)
                    {
                        headers.RemoveAt(i);
                        break;
                    }
                }
            }

            canonicalRequest.AppendChar('\n');
            canonicalRequest.Append(payloadHash);

            // String to sign: the algorithm name, the full timestamp, the credential scope and the
            // hex SHA-256 of the canonical request, one per line.
            stringToSign.Set("AWS4-HMAC-SHA256\n");
            stringToSign.Append(amzDate.GetText());
            stringToSign.AppendChar('\n');
            // Skips '<accessKey>/' to leave only the scope; with a 4-character key the first 5
            // characters are dropped.
            stringToSign.Append(credential.SubstringFrom(accessKey.GetLength() + 1));
            stringToSign.AppendChar('\n');

            HashSha256Hex(canonicalRequest, scratch);
            stringToSign.Append(scratch.GetText());

            TextBuffer hmac = new TextBuffer();

            // Signing key chain: HMAC('AWS4'+secret, date), then region, service and
            // 'aws4_request', each round keyed by the previous digest; the last round signs
            // stringToSign. scratch carries each key in turn, so it loses its earlier contents.
            scratch.Set("AWS4");
            scratch.Append(secretKey.GetText());

            // amzDate is cut to yyyyMMdd only here, after its full form has gone into the string
            // to sign.
            amzDate.KeepRange(0, 8);
            ComputeHmacSha256(scratch, amzDate.GetText(), hmac);

            scratch.SetBytes(hmac.GetBytes(), hmac.GetLength());
            ComputeHmacSha256(scratch, region, hmac);

            scratch.SetBytes(hmac.GetBytes(), hmac.GetLength());
            ComputeHmacSha256(scratch, serviceName.GetText(), hmac);

            scratch.SetBytes(hmac.GetBytes(), hmac.GetLength());
            ComputeHmacSha256(scratch, "aws4_request", hmac);

            scratch.SetBytes(hmac.GetBytes(), hmac.GetLength());
            ComputeHmacSha256(scratch, stringToSign.GetText(), hmac);

            // The final digest is written as hex text into scratch, and that text is the
            // signature.
            EncodeHexAscii(hmac, scratch);

            if (presign)
            {
                // The signature is added after the canonical query was built, so it is not part of
                // what was signed.
                AddEntry(queryParams, "X-Amz-Signature", scratch.GetText());

                output.Set(scratch.GetText());
            }
            else
            {
                // Example shape: 'AWS4-HMAC-SHA256
                // Credential=<key>/<date>/<region>/<service>/aws4_request,SignedHeaders=date;host;x-amz-date,Signature=<hex>'.
                output.Set("AWS4-HMAC-SHA256 Credential=");
                output.Append(credential.GetText());

                output.Append(",SignedHeaders=");
                output.Append(signedHeaders.GetText());

                output.Append(",Signature=");
                output.Append(scratch.GetText());
            }
        }

        // AWS4 verify the signature.
        // * Returns true if the signature matches.
        // * Returns false if the params are well-formed but the signature doesn't match.
        // * Throws if the Authorization header is missing or not well-formed.
        public static bool VerifySignature(string method, string canonicalUri, System.Collections.Generic.List<string> queryParams,
                   System.Collections.Generic.List<string> headers, string payloadHash, string secret, string region, string service)
        {

            // Step 1. build the canonical request and the string to sign.
            string authorization = FindValue(headers, "Authorization");
            // headers and queryParams are flat lists that alternate name and value; the header
            // name is looked up case-insensitively.
            if (authorization == null)
                throw new MailException(1, "Error on verify AWS4 signature: Can not find Authorization header");

            // The prefix must match exactly and with ordinal case, trailing space included.
            if (!authorization.StartsWith("AWS4-HMAC-SHA256 ", StringComparison.Ordinal))
                throw new MailException(1, "Error on verify AWS4 signature: Invalid Authorization header");

            // authParams is a flat name, value list, such as Credential, <scope>, SignedHeaders,
            // host;x-amz-date, Signature, <hex>. Only SignedHeaders and Signature are read; the
            // scope is rebuilt from amzDate, region and service rather than taken from Credential.
            System.Collections.Generic.List<string> authParams = ParseAuthorizationHeader(authorization);
            string signedHeaders = FindValue(authParams, "SignedHeaders");
            string signature = FindValue(authParams, "Signature");

            // x-amz-date comes from the request headers, and its first 8 characters also give the
            // key date below.
            string amzDate = FindValue(headers, "x-amz-date");
            // The caller's queryParams list is sorted in place, and its names and values are used
            // exactly as given, with no URI encoding.
            string toSign = BuildStringToSign(BuildCanonicalRequest(method, canonicalUri, queryParams, headers, payloadHash, signedHeaders), amzDate, region, service);

            // Step 2. verify the signature
            byte[] signingKey = DeriveSigningKey(secret, StringUtil.Substring(amzDate, 0, 8), region, service);
            // The expected signature is the hex HMAC-SHA256 of the string to sign under the
            // derived key.
            string expected = StringUtil.ToHex(CryptoProvider.ComputeHmac("HMACSHA256", signingKey, StringUtil.EncodeLabel(toSign)));

            // The comparison is case-sensitive, so the header's hex must use the same letter case
            // as StringUtil.ToHex.
            return ConstantTimeEquals(signature, expected);
        }

        /// <summary>
        /// Accumulates differences with XOR and OR instead of returning early, so the loop always
        /// runs expected.Length times wherever a mismatch lies, and a missing character counts as
        /// 0. Example: given 'ab' and expected 'abc' start with diff 2^3=1, so the result is false.
        /// </summary>
        private static bool ConstantTimeEquals(string given, string expected)
        {
            int diff = given.Length ^ expected.Length;
            for (int i = 0; i < expected.Length; i++)
                diff |= (i < given.Length ? given[i] : 0) ^ expected[i];
            return diff == 0;
        }

        /// <summary>
        /// Scans name, value pairs two at a time and returns the value of the first name that
        /// matches case-insensitively, or null when none does; the list must hold an even count.
        /// </summary>
        private static string FindValue(System.Collections.Generic.List<string> pairs, string name)
        {
            for (int i = 0; i < pairs.Count; i += 2)
            {
                if (StringUtil.EqualsIgnoreCase(name, pairs[i]))
                    return pairs[i + 1];
            }
            return null;
        }

        /// <summary>
        /// Bubble-sorts the pairs in place by name, ordering equal names by value, and always makes
        /// count-1 passes. Example: a=2, B=1, a=1 with ignoreCase false becomes B=1, a=1, a=2,
        /// since ordinal 'B' sorts before 'a'.
        /// </summary>
        private static void SortPairs(System.Collections.Generic.List<string> pairs, bool ignoreCase)
        {
            int count = pairs.Count / 2;
            for (int pass = 0; pass < count - 1; pass++)
            {
                for (int i = 0; i < count - pass - 1; i++)
                {
                    int index = i * 2;
                    bool swap = false;
                    int cmp = ComparePairStrings(pairs[index], pairs[index + 2], ignoreCase);

                    if (cmp > 0)
                        swap = true;
                    else if (cmp < 0)
                        swap = false;
                    else
                        swap = ComparePairStrings(pairs[index + 1], pairs[index + 2 + 1], ignoreCase) > 0;

                    if (swap)
                    {
                        string tmpName = pairs[index];
                        string tmpValue = pairs[index + 1];

                        pairs[index] = pairs[index + 2];
                        pairs[index + 1] = pairs[index + 2 + 1];
                        pairs[index + 2] = tmpName;
                        pairs[index + 2 + 1] = tmpValue;
                    }
                }
            }
        }

        /// <summary>
        /// With ignoreCase both strings are first lowercased in the invariant culture, and the
        /// comparison itself is always ordinal: 'B' against 'a' is negative case-sensitively but
        /// positive when case is ignored.
        /// </summary>
        private static int ComparePairStrings(string first, string second, bool ignoreCase)
        {
            if (ignoreCase)
            {
                first = first.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                second = second.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Compare(first, second, StringComparison.Ordinal);
        }

        /// <summary>
        /// Strips the algorithm prefix, splits on ',' and then each part on '='. A part that does
        /// not give exactly two pieces throws, so a value containing '=' makes the whole header
        /// fail to parse.
        /// </summary>
        private static System.Collections.Generic.List<string> ParseAuthorizationHeader(string header)
        {
            header = StringUtil.SubstringFrom(header, "AWS4-HMAC-SHA256 ".Length);
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();

            string[] parts = StringUtil.Split(header, ",", true, false);
            for (int i = 0; i < parts.Length; i++)
            {
                string[] pair = StringUtil.Split(parts[i], "=", true, false);
                if (pair.Length != 2)
                    throw new MailException(1, "Error on verify AWS4 signature: failed to parse Authorization header '" + header + "'");

                result.Add(pair[0]);
                result.Add(pair[1]);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the canonical request from the verifier's inputs. canonicalUri is used
        /// verbatim, and query pairs are joined as name=value with '&amp;'. Each name listed in
        /// signedHeaders is written as 'name:value' using its first case-insensitive match in
        /// headers; a name with no match contributes 'name:' with nothing after it.
        /// </summary>
        private static string BuildCanonicalRequest(string method, string canonicalUri, System.Collections.Generic.List<string> queryParams,
                   System.Collections.Generic.List<string> headers, string payloadHash, string signedHeaders)
        {

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(method).Append("\n");
            sb.Append(canonicalUri).Append("\n");

            // Sorting reorders the caller's list in place.
            SortPairs(queryParams, false); // sort by name

            string[] names;
            for (int i = 0; i < queryParams.Count; i += 2)
            {
                if (i > 0)
                    sb.Append("&");

                sb.Append(queryParams[i]).Append("=").Append(queryParams[i + 1]);
            }
            sb.Append("\n");

            names = StringUtil.Split(signedHeaders, ";", true, false);
            for (int i = 0; i < names.Length; i++)
                sb.Append(names[i]).Append(":").Append(FindValue(headers, names[i])).Append("\n");

            sb.Append("\n");
            sb.Append(signedHeaders).Append("\n");
            sb.Append(payloadHash);

            return sb.ToString();
        }

        /// <summary>
        /// Uses the same four-line layout as SignRequest's string to sign, with the scope rebuilt
        /// from the first 8 characters of amzDate.
        /// </summary>
        private static string BuildStringToSign(string canonicalRequestText, string amzDate, string region, string service)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("AWS4-HMAC-SHA256").Append("\n");
            sb.Append(amzDate).Append("\n");

            string scope = StringUtil.Substring(amzDate, 0, 8) + "/" + region + "/" + service + "/aws4_request";
            sb.Append(scope).Append("\n");

            string hash = StringUtil.ToHex(CryptoProvider.ComputeHash("SHA256", StringUtil.EncodeLabel(canonicalRequestText)));
            sb.Append(hash);

            return sb.ToString();
        }

        /// <summary>
        /// Same HMAC-SHA256 chain as SignRequest: 'AWS4'+secret keys the date, and each digest keys
        /// the next of region, service and 'aws4_request'.
        /// </summary>
        private static byte[] DeriveSigningKey(string secret, string date, string region, string service)
        {
            byte[] dateKey = CryptoProvider.ComputeHmac("HMACSHA256", StringUtil.EncodeLabel("AWS4" + secret), StringUtil.EncodeLabel(date));
            byte[] regionKey = CryptoProvider.ComputeHmac("HMACSHA256", dateKey, StringUtil.EncodeLabel(region));
            byte[] serviceKey = CryptoProvider.ComputeHmac("HMACSHA256", regionKey, StringUtil.EncodeLabel(service));
            return CryptoProvider.ComputeHmac("HMACSHA256", serviceKey, StringUtil.EncodeLabel("aws4_request"));
        }

        /// <summary>
        /// Writes 'name:value\n' for each header in list order, with the name lowercased through
        /// scratch and the value untouched, then a blank line and the ';'-joined names. Example:
        /// Date=D, host=h gives 'date:D\nhost:h\n\ndate;host'.
        /// </summary>
        private void AppendSignedHeaders(ObjectList headers, TextBuffer signedHeaders, TextBuffer canonical)
        {
            NameValueEntry entry = null;
            for (int i = 0; i < headers.Count; i++)
            {
                entry = (NameValueEntry)headers[i];

                if (i > 0)
                    signedHeaders.AppendChar(';');

                scratch.Set(entry.GetName());
                scratch.ToLowerCase();

                signedHeaders.Append(scratch.GetText());
                canonical.Append(scratch.GetText());
                canonical.AppendChar(':');
                canonical.Append(entry.GetValue());
                canonical.AppendChar('\n');
            }

            canonical.AppendChar('\n');
            canonical.Append(signedHeaders.GetText());
        }

        /// <summary>
        /// Joins URI-encoded name=value pairs with '&amp;' in list order. '=' is written even for
        /// empty values, so a bare flag 'uploads' becomes 'uploads=', and an empty list leaves the
        /// query line empty.
        /// </summary>
        private void AppendCanonicalQuery(ObjectList queryParams, TextBuffer output)
        {
            for (int i = 0; i < queryParams.Count; i++)
            {
                NameValueEntry entry = (NameValueEntry)queryParams[i];

                if (i > 0)
                    output.AppendChar('&');

                AppendUriEncoded(entry.GetName(), output);
                output.AppendChar('=');
                AppendUriEncoded(entry.GetValue(), output);
            }
        }

        /// <summary>
        /// Flag table that AppendUriEncoded passes to AppendEncoded for query names and values.
        /// </summary>
        private readonly static bool[] UriSafeChars = new bool[] {
            false, false, false, false, false, false, false, false,
            false, false, false, false, false, true, true, false,
            true, true, true, true, true, true, true, true,
            true, true, false, false, false, false, false, false,

            false, true, true, true, true, true, true, true,
            true, true, true, true, true, true, true, true,
            true, true, true, true, true, true, true, true,
            true, true, true, false, false, false, false, true,

            false, true, true, true, true, true, true, true,
            true, true, true, true, true, true, true, true,
            true, true, true, true, true, true, true, true,
            true, true, true, false, false, false, true, false
        };

        /// <summary>
        /// Both formats come from one UTC instant, so x-amz-date and Date agree; amzDate is 16
        /// characters in the form yyyyMMdd'T'HHmmss'Z', and its first 8 are the scope date.
        /// </summary>
        private void FormatDates(TextBuffer httpDate, TextBuffer amzDate)
        {
            DateTimeValue now = (signingTime <= 0 ? new DateTimeValue() : new DateTimeValue(signingTime * 1000)).ToUtc();
            amzDate.Set(now.FormatWithZone("yyyyMMddTHHmmssZ"));
            httpDate.Set(now.FormatWithZone("ddd, dd MMM yyyy HH:mm:ss 'GMT'"));
        }

        private void SplitUrl(string url, TextBuffer host, TextBuffer path)
        {
            host.Set(url);

            path.Clear();

            int pos = host.IndexOfChar('?');
            if (pos >= 0)
                host.KeepRange(0, pos);

            pos = host.IndexOf("://");
            if (pos >= 0)
                host.RemoveFirst(pos + 3);

            pos = host.IndexOfChar('/');
            if (pos > 0)
            {
                if (pos < host.GetLength() - 1)
                {
                    path.Set(host.SubstringFrom(pos + 1));

                    if (!doubleEncodePath)
                        path.ReplaceAll("%2F", "/");

                    if (encodeAsterisk)
                        path.ReplaceAll("*", "%2A");
                }
                host.KeepRange(0, pos);
            }
        }

        /// <summary>
        /// Clears all profile fields and, for a non-empty name, fills them from the config and
        /// credentials files in configDir, or in .aws under the home directory when configDir is
        /// empty. Values read later overwrite earlier ones. Afterwards it requires either a
        /// complete SSO set or a consistent key pair, and throws otherwise.
        /// </summary>
        public async Task LoadProfileAsync(string profileName, string configDir)
        {
            try
            {
                ClearProfileFields();

                // An empty name is not an error; the fields simply stay cleared.
                if (SafeLength(profileName) == 0)
                    return;

                TextBuffer directory = new TextBuffer();

                if (SafeLength(configDir) > 0)
                {
                    directory.Set(configDir);
                    // Backslashes become '/' and a trailing '/' is ensured, so file names can be
                    // appended directly.
                    directory.ReplaceAll("\\", "/");

                    if (!directory.EndsWith("/"))
                        directory.AppendChar('/');
                }
                else
                {
                    // USERPROFILE on Windows and HOME elsewhere, with .aws/ appended after
                    // normalising the separators.
                    directory.Set(Environment.GetEnvironmentVariable(IsWindows() ? "USERPROFILE" : "HOME"));
                    directory.ReplaceAll("\\", "/");

                    if (!directory.EndsWith("/"))
                        directory.AppendChar('/');

                    directory.Append(".aws/");
                }

                // config is read before credentials, so a key present in both files ends up with
                // the credentials value.
                bool foundConfig = await ReadProfileSectionAsync(directory.GetText(), "config", profileName).ConfigureAwait(false);
                bool foundCredentials = await ReadProfileSectionAsync(directory.GetText(), "credentials", profileName).ConfigureAwait(false);
                // Captured before source_profile is followed, so an sso_session found only in the
                // source profile does not select the SSO checks below.
                bool bValid = ssoSession.Length > 0;

                // A missing or unreadable file makes ReadProfileSectionAsync return false, so this
                // throws only when neither file yields the section.
                if (!foundConfig && !foundCredentials)
                {
                    scratch.Format("Could not find information about the profile '%s' in the directory \"%s\".", new object[] {
                        profileName, directory.GetText() });
                    throw new MailException(202, scratch.GetText());
                }

                // If the profile assumes a role, read the keys from its source_profile.
                if (profileSourceProfile.GetLength() > 0 && profileRoleArn.GetLength() > 0 && !profileSourceProfile.EqualsText(profileName))
                {
                    // Runs only when both source_profile and role_arn are set and source_profile
                    // names a different profile. The source is read credentials first, then
                    // config, so its config values win over its credentials values and both
                    // overwrite the first profile's values.
                    foundCredentials = await ReadProfileSectionAsync(directory.GetText(), "credentials", profileSourceProfile.GetText()).ConfigureAwait(false);
                    foundConfig = await ReadProfileSectionAsync(directory.GetText(), "config", profileSourceProfile.GetText()).ConfigureAwait(false);

                    if (!foundCredentials && !foundConfig)
                    {
                        scratch.Format("Could not find information about the source_profile '%s'.", new object[] {
                            profileSourceProfile.GetText() });
                        throw new MailException(202, scratch.GetText());
                    }

                    // If source profile is sso-session
                    if (ssoSession.Length > 0 && ssoStartUrl.Length == 0)
                    {
                        // An empty sso_start_url here means the sso-session section was not picked
                        // up during the profile scan, so it is read directly through its
                        // '[sso-session <name>]' header.
                        bool readInSsoSession = await ReadProfileSectionAsync(directory.GetText(), "config", "sso-session " + ssoSession).ConfigureAwait(false);

                        if (!readInSsoSession)
                        {
                            throw new MailException(202, "Could not find information about the sso_session '" + ssoSession + "'.");
                        }
                    }
                }

                // if an SSO session is configured
                if (bValid)
                {
                    // All six SSO values must be present, and the first missing one decides the
                    // message.
                    if (ssoSession.Length == 0)
                    {
                        throw new MailException(202, "SSO Session not found");
                    }
                    else if (ssoAccountId.Length == 0)
                    {
                        throw new MailException(202, "SSO Account Id not found");
                    }
                    else if (ssoRoleName.Length == 0)
                    {
                        throw new MailException(202, "SSO Role Name not found");
                    }
                    else if (ssoStartUrl.Length == 0)
                    {
                        throw new MailException(202, "SSO Start URL not found");
                    }
                    else if (ssoRegion.Length == 0)
                    {
                        throw new MailException(202, "SSO Region not found");
                    }
                    else if (ssoScopes.Length == 0)
                    {
                        throw new MailException(202, "SSO Registration Scopes not found");
                    }
                }
                // Otherwise follow the regular AWS keys profile logic
                else
                {
                    // A non-SSO profile needs at least one of the four values, and its keys must
                    // come as a pair. Example: region alone passes; a secret without an access
                    // key, a token without an access key, or an access key without a secret
                    // throws.
                    bool hasElements = profileAccessKey.GetLength() > 0 || profileRegion.GetLength() > 0 || profileSecretKey.GetLength() > 0 || profileSessionToken.GetLength() > 0;
                    if (!hasElements)
                        throw new MailException(202, "The specified profile does not contain any supported elements.");

                    if (profileAccessKey.GetLength() == 0)
                    {
                        if (profileSecretKey.GetLength() > 0)
                            throw new MailException(MissingCredentialsError, "The specified profile contains a secret key, but is missing an access key.");

                        if (profileSessionToken.GetLength() > 0)
                            throw new MailException(MissingCredentialsError, "The specified profile contains a session token, but is missing an access key and secret key.");
                    }
                    else if (profileSecretKey.GetLength() == 0 && profileAccessKey.GetLength() > 0)
                    {
                        throw new MailException(MissingCredentialsError, "The specified profile contains an access key, but is missing a secret key.");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads one file and copies recognised keys from the section whose header matches
        /// profileName. A value is stored only when non-empty, so later reads overwrite but never
        /// blank a field. Returns false when the header is missing or is the last line, and on any
        /// exception including an unreadable file; otherwise it returns true even if no key
        /// matched.
        /// </summary>
        private async Task<bool> ReadProfileSectionAsync(string baseDir, string fileKind, string profileName)
        {
            try
            {
                bool isConfig = CompareIgnoreCase("config", fileKind) == 0;
                bool isSsoSession = profileName.StartsWith("sso-session ", StringComparison.Ordinal);


                TextBuffer path = new TextBuffer();
                TextBuffer line = new TextBuffer();
                StringList lines = new StringList();

                path.Set(baseDir);
                path.Append(fileKind);

                await ReadFileAsync(path.GetText(), line).ConfigureAwait(false);

                // Splits on CRLF when the file contains any, otherwise on LF; lines are trimmed,
                // empty ones are dropped and duplicates are kept.
                SplitLines(line.GetText(), line.Contains("\r\n") ? "\r\n" : "\n", lines, true, false, true);

                // Header to look for: '[sso-session x]' as given, '[profile x]' in config for any
                // name but default, and '[x]' otherwise. Example: config with dev gives '[profile
                // dev]', config with default gives '[default]', credentials with dev gives
                // '[dev]'.
                if (isSsoSession)
                    line.Format("[%s]", new object[] {
                        profileName });
                else
                    line.Format("[%s%s]", new object[] {
                        isConfig && CompareIgnoreCase("default", profileName) != 0 ? "profile " : "",
                        profileName });

                // Lines were trimmed, so the header must equal a whole line apart from surrounding
                // whitespace.
                int start = lines.IndexOf(line.GetText());
                if (start < 0 || start == lines.GetCount() - 1)
                    return false;

                start++;
                // sessionStart limits sso_start_url, sso_region and sso_registration_scopes to
                // lines after an sso-session header. Inside an sso-session section every line
                // qualifies; otherwise none does until the matching header is reached.
                int sessionStart = isSsoSession ? start - 1 : lines.GetCount();

                for (int i = start; i < lines.GetCount(); i++)
                {
                    line.Set(lines.Get(i));

                    // Keys are matched by prefix in this order, so a line is taken by the first
                    // test whose name it starts with; region is read only from config files.
                    if (line.StartsWith("aws_access_key_id"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            profileAccessKey.Set(line.GetText());
                    }
                    else if (line.StartsWith("aws_secret_access_key"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            profileSecretKey.Set(line.GetText());
                    }
                    else if (line.StartsWith("aws_session_token"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            profileSessionToken.Set(line.GetText());
                    }
                    else if (isConfig && line.StartsWith("region"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            profileRegion.Set(line.GetText());
                    }
                    else if (line.StartsWith("role_arn"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            profileRoleArn.Set(line.GetText());
                    }
                    else if (line.StartsWith("source_profile"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            profileSourceProfile.Set(line.GetText());
                    }
                    else if (line.StartsWith("sso_session"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            ssoSession = line.GetText();
                    }
                    else if (line.StartsWith("sso_role_name"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            ssoRoleName = line.GetText();
                    }
                    else if (line.StartsWith("sso_account_id"))
                    {
                        ExtractValue(line);
                        if (line.GetLength() > 0)
                            ssoAccountId = line.GetText();
                    }
                    else
                    {
                        // if found the desired sso-session
                        if (ssoSession.Length > 0)
                        {
                            // If the line is the header of this profile's sso-session, quoted or
                            // not, the scan continues into that section instead of stopping at it.
                            if (line.EqualsText("[sso-session '" + ssoSession + "']") || line.EqualsText("[sso-session " + ssoSession + "]"))
                            {
                                sessionStart = i;
                                continue;
                            }
                        }

                        // These keys belong to sso-session sections and are accepted only after
                        // sessionStart.
                        if (i > sessionStart && line.StartsWith("sso_start_url"))
                        {
                            ExtractValue(line);
                            if (line.GetLength() > 0)
                                ssoStartUrl = line.GetText();
                        }
                        else if (i > sessionStart && line.StartsWith("sso_region"))
                        {
                            ExtractValue(line);
                            if (line.GetLength() > 0)
                                ssoRegion = line.GetText();
                        }
                        else if (i > sessionStart && line.StartsWith("sso_registration_scopes"))
                        {
                            ExtractValue(line);
                            if (line.GetLength() > 0)
                                ssoScopes = line.GetText();
                        }
                        else if (line.StartsWith("["))
                        {
                            // Any other section header ends the profile.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends the file's bytes to output in reads of up to 1048576 bytes. An IOException
        /// becomes a MailException naming the file, other exceptions pass through, and the reader
        /// is closed with close errors ignored.
        /// </summary>
        private async static Task ReadFileAsync(string filePath, TextBuffer output)
        {
            FileReadAdapter reader = null;
            try
            {
                reader = new FileReadAdapter(filePath);
                byte[] buffer = new byte[1048576];
                int read = 0;

                while ((read = await reader.ReadAsync(buffer).ConfigureAwait(false)) > 0)
                {
                    output.AppendBytes(buffer, read);
                }

                buffer = null;
            }
            catch (System.IO.IOException ex)
            {
                throw new MailException(611, "Failed to read data from file '" + filePath + "': " + MailException.GetMessage(ex));
            }
            finally
            {
                try
                {
                    reader?.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Splits text on separator into lines, optionally trimming them and dropping empty or
        /// duplicate lines. When SafeLength reports zero it returns before lines is cleared, so
        /// lines keeps what it held.
        /// </summary>
        private void SplitLines(string text, string separator, StringList lines, bool trim, bool keepEmpty, bool allowDuplicates)
        {
            if (SafeLength(text) == 0)
                return;

            DottedNameTokenizer tokenizer = new DottedNameTokenizer(text, separator, false);
            tokenizer.SetSkipEmpty(!keepEmpty);

            lines.Clear();
            TextBuffer line = new TextBuffer();

            while (tokenizer.HasMoreTokens())
            {
                line.Set(tokenizer.NextToken());

                if (trim)
                {
                    line.TrimWhitespace();
                    if (!keepEmpty && line.GetLength() == 0)
                        continue;
                }

                // With allowDuplicates false, a repeat of an already stored line is skipped; both
                // callers here pass true.
                if (allowDuplicates || lines.IndexOf(line.GetText()) < 0)
                    lines.Add(line.GetText());
            }
        }

        /// <summary>
        /// Keeps the trimmed text after the first '=', or clears the line when there is no '=' or
        /// it is the last character. Example: 'region = eu' gives 'eu', 'token=ab==' gives 'ab==',
        /// and 'key=' gives an empty line.
        /// </summary>
        private static void ExtractValue(TextBuffer line)
        {
            line.Trim();

            int pos = line.IndexOfChar('=');
            if (pos < 0 || pos == (line.GetLength() - 1))
            {
                line.Clear();
                return;
            }

            pos++;
            line.RemoveFirst(pos);
            line.Trim();
        }

        /// <summary>
        /// Appends every section of config and credentials to result as a flat list: per section an
        /// empty string, the section name, then key, value pairs. Same-named profiles in both files
        /// merge case-insensitively, and each sso-session's keys join the first profile whose
        /// sso_session names it. A file that cannot be read is skipped.
        /// </summary>
        public async Task LoadConfigFilesAsync(string configDirectory, StringList result)
        {
            TextBuffer directory = new TextBuffer();

            if (SafeLength(configDirectory) == 0)
            {
                directory.Set(Environment.GetEnvironmentVariable(IsWindows() ? "USERPROFILE" : "HOME"));
                directory.ReplaceAll("\\", "/");

                if (!directory.EndsWith("/"))
                    directory.AppendChar('/');

                directory.Append(".aws/");
            }
            else
            {
                // A given directory is used as is here; separators and the trailing '/' are
                // normalised per file below.
                directory.Set(configDirectory);
            }

            StringList fileNames = new StringList();

            fileNames.Add("config");
            fileNames.Add("credentials");

            ObjectList sections = new ObjectList();
            StringList section = null;
            TextBuffer path = new TextBuffer();
            TextBuffer text = new TextBuffer();
            StringList lines = new StringList();
            TextBuffer line = new TextBuffer();

            for (int fileIndex = 0; fileIndex < fileNames.GetCount(); fileIndex++)
            {
                try
                {
                    path.Set(directory.GetText());
                    path.ReplaceAll("\\", "/");

                    if (!path.EndsWith("/"))
                        path.AppendChar('/');

                    path.Append(fileNames.Get(fileIndex));

                    text.Clear();
                    // text is cleared before each read because ReadFileAsync appends rather than
                    // replaces.
                    await AwsRequestSigner.ReadFileAsync(path.GetText(), text).ConfigureAwait(false);

                    SplitLines(text.GetText(), text.Contains("\r\n") ? "\r\n" : "\n", lines, true, false, true);

                    for (int lineIndex = 0; lineIndex < lines.GetCount(); lineIndex++)
                    {
                        line.Set(lines.Get(lineIndex));

                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            bool isSsoSession = false;
                            // '[profile x]' gives x (9 leading characters and the ']' dropped),
                            // '[sso-session x]' gives x, and any other '[x]' gives x. The text
                            // buffer is reused for the name because the file's lines were already
                            // split out.
                            if (line.StartsWith("[profile "))
                                text.SetLeft(line.SubstringFrom(9), line.GetLength() - 10);
                            else if (line.StartsWith("[sso-session ") && line.EndsWith("]"))
                            {
                                //find session
                                text.SetLeft(line.SubstringFrom(13), line.GetLength() - 14);
                                // Single quotes are removed from each end independently, so a lone
                                // leading or trailing quote is dropped too.
                                if (text.StartsWith("'"))
                                {
                                    text.RemoveFirst(1);
                                }
                                if (text.EndsWith("'"))
                                {
                                    text.KeepRange(0, text.GetLength() - 1);
                                }

                                isSsoSession = true;
                            }
                            else
                                text.SetLeft(line.SubstringFrom(1), line.GetLength() - 2);

                            section = null;

                            // find profile or session
                            if (isSsoSession)
                            {
                                // Only a profile's first sso_session key is checked, since keys
                                // sit at even indexes from 2. An sso-session with no matching
                                // profile leaves section null, so its lines are discarded until
                                // the next header.
                                for (int sectionIndex = 0; sectionIndex < sections.Count; sectionIndex++)
                                {
                                    for (int keyIndex = 2; keyIndex < ((StringList)sections[sectionIndex]).GetCount(); keyIndex += 2)
                                    {
                                        if (((StringList)sections[sectionIndex]).Get(keyIndex).Equals("sso_session")) //means that this profile uses sso
                                        {
                                            if (CompareIgnoreCase(((StringList)sections[sectionIndex]).Get(keyIndex + 1), text.GetText()) != 0)
                                            {
                                                break;
                                            }

                                            section = (StringList)sections[sectionIndex];
                                            break;
                                        }
                                    }

                                    if (section != null)
                                        break;
                                }
                            }
                            else
                            { //get or create the profile

                                // Index 1 holds the section name, so a new section starts with an
                                // empty string followed by the name.
                                for (int sectionIndex = 0; sectionIndex < sections.Count; sectionIndex++)
                                {
                                    if (CompareIgnoreCase(((StringList)sections[sectionIndex]).Get(1), text.GetText()) == 0)
                                    {
                                        section = (StringList)sections[sectionIndex];
                                        break;
                                    }
                                }

                                if (section == null)
                                {
                                    section = new StringList();
                                    section.Add("");
                                    section.Add(text.GetText());
                                    sections.Add(section);
                                }
                            }
                        }
                        else if (section != null)
                        {
                            // Key lines split at the first '=', and pos > 0 requires a non-empty
                            // name; both parts are whitespace-trimmed, and lines are ignored while
                            // section is null.
                            int pos = line.IndexOfChar('=');

                            if (pos > 0)
                            {
                                text.SetLeft(line.GetText(), pos);
                                text.TrimWhitespace();
                                section.Add(text.GetText());

                                text.Set(line.SubstringFrom(pos + 1));
                                text.TrimWhitespace();
                                section.Add(text.GetText());
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            for (int sectionIndex = 0; sectionIndex < sections.Count; sectionIndex++)
            {
                // Sections are emitted in first-seen order, config sections first. IndexOf
                // searches names and values alike, so a value equal to one of these key names also
                // counts.
                section = (StringList)sections[sectionIndex];

                //skip sso profiles that lack a region or start url
                if (section.IndexOf("sso_session") > 0 && (section.IndexOf("sso_region") < 0 || section.IndexOf("sso_start_url") < 0))
                    continue;

                for (int itemIndex = 0; itemIndex < section.GetCount(); itemIndex++)
                    result.Add(section.Get(itemIndex));
            }
        }

        /// <summary>
        /// Encodes one query name or value with the UriSafeChars table and appends it to output.
        /// </summary>
        protected internal static void AppendUriEncoded(string value, TextBuffer output)
        {
            output.AppendEncoded(value, UriSafeChars, "");
        }

        /// <summary>
        /// Appends a new entry without checking for an existing one of the same name, so signing
        /// the same list twice adds the entries twice.
        /// </summary>
        private static void AddEntry(ObjectList list, string name, string value)
        {
            NameValueEntry entry = new NameValueEntry();
            entry.SetName(name);
            entry.SetValue(value);
            list.Add(entry);
        }

        /// <summary>
        /// Base64-encodes the bytes StringUtil.EncodeLabel gives for the text, and stores the
        /// result read back as ISO-8859-1 text.
        /// </summary>
        public static void EncodeBase64(TextBuffer input, TextBuffer output)
        {
            byte[] encoded = Base64Armor.Encode(StringUtil.EncodeLabel(input.GetText()));
            output.Set(StringUtil.DecodeBytes(encoded, "ISO-8859-1"));
        }

        /// <summary>
        /// Hex-encodes the bytes of the text and stores the ASCII result; SignRequest uses it for
        /// both the canonical hash and the final signature.
        /// </summary>
        public static void EncodeHexAscii(TextBuffer input, TextBuffer output)
        {
            byte[] encoded = Base64Armor.EncodeHex(StringUtil.EncodeLabel(input.GetText()), false);
            output.Set(StringUtil.DecodeBytes(encoded, "US-ASCII"));
        }

        /// <summary>
        /// Hex form of the SHA-256 digest of input's text, which SignRequest puts in its string to
        /// sign.
        /// </summary>
        public static void HashSha256Hex(TextBuffer input, TextBuffer output)
        {
            TextBuffer hash = new TextBuffer();
            ComputeSha256(input, hash);
            EncodeHexAscii(hash, output);
        }

        /// <summary>
        /// Stores the raw SHA-256 digest in output; a provider failure becomes a MailException with
        /// InternalError, so the Empty starting value is never stored.
        /// </summary>
        public static void ComputeSha256(TextBuffer input, TextBuffer output)
        {
            byte[] data = StringUtil.EncodeLabel(input.GetText());
            byte[] hash = LicenseChecker.Empty;
            try
            {
                hash = CryptoProvider.ComputeHash("sha-256", data);
            }
            catch (Exception ex)
            {
                throw new MailException(InternalError, "Error when hashing data with hash method 'sha-256'. Error message: " +
                    MailException.GetMessage(ex));
            }

            output.SetRawBytes(hash);
        }

        /// <summary>
        /// HMAC-SHA256 of data's bytes under key's bytes. The digest is stored in output as text,
        /// so SignRequest can move it through GetBytes and SetBytes into the next round's key.
        /// </summary>
        private static void ComputeHmacSha256(TextBuffer key, string data, TextBuffer output)
        {
            TextBuffer message = new TextBuffer();
            message.Set(data);

            TextBuffer result = new TextBuffer();
            try
            {
                result.Set(StringUtil.BytesToString(CryptoProvider.ComputeHmac("HMACSHA256", key.GetBytes(), message.GetBytes())));
            }
            catch (Exception ex)
            {
                throw new MailException(InternalError, "Cryptographic packages not available, unable to compute HMAC. Error message: " + MailException.GetMessage(ex));
            }

            output.SetLeft(result.GetText(), result.GetLength());
        }

        /// <summary>
        /// Stable in-place bubble sort by NameValueEntry.CompareWith that moves smaller entries
        /// toward the front and stops after a pass with no swaps; equal entries keep their order,
        /// and lists of 0 or 1 entries return at once.
        /// </summary>
        private static void SortEntries(ObjectList list, bool ignoreCase)
        {
            int count = list.Count;
            if (count <= 1)
                return;

            bool swapped = false;

            for (int pass = 0; pass < count - 1; pass++)
            {
                swapped = false;

                for (int i = count - 1; i > pass; i--)
                {
                    if (((NameValueEntry)list[i - 1]).CompareWith((NameValueEntry)list[i], ignoreCase) > 0)
                    {
                        NameValueEntry entry = (NameValueEntry)list[i];
                        list.RemoveAt(i);
                        list.InsertAt(entry, i - 1);
                        swapped = true;
                    }
                }

                if (!swapped)
                    return;
            }
        }

        /// <summary>
        /// Time handed to FormatDates, where zero or less means now.
        /// </summary>
        private long signingTime;
        private int expiresSeconds;
        private bool encodeAsterisk;
        private bool doubleEncodePath;

        /// <summary>
        /// Keys set by SetCredentials and checked for emptiness before every signing.
        /// </summary>
        private TextBuffer accessKey = new TextBuffer(); // AccessKey
        /// <summary>
        /// Last SignRequest results, readable through GetCanonicalRequest and GetStringToSign.
        /// </summary>
        private TextBuffer canonicalRequest = new TextBuffer();
        private TextBuffer secretKey = new TextBuffer(); // SecretKey
        private TextBuffer serviceName = new TextBuffer(); // Service
        private TextBuffer stringToSign = new TextBuffer();
        /// <summary>
        /// Profile values filled only by ReadProfileSectionAsync and emptied by ClearProfileFields.
        /// </summary>
        private TextBuffer profileAccessKey = new TextBuffer(); // AWS_ACCESS_KEY_ID
        private TextBuffer profileRegion = new TextBuffer(); // REGION
        private TextBuffer profileSecretKey = new TextBuffer(); // AWS_SECRET_ACCESS_KEY
        private TextBuffer profileSessionToken = new TextBuffer(); // AWS_SESSION_TOKEN
        private TextBuffer profileRoleArn = new TextBuffer(); // ROLE_ARN
        private TextBuffer profileSourceProfile = new TextBuffer(); // SOURCE_PROFILE

        /// <summary>
        /// SSO values from the profile or its sso-session section; they start as empty strings,
        /// never null, because the code tests them by Length.
        /// </summary>
        private string ssoSession = "";
        private string ssoRoleName = "";
        private string ssoAccountId = "";
        private string ssoStartUrl = "";
        private string ssoRegion = "";
        private string ssoScopes = "";

        /// <summary>
        /// Shared work buffer used by signing and profile loading alike; its contents hold only
        /// until the next call that uses it.
        /// </summary>
        private TextBuffer scratch = new TextBuffer();
    }
}

/*
 * Registers an OIDC client against a regional amazonaws.com endpoint when the stored client secret
 * has lapsed, then runs an authorization exchange through a loopback listener to collect access
 * and refresh tokens. The same partial class also sends one part of a multipart upload body,
 * completes an upload by its id, queues name/value tag entries and forwards a request with the
 * stored headers.
 */
using System.Threading.Tasks;

namespace FtpClient
{
    internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo
    {
        internal async Task RegisterClientAsync(string clientName)
        {
            // Checks run in order: client name, then the value used as the region, then the
            // scopes. Each empty value throws OAuthException with code 202 before any network work
            // starts.
            if (clientName.Length == 0)
            {
                throw new OAuthException(202, "ClientName can not be empty");
            }
            if (this.ssoConfig._1qD().Length == 0)
            {
                throw new OAuthException(202, "Region not found");
            }
            if (this.ssoConfig._JBI().Length == 0)
            {
                throw new OAuthException(202, "SSO Registration Scopes not found");
            }
            this.oidcClient = new OAuthClient(null, new object());
            this.oidcClient._dSb("127.0.0.1");
            this.oidcClient._6oF(this._Lld);
            this.oidcClient._gle(this._9Zd);
            this.oidcClient._vse(this._VOC);
            // A StoredCertificate is attached only when both _fZc and _sni are non-empty.
            if ((this._fZc.Length > 0) && (this._sni.Length > 0))
            {
                this.oidcClient._u7F(new StoredCertificate(this._OGd, this._fZc, this._OTE, this._sni));
            }
            await this.oidcClient._vBd();
            this.redirectUri = ((this._9Zd ? "https" : "http") + "://" + "127.0.0.1" + ":") + this.oidcClient._3z().ToString();
            // Registration runs only when the clock value exceeds clientSecretExpiresAt; otherwise
            // the stored clientId and clientSecret are reused. The stored value is the response
            // value times 1000, so a response of 5000 becomes 5000000.
            if (FtpLogging.Clock._6eB() > this.clientSecretExpiresAt)
            {
                BodyBuilder registerRequest = new BodyBuilder();
                BodyBuilder bodyBuilder = new BodyBuilder();
                // The %s placeholder receives the region value.
                registerRequest._Sef("https://oidc.%s.amazonaws.com/client/register", this.ssoConfig._1qD());
                JsonHttpClient client = new JsonHttpClient(null, new object());
                await client._MPD();
                await client._Tvi("clientName", clientName, 2);
                await client._Tvi("clientType", "public", 2);
                await client._Tvi("issuerUrl", this.ssoConfig._bVH(), 2);
                // The body gets three arrays: redirectUris with the single loopback URI,
                // grantTypes with authorization_code and refresh_token, and scopes with one entry
                // that holds the whole scopes string.
                await client._ULC("redirectUris");
                await client._JWF();
                await client._jMD(this.redirectUri, 2);
                await client._92b();
                await client._ULC("grantTypes");
                await client._JWF();
                await client._jMD("authorization_code", 2);
                await client._jMD("refresh_token", 2);
                await client._92b();
                await client._ULC("scopes");
                await client._JWF();
                await client._jMD(this.ssoConfig._JBI(), 2);
                await client._92b();
                await client._Geg();
                bodyBuilder._ucc(client._MQh());
                // The serialized JSON is posted as application/json. A fresh JsonHttpClient then
                // parses the response text and walks the children of the /json node.
                SecretRedactingLogger httpClient = new SecretRedactingLogger(this);
                httpClient._8sf("application/json");
                await httpClient._0WF(new FtpLogging.FileReader2(bodyBuilder._7CD(), 0, bodyBuilder._hrb()));
                await httpClient._S1h(registerRequest._B2i());
                client = new JsonHttpClient(null, new object());
                client._Ajh(true);
                client._1Mb(3);
                client._xtF(StringUtil._dQC(httpClient._xWE()));
                await client._o1g();
                client._tYD("/json");
                for (JsonNode node = client._Jng()._Vae(); node != null; node = node._uhA())
                {
                    string nodeName = node._tHB();
                    // Keys other than these three are ignored. A key that is missing leaves the
                    // earlier value in place.
                    if (nodeName.Equals("clientId"))
                    {
                        this.clientId = node._Q6();
                    }
                    else if (nodeName.Equals("clientSecret"))
                    {
                        this.clientSecret = node._Q6();
                    }
                    else if (nodeName.Equals("clientSecretExpiresAt"))
                    {
                        this.clientSecretExpiresAt = StringUtil._ze(node._Q6()) * 1000L;
                    }
                }
                // The access token is cleared after a new registration.
                this.accessToken = "";
                registerRequest = null;
                bodyBuilder = null;
                client = null;
                httpClient = null;
            }
            // The authorization exchange uses the current credentials and the regional authorize
            // and token endpoints. oidcClient is cleared afterwards, so the next call builds a new
            // one.
            this._T1F();
            this.oidcClient._Lkh(this.clientId);
            this.oidcClient._gmi(this.clientSecret);
            this.oidcClient._IGe(0);
            this.oidcClient._URH("https://oidc." + this.ssoConfig._1qD() + ".amazonaws.com/authorize");
            this.oidcClient._v2b("https://oidc." + this.ssoConfig._1qD() + ".amazonaws.com/token");
            this.oidcClient._wkG(2);
            this.oidcClient._zpd(StringUtil._dri(StringUtil._aAB(this.redirectUri)));
            await this.oidcClient._O4B();
            this.accessTokenResult = this.oidcClient._0ZE();
            this.refreshToken = this.oidcClient._Gni();
            this.oidcClient = null;
        }

        internal async Task UploadBodyAsync(string uploadId, int partNumber, byte[] bodyBuffer, int bodyLength, bool isLastPart)
        {
            // Zero or a negative length means the whole buffer, so the else branch below runs only
            // for an empty buffer.
            if (bodyLength <= 0)
            {
                bodyLength = bodyBuffer.Length;
            }
            try
            {
                BodyBuilder writer = new BodyBuilder();
                // The query string goes into writer before hashing. The same writer string then
                // feeds both ExecuteRequest and BaseSetPath, and the hash covers only the first
                // bodyLength bytes.
                this.CopyHeaders(false);
                this.ParseQueryString(uploadId, writer);
                this.ComputeContentHash(bodyBuffer, bodyLength);
                await this.FinalizeRequestAsync();
                this.ExecuteRequest(partNumber, writer._B2i());
                this.BuildHeaderBlock();
                this.BaseSetPath(writer._B2i());
                if (bodyLength > 0)
                {
                    await this._0WF(new FtpLogging.FileReader2(bodyBuffer, 0, bodyLength));
                }
                else
                    this._2cH(Defaults._fJg);
                await this._f0D(partNumber, isLastPart);
            }
            finally
            {
                // _88B and ResetState run even when a step above throws. _UWd is skipped once the
                // object is disposed.
                if (!this.disposed){
                    this._UWd();
                }
                this._88B();
                this.ResetState();
            }
        }

        internal async Task CompleteUploadAsync(string uploadId, string key)
        {
            this._vFI();
            // An empty uploadId is rejected with this message. The path is built from
            // endpointDomain and the key, and uploadId is added as the UploadId parameter.
            this._wJh(uploadId, "UploadId must be specified when calling this method.");
            BodyBuilder path = new BodyBuilder();
            this._WDg(this.endpointDomain._B2i(), key, path);
            this._hKc(UploadIdParamName, uploadId);
            await this._s5g(path._B2i(), 6, "");
        }

        internal async Task AddNameAsync(string name, string value)
        {
            // Entries are appended without any duplicate check. Nothing is awaited, so the task
            // completes synchronously.
            this._wJh(name, "Name must be specified when calling this method.");
            TagEntry entry = new TagEntry();
            entry._0cb(name);
            entry._BXf(value);
            this.names.Add((object)(entry));
        }

        internal async Task SendRequestAsync(string method, string path)
        {
            // The shared requestHeaders are passed along with false, and the task completes
            // synchronously.
            this._0Bi(this.requestHeaders, method, path, false);
        }
    }
}

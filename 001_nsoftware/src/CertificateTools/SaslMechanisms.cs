using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Asn1Support;

namespace CertificateTools
{
    // The SASL client mechanisms of the mail and directory clients: PLAIN (RFC 4616), XOAUTH2 and
    // DIGEST-MD5 (RFC 2831). The mode is the encoding of the result (1 = base64; -1 = none), as
    // StringUtil.Encode takes it.

    internal class PlainAuthHelper
    {
        private int mode = -1;

        public void SetMode(int value) { mode = value; }
        public void _AmD(int value) { SetMode(value); }

        /// <summary>authorizationId NUL user NUL password, encoded on one line.</summary>
        public string BuildResponse(string user, string password, string authorizationId)
        {
            string credentials = authorizationId + "\0" + user + "\0" + password;
            if (mode != -1)
            {
                credentials = StringUtil.Encode(mode, credentials).Replace("\r", "").Replace("\n", "");
            }
            return credentials;
        }
        public string GetResponse(string user, string password, string authorizationId) { return BuildResponse(user, password, authorizationId); }
        public string _qRA(string user, string password, string authorizationId) { return BuildResponse(user, password, authorizationId); }
    }

    internal class XOAuth2Helper
    {
        private int mode = -1;

        public void SetMode(int value) { mode = value; }
        public void _AmD(int value) { SetMode(value); }

        /// <summary>"user=…^Aauth=Bearer …^A^A" (the password argument is not used).</summary>
        public string BuildResponse(string user, string password, string token)
        {
            if (!token.StartsWith("Bearer ", StringComparison.Ordinal))
            {
                token = "Bearer " + token;
            }
            string credentials = "user=" + user + "\u0001auth=" + token + "\u0001\u0001";
            if (mode != -1)
            {
                credentials = StringUtil.BytesToString(StringUtil.Base64Encode(Encoding.UTF8.GetBytes(credentials), false));
            }
            return credentials;
        }
        public string GetResponse(string user, string password, string token) { return BuildResponse(user, password, token); }
        public string _qRA(string user, string password, string token) { return BuildResponse(user, password, token); }
    }

    /// <summary>
    /// DIGEST-MD5: the first challenge gives realm, nonce, qop, charset and algorithm; the response
    /// carries the MD5 digest over user:realm:password (md5-sess adds nonce, cnonce and authzid);
    /// the second challenge only carries the server's rspauth.
    /// </summary>
    internal class DigestMd5SaslClient
    {
        private int mode = -1;
        private int step = 1;
        private string digestUri = "";
        private string realm = "", nonce = "", qop = "", cnonce = "", serverAuth = "";
        private string algorithm = "md5-sess";
        private string charset = "utf-8";
        private int nonceCount = 1;

        public void SetMode(int value) { mode = value; }
        public void _AmD(int value) { SetMode(value); }
        public void SetDigestUri(string value) { digestUri = value; }
        public void _tAc(string value) { SetDigestUri(value); }
        public string GetServerAuth() { return serverAuth; }

        public void SetChallenge(string challenge)
        {
            if (challenge == null || challenge.Length == 0)
            {
                return;
            }
            if (mode != -1)
            {
                challenge = Encoding.UTF8.GetString(StringUtil.Decode(mode, Encoding.ASCII.GetBytes(challenge)));
            }
            ObjectList values = NameValuePair.ParseDelimited(challenge, ',');
            if (step == 1)
            {
                string value = NameValuePair.FindValue(values, "charset");
                if (value.Length > 0) charset = value;
                value = NameValuePair.FindValue(values, "algorithm");
                if (value.Length > 0) algorithm = value;
                realm = NameValuePair.FindValue(values, "realm");
                nonce = NameValuePair.FindValue(values, "nonce");
                // The first "auth" offered is taken; no integrity or confidentiality layer is used.
                qop = "auth";
                byte[] random = new byte[16];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(random);
                }
                cnonce = Convert.ToBase64String(random);
                nonceCount = 1;
            }
            else if (step == 2)
            {
                serverAuth = NameValuePair.FindValue(values, "rspauth");
            }
            step++;
        }
        public void _Hrg(string challenge) { SetChallenge(challenge); }

        public string GetResponse(string user, string password, string authorizationId)
        {
            Encoding text = charset.Equals("utf-8", StringComparison.OrdinalIgnoreCase) ? Encoding.UTF8 : Encoding.GetEncoding("ISO-8859-1");
            string count = (nonceCount++).ToString("x8", CultureInfo.InvariantCulture);
            byte[] a1 = Md5(text.GetBytes(user + ":" + realm + ":" + password));
            if (algorithm.Equals("md5-sess", StringComparison.OrdinalIgnoreCase))
            {
                string tail = ":" + nonce + ":" + cnonce + (StringUtil.IsNullOrEmpty(authorizationId) ? "" : ":" + authorizationId);
                a1 = Concat(a1, text.GetBytes(tail));
            }
            string a2 = "AUTHENTICATE:" + digestUri;
            string response = Hex(Md5(Encoding.ASCII.GetBytes(Hex(Md5(a1)) + ":" + nonce + ":" + count + ":" + cnonce + ":" + qop + ":" + Hex(Md5(text.GetBytes(a2))))));

            StringBuilder sb = new StringBuilder();
            if (charset.Equals("utf-8", StringComparison.OrdinalIgnoreCase)) sb.Append("charset=utf-8,");
            sb.Append("username=\"").Append(user).Append("\"");
            if (realm.Length > 0) sb.Append(",realm=\"").Append(realm).Append("\"");
            sb.Append(",nonce=\"").Append(nonce).Append("\",nc=").Append(count);
            sb.Append(",cnonce=\"").Append(cnonce).Append("\",digest-uri=\"").Append(digestUri).Append("\"");
            sb.Append(",response=").Append(response).Append(",qop=").Append(qop);
            if (!StringUtil.IsNullOrEmpty(authorizationId)) sb.Append(",authzid=\"").Append(authorizationId).Append("\"");
            string result = sb.ToString();
            if (mode != -1)
            {
                result = StringUtil.BytesToString(StringUtil.Transform(mode, text.GetBytes(result))).Replace("\r", "").Replace("\n", "");
            }
            return result;
        }
        public string BuildResponse(string user, string password, string authorizationId) { return GetResponse(user, password, authorizationId); }
        public string _qRA(string user, string password, string authorizationId) { return GetResponse(user, password, authorizationId); }

        /// <summary>The reply to the server's rspauth challenge: no data.</summary>
        public string _khd() { return null; }

        private static byte[] Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create()) return md5.ComputeHash(data);
        }

        private static string Hex(byte[] data)
        {
            return StringUtil.ToHex(data).ToLowerInvariant();
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] r = new byte[a.Length + b.Length];
            Array.Copy(a, r, a.Length);
            Array.Copy(b, 0, r, a.Length, b.Length);
            return r;
        }
    }
}

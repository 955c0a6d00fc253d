/*
 * Builds login credential strings for three authentication schemes. All three share a base that
 * holds a cipher-type code, where -1 means no encoding. Two builders are single-step: one joins
 * authorization id, user and password with NUL separators, and one wraps a bearer token in
 * user=/auth= fields. The digest builder needs ProcessChallenge to run first, so it can capture
 * realm, nonce, qop and algorithm and create a client nonce. BuildCredentials then hashes those
 * values into a response field. A second ProcessChallenge reads the server's rspauth value, and
 * all encoding goes through one static codec that is locked around every use.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using Common;

namespace TlsHandshake {
    internal abstract class AuthenticatorBase {
        /// <summary>
        /// Holds the format code that BuildCredentials passes to the encoders. The value -1 leaves
        /// the output as plain text.
        /// </summary>
        protected internal int CipherType = -1;

        protected AuthenticatorBase() {
        }

        public abstract string BuildCredentials(string user, string password, string authorizationId);

        public int GetCipherType() {
            return CipherType;
        }

        public void SetCipherType(int cipherType) {
            CipherType = cipherType;
        }
    }

    internal class PlaibribeMexator : AuthenticatorBase {
        public PlaibribeMexator() {
        }

        public override string BuildCredentials(string user, string password, string authorizationId) {
            // The three fields are separated by NUL characters. A null authorizationId
            // concatenates as an empty string, so the result then starts with a NUL.
            string credentials = authorizationId + "\0" + user + "\0" + password;
            if (CipherType != -1) {
                credentials = StringUtil.Encode(CipherType, credentials);
                // For cipher type 1, carriage returns and line feeds are stripped from the encoded
                // text so the credentials stay on a single line.
                if (CipherType == 1) {
                    credentials = credentials.Replace("\r", "").Replace("\n", "");
                }
            }

            return credentials;
        }
    }

    internal class BearerAuthenticator : AuthenticatorBase {
        public BearerAuthenticator() {
        }

        public override string BuildCredentials(string user, string password, string token) {
            // The ordinal prefix check keeps the prefix from being added twice. For example, "abc"
            // becomes "Bearer abc", while "Bearer abc" is left unchanged. Here the third parameter
            // carries the token, not an authorization id.
            if (!token.StartsWith("Bearer ", StringComparison.Ordinal)) {
                token = "Bearer " + token;
            }

            string credentials = "user=" + user + "\u0001auth=" + token + "\u0001\u0001";
            if (CipherType != -1) {
                // Any value other than -1 selects the same encoding, because CipherType itself is
                // not passed to the encoder here.
                credentials = StringUtil.BytesToString(StringUtil.Base64Encode(StringUtil.EncodeLabel(credentials), false));
            }

            return credentials;
        }
    }

    internal class DigestAuthenticator2 : AuthenticatorBase {
        public const int SealMode = 1;
        public const int OpenMode = 2;

        private static byte[] Colon;
        /// <summary>
        /// This codec is shared by every instance, so each encode or decode holds its lock for the
        /// whole set-format, set-input, set-action, get-output sequence. Without the lock, another
        /// thread could change the format between those calls.
        /// </summary>
        private static Base64Armor Codec;

        /// <summary>
        /// Counts processed challenges. Step 1 reads the challenge parameters and step 2 reads
        /// rspauth. Later challenges are ignored, but the counter still increments.
        /// </summary>
        private int step = 1;
        private string httpMethod = "AUTHENTICATE";
        private string digestUri = "";
        private string realm = "";
        private string nonce = "";
        private string opaque = "";
        private string algorithm = "MD5";
        private string qop = "";
        private string cnonce = "";
        private string charset = "utf-8";
        private int nonceCount = 1;
        private string entityBodyHash = "00000000000000000000000000000000";
        private string serverAuth = "";

        static DigestAuthenticator2() {
            Colon = new byte[] { 58 };
            Codec = new Base64Armor(null, new object());
            Codec.SetStrict(false);
        }

        public DigestAuthenticator2() {
        }

        private static string DecodeText(int format, string text, string encoding) {
            byte[] data = StringUtil.GetBytes(text, encoding);
            return DecodeBytesToText(format, data, encoding);
        }

        private static string DecodeBytesToText(int format, byte[] data, string encoding) {
            data = DecodeBytes(format, data);
            return StringUtil.GetString(data, encoding);
        }

        private static byte[] DecodeBytes(int format, byte[] data) {
            lock (Codec) {
                Codec.SetFormat(format);
                Codec.SetEncodedInput(data);
                Codec.SetAction(1);
                return Codec.GetDecodedOutput();
            }
        }

        private static string EncodeBytesToText(int format, byte[] data, string encoding) {
            data = EncodeBytes(format, data);
            return StringUtil.GetString(data, encoding);
        }

        private static byte[] EncodeBytes(int format, byte[] data) {
            lock (Codec) {
                Codec.SetFormat(format);
                Codec.SetDecodedInput(data);
                Codec.SetAction(2);
                return Codec.GetEncodedOutput();
            }
        }

        private static byte[] ToHex(byte[] data) {
            return EncodeBytes(8, data);
        }

        private static byte[] Encode(int format, byte[] data) {
            return EncodeBytes(format, data);
        }

        public string GetAlgorithm() {
            return algorithm;
        }

        public string GetEntityBodyHash() {
            return entityBodyHash;
        }

        public string GetSecret() {
            return cnonce;
        }

        public string GetDigestUri() {
            return digestUri;
        }

        public string GetHttpMethod() {
            return httpMethod;
        }

        public string GetServerAuth() {
            return serverAuth;
        }

        public void SetAlgorithm(string value) {
            algorithm = value;
        }

        public void SetEntityBodyHash(string value) {
            entityBodyHash = value;
        }

        public void SetSecret(string value) {
            // A new client nonce restarts the nonce count at 1.
            cnonce = value;
            nonceCount = 1;
        }

        public void SetDigestUri(string value) {
            digestUri = value;
        }

        public void SetHttpMethod(string value) {
            httpMethod = value;
        }

        public void SetServerAuth(string value) {
            serverAuth = value;
        }

        public void ProcessChallenge(string challenge) {
            // An empty challenge returns without advancing the step, so the next non-empty
            // challenge is still handled as the same step.
            if (challenge.Length == 0) {
                return;
            }

            if (CipherType != -1) {
                // The challenge is decoded using the charset held before parsing, which is "utf-8"
                // on the first call, because charset is only replaced afterwards.
                challenge = DecodeText(CipherType, challenge, charset);
            }

            ObjectList values = NameValuePair.ParseDelimited(challenge, ',');
            if (step == 1) {
                charset = NameValuePair.FindValue(values, "charset");
                qop = NameValuePair.FindValue(values, "qop");
                algorithm = NameValuePair.FindValue(values, "algorithm");
                if (algorithm.Length == 0) {
                    algorithm = "MD5";
                }

                realm = NameValuePair.FindValue(values, "realm");
                nonce = NameValuePair.FindValue(values, "nonce");
                opaque = NameValuePair.FindValue(values, "opaque");
                // The qop value may list several options, and the first "auth" or "auth-int" is
                // kept. For example, "auth-conf,auth-int,auth" gives "auth-int". If none match,
                // qop becomes empty.
                if (qop.Length > 0) {
                    string[] options = StringUtil.Split(qop, ",", true);
                    qop = "";
                    for (int i = 0; i < options.Length; i++) {
                        if (options[i].Equals("auth") || options[i].Equals("auth-int")) {
                            qop = options[i];
                            break;
                        }
                    }
                }

                // If no usable qop was offered and the algorithm starts with "md5" in any case,
                // qop defaults to "auth".
                if (qop.Length == 0 && algorithm.ToLower(CultureInfo.InvariantCulture).StartsWith("md5", StringComparison.Ordinal)) {
                    qop = "auth";
                }

                // A client nonce starting with "*" was supplied by the caller and is kept.
                // Otherwise a new one is derived from the challenge fields, the current ticks and
                // 16 random bytes. That seed is encoded twice, and SetSecret stores it and resets
                // the count.
                if (qop.Length > 0 && !cnonce.StartsWith("*", StringComparison.Ordinal)) {
                    ByteBuffer seed = new ByteBuffer();
                    seed.WithEncoding(charset);
                    seed.AppendText(qop);
                    seed.AppendText(algorithm);
                    seed.AppendText(realm);
                    seed.AppendText(nonce);
                    seed.AppendText(opaque);
                    seed.AppendInt64(Clock.CurrentTicks());
                    byte[] random = new byte[16];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                        rng.GetBytes(random);
                    }
                    seed.AppendBytes(random);
                    SetSecret(EncodeBytesToText(1, Encode(6, seed.ToArray()), charset));
                }
            } else if (step == 2) {
                // On the second challenge, only the server's rspauth value is kept; callers can
                // read it through GetServerAuth.
                serverAuth = NameValuePair.FindValue(values, "rspauth");
            }

            step++;
        }

        public override string BuildCredentials(string user, string password, string authorizationId) {
            string clientNonce = cnonce;
            // The "*" marker is stripped before use, so "*abc" is sent as "abc".
            if (clientNonce.StartsWith("*", StringComparison.Ordinal)) {
                clientNonce = StringUtil.SubstringFrom(clientNonce, 1);
            }

            // The nonce count is written as 4 big-endian bytes and then encoded with the same
            // format ToHex uses. The post-increment means each later call sends the next count: 1,
            // then 2, and so on.
            byte[] count = EncodeBytes(8, StringUtil.ToBigEndianBytes(nonceCount++, 4));
            int hashType = -1;
            // Any algorithm name not starting with "MD5" leaves hashType at -1, and that value is
            // passed to Encode as it stands.
            if (algorithm.ToUpper(CultureInfo.InvariantCulture).StartsWith("MD5", StringComparison.Ordinal)) {
                hashType = 6;
            }

            // A1 starts as user:realm:password.
            ByteBuffer buffer = new ByteBuffer();
            buffer.WithEncoding(charset);
            buffer.AppendText(user);
            buffer.AppendBytes(Colon);
            buffer.AppendText(realm);
            buffer.AppendBytes(Colon);
            buffer.AppendText(password);
            if (StringUtil.Matches(algorithm, "md5-sess")) {
                // For md5-sess, A1 becomes the unencoded hash of user:realm:password, followed by
                // :nonce:cnonce and, when given, :authzid.
                buffer.SetAllContent(Encode(hashType, buffer.ToArray()));
                buffer.AppendBytes(Colon);
                buffer.AppendText(nonce);
                buffer.AppendBytes(Colon);
                buffer.AppendText(clientNonce);
                if (authorizationId != null && authorizationId.Length > 0) {
                    buffer.AppendBytes(Colon);
                    buffer.AppendText(authorizationId);
                }
            }

            byte[] a1 = buffer.ToArray();
            // SetText replaces the buffer contents, so it now builds A2 as method:uri. A1 is
            // already saved in its own array.
            buffer.SetText(httpMethod);
            buffer.AppendBytes(Colon);
            buffer.AppendText(digestUri);
            // The entity-body hash is appended only for the auth-int and auth-conf qop values.
            if (StringUtil.Matches(qop, "auth-int") || StringUtil.Matches(qop, "auth-conf")) {
                buffer.AppendBytes(Colon);
                buffer.AppendText(entityBodyHash);
            }

            byte[] a2 = buffer.ToArray();
            // The response is the hashed, hex-formatted value of
            // hex(H(A1)):nonce:nc:cnonce:qop:hex(H(A2)). Here H is Encode with hashType, and hex
            // is ToHex.
            buffer.SetAllContent(ToHex(Encode(hashType, a1)));
            buffer.AppendBytes(Colon);
            buffer.AppendText(nonce);
            buffer.AppendBytes(Colon);
            buffer.AppendBytes(count);
            buffer.AppendBytes(Colon);
            buffer.AppendText(clientNonce);
            buffer.AppendBytes(Colon);
            buffer.AppendText(qop);
            buffer.AppendBytes(Colon);
            buffer.AppendBytes(ToHex(Encode(hashType, a2)));
            byte[] response = ToHex(Encode(hashType, buffer.ToArray()));

            // Builds the reply fields. The cnonce and nc fields are always written, even when qop
            // is empty.
            buffer.SetText("username=\"" + user + "\"");
            buffer.AppendText(",realm=\"" + realm + "\"");
            buffer.AppendText(",nonce=\"" + nonce + "\"");
            buffer.AppendText(",cnonce=\"" + clientNonce + "\"");
            buffer.AppendText(",nc=").AppendBytes(count);
            if (qop.Length > 0) {
                buffer.AppendText(",qop=" + qop);
            }

            if (digestUri.Length > 0) {
                buffer.AppendText(",digest-uri=\"" + digestUri + "\"");
            }
            // The authzid field is written only for md5-sess, which is the only case where it was
            // folded into A1.
            if (authorizationId != null && authorizationId.Length > 0 && StringUtil.Matches(algorithm, "md5-sess")) {
                buffer.AppendText(",authzid=\"" + authorizationId + "\"");
            }

            buffer.AppendText(",response=").AppendBytes(response);
            if (charset.Length > 0) buffer.AppendText(",charset=" + charset);
            // When a cipher type is set, the whole reply is encoded with that format before being
            // turned into a string.
            if (CipherType != -1) {
                buffer.SetAllContent(EncodeBytes(CipherType, buffer.ToArray()));
            }

            return buffer.ToStringDefault();
        }
    }
}

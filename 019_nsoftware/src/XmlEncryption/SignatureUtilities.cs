/*
 * Translates between W3C XML Signature and XML Encryption algorithm URIs and short uppercase names
 * such as "SHA256" or "EXC_C14N", and between some of those names and small integer indexes. The
 * Write*Name methods go from URI to name, while the Expand* methods and WriteCipherUri go from
 * name back to a URI or another fixed value. The *Index methods and their Write counterparts pair
 * names with numbers. String comparison goes through MatchesValue, which builds a fresh buffer per
 * call, while the formatting and search helpers share the one scratch buffer. The other members
 * forward notifications and position changes to an optional ITransformHost listener, read values
 * from an XmlNodeContext, and create or delete temporary files.
 */
namespace XmlEncryption {
    internal class SignatureUtilities : XmlNodeContext {
        /// <summary>
        /// Optional, and null until assigned through SetListener or directly; every member below
        /// that calls into it checks for null first.
        /// </summary>
        protected internal ITransformHost Listener;
        /// <summary>
        /// Shared by ContainsInScratch, the Format* helpers, AppendTrimmed, TruncateTo, SubstringOf
        /// and IndexOfFrom, each of which first passes its input to scratch.v. A call therefore
        /// works on top of whatever the previous helper left, and calls on one instance from
        /// several threads would share it.
        /// </summary>
        private ByteBuffer3 scratch = new ByteBuffer3();

        protected internal ByteBuffer3 Staging = new ByteBuffer3();
        protected internal ByteBuffer3 Result = new ByteBuffer3();
        /// <summary>
        /// The parameterless form has no owner and gets a new private object as its context. Both
        /// forms start without a listener, so the notify and position methods do nothing and the
        /// getters return 0 until SetListener is called.
        /// </summary>
        public SignatureUtilities() : base(null, new object()) {
            Listener = null;
        }
        
        public SignatureUtilities(object owner, object context) : base(owner, context) {
            Listener = null;
        }
        
        public void WriteTransformName(string uri, ByteBuffer3 output) {
            if (MatchesValue(uri, "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) {
                output.v("ENVELOPED");
            } else if (MatchesValue(uri, "http://www.w3.org/2000/09/xmldsig#base64")) {
                output.v("BASE64");
            } else if (MatchesValue(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315")) {
                output.v("C14N");
            } else if (MatchesValue(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments")) {
                output.v("C14N_COMMENTS");
            } else if (MatchesValue(uri, "http://www.w3.org/2006/12/xml-c14n11")) {
                output.v("C14N11");
            } else if (MatchesValue(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments")) {
                output.v("C14N11_COMMENTS");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/10/xml-exc-c14n#")) {
                output.v("EXC_C14N");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments")) {
                output.v("EXC_C14N_COMMENTS");
            } else output.v(uri);
        }

        /// <summary>
        /// Covers SHA-1 and the SHA-2 family. SHA256 and SHA512 are matched under the xmlenc
        /// namespace, while SHA224 and SHA384 are matched under xmldsig-more, so the namespace
        /// alone does not tell the family. Any other URI leaves output as it was, so a caller that
        /// needs a value must check or preset output.
        /// </summary>
        public void WriteDigestName(string uri, ByteBuffer3 output) {
            if (MatchesValue(uri, "http://www.w3.org/2000/09/xmldsig#sha1")) {
                output.v("SHA1");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#sha224")) {
                output.v("SHA224");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#sha256")) {
                output.v("SHA256");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#sha384")) {
                output.v("SHA384");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#sha512")) {
                output.v("SHA512");
            }
        }

        /// <summary>
        /// Maps the XML Encryption 1.1 MGF1 URIs to the same short names that WriteDigestName
        /// produces, so the result can be handled like a digest name. Unknown URIs write nothing.
        /// </summary>
        public void WriteMgfDigestName(string uri, ByteBuffer3 output) {
            if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha1")) {
                output.v("SHA1");
            } else if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha224")) {
                output.v("SHA224");
            } else if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha256")) {
                output.v("SHA256");
            } else if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha384")) {
                output.v("SHA384");
            } else if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha512")) {
                output.v("SHA512");
            }
        }

        /// <summary>
        /// Has the same six canonicalization branches as WriteTransformName, but without the
        /// transform-only entries and without the fallback, so any other URI leaves output
        /// unchanged.
        /// </summary>
        public void WriteCanonicalName(string uri, ByteBuffer3 output) {
            if (MatchesValue(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315")) {
                output.v("C14N");
            } else if (MatchesValue(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments")) {
                output.v("C14N_COMMENTS");
            } else if (MatchesValue(uri, "http://www.w3.org/2006/12/xml-c14n11")) {
                output.v("C14N11");
            } else if (MatchesValue(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments")) {
                output.v("C14N11_COMMENTS");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/10/xml-exc-c14n#")) {
                output.v("EXC_C14N");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments")) {
                output.v("EXC_C14N_COMMENTS");
            }
        }

        /// <summary>
        /// Covers RSA with SHA-1, SHA-2 and MD5, DSA-SHA1, HMAC-SHA1, ECDSA with SHA-1 and SHA-2,
        /// and the two EdDSA curves. The names put a hyphen between key type and hash, unlike the
        /// digest names. Unmatched URIs write nothing.
        /// </summary>
        public void WriteSignatureName(string uri, ByteBuffer3 output) {
            if (MatchesValue(uri, "http://www.w3.org/2000/09/xmldsig#rsa-sha1")) {
                output.v("RSA-SHA1");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224")) {
                output.v("RSA-SHA224");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")) {
                output.v("RSA-SHA256");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384")) {
                output.v("RSA-SHA384");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512")) {
                output.v("RSA-SHA512");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-md5")) {
                output.v("RSA-MD5");
            } else if (MatchesValue(uri, "http://www.w3.org/2000/09/xmldsig#dsa-sha1")) {
                output.v("DSA-SHA1");
            } else if (MatchesValue(uri, "http://www.w3.org/2000/09/xmldsig#hmac-sha1")) {
                output.v("HMAC-SHA1");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1")) {
                output.v("ECDSA-SHA1");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224")) {
                output.v("ECDSA-SHA224");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256")) {
                output.v("ECDSA-SHA256");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384")) {
                output.v("ECDSA-SHA384");
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512")) {
                output.v("ECDSA-SHA512");
            } else if (MatchesValue(uri, "http://www.w3.org/2021/04/xmldsig-more#eddsa-ed25519")) {
                output.v("EDDSA-ED25519");
            } else if (MatchesValue(uri, "http://www.w3.org/2021/04/xmldsig-more#eddsa-ed448")) {
                output.v("EDDSA-ED448");
            }
        }

        /// <summary>
        /// Goes in the reverse direction from WriteTransformName. Each of the eight short names
        /// writes a fixed value, and any other text, such as a full URI not in the list, is handed
        /// to output as given.
        /// </summary>
        public void ExpandTransformName(string name, ByteBuffer3 output) {
            if (MatchesValue(name, "ENVELOPED")) {
                output.v("http://www.w3.org/2000/09/xmldsig#enveloped-signature");
            } else if (MatchesValue(name, "BASE64")) {
                output.v("");
            } else if (MatchesValue(name, "C14N")) {
                output.v("");
            } else if (MatchesValue(name, "C14N_COMMENTS")) {
                output.v("");
            } else if (MatchesValue(name, "C14N11")) {
                output.v("");
            } else if (MatchesValue(name, "C14N11_COMMENTS")) {
                output.v("");
            } else if (MatchesValue(name, "EXC_C14N")) {
                output.v("");
            } else if (MatchesValue(name, "EXC_C14N_COMMENTS")) {
                output.v("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
            } else output.v(name);
        }

        /// <summary>
        /// The MD5 branch has no counterpart in WriteDigestName. A name outside the six leaves
        /// output unchanged.
        /// </summary>
        public void ExpandDigestName(string name, ByteBuffer3 output) {
            if (MatchesValue(name, "SHA1")) {
                output.v("");
            } else if (MatchesValue(name, "SHA224")) {
                output.v("");
            } else if (MatchesValue(name, "SHA256")) {
                output.v("http://www.w3.org/2001/04/xmlenc#sha256");
            } else if (MatchesValue(name, "SHA384")) {
                output.v("");
            } else if (MatchesValue(name, "SHA512")) {
                output.v("http://www.w3.org/2001/04/xmlenc#sha512");
            } else if (MatchesValue(name, "MD5")) {
                output.v("");
            }
        }

        /// <summary>
        /// Six-name counterpart of WriteCanonicalName. Unlike ExpandTransformName it has no
        /// fallback, so an unknown name writes nothing.
        /// </summary>
        public void ExpandCanonicalName(string name, ByteBuffer3 output) {
            if (MatchesValue(name, "C14N")) {
                output.v("");
            } else if (MatchesValue(name, "C14N_COMMENTS")) {
                output.v("");
            } else if (MatchesValue(name, "C14N11")) {
                output.v("");
            } else if (MatchesValue(name, "C14N11_COMMENTS")) {
                output.v("");
            } else if (MatchesValue(name, "EXC_C14N")) {
                output.v("");
            } else if (MatchesValue(name, "EXC_C14N_COMMENTS")) {
                output.v("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
            }
        }

        /// <summary>
        /// Its fifteen names match the fifteen branches of WriteSignatureName one for one. Unknown
        /// names write nothing.
        /// </summary>
        public void ExpandSignatureName(string name, ByteBuffer3 output) {
            if (MatchesValue(name, "RSA-SHA1")) {
                output.v("");
            } else if (MatchesValue(name, "RSA-SHA224")) {
                output.v("");
            } else if (MatchesValue(name, "RSA-SHA256")) {
                output.v("");
            } else if (MatchesValue(name, "RSA-SHA384")) {
                output.v("");
            } else if (MatchesValue(name, "RSA-SHA512")) {
                output.v("");
            } else if (MatchesValue(name, "RSA-MD5")) {
                output.v("");
            } else if (MatchesValue(name, "DSA-SHA1")) {
                output.v("");
            } else if (MatchesValue(name, "HMAC-SHA1")) {
                output.v("");
            } else if (MatchesValue(name, "ECDSA-SHA1")) {
                output.v("");
            } else if (MatchesValue(name, "ECDSA-SHA224")) {
                output.v("");
            } else if (MatchesValue(name, "ECDSA-SHA256")) {
                output.v("");
            } else if (MatchesValue(name, "ECDSA-SHA384")) {
                output.v("");
            } else if (MatchesValue(name, "ECDSA-SHA512")) {
                output.v("");
            } else if (MatchesValue(name, "EDDSA-ED25519")) {
                output.v("");
            } else if (MatchesValue(name, "EDDSA-ED448")) {
                output.v("");
            }
        }

        /// <summary>
        /// Numbers the names 0 to 5 in the order plain, plain with comments, 1.1, 1.1 with
        /// comments, exclusive, exclusive with comments. An unknown name also returns 0, so the
        /// result cannot tell "C14N" from an unrecognised value.
        /// </summary>
        public int CanonicalIndex(string name) {
            if (MatchesValue(name, "C14N")) {
                return 0;
            } else if (MatchesValue(name, "C14N_COMMENTS")) {
                return 1;
            } else if (MatchesValue(name, "C14N11")) {
                return 2;
            } else if (MatchesValue(name, "C14N11_COMMENTS")) {
                return 3;
            } else if (MatchesValue(name, "EXC_C14N")) {
                return 4;
            } else if (MatchesValue(name, "EXC_C14N_COMMENTS")) {
                return 5;
            } else return 0;
        }

        /// <summary>
        /// Inverse of CanonicalIndex: CanonicalIndex("EXC_C14N") gives 4, and index 4 writes
        /// "EXC_C14N" again. Any index outside 0 to 5, including negative ones, writes "C14N",
        /// matching the fallback of CanonicalIndex.
        /// </summary>
        public void WriteCanonicalFromIndex(int index, ByteBuffer3 output) {
            if (index == 0) {
                output.v("C14N");
            } else if (index == 1) {
                output.v("C14N_COMMENTS");
            } else if (index == 2) {
                output.v("C14N11");
            } else if (index == 3) {
                output.v("C14N11_COMMENTS");
            } else if (index == 4) {
                output.v("EXC_C14N");
            } else if (index == 5) {
                output.v("EXC_C14N_COMMENTS");
            } else {
                output.v("C14N");
            }
        }

        /// <summary>
        /// Being static, it can only use the static MatchesValue. The four SHA-2 names and the
        /// fallback each make exactly one output.v call, so output is written for any input.
        /// </summary>
        public static void WriteShaVariant(string name, ByteBuffer3 output) {
            if (MatchesValue(name, "SHA224")) {
                output.v("");
            } else if (MatchesValue(name, "SHA256")) {
                output.v("");
            } else if (MatchesValue(name, "SHA384")) {
                output.v("");
            } else if (MatchesValue(name, "SHA512")) {
                output.v("");
            } else output.v("");
        }

        /// <summary>
        /// Returns a name directly instead of writing to a buffer. It covers the CBC ciphers and
        /// the AES-GCM ciphers. Any other URI returns "3DES", the same as the triple-DES URI, so
        /// the caller always gets a cipher name.
        /// </summary>
        public string CipherNameFromUri(string uri) {
            if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc")) {
                return "3DES";
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#aes128-cbc")) {
                return "AES128";
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#aes192-cbc")) {
                return "AES192";
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#aes256-cbc")) {
                return "AES256";
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#des-cbc")) {
                return "DES";
            } else if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#aes128-gcm")) {
                return "AES128GCM";
            } else if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#aes192-gcm")) {
                return "AES192GCM";
            } else if (MatchesValue(uri, "http://www.w3.org/2009/xmlenc11#aes256-gcm")) {
                return "AES256GCM";
            } else return "3DES";
        }

        /// <summary>
        /// Takes the names CipherNameFromUri returns. The "3DES" and "DES" branches write the URIs
        /// that CipherNameFromUri maps back to those same names. A name outside the eight writes
        /// nothing.
        /// </summary>
        public void WriteCipherUri(string name, ByteBuffer3 output) {
            if (MatchesValue(name, "3DES")) {
                output.v("http://www.w3.org/2001/04/xmlenc#tripledes-cbc");
            } else if (MatchesValue(name, "AES128")) {
                output.v("");
            } else if (MatchesValue(name, "AES192")) {
                output.v("");
            } else if (MatchesValue(name, "AES256")) {
                output.v("");
            } else if (MatchesValue(name, "AES128GCM")) {
                output.v("");
            } else if (MatchesValue(name, "AES192GCM")) {
                output.v("");
            } else if (MatchesValue(name, "AES256GCM")) {
                output.v("");
            } else if (MatchesValue(name, "DES")) {
                output.v("http://www.w3.org/2001/04/xmlenc#des-cbc");
            }
        }

        /// <summary>
        /// Any type URI other than Element or Content also gives 0, so it is handled like Element.
        /// </summary>
        public int ReferenceTypeIndex(string uri) {
            if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#Element")) {
                return 0;
            } else if (MatchesValue(uri, "http://www.w3.org/2001/04/xmlenc#Content")) {
                return 1;
            } else return 0;
        }

        /// <summary>
        /// Only 0 and 1 write anything; other indexes leave output unchanged, unlike
        /// WriteCanonicalFromIndex, which falls back.
        /// </summary>
        public void WriteReferenceType(int index, ByteBuffer3 output) {
            if (index == 0) {
                output.v("http://www.w3.org/2001/04/xmlenc#Element");
            } else if (index == 1) {
                output.v("http://www.w3.org/2001/04/xmlenc#Content");
            }
        }
        
        /// <summary>
        /// The numbers do not follow the order of the checks. SHA256 is 2 and SHA384 is 3, although
        /// SHA384 is tested first. 5 and 6 are never returned, and MD5 is 7. An unknown name
        /// returns 0, the same as "SHA1".
        /// </summary>
        public int DigestIndex(string name) {
            if (MatchesValue(name, "SHA1")) {
                return 0;
            } else if (MatchesValue(name, "SHA224")) {
                return 1;
            } else if (MatchesValue(name, "SHA384")) {
                return 3;
            } else if (MatchesValue(name, "SHA256")) {
                return 2;
            } else if (MatchesValue(name, "SHA512")) {
                return 4;
            } else if (MatchesValue(name, "MD5")) {
                return 7;
            } else return 0;
        }

        /// <summary>
        /// Both buffers start from the whole qualified name, and the sign of the value from
        /// localName.T(":") picks one of three branches.
        /// </summary>
        public void SplitQualifiedName(string qualifiedName, ByteBuffer3 prefix, ByteBuffer3 localName) {
            localName.v(qualifiedName);
            prefix.v(qualifiedName);
            // colon is taken from localName before r or a has been applied to either buffer.
            int colon = localName.T(":");
            if (colon > 0) {
                localName.r(colon + 1);
                prefix.a(0, colon);
            } else if (colon == 0) {
                localName.r(1);
                prefix.xF();
            } else {
                prefix.xF();
            }
        }

        /// <summary>
        /// token and splitter are local, so this method never touches scratch. tokens.U() runs
        /// before any token is added, and a token is added only when token.xu() is positive after
        /// xq.
        /// </summary>
        public void WriteTokens(string text, string separators, StringList tokens) {
            ByteBuffer3 token;
            StringSplitter splitter;
            token = new ByteBuffer3();
            splitter = new StringSplitter();
            tokens.U();
            splitter.X(text, separators);
            while (splitter.o()) {
                token.v(splitter.v());
                token.xq();
                if (token.xu() > 0) {
                    tokens.e(token.xw());
                }
            }
        }

        /// <summary>
        /// Differs from WriteTokens in two steps. X(false) is called on the splitter after X(text,
        /// separators) has set it up. Every token is then added without the xu() check, so this
        /// form keeps tokens that WriteTokens would drop.
        /// </summary>
        public void WriteTokensKeepEmpty(string text, string separators, StringList tokens) {
            ByteBuffer3 token;
            StringSplitter splitter;
            token = new ByteBuffer3();
            splitter = new StringSplitter();
            tokens.U();
            splitter.X(text, separators);
            splitter.X(false);
            while (splitter.o()) {
                token.v(splitter.v());
                token.xq();
                tokens.e(token.xw());
            }
        }
        
        /// <summary>
        /// Uses a new buffer on each call rather than scratch, so it can run from the static
        /// WriteShaVariant and inside the mapping methods without disturbing the scratch helpers.
        /// The result is whatever f on that buffer returns for expected.
        /// </summary>
        public static bool MatchesValue(string value, string expected) {
            ByteBuffer3 buffer = new ByteBuffer3();
            buffer.v(value);
            return buffer.f(expected);
        }
        
        /// <summary>
        /// Same pattern as MatchesValue but asks Q instead of f; it is an instance method yet
        /// touches no instance state.
        /// </summary>
        public bool HasValueMatch(string value, string expected) {
            ByteBuffer3 buffer = new ByteBuffer3();
            buffer.v(value);
            return buffer.Q(expected);
        }

        /// <summary>
        /// Calls the one-argument G on scratch; IndexOfFrom uses the two-argument form with a start
        /// position.
        /// </summary>
        public bool ContainsInScratch(string text, string search) {
            scratch.v(text);
            return scratch.G(search);
        }

        /// <summary>
        /// Handles only the "{0}" marker; FormatTwo and FormatThreeWithCount add "{1}" and "{2}" in
        /// that order. The returned string comes from scratch, which the next helper call reuses.
        /// </summary>
        public string FormatSingle(string format, string argument) {
            scratch.v(format);
            scratch.U("{0}", argument);
            return scratch.xw();
        }

        public string FormatTwo(string format, string first, string second) {
            scratch.v(format);
            scratch.U("{0}", first);
            scratch.U("{1}", second);
            return scratch.xw();
        }

        /// <summary>
        /// count goes into its own buffer because scratch holds the format while the three U calls
        /// run, and countText.xw() is read in the middle of them.
        /// </summary>
        public string FormatThreeWithCount(string format, string first, string second, int count) {
            ByteBuffer3 countText = new ByteBuffer3();
            countText.U(count);
            scratch.v(format);
            scratch.U("{0}", first);
            scratch.U("{1}", second);
            scratch.U("{2}", countText.xw());
            return scratch.xw();
        }

        /// <summary>
        /// The suffix goes through k on scratch only after text has been passed to it.
        /// </summary>
        public string AppendTrimmed(string text, string suffix) {
            scratch.v(text);
            scratch.k(suffix);
            return scratch.xw();
        }

        /// <summary>
        /// When start is not below scratch.xu(), including start equal to it, the xF branch runs
        /// and its result is returned. Only a smaller start, negative values included, reaches
        /// r(start).
        /// </summary>
        public string TruncateTo(string text, int start) {
            scratch.v(text);
            if (!(start < scratch.xu())) {
                scratch.xF();
                return scratch.xw();
            } else {
                scratch.r(start);
                return scratch.xw();
            }
        }

        /// <summary>
        /// start and length are passed to a as given, with no range check here.
        /// </summary>
        public string SubstringOf(string text, int start, int length) {
            scratch.v(text);
            scratch.a(start, length);
            return scratch.xw();
        }

        /// <summary>
        /// value is converted in its own buffer and handed over as a string before FormatSingle
        /// reuses scratch for the format.
        /// </summary>
        public string FormatInt(string format, int value) {
            ByteBuffer3 valueText = new ByteBuffer3();
            valueText.U(value);
            return FormatSingle(format, valueText.xw());
        }
        
        /// <summary>
        /// Like ContainsInScratch, but G receives a start position as well.
        /// </summary>
        public int IndexOfFrom(string text, string search, int start) {
            scratch.v(text);
            return scratch.G(search, start);
        }
        
        public ITransformHost GetListener() {
            return Listener;
        }
        
        public void SetListener(ITransformHost listener) {
            Listener = listener;
        }
        
        /// <summary>
        /// Every notification goes through this null check, so without a listener messages are
        /// dropped silently. The kind codes 1, 2 and 3 come from NotifyOpen, NotifyClose and
        /// NotifyText.
        /// </summary>
        public void Notify(string message, int kind) {
            if (Listener != null) {
                Listener.w(message, kind);
            }
        }
        
        public void NotifyOpen(string message) {
            Notify(message, 1);
        }
        
        public void NotifyClose(string message) {
            Notify(message, 2);
        }
        
        public void NotifyText(string message) {
            Notify(message, 3);
        }

        /// <summary>
        /// Like Notify, this and SetFlags are ignored when no listener is set.
        /// </summary>
        public void SetLevel(int level) {
            if (Listener != null) {
                Listener.ig(level);
            }
        }

        public void SetFlags(int flags) {
            if (Listener != null) {
                Listener.iF(flags);
            }
        }

        /// <summary>
        /// Without a listener it returns 0, which cannot be told apart from a listener reporting 0;
        /// GetOffset behaves the same way.
        /// </summary>
        public int GetDepth() {
            if (Listener != null) {
                return Listener.iD();
            } else return 0;
        }

        public int GetOffset() {
            if (Listener != null) {
                return Listener.iq();
            } else return 0;
        }

        /// <summary>
        /// Takes depth and offset from the listener's current iD and iq, where ProcessSpan takes
        /// them from the caller. Both pass iu() first and a fresh two-element flag array whose
        /// first element is set to false. A new bool array is already all false, and nothing
        /// written into state is read back here.
        /// </summary>
        public void ProcessRange(int start, int end) {
            if (Listener != null) {
                bool[] state = new bool[2];
                state[0] = false;
                Listener.V(Listener.iu(), Listener.iD(), Listener.iq(), start, end, state);
            }
        }

        public void ProcessSpan(int depth, int offset, int start, int end) {
            if (Listener != null) {
                bool[] state = new bool[2];
                state[0] = false;
                Listener.V(Listener.iu(), depth, offset, start, end, state);
            }
        }

        /// <summary>
        /// Calls the listener twice in order. iw receives iu() plus delta, then iu() is read again
        /// for the w call, so w sees the value after iw has run rather than the sum computed here.
        /// </summary>
        public void AdvanceOffset(long delta, int kind) {
            if (Listener != null) {
                bool[] state = new bool[2];
                state[0] = false;
                Listener.iw(Listener.iu() + delta);
                Listener.w(Listener.iu(), kind, state);
            }
        }

        /// <summary>
        /// The three Copy methods share one shape and act on the node passed in, not on this
        /// instance. When node.SG(path) is false nothing runs, so output keeps its previous
        /// contents. Otherwise Sm(path) runs before the read.
        /// </summary>
        public void CopyAttributeValue(XmlNodeContext node, string path, string attribute, ByteBuffer3 output) {
            if (node.SG(path)) {
                node.Sm(path);
                output.v(node.n(attribute, true));
            }
        }

        /// <summary>
        /// Differs from CopyAttributeValue only in reading node.EE() with no attribute name.
        /// </summary>
        public void CopyAttributeText(XmlNodeContext node, string path, ByteBuffer3 output) {
            if (node.SG(path)) {
                node.Sm(path);
                output.v(node.EE());
            }
        }

        /// <summary>
        /// Differs from the other two only in reading node.f().
        /// </summary>
        public void CopyElementValue(XmlNodeContext node, string path, ByteBuffer3 output) {
            if (node.SG(path)) {
                node.Sm(path);
                output.v(node.f());
            }
        }

        /// <summary>
        /// When v() equals value the no-argument U runs; any other current value gets U(value)
        /// instead.
        /// </summary>
        public void ResetIfMatch(ByteBuffer2 buffer, int value) {
            if (buffer.v() == value) {
                buffer.U();
            } else {
                buffer.U(value);
            }
        }

        /// <summary>
        /// True when at least one of nB(), nk() and kP() has a nonzero Length, since a Length is
        /// never negative. Evaluation stops early: nk() is reached only when nB() is empty, and
        /// kP() only when both are empty.
        /// </summary>
        public bool HasReferenceData(CertificateRef certificate) {
            return !(certificate.nB().Length <= 0 && certificate.nk().Length == 0) || certificate.kP().Length > 0;
        }

        /// <summary>
        /// The path is read with T() before I() is called on the file. Only that string is kept in
        /// target, and the ArchiveFile object itself is discarded.
        /// </summary>
        public void StoreTempFileName(ByteBuffer3 target) {
            ArchiveFile tempFile = ArchiveFile.m("ipw", "tmp");
            string path = tempFile.T();
            tempFile.I();
            target.v(path);
        }

        /// <summary>
        /// A null or empty path returns at once. Any exception from building the ArchiveFile or
        /// from I() is caught and dropped, so the caller never learns whether the call succeeded.
        /// </summary>
        public void DeleteTempFile(string path) {
            if (path == null || path.Length == 0) return;
            try {
                new ArchiveFile(path).I();
            } catch (System.Exception) {}
        }
    }
}

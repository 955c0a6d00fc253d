/*
 * Base for the readers above. It holds the key callback used for logging, plus helpers that map
 * XML Signature and Encryption algorithm URIs to short names and back, split and tokenize strings,
 * and compare, format and cut text. equals, the format overloads, append, substring, substringFrom
 * and indexOf all load their input into the shared workStr with H and read their result from it.
 * Each of those calls therefore overwrites what the previous one left there, while equalsUp,
 * equalsExact and TokenizeList use fresh TextValue objects.
 */
namespace ibe160C
{
	internal class IAu : XmlDocumentReader 
	{
		protected internal IAq KeyCallback;
		/// <summary>
		/// Scratch buffer shared by the instance string helpers; a result must be taken before the
		/// next helper call reuses the buffer.
		/// </summary>
		private TextValue workStr = new TextValue();
		protected internal TextValue StackContent = new TextValue();
		protected internal TextValue Algorithm = new TextValue();

		/// <summary>
		/// The parameterless form passes null and a new object to XmlDocumentReader.
		/// </summary>
		public IAu()
			: base(null, new object())
		{
			this.KeyCallback = null;
		}
        
        public IAu(object p, object pForm) : base(p, pForm) {
            this.KeyCallback = null;
        }
        
        /// <summary>
        /// Each known URI sets a short name, and any other input is copied into sAlg as given, so
        /// sAlg is always set. The #WithComments URIs are separate full strings with their own
        /// branches.
        /// </summary>
        public void CanonicalizationMethodAlgorithm(string sTransform, TextValue sAlg)
		{
			if (IAu.equalsUp(sTransform, "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) 
				sAlg.H("ENVELOPED");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2000/09/xmldsig#base64")) 
				sAlg.H("BASE64");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315")) 
				sAlg.H("C14N");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments")) 
				sAlg.H("C14N_COMMENTS");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2006/12/xml-c14n11")) 
				sAlg.H("C14N11");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2006/12/xml-c14n11#WithComments")) 
				sAlg.H("C14N11_COMMENTS");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2001/10/xml-exc-c14n#")) 
				sAlg.H("EXC_C14N");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments")) 
				sAlg.H("EXC_C14N_COMMENTS");
			else
				sAlg.H(sTransform);
		}

		/// <summary>
		/// An unrecognised URI leaves sAlg as it was, so callers must set it beforehand.
		/// </summary>
		public void MGFAlgorithm(string sTransform, TextValue sAlg)
		{
			if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#mgf1sha1")) 
				sAlg.H("SHA1");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#mgf1sha224")) 
				sAlg.H("SHA224");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#mgf1sha256")) 
				sAlg.H("SHA256");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#mgf1sha384")) 
				sAlg.H("SHA384");
			else if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#mgf1sha512")) 
				sAlg.H("SHA512");
		}

		/// <summary>
		/// Names not listed leave sAlg unchanged, since there is no else branch.
		/// </summary>
		public void DigestMethodAlgorithm(string sTransform, TextValue sAlg)
		{
			if (IAu.equalsUp(sTransform, "SHA1")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA224")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA256")) 
				sAlg.H("http://www.w3.org/2001/04/xmlenc#sha256");
			else if (IAu.equalsUp(sTransform, "SHA384")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA512")) 
				sAlg.H("http://www.w3.org/2001/04/xmlenc#sha512");
			else if (IAu.equalsUp(sTransform, "MD5")) 
				sAlg.H("");
		}

		/// <summary>
		/// As with the digest mapping, a name not listed leaves sAlg unchanged.
		/// </summary>
		public void SignatureMethodAlgorithm(string sTransform, TextValue sAlg)
		{
			if (IAu.equalsUp(sTransform, "SHA1")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA224")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA256")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA384")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA512")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "MD5")) 
				sAlg.H("");
		}

		/// <summary>
		/// Static, and every path, including the else, calls sAlg.H, so sAlg is always overwritten.
		/// </summary>
		public static void HMACminLen(string sTransform, TextValue sAlg)
		{
			if (IAu.equalsUp(sTransform, "SHA224")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA256")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA384")) 
				sAlg.H("");
			else if (IAu.equalsUp(sTransform, "SHA512")) 
				sAlg.H("");
			else
				sAlg.H("");
		}

		/// <summary>
		/// Anything not listed, including a misspelled URI, returns the same "3DES" as the
		/// triple-DES URI.
		/// </summary>
		public string EncryptionAlgorithm(string sTransform)
		{
			if (IAu.equalsUp(sTransform, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc")) 
			{
				return "3DES";
			}

			if (IAu.equalsUp(sTransform, "http://www.w3.org/2001/04/xmlenc#aes128-cbc")) 
			{
				return "AES128";
			}

			if (IAu.equalsUp(sTransform, "http://www.w3.org/2001/04/xmlenc#aes192-cbc")) 
			{
				return "AES192";
			}
			
			if (IAu.equalsUp(sTransform, "http://www.w3.org/2001/04/xmlenc#aes256-cbc")) 
			{
				return "AES256";
			}

			if (IAu.equalsUp(sTransform, "http://www.w3.org/2001/04/xmlenc#des-cbc")) 
			{
				return "DES";
			}
			
			if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#aes128-gcm")) 
			{
				return "AES128GCM";
			}

			if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#aes192-gcm")) 
			{
				return "AES192GCM";
			}

			if (IAu.equalsUp(sTransform, "http://www.w3.org/2009/xmlenc11#aes256-gcm")) 
			{
				return "AES256GCM";
			}

			return "3DES";
		}

		/// <summary>
		/// The Algorithm parameter hides the field of the same name, so only the caller's buffers
		/// change. With iPos from Algorithm.Z(":"), a positive value leaves Algorithm as v(iPos +
		/// 1) makes it and URI as d(0, iPos) makes it. Zero applies v(1) to Algorithm and clears
		/// URI. A negative value leaves Algorithm holding the whole input and clears URI.
		/// </summary>
		public void SplitURI(string sTransform, TextValue URI, TextValue Algorithm)
		{
			Algorithm.H(sTransform);
			URI.H(sTransform);
			int iPos = Algorithm.Z(":");
			if (iPos > 0)
			{
				Algorithm.v(iPos + 1); // after last ':'
				URI.d(0, iPos);
			}
			else if (iPos == 0)
			{
				Algorithm.v(1); // after ':'
				URI.C();
			}
			else
			{
				// no ':' specified, so empty URI
				URI.C();
			}
		}

		/// <summary>
		/// List.b() runs first, so the list holds only this call's tokens. A token is added only
		/// when cs.w() is positive after cs.y().
		/// </summary>
		public void TokenizeList(string sTransform, string Delims, uS List)
		{
			TextValue cs = new TextValue();
			Jb st = new Jb();
			List.b();
			st.U(sTransform, Delims);
			while (st.T())
			{
				cs.H(st.F());
				cs.y();
				if (cs.w() > 0)
				{
					List.e(cs.x());
				}
			}
        }
		
        public static bool equalsUp(string str1, string str2) {
            TextValue tstr1 = new TextValue();
            tstr1.H(str1);
            return tstr1.A(str2);
        }

        public bool equalsExact(string str1, string str2) {
            TextValue tstr1 = new TextValue();
            tstr1.H(str1);
            return tstr1.K(str2);
        }

        public bool equals(string str1, string str2) {
            workStr.H(str1);
            return workStr.l(str2);
        }

        /// <summary>
        /// "{0}" is replaced before "{1}", so text inserted for {0} is itself subject to the {1}
        /// step.
        /// </summary>
        public string format(string str1, string str2) {
            workStr.H(str1);
            workStr.Y("{0}", str2);
            return workStr.x();
        }

        public string format(string str1, string str2, string str3) {
            workStr.H(str1);
            workStr.Y("{0}", str2);
            workStr.Y("{1}", str3);
            return workStr.x();
        }

        public string append(string str1, string str2) {
            workStr.H(str1);
            workStr.T(str2);
            return workStr.x();
        }

        /// <summary>
        /// An index at or past workStr.w() yields the cleared buffer instead of calling v.
        /// </summary>
        public string substringFrom(string str1, int index) {
            workStr.H(str1);
            if (index >= workStr.w()) {
                workStr.C();
                return workStr.x();
            } else {
                workStr.v(index);
                return workStr.x();
            }
        }

        public string substring(string str1, int start, int length) {
            workStr.H(str1);
            workStr.d(start, length);
            return workStr.x();
        }

        /// <summary>
        /// The number is converted in its own tmps buffer, so the conversion does not disturb
        /// workStr before format loads str.
        /// </summary>
        public string format(string str, int value) {
            TextValue tmps = new TextValue();
            tmps.x(value);
            return format(str, tmps.x());
        }

        public int indexOf(string str1, string str2, int start) {
            workStr.H(str1);
            return workStr.k(str2, start);
        }

        /// <summary>
        /// True for either of the two RSA-OAEP URIs.
        /// </summary>
        public static bool isRSAOAEP(string algo) {
            return IAu.equalsUp(algo, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") ||
                   IAu.equalsUp(algo, "http://www.w3.org/2009/xmlenc11#rsa-oaep");
        }
        
        public IAq getKeyCallback() {
            return KeyCallback;
        }

        public void setKeyCallback(IAq c) {
            KeyCallback = c;
        }

        /// <summary>
        /// Without a callback, messages are dropped; logERR uses level 2 and logDBG level 3.
        /// </summary>
        public void log(string s, int level) {
            if (KeyCallback != null) {
                KeyCallback.T(s, level);
            }
        }

        public void logERR(string s) {
            log(s, 2);
        }

        public void logDBG(string s) {
            log(s, 3);
        }

        public void toggle(ur num, int match) {
            if (num.H() == match) {
                num.F();
            } else {
                num.C(match);
            }
        }
    }
}

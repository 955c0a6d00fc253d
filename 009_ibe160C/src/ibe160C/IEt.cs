namespace ibe160C {
    // XML security helpers of the WS-Security engine (IEK): element lookup, exclusive
    // canonicalization, digests and RSA signatures, XML encryption with symmetric keys and RSA key
    // transport, and the XML fragments they are written in.
    internal static class IEt {
        private const string DsNs = "http://www.w3.org/2000/09/xmldsig#";
        private const string EncNs = "http://www.w3.org/2001/04/xmlenc#";

        /// <summary>The current UTC time in XML form.</summary>
        public static string A() { return System.DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"); }

        /// <summary>A new element id.</summary>
        public static string b() { return "id-" + Pb.P(); }

        /// <summary>format with {0}.</summary>
        public static string e(string format, string a0) { return format.Replace("{0}", a0); }

        /// <summary>format with {0} and {1}.</summary>
        public static string m(string format, string a0, string a1) { return e(format, a0).Replace("{1}", a1); }

        /// <summary>format with {0} to {2}.</summary>
        public static string y(string format, string a0, string a1, string a2) { return m(format, a0, a1).Replace("{2}", a2); }

        /// <summary>format with {0} to {4}.</summary>
        public static string Q(string format, string a0, string a1, string a2, string a3, string a4) { return y(format, a0, a1, a2).Replace("{3}", a3).Replace("{4}", a4); }

        private static void Descendants(XmlElementNode node, string name, EngineArrayList found) {
            for (int i = 0; i < node.T(); i++) {
                XmlElementNode child = node.d(i);
                if (child.q(name)) found.Add(child);
                Descendants(child, name, found);
            }
        }

        /// <summary>Elements under node with the local name.</summary>
        public static EngineArrayList x(XmlElementNode node, string name, string ns) {
            EngineArrayList found = new EngineArrayList();
            if (node != null) Descendants(node, name, found);
            return found;
        }

        /// <summary>The first element under node with the local name; null when none.</summary>
        public static XmlElementNode C(XmlElementNode node, string name, string ns) {
            EngineArrayList found = x(node, name, ns);
            return found.j() == 0 ? null : (XmlElementNode)found.q(0);
        }

        /// <summary>Text of the first element under node with the local name; "" when none.</summary>
        public static string e(XmlElementNode node, string name, string ns) {
            XmlElementNode found = C(node, name, ns);
            return found == null ? "" : found.QX().Trim();
        }

        /// <summary>Attribute of the first element under node with the local name; "" when none.</summary>
        public static string F(XmlElementNode node, string name, string ns, string attribute) {
            XmlElementNode found = C(node, name, ns);
            return found == null ? "" : found.Attribute(attribute) ?? "";
        }

        /// <summary>Attribute of the element; "" when absent.</summary>
        public static string r(XmlElementNode node, string attribute) { return node == null ? "" : node.Attribute(attribute) ?? ""; }

        /// <summary>Attribute of the element; "" when absent.</summary>
        public static string r(XmlElementNode node, string attribute, string ns) { return r(node, attribute); }

        private static System.Xml.XmlDocument Load(string xml) {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.PreserveWhitespace = true;
            document.LoadXml(xml);
            return document;
        }

        private static System.Xml.XmlElement Select(System.Xml.XmlDocument document, string target) {
            if (target.StartsWith("@")) {
                int eq = target.IndexOf('=');
                string attribute = target.Substring(1, eq - 1);
                string value = target.Substring(eq + 1);
                foreach (System.Xml.XmlNode node in document.SelectNodes("//*")) {
                    foreach (System.Xml.XmlAttribute a in node.Attributes) if (a.LocalName == attribute && a.Value == value) return (System.Xml.XmlElement)node;
                }
                return null;
            }
            System.Xml.XmlNode current = document;
            foreach (string raw in target.Trim('/').Split('/')) {
                if (raw.Length == 0) continue;
                string name = raw;
                int index = 1;
                int open = raw.IndexOf('[');
                if (open >= 0) { index = int.Parse(raw.Substring(open + 1, raw.Length - open - 2)); name = raw.Substring(0, open); }
                System.Xml.XmlNode found = null;
                int seen = 0;
                foreach (System.Xml.XmlNode child in current.ChildNodes) {
                    if (child.NodeType == System.Xml.XmlNodeType.Element && (name.Length == 0 || child.LocalName == name || child.Name == name) && ++seen == index) { found = child; break; }
                }
                if (found == null) return null;
                current = found;
            }
            return current as System.Xml.XmlElement ?? (current as System.Xml.XmlDocument)?.DocumentElement;
        }

        /// <summary>Exclusive canonical form of the element at the path (or "@Id=value"); "" when there is none.</summary>
        public static string x(string xml, string target, string algorithm, string prefixes) {
            return X(xml, target, algorithm, prefixes, true, false);
        }

        /// <summary>As x(), keeping the whitespace between elements or not, and with or without comments.</summary>
        public static string X(string xml, string target, string algorithm, string prefixes, bool keepWhitespace, bool withComments) {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.PreserveWhitespace = keepWhitespace;
            document.LoadXml(xml);
            System.Xml.XmlElement element = Select(document, target);
            if (element == null) return "";
            System.Xml.XmlDocument single = new System.Xml.XmlDocument();
            single.PreserveWhitespace = keepWhitespace;
            single.AppendChild(single.ImportNode(element, true));
            for (System.Xml.XmlNode ancestor = element.ParentNode; ancestor != null && ancestor.Attributes != null; ancestor = ancestor.ParentNode) {
                foreach (System.Xml.XmlAttribute a in ancestor.Attributes) {
                    if ((a.Prefix == "xmlns" || a.Name == "xmlns") && single.DocumentElement.GetAttributeNode(a.Name) == null) single.DocumentElement.SetAttribute(a.Name, a.Value);
                }
            }
            System.Security.Cryptography.Xml.XmlDsigExcC14NTransform c14n = new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform(withComments, prefixes ?? "");
            c14n.LoadInput(single);
            using (System.IO.Stream output = (System.IO.Stream)c14n.GetOutput(typeof(System.IO.Stream))) {
                return new System.IO.StreamReader(output, System.Text.Encoding.UTF8).ReadToEnd();
            }
        }

        /// <summary>Whether two XML texts hold the same elements (by namespace and local name), attributes and
        /// text, whitespace between elements and namespace prefixes aside.</summary>
        public static bool F(string first, string second) {
            try {
                System.Xml.XmlDocument a = new System.Xml.XmlDocument(), b = new System.Xml.XmlDocument();
                a.LoadXml(first);
                b.LoadXml(second);
                return Same(a.DocumentElement, b.DocumentElement);
            } catch (System.Xml.XmlException) {
                return false;
            }
        }

        private static bool Same(System.Xml.XmlNode a, System.Xml.XmlNode b) {
            if (a.NodeType != b.NodeType || a.LocalName != b.LocalName || a.NamespaceURI != b.NamespaceURI) return false;
            if (a.NodeType != System.Xml.XmlNodeType.Element) return a.Value == b.Value;
            System.Collections.Generic.List<System.Xml.XmlNode> childrenA = Children(a), childrenB = Children(b);
            if (Attributes(a) != Attributes(b) || childrenA.Count != childrenB.Count) return false;
            for (int i = 0; i < childrenA.Count; i++) if (!Same(childrenA[i], childrenB[i])) return false;
            return true;
        }

        private static string Attributes(System.Xml.XmlNode node) {
            System.Collections.Generic.SortedSet<string> found = new System.Collections.Generic.SortedSet<string>(System.StringComparer.Ordinal);
            foreach (System.Xml.XmlAttribute a in node.Attributes) if (a.Prefix != "xmlns" && a.Name != "xmlns") found.Add("{" + a.NamespaceURI + "}" + a.LocalName + "=" + a.Value);
            return string.Join("\n", found);
        }

        private static System.Collections.Generic.List<System.Xml.XmlNode> Children(System.Xml.XmlNode node) {
            System.Collections.Generic.List<System.Xml.XmlNode> found = new System.Collections.Generic.List<System.Xml.XmlNode>();
            foreach (System.Xml.XmlNode child in node.ChildNodes) if (child.NodeType == System.Xml.XmlNodeType.Element || (child.NodeType == System.Xml.XmlNodeType.Text && child.Value.Trim().Length > 0)) found.Add(child);
            return found;
        }

        /// <summary>The XML without its declaration (path "/" the whole document).</summary>
        public static string S(string xml, string path, bool dropDeclaration) {
            string text = xml ?? "";
            if (dropDeclaration && text.TrimStart().StartsWith("<?xml")) text = text.Substring(text.IndexOf("?>") + 2);
            return text;
        }

        private static string DigestName(string uri) {
            string name = uri.IndexOf('#') >= 0 ? uri.Substring(uri.IndexOf('#') + 1) : uri;
            return name.Replace("rsa-", "");
        }

        /// <summary>Base64 digest of data with the algorithm named (sha1, sha256, or a digest URI's fragment).</summary>
        public static string S(byte[] data, string algorithm) {
            return System.Convert.ToBase64String(CryptoFactory.h(DigestName(algorithm)).ComputeHash(data));
        }

        /// <summary>Base64 RSA signature of the canonical SignedInfo with the certificate's private key.</summary>
        public static string T(string signedInfo, CertificateObject cert, string signatureMethod) {
            System.Security.Cryptography.RSA rsa = cert.xL() as System.Security.Cryptography.RSA;
            if (rsa == null) throw new EdiEngineException(1230, "The signing certificate has no RSA private key.");
            string hash = DigestName(signatureMethod).ToUpper();
            return System.Convert.ToBase64String(rsa.SignData(Pb.Dw(signedInfo), new System.Security.Cryptography.HashAlgorithmName(hash == "SHA1" ? "SHA1" : hash), System.Security.Cryptography.RSASignaturePadding.Pkcs1));
        }

        /// <summary>Checks a Base64 RSA signature of the canonical SignedInfo with the certificate's public key.</summary>
        public static void e(string signedInfo, CertificateObject cert, string signatureMethod, string signatureValue) {
            if (cert == null || cert.Cert() == null) throw new EdiEngineException(1231, "No certificate to verify the signature with.");
            System.Security.Cryptography.RSA rsa = cert.Cert().PublicKey.Key as System.Security.Cryptography.RSA;
            string hash = DigestName(signatureMethod).ToUpper();
            if (rsa == null || !rsa.VerifyData(Pb.Dw(signedInfo), System.Convert.FromBase64String(signatureValue.Trim()), new System.Security.Cryptography.HashAlgorithmName(hash), System.Security.Cryptography.RSASignaturePadding.Pkcs1))
                throw new EdiEngineException(1232, "The signature is not valid.");
        }

        /// <summary>A ds:Reference element.</summary>
        public static string D(string uri, string transform, string prefixes, string digestMethod, string digestValue) {
            string inclusive = Pb.Dp(prefixes) ? "" : "<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"" + prefixes + "\"/>";
            return "<ds:Reference URI=\"" + uri + "\"><ds:Transforms><ds:Transform Algorithm=\"" + transform + "\">" + inclusive + "</ds:Transform></ds:Transforms>"
                + "<ds:DigestMethod Algorithm=\"" + digestMethod + "\"/><ds:DigestValue>" + digestValue + "</ds:DigestValue></ds:Reference>";
        }

        /// <summary>The ds:SignedInfo of a signature.</summary>
        private static string SignedInfo(string id, string c14n, string prefixes, string signatureMethod, EngineArrayList references) {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append("<ds:SignedInfo").Append(Pb.Dp(id) ? "" : " Id=\"" + id + "\"").Append(" xmlns:ds=\"").Append(DsNs).Append("\"><ds:CanonicalizationMethod Algorithm=\"").Append(c14n).Append("\">");
            if (!Pb.Dp(prefixes)) xml.Append("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"").Append(prefixes).Append("\"/>");
            xml.Append("</ds:CanonicalizationMethod><ds:SignatureMethod Algorithm=\"").Append(signatureMethod).Append("\"/>");
            for (int i = 0; i < references.j(); i++) xml.Append((string)references.q(i));
            return xml.Append("</ds:SignedInfo>").ToString();
        }

        /// <summary>A ds:Signature element.</summary>
        public static string v(string signedInfoId, string c14n, string prefixes, string signatureMethod, EngineArrayList references, string signatureValue, string keyInfo) {
            return "<ds:Signature xmlns:ds=\"" + DsNs + "\">" + SignedInfo(signedInfoId, c14n, prefixes, signatureMethod, references)
                + "<ds:SignatureValue>" + signatureValue + "</ds:SignatureValue>" + keyInfo + "</ds:Signature>";
        }

        /// <summary>The element at path given the attribute prefix:name=value (its namespace declared).</summary>
        public static string v(string xml, string path, string name, string ns, string prefix, string value) {
            System.Xml.XmlDocument document = Load(xml);
            System.Xml.XmlElement element = Select(document, path);
            if (element == null) return xml;
            element.SetAttribute(name, ns, value);
            System.Xml.XmlAttribute added = element.GetAttributeNode(name, ns);
            if (added != null) added.Prefix = prefix;
            return document.OuterXml;
        }

        /// <summary>A wsse:KeyInfo with a SecurityTokenReference (1: the issuer and serial, 2: the key identifier, else: a direct reference).</summary>
        public static string Q(int type, string signatureId, string strId, string wssePrefix, string wsuPrefix, CertificateObject cert, string tokenReference, bool normalize) {
            string reference;
            if (type == 1) reference = "<ds:X509Data><ds:X509IssuerSerial><ds:X509IssuerName>" + System.Security.SecurityElement.Escape(cert.pI()) + "</ds:X509IssuerName><ds:X509SerialNumber>"
                + new EA(1, Pb.DG(cert.xa())).ToString() + "</ds:X509SerialNumber></ds:X509IssuerSerial></ds:X509Data>";
            else if (type == 2) reference = "<" + wssePrefix + ":KeyIdentifier ValueType=\"http://docs.oasis-open.org/wss/oasis-wss-soap-message-security-1.1#ThumbprintSHA1\">"
                + System.Convert.ToBase64String(CryptoFactory.h("sha1").ComputeHash(cert.pm())) + "</" + wssePrefix + ":KeyIdentifier>";
            else reference = "<" + wssePrefix + ":Reference URI=\"" + tokenReference + "\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3\"/>";
            return "<ds:KeyInfo" + (Pb.Dp(signatureId) ? "" : " Id=\"" + signatureId + "\"") + "><" + wssePrefix + ":SecurityTokenReference " + wsuPrefix + ":Id=\"" + strId + "\">"
                + reference + "</" + wssePrefix + ":SecurityTokenReference></ds:KeyInfo>";
        }

        /// <summary>A wsse:BinarySecurityToken element.</summary>
        public static string f(string id, string wssePrefix, string wsuPrefix, string encodingType, string valueType, string value) {
            return "<" + wssePrefix + ":BinarySecurityToken " + wsuPrefix + ":Id=\"" + id + "\" EncodingType=\"" + encodingType + "\" ValueType=\"" + valueType + "\">" + value + "</" + wssePrefix + ":BinarySecurityToken>";
        }

        /// <summary>A wsu:Timestamp element valid for the seconds given.</summary>
        public static string K(int seconds, string wsuPrefix, string id) {
            System.DateTime now = System.DateTime.UtcNow;
            return "<" + wsuPrefix + ":Timestamp " + wsuPrefix + ":Id=\"" + id + "\"><" + wsuPrefix + ":Created>" + now.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") + "</" + wsuPrefix + ":Created><"
                + wsuPrefix + ":Expires>" + now.AddSeconds(seconds).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") + "</" + wsuPrefix + ":Expires></" + wsuPrefix + ":Timestamp>";
        }

        /// <summary>An xenc:EncryptedData element for an XML part.</summary>
        public static string l(string id, string algorithm, string keyReference, string cipherValue, string wssePrefix) {
            return "<xenc:EncryptedData xmlns:xenc=\"" + EncNs + "\" Id=\"" + id + "\" Type=\"http://www.w3.org/2001/04/xmlenc#Content\"><xenc:EncryptionMethod Algorithm=\"" + algorithm + "\"/>"
                + "<ds:KeyInfo xmlns:ds=\"" + DsNs + "\"><" + wssePrefix + ":SecurityTokenReference><" + wssePrefix + ":Reference URI=\"" + keyReference + "\"/></" + wssePrefix + ":SecurityTokenReference></ds:KeyInfo>"
                + "<xenc:CipherData><xenc:CipherValue>" + cipherValue + "</xenc:CipherValue></xenc:CipherData></xenc:EncryptedData>";
        }

        /// <summary>An xenc:EncryptedData element for an attachment (cipher reference to the attachment).</summary>
        public static string D(string id, string algorithm, string keyReference, string cipherValue, string cipherReference, string transform, string wssePrefix) {
            return "<xenc:EncryptedData xmlns:xenc=\"" + EncNs + "\" Id=\"" + id + "\" MimeType=\"application/octet-stream\" Type=\"http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only\">"
                + "<xenc:EncryptionMethod Algorithm=\"" + algorithm + "\"/><ds:KeyInfo xmlns:ds=\"" + DsNs + "\"><" + wssePrefix + ":SecurityTokenReference><" + wssePrefix + ":Reference URI=\"" + keyReference
                + "\"/></" + wssePrefix + ":SecurityTokenReference></ds:KeyInfo><xenc:CipherData><xenc:CipherReference URI=\"" + cipherReference + "\"><xenc:Transforms><ds:Transform xmlns:ds=\"" + DsNs
                + "\" Algorithm=\"" + transform + "\"/></xenc:Transforms></xenc:CipherReference></xenc:CipherData></xenc:EncryptedData>";
        }

        /// <summary>An xenc:EncryptedKey element.</summary>
        public static string H(string id, string algorithm, string digest, string mgf, string cipherValue, EngineArrayList dataReferences, string oaepParams, string keyInfo) {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append("<xenc:EncryptedKey xmlns:xenc=\"").Append(EncNs).Append("\" Id=\"").Append(id).Append("\"><xenc:EncryptionMethod Algorithm=\"").Append(algorithm).Append("\">");
            if (!Pb.Dp(digest)) xml.Append("<ds:DigestMethod xmlns:ds=\"").Append(DsNs).Append("\" Algorithm=\"").Append(digest).Append("\"/>");
            if (!Pb.Dp(mgf)) xml.Append("<xenc11:MGF xmlns:xenc11=\"http://www.w3.org/2009/xmlenc11#\" Algorithm=\"").Append(mgf).Append("\"/>");
            if (!Pb.Dp(oaepParams)) xml.Append("<xenc:OAEPparams>").Append(oaepParams).Append("</xenc:OAEPparams>");
            xml.Append("</xenc:EncryptionMethod>").Append(keyInfo).Append("<xenc:CipherData><xenc:CipherValue>").Append(cipherValue).Append("</xenc:CipherValue></xenc:CipherData><xenc:ReferenceList>");
            for (int i = 0; i < dataReferences.j(); i++) xml.Append("<xenc:DataReference URI=\"").Append((string)dataReferences.q(i)).Append("\"/>");
            return xml.Append("</xenc:ReferenceList></xenc:EncryptedKey>").ToString();
        }

        private static System.Security.Cryptography.SymmetricAlgorithm Cipher(string algorithm, byte[] key) {
            string name = algorithm.Substring(algorithm.IndexOf('#') + 1);
            System.Security.Cryptography.SymmetricAlgorithm cipher;
            if (name.StartsWith("aes") && name.EndsWith("-cbc")) cipher = System.Security.Cryptography.Aes.Create();
            else if (name == "tripledes-cbc") cipher = System.Security.Cryptography.TripleDES.Create();
            else throw new EdiEngineException(1233, "Unsupported encryption algorithm: " + algorithm);
            cipher.Mode = System.Security.Cryptography.CipherMode.CBC;
            cipher.Padding = System.Security.Cryptography.PaddingMode.ISO10126;
            if (key != null) cipher.Key = key;
            return cipher;
        }

        private static int KeyLength(string algorithm) {
            if (algorithm.IndexOf("aes128") >= 0) return 16;
            if (algorithm.IndexOf("aes192") >= 0 || algorithm.IndexOf("tripledes") >= 0) return 24;
            if (algorithm.IndexOf("aes256") >= 0) return 32;
            throw new EdiEngineException(1233, "Unsupported encryption algorithm: " + algorithm);
        }

        /// <summary>Makes a random key for the algorithm.</summary>
        public static void A(string algorithm, ur key) { key.v(CryptoFactory.e(KeyLength(algorithm))); }

        private static byte[] Encrypt(byte[] data, string algorithm, byte[] key) {
            using (System.Security.Cryptography.SymmetricAlgorithm cipher = Cipher(algorithm, key)) {
                cipher.GenerateIV();
                byte[] encrypted = cipher.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                ByteBuffer output = new ByteBuffer(cipher.IV);
                output.d(encrypted);
                return output.S();
            }
        }

        private static byte[] Decrypt(byte[] data, string algorithm, byte[] key) {
            using (System.Security.Cryptography.SymmetricAlgorithm cipher = Cipher(algorithm, key)) {
                int block = cipher.BlockSize / 8;
                if (data.Length < block) throw new EdiEngineException(1234, "The encrypted data is too short.");
                cipher.IV = Pb.o(data, 0, block);
                return cipher.CreateDecryptor().TransformFinalBlock(data, block, data.Length - block);
            }
        }

        /// <summary>Base64 cipher value of data encrypted with the key (IV first).</summary>
        public static string U(byte[] data, string algorithm, ur key) { return System.Convert.ToBase64String(Encrypt(data, algorithm, key.m())); }

        /// <summary>The plain bytes of a Base64 cipher value.</summary>
        public static byte[] l(string cipherValue, string algorithm, ur key) { return Decrypt(System.Convert.FromBase64String(cipherValue.Trim()), algorithm, key.m()); }

        private static byte[] All(EngineStream input) {
            MemoryOutputStream all = new MemoryOutputStream();
            byte[] chunk = new byte[8192];
            int read;
            while ((read = input.ca(chunk)) > 0) all.Q(chunk, 0, read);
            return all.x();
        }

        /// <summary>Encrypts the input stream into the output stream (IV first).</summary>
        public static void w(EngineStream input, EngineStream output, string algorithm, ur key) { output.cz(Encrypt(All(input), algorithm, key.m())); }

        /// <summary>Decrypts the input stream (IV first) into the output stream.</summary>
        public static void C(EngineStream input, EngineStream output, string algorithm, ur key) { output.cz(Decrypt(All(input), algorithm, key.m())); }

        private static System.Security.Cryptography.RSAEncryptionPadding Padding(string algorithm, string digest) {
            if (algorithm.EndsWith("rsa-1_5")) return System.Security.Cryptography.RSAEncryptionPadding.Pkcs1;
            string hash = Pb.Dp(digest) ? "SHA1" : DigestName(digest).ToUpper();
            return System.Security.Cryptography.RSAEncryptionPadding.CreateOaep(new System.Security.Cryptography.HashAlgorithmName(hash));
        }

        /// <summary>Base64 of the key encrypted for the recipient certificate.</summary>
        public static string j(ur key, string algorithm, string digest, string mgf, CertificateObject recipient, string oaepParams) {
            System.Security.Cryptography.RSA rsa = recipient.Cert().PublicKey.Key as System.Security.Cryptography.RSA;
            if (rsa == null) throw new EdiEngineException(1235, "The recipient certificate has no RSA key.");
            return System.Convert.ToBase64String(rsa.Encrypt(key.m(), Padding(algorithm, digest)));
        }

        /// <summary>Decrypts a Base64 encrypted key with the certificate's private key into key.</summary>
        public static void w(string cipherValue, string digest, CertificateObject cert, string mgf, string oaepParams, ur key) {
            System.Security.Cryptography.RSA rsa = cert.xL() as System.Security.Cryptography.RSA;
            if (rsa == null) throw new EdiEngineException(1235, "The decryption certificate has no RSA private key.");
            string algorithm = Pb.Dp(digest) && Pb.Dp(mgf) ? "rsa-1_5" : "rsa-oaep";
            key.v(rsa.Decrypt(System.Convert.FromBase64String(cipherValue.Trim()), Padding(algorithm, digest)));
        }

        /// <summary>Reads a document from a stream into the byte buffer.</summary>
        public static void C(EngineStream input, ByteBuffer document) { document.d(All(input)); }
    }
}

namespace velsaNo {
    using System;
    using System.Runtime.CompilerServices;
    using SBXMLCore;
    using SBXMLEnc;
    using SBXMLSec;

    /// <summary>
    /// A drop-in XML Decryption component.
    /// </summary>
    [aU("XMLDecryptor", 1801, "")]
    public class JVk : za {
        #region Fields
        protected IXMLDecryptorEvents parentComponent;
        protected SBXMLCore.TElXMLDOMDocument document;
        protected string inputFile;
        protected string outputFile;
        protected System.IO.Stream inputStream;
        protected System.IO.Stream outputStream;
        protected byte[] inputBytes;
        protected byte[] outputBytes;
        protected string keyName;
        protected string mimeType;
        protected bool writeBOM;
        protected string tempPath;
        protected string encoding;
        protected byte[] decryptedData;
        protected string encryptedDataLocation;
        protected JVz knownNamespaces;
        protected JVz knownNamespacesList;
        protected int encryptionAlgorithm;
        protected short encryptedDataType;
        protected bool useGCM;
        protected bool encryptKey;
        protected short keyEncryptionType;
        protected short keyTransportMethod;
        protected short keyWrapMethod;
        protected byte[] decryptionKey;
        protected byte[] keyEncryptionKey;
        protected JJP keyEncryptionCertificate;
        protected Jie keyInfo;
        protected JJN certificates;
        protected Jfe encryptedKey;
        protected string encryptedKeyXMLElement;
        #endregion

        #region Properties
        /// <summary>
        /// Specifies the name of the file where an XML document is stored.
        /// </summary>
        /// <p>The name of the file to decrypt.</p>
        public string s() => inputFile;

        public void a(string value) => inputFile = value;

        /// <summary>
        /// Specifies the name of the file where the processed XML document is to be stored.
        /// </summary>
        public string e() => outputFile;

        public void X(string value) => outputFile = value;

        /// <summary>
        /// Specifies the input stream to decrypt.
        /// </summary>
        /// <p>The stream to load the XML document from.</p>
        public System.IO.Stream P() => inputStream;

        public void w(System.IO.Stream value) => inputStream = value;

        /// <summary>
        /// Specifies the output stream.
        /// </summary>
        /// <p>The stream the processed XML document is written to.</p>
        public System.IO.Stream a() => outputStream;

        public void M(System.IO.Stream value) => outputStream = value;

        /// <summary>
        /// Contains the input XML data.
        /// </summary>
        /// <p>The XML data to operate upon when neither an input file nor an input stream is specified.</p>
        public byte[] U() => inputBytes;

        public void c(byte[] value) => inputBytes = aT.qd(value);

        /// <summary>
        /// Contains the processed XML document.
        /// </summary>
        /// <p>If neither an output file nor an output stream is specified, this property contains the processed document, otherwise this property is empty.</p>
        public byte[] j() => outputBytes;

        /// <summary>
        /// Contains the decrypted data.
        /// </summary>
        public byte[] M() => decryptedData;

        public void P(byte[] value) => decryptedData = aG.L(value);

        /// <summary>
        /// Specifies the character encoding of the document.
        /// </summary>
        /// <p>This property specifies the character encoding used when the component loads and saves the document.</p>
        public string c() => encoding;

        public void j(string value) => encoding = value;

        /// <summary>
        /// Specifies the location of the encrypted data elements.
        /// </summary>
        /// <p>This property specifies the path to the encrypted data elements within the document. If it is empty, all xenc:EncryptedData elements are processed.</p>
        public string L() => encryptedDataLocation;

        public void U(string value) => encryptedDataLocation = value;

        /// <summary>
        /// Returns the type of the XML encrypted data (element, content or external).
        /// </summary>
        public int X() {
            switch (encryptedDataType) {
                case 0:
                return 0;
                case 1:
                return 1;
                case 2:
                return 2;
                default:
                return 0;
            }
        }

        /// <summary>
        /// Returns the encryption algorithm of the processed data.
        /// </summary>
        public string h() => JfV.kc(encryptionAlgorithm);

        /// <summary>
        /// Indicates whether the data was encrypted in GCM mode.
        /// </summary>
        public bool v() => useGCM;

        /// <summary>
        /// Indicates whether the data key was itself encrypted.
        /// </summary>
        /// <p>True if the symmetric data key is transported in an encrypted key, false otherwise.</p>
        public bool kf() => encryptKey;

        /// <summary>
        /// Returns the key encryption type.
        /// </summary>
        public int ks() {
            switch (keyEncryptionType) {
                case 0:
                return 0;
                case 1:
                return 1;
                default:
                return 0;
            }
        }

        /// <summary>
        /// Returns the key transport method.
        /// </summary>
        public int ke() {
            switch (keyTransportMethod) {
                case 0:
                return 0;
                case 1:
                return 1;
                default:
                return 0;
            }
        }

        /// <summary>
        /// Returns the key wrap method.
        /// </summary>
        public string kP() => JiH.K(keyWrapMethod);

        /// <summary>
        /// Returns the key information of the processed data.
        /// </summary>
        public Jie ka() => keyInfo;

        /// <summary>
        /// Returns the certificates found in the key information.
        /// </summary>
        public JJN kU() => certificates;

        /// <summary>
        /// Specifies the symmetric key to use when performing data decryption.
        /// </summary>
        /// <p>This property holds the symmetric key used when the data key is not encrypted.</p>
        public byte[] kj() => decryptionKey;

        public void v(byte[] value) => decryptionKey = aG.L(value);

        /// <summary>
        /// Specifies the X.509 certificate to use for key decryption.
        /// </summary>
        /// <p>This certificate is used to decrypt the encrypted key when the key is transported with a certificate.</p>
        public JJP kM() => keyEncryptionCertificate;

        public void Y(JJP value) {
            // Assigning the same instance returns early, because the release below would otherwise
            // free the object being assigned.
            if ((object)value == (object)keyEncryptionCertificate) return;
            object i = keyEncryptionCertificate;
            aT.j(ref i);
            keyEncryptionCertificate = (JJP)i;
            // A non-null value is deep-cloned, so the component owns its own copy and the caller
            // keeps ownership of the one passed in.
            if (zq.ka(value)) {
                keyEncryptionCertificate = new JJP();
                value.sT().Clone((SBX509.TElX509Certificate)keyEncryptionCertificate.sT(), true);
            }
        }

        /// <summary>
        /// Specifies the key decryption key.
        /// </summary>
        /// <p>This property specifies the symmetric key used to decrypt the encrypted key.</p>
        public byte[] kc() => this.keyEncryptionKey;

        public void D(byte[] value) => this.keyEncryptionKey = aG.L(value);

        /// <summary>
        /// Returns the encrypted key information.
        /// </summary>
        public Jfe kL() => encryptedKey;
        #endregion

        #region Methods
        /// <summary>
        /// Returns the value of a configuration setting.
        /// </summary>
        /// <param name="name">Property name</param>
        protected override string EQ(string name) {
            if (aT.EW(name, "KeyName")) return xT().xA(keyName); else if (aT.EW(name, "MimeType")) return xT().xA(mimeType); else if (aT.EW(name, "WriteBOM")) return xT().xA(writeBOM); else if (aT.EW(name, "EncryptedKeyXMLElement")) return xT().xA(encryptedKeyXMLElement); else if (aT.EW(name, "TempPath")) return xT().xA(tempPath); else return base.EQ(name);
        }

        /// <summary>
        /// Sets the value of a configuration setting.
        /// </summary>
        /// <param name="name">Property name</param>
        /// <param name="value">Property value</param>
        protected override void S(string name, string value) {
            if (aT.EW(name, "WriteBOM")) writeBOM = xT().q(value); else if (aT.EW(name, "EncryptedKeyXMLElement")) encryptedKeyXMLElement = xT().L(value); else if (aT.EW(name, "TempPath")) tempPath = xT().L(value); else base.S(name, value);
        }

        /// <summary>
        /// Resets the component.
        /// </summary>
        /// <p>This method is used to set the component's properties to their default values and clear all allocated internal buffers.</p>
        protected override void xN() {
            base.xN();
            ResetState();
        }

        private void ResetState() {
            // Passing null releases any held certificate and leaves the field null.
            Y(null);
            object temp = document;
            aT.j(ref temp);
            document = (SBXMLCore.TElXMLDOMDocument)temp;
            // The document is rebuilt on each decrypt, so between runs it is always null.
            document = null;
            knownNamespaces.Clear();
            keyInfo.Clear();
            certificates.Clear();
            encryptedKey.I();
            inputFile = "";
            outputFile = "";
            inputStream = null;
            outputStream = null;
            decryptedData = aT.P();
            encryptedDataLocation = "";
            encoding = "";
            keyName = "";
            mimeType = "";
            writeBOM = true;
            tempPath = "";
            // The defaults are the same codes that decrypting aes256-cbc sets, and the key wrap
            // code is kept as given.
            encryptionAlgorithm = 28679;
            useGCM = false;
            encryptedDataType = 0;
            encryptKey = false;
            keyEncryptionType = 0;
            keyTransportMethod = 0;
            keyWrapMethod = 6;
            decryptionKey = aT.P();
            this.keyEncryptionKey = aT.P();
            encryptedKeyXMLElement = "";
        }

        protected void LoadKeyInfo(SBXMLSec.TElXMLKeyInfo info) {
            keyInfo.M(info);
            certificates.Clear();
            int count = info.Count;
            for (int index = 0; index < count; index++) {
                SBXMLSec.TElXMLKeyInfoItem item = info[index];
                if (item is SBXMLSec.TElXMLKeyInfoX509Data) {
                    SBXMLSec.TElXMLKeyInfoX509Data x509Data = item as SBXMLSec.TElXMLKeyInfoX509Data;
                    if (zq.ka(x509Data.Certificate)) JfM.U(x509Data.Certificate, certificates, false, true, false);
                    if (zq.ka(x509Data.CertStorage)) JfM.d(x509Data.CertStorage, certificates, false, true, false);
                }
            }
        }

        private void LoadDocument() {
            try {
                this.U(0, "XMLDecryptor.BeforeOpenDocument.XMLDocument", (object)document);
                // An input file takes precedence, then the input stream, and the in-memory bytes
                // are used only when neither is set.
                if (!aT.a(inputFile)) document.LoadFromFile(inputFile, encoding, true); else {
                    System.IO.Stream source;
                    if (inputStream == null) source = zq.a(inputBytes); else source = inputStream;
                    try {
                        document.LoadFromStream(source, encoding, true);
                    } finally {
                        // Only a stream created here from the input bytes is released, while a
                        // caller's stream is left open.
                        if ((object)source != (object)inputStream) {
                            object temp = source;
                            aT.j(ref temp);
                            source = (System.IO.Stream)temp;
                        }
                    }
                }
                this.U(0, "XMLDecryptor.AfterLoadDocument.XMLDocument", (object)document);
            } catch (System.Exception ex) {
                // Load failures are rethrown through the component's error path with a fixed
                // message, so the original exception is wrapped.
                zq.Ep(ex, "Failed to load the file");
            }
        }

        private void SaveDocument() {
            try {
                this.U(0, "XMLDecryptor.BeforeSaveDocument.XMLDocument", (object)document);
                document.WriteBOM = writeBOM;
                // The output file takes precedence over the output stream, and when neither is set
                // the result goes to an internal memory stream.
                if (!aT.a(outputFile)) document.SaveToFile(outputFile, 0, encoding); else {
                    System.IO.Stream target;
                    if (outputStream == null) target = new System.IO.MemoryStream(); else target = outputStream;
                    try {
                        document.SaveToStream(target, 0, encoding);
                        // The output bytes are filled only in the memory case, so with a file or a
                        // caller's stream they stay empty.
                        if (outputStream == null) outputBytes = zq.j(target);
                    } finally {
                        // Only the internal memory stream is released, never the caller's output
                        // stream.
                        if ((object)target != (object)outputStream) {
                            object temp = target;
                            aT.j(ref temp);
                            target = (System.IO.Stream)temp;
                        }
                    }
                }
            } catch (System.Exception ex) {
                zq.Ep(ex, "Failed to save the file");
            }
        }

        private bool RequestDecryptionInfo() {
            // Without a parent component nobody can be asked for keys, so this reports cancel and
            // a failed decrypt is never retried.
            if (parentComponent == null) {
                return true;
            }
            // The flag starts as true, so the key attempt counts as cancelled unless the handler
            // clears it.
            bool[] cancel = aT.qg(true);
            parentComponent.FireDecryptionInfoNeeded(cancel);
            return aT.qm(cancel);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// XMLDecryptor class constructor.
        /// </summary>
        /// <p>Creates an instance of the XMLDecryptor class.</p>
        public JVk(object owner, object context) : base(owner, context) {
            if (owner is IXMLDecryptorEvents) parentComponent = (IXMLDecryptorEvents)owner;
            keyEncryptionCertificate = null;
            knownNamespaces = new JVz();
            // Both fields refer to the same list object, so a change made through either one shows
            // in the other.
            knownNamespacesList = knownNamespaces;
            document = null;
            keyInfo = new Jie();
            certificates = new JJN();
            encryptedKey = new Jfe();
            ResetState();
            // This call is made once per instance, after all fields have been set up.
            Jfd.e().X();
        }
        #endregion

        #region Destructors
        /// <summary>
        /// Releases the resources held by the XML Decryptor component.
        /// </summary>
        public override void xC() {
            object temp = certificates;
            aT.j(ref temp);
            certificates = (JJN)temp;
            temp = keyInfo;
            aT.j(ref temp);
            keyInfo = (Jie)temp;
            temp = document;
            aT.j(ref temp);
            document = (SBXMLCore.TElXMLDOMDocument)temp;
            temp = knownNamespaces;
            aT.j(ref temp);
            knownNamespaces = (JVz)temp;
            temp = keyEncryptionCertificate;
            aT.j(ref temp);
            keyEncryptionCertificate = (JJP)temp;
            temp = encryptedKey;
            aT.j(ref temp);
            encryptedKey = (Jfe)temp;
            base.xC();
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// Adds a namespace to the list of known namespaces.
        /// </summary>
        /// <p>This method adds a new namespace to the list of known namespaces.</p>
        [ae("AddKnownNamespace")]
        public void El(string XMLNamespacePrefix, string XMLNamespaceURI) {
            JVa knownNamespace = new JVa(XMLNamespacePrefix, XMLNamespaceURI);
            knownNamespaces.h(knownNamespace);
        }

        /// <summary>
        /// Decrypts the data.
        /// </summary>
        /// <p>Loads the document, decrypts every encrypted data element found and saves the result to the output file, the output stream or to memory.</p>
        [ae("Decrypt")]
        public void kX() {
            object temp = document;
            aT.j(ref temp);
            document = (SBXMLCore.TElXMLDOMDocument)temp;
            // Empty input bytes count the same as none, so an empty buffer is rejected along with
            // a missing file and stream.
            bool noInput = aT.a(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0);
            if (noInput) aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
            if (!aT.a(inputFile) && inputStream != null) aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
            // The file is checked here, before any loading, so a missing file raises this error
            // code and not a load failure.
            if (!aT.a(inputFile) && !System.IO.File.Exists(inputFile)) aT.Ed(39845889, "The input file does not exist");
            if (!aT.a(outputFile) && outputStream != null) aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
            // Output from an earlier run is cleared first, so a failed run never leaves stale
            // bytes behind.
            outputBytes = aT.P();
            SBXMLCore.TElXMLNodeSet nodes = null;
            document = new SBXMLCore.TElXMLDOMDocument();
            try {
                LoadDocument();
                try {
                    // Locate the encrypted data elements
                    if (aT.a(encryptedDataLocation)) {
                        SBXMLCore.TElXMLNamespaceMap namespaceMap = new SBXMLCore.TElXMLNamespaceMap();
                        try {
                            namespaceMap.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
                            nodes = document.SelectNodes("//xenc:EncryptedData", namespaceMap);
                        } finally {
                            temp = namespaceMap;
                            aT.j(ref temp);
                            namespaceMap = (SBXMLCore.TElXMLNamespaceMap)temp;
                        }
                    } else nodes = JiH.I(document, encryptedDataLocation, knownNamespaces);
                    // Check node set
                    if (!zq.ka(nodes) || nodes.Count == 0) aT.Ed(39845896, "XML document contains no xenc:EncryptedData element");
                    // Process the node set
                    int count = nodes.Count;
                    for (int index = 0; index < count; index++) {
                        SBXMLCore.TElXMLDOMNode node = nodes[index];
                        // Nodes that are not elements, such as attributes or text picked by a
                        // custom location, are skipped silently.
                        if (!(node is SBXMLCore.TElXMLDOMElement)) continue;
                        SBXMLCore.TElXMLDOMElement element = node as SBXMLCore.TElXMLDOMElement;
                        SBXMLSec.TElXMLKeyInfoSymmetricData dataKeyData = null;
                        SBXMLSec.TElXMLKeyInfoSymmetricData keyEncryptionKeyData = null;
                        SBXMLSec.TElXMLKeyInfoX509Data certificateData = null;
                        SBXMLEnc.TElXMLDecryptor decryptor = new SBXMLEnc.TElXMLDecryptor((System.ComponentModel.Component)null);
                        try {
                            // When a separate encrypted key element is configured, it must exist,
                            // and the same element is reused for every data element.
                            if (!aT.a(encryptedKeyXMLElement)) {
                                SBXMLCore.TElXMLDOMElement keyElement = JiH.w(document, encryptedKeyXMLElement, knownNamespaces);
                                if (!zq.ka(keyElement)) aT.Ed(39845896, "XML element not found: " + encryptedKeyXMLElement);
                                decryptor.Load(element, keyElement);
                            } else decryptor.Load(element);
                            // Set the values
                            decryptedData = aT.P();
                            encryptedDataType = decryptor.EncryptedDataType;
                            keyName = decryptor.KeyName;
                            mimeType = decryptor.MimeType;
                            encryptKey = decryptor.EncryptKey;
                            keyEncryptionType = decryptor.KeyEncryptionType;
                            keyTransportMethod = decryptor.KeyTransportMethod;
                            keyWrapMethod = decryptor.KeyWrapMethod;
                            string algorithm = decryptor.EncryptedData.EncryptionMethod.Algorithm;
                            useGCM = false;
                            // Algorithm URIs are matched exactly, and any URI not in this list
                            // stops the whole run. The GCM variants reuse the AES codes of the
                            // same key size and set the GCM flag.
                            if (algorithm == "http://www.w3.org/2001/04/xmlenc#tripledes-cbc") encryptionAlgorithm = 28675; else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes128-cbc") encryptionAlgorithm = 28677; else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes192-cbc") encryptionAlgorithm = 28678; else if (algorithm == "http://www.w3.org/2001/04/xmlenc#aes256-cbc") encryptionAlgorithm = 28679; else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes128-gcm") {
                                encryptionAlgorithm = 28677;
                                useGCM = true;
                            } else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes192-gcm") {
                                encryptionAlgorithm = 28678;
                                useGCM = true;
                            } else if (algorithm == "http://www.w3.org/2009/xmlenc11#aes256-gcm") {
                                encryptionAlgorithm = 28679;
                                useGCM = true;
                            } else if (algorithm == "http://www.w3.org/2001/04/xmlenc#des-cbc") encryptionAlgorithm = 28674; else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc") encryptionAlgorithm = 28697; else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc") encryptionAlgorithm = 28698; else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc") encryptionAlgorithm = 28699; else if (algorithm == "http://www.w3.org/2001/04/xmldsig-more#arcfour") encryptionAlgorithm = 28673; else if (algorithm == "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc") encryptionAlgorithm = 28704; else aT.Ed(39845895, "Unsupported encryption algorithm");
                            // The key info is read from the encrypted key when there is one,
                            // otherwise from the data itself, so the host sees the hints for the
                            // key it must supply.
                            if (encryptKey) LoadKeyInfo(decryptor.EncryptedData.EncryptedKey.KeyInfo); else LoadKeyInfo(decryptor.EncryptedData.KeyInfo);
                            // Decrypt the data
                            while (true) {
                                // The host is asked before every attempt, so it can change keys
                                // between retries.
                                bool cancel = RequestDecryptionInfo();
                                if (encryptKey) {
                                    // A key encryption type of zero needs the certificate, and any
                                    // other value uses the symmetric key decryption key.
                                    if (keyEncryptionType == 0) {
                                        if (!zq.ka(keyEncryptionCertificate)) aT.Ed(1048578, "No key decryption certificate has been provided");
                                        certificateData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
                                        certificateData.Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                                        // The decryptor gets its own clone of the certificate, so
                                        // it can be released in the finally block without touching
                                        // the stored one.
                                        keyEncryptionCertificate.sT().Clone(certificateData.Certificate, true);
                                        decryptor.KeyEncryptionKeyData = certificateData;
                                    } else {
                                        if (this.keyEncryptionKey == null || this.keyEncryptionKey.Length == 0) aT.Ed(1048578, "Key decryption key is empty");
                                        keyEncryptionKeyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
                                        keyEncryptionKeyData.Key.Key = this.keyEncryptionKey;
                                        decryptor.KeyEncryptionKeyData = keyEncryptionKeyData;
                                    }
                                } else {
                                    if (decryptionKey == null || decryptionKey.Length == 0) aT.Ed(1048578, "No decryption key provided");
                                    dataKeyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
                                    dataKeyData.Key.Key = decryptionKey;
                                    decryptor.KeyData = dataKeyData;
                                }
                                int errorCode = decryptor.Decrypt(document);
                                if (errorCode == 0) {
                                    break;
                                }
                                // Only a wrong-key error matching the key mode is retried, and
                                // only while the host has not cancelled. Any other error ends the
                                // run with that error code.
                                bool retry = !cancel && ((!decryptor.EncryptKey && errorCode == 34096) || (decryptor.EncryptKey && errorCode == 34128));
                                if (retry) continue;
                                aT.Ed(errorCode, "Failed to decrypt data");
                            }
                            // Process the result
                            decryptedData = aG.L(decryptor.DecryptedData);
                            if (decryptor.EncryptedDataType == 2) {
                                if (parentComponent != null) parentComponent.FireSaveExternalData(decryptor.DecryptedData);
                                element.ParentNode.RemoveChild(element);
                            } else if (zq.ka(decryptor.DecryptedNode)) {
                                element.ParentNode.ReplaceChild(decryptor.DecryptedNode, element);
                                // The node is cleared from the decryptor after moving it into the
                                // document, so releasing the decryptor does not free it.
                                decryptor.DecryptedNode = null;
                            } else if (decryptor.EncryptedDataType == 1 && zq.ka(decryptor.DecryptedNodeList)) {
                                SBXMLCore.TElXMLDOMNode parent = element.ParentNode;
                                int nodeCount = decryptor.DecryptedNodeList.Length;
                                // Content nodes are cloned into place ahead of the element in
                                // their original order, and then the element is removed.
                                for (int nodeIndex = 0; nodeIndex < nodeCount; nodeIndex++) {
                                    parent.InsertBefore(decryptor.DecryptedNodeList[nodeIndex].CloneNode(true), element);
                                }
                                parent.RemoveChild(element);
                            }
                        } finally {
                            temp = dataKeyData;
                            aT.j(ref temp);
                            dataKeyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)temp;
                            temp = keyEncryptionKeyData;
                            aT.j(ref temp);
                            keyEncryptionKeyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)temp;
                            temp = certificateData;
                            aT.j(ref temp);
                            certificateData = (SBXMLSec.TElXMLKeyInfoX509Data)temp;
                            temp = decryptor;
                            aT.j(ref temp);
                            decryptor = (SBXMLEnc.TElXMLDecryptor)temp;
                        }
                    }
                } catch (aY) {
                    throw;
                } catch (System.Exception ex) {
                    zq.Ep(ex, "Failed to decrypt data");
                }
                // The document is saved only if it still has a root element, since decrypting the
                // root element away can leave it empty.
                if (zq.ka(document.DocumentElement)) SaveDocument();
            } finally {
                temp = nodes;
                aT.j(ref temp);
                nodes = (SBXMLCore.TElXMLNodeSet)temp;
                temp = document;
                aT.j(ref temp);
                document = (SBXMLCore.TElXMLDOMDocument)temp;
            }
        }

        /// <summary>
        /// All instances share one static descriptor object.
        /// </summary>
        public override aN.sd xT() => JVk.HP.Instance;
        #endregion
        #region Property Indexers

        /// <summary>
        /// Returns the type of the XML encrypted data (element, content or external).
        /// </summary>
        [ar("XMLEncryptedDataType")]
        public int y_ {
            get {
                return X();
            }
        }

        /// <summary>
        /// Returns the key encryption type.
        /// </summary>
        [ar("XMLKeyEncryptionType")]
        public int k {
            get {
                return ks();
            }
        }

        /// <summary>
        /// Returns the key transport method.
        /// </summary>
        [ar("XMLKeyTransportMethod")]
        public int z_ {
            get {
                return ke();
            }
        }
        #endregion

        public class HP : za.se {
            internal static readonly JVk.HP Instance = new JVk.HP();
            public HP() {
            }
            public override System.Type xH() => typeof(JVk);
            public override object p(object owner, object context) => new JVk(owner, context);
            public override void xd() => base.xd();
            public override void xS() => base.xS();
        }
    }
}

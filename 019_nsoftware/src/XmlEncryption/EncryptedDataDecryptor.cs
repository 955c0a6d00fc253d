/*
 * Decrypts XML Encryption content while the base writer streams a document through this instance.
 * Decrypt or DecryptAsync stores the inputs, resets the per-run state and flushes, which drives
 * calls into HandleElement and HandleText. When an EncryptedData element starts, its descriptor
 * and any matching EncryptedKey descriptor are looked up and the symmetric key is obtained. That
 * key is either the supplied key buffer or an RSA-unwrapped key that uses the certificate.
 * CipherValue text is then streamed into one StreamDecryptor, which is finished when the element
 * ends. Everything inside EncryptedData or EncryptedKey is withheld from the base writer.
 */
using System.Threading.Tasks;

namespace XmlEncryption {
    internal sealed class EncryptedDataDecryptor : NamespaceScopeWriter {
        private EncryptionSettings settings;
        private EntryList dataList;
        private EntryList keyList;
        private ByteBuffer2 keyBuffer;
        private CertificateRef certificate;
        /// <summary>
        /// Positions of the last descriptor taken from dataList and keyList; -1 means none taken
        /// yet, so the next fallback lookup starts at index 0.
        /// </summary>
        private int dataIndex;
        private int keyIndex;
        /// <summary>
        /// Flags for where the parser is; set on start tags and cleared on end tags in
        /// HandleElement.
        /// </summary>
        private bool inEncryptedKey;
        private bool inEncryptedData;
        private bool inCipherValue;
        /// <summary>
        /// A single decryptor is reused for every EncryptedData element and initialized again at
        /// each start tag.
        /// </summary>
        private StreamDecryptor decryptor = new StreamDecryptor();
        private ByteBuffer3 decryptedXml = new ByteBuffer3();

        public EncryptedDataDecryptor() : base(null, new object()) {}

        /// <summary>
        /// All fields are reset before flushing so the instance can be reused; stale indices would
        /// make lookups skip descriptors.
        /// </summary>
        public async Task DecryptAsync(EncryptionSettings settings, EntryList dataList, EntryList keyList, 
            ByteBuffer2 keyBuffer, CertificateRef certificate) {
            this.settings = settings;
            this.dataList = dataList;
            this.keyList = keyList;
            this.keyBuffer = keyBuffer;
            this.certificate = certificate;
            dataIndex = -1;
            keyIndex = -1;
            inEncryptedKey = false;
            inEncryptedData = false;
            inCipherValue = false;
            decryptedXml.xF();
            r("Starting to decrypt EncryptedData content.");
            await FlushAsync();
            r("EncryptedData content decrypted.");
            LogDecryptedXml();
        }

        /// <summary>
        /// Synchronous twin of DecryptAsync; keep the two reset sequences identical.
        /// </summary>
        public void Decrypt(EncryptionSettings settings, EntryList dataList, EntryList keyList, 
            ByteBuffer2 keyBuffer, CertificateRef certificate) {
            this.settings = settings;
            this.dataList = dataList;
            this.keyList = keyList;
            this.keyBuffer = keyBuffer;
            this.certificate = certificate;
            dataIndex = -1;
            keyIndex = -1;
            inEncryptedKey = false;
            inEncryptedData = false;
            inCipherValue = false;
            decryptedXml.xF();
            r("Starting to decrypt EncryptedData content.");
            this.Flush();
            r("EncryptedData content decrypted.");
            LogDecryptedXml();
        }

        private void LogDecryptedXml() {
            decryptedXml.xF();
            v("Decrypted XML:");
            v(decryptedXml.xw());
        }

        /// <summary>
        /// The code treats nodeType 1 as a start tag, 2 as an end tag and 0 as text.
        /// </summary>
        protected internal override void HandleElement(int nodeType, string text, string prefix, 
            string name, string namespaceUri) {
            bool handled = false;

            if (nodeType == 1) {
                if (F(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
                    inEncryptedKey = true;
                }
                if (F(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
                    inEncryptedData = true;
                    r("Found EncryptedData element start tag, starting to decrypt.");
                    BeginEncryptedData();
                }
                // CipherValue inside an EncryptedKey is ignored here, because the wrapped key's
                // value is read from its descriptor instead.
                if (F(name, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && 
                    inEncryptedData && !inEncryptedKey) {
                    inCipherValue = true;
                }
            }

            if (nodeType == 0 && inCipherValue) {
                AppendCipherValue(text);
            }

            // This runs after start-tag flags are set and before end-tag flags are cleared, so the
            // EncryptedData and EncryptedKey tags themselves are suppressed along with their
            // content.
            if (inEncryptedKey || inEncryptedData) {
                handled = true;
            }

            if (nodeType == 2) {
                if (F(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
                    inEncryptedKey = false;
                }
                if (F(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
                    inEncryptedData = false;
                    EndEncryptedData();
                    r("Found EncryptedData element end tag, decrypt succeeded.");
                }
                // inEncryptedData is still true when CipherValue closes, because EncryptedData
                // closes later.
                if (F(name, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && 
                    inEncryptedData && !inEncryptedKey) {
                    inCipherValue = false;
                }
            }

            if (!handled) {
                base.HandleElement(nodeType, text, prefix, name, namespaceUri);
            }
        }

        /// <summary>
        /// Pairs the current element's Id attribute with a data descriptor, then finds its key
        /// descriptor by the descriptor's own Id.
        /// </summary>
        private void BeginEncryptedData() {
            ByteBuffer3 idBuffer = new ByteBuffer3();
            idBuffer.v(((XmlNodeContext)this).c("Id"));
            EncryptedDataBuilder data = FindEncryptedData(idBuffer.xw());
            EncryptedDataBuilder key = FindEncryptedKey(data.Id.xw());
            string algorithm = c(data.EncryptionAlgorithm.xw());
            ByteBuffer3 digestMethod = new ByteBuffer3();

            if (key != null) {
                this.I(key.DigestMethod.xw(), digestMethod);
            }

            r(Be("Algorithm: {0}", algorithm));
            r(Be("DigestMethod Algorithm: {0}", digestMethod.xw()));

            settings.SetKeyName(algorithm);
            // <KeyName>
            if (key != null) {
                settings.SetAlgorithm(key.KeyInfo.A.xw());
            }
            else {
                if (data.KeyInfo.A.xu() > 0) {
                    settings.SetAlgorithm(data.KeyInfo.A.xw());
                }
            }
            settings.FireEncryptedDataInfo(data.Id.xw(), 
                this.f(data.EncryptionType.xw()), data.MimeType.xw());

            // No EncryptedKey means the caller-supplied keyBuffer is used directly as the
            // symmetric key.
            if (key == null) {
                this.decryptor.Initialize(this, keyBuffer, algorithm);
            }
            else {
                ByteBuffer2 symmetricKey = new ByteBuffer2(); ByteBuffer2 encryptedKey = new ByteBuffer2(); 
                bool useOaep = false;
                encryptedKey.e(key.CipherValue.xw());
                encryptedKey.o();

                // OAEP padding is chosen only when the key algorithm equals one of these two URIs;
                // any other value leaves plain RSA padding.
                if (Y("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", 
                        key.EncryptionAlgorithm.xw()) == 0  || 
                    Y("http://www.w3.org/2009/xmlenc11#rsa-oaep", 
                        key.EncryptionAlgorithm.xw()) == 0) {
                    r("Using OAEP.");
                    useOaep = true;
                }

                CryptoProcessor processor = new CryptoProcessor(null, new object()); 
                r("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
                processor.SetUseOaep(useOaep);

                if (useOaep) {
                    ByteBuffer3 mgfAlgorithm = new ByteBuffer3();
                    this.k(key.MgfAlgorithm.xw(), mgfAlgorithm);
                    // When the key descriptor names no MGF algorithm, MGF1 with SHA-1 is used.
                    if (mgfAlgorithm.xu() == 0) {
                        this.k("http://www.w3.org/2009/xmlenc11#mgf1sha1", mgfAlgorithm);
                    }
                    processor.SetMgf1HashAlgorithm(mgfAlgorithm.xw());

                    // OAEP parameters are passed only when the descriptor carries them.
                    if (key.OaepParams.xu() > 0) {
                        ByteBuffer3 oaepParams = new ByteBuffer3();
                        ByteBuffer3 oaepValue = new ByteBuffer3();
                        oaepParams.k(key.OaepParams.xw());
                        oaepParams.CB();
                        BufferCipher.Y(oaepParams.xg(), oaepParams.xu(), oaepValue);
                        processor.SetOaepParams(oaepValue.xw());
                    }
                }

                processor.SetDataBuffer(encryptedKey.m());
                // When the key has no DigestMethod, SHA1 is the hash used.
                if (digestMethod.xu() > 0) {
                    processor.SetHashAlgorithmId(G(digestMethod.xw()));
                }
                else {
                    processor.SetHashAlgorithmId(G("SHA1"));
                }
                processor.SetPrivateKey(certificate);
                processor.Encrypt();
                symmetricKey.o(processor.GetOutputBuffer());
                r("SymmetricKey decrypted.");
                // The unwrapped key replaces keyBuffer for this element only; keyBuffer itself is
                // left untouched.
                this.decryptor.Initialize(this, symmetricKey, algorithm);
            }
        }

        private void EndEncryptedData() {
            this.decryptor.Finish();
        }

        private void AppendCipherValue(string text) {
            this.decryptor.ProcessInput(text);
        }

        /// <summary>
        /// Returns the first descriptor whose Id equals id when the id check passes. Otherwise it
        /// returns the one after dataIndex, or null when the list is exhausted. Example: with two
        /// descriptors and no Id matches, successive calls return index 0, then 1, then null. A
        /// match also moves dataIndex, so later fallbacks continue after it.
        /// </summary>
        private EncryptedDataBuilder FindEncryptedData(string id) {
            for (int index = 0; index < dataList.Count; index++) {
                EncryptedDataBuilder data = (EncryptedDataBuilder)dataList[index];
                if (((Constants)this).r(id) > 0 && Y(id, data.Id.xw()) == 0) {
                    dataIndex = index;
                    return data;
                }
            }
            if (dataIndex + 1 < dataList.Count) {
                dataIndex++;
                return (EncryptedDataBuilder)dataList[dataIndex];
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// When the id check fails, keys are handed out in order after keyIndex. Otherwise the
        /// first key whose ReferenceUris contains id is returned, and keyIndex is not advanced.
        /// </summary>
        private EncryptedDataBuilder FindEncryptedKey(string id) {
            if (((Constants)this).r(id) == 0) {
                if (keyIndex + 1 < this.keyList.Count) {
                    keyIndex++;
                    return (EncryptedDataBuilder)this.keyList[keyIndex];
                }
                else {
                    return null;
                }
            }
            else {
                for (int index = 0; index < this.keyList.Count; index++) {
                    EncryptedDataBuilder key = (EncryptedDataBuilder)this.keyList[index];
                    if (!(key.ReferenceUris.G(id) == -1)) {
                        return key;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The base output is completed before settings completes its own output.
        /// </summary>
        protected internal override void CompleteOutput() {
            base.CompleteOutput();
            settings.CompleteOutput();
        }

        protected internal override async Task CompleteOutputAsync() {
            await base.CompleteOutputAsync();
            await settings.CompleteOutputAsync();
        }

        /// <summary>
        /// Text is copied into decryptedXml only when the context condition holds, while settings
        /// receives every text call.
        /// </summary>
        protected internal override void HandleText(int nodeType, string text) {
            if (((SignatureUtilities)this).k() != null) {
                if (((SignatureUtilities)this).k().iF() == 3) {
                    decryptedXml.k(text);
                }
            }
            settings.HandleText(nodeType, text);
        }
    }
}

/*
 * Decrypts EncryptedData elements in place while the document is parsed, so each one is replaced
 * by its plain text. Decrypt stores the already parsed EncryptedData and EncryptedKey lists and
 * the key material, then drives the parse. BE receives each parser event and tracks whether it is
 * inside an EncryptedKey, an EncryptedData or a CipherValue. At an EncryptedData start tag,
 * StartDecryption picks the matching data and key entries, unwraps the session key with RSA when a
 * key entry exists, and starts the shared DataDecryptor. CipherValue text is then fed to it chunk
 * by chunk, and the end tag flushes it. Decrypted text comes back through iB and is passed on to
 * owner.
 */
namespace XmlEncryption
{
    using System;

#pragma warning disable 1591

    sealed class EncryptedDataDecryptor2 : XmlProcessor
    {
	    private DecryptionListenerBase owner;
        private AttributeList encryptedDataList;
        private AttributeList encryptedKeyList;
	    private ByteBuffer2 decryptionKey;
        private CertificateHandle decryptionKeyCert;
        /// <summary>
        /// Position of the last entry handed out by FindEncryptedData. The value -1 means none yet,
        /// so the next fallback returns entry 0.
        /// </summary>
        private int dataIndex;
        private int keyIndex;
	    private bool inEncryptedKey;
	    private bool inEncryptedData;
	    private bool inCipherValue;
        /// <summary>
        /// One DataDecryptor is reused for every EncryptedData, and Start resets its IV and state
        /// each time.
        /// </summary>
        private DataDecryptor dataDecryptor = new DataDecryptor();
	    private global::ByteBuffer decryptedXml = new global::ByteBuffer();

	    public EncryptedDataDecryptor2():base(null, new object())
        {
        }

        /// <summary>
        /// Both lists must hold EncryptedDataBuilder2 objects, as the casts in FindEncryptedData
        /// and FindEncryptedKey require. decryptionKey is used directly when an element has no
        /// matching EncryptedKey; otherwise decryptionKeyCert unwraps the session key.
        /// </summary>
        public void Decrypt(DecryptionListenerBase owner, AttributeList encryptedDataList, AttributeList encryptedKeyList, ByteBuffer2 decryptionKey, CertificateHandle decryptionKeyCert)
        {
		    this.owner = owner;
            this.encryptedDataList = encryptedDataList;
		    this.encryptedKeyList = encryptedKeyList;
            this.decryptionKey = decryptionKey;
            this.decryptionKeyCert = decryptionKeyCert;
            dataIndex = -1; // need to start at beginning of vector
		    keyIndex = -1; // need to start at beginning of vector
            this.inEncryptedKey = false;
            this.inEncryptedData = false;
            inCipherValue = false;
		    this.decryptedXml.G();

		    U("Starting to decrypt EncryptedData content.");
		    ((IFileSettings)this).GetFrameCount(); // parse the current document
		    U("EncryptedData content decrypted.");
		    this.LogDecryptedXml();
	    }

	    private void LogDecryptedXml()
	    {
		    this.decryptedXml.G();

		    l("Decrypted XML:");
		    l(decryptedXml.c());
	    }

        /// <summary>
        /// Event kinds used here are 1 for a start tag, 0 for text and 2 for an end tag. Every
        /// event inside an EncryptedKey or EncryptedData is kept from base.BE, so the encrypted
        /// markup never reaches the output; only the plain text sent through iB does.
        /// </summary>
        protected internal override void BE(int ruleResult, String intData, String data, String currentElementPath, String currentAttr)
	    {
		    bool handledEvent = false;

		    if (ruleResult == 1){
			    if (MatchesNodeSet(currentElementPath, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
				    inEncryptedKey = true;

			    if (MatchesNodeSet(currentElementPath, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")){
				    inEncryptedData = true;
				    U("Found EncryptedData element start tag, starting to decrypt.");
                    StartDecryption();
			    }
                // A CipherValue only counts when it is inside EncryptedData and not inside a
                // nested EncryptedKey, so the wrapped key's cipher text never reaches the data
                // cipher.
                if (MatchesNodeSet(currentElementPath, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && inEncryptedData && !inEncryptedKey){
				    inCipherValue = true;
			    }
		    }

            if (ruleResult == 0 && inCipherValue){
                this.DecryptChunk(intData);
            }

		    // Remove all EncryptedKey handling - Internal parser doesn't care about these.
            if (inEncryptedKey || inEncryptedData){
			    handledEvent = true;
            }

		    if (ruleResult == 2){
			    if (MatchesNodeSet(currentElementPath, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
				    inEncryptedKey = false;

			    if (MatchesNodeSet(currentElementPath, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")){
				    inEncryptedData = false;
				    this.FinishDecryption();
				    U("Found EncryptedData element end tag, decrypt succeeded.");
			    }

                if (MatchesNodeSet(currentElementPath, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && inEncryptedData && !inEncryptedKey){
				    inCipherValue = false;
			    }            
		    }
            
            if (!handledEvent){
                base.BE(ruleResult, intData, data, currentElementPath, currentAttr);
            }
	    }

        private void StartDecryption()
        {
		    global::ByteBuffer keyId = new global::ByteBuffer();
            keyId.l(((wwp)this).e("Id"));
		    EncryptedDataBuilder2 encryptedDataObject = FindEncryptedData(keyId.c());
		    // The key is looked up by the data entry's Id, which an EncryptedKey lists as a
		    // DataReference.
		    EncryptedDataBuilder2 sessKeyObj = this.FindEncryptedKey(encryptedDataObject.Id.c());

		    String encryptAlgorithm;
            encryptAlgorithm = ((PipeBase)this).a(encryptedDataObject.EncryptionAlgorithm.c());
            global::ByteBuffer sessKeyManagerDM = new global::ByteBuffer();
		    if (sessKeyObj != null)
		    {
                Y(sessKeyObj.DigestAlgorithm.c(), sessKeyManagerDM);
		    }

            U(cL("Algorithm: {0}", encryptAlgorithm));
            U(cL("DigestMethod Algorithm: {0}", sessKeyManagerDM.c()));

            owner.SetAlgorithmName(encryptAlgorithm);
		    if (sessKeyObj != null){
                owner.SetDigestAlgorithm(sessKeyObj.KeyInfo.KeyName.c());
			} else if (encryptedDataObject.KeyInfo.KeyName.l() > 0) {
                owner.SetDigestAlgorithm(encryptedDataObject.KeyInfo.KeyName.c());
            }

		    owner.FireEncryptedDataInfo(encryptedDataObject.Id.c(), ((PipeBase)this).e(encryptedDataObject.TypeUri.c()), encryptedDataObject.MimeType.c());

		    // With no EncryptedKey, decryptionKey is itself the symmetric key.
		    if (sessKeyObj == null)
		    {
			    dataDecryptor.Start(this, decryptionKey, encryptAlgorithm);
		    }
		    else
		    {
                ByteBuffer2 sessionKey = new ByteBuffer2();

                // prepare for decryption
                ByteBuffer2 den = new ByteBuffer2();
                bool useOAEP = false;

                den.I(sessKeyObj.CipherValue.c());
                den.f();
                // OAEP is used for either the 2001 rsa-oaep-mgf1p URI or the 2009 rsa-oaep URI;
                // any other key algorithm calls rsaKe.o(false).
                if (W("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", sessKeyObj.EncryptionAlgorithm.c()) == 0 ||
                    W("http://www.w3.org/2009/xmlenc11#rsa-oaep", sessKeyObj.EncryptionAlgorithm.c()) == 0){

                    U("Using OAEP.");
                    useOAEP = true;
                }

                RsaProcessor rsaKe = new RsaProcessor(null, new object());
		        U("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");

                rsaKe.o(useOAEP);
                if(useOAEP){
                    global::ByteBuffer mgfAlg = new global::ByteBuffer();
                    o(sessKeyObj.MgfAlgorithm.c(), mgfAlg);
                    if (mgfAlg.l() == 0){
                        o("", mgfAlg);
                    }
                    rsaKe.Mgf1HashAlgorithm(mgfAlg.c());

                    // include the OAEP parameters
                    if (sessKeyObj.OaepParams.l() > 0){
                        global::ByteBuffer temp = new global::ByteBuffer();
                        global::ByteBuffer dValue = new global::ByteBuffer();
                        temp.S(sessKeyObj.OaepParams.c());
                        temp.Ac();
                        Base64Codec.U(temp.f(), temp.l(), dValue);
                        rsaKe.OaepParameters(dValue.c());
                    }
                }
                rsaKe.G(den.Y());

                // When there is no DigestMethod, the RSA digest is "SHA1".
                if (sessKeyManagerDM.l() > 0){
                    rsaKe.e(o(sessKeyManagerDM.c()));
                }
                else{
                    rsaKe.e(o("SHA1"));
                }

                rsaKe.PrivateKeyCertificate(this.decryptionKeyCert);
                rsaKe.Decrypt();
                sessionKey.l(rsaKe.OutputData());

                U("SymmetricKey decrypted.");
                dataDecryptor.Start(this, sessionKey, encryptAlgorithm);
            }
        }

	    private void FinishDecryption()
	    {
		    dataDecryptor.yV();
	    }

	    private void DecryptChunk(String data)
	    {
		    dataDecryptor.OF(data);
	    }

        /// <summary>
        /// Example: with entries A, B and C and passedInId "B", entry 1 is returned and dataIndex
        /// becomes 1. A later call whose id matches nothing then returns C, and a call after that
        /// returns null.
        /// </summary>
        private EncryptedDataBuilder2 FindEncryptedData(String passedInId)
        {
            for (int i = 0; i < encryptedDataList.Count; i++){
                EncryptedDataBuilder2 encryptedDataObject = (EncryptedDataBuilder2) encryptedDataList[i];
                if(((CharsetProvider)this).e(passedInId) > 0 && W(passedInId, encryptedDataObject.Id.c()) == 0){
                    dataIndex = i;
                    return encryptedDataObject;
                }
            }

		    if (dataIndex + 1 < encryptedDataList.Count){
                dataIndex++;
			    return (EncryptedDataBuilder2)encryptedDataList[dataIndex];
            }else{
                return null;
            }
	    }

	    private EncryptedDataBuilder2 FindEncryptedKey(String referenceString)
	    {
            // When e(referenceString) is zero, keys are handed out in list order through keyIndex.
            // Otherwise the first key whose ReferenceUris contains the id is returned, or null if
            // none does.
            if (((CharsetProvider)this).e(referenceString) == 0){
                if (keyIndex + 1 < encryptedKeyList.Count){
                    keyIndex++;
                    return (EncryptedDataBuilder2)encryptedKeyList[keyIndex];
                }else{
                    return null;
                }
            }
            else{
                for (int i = 0; i < encryptedKeyList.Count; i++){
                    EncryptedDataBuilder2 enKey = (EncryptedDataBuilder2) encryptedKeyList[i];
                    if (enKey.ReferenceUris.I(referenceString) != -1){
                        return enKey;
                    }
                }

                return null;
            }
        }

	    protected internal override void Li()
	    {
            // Li runs on this processor first and then on owner.
            base.Li();
            owner.Li();	
        }

        /// <summary>
        /// Each piece of decrypted text goes to owner with its text type unchanged; the copy in
        /// decryptedXml is kept only at log level 3.
        /// </summary>
        protected internal override void iB(int nTextType, String szText)
	    {
		    if (((PipeBase)this).k() != null && ((PipeBase)this).k().GetLogLevel() == 3){
                decryptedXml.S(szText);
            }

		    owner.iB(nTextType, szText);
	    }
    }

#pragma warning restore 1591
}

/*
 * Holds the fields of one XML Encryption EncryptedData or EncryptedKey element, reads them from
 * the element's text and writes the element back out. ParseElement fills the fields through a wwp
 * parser, using paths rooted at /EncryptedData or /EncryptedKey, and KeyInfoBuilder2 handles the
 * KeyInfo child. Writing is split so that a caller can stream cipher text. WriteStartTag stops
 * inside an open CipherValue, the caller adds the content, and WriteEndTag closes the element and
 * adds any ReferenceList. IsEncryptedKey selects the element name and which optional parts are
 * read and written.
 */
namespace XmlEncryption
{
    using System;

#pragma warning disable 1591

    sealed class EncryptedDataBuilder2 : PipeBase, ICloneable
    {
        /// <summary>
        /// Chooses between the two element kinds for both parsing and writing; ResetPipe sets it to
        /// false.
        /// </summary>
        public bool IsEncryptedKey;
        public ByteBuffer Id = new ByteBuffer();  // Id
        public ByteBuffer DigestAlgorithm = new ByteBuffer();  // digest method
        public ByteBuffer EncryptionAlgorithm = new ByteBuffer();  // algorithm
        public ByteBuffer TypeUri = new ByteBuffer();  // type
        public KeyInfoBuilder2 KeyInfo = new KeyInfoBuilder2();// KeyInfo
        public ByteBuffer CipherValue = new ByteBuffer();  // cipher value
        public ByteBuffer MimeType = new ByteBuffer();  // mime type
        public ByteBuffer MgfAlgorithm = new ByteBuffer();  // mgf algorithm
        public ByteBuffer OaepParams = new ByteBuffer();// oaepp params
        /// <summary>
        /// Holds bare ids without the leading '#'. EncryptedDataDecryptor2 matches a data element's
        /// Id against this list to find its key.
        /// </summary>
        public StringList ReferenceUris = new StringList();  // list of data reference ids
        public ByteBuffer CarriedKeyName = new ByteBuffer();  // unsupported part

        public EncryptedDataBuilder2()
        {
            ResetPipe();
        }

        /// <summary>
	    /// Resets the member variables of EncryptedDataObject
	    /// </summary>
        public override void ResetPipe()
        {
            Id.G();
            EncryptionAlgorithm.G();
            DigestAlgorithm.G();
            TypeUri.G();
            CipherValue.G();
            CarriedKeyName.G();
            KeyInfo.ResetPipe();
	        MgfAlgorithm.G();
	        OaepParams.G();
            ReferenceUris.m();

	        IsEncryptedKey = false;
        }

        public void ParseElement(string xmlData, bool isEncryptedKey)
        {
            ByteBuffer path = new ByteBuffer();
            IsEncryptedKey = isEncryptedKey;

            // get tags /EncryptedData@Id, /EncryptedData@Type, /EncryptedData@MimeType 
            // tags /EncryptedKey@Id, /EncryptedKey@Type, /EncryptedKey@MimeType
            if (isEncryptedKey){
                // The {0} takes the suffix of each sub-path, so "/EncryptionMethod" becomes
                // /EncryptedKey/EncryptionMethod for a key and /EncryptedData/EncryptionMethod for
                // data.
                path.l("/EncryptedKey{0}");
            }
            else{
                path.l("/EncryptedData{0}");
            }
            wwp xmlParser = new wwp(null, new object());
            xmlParser.kw(true);
            xmlParser.OF(xmlData);
            v(xmlParser, cL(path.c(), ""), "Id", Id);
            v(xmlParser, cL(path.c(), ""), "Type", TypeUri);

            // MimeType is read only for EncryptedData, which matches WriteStartTag writing it only
            // for that kind.
            if (!isEncryptedKey){
                v(xmlParser, cL(path.c(), ""), "MimeType", MimeType);
            }

            // from EncryptionMethod, algorithm is required
            v(xmlParser, cL(path.c(), "/EncryptionMethod"), "Algorithm", EncryptionAlgorithm);

            // from EncryptionMethod for EncryptedKeys Only
            if (isEncryptedKey){
                // DigestMethod, MGF and OAEPparams are the RSA key transport settings that
                // EncryptedDataDecryptor2 uses to unwrap the session key.
                v(xmlParser, cL(path.c(), "/EncryptionMethod/DigestMethod"), "Algorithm", DigestAlgorithm);
                v(xmlParser, cL(path.c(), "/EncryptionMethod/MGF"), "Algorithm", MgfAlgorithm);
                l(xmlParser, cL(path.c(), "/EncryptionMethod/OAEPparams"), OaepParams);
            }

            // from KeyInfo
            KeyInfo.ParseKeyInfo(null, xmlParser, xmlData, cL(path.c(), ""), null, false);

            // from CipherData so CipherValue is not required here.
            l(xmlParser, cL(path.c(), "/CipherData/CipherValue"), CipherValue);

            // The ReferenceList path is fixed at /EncryptedKey, so this part only applies to a key
            // at the document root.
            if (isEncryptedKey && xmlParser.kp("/EncryptedKey/ReferenceList/DataReference")){
                xmlParser.kC("/EncryptedKey/ReferenceList");
                // from DataReferences
                int numRefs = xmlParser.Ah();
                for (int i = 0; i < numRefs; i++){
                    ByteBuffer id = new ByteBuffer();
                    // Children are addressed by 1-based position, hence i + 1: three DataReference
                    // children give [1], [2] and [3].
                    v(xmlParser, co("/EncryptedKey/ReferenceList/[{0}]", i + 1), "URI", id);
                    if (id.l() > 0){
                        // A leading '#' is dropped, so URI "#ED1" is stored as "ED1"; WriteEndTag
                        // puts the '#' back.
                        if(id.AP(0) == '#'){
                            id.AS(1);
                        }
                        ReferenceUris.U(id.c());
                    }
                }
            }
        }

        /// <summary>
        /// Writes from the opening tag through an open &lt;CipherData&gt;&lt;CipherValue&gt;, so
        /// the caller must append the content and then call WriteEndTag.
        /// </summary>
        public void WriteStartTag(ByteBuffer data)
        {
            // leaves out the CipherValue content; the caller writes it.
            ByteBuffer name = new ByteBuffer();
            if (IsEncryptedKey){
                name.l("EncryptedKey");
            }
            else{
                name.l("EncryptedData");
            }

            ByteBuffer idTag = new ByteBuffer();
            if(Id.l() > 0){
                idTag.l(cL("Id=\"{0}\" ",Id.c()));
            }

            ByteBuffer typeTag = new ByteBuffer();
            if (TypeUri.l() > 0){
                typeTag.l(cL("Type=\"{0}\"" ,TypeUri.c()));
            }

            // idTag carries its own trailing space, which keeps the Id and xmlns attributes apart.
            data.S(c("<{0} {1}", name.c(), idTag.c()));
            if (typeTag.l() == 0){
                // The XML Encryption namespace is declared as the default, so child elements
                // written without a prefix fall into it.
                data.S(cL("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
            }else{
                data.S(c("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", typeTag.c()));
            }

            if (!IsEncryptedKey && MimeType.l() > 0){
                data.S(cL(" MimeType=\"{0}\"",MimeType.c()));
            }
            data.S(" >");

            if (EncryptionAlgorithm.l() > 0){
                if(IsEncryptedKey){
                    ByteBuffer method = new ByteBuffer();
                    method.l(EncryptionAlgorithm.c());
                    // The 2001 rsa-oaep-mgf1p URI is replaced by the 2009 rsa-oaep URI when the
                    // digest is SHA-384 or SHA-512, or when an MGF other than mgf1sha1 is set. For
                    // example, digest sha512 with no MGF gives the 2009 URI, while digest sha256
                    // with no MGF keeps the 2001 one.
                    if(PipeBase.p(method.c(), "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")){
                        if (PipeBase.p(DigestAlgorithm.c(), "http://www.w3.org/2001/04/xmldsig-more#sha384") || PipeBase.p(DigestAlgorithm.c(), "http://www.w3.org/2001/04/xmlenc#sha512")){
                            method.l("http://www.w3.org/2009/xmlenc11#rsa-oaep");
                        }
                        
                        if (MgfAlgorithm.l() > 0 && !PipeBase.p(MgfAlgorithm.c(), "http://www.w3.org/2009/xmlenc11#mgf1sha1")){
                            method.l("http://www.w3.org/2009/xmlenc11#rsa-oaep");
                        }
                    }

                    data.S(cL("<EncryptionMethod Algorithm=\"{0}\">", method.c()));
                    
                    // A SHA-1 or empty digest writes no DigestMethod. On the reading side,
                    // EncryptedDataDecryptor2 falls back to "SHA1" when no digest is found, so
                    // both cases read back the same way.
                    if (DigestAlgorithm.l() > 0 && !PipeBase.p(DigestAlgorithm.c(), "http://www.w3.org/2000/09/xmldsig#sha1")){
                        data.S(c("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", DigestAlgorithm.c()));
                    }

                    if (MgfAlgorithm.l() > 0 && !PipeBase.p(MgfAlgorithm.c(), "http://www.w3.org/2009/xmlenc11#mgf1sha1")){
                        ByteBuffer mgfEl = new ByteBuffer();
                        mgfEl.l(c("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", MgfAlgorithm.c()));
                        data.S(mgfEl.c());
                    }

                    if (OaepParams.l() > 0){
                        data.S(cL("<OAEPparams>{0}</OAEPparams>", OaepParams.c()));
                    }

                    data.S("</EncryptionMethod>");
                }
                else{
                    // Data elements write a self-closing EncryptionMethod that carries only the
                    // algorithm.
                    data.S(cL("<EncryptionMethod Algorithm='{0}'/>",EncryptionAlgorithm.c()));
                }
            }

            ByteBuffer str = new ByteBuffer();
            // Passing true means a cached KeyInfo block is written only once, and the next write
            // rebuilds the KeyInfo from the fields.
            KeyInfo.WriteKeyInfo(str, true);
            data.S(str.c());
            data.S("<CipherData><CipherValue>");
        }

        /// <summary>
        /// Must follow WriteStartTag and the cipher text. The element name is worked out again from
        /// IsEncryptedKey, so that flag must not change in between.
        /// </summary>
        public void WriteEndTag(ByteBuffer data)
        {
	        ByteBuffer name = new ByteBuffer();
            if (IsEncryptedKey){
                name.l("EncryptedKey");
            }
            else{
                name.l("EncryptedData");
            }

            data.S("</CipherValue></CipherData>");

            // Only keys write a ReferenceList, with one DataReference per stored id and the '#'
            // restored.
            if (IsEncryptedKey && ReferenceUris.k() > 0){
                data.S("<ReferenceList>");
                for(int i = 0; i < ReferenceUris.k(); i++){
                    data.S(cL("<DataReference URI=\"#{0}\" />",ReferenceUris.k(i)));
                }
                data.S("</ReferenceList>");
            }

            data.S(cL("</{0}>",name.c()));
        }

        /// <summary>
        /// Writes the whole element, using the stored CipherValue as the content.
        /// </summary>
        public void WriteElement(ByteBuffer data)
        {
            // still missing the CipherValue element when first returned.
            WriteStartTag(data);
            data.S(CipherValue.c());
            WriteEndTag(data);
        }

        public object Clone()
        {
            // The copy gets its own buffers and list, filled value by value from this object.
            EncryptedDataBuilder2 cloneObj = new EncryptedDataBuilder2();
            cloneObj.Id.l(this.Id.c());
            cloneObj.EncryptionAlgorithm.l(this.EncryptionAlgorithm.c());
            cloneObj.DigestAlgorithm.l(this.DigestAlgorithm.c());
            cloneObj.MgfAlgorithm.l(this.MgfAlgorithm.c());
            cloneObj.OaepParams.l(this.OaepParams.c());
            cloneObj.TypeUri.l(this.TypeUri.c());
            cloneObj.CipherValue.l(this.CipherValue.c());
            for(int i = 0; i < this.ReferenceUris.k(); i++){
                cloneObj.ReferenceUris.U(this.ReferenceUris.k(i));
            }
            cloneObj.CarriedKeyName.l(this.CarriedKeyName.c());
            cloneObj.IsEncryptedKey = this.IsEncryptedKey;
            cloneObj.KeyInfo.KeyInfoId.l(this.KeyInfo.KeyInfoId.c());
            cloneObj.KeyInfo.KeyName.l(this.KeyInfo.KeyName.c());
            cloneObj.KeyInfo.KeyValue.l(this.KeyInfo.KeyValue.c());
            cloneObj.KeyInfo.X509Data.l(this.KeyInfo.X509Data.c());
            cloneObj.KeyInfo.RetrievalMethodType.l(this.KeyInfo.RetrievalMethodType.c());
            cloneObj.KeyInfo.RetrievalUri.l(this.KeyInfo.RetrievalUri.c());
            cloneObj.KeyInfo.TransformAlgorithms.l(this.KeyInfo.TransformAlgorithms.c());
            cloneObj.KeyInfo.CachedOutput.l(this.KeyInfo.CachedOutput.c());
            cloneObj.KeyInfo.ExtraXml.l(this.KeyInfo.ExtraXml.c());
            cloneObj.KeyInfo.CertificateParsed = this.KeyInfo.CertificateParsed;
            return cloneObj;
        }
    }


#pragma warning restore 1591
}

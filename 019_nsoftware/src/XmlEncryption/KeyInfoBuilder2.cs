/*
 * Reads and writes the XML Signature KeyInfo element found inside encrypted elements. ParseKeyInfo
 * fills the fields from a parsed document, can load a certificate from the X509Data or KeyValue
 * text, and reports failures through the manager's FireError. WriteKeyInfo either rebuilds the
 * element from the same fields or writes CachedOutput as is. Transforms are kept as one
 * comma-joined string, joined in ParseKeyInfo and split again in WriteKeyInfo.
 */
namespace XmlEncryption
{
    using System;
    
    #pragma warning disable 1591

    sealed class KeyInfoBuilder2 : PipeBase
    {
        /// <summary>
        /// Becomes true only after the certificate loads in ParseKeyInfo; any failure there leaves
        /// it false.
        /// </summary>
        public bool CertificateParsed;
        public ByteBuffer KeyInfoId = new ByteBuffer(); // Id
        public ByteBuffer KeyName = new ByteBuffer(); // KeyName
        public ByteBuffer KeyValue = new ByteBuffer(); // KeyValue
        public ByteBuffer X509Data = new ByteBuffer(); // X509Data
        public ByteBuffer RetrievalMethodType = new ByteBuffer(); // RetrievalMethod Type
        public ByteBuffer RetrievalUri = new ByteBuffer(); // RetrievalMethod URI
        public ByteBuffer TransformAlgorithms = new ByteBuffer(); // Transform (list of)
        /// <summary>
        /// When not empty, WriteKeyInfo writes this text as is instead of building the element from
        /// the fields.
        /// </summary>
        public ByteBuffer CachedOutput = new ByteBuffer(); // previously written block
        public ByteBuffer ExtraXml = new ByteBuffer(); // unsupported elements
        public StringList Certificates = new StringList(); // X509Certificates (list of)
        public KeyInfoBuilder2()
        {
            ResetPipe();
        }

	    // reset the member variables of KeyInfo
        public override void ResetPipe()
        {
            KeyInfoId.G();
            KeyName.G();
            KeyValue.G(); 
            X509Data.G();
            RetrievalMethodType.G();
            RetrievalUri.G();
            TransformAlgorithms.G();
            CachedOutput.G();
            Certificates.m();
            CertificateParsed = false;
        }

        /// <summary>
        /// xPath is the parent element's path, such as "/EncryptedKey", so the KeyInfo is found at
        /// xPath plus "/KeyInfo". When mCert is null the certificate step is skipped, and
        /// checkKeyInfo only has an effect when mCert is set.
        /// </summary>
        public void ParseKeyInfo(XmlEncryptionProcessor encryptionManager, wwp xmlParser, string keyInfoData, string xPath, CertificateHandle mCert, bool checkKeyInfo)
        {
            U("Parsing KeyInfo element:");
            U(keyInfoData);

            xmlParser.kw(true);
            xmlParser.OF(keyInfoData);
            // PGPData is refused with error 602 before any field is read.
            if (xmlParser.kp(c("{0}{1}", xPath, "/KeyInfo/PGPData"))){
                throw new EngineException(602, "PGPData format is not supported.");
            }

            v(xmlParser, c("{0}{1}", xPath, "/KeyInfo"), "id", KeyInfoId); // Id
            l(xmlParser, c("{0}{1}", xPath, "/KeyInfo/KeyName"), KeyName);
            v(xmlParser, c("{0}{1}", xPath, "/KeyInfo/RetrievalMethod"), "URI", RetrievalUri);
            v(xmlParser, c("{0}{1}", xPath, "/KeyInfo/RetrievalMethod"), "Type", RetrievalMethodType);
            n(xmlParser, c("{0}{1}", xPath, "/KeyInfo/X509Data"), X509Data);
            n(xmlParser, c("{0}{1}", xPath, "/KeyInfo/KeyValue"), KeyValue);
            // X509Data is wrapped in an X509Data element so that WriteKeyInfo can copy it out
            // unchanged and mCert can load it.
            if (X509Data.l() > 0)
            {
                X509Data.l(cL("<X509Data>{0}</X509Data>", X509Data.c()));
            }

            Certificates.m();
            string xCert = c("{0}{1}", xPath, "/KeyInfo/X509Data/X509Certificate");
            if (xmlParser.kp(xCert)){
                // Certificates are addressed by 1-based position: with two X509Certificate
                // children, [1] and [2] are found, [3] is missing, and the loop stops with two
                // entries.
                int i = 1;
                xCert = Y("{0}{1}[{2}]", xPath, "/KeyInfo/X509Data/X509Certificate", i);
                while (xmlParser.kp(xCert))
                {
                    xmlParser.kC(xCert);
                    Certificates.U(xmlParser.AB());
                    i++;
                    xCert = Y("{0}{1}[{2}]", xPath, "/KeyInfo/X509Data/X509Certificate", i);
                }
            }
             
            // count stays -1 when there is no Transforms element, so the loop below does not run.
            int count = -1;
            if (xmlParser.kp(c("{0}{1}", xPath, "/KeyInfo/RetrievalMethod/Transforms"))){
                xmlParser.kC(c("{0}{1}", xPath, "/KeyInfo/RetrievalMethod/Transforms"));
                count = xmlParser.Ah();
            }
            ByteBuffer tPath = new ByteBuffer();
            tPath.l(c("{0}{1}", xPath, "/KeyInfo/RetrievalMethod/Transforms"));
            int len = tPath.l();
            for (int i = 0; i < count; i++){
                // The base Transforms path is restored on each pass before the position is added,
                // giving .../Transforms/[1], then .../Transforms/[2], and so on.
                tPath.AO(len);
                tPath.S(co("/[{0}]", i + 1));
                xmlParser.kC(tPath.c());
                string alg = xmlParser.e("Algorithm");

                ByteBuffer tname = new ByteBuffer();
                G(alg, tname);

                // Two transforms give "first,second" in TransformAlgorithms, each name having been
                // passed through G first.
                if (TransformAlgorithms.l() > 0) {
                    TransformAlgorithms.S(",");
                }
                TransformAlgorithms.S(tname.c());
            }

            if (mCert != null)
            {
                if (X509Data.l() > 0 || KeyValue.l() > 0)
                {
                    ByteBuffer encodeCert = new ByteBuffer();
                    // X509Data takes priority when both are present; KeyValue is used only when
                    // X509Data is absent.
                    if (X509Data.l() > 0)
                    {
                        encodeCert.S(X509Data.c());
                    }
                    else
                    {
                        encodeCert.S(KeyValue.c());
                    }

                    try
                    {
                        mCert.o(ByteArrayHelper.nL(encodeCert.c()));
                        mCert.Y(17);
                        mCert.m("*");
                    }
                    catch (Exception e)
                    {
                        // A load failure fires error 611 when a manager is given and returns at
                        // once, leaving CertificateParsed false.
                        if (encryptionManager != null)
                        {
                            encryptionManager.FireError(611, "Failed to parse certificate: " + EngineException.c(e));
                        }
                        CertificateParsed = false;
                        return;
                    }

                    CertificateParsed = true;
                }
                else if (checkKeyInfo)
                {
                    // With neither X509Data nor KeyValue, error 611 is raised only when
                    // checkKeyInfo asks for it; otherwise nothing is reported.
                    if (encryptionManager != null)
                    {
                        encryptionManager.FireError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
                    }
                    CertificateParsed = false;
                }
            }
        }

        // writes the XML representation of this KeyInfo
        public void WriteKeyInfo(ByteBuffer data, bool clear)
        {
            // With clear set, a cached block is written only once, and the next call builds the
            // element from the fields.
            if (CachedOutput.l() > 0)
            {
                data.Aw(CachedOutput);
                if (clear){
                    CachedOutput.G();
                }
            }
            else
            {
                ByteBuffer start = new ByteBuffer();
                ByteBuffer mid = new ByteBuffer();
                ByteBuffer end = new ByteBuffer();
                
                // With an Id, the opening tag goes into mid rather than start, so an Id alone is
                // enough for the element to be written. Without an Id, start holds the opening
                // tag.
                if (KeyInfoId.l() > 0){
                    mid.S(c("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", KeyInfoId.c()));
                }
                else{
                    start.S(cL("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
                }

                if (KeyName.l() > 0){
                    mid.S(cL("<KeyName>{0}</KeyName>", KeyName.c()));
                }


                if (KeyValue.l() > 0){
                    mid.S(cL("<KeyValue>{0}</KeyValue>",KeyValue.c()));
                }

                if (RetrievalUri.l() > 0 || RetrievalMethodType.l() > 0 || TransformAlgorithms.l() > 0)
                {
                    mid.S("<RetrievalMethod");
                    if (RetrievalUri.l() > 0)
                    {
                        mid.S(cL(" URI=\"{0}\"", RetrievalUri.c()));
                    }

                    if (RetrievalMethodType.l() > 0)
                    {
                        mid.S(cL(" Type=\"{0}\"",RetrievalMethodType.c()));
                    }

                    // RetrievalMethod is self-closing unless transforms exist; each
                    // comma-separated name is passed through G before it is written.
                    if (TransformAlgorithms.l() > 0)
                    {
                        mid.S(">");

                        StringList tResults = new StringList();
                        Y(TransformAlgorithms.c(), ",", tResults);
                        if (tResults.k() > 0)
                        {
                            mid.S("<Transforms>");
                            for (int i = 0; i < tResults.k(); i++){
                                ByteBuffer tAlg = new ByteBuffer();
                                G(tResults.k(i), tAlg);
                                mid.S(cL("<Transform Algorithm=\"{0}\"></Transform>",tAlg.c()));
                            }
                            mid.S("</Transforms>");
                        }
                        mid.S("</RetrievalMethod>");
                    }
                    else
                    {
                        mid.S("/>");
                    }
                }

                if (X509Data.l() > 0){
                    mid.S(X509Data.c());
                }

                if (ExtraXml.l() > 0)
                {
                    mid.S(ExtraXml.c());
                }


                end.S("</KeyInfo>");

                // Nothing is written when mid is empty, for example with no Id and no child
                // fields, so an empty KeyInfo never appears.
                if (mid.l() > 0)
                {
                    data.S(start.c());
                    data.S(mid.c());
                    data.S(end.c());
                }
            }
        }
    }
    #pragma warning restore 1591
}

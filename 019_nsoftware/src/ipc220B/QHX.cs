/*
 * Encrypts and decrypts XML and holds the related settings. Encryption runs as two passes over
 * shared state. EncryptData has QHL produce EncryptedData and fill encryptedKeys and
 * encryptedKeyPaths, and InsertEncryptedKeys then has QHS place those keys at their XPaths.
 * Decryption parses EncryptedData and EncryptedKey elements into QHm lists and hands them to QHA
 * together with the key and certificate. Events go to the owner when it implements QbT, and nA
 * restores the defaults.
 */
namespace ipc220B {
    internal sealed class QHX : QHD, QbT, QvD {
        jGH decryptCert = null;
        bool useOAEP;
        QkY pendingItems = new QkY();
        QkY elementsToEncrypt = new QkY();
        QkY encryptedDataList = new QkY();
        QkY encryptedKeyList = new QkY();
        QbT eventSink = null;
        bool busy;
        jGH recipientCert;
        jEz encryptedDataElements = new jEz();
        jEz encryptedKeyElements = new jEz();
        jEY symmetricKey = new jEY();
        jEW keyName = new jEW();
        jEW encryptedKeyXPath = new jEW();
        jEz encryptedKeyPaths = new jEz();
        jEz encryptedKeys = new jEz();
        jEW outputData = new jEW();
        jEW encryptionAlgorithm = new jEW();
        jEW rsaHashAlgorithm = new jEW();
        jEW mgf1HashAlgorithm = new jEW();
        jEW oaepParams = new jEW();

        /// <summary>
        /// Only an owner that implements QbT receives events. A jAv thrown by nA during
        /// construction is caught and not rethrown.
        /// </summary>
        public QHX(object owner, object sync) : base(owner, sync) {
            if (owner is QbT) {
                eventSink = (QbT)owner;
            }
            try {
                busy = false;
                nA();
            } catch (jAv) {
            }
        }

        /// <summary>
        /// Each Fire method does nothing when there is no event sink.
        /// </summary>
        public override void FireError(int code, string description) {
            if (eventSink != null) eventSink.FireError(code, description);
        }

        public override void FireEncryptedDataInfo(string element, int type, string mimeType) {
            if (eventSink != null) eventSink.FireEncryptedDataInfo(element, type, mimeType);
        }

        public override void FireStatus(string message) {
            if (eventSink != null) eventSink.FireStatus(message);
        }

        public override void FireProgress(long bytesProcessed, int percentProcessed, int operation, bool[] cancel) {
            if (eventSink != null) eventSink.FireProgress(bytesProcessed, percentProcessed, operation, cancel);
        }

        public jGH Q() {
            return recipientCert;
        }

        public void G(jGH cert) {
            recipientCert = cert;
        }

        public jGH s() {
            return decryptCert;
        }

        public void O(jGH cert) {
            decryptCert = cert;
        }

        public byte[] L() {
            return symmetricKey.p();
        }

        public QkY B() {
            return elementsToEncrypt;
        }

        public void p(byte[] key) {
            symmetricKey.H(key);
        }

        public override string gi() {
            return encryptionAlgorithm.Q();
        }

        public override void qJ(string value) {
            encryptionAlgorithm.W(value);
        }

        public override void qC(bool value) {
            useOAEP = value;
        }

        public override bool gS() {
            return useOAEP;
        }

        public override void qu(string value) {
            keyName.W(value);
        }

        public override string gm() {
            return keyName.Q();
        }

        public override void qR(string value) {
            encryptedKeyXPath.W(value);
        }

        public override string gw() {
            return encryptedKeyXPath.Q();
        }

        public void M(string value) {
            rsaHashAlgorithm.W(value);
        }

        public string Y() {
            return rsaHashAlgorithm.Q();
        }

        public string r() {
            return mgf1HashAlgorithm.Q();
        }

        public void Y(string value) {
            mgf1HashAlgorithm.W(value);
        }

        public string W() {
            return oaepParams.Q();
        }

        public void I(string value) {
            oaepParams.W(value);
        }

        /// <summary>
        /// Entry point for encryption. The two passes must run in this order because the second
        /// consumes the key lists the first one fills. The finally block hands outputData to OG and
        /// clears it even when a pass throws.
        /// </summary>
        public void p() {
            ((QUz)this).I("Starting to encrypt XML.");
            gb();
            try {
                x(outputData);
                e(0, 100, 0, 0);
                EncryptData();
                InsertEncryptedKeys();
                e(0, 100, 100, 0);
            } finally {
                ((QUz)this).I("Finished encrypting XML.");
                ((QUz)this).OG(outputData.Q());
                outputData.a();
            }
        }

        /// <summary>
        /// Entry point for decryption. The input is read into a string first only when mwv is set
        /// or n is true, and the finally block passes base.Y() to OG and then calls e with an empty
        /// string.
        /// </summary>
        public void G() {
            ((QUz)this).I("Starting to decrypt XML.");
            gb();
            try {
                if (mwv != null || n) {
                    jEW input = new jEW();
                    x(input);
                    e(input.Q());
                }
                e(0, 100, 0, 0);
                ParseEncryptedData();
                DecryptData();
                e(0, 100, 100, 0);
            } finally {
                ((QUz)this).I("Finished decrypting XML.");
                ((QUz)this).OG(base.Y());
                e("");
            }
        }

        /// <summary>
        /// Resets the settings: 3DES as the algorithm, SHA1 for both the RSA and MGF1 hashes, no
        /// OAEP parameters, no decrypt certificate, OAEP off, an empty key, key name and XPath, and
        /// all lists cleared. recipientCert is left as it is.
        /// </summary>
        public override void nA() {
            base.nA();
            if (encryptedKeyElements == null) encryptedKeyElements = new jEz();
            if (encryptedDataElements == null) encryptedDataElements = new jEz();
            if (pendingItems == null) pendingItems = new QkY();
            if (elementsToEncrypt == null) elementsToEncrypt = new QkY();
            if (encryptedDataList == null) encryptedDataList = new QkY();
            if (encryptedKeyList == null) encryptedKeyList = new QkY();
            if (symmetricKey == null) symmetricKey = new jEY();
            if (keyName == null) keyName = new jEW();
            if (encryptedKeyPaths == null) encryptedKeyPaths = new jEz();
            if (encryptedKeys == null) encryptedKeys = new jEz();
            if (encryptedKeyXPath == null) encryptedKeyXPath = new jEW();
            if (outputData == null) outputData = new jEW();
            if (encryptionAlgorithm == null) encryptionAlgorithm = new jEW();
            if (rsaHashAlgorithm == null) rsaHashAlgorithm = new jEW();
            if (mgf1HashAlgorithm == null) mgf1HashAlgorithm = new jEW();
            if (oaepParams == null) oaepParams = new jEW();
            decryptCert = null;
            useOAEP = false;
            encryptionAlgorithm.W("3DES");
            encryptedKeyElements.L();
            encryptedDataElements.L();
            encryptedKeyPaths.L();
            encryptedKeys.L();
            rsaHashAlgorithm.W("SHA1");
            mgf1HashAlgorithm.W("SHA1");
            oaepParams.a();
            pendingItems.Clear();
            elementsToEncrypt.Clear();
            encryptedDataList.Clear();
            encryptedKeyList.Clear();
            symmetricKey.a();
            keyName.a();
            encryptedKeyXPath.a();
            outputData.a();
            O(2);
        }

        private void ParseEncryptedData() {
            QHN parser = new QHN();
            ((QUz)this).r(5);
            ((QUz)this).U(20);
            ((QUz)parser).Y(((QUz)this).Q());
            parser.OO(this);
            parser.G(encryptedDataElements, encryptedKeyElements);
            // At least one EncryptedData element is required; finding none gives error 609.
            if (encryptedDataElements.f() == 0) throw new jAv(609, "Required element \"<EncryptedData>\" is missing.");
            encryptedDataList.Clear();
            encryptedKeyList.Clear();

            ((QUz)this).r(25);
            ((QUz)this).U(40);
            for (int i = 0; i < encryptedDataElements.f(); i++) {
                QHm item = new QHm();
                encryptedDataList.Add(item);
                QHm added = (QHm)encryptedDataList[encryptedDataList.Count - 1];
                // Splits a 15-point span over the elements by integer division; with 4 elements
                // the boundaries are 0, 3, 7, 11 and 15.
                int start = 15 * i / encryptedDataElements.f();
                int end = 15 * (i + 1) / encryptedDataElements.f();

                QL(start, 0);
                added.G(encryptedDataElements.wh(i), false);
                QL(end, 0);
            }

            ((QUz)this).r(45);
            ((QUz)this).U(55);
            for (int i = 0; i < encryptedKeyElements.f(); i++) {
                QHm item = new QHm();
                encryptedKeyList.Add(item);
                QHm added = (QHm)encryptedKeyList[encryptedKeyList.Count - 1];
                // The same split over 10 points for EncryptedKey elements; with 3 keys the
                // boundaries are 0, 3, 6 and 10. The second argument to G is true here and false
                // for the data elements.
                int start = 10 * i / encryptedKeyElements.f();
                int end = 10 * (i + 1) / encryptedKeyElements.f();
                QL(start, 0);
                added.G(encryptedKeyElements.wh(i), true);
                QL(end, 0);
            }
        }

        /// <summary>
        /// The hash and OAEP settings go to the generator before m, because BeginEncryptedData
        /// reads them during m. The generator gets this instance as its parent, which supplies the
        /// algorithm, the OAEP flag, the key name and the XPath.
        /// </summary>
        private void EncryptData() {
            QHL generator = new QHL();
            qh(5);
            qy(70);
            ((QUz)generator).Y(((QUz)this).Q());
            generator.OO(this);
            generator.Y(outputData.Q());
            generator.a(mgf1HashAlgorithm.Q());
            generator.U(rsaHashAlgorithm.Q());
            generator.c(oaepParams.Q());
            generator.m(this, elementsToEncrypt, symmetricKey, recipientCert, encryptedKeys, encryptedKeyPaths);
        }

        /// <summary>
        /// Runs after EncryptData, on the same outputData and on the key lists that EncryptData
        /// filled. With no queued keys, the joined path list is empty.
        /// </summary>
        private void InsertEncryptedKeys() {
            QHS inserter = new QHS();
            qh(75);
            qy(95);
            qg(true);
            ((QUz)inserter).Y(((QUz)this).Q());
            inserter.M(outputData.Q());
            inserter.tg(this, encryptedKeys, encryptedKeyPaths);
        }

        private void DecryptData() {
            QHA decryptor = new QHA();
            ((QUz)this).r(60);
            ((QUz)this).U(95);
            qg(true);
            ((QUz)decryptor).Y(((QUz)this).Q());
            decryptor.OO(this);
            decryptor.I(this, encryptedDataList, encryptedKeyList, symmetricKey, decryptCert);
        }

        /// <summary>
        /// Handles named configuration settings, and each hash setting accepts two names. When
        /// setting.H() is true the current value is returned; otherwise the new value is stored and
        /// an empty string is returned. Unknown names go to the base.
        /// </summary>
        protected internal override string wX(jAT setting) {
            if (setting.B("KeyName")) {
                if (setting.H()) {
                    return gm();
                } else {
                    qu(setting.N());
                }
            } else if (setting.B("EncryptedKeyXPath")) {
                if (setting.H()) {
                    return encryptedKeyXPath.Q();
                } else {
                    encryptedKeyXPath.W(setting.N());
                }
            } else if (setting.B("RSAHashAlgorithm") || setting.B("OAEPRSAHashAlgorithm")) {
                if (setting.H()) {
                    return Y() ?? "";
                } else {
                    M(setting.O());
                }
            } else if (setting.B("MGF1HashAlgorithm") || setting.B("OAEPMGF1HashAlgorithm")) {
                if (setting.H()) {
                    return r() ?? "";
                } else {
                    Y(setting.O());
                }
            } else if (setting.B("OAEPParams")) {
                if (setting.H()) {
                    return W() ?? "";
                } else {
                    I(setting.O());
                }
            } else {
                return base.wX(setting);
            }
            return "";
        }
    }
}

/*
 * Encrypts selected parts of an XML stream into EncryptedData blocks. m() stores the caller's
 * element list, key, certificate and the two shared key lists, then joins every element's paths
 * into one comma list, or "/" when the list is empty. Fw receives each XML event: it opens a block
 * on the first matching start, sends text to the encryptor while the block is open, and closes the
 * block once every path of that element has ended. DX rejects the run if any listed element never
 * completed. Eb copies written text into a log that LogOutput emits and clears at the end.
 */
namespace ipc220B {
    internal sealed class QHL : QHD {
        /// <summary>
        /// One flag per entry of elementList, 0 until that element's EncryptedData block is
        /// finished and 1 after it; DX turns any remaining 0 into error 610.
        /// </summary>
        private jEz elementFound = new jEz();
        /// <summary>
        /// Lists owned by the caller. When a key is to be placed elsewhere, BeginEncryptedData
        /// appends the EncryptedKey XML and its target XPath to them as a pair, so both lists grow
        /// together.
        /// </summary>
        private jEz keyContents, keyPaths;
        /// <summary>
        /// Index into elementList of the element being encrypted. It is -1 when no element is open
        /// or when the element list is empty and the whole document is the target.
        /// </summary>
        int currentIndex;
        /// <summary>
        /// True from the start event that opened a block until the end event that closes it; while
        /// it is set, any further matching start must belong to the same element.
        /// </summary>
        bool inElement;
        /// <summary>
        /// Encryption type of the open element. Type 0 encrypts the element together with its tags;
        /// type 1 passes the element's own start and end events through and encrypts only what lies
        /// between them.
        /// </summary>
        int currentType;

        QHD parent;
        QkY elementList;
        jEY symmetricKey;
        jGH recipientCert;
        /// <summary>
        /// Comma list of matching paths whose end event has arrived for the open element;
        /// AllElementsClosed compares it with the element's own path list.
        /// </summary>
        jEW closedPaths = new jEW();

        QHG encryptor = new QHG();
        QHm encryptedData = new QHm();

        jEW outputLog = new jEW();
        /// <summary>
        /// Copied in through U, a and c before m runs. Empty values make BeginEncryptedData fall
        /// back to SHA1 for both hashes and leave the OAEP parameters unset.
        /// </summary>
        jEW rsaHashAlgorithm = new jEW();
        jEW mgf1HashAlgorithm = new jEW();
        jEW oaepParams = new jEW();
        public QHL() : base(null, new object()) {
        }

        /// <summary>
        /// Entry point for one run. encryptedKeys and encryptedKeyPaths are emptied here and filled
        /// during the run, so after m returns the caller finds the keys queued for later insertion
        /// in its own objects.
        /// </summary>
        public void m(QHD owner, QkY elements, jEY key, jGH cert, jEz encryptedKeys, jEz encryptedKeyPaths) {
            ((QUz)this).W("Starting to generate EncryptedData content.");
            ((QUz)this).W(QQ("Output file path: {0}.", s()));

            parent = owner;
            elementList = elements;
            symmetricKey = key;
            recipientCert = cert;
            keyPaths = encryptedKeyPaths;
            keyContents = encryptedKeys;
            currentIndex = -1;
            inElement = false;
            currentType = -1;

            int count = elementList.Count;
            elementFound.L();
            encryptedKeyPaths.L();
            encryptedKeys.L();

            // The flags are sized to the element count and zeroed below, so that DX can tell which
            // elements were never reached.
            elementFound.wX(count);

            closedPaths.a();
            outputLog.a();

            for (int i = 0; i < elementFound.f(); i++) {
                elementFound.tw(i, 0);
            }
            // Joins every element's path string; for example "/a/b" and "/c" give "/a/b,/c". With
            // no elements, the single path "/" selects the document as a whole.
            jEW paths = new jEW();
            for (int i = 0; i < elementList.Count; i++) {
                QHp element = (QHp)elementList[i];
                if (paths.N() > 0) {
                    paths.Q(",");
                }
                paths.Q(element.p());
            }
            if (elementList.Count == 0) {
                paths.Q("/");
            }

            G(paths.Q());

            O(2);

            QL(0, 0);

            W();

            QL(100, 0);
            ((QUz)this).W("EncryptedData content generated.");
            LogOutput();
        }

        private void LogOutput() {
            ((QUz)this).e("EncryptedData XML:");
            ((QUz)this).e(outputLog.Q());
            outputLog.a();
        }

        private int FindElementIndex(string path) {
            for (int i = 0; i < elementList.Count; i++) {
                QHp element = (QHp)elementList[i];
                jEz elementPaths = new jEz();
                tP(element.p(), ",", elementPaths);
                for (int j = 0; j < elementPaths.f(); j++) {
                    if (I(elementPaths.wh(j), path) == 0) {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Type 1 events open a block and type 2 events close one. The steps run in a fixed order:
        /// open on a start, route the event's text, check for closing on an end, and finally pass
        /// to the base handler any event that was neither encrypted nor already forwarded.
        /// </summary>
        protected internal override void Fw(int eventType, string text, string name, string prefix, string namespaceUri) {
            Qm(jAU.vA(text).Length, 0);
            QUo context = x();
            int index = -1;
            int type = 0;
            string path = null;
            // Only events whose context reports a match get a path and an element lookup; all
            // other events keep index -1 and type 0.
            bool matches = context != null && context.p();
            if (matches) {
                path = d();
                index = FindElementIndex(path);
            }
            if (index != -1) {
                QHp element = (QHp)elementList[index];
                type = element.L();
            }
            bool passedOn = false;
            if (eventType == 1) {
                if (matches) {
                    if (!inElement) {
                        inElement = true;
                        currentIndex = index;
                        currentType = type;
                        // For type 1 the start event is forwarded before BeginEncryptedData writes
                        // the header, so the header lands inside the kept element rather than in
                        // front of it.
                        if (currentType == 1) {
                            base.Fw(eventType, text, name, prefix, namespaceUri);
                            passedOn = true;
                        }
                        ((QUz)this).W(QQ("Current XML element matches encrypted data, XML element: {0}.", path));
                        BeginEncryptedData();
                    } else {
                        // A second matching start while a block is open is accepted only for the
                        // same element, such as another of its comma-listed paths. A different
                        // element would nest blocks, so it fails with error 610.
                        if (currentIndex != index) {
                            throw new jAv(610, "Invalid encrypted data.");
                        }
                    }
                }
            }
            bool encrypted = false;
            if (inElement) {
                if (currentType == 0) {
                    encrypted = true;
                } else if (currentType == 1) {
                    // For type 1, the matching start and end events stay in clear text and
                    // everything else inside is encrypted. For type 0, every event inside the
                    // block goes to the encryptor, including the element's own tags.
                    encrypted = !matches || (eventType != 1 && !(eventType == 2));
                }
                if (encrypted) {
                    WriteData(text);
                }
            }
            if (eventType == 2) {
                if (matches) {
                    if (closedPaths.N() > 0) {
                        closedPaths.Q(",");
                    }
                    closedPaths.Q(path);
                    // The block closes only when all of the element's paths have ended, so "/a,/b"
                    // needs both end events. The closed list is then reset for the next element.
                    if (AllElementsClosed()) {
                        closedPaths.a();
                        if (currentIndex != -1) {
                            elementFound.tw(currentIndex, 1);
                        }
                        FinishEncryptedData();
                        ((QUz)this).W(QQ("XML element \"{0}\" encrypted data generated.", path));
                        currentIndex = -1;
                        inElement = false;
                    }
                }
            }
            // For a type 1 element, the matching end event reaches this base call after
            // FinishEncryptedData has run, so the footer comes before the element's closing
            // output.
            if (!encrypted && !passedOn) {
                base.Fw(eventType, text, name, prefix, namespaceUri);
            }
        }

        /// <summary>
        /// Key length in bytes comes from the algorithm name. AES128 gives 128/8 = 16, DES
        /// gives 8, 3DES and AES192 give 24, and any other name gives 32.
        /// </summary>
        private void GenerateRandomKey(string algorithm, jEY key) {
            int size = 0;
            if (QUz.V(algorithm, "3DES")) {
                size = 192;
            } else if (QUz.V(algorithm, "AES128")) {
                size = 128;
            } else if (QUz.V(algorithm, "DES")) {
                size = 64;
            } else if (QUz.V(algorithm, "AES192")) {
                size = 192;
            } else {
                size = 256;
            }
            size /= 8;
            jEW randomBytes = new jEW();
            key.a();
            Qvj.G(randomBytes, size);
            key.to(randomBytes.H(), randomBytes.N());
        }

        /// <summary>
        /// Writes the EncryptedData header and starts the encryptor. A non-empty SymmetricKey is
        /// used as it is. If none is set but a RecipientCert is present, a fresh random key is made
        /// on every call, so each element gets its own key.
        /// </summary>
        private void BeginEncryptedData() {
            QHp element = null;
            if (currentIndex != -1) {
                element = (QHp)elementList[currentIndex];
            }
            string algorithm = parent.gi();
            jEW keyXml = new jEW();
            encryptedData.nF();
            if (currentIndex == -1) {
                encryptedData.R.W("");
            } else {
                encryptedData.R.W(element.T());
                encryptedData.A.W(element.U());
            }
            jEY key = null;
            jEY generatedKey = new jEY();
            if (symmetricKey.U() > 0) {
                key = symmetricKey;
            } else if (recipientCert != null) {
                ((QUz)this).W("SymmetricKey is empty, generating SymmetricKey using random bytes.");
                GenerateRandomKey(algorithm, generatedKey);
                key = generatedKey;
            }
            // With a certificate, the symmetric key is RSA-encrypted with it. Whether OAEP is used
            // comes from the parent, and the MGF1 and RSA hash names default to SHA1 when they are
            // empty.
            if (recipientCert != null) {
                ((QUz)this).W("Starting to encrypt SymmetricKey using RecipientCert.");
                ((QUz)this).W(QQ("Algorithm: RSA. Using OAEP: ", parent.gS() ? "True" : "False"));
                jEW cipherValue = new jEW();
                QUE rsa = new QUE(null, new object());
                rsa.On(recipientCert);
                rsa.M(parent.gS());
                rsa.I(key.p());
                if (mgf1HashAlgorithm.N() > 0) {
                    rsa.d(mgf1HashAlgorithm.Q());
                } else {
                    rsa.d("SHA1");
                }
                if (rsaHashAlgorithm.N() > 0) {
                    rsa.p(((QUz)this).M(rsaHashAlgorithm.Q()));
                } else {
                    rsa.p(((QUz)this).M("SHA1"));
                }
                if (oaepParams.N() > 0) {
                    rsa.x(oaepParams.Q());
                }
                rsa.Qm();
                jEY encrypted = new jEY();
                encrypted.H(rsa.j());
                cipherValue.W(jAU.ou(jAU.Q(encrypted.p(), false)));

                ((QUz)this).W("SymmetricKey encrypted.");
                ((QUz)this).e(QQ("Cipher value: ", cipherValue.Q()));

                QHm encryptedKey = new QHm();
                encryptedKey.B = true;
                if (K(parent.gm()) > 0) {
                    encryptedKey.mxq.I.W(parent.gm());
                }
                if (currentIndex != -1) {
                    if (K(element.T()) > 0) {
                        encryptedKey.P.wl(element.T());
                    }
                }
                // The algorithm URI names RSA-OAEP with MGF1 when OAEP is on, and RSA PKCS#1 v1.5
                // otherwise.
                encryptedKey.n.W(parent.gS() ? "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p" : "http://www.w3.org/2001/04/xmlenc#rsa-1_5");
                if (rsaHashAlgorithm.N() > 0) {
                    jEW digestUri = new jEW();
                    j(rsaHashAlgorithm.Q(), digestUri);
                    encryptedKey.H.W(digestUri.Q());
                }
                if (mgf1HashAlgorithm.N() > 0) {
                    jEW mgfUri = new jEW();
                    QUz.c(mgf1HashAlgorithm.Q(), mgfUri);
                    encryptedKey.m.W(mgfUri.Q());
                }
                if (oaepParams.N() > 0) {
                    jEW paramBytes = new jEW();
                    Qvj.M(oaepParams.Q(), paramBytes);
                    encryptedKey.u.a();
                    encryptedKey.u.H(paramBytes.H(), paramBytes.N());
                }
                encryptedKey.D.W(cipherValue.Q());
                encryptedKey.p(keyXml);

                ((QUz)this).W("EncryptedKey element generated.");
                ((QUz)this).e(QQ("EncryptedKey element: ", keyXml.Q()));

                // If the parent has no EncryptedKey XPath, the key XML is embedded in this
                // EncryptedData. Otherwise the key XML and the XPath are queued as a pair for
                // later insertion.
                if (K(parent.gw()) == 0) {
                    encryptedData.mxq.O.W(keyXml.Q());
                } else {
                    keyContents.wl(keyXml.Q());
                    keyPaths.wl(parent.gw());
                }
            } else {
                // Without a certificate only a preset key works; an empty key fails with error 612
                // before any header is written.
                if (symmetricKey.U() == 0) throw new jAv(612, "SymmetricKey or RecipientCert must be set.");
                key = symmetricKey;
                if (K(parent.gm()) > 0) {
                    encryptedData.mxq.I.W(parent.gm());
                }
            }
            x(algorithm, encryptedData.n);
            this.p(currentType, encryptedData.E);
            // The header goes out through Eb before encryptor.j receives this instance, the key
            // and the algorithm; WriteData and FinishEncryptedData rely on that setup.
            encryptedData.B = false;
            jEW header = new jEW();
            encryptedData.G(header);
            Eb(0, header.Q());
            encryptor.j(this, key, algorithm);
        }

        private void WriteData(string text) {
            encryptor.U(text);
        }

        /// <summary>
        /// encryptor.B runs before the footer is built and written through Eb.
        /// </summary>
        private void FinishEncryptedData() {
            jEW footer = new jEW();
            encryptor.B();
            encryptedData.O(footer);
            Eb(0, footer.Q());
        }

        /// <summary>
        /// Returns true at once when no element is open. Otherwise the closed list must have
        /// exactly as many entries as the element's path list, and every expected position must be
        /// marked. For expected "/a,/b", closed "/a" fails on the count, and closed "/a,/a" fails
        /// because "/b" stays unmarked.
        /// </summary>
        private bool AllElementsClosed() {
            if (closedPaths.U("/") || currentIndex == -1) return true;
            else {
                jEz closed = new jEz();
                jEz expected = new jEz();
                jEz seen = new jEz();
                QHp element = (QHp)elementList[currentIndex];
                tP(closedPaths.Q(), ",", closed);
                tP(element.p(), ",", expected);
                if (expected.f() != closed.f()) return false;
                else {
                    seen.wX(expected.f());
                    for (int i = 0; i < seen.f(); i++) {
                        seen.tw(i, 0);
                    }
                    for (int i = 0; i < closed.f(); i++) {
                        int position = expected.wu(closed.wh(i));
                        if (position != -1) {
                            seen.tw(position, 1);
                        }
                    }
                    for (int i = 0; i < seen.f(); i++) {
                        if (seen.wJ(i) == 0) return false;
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// The first element still flagged 0 raises error 610 naming its path, and the base DX runs
        /// only when every element was found. With an empty element list there is nothing to check.
        /// </summary>
        protected internal override void DX() {
            for (int i = 0; i < elementFound.f(); i++) {
                if (elementFound.wJ(i) == 0) {
                    QHp element = (QHp)elementList[i];
                    throw new jAv(610, QQ("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", element.p()));
                }
            }
            base.DX();
        }

        /// <summary>
        /// Every write is forwarded to the base. When Q() is set and its Dz() returns 3, the text
        /// is also kept in outputLog for LogOutput.
        /// </summary>
        protected internal override void Eb(int channel, string text) {
            if (((QUz)this).Q() != null && ((QUz)this).Q().Dz() == 3) {
                outputLog.Q(text);
            }
            base.Eb(channel, text);
        }

        /// <summary>
        /// Stores the RSA hash name that BeginEncryptedData reads, so it must be set before m is
        /// called, as QHX.EncryptData does.
        /// </summary>
        public void U(string value) {
            rsaHashAlgorithm.W(value);
        }

        public void a(string value) {
            mgf1HashAlgorithm.W(value);
        }

        public void c(string value) {
            oaepParams.W(value);
        }
    }
}

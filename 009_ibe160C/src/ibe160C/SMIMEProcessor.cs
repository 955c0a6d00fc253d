/*
 * Builds and unpacks S/MIME messages for the tO parser it is constructed with. encryptContents
 * produces an enveloped pkcs7-mime attachment, and signAndEncryptContents produces either a
 * multipart/signed message or an opaque signed-data part. signMessage chains the two by signing
 * into memory and then enveloping that result. decryptContents, verifySignature and
 * extractSignature take the reverse path and end in mysmime_deEnvelopContentsOCX, which separates
 * recovered headers from the body. Settings, certificates and the shared wf object all come from
 * myParser, and results flow back into it through brl, Bv and K as well as into dest.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using nsoftware.Sys.Internal.Public;

namespace ibe160C {
    internal sealed class SMIMEProcessor {

        // X509_ASN_ENCODING | PKCS_7_ASN_ENCODING
        private const int MsgAndCertEncodingType = 0x00010001;

        private nsoftware.Sys.Internal.Public.SystemCrypto.CryptGetSignerCertificateCallbackDelegate CertificateCallback;

        private tO myParser = null;

        public SMIMEProcessor(tO parser) {
            myParser = parser;
            }

        protected internal void ReleaseResourcesResources() { }

        /// <summary>
        /// Reads until inp.ca returns zero or less, passing each chunk of up to 65536 bytes to
        /// data.o, then returns data.S(). An IOException from reading is rethrown wrapped in PA, so
        /// callers handle only PA.
        /// </summary>
        public static byte[] getEmbeddedBytes(Cl inp) {
            Pf data = new Pf();
            int numRead = 0;
            byte[] tmpstr = new byte[65536];

            try {
                while ((numRead = inp.ca(tmpstr)) > 0) {
                    data.o(tmpstr, 0, numRead);
                    }
                }
            catch (System.IO.IOException e) {
                throw new PA(e);
                }

            return data.S();
            }

        protected internal void ConfigRuntime() { }

        /// <summary>
        /// CheckEncCert runs before any input is read, so a missing first recipient fails early.
        /// The body is encrypted together with its headers, and headers_output is then replaced by
        /// a description of the enveloped attachment.
        /// </summary>
        public void encryptContents(Cl inp, Cl dest, CI headers_input, CI headers_output) {
            CheckEncCert();
            // The clone keeps the default headers added below out of the caller's headers_input.
            // When no headers are given, the payload is labelled plain text in ISO-8859-1 with
            // 8bit transfer encoding.
            CI myheaders = headers_input.Clone() as CI;
            byte[] contents, encContents = null;
            if (myheaders.j() == 0) {
                myheaders.Add(new Yh("Content-Type", "text/plain; charset=\"iso-8859-1\""));
                myheaders.Add(new Yh("Content-Transfer-Encoding", "8bit"));
                }

            // The encrypted payload is the BF header block, then um.acy, then the raw input, so
            // the recipient gets the headers back along with the body.
            contents = new Pf().d(Pb.DS(myParser.BF(myheaders))).d(um.acy).d(getEmbeddedBytes(inp)).S();

            encContents = this.myparser_encrypt_data(contents);
            this.myParser.Bv(contents);
            contents = null;
            this.myParser.brl = this.myParser.BF(myheaders);
            headers_output.Clear();
            headers_output.Add(new Yh("Mime-Version", "1.0"));
            headers_output.Add(new Yh("Content-Type", "application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\""));

            // The base64 header is added only when myParser.p is set, which is the same flag that
            // selects the Pb.v output branch at the end, so the header matches the body written.
            if (this.myParser.p) headers_output.Add (new Yh("Content-Transfer-Encoding", "base64"));
            
            headers_output.Add(new Yh("Content-Disposition", "attachment; filename=\"smime.p7m\""));
            // With Q set, the headers go to dest followed by a blank line, and headers_output is
            // emptied so they are not emitted a second time. Otherwise they stay in headers_output
            // for the caller.
            if (myParser.Q) {
                dest.cz(myParser.BF(headers_output) + "\r\n\r\n");
                headers_output.Clear();
                }
            
            if (myParser.p)
                dest.cz(Pb.v(encContents, 0, encContents.Length));
            else
                dest.cz(encContents);
            }
        /// <summary>
        /// Only signs and never encrypts; CheckCert must pass first. myParser.E chooses between a
        /// two-part multipart/signed message assembled in the shared wf and an opaque signed-data
        /// part.
        /// </summary>
        public void signAndEncryptContents(Cl inp, Cl dest, CI headers_input, CI headers_output) {
            CheckCert();
            wf d2 = this.myParser.brr;
            d2.Bv(5);
            d2.r("");
            d2.KU().Clear();
            // Part index 0 carries the content and index 1 later carries the signature.
            d2.KU().Add(new YA());
            d2.KU().Add(new YA());

            CI myheaders = headers_input.Clone() as CI;
            byte[] contents;            
            if (myheaders.j() == 0) {
                d2.Bm(0).x(0);
                d2.Bm(0).q("text/plain");
                d2.Bm(0).P("charset=\"iso-8859-1\"");
                }
            else {
                d2.Bm(0).x(3);
                d2.Bm(0).S(myParser.U());
                }
            
            myParser.brl = d2.Bm(0).i();

            if (myParser.E) {
                d2.Bw("boundary");
                string micAttr = "";
                // The micalg value follows the digest OID in brk. Any OID other than these six
                // leaves the parameter out, so the Content-Type ends right after the protocol
                // value.
                if (myParser.brk.Equals("1.3.14.3.2.26")) // sha1
                    micAttr = "; micalg=sha1";
                else if (myParser.brk.Equals("1.2.840.113549.2.5")) // md5
                    micAttr = "; micalg=md5";
                else if (myParser.brk.Equals("2.16.840.1.101.3.4.2.1")) // sha-256
                    micAttr = "; micalg=sha-256";
                else if (myParser.brk.Equals("2.16.840.1.101.3.4.2.2")) // sha-384
                    micAttr = "; micalg=sha-384";
                else if (myParser.brk.Equals("2.16.840.1.101.3.4.2.3")) // sha-512
                    micAttr = "; micalg=sha-512";
                else if (myParser.brk.Equals("2.16.840.1.101.3.4.2.4")) // sha-224
                    micAttr = "; micalg=sha-224";

                d2.d(String.Format("multipart/signed; protocol=\"application/pkcs7-signature\"{0}", micAttr));

                d2.Bm(0).Ib(getEmbeddedBytes(inp));
                d2.Bm(1).Ib(um.X);
                // bqq sets part 1's x() value here. At the env step it also decides whether the
                // signature is written as returned or through Pb.v.
                if (myParser.bqq)
                    d2.Bm(1).x(4);
                else
                    d2.Bm(1).x(2);

                d2.Bm(1).q("application/pkcs7-signature");
                d2.Bm(1).P("name=\"smime.p7s\"");
                d2.Bm(1).v("attachment; filename=\"smime.p7s\"");                

                d2.Bv(4);
                Pf sigParser = new Pf();
                sigParser.P(d2.Ks());
                byte[] myBoundaryBytes = Pb.DS(d2.KF());
                // The signed region is found by arithmetic on the serialized text. subjectOffset
                // skips the boundary string plus 2 bytes past the position KK reports, and
                // endSubjectOffset stops 4 bytes short of the next hit. Example: a 30-byte
                // boundary found at 100 gives 132, and a next hit at 600 gives 596, so e(132, 596)
                // is what gets signed.
                int subjectOffset = sigParser.KK(myBoundaryBytes) + d2.KF().Length + 2;
                int endSubjectOffset = sigParser.x(myBoundaryBytes, subjectOffset) - 2 - 2;
                contents = sigParser.e(subjectOffset, endSubjectOffset);
                }
            else {
                contents = new Pf().d(Pb.DS(d2.Bm(0).i())).d(um.acy).d(getEmbeddedBytes(inp)).S();    
                }

            this.myParser.Bv(contents);
            byte[] pCounterSigner = null;
            // pCounterSigner is bro only when bqr and the digest OID in brk agree: 1 with SHA-1, 2
            // with MD5, 3 with SHA-224, 4 with SHA-256, 5 with SHA-384, 6 with SHA-512. Any other
            // pairing passes null.
            if (this.myParser.bqr == 1 && this.myParser.brk.Equals("1.3.14.3.2.26"))
                pCounterSigner = this.myParser.bro;
            else if (this.myParser.bqr == 2 && this.myParser.brk.Equals("1.2.840.113549.2.5"))
                pCounterSigner = this.myParser.bro;
            else if (this.myParser.bqr == 4 && this.myParser.brk.Equals("2.16.840.1.101.3.4.2.1"))
                pCounterSigner = this.myParser.bro;
            else if (this.myParser.bqr == 5 && this.myParser.brk.Equals("2.16.840.1.101.3.4.2.2"))
                pCounterSigner = this.myParser.bro;
            else if (this.myParser.bqr == 6 && this.myParser.brk.Equals("2.16.840.1.101.3.4.2.3"))
                pCounterSigner = this.myParser.bro;
            else if (this.myParser.bqr == 3 && this.myParser.brk.Equals("2.16.840.1.101.3.4.2.4"))
                pCounterSigner = this.myParser.bro;

            byte[] encContents = SystemCrypto.SignMessageCore(contents, pCounterSigner, this.myParser.M.xI(), this.myParser.bqt, Pb.DS(this.myParser.brk), this.myParser.E);

            if (this.myParser.E) {
                Pf env = new Pf();
                env.P(d2.Ks());
                // The length passed to env.C is the serialized length minus the boundary length
                // minus 8, for example 700 - 30 - 8 = 662. The signature and the closing boundary
                // are then appended after that point, in place of part 1's placeholder tail.
                env.C(d2.Ks().Length - d2.KF().Length - 8);
                env.d((this.myParser.bqq) ? encContents : Pb.v(encContents, 0, encContents.Length));
                env.d(Pb.DS("\r\n--" + d2.KF() + "--\r\n"));
                // With Q set, the wf headers go to dest and are padded so that a blank line ends
                // them, whether they already end with CRLF CRLF, a single CRLF or neither.
                // Otherwise they go to myParser.K and only the body reaches dest.
                if (myParser.Q) {
                    string headers = d2.KO();
                    dest.cz(headers);
                    if (!headers.EndsWith("\r\n\r\n")) {
                        if (headers.EndsWith("\r\n"))
                            dest.cz("\r\n");
                        else
                            dest.cz("\r\n\r\n");
                        }
                    }
                else
                    this.myParser.K(d2.KO());

                dest.cz(env.S());
                }
            else {
                headers_output.Clear();
                headers_output.Add(new Yh("Mime-Version", "1.0"));
                headers_output.Add(new Yh("Content-Type", "application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\""));
                if (myParser.p) headers_output.Add (new Yh("Content-Transfer-Encoding", "base64"));
                headers_output.Add(new Yh("Content-Disposition", "attachment; filename=\"smime.p7m\""));

                if (myParser.Q) {
                    dest.cz(Pb.DS(this.myParser.x(headers_output)));
                    dest.cz("\r\n\r\n");
                    headers_output.Clear();
                    }

                if (myParser.p)
                    dest.cz(Pb.v(encContents, 0, encContents.Length));
                else
                    dest.cz(encContents);
                }
            }

        /// <summary>
        /// Signs in opaque form into memory, then envelopes that signed entity for the brg
        /// recipients. E and Q are forced off so signAndEncryptContents takes its non-multipart
        /// branch and leaves its headers in signedHeaders instead of writing them. The finally
        /// block restores both flags even when signing throws.
        /// </summary>
        public void signMessage(Cl inp, Cl dest, CI headers_input, CI headers_output) {
            bool tmpIsMimeInput = this.myParser.E;
            bool tmpIdMimeSauv = this.myParser.Q;
            System.IO.MemoryStream signedContents = new System.IO.MemoryStream();                                
            CI signedHeaders = new CI();
            try {
                this.myParser.E = false;
                this.myParser.Q = false;
                signAndEncryptContents(inp, signedContents, headers_input, signedHeaders);                
                }
            finally {
                this.myParser.E = tmpIsMimeInput;
                this.myParser.Q = tmpIdMimeSauv;
                }
            this.myParser.brl = "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
            if (this.myParser.p) this.myParser.brl += "Content-Transfer-Encoding: base64\r\n";
            this.myParser.brl += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n";
            
            // Writing left the position at the end, so the stream is rewound for encryptContents
            // to read the signed bytes from the start.
            signedContents.Position = 0;
            encryptContents(signedContents, dest, signedHeaders, headers_output);            
            }

        /// <summary>
        /// Reads the whole input, decodes it with base64ToBytes, decrypts with the store described
        /// by myParser.M, and splits the plaintext into headers and body. Bv receives the input as
        /// read, not the decrypted result.
        /// </summary>
        public void decryptContents(Cl inp, Cl dest, CI headers_input, CI headers_output) {
            CheckCert();
            byte[] inpByte = getEmbeddedBytes(inp);                                
            System.IO.MemoryStream outb = new System.IO.MemoryStream();            
            myparser_decrypt_data(base64ToBytes(inpByte), outb);
            myParser.Bv(inpByte);
            mysmime_deEnvelopContentsOCX(outb.ToArray(), dest);
            }

        /// <summary>
        /// Handles both signature layouts, chosen by d2.Kc() once the input is loaded into the
        /// shared wf. A value of at most 1 means an opaque message whose content comes back from
        /// the verify call. More means a multipart/signed message checked against part 1 as a
        /// detached signature.
        /// </summary>
        public void verifySignature(Cl inp, Cl dest, CI headers_input, CI headers_output) {
            int dwDataLen = 0;
            uint dwSignerIndex = 0;

            wf d2 = myParser.brr;
                       
            nsoftware.Sys.Internal.Public.SMIMECryptProv provider = new nsoftware.Sys.Internal.Public.SMIMECryptProv(myParser.t, 0xF0000000);
            nint sigCertCallback = IntPtr.Zero;

            byte[] inpByte = getEmbeddedBytes(inp);
            try {                
                nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA decryptPara = new nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA();
                decryptPara.cbSize = Marshal.SizeOf(decryptPara);
                decryptPara.dwMsgAndCertEncodingType = MsgAndCertEncodingType;
                decryptPara.hCryptProv = provider.Deref();
                // If brs already holds a non-zero handle, CertificateCallback and that handle go
                // into the verify parameters. Otherwise brs is replaced by a new nq and no
                // callback is set. In both cases sigCertCallback then takes brs's current handle.
                if (this.isCertToSignCallBack()) {
                    decryptPara.pfnGetSignerCertificate = CertificateCallback;
                    decryptPara.pvGetArg = this.myParser.brs.xI();
                    }
                else {
                    myParser.brs = new nq();
                    decryptPara.pfnGetSignerCertificate = null;
                    decryptPara.pvGetArg = IntPtr.Zero;
                    }
                sigCertCallback = myParser.brs.xI();

                d2.Bv(5);
                d2.A(inpByte);
                d2.K(myParser.U());
                d2.Bv(2);
                if (d2.Kc() <= 1) {                    
                    // Only the opaque path runs stripWSAndHTML on the input. Each failed verify
                    // call becomes a PA carrying the system error code and its text.
                    inpByte = stripWSAndHTML(inpByte);
                    // get length
                    if (!nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyMessageSignature(ref decryptPara, dwSignerIndex, inpByte, ref dwDataLen, sigCertCallback)) {
                        throw new PA(RtlLib.GetLastError(), RtlLib.FormatLastError());
                        }
                    byte[] pvData = new byte[dwDataLen];
                    // get data
                    if (!nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyMessageSignature(ref decryptPara, dwSignerIndex, inpByte, pvData, dwDataLen, sigCertCallback)) {
                        throw new PA(RtlLib.GetLastError(), RtlLib.FormatLastError());
                        }
                    byte[] eData = new byte[dwDataLen];
                    Array.Copy(pvData, 0, eData, 0, dwDataLen);
                    this.myParser.Bv(eData);
                    mysmime_deEnvelopContentsOCX(eData, dest);
                    }
                else {
                    // The detached check rebuilds the signed bytes as part 0's header text, um.acy
                    // and d2.BB(0), and passes part 1's w() bytes as the signature.
                    Pf mydata = new Pf();
                    mydata.P(Pb.DS(d2.Bm(0).i()));                    
                    mydata.d(um.acy);
                    mydata.d(d2.BB(0));
                    byte[] digest_content = mydata.S();
                    dwDataLen = digest_content.Length;                    
                    byte[] contents = d2.Bm(1).w();
                    if (!nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyDetachedMessageSignature(ref decryptPara, dwSignerIndex, contents, digest_content, dwDataLen, sigCertCallback))
                    {
                        throw new PA(RtlLib.GetLastError(), RtlLib.FormatLastError());
                    }
                    byte[] eData = new byte[dwDataLen];
                    Array.Copy(digest_content, 0, eData, 0, dwDataLen);
                    this.myParser.Bv(eData);                    
                    mysmime_deEnvelopContentsOCX(eData, dest);
                    }
                myParser.brs.GF(sigCertCallback);
                }
            finally {
                provider.Release();
                // The certificate context is freed whether or not verification succeeded, unless
                // the parser's signer certificate holds it.
                if (sigCertCallback != IntPtr.Zero && sigCertCallback != myParser.brs.xI()) {
                    WinSSL.CertFreeCertificateContext(sigCertCallback);
                    }
                }
            }

        public void extractSignature(Cl inp, Cl dest, CI headers_input, CI headers_output) {
            
            KA internal_inp = new KA();

            CI outHeaders = new CI();
            decryptContents(inp,internal_inp,headers_input,outHeaders);
            // The decrypted output collected in internal_inp is read back through a Kf, so
            // verification treats it as fresh input and sends its body to dest.
            var iInp = new Kf(internal_inp.x());
            verifySignature(iInp, dest, outHeaders, headers_output);
            }
        /// <summary>
        /// Produces one slot per brg entry, so rgpRecipients keeps brg's indices. Entries with
        /// bytes become certificate contexts and entries without bytes get IntPtr.Zero. Text
        /// between the BEGIN and END CERTIFICATE markers is sliced out first, and anything with no
        /// byte above 0x7F is converted by getDERCertFromBase64 before the context is created.
        /// </summary>
        private byte[] myparser_encrypt_data(byte[] data) {
            SMIMECryptProv prov = new SMIMECryptProv(this.myParser.t);
            nint[] rgpRecipients = new nint[this.myParser.brg.j()];
            int recCount = 0;
            int i = 0;

            while (i < this.myParser.brg.j()) {
                if (((nq)this.myParser.brg.q(i)).pW() != null && ((nq)this.myParser.brg.q(i)).pW().Length > 0) {
                    byte[] cert = ((nq)this.myParser.brg.q(i)).pW();
                    Pf parser = new Pf().P(cert);
                    byte[] begin = Pb.DS("-----BEGIN CERTIFICATE-----");
                    int r = parser.KK(begin);
                    if (r != -1) {
                        byte[] end = Pb.DS("-----END CERTIFICATE-----");
                        int p = parser.KK(end);
                        if (p != -1) {
                            cert = parser.e(r + begin.Length, p);
                            }
                        }
                    if (!IsBinary(cert)) cert = getDERCertFromBase64(cert);

                    rgpRecipients[i] = WinSSL.CertCreateCertificateContext(MsgAndCertEncodingType, cert, cert.Length);

                    // The system error is shown in hex, so error 1234 appears as "4d2" in the PA
                    // 10280 message.
                    if (rgpRecipients[i] == IntPtr.Zero) {
                        throw new PA(10280, " Error " + RtlLib.GetLastError().ToString("x") + ".");
                        }
                    recCount++;
                    }
                else
                    rgpRecipients[i] = IntPtr.Zero;
                i++;
                }
            return SystemCrypto.EncryptData(Pb.DS(this.myParser.H), data, rgpRecipients, this.myParser.bqp, prov);
            }
        /// <summary>
        /// A zero store handle raises PA 271. store.Og() runs in finally after success or a
        /// DecryptData exception, and out_stream is written only once decryption has returned.
        /// </summary>
        private void myparser_decrypt_data(byte[] data, System.IO.Stream out_stream) {
            Ot store = new Ot();
            store.B(this.myParser.M.r(), this.myParser.M.T(), this.myParser.M.b());
            nint hcert_store = store.K();
            if (hcert_store == IntPtr.Zero) {
                throw new PA(271, "Error opening certificate store.");
                }
            // Decrypt message
            try {
                byte[] strout = SystemCrypto.DecryptData(data, hcert_store);
                // Return decrypted message
                out_stream.Write(strout, 0, strout.Length);
                }
            finally {
                store.Og();
                }
            }

        /// <summary>
        /// Returns true at the first byte above 0x7F. Input with no such byte, including an empty
        /// array, counts as text and is decoded by the callers.
        /// </summary>
        static internal bool IsBinary(byte[] binary) {
            for (int i = 0; i < binary.Length; i++)
                if (binary[i] > 0x7f) return true;
            return false;
            }

        /// <summary>
        /// Checks only the first 5000 bytes, or all of them if there are fewer. When each lies in
        /// 43..122 or is 32, 13, 10 or 9, the whole input goes through getDERCertFromBase64; the
        /// first byte outside that set returns the input unchanged. Example: a byte of 130 at index
        /// 10 stops the scan, while the same byte at index 6000 is never examined.
        /// </summary>
        static internal byte[] stripWSAndHTML(byte[] contents) {
            int length = 5000;
            if (contents.Length < 5000) length = contents.Length;
            for (int i = 0; i < length; i++) {
                if (!((contents[i] >= 43 || contents[i] == 32 || contents[i] == 13 || contents[i] == 10 || contents[i] == 9) && contents[i] <= 122)) return contents;
                }
            return getDERCertFromBase64(contents);
            }

        static internal byte[] getDERCertFromBase64(byte[] cert) {
            ww myAsn = new ww(null, new object());
            myAsn.F(cert);
            myAsn.C(1);
            myAsn.KX(1);
            return myAsn.x();
            }
        private void CheckCert() {
            if (this.myParser.M.xI() == IntPtr.Zero)
                throw new PA(222, "The digital id could not be found.");
            }

        /// <summary>
        /// Looks only at brg entry 0 and throws PA 199 when its pW() is null. Later entries without
        /// bytes are tolerated and simply get a zero slot in myparser_encrypt_data.
        /// </summary>
        private void CheckEncCert() {
            if (((nq)this.myParser.brg.q(0)).pW() == null) {
                throw new PA(199, "The encryption certificate(s) could not be found.");
                }
            }
        private bool isCertToSignCallBack() {
            if (this.myParser.brs == null || this.myParser.brs.xI() == IntPtr.Zero) {
                return false;
                }
            else {
                return true;
                }
            }
        /// <summary>
        /// header_length is the position KK reports for um.Y plus 4, or 0 when none is found. The
        /// bytes before it, minus the last 2, go to myParser.K, and the rest from Kj goes to dest.
        /// Example: a hit at 40 gives header_length 44, header text e(0, 42) and a body from 44. If
        /// the body is empty and tC.x rejects the header text, all the data is written as body and
        /// K gets an empty string.
        /// </summary>
        private void mysmime_deEnvelopContentsOCX(byte[] eData, Cl dest) {
            Pf out_data = new Pf();
            out_data.P(eData);
            int header_length = out_data.KK(um.Y);
            header_length = header_length == -1 ? 0 : header_length + 4;

            if (header_length >= 2)               
                this.myParser.K(Pb.Dx(out_data.e(0, header_length - 2)));
            
            byte[] content = out_data.Kj(header_length);
            if (content.Length == 0 && !(tC.x(out_data.e(0, header_length - 2), true))) {
                content = out_data.S();                
                this.myParser.K("");
                }

            dest.Write(content, 0, content.Length);
            }
        /// <summary>
        /// Applies the same 5000-byte test as stripWSAndHTML but picks a decoder instead. Pb.U is
        /// used when every sampled byte fits, and Pb.G as soon as one does not.
        /// </summary>
        static internal byte[] base64ToBytes(byte[] inp) {
            int length = 5000;
            if (inp.Length < 5000) length = inp.Length;
            for (int i = 0; i < length; i++) {
                if (!((inp[i] >= 43 || inp[i] == 32 || inp[i] == 13 || inp[i] == 10 || inp[i] == 9) && inp[i] <= 122)) return Pb.G(inp);
                }
            return Pb.U(inp);
            }
        }
    }

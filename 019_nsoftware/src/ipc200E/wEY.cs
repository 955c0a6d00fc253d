/*
 * Builds an S/MIME output stream by stacking stream wrappers around the caller's input. The fixed
 * order is optional input tracing and transfer decoding, then compression, signing, compression
 * again and encryption. The setters only store options in fields, so they must be called before
 * a(), which reads those fields while it builds the chain. Each stage replaces outputHeaders with
 * the MIME headers of its own layer, and some stages hand the previous headers to the wrapper they
 * build, so O() returns the outermost layer's headers once a() has run. wEE is a pass-through
 * stream that copies each byte read, plus a header block, to the tracer.
 */
using System;

namespace ipc200E
{
    /// <summary>
    /// Holds the S/MIME options and certificate lists, and turns an input stream into the protected
    /// output stream in a().
    /// </summary>
    internal sealed class wEY : pA
    {
        // MIME data
        private bool detachedOption          = false;
        private bool compressRequested       = false;
        /// <summary>
        /// True selects the multipart/signed branch in a(); false selects the
        /// application/pkcs7-mime signed-data branch.
        /// </summary>
        private bool detachedSignature       = true;
        private bool encryptRequested        = false;
        private bool encryptionOption        = false;
        private bool signOption1             = true;
        private bool signOption2             = true;
        private bool signOption3             = false;
        private bool signRequested           = false;
        /// <summary>
        /// Decides whether compression wraps the raw message before signing or wraps the signed
        /// output after it.
        /// </summary>
        private bool compressBeforeSign      = false;
        private bool signOption4             = true;
        /// <summary>
        /// When true, a() wraps the input in a decoder chosen from the Content-Transfer-Encoding
        /// named in the input headers.
        /// </summary>
        private bool decodeInputEncoding     = false;
        private string encryptionHash        = "sha256";
        private string keyParameterA         = "";
        private string keyParameterB         = "";
        private string contentTypeOid        = "1.2.840.113549.1.7.1";
        private string detachedSignatureText = "";
        private bool signOption5             = false;

        // Output data
        private string outputHeaders         = "";

        // Encryption data
        private string encryptionAlgorithm   = "";
        /// <summary>
        /// Set only by J(); unrecognized algorithm names leave 0, which is passed as is to the
        /// encryption wrapper.
        /// </summary>
        private int keySize                  = 0;

        // Signature data
        private string signingAlgorithm      = "";

        // Certificates
        private CE recipientCertificates     = new CE();
        /// <summary>
        /// h() fills slot 1 and X() fills slot 0, so these indexes carry meaning; t(CE) replaces
        /// the whole list.
        /// </summary>
        private CE signerCertificates        = new CE();

        private int attributesValue          = 0;

        private int encryptionMode           = 0;
        private int signingMode              = 0;

        // Messages
        private wYz message                  = null;

        // Tracing
        private wYd tracer                   = null;

        internal wEY(object owner) : base(owner)
        {
        }

        public void v(CE value) {recipientCertificates = value;}

        /// <summary>
        /// Null is ignored; otherwise the list is padded with null entries until it has at least
        /// two, so slot 1 exists before C writes to it.
        /// </summary>
        public void h(po value)
        {
            if (value != null)
            {
                while (signerCertificates.n() < 2)
                {
                    signerCertificates.Add(null);
                }
                signerCertificates.C(value, 1);
            }
        }

        /// <summary>
        /// An empty list gets the value appended as slot 0; otherwise slot 0 is overwritten. Null
        /// is ignored.
        /// </summary>
        public void X(po value)
        {
            if (value != null)
            {
                if (signerCertificates.n() == 0) signerCertificates.Add(value);
                else signerCertificates.C(value, 0);
            }
        }

        public void t(CE value) {signerCertificates = value;}

        public void W(int value) {attributesValue = value;}

        public void O(int value) {encryptionMode = value;}

        public void P(string value) {contentTypeOid = value;}

        public void n(int value) {signingMode = value;}

        /// <summary>
        /// Throws on a null value because of ToUpper; the upper-cased name is first mapped through
        /// Ld.X, and the key size is chosen from that result.
        /// </summary>
        public void J(string value)
        {
            value  = value.ToUpper();
            encryptionAlgorithm = Ld.X(value);

            // Example: if Ld.X returns "RC2CBC64", keySize is 64; any name not in this chain gives
            // 0.
            if (encryptionAlgorithm.Equals("RC2CBC40")) keySize = 40;
            else if (encryptionAlgorithm.Equals("RC2CBC64")) keySize = 64;
            else if (encryptionAlgorithm.Equals("RC2CBC128")) keySize = 128;
            else if (encryptionAlgorithm.Equals("AESCBC128") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) keySize = 128;
            else if (encryptionAlgorithm.Equals("AESCBC192") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.22")) keySize = 192;
            else if (encryptionAlgorithm.Equals("AESCBC256") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42")) keySize = 256;
            else keySize = 0;

            // The key size is fixed before this conversion, so it is derived from the name as it
            // stood before wEd.S ran.
            encryptionAlgorithm = wEd.S(encryptionAlgorithm);

            // After the conversion, a result matching either of these two identifiers that still
            // has no size gets 128.
            if ((encryptionAlgorithm.Equals("1.2.840.113549.3.2") || encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) && keySize == 0) keySize = 128;
        }

        public void U(bool value) {encryptionOption = value;}

        public void Cv(bool value)
        {
            decodeInputEncoding = value;
        }

        public void CC(string value) {encryptionHash = value;}

        public void Cg(string value) {keyParameterA = value;}

        public void CQ(string value) {keyParameterB = value;}

        public void Ch(bool value) {detachedOption = value;}

        public void CA(bool value) {detachedSignature = value;}

        public void Cd(bool value) {signOption1 = value;}

        public void CX(bool value) {signOption2 = value;}

        public void CR(bool value) {signOption3 = value;}

        public void Ci(string value) {signingAlgorithm = value;}

        public string O() {return outputHeaders;}

        public void CE(bool value) {compressBeforeSign = value;}

        public void Ct(wYd value)
        {
            tracer = value;
        }

        /// <summary>
        /// Tracing is on only when a tracer is set and its HV() returns true; every trace wrapper
        /// in a() depends on this.
        /// </summary>
        public bool t()
        {
            return (tracer != null && tracer.HV());
        }

        public void CL(bool value)
        {
            signOption4 = value;
        }

        public void Cm(bool value) {signOption5 = value;}

        public void CW(string value) {detachedSignatureText = value;}

        /// <summary>
        /// Returns the outermost wrapper; nothing is read until the caller reads it. It also sets
        /// outputHeaders, message and the three requested flags as side effects.
        /// </summary>
        public CB a(CB input, bool encrypt, bool compress, bool sign, string headers, bool base64Output, int hashAlgorithm)
        {
            if (!Ld.dE(headers)) Log(tracer, 2, "Input headers: " + headers);
            bool encodeBase64 = base64Output;
            encryptRequested = encrypt;
            compressRequested = compress;
            signRequested = sign;
            // With signing on and no explicit hash id, the id comes from signingAlgorithm; its
            // initial empty value makes HashAlgorithmId throw.
            if (sign && hashAlgorithm == 0)
            {
                hashAlgorithm = HashAlgorithmId(signingAlgorithm);
            }

            //Caution: This must be the first decorator in the chain,
            //so the caller can be assured the output stream will not be modified.
            if (t()) input = new wEE(input, tracer, ".input", headers);

            if (this.decodeInputEncoding)
            {
                // The match is case-insensitive but needs exactly one space after the colon;
                // headers naming neither encoding leave the input as it is.
                if (headers.ToLower().Contains("content-transfer-encoding: base64")) input = new wYg(input);
                else if (headers.ToLower().Contains("content-transfer-encoding: quoted-printable")) input = new wEg(input);
            }

            // message is the stream that signing wraps; the compress-before-sign branch replaces
            // it so signing sees compressed data.
            message = new wYz(input, headers, hashAlgorithm);
            CB stream = message;

            // Cleared so that a call with every stage off returns empty headers instead of those
            // from an earlier call.
            outputHeaders = "";
            if (compress && this.compressBeforeSign)
            {
                Log(tracer, 2, "Compression enabled");
                Log(tracer, 1, "Beginning compression");
                stream = new wYR(stream, outputHeaders, tracer);
                // Only the outermost layer is base64-encoded; here that holds only when no signing
                // or encryption follows.
                encodeBase64 = base64Output && !sign && !encrypt;
                outputHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                outputHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                outputHeaders += "Content-Transfer-Encoding: " + (((encodeBase64)) ? "base64" : "binary") + "\r\n\r\n";
                if (encodeBase64) stream = new wYg(stream);

                if (t()) stream = new wEE(stream, tracer, ".compress", outputHeaders);
                message = new wYz(stream, outputHeaders, hashAlgorithm);
            }

            if (sign)
            {
                string micAlg = MicAlgName(hashAlgorithm);
                // Example: base64Output true, encrypt false, compress true and compressBeforeSign
                // false gives false, since compression will wrap this layer later.
                encodeBase64 = base64Output && !encrypt && (!compress || this.compressBeforeSign);
                Log(tracer, 1, "Beginning signing");

                if (detachedSignature)
                {
                    Log(tracer, 2, "Signature detached");
                    string boundary = GenerateBoundary();
                    Log(tracer, 2, "Generated boundary: " + boundary);
                    // The detached branch adds no base64 wrapper and no Content-Transfer-Encoding
                    // header, whatever encodeBase64 is.
                    stream = new wYT(message, boundary, detachedOption, signOption1, signOption2, signOption3, hashAlgorithm, signerCertificates, signOption4, signOption5, attributesValue);
                    ((wYT)stream).l(contentTypeOid);
                    ((wYT)stream).k(!(signingMode == 0));
                    ((wYT)stream).U(detachedSignatureText);
                    // The same boundary string goes both to the wrapper and to this header, so the
                    // two must stay in step.
                    outputHeaders = "MIME-Version: 1.0\r\n";
                    outputHeaders += "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + micAlg + "; boundary=\"" + boundary + "\"\r\n\r\n";
                }
                else
                {
                    Log(tracer, 2, "Signature non-detached");
                    stream = new wEj(message, signOption1, signOption2, signOption3, hashAlgorithm, signerCertificates, signOption4, signOption5, attributesValue, contentTypeOid, tracer);
                    outputHeaders = "Mime-Version: 1.0\r\n";
                    outputHeaders += "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
                    // The header line and the wYg wrapper both depend on encodeBase64, so the
                    // headers always describe the bytes that come out.
                    if (encodeBase64)
                    {
                        outputHeaders += "Content-Transfer-Encoding: base64\r\n";
                    }
                    outputHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                    if (encodeBase64) stream = new wYg(stream);
                }

                if (t()) stream = new wEE(stream, tracer, ".sign", outputHeaders);
            }

            // Receives the signing headers in outputHeaders, so the compressed layer carries them;
            // its own headers then replace them.
            if (compress && !this.compressBeforeSign)
            {
                Log(tracer, 2, "Compression enabled");
                Log(tracer, 1, "Beginning compression");
                stream = new wYR(stream, outputHeaders, tracer);
                // Example: with base64Output true and encrypt false this layer is outermost and is
                // encoded; with encrypt true it stays binary.
                encodeBase64 = base64Output && !encrypt;
                outputHeaders = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                outputHeaders += "Content-Disposition: attachment; filename=smime.p7z\r\n";
                outputHeaders += "Content-Transfer-Encoding: " + (((encodeBase64)) ? "base64" : "binary") + "\r\n\r\n";
                if (encodeBase64) stream = new wYg(stream);

                if (t()) stream = new wEE(stream, tracer, ".compress", outputHeaders);
            }

            if (encrypt)
            {
                Log(tracer, 1, "Beginning encryption");
                // Receives the current outputHeaders and the whole recipient list with its count;
                // the encryption layer is always outermost, so it tests base64Output directly.
                stream = new wYf(stream, outputHeaders, recipientCertificates, recipientCertificates.n(), encryptionAlgorithm, keySize, this.encryptionOption, encryptionHash, keyParameterA, keyParameterB, encryptionMode, tracer);
                outputHeaders = "Mime-Version: 1.0\r\n";
                outputHeaders += "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n";
                if (base64Output)
                {
                    outputHeaders += "Content-Transfer-Encoding: base64\r\n";
                }
                outputHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";
                if (base64Output) stream = new wYg(stream);

                if (t()) stream = new wEE(stream, tracer, ".encrypt", outputHeaders);
            }

            return stream;
        }

        /// <summary>
        /// Names are compared case-insensitively but object identifiers exactly. Example: "SHA-256"
        /// gives 4, while "sha256" without a hyphen matches nothing.
        /// </summary>
        private static int HashAlgorithmId(string name)
        {
            int id = 0;

            if (name.ToLower().Equals("sha1") || name.ToLower().Equals("sha-1") || name.Equals("1.3.14.3.2.26"))
            {
                id = 1;
            }
            else if (name.ToLower().Equals("md5") || name.Equals("1.2.840.113549.2.5"))
            {
                id = 2;
            }
            else if (name.ToLower().Equals("sha-256") || name.Equals("2.16.840.1.101.3.4.2.1"))
            {
                id = 4;
            }
            else if (name.ToLower().Equals("sha-384") || name.Equals("2.16.840.1.101.3.4.2.2"))
            {
                id = 5;
            }
            else if (name.ToLower().Equals("sha-512") || name.Equals("2.16.840.1.101.3.4.2.3"))
            {
                id = 6;
            }
            else if (name.ToLower().Equals("sha-224") || name.Equals("2.16.840.1.101.3.4.2.4"))
            {
                id = 3;
            }
            else
            {
                // Any unmatched name, including an empty one, ends a() with this exception before
                // any stream is built.
                throw new LR(194, "Unrecognized hash algorithm.");
            }

            return id;
        }

        /// <summary>
        /// The inverse of HashAlgorithmId for the ids it produces; any other id gives an empty
        /// string, which then appears as an empty micalg value.
        /// </summary>
        private static string MicAlgName(int id)
        {
            string name = "";
            if (id == 1)
            {
                name = "sha1";
            }
            else if (id == 2)
            {
                name = "md5";
            }
            else if (id == 4)
            {
                name = "sha-256";
            }
            else if (id == 5)
            {
                name = "sha-384";
            }
            else if (id == 6)
            {
                name = "sha-512";
            }
            else if (id == 3)
            {
                name = "sha-224";
            }
            return name;
        }

        /// <summary>
        /// The seed comes from this object's hash code, so each instance has its own seed, and the
        /// result always starts with "boundary".
        /// </summary>
        private string GenerateBoundary()
        {
            byte[] seed = Ld.dJ(this.GetHashCode());
            js hasher = new js(null, new object());
            hasher.n(seed);
            // Any LR thrown by these two calls is ignored, and the boundary is still built from
            // hasher.n().
            try
            {
                hasher.v(1);
                hasher.wS(2);
            }
            catch (LR) { }

            return "boundary" + Ld.ds(hasher.n());
        }

        private static void Log(wYd log, int level, string text)
        {
            // Writes only when the tracer's HH() is at least the level. Example: with HH()
            // returning 1, "Beginning signing" is logged but "Signature detached" at level 2 is
            // not.
            if (log != null && log.HH() >= level && log.HV())
            {
                log.wi(level, text, "INFO");
            }
        }
    }

    /// <summary>
    /// Passes reads through to the wrapped stream unchanged and copies the headers, then each chunk
    /// actually read, to the tracer under a name suffix.
    /// </summary>
    internal sealed class wEE : CB
    {
        // Trace data
        private string traceSuffix = "";
        private wYd tracer         = null;

        private CB inner = null;

        public wEE(CB source, wYd log, string suffix, string headers)
        {
            inner = source;
            tracer = log;
            // A null suffix is stored as an empty string, so the tracer never gets null.
            if (suffix == null) suffix = "";
            traceSuffix = suffix;
            TraceHeaders(headers);
        }

        public override int wB()
        {
            return inner.wB();
        }

        public override int wg()
        {
            int value = inner.wg();

            // -1 marks that no byte was read, so nothing is traced for it; other values are traced
            // as one byte taken from their low eight bits.
            if (value != -1)
            {
                byte[] single = new byte[] { (byte)(value & 0xFF) };

                this.TraceData(single, 0, 1);
            }

            return value;
        }

        public override int Q(byte[] buffer, int offset, int count)
        {
            count = inner.Q(buffer, offset, count);

            // Only the bytes actually returned are traced, at the returned count and not the
            // requested one; zero or negative results trace nothing.
            if (count > 0)
            {
                this.TraceData(buffer, offset, count);
            }

            return count;
        }

        public override void wm()
        {
            inner.wm();
        }

        private void TraceHeaders(string headers)
        {
            if (tracer != null && tracer.HV())
            {
                if (headers == null || headers.Length == 0) return;

                // Makes the header block end in a blank line. Example: "A: b\r\n" gains one
                // "\r\n", while "A: b" gains "\r\n\r\n".
                if (!headers.EndsWith("\r\n\r\n"))
                {
                    if (headers.EndsWith("\r\n")) headers += "\r\n";
                    else headers += "\r\n\r\n";
                }

                byte[] data = Ld.dk(headers);

                tracer.d(traceSuffix, data, 0, data.Length);
            }
        }

        /// <summary>
        /// The tracer is checked again on each read, so turning HV() off stops further trace output
        /// without removing the wrapper.
        /// </summary>
        private void TraceData(byte[] buffer, int offset, int count)
        {
            if (tracer != null && tracer.HV())
            {
                tracer.d(traceSuffix, buffer, offset, count);
            }
        }
    }
}

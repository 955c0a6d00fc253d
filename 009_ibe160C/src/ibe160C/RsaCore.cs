/*
 * Runs RSA encryption, decryption, signing and verification over a byte input, and keeps small
 * helpers for walking XML with simple path steps. RsaCore holds the settings, the three key
 * holders and the input and output sources. Each operation loads a key into RsaProvider, opens the
 * input and output streams, reads or hashes the input, runs the RSA call and closes the streams in
 * a finally block. RsaProvider sends each call either to RSACryptoServiceProvider or to a vx
 * instance, depending on the algorithm object it was built with. XmlElementInfo,
 * XmlNamespaceScope, XPathStep and XPathNode keep element names, namespace and attribute pairs,
 * and the position counts needed to test one path step against the element currently being read.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Xml;
using System.Security.Cryptography;
using nsoftware.InEDI.System;
namespace ibe160C {
    /// <summary>
    /// Settings, keys and stream state live in fields that the public operations share, so one
    /// instance runs one operation at a time. Reset restores the defaults between uses.
    /// </summary>
    internal sealed class RsaCore : um {
        private RsaProvider rsa;
        /// <summary>
        /// Handed to IAh.o in every operation to get the hash name. Reset sets it back to 2.
        /// </summary>
        private int hashAlgorithm;
        /// <summary>
        /// Input length captured in OpenStreams, or -1 when it cannot be read. ReportProgress uses
        /// it as the divisor for the percentage.
        /// </summary>
        private long totalBytes;
        private long processedBytes;
        private bool overwrite;
        /// <summary>
        /// Whenever this is true, inputs are passed through IAh.Eh before use and outputs are
        /// passed through IAh.d before they are stored.
        /// </summary>
        private bool useEncoding;
        private int keySize;
        /// <summary>
        /// Passed unchanged to the PSS sign and verify calls. The constructor starts it at -1.
        /// </summary>
        private int saltLength;
        private bool usePss;
        private bool checkDigestInfo;
        /// <summary>
        /// The private key used by Decrypt and Sign. If it is empty, the key is taken from
        /// certificate.
        /// </summary>
        private RsaKey key = new RsaKey();
        /// <summary>
        /// Public key used by Encrypt. If it is empty, recipientCert is used instead.
        /// </summary>
        private RsaKey recipientKey = new RsaKey();
        /// <summary>
        /// Public key used by VerifySignature. If it is empty, signerCert is used instead.
        /// </summary>
        private RsaKey signerKey = new RsaKey();
        protected internal ur message = new ur();
        private ut hashSignature = new ut();
        private ut hashValue = new ut();
        private nq certificate = null;
        private nq signerCert = null;
        private nq recipientCert = null;
        private IAO owner = null;
        /// <summary>
        /// A stream that a caller supplies is used in place of inputFile and inputMessage. Whether
        /// it is closed afterwards depends on closeInputStreamAfterProcessing.
        /// </summary>
        protected internal Cl inputStream = null;
        private Cl outputStream = null;
        private ut inputFile = new ut();
        private ut outputFile = new ut();
        private ur inputMessage = new ur();
        private ut outputMessage = new ut();
        private bool useOaep = false;
        private ut oaepParams = new ut();
        private ut mgf1HashAlgorithm = new ut();
        /// <summary>
        /// Set by OpenStreams for the current operation only. They decide whether CloseStreams
        /// closes the input and output streams.
        /// </summary>
        private bool closeInput = false;
        private bool closeOutput = false;
        private bool closeInputStreamAfterProcessing = true;
        private bool closeOutputStreamAfterProcessing = true;
        /// <summary>
        /// The owner is kept only when it implements IAO, and error and progress events are
        /// forwarded only then. The provider is built at key size 1024 before Reset runs, because
        /// Reset calls rsa.Reset.
        /// </summary>
        public RsaCore(Object owner, Object parent) : base(parent) {
            if ((owner is IAO)) {
                this.owner = ((IAO)(owner));
            }
            keySize = 1024;
            rsa = new RsaProvider(IAh.e("rsa"), keySize);
            saltLength = -1;
            usePss = false;
            checkDigestInfo = true;
            Reset();
            mgf1HashAlgorithm.H("SHA256");
        }
        /// <summary>
        /// In binary mode this holds the raw signature. Once useEncoding is set, it holds the
        /// encoded text instead.
        /// </summary>
        public byte[] GetHashSignature() {
            return hashSignature.e();
        }
        public void SetHashSignature(byte[] value) {
            hashSignature.d(value);
        }
        public void SetHashAlgorithm(int value) {
            hashAlgorithm = value;
        }
        public void SetUseOaep(bool value) {
            useOaep = value;
        }
        /// <summary>
        /// Calls hashValue.C() before the new message is stored, so that the next Sign or
        /// VerifySignature hashes this message and not a stored HashValue.
        /// </summary>
        public void SetInputMessage(byte[] value) {
            hashValue.C();
            inputMessage.v(value);
        }
        public byte[] GetOutputMessage() {
            return outputMessage.e();
        }
        public string GetMgf1HashAlgorithm() {
            return mgf1HashAlgorithm.x();
        }
        public void SetMgf1HashAlgorithm(string value) {
            mgf1HashAlgorithm.H(value);
        }
        public string GetOaepParams() {
            return oaepParams.x();
        }
        public void SetOaepParams(string value) {
            oaepParams.H(value);
        }
        public void SetCertificate(nq value) {
            certificate = value;
        }
        public void SetSignerCert(nq value) {
            signerCert = value;
        }
        public void SetRecipientCert(nq value) {
            recipientCert = value;
        }
        /// <summary>
        /// Handles named configuration entries. For each known name, when config.r() is true the
        /// current value is returned as text; otherwise the value is assigned from config and the
        /// method returns an empty string. Unknown names go to base.cs.
        /// </summary>
        protected internal override string cs(qz config) {
            if (config.w("UseOAEP")) {
                if (config.r()) {
                    return ("" + useOaep);
                }
                useOaep = config.x();
            } else {
                if (config.w("UsePSS")) {
                    if (config.r()) {
                        return ("" + usePss);
                    }
                    usePss = config.x();
                } else {
                    if (config.w("SaltLength")) {
                        if (config.r()) {
                            return ("" + saltLength);
                        }
                        saltLength = config.m();
                    } else {
                        if (config.w("KeySize")) {
                            if (config.r()) {
                                return ("" + keySize);
                            }
                            keySize = config.m();
                        } else {
                            // ExchangeAlgorithm and SignatureAlgorithm can only be read. A write
                            // to either one matches none of the later names, so it falls through
                            // to base.cs.
                            if ((config.w("ExchangeAlgorithm") && config.r())) {
                                return "RSA-PKCS1-KeyEx";
                            }
                            if ((config.w("SignatureAlgorithm") && config.r())) {
                                return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                            }
                            if (config.w("CloseInputStreamAfterProcessing")) {
                                if (config.r()) {
                                    return ("" + closeInputStreamAfterProcessing);
                                }
                                closeInputStreamAfterProcessing = config.x();
                            } else {
                                if (config.w("CloseOutputStreamAfterProcessing")) {
                                    if (config.r()) {
                                        return ("" + closeOutputStreamAfterProcessing);
                                    }
                                    closeOutputStreamAfterProcessing = config.x();
                                } else {
                                    if (config.w("KeyFormat")) {
                                        if (config.r()) {
                                            return ("" + key.GetKeyFormat());
                                        }
                                        // A single KeyFormat value is applied to all three key
                                        // holders, so private, recipient and signer keys share one
                                        // format.
                                        key.SetKeyFormat(config.m());
                                        signerKey.SetKeyFormat(config.m());
                                        recipientKey.SetKeyFormat(config.m());
                                    } else {
                                        if (config.w("UseFIPSCompliantAPI")) {
                                            if (config.r()) {
                                                return base.cs(config);
                                            }
                                            // The provider is rebuilt only when the requested
                                            // value differs from um.adb. The new RsaProvider comes
                                            // from IAh.e with the current keySize, and any key
                                            // already imported is dropped.
                                            if ((um.adb != config.x())) {
                                                base.cs(config);
                                                rsa = new RsaProvider(IAh.e("rsa"), keySize);
                                            }
                                        } else {
                                            if (config.w("MGF1HashAlgorithm")) {
                                                if (config.r()) {
                                                    return ("" + GetMgf1HashAlgorithm());
                                                }
                                                SetMgf1HashAlgorithm(config.U());
                                            } else {
                                                if (config.w("OAEPparams")) {
                                                    if (config.r()) {
                                                        return ("" + GetOaepParams());
                                                    }
                                                    SetOaepParams(config.U());
                                                } else {
                                                    if (config.w("CheckDigestInfo")) {
                                                        if (config.r()) {
                                                            return ("" + checkDigestInfo);
                                                        }
                                                        checkDigestInfo = config.x();
                                                    } else {
                                                        return base.cs(config);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// The private key is loaded before any stream is opened, so a missing or bad key fails
        /// without creating the output file. The whole input is read into memory, because RSA
        /// decrypts it as one block.
        /// </summary>
        public void Decrypt() {
            ut data = new ut();
            ut result = new ut();
            string hashName = IAh.o(hashAlgorithm);
            ut label = new ut();
            // The OAEP label is built from oaepParams only when OAEP is on and the parameter text
            // is not empty. Otherwise the empty label is passed.
            if ((useOaep && (oaepParams.w() > 0))) {
                IAh.Eh(oaepParams.x(), label);
            }
            LoadKey();
            OpenStreams();
            try {
                try {
                    ReadAll(data);
                    // Decoding happens before decryption, so encoded input becomes ciphertext
                    // bytes. Encrypt does the mirror step after encrypting.
                    if (useEncoding) {
                        IAh.Eh(data.x(), result);
                        data.g(result.e(), result.w());
                        result.C();
                    }
                    result.q(rsa.Decrypt(data.e(), useOaep, label.e(), hashName, mgf1HashAlgorithm.x()));
                    outputStream.cz(result.e());
                }
                catch (IOException ioError) {
                    throw new PA(104, "An I/O exception has occurred: " + PA.G(ioError));
                }
                catch (CryptographicException cryptoError) {
                    throw new PA(cryptoError);
                }
            }
            finally {
                CloseStreams();
            }
        }
        /// <summary>
        /// Mirrors Decrypt but loads the recipient public key through LoadPublicKey(true). When
        /// useEncoding is set, the ciphertext is encoded before it is written.
        /// </summary>
        public void Encrypt() {
            ut data = new ut();
            ut result = new ut();
            string hashName = IAh.o(hashAlgorithm);
            ut label = new ut();
            if ((useOaep && (oaepParams.w() > 0))) {
                IAh.Eh(oaepParams.x(), label);
            }
            LoadPublicKey(true);
            OpenStreams();
            try {
                try {
                    ReadAll(data);
                    result.q(rsa.Encrypt(data.e(), useOaep, label.e(), hashName, mgf1HashAlgorithm.x()));
                    if (useEncoding) {
                        // The ciphertext is moved into data first so that result can receive the
                        // encoded text from IAh.d.
                        data.g(result.e(), result.w());
                        result.C();
                        IAh.d(data.e(), data.w(), result);
                    }
                    outputStream.cz(result.e());
                }
                catch (IOException ioError) {
                    throw new PA(104, "An I/O exception has occurred: " + PA.G(ioError));
                }
                catch (CryptographicException cryptoError) {
                    throw new PA(cryptoError);
                }
            }
            finally {
                CloseStreams();
            }
        }
        /// <summary>
        /// PrepareHashValue either hashes the current input or keeps a HashValue that is already
        /// set. SignHashValue then signs that value with the private key.
        /// </summary>
        public void Sign() {
            PrepareHashValue();
            SignHashValue();
        }
        /// <summary>
        /// Uses the same hash preparation as Sign, then checks HashSignature against the signer
        /// public key.
        /// </summary>
        public bool VerifySignature() {
            PrepareHashValue();
            return VerifyHashValue();
        }
        /// <summary>
        /// Restores the per-use state: the provider, every key holder, hash values, input and
        /// output, and the hash algorithm, which goes back to 2. Settings made through cs, such as
        /// usePss, saltLength, keySize and the stream-closing flags, are kept.
        /// </summary>
        protected internal void Reset() {
            rsa.Reset();
            message.F();
            key.Clear();
            recipientKey.Clear();
            signerKey.Clear();
            hashValue.C();
            hashSignature.C();
            inputMessage.F();
            outputMessage.C();
            inputFile.C();
            outputFile.C();
            CloseStreams();
            hashAlgorithm = 2;
            useOaep = false;
            overwrite = false;
            useEncoding = false;
            totalBytes = 0;
            processedBytes = 0;
        }
        /// <summary>
        /// A key that is not empty takes precedence over certificate. The certificate is read with
        /// publicOnly false only when the key is empty, because decryption and signing need the
        /// private parts.
        /// </summary>
        private void LoadKey() {
            bool hasCertificate = (certificate != null);
            RSAParameters parameters;
            if ((key.IsEmpty() && !hasCertificate)) {
                throw new PA(102, "No Key specified.");
            }
            parameters = new RSAParameters();
            if ((hasCertificate && key.IsEmpty())) {
                parameters = GetCertParameters(certificate, false);
            } else {
                key.ExportParameters(ref parameters);
            }
            try {
                rsa.ImportParameters(parameters);
            }
            catch (CryptographicException cryptoError) {
                throw new PA(cryptoError);
            }
            // keySize follows the imported key, so a later Reset rebuilds an
            // RSACryptoServiceProvider at that size.
            keySize = rsa.GetKeySize();
        }
        /// <summary>
        /// The forEncryption argument picks the recipient pair for Encrypt and the signer pair for
        /// verification. In each pair a non-empty key beats the certificate, and only public
        /// parameters are read from a certificate.
        /// </summary>
        private void LoadPublicKey(bool forEncryption) {
            bool hasSignerCert = (signerCert != null);
            bool hasRecipientCert = (recipientCert != null);
            RSAParameters parameters;
            if ((forEncryption && recipientKey.IsEmpty() && !hasRecipientCert)) {
                throw new PA(102, "No RecipientKey specified.");
            }
            if ((!forEncryption && signerKey.IsEmpty() && !hasSignerCert)) {
                throw new PA(102, "No SignerKey specified.");
            }
            parameters = new RSAParameters();
            if (forEncryption) {
                if ((hasRecipientCert && recipientKey.IsEmpty())) {
                    parameters = GetCertParameters(recipientCert, true);
                } else {
                    recipientKey.ExportParameters(ref parameters);
                }
            } else {
                if ((hasSignerCert && signerKey.IsEmpty())) {
                    parameters = GetCertParameters(signerCert, true);
                } else {
                    signerKey.ExportParameters(ref parameters);
                }
            }
            try {
                rsa.ImportParameters(parameters);
            }
            catch (CryptographicException cryptoError) {
                throw new PA(cryptoError);
            }
            keySize = rsa.GetKeySize();
        }
        /// <summary>
        /// Input data of any kind (file, message or caller stream) is always hashed and replaces
        /// any stored HashValue. A stored HashValue is used only when there is no input at all, and
        /// error 113 is raised when neither exists.
        /// </summary>
        private void PrepareHashValue() {
            ut encoded;
            if ((((inputFile.w() > 0) || (inputMessage.H() > 0)) || (inputStream != null))) {
                ComputeHash(hashValue);
                if (useEncoding) {
                    encoded = new ut();
                    IAh.d(hashValue.e(), hashValue.w(), encoded);
                    hashValue.g(encoded.e(), encoded.w());
                }
            } else {
                if ((hashValue.w() <= 0)) {
                    throw new PA(113, "Input data or HashValue must be specified.");
                }
            }
        }
        /// <summary>
        /// Any failure while extracting or adjusting the parameters, whatever its type, becomes
        /// error 121, so callers see one "unsuitable certificate" error.
        /// </summary>
        private RSAParameters GetCertParameters(nq cert, bool publicOnly) {
            try {
                RSAParameters parameters = ((RSAParameters)(CJ.T(cert, publicOnly)));
                CJ.o(ref parameters);
                return parameters;
            }
            catch (Exception) {
                throw new PA(121, "The specified certificate is not suitable for this operation.");
            }
        }
        /// <summary>
        /// Chooses the sources in this order: a caller stream first, then inputFile, then
        /// inputMessage. Output goes to a caller stream, then outputFile, then an in-memory KA.
        /// Streams this method creates are always marked for closing; caller streams follow the two
        /// AfterProcessing settings.
        /// </summary>
        private void OpenStreams() {
            totalBytes = processedBytes = 0;
            FileNotFoundException notFound;
            // The existence check runs before anything is opened, so a refused overwrite leaves no
            // input stream open.
            if ((((outputStream == null) && (outputFile.w() > 0)) && (!overwrite))) {
                if (IAh.T(outputFile.x())) {
                    throw new PA(111, "OutputFile already exists and Overwrite is False.");
                }
            }
            closeInput = closeOutput = false;
            if ((inputStream == null)) {
                closeInput = true;
                if ((inputFile.w() > 0)) {
                    try {
                        inputStream = new Kl(inputFile.x());
                    }
                    catch (FileNotFoundException inputError) {
                        notFound = inputError;
                        throw new PA(305, "An I/O exception has occurred: " + PA.G(notFound));
                    }
                } else {
                    inputStream = new Kf(inputMessage.m());
                }
            } else {
                closeInput = closeInputStreamAfterProcessing;
            }
            try {
                // If the length cannot be read, totalBytes is set to -1 and ReportProgress then
                // reports -1 as the percentage.
                totalBytes = inputStream.EQ();
            }
            catch (IOException) {
                totalBytes = -1;
            }
            if ((outputStream == null)) {
                closeOutput = true;
                if ((outputFile.w() > 0)) {
                    try {
                        outputStream = new KE(outputFile.x());
                    }
                    catch (FileNotFoundException outputError) {
                        notFound = outputError;
                        // The input stream opened above is closed before the error is thrown, so
                        // it is not left behind.
                        CloseStreams();
                        throw new PA(306, "An I/O exception has occurred: " + PA.G(notFound));
                    }
                } else {
                    outputStream = new KA();
                }
            } else {
                closeOutput = closeOutputStreamAfterProcessing;
            }
        }
        /// <summary>
        /// Only streams flagged in OpenStreams are closed, and each field is set to null after
        /// closing. Because the field is then null, the next OpenStreams builds a fresh stream.
        /// </summary>
        private void CloseStreams() {
            try {
                if ((closeInput && (inputStream != null))) {
                    inputStream.EV();
                    inputStream = null;
                }
                if ((closeOutput && (outputStream != null))) {
                    // When output went to the in-memory KA, its content is copied into
                    // outputMessage before closing. This is where GetOutputMessage gets its bytes.
                    if ((outputStream is KA)) {
                        outputMessage.d(((KA)(outputStream)).x());
                    }
                    outputStream.EV();
                    outputStream = null;
                }
            }
            catch (IOException) {
                throw new PA(304, "Error writing data.");
            }
        }
        /// <summary>
        /// Hashes the input in chunks of 262144 bytes, so files larger than memory can be signed.
        /// Each chunk goes to IAh.W with false, and a final call with true ends the hash into the
        /// hash argument.
        /// </summary>
        private void ComputeHash(ut hash) {
            string hashName = IAh.o(hashAlgorithm);
            byte[] buffer = new byte[262143 + 1];
            int read = 0;
            OpenStreams();
            try {
                try {
                    HashAlgorithm hasher = Im.h(hashName);
                    do {
                        read = inputStream.ca(buffer);
                        if ((read > 0)) {
                            IAh.W(hasher, buffer, read, false, hash);
                        }
                        // Also runs for the final read of 0 bytes; ReportProgress ignores counts
                        // of zero or less.
                        ReportProgress(read);
                    } while (read > 0);
                    IAh.W(hasher, um.X, 0, true, hash);
                }
                catch (IOException ioError) {
                    throw new PA(104, "An I/O exception has occurred: " + PA.G(ioError));
                }
                catch (CryptographicException cryptoError) {
                    // Unlike the other operations, hashing errors become code 106 carrying the
                    // message text, not the wrapped exception.
                    throw new PA(106, PA.G(cryptoError));
                }
            }
            finally {
                CloseStreams();
            }
        }
        /// <summary>
        /// The signature is set back to empty before signing, so a failed signing never leaves an
        /// old signature in place.
        /// </summary>
        private void SignHashValue() {
            string hashName = IAh.o(hashAlgorithm);
            LoadKey();
            hashSignature.C();
            try {
                if (useEncoding) {
                    ut signature = new ut();
                    ut decoded = new ut();
                    // In encoded mode HashValue holds text, so it is decoded to raw bytes for
                    // signing and the signature is encoded back into hashSignature.
                    IAh.Eh(hashValue.x(), decoded);
                    signature.d(rsa.SignHash(decoded.e(), hashName, usePss, saltLength));
                    IAh.d(signature.e(), signature.w(), hashSignature);
                }
                else {
                    hashSignature.d(rsa.SignHash(hashValue.e(), hashName, usePss, saltLength));
                }
            }
            catch (CryptographicException cryptoError) {
                throw new PA(cryptoError);
            }
        }
        /// <summary>
        /// The public key is loaded before the signature check. A missing signer key therefore
        /// fails with error 102 before a missing HashSignature fails with 124.
        /// </summary>
        private bool VerifyHashValue() {
            string hashName = IAh.o(hashAlgorithm);
            ut hash = new ut();
            ut signature = new ut();
            LoadPublicKey(false);
            if ((hashSignature.w() <= 0)) {
                throw new PA(124, "HashSignature must be specified.");
            }
            if (useEncoding) {
                IAh.Eh(hashSignature.x(), signature);
                IAh.Eh(hashValue.x(), hash);
            } else {
                // In binary mode both values are copied as they are, with no decoding.
                hash.g(hashValue.e(), hashValue.w());
                signature.g(hashSignature.e(), hashSignature.w());
            }
            try {
                return rsa.VerifyHash(hash.e(), hashName, signature.e(), usePss, saltLength, checkDigestInfo);
            }
            catch (CryptographicException cryptoError) {
                throw new PA(cryptoError);
            }
        }
        /// <summary>
        /// Reads until a read returns 0 or less, appending each chunk to data. The whole input ends
        /// up in memory.
        /// </summary>
        private void ReadAll(ut data) {
            int read = 0;
            byte[] buffer = new byte[262143 + 1];
            do {
                read = inputStream.ca(buffer);
                if ((read > 0)) {
                    data.o(buffer, read);
                }
            } while (read > 0);
        }
        /// <summary>
        /// For example, with totalBytes 1000 and counts of 250 and then 500, the reports are 250
        /// bytes at 25 and 750 bytes at 75. Percent stays -1 when the total is unknown, and it is
        /// capped at 100 if more bytes arrive than expected.
        /// </summary>
        public void ReportProgress(long count) {
            int percent;
            if (count <= 0) return;
            processedBytes += count;
            percent = -1;
            if ((totalBytes > 0)) {
                percent = (int)(((processedBytes * 100) / totalBytes));
                if ((percent > 100)) percent = 100;
            }
            FireProgress(processedBytes, percent);
        }
        public override void FireError(int e, string u) {
            if ((owner != null)) {
                owner.g(e, u);
            }
        }
        public void FireProgress(long bytesProcessed, int percentProcessed) {
            if ((owner != null)) {
                owner.b(bytesProcessed, percentProcessed);
            }
        }
    }
    /// <summary>
    /// Routes each RSA call by the runtime type of the algorithm object. RSACryptoServiceProvider
    /// gets its own methods; any other object is cast to vx.
    /// </summary>
    internal sealed class RsaProvider {
        private int keySize;
        private AsymmetricAlgorithm algorithm = null;
        internal RsaProvider(AsymmetricAlgorithm algorithm, int keySize) {
            this.algorithm = algorithm;
            this.keySize = keySize;
        }
        /// <summary>
        /// Reads the size of the imported key through Im.l, not the stored keySize field, so it
        /// reflects the key last imported.
        /// </summary>
        public int GetKeySize() {
            try {
                return Im.l(algorithm);
            }
            catch (CryptographicException cryptoError) {
                throw new PA(cryptoError);
            }
        }
        /// <summary>
        /// For RSACryptoServiceProvider a new instance is created at the stored keySize, which
        /// drops the loaded key. Other algorithms are reset through vx.x.
        /// </summary>
        public void Reset() {
            if ((algorithm is RSACryptoServiceProvider)) {
                algorithm = new RSACryptoServiceProvider(keySize);
            } else ((vx)algorithm).x();
        }
        public void ImportParameters(RSAParameters parameters) {
            if ((algorithm is RSACryptoServiceProvider)) {
                ((RSACryptoServiceProvider)(algorithm)).ImportParameters(parameters);
            } else ((vx)algorithm).ImportParameters(parameters);
        }
        /// <summary>
        /// On the RSACryptoServiceProvider branch only data and the OAEP flag are passed, so label,
        /// hash name and MGF1 hash play no part there.
        /// </summary>
        public byte[] Encrypt(byte[] data, bool useOaep, byte[] label, object hashName, string mgfHashName) {
            if ((algorithm is RSACryptoServiceProvider)) {
                return ((RSACryptoServiceProvider)(algorithm)).Encrypt(data, useOaep);
            } else return ((vx)algorithm).t(data, useOaep, label, hashName, mgfHashName);
        }
        public byte[] Decrypt(byte[] data, bool useOaep, byte[] label, object hashName, string mgfHashName) {
            if ((algorithm is RSACryptoServiceProvider)) {
                return ((RSACryptoServiceProvider)(algorithm)).Decrypt(data, useOaep);
            } else return ((vx)algorithm).M(data, useOaep, label, hashName, mgfHashName);
        }
        /// <summary>
        /// The RSACryptoServiceProvider branch supports only PKCS#1 v1.5 signatures, so asking for
        /// PSS fails with error 101 before any signing.
        /// </summary>
        public byte[] SignHash(byte[] hash, string hashName, bool usePss, int saltLength) {
            if ((algorithm is RSACryptoServiceProvider)) {
                if ((usePss)) {
                    throw new PA(101, "Not supported.");
                }
                return ((RSACryptoServiceProvider)(algorithm)).SignHash(hash, hashName);
            } else return ((vx)algorithm).N(hash, hashName, usePss, hashName, saltLength);
        }
        /// <summary>
        /// checkDigestInfo and saltLength reach only the vx branch. The RSACryptoServiceProvider
        /// branch refuses PSS with error 101, like SignHash.
        /// </summary>
        public bool VerifyHash(byte[] hash, string hashName, byte[] signature, bool usePss, int saltLength, bool checkDigestInfo) {
            if ((algorithm is RSACryptoServiceProvider)) {
                if ((usePss)) {
                    throw new PA(101, "Not supported.");
                }
                return ((RSACryptoServiceProvider)(algorithm)).VerifyHash(hash, hashName, signature);
            } else return ((vx)algorithm).y(hash, hashName, signature, usePss, hashName, saltLength, checkDigestInfo);
        }
    }
    /// <summary>
    /// Holds the RSA key components as separate ut values, and the key format is kept apart from
    /// the components.
    /// </summary>
    internal sealed class RsaKey : uK {
        private int keyFormat;
        private ut exponent = new ut();
        private ut modulus = new ut();
        private ut primeP = new ut();
        private ut primeQ = new ut();
        private ut dp = new ut();
        private ut dq = new ut();
        private ut inverseQ = new ut();
        private ut d = new ut();
        private ut publicKeyBlob = new ut();
        private ut privateKeyBlob = new ut();
        /// <summary>
        /// keyFormat is set after Clear, because Clear touches only the components and the two
        /// blobs.
        /// </summary>
        public RsaKey() {
            Clear();
            keyFormat = 0;
        }
        public byte[] GetExponent() {
            return ToBytes(exponent);
        }
        public byte[] GetModulus() {
            return ToBytes(modulus);
        }
        public byte[] GetQ() {
            return ToBytes(primeQ);
        }
        public byte[] GetP() {
            return ToBytes(primeP);
        }
        public byte[] GetDP() {
            return ToBytes(dp);
        }
        public byte[] GetDQ() {
            return ToBytes(dq);
        }
        public byte[] GetInverseQ() {
            return ToBytes(inverseQ);
        }
        public byte[] GetD() {
            return ToBytes(d);
        }
        public int GetKeyFormat() {
            return keyFormat;
        }
        public void SetKeyFormat(int value) {
            keyFormat = value;
        }
        /// <summary>
        /// The one-argument form always includes the private components, so a holder with only
        /// public parts still exports just those.
        /// </summary>
        public void ExportParameters(ref RSAParameters parameters) {
            ExportParameters(ref parameters, true);
        }
        /// <summary>
        /// Copies only the components whose w() is positive and leaves the other RSAParameters
        /// fields as they were. The result then goes through CJ.o, as certificate parameters do.
        /// </summary>
        public void ExportParameters(ref RSAParameters parameters, bool includePrivate) {
            if ((exponent.w() > 0)) parameters.Exponent = GetExponent();
            if ((modulus.w() > 0)) parameters.Modulus = GetModulus();
            if ((includePrivate)) {
                if ((d.w() > 0)) parameters.D = GetD();
                if ((primeP.w() > 0)) parameters.P = GetP();
                if ((primeQ.w() > 0)) parameters.Q = GetQ();
                if ((dp.w() > 0)) parameters.DP = GetDP();
                if ((dq.w() > 0)) parameters.DQ = GetDQ();
                if ((inverseQ.w() > 0)) parameters.InverseQ = GetInverseQ();
            }
            CJ.o(ref parameters);
        }
        public void Clear() {
            exponent.C();
            modulus.C();
            primeP.C();
            primeQ.C();
            dp.C();
            dq.C();
            inverseQ.C();
            d.C();
            publicKeyBlob.C();
            privateKeyBlob.C();
        }
        /// <summary>
        /// Checks only the eight numeric components; the two blob fields are not looked at. So a
        /// key with any single component set counts as not empty.
        /// </summary>
        public bool IsEmpty() {
            if ((((((((modulus.w() <= 0) && (exponent.w() <= 0)) && (primeP.w() <= 0)) && (primeQ.w() <= 0)) && (dp.w() <= 0)) && (dq.w() <= 0)) && (inverseQ.w() <= 0)) && (d.w() <= 0)) {
                return true;
            }
            return false;
        }
        private byte[] ToBytes(ut value) {
            return value.e();
        }
        /// <summary>
        /// MemberwiseClone copies the field references, so the clone and the original share the
        /// same ut component objects.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Takes all its behaviour from IIt. The constructor passes 8 to the base and then calls
    /// i(192).
    /// </summary>
    internal sealed class TripleDesCore : IIt {
        public TripleDesCore(Object owner, Object parent) : base(owner, parent, 8) {
            i(192);
        }
    }
    /// <summary>
    /// Records one XML element: its name, its namespace declarations as paired prefix and URI
    /// lists, and its attributes as paired name and value lists. Each Add method appends to both
    /// lists of a pair, so entries at the same index belong together.
    /// </summary>
    internal sealed class XmlElementInfo {
        private bool marked;
        private int id;
        private uS prefixes = new uS();
        private uS uris = new uS();
        private uS attributeNames = new uS();
        private uS attributeValues = new uS();
        private ut name = new ut();
        public XmlElementInfo() {
            Reset();
        }
        public void Reset() {
            prefixes.b();
            uris.b();
            attributeNames.b();
            attributeValues.b();
            name.C();
            marked = false;
            // An id of -1 means no id has been assigned yet.
            id = -1;
        }
        public string GetName() {
            return name.x();
        }
        public void SetName(string value) {
            name.H(value);
        }
        public bool IsMarked() {
            return marked;
        }
        public void SetMarked(bool value) {
            marked = value;
        }
        public void AddNamespace(string prefix, string uri) {
            prefixes.e(prefix);
            uris.e(uri);
        }
        public void AddAttribute(string attributeName, string attributeValue) {
            attributeNames.e(attributeName);
            attributeValues.e(attributeValue);
        }
        public bool FindNamespace(string prefix, ut uri) {
            return FindValue(prefixes, uris, prefix, uri);
        }
        /// <summary>
        /// Scans keys from the start. At the first index where wanted.K holds, it copies the value
        /// at the same index into value and returns true; value is left untouched when nothing
        /// matches.
        /// </summary>
        public static bool FindValue(uS keys, uS values, string key, ut value) {
            ut wanted = new ut();
            wanted.H(key);
            for (int index = 0; index < keys.T(); index++) {
                if ((wanted.K(keys.P(index)))) {
                    value.H(values.P(index));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gives the same first-match result as FindValue, but over the attribute lists.
        /// </summary>
        public bool FindAttribute(string attributeName, ut attributeValue) {
            ut wanted = new ut();
            wanted.H(attributeName);
            for (int index = 0; index < attributeNames.T(); index++) {
                if ((wanted.K(attributeNames.P(index)))) {
                    attributeValue.H(attributeValues.P(index));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// When Z(":") gives a non-negative position, both the wanted name and each candidate are
        /// cut from that position plus one before comparing. The text before that point therefore
        /// plays no part in the match.
        /// </summary>
        public bool FindAttributeByLocalName(string attributeName, ut attributeValue) {
            ut wanted = new ut();
            ut candidate = new ut();
            wanted.H(attributeName);
            int colon = wanted.Z(":");
            if ((colon >= 0)) {
                wanted.v(colon + 1);
            }
            int index;
            for (index = 0; index < attributeNames.T(); index++) {
                candidate.H(attributeNames.P(index));
                colon = candidate.Z(":");
                if ((colon >= 0)) {
                    candidate.v(colon + 1);
                }
                if ((wanted.K(candidate.x()))) {
                    attributeValue.H(attributeValues.P(index));
                    return true;
                }
            }
            return false;
        }
        public int GetId() {
            return id;
        }
        public void SetId(int value) {
            id = value;
        }
        /// <summary>
        /// Uses unique false, so duplicate prefixes are kept and positions stay paired with
        /// AddUris.
        /// </summary>
        public void CopyPrefixes(uS list) {
            AddPrefixes(list, false);
        }
        /// <summary>
        /// Every URI is added, as CopyPrefixes adds every prefix, so lists filled by the two stay
        /// paired by position.
        /// </summary>
        public void AddUris(uS list) {
            for (int index = 0; index < uris.T(); index++) {
                list.e(uris.P(index));
            }
        }
        /// <summary>
        /// With unique true, a prefix is appended only when list.d returns -1 for it. Lists filled
        /// that way may no longer line up with a URI list.
        /// </summary>
        public void AddPrefixes(uS list, bool unique) {
            for (int index = 0; index < prefixes.T(); index++) {
                if ((!unique || (list.d(prefixes.P(index)) == -1))) {
                    list.e(prefixes.P(index));
                }
            }
        }
        public void CopyAttributeNames(uS list) {
            for (int index = 0; index < attributeNames.T(); index++) {
                list.e(attributeNames.P(index));
            }
        }
        public override string ToString() {
            ut text = new ut();
            text.H(name.ToString());
            text.T(": ");
            text.T(prefixes.ToString());
            return text.ToString();
        }
    }
    /// <summary>
    /// Gathers the namespace declarations in scope for one element id, plus a list of namespaces
    /// marked as used, where each value appears once.
    /// </summary>
    internal sealed class XmlNamespaceScope {
        private int elementId;
        private uS prefixes = new uS();
        private uS uris = new uS();
        private uS usedNamespaces = new uS();
        public XmlNamespaceScope() {
            Reset();
        }
        public void Reset() {
            usedNamespaces.b();
            elementId = -1;
            prefixes.b();
            uris.b();
        }
        public int GetElementId() {
            return elementId;
        }
        public void SetElementId(int value) {
            elementId = value;
        }
        /// <summary>
        /// CopyPrefixes and AddUris append every entry, so prefixes and uris stay paired by
        /// position and FindNamespace can look up by index.
        /// </summary>
        public void AddFrom(XmlElementInfo element) {
            element.CopyPrefixes(prefixes);
            element.AddUris(uris);
        }
        public bool FindNamespace(string prefix, ut uri) {
            return XmlElementInfo.FindValue(prefixes, uris, prefix, uri);
        }
        public bool IsUsed(string value) {
            ut wanted = new ut();
            wanted.H(value);
            for (int index = 0; index < usedNamespaces.T(); index++) {
                if ((wanted.K(usedNamespaces.P(index)))) return true;
            }
            return false;
        }
        public int GetUsedCount() {
            return usedNamespaces.T();
        }
        /// <summary>
        /// Skips values that IsUsed already finds, so GetUsedCount counts distinct entries.
        /// </summary>
        public void MarkUsed(string value) {
            if ((!IsUsed(value))) {
                usedNamespaces.e(value);
            }
        }
        /// <summary>
        /// Searches from the end and removes only the first match it finds, at most one entry.
        /// </summary>
        public void RemoveUsed(string value) {
            ut wanted = new ut();
            wanted.H(value);
            for (int index = usedNamespaces.T() - 1; index >= 0; index--) {
                if ((wanted.K(usedNamespaces.P(index)))) {
                    usedNamespaces.v(index);
                    return;
                }
            }
        }
        /// <summary>
        /// Calls list.b() before appending, as Reset does on its own lists, so list ends up holding
        /// only the used namespaces.
        /// </summary>
        public void CopyUsed(uS list) {
            list.b();
            for (int index = 0; index < usedNamespaces.T(); index++) {
                list.e(usedNamespaces.P(index));
            }
        }
        public override string ToString() {
            ut text = new ut();
            text.H("XmlElementId:");
            text.T(elementId + "");
            text.T(" UsedNS:");
            text.T(usedNamespaces.ToString());
            text.T(" EleNS:");
            text.T(prefixes.ToString());
            return text.ToString();
        }
    }
    internal sealed class XPathStep {
        private int index;
        private ut attributeName = new ut();
        private ut attributeValue = new ut();
        private ut name = new ut();
        public XPathStep() {
            Reset();
        }
        public void Reset() {
            // An index of -1 means no position predicate. ParseIndex accepts only values above 0,
            // and HasIndex tests index > 0.
            index = -1;
            attributeName.C();
            attributeValue.C();
            name.C();
        }
        private void Cut(ut value, int start, int end) {
            value.d(start, end);
        }
        private void Skip(ut value, int start) {
            value.v(start);
        }
        /// <summary>
        /// A predicate is taken only when both brackets exist and the closing one comes after the
        /// opening one. Any text left after the closing bracket fails the step and clears the name.
        /// </summary>
        public int Parse(string step) {
            Reset();
            ut rest = new ut();
            rest.H(step);
            if ((rest.l("@"))) {
                return ParseAttribute(rest.x());
            }
            int open = rest.Z("[");
            int close = rest.Z("]");
            if (((open >= 0) && (close > open))) {
                ut predicate;
                name.H(step);
                Cut(name, 0, open);
                name.y();
                predicate = new ut();
                predicate.H(step);
                Cut(predicate, open + 1, close);
                predicate.y();
                Skip(rest, close + 1);
                rest.y();
                if ((rest.w() > 0)) {
                    name.C();
                    return 1;
                }
                // A predicate starting with @ becomes an attribute filter; any other predicate
                // must parse as a positive index.
                if ((predicate.l("@"))) {
                    return ParseAttribute(predicate.x());
                }
                return ParseIndex(predicate.x());
            }
            // A step with no brackets is taken as a bare name. One bracket alone, or brackets in
            // the wrong order, returns 1.
            if (((open < 0) && (close < 0))) {
                name.H(step);
                name.y();
                return 0;
            }
            return 1;
        }
        public bool HasIndex() {
            return (index > 0);
        }
        /// <summary>
        /// Both parts must be non-empty, so a filter with an empty value never takes effect.
        /// </summary>
        public bool HasAttributeFilter() {
            return ((attributeName.w() > 0) && (attributeValue.w() > 0));
        }
        public bool HasName() {
            return (name.w() > 0);
        }
        public string GetName() {
            return name.x();
        }
        public int GetIndex() {
            return index;
        }
        public bool MatchesAttribute(XmlElementInfo element) {
            ut value = new ut();
            return (element.FindAttributeByLocalName(attributeName.x(), value) && value.K(attributeValue.x()));
        }
        /// <summary>
        /// Accepts an exact match through name.K. Otherwise it builds ":" followed by the step name
        /// and tests the element name with n, but only when the element name is longer than that
        /// text.
        /// </summary>
        public bool MatchesName(XmlElementInfo element) {
            if ((name.K(element.GetName()))) {
                return true;
            }
            ut elementName = new ut();
            elementName.T(element.GetName());
            ut suffix = new ut();
            suffix.T(":");
            suffix.T(name.x());
            if ((((suffix.w() < elementName.w()) && elementName.n(suffix.x())))) {
                return true;
            }
            return false;
        }
        private int ParseAttribute(string filter) {
            ut text = new ut();
            text.H(filter);
            if ((text.l("@"))) {
                int equals = text.qT('=');
                if ((equals > 0)) {
                    attributeName.H(text.x());
                    attributeValue.H(text.x());
                    Cut(attributeName, 1, equals);
                    Skip(attributeValue, equals + 1);
                    attributeName.y();
                    attributeValue.y();
                    if (((attributeValue.l("\"")) && (attributeValue.n("\"")))) {
                        attributeValue.qx('\x22');
                    }
                    else {
                        if (((attributeValue.l("\'")) && (attributeValue.n("\'")))) {
                            attributeValue.qx('\x27');
                        }
                    }
                    return 0;
                }
            }
            attributeName.C();
            attributeValue.C();
            return 1;
        }
        /// <summary>
        /// Zero, negative or unparsable text sets index back to -1 and returns 1, so the step
        /// fails.
        /// </summary>
        private int ParseIndex(string value) {
            ut text = new ut();
            text.H(value);
            index = text.q();
            if ((index > 0)) return 0;
            index = -1;
            return 1;
        }
    }
    /// <summary>
    /// Tracks the children read under one parent at one level, so a path step's position predicate
    /// can be tested against the element just added.
    /// </summary>
    internal sealed class XPathNode {
        private XmlElementInfo parent;
        private XmlElementInfo current;
        private int childCount;
        private int matchCount;
        private int level;
        private ut nameFilter = new ut();
        public XPathNode() {
            Reset();
        }
        public void Reset() {
            nameFilter.C();
            childCount = matchCount = 0;
            level = -1;
            parent = null;
            current = null;
        }
        public int GetLevel() {
            return level;
        }
        public XmlElementInfo GetParent() {
            return parent;
        }
        public XmlElementInfo GetCurrent() {
            return current;
        }
        public void SetLevel(int value) {
            level = value;
        }
        public void SetParent(XmlElementInfo value) {
            parent = value;
        }
        public void SetNameFilter(string value) {
            nameFilter.H(value);
        }
        /// <summary>
        /// Counts are raised before any test, so positions are 1-based: the first child added makes
        /// childCount 1 and matches a step index of 1. matchCount grows only when a name filter has
        /// been set and the child matches it.
        /// </summary>
        public void AddChild(XmlElementInfo element) {
            current = element;
            childCount++;
            if (((nameFilter.w() > 0) && NameMatches(element, nameFilter.x()))) {
                matchCount++;
            }
        }
        /// <summary>
        /// Only the element most recently given to AddChild can match, checked by reference. A
        /// named step with an index is compared with matchCount, so it needs SetNameFilter with
        /// that name before the children are added.
        /// </summary>
        public bool Matches(XmlElementInfo element, XPathStep step) {
            if ((current != element)) return false;
            if ((step.HasName())) {
                if ((!NameMatches(element, step.GetName()))) return false;
            }
            if ((step.HasIndex())) {
                if ((!step.HasName())) {
                    if ((childCount != step.GetIndex())) return false;
                }
                else {
                    if ((matchCount != step.GetIndex())) return false;
                }
            }
            if ((step.HasAttributeFilter())) {
                if ((!step.MatchesAttribute(element))) return false;
            }
            return true;
        }
        /// <summary>
        /// Follows the same rule as XPathStep.MatchesName: an exact match through K, or an element
        /// name longer than ":" plus the wanted name for which n holds.
        /// </summary>
        private bool NameMatches(XmlElementInfo element, string wantedName) {
            ut wanted = new ut();
            wanted.H(wantedName);
            if ((wanted.K(element.GetName()))) {
                return true;
            }
            ut elementName = new ut();
            elementName.T(element.GetName());
            ut suffix = new ut();
            suffix.T(":");
            suffix.T(wanted.x());
            if ((((suffix.w() < elementName.w()) && elementName.n(suffix.x())))) {
                return true;
            }
            return false;
        }
    }
}

/*
 * Encodes and decodes OpenPGP messages for an owning component. Outgoing data is encrypted,
 * signed, compressed and optionally ASCII-armored; incoming data is decrypted, decompressed and
 * signature-checked. A caller sets properties and keys, then calls an action method, which passes
 * a numeric operation code to RunOperation. RunOperation opens the input and output streams, sends
 * the work to a streaming or in-memory encoder or decoder, and closes the streams in a finally
 * block. Fields hold both configuration and per-run state (selected algorithms, progress counters,
 * decrypted and verified flags), so only one operation may run at a time. Status, progress, key,
 * signature and error notifications go to the owning Tmn object, when there is one.
 */
namespace ipc220m
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// The letter-named public methods are property getters, setters and actions. wD maps named
    /// text settings onto the same fields. The private members form the encode and decode
    /// pipelines, which share state through the fields below.
    /// </summary>
    sealed class Tms : TDT, Tmx, TmH
    {
        /// <summary>
        /// Serves two roles: CreateSignaturePackets, SignLiteralData and CreateDetachedSignature
        /// sign with the keys here whose X() is true, and FindDecryptionKey searches the same list
        /// when a session key has to be recovered.
        /// </summary>
        TfJ keys = new TfJ();
        /// <summary>
        /// Targets for encryption: SelectAlgorithms reads their preferences and CreateSessionKey
        /// wraps the session key for each entry whose z() or X() is true.
        /// </summary>
        TfJ recipientKeys = new TfJ();
        /// <summary>
        /// Searched only by FindSignerKey when a signature's key id has to be matched during
        /// verification.
        /// </summary>
        TfJ signerKeys = new TfJ();
        /// <summary>
        /// Armor headers. Decoding clears the list and refills it from the incoming armor; encoding
        /// copies it into the outgoing armor through CopyHeaders.
        /// </summary>
        TfJ headers = new TfJ();
        private bool detachedSignature = false;
        private bool clearSignature = false;
        WyJ signingAlgorithm = new WyJ();
        WyJ passphrase = new WyJ();
        WyJ encryptionAlgorithm = new WyJ();
        WyJ compressionMethod = new WyJ();
        private bool asciiArmor = false;
        private bool overwrite = false;
        private bool closeInput = false;
        private bool closeOutput = false;
        /// <summary>
        /// Reset sets this to 1. LogInfo needs at least 1, LogVerbose and LogPackets at least 2,
        /// and LogDebug and full packet dumps at least 3; 0 silences every status message.
        /// </summary>
        private int logLevel = 0;
        /// <summary>
        /// Set by EO or created by OpenStreams. CloseStreams closes and nulls it only when
        /// closeInput is true, so a caller-supplied stream that is not closed stays assigned for
        /// the next run.
        /// </summary>
        TfK inputStream = null;
        TfK outputStream = null;
        /// <summary>
        /// Applies only to a stream the caller supplied through EO; streams that OpenStreams
        /// creates itself are closed regardless of this flag.
        /// </summary>
        private bool closeInputStreamAfterProcessing = true;
        readonly WyJ inputMessage = new WyJ();
        /// <summary>
        /// Receives the bytes of an in-memory Tfn output when CloseStreams runs, and buffers chunks
        /// passed to Eg when output is delivered through progress events.
        /// </summary>
        Wyc outputMessage = new Wyc();
        WyJ inputFile = new WyJ();
        WyJ outputFile = new WyJ();
        private bool closeOutputStreamAfterProcessing = true;
        /// <summary>
        /// Holds either raw signature data or text that is later tested as a file path. The
        /// decoders consume it and clear it, so it applies to one verification only.
        /// </summary>
        WyJ detachedSignatureData = new WyJ();
        private bool requireValidSignature = true;
        private bool requireEncryption = false;
        private bool requireSignature = false;
        /// <summary>
        /// Set only by a(…) with status 0, cleared at the start of each decode, and read by
        /// CheckRequirements when a signature is required.
        /// </summary>
        private bool signatureVerified = false;
        /// <summary>
        /// Set at the end of DecryptPacket or DecryptPackets and read by CheckRequirements when
        /// encryption is required.
        /// </summary>
        private bool messageDecrypted = false;
        /// <summary>
        /// Zero while idle. RunOperation refuses to start while it is nonzero, go() only requests
        /// an interrupt while it is nonzero, and the stream and PGPZip steps branch on its value.
        /// </summary>
        private int operation = 0;
        private int compressionLevel = 0;
        private bool useMemoryMode = false;
        /// <summary>
        /// Input length from the stream's RV(), or -1 when that call throws. UpdateProgress reports
        /// -1 as the percentage unless this is positive.
        /// </summary>
        private long totalSize = 0;
        private long processedSize = 0;
        /// <summary>
        /// Bytes that must accumulate in pendingProgress before a progress event fires. At 0, every
        /// call with a non-negative increment fires.
        /// </summary>
        private int progressThreshold = 0;
        private long pendingProgress = 0;
        private bool ensureValidDsaHash = true;
        WyJ publicKeyringFile = new WyJ();
        /// <summary>
        /// Bit mask decoded by ApplyAutoSelectFlags: 1 selects compression, 2 selects the symmetric
        /// algorithm and 4 selects the signature hash from key preferences.
        /// </summary>
        private int autoSelectFlags = 0;
        WyJ secretKeyringFile = new WyJ();
        private bool autoSelectCompression = false;
        private bool autoSelectEncryption = false;
        private bool autoSelectHash = false;
        /// <summary>
        /// This and the next two fields are refreshed by SelectAlgorithms before each encode. The
        /// effective getters gQ, X and B prefer them over the configured values whenever their F()
        /// is above zero.
        /// </summary>
        readonly WyJ selectedSigningAlgorithm = new WyJ();
        readonly WyJ selectedEncryptionAlgorithm = new WyJ();
        WyJ selectedCompressionMethod = new WyJ();
        /// <summary>
        /// When set, encoding first packs this directory into the input, and decoding with
        /// operation 5, 6 or 7 unpacks the output into it afterwards.
        /// </summary>
        WyJ pgpZipDir = new WyJ();
        private TDW zipHelper;
        private bool readFromProgressEvent = false;
        private bool writeToProgressEvent = false;
        private bool progressInputDone = false;
        private bool allowEmptyInput = false;
        private bool splitHeaders = true;
        /// <summary>
        /// Decided per decode, either from recursiveDecryptMode or, in mode 0, from the armor's
        /// version headers. When true, literal content is tried as a nested PGP message before
        /// being emitted.
        /// </summary>
        private bool recursiveDecode = false;
        WyJ filename = new WyJ();
        /// <summary>
        /// 1 forces recursive decoding and 2 disables it. 0 lets the decoders look for a header
        /// value containing "PGP Command Line".
        /// </summary>
        private int recursiveDecryptMode = 0;
        private bool allowOldPacketType = false;
        private bool forceV3Signature = false;
        /// <summary>
        /// Chooses between the TBm and TBP encrypted data packets when encoding. SelectAlgorithms
        /// may turn it off, and only Reset turns it back on.
        /// </summary>
        private bool useIntegrityProtection = true;
        private bool requireIntegrityProtection = false;
        private bool deleteOutputFileOnError = false;
        private bool interruptRequested = false;
        /// <summary>
        /// Passed through to each key call that builds one-pass packets, signatures or encrypted
        /// session keys.
        /// </summary>
        private int keySelectionMethod = 2;

        /// <summary>
        /// Every notification method checks this for null, so without a Tmn parent all events are
        /// dropped silently.
        /// </summary>
        private Tmn owner = null;

        /// <summary>
        /// The constructor assigns the options that Reset does not touch, such as memory mode, the
        /// requirement flags, the stream-closing flags and key selection, before calling Reset for
        /// the rest. A later reset operation therefore keeps those options.
        /// </summary>
        public Tms(object parent, object arg) : base(arg)
        {
            if (parent is Tmn)
                this.owner = (Tmn)parent;

            // The PGPZip helper shares the same parent and argument, and Reset clears it with v().
            this.zipHelper = new TDW(parent, arg);
            this.useMemoryMode = false;
            this.allowOldPacketType = false;
            this.forceV3Signature = false;
            this.recursiveDecode = false;
            this.requireEncryption = false;
            this.requireSignature = false;
            this.requireIntegrityProtection = false;
            this.deleteOutputFileOnError = false;
            this.keySelectionMethod = 2;
            this.closeInputStreamAfterProcessing = true;
            this.closeOutputStreamAfterProcessing = true;
            this.recursiveDecryptMode = 0;
            this.progressThreshold = 0;
            this.pendingProgress = 0;

            this.Reset();
        }

        /// <summary>
        /// The ASCII armor flag. EncodeStreaming uses it to pick armor type 0 or 99, and
        /// EncodeInMemory only wraps the output in armor when it is true.
        /// </summary>
        public bool P() { return asciiArmor; }
        public void d(bool value)
        {
            asciiArmor = value;
        }

        /// <summary>
        /// When signing, clear signing takes precedence over both detached signing and the normal
        /// layered encoding, and encryption and compression are skipped.
        /// </summary>
        public bool j() { return this.clearSignature; }
        public void Y(bool value)
        {
            this.clearSignature = value;
        }

        /// <summary>
        /// Effective compression method: the value SelectAlgorithms chose for this run when its F()
        /// is above zero, otherwise the configured one from K().
        /// </summary>
        public string B()
        {
            if (this.selectedCompressionMethod.F() > 0)
                return selectedCompressionMethod.Y();
            else
                return this.K();
        }

        public string K()
        {
            return compressionMethod.Y();
        }
        public void t(string value)
        {
            compressionMethod.X(value);
        }

        /// <summary>
        /// Detached signing is honoured only in signing operations that are not clear-signed; in
        /// the streaming path it hands the whole job to EncodeInMemory.
        /// </summary>
        public bool a() { return detachedSignature; }
        public void S(bool value)
        {
            detachedSignature = value;
        }

        /// <summary>
        /// The passphrase. Whenever TBl.gF rejects it not, CreateSessionKey uses it for a symmetric
        /// session key in place of recipient keys, and decryption uses it on packets of type 3.
        /// </summary>
        public string H()
        {
            return passphrase.Y();
        }
        public void F(string value)
        {
            passphrase.X(value);
        }

        /// <summary>
        /// Effective symmetric algorithm. It reads the per-run selection first, so after an encode
        /// it reports what was actually used until the next SelectAlgorithms or Reset.
        /// </summary>
        public string X()
        {
            if (this.selectedEncryptionAlgorithm.F() > 0)
                return selectedEncryptionAlgorithm.Y();
            else
                return this.Q();
        }

        public string Q()
        {
            return encryptionAlgorithm.Y();
        }
        public void X(string value)
        {
            encryptionAlgorithm.X(value);
        }

        /// <summary>
        /// Overwrite flag, checked by OpenStreams against an existing output file or PGPZip
        /// temporary file, and passed to the zip helper.
        /// </summary>
        public bool F() { return overwrite; }
        public void j(bool value)
        {
            overwrite = value;
        }

        /// <summary>
        /// Stores the mask and immediately splits it into the three auto-select booleans, so L()
        /// and the booleans always agree.
        /// </summary>
        public void K(int value)
        {
            this.autoSelectFlags = value;
            ApplyAutoSelectFlags(this.autoSelectFlags);
        }

        public int L()
        {
            return autoSelectFlags;
        }

        public bool W() { return this.allowOldPacketType; }
        public void i(bool value)
        {
            this.allowOldPacketType = value;
        }

        public bool N() { return this.forceV3Signature; }
        public void z(bool value)
        {
            this.forceV3Signature = value;
        }

        /// <summary>
        /// When true, DecryptPacket and DecryptPackets throw error 146 as soon as they reach an
        /// encrypted data packet of type 9.
        /// </summary>
        public bool S() { return this.requireIntegrityProtection; }
        public void Ed(bool value)
        {
            this.requireIntegrityProtection = value;
        }

        /// <summary>
        /// Checked by CheckRequirements after a decode with operation 5 or 7 finishes; the run
        /// fails with 143 when nothing was decrypted.
        /// </summary>
        public bool d() { return requireEncryption; }
        public void EE(bool value)
        {
            requireEncryption = value;
        }

        /// <summary>
        /// Checked by CheckRequirements after a decode with operation 6 or 7; the run fails with
        /// 142 when no signature reached status 0.
        /// </summary>
        public bool c() { return requireSignature; }
        public void EU(bool value)
        {
            requireSignature = value;
        }

        public int e() { return this.keySelectionMethod; }
        public void En(int value)
        {
            this.keySelectionMethod = value;
        }

        /// <summary>
        /// These four return the live lists, so callers add keys and headers in place. Reset clears
        /// all four.
        /// </summary>
        public TfJ o() { return keys; }
        public TfJ z() { return headers; }
        public TfJ gP() { return recipientKeys; }
        public TfJ gj() { return signerKeys; }
        public byte[] gB()
        {
            return inputMessage.t();
        }
        public void EY(byte[] value)
        {
            inputMessage.Y(value);
        }
        public byte[] gK()
        {
            return outputMessage.v();
        }
        public void ER(byte[] value)
        {
            outputMessage.i(value);
        }
        public string ga()
        {
            return inputFile.Y();
        }
        public void Et(string value)
        {
            inputFile.X(value);
        }
        public string gH()
        {
            return outputFile.Y();
        }
        public void Ep(string value)
        {
            outputFile.X(value);
        }

        public string gX()
        {
            return this.signingAlgorithm.Y();
        }

        public void Eh(string value)
        {
            this.signingAlgorithm.X(value);
        }

        public string gQ()
        {
            if (this.selectedSigningAlgorithm.F() > 0)
                return selectedSigningAlgorithm.Y();
            else
                return this.gX();
        }

        /// <summary>
        /// Stores the text as given. When it has at least two F() units, its first two ik values
        /// pass TBl.gN, and TBl.gK (the existence test that OpenStreams also applies to OutputFile)
        /// rejects the whole value, the stored data is cleared and rebuilt by TBl.vx from the
        /// original string.
        /// </summary>
        public void ES(string value)
        {
            detachedSignatureData.X(value);
            if (detachedSignatureData.F() >= 2 && TBl.gN(detachedSignatureData.ik(0)) && TBl.gN(detachedSignatureData.ik(1)) && !TBl.gK(detachedSignatureData.Y()))
            {
                detachedSignatureData.S();
                TBl.vx(value, detachedSignatureData);
            }
        }


        /// <summary>
        /// Operation 5: decrypts without verifying signatures.
        /// </summary>
        public void gF()
        {
            RunOperation(5);
        }

        /// <summary>
        /// Operation 7: decrypts and verifies in one pass.
        /// </summary>
        public void gL()
        {
            RunOperation(7);
        }

        /// <summary>
        /// Operation 2: encrypts only.
        /// </summary>
        public void gW()
        {
            RunOperation(2);
        }

        /// <summary>
        /// Operation 8: reads only far enough to report recipient key ids through the
        /// recipient-info event.
        /// </summary>
        public void gN()
        {
            RunOperation(8);
        }

        /// <summary>
        /// Operation 1: restores defaults through Reset without opening any stream.
        /// </summary>
        public void gS()
        {
            RunOperation(1);
        }
        /// <summary>
        /// The stream stays assigned across runs unless CloseStreams closes it. It takes priority
        /// over InputFile and InputMessage, but not over reading from progress events.
        /// </summary>
        public void EO(TfK value)
        {
            inputStream = value;
        }

        public void EF(TfK value)
        {
            outputStream = value;
        }

        /// <summary>
        /// Operation 3: signs only.
        /// </summary>
        public void gd()
        {
            RunOperation(3);
        }

        /// <summary>
        /// Operation 4: signs and encrypts.
        /// </summary>
        public void gc()
        {
            RunOperation(4);
        }

        /// <summary>
        /// Operation 6: verifies signatures, either inline or against detached signature data.
        /// </summary>
        public void ge()
        {
            RunOperation(6);
        }

        /// <summary>
        /// Only flags the request. El checks the flag after its next progress step with a positive
        /// byte count and throws 301.
        /// </summary>
        public void go()
        {
            if (operation != 0)
                this.interruptRequested = true;
        }

        /// <summary>
        /// Dispatches a named setting. In each branch, setting.Q() being true returns the current
        /// value as text; otherwise the value from W(), u() or m() is stored and the method returns
        /// an empty string. Names not listed here go to the base class.
        /// </summary>
        protected internal override string wD(WyB setting)
        {
            // Handled only when Q() is false. A query for this name matches none of the later
            // branches and ends up in base.wD.
            if (setting.v("DetachedSignatureData") && !setting.Q())
                ES(setting.W());
            else if (setting.v("VersionHeader"))
            {
                // VersionHeader, KeyIdLength, UseFipsCompliantAlgorithms and UsePlatformAES are
                // stored through static members of TBl, so they act on every instance rather than
                // on this one.
                if (setting.Q())
                    return TBl.F();
                else
                    TBl.P(setting.W());
            }
            else if (setting.v("KeyIdLength"))
            {
                if (setting.Q())
                    return TBl.neu.ToString();
                else
                    TBl.neu = (setting.m() == 8) ? 8 : 4;
            }
            else if (setting.v("CloseInputStreamAfterProcess") || setting.v("CloseInputStreamAfterProcessing"))
            {
                if (setting.Q())
                    return closeInputStreamAfterProcessing.ToString();
                else
                    closeInputStreamAfterProcessing = setting.u();
            }
            else if (setting.v("CloseOutputStreamAfterProcess") || setting.v("CloseOutputStreamAfterProcessing"))
            {
                if (setting.Q())
                    return closeOutputStreamAfterProcessing.ToString();
                else
                    closeOutputStreamAfterProcessing = setting.u();
            }
            else if (setting.v("RequireValidSignature"))
            {
                if (setting.Q())
                    return requireValidSignature.ToString();
                else
                    requireValidSignature = setting.u();
            }
            else if (setting.v("SenderInfo"))
            {
                // SenderInfo reads and writes the same field as the passphrase accessors H and F.
                if (setting.Q())
                    return H();
                else
                    F(setting.W());
            }
            else if (setting.v("LogLevel"))
            {
                if (setting.Q())
                    return logLevel.ToString();
                else
                    logLevel = setting.m();
            }
            else if (setting.v("CompressionLevel"))
            {
                if (setting.Q())
                    return compressionLevel.ToString();
                else
                    compressionLevel = setting.m();
            }
            else if (setting.v("UseMemoryMode"))
            {
                if (setting.Q())
                    return useMemoryMode.ToString();
                else
                    useMemoryMode = setting.u();
            }
            else if (setting.v("PublicKeyringFile"))
            {
                // An empty keyring setting reads back as "pubring.kbx"; SetPublicKeyringFile
                // stores "pubring.gpg" as empty.
                if (setting.Q())
                    return this.GetPublicKeyringFile();
                else
                    SetPublicKeyringFile(setting.W());
            }
            else if (setting.v("SecretKeyringFile"))
            {
                if (setting.Q())
                    return this.secretKeyringFile.Y();
                else
                    this.secretKeyringFile.X(setting.W());
            }
            else if (setting.v("AutoSelectDSASignatureHashAlgorithm") || setting.v("EnsureValidDSASignatureHashAlgorithm"))
            {
                // Both names control the single ensureValidDsaHash flag that SelectAlgorithms
                // consults.
                if (setting.Q())
                    return ensureValidDsaHash.ToString();
                else
                    ensureValidDsaHash = setting.u();
            }
            else if (setting.v("PGPZipDir"))
            {
                if (setting.Q())
                    return this.pgpZipDir.Y();
                else
                    this.pgpZipDir.X(setting.W());
            }
            else if (setting.v("ReadFromProgressEvent"))
            {
                if (setting.Q())
                    return this.readFromProgressEvent.ToString();
                else
                    this.readFromProgressEvent = setting.u();
            }
            else if (setting.v("WriteToProgressEvent"))
            {
                if (setting.Q())
                    return this.writeToProgressEvent.ToString();
                else
                    this.writeToProgressEvent = setting.u();
            }
            else if (setting.v("ProgressEventThreshold"))
            {
                if (setting.Q())
                    return this.progressThreshold.ToString();
                else
                    this.progressThreshold = setting.m();
            }
            else if (setting.v("AllowEmptyInput"))
            {
                if (setting.Q())
                    return allowEmptyInput.ToString();
                else
                    allowEmptyInput = setting.u();
            }

            else if (setting.v("UseFipsCompliantAlgorithms"))
            {
                if (setting.Q())
                    return TBl.L().ToString();
                else
                    TBl.j(setting.u());
            }
            else if (setting.v("RecursiveDecryptMode"))
            {
                if (setting.Q())
                    return this.recursiveDecryptMode.ToString();
                else
                    this.recursiveDecryptMode = setting.m();
            }
            else if (setting.v("SplitHeaders"))
            {
                if (setting.Q())
                    return splitHeaders.ToString();
                else
                    splitHeaders = setting.u();
            }
            else if (setting.v("AllowOldPacketType"))
            {
                // Like the four branches that follow, this goes through the public accessors
                // rather than the field, so both routes behave the same way.
                if (setting.Q())
                    return this.W().ToString();
                else
                    i(setting.u());
            }
            else if (setting.v("ForceV3Signature"))
            {
                if (setting.Q())
                    return this.N().ToString();
                else
                    this.z(setting.u());
            }
            else if (setting.v("RequireIntegrityProtectedPacket"))
            {
                if (setting.Q())
                    return S().ToString();
                else
                    Ed(setting.u());
            }
            else if (setting.v("DeleteOutputFileOnError"))
            {
                if (setting.Q())
                    return this.deleteOutputFileOnError.ToString();
                else
                    this.deleteOutputFileOnError = setting.u();
            }
            else if (setting.v("RequireEncryption"))
            {
                if (setting.Q())
                    return d().ToString();
                else
                    EE(setting.u());
            }
            else if (setting.v("RequireSignature"))
            {
                if (setting.Q())
                    return c().ToString();
                else
                    EU(setting.u());
            }
            else if (setting.v("Filename"))
            {
                // A null filename reads back as an empty string.
                if (setting.Q())
                    return this.filename.Y() ?? "";
                else
                    this.filename.X(setting.W());
            }
            else if (setting.v("KeySelectionMethod"))
            {
                if (setting.Q())
                    return this.e().ToString();
                else
                    En(setting.m());
            }
            else if (setting.v("UsePlatformAES"))
            {
                if (setting.Q())
                    return TBl.j().ToString();
                else
                    TBl.B(setting.u());
            }
            else
            {
                return base.wD(setting);
            }
            return "";
        }

        /// <summary>
        /// Runs one operation. The code is stored first, streams are opened for every code other
        /// than 0 and 1, and the work is dispatched. Any WyQ raised on the way is reported, the
        /// streams are closed, and the exception is rethrown after cleanup.
        /// </summary>
        void RunOperation(int value)
        {
            WyQ ex = null;

            // A second call while one is running fails with 129 and leaves the current run's state
            // intact.
            if (this.operation != 0)
                throw new WyQ(129, TBl.gL(129));

            try
            {
                // Must be set before OpenStreams, which decides from it whether to pack the PGPZip
                // directory.
                this.operation = value;
                if ((operation != 0) && (operation != 1))
                    OpenStreams();

                switch (operation)
                {
                    case 0:
                    case 1:
                        Reset();
                        break;
                    case 2:
                    case 3:
                    case 4:
                        LogInfo("Starting PGP message encoding");
                        // Runs before either encoder so that the effective getters return this
                        // run's auto-selected algorithms.
                        SelectAlgorithms();
                        if (this.useMemoryMode)
                            EncodeInMemory();
                        else
                            EncodeStreaming();
                        LogInfo("Finished PGP message encoding");
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        LogInfo("Starting PGP message decoding");
                        // Modes 1 and 2 fix the flag here. In mode 0 the value is left for the
                        // decoders to set from the armor headers.
                        if (this.recursiveDecryptMode == 2)
                            recursiveDecode = false;
                        else if (this.recursiveDecryptMode == 1)
                            recursiveDecode = true;
                        // Clearing both flags makes CheckRequirements judge only this message.
                        this.signatureVerified = false;
                        this.messageDecrypted = false;

                        if (this.useMemoryMode)
                            DecodeInMemory();
                        else
                            DecodeStreaming();
                        // Reached only when decoding finished without an exception; a failed
                        // decode never gets this far.
                        CheckRequirements(this.operation);
                        LogInfo("Finished PGP message decoding");
                        break;
                }
            }
            catch (WyQ e)
            {
                ex = e;
            }
            finally
            {
                // Passes the exception's W() and B() to d, which logs an "Error[…]" line and
                // raises the owner's error event before cleanup.
                if (ex != null)
                    d(ex.W(), ex.B());

                // The error flag lets CloseStreams delete a partly written output file when
                // DeleteOutputFileOnError is set.
                if ((operation != 0) && (operation != 1))
                    CloseStreams(ex != null);

                // Cleared in finally so that a failed run does not block the next call with error
                // 129.
                operation = 0;
            }
            if (ex != null)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Restores defaults: SHA256, AES128 and zip, log level 1, compression level 4, and empty
        /// keys, headers, files and messages. It leaves alone inputStream, outputStream,
        /// detachedSignatureData and the options the constructor sets.
        /// </summary>
        void Reset()
        {
            this.operation = 0;
            this.detachedSignature = false;
            this.clearSignature = false;
            signingAlgorithm.X("SHA256");
            passphrase.S();
            encryptionAlgorithm.X("AES128");
            compressionMethod.X("zip");
            inputMessage.S();
            outputMessage.Y();
            inputFile.S();
            outputFile.S();
            publicKeyringFile.S();
            secretKeyringFile.S();
            selectedSigningAlgorithm.S();
            selectedEncryptionAlgorithm.S();
            selectedCompressionMethod.S();
            pgpZipDir.S();
            zipHelper.v();
            filename.S();

            asciiArmor = false;
            overwrite = false;
            recipientKeys.Clear();
            keys.Clear();
            signerKeys.Clear();
            headers.Clear();

            closeInput = false;
            closeOutput = false;

            logLevel = 1;
            requireValidSignature = true;
            compressionLevel = 4;
            totalSize = 0;
            processedSize = 0;
            pendingProgress = 0;
            ensureValidDsaHash = true;
            autoSelectFlags = 0;
            autoSelectCompression = false;
            autoSelectEncryption = false;
            autoSelectHash = false;

            readFromProgressEvent = false;
            writeToProgressEvent = false;
            progressInputDone = false;
            allowEmptyInput = false;
            splitHeaders = true;
            useIntegrityProtection = true;
            signatureVerified = false;
            messageDecrypted = false;
            interruptRequested = false;
        }

        /// <summary>
        /// Chooses the input and output for an encode or decode. The order is progress events
        /// first, then a caller stream, then a file, then the in-memory message. Streams opened
        /// here are marked for closing, and the PGPZip directory is packed beforehand when
        /// encoding.
        /// </summary>
        private void OpenStreams()
        {
            WyJ message = new WyJ();
            // The progress counters restart for every run.
            totalSize = processedSize = 0;
            pendingProgress = 0;
            progressInputDone = false;

            // Applies only when this method will create the output file itself, that is, with no
            // progress-event output and no caller stream. An existing file then fails with 135
            // unless Overwrite is set.
            if (!writeToProgressEvent && outputStream == null && outputFile.F() > 0 && !overwrite)
                if (TBl.gK(outputFile.Y()))
                    throw new WyQ(135, "OutputFile already exists and Overwrite is False.");

            // Packing happens only for encoding operations 2, 3 and 4, and before the input is
            // chosen, so the input selection below reads the archive that was just produced.
            if (pgpZipDir.F() > 0 && (operation == 2 || operation == 3 || operation == 4))
            {
                // InputFile names the archive that will be created here, so an existing file there
                // is refused unless Overwrite is set.
                if (inputFile.F() > 0 && !overwrite)
                    if (TBl.gK(inputFile.Y()))
                        throw new WyQ(135, "PGPZip temp file already exists and Overwrite is False.");

                this.zipHelper.v();
                this.zipHelper.o(overwrite);
                message.X("Starting to compress PGPZip files \"");
                message.o(pgpZipDir.Y());
                message.o("\" to ");

                if (inputFile.F() > 0)
                {
                    this.zipHelper.nV(inputFile.Y());
                    message.o("\"");
                    message.o(inputFile.Y());
                    message.o("\"");
                }
                else
                {
                    // Without an InputFile the archive goes into InputMessage, which is cleared
                    // first and then read back below as the message input.
                    inputMessage.S();
                    this.zipHelper.N(inputMessage);
                    message.o("memory");
                }

                LogInfo(message.Y());

                this.zipHelper.GG(pgpZipDir.Y());
                this.zipHelper.nh();
                LogInfo("Finished compressing PGPZip files");
            }

            // Both flags are recomputed on every run, so ownership from an earlier run never
            // carries over.
            closeInput = false;
            closeOutput = false;
            if (readFromProgressEvent)
            {
                LogVerbose("Starting to read data from Progress event");
                inputStream = new TBB(this);
                closeInput = true;
            }
            else if (inputStream == null)
            {
                if (inputFile.F() > 0)
                {
                    try
                    {
                        LogInfo("Starting to read data from \"" + inputFile.Y() + "\"");
                        // Only FileNotFoundException is mapped, to 115; any other error from
                        // opening the file propagates unchanged.
                        inputStream = new TfU(inputFile.Y());
                    }
                    catch (System.IO.FileNotFoundException fnfe)
                    {
                        throw new WyQ(115, "An I/O exception has occurred: " + WyQ.W(fnfe));
                    }
                }
                else
                {
                    LogVerbose("Starting to read data from InputMessage property");
                    inputStream = new Tfx(inputMessage.t());
                }
                closeInput = true;
            }
            else
            {
                LogVerbose("Starting to read data from InputStream property");
                // A caller stream is closed afterwards only if CloseInputStreamAfterProcessing
                // allows it.
                closeInput = closeInputStreamAfterProcessing;
            }

            // A stream that cannot report its length yields -1, which turns percentages off in
            // UpdateProgress instead of failing the run.
            try { totalSize = inputStream.RV(); }
            catch (System.Exception) { totalSize = -1; }

            if (writeToProgressEvent)
            {
                LogVerbose("Starting to write data to Progress event");
                outputStream = new TBf(this);
                closeOutput = true;
            }
            else if (outputStream == null)
            {
                if (outputFile.F() > 0)
                {
                    try
                    {
                        LogInfo("Starting to write data to \"" + outputFile.Y() + "\"");
                        outputStream = new Tfz(outputFile.Y());
                    }
                    catch (System.IO.FileNotFoundException fnfe)
                    {
                        throw new WyQ(116, "An I/O exception has occurred: " + WyQ.W(fnfe));
                    }
                }
                else
                {
                    LogVerbose("Starting to write data to OutputMessage property");
                    // Tfn collects the output in memory; CloseStreams copies its bytes into
                    // outputMessage before closing it.
                    outputStream = new Tfn();
                }
                closeOutput = true;
            }
            else
            {
                LogVerbose("Starting to write data to OutputStream property");
                // A caller stream is closed afterwards only if CloseOutputStreamAfterProcessing
                // allows it.
                closeOutput = closeOutputStreamAfterProcessing;
            }
        }

        /// <summary>
        /// Logs where data went, closes only the streams this run owns, and optionally deletes a
        /// failed output file. After decoding operations 5, 6 and 7 it also extracts the PGPZip
        /// directory. It runs from RunOperation's finally block whether or not the operation
        /// failed.
        /// </summary>
        void CloseStreams(bool error)
        {
            WyJ message = new WyJ();

            if (inputFile.F() > 0)
            {
                message.X("Finished reading data from file \"");
                message.o(inputFile.Y());
                message.o("\"");
                LogInfo(message.Y());
            }
            else
                LogVerbose("Finished reading data");

            if (outputFile.F() > 0)
            {
                message.X("Finished writing data to file \"");
                message.o(outputFile.Y());
                message.o("\"");
                LogInfo(message.Y());
            }
            else
                LogVerbose("Finished writing data");

            try
            {
                // Owned streams are closed and nulled; unowned caller streams stay assigned.
                if (closeInput && inputStream != null)
                {
                    LogDebug("Closing input stream");
                    inputStream.lh();
                    inputStream = null;
                }

                if (closeOutput && outputStream != null)
                {
                    LogDebug("Closing output stream");

                    // The in-memory bytes must be taken before lh() is called on the stream.
                    if (outputStream is Tfn)
                    {
                        this.outputMessage.i(((Tfn)outputStream).X());
                    }

                    outputStream.lh();
                    try
                    {
                        // The file is deleted only after lh() on its stream, only on error, only
                        // for a Tfz file stream, and never for progress-event output. Failures
                        // during deletion are swallowed so the original error is the one rethrown.
                        if (deleteOutputFileOnError && error && !writeToProgressEvent && outputStream is Tfz)
                        {
                            if (outputFile.F() > 0)
                                TBl.ga(outputFile.Y());
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    outputStream = null;
                }
            }
            catch (System.IO.IOException)
            {
                throw new WyQ(116, "Error writing data.");
            }

            // Extraction reads the decoded output, either the output file or outputMessage, and is
            // skipped for operation 8, which produces no message content.
            if (pgpZipDir.F() > 0 && (operation == 5 || operation == 6 || operation == 7))
            {
                this.zipHelper.v();
                this.zipHelper.o(overwrite);
                ((TTm)this.zipHelper).i(pgpZipDir.Y());
                message.X("Starting to extract PGPZip files from ");

                if (outputFile.F() > 0)
                {
                    this.zipHelper.nV(outputFile.Y());
                    message.o("\"");
                    message.o(outputFile.Y());
                    message.o("\"");
                }
                else
                {
                    this.zipHelper.a(this.outputMessage.v());
                    message.o("memory");
                }

                message.o(" to \"");
                message.o(pgpZipDir.Y());
                message.o("\"");

                // If zipHelper.nZ throws WyQ, extraction is skipped without an error, and the
                // decoded output is left as it was written.
                bool extract = false;
                try
                {
                    this.zipHelper.nZ();
                    extract = true;
                }
                catch (WyQ) { }

                if (extract)
                {
                    LogInfo(message.Y());
                    this.zipHelper.S();
                    LogInfo("Finished extracting PGPZip files");
                }
            }

        }

        /// <summary>
        /// Copies the configured algorithms into the selected fields, then, depending on the
        /// auto-select flags, overwrites them from key preferences. The hash comes from usable
        /// signing keys, the symmetric algorithm from recipient keys, and compression from either.
        /// </summary>
        void SelectAlgorithms()
        {

            // Starting from the configured values on every run keeps one run's automatic choices
            // from leaking into the next.
            selectedSigningAlgorithm.iw(signingAlgorithm);
            selectedCompressionMethod.iw(compressionMethod);
            selectedEncryptionAlgorithm.iw(encryptionAlgorithm);

            WyJ preference = new WyJ();

            byte compression;
            bool sign;

            compression = TBl.jH(this.K());
            sign = operation == 3 || operation == 4;

            bool encrypt = operation == 2 || operation == 4;
            // Encryption counts only for operations 2 and 4, and only when TBl.jU maps the
            // configured algorithm name to a nonzero value.
            encrypt = (encrypt) ? (TBl.jU(this.Q()) == 0) ? false : true : false;

            // The key scan runs only when signing and when at least one of the hash or compression
            // adjustments is enabled.
            if (sign && (ensureValidDsaHash || autoSelectHash || autoSelectCompression))
            {
                byte hash = 0;
                bool found = false;
                TfJ signingKeys = this.keys;
                for (int index = 0; index < signingKeys.Count; ++index)
                {
                    TmG key = (TmG)signingKeys[index];
                    // Keys whose X() is false cannot sign and are skipped; found records that at
                    // least one usable key exists.
                    if (!(key.X()))
                    {
                        continue;
                    }
                    found = true;

                    // Each usable key overwrites hash with the first entry of its preference list,
                    // so with several keys the last usable key decides.
                    if (autoSelectHash)
                    {
                        preference.S();
                        key.EC(preference);
                        hash = (byte)preference.ik(0);
                    }
                    // When the message is also encrypted, the recipients' compression preference
                    // below overrides the signer's, so the signer's preference is only read here
                    // when not encrypting.
                    if (!(encrypt) && autoSelectCompression)
                    {
                        preference.S();
                        key.En(preference);
                        compression = (byte)preference.ik(0);
                    }
                    // Without autoSelectHash, hash starts from the configured algorithm and is
                    // then passed through TBl.d for each usable key in turn. With two keys, the
                    // second key's adjustment starts from the first key's result.
                    if (ensureValidDsaHash)
                    {
                        if (hash == 0)
                            hash = TBl.jP(gX());

                        hash = TBl.d(key.i(), key.Y(), hash);
                    }
                }

                // The selection is written only when some usable key was seen; otherwise gQ keeps
                // returning the configured algorithm.
                if ((ensureValidDsaHash || autoSelectHash) & found)
                {
                    this.selectedSigningAlgorithm.X(TBl.ja(hash));
                    preference.X("Automatically selected signature hash algorithm: \"");
                    preference.o(this.selectedSigningAlgorithm.Y());
                    preference.o("\"");
                    LogInfo(preference.Y());
                }
            }


            if (encrypt)
            {
                byte symmetric = (byte)0;
                TfJ encryptionKeys = this.recipientKeys;
                for (int index = 0; index < encryptionKeys.Count; ++index)
                {
                    TmG key = (TmG)encryptionKeys[index];
                    // Recipients count when their z() or X() is true, the same test
                    // CreateSessionKey uses when wrapping the session key.
                    if (!key.z() && !key.X())
                    {
                        continue;
                    }
                    if (this.autoSelectEncryption)
                    {
                        preference.S();
                        key.EU(preference);
                        // As with hashes, the last qualifying recipient's first preference wins.
                        // If no recipient qualifies, jX is given 0.
                        symmetric = (byte)preference.ik(0);
                    }
                    if (autoSelectCompression)
                    {
                        preference.S();
                        key.En(preference);
                        compression = (byte)preference.ik(0);
                    }

                    // A recipient whose fW() is 0 turns integrity protection off when old packet
                    // types are allowed, and it stays off until Reset.
                    if (allowOldPacketType)
                    {
                        int keySize = key.fW();
                        if (keySize == 0)
                        {
                            useIntegrityProtection = false;
                        }
                    }
                }

                if (this.autoSelectEncryption)
                {
                    this.selectedEncryptionAlgorithm.X(TBl.jX(symmetric));
                    preference.X("Automatically selected encryption algorithm: \"");
                    preference.o(this.selectedEncryptionAlgorithm.Y());
                    preference.o("\"");
                    LogInfo(preference.Y());
                }
            }


            // Uses the last compression preference read above, or the configured method's code
            // when no key supplied one.
            if (autoSelectCompression)
            {
                this.selectedCompressionMethod.X(TBl.jV(compression));
                preference.X("Automatically selected compression method: \"");
                preference.o(this.selectedCompressionMethod.Y());
                preference.o("\"");
                LogInfo(preference.Y());
            }
        }

        /// <summary>
        /// Reads from inputStream through a TmQ armor reader, or, for detached verification, from
        /// the stored signature. It collects the armor headers, picks recursive mode, handles
        /// clear-signed text, and otherwise passes the packet stream to ReadPackets.
        /// </summary>
        void DecodeStreaming()
        {
            bool detached = false;
            bool clearSigned = false;
            TmQ armor = new TmQ();
            headers.Clear();

            // Detached data is used only by verifying operations 6 and 7; other operations ignore
            // it and read the message from inputStream.
            if (detachedSignatureData != null && detachedSignatureData.F() > 0 && (operation == 6 || operation == 7))
            {
                detached = true;
                LogInfo("Detached signature specified.");

                // When TBl.gK accepts the value (the same existence test OpenStreams applies to
                // OutputFile), it is treated as a path: the content is loaded through TBl.B and
                // replaces the stored path.
                if (TBl.gK(detachedSignatureData.Y()))
                {
                    WyJ fileData = new WyJ();
                    fileData.X("Read deatched signature data from: \"");
                    fileData.P(detachedSignatureData.Y(), detachedSignatureData.F());
                    fileData.o("\"");
                    LogInfo(fileData.Y());

                    fileData.S();
                    TBl.B(detachedSignatureData.Y(), fileData);
                    detachedSignatureData.iw(fileData);
                }

                LogVerbose("Checking if detached signature is ASCII armored or not");
                // The first byte alone decides between the armored and the binary parse of the
                // signature.
                if (TBl.z(detachedSignatureData.t()[0]))
                {
                    LogVerbose("Detached signature is ASCII armored, starting to decode");
                    armor.i(detachedSignatureData, false);
                    LogVerbose("ASCII armored decoding complete");

                    // Armored detached data must be armor type 5; anything else fails with 119.
                    if (armor.K() != 5)
                        throw new WyQ(119, "Not a signature message.");

                    // The signed content itself is not in the signature; VerifyDetachedSignature
                    // streams it from inputStream, so the input must be the original data.
                    VerifyDetachedSignature(armor.o(), armor.P());
                }
                else
                {

                    LogVerbose("Detached signature is not ASCII armored");
                    VerifyDetachedSignature(detachedSignatureData.t(), detachedSignatureData.F());
                }

                // Clearing the data makes it apply to this verification only.
                detachedSignatureData.S();
            }
            else
            {
                armor.El(this);
                // In this mode the armor object reads inputStream and later serves as the packet
                // source for ReadPackets.
                armor.B(inputStream, allowEmptyInput);
            }

            // Type 99 marks input that is not armored, which carries no headers.
            if (armor.K() != 99)
            {
                LogVerbose("Starting to read message headers");
                for (int index = 0; index < armor.G(); ++index)
                {
                    headers.Add(new WGV(armor.Eq(index), armor.Eb(index)));
                }
                LogVerbose("Finished reading message headers");
            }

            // In mode 0 the flag is first cleared, then set if any header value contains "PGP
            // Command Line".
            if (this.recursiveDecryptMode == 0)
            {
                recursiveDecode = false;
                for (int count = armor.G(), index = 0; index < count; ++index)
                {
                    WyJ header = new WyJ();
                    header.X(armor.Eb(index));

                    if (header.ij("PGP Command Line") >= 0)
                    {
                        recursiveDecode = true;
                        LogVerbose("Found special version header, will recursive decode the message.");
                        break;
                    }
                }
            }

            if (!detached)
            {
                if (armor.K() != 99)
                {
                    LogVerbose("Message is ASCII armored, starting to decode");

                    // Armor type 6 is clear-signed text and is verified entirely by
                    // VerifyClearSignedStream. A type 5 signature block here only logs a warning
                    // and then goes on as packets.
                    if (armor.K() == 6)
                    {
                        clearSigned = true;
                        VerifyClearSignedStream(armor);
                    }
                    else if (armor.K() == 5)
                    {
                        LogInfo("Warning: Not a signed message.");
                    }
                }
            }

            if (!detached && !clearSigned)
            {
                TmV hashState = new TmV();
                LogInfo("Starting to read packets");
                // The flags come from the operation: 8 reports recipients only, 5 and 7 decrypt,
                // and 6 and 7 verify. A fresh TmV carries the hash state through any nested calls.
                ReadPackets(armor, operation == 8, operation == 5 || operation == 7, operation == 6 || operation == 7, hashState);
                LogInfo("Finished reading packets");
            }
        }

        /// <summary>
        /// Streaming packet state machine. Each pass appends one packet from input to packets. The
        /// first packet that is not a marker fixes the state (1 encrypted, 2 signed, 3 compressed,
        /// 4 literal, 5 one-pass), and the state then handles each later packet. Nested streams
        /// (compressed, decrypted, recursive literal) are read by recursive calls.
        /// </summary>
        void ReadPackets(TmU input, bool recipientInfoOnly, bool decrypt, bool verify, TmV hashState)
        {
            int state = 0;
            TfJ packets = new TfJ();
            TfJ pendingSignatures = new TfJ(); // use to store signature packets
            // A 128 KiB buffer, the same chunk size used by every read loop in this class.
            byte[] buffer = new byte[131072];
            int count = 0;

            while (true)
            {
                count = packets.Count;
                LogVerbose("Reading next packet");
                TDz.F((TmU)input, packets);
                // TDz.F signals the end of input by adding nothing, so an unchanged count stops
                // the loop.
                if (!(packets.Count > count))
                {
                    LogVerbose("No more packets");
                    break;
                }

                TDV packet = (TDV)packets[count];
                LogPacket(packet);
                // The state is chosen only while it is 0. Marker packets leave it at 0, and an
                // unrecognised type fails with 123.
                if (state == 0)
                {
                    if (packet.v() == 1 || packet.v() == 3 || packet.v() == 9 || packet.v() == 18)
                    {
                        state = 1;
                        LogInfo("Found encrypted packet");
                    }
                    else if (packet.v() == 2)
                    {
                        state = 2;
                        LogInfo("Found signed packet");
                    }
                    else if (packet.v() == 4)
                    {
                        state = 5; // one-pass signature packet
                        LogInfo("Found one-pass signature packet");
                    }
                    else if (packet.v() == 8)
                    {
                        state = 3;
                        LogInfo("Found compressed packet");
                    }
                    else if (packet.v() == 11)
                    {
                        state = 4;
                        LogInfo("Found literal packet");
                    }
                    else if (packet.v() == 10)
                    {
                        LogInfo("Skip marker packet");
                    }
                    else
                    {
                        throw new WyQ(123, "Unknown PGP message type");
                    }
                }

                switch (state)
                {
                    //decryption logic

                    case 1:
                        // encrypted packet
                        WyJ keyId = new WyJ();
                        // Session key packets of type 1 are only reported here, through B. The key
                        // is not recovered until the encrypted data packet arrives, because
                        // DecryptPacket scans every packet collected so far.
                        if (packet.v() == 1)
                        {
                            TlW pke = (TlW)packet;
                            keyId.S();
                            TBl.vS(pke.v(), 8, keyId);
                            B(keyId.Y(), TBl.jy(pke.Y()));
                        }
                        else if (packet.v() == 9 || packet.v() == 18)
                        {
                            // Recipient-only runs stop at the first encrypted data packet, so the
                            // trailing signature-structure check is not reached.
                            if (recipientInfoOnly)
                                return;
                            DecryptPacket(packet, packets, recipientInfoOnly, decrypt, verify, hashState);
                        }
                        break;

                    //signature logic

                    case 2:
                    case 4:
                        if (packet.v() == 11)
                        {
                            // literal data packet
                            LogInfo("Starting to output message");

                            TDG literal = (TDG)packet;

                            // The literal's content is first tried as a nested message. If that
                            // throws, the literal is rolled back with r() and then emitted as
                            // plain content.
                            if (this.recursiveDecode)
                            {
                                try
                                {
                                    LogInfo("trying to recursive decode.");
                                    TmV nestedState = new TmV();
                                    ReadPackets((TmU)literal, recipientInfoOnly, decrypt, verify, nestedState);
                                }
                                catch (System.Exception)
                                {
                                    LogInfo("Recursive decode fail, rolling back.");
                                    // rollback the packet
                                    ((TDs)literal).r();
                                }
                            }

                            try
                            {
                                int read = 0;

                                do
                                {
                                    read = literal.IE(buffer, 131072);
                                    if (read > 0)
                                    {
                                        if (verify)
                                        {
                                            // update hashes
                                            if (hashState.v.Count <= 0)
                                            {
                                                for (int j = 0; j < 7; j++)
                                                {
                                                    hashState.nae.F(TDc.O[j]);
                                                    HashAlgorithm md = TBl.X(TDc.O[j]);
                                                    hashState.v.Add(md);
                                                }
                                            }

                                            try
                                            {
                                                HashAlgorithm md;
                                                for (int j = 0; j < hashState.v.Count; j++)
                                                {
                                                    md = (HashAlgorithm)hashState.v[j];
                                                    TBl.F(md, buffer, 0, read);
                                                }
                                            }
                                            catch (CryptographicException csex)
                                            {
                                                throw new WyQ(csex);
                                            }
                                        }

                                        // Bytes are hashed before they are written, and each chunk
                                        // goes to output as it is read, never buffered as a whole.
                                        outputStream.qh(buffer, 0, read);
                                    }
                                } while (read >= 0);
                            }
                            catch (System.IO.IOException ioex)
                            {
                                throw new WyQ(ioex, 116, "Error writing data.");
                            }

                            // The literal packet's file name is exposed through the Filename
                            // setting after decoding.
                            this.filename.X(literal.B());
                            LogInfo("Finished outputting message");

                            // Signatures that came before the literal are checked here, once the
                            // whole content has been hashed.
                            for (int j = 0; j < pendingSignatures.Count; j++)
                            {
                                LogInfo("Starting to verify message");
                                Tlc signature = (Tlc)pendingSignatures[j];
                                VerifyWithHashList(signature, hashState.nae, hashState.v);
                                LogInfo("Finished verifying message");
                                pendingSignatures.Clear();
                            }
                        }
                        else if (packet.v() == 2)
                        {
                            if (verify)
                            {
                                // With no one-pass packet outstanding, hashState.d is 0 and the
                                // signature precedes its data: it is queued and its hash is
                                // started. Otherwise it closes the most recent one-pass packet and
                                // is checked at once.
                                if (hashState.d <= 0)
                                {
                                    Tlc signature = (Tlc)packet;
                                    int hashAlgorithm = signature.r();
                                    pendingSignatures.Add(packet);
                                    hashState.nae.F((byte)(hashAlgorithm & 0xff));
                                    HashAlgorithm md = TBl.X(hashAlgorithm);
                                    hashState.v.Add(md);
                                }
                                else
                                {
                                    LogInfo("Starting to verify message");
                                    hashState.d--;
                                    Tlc signature = (Tlc)packet;
                                    VerifyWithHashList(signature, hashState.nae, hashState.v);
                                    LogInfo("Finished verifying message");
                                }
                            }
                            else
                            {
                                // Without verification a signature only raises an error event with
                                // 119; decoding continues.
                                d(119, "A signature was detected, but not verified.");
                            }
                        }
                        break;

                    case 3:
                        // compressed packet
                        if (packet.v() == 8)
                        {
                            LogInfo("Starting to decompress message");
                            // The compressed body is read by a recursive call with the same
                            // hashState, so one-pass counts and running hashes carry across the
                            // nesting.
                            ReadPackets(((TmU)(TDA)packet), recipientInfoOnly, decrypt, verify, hashState);
                            LogInfo("Finished decompressing message");
                        }
                        break;

                    case 5:
                        // the one pass signature packet
                        LogInfo("Found One-pass signature, starting to compute hash");
                        if (verify)
                        {
                            // Each one-pass packet raises the outstanding count and starts a hash
                            // for its algorithm. The count must drop back to 0 as matching
                            // signatures arrive.
                            hashState.d++;
                            TDr onePass = (TDr)((TDV)packet);
                            hashState.nae.F((byte)(onePass.K() & 0xff));
                            HashAlgorithm md = TBl.X(onePass.K());
                            hashState.v.Add(md);
                        }

                        // Returning to state 0 lets the next packet (another one-pass, a literal
                        // or a compressed packet) be classified on its own.
                        state = 0; // go and read the next packet(the body packet of the one-pass signature)
                        break;
                }
            }

            // Leftover one-pass counts or queued signatures mean the signatures did not pair with
            // the data, and the read fails with 134.
            if (hashState.d > 0 || pendingSignatures.Count > 0)
            {
                throw new WyQ(134, "Unsupported signature structure.");
            }
        }

        /// <summary>
        /// Recovers the session key from packets already collected and decrypts one encrypted data
        /// packet of type 9 or 18, then reads its content with ReadPackets. Key search has two
        /// passes: exact key-id matches, with the passphrase tried on packets of type 3, then
        /// wildcard keys.
        /// </summary>
        void DecryptPacket(TDV packet, TfJ allPackets, bool recipientInfoOnly, bool decrypt, bool verify, TmV hashState)
        {
            WyJ keyId = new WyJ();
            Wyc sessionKey = new Wyc();

            byte algorithm = 0;
            WyJ message;

            // The loop stops as soon as sessionKey.S() is positive, so the first packet that
            // yields a key wins.
            for (int i = 0; sessionKey.S() <= 0 && i < allPackets.Count; ++i)
            {
                TDV current = (TDV)allPackets[i];

                // public key encrypted packet
                if (current.v() == 1)
                {
                    TlW encryptedKey = (TlW)(object)current;
                    keyId.S();
                    TBl.vS(encryptedKey.v(), 8, keyId);
                    TmG key = null;
                    key = FindDecryptionKey(keyId.Y(), false);
                    if (key != null)
                    {
                        // Each key receives this instance through Eg before Ep, the same order
                        // used before every key operation in this class.
                        key.Eg(this);
                        key.Ep(encryptedKey);
                        sessionKey.W(encryptedKey.B(), encryptedKey.o());
                        algorithm = encryptedKey.d();
                    }
                }
                else if (current.v() == 3)
                {
                    // The passphrase is tried on packets of type 3 only when TBl.gF does not
                    // reject it.
                    if (!TBl.gF(this.H()))
                    {
                        TBD symmetricKey = (TBD)(object)current;
                        symmetricKey.v(this.H(), sessionKey);
                        algorithm = symmetricKey.K();
                    }
                }
            }

            // The algorithm logged here comes from the first pass; the wildcard pass below does
            // not assign it.
            message = new WyJ();
            message.X("Symmetric algorithm is: ");
            message.o(TBl.jX(algorithm));
            LogInfo(message.Y());

            // The second pass allows keys found through a "*" user id, and runs only if the exact
            // pass produced no key.
            for (int i = 0; sessionKey.S() <= 0 && i < allPackets.Count; ++i)
            {
                TDV current = (TDV)allPackets[i];
                if (current.v() == 1)
                {
                    TlW pke = (TlW)(object)current;
                    keyId.S();
                    TBl.vS(pke.v(), 8, keyId);
                    TmG cert = null;
                    cert = FindDecryptionKey(keyId.Y(), true);
                    if (cert != null)
                    {
                        cert.Eg(this);
                        cert.Ep(pke);
                        sessionKey.W(pke.B(), pke.o());
                    }
                }
            }

            // No usable key or passphrase means error 130.
            if (!(sessionKey.S() > 0))
                throw new WyQ(130, "The required decryption key was not specified.");

            // The algorithm must be one of the eight entries in TDc.j, otherwise the run fails
            // with 125 and the algorithm's name.
            if (!(TBl.vv(TDc.j, 8, algorithm)))
            {
                WyJ error = new WyJ();
                error.X("Unsupported symmetric algorithm: ");
                error.o(TBl.jX(algorithm));
                error.o(".");
                throw new WyQ(125, error.Y());
            }
            LogVerbose("Decrypted packets:");

            // Type 9 packets have no integrity protection and are refused outright when
            // RequireIntegrityProtectedPacket is set.
            if (packet.v() == 9)
            {
                if (requireIntegrityProtection)
                {
                    throw new WyQ(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
                }

                TBP decryptPks = (TBP)(object)packet;
                decryptPks.v(sessionKey.v(), sessionKey.S(), algorithm);
                ReadPackets((TmU)decryptPks, recipientInfoOnly, decrypt, verify, hashState);
            }
            else if (packet.v() == 18)
            {
                TBm decryptPks = (TBm)(object)packet;
                decryptPks.d(sessionKey.v(), sessionKey.S(), algorithm);
                ReadPackets((TmU)decryptPks, recipientInfoOnly, decrypt, verify, hashState);
                decryptPks.S();
            }

            // Set only after the nested read returned normally, so a failure inside the encrypted
            // content leaves the message counted as not decrypted.
            this.messageDecrypted = true;
        }

        /// <summary>
        /// Verifies an armored clear-signed message in streaming form. Hashes are started from the
        /// armor's hash header, or all seven when it is absent. The text part is fed to them while
        /// the original bytes are copied to output, then the trailing signature block is parsed and
        /// each signature packet is checked.
        /// </summary>
        void VerifyClearSignedStream(TmQ armor)
        {
            WyJ message = new WyJ();
            WyJ hashHeader = new WyJ();
            hashHeader.X(armor.c());

            TfJ hashList = new TfJ();
            WyJ hashNames = new WyJ();
            byte[] data = new byte[131072];
            int read = 0;
            WyJ wrapped = new WyJ();
            WyJ raw = new WyJ();

            //parse HashHeader
            if (hashHeader.F() > 0)
            {
                int end = 0;
                int start = 0;
                WyJ hashName = new WyJ();

                // Splits the header on commas. For "SHA1,SHA256" (11 characters), the first pass
                // takes 0–4 and sets end to 5. The second finds no comma, takes 5–11, and sets end
                // to 12, which ends the loop. Codes and hashes are added in header order, so the
                // two lists stay index-aligned.
                do
                {
                    start = end;
                    end = hashHeader.W(",", start);
                    end = (end < 0) ? hashHeader.F() : end;
                    hashName.K(hashHeader.iT(start), end - start);
                    hashName.X();
                    hashNames.F(TBl.jP(hashName.Y()));
                    HashAlgorithm md = TBl.X(TBl.jP(hashName.Y()));
                    hashList.Add(md);
                    end++;
                }
                while (end <= hashHeader.F());
            }
            else
            {
                // An absent hash header starts every algorithm in TDc.O, so any signature hash can
                // be matched.
                for (int i = 0; i < 7; i++)
                {
                    hashNames.F(TDc.O[i]);
                    HashAlgorithm md = TBl.X(TDc.O[i]);
                    hashList.Add(md);
                }
            }


            //parse clearsign text
            do
            {
                try
                {
                    // Passing true reads the text portion; -1 marks its end.
                    read = armor.d(data, 131072, true);

                    if (read > 0)
                    {
                        raw.S();
                        // TBl.c turns each chunk into raw for hashing and keeps carry-over state
                        // in wrapped across chunks. The caller's output still gets the unaltered
                        // bytes from data.
                        TBl.c(data, read, false, raw, wrapped);

                        for (int i = 0; i < hashList.Count; i++)
                        {
                            HashAlgorithm md = (HashAlgorithm)hashList[i];
                            TBl.F(md, raw.t(), 0, raw.F());
                        }
                        outputStream.qh(data, 0, read);
                    }
                    else
                    {
                        // At end of text, whatever is left in wrapped passes through TBl.vK and is
                        // hashed last.
                        WyJ resetHash = new WyJ();
                        TBl.vK(wrapped, resetHash);
                        if (resetHash.F() > 0)
                        {
                            for (int i = 0; i < hashList.Count; i++)
                            {
                                HashAlgorithm md = (HashAlgorithm)hashList[i];
                                TBl.F(md, resetHash.t(), resetHash.F());
                            }
                        }
                    }
                }
                catch (System.IO.IOException ioex)
                {
                    throw new WyQ(ioex, 116, "Error writing data.");
                }
                catch (CryptographicException csex)
                {
                    throw new WyQ(csex);
                }
            }
            while (read >= 0);


            //read the signature
            WyJ signatureData = new WyJ();
            do
            {
                // Passing false reads the armored signature part until -1.
                read = armor.d(data, 131072, false);
                if (read > 0)
                    signatureData.j(data, read);
            }
            while (read >= 0);

            TfJ packets = new TfJ();
            TDz.S(packets, signatureData.t(), signatureData.F());

            message.X("Packets in clear signature: count = ");
            message.j(packets.Count);
            LogVerbose(message.Y());
            LogPackets(packets);

            // Only packets of type 2 are checked. A block without any leaves nothing verified
            // here, and CheckRequirements may then reject the run.
            foreach (TDV packet in packets)
            {
                if (packet.v() == 2)
                {
                    Tlc signature = (Tlc)packet;
                    VerifyWithHashList(signature, hashNames, hashList);
                }
            }
        }

        /// <summary>
        /// Checks one signature against a computed hash and reports the result. Status 2 means no
        /// key was found, 1 that verification failed, 0 that it succeeded, and 3 a success where
        /// key.PQ().P(keyId) holds. With RequireValidSignature set, statuses 1 and 2 throw before
        /// any verification event.
        /// </summary>
        void VerifySignature(Tlc sig, System.Security.Cryptography.HashAlgorithm md)
        {
            WyJ keyId = new WyJ();
            // The issuer key id is formatted from 8 bytes, and the signature-info event fires
            // before the key lookup.
            TBl.vS(sig.z(), 8, keyId);
            S(keyId.Y(), TBl.ja(sig.r()), TBl.jy(sig.j()));
            int status = 2;
            TmG key = null;
            key = FindSignerKey(keyId.Y());
            if (key != null)
            {
                bool verified = false;
                verified = key.Y(sig, keyId.Y(), md);
                status = verified ? 0 : 1;
                if (verified && key.PQ().P(keyId.Y()))
                    status = 3;
            }

            if (requireValidSignature)
            {
                if (status == 2)
                {
                    throw new WyQ(114, "The required signer key could not be found.");
                }
                else if (status == 1)
                {
                    throw new WyQ(119, "The signature could not be verified.");
                }
            }

            // Reached only when no exception was thrown; a() logs the status and raises the
            // verification-status event.
            a(keyId.Y(), status);

        }

        /// <summary>
        /// Parses the detached signature, starts one hash per signature packet in order, streams
        /// inputStream through every hash while copying it to output, and then verifies the nth
        /// signature against the nth hash.
        /// </summary>
        void VerifyDetachedSignature(byte[] signatureData, int length)
        {
            TfJ packets = new TfJ();
            WyJ message = new WyJ();
            TDz.S(packets, signatureData, length);
            message.X("Packets in detached signature: count = ");
            message.j(packets.Count);
            LogVerbose(message.Y());
            LogPackets(packets);

            TfJ digests = new TfJ();

            for (int ti = 0; ti < packets.Count; ++ti)
            {
                TDV packet = (TDV)packets[ti];
                if (packet.v() == 2)
                {
                    Tlc signature = (Tlc)packet;
                    HashAlgorithm md = TBl.X(signature.r());
                    digests.Add(md);
                }
            }

            try
            {
                byte[] buffer = new byte[131072];
                bool hasContent = false;
                HashAlgorithm md;
                int read = 0;
                // Each chunk also counts toward progress through El, which may throw 301 when an
                // interrupt was requested.
                while ((read = inputStream.gD(buffer)) > 0)
                {
                    if (!(hasContent))
                        hasContent = true;

                    for (int i = 0; i < digests.Count; i++)
                    {
                        md = (HashAlgorithm)digests[i];
                        TBl.F(md, buffer, 0, read);
                    }
                    outputStream.qh(buffer, 0, read);
                    El(read);
                }

                // Empty input fails with 141 unless AllowEmptyInput is set.
                if (!allowEmptyInput && !hasContent)
                {
                    throw new WyQ(141, TBl.gL(141));
                }
            }
            catch (System.IO.IOException ioex)
            {
                throw new WyQ(115, "An I/O exception has occurred: " + WyQ.W(ioex));
            }
            catch (CryptographicException csex)
            {
                throw new WyQ(csex);
            }

            // Both loops skip the same packets that are not of type 2, which keeps digestIndex
            // aligned with the order in which the hashes were added.
            int digestIndex = 0;

            for (int ti = 0; ti < packets.Count; ++ti)
            {
                TDV packet = (TDV)packets[ti];
                if (packet.v() == 2)
                {
                    Tlc signature = (Tlc)packet;
                    HashAlgorithm md = (HashAlgorithm)digests[digestIndex++];
                    VerifySignature(signature, md);
                }
            }


        }

        /// <summary>
        /// In-memory decoder. It reads the whole input, or takes the detached signature, into one
        /// buffer, removes any armor and collects its headers, handles clear-signed and detached
        /// cases directly, and otherwise parses every packet up front for ProcessPackets.
        /// </summary>
        void DecodeInMemory()
        {
            WyJ data = new WyJ();

            bool detached = false;

            if (detachedSignatureData != null && detachedSignatureData.F() > 0 && (operation == 6 || operation == 7))
            {
                detached = true;
                LogInfo("Detached signature specified, starting to verify detached signature");

                if (TBl.gK(detachedSignatureData.Y()))
                {
                    WyJ fileData = new WyJ();
                    fileData.X("Read deatched signature data from: \"");
                    fileData.P(detachedSignatureData.Y(), detachedSignatureData.F());
                    fileData.o("\"");
                    LogInfo(fileData.Y());

                    fileData.S();
                    TBl.B(detachedSignatureData.Y(), fileData);
                    detachedSignatureData.iw(fileData);
                }

                // In the detached case the signature becomes the buffer to parse; the signed
                // content is streamed later from inputStream by VerifyDetachedSignature.
                data.iw(detachedSignatureData);
                detachedSignatureData.S();
            }
            else
            {
                ReadAll(inputStream, data);

                // Empty input fails with 141 unless allowed. When allowed, the check just below
                // skips all decoding, so no output is produced.
                if (!allowEmptyInput && !(data.F() > 0))
                    throw new WyQ(141, TBl.gL(141));
            }

            if (data.F() > 0)
            {
                headers.Clear();

                if (TBl.z(data.t()[0]))
                {

                    TmQ armor = new TmQ();
                    LogInfo("Message is ASCII armored, starting to decode ASCII armor");
                    armor.i(data, false);
                    // The buffer is replaced by the armor's decoded payload, so the later packet
                    // parse sees binary packets.
                    data.a(armor.o(), armor.P());

                    for (int index = 0; index < armor.G(); index++)
                    {
                        headers.Add(new WGV(armor.Eq(index), armor.Eb(index)));
                    }

                    if (armor.K() == 6)
                    {
                        // Clear-signed text is written out and verified by
                        // VerifyClearSignedMessage; returning here skips the packet pipeline.
                        VerifyClearSignedMessage(armor.L(), armor.o(), armor.P());
                        return;
                    }
                    else if (armor.K() == 5)
                    {
                        // An armored signature block is verified against the streamed input only
                        // in the detached case. Otherwise it is logged as unsigned and its packets
                        // still go through ProcessPackets.
                        if (detached)
                        {
                            VerifyDetachedSignature(armor.o(), armor.P());
                            return;
                        }
                        else
                        {
                            LogInfo("Warning: Not a signed message.");
                        }
                    }

                    // Recursion detection works as in the streaming decoder and is reached only
                    // for armored input.
                    if (this.recursiveDecryptMode == 0)
                    {
                        recursiveDecode = false;
                        for (int count = armor.G(), index = 0; index < count; ++index)
                        {
                            WyJ header = new WyJ();
                            header.X(armor.Eb(index));

                            if (header.ij("PGP Command Line") >= 0)
                            {
                                recursiveDecode = true;
                                LogVerbose("Found special Version header, will recursive decode the message.");
                                break;
                            }
                        }
                    }
                }
                else if (detached)
                {
                    VerifyDetachedSignature(data.t(), data.F());
                }

                TfJ packets = new TfJ();
                TDz.S(packets, data.t(), data.F());
                LogInfo("Starting to decode packets");
                LogPackets(packets);
                // The flags come from the operation as in the streaming path: 8 reports
                // recipients, 5 and 7 decrypt, 6 and 7 verify.
                ProcessPackets(packets, operation == 8, operation == 5 || operation == 7, operation == 6 || operation == 7);
                LogInfo("Finished decoding packets");

            }
        }

        /// <summary>
        /// In-memory state machine over a list it edits in place. Encrypted groups, compressed
        /// packets and signatures are replaced by their contents or removed, and --i makes the loop
        /// look again at whatever now sits at position i. The loop runs one step past the end with
        /// a null node, so a trailing encrypted group is still processed.
        /// </summary>
        void ProcessPackets(TfJ packets, bool recipientInfoOnly, bool decrypt, bool verify)
        {
            if (packets == null || !(packets.Count > 0))
                return;

            WyJ message = new WyJ();
            int state = 0;
            int start = 0;

            for (int i = 0; i <= packets.Count; ++i)
            {
                TDV node = i < packets.Count ? (TDV)packets[i] : null;

                switch (state)
                {
                    case 0:
                        if (node == null)
                        {
                            return;
                        }
                        // Unlike the streaming reader, one-pass packets (type 4) share state 2
                        // with plain signature packets.
                        if (node.v() == 1 || node.v() == 3 ||
                            node.v() == 9 || node.v() == 18)
                        {
                            state = 1;
                            LogInfo("Found encrypted packet");
                        }
                        else if (node.v() == 2 || node.v() == 4)
                        {
                            state = 2;
                            LogInfo("Found signed packet");
                        }
                        else if (node.v() == 8)
                        {
                            state = 3;
                            LogInfo("Found compressed packet");
                        }
                        else if (node.v() == 11)
                        {
                            state = 4;
                            LogInfo("Found literal packet");
                        }
                        else if (node.v() == 10)
                        {
                            LogInfo("Skip marker packet");
                        }
                        else
                        {
                            throw new WyQ(123, "Unknown PGP message type");
                        }

                        // Setting start and stepping i back hands the same packet to the new state
                        // on the next pass.
                        if (state != 0)
                        {
                            start = i;
                            --i;
                        }
                        break;

                    case 1:
                        // encrypted packet
                        if (node == null || !(node.v() == 1 ||
                                node.v() == 3 || node.v() == 9 ||
                                node.v() == 18))
                        {
                            // With neither flag (operation 6), encrypted groups are left unread
                            // and the state machine moves past them.
                            if (recipientInfoOnly || decrypt)
                            {
                                TfJ decrypted = new TfJ();
                                LogInfo("Starting to decrypt message");
                                DecryptPackets(packets, start, i, recipientInfoOnly, decrypted);

                                // Removes the group one packet at a time from start, bringing i
                                // back to start. The decrypted packets are then inserted there in
                                // order, and --i makes the first of them the next one examined.
                                while (i > start)
                                {
                                    packets.N(start);
                                    --i;
                                }
                                for (int j = 0; j < decrypted.Count; ++j)
                                {
                                    packets.K(decrypted[j], i + j);
                                }
                                LogInfo("Finished decrypting message");
                            }

                            state = 0;
                            --i;
                        }
                        break;

                    //verify logic

                    case 2:
                        // signature packet
                        if (node != null)
                        {
                            LogInfo("Starting to verify message");
                            if (node.v() == 4)
                            {
                                // one-pass signature packets, literal data packet, signature packets
                                if (verify)
                                {
                                    TDG signedLiteral = null;
                                    int depth = 0;

                                    int k = 0;
                                    // Finds the signature that closes this one-pass packet by
                                    // depth. For [OPS, OPS, LIT, SIG, SIG], depth goes 1, 2, back
                                    // to 1 at index 3 and to 0 at index 4, so the last signature
                                    // is paired with the first one-pass and the literal between
                                    // them.
                                    for (k = i; k < packets.Count; ++k)
                                    {
                                        TDV next = (TDV)packets[k];
                                        if (next.v() == 4)
                                        {
                                            ++depth;
                                        }
                                        else if (next.v() == 11)
                                        {
                                            // literal data packet
                                            signedLiteral = (TDG)next;
                                        }
                                        else if (next.v() == 2)
                                        {
                                            --depth;
                                            if (depth == 0)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    // A missing literal or closing signature fails with 134.
                                    if (signedLiteral == null || !(k < packets.Count))
                                    {
                                        throw new WyQ(134, "Unsupported signature structure.");
                                    }

                                    VerifyLiteralData((Tlc)packets[k], signedLiteral);
                                    // The later index is removed first so that removing i does not
                                    // shift k. The list then holds the inner [OPS, LIT, SIG], and
                                    // --i sends it through again.
                                    packets.N(k);
                                    packets.N(i);
                                    state = 0;
                                    --i;
                                }
                            }
                            else if (node.v() == 2)
                            {
                                // signature packet followed by literal data packet
                                if (verify)
                                {
                                    // A signature immediately followed by a literal is checked
                                    // against it. Only the signature is removed, so the literal is
                                    // emitted once the state returns to 0.
                                    if (i + 1 < packets.Count)
                                    {
                                        TDV next = (TDV)packets[i + 1];
                                        if (next.v() == 11)
                                        {
                                            TDG signedLiteral = (TDG)next;
                                            VerifyLiteralData((Tlc)node, signedLiteral);
                                            packets.N(i);
                                            state = 0;
                                            --i;
                                        }
                                    }
                                }
                                else
                                {
                                    d(119, "A signature was detected, but not verified.");
                                }
                            }
                            LogInfo("Finished verifying message");
                        }
                        break;

                    //decompression logic

                    case 3:
                        // compressed packet
                        if (node != null && node.v() == 8)
                        {
                            TfJ decompressed = new TfJ();
                            WyJ content = new WyJ();
                            LogInfo("Starting to decompress message");
                            ((TDA)node).e(content);
                            TDz.S(decompressed, content.t(), content.F());
                            message.X("Decompressed packets: count = ");
                            message.j(decompressed.Count);
                            LogVerbose(message.Y());
                            LogPackets(decompressed);
                            packets.N(i);

                            for (int j = 0; j < decompressed.Count; j++)
                                packets.K(decompressed[j], i + j);

                            state = 0;
                            --i;
                            LogInfo("Finished decompressing message");
                        }
                        break;

                    //output tlv

                    case 4:
                        // literal data packet
                        if (node != null && node.v() == 11)
                        {
                            LogInfo("Starting to output message");

                            TDG literal = (TDG)node;

                            // When the literal's body parses and processes as a nested message
                            // without an exception, break skips emitting the literal itself. Any
                            // exception falls through to emitting the raw content.
                            if (this.recursiveDecode)
                            {
                                bool decoded = false;
                                try
                                {
                                    LogInfo("trying to recursive decode.");
                                    TfJ nested = new TfJ();
                                    TDz.S(nested, literal.a(), literal.r());
                                    LogInfo("Starting to decode packets");
                                    LogPackets(packets);
                                    ProcessPackets(nested, recipientInfoOnly, decrypt, verify);
                                    decoded = true;
                                }
                                catch (System.Exception)
                                {
                                    LogInfo("Recursive decode finished.");
                                }

                                if (decoded)
                                    break;
                            }

                            try
                            {
                                // Writes only the first literal.r() bytes of literal.a().
                                outputStream.qh(literal.a(), 0, literal.r());
                            }
                            catch (System.IO.IOException ioex)
                            {
                                throw new WyQ(ioex, 116, "Error writing data.");
                            }

                            this.filename.X(literal.B());
                            LogInfo("Finished outputing message");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Finds the running hash whose algorithm code matches the signature and verifies against a
        /// TBl.Q derivative of it, not the stored object. The loop runs one step past the end on
        /// purpose: reaching hashNames.F() means no match, which fails with 119.
        /// </summary>
        void VerifyWithHashList(Tlc sig, WyJ hashNames, TfJ hashList)
        {
            int index;
            for (index = 0; index <= hashNames.F(); ++index)
            {
                if (!(index < hashNames.F()))
                {
                    throw new WyQ(119, "Cannot find hash value.");
                }

                // hashNames and hashList are index-aligned, so for a signature whose r() equals
                // the second stored code, hashList[1] is used.
                if (sig.r() == (hashNames.ik(index) & 0xff))
                {
                    System.Security.Cryptography.HashAlgorithm md = (System.Security.Cryptography.HashAlgorithm)hashList[index];
                    System.Security.Cryptography.HashAlgorithm md2 = TBl.Q(md);
                    VerifySignature(sig, md2);
                    break;
                }
            }
        }

        /// <summary>
        /// Starts a hash for the signature's algorithm over the literal's first r() bytes, then
        /// hands it to VerifySignature.
        /// </summary>
        void VerifyLiteralData(Tlc signature, TDG literal)
        {
            System.Security.Cryptography.HashAlgorithm md = TBl.X(signature.r());
            try
            {
                TBl.F(md, literal.a(), literal.r());
            }
            catch (CryptographicException csex)
            {
                throw new WyQ(csex);
            }

            VerifySignature(signature, md);
        }

        /// <summary>
        /// Writes the clear-signed text to output first, so the text reaches output even if
        /// verification then throws. Each signature is checked against a literal packet built from
        /// the TBl.vK form of that text.
        /// </summary>
        void VerifyClearSignedMessage(string text, byte[] signatureData, int length)
        {
            WyJ literalData = new WyJ();
            WyJ message = new WyJ();

            //construct literalData
            TBl.vo(literalData, text);

            try
            {
                outputStream.qh(literalData.t(), 0, literalData.F());
            }
            catch (System.IO.IOException ioex)
            {
                throw new WyQ(ioex, 116, "Error writing data.");
            }

            TfJ packets = new TfJ();
            TDz.S(packets, signatureData, length);

            message.X("Packets in clear signature: count = ");
            message.j(packets.Count);
            LogVerbose(message.Y());
            LogPackets(packets);

            WyJ canonical = new WyJ();
            TDG literal = new TDG();
            TBl.vK(literalData, canonical);
            literal.o(canonical.t(), canonical.F());
            // Built with the same a(116) step that ClearSignInMemory uses before signing, so both
            // sides hash the literal the same way.
            literal.a(116);

            foreach (TDV packet in packets)
            {
                if (packet.v() == 2)
                {
                    Tlc signature = (Tlc)packet;
                    VerifyLiteralData(signature, literal);
                }
            }
        }

        /// <summary>
        /// Handles the packets from start up to, but not including, end. It reports every
        /// recipient, stops there for recipient-only runs, finds the session key in two passes as
        /// DecryptPacket does, and appends the parsed content of each encrypted data packet to
        /// decrypted in order.
        /// </summary>
        void DecryptPackets(TfJ packets, int start, int end, bool recipientInfoOnly, TfJ decrypted)
        {
            WyJ keyId = new WyJ();
            Wyc sessionKey = new Wyc();
            byte algorithm;

            for (int i = start; i < end; ++i)
            {
                TDV packet = (TDV)packets[i];
                if (packet.v() == 1)
                {
                    TlW pke = (TlW)(object)packet;
                    keyId.S();
                    TBl.vS(pke.v(), 8, keyId);
                    B(keyId.Y(), TBl.jy(pke.Y()));
                }
            }

            //	if we are just asked to print recipient data, we are done
            if (recipientInfoOnly)
                return;

            // get session key
            algorithm = 0;
            for (int i = start; sessionKey.S() <= 0 && i < end; ++i)
            {
                TDV packet = (TDV)packets[i];
                if (packet.v() == 1)
                {
                    TlW encryptedKey = (TlW)(object)packet;
                    keyId.S();
                    TBl.vS(encryptedKey.v(), 8, keyId);
                    TmG cert = null;
                    cert = FindDecryptionKey(keyId.Y(), false);
                    if (cert != null)
                    {
                        cert.Eg(this);
                        cert.Ep(encryptedKey);
                        sessionKey.W(encryptedKey.B(), encryptedKey.o());
                        algorithm = encryptedKey.d();
                    }
                }
                else if (packet.v() == 3)
                {
                    if (!TBl.gF(this.H()))
                    {
                        TBD symmetricKey = (TBD)(object)packet;
                        symmetricKey.v(this.H(), sessionKey);
                        algorithm = symmetricKey.K();
                    }
                }
            }

            WyJ message = new WyJ();
            message.X("Symmetric algorithm is: ");
            message.o(TBl.jX(algorithm));
            LogInfo(message.Y());

            for (int i = start; sessionKey.S() <= 0 && i < end; ++i)
            {
                TDV node = (TDV)packets[i];
                if (node.v() == 1)
                {
                    TlW pke = (TlW)(object)node;
                    keyId.S();
                    TBl.vS(pke.v(), 8, keyId);
                    TmG key = null;
                    key = FindDecryptionKey(keyId.Y(), true);
                    if (key != null)
                    {
                        key.Eg(this);
                        key.Ep(pke);
                        sessionKey.W(pke.B(), pke.o());
                    }
                }
            }

            if (!(sessionKey.S() > 0))
                throw new WyQ(130, "The required decryption key was not specified.");

            if (!(TBl.vv(TDc.j, 8, algorithm)))
            {
                WyJ error = new WyJ();
                error.X("Unsupported symmetric algorithm: ");
                error.o(TBl.jX(algorithm));
                error.o(".");
                throw new WyQ(125, error.Y());
            }

            LogVerbose("Decrypted packets:");

            WyJ plain = new WyJ();

            for (int i = start; i < end; ++i)
            {
                TDV node = (TDV)packets[i];
                plain.S();
                if (node.v() == 9)
                {
                    if (requireIntegrityProtection)
                    {
                        throw new WyQ(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
                    }

                    TBP decryptPks = (TBP)(object)node;
                    decryptPks.F(sessionKey.v(), sessionKey.S(), algorithm, plain);
                }
                else if (node.v() == 18)
                {
                    TBm decryptPks = (TBm)(object)node;
                    decryptPks.a(sessionKey.v(), sessionKey.S(), algorithm, plain);
                    decryptPks.S();
                }

                // A packet that decrypts to nothing adds no packets.
                if (plain.F() > 0)
                    TDz.S(decrypted, plain.t(), plain.F());
            }
            this.messageDecrypted = true;
            LogPackets(decrypted);
        }

        /// <summary>
        /// Streaming encoder. Clear signing and detached signing go to their own paths. Otherwise
        /// it builds a chain of writers from the armor outward: the encryption packet wraps the
        /// armor and the compression packet wraps that. The literal packet, with one-pass and
        /// signature packets around it, is written into the innermost writer.
        /// </summary>
        void EncodeStreaming()
        {
            bool sign = operation == 3 || operation == 4;

            if (sign && clearSignature)
            {
                LogInfo("Clear signature selected, encryption and compression will be ignored");
                ClearSignStreaming();
            }
            else if (sign && detachedSignature)
            {
                EncodeInMemory();
            }
            else
            {
                TmQ armor = new TmQ();
                CopyHeaders(armor);
                armor.Ex(splitHeaders);

                // Armor type 0 produces an armored message and 99 plain binary, so the armor
                // writer is always in the chain.
                armor.EI(P() ? 0 : 99);
                armor.Ef(this.outputStream);

                bool compress = TBl.jH(this.B()) != 0;
                bool encrypt = operation == 2 || operation == 4;
                encrypt = (encrypt) ? (TBl.jU(this.Q()) == 0) ? false : true : false;

                Tmz output = armor;
                WyJ message = new WyJ();
                TBP encryptedPacket = new TBP();
                TBm protectedPacket = new TBm();
                TDA compressedPacket = new TDA();

                if (encrypt)
                {
                    message.X("Starting to encrypt, encryption algorithm is ");
                    message.o(X());
                    LogInfo(message.Y());

                    if (useIntegrityProtection)
                    {
                        protectedPacket.F(output);
                        // The session key packets are written to the outer writer before output
                        // switches to the encrypted packet, so they precede the encrypted data.
                        WriteSessionKeyPackets(output, protectedPacket);
                        output = protectedPacket;
                    }
                    else
                    {
                        encryptedPacket.F(output);
                        WriteSessionKeyPackets(output, encryptedPacket);
                        output = encryptedPacket;
                    }
                }

                if (compress)
                {
                    message.X("Starting to compress, compression algorithm is ");
                    message.o(this.B());
                    LogInfo(message.Y());

                    // Compression wraps the current writer, so with both options set the data is
                    // compressed first and then encrypted.
                    compressedPacket.F(output);
                    compressedPacket.m(compressionLevel);
                    compressedPacket.S(TBl.jH(B()));
                    LogPacket(compressedPacket);
                    output = compressedPacket;
                }

                TfJ signingKeys = this.keys;
                HashAlgorithm md = null;
                if (sign)
                {
                    message.X("Starting one pass signature, signing algorithm is ");
                    message.o(this.gQ());
                    LogInfo(message.Y());
                    byte hashAlgorithm = TBl.jP(this.gQ());
                    // The hash must be one of the seven entries in TDc.O, otherwise the run fails
                    // with 126.
                    if (!(TBl.vv(TDc.O, 7, hashAlgorithm)))
                    {
                        WyJ error = new WyJ();
                        error.X("Unsupported signing algorithm: ");
                        error.o(this.gQ());
                        error.o(".");
                        throw new WyQ(126, error.Y());
                    }

                    WyJ encoded = new WyJ();
                    TfJ onePassPackets = new TfJ();

                    md = TBl.X(hashAlgorithm);

                    // add onepass signature packet to the packages list
                    CreateSignaturePackets(md, signingKeys, onePassPackets, true, false);
                    LogPackets(onePassPackets);

                    TDz.c(onePassPackets, encoded);
                    output.IA(encoded.t(), encoded.F());
                }

                LogInfo("Starting to write PGPLiteralDataPacket");
                TDG literal = new TDG();
                // An explicit Filename wins. Otherwise one is derived from InputFile through
                // TBl.vY and also stored in filename. With neither, the literal carries no name.
                if (this.filename.F() > 0)
                {
                    literal.u(filename.Y());
                }
                else if (this.inputFile.F() > 0)
                {
                    TBl.vY(inputFile.Y(), this.filename);
                    literal.u(filename.Y());
                }

                ((TDs)literal).F(output);

                LogPacket(literal);

                int read = 0;
                byte[] buffer = new byte[131072];
                bool hasContent = false;
                do
                {
                    try
                    {
                        // Reads until a negative count. Every positive chunk is written into the
                        // literal and fed to the signing hash, so both see the same bytes.
                        read = inputStream.qy(buffer, 0, 131072);
                    }
                    catch (System.IO.IOException ioex)
                    {
                        throw new WyQ(115, "An I/O exception has occurred: " + WyQ.W(ioex));
                    }

                    if (read > 0)
                    {
                        if (!(hasContent))
                            hasContent = true;

                        literal.IA(buffer, read);

                        if (sign)
                        {
                            // update sig hash
                            try
                            {
                                TBl.F(md, buffer, read);
                            }
                            catch (CryptographicException csex)
                            {
                                throw new WyQ(csex);
                            }
                        }
                    }
                    El(read);
                } while (read >= 0);

                // The empty-input check comes after the literal has been started; RunOperation's
                // cleanup closes the streams.
                if (!allowEmptyInput && !hasContent)
                {
                    throw new WyQ(141, TBl.gL(141));
                }

                literal.nh(false);

                LogInfo("Finished writing PGPLiteralDataPacket");

                if (sign)
                {
                    message.X("Starting signing, signing algorithm is ");
                    message.o(this.gQ());
                    LogInfo(message.Y());
                    WyJ encoded = new WyJ();

                    // append signature packets to the packages list
                    TfJ signaturePackets = new TfJ();
                    // The trailing signatures are computed from the same running hash and written
                    // in the same layers as the one-pass packets.
                    CreateSignaturePackets(md, signingKeys, signaturePackets, false, true);
                    LogPackets(signaturePackets);

                    TDz.c(signaturePackets, encoded);
                    output.IA(encoded.t(), encoded.F());
                    LogInfo("Finished signing");
                }

                // Finishing is called once on the innermost writer, after every packet has been
                // written.
                output.nh(true);

                if (compress)
                {
                    LogInfo("Finished compressing data");
                }

                if (encrypt)
                {
                    LogInfo("Finished encrypting data");
                }
            }
        }

        /// <summary>
        /// Writes session key packets to output and keys the encrypted packet. It uses the
        /// effective algorithm from X(); when that maps to 0, nothing is written and the packet is
        /// left unkeyed.
        /// </summary>
        void WriteSessionKeyPackets(Tmz output, TDs encryptedPacket)
        {
            byte algorithm = TBl.jU(this.X());

            if (algorithm != 0)
            {
                if (!TBl.vv(TDc.j, 8, algorithm))
                {
                    WyJ error = new WyJ();
                    error.X("Unsupported symmetric algorithm: ");
                    error.o(this.X());
                    error.o(".");
                    throw new WyQ(125, error.Y());
                }

                // session key
                Wyc sessionKey = new Wyc();
                TfJ keyPackets = new TfJ();
                CreateSessionKey(keyPackets, sessionKey);
                LogPackets(keyPackets);

                WyJ encoded = new WyJ();
                TDz.c(keyPackets, encoded);
                output.IA(encoded.t(), encoded.F());

                // The same useIntegrityProtection flag chose the packet type in EncodeStreaming,
                // so the cast matches the object that was created.
                if (this.useIntegrityProtection)
                {
                    TBm protectedPacket = (TBm)(object)encryptedPacket;
                    protectedPacket.Y(sessionKey.v(), sessionKey.S(), algorithm);
                }
                else
                {
                    TBP plainPacket = (TBP)(object)encryptedPacket;
                    plainPacket.P(sessionKey.v(), sessionKey.S(), algorithm);
                }
            }
        }

        /// <summary>
        /// Streaming clear signing. The input goes into armor type 6 unchanged, while a converted,
        /// canonicalised copy feeds the hash. Bytes held in pending carry over between chunks and
        /// are finalised at end of input. The signature block is appended to the same armor.
        /// </summary>
        void ClearSignStreaming()
        {
            byte hashAlgorithm = TBl.jP(this.gQ());

            if (!(TBl.vv(TDc.O, 7, hashAlgorithm)))
            {
                WyJ error = new WyJ();
                error.X("Unsupported signing algorithm: ");
                error.o(this.gQ());
                error.o(".");
                throw new WyQ(126, error.Y());
            }

            TmQ armor = new TmQ();
            CopyHeaders(armor);
            armor.EI(6);
            armor.EM(this.gQ());

            HashAlgorithm md = TBl.X(hashAlgorithm);
            armor.Ef(this.outputStream);

            LogInfo("Starting to write message");
            int read = 0;
            byte[] buffer = new byte[131072];
            bool hasContent = false;
            WyJ canonical = new WyJ();
            WyJ converted = new WyJ();
            WyJ pending = new WyJ();
            do
            {
                // read data from input stream
                try
                {
                    read = inputStream.qy(buffer, 0, 131072);
                }
                catch (System.IO.IOException ioex)
                {
                    throw new WyQ(115, "An I/O exception has occurred: " + WyQ.W(ioex));
                }

                if (read > 0)
                {
                    if (!(hasContent))
                        hasContent = true;

                    // write to msg
                    armor.Y(buffer, read, true);

                    // update hash
                    try
                    {
                        canonical.S();
                        converted.S();
                        TBl.G(buffer, read, converted);
                        TBl.c(converted.t(), converted.F(), false, canonical, pending);
                        TBl.F(md, canonical.t(), canonical.F());
                    }
                    catch (CryptographicException csex)
                    {
                        throw new WyQ(csex);
                    }
                }
                else
                {
                    // At end of input the carried-over pending bytes are converted and passed
                    // through TBl.vK, and the result is hashed last.
                    WyJ rest = new WyJ();
                    converted.S();
                    TBl.G(pending.t(), pending.F(), converted);
                    TBl.vK(converted, rest);

                    if (rest.F() > 0)
                    {
                        try
                        {
                            TBl.F(md, rest.t(), rest.F());
                        }
                        catch (CryptographicException csex)
                        {
                            throw new WyQ(csex);
                        }
                    }
                }
                El(read);
            } while (read >= 0);

            if (!allowEmptyInput && !hasContent)
            {
                throw new WyQ(141, TBl.gL(141));
            }

            LogInfo("Finished writing message");

            WyJ message = new WyJ();
            message.X("Starting signing, signing algorithm is ");
            message.o(this.gQ());
            LogInfo(message.Y());

            // create signature
            TfJ signingKeys = this.keys;
            TfJ signaturePackets = new TfJ();
            // Only signature packets are requested, because clear-signed text has no one-pass
            // packets.
            CreateSignaturePackets(md, signingKeys, signaturePackets, false, true);
            LogInfo("Finished signing");

            // extract signature
            WyJ encoded = new WyJ();
            TDz.c(signaturePackets, encoded);
            armor.IA(encoded.t(), encoded.F());
            armor.nh(true);
        }

        /// <summary>
        /// Builds either one-pass packets or signature packets for every key whose X() is true.
        /// Asking for neither returns at once, asking for both fails with 508, and having no usable
        /// key fails with 120.
        /// </summary>
        void CreateSignaturePackets(HashAlgorithm md, TfJ signingKeys, TfJ packets, bool onepass, bool sig)
        {
            if (!onepass && !sig)
                return;

            if (onepass && sig)
                throw new WyQ(508, "Should not happen!");

            byte hashAlgorithm = TBl.jP(this.gQ());

            int count = 0;
            for (int i = 0; i < signingKeys.Count; ++i)
            {
                TmG key = (TmG)signingKeys[i];

                if (key.X())
                {
                    ++count;

                    if (onepass)
                    {
                        // Before each new one-pass packet is added, every one already in the list
                        // gets Y(true). With two keys the list ends as [P1 flagged, P2 unflagged].
                        for (int j = 0; j < packets.Count; ++j)
                        {
                            TDV node = (TDV)packets[j];
                            if (node.v() == 4)
                            {
                                TDr previous = (TDr)(object)node;
                                previous.Y(true);
                            }
                        }

                        TDr onePassPacket = new TDr();

                        key.o(hashAlgorithm, onePassPacket, keySelectionMethod);
                        packets.Add(onePassPacket);
                    }

                    if (sig)
                    {
                        Tlc signature = new Tlc();
                        // Each key signs a TBl.Q derivative of md rather than md itself.
                        System.Security.Cryptography.HashAlgorithm digest = TBl.Q(md);
                        key.Eg(this);
                        key.v(digest, hashAlgorithm, signature, keySelectionMethod, forceV3Signature);
                        packets.Add(signature);
                    }
                }
            }

            if (count == 0)
            {
                throw new WyQ(120, "A signing key was not specified.");
            }
        }

        /// <summary>
        /// In-memory encoder. The list starts as the literal, becomes one-pass, literal and
        /// signatures, is then serialised into one compressed packet, and then into one encrypted
        /// packet behind its session key packets. The result is serialised, optionally armored, and
        /// written in a single call. Detached signing replaces the whole chain.
        /// </summary>
        void EncodeInMemory()
        {
            bool sign = operation == 3 || operation == 4;

            if (sign && clearSignature)
            {
                LogInfo("Clear signature selected, encryption and compression will be ignored");
                ClearSignInMemory();
            }
            else
            {
                TfJ packets = new TfJ();

                if (detachedSignature)
                {
                    LogInfo("Detached signature selected, encryption and compression will be ignored");
                    CreateDetachedSignature(packets);
                }
                else
                {
                    bool compress = TBl.jH(this.B()) != 0;
                    bool encrypt = operation == 2 || operation == 4;
                    // Encryption is decided from the configured algorithm Q(), while the message
                    // and EncryptPackets use the effective X().
                    encrypt = (encrypt) ? (TBl.jU(this.Q()) == 0) ? false : true : false;


                    TDG literal = new TDG();
                    WyJ content = new WyJ();
                    LogInfo("Starting to build PGPLiteralDataPacket");
                    ReadAll(inputStream, content);


                    if (!allowEmptyInput && !(content.F() > 0))
                        throw new WyQ(141, TBl.gL(141));

                    if (this.filename.F() > 0)
                    {
                        literal.u(filename.Y());
                    }
                    else if (this.inputFile.F() > 0)
                    {
                        TBl.vY(inputFile.Y(), this.filename);
                        literal.u(filename.Y());
                    }


                    literal.o(content.t(), content.F());
                    LogPacket(literal);
                    LogInfo("Finished building PGPLiteralDataPacket");

                    WyJ message = new WyJ();
                    if (sign)
                    {
                        message.X("Starting signing, signing algorithm is ");
                        message.o(this.gQ());
                        LogInfo(message.Y());
                        // SignLiteralData adds the literal itself, so the list is cleared first.
                        packets.Clear();
                        SignLiteralData(literal, packets);
                        LogPackets(packets);
                        LogInfo("Finished signing");
                    }
                    else
                    {
                        packets.Add(literal);
                    }


                    if (compress)
                    {
                        message.X("Starting to compress, compression algorithm is ");
                        message.o(this.B());
                        LogInfo(message.Y());
                        TDA compressedPacket = new TDA();
                        WyJ encoded = new WyJ();
                        compressedPacket.m(compressionLevel);
                        compressedPacket.S(TBl.jH(B()));
                        // The compressed packet holds the serialised signed list, which keeps
                        // signatures inside the compression layer.
                        TDz.c(packets, encoded);
                        compressedPacket.v(encoded.t(), encoded.F());
                        packets.Clear();
                        packets.Add(compressedPacket);
                        LogPackets(packets);
                        LogInfo("Finished compressing data");
                    }


                    if (encrypt)
                    {
                        message.X("Starting to encrypt, encryption algorithm is ");
                        message.o(this.X());
                        LogInfo(message.Y());
                        EncryptPackets(packets);
                        LogPackets(packets);
                        LogInfo("Finished encrypting data");
                    }
                }

                LogInfo("Starting to write output");
                LogPackets(packets);
                WyJ result = new WyJ();
                TDz.c(packets, result);
                packets.Clear();


                //wrap literal data with msg header and tailer
                if (P())
                {
                    TmQ armor = new TmQ();
                    CopyHeaders(armor);
                    armor.Ex(splitHeaders);
                    // Detached output is armored as type 5 and messages as type 0. Without armor
                    // the binary serialisation is written as it is.
                    armor.EI(detachedSignature ? 5 : 0);

                    armor.N(result.t(), result.F());

                    result.S();
                    armor.Ew(result);
                }

                try
                {
                    outputStream.qh(result.t(), 0, result.F());
                }
                catch (System.IO.IOException ioex)
                {
                    WyJ error = new WyJ();
                    error.X("An I/O exception has occurred: ");
                    error.o(WyQ.W(ioex));
                    throw new WyQ(116, error.Y());
                }
                LogInfo("Finished writing output");
            }
        }

        /// <summary>
        /// Copies the configured headers into the armor, skipping names the armor already has. With
        /// duplicate names in headers, only the first is kept.
        /// </summary>
        void CopyHeaders(TmQ armor)
        {
            for (int index = 0; index < headers.Count; ++index)
            {
                string name = null;
                string value = null;
                WGV header = (WGV)headers[index];
                name = header.K();
                value = header.v();

                // A new slot is made by growing the count by one, then filling name and value at
                // the old count, which is the new last index.
                if (armor.Eg(name) < 0)
                {
                    int count = armor.G();
                    armor.EV(count + 1);
                    armor.e(count, name);
                    armor.L(count, value);
                }
            }
        }

        /// <summary>
        /// Streams the input through one hash per usable signing key without copying it to output,
        /// then signs each hash. Keys that cannot sign get a null placeholder and a 0 flag, so list
        /// positions match the keys list in both loops.
        /// </summary>
        void CreateDetachedSignature(TfJ signatures)
        {
            byte hashAlgorithm = TBl.jP(this.gQ());
            if (!(TBl.vv(TDc.O, 7, hashAlgorithm)))
            {
                WyJ error = new WyJ();
                error.X("Unsupported signing algorithm: ");
                error.o(this.gQ());
                error.o(".");
                throw new WyQ(126, error.Y());
            }

            TfJ signingKeys = this.keys;

            int count = 0;

            TfJ signDigests = new TfJ();
            WyJ usStatus = new WyJ();
            for (int i = 0; i < signingKeys.Count; ++i)
            {
                TmG key = (TmG)signingKeys[i];
                if (key.X())
                {
                    HashAlgorithm md = TBl.X(hashAlgorithm);
                    usStatus.F((byte)1);
                    signDigests.Add(md);
                    ++count;
                }
                else
                {
                    signDigests.Add(null);
                    usStatus.F((byte)0);
                }
            }

            // No key with X() true fails with 120 before any input is read.
            if (count == 0)
                throw new WyQ(120, "A signing key was not specified.");

            try
            {
                byte[] buffer = new byte[131072];
                bool hasContent = false;
                int read = 0;
                while ((read = inputStream.gD(buffer)) > 0)
                {
                    if (!(hasContent))
                        hasContent = true;

                    for (int i = 0; i < signDigests.Count; i++)
                    {
                        if (usStatus.ik(i) == 0 || signDigests[i] == null)
                            continue;

                        HashAlgorithm md = (HashAlgorithm)signDigests[i];
                        TBl.F(md, buffer, 0, read);
                    }

                    El(read);
                }

                if (!allowEmptyInput && !hasContent)
                {
                    throw new WyQ(141, TBl.gL(141));
                }
            }
            catch (System.IO.IOException ioex)
            {
                throw new WyQ(115, "An I/O exception has occurred: " + WyQ.W(ioex));
            }
            catch (CryptographicException csex)
            {
                throw new WyQ(csex);
            }

            // The second loop walks the same keys list and indexes signDigests with the same i, so
            // the keys list must not change in between.
            for (int i = 0; i < signingKeys.Count; ++i)
            {
                TmG key = (TmG)signingKeys[i];

                if (key.X())
                {
                    Tlc sig = new Tlc();
                    key.Eg(this);
                    key.v((HashAlgorithm)signDigests[i], hashAlgorithm, sig, keySelectionMethod, forceV3Signature);
                    signatures.Add(sig);
                }
            }
        }

        /// <summary>
        /// In-memory clear signing. The whole input is read, and a canonical copy is signed through
        /// SignLiteralData, keeping only its signature packets. Armor type 6 is then built from the
        /// original text plus those signatures and written in one call.
        /// </summary>
        void ClearSignInMemory()
        {
            WyJ content = new WyJ();
            WyJ canonical = new WyJ();
            WyJ converted = new WyJ();
            TDG literal = new TDG();

            ReadAll(inputStream, content);

            TBl.G(content.t(), content.F(), converted);
            TBl.vK(converted, canonical);

            // The check uses the canonical form, so input that canonicalises to nothing also fails
            // with 141 unless empty input is allowed.
            if (!allowEmptyInput && !(canonical.F() > 0))
                throw new WyQ(141, TBl.gL(141));

            literal.o(canonical.t(), canonical.F());
            literal.a(116);


            // create digest signature
            TfJ signatures = new TfJ();
            TfJ signedPackets = new TfJ();
            SignLiteralData(literal, signedPackets);

            for (int i = 0; i < signedPackets.Count; ++i)
            {
                TDV node = (TDV)signedPackets[i];
                if (node.v() == 2)
                {
                    signatures.Add(node);
                }
            }

            TmQ armor = new TmQ();
            WyJ text = new WyJ();
            WyJ result = new WyJ();

            CopyHeaders(armor);
            armor.EI(6);

            // The armor text comes from the original content, not the canonical bytes that were
            // signed.
            TBl.c(text, content.t(), 0, content.F());
            armor.EC(text.Y());
            armor.EM(this.gQ());

            converted.S();
            TDz.c(signatures, converted);
            armor.N(converted.t(), converted.F());
            armor.Ew(result);

            try
            {
                outputStream.qh(result.t(), 0, result.F());
            }
            catch (System.IO.IOException ioex)
            {
                WyJ error = new WyJ();
                error.X("An I/O exception has occurred: ");
                error.o(WyQ.W(ioex));
                throw new WyQ(ioex, 116, error.Y());
            }
        }

        /// <summary>
        /// Signs a literal packet in place and inserts a one-pass packet before it and a signature
        /// after it for each usable key. With keys K1 and K2, [L] becomes [OP1, L, S1] and then
        /// [OP1, OP2, L, S2, S1], so each one-pass pairs with the signature at the mirror position.
        /// </summary>
        void SignLiteralData(TDG literal, TfJ packets)
        {
            byte hashAlgorithm = TBl.jP(this.gQ());
            if (!(TBl.vv(TDc.O, 7, hashAlgorithm)))
            {
                WyJ error = new WyJ();
                error.X("Unsupported signing algorithm: ");
                error.o(this.gQ());
                error.o(".");
                throw new WyQ(126, error.Y());
            }

            TfJ signingKeys = this.keys;
            int count = 0;

            packets.Add(literal);

            for (int i = 0; i < signingKeys.Count; ++i)
            {
                TmG key = (TmG)signingKeys[i];
                if (key.X())
                {
                    TDr onePassPacket = new TDr();

                    key.o(hashAlgorithm, onePassPacket, keySelectionMethod);

                    // Each key gets a fresh hash over the literal's first r() bytes, so the keys
                    // do not share hash state.
                    HashAlgorithm md = TBl.X(hashAlgorithm);
                    Tlc sig;

                    try
                    {
                        TBl.F(md, literal.a(), literal.r());
                    }
                    catch (CryptographicException csex)
                    {
                        throw new WyQ(csex);
                    }
                    sig = new Tlc();
                    key.Eg(this);
                    key.v(md, hashAlgorithm, sig, keySelectionMethod, forceV3Signature);
                    ++count;

                    // Existing one-pass packets are flagged with Y(true) as the scan passes them.
                    // At the literal, the signature goes in after it first, then the one-pass
                    // before it, so the earlier insert does not move the literal's index.
                    for (int j = 0; j < packets.Count; ++j)
                    {
                        TDV node = (TDV)packets[j];
                        if (node.v() == 4)
                        {
                            TDr previous = (TDr)(object)node;
                            previous.Y(true);
                        }
                        else if (node.v() == 11)
                        {
                            packets.K(sig, j + 1);
                            packets.K(onePassPacket, j);
                            break;
                        }
                    }
                }
            }

            // No key with X() true fails with 120.
            if (count == 0)
            {
                throw new WyQ(120, "A signing key was not specified.");
            }
        }

        /// <summary>
        /// Serialises the whole list, replaces it with session key packets, and appends one
        /// encrypted packet that holds the serialised bytes. When X() maps to 0, the list is left
        /// as it is and unencrypted.
        /// </summary>
        void EncryptPackets(TfJ packets)
        {
            byte algorithm = TBl.jU(this.X());

            if (algorithm != 0)
            {
                if (!TBl.vv(TDc.j, 8, algorithm))
                {
                    WyJ error = new WyJ();
                    error.X("Unsupported symmetric algorithm: ");
                    error.o(this.X());
                    error.o(".");
                    throw new WyQ(125, error.Y());
                }

                WyJ encoded = new WyJ();
                TDz.c(packets, encoded);
                packets.Clear();

                // session key
                Wyc sessionKey = new Wyc();
                CreateSessionKey(packets, sessionKey);

                if (this.useIntegrityProtection)
                {
                    TBm protectedPacket = new TBm();
                    protectedPacket.K(sessionKey.v(), sessionKey.S(), algorithm, encoded.t(), encoded.F());
                    packets.Add(protectedPacket);
                }
                else
                {
                    TBP encryptedPacket = new TBP();
                    encryptedPacket.K(sessionKey.v(), sessionKey.S(), algorithm, encoded.t(), encoded.F());
                    packets.Add(encryptedPacket);
                }
            }
        }

        /// <summary>
        /// Fills sessionKey and adds the packets that carry it. When TBl.gF does not reject the
        /// passphrase, a single symmetric key packet is used and recipient keys are ignored.
        /// Otherwise the key is wrapped for each qualifying recipient.
        /// </summary>
        void CreateSessionKey(TfJ packets, Wyc sessionKey)
        {
            byte algorithm = TBl.jU(this.X());

            if (!TBl.gF(this.H()))
            {
                TBD symmetricKey = new TBD();
                symmetricKey.F(algorithm);
                // always set session key
                symmetricKey.v(this.H(), sessionKey);
                packets.Add(symmetricKey);
            }
            else
            {
                // The key length is TBl.gW(algorithm) divided by 8; for example, 256 gives 32
                // bytes.
                int keyLen = TBl.gW(algorithm) / 8;
                sessionKey.Y();

                TBl.P(sessionKey, keyLen);

                TfJ encryptionKeys = this.recipientKeys;
                int count = 0;
                for (int i = 0; i < encryptionKeys.Count; ++i)
                {
                    TmG key = (TmG)encryptionKeys[i];
                    if (key.z() || key.X())
                    {
                        ++count;

                        TlW encryptedKey = new TlW();
                        encryptedKey.m(algorithm);
                        encryptedKey.Y(sessionKey.v(), sessionKey.S());

                        // Each recipient gets its own TlW holding the same session key, so any one
                        // of them can recover it.
                        key.v(encryptedKey, keySelectionMethod);
                        packets.Add(encryptedKey);
                    }
                }

                // Without a passphrase and without any qualifying recipient, the run fails with
                // 123.
                if (count == 0)
                {
                    throw new WyQ(123, "An encryption key was not specified.");
                }
            }
        }

        /// <summary>
        /// First looks for a signer key whose Eb matches the id and whose PQ() is not null. It then
        /// tries keys whose user id passes P("*"), asking each for a matching entry through Et.
        /// Null means no key, which VerifySignature reports as status 2.
        /// </summary>
        TmG FindSignerKey(string keyId)
        {
            TfJ candidates = this.signerKeys;
            for (int index = 0; index < candidates.Count; ++index)
            {
                TmG key = (TmG)candidates[index];
                if (key.Eb(keyId) && key.PQ() != null)
                {
                    return key;
                }
            }

            WyJ userId = new WyJ();
            for (int index = 0; index < candidates.Count; ++index)
            {
                TmG key = (TmG)candidates[index];

                userId.X(key.v());
                if (!userId.P("*"))
                {
                    continue;
                }

                key = key.Et(keyId);
                if (key != null && key.PQ() != null)
                {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Same two-step search over keys, requiring X() to be true. The wildcard step runs only
        /// when allowWildcard is set, which is the decryptors' second pass.
        /// </summary>
        TmG FindDecryptionKey(string keyId, bool allowWildcard)
        {
            TfJ candidates = this.keys;
            for (int index = 0; index < candidates.Count; ++index)
            {
                TmG key = (TmG)candidates[index];
                if (key.Eb(keyId) && key.X())
                {
                    return key;
                }
            }

            if (!allowWildcard)
                return null;

            WyJ userId = new WyJ();
            for (int index = 0; index < candidates.Count; ++index)
            {
                TmG key = (TmG)candidates[index];

                userId.X(key.v());
                if (!userId.P("*"))
                {
                    continue;
                }

                key = key.Et(keyId);
                if (key != null && key.X())
                {
                    return key;
                }
            }

            return null;
        }

        string GetPublicKeyringFile()
        {
            if (this.publicKeyringFile.F() == 0)
                return "pubring.kbx";
            else
                return this.publicKeyringFile.Y();
        }
        /// <summary>
        /// Storing "pubring.gpg" (as judged by K returning 0) clears the field, so it then reads
        /// back as "pubring.kbx".
        /// </summary>
        void SetPublicKeyringFile(string value)
        {
            if (this.K("pubring.gpg", value) == 0)
                publicKeyringFile.S();
            else
                publicKeyringFile.X(value);
        }

        void LogInfo(string msg)
        {
            if (!(logLevel < 1))
                Vh(msg);
        }

        void LogVerbose(string msg)
        {
            if (!(logLevel < 2))
                Vh(msg);
        }

        void LogDebug(string msg)
        {
            if (!(logLevel < 3))
                Vh(msg);
        }

        /// <summary>
        /// The packet list is logged only at level 2 or above, and TDV.G is asked for full detail
        /// from level 3.
        /// </summary>
        void LogPackets(TfJ packets)
        {
            if (!(logLevel < 2))
            {
                WyJ text = new WyJ();
                TDV.G(text, packets, (logLevel >= 3));
                Vh(text.Y());
            }
        }

        void LogPacket(TDV packet)
        {
            if (!(logLevel < 2))
            {
                Vh((logLevel >= 3) ? packet.ToString() : packet.wv());
            }
        }

        /// <summary>
        /// Adds count to the processed total and returns a percentage capped at 100, or -1 when the
        /// total is unknown. For example, 50,000 of 200,000 bytes gives 25.
        /// </summary>
        int UpdateProgress(long count)
        {
            processedSize += count;
            int percent = -1;
            if (totalSize > 0)
            {
                percent = (int)((processedSize * 100) / totalSize);
                if (percent > 100) percent = 100;
            }

            return percent;
        }

        /// <summary>
        /// For example, 5 turns on compression and hash selection but not encryption.
        /// </summary>
        void ApplyAutoSelectFlags(int value)
        {
            autoSelectCompression = (value & 1) == 1;
            autoSelectEncryption = (value & 2) == 2;
            autoSelectHash = (value & 4) == 4;
        }

        /// <summary>
        /// Applied after a successful decode. Operations 5 and 7 may demand decryption (143) and
        /// operations 6 and 7 may demand a verified signature (142).
        /// </summary>
        void CheckRequirements(int operationType)
        {
            if (operationType == 5 || operationType == 7)
            {
                if (requireEncryption && !messageDecrypted)
                {
                    throw new WyQ(143, "The message is not encrypted.");
                }
            }

            if (operationType == 6 || operationType == 7)
            {
                if (requireSignature && !signatureVerified)
                {
                    throw new WyQ(142, "The message is not signed.");
                }
            }
        }

        public override void bA(string keyUser, string keyId, string[] passphrases)
        {
            t(keyUser, keyId, passphrases);
        }

        /// <summary>
        /// Input hook for progress-event reading. It raises a type 1 progress event with a
        /// one-element done flag, copies whatever inputMessage then holds into data, and clears
        /// inputMessage. Once the handler sets the flag, later calls return at once.
        /// </summary>
        public void Ew(WyJ data)
        {
            if (progressInputDone)
                return;
            if (!readFromProgressEvent)
                throw new WyQ(508, "ReadFromProgressEvent is false, should not happen");

            bool[] done = new bool[] { progressInputDone };
            int percent = UpdateProgress(0);
            v(processedSize, percent, 1, done);
            progressInputDone = done[0];
            data.iw(inputMessage);
            inputMessage.S();
        }

        /// <summary>
        /// Output hook for progress-event writing. Each chunk is appended to outputMessage, and
        /// done is set when the chunk is empty. After a throttled type 2 event fires,
        /// outputMessage.Y() is called, the same call Reset uses on it.
        /// </summary>
        public void Eg(WyJ data)
        {
            if (!writeToProgressEvent)
                throw new WyQ(508, "WriteToProgressEvent is false, should not happen");

            outputMessage.v(data.t(), data.F());

            bool[] done = new bool[] { data.F() <= 0 };
            int percent = UpdateProgress(0);
            if (FireProgressThrottled((long)outputMessage.S(), processedSize, percent, 2, done))
            {
                outputMessage.Y();
            }
        }

        /// <summary>
        /// Appends the whole stream to output in 128 KiB reads until gD returns zero or less; an
        /// IOException becomes error 115.
        /// </summary>
        static void ReadAll(TfK input, WyJ output)
        {
            int read = 0;
            byte[] buffer = new byte[131072];

            try
            {
                while ((read = input.gD(buffer)) > 0)
                {
                    output.j(buffer, read);
                }
            }
            catch (System.IO.IOException ioex)
            {
                throw new WyQ(115, "An I/O exception has occurred: " + WyQ.W(ioex));
            }
        }

        /// <summary>
        /// Logs the key, formats the id through TBl.K, and raises the passphrase event with the
        /// array the handler can fill.
        /// </summary>
        public void t(string keyUser, string keyId, string[] passphrases)
        {
            WyJ formattedId = new WyJ();
            WyJ message = new WyJ();
            message.X("Trying passphrase for key(");
            message.o(keyUser);
            message.o(", id=");
            message.o(keyId);
            message.o(")");
            LogVerbose(message.Y());

            formattedId.X(keyId);
            TBl.K(formattedId);
            F(keyUser, formattedId.Y(), passphrases);
        }

        public void B(string keyId, string publicKeyAlgorithm)
        {
            WyJ formattedId = new WyJ();
            WyJ message = new WyJ();
            message.X("Found recipient info. Key id is \"");
            message.o(keyId);
            message.o("\", public key algorithm is \"");
            message.o(publicKeyAlgorithm);
            message.o("\"");
            LogVerbose(message.Y());

            formattedId.X(keyId);
            TBl.K(formattedId);
            N(formattedId.Y(), publicKeyAlgorithm);
        }

        public void S(string keyId, string signingAlgorithmName, string publicKeyAlgorithm)
        {
            WyJ formattedId = new WyJ();
            WyJ message = new WyJ();
            message.X("Found signature info. Key id is \"");
            message.o(keyId);
            message.o("\", signing algorithm is \"");
            message.o(signingAlgorithmName);
            message.o("\", public key algorithm is \"");
            message.o(publicKeyAlgorithm);
            message.o("\"");
            LogVerbose(message.Y());

            formattedId.X(keyId);
            TBl.K(formattedId);
            X(formattedId.Y(), signingAlgorithmName, publicKeyAlgorithm);
        }

        /// <summary>
        /// Only status 0 sets signatureVerified. Status 3 reaches the event with no outcome text in
        /// the log line.
        /// </summary>
        public void a(string keyId, int status)
        {
            WyJ formattedId = new WyJ();
            WyJ message = new WyJ();
            message.X("The signature of key(id=");
            message.o(keyId);
            message.o(") ");
            switch (status)
            {
                case 0:
                    message.o("verification succeeded");
                    signatureVerified = true;
                    break;
                case 1:
                    message.o("verification failed");
                    break;
                case 2:
                    message.o("required key could not be found");
                    break;
            }
            LogVerbose(message.Y());

            formattedId.X(keyId);
            TBl.K(formattedId);
            X(formattedId.Y(), status);
        }

        /// <summary>
        /// Every reported error is logged at info level before the owner's error event is raised;
        /// d() itself never throws.
        /// </summary>
        public void d(int errorCode, string description)
        {
            WyJ message = new WyJ();
            message.X("Error[");
            message.j(errorCode);
            message.o("]: ");
            message.o(description);
            LogInfo(message.Y());

            FireError(errorCode, description);
        }

        /// <summary>
        /// Accumulates increments and fires when the threshold is reached, at 100 percent, or when
        /// abort[0] is already set, then resets the total. With a threshold of 1,000,000 and
        /// 131,072-byte chunks, the eighth chunk (1,048,576 bytes) fires.
        /// </summary>
        bool FireProgressThrottled(long increment, long position, int percent, int processType, bool[] abort)
        {
            pendingProgress += increment;

            if (pendingProgress >= progressThreshold || percent >= 100 || abort[0])
            {
                v(position, percent, processType, abort);
                pendingProgress = 0;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Zero or negative counts, such as a read loop's final -1, are ignored, so they neither
        /// advance progress nor check for an interrupt.
        /// </summary>
        public void El(long count)
        {
            if (count <= 0)
                return;

            bool[] abort = new bool[1];
            int percent = UpdateProgress(count);
            FireProgressThrottled(count, processedSize, percent, 0, abort);

            // The flag is cleared before throwing, so one request interrupts one run.
            if (interruptRequested)
            {
                interruptRequested = false;
                throw new WyQ(301, "Interrupted");
            }
        }

        public override void FireError(int errorCode, string description)
        {
            if (this.owner != null)
            {
                this.owner.FireError(errorCode, description);
            }
        }
        public void F(string keyId, string keyAlg, string[] passphrases)
        {
            if (this.owner != null)
            {
                this.owner.FireKeyPassphrase(keyId, keyAlg, passphrases);
            }
        }
        public void N(string keyId, string pubKeyAlg)
        {
            if (this.owner != null)
            {
                this.owner.FireRecipientInfo(keyId, pubKeyAlg);
            }
        }
        public void X(string keyId, string sigAlg, string pubKeyAlg)
        {
            if (this.owner != null)
            {
                this.owner.FireSignatureInfo(keyId, sigAlg, pubKeyAlg);
            }
        }
        public void X(string keyId, int verifyStatus)
        {
            if (this.owner != null)
            {
                this.owner.FireVerificationStatus(keyId, verifyStatus);
            }
        }
        public void Vh(string message)
        {
            if (this.owner != null)
            {
                this.owner.FireStatus(message);
            }
        }
        public void v(long position, int percentDone, int processType, bool[] abort)
        {
            if (this.owner != null)
            {
                this.owner.FireProgress(position, percentDone, processType, abort);
            }
        }

    }
}

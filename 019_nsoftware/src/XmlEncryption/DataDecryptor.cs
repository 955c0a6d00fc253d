/*
 * Streams the cipher text of one encrypted element through a symmetric cipher and passes the plain
 * text on. Start chooses the cipher from the algorithm name and sets its key. OF then takes each
 * text chunk, runs it through a ProxyPacket codec and queues the bytes, and yV flushes the queue
 * with the final flag set. ProcessPending first takes the IV off the front of the byte stream,
 * possibly across several chunks, and only after that feeds bytes to the cipher. Output goes to
 * the owning XmlProcessor when one was given, otherwise into collected.
 */
namespace XmlEncryption
{
	using System;

#pragma warning disable 1591

    sealed class DataDecryptor : AesAlgorithmInfo
    {
	    private XmlProcessor owner;
	    private wox desCipher;
        private wok aesCipher;
        private CipherWrapper192 tripleDesCipher;
	    private int ivSize;        // iv size
	    /// <summary>
	    /// Holds 0 while the IV is still being gathered and 1 once the IV has been applied and
	    /// bytes go to the cipher. Start resets it to 0.
	    /// </summary>
	    private int state;
        /// <summary>
        /// Holds bytes produced by OF that ProcessPending has not yet handled.
        /// </summary>
        private ByteBuffer2 pending = new ByteBuffer2();
	    private ByteBuffer2 iv = new ByteBuffer2();		// iv
	    /// <summary>
	    /// Holds a copy of the plain text, filled only at log level 3; yV logs it at the end.
	    /// </summary>
	    private global::ByteBuffer decryptedLog = new global::ByteBuffer();
	    private ByteBuffer collected = new ByteBuffer();

        public DataDecryptor():base(null, new object())
        {
        }

        /// <summary>
        /// Start must run before OF or yV, because it creates the cipher they use. Any algorithm
        /// name that is neither an AES name nor DES falls through to the 3DES branch.
        /// </summary>
        public void Start(XmlProcessor owner, ByteBuffer2 decryptionKey, String algorithm)
        {
	        this.owner = owner;
            this.collected.b();
            if (owner != null)
            {
                this.k(((PipeBase)owner).k());
            }
            Algorithm.l(algorithm);

	        iv.b();
            this.decryptedLog.G();

            U("Starting to decrypt data.");
            U(cL("Algorithm: {0}.", algorithm));
            state = 0;

            // IsAesCbc is also true for the GCM names, so GCM keys are set up here and then
            // adjusted below.
            if (IsAesCbc()){
                this.aesCipher = new wok(null, new object());
			    // The key size follows the name: "AES256GCM" gives 256, and any name in this
			    // branch without 192 or 256 keeps 128.
			    int bitSize = 128;
			    if (cc(Algorithm.c(), "AES192")){
				    bitSize = 192;
			    }

			    if (cc(Algorithm.c(), "AES256")){
				    bitSize = 256;
			    }
                this.aesCipher.SetPaddingMode(4);
                this.aesCipher.SetKeySize(bitSize);
                this.aesCipher.SetKey(decryptionKey.Y());
                this.ivSize = 16;

			    if (this.IsAesGcm())
			    {
				    // GCM uses a 12-byte IV and a 128-bit authentication tag carried with the
				    // data, in place of the 16-byte IV.
				    this.ivSize = 12;
				    this.aesCipher.SetIncludeAuthTag(true);
				    this.aesCipher.SetAuthTagLength(128);
				    this.aesCipher.SetCipherMode(6);
			    }
            }
            else if (PipeBase.p(Algorithm.c(), "DES")){
                if (CharsetProvider.jhu) throw new EngineException("DES is not supported in FIPS compliant mode.");
                desCipher = new wox(null, new object());
                desCipher.SetPaddingMode(4);
                desCipher.SetKey(decryptionKey.Y());
                this.ivSize = 8;
            }
            else{
                if (!CipherEngine2.Vl()) throw new EngineException("3DES is not supported in FIPS compliant mode.");
                this.tripleDesCipher = new CipherWrapper192(null, new object());
                this.tripleDesCipher.SetPaddingMode(4);
                this.tripleDesCipher.SetKey(decryptionKey.Y());
                this.ivSize = 8;
            }
        }

        /// <summary>
        /// Each call handles one text chunk; its decoded bytes join pending and are processed at
        /// once with the final flag off.
        /// </summary>
        public override void OF(String intData)
        {
            ProxyPacket codec = new ProxyPacket(null, g);
            codec.v(ByteArrayHelper.nL(intData));
            codec.S(1);
            codec.d();

	        pending.m(codec.a());
            ProcessPending(false);
        }

	    public override void yV()
	    {
		    ProcessPending(true);

            U("Decrypting finished.");
            l(cL("Decrypt result: {0}", this.decryptedLog.c()));
	    }

        private void ProcessPending(bool isFinal)
	    {
		    int len = pending.c();
            ByteBuffer2 buff = new ByteBuffer2();
            buff.T(pending.Y(), len);

		    cG(pending, len);

		    if (state == 0){
			    // Worked case: ivSize 16, 10 IV bytes already held and 30 new bytes give
			    // useableLen 6, so the IV is completed and applied, and the other 24 bytes are
			    // decrypted in the same call. If the stream ends before ivSize bytes arrive, state
			    // stays 0 and nothing is decrypted.
			    int useableLen = buff.c() > ivSize - iv.c() ? ivSize - iv.c() : buff.c();
			    if (useableLen > 0)
			    {
				    iv.n(buff.Y(), useableLen);
				    cG(buff, useableLen);
			    }
			    if (iv.c() == ivSize){
				    ApplyIv(iv.Y());
				    state = 1;
			    }
		    }

		    if (state == 1){
				DecryptData(buff.Y(), isFinal);
		    }
	    }

	    /// <summary>
	    /// The same FIPS-mode checks as in Start run again before each cipher use.
	    /// </summary>
	    private void ApplyIv(byte[] ivBytes)
	    {
		    if (IsAesCbc())	{
                this.aesCipher.SetIv(ivBytes);
		    }
            else if (PipeBase.p(this.Algorithm.c(), "DES")){
                if (CharsetProvider.jhu) throw new EngineException("DES is not supported in FIPS compliant mode.");
                this.desCipher.SetIv(ivBytes);
            }else{
                if (!CipherEngine2.Vl()) throw new EngineException("3DES is not supported in FIPS compliant mode.");
                this.tripleDesCipher.SetIv(ivBytes);
		    }
	    }

	    private void DecryptData(byte[] data, bool isfinal)
	    {
            byte[] decryptedData = null;
			if (IsAesCbc()){
                decryptedData = aesCipher.DecryptBytes(data, isfinal);
			}
            else if (PipeBase.p(this.Algorithm.c(), "DES")){
                if (CharsetProvider.jhu) throw new EngineException("DES is not supported in FIPS compliant mode.");
                decryptedData = this.desCipher.DecryptBytes(data, isfinal);
            }else{
                if (!CipherEngine2.Vl()) throw new EngineException("3DES is not supported in FIPS compliant mode.");
                decryptedData = this.tripleDesCipher.DecryptBytes(data, isfinal);
			}

			// Empty output from the cipher is neither logged nor forwarded.
			if (decryptedData.Length != 0){
                LogDecrypted(decryptedData);
                if (this.owner != null){
                    // The text is passed as type 0 to the owner's iB. In EncryptedDataDecryptor2,
                    // iB logs it and relays it to that class's own owner.
                    owner.iB(0, ByteArrayHelper.nT(decryptedData));
                }
                else{
                    this.collected.J(decryptedData);
                }
			}
	    }

        private void LogDecrypted(byte[] data)
        {
            // The log level must be exactly 3; any other level skips the copy.
            if (this.k() != null && this.k().GetLogLevel() == 3){
                this.decryptedLog.S(ByteArrayHelper.nT(data));
            }
        }
    }

#pragma warning restore 1591
}

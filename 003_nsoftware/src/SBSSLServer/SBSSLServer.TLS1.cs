/*
 * Server-side TLS record and handshake helpers for the partial TElSSLServer class. They build the
 * TLS 1.3 certificate-status extension, register a TLS 1.3 resumption session and send its ticket,
 * and compute Finished verify data and the hash that a client's CertificateVerify signs. They also
 * decrypt and encrypt records under ChaCha20-Poly1305, GCM, or block and stream ciphers, check
 * record MACs, and fill cipher suite descriptions from parallel lookup tables. The methods share
 * FTLS1SecureParams (current and previous suites), the input and output cipher objects with their
 * previous-epoch twins, the FDecBuffer scratch buffer and the running handshake hashes. For
 * non-AEAD suites, TLS1Decrypt leaves padding and MAC in place, so TLS1VerifyMAC must run on its
 * output.
 */
using System;
using SBUtils;
using SBUtils.Unicode;
using SBConstants;
using SBProgress;
using SBSSLCommon;
using SBStrUtils;
using SBX509;
using SBX509Common;
using SBCryptoProv;
using SBBufferUtils;
using SBDumper;
using SBProviderCommonUtils;
using SBSharedSSL;
using SBSharedSSLServer;
using SBASN1Tree;
using SBASN1;
using SBSessionPool;
using SBSharedSSLCtx;
using SBSocket;
using SBTCPSecureChannel;
using SBSharedSSLImpl;
using SBSharedUtils;
using SBScanner;
using SBSSLSocket;
using SBProperties;
using SBCustomCertStorage;
using SBWinCertStorage;
using SBTMSchema;
using SBTLSServerExtensions;
using SBDTLSCommon;
using SBDTLSCtx;
using SBClientServer;
using SBDTLSSocket;
using SBDTLSSocketImpl;
using SBSessionCache;
using SBSSLCtx;
using SBBaseClasses;
using SBHashFunction;
using SBRandom;
using SBSymmetricCrypto;
using SBPoly1305;

namespace SBSSLServer
{
    public partial class TElSSLServer
    {
        /// <summary>
        /// Encodes an OCSP response as a complete extension: two bytes of extension type and two
        /// bytes of length, both big-endian, followed by the body that
        /// TElCertificateStatusSSLExtension produces.
        /// </summary>
        protected internal byte[] TLS13WriteExtensionCertStatus(byte[] ResponseBytes) {
            byte[] Result = null;
            int ExtLen = ResponseBytes != null ? ResponseBytes.Length : 0;
            // A null or empty response yields an empty array, so nothing is written for the
            // extension.
            if (ExtLen == 0) {
                Result = EmptyArray();
                return Result;
            }
            TElCertificateStatusSSLExtension CertStatusEx = new TElCertificateStatusSSLExtension();
            try	{
                CertStatusEx.StatusType = TSBCertificateStatusType.cstTLS13Response;
                CertStatusEx.OCSPResponse = ResponseBytes;
                CertStatusEx.Server = true;
                byte[] ExtData = CertStatusEx.ExtensionData;
                int EncodedExType = CertStatusEx.ExtensionType;

                ExtLen = ExtData != null ? ExtData.Length : 0;
                // Four header bytes come before the data; for example, a 300-byte body gets length
                // bytes 0x01 0x2C, and the result is 304 bytes.
                SetLength(ref Result, ExtLen + 4);
                Result[0] = (byte)((EncodedExType >> 8) & 0xFF);
                Result[1] = (byte)(EncodedExType & 0xFF);
                Result[2] = (byte)((ExtLen >> 8) & 0xFF);
                Result[3] = (byte)(ExtLen & 0xFF);

                SBMove(ExtData, 0, Result, 4, ExtLen);
            }
            finally{
                // The extension object is freed in the finally block, so it is released even when
                // building ExtensionData throws.
                object ExtObj = CertStatusEx;
                FreeAndNil(ref ExtObj);
            }

            return Result;
        }

        /// <summary>
        /// Creates a TLS 1.3 resumption session. It draws a random nonce and a random identifier,
        /// derives the resumption value from FTLS13ResMasterSecret, lets the OnSessionCreated
        /// handler attach data or ask for caching, stores everything in the session pool and sends
        /// a NewSessionTicket.
        /// </summary>
        protected internal void TLS13RegisterNewSession() {
            byte[] PSK = null;

            byte[] TicketNonce = null;
            object Cnt = default(object);
            bool Cache = false;

            // The digest of the negotiated suite chooses the HKDF hash, and the pool entry records
            // it as well.
            int HashAlgo = ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
            Cnt = null;
            Cache = false;

            // Digest size in bits shifted right by three gives bytes; a 256-bit hash gives 32, and
            // that becomes the length of Res.
            int HashSize = (int)(TElHashFunction.GetDigestSizeBits(HashAlgo, null) >> 3);
            // Both the ticket nonce and the value named PSK are 32 fresh random bytes, so each
            // call creates a new session identity.
            SetLength(ref TicketNonce, 32);
            RandomModule.SBRndGenerate(TicketNonce, 0, (TicketNonce != null ? TicketNonce.Length : 0));
            SetLength(ref PSK, 32);
            RandomModule.SBRndGenerate(PSK, 0, (PSK != null ? PSK.Length : 0));
            // Res is HKDF-Expand-Label over the resumption master secret with label "resumption"
            // and the ticket nonce as context; the pool stores it next to PSK.
            byte[] Res = HKDFExpandLabel(HashAlgo, FTLS13ResMasterSecret, StrToUTF8("resumption"), TicketNonce, HashSize);
            string ServerName = "";
            // Only the first SNI entry the client sent is kept; when the client sent none, the
            // server name stays empty.
            if (FPeerExtensions.ServerName.Count > 0)
                ServerName = FPeerExtensions.ServerName[0].Name;

            // A copy goes into SessionID, so later release of the local PSK array does not touch
            // the stored identity.
            FTLS1SecureParams.SessionID = CloneArray(PSK);
            if (FOnSessionCreated != null) {
                // The handler can set Cnt and Cache by reference; if it asks for caching while no
                // session pool exists, registration stops with an exception.
                FOnSessionCreated(this, PSK, ref Cnt, ref Cache);
                if (Cache && ((object)FSessionPool == null))
                    throw new EElSecureServerError("Session pool is not available, can\'t store session information");
            }

            // With no session pool, nothing is stored and no ticket is sent, even though SessionID
            // has already been set.
            if (FSessionPool != null) {
                // Age is a random 32-bit value; the same value goes into the pool entry and into
                // the ticket.
                uint Age = RandomModule.SBRndGenerate(0);
                FSessionPool.AddTLS13Session(this, FSessionTicketLifetime, Age, TicketNonce, PSK, Res, HashAlgo, FTLS1SecureParams.CipherSuite.Index, ServerName, Cnt, Cache);

                TLS13SendNewSessionTicket(FSessionTicketLifetime, Age, TicketNonce, PSK);
            }
        }

        /// <summary>
        /// Computes the 12-byte Finished verify data for either endpoint. TLS1PRF is applied to the
        /// master secret, the endpoint's label and a hash of the handshake messages so far.
        /// </summary>
        protected internal byte[] TLS1CalculateFinishedDigest(TSBEndPoint EndPoint) {
            byte[] Result = null;
            byte[] HT = null;
            byte[] LBL = null;
            byte[] bts2 = null;

            // Only the first 48 bytes of MasterSecret are used; with a NULL key exchange, the PRF
            // secret is empty.
            if (FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaNULL) {
                SetLength(ref HT, 48);
                SBMove(FTLS1SecureParams.MasterSecret, 0, HT, 0, 48);
            }
            else
                SetLength(ref HT, 0);

            // Unless FVersion is 16, the seed is the MD5 digest (16 bytes) followed by the SHA-1
            // digest (20 bytes), 36 bytes in all.
            if (FVersion != 16) {
                SetLength(ref bts2, 36);
                // The running hashes are cloned before Finish, so FHandshakeMD5 and FHandshakeSHA1
                // can keep absorbing later handshake messages.
                using (TElHashFunction hf = FHandshakeMD5.Clone()) {
                    byte[] bts1 = hf.Finish();
                    SBMove(bts1, 0, bts2, 0, 16);
                    ReleaseArray(ref bts1);
                }

                using (TElHashFunction hf = FHandshakeSHA1.Clone()) {
                    byte[] bts1 = hf.Finish();
                    SBMove(bts1, 0, bts2, 16, 20);
                    ReleaseArray(ref bts1);
                }
            }
            else {
                try {
                    // For FVersion 16, the whole FHandshakeBuffer is hashed in one pass with the
                    // suite's PRF hash algorithm.
                    using (TElHashFunction hf = new TElHashFunction(FTLS1SecureParams.CipherSuite.PRFHashAlgorithm)) {
                        hf.Update(FHandshakeBuffer, 0, (FHandshakeBuffer != null ? FHandshakeBuffer.Length : 0));
                        bts2 = hf.Finish();
                    }
                }
                catch (Exception E) {
                    // DefaultExceptionHandler decides whether to rethrow; if it does not, an empty
                    // seed is used and the PRF still runs.
                    if (DefaultExceptionHandler(E, InternalObjectID))
                        throw;
                    else
                        bts2 = EmptyArray();
                }
            }

            // Server and client labels differ, so each side's Finished value can be told apart
            // from the other's.
            if (EndPoint == TSBEndPoint.epServer)
                LBL = SB_SSL_SERVER_FINISHED;
            else
                LBL = SB_SSL_CLIENT_FINISHED;

            // The PRF output is cut to 12 bytes; the temporary secret copy and the seed are then
            // released.
            Result = TLS1PRF(HT, LBL, bts2, 12);
            ReleaseArray(ref HT);
            ReleaseArray(ref bts2);
            ReleaseArray(ref LBL);
            return Result;
        }

        /// <summary>
        /// Returns the handshake hash that a client's CertificateVerify signature is checked
        /// against. It uses the same MD5-plus-SHA-1 layout as the Finished seed, and no PRF is
        /// applied.
        /// </summary>
        protected internal byte[] TLS1CalculateClientVerify(int HashAlgorithm) {
            byte[] Result = null;
            byte[] Buf = null;

            // The 36-byte concatenation comes from clones, so the live handshake hashes are not
            // finalized.
            if (FVersion != 16) {
                SetLength(ref Result, 36);
                using (TElHashFunction hf = FHandshakeMD5.Clone()) {
                    Buf = hf.Finish();
                    SBMove(Buf, 0, Result, 0, 16);
                    ReleaseArray(ref Buf);
                }

                using (TElHashFunction hf = FHandshakeSHA1.Clone()) {
                    Buf = hf.Finish();
                    SBMove(Buf, 0, Result, 16, 20);
                    ReleaseArray(ref Buf);
                }
            }
            else {
                // For FVersion 16, the caller chooses the hash algorithm, normally the one named
                // in the client's signature; the full handshake buffer is hashed.
                using (TElHashFunction hf = new TElHashFunction(HashAlgorithm)) {
                    hf.Update(FHandshakeBuffer, 0, (FHandshakeBuffer != null ? FHandshakeBuffer.Length : 0));
                    Result = hf.Finish();
                }
            }
            return Result;
        }

        /// <summary>
        /// Decrypts one incoming record in place starting at StartIndex and returns false only when
        /// AEAD decryption fails. On success, Size is updated for the AEAD modes; for block and
        /// stream ciphers, Size is left as is, so padding and MAC are still attached.
        /// </summary>
        protected internal bool TLS1Decrypt(byte ContentType, ref byte[] Buffer, int StartIndex, ref int Size, bool UsePrevCrypto, int DTLSEpoch, long DTLSSeqNum) {
            int IVSize;
            TElSymmetricCrypto Cipher;
            byte[] AAD = null;
            byte[] Nonce = null;
            byte[] Tag = null;
            int RecordLen;
            int Result = 1;

            try {
                SetLength(ref AAD, 0);
                SetLength(ref Nonce, 0);
                Result = 1;
                if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
                {
                    Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Decrypt", "Buffer: ");
                    Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Decrypt", Buffer, 0, Size);
                }

                // UsePrevCrypto selects the previous epoch's cipher and IV size, for records still
                // protected by keys that were in use before a key change.
                if (UsePrevCrypto) {
                    IVSize = FTLS1SecureParams.PrevCipherSuite.IVSize;
                    Cipher = FPrevInputCrypto;
                }
                else {
                    IVSize = FTLS1SecureParams.CipherSuite.IVSize;
                    Cipher = FInputCrypto;
                }

                // With no cipher installed, the record is left untouched and true is returned.
                if (Cipher == null) {
                    return Result == 1;
                }

                if ((Cipher != null) && Cipher.Mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305) {
                    // A ChaCha20-Poly1305 record shorter than the 16-byte tag is returned
                    // unchanged with a true result.
                    if (Size < 16) {
                        return Result == 1;
                    }
                    // The nonce is built from FTLS1LastPacketEpoch and the sequence number, and
                    // the AAD from DTLSEpoch; the AAD length is the ciphertext length without the
                    // tag.
                    Nonce = TLS1BuildChaChaNonce(TSBEndPoint.epClient, FTLS1LastPacketEpoch, DTLSSeqNum);
                    AAD = TLS1GenerateAEADAdditionalData(TSBEndPoint.epClient, ContentType, Size - 16, DTLSEpoch, DTLSSeqNum);

                    Cipher.TagSize = 16;
                    Cipher.Nonce = Nonce;
                    (Cipher as TElAEADChaCha20Poly1305SymmetricCrypto).AAD = AAD;
                    int DataLen = Size - 16;
                    SetLength(ref Tag, 16);

                    // The last 16 bytes of the record are the Poly1305 tag; they are copied out
                    // and handed to the cipher for checking.
                    SBMove(Buffer, StartIndex + DataLen, Tag, 0, (Tag != null ? Tag.Length : 0));
                    (Cipher as TElAEADChaCha20Poly1305SymmetricCrypto).Tag = Tag;
                    (Cipher as TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = TSBPoly1305Mode.pmDefault;
                    

                    RecordLen = DataLen;
                    try {
                        // The plaintext goes to FDecBuffer and is copied back over the record
                        // start; for example, a 116-byte record yields 100 bytes of plaintext.
                        Cipher.DecryptUpdate(Buffer, StartIndex, DataLen, ref FDecBuffer, 0, ref RecordLen);
                        SBMove(FDecBuffer, 0, Buffer, StartIndex, RecordLen);
                        Size = RecordLen;
                    }
                    catch (Exception E) {
                        if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
                            Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Decrypt", E);
                        // A failed tag check or a failed decryption ends up here; Size takes the
                        // length reported so far and the method returns false.
                        Size = RecordLen;
                        Result = 0;
                    }
                } else if ((Cipher == null) || (Cipher.Mode != TSBSymmetricCryptoMode.cmGCM)) {
                    RecordLen = Size + IVSize;
                    Cipher.DecryptUpdate(Buffer, StartIndex, Size, ref FDecBuffer, 0, ref RecordLen);
                    SBMove(FDecBuffer, 0, Buffer, StartIndex, RecordLen);
                    if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone)) {
                        Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Decrypt", Buffer, StartIndex, RecordLen);
                    }
                }
                else {
                    // A GCM record shorter than its 8-byte explicit nonce is returned unchanged
                    // with a true result.
                    if (Size < 8) {
                        return Result == 1;
                    }
                    // The 8 explicit nonce bytes at the record start are combined into the full
                    // nonce; the AAD length is Size less 8 nonce bytes and 16 tag bytes.
                    Nonce = TLS1BuildRemoteAEADNonce(Buffer, (int)StartIndex, 8);
                    AAD = TLS1GenerateAEADAdditionalData(TSBEndPoint.epClient, ContentType, Size - 8 - 16, DTLSEpoch, DTLSSeqNum);
                    
                    Cipher.TagSize = 16;
                    Cipher.Nonce = Nonce;

                    RecordLen = 0;
                    Cipher.DecryptAEAD(AAD, 0, (AAD != null ? AAD.Length : 0), Buffer, StartIndex + 8, Size - 8, ref Tag, 0, ref RecordLen);
                    Cipher.DecryptAEAD(AAD, 0, (AAD != null ? AAD.Length : 0), Buffer, StartIndex + 8, Size - 8, ref FDecBuffer, 0, ref RecordLen);

                    // A negative RecordLen from DecryptAEAD marks an authentication or decryption
                    // failure; otherwise the plaintext is moved to StartIndex and Size shrinks to
                    // it.
                    if (RecordLen >= 0) {
                        SBMove(FDecBuffer, 0, Buffer, StartIndex, RecordLen);
                        Size = RecordLen;
                    }
                    else {
                        Result = 0;
                    }
                }
                return Result == 1;
            }
            finally {
                // The finally block runs on every return path, including the early returns above.
                ReleaseArray(ref AAD); Nonce = null;
            }
        }

        /// <summary>
        /// Encrypts one outgoing record into EncBuffer at EncStartIndex and sets EncSize to the
        /// bytes written. AEAD modes authenticate the content themselves, while block and stream
        /// modes encrypt content, the caller's MAC and padding one after another.
        /// </summary>
        protected internal void TLS1Encrypt(byte ContentType, byte[] Buffer, int StartIndex, int Size, byte[] MAC, ref byte[] EncBuffer, int EncStartIndex, ref int EncSize, bool UsePrevCrypto, int Epoch) {
            int PaddingSize, res, MACSize, PrefixSize;
            byte[] Padding = null;
            byte[] Prefix = null;

            byte[] Nonce = null;
            byte[] NonceData = null;
            byte[] AAD = null;
            byte[] Tag = null;

            SetLength(ref Nonce, 0);
            SetLength(ref NonceData, 0);
            SetLength(ref AAD, 0);

            // A null MAC counts as zero length, as it does for the AEAD paths, which ignore MAC.
            MACSize = (MAC != null ? MAC.Length : 0);

            if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone)) {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Encrypt", "Input: ");
                Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Encrypt", Buffer, 0, Size);
                Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Encrypt", MAC, 0, MACSize);
            }

            TElSymmetricCrypto Cipher;
            if (UsePrevCrypto)
                Cipher = FPrevOutputCrypto;
            else
                Cipher = FOutputCrypto;

            // ChaCha20-Poly1305: the nonce and AAD come from Epoch with sequence argument 0, and
            // the AAD covers the plaintext length Size.
            if (Cipher.Mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305) {
                res = Size;
                Nonce = TLS1BuildChaChaNonce(TSBEndPoint.epServer, Epoch, 0);
                AAD = TLS1GenerateAEADAdditionalData(TSBEndPoint.epServer, ContentType, Size, Epoch, 0);

                Cipher.TagSize = 16;
                Cipher.Nonce = Nonce;
                (Cipher as TElAEADChaCha20Poly1305SymmetricCrypto).AAD = AAD;
                (Cipher as TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = TSBPoly1305Mode.pmDefault;

                Cipher.EncryptUpdate(Buffer, StartIndex, Size, ref FDecBuffer, 0, ref res);
                SBMove(FDecBuffer, 0, EncBuffer, EncStartIndex, res);

                // The 16-byte tag is copied from the cipher and placed right after the ciphertext,
                // so EncSize is the ciphertext length plus 16.
                SetLength(ref Tag, Cipher.TagSize);
                for (int j = 0; j <= Cipher.TagSize - 1; ++j) {
                    Tag[j] = (Cipher as TElAEADChaCha20Poly1305SymmetricCrypto).Tag[j];
                }
                
                SBMove(Tag, 0, EncBuffer, EncStartIndex + res, Cipher.TagSize);
                EncSize = res + Cipher.TagSize;
            } else if (Cipher.Mode != TSBSymmetricCryptoMode.cmGCM) {
                // Stream ciphers need no padding or prefix block; the MAC is encrypted right after
                // the content.
                if (Cipher.IsStreamCipher) {
                    PaddingSize = 0;
                    PrefixSize = 0;
                }
                else {
                    // For FVersion 8 or 16, one random block is encrypted before the content; the
                    // peer decrypts it and throws it away, which randomizes the chain.
                    switch(FVersion) {
                        case 8:
                        case 16:
                            PrefixSize = Cipher.BlockSize;
                            break;
                        default:
                            PrefixSize = 0;
                            break;
                    }
                    // Padding always adds at least one byte. With block 16, Size 100, MAC 20 and
                    // prefix 16, the sum is 136, 136 mod 16 is 8, so PaddingSize is 8; a sum
                    // already aligned gets a full 16-byte block.
                    PaddingSize = Cipher.BlockSize - ((Size + MACSize + PrefixSize) % Cipher.BlockSize);
                }

                // This first value is replaced by TempEncSize once the pieces are written.
                EncSize = Size + MACSize + PaddingSize + PrefixSize + Cipher.BlockSize;
                SetLength(ref Prefix, PrefixSize);
                RandomModule.SBRndGenerate(Prefix, 0, PrefixSize);

                SetLength(ref Padding, PaddingSize);

                // Each padding byte holds PaddingSize minus 1, so the last byte tells the reader
                // how many padding bytes come before it.
                for (int j = 0; j <= PaddingSize - 1; ++j) {
                    Padding[j] = (byte)(PaddingSize - 1);
                }

                // Prefix, content, MAC and padding are fed to the same cipher in order. Before
                // each call, res is seeded with the input plus one block as room; after the call
                // it holds the bytes written, which TempEncSize adds up to place the next piece.
                int TempEncSize = 0;
                if (PrefixSize > 0) {
                    res = PrefixSize + Cipher.BlockSize;
                    Cipher.EncryptUpdate(Prefix, 0, PrefixSize, ref EncBuffer, EncStartIndex, ref res);
                    TempEncSize += res;
                }

                res = Size + Cipher.BlockSize;
                Cipher.EncryptUpdate(Buffer, StartIndex, Size, ref EncBuffer, EncStartIndex + TempEncSize, ref res);
                TempEncSize += res;

                res = MACSize + FOutputCrypto.BlockSize;
                Cipher.EncryptUpdate(MAC, 0, MACSize, ref EncBuffer, EncStartIndex + TempEncSize, ref res);
                TempEncSize += res;

                if (PaddingSize > 0) {
                    res = PaddingSize + Cipher.BlockSize;
                    Cipher.EncryptUpdate(Padding, 0, PaddingSize, ref EncBuffer, EncStartIndex + TempEncSize, ref res);
                    TempEncSize += res;
                }

                EncSize = TempEncSize;
                if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone)) {
                    Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1Encrypt", EncBuffer, EncStartIndex, EncSize);
                }
            }
            else {
                // GCM: TLS1GenerateAEADNonce returns the full nonce and fills NonceData with the
                // explicit part, which is written in clear at the start of the output.
                Nonce = TLS1GenerateAEADNonce(ref NonceData);
                Cipher.TagSize = 16;
                Cipher.Nonce = Nonce;
                // EncSize goes in as 15360 and holds the written length after EncryptAEAD.
                EncSize = 15360;
                AAD = TLS1GenerateAEADAdditionalData(TSBEndPoint.epServer, ContentType, Size, Epoch, 0);
                SBMove(NonceData, 0, EncBuffer, EncStartIndex, (NonceData != null ? NonceData.Length : 0));
                
                
                // The ciphertext and tag follow the explicit nonce bytes; the AAD covers the
                // plaintext length Size.
                Cipher.EncryptAEAD(AAD, 0, (AAD != null ? AAD.Length : 0), Buffer, StartIndex, Size, ref EncBuffer, EncStartIndex + (NonceData != null ? NonceData.Length : 0), ref EncSize);
                // The explicit nonce bytes are added back, so EncSize counts the whole record
                // body.
                EncSize = EncSize + (NonceData != null ? NonceData.Length : 0);
            }

            ReleaseArray(ref Padding);
            ReleaseArray(ref Prefix);
            ReleaseArray(ref NonceData);
            ReleaseArray(ref AAD);
            Nonce = null;
        }

        /// <summary>
        /// Checks the MAC of a record that TLS1Decrypt has already decrypted, computing it over the
        /// content before the MAC and padding. When the lengths make no sense, a MAC is still
        /// computed over a clamped length and a comparison still runs before false is returned.
        /// </summary>
        protected internal bool TLS1VerifyMAC(byte[] Buffer, int StartIndex, int Size, byte ContentType, int DTLSEpoch, long DTLSSeqNum) {
            int PaddingSize, ExpectedMACSize, RealSize;
            byte[] TestMAC = null;
            TSBDigestAlgorithm MACAlgorithm;
            TSBEncryptAlgorithm EncryptAlgorithm;
            int HashSize;
            bool Result = false;

            if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1VerifyMAC", "Start");
            }

            // During a renegotiating handshake, records are checked against the previous suite's
            // MAC settings.
            if (FSecureHandshake) {
                MACAlgorithm = FTLS1SecureParams.PrevCipherSuite.DigestAlgorithm;
                EncryptAlgorithm = FTLS1SecureParams.PrevCipherSuite.EncryptAlgorithm;
                HashSize = FTLS1SecureParams.PrevCipherSuite.RealHashSize;
            }
            else {
                MACAlgorithm = FTLS1SecureParams.CipherSuite.DigestAlgorithm;
                EncryptAlgorithm = FTLS1SecureParams.CipherSuite.EncryptAlgorithm;
                HashSize = FTLS1SecureParams.CipherSuite.RealHashSize;
            }

            SetLength(ref TestMAC, 64);
            // For block ciphers, the last plaintext byte gives the padding length. RC4 and NULL
            // encryption get -1, so that PaddingSize + 1 removes nothing.
            if ((EncryptAlgorithm != TSBEncryptAlgorithm.eaRC4) && (EncryptAlgorithm != TSBEncryptAlgorithm.eaNULL)) {
                if (Size > 0)
                    PaddingSize = (int)(Buffer[StartIndex + Size - 1]);
                else
                    PaddingSize = 0;
            }
            else
                PaddingSize = -1;

            // With SHA-1 (20 bytes), Size 64 and a last byte of 11, the MAC sits at StartIndex +
            // 32 and covers the first 32 bytes.
            ExpectedMACSize = HashSize;
            if (MACAlgorithm == TSBDigestAlgorithm.daMD5) {
                // RealSize goes in as the room in TestMAC and comes back as the MAC length
                // produced, which must equal the suite's hash size.
                RealSize = 20;

                // This branch checks the lengths against 16 bytes, the MD5 MAC size, rather than
                // against ExpectedMACSize.
                if (((Size - 16 - (PaddingSize + 1)) < 0)) {
                    TLS1CalculateMAC(Buffer, (int)StartIndex, (int)(Max((Size - ExpectedMACSize), 0)), ContentType, TSBEndPoint.epClient, ref TestMAC, ref RealSize, DTLSEpoch, DTLSSeqNum);
                    CompareMem(TestMAC, 0, TestMAC, 0, ExpectedMACSize);  // to imitate operations
                    Result = false;
                }
                else {
                    TLS1CalculateMAC(Buffer, (int)StartIndex, (Size - ExpectedMACSize - (PaddingSize + 1)), ContentType, TSBEndPoint.epClient, ref TestMAC, ref RealSize, DTLSEpoch, DTLSSeqNum);
                    Result = ((RealSize == ExpectedMACSize) && CompareMem(TestMAC, 0, Buffer, (StartIndex + Size - ExpectedMACSize - (PaddingSize + 1)), ExpectedMACSize));
                }
            }
            else if (MACAlgorithm != TSBDigestAlgorithm.daNULL) {
                RealSize = 64;

                // The MAC-start offset must be non-negative and no larger than the buffer, or the
                // record is rejected.
                if ((Size - ExpectedMACSize - (PaddingSize + 1) >= 0) && ((Size - ExpectedMACSize - (PaddingSize + 1) <= (Buffer != null ? Buffer.Length : 0)))) {
                    TLS1CalculateMAC(Buffer, (int)StartIndex, (Size - ExpectedMACSize - (PaddingSize + 1)), ContentType, TSBEndPoint.epClient, ref TestMAC, ref RealSize, DTLSEpoch, DTLSSeqNum);
                    Result = ((RealSize == ExpectedMACSize) && CompareMem(TestMAC, 0, Buffer, (StartIndex + Size - ExpectedMACSize - (PaddingSize + 1)), ExpectedMACSize));
                }
                else {
                    // The MAC is computed over Size minus the MAC length, floored at zero, so a
                    // rejected record still costs the work of a MAC.
                    TLS1CalculateMAC(Buffer, (int)StartIndex, (int)(Max((Size - ExpectedMACSize), 0)), ContentType, TSBEndPoint.epClient, ref TestMAC, ref RealSize, DTLSEpoch, DTLSSeqNum);
                    CompareMem(TestMAC, 0, TestMAC, 0, ExpectedMACSize);  // to imitate operations
                    Result = false;
                }
            }
            else
                Result = true;

            ReleaseArray(ref TestMAC);

            return Result;
        }

        /// <summary>
        /// Builds a cipher suite description from its suite code by searching TLS1Suites; all other
        /// fields come from the same position in the parallel tables.
        /// </summary>
        protected internal TSSLCipherSuite TLS1GetCipherSuite(int Index) {
            TSSLCipherSuite Result = new TSSLCipherSuite();
            int j = 0;

            // Entries 0 to 237 are scanned; when no code matches, j stays 0 and the description of
            // entry 0 is returned under the requested Index.
            for (int i = 0; i <= 237; ++i) {
                if (TLS1Suites[i] == Index) {
                    j = i; break;
                }
            }

            Result.Index = (short)Index;
            Result.first = TLS1SuitesFirsts[j];
            Result.second = TLS1SuitesSeconds[j];
            Result.third = 0;
            Result.Exportable = TLS1SuitesExportables[j];
            Result.EncryptAlgorithm = TLS1SuitesEncryptions[j];
            Result.DigestAlgorithm = TLS1SuitesDigests[j];
            Result.KeyExchangeAlgorithm = TLS1SuitesExchanges[j];
            Result.HashSize = (byte)TLS1SuitesHashSizes[j];
            Result.RealHashSize = Result.HashSize;
            Result.KeySize = (byte)TLS1SuitesKeySizes[j];
            Result.IVSize = (byte)TLS1SuitesIVSizes[j];
            // BlockSize is filled from the IV size table, the same value as IVSize.
            Result.BlockSize = (byte)TLS1SuitesIVSizes[j];
            Result.SignatureAlgorithm = TLS1SuitesSignatures[j];
            Result.PRFHashAlgorithm = TLS1SuitesPRFs[j];
            // AEADCipher is true only for the GCM, ChaCha20-Poly1305 and CCM algorithms listed.
            Result.AEADCipher = Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES256GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaCamellia128GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaCamellia256GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaChaCha20Poly1305
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8;

            // Key exchange bits, public key bits and group are left at zero.
            Result.KeyExchangeBits = 0;
            Result.PublicKeyBits = 0;
            Result.KeyExchangeGroup = 0;

            return Result;
        }

        /// <summary>
        /// Same lookup as the overload above, but it matches on the two suite code bytes as they
        /// appear on the wire.
        /// </summary>
        protected internal TSSLCipherSuite TLS1GetCipherSuite(int Byte1, int Byte2) {
            TSSLCipherSuite Result = new TSSLCipherSuite();
            int j = 0;

            for (int i = 0; i <= 237; ++i) {
                if ((TLS1SuitesFirsts[i] == Byte1) && (TLS1SuitesSeconds[i] == Byte2)) {
                    j = i; break;
                }
            }

            // Index here is the table position j rather than a suite code; with no match it is 0.
            Result.Index = (short)j;
            Result.first = TLS1SuitesFirsts[j];
            Result.second = TLS1SuitesSeconds[j];
            Result.third = 0;
            Result.Exportable = TLS1SuitesExportables[j];
            Result.EncryptAlgorithm = TLS1SuitesEncryptions[j];
            Result.DigestAlgorithm = TLS1SuitesDigests[j];
            Result.KeyExchangeAlgorithm = TLS1SuitesExchanges[j];
            Result.HashSize = (byte)TLS1SuitesHashSizes[j];
            Result.RealHashSize = Result.HashSize;
            Result.KeySize = (byte)TLS1SuitesKeySizes[j];
            Result.IVSize = (byte)TLS1SuitesIVSizes[j];
            Result.BlockSize = (byte)TLS1SuitesIVSizes[j];
            Result.SignatureAlgorithm = TLS1SuitesSignatures[j];
            Result.PRFHashAlgorithm = TLS1SuitesPRFs[j];
            Result.AEADCipher = 
                Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES256GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaCamellia128GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaCamellia256GCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaChaCha20Poly1305
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM
                || Result.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128CCM8;

            Result.KeyExchangeBits = 0;
            Result.PublicKeyBits = 0;
            Result.KeyExchangeGroup = 0;

            return Result;
        }

    }
}

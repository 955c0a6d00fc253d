/*
 * Builds and sends the server's own handshake messages for TLS and DTLS. These include
 * ServerHelloDone, ChangeCipherSpec, Finished, HelloRequest, alerts, NewSessionTicket and the TLS
 * 1.3 ServerHello, EncryptedExtensions and CertificateRequest. It also derives the 48-byte master
 * secret and builds the record-layer ciphers from the negotiated cipher suite. Every method reads
 * and writes the shared connection state in FTLS1SecureParams, the sequence numbers and the server
 * state. The TLS 1.3 senders also reuse FOutBuffer as a scratch area before passing it to
 * TLS1SendOnHandshakeLayer. Finished is where an initial handshake ends: the session is stored,
 * connection info is filled in and DoOpenConnection is raised.
 */
using System;
using SBConstants;
using SBUtils;
using SBSSLCommon;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBStrUtils;
using SBSessionPool;
using SBHashFunction;
using SBZlib;
using SBCryptoProv;
using SBDumper;

namespace SBSSLServer
{
    
    public partial class TElSSLServer : TElSSLClass
    {
        /// <summary>
        /// Sends a ServerHelloDone handshake message, which has an empty body, telling the client
        /// the server's hello phase is over.
        /// </summary>
        protected internal void TLS1SendServerHelloDone()
        {
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerHelloDone", "Start");
                };
                // Handshake type 14 is ServerHelloDone; a zero-length payload is what the protocol
                // expects.
                this.TLS1SendOnHandshakeLayer(14, SBUtils.__Global.EmptyArray(), 0, 0);
            }
        }

        
        /// <summary>
        /// Sends the single-byte ChangeCipherSpec record. How it is sent depends on DTLS and on
        /// whether an earlier secure handshake already protects the records.
        /// </summary>
        protected internal void TLS1SendServerChangeCipherSpec()
        {
            byte[]  v = null;
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerChangeCipherSpec", "Start");
                };
            };
            // In stream TLS the ChangeCipherSpec goes straight out as a record of content type 20,
            // not through the handshake layer.
            if (!( FUseDTLS ))
            {
                if (!( FSecureHandshake ))
                {
                    // In a first handshake the record is sent unencrypted. The server sequence
                    // number is set to -1 first and then left as the record layer changes it.
                    FServerSeqNum = -1;
                    this.TLS1SendOnRecordLayer( 20, SBBufferUtils.__Global.GetByteArrayFromByte( (byte)1), 0, 1, 0);
                    return;
                }
                else
                {
                    // If FSecureHandshake is set, the old keys still protect this record. Both
                    // sequence numbers are reset to 0 only after it is sent, so the new keys start
                    // counting from zero.
                    this.TLS1SendEncrypted( (byte)20, SBBufferUtils.__Global.GetByteArrayFromByte( (byte)1), 0, 1, 0);
                    FClientSeqNum = 0;
                    FServerSeqNum = 0;
                    return;
                };
            }
            else
            {
                // Option bit 2 decides the DTLS payload: three bytes (1, 0, 0) when set, otherwise
                // the single byte 1.
                if ((  2 & this.Options ) == 2)
                {
                    SBUtils.__Global.SetLength(ref v, 3);
                    v[ 0] = 1;
                    v[ 1] = 0 ;
                    v[ 2] = 0 ;
                }
                else
                {
                    SBUtils.__Global.SetLength(ref v, 1);
                    v[ 0] = 1;
                };
                // DTLS does not send the message directly but schedules it, so it can go out
                // together with the rest of the DTLS flight.
                this.DTLSScheduleChangeCipherSpecMessage(v, 0, ( v != null ? ((System.Array) v).Length : 0));
                SBUtils.__Global.ReleaseArray(ref v);
                return;
            };
        }

        
        /// <summary>
        /// Sends the server Finished message. On a first handshake (no renegotiation) it also
        /// enforces the client-certificate rule, records the session and opens the connection.
        /// </summary>
        protected internal void TLS1SendServerFinished()
        {
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerFinished", "Start");
                };
            };
            // The full finished digest is kept in FLastServerVerify, but at most 12 bytes go on
            // the wire. For example, a 36-byte digest is cut to 12, while a 12-byte digest is sent
            // whole.
            byte[] v = this.TLS1CalculateFinishedDigest( TSBEndPoint.epServer);
            FLastServerVerify = SBBufferUtils.__Global.CloneArray( v);
            var i = ( v != null ? ((System.Array) v).Length : 0);
            this.TLS1SendOnHandshakeLayer(20, v, 0, (Int32) SBUtils.__Global.Min( i, 12));
            SBUtils.__Global.ReleaseArray(ref v);
            // The DTLS handshake message sequence restarts at 0 once Finished is sent.
            FDTLSHandshakeMessageSeq =  0;
            // Everything below runs only on the first handshake; plain and stateless
            // renegotiations stop after sending Finished.
            if (  !( FRenegotiating || FStatelessRenegotiating ))
            {
                // When a certificate is required but none arrived, the connection is failed with a
                // handshake_failure error after Finished has gone out. No session is stored and
                // DoOpenConnection is never raised.
                if (this.ClientAuthentication && this.AuthenticationLevel == TSBAuthenticationLevel.alRequireCert && !FClientCertReceived)
                {
                    this.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adHandshakeFailure), true, false);
                    this.DoCloseConnection( SBUtils.TSBCloseReason.crError);
                    FError =  true;
                    return;
                };
                System.Object obj = null;
                {
                    Boolean StorageCallerManaged =  false;
                    // The session-created handler may attach an object to the session and ask for
                    // caller-managed storage. That request needs a session pool, so asking for it
                    // with no pool raises EElSecureServerError.
                    if (FOnSessionCreated != null)
                    {
                        FOnSessionCreated(this, FTLS1SecureParams.SessionID, ref obj, ref StorageCallerManaged);
                        if (StorageCallerManaged && FSessionPool == null)
                        {
                            throw (new SBSSLCommon.EElSecureServerError("Session pool is not available, can\'t store session information"));
                        };
                    };
                    // Without a pool the session is simply not kept, and the object from the
                    // handler is dropped.
                    if (FSessionPool != null)
                    {
                        FSessionPool.Add( this, (Int32) ( TSBSessionType.sessSSL), FTLS1SecureParams.MasterSecret, FTLS1SecureParams.SessionID, FClientCertReceived, obj, StorageCallerManaged);
                    };
                };
                Int16 vers;
                // Maps the negotiated version to the value passed to Initialize2. Minor 3 (or 253
                // under DTLS) gives 16, minor 2 (or 255 under DTLS) gives 8, and any other version
                // gives 4.
                if (FSSLVersion.Minor == 3 || ( FSSLVersion.Minor == 253 && FUseDTLS ))
                {
                    vers =  16;
                }
                else
                {
                    if (FSSLVersion.Minor == 2 || ( FSSLVersion.Minor == 255 && FUseDTLS ))
                    {
                        vers =  8;
                    }
                    else
                    {
                        vers =  4;
                    };
                };
                (( TElServerSSLConnectionInfo) FConnectionInfo).Initialize2( vers, __Global.TLS1Suites[ (int) ( FTLS1SecureParams.CipherSuite.Index)], FLastChain, FClientCerts, this.GetSessionID(), FRenegotiating, FECParams.Curve);
                // Fires only after the session is stored and the connection info is filled in, so
                // handlers see complete data.
                this.DoOpenConnection();
            };
        }

        
        /// <summary>
        /// Sends an empty HelloRequest (handshake type 0), asking the client to start a new
        /// handshake.
        /// </summary>
        protected internal void TLS1SendServerHelloRequest()
        {
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerHelloRequest", "Start");
                };
                this.TLS1SendOnHandshakeLayer(0, SBUtils.__Global.EmptyArray(), 0, 0);
            }
        }

        
        /// <summary>
        /// Sends a two-byte alert record of content type 21, holding the level and then the
        /// description. Both are cut to their low byte.
        /// </summary>
        protected internal void TLS1SendServerAlert(Int32 AlertLevel, Int32 AlertDescription)
        {
            byte[] v = null;
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerAlert", "Input: " + SBStrUtils.__Global.IntToStr( AlertLevel) + ", " + SBStrUtils.__Global.IntToStr( AlertDescription));
                };
            };
            SBUtils.__Global.SetLength(ref v, 2);
            v[ 0] = (byte) AlertLevel;
            v[ 1] = (byte) AlertDescription ;
            // When FVersion is 32, the alert is encrypted unless no ClientHello has been handled
            // yet or only the ClientHello has arrived. For any other FVersion, it is encrypted
            // only during application data transfer or once FSecureHandshake is set. In every
            // other case it goes out in plaintext on the current server epoch.
            if (FVersion == 32 ? !( FServerState == TSBServerState.ssBeforeNegotiation || FServerState == TSBServerState.ssClientHelloReceived ) : FServerState == TSBServerState.ssApplicationDataTransfer || FSecureHandshake)
            {
                if (FVersion == 32)
                {
                    this.TLS13SendEncrypted(21, v, 0, 2);
                }
                else
                {
                    this.TLS1SendEncrypted( (byte)21, v, 0, 2, FTLS1ServerEpoch);
                };
            }
            else
            {
                this.TLS1SendOnRecordLayer(21, v, 0, 2, FTLS1ServerEpoch);
            };
        }

        
        /// <summary>
        /// Builds a self-contained session ticket, protects it with HMAC-SHA1 and AES-128-CBC using
        /// the pool's stateless keys, and sends it as a NewSessionTicket message (type 4).
        /// FSessionPool must be set, because both keys are read from it.
        /// </summary>
        protected internal void TLS1SendNewSessionTicket()
        {
            byte[]  buf = null;
            byte[]  hmac = null;
            byte[]  msg = null;
            byte[]  enc = null;
            byte[]  certEnc = null;
            byte[]  iv = null;
            Int32 NowAsUnixTime = 0;
            Int32 enclen= 0, i= 0, encsz= 0, total= 0, fieldLocation= 0;
            var hashFunction1 = ((TElHashFunction) null);
            var hashKeyMaterial1 = ((TElHMACKeyMaterial) null);
            var aesSymmetricCrypto1 = ((TElAESSymmetricCrypto) null);
            var symmetricKeyMaterial1 = ((TElSymmetricKeyMaterial) null);
            object obj = null;
            // The plaintext starts with a random-length block of random bytes. Its length is kept
            // in a single leading byte so a reader can skip it, and it gives tickets for the same
            // session different sizes.
            enclen = (int) ( SBRandom.__Global.SBRndGenerate( 128) );
            SBUtils.__Global.SetLength(ref msg, enclen + 1);
            msg[ 0] = (byte) enclen;
            SBRandom.__Global.SBRndGenerate(msg, 1, enclen);
            total = enclen + 1;
            // session data
            SBUtils.__Global.SetLength(ref msg, total + 5);
            // Five bytes follow: protocol major and minor version, the two cipher-suite bytes, and
            // the compression algorithm.
            msg[ total] = FSSLVersion.Major;
            msg[ total + 1] = FSSLVersion.Minor ;
            msg[ total + 2] = FTLS1SecureParams.CipherSuite.first;
            msg[ total + 3] = FTLS1SecureParams.CipherSuite.second;
            msg[ total + 4] = (byte) FCompressionAlgorithm;
            total = total + 5;
            // The master secret is copied as exactly 48 bytes; this assumes MasterSecret holds at
            // least that many.
            SBUtils.__Global.SetLength(ref msg, total + 48);
            SBBufferUtils.__Global.SBMove(FTLS1SecureParams.MasterSecret, 0, msg, total, 48);
            total = total + 48;
            SBUtils.__Global.SetLength(ref msg, total + 1);
            // A one-byte flag tells whether client certificates follow; 0 means none and nothing
            // more is written for them.
            if (FClientCerts.Count == 0)
            {
                msg[ total] = 0;
                total = total + 1;
            }
            else
            {
                msg[ total] = 1;
                total = total + 1;
                SBUtils.__Global.SetLength(ref buf, 0);
                // Each certificate goes into buf as a 3-byte big-endian length followed by its
                // encoding. For example, a 1000-byte certificate gets the prefix 00 03 E8.
                for (Int32 stop_2 = ( FClientCerts.Count) - 1, i1 = 0; i1 <= stop_2; i1++)
                {
                    i = ( buf != null ? ((System.Array) buf).Length : 0);
                    encsz = 0;
                    // The first SaveToBuffer call only learns the size in encsz. certEnc is then
                    // sized to it and the second call writes the data.
                    FClientCerts[i1].SaveToBuffer( ref certEnc, ref encsz);
                    SBUtils.__Global.SetLength(ref buf, i + 3 + encsz);
                    SBUtils.__Global.SetLength(ref certEnc, encsz);
                    FClientCerts[i1].SaveToBuffer( ref certEnc, ref encsz);
                    SBUtils.__Global.SetLength(ref buf, i + 3 + encsz);
                    buf[ i] = (byte) ( ( encsz >> 16 ) & 0xFF );
                    buf[ i + 1] = (byte) ( ( encsz >> 8 ) & 0xFF );
                    buf[ i + 2] = (byte) ( ( encsz ) & 0xFF );
                    SBBufferUtils.__Global.SBMove(certEnc, 0, buf, i + 3, encsz);
                }
                // The whole certificate list is then given its own 3-byte big-endian length in
                // front of it inside msg.
                enclen = ( buf != null ? ((System.Array) buf).Length : 0);
                SBUtils.__Global.SetLength(ref msg, total + 3 + enclen);
                msg[ total] = (byte) ( ( enclen >> 16 ) & 0xFF );
                msg[ total + 1] = (byte) ( ( enclen >> 8 ) & 0xFF );
                msg[ total + 2] = (byte) ( ( enclen ) & 0xFF );
                SBBufferUtils.__Global.SBMove(buf, 0, msg, total + 3, enclen);
                total = total + enclen + 3;
            };
            // Time
            NowAsUnixTime = (int) SBSSLCommon.__Global.GetSecondsCount();
            // The current time in seconds is stored big-endian in 4 bytes, after being cut to a
            // 32-bit integer.
            SBUtils.__Global.SetLength(ref msg, total + 4);
            msg[ total] = (byte) ( ( NowAsUnixTime >> 24 ) & 0xFF );
            msg[ total + 1] = (byte) ( ( NowAsUnixTime >> 16 ) & 0xFF );
            msg[ total + 2] = (byte) ( ( NowAsUnixTime >> 8 ) & 0xFF );
            msg[ total + 3] = (byte) ( ( NowAsUnixTime ) & 0xFF );
            total = total + 4;
            // A second random-length block of random bytes ends the plaintext, again with a
            // one-byte length in front.
            enclen = (int) ( SBRandom.__Global.SBRndGenerate( 128) ) ;
            SBUtils.__Global.SetLength(ref msg, total + enclen + 1);
            msg[ total] = (byte) enclen;
            SBRandom.__Global.SBRndGenerate(msg, total + 1, enclen) ;
            total = total + enclen + 1;
            // Encrypt whole ticket with internal key
            SBUtils.__Global.SetLength(ref FSessionTicket, 32);
            // FSessionTicket starts as 32 random bytes that go unencrypted at the front of the
            // ticket. Its last 16 bytes are used as the CBC IV.
            SBRandom.__Global.SBRndGenerate( FSessionTicket, 0, 32);
            SBUtils.__Global.SetLength(ref iv, 16);
            SBBufferUtils.__Global.SBMove(FSessionTicket, 16, iv, 0, 16);
            // Protect ticket integrity by appending HMAC
            hashKeyMaterial1 = new TElHMACKeyMaterial( (TElCustomCryptoProvider) null) ;
            // The HMAC covers the 32 random leading bytes and then the whole plaintext. Its
            // 20-byte SHA-1 output is appended to the plaintext before encryption, so the MAC is
            // inside the ciphertext.
            try
            {
            hashKeyMaterial1.Key = FSessionPool.StatelessHMACKey ;
            hashFunction1 = new TElHashFunction( SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA1, hashKeyMaterial1);
            try
            {
            hashFunction1.Update( FSessionTicket, 0, ( FSessionTicket != null ? ((System.Array) FSessionTicket).Length : 0));
            hashFunction1.Update(msg, 0, ( msg != null ? ((System.Array) msg).Length : 0));
            hmac = hashFunction1.Finish();
            }
            finally
            {
            obj = hashFunction1;
            SBUtils.__Global.FreeAndNil( ref obj);
            }
            }
            finally
            {
            obj = hashKeyMaterial1;
            SBUtils.__Global.FreeAndNil( ref obj);
            }
            SBUtils.__Global.SetLength(ref msg, total + 20);
            SBBufferUtils.__Global.SBMove(hmac, 0, msg, total, 20);
            symmetricKeyMaterial1 = new TElSymmetricKeyMaterial( (
                TElCustomCryptoProvider) null) ;
            try
            {
            symmetricKeyMaterial1.Key = FSessionPool.StatelessSymmetricKey ;
            symmetricKeyMaterial1.IV = iv ;
            aesSymmetricCrypto1 = new TElAESSymmetricCrypto(
                SBConstants.__Global.SB_ALGORITHM_CNT_AES128,
                TSBSymmetricCryptoMode.cmCBC, 
                (TElCustomCryptoProvider) null) ;
            try
            {
            aesSymmetricCrypto1.KeyMaterial = symmetricKeyMaterial1 ;
            aesSymmetricCrypto1.Padding = TSBSymmetricCipherPadding.cpPKCS5 ;
            encsz =  0;
            // The first Encrypt call, with an empty output, only reports the needed size in encsz.
            // enc is sized to it, and the second call produces the ciphertext with PKCS#5 padding.
            aesSymmetricCrypto1.Encrypt(msg, 0, ( msg != null ? ((System.Array) msg).Length : 0), 
                ref enc, 0, ref encsz) ;
            SBUtils.__Global.SetLength(ref enc, encsz);
            aesSymmetricCrypto1.Encrypt(msg, 0, ( msg != null ? ((System.Array) msg).Length : 0), 
                ref enc, 0, ref encsz) ;
            SBUtils.__Global.SetLength(ref enc, encsz);
            }
            finally
            {
            obj = aesSymmetricCrypto1;
            SBUtils.__Global.FreeAndNil( ref obj);
            }
            }
            finally
            {
            obj = symmetricKeyMaterial1;
            SBUtils.__Global.FreeAndNil( ref obj);
            }
            // The ticket becomes the 32 random leading bytes followed by the ciphertext.
            fieldLocation =  ( FSessionTicket != null ? ((System.Array) FSessionTicket).Length : 0);
            SBUtils.__Global.SetLength(ref FSessionTicket, fieldLocation + encsz);
            SBBufferUtils.__Global.SBMove(enc, 0, FSessionTicket, fieldLocation, encsz);
            // Finally put whole package
            SBUtils.__Global.SetLength(ref buf, ( FSessionTicket != null ? ((System.Array) FSessionTicket).Length : 0) + 6);
            // clear lifetime hint
            buf[ 0] = 0;
            // The body is a 4-byte lifetime hint of zero, then a 2-byte big-endian ticket length,
            // then the ticket. For example, 32 bytes plus 176 bytes of ciphertext gives 208,
            // written as 00 D0.
            buf[ 1] = 0;
            buf[ 2] = 0;
            buf[ 3] = 0;
            // ticket len field
            buf[ 4] = (byte) ( ( ( FSessionTicket != null ? ((System.Array) FSessionTicket).Length : 0) >> 8 ) & 0xFF )  ;
            buf[ 5] = (byte) ( ( ( FSessionTicket != null ? ((System.Array) FSessionTicket).Length : 0) ) & 0xFF );
            SBBufferUtils.__Global.SBMove(FSessionTicket, 0, buf, 6, ( FSessionTicket != null ? ((System.Array) FSessionTicket).Length : 0));
            // FSessionTicket stays set after sending; only the local work buffers are released
            // below.
            this.TLS1SendOnHandshakeLayer(4, buf, 0, ( buf != null ? ((System.Array) buf).Length : 0));
            // clean up
            SBUtils.__Global.ReleaseArray(ref buf);
            SBUtils.__Global.ReleaseArray(ref msg);
            SBUtils.__Global.ReleaseArray(ref enc);
            SBUtils.__Global.ReleaseArray(ref hmac);
            SBUtils.__Global.ReleaseArray(ref iv);
            SBUtils.__Global.ReleaseArray(ref certEnc);
        
        }

        
        /// <summary>
        /// Derives the 48-byte master secret from the pre-master secret into
        /// FTLS1SecureParams.MasterSecret, in place.
        /// </summary>
        protected internal void TLS1CalculateMasterSecret(byte[] PreMasterSecret)
        {
            byte[] PreMasterSecretClone;
            byte[] TempSeed = null;
            byte[] label_ = null;
            object obj = null;
            // A pre-master secret shorter than 8 bytes (or null) is not used. The master secret is
            // filled with random bytes instead, and no error is raised here.
            if (( PreMasterSecret != null ? ((System.Array) PreMasterSecret).Length : 0) < 8)
            {
                SBRandom.__Global.SBRndGenerate(FTLS1SecureParams.MasterSecret, 0, ( FTLS1SecureParams.MasterSecret != null ? ((System.Array) FTLS1SecureParams.MasterSecret).Length : 0));
                return;
            };
            // The extended master secret is used only when both the local and the peer extension
            // are enabled. Its seed is a hash of the handshake messages in
            // FHandshakeBufferToSecret, not the two random values.
            if ((new Boolean[]{FExtensions.ExtendedMasterSecret.Enabled && FPeerExtensions.ExtendedMasterSecret.Enabled}[0] ))
            {
                label_ = (byte[]) SBSSLConstants.__Global.SB_SSL_EXTENDED_MASTER_SECRET;
                // For every FVersion except 16, the seed is the MD5 digest (16 bytes) followed by
                // the SHA-1 digest (20 bytes), 36 bytes in all.
                if (FVersion != 16)
                {
                    TElHashFunction md5HashFunction = null;
                    TElHashFunction sha1HashFunction = null;
                    byte[] md5Digest = null;
                    byte[] sha1Digest = null;
                    try
                    {
                    md5HashFunction = new TElHashFunction( SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (TElCustomCryptoProvider) null);
                    sha1HashFunction = new TElHashFunction( SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (TElCustomCryptoProvider) null);
                    md5HashFunction.Update( FHandshakeBufferToSecret, 0, ( FHandshakeBufferToSecret != null ? ((System.Array) FHandshakeBufferToSecret).Length : 0));
                    sha1HashFunction.Update( FHandshakeBufferToSecret, 0, ( FHandshakeBufferToSecret != null ? ((System.Array) FHandshakeBufferToSecret).Length : 0));
                    md5Digest = md5HashFunction.Finish();
                    sha1Digest = sha1HashFunction.Finish();
                    }
                    finally
                    {
                    obj = md5HashFunction;
                    SBUtils.__Global.FreeAndNil( ref obj);
                    obj = sha1HashFunction;
                    SBUtils.__Global.FreeAndNil( ref obj);
                    }
                    SBUtils.__Global.SetLength(ref TempSeed, 36);
                    SBBufferUtils.__Global.SBMove(md5Digest, 0, TempSeed, 0, 16);
                    SBBufferUtils.__Global.SBMove(sha1Digest, 0, TempSeed, 16, 20);
                }
                else
                {
                    // When FVersion is 16, the seed is a single digest made with the cipher
                    // suite's PRF hash.
                    TElHashFunction hashFunction = null;
                    try
                    {
                    hashFunction = new TElHashFunction((
                        Int32) ( FTLS1SecureParams.CipherSuite.PRFHashAlgorithm), 
                        (TElCustomCryptoProvider) null) ;
                    hashFunction.Update( FHandshakeBufferToSecret, 0, ( FHandshakeBufferToSecret != null ? ((System.Array) FHandshakeBufferToSecret).Length : 0));
                    TempSeed = hashFunction.Finish();
                    }
                    finally
                    {
                    obj = hashFunction;
                    SBUtils.__Global.FreeAndNil( ref obj);
                    }
                };
            }
            else
            {
                // The classic derivation uses client random then server random as the seed, 32
                // bytes each, 64 bytes in all.
                label_ = (byte[]) SBSSLConstants.__Global.SB_SSL_MASTER_SECRET;
                SBUtils.__Global.SetLength(ref TempSeed, 64);
                SBBufferUtils.__Global.SBMove(FTLS1SecureParams.ClientRandom, 0, TempSeed, 0, 32);
                SBBufferUtils.__Global.SBMove(FTLS1SecureParams.ServerRandom, 0, TempSeed, 32, 32);
            };
            // The PRF is given a copy, so the caller's PreMasterSecret array is not passed to it.
            // The copy is released afterwards.
            PreMasterSecretClone = SBBufferUtils.__Global.CloneArray( PreMasterSecret);
            // Only the first 48 bytes of the PRF output are copied, so MasterSecret must already
            // be at least 48 bytes long.
            byte[] result = this.TLS1PRF(PreMasterSecretClone, label_, TempSeed, 48);
            SBBufferUtils.__Global.SBMove(result, 0, FTLS1SecureParams.MasterSecret, 0, 48);
            SBUtils.__Global.ReleaseArray(ref label_);
            SBUtils.__Global.ReleaseArray(ref PreMasterSecretClone);
            SBUtils.__Global.ReleaseArray(ref TempSeed);
            SBUtils.__Global.ReleaseArray(ref result);
        }

        
        /// <summary>
        /// Builds the read (client-write) and write (server-write) ciphers for the negotiated
        /// suite. It replaces the current cryptos, or under DTLS keeps the old ones first. It then
        /// resets compression if zlib was chosen.
        /// </summary>
        protected internal void TLS1InitializeKeys()
        {
            Int32 alg = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
            Int32 prov = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
            TSBSymmetricCryptoMode IntMode = TSBSymmetricCryptoMode.cmDefault;
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1InitializeKeys", "Start");
                };
            };
            // Maps the suite's cipher to an algorithm constant and mode. An unlisted value leaves
            // alg as SB_ALGORITHM_UNKNOWN, and the factory result is checked below.
            switch((int)( FTLS1SecureParams.CipherSuite.EncryptAlgorithm ))
            {
                case (int) SBSSLCommon.TSBEncryptAlgorithm.RC4:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_RC4;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.SEED:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_SEED;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.DES:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_DES;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.ThreeDES:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.idea:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_IDEA;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.RC2:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_RC2;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.aes128:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.aes256:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
                        break;
                    }

                // Both Camellia key sizes share one algorithm constant; the size comes from the
                // key length.
                case (int) SBSSLCommon.TSBEncryptAlgorithm.camellia128:
                case (int) SBSSLCommon.TSBEncryptAlgorithm.camellia256:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.camellia128gcm:
                case (int) SBSSLCommon.TSBEncryptAlgorithm.camellia256gcm:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA;
                        IntMode = TSBSymmetricCryptoMode.cmGCM;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.None:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_IDENTITY;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.aes128gcm:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
                        IntMode = TSBSymmetricCryptoMode.cmGCM;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.aes256gcm:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
                        IntMode = TSBSymmetricCryptoMode.cmGCM;
                        break;
                    }

                case (int) SBSSLCommon.TSBEncryptAlgorithm.chacha20poly1305:
                    {
                        alg = SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20;
                        prov = 0x7316;
                        IntMode = TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
                        break;
                    }

            };
            // With compression algorithm 1, any old zlib contexts are finalized, and new
            // compression (level 9) and decompression contexts are set up.
            if (FCompressionAlgorithm == 1)
            {
                if (FZlibInitialized)
                {
                    this.FinalizeZlib();
                };
                SBZlib.__Global.InitializeCompression( ref FTLS1ZlibOutputCtx, 9);
                SBZlib.__Global.InitializeDecompression(ref FTLS1ZlibInputCtx);
                FZlibInitialized =  true;
            };
            // DTLS keeps the current cryptos as the previous ones, so records of the old epoch can
            // still be handled. Stream TLS simply drops the current cryptos.
            if (FUseDTLS)
            {
                this.ResetPrevCryptos();
                this.SaveCryptos();
            }
            else
            {
                this.ResetCryptos();
            };
        // decryptor&encryptor initialization
            try
            {
            // Factory errors that the default handler does not rethrow are swallowed here. They
            // then show up as a null crypto in the check below.
            var symmetricCryptoFactory1 = new TElSymmetricCryptoFactory() ;
            try
            {
            FInputCrypto = symmetricCryptoFactory1.CreateInstance(alg, prov, IntMode);
            FOutputCrypto = symmetricCryptoFactory1.CreateInstance(alg, prov, IntMode) ;
            }
            finally
            {
            object factoryObj = symmetricCryptoFactory1;
            SBUtils.__Global.FreeAndNil( ref factoryObj);
            }
            }
            catch (System.Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                {
                    throw;
                };
            };
            // A missing cipher fails the connection with illegal_parameter and leaves the old
            // cryptos unset.
            if (FInputCrypto == null || FOutputCrypto == null)
            {
                this.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adIllegalParameter), true, false);
                this.DoCloseConnection( SBUtils.TSBCloseReason.crError);
                FError =  true;
                return;
            };
            try
            {

            FInputKeyMaterial = new TElSymmetricKeyMaterial( (TElCustomCryptoProvider) null);
            FInputKeyMaterial.Key = FTLS1SecureParams.ClientWriteKey;
            // AEAD suites get no IV on the key material; only the key is set for them.
            if (!( FTLS1SecureParams.CipherSuite.AEADCipher ))
            {
                FInputKeyMaterial.IV = FTLS1SecureParams.ClientWriteIV;
            };
            FOutputKeyMaterial = new TElSymmetricKeyMaterial( (TElCustomCryptoProvider) null);
            FOutputKeyMaterial.Key = FTLS1SecureParams.ServerWriteKey;
            if (!( FTLS1SecureParams.CipherSuite.AEADCipher ))
            {
                FOutputKeyMaterial.IV = FTLS1SecureParams.ServerWriteIV;
            };
            FInputCrypto.KeyMaterial = FInputKeyMaterial;
            // Both ciphers run with no padding of their own.
            FInputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
            FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
            FOutputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
            FInputCrypto.InitializeDecryption();
            FOutputCrypto.InitializeEncryption();
            // PrevCipherSuite is updated only after both ciphers are set up, so a failure leaves
            // it pointing at the earlier suite.
            FTLS1SecureParams.PrevCipherSuite = FTLS1SecureParams.CipherSuite;
            }
            catch (System.Exception E)
            {
                // Errors the default handler does not rethrow are turned into an illegal_parameter
                // failure and an error close.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                {
                    throw;
                };
                this.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adIllegalParameter), true, false);
                this.DoCloseConnection( SBUtils.TSBCloseReason.crError);
                FError =  true;
            };
        }

        
        /// <summary>
        /// Builds the TLS 1.3 ServerHello in FOutBuffer and sends it, then moves the server state
        /// to ssServerHelloSent.
        /// </summary>
        protected internal void TLS13SendServerHello()
        {
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS13SendServerHello", "Start");
                };
            };
            // The legacy version field is always 3,3; the real version is carried in extensions.
            FOutBuffer[0] = 3;
            FOutBuffer[1] = 3;
            // The 32 server random bytes are stored in the secure params and written into the
            // message at offset 2 at the same time.
            for (Int32 stop_1 = 31, i = 0; i <= stop_1; i++)
            {
                FTLS1SecureParams.ServerRandom[i] = (byte) ( SBRandom.__Global.SBRndGenerate( 255) + 1 );
                FOutBuffer[2 + i] = FTLS1SecureParams.ServerRandom[i];
            }
            var j = 34;
            // At offset 34 comes the length of the session ID, which is echoed byte for byte. For
            // example, a 32-byte ID puts the cipher suite at offset 67.
            FOutBuffer[34] = (byte) ( FTLS1SecureParams.SessionID != null ? ((System.Array) FTLS1SecureParams.SessionID).Length : 0);
            j = j + 1;
            for (Int32 stop_2 = ( FTLS1SecureParams.SessionID != null ? ((System.Array) FTLS1SecureParams.SessionID).Length : 0) - 1, i1 = 0; i1 <= stop_2; i1++)
            {
                FOutBuffer[j] = FTLS1SecureParams.SessionID[i1];
                j = j + 1;
            }
            FOutBuffer[j] = FTLS1SecureParams.CipherSuite.first;
            FOutBuffer[j + 1] = FTLS1SecureParams.CipherSuite.second ;
            j = j + 2;
            // The legacy compression method byte is always 0.
            FOutBuffer[j] = 0;
            j = j + 1;
            this.DoExtensionsPrepared(TSBSSLExtensionDisposition.tedServerHello);
            byte[] tmpExts = this.TLS13WriteExtensions(TSBSSLExtensionDisposition.tedServerHello);
            // An empty extension block is replaced by two zero bytes, the zero length of an empty
            // list, so the message stays well-formed.
            if (( tmpExts != null ? ((System.Array) tmpExts).Length : 0) == 0)
            {
                tmpExts = SBBufferUtils.__Global.GetByteArrayFromBytes((byte) 0, (byte) 0);
            };
            Int32 ExtLength = ( tmpExts != null ? ((System.Array) tmpExts).Length : 0);
            SBBufferUtils.__Global.SBMove(tmpExts, 0, FOutBuffer, j, ExtLength);
            
            this.TLS1SendOnHandshakeLayer(2, 
                FOutBuffer, 0, j + ExtLength) ;
            FServerState = TSBServerState.ssServerHelloSent;
        }

        
        /// <summary>
        /// Sends EncryptedExtensions (handshake type 8). Its body is only the extension block,
        /// written to FOutBuffer at offset 0.
        /// </summary>
        protected internal void TLS13SendEncryptedExtensions()
        {
            var ExtLength = 0;
            byte[] TmpExts = this.TLS13WriteExtensions(TSBSSLExtensionDisposition.tedEncryptedExtensions);
            // As in ServerHello, an empty result becomes a two-byte zero length.
            if (( TmpExts != null ? ((System.Array) TmpExts).Length : 0) == 0)
            {
                ExtLength =  2;
                SBUtils.__Global.SetLength(ref TmpExts, ExtLength);

                TmpExts[ 0] = 0 ;
                TmpExts[ 1] = 0 ;
            };
            ExtLength = ( TmpExts != null ? ((System.Array) TmpExts).Length : 0);
            SBBufferUtils.__Global.SBMove(TmpExts, 0, FOutBuffer, 0, ExtLength);
            this.TLS1SendOnHandshakeLayer(8, FOutBuffer, 0, ExtLength);
        }

        
        /// <summary>
        /// Sends a TLS 1.3 CertificateRequest (type 13) with an empty request context and the
        /// extensions meant for this message.
        /// </summary>
        protected internal void TLS13SendCertificateRequest()
        {
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString( SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS13SendCertificateRequest", "Start");
                };
            };
            // Every supported signature algorithm is turned on before the extensions are written,
            // so the request lists all of them.
            FExtensions.SignatureAlgorithms.EnableAllSupported(true);
            FExtensions.SignatureAlgorithms.Enabled =  true;
            FCertReqCtx = SBUtils.__Global.EmptyArray();
            // The context is empty, so its one-byte length at offset 0 is 0 and the extensions
            // start at offset 1.
            FOutBuffer[0] = (byte) ( FCertReqCtx != null ? ((System.Array) FCertReqCtx).Length : 0);
            this.DoExtensionsPrepared(TSBSSLExtensionDisposition.tedCertificateRequest);
            var UsedLength = 0;
            byte[] tmpExts = this.TLS13WriteExtensions(TSBSSLExtensionDisposition.tedCertificateRequest);
            UsedLength =  ( tmpExts != null ? ((System.Array) tmpExts).Length : 0);
            // Unlike ServerHello, an empty extension result is copied as-is, with no two-byte zero
            // length added.
            SBBufferUtils.__Global.SBMove(tmpExts, 0, FOutBuffer, 1, UsedLength);
            // FCertReqSent is set before sending, so it is already true whatever happens during
            // the send.
            FCertReqSent =  true;
            this.TLS1SendOnHandshakeLayer(13,
                FOutBuffer, 0, UsedLength + 1) ;
        }

        
        /// <summary>
        /// Sends the server Certificate and then CertificateVerify. They must go in this order,
        /// because the verify signature covers the handshake up to and including the certificate.
        /// </summary>
        protected internal void TLS13SendCertificateAndVerify()
        {
            var data = this;
            data.TLS13SendCertificate();
            data.TLS13SendCertificateVerify();
        }
    }
}

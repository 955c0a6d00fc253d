/*
 * Client-side handlers for SSH2 server messages, covering the steps from verifying the
 * key-exchange signature through user authentication. Most handlers read length-prefixed fields
 * from Buffer starting at offset 1, past the message-type byte. On malformed input they report
 * error 6 and close with "Invalid packet", unless DefaultExceptionHandler returns true, in which
 * case the exception is rethrown. The handlers share FSSH2State, FKexHash/FKexKey, the
 * FSSH2EnabledAuthTypes bitmask, FSSH2LastUserauthMethod, FSSH2LastKeyIndex and FSSH2AuthTypesStr.
 * In the usual order, a verified exchange leads to NEWKEYS, then a service request, then a service
 * accept that starts authentication; failure, PK_OK, info-request and password-change replies
 * drive further attempts until success opens the connection.
 */
using System;



 using SBSSHCommon;
using SBConstants;
using SBX509;
using SBUtils;
using SBPublicKeyCrypto;
using SBRSA;
using SBDSA;
using GssApi;
using SBASN1Tree;
using SBHashFunction;
using SBStringList;
using SBRandom;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBCryptoProv;
  
namespace SBSSHClient
{
    /// <summary>
    /// Implements a cross-platform client for the SSH protocol.
    /// </summary>
    public partial class TElSSHClient : TElSSHClass
    {
        /// <summary>
        /// Verifies the server's signature over FKexHash with the host key saved during the
        /// handshake. On success it sends NEWKEYS, and on the first exchange it also fixes the
        /// session ID and derives keys. The key type decides how the signature bytes are reshaped
        /// before VerifyDetached; a bad signature closes the connection with error 103.
        /// </summary>
        protected internal void SSH2ParseKexRSADone(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            
            byte[] PubHostKeyS = null;
            byte[] PubHostKeyData = null;
            byte[] SigType = null;
            byte[] Hash = null;
            byte[] Digest;
            TElPublicKeyMaterial HostKey;
            TElRSAPublicKeyCrypto RSA;
            TElDSAPublicKeyCrypto DSA;
            TElECDSAPublicKeyCrypto ECDSA;
            TElHashFunction HashFunction;
            bool Success = false;
            byte[] R1 = null;
            byte[] R2 = null;

            int SigSize = 0;
            object Obj;

            try
            {
                {    //try-catch
                    try
                    {
                        // The outer length-prefixed string is the whole signature blob; it is
                        // split into its parts below.
                        PubHostKeyS = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
                        try
                        {
                            // Inside the blob, the algorithm name comes first and the raw
                            // signature follows its 4-byte length and name. For example, a 7-byte
                            // name puts the signature's own length prefix at offset 11.
                            SigType = SBSSHUtils.__Global.ReadBuffer(PubHostKeyS, 0, (PubHostKeyS != null) ? PubHostKeyS.Length : 0);
                            Hash = SBSSHUtils.__Global.ReadBuffer(PubHostKeyS, 4 + ((SigType != null) ? SigType.Length : 0), (PubHostKeyS != null) ? PubHostKeyS.Length : 0);
                        }
                        catch (Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                            // If the blob cannot be split this way, the whole blob is treated as
                            // the raw signature.
                            Hash = PubHostKeyS;
                        }

                        /* parsing Host Key */
                        PubHostKeyData = SBSSHUtils.__Global.ReadBuffer(FHandshakeParams.PubHostKey, 0, (FHandshakeParams.PubHostKey != null) ? FHandshakeParams.PubHostKey.Length : 0);
                        // The host key comes from FHandshakeParams.PubHostKey and is interpreted
                        // with the negotiated ServerHostKeyAlgorithm, not taken from this packet.
                        HostKey = PublicKeyToKeyMaterial(PubHostKeyData, FSSH2Params.ServerHostKeyAlgorithm, false, ref Success);

                        if (HostKey is TElRSAKeyMaterial)
                        {
                            RSA = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
                            try
                            {
                                RSA.KeyMaterial = HostKey;
                                RSA.InputIsHash = false;
                                // For RSA the signature bytes are used unchanged, and InputIsHash
                                // is false, so the verifier receives FKexHash itself as the
                                // message.
                                Success = RSA.VerifyDetached(FKexHash, 0, (FKexHash != null) ? FKexHash.Length : 0, Hash, 0, (Hash != null) ? Hash.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
                            }
                            finally
                            {
                                Obj = RSA;
                                SBUtils.__Global.FreeAndNil(ref Obj);
                            }
                        }
                        else if (HostKey is TElDSAKeyMaterial)
                        {
                            // The DSA signature is treated as two fixed 20-byte halves: bytes 0–19
                            // go to R1 and bytes 20–39 to R2. These are re-encoded into the form
                            // VerifyDetached takes.
                            R1 = SBBufferUtils.__Global.CloneArray(Hash, 0, 20);
                            R2 = SBBufferUtils.__Global.CloneArray(Hash, 20, 20);
                            DSA = new TElDSAPublicKeyCrypto(FCryptoProviderManager, null);
                            try
                            {
                                SigSize = 0;
                                // EncodeSignature is called twice with the same R1/R2. Hash is
                                // resized to the SigSize left by the first call, the second call
                                // writes into that buffer, and the buffer is trimmed to the final
                                // SigSize.
                                DSA.EncodeSignature(R1, 0, (R1 != null) ? R1.Length : 0, R2, 0, (R2 != null) ? R2.Length : 0, ref Hash, 0, ref SigSize);
                                SBUtils.__Global.SetLength(ref Hash, SigSize);
                                DSA.EncodeSignature(R1, 0, (R1 != null) ? R1.Length : 0, R2, 0, (R2 != null) ? R2.Length : 0, ref Hash, 0, ref SigSize);
                                SBUtils.__Global.SetLength(ref Hash, SigSize);
                                DSA.KeyMaterial = HostKey;
                                DSA.InputIsHash = false;
                                Success = DSA.VerifyDetached(FKexHash, 0, (FKexHash != null) ? FKexHash.Length : 0, Hash, 0, (Hash != null) ? Hash.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
                            }
                            finally
                            {
                                Obj = DSA;
                                SBUtils.__Global.FreeAndNil(ref Obj);
                            }
                        }
                        else if (HostKey is TElECKeyMaterial)
                        {
                            // parse signature
                            R1 = SBSSHUtils.__Global.ReadBuffer(Hash, 0, (Hash != null) ? Hash.Length : 0);
                            // For EC keys, R1 and R2 are each length-prefixed, so R2 starts 4
                            // bytes after R1's data ends. With a 33-byte R1, R2's length prefix
                            // starts at offset 37.
                            R2 = SBSSHUtils.__Global.ReadBuffer(Hash, 4 + ((R1 != null) ? R1.Length : 0), (Hash != null) ? Hash.Length : 0);

                            ECDSA = new TElECDSAPublicKeyCrypto(FCryptoProviderManager, null);
                            try
                            {
                                SigSize = 0;
                                ECDSA.EncodeSignature(R1, 0, (R1 != null) ? R1.Length : 0, R2, 0, (R2 != null) ? R2.Length : 0, ref Hash, 0, ref SigSize);
                                SBUtils.__Global.SetLength(ref Hash, SigSize);
                                ECDSA.EncodeSignature(R1, 0, (R1 != null) ? R1.Length : 0, R2, 0, (R2 != null) ? R2.Length : 0, ref Hash, 0, ref SigSize);
                                SBUtils.__Global.SetLength(ref Hash, SigSize);
                                ECDSA.KeyMaterial = HostKey;
                                // InputIsHash is true here because the digest of FKexHash is
                                // computed below with the hash chosen by curve. The RSA and DSA
                                // branches instead pass FKexHash itself.
                                ECDSA.InputIsHash = true;
                                // The curve constant selects one of three hash-algorithm
                                // constants; any curve not listed falls to the default case.
                                switch ((HostKey as TElECKeyMaterial).Curve)
                                {
                                    case 25103:
                                    case 25118:
                                    case 25119:
                                    case 25120:
                                        ECDSA.HashAlgorithm = 28934;
                                        break;
                                    case 25102:
                                    case 25116:
                                        ECDSA.HashAlgorithm = 28933;
                                        break;
                                    default:
                                        ECDSA.HashAlgorithm = 28932;
                                        break;
                                }

                                HashFunction = new TElHashFunction(ECDSA.HashAlgorithm);
                                try
                                {
                                    HashFunction.Update(FKexHash, 0, (FKexHash != null) ? FKexHash.Length : 0);
                                    Digest = HashFunction.Finish();
                                }
                                finally
                                {
                                    Obj = HashFunction;
                                    SBUtils.__Global.FreeAndNil(ref Obj);
                                }

                                Success = ECDSA.VerifyDetached(Digest, 0, (Digest != null) ? Digest.Length : 0, Hash, 0, (Hash != null) ? Hash.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
                            }
                            finally
                            {
                                Obj = ECDSA;
                                SBUtils.__Global.FreeAndNil(ref Obj);
                            }
                        }
                        else
                        {
                            // A key type other than RSA, DSA or EC throws here, and the outer
                            // catch turns this into "Invalid packet".
                            throw new SBBaseClasses.ESecureBlackboxError("");
                        }
                        // Error 103 with close is the only outcome of a failed verification; no
                        // NEWKEYS is sent.
                        if (!Success)
                        {
                            Self.DoError(103);
                            Self.CloseByError("Key exchange failed");
                        }
                        else
                        {
                            SBUtils.__Global.SetLength(ref FSSH2Params.SessionID, (FKexHash != null) ? FKexHash.Length : 0);
                            // In the stEncrypted state this is a re-exchange: NEWKEYS is sent now,
                            // and keys are derived later in SSH2ParseServerNewkeys. FKexHash is
                            // not copied into SessionID on this branch.
                            if (FSSH2State == TSSH1State.stEncrypted)
                                Self.SSH2SendNewKeys();
                            else
                            {
                                // On the first exchange, FKexHash becomes the session ID, and keys
                                // are derived from FKexKey and FKexHash before NEWKEYS is sent.
                                SBBufferUtils.__Global.SBMove(FKexHash, 0, FSSH2Params.SessionID, 0, (FSSH2Params.SessionID != null) ? FSSH2Params.SessionID.Length : 0);
                                Self.SSH2GenerateKeys(FKexKey, FKexHash, (FKexHash != null) ? FKexHash.Length : 0);

                                Self.SSH2SendNewKeys();
                            }
                        }
                        // The key material is freed on the normal path after verification,
                        // whatever the result.
                        if (HostKey != null)
                        {
                            Obj = HostKey;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                        }
                    }
                    catch (Exception E)
                    {
                        // Catches parse errors, the unknown-key-type throw and failures inside the
                        // crypto objects alike, and maps them all to error 6.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                        Self.DoError(6);
                        Self.CloseByError("Invalid packet");
                    }
                }
            }
            finally
            {
                // Runs even on the paths that rethrow, so every intermediate buffer is released.
                SBUtils.__Global.ReleaseArray(ref PubHostKeyS);
                SBUtils.__Global.ReleaseArray(ref PubHostKeyData);
                SBUtils.__Global.ReleaseArray(ref SigType);
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref R1);
                SBUtils.__Global.ReleaseArray(ref R2);
            }

        }
        /// <summary>
        /// Handles the server's NEWKEYS. By the end, FSSH2State is stEncrypted on both branches, so
        /// the later state checks depend only on the other flags.
        /// </summary>
        protected internal void SSH2ParseServerNewkeys(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            // The flag checked here triggers its finishing call before any key or state change.
            if (FObfuscateHandshake)
            {
                Self.FinalizeObfuscation();
            }

            if (FSSH2State == TSSH1State.stEncrypted)
            {
                // During a re-exchange, keys are derived here from the values kept since
                // SSH2ParseKexRSADone. Those values are then emptied and the cipher-negotiated
                // event is raised.
                Self.SSH2GenerateKeys(FKexKey, FKexHash, (FKexHash != null) ? FKexHash.Length : 0);
                FKexHash = SBUtils.__Global.EmptyArray();
                FKexKey = SBUtils.__Global.EmptyArray();
                Self.DoCiphersNegotiated();
            }
            else
            {
                // On the first exchange the state switches to encrypted, and the client
                // immediately requests the "ssh-userauth" service. SSH2ParseServerServiceAccept
                // expects that request as its last message.
                FSSH2State = TSSH1State.stEncrypted;
                Self.SSH2SendServiceRequest(SBUtils.__Global.BytesOfString("ssh-userauth"));
            }

            // Server-to-client compression 2 is initialized here only when FSSH2ZlibInitialized is
            // already set. A first start for that case happens in SSH2ParseServerUserauthSuccess.
            if ((FSSH2Params.CompAlgorithmSC == 2 && FSSH2State == TSSH1State.stEncrypted) && FSSH2ZlibInitialized)
                Self.InitZlib(true);

            if (FSSH2State == TSSH1State.stEncrypted)
                Self.SSH2FlushConnections();

            // The server sequence counter is reset to all ones only when strict mode is not
            // skmUnaware and the peer announced support; otherwise it keeps counting.
            if (FStrictKexMode != TSBSSHStrictKexMode.skmUnaware && FPeerSupportsStrictKex)
            { // set to ~0 = -1 = 0xffffffff
                FSSH2ServerSequenceNumber = unchecked((int)uint.MaxValue);
            }

        }
        /// <summary>
        /// Parses the server's DISCONNECT, records the decoded reason in FServerCloseReason, and
        /// closes every tunnel channel with ctError. It then raises the translated error and closes
        /// the connection.
        /// </summary>
        protected internal void SSH2ParseServerDisconnect(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            uint Code;
            /* parse message */
            byte[] Lang = default(byte[]);
            byte[] Reason = default(byte[]);

            try
            {
                {
                    try
                    {
                        // The layout is a 4-byte code at offset 1, then the reason string at 5,
                        // then the language string. With a 3-byte reason, the reason data sits at
                        // 9–11 and the language prefix starts at 12 (9 + 3).
                        Code = SBSSHUtils.__Global.ReadLength(Buffer, 1, Size);
                        Reason = SBSSHUtils.__Global.ReadBuffer(Buffer, 5, Size);
                        Lang = SBSSHUtils.__Global.ReadBuffer(Buffer, 9 + ((Reason != null) ? Reason.Length : 0), Size);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                        Self.DoError(6);
                        Self.CloseByError("Invalid packet");
                        return;
                    }

                    if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                    {
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerDisconnect", "Details: " + SBStrUtils.__Global.IntToStr((long)Code) + ", " + SBStrUtils.__Global.UTF8ToStr(Reason));
                    }
                    // The log line above uses UTF8ToStr, while the stored reason goes through
                    // DecodeString.
                    FServerCloseReason = Self.DecodeString(Reason);
                    // force close all tunnel connections
                    for (int i = 0; i <= FChannels.Count - 1; i++)
                    {
                        (FChannels[i] as TElSSHClientTunnelConnection).DoClose(TSSHCloseType.ctError);
                    }

                    // Channels are closed before the error and close events run, so the handlers
                    // see a connection with no open tunnels.
                    Self.DoError(Self.TranslateDisconnectReasonCodeToErrorCode((int)Code));
                    /* SSH2 terminates by DISCONNECT PACKETS, not EOF! */
                    DoCloseConnection();
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Lang);
                SBUtils.__Global.ReleaseArray(ref Reason);
            }
        }
        /// <summary>
        /// Parses a DEBUG message and passes its text bytes to DoDataDebug.
        /// </summary>
        protected internal void SSH2ParseServerDebug(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            int StrLength;
            byte[] s = null;

            // Under strict key exchange with a supporting peer, a DEBUG message is accepted only
            // after encryption is active; before that it closes the connection.
            if (FStrictKexMode != TSBSSHStrictKexMode.skmUnaware && FPeerSupportsStrictKex && !(FSSH2State == TSSH1State.stEncrypted))
            {
                Self.DoError(6);
                Self.CloseByError("Invalid packet");
                return;
            }

            /* parse message */
            try
            {
                // Offset 2 skips the type byte and the one-byte always-display flag, which this
                // handler does not read; the text follows its length at offset 6.
                StrLength = (int)SBSSHUtils.__Global.ReadLength(Buffer, 2, Size);
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                Self.DoError(6);
                Self.CloseByError("Invalid packet");
                return;
            }

            // Rejects a length that exceeds Size minus 4. For example, StrLength 10 with Size 13
            // is refused.
            if (Size < StrLength + 4)
            {
                Self.DoError(6);
                Self.CloseByError("Invalid packet");
                return;
            }

            SBUtils.__Global.SetLength(ref s, StrLength);
            SBBufferUtils.__Global.SBMove(Buffer, 6, s, 0, StrLength);
            try
            {
                Self.DoDataDebug(s);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref s);
            }

        }
        /// <summary>
        /// Handles the server's service acceptance and starts user authentication when the service
        /// name matches.
        /// </summary>
        protected internal void SSH2ParseServerServiceAccept(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            byte[] sn;
            try
            {
                sn = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerServiceAccept", "No service name provided");
                // If no name can be read, the code assumes "ssh-userauth", so a bare acceptance
                // can still start authentication.
                sn = SBUtils.__Global.BytesOfString("ssh-userauth");
            }

            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerServiceAccept", SBStrUtils.__Global.UTF8ToStr(sn));
            // start authenication
            try
            {
                // Authentication starts only when the last client message was type 5; an
                // acceptance that arrives at any other time is logged and otherwise ignored.
                if (SBBufferUtils.__Global.CompareContent(sn, SBUtils.__Global.BytesOfString("ssh-userauth")) && FSSH2ClientLastMessage == 5 /* SSH_MSG_SERVICE_REQUEST */)
                    Self.SSH2StartClientAuthentication();
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref sn);
            }

        }
        /// <summary>
        /// Finishes authentication and moves the client into the connected stage.
        /// </summary>
        protected internal void SSH2ParseServerUserauthSuccess(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthSuccess", "");
            // GSS contexts and names are released only when method 32 was the one that succeeded.
            // This includes the separate KEX context and name, which the failure path for 32
            // leaves alone.
            if (FSSH2LastUserauthMethod == 32 && FGSSMechanism != null)
            {
                if (FGSSContext != null)
                    FGSSMechanism.ReleaseContext(ref FGSSContext);
                if (FGSSTargetName != null)
                    FGSSMechanism.ReleaseName(ref FGSSTargetName);
                if (FGSSKEXContext != null)
                    FGSSMechanism.ReleaseContext(ref FGSSKEXContext);
                if (FGSSKEXTargetName != null)
                    FGSSMechanism.ReleaseName(ref FGSSKEXTargetName);
            }

            // Compression starts here when either direction negotiated algorithm 2;
            // SSH2ParseServerNewkeys only handles the server-to-client case when
            // FSSH2ZlibInitialized is already set.
            FSSH2AuthenticationPassed = true;
            /* start compression, if needed */
            if (FSSH2Params.CompAlgorithmCS == 2 || FSSH2Params.CompAlgorithmSC == 2)
                Self.InitZlib(true);

            // The event is raised before DoOpenConnection, so handlers run before the connection
            // is reported as open.
            if (FObribeMexationSuccess != null)
                FObribeMexationSuccess(this);

            // FKexInitSent is cleared after opening so that a later key re-exchange can send its
            // own init; interactive sessions are set up last.
            DoOpenConnection();
            // we no longer need key-exchange data, so we may re-kex
            FKexInitSent = false;
            Self.SSH2EstablishInteractiveSessions();
        }

        /// <summary>
        /// Handles a failed authentication attempt. It updates FSSH2EnabledAuthTypes for the method
        /// just tried, then hands the server's method list to SSH2ContinueAuthentication.
        /// </summary>
        protected internal void SSH2ParseServerUserauthFailure(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            bool BEqual;
            int Attempts;
            int i;
            string s = "";
            
            if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthFailure", "");

            /* save server methods list */
            SBUtils.__Global.SetLength(ref FSSH2UserauthServerAlgs, Size);
            // The whole raw packet, including the type byte, is kept in FSSH2UserauthServerAlgs.
            SBBufferUtils.__Global.SBMove(Buffer, 0, FSSH2UserauthServerAlgs, 0, Size);
            /* parse message */
            /* string methods */
            /* boolean partial success */
            try
            {
                try
                {
                    // The method list sits at offset 1, and the partial-success flag follows it.
                    // For "publickey,password" (18 characters), the flag is read at 5 + 18 = 23;
                    // Attempts holds that offset here and is reused as a bitmask below.
                    s = SBSSHUtils.__Global.ReadString(Buffer, 1, Size);
                    Attempts = 5 + ((s != null) ? s.Length : 0);
                    BEqual = SBSSHUtils.__Global.ReadBoolean(Buffer, Attempts, Size);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                    Self.DoError(6);
                    Self.CloseByError("Invalid packet");
                    return;
                }

                // Methods 4 and 16 get FAuthAttempts tries each. With FAuthAttempts 3, the third
                // failure clears the method's bit and resets the counter.
                if (FSSH2LastUserauthMethod == 4 || FSSH2LastUserauthMethod == 16)
                {   /* password or keyboard method failed */
                    FAuthAttemptsDone++;
                    if (FAuthAttemptsDone >= FAuthAttempts)
                    {
                        FSSH2EnabledAuthTypes &= (uint)~FSSH2LastUserauthMethod;
                        FAuthAttemptsDone = 0;
                    }
                    // A partial success, meaning the flag is true, does not raise
                    // DoAuthenticationFailed, but it still counts toward the attempt limit.
                    if (!BEqual)
                        Self.DoAuthenticationFailed(FSSH2LastUserauthMethod);
                }
                else if (FSSH2LastUserauthMethod == 2 && (FKeyStorage == null || FSSH2LastKeyIndex > FKeyStorage.Count))
                {  /* pubkey failed, failed key index */
                    // The bit for method 2 is cleared only when there is no key storage or the key
                    // index has gone past its count. Otherwise it stays set, so the continuation
                    // can still offer keys.
                    FSSH2EnabledAuthTypes &= ~2u;
                }
                else if (FSSH2LastUserauthMethod == 8 && (FKeyStorage == null || FSSH2LastKeyIndex > FKeyStorage.Count))
                {  /* failed key index */
                    // Method 8 follows the same rule as method 2: it is dropped only once there is
                    // no storage or the key index has passed the end.
                    FSSH2EnabledAuthTypes &= ~8u;
                }
                else if (FSSH2LastUserauthMethod == 64)
                {
                    // Method 64 is dropped after a single failure.
                    FSSH2EnabledAuthTypes &= ~64u;
                    Self.DoAuthenticationFailed(FSSH2LastUserauthMethod);
                }
                else if (FSSH2LastUserauthMethod == 32)
                {   /* gssapi not accepted */
                    // Only the main GSS context and target name are released here; the KEX pair is
                    // kept.
                    FSSH2EnabledAuthTypes &= ~32u;
                    Self.DoAuthenticationFailed(FSSH2LastUserauthMethod);
                    if (FGSSMechanism != null)
                    {
                        if (FGSSContext != null)
                            FGSSMechanism.ReleaseContext(ref FGSSContext);
                        if (FGSSTargetName != null)
                            FGSSMechanism.ReleaseName(ref FGSSTargetName);
                    }
                }
                else if (FSSH2LastUserauthMethod == -1)
                {
                    // Case -1 builds a bitmask of the seven AuthTypeNames entries that appear in
                    // the server's list, and reports it through DoAuthenticationStart. The match
                    // is by substring, so a name contained in a longer listed name also counts.
                    Attempts = 0;
                    FCurrAuthPriority = 0;
                    for (i = 0; i <= 6; i++)
                    {
                        if (SBStrUtils.__Global.StringIndexOf(s, __Global.AuthTypeNames[i]) >= 0)
                            Attempts |= __Global.AuthTypeConsts[i];
                        // FCurrAuthPriority becomes the highest priority of all seven types,
                        // whether or not the server listed them.
                        if (Self[__Global.AuthTypeConsts[i]] > FCurrAuthPriority)
                            FCurrAuthPriority = Self[__Global.AuthTypeConsts[i]];
                    }
                    Self.DoAuthenticationStart(Attempts);
                }
                // The list is saved so SSH2ParseServerUserauthPasswdChangeReq can resume
                // authentication with it later.
                FSSH2AuthTypesStr = s;
                /* continue authentication */
                Self.SSH2ContinueAuthentication(s);
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref s);
            }
        }
        /// <summary>
        /// Reads the banner text and language tag and passes both as raw bytes to FOnBanner, if it
        /// is set.
        /// </summary>
        protected internal void SSH2ParseServerUserauthBanner(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            byte[] banner = default(byte[]);
            byte[] lang = default(byte[]);

            try
            {
                {
                    try
                    {
                        // Each string's length prefix starts right after the previous string, at
                        // its offset plus 4 plus its length.
                        int ptr = 1;
                        banner = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
                        ptr += ((banner != null) ? banner.Length : 0) + 4;
                        lang = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                        Self.DoError(6);
                        Self.CloseByError("Invalid packet");
                        return;
                    }

                    /* call back */
                    if (FOnBanner != null)
                        FOnBanner(this, banner, lang);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref banner);
                SBUtils.__Global.ReleaseArray(ref lang);
            }
        }
        /// <summary>
        /// Handles the server's acceptance of an offered public key. The payload is not parsed; the
        /// key is found by FSSH2LastKeyIndex.
        /// </summary>
        protected internal void SSH2ParseServerUserauthPKOK(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            /* keytype, pk-blob */
            /* get the key that must be sent */
            if (FSSH2LastKeyIndex < 1)
            {
                Self.DoError(6);
                Self.CloseByError("Invalid packet");
                return;
            }
            
            // FSSH2LastKeyIndex is 1-based, so index 1 is the first key in storage; values below 1
            // are rejected above.
            TElSSHKey key = FKeyStorage[FSSH2LastKeyIndex - 1];
            bool b;
            // A key without a private part can still be used if FOnPrivateKeyNeeded loads one and
            // leaves fail false. Otherwise b stays false.
            if (!key.IsPrivate)
            {
                if (FOnPrivateKeyNeeded != null)
                {
                    bool fail = false;
                    FOnPrivateKeyNeeded(this, key, ref fail);
                    b = !fail && key.IsPrivate;
                }
                else b = false;
            }
            else b = true;

            if (b)
            {
                Self.SSH2SendUserauthRequestPublickeySignature();
            }
            else
            {
                // When no private key is available, control goes back to
                // SSH2EstablishAuthPublicKey with the same index.
                Self.SSH2EstablishAuthPublicKey(FSSH2LastKeyIndex);
            }

        }
        /// <summary>
        /// Parses a keyboard-interactive info request and collects replies through
        /// FObribeMexationKeyboard. It then sends them with SSH2SendUserauthInfoResponse.
        /// </summary>
        protected internal void SSH2ParseServerUserauthInfoRequest(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            byte[] name = default(byte[]);
            byte[] inst = default(byte[]);
            byte[] lang = default(byte[]);
            byte[] PromptData = default(byte[]);

            TElStringList Prompts, Responses;
            bool[] Echo = null;
            int Attempts;
            int i;

            Prompts = new TElStringList();
            Responses = new TElStringList();
            try
            {
                // ptr walks the payload; each string advances it by its length plus 4, and each
                // echo flag advances it by 1.
                int ptr = 1;
                {
                    try
                    {
                        name = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
                        ptr += ((name != null) ? name.Length : 0) + 4;
                        FKbdIntName = Self.DecodeString(name);
                        inst = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
                        ptr += ((inst != null) ? inst.Length : 0) + 4;
                        FKbdIntInstruction = Self.DecodeString(inst);
                        lang = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
                        ptr += ((lang != null) ? lang.Length : 0) + 4;
                        // Name, instruction and language come first, each length-prefixed, and the
                        // prompt count follows them.
                        Attempts = (int)SBSSHUtils.__Global.ReadLength(Buffer, ptr, Size);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                        Self.DoError(6);
                        Self.CloseByError("Invalid packet");
                        return;
                    }
                    // Every prompt needs at least 5 bytes (4-byte length and 1-byte echo), so the
                    // count is limited to the bytes left divided by 5. For example, Size 40 with
                    // ptr 30 allows at most 2 prompts; this check runs before Echo is allocated.
                    ptr += 4;
                    /* every prompt takes at least a length field and an echo flag */
                    if (Attempts < 0 || Attempts > (Size - ptr) / 5)
                    {
                        Self.DoError(6);
                        Self.CloseByError("Invalid packet");
                        return;
                    }
                    SBUtils.__Global.SetLength(ref Echo, Attempts);
                    for (i = 0; i <= Attempts - 1; i++)
                    {
                        try
                        {
                            // Each prompt is decoded into Prompts, and its echo flag is stored at
                            // the same index in Echo.
                            PromptData = SBSSHUtils.__Global.ReadBuffer(Buffer, ptr, Size);
                            ptr += ((PromptData != null) ? PromptData.Length : 0) + 4;
                            bool EchoOn = SBSSHUtils.__Global.ReadBoolean(Buffer, ptr, Size);
                            ptr++;
                            Prompts.Add(Self.DecodeString(PromptData));
                            SBUtils.__Global.ReleaseArray(ref PromptData);
                            Echo[i] = EchoOn;
                        }
                        catch (Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                            Self.DoError(6);
                            Self.CloseByError("Invalid packet");
                            return;
                        }
                    }

                    if (FObribeMexationKeyboard != null)
                        FObribeMexationKeyboard(this, Prompts, Echo, Responses);
                    /* check if the user don't want to do something */
                    if (Prompts.Count == 1 && Responses.Count == 0)
                        Responses.Add(FPassword);

                    // If there is exactly one prompt and the handler gave no response, FPassword
                    // is used. The prompt count, not Responses.Count, is passed as the number of
                    // answers.
                    Self.SSH2SendUserauthInfoResponse(Responses, Attempts);
                }
            }
            finally
            {
                // The lists are freed and the arrays released on every exit, including the early
                // returns taken on parse errors.
                object Obj;
                Obj = Prompts;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Prompts = (TElStringList)Obj;
                Obj = Responses;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Responses = (TElStringList)Obj;
                SBUtils.__Global.SetLength(ref Echo, 0);
                SBUtils.__Global.ReleaseArray(ref name);
                SBUtils.__Global.ReleaseArray(ref inst);
                SBUtils.__Global.ReleaseArray(ref lang);
            }
        }
        /// <summary>
        /// Handles a server request to change the password: it sends the new password or, if the
        /// user declines, gives up on password authentication.
        /// </summary>
        protected internal void SSH2ParseServerUserauthPasswdChangeReq(byte[] Buffer, int Size)
        {
            TElSSHClient Self = this;
            byte[] PromptData = default(byte[]);
            string Prompt = null;
            string NewPassword = null;
            try
            {                

                {
                    try
                    {
                        // Only the prompt string at offset 1 is read.
                        PromptData = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
                        Self.DoError(6);
                        Self.CloseByError("Invalid packet");
                        return;
                    }

                    Prompt = Self.DecodeString(PromptData);
                    // If the request handler supplies a new password, it is sent as a
                    // password-change request.
                    if (Self.DoPasswordChangeRequest(Prompt, ref NewPassword))
                    {
                        Self.SSH2SendUserauthRequestPassword(true, NewPassword);
                    }
                    else
                    {
                        // If the user declines, method 4 is disabled, and authentication resumes
                        // with the method list saved by SSH2ParseServerUserauthFailure.
                        FSSH2EnabledAuthTypes &= ~4u;
                        /* retry authentication */
                        Self.SSH2ContinueAuthentication(FSSH2AuthTypesStr);
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref PromptData);
                SBUtils.__Global.ReleaseString(ref NewPassword);
                SBUtils.__Global.ReleaseString(ref Prompt);
            }
        }
    }
}

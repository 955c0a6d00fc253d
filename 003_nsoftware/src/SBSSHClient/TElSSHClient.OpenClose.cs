/*
 * Manages the lifetime of an SSH client connection and builds the algorithm name-lists it offers
 * during SSH2 key exchange. The constructor sets protocol defaults and allocates SSH1 big-number
 * holders. Open resets per-connection state and may send the identification string at once.
 * DataAvailable pulls transport bytes into FInBuffer and hands them to AnalyseBuffer, and Close
 * and PerformClose tear the channels and session down, with Destroy freeing what was allocated.
 * Open, Close and DataAvailable each hold the shared resource's write lock for their whole body,
 * and each Write*Algorithms method turns a sorted index array into a comma-separated list,
 * optionally length-prefixed by WriteString.
 */
using System;
using System.Security.Cryptography;

using Array = System.Array;
using Convert = System.Convert;
using DateTime = System.DateTime;
using String = System.String;
using Math = System.Math;

namespace SBSSHClient
{
    public partial class TElSSHClient : SBSSHCommon.TElSSHClass
    {

        /// <summary>
        /// Closes channels, releases GSS handles, sends a disconnect message unless Forced, then
        /// closes the base connection and returns the client to csBefore so Open can start over.
        /// PerformClose takes no lock itself; Close calls it under the write lock. CloseReason
        /// reaches the peer only on a non-forced close.
        /// </summary>
        public void PerformClose(bool Forced, String CloseReason)
        {
            // FClosing guards against reentry: if closing a tunnel or the base connection leads
            // back here, the nested call returns at once instead of running the teardown twice.
            if (FClosing)
                return;

            FClosing = true;
            // The finally block clears FClosing even when a step throws, so a later close attempt
            // is not skipped.
            try
            {
                if ((((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))))
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
                          "SSH", "SBSSHClient", "TElSSHClient", "PerformClose", "Closing SSH client");
                }

                // FChannels is walked by index, with the upper bound fixed before the loop starts;
                // each entry is cast to TElSSHClientTunnelConnection.
                for (int i = 0, loopTo = FChannels.Count - 1; i <= loopTo; i++)
                {

                    TElSSHClientTunnelConnection Tunnel = FChannels[i] as TElSSHClientTunnelConnection;
                    // Because && binds tighter than ||, this reads as FVersion == 2, or FVersion
                    // == 1 with a tunnel that is neither a shell nor a command tunnel. So on SSH2
                    // every channel is closed here, while on SSH1 shell and command tunnels are
                    // not; a non-forced close still sends the SSH1 EOF and disconnect below.
                    if ((FVersion == 2 || (FVersion == 1 && !(Tunnel.Tunnel is SBSSHCommon.TElShellSSHTunnel)) 
                                       && !(Tunnel.Tunnel is SBSSHCommon.TElCommandSSHTunnel)))
                    {
                        // Close(false) asks each tunnel for a normal, not forced, close.
                        Tunnel.Close(false);
                    }
                }

                // if a proper cleanup was not performed yet - do it here
                if (FGSSMechanism != null)
                {
                    // Each GSS context and name is released through FGSSMechanism and passed by
                    // ref; the null checks make every release run only for handles that still
                    // exist, so a second close does nothing here.
                    if (FGSSContext != null) FGSSMechanism.ReleaseContext(ref FGSSContext);
                    if (FGSSTargetName != null) FGSSMechanism.ReleaseName(ref FGSSTargetName);

                    if (FGSSKEXContext != null)
                        FGSSMechanism.ReleaseContext(ref FGSSKEXContext);

                    if (FGSSKEXTargetName != null)
                        FGSSMechanism.ReleaseName(ref FGSSKEXTargetName);
                }

                // A forced close skips the goodbye messages and goes straight to base.Close.
                if (!Forced)
                {
                    // SSH1 sends EOF first, then a disconnect message carrying the reason text as
                    // bytes.
                    if (FVersion == 1)
                    {
                        SSH1SendEOF();
                        SSH1SendDisconnect(SBUtils.__Global.BytesOfString(CloseReason));
                    }
                    else
                    {
                        // SSH2 sends only a disconnect message, with reason code 11 and
                        // CloseReason as its description bytes.
                        SSH2SendDisconnect(11, SBUtils.__Global.BytesOfString(CloseReason));
                    }
                }

                // base.Close runs after the disconnect has been sent, and the state goes back to
                // csBefore only once it returns; if base.Close throws, the state is left as it was
                // but FClosing is still cleared.
                base.Close(Forced);
                FClientState = TSSHClientState.csBefore;
            }
            finally
            {
                FClosing = false;
            }
        }

        /// <summary>
        /// SSH1 session parameters; created at declaration so the constructor can size SessionID
        /// and SessionKey.
        /// </summary>
        protected internal SBSSHCommon.TSSH1Params FSSH1Params = new SBSSHCommon.TSSH1Params();

        /// <summary>
        /// Sets defaults for a fresh client. Fields that Open does not reset, such as window sizes,
        /// packet size and authentication settings, keep these values across Open calls unless set
        /// elsewhere.
        /// </summary>
        public TElSSHClient(SBBaseClasses.Component AOwner)
        {

            FAuthenticationTypes = 22;
            // The four SSH1 RSA big numbers are allocated here and destroyed in Destroy, so they
            // exist for the whole life of the object.
            SBMath.__Global.LCreate(out FSSH1ServerRSAParams.Modulus);
            SBMath.__Global.LCreate(out FSSH1ServerRSAParams.PublicExponent);
            SBMath.__Global.LCreate(out FSSH1HostRSAParams.Modulus);
            SBMath.__Global.LCreate(out FSSH1HostRSAParams.PublicExponent);

            // The SSH1 session id and session key buffers get fixed sizes of 16 and 32 bytes.
            FSSH1Params.SessionID = new byte[16];
            FSSH1Params.SessionKey = new byte[32];

            FDebugLevel = 1;
            FCloseIfNoActiveTunnels = false;
            FCertAuthMode = TSBSSHCertAuthMode.camAuto;
            // 0x40000 is 262144 bytes.
            FMaxSSHPacketSize = 0x40000;
            FRequestedRemoteForwardings = new SBLists.ArrayList();
            FAutoAdjustCiphers = true;
            FSSH1ZlibInitialized = false;
            FSSH2ZlibInitialized = false;
            FRenegotiating = false;
            FRequestPasswordChange = false;
            FPasswordChangeRequested = false;
            FAuthAttempts = 1;


            // FAuthPriorities gets 7 slots, all set to 0 by the loop below; the loop's null check
            // only guards the length read.
            SBUtils.__Global.SetLength(ref FAuthPriorities, 7);

            for (int i = 0, loopTo = ((null == FAuthPriorities) ? 0 : FAuthPriorities.Length) - 1; i <= loopTo; i++)
                FAuthPriorities[i] = 0;

            FAuthOrder = SBSSHCommon.TSBSSHAuthOrder.aoDefault;
            // Window sizes: a minimum of 2048 bytes and a default of 2048000 bytes.
            FMinWindowSize = 2048;
            FDefaultWindowSize = 2048000;
            FGSSHostName = "";
            // No GSS mechanism or handles exist yet; PerformClose checks these for null before
            // releasing anything.
            FGSSMechanism = null;
            FGSSDelegateCredentials = false;
            FGSSContext = null;
            FGSSTargetName = null;
            FGSSKEXContext = null;
            FGSSKEXTargetName = null;
            FKexActive = false;
            FForwardKexinit = false;
            // All SSH1 cipher and key objects start null, and Destroy frees only the ones that are
            // non-null.
            FSSH1InputCrypto = null;
            FSSH1InputCrypto2 = null;
            FSSH1InputCrypto3 = null;
            FSSH1InputKey = null;
            FSSH1InputKey2 = null;
            FSSH1InputKey3 = null;
            FSSH1OutputCrypto = null;
            FSSH1OutputCrypto2 = null;
            FSSH1OutputCrypto3 = null;
            FSSH1OutputKey = null;
            FSSH1OutputKey2 = null;
            FSSH1OutputKey3 = null;
            // Both IV arrays start empty and are released in Destroy.
            SBUtils.__Global.SetLength(ref FClientIV, 0);
            SBUtils.__Global.SetLength(ref FServerIV, 0);
            // With FEarlyIdString false, Open does not send the identification string itself.
            FEarlyIdString = false;
        }

        /// <summary>
        /// Parameterless form; delegates to the main constructor with a null owner.
        /// </summary>
        public TElSSHClient() : this((SBBaseClasses.Component)null)
        {
        }

        /// <summary>
        /// Frees the lists, big numbers, SSH1 cipher objects, IVs and any zlib state, then calls
        /// base.Destroy last, after the fields here are freed.
        /// </summary>
        public override void Destroy()
        {
            Object tmpObj;

            // FreeAndNil takes a ref Object, so each field is copied into tmpObj, freed, and the
            // now null result cast back into the typed field; the same pattern repeats for every
            // object field below.
            tmpObj = FRequestedRemoteForwardings;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FRequestedRemoteForwardings = (SBLists.ArrayList)tmpObj;
            SBMath.__Global.LDestroy(ref FSSH1HostRSAParams.Modulus);
            SBMath.__Global.LDestroy(ref FSSH1HostRSAParams.PublicExponent);
            SBMath.__Global.LDestroy(ref FSSH1ServerRSAParams.Modulus);
            SBMath.__Global.LDestroy(ref FSSH1ServerRSAParams.PublicExponent);
            if (FSSH1InputCrypto != null)
            {
                tmpObj = FSSH1InputCrypto;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1InputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObj;
            }

            if (FSSH1InputCrypto2 != null)
            {
                tmpObj = FSSH1InputCrypto2;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1InputCrypto2 = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObj;
            }

            if (FSSH1InputCrypto3 != null)
            {
                tmpObj = FSSH1InputCrypto3;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1InputCrypto3 = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObj;
            }

            if (FSSH1InputKey != null)
            {
                tmpObj = FSSH1InputKey;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1InputKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmpObj;
            }

            if (FSSH1InputKey2 != null)
            {
                tmpObj = FSSH1InputKey2;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1InputKey2 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmpObj;
            }

            if (FSSH1InputKey3 != null)
            {
                tmpObj = FSSH1InputKey3;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1InputKey3 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmpObj;
            }

            if (FSSH1OutputCrypto != null)
            {
                tmpObj = FSSH1OutputCrypto;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1OutputCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObj;
            }

            if (FSSH1OutputCrypto2 != null)
            {
                tmpObj = FSSH1OutputCrypto2;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1OutputCrypto2 = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObj;
            }

            if (FSSH1OutputCrypto3 != null)
            {
                tmpObj = FSSH1OutputCrypto3;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1OutputCrypto3 = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObj;
            }

            if (FSSH1OutputKey2 != null)
            {
                tmpObj = FSSH1OutputKey2;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1OutputKey2 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmpObj;
            }
            if (FSSH1OutputKey3 != null)
            {
                tmpObj = FSSH1OutputKey3;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FSSH1OutputKey3 = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmpObj;
            }
            
            // IV arrays are released whether or not they were ever filled.
            SBUtils.__Global.ReleaseArray(ref FClientIV);
            SBUtils.__Global.ReleaseArray(ref FServerIV);
            // Zlib state is finalized only if the SSH1 or SSH2 stream was initialized.
            if (FSSH1ZlibInitialized || FSSH2ZlibInitialized)
            {
                FinalizeZlib();
            }
            base.Destroy();
        }

        /// <summary>
        /// Starts a new connection attempt: checks licensing, seeds the random generator, then
        /// under the write lock resets all per-connection state so a closed client can be reused.
        /// It writes to the peer only when FEarlyIdString is set.
        /// </summary>
        public void Open()
        {
            SBUtils.__Global.CheckLicenseKey();
            // When a license key is set but none of packages 13, 14 or 15 is included, Open throws
            // EElLicenseError before any state is touched.
            if (SBUtils.__Global.SwSLicenseKeySet() 
                && !SBUtils.__Global.SwSPackageIncluded(13) 
                && !SBUtils.__Global.SwSPackageIncluded(14) 
                && !SBUtils.__Global.SwSPackageIncluded(15))
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (1U - SBUtils.__Global.GetTimeLen() != 0) __Global.TickCounter();
            
            // The random generator is seeded with an empty array before any key material is
            // needed.
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            GetSharedResource().WaitToWrite();
            try {
                // Zlib state left over from a previous session is finalized so it does not carry
                // into the new one.
                if (FSSH1ZlibInitialized || FSSH2ZlibInitialized)
                {
                    FinalizeZlib();
                }
                // FInBufferNeeded = 255 makes the first DataAvailable call ask for up to 255
                // bytes; while the state is csBefore, AnalyseBuffer runs after every non-empty
                // read, not only once all 255 have arrived.
                FInBufferIndex = 0;
                FInBufferOffset = 0;
                FInBufferNeeded = 255;
                FClientState = TSSHClientState.csBefore;
                SBUtils.__Global.SetLength(ref FServerSoftwareName, 0);
                FServerCloseReason = "";
                FLastError = 0;
                // Both protocol states go back to unencrypted, and sequence numbers and block
                // sizes restart at zero for the new key exchange.
                FSSH1State = SBSSHCommon.TSSH1State.stNotEncrypted;
                FSSH2State = SBSSHCommon.TSSH1State.stNotEncrypted;
                // Channel numbering restarts at 0 and channels from a prior session are cleared.
                FLastChannelIndex = 0;
                ClearChannels();
                // Last-message markers for both SSH1 directions start at -1.
                FSSH1ClientLastMessage = -1;
                FSSH1ServerLastMessage = -1;
                FSSH2ClientSequenceNumber = 0;
                FSSH2ServerSequenceNumber = 0;
                FSSH2Params.EncCSBlockSize = 0;
                FSSH2Params.EncSCBlockSize = 0;
                FSSH2AuthenticationPassed = false;
                SBUtils.__Global.SetLength(ref FInSpool, 0);
                if ((((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))))
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
                        "SSH", "SBSSHClient", "TElSSHClient", "Open", "Opening SSH client");
                }
                FErrorString = "";
                // Every server-product flag starts false for the new peer.
                FIsTectia = false;
                FIsNewTectia = false;
                FIsFreeSSHD = false;
                FIsFreSSH = false;
                FIsTectiaExtremeSwitch = false;
                FIsOpenSSH = false;
                FIsPMPServer = false;
                FIsZServer = false;
                FIsf7u12 = false;
                FIsServUServer = false;
                FIsMaverick = false;
                FIsApache = false;
                FIsCisco = false;
                FIsCrushFTPSSHD = false;
                FWrkArdCerts = false;
                FKexInitSent = false;
                FRenegotiating = false;
                // Cipher preferences return to their defaults on every Open.
                SetDefaultCipherPreferences();
                FKbdIntName = "";
                FKbdIntInstruction = "";
                FPasswordChangeRequested = false;
                FServerKey.Clear();
                FTotalBytesSent = 0;
                FTotalBytesReceived = 0;
                FKexActive = false;
                FObfuscationSeedSent = false;
                FPeerSupportsStrictKex = false;

                // The global fallback switch picks index 1 instead of 39 as the preferred RSA
                // public key algorithm.
                if (SBSSHCommon.__Global.G_OldClientSideRSAFallback)
                {
                    FPreferredRSAPublicKeyAlg = 1;
                }
                else
                {
                    FPreferredRSAPublicKeyAlg = 39;
                }

                SSH2ResetPacketBatch();
                // With FEarlyIdString the client picks its protocol version up front and sends its
                // identification string before hearing from the server. Example: FVersions = 3
                // gives 2 & 3 = 2, so version 2; FVersions = 1 gives 0, so version 1.
                if (FEarlyIdString)
                {
                    if ((2 & FVersions) == 2)
                    {
                        FVersion = 2;
                    }
                    else
                    {
                        FVersion = 1;
                    }
                    if (FObfuscateHandshake)
                    {
                        try
                        {
                            SendObfuscationSeed();
                        }
                        catch (Exception E)
                        {
                            // If the default handler asks for it the exception is rethrown;
                            // otherwise error 102 is reported and the connection is closed by
                            // error.
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                                throw;

                            DoError(102);
                            CloseByError("Cannot initialize obfuscation");
                        }
                    }
                    SendIdentificationString(false);
                }
            } finally {
                // The write lock is released even if a step above throws.
                GetSharedResource().Done();
            }
        }

        /// <summary>
        /// Holds the same write lock as Open and DataAvailable while closing, then closes with the
        /// fixed reason text "Connection closed".
        /// </summary>
        public override void Close(bool Forced = false)
        {
            GetSharedResource().WaitToWrite();
            try
            {
                if ((((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))))
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
                        "SSH", "SBSSHClient", "TElSSHClient", "Close", "");
                }
                PerformClose(Forced, "Connection closed");
            }
            finally
            {
                GetSharedResource().Done();
            }
        }

        /// <summary>
        /// Reads at most FInBufferNeeded bytes from the transport, appends them at FInBufferIndex
        /// in FInBuffer, and calls AnalyseBuffer once the needed count is met or while still in
        /// csBefore. With FInBufferNeeded at 0 the method reads nothing.
        /// </summary>
        public void DataAvailable()
        {
            int BytesReceived;
            GetSharedResource().WaitToWrite();
            try
            {
                // A pending handshake seed is sent first and the call returns without reading, so
                // incoming data waits for the next call.
                if (FObfuscateHandshake && !FObfuscationSeedSent)
                {
                    try
                    {
                        SendObfuscationSeed();
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                            throw;

                        DoError(102);
                        CloseByError("Cannot initialize obfuscation");
                    }
                    return;
                }
                if (FInBufferNeeded == 0)
                    return;

                // FInBuffer grows to hold the bytes already buffered plus those still needed.
                // Example: index 1000 and need 500 give a 1500-byte buffer; a total of 295936 or
                // more is refused, error 105 is raised and the connection is closed with the
                // "Invalid MAC" text.
                if (FInBufferNeeded + FInBufferIndex > ((null == FInBuffer) ? 0 : FInBuffer.Length))
                {
                    if (FInBufferNeeded + FInBufferIndex < 295936)
                        SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FInBuffer, FInBufferNeeded + FInBufferIndex, FUseArrayManager);
                    else
                    {
                        DoError(105);
                        CloseByError("Invalid MAC");
                        return;
                    }
				}
                // FRecvBuffer is the scratch target for DoReceive and is grown here only when it
                // is smaller than the request.
                if ((null == FRecvBuffer ? 0 : FRecvBuffer.Length) < FInBufferNeeded)
                    SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FRecvBuffer, FInBufferNeeded, FUseArrayManager);

                // DoReceive may return fewer bytes than asked for; whatever arrived is copied into
                // FInBuffer at FInBufferIndex.
                DoReceive(ref FRecvBuffer, FInBufferNeeded, out BytesReceived);
                SBBufferUtils.__Global.SBMove(FRecvBuffer, 0, FInBuffer, FInBufferIndex, BytesReceived);

                // A read of zero bytes leaves the counters and state untouched.
                if (BytesReceived > 0)
                {
                    FInBufferIndex += BytesReceived;
                    FInBufferNeeded -= BytesReceived;

                    // Example: need 16, read 10 leaves need 6, so AnalyseBuffer is not called yet
                    // unless the state is csBefore.
                    if ((FInBufferNeeded <= 0) || (FClientState == TSSHClientState.csBefore))
                    {
                        this.AnalyseBuffer();
                    }
                }
            }
            finally
            {
                GetSharedResource().Done();
            }
        }

        protected internal override byte[] WriteKexAlgorithms(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;
            String TmpStr;
            String TmpStrBase64;

            for (i = 0; i <= ((null == FSortedKexAlgorithms) ? 0 : FSortedKexAlgorithms.Length) - 1; i++)
            {
                TmpArr = AOut;
                TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2KexStrings[FSortedKexAlgorithms[i]]);
                AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr);
                SBUtils.__Global.ReleaseArray(ref TmpArr);
                SBUtils.__Global.ReleaseArray(ref TmpHdr);
                // If FGSSKEXMechs has a non-empty entry at this algorithm's index, the Base64 of
                // those bytes is appended straight after the name with no separator, forming one
                // combined name; the length check comes first so indexes past the array end are
                // skipped.
                if (((null == FGSSKEXMechs) ? 0 : FGSSKEXMechs.Length) > FSortedKexAlgorithms[i] &&
                    ((null == FGSSKEXMechs[FSortedKexAlgorithms[i]]) ? 0 : FGSSKEXMechs[FSortedKexAlgorithms[i]].Length) > 0)
                {
                    TmpArr = AOut;
                    TmpStr = SBUtils.__Global.StringOfBytes(FGSSKEXMechs[FSortedKexAlgorithms[i]]);
                    TmpStrBase64 = SBEncoding.__Global.Base64EncodeString(TmpStr, true);
                    TmpHdr = SBUtils.__Global.BytesOfString(TmpStrBase64);
                    AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr);
                    SBUtils.__Global.ReleaseArray(ref TmpArr);
                    SBUtils.__Global.ReleaseArray(ref TmpHdr);
                    SBUtils.__Global.ReleaseString(ref TmpStr);
                    SBUtils.__Global.ReleaseString(ref TmpStrBase64);
                }
                // A comma follows every entry but the last, so this list needs no trimming
                // afterwards, unlike the other lists.
                if (i < ((null == FSortedKexAlgorithms) ? 0 : FSortedKexAlgorithms.Length) - 1)
                {
                    TmpArr = AOut;
                    AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, (byte)0x2C);
                    SBUtils.__Global.ReleaseArray(ref TmpArr);
                }
            }

            // SSH Kex Strict
            if (FStrictKexMode != SBSSHCommon.TSBSSHStrictKexMode.skmUnaware)
            {
              // The strict kex marker is appended after the last algorithm with a leading comma
              // whenever the mode is anything but skmUnaware.
              TmpArr = AOut;
              AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, SBBufferUtils.__Global.GetByteArrayFromByte(0x2C), SBUtils.__Global.BytesOfString("kex-strict-c-v00@openssh.com"));
              SBUtils.__Global.ReleaseArray(ref TmpArr);
            }

            TmpArr = AOut;
            // WriteLen wraps the list as a length-prefixed SSH string; otherwise a copy is
            // returned, so the working array can be released either way.
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);

            return AOut;
        }

        /// <summary>
        /// Builds the server host key algorithm list: each name plus a comma, then "null," once if
        /// any GSS kex mechanism is non-empty, then the final comma trimmed. Example: names A and B
        /// with one GSS mechanism give "A,B,null"; with none, "A,B".
        /// </summary>
        protected internal override byte[] WriteServerHostKeyAlgorithms(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;

            for (i = 0; i <= ((null == FSortedPublicKeyAlgorithms) ? 0 : FSortedPublicKeyAlgorithms.Length) - 1; i++)
            {
                TmpArr = AOut;
                TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2PublicStrings[FSortedPublicKeyAlgorithms[i]]);
                AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                SBUtils.__Global.ReleaseArray(ref TmpArr);
                SBUtils.__Global.ReleaseArray(ref TmpHdr);
            }
            TmpHdr = SBUtils.__Global.BytesOfString("null,");
            for (i = 0; i <= ((null == FGSSKEXMechs) ? 0 : FGSSKEXMechs.Length) - 1; i++)
            {
                if (((null == FGSSKEXMechs[i]) ? 0 : FGSSKEXMechs[i].Length) > 0)
                {
                    TmpArr = AOut;
                    AOut = SBBufferUtils.__Global.SBConcatArrays(AOut, TmpHdr);
                    SBUtils.__Global.ReleaseArray(ref TmpArr);
                    // break stops at the first non-empty mechanism, so "null" appears at most
                    // once.
                    break;
                }
            }
            // An empty list stays empty; otherwise exactly the trailing comma is removed.
            if (((null == AOut) ? 0 : AOut.Length) != 0)
                SBUtils.__Global.SetLength(ref AOut, ((null == AOut) ? 0 : AOut.Length) - 1);

            TmpArr = AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);
            return AOut;
        }

        /// <summary>
        /// Client-to-server ciphers in FSortedEncryptionAlgorithms order, each followed by a comma
        /// in the loop and the last comma trimmed afterwards.
        /// </summary>
        protected internal override byte[] WriteEncAlgorithmsCS(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;

            for (i = 0; i <= ((null == FSortedEncryptionAlgorithms) ? 0 : FSortedEncryptionAlgorithms.Length) - 1; i++)
            {
                TmpArr = AOut;
                TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CipherStrings[FSortedEncryptionAlgorithms[i]]);
                AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                SBUtils.__Global.ReleaseArray(ref TmpArr);
                SBUtils.__Global.ReleaseArray(ref TmpHdr);
            }
            if (((null == AOut) ? 0 : AOut.Length) != 0)
                SBUtils.__Global.SetLength(ref AOut, ((null == AOut) ? 0 : AOut.Length) - 1);

            TmpArr = AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);

            return AOut;
        }

        /// <summary>
        /// Same as WriteEncAlgorithmsCS but for server-to-client, read from
        /// FSortedRevEncryptionAlgorithms, so the two directions can be ordered differently.
        /// </summary>
        protected internal override byte[] WriteEncAlgorithmsSC(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;

            for (i = 0; i <= ((null == FSortedRevEncryptionAlgorithms) ? 0 : FSortedRevEncryptionAlgorithms.Length) - 1; i++)
            {
                TmpArr = AOut;
                TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CipherStrings[FSortedRevEncryptionAlgorithms[i]]);
                AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                SBUtils.__Global.ReleaseArray(ref TmpArr);
                SBUtils.__Global.ReleaseArray(ref TmpHdr);
            }
            if (((null == AOut) ? 0 : AOut.Length) != 0)
                SBUtils.__Global.SetLength(ref AOut, ((null == AOut) ? 0 : AOut.Length) - 1);

            TmpArr = AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);

            return AOut;
        }

        /// <summary>
        /// Client-to-server MAC list from FSortedMacAlgorithms, built and trimmed the same way as
        /// the cipher lists.
        /// </summary>
        protected internal override byte[] WriteMACAlgorithmsCS(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;

            for (i = 0; i <= ((null == FSortedMacAlgorithms) ? 0 : FSortedMacAlgorithms.Length) - 1; i++)
            {
                TmpArr = AOut;
                TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2MacStrings[FSortedMacAlgorithms[i]]);
                AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                SBUtils.__Global.ReleaseArray(ref TmpArr);
                SBUtils.__Global.ReleaseArray(ref TmpHdr);
            }
            if (((null == AOut) ? 0 : AOut.Length) != 0)
                SBUtils.__Global.SetLength(ref AOut, ((null == AOut) ? 0 : AOut.Length) - 1);

            TmpArr = AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);
            return AOut;
        }

        /// <summary>
        /// Server-to-client MAC list from FSortedRevMacAlgorithms, built the same way.
        /// </summary>
        protected internal override byte[] WriteMACAlgorithmsSC(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;

            for (i = 0; i <= ((null == FSortedRevMacAlgorithms) ? 0 : FSortedRevMacAlgorithms.Length) - 1; i++)
            {
                TmpArr = AOut;
                TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2MacStrings[FSortedRevMacAlgorithms[i]]);
                AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                SBUtils.__Global.ReleaseArray(ref TmpArr);
                SBUtils.__Global.ReleaseArray(ref TmpHdr);
            }
            if (((null == AOut) ? 0 : AOut.Length) != 0)
                SBUtils.__Global.SetLength(ref AOut, ((null == AOut) ? 0 : AOut.Length) - 1);

            TmpArr = AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);

            return AOut;
        }

        /// <summary>
        /// Lists the enabled entries among the three compression slots. With FRequestCompression
        /// the slots are walked from 2 down to 0, otherwise from 0 up to 2, so the preference order
        /// flips. Example: slots 0 and 1 enabled give names for 1 then 0 when compression is
        /// requested, and 0 then 1 when not.
        /// </summary>
        protected internal override byte[] WriteCompAlgorithmsCS(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;

            if (FRequestCompression)
            {
                for (i = 2; i >= 0; i--)
                {
                    if (FCompressionAlgorithms[i])
                    {
                        TmpArr = AOut;
                        TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                        AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref TmpArr);
                        SBUtils.__Global.ReleaseArray(ref TmpHdr);
                    }
                }
            }
            else
            {
                for (i = 0; i <= 2; i++)
                {
                    if (FCompressionAlgorithms[i])
                    {
                        TmpArr = AOut;
                        TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                        AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref TmpArr);
                        SBUtils.__Global.ReleaseArray(ref TmpHdr);
                    }
                }
            }

            if (((null == AOut) ? 0 : AOut.Length) != 0)
                SBUtils.__Global.SetLength(ref AOut, ((null == AOut) ? 0 : AOut.Length) - 1);

            TmpArr = AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);

            return AOut;
        }

        /// <summary>
        /// Server-to-client counterpart of WriteCompAlgorithmsCS, using the same
        /// FCompressionAlgorithms flags and order rule, so both directions offer the same list.
        /// </summary>
        protected internal override byte[] WriteCompAlgorithmsSC(bool WriteLen)
        {
            int i;
            byte[] AOut = SBUtils.__Global.EmptyArray();
            byte[] TmpArr;
            byte[] TmpHdr;
            if (FRequestCompression)
            {
                for (i = 2; i >= 0; i--)
                {
                    if (FCompressionAlgorithms[i])
                    {
                        TmpArr = AOut;
                        TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                        AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref TmpArr);
                        SBUtils.__Global.ReleaseArray(ref TmpHdr);
                    }
                }
            }
            else
            {
                for (i = 0; i <= 2; i++)
                {
                    if (FCompressionAlgorithms[i])
                    {
                        TmpArr = AOut;
                        TmpHdr = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CompStrings[i]);
                        AOut = SBBufferUtils.__Global.SBConcatArrays(TmpArr, TmpHdr, (byte[])SBConstants.__Global.CommaByteArray);
                        SBUtils.__Global.ReleaseArray(ref TmpArr);
                        SBUtils.__Global.ReleaseArray(ref TmpHdr);
                    }
                }
            }
            if (((null == AOut) ? 0 : AOut.Length) != 0)
                SBUtils.__Global.SetLength(ref AOut, ((null == AOut) ? 0 : AOut.Length) - 1);

            TmpArr = AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(TmpArr, false);
            else
                AOut = SBBufferUtils.__Global.CloneArray(TmpArr);
            SBUtils.__Global.ReleaseArray(ref TmpArr);
            return AOut;
        }

        /// <summary>
        /// No languages are offered: the result is an empty name-list, length-prefixed when
        /// WriteLen is set.
        /// </summary>
        protected internal override byte[] WriteLanguagesCS(bool WriteLen)
        {
            byte[] AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
            else
                AOut = SBUtils.__Global.EmptyArray();
            return AOut;
        }

        /// <summary>
        /// The server-to-client language list is likewise empty, length-prefixed when WriteLen is
        /// set.
        /// </summary>
        protected internal override byte[] WriteLanguagesSC(bool WriteLen)
        {
            byte[] AOut;
            if (WriteLen)
                AOut = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
            else
                AOut = SBUtils.__Global.EmptyArray();
            return AOut;
        }

    }
}

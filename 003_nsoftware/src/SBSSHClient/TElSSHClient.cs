/*
 * Implements part of an SSH client connection. It builds the key-exchange proposal, tunes the
 * enabled algorithms to the server's reported software, and sends the identification line and an
 * optional seed prefix. It also parses certificate key blobs and routes tunnel operations to the
 * SSH-1 or SSH-2 code according to FVersion. InitZlib creates the compression contexts and
 * FinalizeZlib tears them down, with one flag per protocol version recording which contexts exist.
 * The GSS context and name fields belong to whichever mechanism is current in FGSSMechanism and
 * are released through it when it is replaced.
 */
using System;
using SBBaseClasses;
using SBStringList;
using SBSharedResource;
using SBDumper;
using SBX509;
using SBCustomCertStorage;
using SBOCSPStorage;
using SBOCSPClient;
using SBSymmetricCrypto;
using SBZlib;
using SBSSHKeyStorage;
using SBSSHCommon;
using SBLists;
using GssApi;

namespace SBSSHClient {
public partial class TElSSHClient : TElSSHClass
{
    #region Protected fields
    protected internal string FServerCloseReason;
    /// <summary>
    /// Raw server software text; AdjustCiphers and GetServerSoftwareName convert it to a string,
    /// and AdjustCiphers searches it by substring.
    /// </summary>
    protected internal byte[] FServerSoftwareName;
    protected internal TSSHClientState FClientState;
    protected internal TSBSSHAuthOrder FAuthOrder;
    protected internal TRSAParams FSSH1ServerRSAParams;
    protected internal TRSAParams FSSH1HostRSAParams;
    protected internal TSSH1State FSSH1State;
    protected internal TElSymmetricCrypto FSSH1InputCrypto;
    protected internal TElSymmetricCrypto FSSH1InputCrypto2;
    protected internal TElSymmetricCrypto FSSH1InputCrypto3;
    protected internal TElSymmetricCrypto FSSH1OutputCrypto;
    protected internal TElSymmetricCrypto FSSH1OutputCrypto2;
    protected internal TElSymmetricCrypto FSSH1OutputCrypto3;
    protected internal TElSymmetricKeyMaterial FSSH1InputKey;
    protected internal TElSymmetricKeyMaterial FSSH1InputKey2;
    protected internal TElSymmetricKeyMaterial FSSH1InputKey3;
    protected internal TElSymmetricKeyMaterial FSSH1OutputKey;
    protected internal TElSymmetricKeyMaterial FSSH1OutputKey2;
    protected internal TElSymmetricKeyMaterial FSSH1OutputKey3;
    protected internal int FSSH1ClientLastMessage;
    protected internal int FSSH1ServerLastMessage;
    protected internal TZlibContext FSSH1CompressionCtx;
    protected internal TZlibContext FSSH1DecompressionCtx;
    protected internal int FSSH1ShellTunnelIndex;
    protected internal int FSSH1SessionType;
    protected internal byte[] FKexHash;
    protected internal byte[] FKexKey;
    /// <summary>
    /// Grows by appending each chunk passed to DecomprFunc; no code here ever shrinks it.
    /// </summary>
    protected internal byte[] FDecompressionBuffer;
    protected internal bool FWrkArdFSecure1;
    protected internal bool FClosing;
    protected internal string FErrorString;
    protected internal TSBSSHCertAuthMode FCertAuthMode;
    protected internal bool FIsTectia;
    protected internal bool FIsMaverick;
    protected internal bool FIsNewTectia;
    protected internal bool FIsFreeSSHD;
    protected internal bool FIsFreSSH;
    protected internal bool FIsTectiaExtremeSwitch;
    protected internal bool FIsOpenSSH;
    protected internal bool FIsGlobalscapeSSH;
    protected internal bool FIsMikrotik29;
    protected internal bool FIsWSFTP;
    protected internal bool FIsModSftp;
    protected internal bool FIsPMPServer;
    protected internal bool FIsZServer;
    protected internal bool FWrkArdCerts;
    protected internal bool FIsf7u12;
    protected internal bool FIsServUServer;
    protected internal bool FIsApache;
    protected internal bool FIsCisco;
    protected internal bool FIsCrushFTPSSHD;
    protected internal int FCurMaxPacketSize;
    protected internal int FMaxSSHPacketSize;
    protected internal int[] FPreferredSymCiphers;
    protected internal TSSHPrivateKeyNeededEvent FOnPrivateKeyNeeded;
    protected internal TSSHCommandExecutionEvent FOnSendCommandRequest;
    protected internal TSSHPasswordChangeRequestEvent FOnPasswordChangeRequest;
    protected internal TSSHTunnelRequestEvent FOnTunnelRequest;
    protected internal TSSHRemoteSignEvent FOnRemoteSign;
    protected internal ArrayList FRequestedRemoteForwardings;
    protected internal bool FAutoAdjustCiphers;
    /// <summary>
    /// Set by InitZlib and cleared by FinalizeZlib; it decides whether the matching compression
    /// contexts must be finalized.
    /// </summary>
    protected internal bool FSSH1ZlibInitialized;
    protected internal bool FSSH2ZlibInitialized;
    protected internal bool FRenegotiating;
    protected internal bool FKexInitSent;
    protected internal string FKbdIntName;
    protected internal string FKbdIntInstruction;
    protected internal string FSSH2AuthTypesStr;
    protected internal bool FRequestPasswordChange;
    protected internal bool FPasswordChangeRequested;
    protected internal int FAuthAttempts;
    protected internal int FAuthAttemptsDone;
    /// <summary>
    /// Indexed by the base-2 logarithm of an authentication-type bit, as computed in
    /// GetAuthTypePriorities.
    /// </summary>
    protected internal int[] FAuthPriorities;
    protected internal int FCurrAuthPriority;
    protected internal int FDefaultWindowSize;
    protected internal int FMinWindowSize;
    /// <summary>
    /// The GSS context and name fields below are released through this mechanism when
    /// SetGSSMechanism replaces it with a different one.
    /// </summary>
    protected internal TElGSSBaseMechanism FGSSMechanism;
    protected internal string FGSSHostName;
    protected internal bool FGSSDelegateCredentials;
    protected internal bool FGSSExchangeComplete;
    protected internal TElGSSCustomContext FGSSContext;
    protected internal TElGSSCustomName FGSSTargetName;
    protected internal TElGSSCustomContext FGSSKEXContext;
    protected internal TElGSSCustomName FGSSKEXTargetName;
    protected internal byte[][] FGSSKEXMechs;
    protected internal bool FForwardKexinit;
    /// <summary>
    /// Set only once the seed prefix has been passed to DoSend without an exception.
    /// </summary>
    protected internal bool FObfuscationSeedSent;
    protected internal byte[] FClientIV;
    protected internal byte[] FServerIV;
    protected internal UInt32 FClientCounterLow;
    protected internal UInt32 FClientCounterHigh;
    protected internal bool FClientCounterSet;
    protected internal UInt32 FServerCounterLow;
    protected internal UInt32 FServerCounterHigh;
    protected internal bool FServerCounterSet;
    protected internal bool FEarlyIdString;
    protected internal int FPreferredRSAPublicKeyAlg;
    #endregion

    #region Protected methods
    /// <summary>
    /// Fills KexLines with eight comma-separated name lists in the SSH key-exchange order: kex
    /// methods, host key types, then ciphers, MACs and compression, each of the last three twice,
    /// once per direction. Every table entry up to the fixed last index is joined, with no
    /// filtering in this method and no trailing comma.
    /// </summary>
    protected internal void GenerateKexInit(TElStringList KexLines) {
      string KexLine = "";
      int TmpCounter;
      int TmpVar;
      TmpVar = 31;
      TmpCounter = 0;
      // The guard is always true, since TmpCounter starts at 0 and TmpVar at 31. The do-while
      // therefore visits entries 0 to 31, 32 names, and adds a comma after each one but the last.
      if (TmpCounter <= TmpVar) { do {
        KexLine += SBSSHConstants.__Global.SSH2KexStrings[TmpCounter];
        if (TmpCounter < 31) KexLine += ",";
      TmpCounter++; } while (!(TmpCounter == TmpVar + 1)); }
      KexLines.Add(KexLine);
      KexLine = "";
      TmpVar = 60;
      TmpCounter = 0;
      if (TmpCounter <= TmpVar) { do {
        KexLine += SBSSHConstants.__Global.SSH2PublicStrings[TmpCounter];
        if (TmpCounter < 60) KexLine += ",";
      TmpCounter++; } while (!(TmpCounter == TmpVar + 1)); }
      KexLines.Add(KexLine);
      // The client-to-server and server-to-client lists are built the same way, so the identical
      // cipher line is added twice; the MAC and compression loops below do the same.
      for (int i2 = 1; i2 <= 2; i2++) {  //for
        KexLine = "";
        TmpVar = 36;
        TmpCounter = 0;
        if (TmpCounter <= TmpVar) { do {
          KexLine += SBSSHConstants.__Global.SSH2CipherStrings[TmpCounter];
          if (TmpCounter < 36) KexLine += ",";
        TmpCounter++; } while (!(TmpCounter == TmpVar + 1)); }
        KexLines.Add(KexLine);
      }  //for
      for (int i4 = 1; i4 <= 2; i4++) {  //for
        KexLine = "";
        TmpVar = 20;
        TmpCounter = 0;
        if (TmpCounter <= TmpVar) { do {
          KexLine += SBSSHConstants.__Global.SSH2MacStrings[TmpCounter];
          if (TmpCounter < 20) KexLine += ",";
        TmpCounter++; } while (!(TmpCounter == TmpVar + 1)); }
        KexLines.Add(KexLine);
      }  //for
      for (int i6 = 1; i6 <= 2; i6++) {  //for
        KexLine = "";
        TmpVar = 2;
        TmpCounter = 0;
        if (TmpCounter <= TmpVar) { do {
          KexLine += SBSSHConstants.__Global.SSH2CompStrings[TmpCounter];
          if (TmpCounter < 2) KexLine += ",";
        TmpCounter++; } while (!(TmpCounter == TmpVar + 1)); }
        KexLines.Add(KexLine);
      }  //for
    }

    /// <summary>
    /// Decompression callback that appends Size bytes of Buffer to FDecompressionBuffer and always
    /// returns true; Param is unused. Example: with 100 bytes already held and Size 50, the array
    /// grows to 150 and the new bytes land at offsets 100 to 149.
    /// </summary>
    protected internal bool DecomprFunc(byte[] Buffer, int Size, object Param) {
      bool result;
      int PrevSize;
      // A null buffer counts as empty, so the first chunk is copied to offset 0.
      if (FDecompressionBuffer == null) PrevSize = 0; else PrevSize = FDecompressionBuffer.Length;
      SBUtils.__Global.SetLength(ref FDecompressionBuffer, PrevSize + Size);
      SBBufferUtils.__Global.SBMove(Buffer, 0, FDecompressionBuffer, PrevSize, Size);
      result = true;
      return result;
    }

    /// <summary>
    /// Turns algorithm flags on or off, or swaps them, based on substrings of the server software
    /// name and on the server-type flags. The indexer and the set_*Algorithms calls take numeric
    /// positions.
    /// </summary>
    protected internal void AdjustCiphers() {
      int j;
      bool WorkVer2Known = false;
      string Ver = SBUtils.__Global.StringOfBytes(FServerSoftwareName);
      // Checks entries 0 to 8 of SSH_LEGACY_SERVERS. The first match replaces the whole algorithm
      // set with a small fixed one and stops the loop.
      for (j = 0; j <= 8; j++) {  //for
        if (SBStrUtils.__Global.StringIndexOf(Ver, SBSSHConstants.__Global.SSH_LEGACY_SERVERS[j]) >= 0) {
          ClearAllAlgorithms();
          set_PublicKeyAlgorithms(1, true);
          set_PublicKeyAlgorithms(0, true);
          this[(short)15] = true;
          this[(short)0] = true;
          set_KexAlgorithms(1, true);
          set_MacAlgorithms(0, true);
          set_MacAlgorithms(2, true);
          WorkVer2Known = true;
          break;
        }
      }  //for
      // These substring tweaks run even after a legacy match, because the early return on
      // WorkVer2Known comes only after the Integrated SSH Server block.
      if ((SBStrUtils.__Global.StringIndexOf(Ver, "SSH Secure Shell Windows NT Server") >= 0) || (SBStrUtils.__Global.StringIndexOf(Ver, "OpenSSH_3.6.1p2") >= 0)) {
        this[(short)7] = true;
        this[(short)5] = true;
      }
      if (SBStrUtils.__Global.StringIndexOf(Ver, "mod_sftp/0.9.") >= 0) {
        if (SBStrUtils.__Global.StringIndexOf(Ver, "mod_sftp/0.9.7") >= 0) {
          this[(short)7] = true;
          this[(short)16] = true;
          this[(short)5] = true;
          set_KexAlgorithms(2, true);
        }
        try {
          // Parses the text from position 13 onward as an integer. If that text is not a plain
          // integer, the catch logs the exception and falls back to 7.
          j = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(Ver, 13));
        }
        catch (Exception E) {
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSSHClient",
              "TElSSHClient", "AdjustCiphers", E);
          // With 7, neither version block below applies, so only the 0.9.7 adjustments can take
          // effect. A parsed 8 enables the first group; 9 or more also enables the second.
          j = 7;
        }
        if (j >= 8) {
          this[(short)7] = true;
          this[(short)5] = true;
          this[(short)16] = true;
          this[(short)18] = true;
          set_KexAlgorithms(2, true);
          if (j >= 9) {
            set_KexAlgorithms(3, true);
            set_KexAlgorithms(6, true);
            set_KexAlgorithms(7, true);
            set_KexAlgorithms(8, true);
            set_MacAlgorithms(8, true);
            set_MacAlgorithms(14, true);
            set_MacAlgorithms(15, true);
          }
        }
      }
      if (SBStrUtils.__Global.StringIndexOf(Ver, "SecureLink SSH Server") >= 0) {
        this[(short)29] = false;
        this[(short)30] = false;
      }
      if (SBStrUtils.__Global.StringIndexOf(Ver, "Integrated SSH Server") >= 0) {
        this[(short)29] = false;
        this[(short)30] = false;
        this[(short)2] = false;
        this[(short)3] = false;
        this[(short)4] = false;
      }
      // A legacy match stops here, so its minimal set is not changed by the product-specific rules
      // below.
      if (WorkVer2Known)
        return;
      // NOS-SSH and Tru64 both reset everything. If both substrings match, the Tru64 set wins
      // because its block clears all algorithms again.
      if (SBStrUtils.__Global.StringIndexOf(Ver, "NOS-SSH") >= 0) {
        ClearAllAlgorithms();
        set_PublicKeyAlgorithms(1, true);
        set_PublicKeyAlgorithms(0, true);
        this[(short)0] = true;
        set_KexAlgorithms(1, true);
        set_MacAlgorithms(0, true);
        WorkVer2Known = true;
      }
      if (SBStrUtils.__Global.StringIndexOf(Ver, "Tru64") >= 0) {
        ClearAllAlgorithms();
        this[(short)15] = true;
        this[(short)0] = true;
        set_KexAlgorithms(1, true);
        set_KexAlgorithms(0, true);
        set_MacAlgorithms(2, true);
        set_MacAlgorithms(0, true);
        set_PublicKeyAlgorithms(1, true);
        set_PublicKeyAlgorithms(0, true);
        WorkVer2Known = true;
      }
      if (WorkVer2Known)
        return;
      // From here on only the server-type flags decide. FreSSH clears and rebuilds the set, while
      // the other cases only turn individual algorithms off or swap them.
      if (FIsFreSSH)
      {
        ClearAllAlgorithms();
        set_PublicKeyAlgorithms(1, true);
        set_PublicKeyAlgorithms(0, true);
        this[(short)0] = true;
        this[(short)15] = true;
        set_KexAlgorithms(1, true);
        set_KexAlgorithms(0, true);
        set_MacAlgorithms(0, true);
        set_MacAlgorithms(2, true);
      }
      if (FIsMikrotik29) {
        set_MacAlgorithms(6, false);
        set_MacAlgorithms(5, false);
        set_MacAlgorithms(7, false);
      }
      if (FIsf7u12) {
        // Reuses j as the loop variable and turns off indexer entries 16 through 28, thirteen in
        // all.
        for (j = 16; j <= 28; j++)
          this[(short) j] = false;
      }
      if (FIsNewTectia) {
        set_MacAlgorithms(8, false);
        set_MacAlgorithms(9, false);
      }
      if (FIsCisco) {
        // Swaps 31 for 33 and 32 for 34, each only if the first was on. A disabled entry stays
        // disabled and its replacement is not forced on.
        if (this[(short)31]) {
          this[(short)31] = false;
          this[(short)33] = true;
        }
        if (this[(short)32]) {
          this[(short)32] = false;
          this[(short)34] = true;
        }
      }
    }

    /// <summary>
    /// Finalizes the SSH-1 and SSH-2 zlib contexts whose flags are set. Pending compressed output
    /// goes into a 64 KiB scratch array that is released without being sent. Each finally block
    /// clears its flag even if finalizing throws, so a failed teardown is not retried.
    /// </summary>
    protected internal void FinalizeZlib() {
      byte[] v = null;
      UInt32 Size;
      if (FSSH1ZlibInitialized) {
        try {
          Size = 65536u;
          // Size is passed by reference and may be changed by the call, so it is reset to 65536
          // before each finalize.
          SBUtils.__Global.SetLength(ref v, Convert.ToInt32(Size));
          SBZlib.__Global.FinalizeCompressionEx(ref FSSH1CompressionCtx, ref v, ref Size);
          SBZlib.__Global.FinalizeDecompressionEx(ref FSSH1DecompressionCtx);
        }
        finally {
          SBUtils.__Global.ReleaseArray(ref v);
          FSSH1ZlibInitialized = false;
        }
      }
      if (FSSH2ZlibInitialized) {
        try {
          Size = 65536u;
          SBUtils.__Global.SetLength(ref v, Convert.ToInt32(Size));
          SBZlib.__Global.FinalizeCompressionEx(ref FSSH2CompressionCtx, ref v, ref Size);
          SBZlib.__Global.FinalizeDecompressionEx(ref FSSH2DecompressionCtx);
        }
        finally {
          SBUtils.__Global.ReleaseArray(ref v);
          FSSH2ZlibInitialized = false;
        }
      }
    }

    /// <summary>
    /// Thread safety is the Enabled flag of the shared resource; SetThreadSafe writes that same
    /// flag.
    /// </summary>
    protected internal bool GetThreadSafe() {
      TElSSHClient this_ = this;
      bool result = this_.GetSharedResource().Enabled;
      return result;
    }

    protected internal void SetThreadSafe(bool Value) {
      TElSSHClient this_ = this;
      this_.GetSharedResource().Enabled = Value;
    }

    protected internal string GetServerSoftwareName() {
      string result;
      result = SBUtils.__Global.StringOfBytes(FServerSoftwareName);
      return result;
    }

    /// <summary>
    /// Before switching mechanisms, releases the current contexts and names through the old
    /// mechanism while it is still reachable. Passing the same mechanism again releases nothing.
    /// </summary>
    protected internal void SetGSSMechanism(TElGSSBaseMechanism Value) {
      if ((FGSSMechanism != null) && (FGSSMechanism != Value)) {
        if (FGSSContext != null)
          FGSSMechanism.ReleaseContext(ref FGSSContext);
        if (FGSSTargetName != null)
          FGSSMechanism.ReleaseName(ref FGSSTargetName);
        if (FGSSKEXContext != null)
          FGSSMechanism.ReleaseContext(ref FGSSKEXContext);
        if (FGSSKEXTargetName != null)
          FGSSMechanism.ReleaseName(ref FGSSKEXTargetName);
      }
      // Copies bits 64 and 32 from FAuthenticationTypes into FSSH2EnabledAuthTypes. Bits already
      // set are kept and none are cleared.
      if ((FAuthenticationTypes & 64) > 0)
        FSSH2EnabledAuthTypes |= 64;
      if ((FAuthenticationTypes & 32) > 0)
        FSSH2EnabledAuthTypes |= 32;
      FGSSMechanism = Value;
    }

    /// <summary>
    /// Parses a certificate key blob: a 4-byte count, each certificate as a 4-byte length plus
    /// data, then a 4-byte response count and each response as length plus data. The first
    /// certificate becomes the returned key, and certificates and responses are added to the given
    /// storages when those are not null. It allows 1 to 1000 certificates of at most 32768 bytes
    /// each, and at most 1000 responses, never more than the certificates. Any breach reports error
    /// 6 and closes the connection.
    /// </summary>
    protected internal TElSSHKey KeyBlob2Key(byte[] Blob, TElCustomCertStorage CertStorage, TElOCSPResponseStorage OCSPStorage) {
      TElSSHClient this_ = this;
      int p;
      int CertLen, ResponseLen, j;
      int nCertCnt;
      int nRespCnt;
      TElX509Certificate WorkCert;
      TElOCSPResponse WorkResponse;
      TElSSHKey result = null;
      p = 0;
      nRespCnt = 0;
      try {
        nCertCnt = (int)(SBSSHUtils.__Global.ReadLength(Blob, p, 4));
        // A zero count is rejected as well as large ones, so the blob must carry at least one
        // certificate.
        if (nCertCnt == 0 || nCertCnt > 1000) {
          this_.DoError(6);
          this_.CloseByError("Invalid packet");
          return result;
        }
        p = p + 4;
        for (j = 1; j <= nCertCnt; j++) {  //for
          CertLen = (int)(SBSSHUtils.__Global.ReadLength(Blob, p, 4));
          p = p + 4;
          // The length check happens after p has already moved past the length field, so the
          // certificate data starts at the new p.
          if (CertLen > 32768) {
            this_.DoError(6);
            this_.CloseByError("Invalid packet");
            return result;
          }
          WorkCert = null;
          try {
            WorkCert = new TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
            WorkCert.LoadFromBuffer(Blob, p, CertLen);
            p = p + CertLen;
            if (CertStorage != null)
              CertStorage.Add(WorkCert, true);
            // Only the first certificate, j equal to 1, is imported into the returned key; the
            // rest only go to CertStorage.
            if (j == 1) {
              result = new TElSSHKey();
              result.Import(WorkCert);
            }

          }
          finally {
             object obj = WorkCert;
            SBUtils.__Global.FreeAndNil(ref obj);
            WorkCert = (TElX509Certificate)obj;
          }  /*try-finally*/
        }  //for
        nRespCnt = (int)(SBSSHUtils.__Global.ReadLength(Blob, p, 4));
        // Example: a blob with 2 certificates may carry 0, 1 or 2 responses, while 3 is rejected.
        if ((nRespCnt > 1000) || (nRespCnt > nCertCnt)) {
          this_.DoError(6);
          this_.CloseByError("Invalid packet");
          return result;
        }
        p = p + 4;
        for (j = 1; j <= nRespCnt; j++) {  //for
          ResponseLen = (int)(SBSSHUtils.__Global.ReadLength(Blob, p, 4));
          if (ResponseLen > 32768) {
            this_.DoError(6);
            this_.CloseByError("Invalid packet");
            return result;
          }
          p = p + 4;
          WorkResponse = null;
          try {
            WorkResponse = new TElOCSPResponse();
            WorkResponse.Load(Blob, p, ResponseLen);
            p = p + ResponseLen;
            if (OCSPStorage != null)
              OCSPStorage.Add(WorkResponse);
          }
          finally {
            System.Object tempRef_WorkResponse = WorkResponse;
            SBUtils.__Global.FreeAndNil(ref tempRef_WorkResponse);
            WorkResponse = (TElOCSPResponse) tempRef_WorkResponse;
          }  /*try-finally*/
        }  //for
      }
      catch (Exception E) {
        // Any exception first discards a partly built key. The method then rethrows if
        // DefaultExceptionHandler returns true; otherwise it logs, reports error 6, closes the
        // connection and returns null.
        if (result != null)
        {
          Object TempObj = result;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          result = (TElSSHKey)TempObj;
        }
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this_.InternalObjectID)) throw;
        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
          SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this_.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "KeyBlob2Key", "Invalid packet, p.3");
        this_.DoError(6);
        this_.CloseByError("Invalid packet");
      }  /*try-except*/
      return result;
    }

    /// <summary>
    /// Index is an authentication-type bit, and the loop computes floor(log2(Index)) to choose the
    /// slot. Example: Index 8 shifts 8 to 4, 2 and 1, giving slot 3, while 0 and 1 both map to slot
    /// 0. A slot past the end, or a null array, yields 0.
    /// </summary>
    public int GetAuthTypePriorities(int Index) {
      int result;
      int LogInd;
      int I;
      LogInd = 0;
      I = Index; 
      while (I > 1) {
        I = I >> 1;
        LogInd++;
      } 
      if (LogInd < (((FAuthPriorities!=null)?FAuthPriorities.Length:0)))
        result = FAuthPriorities[LogInd];
      else
        result = 0;
      return result;
    }

    /// <summary>
    /// Uses the same bit-to-slot mapping as GetAuthTypePriorities; an out-of-range slot is silently
    /// ignored.
    /// </summary>
    public void SetAuthTypePriorities(int Index, int Value) {
      int LogInd;
      int I;
      LogInd = 0;
      I = Index; 
      while (I > 1) {
        I = I >> 1;
        LogInd++;
      } 
      if (LogInd < (((FAuthPriorities!=null)?FAuthPriorities.Length:0)))
        FAuthPriorities[LogInd] = Value;
    }

    protected internal TElSharedResource GetSharedResource() {
      TElSharedResource result;
      result = FSharedResource;
      return result;
    }

    /// <summary>
    /// Builds and sends the client identification line. The software name is cut at its first space
    /// and first hyphen and prefixed with the identifier for FVersion. It is then capped in length,
    /// stored without a line ending in FHandshakeParams, and sent with the server's line ending.
    /// </summary>
    protected internal void SendIdentificationString(bool SwitchState) {
      // When GetTimeLen is not 1, the configured name is replaced by a text carrying the remaining
      // day count before the line is built.
      if (SBUtils.__Global.GetTimeLen() != 1u)
        FSoftwareName = "SecureBlackbox_EVAL_expires_in_" + SBUtils.__Global.GetRemainingDays() + "_days";
      byte[] Str = SBUtils.__Global.BytesOfString(FSoftwareName);
      try {
        // Byte 32 is a space and 45 a hyphen; RFC 4253 forbids both in the software-version part
        // of the identification string.
        int i = SBStrUtils.__Global.SBPos((byte) 32, Str);
        if (i >= 0)
          Str = SBStrUtils.__Global.Copy(Str, 0, i - 0);
        i = SBStrUtils.__Global.SBPos((byte) 45, Str);
        if (i >= 0)
          Str = SBStrUtils.__Global.Copy(Str, 0, i - 0);
        // For any FVersion other than 1 or 2, no identifier prefix is added.
        if (FVersion == 1)
          Str = SBBufferUtils.__Global.SBConcatArrays(SBSSHConstants.__Global.SSH_15_IDENTIFIER, Str);
        else
          if (FVersion == 2)
          Str = SBBufferUtils.__Global.SBConcatArrays(SBSSHConstants.__Global.SSH_20_IDENTIFIER, Str);
        {
          byte[] stackArray0 = Str;
          // Anything over 253 bytes is cut to 252, so with a two-byte CR LF the line is at most
          // 254 bytes, within the 255-byte limit of RFC 4253.
          if ((((stackArray0!=null)?stackArray0.Length:0) > 253))
            Str = SBStrUtils.__Global.Copy(Str, 0, 252);
        }
        // Stored before the line ending is appended, because the SSH exchange hash uses the
        // version string without CR LF.
        FHandshakeParams.ClientVersionString = SBStrUtils.__Global.SBCopy(Str);
        {
          byte[] stackArray1 = FServerNewLine;
          // If no server line ending is known yet, CR LF is used and kept in FServerNewLine for
          // later sends.
          if (((((stackArray1!=null)?stackArray1.Length:0) == 0)))
            FServerNewLine = SBConstants.__Global.CRLFByteArray;
        }
        Str = SBBufferUtils.__Global.SBConcatArrays(Str, FServerNewLine);
        if (SwitchState)
          FClientState = TSSHClientState.csIdentificationLineSent;
        if (FObfuscatePackets) {
          TElSSHClient this_ = this;
          this_.ObfuscateOutput(Str, 0, Str.Length);
        }
        TElSSHClient this_1 = this;
        this_1.DoSend(Str, Str.Length);
      }
      finally {
        SBUtils.__Global.ReleaseArray(ref Str);
      }
    }

    /// <summary>
    /// Sends a prefix ahead of SSH traffic: a 16-byte seed, four fixed bytes, a 4-byte big-endian
    /// padding length i, then i random bytes. Bytes from offset 16 on pass through the output
    /// transform set up just before, while the seed itself goes out unchanged. Example: i = 300
    /// gives a 324-byte buffer whose bytes 20 to 23 are 0, 0, 1, 44.
    /// </summary>
    protected internal void SendObfuscationSeed() {
      TElSSHClient this_ = this;
      byte[] buf = null;

      this_.InitializeObfuscation(false);
        int i = (int)(SBRandom.__Global.SBRndGenerate(8192));
        SBUtils.__Global.SetLength(ref buf, 24 + i);
        SBBufferUtils.__Global.SBMove(FObfuscationSeed, 0, buf, 0, 16);
        buf[16] = (byte)11;
        buf[17] = (byte)245;
        buf[18] = (byte)202;
        buf[19] = (byte)126;
        buf[20] = (byte)(i >> 24);
        buf[21] = (byte)((i >> 16) & 255);
        buf[22] = (byte)((i >> 8) & 255);
        buf[23] = (byte)(i & 255);
        SBRandom.__Global.SBRndGenerate(buf, 24, i);
        this_.ObfuscateOutput(buf, 16, i + 8);
        try {
          TElSSHClient this_1 = this;
          this_1.DoSend(buf, buf.Length);
          // The flag and the incoming byte counter are reset only if DoSend returns without
          // throwing; the buffer is released either way.
          FObfuscationSeedSent = true;
          FInBufferDeobfuscatedBytes = 0;
        }
        finally {
          SBUtils.__Global.ReleaseArray(ref buf);
        }
    }

    /// <summary>
    /// Channel data is refused with error 222 while the client is not active. Otherwise it goes to
    /// the SSH-1 or SSH-2 sender, and any other version sends nothing.
    /// </summary>
    protected internal override void SendTunnelData(int RemoteChannel, byte[] Buffer, int Offset, int Size) {
      TElSSHClient this_ = this;
      if (!FActive) {
        this_.DoError(222);
        return;
      } //if
      if (FVersion == 1)
        this_.SSH1SendTunnelData(RemoteChannel, Buffer, Offset, Size);
      else
        if (FVersion == 2)
        this_.SSH2SendTunnelData(RemoteChannel, Buffer, Offset, Size);
    }
    
    /// <summary>
    /// SSH-1 is given a single buffer, so the two parts are copied into one; SSH-2 receives both
    /// parts unmerged.
    /// </summary>
    protected internal void SendTunnelData2(int RemoteChannel, byte[] Buffer1, int Offset1, int Size1, byte[] Buffer2, int Offset2, int Size2) {
      TElSSHClient this_ = this;
      byte[] ConcatBuffer = null;
      if (!FActive) {
        this_.DoError(222);
        return;
      }
      if (FVersion == 1) {
        SBUtils.__Global.SetLength(ref ConcatBuffer, Size1 + Size2);
        SBBufferUtils.__Global.SBMove(Buffer1, Offset1, ConcatBuffer, 0, Size1);
        SBBufferUtils.__Global.SBMove(Buffer2, Offset2, ConcatBuffer, Size1, Size2);
        TElSSHClient this_1 = this;
        this_1.SSH1SendTunnelData(RemoteChannel, ConcatBuffer, 0, ConcatBuffer.Length);
      } else if (FVersion == 2)
        this_.SSH2SendTunnelData2(RemoteChannel, Buffer1, Offset1, Size1, Buffer2, Offset2, Size2);
    }

    /// <summary>
    /// Signals are sent only for SSH-2; under SSH-1 the call does nothing.
    /// </summary>
    protected internal override void SendTunnelSignal(int RemoteChannel, byte[] Signal) {
      TElSSHClient this_ = this;
      if (FVersion == 2)
        this_.SSH2SendChannelRequestSignal(RemoteChannel, Signal);
    }

    /// <summary>
    /// EOF is likewise sent only under SSH-2.
    /// </summary>
    protected internal override void SendTunnelEOF(int RemoteChannel) {
      TElSSHClient this_ = this;
      if (FVersion == 2)
        this_.SSH2SendChannelEOF(RemoteChannel);
    }

    /// <summary>
    /// The SSH-1 call takes rows before columns, unlike the SSH-2 one, and any version other than 2
    /// goes down the SSH-1 path.
    /// </summary>
    protected internal override void SendTerminalResize(int RemoteChannel, int Cols, int Rows, int Width, int Height) {
      TElSSHClient this_ = this;
      if (FVersion == 2)
        this_.SSH2SendChannelRequestWindowChange(RemoteChannel, Cols, Rows, Width, Height);
      else
        this_.SSH1SendWindowSize(Rows, Cols, Width, Height);
    }

    /// <summary>
    /// The as-cast yields null for a connection that is not a client tunnel connection, and that
    /// null is passed on unchanged.
    /// </summary>
    protected internal override void CloseTunnel(TElSSHTunnelConnection Tunnel, bool FlushCachedData = false) {
      TElSSHClient this_ = this;
      if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this_.InternalObjectID, "SSH", "SBSSHClient",
          "TElSSHClient", "CloseTunnel", "");
      if (FVersion == 1)
        this_.SSH1CloseTunnel(Tunnel as TElSSHClientTunnelConnection);
      else
        if (FVersion == 2)
        this_.SSH2CloseTunnel(Tunnel as TElSSHClientTunnelConnection, FlushCachedData);
    }

    protected internal override void ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data = null, TElCustomSSHTunnelParams Params = null) {
      TElSSHClient this_ = this;
      if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this_.InternalObjectID, "SSH", "SBSSHClient",
          "TElSSHClient", "ConnectTunnel", "");
      if (FVersion == 1)
        this_.SSH1ConnectTunnel(Tunnel, Data);
      else
        if (FVersion == 2)
        this_.SSH2ConnectTunnel(Tunnel, Data, Params);
    }

    protected internal override void CancelTunnel(TElCustomSSHTunnel Tunnel) {
      TElSSHClient this_ = this;
      if (FVersion == 2 &&  (Tunnel as TElRemotePortForwardSSHTunnel) != null) {
        string Host;
        if ((Tunnel as TElRemotePortForwardSSHTunnel).UseDefaultBindAddress) 
          Host = "0.0.0.0";
        else 
          Host = (Tunnel as TElRemotePortForwardSSHTunnel).Host;
        this_.SSH2SendGlobalRequestCancelTcpIpForward(SBUtils.__Global.BytesOfString(Host), (UInt16)((Tunnel as TElRemotePortForwardSSHTunnel).Port));
        SBUtils.__Global.ReleaseString(ref Host);
      }
    }

    /// <summary>
    /// Re-initialising first calls FinalizeZlib, which tears down the existing contexts of both
    /// versions, not only the one being replaced. It then creates a fresh compression context at
    /// FCompressionLevel and a fresh decompression context.
    /// </summary>
    protected internal void InitZlib(bool SSHVer2) {
      TElSSHClient this_ = this;
      if (SSHVer2) {
        if (FSSH2ZlibInitialized) this_.FinalizeZlib();
        SBZlib.__Global.InitializeCompression(ref FSSH2CompressionCtx, FCompressionLevel);
        SBZlib.__Global.InitializeDecompression(ref FSSH2DecompressionCtx);
        FSSH2ZlibInitialized = true;
      } else { /* not SSHVer2 */
        if (FSSH1ZlibInitialized) this_.FinalizeZlib();
        SBZlib.__Global.InitializeCompression(ref FSSH1CompressionCtx, FCompressionLevel);
        SBZlib.__Global.InitializeDecompression(ref FSSH1DecompressionCtx);
        FSSH1ZlibInitialized = true;
      }
    }
    #endregion
  }
} // namespace SBSSHClient

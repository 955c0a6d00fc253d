/*
 * Shared SSH types: an interface for objects that hold authentication handlers, parameter structs
 * for key exchange and negotiated algorithms, and the delegate and enum types used by SSH events
 * and state. Copying one of the structs copies its array references, so the copies share array
 * contents. A default struct instance has every byte array null and every int 0.
 */
using SBMath;
using SBUtils;
using System;

namespace SBSSHCommon {
/// <summary>
/// Lets code reach a control and manage its authentication handlers by add, remove and positional
/// lookup without knowing the container's concrete type.
/// </summary>
public interface IElSSHAuthHandlerContainer {

	TElSSHClass GetControl();

	void AddAuthHandler(TElSSHAuthHandler Handler);

	void RemoveAuthHandler(TElSSHAuthHandler Handler);

	TElSSHAuthHandler GetAuthHandler(int index);
}

/// <summary>
/// TC25519Params and TC448Params have the same three array fields, yet they are distinct types with
/// no conversion between them.
/// </summary>
public struct TC25519Params {
	public byte[] PrivateKey;
	public byte[] PublicKey;
	public byte[] K;
}

public struct TC448Params {
	public byte[] PrivateKey;
	public byte[] PublicKey;
	public byte[] K;
}

#pragma warning disable 1591
/// <summary>
/// Warning 1591, for missing XML comments on public types, is turned off from here until the
/// restore after TTunnelEvent.
/// </summary>
public struct TDHParams {
	public TLInt P;
	public TLInt G;
	public TLInt Q;
	public TLInt X;
	public TLInt E;
	public TLInt K;
}

public struct TECDHParams {
	public int CurveID;
	public byte[] D;
	public byte[] QX;
	public byte[] QY;
	public byte[] Q;
	public byte[] K;
}

public struct THandshakeParams {
	public byte[] ClientVersionString;
	public byte[] ServerVersionString;
	public byte[] ClientKexInit;
	public byte[] ServerKexInit;
	public byte[] PubHostKey;
	public byte[] Min;
	public byte[] Max;
	public byte[] N;
	public byte[] P;
	public byte[] G;
	public byte[] E;
	public byte[] F;
}

public struct THybridParams {
	public int MLKEMParams;
	public int Curve;
	public byte[] PrivateKeyPQ;
	public byte[] PublicKeyPQ;
	public int PQReplyLen;
	public byte[] K;
}

public struct TRSAParams {
	public TLInt Modulus;
	public TLInt PublicExponent;
	public TLInt PrivateExponent;
}

public enum TSBSSHAuthOrder {
	aoDefault,
	aoKbdIntLast,
	aoCustom
}

public enum TSBSSHPredefinedConfiguration {
	shpcDefault,
	shpcCompatible,
	shpcComprehensiveInsecure,
	shpcHighlySecure
}

public enum TSBSSHStrictKexMode {
	skmUnaware,
	skmTry,
	skmTryOrUseUnaffectedAlgs,
	skmRequire
}

public enum TSSH1State {
	stNotEncrypted,
	stEncrypted
}

/// <summary>
/// Each algorithm, block size, MAC key, compression and language field appears once with a CS
/// suffix and once with an SC suffix, so the two directions can hold different values;
/// HashAlgorithm and SessionID appear only once.
/// </summary>
public struct TSSH2Params {
	public int KexAlgorithm;
	public int ServerHostKeyAlgorithm;
	public int EncryptionAlgorithmCS;
	public int EncryptionAlgorithmSC;
	public int EncCSBlockSize;
	public int EncSCBlockSize;
	public int MacAlgorithmCS;
	public int MacAlgorithmSC;
	public byte[] MacKeyCS;
	public byte[] MacKeySC;
	public int CompAlgorithmCS;
	public int CompAlgorithmSC;
	public int LanguageCS;
	public int LanguageSC;
	public int HashAlgorithm;
	public byte[] SessionID;
}

public delegate void TSSHAuthenticationAttemptEvent(System.Object Sender, int AuthType, System.Object AuthParam);

public delegate void TSSHAuthenticationFailedEvent(System.Object Sender, int AuthenticationType);

/// <summary>
/// Echo is a bool array passed beside the Prompts list; Responses is not ref, so a handler can
/// change its contents but not replace it.
/// </summary>
public delegate void TSSHAuthenticationKeyboardEvent(System.Object Sender, SBStringList.TElStringList Prompts, bool[] Echo, SBStringList.TElStringList Responses);

public delegate void TSSHAuthenticationStartEvent(System.Object Sender, int SupportedAuths);

public delegate void TSSHAuthenticationSucceededEvent(System.Object Sender, int AuthenticationType);

public delegate void TSSHBannerEvent(System.Object Sender, byte[] Text, byte[] Language);

public delegate void TSSHCertificateValidateEvent(System.Object Sender, SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOCSPStorage.TElOCSPResponseStorage OCSPStorage, ref bool Validate);

public delegate void TSSHChannelCloseEvent(System.Object Sender, TSSHCloseType CloseType);

public delegate void TSSHCloseConnectionEvent(System.Object Sender);

public enum TSSHCloseType {
	ctReturn,
	ctSignal,
	ctError
}

public delegate void TSSHCommandCompletedEvent(System.Object Sender, string Command, int ExitStatus, string ExitMessage, string ExitSignal);

public delegate void TSSHCommandExecutionEvent(System.Object Sender, string Command, int CommandIdx);

public delegate void TSSHDataEvent(System.Object Sender, byte[] Buffer);

public delegate void TSSHDebugEvent(System.Object Sender, string DebugStr);

/// <summary>
/// CloseChannel is ref, so a handler can change it and the raiser reads it after the call.
/// </summary>
public delegate void TSSHEOFEvent(System.Object Sender, ref bool CloseChannel);

public delegate void TSSHErrorEvent(System.Object Sender, int ErrorCode);

public delegate void TSSHKexInitReceivedEvent(System.Object Sender, SBStringList.TElStringList KexLines);

public delegate void TSSHKeyValidateEvent(System.Object Sender, SBSSHKeyStorage.TElSSHKey ServerKey, ref bool Validate);

/// <summary>
/// With several handlers attached, invoking this delegate returns only the last handler's bool.
/// </summary>
public delegate bool TSSHMessageLoopEvent();

public delegate void TSSHOpenConnectionEvent(System.Object Sender);

public delegate void TSSHPasswordChangeRequestEvent(System.Object Sender, string Prompt, ref string NewPassword, ref bool Cancel);

public delegate void TSSHPrivateKeyNeededEvent(System.Object Sender, SBSSHKeyStorage.TElSSHKey Key, ref bool Skip);

/// <summary>
/// Written is out, so every handler must assign it; Buffer is ref and may be replaced.
/// </summary>
public delegate void TSSHReceiveEvent(System.Object Sender, ref byte[] Buffer, int MaxSize, out int Written);

public enum TSSHReceiveState {
	rsRecordHeaderWanted,
	rsRecordWanted,
	rsMACWanted
}

/// <summary>
/// SignedData is the only ref argument, so it is the one value a handler returns.
/// </summary>
public delegate void TSSHRemoteSignEvent(System.Object Sender, SBSSHKeyStorage.TElSSHKey Key, string SigAlg, string SigAlgParam, int HashAlg, byte[] Data, ref byte[] SignedData);

public delegate void TSSHSendEvent(System.Object Sender, byte[] Buffer);

public enum TSSHStandardAlgorithmPriorityTemplate {
	sapDefault,
	sapDefinite,
	sapUniform
}

/// <summary>
/// Allow is ref, so when several handlers are attached the last one's value decides.
/// </summary>
public delegate void TSSHTunnelRequestEvent(System.Object Sender, TElCustomSSHTunnel Tunnel, ref bool Allow);

public enum TSSHTunnelType {
	ttLocalPortToRemoteAddress,
	ttRemotePortToLocalAddress,
	ttX11,
	ttAuthenticationAgent,
	ttSubsystem,
	ttCommand,
	ttShell
}

public delegate void TSSHWindowChangedEvent(System.Object Sender, int Cols, int Rows, int Width, int Height);

public delegate void TTunnelDataEvent(System.Object Sender, TElSSHTunnelConnection TunnelConnection, byte[] Buffer);

public delegate void TTunnelErrorEvent(System.Object Sender, int Error, System.Object Data);

public delegate void TTunnelEvent(System.Object Sender, TElSSHTunnelConnection TunnelConnection);
#pragma warning restore 1591

}

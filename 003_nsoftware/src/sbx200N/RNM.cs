/*
 * Declares callback contracts. Each interface lists Fire-prefixed methods for errors,
 * notifications, signature and timestamp results, storing or retrieving certificates, CRLs and
 * OCSP responses, and connection or session changes. Several interfaces extend others, adding
 * storage, retrieval and TLS-validation methods on top of a smaller shared set. Standalone
 * delegates repeat the parameter lists of some of these methods. Array parameters such as bool[],
 * int[] and string[] are reference objects, so anything an implementer writes into an element is
 * visible to the caller once the call returns.
 */
using System;
using System.Runtime.CompilerServices;

namespace sbx200N {
	/// <summary>
	/// The smallest signing-side contract has three members: an (int, string) error, an
	/// external-sign method taking four strings and a string[], and a two-string notification.
	/// </summary>
	public interface vBB {

		void FireError(int p0, string p1);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Adds three store methods and TLS validation to vBB, so an implementer must supply seven
	/// methods: the four here plus the three inherited ones.
	/// </summary>
	public interface vBN : sbx200N.vBB {

		/// <summary>
		/// The string[] is the caller's own array object, so entries set here are seen by the
		/// caller after return.
		/// </summary>
		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		/// <summary>
		/// The bool[] is shared with the caller in the same way, which lets a handler pass a yes/no
		/// value back.
		/// </summary>
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	/// <summary>
	/// Declares its fourteen members directly rather than through inheritance. Only vrB has the
	/// same members, plus one more.
	/// </summary>
	public interface vBU {

		void FireError(int p0, string p1);

		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		/// <summary>
		/// The int is marked with the DX attribute named SignatureValidity. The same pairing recurs
		/// wherever a signature validity int appears, and ChainValidity marks chain results.
		/// </summary>
		void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [DX("SignatureValidity")] int p3);

		void FireTimestampFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		/// <summary>
		/// The seven parameters are a string, two byte arrays, a string, two attributed ints and a
		/// final plain int. The delegate vXi has the same list.
		/// </summary>
		void FireTimestampValidated(string p0, byte[] p1, byte[] p2, string p3, [DX("SignatureValidity")] int p4, [DX("ChainValidity")] int p5, int p6);

		/// <summary>
		/// Same parameter list as the delegate vXE: a string and two ints.
		/// </summary>
		void FireChainValidated(string p0, [DX("ChainValidity")] int p1, int p2);

		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		/// <summary>
		/// Each Retrieve method takes one string, the same shape as the delegates vXJ, vXT and vXg.
		/// </summary>
		void FireRetrieveCertificate(string p0);

		void FireRetrieveCRL(string p0);

		void FireRetrieveOCSPResponse(string p0);

		void FireNotification(string p0, string p1);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	/// <summary>
	/// Unlike in vHP and vHm, the password method here takes only the bool[], with no string before
	/// it.
	/// </summary>
	public interface vBi {

		void FireError(int p0, string p1);

		void FireDecryptionPasswordNeeded(bool[] p0);

		void FireNotification(string p0, string p1);
	}

	public interface vBy {

		void FireError(int p0, string p1);

		void FireNotification(string p0, string p1);
	}

	public interface vHP {

		void FireError(int p0, string p1);

		/// <summary>
		/// After a string and a long, this passes an int[], a string[] and a bool[], and the
		/// handler can write into any of the three.
		/// </summary>
		void FireBeforeExtractFile(string p0, long p1, int[] p2, string[] p3, bool[] p4);

		void FireAfterExtractFile(string p0, long p1, int p2);

		/// <summary>
		/// Four longs and then a bool[]. FireProgress in vHm has exactly this signature.
		/// </summary>
		void FireProgress(long p0, long p1, long p2, long p3, bool[] p4);

		void FireRecipientFound(byte[] p0, bool p1);

		void FireDecryptionPasswordNeeded(string p0, bool[] p1);

		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Nine members. FireBeforeAuth takes no arguments at all.
	/// </summary>
	public interface vHU {

		void FireBeforeAuth();

		void FireCertificateValidate(string p0, bool[] p1);

		void FireCommand(string p0);

		void FireCommandReply(string p0, string p1);

		void FireCommandReplyData(string p0, string p1);

		void FireError(int p0, string p1);

		/// <summary>
		/// This progress method takes two longs, not the four used in vHP and vHm.
		/// </summary>
		void FireProgress(long p0, long p1, bool[] p2);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireNotification(string p0, string p1);
	}

	public interface vHm {

		void FireError(int p0, string p1);

		/// <summary>
		/// Passes an int[], a string[] and a second int[] after a string and a long, so a handler
		/// can set three values. The before and after methods below take plain values only.
		/// </summary>
		void FirePrepareFile(string p0, long p1, int[] p2, string[] p3, int[] p4);

		void FireBeforeCompressFile(string p0, long p1, int p2);

		void FireAfterCompressFile(string p0, long p1, int p2);

		void FireProgress(long p0, long p1, long p2, long p3, bool[] p4);

		void FireRecipientFound(byte[] p0, bool p1);

		void FireDecryptionPasswordNeeded(string p0, bool[] p1);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Every member except FireAccept and FireNotification takes a long first. vvW declares the
	/// same members, with FireStatusRequest in place of FireTimestampRequest.
	/// </summary>
	public interface vHv {

		void FireAuthAttempt(long p0, string p1, string p2, bool[] p3);

		void FireAccept(string p0, int p1, bool[] p2);

		/// <summary>
		/// This error method puts a long before the int and string, unlike the (int, string) form
		/// used elsewhere, including in vUk.
		/// </summary>
		void FireError(long p0, int p1, string p2);

		void FireConnect(long p0, string p1, int p2);

		void FireDisconnect(long p0);

		void FireTLSEstablished(long p0);

		/// <summary>
		/// The two string[] arguments after the long and the string let the handler supply two
		/// string values.
		/// </summary>
		void FireTLSPSK(long p0, string p1, string[] p2, string[] p3);

		void FireTLSShutdown(long p0);

		void FireCertificateValidate(long p0, bool[] p1);

		void FireTimestampRequest(long p0, string p1, byte[] p2, string[] p3, bool[] p4);

		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Adds the three store methods and TLS validation to vXs. vNJ adds the same four to vNg, and
	/// vXs and vNg declare identical members. A class implementing one still has to list the other
	/// to count as implementing it too.
	/// </summary>
	public interface vNH : vXs {

		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	public interface vNJ : vNg {

		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	public interface vNO {

		void FireError(int p0, string p1);

		void FireNotification(string p0, string p1);
	}

	public interface vNX {

		void FireError(int p0, string p1);

		void FireReferenceValidated(string p0, string p1, string p2, int p3, bool p4);

		void FireResolveReference(string p0, int p1);

		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [DX("XMLSignatureValidity")] int p3);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Delegate taking a DU value and a string.
	/// </summary>
	public delegate void vNc(DU p0, string p1);

	public interface vNg {

		void FireError(int p0, string p1);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireResolveReference(string p0, int p1);

		/// <summary>
		/// Both format methods take a string[] first, so the handler can write a replacement into
		/// it. FireFormatElement takes a second string[] as well.
		/// </summary>
		void FireFormatText(string[] p0, int p1, int p2, string p3);

		void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);

		void FireNotification(string p0, string p1);
	}

	public interface vNl {

		void FireError(int p0, string p1);

		void FireResolveReference(string p0, int p1);

		void FireReferenceValidated(string p0, string p1, string p2, int p3, bool p4);

		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [DX("XMLSignatureValidity")] int p3);

		void FireNotification(string p0, string p1);
	}

	public interface vNr {

		void FireError(int p0, string p1);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Adds ten timestamp, chain, store, retrieve and TLS methods to vNl. vXl adds the same ten to
	/// vNX, and vNl and vNX declare the same six members, only in a different order.
	/// </summary>
	public interface vNs : sbx200N.vNl {

		void FireTimestampFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireTimestampValidated(string p0, byte[] p1, byte[] p2, string p3, [DX("SignatureValidity")] int p4, [DX("ChainValidity")] int p5, int p6);

		void FireChainValidated(string p0, [DX("ChainValidity")] int p1, int p2);

		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		void FireRetrieveCertificate(string p0);

		void FireRetrieveCRL(string p0);

		void FireRetrieveOCSPResponse(string p0);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	/// <summary>
	/// Groups a string, a DateTime, a byte array and a certificate array. Copying the struct copies
	/// all four fields, but both arrays stay shared by reference between the copies.
	/// </summary>
	internal struct vQr {

		internal string U;

		internal DateTime X;

		internal byte[] a;

		internal SBX509.TElX509Certificate[] b;
	}

	/// <summary>
	/// Delegate taking an object, an int, a string and an int.
	/// </summary>
	public delegate void vUQ(object p0, int p1, string p2, int p3);

	public interface vUU {

		void FireError(int p0, string p1);

		void FireNotification(string p0, string p1);

		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [DX("XMLSignatureValidity")] int p3);
	}

	public interface vUZ {

		void FireError(int p0, string p1);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		void FireNotification(string p0, string p1);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	public interface vUg {

		void FireError(int p0, string p1);

		void FireNotification(string p0, string p1);
	}

	public interface vUk {

		void FireError(int p0, string p1);

		void FireAccept(string p0, int p1, bool[] p2);

		void FireConnect(long p0, string p1, int p2);

		void FireDisconnect(long p0);

		void FireSessionClosed(long p0);

		void FireSessionEstablished(long p0, string p1);

		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Adds two attachment methods to PT. Only the send one takes a bool[] that the handler can
	/// write into.
	/// </summary>
	public interface vUl : sbx200N.PT {

		void FireBeforeReceiveAttachment();

		void FireBeforeSendAttachment(bool[] p0);
	}

	public interface vUr {

		void FireError(int p0, string p1);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// vXA, vXD and vXZ share the (byte[], string[]) shape of the store methods. Because they are
	/// distinct delegate types, an instance of one cannot be assigned to another without wrapping
	/// it.
	/// </summary>
	public delegate void vXA(byte[] p0, string[] p1);

	/// <summary>
	/// Ten members. It combines the recipient and decryption-info methods of vXU with signature,
	/// chain, timestamp and TLS methods.
	/// </summary>
	public interface vXB {

		void FireError(int p0, string p1);

		void FireDecryptionInfoNeeded(bool[] p0);

		void FireRecipientFound(string p0, byte[] p1, byte[] p2, bool p3);

		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [DX("SignatureValidity")] int p3);

		void FireChainValidated(string p0, [DX("ChainValidity")] int p1, int p2);

		void FireTimestampFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireTimestampValidated(string p0, byte[] p1, byte[] p2, string p3, [DX("SignatureValidity")] int p4, [DX("ChainValidity")] int p5, int p6);

		void FireNotification(string p0, string p1);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	public delegate void vXD(byte[] p0, string[] p1);

	public delegate void vXE(string p0, int p1, int p2);

	public delegate void vXJ(string p0);

	public interface vXN {

		void FireError(int p0, string p1);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Same parameter list as every FireSignatureFound and FireTimestampFound here: a string, two
	/// byte arrays, a bool and two bool arrays.
	/// </summary>
	public delegate void vXQ(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

	public delegate void vXT(string p0);

	/// <summary>
	/// Five members. vXv declares these same five plus FireExternalSign and FireTLSCertValidate,
	/// without inheriting from this interface.
	/// </summary>
	public interface vXU {

		void FireError(int p0, string p1);

		void FireDecryptionInfoNeeded(bool[] p0);

		void FireRecipientFound(string p0, byte[] p1, byte[] p2, bool p3);

		/// <summary>
		/// Same parameter list as the ExternalSign methods that don't start with a long: four
		/// strings and then a string[].
		/// </summary>
		void FireExternalDecrypt(string p0, string p1, string p2, string p3, string[] p4);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// The members of vXs without FireExternalSign and FireResolveReference.
	/// </summary>
	public interface vXW {

		void FireError(int p0, string p1);

		void FireFormatText(string[] p0, int p1, int p2, string p3);

		void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);

		void FireNotification(string p0, string p1);
	}

	public delegate void vXZ(byte[] p0, string[] p1);

	public delegate void vXg(string p0);

	public delegate void vXi(string p0, byte[] p1, byte[] p2, string p3, int p4, int p5, int p6);

	public interface vXl : sbx200N.vNX {

		void FireTimestampFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireTimestampValidated(string p0, byte[] p1, byte[] p2, string p3, [DX("SignatureValidity")] int p4, [DX("ChainValidity")] int p5, int p6);

		void FireChainValidated(string p0, [DX("ChainValidity")] int p1, int p2);

		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		void FireRetrieveCertificate(string p0);

		void FireRetrieveCRL(string p0);

		void FireRetrieveOCSPResponse(string p0);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	public interface vXs {

		void FireError(int p0, string p1);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireResolveReference(string p0, int p1);

		void FireFormatText(string[] p0, int p1, int p2, string p3);

		void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);

		void FireNotification(string p0, string p1);
	}

	public interface vXv {

		void FireError(int p0, string p1);

		void FireDecryptionInfoNeeded(bool[] p0);

		void FireRecipientFound(string p0, byte[] p1, byte[] p2, bool p3);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireExternalDecrypt(string p0, string p1, string p2, string p3, string[] p4);

		void FireNotification(string p0, string p1);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	/// <summary>
	/// Adds one external-sign method to kW, taking a long first.
	/// </summary>
	public interface vcB : sbx200N.kW {

		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
	}

	/// <summary>
	/// FireOperationError takes four strings, none of which a handler can write back. FireProgress
	/// and FireCertificateValidate each end with a bool[] that it can.
	/// </summary>
	public interface vcE {

		void FireError(int p0, string p1);

		void FireProgress(long p0, long p1, bool[] p2);

		void FireCertificateValidate(string p0, bool[] p1);

		void FireListEntry(string p0);

		void FireOperationError(string p0, string p1, string p2, string p3);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Fifteen members: all of vBU's plus FireFileExtractionStart, which passes a string[] after a
	/// string, a long and a string.
	/// </summary>
	public interface vrB {

		void FireError(int p0, string p1);

		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [DX("SignatureValidity")] int p3);

		void FireChainValidated(string p0, int p1, int p2);

		void FireTimestampFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);

		void FireTimestampValidated(string p0, byte[] p1, byte[] p2, string p3, [DX("SignatureValidity")] int p4, [DX("ChainValidity")] int p5, int p6);

		void FireStoreCertificate(byte[] p0, string[] p1);

		void FireStoreCRL(byte[] p0, string[] p1);

		void FireStoreOCSPResponse(byte[] p0, string[] p1);

		void FireRetrieveCertificate(string p0);

		void FireRetrieveCRL(string p0);

		void FireRetrieveOCSPResponse(string p0);

		void FireFileExtractionStart(string p0, long p1, string p2, string[] p3);

		void FireNotification(string p0, string p1);

		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}

	public interface vrJ {

		void FireError(int p0, string p1);

		void FireAuthAttempt(long p0, string p1, string p2, bool[] p3);

		void FireRequest(long p0, string p1, string p2, bool[] p3);

		void FireDestroyAction(long p0, string p1, int p2, int p3, bool[] p4);

		/// <summary>
		/// Passes a string[], an int[] and a string[], and the handler can write into each of them.
		/// The After methods then take the long with a single string.
		/// </summary>
		void FireBeforeGenerateKey(long p0, string[] p1, int[] p2, string[] p3);

		void FireBeforeGenerateCert(long p0);

		void FireAfterGenerateKey(long p0, string p1);

		void FireAfterGenerateCert(long p0, string p1);

		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Adds five methods that start with a long to ZJ. FireQueryQuota passes two long[] arrays that
	/// the handler can fill.
	/// </summary>
	public interface vvB : ZJ {

		void FireAuthAttempt(long p0, string p1, string p2, bool[] p3);

		void FireQueryQuota(long p0, string p1, long[] p2, long[] p3);

		void FireBeforeRequest(long p0, string p1, string p2, bool[] p3);

		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);

		void FireFileError(long p0, string p1, int p2);
	}

	/// <summary>
	/// Seventeen members, each declared directly.
	/// </summary>
	public interface vvD {

		void FireError(int p0, string p1);

		void FireKnownKeyReceived(int p0, int p1, string p2);

		/// <summary>
		/// Ends with an int[] the handler can write into, while the known-key method above takes
		/// plain values only.
		/// </summary>
		void FireUnknownKeyReceived(int p0, int p1, string p2, int[] p3);

		void FireAuthFailed(int p0);

		void FireAuthSucceeded();

		void FireAuthAttempt(int p0);

		void FireBanner(byte[] p0, byte[] p1);

		void FirePasswordChangeRequest(string p0, string[] p1, bool[] p2);

		void FirePrivateKeyNeeded(bool[] p0);

		void FireConnect();

		void FireDisconnect(int p0);

		void FireCommandCompleted(string p0, int p1, string p2, string p3);

		void FireCommandStart(string p0);

		void FireDataReceived(int p0, int p1, int p2);

		void FireDataSent(int p0, int p1);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// The same nine members as vHU, except that this interface has FireCommandData where vHU has
	/// FireCommandReplyData; both take two strings.
	/// </summary>
	public interface vvU {

		void FireCertificateValidate(string p0, bool[] p1);

		void FireCommand(string p0);

		void FireCommandData(string p0, string p1);

		void FireCommandReply(string p0, string p1);

		void FireBeforeAuth();

		void FireError(int p0, string p1);

		void FireProgress(long p0, long p1, bool[] p2);

		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);

		void FireNotification(string p0, string p1);
	}

	public interface vvW {

		void FireAuthAttempt(long p0, string p1, string p2, bool[] p3);

		void FireAccept(string p0, int p1, bool[] p2);

		void FireError(long p0, int p1, string p2);

		void FireConnect(long p0, string p1, int p2);

		void FireDisconnect(long p0);

		void FireTLSEstablished(long p0);

		void FireTLSPSK(long p0, string p1, string[] p2, string[] p3);

		void FireTLSShutdown(long p0);

		void FireCertificateValidate(long p0, bool[] p1);

		/// <summary>
		/// After a long and a string, passes three byte arrays, two int[] and three string[]. The
		/// handler can write into any of the five typed arrays.
		/// </summary>
		void FireStatusRequest(long p0, string p1, byte[] p2, byte[] p3, byte[] p4, int[] p5, int[] p6, string[] p7, string[] p8, string[] p9);

		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);

		void FireNotification(string p0, string p1);
	}

	/// <summary>
	/// Every parameter is an IntPtr or an int, all blittable types, so no argument needs conversion
	/// when the delegate crosses into unmanaged code.
	/// </summary>
	internal delegate void vyU(IntPtr p0, int p1, int p2, IntPtr p3, int p4, IntPtr p5, IntPtr p6, int p7);

	/// <summary>
	/// Sealed, so nothing can derive from it. N returns the member p that it inherits from XN.
	/// </summary>
	internal sealed class Xr : XN {

		public bool N() => p;
	}
}

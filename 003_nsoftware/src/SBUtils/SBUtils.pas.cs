/*
 * Declares shared low-level contracts. They include a two-method outer-layer interface,
 * message-loop and connection callbacks, data, send and receive callbacks, an error callback, a
 * license-type enum and an internal context struct.
 */
using System;

namespace SBUtils
{
//type
	public interface IOuterLayer
	{
		/// <summary>
		/// Ack returns an int, while Exchange returns a byte array, so the two calls answer a
		/// buffer differently.
		/// </summary>
		int Ack(byte[] Buf);
		byte[] Exchange(byte[] Buf);
	}

	public delegate bool TElMessageLoopEvent();

	public enum TSBCloseReason
	{
		crError,
		crClose
	}

	public delegate void TSBCloseConnectionEvent(object Sender, TSBCloseReason CloseReason);

	public delegate void TSBDataEvent(object Sender, byte[] Buffer);

	/// <summary>
	/// StartIndex and Count select a slice of Buffer rather than the whole array.
	/// </summary>
	public delegate void TSBDataExEvent(object Sender, byte[] Buffer, int StartIndex, int Count);

	/// <summary>
	/// Internal, so it is visible only inside its own assembly.
	/// </summary>
	internal struct TSBEatingContext
	{
		internal long Size;
		internal byte[] Buffer;
		internal uint BufSize;
		internal ulong Word1;
		internal ulong Word2;
		internal ulong Word3;
		internal ulong Word4;
		internal ulong Word5;
		internal ulong Word6;
		internal ulong Word7;
		internal ulong Word8;
	}

	/// <summary>
	/// Fatal and Remote are separate flags alongside the code.
	/// </summary>
	public delegate void TSBErrorEvent(object Sender, int ErrorCode, bool Fatal, bool Remote);

	/// <summary>
	/// Members have no explicit values, so each number is its position: ltPKI is 0 and ltSAML is
	/// 35. Inserting or reordering members shifts the numbers of every later one.
	/// </summary>
	public enum TSBLicenseType
	{
		ltPKI,
		ltSSLC,
		ltSSLS,
		ltSSHC,
		ltSSHS,
		ltSFTP,
		ltPGP,
		ltMIME,
		ltTrial,
		ltSFTPS,
		ltPDF,
		ltXML,
		ltFTPSC,
		ltHTTPC,
		ltBizTalk,
		ltMSSQL,
		ltWWF,
		ltTransports,
		ltDataSecurity,
		ltBusinessServersOnly,
		ltZIP,
		ltEDI,
		ltOffice,
		ltEmpty,
		ltDummy1,
		ltDummy2,
		ltCloud,
		ltXMPP,
		ltFTPSS,
		ltHTTPS,
		ltWebDAVCli,
		ltDC,
		ltMail,
		ltWebDAVSrv,
		ltLDAP,
		ltSAML
	}

	public delegate void TSBOpenConnectionEvent(object Sender);

	/// <summary>
	/// Written is out, so the handler must assign it; Buffer is by ref and may be replaced.
	/// </summary>
	public delegate void TSBReceiveEvent(object Sender, ref byte[] Buffer, int MaxSize, out int Written);

	public delegate void TSBReceivedTextDataEvent(object Sender, byte[] TextLine);

	/// <summary>
	/// Takes an int Action and the object, with no sender.
	/// </summary>
	public delegate void TSBRegisterObjectNotifyFunc(int Action, object Obj);

	public delegate void TSBSendEvent(object Sender, byte[] Buffer);

	public delegate void TSBSendExEvent(object Sender, byte[] Buffer, int StartIndex, int Count);

	public delegate void TSBSentTextDataEvent(object Sender, byte[] TextLine);
} // namespace SBUtils

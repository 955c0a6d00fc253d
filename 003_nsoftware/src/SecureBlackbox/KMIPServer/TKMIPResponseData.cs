/*
 * Holds one KMIP server response: a body buffered in memory, its content type, and a flag saying a
 * response was submitted. A handler calls one of the Submit overloads, which can trace the bytes
 * to the dumper, store the content type, write the body into the memory stream and rewind it so
 * readers start at offset 0. Clear empties the buffer and resets the flag for reuse, and Destroy
 * releases the stream.
 */
using System.IO;
using SBKMIPServerTransportsLite = SecureBlackbox.KMIPServer;
using SBUtils = SecureBlackbox.Base.SBUtils;
using SBUtilsCore = SecureBlackbox.Base.SBUtilsCore;
using SBTypes = SecureBlackbox.Base.SBTypes;
using SBConstants = SecureBlackbox.Base.SBConstants;
using SBTransportsConsts = SecureBlackbox.Base.SBTransportsConsts;
using SBHTTPConstants = SecureBlackbox.Base.SBHTTPConstants;
using SBBaseClasses = SecureBlackbox.Base.SBBaseClasses;
using SBStreams = SecureBlackbox.Base.SBStreams;
using SBDumper = SecureBlackbox.Base.SBDumper;
using SBX509 = SecureBlackbox.X509;
using SBWS = SecureBlackbox.Websocket;
using SBHTTPServer = SecureBlackbox.HTTPServer;
using SBKMIPCommonLite = SecureBlackbox.KMIPCommon;

namespace SecureBlackbox.KMIPServer
{
	namespace SBKMIPServerTransports
	{
public class TKMIPResponseData : SBBaseClasses.TSBDisposableBase {
	
	
	/// <summary>
	/// Owned by this object: created in the constructor and released in Destroy, and ResponseStream
	/// hands out this same instance.
	/// </summary>
	protected internal System.IO.MemoryStream FResponseStream;
	
	/// <summary>
	/// Set to true only by Submit; the constructor and Clear set it to false.
	/// </summary>
	protected internal bool FCompleted;
	
	protected internal string FContentType;
	
	
	public TKMIPResponseData() : base() {
		FResponseStream = new System.IO.MemoryStream();
		FCompleted = false;
	}
	
	/// <summary>
	/// The stream goes to SBUtils.FreeAndNil through an object-typed local because a ref argument
	/// must match the parameter type exactly; the local is then cast back into the field.
	/// </summary>
	public override void Destroy() {
		object TLObj = FResponseStream;
		SBUtils.FreeAndNil(ref TLObj);
		FResponseStream = (System.IO.MemoryStream) TLObj;
	}
	
	/// <summary>
	/// The content type is kept; only the next Submit replaces it.
	/// </summary>
	public void  Clear() {
		SBStreams.StreamClear(FResponseStream);
		FCompleted = false;
	}
	
	public void  Submit(string AContentType, System.IO.Stream Response) {
		// Tracing runs only when a dumper exists with a level other than ddlNone; a null Response
		// skips tracing.
		if (SBDumper.Dumper() != null && SBDumper.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Response != null) {
			SBDumper.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, (string)("KMIPServer"), (string)("SBKMIPServerTransports"), (string)("TKMIPResponseData"), (string)("Submit"), (string)("Response:"));
			SBDumper.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, (string)("KMIPServer"), (string)("SBKMIPServerTransports"), (string)("TKMIPResponseData"), (string)("Submit"), Response);
		}
		FContentType = AContentType;
		SBStreams.CopyStream((System.IO.Stream) Response, (System.IO.Stream) FResponseStream, 0, SBStreams.StreamSize(Response), true);
		// Rewinds so that a reader of ResponseStream gets the body from its first byte, not from
		// the end of the copy.
		SBStreams.StreamSetPosition(FResponseStream, 0);
		FCompleted = true;
	}
	
	public void  Submit(string AContentType, byte[] ResponseData) {
		if (SBDumper.Dumper() != null && SBDumper.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
			SBDumper.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, (string)("KMIPServer"), (string)("SBKMIPServerTransports"), (string)("TKMIPResponseData"), (string)("Submit"), (string)("Response:"));
			// A null array is traced with a length of 0.
			SBDumper.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, (string)("KMIPServer"), (string)("SBKMIPServerTransports"), (string)("TKMIPResponseData"), (string)("Submit"), ResponseData, 0, (ResponseData != null ? ResponseData.Length : 0));
		}
		FContentType = AContentType;
		SBStreams.StreamWrite((System.IO.Stream) FResponseStream, ResponseData);
		SBStreams.StreamSetPosition(FResponseStream, 0);
		FCompleted = true;
	}
	#region Public properties
	
	
	public bool Completed {
		get {
			return FCompleted;
		}
	}
	
	
	
	public string ContentType {
		get {
			return FContentType;
		}
	}
	
	
	/// <summary>
	/// Returns the live buffer, so reading from it moves the position that Submit set.
	/// </summary>
	public System.IO.MemoryStream ResponseStream {
		get {
			return FResponseStream;
		}
	}
	#endregion
	
}
	}
}

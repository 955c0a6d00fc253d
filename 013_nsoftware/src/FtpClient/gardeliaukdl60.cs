/*
 * Implements two HTTP-based clients on top of HttpEngine, plus the deflate helpers one of them
 * uses. HttpPostClient collects form and file variables, encodes them as a multipart/form-data
 * body in a temporary file through a MimePart encoder, and forwards engine callbacks to an owning
 * IPWorksComponent. WebSocketConnection sends an upgrade request, checks the handshake reply, then
 * frames outgoing text, binary and stream data and parses incoming frames. It tracks its life
 * cycle in State (0 during the handshake, 1 open, 2 closing, 3 closed), and most of its methods
 * check or change that value. DeflateCodec and DeflateOutputStream compress outgoing payloads into
 * an in-memory buffer and add or strip the 00 00 FF FF tail that permessage-deflate frames omit.
 */
using System;
using FtpClient;

namespace FtpClient {
internal sealed partial class HttpPostClient : HttpEngine
{
	/// <summary>
	/// MimePart that assembles the multipart body; the constructor configures it, and Dispose
	/// releases it.
	/// </summary>
	protected internal MimePart Encoder;
	/// <summary>
	/// Set only when the owner is an IPWorksComponent; while it is null, every On* override does
	/// nothing.
	/// </summary>
	private IPWorksComponent component = null;
	/// <summary>
	/// Nonzero while RunAction is working, and read under the mpn() lock; a second call during that
	/// time fails with error 532.
	/// </summary>
	private int currentAction = 0;
	/// <summary>
	/// Each slot holds a FileVar or null; EnsureFileVar replaces a null slot before the slot is
	/// used.
	/// </summary>
	private DirEntryList2 fileVars = new DirEntryList2();
	private DirEntryList2 formVars = new DirEntryList2();

	public HttpPostClient(Object owner, Object context) : base(owner, context)
	{
		if (owner is IPWorksComponent) {
			this.component = (IPWorksComponent) owner;
		}
		this.Encoder = new MimePart(null, context);
		this.Encoder.sq(false);
		this.Encoder.T(-1);
	}

	public override void Dispose(bool disposing)
	{
		if (this.Encoder != null)
			this.Encoder.Dispose();
		
		base.Dispose(disposing);
	}

	protected internal override String ProcessOption(SettingAccessor option)
	{
		// DontFoldHeaders is handled entirely by the encoder, while FoldHeaders is stored inverted
		// through Encoder.j and reported back as the inverse of Encoder.F().
		if (option.i("DontFoldHeaders")) {
			return this.Encoder.ProcessOption(option);
		}
		else if (option.i("FoldHeaders")) {
			if (option.T()) return (this.Encoder.F() == false).ToString();
			this.Encoder.j(!option.j());
		}
		else if (option.i("FileVarContentTransferEncoding")) {
			// The option index picks the FileVar, so an out-of-range index fails with error 202
			// from EnsureFileVar.
			int index = option.i();
			if (option.T()) {
				return this.GetFileVar(index).L();
			}
			this.GetFileVar(index).T(option.A());
		}
		else if (option.i("HTTPMethod")) {
			// An unset (empty) method reads back as "POST", which matches the request that Send
			// issues.
			if (option.T()) return base.GetHTTPMethod().Length == 0 ? "POST" : base.GetHTTPMethod();
			this.SetHTTPMethod(option.A());
		}
		else return base.ProcessOption(option);
		
		// Setters of the options handled here return an empty string; reads returned earlier.
		return "";
	}

	public void AddFileVar(String name, String fileName)
	{
		// Only the name and path are stored; stream and byte content are left null.
		this.fileVars.Add(new FileVar(name, fileName, (MessageStream) null, (byte[]) null));
	}

	public void AddFormVar(String name, String value)
	{
		this.formVars.Add(new FormVar(name, value));
	}
	
	public override void Clear()
	{
		this.RunAction(0);
	}

	public override void Abort()
	{
		this.RunAction(2);
	}

	public void Send()
	{
		this.RunAction(1);
	}

	public override void Get(string url)
	{
		this.SetRequestUrl(url);
		base.mb(1);
	}

	public void Post(string url) 
	{
		this.SetRequestUrl(url);
		this.RunAction(1);
	}
	public FormVar GetFormVar(int index)
	{
		this.EnsureFormVar(index);
		return (FormVar)this.formVars[index];
	}
	
	/// <summary>
	/// Valid indexes run from 0 to Count - 1. A null slot, such as one left after SetFormVarCount
	/// grows the list, gets a fresh FormVar through M, so GetFormVar does not cast null.
	/// </summary>
	internal void EnsureFormVar(int index)
	{
		if (index < 0 || !(index < this.formVars.Count)) {
			throw new EngineException2(202, "Invalid FormVarIndex.");
		}
		if (this.formVars[index] == null) {
			this.formVars.M(new FormVar(), index);
		}
	}
	
	public DirEntryList2 GetFormVars()
	{
		return this.formVars;
	}

	public int FormVarCount() {      
		return this.formVars.Count;
	}

	/// <summary>
	/// Negative counts fail with 202; any other count is applied to the list by P without filling
	/// new slots.
	/// </summary>
	public void SetFormVarCount(int count)
	{
		if (count < 0) {
			throw new EngineException2(202, "Invalid FormVarCount.");
		}
		this.formVars.P(count);
	}
	
	public FileVar GetFileVar(int index)
	{
		this.EnsureFileVar(index);
		return (FileVar)this.fileVars[index];
	}
	
	internal void EnsureFileVar(int index)
	{
		if (index < 0 || !(index < this.fileVars.Count)) {
			throw new EngineException2(202, "Invalid FileVarIndex.");
		}
		if (this.fileVars[index] == null) {
			this.fileVars.M(new FileVar(), index);
		}
	}
	
	public DirEntryList2 GetFileVars()
	{
		return this.fileVars;
	}

	public int FileVarCount()
	{
		return this.fileVars.Count;
	}
	
	/// <summary>
	/// Private, unlike SetFormVarCount; only the clear branch of RunAction calls it.
	/// </summary>
	private void SetFileVarCount(int count)
	{
		if (count < 0) {
			throw new EngineException2(202, "Invalid FileVarCount.");
		}
		// Larger counts grow the list with empty entries; smaller counts, including 0 from the
		// clear case, trim it.
		if (count > this.fileVars.Count) {
			for (int i = this.fileVars.Count; i < count; i++) {
				this.fileVars.Add(new FileVar());
			}
		}
		else {
			this.fileVars.P(count);
		}
	}

	public override void Put(string url)
	{
		this.SetRequestUrl(url);
		base.mb(3);
	}

	public override void PostRequest(string url)
	{
		this.SetRequestUrl(url);
		base.mb(2);
	}

	public override void Delete(string url)
	{
		
		this.SetRequestUrl(url);
		base.mb(6);
	}
	/// <summary>
	/// Action 0 runs sG and returns at once, without the busy check. Actions 1 and 2 claim
	/// currentAction under the mpn() lock, and the finally block always releases it, even when
	/// encoding or the request throws.
	/// </summary>
	private void RunAction(int action)
	{
		if (action == 0) {
			this.sG();
			return;
		}
		lock (this.mpn()) {
			if (this.currentAction != 0) {
				throw new EngineException2(532, "Busy performing current action.");
			}
			this.sv();
			this.currentAction = action;
		}
		FileLocator tempFile = null;
		try {
			switch (action) {
				//clear form
				case 2:
					this.SetFormVarCount(0);
					this.SetFileVarCount(0);
					base.mb(4);
					break;
				case 1:
					// Action 1 builds the body: every form var and then every file var becomes a
					// part of the encoder's part list TF(), in index order.
					this.Encoder.sd(5);
					int formVarCount = this.FormVarCount();
					int fileVarCount = this.FileVarCount();
					DirEntryList2 parts = this.Encoder.TF();
					for (int index = 0; index < formVarCount; index++) {
						FormVar formVar = this.GetFormVar(index);
						// Before a form var becomes a part, its value is re-encoded with
						// ByteArrayHelper.Si using pH(), and its transfer settings are reset.
						formVar.sT(ByteArrayHelper.Si(formVar.T(), this.pH()));
						if (formVar.F()) {
							formVar.K("");
						}
						formVar.h(0);
						formVar.B("");
						parts.Add(formVar);
					}
					for (int index = 0; index < fileVarCount; index++) {
						FileVar fileVar = this.GetFileVar(index);
						// A file var with no K() value is given the type
						// "application/octet-stream" through pQ.
						if (fileVar.K().Length == 0) {
							fileVar.pQ("application/octet-stream");
						}
						// An empty FileVarContentTransferEncoding (L) selects mode 4 with an empty
						// B; otherwise B takes the configured encoding.
						if (fileVar.L().Length == 0) {
							fileVar.h(4);
							fileVar.B("");
						}
						else {
							fileVar.B(fileVar.L());
						}
						parts.Add(fileVar);
					}
					// With no variables at all, no temporary file or content type is set, and the
					// request goes out through base.mb(2) without a multipart body. For example,
					// one form var and zero file vars makes the sum 1, so a body is built.
					if (formVarCount + fileVarCount > 0) {
						tempFile = FileLocator.X("ipw", "tmp");
						this.Encoder.B(ByteArrayHelper.PO(tempFile.o()));
						this.Encoder.sd(3);
						// The boundary comes from the encoder after it has written the file, so
						// the header matches the boundaries in the body.
						this.lZ("multipart/form-data; boundary=\"" + this.Encoder.B() + "\"");
						this.A(tempFile.o());
					}
					base.mb(2);
					break;
			}
		}
		finally {
			// The temporary file is deleted even when the request failed. A failed delete does not
			// throw; it becomes a 304 EngineException2 passed to vt.
			if (tempFile != null) {
				try {
					tempFile.r();
				}
				catch (Exception) {
					this.vt(new EngineException2(304, "Could not delete temporary file \"" + tempFile.T() + "\"."));
				}
			}
			lock (this.mpn()) {
				try {
					if (((ISyncRootProvider) this).v != null) {
						if (((ISyncRootProvider) this).v.S() == 201) {
							try {
								this.i(false, false);
							}
							catch (EngineException2) {
							}
						} 
						((ISyncRootProvider) this).i();
					}
				} 
				finally {
					// Cleared in a finally block so that an error in the cleanup above cannot
					// leave the client busy.
					this.currentAction = 0;
					this.sk();
				}
			}
		}
	}
	public override void OnConnected(int code, string description)
	{
		if (this.component != null) {
			this.component.FireConnected(code, description);
		}
	}

	public override void OnConnectionStatus(string connectionEvent, int code, string description, string extra)
	{
		if (this.component != null) {
			this.component.FireConnectionStatus(connectionEvent, code, description);
		}
	}

	public override void OnRedirect(string location, bool[] accept)
	{
		if (this.component != null)
			this.component.FireRedirect(location, accept);
	}

	public override void OnDisconnected(int code, string description)
	{
		base.OnDisconnected(code, description);
		if (this.component != null) {
			this.component.FireDisconnected(code, description);
		}
	}

	public override void OnError(int code, string description)
	{
		if (this.component != null)
			this.component.FireError(code, description);
	}

	public override void OnHeader(string field, string value)
	{
		// Headers and cookies reach the component only while ((ISyncRootProvider)this).v is null.
		if (this.component != null && ((ISyncRootProvider) this).v == null)
			this.component.FireHeader(field, value);
	}

	public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
	{
		if (this.component != null && ((ISyncRootProvider) this).v == null)
			this.component.FireSetCookie(name, value, expires, domain, path, secure);
	}
	
	/// <summary>
	/// Direction 0 is reported as upload progress starting at 0 percent; other directions start a
	/// transfer event.
	/// </summary>
	public override void OnTransferStart(int direction)
	{
		if (this.component != null) {
			if (direction == 0)
				this.component.FireUploadProgress(0);
			else
				this.component.FireStartTransfer(direction);
		}
	}
	
	public override void OnTransferData(int direction, long bytesTransferred, byte[] text)
 	{
		if (this.component != null) {
			// The percentage comes from the per-direction tracker lbj, indexed by the same
			// direction value.
			int percentDone = base.lbj[direction].P(bytesTransferred);
			if (direction == 0) 
				this.component.FireUploadProgress(percentDone);
			else
				this.component.FireTransfer(direction, bytesTransferred, percentDone, text);
		}
	}

	public override void OnTransferEnd(int direction)
	{
		if (this.component != null) {
			if (direction == 0)
				this.component.FireUploadProgress(100);
			else
				this.component.FireEndTransfer(direction);
		}
	}
	
	public override void OnLog(int level, String message, string logType)
	{
		if (this.component != null) {
			this.component.FireLog(level, message, logType);
		}
	}
	
	public override void OnStatus(string httpVersion, int statusCode, string description)
	{
		if (this.component != null)
			this.component.FireStatus(httpVersion, statusCode, description);
	}
}

internal sealed partial class WebSocketConnection : HttpEngine
{
	private IWsclientSettings events = null;
	/// <summary>
	/// Life-cycle state: 0 handshake in progress, 1 open, 2 close frame sent, 3 closed. Starts and
	/// resets at 3.
	/// </summary>
	protected internal int State = 3;
	/// <summary>
	/// 0 picks text or binary per message, 1 forces text, 2 forces binary, and any other value is
	/// sent as the raw opcode.
	/// </summary>
	private int frameType = 0;
	private string origin = "";
	private string subProtocol = "";
	/// <summary>
	/// Upper payload size passed to WebSocketFrame and used as the chunk size in non-blocking
	/// SendData and the read buffer size in SendStream.
	/// </summary>
	private int maxFrameSize = 131072;
	/// <summary>
	/// Parser state for the frame being received; it persists across OnDataReceived calls until the
	/// frame completes.
	/// </summary>
	private WebSocketFrame frame = new WebSocketFrame();
	/// <summary>
	/// Holds received bytes that have not yet been parsed, including bytes that arrive during the
	/// handshake.
	/// </summary>
	private BodyEncoder receiveBuffer = new BodyEncoder();
	/// <summary>
	/// Payload of the last pong received; Ping clears it and waits until it matches the payload it
	/// sent.
	/// </summary>
	private byte[] pongPayload = ISyncRootProvider.o;
	/// <summary>
	/// True while SendFrame is writing, so that concurrent senders wait and frames never
	/// interleave.
	/// </summary>
	private bool sending = false;
	private int closeCode = 1000;
	private string closeReason = WebSocketFrame.GetStatusDescription(1000);
	/// <summary>
	/// -1 means unset; Disconnect then uses 1000. Consumed and reset after each close.
	/// </summary>
	private int disconnectStatusCode = -1;
	private string disconnectStatusDescription = "";
	private string secKey = "";
	private MessageStream messageReceiver = null;
	private bool bufferMessage = false;
	private int bytesSent = 0;
	private int disconnectTimeout = 60;
	/// <summary>
	/// Serialized frames waiting to be written when sending without blocking; SendQueued drains it
	/// and SendFrame empties it first.
	/// </summary>
	private ProxyRequest sendQueue = new ProxyRequest();
	private bool flushing = false;
	/// <summary>
	/// When positive, data sent without blocking is cut into messages of exactly this many bytes,
	/// and messageOffset counts progress into the current one.
	/// </summary>
	private int messageLength = 0;
	private int messageOffset = 0;
	/// <summary>
	/// When true, the next Flush that empties the queue fires ReadyToSend once and clears the flag.
	/// </summary>
	private bool readyToSendPending = false;
	public bool KeepAlive = false;
	private int compression = 0;
	private bool deflateEnabled = false;
	/// <summary>
	/// Compression contexts are created on first use and discarded after each message when the
	/// matching no-context-takeover flag is set.
	/// </summary>
	private Inflater inflater = null;
	private DeflateCodec deflater = null;
	private bool clientNoContextTakeover = true;
	private bool serverNoContextTakeover = true;
	/// <summary>
	/// Collects compressed fragments until the final frame, because decompression needs the whole
	/// message.
	/// </summary>
	private BodyEncoder fragmentBuffer = null;
	/// <summary>
	/// Splits received data into records when a line ending is set; with none, data is delivered as
	/// it comes.
	/// </summary>
	private DelimitedReader lineReader = new DelimitedReader();

	public WebSocketConnection(Object owner, Object context) : base(owner, context)
	{
		if (owner is IWsclientSettings) {
			this.events = (IWsclientSettings) owner;
		}
		this.ResetState();
	}
	
	/// <summary>
	/// Returns all per-connection settings to their defaults. The constructor and Reset both call
	/// it, so settings made before a Reset are lost.
	/// </summary>
	private void ResetState()
	{
		this.State = 3;
		this.frameType = 0;
		this.origin = "";
		this.subProtocol = "";
		this.maxFrameSize = 131072;
		this.frame.Reset();
		this.receiveBuffer.q();
		this.sending = false;
		this.closeCode = 1000;
		this.closeReason = WebSocketFrame.GetStatusDescription(1000);
		this.disconnectStatusCode = -1;
		this.disconnectStatusDescription = "";
		this.secKey = "";
		this.messageReceiver = null;
		this.bufferMessage = false;
		this.bytesSent = 0;
		this.disconnectTimeout = 60;
		this.messageLength = 0;
		this.messageOffset = 0;
		
		this.SW(1);
		base.kvw = base.PA = "WS";
		base.Pg = "WSS";
		this.pO(true);

	}
	
	/// <summary>
	/// During the handshake the base socket state decides; afterwards the WebSocket must also be
	/// open (State 1).
	/// </summary>
	public override bool IsConnected()
	{
		if (this.State == 0) {
			return base.IsConnected();
		}
		return base.IsConnected() && this.State == 1;
	}
	
	public override void SetConnected(bool connect) 
	{
		// Opening runs the HTTP upgrade request synchronously, and the outcome is decided by the
		// status code: only 101 goes on to ValidateHandshake.
		if (connect) {
			if (this.State == 1) {
				throw new EngineException2(104, "Already connected. If you want to reconnect, close the current connection first.");
			}
			this.bytesSent = 0;
			this.State = 0;
			// Set before the handshake so that the Flush at the end of a successful connect fires
			// ReadyToSend.
			this.readyToSendPending = true;
			this.SW(1);
			this.mb(1);
			int statusCode = StatusParser.q(lk(im()));
			string statusText = lu(im());
			if (statusCode == 101) {
				if (!this.ValidateHandshake()) {
					// A 101 reply that fails the checks is answered with close code 1002. State 2
					// then waits for the server's close frame.
					statusCode = 1002;
					statusText = WebSocketFrame.GetStatusDescription(1002);
					this.OnError(4003, "Invalid handshake packet.");
					this.OnConnectionStatus("Websocket connection broken.", statusCode, statusText, "");
					SendFrame(WebSocketFrame.CreateCloseFrame(13, statusCode, statusText, true));
					this.State = 2;
				}
				else {
					this.bp(false, this.NT());
					this.OnConnectionStatus("Websocket connection complete.", 0, "OK", "");
					this.OnConnectedEvent(0, "OK");
					this.State = 1;
					// Parses any frames that arrived together with the handshake reply and were
					// held in receiveBuffer while State was 0.
					this.OnDataReceived(ISyncRootProvider.o, false);
					this.SetAcceptsData(true);
					this.Flush();
				}
			}
			else {
				this.State = 3;
				this.OnConnectionStatus("Websocket connection broken.", statusCode, statusText, "");
			}
		}
		else {
			// Disconnecting an already closed or closing connection does nothing.
			if (this.State == 3 || this.State == 2) return;
			try {
				// A disconnect during the handshake first waits until the handshake finishes.
				while (this.State == 0) {
					this.sR();
				}
				if (this.State == 1) {
					
					this.State = 2;
					// Example: DisconnectStatusCode 1001 with an empty description sends code 1001
					// with GetStatusDescription(1001). Both values are then reset, so they apply
					// to one close only.
					this.closeCode = this.disconnectStatusCode > -1 ? this.disconnectStatusCode : 1000;
					this.closeReason = IsNullOrEmpty(this.disconnectStatusDescription) ? WebSocketFrame.GetStatusDescription(this.closeCode) : this.disconnectStatusDescription;
					this.disconnectStatusCode = -1;
					this.disconnectStatusDescription = "";
					try {
						SendFrame(WebSocketFrame.CreateCloseFrame(13, this.closeCode, this.closeReason, true));
					}
					catch (EngineException2 ex) {	
						throw new EngineException2(4002, ex.e());
					}
				}
				int timeout = ((ITimeoutControl) this).V();
				// When the ITimeoutControl value is 0, DisconnectTimeout (60 by default) limits
				// the wait for the server's reply. The finally block restores the original value.
				bool useDisconnectTimeout = timeout == 0 && this.disconnectTimeout > 0;
				if (useDisconnectTimeout) {
					this.nU(this.disconnectTimeout);
					this.M();
				}
				try {
					// Keeps processing input until the server's close frame, handled in
					// OnDataReceived, sets State to 3, or the socket drops.
					while (base.IsConnected() && this.State == 2) {
						this.sR();
						((ISyncRootProvider) this).i();
					}
				}
				finally {
					if (useDisconnectTimeout) {
						this.nU(timeout);
					}
				}
			}
			finally {
				
				// Whatever happens during the close, the connection ends up marked closed.
				this.State = 3;
			}
		}
	}

	public int GetFrameType()
	{
		return this.frameType;
	}

	public void SetFrameType(int value)
	{
		this.frameType = value;
	}
	
	public int GetCompression()
	{
		return this.compression;
	}

	public void SetCompression(int value)
	{
		this.compression = value;
	}

	/// <summary>
	/// Null or empty data is silently ignored; otherwise the connection must be open (error 1117).
	/// </summary>
	public override void SendData(byte[] data, int offset, int length)
	{
		if (data == null || data.Length == 0)
			return;
		
		if (!(this.State == 1)) {
			throw new EngineException2(1117, "Action impossible while not connected.");
		}
		lock (this.mpn()) {
			int opcode = 2;
			switch (this.frameType) {
				case 0:
					// In automatic mode each message is checked separately: opcode 1 (text) when
					// WebSocketFrame.VerifyHash accepts the bytes, else 2 (binary).
					if (WebSocketFrame.VerifyHash(data, offset, length)) {
						opcode = 1;
					}
					else {
						opcode = 2;
					}
					break;
				case 1:
					opcode = 1;
					break;
				case 2:
					opcode = 2;
					break;
				default:
					opcode = this.frameType;
					break;
			}
			this.bytesSent = 0;
			// A positive ITimeoutControl value sends the whole payload as one frame through
			// SendFrame. Zero splits it into frames that are queued and flushed without blocking.
			if (((ITimeoutControl) this).V() > 0) {
				if (this.deflateEnabled) {
					if (this.deflater == null)
						this.deflater = new DeflateCodec();
					
					// Each message is compressed and the trailing sync marker is stripped; RSV1
					// then tells the peer that the payload is compressed.
					data = this.deflater.Compress(data, offset, length, false);
					data = DeflateCodec.RemoveSyncMarker(data);
					if (this.clientNoContextTakeover)
						this.deflater = null;
					
					offset = 0;
					length = data.Length;
				}
				WebSocketFrame outFrame = new WebSocketFrame(13, opcode, true, data, offset, length, this.maxFrameSize);
				outFrame.SetRsv1(this.deflateEnabled);
				SendFrame(outFrame);
				// The pending-byte count reports the uncompressed length handed in.
				this.bytesSent = length;
			}
			else {
				// Drains anything already queued so that new frames follow older ones.
				this.SendQueued(null, 0, 0);
				do {
					// Example: MessageLength 10, two sends of 6 bytes. The first sends 6 non-final
					// bytes (offset 6). The second sends 4 as a continuation and marks it final
					// (offset wraps to 0), then 2 more as the start of a new message.
					int chunk = System.Math.Min(length, this.maxFrameSize);
					if (this.messageLength > 0) {
						int remaining = this.messageLength - this.messageOffset;
						if (remaining < chunk) {
							chunk = remaining;
						}
					}
					WebSocketFrame chunkFrame = null;
					if (this.deflateEnabled) {
						if (this.deflater == null)
							this.deflater = new DeflateCodec();
						
						byte[] compressed = this.deflater.Compress(data, this.bytesSent + offset, chunk, false);
						compressed = DeflateCodec.RemoveSyncMarker(compressed);
						if (this.clientNoContextTakeover)
							this.deflater = null;
						
						// Only the first chunk of a split message carries the real opcode; later
						// chunks use 0 (continuation).
						chunkFrame = new WebSocketFrame(13, this.messageOffset > 0 ? 0 : opcode, true, compressed, 0, compressed.Length, -1);
						chunkFrame.SetRsv1(true);
					}
					else {
						chunkFrame = new WebSocketFrame(13, this.messageOffset > 0 ? 0 : opcode, true, data, this.bytesSent + offset, chunk, -1);
					}
					this.bytesSent += chunk;
					length -= chunk;
					
					if (this.messageLength > 0) {
						chunkFrame.SetLastFinal(false);
						this.messageOffset += chunk;
						if (!(this.messageOffset < this.messageLength)) {
							// Wrapping to 0 starts the next message, and the final bit closes the
							// current one.
							this.messageOffset %= this.messageLength;
							chunkFrame.SetLastFinal(true);
						}
					}
					byte[] bytes = chunkFrame.Serialize();
					SendQueued(bytes, 0, bytes.Length);
				} while (length > 0);
				
				this.Flush();
			}
		}
	}

	public string GetOrigin()
	{
		return this.origin;
	}

	public void SetOrigin(string value)
	{
		this.origin = value;
	}

	public void SetBuffering(bool value)
	{
		// Changing modes sets or clears the line ending and then delivers any complete records
		// already buffered.
		if (!(value == this.IsBuffering())) {
			this.lineReader.SetLineEnding(value);
			this.DeliverBufferedLines();
		}
	}

	public bool IsBuffering()
	{
		// Buffering is on exactly when the line reader has a delimiter.
		return this.lineReader.HasDelimiter();
	}
	
	public string GetSubProtocol()
	{
		return this.subProtocol;
	}

	public void SetSubProtocol(string value)
	{
		this.subProtocol = value;
	}

	/// <summary>
	/// Returns the payload bytes handed over by the last SendData, SendText or SendStream call, not
	/// bytes still waiting in the queue.
	/// </summary>
	public override int GetPendingBytes()
	{
		return this.bytesSent;
	}
	
	public void SetBufferMode(bool value)
	{
		SetBuffering(value);
	}

	public override void Connect()
	{
		ConnectTo(GetRequestUrl());
	}
	
	public void ConnectTo(String url)
	{
		bI("Connecting to: " + url, "Info");
		this.SetRequestUrl(url);
		SetConnected(true);
	}
	
	public override void Disconnect()
	{
		SetConnected(false);
	}

	public override void SendText(string text)
	{
		// Empty or null text is ignored, like empty data in SendData.
		if (IsNullOrEmpty(text))
			return;
		
		if (!(this.State == 1)) {
			throw new EngineException2(1117, "Action impossible while not connected.");
		}
		this.bytesSent = 0;
		// The text is encoded before compression, and bytesSent reports this encoded length rather
		// than the compressed size.
		byte[] bytes = ByteArrayHelper.Pu(text);
		int textLength = bytes.Length;
		if (this.deflateEnabled) {
			if (this.deflater == null)
				this.deflater = new DeflateCodec();
			
			bytes = this.deflater.Compress(bytes, 0, bytes.Length, false);
			bytes = DeflateCodec.RemoveSyncMarker(bytes);
			if (this.clientNoContextTakeover)
				this.deflater = null;
		}
		WebSocketFrame textFrame = new WebSocketFrame(13, 1, true, bytes, 0, bytes.Length, this.maxFrameSize);
		textFrame.SetRsv1(this.deflateEnabled);
		SendFrame(textFrame);
		this.bytesSent = textLength;
	}
	
	public override void SendBinary(byte[] data)
	{
		SendData(data, 0, data.Length);
	}
	
	public override void SetMessageReceiver(MessageStream receiver)
	{
		this.messageReceiver = receiver;
	}
	
	/// <summary>
	/// Blocks until a pong carrying the same 4 random bytes arrives. It throws 1117 if the
	/// connection drops first; the wait has no limit of its own.
	/// </summary>
	public void Ping()
	{
		if (!(this.State == 1)) {
			throw new EngineException2(1117, "Action impossible while not connected.");
		}
		byte[] payload = RandomBytes.j(4);
		this.pongPayload = ISyncRootProvider.o;
		SendFrame(new WebSocketFrame(13, 9, true, payload, 0, 4, -1));

		while (true)
		{
			if (BodyEncoder.B(this.pongPayload, payload))
				return;
			
			if (!this.IsConnected())
				throw new EngineException2(1117, "The connection is disconnected.");
				
			sR();
		}
		
	}

	public override void Reset()
	{
		base.Reset();
		this.ResetState();
	}
	
	/// <summary>
	/// StatusLine, TransferredData and URL are read-only here: setting them has no effect and
	/// returns an empty string.
	/// </summary>
	protected internal override String ProcessOption(SettingAccessor option)
	{
		if (option.i("StatusLine")) {
			if (option.T())
				return this.im();
		}
		else if (option.i("TransferredData")) {
			if (option.T())
				return ByteArrayHelper.Pj(this.iW());
		}
		else if (option.i("MaxFrameSize")) {
			if (option.T())
				return this.maxFrameSize.ToString();
			this.maxFrameSize = option.C();
		}
		else if (option.i("DisconnectStatusCode")) {
			if (option.T())
				return this.disconnectStatusCode.ToString();
			this.disconnectStatusCode = option.C();
		}
		else if (option.i("DisconnectStatusDescription")) {
			if (option.T())
				return this.disconnectStatusDescription;
			this.disconnectStatusDescription = option.A();
		}
		else if (option.i("BufferMessage")) {
			if (option.T())
				return this.bufferMessage.ToString();
			this.bufferMessage = option.j();
		}
		else if (option.i("URL")) {
			if (option.T())
				return this.GetRequestUrl() ?? "";
		}
		else if (option.i("DisconnectTimeout")) {
			if (option.T()) {
				return this.disconnectTimeout.ToString();
			}
			this.disconnectTimeout = option.C();
		}
		else if (option.i("MessageLength")) {
			if (option.T()) {
				return this.messageLength.ToString();
			}
			// Setting a new length restarts the split at offset 0, so a partly sent message is not
			// continued.
			this.messageLength = option.C();
			this.messageOffset = 0;
		}
		else if (option.i("MaxLineLength")) {
			if (option.T()) {
				return this.lineReader.ChunkSize.ToString();
			}
			this.lineReader.ChunkSize = option.C();
		}
		else {
			return base.ProcessOption(option);
		}
		return "";
	}
	
	protected internal override void Initialize()
	{
		base.Initialize();
	}

	protected internal override void WriteHeaders(HeaderBuilder builder)
	{
		// Adds the upgrade headers to the opening request. A fresh key is generated on every
		// handshake and kept in secKey for ValidateHandshake.
		builder.vI("Upgrade: websocket").vI("\r\n");
		if (this.KeepAlive) {
			builder.vI("Connection: Upgrade,Keep-Alive").vI("\r\n");
		} else {
			builder.vI("Connection: Upgrade").vI("\r\n");
		}
		this.secKey = ByteArrayHelper.j(RandomBytes.j(16));
		builder.vI("Sec-WebSocket-Key: " + this.secKey).vI("\r\n");
		builder.vI("Sec-WebSocket-Version: " + 13).vI("\r\n");
		if (!IsNullOrEmpty(this.subProtocol)) {
			builder.vI("Sec-WebSocket-Protocol: " + this.subProtocol).vI("\r\n");
		}
		// An unset origin is sent as the literal value "null".
		builder.vI("Origin: " + (IsNullOrEmpty(this.origin) ? "null" : this.origin)).vI("\r\n");
		// Compression always offers both no-context-takeover parameters; ValidateHandshake then
		// decides whether deflate is actually used.
		if (this.compression != 0) {
		    this.clientNoContextTakeover = true;
			this.serverNoContextTakeover = true;
			builder.vI("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").vI("\r\n");
		}
	}
	
	/// <summary>
	/// Errors never leave this method: they are wrapped as EngineException2 and stored through
	/// StoreEventError.
	/// </summary>
	public override void OnDataReceived(byte[] data, bool last)
	{
		try {
			
			switch (this.State) {
				case 1:
				case 2:
					// Parse consumes bytes from the front of the buffer, and N(0, consumed)
					// removes them, so one call can yield several frames or resume a partial one.
					this.receiveBuffer.K(data);
					int consumed = 0;
				
					do {
						consumed = this.frame.Parse(this.receiveBuffer.V(), 0);
						this.receiveBuffer.N(0, consumed);
				
						if (!this.frame.IsComplete() && !this.frame.HasPendingData()) {
							break;
						}
						// With BufferMessage off, partial payloads are delivered as they arrive;
						// with it on, only complete frames are delivered.
						if (this.frame.IsComplete() || !this.bufferMessage) {
							switch (this.frame.GetOpcode()) {
								//case PING = 9, PONG = 10, CLOSE = 8
								case 10:
									// Stored so that a waiting Ping can match it.
									this.pongPayload = this.frame.ToBytes();
									this.OnPing(this.pongPayload, true);										
									break;
								case 9:
									byte[] pingPayload = this.frame.ToBytes();
									this.OnPing(pingPayload, false);
									// Each ping is answered at once with a pong (opcode 10) that
									// carries the same payload.
									this.SendFrame(new WebSocketFrame(13, 10, true, pingPayload, 0, pingPayload.Length, -1));
									break;
								case 8:
									// In State 2 the close frame is the reply to one sent here, so
									// the connection closes with the stored code and reason.
									if (this.State == 2) {
										this.OnClosed(this.closeCode, this.closeReason);
										this.State = 3;
										this.i(false, false);
									}
									else {
										this.State = 2;
										this.closeCode = 1000;
										this.closeReason = WebSocketFrame.GetStatusDescription(this.closeCode);
										byte[] closePayload = this.frame.ToBytes();
										if (closePayload != null && closePayload.Length != 0) {
											// A close initiated by the server carries a big-endian
											// code followed by a UTF-8 reason. Example: bytes 03
											// E9 followed by "bye" give code 1001 and reason
											// "bye"; an empty reason falls back to the standard
											// description.
											this.closeCode = (int) WebSocketFrame.ReadBigEndian(closePayload, 0, 2);
											this.closeReason = ByteArrayHelper.DW(closePayload, 2, closePayload.Length - 2);
											if (IsNullOrEmpty(this.closeReason)) {
												this.closeReason = WebSocketFrame.GetStatusDescription(this.closeCode);
											}
										}
										// The reply is always 1000 and any send error is ignored,
										// because the finally block must report the close and mark
										// the connection closed either way.
										try {
											try {
												this.SendFrame(WebSocketFrame.CreateCloseFrame(13, 1000, WebSocketFrame.GetStatusDescription(1000), true));
											}
											catch (Exception) {
											}
										}
										finally {
											this.OnClosed(this.closeCode, this.closeReason);
											this.State = 3;
											this.i(false, false);
										}
									}
									break;
								default:
									byte[] payload = null;
									if (this.frame.IsComplete()) {
										payload = this.frame.ToBytes();
									}
									else {
										payload = this.frame.GetPayloadChain();
									}
									if (this.deflateEnabled) {
										if (this.frame.IsRsv1()) {
											// A compressed message is not delivered until its
											// final frame arrives; earlier parts wait in
											// fragmentBuffer.
											if (!this.frame.IsComplete()) {
												if (this.fragmentBuffer == null) {
													this.fragmentBuffer = new BodyEncoder();
												}
												this.fragmentBuffer.j(payload, 0, payload.Length);
												break;
											}
											if (this.fragmentBuffer != null) {
												this.fragmentBuffer.j(payload, 0, payload.Length);
												payload = this.fragmentBuffer.V();
												this.fragmentBuffer.q();
											}
											if (this.inflater == null)
												this.inflater = new Inflater();
											
											// The sync marker that the sender removed is put back
											// before decompression.
											payload = DeflateCodec.AddSyncMarker(payload);
											payload = this.inflater.N(payload, 0, payload.Length);
											if (this.serverNoContextTakeover)
												this.inflater = null;
										}
									}
									try {
										// Receiver errors are stored rather than thrown, so data
										// still reaches DataIn.
										if (this.messageReceiver != null) {
											this.messageReceiver.IQ(payload);
										}
									}
									catch (Exception cb) {
										this.StoreEventError(cb);
									}
									int opcode = this.frame.GetOpcode();
									bool isFinal = this.frame.IsComplete();
									// Empty payloads are passed on only when final, so the end of
									// a message is still signalled.
									if (payload.Length != 0 | isFinal) {
										if (this.lineReader.HasDelimiter()) {	
											this.lineReader.AppendData(payload);
											this.DeliverBufferedLines();
										}
										else {
											this.OnDataIn(opcode, payload, isFinal, false);
										}
									}
									
									break;
							}
						
							// A complete frame resets the parser. For a partial one only the
							// delivered payload is cleared, so the next delivery carries new bytes
							// only.
							if (this.frame.IsComplete()) {
								this.frame.Reset();
							}
							else {
								this.frame.ClearLastPayload();
							}
						}
					} while (consumed > 0 && this.receiveBuffer.T() > 0);
					break;
				
				case 0:
					// During the handshake, when base.D is 3 the bytes are held in receiveBuffer,
					// plus ISyncRootProvider.f on the last chunk, so SetConnected can parse them
					// later; otherwise the base engine reads them.
					if (base.D == 3) {
						this.receiveBuffer.K(data);
						if (last) this.receiveBuffer.K(ISyncRootProvider.f);
					}
					else {
						base.OnDataReceived(data, last);
					}
					break;
				
				default:
					base.OnDataReceived(data, last);
					break;
			}
		} catch (Exception e) {
			StoreEventError(e is EngineException2 ? (EngineException2)e : new EngineException2(e));
		}
	}
	
	public override void SendStream(MessageStream stream, bool close)
	{
		if (!(this.State == 1)) {
			throw new EngineException2(1117, "Action impossible while not connected.");
		}
		try {
			
			// Streaming is refused when the ITimeoutControl value is 0 and lbv.mG() is false.
			if (!this.lbv.mG() && ((ITimeoutControl) this).V() == 0) {
				throw new EngineException2(702, "This operation cannot be performed in a non-blocking manner.");
			}
			byte[] buffer = new byte[this.maxFrameSize];
			int read = -1;
			WebSocketFrame outFrame = null;
			int opcode = 2;
			// Stream messages are binary unless FrameType is 1. Values other than 0, 1 and 2 also
			// stay binary.
			switch (this.frameType) {
				case 0:
				case 2:
					opcode = 2;
					break;
				case 1:
					opcode = this.frameType;
					break;
			}
			
			this.bytesSent = 0;
			
			int pending = 0;
			BodyEncoder compressBuffer = new BodyEncoder(65536);
			while ((read = stream.QI(buffer, 0, buffer.Length)) > 0) {
				lock (this.mpn()) {
					if (this.deflateEnabled) {
						compressBuffer.j(buffer, 0, read);
					}
					else {
						// One frame is held back so that the last one can be marked final. Each
						// new read sends the previous frame as non-final, and only the first frame
						// carries the opcode; later ones use 0.
						if (outFrame != null) {
							outFrame.SetLastFinal(false);
							SendFrame(outFrame);
							this.bytesSent += pending;
							outFrame = null;
						}
						outFrame = new WebSocketFrame(13, opcode, true, buffer, 0, read, -1);
						opcode = 0;
						pending = read;
					}
				}
			}
			// With deflate, the whole stream is gathered and sent compressed as one message after
			// reading ends. An empty result sends no frame.
			if (this.deflateEnabled) {
				if (this.deflater == null)
					this.deflater = new DeflateCodec();
				
				byte[] compressed = this.deflater.Compress(compressBuffer.V(), 0, compressBuffer.T(), false);
				compressed = DeflateCodec.RemoveSyncMarker(compressed);
				if (this.clientNoContextTakeover) this.deflater = null;
				compressBuffer.q();
				if (compressed.Length != 0) {
					outFrame = new WebSocketFrame(13, opcode, true, compressed, 0, compressed.Length, this.maxFrameSize);
					outFrame.SetRsv1(true);
					pending = compressed.Length;
				}
			}
			// An empty stream without deflate also sends no frame, and bytesSent stays 0.
			if (outFrame != null) {
				outFrame.SetLastFinal(true);
				SendFrame(outFrame);
				this.bytesSent += pending;
			}
		}
		catch (System.IO.IOException ex) {
			throw new EngineException2(305, "Cannot read from stream: " + EngineException2.S(ex));
		}
		finally {
			try {
				// Closing happens even after a read error, and an IOException from Close is
				// ignored.
				if (close && stream != null) stream.Close();
			} catch (System.IO.IOException) {
			
			}
		}
	}

	public override void OnLog(int level, String message, string logType)
	{
		if (this.events != null) {
			this.events.FireLog(level, message, logType);
		}
	}
	
	/// <summary>
	/// Drains every complete record; each one fires DataIn with format 0, and the flag from
	/// ReadRecord becomes the eol argument.
	/// </summary>
	private void DeliverBufferedLines()
	{
		bool[] compressed = new bool[1];
		while (true) {
			byte[] line = this.lineReader.ReadRecord(compressed);
			if (line == null)
				return;
			
			OnDataIn(0, line, false, compressed[0]);
		}
	}
	
	/// <summary>
	/// The flushing flag keeps a second caller out until the current write finishes. Passing null
	/// only tries to write what is already queued.
	/// </summary>
	private void SendQueued(byte[] data, int offset, int length)
	{
		lock (this.mpn()) {
			
			while (this.flushing) {
				this.sR();
			}
			
			try {
				this.flushing = true;
				if (data != null && length > 0) {
					this.sendQueue.F(ByteArrayHelper.u(data, offset, length));
				}
				if (this.sendQueue.V() > 0) {
					try {
						byte[] queued = this.sendQueue.K();
						base.SendData(queued, 0, queued.Length);
						this.sendQueue.Y();
					}
					catch (EngineException2 ex) {
						// On error 135 the unsent tail, as counted by base.GetPendingBytes(), is
						// handed to sendQueue.TW, and readyToSendPending is set so a later Flush
						// can fire ReadyToSend. The error is still rethrown.
						if (ex.S() == 135) {
							int unsent = base.GetPendingBytes();
							if (unsent > 0) {
								this.sendQueue.TW(unsent);
							}
							this.readyToSendPending = true;
						}
						throw ex;
					}
				}
			}
			finally {
				this.flushing = false;
			}

		}
	}
	
	/// <summary>
	/// Accepts the reply only if Upgrade contains "websocket", Connection contains "upgrade" and
	/// Sec-WebSocket-Accept contains the value derived from secKey and the fixed suffix. All of
	/// these checks ignore case.
	/// </summary>
	private bool ValidateHandshake()
	{
		TokenBuilder header = HeaderParser2.FindHeader(this.kwi, "Upgrade");
		if (header == null)
			return false;
		
		string value = header.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
		if (value.IndexOf("websocket", System.StringComparison.Ordinal) < 0)
			return false;
		
		header = HeaderParser2.FindHeader(this.kwi, "Connection");
		if (header == null)
			return false;
		
		value = header.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
		if (value.IndexOf("upgrade", System.StringComparison.Ordinal) < 0)
			return false;
		
		byte[] expected = ByteArrayHelper.PO(this.secKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
		expected = ByteArrayHelper.u(7, expected);
		
		header = HeaderParser2.FindHeader(this.kwi, "Sec-WebSocket-Accept");
		if (header == null)
			return false;
		
		value = header.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
		if (value.IndexOf(ByteArrayHelper.j(expected).ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal) < 0)
			return false;
		
		header = HeaderParser2.FindHeader(this.kwi, "Sec-WebSocket-Protocol");
		if (header != null) {
			value = header.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// A returned subprotocol must appear in the requested list and is then stored in its
			// exact case. Example: a request of "chat, superchat" with a reply of "chat" passes
			// and leaves "chat".
			if (IsNullOrEmpty(this.subProtocol) || this.subProtocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(value, System.StringComparison.Ordinal) < 0)
				return false;
			this.subProtocol = header.GetText();
		}

		this.deflateEnabled = false;
		header = HeaderParser2.FindHeader(this.kwi, "Sec-WebSocket-Extensions");
		if (header != null) {
			value = header.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// Deflate is used only if it was requested and the server confirmed it. The server's
			// context setting is taken from the reply, and the client always drops its context.
			if (this.compression != 0 && value.Contains("permessage-deflate")) {
				this.deflateEnabled = true;
				this.serverNoContextTakeover = value.Contains("server_no_context_takeover");
				this.clientNoContextTakeover = true;
				this.OnLog(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
			}
		}

		return true;
	}
	
	private void SendFrame(WebSocketFrame outFrame)
	{
		if (outFrame == null)
			return;
		
		// Queued bytes from earlier non-blocking sends must go out first so that frames stay in
		// order; the loop waits until NV() returns true before draining the queue.
		if (this.sendQueue.V() > 0) {
			this.M();
			while (!this.NV()) {
				this.sR();
			}
			this.SendQueued(null, 0, 0);
		}
		
		while (this.sending) {
			this.sR();
		}
		
		lock (this.mpn()) {
			this.sending = true;
		}
		try {
			lock (this.mpn()) {
				try {
					// The parent frame is written first and then each child in order. A write
					// failure calls i(false, false) and throws 4001.
					this.bJ(outFrame.Serialize(), 1);
				} 
				catch (Exception ex) {
					this.i(false, false);
					string message = "Error sending packet: " + EngineException2.S(ex);
					throw new EngineException2(ex, 4001, message);
				}
			}
			for (int i = 0; i < outFrame.GetChildCount(); i++) {
				lock (this.mpn()) {
					try {
						this.bJ(outFrame.GetChild(i).Serialize(), 1);
					} 
					catch (Exception ex) {
						this.i(false, false);
						string message = "Error sending packet: " + EngineException2.S(ex);
						throw new EngineException2(ex, 4001, message);
					}
				}
			}
		} 
		finally {
			// Cleared in every case so that a failed send does not block the next sender.
			this.sending = false;
		}
	}

	public void OnConnectedEvent(int code, string description)
	{	
		bI("WebSocket Connection Complete", "Info");
		
		if (this.events != null) {
			this.events.FireConnected(code, description);
		}
	}
	
	public override void OnConnectionStatus(string connectionEvent, int code, string description, string extra)
	{	
		if (this.events != null) {
			this.events.FireConnectionStatus(connectionEvent, code, description);
		}
	}

	protected internal void OnDataIn(int dataFormat, byte[] text, bool eom, bool eol)
	{
		if (this.events != null) {
			this.events.FireDataIn(dataFormat, text, eom, eol);
		}
	}
	
	protected internal void OnPing(byte[] payload, bool response)
	{
		if (this.events != null) {
			this.events.FirePing(payload, response);
		}
	}
		
	public void OnClosed(int code, string description)
	{
		this.OnConnectionStatus("Websocket disconnected.", code, description, "");
		bI("WebSocket Connection Closed: " + description, "Info");
		if (this.events != null) {
			this.events.FireDisconnected(code, description);
		}
	}

    public override void OnDisconnected(int code, string description)
    {
        // A closing connection reports its stored close code, and one that was open or still in
        // the handshake reports 1001. An already closed one reports nothing.
        if (this.State == 2) {
        	this.OnClosed(this.closeCode, this.closeReason);
        }
        else if (!(this.State == 3)) {
        	this.OnClosed(1001, WebSocketFrame.GetStatusDescription(1001));
        }
        this.State = 3;
    }

	public override void OnError(int code, string description)
	{
		if (this.events != null) {
			this.events.FireError(code, description);
		}
	}

	public override void OnHeader(string field, string value)
	{
		if (this.events != null) {
			this.events.FireHeader(field, value);
		}
	}

	/// <summary>
	/// Does nothing unless the connection is open. Error 135 while draining returns quietly, which
	/// leaves ReadyToSend for a later Flush.
	/// </summary>
	public override void Flush()
	{
		if (this.State != 1) return;
		
		lock (this.mpn()) {
			if (this.sendQueue != null && this.sendQueue.V() > 0) {
				try {
					this.SendQueued(null, 0, 0);
				}
				catch (EngineException2 ex) {
					if (ex.S() == 135) {
						return;
					}
					throw ex;
				}
			}
		}
			
		if (this.events != null && this.readyToSendPending) {
			this.readyToSendPending = false;
			this.events.FireReadyToSend();
		}

	}

	public override void OnRedirect(string location, bool[] accept)
	{
		if (this.events != null) {
			this.events.FireRedirect(location, accept);
		}
	}

	public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
	{
		if (this.events != null) {
			this.events.FireSetCookie(name, value, expires, domain, path, secure);
		}
	}
	
	private static bool IsNullOrEmpty(string value)
	{
		return ((object) value == null || !(value.Length > 0));
	}
	
} // WebSocketConnection class

/// <summary>
/// Wraps one Deflater whose output goes to an in-memory stream; each Compress call returns only the
/// bytes produced by that call.
/// </summary>
internal sealed class DeflateCodec
{

	private DeflateOutputStream output = null;
	private Deflater deflater = null;

	public DeflateCodec()
	{
		this.output = new DeflateOutputStream();
		this.deflater = new Deflater(output);
	}
	
	/// <summary>
	/// With finish false, ps() is called on the deflater instead of nR(), so the stream stays open
	/// for later messages. Any failure is rethrown as error 0.
	/// </summary>
	public byte[] Compress(byte[] data, int offset, int length, bool finish)
	{
		try {
			this.deflater.QU(data, offset, length);
			if (finish) 
				this.deflater.nR();
			else
				this.deflater.ps();
		
			return this.output.TakeBytes();
		}
		catch (Exception ex) {
			throw new EngineException2(0, "Failed to compress the data: " + EngineException2.S(ex));
		}
	}

	/// <summary>
	/// Removes the 4-byte 00 00 FF FF tail when present. When it is absent, a copy with one zero
	/// byte appended is returned; null or empty input comes back unchanged.
	/// </summary>
	public static byte[] RemoveSyncMarker(byte[] data)
	{
		if (data != null && data.Length != 0) {
			if (BodyEncoder.T(data, DeflateCodec.SyncMarker)) {
				data = ByteArrayHelper.u(data, 0, data.Length - 4);
				return data;
			}
		    else {
				byte[] padded = new byte[data.Length + 1];
				RandomSource.P(data, 0, padded, 0, data.Length);
				padded[data.Length] = 0;
				return padded;
			}
		}
		return data;
	}
	
	/// <summary>
	/// Appends the marker unless the data already ends with it; null is returned as is.
	/// </summary>
	public static byte[] AddSyncMarker(byte[] data)
	{
		if (data != null && !BodyEncoder.T(data, DeflateCodec.SyncMarker)) {
			byte[] extended = new byte[data.Length + 4];
			RandomSource.P(data, 0, extended, 0, data.Length);
			RandomSource.P(DeflateCodec.SyncMarker, 0, extended, data.Length, 4);
			return extended;
		}
		return data;
	}
	
	private static byte[] SyncMarker = { 0, 0, 0xFF, 0xFF };
	
} // DeflateCodec class

/// <summary>
/// In-memory sink for the deflater; Write fails with an IOException after Close.
/// </summary>
internal sealed class DeflateOutputStream : MessageStream
{
	
	public override void Write(byte[] data, int offset, int length)
	{
		if (this.closed) {
			throw new System.IO.IOException("Output stream was already closed.");
		}
		this.buffer.j(data, offset, length);
	}
	
	public override void Close()
	{
		this.closed = true;
	}

	/// <summary>
	/// Returns the collected bytes and empties the buffer, so the next call sees only new output.
	/// </summary>
	public byte[] TakeBytes()
	{
		byte[] bytes = this.buffer.V();
		this.buffer.q();
		return bytes;
	}
	
	private BodyEncoder buffer = new BodyEncoder();
	private bool closed = false;
	
} // DeflateOutputStream class

} // namespace FtpClient

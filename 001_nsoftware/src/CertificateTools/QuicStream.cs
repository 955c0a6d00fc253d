/*
 * Send and receive state of one QUIC stream. Write buffers bytes within the smaller of the stream
 * window and the connection credit, also capped at 1 MiB unacknowledged. DequeueFrame turns lost
 * frames or buffered bytes into StreamFrames, which OnFrameAcked or OnFrameLost later settle.
 * Incoming frames go through ReceiveFrame into receiveBuffer at their offsets, and the
 * stop-sending, reset and abort flags decide what GetOutgoingFrames emits.
 */
using System;

namespace CertificateTools {
	internal class QuicStream : CloneableBase {
		public const int ClientBidirectional = 0;

		public const int ServerBidirectional = 1;

		public const int ClientUnidirectional = 2;

		public const int ServerUnidirectional = 3;

		long streamId;

		int streamType = 0;

		public int GetStreamType() { return streamType; }

		public void SetStreamType(int value) { this.streamType = value; }

		bool closed = false;

		public bool IsClosed() { return closed; }

		int lastWriteLength = 0;

		public int GetLastWriteLength() { return lastWriteLength; }

		public void SetLastWriteLength(int value) { this.lastWriteLength = value; }

		bool written = false;

		public bool HasWritten() { return written; }

		bool waitingForCredit = false;

		public bool HasUnacked() { return unackedBytes > 0; }

		int unackedBytes = 0;

		long sendOffset = 0;

		bool stopSending = false;

		bool finRequested = false;

		bool resetReceived = false;

		public bool IsFinReceived() { return this.finReceived; }

		bool finReceived = false;

		long errorCode = 0;

		StreamFlowController flowControl;

		ChunkedBuffer sendBuffer = new ChunkedBuffer();

		Asn1Support.ObjectList lostFrames = new Asn1Support.ObjectList();

		QuicConnection connection;

		System.Collections.Hashtable inFlightFrames = new System.Collections.Hashtable();

		SegmentWriter receiveBuffer = new SegmentWriter();

		/// <summary>
		/// For a bidirectional stream this endpoint opened (client with type 0, server with type
		/// 1), the send limit is InitialMaxStreamDataBidiRemote, and for a peer-opened one it is
		/// BidiLocal. Unidirectional streams use InitialMaxStreamDataUni.
		/// </summary>
		public QuicStream(QuicConnection e, long o) {
			this.streamType = (int)(o & 3L);
			this.streamId = o;
			this.connection = e;
			TransportParameters @as = e.GetTlsSession().ParseTransportParameters();
			long by = @as.InitialMaxStreamDataUni;
			if (streamType == 0 || this.streamType == 1) {
				by = ((this.streamType == 0 && e.IsClient()) || (this.streamType == 1 && !e.IsClient())) ? @as.InitialMaxStreamDataBidiRemote : @as.InitialMaxStreamDataBidiLocal;
			}
			flowControl = new StreamFlowController(e, streamId, e.GetInitialStreamWindow(), e.GetMaxStreamWindow(), by);
		}

		/// <summary>
		/// Takes at most GetWritableBytes() bytes and buffers them even when the request is larger.
		/// The shortfall then throws 135 after lastWriteLength is set: asking for 5000 with 3000
		/// writable buffers 3000 and throws. The fin flag is stored only on a complete write.
		/// </summary>
		public int Write(byte[] e, int o, int @as, bool by) {
			CheckWritable();
			lastWriteLength = (int)System.Math.Min(@as, GetWritableBytes());
			if (lastWriteLength > 0) {
				sendBuffer.Write(e, o, lastWriteLength);
			}
			unackedBytes += lastWriteLength;
			if (lastWriteLength < @as) {
				waitingForCredit = (connection._ugA() == 0);
				throw new NativeException(135, "Operation would block.");
			}
			written = true;
			finRequested = by;
			return lastWriteLength;
		}

		/// <summary>
		/// finReceived stays true once any frame carries FIN. Duplicate (-1) and out-of-order (1)
		/// results are only logged, and GetData() is returned either way.
		/// </summary>
		public byte[] ReceiveFrame(StreamFrame e) {
			written = true;
			finReceived = finReceived || e.IsFinished();
			long o = (e.HasOffset() ? e.Offset : 0);
			switch (receiveBuffer.WriteAt(o, e.Data)) {
				case (-1): {
					connection.LogDebug("Duplicated Stream Frame received: stream id: " + e.StreamId.ToString() + ", offset: " + o.ToString() + ", expected offset: " + receiveBuffer.GetTotalLength().ToString());
				} break;
				case 1: {
					connection.LogDebug("Out of order Stream Frame received: stream id: " + e.StreamId.ToString() + ", offset: " + o.ToString() + ", expected offset: " + receiveBuffer.GetTotalLength().ToString());
				} break;
			}
			return receiveBuffer.GetData();
		}

		public void OnStopSending(StopSendingFrame e) {
			sendBuffer = new ChunkedBuffer();
			lostFrames.Clear();
			inFlightFrames.Clear();
			unackedBytes = 0;
			stopSending = true;
		}

		public void OnResetStream(ResetStreamFrame e) {
			receiveBuffer.Reset();
			resetReceived = true;
		}

		/// <summary>
		/// The error code set here makes GetOutgoingFrames send ResetStream instead of an empty FIN
		/// frame.
		/// </summary>
		public void Abort(long e) {
			resetReceived = true;
			stopSending = true;
			closed = true;
			errorCode = e;
		}

		/// <summary>
		/// The size is cut to the stream send window. A lost frame is resent only if it fits whole,
		/// because frames are never split; otherwise up to e new bytes are read at sendOffset. FIN
		/// is attached when requested, once nothing is left buffered and the frame ends at
		/// sendOffset: 40 bytes at offset 60 with sendOffset 100 qualifies.
		/// </summary>
		public StreamFrame DequeueFrame(int e) {
			if (IsClosed() || !HasPendingData()) {
				return null;
			}
			if (e > flowControl.GetSendWindowAvailable()) {
				e = (int)flowControl.GetSendWindowAvailable();
			}
			StreamFrame o = null;
			if (lostFrames.Count > 0) {
				for (int @as=0; @as < lostFrames.Count; @as++) {
					StreamFrame by = (StreamFrame)lostFrames[@as];
					if (e >= by.Data.Length) {
						lostFrames.RemoveAt(@as);
						o = by;
						break;
					}
				}
			}
			if (o == null && sendBuffer.GetLength() > 0) {
				byte[] ce = sendBuffer.Read(e);
				o = new StreamFrame(this.streamId, this.sendOffset, ce.Length, ce, false);
				this.sendOffset += ce.Length;
			}
			if (o != null) {
				flowControl.AddBytesSent(o.Data.Length);
				ThreadWaiter._oFI(this.inFlightFrames, o.Offset, o);
			}
			if (o != null && this.finRequested && sendBuffer.GetLength() == 0 && o.Offset + o.Data.Length == this.sendOffset) {
				o.SetFinished(true);
			}
			return o;
		}

		public bool HasPendingData() {
			return sendBuffer.GetLength() > 0 || lostFrames.Count > 0;
		}

		public int GetPendingLength() {
			int e = sendBuffer.GetLength();
			if (lostFrames.Count > 0) {
				for (int o=0; o < lostFrames.Count; o++) {
					StreamFrame @as = (StreamFrame)lostFrames[o];
					e += @as.Data.Length;
				}
			}
			return e;
		}

		public Asn1Support.ObjectList GetOutgoingFrames() {
			Asn1Support.ObjectList e = new Asn1Support.ObjectList();
			if (CanSendClose()) {
				if (errorCode == 0) {
					e.Add(new StreamFrame(streamId, sendOffset, 0, ByteConstants._yQc, true));
				} else {
					e.Add(new ResetStreamFrame(streamId, errorCode, this.sendOffset));
				}
			}
			if (CanSendStopSending()) {
				e.Add(new StopSendingFrame(streamId, errorCode));
			}
			return e;
		}

		public void OnFrameAcked(StreamFrame e) {
			inFlightFrames.Remove(e.Offset);
			unackedBytes -= e.Data.Length;
			// The connection is notified through OnStreamLimit once after each Write that set
			// waitingForCredit.
			if (waitingForCredit) {
				waitingForCredit = false;
				connection.OnStreamLimit(streamId);
			}
		}

		/// <summary>
		/// Lost bytes are handed back to the flow-control window, so their retransmission in
		/// DequeueFrame is not counted twice.
		/// </summary>
		public void OnFrameLost(StreamFrame e) {
			inFlightFrames.Remove(e.Offset);
			lostFrames.Add(e);
			flowControl.AddBytesSent(-1 * e.Data.Length);
		}

		public StreamFlowController GetFlowControl() {
			return flowControl;
		}

		/// <summary>
		/// Only the sending side may close a stream: either side for bidirectional types, the
		/// client for type 2 and the server for type 3. No close is sent once FIN was requested.
		/// </summary>
		bool CanSendClose() {
			if (finRequested) {
				return false;
			}
			if (streamType == 0 || streamType == 1) {
				return true;
			}
			if (streamType == 2) {
				return connection.IsClient();
			}
			return streamType == 3 && !connection.IsClient();
		}

		bool CanSendStopSending() {
			if (streamType == 0 || streamType == 1) {
				return true;
			}
			if (streamType == 2) {
				return !connection.IsClient();
			}
			return streamType == 3 && connection.IsClient();
		}

		void CheckWritable() {
			if (closed) {
				throw new NativeException(1003, "Cannot write to a closed stream");
			}
			if (stopSending) {
				throw new NativeException(1003, "Cannot write to a stop sending stream");
			}
			switch (streamType) {
				case 2: {
					if (!connection.IsClient()) {
						throw new NativeException(1003, "Server cannot write to a Client-Initiated Unidirectional Stream");
					}
				} break;
				case 3: {
					if (connection.IsClient()) {
						throw new NativeException(1003, "Client cannot write to a Server-Initiated Unidirectional Stream");
					}
				} break;
			}
		}

		/// <summary>
		/// Takes min(stream window, connection credit), subtracts pending bytes, caps the result at
		/// 1048576 minus unacknowledged bytes and floors it at 0. Example: window 50000, credit
		/// 30000, pending 5000 and unacked 1040000 give min(25000, 8576) = 8576.
		/// </summary>
		public long GetWritableBytes() {
			long by = flowControl.GetSendWindowAvailable();
			int e = GetPendingLength();
			int o = (int)(1048576 - unackedBytes);
			long @as = connection.GetAvailableSendCredit();
			@as = System.Math.Min(by, @as);
			@as -= e;
			@as = System.Math.Min(@as, o);
			return System.Math.Max(@as, 0);
		}

		public QuicStream() {}
		public QuicStream(long e,int o,int @as,bool by,byte[] ce) {}


		public long GetStreamId() {			return(this.streamId);		}
		public void SetStreamId(long e) {			this.streamId=(e);		}
		
		public bool CanWrite() {			if ((this.connection.GetCanSend() == false))return false;
return (0 < this.GetWritableBytes());		}		    
		
	}
}

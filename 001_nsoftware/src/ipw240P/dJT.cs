/*
 * Runs one QUIC connection endpoint on top of the base class Bu. The public methods store their
 * arguments in the request fields and go through ProcessRequest, which connects, writes stream
 * data, closes a stream or disconnects. Incoming datagrams enter through Q, which parses packets,
 * holds back those whose keys are not ready yet, and hands each one to ProcessPacket to route its
 * frames to the stream, flow-control, ack and TLS objects. A background task started by
 * StartSender runs SenderLoop, which drains pendingPackets, pendingFrames and pendingStreams into
 * packets through SendPacket. The int field state links these parts: connect waits for 4, a retry
 * sets 2, Handshake packets set 3, version negotiation sets 8, close sets 5 and then 7, and
 * StopSender sets 0 to end the sender loop.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
namespace ipw240P
{
	/// <summary>
	/// Most mutable fields are shared between the receive path, the public request methods and the
	/// sender task. Only i() takes a lock (on bgm), so every other field is read and written
	/// without one.
	/// </summary>
	internal class dJT : Bu
	{
		/// <summary>
		/// A() reports this flag. Q only processes datagrams while it is true, and SendPacket uses
		/// the jW path instead of the canSend retry loop when it is false.
		/// </summary>
		private bool isClient = true;
		/// <summary>
		/// Written into every dMV, dMa and dMu packet built here. ResetState does not touch it, so
		/// a version chosen from a version-negotiation packet carries over into the reconnect that
		/// follows.
		/// </summary>
		private long quicVersion = 1;
		/// <summary>
		/// SelectVersion returns the first entry of the peer's list that also appears here, so the
		/// order of the peer's list decides, not the order of this array.
		/// </summary>
		private long[] supportedVersions = new long[] {
			0x6b3343cf,
			0x00000001};
		/// <summary>
		/// Created by the first ResetState and reset with tR() on later ones. SendPacket passes it
		/// to every packet encoder, and incoming packets are parsed with it, so it must exist
		/// before any traffic.
		/// </summary>
		private dMW tlsContext = null;
		/// <summary>
		/// u() gives this to tlsContext when building the first CRYPTO data. Its b field is set by
		/// the IdleTimeout setting and becomes one input to the idleTimeout that If() computes.
		/// </summary>
		private dJx localParameters = new dJx();
		/// <summary>
		/// Stays null until If() reads the peer's values from tlsContext. CloseConnection passes 0
		/// to rttEstimator while it is null.
		/// </summary>
		private dJx peerParameters = null;
		private dJS connectionIds = new dJS();
		/// <summary>
		/// This helper and the ones below are recreated by ResetState before every connect, so
		/// references to them must not be cached across connections.
		/// </summary>
		private dMk streams = null;
		private ddJ sentPackets = null;
		private ddM ackManager = null;
		private dMr rttEstimator = new dMr();
		private dMo congestionControl = null;
		private dMB flowControl = null;
		/// <summary>
		/// The values used in this class are 0 (sender stopped), 1 (Initial sent), 2 (after an
		/// accepted retry), 3 (Handshake packet seen), 4 (connected), 5 (local close in progress),
		/// 7 (closed) and 8 (reconnect with another version).
		/// </summary>
		private int state = 0;
		private System.Threading.Thread senderThread = null;
		/// <summary>
		/// 0 means a normal send pass. The values 1, 2 and 3 ask SenderLoop for one probe-capable
		/// send in space 0, 1 or 2. i() sets it, and SenderLoop clears it after each pass.
		/// </summary>
		private int probeSpace = 0;
		/// <summary>
		/// The client send path clears this when a send throws code 135 and then waits until it is
		/// true again. The jH() override is the only place here that sets it back.
		/// </summary>
		private bool canSend = true;
		private bool handshakeConfirmed = false;
		private bool handshakeAcked = false;
		/// <summary>
		/// Keyed by stream id, it mirrors pendingStreams so that QueueStream adds a stream at most
		/// once. Entries must be removed together with the matching list entry, or the stream can
		/// never be queued again.
		/// </summary>
		private System.Collections.Hashtable pendingStreamIds = new System.Collections.Hashtable();
		private dSJ pendingStreams = new dSJ();
		/// <summary>
		/// Application frames waiting for an app packet. BuildAppPacket and SendAckOnly take them
		/// from the end, newest first.
		/// </summary>
		private dSJ pendingFrames = new dSJ();
		/// <summary>
		/// Fully built Initial and Handshake packets waiting for SendHandshakePacket. sa() removes
		/// the entries of a space whose keys are discarded.
		/// </summary>
		private dSJ pendingPackets = new dSJ();
		private bool initialKeyDiscarded = false;
		private bool handshakeKeyDiscarded = false;
		/// <summary>
		/// Stays -1 until If() sets it. Only values above 0 turn on the idle check in jr, the
		/// keep-alive in SenderLoop and the timer updates in ProcessPacket.
		/// </summary>
		private long idleTimeout = -1;
		/// <summary>
		/// Set on each processed packet. SendPacket restarts the idle timer on the first qualifying
		/// send after a receive and then sets this to 0, so later sends do not restart the timer
		/// again until the next receive.
		/// </summary>
		private long lastReceiveTime = -1;
		/// <summary>
		/// jr sets this to 0 when the idle timeout fires. The check requires a value above 0, so
		/// the timeout is raised once, not on every later call.
		/// </summary>
		private long idleTimerStart = -1;
		/// <summary>
		/// Attached to every Initial packet built by CreateInitialPacket. It is replaced by the
		/// token from an accepted retry packet and reset to Md.bfx by ResetState.
		/// </summary>
		private byte[] retryToken = Md.bfx;
		/// <summary>
		/// The connection window values are passed to dMB when ResetState creates flowControl. The
		/// two stream values are only exposed through m() and V() in this class.
		/// </summary>
		private long initialReceiveWindow = 524288;
		private long maxReceiveWindow = 15728640;
		private long streamReceiveWindow = 524288;
		private long streamMaxReceiveWindow = 6291456;
		private bool keepAlive = false;
		private bool logCongestionControl = true;
		private bool logFlowControl = true;
		private bool logRtt = true;
		private bool logLossDetection = true;
		private bool logReceivedPackets = true;
		private bool useBidirectionalStream = true;
		private int connectionTimeout = 0;
		/// <summary>
		/// Upper bound in seconds on the wait after a local close. A negative value removes the
		/// bound.
		/// </summary>
		private int maxCloseDelay = 3;
		/// <summary>
		/// One buffer reused by every SendPacket call, which resets it with yG() first, so the
		/// encoded bytes are only valid until the next send starts.
		/// </summary>
		private dde sendBuffer = new dde(new byte[1500]);
		/// <summary>
		/// Reassembly buffers for CRYPTO frames carried in dMV and dMa packets. They are cleared by
		/// ResetState and again by II() once the handshake is confirmed.
		/// </summary>
		private dMg initialCrypto = new dMg();
		private dMg handshakeCrypto = new dMg();
		/// <summary>
		/// Whole datagrams held back because their keys were not ready. sK replays them through Q
		/// once the key level arrives.
		/// </summary>
		private dSJ queuedHandshakePackets = new dSJ();
		private dSJ queuedAppPackets = new dSJ();
		/// <summary>
		/// Arguments handed from the public methods to ProcessRequest. Each request reads them
		/// after they are set, so an overlapping request would overwrite them.
		/// </summary>
		private long requestStreamId = 0;
		private byte[] requestData = null;
		private int requestOffset = 0;
		private int requestLength = 0;
		private bool requestFin = false;
		/// <summary>
		/// Set only for the duration of e(), so that ProcessRequest case 2 uses WriteStreamData
		/// even when Mr() is above 0.
		/// </summary>
		private bool sendInline = false;
		private long requestErrorCode = 0;
		private bool senderRunning = false;
		/// <summary>
		/// ResetState runs here so that tlsContext, streams and the other helpers exist before any
		/// setting or accessor is used.
		/// </summary>
		public dJT(Object owner, Object context) : base(owner, context)
		{
			this.ResetState();
		}
		public int g()
		{
			return (int) (this.quicVersion);
		}
		public void s(int version)
		{
			this.quicVersion = (long) (version);
		}
		/// <summary>
		/// Returns whatever streams.J returns. The callers in this class treat a null result as an
		/// unknown stream id.
		/// </summary>
		public dMP R(long streamId)
		{
			return this.streams.J(streamId);
		}
		/// <summary>
		/// reconnect true connects again to the host from La() and port from Li(). false
		/// disconnects, which does nothing unless X() is true.
		/// </summary>
		public async Task l(bool reconnect)
		{
			if (reconnect)
			{
				await this.k(this.La(), this.Li());
			}
			else
			{
				await this.s();
			}
		}
		/// <summary>
		/// True only in state 4, which is set when the client processes the frame of type 30.
		/// </summary>
		public bool X()
		{
			return this.state == 4;
		}
		public void c(string value)
		{
			this.tlsContext.k(value);
		}
		public int Y()
		{
			return this.localParameters.I;
		}
		public long m()
		{
			return this.streamReceiveWindow;
		}
		public long V()
		{
			return this.streamMaxReceiveWindow;
		}
		#pragma warning disable 1998
		/// <summary>
		/// Restores the three settings to their defaults and rebuilds all per-connection state. It
		/// does not stop a running sender or close the connection.
		/// </summary>
		public override async Task r()
		{
			this.connectionTimeout = 0;
			this.useBidirectionalStream = true;
			this.maxCloseDelay = 3;
			this.ResetState();
		}
		#pragma warning restore 1998
		/// <summary>
		/// Disconnects only when connected. In any other state the call returns without doing
		/// anything.
		/// </summary>
		public async Task s()
		{
			if (this.X())
			{
				await this.ProcessRequest(1);
			}
		}
		/// <summary>
		/// Stream direction follows the UseBidirectionalStream setting. streams.MM returns null
		/// when the stream limit is reached, which becomes error 202.
		/// </summary>
		public long t()
		{
			var stream = this.streams.MM(this.useBidirectionalStream, this.A());
			if (stream == null)
			{
				throw new dxQ(202, "The number of streams created exceeded the maximum allowed value");
			}
			return stream.t();
		}
		/// <summary>
		/// The same as t() but always asks for a stream with the first argument false.
		/// </summary>
		public long o()
		{
			var stream = this.streams.MM(false, this.A());
			if (stream == null)
			{
				throw new dxQ(202, "The number of streams created exceeded the maximum allowed value");
			}
			return stream.t();
		}
		/// <summary>
		/// Texts for which dxa.RR returns true are skipped. Other texts are turned into bytes with
		/// bgh.i and sent without fin.
		/// </summary>
		public async Task V(long streamId, string text)
		{
			if (!(dxa.RR(text)))
			{
				byte[] data = this.bgh.i(text);
				await this.n(streamId, data, 0, data.Length);
			}
		}
		/// <summary>
		/// Null or empty arrays are ignored, so this overload can never send a bare fin.
		/// </summary>
		public async Task n(long streamId, byte[] data, int offset, int length)
		{
			if (data != null && data.Length != 0)
			{
				await this.k(streamId, data, offset, length, false);
			}
		}
		/// <summary>
		/// Stores the arguments in the request fields before ProcessRequest(2) reads them. The
		/// order matters because ProcessRequest takes no parameters.
		/// </summary>
		public async Task k(long streamId, byte[] data, int offset, int length, bool fin)
		{
			this.requestStreamId = streamId;
			this.requestData = data;
			this.requestOffset = offset;
			this.requestLength = length;
			this.requestFin = fin;
			await this.ProcessRequest(2);
		}
		/// <summary>
		/// The finally block clears sendInline even when the write throws, so later writes choose
		/// their path normally again.
		/// </summary>
		public async Task e(long streamId, byte[] data, int offset, int length, bool fin)
		{
			this.sendInline = true;
			try
			{
				await this.k(streamId, data, offset, length, fin);
			}
			finally
			{
				this.sendInline = false;
			}
		}
		/// <summary>
		/// The request fields are set first, and ProcessRequest(4) sends the close and waits for
		/// the stream to go away.
		/// </summary>
		public async Task X(long streamId, long errorCode)
		{
			this.requestStreamId = streamId;
			this.requestErrorCode = errorCode;
			await this.ProcessRequest(4);
		}
		/// <summary>
		/// Connects only when not already connected. If the first attempt ends in state 8 because
		/// of version negotiation, a second attempt runs with the version ProcessPacket stored
		/// through s(int). There is no third attempt.
		/// </summary>
		public async Task k(string host, int port)
		{
			if (!(this.X()))
			{
				this.I(host);
				this.tm(port);
				await this.ProcessRequest(0);
				if (this.state == 8)
				{
					await this.ProcessRequest(0);
				}
			}
		}
		/// <summary>
		/// Runs the base method first, then raises error 1005 once idleTimeout plus idleTimerStart
		/// is below dxS.V(). For example, with idleTimeout 30000 and idleTimerStart 100000, it
		/// throws once dxS.V() passes 130000.
		/// </summary>
		internal override async Task jr(int timeout)
		{
			await base.jr(timeout);
			if (this.idleTimeout > 0 && this.idleTimerStart > 0)
			{
				if (this.idleTimeout + this.idleTimerStart < dxS.V())
				{
					this.idleTimerStart = 0;
					throw new dxQ(1005, "Idle timeout");
				}
			}
		}
		/// <summary>
		/// For each known name, setting.Dj() being true returns the current value as text.
		/// Otherwise the value from Dp(), DB() or Dy() is stored and an empty string is returned.
		/// Unknown names go to the base class.
		/// </summary>
		protected internal override async Task<string> H(dxV setting)
		{
			if (setting.u("ConnectionTimeout"))
			{
				if (setting.Dj())
				{
					return this.connectionTimeout.ToString();
				}
				this.connectionTimeout = setting.Dp();
				return "";
			}
			// IdleTimeout is stored in localParameters.b rather than in idleTimeout, so it only
			// takes effect when If() combines it with the peer's value during the handshake.
			if (setting.u("IdleTimeout"))
			{
				if (setting.Dj())
				{
					return this.localParameters.b.ToString();
				}
				this.localParameters.b = setting.Dp();
				return "";
			}
			if (setting.u("KeepAlive"))
			{
				if (setting.Dj())
				{
					return this.keepAlive ? "True" : "False";
				}
				this.keepAlive = setting.DB();
				return "";
			}
			if (setting.u("LogCongestionControl"))
			{
				if (setting.Dj())
				{
					return this.logCongestionControl ? "True" : "False";
				}
				this.logCongestionControl = setting.DB();
				return "";
			}
			if (setting.u("LogFlowControl"))
			{
				if (setting.Dj())
				{
					return this.logFlowControl ? "True" : "False";
				}
				this.logFlowControl = setting.DB();
				return "";
			}
			if (setting.u("LogRTT"))
			{
				if (setting.Dj())
				{
					return this.logRtt ? "True" : "False";
				}
				this.logRtt = setting.DB();
				return "";
			}
			if (setting.u("LogLossDetection"))
			{
				if (setting.Dj())
				{
					return this.logLossDetection ? "True" : "False";
				}
				this.logLossDetection = setting.DB();
				return "";
			}
			if (setting.u("LogReceivedPackets"))
			{
				if (setting.Dj())
				{
					return this.logReceivedPackets ? "True" : "False";
				}
				this.logReceivedPackets = setting.DB();
				return "";
			}
			if (setting.u("UseBidirectionalStream"))
			{
				if (setting.Dj())
				{
					return this.useBidirectionalStream ? "True" : "False";
				}
				this.useBidirectionalStream = setting.DB();
				return "";
			}
			if (setting.u("MaxCloseDelay"))
			{
				if (setting.Dj())
				{
					return this.maxCloseDelay.ToString();
				}
				this.maxCloseDelay = setting.Dp();
				return "";
			}
			if (setting.u("EnabledCipherSuites"))
			{
				if (setting.Dj())
				{
					return this.tlsContext.V();
				}
				this.tlsContext.e(setting.Dy());
				return "";
			}
			// The negotiated-TLS names are read-only: they are answered only when Dj() is true,
			// from the table returned by tlsContext.ti(), and a missing table or key gives an
			// empty string.
			if (setting.Dj() && (setting.u("SSLNegotiatedVersion") || setting.u("SSLNegotiatedCipher") || setting.u("SSLNegotiatedCipherEncAlg") || setting.u("SSLNegotiatedCipherSuite") || setting.u("SSLNegotiatedKeySize") || setting.u("SSLNegotiatedKeyExchange") || setting.u("SSLNegotiatedKeyExchangeSize")))
			{
				System.Collections.Hashtable info = null;
				if (this.tlsContext != null)
				{
					info = this.tlsContext.ti();
				}
				if (info == null)
				{
					return "";
				}
				// SSLNegotiatedCipherEncAlg has no entry of its own in the table and returns the
				// SSLNegotiatedCipher entry instead.
				if (setting.u("SSLNegotiatedCipherEncAlg") && info.ContainsKey("SSLNegotiatedCipher"))
				{
					return (string) (MM.E(info, "SSLNegotiatedCipher"));
				}
				if (!(info.ContainsKey(setting.DM())))
				{
					return "";
				}
				return (string) (MM.E(info, setting.DM()));
			}
			return await base.H(setting);
		}
		protected internal bool A()
		{
			return this.isClient;
		}
		protected internal bool z()
		{
			return !(this.isClient);
		}
		protected internal void b(bool value)
		{
			this.isClient = value;
		}
		/// <summary>
		/// A datagram can hold several packets, and the loop reads them until the reader is empty.
		/// Only a client processes anything here. Any exception that escapes is handed to T(ex)
		/// instead of being thrown to the caller.
		/// </summary>
		public override async Task Q(byte[] data, string remoteHost, int remotePort)
		{
			try
			{
				var reader = new dde(data);
				this.I(remoteHost);
				this.tm(remotePort);
				if (this.A())
				{
					while (reader.h() > 0)
					{
						// Until the handshake is confirmed, a type of 224 without tlsContext.ts(),
						// or 64 without tK(), makes the whole datagram wait in a queue. The break
						// also skips any packets still left in it, since sK replays the full
						// datagram later.
						if (!(this.handshakeConfirmed))
						{
							int packetType = dMd.k(reader);
							if (packetType == 224 && (!(this.tlsContext.ts())))
							{
								this.queuedHandshakePackets.Add(dxa.c(data));
								this.g("Queueing handshake packet (" + data.Length.ToString() + "bytes) for later decryption");
								break;
							}
							if (packetType == 64 && (!(this.tlsContext.tK())))
							{
								this.queuedAppPackets.Add(dxa.c(data));
								this.g("Queueing app packet (" + data.Length.ToString() + "bytes) for later decryption");
								break;
							}
						}
						dMd packet = null;
						// A packet that fails to parse is reported through P, and the rest of the
						// datagram is dropped, because the reader's position after the failure
						// cannot be relied on.
						try
						{
							packet = dMd.k(reader, this.tlsContext);
						}
						catch (Exception ex)
						{
							this.P(dxQ.X(ex), "Failed to parse the received packet: " + dxQ.g(ex));
							break;
						}
						await this.ProcessPacket(packet);
						packet = null;
					}
				}
				reader = null;
			}
			catch (Exception ex)
			{
				this.T(ex);
			}
		}
		/// <summary>
		/// Ma() is called before every request. Request codes: 0 connects, 1 disconnects, 2 writes
		/// stream data, and 4 closes a stream. Any other value does nothing.
		/// </summary>
		private async Task ProcessRequest(int request)
		{
			this.Ma();
			switch (request)
			{
				case 0:
				{
					if (this.X())
					{
						return;
					}
					this.e("Start to connect to the remote server");
					// ResetState runs before the attempt, so a retry after version negotiation
					// starts with new helpers but keeps quicVersion.
					this.ResetState();
					// A default window of 60000 is replaced by connectionTimeout*1000, or by
					// Mr()*1000 when only Mr() is positive. For example, with dxS.V() at 5000 and
					// connectionTimeout 10, the deadline is 15000.
					long deadline = dxS.V() + 60000;
					if (this.connectionTimeout > 0)
					{
						deadline = dxS.V() + this.connectionTimeout * 1000;
					}
					else if (this.Mr() > 0)
					{
						deadline = dxS.V() + this.Mr() * 1000;
					}
					// u() only builds the first packet while state is 1 or 2, so state must be set
					// before the call below.
					this.state = 1;
					if (!(this.jM()))
					{
						await this.f(true);
						this.StartSender();
					}
					// Queues the first Initial packet in pendingPackets, and the sender loop sends
					// it. Nothing is transmitted directly here.
					await this.u(null);
					// Waits until state 4, the deadline or version negotiation (state 8), awaiting
					// MG() on each turn.
					while (!(this.X()) && dxS.V() < deadline && this.state != 8)
					{
						await this.MG();
					}
					// State 8 returns without an error, so that k(host, port) can retry with the
					// new version.
					if (this.state == 8)
					{
						break;
					}
					// On timeout the sender is stopped and base.f(false) is called before error
					// 201 is thrown.
					if (!(this.X()))
					{
						await this.StopSender();
						await base.f(false);
						throw new dxQ(201, "Connection timeout");
					}
					this.e("Connected to the remote server successfully");
					break;
				}
				case 2:
				{
					if (!(this.X()))
					{
						throw new dxQ(1006, "Action impossible while not connected.");
					}
					dMP stream = this.streams.J(this.requestStreamId);
					if (stream == null)
					{
						throw new dxQ(202, "invalid stream id");
					}
					// WriteStreamData only queues the data, while the async path waits for the
					// stream to take all of it. sendInline, or Mr() not above 0, selects the
					// first.
					if (this.sendInline || !(this.Mr() > 0))
					{
						this.WriteStreamData(stream, this.requestData, this.requestOffset, this.requestLength, this.requestFin);
					}
					else
					{
						await this.WriteStreamDataAsync(stream, this.requestData, this.requestOffset, this.requestLength, this.requestFin);
					}
					break;
				}
				case 4:
				{
					this.e("Close stream: " + this.requestStreamId.ToString() + ", Error: " + this.requestErrorCode.ToString());
					dMP stream = this.streams.J(this.requestStreamId);
					if (stream == null)
					{
						throw new dxQ(202, "invalid stream id");
					}
					// When CJ() is true, the error code is handed to the stream, which is queued
					// so that BuildAppPacket can emit its closing frames. The loop then waits
					// until BuildAppPacket removes the stream from streams.
					if (stream.CJ())
					{
						stream.c(this.requestErrorCode);
						this.QueueStream(stream);
						while (this.streams.J(stream.t()) != null)
						{
							await this.MG();
						}
					}
					// Removes the stream even when CJ() was false, so a later frame for this id is
					// judged by streams.V(id) in ProcessPacket.
					this.streams.w(stream.t());
					break;
				}
				case 1:
				{
					this.e("Start to disconnect from the remote server");
					// The close frame uses type 29, code 0 and an empty reason, and
					// CloseConnection(true) sends it and then waits out the close delay.
					ddz closeFrame = new ddz(29, 0, "", 0);
					await this.CloseConnection(true, closeFrame);
					this.e("Disconnect from the remote server successfully");
					break;
				}
			}
		}
		/// <summary>
		/// Feeds data to the stream piece by piece, adding stream.Y() to written after each call.
		/// Error 135 from stream.b waits until stream.CC() is true and then retries the remaining
		/// bytes. The loop keeps going while Cw() is true, and returns only when the data is
		/// written (or Cb() is true) and Cw() is false.
		/// </summary>
		private async Task WriteStreamDataAsync(dMP stream, byte[] data, int offset, int length, bool fin)
		{
			int written = 0;
			while (true)
			{
				if (written < length && !(stream.Cb()))
				{
					try
					{
						this.QueueStream(stream);
						stream.b(data, offset + written, length - written, fin);
					}
					catch (dxQ ex)
					{
						// Only code 135 is retried. Every other dxQ error goes back to the caller
						// of the write.
						if (ex.b() != 135)
						{
							throw;
						}
						while (!(stream.CC()))
						{
							await this.MG();
						}
					}
					written = written + stream.Y();
				}
				else if (stream.Cw())
				{
					// Nothing is left to write, but the stream still reports Cw(), so the loop
					// awaits MG() instead of returning.
					await this.MG();
				}
				else
				{
					break;
				}
			}
		}
		/// <summary>
		/// Queues the stream first so that BuildAppPacket will pick up the data handed over by
		/// stream.b.
		/// </summary>
		private void WriteStreamData(dMP stream, byte[] data, int offset, int length, bool fin)
		{
			this.QueueStream(stream);
			stream.b(data, offset, length, fin);
		}
		private void AbortConnection(string reason)
		{
		}
		/// <summary>
		/// local true means this side closes: the sender is stopped, the close frame is sent, and
		/// the method waits in state 5. local false comes from a close frame the peer sent. The
		/// finally block runs in both cases, ending in state 7 and the jG event with the frame's
		/// code and reason.
		/// </summary>
		private async Task CloseConnection(bool local, ddz closeFrame)
		{
			try
			{
				await this.StopSender();
				if (local)
				{
					// The sender loop has already stopped, so the close packet is sent directly
					// instead of through pendingFrames.
					await this.SendPacket(this.CreateAppPacket(closeFrame));
					this.state = 5;
					// The wait is three times the rttEstimator result, capped at maxCloseDelay
					// seconds. For example, a result of 400 gives 1200, while 1500 gives 4500,
					// which a maxCloseDelay of 3 caps to 3000.
					long closeDelay = 3L * this.rttEstimator.k((this.go() == null ? 0 : this.go().k));
					if (this.maxCloseDelay >= 0 && closeDelay > this.maxCloseDelay * 1000)
					{
						closeDelay = this.maxCloseDelay * 1000;
					}
					long closeDeadline = closeDelay + dxS.V();
					while (dxS.V() < closeDeadline)
					{
						await this.MG();
					}
				}
				else
				{
					// A peer close that arrives while a local close is waiting (not connected,
					// state 5) ends quietly. Any other peer close is thrown with the frame's code
					// and text, after the finally block runs.
					if (!(this.X()) && this.state == 5)
					{
						return;
					}
					throw new dxQ((int) (closeFrame.B), closeFrame.k());
				}
			}
			finally
			{
				// Each cleanup step swallows its own exception, so the state still becomes 7 and
				// jG still fires when clearing streams or base.f(false) fails.
				try
				{
					this.streams.V();
				}
				catch (Exception)
				{
				}
				try
				{
					await base.f(false);
				}
				catch (Exception)
				{
				}
				this.state = 7;
				await this.jG((int) (closeFrame.B), dxa.sp(closeFrame.jbp));
			}
		}
		/// <summary>
		/// Packet-type checks come first and may drop the packet, change state or return early. The
		/// frames are then dispatched in order, and finally the packet is reported to ackManager
		/// and the idle timer is restarted.
		/// </summary>
		private async Task ProcessPacket(dMd packet)
		{
			if (!(((Nr) (this)).jr() < 2))
			{
				this.o("<==" + packet.ToString());
			}
			if (packet is dMV)
			{
				// Initial packets are dropped when they carry no frames or arrive after sa(0) has
				// discarded the Initial key. The first accepted one sets the connection id from
				// pB().
				if (packet.w() == 0)
				{
					this.o("Receive Initial packet without any frames, drop it");
					return;
				}
				if (this.initialKeyDiscarded)
				{
					this.o("Receive Initial packet after the InitialKey has been discarded, drop it");
					return;
				}
				var initialPacket = (dMV) (packet);
				this.connectionIds.s(initialPacket.pB());
			}
			else if (packet is dMu)
			{
				var retryPacket = (dMu) (packet);
				// A retry is accepted only while the first Initial is outstanding (state 1), so a
				// second retry is reported with code 1002 and ignored.
				if (this.state != 1)
				{
					this.P(1002, "Ignore duplicated RETRY packet.");
					return;
				}
				this.connectionIds.s(((dMM) (retryPacket)).pB());
				byte[] retryData = retryPacket.pB();
				byte[] integrityTag = retryPacket.pE();
				var originalConnectionId = this.connectionIds.c();
				// The tag is recomputed from the connection id held before this retry and the
				// retry data, and is compared with dxo.u against the tag in the packet.
				var expectedTag = this.tlsContext.b(originalConnectionId, retryData);
				if (!(dxo.u(integrityTag, expectedTag)))
				{
					this.AbortConnection("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
					return;
				}
				// A new ddJ replaces the record of sent packets. The token is kept for later
				// Initial packets, and moving to state 2 lets u(null) build a new Initial that
				// carries it.
				this.sentPackets = new ddJ(this);
				this.retryToken = retryPacket.pp();
				this.state = 2;
				await this.u(null);
				return;
			}
			else if (packet is dMa)
			{
				if (this.handshakeKeyDiscarded)
				{
					this.o("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
					return;
				}
				// State 3 makes later u(data) calls build Handshake packets instead of Initial
				// ones.
				this.state = 3;
			}
			else if (packet is dMe)
			{
				// The first peer version that appears in supportedVersions is chosen. No match, or
				// a match equal to the current version, raises error 1999. Otherwise the version
				// is switched and state 8 triggers the retry in k(host, port).
				var versions = ((dMe) (packet)).b();
				var version = this.SelectVersion(versions);
				if (version < 0)
				{
					throw new dxQ(1999, "Unsupported QUIC version");
				}
				if (version == this.quicVersion)
				{
					throw new dxQ(1999, "Invalid supported versions in VersionNegotiation packet");
				}
				this.o("Current QUIC version is not supported by the server: " + this.quicVersion.ToString());
				this.o("Reconnect to the server with a different version: " + version.ToString());
				this.s((int) (version));
				this.state = 8;
				return;
			}
			dSJ frames = packet.X();
			for (int index = 0; index < frames.Count; index = index + 1)
			{
				dda frame = (dda) (frames[index]);
				switch (frame.A())
				{
					case 2:
						// An ack frame in a packet whose py() is 1 sets handshakeAcked, which gr()
						// reports for a client.
						if (packet.py() == 1)
						{
							this.handshakeAcked = true;
						}
						this.sentPackets.i(packet.py(), (ddH) (frame), dxS.V());
						break;
					case 3:
						this.P(1999, "Receive unsupported frame: ACK_ECN");
						break;
					case 4:
					{
						var resetStream = (ddB) (frame);
						var stream = this.streams.J(resetStream.R);
						if (stream == null)
						{
							this.P(1001, "Received a RESET_STREAM for an unknow stream: " + resetStream.R.ToString());
						}
						else
						{
							stream.l(resetStream);
						}
						break;
					}
					// The packets returned by sentPackets.m for the stream go to sb as acked,
					// before the stream leaves both pending structures, so nothing more is sent
					// for it.
					case 5:
					{
						var stopSending = (ddN) (frame);
						dSJ ackedPackets = this.sentPackets.m(stopSending.h);
						var stream = this.streams.J(stopSending.h);
						if (stream == null)
						{
							this.P(1001, "Received a STOP_SENDING for an unknow stream: " + stopSending.h.ToString());
						}
						else
						{
							this.sb(ackedPackets);
							stream.R(stopSending);
							this.pendingStreamIds.Remove(stream.t());
							for (int i = 0; i < this.pendingStreams.Count; i = i + 1)
							{
								var pending = (dMP) (this.pendingStreams[i]);
								if (pending.t() == stream.t())
								{
									this.pendingStreams.RemoveAt(i);
									break;
								}
							}
						}
						break;
					}
					case 6:
					{
						var cryptoFrame = (ddo) (frame);
						if ((packet is dMV) || (packet is dMa))
						{
							var cryptoBuffer = (packet is dMV ? this.initialCrypto : this.handshakeCrypto);
							// k() returns -1 for data already seen and 1 for a gap before this
							// offset. Any other result means contiguous data is ready, and m()
							// returns it for tlsContext.q.
							var result = cryptoBuffer.k(cryptoFrame.u, cryptoFrame.O);
							if (result == -1)
							{
								this.o("Duplicated Crypto frame: " + cryptoFrame.ToString());
							}
							else if (result == 1)
							{
								this.o("Out of order Crypto frame: " + cryptoFrame.ToString());
							}
							else
							{
								byte[] cryptoData = cryptoBuffer.m();
								await this.tlsContext.q(cryptoData);
								// When the Initial buffer's R() equals the bytes just handed over,
								// the datagrams held back for the handshake key are replayed with
								// sK(1).
								if ((packet is dMV) && this.initialCrypto.R() == cryptoData.Length)
								{
									await this.sK(1);
								}
								// CRYPTO data in a Handshake packet triggers If(), which reads the
								// peer's transport parameters and sets the stream limits and idle
								// timeout.
								if (packet is dMa)
								{
									this.If();
								}
								cryptoData = null;
							}
						}
						if (packet is dMF)
						{
							this.FireError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
						}
						break;
					}
					case 7:
						if (this.A())
						{
							this.o("Receive NEW_TOKEN frame, ignore it");
						}
						else
						{
							this.FireError(1001, "Ignore NEW_TOKEN frame sent by the client.");
						}
						break;
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					{
						// Frame types 8 to 15 are all stream data. A frame for an unknown id
						// either opens a stream, or is ignored when streams.V(id) reports an old
						// id.
						var streamFrame = (ddy) (frame);
						var stream = this.streams.J(streamFrame.f);
						if (stream == null)
						{
							// A frame for a stream that was already closed is discarded.
							if (this.streams.V(streamFrame.f))
							{
								this.o("Recv STREAM frame for an old stream: " + streamFrame.f.ToString() + ", ignore it");
								break;
							}
							this.o("Open stream: " + streamFrame.f.ToString());
							stream = this.streams.b(streamFrame.f);
							if (stream == null)
							{
								this.o("Cannot create the stream for '" + streamFrame.f.ToString() + "'");
								break;
							}
						}
						// BI fires for the stream when b() is false or the frame's g field is 0.
						if (!(streamFrame.b()) || streamFrame.g == 0)
						{
							this.BI(streamFrame.f);
						}
						if (streamFrame.n.Length != 0)
						{
							// stream.s returns the bytes ready for delivery, or null when nothing
							// is ready. The length of the frame's data is then passed to the
							// stream's window object through pT.
							byte[] received = stream.s(streamFrame);
							if (received != null)
							{
								await this.I(streamFrame.f, received, 0, received.Length);
							}
							stream.V().pT(streamFrame.n.Length);
							received = null;
						}
						// When the frame has w() set and the stream's u() is 3, BK fires and the
						// stream is removed.
						if (streamFrame.w())
						{
							if (stream.u() == 3)
							{
								this.BK(streamFrame.f);
								this.streams.w(streamFrame.f);
							}
						}
						break;
					}
					case 16:
					{
						var maxData = (ddP) (frame);
						((dMH) (this.flowControl)).s(maxData.P);
						break;
					}
					case 17:
					{
						var maxStreamData = (ddk) (frame);
						var stream = this.streams.J(maxStreamData.X);
						if (stream != null)
						{
							stream.V().s(maxStreamData.c);
						}
						break;
					}
					// Types 18 and 19 only ever raise the limits held by streams. A value that
					// does not exceed the current one is logged and ignored.
					case 18:
					{
						var maxStreams = (ddW) (frame);
						if (maxStreams.J > this.streams.q())
						{
							this.streams.k(maxStreams.J);
						}
						else
						{
							this.o("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
						}
						break;
					}
					case 19:
					{
						var maxStreams = (ddW) (frame);
						if (maxStreams.J > this.streams.P())
						{
							this.streams.P(maxStreams.J);
						}
						else
						{
							this.o("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
						}
						break;
					}
					// A window update is queued only when flowControl.k() says one is needed.
					// b(false, -1) builds it for the whole connection.
					case 20:
						if (this.flowControl.k())
						{
							this.b(false, -1);
						}
						else
						{
							this.o("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
						}
						break;
					case 21:
					{
						var dataBlocked = (ddx) (frame);
						var stream = this.streams.J(dataBlocked.P);
						if (stream == null)
						{
							this.P(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + dataBlocked.P.ToString());
						}
						else if (stream.V().R())
						{
							this.b(true, dataBlocked.P);
						}
						else
						{
							this.o("Received a STREAM_DATA_BLOCKED frame for stream: " + dataBlocked.P.ToString() + ", but the receive window is large enough, ignore it");
						}
						break;
					}
					case 22:
						this.FireError(1999, "Received STREAMS_BLOCKED frame");
						break;
					case 23:
						this.FireError(1999, "Received STREAMS_BLOCKED frame");
						break;
					case 24:
					{
						var newConnectionId = (ddI) (frame);
						this.connectionIds.s(newConnectionId.b, newConnectionId.c);
						break;
					}
					case 25:
						this.P(1999, "Receive unsupported frame: RETIRE_CONN_ID");
						break;
					case 26:
						this.P(1999, "Receive unsupported frame: PATH_CHALLENGE");
						break;
					case 27:
						this.P(1999, "Receive unsupported frame: PATH_RESPONSE");
						break;
					// Types 28 and 29 both close from the peer's side. CloseConnection(false) then
					// usually throws, which leaves ProcessPacket and reaches the catch in Q.
					case 28:
					case 29:
					{
						var closeFrame = (ddz) (frame);
						await this.CloseConnection(false, closeFrame);
						break;
					}
					// For a client this confirms the handshake, sets state 4, which ends the
					// connect wait in ProcessRequest, and fires jH(0, "OK").
					case 30:
						if (this.A())
						{
							this.II();
							this.state = 4;
							await this.jH(0, "OK");
						}
						else
						{
							this.FireError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
						}
						break;
					default:
						break;
				}
			}
			// Reports every packet that reached this point, including those whose frames failed,
			// to ackManager. Packets dropped by the earlier returns are not reported.
			this.ackManager.pQ(packet);
			// Each processed packet restarts the idle timer and records the same value in
			// lastReceiveTime for SendPacket.
			if (this.idleTimeout > 0)
			{
				this.idleTimerStart = dxS.V();
				this.lastReceiveTime = this.idleTimerStart;
			}
		}
		/// <summary>
		/// The peer's list is scanned in order. For example, a list of [5, 1] returns 1 because 5
		/// is not in supportedVersions, and a list with no supported entry returns -1.
		/// </summary>
		private long SelectVersion(long[] versions)
		{
			for (var i = 0; i < versions.Length; i = i + 1)
			{
				for (var j = 0; j < this.supportedVersions.Length; j = j + 1)
				{
					if (versions[i] == this.supportedVersions[j])
					{
						return versions[i];
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Fires the error event and also writes the message as an INFO log line.
		/// </summary>
		public void P(int code, string message)
		{
			this.FireError(code, message);
			this.e("ERROR: " + message);
		}
		/// <summary>
		/// g, o and e log at levels 3 (DEBUG), 2 (VERB) and 1 (INFO), and do nothing when jr() is
		/// below that level.
		/// </summary>
		public void g(string message)
		{
			if (((Nr) (this)).jr() < 3)
			{
				return;
			}
			this.jC(3, message, "DEBUG");
		}
		public void o(string message)
		{
			if (((Nr) (this)).jr() < 2)
			{
				return;
			}
			this.jC(2, message, "VERB");
		}
		public void e(string message)
		{
			if (((Nr) (this)).jr() < 1)
			{
				return;
			}
			this.jC(1, message, "INFO");
		}
		/// <summary>
		/// Each of these five checks requires bvt of at least 3 and its own Log setting.
		/// </summary>
		public bool gf()
		{
			return this.bvt >= 3 && this.logCongestionControl;
		}
		public bool gg()
		{
			return this.bvt >= 3 && this.logFlowControl;
		}
		public bool gI()
		{
			return this.bvt >= 3 && this.logRtt;
		}
		public bool gU()
		{
			return this.bvt >= 3 && this.logLossDetection;
		}
		public bool gj()
		{
			return this.bvt >= 3 && this.logReceivedPackets;
		}
		/// <summary>
		/// The task is started without being stored. StopSender instead waits on senderRunning,
		/// which RunSender clears when the loop ends.
		/// </summary>
		private void StartSender()
		{
			this.senderRunning = true;
			var senderTask = System.Threading.Tasks.Task.Run(new Func<Task>(this.RunSender));
		}
		/// <summary>
		/// Setting state to 0 is what makes SenderLoop exit. The method then waits until the loop's
		/// finally block has cleared senderRunning.
		/// </summary>
		private async System.Threading.Tasks.Task StopSender()
		{
			this.state = 0;
			while (this.senderThread != null)
			{
				await this.MG();
			}
			while (this.senderRunning)
			{
				await this.MG();
			}
		}
		/// <summary>
		/// Each pass queues flow-control updates and acks, checks the loss timer and then sends at
		/// most one packet. When nothing was sent, it waits GetSendDelay() through MM.N before the
		/// next pass.
		/// </summary>
		private async Task SenderLoop()
		{
			while (this.state != 0)
			{
				this.QueueFlowControlUpdates();
				this.QueueAcks();
				this.CheckLossTimer();
				bool sent = false;
				// Normal order: a pending Initial, then a pending Handshake, then app data once
				// the handshake is confirmed, or before that only an ack from pendingFrames. Probe
				// values 1 to 3 send in that one space only, and send a probe if nothing is
				// pending.
				switch (this.probeSpace)
				{
					case 0:
						sent = await this.SendForSpace(0, false);
						if (!(sent))
						{
							sent = await this.SendForSpace(1, false);
						}
						if (this.handshakeConfirmed)
						{
							if (!(sent))
							{
								sent = await this.SendForSpace(2, false);
							}
						}
						else
						{
							if (!(sent))
							{
								sent = await this.SendAckOnly();
							}
						}
						break;
					case 1:
						sent = await this.SendForSpace(0, true);
						break;
					case 2:
						sent = await this.SendForSpace(1, true);
						break;
					case 3:
						sent = await this.SendForSpace(2, true);
						break;
				}
				this.probeSpace = 0;
				// Keep-alive sends in space 2, with probing allowed, when less than 1000 remains
				// before the idle deadline. For example, with idleTimeout 30000 and a start of
				// 100000, a pass at 129500 leaves 500 and sends.
				if (!(sent) && this.idleTimeout > 0 && this.idleTimerStart > 0 && this.keepAlive)
				{
					long remaining = this.idleTimeout + this.idleTimerStart - dxS.V();
					if (remaining > 0 && remaining < 1000)
					{
						sent = await this.SendForSpace(2, true);
					}
				}
				if (!(sent))
				{
					int delay = this.GetSendDelay();
					if (delay > 0)
					{
						await MM.N(this.bgm, delay);
					}
				}
			}
			this.g("Sender thread exited.");
			this.senderThread = null;
			this.senderRunning = false;
		}
		private int GetSendDelay()
		{
			// There is no delay during the handshake. Afterwards the delay is the time until the
			// earliest ACK alarm, capped at 20 ms, and 20 ms when no ACK alarm is set.
			if (!(this.handshakeConfirmed))
			{
				return 0;
			}
			long lastAckTime = this.ackManager.h();
			if (lastAckTime == 0)
			{
				return 20;
			}
			// For example, with h() at 1050 and dxS.V() at 1040, the delay is 10. A time already
			// passed gives 0 or less, and SenderLoop then skips the wait.
			return Math.Min(20, (int) (lastAckTime - dxS.V()));
		}
		/// <summary>
		/// Spaces 0 and 1 send a pending Initial or Handshake packet, and space 2 builds an app
		/// packet. When nothing was ready and probe is set, SendProbe runs, so a probe call always
		/// reports true.
		/// </summary>
		private async Task<bool> SendForSpace(int space, bool probe)
		{
			bool sent = false;
			if (space == 0 || space == 1)
			{
				sent = await this.SendHandshakePacket(space, probe);
			}
			else if (space == 2)
			{
				sent = await this.SendAppPacket();
			}
			if (sent)
			{
				return true;
			}
			else if (probe)
			{
				await this.SendProbe(space);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Takes only the newest ack frame from pendingFrames and leaves other frames queued.
		/// CreateAppPacket may still add an ack from ackManager.
		/// </summary>
		private async Task<bool> SendAckOnly()
		{
			ddH ack = null;
			var index = this.pendingFrames.Count - 1;
			while (index >= 0)
			{
				var frame = (dda) (this.pendingFrames[index]);
				if (frame is ddH)
				{
					ack = (ddH) (frame);
					this.pendingFrames.RemoveAt(index);
					break;
				}
				index = index - 1;
			}
			if (ack == null)
			{
				return false;
			}
			dMd packet = this.CreateAppPacket(ack);
			await this.SendPacket(packet);
			return true;
		}
		/// <summary>
		/// Sends the first pending packet of the space. With nothing pending and probe set, the
		/// newest unacked packet of that space is rebuilt with a new packet number and then sent.
		/// </summary>
		private async Task<bool> SendHandshakePacket(int space, bool probe)
		{
			var index = this.FindPendingPacket(this.pendingPackets, space);
			if (index < 0)
			{
				if (!(probe))
				{
					return false;
				}
				var unacked = this.sentPackets.X(space);
				if (unacked == null)
				{
					return false;
				}
				// The rebuilt packet is appended at the old Count, so this index points at it
				// after the Add below.
				index = this.pendingPackets.Count;
				dSJ frames = unacked.R().X();
				// Removes the ack frame nearest the end of the frame list before the frames are
				// reused.
				var i = frames.Count - 1;
				while (i >= 0)
				{
					if (frames[i] is ddH)
					{
						frames.RemoveAt(i);
						break;
					}
					i = i - 1;
				}
				dMd resent = null;
				if (space != 0)
				{
					resent = this.CreateHandshakePacket(frames);
				}
				else
				{
					resent = this.CreateInitialPacket(frames);
				}
				if (this.gU())
				{
					this.g("PTO timeout during handshake, resent an unacked packet: " + unacked.R().ToString());
				}
				this.pendingPackets.Add(resent);
			}
			var packet = (dMd) (this.pendingPackets[index]);
			this.pendingPackets.RemoveAt(index);
			await this.SendPacket(packet);
			return true;
		}
		private async Task<bool> SendAppPacket()
		{
			var packet = this.BuildAppPacket();
			if (packet == null)
			{
				return false;
			}
			await this.SendPacket(packet);
			return true;
		}
		/// <summary>
		/// Fills at most 1200 bytes, or the congestion window when that is smaller: first queued
		/// frames (newest first), then stream data. Returns null when no frame fit.
		/// </summary>
		private dMQ BuildAppPacket()
		{
			var maxSize = 1200;
			var size = 0;
			dSJ frames = new dSJ();
			bool ackOnly = false;
			var congestionWindow = this.congestionControl.k();
			// A congestion window of 0 or less lets only one ack frame through. A window of 800
			// shrinks maxSize to 800.
			if (congestionWindow <= 0)
			{
				ackOnly = true;
			}
			else if (congestionWindow < maxSize)
			{
				maxSize = (int) (congestionWindow);
			}
			var index = this.pendingFrames.Count - 1;
			while (index >= 0)
			{
				var frame = (dda) (this.pendingFrames[index]);
				if (ackOnly && (!(frame is ddH)))
				{
					index = index - 1;
					continue;
				}
				var frameSize = frame.g();
				// Stops at the first frame that does not fit, so older frames stay queued for the
				// next packet.
				if (size + frameSize > maxSize)
				{
					break;
				}
				frames.Add(frame);
				size = size + frameSize;
				this.pendingFrames.RemoveAt(index);
				if (ackOnly)
				{
					break;
				}
				index = index - 1;
			}
			// Stream data needs flowControl.pB() above 0, a non-zero congestion window and at
			// least one queued stream.
			if (this.flowControl.pB() > 0 && (!(ackOnly)) && this.pendingStreams.Count > 0)
			{
				while (this.pendingStreams.Count > 0)
				{
					// Stream frames are added only while at least 128 bytes of room remain. For
					// example, at size 1100 of 1200 the loop stops.
					if (128 + size > maxSize)
					{
						break;
					}
					var streamIndex = 0;
					var stream = (dMP) (this.pendingStreams[streamIndex]);
					// Streams whose window pB() is 0 are skipped. If every queued stream is
					// blocked, the loop ends and the streams stay queued.
					if (stream.V().pB() == 0)
					{
						while (stream.V().pB() == 0)
						{
							streamIndex = streamIndex + 1;
							if (!(streamIndex < this.pendingStreams.Count))
							{
								break;
							}
							stream = (dMP) (this.pendingStreams[streamIndex]);
						}
						if (!(streamIndex < this.pendingStreams.Count))
						{
							break;
						}
					}
					this.pendingStreams.RemoveAt(streamIndex);
					var available = maxSize - size;
					// The stream gets the space left. For example, size 200 of 1200 allows a frame
					// of up to 1000.
					var streamFrame = stream.b(available);
					if (streamFrame != null)
					{
						frames.Add(streamFrame);
						size = size + streamFrame.g();
					}
					else if (stream.Cb())
					{
						// A stream with no data frame but Cb() true emits its closing frames,
						// fires BK and is removed from streams.
						dSJ closingFrames = stream.w();
						for (var i = 0; i < closingFrames.Count; i = i + 1)
						{
							var closingFrame = (dda) (closingFrames[i]);
							frames.Add(closingFrame);
							size = size + closingFrame.g();
						}
						this.BK(stream.t());
						this.streams.w(stream.t());
					}
					// A stream goes back to the end of the queue while it still has data to send,
					// or when it is closing and just produced a frame. Otherwise its id is removed
					// so it can be queued again later.
					if ((!(stream.Cb()) && stream.b()) || (stream.Cb() && streamFrame != null))
					{
						this.pendingStreams.Add(stream);
					}
					else
					{
						this.pendingStreamIds.Remove(stream.t());
					}
				}
			}
			if (frames.Count == 0)
			{
				return null;
			}
			else
			{
				return this.CreateAppPacket(frames);
			}
		}
		/// <summary>
		/// Every probe starts with a ddQ frame followed by a ddF frame: 1199 for an Initial probe,
		/// 3 for the other two spaces.
		/// </summary>
		private async Task SendProbe(int space)
		{
			dSJ frames = new dSJ();
			frames.Add(new ddQ());
			dMd probe = null;
			switch (space)
			{
				case 0:
					frames.Add(new ddF(1199));
					probe = this.CreateInitialPacket(frames);
					break;
				case 1:
					frames.Add(new ddF(3));
					probe = this.CreateHandshakePacket(frames);
					break;
				case 2:
					frames.Add(new ddF(3));
					probe = this.CreateAppPacket(frames);
					break;
			}
			await this.SendPacket(probe);
		}
		/// <summary>
		/// Queues the connection update when flowControl.X() is true and a ddx for each queued
		/// stream whose window object reports X().
		/// </summary>
		private void QueueFlowControlUpdates()
		{
			if (this.flowControl.X())
			{
				this.sF(new ddT(this.flowControl.V()));
			}
			for (var i = 0; i < this.pendingStreams.Count; i++)
			{
				var stream = (dMP) (this.pendingStreams[i]);
				if (stream.V().X())
				{
					this.sF(new ddx(stream.t(), stream.V().V()));
				}
			}
		}
		/// <summary>
		/// Before the handshake is confirmed, Initial and Handshake acks go out as whole packets in
		/// pendingPackets. The app ack becomes a frame in pendingFrames.
		/// </summary>
		private void QueueAcks()
		{
			ddH appAck;
			if (!(this.handshakeConfirmed))
			{
				ddH initialAck = this.ackManager.g(0, true);
				if (initialAck != null)
				{
					this.pendingPackets.Add(this.CreatePaddedInitialPacket(initialAck));
				}
				ddH handshakeAck = this.ackManager.g(1, true);
				if (handshakeAck != null)
				{
					this.pendingPackets.Add(this.CreateHandshakePacket(handshakeAck));
				}
			}
			appAck = this.ackManager.g(2, true);
			if (appAck != null)
			{
				this.sF(appAck);
			}
		}
		/// <summary>
		/// Once dxS.V() passes the loss time held by sentPackets, its g() is called to process the
		/// packets past that time.
		/// </summary>
		private void CheckLossTimer()
		{
			var lossTime = this.sentPackets.w;
			if (lossTime > 0 && dxS.V() > lossTime)
			{
				this.sentPackets.g();
			}
		}
		private async System.Threading.Tasks.Task SendRetry()
		{
			if (this.z())
			{
				var retryPacket = new dMu(this.quicVersion);
				retryPacket.V(this.connectionIds.R());
				retryPacket.m(this.connectionIds.s());
				var token = dMx.k(true, this.LU(), this.connectionIds.l(), this.connectionIds.s());
				retryPacket.pC(token);
				await this.u(null);
				retryPacket = null;
				token = null;
			}
		}
		/// <summary>
		/// In state 1 or 2 it builds the first Initial packet from tlsContext output. In state 3 it
		/// builds a Handshake packet from handshakeData. In state 4 it sends an empty app packet at
		/// once. Any other state does nothing.
		/// </summary>
		public async Task u(byte[] handshakeData)
		{
			if (this.state == 1 || this.state == 2)
			{
				var frames = new dSJ();
				this.localParameters.R = this.connectionIds.s();
				this.o("Transport Parameter: " + this.localParameters.ToString());
				byte[] clientHello = await this.tlsContext.w(this.localParameters);
				frames.Add(new ddo(0, clientHello));
				var ack = this.ackManager.g(0, true);
				if (ack != null)
				{
					frames.Add(ack);
				}
				// The ddF argument is 1200 minus the CRYPTO data and the ack's g() size. For
				// example, a 300-byte hello with a 20-byte ack gives 880.
				frames.Add(new ddF(1200 - clientHello.Length - (ack == null ? 0 : ack.g())));
				var initialPacket = this.CreateInitialPacket(frames);
				// The built packet's pp() value is given to tlsContext before the packet is
				// queued.
				this.tlsContext.V(initialPacket.pp());
				this.pendingPackets.Add(initialPacket);
			}
			else if (this.state == 3)
			{
				var frames = new dSJ();
				frames.Add(new ddo(0, handshakeData));
				var ack = this.ackManager.g(1, true);
				if (ack != null)
				{
					frames.Add(ack);
				}
				frames.Add(new ddF(1200 - handshakeData.Length - (ack == null ? 0 : ack.g())));
				var handshakePacket = this.CreateHandshakePacket(frames);
				this.pendingPackets.Add(handshakePacket);
				// Once the client sends a Handshake packet, the Initial space is discarded: its
				// sent packets, pending packets and key.
				if (this.A())
				{
					this.sa(0);
				}
			}
			else if (this.state == 4)
			{
				var appPacket = new dMQ();
				appPacket.h(this.connectionIds.R());
				appPacket.V(this.sentPackets.jau++);
				appPacket.h(this.connectionIds.R());
				await this.SendPacket(appPacket);
			}
		}
		/// <summary>
		/// Encodes into the shared buffer, records the packet in sentPackets before transmitting
		/// it, then sends it through jW or E. Every exception is turned into error event 508 and
		/// not rethrown.
		/// </summary>
		private async Task SendPacket(dMd packet)
		{
			try
			{
				this.sendBuffer.yG();
				packet.jK(this.sendBuffer, this.tlsContext);
				this.sentPackets.g(packet);
				if (!(((Nr) (this)).jr() < 2))
				{
					this.o("==>" + packet.ToString());
				}
				if (this.z())
				{
					byte[] data = ((TB) (this.sendBuffer)).m();
					await this.jW(data, 0, data.Length);
				}
				else
				{
					// Client path: code 135 clears canSend and waits until jH() sets it again,
					// then resends the same buffer. Other dxQ errors fall to the outer catch.
					while (true)
					{
						try
						{
							while (!(this.canSend))
							{
								await this.MG();
							}
							await this.E(((TB) (this.sendBuffer)).R(), 0, this.sendBuffer.yH());
							break;
						}
						catch (dxQ ex)
						{
							if (ex.b() == 135)
							{
								this.canSend = false;
							}
							else
							{
								throw;
							}
						}
					}
				}
				// The first packet with k() true after a receive restarts the idle timer and
				// clears lastReceiveTime, so later sends leave the timer alone.
				if (this.lastReceiveTime > 0 && packet.k())
				{
					this.idleTimerStart = dxS.V();
					this.lastReceiveTime = 0;
				}
			}
			catch (Exception)
			{
				this.FireError(508, "Failed to send packet.");
			}
		}
		/// <summary>
		/// Returns the index of the first packet of the space's type, or -1 for a null or empty
		/// list or no match.
		/// </summary>
		private int FindPendingPacket(dSJ packets, int space)
		{
			if (packets == null || packets.Count == 0)
			{
				return -1;
			}
			var index = 0;
			while (index < packets.Count)
			{
				var packet = (dMd) (packets[index]);
				if (space == 0)
				{
					if (packet is dMV)
					{
						break;
					}
				}
				else if (space == 1)
				{
					if (packet is dMa)
					{
						break;
					}
				}
				else if (space == 2)
				{
					if (packet is dMQ)
					{
						break;
					}
				}
				else
				{
					// A space other than 0, 1 or 2 matches the first packet. For example, space 3
					// with a non-empty list returns 0.
					break;
				}
				index = index + 1;
			}
			if (index >= packets.Count)
			{
				return -1;
			}
			else
			{
				return index;
			}
		}
		#pragma warning disable 1998
		/// <summary>
		/// Empty here. It is the send used by SendPacket when z() is true.
		/// </summary>
		protected internal virtual async Task jW(byte[] data, int offset, int length) { }
		#pragma warning restore 1998
		private dMV CreatePaddedInitialPacket(dda frame)
		{
			dSJ frames = new dSJ();
			frames.Add(frame);
			// The ddF argument is 1200 minus the frame's g() size. For example, a 40-byte ack
			// gives 1160.
			frames.Add(new ddF(1200 - frame.g()));
			var packet = this.CreateInitialPacket(frames);
			return packet;
		}
		/// <summary>
		/// Initial, Handshake and app packets take their numbers from separate counters in
		/// sentPackets (jat, C and jau), so each space numbers its packets independently.
		/// </summary>
		private dMV CreateInitialPacket(dSJ frames)
		{
			var packet = new dMV(this.quicVersion);
			packet.m(this.connectionIds.s());
			packet.V(this.connectionIds.R());
			((dMd) (packet)).V(this.sentPackets.jat++);
			packet.b(this.retryToken);
			for (var i = 0; i < frames.Count; i = i + 1)
			{
				var frame = (dda) (frames[i]);
				packet.X(frame);
			}
			return packet;
		}
		private dMa CreateHandshakePacket(dda frame)
		{
			dSJ frames = new dSJ();
			frames.Add(frame);
			return this.CreateHandshakePacket(frames);
		}
		private dMa CreateHandshakePacket(dSJ frames)
		{
			var packet = new dMa(this.quicVersion);
			packet.m(this.connectionIds.s());
			packet.V(this.connectionIds.R());
			((dMd) (packet)).V(this.sentPackets.C++);
			packet.m(this.connectionIds.s());
			packet.V(this.connectionIds.R());
			for (var i = 0; i < frames.Count; i = i + 1)
			{
				var frame = (dda) (frames[i]);
				packet.X(frame);
			}
			return packet;
		}
		private dMQ CreateAppPacket(dda frame)
		{
			dSJ frames = new dSJ();
			frames.Add(frame);
			return this.CreateAppPacket(frames);
		}
		/// <summary>
		/// A pending app-level ack from ackManager is added to the given list itself, so callers'
		/// lists grow by that frame.
		/// </summary>
		private dMQ CreateAppPacket(dSJ frames)
		{
			var ack = this.ackManager.g(2, true);
			if (ack != null)
			{
				frames.Add(ack);
			}
			dMQ packet = new dMQ();
			packet.h(this.connectionIds.R());
			packet.V(this.sentPackets.jau++);
			packet.h(this.connectionIds.R());
			for (var i = 0; i < frames.Count; i = i + 1)
			{
				packet.X((dda) (frames[i]));
			}
			return packet;
		}
		/// <summary>
		/// A server is always treated as ready. A client is ready once the handshake is confirmed
		/// or one of its Handshake packets was acked.
		/// </summary>
		public bool gr()
		{
			if (this.A())
			{
				return this.handshakeConfirmed || this.handshakeAcked;
			}
			else
			{
				return true;
			}
		}
		public bool gV()
		{
			return this.handshakeConfirmed;
		}
		public bool gs()
		{
			return this.canSend;
		}
		public dMW gt()
		{
			return this.tlsContext;
		}
		public dMr gW()
		{
			return this.rttEstimator;
		}
		public dMB gp()
		{
			return this.flowControl;
		}
		public dJx go()
		{
			return this.peerParameters;
		}
		/// <summary>
		/// Gives 0 while canSend is false, otherwise the smaller of the congestion window and
		/// flowControl.pB().
		/// </summary>
		public long gK()
		{
			if (!(this.gs()))
			{
				return 0;
			}
			else {
				return Math.Min(this.congestionControl.k(), this.flowControl.pB());
			}
		}
		public void sc(dJL sentPacket)
		{
			this.congestionControl.b(sentPacket.O);
		}
		/// <summary>
		/// congestionControl gets the acked packets first. Then stream frames of acked app packets
		/// go to their streams through F, and acked ack frames go to ackManager.
		/// </summary>
		public void sb(dSJ ackedPackets)
		{
			this.congestionControl.J(ackedPackets);
			for (var i = 0; i < ackedPackets.Count; i = i + 1)
			{
				var sentPacket = (dJL) (ackedPackets[i]);
				dMd packet = sentPacket.R();
				if (packet is dMQ)
				{
					var frames = packet.X();
					for (var j = 0; j < frames.Count; j = j + 1)
					{
						var frame = (dda) (frames[j]);
						if (frame is ddy)
						{
							var streamFrame = (ddy) (frame);
							var stream = this.streams.J(streamFrame.f);
							if (stream != null)
							{
								stream.F(streamFrame);
							}
							else
							{
								this.o("Discard Ack Frames: " + streamFrame.ToString());
							}
						}
						else if (frame is ddH)
						{
							this.ackManager.h(packet.py(), (ddH) (frame));
						}
					}
				}
			}
		}
		/// <summary>
		/// Lost Initial and Handshake packets are renumbered from their own counter and queued
		/// again whole. For lost app packets, stream data is returned to its stream and other
		/// frames go back to pendingFrames.
		/// </summary>
		public void sj(dSJ lostPackets)
		{
			this.congestionControl.X(lostPackets);
			for (var i = 0; i < lostPackets.Count; i = i + 1)
			{
				var sentPacket = (dJL) (lostPackets[i]);
				var packet = sentPacket.R();
				var oldNumber = packet.J();
				if (packet is dMV)
				{
					packet.V(this.sentPackets.jat++);
					this.pendingPackets.Add(packet);
					this.o(("Retransmit packet: OldPkNum(" + oldNumber.ToString()) + "), NewPkNum(" + packet.J().ToString() + ")");
				}
				else if (packet is dMa)
				{
					packet.V(this.sentPackets.C++);
					this.pendingPackets.Add(packet);
					this.o(("Retransmit packet: OldPkNum(" + oldNumber.ToString()) + "), NewPkNum(" + packet.J().ToString() + ")");
				}
				else if (packet is dMQ)
				{
					var frames = packet.X();
					for (var j = 0; j < frames.Count; j = j + 1)
					{
						var frame = (dda) (frames[j]);
						if (frame is ddy)
						{
							var streamFrame = (ddy) (frame);
							var stream = this.streams.J(streamFrame.f);
							if (stream != null)
							{
								stream.m(streamFrame);
								this.QueueStream(stream);
							}
						}
						else
						{
							this.pendingFrames.Add(frame);
						}
					}
				}
				else
				{
					this.P(-1, ("Unhandled loss packet for: " + packet.b().ToString()));
				}
			}
		}
		/// <summary>
		/// Maps space 0, 1 or 2 to probeSpace 1, 2 or 3 under the bgm lock. Space 2 is rejected
		/// with an error unless ptoTimeout is set.
		/// </summary>
		public void i(int space, bool ptoTimeout)
		{
			lock(this.bgm)
			{
				if (!(ptoTimeout) && space == 2)
				{
					this.P(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
					return;
				}
				if (space == 0)
				{
					this.probeSpace = 1;
				}
				else if (space == 1)
				{
					this.probeSpace = 2;
				}
				else if (space == 2)
				{
					this.probeSpace = 3;
				}
			}
		}
		public void gA()
		{
		}
		/// <summary>
		/// Drops the space's sent packets, which congestionControl is also told about, and its
		/// pending packets. For space 0 or 1 it also sets the flag that makes ProcessPacket drop
		/// later packets of that type.
		/// </summary>
		public void sa(int space)
		{
			dSJ discarded = this.sentPackets.Y(space);
			this.congestionControl.m(discarded);
			for (int i = this.pendingPackets.Count - 1; i >= 0; i = i - 1)
			{
				var packet = (dMd) (this.pendingPackets[i]);
				if (packet.py() == space)
					this.pendingPackets.RemoveAt(i);
			}
			if (space == 0)
			{
				this.initialKeyDiscarded = true;
				this.o("Discard Initial Key");
			}
			else if (space == 1)
			{
				this.handshakeKeyDiscarded = true;
				this.o("Discard Handshake Key");
			}
		}
		public bool gz()
		{
			return false;
		}
		/// <summary>
		/// Queues a ddP for the connection or a ddk for one stream. Both carry the pp() value of
		/// the matching window object.
		/// </summary>
		public void b(bool forStream, long streamId)
		{
			if (!(forStream))
			{
				this.sF(new ddP(this.flowControl.pp()));
			}
			else
			{
				var stream = this.streams.J(streamId);
				this.sF(new ddk(streamId, stream.V().pp()));
			}
		}
		/// <summary>
		/// The idle timeout becomes the smaller of the two b values when either one is non-zero.
		/// For example, peer 30000 and local 10000 give 10000. The limit setters then take the
		/// local m and a values and the peer m and a values.
		/// </summary>
		public void If()
		{
			this.peerParameters = this.tlsContext.tm();
			this.o("Transport Parameter (Peer): " + this.peerParameters.ToString());
			((dMH) (this.flowControl)).s(this.peerParameters.J);
			if (this.peerParameters.b != 0 || this.localParameters.b != 0)
			{
				this.idleTimeout = this.peerParameters.b < this.localParameters.b ? this.peerParameters.b : this.localParameters.b;
			}
			else
			{
				this.idleTimeout = 0;
			}
			this.streams.X(((long) (this.localParameters.m)));
			this.streams.m(((long) (this.localParameters.a)));
			this.streams.k(((long) (this.peerParameters.m)));
			this.streams.P(((long) (this.peerParameters.a)));
		}
		/// <summary>
		/// Replays the datagrams held for the app key. A server confirms the handshake here, while
		/// a client waits for the frame of type 30.
		/// </summary>
		public async Task Ig()
		{
			await this.sK(2);
			if (!(this.A()))
			{
				this.II();
			}
		}
		/// <summary>
		/// Confirming clears both CRYPTO buffers and discards the Handshake space, which also stops
		/// QueueAcks from building Initial and Handshake ack packets.
		/// </summary>
		public void II()
		{
			this.handshakeConfirmed = true;
			this.initialCrypto.V();
			this.handshakeCrypto.V();
			this.sa(1);
		}
		public void sF(dda frame)
		{
			this.pendingFrames.Add(frame);
		}
		/// <summary>
		/// Replays the queued datagrams for key level 1 or 2 through Q, reporting each failure and
		/// moving on. The queue is cleared after the loop.
		/// </summary>
		public async Task sK(int keyLevel)
		{
			if (keyLevel == 1)
			{
				this.g("Handshake key is available");
				if (this.queuedHandshakePackets.Count > 0)
				{
					this.g("Pending Handshake packets count: " + this.queuedHandshakePackets.Count.ToString() + ", try to decrypt them");
					for (var i = 0; i < this.queuedHandshakePackets.Count; i = i + 1)
					{
						try
						{
							await this.Q((byte[]) (this.queuedHandshakePackets[i]), this.LU(), this.Li());
							this.l();
						}
						catch (Exception ex)
						{
							this.P(dxQ.X(ex), "Failed to parse the queued handshake packet: " + dxQ.g(ex));
						}
					}
					this.queuedHandshakePackets.Clear();
				}
			}
			else if (keyLevel == 2)
			{
				this.g("App key is available");
				if (this.queuedAppPackets.Count > 0)
				{
					this.g("Pending App packets count: " + this.queuedAppPackets.Count.ToString() + ", try to decrypt them");
					for (var i = 0; i < this.queuedAppPackets.Count; i = i + 1)
					{
						try
						{
							await this.Q((byte[]) (this.queuedAppPackets[i]), this.LU(), this.Li());
							this.l();
						}
						catch (Exception ex)
						{
							this.P(dxQ.X(ex), "Failed to parse the queued App packet: " + dxQ.g(ex));
						}
					}
					this.queuedAppPackets.Clear();
				}
			}
		}
		/// <summary>
		/// Checks the id table rather than the list, so the check does not depend on the list's
		/// length.
		/// </summary>
		private void QueueStream(dMP stream)
		{
			if (MM.E(this.pendingStreamIds, stream.t()) == null)
			{
				MM.g((System.Collections.IDictionary) (this.pendingStreamIds), stream.t(), stream.t());
				this.pendingStreams.Add(stream);
			}
		}
		/// <summary>
		/// Rebuilds every per-connection object and flag before a connect. quicVersion, state,
		/// canSend and the settings are not changed here.
		/// </summary>
		private void ResetState()
		{
			if (this.tlsContext == null)
			{
				this.tlsContext = new dMW(this);
			}
			else
			{
				this.tlsContext.tR();
			}
			this.peerParameters = null;
			this.connectionIds = new dJS();
			this.streams = new dMk(this);
			this.sentPackets = new ddJ(this);
			this.ackManager = new ddM(this);
			this.rttEstimator = new dMr();
			this.congestionControl = new dMo(this);
			this.flowControl = new dMB(this, this.initialReceiveWindow, this.maxReceiveWindow);
			this.probeSpace = 0;
			this.handshakeConfirmed = false;
			this.handshakeAcked = false;
			this.pendingStreamIds = new System.Collections.Hashtable();
			this.pendingStreams = new dSJ();
			this.pendingFrames = new dSJ();
			this.pendingPackets = new dSJ();
			this.initialKeyDiscarded = false;
			this.handshakeKeyDiscarded = false;
			this.idleTimeout = -1;
			this.lastReceiveTime = -1;
			this.idleTimerStart = -1;
			this.retryToken = Md.bfx;
			this.initialCrypto.V();
			this.handshakeCrypto.V();
			this.queuedHandshakePackets.Clear();
			this.queuedAppPackets.Clear();
		}
		/// <summary>
		/// Any exception from the loop is reported through P. The finally block clears both sender
		/// flags, so StopSender's wait ends even after a failure.
		/// </summary>
		private async Task RunSender()
		{
			try
			{
				await this.SenderLoop();
			}
			catch (Exception ex)
			{
				this.P(dxQ.X(ex), "Sender loop failed: " + dxQ.g(ex));
			}
			finally
			{
				this.senderThread = null;
				this.senderRunning = false;
			}
		}
#region EventMembers
		#pragma warning disable 1998
		/// <summary>
		/// Event hooks with empty bodies that a derived class can override. The code in this class
		/// calls them at the points noted above.
		/// </summary>
		public virtual async Task jH(int code, string description) { }
		public virtual void jD(string af, int ai, string aj) { }
		public virtual async Task jG(int code, string description) { }
		public override void FireError(int statusCode, string description) { }
		#pragma warning restore 1998
		/// <summary>
		/// The only place in this class that sets canSend back to true, which ends the wait in
		/// SendPacket's client path.
		/// </summary>
		public override void jH()
		{
			this.canSend = true;
		}
		public virtual void jC(int level, string message, string type) { }
		public virtual void BZ(long streamId) { }
		public virtual void BI(long streamId) { }
		#pragma warning disable 1998
		public virtual async Task I(long streamId, byte[] data, int offset, int length) { }
		#pragma warning restore 1998
		public virtual void BK(long streamId) { }
		public virtual void BL(string af) { }
		public virtual void r(byte[] af, string ai, string aj, string ap, bool[] @as) { }
		public virtual void Q(string af, byte[] ai, string aj, string ap, string @as, bool[] at) { }
		public virtual void z(string af, string ai) { }
		public virtual void B(string af, string ai, string aj, int[] ap, string[] @as, string[] at, string[] av) { }
#endregion
	}
}

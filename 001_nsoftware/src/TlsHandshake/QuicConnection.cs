/*
 * Packs queued frames and stream data into application-data packets for a QUIC connection, and
 * resets the connection's per-session state. Reset rebuilds most helper objects and clears the
 * flags, counters, tables and queues. SendChunksAsync writes a stream's buffer piece by piece,
 * registering the stream for sending, and awaits StartAsync while the stream is held back or still
 * has unacknowledged data. BuildBatchAsync takes queued frames within the congestion window, then
 * cycles through waiting streams. It hands the batch to SendPacketsAsync, which may add a ready
 * ACK and stamps the connection id and packet number.
 */
using Common;
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
	
internal partial class QuicConnection : AsyncDataChannel
{
	/// <summary>
	/// The existing connectionIds object is reset in place rather than replaced, while the other
	/// helpers are recreated. The received and acked markers restart at -1 and all four queues are
	/// emptied, so nothing carries over from earlier use.
	/// </summary>
	private void Reset() { if (connectionIds == null) connectionIds = new TlsConnection(this); else connectionIds.Reset(); frameReader = null;
		bufferPool = new BufferPool();
		requestTracker = new StreamManager(this);
		packetNumbers = new LossDetector2(this);
		connectionGate = new PacketSpaceScheduler(this);
		cryptoStreamState = new RttEstimator();
		rateLimiter = new CongestionController(this);
		flowController = new ConnectionFlowController(this,initialMaxData,maxDataLimit);closeErrorCode = 0; handshakeComplete=false;handshakeConfirmed=false;pendingFrames=new Hashtable();bidiStreams=new ObjectList();outboundPackets=new ObjectList();completedPackets=new ObjectList();isReading=false;isWriting=false; lastAckedPacket=-1;lastAckSequence=-1;lastReceivedPacket=-1;emptyBuffer=LicenseChecker.Empty;sendQueue.Reset();receiveQueue.Reset();sendQueue2.Clear();receiveQueue2.Clear();
	}
	public virtual async Task OpenAsync(int code, string text)
   {}
	/// <summary>
	/// MailException passes through unchanged and any other exception is wrapped in one, so callers
	/// catch a single type; DrainAsync and SendAsync wrap the same way.
	/// </summary>
	public async Task RunAsync()
   {try { await SendLoopAsync().ConfigureAwait(false); } catch (MailException) {throw;} catch (Exception ex) {throw new MailException(ex, true);}}
   
	public virtual async Task WriteHeaderAsync(string name, int code, string value)
   {}
	public async Task DrainAsync()
   {try { await DrainCoreAsync().ConfigureAwait(false); } catch (MailException) {throw;} catch (Exception ex) {throw new MailException(ex, true);}}
   
	public virtual async Task ReadHeaderAsync(int code, string text)
   {}
   	public override async Task RaiseErrorAsync(int code, string text, CancellationToken token)
   {}
   
	public virtual async Task SendTextAsync(int code, string text, string extra)
   {}
	
	/// <summary>
	/// BuildBatchAsync reads this list from the end, so the most recently queued frame is
	/// considered first.
	/// </summary>
	public void Enqueue(Frame frame) {outboundPackets.Add(frame);}
	
	public virtual async Task SeekAsync(long position)
   {}	
	public virtual async Task SetPositionAsync(long position)
   {}	
	public virtual async Task WriteBlockAsync(long position, byte[] data, int offset, int count)
   {}
	public virtual async Task FlushRequestAsync(long position)
   {}
   
	public async Task SendAsync(int count)
   {try { await SendCoreAsync(count).ConfigureAwait(false); } catch (MailException) {throw;} catch (Exception ex) {throw new MailException(ex, true);}}	
   
	public virtual async Task DeleteAsync(string name)
   {}
	public virtual async Task PutObjectAsync(byte[] data, string name, string type, string path, bool[] flags)
   {}
	public virtual async Task PutFileAsync(string name, byte[] data, string type, string path, string options, bool[] flags)
   {}
   
	public virtual async Task RenameAsync(string name, string type)
   {}
   
	public virtual async Task ListEntriesAsync(string name, string type, string path, int[] sizes, string[] names, string[] types, string[] dates)
   {}
	private async Task CloseAsync()
   {await SendLoopAsync();}
	/// <summary>
	/// pendingFrames serves as a set of stream ids, so repeated writes add a stream to bidiStreams
	/// only once.
	/// </summary>
	private void TrackRequest(QuicStream stream)
   {if (NetworkHelpers.SyncGet(pendingFrames, stream.GetStreamId()) == null) {NetworkHelpers.SyncSet(pendingFrames, stream.GetStreamId(), stream.GetStreamId()); bidiStreams.Add(stream);}}
	private async Task SendChunksAsync(QuicStream stream, byte[] buffer, int offset, int length, bool final)
	{
		// written advances by what the stream reports after each attempt. For example, with length
		// 1000 and 600 accepted, the next call starts at offset+600 with a count of 400.
		for (int written=0; written < length && !stream.IsAborted();)
		{
			try
			{
				TrackRequest(stream);
				stream.WriteChunk(buffer, (offset + written), (length - written), final);
			}
			catch (MailException ex) {if (ex.GetErrorCode() == ReservedFrameType) {while (!stream.CanSendMore()) await StartAsync().ConfigureAwait(false);} else {throw;}}
			
			written += stream.GetBytesWritten();
		}
		while (stream.HasUnackedData()) await StartAsync().ConfigureAwait(false);
	}
	private async Task<AppDataPacket> BuildBatchAsync()
	{
		// If the window is 500 and MaxPacketPayload is larger, limit becomes 500. A window of zero
		// or less takes the blocked path.
		int limit = MaxPacketPayload;
		int size = 0;
		ObjectList batch = new ObjectList();
		bool blocked = false;
		//send data
		long window = rateLimiter.GetAvailableWindow();
		if (window <= 0) blocked = true;
		else if (window < limit) limit = (int)window;

		// Walking backwards lets RemoveAt(i) leave unvisited indices intact. The loop stops at the
		// first frame that does not fit. When blocked, only one AckFrame can be taken.
		for (int i = outboundPackets.Count-1; i >= 0; i--)
		{
			Frame frame = (Frame) outboundPackets[i];
			if (!blocked || frame is TlsHandshake.AckFrame)
			{
				int frameSize = frame.GetEncodedLength();
				if (size + frameSize > limit) break; //done sending
				batch.Add(frame);
				size += frameSize;
				outboundPackets.RemoveAt(i);
				if (blocked) break;
			}
		}
		if (flowController.GetAvailableSendWindow() > 0 && !blocked && bidiStreams.Count > 0)
		{  //there is data 
			while (128 + size <= limit)
			{
				// 128 is a guess at the lower limit for packet size (based on just the header w/out data)
				int index=0;
				// The search always starts at the head and skips streams whose own flow window is
				// zero. If every stream is blocked, batching ends.
				QuicStream stream = (QuicStream) bidiStreams[index];
				if (stream.GetFlowController().GetAvailableSendWindow() == 0)
				{
					while (stream.GetFlowController().GetAvailableSendWindow() == 0)
					{
						index++;
						if (index >= bidiStreams.Count) {break;}
						stream = (QuicStream) bidiStreams[index];
					}
					if (index >= bidiStreams.Count) {break;} //no other stream with data
				}
				// A removed stream that still has data is appended at the tail, giving round-robin
				// order. With A,B, if A sends and has more, the list becomes B,A.
				bidiStreams.RemoveAt(index);
				int remaining = limit - size;//bytes left
				TlsHandshake.StreamFrame chunk = stream.TakeOutgoingFrame(remaining);
				if (chunk != null)
				{
					batch.Add(chunk);
					size += chunk.GetEncodedLength();
				}
				else if (stream.IsAborted())
				{
					// An aborted stream with nothing left to send contributes its pending control
					// frames and is then dropped from requestTracker.
					ObjectList controlFrames = stream.GetPendingControlFrames();
					for (int j=0; j < controlFrames.Count; j++)
					{
						Frame control = (Frame)controlFrames[j];
						batch.Add(control);
						size += control.GetEncodedLength();
					}
					await FlushRequestAsync(stream.GetStreamId()).ConfigureAwait(false);
					requestTracker.RemoveStream(stream.GetStreamId());
				}
				if ((!stream.IsAborted() && stream.HasPendingData()) ||
				   (stream.IsAborted() && chunk != null)) bidiStreams.Add(stream); // stream not done sending
				else pendingFrames.Remove(stream.GetStreamId());
				stream = null;
				chunk = null;
				if (bidiStreams.Count <= 0) break; //no more streams to send
			}
		}
		//send the data
		if (batch.Count == 0) return null;
		return await SendPacketsAsync(batch).ConfigureAwait(false);
	}
	private async Task<AppDataPacket> SendSingleAsync(Frame frame)
	{
		ObjectList batch = new ObjectList();
		batch.Add(frame);
		return await SendPacketsAsync(batch).ConfigureAwait(false);
	}
	private async Task<AppDataPacket> SendPacketsAsync(ObjectList frames)
	{
		//can piggyback an ack, if one is ready
		TlsHandshake.AckFrame ack = await connectionGate.ReceiveFrameAsync(2, true).ConfigureAwait(false);
		if (ack != null) frames.Add(ack);

		AppDataPacket packet = new AppDataPacket();
		packet.SetDestinationId(bufferPool.GetConnectionId());
		// Post-increment: if LastSentTime is 7, this packet gets number 7 and the next one gets 8.
		packet.SetPacketNumber(packetNumbers.LastSentTime++);
		packet.SetDestinationId(bufferPool.GetConnectionId());
		for (int i=0; i < frames.Count; i++)
		{
			packet.AddFrame((Frame)frames[i]);
		}
		return packet;
	}

}

}

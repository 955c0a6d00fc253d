/*
 * Runs HTTP/3 requests and responses over the quic object, with header compression handled by
 * qpack. OpenControlStreamsAsync connects and opens our control, encoder and decoder streams. A
 * request then uses OpenRequestStream, BuildRequestHeadersAsync, SendDataFrameAsync and, when
 * there is a body, SendBodyAsync. Incoming bytes arrive through SendChunkAsync, which identifies
 * peer streams, buffers data per stream and passes parsed frames to ProcessFrameAsync, whose
 * results reach the owner through client._PiG. The stream id fields and the streamBuffers,
 * requestStreams and pushStreams tables are shared by sending, receiving and naming, and Reset
 * clears them before each new connection.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Buffers;
using TlsHandshake;

namespace TlsHandshake
{
	/// <summary>
	/// Receives stream and TLS callbacks from the quic object, because Initialize passes this
	/// instance to its constructor.
	/// </summary>
	class Http3Connection : IStreamEvents, ISslEvents
	{
		/// <summary>
		/// These are the unidirectional stream type values. 0, 2 and 3 match the single bytes
		/// written on our streams in OpenControlStreamsAsync and the first byte checked in
		/// SendChunkAsync; 1 marks a push stream whose push id follows the type byte.
		/// </summary>
		private const int StreamTypeControl = 0;
		private const int StreamTypePush = 1;
		private const int StreamTypeEncoder = 2;
		private const int StreamTypeDecoder = 3;
		/// <summary>
		/// 256 (0x100) is the code NotifyReplyAsync does not report as a failure;
		/// ReleaseRequestStreamAsync passes the same value as a literal.
		/// </summary>
		private const int NoError = 256;
		private HttpRequestBuilder client;
		private _1QH quic;
		private _3lB qpack;
		private bool zeroRtt;
		/// <summary>
		/// Each id holds -1 until the stream is opened or seen, and Reset puts it back to -1.
		/// GetStreamName compares incoming ids against these fields in order.
		/// </summary>
		private long controlStreamId = -1L;
		private long peerControlStreamId = -1L;
		private long encoderStreamId = -1L;
		private long peerEncoderStreamId = -1L;
		private long decoderStreamId = -1L;
		private long peerDecoderStreamId = -1L;
		/// <summary>
		/// Maps a peer push stream id to the push id read from that stream's first chunk.
		/// </summary>
		private System.Collections.Hashtable pushStreams = new System.Collections.Hashtable();
		/// <summary>
		/// Defaults to int.MaxValue. OpenControlStreamsAsync sends a header-limit frame only when
		/// this is positive.
		/// </summary>
		private long maxHeaderSize = 2147483647L;
		/// <summary>
		/// 1048576 is 1 MiB. This value and the blocked-stream count go into our settings frame and
		/// to qpack._jO.
		/// </summary>
		private long qpackMaxTableCapacity = 1048576L;
		private long qpackBlockedStreams = 10L;
		/// <summary>
		/// Set from the peer's settings frame in ProcessFrameAsync.
		/// </summary>
		private long peerMaxHeaderSize = -1L;
		/// <summary>
		/// Cleared and refilled by each push-promise frame.
		/// </summary>
		private ObjectList pushHeaders = new ObjectList();
		/// <summary>
		/// Holds incoming bytes per stream between chunks. An entry also means a unidirectional
		/// stream's type byte has already been handled, because SendChunkAsync only reads the type
		/// when no buffer exists.
		/// </summary>
		private System.Collections.Hashtable streamBuffers = new System.Collections.Hashtable();
		/// <summary>
		/// Filled by OpenRequestStream, with the stream id as both key and value.
		/// </summary>
		private System.Collections.Hashtable requestStreams = new System.Collections.Hashtable();
		/// <summary>
		/// Comes from the last content-length header seen; -1 means none.
		/// </summary>
		private long contentLength = -1L;
		/// <summary>
		/// Initialize runs here, so quic exists and stream state is reset before any other member
		/// is used.
		/// </summary>
		public Http3Connection(HttpRequestBuilder owner)
		{
			client = owner;
			Initialize();
		}
		public long GetMaxHeaderSize()
		{
			return maxHeaderSize;
		}
		public void SetMaxHeaderSize(long value)
		{
			maxHeaderSize = value;
		}
		public bool IsZeroRtt()
		{
			return zeroRtt;
		}
		public void SetZeroRtt(bool value)
		{
			zeroRtt = value;
		}
		public string GetLastError()
		{
			return quic._DDF();
		}
		public bool IsConnected()
		{
			return quic._IpD();
		}
		/// <summary>
		/// When openStreams is false, this only waits for the connection and opens no control,
		/// encoder or decoder stream.
		/// </summary>
		public async System.Threading.Tasks.Task StartAsync(bool openStreams)
		{
			if (openStreams)
			{
				await OpenControlStreamsAsync();
			}
			else
			{
				await WaitConnectedAsync();
			}
		}
		/// <summary>
		/// Reset runs first so that ids, tables and qpack state from a previous connection are
		/// dropped. The timeout option and quic._zUD are set before quic._MBD is awaited. The next
		/// three ids from quic._Ayh become our control, encoder and decoder streams, in that order.
		/// </summary>
		public async System.Threading.Tasks.Task OpenControlStreamsAsync()
		{
			Reset();
			string setting = "ConnectionTimeout=" + client._NKh();
			await quic._Nxe(setting);
			quic._zUD = client._YeA();
			await quic._MBD(client._oND(), client._3db());
			controlStreamId = quic._Ayh();
			// The settings frame always goes first; a header-limit frame follows only for a
			// positive limit.
			ObjectList frames = new ObjectList();
			_j6g settings = new _j6g();
			settings._m8e(qpackMaxTableCapacity);
			settings._BSh(qpackBlockedStreams);
			frames.Add(settings);
			if (GetMaxHeaderSize() > 0L)
			{
				_4Xe headerLimit = new _4Xe();
				headerLimit._Uac(GetMaxHeaderSize());
				frames.Add(headerLimit);
			}
			// A streamType of 0 makes SendFramesAsync write the control type byte before the
			// frames, so the type and settings leave in one send.
			await SendFramesAsync(controlStreamId, frames, 0, false);
			encoderStreamId = quic._Ayh();
			// A lone type byte opens the encoder stream (2) and then the decoder stream (3).
			await quic._RHf(encoderStreamId, new byte[] { 2 }, 0, 1);
			decoderStreamId = quic._Ayh();
			await quic._RHf(decoderStreamId, new byte[] { 3 }, 0, 1);
			Log(3, "Open Our Encoder Stream(id=" + encoderStreamId.ToString() + ")", "Info");
			Log(3, "Open Our Decoder Stream(id=" + decoderStreamId.ToString() + ")", "Info");
			// Called here with true and our own limits. ProcessFrameAsync makes the same call with
			// false and the peer's settings values.
			qpack._jO(true, qpackMaxTableCapacity, qpackBlockedStreams);
		}
		public async System.Threading.Tasks.Task WaitConnectedAsync()
		{
			await quic._I7e();
		}
		public async System.Threading.Tasks.Task WaitReadyAsync()
		{
			await quic._quC();
		}
		public async System.Threading.Tasks.Task<string> ResolveAddressAsync(CredentialRequest address)
		{
			return await quic._Q5f(address);
		}
		/// <summary>
		/// Returns a flat list that alternates name and value, with pseudo-headers first. Example:
		/// method "get", scheme "https" and path "/a" give :method GET, :scheme https, :path /a. If
		/// client._VRD() returns "h" and client._fLh() returns 443, :authority is h:443.
		/// </summary>
		public async System.Threading.Tasks.Task<ObjectList> BuildRequestHeadersAsync(string scheme, string method, string path)
		{
			ObjectList headers = new ObjectList();
			headers.Add(":method");
			headers.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
			headers.Add(":scheme");
			headers.Add(scheme);
			headers.Add(":path");
			headers.Add(path);
			headers.Add(":authority");
			headers.Add(client._VRD() + ":" + client._fLh().ToString());
			string headerText = await client._dEe(method, false);
			string[] lines = (ByteArrayUtil._rbA(headerText, "\r\n"));
			foreach (string line in lines)
			{
				int num = line.IndexOf(":", StringComparison.Ordinal);
				if (num >= 0)
				{
					string name = ByteArrayUtil._6db(line, 0, num).Trim();
					string value = ByteArrayUtil._sre(line, num + 1).Trim();
					// Host and Connection are left out: :authority already carries the host, and
					// HTTP/3 has no connection-specific headers.
					if (!ByteArrayUtil._CkG(name, "Host") && !ByteArrayUtil._CkG(name, "Connection"))
					{
						headers.Add(name);
						headers.Add(value);
					}
				}
			}
			return headers;
		}
		/// <summary>
		/// Records the new id so that GetStreamName names it and SendChunkAsync parses its incoming
		/// data as frames.
		/// </summary>
		public long OpenRequestStream()
		{
			long num = quic._ADc();
			DictionaryHelper._BB(requestStreams, num, num);
			return num;
		}

		/// <summary>
		/// Sends the given headers as one header frame, not body data. qpack._UIG fills two
		/// buffers. encoderBuffer goes to our encoder stream first, when it is not empty.
		/// frameBuffer becomes the body of the frame, and endStream marks that frame as the last
		/// one on the stream.
		/// </summary>
		public async System.Threading.Tasks.Task SendDataFrameAsync(long streamId, ObjectList headers, bool endStream)
		{
			HandshakeReader frameBuffer = new HandshakeReader();
			HandshakeReader encoderBuffer = new HandshakeReader();
			qpack._UIG(headers, encoderBuffer, frameBuffer);
			if (encoderBuffer._qME() > 0)
			{
				await quic._RHf(encoderStreamId, encoderBuffer._bce(), 0, encoderBuffer._qME());
			}

			_Vme headersFrame = new _Vme();
			headersFrame._1NB(frameBuffer._bce());
			Log(3, "==> stream id: " + streamId.ToString() + ", frame: " + headersFrame.ToString(), "Frame");
			_sSb output = new _sSb();
			headersFrame._tVc(output);
			await quic._QRE(streamId, output._bce(), 0, output._qME(), endStream);
		}
		/// <summary>
		/// Sends the body as data frames with no type prefix (-1), reading up to 5242880 bytes (5
		/// MiB) at a time. A read shorter than the buffer sets the end flag on its frame. Example:
		/// a 12 MiB body is read as 5, 5 and 2 MiB, and the 2 MiB frame ends the stream. A 10 MiB
		/// body reads 5, 5 and then 0, so the empty frame below ends the stream.
		/// </summary>
		public async System.Threading.Tasks.Task SendBodyAsync(long streamId, ContentStream bodySource, bool closeWhenDone)
		{
			try
			{
				try
				{
					client._sKD("Sending Body", "Info");
					int count;
					bool finSent = false;
					byte[] buffer = new byte[5242880];
					while ((count = await bodySource._MIE(buffer, 0, buffer.Length)) > 0)
					{
						// Each chunk is logged only when client._5lg() is 3 or more.
						if (client._5lg() >= 3)
						{
							client._6ng(ByteArrayUtil._mW(ByteArrayUtil._4aE(8, buffer, 0, count, true)), "RequestBody");
						}
						_HfE frame = new _HfE();
						// A full buffer is passed as it is, and a partial one is copied to exactly
						// count bytes. The same array is read into again on the next pass, but
						// only after that send has been awaited.
						frame._TCG(count == buffer.Length ? buffer : ByteArrayUtil._1gA(buffer, 0, count));
						finSent = count < buffer.Length;
						await SendFrameAsync(streamId, frame, -1, finSent);
					}
					if (!finSent)
					{
						// Nothing sent so far ended the stream, so an empty DATA frame ends it.
						_HfE lastFrame = new _HfE();
						lastFrame._TCG(new byte[0]);
						await SendFrameAsync(streamId, lastFrame, -1, true);
					}
				}
				catch (System.Exception ex)
				{
					// Any failure while reading or sending is rethrown as a HandshakeException
					// with code 151 that wraps the original exception.
					string message = "Failed to send body: " + HandshakeException._pTg(ex);
					throw new HandshakeException(ex, 151, message);
				}
			}
			finally
			{
				// The source is closed after both success and failure. An IOException from closing
				// is swallowed, so it cannot replace an exception already leaving the try block.
				if (closeWhenDone)
				{
					try
					{
						bodySource._Vsd();
					}
					catch (System.IO.IOException)
					{
					}
				}
				client._sKD("Finished sending body", "Info");
			}
		}
		/// <summary>
		/// Writes the optional type byte and then every frame into one buffer, and sends it with a
		/// single call. The log text is written only after the send returns, so a failed send logs
		/// nothing.
		/// </summary>
		private async System.Threading.Tasks.Task SendFramesAsync(long streamId, ObjectList frames, int streamType, bool endStream)
		{
			_sSb output = new _sSb();
			if (streamType >= 0)
			{
				output._CIg(streamType);
			}
			System.Text.StringBuilder logText = new System.Text.StringBuilder();
			int num;
			for (num = 0; num < frames.Count; num++)
			{
				_vnf frame = (_vnf)frames[num];
				frame._tVc(output);
				if (num > 0)
				{
					logText.Append("\r\n");
				}
				logText.Append("Sending (StreamId:" + streamId.ToString() + ", StreamName:" + GetStreamName(streamId) + ")\r\n==> " + frame.ToString());
			}
			await quic._QRE(streamId, output._bce(), 0, output._qME(), endStream);
			Log(3, logText.ToString(), "Info");
		}
		/// <summary>
		/// This is the single-frame form used for body data; a negative streamType writes no
		/// prefix.
		/// </summary>
		private async System.Threading.Tasks.Task SendFrameAsync(long streamId, _vnf frame, int streamType, bool endStream)
		{
			_sSb output = new _sSb();
			if (streamType >= 0)
			{
				output._CIg(streamType);
			}
			frame._tVc(output);
			await quic._QRE(streamId, output._bce(), 0, output._qME(), endStream);
			Log(3, "Sending (StreamId:" + streamId.ToString() + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
			Log(3, "==> " + frame.ToString(), "Frame");
		}
		/// <summary>
		/// Acts on one parsed frame from a request, push or peer control stream, chosen by the
		/// frame's kind.
		/// </summary>
		private async System.Threading.Tasks.Task ProcessFrameAsync(long streamId, _vnf frame)
		{
			Log(3, "Receiving (StreamId:" + streamId.ToString() + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
			Log(3, "<== " + frame.ToString(), "Frame");
			switch (frame._QKd())
			{
				case _vnf._LPG:
					{
						ObjectList headers = new ObjectList();
						_sSb instructions = new _sSb();
						// Decoding can produce decoder-stream bytes. Those are sent on our decoder
						// stream before any header is reported to the client.
						qpack._tLf(((_Vme)(object)frame)._wRf(), headers, streamId, instructions);
						if (instructions._qME() > 0)
						{
							await quic._WTB(decoderStreamId, instructions._bce(), 0, instructions._qME(), false);
						}
						MoveStatusFirst(headers);
						// One pair list is cleared and refilled for each header. client._PiG(0,
						// ...) therefore gets the same object every time, and any reference it
						// keeps changes on the next pass.
						ObjectList pair = new ObjectList();
						int num = 0;
						while (num < headers.Count)
						{
							pair.Clear();
							pair.Add(headers[num]);
							pair.Add(headers[num + 1]);
							await client._PiG(0, pair);
							num += 2;
						}
						// After all headers, the content length is read and client._PiG(1, "") is
						// called. If IsResponseComplete already holds, for example when quic no
						// longer lists the stream, client._PiG(3, "") follows.
						ReadContentLength(headers);
						await client._PiG(1, "");
						if (IsResponseComplete(streamId))
						{
							await client._PiG(3, "");
						}
						break;
					}
				case _vnf._FNB:
					{
						// Decodes push-promise headers into pushHeaders, replacing the previous
						// set; they are not passed to the client here.
						pushHeaders.Clear();
						_sSb instructions = new _sSb();
						qpack._tLf(((_XqE)(object)frame)._Xqd(), pushHeaders, streamId, instructions);
						if (instructions._qME() > 0)
						{
							await quic._WTB(decoderStreamId, instructions._bce(), 0, instructions._qME(), false);
						}
						break;
					}

				case _vnf._Oeg:
					{
						_j6g settings = (_j6g)(object)frame;
						// From the peer's settings, only the header-size limit and the two values
						// passed to qpack._jO are taken.
						peerMaxHeaderSize = settings._eCC();
						qpack._jO(false, settings._NsG(), settings._l2g());
						break;
					}
				case _vnf._Fdh:
					// Each data frame's payload goes to client._PiG(2, ...), and completion is
					// checked after every frame.
					await client._PiG(2, ((_HfE)(object)frame)._f8f());
					if (IsResponseComplete(streamId))
					{
						await client._PiG(3, "");
					}
					break;
				// These kinds, and any kind not listed, are logged above but cause no action.
				case _vnf._44f:
				case _vnf._xpc:
				case _vnf._Zze:
				case _vnf._T4C:
				case _vnf._cDe:
					break;
			}
		}
		/// <summary>
		/// Searches quic._3lf() linearly by id and returns null when no stream has that id.
		/// </summary>
		private _FWC FindStream(long streamId)
		{
			ObjectList streams = quic._3lf();
			for (int num = 0; num < streams.Count; num++)
			{
				_FWC stream = (_FWC)streams[num];
				if (stream._hGd() == streamId)
				{
					return stream;
				}
			}
			return null;
		}
		/// <summary>
		/// Used for log text only. The fixed ids are checked before the tables, and an id that
		/// matches none is named Unknown stream.
		/// </summary>
		private string GetStreamName(long streamId)
		{
			if (streamId == controlStreamId)
			{
				return "Our Control Stream";
			}
			if (streamId == peerControlStreamId)
			{
				return "Peer Control Stream";
			}
			if (streamId == encoderStreamId)
			{
				return "Our Encoder Stream";
			}
			if (streamId == peerEncoderStreamId)
			{
				return "Peer Encoder Stream";
			}
			if (streamId == decoderStreamId)
			{
				return "Our Decoder Stream";
			}
			if (streamId == peerDecoderStreamId)
			{
				return "Peer Decoder Stream";
			}
			if (requestStreams.ContainsKey(streamId))
			{
				return "Request/Response Stream";
			}
			if (pushStreams.ContainsKey(streamId))
			{
				return "Push Stream";
			}
			return "Unknown stream";
		}
		/// <summary>
		/// Changes the list only when :status is found after position 0. At position 0, or when the
		/// name is absent (-1), the list stays as it is. The value at index + 1 is read before
		/// either entry is touched.
		/// </summary>
		private void MoveStatusFirst(ObjectList headers)
		{
			int index = headers.IndexOf(":status");
			if (index > 0)
			{
				string text = (string)headers[index + 1];
				headers._Nif(index + 1);
				headers._Nif(index);
				headers._WSg(":status", 0);
				headers._WSg(text, 1);
			}
		}
		/// <summary>
		/// Starts at -1, then checks only name positions (0, 2, 4 ...). If several content-length
		/// headers appear, the last one wins.
		/// </summary>
		private void ReadContentLength(ObjectList headers)
		{
			contentLength = -1L;
			for (int index = 0; index < headers.Count; index += 2)
			{
				if (ByteArrayUtil._CkG((string)headers[index], "content-length"))
				{
					contentLength = ByteArrayUtil._mR((string)headers[index + 1]);
				}
			}
		}
		/// <summary>
		/// Checks in this order. If the stream is missing from quic, the response is complete. If
		/// bytes are still buffered for the stream, it is not complete. If stream._sP() is true, it
		/// is complete. Otherwise it is complete only when contentLength is positive and
		/// client._XDD() has reached it. Example: contentLength 100 and client._XDD() 100 give
		/// complete. With -1 or 0, that last test never passes.
		/// </summary>
		private bool IsResponseComplete(long streamId)
		{
			_FWC stream = FindStream(streamId);
			if (stream == null)
			{
				return true;
			}
			_sSb pending = (_sSb)DictionaryHelper._wDe(streamBuffers, streamId);
			if (pending != null && pending._qME() > 0)
			{
				return false;
			}
			if (stream._sP())
			{
				return true;
			}
			if (contentLength > 0L && client._XDD() >= contentLength)
			{
				return true;
			}
			return false;
		}
		public void Log(int level, string message, string category)
		{
			client._7VG(level, message, category);
		}
		/// <summary>
		/// Length notices have no effect here.
		/// </summary>
		public void NotifyLength(long length)
		{
		}
		/// <summary>
		/// Handles incoming bytes for every stream. On the first chunk of a stream whose FindStream
		/// result has _ZyG() equal to 3, the first byte gives the type and records the id. The
		/// bytes are then added to the stream's buffer and routed. Peer encoder data goes to qpack,
		/// and any reply bytes are sent on our decoder stream. Peer decoder data goes to qpack.
		/// Control, push and request streams are parsed into frames for ProcessFrameAsync.
		/// </summary>
		public async System.Threading.Tasks.Task SendChunkAsync(long streamId, byte[] data, int offset, int length)
		{
			try
			{
				_sSb buffer = (_sSb)DictionaryHelper._wDe(streamBuffers, streamId);
				if (buffer == null)
				{
					if (FindStream(streamId)._ZyG() == 3)
					{
						byte streamType = data[0];
						if (streamType == 0)
						{
							Log(3, "Peer Control Stream opened(id=" + streamId.ToString() + ")", "Info");
							peerControlStreamId = streamId;
						}
						else if (streamType == 1)
						{
							// The push id is read from the bytes after the type byte. Offset and
							// length then move by reader._UR(), and the type byte is skipped
							// below.
							_sSb reader = new _sSb(ByteArrayUtil._1gA(data, 1, data.Length - 1));
							long pushId = reader._vXG();
							DictionaryHelper._BB(pushStreams, streamId, pushId);
							Log(3, "Peer Push Stream opened(id=" + streamId.ToString() + ", push id=" + pushId.ToString() + ")", "Info");
							offset += reader._UR();
							length -= reader._UR();
						}
						else if (streamType == 2)
						{
							Log(3, "Peer Encoder Stream opened(id=" + streamId.ToString() + ")", "Info");
							peerEncoderStreamId = streamId;
						}
						else if (streamType == 3)
						{
							Log(3, "Peer Decoder Stream opened(id=" + streamId.ToString() + ")", "Info");
							peerDecoderStreamId = streamId;
						}
						else
						{
							// Reports the stream and its bytes with status 202 and drops this
							// chunk.
							NotifyStatus(202, "Unknown Server Initiated Unidirectional Stream: " + streamId.ToString() + ", ignore the data: " + ByteArrayUtil._WXA(data));
							DictionaryHelper._BB(streamBuffers, streamId, new _sSb());
							return;
						}
						// This skips the type byte. An unknown type has already returned after
						// recording a buffer, so later chunks are treated as data of an unknown stream.
						offset++;
						length--;
					}
					// Streams that are not of that kind skip the type handling and get a buffer on
					// their first chunk.
					buffer = new _sSb();
					DictionaryHelper._BB(streamBuffers, streamId, buffer);
				}
				buffer._3ib(buffer._qME());
				buffer._eQC(data, offset, length);
				// Processing stops here when the buffer holds nothing after the append.
				if (buffer._qME() == 0)
				{
					return;
				}
				buffer._n6g();
				if (streamId == peerEncoderStreamId)
				{
					_sSb instructions = new _sSb();
					qpack._O8E(buffer, instructions);
					if (instructions._qME() > 0)
					{
						await quic._WTB(decoderStreamId, instructions._bce(), 0, instructions._qME(), false);
					}
				}
				else if (streamId == peerDecoderStreamId)
				{
					qpack._5ZA(buffer);
				}
				else if (streamId == peerControlStreamId || pushStreams.ContainsKey(streamId) || requestStreams.ContainsKey(streamId))
				{
					_vnf frame;
					// Parses frames until the buffer has nothing left or _vnf._Anb returns null.
					// The buffer stays in streamBuffers for the next chunk.
					while (buffer._UEB() > 0 && (frame = _vnf._Anb(buffer)) != null)
					{
						await ProcessFrameAsync(streamId, frame);
					}
				}
				else
				{
					Log(3, "Unknown stream(id=" + streamId.ToString() + "), ignore the data", "Info");
				}
				return;
			}
			catch (System.Exception ex)
			{
				// The exception is logged and passed to client._U2e instead of being rethrown, so
				// this callback does not throw to its caller.
				Log(1, "Error: " + HandshakeException._pTg(ex), "Info");
				client._U2e(ex);
				return;
			}
		}
		/// <summary>
		/// Removes the id from all three tables. A fixed stream keeps its id field after closing.
		/// </summary>
		public void NotifyCompletion(long streamId)
		{
			Log(3, GetStreamName(streamId) + " is close(id=" + streamId.ToString() + ")", "Info");
			if (requestStreams.ContainsKey(streamId))
			{
				requestStreams.Remove(streamId);
			}
			if (streamBuffers.ContainsKey(streamId))
			{
				streamBuffers.Remove(streamId);
			}
			if (pushStreams.ContainsKey(streamId))
			{
				pushStreams.Remove(streamId);
			}
		}
		/// <summary>
		/// Passes 256, the NoError value, to quic._GTD, then stops tracking the id.
		/// </summary>
		public async System.Threading.Tasks.Task ReleaseRequestStreamAsync(long streamId)
		{
			await quic._GTD(streamId, 256L);
			requestStreams.Remove(streamId);
		}
		/// <summary>
		/// quic is built with this instance for its callbacks and configured before Reset. Reset
		/// calls quic._88, so it needs quic to exist.
		/// </summary>
		public void Initialize()
		{
			quic = new _1QH(this, client._3tD());
			TaskRunner._uJE<string>(quic._Nxe("KeepAlive=true"));
			quic._fsg("h3");
			TaskRunner._uJE<string>(quic._Nxe("MaxCloseDelay=0"));
			Reset();
		}
		/// <summary>
		/// Every callback below forwards to client, so each of them relies on it still being set.
		/// </summary>
		public void Detach()
		{
			client = null;
		}
		/// <summary>
		/// Clears all per-connection state and builds a new qpack. zeroRtt decides whether quic._88
		/// gets client._5lg() or 0.
		/// </summary>
		private void Reset()
		{
			qpack = new _3lB(this);
			quic._88(zeroRtt ? client._5lg() : 0);
			controlStreamId = -1L;
			peerControlStreamId = -1L;
			encoderStreamId = -1L;
			peerEncoderStreamId = -1L;
			decoderStreamId = -1L;
			peerDecoderStreamId = -1L;
			pushStreams.Clear();
			streamBuffers.Clear();
			requestStreams.Clear();
			contentLength = -1L;
		}
		public void FireSSLStatus(string message)
		{
			client._Wid(message);
		}
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			client._8EB(certEncoded, certSubject, certIssuer, status, accept);
		}
		public async System.Threading.Tasks.Task SendCommandAsync(int code, string message)
		{
			await client._qEf(code, message);
		}
		public void NotifyReply(string host, int port, string address)
		{
			client._u3b(host, port, address, "");
		}
		/// <summary>
		/// Codes 0, 256 and negative values are not reported as errors. Any other positive code,
		/// such as 257, is wrapped in a HandshakeException for client._U2e. client._woc is awaited
		/// in every case.
		/// </summary>
		public async System.Threading.Tasks.Task NotifyReplyAsync(int errorCode, string errorMessage)
		{
			if (errorCode > 0 && errorCode != NoError)
			{
				client._U2e(new HandshakeException(errorCode, errorMessage));
			}
			await client._woc(errorCode, errorMessage);
		}
		public void NotifyStatus(int code, string message)
		{
			client._jdf(code, message);
		}
		/// <summary>
		/// The [QUIC] prefix marks these lines apart from this class's own log output.
		/// </summary>
		public void NotifyDetails(int level, string message, string category)
		{
			client._7VG(level, "[QUIC]" + message, category);
		}
		/// <summary>
		/// Offset notices have no effect here.
		/// </summary>
		public void NotifyOffset(long offset)
		{
		}
	}
}

/*
 * Builds and parses protobuf-encoded messages and carries them as gRPC requests and responses over
 * the base HTTP client. Writers open nested and packed frames on a write stack and insert each
 * frame's length prefix when it closes. Closing the outermost frame optionally gzips the buffer,
 * adds the 5-byte gRPC prefix and hands the result to SetPostData. On the way in, FireTransfer
 * unframes a complete response into the same _message buffer. Readers then walk that buffer with a
 * cursor and a read stack whose frame states dictate which call may come next. Path strings move
 * that cursor to a chosen field, and the state is restored when a path fails.
 */
using System;
using System.Text;

namespace CertificateTools {
	/// <summary>
	/// Error codes and frame-state constants below are shared by every read, write and path method,
	/// so a caller sees the same codes whichever API misused the order of calls.
	/// </summary>
	class GrpcConnection : HttpClient2 {
		/// <summary>
		/// Codes thrown for out-of-order or invalid writes, for malformed or truncated input and
		/// out-of-order reads, and for bad paths, in that order.
		/// </summary>
		private const int WriteErrorCode = 1000;
		private const int ReadErrorCode = 1001;
		private const int XPathErrorCode = 1002;

		private const int ReservedErrorCode = 1003;

		/// <summary>
		/// Write frame states: 0 expects a field number, 1 expects a value for the field just
		/// named, and 2 is inside a packed field, where bare values follow without tags.
		/// </summary>
		private const int WriteStateMessage = 0;
		private const int WriteStateField = 1;
		private const int WriteStatePacked = 2;
		/// <summary>
		/// Read frame states mirror the write ones: 0 before a tag, 1 after a tag and before its
		/// value, and 2 inside a packed field.
		/// </summary>
		private const int ReadStateMessage = 0;
		private const int ReadStateField = 1;
		private const int ReadStatePacked = 2;
		/// <summary>
		/// Protobuf wire types; every field tag is fieldNumber &lt;&lt; 3 | wireType.
		/// </summary>
		private const int WireVarint = 0;
		private const int WireFixed64 = 1;
		private const int WireLengthDelimited = 2;
		private const int WireStartGroup = 3;
		private const int WireEndGroup = 4;
		private const int WireFixed32 = 5;

		private Boolean _compressData; // Gzip the messages
		private int _timeout; // Request deadline
		private string _grpcStatus; // Response status
		private string _grpcMessage; // Response status message

		private Boolean _responseReceived; // Is Response new?
		/// <summary>
		/// Shared by both directions: WriteFieldNumber stores it for the next WriteTag, and ReadTag
		/// overwrites it with the number just parsed.
		/// </summary>
		private int _fieldNumber;
		/// <summary>
		/// Wire type of the last tag read; SkipField and SelectSegment branch on it.
		/// </summary>
		private int _wireType;
		/// <summary>
		/// Read cursor into _message; every Read method advances it.
		/// </summary>
		private int _readPos;
		/// <summary>
		/// Values still unread in the current packed frame; the Read methods decrement it and throw
		/// once it goes below zero.
		/// </summary>
		private int _packedCount;
		/// <summary>
		/// Path last applied successfully; empty when none is set.
		/// </summary>
		private string _xpath;
		/// <summary>
		/// -1 means not yet counted; GetElementCount fills it lazily.
		/// </summary>
		private int _elementCount;

		/// <summary>
		/// Set only when the owner implements IMessageEventListener; every event forward checks it
		/// for null.
		/// </summary>
		private IMessageEventListener _listener;

		/// <summary>
		/// _message holds either the request being written or the last unframed response. _scratch
		/// is refilled for length prefixes and for the slices that ReadBytes, ReadString,
		/// ReadDouble and ReadFloat hand back.
		/// </summary>
		private ByteBuffer2 _message = new ByteBuffer2();
		private ByteBuffer2 _scratch = new ByteBuffer2();
		/// <summary>
		/// Two entries per open write frame: its state, then the _message._a7F() value when it
		/// opened, which is where its length prefix will be inserted.
		/// </summary>
		private Asn1Support.ObjectList _writeStack = new Asn1Support.ObjectList();
		/// <summary>
		/// Three entries per open read frame: the cursor at push time, the state, and the end
		/// bound.
		/// </summary>
		private Asn1Support.ObjectList _readStack = new Asn1Support.ObjectList();

		/// <summary>
		/// An owner that implements IMessageEventListener also serves as the event listener.
		/// ResetRedirect then sets the initial encoder state and the gRPC request headers.
		/// </summary>
		public GrpcConnection(Object owner, Object context) : base(owner, context) {
			if (owner is IMessageEventListener) {
				_listener = (IMessageEventListener)owner;
			}
			ResetRedirect();
		}

		/// <summary>
		/// Returns the connection to a fresh state for a new exchange: no open write frames, empty
		/// message and scratch buffers, no timeout, no pending response and a rewound reader.
		/// </summary>
		protected internal override void ResetRedirect() {
			base.ResetRedirect();

			_A1D(60);
			_compressData = false;
			_writeStack.Clear();
			_message._3vf();
			_scratch._3vf();
			_timeout = 0;
			_responseReceived = false;
			// Also clears the cursor, path, read stack and status strings, so a reset connection
			// keeps nothing from the last response's status headers.
			ResetReader();

			SetHttpVersion(_aAc);
			SetContentType("application/grpc+proto");
			SetUserAgent(ProductName + "/" + ProductVersion);

			SetAllowAlpnFallback(true);
		}

		/// <summary>
		/// Base state is reset first, and then ResetRedirect reapplies the gRPC defaults over it.
		/// </summary>
		public override void Reset() {
			base.Reset();
			ResetRedirect();
		}

		/// <summary>
		/// Handles four named properties and passes any other to the base. For each, a true
		/// request._5We() returns the current value; otherwise the request value is stored and an
		/// empty string is returned.
		/// </summary>
		protected internal override string HandleProperty(PropertyRequest request) {
			if (request._iZd("CompressData")) {
				if (request._5We()) {
					return _compressData.ToString() ?? "";
				}
				_compressData = request._lqH();
			}
			else if (request._iZd("MessageDataHex")) {
				TextBuffer hex = new TextBuffer();
				if (request._5We()) {
					hex._UcG(_message._abG(), 0, _message._a7F());
					return hex._qsj();
				}
				_message._3vf();
				// The new bytes replace the buffer and the reader is rewound, so a later path or
				// read starts from the top of the supplied data.
				_message._j6j(StringUtil._kBF(8, StringUtil._eXH(request._ZKc())));
				ResetReader();
			}
			else if (request._iZd("ContentType")) {
				if (request._5We()) {
					return GetContentType();
				}
				SetContentType(request._ZKc());
			}
			else if (request._iZd("UserAgent")) {
				if (request._5We()) {
					return GetUserAgent();
				}
				SetUserAgent(request._ZKc());
			}
			else {
				return base.HandleProperty(request);
			}
			return "";
		}

		/// <summary>
		/// Frames are two entries each, so the innermost frame's state sits second from the end and
		/// its start sits last.
		/// </summary>
		private int GetWriteState() {
			return (int)_writeStack[_writeStack.Count - 2];
		}

		private int GetWriteStart() {
			return (int)Asn1Support.ArrayHelpers.LastItemOrNull(_writeStack);
		}

		private void SetWriteState(int state) {
			_writeStack._jNC(state, _writeStack.Count - 2);
		}

		/// <summary>
		/// When a tag comes first, the start is recorded after it, so InsertLength later places the
		/// length between the tag and the contents.
		/// </summary>
		private void PushWrite(int state) {
			_writeStack.Add(state);
			_writeStack.Add(_message._a7F());
		}

		private void PopWrite() {
			_writeStack.RemoveAt(_writeStack.Count - 1);
			_writeStack.RemoveAt(_writeStack.Count - 1);
		}

		private int GetWriteDepth() {
			return _writeStack.Count / 2;
		}

		/// <summary>
		/// The innermost read frame is laid out as start, state, end, so the state is second from
		/// the end and the start third.
		/// </summary>
		private int GetReadState() {
			return (int)_readStack[_readStack.Count - 2];
		}

		private int GetReadEnd() {
			return (int)Asn1Support.ArrayHelpers.LastItemOrNull(_readStack);
		}

		private int GetReadStart() {
			return (int)_readStack[_readStack.Count - 3];
		}

		private void SetReadState(int state) {
			_readStack._jNC(state, _readStack.Count - 2);
		}

		/// <summary>
		/// _readPos is saved first. For a nested message or packed field this is the first byte
		/// after the length prefix, and SelectSegment and CountElements rewind to it.
		/// </summary>
		private void PushRead(int state, int end) {
			_readStack.Add(_readPos);
			_readStack.Add(state);
			_readStack.Add(end);
		}

		private void PopRead() {
			_readStack.RemoveAt(_readStack.Count - 1);
			_readStack.RemoveAt(_readStack.Count - 1);
			_readStack.RemoveAt(_readStack.Count - 1);
		}

		private int GetReadDepth() {
			return _readStack.Count / 3;
		}

		/// <summary>
		/// Bounds a declared length by the innermost frame's end, or by _message._a7F() at depth
		/// zero, clipped to _message._a7F(). Example: with the cursor at 10 and the frame end at
		/// 20, a length of 10 passes, while 11 or any negative length throws 'Message truncated.'
		/// </summary>
		private int CheckReadLength(long length) {
			int end = GetReadDepth() > 0 ? GetReadEnd() : _message._a7F();
			if (end > _message._a7F()) {
				end = _message._a7F();
			}
			if (length < 0 || length > end - _readPos) {
				throw new NativeException(ReadErrorCode, "Message truncated.");
			}
			return (int)length;
		}

		/// <summary>
		/// Setting _elementCount to -1 marks the count as stale, so it is recomputed on demand.
		/// </summary>
		private void ResetReader() {
			_fieldNumber = 0;
			_wireType = 0;
			_readPos = 0;
			_packedCount = 0;
			_elementCount = -1;
			_xpath = "";
			_readStack.Clear();
			_grpcStatus = "";
			_grpcMessage = "";
		}

		private void CheckWriteState(int state, string operation) {
			if (GetWriteState() != state) {
				throw new NativeException(WriteErrorCode, operation);
			}
		}

		private void CheckReadState(int state, string operation) {
			if (GetReadState() != state) {
				throw new NativeException(ReadErrorCode, operation);
			}
		}

		/// <summary>
		/// Example: field 2 with wire type 2 gives tag 18, written as the single byte 0x12.
		/// </summary>
		private void WriteTag(ByteBuffer2 buffer, int wireType) {
			WriteVarint(buffer, (_fieldNumber << 3 | wireType));
		}

		/// <summary>
		/// Protobuf stores floats little-endian, so the bytes are reversed only on big-endian
		/// hosts.
		/// </summary>
		private static byte[] FloatToBytes(float value) {
			byte[] bytes = System.BitConverter.GetBytes(value);
			if (!System.BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			return bytes;
		}

		/// <summary>
		/// Decodes the first four bytes as a little-endian float; the bytes are reversed only on
		/// big-endian hosts.
		/// </summary>
		public static float BytesToFloat(byte[] data) {
			byte[] bytes = StringUtil._npi(data);
			if (!System.BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			return System.BitConverter.ToSingle(bytes, 0);
		}

		/// <summary>
		/// Decodes the first eight bytes as a little-endian double, with the same reversal rule as
		/// BytesToFloat.
		/// </summary>
		public static double BytesToDouble(byte[] data) {
			byte[] bytes = StringUtil._npi(data);
			if (!System.BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			return System.BitConverter.ToDouble(bytes, 0);
		}

		private static byte[] DoubleToBytes(double value) {
			byte[] bytes = System.BitConverter.GetBytes(value);
			if (!System.BitConverter.IsLittleEndian) {
				Array.Reverse(bytes);
			}
			return bytes;
		}

		/// <summary>
		/// Parses the text with float.Parse under the current culture. Any exception from parsing
		/// is reported as WriteErrorCode, with the offending text in the message.
		/// </summary>
		private void WriteFloatValue(ByteBuffer2 buffer, string text) {
			float value = 0.0f;
			try {
				value = float.Parse(text);
			}
			catch (Exception) {
				throw new NativeException(WriteErrorCode, "Failed to Write float value '" + text + "'.");
			}
			buffer._j6j(FloatToBytes(value));
		}

		/// <summary>
		/// Same as WriteFloatValue, but writes eight bytes for a double.
		/// </summary>
		private void WriteDoubleValue(ByteBuffer2 buffer, string text) {
			double value = 0.0;
			try {
				value = double.Parse(text);
			}
			catch (Exception) {
				throw new NativeException(WriteErrorCode, "Failed to Write double value '" + text + "'.");
			}
			buffer._j6j(DoubleToBytes(value));
		}

		/// <summary>
		/// Emits 7 bits per byte, low group first, with the high bit set on every byte but the
		/// last. Each branch is one unrolled length, chosen by the threshold 2^(7n). Comparing as
		/// ulong sends negative values to the last branch. Example: 300 is below 16384, so it
		/// writes (300 &amp; 127) | 128 = 0xAC, then 300 &gt;&gt; 7 = 2, giving AC 02.
		/// </summary>
		private void WriteVarint(ByteBuffer2 buffer, long value) {
			long bits = value;
			if ((ulong)value < 128UL) {
				buffer._dmE((byte)bits);
			}
			else if ((ulong)value < 16384UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)(bits >> 7));
			}
			else if ((ulong)value < 2097152UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)(bits >> 14));
			}
			else if ((ulong)value < 268435456UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)((bits >> 14) & 127 | 128));
				buffer._dmE((byte)(bits >> 21));
			}
			else if ((ulong)value < 34359738368UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)((bits >> 14) & 127 | 128));
				buffer._dmE((byte)((bits >> 21) & 127 | 128));
				buffer._dmE((byte)(bits >> 28));
			}
			else if ((ulong)value < 4398046511104UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)((bits >> 14) & 127 | 128));
				buffer._dmE((byte)((bits >> 21) & 127 | 128));
				buffer._dmE((byte)((bits >> 28) & 127 | 128));
				buffer._dmE((byte)(bits >> 35));
			}
			else if ((ulong)value < 562949953421312UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)((bits >> 14) & 127 | 128));
				buffer._dmE((byte)((bits >> 21) & 127 | 128));
				buffer._dmE((byte)((bits >> 28) & 127 | 128));
				buffer._dmE((byte)((bits >> 35) & 127 | 128));
				buffer._dmE((byte)(bits >> 42));
			}
			else if ((ulong)value < 72057594037927936UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)((bits >> 14) & 127 | 128));
				buffer._dmE((byte)((bits >> 21) & 127 | 128));
				buffer._dmE((byte)((bits >> 28) & 127 | 128));
				buffer._dmE((byte)((bits >> 35) & 127 | 128));
				buffer._dmE((byte)((bits >> 42) & 127 | 128));
				buffer._dmE((byte)(bits >> 49));
			}
			else if ((ulong)value < 9223372036854775808UL) {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)((bits >> 14) & 127 | 128));
				buffer._dmE((byte)((bits >> 21) & 127 | 128));
				buffer._dmE((byte)((bits >> 28) & 127 | 128));
				buffer._dmE((byte)((bits >> 35) & 127 | 128));
				buffer._dmE((byte)((bits >> 42) & 127 | 128));
				buffer._dmE((byte)((bits >> 49) & 127 | 128));
				buffer._dmE((byte)(bits >> 56));
			}
			else {
				buffer._dmE((byte)((bits & 127) | 128));
				buffer._dmE((byte)((bits >> 7) & 127 | 128));
				buffer._dmE((byte)((bits >> 14) & 127 | 128));
				buffer._dmE((byte)((bits >> 21) & 127 | 128));
				buffer._dmE((byte)((bits >> 28) & 127 | 128));
				buffer._dmE((byte)((bits >> 35) & 127 | 128));
				buffer._dmE((byte)((bits >> 42) & 127 | 128));
				buffer._dmE((byte)((bits >> 49) & 127 | 128));
				buffer._dmE((byte)((bits >> 56) & 127 | 128));
				buffer._dmE((byte)1);
			}
		}

		/// <summary>
		/// Encodes the length into _scratch and places it at start. It is appended when start
		/// equals _message._a7F(), which happens for an empty frame; otherwise it is inserted
		/// through _xub ahead of the frame's contents. Example: a nested message 200 bytes long
		/// gets the two-byte prefix C8 01.
		/// </summary>
		private void InsertLength(int start, int length) {
			_scratch._3vf();
			WriteVarint(_scratch, length);
			if (start == _message._a7F()) {
				_message._A0C(_scratch);
			}
			else {
				_message._xub(_scratch._abG(), start);
			}
		}

		/// <summary>
		/// The low three bits are the wire type and the rest is the field number: tag 0x1A gives
		/// field 3, wire type 2.
		/// </summary>
		private void ReadTag() {
			long tag = ReadVarint();
			_fieldNumber = (int)(tag >> 3);
			_wireType = (int)(tag & 7);
		}

		/// <summary>
		/// Decodes one byte at a time from _message at _readPos, checking _message._a7F() before
		/// each byte and throwing 'Message truncated.' when the varint runs past it. Each byte's
		/// full value is added shifted into place, and the next step subtracts the continuation
		/// bit's share (128, 16384, and so on). Example AC 02: 172 minus 128 is 44, plus 2 &lt;&lt;
		/// 7 gives 300, and _readPos advances by 2.
		/// </summary>
		private long ReadVarint() {
			ByteBuffer2 buffer = _message;
			int start = _readPos;
			long b = 0L;
			long result = 0L;
			if (buffer._a7F() <= start) {
				throw new NativeException(ReadErrorCode, "Message truncated.");
			}
			result = buffer._v8j(start) & 255;
			if (result < 128) {
				_readPos++;
				return result;
			}
			else {
				result -= 128;
				if (buffer._a7F() <= start + 1) {
					throw new NativeException(ReadErrorCode, "Message truncated.");
				}
				b = (buffer._v8j(start + 1) & 255);
				result += b << 7;
				if (b < 128) {
					_readPos += 2;
					return result;
				}
				else {
					result -= 16384;
					if (buffer._a7F() <= start + 2) {
						throw new NativeException(ReadErrorCode, "Message truncated.");
					}
					b = (buffer._v8j(start + 2) & 255);
					result += b << 14;
					if (b < 128) {
						_readPos += 3;
						return result;
					}
					else {
						result -= 2097152;
						if (buffer._a7F() <= start + 3) {
							throw new NativeException(ReadErrorCode, "Message truncated.");
						}
						b = (buffer._v8j(start + 3) & 255);
						result += b << 21;
						if (b < 128) {
							_readPos += 4;
							return result;
						}
						else {
							result -= 268435456;
							if (buffer._a7F() <= start + 4) {
								throw new NativeException(ReadErrorCode, "Message truncated.");
							}
							b = (buffer._v8j(start + 4) & 255);
							result += b << 28;
							if (b < 128) {
								_readPos += 5;
								return result;
							}
							else {
								result -= 34359738368L;
								if (buffer._a7F() <= start + 5) {
									throw new NativeException(ReadErrorCode, "Message truncated.");
								}
								b = (buffer._v8j(start + 5) & 255);
								result += b << 35;
								if (b < 128) {
									_readPos += 6;
									return result;
								}
								else {
									result -= 4398046511104L;
									if (buffer._a7F() <= start + 6) {
										throw new NativeException(ReadErrorCode, "Message truncated.");
									}
									b = (buffer._v8j(start + 6) & 255);
									result += b << 42;
									if (b < 128) {
										_readPos += 7;
										return result;
									}
									else {
										result -= 562949953421312L;
										if (buffer._a7F() <= start + 7) {
											throw new NativeException(ReadErrorCode, "Message truncated.");
										}
										b = (buffer._v8j(start + 7) & 255);
										result += b << 49;
										if (b < 128) {
											_readPos += 8;
											return result;
										}
										else {
											result -= 72057594037927936L;
											if (buffer._a7F() <= start + 8) {
												throw new NativeException(ReadErrorCode, "Message truncated.");
											}
											b = (buffer._v8j(start + 8) & 255);
											result += b << 56;
											if (b < 128) {
												_readPos += 9;
												return result;
											}
											else {
												// 128 << 56 wraps to Int64.MinValue, so subtracting
												// it clears the ninth byte's continuation bit from
												// bit 63.
												result -= Int64.MinValue;
												if (buffer._a7F() <= start + 9) {
													throw new NativeException(ReadErrorCode, "Message truncated.");
												}
												b = (buffer._v8j(start + 9) & 255);
												result += b << 63;
												// The tenth byte only supplies bit 63, so it may be
												// 0 or 1; anything larger is rejected as an
												// overflow.
												if (b < 2) {
													_readPos += 10;
													return result;
												}
												else {
													throw new NativeException(ReadErrorCode, "Message varint length overflow.");
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gzip failures are rethrown with WriteErrorCode, passing the original exception along.
		/// </summary>
		internal byte[] CompressMessage(byte[] data) {
			try {
				return GzipCompress(data, data.Length);
			}
			catch (Exception error) {
				throw new NativeException(error, WriteErrorCode, "Failed to compress message data: " + NativeException._9NG(error));
			}
		}

		/// <summary>
		/// Gzip failures are rethrown with ReadErrorCode, passing the original exception along.
		/// </summary>
		private byte[] DecompressMessage(byte[] data) {
			try {
				return GzipDecompress(data, data.Length);
			}
			catch (Exception error) {
				throw new NativeException(error, ReadErrorCode, "Failed to decompress message data: " + NativeException._9NG(error));
			}
		}

		/// <summary>
		/// The GZipStream must be closed before the bytes are copied, because closing writes the
		/// final compressed block and the gzip trailer.
		/// </summary>
		private static byte[] GzipCompress(byte[] data, int length) {
			Asn1Support.ResettableStream output = new Asn1Support.ResettableStream();
			System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(Asn1Support.ByteStream.ToStream(output),
				System.IO.Compression.CompressionMode.Compress);
			gzip.Write(data, 0, length);
			gzip.Close();
			return output.CopyBytes();
		}

		/// <summary>
		/// Decompresses the first length bytes in 4096-byte chunks until the stream reports its
		/// end.
		/// </summary>
		private static byte[] GzipDecompress(byte[] data, int length) {
			Asn1Support.ResettableStream output = new Asn1Support.ResettableStream();
			System.IO.Stream gzip = new System.IO.Compression.GZipStream(new System.IO.MemoryStream(data, 0, length),
				System.IO.Compression.CompressionMode.Decompress);
			byte[] buffer = new byte[4096];
			int read;
			while ((read = gzip.Read(buffer, 0, buffer.Length)) > 0) {
				output.WriteRange(buffer, 0, read);
			}
			gzip.Close();
			return output.CopyBytes();
		}

		/// <summary>
		/// Builds the gRPC length-prefixed form: one flag byte (1 when compressed), the payload
		/// length as a 4-byte big-endian integer, then the payload. Example: 300 uncompressed bytes
		/// give the prefix 00 00 00 01 2C.
		/// </summary>
		internal byte[] FrameMessage(byte[] data, Boolean compressed) {
			byte[] frame = new byte[data.Length + 5];
			frame[0] = (byte)((compressed ? 1 : 0));
			frame[1] = (byte)(data.Length >> 24);
			frame[2] = (byte)(data.Length >> 16);
			frame[3] = (byte)(data.Length >> 8);
			frame[4] = (byte)data.Length;
			for (int i = 0; i < data.Length; i++) {
				frame[i + 5] = data[i];
			}
			return frame;
		}

		/// <summary>
		/// The frame must hold exactly one message: the declared length must equal frame.Length -
		/// 5, or error 151 is thrown. A nonzero flag byte sends the payload through gzip
		/// decompression.
		/// </summary>
		internal byte[] UnframeMessage(byte[] frame) {
			Boolean compressed = false;
			compressed = (frame[0] != 0);
			long length = ((long)(frame[1] & 255) << 24 | (long)(frame[2] & 255) << 16 | (long)(frame[3] & 255) << 8 | frame[4] & 255);
			if (length != frame.Length - 5) {
				throw new NativeException(151, "The gRPC response message length is invalid.");
			}
			byte[] data = new byte[length];
			for (int i = 0; i < data.Length; i++) {
				data[i] = frame[i + 5];
			}
			if (!compressed) {
				return data;
			}
			return DecompressMessage(data);
		}

		/// <summary>
		/// Parses one path segment up to the next '/'. A segment holds an optional field number, an
		/// optional [index] and an optional #type[packedIndex], with spaces or tabs allowed between
		/// the parts. Results come back through the one-element arrays, where -1 means absent, and
		/// parts[0] is rewritten through _Oob at the segment end. Example: '3[2]#fixed32[4]' yields
		/// field 3, index 2, wire type 5 and packed index 4.
		/// </summary>
		private void ParseXPathSegment(string[] parts, int[] fieldNumber, int[] index, int[] wireType, int[] packedIndex) {
			int end = parts[0].IndexOf("/", StringComparison.OrdinalIgnoreCase);
			if (end < 0) {
				end = parts[0].Length;
			}
			char[] chars = parts[0].ToCharArray();
			int pos = 0;
			fieldNumber[0] = -1;
			index[0] = -1;
			wireType[0] = -1;
			packedIndex[0] = -1;
			while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
				pos++;
			}

			// A segment with nothing but blanks before its '/' or its end is rejected.
			if (pos == end) {
				throw new NativeException(XPathErrorCode, "xpath invalid");
			}

			// Field numbers are decimal and must be at least 1. A segment may omit the number and
			// start with '[', which selects by position among all fields.
			if (chars[pos] >= '0' && chars[pos] <= '9') {
				fieldNumber[0] = 0;
				while (pos < end && chars[pos] >= '0' && chars[pos] <= '9') {
					fieldNumber[0] = (fieldNumber[0] * 10 + (chars[pos] - '0'));
					pos++;
				}

				if (fieldNumber[0] <= 0) {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}
			}

			if (pos == end) {
				parts[0] = StringUtil._Oob(parts[0], end);
				return;
			}

			// [n] picks the n-th occurrence, counted from 1, so [0] is rejected.
			if (chars[pos] == '[') {
				pos++;
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}

				if (pos == end || chars[pos] < '0' || chars[pos] > '9') {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				index[0] = 0;
				while (pos < end && chars[pos] >= '0' && chars[pos] <= '9') {
					index[0] = (index[0] * 10 + (chars[pos] - '0'));
					pos++;
				}

				if (index[0] <= 0) {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}

				if (pos == end || chars[pos] != ']') {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				pos++;
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}
			}

			if (pos == end) {
				parts[0] = StringUtil._Oob(parts[0], end);
				return;
			}
			// a '#varint', '#fixed32' or '#fixed64' suffix selects a value inside a packed field
			if (chars[pos] == '#') {
				pos++;
				string rest = StringUtil._Oob(parts[0], pos);
				// 'varint' is tried before 'v', because the one-letter form would also match the
				// long name and leave its tail unparsed. The codes 0, 5 and 1 are the protobuf
				// wire types for varint, fixed32 and fixed64.
				if (_ruA(rest, "varint", 6) == 0) {
					wireType[0] = 0;
					pos += 6;
				}
				else if (_ruA(rest, "fixed32", 7) == 0) {
					wireType[0] = 5;
					pos += 7;
				}
				else if (_ruA(rest, "fixed64", 7) == 0) {
					wireType[0] = 1;
					pos += 7;
				}
				else if (_ruA(rest, "v", 1) == 0) {
					wireType[0] = 0;
					pos++;
				}
				else if (_ruA(rest, "i", 1) == 0) {
					wireType[0] = 5;
					pos++;
				}
				else if (_ruA(rest, "l", 1) == 0) {
					wireType[0] = 1;
					pos++;
				}
				else {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}

				// A type with no [n] selects the whole packed field; SelectSegment then opens it
				// without skipping any values.
				if (pos == end) {
					parts[0] = StringUtil._Oob(parts[0], end);
					return;
				}

				if (chars[pos] != '[') {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				pos++;
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}

				if (pos == end || chars[pos] < '0' || chars[pos] > '9') {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				packedIndex[0] = 0;
				while (pos < end && chars[pos] >= '0' && chars[pos] <= '9') {
					packedIndex[0] = (packedIndex[0] * 10 + (chars[pos] - '0'));
					pos++;
				}

				if (packedIndex[0] <= 0) {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}

				if (pos == end || chars[pos] != ']') {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}

				pos++;
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) {
					pos++;
				}

				if (pos == end) {
					parts[0] = StringUtil._Oob(parts[0], end);
					return;
				}
			}

			if (pos != end) {
				throw new NativeException(XPathErrorCode, "xpath invalid");
			}
		}

		/// <summary>
		/// When a field number or index is given, rewinds to the start of the current frame and
		/// reads tags until the index-th match, skipping the others. Without a field number every
		/// tag counts as a match, and index defaults to 1. Example: for fields 1, 2, 1, the segment
		/// '1[2]' stops on the third tag. Reaching the frame end first is a path error, and on
		/// success the cursor sits after the chosen tag in state 1.
		/// </summary>
		private void SelectSegment(int fieldNumber, int index, int wireType, int packedIndex) {
			int count;
			if (fieldNumber > 0 || index > 0) {
				if (index < 0) {
					index = 1;
				}

				_readPos = GetReadStart();
				int field = 0;
				int matches = 0;
				while (true) {
					field = ReadFieldNumber();
					if (field == 0) {
						throw new NativeException(XPathErrorCode, "xpath invalid");
					}

					if (fieldNumber == -1 || fieldNumber == field) {
						matches++;
					}

					if (matches == index) {
						break;
					}

					SkipField();
				}
			}
			// the segment selects a value inside a packed field
			if (wireType >= 0) {
				// Only a length-delimited field can hold packed values.
				if (_wireType != 2) {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}
				// The full count is kept in count, because skipping with the Read methods
				// decrements _packedCount; it is put back afterwards so GetElementCount reports
				// the total. Example: for packedIndex 3, two values are read and the cursor rests
				// on the third.
				count = BeginReadPacked(wireType);
				if (packedIndex > _packedCount) {
					throw new NativeException(XPathErrorCode, "xpath invalid");
				}
				for (; packedIndex > 1; --packedIndex) {
					if (wireType == 0) {
						ReadInt64();
					}
					else if (wireType == 5) {
						ReadFixed32();
					}
					else if (wireType == 1) {
						ReadFixed64();
					}
				}
				_packedCount = count;
			}
		}

		/// <summary>
		/// Fills _elementCount for the current path. A path ending in an index counts 1, and a
		/// whole packed field counts its values. Otherwise the count is the number of tags in the
		/// current frame that carry the selected field number. The rescan runs from the frame start
		/// in state 0, and afterwards the cursor, tag and state are restored, so the selection is
		/// unchanged.
		/// </summary>
		private void CountElements() {
			if (_xpath.Length == 0) {
				return;
			}
			// a path into a packed field counts the values of that field
			if (_xpath.Contains("#")) {
				if (_xpath.EndsWith("]", StringComparison.OrdinalIgnoreCase)) {
					_elementCount = 1;
				}
				else {
					_elementCount = _packedCount;
				}
				return;
			}
			if (_xpath.EndsWith("]", StringComparison.OrdinalIgnoreCase)) {
				_elementCount = 1;
				return;
			}

			int field = _fieldNumber;
			int wireType = _wireType;
			int pos = _readPos;
			int state = GetReadState();
			_readPos = GetReadStart();
			SetReadState(0);
			int count = 0;
			// The scan stops at the frame end, where ReadFieldNumber gives 0, or at the first
			// malformed field, keeping the count reached so far.
			try {
				while (true) {
					int next = ReadFieldNumber();
					if (next == field) {
						count++;
					}
					if (next == 0) {
						break;
					}
					SkipField();
				}
			}
			catch (Exception) {
			}

			_elementCount = count;
			_fieldNumber = field;
			_wireType = wireType;
			_readPos = pos;
			SetReadState(state);
		}

		/// <summary>
		/// Moves the read cursor to the field a path names. All state is snapshotted first, and on
		/// failure or when probeOnly is set it is restored, so a probe or a bad path leaves the old
		/// selection in place. A leading '/' restarts from a fresh root frame; otherwise the path
		/// is relative to the current frame. Example: '/2/1[3]' opens the first field 2 at the root
		/// as a message and stops on its third field 1.
		/// </summary>
		private Boolean ApplyXPath(string xpath, Boolean probeOnly) {
			int[] fieldNumber = new int[]{ -1 };
			int[] index = new int[]{ -1 };
			int[] wireType = new int[]{ -1 };
			int[] packedIndex = new int[]{ -1 };
			int savedPos = _readPos;
			int savedField = _fieldNumber;
			int savedWireType = _wireType;
			int savedPacked = _packedCount;
			int savedCount = _elementCount;
			// The stack contents are copied because the segments below push and pop frames on the
			// live list.
			Asn1Support.ObjectList savedStack = new Asn1Support.ObjectList();
			savedStack.AddRange(_readStack);
			string savedXPath = _xpath;
			string path = xpath;
			path = path.Trim();
			if (path.StartsWith("/", StringComparison.OrdinalIgnoreCase)) {
				_readPos = 0;
				_readStack.Clear();
				path = StringUtil._Oob(path, 1);
				PushRead(0, _message._a7F());
			}
			else if (GetReadState() == 2) {
				PopRead();
				_readPos = GetReadStart();
				SetReadState(0);
			}
			Exception failure = null;
			try {
				while (path.Length > 0) {
					path = path.Trim();
					// './' rewinds the current frame. '../' drops to the parent and rewinds it,
					// and is refused at the root.
					if (path.StartsWith("./", StringComparison.OrdinalIgnoreCase)) {
						_readPos = GetReadStart();
						SetReadState(0);
						path = StringUtil._Oob(path, 2);
					}
					else if (path.StartsWith("../", StringComparison.OrdinalIgnoreCase)) {
						if (GetReadDepth() <= 1) {
							throw new NativeException(XPathErrorCode, "xpath invalid");
						}
						PopRead();
						_readPos = GetReadStart();
						SetReadState(0);
						path = StringUtil._Oob(path, 3);
					}
					else {
						string[] parts = new string[]{ path };
						ParseXPathSegment(parts, fieldNumber, index, wireType, packedIndex);
						path = parts[0];
						SelectSegment(fieldNumber[0], index[0], wireType[0], packedIndex[0]);
						if (path.Length > 0 && !path.StartsWith("/", StringComparison.OrdinalIgnoreCase)) {
							throw new NativeException(XPathErrorCode, "xpath invalid");
						}
						if (path.Length == 0) {
							break;
						}
						path = StringUtil._Oob(path, 1);
						// A '/' after a segment means descend, which a packed selection cannot do.
						// BeginReadMessage then reads the selected field's length and opens it as
						// a frame.
						if (wireType[0] != -1) {
							throw new NativeException(XPathErrorCode, "xpath invalid");
						}
						BeginReadMessage();
					}
				}
			}
			catch (Exception error) {
				failure = error;
			}
			finally {
				// On success, the trimmed path is stored and the count is marked stale. On failure
				// or in probe mode, the snapshot is restored instead.
				if (failure == null && !probeOnly) {
					_elementCount = -1;
					_xpath = xpath;
					_xpath = _xpath.Trim();
				}
				else {
					_readPos = savedPos;
					_fieldNumber = savedField;
					_wireType = savedWireType;
					_packedCount = savedPacked;
					_elementCount = savedCount;
					_readStack.Clear();
					_readStack.AddRange(savedStack);
					_xpath = savedXPath;
				}
			}
			// Rethrown as an XPathErrorCode error with the text from NativeException._9NG, after
			// restoration, so callers find the old state intact.
			if (failure != null) {
				throw new NativeException(XPathErrorCode, NativeException._9NG(failure));
			}
			return true;
		}

		public byte[] GetMessageBytes() {
			return _message._abG();
		}

		/// <summary>
		/// Replacing the buffer also rewinds the reader and clears the path, status strings and
		/// count.
		/// </summary>
		public void SetMessageBytes(byte[] data) {
			_message._tQC(data);
			ResetReader();
		}

		public string GetGrpcStatus() {
			return _grpcStatus;
		}

		public string GetGrpcMessage() {
			return _grpcMessage;
		}

		public int GetTimeout() {
			return _timeout;
		}

		public void SetTimeout(int timeout) {
			_timeout = timeout;
		}

		public string GetXPath() {
			return _xpath;
		}

		/// <summary>
		/// Null throws. A path that _8pC reports as equal to the current one returns without being
		/// reapplied, so the cursor stays where it is.
		/// </summary>
		public void SetXPath(string xpath) {
			if (xpath == null) {
				throw new NativeException(XPathErrorCode, "XPath can not be NULL.");
			}
			if (StringUtil._8pC(_xpath, xpath)) {
				return;
			}
			ApplyXPath(xpath, false);
		}

		/// <summary>
		/// Counts lazily on the first call after a path change. With no path set, CountElements
		/// leaves -1 and 0 is returned.
		/// </summary>
		public int GetElementCount() {
			if (_elementCount < 0) {
				CountElements();
			}
			if (_elementCount >= 0) {
				return _elementCount;
			}
			return 0;
		}

		/// <summary>
		/// At depth zero, opens the root frame covering all of _message from byte 0. Deeper, the
		/// current field must be awaiting its value (state 1). Its varint length is checked against
		/// the enclosing frame, and a child frame ending that many bytes later is pushed.
		/// </summary>
		public void BeginReadMessage() {
			if (GetReadDepth() == 0) {
				_readPos = 0;
				PushRead(0, _message._a7F());
				return;
			}
			if (GetReadState() != 1) {
				throw new NativeException(ReadErrorCode, "BeginReadMessage");
			}
			long length = CheckReadLength(ReadVarint());
			PushRead(0, (int)(_readPos + length));
		}

		/// <summary>
		/// The frame must be fully consumed: the cursor has to sit exactly on its end, or 'left
		/// bytes' is thrown. The parent returns to state 0 so its next field can be read.
		/// </summary>
		public void EndReadMessage() {
			CheckReadState(0, "EndReadMessage");
			int end = GetReadEnd();
			PopRead();
			if (_readPos != end) {
				throw new NativeException(ReadErrorCode, "EndReadMessage has left bytes.");
			}
			if (GetReadDepth() > 0) {
				SetReadState(0);
			}
		}

		/// <summary>
		/// Opens a packed frame over the next length-delimited value and precounts its elements.
		/// Varints are counted by bytes with the high bit clear, since each varint ends in exactly
		/// one such byte: bytes 03 8E 02 hold two values. Fixed32 and fixed64 lengths must divide
		/// by 4 or 8. The frame is left in state 2 even when counting fails, with _packedCount set
		/// to -1.
		/// </summary>
		public int BeginReadPacked(int wireType) {
			long length = CheckReadLength(ReadVarint());
			PushRead(2, (int)(_readPos + length));
			_packedCount = 0;
			try {
				if (wireType == 0) {
					for (int i = 0; i < length; i++) {
						if ((_message._v8j(_readPos + i) & 128) == 0) {
							_packedCount++;
						}
					}
				}
				else if (wireType == 5) {
					if (length % 4 != 0) {
						throw new NativeException(ReadErrorCode, "Parse packed value length failed.");
					}
					_packedCount = (int)(length / 4);
				}
				else if (wireType == 1) {
					if (length % 8 != 0) {
						throw new NativeException(ReadErrorCode, "Parse packed value length failed.");
					}
					_packedCount = (int)(length / 8);
				}
			}
			catch (NativeException error) {
				_packedCount = -1;
				throw error;
			}
			finally {
				SetReadState(2);
			}
			return _packedCount;
		}

		/// <summary>
		/// The cursor must be exactly at the packed frame's end, so every value must have been
		/// read. The parent then returns to state 0.
		/// </summary>
		public void EndReadPacked() {
			if (_readPos != GetReadEnd()) {
				throw new NativeException(ReadErrorCode, "EndReadPacked has left bytes");
			}
			PopRead();
			if (GetReadDepth() > 0) {
				SetReadState(0);
			}
		}

		/// <summary>
		/// Returns 0 at the frame end instead of reading past it, which is how callers detect the
		/// end of a message. Otherwise it parses the tag and moves to state 1, so one value read or
		/// SkipField must follow.
		/// </summary>
		public int ReadFieldNumber() {
			CheckReadState(0, "ReadFieldNumber");
			if (GetReadDepth() > 0 && GetReadEnd() == _readPos) {
				return 0;
			}
			ReadTag();
			SetReadState(1);
			return _fieldNumber;
		}

		/// <summary>
		/// In a packed frame the value is bare and only the remaining count drops; in state 1 the
		/// field's value is read and the frame returns to state 0. Any nonzero varint reads as
		/// true.
		/// </summary>
		public Boolean ReadBool() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
			}
			else {
				CheckReadState(1, "ReadBool");
			}
			long value = ReadVarint();
			if (state == 1) {
				SetReadState(0);
			}
			return value != 0L;
		}

		/// <summary>
		/// Length-prefixed: the length is bounded by the frame before the slice is copied through
		/// _scratch. The state check rejects a packed frame.
		/// </summary>
		public byte[] ReadBytes() {
			CheckReadState(1, "ReadBytes");
			long length = CheckReadLength(ReadVarint());
			_scratch._tQC(_message._fRH(_readPos, (int)(_readPos + length)));
			_readPos += (int)length;
			SetReadState(0);
			return _scratch._abG();
		}

		/// <summary>
		/// Reads eight little-endian bytes and returns the value formatted by double.ToString under
		/// the current culture, with the same packed-count handling as ReadInt64.
		/// </summary>
		public string ReadDouble() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadDouble");
			}
			_scratch._tQC(_message._fRH(_readPos, _readPos + 8));
			_readPos += 8;
			double value = BytesToDouble(_scratch._abG());
			if (state == 1) {
				SetReadState(0);
			}
			return value.ToString();
		}

		/// <summary>
		/// Reads four little-endian bytes and returns the value formatted by float.ToString under
		/// the current culture.
		/// </summary>
		public string ReadFloat() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadFloat");
			}
			_scratch._tQC(_message._fRH(_readPos, _readPos + 4));
			_readPos += 4;
			float value = BytesToFloat(_scratch._abG());
			if (state == 1) {
				SetReadState(0);
			}
			return value.ToString();
		}

		/// <summary>
		/// Same length handling as ReadBytes; the text comes from _scratch._5cc().
		/// </summary>
		public string ReadString() {
			CheckReadState(1, "ReadString");
			long length = CheckReadLength(ReadVarint());
			_scratch._tQC(_message._fRH(_readPos, (int)(_readPos + length)));
			_readPos += (int)length;
			SetReadState(0);
			return _scratch._5cc();
		}

		/// <summary>
		/// Reads a full varint and truncates it to 32 bits, so a negative int32 written as ten
		/// bytes comes back unchanged.
		/// </summary>
		public int ReadInt32() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadInt32");
			}
			long value = ReadVarint();
			if (state == 1) {
				SetReadState(0);
			}
			return (int)value;
		}

		/// <summary>
		/// SelectSegment also uses this method to skip packed varints, which is why it accepts
		/// state 2 as well as state 1.
		/// </summary>
		public long ReadInt64() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadInt64");
			}
			long value = ReadVarint();
			if (state == 1) {
				SetReadState(0);
			}
			return value;
		}

		/// <summary>
		/// ZigZag decoding, (v &gt;&gt; 1) ^ -(v &amp; 1), maps 0, 1, 2, 3 back to 0, -1, 1, -2.
		/// </summary>
		public int ReadSint32() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadSint32");
			}
			long value = ReadVarint();
			int decoded = (int)((value >> 1) ^ (-(value & 1L)));
			if (state == 1) {
				SetReadState(0);
			}
			return decoded;
		}

		/// <summary>
		/// 64-bit ZigZag decoding: 4 gives 2 and 5 gives -3.
		/// </summary>
		public long ReadSint64() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadSint64");
			}
			long value = ReadVarint();
			long decoded = (value >> 1) ^ (-(value & 1L));
			if (state == 1) {
				SetReadState(0);
			}
			return decoded;
		}

		/// <summary>
		/// Assembles four bytes least significant first, so 01 00 00 00 gives 1.
		/// </summary>
		public int ReadFixed32() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadFixed32");
			}
			int value = ((_message._v8j(_readPos + 3) & 255) << 24 | (_message._v8j(_readPos + 2) & 255) << 16 | (_message._v8j(_readPos + 1) & 255) << 8 | _message._v8j(_readPos) & 255);
			_readPos += 4;
			if (state == 1) {
				SetReadState(0);
			}
			return value;
		}

		/// <summary>
		/// Assembles eight bytes least significant first, the same way as ReadFixed32.
		/// </summary>
		public long ReadFixed64() {
			int state = GetReadState();
			if (state == 2) {
				_packedCount--;
				if (_packedCount < 0) {
					throw new NativeException(ReadErrorCode, "Packed value overflow.");
				}
			}
			else {
				CheckReadState(1, "ReadFixed64");
			}
			long value = (((long)(_message._v8j(_readPos + 7) & 255) << 56) |
				((long)(_message._v8j(_readPos + 6) & 255) << 48) | ((long)(_message._v8j(_readPos + 5) & 255) << 40) |
				((long)(_message._v8j(_readPos + 4) & 255) << 32) | ((long)(_message._v8j(_readPos + 3) & 255) << 24) |
				((long)(_message._v8j(_readPos + 2) & 255) << 16) | ((long)(_message._v8j(_readPos + 1) & 255) << 8) |
				_message._v8j(_readPos) & 255);
			_readPos += 8;
			if (state == 1) {
				SetReadState(0);
			}
			return value;
		}

		/// <summary>
		/// Steps over the value of the tag just read, using its wire type. A varint is skipped up
		/// to and including its first byte with the high bit clear; fixed types skip 8 or 4 bytes;
		/// a length-delimited value skips a length-checked block. Wire types 3 and 4, and any
		/// unknown type, throw.
		/// </summary>
		public void SkipField() {
			CheckReadState(1, "Skip");
			long length = 0L;
			switch (_wireType) {
				case 0: {
						while ((_message._v8j(_readPos) & 128) != 0) {
							_readPos++;
						}
						_readPos++;
						break;
					}

				case 1:
					_readPos += 8;
					break;

				case 2:
					length = CheckReadLength(ReadVarint());
					_readPos += (int)length;
					break;

				case 5:
					_readPos += 4;
					break;

				default:
					throw new NativeException(ReadErrorCode, "Unknown wire type '" + _wireType + "'.");
			}
			SetReadState(0);
		}

		/// <summary>
		/// At depth zero, starts the outermost message, first clearing the buffer if it still holds
		/// a received response so the request does not append to it. A nested message needs a
		/// pending field number (state 1); its tag is written with wire type 2, and the length is
		/// filled in by EndWriteMessage.
		/// </summary>
		public void BeginWriteMessage() {
			if (GetWriteDepth() == 0) {
				if (_responseReceived) {
					_responseReceived = false;
					_message._3vf();
				}
				PushWrite(0);
				return;
			}
			if (GetWriteState() != 1) {
				throw new NativeException(WriteErrorCode, "BeginWriteMessage");
			}
			WriteTag(_message, 2);
			PushWrite(0);
		}

		/// <summary>
		/// Closing the outermost frame optionally gzips the buffer in place, then frames it and
		/// passes it to SetPostData; this is the only place the post data is set. Closing a nested
		/// frame inserts its length at the recorded start and returns the parent to state 0.
		/// </summary>
		public void EndWriteMessage() {
			CheckWriteState(0, "EndWriteMessage");
			int start = GetWriteStart();
			PopWrite();
			if (GetWriteDepth() == 0) {
				if (_compressData) {
					_message._tQC(CompressMessage(_message._abG()));
				}
				SetPostData(FrameMessage(_message._abG(), _compressData));
			}
			else {
				InsertLength(start, (_message._a7F() - start));
				SetWriteState(0);
			}
		}

		/// <summary>
		/// Needs a pending field number. It writes that field's tag as length-delimited and opens
		/// state 2, where value writers emit bare values without tags.
		/// </summary>
		public void BeginPackedMessage() {
			if (GetWriteState() != 1) {
				throw new NativeException(WriteErrorCode, "BeginPackedMessage");
			}
			WriteTag(_message, 2);
			PushWrite(2);
		}

		/// <summary>
		/// The length is inserted in front of the packed values, and the enclosing frame can then
		/// take its next field number.
		/// </summary>
		public void EndPackedMessage() {
			CheckWriteState(2, "EndPackedMessage");
			int start = GetWriteStart();
			PopWrite();
			InsertLength(start, (_message._a7F() - start));
			SetWriteState(0);
		}

		/// <summary>
		/// Only valid between fields (state 0). The number waits in _fieldNumber until a value
		/// writer emits the tag.
		/// </summary>
		public void WriteFieldNumber(int fieldNumber) {
			CheckWriteState(0, "WriteFieldNumber");
			_fieldNumber = fieldNumber;
			SetWriteState(1);
		}

		/// <summary>
		/// In a packed frame only the varint is written; otherwise the tag, then the value, and the
		/// frame returns to state 0.
		/// </summary>
		public void WriteBool(Boolean value) {
			int bit = (value ? 1 : 0);
			if (GetWriteState() == 2) {
				WriteVarint(_message, (long)bit);
			}
			else {
				CheckWriteState(1, "WriteBool");
				WriteTag(_message, 0);
				WriteVarint(_message, (long)bit);
				SetWriteState(0);
			}
		}

		/// <summary>
		/// Writes the tag, a varint length, then the raw bytes; the state check rejects a packed
		/// frame.
		/// </summary>
		public void WriteBytes(byte[] value) {
			CheckWriteState(1, "WriteBytes");
			WriteTag(_message, 2);
			WriteVarint(_message, value.Length);
			_message._j6j(value);
			SetWriteState(0);
		}

		/// <summary>
		/// Takes the value as text, parsed by WriteDoubleValue, and writes eight little-endian
		/// bytes under wire type 1.
		/// </summary>
		public void WriteDouble(string value) {
			if (GetWriteState() == 2) {
				WriteDoubleValue(_message, value);
				return;
			}
			CheckWriteState(1, "WriteDouble");
			WriteTag(_message, 1);
			WriteDoubleValue(_message, value);
			SetWriteState(0);
		}

		/// <summary>
		/// Takes the value as text and writes four little-endian bytes under wire type 5.
		/// </summary>
		public void WriteFloat(string value) {
			if (GetWriteState() == 2) {
				WriteFloatValue(_message, value);
				return;
			}
			CheckWriteState(1, "WriteFloat");
			WriteTag(_message, 5);
			WriteFloatValue(_message, value);
			SetWriteState(0);
		}

		/// <summary>
		/// A negative value is sign-extended to long, so it takes ten bytes, which ReadInt32
		/// truncates back.
		/// </summary>
		public void WriteInt32(int value) {
			if (GetWriteState() == 2) {
				WriteVarint(_message, (long)value);
			}
			else {
				CheckWriteState(1, "WriteInt32");
				WriteTag(_message, 0);
				WriteVarint(_message, (long)value);
				SetWriteState(0);
			}
		}

		public void WriteInt64(long value) {
			if (GetWriteState() == 2) {
				WriteVarint(_message, value);
				return;
			}
			CheckWriteState(1, "WriteInt64");
			WriteTag(_message, 0);
			WriteVarint(_message, value);
			SetWriteState(0);
		}

		/// <summary>
		/// ZigZag encoding, (n &gt;&gt; 31) ^ (n &lt;&lt; 1), widened through uint so the result
		/// stays a 32-bit unsigned value. -1 becomes 1 and 1 becomes 2; Int32.MinValue becomes
		/// 4294967295, written in five bytes.
		/// </summary>
		public void WriteSint32(int value) {
			int packed;
			if (GetWriteState() == 2) {
				packed = (int)value;
				WriteVarint(_message, (long)(uint)(packed >> 31 ^ packed << 1));
			}
			else {
				CheckWriteState(1, "WriteSint32");
				WriteTag(_message, 0);
				int single = (int)value;
				WriteVarint(_message, (long)(uint)(single >> 31 ^ single << 1));
				SetWriteState(0);
			}
		}

		/// <summary>
		/// 64-bit ZigZag encoding: -2 becomes 3 and 2 becomes 4.
		/// </summary>
		public void WriteSint64(long value) {
			long packed;
			if (GetWriteState() == 2) {
				packed = value;
				WriteVarint(_message, packed >> 63 ^ packed << 1);
				return;
			}
			CheckWriteState(1, "WriteSint64");
			WriteTag(_message, 0);
			long single = value;
			WriteVarint(_message, single >> 63 ^ single << 1);
			SetWriteState(0);
		}

		/// <summary>
		/// Four bytes, least significant first, so 1 is written as 01 00 00 00.
		/// </summary>
		public void WriteFixed32(int value) {
			int single;
			int packed;
			if (GetWriteState() == 2) {
				packed = value;
				_message._dmE((byte)(packed & 255));
				_message._dmE((byte)((packed >> 8) & 255));
				_message._dmE((byte)((packed >> 16) & 255));
				_message._dmE((byte)((packed >> 24) & 255));
			}
			else {
				CheckWriteState(1, "WriteFixed32");
				WriteTag(_message, 5);
				single = (int)value;
				_message._dmE((byte)(single & 255));
				_message._dmE((byte)((single >> 8) & 255));
				_message._dmE((byte)((single >> 16) & 255));
				_message._dmE((byte)((single >> 24) & 255));
				SetWriteState(0);
			}
		}

		/// <summary>
		/// Eight bytes, least significant first, under wire type 1 unless the frame is packed.
		/// </summary>
		public void WriteFixed64(long value) {
			long single;
			long packed;
			if (GetWriteState() == 2) {
				packed = (long)value;
				_message._dmE((byte)((long)(packed & 255L)));
				_message._dmE((byte)((long)((packed >> 8) & 255L)));
				_message._dmE((byte)((long)((packed >> 16) & 255L)));
				_message._dmE((byte)((long)((packed >> 24) & 255L)));
				_message._dmE((byte)((long)((packed >> 32) & 255L)));
				_message._dmE((byte)((long)((packed >> 40) & 255L)));
				_message._dmE((byte)((long)((packed >> 48) & 255L)));
				_message._dmE((byte)((long)((packed >> 56) & 255L)));
			}
			else {
				CheckWriteState(1, "WriteFixed64");
				WriteTag(_message, 1);
				single = (long)value;
				_message._dmE((byte)((long)(single & 255L)));
				_message._dmE((byte)((long)((single >> 8) & 255L)));
				_message._dmE((byte)((long)((single >> 16) & 255L)));
				_message._dmE((byte)((long)((single >> 24) & 255L)));
				_message._dmE((byte)((long)((single >> 32) & 255L)));
				_message._dmE((byte)((long)((single >> 40) & 255L)));
				_message._dmE((byte)((long)((single >> 48) & 255L)));
				_message._dmE((byte)((long)((single >> 56) & 255L)));
				SetWriteState(0);
			}
		}

		/// <summary>
		/// Strings are refused inside a packed field. The length prefix comes from _wIA(value), and
		/// _SKB appends the text.
		/// </summary>
		public void WriteString(string value) {
			if (GetWriteState() == 2) {
				throw new NativeException(WriteErrorCode, "Only repeated fields of primitive numeric types can be declared \"packed\". String can not be \"packed\"");
			}
			CheckWriteState(1, "WriteString");
			WriteTag(_message, 2);
			WriteVarint(_message, (long)_wIA(value));
			_message._SKB(value);
			SetWriteState(0);
		}

		/// <summary>
		/// Tests whether a path resolves without changing the selection; any error yields false.
		/// </summary>
		public Boolean TryProbePath(string xpath) {
			try {
				return ApplyXPath(xpath, true);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Applies a path as SetXPath does, but returns false instead of throwing, keeping the
		/// previous selection on failure.
		/// </summary>
		public Boolean TrySelectPath(string xpath) {
			try {
				return ApplyXPath(xpath, false);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Captures the gRPC status and message from the matching response headers, compared by
		/// _8pC, before every header is passed on to the base.
		/// </summary>
		public override void FireHeader(string field, string value) {
			if (StringUtil._8pC(field, "grpc-status")) {
				_grpcStatus = value;
			}
			else if (StringUtil._8pC(field, "grpc-message")) {
				_grpcMessage = value;
			}
			base.FireHeader(field, value);
		}

		/// <summary>
		/// With a request line, the gRPC headers are spliced in two characters past the first match
		/// of _rxG; without one, they are put in front of the text.
		/// </summary>
		public override string BuildHeaderText(string headers, Boolean hasRequestLine) {
			string text = base.BuildHeaderText(headers, hasRequestLine);
			if (hasRequestLine) {
				int pos = text.IndexOf(_rxG, StringComparison.OrdinalIgnoreCase);
				if (pos > 0) {
					text = StringUtil._kUA(text, 0, pos + 2) +
						BuildGrpcHeaders(_timeout, _compressData) +
						StringUtil._Oob(text, pos + 2);
				}
			}
			else {
				text = BuildGrpcHeaders(_timeout, _compressData) + text;
			}
			return text;
		}

		/// <summary>
		/// Events are forwarded only when the owner implements IMessageEventListener; otherwise
		/// they are dropped.
		/// </summary>
		public override void OnLog(int level, string message, string logType) {
			if (_listener != null) {
				_listener.FireLog(level, message, logType);
			}
		}

		/// <summary>
		/// The extra argument is not passed on to the listener.
		/// </summary>
		public override void OnConnectionStatus(string eventName, int statusCode, string description, string extra) {
			if (_listener != null) {
				_listener.FireConnectionStatus(eventName, statusCode, description);
			}
		}

		public override void OnError3(int code, string description) {
			if (_listener != null) {
				_listener.FireError(code, description);
			}
		}

		/// <summary>
		/// After each chunk, checks whether the accumulated response body holds a complete frame,
		/// using the big-endian length after the flag byte. Example: a body starting 00 00 00 00 03
		/// needs 8 bytes. The frame is then unframed into _message, the rest is kept as the
		/// response body, the reader is reset and the listener is told the flag and length. At most
		/// one frame is taken per call.
		/// </summary>
		public override void FireTransfer(int direction, long transferred, int percent, byte[] data) {
			base.FireTransfer(direction, transferred, percent, data);
			if (GetResponseBody().Length >= 5) {
				Boolean compressed = GetResponseBody()[0] != 0;
				int length = ((GetResponseBody()[1] & 255) << 24 | (GetResponseBody()[2] & 255) << 16 | (GetResponseBody()[3] & 255) << 8 | GetResponseBody()[4] & 255);
				if (GetResponseBody().Length >= 5 + length) {
					_message._tQC(UnframeMessage(StringUtil._cQj(GetResponseBody(), 0, 5 + length)));
					SetResponseBody(StringUtil._cQj(GetResponseBody(), 5 + length, GetResponseBody().Length - (5 + length)));
					_responseReceived = true;
					ResetReader();
					if (_listener != null) {
						_listener.FireMessageIn(compressed, length);
					}
				}
			}
		}

		/// <summary>
		/// The timeout goes out in whole seconds with the 'S' unit, so 30 gives 'grpc-timeout:
		/// 30S'; zero or less sends no timeout header. grpc-encoding is sent only when compressing,
		/// while gzip is always offered for the response and 'te: trailers' is always added.
		/// </summary>
		protected internal string BuildGrpcHeaders(int timeout, Boolean compress) {
			string text = "";
			if (timeout > 0) {
				text += "grpc-timeout: " + timeout + "S\r\n";
			}
			if (compress) {
				text += "grpc-encoding: gzip\r\n";
			}
			text += "grpc-accept-encoding: gzip\r\n";
			text += "te: trailers\r\n";
			return text;
		}


		/// <summary>
		/// Joined as ProductName/ProductVersion into the User-Agent whenever ResetRedirect runs.
		/// </summary>
		public static string ProductVersion = "26.0";
		public static string ProductName = "grpc-net";
	}
}

using System;

namespace CertificateTools {
	class WebSocketFrame : CloneableBase {
		public const int ErrorFrameTooLarge = 4000;
		public const int ErrorUnexpectedEnd = 4001;
		public const int ErrorInvalidOpcode = 4002;
		public const int ErrorInvalidPacket = 4003;
		
		public const int ReadHeader = 0;
		public const int ReadLength = 1;
		public const int ReadExtendedLength = 2;
		public const int ReadMask = 3;
		public const int ProtocolHixie = 0x0;
		public const int ProtocolVersion4 = 0x4;
		public const int ProtocolVersion13 = 0xD;
	
		public const int OpcodeContinuation = 0x0;
		public const int OpcodeText = 0x1;
		public const int OpcodeBinary = 0x2;
		public const int OpcodeClose = 0x8;
		public const int OpcodePing = 0x9;
		public const int OpcodePong = 0xA;
		
		public const int ParseModeNone = 0;
		public const int ParseModeSingle = 1;
		public const int ParseModeMulti = 2;
	
		public const int HttpSwitchingProtocols = 101;
		public const int HttpBadRequest = 400;
		public const int HttpMethodNotAllowed = 405;
	
		public const int NoValue = -1;
		public const int CloseNormal = 1000;
		public const int CloseGoingAway = 1001;
		public const int CloseProtocolError = 1002;
		public const int CloseUnsupportedData = 1003;
		public const int CloseNoStatusReceived = 1005;
		public const int CloseAbnormal = 1006;
		public const int CloseInvalidPayload = 1007;
		public const int ClosePolicyViolation = 1008;
		public const int CloseMessageTooBig = 1009;
		public const int CloseMandatoryExtension = 1010;
		public const int CloseInternalServerError = 1011;
		public const int CloseTlsHandshakeError = 1015;
	
		public const string WebSocketGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
		
		public const int DefaultBufferSize = 131072;
		
		public const int FrameTextFlag = 1;
		public const int FrameBinaryFlag = 2;
		public const int FramePingFlag = 4;
		public const int FrameCloseFlag = 5;
	
		private const int StateHeader = 0;
		private const int StateLength = 1;
		private const int StateExtendedLength = 2;
		private const int StateMask = 3;
		private const int StatePayload = 4;
		private const int StateFragments = 5;
		private const int StateComplete = 6;
	
		private int _state;
		private bool _final;
		private bool _rsv1;
		private bool _rsv2;
		private bool _rsv3;
		private int _opcode;
		private bool _masked;
		private long _payloadLength;
		private byte[] _mask = BufferDefaults.EmptyBytes;
		private byte[] _payload = BufferDefaults.EmptyBytes;
		private Asn1Support.ObjectList _subFrames = new Asn1Support.ObjectList();
		private int _protocol = ProtocolVersion13;
	
		public WebSocketFrame() {
		}
	
		public WebSocketFrame(int protocol, int opcode, bool masked, byte[] data, int offset, int length, int maxFrameSize) {
			_protocol = protocol;
			_opcode = opcode;
			if (_protocol == ProtocolHixie) {
				_payload = StringUtil.CopyBytes(data, offset, length);
				return;
			}
			int size = maxFrameSize > 0 ? System.Math.Min(length, maxFrameSize) : length;
			_payload = StringUtil.CopyBytes(data, offset, size);
			_payloadLength = size;
			offset += size;
			length -= size;
			_masked = masked;
			if (_masked) {
				_mask = CryptoFacade.GetRandomBytes(4);
			}
			if (_opcode != OpcodeContinuation) {
				_final = length <= 0;
				WebSocketFrame frame = null;
				while (length > 0) {
					size = maxFrameSize > 0 ? System.Math.Min(length, maxFrameSize) : length;
					frame = new WebSocketFrame(_protocol, OpcodeContinuation, _masked, data, offset, size, maxFrameSize);
					_subFrames.Add(frame);
					offset += size;
					length -= size;
				}
				if (frame != null) {
					frame._final = true;
				}
			}
		}
	
		public void Reset() {
			_state = StateHeader;
			_final = false;
			_rsv1 = false;
			_rsv2 = false;
			_rsv3 = false;
			_opcode = 0;
			_masked = false;
			_payloadLength = 0;
			_mask = BufferDefaults.EmptyBytes;
			_payload = BufferDefaults.EmptyBytes;
			_subFrames.Clear();
		}
	
		public void ResetPayload() {
			_payload = BufferDefaults.EmptyBytes;
			if (GetSubFrameCount() > 0) {
				GetSubFrame(GetSubFrameCount() - 1).ResetPayload();
			}
		}
	
		public void SetFinal(bool value) {
			if (_subFrames.Count > 0) {
				((WebSocketFrame) _subFrames[_subFrames.Count - 1])._final = value;
				return;
			}
			_final = value;
		}
	
		public bool HasPendingData() {
			if (IsComplete()) {
				return true;
			}
			if (_state == StateFragments) {
				if (_payload != null && _payload.Length != 0) {
					return true;
				}
				if (GetSubFrameCount() > 0) {
					return GetSubFrame(GetSubFrameCount() - 1).HasPendingData();
				}
			}
			return false;
		}
	
		public bool IsComplete() {
			return _state == StateComplete;
		}
	
		public bool IsRsv1() {
			return _rsv1;
		}
	
		public void SetRsv1(bool value) {
			_rsv1 = value;
		}
	
		public String GetPayloadText() {
			return StringUtil.BytesToString(GetFullPayload());
		}
	
		public int GetOpcode() {
			return _opcode;
		}
	
		public int GetSubFrameCount() {
			return _subFrames.Count;
		}
	
		public WebSocketFrame GetSubFrame(int index) {
			return (WebSocketFrame) _subFrames[index];
		}
	
		public void SetProtocolVersion(int version) {
			_protocol = version;
		}
	
		public byte[] GetFullPayload() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.Append(_payload);
			for (int i = 0; i < _subFrames.Count; i++) {
				buffer.Append(((WebSocketFrame) _subFrames[i]).GetFullPayload());
			}
			return buffer.ToArray();
		}
	
		public byte[] GetLastFrameData() {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.Append(_payload);
			if (GetSubFrameCount() > 0) {
				buffer.Append(GetSubFrame(GetSubFrameCount() - 1).GetFullPayload());
			}
			return buffer.ToArray();
		}
	
		private byte[] ToHixieBytes() {
			if (_opcode == OpcodeClose) {
				return new byte[] {(byte) 255, (byte) 0};
			}
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.AppendByte(0);
			buffer.Append(_payload);
			buffer.AppendByte(255);
			return buffer.ToArray();
		}
	
		public byte[] ToBytes() {
			if (_protocol == ProtocolHixie) {
				return ToHixieBytes();
			}
			ByteBuffer2 buffer = new ByteBuffer2();
			byte args = (byte) 0x00;
			if (_final) {
				args |= (byte) 128;
			}
			if (_rsv1) {
				args |= (byte) 64;
			}
			if (_rsv2) {
				args |= (byte) 32;
			}
			if (_rsv3) {
				args |= (byte) 16;
			}
			args = (byte) (args | (_opcode & 0xF));
			buffer.AppendByte(args);
			args = (byte) 0x00;
			byte[] extended = null;
			if (_masked) {
				args |= (byte) 128;
			}
			if (_payloadLength > 65535L) {
				args |= (byte) 127;
				extended = new byte[8];
				WriteBigEndian(_payloadLength, extended, 0, 8);
			}
			else if (_payloadLength >= 126L) {
				args |= (byte) 126;
				extended = new byte[2];
				WriteBigEndian(_payloadLength, extended, 0, 2);
			}
			else {
				args = (byte) ((byte) (args | (_payloadLength & 127L)));
			}
			buffer.AppendByte(args);
			if (extended != null) {
				buffer.Append(extended);
			}
			if (_masked) {
				buffer.Append(_mask);
				for (int i = 0; i < _payload.Length; i++) {
					_payload[i] ^= _mask[i%4];
				}
			}
			buffer.Append(_payload);
			return buffer.ToArray();
		}
	
		private int ParseHixie(byte[] data, int offset) {
			byte b;
			if (_state == StateHeader) {
				if ((data.Length - offset) < 1) {
					return offset;
				}
				b = data[offset++];
				_final = !IsBitSet(b, 7);
				if ((_final && b != 0) || (!_final && b != 255)) {
					throw new NativeException(ErrorInvalidPacket, "Invalid data packet.");
				}
				_opcode = ReadLength;
				_masked = false;
				_state = _final ? StatePayload : StateExtendedLength;
			}
			if (_state == StateExtendedLength) {
				if ((data.Length - offset) < 1) {
					return offset;
				}
				b = data[offset++];
				_payloadLength = 0L;
				if (b != 0) {
					int pos = offset;
					do {
						_payloadLength = ((_payloadLength*128L) + (b & 127));
						if (_payloadLength > int.MaxValue) {
							throw new NativeException(ErrorFrameTooLarge, "Frame too large.");
						}
						if (!IsBitSet(b, 7)) {
							break;
						}
						if (pos < data.Length) {
							b = data[pos++];
						}
						else {
							return offset - 1;
						}
					} while (true);
					offset = pos;
				}
				_state = _payloadLength > 0 ? StatePayload : StateComplete;
			}
			if (_state == StatePayload) {
				if (_payloadLength> 0) {
					if ((data.Length - offset) < _payloadLength) {
						return offset;
					}
					_payload = StringUtil.CopyBytes(data, offset, (int)_payloadLength);
					offset += (int) _payloadLength;
					_state = StateComplete;
				}
				else {
					ByteBuffer2 buffer = new ByteBuffer2();
					buffer.Append(_payload);
					while (offset < data.Length && _state == StatePayload) {
						if ((data[offset] & 255) != 255) {
							buffer.AppendByte(data[offset]);
						}
						else {
							_state = StateComplete;
						}
						offset++;
					}
					_payload = buffer.ToArray();
					_payloadLength = buffer.GetLength();
				}
			}
			return offset;
		}
	
		public int Parse(byte[] data, int offset) {
			if (data == null || data.Length == 0) {
				return 0;
			}
			if (_protocol == ProtocolHixie) {
				return ParseHixie(data, offset);
			}
			byte b;
			if (_state == StateHeader) {
				if ((data.Length - offset) < 1) {
					return offset;
				}
				b = data[offset++];
				_final = IsBitSet(b, 7);
				_rsv1 = IsBitSet(b, 6);
				_rsv2 = IsBitSet(b, 5);
				_rsv3 = IsBitSet(b, 4);
				_opcode = (b & 0xF);
				_state = StateLength;
			}
			if (_state == StateLength) {
				if ((data.Length - offset) < 1) {
					return offset;
				}
				b = data[offset++];
				_masked = IsBitSet(b, 7);
				_payloadLength = (b & 127);
				_state = StateExtendedLength;
			}
			if (_state == StateExtendedLength) {
				if (_payloadLength >= 126L) {
					int size = _payloadLength >= 127L ? 8 : 2;
					if ((data.Length - offset) < size) {
						return offset;
					}
					_payloadLength = ReadBigEndian(data, offset, size);
					if (_payloadLength < 0L || _payloadLength > int.MaxValue) {
						throw new NativeException(ErrorFrameTooLarge, "Frame too large.");
					}
					offset += size;
				}
				if (_masked) {
					_state = StateMask;
				}
				else {
					_state = StatePayload;
				}
			}
			if (_state == StateMask) {
				if ((data.Length - offset) < 4) {
					return offset;
				}
				_mask = StringUtil.CopyBytes(data, offset, 4);
				offset += 4;
				_state = StatePayload;
			}
			if (_state == StatePayload) {
				if ((data.Length - offset) < _payloadLength) {
					return offset;
				}
				_payload = StringUtil.CopyBytes(data, offset, (int)_payloadLength);
				offset += (int) _payloadLength;
				if (_masked) {
					for (int i = 0; i < _payload.Length; i++) {
						_payload[i] ^= _mask[i%4];
					}
				}
				if (_final || _opcode == OpcodeContinuation) {
					_state = StateComplete;
				}
				else {
					_state = StateFragments;
				}
			}
			if (_state == StateFragments) {
				WebSocketFrame frame = null;
				if (_subFrames.Count <= 0) {
					frame = new WebSocketFrame();
					_subFrames.Add(frame);
				}
				else {
					frame = (WebSocketFrame) _subFrames[_subFrames.Count - 1];
					if (frame.IsComplete()) {
						frame = new WebSocketFrame();
						_subFrames.Add(frame);
					}
				}
				offset = frame.Parse(data, offset);
				if (frame.IsComplete() && frame._final) {
					_state = StateComplete;
				}
				else {
					return offset;
				}
			}
			return offset;
		}
	
		public static String GetCloseReason(int code) {
			switch (code) {
				case CloseNormal:
					return "Normal Closure";
				case CloseGoingAway:
					return "Going Away";
				case CloseProtocolError:
					return "Protocol Error";
				case CloseUnsupportedData:
					return "Unsupported Data";
				case CloseNoStatusReceived:
					return "No Status Received";
				case CloseAbnormal:
					return "Abnormal Closure";
				case CloseInvalidPayload:
					return "Invalid Frame Payload Data";
				case ClosePolicyViolation:
					return "Policy Violation";
				case CloseMessageTooBig:
					return "Message Too Big";
				case CloseMandatoryExtension:
					return "Mandatory Extension Missing";
				case CloseInternalServerError:
					return "Internal Server Error";
				case CloseTlsHandshakeError:
					return "TLS Handshake Error";
				default:
					return "";
			}
		}
	
		public static WebSocketFrame CreateCloseFrame(int protocol, int code, String reason, bool masked) {
			ByteBuffer2 buffer = new ByteBuffer2();
			byte[] codeBytes = new byte[2];
			WriteBigEndian(code, codeBytes, 0, codeBytes.Length);
			buffer.Append(codeBytes);
			buffer.Append(StringUtil.StringToBytes(reason));
			return new WebSocketFrame(protocol, OpcodeClose, masked, buffer.ToArray(), 0, buffer.GetLength(), -1);
		}
	
		public static void WriteBigEndian(long value, byte[] buffer, int offset, int length) {
			StringUtil.WriteBigEndian(value, buffer, offset, length);
		}
	
		public static long ReadBigEndian(byte[] data, int offset, int length) {
			return StringUtil.ReadBigEndian(data, offset, length);
		}
	
		private static bool IsBitSet(byte value, int bit) {
			return ((value >> bit) & 1) != 0;
		}
	
		public static bool VerifyAcceptKey(byte[] data, int offset, int length) {
			byte[] bytes = StringUtil.StringToBytes(StringUtil.DecodeString(data, offset, length));
			return ByteBuffer2.RangeEquals(data, offset, bytes, 0, length);
		}
	}
}

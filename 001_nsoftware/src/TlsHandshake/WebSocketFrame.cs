using System;
using System.Net.Sockets;
using Buffers;


namespace TlsHandshake
{
	#region WebSocketFrame
	/// <summary>
	/// A WebSocket protocol message.
	/// </summary>
	internal class WebSocketFrame : CloneableBase
	{

		// Application-defined close codes
		public const int CustomCloseFirst = 4000;
		public const int CustomCloseSecond = 4001;
		public const int CustomCloseThird = 4002;
		public const int InvalidDataCode = 4003;

		// Frame types
		public const int ContinuationFrame = 0;
		public const int TextFrame = 1;

		// Parse states
		private const int StateStart = 0;         // parsing first byte
		private const int StateSecondByte = 1;    // parsing second byte
		private const int StateLength = 2;        // parsing length
		private const int StateMask = 3;          // parsing mask
		private const int StatePayload = 4;       // parsing data
		private const int StateInner = 5;         // parsing inner message
		private const int StateComplete = 6;      // complete

		public const int BinaryFrame = 2;
		public const int ReservedFrame = 3;

		// Protocol versions
		public const int Draft00Version = 0;
		public const int Version04 = 4;
		public const int Version13 = 13;

		// Protocol opcodes
		public const int ContinuationOpcode = 0;
		public const int TextOpcode = 1;
		public const int BinaryOpcode = 2;
		public const int CloseOpcode = 8;
		public const int PingOpcode = 9;
		public const int PongOpcode = 10;

		// Modes
		public const int ModeNone = 0;
		public const int ModeShort = 1;
		public const int ModeLong = 2;

		// HTTP status codes used in the handshake
		public const int SwitchingProtocolsCode = 101;
		public const int BadRequestCode = 400;
		public const int MethodNotAllowedCode = 405;

		/// <summary>
		/// No limit on the fragment size.
		/// </summary>
		public const int NoChunkLimit = -1;


		// WebSocket close status codes
		/// <summary>
		/// Normal transaction termination
		/// </summary>
		public const int NormalClosure = 1000;
		/// <summary>
		/// Sometimes called a "going away", this happens if a browser terminates a connection when a user closes or leaves the page.
		/// </summary>
		public const int GoingAwayClose = 1001;
		/// <summary>
		/// Signifies that an endpoint is terminating the connection due to a protocol error.
		/// </summary>
		public const int ProtocolErrorClose = 1002;
		/// <summary>
		/// Signifies that an endpoint is terminating the connection because it received data it cannot accept (e.g. if 
		/// a text-only endpoint received binary data).
		/// </summary>
		public const int UnsupportedDataClose = 1003;
		/// <summary>
		/// No status was actually present.
		/// </summary>
		public const int NoStatusReceivedClose = 1005;
		/// <summary>
		/// An abnormal closure without a code being applied, for instance through a loss of network connectivity.
		/// </summary>
		public const int AbnormalClosure = 1006;
		/// <summary>
		/// Signifies that an endpoint is terminating the connection because it received data of a format inconsistent
		/// with the message (e.g. if non-UTF-8 data was received within a text message).
		/// </summary>
		public const int InvalidPayloadClose = 1007;
		/// <summary>
		/// Signifies that an endpoint is terminating the connection because it received a message that violates its 
		/// policy.
		/// </summary>
		public const int PolicyViolationClose = 1008;
		/// <summary>
		/// Signifies that an endpoint is terminating the connection because it received a message too big for it to process.
		/// </summary>
		public const int MessageTooBigClose = 1009;
		/// <summary>
		/// Signifies that an extension requested by the server has not been negotiated by the client.
		/// </summary>
		public const int MandatoryExtensionClose = 1010;
		/// <summary>
		/// A server error caused the connection to be closed.
		/// </summary>
		public const int InternalServerErrorClose = 1011;
		/// <summary>
		/// TLS Handshake Error.
		/// </summary>
		public const int TlsHandshakeErrorClose = 1015;

		/// <summary>
		/// GUID used in the websockets key challenge/response.
		/// </summary>
		public const string AcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";


		// Local Data Members
		private int _state;  // parse state
		private bool _fin;
		private bool _rsv1;
		private bool _rsv2;
		private bool _rsv3;
		private int _opcode;
		private bool _masked;
		private long _payloadLength;
		private byte[] _mask = EmptyArrays._1DH;
		private byte[] _payload = EmptyArrays._1DH;
		private ObjectList _fragments = new ObjectList();  // nested messages

		private int _version = Version13;


		public const int DefaultBufferSize = 128 * 1024;

		public const int LengthOneByte = 1;

		public const int LengthTwoBytes = 2;

		public const int LengthFourBytes = 4;

		public const int LengthFiveBytes = 5;




		// Low methods

		// Creates a V13+ websocket message
		public WebSocketFrame()
		{
		}  // for parsing

		// Creates a websocket message
		public WebSocketFrame( int version, int opcode, bool masked, byte[] value, int offset, int count, int maxFragmentSize )
		{
			_version = version;

			_opcode = opcode;
			// The legacy format has no opcode bits, lengths, masks or fragments, so only the raw
			// payload is kept.
			if( _version == Draft00Version )
			{
				_payload = ByteArrayUtil._1gA( value, offset, count );
				return;
			}

			// With a limit of 10 and 25 bytes, this frame keeps 10 bytes and two continuations
			// carry 10 and 5; zero or a negative limit such as NoChunkLimit keeps everything in
			// one frame.
			int len = maxFragmentSize > 0 ? Math.Min( count, maxFragmentSize ) : count;
			_payload = ByteArrayUtil._1gA( value, offset, len );
			_payloadLength = len;
			offset += len;
			count -= len;
			_masked = masked;
			if( _masked )
				_mask = HmacFactory._RqF( 4 );  // create a random mask

			// Only the first frame owns the chain of continuation frames. Each continuation is
			// built with ContinuationOpcode, so the recursive constructor call stops here and
			// never nests fragments inside fragments.
			if( _opcode != ContinuationOpcode )  // fragments are not fragmented again
			{
				// FIN is set on this frame only when nothing is left over; otherwise the final
				// continuation receives it below.
				_fin = count <= 0;
				WebSocketFrame last = null;  // last fragment
				while( count > 0 )
				{
					len = maxFragmentSize > 0 ? Math.Min( count, maxFragmentSize ) : count;
					last = new WebSocketFrame( _version, ContinuationOpcode, _masked, value, offset, len, maxFragmentSize );
					_fragments.Add( last );

					offset += len;
					count -= len;
				}
				if( last != null )
					last._fin = true;  // mark last fragment as final
			}
		}

		public void Reset()
		{
			// Reset returns the frame to a fresh parse state so it can be reused; _version is
			// deliberately left as it was.
			_state = StateStart;
			_fin = false;
			_rsv1 = false;
			_rsv2 = false;
			_rsv3 = false;
			_opcode = ContinuationOpcode;
			_masked = false;
			_payloadLength = 0;
			_mask = EmptyArrays._1DH;
			_payload = EmptyArrays._1DH;
			_fragments.Clear();
		}

		// Removes the data payload from a websockets message
		public void ClearPayloadChain()
		{
			_payload = EmptyArrays._1DH;

			int numInnerMessages = GetFragmentCount();
			if( numInnerMessages > 0 )
				GetFragment( numInnerMessages - 1 ).ClearPayloadChain();
		}

		public void SetFin( bool value )
		{
			// Once fragments exist, FIN belongs on the last one, not on the first frame.
			if( _fragments.Count > 0 )
				( ( WebSocketFrame )_fragments[ _fragments.Count - 1 ] )._fin = value;
			else
				_fin = value;
		}

		public bool HasFullPayload()
		{
			if( IsComplete() )
				return true;
			// check if last inner message has data
			if( _state == StateInner )
			{
				// While fragments are still arriving, a non-empty first payload or a fully
				// received latest fragment already counts as deliverable data.
				if( _payload != null && _payload.Length != 0 )
					return true;
				if( GetFragmentCount() > 0 )
					return GetFragment( GetFragmentCount() - 1 ).HasFullPayload();

			}
			return false;
		}

		public bool IsComplete()
		{
			return _state == StateComplete;
		}

		public bool GetRsv1()
		{
			return _rsv1;
		}

		public void SetRsv1( bool value )
		{
			_rsv1 = value;
		}

		public string GetPayloadString()
		{
			return ByteArrayUtil._mW( GetFullPayload() );
		}

		public int GetOpcode()
		{
			return _opcode;
		}

		public int GetFragmentCount()
		{
			return _fragments.Count;
		}

		public WebSocketFrame GetFragment( int innerMessageIndex )
		{
			return ( WebSocketFrame )_fragments[ innerMessageIndex ];
		}

		public void SetVersion( int version )
		{
			_version = version;
		}

		// payload of this message and all inner messages
		public byte[] GetFullPayload()
		{
			ByteBuffer ms = new ByteBuffer();
			ms._HLg( _payload );
			for( int i = 0; i < _fragments.Count; i++ )
				ms._HLg( ( ( WebSocketFrame )_fragments[ i ] ).GetFullPayload() );

			return ms._kZe();
		}

		// payload of this message and the last inner message
		public byte[] GetLastFragmentPayload()
		{
			ByteBuffer ms = new ByteBuffer();
			ms._HLg( _payload );
			if( GetFragmentCount() > 0 )
				ms._HLg( GetFragment( GetFragmentCount() - 1 ).GetFullPayload() );

			return ms._kZe();
		}

		private byte[] ToDraft00Bytes()
		{
			ByteBuffer ms = new ByteBuffer();

			byte[] errorCode;
			// A legacy close is the fixed pair 0xff 0x00, and any payload is dropped.
			if( _opcode == CloseOpcode )
				errorCode = new byte[] { 0xff, 0x00 };
			else
			// wrap the payload in a delimited frame
			{
				ms._M5b( 0x00 );  // frame start
				ms._HLg( _payload );
				ms._M5b( 0xff );  // frame terminator
				errorCode = ms._kZe();
			}
			return errorCode;
		}


		// serializes the current message
		public byte[] ToFrameBytes()
		{
			if( _version == Draft00Version )
				return ToDraft00Bytes();

			ByteBuffer ms = new ByteBuffer();

			byte header = 0x00;  // V13 byte 0 of frame
			if( _fin )
				header |= 0x80;  // FIN
			if( _rsv1 )
				header |= 0x40;  // RSV1
			if( _rsv2 )
				header |= 0x20;  // RSV2
			if( _rsv3 )
				header |= 0x10;  // RSV3

			header |= (byte)( _opcode & 0x0F );

			ms._M5b( header );
			header = 0;

			byte[] extraBytes = null;
			// byte 1 of v13 frame
			if( _masked )
				header |= 0x80;  // mask bit
			// Length encoding follows the current wire format: up to 125 fits in the 7-bit field,
			// 126 to 65535 sets 0x7e plus a two-byte length, anything larger sets 0x7f plus an
			// eight-byte length. For example, 300 bytes gives 0x7e followed by 0x01 0x2C.
			if( _payloadLength > 65535 )
			{
				header |= 0x7f;
				extraBytes = new byte[ 8 ];
				WriteBigEndianLong( _payloadLength, extraBytes, 0, 8 );
			}
			else if( _payloadLength >= 126 )
			{
				header |= 0x7e;
				extraBytes = new byte[ 2 ];
				WriteBigEndianLong( _payloadLength, extraBytes, 0, 2 );
			}
			else
				header |= (byte)( _payloadLength & 0x7f );
			ms._M5b( header );

			if( extraBytes != null )
				ms._HLg( extraBytes );


			if( _masked )
			{
				ms._HLg( _mask );
				// Masking XORs _payload in place, so a masked frame must be serialized only once;
				// a second call would unmask the stored payload and send plain bytes under the
				// mask bit.
				for( int i = 0; i < _payload.Length; i++ )
					_payload[ i ] ^= _mask[ i % 4 ];
			}

			ms._HLg( _payload );

			return ms._kZe();
		}

		// returns end index
		private int ParseDraft00( byte[] buffer, int startIndex )
		{
			byte value;
			if( _state == StateStart )
			{
				if( buffer.Length - startIndex < 1 )
					return startIndex;
				value = buffer[ startIndex++ ];
				_fin = !IsBitSet( value, 7 );
				// A legacy text frame must start with 0x00 and a length-prefixed frame with 0xff;
				// any other first byte is rejected.
				if( _fin && value != 0x00 || !_fin && value != 0xff )
					throw new HandshakeException( InvalidDataCode, "Invalid data packet." );
				_opcode = TextOpcode;
				_masked = false;
				_state = _fin ? StatePayload : StateLength;
			}

			if( _state == StateLength )
			{
				if( buffer.Length - startIndex < 1 )
					return startIndex;
				value = buffer[ startIndex++ ];  // length can be 0
				_payloadLength = 0;
				if( value != 0x00 )
				{
					int i = startIndex;
					do
					{
						// Each length byte contributes seven bits, most significant first, while
						// its high bit marks that more bytes follow. For example, 0x81 0x00 gives
						// 128.
						_payloadLength = _payloadLength * 128 + ( value & 0x7f );  // shift by 7
						if( _payloadLength > int.MaxValue )
							throw new HandshakeException( MessageTooBigClose, "Invalid data packet." );
						if( !IsBitSet( value, 7 ) )
							break;
						// If the length bytes run out, parsing returns the index of the first
						// length byte so the whole length is read again on the next call.
						if( i < buffer.Length )
							value = buffer[ i++ ];
						else
							return startIndex - 1;
					} while( true );
					startIndex = i;
				}
				_state = _payloadLength > 0 ? StatePayload : StateComplete;
			}

			// without a length the payload is delimited, must read until we find terminator
			if( _state == StatePayload )
			{
				if( _payloadLength > 0 )
				{
					if( buffer.Length - startIndex < _payloadLength )
						return startIndex;
					_payload = ByteArrayUtil._1gA( buffer, startIndex, (int)_payloadLength );
					startIndex += (int)_payloadLength;
					_state = StateComplete;  // done
				}
				else
				{
					ByteBuffer ms = new ByteBuffer();
					ms._HLg( _payload );  // add in those bytes we already read

					// A delimited payload is collected up to the 0xff terminator, which is
					// consumed but not stored. Bytes read on an earlier call are kept in _payload,
					// so parsing can continue across calls.
					for( ; startIndex < buffer.Length && _state == StatePayload; startIndex++ )
						if( ( buffer[ startIndex ] & 0xff ) != 0xff )
							ms._M5b( buffer[ startIndex ] );
						else
							_state = StateComplete;  // hit terminator, we're done, nothing more to load

					_payload = ms._kZe();
					_payloadLength = ms._rlg();
				}
			}
			return startIndex;
		}

		// main parse function.  Returns index after last parsed byte
		public int ParseFrame( byte[] buffer, int startIndex )
		{
			// An empty or null buffer reports index 0 whatever startIndex was.
			if( buffer == null || buffer.Length == 0 )
				return 0;
			if( _version == Draft00Version )
				return ParseDraft00( buffer, startIndex );

			byte value;
			if( _state == StateStart )
			{
				if( buffer.Length - startIndex < 1 )
					return startIndex;
				value = buffer[ startIndex++ ];

				_fin = IsBitSet( value, 7 );
				_rsv1 = IsBitSet( value, 6 );
				_rsv2 = IsBitSet( value, 5 );
				_rsv3 = IsBitSet( value, 4 );

				_opcode = ( value & 0x0F );

				_state = StateSecondByte;
			}
			if( _state == StateSecondByte )
			{
				if( buffer.Length - startIndex < 1 )
					return startIndex;
				value = buffer[ startIndex++ ];

				_masked = IsBitSet( value, 7 );

				_payloadLength = value & 0x7f;

				_state = StateLength;
			}
			if( _state == StateLength )
			{
				if( _payloadLength >= 126 )
				{
					// 126 means a two-byte extended length and 127 means an eight-byte one; the
					// 7-bit value read earlier is replaced.
					int extraBytes = _payloadLength >= 127 ? 8 : 2;
					if( buffer.Length - startIndex < extraBytes )
						return startIndex;
					_payloadLength = ReadBigEndianLong( buffer, startIndex, extraBytes );
					// An eight-byte length with the top bit set reads back as negative, which is a
					// protocol error; lengths above int.MaxValue are refused because the payload
					// is copied into a single array.
					if( _payloadLength < 0 )
						throw new HandshakeException( ProtocolErrorClose, "Invalid data packet." );
					if( _payloadLength > int.MaxValue )
						throw new HandshakeException( MessageTooBigClose, "Invalid data packet." );
					startIndex += extraBytes;
				}
				if( _masked )
					_state = StateMask;
				else
					_state = StatePayload;
			}
			if( _state == StateMask )
			{
				if( buffer.Length - startIndex < 4 )
					return startIndex;
				_mask = ByteArrayUtil._1gA( buffer, startIndex, 4 );
				startIndex += 4;
				_state = StatePayload;
			}
			if( _state == StatePayload )
			{
				// Returning before any bytes are consumed leaves the state unchanged, so a later
				// call with a larger buffer starting at the same index resumes parsing here.
				if( buffer.Length - startIndex < _payloadLength )
					return startIndex;
				_payload = ByteArrayUtil._1gA( buffer, startIndex, (int)_payloadLength );
				startIndex += (int)_payloadLength;
				if( _masked )
					for( int i = 0; i < _payload.Length; i++ )
						_payload[ i ] ^= _mask[ i % 4 ];
				// A continuation frame is complete once its own payload is read, because its
				// parent tracks FIN; a non-final first frame moves on to collect children.
				if( _fin || _opcode == ContinuationOpcode )
					_state = StateComplete;
				else
					_state = StateInner;
			}

			// Fragments are parsed into child frames. A new child is added only after the previous
			// one is complete, so a child that ran out of bytes resumes where it stopped on the
			// next call.
			if( _state == StateInner )  // inner message parsing part
			{
				WebSocketFrame message = null;
				if( _fragments.Count <= 0 )
				{
					message = new WebSocketFrame();  // empty
					_fragments.Add( message );  // empty first message - gets filled up in next step
				}
				else
				{
					message = ( WebSocketFrame )_fragments[ _fragments.Count - 1 ];
					if( message.IsComplete() )
					{
						message = new WebSocketFrame();  // empty
						_fragments.Add( message );  // add the empty inner message for parsing
					}
				}

				startIndex = message.ParseFrame( buffer, startIndex );
				// The outer frame completes only when a child carrying FIN has completed; a
				// complete child without FIN leaves this frame waiting for further continuations.
				if( message.IsComplete() && message._fin )
					_state = StateComplete;
				else
					return startIndex;  // need more data
			}

			return startIndex;
		}

		// static WebSocketClient and ServerWebSocket functions
		public static string CloseStatusDescription( int statusCode )
		{
			switch( statusCode )
			{
				case NormalClosure:
					return "Normal Closure";
				case GoingAwayClose:
					return "Going Away";
				case ProtocolErrorClose:
					return "Protocol Error";
				case UnsupportedDataClose:
					return "Unsupported Data";
				case NoStatusReceivedClose:
					return "No Status Received";
				case AbnormalClosure:
					return "Abnormal Closure";
				case InvalidPayloadClose:
					return "Invalid Frame Payload Data";
				case PolicyViolationClose:
					return "Policy Violation";
				case MessageTooBigClose:
					return "Message Too Big";
				case MandatoryExtensionClose:
					return "Mandatory Extension Missing";
				case InternalServerErrorClose:
					return "Internal Server Error";
				case TlsHandshakeErrorClose:
					return "TLS Handshake Error";
				default:
					return "";
			}
		}

		public static WebSocketFrame CreateCloseFrame( int version, int statusCode, string reason, bool includeMask )
		{
			ByteBuffer ms = new ByteBuffer();
			byte[] extraBytes = new byte[ 2 ];
			// The status code takes the first two payload bytes in big-endian order, and the
			// reason text follows. For example, 1000 is written as 0x03 0xE8.
			WriteBigEndianLong( statusCode, extraBytes, 0, extraBytes.Length );
			ms._HLg( extraBytes );
			ms._HLg( ByteArrayUtil._CVF( reason ) );
			// -1 turns off the fragment limit, so a close frame is never split.
			return new WebSocketFrame( version, CloseOpcode, includeMask, ms._kZe(), 0, ms._rlg(), -1 );
		}

		public static void WriteBigEndianLong( long val, byte[] buf, int offset, int byteWidth )
		{
			ByteArrayUtil._jeA( val, buf, offset, byteWidth );
		}

		public static long ReadBigEndianLong( byte[] buf, int offset, int byteWidth )
		{
			return ByteArrayUtil._kWB( buf, offset, byteWidth );
		}

		// internal functions
		// get a bit in a byte, lowest bit index is 0
		private static bool IsBitSet( byte value, int bitIndex )
		{
			return ( value & ( 1 << bitIndex ) ) != 0;
		}

		public static bool VerifyAcceptKey( byte[] clientKeyBytes, int clientKeyOffset, int clientKeyLen )
		{
			byte[] clientAccept = ByteArrayUtil._CVF( ByteArrayUtil._sAh( clientKeyBytes, clientKeyOffset, clientKeyLen ) );
			// The derived value is compared against the same bytes that were passed in, at the
			// same offset and over the same length.
			return ByteBuffer._MBg( clientKeyBytes, clientKeyOffset, clientAccept, 0, clientKeyLen );
		}
	}
	#endregion
}

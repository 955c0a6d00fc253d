/*
 * Holds the fields of an HTTP/2 frame header and converts between those fields and bytes. ToBytes
 * writes the length, type, flags and stream id, followed by the payload, and Parse reads them back
 * in the same order. Subclasses set their payload and call these base methods.
 */
namespace TlsHandshake
{
	internal class Http2Frame
	{
		/// <summary>
		/// Frame type codes; MaxFrameType is the highest type defined here.
		/// </summary>
		public const int Data = 0x0;
		public const int Headers = 0x1;
		public const int Priority = 0x2;
		public const int RstStream = 0x3;
		public const int Settings = 0x4;
		public const int PushPromise = 0x5;
		public const int Ping = 0x6;
		public const int GoAway = 0x7;
		public const int WindowUpdate = 0x8;
		public const int Continuation = 0x9;
		public const int MaxFrameType = 0x9;
		public const int FlagPadded = 0x8;
		public const int FlagEndHeaders = 0x4;
		
		/// <summary>
		/// HTTP/2 error codes, as carried in RST_STREAM and GOAWAY frames.
		/// </summary>
		public const int NoError = 0x0;
		public const int ProtocolError = 0x1;
		public const int InternalError = 0x2;
		public const int FlowControlError = 0x3;
		public const int SettingsTimeout = 0x4;
		public const int StreamClosed = 0x5;
		public const int FrameSizeError = 0x6;
		public const int RefusedStream = 0x7;
		public const int Cancel = 0x8;
		public const int CompressionError = 0x9;
		public const int ConnectError = 0xa;
		public const int EnhanceYourCalm = 0xb;
		public const int InadequateSecurity = 0xc;
		public const int Http11Required = 0xd;
		
		/// <summary>
		/// The client connection preface, sent before the first frame.
		/// </summary>
		public const string ConnectionPreface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
		
		private int _length;
		private int _frameType;
		private int _flags;
		private int _streamId;
		private byte[] _payload;
		
		public int GetLength()
		{
			return _length;
		}
		
		public int GetFrameType()
		{
			return _frameType;
		}
		
		public int GetFlags()
		{
			return _flags;
		}
		
		public int GetStreamId()
		{
			return _streamId;
		}

		public byte[] GetPayload()
		{
			return _payload;
		}
		
		public void SetFrameType(int value)
		{
			_frameType = value;
		}
		
		public void SetFlags(int value)
		{
			_flags = value;
		}
		
		public void SetStreamId(int value)
		{
			_streamId = value;
		}
		
		public void SetPayload(byte[] value)
		{
			_payload = value;
		}
		
		public virtual byte[] ToBytes()
		{
			var writer = new HandshakeReader();
			// A zero is written first, because the length is known only after the payload is
			// added. _CfD is then given offset 0 and the payload size, or 0 when there is no
			// payload.
			writer._n7c(0);
			writer._jNF((byte)_frameType);
			writer._jNF((byte)_flags);
			writer._AEF(_streamId);
			if (_payload != null)
				writer._tWc(_payload);
			
			writer._CfD(0, _payload == null ? 0 : _payload.Length);
			
			return writer._bce();
		}
		
		public virtual void Parse(byte[] data)
		{
			var reader = new HandshakeReader(data);
			
			_length = reader._EJE();
			_frameType = reader._cSF() & 0xFF;
			_flags = reader._cSF() & 0xFF;
			_streamId = reader._XsC();
			
			// The payload is exactly the length read from the header.
			_payload = reader._RdC(_length);
		}
	}
}

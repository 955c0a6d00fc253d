/*
 * Builds and parses HTTP/2 DATA frames. It adds an optional pad-length byte and zero padding
 * around the data, and leaves the common frame header to Http2Frame.
 */
namespace TlsHandshake
{
	internal class Http2DataFrame : Http2Frame
	{
		public const int FlagEndStream = 0x1;
		public const int FlagPaddedData = 0x8;

		private int _padLength;
		private byte[] _data;
		
		public void SetPadLength(int value)
		{
			_padLength = value;
		}
		
		public void SetData(byte[] value)
		{
			_data = value;
		}
		
		public void SetDataRange(byte[] data, int offset, int count)
		{
			_data = new byte[count];
			
			if (count > 0)
				System.Array.Copy(data, offset, _data, 0, count);
		}	
		
		public int GetPadLength()
		{
			return _padLength;
		}
		
		public byte[] GetData()
		{
			return _data;
		}
		
		public bool HasEndStream()
		{
			return (GetFlags() & FlagEndStream) == FlagEndStream;
		}
		
		public void SetEndStream()
		{
			SetFlags(GetFlags() | FlagEndStream);
		}
		
		/// <summary>
		/// The payload is the pad-length byte, the data, then that many zero bytes. The padded flag
		/// is set only when padding is used, and the frame type is forced to 0 (DATA).
		/// </summary>
		public override byte[] ToBytes()
		{
			var writer = new HandshakeReader();
			if (_padLength > 0)
			{
				writer._jNF((byte)_padLength);
				SetFlags(GetFlags() | FlagPaddedData);
			}
			
			writer._tWc(_data);
			
			// zero padding
			if (_padLength > 0)
				writer._tWc(new byte[_padLength]);
			
			SetFrameType(0);
			SetPayload(writer._bce());
			
			return base.ToBytes();
		}
		
		public override void Parse(byte[] data)
		{
			base.Parse(data);
			
			var reader = new HandshakeReader(GetPayload());
			var dataLength = GetLength();
			
			if ((GetFlags() & FlagPaddedData) == FlagPaddedData)
			{
				_padLength = reader._cSF() & 0xFF;
				
				// payloadLen = Length - 1 - PadLen
				dataLength = dataLength - 1 - _padLength;
				// Padding that fills or exceeds the whole frame is rejected as a protocol error.
				if (GetPadLength() >= GetLength())
					throw new HandshakeException(Http2Frame.ProtocolError, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + GetPadLength().ToString() + " more than dataLen " + dataLength.ToString() + ".");
			}
			
			_data = reader._RdC(dataLength);
		}
	}
}

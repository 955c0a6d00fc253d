/*
 * Defines four message types on top of Http2Frame. Each SerializeAsync builds a payload in a
 * ByteBuffer2, stamps a fixed frame type and hands off to the base serializer. Each ParseAsync
 * lets the base parse run first, then reads the payload back in the same field order.
 * TransferMessage holds six optional tagged integers, SecureFrame holds an id and a header
 * fragment with optional padding that it decodes on parse, RawMessage wraps a body, and
 * SequencedMessage holds two integers plus an optional trailing byte array.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	class TransferMessage : Http2Frame
	{
		public const int PrimaryFieldTag = 1;
		public const int AlternateFieldTag = 1;
		public const int SecondFieldTag = 2;
		public const int ThirdFieldTag = 3;
		public const int FourthFieldTag = 4;
		public const int FifthFieldTag = 5;
		public const int SixthFieldTag = 6;

		/// <summary>
		/// Marks an absent field. Every value starts at -1, and any field still equal to -1 is left
		/// out of the payload, so a field explicitly set to -1 is also omitted.
		/// </summary>
		public const int UnsetFieldTag = -1;

		private int firstValue = UnsetFieldTag;
		private int secondValue = UnsetFieldTag;
		private int thirdValue = UnsetFieldTag;
		private int fourthValue = UnsetFieldTag;
		private int fifthValue = UnsetFieldTag;
		private int sixthValue = UnsetFieldTag;

		public int GetFirstValue()
		{
			return firstValue;
		}
		public int GetSecondValue()
		{
			return secondValue;
		}
		public int GetThirdValue()
		{
			return thirdValue;
		}
		public int GetFourthValue()
		{
			return fourthValue;
		}
		public int GetFifthValue()
		{
			return fifthValue;
		}
		public int GetSixthValue()
		{
			return sixthValue;
		}
		public void SetFirstValue(int value)
		{
			firstValue = value;
		}
		public void SetSecondValue(int value)
		{
			secondValue = value;
		}
		public void SetThirdValue(int value)
		{
			thirdValue = value;
		}
		public void SetFourthValue(int value)
		{
			fourthValue = value;
		}
		public void SetFifthValue(int value)
		{
			fifthValue = value;
		}
		public void SetSixthValue(int value)
		{
			sixthValue = value;
		}
		public bool HasFlagBitOne()
		{
			return (GetFlags() & 1) == 1;
		}
		public void SetFlagBitOne()
		{
			SetFlags(GetFlags() | 1);
		}

		/// <summary>
		/// Emits only the fields that are set, in tag order 1 to 6, each as its tag number through
		/// _AeF followed by its value through _7rg. For example, with only the second and fifth
		/// set, the payload carries 2, its value, 5, its value. The frame type and payload must be
		/// set before the base call, which builds the final bytes from them.
		/// </summary>
		public async override Task<byte[]> SerializeAsync()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			if (firstValue != UnsetFieldTag)
			{
				buffer._AeF(1);
				buffer._7rg( firstValue);
			}
			if (secondValue != UnsetFieldTag)
			{
				buffer._AeF(2);
				buffer._7rg( secondValue);
			}
			if (thirdValue != UnsetFieldTag)
			{
				buffer._AeF(3);
				buffer._7rg( thirdValue);
			}
			if (fourthValue != UnsetFieldTag)
			{
				buffer._AeF(4);
				buffer._7rg( fourthValue);
			}
			if (fifthValue != UnsetFieldTag)
			{
				buffer._AeF(5);
				buffer._7rg( fifthValue);
			}
			if (sixthValue != UnsetFieldTag)
			{
				buffer._AeF(6);
				buffer._7rg( sixthValue);
			}
			SetFrameType(4);
			SetPayload( buffer._9RC());
			return await base.SerializeAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// The base parse runs first so GetPayload holds this frame's payload; tag and value pairs
		/// are then read until _xlf reports zero.
		/// </summary>
		public async override Task ParseAsync(byte[] input)
		{
			await base.ParseAsync(input).ConfigureAwait(false);
			ByteBuffer2 reader = new ByteBuffer2(GetPayload());
			while (reader._xlf() > 0)
			{
				int tag = reader._RgJ();
				switch (tag)
				{
					case PrimaryFieldTag:
						firstValue = reader._OJd();
						break;
					case SecondFieldTag:
						secondValue = reader._OJd();
						break;
					case ThirdFieldTag:
						thirdValue = reader._OJd();
						break;
					case FourthFieldTag:
						fourthValue = reader._OJd();
						break;
					case FifthFieldTag:
						fifthValue = reader._OJd();
						break;
					case SixthFieldTag:
						sixthValue = reader._OJd();
						break;
					// An unknown tag still has its value read and discarded, which keeps the
					// reader aligned on the next tag.
					default:
						reader._OJd();
						break;
				}
			}
		}
	}


	class SecureFrame : Http2Frame
	{
		public const int FlagBitFour = 4;
		public const int FlagBitEight = 8;
		private int paddingLength;
		private int frameId;
		private byte[] fragment;
		private ChannelOptions options;
		public void SetPaddingLength(int value)
		{
			paddingLength = value;
		}
		public void SetFrameId(int value)
		{
			frameId = value;
		}
		public void SetPayload2(byte[] value)
		{
			fragment = value;
		}
		public Common.ObjectList GetDecoded()
		{
			return decoded;
		}
		public bool HasFlagBitFour()
		{
			return (GetFlags() & 4) == 4;
		}

		/// <summary>
		/// Headers decoded from the fragment by ParseAsync; empty until a parse completes.
		/// </summary>
		private Common.ObjectList decoded = new Common.ObjectList();
		public SecureFrame(ChannelOptions value)
		{
			options = value;
		}

		/// <summary>
		/// The payload order is the optional pad length, the id, the fragment, then that many zero
		/// bytes. Flag 8 is added only when paddingLength is positive and is never cleared here, so
		/// a reused instance keeps it.
		/// </summary>
		public async override Task<byte[]> SerializeAsync()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			if (paddingLength > 0)
			{
				buffer._1Ed(paddingLength);
				SetFlags(GetFlags() | 8);
			}
			buffer._7rg( frameId);
			buffer._IhC( fragment);
			if (paddingLength > 0)
			{
				buffer._IhC( new byte[paddingLength]);
			}
			SetFrameType(5);
			SetPayload( buffer._9RC());
			return await base.SerializeAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Flags and length come from the base parse, so it must run before they are read.
		/// </summary>
		public async override Task ParseAsync(byte[] input)
		{
			await base.ParseAsync(input).ConfigureAwait(false);
			ByteBuffer2 reader = new ByteBuffer2(GetPayload());
			int remaining = GetLength();
			if ((GetFlags() & 8) == 8)
			{
				// The mask keeps only the low eight bits, giving a pad length from 0 to 255.
				paddingLength = reader._XmD() & 255;
				// Removes one byte for the length field plus the padding itself; for example,
				// length 20 with pad 5 leaves 14.
				remaining = remaining - 1 - paddingLength;
			}
			// At least four bytes must remain for the id; with 14 left, the fragment read below is
			// 10 bytes.
			if (remaining < 4)
			{
				throw new FormatException("Padding length exceeds the frame payload length.");
			}
			frameId = reader._OJd();
			fragment = reader._dLf(remaining - 4);
			// The whole fragment is decoded with the options given to the constructor, replacing
			// any earlier result.
			decoded = await HeadersFrame2.DecodeHeadersAsync( fragment, 0, fragment.Length, options).ConfigureAwait(false);
		}
	}


	class RawMessage : Http2Frame
	{
		public const int FlagsNone = 0;
		public const int FlagBitOne = 1;

		private byte[] body;
		public void SetBody(byte[] value)
		{
			body = value;
		}
		public byte[] GetBody()
		{
			return body;
		}
		public bool HasFlagBitOne()
		{
			return (GetFlags() & 1) == 1;
		}
		public void SetFlagBitOne()
		{
			SetFlags(GetFlags() | 1);
		}

		/// <summary>
		/// The whole payload is the body with nothing added, and it is written before frame type 6
		/// and the payload are set for the base serializer.
		/// </summary>
		public async override Task<byte[]> SerializeAsync()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer._IhC(body);
			SetFrameType(6);
			SetPayload( buffer._9RC());
			return await base.SerializeAsync().ConfigureAwait(false);
		}

		public async override Task ParseAsync(byte[] input)
		{
			await base.ParseAsync(input).ConfigureAwait(false);
			ByteBuffer2 reader = new ByteBuffer2(GetPayload());
			body = reader._tqC();
		}
	}


	class SequencedMessage : Http2Frame
	{
		private int sequenceNumber;
		private int channelId;
		private byte[] extension;
		public void SetSequenceNumber(int value)
		{
			sequenceNumber = value;
		}
		public void SetChannelId(int value)
		{
			channelId = value;
		}
		public void SetExtension(byte[] value)
		{
			extension = value;
		}
		public int GetSequenceNumber()
		{
			return sequenceNumber;
		}
		public int GetChannelId()
		{
			return channelId;
		}
		public byte[] GetExtension()
		{
			return extension;
		}

		/// <summary>
		/// Writes the two integers, then the extension only if it is non-null. ParseAsync mirrors
		/// this by reading the extension only when _xlf reports more than zero after the integers,
		/// otherwise leaving the field unchanged.
		/// </summary>
		public async override Task<byte[]> SerializeAsync()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer._7rg( sequenceNumber);
			buffer._7rg( channelId);
			if (extension != null)
			{
				buffer._IhC( extension);
			}
			SetFrameType(7);
			SetPayload( buffer._9RC());
			return await base.SerializeAsync().ConfigureAwait(false);
		}

		public async override Task ParseAsync(byte[] input)
		{
			await base.ParseAsync(input).ConfigureAwait(false);
			ByteBuffer2 reader = new ByteBuffer2(GetPayload());
			sequenceNumber = reader._OJd();
			channelId = reader._OJd();
			if (reader._xlf() > 0)
			{
				extension = reader._tqC();
			}
		}
	}

}

/*
 * Decodes and encodes ASN.1 BER data held in byte arrays. On the read side, a cursor (Position,
 * bounded by Limit) moves through Data. ReadHeader fills Identifier, ContentLength and the
 * indefinite and end-of-contents flags, and the typed readers, SeekElement and OpenConstructed
 * build on it. HasMoreData and TakeElement let a caller Append incoming bytes and pull out each
 * complete top-level element. On the write side, the typed writers emit tag-length-content triples
 * into one writer. WriteTag and EndConstructed patch a placeholder length through a stack of
 * marks, BuildBlock wraps the output in the codec's own tag, and a static scanner checks whole
 * encodings and feeds ParseChildren's tree of child codecs.
 */
using ByteBuffer = FtpClient.BerContentBuffer;
using ByteSlicer = FtpClient.ByteArrayHelper;
using ListHelper = FtpClient.CollectionHelper;
namespace FtpClient
{
	using System;
	using System.IO;

	// internal
	internal sealed partial class BerCodec
	{
		/// <summary>
		/// Bytes being decoded; the read methods index it directly, while Append, TrimConsumed and
		/// NarrowToContent replace it with a new array instead of changing it in place.
		/// </summary>
		protected internal byte[] Data = ISyncRootProvider.EmptyBytes;

		// general
		protected internal int Position = 0;
		/// <summary>
		/// elementStart and elementIndex cache where SeekElement last stopped: elementStart is the
		/// offset of element number elementIndex, so a later forward seek resumes there instead of
		/// rescanning from zero.
		/// </summary>
		private int elementStart = 0;
		private int elementIndex = 0;
		/// <summary>
		/// Exclusive end of the readable bytes; ReadByte and PeekByte raise 447 once Position
		/// reaches it, and a child from OpenConstructed narrows it to its content end.
		/// </summary>
		protected internal int Limit = 0;
		/// <summary>
		/// Identifier holds the tag octet of the last header read, ContentLength its decoded
		/// length.
		/// </summary>
		protected internal int Identifier = 0;
		protected internal int ContentLength = 0;
		/// <summary>
		/// IsIndefinite is set when a length octet is 0x80; InheritsIndefinite copies the parent's
		/// flag at construction, so a child knows its content ends at an end-of-contents pair
		/// rather than at Limit.
		/// </summary>
		protected internal bool IsIndefinite = false;
		protected internal bool InheritsIndefinite = false;
		protected internal bool IsEndOfContents = false;
		/// <summary>
		/// Used only when encoding: a nonzero tag makes BuildBlock, and a parent's AppendChild, put
		/// a header with this tag around this codec's output.
		/// </summary>
		private int tag = 0;
		private ByteWriter writer = null;
		protected internal BerCodec Parent = null;
		/// <summary>
		/// False makes BuildBlock emit the indefinite form even when nothing appended asked for it.
		/// </summary>
		internal bool PreferDefiniteLength = true;
		/// <summary>
		/// Nonzero after AppendEncodedBlock receives a block with ExtraLength; BuildBlock then
		/// switches to the indefinite form.
		/// </summary>
		internal int PendingExtra = 0;
		/// <summary>
		/// Stack of tag positions pushed by WriteTag and popped in reverse order by EndConstructed.
		/// </summary>
		private ObjectList marks = new ObjectList();
		// sets of components
		private ObjectList children = null;

		/// <summary>
		/// Reads parent.IsIndefinite at construction, so it must run right after the parent's
		/// ReadHeader, as OpenConstructed does.
		/// </summary>
		internal BerCodec(byte[] data, int tagValue, BerCodec parent)
		{
			this.Data = data;
			tag = tagValue;
			InheritsIndefinite = parent.IsIndefinite;
			Limit = data.Length;
			Parent = parent;
		}

		internal BerCodec(byte[] data, int tagValue)
		{
			this.Data = data;
			tag = tagValue;
			Limit = data.Length;
		}

		internal BerCodec(byte[] data)
		{
			Data = data;
			Limit = Data.Length;
		}


		/// <summary>
		/// Clears the decode cursor, seek cache, tag and marks and starts a new writer, so one
		/// instance can be reused for another encoding.
		/// </summary>
		internal void Reset()
		{
			writer = new ByteWriter();
			this.Data = ISyncRootProvider.EmptyBytes;
			tag = 0;
			Parent = null;
			Position = 0;
			elementStart = 0;
			elementIndex = 0;
			Limit = 0;
			Identifier = 0;
			ContentLength = 0;
			this.marks.Clear();
		}

		internal int GetTag()
		{
			return tag;
		}

		internal int GetIdentifier()
		{
			return Identifier;
		}

		internal byte[] GetData()
		{
			return this.Data;
		}

		/// <summary>
		/// Null is treated as empty. Limit grows by the appended count, so it keeps matching
		/// Data.Length as long as it did before the call.
		/// </summary>
		internal void Append(byte[] bytes)
		{
			if (bytes == null)
			{
				bytes = new byte[0];
			}
			byte[] old = this.Data;
			Limit += bytes.Length;
			this.Data = new byte[Limit];
			System.Array.Copy(old, 0, this.Data, 0, old.Length);
			System.Array.Copy(bytes, 0, this.Data, old.Length, bytes.Length);
		}

		internal bool IsAtEnd()
		{
			return !this.HasMoreData();
		}
		/// <summary>
		/// Peeks the next header and then restores Position, ContentLength and Identifier;
		/// IsIndefinite and IsEndOfContents keep the peeked values. The result is false at Limit,
		/// on end-of-contents, or when the header itself is cut short.
		/// </summary>
		protected internal bool HasMoreData()
		{
			int savedPosition = Position, savedLength = ContentLength, savedIdentifier = Identifier;
			bool result;
			try
			{
				if (Position < Limit)
				{
					ReadHeader();
					if (IsEndOfContents)
					{
						result = false;
					}
					else if (InheritsIndefinite)
					{
						// Inside an indefinite parent, any header that is not end-of-contents
						// counts as more data.
						result = true;
					}
					else
					{
						// True when the whole content is present, e.g. Position 2, ContentLength
						// 3, Data.Length 5 gives 4 < 5.
						result = Position + ContentLength - 1 < Data.Length;
					}
				}
				else
				{
					result = false;
				}
			}
			catch (EngineException ex)
			{
				// 447 is the code this class raises for running out of bytes, so a truncated
				// header counts as no more data; any other code is rethrown.
				if (ex.P() == 447)
				{
					result = false;
				}
				else
				{
					throw ex;
				}
			}
			Position = savedPosition;
			ContentLength = savedLength;
			Identifier = savedIdentifier;
			return result;
		}
		/// <summary>
		/// Drops the bytes before Position, e.g. Limit 10 and Position 4 keeps the last 6 bytes and
		/// moves the cursor to 0.
		/// </summary>
		internal void TrimConsumed()
		{
			Limit -= Position;
			byte[] old = this.Data;
			this.Data = new byte[Limit];
			System.Array.Copy(old, Position, this.Data, 0, Limit);
			Position = 0;
		}

		/// <summary>
		/// Replaces Data with the content of the next element, so later reads see only that content
		/// with a fresh cursor and seek cache.
		/// </summary>
		internal void NarrowToContent()
		{
			ReadHeader();
			if (Position + ContentLength > this.Data.Length)
			{
				throw new EngineException(447, "No more data.");
			}
			byte[] content = new byte[ContentLength];
			System.Array.Copy(this.Data, Position, content, 0, ContentLength);
			this.Data = content;
			Limit = ContentLength;
			elementIndex = 0;
			elementStart = 0;
			Position = 0;
		}

		internal static string FormatOid(int[] oid)
		{
			// dot format
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			for (int count = (oid).Length, i = 0; i < count; i++)
			{
				// Masking with 0xFFFFFFFFL prints each arc as unsigned, so -1 appears as
				// 4294967295, the value ParseOid wraps to -1.
				builder.Append(0xFFFFFFFFL & oid[i]);
				if (i < count - 1)
				{
					builder.Append('.');
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// SeekElement(1) leaves elementStart at the end of the first element, counted from offset
		/// 0 because the previous take reset the cache. Those bytes are copied out and TrimConsumed
		/// drops them. Null means no complete element yet, so a caller can Append more bytes and
		/// try again.
		/// </summary>
		internal byte[] TakeElement()
		{
			if (HasMoreData())
			{
				SeekElement(1);
				byte[] element = new byte[elementStart];
				System.Array.Copy(this.Data, 0, element, 0, (element).Length);
				TrimConsumed();
				elementStart = Position;
				elementIndex = 0;
				Identifier = 0;
				ContentLength = 0;
				tag = 0;
				return element;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Each substream is a new codec over a copy of the next element's content, tagged with
		/// that element's Identifier; this variant gives null when HasMoreData is false.
		/// </summary>
		internal BerCodec TryReadSubstream()
		{
			return HasMoreData() ? new BerCodec(ReadContentBytes(), Identifier) : null;
		}
		internal BerCodec ReadSubstream()
		{
			return new BerCodec(ReadContentBytes(), Identifier);
		}
		internal BerCodec ReadSubstreamAt(int index)
		{
			return new BerCodec(ReadBytesAt(index), Identifier);
		}
		/// <summary>
		/// Gives null when the element at index is past Limit or when reading it raises errorCode;
		/// other errors propagate.
		/// </summary>
		internal BerCodec TryReadSubstreamAt(int index, int errorCode)
		{
			byte[] bytes;
			try
			{
				bytes = ReadBytesOrNull(index, errorCode);
				if (bytes == null)
				{
					return null;
				}
			}
			catch (EngineException ex)
			{
				if (ex.P() == errorCode)
				{
					return null;
				}
				else
				{
					throw ex;
				}
			}
			return new BerCodec(bytes, Identifier);
		}
		internal int ReadIntegerAt(int index)
		{
			SeekElement(index);
			return ReadInteger();
		}
		internal int ReadInteger()
		{
			ReadHeader();
			if (ContentLength > 4)
			{
				// Content longer than 4 octets is accepted only when the extra leading octets are
				// zero, so 00 00 00 00 01 reads as 1.
				for (int i = 0; i < ContentLength - 4; i++)
				{
					if (ReadByte() != 0)
					{
						throw new EngineException(446, "Error decoding.");
					}
				}
			}
			int value;
			// The sign comes from the first remaining octet: for content FF 7F the value starts at
			// -1, stays -1 after FF, then becomes -129 after 7F.
			value = (PeekByte() & 0x80) != 0 ? -1 : 0;
			for (int i = 0; i < Math.Min(ContentLength, 4); i++)
			{
				value = value << 8 | ReadByte();
			}
			return value;
		}
		internal byte[] ReadBytesAt(int index)
		{
			SeekElement(index);
			return ReadContentBytes();
		}

		internal byte[] ReadBytesOrNull(int index, int errorCode)
		{
			byte[] bytes;
			try
			{
				SeekElement(index);
				// An index at or past Limit yields null instead of an exception.
				if (Position >= Limit)
				{
					return null;
				}
				bytes = ReadContentBytes();
			}
			catch (EngineException ex)
			{
				if (ex.P() == errorCode)
				{
					return null;
				}
				else
				{
					throw ex;
				}
			}
			return bytes;
		}

		/// <summary>
		/// The child shares Data and starts at this element's content. A definite length sets the
		/// child's Limit to the content end, while an indefinite one leaves it at Data.Length and
		/// relies on end-of-contents. This codec's Position stays at the content start until the
		/// child's ConsumeEndOfContents copies its Position back.
		/// </summary>
		protected internal BerCodec OpenConstructed()
		{
			ReadHeader();
			BerCodec child = null;
			child = new BerCodec(this.Data, Identifier, this);
			child.Position = Position;
			if (!IsIndefinite)
			{
				child.Limit = Position + ContentLength;
			}
			return child;
		}
		/// <summary>
		/// Raises 446 unless the child has consumed all its elements; in indefinite mode it also
		/// steps over the closing 00 00 before handing Position to the parent.
		/// </summary>
		protected internal void ConsumeEndOfContents()
		{
			if (!IsAtEnd())
			{
				throw new EngineException(446, "Error decoding.");
			}
			if (InheritsIndefinite)
			{
				//advance after 0x0000
				Position += 2;
			}
			if (Parent != null)
			{
				Parent.Position = Position;
			}
		}
		internal byte[] ReadContentBytes()
		{
			ReadHeader();
			if (!(IsIndefinite))
			{
				if (Position + ContentLength > this.Data.Length)
				{
					throw new EngineException(447, "No more data.");
				}
				byte[] content = new byte[ContentLength];
				System.Array.Copy(this.Data, Position, content, 0, ContentLength);
				Position += ContentLength;
				return content;
			}
			else
			{
				// Only constructed elements (bit 0x20) may use the indefinite form; a primitive
				// one with a 0x80 length is rejected with 446.
				if ((Identifier & 32) == 0)
				{
					throw new EngineException(446, "Error decoding.");
				}
				// Backs up over the tag octet and the 0x80 length octet, exactly two because
				// ReadHeader rejects multi-octet tags, so OpenConstructed re-reads this header.
				Position -= 2;
				// back up
				BerCodec child = OpenConstructed();
				ByteBuffer buffer = new ByteBuffer();
				// Each inner element's content is read recursively and passed in order to
				// buffer.C; ConsumeEndOfContents then moves this codec past the closing pair.
				while (!child.IsAtEnd())
				{
					buffer.C(child.ReadContentBytes());
				}
				child.ConsumeEndOfContents();
				return buffer.T();
			}
		}

		// ASN bit string
		internal byte[] ReadBitString()
		{
			byte[] content = ReadContentBytes();
			// The first content octet counts the unused bits in the last octet and must be 0 to 7;
			// it is dropped from the result.
			if (ContentLength == 0 || content[0] > 7) // unused bit count must be 0..7
			{
				throw new EngineException(446, "Error decoding.");
			}
			if ((content).Length == 1)
			{
				return ISyncRootProvider.EmptyBytes;
			}
			else
			{
				byte[] bits = new byte[(content).Length - 1];
				System.Array.Copy(content, 1, bits, 0, (bits).Length);
				return bits;
			}
		}
		internal int[] ReadOidArrayAt(int index)
		{
			// obj ids
			SeekElement(index);
			return ParseOidArray();
		}
		internal string ReadOid()
		{
			return FormatOid(ParseOidArray());
		}

		internal int[] ParseOidArray()
		{
			int subId;
			// count starts at 1 so that slot 0 is free when the first subidentifier is split into
			// two arcs.
			int count = 1;
			int[] buffer = new int[255];
			ReadHeader();
			// Empty content yields the single arc {0}.
			if (ContentLength == 0)
			{
				return new int[1];
			}
			int remaining = ContentLength;
			while (remaining > 0)
			{
				subId = 0;
				int octet;
				do
				{
					octet = ReadByte();
					// Before shifting in 7 more bits, the top seven bits must be clear or the
					// value would no longer fit 32 bits.
					if ((subId & 0xFE000000L) != 0)
					{
						throw new EngineException(446, "Error decoding: subidentifier too long.");
					}

					subId = (subId << 7) + (octet & 0x7f);
					remaining--;
				}
				while ((octet & 0x80) != 0);
				// Slot 0 is reserved, so at most 254 subidentifiers fit.
				if (count == 255)
				{
					throw new EngineException(446, "Error decoding: MaxObjID value (" + System.Convert.ToString(255) + ") has been reached.");
				}
				buffer[count++] = subId;
			}
			int[] oid = new int[count];
			System.Array.Copy(buffer, 0, oid, 0, count);
			// The first subidentifier packs two arcs as 40*a+b: content 2A 86 48 gives
			// subidentifiers 42 and 840 (6*128+72), so the result is {1, 2, 840}.
			subId = oid[1];
			oid[0] = subId / 40;
			oid[1] = subId % 40;
			return oid;
		}
		internal string ReadOidStringAt(int index)
		{
			return FormatOid(ReadOidArrayAt(index));
		}

		// fill in Identifier and ContentLength (sets Position after the length)
		internal void ReadHeader()
		{
			Identifier = ReadByte();
			// Low five bits all set marks the high-tag-number form, which is refused with 305, so
			// every tag handled here is one octet.
			if ((Identifier & 0x1F) == 0x1F)
			{
				throw new EngineException(305, "Unsupported version.");
			}
			ReadLength();
		}
		internal void ReadLength()
		{
			int lengthByte = ReadByte();
			// End-of-contents is an identifier and a length octet that are each 0x00 or 0x20; in
			// that case ContentLength and IsIndefinite keep their earlier values.
			IsEndOfContents = ((Identifier & ~32) == 0 && (lengthByte & ~32) == 0);
			if (IsEndOfContents)
			{
				return;
			}
			// Long form: the low 7 bits count the length octets, so 82 01 F4 means 500; 0x80 alone
			// means indefinite and leaves ContentLength unchanged.
			if ((lengthByte & 0x80) > 0)
			{
				lengthByte = (byte)(lengthByte & ~0x80);
				IsIndefinite = (lengthByte == 0);
				if (IsIndefinite)
				{
					return;
				}
				if (lengthByte > 4) // 4 bytes max
				{
					throw new EngineException(446, "Error decoding.");
				}
				ContentLength = 0;
				for (int i = 0; i < lengthByte; i++)
				{
					ContentLength = ContentLength << 8 | ReadByte();
				}
			}
			else // length
			{
				IsIndefinite = false;
				ContentLength = lengthByte;
			}
			// Four length octets with the top bit set shift into a negative int and are rejected.
			if (ContentLength < 0)
			{
				throw new EngineException(446, "Error decoding.");
			}
		}
		protected internal int PeekByte()
		{
			if (Position < Limit)
			{
				// Masking gives 0 to 255 instead of a sign-extended byte.
				return this.Data[Position] & 0xFF;
			}
			throw new EngineException(447, "No more data.");
		}
		internal int GetPosition()
		{
			return Position;
		}
		internal int ReadByte()
		{
			if (Position < Limit)
			{
				return this.Data[Position++] & 0xFF;
			}
			throw new EngineException(447, "No more data.");

		}

		// skip to the element at the given index, restarting when scanning backwards
		internal void SeekElement(int index)
		{
			// restart parsing if scanning for previous item
			if (index < elementIndex)
			{
				// Elements can only be scanned forward, so seeking to an earlier index restarts
				// from offset 0.
				elementIndex = elementStart = 0;
			}
			Position = this.elementStart;
			// Each element is skipped by its header plus ContentLength; index 0 is the first
			// element, so SeekElement(2) on a fresh codec skips two.
			while (elementIndex < index)
			{
				ReadHeader();
				Position += ContentLength;
				elementIndex++;
			}
			elementStart = Position;
		}

		// no-arg ctor
		internal BerCodec()
		{
			writer = new ByteWriter();
		}
		/// <summary>
		/// Any run of non-digits separates arcs, so "1.2.840" gives {1, 2, 840}; leading or
		/// trailing separators are ignored and a string with no digits gives an empty array.
		/// </summary>
		internal static int[] ParseOid(string text)
		{
			int[] buffer = new int[255];
			int count = 0;
			int start = 0;
			int end = 0;
			int length = text.Length;
			while (end < length)
			{
				start = end;
				while (start < length && !char.IsDigit(text[start]))
				{
					start++;
					// .
				}
				end = start;
				while (end < length && char.IsDigit(text[end]))
				{
					end++;
				}
				if (!(start == end))
				{
					// long.Parse then a cast to int keeps the low 32 bits, so 4294967295 becomes
					// -1.
					buffer[count++] = (int)(long.Parse(ByteSlicer.g(text, start, end)));
				}
			}
			int[] oid = new int[count];
			System.Array.Copy(buffer, 0, oid, 0, count);
			return oid;
		}

		internal void SetTag(int tagValue)
		{
			tag = tagValue;
		}

		// encoder code
		internal void AppendEncodedBlock(EncodedBlock block)
		{
			// A block carrying ExtraLength sets PendingExtra to that value plus writer.Hl() read
			// before writing, which later makes BuildBlock choose the indefinite form.
			if (block.ExtraLength > 0)
				PendingExtra = block.ExtraLength + (int)writer.Hl();

			try
			{
				writer.by(block.Bytes);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}

		internal void WriteRaw(byte[] bytes)
		{
			try
			{
				writer.by(bytes);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}

		internal void WriteOctetString(byte[] bytes)
		{
			EncodeBytes(bytes, 4);
		}

		internal void WriteInteger(int value)
		{
			EncodeInteger(value, 2);
		}

		/// <summary>
		/// With tag 0xA0 and value 5, WriteTag writes A0 80, WriteInteger adds 02 01 05, and
		/// EndDefiniteLength patches the length to give A0 03 02 01 05.
		/// </summary>
		internal void WriteTaggedInteger(int tagValue, int value)
		{
			WriteTag(tagValue);
			WriteInteger(value);
			EndDefiniteLength();
		}

		internal void WriteLongInteger(long value)
		{
			EncodeLong(value, 2);
		}

		/// <summary>
		/// Content is one octet: FF for true, 00 for false.
		/// </summary>
		internal void WriteBoolean(bool value, int tagValue)
		{
			try
			{
				WriteHeader(writer, tagValue, 1);
				writer.by(value ? 0xff : 0x00);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}

		internal void WriteBooleanValue(bool value)
		{
			WriteBoolean(value, 1);
		}

		internal void WriteTaggedBoolean(int tagValue, bool value)
		{
			WriteTag(tagValue);
			WriteBooleanValue(value);
			EndDefiniteLength();
		}

		/// <summary>
		/// Uses the unsigned minimal form from EncodeEnumerated with tag 10.
		/// </summary>
		internal void WriteEnumerated(int value)
		{
			EncodeEnumerated(value, 10);
		}

		internal void WriteTaggedBytes(byte[] bytes, int tagValue)
		{
			EncodeBytes(bytes, tagValue);
		}

		internal void WriteNull()
		{
			EncodeNull(5);
		}

		internal void WriteTaggedOid(string oid, int tagValue)
		{
			EncodeOid(ParseOid(oid), tagValue);
		}

		internal void WriteOid(string oid)
		{
			EncodeOid(ParseOid(oid), 6);
		}


		/// <summary>
		/// Only the tag is set; components written afterwards become the content that BuildBlock
		/// wraps with 0x30, or 0x31 for a set.
		/// </summary>
		internal void BeginSequence()
		{
			tag = 48;
		}

		internal void BeginSet()
		{
			tag = 49;
		}

		////
		// encode an int or long as a signed minimum octet arrangement.
		internal void EncodeInteger(int value, int tagValue)
		{
			// The mask covers the top octet plus the sign bit of the next, so a leading octet is
			// redundant when those nine bits are all 0 or all 1.
			uint mask = 0xFF800000;
			int count = 4;
			// Example: 128 shifts twice to 0x00800000, where the nine bits are mixed, so two
			// octets 00 80 are written; 127 shrinks to 7F and -1 to FF.
			while (((value & mask) == 0 || (value & mask) == mask) && count > 1)
			{
				count--;
				value <<= 8;
			}
			try
			{
				WriteHeader(writer, tagValue, count);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
			mask = 0xFF000000;
			while (count > 0)
			{
				// Octets are taken from the top of value, which is shifted left after each one.
				writer.by((byte)((value & mask) >> 24));
				value <<= 8;
				count--;
			}
		}

		// encode an int or long as a unsigned minimum octet arrangement.
		internal void EncodeEnumerated(int value, int tagValue)
		{
			bool pad = false;
			int count = 4;
			uint mask = 0xff000000;
			// When the top bit is set, a leading 00 keeps the value unsigned, so 0x80000000 is
			// written as 00 80 00 00 00.
			if (((value & mask) >> 24 & 0x80) != 0)
			{
				pad = true;
				count++;
			}
			mask = 0xFF800000;

			// Only all-zero leading octets are stripped: 200 (0xC8) stops at 0x00C80000 and is
			// written as 00 C8.
			while (((value & mask) == 0) && count > 1)
			{
				count--;
				value <<= 8;
			}
			try
			{
				WriteHeader(writer, tagValue, count);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
			if (pad)
			{
				writer.by(0x00);
				count--;
			}
			mask = 0xFF000000;
			while (count > 0)
			{
				writer.by((byte)((value & mask) >> 24));
				value <<= 8;
				count--;
			}
		}

		// encode a long as unsigned octets.
		internal void EncodeLong(long value, int tagValue)
		{
			bool pad = false;
			// No minimization: the content is always 8 octets, or 9 with a leading 00 when the top
			// bit is set, so 1 is written as 02 08 00 00 00 00 00 00 00 01.
			int count = 8;
			uint low = (uint)(0x00000000FFFFFFFFL & value);
			uint high = (uint)(value >> 32);
			uint mask = 0xff000000;
			if (((high & mask) >> 24 & 0x80) != 0)
			{
				pad = true;
				count++;
			}
			try
			{
				WriteHeader(writer, tagValue, count);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
			if (pad)
			{
				writer.by(0x00);
				count--;
			}
			while (count > 0)
			{
				writer.by((byte)((high & mask) >> 24));
				// Shifts the 64-bit value left by one octet across the two halves, moving the top
				// octet of low into high.
				high = high << 8 | (low & mask) >> 24;
				low <<= 8;
				count--;
			}
		}
		/// <summary>
		/// Null is refused with 445; an empty array gives a zero-length element.
		/// </summary>
		internal void EncodeBytes(byte[] bytes, int tagValue)
		{
			if (bytes == null)
			{
				throw new EngineException(445, "Error encoding.");
			}
			try
			{
				WriteHeader(writer, tagValue, (bytes).Length);
				writer.by(bytes);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}

		internal void WriteUnsignedBytes(byte[] bytes)
		{
			EncodeUnsigned(bytes, 2);
		}

		internal void EncodeUnsigned(byte[] bytes, int tagValue)
		{
			if (bytes == null)
			{
				throw new EngineException(445, "Error encoding.");
			}
			// some leading zero rules
			bool pad = (bytes).Length > 0 && ((bytes[0] & 0xff) >= 0x80);
			try
			{
				WriteHeader(writer, tagValue, (bytes).Length + (pad ? 1 : 0));
				if (pad)
				{
					writer.by(0);
				}
				writer.by(bytes);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}
		internal void EncodeBitString(byte[] bytes, int tagValue)
		{
			// Empty or null input is refused; the prefix octet declares no unused bits.
			if (bytes == null || (bytes).Length == 0)
			{
				throw new EngineException(445, "Error encoding.");
			}
			// prefix with the unused-bits octet
			byte[] content = new byte[(bytes).Length + 1];
			content[0] = 0; // none unused
			System.Array.Copy(bytes, 0, content, 1, (bytes).Length);
			EncodeBytes(content, tagValue);
		}
		/// <summary>
		/// The caller supplies the unused-bits octet as the first byte, which must be 0 to 7.
		/// </summary>
		internal void EncodeBitStringChecked(byte[] bytes, int tagValue)
		{
			// first octet holds the number of unused bits
			if (bytes == null || (bytes).Length == 0 || bytes[0] > 0x7)
			{
				throw new EngineException(445, "Error encoding.");
			}
			EncodeBytes(bytes, tagValue);
		}
		internal void EncodeNull(int tagValue)
		{
			// encode NULL
			try
			{
				WriteHeader(writer, tagValue, 0);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}
		private void EncodeOid(int[] oid, int tagValue)
		{
			int count = (oid).Length;
			int index = 0;
			ByteWriter content = new ByteWriter();
			// With fewer than two arcs, a single 0 octet is written and the lone arc, if any, is
			// skipped.
			if (count < 2)
			{
				content.by(0);
				index++;
			}
			else
			{
				content.by(40 * oid[0] + oid[1]);
				index += 2;
			}
			uint subId, groupMask, scanMask;
			int shift, scanShift;
			while (index < count)
			{
				subId = (uint)(oid[index++]);
				// Values below 127 fit in one octet with the continuation bit clear.
				if (0 <= subId && subId < 127)
				{
					content.by((long)subId);
					continue;
				}
				// find the most significant 7-bit group
				groupMask = 0x7F;
				shift = 0;
				scanMask = 0x7F;
				scanShift = 0;
				// Finds the highest nonzero 7-bit group; for 840 that is 0x3F80 at shift 7, so the
				// output is 86 then 48.
				while (scanMask != 0)
				{
					if ((subId & scanMask) != 0)
					{
						groupMask = scanMask;
						shift = scanShift;
					}
					scanMask <<= 7;
					scanShift += 7;
				}
				while (groupMask != 0x7F)
				{
					// The top group only covers bits 28 to 31, so shifting it right gives
					// 0x01E00000, which is widened to the full 7-bit group at shift 21.
					if (groupMask == 0x01E00000)
					{
						groupMask = 0x0FE00000;
					}
					content.by((long)((subId & groupMask) >> shift | 0x80));
					groupMask >>= 7;
					shift -= 7;
				}
				content.by((long)(subId & groupMask));
			}
			byte[] encoded = content.Hf();
			try
			{
				WriteHeader(writer, tagValue, (encoded).Length);
				writer.by(encoded);
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}


		internal void AppendChild(BerCodec child)
		{
			try
			{
				if (child.tag != 0)
				{
					// A child with a tag gets a definite header sized by child.writer.Hl();
					// without a tag, its output is copied as is.
					WriteHeader(writer, child.tag, (int)child.writer.Hl());
				}
				// lengths (components)
				writer.by(child.writer.Hf());
			}
			catch (IOException ex)
			{
				throw new EngineException(ex);
			}
		}
		// first octet is length of length
		// encode a header (tag, length)
		private static void WriteHeader(ByteWriter output, int tagValue, int length)
		{
			output.by(tagValue);
			WriteLengthBytes(output, length);
		}
		private static void WriteIndefiniteHeader(ByteWriter output, int tagValue)
		{
			output.by(tagValue);
			output.by(0x80); // infinite length
		}

		private static void WriteLengthBytes(ByteWriter output, int length)
		{
			// Short form below 128. Otherwise the minimal count of big-endian octets follows a
			// 0x80|count octet, e.g. 300 becomes 82 01 2C.
			if (length < 128)
			{
				output.by(length);
			}
			else
			{
				int size = 0;
				for (int i = 0; i < 4; i++)
				{
					// 1 				==   256^0
					// 256 				== 	 256^1
					// 65536 			==	 256^2
					// 16777216			==	 256^3
					if ((length >> 8 * i) != 0)
					{
						size = i + 1;
					}
				}
				output.by(size | 0x80);
				for (int i = size; i > 0; i--)
				{
					output.by(length >> 8 * i - 8 & 0xFF);
				}
			}
		}

		internal void SetDefiniteLength(bool value)
		{
			PreferDefiniteLength = value;
		}

		internal byte[] GetEncodedBytes()
		{
			EncodedBlock block = BuildBlock();
			return block.Bytes;
		}

		internal EncodedBlock BuildBlock()
		{
			EncodedBlock block = new EncodedBlock();
			if (tag != 0)
			{
				// has a tag
				ByteWriter output = new ByteWriter();
				try
				{
					// The indefinite form is used when an appended block asked for it or definite
					// lengths are turned off; ExtraLength adds the two closing octets, and the 00
					// 00 pair is written after the content.
					if (PendingExtra > 0 || !PreferDefiniteLength)
					{
						WriteIndefiniteHeader(output, tag);
						block.ExtraLength = PendingExtra + 2;
					}
					else
					{
						WriteHeader(output, tag, (int)writer.Hl());
					}
					output.by(writer.Hf());
					if (block.ExtraLength != 0)
					{
						output.by(new byte[] { 0, 0 });
					}
					block.Bytes = output.Hf();
				}
				catch (IOException ex)
				{
					throw new EngineException(ex);
				}
			}
			else
			{
				// Without a tag, the output is returned unwrapped and PendingExtra is passed on
				// unchanged.
				block.Bytes = writer.Hf();
				block.ExtraLength = PendingExtra;
			}
			return block;
		}

		public static bool IsWellFormedEncoding(byte[] data)
		{
			return IsValidEncoding(data, false);
		}

		// check the format of an encoding; trailing data only allowed when requested
		public static bool IsValidEncoding(byte[] data, bool allowTrailing)
		{
			int start = 0;
			int length = (data).Length;
			int[] tagv = new int[1];
			int[] contentStartv = new int[1];
			int[] contentEndv = new int[1];
			int[] startv = new int[1];
			int[] nextv = new int[1];
			// Uses the non-strict scan, so an oversized or negative length gives false instead of
			// an exception; the first element must fill the whole array unless trailing bytes are
			// allowed.
			if (!ScanElement(data, start, length, tagv, contentStartv, contentEndv, startv, nextv))
			{
				return false;
			}
			if (allowTrailing)
			{
				return (startv[0] == start && nextv[0] <= length);
			}
			else
			{
				return (startv[0] == start && nextv[0] == length);
			}
		}

		private static bool ScanElement(byte[] data, int start, int limit, int[] tagv, int[] contentStartv, int[] contentEndv, int[] startv, int[] nextv)
		{
			return ScanElementIn(data, start, limit, false, tagv, contentStartv, contentEndv, startv, nextv);
		}

		// read tag and length octets; returns content start, or -1 when truncated or invalid.
		// lengthv receives -1 for the indefinite form.
		private static int ReadElementHeader(byte[] data, int pos, int end, bool strict, int[] tagv, int[] lengthv)
		{
			// At least the tag and first length octets must lie before end.
			if (pos < 0 || end - pos < 2)
			{
				return -1;
			}
			tagv[0] = data[pos++] & 0xff;
			int lengthByte = data[pos++] & 0xff;
			// A 00 00 pair reads as a zero-length element, which the indefinite scan treats as
			// end-of-contents.
			if (tagv[0] == 0 && lengthByte == 0) // allow NULL object
			{
				lengthv[0] = 0;
				return pos;
			}
			if ((lengthByte & 0x80) > 0)
			{
				lengthByte = lengthByte & ~0x80; // remove highbit
				if (lengthByte > 4)
				{
					if (strict)
					{
						throw new EngineException(446, "Error decoding."); // length extended
					}
					return -1;
				}
				if (lengthByte == 0)
				{
					lengthv[0] = -1; // forever
					return pos;
				}
				// Fails when the declared length octets run past end.
				if (lengthByte > end - pos)
				{
					return -1;
				}
				int length = 0;
				for (int i = 0; i < lengthByte; i++)
				{
					length = length << 8 | data[pos++] & 0xff;
				}
				if (length < 0) // long length, negative if high bit sep
				{
					if (strict)
					{
						throw new EngineException(446, "Error decoding.");
					}
					return -1;
				}
				lengthv[0] = length;
				return pos;
			}
			lengthv[0] = lengthByte;
			return pos;
		}

		// position after the primitive end of contents, or -1
		private static int FindEndOfContents(byte[] data, int pos, int end)
		{
			// Returns the offset after the first pair of octets that are each 0x00 or 0x20, or -1
			// when there is none before end.
			for (int i = pos; i < end - 1; i++)
			{
				if ((data[i] & ~32) == 0 && (data[i + 1] & ~32) == 0)
				{
					return i + 2;
				}
			}
			return -1;
		}

		private static bool ScanElementIn(byte[] data, int start, int limit, bool strict, int[] tagv, int[] contentStartv, int[] contentEndv, int[] startv, int[] nextv)
		{
			int end = Math.Min(limit, (data).Length);
			int[] lengthv = new int[1];
			startv[0] = start;
			int pos = ReadElementHeader(data, start, end, strict, tagv, lengthv);
			if (pos < 0)
			{
				return false;
			}
			contentStartv[0] = pos;
			int length = lengthv[0];
			if (length >= 0)
			{
				// A definite length must fit before end; content and next both end at start plus
				// length.
				if (length > end - pos)
				{
					return false;
				}
				contentEndv[0] = pos + length;
				nextv[0] = pos + length;
				return true;
			}
			if ((tagv[0] & 32) == 32)
			{
				// walk nested elements until the matching end of contents
				int[] innerTag = new int[1];
				int[] innerLength = new int[1];
				// depth counts open indefinite constructed elements. Nested indefinite ones raise
				// it, a two-octet 00 00 lowers it, and definite inner elements are skipped whole
				// without being descended into.
				int depth = 1;
				int j = pos;
				while (j < end)
				{
					int innerStart = j;
					j = ReadElementHeader(data, innerStart, end, strict, innerTag, innerLength);
					if (j < 0)
					{
						return false;
					}
					// The two-octet check keeps a tag 0 element with a long-form zero length from
					// being taken as end-of-contents.
					if (innerTag[0] == 0 && innerLength[0] == 0 && j - innerStart == 2 /* NULL final item in sequence */)
					{
						depth--;
						if (depth == 0)
						{
							contentEndv[0] = innerStart;
							nextv[0] = j;
							return true;
						}
					}
					else if (innerLength[0] < 0)
					{
						if ((innerTag[0] & 32) == 32)
						{
							depth++;
						}
						else
						{
							// An indefinite primitive element inside is skipped to the first
							// end-of-contents pair.
							j = FindEndOfContents(data, j, end);
							if (j < 0)
							{
								return false;
							}
						}
					}
					else
					{
						if (innerLength[0] > end - j)
						{
							return false;
						}
						j += innerLength[0];
					}
				}
				return false; // forever without final item
			}
			else
			{
				int next = FindEndOfContents(data, pos, end);
				if (next < 0)
				{
					return false;
				}
				// For an indefinite primitive element, the content ends at the first
				// end-of-contents pair.
				contentEndv[0] = next - 2;
				nextv[0] = next;
				return true;
			}
		}
		//////
		public void ParseChildren()
		{
			// defined length only, tag, content start, content end & next element
			int[] tagv = new int[1];			// tag
			int[] contentStartv = new int[1];	// content start
			int[] contentEndv = new int[1];		// content end
			int[] startv = new int[1];			// element start
			int[] nextv = new int[1];			// next element
			// The strict scan turns malformed lengths into 446 errors; the element must end
			// exactly at Limit.
			if (!ScanElementAt(Position, Limit, tagv, contentStartv, contentEndv, startv, nextv))
			{
				throw new EngineException(446, "No more data."); // no more data
			}
			if (!(nextv[0] == Limit))
			{
				throw new EngineException(446, "Too much data."); // too much data
			}
			Identifier = tagv[0];
			// Only constructed elements get children; for a primitive one, children stays null and
			// GetChildCount gives 0.
			if ((Identifier & 32) == 32)
			{
				children = new ObjectList();
				//wrap 
				int j = contentStartv[0];
				int k = contentEndv[0];
				while (j < k)
				{
					if (!ScanElementAt(j, k, tagv, contentStartv, contentEndv, startv, nextv))
					{
						throw new EngineException(446, "No more data.");
					}
					// Each direct child gets its own codec over a copy of its full encoding, from
					// startv to nextv, with Identifier set from the scan.
					BerCodec child = new BerCodec(ByteSlicer.q(this.Data, startv[0], nextv[0] - startv[0]));
					child.Identifier = tagv[0];
					children.Add(child);
					j = nextv[0];
				}
			}
		}
		/// <summary>
		/// Builds the tree depth-first; each child is scanned over its own array, from offset 0 to
		/// its length.
		/// </summary>
		public void ParseRecursive()
		{
			ParseChildren();
			for (int i = 0; i < GetChildCount(); i++)
			{
				GetChild(i).ParseRecursive();
			}
		}

		public int GetChildCount()
		{
			return children == null ? 0 : children.Count;
		}
		public BerCodec GetChild(int index)
		{
			return (BerCodec)(children[index]);
		}

		/// <summary>
		/// Returns the first direct child whose tag equals identifier, or null.
		/// </summary>
		public BerCodec FindChild(int identifier)
		{
			for (int i = 0; i < GetChildCount(); i++)
			{
				if (GetChild(i).GetIdentifier() == identifier)
				{
					return GetChild(i);
				}
			}
			return null;
		}

		private bool ScanElementAt(int start, int limit, int[] tagv, int[] contentStartv, int[] contentEndv, int[] startv, int[] nextv)
		{
			// tagidx start, length & contents; malformed lengths raise a decoding error
			return ScanElementIn(this.Data, start, limit, true, tagv, contentStartv, contentEndv, startv, nextv);
		}
		public void WriteTag(int tagValue)
		{
			// Writes the tag with a placeholder 0x80 length octet and pushes writer.Hl() as the
			// mark, which EndConstructed uses as the offset of this tag octet.
			PushMark((int)writer.Hl());
			try
			{
				writer.by(new byte[] { (byte)tagValue, unchecked((byte)0x80) });
			}
			catch (Exception ex) //IOException
			{
				throw new EngineException(ex);
			}
		}

		public void EndDefiniteLength()
		{
			EndConstructed(false); // definite form
		}

		public void EndConstructed(bool indefinite)
		{
			int tidx = PopMark();
			// The indefinite form keeps the 0x80 placeholder and appends the closing 00 00.
			if (indefinite)
			{ // keep indefinite form, close with end-of-contents
				try
				{
					writer.by(new byte[] { 0, 0 });
				}
				catch (Exception ex)
				{  // IOException
					throw new EngineException(ex);
				}
			}
			else
			{
				// The content starts two octets after the tag because WriteTag wrote exactly a tag
				// and a placeholder.
				int ctstart = tidx + 2; // tag and length octets
				int ctend = (int)writer.Hl();
				int length = ctend - ctstart;
				byte[] data = writer.Hf();
				if (length < 128)
				{
					data[tidx + 1] = (byte)length;
				}
				else
				{
					// For length 300, lbuf ends with 01 2C, p is 2, the placeholder becomes 0x82,
					// and the two octets are inserted after it.
					byte[] lbuf = new byte[4]; // max sencoded length
					int p = 0;
					int m = length;
					while (m > 0)
					{
						lbuf[3 - p] = (byte)(m & 0xFF);
						m >>= 8;
						p++;
					}
					data[tidx + 1] = (byte)(p | 0x80);
					// The insertion only shifts bytes after this tag; marks still on the stack
					// belong to enclosing tags at earlier offsets, so they stay valid.
					byte[] tmp = new byte[data.Length + p];
					System.Array.Copy(data, 0, tmp, 0, tidx + 2);
					System.Array.Copy(lbuf, 4 - p, tmp, tidx + 2, p);
					System.Array.Copy(data, tidx + 2, tmp, tidx + 2 + p, data.Length - tidx - 2);
					data = tmp;
				}
				writer.HZ();
				try
				{
					writer.by(data);
				}
				catch (Exception ex)
				{  // IOException
					throw new EngineException(ex);
				}
			}
		}

		public void WriteSequenceStart()
		{
			WriteTag(48);
		}

		public void EndConstructedDefault()
		{
			EndConstructedOption(false); // definite
		}

		public void EndConstructedOption(bool indefinite)
		{
			EndConstructed(indefinite);
		}

		private void PushMark(int index)
		{
			marks.Add(index);
		}

		private int PopMark()
		{
			// Raises 445 when EndConstructed has no matching WriteTag; the entry removed is the
			// most recent, so the marks behave as a stack.
			if (!(marks.Count > 0))
			{
				throw new EngineException(445, "Asn encoding error.");
			}
			int index = (int)(ListHelper.j(marks));
			marks.RemoveAt(marks.Count - 1);
			return index;
		}
	}

}

/*
 * Encodes and decodes BER (ASN.1 Basic Encoding Rules) elements, one identifier, length and
 * contents triple at a time. On the writing side, each Write* method sets identifier and calls an
 * Encode* method, which works out length, calls WriteHeader and then adds the contents.
 * EndSequence and EndSet wrap everything gathered so far into one constructed element, so inner
 * elements are written before the element that holds them. On the reading side, the code works on
 * data from position up to dataLength: ReadHeader fills identifier and length, Seek turns an
 * element index into a byte position, and the Read* methods leave their results in the internal
 * value fields. Append, HasCompleteElement and Compact let a caller feed bytes in pieces and drop
 * what was consumed.
 */
using System;
using System.IO;
using System.Text;

using nsoftware.core.j2cs;

namespace nsoftware.core
{
internal partial class BerElement
{

	//identifier definitions
	internal const int _BOOLEAN = 1;
	internal const int _INTEGER = 2;
	internal const int _BITSTRING = 3;
	internal const int _OCTETSTRING = 4;
	internal const int _NULL = 5;
	internal const int _OBJECTIDENTIFIER = 6;
	internal const int _ENUMERATED = 10;
	internal const int _SEQUENCE = 16;
	internal const int _SET = 17;
	internal const int _STANDARD = 0;
	internal const int _SHORTFORM = 64;
	internal const int _LONGFORM = 128;
	internal const int _INDEFINITEFORM = 192;
	internal const int _PRIMITIVE = 0;
	internal const int _CONSTRUCTED = 32;
	internal const int _CLASSMASK = 128;
	internal const int _TAGMASK = 31;
	internal const int _MORETAGS = 128;
	internal const int _MAXIDENTIFIERS = 255;
	private const int _INTEGERSIZE = 4;
	private const int _UNSIGNEDSIZE = 4;
	private const int _LONGSIZE = 8;

	/// <summary>
	/// Read side: data holds the received bytes, position is the next byte to read, and dataLength
	/// is the count of valid bytes in data.
	/// </summary>
	private byte[]			data;
	private int				position;
	private int				dataLength;
	/// <summary>
	/// Output side; WrapContents replaces it with a fresh one that holds the wrapped element, so a
	/// nested structure is built from the inside out.
	/// </summary>
	private ipw50k			writer;
	/// <summary>
	/// Results of the Read* methods; each one means something only after the matching read call.
	/// </summary>
	internal ulong			unsignedValue;
	internal int			intValue;
	internal long			longValue;
	internal byte[]			octets;
	internal byte[]			bitString;
	internal int[]			oid;
	internal ipw50v			oidString;
	internal BerElement		child;
	internal ipw50v			ipAddress;
	/// <summary>
	/// Seek cache: offset is the byte position where element number offsetIndex starts, so a
	/// forward seek carries on from there instead of from zero.
	/// </summary>
	private int				offset;
	private int				offsetIndex;
	/// <summary>
	/// Identifier and length of the header read last, or of the element being written.
	/// </summary>
	internal int			identifier;
	internal int			length;

	/// <summary>
	/// Both parts are copied into a fresh array and position is left unchanged, so reading carries
	/// on where it stopped.
	/// </summary>
	internal void Append(byte[] bytes) {
		byte[] previous = data;
		dataLength += bytes.Length;
		data = new byte[dataLength];
		ipw50s.a(previous,0,data,0,previous.Length);
		ipw50s.a(bytes,0,data,previous.Length,bytes.Length);
	}

	/// <summary>
	/// Only peeks: position, length and identifier are restored, so a following ReadOctets reads
	/// the same header again. Code 447 is what ReadByte, PeekByte and ReadLength raise when the
	/// buffer ends early, so it means not enough bytes yet; any other error is passed on.
	/// </summary>
	internal bool HasCompleteElement() {
		bool complete;
		int savedPosition, savedLength, savedIdentifier;
		savedPosition = position;
		savedLength = length;
		savedIdentifier = identifier;
		try {
			ReadHeader();
			complete = position+length-1 < data.Length;
		} catch (ipw50ax ex) {
			if (ex.b() == 447) {
				complete = false;
			} else {
				throw ex;
			}
		}
		position = savedPosition;
		length = savedLength;
		identifier = savedIdentifier;
		return complete;
	}

	/// <summary>
	/// Drops the bytes before position; for example, dataLength 10 with position 6 leaves the 4
	/// unread bytes starting at index 0.
	/// </summary>
	internal void Compact() {
		byte[] previous;
		dataLength -= position;
		previous = data;
		data = new byte[dataLength];
		ipw50s.a(previous,position,data,0,dataLength);
		position = 0;
	}

	internal void WriteRaw(byte[] bytes) {
		try {
			writer.c(bytes);
		} catch (IOException io) {
			throw new ipw50ax(io);
		}
	}

	internal void WriteOctetString(byte[] value, int tag) {
		identifier = tag;
		EncodeOctets(value);
	}

	internal void WriteOctetString(byte[] value) {
		identifier = 4;
		EncodeOctets(value);
	}

	internal void WriteInteger(int value, int tag) {
		identifier = tag;
		EncodeSigned(value);
	}

	internal void WriteInteger(int value) {
		identifier = 2;
		EncodeSigned(value);
	}

	internal void WriteUnsignedInteger(int value, int tag) {
		identifier = tag;
		EncodeUnsigned(value);
	}

	internal void WriteUnsignedInteger(int value) {
		identifier = 2;
		EncodeUnsigned(value);
	}

	internal void WriteLong(long value, int tag) {
		identifier = tag;
		EncodeLong(value);
	}

	internal void WriteLong(long value) {
		identifier = 2;
		EncodeLong(value);
	}

	internal void WriteBoolean(bool value, int tag) {
		identifier = tag;
		// True goes through the signed encoder, so -1 is written as the single byte FF.
		EncodeSigned(value ? -1 : 0);
	}

	internal void WriteBoolean(bool value) {
		identifier = 1;
		EncodeSigned(value ? -1 : 0);
	}

	internal void WriteSignedValue(int value, int tag) {
		identifier = tag;
		EncodeSigned(value);
	}

	internal void WriteEnumerated(int value) {
		identifier = 10;
		EncodeUnsigned(value);
	}

	internal void WriteOpaque(byte[] value, int tag) {
		identifier = tag;
		EncodeOctets(value);
	}

	internal void WriteOpaque(byte[] value) {
		identifier = 4;
		EncodeOctets(value);
	}

	internal void WriteHexString(ipw50v value, int tag) {
		identifier = tag;
		EncodeHexString(value);
	}

	internal void WriteHexString(ipw50v value) {
		identifier = 4;
		EncodeHexString(value);
	}

	internal void WriteNull(int tag) {
		identifier = tag;
		EncodeNull();
	}

	internal void WriteNull() {
		identifier = 5;
		EncodeNull();
	}

	internal void WriteObjectIdentifier(ipw50v value, int tag) {
		identifier = tag;
		EncodeObjectIdentifier(ParseObjectIdentifier(value));
	}

	internal void WriteObjectIdentifier(ipw50v value) {
		identifier = 6;
		EncodeObjectIdentifier(ParseObjectIdentifier(value));
	}

	internal void EndSequence(int tag) {
		identifier = tag;
		WrapContents();
	}

	internal void EndSequence() {
		// 48 is _SEQUENCE (16) plus _CONSTRUCTED (32); EndSet uses 49 for SET in the same way.
		identifier = 48;
		WrapContents();
	}

	/// <summary>
	/// The contents of the next element replace data, so later indexes count its children from
	/// zero, and the Seek cache is reset to match.
	/// </summary>
	internal void EnterContents() {
		byte[] contents;
		ReadHeader();
		contents = new byte[length];
		ipw50s.a(data,position,contents,0,length);
		data = contents;
		dataLength = length;
		position = 0;
		offset = offsetIndex = 0;
	}

	internal void EndSet(int tag) {
		identifier = tag;
		WrapContents();
	}

	internal void EndSet() {
		identifier = 49;
		WrapContents();
	}

	/// <summary>
	/// Any character that is not a digit ends a run of digits, and the loop runs one step past the
	/// end so the last run is closed too; for example, "1.3.6" gives [1, 3, 6]. More than 255 parts
	/// raises 445.
	/// </summary>
	internal static int[] ParseObjectIdentifier(ipw50v value) {
		int[] parts = new int[255];
		int count = 0;
		int start = 0;
		int end = 0;
		int size, index;
		for (size = value.d(), index = 0; index <= size; index++) {
			if (index < size && Char.IsDigit(value.b(index))) {
				end++;
			} else {
				if (count >= parts.Length) {
					throw new ipw50ax(445);
				}
				parts[count] = (int) long.Parse(value.a(start,end));
				count++;
				start = end = (index + 1);
			}
		}
		int[] result = new int[count];
		ipw50s.a(parts,0,result,0,count);
		return result;
	}

	internal static ipw50v FormatObjectIdentifier(int[] parts) {
		StringBuilder builder = new StringBuilder();
		int count, index;

		for (count = parts.Length, index = 0; index < count; index++) {
			// Masking with 0xFFFFFFFF prints each part as unsigned, so -1 appears as 4294967295.
			builder.Append(0xFFFFFFFFL & parts[index]);
			if (index < count-1) {
				builder.Append('.');
			}
		}
		ipw50v result = ipw50v.a(builder.ToString());
		return result;
	}

	/// <summary>
	/// Everything written so far becomes the contents of one element with the current identifier.
	/// Lengths under 128 take one byte; longer ones use 0x82 and two bytes, so 300 becomes 82 01
	/// 2C.
	/// </summary>
	internal void WrapContents() {
		ipw50k wrapped = new ipw50k();
		byte[] contents = writer.c();

		uint contentLength = (uint) contents.Length;
		wrapped.b(identifier);
		if (contentLength < 128) {
			wrapped.b(contentLength);
		}
		else {
			wrapped.b(130);
			wrapped.b(contentLength >> 8);
			wrapped.b(contentLength);
		}
		try {
			wrapped.c(contents);
		} catch (IOException io) {
			throw new ipw50ax(io);
		}
		writer = wrapped;
	}

	/// <summary>
	/// Example: 200 (0x000000C8) loses two zero bytes, then the third check sees bit 23 set, so
	/// length stays 2 and the bytes are 00 C8, the zero keeping the value positive. The nine-bit
	/// mask drops a byte only when the top bit of the next byte already carries the same sign.
	/// </summary>
	internal void EncodeSigned(int value) {
		// leading bytes that only repeat the sign are dropped
		uint mask = 0xFF800000;

		length = 4;
		while (((value & mask) == 0 || (value & mask) == mask) && length > 1) {
			length--;
			value = value << 8;
		}

		WriteHeader();
		//position the mask in the initial and leftmost position
		mask = 0xFF000000;
		while(length > 0) {
			writer.a((byte)((value & mask) >> 24));
			value = value << 8;
			length--;
		}
	}

	/// <summary>
	/// The value is treated as unsigned: 0x80000000 gets a zero pad and becomes 00 80 00 00 00,
	/// while 128 shrinks to 00 80 because the nine-bit test stops above a byte whose top bit is
	/// set. The pad counts in length for WriteHeader and is then taken off, so the loop handles
	/// only the value bytes.
	/// </summary>
	internal void EncodeUnsigned(int value) {
		bool padded = false;

		length = 4;
		// a set high bit needs a leading zero byte
		uint mask = 0xFF000000;
		if ((((value & mask) >> 24) & 0x80) != 0) {
			padded = true;
			length++;
		}

		mask = 0xFF800000;
		while (((value & mask) == 0) && length > 1) {
			length--;
			value <<= 8;
		}

		WriteHeader();
		if (padded) {
			writer.b(0);
			length--;
		}
		mask = 0xFF000000;
		while(length > 0) {
			writer.a((byte)((value & mask) >> 24));
			value <<= 8;
			length--;
		}
	}

	/// <summary>
	/// Uses all eight bytes every time, plus a zero pad when the top bit is set; nothing is
	/// trimmed, so 1 becomes seven 00 bytes followed by 01.
	/// </summary>
	internal void EncodeLong(long value) {
		bool padded = false;

		length = 8;
		uint low = (uint) (value & 0xFFFFFFFFL);
		uint high = (uint) (value >> 32);
		uint mask = 0xFF000000;
		if ((((high & mask) >> 24) & 0x80) != 0) {
			padded = true;
			length++;
		}
		WriteHeader();

		if (padded) {
			writer.b(0);
			length--;
		}
		while(length > 0) {
			writer.a((byte)((high & mask) >> 24));
			// high and low act as one 64-bit register shifted left by one byte per step, with the
			// top byte of low moving into high.
			high = (high << 8) | ((low & mask) >> 24);
			low = low << 8;
			length--;
		}
	}

	internal void EncodeOctets(byte[] value) {
		if (value == null) {
			throw new ipw50ax(445);
		}

		length = value.Length;
		WriteHeader();
		try {
			writer.c(value);
		} catch(IOException io) {
			throw new ipw50ax(io);
		}
	}

	/// <summary>
	/// In a BIT STRING the first octet counts the unused bits of the last octet, so it must be 0 to
	/// 7.
	/// </summary>
	internal void EncodeBitString(byte[] value) {
		if (value == null || value.Length==0 || value[0]>7) {
			throw new ipw50ax(445);
		}
		EncodeOctets(value);
	}

	internal void EncodeHexString(ipw50v value) {
		// An ipw50o raised during conversion is turned into 445, the code used here for other bad
		// input.
		try {
			EncodeOctets(ipw50h.a(ipw50h.c(value)));
		} catch(ipw50o) {
			throw new ipw50ax(445);
		}
	}

	internal void EncodeNull() {
		length = 0;
		WriteHeader();
	}

	/// <summary>
	/// The first two parts share one subidentifier, 40 * first + second, so 1.3.6 starts with 43;
	/// with fewer than two parts, a single zero stands in for them. The other parts use base 128,
	/// with the high bit set on every byte except the last, so 300 becomes 82 2C.
	/// </summary>
	private void EncodeObjectIdentifier(int[] parts) {
		int count = parts.Length;
		int index = 0;
		uint value, mask, probe;
		int shift, probeShift;
		ipw50k encoded = new ipw50k();
		if (count < 2) {
			encoded.b(0);
			index++;
		} else {
			encoded.b(40 * parts[0] + parts[1]);
			index += 2;
		}

		while (index < count) {
			value = (uint) parts[index++];
			if (value < 127) {
				encoded.b(value);
			}
			else {
				mask = 127;
				shift = 0;
				probe = 127;
				probeShift = 0;
				// Finds the highest 7-bit group that holds a set bit; probe becomes zero once the
				// group at bit 28 shifts out of 32 bits. For 300, mask ends as 127 << 7 with shift
				// 7.
				while (probe != 0) {
					if ((value & probe) != 0) {
						mask = probe;
						shift = probeShift;
					}
					probe <<= 7;
					probeShift += 7;
				}
				while (mask != 127) {
					// The group at bit 28 has only four bits, so shifting its mask right gives
					// 0x1E00000; the mask is widened to the full 7-bit group at bit 21.
					if (mask == 0x1E00000) {
						mask = 0xFE00000;
					}
					encoded.b(((value & mask) >> shift) | 0x80);
					mask >>= 7;
					shift -= 7;
				}
				encoded.b(value & mask);
			}
		}
		byte[] contents = encoded.c();
		length = contents.Length;
		WriteHeader();
		try {
			writer.c(contents);
		} catch (IOException io) {
			throw new ipw50ax(io);
		}
	}

	/// <summary>
	/// Returns null until a whole element has arrived; otherwise it consumes the element and builds
	/// a new one from its contents and identifier.
	/// </summary>
	internal BerElement ReadElement() {
		BerElement element = null;
		if (HasCompleteElement()) {
			ReadOctets();
			element = new BerElement(octets,identifier);
		}
		return element;
	}

	internal void ReadChild(int index) {
		ReadOctets(index);
		child = new BerElement(octets,identifier);
	}


	/// <summary>
	/// Sign-extends from the first contents byte, which PeekByte returns as signed: FF 38 starts
	/// from -1 and gives -200. More than four bytes raises 446.
	/// </summary>
	internal void ReadInteger(int index) {
		Seek(index);
		ReadHeader();
		if (length > 4) {
			throw new ipw50ax(446);
		}
		if (PeekByte() < 0) {
			uint allBits = 0xFFFFFFFF;
			intValue =  (int) allBits;
		}else {
			intValue = 0;
		}
		for (int i = 0;i < length;i++) {
			intValue = (intValue<<8) | ReadByte();
		}
	}

	/// <summary>
	/// A fifth byte is accepted only when the first byte is the zero pad that EncodeUnsigned adds.
	/// </summary>
	internal void ReadUnsigned(int index) {
		Seek(index);
		ReadHeader();
		int first = PeekByte();
		if (length > 5 || (length == 5 && first != 0)) {
			throw new ipw50ax(446);
		}
		if (first < 0) {
			//negative
			unsignedValue = 0xFFFFFFFF;
		}else {
			unsignedValue = 0;
		}
		for (int i = 0;i < length;i++) {
			unsignedValue = (unsignedValue<<8) | (uint)ReadByte();
		}
	}
	
	/// <summary>
	/// Follows the same scheme with 64-bit limits: up to eight bytes, or nine when the first is
	/// zero.
	/// </summary>
	internal  void ReadLong(int index) {
		Seek(index);
		ReadHeader();
		int first = PeekByte();
		if (length > 9 || (length == 9 && first != 0)) {
			throw new ipw50ax(446);
		}
		if (first < 0) {
			// negative
			longValue = unchecked((long) 0xFFFFFFFFffffffff);
		}else {
			longValue = 0;
		}
		for (int i = 0;i < length;i++) {
			longValue = (longValue<<8) | (ReadByte() & 0x0FF);
		}

	}

	internal void ReadOctets(int index) {
		Seek(index);
		ReadOctets();
	}

	/// <summary>
	/// Reads at the current position without seeking, and moves past the contents so the next
	/// element follows.
	/// </summary>
	internal void ReadOctets() {
		ReadHeader();
		octets = new byte[length];
		ipw50s.a(data,position,octets,0,length);
		position = position+length;
	}

	/// <summary>
	/// Exactly four octets are required; they are formatted as dotted decimal text.
	/// </summary>
	internal void ReadIpAddress(int index) {
		ReadOctets(index);
		if (octets.Length != 4) {
			throw new ipw50ax(446);
		}
		ipAddress = ipw50v.a(""+(octets[0] & 0xff)+"."+(octets[1] & 0xff)+"."+(octets[2] & 0xff)+"."+(octets[3] & 0xff));
	}

	internal void ReadBitString() {
		ReadOctets();
		if (length == 0 || octets[0] > 7) {
			throw new ipw50ax(446);
		}
		bitString = new byte[length];
		ipw50s.a(octets,0,bitString,0,length);
	}

	/// <summary>
	/// Subidentifiers fill parts from index 1, leaving slot 0 free for splitting the first one: 2B
	/// 06 01 gives 43, 6, 1, and 43 splits into 1 and 3, so oid is 1.3.6.1. The check before each
	/// shift rejects a value whose top seven bits are set, because the shift by seven would
	/// overflow it.
	/// </summary>
	internal void ReadObjectIdentifier(int index) {
		int value;
		int count = 1;
		int[] parts = new int[255];
		Seek(index);
		ReadHeader();
		if (length == 0) {
			throw new ipw50ax(446);
		}
		int remaining = length;

		while (remaining > 0) {
			value = 0;
			int current;
			do {
				current = ReadByte();
				if ((value&4261412864L) != 0) {
					throw new ipw50ax(446);
				}
				value = (value<<7) + (current & ~0x80);
				remaining--;
			} while ((current & 128) != 0);

			if (count >= parts.Length) {
				throw new ipw50ax(446);
			}
			parts[count++] = value;
		}
		oid = new int[count];
		ipw50s.a(parts,0,oid,0,count);
		value = oid[1];
		oid[0] = (value / 40);
		oid[1] = (value % 40);
	}

	internal void ReadObjectIdentifierString(int index) {
		ReadObjectIdentifier(index);
		oidString = FormatObjectIdentifier(oid);
	}

	internal void ReadNull() {
		ReadHeader();
		if(length != 0) {
			throw new ipw50ax(446);
		}
	}

	internal void WriteHeader() {
		writer.b(identifier);
		WriteLength();
	}

	/// <summary>
	/// A low five-bit field of all ones marks a multi-byte tag, which is refused with 305.
	/// </summary>
	internal void ReadHeader() {
		identifier = ReadByte();
		if ((identifier&_TAGMASK) == _TAGMASK) {
			throw new ipw50ax(305);
		}
		ReadLength();
	}

	/// <summary>
	/// Example: 100 takes one byte, 200 becomes 81 C8 and 300 becomes 82 01 2C.
	/// </summary>
	internal void WriteLength() {
		if (length < 128) {
			writer.b(length);
		} else if (length < 255) {
			writer.b(129);
			writer.b(length);
		} else {
			writer.b(130);
			writer.b((uint) length >> 8);
			writer.b(length);
		}
	}

	/// <summary>
	/// In long form, the low seven bits say how many length bytes follow, from 1 to 4, so 82 01 2C
	/// is 300. A 4-byte length with its top bit set turns negative and is rejected. A length past
	/// the end of the buffer raises 447, which HasCompleteElement takes to mean data is still
	/// arriving.
	/// </summary>
	internal void ReadLength() {
		int first = ReadByte();
		if ((first & 128) > 0) {
			first = (byte) (first & ~0x80);
			if (first == 0) {
				throw new ipw50ax(446);
			}
			if (first > 4) {
				throw new ipw50ax(446);
			}
			length = 0;
			for (int i = 0; i < first; i++) {
				length = (length << 8) | ReadByte();
			}
			if (length < 0) {
				throw new ipw50ax(446);
			}
		}else {
			length = first;
		}
		if (length > dataLength - position) {
			throw new ipw50ax(447);
		}
	}

	/// <summary>
	/// Unlike ReadByte, it does not advance and returns the byte sign-extended, so readers can spot
	/// a negative first byte.
	/// </summary>
	internal int PeekByte() {
		int value;
		if (position < dataLength) {
			value = (int)(sbyte)data[position];
		} else {
			throw new ipw50ax(447);
		}
		return value;
	}

	internal int ReadByte() {
		int value;
		if (position < dataLength) {
			value = (int)data[position++] & 255;
		} else {
			throw new ipw50ax(447);
		}
		return value;
	}

	/// <summary>
	/// Element index is counted within data, and each element is skipped using its header length.
	/// Seeking backward restarts from zero, while Seek(1) then Seek(3) skips only two elements from
	/// the cached offset.
	/// </summary>
	internal void Seek(int  index) {
		if (index < offsetIndex) {
			offsetIndex = offset = 0;
		}
		position = offset;
		while (offsetIndex < index) {
			ReadHeader();	// identifier and length
			position+=length;  // skip the contents
			offsetIndex++;
		}
		offset = position;
	}

	internal byte[] GetBytes() {
		byte[] bytes = writer.c();
		return bytes;
	}
}
}

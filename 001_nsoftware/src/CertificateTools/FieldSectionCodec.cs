/*
 * Encodes and decodes QPACK field sections for one HTTP/3 connection, using a fixed static table,
 * encoderTable for sent sections, and decoderTable, which only ProcessEncoderInstructions fills
 * from the peer's encoder stream. DecodeFieldSection resolves dynamic references against
 * decoderTable and may write a Section Acknowledgement, while ProcessEncoderInstructions writes an
 * Insert Count Increment. Local limits govern decoding and peer limits only the encoder's prefix,
 * so the local SetTableLimits call must come first: with maxTableCapacity at 0, any nonzero
 * capacity instruction or encoded insert count is rejected.
 */
using System;
using System.Text;
using Asn1Support;

namespace CertificateTools
{
    internal class FieldSectionCodec
    {
		public const int RequiredInsertCountError	= 512;
		public const int EncoderStreamError	= 513;
		public const int InvalidFieldLine	= 514;

		private Http3Connection connection;
		
		private bool useHuffman = false;
        private long maxTableCapacity;	// Max Table Capacity
        private long blockedStreams;	// Blocked Streams
		private long peerMaxTableCapacity = 0;
		private long peerBlockedStreams = 0;
		
		private HeaderTable staticTable = new HeaderTable(false);
		private HeaderTable encoderTable = new HeaderTable(true);
		private HeaderTable decoderTable  = new HeaderTable(true);

		public FieldSectionCodec( Http3Connection e)
		{
			connection = e;
		}

		// Function to encode headers
		public void EncodeFieldSection( ObjectList headers, FrameBuffer encoderStream, FrameBuffer fieldSection)
		{
			FrameBuffer encoderInstructions = new FrameBuffer();
			FrameBuffer fieldLines = new FrameBuffer();
			FrameBuffer prefix = new FrameBuffer();
			long insertCount = encoderTable.GetInsertCount();
			long largestReference = 0;

			for( int i = 0; i < headers.Count; i += 2)
			{
				string name = ((string)headers[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string value = (string)headers[i+1];
				int staticIndex = -1, 
					staticNameIndex = -1, 
					dynamicIndex = -1, 
					dynamicNameIndex = -1;

				// Look up in static, named and dynamic table
				staticIndex = staticTable.FindExactMatch(name, value);
				if (staticIndex >= 0)
				{
					WriteIndexedFieldLine(fieldLines, true, staticIndex, -1);
					continue;
				}
				else
				{
					dynamicIndex = encoderTable.FindExactMatch(name, value);
					if (dynamicIndex < 0)
					{
						staticNameIndex = staticTable.FindNameMatch(name);
						if (staticNameIndex < 0)
						{
							dynamicNameIndex = encoderTable.FindNameMatch(name);
						}

						if (ShouldIndex(name, value) && encoderTable.IsNameEligible(name, value))
						{
							WriteInsertInstruction(encoderInstructions, staticNameIndex, dynamicNameIndex, name, value, useHuffman);
							dynamicIndex = encoderTable.AddEntry(name, value);
						}
					}

					if (dynamicIndex < 0)
					{
						// Not in dynamic
						if (dynamicNameIndex >= 0)
						{
							// Name in dynamic, literal with name ref to dynamic
							WriteLiteralWithNameRef(fieldLines, false, dynamicNameIndex, insertCount, value, useHuffman);
							if (dynamicNameIndex > largestReference)
							{
								largestReference = dynamicNameIndex;
							}
						}
						else if (staticNameIndex >= 0)
						{
							// Name in static, literal with name ref to static
							WriteLiteralWithNameRef(fieldLines, true, staticNameIndex, -1, value, useHuffman);
						}
						else
						{
							// Not in table, literal name
							WriteLiteralWithLiteralName(fieldLines, name, value, useHuffman);
						}
					}
					else
					{
						if (dynamicIndex > largestReference)
						{
							largestReference = dynamicIndex;
						}
						WriteIndexedFieldLine(fieldLines, false, dynamicIndex, insertCount);
					}

				}
			}

			// With largestReference still 0, both prefix fields are one zero byte each: the
			// encoded insert count under an 8-bit prefix, then the delta base under 7 bits.
			if (largestReference == 0)
			{
				// Do not reference dynamic table
				WriteInteger(prefix, 0, 0, 8);
				WriteInteger(prefix, 0, 0, 7);
			}
			else
			{
				// Example: peerMaxTableCapacity 4096 gives 128 entries and a divisor of 256, so
				// largestReference 5 encodes as 5 / 256 + 1 = 1.
				long encodedInsertCount = largestReference / (2 * (peerMaxTableCapacity / 32)) + 1;
				WriteInteger(prefix, 0, encodedInsertCount, 8);
				// Bit 0x80 is the delta sign. With insertCount 7 and largestReference 5, this
				// writes 2 with the sign clear; with insertCount 3 it writes 5 - 3 - 1 = 1 with
				// the sign set.
				if (insertCount >= largestReference)
				{
					WriteInteger(prefix, 0, insertCount - largestReference, 7);
				}
				else 
				{
					WriteInteger(prefix, 0x80, largestReference - insertCount - 1, 7);
				}
			}


			encoderStream._7ph(encoderInstructions._u7I());
			fieldSection._7ph(prefix._u7I());
			fieldSection._7ph(fieldLines._u7I());
		}
		
		// Function to decode headers
		public void DecodeFieldSection( byte[] data, ObjectList headers, long streamId, FrameBuffer decoderStream)
		{
			FrameBuffer buffer = new FrameBuffer(data);
			long requiredInsertCount = 0, 
				baseIndex = 0;

			// Decode Field section prefix
			long encodedInsertCount = ReadInteger(buffer, 8);
			// The sign is bit 0x80 of the delta base's first byte, so it is sampled before
			// ReadInteger reads that integer.
			byte sign = (byte)((buffer._Ish(buffer._2ej()) & 0x80) >> 7);
			long deltaBase = ReadInteger(buffer, 7);
			long maxEntries = maxTableCapacity / 32,
				fullRange = 2 * maxEntries;
			bool referencesDynamic;

			if (encodedInsertCount == 0)
			{
				// Do not reference dynamic table
				requiredInsertCount = 0;
			}
			else
			{
				// With maxTableCapacity below 32, fullRange is 0 and every nonzero value fails
				// here, which also keeps the division below from dividing by zero.
				if (encodedInsertCount > fullRange)
				{
					throw new NativeException(FieldSectionCodec.RequiredInsertCountError, "Failed to parse RequiredInsertCount");
				}

				long maxValue = decoderTable.droppedEntryCount + maxEntries;
				// Example: maxTableCapacity 4096 gives maxEntries 128 and fullRange 256; with
				// droppedEntryCount 0, maxValue is 128 and an encoded 5 yields 0 * 256 + 5 - 1 =
				// 4. A result above maxValue is moved back one full range, and one that cannot
				// move back, or that lands on 0, is rejected.
				requiredInsertCount = maxValue / fullRange * fullRange + encodedInsertCount - 1;

				if (requiredInsertCount > maxValue)
				{
					if (requiredInsertCount <= fullRange)
					{
						throw new NativeException(FieldSectionCodec.RequiredInsertCountError, "Failed to parse RequiredInsertCount");
					}

					requiredInsertCount -= fullRange;
				}

				if (requiredInsertCount == 0)
				{
					throw new NativeException(FieldSectionCodec.RequiredInsertCountError, "Failed to parse RequiredInsertCount");
				}
			}


			// With that required count of 4 and a delta of 2, the base is 6 when the sign is clear
			// and 4 - 2 - 1 = 1 when it is set.
			if (sign == 0)
			{
				baseIndex = requiredInsertCount + deltaBase;
			}
			else
			{
				baseIndex = requiredInsertCount - deltaBase - 1;
			}


			referencesDynamic = false;
			while (buffer._Scf() > 0)
			{
				string name = "",
					value = "";
				// First-byte patterns: 1xxxxxxx indexed, 0001xxxx post-base indexed, 01xxxxxx
				// literal with name reference, 0000xxxx literal with post-base name reference,
				// 001xxxxx literal with literal name. Each pass adds one name and one value, so
				// headers grows in pairs.
				byte first = buffer._Ish(buffer._2ej());

				// Decode a section of header fields
				if ((first & 0x80) == 0x80)
				{
					// Index field line
					bool isStatic = (first & 0x40) == 0x40;
					// Bit 0x40 picks the static table; a dynamic index goes to GetEntry unchanged,
					// and GetEntry subtracts droppedEntryCount from it.
					long index = ReadInteger(buffer, 6);
					HeaderField field = GetTableEntry(isStatic ? staticTable : decoderTable, index, FieldSectionCodec.InvalidFieldLine);
					name = field.GetName();
					value = field.GetValue();

					if (!isStatic)
					{
						referencesDynamic = true;
					}
				}
				else if (( first & 0xF0 ) == 0x10)
				{
					// Index field line with post-base index
					long postBaseIndex = baseIndex + ReadInteger(buffer, 4);
					HeaderField field = GetTableEntry(decoderTable, postBaseIndex, FieldSectionCodec.InvalidFieldLine);
					name = field.GetName();
					value = field.GetValue();

					referencesDynamic = true;
				}
				else if (( first & 0xC0 ) == 0x40)
				{
					// Literal field line with name reference already named
					bool isStatic = (first & 0x10) == 0x10;
					long  nameIndex = ReadInteger(buffer, 4);
					name = GetTableEntry(isStatic ? staticTable : decoderTable, nameIndex, FieldSectionCodec.InvalidFieldLine).GetName();
					value = DecodeString(buffer, 7);

					if (!isStatic)
					{
						referencesDynamic = true;
					}
				}
				else if ((( first & 0xF0 ) == 0x00)) 
				{
					// Literal field line with post-base name reference
					long postBaseIndex = baseIndex + ReadInteger(buffer, 3);
					name = GetTableEntry(decoderTable, postBaseIndex, FieldSectionCodec.InvalidFieldLine).GetName();
					value = DecodeString(buffer, 7);

					referencesDynamic = true;
				}
				else if ((( first & 0xE0 ) == 0x20))
				{
					// Literal field line with literal name
					name = DecodeString(buffer, 3);
					// The literal name uses a 3-bit length prefix, so its Huffman flag is 0x08;
					// the value uses a 7-bit prefix and flag 0x80.
					value = DecodeString(buffer, 7);
				}
				else
				{
					throw new NativeException(FieldSectionCodec.InvalidFieldLine, "Invalid field line representation: " + first.ToString());
				}

				headers.Add(name);
				headers.Add(value);
			}

			// Section Acknowledgement
			if (referencesDynamic && requiredInsertCount > 0)
			{
				// Sent only if some line used decoderTable and inserts were required: the stream
				// ID is written under a 7-bit prefix with flag 0x80.
				WriteInteger(decoderStream, 0x80, streamId, 7);
				connection.Log(3, "[Decoder Instruction]: Section Acknowledgement", "Info");
			}
		}

		public void SetTableLimits( bool local, long maxCapacity, long blocked)
		{
			if (local)
			{
				maxTableCapacity = maxCapacity;
				blockedStreams = blocked;
			}
			else
			{
				peerMaxTableCapacity = maxCapacity;
				peerBlockedStreams = blocked;
			}
		}

		/// <summary>
		/// Applies the peer's encoder-stream instructions in order (001xxxxx set capacity, 1xxxxxxx
		/// insert with name reference, 01xxxxxx insert with literal name, 000xxxxx duplicate), then
		/// reports how many entries were added.
		/// </summary>
		public void ProcessEncoderInstructions( PacketBuffer instructions, FrameBuffer decoderStream)
		{
			long previousInsertCount = decoderTable.GetInsertCount();
			while (instructions._Scf() > 0)
			{
				byte first = instructions._Ish(instructions._2ej());
				if ((first & 0xE0) == 0x20)
				{
					long capacity = ReadInteger(instructions, 5);
					if (capacity > maxTableCapacity)
					{
						throw new NativeException(FieldSectionCodec.EncoderStreamError, "Dynamic Table Capacity(" + capacity.ToString() + ") exceeds the Max Table Capacity(" + maxTableCapacity.ToString() + ")");
					}
					connection.Log(3, "[Encoder Instruction]: Set Dynamic Table Capacity: " + decoderTable.GetCapacity().ToString() + " -> " + capacity.ToString(), "Info");
					decoderTable.SetCapacity(capacity);
				}
				else if ((first & 0x80) == 0x80)
				{
					bool isStatic = (first & 0x40) == 0x40;
					long nameIndex = ReadInteger(instructions, 6);
					string name = GetTableEntry(isStatic ? staticTable : decoderTable, nameIndex, FieldSectionCodec.EncoderStreamError).GetName();
					string value = DecodeString(instructions, 7);
					AddDecoderEntry(name, value);
					connection.Log(3, "[Encoder Instruction]: Insert With Name Reference: " + name + ":" + value, "Info");
				}
				else if ((first & 0xC0) == 0x40)
				{
					string name = DecodeString(instructions, 5);
					string value = DecodeString(instructions, 7);
					AddDecoderEntry(name, value);
					connection.Log(3, "[Encoder Instruction]: Insert With Literal Name: " + name + ":" + value, "Info");
				}
				else if ((first & 0xE0) == 0x00)
				{
					long index = ReadInteger(instructions, 5);
					HeaderField field = GetTableEntry(decoderTable, index, FieldSectionCodec.EncoderStreamError);
					AddDecoderEntry(field.GetName(), field.GetValue());
					connection.Log(3, "[Encoder Instruction]: Duplicate: " + field.GetName() + ":" + field.GetValue(), "Info");
				}
				else
				{
					throw new NativeException(FieldSectionCodec.EncoderStreamError, "Unknown Encoder instruction: " + first.ToString());
				}
			}

			instructions._6ee(0, instructions._2ej());
			instructions._1ZI();
			decoderStream.Clear();
			// Example: 3 entries before and 5 after give an increment of 2, written as one byte
			// 0x02 under the 6-bit prefix with no flag bits.
			if (decoderTable.GetInsertCount() > previousInsertCount)
			{
				long increment = decoderTable.GetInsertCount() - previousInsertCount;
				WriteInteger(decoderStream, 0, increment, 6);
				connection.Log(3, "[Decoder Instruction]: Insert Count Increment: " + increment.ToString(), "Info");
			}
		}

		public void ProcessDecoderInstructions(PacketBuffer e)
		{

		}

		private static HeaderField GetTableEntry( HeaderTable table, long index, int errorCode)
		{
			// Indices outside 0..int.MaxValue become null before the int cast, so they fail
			// through the same exception as missing entries, carrying the caller's error code.
			HeaderField field = (index >= 0 && index <= int.MaxValue) ? table.GetEntry((int)index) : null;
			if (field == null)
			{
				throw new NativeException(errorCode, "Invalid table index: " + index.ToString());
			}
			return field;
		}

		private void AddDecoderEntry( string name, string value)
		{
			// Example: a 4-character name and a 5-character value cost 4 + 5 + 32 = 41. An entry
			// larger than the whole capacity is reported as an encoder-stream error instead of
			// being added.
			long entrySize = name.Length + value.Length + 32;
			if (entrySize > decoderTable.GetCapacity())
			{
				throw new NativeException(FieldSectionCodec.EncoderStreamError, "Entry size(" + entrySize.ToString() + ") exceeds the Dynamic Table Capacity(" + decoderTable.GetCapacity().ToString() + ")");
			}
			decoderTable.AddEntry(name, value);
		}

		private bool ShouldIndex( string name, string value)
		{
			return false;
		}

		private void WriteInsertInstruction( FrameBuffer buffer, int staticIndex, int dynamicIndex, string name, string value, bool huffman)
		{
			byte first;
			if (staticIndex >= 0 || dynamicIndex >= 0)
			{
				first = 0x80;
				if (staticIndex >= 0)
				{
					first |= 0x40;
				}
				WriteInteger(buffer, first, staticIndex >= 0 ? staticIndex : dynamicIndex, 6);
				buffer._7ph(EncodeString(value, 7, huffman));
			}
			else
			{
				byte prefix = 0x40;
				byte[] encodedName = EncodeString(name, 5, huffman);
				encodedName[0] |= prefix;
				buffer._7ph(encodedName);
				buffer._7ph(EncodeString(value, 7, huffman));
			}
			return;
		}

		private void WriteIndexedFieldLine( FrameBuffer buffer, bool isStatic, int index, long baseIndex)
		{
			byte prefix;
			// Dynamic indices at or above the base take the post-base form 0001xxxx, with the
			// difference under 4 bits; all others are 1Txxxxxx with a 6-bit index.
			if (!isStatic && index >= baseIndex)
			{
				prefix = 0x10;
				WriteInteger(buffer, prefix, index - baseIndex, 4);
			} 
			else
			{
				byte indexedPrefix = 0x80;
				if (isStatic)
				{
					indexedPrefix |= 0x40;
				}
				WriteInteger(buffer, indexedPrefix, index, 6);
			}
			return;
		}

		private void WriteLiteralWithNameRef( FrameBuffer buffer, bool isStatic, int index, long baseIndex, string value, bool huffman)
		{
			if (!isStatic && index >= baseIndex)
			{
				byte postBasePrefix = 0x08;
				WriteInteger(buffer, postBasePrefix, index - baseIndex, 3);
			} else 
			{
				byte prefix = 0x40;
				if (isStatic)
				{
					prefix |= 0x10;
				}
				WriteInteger(buffer, prefix, index, 4);
			}
			buffer._7ph(EncodeString(value, 7, huffman));
		}

		private void WriteLiteralWithLiteralName( FrameBuffer buffer, string name, string value, bool huffman)
		{
			byte[] encodedName = EncodeString(name, 3, huffman);
			encodedName[0] |= 32;
			buffer._7ph(encodedName);
			buffer._7ph(EncodeString(value, 7, huffman));
		}

        /// <summary>
        /// With huffman, the flag bit just above the length prefix is set and the length counts
        /// encoded bytes; otherwise no flag is set and the length is text.Length.
        /// </summary>
        private byte[] EncodeString(string text, int prefixBits, bool huffman)
        {
			FrameBuffer retVal = new FrameBuffer();
			if (huffman)
			{
				byte[] encoded = HuffmanCoder._Azf(text);
				FieldSectionCodec.WriteInteger(retVal, 1 << prefixBits, encoded.Length, prefixBits);
				retVal._i1D(encoded, 0, encoded.Length);
			} else 
			{
				FieldSectionCodec.WriteInteger(retVal, 0, text.Length, prefixBits);
				retVal._7ph(StringUtil._sWE(text));
			}
			return retVal._u7I();
        }

		private string DecodeString( FrameBuffer buffer, int prefixBits)
		{
			// The Huffman flag is the bit just above the prefix and is read before ReadInteger
			// runs; a length beyond _Scf() is rejected before any bytes are taken.
			bool isHuffman = (buffer._Ish(buffer._2ej()) & (1 << prefixBits)) != 0;
			long length = ReadInteger(buffer, prefixBits);
			if (length > buffer._Scf())
			{
				throw new NativeException(FieldSectionCodec.InvalidFieldLine, "String length(" + length.ToString() + ") exceeds the remaining data");
			}
			byte[] bytes = buffer._WE((int)length);
			if (!isHuffman) return StringUtil._JMG(bytes);
			return HuffmanCoder._1Mh(bytes);
		}

		/// <summary>
		/// Flags are ORed into the first byte afterwards, above the prefix. Example with 5 bits: 10
		/// is a single byte, while 1337 gives 31, then 1306 in 7-bit groups low first: 154 (26 plus
		/// the continuation bit) and 10. A value equal to the prefix maximum still takes the long
		/// form and ends in a 0 byte.
		/// </summary>
		private static void WriteInteger( FrameBuffer buffer, int flags, long value, int prefixBits)
		{
			int position = buffer._2ej();
			int maxPrefix = (1 << prefixBits) - 1;
			if (value < maxPrefix)
			{
				buffer._Oyj((byte)(value & 0xFF));
			} 
			else 
			{
				buffer._Oyj((byte)(maxPrefix & 0xFF));
				value -= maxPrefix;
				for(; value >= 128; value /= 128)
				{
					buffer._Oyj((byte)((value % 128 + 128) & 0xFF));
				}
				buffer._Oyj((byte)(value & 0xFF));
			}

			buffer._Rsh(position, (byte)(buffer._Ish(position) | flags));
		}

		/// <summary>
		/// Reverses WriteInteger: a prefix value below the mask returns at once; otherwise 7-bit
		/// groups are added low first while the continuation bit is set. So 31, 154, 10 under 5
		/// bits gives 31 + 26 + 1280 = 1337.
		/// </summary>
		private static long ReadInteger( FrameBuffer buffer, int prefixBits)
		{
			int mask = (1 << prefixBits) - 1;
			long value = buffer._ACc() & 0xFF & mask;
			if (value < mask)
			{
				return value;
			}

			int shift = 0;
			int b;
			do
			{
				// At most eight continuation bytes are accepted (shifts 0 through 49), which keeps
				// the sum inside a long.
				if (shift > 49)
				{
					throw new NativeException(FieldSectionCodec.InvalidFieldLine, "Integer value too large");
				}
				b = buffer._ACc() & 0xFF;
				value += (long)(b & 127) << shift;
				shift += 7;
			} while ((b & 128) == 128);

			return value;
		}
	}
}

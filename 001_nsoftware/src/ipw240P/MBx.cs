using System;

namespace ipw240P
{
	internal sealed class MBx :  MNJ
	{
		private bool compressData = false;
		private euL messageData = new euL();
		private euL tempBuffer = new euL();
		private int timeout = 0;
		private bool messageReceived = false;
		private McQ owner = null;

		// write context: pairs of (flag, start)
		private eaa writeStack = new eaa();
		// read context: triples of (start, flag, end)
		private eaa readStack = new eaa();

		// response status and navigation state
		private string grpcStatus;
		private string grpcMessage;
		private int fieldNumber;
		private int wireType;
		private int position;
		private int packedCount;
		private string xPath;
		private int xPathOccurs;

		public MBx(object component, object state) : base(component, state)
		{
			if (component is McQ)
			{
				owner = (McQ)component;
			}
			WS();

			// gRPC runs over HTTP/2 with this content type.
			ID("2.0");
			go("application/grpc+proto");
			IN(vfr + "/" + Q);
			gz(true);
		}

		protected internal override void WS()
		{
			// clears the base object.
			base.WS();

			Wp(60);
			compressData = false;
			writeStack.Clear();
			messageData.g();
			tempBuffer.g();
			timeout = 0;
			messageReceived = false;

			ResetContext();
		}

		public sealed override void TC()
		{
			WS();
			base.TC();
		}

		protected internal override string WB(euk setting)
		{
			if (setting.P("CompressData"))
			{
				if (setting.h())
				{
					return (compressData).ToString();
				}
				compressData = setting.J();
			}
			else if ((setting.P("MessageDataHex")))
			{
				euH str_tmp = new euH();

				if (setting.h())
				{
					str_tmp.b(messageData.Y(), 0, messageData.m());
					return str_tmp.vT();
				}

				messageData.g();
				messageData.u(euT.V(8, euT.JP(setting.R())));
				// New raw data makes any navigation state stale.
				ResetContext();
			}
			else if (setting.P("ContentType"))
			{
				if (setting.h())
				{
					return JJ();
				}
				this.go(setting.R());
			}
			else if (setting.P("UserAgent"))
			{
				if (setting.h())
				{
					return JP();
				}
				this.IN(setting.R());
			}
			else
			{
				return base.WB(setting);
			}
			return "";
		}

		/// <summary>
		/// Get the flag of current message
		/// </summary>
		/// <returns>
		/// int
		/// </returns>
		private int CurrentWriteFlag()
		{
			return (int)writeStack[writeStack.Count - 2];
		}

		/// <summary>
		/// Get the start of current message
		/// </summary>
		/// <returns>
		/// int
		/// </returns>
		private int CurrentWriteStart()
		{
			return (int)eaP.X(writeStack);
		}

		/// <summary>
		/// Set the flag of current message
		/// </summary>
		/// <param name="flag">int</param>
		private void SetWriteFlag(int flag)
		{
			writeStack.l(flag, writeStack.Count - 2);
		}

		/// <summary>
		/// Push a new message
		/// </summary>
		/// <param name="flag">int</param>
		private void PushWrite(int flag)
		{
			// The recorded start is the write offset where the content begins. kR and Bk measure
			// the length from it.
			writeStack.Add(flag);
			writeStack.Add(messageData.m());
		}

		/// <summary>
		/// Pop current message
		/// </summary>
		private void PopWrite()
		{
			writeStack.RemoveAt(writeStack.Count - 1);
			writeStack.RemoveAt(writeStack.Count - 1);
		}

		/// <summary>
		/// Get the number of message
		/// </summary>
		/// <returns>
		/// int
		/// </returns>
		private int WriteDepth()
		{
			return writeStack.Count / 2;
		}

		private int CurrentReadFlag()
		{
			return (int)readStack[readStack.Count - 2];
		}

		private int CurrentReadEnd()
		{
			return (int)eaP.X(readStack);
		}

		private int CurrentReadStart()
		{
			return (int)readStack[readStack.Count - 3];
		}

		private void SetReadFlag(int flag)
		{
			readStack.l(flag, readStack.Count - 2);
		}

		private void PushRead(int flag, int end)
		{
			readStack.Add(position);
			readStack.Add(flag);
			readStack.Add(end);
		}

		private void PopRead()
		{
			readStack.RemoveAt(readStack.Count - 1);
			readStack.RemoveAt(readStack.Count - 1);
			readStack.RemoveAt(readStack.Count - 1);
		}

		private int ReadDepth()
		{
			return readStack.Count / 3;
		}

		/// <summary>
		/// Resets the reading context
		/// </summary>
		private void ResetContext()
		{
			fieldNumber = 0;
			wireType = 0;
			position = 0;
			packedCount = 0;
			xPathOccurs = -1;
			xPath = "";
			readStack.Clear();
			grpcStatus = "";
			grpcMessage = "";
		}

		private void CheckWriteFlag(int flag, string operation)
		{
			if (!(CurrentWriteFlag() == flag))
				throw new euS(1000, operation);
		}

		private void CheckReadFlag(int flag, string operation)
		{
			if (!(CurrentReadFlag() == flag))
				throw new euS(1001, operation);
		}

		private void WriteTag(euL buffer, int type)
		{
			// The tag packs the field number above a 3-bit wire type. Example: field 1 with wire
			// type 2 gives 0x0A.
			WriteVarint(buffer, (fieldNumber << 3 | type));
		}

		/// <summary>
		/// Converts the float data to a sequence of four consecutive bytes that have little endian
		/// </summary>
		/// <param name="value">
		/// float data
		/// </param>
		/// <returns>
		/// a sequence of four consecutive bytes
		/// </returns>
		private static byte[] FloatToBytes(float value)
		{
			return BitConverter.GetBytes(value);
		}

		/// <summary>
		/// Converts a sequence of four consecutive bytes that have little endian to float data
		/// </summary>
		/// <param name="data">
		/// a sequence of four consecutive bytes
		/// </param>
		/// <returns>
		/// float data
		/// </returns>
		public static float V(byte[] data)
		{
			return BitConverter.ToSingle(data, 0);
		}

		/// <summary>
		/// Converts a sequence of eight consecutive bytes that have little endian to double data
		/// </summary>
		/// <param name="data">
		/// a sequence of eight consecutive bytes
		/// </param>
		/// <returns>
		/// double data
		/// </returns>
		public static double s(byte[] data)
		{
			return BitConverter.ToDouble(data, 0);
		}

		/// <summary>
		/// Converts the double data to a sequence of eight consecutive bytes that have little endian
		/// </summary>
		/// <param name="value">
		/// double data
		/// </param>
		/// <returns>
		/// a sequence of eight consecutive bytes
		/// </returns>
		private static byte[] DoubleToBytes(double value)
		{
			return BitConverter.GetBytes(value);
		}

		private void WriteFloatValue(euL buffer, string text)
		{
			float value = 0;
			try
			{
				value = float.Parse(text);
			}
			catch (Exception)
			{
				throw new euS(1000, "Failed to Write float value '" + text + "'.");
			}
			buffer.u(FloatToBytes(value));
		}

		private void WriteDoubleValue(euL buffer, string text)
		{
			double value = 0;
			try
			{
				value = double.Parse(text);
			}
			catch (Exception)
			{
				throw new euS(1000, "Failed to Write double value '" + text + "'.");
			}
			buffer.u(DoubleToBytes(value));
		}

		private void WriteVarint(euL buffer, long value)
		{
			long bits = value; // unsigned
			// Seven bits are written per byte, lowest group first, with 0x80 on every byte but the
			// last. Example: 300 is written as AC 02.
			if ((ulong)value < 0x80UL)
				buffer.F((byte)(bits));
			else if ((ulong)value < 0x4000UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 7));
			}
			else if ((ulong)value < 0x200000UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 14));
			}
			else if ((ulong)value < 268435456UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 14) & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 21));
			}
			else if ((ulong)value < 34359738368UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 14) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 21) & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 28));
			}
			else if ((ulong)value < 4398046511104UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 14) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 21) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 28) & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 35));
			}
			else if ((ulong)value < 562949953421312UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 14) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 21) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 28) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 35) & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 42));
			}
			else if ((ulong)value < 72057594037927936UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 14) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 21) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 28) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 35) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 42) & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 49));
			}
			else if ((ulong)value < 0x8000000000000000UL)
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 14) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 21) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 28) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 35) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 42) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 49) & 0x7FL) | 0x80L));
				buffer.F((byte)(bits >> 56));
			}
			else
			{
				buffer.F((byte)((bits & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 7) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 14) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 21) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 28) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 35) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 42) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 49) & 0x7FL) | 0x80L));
				buffer.F((byte)(((bits >> 56) & 0x7FL) | 0x80L));
				buffer.F(1);
			}
		}

		/// <summary>
		/// Builds the varint of length and then the byte currently at start, and swaps that one
		/// byte for the pair. This shifts the nested content right by the length's size. Example:
		/// 200 nested bytes give the prefix C8 01, so the content moves two bytes.
		/// </summary>
		private void InsertLength(int start, int length)
		{
			tempBuffer.g();
			WriteVarint(tempBuffer, length);
			int size = tempBuffer.m();
			if (start == messageData.m())
			{
				messageData.e(tempBuffer);
				return;
			}
			byte[] first = messageData.P(start, start + 1);
			byte[] replacement = new byte[size + 1];
			eaJ.F(tempBuffer.Y(), 0, replacement, 0, size);
			replacement[size] = first[0];

			messageData.s(first, replacement, start);
		}

		/// <summary>
		/// Parses "tag"
		/// </summary>
		private void ReadTag()
		{
			long tag = ReadVarint();
			// This splits a tag the same way it is built: the low 3 bits are the wire type and the
			// rest is the field number.
			fieldNumber = (int)(tag >> 3);
			wireType = (int)(tag & 7L);
		}

		/// <summary>
		/// Parses "varint"
		/// </summary>
		private long ReadVarint()
		{
			euL buffer = messageData;
			int start = position;
			long next = 0L;
			long result = 0L; // unsigned

			// Each byte is bounds-checked before it is read, so a short buffer reports truncation
			// rather than reading past the data.
			if (!((buffer.m() > start)))
				throw new euS(1001, "Message truncated.");

			result = buffer.Ao(start) & 0xFF;
			if (result < 0x80L)
			{
				position++;
				return result;
			}
			// Each continuation byte's 0x80 bit was added in with the payload, so it is subtracted
			// before the next 7-bit group is added. Example: AC 02 gives 0x2C + (2 << 7) = 300.
			result = (result - 0x80L);

			if (!((buffer.m() > (start + 1))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 1) & 0xFF;
			result += (next << 7);
			if (next < 0x80L)
			{
				position += 2;
				return result;
			}
			result = (result - 0x4000L);

			if (!((buffer.m() > (start + 2))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 2) & 0xFF;
			result += (next << 14);
			if (next < 0x80L)
			{
				position += 3;
				return result;
			}
			result = (result - 0x200000L);

			if (!((buffer.m() > (start + 3))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 3) & 0xFF;
			result += (next << 21);
			if (next < 0x80L)
			{
				position += 4;
				return result;
			}
			result = (result - 0x10000000L);

			if (!((buffer.m() > (start + 4))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 4) & 0xFF;
			result += (next << 28);
			if (next < 0x80L)
			{
				position += 5;
				return result;
			}
			result = (result - 0x800000000L);

			if (!((buffer.m() > (start + 5))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 5) & 0xFF;
			result += (next << 35);
			if (next < 0x80L)
			{
				position += 6;
				return result;
			}
			result = (result - 0x40000000000L);
			if (!((buffer.m() > (start + 6))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 6) & 0xFF;
			result += (next << 42);
			if (next < 0x80L)
			{
				position += 7;
				return result;
			}
			result = (result - 0x2000000000000L);

			if (!((buffer.m() > (start + 7))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 7) & 0xFF;
			result += (next << 49);
			if (next < 0x80L)
			{
				position += 8;
				return result;
			}
			result = (result - 0x100000000000000L);

			if (!((buffer.m() > (start + 8))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 8) & 0xFF;
			result += (next << 56);
			if (next < 0x80L)
			{
				position += 9;
				return result;
			}
			result = (result - long.MinValue);
			if (!((buffer.m() > (start + 9))))
				throw new euS(1001, "Message truncated.");
			next = buffer.Ao(start + 9) & 0xFF;
			result += (next << 63);
			// The tenth byte can carry only the top bit of a 64-bit value. Anything above 1 cannot
			// fit and is rejected.
			if (next < 2L)
			{
				position += 10;
				return result;
			}
			throw new euS(1001, "Message varint length overflow.");
		}

		/// <summary>
		/// Compress gRPC Message
		/// Compression is not supported, so an error is reported
		/// </summary>
		private void CompressMessage()
		{
			// If the message compress flag is set, but the negotiated message encoding is identity (no encoding), the server should return UNIMPLEMENTED
			FireError(1003, "Compress data is not supported now.");
		}

		/// <summary>
		/// One-element arrays carry the parsed values back to the caller. On return path[0] holds
		/// the rest of the path from the next "/". A value of -1 means the part was not given.
		/// </summary>
		private void ParseXPathStep(string[] path, int[] field, int[] occurrence, int[] packedType, int[] packedIndex)
		{
			// syntax: [/messages/]fn/
			// syntax (repeated): [/messages/]fn[index]/
			// syntax (packed): [/messages/]fn[index]#type[index]/

			// The step ends at the next "/".
			int end = path[0].IndexOf("/", StringComparison.Ordinal);
			if (end < 0)
				end = path[0].Length;
			char[] chars = path[0].ToCharArray();
			int pos = 0;

			field[0] = -1;
			occurrence[0] = -1;
			packedType[0] = -1;
			packedIndex[0] = -1;
			while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
				pos++;

			if (pos == end)
				throw new euS(1002, "xpath invalid");

			if (chars[pos] >= '0' && chars[pos] <= '9')
			{
				field[0] = 0;
				while (pos < end && chars[pos] >= '0' && chars[pos] <= '9')
				{
					field[0] = field[0] * 10 + (chars[pos] - '0');
					pos++;
				}

				// Field numbers and indexes are 1-based, so 0 is rejected.
				if (!(field[0] > 0))
					throw new euS(1002, "xpath invalid");
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
					pos++;
			}
			if (pos == end)
			{
				path[0] = euT.JC(path[0], end);
				return;
			}
			if (chars[pos] == '[')
			{
				pos++;
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
					pos++;
				if (pos == end || (chars[pos] < '0' || chars[pos] > '9'))
					throw new euS(1002, "xpath invalid");

				occurrence[0] = 0;
				while (pos < end && chars[pos] >= '0' && chars[pos] <= '9')
				{
					occurrence[0] = occurrence[0] * 10 + (chars[pos] - '0');
					pos++;
				}

				if (!(occurrence[0] > 0))
					throw new euS(1002, "xpath invalid");
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
					pos++;
				if (pos == end || (chars[pos] != ']'))
					throw new euS(1002, "xpath invalid");
				pos++;
				while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
					pos++;
			}
			if (pos == end)
			{
				path[0] = euT.JC(path[0], end);
				return;
			}
			else
			{
				if (chars[pos] == '#')
				{
					pos++;
					string rest = euT.JC(path[0], pos);
					// Longer names are tried before the one-letter ones. They map to wire types 0
					// (varint), 5 (fixed32) and 1 (fixed64).
					if (R(rest, "varint", 6) == 0)
					{
						packedType[0] = 0;
						pos += 6;
					}
					else if (R(rest, "fixed32", 7) == 0)
					{
						packedType[0] = 5;
						pos += 7;
					}
					else if (R(rest, "fixed64", 7) == 0)
					{
						packedType[0] = 1;
						pos += 7;
					}
					else if (R(rest, "v", 1) == 0)
					{
						packedType[0] = 0;
						pos++;
					}
					else if (R(rest, "i", 1) == 0)
					{
						packedType[0] = 5;
						pos++;
					}
					else if (R(rest, "l", 1) == 0)
					{
						packedType[0] = 1;
						pos++;
					}
					else
						throw new euS(1002, "xpath invalid");
					while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
						pos++;
					if (pos == end)
					{
						path[0] = euT.JC(path[0], end);
						return;
					}

					if (chars[pos] != '[')
						throw new euS(1002, "xpath invalid");

					pos++;
					while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
						pos++;
					if (pos == end || (chars[pos] < '0' || chars[pos] > '9'))
						throw new euS(1002, "xpath invalid");

					packedIndex[0] = 0;
					while (pos < end && chars[pos] >= '0' && chars[pos] <= '9')
					{
						packedIndex[0] = packedIndex[0] * 10 + (chars[pos] - '0');
						pos++;
					}

					if (!(packedIndex[0] > 0))
						throw new euS(1002, "xpath invalid");

					while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
						pos++;
					if (pos == end || (chars[pos] != ']'))
						throw new euS(1002, "xpath invalid");
					pos++;
					while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
						pos++;

					if (pos == end)
					{
						path[0] = euT.JC(path[0], end);
						return;
					}
				}

				// There is invalid char in the path string
				if (!(pos == end))
					throw new euS(1002, "xpath invalid");
			}
		}

		private void SeekField(int field, int occurrence, int packedType, int packedIndex)
		{
			int count;
			long value;

			// Seek the value of specified field number
			if ((field > 0) || (occurrence > 0))
			{
				// An index of 0 or less means the first match. A field of -1 with an index counts
				// every field.
				if (occurrence < 0)
					occurrence = 1;
				position = CurrentReadStart();
				SetReadFlag(0);
				int end = CurrentReadEnd();
				int current = 0;
				int found = 0; // The count of traveled fields
				while (true)
				{
					current = kA();
					// Running out of fields before the requested occurrence makes the path
					// invalid.
					if (current == 0)
						throw new euS(1002, "xpath invalid");
					if ((field == -1) || (field == current))
						found++;
					if (found == occurrence)
						break;
					kH();
				}
			}

			// Position inside a packed field.
			if (packedType >= 0)
			{
				if (!(wireType == 2))
					throw new euS(1002, "xpath invalid");
				count = gf(packedType);
				// packedCount was just set by gf, so an index past the run's size is rejected
				// here.
				if (packedIndex > packedCount)
					throw new euS(1002, "xpath invalid");

				// This moves past packedIndex - 1 values so the next read returns the requested
				// one. Example: index 3 skips two values.
				for (; packedIndex > 1; packedIndex--)
				{
					if (packedType == 0) value = kj(); // varint
					if (packedType == 5) value = kc(); // fixed32
					if (packedType == 1) value = kL(); // fixed64
				}

				// packedCount is set to the full count of the run, not to what is left after the
				// skipped values.
				packedCount = count;
			}
		}

		private void CountXPathOccurs()
		{
			if (xPath.Length == 0) return;

			if (xPath.Contains("#"))
			{
				// A path ending in "]" names a single occurrence. A packed path without an index
				// counts the values in the run.
				if (xPath.EndsWith("]", StringComparison.Ordinal))
				{
					xPathOccurs = 1;
				}
				else
				{
					xPathOccurs = packedCount;
				}
			}
			else
			{
				if (xPath.EndsWith("]", StringComparison.Ordinal))
				{
					xPathOccurs = 1;
				}
				else
				{
					// Counting scans the whole message, so the position, tag and flag are saved
					// and put back afterwards.
					int savedFieldNumber = fieldNumber;
					int savedWireType = wireType;
					int savedPosition = position;
					int savedFlag = CurrentReadFlag();
					position = CurrentReadStart();
					SetReadFlag(0);

					int current = -1;
					int count = 0;
					try
					{
						while (true)
						{
							current = kA();
							if (current == savedFieldNumber)
								count++;
							if (current == 0)
							{
								break;
							}
							kH();
						}
					}
					catch (Exception) { }

					xPathOccurs = count;
					fieldNumber = savedFieldNumber;
					wireType = savedWireType;
					position = savedPosition;
					SetReadFlag(savedFlag);
				}
			}
		}

		private bool ApplyXPath(string path, bool testOnly)
		{
			int[] field = { -1 };
			int[] occurrence = { -1 };
			int[] packedType = { -1 };
			int[] packedIndex = { -1 };
			// The full read context is saved so that a failed or test-only path leaves navigation
			// where it was.
			int savedPosition = position;
			int savedFieldNumber = fieldNumber;
			int savedWireType = wireType;
			int savedPackedCount = packedCount;
			int savedOccurs = xPathOccurs;
			eaa savedStack = new eaa();
			savedStack.AddRange(readStack);
			string savedXPath = xPath;
			string rest = path;

			rest = rest.Trim();

			// Valided the path string
			if (rest.StartsWith("/", StringComparison.Ordinal))
			{
				position = 0;
				readStack.Clear();
				rest = euT.JC(rest, 1);
				PushRead(0, messageData.m());

			}
			else
			{
				// A relative path from inside a packed field first leaves the packed context.
				// Steps then search the enclosing message.
				if ((CurrentReadFlag() == 2))
				{
					PopRead();
					position = CurrentReadStart();
					SetReadFlag(0);
				}
			}

			Exception error = null;
			try
			{
				while (rest.Length > 0)
				{
					rest = rest.Trim();

					// "./" rewinds to the start of the current message and "../" moves to the
					// parent message.
					if (rest.StartsWith("./", StringComparison.Ordinal))
					{
						position = CurrentReadStart();
						SetReadFlag(0);
						rest = euT.JC(rest, 2);
					}
					else if (rest.StartsWith("../", StringComparison.Ordinal))
					{
						// The root context cannot be left with "../".
						if (!(ReadDepth() > 1))
							throw new euS(1002, "xpath invalid");
						PopRead();
						position = CurrentReadStart();
						SetReadFlag(0);
						rest = euT.JC(rest, 3);
					}
					else
					{
						string[] step = { rest };
						ParseXPathStep(step, field, occurrence, packedType, packedIndex);
						rest = step[0];
						SeekField(field[0], occurrence[0], packedType[0], packedIndex[0]);

						if (rest.Length > 0 && !(rest.StartsWith("/", StringComparison.Ordinal)))
							throw new euS(1002, "xpath invalid");
						if (rest.Length == 0)
						{
							break;
						}
						rest = euT.JC(rest, 1);
						rest.Trim();

						// A packed step selects a value, not a message, so it must be the last
						// step.
						if (!(packedType[0] == -1))
							throw new euS(1002, "xpath invalid");

						// Each step followed by "/" descends into the field it found. That field
						// must hold a nested message.
						kw();
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
			finally
			{
				// Only a successful, non-test call keeps the new position. The count is cleared so
				// that kq recounts for the new path.
				if (error == null && !testOnly)
				{
					xPathOccurs = -1;
					xPath = path;
					xPath = xPath.Trim();
				}
				else
				{
					// Restore the context if failed.
					position = savedPosition;
					fieldNumber = savedFieldNumber;
					wireType = savedWireType;
					packedCount = savedPackedCount;
					xPathOccurs = savedOccurs;
					readStack.Clear();
					readStack.AddRange(savedStack);
					xPath = savedXPath;
				}
			}

			if (error != null)
				throw new euS(1002, euS.R(error));

			return true;
		}

		/// <summary>
		/// Retrieves the entire gRPC message as a byte array
		/// </summary>
		public byte[] kk()
		{
			return messageData.Y();
		}

		/// <summary>
		/// Use to load gRPC message to component
		/// </summary>
		/// <param name="data">
		/// byte[]
		/// </param>
		public void o(byte[] data)
		{
			messageData.V(data);
			ResetContext();
		}


		/// <summary>
		/// The value of "grpc-status" received with status info, it is an empty string if the status code is not returned
		/// </summary>
		public string kB()
		{
			return grpcStatus;
		}


		/// <summary>
		/// The value of "grpc-message" received with status info, it is an empty string if the status code is not returned
		/// </summary>
		public string ke()
		{
			return grpcMessage;
		}

		/// <summary>
		/// The amount of time to wait for the reception of a gRPC response message
		/// </summary>
		public int kV()
		{
			return timeout;
		}

		/// <summary>
		/// The amount of time to wait before receiving a gRPC response message
		/// </summary>
		public void A(int value)
		{
			timeout = value;
		}

		/// <summary>
		/// Returns the current XPath, default: ""
		/// </summary>
		public string kf() => xPath;

		/// <summary>
		/// Sets the current xpath to the specified relative or absolute expression
		/// </summary>
		public void z(string path)
		{
			// A null path is rejected before any comparison.
			if ((object)path == null)
				throw new euS(1002, "XPath can not be NULL.");

			// An unchanged path does not navigate again, so the current position is kept.
			if (euT.JJ(xPath, path))
				return;
			ApplyXPath(path, false);
		}

		/// <summary>
		/// Uses the current xpath to determine how many field is now at
		/// </summary>
		public int kq()
		{
			// The count is computed on demand and cached until the path changes.
			if (xPathOccurs < 0) CountXPathOccurs();
			return (xPathOccurs < 0) ? 0 : xPathOccurs;
		}

		/// <summary>
		/// Each instance of gRPC message data must start with this method
		/// </summary>
		public void kw()
		{
			if (ReadDepth() == 0)
			{
				position = 0;
				PushRead(0, messageData.m());
			}
			else if ((CurrentReadFlag() == 1))
			{
				long length = ReadVarint();
				// Nested message bounds are the same way: the end is the position after the length
				// varint plus the length. Example: a prefix at offset 10 holding 5 gives an end of
				// 16.
				PushRead(0, (int)(position + length));
			}
			else
			{
				throw new euS(1001, "BeginReadMessage");
			}
		}

		/// <summary>
		/// Each instance of gRPC message data must end with this method 
		/// </summary>
		public void ki()
		{
			CheckReadFlag(0, "EndReadMessage");
			int end = CurrentReadEnd();
			PopRead();

			// The whole nested message must have been consumed. Leftover bytes mean fields were
			// not read or skipped.
			if (!(position == end))
				throw new euS(1001, "EndReadMessage has left bytes.");

			if (ReadDepth() > 0)
			{
				// Back in the enclosing message, the field that held the nested message is now
				// finished.
				SetReadFlag(0);
			}
		}

		/// <summary>
		/// Used to read packed field
		/// </summary>
		public int gf(int type)
		{
			long length = ReadVarint();
			// The packed context ends right after the length prefix plus the length, measured from
			// the position after ReadVarint has moved past the prefix.
			PushRead(2, (int)(position + length));
			packedCount = 0;
			try
			{
				if (type == 0)
				{
					for (int offset = 0; offset < length; offset++)
					{
						// In a packed varint run only the last byte of each value has the high bit
						// clear. Counting those bytes gives the number of values. Example: 96 01
						// 05 holds two values.
						if ((messageData.Ao(position + offset) & 0x80) == 0)
							packedCount++;
					}
				}
				else if (type == 5)
				{
					// A packed fixed32 run must be a whole number of 4-byte values. Example: 12
					// bytes give 3 values.
					if (length % 4L != 0)
					{
						throw new euS(1001, "Parse packed value length failed.");
					}
					packedCount = (int)(length / 4L);
				}
				else if (type == 1)
				{
					if (length % 8L != 0)
					{
						throw new euS(1001, "Parse packed value length failed.");
					}
					packedCount = (int)(length / 8L);
				}
			}
			catch (euS ex)
			{
				// On a length error packedCount is left at -1. The finally block still marks the
				// context as packed, so kX or a later step has to unwind it.
				packedCount = -1;
				throw ex;
			}
			finally
			{
				SetReadFlag(2);
			}
			return packedCount;
		}

		/// <summary>
		/// Done reading the packed value
		/// </summary>
		public void kX()
		{
			// The packed run must be read to its exact end before its context is popped.
			if (!(position == CurrentReadEnd()))
			{
				throw new euS(1001, "EndReadPacked has left bytes");
			}
			PopRead();
			if (ReadDepth() > 0)
			{
				SetReadFlag(0);
			}
		}


		/// <summary>
		/// Each instance of gRPC message field must start with this method
		/// </summary>
		public int kA()
		{
			CheckReadFlag(0, "ReadFieldNumber");
			// Reaching the current message's end returns field number 0. Callers treat 0 as the
			// end of the fields.
			if (ReadDepth() > 0 && (CurrentReadEnd() == position))
			{
				return 0;
			}

			// Reads tag
			ReadTag();
			// Flag 1 means a tag has been read and a value read or a Skip must follow before the
			// next field.
			SetReadFlag(1);
			return fieldNumber;
		}

		/// <summary>
		/// Retrieves a boolean data
		/// </summary>
		public bool kg()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;
			}
			else
			{
				CheckReadFlag(1, "ReadBool");
			}
			long value = ReadVarint();
			if (flag == 1)
				SetReadFlag(0);

			return value != 0;
		}

		/// <summary>
		/// Retrieves bytes data
		/// </summary>
		public byte[] kM()
		{
			CheckReadFlag(1, "ReadBytes");
			long length = ReadVarint();
			tempBuffer.V(messageData.P(position, (int)(position + length)));
			position += (int)length;

			SetReadFlag(0);

			return tempBuffer.Y();
		}

		/// <summary>
		///  Retrieves a double data as a string
		/// </summary>
		public string kN()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadDouble");
			}
			tempBuffer.V(messageData.P(position, position + 8));
			position += 8;
			double value = s(tempBuffer.Y());
			if (flag == 1)
				SetReadFlag(0);

			return value.ToString();
		}

		/// <summary>
		/// Retrieves a float data as a string
		/// </summary>
		public string ku()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadFloat");
			}
			tempBuffer.V(messageData.P(position, position + 4));
			position += 4;
			float value = V(tempBuffer.Y());
			if (flag == 1)
				SetReadFlag(0);

			return value.ToString();
		}

		/// <summary>
		/// Retrieves a string data
		/// </summary>
		public string ky()
		{
			CheckReadFlag(1, "ReadString");
			long length = ReadVarint();
			tempBuffer.V(messageData.P(position, (int)(position + length)));
			position += (int)length;

			SetReadFlag(0);

			return tempBuffer.t();
		}

		/// <summary>
		/// Retrieves 32-bit integer
		/// </summary>
		public int kD()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadInt32");
			}
			long value = ReadVarint();
			if (flag == 1)
				SetReadFlag(0);

			return (int)value;
		}

		/// <summary>
		/// Retrieves 64-bit integer
		/// </summary>
		public long kj()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadInt64");
			}
			long value = ReadVarint();
			if (flag == 1)
				SetReadFlag(0);

			return value;
		}

		/// <summary>
		/// Read an "sint32" encoded value
		/// </summary>
		public int kt()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadSint32");
			}
			long raw = ReadVarint();
			// zigzag encoded: negative numbers are mapped to small positive numbers
			// zigzag operation when write :(value << 1) ^ (value >> 31)
			// zigzag operation when read :(n >>> 1) ^ -(n & 1)
			int value = (int)((((raw >> 1) & 0x7FFFFFFFL)) ^ (-(raw & 1L)));
			if (flag == 1)
				SetReadFlag(0);

			return value;
		}

		/// <summary>
		/// Read an "sint64" encoded value
		/// </summary>
		public long kp()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadSint64");
			}
			long raw = ReadVarint();
			long value = (((raw >> 1) & 0x7FFFFFFFFFFFFFFFL) ^ (-(raw & 1L)));
			if (flag == 1)
				SetReadFlag(0);

			return value;
		}

		/// <summary>
		/// Read an "fixed32" encoded value
		/// </summary>
		public int kc()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadFixed32");
			}
			// fixed32 is stored little-endian. Byte position holds the lowest 8 bits.
			int value = ((messageData.Ao(position + 3) & 0xFF) << 24) | ((messageData.Ao(position + 2) & 0xFF) << 16) | ((messageData.Ao(position + 1) & 0xFF) << 8) | (messageData.Ao(position) & 0xFF);
			position = (position + 4);
			if (flag == 1)
				SetReadFlag(0);

			return value;
		}

		/// <summary>
		/// Read an "fixed64" encoded value
		/// </summary>
		public long kL()
		{
			int flag = CurrentReadFlag();
			if (flag == 2)
			{
				packedCount--;

				if (packedCount < 0)
					throw new euS(1001, "Packed value overflow.");
			}
			else
			{
				CheckReadFlag(1, "ReadFixed64");
			}
			// fixed64 is also little-endian and takes eight bytes from position.
			long value = ((long)(messageData.Ao(position + 7) & 0xFF) << 56) | ((long)(messageData.Ao(position + 6) & 0xFF) << 48) | ((long)(messageData.Ao(position + 5) & 0xFF) << 40) | ((long)(messageData.Ao(position + 4) & 0xFF) << 32) | ((long)(messageData.Ao(position + 3) & 0xFF) << 24) | ((long)(messageData.Ao(position + 2) & 0xFF) << 16) | ((long)(messageData.Ao(position + 1) & 0xFF) << 8) | (messageData.Ao(position) & 0xFF);
			position = (position + 8);
			if (flag == 1)
				SetReadFlag(0);

			return value;
		}

		/// <summary>
		/// Skips a gRPC message data field
		/// </summary>
		public void kH()
		{
			CheckReadFlag(1, "Skip");

			long length = 0L;

			switch (wireType)
			{
				case 0: // WIRETYPE_VARINT
					// A varint is skipped by stepping over bytes with the high bit set, then one
					// more byte for the final one.
					while ((messageData.Ao(position) & 0x80) > 0)
						position++;
					position++;
					break;

				case 1: // WIRETYPE_FIXED64 
					position += 8;
					break;

				case 2: // WIRETYPE_LENGTH_DELIMITED
					// Length-delimited data is skipped by reading its length prefix and then
					// jumping over that many bytes.
					length = ReadVarint();
					position += (int)length;
					break;

				case 5: // WIRETYPE_FIXED32
					position += 4;
					break;

				default:
					throw new euS(1001, "Unknown wire type '" + wireType + "'.");
			}
			SetReadFlag(0);
		}

		/// <summary>
		/// Indicate current begin of a gRPC message data
		/// </summary>
		public void kS()
		{
			if (WriteDepth() == 0)
			{
				// The first write after a response has arrived discards the received message, so
				// the new request does not append to it.
				if (messageReceived)
				{
					messageReceived = false;
					messageData.g();
				}
				PushWrite(0);
			}
			else if ((CurrentWriteFlag() == 1))
			{
				// The nested message is written as a length-delimited field under the field number
				// already set. Its length is inserted by kR.
				WriteTag(messageData, 2);
				PushWrite(0);
			}
			else
				throw new euS(1000, "BeginWriteMessage");
		}

		/// <summary>
		/// Indicate current end of a gRPC message data
		/// </summary>
		public void kR()
		{
			CheckWriteFlag(0, "EndWriteMessage");
			int start = CurrentWriteStart();
			PopWrite();

			// The outermost message is framed with the compression flag
			// and its big-endian length before it is sent
			if (WriteDepth() == 0)
			{
				// Compression is reported as an error, but framing still goes on with the flag
				// set.
				if (compressData)
					CompressMessage();

				tempBuffer.g();
				tempBuffer.F((byte)(compressData ? 1 : 0));
				int length = messageData.m();
				tempBuffer.F((byte)(length >> 24 & 0xFF));
				tempBuffer.F((byte)(length >> 16 & 0xFF));
				tempBuffer.F((byte)(length >> 8 & 0xFF));
				tempBuffer.F((byte)(length & 0xFF));
				tempBuffer.e(messageData);

				// The frame is built in tempBuffer, and messageData is cleared after sending so
				// the next message starts empty.
				l(tempBuffer.V(), 0, tempBuffer.m());
				messageData.g();
			}
			else
			{
				// start is the offset recorded by PushWrite, just after the field's tag. The
				// length therefore counts only the nested content, not the tag.
				InsertLength(start, messageData.m() - start);
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Indicate current begin of a packed field
		/// </summary>
		public void kZ()
		{
			if (CurrentWriteFlag() == 1)
			{
				// A packed field is length-delimited too. Its values are written bare, without
				// tags, until Bk.
				WriteTag(messageData, 2);

				PushWrite(2);
			}
			else
			{
				throw new euS(1000, "BeginPackedMessage");
			}
		}

		/// <summary>
		/// Indicate current end of a packed field
		/// </summary>
		public void Bk()
		{
			CheckWriteFlag(2, "EndPackedMessage");
			int start = this.CurrentWriteStart();
			this.PopWrite();

			InsertLength(start, messageData.m() - start);
			SetWriteFlag(0);
		}

		/// <summary>
		/// Sets the field number used for the next "tag"
		/// </summary>
		public void gg(int number)
		{
			CheckWriteFlag(0, "WriteFieldNumber");
			fieldNumber = number;
			SetWriteFlag(1);
		}

		/// <summary>
		/// Writes the boolean data
		/// </summary>
		public void gI(bool value)
		{
			int number = (value ? 1 : 0);
			// In a packed field values carry no tag and leave the flag at 2, so several can
			// follow.
			if (CurrentWriteFlag() == 2)
			{
				WriteVarint(messageData, number);
			}
			else
			{
				this.CheckWriteFlag(1, "WriteBool");
				this.WriteTag(messageData, 0);
				WriteVarint(messageData, number);
				this.SetWriteFlag(0);
			}

		}

		/// <summary>
		/// Writes bytes data
		/// </summary>
		public void gU(byte[] value)
		{
			CheckWriteFlag(1, "WriteBytes");
			WriteTag(messageData, 2);
			WriteVarint(messageData, value.Length);
			// Just pack the content of bytes into binary stream
			messageData.u(value);
			SetWriteFlag(0);
		}

		/// <summary>
		/// Writes the double data
		/// </summary>
		public void gj(string value)
		{
			if (CurrentWriteFlag() == 2)
			{
				WriteDoubleValue(messageData, value);
			}
			else
			{
				CheckWriteFlag(1, "WriteDouble");
				WriteTag(messageData, 1);
				WriteDoubleValue(messageData, value);
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes the float data
		/// </summary>
		public void gL(string value)
		{
			if (CurrentWriteFlag() == 2)
			{
				WriteFloatValue(messageData, value);
			}
			else
			{
				CheckWriteFlag(1, "WriteFloat");
				WriteTag(messageData, 5);
				WriteFloatValue(messageData, value);
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes a 32-bit integer
		/// </summary>
		public void gC(int value)
		{
			if (CurrentWriteFlag() == 2)
			{
				WriteVarint(messageData, value);
			}
			else
			{
				CheckWriteFlag(1, "WriteInt32");
				WriteTag(messageData, 0);
				WriteVarint(messageData, value);
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes a 64-bit integer
		/// </summary>
		public void gN(long value)
		{
			if (CurrentWriteFlag() == 2)
			{
				WriteVarint(messageData, value);
			}
			else
			{
				CheckWriteFlag(1, "WriteInt64");
				WriteTag(messageData, 0);
				WriteVarint(messageData, value);
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes an "sint32" encoded value
		/// </summary>
		public void gB(int value)
		{
			// ZigZag encoding maps signed integers to unsigned integers so that
			// numbers with a small absolute value (for instance, -1) have a small varint encoded value too:
			// -1 is encoded as 1, 1 is encoded as 2, -2 is encoded as 3, and so on.
			int n = value;

			if (CurrentWriteFlag() == 2)
			{
				// Zigzag keeps small negative numbers short. Example: 2 becomes 4 and -2 becomes
				// 3.
				WriteVarint(messageData, (n >> 31) ^ (n << 1));
			}
			else
			{
				CheckWriteFlag(1, "WriteSint32");
				WriteTag(messageData, 0);
				WriteVarint(messageData, (n >> 31) ^ (n << 1));
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes an "sint64" encoded value
		/// </summary>
		public void gE(long value)
		{
			long n = value;
			if (CurrentWriteFlag() == 2)
			{
				WriteVarint(messageData, (n >> 63) ^ (n << 1));
			}
			else
			{
				CheckWriteFlag(1, "WriteSint64");
				WriteTag(messageData, 0);
				WriteVarint(messageData, (n >> 63) ^ (n << 1));
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes an "fixed32" encoded value
		/// </summary>
		public void gH(int value)
		{
			if (CurrentWriteFlag() == 2)
			{
				int n1 = value;
				messageData.F((byte)((n1) & 0xFF));
				messageData.F((byte)((n1 >> 8) & 0xFF));
				messageData.F((byte)((n1 >> 16) & 0xFF));
				messageData.F((byte)((n1 >> 24) & 0xFF));
			}
			else
			{
				CheckWriteFlag(1, "WriteFixed32");
				WriteTag(messageData, 5);
				int n2 = value;
				messageData.F((byte)((n2) & 0xFF));
				messageData.F((byte)((n2 >> 8) & 0xFF));
				messageData.F((byte)((n2 >> 16) & 0xFF));
				messageData.F((byte)((n2 >> 24) & 0xFF));
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes an "fixed64" encoded value
		/// </summary>
		public void gX(long value)
		{
			if (CurrentWriteFlag() == 2)
			{
				long n1 = value;
				messageData.F((byte)((n1) & 0xFFL));
				messageData.F((byte)((n1 >> 8) & 0xFFL));
				messageData.F((byte)((n1 >> 16) & 0xFFL));
				messageData.F((byte)((n1 >> 24) & 0xFFL));
				messageData.F((byte)((n1 >> 32) & 0xFFL));
				messageData.F((byte)((n1 >> 40) & 0xFFL));
				messageData.F((byte)((n1 >> 48) & 0xFFL));
				messageData.F((byte)((n1 >> 56) & 0xFFL));
			}
			else
			{
				CheckWriteFlag(1, "WriteFixed64");
				WriteTag(messageData, 1);
				long n2 = value;
				messageData.F((byte)((n2) & 0xFFL));
				messageData.F((byte)((n2 >> 8) & 0xFFL));
				messageData.F((byte)((n2 >> 16) & 0xFFL));
				messageData.F((byte)((n2 >> 24) & 0xFFL));
				messageData.F((byte)((n2 >> 32) & 0xFFL));
				messageData.F((byte)((n2 >> 40) & 0xFFL));
				messageData.F((byte)((n2 >> 48) & 0xFFL));
				messageData.F((byte)((n2 >> 56) & 0xFFL));
				SetWriteFlag(0);
			}
		}

		/// <summary>
		/// Writes a string data
		/// </summary>
		public void gY(string value)
		{
			if (CurrentWriteFlag() == 2)
			{
				// Strings are length-delimited and cannot be packed.
				string string_packed_str = "Only repeated fields of primitive numeric types can be declared \"packed\". String can not be \"packed\"";
				throw new euS(1000, string_packed_str);
			}
			else
			{
				CheckWriteFlag(1, "WriteString");
				WriteTag(messageData, 2);
				// The varint is the encoded byte count of the string, which can differ from its
				// character count.
				WriteVarint(messageData, ((euP)this).k(value));
				// Writes the bytes of the string
				messageData.i(value);
				SetWriteFlag(0);
			}
		}


		/// <summary>
		/// Tests the xpath, but no exception will be thrown if it's not a valid one
		/// </summary>
		public bool gD(string path)
		{
			try
			{
				return ApplyXPath(path, true);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Sets a valid xpath
		/// </summary>
		public bool gm(string path)
		{
			try
			{
				return ApplyXPath(path, false);
			}
			catch (Exception)
			{
				return false;
			}
		}

		#region Response headers

		public override void Qp(string name, string value)
		{
			// Status values are recorded before the base handler sees the header.
			if (euT.JJ(name, "grpc-status"))
			{
				grpcStatus = value;
			}
			else if (euT.JJ(name, "grpc-message"))
			{
				grpcMessage = value;
			}

			base.Qp(name, value);
		}

		#endregion


		#region Transport

		public override string QW(string request, bool hasRequestLine)
		{
			string result = base.QW(request, hasRequestLine);

			if (hasRequestLine)
			{
				int lineEnd = result.IndexOf("\r\n", StringComparison.Ordinal);
				if (lineEnd > 0)
				{
					// Extra headers go right after the request line, ahead of the other headers.
					result = euT.Sy(result, 0, lineEnd + 2) + TimeoutHeaders() + euT.JC(result, lineEnd + 2);
				}
			}
			else
			{
				result = TimeoutHeaders() + result;
			}
			return result;
		}

		public override void BS(int level, string message, string logType)
		{
			if (owner != null)
			{
				owner.FireLog(level, message, logType);
			}
		}

		public override void NN(string connectionEvent, int statusCode, string description, string extra)
		{
			if (owner != null)
			{
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override void FireError(int code, string description)
		{
			if (owner != null)
			{
				owner.FireError(code, description);
			}
		}

		public override void NB(int code, long offset, int count, byte[] data)
		{
			// The first five bytes of the response data are the message prefix:
			// The first byte means if the data in a message is compressed
			// The following 4 bytes means the length of message content
			base.NB(code, offset, count, data);

			if (JZ().Length >= 5)
			{
				// Follow the standard:
				// https://github.com/grpc/grpc/blob/master/doc/PROTOCOL-HTTP2.md#responses
				// A response Message is indicated by a byte with the value 0x0 or 0x1 followed
				// by a 4-byte integer in big-endian format indicating the length of the
				// Message, followed by the serialized Message itself.
				// Specifically: the first byte indicates if that particular Message is compressed
				// as 0x1, or otherwise as 0x0.

				bool bln_is_compressed = JZ()[0] != 0;
				int int_data_length = (JZ()[1] & 0xff) << 24 | (JZ()[2] & 0xff) << 16 | (JZ()[3] & 0xff) << 8 | (JZ()[4] & 0xff);

				// The body is parsed only once the whole message has arrived. Bytes after it stay
				// as the response body.
				if (JZ().Length >= 5 + int_data_length)
				{
					messageData.R(JZ(), 5, int_data_length);

					// Push the remaining bytes into the response body field
					IW(euT.V(JZ(), 5 + int_data_length, base.k() - 5 - int_data_length));

					// The message is stored even when the compressed flag is set. Only an error is
					// raised.
					if (bln_is_compressed)
					{
						FireError(1003, "Compressed message is not supported now.");
					}

					messageReceived = true;

					// Clear the instance data for each packet
					ResetContext();

					if (owner != null)
					{
						owner.FireMessageIn(bln_is_compressed, int_data_length);
					}
				}
			}
		}


		// Builds the timeout and trailer headers
		private string TimeoutHeaders()
		{
			string headers = "";
			if (timeout > 0)
			{
				// The gRPC timeout header is sent in whole seconds, marked by the "S" unit.
				headers = headers + "grpc-timeout: " + kV().ToString() + "S\r\n";
			}

			// HTTP/2 gRPC requests declare that trailers are accepted. grpc-status and
			// grpc-message arrive in them.
			headers += "te: trailers\r\n";
			return headers;
		}

		#endregion


		/* Constant */
		public static string Q = "24.0";
		public static string vfr = "grpc-net";
	}
}

/*
 * Part of a codec class that holds static lookup tables for base64, a modified base64 alphabet and
 * hex digits, a one-time setup step, a name-based option handler, and a parser that pulls a header
 * line out of buffered text. Options with matching names are served here, and all other names go
 * to the base class through GetOptionAsync. ProcessAsync and the EncodeHash option share the
 * isInitialized flag, so that option decides whether setup runs again. ParseResponseAsync looks
 * for "begin ", stores the token after it in o, and returns the rest of that line.
 */
using System;

using System.Threading.Tasks;
using nsoftware.DraviNix;

namespace Records
{
	internal sealed partial class MimeCodec : ClientBase
	{
		/// <summary>
		/// Calls p and rethrows any exception it raises; there is no await, so the method runs
		/// synchronously.
		/// </summary>
		private async Task FlushAsync()
		{
			try
			{
				this.p();
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Runs only once per instance: the flag is set before the setup work, so if setup throws,
		/// later calls still return early and no retry happens.
		/// </summary>
		internal async Task ProcessAsync()
		{
			if(this.isInitialized)
			{
				return;
			}
			this.isInitialized = true;
			try
			{
				this.progressSink = new IU(this, "", 0);
				IU iU = this.progressSink;
				iU.M = iU.M + 1;
				this.progressSink.s();
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Flags are forwarded only after ProcessAsync has created the sink; calls made before that
		/// are ignored.
		/// </summary>
		public void NotifyProgress(int flags)
		{
			if (this.progressSink != null)
			{
				this.progressSink.W(flags);
			}
		}
		private static char[] base64EncodeTable;
		/// <summary>
		/// Same alphabet as base64EncodeTable except the last entry, which is ',' instead of '/'.
		/// </summary>
		private static char[] modifiedBase64EncodeTable;
		/// <summary>
		/// Indexed by character code and bounds-checked with asciiDecodeTableLength; -1 marks a
		/// code outside the alphabet.
		/// </summary>
		private static sbyte[] asciiDecodeTable;
		/// <summary>
		/// Has 256 entries so any byte value can index it; entries left unset stay 0, the same
		/// value given to 'A', so 0 alone cannot mark an invalid byte.
		/// </summary>
		private static sbyte[] byteDecodeTable;
		private static int asciiDecodeTableLength;
		private static int byteDecodeTableLength;
		private static char[] lowerHexDigits;
		private static char[] upperHexDigits;
		static MimeCodec()
		{
			MimeCodec.base64EncodeTable = new char[]{
				'A',
				'B',
				'C',
				'D',
				'E',
				'F',
				'G',
				'H',
				'I',
				'J',
				'K',
				'L',
				'M',
				'N',
				'O',
				'P',
				'Q',
				'R',
				'S',
				'T',
				'U',
				'V',
				'W',
				'X',
				'Y',
				'Z',
				'a',
				'b',
				'c',
				'd',
				'e',
				'f',
				'g',
				'h',
				'i',
				'j',
				'k',
				'l',
				'm',
				'n',
				'o',
				'p',
				'q',
				'r',
				's',
				't',
				'u',
				'v',
				'w',
				'x',
				'y',
				'z',
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'+',
				'/'
			};
			MimeCodec.modifiedBase64EncodeTable = new char[]{
				'A',
				'B',
				'C',
				'D',
				'E',
				'F',
				'G',
				'H',
				'I',
				'J',
				'K',
				'L',
				'M',
				'N',
				'O',
				'P',
				'Q',
				'R',
				'S',
				'T',
				'U',
				'V',
				'W',
				'X',
				'Y',
				'Z',
				'a',
				'b',
				'c',
				'd',
				'e',
				'f',
				'g',
				'h',
				'i',
				'j',
				'k',
				'l',
				'm',
				'n',
				'o',
				'p',
				'q',
				'r',
				's',
				't',
				'u',
				'v',
				'w',
				'x',
				'y',
				'z',
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'+',
				','
			};
			MimeCodec.asciiDecodeTable = new sbyte[]{
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				62,
				-1,
				-1,
				-1,
				63,
				52,
				53,
				54,
				55,
				56,
				57,
				58,
				59,
				60,
				61,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				7,
				8,
				9,
				10,
				11,
				12,
				13,
				14,
				15,
				16,
				17,
				18,
				19,
				20,
				21,
				22,
				23,
				24,
				25,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				26,
				27,
				28,
				29,
				30,
				31,
				32,
				33,
				34,
				35,
				36,
				37,
				38,
				39,
				40,
				41,
				42,
				43,
				44,
				45,
				46,
				47,
				48,
				49,
				50,
				51,
				-1,
				-1,
				-1,
				-1,
				-1
			};
			// Built for the modified alphabet: code 44 (',') maps to 63, matching the last entry
			// of modifiedBase64EncodeTable.
			sbyte[] byteTable = new sbyte[256];
			byteTable[43] = 62;
			byteTable[44] = 63;
			byteTable[48] = 52;
			byteTable[49] = 53;
			byteTable[50] = 54;
			byteTable[51] = 55;
			byteTable[52] = 56;
			byteTable[53] = 57;
			byteTable[54] = 58;
			byteTable[55] = 59;
			byteTable[56] = 60;
			byteTable[57] = 61;
			byteTable[65] = 0;
			byteTable[66] = 1;
			byteTable[67] = 2;
			byteTable[68] = 3;
			byteTable[69] = 4;
			byteTable[70] = 5;
			byteTable[71] = 6;
			byteTable[72] = 7;
			byteTable[73] = 8;
			byteTable[74] = 9;
			byteTable[75] = 10;
			byteTable[76] = 11;
			byteTable[77] = 12;
			byteTable[78] = 13;
			byteTable[79] = 14;
			byteTable[80] = 15;
			byteTable[81] = 16;
			byteTable[82] = 17;
			byteTable[83] = 18;
			byteTable[84] = 19;
			byteTable[85] = 20;
			byteTable[86] = 21;
			byteTable[87] = 22;
			byteTable[88] = 23;
			byteTable[89] = 24;
			byteTable[90] = 25;
			byteTable[97] = 26;
			byteTable[98] = 27;
			byteTable[99] = 28;
			byteTable[100] = 29;
			byteTable[101] = 30;
			byteTable[102] = 31;
			byteTable[103] = 32;
			byteTable[104] = 33;
			byteTable[105] = 34;
			byteTable[106] = 35;
			byteTable[107] = 36;
			byteTable[108] = 37;
			byteTable[109] = 38;
			byteTable[110] = 39;
			byteTable[111] = 40;
			byteTable[112] = 41;
			byteTable[113] = 42;
			byteTable[114] = 43;
			byteTable[115] = 44;
			byteTable[116] = 45;
			byteTable[117] = 46;
			byteTable[118] = 47;
			byteTable[119] = 48;
			byteTable[120] = 49;
			byteTable[121] = 50;
			byteTable[122] = 51;
			MimeCodec.byteDecodeTable = byteTable;
			// The lengths are cached once so callers can check an index against them before
			// reading a table.
			MimeCodec.asciiDecodeTableLength = MimeCodec.asciiDecodeTable.Length;
			MimeCodec.byteDecodeTableLength = MimeCodec.byteDecodeTable.Length;
			MimeCodec.lowerHexDigits = new char[]{
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'a',
				'b',
				'c',
				'd',
				'e',
				'f'
			};
			MimeCodec.upperHexDigits = new char[]{
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'A',
				'B',
				'C',
				'D',
				'E',
				'F'
			};
		}

		/// <summary>
		/// Fallback for option names that HandleOptionAsync does not match.
		/// </summary>
		private async Task<string> GetOptionAsync(ReadRequest prop)
        {
            return await base.D(prop);
		}

		/// <summary>
		/// Each block compares the name with request.l. When request.K() is true it returns the
		/// current value as text; otherwise it applies a value taken from the request and returns
		/// an empty string.
		/// </summary>
		private async Task<string> HandleOptionAsync(ReadRequest request)
		{
			if (request.l("MaxFileSize"))
			{
				if (request.K())
				{
					return this.V().ToString() ?? "";
				}
				this.h(request.r());
				return "";
			}
			if (request.l("HMACKey"))
			{
				if (request.K())
				{
					return this.O();
				}
				this.U(request.l());
				return "";
			}
			if (request.l("HMACAlgorithm"))
			{
				if (request.K())
				{
					return this.r();
				}
				this.j(request.l());
				return "";
			}
			if (request.l("Base64LineLength"))
			{
				if (request.K())
				{
					return this.l().ToString() ?? "";
				}
				this.Q(request.s());
				return "";
			}
			if (request.l("Base64LineBreak"))
			{
				if (request.K())
				{
					return this.wQ().ToString() ?? "";
				}
				this.cX(request.T());
				return "";
			}
			if (request.l("UseModifiedUTF7"))
			{
				if (request.K())
				{
					return this.i().ToString() ?? "";
				}
				this.B(request.T());
				return "";
			}
			if (request.l("UseExtendedHexBase32"))
			{
				if (request.K())
				{
					return this.g().ToString() ?? "";
				}
				this.T(request.T());
				return "";
			}
			if (request.l("RequireBase64Chars"))
			{
				if (request.K())
				{
					return this.M().ToString() ?? "";
				}
				this.K(request.T());
				return "";
			}
			if (request.l("HandleProgress"))
			{
				if (request.K())
				{
					return this.G.ToString() ?? "";
				}
				this.G = request.T();
				return "";
			}
			if (request.l("URLUnreservedChars"))
			{
				if (request.K())
				{
					return this.wr();
				}
				this.cS(request.l());
				return "";
			}
			// This option reads and writes isInitialized, so setting it true makes later
			// ProcessAsync calls return at once, and setting it false lets setup run again.
			if (request.l("EncodeHash"))
			{
				if (request.K())
				{
					return this.isInitialized.ToString() ?? "";
				}
				this.isInitialized = request.T();
				return "";
			}
			return await this.GetOptionAsync(request);
		}

		/// <summary>
		/// Streams are set to null, arrays to the shared EmptyArrays.a and strings to "", so later
		/// code finds empty values instead of null arrays or strings.
		/// </summary>
		private async Task ResetStateAsync()
		{
			this.csc = null;
			this.L = null;
			this.cry = this.crz = EmptyArrays.a;
			this.csa = this.csb = "";
		}

		private async Task WaitStepOneAsync()
		{
			await this.cD(1);
		}

		private async Task WaitStepTwoAsync()
		{
			await this.cD(2);
		}

		private async Task AssignStateAsync(ProxyStream source)
		{
			this.csc = source;
		}

		private async Task AssignLineAsync(ProxyStream source)
		{
			this.L = source;
		}

		/// <summary>
		/// Moves count bytes from offset to the start of csk, then asks q.X to fill csk after them
		/// with at most 63 - count more bytes. For offset 10 and count 5, bytes 10..14 move to 0..4
		/// and up to 58 bytes follow. A -1 result counts as zero bytes read.
		/// </summary>
		private async Task<string> ReadBufferAsync(int offset, int count)
		{
			Array.Copy(this.csk, offset, this.csk, 0, count);
			int readCount = await this.q.X(this.csk, count, 63 - count);
			if (readCount == -1)
			{
				readCount = 0;
			}
			return TextHelper.g(this.csk, 0, readCount + count);
		}

		/// <summary>
		/// A three-step state machine: step 1 finds "begin ", step 2 takes the token up to the next
		/// space, and step 3 collects text up to the next newline. Unmatched text is handed back to
		/// T with an offset and count, and the loop continues on the string it returns.
		/// </summary>
		private async Task<string> ParseResponseAsync()
		{
			TextBuffer writer = null;
			int step = 1;
			int index;
			int length;
			string text = await this.T(0, 0);
			while (true)
			{
				switch (step)
				{
					case 1:
						index = text.IndexOf("begin ", StringComparison.Ordinal);
						if (index != -1)
						{
							step = 2;
							// With "begin " at index 3 of a 20-char text, offset 9 and count 11
							// are passed on.
							length = text.Length - (index + 6);
							text = await this.T(index + 6, length);
						}
						else
						{
							// Keeps the last five characters so a "begin " split across reads can
							// still match; a result of exactly five characters means nothing new
							// arrived, and a protocol error is thrown.
							text = await this.T(text.Length - 5, 5);
							if (text.Length == 5)
							{
								throw new TlsException(1, "Protocol error.");
							}
						}
						break;
					case 2:
						index = text.IndexOf(" ", StringComparison.Ordinal);
						if (index != -1)
						{
							this.o = TextHelper.K(text, 0, index);
							step = 3;
							length = text.Length - (index + 1);
							writer = new TextBuffer();
							text = await this.T(index + 1, length);
						}
						else
						{
							// With no space yet, the search starts again from step 1.
							step = 1;
						}
						break;
					case 3:
						index = text.IndexOf("\n", StringComparison.Ordinal);
						if (index != -1)
						{
							length = text.Length - (index + 1);
							await this.T(index + 1, length);
							// Drops a '\r' that sits directly before the newline: for "ab\r\n",
							// the newline is at 3 and "\r\n" at 2, so index becomes 2 and "ab" is
							// kept.
							if (text.IndexOf("\r\n", StringComparison.Ordinal) + 1 == index)
							{
								index = index - 1;
							}
							text = string.Concat(writer.l(), TextHelper.K(text, 0, index));
							// The result is added to y only while y ends with EmptyArrays.aeg;
							// otherwise it replaces y.
							if (this.y.EndsWith(EmptyArrays.aeg, StringComparison.Ordinal))
							{
								this.y = string.Concat(this.y, text);
							}
							else
							{
								this.y = text;
							}
							return this.y;
						}
						else
						{
							int textLength = text.Length;
							// Buffers all but the last character, which is kept back in case it
							// begins a split "\r\n"; a one-character result means no new data, and
							// a protocol error is thrown.
							writer.cS(TextHelper.K(text, 0, textLength - 1));
							text = await this.T(textLength - 1, 1);
							if (text.Length == 1)
							{
								throw new TlsException(1, "Protocol error.");
							}
						}
						break;
				}
			}
		}

		private async Task ProcessPositionAsync(int position)
		{
			await this.ca(position);
		}
	}
}

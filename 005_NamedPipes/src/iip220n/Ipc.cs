/*
 * Converts data between representations and holds the encoder's settings. ConfigAsync reads and
 * writes those settings by option name. Static helpers do hex encoding and decoding and Punycode
 * conversion, and the static constructor builds the Base64 lookup tables. Private helpers build
 * and check yEnc-style "=ybegin", "=ypart" and "=yend" lines, including CRC32 values. The stream,
 * line-buffer and progress members work on instance state that other parts of the partial class
 * set up.
 */
using System;
using System.Text;
using System.Threading.Tasks;
namespace iip220n {
	internal sealed partial class Ipc : RalsaZaBase {

		public bool GetBase64LineBreak() {
			return base64LineBreak;
		}
		public void SetBase64LineBreak(bool value) {
			base64LineBreak = value;
		}

		public string GetURLUnreservedChars() {
			return urlUnreservedChars;
		}
		public void SetURLUnreservedChars(string value) {
			urlUnreservedChars = value;
		}

		/// <summary>
		/// Only indices 62 and 63 change when urlSafe is set: they become '-' and '_'. Every other
		/// index reads the standard alphabet table, so that table must already be filled for the
		/// index asked.
		/// </summary>
		private static char Base64Char(int index, bool urlSafe) {
			if (urlSafe) {
				if (index == 62) return '-';
				if (index == 63) return '_';
			}
			return base64Chars[index];
		}

		private static bool IsPrintable(int ch) {
			// True for codes 32–60, 62–126 and tab (9). '=' (61) is left out, along with other
			// control characters and everything above 126.
			return !((ch < 32 || ch > 60) && (ch < 62 || ch > 126)) || ch == 9;
		}

		/// <summary>
		/// Each recognised option name returns the current value as a string when queried, or
		/// stores the new value and returns "" when set. Any other name goes to the base class.
		/// </summary>
		public override async Task<string> ConfigAsync(ConfigOption option) {
			if (option.NameEquals("MaxFileSize")) {
				if (option.IsQuery())
					return GetMaxFileSize().ToString();
				else
					SetMaxFileSize(option.LongValue());
				return "";
			}

			if (option.NameEquals("HMACKey")) {
				if (option.IsQuery())
					return GetHMACKey();
				else
					SetHMACKey(option.StringValue());
				return "";
			}

			if (option.NameEquals("HMACAlgorithm")) {
				if (option.IsQuery())
					return GetHMACAlgorithm();
				else
					SetHMACAlgorithm(option.StringValue());
				return "";
			}

			if (option.NameEquals("Base64LineLength")) {
				if (option.IsQuery())
					return GetBase64LineLength().ToString();
				else
					SetBase64LineLength(option.IntValue());
				return "";
			}

			if (option.NameEquals("Base64LineBreak")) {
				if (option.IsQuery())
					return GetBase64LineBreak().ToString();
				else
					SetBase64LineBreak(option.BoolValue());
				return "";
			}

			if (option.NameEquals("UseModifiedUTF7")) {
				if (option.IsQuery())
					return GetUseModifiedUTF7().ToString();
				else
					SetUseModifiedUTF7(option.BoolValue());
				return "";
			}

			if (option.NameEquals("UseExtendedHexBase32")) {
				if (option.IsQuery())
					return GetUseExtendedHexBase32().ToString();
				else
					SetUseExtendedHexBase32(option.BoolValue());
				return "";
			}

			if (option.NameEquals("RequireBase64Chars")) {
				if (option.IsQuery())
					return GetRequireBase64Chars().ToString();
				else
					SetRequireBase64Chars(option.BoolValue());
				return "";
			}

			if (option.NameEquals("HandleProgress")) {
				if (option.IsQuery())
					return handleProgress.ToString();
				else
					handleProgress = option.BoolValue();
				return "";
			}

			if (option.NameEquals("URLUnreservedChars")) {
				if (option.IsQuery())
					return GetURLUnreservedChars();
				else
					SetURLUnreservedChars(option.StringValue());
				return "";
			}

			if (option.NameEquals("EncodeHash")) {
				if (option.IsQuery())
					return encodeHash.ToString();
				else
					encodeHash = option.BoolValue();
				return "";
			}

			return await base.ConfigAsync(option);
		}

		internal async Task ResetStateAsync() {
			// The method has no await, so ResetState runs synchronously and the returned task is
			// already complete.
			ResetState();
		}

		private async Task ResetStreamsAsync()
		{
			inputStream = null;
			outputStream = null;
			inputKind = outputKind = StreamKind.None;
			inputFile = outputFile = "";
		}

		internal async Task RaiseBeginAsync() {
			// Begin and end both go through RaiseStateAsync and differ only in the state code: 1
			// here, 2 in RaiseEndAsync.
			await RaiseStateAsync(1);
		}

		internal async Task RaiseEndAsync() {
			await RaiseStateAsync(2);
		}

		internal async Task SetInputStreamAsync(RalsaZaStream value) {
			inputStream = value;
		}

		internal async Task SetOutputStreamAsync(RalsaZaStream value) {
			outputStream = value;
		}

		internal async Task<string> ReadLineAsync(int offset, int count) {
			// Moves the count leftover bytes that start at offset to the front of lineBuffer, then
			// reads up to 63 - count new bytes after them. With offset 10 and count 5, bytes 10–14
			// move to 0–4 and reading starts at index 5.
			Array.Copy(lineBuffer, offset, lineBuffer, 0, count);
			int r = await inputReader.ReadAsync(lineBuffer, count, 63 - count);
			// An end-of-stream result of -1 is treated as no new bytes, so the string holds only
			// the carried-over bytes.
			if (r == -1) r = 0;
			return Utils.FromBytes(lineBuffer, 0, r + count);
		}

		///<summary>
		///Hex-encodes the whole input buffer.
		///</summary>
		public static byte[] EncodeBytes(byte[] inputStream, bool upperCase) {
			return EncodeBytes(inputStream, 0, inputStream.Length, upperCase);
		}

		///<summary>
		///Hex-encodes length bytes of the input buffer starting at offset.
		///</summary>
		public static byte[] EncodeBytes(byte[] inputStream, int offset, int length, bool upperCase) {
			// When offset + length runs past the buffer, length is clamped to what remains, and
			// the output is sized to exactly two bytes per input byte.
			if (offset + length > inputStream.Length) {
				length = inputStream.Length - offset;
			}
			byte[] outBuffer = new byte[length * 2];
			EncodeBytes(inputStream, offset, outBuffer, 0, length, upperCase);
			return outBuffer;
		}

		///<summary>
		///Hex-encodes inCount bytes into outBuffer and returns the number of bytes written.
		///</summary>
		public static int EncodeBytes(byte[] inBuffer, int inStartIndex, byte[] outBuffer, int outStartIndex, int inCount, bool upperCase) {
			char[] hexDigits;

			// Both limits clamp inCount: first to the bytes that remain in the input, then to the
			// whole pairs that fit in the output. The return value is the clamped count times two.
			if (inStartIndex + inCount > inBuffer.Length) {
				inCount = inBuffer.Length - inStartIndex;
			}
			if (outStartIndex + inCount * 2 > outBuffer.Length) {
				inCount = (outBuffer.Length - outStartIndex) / 2;
			}
			hexDigits = upperCase ? hexDigitsUpper : hexDigitsLower;
			for (int inEnd = inStartIndex + inCount; inStartIndex < inEnd; inStartIndex++) {
				byte b = inBuffer[inStartIndex];
				// The high nibble goes first. With lowercase digits, byte 0xA3 writes 'a' then
				// '3'.
				outBuffer[outStartIndex++] = (byte)hexDigits[((b >> 4) & 15)];
				outBuffer[outStartIndex++] = (byte)hexDigits[(b & 15)];
			}
			return  (inCount * 2);
		}

		///<summary>
		///Decodes hex-encoded bytes and returns the decoded data.
		///</summary>
		public static byte[] DecodeBytes(byte[] inputStream, int offset, int length) {
			// Decodes through in-memory streams with no control instance, so no Interrupt calls
			// happen. An IOException while closing the output is ignored.
			ByteArrayOutputStream output = new ByteArrayOutputStream();
			ByteArrayInputStream input = new ByteArrayInputStream(inputStream, offset, length);
			try {
				DecodeStreams(input, output, null);
				return output.ToArray();
			} finally {
				try {
					output.Close();
				}
				catch(System.IO.IOException) {
				}
			}
		}

		///<summary>
		///Decodes hex-encoded data read from inputStream and writes the result to outputStream.
		///</summary>
		public static void DecodeStreams(RalsaZaStream inputStream, RalsaZaStream outputStream, Ipc controlInstance) {
			try {
				int readCount;
				byte[] inBuffer = new byte[4096];
				// Two hex characters make one byte, so half the input size is enough for the
				// output buffer.
				byte[] outBuffer = new byte[inBuffer.Length / 2];

				while ((readCount = inputStream.Read(inBuffer)) > 0) {
					// Each read must return an even number of characters, because pairs are
					// decoded within one chunk. An odd count raises the error.
					if ((readCount % 2) != 0) throw new RalsaZaException(1, "Invalid HEX-encoded data.");
					// When a control instance is given, Interrupt is called once per chunk, before
					// that chunk is decoded.
					if(controlInstance != null) controlInstance.Interrupt();
					int outcount = DecodeBytes(inBuffer, 0, outBuffer, 0, readCount);
					outputStream.Write(outBuffer, 0, outcount);
				}
			}
			catch(Exception ex) {
				// Every failure, including the odd-length error above, reaches the caller wrapped
				// in a new RalsaZaException.
				throw new RalsaZaException(ex);
			}
		}

		private static int DecodeBytes(byte[] inBuffer, int inStartIndex, byte[] outBuffer, int outStartIndex, int inCount) {
			int j;
			j = 0;
			int ch;
			for (int i = 0; i < inCount; i += 2, j++) {
				ch = inBuffer[inStartIndex + i];
				outBuffer[outStartIndex + j] =
					(byte)((((ch > 96 ? ch-87 : ch> 64 ? ch - 55 : ch - 48)) << 4) & 0xF0);
				ch = inBuffer[inStartIndex + i + 1];
				outBuffer[outStartIndex + j] = (byte)((outBuffer[outStartIndex + j]) | (
					(ch > 96 ? ch-87 : ch> 64 ? ch - 55 : ch - 48) & 0x0F));
			}
			return j;
		}

		private static int ToCodePoint(char high, char low) {
			return char.ConvertToUtf32(high, low);
		}

		private static string FromCodePoint(int codePoint) {
			return char.ConvertFromUtf32(codePoint);
		}

		///<summary>
		///Encodes a Unicode string as Punycode.
		///</summary>
		public static string EncodePath(string path) {
			// Punycode as in RFC 3492 (base 36, initial n 0x80, initial bias 72). It works on
			// UTF-16 chars directly, and ASCII chars are copied first, followed by '-' if there
			// were any. For example, "bücher" becomes "bcher-kva".
			if(Utils.IsNullOrEmpty(path)) return "";
			StringBuilder folders = new StringBuilder();
			int n = 0x80;
			int bias = 72;
			int h, b;
			for(int j = 0; j < path.Length; j++)
			    if(path[j] < 0x80)
			        folders.Append(path[j]);
			h = b = folders.Length;
			if(b > 0) folders.Append('-');
			int delta = 0;
			int m;
			int d;
			while(h < path.Length) {
				// Finds m, the smallest char not yet handled that is at or above n. delta then
				// grows by (m - n) times (h + 1). The check before the addition stops it passing
				// int.MaxValue.
				for(m = 0x7FFFFFFF, d = 0; d < path.Length; d++)
					if(path[d] >= n && path[d] < m)
						m = path[d];

				if((m - n) > (0x7FFFFFFF - delta) / (h + 1)) throw new RalsaZaException(202, "Punycode overflow");
				delta += (m - n) * (h + 1);
				n = m;
				for(int i = 0; i < path.Length; i++) {
					// Each char below n adds one to delta. When a char equals n, delta is written
					// as variable-length digits.
					if(path[i] < n && ++delta == 0) throw new RalsaZaException(202, "Punycode overflow");
					if(path[i] == n) {
						int q = delta;
						for(int k = 36; ; k += 36) {
							// The threshold t is k - bias, clamped to the range 1 to 26. A digit
							// below t ends the number, so only the last digit written is below its
							// threshold.
							int t = k <= bias ? 1 : k >= bias + 26 ? 26 : k - bias;
							if(q < t) {
								break;
							}
							folders.Append(EncodeDigit(t + (q - t) % (36 - t)));
							q = (q - t) / (36 - t);
						}
						folders.Append(EncodeDigit(q));
						// The bias is adapted after each char written, and the first adaptation
						// uses the larger damping. delta then restarts from zero.
						bias = GetBias(delta, h + 1, h == b);
						delta = 0;
						h++;
					}
				}
				delta++;
				n++;
			}
			return folders.ToString();
		}

		///<summary>
		///Decodes a Punycode string into Unicode.
		///</summary>
		public static string DecodePath(string path) {
			if(Utils.IsNullOrEmpty(path)) return "";
			StringBuilder folders = new StringBuilder();
			int n = 0x80;
			int bias = 72;
			int b, j;
			b = j = 0;

			// The last '-' splits the input: everything before it is copied through as basic code
			// points, and the digits start right after it.
			for(; j < path.Length; j++)
				if(path[j] == '-') b = j;
			j = 0;

			for(; j < b; j++) {
				if(!(path[j] < 0x80))
					throw new RalsaZaException(202, "Invalid input.");
				folders.Append(path[j]);
			}

			int input = (b > 0) ? (b + 1) : 0;

			j = 0;
			while(input < path.Length) {
				int oldj = j;
				int w = 1;
				for(int k = 36; ; k += 36) {
					if(!(input < path.Length))
						throw new RalsaZaException(202, "Invalid input.");

					int digit = DecodeDigit(path[input++]);
					if(!(digit < 36)) throw new RalsaZaException(202, "Invalid input.");
					// Digits are weighted by w, which grows by (36 - t) at each position. Each
					// addition and multiplication is checked against int.MaxValue first.
					if(digit > (0x7FFFFFFF - j) / w) throw new RalsaZaException(202, "Punycode overflow");
					j += digit * w;
					int t = k <= bias ? 1 : k >= bias + 26 ? 26 : k - bias;
					if(digit < t) {
						break;
					}

					if(w > 0x7FFFFFFF / (36 - t)) throw new RalsaZaException(202, "Punycode overflow");
					w *= 36 - t;
				}

				bias = GetBias(j - oldj, folders.Length + 1, oldj == 0);
				if((j / (folders.Length + 1)) > 0x7FFFFFFF - n) throw new RalsaZaException(202, "Punycode overflow");

				// j encodes both the char and where it goes. The quotient over folders.Length + 1
				// moves n forward, and the remainder is the insert position. j++ makes the next
				// search start after the char just inserted.
				n += j / (folders.Length + 1);
				j %= folders.Length + 1;
				folders.Insert(j, new char[]{(char)n});
				j++;
			}
			return folders.ToString();
		}

		static int DecodeDigit(int cp) {
			// Digits '0'–'9' give 26–35, and letters give 0–25 in either case. 36 marks an invalid
			// character, which callers reject.
			if(cp >= 48 && cp <= 57) return cp - 48 + 26;
			if(cp >= 97 && cp <= 122) return cp - 97;
			if(cp >= 65 && cp <= 90) return cp - 65;
			return 36;
		}

		static char EncodeDigit(int digit) {
			// The reverse of DecodeDigit, but it writes lowercase only: 0–25 become 'a'–'z' and
			// 26–35 become '0'–'9'.
			if(digit > 25) return (char)((digit - 26) + 48);

			return (char)(digit + 97);
		}

		static int GetBias(int delta, int n, bool firstTime) {
			// Bias adaptation from RFC 3492. delta is divided by 700 the first time and halved
			// after that, then scaled by the number of code points. It is divided by 35 until it
			// is at most 455, adding 36 to k each time.
			delta = firstTime ? (int)(delta / 700) : delta >> 1;
			delta += (int)(delta / n);
			int k = 0;
			for (k = 0; delta > 455; k += 36) {
				delta /= 35;
			}
			return k + (int)(36 * delta) / (delta + 38);
		}

		static Ipc() {
			base64Chars = new char[64];
			altChars = new char[64];
			decodeTable = new sbyte[128];
			extendedDecodeTable = new sbyte[256];
			string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
			// Every entry starts at -1, so any character outside the alphabet looks up as invalid.
			for (int i = 0; i < decodeTable.Length; i++) decodeTable[i] = -1;
			for (int i = 0; i < extendedDecodeTable.Length; i++) extendedDecodeTable[i] = -1;
			for (int i = 0; i < 64; i++) {
				base64Chars[i] = alphabet[i];
				// The standard char is stored before Base64Char reads it for the URL-safe table,
				// so this order within the loop matters.
				altChars[i] = Base64Char(i, true);
				decodeTable[alphabet[i]] = (sbyte)i;
				extendedDecodeTable[alphabet[i]] = (sbyte)i;
			}
			// Only the extended table also accepts '-' and '_' for 62 and 63.
			extendedDecodeTable['-'] = 62;
			extendedDecodeTable['_'] = 63;
			decodeTableLength = decodeTable.Length;
			extendedDecodeTableLength = extendedDecodeTable.Length;
			hexDigitsLower = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
			hexDigitsUpper = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
		}

		private string CreateHeader(int part, int lineLength, long inputSize, string filename) {
			StringBuilder retStr = new StringBuilder("=ybegin");
			if (part > 0) {
				retStr.Append(" part=" + part.ToString());
			}
			retStr.Append(" line=" + lineLength.ToString());
			retStr.Append(" size=" + inputSize.ToString());
			if (filename.Length > 0) {
				retStr.Append(" name=" + filename);
			}
			return retStr.ToString();
		}

		private string CreateFooter(long inputSize, RalsaZaCRC32 crc32) {
			StringBuilder retStr = new StringBuilder("=yend size=");
			retStr.Append(inputSize.ToString());
			if (crc32 != null) {
				retStr.Append(" crc32=" + Utils.ToHexString(crc32.GetValue(), 4, crcPadding));
			}
			return retStr.ToString();
		}

		private string CreateKeyword(long fromPos, long bytesToRead) {
			// begin is 1-based and end is inclusive: fromPos 0 with 500 bytes gives "=ypart
			// begin=1 end=500".
			return "=ypart begin=" + (fromPos + 1) + " end=" + (fromPos + bytesToRead);
		}

		private string CreatePartFooter(long part, long currentSize, RalsaZaCRC32 partCrc32, RalsaZaCRC32 crc32) {
			// The per-part CRC is always written. The whole-file crc32 is added only when one is
			// given.
			string retStr = "=yend size=" + currentSize.ToString() + " part=" + part.ToString()
			+ " pcrc32=" + Utils.ToHexString(partCrc32.GetValue(), 4, crcPadding);

			if (crc32 != null) {
				retStr = retStr + " crc32=" + Utils.ToHexString(crc32.GetValue(), 4, crcPadding);
			}
			return retStr;
		}

		private void CheckKeyword(string line, string keyword) {
			if (!line.StartsWith(keyword, StringComparison.Ordinal)) {
				throw new RalsaZaException(1, "Protocol error. " + keyword + " not found.");
			}
		}

		private int GetKeywordValue(string keyword, string footer) {
			// Matches the first place the keyword appears anywhere in the line. The value ends at
			// the next space, or failing that the next tab, or else the end of the line.
			int start = footer.IndexOf(keyword, StringComparison.Ordinal);

			if (start != -1) {
				try {
					int end = footer.IndexOf(" " , start + keyword.Length, StringComparison.Ordinal);
					if(end == -1) {
						end = footer.IndexOf("\t", start + keyword.Length, StringComparison.Ordinal);
					}
					if(end == -1) {
						end = footer.Length;
					}
					// The value is parsed as an unsigned long and cast to int. Any parse failure
					// is turned into a protocol error that names the keyword.
					return (int)(Utils.ToULong(Utils.Substring(footer, start + keyword.Length, end)));
				}
				catch(Exception) {
					throw new RalsaZaException(1, "Protocol error. Trailer line contains an invalid "
						+ keyword + " value.");
				}
			}
			else {
				throw new RalsaZaException(1, "Protocol error. Trailer line does not contain a "
					+ keyword + " value.");
			}
		}

		private void CheckCrc32(string actualFooter, string keyword, RalsaZaCRC32 crc32) {
			// Both sides are compared as int, so a CRC above 0x7FFFFFFF matches on its low 32
			// bits.
			if (GetKeywordValue(keyword, actualFooter) != (int)crc32.GetValue()) {
				throw new RalsaZaException(1, "Protocol error. Failed CRC32 verification.");
			}
		}

		public void ReportProgress(int value) {
			// Nothing happens when no progress tracker is set.
			if (progressTracker != null) {
				progressTracker.Update(value);
			}
		}

	}

}

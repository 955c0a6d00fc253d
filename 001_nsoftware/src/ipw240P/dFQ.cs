/*
 * Reads markup from an asynchronous byte source through a sliding buffer, splits it into tag and
 * text tokens, and builds nested dFH elements from them. FillBuffer pulls bytes from reader.BB
 * into buffer after Compact moves unread bytes to the front, and Advance moves position while
 * counting total bytes f, lines Y and column lzy. ReadToken cuts the stream at '<' and '>',
 * FetchToken drops token kinds other than start, end, empty and text into currentToken, and EH
 * peeks it while TakeToken consumes it. ParseElement walks those tokens recursively, and EO and Ex
 * peek or take a whole element. pendingToken queues one token that ReadToken returns before
 * reading more bytes.
 */
using System;
using System.Runtime.CompilerServices;
using ipworks;
using System.Threading.Tasks;
using nsoftware.IPWorks;

namespace ipw240P
{
	sealed class dFQ
	{
		private zy reader;
		// input streaming
		byte[] buffer;
		/// <summary>
		/// Unread bytes are buffer[position, end), so position never passes end.
		/// </summary>
		int position;
		int end;
		/// <summary>
		/// f counts every consumed byte, Y counts newlines and lzy counts bytes since the last
		/// newline.
		/// </summary>
		public long f;
		public int Y;
		public int lzy;
		/// <summary>
		/// Element cached by EO and handed out once by Ex.
		/// </summary>
		private dFH peekedElement;
		private dFo currentToken;
		/// <summary>
		/// Token queued ahead of the stream, for example an end tag held back while whitespace is
		/// returned as text first.
		/// </summary>
		private dFo pendingToken;
		/// <summary>
		/// Set by FetchToken when the last accepted token was a start tag, and read by ReadToken's
		/// whitespace rule.
		/// </summary>
		private bool afterStartTag;
		private bool tokenOption;

		public async System.Threading.Tasks.Task Ey()
		{
			await SkipWhitespace();
		}

		private async System.Threading.Tasks.Task FillBuffer()
		{
			// Compacting first makes all consumed space free for the read.
			Compact();
			int read = await reader.BB(buffer, end, FreeSpace());
			// A negative count leaves end alone, so Available stays 0 and EnsureData reports end
			// of input.
			if (read >= 0) end += read;
		}

		private int FreeSpace()
		{
			return buffer.Length - end;
		}

		private void Compact()
		{
			if (position == 0) return;
			int remaining = Available();
			if (remaining > 0)
			{
				// Example: position 6 and end 10 move four bytes to index 0, leaving end 4.
				Array.Copy(buffer, position, buffer, 0, remaining);
			}
			position = 0;
			end = remaining;
			return;
		}

		private void Advance(int newPosition)
		{
			// Must run before position changes because it inspects the bytes being passed; for
			// "a\nb" f grows by 3, Y by 1 and lzy ends at 1.
			int count = newPosition - position;
			f += count;
			// track line/pos
			for (int index = 0; index < count; index++)
			{
				lzy++;
				if (buffer[position + index] == '\n')
				{
					Y++;
					lzy = 0;
				}
			}
			position = newPosition;
			return;
		}

		private int Available()
		{
			return end - position;
		}

		private async System.Threading.Tasks.Task<bool> EnsureData()
		{
			// Refills only when every buffered byte is consumed.
			if (Available() == 0)
			{
				await FillBuffer();
			}
			return Available() > 0;
		}
		// input
		private async System.Threading.Tasks.Task<byte[]> ReadBytes(int count)
		{
			dxo bytes;
			bytes = new dxo();
			while (count > 0)
			{
				// Example: asking for 5 with 2 buffered copies 2, refills and then looks for 3; if
				// input ends early the shorter array is returned.
				if (Available() >= count)
				{
					bytes.Y(buffer, position, position + count);
					Advance(position + count);
					return bytes.Dj();
				}
				bytes.Y(buffer, position, end);
				count -= Available();
				Advance(end);
				await FillBuffer();
				if (Available() == 0) return bytes.Dj();
			}
			return bytes.Dj();
		}

		// read til we find the char pos
		private async System.Threading.Tasks.Task<string> ReadUntil(char ch, bool consume)
		{
			dxo text;
			text = new dxo();
			int found = -1;
			while (await EnsureData())
			{
				int index;
				for (index = position; index < end; ++index)
				{
					// Scans only the buffered bytes; when the delimiter is absent they are
					// appended, consumed, and the buffer refilled.
					if (buffer[index] == ch)
					{
						found = index;
						break;
					}
				}
				if (found < 0)
				{
					text.Y(buffer, position, end);
					Advance(end);
					await FillBuffer();
				}
				else
				{
					text.Y(buffer, position, found);
					// Position stops on the delimiter itself, so with consume false a '<' stays
					// for the next token.
					Advance(found);
					break;
				}
			}
			// read the char too and keep it in the result
			if (found >= 0 & consume)
			{
				// With consume true the tag text ends with its '>'.
				byte[] delimiter = await ReadBytes(1);
				text.e(delimiter);
			}
			return BytesToString(text.Dj());
		}
		// Get whitespace
		private async System.Threading.Tasks.Task<string> SkipWhitespace()
		{
			dxo skipped;
			skipped = new dxo();
			while (await EnsureData())
			{
				// Only CR, LF, space and tab count as whitespace; the skipped bytes are returned
				// so ReadToken can keep them as text.
				if (buffer[position] == '\r' || buffer[position] == '\n' || buffer[position] == ' ' ||  buffer[position] == '\t' )
				{
					skipped.l(buffer[position]);
					Advance(position + 1);
				}
				else break;
			}
			return skipped.Dy();
		}

		private async System.Threading.Tasks.Task<string> Peek(int count)
		{
			if (count == 0) return "";
			// Refills at most once, so near end of input fewer characters come back and Matches
			// then fails.
			if (Available() < count)
			{
				await FillBuffer();
				if (Available() < count) return BytesToString(buffer, position, Available());
			}
			return BytesToString(buffer, position, count);
		}

		private async System.Threading.Tasks.Task<bool> Matches(string text)
		{
			return text.Equals(await Peek(text.Length));
		}

		// convert byte[] to string
		private string BytesToString(byte[] bytes)
		{
			return BytesToString(bytes, 0, bytes.Length);
		}

		private string BytesToString(byte[] bytes, int offset, int length)
		{
			return dxa.ss(bytes, offset, length);
		}

		public async System.Threading.Tasks.Task<bool> ET()
		{
			dFo token;
			dFo next;
			bool hasNext;
			token = await EH();
			if (token == null) return false;
			// Looks one token past a text block: clearing currentToken makes EH fetch the
			// following token, which is queued in pendingToken while the text is restored. Returns
			// false when the text is the last token.
			if (pendingToken == null && token.g == EleType.eleTextBlock)
			{
				currentToken = null;
				next = await EH();
				hasNext = (next != null);
				currentToken = token;
				pendingToken = next;
				return hasNext;
			}
			return true;
		}

		public async System.Threading.Tasks.Task<dFo> EW()
		{
			bool isStart;
			dFo token;
			token = await EH();
			isStart = (token != null && token.g == EleType.eleSTag);
			if (!isStart) throw new dxQ(0, "Expect Element Start");
			// Consumes the start tag only after checking it, so a failed check leaves the token in
			// place.
			await TakeToken();
			return token;
		}

		public async System.Threading.Tasks.Task<string> ES()
		{
			bool isEnd;
			dFo token;
			token = await EH();
			isEnd = (token != null && token.g == EleType.eleETag);
			if (!isEnd) throw new dxQ(0, "Expect Element End");
			await TakeToken();
			return token.f;
		}

		/// <summary>
		/// parse an element on the stream
		/// </summary>
		/// <returns></returns>
		public async System.Threading.Tasks.Task<dFH> EO()
		{
			// Repeated calls return the same element until Ex takes it.
			if (peekedElement == null)
			{
				peekedElement = await ParseElement();
			}
			return peekedElement;
		}

		public async System.Threading.Tasks.Task<dFH> Ex()
		{
			dFH element;
			dFH parsed;
			if (peekedElement != null)
			{
				element = peekedElement;
				peekedElement = null;
				return element;
			}
			parsed = await ParseElement();
			return parsed;
		}

		private async System.Threading.Tasks.Task<dFH> ParseElement()
		{
			dFH element;
			dFo start;
			dFo next;
			dFo endTag;
			dFo child;
			dFH subElement;
			element = null;
			start = await TakeToken();
			if (start == null) return null;
			if (start.g == EleType.eleEmpty)
			{
				element = new dFH(start.f, start.Ey(), start.U);
				element.mbo = true;
				// empty
				return element;
			}
			// Any other token, such as a stray end tag, has already been consumed and null is
			// returned.
			if (start.g != EleType.eleSTag) return element;
			element = new dFH(start.f, start.Ey(), start.U);
			next = await EH();
			if (next.g == EleType.eleTextBlock)
			{
				await TakeToken();
				// Text-only content must be followed by exactly one end tag or dxQ is thrown.
				element.n(next.mbp);
				element.q(next.U);
				endTag = await TakeToken();
				if (endTag.g != EleType.eleETag) throw new dxQ(0, "Except End Element for " + start.f);
				element.mbo = true;
				return element;
			}
			if (next.g == EleType.eleETag)
			{
				await TakeToken();
				element.mbo = true;
				return element;
			}
			// parse sub elements
			if (next.g == EleType.eleSTag || next.g == EleType.eleEmpty)
			{
				child = await EH();
				// Child elements are parsed recursively until this level's end tag, which is then
				// consumed.
				while (child.g != EleType.eleETag)
				{
					subElement = await ParseElement();
					element.F(subElement);
					child = await EH();
				}
				await TakeToken();
				element.mbo = true;
				// we're done
				return element;
			}
			return element;
		}

		public async System.Threading.Tasks.Task<dFo> EH()
		{
			if (currentToken == null) await FetchToken();
			return currentToken;
		}

		private async System.Threading.Tasks.Task<dFo> TakeToken()
		{
			if (currentToken == null) await FetchToken();
			dFo token;
			token = currentToken;
			currentToken = null;
			return token;
		}

		private async System.Threading.Tasks.Task FetchToken()
		{
			dFo token;
			while (true)
			{
				token = await ReadToken();
				if (token == null) break;
				// Other token kinds are discarded and reading continues.
				if (token.g == EleType.eleEmpty || token.g == EleType.eleSTag || token.g == EleType.eleETag || token.g == EleType.eleTextBlock)
				{
					currentToken = token;
					afterStartTag = token.g == EleType.eleSTag;
					break;
				}
			}
		}

		/// <summary>
		/// parse tag and text blocks
		/// </summary>
		private async System.Threading.Tasks.Task<dFo> ReadToken()
		{
			dFo token;
			dFo text;
			dFN textStart;
			dFN tagStart;
			string whitespace;
			string tag;
			string rest;
			// A queued token is returned before any new bytes are read.
			if (pendingToken != null)
			{
				token = pendingToken;
				pendingToken = null;
				return token;
			}
			// The text position is taken before skipping whitespace, so a text token starts where
			// its leading whitespace does.
			textStart = new dFN(f, Y, lzy);
			whitespace = await SkipWhitespace();
			// Whitespace at the end of input is dropped along with the null result.
			if (!await EnsureData()) return null;
			tagStart = new dFN(f, Y, lzy);
			if (await Matches("<"))
			{
				tag = await ReadUntil('>', true);
				token = new dFo(tag, tokenOption);
				token.U = tagStart;
				// whitespace between a start tag and an end tag is returned as text first
				if (token.g == EleType.eleETag && whitespace.Length > 0 && afterStartTag)
				{
					pendingToken = token;
					text = new dFo(whitespace, tokenOption);
					text.U = textStart;
					return text;
				}
				return token;
			}
			// get text block up to next "<"
			rest = await ReadUntil('<', false);
			// Text keeps its leading whitespace and stops before the next '<'.
			text = new dFo(whitespace + rest, tokenOption);
			text.U = textStart;
			return text;
		}

	}
}

/*
 * Tokenizes JSON text that arrives in chunks of up to 4096 bytes from hfp, walking it by recursive
 * descent and passing each piece to X, which raises events on O and appends the possibly replaced
 * text to j. V starts a run: it clears j, fills the buffer U, then parses values until PeekType
 * meets '\0'. U holds the decoded text, s is the read position, R is U's length, and Q marks the
 * start of the current token. Each reader sets Q before it advances, because FillBuffer drops
 * everything before Q. Malformed input raises dxQ.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace ixdeZo
{
	internal sealed class cc : Nr
	{
		public async Task V() {
			this.j = new StringBuilder();
			await this.FillBuffer();
			// The loop keeps going after the first complete value, so several top-level values in
			// a row are all tokenized.
			while (await this.ParseValue())
			{
			}
		}
		private async Task<bool> ParseValue() {
			// PeekType has already skipped whitespace, so the tag reflects the next significant
			// character.
			int type = await this.PeekType();
			switch (type)
			{
				case -1:
				{
					return false;
				}
				case 0:
				{
					await this.SkipWhitespace();
					break;
				}
				case 1:
				{
					await this.ParseObject();
					break;
				}
				case 2:
				{
					await this.ParseArray();
					break;
				}
				case 3:
				{
					await this.ReadString();
					break;
				}
				case 4:
				{
					await this.ReadNumber();
					break;
				}
				case 5:
				{
					await this.ReadBoolean();
					break;
				}
				case 6:
				{
					await this.ReadNull();
					break;
				}
			}
			return true;
		}
		private async Task ParseObject() {
			// Skip consumes the exact literal and reports it as kind 7; for braces and brackets X
			// also fires a start or end element.
			this.Skip("{");
			await this.SkipWhitespace();
			if (this.U[this.s] == '}')
			{
				this.Skip("}");
				return;
			}
			while (true)
			{
				// Keys go through ReadString, so they are reported as kind 3, the same as string
				// values.
				await this.ReadString();
				await this.SkipWhitespace();
				this.Skip(":");
				// Recursion handles nesting, so a member value may itself be an object or an
				// array.
				await this.ParseValue();
				await this.SkipWhitespace();
				char next = this.U[this.s];
				if (next == ',')
				{
					this.Skip(",");
				}
				else
				{
					if (next == '}')
					{
						this.Skip("}");
						break;
					}
					throw new dxQ("Can not find the ',' or '}'.");
				}
			}
		}
		private async Task ParseArray() {
			this.Skip("[");
			await this.SkipWhitespace();
			if (this.U[this.s] == ']')
			{
				this.Skip("]");
				return;
			}
			while (true)
			{
				await this.ParseValue();
				await this.SkipWhitespace();
				char next = this.U[this.s];
				if (next == ',')
				{
					this.Skip(",");
				}
				else
				{
					if (next == ']')
					{
						this.Skip("]");
						break;
					}
					throw new dxQ("Can not find the ',' or ']'.");
				}
			}
		}
		/// <summary>
		/// Tags are 1 for object, 2 for array, 3 for string, 4 for number, 5 for true or false, 6
		/// for null, and -1 at '\0'; any other character throws.
		/// </summary>
		private async Task<int> PeekType() {
			await this.SkipWhitespace();
			char current = this.U[this.s];
			switch (current)
			{
				case '{':
				{
					return 1;
				}
				case '[':
				{
					return 2;
				}
				case '"':
				{
					return 3;
				}
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				case '-':
				{
					return 4;
				}
				case 't':
				case 'f':
				{
					return 5;
				}
				case 'n':
				{
					return 6;
				}
				case '\0':
				{
					return -1;
				}
				default:
				{
					throw new dxQ("Failed to get next type.");
				}
			}
		}
		private async Task SkipWhitespace() {
			// Q anchors the start of the run, so a refill inside Advance keeps the skipped
			// characters in U for Substring.
			this.Q = this.s;
			if (this.s == this.R)
			{
				await this.FillBuffer();
			}
			while (this.s < this.R)
			{
				char current = this.U[this.s];
				if (current != '\x20' && current != '\x09' && current != '\x0D' && current != '\x0A')
				{
					break;
				}
				await this.Advance();
			}
			if (this.Q != this.s)
			{
				string whitespace = this.Substring(this.Q, this.s);
				this.X(0, whitespace);
			}
		}
		private async Task ReadString() {
			await this.SkipWhitespace();
			if (this.U[this.s] != '"')
			{
				throw new dxQ("Failed to read string, '\"' missing.");
			}
			// Q sits on the opening quote, so the reported text keeps both quotes and unconverted
			// escapes; the source "a\n" is reported as those five characters.
			this.Q = this.s;
			await this.Advance();
			while (true)
			{
				if (!(this.s < this.R))
				{
					throw new dxQ("Failed to read string, miss '\"'");
				}
				char current = this.U[this.s];
				await this.Advance();
				if (current == '\x22')
				{
					break;
				}
				if (current == '\\')
				{
					char escaped = this.U[this.s];
					await this.Advance();
					switch (escaped)
					{
						case '\x22':
						case '\x5C':
						case '/':
						case 'b':
						case 'f':
						case 'n':
						case 'r':
						case 't':
						{
							break;
						}
						case 'u':
						{
							for (int i = 0; i < 4; i++)
							{
								await this.Advance();
							}
							break;
						}
						default:
						{
							throw new dxQ("Invalid charactor following the '\\'");
						}
					}
				}
			}
			if (this.Q != this.s)
			{
				string value = this.Substring(this.Q, this.s);
				this.X(3, value);
			}
		}
		private async Task ReadNumber() {
			// The number is scanned as a sign, an integer part, a fraction and an exponent. For
			// example, -12.5e+3 passes through all four stages and is reported as one kind 4
			// token. A leading 0 takes only that digit, so in 012 the scan stops after the 0.
			this.Q = this.s;
			if (this.U[this.s] == '-')
			{
				await this.Advance();
				if (this.s >= this.R)
				{
					throw new dxQ("Failed to read number.");
				}
			}
			if (this.U[this.s] == '0')
			{
				await this.Advance();
			}
			else
			{
				if (this.U[this.s] >= '1' && this.U[this.s] <= '9')
				{
					await this.Advance();
					while (this.s < this.R && this.U[this.s] >= '0' && this.U[this.s] <= '9')
					{
						await this.Advance();
					}
				}
			}
			if (this.s < this.R && this.U[this.s] == '.')
			{
				await this.Advance();
				while (this.s < this.R && this.U[this.s] >= '0' && this.U[this.s] <= '9')
				{
					await this.Advance();
				}
			}
			if (this.s < this.R && (this.U[this.s] == 'e' || this.U[this.s] == 'E'))
			{
				await this.Advance();
				if (this.s < this.R && (this.U[this.s] == '-' || this.U[this.s] == '+'))
				{
					await this.Advance();
				}
				while (this.s < this.R && this.U[this.s] >= '0' && this.U[this.s] <= '9')
				{
					await this.Advance();
				}
			}
			if (this.Q != this.s)
			{
				string value = this.Substring(this.Q, this.s);
				this.X(4, value);
			}
		}
		private async Task ReadBoolean() {
			this.Q = this.s;
			// The method refills when few characters remain after s, then compares a fixed-length
			// slice; on a match s moves past it and the word is reported as kind 5.
			if (!(this.s + 4 < this.R))
			{
				await this.FillBuffer();
			}
			if (this.s + 4 < this.R)
			{
				if (this.Substring(this.s, (this.s + 4)).Equals("true"))
				{
					this.s = this.s + 4;
					this.X(5, "true");
					return;
				}
			}
			if (!(this.s + 5 < this.R))
			{
				await this.FillBuffer();
			}
			if (this.s + 5 <= this.R)
			{
				if (this.Substring(this.s, (this.s + 5)).Equals("false"))
				{
					this.s = this.s + 5;
					this.X(5, "false");
					return;
				}
			}
			throw new dxQ("Failed to read 'true' or 'false'.");
		}
		private async Task ReadNull() {
			this.Q = this.s;
			if (!(this.s + 4 < this.R))
			{
				await this.FillBuffer();
			}
			if (this.s + 4 < this.R)
			{
				if (this.Substring(this.s, (this.s + 4)).Equals("null"))
				{
					this.s = this.s + 4;
					this.X(6, "null");
					return;
				}
			}
			throw new dxQ("Failed to read 'null'.");
		}
		/// <summary>
		/// No refill happens here, so callers run SkipWhitespace or PeekType first to make sure the
		/// literal's first character is already in U.
		/// </summary>
		private void Skip(string text)
		{
			int length = text.Length;
			string found = this.Substring(this.s, this.s + length);
			if (found.Equals(text))
			{
				this.s += text.Length;
				this.X(7, found);
			}
			else
			{
				throw new dxQ("Failed to skip string.");
			}
		}
		private string Substring(int start, int end)
		{
			return this.U.ToString(start, end - start);
		}
		/// <summary>
		/// Reaching R triggers a refill, which can shift s down by Q.
		/// </summary>
		private async Task Advance() {
			this.s = this.s + 1;
			if (this.s == this.R)
			{
				await this.FillBuffer();
			}
		}
		private async Task FillBuffer() {
			// A partial read trims the array to the bytes read, while a read of zero bytes leaves
			// all 4096 zero bytes for dxa.sp. After the append, the text before Q is removed and s
			// is shifted by Q: Q=10 and s=15 become Q=0 and s=5, with the token now at 0..5. Any
			// exception is caught and discarded.
			byte[] buffer = new byte[4096];
			try
			{
				int count = await this.hfp.BB(buffer, 0, buffer.Length);
				if (count > 0 && count < buffer.Length) Array.Resize(ref buffer, count);
				this.U.Append(dxa.sp(buffer));
				if (this.Q > 0)
				{
					this.U.Remove(0, this.Q);
				}
				this.s -= this.Q;
				this.Q = 0;
				this.R = this.U.Length;
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// When O is null, nothing is reported and j stays unchanged. Kind 0 is whitespace, kinds 3
		/// to 6 are values and kind 7 is punctuation; O.Q receives the text in a one-element array
		/// and may replace it before the text is appended to j.
		/// </summary>
		public void X(int kind, string text)
		{
			if (this.O != null)
			{
				switch (kind)
				{
					case 0:
					{
						this.O.FireIgnorableWhitespace(text);
						break;
					}
					case 3:
					case 4:
					case 5:
					case 6:
					{
						this.O.FireCharacters(text);
						break;
					}
					case 7:
					{
						if (text.Equals("{") || text.Equals("["))
						{
							this.O.FireStartElement(text);
						}
						if (text.Equals("}") || text.Equals("]"))
						{
							this.O.FireEndElement(text);
						}
						break;
					}
				}
				string[] args = {text};
				this.O.Q(kind, args);
				text = args[0];
				this.j.Append(text);
			}
		}
	}
}

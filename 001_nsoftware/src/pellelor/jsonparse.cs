/*
 * Reads JSON text from a stream in 4096-byte chunks into the shared buffer sbbuf and checks it
 * with a recursive-descent scan that builds no values. Run loads the first chunk, then ParseValue
 * repeatedly dispatches on the code from GetNextType to the object, array, string, number, literal
 * and whitespace scanners. The scanners share Index (current position), Start (first character of
 * the current token) and length. ReadChar advances Index and refills at the buffer end, while
 * ReadAndAddToBuffer drops text before Start and shifts Index back. Each recognised token goes to
 * RaiseEvents with its type code; when SJLevel is set, it is forwarded there and echoed into
 * sbout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
namespace pellelor
{
	internal sealed class Jsonparse : JsonParserBase
	{
		#region Public Method(s)
		/// <summary>
		/// Parses the json read from the stream.
		/// </summary>
		public async Task Run()
		{
			// sbout collects the text echoed by RaiseEvents and is reset on every Run.
			sbout = new StringBuilder();
			await ReadAndAddToBuffer();
			// The body is empty because ParseValue does all the work; the loop ends when
			// GetNextType sees '\0' at Index and returns -1.
			while (await ParseValue())
			{
			}
		}
		#endregion Public Method(s)

		#region Private Method(s)
		private async Task<bool> ParseValue()
		{
			int type;
			// Codes are 1 object, 2 array, 3 string, 4 number, 5 boolean, 6 null and -1 end.
			// RaiseEvents reuses them, plus 0 for whitespace and 7 for punctuation.
			type = await GetNextType();
			switch(type)
			{
				case -1:
					return false;
				case 0:
					await SkipWS();
					break;
				case 1:
					await ParseObject();
					break;
				case 2:
					await ParseArray();
					break;
				case 3:
					await ParseString();
					break;
				case 4:
					await ParseNumber();
					break;
				case 5:
					await ParseBoolean();
					break;
				case 6:
					await ParseNull();
					break;
				default:
					break;
			}
			return true;
		}

		private async Task ParseObject()
		{
			Skip("{");
			await SkipWS();
			// The empty object "{}" ends here with no members.
			if (sbbuf[Index] == '}')
			{
				Skip("}");
				return;
			}
			while (true)
			{
				// Keys must be strings, because ParseString throws otherwise. Values recurse
				// through ParseValue, so nesting depth follows the input.
				await ParseString();
				await SkipWS();
				Skip(":");
				await ParseValue();
				await SkipWS();
				// After a member only ',' continues and '}' ends, so {"a":1 "b":2} throws below.
				char c = sbbuf[Index];
				if (c == ',')
				{
					Skip(",");
				}
				else if (c == '}')
				{
					Skip("}");
					break;
				}
				else
				{
					throw new JsonException("Can not find the ',' or '}'.");
				}
			}
		}

		private async Task ParseArray()
		{
			Skip("[");
			await SkipWS();
			// The empty array "[]" ends here with no elements.
			if (sbbuf[Index] == ']')
			{
				Skip("]");
				return;
			}
			while (true)
			{
				await ParseValue();
				await SkipWS();
				char c = sbbuf[Index];
				if (c == ',')
				{
					Skip(",");
				}
				else if (c == ']')
				{
					Skip("]");
					break;
				}
				else
				{
					throw new JsonException("Can not find the ',' or ']'.");
				}
			}
		}

		private async Task<int> GetNextType()
		{
			await SkipWS();
			// Only the first character is checked; the specific parser validates the rest of the
			// token.
			char c = sbbuf[Index];
			switch(c)
			{
				case '{':
					return 1;
				case '[':
					return 2;
				case '"':
					return 3;
				case '-':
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
					return 4;
				case 't':
				case 'f':
					return 5;
				case 'n':
					return 6;
				case '\0': 
					return -1;
				default:
					throw new JsonException("Failed to get next type.");
			}
		}

		private async Task ParseString()
		{
			string value;

			await SkipWS();
			if (sbbuf[Index] != '"')
				throw new JsonException("Failed to read string, '\"' missing.");

			// Start sits on the opening quote, so the emitted value keeps both quotes and a refill
			// keeps the whole string in sbbuf.
			Start = Index;
			await ReadChar();
			while (true)
			{
				if (Index >= length)
					throw new JsonException("Failed to read string, miss '\"'");

				char c = sbbuf[Index];
				await ReadChar();
				if (c == '"')
					break;

				// After a backslash the next character is consumed; for 'u', four more characters
				// are consumed.
				if (c == '\\')
				{
					c = sbbuf[Index];
					await ReadChar();
					switch (c)
					{
						case '"':
						case '\\':
						case '/':
						case 'b':
						case 'f':
						case 'n':
						case 'r':
						case 't':
							break;
						case 'u':
							for (int i = 0; i < 4; i++)
							{
								await ReadChar();
							}
							break;
						default:
							throw new JsonException("Invalid charactor following the '\\'");
					}
				}
			}

			if (Start != Index)
			{
				value = GetValue(Start, Index);
				RaiseEvents(3, value);
				value = null;
			}
		}

		private async Task ParseNumber()
		{
			string value;

			// The scan follows the JSON number grammar. For example, "-12.5e+3" reads the minus,
			// digits 1 and 2, '.', 5, 'e', '+' and 3, then raises "-12.5e+3" with code 4.
			Start = Index;
			if (sbbuf[Index] == '-')
			{
				await ReadChar();
				if (Index >= length)
					throw new JsonException("Failed to read number.");
			}

			// A leading zero takes a single digit, so in "012" only "0" belongs to this number.
			if (sbbuf[Index] == '0')
			{
				await ReadChar();
			}
			else if (sbbuf[Index] >= '1' && sbbuf[Index] <= '9')
			{
				while (Index < length && sbbuf[Index] >= '0' && sbbuf[Index] <= '9')
				{
					await ReadChar();
				}
			}

			if (Index < length && sbbuf[Index] == '.')
			{
				await ReadChar();

				while (Index < length && sbbuf[Index] >= '0' && sbbuf[Index] <= '9')
				{
					await ReadChar();
				}
			}

			// An exponent is recognised after the integer or the fraction part.
			if (Index < length && (sbbuf[Index] == 'e' || sbbuf[Index] == 'E'))
			{
				await ReadChar();

				if (Index < length && (sbbuf[Index] == '-' || sbbuf[Index] == '+'))
				{
					await ReadChar();
				}

				while (Index < length && sbbuf[Index] >= '0' && sbbuf[Index] <= '9')
				{
					await ReadChar();
				}
			}

			if (Start != Index)
			{
				value = GetValue(Start, Index);
				RaiseEvents(4, value);
				value = null;
			}
		}

		private async Task ParseBoolean()
		{
			string value;

			Start = Index;
			// Literals are compared as whole 4- or 5-character slices, so the buffer is refilled
			// first when the slice could run past its end.
			if (Index + 4 >= length)
				await ReadAndAddToBuffer();
			if (Index + 4 < length)
			{
				value = GetValue(Index, Index + 4);
				if (value.Equals("true"))
				{
					// Index is moved directly rather than through ReadChar, so no refill happens
					// here; a later SkipWS refills when Index equals length.
					Index = Index + 4;
					RaiseEvents(5, "true");
					return;
				}
				else
				{
					value = null;
				}
			}
			if (Index + 5 >= length)
				await ReadAndAddToBuffer();
			if (Index + 5 <= length)
			{
				value = GetValue(Index, Index + 5);
				if (value.Equals("false"))
				{
					Index = Index + 5;
					RaiseEvents(5, "false");
					return;
				}
				else
				{
					value = null;
				}
			}

			throw new JsonException("Failed to read 'true' or 'false'.");
		}

		private async Task ParseNull()
		{
			string value;

			Start = Index;
			if (Index + 4 >= length)
				await ReadAndAddToBuffer();
			if (Index + 4 < length)
			{
				value = GetValue(Index, Index + 4);
				if (value.Equals("null"))
				{
					Index = Index + 4;
					RaiseEvents(6, "null");
					return;
				}
				else
				{
					value = null;						
				}
			}
			throw new JsonException("Failed to read 'null'.");
		}

		private async Task SkipWS()
		{
			// Setting Start here groups a whitespace run into one code-0 event.
			Start = Index;
			if (Index == length)
				await ReadAndAddToBuffer();
			while (Index < length)
			{
				char c = sbbuf[Index];
				// Only the four JSON whitespace characters count: space, tab, CR and LF.
				if (c == 0x20 || c == 0x09 || c == 0x0D || c == 0x0A)
				{
					await ReadChar();
				}
				else
				{
					break;
				}
			}
			if (Start != Index)
			{
				string ws;
				ws = GetValue(Start, Index);
				RaiseEvents(0, ws);
				ws = null;
			}
		}

		private async Task ReadChar()
		{
			// The refill happens when Index reaches length, before any caller reads sbbuf[Index].
			Index = Index + 1;
			if (Index == length)
				await ReadAndAddToBuffer();
		}

		private void Skip(string s)
		{
			int len = s.Length;
			// Skip matches exact text. On success it advances and raises code 7, so Skip(":")
			// emits ":".
			string st = GetValue(Index, Index + len);
			if (st.Equals(s))
			{
				Index += s.Length;
				RaiseEvents(7, st);
			}
			else
			{
				throw new JsonException("Failed to skip string.");
			}
		}

		private string GetValue(int start, int end)
		{
			// end is exclusive, so GetValue(2, 5) returns three characters.
			return sbbuf.ToString(start, end - start);
		}
		#endregion Private Method(s)

		private async Task ReadAndAddToBuffer()
        {
            var bytes = new byte[4096];
            try
            {
                int count = await stream.Read(bytes, 0, bytes.Length);
                if (count > 0 && count < bytes.Length)
                    Array.Resize(ref bytes, count);
                sbbuf.Append(JNI.getString(bytes));
                // Text before Start belongs to finished tokens and is removed, and Index shifts
                // with it. For example, Start 4000 and Index 4096 become Start 0 and Index 96.
                if (Start > 0)
                    sbbuf.Remove(0, Start);
                Index -= Start;
                Start = 0;
                length = sbbuf.Length;
            }
            catch (Exception)
            {
            }
        }

		#region Event Handling Method(s)

		public void RaiseEvents(int type, string value)
		{
			if (this.SJLevel != null)
			{
				switch (type)
				{
					case 0:
						SJLevel.FireIgnorableWhitespace(value);
						break;
					case 3:
					case 4:
					case 5:
					case 6:
						SJLevel.FireCharacters(value);
						break;
					// Every Skip raises type 7, but only brackets fire start and end element
					// events. Colons and commas reach only FireRaw.
					case 7:
						// Code 7 also comes from ':' and ','; these match neither check and reach
						// only FireRaw.
						if (value.Equals("{") || value.Equals("["))
							SJLevel.FireStartElement(value);
						if (value.Equals("}") || value.Equals("]"))
							SJLevel.FireEndElement(value);
						break;
					default:
						break;
				}
				// FireRaw receives the value in a one-element array and may replace it, and
				// whatever sits in _param[0] afterwards is what sbout gets.
				String[] _param = new String[1];
				_param[0] = value;
				SJLevel.FireRaw(type, _param);
				value = _param[0];
				sbout.Append(value);
			}
		}
		#endregion Event Handling Method(s)
	}
}

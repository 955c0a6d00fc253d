/*
 * Helper routines for building and checking fixed-format and tagged text in buffers. g classifies
 * an XML payload into one of the ayb to ayi result codes. Other methods write fields padded to a
 * width or wrapped in <tag></tag>, validate property values by length and character class before
 * storing them, pull card numbers out of Track1 and Track2 text, and escape or unescape bytes with
 * '|' codes. Most writers end in the five-argument padding overload or the tag writer, and the
 * validators reject bad input by throwing ibq42ez with code i (length), j (content or range) or k
 * (index). The only instance state is appendNewline, set through a(bool) and read by the tag
 * writer, so it must be set before tags are written.
 */
using System;
using System.Security;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42ei {

		// constants ---------------------------------------------------------------------------------------//
		public const int ayb = 0;
		public const int ayc = 1;

		public const int ayd = 2;
		public const int aye = 0;
		public const int ayf = 1;
		public const int ayg = 2;
		public const int ayh = 3;
		public const int ayi = 4;

		/// <summary>
		/// Error codes passed to ibq42ez: i for values longer than the allowed length, j for values
		/// with the wrong content or range, k for a property index out of range.
		/// </summary>
		public const int i = 501;
		public const int j = 502;
		public const int k = 432;

		//VitalXML card types
		public const int l = 0;
		public const int m = 1;
		public const int n = 2;
		public const int o = 3;
		public const int p = 4;

		public const int q = 0;
		public const int r = 1;
		public const int s = 2;
		public const int t = 3;

		public static byte u = 0x02;
		public static byte v = 0x03;
		public static byte w = 0x17;
		public static byte x = 0x1C;
		public static byte y = 0x1D;
      
        // private field vars ------------------------------------------------------------------------------//
		private bool appendNewline;

		public ibq42ei() {
			appendNewline = false;
		}

		/// <summary>
		/// Sets the flag the tag writer reads, so it only affects tags written after this call.
		/// Always returns 0.
		/// </summary>
		public int a(bool newline) {
			appendNewline = newline;
			int result = 0;
			return result;
		}

		public bool a() {
			bool result = appendNewline;
			return result;
		}

		/// <summary>
		/// Chooses a result code for the XML in data. Empty data gives ayc without any parsing, and
		/// a parse that throws ibq42ez gives ayb. Otherwise the Level3 path is tried first and wins
		/// outright, then the Level2 CardType value decides; a missing CardType also gives ayb.
		/// </summary>
		public int g(ibq42d data) {
			ibq42c4 reader = new ibq42c4(this, null);

			int cardType;
			if (f(data) == 0) {
				cardType = ayc;
			}
			else {
				reader.h(true);
				try {
					reader.p(data);
				}
				catch (ibq42ez) {
					return ayb;
				}

				try {
					// reader.j throwing ibq42ez means the path is absent, so the empty catch falls
					// through to the Level2 check instead of failing.
					reader.j(ibq42d.a("/VitalModuleAggregate/Level3Addendum/"));
					cardType = ayd;
					return cardType;
				}
				catch (ibq42ez) {
				}

				try {
					reader.j(ibq42d.a("/VitalModuleAggregate/Level2Addendum/CardType"));
					// h turns a non-numeric CardType into 0, so it lands in case l and yields ayh
					// just like a real 0; for example "2" gives ayi and "7" gives ayb.
					switch (h(reader.s())) {
						case l:
							cardType = ayh;
							break;
						case m:
							cardType = ayh;
							break;
						case n:
							cardType = ayi;
							break;
						default:
							cardType = ayb;
							break;
					}
				}
				catch (ibq42ez) {
					cardType = ayb;
				}
			}

			return cardType;
		}

		/// <summary>
		/// Width overloads pick defaults: text is padded with spaces after the value (alignment 1),
		/// numbers are padded with '0' before it (alignment 2).
		/// </summary>
		public int a(ibq42dx output, ibq42dx value, int width) {
			int result = a(output, value.b(), width);
			return result;
		}

		public int a(ibq42dx output, ibq42d value, int width) {
			int result = a(output, value, width, ' ', 1);
			return result;
		}

		/// <summary>
		/// For example value 42 with width 5 becomes text "42" of length 2, so three '0' characters
		/// go to output before '4' and '2'.
		/// </summary>
		public int a(ibq42dx output, long value, int width) {
			int result = a(output, value, width, '0', 2);
			return result;
		}

		public int b(ibq42dx output, int value, int width) {
			int result = a(output, value, width, '0', 2);
			return result;
		}

		public int d(ibq42dx output, ibq42d value, int width) {
			int result = a(output, value, width, '0', 2);
			return result;
		}

		public int b(ibq42dx output, ibq42dx value, int width) {
			int result = a(output, value, width, '0', 2);
			return result;
		}

		/// <summary>
		/// Unpadded writers hand the value straight to output; the bool overload writes "1" or "0".
		/// </summary>
		public int a(ibq42dx output, ibq42d value) {
			int result = output.c(value);
			return result;
		}

		public int a(ibq42dx output, char value) {
			int result = output.a(value);
			return result;
		}

		public int a(ibq42dx output, byte value) {
			int result = output.a(value);
			return result;
		}

		public int a(ibq42dx output, ibq42dx value) {
			int result = a(output, value.b());
			return result;
		}

		public int a(ibq42dx output, ibq42dx value, int width, char padChar, int alignment) {
			int result = a(output, value.b(), width, padChar, alignment);
			return result;
		}

		public int a(ibq42dx output, long value, int width, char padChar, int alignment) {
			// The long is turned into its decimal text first, so a negative value keeps its '-'
			// sign and that sign counts toward the width.
			ibq42d text = ibq42d.a("" + value);
			int result = a(output, text, width, padChar, alignment);
			return result;
		}

		/// <summary>
		/// Fixed-width writer. A value longer than width is cut to its first width characters and
		/// gets no padding. A shorter one gets width minus length copies of padChar, placed before
		/// the value when alignment is 2 and after it when alignment is 1; any other alignment
		/// writes the value with no padding. Always returns 0.
		/// </summary>
		public int a(ibq42dx output, ibq42d value, int width, char padChar, int alignment) {
			int index = 0;

			int length;
			length = f(value);

			if (alignment == 2) {
				// Starting at the value's length makes the loop run width minus length times, and
				// not at all when the value already fills the width.
				for (index = length; index < width; index++) {
					output.a(padChar);
				}
			}

			for (index = 0; index < width && index < length; index++) {
				output.a(value.b(index));
			}

			if (alignment == 1) {
				for (index = length; index < width; index++) {
					output.a(padChar);
				}
			}

			int result = 0;
			return result;
		}

		public int a(ibq42dx output, bool value) {
			int result = a(output, ibq42d.a(value ? "1" : "0"));
			return result;
		}

		public int a(ibq42dx output, int value, int width, char padChar, int alignment) {
			int result = a(output, (long)value, width, padChar, alignment);
			return result;
		}

		/// <summary>
		/// Adds an XOR checksum of every element from index 1 to the end, leaving element 0 out;
		/// for elements 5 and 3 after the first, the checksum is 5 ^ 3 = 6. The sum is taken once,
		/// so anything added to the message afterwards is not covered.
		/// </summary>
		public int c(ibq42dx message) {
			byte checksum = 0;
			for (int index = 1; index < message.f(); index++) {
				checksum = (byte)(checksum ^ message.a(index));
			}

			int result = message.a(checksum);
			return result;
		}

		public int a(ibq42dx output, ibq42d tag, ibq42dx value) {
			int result = a(output, tag, value.b());
			return result;
		}

		/// <summary>
		/// Writes &lt;tag&gt;value&lt;/tag&gt; with the value as given, then '\n' only when
		/// appendNewline was set through a(bool). Always returns 0.
		/// </summary>
		public int a(ibq42dx output, ibq42d tag, ibq42d value) {
			output.a('<');
			output.c(tag);
			output.a('>');
			output.c(value);
			output.c(ibq42d.a("</"));
			output.c(tag);
			output.a('>');
			if (appendNewline) {
				output.a('\n');
			}

			int result = 0;
			return result;
		}

		/// <summary>
		/// The int value is written as its decimal text.
		/// </summary>
		public int b(ibq42dx output, ibq42d tag, int value) {
			ibq42d text = ibq42d.a("" + value);
			int result = a(output, tag, text);
			return result;
		}

		public int a(ibq42gp properties, int index, ibq42d value, int maxLength) {
			int result = a(properties, index, value, maxLength, 0);
			return result;
		}

		/// <summary>
		/// Checks value before passing it to properties.a at index. An index not below
		/// properties.c() throws code k, even for an empty value. An empty value is stored as an
		/// empty string with no length or content checks. A value longer than maxLength throws code
		/// i with the limit in the message. allowedCharacters selects the content rule: 0 or any
		/// unlisted mode means none, 1 letters and digits, 2 digits only, 3 letters only, 4 a
		/// dollar amount with a point.
		/// </summary>
		public int a(ibq42gp properties, int index, ibq42d value, int maxLength, int allowedCharacters) {
			if (index >= properties.c()) {
				throw new ibq42ez(k, ibq42d.a("Invalid Index (SetProp)."));
			}

			int length = f(value);

			ibq42dx message;
			int result;

			if (length == 0) {
				result = properties.a(index, ibq42d.a(""));
			}
			else {
				if (length > maxLength) {
					message = new ibq42dx();
					message.i(ibq42d.a("Maximum length for this property is "));
					message.e(maxLength);
					throw new ibq42ez(i, message.b());
				}

				// Length is checked before content, so an overlong value reports the length error
				// even when its characters are also invalid.
				int mode = allowedCharacters;
				if (mode == 0) {
				}
				else if (mode == 1) {
					// e accepts letters and digits through a(char), while a(ibq42d) at mode 3
					// accepts letters only through c(char); the overload names do not follow the
					// rule names.
					if (!e(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must be alphanumeric."));
					}
				}
				else if (mode == 2) {
					if (!d(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must be numeric. (Dollar amounts must be formatted without a period)."));
					}
				}
				else if (mode == 3) {
					if (!a(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must contain only alpha-characters."));
					}
				}
				else if (mode == 4) {
					if (!b(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must be formatted as a numeric dollar amount, including the decimal point."));
					}
				}

				result = properties.a(index, value);
			}

			return result;
		}

		public int c(ibq42dx target, ibq42d value, int maxLength) {
			int result = a(target, value, maxLength, 0);
			return result;
		}

		/// <summary>
		/// Same rules as the property setter, but the value goes to target.i, an empty value calls
		/// target.j and returns 0, and there is no index check.
		/// </summary>
		public int a(ibq42dx target, ibq42d value, int maxLength, int allowedCharacters) {
			int length = f(value);

			ibq42dx message;
			int result;

			if (length == 0) {
				target.j();
				result = 0;
			}
			else {
				if (length > maxLength) {
					message = new ibq42dx();
					message.i(ibq42d.a("Maximum length for this property is "));
					message.e(maxLength);
					throw new ibq42ez(i, message.b());
				}

				int mode = allowedCharacters;
				if (mode == 0) {
				}
				else if (mode == 1) {
					if (!e(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must be alphanumeric."));
					}
				}
				else if (mode == 2) {
					if (!d(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must be numeric. (Dollar amounts must be formatted without a period)."));
					}
				}
				else if (mode == 3) {
					if (!a(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must contain only alpha-characters."));
					}
				}
				else if (mode == 4) {
					if (!b(value)) {
						throw new ibq42ez(j, ibq42d.a("This property must be formatted as a numeric dollar amount, including the decimal point."));
					}
				}

				result = target.i(value);
			}

			return result;
		}

		/// <summary>
		/// Accepts value only from 0 to count-1, for example 0, 1 or 2 when count is 3; anything
		/// else throws code j. On success target.j runs before value is passed to target.e.
		/// </summary>
		public int a(ibq42dx target, int value, int count) {
			if (value < 0 || value >= count) {
				throw new ibq42ez(j, ibq42d.a("Invalid value for this property."));
			}

			target.j();
			target.e(value);

			int result = 0;
			return result;
		}

		/// <summary>
		/// True when every character is an ASCII digit; empty text passes because the loop never
		/// runs.
		/// </summary>
		public bool d(ibq42d value) {
			int length = f(value);
			for (int index = 0; index < length; index++) {
				if (!b(value.b(index))) {
					return false;
				}
			}

			return true;
		}

		public bool b(char value) {
			bool result;
			if (value >= '0' && value <= '9') {
				result = true;
			}
			else {
				result = false;
			}

			return result;
		}

		public bool c(char value) {
			bool result;
			if (value >= 'a' && value <= 'z') {
				result = true;
			}
			else if (value >= 'A' && value <= 'Z') {
				result = true;
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Same pattern as d, but using a(char); a(ibq42d) below uses c(char). Both also return
		/// true for empty text.
		/// </summary>
		public bool e(ibq42d value) {
			int length = f(value);
			for (int index = 0; index < length; index++) {
				if (!a(value.b(index))) {
					return false;
				}
			}

			return true;
		}

		public bool a(ibq42d value) {
			int length = f(value);
			for (int index = 0; index < length; index++) {
				if (!c(value.b(index))) {
					return false;
				}
			}

			return true;
		}

		public bool a(char value) {
			bool result;
			if (value >= 'a' && value <= 'z') {
				result = true;
			}
			else if (value >= 'A' && value <= 'Z') {
				result = true;
			}
			else if (value >= '0' && value <= '9') {
				result = true;
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Dollar format check. Empty text is accepted. Otherwise only digits and at most one '.'
		/// are allowed, and the point must sit exactly two places from the end. "12.34" passes
		/// (point at 2 = 5 - 3), "1234" fails (no point leaves -1, not 1), ".50" passes, and
		/// "1.2.3" fails at the second point.
		/// </summary>
		public bool b(ibq42d value) {
			int length = f(value);

			bool result;
			if (length == 0) {
				result = true;
			}
			else {
				int pointIndex = -1;

				for (int index = 0; index < length; index++) {
					char current = value.b(index);
					if (current == '.') {
						if (pointIndex != -1) {
							return false;
						}

						pointIndex = index;
					}
					else if (current < '0' || current > '9') {
						return false;
					}
				}

				result = pointIndex == length - 3;
			}

			return result;
		}

		/// <summary>
		/// All length checks in this class go through here.
		/// </summary>
		public int f(ibq42d value) {
			int result = value.b();
			return result;
		}

		/// <summary>
		/// Returns 0 when first.c accepts the converted second and 1 otherwise, matching the
		/// 0-for-equal convention of the next overload.
		/// </summary>
		public int a(ibq42d first, ibq42d second) {
			int result = !first.c(ibq42d.a(second)) ? 1 : 0;
			return result;
		}

		/// <summary>
		/// Compares only the first count elements of each value; 0 means they match and 1 that they
		/// differ.
		/// </summary>
		public int a(ibq42d first, ibq42d second, int count) {
			int result = first.a(0, count).Equals(second.a(0, count)) ? 0 : 1;
			return result;
		}

		/// <summary>
		/// Any parse failure, such as "abc", an empty value or a number beyond int range, returns
		/// 0, so callers cannot tell it from a real "0".
		/// </summary>
		public int h(ibq42d value) {
			try {
				return int.Parse(ibq42d.a(value));
			}
			catch (Exception) {
				return 0;
			}
		}

		/// <summary>
		/// Track1 card number extraction. An empty track returns 0 and leaves cardNumber untouched.
		/// Otherwise the first element must be 'B' and a '^' must be found, or ibq42ez with code j
		/// is thrown. buffer.c(1) and buffer.h(separator) then shape the buffer before its text
		/// goes to cardNumber.i.
		/// </summary>
		public int c(ibq42dx cardNumber, ibq42d track) {
			ibq42dx buffer = new ibq42dx();

			int result;
			int separator;

			if (f(track) == 0) {
				result = 0;
			}
			else {
				buffer.i(track);
				if (buffer.a(0) != 'B') {
					throw new ibq42ez(j, ibq42d.a("Invalid Track1 Data. Cannot parse card number."));
				}
				buffer.c(1);
				separator = buffer.c('^');
				if (separator == -1) {
					throw new ibq42ez(j, ibq42d.a("Invalid Track1 Data. Cannot parse card number."));
				}
				buffer.h(separator);
				result = cardNumber.i(buffer.b());
			}

			return result;
		}

		/// <summary>
		/// Track2 counterpart: no leading marker is required, but an '=' must be present or code j
		/// is thrown.
		/// </summary>
		public int b(ibq42dx cardNumber, ibq42d track) {
			ibq42dx buffer = new ibq42dx();

			int separator;
			int result;

			if (f(track) == 0) {
				result = 0;
			}
			else {
				buffer.i(track);
				separator = buffer.c('=');
				if (separator == -1) {
					throw new ibq42ez(j, ibq42d.a("Invalid Track2 Data. Cannot parse card number."));
				}
				buffer.h(separator);
				result = cardNumber.i(buffer.b());
			}

			return result;
		}

		/// <summary>
		/// Normalizes Track1 text into output. Empty input passes an empty string to output. A
		/// leading ';' or any '=' marks Track2 data and throws code j. A leading '%' is skipped,
		/// and the text ends before the first '?', or at the end when there is none.
		/// </summary>
		public int b(ibq42d track, ibq42dx output) {
			ibq42dx buffer;
			int start;
			int end;
			int result;

			if (f(track) == 0) {
				result = output.i(ibq42d.a(""));
			}
			else {
				buffer = new ibq42dx();
				buffer.i(track);
				buffer.g();

				// The 78 limit is checked after buffer.g, so it applies to the buffer as reshaped
				// there and not to the raw input.
				if (buffer.f() > 78) {
					throw new ibq42ez(i, ibq42d.a("Track 1 data cannot exceed 78 characters in length."));
				}

				start = 0;
				if (buffer.a(start) == ';') {
					throw new ibq42ez(j, ibq42d.a("This appears to be Track2 data."));
				}

				if (buffer.c('=') != -1) {
					throw new ibq42ez(j, ibq42d.a("This appears to be Track2 data."));
				}

				if (buffer.a(start) == '%') {
					start += 1;
				}

				end = buffer.c('?');
				buffer.a(start, end == -1 ? buffer.f() : end);
				result = output.i(buffer.b());
			}

			return result;
		}

		public int a(ibq42d track, ibq42dx output) {
			ibq42dx buffer;
			int start;
			int end;
			int result;

			if (f(track) == 0) {
				result = output.i(ibq42d.a(""));
			}
			else {
				buffer = new ibq42dx();
				buffer.i(track);
				buffer.g();

				if (buffer.f() > 40) {
					throw new ibq42ez(i, ibq42d.a("Track 2 data cannot exceed 40 characters in length."));
				}

				start = 0;
				if (buffer.a(start) == '%') {
					throw new ibq42ez(j, ibq42d.a("This appears to be Track1 data."));
				}

				if (buffer.c('^') != -1) {
					throw new ibq42ez(j, ibq42d.a("This appears to be Track1 data."));
				}

				if (buffer.a(start) == ';') {
					start += 1;
				}

				end = buffer.c('?');

				if (end == -1) {
					end = buffer.c('\u000F');
				}

				buffer.a(start, end == -1 ? buffer.f() : end);
				result = output.i(buffer.b());
			}

			return result;
		}

		/// <summary>
		/// Escapes bytes below 32 or above 126, and the characters | &lt; &gt; &amp; " ' @, as '|'
		/// followed by two characters: a '0' pad when the value is below 16, then the text from
		/// ibq42bt.a(current).e(). All other bytes are copied as is, and the result goes to
		/// buffer.a. Escaping '|' itself lets the decoder treat every '|' as an escape start.
		/// </summary>
		public int b(ibq42dx buffer) {
			ibq42dx encoded = new ibq42dx();
			int index;
			byte current;
			for (index = 0; index < buffer.f(); index++) {
				current = (byte)buffer.a(index);
				if (current < 32 || current > 126 || (current == 124 || current == 60 || current == 62 || current == 38) || (current == 34 || current == 39 || current == 64)) {
					encoded.a('|');

					if (current < 16) {
						encoded.a('0');
					}

					encoded.c(ibq42d.a(ibq42bt.a((int)current).e()));
				}
				else {
					encoded.a(current);
				}
			}

			int result = buffer.a(encoded);
			return result;
		}

		/// <summary>
		/// Reverses b: each '|' consumes the next two elements, which c turns into one byte. index
		/// is advanced twice inside the expression, so the loop resumes after the pair.
		/// </summary>
		public int a(ibq42dx buffer) {
			ibq42dx decoded = new ibq42dx();
			int index;
			for (index = 0; index < buffer.f(); index++) {
				if (buffer.a(index) == '|') {
					ibq42d hex = ibq42d.a("" + buffer.a(index += 1) + buffer.a(index += 1));
					decoded.a((byte)c(hex));
				}
				else {
					decoded.a(buffer.a(index));
				}
			}

			int result = buffer.a(decoded);
			return result;
		}

		/// <summary>
		/// Only the first two characters are read, so anything past them is ignored.
		/// </summary>
		public long c(ibq42d hex) {
			long result = ibq42bt.b(hex.a(0, 2));
			return result;
		}
	}
}

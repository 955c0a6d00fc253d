using System;

/// <summary>
/// TaggedData element class.  Implements a simple key/attribute/value container.
/// </summary>
namespace KerberosClient
{
	internal class SettingEntry
	{

		private String key = "";	// Element Key.
		private String value = "";	// Element value.
		private int index = -1;	// Element attribute as an integer.
		private String indexText = "";	// Element attribute, not parsed.
		private bool isBare = false;	// Element key only, no value.

		/// <summary>
		/// Initializes a new instance of the Element class.
		/// </summary>
		public SettingEntry(String data) : this(data, false) {}

		/// <summary>
		/// Initializes a new instance of the Element class.  This format allows optional parsing of \t, \r, and \n directives.
		/// </summary>
		public SettingEntry(String data, bool parseSlashes)
		{
			// Null or empty input leaves every field at its default: empty key and value, index
			// -1, not bare.
			if (data == null || data.Length == 0) // Note: element values can be intentionally empty strings
				return;

			// element value?
			int dn = data.IndexOf("=",StringComparison.Ordinal);
			if (dn == -1) // No.
			{
				isBare = true;
				key = data.Trim();
			}
			else // Yes.  Get key and value
			{
				// The key is everything before the first '=', so later '=' signs stay inside the
				// value; "a=b=c" gives key "a" and value "b=c".
				key = TextUtil.SubstringRange(data,0,dn).Trim();
				// A trailing '=' with nothing after it leaves the value as the empty string rather
				// than bare.
				if (dn < data.Length-1)
					value = TextUtil.SubstringFrom(data,dn+1).Trim();
				// Remove quotes from element value if there are any.
				if (value.StartsWith("\"", StringComparison.Ordinal)) {
					int eo = value.Length;
					// Only a leading quote is required; a missing closing quote keeps the last
					// character, so "\"abc" yields "abc".
					if (value[eo-1] == '"')
						eo--;
					value = TextUtil.SubstringRange(value, 1, eo);
					if (parseSlashes) {
						IPWorks.KeyChecks.TextBuffer builder = new IPWorks.KeyChecks.TextBuffer();
						for (int n = 0; n < value.Length; n++) {
							// Escapes are expanded only inside quoted values, and a lone trailing
							// backslash is kept as is; any other escaped character, such as a
							// quote or backslash, is copied literally.
							if (value[n] == '\\' && n + 1 < value.Length) {
								n++;
								if (value[n] == 'r')
									builder.Append('\r');
								else if (value[n] == 'n')
									builder.Append('\n');
								else if (value[n] == 't')
									builder.Append('\t');
								else
									builder.Append(value[n]);
							}
							else
								builder.Append(value[n]);
						}
						value = builder.GetText();
					}
				}
			}
			// process any attributes
			dn = key.IndexOf("[",StringComparison.Ordinal);
			if (dn != -1) {
				// The closing bracket is searched from the opening one, and a missing ']' takes
				// the rest of the key as the index, so "name[3" gives index text "3".
				int en = key.IndexOf( "]", dn, StringComparison.Ordinal );
				if( en < 0 )
					en = key.Length;
				if( en != dn )
					indexText = TextUtil.SubstringRange(key, dn+1, en ).Trim();
				// strip out attribute portion of key
				key = TextUtil.SubstringRange( key, 0, dn ) +
					( en == key.Length ? "" : TextUtil.SubstringFrom( key, en+1 ) ); // Get rest of string. Can be empty.
			}
		}
	
		/// <summary>
		/// Returns the Element attribute (attribute).
		/// </summary>
		public int GetIndex()
		{
			try
			{
				// The index is parsed once and cached; if the text is empty or not a number the
				// parse fails, the error is swallowed, and -1 is returned on every call.
				if (index < 0)
					index = int.Parse(indexText);
			}
			catch (Exception) {}
				
			return index;
		}

		/// <summary>
		/// Returns the Element attribute.
		/// </summary>
		public String GetIndexText()
		{
			return indexText;
		}

		/// <summary>
		/// True if the element is a key-only, else false (has a value).
		/// </summary>
		public bool IsBare()
		{
			return isBare;
		}

		/// <summary>
		/// Does this element have the specified key?  Key names are case insensitive.
		/// </summary>
		public bool NameMatches(String val)
		{
			return TextUtil.EqualsIgnoreCase(key, val);
		}

		/// <summary>
		/// Returns the Element key.
		/// </summary>
		public String GetName()
		{
			return key;
		}

		/// <summary>
		/// Convenience property.  Same as GetValueText.
		/// </summary>
		public String GetValue()
		{
			return value;
		}

		/// <summary>
		/// Returns the Element value.
		/// </summary>
		public String GetValueText()
		{
			return value;
		}

        /// <summary>
        /// Returns this element's value as a boolean.
        /// </summary>
        public bool GetBool() 
        {
			// Matching uses invariant lowercasing so "YES" and "True" are accepted regardless of
			// the current culture.
			String data_LOWERCASED = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();

			if (data_LOWERCASED.Equals("1") || data_LOWERCASED.Equals("yes") || data_LOWERCASED.Equals("true"))
				return true;
			if (data_LOWERCASED.Equals("0") || data_LOWERCASED.Equals("no") || data_LOWERCASED.Equals("false"))
				return false;
			throw new MailException(202, "Error parsing boolean value \"" + key + "\": [" + value + "]");
        }

        /// <summary>
        /// Returns this element's value as an int.
        /// </summary>
        public int GetInt()
        {
			String data_LOWERCASED = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
			// Flag words are checked before numeric parsing so "yes" returns 1 and "no" returns 0.
			if (data_LOWERCASED.Equals("1") || data_LOWERCASED.Equals("yes") || data_LOWERCASED.Equals("true"))
				return 1;
			if (data_LOWERCASED.Equals("0") || data_LOWERCASED.Equals("no") || data_LOWERCASED.Equals("false"))
				return 0;

			try
			{
				// A "0x" prefix switches to hex; the cast to int can change values above the int
				// range.
				if (data_LOWERCASED.StartsWith("0x", StringComparison.Ordinal))
					return (int)TextUtil.ParseHex(TextUtil.SubstringFrom(data_LOWERCASED, 2));
				else
					return int.Parse(data_LOWERCASED);
			}
			catch (Exception)
			{
				throw new MailException(202, "Error parsing integer value \"" + key + "\": [" + value + "]");
			}
		}

        /// <summary>
        /// Returns this element's value as a long.
        /// </summary>
        public long GetLong()
        {
			// Unlike GetInt, flag words are not accepted here, so "yes" throws.
			String data_LOWERCASED = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();

			try
			{
				if (data_LOWERCASED.StartsWith("0x", StringComparison.Ordinal))
					return TextUtil.ParseHexLong(TextUtil.SubstringFrom(data_LOWERCASED, 2));
				else
					return long.Parse(data_LOWERCASED);
			}
			catch (Exception)
			{
				throw new MailException(202, "Error parsing long value \"" + key + "\": [" + value + "]");
			}
		}
	}
}

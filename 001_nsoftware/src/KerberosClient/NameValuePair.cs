using System;
using System.Security;

namespace KerberosClient {
	using IPWorks.KeyChecks;
	internal class NameValuePair {
		/// <summary>
		/// Trimming runs before dequoting, so surrounding whitespace cannot hide a quote. At most
		/// one quote is removed from each end: " \"a b\" " becomes "a b".
		/// </summary>
		private static string Slice( char[] chars, int from, int to, bool trim, bool dequote ) {
			if ( trim ) {
				while ( (from < to) && Char.IsWhiteSpace( chars[from] ) )
					++from;
					
				while ( (to > from) && Char.IsWhiteSpace( chars[to-1] ) )
					--to;
			}

			if ( dequote ) {
				if ( (from < to) && (chars[from] == '"') )
					++from;
				if ( (to > from) && (chars[to-1] == '"') )
					--to;
			}

			return new string( chars, from, to - from );
		}


		private const int ParseName = 0;
		private const int ParseData = 1;

		/// <summary>Parses a 'content-disposition' value for form name and other parameters</summary>
		public static IPWorks.KeyChecks.ObjectList Parse( string text )
		{
			return ParseList( text, ';' );
		}


		/// <summary>Parses a 'content-disposition' value for form name and other parameters</summary>
		public static IPWorks.KeyChecks.ObjectList ParseList( string text, char separator )
		{
			IPWorks.KeyChecks.ObjectList result = new IPWorks.KeyChecks.ObjectList();

			// Parsing state:
			//	ParseName = parsing name, waiting for ';' or '='
			//	ParseData = parsing data, waiting for the separator or eol

			bool hasIndices = false;
			// The parser moves between ParseName and ParseData. It starts in ParseName, so a
			// leading token is read as a name.
			int state = ParseName;
			int partStart = 0;
			int i;

			string name = "";
			string value = "";
			bool inQuote = false;

			char[] chars = new char[0];
			if (text != null && text.Length > 0)
				chars = text.ToCharArray();

			partStart = i = 0;
			for ( ; i < chars.Length; i++ ) 
			{
				char c = chars[i];
				switch ( state ) {
				case ParseName:
					// A ';' seen before any '=' discards the token gathered so far. For example,
					// "form-data; name=x" keeps only name=x.
					if ( c == ';' ) {/* we found the start of a new name-value pair */
						partStart = i + 1;
					} else if ( c == '=' ) {
						name = Slice( chars, partStart, i, true, false  );
						partStart = i + 1;
						state = ParseData;

						// A name ending in "*" or containing "*0" marks an extended or continued
						// parameter. Such names are merged and decoded after the scan.
						if ( name.EndsWith( "*", StringComparison.Ordinal ) || name.Contains( "*0" ) )
							hasIndices = true;
					}
					break;
				case ParseData:
					if ( c == '"' ) {
						// A quote toggles quoted mode, so a separator inside quotes stays part of
						// the value.
						inQuote = !inQuote;
					}
					else if ( (c == separator) && !inQuote ) {
						value = Slice( chars, partStart, i, true, true );
						result.Add( new NameValuePair( name, value ) );

						partStart = i + 1;
						state = ParseName;
					}
					break;
				}
			}

			// The last pair usually has no trailing separator, so it is flushed here. An empty or
			// null text yields an empty list.
			if ( state == ParseData ) {
				value = Slice( chars, partStart, i, true, true );
				result.Add( new NameValuePair( name, value ) );
			}

			if ( hasIndices )
				result = MergeIndexedValues( result );

			return result;
		}

		/// <summary>Merges indexed values, and decodes encoded values.</summary>
		private static IPWorks.KeyChecks.ObjectList MergeIndexedValues( IPWorks.KeyChecks.ObjectList fieldValues )
		{
			IPWorks.KeyChecks.ObjectList merged = new IPWorks.KeyChecks.ObjectList();

			string baseName;
			IPWorks.KeyChecks.ObjectList parts;
			string combined;

			while ( fieldValues.Count > 0 ) {
				NameValuePair first = (NameValuePair)fieldValues[0];
				// A name without '*' passes through unchanged and keeps its relative order.
				if ( !first.fieldName.Contains( "*" ) ) {
					merged.Add( first );
					fieldValues.RemoveAt( 0 );
				}
				else {
					// Every part sharing this base name is gathered in one pass, whatever its
					// position. For example, "title*0" and "title*1" are both gathered under
					// "title".
					baseName = GetBaseName( first.fieldName );

					parts = new IPWorks.KeyChecks.ObjectList();

					int len = fieldValues.Count;
					for ( int i = 0; i < len; i++ ) {
						string partName = ((NameValuePair)fieldValues[i]).fieldName;

						if ( baseName.Equals( GetBaseName( partName ) ) ) {
							parts.Add( fieldValues[i] );
							fieldValues.RemoveAt( i );
							// The index and bound are stepped back after removal so the next
							// element is not skipped.
							--len;
							--i;
						}
					}

					// sort the instances
					SortByName( parts );

					// concatenate the values
					combined = DecodeValue( parts );

					merged.Add( new NameValuePair( baseName, combined ) );
				}
			}

			return merged;
		}

		private static string GetBaseName( string s )
		{
			int star = s.IndexOf( '*' );
			// The check is star > 0, not >= 0, so a name beginning with '*' is kept whole.
			if ( star > 0 )
				s = TextUtil.SubstringRange( s, 0, star );
			return s;
		}

		private static void SortByName( IPWorks.KeyChecks.ObjectList list )
		{
			for ( int i = 0; i < list.Count - 1; i++ ) {
				for ( int j = i + 1; j < list.Count; j++ ) {
					string x = ((NameValuePair)list[i]).GetName();
					string y = ((NameValuePair)list[j]).GetName();
					// Parts are ordered by their numeric index, then by the ordinal order of
					// their full names, before their values are concatenated.
					int px = PartIndex( x );
					int py = PartIndex( y );
					if ( px > py || ( px == py && String.Compare( x, y, System.StringComparison.Ordinal ) > 0 ) ) {
						Object temp = list[i];
						list.SetAt( list[j], i );
						list.SetAt( temp, j );
					}
				}
			}
		}

		private static int PartIndex( string s )
		{
			int n = 0;
			for ( int k = s.IndexOf( '*' ) + 1; k > 0 && k < s.Length && s[k] >= '0' && s[k] <= '9'; k++ )
				n = n * 10 + (s[k] - '0');
			return n;
		}

		private static string DecodeValue( IPWorks.KeyChecks.ObjectList parts )
		{
			string combined = "";
			string charset = "";

			for ( int i = 0; i < parts.Count; i++ ) {
				combined += ((NameValuePair)parts[i]).GetValue();
			}

			// Combined text of the form charset'language'value is split at the two apostrophes.
			// For example, "utf-8'en'a%20b" gives charset "utf-8" and value "a%20b". A charset is
			// taken only when it is non-empty.
			int f = combined.IndexOf( '\'', 0 );
			int h = combined.IndexOf( '\'', f + 1 );
			if ( f > 0 && h > f ) {
				charset = TextUtil.SubstringRange( combined, 0, f );

				combined = TextUtil.SubstringFrom( combined, h + 1 );
			}

			byte[] bytes = TextUtil.ToBytes( combined );
			ByteBuffer buffer = new ByteBuffer();
			buffer.WithEncoding( charset );
			for ( int i = 0; i < bytes.Length; ) {
				byte b = bytes[ i++ ];
				if ( b == '%' ) {
					// A '%' consumes the next two bytes as one hex-encoded byte, so "%20" yields
					// byte 0x20.
					b = CryptoEngine.ParseHexByte( bytes, i );
					i += 2;
				}
				buffer.AppendByte( b );
			}
			return buffer.GetText();
		}

		/// <summary>Returns true iff this collection has a value for the given field name.</summary>
		public static bool ContainsName( IPWorks.KeyChecks.ObjectList list, string name )
		{
			for (int i = 0; i < list.Count; i++) 
			{
				// Only the first matching entry matters here. Duplicate names are not
				// distinguished.
				if ((((NameValuePair) list[i]).MatchesName(name))) {
					return true;
				}
			}
			return false;
		}

		/// <summary>Returns the given field's value, or empty string if the field isn't in the collection.</summary>
		public static string FindValue( IPWorks.KeyChecks.ObjectList list, string name )
		{
			for (int i = 0; i < list.Count; i++) 
			{
				NameValuePair pair = ((NameValuePair) list[i]);
				if ((pair.MatchesName(name))) {
					// The first match wins when a name occurs more than once.
					return pair.GetValue();
				}
			}

			return "";
		}


		private string fieldName = "";
		private string fieldValue = "";

		/// <summary>Creates a value with the given field name and value.</summary>
		public NameValuePair( string name, string value )
		{
			fieldName = name;
			fieldValue = value;
		}

		/// <summary>Sets this field's name, e.g. "Field1".</summary>
		public void SetName( string value ) { 
			fieldName = value; 
		}

		public string GetName() { return fieldName; }

		/// <summary>Sets this field's value, e.g. "Value 1".</summary>
		public void SetValue( string value ) { 
			fieldValue = value; 
		}

		public string GetValue() { return fieldValue; }

		/// <summary>Returns true iff this field's name matches the given string.</summary>
		public bool MatchesName( string name )
		{
			return TextUtil.TextEquals( name, fieldName );
		}

		public override String ToString()
		{
			// The value is always quoted on output, with no escaping applied.
			return fieldName + "=\"" + fieldValue + "\"";
		}
	}
}

/*
 * Runs numbered directory actions on a connection, builds ASN.1 filter trees from parenthesised
 * filter text, and holds attribute modifications and text values. ReceiveAsync guards against
 * overlapping actions with resultCode, then sends each action through ProcessIndexAsync, restoring
 * state and rethrowing failures afterwards. FilterParser walks a shared byte buffer; each
 * composite filter spawns child parsers positioned at its sub-filters.
 * DirectoryAttributeModification stores raw value bytes and, when it has a connection, converts
 * names ending in GUID or Sid between binary and text forms.
 */
using System;
using System.Runtime.ExceptionServices;
using Common;

namespace TlsHandshake {
	// ***************************************************************************
	// Private Classes
	// ***************************************************************************

	internal partial class LdapConnection : TransferSession {
		#region "I"
		/// <summary>
		/// Runs one action to completion. Action 0 interrupts; any other action fails if one is
		/// already running, otherwise it is dispatched by number and the busy marker is cleared
		/// afterwards.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal async System.Threading.Tasks.Task ReceiveAsync( int action ){
			// Returns before the busy check, so an interrupt can be issued while another action is
			// still running.
			if (action == 0) {
				await InterruptInternalAsync().ConfigureAwait( false );
				return;
			}
			// resultCode is non-zero only while an action runs: it is set at the assignment below
			// and reset in the finally block.
			if (resultCode != 0)
				throw new MailException( BusyErrorCode, "Busy performing current action." );
			ResetSession();
			if (LastActivityTicks == 0)
				OnStarting();
			// Actions 1 and 2 may start without a connection; every other action first calls
			// HandleTimeoutAsync(1).
			if (!IsConnected3() && action != 1 && action != 2) {
				await HandleTimeoutAsync( 1 ).ConfigureAwait( false );
			}
			
			// Marks the session busy and clears the per-action fields before dispatching.
			resultCode = action;
			realm = "";
			hostName = "";
			referralLevel = 0;
			pageCookie = LicenseChecker.Empty;
			
			Exception pendingException = null;
			try {
				switch (action) {
					case 1: {
						// The current IsNoDelay value is saved so it can be restored after the
						// loop, whether or not the loop fails.
						bool forceFlag = IsNoDelay();
						
						Exception caughtException = null;
						try {
							if (!IsConnected3())
								await CompleteUploadAsync().ConfigureAwait( false );
							await (ChangeSecurityAsync( true )).ConfigureAwait( false );
							pendingBytes = null;
							
							// Repeats while the connection stays up and referralLevel is still 14
							// after ProcessIndexAsync.
							do {
								await CleanupAsync().ConfigureAwait( false );
								await ProcessIndexAsync( action ).ConfigureAwait( false );
							} while (IsConnected3() && referralLevel == 14);
						} catch (Exception ex) {
							caughtException = ex;
						}
						// Runs after the catch, so the saved setting is restored even on failure;
						// Capture(...).Throw() rethrows with the original stack trace.
						await (ChangeSecurityAsync( forceFlag )).ConfigureAwait( false );
						if (caughtException != null)
							ExceptionDispatchInfo.Capture(caughtException).Throw();
					}; break;
					case 2: {
						// Case 2 does nothing at all when there is no connection.
						if (IsConnected3()) {
							await ProcessIndexAsync( action ).ConfigureAwait( false );
							await (ConnectAsync( false )).ConfigureAwait( false );
						}
					}; break;
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10: {
						await ProcessIndexAsync( action ).ConfigureAwait( false );
					}; break;
					// Actions 11 to 13 are forwarded as 3 and action 14 as 4. Any other number
					// matches no case and goes straight to the cleanup below.
					case 11:
					case 12:
					case 13: {
						await (ProcessIndexAsync( 3 )).ConfigureAwait( false );
					}; break;
					case 14: {
						await (ProcessIndexAsync( 4 )).ConfigureAwait( false );
					}; break;
				}
			} catch (Exception ex) {
				// The exception is held rather than thrown, so the cleanup below always runs
				// before it is rethrown at the end.
				pendingException = ex;
			}
			
			try {
				if (lastError != null) {
					// On error code 201, ConnectInternalAsync(false, true) is tried. A
					// MailException from it is swallowed, so the earlier error is what
					// FinishAction sees.
					if (lastError.GetErrorCode() == 201) {
						try {
							await (ConnectInternalAsync( false, true )).ConfigureAwait( false );
						} catch (MailException) {}
					}
					FinishAction();
				}
			} finally {
				// Being in finally, the busy marker is cleared even if FinishAction throws, so the
				// next call is not rejected as busy.
				resultCode = 0;
				if (LastActivityTicks != 0)
					OnStarting();
			}
			if (pendingException != null)
				ExceptionDispatchInfo.Capture(pendingException).Throw();
		}
		#endregion "I"
	}

	// BribeNex Filter Class
	internal class FilterParser {
		const byte AmpersandChar = (byte) '&';
		const byte PipeChar = (byte) '|';
		const byte BangChar = (byte) '!';
		const byte StarChar = (byte) '*';
		const byte TildeChar = (byte) '~';
		const byte EqualsChar = (byte) '=';
		const byte GreaterChar = (byte) '>';
		const byte LessChar = (byte) '<';
		const byte LeftParenChar = (byte) '(';
		const byte RightParenChar = (byte) ')';
		const byte BackslashChar = (byte) '\\';
		const byte ColonChar = (byte) ':';
		/// <summary>
		/// Tag numbers given to nodes; the Context values tag the parts of substring and
		/// extensible-match nodes.
		/// </summary>
		const int TagAnd = 160;
		const int TagOr = 161;
		const int TagNot = 162;
		const int TagEqualityMatch = 163;
		const int TagSubstrings = 164;
		const int TagGreaterOrEqual = 165;
		const int TagLessOrEqual = 166;
		const int TagPresent = 135;
		const int TagApproxMatch = 168;
		const int TagExtensibleMatch = 169;
		const int TagContext0 = 128;
		const int TagContext1 = 129;
		const int TagContext2 = 130;
		/// <summary>
		/// The whole filter buffer, shared by reference between a parser and the child parsers it
		/// creates. Each parser keeps its own cursor and caches its parsed tree.
		/// </summary>
		byte[] data;
		int position;
		Asn1Node filter;

		internal FilterParser( byte[] data, int position ) {
			this.data = data;
			this.position = position;
		}

		/// <summary>
		/// Skips whitespace, then returns a parser positioned at the '(' found there and moves this
		/// cursor past its matching ')'. Returns null when the next byte is not '('.
		/// </summary>
		private FilterParser NextSubFilter( ) {
			while ( data[position] == (byte) ' ' || ( data[position] >= (byte) '\t' && data[position] <= (byte) '\r' ) )
				position++;
			int depth = 0;
			int start = position;
			if ( data[position] != (byte) '(')
				return null;
			while ( position < data.Length ) {
				byte current = data[position++];
				switch ( current ) {
					case (byte) '(':
						depth++;
						break;
					case (byte) ')':
						depth--;
						break;
					case (byte) '\\':
						// A backslash skips the following byte, so escaped parentheses do not
						// change the depth.
						position++;
						break;
				}
				// Depth returns to 0 only after the ')' that closes the first '(', so nested
				// groups are consumed whole.
				if ( depth == 0 )
					return new FilterParser( data, start );
			}
			// Reached when the buffer ends before the parentheses balance.
			throw new MailException( 335, "Error in filter." );
		}

		/// <summary>
		/// Splits the attribute spec. For example, "cn:dn:rule" gives attribute "cn", rule "rule"
		/// (taken from index+4) and the dn flag true; "cn:rule" gives "cn" and "rule" with the flag
		/// false. The rule and attribute are added only when non-empty, while the value and flag
		/// are always added.
		/// </summary>
		private void ParseExtensibleMatch(Asn1Node node, string attributeSpec, string value) {
			int index = attributeSpec.IndexOf(":dn", StringComparison.Ordinal);
			string matchingRule = "";
			string attribute = "";
			bool dnAttributes = index >= 0;
			if (dnAttributes) {
				attribute = StringUtil.Substring(attributeSpec, 0, index);
				matchingRule = attributeSpec.Length > index + 4 ? StringUtil.SubstringFrom(attributeSpec, index + 4) : "";
			} else {
				index = attributeSpec.IndexOf(":", StringComparison.Ordinal);
				if (index > -1) {
					attribute = StringUtil.Substring(attributeSpec, 0, index);
					matchingRule = StringUtil.SubstringFrom(attributeSpec, index + 1);
				} else {
					attribute = attributeSpec;
				}
			}
			if (matchingRule.Length > 0) {
				node.AddPrimitive(StringUtil.EncodeLabel(matchingRule), TagContext1);
			}
			if (attribute.Length > 0) {
				node.AddPrimitive(StringUtil.EncodeLabel(attribute), TagContext2);
			}
			node.AddPrimitive(StringUtil.EncodeLabel(value), 131);
			node.AddBoolean(dnAttributes, 132);
			node.SetTag(TagExtensibleMatch);
		}

		/// <summary>
		/// Leaves position on the first '='. If there is none, indexing past the end throws, and
		/// ParseItem wraps that exception.
		/// </summary>
		private void SkipToEquals( ) {
			while ( data[ position ] != (byte) '=' )
				position++;
		}

		/// <summary>
		/// A state machine over the bytes after '='. For "(cn=ab*c)": the attribute is "cn"; 'a'
		/// sets equality; '*' switches to substrings with initial "ab"; 'c' is buffered; ')' adds
		/// final "c". "(cn=*)" yields a bare present node.
		/// </summary>
		private Asn1Node ParseItem( ) {
			// item: ( [<>~!]  )
			int start = position;
			int tag = 0;
			Asn1Node item = new Asn1Node( );
			Asn1Node substrings = null;
			try {
				SkipToEquals( );
				// The byte before '=' selects the comparison; any other byte leaves tag 0, meaning
				// a plain '=' whose kind is settled by the value.
				switch ( data[position-1] ) {
					case (byte) '>' :
						tag = TagGreaterOrEqual;
						break;
					case (byte) '<':
						tag = TagLessOrEqual;
						break;
					case (byte) '~':
						tag = TagApproxMatch;
						break;
					case (byte) ':': {
						// RFC2254
						// extensible-match   = [attr] [':dn'] ':' matchingrule ':=' value
						string attributeSpec = StringUtil.DecodeBytes(data, start, position - 1 - start);
						// Everything after ":=" is decoded and cut at the first ')', provided that
						// ')' is not at index 0.
						string value = StringUtil.DecodeBytes(data, position + 1, data.Length - (position + 1));
						if (value.IndexOf(")", StringComparison.Ordinal) > 0) {
							value = StringUtil.Substring(value, 0, value.IndexOf(")", StringComparison.Ordinal));
						}
						ParseExtensibleMatch(item, attributeSpec, value);
						Asn1Node wrapper = new Asn1Node();
						wrapper.AddChild(item);
						return wrapper;
					}
				}
				// For ">=", "<=" and "~=" the operator byte is excluded from the attribute name.
				int end = (tag == 0) ? position : position - 1;
				byte[] attribute = new byte[end - start];
				Array.Copy(data, start, attribute, 0, end - start);
				item.AddOctetString( attribute );
				// Steps past '=' to the first value byte.
				position++;
				Common.ResettableStream buffer = new Common.ResettableStream();
				while (true) {
					byte current = data[position++];
					switch ( current ) {
						// A '*' turns tag 0 into present, and present into substrings. After an
						// equality value, '*' makes that value the initial part. Later '*' bytes
						// add non-empty middle parts. The buffer is then reset.
						case (byte) '*':
							switch ( tag ) {
								case 0 :
									tag = TagPresent;
									break;
								case TagPresent :
									tag = TagSubstrings;
									break;
								case TagEqualityMatch :
									tag = TagSubstrings;
									substrings = new Asn1Node ();
									substrings.AddPrimitive( buffer.GetData ( ), TagContext0 );
									break;
								case TagSubstrings :
									byte[] anyPart = buffer.GetData ( );
									if (anyPart.Length > 0) {
										substrings.AddPrimitive (anyPart, TagContext1 );
									}
									break;
								// A '*' after ">=", "<=" or "~=" is an error.
								default :
									throw new MailException ( 335, "Error in filter." );
							}
							buffer = new Common.ResettableStream ( );
							break;
						case (byte) ')' : 
							switch ( tag ) {
								// Present discards the octet-string item and returns one primitive
								// node holding the attribute under the present tag.
								case TagPresent:
									item = new Asn1Node ();
									item.AddPrimitive (attribute, tag );
									return item;
								case TagSubstrings:
									byte[] finalPart = buffer.GetData();
									if (finalPart.Length > 0) {
										substrings.AddPrimitive( finalPart, TagContext2 );
									}
									substrings.MakeSequence();
									item.AddChild( substrings );
									break;
								case TagEqualityMatch:
								case TagGreaterOrEqual:
								case TagLessOrEqual:
								case TagApproxMatch:
									item.AddOctetString(buffer.GetData());
									break;
							}
							item.SetTag ( tag );
							return item;
						default:
							// The first ordinary byte turns tag 0 into equality, and present (a
							// leading '*') into substrings with no initial part.
							switch ( tag ) {
								case 0:
									tag = TagEqualityMatch;
									break;
								case TagPresent:
									tag = TagSubstrings;
									substrings = new Asn1Node( );
									break;
							}
							// A backslash followed by a hex digit decodes two hex characters into
							// one byte; otherwise the next byte is taken literally.
							if ( current == (byte) '\\' ) {
								if (   (data[position] >= 48 && data[position] <= 57 )
									||   (data[position] >= 65 && data[position] <= 70)
									||   ( data[ position ] >= 97 && data[ position ] <= 102 ) ) {
									current = Base64Armor.ParseHexByte( data, position );
									position += 2;
								} else {
									current = data[ position++ ];
								}
							}
							buffer.WriteByte( current );
							break;
					}
				}
			} catch (Exception ex) {
				// Every failure, including reading past the buffer, is reported as error 335 with
				// the inner message.
				throw new MailException( 335, "Error in filter: " +  MailException.GetMessage( ex ) );
			}
		}

		/// <summary>
		/// Requires '('. '&amp;', '|' or '!' make a composite whose children come from
		/// NextSubFilter; anything else is parsed as one item.
		/// </summary>
		private void Parse( ) {
			try {
				// skip lparen
				if ( data[position++] != (byte) '(' )
					throw new MailException ( 335, "Error in filter." );
				filter = new Asn1Node ( );
				int tag;
				switch ( data[position] ) {
					case (byte) '&'    :  tag = TagAnd;   break;
					case (byte) '|'    :  tag = TagOr;    break;
					case (byte) '!'    :  tag = TagNot;   break;
					default            :
						// A simple item is wrapped in a new node, and no tag is set on the wrapper
						// here.
						filter.AddChild( ParseItem( ) );
						return;
				}
				position++;
				FilterParser subFilter;
				// Each child parser parses its own text lazily. The loop stops at the first
				// non-space byte that is not '(', normally the closing ')'.
				for ( subFilter = NextSubFilter ( ); subFilter != null; subFilter = NextSubFilter ( ) )
					filter.AddChild( subFilter.GetFilter ( ) );
				filter.SetTag ( tag );
			} catch (Exception ex) {
				throw new MailException ( 335, "Error in filter: " + MailException.GetMessage ( ex ) );
			}
		}

		/// <summary>
		/// Parses on the first call only; later calls return the cached tree.
		/// </summary>
		internal Asn1Node GetFilter( ) {
			if (filter == null)
				Parse ();
			return filter;
		}
	}
	
	internal class DirectoryAttributeModification : CancellableBase {
		private int modOp;
		private string attributeName;
		private byte[] values;
		private string originalString;
		private LdapConnection connection;
		public const int ModOpAdd = 0;
		public const int ModOpReplace = 1;
		public const int ModOpRemove = 2;
		public DirectoryAttributeModification( ) :
			this( "", "", 0 ) {}
		public DirectoryAttributeModification( string name ) :
			this( name, EnvironmentInfo.EmptyBytes, 0 ) {}
		public DirectoryAttributeModification( string name, string value ) :
			this( name, value, 0 ) {}
		/// <summary>
		/// Only this constructor records the original text; the byte-array constructors leave it
		/// null.
		/// </summary>
		public DirectoryAttributeModification( string name, string value, int operation ) :
			this( name, StringUtil.EncodeString( value ), operation ) {
			originalString = value;
		}
		public DirectoryAttributeModification( string name, byte[] value, int operation ) :
			this( null, name, value, operation ) {}
		/// <summary>
		/// The operation is stored unchecked here, unlike SetModOp, which rejects values outside 0
		/// to 2.
		/// </summary>
		public DirectoryAttributeModification( LdapConnection owner, string name, byte[] value, int operation ) {
			connection = owner;
			modOp = operation;
			attributeName = name;
			values = value;
		}
		public int GetModOp ( ) {
			return modOp;
		}
		public string GetName6 ( ) {
			return attributeName;
		}
		public byte[] GetRawValues ( ) {
			return values;
		}
		/// <summary>
		/// Returns the stored bytes converted for display when a connection and a name are set;
		/// otherwise returns them unchanged.
		/// </summary>
		public byte[] GetValues ( ) {
			return ToDisplayValues ( GetRawValues ( ) );
		}
		public string GetOriginalString ( ) {
			return originalString;
		}
		public void SetModOp ( int operation ) {
			if ( operation < 0 || operation > 2 ) {
				throw new MailException ( 202, "Invalid ModOp value." );
			}
			modOp = operation;
		}
		public void SetName ( string name ) {
			attributeName = name;
		}
		/// <summary>
		/// Clears the original text, because it no longer matches the bytes.
		/// </summary>
		public void SetRawValues ( byte[] value ) {
			values = value;
			originalString = null;
		}
		public void SetValues ( byte[] value ) {
			SetRawValues ( FromDisplayValues ( value ) );
		}
		public void SetValuesFromSegment ( byte[] buffer, int offset, int length ) {
			SetValues ( StringUtil.CopyRange ( buffer, offset, length ) );
		}
		public void SetSchema ( LdapConnection owner ) {
			connection = owner;
		}
		#region "I"
		/// <summary>
		/// With GetTlsEnabled and a name ending in "Sid", the bytes are read as byte 0 revision,
		/// byte 1 count, six-byte authority, then four-byte little-endian sub-values. For example,
		/// [1,1,0,0,0,0,0,5,21,0,0,0] gives "S-1-5-21".
		/// </summary>
		private byte[] ToDisplayValues ( byte[] value ) {
			byte[] result = value;
			try {
				if ( connection != null && !StringUtil.IsNullOrEmpty ( attributeName ) ) {
					if ( value != null && value.Length > 0) {
						if ( connection.GetReferralsEnabled ( ) && attributeName.EndsWith ( "GUID", StringComparison.Ordinal ) ) {
							result = connection.StringToBytes ( StringUtil.FormatGuid ( value ) );
						}
						else if ( connection.GetTlsEnabled ( ) && attributeName.EndsWith ( "Sid", StringComparison.Ordinal ) && value.Length >= 8 ) {
							int offset = 0;
							string sid = "S";
							sid += "-" + value[offset++];
							int subAuthorityCount = value[offset++];
							sid += "-" + StringUtil.ReadUInt48 ( value, offset, 6 );
							offset += 6;
							// If the count exceeds the available bytes, the read throws and the
							// catch returns the input unchanged.
							for ( int i = 0; i < subAuthorityCount; i++ ) {
								sid += "-" + StringUtil.ReadUInt32LE ( value, offset, 4 );
								offset += 4;
							}
							result = connection.StringToBytes ( sid );
						}
					}
				}
			} catch ( Exception ) {}
			return result;
		}
		/// <summary>
		/// The reverse of ToDisplayValues. "S-1-5-21" splits into four parts, giving a sub-value
		/// count of 1 and a 12-byte array [1,1,0,0,0,0,0,5,21,0,0,0]. The authority is written high
		/// byte first and each sub-value low byte first.
		/// </summary>
		private byte[] FromDisplayValues ( byte[] value ) {
			byte[] result = value;
			try {
				if ( connection != null && !StringUtil.IsNullOrEmpty ( attributeName ) ) {
					if ( value != null && value.Length > 0) {
						if ( connection.GetReferralsEnabled ( ) && attributeName.EndsWith ( "GUID", StringComparison.Ordinal ) ) {
							result = StringUtil.ParseGuid ( connection.BytesToString ( value ) );
						}
						else if ( connection.GetTlsEnabled ( ) && attributeName.EndsWith ( "Sid", StringComparison.Ordinal ) ) {
							string[] parts = StringUtil.Split ( connection.BytesToString ( value ), "-", true, true );
							// At least "S", a revision and an authority are required; other text
							// passes through unchanged, as does any text that fails to parse.
							if ( parts != null && parts.Length >= 3 && parts[0].Equals ( "S" ) ) {
								int subAuthorityCount = parts.Length - 3;
								result = new byte[ 8 + 4 * subAuthorityCount ];
								result[ 0 ] = (byte) ( int.Parse ( parts[ 1 ] ) & 255);
								result[ 1 ] = (byte) subAuthorityCount;
								long authority = (long) StringUtil.ParseLong ( parts[ 2 ] );
								result[ 2 ] = (byte) ( ( authority >> 40 ) & 255L );
								result[ 3 ] = (byte) ( ( authority >> 32 ) & 255L );
								result[ 4 ] = (byte) ( ( authority >> 24 ) & 255L );
								result[ 5 ] = (byte) ( ( authority >> 16 ) & 255L );
								result[ 6 ] = (byte) ( ( authority >> 8 ) & 255L );
								result[ 7 ] = (byte) ( authority & 255L );
								for ( int i = 0; i < subAuthorityCount; i++ ) {
									long subAuthority = (long) StringUtil.ParseLong ( parts[ 3 + i ] );
									result[ 8 + i*4 ] = (byte) ( subAuthority & 255L );
									result[ 8 + i*4 + 1 ] = (byte) ( ( subAuthority >> 8 ) & 255L );
									result[ 8 + i*4 + 2 ] = (byte) ( ( subAuthority >> 16 ) & 255L );
									result[ 8 + i*4 + 3 ] = (byte) ( ( subAuthority >> 24 ) & 255L );
								}
							}
						}
					}
				}
			} catch ( Exception ) {}
			return result;
		}
		#endregion "I"
		/// <summary>
		/// A shallow copy: the clone shares the value array and the connection with the original.
		/// </summary>
		public override object Clone ( ) {
			return base.MemberwiseClone ( );
		}
		/// <summary>
		/// Reports "UTF-8" when the connection's GetSearchScope() is 3 or more; otherwise it defers
		/// to the base class.
		/// </summary>
		public override string GetName() {
			if ( connection != null && connection.GetSearchScope ( ) >= 3 ) {
				return "UTF-8";
			}
			return base.GetName ( );
		}
	}

	/// <summary>
	/// Holds a single string that can be replaced; Clone copies the reference.
	/// </summary>
	internal class TextAttributeValue : CancellableBase {
		private string value;
		#region "-"
		public TextAttributeValue( string text ) {
			value = text;
		}
		public TextAttributeValue( ) {
			value = "";
		}
		public string GetValue( ) {
			return value;
		}
		public void SetValue ( string text ) {
			value = text;
		}
		#endregion "-"
		#region "I"
		public override object Clone ( ) {
			return base.MemberwiseClone ( );
		}
		#endregion "I"
	}
}

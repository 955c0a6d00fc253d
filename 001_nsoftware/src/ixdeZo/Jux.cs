/*
 * Builds and parses text-framed CIMD messages. The frame is STX, a two-digit type, ':', a
 * three-digit sequence number and HT, then fields (three-digit code, ':', value, HT), then a
 * two-character checksum and ETX. Writers append fields with I, c or A and call pp last. The
 * parsing constructor checks the header and pre-scans fields for error code 900 and text 901. It
 * then rewinds so callers read fields in order with s and g, t, Q or pM.
 */
namespace ixdezo
{
	internal sealed class Jux : Jxo
	{
		private int messageType = 0;
		private int		    number = 0;
		private int		    errorCode = -1;

		/// <summary>
		/// WriteNumber zero-pads, so command 1 and number 5 give the header "01:005" between STX
		/// and HT.
		/// </summary>
		public Jux(int command, int number) : base()
		{
			messageType = command;
			this.number = number;
			A((byte)0x02);						//ASCII STX
			WriteNumber(command, 2);						//message type
			A((byte)0x3A);						//ASCII ':'
			WriteNumber(number, 3);						//sequence index
			A((byte)0x09);						//ASCII HT
		}

		public Jux(byte[] m) : base(m)
		{
			Expect(base.Q(), 2);							//ASCII STX
			messageType = ParseNumber(vo(2));							//message type
			Expect(base.Q(), 0x3A);							//ASCII ':'   
			number = ParseNumber(vo(3));							//sequence index   
			Expect( base.Q(), 0x09);							//ASCII HT
			// Saves the position after the header so the pre-scan for 900/901 does not consume
			// fields; it is restored once the scan ends.
			int i = d;
			while (w()) {
				int h = s();
				if( h == 900) {
					errorCode = g();
				}	else if( h == 901) {
					errorText = t();
				}	else
					ReadField();
			}
			d = i;
		}

			public int M() {
				return messageType;
			}

			public string p() {
				// Types above 50 are responses, so type 53 is named "Submit message Response".
				if( messageType > 50) {
					return MessageTypeName(messageType - 50) + " Response";
				}	else
					return MessageTypeName( messageType);
			}

			public int l() {
				return number;
			}

			public int H() {
				return errorCode;
			}

			/// <summary>
			/// Prefers the text carried in field 901 and falls back to the table text for the
			/// numeric code.
			/// </summary>
			public string v() {
				if( errorText != null && errorText.Length > 0)
					return errorText;
				else
					return M( errorCode);
			}

		/// <summary>
		/// Codes not in the table give an empty string.
		/// </summary>
		public static string M( int code) {
			switch( code) {			  
				case 0x0:
					return "No error";
				case 0x1:
					return "Unexpected operation";
				case 0x2:
					return "Syntax error";
				case 0x3:
					return "Unsupported parameter error";
				case 0x4:
					return "Connection to SMS Center lost";
				case 0x5:
					return "No response from SMS Center";
				case 0x6:
					return "General system error";
				case 0x7:
					return "Cannot find information";
				case 0x8:
					return "Parameter formatting error";
				case 0x9:
					return "Requested operation failed";
				case 0xa:
					return "Temporary congestion error";
				case 0x64:
					return "Invalid login";
				case 0x65:
					return "Incorrect access type";
				case 0x66:
					return "Too many users with this login ID";
				case 0x67:
					return "Login refused by SMS Center";
				case 0x68:
					return "Invalid window size";
				case 0x69:
					return "Windowing disabled";
				case 0x6a:
					return "Virtual SMS Center-based barring";
				case 0x6b:
					return "Invalid subaddr";
				case 0x6c:
					return "Alias account, login refused";
				case 0x12c:
					return "Incorrect destination address";
				case 0x12d:
					return "Incorrect number of destination addresses";
				case 0x12e:
					return "Syntax error in user data parameter";
				case 0x12f:
					return "Incorrect bin/head/normal user data parameter combination";
				case 0x130:
					return "Incorrect dcs parameter usage";
				case 0x131:
					return "Incorrect validity period parameters usage";
				case 0x132:
					return "Incorrect originator address usage";
				case 0x133:
					return "Incorrect PID parameter usage";
				case 0x134:
					return "Incorrect first delivery parameter usage";
				case 0x135:
					return "Incorrect reply path usage";
				case 0x136:
					return "Incorrect status report request parameter usage";
				case 0x137:
					return "Incorrect cancel enabled parameter usage";
				case 0x138:
					return "Incorrect priority parameter usage";
				case 0x139:
					return "Incorrect tariff class parameter usage";
				case 0x13a:
					return "Incorrect service description parameter usage";
				case 0x13b:
					return "Incorrect transport type parameter usage";
				case 0x13c:
					return "Incorrect message type parameter usage";
				case 0x13e:
					return "Incorrect MMs parameter usage";
				case 0x13f:
					return "Incorrect operation timer parameter usage";
				case 0x140:
					return "Incorrect dialogue ID parameter usage";
				case 0x141:
					return "Incorrect alpha originator address usage";
				case 0x142:
					return "Invalid data for alpha numeric originator";
				case 0x190:
					return "Incorrect address parameter usage";
				case 0x191:
					return "Incorrect scts parameter usage";
				case 0x1f4:
					return "Incorrect scts parameter usage";
				case 0x1f5:
					return "Incorrect mode parameter usage";
				case 0x1f6:
					return "Incorrect parameter combination";
				case 0x258:
					return "Incorrect scts parameter usage";
				case 0x259:
					return "Incorrect address parameter usage";
				case 0x25a:
					return "Incorrect mode parameter usage";
				case 0x25b:
					return "Incorrect parameter combination";
				case 0x320:
					return "Changing password failed";
				case 0x321:
					return "Changing password not allowed";
				case 0x384:
					return "Unsupported item requested";
			}
			return "";		   		 
		}

		/// <summary>
		/// errorCode stays -1 when no 900 field was seen, and 0 means "No error", so neither counts
		/// as an error.
		/// </summary>
		public bool r() {
			return errorCode > 0;
		}

		/// <summary>
		/// m answers this message when its type is this type plus 50 and its sequence number is the
		/// same.
		/// </summary>
		public bool p( Jux m) {
			return m != null && m.M() == M() + 50 && m.l() == l();
		}

		public Jux c() {
			return new Jux( M() + 50, l());	
		}

		/// <summary>
		/// Stops the field loop at the trailer, either at an ETX or when only the two checksum
		/// characters and ETX remain.
		/// </summary>
		public bool w() {
			if( base.v( k()) == 0x03)		// ETX is first byte of checksum
				return false;
			if( k() == YP() - 3 && base.v( k() + 2)==  0x03)	// ETX follows the two checksum bytes
				return false;
			return true;
		}

		public int s() {
			return ParseNumber( vo(3));
		}

		/// <summary>
		/// Collects bytes up to the next HT and drops that HT. A leading ':' is skipped, so after
		/// s() reads a three-digit code this returns just the value.
		/// </summary>
		private byte[] ReadField() {
			dqC buffer = new dqC();
			byte b = base.Q();
			if( b != 0x3a && b != 0x09)
				buffer.g(b);
			while( ( b = base.Q()) != 0x09) {
				buffer.g(b);
			}
			return buffer.s();
		}

		public int g() {
			return ParseNumber( ReadField());
		}

		public string t() {
			return dqp.CO( ReadField());
		}

		/// <summary>
		/// This hides the single-byte base Q, so code in this class calls base.Q() when it needs
		/// one byte.
		/// </summary>
		public new byte[] Q() {
			return dqp.D(8, ReadField());
		}

		public void pM() {
			ReadField();
		}

		/// <summary>
		/// Zero-pads on the left to the given width, e.g. 5 at width 3 becomes "005". A longer
		/// number is shortened by the excess count.
		/// </summary>
		private void WriteNumber( int i, int length) {
			dor numStr = new dor();
			numStr.Q( i);
			int diff = length - numStr.dL();
			if( diff > 0) {
				numStr.dC();
				numStr.H( diff, '0');
				numStr.Q( i);
			} else if( diff < 0) {
					numStr.ob( -diff);
			}
			U( numStr.dJ());
		}

		public void l( byte[] b) {
			U( b);
		}

		public void I( int command, byte[] data) {
			WriteNumber( command, 3);
			A((byte) 0x3a);
			U( data);
			A((byte) 0x09);
		}

		/// <summary>
		/// Keeps 901 text locally so v() returns it without re-parsing; A does the same for code
		/// 900.
		/// </summary>
		public void c( int a, string b) {
			if( a == 901)
				errorText = b;
			I( a, dqp.Cy( b));
		}

		private string errorText = null;

		public void A( int a, int b) {
			if(a == 900)
				errorCode = b;
			c( a, b.ToString());
		}

		/// <summary>
		/// Sums every byte written so far modulo 256 and appends the result as two characters plus
		/// ETX. A sum of 0x1A3 becomes "A3", and values below 16 get a leading '0'. Fields added
		/// after this call are not covered by the checksum.
		/// </summary>
		public void pp() {
			byte[] s = I();
			byte cs = 0;
			for( int i = 0; i < s.Length; i++) {
				cs += s[i];
				cs &= 0xFF;
			}
			string hex = (cs < 16 ? "0" : "") + dqp.Cj( cs);
			U( dqp.Cy( hex));
			A((byte)0x03);
		}

		private static string MessageTypeName( int message) {
			switch( message) {
				case 1:
					return "Login";
				case 2:
					return "Logout";
				case 3:
					return "Submit message";
				case 4:
					return "Enquire message status";
				case 5:
					return "Delivery request";
				case 6:
					return "Cancel message";
				case 20:
					return "Deliver message";
				case 23:
					return "Deliver status report";
				case 8:
					return "Set";
				case 9:
					return "Get";
				case 40:
					return "Alive";
				case 98:
					return "General error response";
				case 99:
					return "Nack";
			}
			return "Unknown";
													
		}

		/// <summary>
		/// Any mismatch in the fixed header bytes aborts parsing with error 627.
		/// </summary>
		private void Expect( byte a, byte b) {
			if ( a != b)
				throw new dqJ(627, "Invalid CIMD message.");
		}
			/// <summary>
			/// A null or empty field counts as 0.
			/// </summary>
			private int ParseNumber( byte[] b) {
				return b == null || b.Length == 0 ? 0 : dqp.qD( dqp.CO( b));
			}

	}
}

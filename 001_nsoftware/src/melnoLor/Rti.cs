/*
 * Builds and reads CIMD messages as byte sequences. The (int, int) constructor starts an outgoing
 * message with its header. Parameters are then added through C, i or X, each as a three-digit
 * code, a colon, the value and a tab. FJ must come last: it appends the checksum and Etx. The
 * byte[] constructor checks the header and scans the parameters once to pick up the error code
 * (900) and error text (901), then puts the position back so callers can walk the parameters in
 * order with o(), i() and one of z, Fu, FF or FR. A response's operation code is the request's
 * plus 50, which J, Y() and Y(Rti) all rely on.
 */
namespace melnoLor
{
	///<summary>An internal class.</summary>
	internal sealed class Rti: FBB
	{
		private const byte Stx = 2;
		private const byte Etx = 3;
		private const byte Colon = 58;
		private const byte Tab = 9;

		/// <summary>
		/// Outgoing messages keep the values passed in; incoming ones keep the values parsed from
		/// the header.
		/// </summary>
		private int operationCode = 0;
		private int referenceNumber = 0;
		/// <summary>
		/// -1 means no error code was seen or set, so G() is false until parameter 900 is read or
		/// written.
		/// </summary>
		private int errorCode = -1;
		private string errorText = null;

		public Rti(int c, int d) : base()
		{
			operationCode = c;
			referenceNumber = d;

			tl(Stx); // STX
			AppendNumber(c, 2); // operation code

			tl(Colon); // :
			AppendNumber(d, 3); // reference number

			tl(Tab); // TAB
		}

		public Rti(byte[] c): base(c)
		{
			Expect(base.F(), Stx);        // STX
			operationCode = ParseNumber(tH(2));  // operation code

			Expect(base.F(), Colon);         // :
			referenceNumber = ParseNumber(tH(3));    // reference number

			Expect(base.F(), Tab);         // TAB

			// base.Y is saved here and put back after the loop, so this scan for 900 and 901 does
			// not change it for later callers.
			int position = base.Y;
			while (o())
			{
				int code = i();
				switch (code)
				{
					case 900:
						errorCode = z();       // error code
						break;
					case 901:
						errorText = Fu();    // error text
						break;
					default:
						// Unknown parameters are read and dropped so the scan keeps its place in
						// the parameter list.
						ReadValue();           // skip parameter
						break;
				}
			}
			base.Y = position;
		}

		///<summary>An internal method.</summary>
		public int F()
		{
			return(operationCode);
		}

		///<summary>An internal method.</summary>
		public string J()
		{
			// Codes above 50 are treated as responses to code minus 50, so 53 gives "Submit
			// message Response" and 51 gives "Login Response".
			if(operationCode > 50)
			{
				return(OperationName(operationCode-50) + " Response");
			}
			else
			{
				return(OperationName(operationCode));
			}
		}

		///<summary>An internal method.</summary>
		public int S()
		{
			return(referenceNumber);
		}

		///<summary>An internal method.</summary>
		public int a()
		{
			return(errorCode);
		}

		///<summary>An internal method.</summary>
		public string n()
		{
			// Text from parameter 901 wins; without it, the code is looked up in the table below.
			if(errorText != null && errorText.Length > 0)
			{
				return(errorText);
			}
			return(n(errorCode));
		}

		///<summary>An internal method.</summary>
		public static string n(int c)
		{
			switch(c)
			{
				case 0: return("No error");
				case 1: return("Unexpected operation");
				case 2: return("Syntax error");
				case 3: return("Unsupported parameter error");
				case 4: return("Connection to SMS Center lost");
				case 5: return("No response from SMS Center");
				case 6: return("General system error");
				case 7: return("Cannot find information");
				case 8: return("Parameter formatting error");
				case 9: return("Requested operation failed");
				case 10: return("Temporary congestion error");
				case 100: return("Invalid login");
				case 101: return("Incorrect access type");
				case 102: return("Too many users with this login ID");
				case 103: return("Login refused by SMS Center");
				case 104: return("Invalid window size");
				case 105: return("Windowing disabled");
				case 106: return("Virtual SMS Center-based barring");
				case 107: return("Invalid subaddr");
				case 108: return("Alias account, login refused");
				case 300: return("Incorrect destination address");
				case 301: return("Incorrect number of destination addresses");
				case 302: return("Syntax error in user data parameter");
				case 303: return("Incorrect bin/head/normal user data parameter combination");
				case 304: return("Incorrect dcs parameter usage");
				case 305: return("Incorrect validity period parameters usage");
				case 306: return("Incorrect originator address usage");
				case 307: return("Incorrect PID parameter usage");
				case 308: return("Incorrect first delivery parameter usage");
				case 309: return("Incorrect reply path usage");
				case 310: return("Incorrect status report request parameter usage");
				case 311: return("Incorrect cancel enabled parameter usage");
				case 312: return("Incorrect priority parameter usage");
				case 313: return("Incorrect tariff class parameter usage");
				case 314: return("Incorrect service description parameter usage");
				case 315: return("Incorrect transport type parameter usage");
				case 316: return("Incorrect message type parameter usage");
				case 318: return("Incorrect MMs parameter usage");
				case 319: return("Incorrect operation timer parameter usage");
				case 320: return("Incorrect dialogue ID parameter usage");
				case 321: return("Incorrect alpha originator address usage");
				case 322: return("Invalid data for alpha numeric originator");
				case 400: return("Incorrect address parameter usage");
				case 401: return("Incorrect scts parameter usage");
				case 500: return("Incorrect scts parameter usage");
				case 501: return("Incorrect mode parameter usage");
				case 502: return("Incorrect parameter combination");
				case 600: return("Incorrect scts parameter usage");
				case 601: return("Incorrect address parameter usage");
				case 602: return("Incorrect mode parameter usage");
				case 603: return("Incorrect parameter combination");
				case 800: return("Changing password failed");
				case 801: return("Changing password not allowed");
				case 900: return("Unsupported item requested");
			}
			// Codes not in the table give an empty string.
			return("");
		}
		///<summary>An internal method.</summary>
		public bool G()
		{
			// Only positive codes count as errors, so both the default -1 and code 0 ("No error")
			// give false.
			return errorCode > 0;
		}
		///<summary>An internal method.</summary>
		public bool Y(Rti c)
		{
			// For example, request 3 with reference 7 matches response 53 with reference 7; a null
			// argument gives false.
			return c != null && c.F() == F()+50 && c.S() == S();
		}
		///<summary>An internal method.</summary>
		public Rti Y()
		{
			// Builds the header of the matching response, which keeps the same reference number.
			return new Rti(F()+50, S());
		}

		///<summary>An internal method.</summary>
		public bool o()
		{
			// Stops the parameter loop at the Etx value, or where Etx follows two bytes later,
			// which fits the two checksum characters FJ writes before Etx.
			if (r(e()) == 3) return false;
			if (e() == xM()-3 && r(e()+2) == 3) return false;
			return true;
		}
		///<summary>An internal method.</summary>
		public int i()
		{
			return ParseNumber(tH(3));
		}

		private byte[] ReadValue()
		{
			RMt buffer = new RMt();
			byte value = base.F();
			// The byte right after the parameter code is normally the colon and is not kept. Bytes
			// are then collected up to the closing Tab, which is read but left out of the result.
			if (value != Colon && value != Tab) buffer.v(value);
			while ((value = base.F()) != Tab)
			{
				buffer.v(value);
			}
			return buffer.H();
		}

		///<summary>An internal method.</summary>
		public int z()
		{
			return ParseNumber(ReadValue());
		}

		///<summary>An internal method.</summary>
		public string Fu()
		{
			return Roz.YS(ReadValue());
		}

		///<summary>An internal method.</summary>
		public byte[] FF()
		{
			return Roz.a(8, ReadValue());
		}

		///<summary>An internal method.</summary>
		public void FR()
		{
			ReadValue();
		}

		private void AppendNumber(int c, int d) // zero-pad c to d digits and set as ascii
		{
			Rop digits = new Rop();

			digits.r(c);
			// For example, c = 7 and d = 3 give "7", padding 2, then "00" followed by "7", so
			// "007" is written.
			int padding = d - digits.a();
			if (padding > 0)
			{
				digits.S();
				digits.aa(padding, '0');
				digits.r(c);
			}
			else if (padding < 0)
			{
				// When the number has more digits than d, Pv is called with the excess count.
				digits.Pv(-padding);
			}

			tt(digits.J());
		}

		///<summary>An internal method.</summary>
		public void w(byte[] c)
		{
			tt(c);
		}

		///<summary>An internal method.</summary>
		public void C(int c, byte[] d) // parameter
		{
			AppendNumber(c, 3);
			tl(Colon); // :
			tt(d); // string values need to be converted to octets with Roz.YF before calling this
			tl(Tab); // TAB
		}

		///<summary>An internal method.</summary>
		public void i(int c, string d) // string parameter
		{
			// Recording 901 here lets n() return the same text on an outgoing message.
			if (c == 901) // error text
			{
				errorText = d;
			}
			C(c, Roz.YF(d));
		}

		///<summary>An internal method.</summary>
		public void X(int c, int d) // numeric parameter
		{
			// Recording 900 keeps a() and G() in step with what is written; the number is sent as
			// decimal text.
			if (c == 900) // error code
			{
				errorCode = d;
			}
			i(c, d.ToString());
		}

		///<summary>An internal method.</summary>
		public void FJ() // checksum
		{
			// The sum covers every byte written so far, so this must be called after all
			// parameters are added.
			byte[] data = w();
			byte sum = (byte)0;
			for (int j = 0; j < data.Length; j++)
			{
				sum += data[j];
				sum &= 255;
			}
			// Sums below 0x10 get a leading "0" so the checksum text always has at least two
			// characters.
			string text = sum < 0x10 ? "0" : "";
			text += Roz.YZ(sum);
			tt(Roz.YF(text));
			tl(Etx);
		}

		private static string OperationName(int c)
		{
			switch(c)
			{
				case 1: return("Login");
				case 2: return("Logout");
				case 3: return("Submit message");
				case 4: return("Enquire message status");
				case 5: return("Delivery request");
				case 6: return("Cancel message");
				case 20: return("Deliver message");
				case 23: return("Deliver status report");
				case 8: return("Set");
				case 9: return("Get");
				case 40: return("Alive");
			}
			// 98 and 99 are matched only after the request codes.
			switch(c)
			{
				case 98: return("General error response");
				case 99: return("Nack");
			}
			return("Unknown");
		}

		private void Expect(byte c, byte d)
		{
			// Any header byte other than the one expected aborts parsing with error 627.
			if (c != d) throw new RMF(627, "Invalid CIMD message.");
		}

		private int ParseNumber(byte[] c)
		{
			// A null or empty field reads as 0 rather than failing.
			if (c == null || c.Length == 0) return 0;
			return Roz.YR(Roz.YS(c));
		}
	}

}

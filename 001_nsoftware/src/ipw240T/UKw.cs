/*
 * Builds and parses CIMD messages. Each message is byte 2, a two-digit operation type, ':', a
 * three-digit reference and a tab, then parameters written as "ttt:value" plus a tab, then a
 * two-character checksum and byte 3. The parsing constructor checks the header and scans the
 * parameters once to pick up the error code (900) and error text (901). It then rewinds so callers
 * can read the parameters again in order with x, r and the value readers. Response operations use
 * the request type plus 50 and the same reference.
 */
using System;
using System.Net.Sockets;

namespace ipw240T
{
	sealed class UKw : UvN
	{
		private int operationType = 0;
		private int reference = 0;
		/// <summary>
		/// Stays -1 until a 900 parameter is parsed or written; b() counts only values above zero
		/// as errors.
		/// </summary>
		private int errorCode = -1;
		private String errorText = null;

		/// <summary>
		/// Writes the header; type 3 with reference 7 gives byte 2, then "03:007", then a tab.
		/// </summary>
		public UKw(int type, int Ref) {
			this.operationType = type;
			this.reference = Ref;
			kF((byte)2);
			this.WritePadded(type, 2);
			kF((byte)':');
			this.WritePadded(Ref, 3);
			kF((byte)'\t');
		}

		/// <summary>
		/// Expect throws XUZ 627 when a header byte is wrong.
		/// </summary>
		public UKw(byte[] data) : base(data) {
			this.Expect(this.q(), (byte)2);
			this.operationType = this.ParseInt(this.kp(2));
			this.Expect(this.q(), (byte)':');
			this.reference = this.ParseInt(this.kp(3));
			this.Expect(this.q(), (byte)'\t');
			// The scan below moves the read position, so it is saved here and restored afterwards
			// for callers reading the parameters.
			int i = h;
			while (this.x()) {
				int parseType = this.r();
				if (parseType == 900)
				{
					this.errorCode = this.V();
				}
				else if (parseType == 901)
				{
					this.errorText = this.A();
				}
				else this.ReadValue();
			}
			h = i;
		}

		public int w() {
			return this.operationType;
		}

		public String p() {
			// Types above 50 are responses; 53 gives "Submit message Response".
			if (this.operationType > 50) {
				return GetOperationName(this.operationType-50) + " Response";
			} else {
				return GetOperationName(this.operationType);
			}
		}

		public int S() {
			return this.reference;
		}

		public int U() {
			return this.errorCode;
		}

		public String F()
		{
			// Text from a 901 parameter wins over the lookup table.
			if (this.errorText != null && this.errorText.Length > 0) return errorText;
			return o(errorCode);
		}

		public static String o(int code)
		{
			switch (code)
			{
			case 0:
				return "No error";
			case 1:
				return "Unexpected operation";
			case 2:
				return "Syntax error";
			case 3:
				return "Unsupported parameter error";
			case 4:
				return "Connection to SMS Center lost";
			case 5:
				return "No response from SMS Center";
			case 6:
				return "General system error";
			case 7:
				return "Cannot find information";
			case 8:
				return "Parameter formatting error";
			case 9:
				return "Requested operation failed";
			case 10:
				return "Temporary congestion error";
			case 100:
				return "Invalid login";
			case 101:
				return "Incorrect access type";
			case 102:
				return "Too many users with this login ID";
			case 103:
				return "Login refused by SMS Center";
			case 104:
				return "Invalid window size";
			case 105:
				return "Windowing disabled";
			case 106:
				return "Virtual SMS Center-based barring";
			case 107:
				return "Invalid subaddr";
			case 108:
				return "Alias account, login refused";
			case 300:
				return "Incorrect destination address";
			case 301:
				return "Incorrect number of destination addresses";
			case 302:
				return "Syntax error in user data parameter";
			case 303:
				return "Incorrect bin/head/normal user data parameter combination";
			case 304:
				return "Incorrect dcs parameter usage";
			case 305:
				return "Incorrect validity period parameters usage";
			case 306:
				return "Incorrect originator address usage";
			case 307:
				return "Incorrect PID parameter usage";
			case 308:
				return "Incorrect first delivery parameter usage";
			case 309:
				return "Incorrect reply path usage";
			case 310:
				return "Incorrect status report request parameter usage";
			case 311:
				return "Incorrect cancel enabled parameter usage";
			case 312:
				return "Incorrect priority parameter usage";
			case 313:
				return "Incorrect tariff class parameter usage";
			case 314:
				return "Incorrect service description parameter usage";
			case 315:
				return "Incorrect transport type parameter usage";
			case 316:
				return "Incorrect message type parameter usage";
			case 318:
				return "Incorrect MMs parameter usage";
			case 319:
				return "Incorrect operation timer parameter usage";
			case 320:
				return "Incorrect dialogue ID parameter usage";
			case 321:
				return "Incorrect alpha originator address usage";
			case 322:
				return "Invalid data for alpha numeric originator";
			case 400:
				return "Incorrect address parameter usage";
			case 401:
				return "Incorrect scts parameter usage";
			case 500:
				return "Incorrect scts parameter usage";
			case 501:
				return "Incorrect mode parameter usage";
			case 502:
				return "Incorrect parameter combination";
			case 600:
				return "Incorrect scts parameter usage";
			case 601:
				return "Incorrect address parameter usage";
			case 602:
				return "Incorrect mode parameter usage";
			case 603:
				return "Incorrect parameter combination";
			case 800:
				return "Changing password failed";
			case 801:
				return "Changing password not allowed";
			case 900:
				return "Unsupported item requested";
			}
			// Codes not in the table give an empty string.
			return "";
		}

		public bool b() {
			return this.errorCode > 0;
		}

		public bool l(UKw unpackOp) {
			// Matches a response by type (this type + 50) and by equal reference.
			return unpackOp != null && unpackOp.w() == (this.w()+50) && unpackOp.S() == this.S();
		}

		public UKw m() {
			return new UKw(this.w()+50, this.S());
		}

		public bool x() {
			if (this.E(base.F()) == 3) return false;
			// Also stops when the position is DY()-3 and the byte two ahead is 3, so the two
			// checksum characters written by ew are not read as a parameter.
			if (base.F() == (DY()-3) && this.E(base.F()+2) == 3) return false;
			return true;
		}

		public int r() {
			return this.ParseInt(this.kp(3));
		}

		/// <summary>
		/// The first byte is kept unless it is ':' or a tab, so the ':' after a code read by r() is
		/// skipped. An empty value ("ttt:" then a tab) yields an empty array.
		/// </summary>
		private byte[] ReadValue() {
			XXX tmp = new XXX();
			byte b = this.q();
			if (b != ':' && b != 9)
				tmp.Oj(b);
			while ((b = this.q()) != 9)
			{
				tmp.Oj(b);
			}
			return tmp.C();
		}

		public int V() {
			return this.ParseInt(this.ReadValue());
		}

		public String A() {
			return XUq.bT(this.ReadValue());
		}

		public byte[] J() {
			return XUq.N(8, this.ReadValue());
		}

		public void g() {
			this.ReadValue();
		}

		/// <summary>
		/// A shorter value is rebuilt with diff '0' characters in front, e.g. 7 at width 3 gives
		/// "007".
		/// </summary>
		private void WritePadded(int num, int width) {
			XUM tmp = new XUM();
			tmp.V(num);
			int diff = width - tmp.N();
			if (diff > 0) {
				tmp.C();
				tmp.J(diff, '0');
				tmp.V(num);
			} else if (diff < 0) {
				tmp.DT(-diff);
			}
			w(tmp.V());
		}

		public void p(byte[] value) {
			w(value);
		}

		/// <summary>
		/// Writes one parameter as the three-digit type, ':', the value and a tab.
		/// </summary>
		public void PY(int type, byte[] value) {
			this.WritePadded(type, (byte)3);
			kF((byte)':');
			w(value);
			kF((byte)9);
		}

		public void Pj(int type, String value) {
			// Keeps errorText in step with an outgoing 901 parameter, as PG does for errorCode and
			// 900.
			if (type == 901) {
				this.errorText = value;
			}
			this.PY(type, XUq.by(value));
		}

		public void PG(int type, int value) {
			if (type == 900) {
				errorCode = value;
			}
			this.Pj(type, value.ToString());
		}

		/// <summary>
		/// Adds up every byte written so far into one byte, which wraps, e.g. a total of 0x105
		/// keeps 0x05. The sum is written through XUq.bN, with a leading '0' below 0x10, and the
		/// closing byte 3 follows. Call this only after all parameters are written.
		/// </summary>
		public void ew() {
			byte[] payload = base.b();
			byte xorValue = (byte)0;
			for (int i = 0; i < payload.Length; ++i) {
				xorValue += payload[i];
				xorValue &= 0xFF;
			}
			String xor = (xorValue < 0x10 ? "0" : "");
			xor += XUq.bN(xorValue);
			w(XUq.by(xor));
			kF((byte)3);
		}

		private static String GetOperationName(int type) {
			switch(type) {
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
			// Types not listed give "Unknown".
			return "Unknown";
		}

		private void Expect(byte b1, byte b2) {
			if (b1 != b2) throw new XUZ(627, "Invalid CIMD message.");
		}

		private int ParseInt(byte[] bytes) {
			// Null or empty fields parse as 0.
			if (bytes == null || bytes.Length == 0) return 0;
			return XUq.bb(XUq.bT(bytes));
		}
	}
}

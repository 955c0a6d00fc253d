/*
 * Builds and parses two wire formats, and holds a message tagged with a group name and a lifetime.
 * SmppPdu reserves four ints of header, which getContentLength counts as 16 bytes, and after them
 * carries length-prefixed binary fields and nested pid/length/data fields. CimdPacket frames text
 * packets as 0x02, a two-digit operation, ':', a three-digit packet number and TAB, followed by
 * "tag:value" parameters that each end in TAB, then a two-hex-digit checksum and 0x03. All
 * parameters must be added before addChecksum, because the checksum covers every byte already in
 * the buffer. A parsed packet captures its error code and error text at construction, then rewinds
 * so callers can read its parameters from the start.
 */
using System.Net.Sockets;

#pragma warning disable 1591

namespace ipw240P 
{
	internal sealed class SmppPdu : ProtocolBuffer
	{
		/// <summary>
		/// Writes four zero ints as header space, so content starts 16 bytes in.
		/// </summary>
		public SmppPdu()
		{
			writeInt(0);
			writeInt(0);
			writeInt(0);
			writeInt(0);
		}
		/// <summary>
		/// Reads past the four header ints so later reads start at the content.
		/// </summary>
		public SmppPdu(byte[] data) : base(data)
		{
			readInt();
			readInt();
			readInt();
			readInt();
		}
		public override int getContentLength()
		{
			return m_length - 16;
		}
		public bool hasMore()
		{
			return m_rdOffset < m_length;
		}
		public override void setBin(byte[] data)
		{
			// The length goes in one byte, which getBin reads back to know how many bytes follow.
			writeByte(data.Length & 0xff);
			addBytes(data, 0, data.Length);
		}
		public override byte[] getBin()
		{
			return readBytes(base.readByte() & 0xff);
		}
		/// <summary>
		/// Each nested field is a short pid, a short byte count, then the bytes.
		/// </summary>
		public void addNested(int pid, byte[] data)
		{
			writeShort(pid);
			writeShort(data.Length);
			addBytes(data, 0, data.Length);
		}
		/// <summary>
		/// Calls move and also advances the read offset by the same amount.
		/// </summary>
		public void seek(int pos)
		{
			move(pos);
			m_rdOffset += pos;
		}
	}
	internal sealed class CimdPacket : ProtocolBuffer
	{
		int op = 0, pt = 0;
		/// <summary>
		/// Stays -1 unless tag 900 is parsed or added; isError reports true only for values above
		/// zero.
		/// </summary>
		int ec = -1;
		string ed = null;
		/// <summary>
		/// Operation and packet number are zero-padded, so Op 3 and Pt 7 give "03:007" between the
		/// 0x02 and TAB bytes.
		/// </summary>
		public CimdPacket(int Op, int Pt)
		{
			op = Op;
			pt = Pt;
			addByte((byte)0x02);
			addString(Op, 2);
			addByte((byte)0x3A);
			addString(Pt, 3);
			addByte((byte)0x09);
		}
		public CimdPacket(byte[] data) : base(data)
		{
			// Any header byte that does not match throws SMSException 627.
			checkByte(readByte(), 0x02);
			op = toInt(readBytes(2));
			checkByte(readByte(), 0x3A);
			pt = toInt(readBytes(3));
			checkByte(readByte(), 0x09);
			// parse optional params:
			int pos = m_rdOffset;
			// Only tag 900 (error code) and tag 901 (error text) are kept; every other parameter
			// is read and dropped.
			while (moreParams())
			{
				int pid = getTag();
				if (pid == 900)
				{
					ec = getInt();
				}
				else if (pid == 901)
				{
					ed = getString();
				}
				else
					skipParam();
			}
			// Rewinds to the first parameter so callers can read all parameters again with getTag
			// and the getters.
			m_rdOffset = pos;
		}
		public int getOp()
		{
			return op;
		}
		public string getOpLabel()
		{
			// Codes above 50 are taken as responses: 53 gives the label for 3 plus " Response",
			// "Submit message Response".
			if (op > 50)
				return getOpLabel(op - 50) + " Response";
			else
				return getOpLabel(op);
		}
		public int getPt()
		{
			return pt;
		}
		public int getErrorCode()
		{
			return ec;
		}
		/// <summary>
		/// Error text from tag 901 takes precedence over the table text for the code.
		/// </summary>
		public string getErrorDesc()
		{
			if (ed != null && ed.Length > 0)
				return ed;
			return getErrorDesc(ec);
		}
		public static string getErrorDesc(int ec)
		{
			switch (ec)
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
				default:
					break;
			}
			// Codes not in the table, including -1, give an empty string.
			return "";
		}
		public bool isError()
		{
			return ec > 0;
		}
		/// <summary>
		/// Only checks that resp matches this request; it stores nothing.
		/// </summary>
		public bool addResponse(CimdPacket resp)
		{
			if (resp != null)
				return (resp.getOp() == getOp() + 50 && resp.getPt() == getPt());
			else
				return false;
		}
		public CimdPacket reply()
		{
			return new CimdPacket(getOp() + 50, getPt());
		}
		public bool moreParams()
		{
			// 0x03 at the read position marks the end of the parameters.
			if (peek(getPos()) == 0x03)
				return false;
			// Three bytes from the end, with 0x03 two bytes ahead, means only the two checksum
			// characters and 0x03 are left.
			if (getPos() == getContentLength() - 3 && peek(getPos()+2) == 0x03)
				return false;
			return true;
		}
		public int getTag()
		{
			return toInt(readBytes(3));
		}
		private byte[] delim()
		{
			BufferAccess ba = new BufferAccess();
			byte b = readByte();
			// The ':' after a tag is dropped, so getTag followed by delim returns just the value;
			// reading stops at and consumes the TAB.
			if (!(b == 0x3A || b == 0x09))
				ba.add((byte)b);
			while ((b = readByte()) != 0x09)
			{
				ba.add((byte)b); 
			}
			return ba.getBuffer();
		}
		public int getInt()
		{
			return toInt(delim());
		}
		public string getString()
		{
			return MiscUtils.decodeASCII(delim());
		}
		public byte[] getHexBinary()
		{
			return MiscUtils.decodeHexString(8, delim());
		}
		public void skipParam()
		{
			delim();
		}
		private void addString(int val, int len)
		{
			MiscString m = new MiscString();
			m.append(val);
			// Pads with leading zeros when short (7 with len 3 becomes "007") and trims when too
			// long.
			int toAdd = len - m.getLength();
			if (toAdd > 0)
			{
				m.clear();
				m.paddString(toAdd, '0');
				m.append(val);
			}
			else if (toAdd < 0)
			{
				m.trim(-toAdd);
			}
			addBuffer(m.getBuffer());
		}
		public void addRaw(byte[] data)
		{
			addBuffer(data);
		}
		/// <summary>
		/// Writes the tag as three digits, then ':', the value and a closing TAB.
		/// </summary>
		public void addParam(int tag, byte[] val)
		{
			addString(tag, 3);
			addByte((byte)0x3A);
			addBuffer(val);
			addByte((byte)0x09);
		}
		public void addParam(int tag, string val)
		{
			// Records error text as it is added, so getErrorDesc works on outgoing packets too.
			if (tag == 901)
			{
				ed = val;
			}
			addParam(tag, MiscUtils.encodeASCII(val));
		}
		public void addParam(int tag, int val)
		{
			// Records the error code as it is added, then writes it as decimal text.
			if (tag == 900)
			{
				ec = val;
			}
			addParam(tag, "" + val);
		}
		public void addChecksum()
		{
			// Sums every byte so far modulo 256; sums 0x1A3 and 0x105 become 0xA3 and 0x05.
			byte[] bb = buffer();
			int b = 0;
			for (int n = 0; n < bb.Length; n++)
			{
				b += bb[n];
				b &= 0xff;
			}
			// Values under 16 get a leading "0" so the checksum is always two characters before
			// 0x03.
			string s = (b < 16 ? "0" : "");
			s += MiscUtils.encodeHex((byte)b);
			addBuffer(MiscUtils.encodeASCII(s));
			addByte((byte)0x03);
		}
		/// <summary>
		/// Codes not listed return "Unknown".
		/// </summary>
		private static string getOpLabel(int op)
		{
			switch (op)
			{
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
				default:
					break;
			}
			return "Unknown";
		}
		private void checkByte(byte b1, byte b2)
		{
			if (b1 != b2)
				throw new SMSException(627, "Invalid CIMD message.");
		}
		private int toInt(byte[] b)
		{
			// Null or empty input gives 0 instead of being parsed.
			if (b == null || b.Length == 0)
				return 0;
			return MiscUtils.parseInt(MiscUtils.decodeASCII(b));
		}
	}
	/// <summary>
	/// Pairs a message with a group name and an integer lifetime, which default to "" and 0.
	/// </summary>
	internal sealed class GroupMessage : MessageBase
	{
		private string groupName;
		private int groupTTL;
		public GroupMessage() : this("", 0)
		{
		}
		public GroupMessage(string groupName) : this(groupName, 0)
		{
		}
		public GroupMessage(string groupName, int groupTTL)
		{
			this.groupName = groupName;
			this.groupTTL = groupTTL;
		}
		public string getGroupName()
		{
			return groupName;
		}
		public int getGroupTTL()
		{
			return groupTTL;
		}
		public void setGroupName(string groupName)
		{
			this.groupName = groupName;
		}
		public void setGroupTTL(int groupTTL)
		{
			this.groupTTL = groupTTL;
		}
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so both objects refer to the same field objects.
		/// </summary>
		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}

#pragma warning restore 1591

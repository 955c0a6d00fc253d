/*
 * Builds and parses CIMD frames. The writing constructor lays down the header, X, Y and m add
 * "code:value<tab>" fields, and q closes the frame with a checksum and byte 3. The parsing
 * constructor checks the header and scans every field for codes 900 and 901. It then rewinds so
 * callers can walk the fields again with e, A and l, u, t or V. A response has the request's type
 * plus 50 and the same sequence number.
 */
using System;

namespace ipw240P {
  internal sealed class dVH : TB {
    private int frameType = 0; // Frame Type
    private int senderSeqNum = 0; // Sender Sequence Number

    // CIMD-specific header attributes
    private int errorCode = -1;
    /// <summary>
    /// Until field 900 or 901 is parsed or written, these hold -1 and null.
    /// </summary>
    private string errorText = null;

    public dVH(int frameType, int senderSeqNum) {
      this.frameType = frameType;
      this.senderSeqNum = senderSeqNum;
      // Writes the header as byte 2, the type padded to two digits, ':', the sequence number
      // padded to three digits, and a tab. For example, type 3 with sequence 7 gives 2, "03:007",
      // tab.
      V(2);
      this.appendNumber(frameType, 2);
      V((byte)':');
      this.appendNumber(senderSeqNum, 3);
      V((byte)'\t');
    }

    public dVH(byte[] buf) : base(buf) {
      expect(base.k(), (byte)2);
      this.frameType = parseNumber(hR(2));
      expect(base.k(), (byte)':');
      senderSeqNum = parseNumber(hR(3));
      expect(base.k(), (byte)'\t');
      // Remembers the position just after the header, so that restoring it below lets callers read
      // the fields from the first one.
      int pos = S;

      while (this.e()) {
        int pid = A();

        if (pid == 900) {
          errorCode = l();
        }
        else if (pid == 901) {
          errorText = u();
        }
        else {
          // Any other field is consumed up to its tab so that the scan stays aligned.
          readField();
        }
      }
      S = pos;
    }

    public int g() {
      return this.frameType;
    }

    public string h() {
      // Types above 50 are named after their request type. For example, 53 gives "Submit message
      // Response".
      if (this.frameType > 50) {
        return frameTypeName(this.frameType-50) + " Response";
      }
      else {
        return frameTypeName(this.frameType);
      }
    }

    public int i() {
      return senderSeqNum;
    }

    public int P() {
      return errorCode;
    }

    /// <summary>
    /// Text from field 901 wins. Otherwise the code is mapped through s, and the unset -1 maps to
    /// "".
    /// </summary>
    public string n() {
      if (errorText != null && errorText.Length > 0)  {
        return errorText;
      }
      else return s(errorCode);
    }

    /// <summary>
    /// Maps a numeric error code to its text. Any code not listed gives an empty string.
    /// </summary>
    public static string s(int pErrorCode) {
      switch (pErrorCode) {
        case 0: return "No error";
        case 1: return "Unexpected operation";
        case 2: return "Syntax error";
        case 3: return "Unsupported parameter error";
        case 4: return "Connection to SMS Center lost";
        case 5: return "No response from SMS Center";
        case 6: return "General system error";
        case 7: return "Cannot find information";
        case 8: return "Parameter formatting error";
        case 9: return "Requested operation failed";
        case 10: return "Temporary congestion error";

        case 100: return "Invalid login";
        case 101: return "Incorrect access type";
        case 102: return "Too many users with this login ID";
        case 103: return "Login refused by SMS Center";
        case 104: return "Invalid window size";
        case 105: return "Windowing disabled";
        case 106: return "Virtual SMS Center-based barring";
        case 107: return "Invalid subaddr";
        case 108: return "Alias account, login refused";

        case 300: return "Incorrect destination address";
        case 301: return "Incorrect number of destination addresses";
        case 302: return "Syntax error in user data parameter";
        case 303: return "Incorrect bin/head/normal user data parameter combination";
        case 304: return "Incorrect dcs parameter usage";
        case 305: return "Incorrect validity period parameters usage";
        case 306: return "Incorrect originator address usage";
        case 307: return "Incorrect PID parameter usage";
        case 308: return "Incorrect first delivery parameter usage";
        case 309: return "Incorrect reply path usage";
        case 310: return "Incorrect status report request parameter usage";
        case 311: return "Incorrect cancel enabled parameter usage";
        case 312: return "Incorrect priority parameter usage";
        case 313: return "Incorrect tariff class parameter usage";
        case 314: return "Incorrect service description parameter usage";
        case 315: return "Incorrect transport type parameter usage";
        case 316: return "Incorrect message type parameter usage";
        case 318: return "Incorrect MMs parameter usage";
        case 319: return "Incorrect operation timer parameter usage";
        case 320: return "Incorrect dialogue ID parameter usage";
        case 321: return "Incorrect alpha originator address usage";
        case 322: return "Invalid data for alpha numeric originator";

        case 400: return "Incorrect address parameter usage";
        case 401: return "Incorrect scts parameter usage";

        case 500: return "Incorrect scts parameter usage";
        case 501: return "Incorrect mode parameter usage";
        case 502: return "Incorrect parameter combination";

        case 600: return "Incorrect scts parameter usage";
        case 601: return "Incorrect address parameter usage";
        case 602: return "Incorrect mode parameter usage";
        case 603: return "Incorrect parameter combination";

        case 800: return "Changing password failed";
        case 801: return "Changing password not allowed";

        case 900: return "Unsupported item requested";
      }
      return "";
    }

    /// <summary>
    /// Only a positive code counts as an error. Both 0 and the unset -1 mean no error.
    /// </summary>
    public bool J() {
      return errorCode > 0;
    }

    /// <summary>
    /// A request of type 03 with sequence 007 is answered by type 53 with sequence 007.
    /// </summary>
    public bool R(dVH pResp) {
      return pResp != null && pResp.g() == this.g()+50 && pResp.i() == i();
    }

    public dVH R() {
      return new dVH(this.g()+50, i());
    }

    /// <summary>
    /// Fields end when the current byte is 3. They also end when the position is three bytes before
    /// yH() and the byte two further on is 3, which leaves room for the two checksum digits.
    /// </summary>
    public bool e() {
      if (h(b()) == 3) return false;
      else if (b() == this.yH()-3 && h(b()+2) == 3) return false;
      else return true;
    }

    /// <summary>
    /// Reads the three-digit parameter code that starts each field.
    /// </summary>
    public int A() {
      return parseNumber(hR(3));
    }

    /// <summary>
    /// Collects bytes up to the next tab, which is consumed but not kept. A leading ':' left after
    /// A is dropped.
    /// </summary>
    private byte[] readField() {
      dxo bos = new dxo();
      byte c = base.k();

      if (c != ':' && c != '\t') bos.l(c);

      while ((c = base.k()) != '\t')  {
        bos.l(c);
      }
      
      return bos.Dj();
    }

    /// <summary>
    /// An empty field parses as 0.
    /// </summary>
    public int l() {
      return parseNumber(readField());
    }

    public string u() {
      return dxa.sD(readField());
    }

    public byte[] t() {
      return dxa.c(0x08, readField());
    }

    public void V() {
      readField();
    }

    /// <summary>
    /// n is the target width minus the length of the written value. For 7 in 3 digits, n is 2, so
    /// the buffer is reset and rewritten with two '0' fill characters before the value. When n is
    /// negative, -n goes to Sa.
    /// </summary>
    private void appendNumber(int val, int digits) {
      dxr sb = new dxr();
      
      sb.k(val);
      
      int n = digits - sb.m();
      if (n > 0) {
        sb.Y();
        sb.QQ(n, '0');
        sb.k(val);
      }
      else if (n < 0) {
        sb.Sa(-n);
      }

      k(sb.X());
    }

    public void l(byte[] c) {
      k(c);
    }

    /// <summary>
    /// For example, pid 60 with data "ab" writes "060:ab" followed by a tab.
    /// </summary>
    public void X(int pid, byte[] data) {
      this.appendNumber(pid, 3);
      V((byte)':');
      k(data);
      V((byte)'\t');
    }

    /// <summary>
    /// Keeping field 901 locally lets n() report it on a frame being built.
    /// </summary>
    public void Y(int pid, string str) {
      if (pid == 901) {
        errorText = str;
      }
      X(pid, dxa.se(str));
    }

    /// <summary>
    /// Keeping field 900 locally lets P and J report it. The value is written as decimal text.
    /// </summary>
    public void m(int pid, int val) {
      if (pid == 900) {
        errorCode = val;
      }
      Y(pid, val.ToString());
    }

    /// <summary>
    /// Must run after every field has been written, because the checksum covers the bytes from m().
    /// </summary>
    public void q() {
      byte[] data = m();

      // Byte addition wraps at 256, so a sum of 0x10A leaves 0x0A. It is then written as two hex
      // digits, with a leading "0" below 16, followed by byte 3.
      byte chk = 0;
      for (int i = 0; i < data.Length; i++) {
        chk += data[i];
        chk &= 0xFF;
      }

      string h = (chk<16)?"0":"";
      h += dxa.sW(chk);

      k(dxa.se(h));
      V((byte)  '\x0003');
    }

    private static string frameTypeName(int frameType) {
      switch (frameType) {
        case 1: return "Login";
        case 2: return "Logout";
        case 3: return "Submit message";
        case 4: return "Enquire message status";
        case 5: return "Delivery request";
        case 6: return "Cancel message";
        case 20: return "Deliver message";
        case 23: return "Deliver status report";
        case 8: return "Set";
        case 9: return "Get";
        case 40: return "Alive";
        case 98: return "General error response";
        case 99: return "Nack";
      }
      return "Unknown";
    }

    private void expect(byte pExpected, byte pGiven) {
      // Any header byte that differs from the expected one rejects the frame with error 627.
      if (!(pExpected == pGiven)) throw new dxQ(627, "Invalid CIMD message.");
    }

    private int parseNumber(byte[] pBuf) {
      // A null or empty buffer gives 0. Otherwise the bytes are turned into text and parsed as a
      // number.
      if (pBuf == null || pBuf.Length == 0) return 0;
      else return dxa.sQ(dxa.sD(pBuf));
    }
  }
}

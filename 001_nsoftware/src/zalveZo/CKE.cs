/*
 * Builds and parses CIMD frames: STX (2), a two-digit command code, ':', a three-digit packet
 * number and a tab, then parameters as three-digit code, ':', value and tab, closed by p() with a
 * checksum and ETX (3). The parsing constructor checks the header bytes, scans all parameters to
 * capture error code 900 and error text 901, then rewinds to just after the header so callers can
 * read parameters again through F, Q and J/D/M/l. A response uses the request's command code plus
 * 50 and the same packet number.
 */
using System;
namespace zalveZo {
internal sealed class CKE : pW {

 private int commandCode = 0;
 private int packetNumber = 0;
 /// <summary>
 /// Stays -1 when no 900 parameter was read or written; e() counts only positive values as errors,
 /// so -1 and 0 both mean no error.
 /// </summary>
 private int errorCode = -1;
 private string errorText = null;

 public CKE(int command, int packet) {
  commandCode = command;
  packetNumber = packet;
  qt(2);
  WriteNumber(command, 2);
  qt(58);
  WriteNumber(packet, 3);
  qt(9);
 }

 public CKE(byte[] data) : base(data) {
  int position;
  Expect(base.Q(), 2);
  commandCode = ToInt(qD(2));
  Expect(base.Q(), 58);
  packetNumber = ToInt(qD(3));
  Expect(base.Q(), 9);
  // Saved and restored at the end so the error scan below leaves every parameter readable by
  // callers.
  position = X;
  while (F()) {
   int parameter = Q();
   if (parameter == 900) {
    errorCode = J();
   } else if (parameter == 901) {
    errorText = D();
   } else {
    ReadParameter();
   }
  }
  X = position;
 }

 public int s() {
  return commandCode;
 }

 public string B() {
  // Codes above 50 are responses, so 53 gives "Submit message Response".
  if (commandCode > 50)
   return CommandName(commandCode - 50) + " Response";
  else
   return CommandName(commandCode);
 }

 public int i() {
  return packetNumber;
 }

 public int c() {
  return errorCode;
 }

 public string g() {
  // Text from parameter 901 takes priority; otherwise the code is looked up, and codes not in the
  // table give an empty string.
  if (errorText != null && errorText.Length > 0)
   return errorText;
  else
   return s(errorCode);
 }

 public static string s(int code) {
  switch (code) {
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
  return "";
 }

 public bool e() {
  return errorCode > 0;
 }

 public bool B(CKE other) {
  // A request with command 3 and packet 5 matches only a reply with command 53 and packet 5; null
  // never matches.
  return other != null && other.s() == s() + 50 && other.i() == i();
 }

 public CKE u() {
  return new CKE(s() + 50, i());
 }

 public bool F() {
  // Parameters end when the byte at the current offset is ETX, or when the offset is three before
  // SC() and the byte two further on is ETX, the layout of two checksum characters followed by
  // ETX.
  if (M(base.s()) == 3)
   return false;
  else if (base.s() == SC() - 3 && M(base.s() + 2) == 3)
   return false;
  else
   return true;
 }

 public int Q() {
  return ToInt(qD(3));
 }

 /// <summary>
 /// Collects bytes up to the next tab, which is consumed but not returned; a leading ':' is
 /// dropped, so after Q reads the three-digit code only the value remains.
 /// </summary>
 private byte[] ReadParameter() {
  Cpb buffer = new Cpb();
  byte current = base.Q();
  if (current != 58 && current != '\x09')
   buffer.T(current);
  while (!((current = base.Q()) == '\x09')) {
   buffer.T(current);
  }
  return buffer.X();
 }

 public int J() {
  return ToInt(ReadParameter());
 }

 public string D() {
  return CpX.st(ReadParameter());
 }

 public byte[] M() {
  return CpX.V(8, ReadParameter());
 }

 public void l() {
  ReadParameter();
 }

 /// <summary>
 /// Zero-pads to the width: 7 at width 3 gives padding 2, the builder is cleared and "00" then "7"
 /// are written, making "007".
 /// </summary>
 private void WriteNumber(int value, int width) {
  CpY builder = new CpY();
  builder.s(value);
  int padding = width - builder.e();
  if (padding > 0) {
   builder.F();
   builder.K(padding, '0');
   builder.s(value);
  } else if (padding < 0) {
   builder.or(-padding);
  }
  c(builder.D());
 }

 public void i(byte[] data) {
  c(data);
 }

 public void M(int parameter, byte[] value) {
  WriteNumber(parameter, 3);
  qt(58);
  c(value);
  qt(9);
 }

 public void K(int parameter, string value) {
  // Writing 901 or 900 also records the value, so g() and c() reflect outgoing frames too.
  if (parameter == 901) {
   errorText = value;
  }
  M(parameter, CpX.sL(value));
 }

 public void R(int parameter, int value) {
  if (parameter == 900) {
   errorCode = value;
  }
  K(parameter, value.ToString() );
 }

 public void p() {
  // Must run after the last parameter: the checksum covers every byte written so far and the frame
  // ends with ETX.
  byte[] body = base.c();
  byte sum = 0;
  for (int n = 0; n < body.Length; n++) {
   // The byte sum wraps modulo 256, so bytes totalling 300 give 44.
   sum += body[n];
    sum &= 255;
  }
  // A '0' is prefixed for sums below 16 so the checksum is written as two characters.
  String checksum = ((sum < 16) ? "0" : "") + CpX.sz(sum);
  c(CpX.sL(checksum));
  qt(3);
 }

 private static string CommandName(int command) {
  switch (command) {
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

 private void Expect(byte actual, byte expected) {
  // Any header byte other than the expected STX, ':' or tab aborts parsing with error 627.
  if (!(actual == expected))
   throw new CpJ(627, "Invalid CIMD message.");
 }

 private int ToInt(byte[] data) {
  // An empty value, such as "900:" followed directly by a tab, reads as 0.
  if (data == null || data.Length == 0)
   return 0;
  else
   return CpX.sX(CpX.st(data));
 }

}
// class
} // ns

using System;
namespace CertificateTools{
// A CIMD2 packet (absent; written from SmppClient's CIMD calls, after the older generation's
// CimdPacket): STX, "oo:nnn" (operation, packet number), TAB, then "ppp:value" TAB parameters,
// a two-digit hex checksum and ETX.
internal class SmppPdu{
	private ByteBuffer2 data = new ByteBuffer2();
	private int operation;
	private int sequence;
	private int errorCode = -1;
	private string errorText;
	private int position;
	private bool built;
	public SmppPdu(int operation, int sequence){
		this.operation = operation;
		this.sequence = sequence;
		data.AppendByte(0x02);
		AppendNumber(operation, 2);
		data.AppendByte(0x3A);
		AppendNumber(sequence, 3);
		data.AppendByte(0x09);
	}
	public SmppPdu(byte[] packet){
		data.Write(packet);
		built = true;
		CheckByte(ReadByte(), 0x02);
		operation = ToInt(ReadBytes(2));
		CheckByte(ReadByte(), 0x3A);
		sequence = ToInt(ReadBytes(3));
		CheckByte(ReadByte(), 0x09);
		int start = position;
		while(HasMoreParameters()){
			int parameter = NextParameter();
			if(parameter == 900){
				errorCode = IntValue();
			}else if(parameter == 901){
				errorText = StringValue();
			}else{
				SkipValue();
			}
		}
		position = start;
	}
	public int GetOperation(){
		return operation;
	}
	public int GetSequence(){
		return sequence;
	}
	public string GetOperationName(){
		if(operation > 50){
			return DescribeOperation(operation - 50) + " Response";
		}
		return DescribeOperation(operation);
	}
	public int GetErrorCode(){
		return errorCode;
	}
	public string GetErrorText(){
		if(errorText != null && errorText.Length > 0){
			return errorText;
		}
		return DescribeError(errorCode);
	}
	public bool IsError(){
		return errorCode > 0;
	}
	public bool IsResponseTo(SmppPdu response){
		return response != null && response.GetOperation() == operation + 50 && response.GetSequence() == sequence;
	}
	public SmppPdu CreateResponse(){
		return new SmppPdu(operation + 50, sequence);
	}
	public void AddBytes(int parameter, byte[] value){
		AppendNumber(parameter, 3);
		data.AppendByte(0x3A);
		data.Write(value);
		data.AppendByte(0x09);
	}
	public void AddString(int parameter, string value){
		if(parameter == 901){
			errorText = value;
		}
		AddBytes(parameter, StringUtil.ToBytes(value));
	}
	public void AddInt(int parameter, int value){
		if(parameter == 900){
			errorCode = value;
		}
		AddBytes(parameter, StringUtil.ToBytes(value.ToString()));
	}
	public void AppendRaw(byte[] bytes){
		data.Write(bytes);
	}
	public void SetData(byte[] bytes){
		AppendRaw(bytes);
	}
	// Ends the packet: the checksum is the sum of all bytes so far, kept to 8 bits.
	public void Build(){
		if(built){
			return;
		}
		int sum = 0;
		for(int i = 0; i < data.Length(); i++){
			sum = (sum + data.ByteAt(i)) & 0xff;
		}
		data.Write(StringUtil.ToBytes(sum.ToString("X2")));
		data.AppendByte(0x03);
		built = true;
	}
	public byte[] ToArray(){
		return data.ToArray();
	}
	public int Position(){
		return position;
	}
	public byte ReadByte(){
		if(position >= data.Length()){
			throw new NativeException(SmppClient.ErrorReserved, "Invalid CIMD message.");
		}
		return data.ByteAt(position++);
	}
	public void Skip(int count){
		ReadBytes(count);
	}
	// A 0x03 ends the parameters; so do the two checksum characters just before it.
	public bool HasMoreParameters(){
		if(position >= data.Length() || data.ByteAt(position) == 0x03){
			return false;
		}
		if(position == data.Length() - 3 && data.ByteAt(position + 2) == 0x03){
			return false;
		}
		return true;
	}
	public int NextParameter(){
		return ToInt(ReadBytes(3));
	}
	public string StringValue(){
		return StringUtil.BytesToString(ReadValue());
	}
	public int IntValue(){
		return ToInt(ReadValue());
	}
	public byte[] BytesValue(){
		return StringUtil.FromHex(StringUtil.BytesToString(ReadValue()));
	}
	public void SkipValue(){
		ReadValue();
	}
	// The value after the tag: a leading ':' (or TAB) is dropped, and reading runs to the closing TAB.
	private byte[] ReadValue(){
		ByteBuffer2 value = new ByteBuffer2();
		byte b = ReadByte();
		if(!(b == 0x3A || b == 0x09)){
			value.AppendByte(b);
		}
		while((b = ReadByte()) != 0x09){
			value.AppendByte(b);
		}
		return value.ToArray();
	}
	private byte[] ReadBytes(int count){
		byte[] bytes = new byte[count];
		for(int i = 0; i < count; i++){
			bytes[i] = ReadByte();
		}
		return bytes;
	}
	// Zero-padded on the left to the field width; a longer number keeps its last digits.
	private void AppendNumber(int value, int width){
		string text = value.ToString();
		if(text.Length < width){
			text = text.PadLeft(width, '0');
		}else if(text.Length > width){
			text = text.Substring(text.Length - width);
		}
		data.Write(StringUtil.ToBytes(text));
	}
	private static void CheckByte(byte value, byte expected){
		if(value != expected){
			throw new NativeException(SmppClient.ErrorReserved, "Invalid CIMD message.");
		}
	}
	private static int ToInt(byte[] bytes){
		if(bytes == null || bytes.Length == 0){
			return 0;
		}
		return int.Parse(StringUtil.BytesToString(bytes).Trim());
	}
	private static string DescribeOperation(int operation){
		switch(operation){
			case 1: return "Login";
			case 2: return "Logout";
			case 3: return "Submit message";
			case 4: return "Enquire message status";
			case 5: return "Delivery request";
			case 6: return "Cancel message";
			case 8: return "Set";
			case 9: return "Get";
			case 20: return "Deliver message";
			case 23: return "Deliver status report";
			case 40: return "Alive";
			case 98: return "General error response";
			case 99: return "Nack";
		}
		return "Unknown";
	}
	public static string DescribeError(int code){
		switch(code){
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
}
}

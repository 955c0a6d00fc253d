using System;
namespace CertificateTools{
// An SMPP PDU (absent; written from SmppClient's calls). A new PDU keeps 16 bytes for the header
// (length, command id, status, sequence), which SmppClient.WritePdu fills in; a PDU made from
// received bytes holds the whole packet and reads its body from offset 16. Integers are big-endian.
internal class PduBuffer{
	private const int HeaderSize = 16;
	private ByteBuffer2 data;
	private int position;
	public PduBuffer(){
		data = new ByteBuffer2();
		data.Write(new byte[HeaderSize]);
	}
	public PduBuffer(byte[] packet){
		data = new ByteBuffer2();
		if(packet != null){
			data.Write(packet);
		}
		position = HeaderSize;
	}
	public int Length(){
		return data.Length();
	}
	public int Position(){
		return position;
	}
	public byte[] ToArray(){
		return data.ToArray();
	}
	public bool HasMore(){
		return position < data.Length();
	}
	public void WriteByte(byte value){
		data.AppendByte(value);
	}
	public void WriteInt8(int value){
		data.AppendByte(value);
	}
	public void WriteBool(bool value){
		data.AppendByte(value ? 1 : 0);
	}
	public void WriteCString(string value){
		if(value != null){
			data.Write(StringUtil.ToBytes(value));
		}
		data.AppendByte(0);
	}
	public void WriteShortMessage(byte[] message){
		data.AppendByte(message.Length);
		data.Write(message);
	}
	public void WriteTlv(int tag, byte[] value){
		data.AppendByte(tag >> 8);
		data.AppendByte(tag);
		data.AppendByte(value.Length >> 8);
		data.AppendByte(value.Length);
		data.Write(value);
	}
	public void WriteRaw(byte[] bytes){
		data.Write(bytes);
	}
	public byte ReadByte(){
		if(position >= data.Length()){
			throw new NativeException(SmppClient.ErrorProtocol, "SMPP protocol error: PDU too short.");
		}
		return data.ByteAt(position++);
	}
	public bool ReadBool(){
		return ReadByte() != 0;
	}
	public short ReadShort(){
		return (short)((ReadByte() << 8) | ReadByte());
	}
	public int ReadInt(){
		return (ReadShort() << 16) | (ReadShort() & 0xffff);
	}
	public string ReadCString(){
		int start = position;
		while(ReadByte() != 0){
		}
		return StringUtil.BytesToString(data.Slice(start, position - 1));
	}
	public byte[] ReadBytes(int count){
		if(count < 0 || position + count > data.Length()){
			throw new NativeException(SmppClient.ErrorProtocol, "SMPP protocol error: PDU too short.");
		}
		byte[] bytes = data.Slice(position, position + count);
		position += count;
		return bytes;
	}
	public byte[] ReadShortMessage(){
		return ReadBytes(ReadByte());
	}
	public void Skip(int count){
		ReadBytes(count);
	}
}
}

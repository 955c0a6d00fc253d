/*
 * Typed slots read and written in pairs: four ints, three texts, one flag and one byte buffer,
 * each with its own getter and setter. Callers must agree on which slot holds what.
 */
namespace App.OfficeEncryption {
public interface IValueStore {
	int GetFirstInt();
	void SetFirstInt(int value);
	int GetSecondInt();
	void SetSecondInt(int value);
	int GetThirdInt();
	void SetThirdInt(int value);
	int GetFourthInt();
	void SetFourthInt(int value);
	string GetFirstText();
	void SetFirstText(string value);
	string GetSecondText();
	void SetSecondText(string value);
	string GetThirdText();
	void SetThirdText(string value);
	bool GetFlag();
	void SetFlag(bool value);
	byte[] GetBuffer();
	void SetBuffer(byte[] value);
}

} // end of namespace App.OfficeEncryption

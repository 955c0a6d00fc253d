/*
 * Declares getter and setter pairs over four counts, three texts, a flag and a byte payload. Each
 * Set method takes its value as p0.
 */
namespace Collections {
public interface IValueAccessors {
	int GetFirstCount();
	void SetFirstCount(int p0);
	int GetSecondCount();
	void SetSecondCount(int p0);
	int GetThirdCount();
	void SetThirdCount(int p0);
	int GetFourthCount();
	void SetFourthCount(int p0);
	string GetFirstText();
	void SetFirstText(string p0);
	string GetSecondText();
	void SetSecondText(string p0);
	string GetThirdText();
	void SetThirdText(string p0);
	bool GetFlag();
	void SetFlag(bool p0);
	byte[] GetPayload();
	void SetPayload(byte[] p0);
}

}

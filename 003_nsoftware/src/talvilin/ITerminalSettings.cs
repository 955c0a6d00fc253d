/*
 * Declares nine no-argument methods returning int, string, bool or byte[], each followed by a void
 * method taking one value of the same type.
 */
namespace talvilin
{
#region Imports


using talvilin;

#endregion

public interface ITerminalSettings
{
	#region Properties
	int Lm();
	void  ab(int value);

	int Lz();
	void  aF(int value);

	int pN();
	void  aR(int value);

	int pD();
	void  ae(int value);

	string pa();
	void  aQ(string value);

	string pL();
	void  av(string value);

	string pp();
	void  aI(string value);

	bool pu();
	void  ay(bool value);

	byte[] pH();
	void  ak(byte[] value);
	#endregion
}
}

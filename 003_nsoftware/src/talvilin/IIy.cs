/*
 * Adds to gm one callback passing an element index, its bytes and a writable name slot.
 */
namespace talvilin
{

public interface IIy : gm
{
	void  FireChainElementStore(int ElementIndex, byte[] element, string[] elementName);
}
}

/*
 * Adds only a loaded callback with a writable bool array to IIy.
 */
namespace talvilin
{

public interface Ika : IIy
{
	void  FireDocumentLoaded(bool[] validResult);
}
}

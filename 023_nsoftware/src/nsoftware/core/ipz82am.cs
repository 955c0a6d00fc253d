/*
 * Declares an interface returning descriptive property names and a serialize flag.
 */
namespace nsoftware.core
{
	internal interface ipz82am
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
}

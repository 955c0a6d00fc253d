/*
 * Lets an object report its descriptive property strings and whether it should be serialized.
 */
namespace MibParsing {
	internal interface IDescriptiveObject {
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
}

/*
 * Interface that returns descriptive property names and a should-serialize flag.
 */
namespace Core
{
	public interface IDesignerProperties
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
}

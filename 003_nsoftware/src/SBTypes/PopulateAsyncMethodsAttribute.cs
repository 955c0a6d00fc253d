// Written from its users: the SBTypes marker attribute PopulateAsyncMethods (on 105 classes) is absent from the first commit.
// Nothing in the code reads it.
namespace SBTypes
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class PopulateAsyncMethodsAttribute : System.Attribute
	{
		public PopulateAsyncMethodsAttribute(bool Populate)
		{
		}
	}
}

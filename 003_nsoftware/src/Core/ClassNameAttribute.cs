// Written from its callers (the Core enum-like classes in SBCryptoProvBuiltIn/SBCryptoProvBuiltin.cs): the attribute naming a
// class for the component layer is absent from the first commit. It only records the name.
namespace Core
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class ClassNameAttribute : System.Attribute
	{
		public ClassNameAttribute(string Name)
		{
			this.Name = Name;
		}

		public string Name { get; }
	}
}

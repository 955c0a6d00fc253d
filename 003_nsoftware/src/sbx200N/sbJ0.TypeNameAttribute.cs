// Written from its callers (absent from the repo): the obfuscated runtime's attribute that gives a marker class the
// name of the value set it stands for, named by its callers as sbJ0.TypeName. They pass only that name; the runtime
// that reads it is absent, so the attribute only keeps it.
namespace sbx200N
{
	internal static class sbJ0
	{
		internal sealed class TypeNameAttribute : System.Attribute
		{
			public TypeNameAttribute(string name) { Name = name; }

			public string Name { get; }
		}
	}
}

// Written from its callers (absent from the repo): the obfuscated runtime's attribute that gives a marker class the
// name of the value set it stands for, named by its callers as btk.ke. They pass only that name; the runtime that
// reads it is absent, so the attribute only keeps it.
namespace sbx200x
{
	internal static class btk
	{
		internal sealed class ke : System.Attribute
		{
			public ke(string name) { Name = name; }

			public string Name { get; }
		}
	}
}

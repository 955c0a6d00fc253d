// Written from its callers (absent from the repo): the obfuscated runtime's attribute that gives a marker class or a
// parameter the name of the value set it stands for. Its callers pass only that name; the runtime that reads it is
// absent, so the attribute only keeps it.
namespace sbx240K
{
	internal sealed class aQAttribute : System.Attribute
	{
		public aQAttribute(string name) { Name = name; }

		public string Name { get; }
	}
}

/*
 * Shorthand builders for attribute and element nodes, with empty strings in the unused name slots.
 * The int overload turns the number into text by concatenation, and CreateElement starts with an
 * empty child list and then sets the text.
 */
namespace ibe160C {
	#region XmlNodeFactory

	// Internal library for shortcuts
	internal sealed partial class XmlNodeFactory
	{
		public static XmlAttributeNode CreateAttribute(string name, string value)
		{
			return new XmlAttributeNode(name, "", "", value);
		}

		public static XmlAttributeNode CreateAttribute(string name, int value)
		{
			return new XmlAttributeNode(name, "", "", "" + value); 
		}

		public static XmlElementNode CreateElement(string name, EngineArrayList attributes, string text)
		{
			XmlElementNode node = new XmlElementNode(null, "", name, "", name, attributes, new EngineArrayList(), 0, 0);
			node.bbu = text;
			return node;
		}
	}
	#endregion
}

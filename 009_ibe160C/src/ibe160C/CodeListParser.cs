
/*
 * Reads a code-list XML file into the shared EdiSchema. Each Field element starts a new list named
 * by its Name attribute, and each Value inside it adds its Code attribute. The Field's end tag
 * stores the list with AddCodeList and clears both fields.
 */
namespace ibe160C
{
	#region CodeListParser

	// The parser to extract X12 code list
	internal sealed class CodeListParser : XmlDocumentReader
	{
		#region External

		public CodeListParser(EdiSchema target) : base(null, new YY())
		{
			schema = target;
		}

		public void Parse(string fileName)
		{
			// Cleared so that a Parse on a reused instance does not carry a half-built list from
			// an earlier file.
			fieldName = null;
			codes = null;

			Ok();
			Qr(false);

			o(fileName);
		}

		#endregion

		#region Overrides

		public override void R(string nsUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (Pb.fq(localName, "Field")) {
				codes = new EngineArrayList();
				fieldName = K("Name");
			} else if (Pb.fq(localName, "Value")) {
				codes.Add(K("Code"));
			}
		}

		public override void t(string nsUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (Pb.fq(qualifiedName, "Field")) {
				schema.AddCodeList(fieldName, codes);
				fieldName = null;
				codes = null;
			}
		}

		#endregion

		#region Attributes

		private EdiSchema schema;
		private EngineArrayList codes = null;
		private string fieldName = null;

		#endregion
	}
	#endregion
}

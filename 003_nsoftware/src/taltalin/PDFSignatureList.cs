/*
 * Holds PDF signature entities in a base-class list, which calls the factory overrides here to
 * create new lists and items.
 */
using System.Collections;

namespace taltalin
{
	[ListItemType("PDFSignatureList", "PDFSignature")]
	public class PDFSignatureList : EntityList, IList
	{
		public override EntityListBase CreateNew()
		{
			return new PDFSignatureList();
		}
		public override Entity CreateItem()
		{
			return new PDFSignature();
		}
		public PDFSignature GetSignature(int index)
		{
			return (PDFSignature)GetObject(index);
		}
		public PDFSignatureList() : base()
		{

		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void Assign(EntityListBase value)
		{
			// A source list of any other type throws before the base copy runs.
			if (!(value is PDFSignatureList))
			{
				ErrorHelper.ThrowInvalidType();
			}
			base.Assign(value);
		}
	}
}

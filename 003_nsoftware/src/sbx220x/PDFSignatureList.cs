/*
 * A typed list of PDFSignature entries. EP and El create a new list and a new PDFSignature, yf
 * calls zQ.o for any other list type before using the base, and the indexer casts items back.
 */
using System.Collections;

namespace sbx220x
{
	[EnumeratorClass("PDFSignatureList", "PDFSignature")]
	public class PDFSignatureList : CustomList, IList
	{
		public override CustomList EP()
		{
			return new PDFSignatureList();
		}

		public override CustomStorage El()
		{
			return new PDFSignature();
		}

		/// <summary>
		/// Casts whatever v(index) returns to PDFSignature.
		/// </summary>
		public PDFSignature GetItem(int index)
		{
			PDFSignatureList _ = this;
			return (PDFSignature)_.v(index);
		}

		public PDFSignatureList()
		{
		}

		public override void Es()
		{
			base.Es();
		}

		/// <summary>
		/// Calls zQ.o when other is not a PDFSignatureList, then defers to the base yf.
		/// </summary>
		public override void yf(CustomList other)
		{
			if (!(other is PDFSignatureList))
			{
				zQ.o();
			}
			base.yf(other);
		}

		/// <summary>
		/// Read-only; the getter goes through GetItem.
		/// </summary>
		public PDFSignature this[int index]
		{
			get
			{
				PDFSignatureList _ = this;
				return _.GetItem(index);
			}
		}
	}
}

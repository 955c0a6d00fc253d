/*
 * A typed collection of PdfSignatureAppearance items. CreateItem and CreateInstance supply the
 * item and collection types, and GetWidget and the indexer cast what GetItem returns.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Core
{
	public class PDFWidgetCollection : ObjectCollection, IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection result = (new PDFWidgetCollection());

			return result;
		}

		public override CloneableItem CreateItem()
		{
			CloneableItem result = (new PdfSignatureAppearance());

			return result;
		}

		public PdfSignatureAppearance GetWidget(int Index)
		{
			// A stored item of any other type makes this cast throw InvalidCastException.
			PdfSignatureAppearance result = (PdfSignatureAppearance)GetItem(Index);

			return result;
		}

		[IndexerName("WidgetItem")]
		public PdfSignatureAppearance this[int Index]
		{
			get
			{
				return GetWidget(Index);
			}
		}

		public PDFWidgetCollection()
		{
		}

		/// <summary>
		/// Any other collection type is passed to ThrowInvalidObjectType before the base copy runs.
		/// </summary>
		public override void CopyFrom(ObjectCollection Source)
		{
			if (!(Source is PDFWidgetCollection))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}

			base.CopyFrom(Source);
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
	}
}

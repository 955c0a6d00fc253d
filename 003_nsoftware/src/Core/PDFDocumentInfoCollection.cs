/*
 * A typed collection whose factory methods create PdfEncryptionInfo items and new instances of
 * itself, with a typed indexer that casts what GetItem returns.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Core
{
	public class PDFDocumentInfoCollection : ObjectCollection, IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection result = (new PDFDocumentInfoCollection());

			return result;
		}

		public override CloneableItem CreateItem()
		{
			CloneableItem result = (new PdfEncryptionInfo());

			return result;
		}

		public PdfEncryptionInfo GetDocumentInfo(int Index)
		{
			// If the stored item is not a PdfEncryptionInfo, this cast throws
			// InvalidCastException.
			PdfEncryptionInfo result = (PdfEncryptionInfo)GetItem(Index);

			return result;
		}

		[IndexerName("DocumentInfoItem")]
		public PdfEncryptionInfo this[int Index]
		{
			get
			{
				return GetDocumentInfo(Index);
			}
		}

		public PDFDocumentInfoCollection()
		{
		}

		/// <summary>
		/// Any other collection type is passed to ThrowInvalidObjectType before the shared
		/// ObjectCollection copy runs.
		/// </summary>
		public override void CopyFrom(ObjectCollection Source)
		{
			if (!(Source is PDFDocumentInfoCollection))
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

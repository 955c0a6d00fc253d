using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using Collections;

namespace Collections
{
	/// <summary>
	/// A wrapper class of the lower-level <see cref="NodeListBase"/>, representing a collection of <see cref="XAdESSignature"/> items.
	/// </summary>
	[ListDescriptor("XAdESSignatureList", "XAdESSignature")]
	public class XAdESSignatureList : Collections.NodeListBase
	{
		public override OwnedItemList CreateList()
		{
			return new XAdESSignatureList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new XAdESSignature();
		}

		public XAdESSignature GetSignatureAt(int index)
		{
			// The cast relies on CreateItem producing only XAdESSignature entries for this list.
			return ((XAdESSignature)(GetItemAt(index)));
		}

		public override void CopyFrom(OwnedItemList source)
		{
			// The type check runs before base copying, so a list of another kind is rejected
			// before any items are copied.
			if (source is XAdESSignatureList == false) CollectionHelper.RaiseInvalidType();
			base.CopyFrom(source);
		}

		/// <summary>
		/// Provides access to the XAdESSignature items of the list by position.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Item")]
		public XAdESSignature this[int index]
		{
			get
			{
				// The indexer is read only and passes the index on unchanged.
				return GetSignatureAt(index);
			}
		}

	}
}

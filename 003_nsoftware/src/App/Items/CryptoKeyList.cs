using System.Collections;

namespace App.Items
{
	/// <summary>
	/// Represents a list of cryptographic keys.
	/// </summary>
	/// <remarks>
	/// The <c>CryptoKeyList</c> represents a list of cryptographic keys.
	/// </remarks>
	[ListDescriptor("CryptoKeyList", "CryptoKey")]
	public class CryptoKeyList : ElementList, IList
	{
		public override ElementList CreateInstance()
		{
			return new CryptoKeyList();
		}

		public override CryptoKeyBase CreateItem()
		{
			return new CryptoKey();
		}

		public CryptoKeyList()
		{
		}

		public override void ResetList()
		{
			base.ResetList();
		}

		public override void CopyFrom(ElementList source)
		{
			// Accepts a CryptoKeyList or any subclass of it; any other ElementList raises the
			// type-mismatch error before the base copy runs.
			if (!(source is CryptoKeyList)) ApiHelper.ThrowTypeMismatch();

			base.CopyFrom(source);
		}

		public CryptoKey this[int index]
		{
			get { return GetItem(index); }
		}

		public CryptoKey GetItem(int index)
		{
			// The cast assumes every stored element is a CryptoKey, which holds when items come
			// from CreateItem.
			CryptoKeyList list = this; return (CryptoKey)list.GetElementAt(index);
		}
	}
}

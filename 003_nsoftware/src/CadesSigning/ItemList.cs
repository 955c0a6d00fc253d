using SBStrUtils;
using System.Collections;

namespace CadesSigning
{
	public class ItemList : KeyListBase, IList
	{
		/// <summary>
		/// Returns the SignatureSettings at the specified index.
		/// </summary>
		/// <param name="index">the 0-based index to return.</param>
		/// <returns>the SignatureSettings at the specified index.</returns>
		public SignatureSettings GetItem( int index)
		{
			ItemList list = this;
			SignatureSettings item = (SignatureSettings)( list.GetObjectAt( index));
			return item;
		}

		/// <summary>
		/// Only ItemList instances are accepted here. Any other KeyListBase raises an invalid-type
		/// error before anything is added to the list.
		/// </summary>
		public override void Add( KeyListBase item)
		{
			if ( ! (item is ItemList)) {
				ErrorUtils.RaiseInvalidType();
			}
			base.Add( item);
		}

		public ItemList()
		{
		}
	}
}

namespace Collections
{
	using System.Runtime.CompilerServices;
	using System.Collections;

	/// <summary>The list stores <see cref="CryptoKey" /> crypto key objects.</summary>
	/// <remarks>
	/// The list stores <see cref="CryptoKey" /> crypto key objects.
	/// 
	/// <dl>
	/// <dt><b>Grammar:</b></dt>
	/// <dd>
	/// <pre>
	/// list = <i>CryptoKey</i>*
	/// 
	/// <i>CryptoKey</i>:
	///   see <see cref="CryptoKey" />
	/// </pre>
	/// </dd>
	/// </dl>
	/// </remarks>
	[ListDescriptor("CryptoKeyList", "CryptoKey")]
	public class CryptoKeyList : OwnedItemList, IList
	{
		/// <summary>Creates an empty list of the container type.</summary>
		/// <returns>a new instance of the container type</returns>
		/// <nodoc />
		public override OwnedItemList CreateEmpty()
		{
			// Returns the concrete list type, so copies made through the base class keep
			// CopyFrom's type check.
			OwnedItemList temp = new CryptoKeyList();
			return temp;
		}

		/// <summary>Creates an empty list item of the container's item type.</summary>
		/// <returns>a new instance of the container item type</returns>
		/// <nodoc />
		public override CryptoKeyBase CreateItem()
		{
			// Items are created as CryptoKey so that GetItem's cast holds for items this list
			// makes itself.
			CryptoKeyBase temp = new CryptoKey();
			return temp;
		}

		/// <summary>Accesses the list item specified by index.</summary>
		/// <param name="index">The zero-based index of the specified element.</param>
		/// <returns>An item of type <see cref="CryptoKey" />.</returns>
		/// <nodoc />
		public CryptoKey GetItem(int index)
		{
			var o = this;
			// The cast assumes every stored item is a CryptoKey; an item of another CryptoKeyBase
			// type would throw InvalidCastException here.
			var temp = (CryptoKey)o.GetItemAt(index);
			return temp;

		}

		/// <summary>Default constructor.</summary>
		/// <nodoc />
		public CryptoKeyList() 
		{
		}

		/// <nodoc />
		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		/// <nodoc />
		public override void CopyFrom(OwnedItemList v)
		{
			// A list of any other type is refused before the base copy runs; a null argument also
			// fails this check, since "is" is false for null.
			if (!(v is CryptoKeyList))
			{
				CollectionHelper.RaiseInvalidListType();
			}
			base.CopyFrom(v);
		}

		/// <summary>Accesses the list item specified by index.</summary>
		/// <param name="index">The zero-based index of the specified element.</param>
		/// <returns>An item of type <see cref="CryptoKey" />.</returns>
		/// <nodoc />
		[IndexerName("Item")]
		public CryptoKey this[int index]
		{
			get
			{
				var o = this;
				// The indexer is read-only and shares GetItem's cast and index rules.
				return o.GetItem(index);

			}
		}
	}
}

/*
 * A list container of CryptoKey elements: the base ContainerNode uses the CreateNew and CreateItem
 * factories to build lists and items of these types, the read-only Keys indexer reads through
 * GetKeyAt, and ValidateItem checks a node's type before the base validation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace App.Events
{
	/// <summary>
	///  Wraps a list of cryptographic keys.
	/// </summary>
	[ListElementAttribute("CryptoKeyList", "CryptoKey")]
	public class CryptoKeyList : ContainerNode, IList
	{
		public override ContainerNode CreateNew()
		{
			ContainerNode value = new CryptoKeyList();
			return value;
		}

		public override KmipElementBase CreateItem()
		{
			KmipElementBase value = new CryptoKey();
			return value;
		}

		public CryptoKey GetKeyAt(int index)
		{
			CryptoKeyList self = this;
			// A null result passes the cast, but a non-CryptoKey element raises
			// InvalidCastException.
			CryptoKey value = ((CryptoKey)(self._yPB(index)));
			return value;
		}

		[IndexerName("Keys")]
		public CryptoKey this[int index]
		{
			get
			{
				CryptoKeyList self = this;
				return self.GetKeyAt(index);
			}
		}


		public CryptoKeyList()
		{
		}

		public override void Clear()
		{
			base.Clear();
		}

		public override void ValidateItem(ContainerNode value)
		{
			// Only CryptoKeyList nodes skip the KmipErrors call.
			if (!(value is CryptoKeyList))
			{
				KmipErrors._fKc();
			}

			base.ValidateItem(value);
		}
	}
}

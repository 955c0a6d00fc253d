/*
 * A typed collection of IMAPMessageCore items. The ObjectCollection base calls CreateItem when it
 * needs a new element and CreateInstance when it needs an empty list of the same kind.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Core
{
	public class ImapMessageDataList : ObjectCollection, IList
	{
		protected internal IMAPMessageCore GetMessageData(Int32 index)
		{
			// The as cast yields null when the stored item is not an IMAPMessageCore.
			IMAPMessageCore item = (this.GetItem(index) as IMAPMessageCore);
			return item;
		}

		public ImapMessageDataList()
		{
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		public override CloneableItem CreateItem()
		{
			CloneableItem item = new IMAPMessageCore();
			return item;
		}

		public override ObjectCollection CreateInstance()
		{
			ObjectCollection instance = new ImapMessageDataList();
			return instance;
		}

		[IndexerName("MessageData")]
		public IMAPMessageCore this[Int32 index]
		{
			get
			{
				return this.GetMessageData(index);
			}

		}

	}
}

/*
 * Keeps a list of CryptoKeyBase entries that it normally owns. Add, Insert, the indexer setter and
 * CopyFrom store copies made by CreateCopy, while RemoveAt, Clear, the setter and ReleaseResources
 * call Free on the entries they drop. With Locked set, Add, Insert, the setter and CopyFrom throw,
 * entries come in only through AddWhenLocked as given references, and RemoveAt and Clear no longer
 * free them. Most operations are bracketed by a pair of empty virtual hooks, called before and
 * after, for subclasses to observe or react.
 */
using System;
using System.Collections;

namespace Collections
{
	public class OwnedItemList : DisposableBase, IList
	{
		protected internal ItemList Items;
		protected internal object SyncRoot;
		protected internal bool Locked;
		/// <summary>
		/// Frees each CryptoKeyBase entry unless Locked and nulls its slot in a finally block, so a
		/// failing Free still drops the reference. The outer finally empties the list even if a
		/// Free throws partway. Nulls and other types are not freed, only cleared.
		/// </summary>
		protected internal void ClearItems()
		{
			try
			{
				int i;
				CryptoKeyBase item;
				// The loop runs only for a non-empty list, and last becomes the exclusive bound.
				// With 3 items, last is 2, then 3, and i takes 0, 1, 2.
				int last = ((Items.Count - 1));
				i = 0;
				if ((i <= last))
				{
					last = last + 1;
					do
					{
						if (Items[i] is CryptoKeyBase)
						{
							try
							{
								item = ((CryptoKeyBase)(Items[i]));
								if (!Locked)
								{
									item.Free();
								}
							}
							finally
							{
								Items[i] = null;
							}
						}
						i = i + 1;
					}
					while (!(i == last));
				}
			}
			finally
			{
				Items.Clear();
			}
		}
		protected internal virtual void OnCopying(OwnedItemList source)
		{
		}
		protected internal virtual void OnCopied(OwnedItemList source)
		{
		}
		protected internal virtual void OnClearing()
		{
		}
		protected internal virtual void OnCleared()
		{
		}
		protected internal virtual void OnCountReading()
		{
		}
		protected internal virtual void OnCountRead(int count)
		{
		}
		protected internal virtual void OnCountChanging(int newCount)
		{
		}
		protected internal virtual void OnCountChanged(int newCount)
		{
		}
		protected internal virtual void OnItemReading(int index)
		{
		}
		protected internal virtual void OnItemRead(int index, object item)
		{
		}
		protected internal virtual void OnItemWriting(int index, object item)
		{
		}
		protected internal virtual void OnItemWritten(int index, object item)
		{
		}
		protected internal virtual void OnAdding(object item)
		{
		}
		protected internal virtual void OnAdded(int index, object item)
		{
		}
		protected internal virtual void OnContainsChecking(object item)
		{
		}
		protected internal virtual void OnContainsChecked(object item, bool found)
		{
		}
		protected internal virtual void OnIndexOfChecking(object item)
		{
		}
		protected internal virtual void OnIndexOfChecked(object item, int index)
		{
		}
		protected internal virtual void OnInserting(int index, object item)
		{
		}
		protected internal virtual void OnInserted(int index, object item)
		{
		}
		protected internal virtual void OnRemoving(object item)
		{
		}
		protected internal virtual void OnRemoved()
		{
		}
		protected internal virtual void OnRemovingAt(int index)
		{
		}
		protected internal virtual void OnRemovedAt(int index)
		{
		}
		/// <summary>
		/// Subclasses must override this: the base raises through
		/// CollectionHelper.RaiseAbstractError, so Clone works only where it is overridden.
		/// </summary>
		public virtual OwnedItemList CreateEmpty()
		{
			OwnedItemList result = null;
			CollectionHelper.RaiseAbstractError();
			return result;
		}
		public virtual OwnedItemList Clone()
		{
			OwnedItemList result = CreateEmpty();
			result.CopyFrom(this);
			return result;
		}
		/// <summary>
		/// Returns null here, so growing through ResizeTo appends null entries unless a subclass
		/// overrides it.
		/// </summary>
		public virtual CryptoKeyBase CreateItem()
		{
			CryptoKeyBase result = null;
			return result;
		}
		public int GetCount()
		{
			OnCountReading();
			int count = Items.Count;
			OnCountRead(count);
			return count;
		}
		/// <summary>
		/// Zero clears and frees everything. A smaller count removes from the end through RemoveAt:
		/// going from 5 to 3 removes index 4, then index 3. A larger count appends CreateItem
		/// results through Add, which throws when Locked.
		/// </summary>
		public void ResizeTo(int newCount)
		{
			OwnedItemList n = this;
			OnCountChanging(newCount);
			if ((newCount == 0))
			{
				Clear();
			}
			else
			{
				while ((newCount < n.GetCount()))
				{
					RemoveAt((n.GetCount() - 1));
				}
				while ((newCount > n.GetCount()))
				{
					Add(n.CreateItem());
				}
			}
			OnCountChanged(newCount);
		}
		public object GetItemAt(int index)
		{
			OnItemReading(index);
			object innerList = Items[index];
			OnItemRead(index, innerList);
			return innerList;
		}
		/// <summary>
		/// Frees the old entry, then stores a copy of the new one, so the caller keeps ownership of
		/// the object passed in. A null item leaves the slot empty. A non-CryptoKeyBase item fails
		/// at the cast after the old entry is already freed.
		/// </summary>
		public void SetItemAt(int index, object item)
		{
			if (Locked)
			{
				throw new CollectionException("The method is not supported for this collection configuration");
			}
			OnItemWriting(index, item);
			if ((Items[index] != null))
			{
				try
				{
					((CryptoKeyBase)(Items[index])).Free();
				}
				finally
				{
					Items[index] = null;
				}
			}
			if ((item != null))
			{
				Items[index] = ((CryptoKeyBase)(item)).CreateCopy();
			}
			OnItemWritten(index, Items[index]);
		}
		public bool ComputeIsReadOnly()
		{
			bool result = false;
			return result;
		}
		public bool ComputeIsFixedSize()
		{
			bool result = false;
			return result;
		}
		public object GetSyncRoot()
		{
			object result = SyncRoot;
			return result;
		}
		public bool ComputeIsSynchronized()
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// Assigning the current value is a no-op. Switching the mode requires an empty list,
		/// because owned and borrowed entries must never be mixed.
		/// </summary>
		public void SetLocked(bool value)
		{
			if ((value == Locked))
			{
				return;
			}
			if ((Count != 0))
			{
				throw new CollectionException("Failed to change property value for non-empty collection");
			}
			Locked = value;
		}
		/// <summary>
		/// Stores a copy, so the caller still owns and must dispose Value. A null is stored as is.
		/// </summary>
		public int Add(object Value)
		{
			if (Locked)
			{
				throw new CollectionException("The method is not supported for this collection configuration");
			}
			OnAdding(Value);
			CryptoKeyBase copy;
			int index;
			if ((Value == null))
			{
				index = Items.Add(Value);
			}
			else
			{
				copy = ((CryptoKeyBase)(((CryptoKeyBase)(Value)).CreateCopy()));
				index = Items.Add(copy);
			}
			OnAdded(index, Items[index]);
			return index;
		}
		/// <summary>
		/// Unlike RemoveAt, this does not call Free on the removed entry.
		/// </summary>
		public void Remove(object value)
		{
			OnRemoving(value);
			Items.Remove(value);
			OnRemoved();
		}
		public int AppendItem(object item)
		{
			int index = Add(item);
			return index;
		}
		/// <summary>
		/// Stores the given object itself rather than a copy, so the list takes ownership and frees
		/// it on RemoveAt or Clear.
		/// </summary>
		public int AddReference(object item)
		{
			if (Locked)
			{
				throw new CollectionException("The method is not supported for this collection configuration");
			}
			OnAdding(item);
			int index = Items.Add(item);
			OnAdded(index, Items[index]);
			return index;
		}
		/// <summary>
		/// Works only in Locked mode. The stored reference is never freed by the list.
		/// </summary>
		public int AddWhenLocked(object item)
		{
			if (!Locked)
			{
				throw new CollectionException("The method is not supported for this collection configuration");
			}
			OnAdding(item);
			int index = Items.Add(item);
			OnAdded(index, Items[index]);
			return index;
		}
		public bool Contains(object value)
		{
			OnContainsChecking(value);
			bool result = (Items.IndexOf(value) >= 0);
			OnContainsChecked(value, result);
			return result;
		}
		public int IndexOf(object value)
		{
			OnIndexOfChecking(value);
			int result = Items.IndexOf(value);
			OnIndexOfChecked(value, result);
			return result;
		}
		/// <summary>
		/// Follows the same copy rule as Add. The inserted copy is read back at Idx for the hook.
		/// </summary>
		public void Insert(int Idx, object value)
		{
			if (Locked)
			{
				throw new CollectionException("The method is not supported for this collection configuration");
			}
			OnInserting(Idx, value);
			if ((value == null))
			{
				Items.Insert(Idx, value);
			}
			else
			{
				CryptoKeyBase target = ((CryptoKeyBase)(((CryptoKeyBase)(value)).CreateCopy()));
				Items.Insert(Idx, target);
			}
			OnInserted(Idx, Items[Idx]);
		}
		/// <summary>
		/// Frees the entry only when the list owns it, which is when it is not Locked. Nulling the
		/// slot in finally keeps a failed Free from leaving a dangling reference before the slot is
		/// removed.
		/// </summary>
		public void RemoveAt(int idx)
		{
			OnRemovingAt(idx);
			if ((Items[idx] != null))
			{
				try
				{
					if (!Locked)
					{
						((CryptoKeyBase)(Items[idx])).Free();
					}
				}
				finally
				{
					Items[idx] = null;
				}
			}
			Items.RemoveAt(idx);
			OnRemovedAt(idx);
		}
		public IEnumerator GetEnumerator()
		{
			IEnumerator result = Items.GetEnumerator();
			return result;
		}
		/// <summary>
		/// Writes the stored references, not copies, into Arr starting at position Idx, so Arr must
		/// have room for Idx plus Count elements.
		/// </summary>
		public void CopyTo(Array Arr, int Idx)
		{
			int i;
			int last = ((Count - 1));
			i = 0;
			if ((i <= last))
			{
				last = last + 1;
				do
				{
					Arr.SetValue(Items[i], (Idx + i));
					i = i + 1;
				}
				while (!(i == last));
			}
		}
		public object this[int Index]
		{
			get
			{
				OwnedItemList n = this;
				return n.GetItemAt(Index);
			}
			set
			{
				OwnedItemList n = this;
				n.SetItemAt(Index, value);
			}
		}
		public bool IsReadOnly
		{
			get
			{
				OwnedItemList n = this;
				return n.ComputeIsReadOnly();
			}
		}
		public bool IsFixedSize
		{
			get
			{
				OwnedItemList n = this;
				return n.ComputeIsFixedSize();
			}
		}
		object ICollection.SyncRoot
		{
			get
			{
				OwnedItemList n = this;
				return n.GetSyncRoot();
			}
		}
		public bool IsSynchronized
		{
			get
			{
				OwnedItemList n = this;
				return n.ComputeIsSynchronized();
			}
		}
		public bool IsLocked
		{
			get
			{
				return Locked;
			}
			set
			{
				OwnedItemList n = this;
				n.SetLocked(value);
			}
		}
		/// <summary>
		/// Setting Count resizes through ResizeTo, creating or freeing entries as needed.
		/// </summary>
		public int Count
		{
			get
			{
				OwnedItemList n = this;
				return n.GetCount();
			}
			set
			{
				OwnedItemList n = this;
				n.ResizeTo(value);
			}
		}
		public OwnedItemList()
		{
			Items = (new ItemList());
			SyncRoot = new Object();
			Locked = false;
		}
		/// <summary>
		/// Clear runs first so that entries are freed while Items still exists. Each field is then
		/// passed by reference to CollectionHelper.FreeAndNil, and the value it leaves is stored
		/// back.
		/// </summary>
		public override void ReleaseResources()
		{
			Clear();
			object ins = Items;
			CollectionHelper.FreeAndNil(ref ins);
			Items = ((ItemList)(ins));
			ins = SyncRoot;
			CollectionHelper.FreeAndNil(ref ins);
			SyncRoot = ((object)(ins));
			base.ReleaseResources();
		}
		public void Clear()
		{
			OwnedItemList n = this;
			OnClearing();
			n.ClearItems();
			OnCleared();
		}
		/// <summary>
		/// The self-copy check matters: without it, ClearItems would free the source's own entries
		/// before they were copied. Every source entry, including null, must be a CryptoKeyBase, or
		/// RaiseInvalidCast is called, and entries copied before that point stay in the list.
		/// </summary>
		public virtual void CopyFrom(OwnedItemList source)
		{
			OwnedItemList n = this;
			if (((object)source == (object)this))
			{
				return;
			}
			if (Locked)
			{
				throw new CollectionException("The method is not supported for this collection configuration");
			}
			OnCopying(source);
			n.ClearItems();
			int i;
			CryptoKeyBase item;
			int last = ((source.Items.Count - 1));
			i = 0;
			if ((i <= last))
			{
				last = last + 1;
				do
				{
					if (!(source.Items[i] is CryptoKeyBase))
					{
						CollectionHelper.RaiseInvalidCast();
					}
					item = ((CryptoKeyBase)(((CryptoKeyBase)(source.Items[i])).CreateCopy()));
					Items.Add(item);
					i = i + 1;
				}
				while (!(i == last));
			}
			OnCopied(source);
		}
		/// <summary>
		/// Untyped form of Clone, with the same need for an overridden CreateEmpty.
		/// </summary>
		public object CloneObject()
		{
			object result = Clone();
			return result;
		}
	}
}

/*
 * Provides general-purpose object collections and a cloning base. CloneableItem clones by asking a
 * subclass for a fresh instance and then copying state into it. ObjectListBase keeps its elements
 * in an internal List<object> and implements IList over it, with range, search and comparer-driven
 * sort helpers. ObjectList derives from it to add count resizing, item helpers, a bracketed text
 * form and a clone that stays an ObjectList. ConvertingEnumerator wraps another enumerator and
 * passes each non-null current element through a delegate, so callers iterate over converted
 * values without copying the source.
 */
namespace Core
{
	using System; 
	using System.Collections; 
 
 
	public class CloneableItem : DisposableBase
	{
		/// <summary>
		/// Does nothing here; types that carry state override it, since CloneItem relies on it to
		/// fill the fresh instance.
		/// </summary>
		public virtual void CopyFrom(CloneableItem source)
		{
		}
 
		/// <summary>
		/// The base version calls ValueUtilities.ThrowAbstractError and would otherwise return
		/// null, so CloneItem only yields a usable copy on types that override this to create an
		/// empty instance of their own kind.
		/// </summary>
		public virtual CloneableItem NewInstance()
		{
			CloneableItem result;
#pragma warning disable CS0162
			result = null;
			ValueUtilities.ThrowAbstractError();
			return result;
#pragma warning restore CS0162
		}

		/// <summary>
		/// Copies in two steps: NewInstance picks the concrete type, then CopyFrom moves state from
		/// this object into it. Both are virtual, so the result's type and contents come from the
		/// most derived overrides.
		/// </summary>
		public virtual CloneableItem CloneItem()
		{
			var copy = NewInstance();
			copy.CopyFrom(this);
			return copy;
		}

		/// <summary>
		/// Returns the CloneItem result typed as object, for callers that need an ICloneable-style
		/// signature.
		/// </summary>
		public object CloneObject()
		{
			var result = CloneItem();
			return result;
		}

		public virtual string GetDescription()
		{
			string result;
			result = "";
			return result;
		}
	}
}
 
namespace Core
{
	using System; 
	using System.Collections;
	using nsoftware.SecureBlackbox; 
 
	public class ConvertingEnumerator : IEnumerator
	{
		internal IEnumerator InnerEnumerator;
		/// <summary>
		/// Called on every read of Current, not once per element, so each read produces a fresh
		/// conversion.
		/// </summary>
		internal ObjectTransformEvent Converter;
 
		protected internal object ConvertValue(object value)
		{
			object converted;
			{
				// Null elements bypass the delegate, so Converter never receives null.
				if(value == null)
				{
					converted = null;
				}
				else
				{
					converted = Converter(value);
				}
			}
			return converted; 
		}
 
		protected internal object GetConvertedCurrent()
		{
			ConvertingEnumerator self = this;
			object result;
			result = self.ConvertValue(self.InnerEnumerator.Current);
 
			return result; 
		}
 
		public ConvertingEnumerator(IEnumerator inner, ObjectTransformEvent converter)
		{
			{
				InnerEnumerator = inner;
				Converter = converter; 
			}
		}
 
		public bool MoveNext()
		{
			bool result;
			// Movement and reset go straight to the inner enumerator; no converted value is cached
			// between reads.
			result = InnerEnumerator.MoveNext();
 
			return result; 
		}
 
		public void Reset()
		{
			InnerEnumerator.Reset(); 
		}
 
		 
		public object Current
		{
			get
			{
				ConvertingEnumerator self = this;
				{
					return self.GetConvertedCurrent();
				}
			}
		}
 
	}
}
 
namespace Core
{
	using System; 
	using System.Collections; 
	using System.Text;
 
 
	public class ObjectList : ObjectListBase
	{
		protected internal int GetCount()
		{
			int result;
			result = this.Count;
 
			return result; 
		}
 
		/// <summary>
		/// Truncates or pads to reach the requested count. With 5 items, SetCount(2) removes the 3
		/// items from index 2, while SetCount(7) appends two null entries.
		/// </summary>
		protected internal void SetCount(int count)
		{
			if(count < this.Count)
			{
				RemoveRange(count, Count - count);
			}
			else
			{
				while(count > Count)
				{
					Add(null);
				}
			}
		}
 
		/// <summary>
		/// Takes the value before the index; InsertItem forwards here with its arguments swapped,
		/// so overriding this one method covers both insert paths.
		/// </summary>
		protected internal virtual void InsertValue(object value, int index)
		{
			Insert(index, value);
		}
 
		protected internal virtual void AddItem(object item)
		{
			Add(item); 
		}
 
		protected internal virtual void AddItems(ICollection items)
		{
			AddRange(items);
		}
 
		protected internal virtual void InsertItem(int index, object value)
		{
			InsertValue(value, index);
		}
 
		protected internal virtual void SetItem(object value, int index)
		{
			this[index] = value; 
		}
 
		/// <summary>
		/// Removes only the first entry equal to item, as found by IndexOf, and reports whether one
		/// was found; the list is unchanged when it returns false.
		/// </summary>
		protected internal virtual bool RemoveItem(object item)
		{
			int position = IndexOf(item);
			bool result;
			result = position != -1;
			if(result)
			{
				RemoveAt(position);
			}
 
			return result; 
		}
 
		protected internal virtual void RemoveItemAt(int index)
		{
			RemoveAt(index); 
		}
 
		protected internal object GetLast()
		{
			ObjectList self = this;
			object result;
			// An empty list raises a plain Exception rather than returning null.
			if(Count == 0)
			{
				throw new Exception();
			}
			else
			{
				result = self[Count - 1];
			}
 
			return result; 
		}
 
		protected internal bool IsEmpty()
		{
			bool result;
			result = Count == 0;
 
			return result; 
		}
 
		protected internal object GetItemAt(int index)
		{
			object result;
			result = this[index];
 
			return result; 
		}
 
		protected internal object ReadItemAt(int index)
		{
			object result;
			result = this[index];
 
			return result; 
		}
 
		public ObjectList() {}

		public ObjectList(ICollection items) : base(items)
		{ 
		} 
 
		public ObjectList(int capacity) : base(capacity)
		{ 
		}

		public virtual string ToString2()
		{
			ObjectList self = this;
			string result;
			StringBuilder builder;
			builder = new StringBuilder();
			builder.Append('[');
			int i;
			int last;
			last = self.Count - 1;
			i = 0;
			if(i <= last)
			{
				// last becomes an exclusive bound. With 3 items it goes from 2 to 3 and the loop
				// writes indexes 0, 1 and 2 as "[a, b, c]"; an empty list skips the loop and
				// yields "[]".
				last = last + 1;
				do
				{
					if(i > 0)
					{
						builder.Append(", ");
					}
					// Each element's own ToString supplies the text; a separator is written only
					// before elements after the first.
					builder.Append(self[i].ToString());
					i = i + 1;
				}while(i != last);
			}
			builder.Append(']');
                result = builder.ToString();
			return result; 
		}
 
		public override object Clone()
		{
			object result;
			// Built through the ICollection constructor, which adds the same element references to
			// a new list, so the clone shares its elements with the original but not its storage.
			result = new ObjectList((ICollection)this);
			return result; 
		}
	}
}
 
namespace Core
{
	using System; 
	using System.Collections; 
	using System.Collections.Generic;
 
 
	public class ObjectListBase : IList , ICollection , IEnumerable
	{
		/// <summary>
		/// Backing store for every list operation; the indexer, Count and the search, copy and sort
		/// methods read it directly.
		/// </summary>
		internal List<object> Items;
		internal bool IsSynchronizedFlag;
		/// <summary>
		/// Stays null until SetSyncRoot assigns it; SyncRoot simply returns it.
		/// </summary>
		private object syncRoot;
 
		/// <summary>
		/// The list always reports itself as writable and resizable.
		/// </summary>
		protected internal bool GetIsReadOnly()
		{
			bool result;
			result = false;
			return result; 
		}
 
		protected internal bool GetIsFixedSize()
		{
			bool result;
			result = false;
			return result; 
		}
 
		protected internal bool GetIsSynchronized()
		{
			bool result;
			result = IsSynchronizedFlag;
 
			return result; 
		}
 
		protected internal int GetCapacity()
		{
			int result;
			result = Items.Capacity;
 
			return result; 
		}
 
		protected internal void SetCapacity(int value)
		{
			Items.Capacity = value;
		}
 
		public ObjectListBase()
		{
			{
				Items = new List<object>();
				IsSynchronizedFlag = false; 
			}
		}
 
		public ObjectListBase(ICollection c)
		{
			{
				Items = new List<object>();
				IsSynchronizedFlag = false;
				// Elements are read through the collection's enumerator in enumeration order and
				// added as the same references.
				IEnumerator enumerator = c.GetEnumerator();
				while(enumerator.MoveNext())
				{
					Items.Add(enumerator.Current);
				}
			}
		}
 
		public ObjectListBase(int capacity)
		{
			{
				Items = new List<object>(capacity); 
			}
		}
 
		public virtual int Add(object Value)
		{
			Items.Add(Value);
			int result;
			// Returns the index of the new element, which is always the last slot.
			result = Items.Count - 1;
 
			return result; 
		}
 
		public virtual void AddRange(ICollection c)
		{
			// Appending is inserting at Count, so InsertRange places every element at the end.
			InsertRange(Count, c);
		}
 
		public virtual bool Contains(object value)
		{
			bool result;
			result = Items.Contains(value);
 
			return result; 
		}
 
		public virtual void Clear()
		{
			Items.Clear(); 
		}
 
		public virtual object Clone()
		{
			object result;
			result = new ObjectListBase((ICollection)this);
			return result; 
		}
 
		public virtual ObjectListBase GetRange(int index, int count)
		{
			int i;
			ObjectListBase range;
			range = new ObjectListBase(count);
			// The count is clamped to the elements available. With 5 items, GetRange(3, 4) copies
			// only items 3 and 4, though the new list was sized for the requested 4.
			if(index + count > Count)
			{
				count = Count - index;
			}
			for(i = 0;i < count;i++)
			{
				range.Add(this[index + i]);
			}
			return range; 
		}
 
		public virtual int IndexOf(object value)
		{
			int result;
			result = Items.IndexOf(value);
 
			return result; 
		}
 
		public virtual int IndexOfFrom(object value, int startIndex)
		{
			int result;
			result = Items.IndexOf(value, startIndex);
 
			return result; 
		}
 
		public virtual int IndexOfInRange(object value, int startIndex, int count)
		{
			int result;
			result = Items.IndexOf(value, startIndex, count);
 
			return result; 
		}
 
		public virtual void Insert(int index, object value)
		{
			Items.Insert(index, value); 
		}
 
		public virtual void InsertRange(int index, ICollection c)
		{
			ObjectListBase self = this;
			// Grows capacity once, up front, when the free slots are fewer than the incoming
			// count: capacity 4 holding 3 items and receiving 5 new ones becomes 9.
			if(self.Capacity - self.Count < c.Count)
			{
				self.Capacity = self.Capacity + c.Count;
			}
			IEnumerator enumerator = c.GetEnumerator();
			while(enumerator.MoveNext())
			{
				// index advances after each element so the inserted block keeps the source order;
				// once it reaches the end of the list, elements are appended.
				if(index >= self.Count)
				{
					Items.Add(enumerator.Current);
				}
				else
				{
					Items.Insert(index, enumerator.Current);
				}
				index++;
			}
		}
 
		public virtual int LastIndexOfValue(object value)
		{
			int result;
			result = Items.LastIndexOf(value);
 
			return result; 
		}
 
		public virtual int LastIndexOfFrom(object value, int startIndex)
		{
			int result;
			result = Items.LastIndexOf(value, startIndex);
 
			return result; 
		}
 
		public virtual int LastIndexOfInRange(object value, int startIndex, int count)
		{
			int result;
			result = Items.LastIndexOf(value, startIndex, count);
 
			return result; 
		}
 
		public virtual void Remove(object value)
		{
			Items.Remove(value); 
		}
 
		public virtual void RemoveAt(int index)
		{
			Items.RemoveAt(index); 
		}
 
		public virtual void RemoveRange(int index, int count)
		{
			Items.RemoveRange(index, count); 
		}
 
		public virtual void Reverse()
		{
			Items.Reverse(); 
		}
 
		public virtual void ReverseRange(int index, int count)
		{
			Items.Reverse(index, count); 
		}
 
		public virtual void Sort()
		{
			Items.Sort(); 
		}
 
		public virtual void SortWith(IComparer comparer)
		{
			// A null comparer falls back to List.Sort's default ordering; otherwise the
			// non-generic comparer is handed to a ComparerAdapter, which is passed to the List as
			// its comparer.
			if(comparer != null)
			{
				ComparerAdapter adapter = new ComparerAdapter();
				try
				{
					adapter.SetComparer(comparer);
					Items.Sort(adapter as IComparer<object>);
				}
				finally
				{
					adapter = null;
				}
			}
			else
			{
				Items.Sort();
			}
		}

        public virtual void SortWithGeneric<T0>(IComparer<T0> comparer)
		{
			if(comparer != null)
			{
				ComparerAdapter adapter = new ComparerAdapter();
				try
				{
					// Works like SortWith, but gives the adapter a typed comparer through
					// SetGenericComparer.
					adapter.SetGenericComparer<T0>(comparer);
					Items.Sort(adapter as IComparer<object>);
				}
				finally
				{
					adapter = null;
				}
			}
			else
			{
				Items.Sort();
			}
		}
 
		public virtual void SortRangeWith(int index, int count, IComparer comparer)
		{
			// Sorts only count elements starting at index, and always goes through the adapter.
			ComparerAdapter adapter = new ComparerAdapter();
			try
			{
				adapter.SetComparer(comparer);
				Items.Sort(index, count, adapter as IComparer<object>);
			}
			finally
			{
				adapter = null;
			}
		}
 
		public virtual void SortRangeWithGeneric<T0>(int index, int count, IComparer<T0> comparer)
		{
			ComparerAdapter adapter = new ComparerAdapter();
			try
			{
				adapter.SetGenericComparer<T0>(comparer);
				Items.Sort(index, count, adapter as IComparer<object>);
			}
			finally
			{
				adapter = null;
			}
		}
 
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator result;
			result = Items.GetEnumerator() as IEnumerator;
			return result; 
		}
 
		public virtual void CopyToArray(Array array)
		{
			// The target is cast to object[], so it must be an object array or a reference-type
			// array that converts to one.
			Items.CopyTo((object[])array); 
		}
 
		public virtual void CopyTo(Array AnArray, int index)
		{
			Items.CopyTo((object[])AnArray, index); 
		}
 
		public virtual void CopyToRange(int index, Array array, int arrayIndex, int count)
		{
			Items.CopyTo(index, (object[])array, arrayIndex, count); 
		}
 
		public int Capacity
		{
			get
			{
				ObjectListBase self = this;
				{
					return self.GetCapacity();
				}
			}
			set
			{
				ObjectListBase self = this;
				{
					self.SetCapacity(value);
				}
			}
		}
 
		public object this[int index]
		{
			get
			{
				return Items[index];
			}
			set
			{
				Items[index] = value;
			}
		}
 
		public bool IsReadOnly
		{
			get
			{
				ObjectListBase self = this;
				{
					return self.GetIsReadOnly();
				}
			}
		}
 
		public bool IsFixedSize
		{
			get
			{
				ObjectListBase self = this;
				{
					return self.GetIsFixedSize();
				}
			}
		}
 
		public int Count
		{
			get
			{
				return Items.Count; 
			}
		}
 
		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}
 
		public void SetSyncRoot(object value)
		{
			syncRoot = value; 
		}
 
		public bool IsSynchronized
		{
			get
			{
				ObjectListBase self = this;
				{
					return self.GetIsSynchronized();
				}
			}
		}
	}
}

/*
 * Implements the non-generic IList over an internal List of objects, with most members passing
 * straight through to it. GetRange and InsertRange add their own index clamping and capacity
 * growth, and the comparer-based Sort overloads wrap the caller's comparer before sorting. The
 * list is never read-only or fixed-size.
 */
using System;
using System.Collections.Generic;
using Core;

namespace SBLists
{
	public class ArrayList : System.Object , System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		internal System.Collections.Generic.List<System.Object> FList;

		/// <summary>
		/// Reported by IsSynchronized; the constructors shown here set it to false.
		/// </summary>
		internal bool FSynchronized;

		/// <summary>
		/// Starts as null; callers that want to lock on it must assign it first.
		/// </summary>
		private System.Object syncRoot;

		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
			set
			{
				syncRoot = value;
			}
		}

		/// <summary>
		/// Returns a constant, so IsReadOnly is false for every instance.
		/// </summary>
		protected internal bool GetReadOnly()
		{
			bool result = false;
			return result;
		}

		protected internal bool GetFixedSize()
		{
			bool result = false;
			return result;
		}

		protected internal bool GetSynchronized()
		{
			bool result;
			result = FSynchronized;
			return result;
		}

		protected internal int GetCapacity()
		{
			int result;
			result = FList.Capacity;
			return result;
		}

		protected internal void SetCapacity(int Value)
		{
			FList.Capacity = Value;
		}

		public object this[int index]
		{
			get
			{
				return FList[index];
			}
			set
			{
				FList[index] = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				ArrayList _this = this;
				return _this.GetReadOnly();
			}
		}

		public bool IsFixedSize
		{
			get
			{
				ArrayList _this = this;
				return _this.GetFixedSize();
			}
		}

		public ArrayList() : base()
		{
			FList = new System.Collections.Generic.List<System.Object>();
			FSynchronized = false;
		}

		public int Count
		{
			get
			{
				return FList.Count;
			}
		}

		/// <summary>
		/// Copies the source items in enumeration order; the objects themselves are shared, not
		/// duplicated.
		/// </summary>
		public ArrayList(System.Collections.ICollection Source) : base()
		{
			FList = new System.Collections.Generic.List<System.Object>();
			FSynchronized = false;
			System.Collections.IEnumerator TempEnum = Source.GetEnumerator();
			while (TempEnum.MoveNext())
			{
				FList.Add(TempEnum.Current);
			}
		}

		public int Capacity
		{
			get
			{
				ArrayList _this = this;
				return _this.GetCapacity();
			}
			set
			{
				ArrayList _this = this;
				_this.SetCapacity(value);
			}
		}

		public ArrayList(int Capacity) : base()
		{
			FList = new System.Collections.Generic.List<System.Object>(Capacity);
		}

		/// <summary>
		/// Returns the position of the new item, which is the old Count. For example, with 3 items
		/// the new item lands at index 3.
		/// </summary>
		public virtual int Add(object Value)
		{
			FList.Add(Value);
			int result = FList.Count - 1;
			return result;
		}

		/// <summary>
		/// Appends by inserting at Count, which reaches the append branch of InsertRange for every
		/// item.
		/// </summary>
		public virtual void AddRange(System.Collections.ICollection C)
		{
			InsertRange(Count, C);
		}

		public virtual bool Contains(object value)
		{
			bool result = FList.Contains(value);
			return result;
		}

		public virtual void Clear()
		{
			FList.Clear();
		}

		/// <summary>
		/// Shallow copy: the new list holds the same object references in the same order.
		/// </summary>
		public virtual object Clone()
		{
			object result = new ArrayList((System.Collections.ICollection)this);
			return result;
		}

		public virtual ArrayList GetRange(int Index, int Count)
		{
			int tmpIndex;
			ArrayList result = new ArrayList(Count);
			// Shortens the range when it runs past the end. For example, with Count 5, Index 3 and
			// a requested Count 4, this gives 5 - 3 = 2, so items 3 and 4 are copied.
			if (Index + Count > this.Count)
			{
				Count = this.Count - Index;
			}
			for (tmpIndex = 0; tmpIndex <= Count - 1; tmpIndex++)
			{
				result.Add(this[Index + tmpIndex]);
			}
			return result;
		}

		public virtual int IndexOf(object value)
		{
			int result = FList.IndexOf(value);
			return result;
		}

		public virtual int IndexOf(object value, int StartIndex)
		{
			int result = FList.IndexOf(value, StartIndex);
			return result;
		}

		public virtual int IndexOf(object value, int StartIndex, int Count)
		{
			int result = FList.IndexOf(value, StartIndex, Count);
			return result;
		}

		public virtual void Insert(int index, object value)
		{
			FList.Insert(index, value);
		}

		public virtual void InsertRange(int Index, System.Collections.ICollection C)
		{
			ArrayList _this = this;
			// Grows capacity once when the spare room is too small. For example, with Capacity 4,
			// Count 3 and 2 new items, the spare room of 1 is less than 2, so capacity becomes 6.
			if (_this.Capacity - Count < C.Count)
			{
				_this.Capacity = _this.Capacity + C.Count;
			}
			System.Collections.IEnumerator TempEnum = C.GetEnumerator();
			while (TempEnum.MoveNext())
			{
				// Index moves forward after each item, so inserted items keep their source order.
				// Any position at or past the end becomes an append.
				if (Index >= Count)
				{
					FList.Add(TempEnum.Current);
				}
				else
				{
					FList.Insert(Index, TempEnum.Current);
				}
				Index++;
			}
		}

		public virtual int LastIndexOf(object value)
		{
			int result = FList.LastIndexOf(value);
			return result;
		}

		public virtual int LastIndexOf(object value, int StartIndex)
		{
			int result = FList.LastIndexOf(value, StartIndex);
			return result;
		}

		public virtual int LastIndexOf(object value, int StartIndex, int Count)
		{
			int result = FList.LastIndexOf(value, StartIndex, Count);
			return result;
		}

		public virtual void Remove(object value)
		{
			FList.Remove(value);
		}

		public virtual void RemoveAt(int index)
		{
			FList.RemoveAt(index);
		}

		public virtual void RemoveRange(int Index, int Count)
		{
			FList.RemoveRange(Index, Count);
		}

		public virtual void Reverse()
		{
			FList.Reverse();
		}

		public virtual void Reverse(int Index, int Count)
		{
			FList.Reverse(Index, Count);
		}

		public virtual void Sort()
		{
			FList.Sort();
		}

		public virtual void Sort(System.Collections.IComparer Comparer)
		{
			// A null comparer falls back to the default ordering, which needs the items to
			// implement IComparable.
			if (Comparer != null)
			{
				var temp_sort_4 = new TElInternalObjectComparer();
				try
				{
					temp_sort_4.Init(Comparer);
					// Sorts through the wrapper's Compare method, passed as a Comparison delegate.
					FList.Sort(temp_sort_4.Compare);
				}
				finally
				{
					temp_sort_4 = null;
				}
			}
			else
			{
				FList.Sort();
			}
		}

		public virtual void Sort<T>(System.Collections.Generic.IComparer<T> Comparer)
		{
			if (Comparer != null)
			{
				var temp_sort_5 = new TElInternalObjectComparer();
				try
				{
					temp_sort_5.Init<T>(Comparer);
					// The wrapper is passed as IComparer of object. If that cast gives null, List
					// sorts with its default comparer.
					FList.Sort(temp_sort_5 as System.Collections.Generic.IComparer<System.Object>);
				}
				finally
				{
					temp_sort_5 = null;
				}
			}
			else
			{
				FList.Sort();
			}
		}

		public virtual void Sort(int Index, int Count, System.Collections.IComparer Comparer)
		{
			var temp_sort_6 = new TElInternalObjectComparer();
			try
			{
				if (Comparer != null) temp_sort_6.Init(Comparer);
				// The range overload takes a comparer rather than a delegate, and a null comparer
				// selects the default ordering.
				FList.Sort(Index, Count, Comparer != null ? temp_sort_6 as System.Collections.Generic.IComparer<System.Object> : null);
			}
			finally
			{
				temp_sort_6 = null;
			}
		}

		public virtual void Sort<T>(int Index, int Count, System.Collections.Generic.IComparer<T> Comparer)
		{
			var temp_sort_7 = new TElInternalObjectComparer();
			try
			{
				if (Comparer != null) temp_sort_7.Init<T>(Comparer);
				FList.Sort(Index, Count, Comparer != null ? temp_sort_7 as System.Collections.Generic.IComparer<System.Object> : null);
			}
			finally
			{
				temp_sort_7 = null;
			}
		}

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			// Uses the List enumerator, which throws if the list is changed while it is
			// enumerating.
			System.Collections.IEnumerator result = FList.GetEnumerator() as System.Collections.IEnumerator;
			return result;
		}

		public bool IsSynchronized
		{
			get
			{
				ArrayList _this = this;
				return _this.GetSynchronized();
			}
		}

		public virtual void CopyTo(System.Array AnArray)
		{
			// The target must be an object array, because any other array type fails the cast with
			// InvalidCastException.
			FList.CopyTo((object[])AnArray);
		}

		public virtual void CopyTo(System.Array AnArray, int index)
		{
			FList.CopyTo((object[])AnArray, index);
		}

		public virtual void CopyTo(int Index, System.Array AnArray, int ArrayIndex, int aCount)
		{
			FList.CopyTo(Index, (object[])AnArray, ArrayIndex, aCount);
		}
	}
}

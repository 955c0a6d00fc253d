using nsoftware.SecureBlackbox;
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	///   A list of SAMLCondition objects.
	/// </summary>
	///
	public sealed class SAMLConditionList : ICloneable, System.Collections.IList
	{
		/// <summary>
		/// Backing list that every operation goes through; it holds native Core.NativeCondition
		/// items, never SAMLCondition wrappers.
		/// </summary>
		private System.Collections.IList m_List;
		/// <summary>
		/// Set only when the list is a Core.ConditionCollection, so GetUnderlyingObject returns
		/// null for lists built from a plain IList, such as the one Clone creates.
		/// </summary>
		private Core.ConditionCollection m_ListObj;
		private bool readOnly;

		public SAMLConditionList()
		{
			m_ListObj = new Core.ConditionCollection();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// Wraps an existing list without copying it, so changes made through this wrapper show up
		/// in the list passed in.
		/// </summary>
		internal SAMLConditionList(System.Collections.IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int only tells this overload apart from the IList constructor; this one also
		/// keeps the typed collection for GetUnderlyingObject.
		/// </summary>
		internal SAMLConditionList(Core.ConditionCollection list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}

		public int Add(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			// Wrappers are unwrapped before storing, so the backing list only ever holds native
			// conditions; a null value is stored as null.
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value)
		{
			// Contains and IndexOf compare native objects, so two wrappers over the same native
			// condition count as the same item.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Insert(index, UnwrapHelper(value));
		}

		object System.Collections.IList.this[int index]
		{
			get { return WrapHelper(m_List[index]); }
			set
			{
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");

                m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Remove(UnwrapHelper(value));
		}

        /// <summary>
        ///  Copies the entire collection to a compatible one-dimensional <see cref="System.Array" />, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">
        ///  The one-dimensional <see cref="System.Array" /> that is the destination of the elements copied 
        ///  from collection. The <see cref="System.Array" /> must have zero-based indexing.
        /// </param>
        /// <param name="index">
        /// The zero-based index in <b>array </b>at which copying begins.
        /// </param>
		public void CopyTo(System.Array array, int index)
		{
			// Copying stops once the target array is full and throws no error, so a short array
			// silently receives only the first items.
			System.Collections.IEnumerator ie = m_List.GetEnumerator();

			while (ie.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(ie.Current), index++);
		}

		/// <summary>
		/// A value that is already a SAMLCondition is returned as it is; any other non-null value
		/// must be a Core.NativeCondition, or the cast throws.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is SAMLCondition)
				return o;
			else
				return new SAMLCondition((Core.NativeCondition)o);
		}

		/// <summary>
		/// Mirror of Wrap: a native condition passes through, and anything else must be a
		/// SAMLCondition, or the cast throws InvalidCastException.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is Core.NativeCondition)
				return o;
			else
				return ((SAMLCondition)o).Unwrap();
		}

		/// <summary>
		/// Wrap and Unwrap are not null-safe, so every indexed access goes through these helpers to
		/// let null slots pass through.
		/// </summary>
		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			else
				return null;
		}

		private object UnwrapHelper(Object o)
		{
			if (o != null)
				return Unwrap(o);
			else
				return null;
		}

		// Properties.

        /// <summary>
        /// Retrieves the number of items in the list.
        /// </summary>
		public int Count
		{
			get { return m_List.Count; }
		}

        /// <summary>
        /// Retrieves a value indicating whether access to the collection is synchronized (thread-safe).
        /// </summary>
		public bool IsSynchronized
		{
			get { return m_List.IsSynchronized; }
		}

        /// <summary>
        /// Retrieves an object that can be used to synchronize access to the collection.
        /// </summary>
		public object SyncRoot
		{
			get { return m_List.SyncRoot; }
		}

        /// <summary>
        /// Adds the elements of a SAMLConditionList to the end of the SAMLConditionList.
        /// </summary>
		public void AddRange(SAMLConditionList coll)
		{
			// Each item is cloned before it is added, so the two lists never share conditions; a
			// read-only target throws on the first Add.
			foreach (SAMLCondition item in coll)
				Add((SAMLCondition)item.Clone());
		}

        /// <summary>
        /// Removes all elements from the SAMLConditionList.
        /// </summary>
		public void Clear()
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Clear();
		}

        /// <summary>
        /// Retrieves a value indicating whether the SAMLConditionList has a fixed size.
        /// </summary>
		public bool IsFixedSize
		{
			get { return m_List.IsFixedSize; }
		}

        /// <summary>
        /// Retrieves a value indicating whether the SAMLConditionList is read-only.
        /// </summary>
		public bool IsReadOnly
		{
			get { return readOnly; }
		}

        /// <summary>
        /// This method removes the SAMLCondition object at the specified zero-based index from the SAMLConditionList.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to remove.
        /// </param>
		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");

			m_List.RemoveAt(index);
		}

        /// <summary>
        /// Allows access to an element of the SAMLConditionList.
        /// </summary>
		public SAMLCondition this[int index]
		{
			// Each read builds a new SAMLCondition around the stored native object, so two reads
			// of one index return different wrappers over the same data.
			get { return (SAMLCondition)WrapHelper(m_List[index]); }
			set
			{
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");

				m_List[index] = UnwrapHelper(value);
			}
		}

		// IEnumerable implementation.


		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Enumeration uses Wrap rather than WrapHelper, so a null element is passed to Wrap
			// and fails on the cast.
			return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
		}

		// Support for ICloneable.

        /// <summary> Clones an object. </summary>
        /// <remarks>
        /// This method performs a deep copy of the SAMLConditionList. In other words, 
        /// every object in the SAMLConditionList is cloned as well.
        /// </remarks>
        public object Clone()
		{
			// Clone the underlying .NET collection, and wrap that.

			Core.ObjectList cloneList = new Core.ObjectList();
			// Deep copy: each element is cloned, and the result keeps this list's read-only flag
			// but is backed by a Core.ObjectList.
			for (int i = 0; i < Count; i++)
				cloneList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));

			return new SAMLConditionList(cloneList, readOnly);
		}
	}
}
namespace Core
{
	using System;
	using nsoftware.SecureBlackbox;

	/// <summary>
	/// Typed collection of native conditions; CreateInstance and CreateItem let the base collection
	/// build copies of the right type.
	/// </summary>
	public class ConditionCollection : ObjectCollection, System.Collections.IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection retval0_ = new Core.ConditionCollection();
			return ((Core.ConditionCollection)retval0_);
		}
		public override CloneableItem CreateItem()
		{
			CloneableItem retval0_ = new NativeCondition();
			return ((NativeCondition)retval0_);
		}
		public NativeCondition GetCondition(int index)
		{
			Core.ConditionCollection collection = this;
			Core.NativeCondition condition = (Core.NativeCondition)(collection.GetItem(index));
			return condition;
		}
		public ConditionCollection() : base()
		{
		}
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		public override void CopyFrom(ObjectCollection Source)
		{
			// Only another ConditionCollection is accepted as a source, so conditions never get
			// mixed with items of another type.
			if (!(Source is Core.ConditionCollection))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom(Source);
		}
		[System.Runtime.CompilerServices.IndexerName("Condition")]
		public Core.NativeCondition this[int Index]
		{
			get
			{
				Core.ConditionCollection collection = this;
				return collection.GetCondition(Index);
			}
		}
	}
}

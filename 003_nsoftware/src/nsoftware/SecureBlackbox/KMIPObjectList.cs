#region Using directives

using System;
using System.Collections;

using Core;

#endregion

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encapsulates a collection of KMIP objects.
	/// </summary>
	public sealed class KMIPObjectList : ICloneable, IList
	{
		/// <summary>
		/// An internal collection.
		/// </summary>
		IList m_List;
		/// <summary>
		/// An internal collection, in non-boxed variant.
		/// </summary>
		TypedObjectList m_ListObj;
		/// <summary>
		/// A read-only flag.
		/// </summary>
		bool readOnly;

		/// <summary>
		/// Constructs an empty list.
		/// </summary>
		public KMIPObjectList()
		{
			// The default list creates one typed list and uses it both as the working list and as
			// the object GetUnderlyingObject returns.
			m_ListObj = new TypedObjectList();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// This constructor leaves m_ListObj null, so GetUnderlyingObject returns null for lists
		/// built this way, including those produced by Clone.
		/// </summary>
		internal KMIPObjectList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused dummy parameter only separates this overload from the IList one, since
		/// TypedObjectList also implements IList.
		/// </summary>
		internal KMIPObjectList(TypedObjectList list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}

		#region IList Members

		/// <summary>
		/// Adds an object to the end of the IList.
		/// </summary>
		/// <param name="value">The System.Object to be added to the end of the IList.</param>
		/// <returns>The position into which the new element was inserted.</returns>
		public int Add(object value)
		{
			// The read-only check runs before unwrapping, so a rejected call never touches the
			// stored items.
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

			// Items are stored unwrapped. A null value is stored as null.
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		/// Determines whether the System.Collections.IList contains a specific element.
		/// </summary>
		/// <param name="value">The System.Object to locate in the System.Collections.IList.</param>
		/// <returns>True if the System.Object is found in the System.Collections.IList; otherwise, false.</returns>
		public bool Contains(object value)
		{
			// The lookup runs on the unwrapped item, so a match depends on how KmipObject
			// compares, not on which wrapper was passed in.
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
		/// Determines the index of a specific item in the System.Collections.IList.
		/// </summary>
		/// <param name="value"> The System.Object to locate in the System.Collections.IList.</param>
		/// <returns>The index of value if found in the list; otherwise, -1.</returns>
		public int IndexOf(object value)
		{
			// Returns -1 when the unwrapped item is not found.
			return m_List.IndexOf(UnwrapHelper(value));
		}

		/// <summary>
		/// Inserts an element into the System.Collections.IList at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The System.Object to insert into the System.Collections.IList.</param>
		public void Insert(int index, object value)
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index]
		{
			// Each read creates a wrapper from the stored item when that item is not already a
			// KMIPObject.
			get { return WrapHelper(m_List[index]); }
			set
			{
				if (readOnly)
				{
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}

				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the System.Collections.IList.
		/// </summary>
		/// <param name="value">The System.Object to remove from the System.Collections.IList.</param>
		public void Remove(object value)
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

			m_List.Remove(UnwrapHelper(value));
		}
		#endregion

		#region ICollection Members

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional System.Array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from list. The System.Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		/// <remarks>This method copies wrapped collection items to the destination array.</remarks>
		public void CopyTo(Array array, int index)
		{
			// Copying stops quietly at the end of the target array instead of throwing. If index
			// is already past the end, nothing is copied.
			IEnumerator enm = m_List.GetEnumerator();
			while (enm.MoveNext() && index < array.Length)
			{
				array.SetValue(WrapHelper(enm.Current), index++);
			}
		}
		#endregion

		/// <summary>
		/// A boxing helper for collection elements.
		/// </summary>
		/// <param name="o">An object to box.</param>
		/// <returns>A wrapped element.</returns>
		static object Wrap(object o)
		{
			// An item that is already a KMIPObject is returned as it is. Any other item must be a
			// KmipObject, or the cast throws InvalidCastException.
			return o is KMIPObject ? o : new KMIPObject((KmipObject)o);
		}

		/// <summary>
		/// An unboxing helper for collection elements.
		/// </summary>
		/// <param name="o">An object to unbox.</param>
		/// <returns>An unwrapped element.</returns>
		static object Unwrap(object o)
		{
			// A value that is not a KmipObject must be a KMIPObject, or the cast throws
			// InvalidCastException.
			return (o is KmipObject) ? o : ((KMIPObject)o).Unwrap();
		}

		/// <summary>
		/// Null passes through without being wrapped.
		/// </summary>
		object WrapHelper(object o)
		{
			return o != null ? Wrap(o) : null;
		}

		/// <summary>
		/// Null passes through without being unwrapped.
		/// </summary>
		object UnwrapHelper(object o)
		{
			return o != null ? Unwrap(o) : null;
		}

	#region Collection wrapper

	/// <summary>
	/// Gets number of elements in the collection.
	/// </summary>
	public int Count
	{
		get { return m_List.Count; }
	}

	/// <summary>
	/// Gets a value indicating whether access to the list interface is synchronized (thread-safe).
	/// </summary>
	public bool IsSynchronized
	{
		get { return m_List.IsSynchronized; }
	}

	/// <summary>
	/// Gets an object that can be used to synchronize access to the System.Collections.ICollection.
	/// </summary>
	public object SyncRoot
	{
		get { return m_List.SyncRoot; }
	}
	#endregion

	#region List methods
	/// <summary>
	/// Adds items contained in the specified collection to the end of the list.
	/// </summary>
	/// <param name="coll">The collection whose items should be added to the end of the list.</param>
	public void AddRange(KMIPObjectList coll)
	{
		// Each item is cloned before it is added, so the two lists never share elements. On a
		// read-only target, the first Add throws.
		foreach (KMIPObject item in coll)
		{
				this.Add((KMIPObject)item.Clone());
		}
	}

	/// <summary>
	/// Removes all elements from the list.
	/// </summary>
	public void Clear()
	{
		if (readOnly)
		{
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		}

		m_List.Clear();
	}

	/// <summary>
	/// Gets a value indicating whether the list has a fixed size.
	/// </summary>
	public bool IsFixedSize
	{
		get { return m_List.IsFixedSize; }
	}

	/// <summary>
	/// Gets a value indicating whether the list is read-only.
	/// </summary>
	public bool IsReadOnly
	{
		get { return readOnly; }
	}

	/// <summary>
	/// Removes the list element at the specified index.
	/// </summary>
	/// <param name="index">The zero-based index of the element to remove.</param>
	public void RemoveAt(int index)
	{
		if (readOnly)
		{
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		}

		m_List.RemoveAt(index);
	}
	#endregion

	#region Collection items accessors
	/// <summary>
	/// Gets the element at the specified index.
	/// </summary>
	public KMIPObject this[int index]
	{
		get { return (KMIPObject)WrapHelper(m_List[index]); }
		set
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

			m_List[index] = UnwrapHelper(value);
		}
	}

	/// <summary>
	/// Returns an enumerator that can iterate through the items of the list.
	/// </summary>
	/// <returns>An enumerator that can iterate through the list elements.</returns>
	IEnumerator IEnumerable.GetEnumerator()
	{
		// Items are wrapped as they are enumerated. This path calls Wrap directly, not WrapHelper.
		return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
	}
	#endregion

	#region ICloneable Members

	public object Clone()
	{
		// Clone makes a copy of every element and keeps the read-only flag. The result is built on
		// a plain ObjectList, so it has no underlying typed list.
		ObjectList list = new ObjectList();
		for (int i = 0; i < Count; i++)
		{
			list.Add(this[i] == null ? null : UnwrapHelper(((KMIPObject)this[i]).Clone()));
		}

		return new KMIPObjectList(list, readOnly);
	}
	#endregion
}
}

namespace Core
{
	[ClassInfoAttribute("KMIPObjectList", "KMIPObject")]
	public class TypedObjectList : ObjectCollection, IList
	{
		public override ObjectCollection CreateInstance() { ObjectCollection result = new TypedObjectList(); return result; }
		public override CloneableItem CreateItem() { CloneableItem result = new KmipObject(); return result; }

		public KmipObject GetTypedItem(int index) { TypedObjectList list = this; KmipObject result = (KmipObject)list.GetItem(index); return result; }

		public TypedObjectList() { }

		public override void DisposeManaged() { base.DisposeManaged(); }

		public override void CopyFrom(ObjectCollection source) {
			// Copying from a collection of any other type is rejected before the base copy runs.
			if (!(source is TypedObjectList)) ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(source);
		}

		/// <summary>
		/// Returns the first item whose UniqueId matches name, or null when none matches or the
		/// list is empty.
		/// </summary>
		public KmipObject FindByName(string name) { TypedObjectList list = this; int index; KmipObject result = null; int last = list.Count - 1; for (index = 0 ; index <= last; index = index + 1) { if (SBStrUtils.__Global.StringEquals(list.GetTypedItem(index).UniqueId, name, true)) { result = (KmipObject)list.GetItem(index); break; } } return result; }

		/// <summary>
		/// The indexer is emitted under the name TypedItem and is read-only.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("TypedItem")]
		public KmipObject this[int index] {
			get { TypedObjectList list = this; return list.GetTypedItem(index); }
		}

	}
}

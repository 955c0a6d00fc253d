using System;
using System.Collections;
using Core;


namespace nsoftware.SecureBlackbox
{
	public sealed class XAdESSignatureList : System.ICloneable, System.Collections.IList
	{
		/// <summary>
		/// Every member works through m_List; m_ListObj is set only when the list is backed by a
		/// native list, and stays null for the plain-IList constructor.
		/// </summary>
		private IList m_List;
		private NativeXAdESSignatureList m_ListObj;
		/// <summary>
		/// Only the members that change the list check this flag; it does not freeze the signatures
		/// inside the list.
		/// </summary>
		private bool readOnly;

		public XAdESSignatureList() : base()
		{
			m_ListObj = new NativeXAdESSignatureList();
			m_List = m_ListObj;
			this.readOnly = false;
		}

		/// <summary>
		/// For this constructor GetUnderlyingObject returns null, because the list is an arbitrary
		/// IList rather than a native one.
		/// </summary>
		internal XAdESSignatureList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int only gives this overload a different signature from the IList
		/// constructor, so passing a native list picks the path that keeps m_ListObj.
		/// </summary>
		internal XAdESSignatureList(NativeXAdESSignatureList list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}
		/// <summary>
		///
		/// Adds an instance of XAdESSignature to the collection.
		/// </summary>
		public int Add(System.Object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			// The list stores native objects, so items are unwrapped on the way in and wrapped
			// again on the way out; null goes through unchanged.
			return m_List.Add(UnwrapHelper(value));
		}
		/// <summary>
		///
		/// Returns true if an instance of XAdESSignature exists in the collection.
		/// </summary>
		public bool Contains(System.Object value)
		{
			// The search runs over native objects, so a match depends on how the native type
			// defines equality, not on wrapper identity.
			return m_List.Contains(UnwrapHelper(value));
		}
		/// <summary>
		///
		/// Returns the zero-based index of a specified instance of XAdESSignature in the collection. If it doesn't exist, returns -1.
		/// </summary>
		public int IndexOf(System.Object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}
		/// <summary>
		///
		/// Inserts an XAdESSignature instance into the collection at a specified location.
		/// </summary>
		public void Insert(int index, System.Object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Insert(index, UnwrapHelper(value));
		}
		/// <summary>
		///
		/// Gets or sets an element at the specified index. If the index is out of range, an exception is thrown.
		/// </summary>
		System.Object System.Collections.IList.this[int index]
		{
			// Each read builds a new wrapper around the stored native object, so two reads of the
			// same index give different XAdESSignature instances that share one native state.
			get => WrapHelper(m_List[index]);
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");

				m_List[index] = UnwrapHelper(value);
			}
		}
		/// <summary>
		///
		/// Removes the first occurrence of the specified XAdESSignature instance.
		/// </summary>
		public void Remove(System.Object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Remove(UnwrapHelper(value));
		}
		/// <summary>
		///
		/// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			// Copying stops quietly when the array is full instead of throwing, so a short target
			// array receives only the first items.
			while (e.MoveNext() && (index < array.Length))
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Anything that is neither XAdESSignature nor NativeXAdESSignature fails the cast with
		/// InvalidCastException.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is XAdESSignature)
				return o;
			else
				return new XAdESSignature((NativeXAdESSignature)o);
		}

		private static object Unwrap(object o)
		{
			if (o is NativeXAdESSignature)
				return o;
			else
				return ((XAdESSignature)o).Unwrap();
		}
		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			else
				return null;
		}
		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			else
				return null;
		}
		/// <summary>
		///
		/// Gets the number of XAdESSignature instances contained in the collection.
		/// </summary>
		public int Count
		{
			get { return (m_List.Count); }
		}
		/// <summary>
		///
		/// Indicates whether access to the collection is synchronized.
		/// </summary>
		/// <remarks>
		/// 	<para>See the SyncRoot property for more details.</para>
		/// </remarks>
		public bool IsSynchronized
		{
			get { return (m_List.IsSynchronized); }
		}
		/// <summary>
		///
		/// This object can be used to lock the collection.
		/// </summary>
		/// <remarks>
		/// 	<para>If synchronization is required, the SyncRoot object must be locked BY THE USER (i.e. by client code), as such <i>SecureBlackbox</i> classes do not lock SyncRoot internally. To lock an object like SyncRoot, use Monitor.Enter/Monitor.Exit or SyncLock/End SyncLock.</para>
		/// 	<para>For more information on the use of SyncRoot look in the help for System.Collections.ICollection.SyncRoot.</para>
		/// </remarks>
		public object SyncRoot
		{
			get { return (m_List.SyncRoot); }
		}
		/// <summary>
		///
		/// Adds XAdESSignature instances to the collection.
		/// </summary>
		public void AddRange(XAdESSignatureList coll)
		{
			// Each item is cloned before it is added, so the two lists never share native objects;
			// on a read-only list the first Add throws.
			foreach (XAdESSignature o in coll)
				Add((XAdESSignature)o.Clone());
		}
		/// <summary>
		///
		/// Removes all XAdESSignature instances from the collection.
		/// </summary>
		public void Clear()
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Clear();
		}
		/// <summary>
		///
		/// Indicates whether the underlying collection has a fixed size.
		/// </summary>
		public bool IsFixedSize
		{
			get { return (m_List.IsFixedSize); }
		}
		/// <summary>
		///
		/// Specifies whether the collection is read only.
		/// </summary>
		/// <remarks>
		/// 	<para>This property does not make the contents of the collection read only. 
		/// If this property returns true then calling Add, AddRange, Insert, Remove, RemoveAt, Clear or 
		/// setting an element by index will throw exceptions.</para>
		/// </remarks>
		public bool IsReadOnly
		{
			get { return (readOnly); }
		}
		/// <summary>
		///
		/// Removes the XAdESSignature instance at the specified zero-based index in the collection.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.RemoveAt(index);
		}
		/// <summary>
		///
		/// Gets or sets an element at the specified index. If the index is out
		/// of range, an exception is thrown.
		/// </summary>
		public XAdESSignature this[int index]
		{
			get { return ((XAdESSignature)WrapHelper(m_List[index])); }
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");

				m_List[index] = UnwrapHelper(value);
			}
		}
		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Unlike the indexers, enumeration calls Wrap directly instead of WrapHelper, so a
			// null entry in the underlying list would fail the cast.
			return (new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap)));
		}
		/// <summary>
		///
		/// Returns a copy of the collection.
		/// </summary>
		public object Clone()
		{
			// The copy holds cloned signatures and keeps the read-only flag, but it is backed by a
			// plain ObjectList, so GetUnderlyingObject on the clone returns null.
			ObjectList vc = new ObjectList();
			for (int i = 0; i < Count; i++)
			{
				vc.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return (new XAdESSignatureList((IList)vc, readOnly));
		}
	}
}
namespace Core
{
	[ClassInfoAttribute("XAdESSignatureList", "XAdESSignature")]
	public class NativeXAdESSignatureList : SignatureList
	{


		public override ObjectCollection CreateInstance()
		{
			ObjectCollection a = new NativeXAdESSignatureList();
			return a;
		}

		public override CloneableItem CreateItem()
		{
			CloneableItem a = new NativeXAdESSignature();
			return a;
		}

		public NativeXAdESSignature GetItemAt(int a)
		{
			NativeXAdESSignatureList c = this;
			NativeXAdESSignature b = (NativeXAdESSignature)c.GetItem(a);
			return b;
		}

		public override void CopyFrom(ObjectCollection a)
		{

			// Copying from a collection of any other type is rejected before the base copy runs.
			if (!((object)a is NativeXAdESSignatureList)) ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(a);
		}

		/// <summary>
		/// Renaming the indexer in metadata keeps it from clashing with the Item name that other
		/// members or languages may use.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("_cA")]
		public NativeXAdESSignature this[int a]
		{
			get
			{
				NativeXAdESSignatureList b = this;
				return b.GetItemAt(a);
			}
		}

		public NativeXAdESSignatureList() : base()
		{

		}
	}
}

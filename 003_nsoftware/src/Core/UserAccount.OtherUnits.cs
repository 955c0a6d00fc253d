// Moved unchanged out of Core/UserAccount.cs (a file of joined units): Signature2 and the signature, qualified-info and TLS
// connection-info lists, so that UserAccount2 builds without the units these name.
using System;
using System.Collections.Generic;
using Core;

#pragma warning disable 1591

// Signature2 moved unchanged to Core/Signature2.cs.


namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Public list over core signature items. Reads wrap each core item in an
	/// AuthenticodeSignature, and writes unwrap back to the core item. Every mutating member throws
	/// NotSupportedException when the list is read-only.
	/// </summary>
	public sealed class AuthenticodeSignatureList : System.ICloneable, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private System.Collections.IList m_List;
		private Core.SignatureCollection m_ListObj;
		private bool readOnly;

		public AuthenticodeSignatureList()
		{
			m_ListObj = new SignatureCollection();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// Wraps an arbitrary list. There is no typed collection behind it, so GetUnderlyingObject
		/// returns null for lists built this way, including clones.
		/// </summary>
		internal AuthenticodeSignatureList(System.Collections.IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int only tells this overload apart from the IList one, since
		/// SignatureCollection is also an IList.
		/// </summary>
		internal AuthenticodeSignatureList(SignatureCollection list, bool readOnly, int dummy)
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
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value)
		{
			// The lookup is made on the unwrapped core item, so a wrapper matches by the object it
			// wraps.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			// Copying stops silently at the end of the target array instead of throwing. Elements
			// that do not fit are dropped.
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext()) {
				if (index >= array.Length)
					break;
				array.SetValue(WrapHelper(e.Current), index++);
			}
		}

		private static object Wrap(object o)
		{
			// Items that are already wrappers pass through. Any other item must be a
			// SignatureDetails, or the cast throws.
			return o is AuthenticodeSignature ? o : new AuthenticodeSignature((SignatureDetails)o);
		}

		private static object Unwrap(object o)
		{
			return o is SignatureDetails ? o : ((AuthenticodeSignature)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			// Null elements stay null in both directions.
			return o == null ? null : Wrap(o);
		}

		private object UnwrapHelper(object o)
		{
			return o == null ? null : Unwrap(o);
		}

		public int Count
		{
			get
			{
				return m_List.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return m_List.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return m_List.SyncRoot;
			}
		}

		public void AddRange(AuthenticodeSignatureList coll)
		{
			// Adds clones, so the two lists never share items. This throws if this list is
			// read-only.
			foreach (AuthenticodeSignature item in coll)
				Add((AuthenticodeSignature)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize
		{
			get
			{
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return readOnly;
			}
		}

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public AuthenticodeSignature this[int index]
		{
			get
			{
				// A new wrapper is created on each read, so two reads of one index may not give
				// the same object.
				return (AuthenticodeSignature)WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Elements are wrapped lazily as the enumeration proceeds.
			return new ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
		}

		public object Clone()
		{
			// This is a deep copy. Each item is cloned into a plain ObjectList, and the read-only
			// flag is kept.
			ObjectList inner = new ObjectList();
			for (int i = 0; i < Count; i++)
				inner.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new AuthenticodeSignatureList(inner, readOnly);
		}
	}
}

namespace Core
{
	public class SignatureCollection : ObjectCollection, System.Collections.IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection result = new SignatureCollection();
			return result;
		}
		
		public override CloneableItem CreateItem()
		{
			// Items created by this collection are SignatureDetails, which is the type the public
			// list unwraps to.
			CloneableItem result = new SignatureDetails();
			return result;
		}

		public SignatureDetails GetSignature(int index)
		{
			SignatureDetails result = (SignatureDetails)GetItem(index);
			return result;
		}
		
		public SignatureCollection() {}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		[System.Runtime.CompilerServices.IndexerName("SignatureItem")]
		public SignatureDetails this[int index]
		{
			get { return GetSignature(index); }
		}	
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Same wrapping scheme as AuthenticodeSignatureList, for QualifiedInfo over QualifiedInfoCore.
	/// </summary>
	public sealed class QualifiedInfoList : System.ICloneable, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private System.Collections.IList m_List;
		private Core.QualifiedInfoCollection m_ListObj;
		private bool readOnly;

		public QualifiedInfoList()
		{
			m_ListObj = new QualifiedInfoCollection();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal QualifiedInfoList(System.Collections.IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int only picks this overload over the IList one.
		/// </summary>
		internal QualifiedInfoList(QualifiedInfoCollection list, bool readOnly, int dummy)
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
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			// As in the other lists, items beyond the array's end are dropped without error.
			while (e.MoveNext()) {
				if (index >= array.Length)
					break;
				array.SetValue(WrapHelper(e.Current), index++);
			}
		}

		private static object Wrap(object o)
		{
			// Any non-wrapper item must be a QualifiedInfoCore, or the cast throws.
			return o is QualifiedInfo ? o : new QualifiedInfo((QualifiedInfoCore)o);
		}

		private static object Unwrap(object o)
		{
			return o is QualifiedInfoCore ? o : ((QualifiedInfo)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			return o == null ? null : Wrap(o);
		}

		private object UnwrapHelper(object o)
		{
			return o == null ? null : Unwrap(o);
		}

		public int Count
		{
			get
			{
				return m_List.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return m_List.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return m_List.SyncRoot;
			}
		}

		public void AddRange(QualifiedInfoList coll)
		{
			foreach (QualifiedInfo item in coll)
				Add((QualifiedInfo)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize
		{
			get
			{
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return readOnly;
			}
		}

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public QualifiedInfo this[int index]
		{
			get
			{
				return (QualifiedInfo)WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
		}

		public object Clone()
		{
			ObjectList inner = new ObjectList();
			// Clones every item into a plain ObjectList. The result has no typed underlying
			// collection.
			for (int i = 0; i < Count; i++)
				inner.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new QualifiedInfoList(inner, readOnly);
		}
	}
}

namespace Core
{
	public class QualifiedInfoCollection : ObjectCollection, System.Collections.IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection result = new QualifiedInfoCollection();
			return result;
		}
		
		public override CloneableItem CreateItem()
		{
			CloneableItem result = new QualifiedInfoCore();
			return result;
		}

		public QualifiedInfoCore GetQualifiedInfo(int index)
		{
			QualifiedInfoCore result = (QualifiedInfoCore)GetItem(index);
			return result;
		}
		
		public QualifiedInfoCollection() {}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		public override void CopyFrom(ObjectCollection source)
		{
			// Refuses any other collection type before the base copies the items.
			if (!(source is QualifiedInfoCollection))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom(source);
		}

		[System.Runtime.CompilerServices.IndexerName("QualifiedInfoItem")]
		public QualifiedInfoCore this[int index]
		{
			get { return GetQualifiedInfo(index); }
		}	
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Same wrapping scheme, for TLSConnectionInfo over ConnectionInfoCore.
	/// </summary>
	public sealed class TLSConnectionInfoList : System.ICloneable, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private System.Collections.IList m_List;
		private Core.TLSConnectionInfoCollection m_ListObj;
		private bool readOnly;

		public TLSConnectionInfoList()
		{
			m_ListObj = new TLSConnectionInfoCollection();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal TLSConnectionInfoList(System.Collections.IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int only picks this overload over the IList one.
		/// </summary>
		internal TLSConnectionInfoList(TLSConnectionInfoCollection list, bool readOnly, int dummy)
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
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			// Copying stops at the array end with no error.
			while (e.MoveNext()) {
				if (index >= array.Length)
					break;
				array.SetValue(WrapHelper(e.Current), index++);
			}
		}

		private static object Wrap(object o)
		{
			// Any non-wrapper item must be a ConnectionInfoCore, or the cast throws.
			return o is TLSConnectionInfo ? o : new TLSConnectionInfo((ConnectionInfoCore)o);
		}

		private static object Unwrap(object o)
		{
			return o is ConnectionInfoCore ? o : ((TLSConnectionInfo)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			return o == null ? null : Wrap(o);
		}

		private object UnwrapHelper(object o)
		{
			return o == null ? null : Unwrap(o);
		}

		public int Count
		{
			get
			{
				return m_List.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return m_List.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return m_List.SyncRoot;
			}
		}

		public void AddRange(TLSConnectionInfoList coll)
		{
			foreach (TLSConnectionInfo item in coll)
				Add((TLSConnectionInfo)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize
		{
			get
			{
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return readOnly;
			}
		}

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public TLSConnectionInfo this[int index]
		{
			get
			{
				return (TLSConnectionInfo)WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
		}

		public object Clone()
		{
			ObjectList inner = new ObjectList();
			// This is a deep copy into a plain ObjectList, and the read-only flag is kept.
			for (int i = 0; i < Count; i++)
				inner.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new TLSConnectionInfoList(inner, readOnly);
		}
	}
}

namespace Core
{
	[ClassInfoAttribute("TLSConnectionInfoList", "TLSConnectionInfo")]

	public class TLSConnectionInfoCollection : ObjectCollection, System.Collections.IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection result = new TLSConnectionInfoCollection();
			return result;
		}
		
		public override CloneableItem CreateItem()
		{
			// Items created here are ConnectionInfoCore, matching what the public list unwraps to.
			CloneableItem result = new ConnectionInfoCore();
			return result;
		}

		public TLSConnectionInfoCollection() {}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		public override void CopyFrom(ObjectCollection source)
		{
			// Only the same collection type may be copied from.
			if (!(source is TLSConnectionInfoCollection))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom(source);
		}
	}
}

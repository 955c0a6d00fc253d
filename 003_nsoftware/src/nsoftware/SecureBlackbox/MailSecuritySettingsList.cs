/*
 * Presents a Core SecuritySettingsCollection of MailSecurityState items to callers as an IList of
 * MailSecuritySettings. Each stored value passes through UnwrapHelper, and each returned value
 * passes through WrapHelper, or Wrap during enumeration. The helpers keep nulls as null. A
 * constructor sets the readOnly flag once. Add, Insert, Remove, RemoveAt, Clear and both indexer
 * setters check it first and throw NotSupportedException, while reads are never blocked.
 */
using System;
using System.Collections;
using sbb = Core;
namespace nsoftware.SecureBlackbox
{
	///<summary>A collection of <gridui class='MailSecuritySettings'>MailSecuritySettings</gridui> instances.</summary>
	public sealed class MailSecuritySettingsList : System.ICloneable, System.Collections.IList
	{
		/// <summary>
		/// All members work on m_List. m_ListObj only records the same list as a
		/// SecuritySettingsCollection for GetUnderlyingObject, and it stays null after the IList
		/// constructor.
		/// </summary>
		private IList m_List;
		sbb::SecuritySettingsCollection m_ListObj;
		private bool readOnly;
		/// <summary>Creates a new instance of the <gridui class='MailSecuritySettingsList'>MailSecuritySettingsList</gridui>.</summary>
		public MailSecuritySettingsList()
		{
			m_ListObj = new sbb::SecuritySettingsCollection();
			m_List = m_ListObj;
			readOnly = false;
		}
		/// <summary>Creates an instance with underlying collection.</summary>
		internal MailSecuritySettingsList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The int parameter is unused; it separates this overload from the (IList, bool) one,
		/// which would leave m_ListObj null.
		/// </summary>
		internal MailSecuritySettingsList(sbb::SecuritySettingsCollection list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList interface implementation
		/// <summary>
		/// Returns null unless the list was built by the default constructor or by the
		/// SecuritySettingsCollection overload.
		/// </summary>
		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}
	
		public int Add(object value)
		{
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(this.UnwrapHelper(value));
		}

		public bool Contains(object value)
		{
			return m_List.Contains(this.UnwrapHelper(value));
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(this.UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, this.UnwrapHelper(value));
		}

		object IList.this[int index]
		{
			get { return this.WrapHelper(m_List[index]); }
			set
			{
				if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = this.UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(this.UnwrapHelper(value));
		}

		/// <summary>
		/// Throws no bounds exception when the array is too short; copying simply ends at
		/// array.Length. With 4 items, a 4-slot array and index 2, only the first two items are
		/// written, into slots 2 and 3.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while(e.MoveNext() && index < array.Length)
				array.SetValue(this.WrapHelper(e.Current),index++);
		}

		/// <summary>
		/// Values already of the public type are returned unchanged. Others are cast to
		/// MailSecurityState, so a non-null value of another type raises InvalidCastException.
		/// </summary>
		private static object Wrap(object o)
		{
			if(o is MailSecuritySettings) return o;
			return new MailSecuritySettings((sbb::MailSecurityState)o);
		}

		/// <summary>
		/// Inverse of Wrap: a MailSecurityState is stored unchanged, and any other value is cast to
		/// MailSecuritySettings and replaced by its Unwrap() result.
		/// </summary>
		private static object Unwrap(object o)
		{
			if(o is sbb::MailSecurityState) return o;
			return ((MailSecuritySettings)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			if(o != null) return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if(o != null) return Unwrap(o);
			return null;
		}
		#endregion


		#region ICollection interface implementation
		/// <summary>Number of items in the collection.</summary>
		public int Count
		{
			get { return m_List.Count; }
		}

		/// <summary>Returns true if the collection is thread-safe.</summary>
		public bool IsSynchronized
		{
			get { return m_List.IsSynchronized; }
		}

		/// <summary>Returns an object that synchronizes access to the collection.</summary>
		public object SyncRoot
		{
			get { return m_List.SyncRoot; }
		}

		#endregion
		/// <summary>Adds the specified items to the collection.</summary>
		public void AddRange(MailSecuritySettingsList coll)
		{
			// Clones each element of coll before appending it through Add, so the readOnly check
			// runs per element and the first Add throws on a read-only list.
			foreach(MailSecuritySettings elem in coll)
				Add((MailSecuritySettings)elem.Clone());
		}

		/// <summary>Clears the collection.</summary>
		public void Clear()
		{
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		/// <summary>Returns true if the collection has a fixed size.</summary>
		public bool IsFixedSize
		{
			get { return m_List.IsFixedSize; }
		}

		/// <summary>Returns true if the collection is read-only.</summary>
		public bool IsReadOnly
		{
			// Reports this wrapper's own flag, not the inner list's IsReadOnly.
			get { return readOnly; }
		}

		/// <summary>Removes the item with the specified index.</summary>
		public void RemoveAt(int index)
		{
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>Returns or sets the item at the specified index.</summary>
		public MailSecuritySettings this[int index]
		{
			get { return (MailSecuritySettings)this.WrapHelper(m_List[index]); }
			set
			{
				if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = this.UnwrapHelper(value);
			}
		}

		/// <summary>Returns an enumerator for this collection.</summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new sbb::ConvertingEnumerator(m_List.GetEnumerator(), new sbb::ObjectTransformEvent(Wrap));
		}
		
		/// <summary>Creates a copy of this object.</summary>
		public object Clone()
		{
			// The copy holds the unwrapped Clone() result of each element in a new ObjectList,
			// keeping null slots and the readOnly flag. It is built with the IList constructor, so
			// its GetUnderlyingObject returns null.
			sbb::ObjectList newList = new sbb::ObjectList();
   			for(int i = 0; i < this.Count; i++) 
      			newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
   			return new MailSecuritySettingsList(newList, readOnly);
		}
	}
}
namespace Core {
using System;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography;
using system = global::System;
using sbUtils = nsoftware.SecureBlackbox;
/// <summary>
/// Inner collection type created by the default MailSecuritySettingsList constructor.
/// CreateInstance and CreateItem give ObjectCollection new SecuritySettingsCollection and
/// MailSecurityState objects.
/// </summary>
public class SecuritySettingsCollection : ObjectCollection, IList
{
    public override ObjectCollection CreateInstance()
    {ObjectCollection a = null;
       a = new SecuritySettingsCollection();
       return a;
    }
    public override CloneableItem CreateItem()
    {CloneableItem a = null;
       a = new MailSecurityState();
       return a;
    }
       public SecuritySettingsCollection() : base()
    {}
    public override void DisposeManaged()
    {base.DisposeManaged();
    }
}
}

/*
 * Keeps an event's recurrence rule, dates, exception data and recurrence id as strings in a
 * ContactRecord, and adds a list type that presents an IList of ContactRecord objects as
 * CalRecurrence items. Each property forwards to one record accessor, for example Dates to the
 * full-name field and Rule to the organization field, and rethrows NativeException as
 * BribeNexException. The list unwraps values to records when storing and wraps records in new
 * CalRecurrence objects when reading. Wrapper identity therefore changes from read to read, while
 * the record underneath is shared.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
using Asn1Support;

#endregion

namespace nsoftware.BribeNex {
	/// <summary>
	/// Wraps one ContactRecord holding an event's recurrence rule, dates and exceptions. Engine
	/// NativeException failures are rethrown as BribeNexException.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CalRecurrence : ICloneable, IDisposable, IDescriptiveProps {
		/// <summary>
		/// This is the record behind all five properties. It becomes null after Dispose, and any
		/// later property access then fails with NullReferenceException instead of
		/// BribeNexException.
		/// </summary>
		private ContactRecord obj;
		public CalRecurrence() {
			obj = new ContactRecord(); 
		}
		
		/// <summary>
		/// Wraps the given record without copying it, so changes made through this wrapper are
		/// visible wherever that record is held.
		/// </summary>
		internal CalRecurrence(ContactRecord obj) {
			this.obj = obj;
		}

		internal ContactRecord Unwrap() { return obj; }
		

		/// <summary>
		/// Stored in the record's full-name field. The string is passed through here without
		/// parsing or checks.
		/// </summary>
		[DefaultValue("")]
		public String Dates {
			get {
				try {
			 		return obj.GetFullName();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetFullName(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		[DefaultValue("")]
		public String ExceptionDates {
			get {
				try {
			 		return obj.GetEmail();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetEmail(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		[DefaultValue("")]
		public String ExceptionRule {
			get {
				try {
			 		return obj.GetPhone();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetPhone(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		[DefaultValue("")]
		public String RecurrenceId {
			get {
				try {
			 		return obj.GetAddress();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetAddress(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		[DefaultValue("")]
		public String Rule {
			get {
				try {
			 		return obj.GetOrganization();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetOrganization(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>
		/// Disposes the record only when it implements IDisposable and then clears the reference,
		/// so repeated calls are harmless.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable)
				((IDisposable)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Calls the record's Clone and wraps the result. After Dispose this throws, because obj is
		/// null.
		/// </summary>
		public object Clone() {
			return new CalRecurrence((ContactRecord)(obj.Clone()));
		}


		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() { if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps(); else return new string[0]; }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() { return obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize(); }
	}

	public sealed class CalRecurrenceList : IList<CalRecurrence>, IList, ICloneable {
		/// <summary>
		/// Holds ContactRecord objects; CalRecurrence wrappers exist only while they are being
		/// passed in or read out.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal CalRecurrenceList(IList list, bool readOnly) {
			this.m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Checks the read-only flag before converting the value. Only this Add overload turns a
		/// NativeException from the list into BribeNexException.
		/// </summary>
		public void Add(CalRecurrence value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			try {
				m_List.Add(UnwrapHelper(value));
			} catch (NativeException e) { throw new BribeNexException(e); }
		}

		public bool Contains(CalRecurrence value) { return m_List.Contains(UnwrapHelper(value)); }

		public int IndexOf(CalRecurrence value) { return m_List.IndexOf(UnwrapHelper(value)); }

		public void Insert(int index, CalRecurrence value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Contains runs before Remove, so the result reports whether the record was present before
		/// removal.
		/// </summary>
		public bool Remove(CalRecurrence value) { 
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			bool containsBack = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return containsBack;
		}

		/// <summary>
		/// Uses the typed enumerator, whose items are already wrapped; WrapHelper then passes them
		/// through. Copying stops silently once index reaches the array length.
		/// </summary>
		public void CopyTo(CalRecurrence[] array, int index) {
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<CalRecurrence> GetEnumerator() {
			return new CalRecurrenceEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}


		/// <summary>
		/// Returns whatever index the underlying list reports for the new element.
		/// </summary>
		public int Add(object value) { 
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }

		public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }

		public void Insert(int index, object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// The object indexer gives the same wrapping and read-only behaviour as the typed indexer,
		/// for code that only sees IList.
		/// </summary>
		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); 
			}
		}

		public void Remove(object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value)); 
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}


		/// <summary>
		/// Wrap and Unwrap each accept both forms. Any other type fails the cast with
		/// InvalidCastException.
		/// </summary>
		private static object Wrap(object o) { return (o is CalRecurrence) ? o : new CalRecurrence((ContactRecord)o); }

		private static object Unwrap(object o) { return (o is ContactRecord) ? o : ((CalRecurrence)o).Unwrap(); }

		private object WrapHelper(object o) { return o == null ? null : Wrap(o); }
		
		private object UnwrapHelper(object o) { return o == null ? null : Unwrap(o); }


		public int Count { get { return m_List.Count; } }

		int ICollection<CalRecurrence>.Count { get { return Count; } }
		int ICollection.Count { get { return Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// Each source item is cloned before being added, so later edits to the source items do not
		/// reach this list through shared wrappers.
		/// </summary>
		public void AddRange(CalRecurrenceList coll) {
			foreach (CalRecurrence obj in coll)
				Add((CalRecurrence)obj.Clone());
		}

		public void Clear() { 
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear(); 
		}
		void ICollection<CalRecurrence>.Clear() { Clear(); }
		void IList.Clear() { Clear(); }

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		bool ICollection<CalRecurrence>.IsReadOnly { get { return IsReadOnly; } }
		bool IList.IsReadOnly { get { return IsReadOnly; } }

		public void RemoveAt(int index) { 
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index); 
		}
		void IList<CalRecurrence>.RemoveAt(int index) { RemoveAt(index); }
		void IList.RemoveAt(int index) { RemoveAt(index); }

		/// <summary>
		/// The getter wraps on every read. The setter stores the unwrapped record, so assigning a
		/// wrapper puts its record, not the wrapper, into the list.
		/// </summary>
		public CalRecurrence this[int index] {
			get { return (CalRecurrence)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		/// <summary>
		/// The copy is a fresh ObjectList of cloned records with nulls preserved. It keeps this
		/// list's read-only flag.
		/// </summary>
		public object Clone() {
			ObjectList newlist = new ObjectList();
			for (int i = 0; i < this.Count; i++) { newlist.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); }
			return new CalRecurrenceList(newlist, this.readOnly);
		}
	}
}

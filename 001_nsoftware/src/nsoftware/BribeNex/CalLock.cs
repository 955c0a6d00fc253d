/*
 * Exposes lock request settings as properties over a ComponentBinding, and adds a list type that
 * presents an IList of raw bindings as CalLock items. Each getter and setter calls one binding
 * accessor inside a try block, so engine errors reach callers as BribeNexException. The list
 * stores only bindings. Values are unwrapped on the way in and wrapped in a fresh CalLock on every
 * read, so edits made through a wrapper taken from the list change the stored element. Copies at
 * both levels go through the binding's own Clone.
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
	/// Wraps one ComponentBinding. Every property reads and writes straight through to it, and
	/// engine NativeException failures are rethrown as BribeNexException.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CalLock : ICloneable, IDisposable, IDescriptiveProps {
		/// <summary>
		/// This is the single binding behind every property. Dispose sets it to null, and any later
		/// property access then throws NullReferenceException, which the NativeException handlers
		/// do not convert.
		/// </summary>
		private ComponentBinding obj;
		public CalLock() {
			obj = new ComponentBinding(); 
		}
		
		/// <summary>
		/// Used by the list and by Clone to wrap an existing binding without copying it, so the
		/// wrapper and its source share the same instance.
		/// </summary>
		internal CalLock(ComponentBinding obj) {
			this.obj = obj;
		}

		internal ComponentBinding Unwrap() { return obj; }
		

		/// <summary>LockType is the type of lock being requested.</summary>
		[DefaultValue("write")]
		public String LockType {
			get {
				try {
			 		return obj.GetComment();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetComment(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>Owner is the owner of the lock.</summary>
		[DefaultValue("")]
		public String Owner {
			get {
				try {
			 		return obj.GetUid();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetUid(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>Scope is the lock request scope.</summary>
		[DefaultValue("")]
		public String Scope {
			get {
				try {
			 		return obj.GetLocation();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetLocation(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>Timeout specifies requested lock timeout.</summary>
		[DefaultValue(0)]
		public int Timeout {
			// Timeout is backed by the binding's priority integer. The DefaultValue of 0 only
			// informs designers and serialization; the starting value comes from the binding.
			get {
				try {
			 		return obj.GetPriority();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetPriority(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>Token is the lock token.</summary>
		[DefaultValue("")]
		public String Token {
			get {
				try {
			 		return obj.GetTitle();
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
			set {
				try {
			 		obj.SetTitle(value);
				}
				catch(NativeException __ex) { throw new BribeNexException(__ex); }
			}
		}

		/// <summary>
		/// Disposes the binding only if it implements IDisposable, then drops the reference. A
		/// second call does nothing because obj is already null.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable)
				((IDisposable)obj).Dispose();
			obj = null;
		}

		public object Clone() {
			return new CalLock((ComponentBinding)(obj.Clone()));
		}


		/// <summary>
		/// Returns an empty array when the binding does not implement IDescriptiveProps, which
		/// includes the case after Dispose, since a null obj fails the type test.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() { if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps(); else return new string[0]; }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() { return obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize(); }
	}

	public sealed class CalLockList : IList<CalLock>, IList, ICloneable {
		/// <summary>
		/// Holds raw bindings. Wrap and Unwrap also pass either form through unchanged, so a list
		/// that already contains CalLock objects still works.
		/// </summary>
		private IList m_List;
		/// <summary>
		/// Fixed at construction. Each mutator checks it first and throws NotSupportedException
		/// before m_List is touched.
		/// </summary>
		private bool readOnly;

		internal CalLockList(IList list, bool readOnly) {
			this.m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Only this overload converts a NativeException raised by the underlying list into a
		/// BribeNexException.
		/// </summary>
		public void Add(CalLock value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			try {
				m_List.Add(UnwrapHelper(value));
			} catch (NativeException e) { throw new BribeNexException(e); }
		}

		/// <summary>
		/// Comparison runs on the unwrapped binding, so a different CalLock wrapping the same
		/// binding still matches.
		/// </summary>
		public bool Contains(CalLock value) { return m_List.Contains(UnwrapHelper(value)); }

		public int IndexOf(CalLock value) { return m_List.IndexOf(UnwrapHelper(value)); }

		public void Insert(int index, CalLock value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Returns whether the binding was present just before the removal call.
		/// </summary>
		public bool Remove(CalLock value) { 
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			bool containsBack = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return containsBack;
		}

		/// <summary>
		/// Stops when the array is full instead of throwing. For example, with 5 items, an array of
		/// length 3 and index 1, only the first two items are copied, into slots 1 and 2.
		/// </summary>
		public void CopyTo(CalLock[] array, int index) {
			IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<CalLock> GetEnumerator() {
			return new CalLockEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}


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
		/// Passes an existing CalLock through unchanged; anything else is cast to ComponentBinding,
		/// so an element of another type raises InvalidCastException.
		/// </summary>
		private static object Wrap(object o) { return (o is CalLock) ? o : new CalLock((ComponentBinding)o); }

		private static object Unwrap(object o) { return (o is ComponentBinding) ? o : ((CalLock)o).Unwrap(); }

		private object WrapHelper(object o) { return o == null ? null : Wrap(o); }
		
		/// <summary>
		/// Null maps to null in both directions, so null elements can be stored and read back as
		/// null.
		/// </summary>
		private object UnwrapHelper(object o) { return o == null ? null : Unwrap(o); }


		public int Count { get { return m_List.Count; } }

		int ICollection<CalLock>.Count { get { return Count; } }
		int ICollection.Count { get { return Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// Adds clones rather than the source wrappers. If this list is read-only, the first Add
		/// throws.
		/// </summary>
		public void AddRange(CalLockList coll) {
			foreach (CalLock obj in coll)
				Add((CalLock)obj.Clone());
		}

		public void Clear() { 
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear(); 
		}
		void IList.Clear() { Clear(); }
		void ICollection<CalLock>.Clear() { Clear(); }

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		bool ICollection<CalLock>.IsReadOnly { get { return IsReadOnly; } }
		bool IList.IsReadOnly { get { return IsReadOnly; } }

		public void RemoveAt(int index) { 
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index); 
		}
		void IList<CalLock>.RemoveAt(int index) { RemoveAt(index); }
		void IList.RemoveAt(int index) { RemoveAt(index); }

		public CalLock this[int index] {
			// Each read builds a new wrapper, so two reads of one index return different CalLock
			// objects over the same binding.
			get { return (CalLock)WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		/// <summary>
		/// Builds a new ObjectList from the unwrapped clone of each element. Nulls stay null, and
		/// the read-only flag carries over, so a clone of a read-only list is also read-only.
		/// </summary>
		public object Clone() {
			ObjectList newlist = new ObjectList();
			for (int i = 0; i < this.Count; i++) { newlist.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); }
			return new CalLockList(newlist, this.readOnly);
		}
	}
}

/*
 * Wraps a native earnings record from App.Transactions in a public EmployeeEarnings object whose
 * string properties read and write that record directly. EmployeeEarningsList presents an IList of
 * native records as a typed list. Values going in are unwrapped to the native record, and values
 * coming out are wrapped in a new EmployeeEarnings around the same record, so edits made through a
 * wrapper change the stored element. A read-only flag fixed at construction blocks every change to
 * the list, while reads, searches and copies stay allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;


namespace nsoftware.ZenviRio {
	// Represents an element of QBEmployeeEarningsSet
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EmployeeEarnings : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps
	{
		/// <summary>
		/// The native record that every property reads and writes. Dispose sets it to null, so a
		/// disposed wrapper must not be used again.
		/// </summary>
		private App.Transactions.Earnings obj = null;

		public EmployeeEarnings() {
			obj = new App.Transactions.Earnings();
		}

		/// <summary>
		/// Adopts the given native record without copying it, so the list and every wrapper it
		/// hands out for one element share that record.
		/// </summary>
		internal EmployeeEarnings(App.Transactions.Earnings _obj) {
			this.obj = _obj;
		}

		internal App.Transactions.Earnings Unwrap() {
			return obj;
		}

		
		// Earnings rate (rate amount, without adjustment.
		[DefaultValue("")]
		public string Rate {
			// Each accessor converts the native exception into ZenviRioException, and lets other
			// exception types pass through unchanged.
			get {
				try {
					return obj.GetRate();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetRate(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The rate percentage.
		[DefaultValue("")]
		public string RatePercent {
			get {
				try {
					return obj.GetRatePercent();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetRatePercent(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The ID of the Wage Earning assigned by Quickbooks.
		[DefaultValue("")]
		public string WageId {
			get {
				try {
					return obj.GetPayrollItemWageId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetPayrollItemWageId(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The name of the Wage Earning.
		[DefaultValue("")]
		public string WageName {
			get {
				try {
					return obj.GetPayrollItemWageName();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetPayrollItemWageName(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}


	
		/// <summary>
		/// Disposes the native record only if its type implements IDisposable, and drops the
		/// reference in either case.
		/// </summary>
		public void Dispose() {
			if (obj != null && (object)obj is System.IDisposable) ((System.IDisposable)(object)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Clones the native record, so later edits to the copy and to the original do not affect
		/// each other.
		/// </summary>
		public Object Clone() {
			return new EmployeeEarnings((App.Transactions.Earnings) obj.Clone());
		}
				

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Forwards to the native record when it supports descriptive properties; otherwise it
			// reports an empty array.
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			else return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
			else return false;
		}
	}

	public sealed class EmployeeEarningsList : System.ICloneable, IList<EmployeeEarnings>, IList
	{
		/// <summary>
		/// Holds native records, not wrappers, and is the very list passed to the constructor, so
		/// changes here show through any other reference to it.
		/// </summary>
		private IList m_List = null;
		private bool readOnly = false;

		internal EmployeeEarningsList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(EmployeeEarnings value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(EmployeeEarnings value){
			return (m_List.Contains(UnwrapHelper(value)));
		}

		public int  IndexOf(EmployeeEarnings value){
			return ( m_List.IndexOf(UnwrapHelper(value)) );
		}

		public void Insert(int index, EmployeeEarnings value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Reports whether the native record was present before removing it. A wrapper around an
		/// existing element gives true and Count drops by one; an unknown record gives false and
		/// leaves the list as it was.
		/// </summary>
		public bool Remove(EmployeeEarnings value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			bool contained =  m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contained;

		}

		/// <summary>
		/// Copies from index onward and stops quietly when the list or the array runs out. With
		/// three elements, an array of length four and index 2, only the first two are copied, into
		/// slots 2 and 3.
		/// </summary>
		public void CopyTo(EmployeeEarnings[] array, int index){
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}


		public IEnumerator<EmployeeEarnings> GetEnumerator() {
			return new EmployeeEarningsEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}

		public int Add(Object value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(Object value){
			return (m_List.Contains(UnwrapHelper(value)));
		}

		public int IndexOf(Object value){
			return ( m_List.IndexOf(UnwrapHelper(value)) );
		}

		public void Insert(int index, Object value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index]{
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		public void Remove(Object value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Returns an existing wrapper unchanged and casts anything else to the native record, so a
		/// value of any other type fails with InvalidCastException.
		/// </summary>
		private static object Wrap(object o){
			if (o is EmployeeEarnings) return o;
			else return new EmployeeEarnings((App.Transactions.Earnings)o);
		}

		/// <summary>
		/// Every search, insert and set goes through here. Contains and IndexOf therefore compare
		/// native records, and two distinct wrappers around one record both match it.
		/// </summary>
		private static object Unwrap(object o){
			if (o is App.Transactions.Earnings) return o;
			else return ((EmployeeEarnings)o).Unwrap();
		}


		private object WrapHelper(object o){
			return (o == null)? null : Wrap(o);
		}

		private object UnwrapHelper(object o){
			return (o == null)? null : Unwrap(o);
		}


		public int Count{
			get { return m_List.Count; }
		}

		public bool IsSynchronized{
			get { return m_List.IsSynchronized; }
		}

		public object SyncRoot{
			get { return m_List.SyncRoot; }
		}
		
		/// <summary>
		/// Adds clones, so the two lists share no native records afterwards. Each item goes through
		/// Add, so a read-only target throws on the first item.
		/// </summary>
		public void AddRange(EmployeeEarningsList coll){
			foreach (EmployeeEarnings coll_item in coll)
				Add((EmployeeEarnings)coll_item.Clone());
		}
		
		
		public void Clear(){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}


		public bool IsFixedSize{
			get { return m_List.IsFixedSize; }
		}

		public bool IsReadOnly{
			get { return readOnly; }
		}

		public void RemoveAt(int index){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public EmployeeEarnings this[int index]{
			get { return (EmployeeEarnings) WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}



		IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}

		/// <summary>
		/// Builds a deep copy in a new NativeList: each element is cloned and unwrapped, null slots
		/// stay null, and the copy keeps this list's read-only flag.
		/// </summary>
		public Object Clone(){
			App.Transactions.NativeList tmp = new App.Transactions.NativeList();
			for (int i = 0; i < this.Count; i++)
			{
				tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new EmployeeEarningsList(tmp, readOnly);
		}

	}

}

/*
 * Wraps a native time-off accrual record in a public EmployeeTimeOff object whose properties read
 * and write that record directly. Hour figures and the start date pass through as strings, the
 * period as an AccrualPeriods value and the yearly reset as a bool. Native exceptions from any
 * accessor are rethrown as ZenviRioException. EmployeeTimeOffList shows an IList of native records
 * as a typed list: it unwraps values on the way in and wraps each read in a new EmployeeTimeOff
 * around the same record. Each change to the list checks the read-only flag first and throws
 * NotSupportedException before the backing list is touched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;


namespace nsoftware.ZenviRio {
	// Represents an element of QBEmployeeTimeOffSet
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EmployeeTimeOff : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps
	{
		/// <summary>
		/// Null after Dispose, after which any property access fails.
		/// </summary>
		private App.Transactions.AccrualHours obj = null;

		public EmployeeTimeOff() {
			obj = new App.Transactions.AccrualHours();
		}

		/// <summary>
		/// Shares the given native record rather than copying it, so edits through this wrapper
		/// change the list element it came from.
		/// </summary>
		internal EmployeeTimeOff(App.Transactions.AccrualHours _obj) {
			this.obj = _obj;
		}

		internal App.Transactions.AccrualHours Unwrap() {
			return obj;
		}

		
		// Time off accrual period. (Week, Month, Year)
		[DefaultValue(AccrualPeriods.stNone)]
		public AccrualPeriods AccrualPeriod {
			get {
				try {
					// The native int is cast straight to AccrualPeriods, and casting an int to an
					// enum does no range check, so a number with no named member still comes back
					// as an unnamed value.
					return (AccrualPeriods) obj.GetAccrualPeriod();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					// Sends the enum's underlying int, so the native record receives any
					// AccrualPeriods value, named or not, with no check in this wrapper.
					obj.SetAccrualPeriod((int) value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The date the time off accrual begins.
		[DefaultValue("")]
		public string AccrualStartDate {
			get {
				try {
					return obj.GetAccrualStartDate();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetAccrualStartDate(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// Time off Accrued?
		[DefaultValue("")]
		public string Accrued {
			get {
				try {
					return obj.GetHoursAccrued();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetHoursAccrued(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// Time off Available?
		[DefaultValue("")]
		public string Available {
			get {
				try {
					return obj.GetHoursAvailable();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetHoursAvailable(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// Maximum time off accrued.
		[DefaultValue("")]
		public string MaximumTime {
			get {
				try {
					return obj.GetMaximumHours();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetMaximumHours(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// Does time off resets each year?
		[DefaultValue(false)]
		public bool ResetsEachYear {
			// Like the string properties, this converts the native exception into ZenviRioException.
			get {
				try {
					return obj.GetIsResettingEachYear();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetIsResettingEachYear(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// Time off used?
		[DefaultValue("")]
		public string Used {
			get {
				try {
					return obj.GetHoursUsed();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetHoursUsed(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}


	
		/// <summary>
		/// Calls Dispose on the native record only if it implements IDisposable, then clears the
		/// reference either way.
		/// </summary>
		public void Dispose() {
			if (obj != null && (object)obj is System.IDisposable) ((System.IDisposable)(object)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// The clone wraps a copied native record, so editing it leaves this object unchanged.
		/// </summary>
		public Object Clone() {
			return new EmployeeTimeOff((App.Transactions.AccrualHours) obj.Clone());
		}
				

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			else return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
			else return false;
		}
	}

	public sealed class EmployeeTimeOffList : System.ICloneable, IList<EmployeeTimeOff>, IList
	{
		/// <summary>
		/// Backing store of native records. It is the caller's list itself, not a copy.
		/// </summary>
		private IList m_List = null;
		private bool readOnly = false;

		internal EmployeeTimeOffList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(EmployeeTimeOff value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(EmployeeTimeOff value){
			return (m_List.Contains(UnwrapHelper(value)));
		}

		public int  IndexOf(EmployeeTimeOff value){
			return ( m_List.IndexOf(UnwrapHelper(value)) );
		}

		public void Insert(int index, EmployeeTimeOff value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// The return value comes from a Contains check made before the removal, so it is false,
		/// and the list unchanged, when the record was absent.
		/// </summary>
		public bool Remove(EmployeeTimeOff value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			bool contained =  m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contained;

		}

		/// <summary>
		/// Stops without an error once the array is full. For example, with two elements, an array
		/// of length three and index 2, only the first element is copied, into slot 2.
		/// </summary>
		public void CopyTo(EmployeeTimeOff[] array, int index){
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}


		public IEnumerator<EmployeeTimeOff> GetEnumerator() {
			return new EmployeeTimeOffEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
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
		/// Passes existing wrappers through unchanged and wraps anything else after casting it to
		/// the native record, so a value of any other type throws InvalidCastException.
		/// </summary>
		private static object Wrap(object o){
			if (o is EmployeeTimeOff) return o;
			else return new EmployeeTimeOff((App.Transactions.AccrualHours)o);
		}

		/// <summary>
		/// Lookups therefore go by native record, so Contains finds an element through any wrapper
		/// that holds its record.
		/// </summary>
		private static object Unwrap(object o){
			if (o is App.Transactions.AccrualHours) return o;
			else return ((EmployeeTimeOff)o).Unwrap();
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
			// Synchronization is that of the backing list; the wrapper adds no locking of its own.
			get { return m_List.IsSynchronized; }
		}

		public object SyncRoot{
			get { return m_List.SyncRoot; }
		}
		
		/// <summary>
		/// Adds a clone of each item, so the two lists share no native records afterwards. Add's
		/// read-only check applies to each one.
		/// </summary>
		public void AddRange(EmployeeTimeOffList coll){
			foreach (EmployeeTimeOff coll_item in coll)
				Add((EmployeeTimeOff)coll_item.Clone());
		}
		
		
		public void Clear(){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}


		public bool IsFixedSize{
			get { return m_List.IsFixedSize; }
		}

		/// <summary>
		/// Reports this wrapper's own flag, not the backing list's IsReadOnly.
		/// </summary>
		public bool IsReadOnly{
			get { return readOnly; }
		}

		public void RemoveAt(int index){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>
		/// When the backing list holds native records, each read builds a new wrapper, so two reads
		/// of one index are different objects that still edit the same native record.
		/// </summary>
		public EmployeeTimeOff this[int index]{
			get { return (EmployeeTimeOff) WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}



		IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}

		/// <summary>
		/// Deep copy: each element is cloned and unwrapped into a new NativeList, null slots stay
		/// null, and the read-only flag carries over.
		/// </summary>
		public Object Clone(){
			App.Transactions.NativeList tmp = new App.Transactions.NativeList();
			for (int i = 0; i < this.Count; i++)
			{
				tmp.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new EmployeeTimeOffList(tmp, readOnly);
		}

	}

}

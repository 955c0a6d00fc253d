using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;


namespace nsoftware.ZenviRio {
	// Represents an element of QBDepositLineSet
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DepositLine : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps
	{
		/// <summary>
		/// The record every property reads and writes. Unwrap hands out this same instance, so
		/// lists and callers that hold it share its state with this wrapper.
		/// </summary>
		private App.Transactions.DepositLine2 obj = null;

		public DepositLine() {
			obj = new App.Transactions.DepositLine2();
		}

		/// <summary>
		/// Wraps an existing record without copying it. Lists use this to give callers a view of
		/// the record they store.
		/// </summary>
		internal DepositLine(App.Transactions.DepositLine2 _obj) {
			this.obj = _obj;
		}

		internal App.Transactions.DepositLine2 Unwrap() {
			return obj;
		}

		
		// The ID of the Account in QuickBooks.
		//  This is the account this deposit assigns the deposit amount to.
		[DefaultValue("")]
		public string AccountId {
			// Every accessor catches only the toolkit's native exception and rethrows it as
			// ZenviRioException, so callers need to handle only the public exception type.
			get {
				try {
					return obj.GetAccountId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetAccountId(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The name of the Account in QuickBooks.
		[DefaultValue("")]
		public string AccountName {
			get {
				try {
					return obj.GetAccountName();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetAccountName(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The amount of this line of the deposit.
		// The units of currency of the amount must match the currency of the deposit.
		[DefaultValue("")]
		public string Amount {
			get {
				try {
					return obj.GetAmount();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetAmount(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The check number, if this line is paid by check.
		[DefaultValue("")]
		public string CheckNumber {
			get {
				try {
					return obj.GetCheckNumber();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetCheckNumber(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The ID of the Class in QuickBooks.
		[DefaultValue("")]
		public string ClassId {
			get {
				try {
					return obj.GetClassId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetClassId(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The name of the Class in QuickBooks.
		[DefaultValue("")]
		public string ClassName {
			get {
				try {
					return obj.GetClassName();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetClassName(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The ID of the entity (customer, vendor, or employee) associated with this line.
		//  The entity is optional. If an entity is specified for any lines of a deposit,
		//  the lines that specify entities must all be of the same type (customer, vendor, or employee).
		[DefaultValue("")]
		public string EntityId {
			get {
				try {
					return obj.GetEntityId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetEntityId(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The name of the entity (customer, vendor, or employee) associated with this line.
		//  The entity is optional. If an entity is specified for any lines of a deposit,
		//  the lines that specify entities must all be of the same type (customer, vendor, or employee).
		[DefaultValue("")]
		public string EntityName {
			get {
				try {
					return obj.GetEntityName();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetEntityName(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The ID of this line assigned by QuickBooks. This piece of data is returned, and then can be used for updates to the line.
		[DefaultValue("")]
		public string LineId {
			get {
				try {
					return ((App.Transactions.AddModField)obj).GetDateValue();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetDateValue(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// A memo or note associated with this line in the deposit.
		[DefaultValue("")]
		public string Memo {
			get {
				try {
					return obj.GetMemo();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetMemo(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The ID of the originating payment transaction in QuickBooks for undeposited funds.
		[DefaultValue("")]
		public string PaymentId {
			get {
				try {
					return obj.GetPaymentTxnId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetPaymentTxnId(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The ID of the originating payment line in QuickBooks for undeposited funds.
		[DefaultValue("")]
		public string PaymentLineId {
			get {
				try {
					return obj.GetPaymentTxnLineId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetPaymentTxnLineId(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The ID of the BillPaymentMethod in QuickBooks.
		//  This is optional, and is used to set the method of payment for this line in the deposit.
		//  e.g. Credit Card, Cash, etc.
		[DefaultValue("")]
		public string PaymentMethodId {
			get {
				try {
					return obj.GetPaymentMethodId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetPaymentMethodId(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}

		// The name of the PaymentMethod in QuickBooks.
		[DefaultValue("")]
		public string PaymentMethodName {
			get {
				try {
					return obj.GetPaymentMethodName();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
			set {
				try {
					obj.SetPaymentMethodName(value);
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}


		// The RefNumber of the originating payment transaction in QuickBooks for undeposited funds.
		[DefaultValue("")]
		public string RefId {
			get {
				try {
					return obj.GetTxnId();
				} catch(App.Transactions.NativeException  e) {
					throw new ZenviRioException(e);
				}
			}
		}


	
		/// <summary>
		/// Setting obj to null makes a second Dispose call do nothing. Any member used after
		/// Dispose has no record to work on.
		/// </summary>
		public void Dispose() {
			if (obj != null && (object)obj is System.IDisposable) ((System.IDisposable)(object)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// The new wrapper holds whatever obj.Clone returns, not this wrapper's record.
		/// </summary>
		public Object Clone() {
			return new DepositLine((App.Transactions.DepositLine2) obj.Clone());
		}
				

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// If the record does not implement IDescriptiveProps, this returns an empty array
			// rather than null.
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			else return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// If the record does not implement IDescriptiveProps, this reports that nothing should
			// be serialized.
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
			else return false;
		}
	}

	/// <summary>
	/// Stores raw records, not wrappers. Each read wraps the record in a new DepositLine, so two
	/// reads of one index give different wrapper objects over the same record.
	/// </summary>
	public sealed class DepositLineList : System.ICloneable, IList<DepositLine>, IList
	{
		private IList m_List = null;
		private bool readOnly = false;

		/// <summary>
		/// The list is used as given, not copied. The readOnly flag is fixed here and checked by
		/// every mutating member.
		/// </summary>
		internal DepositLineList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(DepositLine value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// A null value is stored as null, since UnwrapHelper passes null through.
			m_List.Add(UnwrapHelper(value));
		}
		
		public bool Contains(DepositLine value){
			// Compares by the unwrapped record, so a wrapper matches if it wraps the same stored
			// record, even when the wrapper itself is a different object.
			return (m_List.Contains(UnwrapHelper(value)));
		}

		public int  IndexOf(DepositLine value){
			return ( m_List.IndexOf(UnwrapHelper(value)) );
		}

		public void Insert(int index, DepositLine value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(DepositLine value){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// The inner IList.Remove returns nothing, so the presence check comes first to give a
			// bool result. A value that is absent returns false and leaves the list unchanged.
			bool contained =  m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contained;

		}

		/// <summary>
		/// Stops quietly at the end of the array instead of throwing. For example, with an array of
		/// length 3, index 1 and 5 items, only the first 2 items are copied, into slots 1 and 2.
		/// </summary>
		public void CopyTo(DepositLine[] array, int index){
			IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}


		public IEnumerator<DepositLine> GetEnumerator() {
			// The enumerator wraps each stored record through Wrap as it is read.
			return new DepositLineEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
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

		/// <summary>
		/// This reads the inner list directly, with the same silent stop at the end of the array as
		/// the typed overload.
		/// </summary>
		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// The inner list may already hold wrappers, for example after Add(object) with a wrapper
		/// whose Unwrap result was stored. Those are returned as they are, and anything else is
		/// cast to the record type.
		/// </summary>
		private static object Wrap(object o){
			if (o is DepositLine) return o;
			else return new DepositLine((App.Transactions.DepositLine2)o);
		}

		/// <summary>
		/// Accepts either a raw record or a wrapper. Any other type fails the cast with
		/// InvalidCastException.
		/// </summary>
		private static object Unwrap(object o){
			if (o is App.Transactions.DepositLine2) return o;
			else return ((DepositLine)o).Unwrap();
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
		/// Adds clones, so the two lists never share records. On a read-only list, the first Add
		/// throws before anything is added.
		/// </summary>
		public void AddRange(DepositLineList coll){
			foreach (DepositLine coll_item in coll)
				Add((DepositLine)coll_item.Clone());
		}
		
		
		public void Clear(){
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}


		/// <summary>
		/// Fixed size is decided by the inner list and is independent of the readOnly flag.
		/// </summary>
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

		public DepositLine this[int index]{
			get { return (DepositLine) WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}



		IEnumerator IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}

		/// <summary>
		/// Builds a new native list of cloned records. The copy keeps this list's read-only
		/// setting, so cloning a read-only list gives a read-only copy.
		/// </summary>
		public Object Clone(){
			App.Transactions.NativeList tmp = new App.Transactions.NativeList();
			for (int i = 0; i < this.Count; i++)
			{
				tmp.Add(((DepositLine)this[i].Clone()).Unwrap());
			}
			return new DepositLineList(tmp, readOnly);
		}

	}

}

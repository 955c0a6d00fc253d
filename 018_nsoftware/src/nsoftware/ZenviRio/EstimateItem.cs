/*
 * Wraps an App.Transactions.MarkupLineItem in EstimateItem, whose string properties forward each
 * read and write to the wrapped object and turn NativeException into ZenviRioException.
 * EstimateItemList shows an untyped IList of MarkupLineItem objects as a list of EstimateItem.
 * Values going in are unwrapped to the stored object, and values coming out get a new EstimateItem
 * on every read, so a wrapper taken from the list shares the stored item rather than copying it. A
 * read-only flag, set at construction, makes every mutating list call throw NotSupportedException.
 * Clone on either type goes through the underlying item's Clone.
 */
using System;
using System.ComponentModel;

namespace nsoftware.ZenviRio{

	/// <summary>
	///   The EstimateItem type.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class EstimateItem : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps {
		
		/// <summary>
		/// The wrapped line item that every property reads and writes. It is null only after
		/// Dispose, and from then on property access and Clone throw NullReferenceException, not
		/// ZenviRioException.
		/// </summary>
		private App.Transactions.MarkupLineItem obj = null;
		
		/// <summary>
		///   Creates a new EstimateItem with the default configuration.
		/// </summary>
		public EstimateItem() {
			obj = new App.Transactions.MarkupLineItem();
		}
		
		/// <summary>
		/// Keeps the given item without copying it, so changes through this wrapper are seen by
		/// anyone else holding the same object; EstimateItemList.Wrap builds its wrappers with this
		/// constructor.
		/// </summary>
		internal EstimateItem(App.Transactions.MarkupLineItem obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Returns the held object itself, not a copy, so a list that stores it and this wrapper
		/// keep pointing at one item; after Dispose it returns null.
		/// </summary>
		internal App.Transactions.MarkupLineItem Unwrap() {
			return obj;
		}
		
		[DefaultValue("")]
		 public string Aggregate {
			get {
				// Only NativeException is converted to ZenviRioException. Any other exception, such as
				// an InvalidCastException from this cast, reaches the caller unchanged. The same
				// pattern holds for every property.
				try { return ((App.Transactions.ValueField)obj).GetAggregate();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetCachedValue(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string Amount {
			get {
				try { return obj.GetAmount();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { ((App.Transactions.ItemLine2)obj).SetAmount(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string ClassId {
			get {
				try { return obj.GetClassId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetClassId(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string ClassName {
			get {
				try { return obj.GetClassName();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { ((App.Transactions.ItemLine2)obj).SetClassName(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string Description {
			get {
				try { return obj.GetDescription();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetDescription(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string GroupId {
			get {
				try { return obj.GetItemGroupId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetItemGroupId(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string GroupName {
			get {
				try { return obj.GetItemGroupName();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetItemGroupName(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string ItemId {
			get {
				try { return ((App.Transactions.ItemLine2)obj).GetItemId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetItemId(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string ItemName {
			get {
				try { return ((App.Transactions.ItemLine2)obj).GetItemName();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetItemName(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string LineId {
			get {
				try { return ((App.Transactions.AddModField)obj).GetDateValue();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { ((App.Transactions.AddModField)obj).SetDateValue(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string MarkupRate {
			get {
				try { return obj.GetMarkupRate();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetMarkupRate(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string MarkupRatePercent {
			get {
				try { return obj.GetMarkupRatePercent();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetMarkupRatePercent(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string Other1 {
			get {
				try { return obj.GetOther1();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetOther1(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string Other2 {
			get {
				try { return obj.GetOther2();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetOther2(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string OverrideAccountId {
			get {
				try { return obj.GetOverrideItemAccountId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetOverrideItemAccountId(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string OverrideAccountName {
			get {
				try { return obj.GetOverrideItemAccountName();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetOverrideItemAccountName(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string Quantity {
			get {
				try { return obj.GetQuantity();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { ((App.Transactions.ItemLine2)obj).SetQuantity(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string Rate {
			get {
				try { return obj.GetRate();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			// Writing Rate goes through SetRateByAmount and writing RatePercent through
			// SetRateByPercent; any effect one has on the other is left to the wrapped object.
			set {
				try { obj.SetRateByAmount(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string RatePercent {
			get {
				try { return obj.GetRatePercent();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetRateByPercent(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string ServiceDate {
			get {
				try { return ((App.Transactions.ExtendedItemLine)obj).GetServiceDate();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetServiceDate(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string TaxCodeId {
			get {
				try { return obj.GetSalesTaxCodeId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { ((App.Transactions.ItemLine2)obj).SetSalesTaxCodeId(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string TaxCodeName {
			get {
				try { return obj.GetSalesTaxCodeName();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetSalesTaxCodeName(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string UnitOfMeasure {
			get {
				try { return ((App.Transactions.ItemLine2)obj).GetUnitOfMeasure();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetUnitOfMeasure(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		/// <summary>
		/// Disposes the wrapped item only if it implements IDisposable, and clears the reference
		/// either way, so a second call finds null and does nothing. A wrapper read from a list
		/// shares the list's element, so disposing it disposes the stored item when that item is
		/// IDisposable.
		/// </summary>
		public void Dispose() { 
			if ((obj != null) && (obj is IDisposable)) { ((IDisposable)obj).Dispose(); }        
			 obj = null;
		 }
		
		/// <summary>
		/// Wraps whatever obj.Clone returns in a new EstimateItem; the cast back to MarkupLineItem
		/// throws InvalidCastException for any other type, and a disposed instance throws
		/// NullReferenceException.
		/// </summary>
		public object Clone() {
			return new EstimateItem((App.Transactions.MarkupLineItem)obj.Clone());
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Returns an empty array instead of throwing when the item lacks IDescriptiveProps,
			// including after Dispose, since a null reference fails every is test.
			if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)obj).GetDescriptiveProps();
			return new string[0];
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Returns false under the same conditions that make GetDescriptiveProps return an
			// empty array.
			if (obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)obj).GetShouldSerialize();
			return false;
		}
		
	}
	
	/// <summary>
	/// Adapts an untyped list of MarkupLineItem objects to IList&lt;EstimateItem&gt; and IList
	/// without copying it. Elements are stored unwrapped and are wrapped again each time they are
	/// read.
	/// </summary>
	public sealed class EstimateItemList : System.ICloneable, System.Collections.Generic.IList<EstimateItem>, System.Collections.IList{
		
		/// <summary>
		/// The backing list, shared with whoever passed it in. Count, IsFixedSize, IsSynchronized
		/// and SyncRoot report its values directly.
		/// </summary>
		private System.Collections.IList m_List = null;
		
		/// <summary>
		/// Fixed at construction. When true, every mutating member throws before touching m_List,
		/// and reads still work.
		/// </summary>
		private bool readOnly = false;
		
		/// <summary>
		/// Takes the list by reference, so changes made here appear in the caller's list and the
		/// other way round. The readOnly flag guards only calls made through this wrapper.
		/// </summary>
		internal EstimateItemList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		
		#region typed methods
		
		/// <summary>
		/// Stores the unwrapped MarkupLineItem, not the EstimateItem, so later reads return a
		/// different wrapper around the same item; a null value is stored as null.
		/// </summary>
		public void Add(EstimateItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		
		/// <summary>
		/// Compares underlying items, not wrappers, so a wrapper read earlier from this list is
		/// found because it unwraps to the stored object. Whether two different MarkupLineItem
		/// objects count as equal is left to m_List.
		/// </summary>
		public bool Contains(EstimateItem value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(EstimateItem value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, EstimateItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		/// <summary>
		/// Checks membership first because IList.Remove returns nothing, and returns whether a
		/// match existed before the call. For example, removing an item that is not in the list
		/// returns false and leaves m_List unchanged.
		/// </summary>
		public bool Remove(EstimateItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool found = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return found;
		}
		
		/// <summary>
		/// Copies through the typed enumerator, so each element is already an EstimateItem and Wrap
		/// returns it unchanged. Copying stops silently once the array is full: with 5 elements, an
		/// array of length 4 and index 1, only the first 3 are copied and no exception is raised.
		/// </summary>
		public void CopyTo(EstimateItem[] array, int index) {
			System.Collections.IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}
		
		#endregion
		
		#region System.Collections.Generic methods
		
		/// <summary>
		/// Passes the backing enumerator and the static Wrap to EstimateItemEnumerator so that
		/// elements are wrapped as they are read.
		/// </summary>
		public System.Collections.Generic.IEnumerator<EstimateItem> GetEnumerator() {
			return new EstimateItemEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}
		
		#endregion
		
		#region System.Collections methods
		
		/// <summary>
		/// Returns the position that m_List.Add reports for the unwrapped item.
		/// </summary>
		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Explicit IList indexer. Reads wrap and writes unwrap, and null passes through in both
		/// directions.
		/// </summary>
		object System.Collections.IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Unlike Remove(EstimateItem), this gives no sign of whether anything was removed.
		/// </summary>
		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value)); 
		}
		
		/// <summary>
		/// Enumerates the backing list directly, so each raw MarkupLineItem gets a new EstimateItem
		/// from WrapHelper. It stops when the array is full, in the same way as the typed CopyTo.
		/// </summary>
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}
		
		#endregion
		
		#region wrap methods
		
		/// <summary>
		/// Returns an existing EstimateItem unchanged and otherwise casts the object to
		/// MarkupLineItem, so any other type throws InvalidCastException. Each call makes a fresh
		/// wrapper, so two reads of one index give two distinct objects over the same item.
		/// </summary>
		static object Wrap(object o) {
			if (o is EstimateItem) return o;
			return new EstimateItem((App.Transactions.MarkupLineItem)o);
		}
		
		/// <summary>
		/// The inverse of Wrap: a MarkupLineItem is stored as it is, and anything else must be an
		/// EstimateItem or the cast throws InvalidCastException. A disposed EstimateItem unwraps to
		/// null.
		/// </summary>
		static object Unwrap(object o) {
			if (o is App.Transactions.MarkupLineItem) return o;
			return ((EstimateItem)o).Unwrap();
		}
		
		/// <summary>
		/// Both helpers map null to null, which lets the list hold, find and return null entries.
		/// </summary>
		private object WrapHelper(object o) {
			return (o == null) ? null : Wrap(o); 
		}
		
		private object UnwrapHelper(object o) {
			return (o == null) ? null : Unwrap(o); 
		}
		
		#endregion
		
		#region Special Methods
		
		public int Count {
			get {
				return m_List.Count;
			}
		}

		public bool IsSynchronized {
			get {
				return m_List.IsSynchronized;
			}
		}

		public object SyncRoot {
			get {
				return m_List.SyncRoot;
			}
		}
		
		/// <summary>
		/// Adds a clone of each item rather than the item itself. The read-only check happens in
		/// Add, so a read-only target throws on the first element, and an empty source adds nothing
		/// and throws nothing. A null entry in coll throws NullReferenceException at Clone.
		/// </summary>
		public void AddRange(EstimateItemList coll) {
			foreach(EstimateItem item in coll) { Add((EstimateItem)item.Clone()); }
		}
		
		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		
		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}
		
		/// <summary>
		/// Reports this wrapper's flag, not the backing list's own IsReadOnly.
		/// </summary>
		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}
		
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>
		/// Every get builds a new EstimateItem around the stored item. Setting a property on the
		/// result changes the list's element, but two results from the same index are different
		/// objects.
		/// </summary>
		public EstimateItem this[int index] {
			get {
				return (EstimateItem)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		/// <summary>
		/// Non-generic enumeration uses WrappingEnumerator with the same Wrap delegate as the typed
		/// enumerator.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}
		
		/// <summary>
		/// Builds the copy in a new NativeList whatever the backing list's type. Each element is
		/// read as a wrapper, cloned, and unwrapped back to a MarkupLineItem, while null entries
		/// stay null. The copy keeps this list's read-only flag.
		/// </summary>
		public object Clone() {
			App.Transactions.NativeList newList = new App.Transactions.NativeList();
			for (int i = 0; i < Count; i++) {
				newList.Add( this[i] == null ? null : UnwrapHelper(this[i].Clone()) );
			}
			return new EstimateItemList(newList, readOnly);
		}
		
		#endregion
	}
}

using System;
using System.ComponentModel;

using System.Collections;
using System.Collections.Generic;
using App.Transactions;

namespace nsoftware.ZenviRio {
	///<summary>
	///An item on a <b>SalesReceipt</b> record.
	///
	///<i>Initialization</i>
	///
	/// For example:
	///
	///<pre>
	///SalesReceiptItem item = new SalesReceiptItem();
	///</pre>
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SalesReceiptItem : ICloneable, IDisposable, App.Transactions.IDescriptiveProps {
		/// <summary>
		/// The native line behind this item. It is null only after Dispose, and every property then
		/// fails because it is used without a null check.
		/// </summary>
		private App.Transactions.SalesReceiptLine obj = null;

		///<summary>
		///Creates a new instance of SalesReceiptItem.
		///</summary>
		public SalesReceiptItem() {
			obj = new App.Transactions.SalesReceiptLine();
		}

		/// <summary>
		/// Adopts the given native line without copying it, so this wrapper and its creator share
		/// it. Used by the list to wrap elements it reads.
		/// </summary>
		internal SalesReceiptItem(App.Transactions.SalesReceiptLine obj) {
			this.obj = obj;
		}
		/// <summary>
		/// Returns the same native line, not a copy, so writes to it change this item.
		/// </summary>
		internal App.Transactions.SalesReceiptLine Unwrap() {
			return obj;
		}



		///<summary>
		///Item aggregate.
		///</summary>
		[DefaultValue("")]
		public string Aggregate {
			get {
				// Every accessor turns NativeException into ZenviRioException, so callers only need to
				// catch ZenviRioException for failures raised by the native layer; other exception
				// types pass through unchanged.
				try {
					return ((App.Transactions.ValueField)obj).GetAggregate();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetCachedValue(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///Amount of the item.
		///</summary>
		[DefaultValue("")]
		public string Amount {
			get {
				try {
					return obj.GetAmount();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetAmount(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The ID of an item's class.
		///</summary>
		[DefaultValue("")]
		public string ClassId {
			get {
				try {
					return obj.GetClassId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetClassId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The name of an item class.
		///</summary>
		[DefaultValue("")]
		public string ClassName {
			get {
				try {
					return obj.GetClassName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetClassName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///Description of the item.
		///</summary>
		[DefaultValue("")]
		public string Description {
			get {
				try {
					return obj.GetDescription();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetDescription(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The ID of an item group.
		///</summary>
		[DefaultValue("")]
		public string GroupId {
			get {
				try {
					return obj.GetItemGroupId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetItemGroupId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The name of an item group.
		///</summary>
		[DefaultValue("")]
		public string GroupName {
			get {
				try {
					return obj.GetItemGroupName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetItemGroupName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		/// The ID of the item.
		///</summary>
		[DefaultValue("")]
		public string ItemId {
			get {
				try {
					return ((App.Transactions.ItemLine2)obj).GetItemId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetItemId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The name of the item.
		///</summary>
		[DefaultValue("")]
		public string ItemName {
			get {
				try {
					return ((App.Transactions.ItemLine2)obj).GetItemName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetItemName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///Line identifier for the item.
		///</summary>
		[DefaultValue("")]
		public string LineId {
			get {
				try {
					return ((App.Transactions.AddModField)obj).GetDateValue();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					((App.Transactions.AddModField)obj).SetDateValue(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The Other1 field of the item.
		///</summary>
		[DefaultValue("")]
		public string Other1 {
			get {
				try {
					return obj.GetOther1();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetOther1(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The Other2 field of the item.
		///</summary>
		[DefaultValue("")]
		public string Other2 {
			get {
				try {
					return obj.GetOther2();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetOther2(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The ID of the account that overrides the item's account.
		///</summary>
		[DefaultValue("")]
		public string OverrideAccountId {
			get {
				try {
					return obj.GetOverrideItemAccountId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetOverrideItemAccountId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The name of the account that overrides the item's account.
		///</summary>
		[DefaultValue("")]
		public string OverrideAccountName {
			get {
				try {
					return obj.GetOverrideItemAccountName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetOverrideItemAccountName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The ID of the price level.
		///</summary>
		[DefaultValue("")]
		public string PriceLevelId {
			get {
				try {
					return obj.GetPriceLevelId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetPriceLevelFullName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The name of the price level.
		///</summary>
		[DefaultValue("")]
		public string PriceLevelName {
			get {
				try {
					return obj.GetPriceLevelName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetPriceLevelName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The quantity of the item.
		///</summary>
		[DefaultValue("")]
		public string Quantity {
			get {
				try {
					return obj.GetQuantity();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetQuantity(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///Rate for the detailed entry.
		///</summary>
		[DefaultValue("")]
		public string Rate {
			get {
				try {
					return obj.GetRate();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetRateByAmount(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///Rate expressed as a percentage.
		///</summary>
		[DefaultValue("")]
		public string RatePercent {
			get {
				try {
					return obj.GetRatePercent();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetRateByPercent(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The service date of the item.
		///</summary>
		[DefaultValue("")]
		public string ServiceDate {
			get {
				try {
					return obj.GetServiceDate();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetServiceDate(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The ID of the sales tax code applied to the item.
		///</summary>
		[DefaultValue("")]
		public string TaxCodeId {
			get {
				try {
					return obj.GetSalesTaxCodeId();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetSalesTaxCodeId(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The name of the sales tax code applied to the item.
		///</summary>
		[DefaultValue("")]
		public string TaxCodeName {
			get {
				try {
					return obj.GetSalesTaxCodeName();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetSalesTaxCodeName(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///The unit of measure for a rate or detailed entry.
		///</summary>
		[DefaultValue("")]
		public string UnitOfMeasure {
			get {
				try {
					return ((App.Transactions.ItemLine2)obj).GetUnitOfMeasure();
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
			set {
				try {
					obj.SetUnitOfMeasure(value);
				}
				catch (App.Transactions.NativeException ex) {
					throw new ZenviRioException(ex);
				}
			}
		}

		///<summary>
		///Clean up resources.
		///</summary>
		public void Dispose() {
			// The native line is disposed only when it implements IDisposable. In every case the
			// reference is cleared, so calling Dispose twice does nothing the second time.
			if (obj != null && obj is System.IDisposable)
				((System.IDisposable)(object)obj).Dispose();

			obj = null;
		}

		///<summary>
		///Creates a copy of this SalesReceiptItem.
		///</summary>
		public object Clone() {
			// Clones the native line and wraps the copy, so the new item shares nothing with this
			// one that could be changed through either.
			return new SalesReceiptItem((App.Transactions.SalesReceiptLine)((App.Transactions.SalesReceiptLine)obj).Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// The native line may not implement IDisposable or IDescriptiveProps; the cast through
			// object allows the type test at run time, and the fallback is an empty array.
			if ((object)obj is App.Transactions.IDescriptiveProps) {
				return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			}
			else
				return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Without IDescriptiveProps on the native line the item reports that nothing needs
			// serializing.
			if ((object)obj is App.Transactions.IDescriptiveProps) {
				return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
			}
			else
				return false;
		}
	}

	///<summary>
	///Collection class for SalesReceiptItem.
	///</summary>
	public sealed class SalesReceiptItemList : ICloneable, IList<SalesReceiptItem>, ICollection<SalesReceiptItem>, IEnumerable<SalesReceiptItem>, IList, ICollection, IEnumerable {
		private IList m_List = null;
		/// <summary>
		/// Set once at construction; when true, every mutating member throws NotSupportedException
		/// before touching the native list. Reads and enumeration stay allowed.
		/// </summary>
		private bool readOnly = false;

		/// <summary>
		/// The list wraps the given IList without copying it, so changes made through this wrapper
		/// are made to the caller's native collection, and changes made there show up here.
		/// </summary>
		internal SalesReceiptItemList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		///<summary>
		///Adds the given value to the end of the list.
		///</summary>
		public void Add(SalesReceiptItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		///<summary>
		///Determines whether the list contains the specified value.
		///</summary>
		public bool Contains(SalesReceiptItem value) {
			// Lookups compare the unwrapped native line, so Contains and IndexOf match by the
			// inner object and not by the wrapper. A Clone of an item holds a different native
			// line and will not be found.
			return m_List.Contains(UnwrapHelper(value));
		}

		///<summary>
		///Searches the list for the given value and returns the index of the first occurrence.
		///</summary>
		public int IndexOf(SalesReceiptItem value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		///<summary>
		///Insert the given value into the list at a specific position.
		///</summary>
		public void Insert(int index, SalesReceiptItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		///<summary>
		///Removes the specified value from the list.
		///</summary>
		public bool Remove(SalesReceiptItem value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Contains runs before Remove because the non-generic IList.Remove returns nothing, so
			// this is the only way to report whether an element was actually present; a value
			// absent from the list is a no-op that returns false.
			bool exist = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return exist;
		}

		///<summary>
		///Copies the list into the given array.
		///</summary>
		public void CopyTo(SalesReceiptItem[] array, int index) {
			// Copying stops when the array is full rather than throwing, so items past the end of
			// the array are silently dropped. A null array throws NullReferenceException when its
			// length is read.
			System.Collections.IEnumerator e = this.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		///<summary>
		///Returns an enumerator that can iterate over the list.
		///</summary>
		public System.Collections.Generic.IEnumerator<SalesReceiptItem> GetEnumerator() {
			// The enumerator wraps each native element as it is reached, so items are created
			// lazily and a new wrapper is made on every pass.
			return new SalesReceiptItemEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}

		///<summary>
		///Adds the given value to the end of the list.
		///</summary>
		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Returns the index from the native list's Add, as the non-generic IList contract
			// requires.
			return m_List.Add(UnwrapHelper(value));
		}

		///<summary>
		///Determines whether the list contains the specified value.
		///</summary>
		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		///<summary>
		///Searches the list for the given value and returns the index of the first occurrence.
		///</summary>
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		///<summary>
		///Insert the given value into the list at a specific position.
		///</summary>
		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		///<summary>
		///Retrieves the list element at the specified position.
		///</summary>
		object IList.this[int index] {
			get {
				// Index checks come from the native list, so an out-of-range index throws whatever
				// that list throws.
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		///<summary>
		///Removes the specified value from the list.
		///</summary>
		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		///<summary>
		///Copies the list into the given array.
		///</summary>
		public void CopyTo(System.Array array, int index) {
			// This overload enumerates the native list directly and wraps each element itself,
			// while the generic overload goes through GetEnumerator; both produce the same wrapped
			// items.
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Wrap builds a fresh SalesReceiptItem around each native line it is given, so two reads
		/// of the same index return different wrapper objects that share one underlying
		/// SalesReceiptLine; changes through either are seen by both.
		/// </summary>
		private static object Wrap(object o) {
			if (o is SalesReceiptItem) return o;
			return new SalesReceiptItem((App.Transactions.SalesReceiptLine)o);
		}

		/// <summary>
		/// Unwrap accepts either a native SalesReceiptLine or a SalesReceiptItem, so callers of the
		/// object overloads may pass raw native lines. Any other type fails the cast with
		/// InvalidCastException.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is App.Transactions.SalesReceiptLine) return o;
			return ((SalesReceiptItem)o).Unwrap();
		}

		private object WrapHelper(object o) {
			return (o == null) ? null : Wrap(o);
		}

		/// <summary>
		/// Null passes through unchanged in both directions, so a null element can be stored,
		/// searched for and read back as null rather than failing inside Wrap or Unwrap.
		/// </summary>
		private object UnwrapHelper(object o) {
			return (o == null) ? null : Unwrap(o);
		}

		///<summary>
		///Returns the item count.
		///</summary>
		public int Count {
			get {
				return m_List.Count;
			}
		}

		///<summary>
		///Indicates whether access to the list is synchronized (thread-safe).
		///</summary>
		public bool IsSynchronized {
			// Synchronization is whatever the native list provides; this wrapper adds no locking
			// of its own.
			get {
				return m_List.IsSynchronized;
			}
		}

		///<summary>
		///An object that can be used to synchronize access to the collection.
		///</summary>
		public object SyncRoot {
			get {
				return m_List.SyncRoot;
			}
		}
		///<summary>
		///Adds the objects from the given collection to the end of the list.
		///</summary>
		public void AddRange(SalesReceiptItemList coll) {
			// Each source item is cloned before adding, so the two lists never share native lines
			// afterwards. Passing this list as its own argument would change it while it is being
			// enumerated.
			foreach(SalesReceiptItem v in coll) {
				this.Add((SalesReceiptItem)v.Clone());
			}
		}

		///<summary>
		///Removes all items from the list.
		///</summary>
		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		///<summary>
		///Indicates whether the list has a fixed size.
		///</summary>
		public bool IsFixedSize {
			// Taken from the native list, so a fixed-size native list makes Add, Insert and Remove
			// fail even when this wrapper is not read-only.
			get {
				return m_List.IsFixedSize;
			}
		}

		///<summary>
		///Indicates whether the list is read-only.
		///</summary>
		public bool IsReadOnly {
			// Reports only the flag passed at construction, not whether the native list itself
			// rejects writes.
			get {
				return readOnly;
			}
		}

		///<summary>
		///Removes the item at the given index.
		///</summary>
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		///<summary>
		///Retrieves the list element at the specified position.
		///</summary>
		public SalesReceiptItem this[int index] {
			get {
				// The cast after wrapping always succeeds for native lines, and a null element
				// comes back as null.
				return (SalesReceiptItem)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				// Stores the native line of the value, not the wrapper, so the element read back
				// later is a new wrapper around the same line.
				m_List[index] = UnwrapHelper(value);
			}
		}
		///<summary>
		///Returns an enumerator that can iterate over the list.
		///</summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			// The non-generic enumerator uses the same Wrap delegate as the generic one, so both
			// yield SalesReceiptItem objects.
			return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
		}

		///<summary>
		///Creates a shallow copy of the list.
		///</summary>
		public object Clone() {
			// Clone copies every element into a new NativeList, so the result owns independent
			// native lines, and it keeps the read-only flag of the source.
			App.Transactions.NativeList cloneList = new App.Transactions.NativeList();
			for (int it = 0; it < this.Count; it++) {
				cloneList.Add(this[it] == null ? null : UnwrapHelper(this[it].Clone()));
			}
			return new SalesReceiptItemList(cloneList, readOnly);
		}
	}

}


namespace App.Transactions {

	/// <summary>
	/// Holds one native handle; a zero handle is the default value of the struct.
	/// </summary>
	internal struct HandleHolder  {
	  public System.IntPtr Handle;
	}
	internal sealed class IndexCache  {
	    /// <summary>
	    /// A static map shared by all users; nothing shown creates it, so it stays null until it is
	    /// assigned elsewhere.
	    /// </summary>
	    internal static Dictionary<string, int> NameIndexes;
	}
	internal interface IReceiptStore: IItemIterator, IRecordCursor, IRecordSink, IItemReader  {
	  NativeCursor OpenItems();

	  NativeCursor OpenLines();

	  NativeCursor OpenAccounts();

	  NativeCursor OpenTaxes();

	  NativeCursor OpenGroups();

	  NativeCursor OpenPriceLevels();

	}
	internal interface IItemIterator: IRecordCursor, IRecordSink, IItemReader  {
	  NativeCursor OpenIterator();

	}
	internal interface IItemReader  {
	  NativeCursor OpenReader();
	}
	/// <summary>
	/// Carries a pair of native handles for a start and an end.
	/// </summary>
	internal struct HandlePair  {
	  public System.IntPtr StartHandle;
	  public System.IntPtr EndHandle;
	}
	internal interface IConnectionEvents: INativeEvents  {
	  /// <summary>
	  /// Handlers return their answer through the bool array argument, so it must hold at least one
	  /// element.
	  /// </summary>
	  void FireAuthorization(string source, int code, string first, string second, bool[] result);

	  void FireConnected(string source, int code, string text);

	  void FireConnectionRequest(string source, int code, bool[] result);

	  void FireDisconnected(string source, int code, string text);

	  void FireError(string source, int code, string text);

	  void FireStatus(string source, string text);

	  void FireRequest(string source, int code, string text);

	  void FireResponse(string source, int code, string text);

	  void FireHeader(string source, string name, string value);

	}
	internal interface IBufferStream  {
	  bool IsEndOfStream();

	  /// <summary>
	  /// Reads up to count bytes into buffer starting at offset, and returns an int count.
	  /// </summary>
	  int ReadBytes(byte[] buffer, int offset, int count);

	  void WriteBytes(byte[] buffer, int offset, int count);

	  void WriteBlock(byte[] buffer, int offset, int count, int flags);

	  object GetValue();

	  object GetPayload();

	  void SetConnectionParams(ConnectionParams parameters);

	  void SetTarget(string target);

	  void SetName(string name);

	  void SetFlagValue(bool value);

	  void SetSettings(ConnectionSettings settings);

	  void SetItem(object item);

	  void SetPosition(int position);

	  void SetListenerOptions(ListenerOptions options);

	  void SetEnabled(bool value);

	  void SetVisible(bool value);

	  void SetProxy(IClientManager manager);

	  void Reset();

	  void SetSecure(bool value);

	}
	internal interface IItemWriter  {
	  NativeCursor OpenIds();

	  NativeCursor OpenCodes();

	  NativeCursor OpenWrites();

	}
	internal interface IReceiptSource: IRecordSource, IRecordSink, IItemReader  {
	  NativeCursor OpenReceipts();

	}
	/// <summary>
	/// The QuickBooks request processor a session drives: connection, session on a company file,
	/// requests, the error of the last call, and the connection preferences.
	/// </summary>
	internal interface IConfigStore  {
	  void ReleaseProcessor();

	  void OpenConnection(string appId, string appName);

	  string BeginSession(string companyFile, int mode);

	  /// <summary>
	  /// Sends a request on the ticket and gives the response.
	  /// </summary>
	  string ProcessRequest(string ticket, string request);

	  void EndSession(string ticket);

	  void CloseConnection();

	  string GetCurrentCompanyFileName(string ticket);

	  string GetErrorText();

	  int GetErrorCode();

	  short GetMajorVersion();

	  short GetMinorVersion();

	  string GetSupportedVersions(string ticket);

	  int GetAuthFlags();

	  void SetAuthFlags(int value);

	  bool GetForceClose();

	  void SetForceClose(bool value);

	  int GetUserMessageMode();

	  void SetUserMessageMode(int value);

	  int GetPersonalDataMode();

	  void SetPersonalDataMode(int value);

	  void SetPosPracticeId(string value);

	  string GetPosPracticeId();

	  void SetPosVersion(string value);

	  string GetPosVersion();

	  bool GetPosPractice();

	  void SetPosPractice(bool value);

	  bool GetKeepRunning();

	  void SetKeepRunning(bool value);

	}
}

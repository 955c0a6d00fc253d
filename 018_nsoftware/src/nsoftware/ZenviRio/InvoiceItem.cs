/*
 * Wraps an App.Transactions.InvoiceLineLink in InvoiceItem, exposing its fields as string
 * properties that forward each read and write to the wrapped object. These include the linked
 * transaction id, the linked line id and the price level. Each accessor catches NativeException
 * from its call and rethrows it as ZenviRioException, and lets any other exception through. Clone,
 * Dispose and the two IDescriptiveProps methods also delegate to the wrapped item. The internal
 * constructor and Unwrap let other code pass between the wrapper and the underlying object without
 * copying.
 */
using System;
using System.ComponentModel;

namespace nsoftware.ZenviRio{

	/// <summary>
	///   The InvoiceItem type.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class InvoiceItem : System.ICloneable, System.IDisposable, App.Transactions.IDescriptiveProps {
		
		/// <summary>
		/// The wrapped invoice line, which every property acts on directly. It becomes null only
		/// after Dispose, and from then on property access and Clone throw NullReferenceException,
		/// not ZenviRioException.
		/// </summary>
		private App.Transactions.InvoiceLineLink obj = null;
		
		/// <summary>
		///   Creates a new InvoiceItem with the default configuration.
		/// </summary>
		public InvoiceItem() {
			// Starts with a newly created InvoiceLineLink that no other code holds yet.
			obj = new App.Transactions.InvoiceLineLink();
		}
		
		/// <summary>
		/// Keeps the given object without copying it, so this wrapper and the caller see the same
		/// changes.
		/// </summary>
		internal InvoiceItem(App.Transactions.InvoiceLineLink obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Returns the held object itself, so code that stores it shares it with this wrapper;
		/// after Dispose it returns null.
		/// </summary>
		internal App.Transactions.InvoiceLineLink Unwrap() {
			return obj;
		}
		
		[DefaultValue("")]
		 public string Aggregate {
			get {
				// Only NativeException is turned into ZenviRioException. Other exceptions, including a
				// failed cast, pass through unchanged. Every property follows this pattern.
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
				// Unlike EstimateItem, the ItemId and ItemName setters here go through an
				// ItemLine2 cast rather than calling the wrapped type directly.
				try { ((App.Transactions.ItemLine2)obj).SetItemId(value);  }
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
				try { ((App.Transactions.ItemLine2)obj).SetItemName(value);  }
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
		
		/// <summary>
		/// LinkToTxnId and LinkToTxnLineId are not on EstimateItem. Both read and write straight
		/// through on InvoiceLineLink with no cast.
		/// </summary>
		[DefaultValue("")]
		 public string LinkToTxnId {
			get {
				try { return obj.GetLinkToTxnId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetLinkToTxnId(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string LinkToTxnLineId {
			get {
				try { return obj.GetLinkToTxnLineId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetLinkToTxnLineId(value);  }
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
		 public string PriceLevelId {
			get {
				try { return obj.GetPriceLevelId();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetPriceLevelFullName(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		[DefaultValue("")]
		 public string PriceLevelName {
			get {
				try { return obj.GetPriceLevelName();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetPriceLevelName(value);  }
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
			// Writing Rate uses SetRateByAmount and writing RatePercent uses SetRateByPercent; how
			// one affects the other is left to the wrapped object.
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
				// Reads ServiceDate on InvoiceLineLink directly, whereas EstimateItem's getter
				// casts to ExtendedItemLine first.
				try { return obj.GetServiceDate();  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try { obj.SetServiceDate(value);  }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		
		/// <summary>
		/// TaxCodeId is written through an ItemLine2 cast, while TaxCodeName is written on
		/// InvoiceLineLink directly; both are read directly.
		/// </summary>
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
		/// Casting through object makes the IDisposable check a plain runtime test on the held
		/// value. The item is disposed only if it implements IDisposable, and the reference is
		/// cleared either way, so repeat calls do nothing.
		/// </summary>
		public void Dispose() { 
			if ((obj != null) && ((object)obj is IDisposable)) { ((IDisposable)(object)obj).Dispose(); }        
			 obj = null;
		 }
		
		/// <summary>
		/// Wraps whatever the held item's Clone returns in a new InvoiceItem. The cast back to
		/// InvoiceLineLink throws InvalidCastException for any other type, and a disposed instance
		/// throws NullReferenceException.
		/// </summary>
		public object Clone() {
			return new InvoiceItem((App.Transactions.InvoiceLineLink)obj.Clone());
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Returns an empty array when the item lacks IDescriptiveProps or obj is null after
			// Dispose, since a null reference fails every is test.
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			return new string[0];
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Returns false under the same conditions that make GetDescriptiveProps return an
			// empty array.
			if ((object)obj is App.Transactions.IDescriptiveProps) return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
			return false;
		}
		
	}
}

/*
 * Wraps an App.Transactions.ItemLineMod object as a public line-item type. Each property forwards
 * its get and set to the inner object and turns the internal exception into ZenviRioException.
 * Several accessors first cast the inner object to ItemLine2, ExtendedItemLine, AddModField or
 * ValueField, so those accessors work only when the inner object is also of that type. The public
 * constructor builds a new inner object, while the internal constructor and Unwrap pass the same
 * inner object in and out by reference. Enum properties cast the stored int straight to the enum.
 * After Dispose the reference is null, and only GetDescriptiveProps and GetShouldSerialize remain
 * usable.
 */
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;
using Microsoft.VisualBasic;

	/// <summary>
	///   The LineItem type fully describes line item.
	/// </summary>
	/// <remarks>
	///   <para> The LineItem represents line item </para>
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LineItem : System.ICloneable, IDisposable, App.Transactions.IDescriptiveProps {
		/// <summary>
		/// The one inner object behind every property. Accessors may reach it through different
		/// cast types, but it is always this same reference.
		/// </summary>
		private App.Transactions.ItemLineMod obj = null;

		/// <summary>
		/// Starts from a new ItemLineMod, so a LineItem created here does not share its inner
		/// object with any other instance.
		/// </summary>
		public LineItem() {
			obj = new App.Transactions.ItemLineMod();
		}

		/// <summary>
		/// Stores the given reference rather than copying it, so property changes through this
		/// wrapper are seen by any other holder of that inner object.
		/// </summary>
		internal LineItem(App.Transactions.ItemLineMod obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live inner object, not a copy; changes made to it show through this
		/// wrapper's properties.
		/// </summary>
		internal App.Transactions.ItemLineMod Unwrap() {
			return obj;
		}


		/// <summary>
		/// Each accessor translates only the internal exception type into ZenviRioException.
		/// InvalidCastException and any other exception are not translated.
		/// </summary>
		[DefaultValue("")]
		public string Aggregate {
			get {
				try {
					return(((App.Transactions.ValueField)obj).GetAggregate());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetCachedValue(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		/// <summary>
		/// DefaultValue only tells designers and serializers which value counts as unchanged. It
		/// does not initialise the property, whose starting value comes from the inner object.
		/// </summary>
		[DefaultValue("")]
		public string Amount {
			get {
				try {
					return(obj.GetAmount());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetAmount(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue(BillableStatus.bsEmpty)]
		public BillableStatus BillableStatus {
			get {
				try {
					// No range check is made on the stored int, so an int with no named member
					// reads back as an unnamed BillableStatus value.
					return (BillableStatus)(obj.GetBillableStatus());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetBillableStatus((int)(value));
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string ClassId {
			get {
				try {
					return(obj.GetClassId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetClassId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string ClassName {
			get {
				try {
					return(obj.GetClassName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetClassName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Cost {
			get {
				try {
					return(obj.GetCost());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetCost(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string CustomerId {
			get {
				try {
					return(obj.GetCustomerId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetCustomerId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string CustomerName {
			get {
				try {
					return(obj.GetCustomerName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetCustomerName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Description {
			get {
				try {
					return(obj.GetDescription());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetDescription(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string ItemId {
			get {
				try {
					return(((App.Transactions.ItemLine2)obj).GetItemId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetItemId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string ItemName {
			get {
				try {
					return(((App.Transactions.ItemLine2)obj).GetItemName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetItemName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string LineId {
			get {
				try {
					return(((App.Transactions.AddModField)obj).GetDateValue());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					((App.Transactions.AddModField)obj).SetDateValue(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue(ManuallyCloseds.mcNotSet)]
		public ManuallyCloseds ManuallyClosed {
			get {
				try {
					// The inner int is cast directly. mcNotSet is only the designer default from
					// the attribute, not a value this getter substitutes when nothing was set.
					return (ManuallyCloseds)(obj.GetIsManuallyClosed());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetIsManuallyClosed((int)(value));
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Other1 {
			get {
				try {
					return(obj.GetOther1());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetOther1(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Other2 {
			get {
				try {
					return(obj.GetOther2());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetOther2(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string OverrideAccountId {
			get {
				try {
					return(obj.GetOverrideItemAccountId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetOverrideItemAccountId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string OverrideAccountName {
			get {
				try {
					return(obj.GetOverrideItemAccountName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetOverrideItemAccountName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string PriceLevelId {
			get {
				try {
					return(obj.GetPriceLevelId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetPriceLevelFullName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string PriceLevelName {
			get {
				try {
					return(obj.GetPriceLevelName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetPriceLevelName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Quantity {
			get {
				try {
					return(obj.GetQuantity());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			// No parsing happens here: the string goes to the inner setter as is. Any format check
			// is left to the inner object, and a NativeException it throws reaches the caller as
			// ZenviRioException.
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetQuantity(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Rate {
			get {
				try {
					return(obj.GetRate());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetRateByAmount(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string RatePercent {
			get {
				try {
					return(((App.Transactions.ExtendedItemLine)obj).GetRatePercent());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetRateByPercent(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string ServiceDate {
			get {
				try {
					return(obj.GetServiceDate());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetServiceDate(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string TaxCodeId {
			get {
				try {
					return(obj.GetSalesTaxCodeId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					((App.Transactions.ItemLine2)obj).SetSalesTaxCodeId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string TaxCodeName {
			get {
				try {
					return(obj.GetSalesTaxCodeName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetSalesTaxCodeName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string UnitOfMeasure {
			get {
				try {
					return(((App.Transactions.ItemLine2)obj).GetUnitOfMeasure());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetUnitOfMeasure(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		public void Dispose() {
			// The null test makes a second Dispose call harmless; the inner object is disposed
			// only when its type implements IDisposable.
			if (!(obj == null) && obj is IDisposable) {
				((IDisposable)(object)obj).Dispose();
			}
			// From here on, every property accessor and Clone dereference null and throw
			// NullReferenceException, which is not turned into ZenviRioException.
			obj = null;
		}

		/// <summary>
		/// Builds a new wrapper around the inner object's Clone result, so the new LineItem and
		/// this one hold different inner references.
		/// </summary>
		public object Clone() {
			return new LineItem((App.Transactions.ItemLineMod)obj.Clone());
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// A null inner object after Dispose fails this type test, so the method returns an
			// empty array instead of throwing.
			if (obj is App.Transactions.IDescriptiveProps) {
				return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			} else
				return new string[0];
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Falls back to false under the same conditions as GetDescriptiveProps, including
			// after Dispose.
			if (obj is App.Transactions.IDescriptiveProps) {
				return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
			} else
				return false;
		}
	}
}

/*
 * Wraps one PurchaseOrderLine as a public line item that designers can expand. Each property
 * forwards to a getter or setter on that inner line, sometimes through a cast to ValueField,
 * ItemLine2, AddModField or ExtendedItemLine, and converts NativeException into ZenviRioException.
 * Dispose, Clone and the descriptive-property methods act on the same inner line, which is the
 * only state held.
 */
using System;
using System.ComponentModel;
using App.Transactions;

namespace nsoftware.ZenviRio {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PurchaseOrderItem : ICloneable, IDisposable, IDescriptiveProps {

		/// <summary>
		/// Null only after Dispose. From then on, every property throws NullReferenceException,
		/// which is not converted because only NativeException is caught.
		/// </summary>
		private PurchaseOrderLine obj = null;
		public PurchaseOrderItem() {
			obj = new PurchaseOrderLine();
		}
		/// <summary>
		/// Adopts the given line by reference, as PurchaseOrderItemList does each time it wraps an
		/// element on a read.
		/// </summary>
		internal PurchaseOrderItem(PurchaseOrderLine obj) {
			this.obj = obj;
		}
		internal PurchaseOrderLine Unwrap() {
			return obj;
		}

		/// <summary>
		/// The getter reads through the ValueField view with GetAggregate, while the setter writes
		/// with SetCachedValue on the line itself.
		/// </summary>
		[DefaultValue("")]
		public string Aggregate {
			get {
				try {
					return ((ValueField)obj).GetAggregate();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetCachedValue(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// Amount is read from the line directly but written through an ItemLine2 cast. If such a
		/// cast fails, the resulting InvalidCastException passes the catch block unconverted, as it
		/// does for every cast in this class.
		/// </summary>
		[DefaultValue("")]
		public string Amount {
			get {
				try {
					return obj.GetAmount();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					((ItemLine2) obj).SetAmount(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string ClassId {
			get {
				try {
					return obj.GetClassId();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetClassId(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// ClassName is read from the line directly and written through the ItemLine2 view.
		/// </summary>
		[DefaultValue("")]
		public string ClassName {
			get {
				try {
					return obj.GetClassName();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					((ItemLine2) obj).SetClassName(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string CustomerId {
			get {
				try {
					return obj.GetCustomerId();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetCustomerId(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string CustomerName {
			get {
				try {
					return obj.GetCustomerName();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetCustomerName(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string Description {
			get {
				try {
					return obj.GetDescription();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetDescription(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string GroupId {
			get {
				try {
					return obj.GetItemGroupId();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetItemGroupId(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string GroupName {
			get {
				try {
					return obj.GetItemGroupName();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetItemGroupName(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// ItemId and ItemName are read through the ItemLine2 view and written on the line
		/// directly, the reverse of Amount and ClassName.
		/// </summary>
		[DefaultValue("")]
		public string ItemId {
			get {
				try {
					return ((ItemLine2) obj).GetItemId();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetItemId(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string ItemName {
			get {
				try {
					return ((ItemLine2) obj).GetItemName();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetItemName(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// The line id is stored in and read from the AddModField date value of the line.
		/// </summary>
		[DefaultValue("")]
		public string LineId {
			get {
				try {
					return ((AddModField) obj).GetDateValue();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					((AddModField) obj).SetDateValue(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// The enum is sent through SetManualCloseFlag and read back through GetManuallyClosed as a
		/// plain int, with no range check on either cast.
		/// </summary>
		[DefaultValue(ManuallyCloseds.mcNotSet)]
		public ManuallyCloseds ManuallyClosed {
			get {
				try {
					return (ManuallyCloseds) obj.GetManuallyClosed();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetManualCloseFlag((int) value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// Other1 is read through the ExtendedItemLine view but written on the line directly;
		/// Other2 uses the line for both.
		/// </summary>
		[DefaultValue("")]
		public string Other1 {
			get {
				try {
					return ((ExtendedItemLine) obj).GetOther1();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetOther1(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string Other2 {
			get {
				try {
					return obj.GetOther2();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetOther2(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// Maps to the line's override item account id; OverrideAccountName does the same for the
		/// account name.
		/// </summary>
		[DefaultValue("")]
		public string OverrideAccountId {
			get {
				try {
					return obj.GetOverrideItemAccountId();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetOverrideItemAccountId(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string OverrideAccountName {
			get {
				try {
					return obj.GetOverrideItemAccountName();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetOverrideItemAccountName(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// PartNumber is the line's manufacturer part number.
		/// </summary>
		[DefaultValue("")]
		public string PartNumber {
			get {
				try {
					return obj.GetManufacturerPartNumber();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetManufacturerPartNumber(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// Quantity is read from the line directly and written through the ItemLine2 view.
		/// </summary>
		[DefaultValue("")]
		public string Quantity {
			get {
				try {
					return obj.GetQuantity();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					((ItemLine2) obj).SetQuantity(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// Reading goes through the ExtendedItemLine view with GetRate, while writing calls
		/// SetRateByAmount on the line.
		/// </summary>
		[DefaultValue("")]
		public string Rate {
			get {
				try {
					return ((ExtendedItemLine) obj).GetRate();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetRateByAmount(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// There is no setter, so the received quantity can only be read.
		/// </summary>
		[DefaultValue("")]
		public string ReceivedQuantity {
			get {
				try {
					return obj.GetReceivedQuantity();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string ServiceDate {
			get {
				try {
					return obj.GetServiceDate();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetServiceDate(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// Read through the ItemLine2 view and written on the line directly.
		/// </summary>
		[DefaultValue("")]
		public string UnitOfMeasure {
			get {
				try {
					return ((ItemLine2) obj).GetUnitOfMeasure();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetUnitOfMeasure(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// Disposes the line only when it implements IDisposable, then drops the reference, so a
		/// second call does nothing more.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable) {
				((IDisposable)(object)obj).Dispose();
			}
			obj = null;
		}

		public object Clone() {
			// Wraps the line's Clone result in a new item; after Dispose this throws
			// NullReferenceException.
			return new PurchaseOrderItem((PurchaseOrderLine) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// A disposed item fails the is-check on its null line, so it reports no descriptive
			// properties, and GetShouldSerialize reports false.
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)(object)obj).GetShouldSerialize();
			}
			return false;
		}
	}
}

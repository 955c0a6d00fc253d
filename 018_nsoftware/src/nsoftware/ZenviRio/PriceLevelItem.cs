/*
 * Lets code outside the assembly use a PriceLevelItemImpl through a wrapper whose lifetime and
 * copying depend on that one inner object. The constructors, Unwrap, Clone and Dispose all work on
 * it. PriceLevelItemList uses the internal constructor and Unwrap to convert between the wrapper
 * and the inner form.
 */
using System;
using System.ComponentModel;
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// Public wrapper over a PriceLevelItemImpl; every property forwards to it and rethrows
	/// NativeException as ZenviRioException, so callers only ever see ZenviRioException from these
	/// accessors.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PriceLevelItem : ICloneable, IDisposable, IDescriptiveProps {

		/// <summary>
		/// Set to null by Dispose. A later property read or write then throws
		/// NullReferenceException, which escapes unconverted because only NativeException is
		/// caught.
		/// </summary>
		private PriceLevelItemImpl obj = null;
		public PriceLevelItem() {
			obj = new PriceLevelItemImpl();
		}
		/// <summary>
		/// Shares the given object rather than copying it, so several wrappers can front the same
		/// inner item. This happens whenever a list wraps an element on a read.
		/// </summary>
		internal PriceLevelItem(PriceLevelItemImpl obj) {
			this.obj = obj;
		}
		internal PriceLevelItemImpl Unwrap() {
			return obj;
		}

		[DefaultValue("")]
		public string AdjustPercentage {
			get {
				try {
					return obj.GetAdjustPercentage();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetAdjustPercentage(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		/// <summary>
		/// The enum passes to and from the inner object as a plain int cast with no range check. An
		/// integer outside TAdjustRelativeTos therefore comes back as an unnamed enum value.
		/// </summary>
		[DefaultValue(TAdjustRelativeTos.aNotSet)]
		public TAdjustRelativeTos AdjustRelativeTo {
			get {
				try {
					return (TAdjustRelativeTos) obj.GetAdjustRelativeTo();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetAdjustRelativeTo((int) value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string CustomPrice {
			get {
				try {
					return obj.GetCustomPrice();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetCustomPrice(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string CustomPricePercent {
			get {
				try {
					return obj.GetCustomPricePercent();
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
			set {
				try {
					obj.SetCustomPricePercent(value);
				}
				catch (NativeException __ex) {
					throw new ZenviRioException(__ex);
				}
			}
		}

		[DefaultValue("")]
		public string ItemId {
			get {
				try {
					return obj.GetItemId();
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
					return obj.GetItemName();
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
		/// Disposes the inner object only when it implements IDisposable, and clears the reference
		/// either way, so a repeat call does nothing further.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable) {
				((IDisposable) obj).Dispose();
			}
			obj = null;
		}

		public object Clone() {
			// Throws NullReferenceException after Dispose because obj is then null.
			return new PriceLevelItem((PriceLevelItemImpl) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// A disposed item, whose obj is null, fails this is-check. It reports no descriptive
			// properties, and GetShouldSerialize reports false for the same reason.
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps) obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps) obj).GetShouldSerialize();
			}
			return false;
		}
	}
}

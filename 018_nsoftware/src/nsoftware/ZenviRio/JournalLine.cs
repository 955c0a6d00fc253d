/*
 * Wraps an App.Transactions.JournalLine2 object behind a public journal-line type. Each property
 * forwards its get and set to one getter or setter on that inner object and turns the internal
 * exception into ZenviRioException. The public constructor creates a fresh inner object. The
 * internal constructor and Unwrap let JournalLineList pass the same inner object in and out by
 * reference, without copying. Enum properties convert to and from the int the inner object stores.
 * Dispose drops the inner reference, so properties and Clone must not be used on an instance after
 * it.
 */
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;
using Microsoft.VisualBasic;

	/// <summary>
	///   The JournalLine type fully describes journal line.
	/// </summary>
	/// <remarks>
	///   <para> The JournalLine represents journal line </para>
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class JournalLine : System.ICloneable, IDisposable, App.Transactions.IDescriptiveProps {
		/// <summary>
		/// The single inner object that every property reads and writes; it is null only after
		/// Dispose, or when the internal constructor was handed null.
		/// </summary>
		private App.Transactions.JournalLine2 obj = null;

		/// <summary>
		/// Starts from a new inner object. Adding this instance to a JournalLineList stores this
		/// same inner object, so later property changes here still reach that list entry.
		/// </summary>
		public JournalLine() {
			obj = new App.Transactions.JournalLine2();
		}

		/// <summary>
		/// JournalLineList uses this to wrap an element it already holds. The reference is kept as
		/// is, so edits through this wrapper change the list's element.
		/// </summary>
		internal JournalLine(App.Transactions.JournalLine2 obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the live inner object, not a copy. This is how JournalLineList's Add, Contains
		/// and IndexOf work on inner objects rather than on wrapper instances.
		/// </summary>
		internal App.Transactions.JournalLine2 Unwrap() {
			return obj;
		}


		/// <summary>
		/// Every accessor catches only the internal exception type and rethrows it as
		/// ZenviRioException, so callers see a single library exception type. Other exceptions pass
		/// through unchanged.
		/// </summary>
		[DefaultValue("")]
		public string AccountId {
			get {
				try {
					return(obj.GetAccountListId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetAccountListId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string AccountName {
			get {
				try {
					return(obj.GetAccountFullName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetAccountFullName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Amount {
			get {
				try {
					return(obj.GetAmount());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetAmount(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue(BillableStatus.bsEmpty)]
		public BillableStatus BillableStatus {
			get {
				try {
					// The stored int is cast straight to the enum with no range check, so an int
					// with no named member comes back as an unnamed BillableStatus value.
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
					return(obj.GetClassListId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetClassListId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string ClassName {
			get {
				try {
					return(obj.GetClassFullName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetClassFullName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string EntityId {
			get {
				try {
					return(obj.GetEntityListId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetEntityListId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string EntityName {
			get {
				try {
					return(obj.GetEntityFullName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetEntityFullName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string LineId {
			get {
				try {
					return(obj.GetDateValue());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetDateValue(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue(JournalLineTypes.jltDebit)]
		public JournalLineTypes LineType {
			get {
				try {
					return (JournalLineTypes)(obj.GetLineType());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetLineType((int)(value));
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string Memo {
			get {
				try {
					return(obj.GetMemo());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetMemo(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string TaxItemId {
			get {
				try {
					return(obj.GetTaxItemListId());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetTaxItemListId(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		[DefaultValue("")]
		public string TaxItemName {
			get {
				try {
					return(obj.GetTaxItemFullName());
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
			set {
				try {
					obj.SetTaxItemFullName(value);
				} catch(App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}
		public void Dispose() {
			// The null test lets Dispose run twice without error; the inner object is disposed
			// only if its type implements IDisposable.
			if (!(obj == null) && obj is IDisposable) {
				((IDisposable)(object)obj).Dispose();
			}
			// With the reference cleared, later property reads, writes and Clone throw
			// NullReferenceException, which the accessors do not turn into ZenviRioException.
			obj = null;
		}

		public object Clone() {
			// Wraps the inner object's own Clone result in a new JournalLine.
			// JournalLineList.AddRange and Clone use this so the target list stores cloned inner
			// objects rather than the originals.
			return new JournalLine((App.Transactions.JournalLine2)obj.Clone());
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// A disposed instance has a null inner object, which fails this type test, so the
			// method returns an empty array instead of throwing.
			if (obj is App.Transactions.IDescriptiveProps) {
				return ((App.Transactions.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			} else
				return new string[0];
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Same fallback as GetDescriptiveProps: an inner object without that interface, or
			// none after Dispose, yields false.
			if (obj is App.Transactions.IDescriptiveProps) {
				return ((App.Transactions.IDescriptiveProps)(object)obj).GetShouldSerialize();
			} else
				return false;
		}
	}
}

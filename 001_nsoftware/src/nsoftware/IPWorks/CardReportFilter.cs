/*
 * Exposes a KeyValueSettings through four properties whose getters and setters forward to it and
 * convert NativeException into IPWorksException: CustomFilter uses the target-name accessors,
 * Property the settings-text accessors, ReturnContactData the enabled flag and UID the source-name
 * accessors. Dispose, Clone and the descriptive-props members also delegate to the inner object.
 */
using System;
using System.ComponentModel;
using CertificateTools;
namespace nsoftware.IPWorks {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CardReportFilter: System.ICloneable,  System.IDisposable, IDescriptiveProps {
		private KeyValueSettings obj;

		public CardReportFilter()  {
			obj = new KeyValueSettings();
		}

		/// <summary>
		/// Keeps the given object by reference; CardReportFilterList wraps its raw entries this
		/// way, so setting a property on such a filter changes the stored entry.
		/// </summary>
		internal CardReportFilter(KeyValueSettings obj)  {
			this.obj = obj;
		}

		#region Unwrap
		internal KeyValueSettings Unwrap()  {
			return obj;
		}
		#endregion

		#region Public Properties
		[DefaultValue("")]
		public String CustomFilter {
			get {
				try {
					return obj.GetTargetName();
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
			set {
				try {
					obj.SetTargetName( value);
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
		}

		[DefaultValue("")]
		public String Property {
			get {
				try {
					return obj.GetSettingsText();
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
			set {
				try {
					obj.SetSettingsText( value);
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
		}

		[DefaultValue(true)]
		public bool ReturnContactData {
			get {
				try {
					return obj.GetEnabled();
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
			set {
				try {
					obj.SetEnabled( value);
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
		}

		[DefaultValue("")]
		public String UID {
			get {
				try {
					return obj.GetSourceName();
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
			set {
				try {
					obj.SetSourceName( value);
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Disposes the inner object only if it implements IDisposable and then drops it, after
		/// which property access and Clone throw NullReferenceException.
		/// </summary>
		public void Dispose()  {
			if (obj != null && (Object)obj is System.IDisposable) {
				((System.IDisposable)(Object)obj).Dispose();
			}
			this.obj = null;
		}

		/// <summary>
		/// Copies through KeyValueSettings.ShallowCopy, unlike CardCustomProp, which calls Clone on
		/// its inner object.
		/// </summary>
		public Object Clone()  {
			return new CardReportFilter((KeyValueSettings)obj.ShallowCopy());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public String[] GetDescriptiveProps() {
			// Falls back to an empty array, and GetShouldSerialize to false, when the inner object
			// is null or lacks IDescriptiveProps.
			if ((Object)obj is IDescriptiveProps) {
				return ((IDescriptiveProps)(Object)obj).GetDescriptiveProps();
			}
			else {
				return new String[]{};
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return ((Object)obj is IDescriptiveProps && ((IDescriptiveProps)(Object)obj).GetShouldSerialize());
		}

		#endregion
	}
}

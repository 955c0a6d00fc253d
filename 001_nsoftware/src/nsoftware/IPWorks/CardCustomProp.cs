/*
 * Exposes a LabeledValue through three string properties whose getters and setters forward to it
 * and convert NativeException into IPWorksException: Attribute uses GetValue and SetValue, Name
 * uses GetName and SetName, and Value uses GetKind and SetKind. Disposal, cloning and the
 * descriptive-props members delegate to the inner object as well.
 */
using System;
using System.ComponentModel;
using CertificateTools;
namespace nsoftware.IPWorks {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CardCustomProp: System.ICloneable,  System.IDisposable, IDescriptiveProps {
		private LabeledValue obj;

		public CardCustomProp()  {
			obj = new LabeledValue();
		}

		public CardCustomProp(String name, String value)  {
			obj = new LabeledValue(name, value);
		}

		public CardCustomProp(String name, String value, String attribute)  {
			obj = new LabeledValue(name, value, attribute);
		}

		/// <summary>
		/// Stores the given object without copying; CardCustomPropList builds wrappers this way, so
		/// property changes made through such a wrapper reach the stored entry.
		/// </summary>
		internal CardCustomProp(LabeledValue obj)  {
			this.obj = obj;
		}

		#region Unwrap
		internal LabeledValue Unwrap()  {
			return obj;
		}
		#endregion

		#region Public Properties
		[DefaultValue("")]
		public String Attribute {
			get {
				try {
					return obj.GetValue();
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
			set {
				try {
					obj.SetValue( value);
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
		}

		[DefaultValue("")]
		public String Name {
			get {
				try {
					return obj.GetName();
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
			set {
				try {
					obj.SetName( value);
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
		}

		[DefaultValue("")]
		public String Value {
			get {
				try {
					return obj.GetKind();
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
			set {
				try {
					obj.SetKind( value);
				}
				catch(NativeException _ex) {
					throw new IPWorksException(_ex);
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Disposes the inner object only when it implements IDisposable, then drops it; a property
		/// or Clone call afterwards throws NullReferenceException.
		/// </summary>
		public void Dispose()  {
			if (obj != null && (Object)obj is System.IDisposable) {
				((System.IDisposable)(Object)obj).Dispose();
			}
			this.obj = null;
		}

		public Object Clone()  {
			return new CardCustomProp((LabeledValue)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public String[] GetDescriptiveProps() {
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

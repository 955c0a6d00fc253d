namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	/// <summary>
	///   The LDAPReference type is a item contained in the LDAPReferenceList type.
	/// </summary>
	/// <remarks>
	///  The LDAPReference type is a item contained in the LDAPReferenceList type.
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LDAPReference : ICloneable, IDisposable, CertificateTools.IDescriptiveProps
	{
		// Internal use only
		private CertificateTools.TextValue obj;
		
		// public default constructor
		public LDAPReference() : base() {
			obj = new CertificateTools.TextValue();
		}

		// internal constructor
		internal LDAPReference(CertificateTools.TextValue obj) : base() {
			// Wraps the given object as it is. The list's Wrap uses this for each stored item it
			// hands out.
			this.obj = obj;
		}

		// Unwrap to expose the internal type
		internal CertificateTools.TextValue Unwrap() {
			return obj;
		}

		public void Dispose() {
			// The underlying value is disposed only if it supports IDisposable. Clearing obj
			// afterwards makes later reads, Clone and Unwrap fail or return null.
			if (obj != null && obj is IDisposable) {
				((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		#region LDAPReferenceList properties
		#region URL property

		/// <summary>
		///   A URL that refers to a naming context or object on another server.
		/// </summary>
		[DefaultValue("")]
		public string URL {
			get {
				try {
					return obj.GetText();
				}
				catch (CertificateTools.NativeException ex) {
					// Native failures are rethrown as the library's own exception, and any other
					// exception passes through unchanged.
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion

		#endregion
		#region LDAPReference methods
		public object Clone() {
			return new LDAPReference((CertificateTools.TextValue) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// The detour through object lets the interface test compile whatever the static type
			// is. Without the interface the result is an empty array, and GetShouldSerialize
			// returns false.
			CertificateTools.IDescriptiveProps props = (object)obj as CertificateTools.IDescriptiveProps;
			if (props != null) {
				return props.GetDescriptiveProps();
			}
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			CertificateTools.IDescriptiveProps props = (object)obj as CertificateTools.IDescriptiveProps;
			return props != null && props.GetShouldSerialize();
		}
		#endregion
	}

}

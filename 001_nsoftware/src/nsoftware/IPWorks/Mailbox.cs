namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	/// <summary>
	///   The Mailbox type is a item contained in the MailboxList type.
	/// </summary>
	/// <remarks>
	///  The Mailbox type is a item contained in the MailboxList type.
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Mailbox : ICloneable, IDisposable, CertificateTools.IDescriptiveProps
	{
		// Internal use only
		private CertificateTools.OAuthEndpoints obj;
		
		// public default constructor
		public Mailbox() : base() {
			obj = new CertificateTools.OAuthEndpoints();
		}

		// internal constructor
		internal Mailbox(CertificateTools.OAuthEndpoints obj) : base() {
			this.obj = obj;
		}

		// Unwrap to expose the internal type
		internal CertificateTools.OAuthEndpoints Unwrap() {
			return obj;
		}

		public void Dispose() {
			// The underlying value is disposed only if it supports IDisposable. After that,
			// properties and Clone fail because obj is null.
			if (obj != null && obj is IDisposable) {
				((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		#region MailboxList properties
		#region Flags property

		/// <summary>
		///   Indicates whether it is marked, unreadable, etc.
		/// </summary>
		[DefaultValue("")]
		public string Flags {
			// There is no setter, so the value only comes from the underlying object. Native
			// failures surface as IPWorksException.
			get {
				try {
					return obj.GetRedirectUrl();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region Name property

		/// <summary>
		///   Name of the mailbox.
		/// </summary>
		[DefaultValue("")]
		public string Name {
			get {
				try {
					return obj.GetAuthUrl();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region Separator property

		/// <summary>
		///   The separator.
		/// </summary>
		[DefaultValue("")]
		public string Separator {
			get {
				try {
					return obj.GetTokenUrl();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion

		#endregion
		#region Mailbox methods
		public object Clone() {
			// The copy wraps the result of the underlying object's own Clone in a new Mailbox.
			return new Mailbox((CertificateTools.OAuthEndpoints) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// The cast through object lets the test compile for any type. Without the interface
			// this gives an empty array, and GetShouldSerialize returns false.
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

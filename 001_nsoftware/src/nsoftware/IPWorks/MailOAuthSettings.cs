namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	/// <summary>
	///   The MailOAuthSettings type is not part of an inheritance hierarchy.
	/// </summary>
	/// <remarks>
	///  The MailOAuthSettings type is not part of an inheritance hierarchy.
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MailOAuthSettings : ICloneable, IDisposable, CertificateTools.IDescriptiveProps
	{
		// Internal use only
		private CertificateTools.OAuthTokens obj;
		
		// public default constructor
		public MailOAuthSettings() : base() {
			// A new instance starts with its own fresh underlying token object.
			obj = new CertificateTools.OAuthTokens();
		}

		// internal constructor
		internal MailOAuthSettings(CertificateTools.OAuthTokens obj) : base() {
			this.obj = obj;
		}

		// Unwrap to expose the internal type
		internal CertificateTools.OAuthTokens Unwrap() {
			return obj;
		}

		public void Dispose() {
			// The underlying object is disposed only if it supports IDisposable. Later property
			// access and Clone then fail on the null obj.
			if (obj != null && obj is IDisposable) {
				((IDisposable)obj).Dispose();
			}
			obj = null;
		}

		#region MailOAuthSettings properties
		#region AccessToken property

		/// <summary>
		///   An authorization token.
		/// </summary>
		[DefaultValue("")]
		public string AccessToken {
			get {
				try {
					return obj.GetAccessToken();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// The value is handed on unchanged, with no null, empty or format check here. A native
			// failure becomes IPWorksException.
			set {
				try {
					obj.SetAccessToken(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region AuthorizationScope property

		/// <summary>
		///   The set of requested resources to access.
		/// </summary>
		/// <remarks>
		///   Specify the set of resources the application will access. This can be one or more strings separated by a space, each representing a specific resource.
		/// 
		///   For example, to access Gmail's POP3 service, the value <c>&quot;https://mail.google.com&quot;</c> can be used.
		/// 
		/// </remarks>
		[DefaultValue("")]
		public string AuthorizationScope {
			get {
				try {
					return obj.GetRefreshToken();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// Passed on as a single string. A space-separated list is neither split nor checked
			// here.
			set {
				try {
					obj.SetRefreshToken(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region ClientId property

		/// <summary>
		///    An Identifier issued to the client during the registration process.
		/// </summary>
		/// <remarks>
		///  An Identifier issued to the client during the registration process.
		/// </remarks>
		[DefaultValue("")]
		public string ClientId {
			get {
				try {
					return obj.GetAuthorizationCode();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// Stored as given, and an empty or null value is not rejected at this level.
			set {
				try {
					obj.SetAuthorizationCode(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region ClientSecret property

		/// <summary>
		///   A secret issued to the client during the registration process.
		/// </summary>
		/// <remarks>
		///   This must be kept confidential.
		/// </remarks>
		[DefaultValue("")]
		public string ClientSecret {
			get {
				try {
					return obj.GetClientId();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// Handed on unchanged. Nothing here masks the value or rejects an empty one.
			set {
				try {
					obj.SetClientId(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region RefreshToken property

		/// <summary>
		///   The refresh token issued by the OAuth server.
		/// </summary>
		[DefaultValue("")]
		public string RefreshToken {
			get {
				try {
					return obj.GetIdToken();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// Passed through as given, with native failures rethrown as IPWorksException.
			set {
				try {
					obj.SetIdToken(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region ReturnURL property

		/// <summary>
		///   The URL the client is redirected to after the server authorization is completed.
		/// </summary>
		[DefaultValue("")]
		public string ReturnURL {
			get {
				try {
					return obj.GetScope();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// Not checked here to be a well-formed URL. The value goes to the underlying object as
			// given.
			set {
				try {
					obj.SetScope(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region ServerAuthURL property

		/// <summary>
		///   The URL to the OAuth server's authentication endpoint.
		/// </summary>
		/// <remarks>
		///   For example, to access Gmail POP3 services the ServerAuthURL should be set to <c>&quot;https://accounts.google.com/o/oauth2/v2/auth&quot;</c>. And to access Outlook POP3 services the ServerAuthURL should be set to <c>&quot;https://login.microsoftonline.com/common/oauth2/v2.0/authorize&quot;</c>
		/// </remarks>
		[DefaultValue("")]
		public string ServerAuthURL {
			get {
				try {
					return obj.GetUserName();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// As with the other addresses, no URL validation happens here, and only native
			// failures are translated.
			set {
				try {
					obj.SetUserName(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion
		#region ServerTokenURL property

		/// <summary>
		///   The URL used to obtain a new AccessToken by following the OAuth authorization procedure.
		/// </summary>
		/// <remarks>
		///    The URL to request the token from.
		/// 
		///   For example, to access Gmail POP3 services the ServerTokenURL should be set to <c>&quot;https://oauth2.googleapis.com/token&quot;</c>. And to access Outlook POP3 services the ServerTokenURL should be set to <c>&quot;https://login.microsoftonline.com/common/oauth2/v2.0/token&quot;</c>
		/// </remarks>
		[DefaultValue("")]
		public string ServerTokenURL {
			get {
				try {
					return obj.GetState();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
			// Passed on unchanged. A malformed address would only be caught by the underlying
			// object, if at all.
			set {
				try {
					obj.SetState(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		#endregion

		#endregion
		#region MailOAuthSettings methods
		public object Clone() {
			// The copy wraps the underlying object's own Clone. Later changes to the copy go
			// through that new object.
			return new MailOAuthSettings((CertificateTools.OAuthTokens) obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// The cast through object lets the interface test compile for any type. Without the
			// interface an empty array is returned.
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

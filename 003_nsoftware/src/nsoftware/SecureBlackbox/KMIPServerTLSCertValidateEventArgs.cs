using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerTLSCertValidate event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerTLSCertValidate event.
	/// </remarks>
	public class KMIPServerTLSCertValidateEventArgs : System.EventArgs {

		/// <summary>
		/// The type spells ConnectionID with a capital D, unlike ConnectionId in the KMIP operation
		/// types. Code that binds by name must match the exact spelling.
		/// </summary>
		internal String Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Starts false, so the certificate is rejected unless the handler sets this to true. The
		/// event can fire more than once per handshake, and each verdict applies only to the
		/// certificate in that call.
		/// </summary>
		internal bool _Accept;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   A numeric connection identifier, unique to this connection.
		/// </remarks>
		public long ConnectionID { get {return _ConnectionID;} }
		/// <summary>
		///   Instructs the component whether to accept or decline the certificate.
		/// </summary>
		/// <remarks>
		///   When this property is set to False (the default), the certificate is deemed
		///   invalid. This will abort the connection; optionally, the user code can discover
		///   the certificate details using properties available through the caller object's
		///   <c>GetProperty</c> method. Provides access to internal parameters.
		///   
		///   If this property is set to True, the SecureBlackbox component proceeds with the
		///   handshake as if the certificate had the Accepted status.
		///   
		///   The SecureBlackbox component fires the CertificateValidate event twice, once for
		///   the certificate being received (which initiated the event firing), and once for the
		///   certificate and all internally known certificates to complete the chain of trust.
		///   
		///   For each fired event, the developer should provide the validation verdict that is
		///   appropriate for that certificate only.
		///   All SecureBlackbox components can fire the CertificateValidate event before
		///   performing an authentication of a certificate by its internall mechanisms. By
		///   recording and/or modifying this verdict, the user can either let SecureBlackbox
		///   complete normally as if this event was never fired, or obtain limited or complete
		///   control over the authentication process by performing additional processing on
		///   certificate data within his own event handler.
		///   
		///   Due to the nature of this event, its invocation does not guarantee that the
		///   certificates were fully validated by SecureBlackbox. If the certificate is rejected
		///   by SecureBlackbox's internal validation routines for other reasons, so that the
		///   application-adjusted value of the Validity parameter is still invalid, the
		///   connection will always terminate with an error.
		/// </remarks>
		public bool Accept {
			// Setting this to true cannot override a rejection that comes from the component's own
			// validation. The connection still ends with an error in that case.
			get { return _Accept; }
			set { _Accept = value; }
		}

		public KMIPServerTLSCertValidateEventArgs() { }

	}

}

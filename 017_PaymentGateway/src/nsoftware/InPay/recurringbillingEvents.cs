using System;

namespace nsoftware.InPay {

  /// <summary>
  /// The arguments passed to the <see cref="Recurringbilling.OnError">OnError</see> event.
  /// </summary>
  public class RecurringbillingErrorEventArgs : EventArgs {
    
	  /// <summary>The error code in case of errors.</summary>
	  public int _ErrorCode;
   
	  /// <summary>The error message in case of errors.</summary>
	  public string _Description;
	  

    /// <summary>Returns the error code recieved from the component.</summary>
    public int ErrorCode { get { return _ErrorCode; } }
    /// <summary>Returns the description of the error that was recieved from the component.</summary>
    public string Description { get { return _Description; } }

	/// <summary>
	/// The charset is preset on the object; the Error event helpers replace it with the value
	/// reported by the underlying object before handlers run.
	/// </summary>
	public string Charset = "iso-8859-1";
  }
  /// <summary>
  /// The arguments passed to the <see cref="Recurringbilling.OnSSLServerAuthentication">OnSSLServerAuthentication</see> event.
  /// </summary>
  public class RecurringbillingSSLServerAuthenticationEventArgs : EventArgs {
    
	  /// <summary>The server certificate.</summary>
	  public byte[] _CertEncodedB;
   
	  /// <summary>The subject of the server certificate.</summary>
	  public string _CertSubject;
   
    /// <summary>The issuer of the server certificate.</summary>
	  public string _CertIssuer;
   
    /// <summary>The status of the server certificate.</summary>
	  public string _Status;
   
    /// <summary>Whether to accept the certificate.</summary>
	  public bool _Accept;
	  

    /// <summary>The server certificate to be accepted.</summary>
    public byte[] CertEncoded { get { return _CertEncodedB; } }
    /// <summary>Returns the issuer of the server certificate.</summary>
    public string CertIssuer { get { return _CertIssuer; } }
    /// <summary>Returns the subject of the server certificate.</summary>
    public string CertSubject { get { return _CertSubject; } }
    /// <summary>Returns the status of the server certificate.</summary>
    public string Status { get { return _Status; } }
    /// <summary>Whether to accept the certificate.</summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }

	/// <summary>
	/// The charset is preset here and replaced with the value reported by the underlying object
	/// before handlers see these arguments.
	/// </summary>
	public string Charset = "iso-8859-1";
  }
  /// <summary>
  /// The arguments passed to the <see cref="Recurringbilling.OnSSLStatus">OnSSLStatus</see> event.
  /// </summary>
  public class RecurringbillingSSLStatusEventArgs : EventArgs {
    
	  /// <summary>Message describing the status.</summary>
	  public string _Message;
	  

    /// <summary>Message describing the status.</summary>
    public string Message { get { return _Message; } }

	/// <summary>
	/// The charset is preset here and replaced with the value reported by the underlying object
	/// before handlers see these arguments.
	/// </summary>
	public string Charset = "iso-8859-1";
  }
}

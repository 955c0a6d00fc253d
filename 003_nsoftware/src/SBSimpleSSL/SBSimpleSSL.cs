namespace SBSimpleSSL
{
public class __Global
{

	/// <summary>
	/// Text for the error raised when no certificate validation handler is assigned.
	/// </summary>
	public const string SUnassignedValidationHandler = @"Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.";

}

#region

/// <summary>
/// The SBSimpleSSL unit enables SSL and TLS protocol functionality.
/// </summary>
public class Unit : __Global
{
}
#endregion



}

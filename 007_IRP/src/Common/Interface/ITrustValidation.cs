using System.Security.Cryptography.X509Certificates;

namespace IRP.Common.Interface
{
	/// <summary>
	/// Decides whether a certificate is trusted; callers treat a false result as rejection.
	/// </summary>
	public interface ITrustValidation
	{
		/// <summary>
		/// Validates a certificate.
		/// </summary>
		/// <param name="cert">Certificate to validate.</param>
		/// <returns><c>True</c> if certificate is trusted. Otherwise <c>false</c>.</returns>
		bool ValidateTrust(X509Certificate2 cert);
	}
}

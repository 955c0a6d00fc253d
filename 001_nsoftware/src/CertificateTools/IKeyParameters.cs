namespace CertificateTools
{
	/// <summary>
	/// Key specification handed to KeyFactory.GeneratePublic/GeneratePrivate (RSA, DSA and EC specs); the
	/// factories test the concrete type.
	/// </summary>
	internal interface IKeyParameters
	{
	}
}

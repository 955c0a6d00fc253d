/*
 * Abstract base for turning key specs into key objects. GetInstance picks the subclass by exact,
 * case-sensitive name: "RSA" gives RsaKeyFactory, "DSA" gives DsaKeyFactory, and any other name
 * throws.
 */
using System;
using System.Net.Sockets;
using CertificateTools;

namespace CertificateTools
{
	internal abstract class KeyFactory
	{
		public abstract AsymmetricKey GeneratePublic(IKeyParameters spec);
		public abstract AsymmetricKeyHandle GeneratePrivate(IKeyParameters spec);

		protected string algorithm;

		protected KeyFactory(string algorithm)
		{
			this.algorithm = algorithm;
		}

		/// <summary>
		/// Delegates with a null provider.
		/// </summary>
		public static KeyFactory GetInstance(string algorithmName)
		{
			return GetInstance(algorithmName, null);
		}

		public static KeyFactory GetInstance(string algorithmName, string provider)
		{
			// A null algorithmName throws NullReferenceException here, and "rsa" in lower case
			// falls through to the exception.
			if (algorithmName.Equals("RSA"))
			{
				return new RsaKeyFactory(provider);
			}
			else if (algorithmName.Equals("DSA"))
			{
				return new DsaKeyFactory(provider);
			}
			else
			{
				throw new System.Exception("Unknown private key algorithm: " + algorithmName);
			}
		}
	}
}

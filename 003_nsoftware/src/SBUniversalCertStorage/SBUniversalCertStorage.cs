using System;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBStringList;
using SBUniversalKeyStorage;
using SBUtils;
using SBX509;
using static SBConstants.Unit;
using static SBCryptoProv.Unit;
using static SBUniversalCertStorage.Unit;
using static SBUniversalKeyStorage.Unit;
using static SBUtils.Unit;
namespace SBUniversalCertStorage
{
	/// <summary>
	/// Error codes and messages raised by the universal certificate storage.
	/// </summary>
	public class __Global
	{
		/// <summary>
		///  Module universal certificate storage errors.
		/// </summary>
		public const int ERROR_KS_MOD_CERTSTORAGE = 512;

		/// <summary>
		///  Certificate with the provided ID not found in the storage.
		/// </summary>
		public const int ERROR_KS_CERT_NOT_FOUND = 152065;

		/// <summary>
		///  Object is not a certificate.
		/// </summary>
		public const int ERROR_KS_OBJECT_NOT_A_CERT = 152066;

		/// <summary>
		///  Failed to add key.
		/// </summary>
		public const int ERROR_KS_FAILED_TO_ADD_KEY = 152067;

		/// <summary>
		///  Failed to add certificate.
		/// </summary>
		public const int ERROR_KS_FAILED_TO_ADD_CERT = 152068;

		/// <summary>
		///  Unsupported certificate algorithm.
		/// </summary>
		public const int ERROR_KS_UNSUPPORTED_CERT_ALGORITHM = 152069;


		/// <summary>
		///  Certificate with the provided ID not found in the storage
		/// </summary>
		public const string SCertNotFound = @"Certificate with the provided ID not found in the storage";

		/// <summary>
		///  Object is not a certificate
		/// </summary>
		public const string SObjectNotACert = @"Object is not a certificate";

		/// <summary>
		///  Failed to add key
		/// </summary>
		public const string SFailedToAddKey = @"Failed to add key";

		/// <summary>
		///  Failed to add certificate
		/// </summary>
		public const string SFailedToAddCert = @"Failed to add certificate";

	}

	/// <summary>
	/// Empty subclass that lets callers write a static using of this unit and reach the constants
	/// above.
	/// </summary>
	public class Unit : __Global
	{
		// zero-length unit
	}
}

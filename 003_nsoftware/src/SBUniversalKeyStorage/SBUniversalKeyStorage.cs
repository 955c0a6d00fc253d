using System;
using SBBaseClasses;
using SBCryptoProv;
using SBUtils;
using static SBUniversalKeyStorage.Unit;
namespace SBUniversalKeyStorage
{
	/// <summary>
	/// Key storage codes follow the facility base: 151552 is the base, and the codes 151553 to
	/// 151556 are that base plus 1 to 4.
	/// </summary>
	public class __Global
	{
		/// <summary>
		///  Facility SecureBlackbox Key Storage Root error code
		/// </summary>
		public const int ERROR_FACILITY_KEYSTORAGE = 151552;

		/// <summary>
		///  Key not found.
		/// </summary>
		public const int ERROR_KS_KEY_NOT_FOUND = 151553;

		/// <summary>
		///  Unsupported key type.
		/// </summary>
		public const int ERROR_KS_UNSUPPORTED_KEY_TYPE = 151554;

		/// <summary>
		///  Object not found.
		/// </summary>
		public const int ERROR_KS_OBJECT_NOT_FOUND = 151555;

		/// <summary>
		///  Failed to add object.
		/// </summary>
		public const int ERROR_KS_FAILED_TO_ADD_OBJECT = 151556;


		/// <summary>
		///  Cannot change the cryptoprovider for an opened storage
		/// </summary>
		public const string SCannotChangeCPContainerOpen = @"Cannot change the cryptoprovider for an opened storage";

		/// <summary>
		///  Storage is not opened
		/// </summary>
		public const string SStorageNotOpen = @"Storage is not opened";

		/// <summary>
		///  Storage is already open
		/// </summary>
		public const string SStorageAlreadyOpen = @"Storage is already open";

		/// <summary>
		///  Cryptoprovider not found
		/// </summary>
		public const string SCryptoProviderNotFound = @"Cryptoprovider not found";

		/// <summary>
		///  Key not found
		/// </summary>
		public const string SKeyNotFound = @"Key not found";

		/// <summary>
		///  Unsupported key type
		/// </summary>
		public const string SUnsupportedKeyType = @"Unsupported key type";

		/// <summary>
		///  Object not found
		/// </summary>
		public const string SObjectNotFound = @"Object not found";

		/// <summary>
		///  Failed to add object
		/// </summary>
		public const string SFailedToAddObject = @"Failed to add object";

		/// <summary>
		///  Storage is read-only
		/// </summary>
		public const string SStorageReadOnly = @"Storage is read-only";

	}

	/// <summary>
	/// Empty subclass that lets callers import these constants with a static using.
	/// </summary>
	public class Unit : __Global
	{
		// zero-length unit
	}
}

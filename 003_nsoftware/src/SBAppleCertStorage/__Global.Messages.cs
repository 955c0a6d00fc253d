/*
 * Message templates for adding or saving a certificate, with short labels that name each step of
 * that process. The templates take a {0} argument in composite-format style.
 */
namespace SBAppleCertStorage
{
	public static partial class __Global
	{
		public const string SMethodNotAvailable = "This method is not available on current OS";
		/// <summary>
		/// The {0} argument takes a step label such as sStepSecItemAdd, for example "Call To
		/// SecItemAdd". The text ends in ": " so an error detail can be appended after the
		/// framework name.
		/// </summary>
		public const string SFailedToAddCertificateStep = "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: ";
		/// <summary>
		/// The {0} argument takes an error value, and the rest of the text is fixed.
		/// </summary>
		public const string SFailedToSaveCertificateToPFX = "Error {0} when trying to save the certificate to the intermediate PFX container";

		/// <summary>
		/// These step labels are plain phrases with no placeholders, so each can be passed in whole
		/// as an argument.
		/// </summary>
		public const string sStepCheckPassword = "Password Check";
		public const string sStepSecCertAddToKeyChain = "Add Certificate to KeyChain";
		public const string sStepSecItemDelete = "Call To SecItemDelete";
		public const string sStepSaveToPFX = "Save To Intermediate PFX";
		public const string sStepSecAccessCreate = "Call To SecAccessCreate";
		public const string sStepSecPKCS12Import = "Import Intermediate PFX";
		public const string sStepCFDictionaryGetValueIfPresent = "Call To CFDictionaryGetValueIfPresent";
		public const string sStepSecItemAdd = "Call To SecItemAdd";
	}
}

/*
 * Holds the general error message texts for the certificate storage as public string constants in
 * the partial static class __Global, whose declarations across several files are merged into one
 * class. Some messages are complete sentences. Others end in ": " so that error details can be
 * appended, for example SFailedToClearAll followed by a status value. None of these strings holds
 * a format placeholder, so they can be used as they are, without string.Format. Because they are
 * const, callers in other assemblies keep their own copy of each text until they are rebuilt.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;


namespace SBAppleCertStorage
{
	public static partial class __Global
	{
		/// <summary>
		/// These first messages are complete sentences with no trailing separator.
		/// </summary>
		public const string SIndexOutOfBounds = "Index out of bounds";
		public const string SUnsupportedAlgorithm = "Unsupported algorithm";
		public const string SNoResult = "No result objects from Apple Security Framework API";
		public const string SReadOnly = "Cannot modify - storage is in ReadOnly mode";
		public const string SNoPassword = "Only password protected private keys allowed";
		public const string SMatchingPrivKeyNotFound = "Matching private key not found";
		/// <summary>
		/// From here on, the messages that mention the Apple Security Framework end in ": " and
		/// expect error text to follow them.
		/// </summary>
		public const string SFailedToClearAll = "Failed to clear keychain due to Apple Security Framework error: ";
		public const string SFailedToGetPrivateKey = "Failed to retrieve certificate private key";
		public const string SFailedToGetPublicKey = "Failed to retrieve certificate public key";
		public const string SFailedToAddCertificate = "Failed to add certificate to keychain due to Apple Security Framework error: ";
		public const string SFailedToSetTrusted = "Failed to set certificate as trusted due to Apple Security Framework error: ";
		public const string SUnableToDeleteCertificate = "Unable to delete certificate due to Apple Security Framework error: ";
		public const string SFailedToBind = "Binding to existing private key failed due to Apple Security Framework error: ";
		/// <summary>
		/// This message and the two about public keys end without a separator, so they stand alone.
		/// </summary>
		public const string SFailedToExportCertificate = "Failed to export certificate to DER";
		public const string SFailedToValidateCertificate = "Failed to validate certificate due to Apple Security Framework error: ";
		public const string SFailedToGetCertificates = "Failed to get certificates due to Apple Security Framework error: ";
		public const string SFailedToGetKeychains = "Failed to get list of keychains due to Apple Security Framework error: ";
		public const string SFailedToChangeSearchList = "Failed to change keychain search list due to Apple Security Framework error: ";
		public const string SFailedToOpenKeychain = "Failed to open keychain due to Apple Security Framework error: ";
		public const string SUnableToDeleteKeychain = "Unable to delete keychain due to Apple Security Framework error: ";
		public const string SUnableToCreateKeychain = "Unable to create keychain due to Apple Security Framework error: ";
		public const string SFailedToGetAttributes = "Failed to get attributes for a public key";
		public const string SFailedToGetPublicKeyLabel = "Failed to get a public key label";
		/// <summary>
		/// Like the other framework messages, this one ends in ": " so that error details can be
		/// appended.
		/// </summary>
		public const string SFailedToExportPrivateKey = "Failed to export the certificate's private key due to Apple Security Framework error: ";
	}
}

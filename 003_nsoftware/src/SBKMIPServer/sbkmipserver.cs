/*
 * Collects the KMIP server's message texts as public string constants on __Global. They cover
 * initialization, authentication, parsing, object and attribute lookups, object states, key
 * derivation, cryptographic use and general result reasons. Unit derives from __Global, so each
 * constant can also be reached through the Unit class name.
 */
using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPMessage;
using SBKMIPOperations;

namespace SBKMIPServer
{
	public class __Global
	{
		/// <summary>
		/// Each const value is copied into the code that uses it when that code is compiled, so a
		/// changed text reaches other code only after that code is rebuilt.
		/// </summary>
		public const string SServerMustBeInitialized = "Server must be initialized";
		/// <summary>
		/// Text for a missing authentication validation handler; it names the event that must be
		/// handled.
		/// </summary>
		public const string SUnassignedValidationHandler = "Authentication validation handler is not assigned. Please handle the ObribeMexationValidate event and implement proper authentication validation code there.";
		public const string SErrorAuthentication = "Error checking authentication";
		/// <summary>
		/// Parsing texts: an unparsable message, a field repeated within a header, batch item or
		/// payload, and a differing protocol major version.
		/// </summary>
		public const string SErrorParsing = "Message cannot be parsed";
		public const string SErrorDuplicates = "The same field is contained in a header/batch item/payload more than once";
		public const string SProtocolMajorVersionMismatch = "Protocol major version mismatch";
		/// <summary>
		/// Texts for an empty identifier or an unrecognized object type or revocation reason.
		/// </summary>
		public const string SUniqueIdentifierEmpty = "UniqueIdentifier is empty";
		public const string SIllegalObjectType = "Object Type is not recognized";
		public const string SIncorrectObjectType = "Incorrect object type";
		public const string SIllegalRevocationReason = "Revocation Reason is not recognized";
		/// <summary>
		/// Cryptographic attribute checks, including public and private attributes whose algorithm
		/// or length differ.
		/// </summary>
		public const string SNotSetCryptographicAlgorithm = "Cryptographic algorithm is not set";
		public const string SNotSamePublicPrivateCryptographicAlgorithm = "Cryptographic algorithm in public and private attributes not same";
		public const string SNotSamePublicPrivateCryptographicLength = "Cryptographic length in public and private attributes not same";
		public const string SNotSetCryptographicParameters = "Cryptographic parameters is not set";
		public const string SNotSetCryptographicUsageMask = "Cryptographic usage mask is not set";
		/// <summary>
		/// Lookup and archive texts: name clashes, unknown objects, objects that cannot be re-keyed
		/// or certified, and archive state conflicts.
		/// </summary>
		public const string SDuplicateName = "Object with the same Name attribute value already exists";
		public const string SObjectNotFound = "Object not found";
		public const string SObjectNotReKeyed = "Object specified is not able to be re-keyed";
		public const string SObjectNotCertified = "Object specified is not able to be certified";
		public const string SObjectIsArchived = "Object is archived";
		public const string SObjectIsAlreadyArchived = "Object is already archived";
		public const string SObjectIsNotArchived = "Object is not archived";
		public const string SObjectIsNotCertificate = "Object is not certificate";
		/// <summary>
		/// Attribute texts: repeated names, existing or missing attributes or instances, and
		/// unsupported or read-only attributes.
		/// </summary>
		public const string SDuplicateAttributeName = "The same Attribute Name is present more than once";
		public const string SAttributeAlreadyExists = "The specified attribute already exists";
		public const string SAttributeNotExists = "The specified attribute does not exist";
		public const string SAttributeInstanceNotExists = "No matching attribute instance exists";
		public const string SAttributeNotSupported = "Attribute is not supported for this object";
		public const string SAttributeIsReadOnly = "Attribute is read only";
		/// <summary>
		/// State texts for the states required before activation, revocation, deactivation and
		/// destruction.
		/// </summary>
		public const string SObjectStateNotPreActive = "Object is not in Pre-Active state";
		public const string SObjectStateNotActive = "Object is not in Active state";
		public const string SObjectStateNotSuitable = "Object state is not suitable for performing the operation";
		public const string SObjectTypeNotActivated = "Objects of this type is not able to be activated";
		public const string SObjectTypeNotRevoked = "Objects of this type is not able to be revoked";
		public const string SObjectStateNotDeactivated = "Objects with this state is not able to be deactivated";
		public const string SObjectAlreadyDestroyed = "Object exists, but has already been destroyed";
		public const string SObjectStateNotDestroyed = "Object is not in Pre-Active, Deactivated or Compromised state";
		public const string SDifferentObjectTypes = "Object type does not match type of cryptographic object provided";
		/// <summary>
		/// Offset texts come in two variants. The Key pair restricts Activation, Process Start,
		/// Protect Stop and Deactivation Date; the KeyPair pair restricts only Activation and
		/// Deactivation Date.
		/// </summary>
		public const string SOffsetValueWithIllegalAttributesKey = "Offset field is not permitted to be specified at the same time as any of the Activation Date, Process Start Date, Protect Stop Date, or Deactivation Date attributes";
		public const string SOffsetValueWithoutActivationDateKey = "An offset cannot be used to specify new Process Start, Protect Stop and/or Deactivation Date attribute values since no Activation Date has been specified for the existing key";
		public const string SOffsetValueWithIllegalAttributesKeyPair = "Offset field is not permitted to be specified at the same time as any of the Activation Date or Deactivation Date attributes";
		public const string SOffsetValueWithoutActivationDateKeyPair = "An offset cannot be used to specify new Deactivation Date attribute value since no Activation Date has been specified for the existing key";
		/// <summary>
		/// Derivation texts, including data supplied both as Derivation Data and as a Secret Data
		/// object.
		/// </summary>
		public const string SInvalidDerivationMethod = "Invalid derivation method";
		public const string SInvalidDerivationParameters = "Invalid derivation parameters";
		public const string SDerivationWithSecretData = "Ambiguous derivation data provided both with Derivation Data and Secret Data object";
		public const string SObjectCanNotDeriveKey = "Object cannot derive key";
		/// <summary>
		/// Texts for objects unfit for encryption, decryption, signing, MAC or verification, plus
		/// date, correlation value and parameter checks.
		/// </summary>
		public const string SObjectCanNotEncrypt = "Object specified is not able to be used for encryption";
		public const string SObjectCanNotDecrypt = "Object specified is not able to be used for decryption";
		public const string SObjectProcessStartDateLess = "Object Process Start Date is less than current date";
		public const string SObjectProcessStopDateLess = "Object Process Stop Date is greater than current date";
		public const string SNoOpeartionWithCorrelationValue = "No outstanding operation with the specified Correlation Value exists";
		public const string SIncorrectParameters = "Incorrect parameters";
		public const string SCryptographicParametersNotSet = "Cryptographic parameters not set";
		public const string SObjectCanNotSign = "Object specified is not able to be used for signing";
		public const string SObjectCanNotVerifySign = "Object specified is not able to be used for signature verification";
		public const string SObjectCanNotMAC = "Object specified is not able to be used for generate MAC";
		public const string SObjectCanNotVerifyMAC = "Object specified is not able to be used for MAC verification";
		/// <summary>
		/// Certificate texts: no certificates to validate, an invalid request type or key, and
		/// rejection by the user.
		/// </summary>
		public const string SNotSetCertificatesValidate = "Not set certificates for validate";
		public const string SInvalidCertificateRequestType = "Invalid certificate request type";
		public const string SInvalidCertificateRequestKey = "Invalid certificate request key";
		public const string SRejectedByUser = "Rejected by user";
		/// <summary>
		/// General result texts, from read-only storage and oversized responses to unsupported
		/// formats and missing key values.
		/// </summary>
		public const string SServerReadOnly = "Storage is read-only";
		public const string SResponseTooLarge = "Response too large";
		public const string SInvalidMessage = "Invalid message";
		public const string SInvalidField = "Invalid field";
		public const string SMissingData = "Missing data";
		public const string SFeatureNotSuported = "Feature not suported";
		public const string SCryptographicFailure = "Cryptographic failure";
		public const string SIllegalOperation = "Illegal operation";
		public const string SPermissionDenied = "Permission denied";
		public const string SIndexOutOfBounds = "Index out of bounds";
		public const string SApplicationNamespaceNotSupported = "Application namespace not supported";
		public const string SKeyFormatTypeNotSupported = "Key format type not supported";
		public const string SKeyCompressionTypeNotSupported = "Key compression type not supported";
		public const string SEncodingOptionError = "Encoding option error";
		public const string SKeyValueNotPresent = "Key value not present";
		/// <summary>
		/// Text for a setting that cannot change while the server is active.
		/// </summary>
		public const string SCannotChangeActiveServer = "Cannot be changed while the server is active";
	}
	public class Unit : __Global
	{
	}
}

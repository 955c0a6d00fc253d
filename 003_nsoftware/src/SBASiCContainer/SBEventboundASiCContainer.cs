using SBASiCContainer;
using SBCMS;
using SBX509;
using SBCustomCertStorage;
using SBXMLCore;
using SBXMLSig;
using SBXMLAdESIntf;

using SBConstants;
using SBUtils;
namespace SBASiCContainer {
	/// <summary>
	/// Represents the method that handles the OnBeforeManifestPrepared event of <see cref="TElOpenDocumentASiCContainer"/>.
	/// </summary>
	///<remarks>
	/// This event
	/// is fired before a manifest is prepared, and allows the user of this method to
	/// add his own files to the document. The argument is an instance of the <see cref="TElOpenDocumentXMLManifest"/>.
	/// </remarks>
	public delegate void TSBASiCBeforeManifestPreparedEvent(object Sender, TElOpenDocumentXMLManifest Manifest);


	/// <summary>
	/// Represents the method that handles the OnCAdESExternalSign event of <see cref="TElASiCContainer"/>.
	/// </summary>
	///<remarks>
	/// Please refer to the AfterSign event documentation for usage example.
	/// </remarks>
	/// <param name="Sender"> the event source. </param>
	/// <param name="Signature"> the CMS signature structure. </param>
	/// <param name="SigningCertificate"> the signing certificate. </param>
	/// <param name="Chain"> the trusted cert storage of certificates to be used when validating the CAdES signature.</param>
	public delegate void TSBASiCCAdESExternalSignEvent(object Sender, TElCMSSignature Signature, TElX509Certificate SigningCertificate, TElCustomCertStorage Chain);


	/// <summary>
	/// Represents the method that will handle the OnManifestPrepared event of <see cref="TElDigitalSignatureInfo"/>.
	/// </summary>
	///<remarks>
	/// Use this event to
	/// update the manifest with additional references to the files added.
	/// </remarks>
	/// <param name="Sender"> the event source. </param>
	/// <param name="Manifest"> the prepared manifest for the signature. </param>
	public delegate void TSBASiCManifestPreparedEvent(object Sender, TElXMLDOMDocument Manifest);


	/// <summary>
	/// The following enumerated values can be returned when the <see cref="TElASiCContainer.getSignatureForm"/> method is called.
	/// </summary>
	public enum TSBASiCSignatureForm {
		/// <summary> Unknown signature form. </summary>
		asfUnknown = 0,
		/// <summary> Signature form does not contain timestamp and complete certificate revocation status (i.e BASELINE-B/T/LT signatures) </summary>
		asfSimple = 1,
		/// <summary> Signature form contains timestamp and/or complete certificate revocation status (i.e. BASELINE-LTA signatures) </summary>
		asfExtended = 2
	}


	/// <summary>
	/// The following enumerated values can be returned when the <see cref="TElASiCContainer.DetectSignatureType"/> method is called.
	/// </summary>
	public enum TSBASiCSignatureType {
		/// <summary> Timestamp found, signature type is not determined. </summary>
		astTimestamp = 0,
		/// <summary> CAdES signature found. </summary>
		astCAdES = 1,
		/// <summary> XAdES signature found. </summary>
		astXAdES = 2
	}


	/// <summary>
	/// The following enumerated values can be returned when the <see cref="TElASiCContainer.getSignatureValidity"/> method is called.
	/// </summary>
	public enum TSBASiCSignatureValidity {
		/// <summary> Unknown signature validity. Signature or hash can be invalid. </summary>
		asvUnknown = 0,
		/// <summary> Signature is invalid. </summary>
		asvInvalidSignature = 1,
		/// <summary> Hash is invalid, but signature itself is valid. </summary>
		asvInvalidHash = 2,
		/// <summary> Cryptographically valid signature. </summary>
		asvValidSignature = 3,
		/// <summary> Valid signature and valid hashes. </summary>
		asvValidSignatureAndHash = 4
	}


	/// <summary>
	/// Represents the method that will handle the OnXAdESAfterSign event.
	/// </summary>
	///<remarks>
	/// Signer is the <see cref="TElXMLSigner"/> component. XAdESSigner is the <see cref="TElXAdESSigner"/> component.
	/// </remarks>
	public delegate void TSBASiCXAdESAfterSignEvent(object Sender, TElXMLSigner Signer, TElXAdESSigner XAdESSigner);


	/// <summary>
	/// Represents the method that will handle the OnXAdESBeforeSign event.
	/// </summary>
	///<remarks>
	/// Signer is the <see cref="TElXMLSigner"/> component. XAdESSigner is the <see cref="TElXAdESSigner"/> component.
	/// </remarks>
	public delegate void TSBASiCXAdESBeforeSignEvent(object Sender, TElXMLSigner Signer, TElXAdESSigner XAdESSigner);


	/// <summary>
	/// Represents the method that will handle the OnXAdESExternalSign event.
	/// </summary>
	///<remarks>
	/// Signer is the <see cref="TElXMLSigner"/> component. XAdESSigner is the <see cref="TElXAdESSigner"/> component.
	/// ParentElement is the XML element, which will act as parent element of the Signature under construction.
	/// </remarks>
	public delegate void TSBASiCXAdESExternalSignEvent(object Sender, TElXMLSigner Signer, TElXAdESSigner XAdESSigner, TElXMLDOMElement ParentElement);


	/// <summary>
	/// Represents the method that will handle the OnXAdESPrepareSignature event.
	/// </summary>
	///<remarks>
	/// Signer is the <see cref="TElXMLSigner"/> component. XAdESSigner is the <see cref="TElXAdESSigner"/> component that
	/// was assigned AdESSignatureForm and SigPolicyID/SigPolicyQualifier.
	/// </remarks>
	public delegate void TSBASiCXAdESPrepareSignatureEvent(object Sender, TElXMLSigner Signer, TElXAdESSigner XAdESSigner);
}

/*
 * Declares the callback signatures for the operations of a built-in KMIP server. Each operation
 * has a Before, a main and an After delegate, and all three take the sender and a long
 * ConnectionId. The Before forms receive the request fields and a ref bool Reject. The main forms
 * carry the inputs and return identifiers, output bytes and an int OperationStatus through ref
 * parameters. The After forms take OperationStatus by ref along with some of the results, so a
 * handler can change them. A separate set of New, Get, Modify and Remove Saving delegates takes no
 * sender or connection, only a byte[] CorrelationValue and the state that goes with it.
 */
using System; using SBKMIPBuiltInServer; using System.ComponentModel; using System.Collections.Generic; using System.Runtime.InteropServices; using System.Text; using System.IO;
namespace SBKMIPBuiltInServer {
    /// <summary>
    /// Attribute is passed as a plain reference, not ref; the only value the handler sends back is
    /// OperationStatus.
    /// </summary>
    public delegate void TSBKMIPBuiltInAddAttributeEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int OperationStatus);
    /// <summary>
    /// ObjectGroup is ref, so a handler can change the group in the same call that yields
    /// UniqueIdentifier and OperationStatus for the added certificate.
    /// </summary>
    public delegate void TSBKMIPBuiltInAddCertificateEvent(object Sender, long ConnectionId, SBX509.TElX509Certificate Cert, SBKMIPAttributes.TElKMIPAttributesList Attributes, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAddKeyEvent(object Sender, long ConnectionId, SBCustomCrypto.TElKeyMaterial Key, SBKMIPAttributes.TElKMIPAttributesList Attributes, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterAddAttributeEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterAddCertificateEvent(object Sender, long ConnectionId, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterAddKeyEvent(object Sender, long ConnectionId, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus);
    /// <summary>
    /// CorrelationValue, DecryptedData and OperationStatus are all ref, so the handler may replace
    /// the output bytes and the status in this call.
    /// </summary>
    public delegate void TSBKMIPBuiltInAfterDecryptEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] DecryptedData, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterDeriveKeyEvent(object Sender, long ConnectionId, ref string NewUniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterEncryptEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] EncryptedData, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterGenerateCertificateEvent(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterGenerateKeyEvent(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterGenerateKeyPairEvent(object Sender, long ConnectionId, ref string PrivateUniqueIdentifier, ref string PublicUniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterGetAttributesEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttributesList Attributes, ref int OperationStatus);
    /// <summary>
    /// Only OperationStatus is ref here; ObjectType, Key and Cert are plain parameters, unlike the
    /// GetObject delegate, where all three are outputs.
    /// </summary>
    public delegate void TSBKMIPBuiltInAfterGetObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, short ObjectType, SBCustomCrypto.TElKeyMaterial Key, SBX509.TElX509Certificate Cert, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterHashEvent(object Sender, long ConnectionId, ref byte[] CorrelationValue, ref byte[] HashData, ref int OperationStatus);
    /// <summary>
    /// UniqueIdentifiers is passed by value, so a handler can change the list's contents, but a new
    /// list it assigns to the parameter stays local.
    /// </summary>
    public delegate void TSBKMIPBuiltInAfterListEvent(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject, SBStringList.TElStringList UniqueIdentifiers, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterMACEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] MACData, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterModifyAttributeEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int OperationStatus);
    /// <summary>
    /// LeaseTime and LastChangeDate are ref, so the handler can adjust the lease figures as well as
    /// the status.
    /// </summary>
    public delegate void TSBKMIPBuiltInAfterObtainLeaseEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref int LeaseTime, ref System.DateTime LastChangeDate, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterReCertifyEvent(object Sender, long ConnectionId, ref string NewUniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterRekeyEvent(object Sender, long ConnectionId, ref string NewUniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterRekeyKeyPairEvent(object Sender, long ConnectionId, ref string NewPrivateUniqueIdentifier, ref string NewPublicUniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterRemoveObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterSignEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] SignatureData, ref int OperationStatus);
    /// <summary>
    /// ValidationResult is a ref TSBPublicKeyVerificationResult, so a handler can override the
    /// verification outcome along with OperationStatus.
    /// </summary>
    public delegate void TSBKMIPBuiltInAfterVerifyEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidationResult, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInAfterVerifyMACEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref bool IsValid, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInBeforeAddAttributeEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref bool Reject);
    /// <summary>
    /// ObjectGroup is ref here as in the main add delegate, so a group set in this handler is the
    /// value the caller holds after the call.
    /// </summary>
    public delegate void TSBKMIPBuiltInBeforeAddCertificateEvent(object Sender, long ConnectionId, SBX509.TElX509Certificate Cert, ref string ObjectGroup, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeAddKeyEvent(object Sender, long ConnectionId, SBCustomCrypto.TElKeyMaterial Key, ref string ObjectGroup, ref bool Reject);
    /// <summary>
    /// CorrelationValue is ref even in this Before form, so a handler can set it as well as Reject.
    /// </summary>
    public delegate void TSBKMIPBuiltInBeforeDecryptEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref bool Reject);
    /// <summary>
    /// Several input identifiers arrive together in UniqueIdentifiers, with a short ObjectType and
    /// an int DerivationMethod.
    /// </summary>
    public delegate void TSBKMIPBuiltInBeforeDeriveKeyEvent(object Sender, long ConnectionId, short ObjectType, SBStringList.TElStringList UniqueIdentifiers, int DerivationMethod, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeEncryptEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeGenerateCertificateEvent(object Sender, long ConnectionId, string PublicKeyUniqueIdentifier, SBX509.TElX509Certificate CertTemplate, SBPKCS10.TElCertificateRequest CertRequest, ref bool Reject);
    /// <summary>
    /// KeyAlgorithm and KeyLength are ref alongside Reject, so a handler can change the requested
    /// algorithm or size instead of only accepting or refusing it.
    /// </summary>
    public delegate void TSBKMIPBuiltInBeforeGenerateKeyEvent(object Sender, long ConnectionId, ref int KeyAlgorithm, ref int KeyLength, ref bool Reject);
    /// <summary>
    /// Adds a ref DefaultECCurve to the same algorithm and length pair, so the curve can be changed
    /// here too.
    /// </summary>
    public delegate void TSBKMIPBuiltInBeforeGenerateKeyPairEvent(object Sender, long ConnectionId, ref int KeyAlgorithm, ref int KeyLength, ref int DefaultECCurve, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeGetAttributesEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeGetObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject);
    /// <summary>
    /// Takes no UniqueIdentifier, only the HashAlgorithm and a ref CorrelationValue.
    /// </summary>
    public delegate void TSBKMIPBuiltInBeforeHashEvent(object Sender, long ConnectionId, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeListEvent(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeMACEvent(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeModifyAttributeEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeObtainLeaseEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeReCertifyEvent(object Sender, long ConnectionId, string OldUniqueIdentifier, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeRekeyEvent(object Sender, long ConnectionId, string OldUniqueIdentifier, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeRekeyKeyPairEvent(object Sender, long ConnectionId, string OldPrivateUniqueIdentifier, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeRemoveObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeSignEvent(object Sender, long ConnectionId, string UniqueIdentifier, int KeyAlgorithm, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeVerifyEvent(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject);
    public delegate void TSBKMIPBuiltInBeforeVerifyMACEvent(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject);
    /// <summary>
    /// Receives one Data chunk with InitIndicator and FinalIndicator flags, plus the mode,
    /// TagLength and padding, and returns bytes through the ref array EncryptedData together with
    /// CorrelationValue and OperationStatus.
    /// </summary>
    public delegate void TSBKMIPBuiltInDecryptEvent(object Sender, long ConnectionId, string UniqueIdentifier, byte[] Data, byte[] IVCounterNonce, bool InitIndicator, bool FinalIndicator, SBSymmetricCrypto.TSBSymmetricCryptoMode BlockCipherMode, int TagLength, SBSymmetricCrypto.TSBSymmetricCipherPadding PaddingMethod, ref byte[] CorrelationValue, ref byte[] EncryptedData, ref int OperationStatus);
    /// <summary>
    /// Takes InitializationVector and DerivationData as inputs and returns one NewUniqueIdentifier,
    /// whatever the number of source identifiers.
    /// </summary>
    public delegate void TSBKMIPBuiltInDeriveKeyEvent(object Sender, long ConnectionId, short ObjectType, SBStringList.TElStringList UniqueIdentifiers, int DerivationMethod, byte[] InitializationVector, byte[] DerivationData, ref string NewUniqueIdentifier, ref int OperationStatus);
    /// <summary>
    /// Unlike the decrypt delegate, this one takes RandomIV and passes IVCounterNonce by ref, so
    /// the nonce in use can come back to the caller.
    /// </summary>
    public delegate void TSBKMIPBuiltInEncryptEvent(object Sender, long ConnectionId, string UniqueIdentifier, byte[] Data, bool InitIndicator, bool FinalIndicator, SBSymmetricCrypto.TSBSymmetricCryptoMode BlockCipherMode, int TagLength, SBSymmetricCrypto.TSBSymmetricCipherPadding PaddingMethod, bool RandomIV, ref byte[] IVCounterNonce, ref byte[] CorrelationValue, ref byte[] EncryptedData, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInGenerateCertificateEvent(object Sender, long ConnectionId, string PublicKeyUniqueIdentifier, SBX509.TElX509Certificate CertTemplate, SBPKCS10.TElCertificateRequest CertRequest, ref string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInGenerateKeyEvent(object Sender, long ConnectionId, int KeyAlgorithm, int KeyLength, string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInGenerateKeyPairEvent(object Sender, long ConnectionId, int KeyAlgorithm, int KeyLength, int DefaultECCurve, string ObjectGroup, ref string PrivateUniqueIdentifier, ref string PublicUniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInGetAttributesEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBStringList.TElStringList AttributeNames, SBKMIPAttributes.TElKMIPAttributesList Attributes, ref int OperationStatus);
    /// <summary>
    /// ObjectType, Key and Cert are all ref, so the handler supplies the object type and whichever
    /// of key or certificate applies.
    /// </summary>
    public delegate void TSBKMIPBuiltInGetObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref short ObjectType, ref SBCustomCrypto.TElKeyMaterial Key, ref SBX509.TElX509Certificate Cert, ref int OperationStatus);
    /// <summary>
    /// Each GetSaving delegate takes a CorrelationValue and returns one object through a ref
    /// parameter; if the handler does not assign it, the caller's value stays in place.
    /// </summary>
    public delegate void TSBKMIPBuiltInGetSavingEncryptCryptoEvent(byte[] CorrelationValue, ref SBCustomCrypto.TElCustomCrypto Crypto);
    public delegate void TSBKMIPBuiltInGetSavingEncryptDataEvent(byte[] CorrelationValue, ref byte[] Data);
    public delegate void TSBKMIPBuiltInGetSavingEncryptIVEvent(byte[] CorrelationValue, ref byte[] IV);
    public delegate void TSBKMIPBuiltInGetSavingHashHashFuncEvent(byte[] CorrelationValue, ref SBHashFunction.TElHashFunction HashFunc);
    public delegate void TSBKMIPBuiltInGetSavingSignCryptoEvent(byte[] CorrelationValue, ref SBCustomCrypto.TElCustomCrypto Crypto);
    public delegate void TSBKMIPBuiltInGetSavingSignHashFuncEvent(byte[] CorrelationValue, ref SBHashFunction.TElHashFunction HashFunc);
    public delegate void TSBKMIPBuiltInHashEvent(object Sender, long ConnectionId, int HashAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator, ref byte[] CorrelationValue, ref byte[] HashData, ref int OperationStatus);
    /// <summary>
    /// LocatedItems is a ref int kept apart from the UniqueIdentifiers list, so the reported count
    /// and the number of strings added are set separately.
    /// </summary>
    public delegate void TSBKMIPBuiltInListEvent(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject, int OffsetItems, int MaximumItems, SBStringList.TElStringList UniqueIdentifiers, ref int LocatedItems, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInMACEvent(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator, ref byte[] CorrelationValue, ref byte[] MACData, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInModifyAttributeEvent(object Sender, long ConnectionId, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int OperationStatus);
    /// <summary>
    /// Data is passed by value; this delegate returns nothing to the caller.
    /// </summary>
    public delegate void TSBKMIPBuiltInModifySavingEncryptEvent(byte[] CorrelationValue, byte[] Data);
    /// <summary>
    /// The New forms take their state by value; the IV and Crypto here match what
    /// GetSavingEncryptIV and GetSavingEncryptCrypto return by ref.
    /// </summary>
    public delegate void TSBKMIPBuiltInNewSavingEncryptEvent(byte[] CorrelationValue, byte[] IV, SBCustomCrypto.TElCustomCrypto Crypto);
    public delegate void TSBKMIPBuiltInNewSavingHashEvent(byte[] CorrelationValue, SBHashFunction.TElHashFunction HashFunc);
    /// <summary>
    /// Takes both a crypto object and a hash function, the two items GetSavingSignCrypto and
    /// GetSavingSignHashFunc return.
    /// </summary>
    public delegate void TSBKMIPBuiltInNewSavingSignEvent(byte[] CorrelationValue, SBCustomCrypto.TElCustomCrypto Crypto, SBHashFunction.TElHashFunction HashFunc);
    public delegate void TSBKMIPBuiltInObtainLeaseEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref int LeaseTime, ref System.DateTime LastChangeDate, ref int OperationStatus);
    /// <summary>
    /// Takes an int Offset and a certificate request for the old identifier, and returns a
    /// NewUniqueIdentifier.
    /// </summary>
    public delegate void TSBKMIPBuiltInReCertifyEvent(object Sender, long ConnectionId, string OldUniqueIdentifier, int Offset, SBPKCS10.TElCertificateRequest CertRequest, string ObjectGroup, ref string NewUniqueIdentifier, ref int OperationStatus);
    /// <summary>
    /// Same shape as the recertify delegate but with no certificate request, only Offset and
    /// ObjectGroup.
    /// </summary>
    public delegate void TSBKMIPBuiltInRekeyEvent(object Sender, long ConnectionId, string OldUniqueIdentifier, int Offset, string ObjectGroup, ref string NewUniqueIdentifier, ref int OperationStatus);
    /// <summary>
    /// Starts from the old private key identifier alone and returns new private and public
    /// identifiers as a pair.
    /// </summary>
    public delegate void TSBKMIPBuiltInRekeyKeyPairEvent(object Sender, long ConnectionId, string OldPrivateUniqueIdentifier, int Offset, string ObjectGroup, ref string NewPrivateUniqueIdentifier, ref string NewPublicUniqueIdentifier, ref int OperationStatus);
    public delegate void TSBKMIPBuiltInRemoveObjectEvent(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus);
    /// <summary>
    /// The Remove forms take only CorrelationValue and return nothing.
    /// </summary>
    public delegate void TSBKMIPBuiltInRemoveSavingEncryptEvent(byte[] CorrelationValue);
    public delegate void TSBKMIPBuiltInRemoveSavingHashEvent(byte[] CorrelationValue);
    public delegate void TSBKMIPBuiltInRemoveSavingSignEvent(byte[] CorrelationValue);
    /// <summary>
    /// KeyAlgorithm and HashAlgorithm are plain ints, and the result bytes come back through ref
    /// SignatureData.
    /// </summary>
    public delegate void TSBKMIPBuiltInSignEvent(object Sender, long ConnectionId, string UniqueIdentifier, int KeyAlgorithm, int HashAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator, ref byte[] CorrelationValue, ref byte[] SignatureData, ref int OperationStatus);
    /// <summary>
    /// SignatureData is an input here, and the outcome returns through ref ValidationResult.
    /// </summary>
    public delegate void TSBKMIPBuiltInVerifyEvent(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, byte[] Data, byte[] SignatureData, bool InitIndicator, bool FinalIndicator, ref byte[] CorrelationValue, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidationResult, ref int OperationStatus);
    /// <summary>
    /// MACData is an input, and the result is a ref bool IsValid rather than a verification result
    /// type.
    /// </summary>
    public delegate void TSBKMIPBuiltInVerifyMACEvent(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, byte[] Data, byte[] MACData, bool InitIndicator, bool FinalIndicator, ref byte[] CorrelationValue, ref bool IsValid, ref int OperationStatus);
}

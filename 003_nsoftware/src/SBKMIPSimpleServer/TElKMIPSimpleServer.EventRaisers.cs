/*
 * Connects a KMIP server's operations to user-assigned event handlers, and stores
 * per-correlation-value state for operations that span several requests. Three lists keyed by
 * correlation value hold data, a crypto object with its hash function, and a hash function. A
 * later request carrying the same correlation value can then retrieve what an earlier one stored.
 * Most other methods raise one event each and do nothing when no handler is assigned, so in that
 * case their ref arguments come back exactly as the caller set them. DoCustomCreateObject is the
 * one place that chains events: it reads template attributes, raises the before, generate and
 * after key events in that order, and answers through the sending server.
 */
using System;
using SBCustomCrypto;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;
using SBSymmetricCrypto;
using SBStringList;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBX509;
using SBPKCS10;
using SBKMIPServer;
using SBRandom;

namespace SBKMIPSimpleServer
{
	public partial class TElKMIPSimpleServer : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Overwrites the caller's Data with whatever FSavingEncryptList returns for this
		/// correlation value. What comes back for an unknown value depends on that list, not on
		/// this method.
		/// </summary>
		protected internal void DoGetSavingEncryptData(byte[] CorrelationValue, ref byte[] Data)
		{
			Data = FSavingEncryptList.GetDataByCorrelationValue(CorrelationValue);
		}

		/// <summary>
		/// Updates the entry already stored under this correlation value instead of adding a second
		/// one, so successive calls sharing the value work on one record.
		/// </summary>
		protected internal void DoModifySavingEncrypt(byte[] CorrelationValue, byte[] Data)
		{
			FSavingEncryptList.ModifyData(CorrelationValue, Data);
		}

		/// <summary>
		/// Removes the stored entry for this correlation value. Once the last call of a sequence
		/// has used the entry, removing it keeps the list from growing.
		/// </summary>
		protected internal void DoRemoveSavingEncrypt(byte[] CorrelationValue)
		{
			FSavingEncryptList.RemoveByCorrelationValue(CorrelationValue);
		}

		/// <summary>
		/// Stores the crypto object and the hash function together under one correlation value. The
		/// two getters below retrieve each of them separately by that same value.
		/// </summary>
		protected internal void DoNewSavingSign(byte[] CorrelationValue, TElCustomCrypto Crypto, TElHashFunction HashFunc)
		{
			FSavingSignList.Add(CorrelationValue, Crypto, HashFunc);
		}

		/// <summary>
		/// Writes the stored crypto object into the caller's ref argument, replacing whatever the
		/// caller passed in.
		/// </summary>
		protected internal void DoGetSavingSignCrypto(byte[] CorrelationValue, ref TElCustomCrypto Crypto)
		{
			Crypto = FSavingSignList.GetCryptoByCorrelationValue(CorrelationValue);
		}

		/// <summary>
		/// Reads only the hash function half of the entry added by DoNewSavingSign.
		/// </summary>
		protected internal void DoGetSavingSignHashFunc(byte[] CorrelationValue, ref TElHashFunction HashFunc)
		{
			HashFunc = FSavingSignList.GetHashFuncByCorrelationValue(CorrelationValue);
		}

		/// <summary>
		/// Removes the whole sign entry, so both getters above stop finding anything under this
		/// value.
		/// </summary>
		protected internal void DoRemoveSavingSign(byte[] CorrelationValue)
		{
			FSavingSignList.RemoveByCorrelationValue(CorrelationValue);
		}

		/// <summary>
		/// Unlike the sign list, this entry holds only a hash function, because a plain hash needs
		/// no key object.
		/// </summary>
		protected internal void DoNewSavingHash(byte[] CorrelationValue, TElHashFunction HashFunc)
		{
			FSavingHashList.Add(CorrelationValue, HashFunc);
		}

		/// <summary>
		/// Writes into the ref argument, overwriting the caller's value just as the sign getters
		/// do.
		/// </summary>
		protected internal void DoGetSavingHashHashFunc(byte[] CorrelationValue, ref TElHashFunction HashFunc)
		{
			HashFunc = FSavingHashList.GetHashFuncByCorrelationValue(CorrelationValue);
		}

		/// <summary>
		/// Removes the stored hash entry for this correlation value.
		/// </summary>
		protected internal void DoRemoveSavingHash(byte[] CorrelationValue)
		{
			FSavingHashList.RemoveByCorrelationValue(CorrelationValue);
		}

		/// <summary>
		/// Returns a random identifier that differs from the one excluded value. It is compared
		/// against nothing else, so clashes with identifiers held elsewhere are not checked here.
		/// </summary>
		protected internal string GenerateUniqueIdentifier(string InadmissibleUniqueIdentifier = "")
		{
			string Result;
			do
			{
				// Draws a 10-character random string. The loop repeats only if the draw equals
				// InadmissibleUniqueIdentifier.
				Result = SBRandom.__Global.SBRndString(10);
			} while (Result == InadmissibleUniqueIdentifier);
			return Result;
		}

		/// <summary>
		/// Lets a handler veto certificate generation by setting Reject. The template and request
		/// are passed as objects, so a handler may also inspect them.
		/// </summary>
		protected internal void DoBeforeGenerateCertificate(object Sender, long ConnectionId, string PublicKeyUniqueIdentifier, TElX509Certificate CertTemplate, 
			TElCertificateRequest CertRequest, ref bool Reject)
		{
			if (FOnBeforeGenerateCertificate != null)
				FOnBeforeGenerateCertificate(Sender, ConnectionId, PublicKeyUniqueIdentifier, CertTemplate, CertRequest, ref Reject);
		}

		/// <summary>
		/// The handler receives the template and request and writes back the new identifier and an
		/// operation status through the ref arguments.
		/// </summary>
		protected internal void DoGenerateCertificate(object Sender, long ConnectionId, string PublicKeyUniqueIdentifier, TElX509Certificate CertTemplate, 
			TElCertificateRequest CertRequest, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnGenerateCertificate != null)
				FOnGenerateCertificate(Sender, ConnectionId, PublicKeyUniqueIdentifier, CertTemplate, CertRequest, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Gets the same identifier and status variables after generation, so a handler can still
		/// override either one.
		/// </summary>
		protected internal void DoAfterGenerateCertificate(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterGenerateCertificate != null)
				FOnAfterGenerateCertificate(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Algorithm and length are passed by ref here but by value in DoGenerateKey. A handler can
		/// therefore change them before generation, and DoCustomCreateObject passes the changed
		/// values on.
		/// </summary>
		protected internal void DoBeforeGenerateKey(object Sender, long ConnectionId, ref int KeyAlgorithm, ref int KeyLength, ref bool Reject)
		{
			if (FOnBeforeGenerateKey != null)
				FOnBeforeGenerateKey(Sender, ConnectionId, ref KeyAlgorithm, ref KeyLength, ref Reject);
		}

		/// <summary>
		/// Receives the values that DoBeforeGenerateKey may have adjusted, plus the object group.
		/// The handler writes back the identifier and status.
		/// </summary>
		protected internal void DoGenerateKey(object Sender, long ConnectionId, int KeyAlgorithm, int KeyLength, string ObjectGroup,
			ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnGenerateKey != null)
				FOnGenerateKey(Sender, ConnectionId, KeyAlgorithm, KeyLength, ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Runs on the same variables that DoGenerateKey filled, so whatever a handler leaves in
		/// OperationStatus here is what DoCustomCreateObject tests.
		/// </summary>
		protected internal void DoAfterGenerateKey(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterGenerateKey != null)
				FOnAfterGenerateKey(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Same veto pattern as DoBeforeGenerateKey, with DefaultECCurve also open to change
		/// alongside the algorithm and length.
		/// </summary>
		protected internal void DoBeforeGenerateKeyPair(object Sender, long ConnectionId, ref int KeyAlgorithm, ref int KeyLength, ref int DefaultECCurve, ref bool Reject)
		{
			if (FOnBeforeGenerateKeyPair != null)
				FOnBeforeGenerateKeyPair(Sender, ConnectionId, ref KeyAlgorithm, ref KeyLength, ref DefaultECCurve, ref Reject);
		}

		/// <summary>
		/// A pair needs two identifiers, so the handler writes back a private and a public one
		/// through separate ref arguments.
		/// </summary>
		protected internal void DoGenerateKeyPair(object Sender, long ConnectionId, int KeyAlgorithm, int KeyLength, int DefaultECCurve,
			string ObjectGroup, ref string PrivateUniqueIdentifier, ref string PublicUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnGenerateKeyPair != null)
				FOnGenerateKeyPair(Sender, ConnectionId, KeyAlgorithm, KeyLength, DefaultECCurve, ObjectGroup, ref PrivateUniqueIdentifier, ref PublicUniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Both identifiers and the status can be rewritten after the pair is generated.
		/// </summary>
		protected internal void DoAfterGenerateKeyPair(object Sender, long ConnectionId, ref string PrivateUniqueIdentifier, ref string PublicUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterGenerateKeyPair != null)
				FOnAfterGenerateKeyPair(Sender, ConnectionId, ref PrivateUniqueIdentifier, ref PublicUniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// ObjectGroup is by ref, so besides vetoing, the handler can assign the certificate to a
		/// different group before it is stored.
		/// </summary>
		protected internal void DoBeforeAddCertificate(object Sender, long ConnectionId, TElX509Certificate Cert, ref string ObjectGroup, ref bool Reject)
		{
			if (FOnBeforeAddCertificate != null)
				FOnBeforeAddCertificate(Sender, ConnectionId, Cert, ref ObjectGroup, ref Reject);
		}

		/// <summary>
		/// Passes along the request's attribute list next to the certificate. The group, identifier
		/// and status can all be set by the handler.
		/// </summary>
		protected internal void DoAddCertificate(object Sender, long ConnectionId, TElX509Certificate Cert, TElKMIPAttributesList Attributes,
			ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAddCertificate != null)
				FOnAddCertificate(Sender, ConnectionId, Cert, Attributes, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Receives the group as well, so the final group can still differ from the one chosen
		/// before the add.
		/// </summary>
		protected internal void DoAfterAddCertificate(object Sender, long ConnectionId, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterAddCertificate != null)
				FOnAfterAddCertificate(Sender, ConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Mirrors DoBeforeAddCertificate for key material: the handler can veto the add or change
		/// the object group.
		/// </summary>
		protected internal void DoBeforeAddKey(object Sender, long ConnectionId, TElKeyMaterial Key, ref string ObjectGroup, ref bool Reject)
		{
			if (FOnBeforeAddKey != null)
				FOnBeforeAddKey(Sender, ConnectionId, Key, ref ObjectGroup, ref Reject);
		}

		/// <summary>
		/// Same contract as DoAddCertificate, with TElKMIPKeyMaterial in place of the certificate.
		/// </summary>
		protected internal void DoAddKey(object Sender, long ConnectionId, TElKeyMaterial Key, TElKMIPAttributesList Attributes,
			ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAddKey != null)
				FOnAddKey(Sender, ConnectionId, Key, Attributes, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Lets a handler adjust the group, identifier or status after the key is added.
		/// </summary>
		protected internal void DoAfterAddKey(object Sender, long ConnectionId, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterAddKey != null)
				FOnAfterAddKey(Sender, ConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// The handler sees the object type, the list of source identifiers and the derivation
		/// method. It can only veto, because every other argument is passed by value.
		/// </summary>
		protected internal void DoBeforeDeriveKey(object Sender, long ConnectionId, short ObjectType, TElStringList UniqueIdentifiers, int DerivationMethod, ref bool Reject)
		{
			if (FOnBeforeDeriveKey != null)
				FOnBeforeDeriveKey(Sender, ConnectionId, ObjectType, UniqueIdentifiers, DerivationMethod, ref Reject);
		}

		/// <summary>
		/// The new derived object's identifier and status are open to change after derivation.
		/// </summary>
		protected internal void DoAfterDeriveKey(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterDeriveKey != null)
				FOnAfterDeriveKey(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Only the old identifier is given, and the only thing a handler can decide here is
		/// whether to reject.
		/// </summary>
		protected internal void DoBeforeRekey(object Sender, long ConnectionId, string OldUniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeRekey != null)
				FOnBeforeRekey(Sender, ConnectionId, OldUniqueIdentifier, ref Reject);
		}

		/// <summary>
		/// The identifier here is the new one produced by the rekey, not the old one seen by
		/// DoBeforeRekey.
		/// </summary>
		protected internal void DoAfterRekey(object Sender, long ConnectionId, ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterRekey != null)
				FOnAfterRekey(Sender, ConnectionId, ref NewUniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Takes only the old private identifier, even though the operation produces a new pair.
		/// </summary>
		protected internal void DoBeforeRekeyKeyPair(object Sender, long ConnectionId, string OldPrivateUniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeRekeyKeyPair != null)
				FOnBeforeRekeyKeyPair(Sender, ConnectionId, OldPrivateUniqueIdentifier, ref Reject);
		}

		/// <summary>
		/// Returns both the new private and the new public identifier through ref arguments.
		/// </summary>
		protected internal void DoAfterRekeyKeyPair(object Sender, long ConnectionId, ref string NewPrivateUniqueIdentifier, ref string NewPublicUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterRekeyKeyPair != null)
				FOnAfterRekeyKeyPair(Sender, ConnectionId, ref NewPrivateUniqueIdentifier, ref NewPublicUniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Same veto shape as DoBeforeRekey, applied to re-certification.
		/// </summary>
		protected internal void DoBeforeReCertify(object Sender, long ConnectionId, string OldUniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeReCertify != null)
				FOnBeforeReCertify(Sender, ConnectionId, OldUniqueIdentifier, ref Reject);
		}

		/// <summary>
		/// The new certificate's identifier and the status can be rewritten after the operation.
		/// </summary>
		protected internal void DoAfterReCertify(object Sender, long ConnectionId, ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterReCertify != null)
				FOnAfterReCertify(Sender, ConnectionId, ref NewUniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Passes the list filters (type, status, fresh-only flag) by value, so the handler can
		/// reject the request but cannot change its criteria.
		/// </summary>
		protected internal void DoBeforeList(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject, ref bool Reject)
		{
			if (FOnBeforeList != null)
				FOnBeforeList(Sender, ConnectionId, ObjectType, ObjectStatus, OnlyFreshObject, ref Reject);
		}

		/// <summary>
		/// OffsetItems and MaximumItems bound the page of results. The handler adds identifiers to
		/// the shared list and reports LocatedItems.
		/// </summary>
		protected internal void DoList(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject,
			int OffsetItems, int MaximumItems, TElStringList UniqueIdentifiers, ref int LocatedItems, ref int OperationStatus)
		{
			if (FOnList != null)
				FOnList(Sender, ConnectionId, ObjectType, ObjectStatus, OnlyFreshObject, OffsetItems, MaximumItems, UniqueIdentifiers, ref LocatedItems, ref OperationStatus);
		}

		/// <summary>
		/// Gets the same identifier list the DoList handler filled, so it can still edit the list
		/// contents even though the list reference is passed by value.
		/// </summary>
		protected internal void DoAfterList(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject,
			TElStringList UniqueIdentifiers, ref int OperationStatus)
		{
			if (FOnAfterList != null)
				FOnAfterList(Sender, ConnectionId, ObjectType, ObjectStatus, OnlyFreshObject, UniqueIdentifiers, ref OperationStatus);
		}

		/// <summary>
		/// Veto-only hook taking just the requested identifier.
		/// </summary>
		protected internal void DoBeforeGetObject(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeGetObject != null)
				FOnBeforeGetObject(Sender, ConnectionId, UniqueIdentifier, ref Reject);
		}

		/// <summary>
		/// The handler supplies the object's type together with its key material or certificate,
		/// all through ref arguments.
		/// </summary>
		protected internal void DoGetObject(object Sender, long ConnectionId, string UniqueIdentifier, ref short ObjectType, ref TElKeyMaterial Key,
			ref TElX509Certificate Cert, ref int OperationStatus)
		{
			if (FOnGetObject != null)
				FOnGetObject(Sender, ConnectionId, UniqueIdentifier, ref ObjectType, ref Key, ref Cert, ref OperationStatus);
		}

		/// <summary>
		/// Here the type, key and certificate are passed by value, so this handler can change only
		/// the status.
		/// </summary>
		protected internal void DoAfterGetObject(object Sender, long ConnectionId, string UniqueIdentifier, short ObjectType, TElKeyMaterial Key,
			TElX509Certificate Cert, ref int OperationStatus)
		{
			if (FOnAfterGetObject != null)
				FOnAfterGetObject(Sender, ConnectionId, UniqueIdentifier, ObjectType, Key, Cert, ref OperationStatus);
		}

		/// <summary>
		/// Veto-only hook for removal.
		/// </summary>
		protected internal void DoBeforeRemoveObject(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeRemoveObject != null)
				FOnBeforeRemoveObject(Sender, ConnectionId, UniqueIdentifier, ref Reject);
		}

		/// <summary>
		/// The handler performs or reports the removal through OperationStatus alone.
		/// </summary>
		protected internal void DoRemoveObject(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnRemoveObject != null)
				FOnRemoveObject(Sender, ConnectionId, UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Gets the identifier of the removed object and can still change the status.
		/// </summary>
		protected internal void DoAfterRemoveObject(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterRemoveObject != null)
				FOnAfterRemoveObject(Sender, ConnectionId, UniqueIdentifier, ref OperationStatus);
		}

		/// <summary>
		/// Veto-only hook before attributes are read.
		/// </summary>
		protected internal void DoBeforeGetAttributes(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeGetAttributes != null)
				FOnBeforeGetAttributes(Sender, ConnectionId, UniqueIdentifier, ref Reject);
		}

		/// <summary>
		/// Receives the attribute list for the object. The status is the only argument passed by
		/// ref.
		/// </summary>
		protected internal void DoAfterGetAttributes(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttributesList Attributes, ref int OperationStatus)
		{
			if (FOnAfterGetAttributes != null)
				FOnAfterGetAttributes(Sender, ConnectionId, UniqueIdentifier, Attributes, ref OperationStatus);
		}

		/// <summary>
		/// The handler sees the attribute to be added and can reject it.
		/// </summary>
		protected internal void DoBeforeAddAttribute(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref bool Reject)
		{
			if (FOnBeforeAddAttribute != null)
				FOnBeforeAddAttribute(Sender, ConnectionId, UniqueIdentifier, Attribute, ref Reject);
		}

		/// <summary>
		/// Gets the same attribute after it is added and can adjust the status.
		/// </summary>
		protected internal void DoAfterAddAttribute(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (FOnAfterAddAttribute != null)
				FOnAfterAddAttribute(Sender, ConnectionId, UniqueIdentifier, Attribute, ref OperationStatus);
		}

		/// <summary>
		/// Veto hook for modifying an attribute.
		/// </summary>
		protected internal void DoBeforeModifyAttribute(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref bool Reject)
		{
			if (FOnBeforeModifyAttribute != null)
				FOnBeforeModifyAttribute(Sender, ConnectionId, UniqueIdentifier, Attribute, ref Reject);
		}

		/// <summary>
		/// Gets the attribute after modification, along with the status.
		/// </summary>
		protected internal void DoAfterModifyAttribute(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (FOnAfterModifyAttribute != null)
				FOnAfterModifyAttribute(Sender, ConnectionId, UniqueIdentifier, Attribute, ref OperationStatus);
		}

		/// <summary>
		/// CorrelationValue is by ref, so the handler can supply or replace the value that later
		/// calls in the same sequence will share.
		/// </summary>
		protected internal void DoBeforeEncrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeEncrypt != null)
				FOnBeforeEncrypt(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref Reject);
		}

		/// <summary>
		/// InitIndicator and FinalIndicator mark where this call sits in a sequence. IVCounterNonce
		/// is by ref here, whereas DoDecrypt takes it as an input, so the handler can return the IV
		/// it used, for example when RandomIV is set.
		/// </summary>
		protected internal void DoEncrypt(object Sender, long ConnectionId, string UniqueIdentifier, byte[] Data, bool InitIndicator, bool FinalIndicator,
			TSBSymmetricCryptoMode BlockCipherMode, int TagLength, TSBSymmetricCipherPadding PaddingMethod, bool RandomIV,
			ref byte[] IVCounterNonce, ref byte[] CorrelationValue, ref byte[] EncryptedData, ref int OperationStatus)
		{
			if (FOnEncrypt != null)
				FOnEncrypt(Sender, ConnectionId, UniqueIdentifier, Data, InitIndicator, FinalIndicator, BlockCipherMode, TagLength, PaddingMethod, RandomIV,
					ref IVCounterNonce, ref CorrelationValue, ref EncryptedData, ref OperationStatus);
		}

		/// <summary>
		/// Encrypted output and correlation value can both be replaced before they leave the
		/// server.
		/// </summary>
		protected internal void DoAfterEncrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue,
			ref byte[] EncryptedData, ref int OperationStatus)
		{
			if (FOnAfterEncrypt != null)
				FOnAfterEncrypt(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref EncryptedData, ref OperationStatus);
		}

		/// <summary>
		/// Same correlation-value hook as DoBeforeEncrypt, for decryption.
		/// </summary>
		protected internal void DoBeforeDecrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeDecrypt != null)
				FOnBeforeDecrypt(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref Reject);
		}

		/// <summary>
		/// Takes the IV or nonce as input. The handler's output comes back through the ref argument
		/// named EncryptedData.
		/// </summary>
		protected internal void DoDecrypt(object Sender, long ConnectionId, string UniqueIdentifier, byte[] Data, byte[] IVCounterNonce, bool InitIndicator, bool FinalIndicator,
			TSBSymmetricCryptoMode BlockCipherMode, int TagLength, TSBSymmetricCipherPadding PaddingMethod,
			ref byte[] CorrelationValue, ref byte[] EncryptedData, ref int OperationStatus)
		{
			if (FOnDecrypt != null)
				FOnDecrypt(Sender, ConnectionId, UniqueIdentifier, Data, IVCounterNonce, InitIndicator, FinalIndicator, BlockCipherMode, TagLength, PaddingMethod,
					ref CorrelationValue, ref EncryptedData, ref OperationStatus);
		}

		/// <summary>
		/// The decrypted bytes and the correlation value can be rewritten after the operation.
		/// </summary>
		protected internal void DoAfterDecrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue,
			ref byte[] DecryptedData, ref int OperationStatus)
		{
			if (FOnAfterDecrypt != null)
				FOnAfterDecrypt(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref DecryptedData, ref OperationStatus);
		}

		/// <summary>
		/// Gives the handler both the key algorithm and the hash algorithm, along with the
		/// correlation value it may set.
		/// </summary>
		protected internal void DoBeforeSign(object Sender, long ConnectionId, string UniqueIdentifier, int KeyAlgorithm, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeSign != null)
				FOnBeforeSign(Sender, ConnectionId, UniqueIdentifier, KeyAlgorithm, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		/// <summary>
		/// Data may arrive in parts marked by the two indicators, and the signature returns through
		/// SignatureData.
		/// </summary>
		protected internal void DoSign(object Sender, long ConnectionId, string UniqueIdentifier, int KeyAlgorithm, int HashAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator,
			ref byte[] CorrelationValue, ref byte[] SignatureData, ref int OperationStatus)
		{
			if (FOnSign != null)
				FOnSign(Sender, ConnectionId, UniqueIdentifier, KeyAlgorithm, HashAlgorithm, Data, InitIndicator, FinalIndicator,
					ref CorrelationValue, ref SignatureData, ref OperationStatus);
		}

		/// <summary>
		/// The signature and correlation value can be replaced after signing.
		/// </summary>
		protected internal void DoAfterSign(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue,
			ref byte[] SignatureData, ref int OperationStatus)
		{
			if (FOnAfterSign != null)
				FOnAfterSign(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref SignatureData, ref OperationStatus);
		}

		/// <summary>
		/// Unlike DoBeforeSign, only the hash algorithm is passed here.
		/// </summary>
		protected internal void DoBeforeVerify(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeVerify != null)
				FOnBeforeVerify(Sender, ConnectionId, UniqueIdentifier, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		/// <summary>
		/// Takes both the data and the signature. The handler reports the outcome in
		/// ValidationResult, which is separate from OperationStatus.
		/// </summary>
		protected internal void DoVerify(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, byte[] Data, byte[] SignatureData, bool InitIndicator, bool FinalIndicator,
			ref byte[] CorrelationValue, ref TSBPublicKeyVerificationResult ValidationResult, ref int OperationStatus)
		{
			if (FOnVerify != null)
				FOnVerify(Sender, ConnectionId, UniqueIdentifier, HashAlgorithm, Data, SignatureData, InitIndicator, FinalIndicator,
					ref CorrelationValue, ref ValidationResult, ref OperationStatus);
		}

		/// <summary>
		/// Lets a handler override the verification result as well as the status.
		/// </summary>
		protected internal void DoAfterVerify(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue,
			ref TSBPublicKeyVerificationResult ValidationResult, ref int OperationStatus)
		{
			if (FOnAfterVerify != null)
				FOnAfterVerify(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref ValidationResult, ref OperationStatus);
		}

		/// <summary>
		/// No object identifier is passed here, since hashing uses no stored key.
		/// </summary>
		protected internal void DoBeforeHash(object Sender, long ConnectionId, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeHash != null)
				FOnBeforeHash(Sender, ConnectionId, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		/// <summary>
		/// The digest returns through HashData. The indicators allow hashing to be split over
		/// several calls sharing one correlation value.
		/// </summary>
		protected internal void DoHash(object Sender, long ConnectionId, int HashAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator,
			ref byte[] CorrelationValue, ref byte[] HashData, ref int OperationStatus)
		{
			if (FOnHash != null)
				FOnHash(Sender, ConnectionId, HashAlgorithm, Data, InitIndicator, FinalIndicator, ref CorrelationValue, ref HashData, ref OperationStatus);
		}

		/// <summary>
		/// Digest and correlation value can be rewritten after hashing.
		/// </summary>
		protected internal void DoAfterHash(object Sender, long ConnectionId, ref byte[] CorrelationValue, ref byte[] HashData, ref int OperationStatus)
		{
			if (FOnAfterHash != null)
				FOnAfterHash(Sender, ConnectionId, ref CorrelationValue, ref HashData, ref OperationStatus);
		}

		/// <summary>
		/// This method names the parameter HashAlgorithm, while DoMAC calls it HMACAlgorithm. Both
		/// are a plain int passed straight through.
		/// </summary>
		protected internal void DoBeforeMAC(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeMAC != null)
				FOnBeforeMAC(Sender, ConnectionId, UniqueIdentifier, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		/// <summary>
		/// The handler returns the MAC through MACData and can set the correlation value for later
		/// parts.
		/// </summary>
		protected internal void DoMAC(object Sender, long ConnectionId, string UniqueIdentifier, int HMACAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator,
			ref byte[] CorrelationValue, ref byte[] MACData, ref int OperationStatus)
		{
			if (FOnMAC != null)
				FOnMAC(Sender, ConnectionId, UniqueIdentifier, HMACAlgorithm, Data, InitIndicator, FinalIndicator, ref CorrelationValue, ref MACData, ref OperationStatus);
		}

		/// <summary>
		/// MAC output and correlation value can be changed after the operation.
		/// </summary>
		protected internal void DoAfterMAC(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue,
			ref byte[] MACData, ref int OperationStatus)
		{
			if (FOnAfterMAC != null)
				FOnAfterMAC(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref MACData, ref OperationStatus);
		}

		/// <summary>
		/// Veto and correlation-value hook before a MAC check.
		/// </summary>
		protected internal void DoBeforeVerifyMAC(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeVerifyMAC != null)
				FOnBeforeVerifyMAC(Sender, ConnectionId, UniqueIdentifier, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		/// <summary>
		/// Takes the data and the expected MAC. The handler reports the match in IsValid,
		/// separately from the status.
		/// </summary>
		protected internal void DoVerifyMAC(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, byte[] Data, byte[] MACData, bool InitIndicator, bool FinalIndicator,
			ref byte[] CorrelationValue, ref bool IsValid, ref int OperationStatus)
		{
			if (FOnVerifyMAC != null)
				FOnVerifyMAC(Sender, ConnectionId, UniqueIdentifier, HashAlgorithm, Data, MACData, InitIndicator, FinalIndicator, ref CorrelationValue, ref IsValid, ref OperationStatus);
		}

		/// <summary>
		/// Lets a handler override IsValid as well as the status.
		/// </summary>
		protected internal void DoAfterVerifyMAC(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue,
			ref bool IsValid, ref int OperationStatus)
		{
			if (FOnAfterVerifyMAC != null)
				FOnAfterVerifyMAC(Sender, ConnectionId, UniqueIdentifier, ref CorrelationValue, ref IsValid, ref OperationStatus);
		}

		/// <summary>
		/// Veto-only hook for a lease request.
		/// </summary>
		protected internal void DoBeforeObtainLease(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeObtainLease != null)
				FOnBeforeObtainLease(Sender, ConnectionId, UniqueIdentifier, ref Reject);
		}

		/// <summary>
		/// Declared before DoObtainLease, but declaration order does not set call order; the caller
		/// decides it. Lease time and last-change date are open to change here.
		/// </summary>
		protected internal void DoAfterObtainLease(object Sender, long ConnectionId, string UniqueIdentifier, ref int LeaseTime,
			ref DateTime LastChangeDate, ref int OperationStatus)
		{
			if (FOnAfterObtainLease != null)
				FOnAfterObtainLease(Sender, ConnectionId, UniqueIdentifier, ref LeaseTime, ref LastChangeDate, ref OperationStatus);
		}

		/// <summary>
		/// The handler supplies the lease time and last-change date through ref arguments.
		/// </summary>
		protected internal void DoObtainLease(object Sender, long ConnectionId, string UniqueIdentifier, ref int LeaseTime,
			ref DateTime LastChangeDate, ref int OperationStatus)
		{
			if (FOnObtainLease != null)
				FOnObtainLease(Sender, ConnectionId, UniqueIdentifier, ref LeaseTime, ref LastChangeDate, ref OperationStatus);
		}

		/// <summary>
		/// The attribute is chosen by name and index, and the handler returns the attribute it
		/// deleted through Attribute.
		/// </summary>
		protected internal void DoDeleteAttribute(object Sender, long ConnectionId, string UniqueIdentifier, string AttributeName,
			int AttributeIndex, ref TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (FOnDeleteAttribute != null)
				FOnDeleteAttribute(Sender, ConnectionId, UniqueIdentifier, AttributeName, AttributeIndex, ref Attribute, ref OperationStatus);
		}

		/// <summary>
		/// DataLength is the requested size. The handler produces the bytes and the status.
		/// </summary>
		protected internal void DoRNGRetrieve(object Sender, long ConnectionId, int DataLength, ref byte[] Data, ref int OperationStatus)
		{
			if (FOnRNGRetrieve != null)
				FOnRNGRetrieve(Sender, ConnectionId, DataLength, ref Data, ref OperationStatus);
		}

		/// <summary>
		/// Handles a create request by generating a symmetric key through the generate-key events.
		/// Sender must be a TElKMIPServer, because every response path casts it to that type with
		/// an as-cast.
		/// </summary>
		protected internal void DoCustomCreateObject(object Sender, long ConnectionId, TElKMIPCreateRequest Request, ref int OperationStatus)
		{
			int Algorithm = 0;
			int Length = 0;
			bool Reject = false;
			// Attributes are looked up by KMIP name at index 0, so only the first occurrence
			// counts. A missing attribute leaves the initial value of 0.
			TElKMIPAttribute AttributeRetrieved = Request.TemplateAttribute.GetItemByName("Cryptographic Length", 0);
			if (AttributeRetrieved != null)
				Length = (AttributeRetrieved as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
			AttributeRetrieved = Request.TemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
			if (AttributeRetrieved != null)
				Algorithm = (AttributeRetrieved as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;

			// Maps the KMIP algorithm value through SymmetricKeyAlgorithmFromKMIP. Length is
			// passed by ref, so the mapping may change it too, and from here on both variables
			// hold the mapped values.
			Algorithm = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(Algorithm, ref Length);
			// A missing Object Group becomes an empty string, so the absent case never hands null
			// to DoGenerateKey.
			AttributeRetrieved = Request.TemplateAttribute.GetItemByName("Object Group", 0);
			string ObjectGroup;
			if (AttributeRetrieved != null)
				ObjectGroup = (AttributeRetrieved as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
			else
				ObjectGroup = "";

			Reject = false;
			// The handler may change Algorithm and Length, and DoGenerateKey receives whatever
			// values it leaves.
			DoBeforeGenerateKey(Sender, ConnectionId, ref Algorithm, ref Length, ref Reject);
			// On rejection no identifier is generated and no generate events run. OperationStatus
			// then takes whatever FailureResponse returns for the fixed rejection code and
			// message.
			if (!Reject)
			{
				// Preset to a non-zero status so that a missing or silent handler leads to
				// failure. For example, with no handlers assigned the status stays 5, the test
				// below fails, and BaseFailureResponse is sent with 5.
				OperationStatus = 5;
				// A random identifier is offered as the default, and the generate handler may keep
				// it or replace it.
				string UniqueIdentifier = GenerateUniqueIdentifier("");
				DoGenerateKey(Sender, ConnectionId, Algorithm, Length, ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
				// Runs on the same variables that DoGenerateKey filled, so this handler has the
				// last word on the identifier and status.
				DoAfterGenerateKey(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
				// Zero is the only status treated as success. In that case the server records the
				// object under the final identifier, echoing the request's ObjectType and
				// UniqueID. Any other status is passed unchanged into a base failure response.
				if (OperationStatus == 0)
					(Sender as SBKMIPServer.TElKMIPServer).CreateObject(0, Request.ObjectType, UniqueIdentifier, null, Request.UniqueID, null, null);
				else
					(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
			else
				OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
		}
	}
}

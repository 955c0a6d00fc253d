using System;
using SBKMIPAttributes;
using SBKMIPMessage;
using SBKMIPOperations;

// Written from their callers (the simple and built-in servers' handlers, the test owners of TElKMIPServer): the
// completion methods of the server base absent from the first commit for the operation items of
// SBKMIPOperations.Items.cs, in the form of the first-commit Certify/DeriveKey (one response item, the item removed and
// "Required parameters are not specified" raised when it is incomplete, the ID placeholder set on success).
namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer
	{
		/// <summary>Adds a create-key-pair response; the ID placeholder becomes the private key's identifier.</summary>
		public void CreateKeyPair(int ResultStatus, string PrivateKeyUniqueIdentifier, string PublicKeyUniqueIdentifier, TElKMIPTemplateAttribute PrivateKeyTemplateAttribute = null, TElKMIPTemplateAttribute PublicKeyTemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koCreateKeyPair, ResultStatus);
			TElKMIPCreateKeyPairResponse Item = (TElKMIPCreateKeyPairResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.PrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
			Item.PublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier;
			if (PrivateKeyTemplateAttribute != null)
				Item.PrivateKeyTemplateAttribute.Assign(PrivateKeyTemplateAttribute);
			if (PublicKeyTemplateAttribute != null)
				Item.PublicKeyTemplateAttribute.Assign(PublicKeyTemplateAttribute);
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
			if (ResultStatus == 0)
				FIDPlaceholder = PrivateKeyUniqueIdentifier;
		}

		/// <summary>Adds a re-key-key-pair response; the ID placeholder becomes the new private key's identifier.</summary>
		public void RekeyKeyPair(int ResultStatus, string PrivateKeyUniqueIdentifier, string PublicKeyUniqueIdentifier, TElKMIPTemplateAttribute PrivateKeyTemplateAttribute = null, TElKMIPTemplateAttribute PublicKeyTemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koReKeyKeyPair, ResultStatus);
			TElKMIPRekeyKeyPairResponse Item = (TElKMIPRekeyKeyPairResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.PrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
			Item.PublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier;
			if (PrivateKeyTemplateAttribute != null)
				Item.PrivateKeyTemplateAttribute.Assign(PrivateKeyTemplateAttribute);
			if (PublicKeyTemplateAttribute != null)
				Item.PublicKeyTemplateAttribute.Assign(PublicKeyTemplateAttribute);
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
			if (ResultStatus == 0)
				FIDPlaceholder = PrivateKeyUniqueIdentifier;
		}

		/// <summary>Adds a re-key response naming the new key; the ID placeholder becomes its identifier.</summary>
		public void Rekey(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = IdentifierResponse(SBKMIPConstants.TSBKMIPOperation.koReKey, ResultStatus, UniqueIdentifier, UniqueID);
			if (TemplateAttribute != null)
				((TElKMIPRekeyResponse)FResponseMessage[Index]).TemplateAttribute.Assign(TemplateAttribute);
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
			if (ResultStatus == 0)
				FIDPlaceholder = UniqueIdentifier;
		}

		public void RevokeObject(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			CompleteItem(IdentifierResponse(SBKMIPConstants.TSBKMIPOperation.koRevoke, ResultStatus, UniqueIdentifier, UniqueID), MessageExtension, AsynchronousCorrelationValue);
		}

		public void ArchiveObject(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			CompleteItem(IdentifierResponse(SBKMIPConstants.TSBKMIPOperation.koArchive, ResultStatus, UniqueIdentifier, UniqueID), MessageExtension, AsynchronousCorrelationValue);
		}

		public void RecoverObject(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			CompleteItem(IdentifierResponse(SBKMIPConstants.TSBKMIPOperation.koRecover, ResultStatus, UniqueIdentifier, UniqueID), MessageExtension, AsynchronousCorrelationValue);
		}

		public void GetUsageAllocation(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			CompleteItem(IdentifierResponse(SBKMIPConstants.TSBKMIPOperation.koGetUsageAllocation, ResultStatus, UniqueIdentifier, UniqueID), MessageExtension, AsynchronousCorrelationValue);
		}

		/// <summary>Adds an obtain-lease response with the lease time granted and the object's last change date.</summary>
		public void ObtainLease(int ResultStatus, string UniqueIdentifier, int LeaseTime, DateTime LastChangeDate, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = IdentifierResponse(SBKMIPConstants.TSBKMIPOperation.koObtainLease, ResultStatus, UniqueIdentifier, UniqueID);
			TElKMIPObtainLeaseResponse Item = (TElKMIPObtainLeaseResponse)FResponseMessage[Index];
			Item.LeaseTime = LeaseTime;
			Item.LastChangeDate = LastChangeDate;
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
		}

		/// <summary>Adds a validate response with the validity indicator (1 valid, 2 invalid, 3 unknown).</summary>
		public void Validate(int ResultStatus, int ValidityIndicator, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koValidate, ResultStatus);
			TElKMIPValidateResponse Item = (TElKMIPValidateResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.ValidityIndicator = ValidityIndicator;
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
		}

		/// <summary>Adds a get-attribute-list response with the names of the object's attributes.</summary>
		public void GetAttributeList(int ResultStatus, string UniqueIdentifier, SBStringList.TElStringList AttributeNames, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int Index = FResponseMessage.AddBatchItem(SBKMIPConstants.TSBKMIPOperation.koGetAttributeList, ResultStatus);
			TElKMIPGetAttributeListResponse Item = (TElKMIPGetAttributeListResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.UniqueIdentifier = UniqueIdentifier;
			if (AttributeNames != null)
				for (int i = 0; i < AttributeNames.Count; i++)
					Item.AddAttributeName(AttributeNames[i]);
			CompleteItem(Index, MessageExtension, AsynchronousCorrelationValue);
		}

		int IdentifierResponse(int Operation, int ResultStatus, string UniqueIdentifier, byte[] UniqueID)
		{
			int Index = FResponseMessage.AddBatchItem(Operation, ResultStatus);
			TElKMIPIdentifierResponse Item = (TElKMIPIdentifierResponse)FResponseMessage[Index];
			Item.UniqueID = UniqueID;
			Item.UniqueIdentifier = UniqueIdentifier;
			return Index;
		}
	}
}

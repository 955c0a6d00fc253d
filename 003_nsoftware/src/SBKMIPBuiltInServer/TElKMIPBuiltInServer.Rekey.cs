/*
 * Handles the two KMIP rekey requests against the built-in key storage: one replaces a symmetric
 * key, the other replaces a private key together with its linked public key. Each handler follows
 * the same path: it logs the request, finds the existing object and checks that it is live, of the
 * right type and not yet replaced, and validates any offset. It then works out dates, group and
 * usage mask, asks the DoBefore hook, creates the new key material in FStorage, and passes the
 * status through the DoAfter hook. On success it copies attributes, links old and new objects both
 * ways, and builds the reply through Rekey or RekeyKeyPair. If a step fails after the key exists,
 * it removes the new storage entries again.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBKMIPCommon;
using SBDateUtils;
using SBKMIPAttributes;
using SBUniversalCertStorage;
using SBKMIPConstants;
using SBKMIPOperations;
using SBKMIPServer;

namespace SBKMIPBuiltInServer
{
public partial class TElKMIPBuiltInServer : SBKMIPServer.TElKMIPBaseServer
{
	/// <summary>
	/// Replaces one symmetric key with a new one of the same algorithm and bit length.
	/// OperationStatus starts at zero and is set from FailureResponse or BaseFailureResponse on any
	/// rejection. The old key gets a replacement link, so a second rekey of the same key is
	/// refused.
	/// </summary>
	protected internal override void DoRekey(SBKMIPOperations.TElKMIPRekeyRequest RequestOperation, ref int OperationStatus)
	{
		int i, UniqueID, j, Algorithm, Bits, Usage;
		// FindObject sets ser; a true value makes the request fail as archived before any
		// attribute is read.
		bool ser = false;
		byte[] AttrValue;
		string ObjectID, ObjectGroup, NewUniqueID;
		string FRequestErrorMessage;
		System.DateTime CurrentDate, OldActivationDate, ActivationDate, DeactivationDate, ProcessStartDate, ProtectStopDate;
		short ObjectType = 0;
		TElKMIPAttribute Attribute;
		TElKMIPTemplateAttribute Request;
		bool Rejected;
		// Logging runs only when a dumper exists and its level is not ddlNone; it has no effect on
		// the result.
		if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
		{
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekey", "Execution of the request to generate a replacement key for an existing symmetric key");
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekey", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekey", "Offset: " + SBStrUtils.__Global.IntToStr(RequestOperation.Offset));
			if (RequestOperation.TemplateAttribute.Count > 0)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekey", "Template Attributes:");
				for (i = 0; i < RequestOperation.TemplateAttribute.Count; i++)
				{
					SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekey", RequestOperation.TemplateAttribute[i]);
				}

			}
			else
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekey", "Template Attributes: empty");
			}

		}

		OperationStatus = 0;
		FRequestErrorMessage = "";
		ObjectID = RequestOperation.UniqueIdentifier;
		// An empty identifier in the request falls back to FIDPlaceholder, but only when
		// FCanUseIDPlaceholder allows it.
		if ((ObjectID == "") && FCanUseIDPlaceholder)
		{
			ObjectID = FIDPlaceholder;
		}

		if (ObjectID == "")
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrItemNotFound), "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
			return;
		}

		// FindObject returns the storage index, or -1 when nothing matches, and fills ObjectType
		// for the attribute lookups that follow.
		UniqueID = FindObject(ObjectID, ref ObjectType, ref ser);
		if (UniqueID == -1)
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrItemNotFound), "Object not found", RequestOperation.UniqueID, null);
			return;
		}

		if (ser)
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrObjectArchived), "Object is archived", RequestOperation.UniqueID, null);
			return;
		}


		try
		{
			// Algorithm briefly holds the object type here. A failed read becomes 0, which then
			// fails the symmetric-key check below instead of raising.
			Algorithm = GetIntegerAttributeValue(ObjectType, UniqueID, "Object Type", 0);
		}
		catch (System.Exception)
		{
			Algorithm = 0;
		}

		if (Algorithm != (int)(TSBKMIPObjectType.otSymmetricKey))
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrPermissionDenied), "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
			return;
		}

		if (!SBStrUtils.__Global.StringIsEmpty(GetLinkIdentifier(ObjectType, UniqueID, (int)(SBKMIPConstants.TSBKMIPLinkType.orReplacementObject))))
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrPermissionDenied), "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
			return;
		}

		// A positive Offset and explicit date attributes in the template exclude each other. An
		// offset also needs the old key to have an Activation Date to shift from.
		if (RequestOperation.Offset > 0)
		{
			if ((RequestOperation.TemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1) || (RequestOperation.TemplateAttribute.GetItemIndexByName("Process Start Date", 0) > -1) || (RequestOperation.TemplateAttribute.GetItemIndexByName("Protect Stop Date", 0) > -1) || (RequestOperation.TemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrInvalidMessage), "Offset field is not permitted to be specified at the same time as any of the Activation Date, Process Start Date, Protect Stop Date, or Deactivation Date attributes", RequestOperation.UniqueID, null);
				return;
			}

			if (SBDateUtils.__Global.IsEmptyDateTime(GetDateTimeAttributeValue(ObjectType, UniqueID, "Activation Date", 0)))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrIllegalOperation), "An offset cannot be used to specify new Process Start, Protect Stop and/or Deactivation Date attribute values since no Activation Date has been specified for the existing key", RequestOperation.UniqueID, null);
				return;
			}

		}

		// The new identifier and the current time are taken once. The same CurrentDate is used as
		// the base for the offset and is also stored with the new object.
		NewUniqueID = GenerateUniqueIdentifier("");
		CurrentDate = SBDateUtils.__Global.DateTimeNow();
		// With an offset, the new activation is now plus Offset seconds, and the other dates move
		// by the same amount. Example: now 12:00, offset 3600 gives activation 13:00. With an old
		// activation of 10:00 the shift is 3 hours, so an old deactivation of 20:00 becomes 23:00.
		if (RequestOperation.Offset > 0)
		{
			try
			{
				OldActivationDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Activation Date", 0);
			}
			catch (System.Exception)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrIllegalOperation), "An offset cannot be used to specify new Process Start, Protect Stop and/or Deactivation Date attribute values since no Activation Date has been specified for the existing key", RequestOperation.UniqueID, null);
				return;
			}

			ActivationDate = SBDateUtils.__Global.DateTimeAddSeconds(CurrentDate, RequestOperation.Offset);
			try
			{
				ProcessStartDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Process Start Date", 0);
				// Only the difference between the new and old activation is added, so gaps between
				// dates stay the same. A date that cannot be read falls back to the empty value
				// and is skipped when saving.
				ProcessStartDate = (ProcessStartDate + (ActivationDate - OldActivationDate));
			}
			catch (System.Exception)
			{
				ProcessStartDate = SBDateUtils.__Global.EmptyDateTime();
			}

			try
			{
				ProtectStopDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Protect Stop Date", 0);
				ProtectStopDate = (ProtectStopDate + (ActivationDate - OldActivationDate));
			}
			catch (System.Exception)
			{
				ProtectStopDate = SBDateUtils.__Global.EmptyDateTime();
			}

			try
			{
				DeactivationDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Deactivation Date", 0);
				DeactivationDate = (DeactivationDate + (ActivationDate - OldActivationDate));
			}
			catch (System.Exception)
			{
				DeactivationDate = SBDateUtils.__Global.EmptyDateTime();
			}

		}
		else
		{
			// Without an offset the old key's dates are carried over unchanged, each defaulting to
			// the empty date when the read throws.
			try
			{
				ActivationDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Activation Date", 0);
			}
			catch (System.Exception)
			{
				ActivationDate = SBDateUtils.__Global.EmptyDateTime();
			}

			try
			{
				ProcessStartDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Process Start Date", 0);
			}
			catch (System.Exception)
			{
				ProcessStartDate = SBDateUtils.__Global.EmptyDateTime();
			}

			try
			{
				ProtectStopDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Protect Stop Date", 0);
			}
			catch (System.Exception)
			{
				ProtectStopDate = SBDateUtils.__Global.EmptyDateTime();
			}

			try
			{
				DeactivationDate = GetDateTimeAttributeValue(ObjectType, UniqueID, "Deactivation Date", 0);
			}
			catch (System.Exception)
			{
				DeactivationDate = SBDateUtils.__Global.EmptyDateTime();
			}

		}

		// The group comes from the request first, then from the old key, and is generated only
		// when both are empty.
		Attribute = RequestOperation.TemplateAttribute.GetItemByName("Object Group", 0);
		if (Attribute != null)
		{
			ObjectGroup = ((TElKMIPObjectGroupAttribute)Attribute).Value;
		}
		else
		{
			ObjectGroup = GetStringAttributeValue(ObjectType, UniqueID, "Object Group", 0);
			if (SBStrUtils.__Global.StringIsEmpty(ObjectGroup))
			{
				ObjectGroup = GenerateObjectGroup();
			}

		}

		// The usage mask from the request template wins; otherwise the old key's mask is
		// inherited.
		Attribute = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
		if (Attribute != null)
		{
			Usage = ((TElKMIPCryptographicUsageMaskAttribute)Attribute).Value;
		}
		else
		{
			Usage = GetIntegerAttributeValue(ObjectType, UniqueID, "Cryptographic Usage Mask", 0);
		}

		// The storage entry is read as symmetric key material, so the new key gets the same
		// algorithm and bit length as the old one.
		Algorithm = ((SBSymmetricCrypto.TElSymmetricKeyMaterial)(FStorage[UniqueID])).Algorithm;
		Bits = ((SBSymmetricCrypto.TElSymmetricKeyMaterial)(FStorage[UniqueID])).Bits;
		Rejected = false;
		// The hook may veto the operation by setting Rejected. Nothing has been created yet at
		// this point, so no rollback is needed.
		DoBeforeRekey(ObjectID, ref Rejected);
		if (Rejected)
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrPermissionDenied), "Rejected by user", RequestOperation.UniqueID, null);
			return;
		}

		try
		{
			// The group string is passed to CreateKey as key-ID bytes, and ObjectGroup is then
			// reloaded from the stored entry's KeyID. Later steps use that stored value. A
			// negative index counts as a failed save.
			j = FStorage.CreateKey(Algorithm, Bits, SBUtils.__Global.BytesOfString(ObjectGroup));
			if (j >= 0)
			{
				ObjectGroup = SBUtils.__Global.StringOfBytes(FStorage[j].KeyID);
			}
			else
			{
				OperationStatus = 10;
				FRequestErrorMessage = "Error saving data";
			}

		}
		catch (System.Exception E)
		{
			j = -1;
			OperationStatus = 10;
			FRequestErrorMessage = E.Message;
		}

		// The creation status is copied into i so DoAfterRekey can override it and may also change
		// NewUniqueID.
		i = OperationStatus;
		DoAfterRekey(ref NewUniqueID, ref i);
		// If creation failed, the hook's code is reported when it is nonzero, otherwise the
		// creation error is reported. If creation succeeded but the hook returned nonzero, the
		// hook's code alone is reported through BaseFailureResponse.
		if (OperationStatus != 0)
		{
			if (i != 0)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, i, FRequestErrorMessage, RequestOperation.UniqueID, null);
			}
			else
			{
				FailureResponse(RequestOperation.Operation, OperationStatus, FRequestErrorMessage, RequestOperation.UniqueID, null);
			}

			return;
		}
		else if (i != 0)
		{
			OperationStatus = BaseFailureResponse(RequestOperation.Operation, i, RequestOperation.UniqueID);
			return;
		}


		if (OperationStatus == 0)
		{
			try
			{
				// Attributes are written in this order: template attributes from the request, then
				// the base attributes for identifier, group, mask and dates, then a link from the
				// new object back to ObjectID.
				SaveRequestAtributes(1, j, RequestOperation.TemplateAttribute);
				SaveBaseObjectAttributes(1, j, NewUniqueID, ObjectGroup, Usage, CurrentDate, ActivationDate, DeactivationDate);
				AddObjectLink(1, j, (int)(TSBKMIPLinkType.orReplacedObject), ObjectID);
				// Shifted or inherited Process Start and Protect Stop dates are added only when
				// set, so empty dates never reach the new object.
				if (!SBDateUtils.__Global.IsEmptyDateTime(ProcessStartDate))
				{
					AddObjectAttribute(1, j, "Process Start Date", SetDateTimeValue(ProcessStartDate));
				}

				if (!SBDateUtils.__Global.IsEmptyDateTime(ProtectStopDate))
				{
					AddObjectAttribute(1, j, "Protect Stop Date", SetDateTimeValue(ProtectStopDate));
				}

				// Usage Limits are copied from the old key only when a non-empty value exists.
				AttrValue = GetAttributeValue(1, UniqueID, "Usage Limits", 0);
				if ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) > 0)
				{
					SetAttributeValue(1, j, "Usage Limits", 0, AttrValue);
				}

				// Copies every Name of the old key by index, stopping at the first null or empty
				// value. Example: two names means indices 0 and 1 are copied, and the empty value
				// at index 2 ends the loop.
				i = 0;
				do
				{
					AttrValue = GetAttributeValue(1, UniqueID, "Name", i);
					if ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) > 0)
					{
						AddObjectAttribute(1, j, "Name", AttrValue);
					}

					i++;
				}
				while ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) != 0);

				// The old key gets its replacement link only after the new object has been fully
				// written. This link is what blocks a repeat rekey.
				AddObjectLink(1, UniqueID, (int)(TSBKMIPLinkType.orReplacementObject), NewUniqueID);
				// The reply is built from all attributes now stored on the new object. The
				// attribute set is freed in finally even if Rekey throws.
				Request = GetAllObjectAttributes(1, j, null);
				try
				{
					Rekey(0, NewUniqueID, Request, RequestOperation.UniqueID, null, null);
				}
				finally
				{
					object Obj = Request;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Request = (TElKMIPTemplateAttribute)Obj;
				}

			}
			catch (System.Exception)
			{
				// Any failure while saving removes the newly created storage entry, if one was
				// made, and reports a general failure.
				if (j >= 0)
				{
					FStorage.RemoveKey(j);
				}

				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrGeneralFailure), "Error saving data", RequestOperation.UniqueID, null);
			}

		}

	}
	
	/// <summary>
	/// Replaces a private key and the public key it links to with a newly generated pair of the
	/// same algorithm and size. Both old keys must exist, be unarchived and have the expected
	/// object types. The private key must also not already have a replacement. The new keys are
	/// linked back to the old ones and the old ones forward to the new ones.
	/// </summary>
	protected internal override void DoRekeyKeyPair(SBKMIPOperations.TElKMIPRekeyKeyPairRequest RequestOperation, ref int OperationStatus)
	{
		int ID1, ID2, NewID1, NewID2, i, j, Usage1, Usage2, CurveId;
		bool ser = false;
		System.DateTime CurrentDate, OldActivationDate, ActivationDate, DeactivationDate;
		byte[] AttrValue;
		string FRequestErrorMessage, PrivateKeyID, PublicKeyID, NewPrivateKeyID, NewPublicKeyID;
		string ObjectGroup;
		short ObjectType = 0;
		int Algorithm, Bits, Mask;
		TElKMIPAttribute Attribute;
		TElKMIPTemplateAttribute Attr1, Attr2;
		bool Rejected;
		// Logs the private key identifier, the offset and all three templates when a dumper is
		// active; this has no effect on processing.
		if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
		{
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Execution of the request to generate a replacement key pair for an existing public/private key pair");
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PrivateKey UniqueIdentifier: " + RequestOperation.PrivateKeyUniqueIdentifier);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Offset: " + SBStrUtils.__Global.IntToStr(RequestOperation.OffSet));
			if (RequestOperation.CommonTemplateAttribute.Count > 0)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Common Template Attributes:");
				for (i = 0; i < RequestOperation.CommonTemplateAttribute.Count; i++)
				{
					SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", RequestOperation.CommonTemplateAttribute[i]);
				}

			}
			else
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "Common Template Attributes: empty");
			}

			if (RequestOperation.PrivateKeyTemplateAttribute.Count > 0)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PrivateKey Template Attributes:");
				for (i = 0; i < RequestOperation.PrivateKeyTemplateAttribute.Count; i++)
				{
					SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", RequestOperation.PrivateKeyTemplateAttribute[i]);
				}

			}
			else
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PrivateKey Template Attributes: empty");
			}


			if (RequestOperation.PublicKeyTemplateAttribute.Count > 0)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PublicKey Template Attributes:");
				for (i = 0; i < RequestOperation.PublicKeyTemplateAttribute.Count; i++)
				{
					SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", RequestOperation.PublicKeyTemplateAttribute[i]);
				}

			}
			else
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRekeyKeyPair", "PublicKey Template Attributes: empty");
			}


		}

		OperationStatus = 0;
		FRequestErrorMessage = "";
		// -1 means no storage entry has been found yet for the new private key (NewID1) or the new
		// public key (NewID2). The search loop and the rollback rely on that value.
		NewID1 = -1;
		NewID2 = -1;
		PublicKeyID = "";
		PrivateKeyID = RequestOperation.PrivateKeyUniqueIdentifier;
		if ((PrivateKeyID == "") && FCanUseIDPlaceholder)
		{
			PrivateKeyID = FIDPlaceholder;
		}

		if (PrivateKeyID == "")
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrItemNotFound), "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
			return;
		}

		ID1 = FindObject(PrivateKeyID, ref ObjectType, ref ser);
		if (ID1 == -1)
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrItemNotFound), "Object not found", RequestOperation.UniqueID, null);
			return;
		}

		if (ser)
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrObjectArchived), "Object is archived", RequestOperation.UniqueID, null);
			return;
		}


		try
		{
			Algorithm = GetIntegerAttributeValue(ObjectType, ID1, "Object Type", 0);
		}
		catch (System.Exception)
		{
			Algorithm = 0;
		}

		// As in DoRekey, Algorithm holds the object type here, and a failed read becomes 0 and is
		// rejected.
		if (Algorithm != (int)(TSBKMIPObjectType.otPrivateKey))
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrPermissionDenied), "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
			return;
		}

		if (!SBStrUtils.__Global.StringIsEmpty(GetLinkIdentifier(ObjectType, ID1, (int)(SBKMIPConstants.TSBKMIPLinkType.orReplacementObject))))
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrPermissionDenied), "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
			return;
		}

		// The public key is reached only through the private key's public key link. A missing link
		// fails as item not found, the same as a missing object.
		PublicKeyID = GetLinkIdentifier(ObjectType, ID1, (int)(SBKMIPConstants.TSBKMIPLinkType.orPublicKeyLink));
		if (PublicKeyID != "")
		{
			// FindObject overwrites ObjectType and ser here, so the archived and type checks that
			// follow apply to the public key.
			ID2 = FindObject(PublicKeyID, ref ObjectType, ref ser);
			if (ID2 == -1)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrItemNotFound), "Object not found", RequestOperation.UniqueID, null);
				return;
			}

			if (ser)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrObjectArchived), "Object is archived", RequestOperation.UniqueID, null);
				return;
			}


			try
			{
				Algorithm = GetIntegerAttributeValue(ObjectType, ID2, "Object Type", 0);
			}
			catch (System.Exception)
			{
				Algorithm = 0;
			}

			if (Algorithm != (int)(TSBKMIPObjectType.otPublicKey))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrPermissionDenied), "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
				return;
			}

		}
		else
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrItemNotFound), "Object not found", RequestOperation.UniqueID, null);
			return;
		}


		// For key pairs only Activation Date and Deactivation Date conflict with an offset. The
		// check covers the common, private and public templates.
		if (RequestOperation.OffSet > 0)
		{
			if ((RequestOperation.CommonTemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1) || (RequestOperation.CommonTemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1) || (RequestOperation.PrivateKeyTemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1) || (RequestOperation.PrivateKeyTemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1) || (RequestOperation.PublicKeyTemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1) || (RequestOperation.PublicKeyTemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrInvalidMessage), "Offset field is not permitted to be specified at the same time as any of the Activation Date or Deactivation Date attributes", RequestOperation.UniqueID, null);
				return;
			}

			if (SBDateUtils.__Global.IsEmptyDateTime(GetDateTimeAttributeValue(ObjectType, ID1, "Activation Date", 0)))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrIllegalOperation), "An offset cannot be used to specify new Process Start, Protect Stop and/or Deactivation Date attribute values since no Activation Date has been specified for the existing key", RequestOperation.UniqueID, null);
				return;
			}

		}

		NewPrivateKeyID = GenerateUniqueIdentifier("");
		// The new public identifier is generated with the new private identifier passed in.
		NewPublicKeyID = GenerateUniqueIdentifier(NewPrivateKeyID);
		CurrentDate = SBDateUtils.__Global.DateTimeNow();
		// The offset shifts the activation to now plus OffSet seconds and moves the deactivation
		// by the same difference. Example: an old activation at 08:00, now 09:00 with offset 1800
		// gives 09:30, so a 17:00 deactivation becomes 17:30.
		if (RequestOperation.OffSet > 0)
		{
			try
			{
				OldActivationDate = GetDateTimeAttributeValue(ObjectType, ID1, "Activation Date", 0);
			}
			catch (System.Exception)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrIllegalOperation), "An offset cannot be used to specify new Deactivation Date attribute value since no Activation Date has been specified for the existing key", RequestOperation.UniqueID, null);
				return;
			}

			ActivationDate = SBDateUtils.__Global.DateTimeAddSeconds(CurrentDate, RequestOperation.OffSet);
			try
			{
				DeactivationDate = GetDateTimeAttributeValue(ObjectType, ID1, "Deactivation Date", 0);
				DeactivationDate = (DeactivationDate + (ActivationDate - OldActivationDate));
			}
			catch (System.Exception)
			{
				DeactivationDate = SBDateUtils.__Global.EmptyDateTime();
			}

		}
		else
		{
			try
			{
				ActivationDate = GetDateTimeAttributeValue(ObjectType, ID1, "Activation Date", 0);
			}
			catch (System.Exception)
			{
				ActivationDate = SBDateUtils.__Global.EmptyDateTime();
			}

			try
			{
				DeactivationDate = GetDateTimeAttributeValue(ObjectType, ID1, "Deactivation Date", 0);
			}
			catch (System.Exception)
			{
				DeactivationDate = SBDateUtils.__Global.EmptyDateTime();
			}

		}

		// The group is read only from the common template, then from the old private key, and is
		// generated when both are empty.
		Attribute = RequestOperation.CommonTemplateAttribute.GetItemByName("Object Group", 0);
		if (Attribute != null)
		{
			ObjectGroup = ((TElKMIPObjectGroupAttribute)Attribute).Value;
		}
		else
		{
			ObjectGroup = GetStringAttributeValue(ObjectType, ID1, "Object Group", 0);
			if (SBStrUtils.__Global.StringIsEmpty(ObjectGroup))
			{
				ObjectGroup = GenerateObjectGroup();
			}

		}

		// Each half takes its usage mask from its own template, or from its old key when the
		// template has none.
		Attribute = RequestOperation.PrivateKeyTemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
		if (Attribute != null)
		{
			Usage1 = ((TElKMIPCryptographicUsageMaskAttribute)Attribute).Value;
		}
		else
		{
			Usage1 = GetIntegerAttributeValue(ObjectType, ID1, "Cryptographic Usage Mask", 0);
		}

		Attribute = RequestOperation.PublicKeyTemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
		if (Attribute != null)
		{
			Usage2 = ((TElKMIPCryptographicUsageMaskAttribute)Attribute).Value;
		}
		else
		{
			Usage2 = GetIntegerAttributeValue(ObjectType, ID2, "Cryptographic Usage Mask", 0);
		}

		// Algorithm and bit length come from the old private key's material and are reused for the
		// new pair.
		Algorithm = ((SBPublicKeyCrypto.TElPublicKeyMaterial)(FStorage[ID1])).Algorithm;
		Bits = ((SBPublicKeyCrypto.TElPublicKeyMaterial)(FStorage[ID1])).Bits;
		CurveId = FStorage.DefaultECCurve;
		Rejected = false;
		DoBeforeRekeyKeyPair(PrivateKeyID, ref Rejected);
		if (Rejected)
		{
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrPermissionDenied), "Rejected by user", RequestOperation.UniqueID, null);
			return;
		}

		try
		{
			FStorage.DefaultECCurve = CurveId;
			// CreateKey adds the generated pair under the group's KeyID. The loop then finds both
			// entries by that KeyID, with j moving past each hit. An entry with a secret part
			// becomes NewID1, and a public-only entry becomes NewID2. Example: hits at 7 (secret)
			// and 8 (public) stop the loop after the second match.
			i = FStorage.CreateKey(Algorithm, Bits, SBUtils.__Global.BytesOfString(ObjectGroup));
			ObjectGroup = SBUtils.__Global.StringOfBytes(FStorage[i].KeyID);
			j = ID1 + 1;
			while (true)
			{
				i = FStorage.FindKey(SBUtils.__Global.BytesOfString(ObjectGroup), j);
				j = (i + 1);
				if (((i > -1) && ((FStorage[i]) is SBPublicKeyCrypto.TElPublicKeyMaterial)))
				{
					if (((SBPublicKeyCrypto.TElPublicKeyMaterial)(FStorage[i])).SecretKey)
					{
						NewID1 = i;
					}
					else if ((((SBPublicKeyCrypto.TElPublicKeyMaterial)(FStorage[i])).PublicKey && !((SBPublicKeyCrypto.TElPublicKeyMaterial)(FStorage[i])).SecretKey))
					{
						NewID2 = i;
					}

				}

				// The search ends when FindKey returns -1 or both halves are found. If either is
				// missing, the request fails with an error message.
				if ((i == -1) || (NewID1 != -1 && (NewID2 != -1)))
				{
					break;
				}

			}

			if ((NewID1 == -1) || (NewID2 == -1))
			{
				OperationStatus = 10;
				FRequestErrorMessage = "Illegal algorithm for public key";
			}

		}
		catch (System.Exception E)
		{
			OperationStatus = 10;
			FRequestErrorMessage = E.Message;
		}

		// Mask carries the creation status into DoAfterRekeyKeyPair, which may change it and both
		// new identifiers. The branches below use it just as DoRekey uses i.
		Mask = OperationStatus;
		DoAfterRekeyKeyPair(ref NewPrivateKeyID, ref NewPublicKeyID, ref Mask);
		if (OperationStatus != 0)
		{
			if (Mask != 0)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, Mask, FRequestErrorMessage, RequestOperation.UniqueID, null);
			}
			else
			{
				FailureResponse(RequestOperation.Operation, OperationStatus, FRequestErrorMessage, RequestOperation.UniqueID, null);
			}

			return;
		}
		else if (Mask != 0)
		{
			OperationStatus = BaseFailureResponse(RequestOperation.Operation, Mask, RequestOperation.UniqueID);
			return;
		}


		if (OperationStatus == 0)
		{
			try
			{
				SaveRequestAtributes(1, NewID1, RequestOperation.CommonTemplateAttribute);
				SaveRequestAtributes(1, NewID1, RequestOperation.PrivateKeyTemplateAttribute);
				SaveBaseObjectAttributes(1, NewID1, NewPrivateKeyID, ObjectGroup, Usage1, CurrentDate, ActivationDate, DeactivationDate);
				AddObjectLink(1, NewID1, (int)(TSBKMIPLinkType.orReplacedObject), PrivateKeyID);
				AttrValue = GetAttributeValue(1, ID1, "Usage Limits", 0);
				if ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) > 0)
				{
					SetAttributeValue(1, NewID1, "Usage Limits", 0, AttrValue);
				}

				// Copies every Name of the old private key until the first empty value, the same
				// way as in DoRekey.
				i = 0;
				do
				{
					AttrValue = GetAttributeValue(1, ID1, "Name", i);
					if ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) > 0)
					{
						AddObjectAttribute(1, NewID1, "Name", AttrValue);
					}

					i++;
				}
				while ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) != 0);

				// The old private key's replacement link is added only after the new private key
				// is written, and before the public half is processed.
				AddObjectLink(1, ID1, (int)(TSBKMIPLinkType.orReplacementObject), NewPrivateKeyID);
				SaveRequestAtributes(1, NewID2, RequestOperation.CommonTemplateAttribute);
				SaveRequestAtributes(1, NewID2, RequestOperation.PublicKeyTemplateAttribute);
				SaveBaseObjectAttributes(1, NewID2, NewPublicKeyID, ObjectGroup, Usage2, CurrentDate, ActivationDate, DeactivationDate);
				AddObjectLink(1, NewID2, (int)(TSBKMIPLinkType.orReplacedObject), PublicKeyID);
				AttrValue = GetAttributeValue(1, ID2, "Usage Limits", 0);
				if ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) > 0)
				{
					SetAttributeValue(1, NewID2, "Usage Limits", 0, AttrValue);
				}

				// Copies every Name of the old public key by index until the first null or empty
				// value.
				i = 0;
				do
				{
					AttrValue = GetAttributeValue(1, ID2, "Name", i);
					if ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) > 0)
					{
						AddObjectAttribute(1, NewID2, "Name", AttrValue);
					}

					i++;
				}
				while ((AttrValue != null ? ((Array)(AttrValue)).GetLength(0) : 0) != 0);

				// The old public key is linked to its replacement last, after every attribute of
				// the new public key has been written.
				AddObjectLink(1, ID2, (int)(TSBKMIPLinkType.orReplacementObject), NewPublicKeyID);
				// The reply carries both new identifiers and their full stored attribute sets.
				// Both sets are freed in finally whether or not RekeyKeyPair throws.
				Attr1 = GetAllObjectAttributes(1, NewID1, null);
				Attr2 = GetAllObjectAttributes(1, NewID2, null);
				try
				{
					RekeyKeyPair(0, NewPrivateKeyID, NewPublicKeyID, Attr1, Attr2, RequestOperation.UniqueID, null, null);
				}
				finally
				{
					object Obj = Attr2;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Attr2 = (TElKMIPTemplateAttribute)Obj;
					Obj = Attr1;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Attr1 = (TElKMIPTemplateAttribute)Obj;
				}

			}
			catch (System.Exception)
			{
				// Rollback removes each new half that was found, keyed by its -1 sentinel, and
				// then reports a general failure.
				if (NewID1 >= 0)
				{
					FStorage.RemoveKey(NewID1);
				}

				if (NewID2 >= 0)
				{
					FStorage.RemoveKey(NewID2);
				}

				OperationStatus = FailureResponse(RequestOperation.Operation, (int)(TSBKMIPResultReason.rrGeneralFailure), "Error saving data", RequestOperation.UniqueID, null);
			}

		}

	}
}
}

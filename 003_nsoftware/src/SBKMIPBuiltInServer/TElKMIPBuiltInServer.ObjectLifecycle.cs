/*
 * Carries out the KMIP lifecycle operations of the built-in server (activate, revoke, destroy,
 * archive, recover) and checks certificate chains. The object handlers first resolve the request's
 * unique identifier, falling back to FIDPlaceholder when the identifier is empty and
 * FCanUseIDPlaceholder is set. They then locate the object with FindObject and reject it if it is
 * missing or has the wrong archive status. Next they check the object's state and type, write
 * State and date attributes through SetAttributeValue, and finally call the matching success
 * method. Rejections go through FailureResponse, whose result becomes OperationStatus. DoValidate
 * instead builds a chain from request certificates and stored certificate objects, then maps the
 * validator's verdict to a validity indicator.
 */
namespace SBKMIPBuiltInServer {
	using System;

	using SBStrUtils;
	using SBX509;
	using SBCertValidator;
	using SBKMIPMessage;
	using SBKMIPAttributes;
	using SBKMIPOperations;
	using SBKMIPCommon;
	using SBKMIPUtils;
	using SBKMIPServer;
	using SBUniversalCertStorage;
	using SBCustomCertStorage;
	using SBDumper;

	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer {

		/// <summary>
		/// Moves a Pre-Active object (state 1) to Active (state 2) and stamps Activation Date with
		/// the current time. Status stays 0 on success. Every rejection path stores the
		/// FailureResponse result in OperationStatus and returns before any attribute is written.
		/// </summary>
		protected internal override void DoActivateObject(TElKMIPActivateRequest RequestOperation, ref int OperationStatus) {

			int Index, s;
			string UniqueID;
			short FindStatus = 0;
			bool FindArchived = default(bool);

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoActivateObject", "Execution of the request to activate a Managed Cryptographic Object");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoActivateObject", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
			}

			OperationStatus = 0;
			UniqueID = RequestOperation.UniqueIdentifier;
			// An empty identifier is replaced by FIDPlaceholder only when FCanUseIDPlaceholder is
			// set; otherwise the empty string reaches the check below and is refused.
			if (UniqueID == "" && FCanUseIDPlaceholder)
				UniqueID = FIDPlaceholder;

			if (UniqueID == "") {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}

			// FindObject returns -1 when nothing matches. On a hit it also fills FindStatus and
			// FindArchived; every later attribute call passes FindStatus with the index to address
			// the same object.
			Index = FindObject(UniqueID, ref FindStatus, ref FindArchived);
			if (Index == -1) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			if (FindArchived) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}

			try {
				// A failing state read is treated as state 0, which the check below rejects as not
				// Pre-Active rather than letting the exception escape.
				s = GetObjectState(FindStatus, Index);
			}
			catch (Exception E) {
				s = 0;
			}

			if (s != 1) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object is not in Pre-Active state", RequestOperation.UniqueID, null);
				return;
			}

			int Type;
			try {
				// An unreadable Object Type becomes 0 and is then judged by CanBeActivated like
				// any other type.
				Type = GetIntegerAttributeValue(FindStatus, Index, "Object Type", 0);
			}
			catch (Exception E) {
				Type = 0;
			}
			if (~Type >= 1 && ~Type <= 9) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID, null);
				return;
			}
			if (!CanBeActivated(Type)) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 11, "Objects of this type is not able to be activated", RequestOperation.UniqueID, null);
				return;
			}

			try {
				// The date is written before State, and both before ActivateObject. If any of
				// these throws, the internal-error status is returned, but attribute writes that
				// already succeeded stay in place.
				SetAttributeValue(FindStatus, Index, "Activation Date", 0, SetDateTimeValue(SBDateUtils.__Global.DateTimeNow()));
				SetAttributeValue(FindStatus, Index, "State", 0, SetIntegerValue(2));
			
				ActivateObject(0, UniqueID, RequestOperation.UniqueID, null, null);
			
			}
			catch (Exception E) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID, null);
			}
		}

		/// <summary>
		/// Revokes an object using reason codes 1 to 7. Reasons 2 and 3 mark the object
		/// compromised; any other reason deactivates it. For example, reason 1 on an Active object
		/// (state 2) gives state 3, while reason 1 on a Compromised object (4) is refused.
		/// </summary>
		protected internal override void DoRevokeObject(TElKMIPRevokeRequest RequestOperation, ref int OperationStatus) {

			int Index;
			int s, Type;
			string UniqueID;
			bool FindArchived = default(bool);
			short FindStatus = 0;
			TElKMIPRevocationReasonAttribute RevocationReason = null;
			DateTime CompromiseOccurrenceDate;
			object Obj;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRevokeObject", "Execution of the request to revoke a Managed Cryptographic Object or an Opaque Object");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRevokeObject", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRevokeObject", "Revocation Reason Code: " + SBStrUtils.__Global.IntToStr(RequestOperation.RevocationReason.ReasonCode));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRevokeObject", "Revocation Reason Message: " + RequestOperation.RevocationReason.Message);
				if (RequestOperation.IsSetCompromiseOccurrenceDate)
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRevokeObject", "Compromise Occurrence Date: " + SBDateUtils.__Global.DateTimeToString(RequestOperation.CompromiseOccurrenceDate));
			}

			OperationStatus = 0;
			// Out-of-range codes such as 0 or 8 are refused before the object is even looked up.
			if (RequestOperation.RevocationReason.ReasonCode < 1 || RequestOperation.RevocationReason.ReasonCode > 7) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Revocation Reason is not recognized", RequestOperation.UniqueID, null);
				return;
			}

			UniqueID = RequestOperation.UniqueIdentifier;
			if (UniqueID == "" && FCanUseIDPlaceholder)
				UniqueID = FIDPlaceholder;

			if (UniqueID == "") {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}

			Index = FindObject(UniqueID, ref FindStatus, ref FindArchived);
			if (Index == -1) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			if (FindArchived) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}

			try {
				// As in activation, a failed state read becomes 0.
				s = GetObjectState(FindStatus, Index);
			}
			catch (Exception e) {
				s = 0;
			}

			if (~s >= 1 && ~s <= 6) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID, null);
				return;
			}

			try {
				Type = GetIntegerAttributeValue(FindStatus, Index, "Object Type", 0);
			}
			catch (Exception E) {
				Type = 0;
			}

			if (!CanBeRevoked(Type)) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 11, "Objects of this type is not able to be revoked", RequestOperation.UniqueID, null);
				return;
			}

			// The attribute writes inside this switch are outside any try block, so an exception
			// from them leaves the method instead of producing the internal-error status.
			switch (RequestOperation.RevocationReason.ReasonCode)
			{
				case 2:
				case 3:
					// The compromise occurrence date comes from the request when it carries one.
					if (RequestOperation.IsSetCompromiseOccurrenceDate)
						SetAttributeValue(FindStatus, Index, "Compromise Occurrence Date", 0, SetDateTimeValue(RequestOperation.CompromiseOccurrenceDate));
					else
					{
						try
						{
							// Without a date in the request, the object's Initial Date is copied
							// as the occurrence date. If it can't be read, the revoke fails with
							// the internal-error status before Compromise Date or State are
							// touched.
							CompromiseOccurrenceDate = GetDateTimeAttributeValue(FindStatus, Index, "Initial Date", 0);
		
							SetAttributeValue(FindStatus, Index, "Compromise Occurrence Date", 0, SetDateTimeValue(CompromiseOccurrenceDate));
						}
						catch (Exception E) {
							OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID, null);
							return;
						}
					}
					// The current time is stored under the standard Compromise Date attribute.
					SetAttributeValue(FindStatus, Index, "Compromise Date", 0, SetDateTimeValue(SBDateUtils.__Global.DateTimeNow()));

					// An object already Destroyed (5) or Destroyed Compromised (6) becomes 6; any
					// other state, including Pre-Active and Active, becomes Compromised (4).
					switch (s) {
						case 5:
						case 6:
							SetAttributeValue(FindStatus, Index, "State", 0, SetIntegerValue(6));
							break;
						default:
							SetAttributeValue(FindStatus, Index, "State", 0, SetIntegerValue(4));
							break;
					}
					break;
				default:
					// Deactivation is refused for states 4, 5 and 6. States 1, 2 and 3 fall
					// through, get a fresh Deactivation Date and end in state 3.
					switch (s) {
						case 4:
						case 5:
						case 6:
							OperationStatus = FailureResponse(RequestOperation.Operation, 11, "Objects with this state is not able to be deactivated", RequestOperation.UniqueID, null);
							return;
					}
					SetAttributeValue(FindStatus, Index, "Deactivation Date", 0, SetDateTimeValue(SBDateUtils.__Global.DateTimeNow()));
					SetAttributeValue(FindStatus, Index, "State", 0, SetIntegerValue(3));

					break;
			}

			try
			{
				// The reason is stored as an encoded attribute under the attribute's own name. The
				// temporary attribute object is freed right after the write, whether or not the
				// write succeeds.
				RevocationReason = new TElKMIPRevocationReasonAttribute(RequestOperation.RevocationReason.ReasonCode, RequestOperation.RevocationReason.Message);
				try {
					SetAttributeValue(FindStatus, Index, RevocationReason.Name, 0, AttributeToByteArray(RevocationReason));
				}
				finally { Obj = RevocationReason; SBUtils.__Global.FreeAndNil(ref Obj); RevocationReason = (TElKMIPRevocationReasonAttribute) Obj; }

				// Runs only after all attribute writes succeeded. A failure here or in the reason
				// write returns the internal-error status, while the State and date changes made
				// above remain.
				RevokeObject(0, UniqueID, RequestOperation.UniqueID, null, null);
			}
			catch (Exception E) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID, null);
			}
		}

		/// <summary>
		/// Removes an object from storage when it is Pre-Active (1), Deactivated (3) or Compromised
		/// (4). Destroyed objects (5) get their own message; Active (2), Destroyed Compromised (6)
		/// and unreadable states (0) are refused. DoBeforeRemoveObject can veto the removal, and
		/// DoAfterRemoveObject sees and may change the status before the response is built.
		/// </summary>
		protected internal override void DoDestroyObject(TElKMIPDestroyRequest RequestOperation, ref int OperationStatus) {

			string UniqueID;
			string Message;

			short FindStatus = 0;
			int FindIndex;
			bool FindArchived = false;
			int State;

			bool Deny;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDestroyObject", "Execution of the request to indicate to the server that the key material for the specified Managed Object SHALL be destroyed");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDestroyObject", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
			}

			OperationStatus = 0;
			Message = "";
			UniqueID = RequestOperation.UniqueIdentifier;
			if (UniqueID == "" && FCanUseIDPlaceholder)
				UniqueID = FIDPlaceholder;

			if (UniqueID == "") {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}

			FindIndex = FindObject(UniqueID, ref FindStatus, ref FindArchived);
			if (FindIndex == -1) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			if (FindArchived) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}

			try {
				State = GetObjectState(FindStatus, FindIndex);
			}
			catch (Exception E) {
				State = 0;
			}
			
			// Checked before the switch so that an already destroyed object gets a specific
			// message rather than the generic state error.
			if (State == 5) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object exists, but has already been destroyed", RequestOperation.UniqueID, null);
				return;
			}

			switch (State)
			{
				case 1:
				case 3:
				case 4:
					break;
				default:
					OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object is not in Pre-Active, Deactivated or Compromised state", RequestOperation.UniqueID, null);
					return;
			}

			try {
				GetIntegerAttributeValue(FindStatus, FindIndex, "Object Type", 0);
			}
			catch (Exception E) {
			}

			Deny = false;
			// Deny starts false, so the removal goes ahead unless the handler sets it.
			DoBeforeRemoveObject(UniqueID, ref Deny);
			if (Deny) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
				return;
			}

			try
			{
				// FindStatus, as filled by FindObject, selects the storage removal call: one for
				// 0, one for 1, and a third for any other value.
				switch (FindStatus)
				{
					case 0:
						FStorage.Remove(FindIndex);
						break;
					case 1:
						FStorage.RemoveKey(FindIndex);
						break;
					default:
						FStorage.RemoveObject(FindIndex);
						break;
				}
			}
			catch (Exception E)
			{
				// A removal exception is recorded as status 10, and its message is kept for the
				// response below. The method does not return at once, so DoAfterRemoveObject still
				// runs.
				OperationStatus = 10;
				Message = E.Message;
			}

			// The status is passed by reference, so the handler can turn a failure into success or
			// the reverse.
			DoAfterRemoveObject(UniqueID, ref OperationStatus);

			// On failure, the response carries the removal exception's message when one exists;
			// otherwise the base failure response is used for the status code. OperationStatus
			// keeps the code already set.
			if (OperationStatus == 0)
				DestroyObject(0, UniqueID, RequestOperation.UniqueID, null, null);
			else
			{
				if (!SBStrUtils.__Global.StringIsEmpty(Message))
					FailureResponse(RequestOperation.Operation, OperationStatus, Message, RequestOperation.UniqueID, null);
				else BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
			}
		}

		/// <summary>
		/// Marks an object archived by setting Archive Date to the current time. An object that
		/// FindObject already reports as archived is refused. No state check is made, so an object
		/// in any lifecycle state can be archived.
		/// </summary>
		protected internal override void DoArchiveObject(TElKMIPArchiveRequest RequestOperation, ref int OperationStatus) {

			int Index;
			string UniqueID;
			bool FindArchived = default(bool);
			short FindStatus = 0;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoArchiveObject", "Execution of the request to specify that a Managed Object MAY be archived");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoArchiveObject", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
			}

			OperationStatus = 0;
			UniqueID = RequestOperation.UniqueIdentifier;
			if (UniqueID == "" && FCanUseIDPlaceholder)
				UniqueID = FIDPlaceholder;

			if (UniqueID == "") {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}

			Index = FindObject(UniqueID, ref FindStatus, ref FindArchived);
			if (Index == -1) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			if (FindArchived) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is already archived", RequestOperation.UniqueID, null);
				return;
			}

			try {
				SetAttributeValue(FindStatus, Index, "Archive Date", 0, SetDateTimeValue(SBDateUtils.__Global.DateTimeNow()));
			
				ArchiveObject(0, UniqueID, RequestOperation.UniqueID, null, null);
			
			}
			catch (Exception E) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID, null);
			}

		}

		/// <summary>
		/// Reverses archiving: only objects that FindObject reports as archived are accepted, and
		/// Archive Date is overwritten with an empty value before RecoverObject is called.
		/// </summary>
		protected internal override void DoRecoverObject(TElKMIPRecoverRequest RequestOperation, ref int OperationStatus) {

			int Index;
			string UniqueID;
			bool FindArchived = default(bool);
			short FindStatus = 0;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRecoverObject", "Execution of the request to obtain access to a Managed Object that has been archived");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRecoverObject", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
			}

			OperationStatus = 0;
			UniqueID = RequestOperation.UniqueIdentifier;
			if (UniqueID == "" && FCanUseIDPlaceholder)
				UniqueID = FIDPlaceholder;

			if (UniqueID == "") {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}

			Index = FindObject(UniqueID, ref FindStatus, ref FindArchived);
			if (Index == -1) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			if (!FindArchived) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 11, "Object is not archived", RequestOperation.UniqueID, null);
				return;
			}

			try {
				SetAttributeValue(FindStatus, Index, "Archive Date", 0, SBUtils.__Global.EmptyArray());
			
				RecoverObject(0, UniqueID, RequestOperation.UniqueID, null, null);
			
			}
			catch (Exception E) {
				OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID, null);
			}
		}

		/// <summary>
		/// Validates a certificate chain built from the request. The first certificate found
		/// becomes the certificate under test; it comes from the request's Certificates list, or
		/// from the first identified stored object if that list is empty. Every later certificate
		/// goes into a memory storage used as the chain. For example, request certificates A and B
		/// plus identifier C give test certificate A and chain {B, C}. The check uses ValidityDate
		/// when set, otherwise the current time.
		/// </summary>
		protected internal override void DoValidate(TElKMIPValidateRequest RequestOperation, ref int OperationStatus) {

			int Index, i, Found;
			short FindStatus = 0;
			bool FindArchived = default(bool);
			byte[] B;
			TElX509CertificateValidator Validator = null;
			TElX509Certificate Cert = null;
			TElX509Certificate Cert2 = null;
			TElMemoryCertStorage Certificates = null;
			DateTime ValidityDate;
			TSBCertificateValidity ValidityState = default(TSBCertificateValidity);
			int ValidityErrorCode = 0;
			object Obj;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", "Execution of the request to validate a certificate chain and return information on its validity");
				if (RequestOperation.Certificates.Count > 0) {
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", "Certificates:");
					for (i = 0; i < RequestOperation.Certificates.Count; i++) {
						SBKMIPCommon.__Global.DumperKMIPObject(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", RequestOperation.Certificates[i]);
					}
				}
				else {
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", "Certificates: empty");
				}

				if (RequestOperation.UniqueIdentifiersCount > 0) {
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", "UniqueIdentifiers:");
					for (i = 0; i < RequestOperation.UniqueIdentifiersCount; i++) {
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", RequestOperation[i]);
					}
				}
				else {
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", "UniqueIdentifiers: empty");
				}

				if (RequestOperation.IsSetValidityDate)
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoValidate", "Validity Date: " + SBDateUtils.__Global.DateTimeToString(RequestOperation.ValidityDate));
			}

			OperationStatus = 0;

			Cert = null;
			Certificates = new TElMemoryCertStorage();
			try
			{
				// Only the first request certificate is kept in Cert. Each later one is loaded
				// into a temporary object, added to Certificates, and then freed.
				for (i = 0; i < RequestOperation.Certificates.Count; i++) {
					if (Cert == null) {
						Cert = new TElX509Certificate(null);
					
						B = SBBufferUtils.__Global.CloneArray(RequestOperation.Certificates[i].CertificateValue);
						Cert.LoadFromBuffer(B);
					}
					else {
						Cert2 = new TElX509Certificate(null);
						try {
							B = SBBufferUtils.__Global.CloneArray(RequestOperation.Certificates[i].CertificateValue);
							Cert2.LoadFromBuffer(B);
							Certificates.Add(Cert2, true);
						}
						finally { Obj = Cert2; SBUtils.__Global.FreeAndNil(ref Obj); Cert2 = (TElX509Certificate) Obj; }
					}
				}

				// Identifiers are resolved without the placeholder fallback. Any missing, archived
				// or non-certificate object (Object Type other than 1) ends the whole request, and
				// the outer finally block still frees what was built so far.
				for (i = 0; i < RequestOperation.UniqueIdentifiersCount; i++) {
					Index = FindObject(RequestOperation[i], ref FindStatus, ref FindArchived);
					if (Index == -1) {
						OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
						return;
					}
					if (FindArchived) {
						OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
						return;
					}

					try {
						Found = GetIntegerAttributeValue(FindStatus, Index, "Object Type", 0);
					}
					catch (Exception E) {
						Found = 0;
					}

					if (Found != 1) {
						OperationStatus = FailureResponse(RequestOperation.Operation, 4, "Object is not certificate", RequestOperation.UniqueID, null);
						return;
					}
				
					if (Cert == null) {
						Cert = new TElX509Certificate(null);
						
						// A stored object becomes the test certificate only when the request
						// supplied no certificates. It is cloned into a fresh object, which the
						// finally block frees.
						FStorage[Index].Clone(Cert, true);
					}
					else
						Certificates.Add(FStorage[Index], true);
				}

				// With no certificates and no identifiers there is nothing to test, so the request
				// fails with code 4.
				if (Cert == null) {
					OperationStatus = FailureResponse(RequestOperation.Operation, 4, "Not set certificates for validate", RequestOperation.UniqueID, null);
					return;
				}

				if (RequestOperation.IsSetValidityDate)
					ValidityDate = RequestOperation.ValidityDate;
				else ValidityDate = SBDateUtils.__Global.DateTimeNow();

				Validator = new TElX509CertificateValidator();
				try
				{
					try {
						// An exception from validation becomes status 10 with its message. The
						// nested finally blocks free the validator, Cert and Certificates on this
						// early return too.
						Validator.Validate(Cert, Certificates, true, ValidityDate, ref ValidityState, ref ValidityErrorCode);
					
					}
					catch (Exception E) {
						OperationStatus = FailureResponse(RequestOperation.Operation, 10, E.Message, RequestOperation.UniqueID, null);
						return;
					}
				}
				finally { Obj = Validator; SBUtils.__Global.FreeAndNil(ref Obj); Validator = (TElX509CertificateValidator) Obj; }
			
			} finally { 
				// Cert is null-checked because an early return can happen before any certificate
				// has been created.
				if (Cert != null) { Obj = Cert; SBUtils.__Global.FreeAndNil(ref Obj); Cert = (TElX509Certificate) Obj; }
				Obj = Certificates; SBUtils.__Global.FreeAndNil(ref Obj); Certificates = (TElMemoryCertStorage) Obj;
			}

			// Reached only when validation ran without throwing. cvOk is reported as indicator 1,
			// a self-signed result as 3, and every other verdict as 2.
			switch (ValidityState) {
				case TSBCertificateValidity.cvOk:
					Validate(0, 1, RequestOperation.UniqueID, null, null);
					break;
				case TSBCertificateValidity.cvSelfSigned:
					Validate(0, 3, RequestOperation.UniqueID, null, null);
					break;
				default:
					Validate(0, 2, RequestOperation.UniqueID, null, null);
					break;
			}

		}
	}
}

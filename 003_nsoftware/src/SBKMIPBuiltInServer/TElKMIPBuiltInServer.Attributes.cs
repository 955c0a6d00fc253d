/*
 * Carries out the KMIP attribute operations (get attributes, get attribute list, add, modify and
 * delete an attribute, obtain lease, get usage allocation) against objects held by the built-in
 * server's own store. Almost every handler follows the same path: log the request when a dumper is
 * active, resolve the identifier (falling back to the ID placeholder when it is empty), locate the
 * object with FindObject, and reject missing or archived objects. Most handlers then call a Before
 * event, where setting handled to true rejects the request as permission denied, and an After
 * event that can change the status code. Finally they send either a success response or a failure
 * response.
 */
using System;

using SBKMIPServer;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBStringList;
using SBUtils;
using SBStrUtils;
using SBDateUtils;
using SBDumper;
using static SBDumper.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBDateUtils.__Global;
using static SBKMIPAttributes.__Global;
namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Returns the requested attributes of one object. The requested names are copied into a
		/// string list and passed to GetAllObjectAttributes. DoAfterGetAttributes may then inspect
		/// the result and set a non-zero status. With status 0 a GetAttributes response is sent;
		/// otherwise BaseFailureResponse reports the handler's code. Both the name list and the
		/// attribute list are freed in nested finally blocks, so they are released even when a call
		/// in between throws.
		/// </summary>
		protected internal override void DoGetAttributes(TElKMIPGetAttributesRequest RequestOperation, ref int OperationStatus)
		{

			TElKMIPBuiltInServer self = this;
			int i, dataIndex;
			string UniqueIdentifier;
			string 
			dbgInfo = "";
			bool
			archived = false;
			bool handled;
			short dataType = 0;
			TElKMIPAttributesList AttributesList = null;
			TElStringList AttributeNamesList = null;
			Int32 stop;
			// All logging is skipped when no dumper exists or its level is ddlNone, so the request
			// is not formatted in that case.
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoGetAttributes", @"Execution of the request to returns one or more attributes associated with a Managed Object");
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer", @"TElKMIPBuiltInServer",
					@"DoGetAttributes", @"UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				if (RequestOperation.AttributeNamesCount > 0)
				{
					dbgInfo = @"Attribute Names: ";
					// Joins every name except the last with ", " and then appends the last one
					// alone. For example, three names a, b, c give stop = 1, so the loop appends
					// "a, b, ", and the last name makes the string "a, b, c". With one name stop
					// is -1, the loop is skipped, and only that name is written.
					stop = RequestOperation.AttributeNamesCount - 2;
					{
						i = 0;
						if (i <= stop)
						{
							// The do-while runs i from 0 up to the original stop inclusive.
							// Raising stop by one makes "i != stop" end the loop right after the
							// last index.
							stop += 1;
							do
							{
								dbgInfo += RequestOperation[i] + @", ";
								i += 1;
							} while (i != stop);
						}
					}
					// Safe only because this branch is entered when AttributeNamesCount > 0, so
					// index count-1 exists.
					dbgInfo += RequestOperation[RequestOperation.AttributeNamesCount - 1];
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer", @"TElKMIPBuiltInServer",
						@"DoGetAttributes", dbgInfo);
				}
				else
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer", @"TElKMIPBuiltInServer",
						@"DoGetAttributes", @"Attribute Names: empty");
			}
			OperationStatus = 0;
			UniqueIdentifier = RequestOperation.UniqueIdentifier;
			// An empty identifier in the request is replaced by the ID placeholder only when
			// FCanUseIDPlaceholder is set. If it is still empty after that, the request fails with
			// item not found.
			if ((UniqueIdentifier == "") && FCanUseIDPlaceholder)
				UniqueIdentifier = FIDPlaceholder;
			if (UniqueIdentifier == "")
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"UniqueIdentifier is empty", RequestOperation.UniqueID);
				return;
			}
			// FindObject returns -1 when the object is unknown. It also fills in dataType and the
			// archived flag, and these are passed to every later store call together with the
			// index.
			dataIndex = self.FindObject(UniqueIdentifier, ref dataType, ref archived);
			if (dataIndex == -1)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound, "Object not found", RequestOperation.UniqueID);
				return;
			}
			// Archived objects are rejected before any event fires or any data is read.
			if (archived)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrObjectArchived,
					"Object is archived", RequestOperation.UniqueID);
				return;
			}
			handled = false;
			// A handler that sets handled to true vetoes the request, and the client receives
			// permission denied with "Rejected by user".
			self.DoBeforeGetAttributes(UniqueIdentifier, ref handled);
			if (handled)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation,
					KMIPResultReasons.krrPermissionDenied, "Rejected by user", RequestOperation.UniqueID);
				return;
			}
			AttributeNamesList = new TElStringList();
			try
			{

				// Same inclusive-loop pattern as the logging block, this time over all
				// AttributeNamesCount names (indices 0 to count-1). With no names the loop is
				// skipped and an empty list is passed on.
				stop = RequestOperation.AttributeNamesCount - 1;
				{
					i = 0;
					if (i <= stop)
					{
						stop += 1;
						do
						{
							AttributeNamesList.Add(RequestOperation[i]);
							i += 1;
						} while (i != stop);
					}
				}
				// The returned list belongs to this method and is freed in the inner finally
				// below.
				AttributesList = self.GetAllObjectAttributes(dataType, dataIndex, AttributeNamesList);
				try
				{
					// OperationStatus is passed by reference, so the handler's value decides which
					// response is sent. That value also remains the method's result.
					self.DoAfterGetAttributes(UniqueIdentifier, AttributesList, ref OperationStatus);
					if (OperationStatus == 0)
						self.GetAttributes(0, UniqueIdentifier, AttributesList, RequestOperation.UniqueID);
					else
						self.BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
				}
				finally
				{
					// FreeAndNil works on an object reference, so the list is boxed into an object
					// variable and cast back afterwards. This leaves AttributesList null once it
					// is freed.
					if (AttributesList != null)
					{
						object attributesObj = AttributesList;
						FreeAndNil(ref attributesObj);
						AttributesList = (TElKMIPAttributesList) attributesObj;
					}
				}

			}
			finally
			{
				if (AttributeNamesList != null)
				{
					object namesObj = AttributeNamesList;
					FreeAndNil(ref namesObj);
					AttributeNamesList = (TElStringList) namesObj;
				}
			}

		}

		/// <summary>
		/// Returns the names of all attributes stored for an object. It uses the same identifier,
		/// lookup and archived checks as DoGetAttributes, but it raises no Before or After events.
		/// The name list comes from GetAllObjectAttributeNames, is sent with GetAttributeList, and
		/// is freed in the finally block.
		/// </summary>
		protected internal override void DoGetAttributeList(TElKMIPGetAttributeListRequest RequestOperation, ref int OperationStatus)
		{

			TElKMIPBuiltInServer self = this;
			int dataIndex;
			string UniqueIdentifier;
			bool
			archived = false;
			short dataType = 0;
			TElStringList AttributeNamesList = null;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoGetAttributeList", "Execution of the request to returns list of the attribute names associated with a Managed Object");
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer",
					"DoGetAttributeList", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
			}
			OperationStatus = 0;
			UniqueIdentifier = RequestOperation.UniqueIdentifier;
			if ((UniqueIdentifier == "") && FCanUseIDPlaceholder)
				UniqueIdentifier = FIDPlaceholder;
			if (UniqueIdentifier == "")
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"UniqueIdentifier is empty", RequestOperation.UniqueID);
				return;
			}
			dataIndex = self.FindObject(UniqueIdentifier, ref dataType, ref archived);
			if (dataIndex == -1)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"Object not found", RequestOperation.UniqueID);
				return;
			}
			if (archived)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrObjectArchived,
					"Object is archived", RequestOperation.UniqueID);
				return;
			}
			// The name list belongs to this method. The finally block frees it even if building
			// the response throws.
			AttributeNamesList = self.GetAllObjectAttributeNames(dataType, dataIndex);
			try
			{
				self.GetAttributeList(0, UniqueIdentifier, AttributeNamesList, RequestOperation.UniqueID);
			}
			finally
			{
				if (AttributeNamesList != null)
				{
					object namesObj = AttributeNamesList;
					FreeAndNil(ref namesObj);
					AttributeNamesList = (TElStringList) namesObj;
				}
			}
		}

		/// <summary>
		/// Adds a new attribute instance to an object. After the lookup checks, it reads the object
		/// type and state and rejects attributes the object type does not support. It applies the
		/// read-only rules, raises DoBeforeAddAttribute, and stores the attribute's byte form. The
		/// store result and DoAfterAddAttribute then decide between an AddAttribute success
		/// response and a failure response.
		/// </summary>
		protected internal override void DoAddAttribute(TElKMIPAddAttributeRequest RequestOperation, ref int OperationStatus)
		{

			TElKMIPBuiltInServer self = this;
			int i, objectType, objectState, newAttributeIndex;
			short dataType = 0;
			string 
			UniqueIdentifier,
			errorMessage;
			bool
			archived = false;
			int before;
			bool
			readOnly,
			handled;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoAddAttribute", "Execution of the request to add a new attribute instance to be associated with a Managed Object and set its value");
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoAddAttribute", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer",
					"DoAddAttribute", "Added attribute:");
				DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer",
					"DoAddAttribute", RequestOperation.Attribute);
			}
			OperationStatus = 0;
			UniqueIdentifier = RequestOperation.UniqueIdentifier;
			if ((UniqueIdentifier == "") && FCanUseIDPlaceholder)
				UniqueIdentifier = FIDPlaceholder;
			if (UniqueIdentifier == "")
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"UniqueIdentifier is empty", RequestOperation.UniqueID);
				return;
			}
			i = self.FindObject(UniqueIdentifier, ref dataType, ref archived);
			if (i == -1)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound, "Object not found", RequestOperation.UniqueID);
				return;
			}
			if (archived)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrObjectArchived,
					"Object is archived", RequestOperation.UniqueID);
				return;
			}
			// If the ObjectType attribute cannot be read, objectType becomes 0. That value passes
			// the range check below, because ~0 is -1.
			try
			{
				objectType = self.GetIntegerAttributeValue(dataType, i, KMIPAttributeNames.ObjectType, 0);
			}
			catch (Exception E)
			{ objectType = 0; }
			// ~x lies in 1..9 exactly when x lies in -10..-2. For example, objectType = -4 gives
			// ~(-4) = 3, so the request fails with a general failure. Any non-negative type passes
			// this check.
			if ((~objectType >= 1) && (~objectType <= 9))
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrGeneralFailure,
					"Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID);
				return;
			}
			// The attribute object itself decides whether it may be attached to this object type.
			// If it may not, the client receives permission denied.
			if (!RequestOperation.Attribute.IsSupportedObject(objectType))
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation,
					KMIPResultReasons.krrPermissionDenied, "Attribute is not supported for this object", RequestOperation.UniqueID);
				return;
			}
			try
			{
				// As with the object type, a failed state read yields 0 rather than aborting the
				// request.
				objectState = self.GetObjectState(dataType, i);
			}
			catch (Exception E)
			{ objectState = 0; }
			// This rejects states from -7 to -2 (where ~state lies in 1..6). For example, state -2
			// gives ~(-2) = 1 and fails. State 0 and all non-negative states go on.
			if ((~objectState >= 1) && (~objectState <= 6))
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrGeneralFailure,
					"Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID);
				return;
			}
			// Some attributes are read-only in general but can still be added in early lifecycle
			// states. Any read-only attribute not listed below stays read-only and is rejected.
			readOnly = RequestOperation.Attribute.ReadOnly;
			if (readOnly)
			{
				// Activation date may only be added while the object is pre-active. Process start,
				// protect stop and deactivation dates may be added while it is pre-active or
				// active. In every other state they keep their read-only flag.
				if ((RequestOperation.Attribute is TElKMIPActivationDateAttribute) && (objectState == (int) osPreActive))
					readOnly = false;
				else if (RequestOperation.Attribute is TElKMIPProcessStartDateAttribute)
				{
					switch (objectState)
					{
						case (int) osPreActive:
						case (int) osActive:
							readOnly = false;
							break;
						default:
							{
								break;
							}
					}
				}
				else if (RequestOperation.Attribute is TElKMIPProtectStopDateAttribute)
				{
					switch (objectState)
					{
						case (int) osPreActive:
						case (int) osActive:
							readOnly = false;
							break;
						default:
							{
								break;
							}
					}
				}
				else if (RequestOperation.Attribute is TElKMIPDeactivationDateAttribute)
				{
					switch (objectState)
					{
						case (int) osPreActive:
						case (int) osActive:
							readOnly = false;
							break;
						default:
							{
								break;
							}
					}
				}
			}
			// This decision is made before the Before event, so a read-only rejection never
			// reaches user handlers.
			if (readOnly)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrPermissionDenied,
					"Attribute is read only", RequestOperation.UniqueID);
				return;
			}
			handled = false;
			// The proposed attribute is given to the handler before anything is stored. Setting
			// handled to true rejects the add.
			self.DoBeforeAddAttribute(UniqueIdentifier, RequestOperation.Attribute, ref handled);
			if (handled)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation,
					KMIPResultReasons.krrPermissionDenied, "Rejected by user", RequestOperation.UniqueID);
				return;
			}
			errorMessage = "";
			try
			{
				// The attribute is serialized with AttributeToByteArray and stored under its name.
				// AddObjectAttribute returns the index of the new instance.
				newAttributeIndex = self.AddObjectAttribute(dataType, i, RequestOperation.Attribute.Name, self.AttributeToByteArray(RequestOperation.Attribute));
				// A result of -1 is treated as a duplicate and reported as an illegal operation.
				// No exception is raised for it, so errorMessage is set by hand.
				if (newAttributeIndex == -1)
				{
					OperationStatus = KMIPResultReasons.krrIllegalOperation;
					errorMessage = "The specified attribute already exists";
				}
				else
				{
					// Custom attributes are also recorded in a separate list of custom names for
					// the object. Standard attributes are not.
					if (RequestOperation.Attribute is TElKMIPCustomAttribute)
						self.AddCustomAttributeName(dataType, i, RequestOperation.Attribute.Name);
					// The stored index is written back into the request's attribute, so the After
					// event and the success response see the instance's real index.
					RequestOperation.Attribute.Index = newAttributeIndex;
				}
			}
			catch (Exception E)
			{
				OperationStatus = KMIPResultReasons.krrGeneralFailure;
				errorMessage = E.Message;
			}
			// The handler gets a copy of the status. This keeps the store result in
			// OperationStatus so it can be compared with what the handler returns.
			before = OperationStatus;
			self.DoAfterAddAttribute(UniqueIdentifier, RequestOperation.Attribute, ref before);
			// When the store failed: if the handler leaves a non-zero code, that code is sent with
			// the stored error message and becomes the result. If the handler clears it to 0, the
			// original code is still sent and kept. Either way no success response follows.
			if (OperationStatus != 0)
			{
				if (before != 0)
					OperationStatus = self.FailureResponse(RequestOperation.Operation, before, errorMessage, RequestOperation.UniqueID);
				else
					self.FailureResponse(RequestOperation.Operation, OperationStatus, errorMessage, RequestOperation.UniqueID);
			}
			else
			{
				// When the store succeeded, a handler can still turn the request into a failure by
				// returning a non-zero code. BaseFailureResponse sends that code without a
				// message.
				if (before != 0)
					OperationStatus = self.BaseFailureResponse(RequestOperation.Operation, before, RequestOperation.UniqueID);
			}
			// The success response is sent only when both the store and the After event left the
			// status at 0.
			if (OperationStatus == 0)
				self.AddAttribute(0, UniqueIdentifier, RequestOperation.Attribute, RequestOperation.UniqueID);
		}

		/// <summary>
		/// Replaces the value of an existing attribute instance, chosen by name and index. Its
		/// checks match DoAddAttribute except that the object type is not examined, and two of the
		/// date attributes follow stricter read-only rules. The new value is written only if the
		/// instance already holds a non-empty value. The result then goes through the same
		/// After-event status logic as adding.
		/// </summary>
		protected internal override void DoModifyAttribute(TElKMIPModifyAttributeRequest RequestOperation, ref int OperationStatus)
		{

			TElKMIPBuiltInServer self = this;
			int i, objectState;
			short dataType = 0;
			string 
			UniqueIdentifier,
			errorMessage;
			bool
			archived = false;
			int before;
			bool
			readOnly,
			handled;
			byte[] existingAttribute;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoModifyAttribute", "Execution of the request to modify the value of an existing attribute instance associated with a Managed Object");
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoModifyAttribute", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoModifyAttribute", "Modified attribute:");
				DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer",
					"DoModifyAttribute", RequestOperation.Attribute);
			}
			OperationStatus = 0;
			UniqueIdentifier = RequestOperation.UniqueIdentifier;
			if ((UniqueIdentifier == "") && FCanUseIDPlaceholder)
				UniqueIdentifier = FIDPlaceholder;
			if (UniqueIdentifier == "")
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"UniqueIdentifier is empty", RequestOperation.UniqueID);
				return;
			}
			i = self.FindObject(UniqueIdentifier, ref dataType, ref archived);
			if (i == -1)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound, "Object not found", RequestOperation.UniqueID);
				return;
			}
			if (archived)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrObjectArchived,
					"Object is archived", RequestOperation.UniqueID);
				return;
			}
			try
			{
				objectState = self.GetObjectState(dataType, i);
			}
			catch (Exception E)
			{ objectState = 0; }
			if ((~objectState >= 1) && (~objectState <= 6))
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrGeneralFailure,
					"Internal Error. Please contact SecureBlackbox support for details.", RequestOperation.UniqueID);
				return;
			}
			readOnly = RequestOperation.Attribute.ReadOnly;
			if (readOnly)
			{
				// Activation date is modifiable only while the object is pre-active. Deactivation
				// date is modifiable while it is pre-active or active.
				if ((RequestOperation.Attribute is TElKMIPActivationDateAttribute) && (objectState == (int) osPreActive))
					readOnly = false;
				else if (RequestOperation.Attribute is TElKMIPProcessStartDateAttribute)
				{
					// Process start date (and protect stop date below) is modifiable in pre-active
					// or active state only while DateTimeAfter reports the stored date as later
					// than now. When the stored date cannot be read, the attribute is treated as
					// modifiable.
					switch (objectState)
					{
						case (int) osPreActive:
						case (int) osActive:
							try
							{
								// The stored value at instance 0 is compared, whatever index the
								// request names.
								readOnly = !DateTimeAfter(self.GetDateTimeAttributeValue(dataType, i, KMIPAttributeNames.ProcessStartDate, 0), DateTimeNow());
							}
							catch (Exception E)
							{
								readOnly = false;
							}
							break;
						default:
							{
								break;
							}
					}
				}
				else if (RequestOperation.Attribute is TElKMIPProtectStopDateAttribute)
				{
					switch (objectState)
					{
						case (int) osPreActive:
						case (int) osActive:
							try
							{
								readOnly = !DateTimeAfter(self.GetDateTimeAttributeValue(dataType, i, KMIPAttributeNames.ProtectStopDate, 0), DateTimeNow());
							}
							catch (Exception E)
							{
								readOnly = false;
							}
							break;
						default:
							{
								break;
							}
					}
				}
				else if (RequestOperation.Attribute is TElKMIPDeactivationDateAttribute)
				{
					// Unlike the two dates above, deactivation date has no time comparison in
					// pre-active or active state.
					switch (objectState)
					{
						case (int) osPreActive:
						case (int) osActive:
							readOnly = false;
							break;
						default:
							{
								break;
							}
					}
				}
			}
			if (readOnly)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrPermissionDenied,
					"Attribute is read only", RequestOperation.UniqueID);
				return;
			}
			handled = false;
			self.DoBeforeModifyAttribute(UniqueIdentifier, RequestOperation.Attribute, ref handled);
			if (handled)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation,
					KMIPResultReasons.krrPermissionDenied, "Rejected by user", RequestOperation.UniqueID);
				return;
			}
			errorMessage = "";
			try
			{
				// A null or zero-length stored value counts as "no such instance". The request
				// then fails with item not found instead of creating the instance.
				existingAttribute = self.GetAttributeValue(dataType, i, RequestOperation.Attribute.Name, RequestOperation.Attribute.Index);
				// A null result is treated as length 0, so the check needs no separate null test.
				if ((existingAttribute != null ? existingAttribute.Length : 0) > 0)
					self.SetAttributeValue(dataType, i, RequestOperation.Attribute.Name, RequestOperation.Attribute.Index,
						self.AttributeToByteArray(RequestOperation.Attribute));
				else
				{
					OperationStatus = KMIPResultReasons.krrItemNotFound;
					errorMessage = "The specified attribute does not exist";
				}
			}
			catch (Exception E)
			{
				OperationStatus = KMIPResultReasons.krrGeneralFailure;
				errorMessage = E.Message;
			}
			// This follows the same status logic as in DoAddAttribute: the handler works on a
			// copy, and the stored code and the handler's code together choose the response.
			before = OperationStatus;
			self.DoAfterModifyAttribute(UniqueIdentifier, RequestOperation.Attribute, ref before);
			if (OperationStatus != 0)
			{
				if (before != 0)
					OperationStatus = self.FailureResponse(RequestOperation.Operation, before, errorMessage, RequestOperation.UniqueID);
				else
					self.FailureResponse(RequestOperation.Operation, OperationStatus, errorMessage, RequestOperation.UniqueID);
			}
			else
			{
				if (before != 0)
					OperationStatus = self.BaseFailureResponse(RequestOperation.Operation, before, RequestOperation.UniqueID);
			}
			if (OperationStatus == 0)
				self.ModifyAttribute(0, UniqueIdentifier, RequestOperation.Attribute, RequestOperation.UniqueID);
		}

		/// <summary>
		/// Removes one attribute instance by name and index. GetKMIPAttribute supplies an attribute
		/// object, which is used for the ReadOnly, Multiple and custom-name checks and is freed in
		/// the finally block. For multi-valued attributes, the later instances are shifted down one
		/// place so the indices stay contiguous. There are no Before or After events; a failed
		/// store write is reported as "Error saving data".
		/// </summary>
		protected internal override void DoDeleteAttribute(TElKMIPDeleteAttributeRequest RequestOperation, ref int OperationStatus)
		{

			TElKMIPBuiltInServer self = this;
			int i, dataIndex, maxIndex;
			short dataType = 0;
			string 
			UniqueIdentifier;
			bool
			archived = false;
			TElKMIPAttribute attribute;
			Int32 stop;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoDeleteAttribute", @"Execution of the request to delete an attribute associated with a Managed Object");
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoDeleteAttribute", @"UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoDeleteAttribute", @"Attribute Name: " + RequestOperation.AttributeName);
				if (RequestOperation.IsSetAttributeIndex)
					Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
						@"TElKMIPBuiltInServer", @"DoDeleteAttribute", @"Attribute Index: " + IntToStr(RequestOperation.AttributeIndex));
			}
			OperationStatus = 0;
			// Stays 0 for single-valued attributes, so the shifting branch below cannot run for
			// them.
			maxIndex = 0;
			UniqueIdentifier = RequestOperation.UniqueIdentifier;
			if ((UniqueIdentifier == "") && FCanUseIDPlaceholder)
				UniqueIdentifier = FIDPlaceholder;
			if (UniqueIdentifier == "")
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"UniqueIdentifier is empty", RequestOperation.UniqueID);
				return;
			}
			i = self.FindObject(UniqueIdentifier, ref dataType, ref archived);
			if (i == -1)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"Object not found", RequestOperation.UniqueID);
				return;
			}
			if (archived)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrObjectArchived,
					"Object is archived", RequestOperation.UniqueID);
				return;
			}
			// A null result means the named instance does not exist, and the request fails with
			// item not found.
			attribute = self.GetKMIPAttribute(dataType, i, RequestOperation.AttributeName, RequestOperation.AttributeIndex);
			if (attribute != null)
			{
				try
				{
					// The early return for a read-only attribute still passes through the finally
					// block, so the attribute object is freed on that path too.
					if (!attribute.ReadOnly)
					{
						try
						{
							// The highest stored index is read before the target is cleared, so
							// the shift range is based on the state before deletion.
							if (attribute.Multiple)
								maxIndex = self.GetAttributeMaxIndex(dataType, i, RequestOperation.AttributeName);
							self.SetAttributeValue(dataType, i, RequestOperation.AttributeName, RequestOperation.AttributeIndex, EmptyArray());
							// For example, maxIndex = 3 and index 1: index 1 is cleared, then 2 is
							// copied to 1 and 3 to 2, and index 3 is cleared. When the deleted
							// index is already the highest, clearing it is enough.
							if (attribute.Multiple && (maxIndex > RequestOperation.AttributeIndex))
							{
								// Uses the same inclusive loop pattern. dataIndex runs from the
								// deleted index to maxIndex-1, and each step copies the next
								// instance down.
								stop = maxIndex - 1;
								{
									dataIndex = RequestOperation.AttributeIndex;
									if (dataIndex <= stop)
									{
										stop += 1;
										do
										{
											self.SetAttributeValue(dataType, i, RequestOperation.AttributeName, dataIndex,
												self.GetAttributeValue(dataType, i, RequestOperation.AttributeName, dataIndex + 1));
											dataIndex += 1;
										} while (dataIndex != stop);
									}
								}
								// After the shift, the highest slot holds a duplicate of the value
								// copied down, so it is emptied.
								self.SetAttributeValue(dataType, i, RequestOperation.AttributeName, maxIndex, EmptyArray());
							}
							// This mirrors AddCustomAttributeName in DoAddAttribute, so the
							// custom-name list stays in step with the stored values.
							if (attribute is TElKMIPCustomAttribute)
								self.RemoveCustomAttributeName(dataType, i, RequestOperation.AttributeName);
							// The success response is sent inside the try block, so an exception
							// thrown while sending also ends up in the "Error saving data" failure
							// below.
							self.DeleteAttribute(0, UniqueIdentifier, attribute, RequestOperation.UniqueID);
						}
						catch (Exception E)
						{
							// Every exception from the clearing, shifting or response steps is
							// reported as a general failure. The real exception message is
							// dropped.
							OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrGeneralFailure, "Error saving data",
								RequestOperation.UniqueID);
						}
					}
					else
					{
						OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrPermissionDenied,
							"Attribute is read only", RequestOperation.UniqueID);
						return;
					}
				}
				finally
				{
					// The boxing round trip lets FreeAndNil clear the reference after freeing the
					// attribute returned by GetKMIPAttribute.
					if (attribute != null)
					{
						object attributeObj = attribute;
						FreeAndNil(ref attributeObj);
						attribute = (TElKMIPAttribute) attributeObj;
					}
				}
			}
			else
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"The specified attribute does not exist", RequestOperation.UniqueID);
		}

		/// <summary>
		/// Reports an object's lease time and last change date. After the lookup checks and
		/// DoBeforeObtainLease, it reads the LeaseTime and LastChangeDate attributes, using 0 and
		/// EmptyDateTime when either cannot be read. DoAfterObtainLease may replace both values and
		/// set a status. A zero status sends them in an ObtainLease response; otherwise
		/// BaseFailureResponse sends the failure. No stored data is changed here.
		/// </summary>
		protected internal override void DoObtainLease(TElKMIPObtainLeaseRequest RequestOperation, ref int OperationStatus)
		{

			TElKMIPBuiltInServer self = this;
			int i, leaseTime = 0;
			bool
			archived = false;
			bool handled;
			string UniqueIdentifier;
			short dataType = 0;
			DateTime lastChangeDate;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoObtainLease", @"Execution of the request to obtain a new Lease Time for a specified Managed Object");
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoObtainLease", @"UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
			}
			OperationStatus = 0;
			UniqueIdentifier = RequestOperation.UniqueIdentifier;
			if ((UniqueIdentifier == "") && FCanUseIDPlaceholder)
				UniqueIdentifier = FIDPlaceholder;
			if (UniqueIdentifier == "")
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"UniqueIdentifier is empty", RequestOperation.UniqueID);
				return;
			}
			i = self.FindObject(UniqueIdentifier, ref dataType, ref archived);
			if (i == -1)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrItemNotFound,
					"Object not found", RequestOperation.UniqueID);
				return;
			}
			if (archived)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrObjectArchived,
					"Object is archived", RequestOperation.UniqueID);
				return;
			}
			handled = false;
			// Setting handled to true rejects the lease request before any attribute is read.
			self.DoBeforeObtainLease(UniqueIdentifier, ref handled);
			if (handled)
			{
				OperationStatus = self.FailureResponse(RequestOperation.Operation,
					KMIPResultReasons.krrPermissionDenied, "Rejected by user", RequestOperation.UniqueID);
				return;
			}
			try
			{
				// A missing or unreadable lease time becomes 0 instead of failing the request.
				leaseTime = self.GetIntegerAttributeValue(dataType, i, KMIPAttributeNames.LeaseTime, 0);
			}
			catch (Exception E)
			{ leaseTime = 0; }
			try
			{
				// A missing or unreadable last change date becomes the empty date value, so the
				// After handler always receives a value.
				lastChangeDate = self.GetDateTimeAttributeValue(dataType, i, KMIPAttributeNames.LastChangeDate, 0);
			}
			catch (Exception E)
			{
				lastChangeDate = EmptyDateTime();
			}
			// All three values are passed by reference, so the handler can override both the
			// reported lease data and the outcome.
			self.DoAfterObtainLease(UniqueIdentifier, ref leaseTime, ref lastChangeDate, ref OperationStatus);
			if (OperationStatus == 0)
				self.ObtainLease(0, UniqueIdentifier, leaseTime, lastChangeDate, RequestOperation.UniqueID);
			else
				self.BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
		}

		/// <summary>
		/// Logs the request when a dumper is active and otherwise only rejects it. It never looks
		/// up the object and never raises events.
		/// </summary>
		protected internal override void DoGetUsageAllocation(TElKMIPGetUsageAllocationRequest RequestOperation, ref int OperationStatus)
		{

			TElKMIPBuiltInServer self = this;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoGetUsageAllocation", @"Execution of the request to obtain an allocation from the current Usage Limits value to allow the client to use the Managed Cryptographic Object for applying cryptographic protection");
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoGetUsageAllocation", @"UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, @"KMIPServer", @"SBKMIPBuiltInServer",
					@"TElKMIPBuiltInServer", @"DoGetUsageAllocation", @"Usage Limits Count: " + IntToStr(RequestOperation.UsageLimitsCount));
			}
			// Every request ends here with operation not supported, and the status returned by
			// FailureResponse becomes the result.
			OperationStatus = self.FailureResponse(RequestOperation.Operation, KMIPResultReasons.krrOperationNotSupported, "Operation not supported",
				RequestOperation.UniqueID);
		}
	}
}

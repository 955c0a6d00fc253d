/*
 * Carries out KMIP server requests by passing each one to user hooks and events of this class,
 * then answering through the TElKMIPServer that arrives as Sender. Most handlers follow one
 * pattern. An optional Before hook can refuse the request with status 12 and "Rejected by user".
 * OperationStatus is then preset to 5, and the handler and an optional After hook may change it. A
 * final value of 0 calls the matching success method on the server; any other value goes to
 * BaseFailureResponse. Query and DiscoverVersions build their answers here and always report 0,
 * while Poll sends no response of its own.
 */
using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPServer;
using SBKMIPUtils;
using SBSymmetricCrypto;
using SBUtils;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBX509;
using SBStringList;

namespace SBKMIPSimpleServer
{
	public partial class TElKMIPSimpleServer
	{
		/// <summary>
		/// Fetches an object for a Get request. DoGetObject supplies a type code together with
		/// either key material or a certificate. The code checks that the supplied object matches
		/// that code, converts it into a TElKMIPObject in the requested KeyFormatType, and returns
		/// it through the server's GetObject.
		/// </summary>
		protected internal void DoCustomGetObject(object Sender, long ConnectionId, TElKMIPGetRequest Request, ref int OperationStatus)
		{
			// The Before hook receives this flag by reference. If the hook sets it to true, the
			// request is refused here, and DoGetObject and DoAfterGetObject are never called.
			bool DefaultHandling = false;
			DoBeforeGetObject(Sender, ConnectionId, Request.UniqueIdentifier, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}
			// All three outputs start empty. If the handler leaves them that way and still reports
			// 0, the type switch below falls to its default case and fails with "Illegal object
			// type".
			short Type = 0;
			TElKeyMaterial KeyMaterial = null;
			TElX509Certificate Certificate = null;
			// Status starts at 5. If no handler sets it to 0, the request ends in
			// BaseFailureResponse with 5.
			OperationStatus = 5;
			DoGetObject(Sender, ConnectionId, Request.UniqueIdentifier, ref Type, ref KeyMaterial, ref Certificate, ref OperationStatus);
			// The After hook sees the same type and objects and can still change the status. The
			// objects are not freed until the try block below runs.
			DoAfterGetObject(Sender, ConnectionId, Request.UniqueIdentifier, Type, KeyMaterial, Certificate, ref OperationStatus);
			try
			{
				if (OperationStatus == 0)
				{
					TElKMIPObject Obj;
					switch (Type)
					{
						// Type 1 must come with a certificate. Key material passed alongside it is
						// ignored here and freed by the outer finally.
						case 1:
							if (!SBUtils.__Global.IsAlive(Certificate))
							{
								OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 10, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
								return;
							}
							else
							{
								try
								{
									// If the conversion throws, the exception message is sent with
									// status 7. The finally below still frees the certificate.
									Obj = TElKMIPUtils.SetCertificate(Certificate, Request.KeyFormatType);
								}
								catch (Exception E)
								{
									OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
									return;
								}
								finally
								{
									// The round trip through an object local is needed because a
									// ref argument must match the parameter's declared type
									// exactly. Whatever FreeAndNil leaves in Tmp is written back,
									// so the outer finally's null check sees it.
									object Tmp = Certificate;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									Certificate = (TElX509Certificate) Tmp;
								}
							}
							break;
						// Type 2 accepts only symmetric key material. A null value or any other
						// key class fails with status 10 and the type-mismatch message.
						case 2:
							try
							{
								if ((KeyMaterial != null) && KeyMaterial is TElSymmetricKeyMaterial)
								{
									try
									{
										Obj = TElKMIPUtils.SetSymmetricKey(KeyMaterial as TElSymmetricKeyMaterial, 
											Request.KeyFormatType);
									}
									catch (Exception E)
									{
										OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
										return;
									}
								}
								else
								{
									OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 10, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
									return;
								}
							}
							finally
							{
								// This inner finally frees the key material on success, on
								// conversion failure and on mismatch. The outer finally then acts
								// only on what this left behind.
								if (KeyMaterial != null)
								{
									object Tmp = KeyMaterial;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									KeyMaterial = (TElKeyMaterial) Tmp;
								}
							}
							break;
						// Type 4 needs public-key material whose SecretKey flag is set, and it is
						// converted with SetPrivateKey. Material holding only the public part
						// fails as a mismatch.
						case 4:
							try
							{
								if ((KeyMaterial != null) && KeyMaterial is TElPublicKeyMaterial && (KeyMaterial as TElPublicKeyMaterial).SecretKey)
								{
									try
									{
										Obj = TElKMIPUtils.SetPrivateKey(KeyMaterial as TElPublicKeyMaterial, Request.KeyFormatType);
									}
									catch (Exception E)
									{
										OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
										return;
									}
								}
								else
								{
									OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 10, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
									return;
								}
							}
							finally
							{
								if (KeyMaterial != null)
								{
									object Tmp = KeyMaterial;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									KeyMaterial = (TElKeyMaterial) Tmp;
								}
							}
							break;
						// Type 3 needs public-key material whose PublicKey flag is set, and it is
						// converted with SetPublicKey.
						case 3:
							try
							{
								if ((KeyMaterial != null) && KeyMaterial is TElPublicKeyMaterial && (KeyMaterial as TElPublicKeyMaterial).PublicKey)
								{
									try
									{
										Obj = TElKMIPUtils.SetPublicKey(KeyMaterial as TElPublicKeyMaterial, 
											Request.KeyFormatType);
									}
									catch (Exception E)
									{
										OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
										return;
									}
								}
								else
								{
									OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 10, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
									return;
								}
							}
							finally
							{
								if (KeyMaterial != null)
								{
									object Tmp = KeyMaterial;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									KeyMaterial = (TElKeyMaterial) Tmp;
								}
							}
							break;
						// Any type other than 1 to 4 is refused with status 7. The outer finally
						// frees whatever the handler supplied.
						default:
							OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 7, "Illegal object type", Request.UniqueID, null);
							return;
					}
					
					// Converts the type code into the value passed to GetObject. For example, Type
					// 3 becomes SendType 3, and the TElKMIPObject built above goes out under the
					// request's UniqueIdentifier.
					int SendType = 0;
					switch (Type)
					{
						case 1:
							SendType = 1;
							break;
						case 2:
							SendType = 2;
							break;
						case 3:
							SendType = 3;
							break;
						case 4:
							SendType = 4;
							break;
						default: 
							SendType = 6;
							break;
					}

					((TElKMIPServer) Sender).GetObject(0, SendType,
						Request.UniqueIdentifier, Obj, Request.UniqueID, null, null);
				}
				else
				{
					((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			finally
			{
				// Covers the paths where no inner finally ran. These include a non-zero status,
				// where the handler's objects are never converted, and a type 1 request that also
				// carried key material.
				if (KeyMaterial != null)
				{
					object Tmp = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					KeyMaterial = (TElKeyMaterial) Tmp;
				}
				if (Certificate != null)
				{
					object Tmp = Certificate;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Certificate = (TElX509Certificate) Tmp;
				}
			}
		}

		/// <summary>
		/// Answers a Get Attributes request. It collects the requested attribute names, lets
		/// FOnGetAttributes fill an attribute list, and then the After hook may adjust the status
		/// before the list is sent.
		/// </summary>
		protected internal void DoCustomGetAttributes(object Sender, long ConnectionId, TElKMIPGetAttributesRequest Request, ref int OperationStatus)
		{
			bool DefaultHandling = false;
			DoBeforeGetAttributes(Sender, ConnectionId, Request.UniqueIdentifier, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}
			OperationStatus = 5;
			TElStringList RequestedAttributes = new TElStringList();
			TElKMIPAttributesList Attributes = new TElKMIPAttributesList();
			try
			{
				// Copies each requested name through the request's indexer into a string list that
				// the event can read. An empty request gives an empty list.
				for (int i=0; i<Request.AttributeNamesCount; i++)
					RequestedAttributes.Add(Request[i]);
				// With no handler assigned, the status stays 5 and the client gets a failure
				// response.
				if (FOnGetAttributes != null) {
					FOnGetAttributes(Sender, ConnectionId, Request.UniqueIdentifier, RequestedAttributes, Attributes, ref OperationStatus);
				}
				DoAfterGetAttributes(Sender, ConnectionId, Request.UniqueIdentifier, Attributes, ref OperationStatus);

				if (OperationStatus == 0)
				{
					((TElKMIPServer) Sender).GetAttributes(0, Request.UniqueIdentifier, Attributes,
						Request.UniqueID, null, null);
				}
				else
				{
					((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			finally
			{
				// Both lists are freed only after the server's GetAttributes call has returned, or
				// after the failure response.
				object Tmp = Attributes;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Attributes = (TElKMIPAttributesList) Tmp;
				Tmp = RequestedAttributes;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				RequestedAttributes = (TElStringList) Tmp;
			}
		}

		/// <summary>
		/// Answers a Get Attribute List request through FOnGetAttributeList alone. There is no
		/// Before or After hook, so nothing here can refuse the request early.
		/// </summary>
		protected internal void DoCustomGetAttributeList(object Sender, long ConnectionId, TElKMIPGetAttributeListRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			TElStringList AttributeNames = new TElStringList();
			try
			{
				if (FOnGetAttributeList != null) {
					FOnGetAttributeList(Sender, ConnectionId, Request.UniqueIdentifier, AttributeNames, ref OperationStatus);
				}

				if (OperationStatus == 0)
				{
					((TElKMIPServer) Sender).GetAttributeList(0, Request.UniqueIdentifier, AttributeNames,
						Request.UniqueID, null, null);
				}
				else
				{
					((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			finally
			{
				object Tmp = AttributeNames;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				AttributeNames = (TElStringList) Tmp;
			}
		}

		/// <summary>
		/// Adds an attribute. The Before hook can refuse it, FOnAddAttribute applies it, and the
		/// After hook may still change the outcome before the server echoes Request.Attribute.
		/// </summary>
		protected internal void DoCustomAddAttribute(object Sender, long ConnectionId, TElKMIPAddAttributeRequest Request, ref int OperationStatus)
		{
			bool DefaultHandling = false;
			DoBeforeAddAttribute(Sender, ConnectionId, Request.UniqueIdentifier, Request.Attribute, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}
			OperationStatus = 5;
			// When no handler is assigned, the After hook is still called with status 5. Only that
			// hook can turn the request into a success.
			if (FOnAddAttribute != null) {
				FOnAddAttribute(Sender, ConnectionId, Request.UniqueIdentifier, Request.Attribute, ref OperationStatus);
			}
			DoAfterAddAttribute(Sender, ConnectionId, Request.UniqueIdentifier, Request.Attribute, ref OperationStatus);

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).AddAttribute(0, Request.UniqueIdentifier,
					Request.Attribute, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Same flow as DoCustomAddAttribute, but it uses the Modify hooks and the ModifyAttribute
		/// response.
		/// </summary>
		protected internal void DoCustomModifyAttribute(object Sender, long ConnectionId, TElKMIPModifyAttributeRequest Request, ref int OperationStatus)
		{
			bool DefaultHandling = false;
			DoBeforeModifyAttribute(Sender, ConnectionId, Request.UniqueIdentifier, Request.Attribute, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}
			OperationStatus = 5;
			if (FOnModifyAttribute != null) {
				FOnModifyAttribute(Sender, ConnectionId, Request.UniqueIdentifier, Request.Attribute, ref OperationStatus);
			}
			DoAfterModifyAttribute(Sender, ConnectionId, Request.UniqueIdentifier, Request.Attribute, ref OperationStatus);

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).ModifyAttribute(0, Request.UniqueIdentifier,
					Request.Attribute, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Deletes an attribute by name and index through DoDeleteAttribute. On success, that call
		/// must hand back the removed attribute so it can be echoed to the client.
		/// </summary>
		protected internal void DoCustomDeleteAttribute(object Sender, long ConnectionId, TElKMIPDeleteAttributeRequest Request, ref int OperationStatus)
		{
			TElKMIPAttribute DeletedAttribute = null;
			OperationStatus = 5;
			DoDeleteAttribute(Sender, ConnectionId, Request.UniqueIdentifier, Request.AttributeName,
				Request.AttributeIndex, ref DeletedAttribute, ref OperationStatus);
			try
			{
				if (OperationStatus == 0)
				{
					// A status of 0 with no attribute returned is answered as a failure with
					// status 4 and "Invalid Attribute".
					if (DeletedAttribute != null)
					{
						((TElKMIPServer) Sender).DeleteAttribute(0,
							Request.UniqueIdentifier, DeletedAttribute, Request.UniqueID, null, null);
					}
					else
					{
						((TElKMIPServer) Sender).FailureResponse(Request.Operation,
							4, "Invalid Attribute", Request.UniqueID, null);
					}
				}
				else
				{
					((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			finally
			{
				// This method frees the returned attribute after the response, so a handler must
				// not keep using it.
				if (DeletedAttribute != null)
				{
					object Tmp = DeletedAttribute;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					DeletedAttribute = (TElKMIPAttribute) Tmp;
				}
			}
		}

		/// <summary>
		/// Grants a lease on an object. The handler and the After hook both receive the lease time
		/// and next start time by reference, and both values are sent back on success.
		/// </summary>
		protected internal void DoCustomObtainLease(object Sender, long ConnectionId, TElKMIPObtainLeaseRequest Request, ref int OperationStatus)
		{
			// These defaults are sent as they stand if the handlers report 0 without setting them:
			// a lease time of 0 and a default DateTime.
			int LeaseTime = 0;
			DateTime NextLeaseStartTime = new DateTime();
			bool DefaultHandling = false;
			DoBeforeObtainLease(Sender, ConnectionId, Request.UniqueIdentifier, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}

			OperationStatus = 5;
			DoObtainLease(Sender, ConnectionId, Request.UniqueIdentifier, ref LeaseTime, ref NextLeaseStartTime, ref OperationStatus);
			DoAfterObtainLease(Sender, ConnectionId, Request.UniqueIdentifier, ref LeaseTime, ref NextLeaseStartTime, ref OperationStatus);

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).ObtainLease(0,
					Request.UniqueIdentifier, LeaseTime, NextLeaseStartTime, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Passes the requested usage-limits count to FOnGetUsageAllocation. On success, the
		/// response carries only the object identifier.
		/// </summary>
		protected internal void DoCustomGetUsageAllocation(object Sender, long ConnectionId, TElKMIPGetUsageAllocationRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			if (FOnGetUsageAllocation != null) {
				FOnGetUsageAllocation(Sender, ConnectionId, Request.UniqueIdentifier, Request.UsageLimitsCount, ref OperationStatus);
			}

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).GetUsageAllocation(0,
					Request.UniqueIdentifier, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Activates an object through FOnActivateObject. Without a handler, the status stays 5 and
		/// a failure is sent.
		/// </summary>
		protected internal void DoCustomActivateObject(object Sender, long ConnectionId, TElKMIPActivateRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			if (FOnActivateObject != null) {
				FOnActivateObject(Sender, ConnectionId, Request.UniqueIdentifier, ref OperationStatus);
			}

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).ActivateObject(0,
					Request.UniqueIdentifier, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		protected internal void DoCustomRevokeObject(object Sender, long ConnectionId, TElKMIPRevokeRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			if (FOnRevokeObject != null) {
				// RevocationReason is read only when a handler is assigned, so without one its
				// fields are never touched.
				FOnRevokeObject(Sender, ConnectionId, Request.UniqueIdentifier,
					Request.RevocationReason.ReasonCode, Request.RevocationReason.Message, ref OperationStatus);
			}

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).RevokeObject(0,
					Request.UniqueIdentifier, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Destroys an object through the Remove hooks. The identifier is read once into a local,
		/// and that same value goes to every hook and to the response.
		/// </summary>
		protected internal void DoCustomDestroyObject(object Sender, long ConnectionId, TElKMIPDestroyRequest Request, ref int OperationStatus)
		{
			bool DefaultHandling = false;
			string UniqueIdentifier = Request.UniqueIdentifier;
			DoBeforeRemoveObject(Sender, ConnectionId, UniqueIdentifier, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}

			OperationStatus = 5;
			DoRemoveObject(Sender, ConnectionId, UniqueIdentifier, ref OperationStatus);
			DoAfterRemoveObject(Sender, ConnectionId, UniqueIdentifier, ref OperationStatus);

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).DestroyObject(0,
					UniqueIdentifier, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
			
		}

		/// <summary>
		/// Archives an object through FOnArchiveObject. The response flow is the same as for
		/// Activate.
		/// </summary>
		protected internal void DoCustomArchiveObject(object Sender, long ConnectionId,TElKMIPArchiveRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			if (FOnArchiveObject != null) {
				FOnArchiveObject(Sender, ConnectionId, Request.UniqueIdentifier, ref OperationStatus);
			}

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).ArchiveObject(0,
					Request.UniqueIdentifier, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Recovers an object through FOnRecoverObject. The response flow is the same as for
		/// Activate.
		/// </summary>
		protected internal void DoCustomRecoverObject(object Sender, long ConnectionId, TElKMIPRecoverRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			if (FOnRecoverObject != null) {
				FOnRecoverObject(Sender, ConnectionId, Request.UniqueIdentifier, ref OperationStatus);
			}

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).RecoverObject(0,
					Request.UniqueIdentifier, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Validates a set of objects. The identifiers are copied into a list for FOnValidate, and
		/// the certificate validity it reports is mapped onto a numeric result sent with Validate.
		/// </summary>
		protected internal void DoCustomValidate(object Sender, long ConnectionId, TElKMIPValidateRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			// Starts as cvInvalid, so a handler that reports 0 without setting a validity produces
			// result 2.
			TSBCertificateValidity ValidationStatus = TSBCertificateValidity.cvInvalid;

			TElStringList UniqueIdentifiers = new TElStringList();
			try
			{
				for (int i=0; i<Request.UniqueIdentifiersCount; i++)
					UniqueIdentifiers.Add(Request[i]);

				if (FOnValidate != null)
				{
					FOnValidate(Sender, ConnectionId, UniqueIdentifiers, ref ValidationStatus, ref OperationStatus);
				}
			}
			finally
			{
				// The identifier list is freed before any response is sent, because only
				// FOnValidate uses it.
				object Tmp = UniqueIdentifiers;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				UniqueIdentifiers = (TElStringList) Tmp;
			}

			if (OperationStatus == 0)
			{
				// Maps the validity to a result: cvOk gives 1, cvSelfSigned gives 3, and every
				// other value gives 2.
				switch (ValidationStatus)
				{
					case TSBCertificateValidity.cvOk:
						((TElKMIPServer) Sender).Validate(0,
							1, Request.UniqueID, null, null);
						break;
					case TSBCertificateValidity.cvSelfSigned:
						((TElKMIPServer) Sender).Validate(0,
							3, Request.UniqueID, null, null);
						break;
					default:
						((TElKMIPServer) Sender).Validate(0,
							2, Request.UniqueID, null, null);
						break;
				}
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Answers a Query request without calling any user event. The supported operations, object
		/// types and attestation types come from fixed tables here, and every other field is sent
		/// empty or null.
		/// </summary>
		protected internal void DoCustomQuery(object Sender, long ConnectionId, TElKMIPQueryRequest Request, ref int OperationStatus)
		{
			int[] OperationsSupported = null;
			int[] ObjectTypesSupported = null;
			string VendorIdentification; 
			string ServerInformation;
			string[] ApplicationNamespaces = null;
			TElKMIPExtensionInformationList ExtensionList;
			int[] AttestationTypes = null;
			TElKMIPRNGParametersList RNGParameters;
			TElKMIPProfileInformationList ProfileInformation;
			TElKMIPValidationInformationList ValidationInformation;
			TElKMIPCapabilityInformationList CapabilityInformation;
			int[] ClientRegistrationMethods = null;

			// Every array starts with length 0 and every string starts empty, so an unrequested
			// field is sent empty rather than null.
			SBUtils.__Global.SetLength(ref OperationsSupported, 0);
			SBUtils.__Global.SetLength(ref ObjectTypesSupported, 0);
			VendorIdentification = "";
			ServerInformation = "";
			SBUtils.__Global.SetLength(ref ApplicationNamespaces, 0);
			SBUtils.__Global.SetLength(ref AttestationTypes, 0);
			SBUtils.__Global.SetLength(ref ClientRegistrationMethods, 0);
			ExtensionList = null;
			RNGParameters = null;
			ProfileInformation = null;
			ValidationInformation = null;
			CapabilityInformation = null;

			try
			{
				for (int i=0; i<(Request.QueryFunctionCount); i++)
				{
					// Runs once for each requested query function. A function repeated in the
					// request rebuilds the same array, and codes with no case are ignored.
					switch (Request[i])
					{
						case 1:
							// Read-only mode reports 18 operation codes. Each of them also appears
							// in the 34-code list used otherwise.
							if (FReadOnly)
							{
								SBUtils.__Global.SetLength(ref OperationsSupported, 18);
								OperationsSupported[0] = 8;
								OperationsSupported[1] = 9;
								OperationsSupported[2] = 10;
								OperationsSupported[3] = 11;
								OperationsSupported[4] = 12;
								OperationsSupported[5] = 16;
								OperationsSupported[6] = 24;
								OperationsSupported[7] = 30;
								OperationsSupported[8] = 23;
								OperationsSupported[9] = 31;
								OperationsSupported[10] = 32;
								OperationsSupported[11] = 33;
								OperationsSupported[12] = 34;
								OperationsSupported[13] = 35;
								OperationsSupported[14] = 36;
								OperationsSupported[15] = 37;
								OperationsSupported[16] = 38;
								OperationsSupported[17] = 39;
							}
							else
							{
								SBUtils.__Global.SetLength(ref OperationsSupported, 34);
								OperationsSupported[0] = 1;
								OperationsSupported[1] = 2;
								OperationsSupported[2] = 3;
								OperationsSupported[3] = 4;
								OperationsSupported[4] = 29;
								OperationsSupported[5] = 5;
								OperationsSupported[6] = 6;
								OperationsSupported[7] = 7;
								OperationsSupported[8] = 8;
								OperationsSupported[9] = 9;
								OperationsSupported[10] = 10;
								OperationsSupported[11] = 11;
								OperationsSupported[12] = 12;
								OperationsSupported[13] = 13;
								OperationsSupported[14] = 14;
								OperationsSupported[15] = 15;
								OperationsSupported[16] = 16;
								OperationsSupported[17] = 18;
								OperationsSupported[18] = 19;
								OperationsSupported[19] = 20;
								OperationsSupported[20] = 21;
								OperationsSupported[21] = 22;
								OperationsSupported[22] = 24;
								OperationsSupported[23] = 30;
								OperationsSupported[24] = 23;
								OperationsSupported[25] = 31;
								OperationsSupported[26] = 32;
								OperationsSupported[27] = 33;
								OperationsSupported[28] = 34;
								OperationsSupported[29] = 35;
								OperationsSupported[30] = 36;
								OperationsSupported[31] = 37;
								OperationsSupported[32] = 38;
								OperationsSupported[33] = 39;
							}
							break;
						case 2:
							// Object types 1 to 4 match the type codes that DoCustomGetObject
							// accepts.
							SBUtils.__Global.SetLength(ref ObjectTypesSupported, 4);
							ObjectTypesSupported[0] = 1;
							ObjectTypesSupported[1] = 2;
							ObjectTypesSupported[2] = 3;
							ObjectTypesSupported[3] = 4;
							break;
						case 3:
							break;
						case 4:
							break;
						case 5:
							break;
						case 6:
							break;
						case 7:
							// Function 7 is the only other one that fills data: it sets three
							// attestation types.
							SBUtils.__Global.SetLength(ref AttestationTypes, 3);
							AttestationTypes[0] = 1;
							AttestationTypes[1] = 2;
							AttestationTypes[2] = 3;
							break;
						case 8:
							break;
						case 9:
							break;
						case 10:
							break;
						case 11:
							break;
						case 12:
							break;
					}
				}

				// The status is set to 0 whatever functions were asked for, so Query never goes
				// through BaseFailureResponse.
				OperationStatus = 0;
				((TElKMIPServer) Sender).Query(0, OperationsSupported, ObjectTypesSupported, VendorIdentification,
					ServerInformation, ApplicationNamespaces, ExtensionList, AttestationTypes, RNGParameters, 
					ProfileInformation, ValidationInformation, CapabilityInformation, ClientRegistrationMethods, Request.UniqueID, null, null);
			}
			finally
			{
				// Each list is freed only if it is non-null. In this method all of them stay null.
				if (ExtensionList != null) 
				{
					object tmp = ExtensionList;
					SBUtils.__Global.FreeAndNil(ref tmp);
					ExtensionList = (TElKMIPExtensionInformationList) tmp;
				}
				if (RNGParameters != null) 
				{
					object tmp = RNGParameters;
					SBUtils.__Global.FreeAndNil(ref tmp);
					RNGParameters = (TElKMIPRNGParametersList) tmp;
				}
				if (ProfileInformation != null) 
				{
					object tmp = ProfileInformation;
					SBUtils.__Global.FreeAndNil(ref tmp);
					ProfileInformation = (TElKMIPProfileInformationList) tmp;
				}
				if (ValidationInformation != null) 
				{
					object tmp = ValidationInformation;
					SBUtils.__Global.FreeAndNil(ref tmp);
					ValidationInformation = (TElKMIPValidationInformationList) tmp;
				}
				if (CapabilityInformation != null) 
				{
					object tmp = CapabilityInformation;
					SBUtils.__Global.FreeAndNil(ref tmp);
					CapabilityInformation = (TElKMIPCapabilityInformationList) tmp;
				}
			}
		}

		/// <summary>
		/// Passes the async correlation value to FOnPoll. This method sends no response, so
		/// answering is left to the handler.
		/// </summary>
		protected internal void DoCustomPoll(object Sender, long ConnectionId, TElKMIPPollRequest Request, ref int OperationStatus)
		{
			OperationStatus = 5;
			if (FOnPoll != null) {
				FOnPoll(Sender, ConnectionId, Request.AsyncCorrelationValue, ref OperationStatus);
			}
		}

		/// <summary>
		/// Lists the protocol versions the server can use. Only the server's single configured
		/// major and minor version can ever be returned.
		/// </summary>
		protected internal void DoCustomDiscoverVersions(object Sender, long ConnectionId, TElKMIPDiscoverVersionsRequest Request, ref int OperationStatus)
		{
			int ii, idx;
			TElKMIPProtocolVersionList Versions = new TElKMIPProtocolVersionList();

			try
			{
				if (Request.ProtocolVersions.Count > 0)
				{
					// The server's version is added once for each matching entry. If the client
					// lists it twice, two entries are sent, and if nothing matches, an empty list
					// is sent.
					for (ii = 0; ii < Request.ProtocolVersions.Count; ii++)
					{
						if ((Request.ProtocolVersions[ii].Major == FMajorProtocolVersion) && (Request.ProtocolVersions[ii].Minor == FMinorProtocolVersion))
						{
							idx = Versions.Add();
							Versions[idx].Major = FMajorProtocolVersion;
							Versions[idx].Minor = FMinorProtocolVersion;
						}
					}
				}
				else
				{
					// An empty version list in the request gets the server's own version back.
					idx = Versions.Add();
					Versions[idx].Major = FMajorProtocolVersion;
					Versions[idx].Minor = FMinorProtocolVersion;
				}

				OperationStatus = 0;
				((TElKMIPServer) Sender).DiscoverVersions(0, Versions,
					Request.UniqueID, null, null);
			}
			finally
			{
				object Tmp = Versions;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Versions = (TElKMIPProtocolVersionList) Tmp;
			}
		}

		/// <summary>
		/// Cancels an async operation. FOnCancel fills CancellationResult, which starts at 0 and is
		/// sent back together with the correlation value.
		/// </summary>
		protected internal void DoCustomCancel(object Sender, long ConnectionId, TElKMIPCancelRequest Request, ref int OperationStatus)
		{
			int CancellationResult = 0;
			OperationStatus = 5;
			if (FOnCancel != null) {
				FOnCancel(Sender, ConnectionId, Request.AsyncCorrelationValue, ref CancellationResult, ref OperationStatus);
			}

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).Cancel(0,
					Request.AsyncCorrelationValue, CancellationResult, Request.UniqueID, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Encrypts data through the Before, DoEncrypt and After hooks. The correlation value and
		/// the IV/counter/nonce are threaded through by reference so that multi-part calls can
		/// carry state across requests.
		/// </summary>
		protected internal void DoCustomEncrypt(object Sender, long ConnectionId, TElKMIPEncryptRequest Request, ref int OperationStatus)
		{
			bool DefaultHandling = false;
			byte[] CorrelationValue;
			byte[] IVCounterNonce;
			byte[] Data = null;
			// The request's correlation value is passed to the Before hook, which may replace it
			// before DoEncrypt sees it.
			CorrelationValue = Request.CorrelationValue;
			DoBeforeEncrypt(Sender, ConnectionId, Request.UniqueIdentifier, ref CorrelationValue, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}

			OperationStatus = 5;
			// The IV/counter/nonce starts as the request's value. DoEncrypt may replace it, and
			// whatever it holds afterwards is returned to the client.
			IVCounterNonce = Request.IVCounterNonce;
			// Converts the KMIP block mode and padding method into the library's own types, with
			// cpPKCS5 passed as the padding helper's second argument. The random-IV flag is true
			// only when RandomIV is both set and true.
			DoEncrypt(Sender, ConnectionId, Request.UniqueIdentifier, Request.Data, Request.InitIndicator,
				Request.FinalIndicator, SBKMIPCommon.__Global.SymmetricCryptoModeFromKMIP(Request.CryptographicParameters.BlockCipherMode),
				Request.CryptographicParameters.TagLength, SBKMIPCommon.__Global.SymmetricCipherPaddingFromKMIP(Request.CryptographicParameters.PaddingMethod, 
				TSBSymmetricCipherPadding.cpPKCS5), (Request.CryptographicParameters.IsSetRandomIV) && (Request.CryptographicParameters.RandomIV),
				ref IVCounterNonce, ref CorrelationValue, ref Data, ref OperationStatus);
			DoAfterEncrypt(Sender, ConnectionId, Request.UniqueIdentifier, ref CorrelationValue, ref Data, ref OperationStatus);

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).Encrypt(0,
					Request.UniqueIdentifier, Data, IVCounterNonce, CorrelationValue, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Decrypts data through the Before, DoDecrypt and After hooks. Unlike Encrypt, the
		/// IV/counter/nonce is only read from the request and is not part of the response.
		/// </summary>
		protected internal void DoCustomDecrypt(object Sender, long ConnectionId, TElKMIPDecryptRequest Request, ref int OperationStatus)
		{
			bool DefaultHandling = false;
			byte[] CorrelationValue;
			byte[] Data = null;

			CorrelationValue = Request.CorrelationValue;
			DoBeforeDecrypt(Sender, ConnectionId, Request.UniqueIdentifier, ref CorrelationValue, ref DefaultHandling);
			if (DefaultHandling)
			{
				OperationStatus = ((TElKMIPServer) Sender).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				return;
			}

			OperationStatus = 5;
			// Passes the same mode and padding conversions as DoCustomEncrypt. Data and
			// CorrelationValue come back by reference for the After hook and the response.
			DoDecrypt(Sender, ConnectionId, Request.UniqueIdentifier, Request.Data, Request.IVCounterNonce, 
				Request.InitIndicator, Request.FinalIndicator, SBKMIPCommon.__Global.SymmetricCryptoModeFromKMIP(Request.CryptographicParameters.BlockCipherMode), 
				Request.CryptographicParameters.TagLength, SBKMIPCommon.__Global.SymmetricCipherPaddingFromKMIP(Request.CryptographicParameters.PaddingMethod, 
				TSBSymmetricCipherPadding.cpPKCS5), ref CorrelationValue, ref Data, ref OperationStatus);
			DoAfterDecrypt(Sender, ConnectionId, Request.UniqueIdentifier, ref CorrelationValue, ref Data, ref OperationStatus);

			if (OperationStatus == 0)
			{
				((TElKMIPServer) Sender).Decrypt(0,
					Request.UniqueIdentifier, Data, CorrelationValue, Request.UniqueID, null, null);
			}
			else
			{
				((TElKMIPServer) Sender).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}
	}
}

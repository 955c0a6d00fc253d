namespace SBKMIPBuiltInServer
{
	using System;

	using SBDumper;
	using SBStrUtils;
	using SBDateUtils;
	using SBUtils;

	using SBUniversalCertStorage;
	using SBKMIPOperations;
	using SBKMIPServer;
	using SBKMIPAttributes;
	using SBStringList;
	using SBLists;
	using SBX509;
	using SBKMIPCommon;
	using SBPublicKeyCrypto;
	using SBSymmetricCrypto;
	using SBKMIPUtils;
	using SBCustomCrypto;

	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Validates and merges the search attributes first, so a bad combination fails with status
		/// 7 before the DoBeforeList hook or any storage search runs. After listing, paging and the
		/// DoAfterList hook, exactly one of Locate, FailureResponse or BaseFailureResponse is sent
		/// from the inner try.
		/// </summary>
		protected internal override void DoLocate(TElKMIPLocateRequest RequestOperation, ref int OperationStatus)
		{
			int Index = 0;
			int J = 0;
			string ErrorMessage = "";
			// These three arrays hold storage indexes returned by GetObjectList for storage kinds
			// 0, 1 and 2 respectively, and the same kind number is passed back to
			// GetStringAttributeValue when reading each identifier.
			int[] CertsList = null;
			int[] K_Pub_Priv = null;
			int[] Others = null;
			TElKMIPObjectTypeAttribute ObjectTypeAttr;
			short ObjectType = 0;
			short bStorageStatus;
			bool bOnlyMembers;
			TElStringList IDList;
			bool DoNext;
			ArrayList SearchParams;
			TElKMIPSearchParam SearchParam;
			int AllCertsCount;

			// Logging is done only when a dumper exists and its level is not ddlNone; it does not
			// affect the search.
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Execution of the request to search for one or more Managed Objects, depending on the attributes specified in the request");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate",
					"Maximum Items: " + SBStrUtils.__Global.IntToStr(RequestOperation.MaximumItems));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate",
					"Offset Items: " + SBStrUtils.__Global.IntToStr(RequestOperation.OffsetItems));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate",
					"Storage Status Mask: " + SBStrUtils.__Global.IntToStr(RequestOperation.StorageStatusMask));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate",
					"Object Group Member: " + SBStrUtils.__Global.IntToStr(RequestOperation.ObjectGroupMember));
				if (RequestOperation.Attributes.Count > 0)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
						"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Attributes:");
					for (Index = 0; Index <= RequestOperation.Attributes.Count - 1; Index++)
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
							"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", RequestOperation.Attributes[Index]);
					}
				}
				else
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
						"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Attributes: empty");
				}
			}

			OperationStatus = 0;
			ErrorMessage = "";
			// AllCertsCount ends up as the number of matches before offset and maximum trimming,
			// and that is the figure handed to Locate.
			AllCertsCount = 0;

			// Only the first "Object Type" attribute is used to pick the lists to search; without
			// one, ObjectType stays 0 and the default branch below searches all three storage
			// kinds.
			ObjectTypeAttr = RequestOperation.Attributes.GetItemByName("Object Type", 0) as TElKMIPObjectTypeAttribute;
			if (ObjectTypeAttr != null)
			{
				ObjectType = SBKMIPUtils.TElKMIPUtils.GetObjectType(ObjectTypeAttr.Value);
			}
			else
			{
				ObjectType = 0;
			}
			// Collapses the two mask bits into one code: bits 1 and 2 both set give 0, only bit 2
			// gives 2, anything else gives 1. For example, mask 3 gives 0, mask 2 gives 2, and
			// mask 1 or 0 both give 1.
			if ((RequestOperation.StorageStatusMask & 1) != 0 && (RequestOperation.StorageStatusMask & 2) != 0)
			{
				bStorageStatus = 0;
			}
			else if ((RequestOperation.StorageStatusMask & 2) != 0)
			{
				bStorageStatus = 2;
			}
			else
			{
				bStorageStatus = 1;
			}
			// Only an ObjectGroupMember value of exactly 1 restricts the search to members.
			bOnlyMembers = RequestOperation.ObjectGroupMember == 1;
			SearchParams = new ArrayList();
			try
			{
				// The loops below are do-while loops with an exclusive bound: the if skips empty
				// lists, and the bound is bumped by one so the loop stops at Count. With 3
				// attributes, LastAttribute goes from 2 to 3 and Index runs 0, 1, 2.
				int LastAttribute = RequestOperation.Attributes.Count - 1;
				Index = 0;
				if (Index <= LastAttribute)
				{
					LastAttribute++;
					do
					{
						// DoNext is reused here to mean that this attribute's name already has a
						// search parameter, so no new one is created for it.
						DoNext = false;
						int LastParam = SearchParams.Count - 1;
						J = 0;
						if (J <= LastParam)
						{
							LastParam++;
							do
							{
								SearchParam = SearchParams[J] as TElKMIPSearchParam;
								if (SBStrUtils.__Global.StringEquals(RequestOperation.Attributes[Index].Name, SearchParam.Name))
								{
									DoNext = true;
									switch (SearchParam.DataType)
									{
										// A repeated name is allowed only for integer (1) and
										// date-time (2) parameters, and at most twice; a repeat of
										// a string, boolean or byte parameter, or a third
										// occurrence of any name, fails with status 7.
										case 0:
										case 3:
										case 4:
											OperationStatus = FailureResponse(RequestOperation.Operation, 7,
												"Incorrect attributes for search", RequestOperation.UniqueID, null);
											return;
										default:
											if (SearchParam.Count == 2)
											{
												OperationStatus = FailureResponse(RequestOperation.Operation, 7,
													"Incorrect attributes for search", RequestOperation.UniqueID, null);
												return;
											}
											break;
									}

									// The second value widens the single point into a range: if it
									// is below the stored minimum it becomes the minimum,
									// otherwise the maximum. First value 10 gives min=max=10; a
									// second value of 5 gives min 5, max 10; a second value of 20
									// gives min 10, max 20.
									if (SearchParam.DataType == 1)
									{
										if (SearchParam.MinIntValue > ((TElKMIPIntegerAttribute)RequestOperation.Attributes[Index]).Value)
											SearchParam.MinIntValue = ((TElKMIPIntegerAttribute)RequestOperation.Attributes[Index]).Value;
										else
											SearchParam.MaxIntValue = ((TElKMIPIntegerAttribute)RequestOperation.Attributes[Index]).Value;
									}
									else
									{
										// This follows the same pattern as the integer branch,
										// with DateTimeAfter deciding whether the new value
										// replaces the minimum or becomes the maximum.
										if (SBDateUtils.__Global.DateTimeAfter(SearchParam.MinDateTimeValue, ((TElKMIPDateTimeAttribute)RequestOperation.Attributes[Index]).Value))
											SearchParam.MinDateTimeValue = ((TElKMIPDateTimeAttribute)RequestOperation.Attributes[Index]).Value;
										else
											SearchParam.MaxDateTimeValue = ((TElKMIPDateTimeAttribute)RequestOperation.Attributes[Index]).Value;
									}
									// A Count of 2 marks the parameter as a full range, which the
									// check above then uses to reject a third occurrence.
									SearchParam.Count++;
								}
								J++;
							} while (!(J == LastParam));
						}

						// The first occurrence of a name creates a parameter whose DataType code
						// is chosen by the attribute's class: string 0, integer 1, date-time 2,
						// boolean 3, anything else 4.
						if (!DoNext)
						{
							J = SearchParams.Add(new TElKMIPSearchParam());
							SearchParam = SearchParams[J] as TElKMIPSearchParam;
							SearchParam.Name = RequestOperation.Attributes[Index].Name;
							SearchParam.Count = 1;
							SearchParam.Multiple = RequestOperation.Attributes[Index].Multiple;
							if (RequestOperation.Attributes[Index] is TElKMIPStringAttribute)
							{
								SearchParam.DataType = 0;
								SearchParam.StringValue = ((TElKMIPStringAttribute)RequestOperation.Attributes[Index]).Value;
							}
							else if (RequestOperation.Attributes[Index] is TElKMIPIntegerAttribute)
							{
								SearchParam.DataType = 1;
								SearchParam.MinIntValue = ((TElKMIPIntegerAttribute)RequestOperation.Attributes[Index]).Value;
								// Minimum and maximum start equal, so a lone integer or date-time
								// value forms a one-point range until a second value widens it.
								SearchParam.MaxIntValue = SearchParam.MinIntValue;
							}
							else if (RequestOperation.Attributes[Index] is TElKMIPDateTimeAttribute)
							{
								SearchParam.DataType = 2;
								SearchParam.MinDateTimeValue = ((TElKMIPDateTimeAttribute)RequestOperation.Attributes[Index]).Value;
								SearchParam.MaxDateTimeValue = SearchParam.MinDateTimeValue;
							}
							else if (RequestOperation.Attributes[Index] is TElKMIPBooleanAttribute)
							{
								SearchParam.DataType = 3;
								SearchParam.BoolValue = ((TElKMIPBooleanAttribute)RequestOperation.Attributes[Index]).Value;
							}
							else
							{
								SearchParam.DataType = 4;
								// Attributes of any other class are compared as the raw bytes that
								// AttributeToByteArray produces.
								SearchParam.ByteValue = AttributeToByteArray(RequestOperation.Attributes[Index]);
							}
						}
						Index++;
					} while (!(Index == LastAttribute));
				}

				DoNext = false;
				// The hook receives the resolved type, status code and member flag; setting DoNext
				// to true rejects the request with status 12, and the finally block still frees
				// SearchParams.
				DoBeforeList(ObjectType, bStorageStatus, bOnlyMembers, ref DoNext);
				if (DoNext)
				{
					OperationStatus = FailureResponse(RequestOperation.Operation, 12,
						"Rejected by user", RequestOperation.UniqueID, null);
					return;
				}
				IDList = new TElStringList();
				try
				{
					try
					{
						// Object type 1 searches only storage kind 0, types 2 to 4 only kind 1,
						// and any other value (including 0 when no type was given) searches all
						// three kinds; the unused arrays are set to length 0.
						switch (ObjectType)
						{
							case 1:
								GetObjectList(0, bStorageStatus, bOnlyMembers, SearchParams, ref CertsList);
								SBUtils.__Global.SetLength(ref K_Pub_Priv, 0);
								SBUtils.__Global.SetLength(ref Others, 0);
								break;
							case 2:
							case 3:
							case 4:
								GetObjectList(1, bStorageStatus, bOnlyMembers, SearchParams, ref K_Pub_Priv);
								SBUtils.__Global.SetLength(ref CertsList, 0);
								SBUtils.__Global.SetLength(ref Others, 0);
								break;
							default:
								GetObjectList(1, bStorageStatus, bOnlyMembers, SearchParams, ref K_Pub_Priv);
								GetObjectList(0, bStorageStatus, bOnlyMembers, SearchParams, ref CertsList);
								GetObjectList(2, bStorageStatus, bOnlyMembers, SearchParams, ref Others);
								break;
						}

						// For example, 2 keys, 3 certificates and no other objects give 5,
						// whatever the later offset and maximum are.
						AllCertsCount = ((K_Pub_Priv != null) ? K_Pub_Priv.Length : 0) + ((CertsList != null) ? CertsList.Length : 0) + ((Others != null) ? Others.Length : 0);

						// Identifiers are collected in the order kind 1, then kind 0, then kind 2,
						// and the offset and maximum below apply to that combined order.
						if (K_Pub_Priv != null)
						{
							for (Index = 0; Index < K_Pub_Priv.Length; Index++)
							{
								IDList.Add(GetStringAttributeValue(1, K_Pub_Priv[Index], "Unique Identifier", 0));
							}
						}

						if (CertsList != null)
						{
							for (Index = 0; Index < CertsList.Length; Index++)
							{
								IDList.Add(GetStringAttributeValue(0, CertsList[Index], "Unique Identifier", 0));
							}
						}
						if (Others != null)
						{
							for (Index = 0; Index < Others.Length; Index++)
							{
								IDList.Add(GetStringAttributeValue(2, Others[Index], "Unique Identifier", 0));
							}
						}

						// Drops the first OffsetItems entries and stops early once the list is
						// empty; an offset of 0 or less skips the loop. For example, 5 identifiers
						// with offset 2 leave 3.
						for (Index = 0; Index <= RequestOperation.OffsetItems - 1; Index++)
						{
							if (IDList.Count > 0)
							{
								IDList.RemoveAt(0);
							}
							else
							{
								break;
							}
						}

						// A MaximumItems of 0 or less means no limit; otherwise entries are
						// dropped from the end. For example, 3 remaining identifiers with a
						// maximum of 2 keep the first 2.
						if (RequestOperation.MaximumItems > 0)
						{
							while (IDList.Count > RequestOperation.MaximumItems)
							{
								IDList.RemoveAt(IDList.Count - 1);
							}
						}
					}
					catch (Exception E)
					{
						// A failure while listing or reading identifiers is turned into status 10
						// with its message, and DoAfterList still runs with whatever identifiers
						// were gathered.
						OperationStatus = 10;
						ErrorMessage = E.Message;
					}
					// DoAfterList can change the status. If it leaves or sets 0, Locate is sent
					// even after a caught exception; a non-zero status is sent with the saved
					// message when there is one, otherwise as a bare status.
					DoAfterList(ObjectType, bStorageStatus, bOnlyMembers, IDList, ref OperationStatus);
					if (OperationStatus == 0)
					{
						Locate(0, IDList, AllCertsCount, RequestOperation.UniqueID, null, null);
					}
					else if (!SBStrUtils.__Global.StringIsEmpty(ErrorMessage))
					{
						FailureResponse(RequestOperation.Operation, OperationStatus, ErrorMessage, RequestOperation.UniqueID, null);
					}
					else
					{
						BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
					}
				}
				finally
				{
					// The list is passed through an object-typed temporary because FreeAndNil
					// takes an object by reference.
					object TempObject = IDList;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					IDList = (TElStringList)TempObject;
				}
			}
			finally
			{
				// SearchParams is freed here on every exit from the outer try, including the early
				// returns for bad attributes and hook rejection.
				object TempObject = SearchParams;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				SearchParams = (ArrayList)TempObject;
			}
		}

		/// <summary>
		/// Checks each of three limits (usage mask, usage limits count and lease time) against the
		/// stored object. A limit that the object does not satisfy is echoed back with the
		/// requested value, and Check is sent with the result form 1 if any limit fails and form 0
		/// if none do.
		/// </summary>
		protected internal override void DoCheck(TElKMIPCheckRequest RequestOperation, ref int OperationStatus)
		{
			string UID;
			bool bArchived = false;
			short StorageType = 0;
			int Index1 = 0;
			int CryptoUsageMask, LeaseTime;
			long UsageLimit = 0;
			SBKMIPAttributes.TElKMIPAttribute AttrValue;
			int ValidCryptoUsageMask = 0;

			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck",
					"Execution of the request to check for the use of a Managed Object according to values specified in the request");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck",
					"UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck",
					"Usage Limits Count: " + SBStrUtils.__Global.IntToStr(RequestOperation.UsageLimitsCount));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck",
					"Cryptographic Usage Mask: " + SBStrUtils.__Global.IntToStr(RequestOperation.CryptographicUsageMask));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck",
					"Lease Time: " + SBStrUtils.__Global.IntToStr(RequestOperation.LeaseTime));
			}
			OperationStatus = 0;

			UID = RequestOperation.UniqueIdentifier;
			// An empty identifier is replaced by FIDPlaceholder only when FCanUseIDPlaceholder is
			// set; if it is still empty afterwards, the request fails with status 1.
			if (UID == "" && FCanUseIDPlaceholder)
				UID = FIDPlaceholder;
			if (UID == "")
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1,
					"UniqueIdentifier is empty",
					RequestOperation.UniqueID, null);
				return;
			}

			// FindObject returns the storage index, or -1 when nothing matches, and fills in
			// StorageType and bArchived; the index and the storage kind are then used together for
			// every attribute read.
			int ObjectID = FindObject(UID, ref StorageType, ref bArchived);
			if (ObjectID == -1)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, 
					"Object not found",
					RequestOperation.UniqueID, null);
				return;
			}

			// Archived objects are refused with status 13 before any attribute is read.
			if (bArchived)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 13,
					"Object is archived", RequestOperation.UniqueID, null);
				return;
			}

			// Only bits 1 through 524288 (the low 20 bits) are compared, and if any requested bit
			// is missing from the stored mask the whole requested mask is echoed back. Request 5
			// against stored 1 misses bit 4, so 5 is returned; request 5 against stored 7 leaves
			// 0. Any exception while reading the stored mask also counts as a failed mask.
			CryptoUsageMask = 0;
			if (RequestOperation.CryptographicUsageMask > 0)
			{
				try
				{
					ValidCryptoUsageMask = GetIntegerAttributeValue(StorageType, ObjectID, "Cryptographic Usage Mask", 0);
					if ((1 & RequestOperation.CryptographicUsageMask) != 0 && (1 & ValidCryptoUsageMask) == 0 ||
						 (2 & RequestOperation.CryptographicUsageMask) != 0 && (2 & ValidCryptoUsageMask) == 0 ||
						 (4 & RequestOperation.CryptographicUsageMask) != 0 && (4 & ValidCryptoUsageMask) == 0 ||
						 (8 & RequestOperation.CryptographicUsageMask) != 0 && (8 & ValidCryptoUsageMask) == 0 ||
						 (16 & RequestOperation.CryptographicUsageMask) != 0 && (16 & ValidCryptoUsageMask) == 0 ||
						 (32 & RequestOperation.CryptographicUsageMask) != 0 && (32 & ValidCryptoUsageMask) == 0 ||
						 (64 & RequestOperation.CryptographicUsageMask) != 0 && (64 & ValidCryptoUsageMask) == 0 ||
						 (128 & RequestOperation.CryptographicUsageMask) != 0 && (128 & ValidCryptoUsageMask) == 0 ||
						 (256 & RequestOperation.CryptographicUsageMask) != 0 && (256 & ValidCryptoUsageMask) == 0 ||
						 (512 & RequestOperation.CryptographicUsageMask) != 0 && (512 & ValidCryptoUsageMask) == 0 ||
						 (1024 & RequestOperation.CryptographicUsageMask) != 0 && (1024 & ValidCryptoUsageMask) == 0 ||
						 (2048 & RequestOperation.CryptographicUsageMask) != 0 && (2048 & ValidCryptoUsageMask) == 0 ||
						 (4096 & RequestOperation.CryptographicUsageMask) != 0 && (4096 & ValidCryptoUsageMask) == 0 ||
						 (8192 & RequestOperation.CryptographicUsageMask) != 0 && (8192 & ValidCryptoUsageMask) == 0 ||
						 (16384 & RequestOperation.CryptographicUsageMask) != 0 && (16384 & ValidCryptoUsageMask) == 0 ||
						 (32768 & RequestOperation.CryptographicUsageMask) != 0 && (32768 & ValidCryptoUsageMask) == 0 ||
						 (65536 & RequestOperation.CryptographicUsageMask) != 0 && (65536 & ValidCryptoUsageMask) == 0 ||
						 (131072 & RequestOperation.CryptographicUsageMask) != 0 && (131072 & ValidCryptoUsageMask) == 0 ||
						 (262144 & RequestOperation.CryptographicUsageMask) != 0 && (262144 & ValidCryptoUsageMask) == 0 ||
						 (524288 & RequestOperation.CryptographicUsageMask) != 0 && (524288 & ValidCryptoUsageMask) == 0)
						CryptoUsageMask = RequestOperation.CryptographicUsageMask;
				}
				catch (Exception)
				{
					CryptoUsageMask = RequestOperation.CryptographicUsageMask;
				}
			}

			// The requested count is echoed only when the object has a usage-limits attribute with
			// a positive ULTotal and a ULCount below the requested count. For example, ULCount 3
			// with a request of 5 returns 5.
			UsageLimit = 0;
			if (RequestOperation.UsageLimitsCount > 0)
			{
				AttrValue = GetKMIPAttribute(StorageType, ObjectID, "Usage Limits", 0);
				if (AttrValue != null && AttrValue is SBKMIPAttributes.TElKMIPUsageLimitsAttribute
					&& ((SBKMIPAttributes.TElKMIPUsageLimitsAttribute)AttrValue).ULTotal > 0 &&
					((SBKMIPAttributes.TElKMIPUsageLimitsAttribute)AttrValue).ULCount < RequestOperation.UsageLimitsCount)
				{
					UsageLimit = RequestOperation.UsageLimitsCount;
				}
			}

			// The requested lease is echoed when the stored lease is positive and shorter than
			// requested: stored 60 with a request of 120 returns 120. Unlike the mask check, an
			// exception while reading the stored lease counts as passing.
			LeaseTime = 0;
			if (RequestOperation.LeaseTime > 0)
			{
				try
				{
					Index1 = GetIntegerAttributeValue(StorageType, ObjectID, "Lease Time", 0);
					if (Index1 > 0 && Index1 < RequestOperation.LeaseTime)
						LeaseTime = RequestOperation.LeaseTime;
				}
				catch (Exception)
				{
					LeaseTime = 0;
				}
			}
			// The response carries the resolved UID, which may be the placeholder, rather than the
			// raw request field.
			if (CryptoUsageMask != 0 || LeaseTime != 0 || UsageLimit != 0)
			{
				Check(1, UID, CryptoUsageMask, UsageLimit, LeaseTime, RequestOperation.UniqueID, (TElKMIPMessageExtension)null, (byte[])null);
			}
			else
			{
				Check(0, UID, RequestOperation.UniqueID, (TElKMIPMessageExtension)null, (byte[])null);
			}

		}

		/// <summary>
		/// Resolves the identifier, reads the stored "Object Type" attribute and lets
		/// DoBeforeGetObject reject the request. For types 1 to 4 it converts the stored entry into
		/// a KMIP object in the requested key format, which DoAfterGetObject may veto; on success
		/// it clears Fresh and sends GetObject.
		/// </summary>
		protected internal override void DoGetObject(TElKMIPGetRequest RequestOperation, ref int OperationStatus)
		{
			string id;
			short ObjectType = 0;
			int ObjectID;
			int ObjType;
			SBKMIPCommon.TElKMIPObject kmipObj = null;

			bool bArchived = false;

			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoGetObject", 
					"Execution of the request to returns the Managed Object specified by its Unique Identifier");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoGetObject", 
					"UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoGetObject",
					"Key Format Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.KeyFormatType));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,
					"KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoGetObject",
					"Key Compression Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.KeyCompressionType));
			}
			OperationStatus = 0;

			id = RequestOperation.UniqueIdentifier;
			if (id == "" && FCanUseIDPlaceholder)
				id = FIDPlaceholder;
			if (id == "")
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1,
					"UniqueIdentifier is empty",
					RequestOperation.UniqueID, null);
				return;
			}

			// ObjectType here receives the storage kind from FindObject and is later used for
			// SetAttributeValue, while ObjType below holds the object's "Object Type" attribute
			// value.
			ObjectID = FindObject(id, ref ObjectType, ref bArchived);
			if (ObjectID == -1)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1,
					"Object not found",
					RequestOperation.UniqueID, null);
				return;
			}

			if (bArchived)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 13,
					"Object is archived", RequestOperation.UniqueID, null);
				return;
			}

			try
			{
				// If the attribute cannot be read, ObjType becomes 0, which reaches the default
				// case and fails with "Illegal object type" only after the DoBeforeGetObject hook
				// has run.
				ObjType = GetIntegerAttributeValue(ObjectType, ObjectID, "Object Type", 0);
			}
			catch (Exception)
			{
				ObjType = 0;
			}

			bool DoNext = false;
			// Setting DoNext to true in the hook rejects the request with status 12 before any
			// stored material is touched.
			DoBeforeGetObject(id, ref DoNext);
			if (DoNext)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12,
					"Rejected by user", RequestOperation.UniqueID, null);
				return;
			}

			try
			{
				// Types 1 to 4 build a KMIP object; types 5, 7, 8 and 9 fail with status 5, and
				// any other value fails with status 7.
				switch (ObjType)
				{
					case 1:
						TElX509Certificate Certificate;
						try
						{
							// The certificate filled by Clone is freed in the finally block
							// whatever the hook decides. An exception from the clone, the hook or
							// the conversion is reported with status 7 and the exception's
							// message.
							Certificate = new TElX509Certificate(null);
							try
							{
								FStorage[ObjectID].Clone(Certificate, true);

								// A non-zero status from DoAfterGetObject sends a failure here,
								// and the method returns after the switch without the Fresh update
								// or GetObject below.
								DoAfterGetObject(id, SBKMIPUtils.TElKMIPUtils.GetObjectType(ObjType), null, Certificate, ref OperationStatus);

								if (OperationStatus == 0)
								{
									kmipObj = SBKMIPUtils.TElKMIPUtils.SetCertificate(Certificate, RequestOperation.KeyFormatType);
								}
								else
								{
									BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
								}
							}
							finally
							{
								object TempObject = Certificate;
								SBUtils.__Global.FreeAndNil(ref TempObject);
								Certificate = (TElX509Certificate)TempObject;
							}
						}
						catch (Exception E)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message,
								RequestOperation.UniqueID, null);
							return;
						}
						break;

					case 2:
						// The stored entry must be symmetric key material for type 2; otherwise
						// the request fails with status 10.
						if (!(FStorage[ObjectID] is TElSymmetricKeyMaterial))
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 10,
								"Object type does not match type of cryptographic object provided",
								RequestOperation.UniqueID, null);
							return;
						}
						try
						{
							// What Clone returns is what the hook and SetSymmetricKey receive, and
							// it is freed in the finally block after conversion or veto.
							TElKeyMaterial SymmetricKey = FStorage[ObjectID].Clone();
							try
							{
								DoAfterGetObject(id, SBKMIPUtils.TElKMIPUtils.GetObjectType(ObjType), SymmetricKey, null, ref OperationStatus);

								if (OperationStatus == 0)
								{
									kmipObj = SBKMIPUtils.TElKMIPUtils.SetSymmetricKey(SymmetricKey as TElSymmetricKeyMaterial, RequestOperation.KeyFormatType);
								}
								else
								{
									BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
								}
							}
							finally
							{
								object TempObject = SymmetricKey;
								SBUtils.__Global.FreeAndNil(ref TempObject);
								SymmetricKey = (TElKeyMaterial)TempObject;
							}
						}
						catch (Exception E)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message,
								RequestOperation.UniqueID, null);
							return;
						}
						break;

					case 4:
						// Type 4 needs public-key material whose SecretKey flag is set; type 3
						// below checks the PublicKey flag instead, and a mismatch fails with
						// status 10.
						if (!(FStorage[ObjectID] is TElPublicKeyMaterial && ((TElPublicKeyMaterial)FStorage[ObjectID]).SecretKey))
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 10,
								"Object type does not match type of cryptographic object provided",
								RequestOperation.UniqueID, null);
							return;
						}
						try
						{
							TElKeyMaterial PrivateKey = FStorage[ObjectID].Clone();
							try
							{
								DoAfterGetObject(id, SBKMIPUtils.TElKMIPUtils.GetObjectType(ObjType), PrivateKey, null, ref OperationStatus);

								if (OperationStatus == 0)
								{
									kmipObj = SBKMIPUtils.TElKMIPUtils.SetPrivateKey(PrivateKey as TElPublicKeyMaterial, RequestOperation.KeyFormatType);
								}
								else
								{
									BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
								}
							}
							finally
							{
								object TempObject = PrivateKey;
								SBUtils.__Global.FreeAndNil(ref TempObject);
								PrivateKey = (TElKeyMaterial)TempObject;
							}
						}
						catch (Exception E)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message,
								RequestOperation.UniqueID, null);
							return;
						}
						break;

					case 3:
						if (!(FStorage[ObjectID] is TElPublicKeyMaterial && ((TElPublicKeyMaterial)FStorage[ObjectID]).PublicKey))
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 10,
								"Object type does not match type of cryptographic object provided",
								RequestOperation.UniqueID, null);
							return;
						}
						try
						{
							TElKeyMaterial PublicKey = FStorage[ObjectID].Clone();
							try
							{
								DoAfterGetObject(id, SBKMIPUtils.TElKMIPUtils.GetObjectType(ObjType), PublicKey, null, ref OperationStatus);

								if (OperationStatus == 0)
								{
									kmipObj = SBKMIPUtils.TElKMIPUtils.SetPublicKey(PublicKey as TElPublicKeyMaterial, RequestOperation.KeyFormatType);
								}
								else
								{
									BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
								}
							}
							finally
							{
								object TempObject = PublicKey;
								SBUtils.__Global.FreeAndNil(ref TempObject);
								PublicKey = (TElKeyMaterial)TempObject;
							}
						}
						catch (Exception E)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message,
								RequestOperation.UniqueID, null);
							return;
						}
						break;

					// This type is recognised but not supported by this server.
					case 5:
						OperationStatus = FailureResponse(RequestOperation.Operation, 5,
							"Operation not supported",
							RequestOperation.UniqueID, null);
						return;

					case 7:
						OperationStatus = FailureResponse(RequestOperation.Operation, 5,
							"Operation not supported",
							RequestOperation.UniqueID, null);
						return;

					case 8:
						OperationStatus = FailureResponse(RequestOperation.Operation, 5,
							"Operation not supported",
							RequestOperation.UniqueID, null);
						return;

					case 9:
						OperationStatus = FailureResponse(RequestOperation.Operation, 5,
							"Operation not supported",
							RequestOperation.UniqueID, null);
						return;

					default:
						OperationStatus = FailureResponse(RequestOperation.Operation, 7,
							"Illegal object type",
							RequestOperation.UniqueID, null);
						return;
				}

				// A non-zero status at this point means a failure response has already been sent,
				// so Fresh and the stored entry stay unchanged.
				if (OperationStatus != 0)
					return;

				// set Fresh = false in all cases after retrieval
				SetAttributeValue(ObjectType, ObjectID, "Fresh", 0, SetBooleanValue(false));

				// The KMIP object is sent with the resolved id, which may be the placeholder, and
				// is freed in the finally block afterwards.
				GetObject(0, ObjType, id, kmipObj, RequestOperation.UniqueID, null, null);
				
			}
			finally
			{
				// kmipObj is still null when a hook vetoed the request or a branch returned before
				// conversion, so it is freed only when it was created.
				if (kmipObj != null)
				{
					object TempObject = kmipObj;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					kmipObj = (SBKMIPCommon.TElKMIPObject)TempObject;
				}
			}
		}
	}
}

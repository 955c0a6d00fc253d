/*
 * Handles four KMIP requests for the built-in server: Query, DiscoverVersions, Cancel and Poll.
 * Each handler first writes debug lines through the global dumper, but only when a dumper exists
 * and its level is not ddlNone. It then builds its reply. DoQuery fills reply arrays from fixed
 * code tables picked per requested query function and sends them in one Query call.
 * DoDiscoverVersions builds a version list from FResponseMessage.ProtocolVersion and sends it
 * through DiscoverVersions. Lists made for a reply are freed in finally blocks after the send, so
 * they last for that call only.
 */
using System;

using SBUtils;
using SBKMIPServer;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Turns each requested query function code into reply data, then sends one combined reply
		/// through Query, tagged with the request's UniqueID. If Query throws, the finally block
		/// still runs before the exception leaves this method.
		/// </summary>
		protected internal override void DoQuery(TElKMIPQueryRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPBuiltInServer s = this;
			int i;
			int[] aOperations = null;
			int[] aObjects = null;
			string vServerName, vVendorName;
			string[] aClientRegNameReply = null;
			TElKMIPExtensionInformationList vExtensionNamesReply;
			int[] aServerInformationReply = null;
			TElKMIPRNGParametersList vRNGParametersReply;
			TElKMIPProfileInformationList vProfileInformationReply;
			TElKMIPValidationInformationList vValidationInformationReply;
			TElKMIPCapabilityInformationList vCapabilityInformationReply;
			int[] aAttestationTypeReply = null;
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoQuery", "Execution of the request to interrogate the server to determine its capabilities and/or protocol mechanisms");
				// The loop stops one short of the last code, and the last code is added without a
				// separator. For codes 1, 2, 7 the text is "Query Functions: 1, 2, 7". The count
				// check keeps index Count-1 from being read on an empty request.
				if (RequestOperation.QueryFunctionCount > 0)
				{
					string s1 = "Query Functions: ";
					for (i = 0; i <= RequestOperation.QueryFunctionCount - 2; i++)
						s1 += SBStrUtils.__Global.IntToStr(RequestOperation[i]) + ", ";
					s1 += SBStrUtils.__Global.IntToStr(RequestOperation[RequestOperation.QueryFunctionCount - 1]);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
						"TElKMIPBuiltInServer", "DoQuery", s1);
				}
				else
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
						"TElKMIPBuiltInServer", "DoQuery", "Query Functions: empty");
			}
			
			// Every reply value is reset first. Arrays get length 0, strings are empty and lists
			// are null, so any section the request did not ask for is sent empty.
			OperationStatus = 0;
			SBUtils.__Global.SetLength(ref aOperations, 0);
			SBUtils.__Global.SetLength(ref aObjects, 0);
			vServerName = "";
			vVendorName = "";
			SBUtils.__Global.SetLength(ref aClientRegNameReply, 0);
			SBUtils.__Global.SetLength(ref aServerInformationReply, 0);
			SBUtils.__Global.SetLength(ref aAttestationTypeReply, 0);
			vExtensionNamesReply = null;
			vRNGParametersReply = null;
			vProfileInformationReply = null;
			vValidationInformationReply = null;
			vCapabilityInformationReply = null;
			try
			{
				// Codes are handled in request order. A code that appears twice rebuilds the same
				// array with the same contents, so duplicates add nothing.
				for (i = 0; i <= RequestOperation.QueryFunctionCount - 1; i++)
				{
					switch (RequestOperation[i])
					{
						case 1:
							// FReadOnly picks the 18-entry table. The 34-entry table holds all 18
							// of those codes plus 16 more. Each table is sent in the order written
							// here, not in numeric order.
							if (FReadOnly)
							{
								// Each SetLength must match the number of assignments after it. An
								// index past the length would throw inside the try block, and no
								// reply would be sent.
								SBUtils.__Global.SetLength(ref aOperations, 18);
								aOperations[0] = 8;
								aOperations[1] = 9;
								aOperations[2] = 10;
								aOperations[3] = 11;
								aOperations[4] = 12;
								aOperations[5] = 16;
								aOperations[6] = 24;
								aOperations[7] = 30;
								aOperations[8] = 23;
								aOperations[9] = 31;
								aOperations[10] = 32;
								aOperations[11] = 33;
								aOperations[12] = 34;
								aOperations[13] = 35;
								aOperations[14] = 36;
								aOperations[15] = 37;
								aOperations[16] = 38;
								aOperations[17] = 39;
							}
							else
							{
								// Same rule: 34 slots for indexes 0 through 33.
								SBUtils.__Global.SetLength(ref aOperations, 34);
								aOperations[0] = 1;
								aOperations[1] = 2;
								aOperations[2] = 3;
								aOperations[3] = 4;
								aOperations[4] = 29;
								aOperations[5] = 5;
								aOperations[6] = 6;
								aOperations[7] = 7;
								aOperations[8] = 8;
								aOperations[9] = 9;
								aOperations[10] = 10;
								aOperations[11] = 11;
								aOperations[12] = 12;
								aOperations[13] = 13;
								aOperations[14] = 14;
								aOperations[15] = 15;
								aOperations[16] = 16;
								aOperations[17] = 18;
								aOperations[18] = 19;
								aOperations[19] = 20;
								aOperations[20] = 21;
								aOperations[21] = 22;
								aOperations[22] = 24;
								aOperations[23] = 30;
								aOperations[24] = 23;
								aOperations[25] = 31;
								aOperations[26] = 32;
								aOperations[27] = 33;
								aOperations[28] = 34;
								aOperations[29] = 35;
								aOperations[30] = 36;
								aOperations[31] = 37;
								aOperations[32] = 38;
								aOperations[33] = 39;
							}
							break;
						case 2:
							// Four object type codes are reported, whatever FReadOnly is set to.
							SBUtils.__Global.SetLength(ref aObjects, 4);
							aObjects[0] = 1;
							aObjects[1] = 2;
							aObjects[2] = 3;
							aObjects[3] = 4;
							break;
						// Codes 3 to 6 and 8 to 12, and any code not listed, change no reply
						// value. Their sections keep the empty values set above.
						case 3:
							break;
						case 4:
							break;
						case 5:
							break;
						case 6:
							break;
						case 7:
							// Three codes are reported for this query function.
							SBUtils.__Global.SetLength(ref aServerInformationReply, 3);
							aServerInformationReply[0] = 1;
							aServerInformationReply[1] = 2;
							aServerInformationReply[2] = 3;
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
				// All reply values go to Query, including the empty ones. The server name and
				// vendor name are always empty strings here, and the list arguments stay null
				// because nothing in this method creates them.
				s.Query(0, aOperations, aObjects, vServerName, vVendorName, aClientRegNameReply, vExtensionNamesReply, aServerInformationReply, vRNGParametersReply, vProfileInformationReply,
					vValidationInformationReply, vCapabilityInformationReply, aAttestationTypeReply, RequestOperation.UniqueID, null, null);
			}
			finally
			{
				// FreeAndNil takes a ref object, so a reference of the list's own type cannot be
				// passed directly. Each list is copied to o, freed, and then the result is cast
				// back. A null cast succeeds, so the variable ends up null.
				object o;
				if (vExtensionNamesReply != null)
				{
					o = vExtensionNamesReply;
					SBUtils.__Global.FreeAndNil(ref o);
					vExtensionNamesReply = (TElKMIPExtensionInformationList)o;
				}

				if (vRNGParametersReply != null)
				{
					o = vRNGParametersReply;
					SBUtils.__Global.FreeAndNil(ref o);
					vRNGParametersReply = (TElKMIPRNGParametersList)o;
				}

				if (vProfileInformationReply != null)
				{
					o = vProfileInformationReply;
					SBUtils.__Global.FreeAndNil(ref o);
					vProfileInformationReply = (TElKMIPProfileInformationList)o;
				}

				if (vValidationInformationReply != null)
				{
					o = vValidationInformationReply;
					SBUtils.__Global.FreeAndNil(ref o);
					vValidationInformationReply = (TElKMIPValidationInformationList)o;
				}

				if (vCapabilityInformationReply != null)
				{
					o = vCapabilityInformationReply;
					SBUtils.__Global.FreeAndNil(ref o);
					vCapabilityInformationReply = (TElKMIPCapabilityInformationList)o;
				}
			}
		}

		/// <summary>
		/// Replies with the protocol versions the server and client share. The server supports
		/// exactly one version, the one in FResponseMessage.ProtocolVersion.
		/// </summary>
		protected internal override void DoDiscoverVersions(TElKMIPDiscoverVersionsRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPBuiltInServer s = this;
			int i, j;
			TElKMIPProtocolVersionList vProtocolVersionReply;
			object tmp;
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoDiscoverVersions", "Execution of the request to determine a list of protocol versions that is supported by the server");
				// Each requested version is logged on its own line as Major.Minor, for example
				// "1.2".
				if (RequestOperation.ProtocolVersions.Count > 0)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
						"TElKMIPBuiltInServer", "DoDiscoverVersions", "Protocol Versions:");
					for (i = 0; i <= RequestOperation.ProtocolVersions.Count - 1; i++)
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
							"TElKMIPBuiltInServer", "DoDiscoverVersions", SBStrUtils.__Global.IntToStr(RequestOperation.ProtocolVersions[i].Major) + "." +
							SBStrUtils.__Global.IntToStr(RequestOperation.ProtocolVersions[i].Minor));
				}
				else
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
						"TElKMIPBuiltInServer", "DoDiscoverVersions", "Protocol Versions: empty");
			}
			
			OperationStatus = 0;
			// The list is created before the try block, so the finally block always has an object
			// to free.
			vProtocolVersionReply = new TElKMIPProtocolVersionList();
			try
			{
				if (RequestOperation.ProtocolVersions.Count > 0)
				{
					// A requested version matches only when both Major and Minor equal the
					// server's. For example, if the client sends 1.0, 2.0, 1.0 and the server uses
					// 1.0, the reply holds 1.0 twice. If no entry matches, the reply list is
					// empty.
					for (i = 0; i <= RequestOperation.ProtocolVersions.Count - 1; i++)
					{
						if ((RequestOperation.ProtocolVersions[i].Major == FResponseMessage.ProtocolVersion.Major)
							&& (RequestOperation.ProtocolVersions[i].Minor == FResponseMessage.ProtocolVersion.Minor))
						{
							j = vProtocolVersionReply.Add();
							vProtocolVersionReply[j].Major = FResponseMessage.ProtocolVersion.Major;
							vProtocolVersionReply[j].Minor = FResponseMessage.ProtocolVersion.Minor;
						}
					}
				}
				else
				{
					// An empty request means the client wants every supported version, so the
					// server's single version is added.
					j = vProtocolVersionReply.Add();
					vProtocolVersionReply[j].Major = FResponseMessage.ProtocolVersion.Major;
					vProtocolVersionReply[j].Minor = FResponseMessage.ProtocolVersion.Minor;
				}
				// The reply list is sent before the finally block frees it.
				s.DiscoverVersions(0, vProtocolVersionReply, RequestOperation.UniqueID, null, null);
			}
			finally
			{
				// The same object round trip as in DoQuery leaves vProtocolVersionReply null after
				// it is freed.
				tmp = vProtocolVersionReply;
				SBUtils.__Global.FreeAndNil(ref tmp);
				vProtocolVersionReply = (TElKMIPProtocolVersionList)tmp;
			}
		}

		/// <summary>
		/// Logs the asynchronous correlation value, then refuses the cancel request.
		/// </summary>
		protected internal override void DoCancel(TElKMIPCancelRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPBuiltInServer s = this;
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoCancel", "Execution of the request to cancel an outstanding asynchronous operation");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoCancel", "Asynchronous Correlation Value:");
				// A null correlation value is logged with length 0, so the cast to Array only runs
				// on a non-null value.
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer",
					"DoCancel", RequestOperation.AsyncCorrelationValue, 0, (RequestOperation.AsyncCorrelationValue != null)
					? ((Array)RequestOperation.AsyncCorrelationValue).Length : 0);
			}
			
			// Every cancel request gets the status returned by FailureResponse, with reason code
			// 5. The correlation value is never looked up.
			OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", null, null); // < it's a stub
		}

		/// <summary>
		/// Logs the asynchronous correlation value, then refuses the poll request the same way
		/// DoCancel does.
		/// </summary>
		protected internal override void DoPoll(TElKMIPPollRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPBuiltInServer s = this;
			
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoPoll", "Execution of the request to poll the server in order to obtain the status of an outstanding asynchronous operation");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer",
					"TElKMIPBuiltInServer", "DoPoll", "Asynchronous Correlation Value:");
				// The length is 0 when the value is null, matching the guard in DoCancel.
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "KMIPServer",
					"SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoPoll", RequestOperation.AsyncCorrelationValue, 0, (RequestOperation.AsyncCorrelationValue != null)
					? ((Array)RequestOperation.AsyncCorrelationValue).Length : 0);
			}
			
			// The status comes from FailureResponse with reason code 5. No operation state is
			// checked.
			OperationStatus = FailureResponse(RequestOperation.Operation, 5, "Operation not supported", null, null); // < it's a stub
		}
	}
}

/*
 * Wraps one incoming request tree and turns it into a list of single-server requests. BeginProcess
 * checks the root node name. A state collection yields one request per contained state, while a
 * single state of type "standard" yields one request. Each request joins the list only after its
 * own BeginProcess succeeds and is freed on failure. Parameters, SigningCertInfo and
 * RequestedCertificates reflect the first request, with fallbacks when the list is empty. The
 * object owns the root node, the list and its requests, and frees them all in Destroy.
 */
using System;
using System.Collections;
using SBDC; using TSBDCOperation = Messaging.TSBDCOperation; using TSBDCRequestedCertificatesOption = Messaging.TSBDCRequestedCertificatesOption;
using SBDCEnc;
using SBDCPKIConstants;
using SBDCServer;
using SBDumper;
using SBRDN;
using SBStrUtils;
using SBStreams;
using SBUtils;
using SBBufferUtils;
using SBConstants;
using SBBaseClasses;
using SBX509;
using SBDateUtils;
using SBLists;
using SBPublicKeyCrypto;
using SBStringList;
using SBTSPClient;

namespace SBDCServer
{
	public class TElDCServerRequest : TSBDisposableBase
	{
		protected internal TElDCNode FReqRoot;
		
		protected internal SBLists.ArrayList FRequests;
		
		/// <summary>
		/// Returned by Parameters and SigningCertInfo when there are no requests.
		/// </summary>
		protected internal TElRelativeDistinguishedName FDummyParams;
		
		protected internal TElDCStandardServer FOwner;
		
		/// <summary>
		/// Returns null if the stored item is not a TElDCSingleServerRequest; an out-of-range index
		/// is left to the list to handle.
		/// </summary>
		protected internal TElDCSingleServerRequest GetRequest(int Index)
		{
			TElDCSingleServerRequest Result;
			Result = (FRequests[Index]) as TElDCSingleServerRequest;
			return Result;
		}

		protected internal int GetRequestCount()
		{
			int Result;
			Result = FRequests.Count;
			return Result;
		}

		protected internal TElRelativeDistinguishedName GetParameters()
		{
			TElRelativeDistinguishedName Result;
			if (FRequests.Count > 0)
			{
				Result = (((FRequests[0]) as TElDCSingleServerRequest)).Parameters;
			}
			else
			{
				Result = FDummyParams;
			}
			return Result;
		}

		protected internal TElRelativeDistinguishedName GetSigningCertInfo()
		{
			TElRelativeDistinguishedName Result;
			if (FRequests.Count > 0)
			{
				Result = (((FRequests[0]) as TElDCSingleServerRequest)).SigningCertInfo;
			}
			else
			{
				Result = FDummyParams;
			}
			return Result;
		}

		protected internal TSBDCRequestedCertificatesOption GetRequestedCertificates()
		{
			TSBDCRequestedCertificatesOption Result;
			if (FRequests.Count > 0)
			{
				Result = (((FRequests[0]) as TElDCSingleServerRequest)).RequestedCertificates;
			}
			else
			{
				Result = TSBDCRequestedCertificatesOption.rcoNone;
			}
			return Result;
		}

		protected internal void BeginProcessState(TElDCNode Root)
		{
			var _self = this;
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Root != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessState", "Root Name: " + Root.Name);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessState", "Root Value: " + Root.Value);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessState", "Root NodeCount: " + SBStrUtils.__Global.IntToStr(Root.NodeCount));
			}
			// Name and type are compared case-insensitively by lowercasing both sides.
			if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Root.Name), "secureblackboxasyncstate") != 0)
			{
				throw new EElDCServerError("Unsupported state type");
			}
			string Tp = Root.ReadString("Type", "", false);
			if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Tp), SBStrUtils.__Global.LowerCase("standard")) != 0)
			{
				throw new EElDCServerError("Unsupported state type");
			}
			// The request is added only after BeginProcess succeeds; on any exception it is freed
			// and the exception rethrown, so the list never holds a half-initialized entry.
			TElDCSingleServerRequest rq = new TElDCSingleServerRequest(FOwner);
			try
			{
				rq.BeginProcess(Root);
				FRequests.Add(rq);
			}
			catch (System.Exception)
			{
				Object tmpRequest = rq;
				SBUtils.__Global.FreeAndNil(ref tmpRequest);
				rq = (TElDCSingleServerRequest) tmpRequest;
				throw;
			}
		}

		protected internal void BeginProcessStates(TElDCNode Root) 
		{
			int I;
			var _self = this;
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Root != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessStates", "Root Name: " + Root.Name);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessStates", "Root Value: " + Root.Value);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessStates", "Root NodeCount: " + SBStrUtils.__Global.IntToStr(Root.NodeCount));
			}
			if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Root.Name), "secureblackboxasyncstatecollection") != 0)
			{
				throw new EElDCServerError("Unsupported state type");
			}
			// Temporary container for the parsed states; freed in the finally block whether or not
			// processing succeeds.
			TElDCAsyncStateCollection sts = new TElDCAsyncStateCollection(true);
			try
			{
				sts.LoadFromNode(Root);
				// States are processed in order; a failure frees only that request and rethrows,
				// leaving requests already added in the list.
				for (I = 0; I <= sts.Count - 1; I++)
				{
					TElDCSingleServerRequest rq = new TElDCSingleServerRequest(FOwner);
					try
					{
						rq.BeginProcess(sts[I], true);
						FRequests.Add(rq);
					}
					catch (System.Exception)
					{
						Object tmpRequest = rq;
						SBUtils.__Global.FreeAndNil(ref tmpRequest);
						rq = (TElDCSingleServerRequest) tmpRequest;
						throw;
					}
				}
			}
			finally
			{
				Object tmpStates = sts;
				SBUtils.__Global.FreeAndNil(ref tmpStates);
				sts = (TElDCAsyncStateCollection) tmpStates;
			}
		}
		
		/// <summary>
		/// ReqRoot becomes owned by this object and is freed in Destroy; a null root is rejected.
		/// </summary>
		public TElDCServerRequest(TElDCStandardServer Owner, TElDCNode ReqRoot) 
		{
			FRequests = new SBLists.ArrayList();
			if (ReqRoot == null)
			{
				throw new EElDCServerError("Invalid request");
			}
			FReqRoot = ReqRoot;
			FDummyParams = new TElRelativeDistinguishedName();
			FOwner = Owner;
		}
		
		public override void Destroy()
		{
			var _self = this;
			// Requests are freed through Clear before the list itself is released.
			_self.Clear();
			Object tmpRef = FRequests;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			FRequests = (SBLists.ArrayList) tmpRef;
			tmpRef = FDummyParams;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			FDummyParams = (TElRelativeDistinguishedName) tmpRef;
			tmpRef = FReqRoot;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			FReqRoot = (TElDCNode) tmpRef;
			base.Destroy();
		}

		/// <summary>
		/// Dispatches on the root name. A single state whose Type is not "standard" adds no request
		/// and leaves RequestCount at 0, whereas an unknown root name throws.
		/// </summary>
		public void BeginProcess()
		{
			var _self = this;
			if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(FReqRoot.Name), "secureblackboxasyncstatecollection") == 0)
			{
				_self.BeginProcessStates(FReqRoot);
			}
			else if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(FReqRoot.Name), "secureblackboxasyncstate") == 0)
			{
				string Tp = FReqRoot.ReadString("Type", "", false);
				if (SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Tp), SBStrUtils.__Global.LowerCase("standard")) == 0)
				{
					_self.BeginProcessState(FReqRoot);
				}
			}
			else
			{
				throw new EElDCServerError("Unsupported state type");
			}
		}
		
		/// <summary>
		/// Frees every request object, then empties the list.
		/// </summary>
		public void Clear()
		{
			int I;
			for (I = 0; I <= FRequests.Count - 1; I++)
			{
				(((FRequests[I]) as TElDCSingleServerRequest)).Free();
			}
			FRequests.Clear();
		}

		[System.Runtime.CompilerServices.IndexerName("Requests")]
		public TElDCSingleServerRequest this[int Index] {
			get { return GetRequest(Index); }
		}
		
		public int RequestCount
		{
			get { return GetRequestCount(); }
		}
		
		public TElRelativeDistinguishedName Parameters
		{
			get { return GetParameters(); }
		}
		
		public TElRelativeDistinguishedName SigningCertInfo
		{
			get { return GetSigningCertInfo(); }
		}
		
		public TSBDCRequestedCertificatesOption RequestedCertificates
		{
			get { return GetRequestedCertificates(); }
		}
	}
}

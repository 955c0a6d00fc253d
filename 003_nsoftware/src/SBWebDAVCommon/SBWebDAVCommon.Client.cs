// Written from the callers (issue 21): the parts of the WebDAV common unit TElHTTPSWebDAVClient names. The unit's
// own file is absent; SBWebDAVCommon.pas.cs holds only its enums.
using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBXMLCore;

namespace SBWebDAVCommon
{
	public class __Global
	{
		// The unit's error table is absent, so there is nothing to register.
		public static void RegisterErrors()
		{
		}

		// RFC 4918 10.2: the Depth header value.
		public static string DepthToStr(TSBWebDAVDepth Depth)
		{
			switch (Depth)
			{
				case TSBWebDAVDepth.wddZero: return "0";
				case TSBWebDAVDepth.wddOne: return "1";
				default: return "infinity";
			}
		}
	}

	// The unit's error base; EElWebDAVClientError (SB.WebDAV.Common.cs) forwards each of these unchanged.
	public class EElWebDAVError : ESecureBlackboxError
	{
		public EElWebDAVError(string AMessage) : base(AMessage) { }
		public EElWebDAVError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElWebDAVError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElWebDAVError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	public class TElWebDAVLock : TSBDisposableBase
	{
		// RFC 4918 10.7: a lock timeout in seconds; none (0 or less) asks for "Infinite".
		public static string TimeoutToString(int Timeout)
		{
			if (Timeout <= 0)
				return "Infinite";
			return "Second-" + Timeout.ToString();
		}
	}

	public class TElWebDAVPropertyInfo : TSBDisposableBase
	{
		public string NS = "";
		public string Name = "";
		public string Value = "";
		public string Status = "";
	}

	public class TElWebDAVPropertyInfoList : TSBDisposableBase
	{
		protected internal List<TElWebDAVPropertyInfo> FList = new List<TElWebDAVPropertyInfo>();

		public int Count
		{
			get { return FList.Count; }
		}

		public TElWebDAVPropertyInfo this[int Index]
		{
			get { return FList[Index]; }
		}

		public TElWebDAVPropertyInfo Add(string NS, string Name, string Value = "")
		{
			TElWebDAVPropertyInfo Info = new TElWebDAVPropertyInfo();
			Info.NS = NS;
			Info.Name = Name;
			Info.Value = Value;
			FList.Add(Info);
			return Info;
		}
	}

	// Gives every namespace a prefix for the request bodies; with the flag, DAV: is known from the start.
	public class TElWebDAVNamespacePrefixMap : TSBDisposableBase
	{
		protected internal List<string> FNamespaces = new List<string>();

		public TElWebDAVNamespacePrefixMap(bool AddDAV)
		{
			if (AddDAV)
				AddNS("DAV:");
		}

		public void AddNS(string NS)
		{
			if (!FNamespaces.Contains(NS))
				FNamespaces.Add(NS);
		}

		public string GetPrefix(string NS)
		{
			AddNS(NS);
			return "ns" + FNamespaces.IndexOf(NS).ToString();
		}
	}
}

// Written from the callers: the parts of the WebDAV common unit TElHTTPSWebDAVClient names. The unit's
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

		// A path without its trailing slash ("/" itself stays), so "/docs/" and "/docs" name one resource.
		public static string URLRemoveSlash(string URL)
		{
			if (URL != null && URL.Length > 1 && URL[URL.Length - 1] == '/')
				return URL.Substring(0, URL.Length - 1);
			return URL;
		}

		// The Depth header's value read back ("0", "1"; anything else is infinity), as the WebDAV server core reads it.
		public static TSBWebDAVDepth StrToDepth(string S)
		{
			switch ((S ?? "").Trim())
			{
				case "0": return TSBWebDAVDepth.wddZero;
				case "1": return TSBWebDAVDepth.wddOne;
				default: return TSBWebDAVDepth.wddInfinity;
			}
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

	// A lock as RFC 4918 14.1 describes it (activelock): token, scope, depth, owner (kept as XML), timeout in seconds
	// (0 = infinite) and the lock root.
	public class TElWebDAVLock : TSBDisposableBase
	{
		public string Token = "";
		public string Owner = "";
		public string URL = "";
		public TSBWebDAVLockScope Scope = TSBWebDAVLockScope.wlsExclusive;
		public TSBWebDAVDepth Depth = TSBWebDAVDepth.wddZero;
		public int Timeout = 0;

		static string Escape(string S)
		{
			return System.Security.SecurityElement.Escape(S);
		}

		// The WebDAV server core's lock checks: the lock covers URL (its root, or below it with depth infinity), and two
		// locks cannot both be held (an exclusive one with any other).
		public bool LocksURL(string URL)
		{
			return URL == this.URL || (Depth == TSBWebDAVDepth.wddInfinity && URL.StartsWith(this.URL.TrimEnd('/') + "/"));
		}

		public bool ConflictsWith(TElWebDAVLock Other)
		{
			return Scope == TSBWebDAVLockScope.wlsExclusive || Other.Scope == TSBWebDAVLockScope.wlsExclusive;
		}

		// The activelock element as one line of XML. WriteNamespace declares DAV: (on Prefix, or as the default
		// namespace), WriteRoot adds the lockroot; without AllowHashSignInURL a '#' in the root URL is escaped.
		public string ToXML(bool WriteNamespace, string Prefix, bool WriteRoot, bool AllowHashSignInURL)
		{
			string p = string.IsNullOrEmpty(Prefix) ? "" : Prefix + ":";
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append('<').Append(p).Append("activelock");
			if (WriteNamespace)
				sb.Append(" xmlns").Append(p.Length > 0 ? ":" + Prefix : "").Append("=\"DAV:\"");
			sb.Append('>');
			sb.Append('<').Append(p).Append("lockscope><").Append(p).Append(Scope == TSBWebDAVLockScope.wlsShared ? "shared" : "exclusive").Append("/></").Append(p).Append("lockscope>");
			sb.Append('<').Append(p).Append("locktype><").Append(p).Append("write/></").Append(p).Append("locktype>");
			sb.Append('<').Append(p).Append("depth>").Append(__Global.DepthToStr(Depth)).Append("</").Append(p).Append("depth>");
			if (!string.IsNullOrEmpty(Owner))
				sb.Append('<').Append(p).Append("owner>").Append(Owner).Append("</").Append(p).Append("owner>");
			sb.Append('<').Append(p).Append("timeout>").Append(TimeoutToString(Timeout)).Append("</").Append(p).Append("timeout>");
			sb.Append('<').Append(p).Append("locktoken><").Append(p).Append("href>").Append(Escape(Token)).Append("</").Append(p).Append("href></").Append(p).Append("locktoken>");
			if (WriteRoot && !string.IsNullOrEmpty(URL))
			{
				string root = AllowHashSignInURL ? URL : URL.Replace("#", "%23");
				sb.Append('<').Append(p).Append("lockroot><").Append(p).Append("href>").Append(Escape(root)).Append("</").Append(p).Append("href></").Append(p).Append("lockroot>");
			}
			sb.Append("</").Append(p).Append("activelock>");
			return sb.ToString();
		}

		static TElXMLDOMElement Child(TElXMLDOMNode Node, string LocalName)
		{
			for (TElXMLDOMNode n = Node == null ? null : Node.FirstChild; n != null; n = n.NextSibling)
				if (n is TElXMLDOMElement && n.LocalName == LocalName && n.NamespaceURI == "DAV:")
					return (TElXMLDOMElement)n;
			return null;
		}

		static string HrefOf(TElXMLDOMNode Node)
		{
			TElXMLDOMElement href = Child(Node, "href");
			return href == null ? "" : href.TextContent.Trim();
		}

		// Reads an activelock element (as ToXML writes it, or from a server's lockdiscovery).
		public static TElWebDAVLock LoadFromXML(TElXMLDOMElement Element)
		{
			if (Element == null || Element.LocalName != "activelock" || Element.NamespaceURI != "DAV:")
				throw new EElWebDAVError("Not a WebDAV lock: activelock element expected");
			TElWebDAVLock Result = new TElWebDAVLock();
			Result.Scope = Child(Child(Element, "lockscope"), "shared") != null ? TSBWebDAVLockScope.wlsShared : TSBWebDAVLockScope.wlsExclusive;
			TElXMLDOMElement e = Child(Element, "depth");
			string depth = e == null ? "" : e.TextContent.Trim();
			Result.Depth = depth == "0" ? TSBWebDAVDepth.wddZero : depth == "1" ? TSBWebDAVDepth.wddOne : TSBWebDAVDepth.wddInfinity;
			e = Child(Element, "owner");
			Result.Owner = e == null ? "" : e.InnerXML;
			e = Child(Element, "timeout");
			string timeout = e == null ? "" : e.TextContent.Trim();
			int seconds;
			if (timeout.StartsWith("Second-", StringComparison.OrdinalIgnoreCase) && int.TryParse(timeout.Substring(7), out seconds))
				Result.Timeout = seconds;
			Result.Token = HrefOf(Child(Element, "locktoken"));
			Result.URL = HrefOf(Child(Element, "lockroot"));
			return Result;
		}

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

		public TElWebDAVPropertyInfo()
		{
		}

		public TElWebDAVPropertyInfo(string NS, string Name, string Value)
		{
			this.NS = NS;
			this.Name = Name;
			this.Value = Value;
		}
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

		public void Add(TElWebDAVPropertyInfo Info)
		{
			FList.Add(Info);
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

// Minimal declaration of the unbuilt WebDAV protocol core (issue 21): the first-commit TElWebDAVServer partials
// (TElWebDAVServer*.cs, SBWebDAVServer.pas.cs, TElSBWebDAVPropertyServices.cs) lack their main partial (constructor,
// properties, events and their firers, the property registry, the transport) and name about 260 absent members (dead
// property registry TElWebDAVProperty, lock list, If header, ACL/CalDAV/CardDAV models, SBVCard calendars, HTTP request
// fields). Only the members the connection thread names: the HTTP layer is held; serving a connection raises "unsupported".
using System;
using System.IO;
using SBBaseClasses;
using SBWebDAVCommon;

namespace SBWebDAVServer
{
	/// <summary>The ACL principal and the CalDAV expand range the unit's event delegates name (absent everywhere).</summary>
	public class TElWebDAVPrincipal : TSBDisposableBase
	{
	}

	public class TElWebDAVExpand : TSBDisposableBase
	{
	}

	public partial class TElWebDAVServer : TElTransportControlBase
	{
		protected internal SBHTTPSServer.TElHTTPSServer FHTTPSServer = new SBHTTPSServer.TElHTTPSServer();

		static EElWebDAVServerError Unsupported()
		{
			return new EElWebDAVServerError("The WebDAV protocol core is not supported");
		}

		public override void Open() { throw Unsupported(); }

		public override void DataAvailable() { throw Unsupported(); }

		public override void Close(bool Silent) { FHTTPSServer.Close(Silent); }

		public override bool GetActive() { return FHTTPSServer.GetActive(); }

		public byte[] ProcessGenericRequest(byte[] RequestData) { throw Unsupported(); }

		public void ProcessGenericRequest(string Headers, Stream RequestData, Stream ResponseData) { throw Unsupported(); }
	}
}

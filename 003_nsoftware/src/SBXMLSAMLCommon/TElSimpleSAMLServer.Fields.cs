// Fields TElSimpleSAMLServer's own methods use and no file declares: the host name and port SetURL parses
// out of the URL, and the session threads RegisterThread/UnregisterThread keep (a list and a map by connection ID).
using System.Collections.Generic;

namespace SBXMLSAMLCommon
{
	public abstract partial class TElSimpleSAMLServer
	{
		protected internal string FCommonName = "";
		protected internal ushort FPort;
		protected internal List<object> FConnections = new List<object>();
		protected internal Dictionary<string, object> FConnectionsMap = new Dictionary<string, object>();
	}
}

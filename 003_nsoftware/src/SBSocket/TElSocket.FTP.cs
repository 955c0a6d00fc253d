// Written from their callers: the TElSocket members the FTPS client's data connection (SBSimpleFTPS) names.
using System.Net;

namespace SBSocket
{
	public partial class TElSocket
	{
		/// <summary>The local address the socket is bound to ("" before it has one).</summary>
		public string BoundAddress
		{
			get { return FSocket != null && FSocket.LocalEndPoint is IPEndPoint ? ((IPEndPoint)FSocket.LocalEndPoint).Address.ToString() : ""; }
		}

		public int BoundPort
		{
			get { return FSocket != null && FSocket.LocalEndPoint is IPEndPoint ? ((IPEndPoint)FSocket.LocalEndPoint).Port : 0; }
		}

		/// <summary>Takes over a client's socket options; the settings object holds none (see TElSocketSettings).</summary>
		public void ApplySettings(TElSocketSettings Settings)
		{
		}

		/// <summary>Closes as Close(Force); the wait for a graceful shutdown is the system's.</summary>
		public void Close(bool Force, int Timeout)
		{
			Close(Force);
		}
	}
}

/*
 * Holds a host and port pair with get/set access; constructor arguments left out default to an
 * empty host and port 0.
 */
using System;

namespace nsoftware.core
{
	internal class HostInfo : ipw80ep
	{
		private string hostvalue;
		private int port;

		public HostInfo():this("", 0){}
		public HostInfo(string host):this(host, 0){}
		public HostInfo(string host, int hostPort)
		{
			hostvalue = host;
			port = hostPort;
		}

		public string GetHost(){ return hostvalue; }
		public int GetPort(){ return port; }
		public void SetHost(string host){ hostvalue = host; }
		public void SetPort(int hostPort){ port = hostPort; }

		public override Object Clone()
		{
			// A shallow copy is enough: both fields are immutable values, so changing the copy
			// leaves the original as it was.
			return MemberwiseClone();
		}

	}
};

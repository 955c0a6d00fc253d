/*
 * Holds a metric together with a neighbor protocol and a neighbor port, all kept as strings and
 * read or replaced through get/set methods; constructors fill any value left out with an empty
 * string.
 */
using System;

namespace nsoftware.core
{
	internal class MetricInfo : ipw80ep
	{
		private string metricvalue;
		private string neiproto;
		private string neiport;

		public MetricInfo():this("", "", ""){}
		public MetricInfo(string metric, string neighborProtocol):this(metric, neighborProtocol, ""){}
		public MetricInfo(string metric, string neighborProtocol, string neighborPort)
		{
			metricvalue = metric;
			neiproto = neighborProtocol;
			neiport = neighborPort;
		}
		public string GetMetric(){ return metricvalue; }
		public string GetNeighborProtocol(){ return neiproto; }
		/// <summary>
		/// Returns the neighbor port as a string, not as an int like the port in HostInfo.
		/// </summary>
		public string GetPort(){ return neiport; }
		public void SetMetric(string metric){ metricvalue = metric; }
		public void SetNeighborProtocol(string neighborProtocol){ neiproto = neighborProtocol; }
		public void SetPort(string neighborPort){ neiport = neighborPort; }

		public override Object Clone()
		{
			return MemberwiseClone();
		}

	}
}

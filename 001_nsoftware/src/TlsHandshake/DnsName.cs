/*
 * Holds a DNS name together with its labels and a cached count of them.
 */
namespace TlsHandshake
{
	class DnsName
	{
		public int labelCount = 0;
		public string name = "";
		public string[] labels = new string[0];
		
		internal DnsName(string name, string[] labels)
		{
			this.name = name;
			labelCount = labels.Length;
			this.labels = labels;
		}
	}
}

// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBXMLSec
{
	// The RDN descriptor map: OID -> descriptor entries (an OID may be listed several times), their order and the
	// text form settings.
	public class TElXMLDescriptorMap
	{
		readonly System.Collections.Generic.List<byte[]> oids = new System.Collections.Generic.List<byte[]>();
		readonly System.Collections.Generic.List<string> descriptors = new System.Collections.Generic.List<string>();
		readonly System.Collections.Generic.List<byte[]> orderOids = new System.Collections.Generic.List<byte[]>();
		readonly System.Collections.Generic.List<int> orders = new System.Collections.Generic.List<int>();
		public bool ReverseOrder;
		public string Separator = ",";

		public int Count { get { return oids.Count; } }
		public byte[] this[int index] { get { return oids[index]; } }
		public string get_Descriptor(int index) { return descriptors[index]; }

		public void Add(byte[] oid, string descriptor) { oids.Add(oid); descriptors.Add(descriptor); }

		public void ClearOID(byte[] oid)
		{
			for (int i = oids.Count - 1; i >= 0; i--)
				if (SBBufferUtils.__Global.CompareContent(oids[i], oid)) { oids.RemoveAt(i); descriptors.RemoveAt(i); }
		}

		public int GetOrder(byte[] oid)
		{
			for (int i = 0; i < orderOids.Count; i++)
				if (SBBufferUtils.__Global.CompareContent(orderOids[i], oid)) return orders[i];
			return 0;
		}

		public void SetOrder(int value, byte[] oid)
		{
			for (int i = 0; i < orderOids.Count; i++)
				if (SBBufferUtils.__Global.CompareContent(orderOids[i], oid)) { orders[i] = value; return; }
			orderOids.Add(oid); orders.Add(value);
		}
	}

	public class __Global
	{
		static readonly TElXMLDescriptorMap G_Map = new TElXMLDescriptorMap();

		public static TElXMLDescriptorMap RDNDescriptorMap() { return G_Map; }
	}
}

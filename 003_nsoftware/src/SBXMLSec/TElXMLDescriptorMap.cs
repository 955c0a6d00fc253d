// Written from its callers (absent from the first commit): the RDN descriptor map SBXMLSec's __Global keeps
// (RDNDescriptorMap; its settings are read and written by Core.ProviderSettings), moved unchanged out of the minimal
// declaration __Global.Declarations.cs, which the first-commit unit __Global (SBXMLSec.pas.cs) replaces; the DN text
// forms are the RDN's own (SBRDN, "CN=x, O=y").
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

		public string SaveToDNString(SBRDN.TElRelativeDistinguishedName RDN)
		{
			return RDN.SaveToDNString();
		}

		public void LoadFromDNString(SBRDN.TElRelativeDistinguishedName RDN, string Data)
		{
			RDN.LoadFromDNString(Data, false);
		}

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
}

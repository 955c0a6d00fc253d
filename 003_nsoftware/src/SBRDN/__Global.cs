// Written from its callers: the SBRDN unit's __Global (base of SBRDN.Unit) is absent from the first commit (only the members called).
namespace SBRDN
{
	public partial class __Global
	{
		/// <summary>True when Tpl's attributes begin Name's (the same OIDs and values, in order): Name lies in the subtree Tpl names.</summary>
		public static bool NonstrictCompareRDN(TElRelativeDistinguishedName Tpl, TElRelativeDistinguishedName Name)
		{
			if (Tpl.Count > Name.Count)
				return false;
			for (int i = 0; i < Tpl.Count; i++)
				if (!SBBufferUtils.__Global.CompareContent(Tpl.get_OIDs(i), Name.get_OIDs(i)) || !SBBufferUtils.__Global.CompareContent(Tpl[i], Name[i]))
					return false;
			return true;
		}

		/// <summary>Attribute Index of Name as text, decoded by its string type.</summary>
		public static string GetRDNStringValue(TElRelativeDistinguishedName Name, int Index)
		{
			SBASN1Tree.TElASN1SimpleTag t = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			t.Content = Name[Index];
			return SBASN1Tree.__Global.ASN1ReadString(t, Name.get_Tags(Index));
		}

		/// <summary>True when both names hold the same attributes (OID and value) in the same order.</summary>
		public static bool CompareRDN(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
		{
			if (Name1.Count != Name2.Count)
				return false;
			for (int i = 0; i < Name1.Count; i++)
				if (!SBBufferUtils.__Global.CompareContent(Name1.get_OIDs(i), Name2.get_OIDs(i)) || !SBBufferUtils.__Global.CompareContent(Name1[i], Name2[i]))
					return false;
			return true;
		}
	}
}

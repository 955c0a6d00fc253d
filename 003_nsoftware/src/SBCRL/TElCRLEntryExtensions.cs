// Written from its callers (TElRevocationItem and TElCertificateRevocationList's entry parsing and saving): the CRL entry extensions
// collection is absent from the first commit. Only the members called. Entry extensions are kept as they come (OID, criticality,
// raw value, in order) and saved back the same way; only the reasonCode extension is read into a typed member (ReasonCode, with
// Included bit 1; TElCRLEntryExtensions.ReasonCode.cs), for Core.CrlManager.
namespace SBCRL
{
	public partial class TElCRLEntryExtensions : SBBaseClasses.TSBDisposableBase
	{
		protected internal System.Collections.Generic.List<SBX509Ext.TElCustomExtension> FOtherExtensions = new System.Collections.Generic.List<SBX509Ext.TElCustomExtension>();
		protected internal int FIncluded;
		/// <summary>True once the entry's extensions have been read (or the entry has none).</summary>
		protected internal bool FLoaded;

		/// <summary>Reads Extensions ::= SEQUENCE OF Extension; 8705 (invalid format) for a malformed list.</summary>
		internal int LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Clear();
			if (Tag == null || !Tag.CheckType(0x30, true))
				return 8705;
			for (int i = 0; i < Tag.Count; i++)
			{
				if (!Tag.GetField(i).CheckType(0x30, true))
					return 8705;
				SBASN1Tree.TElASN1ConstrainedTag Ext = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i));
				if (Ext.Count < 2 || !Ext.GetField(0).CheckType(6, false))
					return 8705;
				bool Critical = false;
				int j = 1;
				if (Ext.Count == 3)
				{
					if (!Ext.GetField(1).CheckType(1, false))
						return 8705;
					byte[] b = SBASN1Tree.TElASN1CustomTag.op_Implicit(Ext.GetField(1)).Content;
					Critical = b != null && b.Length > 0 && b[0] != 0;
					j = 2;
				}
				if (!Ext.GetField(j).CheckType(4, false))
					return 8705;
				byte[] OID = SBASN1Tree.TElASN1CustomTag.op_Implicit(Ext.GetField(0)).Content;
				byte[] Value = SBASN1Tree.TElASN1CustomTag.op_Implicit(Ext.GetField(j)).Content;
				AddExtension(OID, 0, OID.Length, Critical, Value, 0, Value == null ? 0 : Value.Length);
			}
			// Bit 1 of Included marks a reasonCode extension (TElCRLEntryExtensions.ReasonCode.cs reads it).
			if (FindReasonCode() != null)
				FIncluded |= 1;
			FLoaded = true;
			return 0;
		}

		internal void AddExtension(byte[] OID, int OIDIndex, int OIDSize, bool Critical, byte[] Buffer, int Index, int Size)
		{
			SBX509Ext.TElCustomExtension Ext = new SBX509Ext.TElCustomExtension();
			Ext.OID = SBBufferUtils.__Global.CloneArray(OID, OIDIndex, OIDSize);
			Ext.Critical = Critical;
			Ext.Value = SBBufferUtils.__Global.CloneArray(Buffer, Index, Size);
			FOtherExtensions.Add(Ext);
		}

		internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 0x30;
			foreach (SBX509Ext.TElCustomExtension Ext in FOtherExtensions)
				Ext.SaveToTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true))));
		}

		public void Clear()
		{
			foreach (SBX509Ext.TElCustomExtension Ext in FOtherExtensions)
			{
				object Obj = Ext;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			FOtherExtensions.Clear();
			FIncluded = 0;
		}

		public void Assign(TElCRLEntryExtensions Source)
		{
			Clear();
			foreach (SBX509Ext.TElCustomExtension Ext in Source.FOtherExtensions)
			{
				byte[] OID = Ext.OID, Value = Ext.Value;
				AddExtension(OID, 0, OID.Length, Ext.Critical, Value, 0, Value == null ? 0 : Value.Length);
			}
			FIncluded = Source.FIncluded;
			FLoaded = Source.FLoaded;
		}

		public int Included
		{
			get { return FIncluded; }
			set { FIncluded = value; }
		}

		public int OtherCount
		{
			get { return FOtherExtensions.Count; }
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}
}

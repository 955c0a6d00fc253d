// Written from its caller: Core.CrlManager sets and reads an entry's reason through Extensions.ReasonCode.Reason
// (a reason flag, SBOCSPCommon's EnumToReasonFlag form) and marks it with Included. The reason lives in the entry's raw
// reasonCode extension (2.5.29.21, ENUMERATED), which TElCRLEntryExtensions loads and saves as it is.
namespace SBCRL
{
	public partial class TElCRLEntryExtensions
	{
		static readonly byte[] ReasonCodeOID = { 0x55, 0x1D, 0x15 };

		public TElReasonCodeCRLExtension ReasonCode
		{
			get { return new TElReasonCodeCRLExtension(this); }
		}

		internal SBX509Ext.TElCustomExtension FindReasonCode()
		{
			foreach (SBX509Ext.TElCustomExtension Ext in FOtherExtensions)
				if (SBBufferUtils.__Global.CompareContent(Ext.OID, ReasonCodeOID))
					return Ext;
			return null;
		}

		internal void SetReasonCode(int Code)
		{
			byte[] Value = { 0x0A, 0x01, (byte)Code };
			SBX509Ext.TElCustomExtension Ext = FindReasonCode();
			if (Ext == null)
				AddExtension(ReasonCodeOID, 0, ReasonCodeOID.Length, false, Value, 0, Value.Length);
			else
				Ext.Value = Value;
		}
	}

	public class TElReasonCodeCRLExtension
	{
		readonly TElCRLEntryExtensions FOwner;

		public TElReasonCodeCRLExtension(TElCRLEntryExtensions Owner)
		{
			FOwner = Owner;
		}

		/// <summary>The reason flag; 0 when the entry has no (readable) reasonCode extension.</summary>
		public int Reason
		{
			get
			{
				SBX509Ext.TElCustomExtension Ext = FOwner.FindReasonCode();
				byte[] v = Ext != null ? Ext.Value : null;
				if (v == null || v.Length != 3 || v[0] != 0x0A || v[1] != 1)
					return 0;
				return SBOCSPCommon.__Global.EnumToReasonFlag(v[2]);
			}
			set { FOwner.SetReasonCode(SBOCSPCommon.__Global.ReasonFlagToEnum(value)); }
		}

		// (br) The certificate validator: reasonCode removeFromCRL (8, RFC 5280 5.3.1) in a delta CRL lifts a hold.
		public bool RemoveFromCRL
		{
			get
			{
				SBX509Ext.TElCustomExtension Ext = FOwner.FindReasonCode();
				byte[] v = Ext != null ? Ext.Value : null;
				return v != null && v.Length == 3 && v[0] == 0x0A && v[1] == 1 && v[2] == 8;
			}
		}
	}
}

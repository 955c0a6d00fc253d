// Written from the XAdES processor's callers: whether two responses carry the same encoding.
namespace SBOCSPClient
{
	public partial class TElOCSPResponse
	{
		public bool SameResponseAs(TElOCSPResponse Other)
		{
			if (Other == null)
				return false;
			return ReferenceEquals(this, Other) || SBBufferUtils.__Global.CompareContent(GetOCSPResponseHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, false), Other.GetOCSPResponseHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, false));
		}
	}
}

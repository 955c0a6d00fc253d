// Absent from the first commit, written from its callers (TElCMSSignature's loops and remote-signing state): the
// unit's globals. TickCounter is the unit's per-item tick in long loops (nothing reads a result); the maker's private
// asynchronous-signing OID is not known and stays empty, like SBConstants' private OIDs.
namespace SBCMS
{
	public class __Global
	{
		public static readonly byte[] SB_OID_MIVAZO_PKI_CMS_ASYNCID = new byte[0];

		public static void TickCounter()
		{
		}
	}
}

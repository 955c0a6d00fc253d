// Written from their caller (Core.ProviderSettings, which reads and writes them as global settings): the SBASN1Tree unit's
// parser limits, additive to SBASN1Tree/__Global.cs. The written tag tree does not consult them.
namespace SBASN1Tree
{
	public partial class __Global
	{
		public static int G_MaxASN1TreeDepth;
		public static long G_MaxASN1BufferLength;
		public static bool G_ASN1UseGlobalTagCache;
	}
}

// SBDCJSONEnc's globals, moved unchanged out of SBDCSec/SbDCClientTemplates.pas.cs (replaces __Global.Declarations.cs).
namespace SBDCJSONEnc
{
	public class __Global {
		internal static SBDCEnc.TElDCEncoding G_DCJSONEncoding = null;

		/// <summary>
		/// Creates the shared JSON encoding on first call and registers it once as a global object;
		/// later calls return that same instance.
		/// </summary>
		public static SBDCEnc.TElDCEncoding DCJSONEncoding()
		{
			{
				if (G_DCJSONEncoding == null) {
					G_DCJSONEncoding = new TElDCJSONEncoding();
					SBUtils.__Global.RegisterGlobalObject(G_DCJSONEncoding);
				}
				SBDCEnc.TElDCEncoding result = G_DCJSONEncoding;
				return result;
			}
		}
	}
}

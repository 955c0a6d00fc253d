// SBPDF's unit initialization (absent from the repo): the security-handler registry and its lock. The unit's
// error texts and the glyph-name table are not in the repo: they start empty, so no error text is registered and glyph
// names are not found by code.
namespace Pdf
{
	public partial class __Global
	{
		static __Global()
		{
			KnownSecurityHandlers = new SBLists.ArrayList();
			KnownSecurityHandlersSynchronizer = new SBSharedResource.TElSharedResource();
			ErrorDescriptions = new string[0];
			SecErrorDescriptions = new string[0];
			GlyphNamesStr = new string[0];
			GlyphNamesIdx = new ushort[0];
		}
	}
}

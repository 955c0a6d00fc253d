// Minimal declaration: the font-subset class and the font-file reader's members the PDF document (Pdf/*) calls;
// a subset cannot be made (its constructor raises), so its other members are never reached.
// The first-commit TElOTFFileInfoInternal.cs rests on the OpenType table classes, which exist in no file of the repo, so it
// stays out: loading a TrueType/OpenType font for a signature widget raises "unsupported" (the standard 14 fonts work).
namespace SBOpenTypeFont
{
	internal class TElOTFFileInfoInternal : SBBaseClasses.TSBDisposableBase
	{
		public string PostscriptName { get { return ""; } }
		public string FamilyName { get { return ""; } }
		public string FullFontName { get { return ""; } }

		public void LoadFromStream(System.IO.Stream Stream, string FileName)
		{
			throw new EElOTFError("TrueType/OpenType fonts are not supported");
		}
	}

	public class TElOTFSubset : SBBaseClasses.TSBDisposableBase
	{
		public TElOTFSubset(TElOTFFileInfo Font)
		{
			throw new EElOTFError("TrueType/OpenType font subsets are not supported");
		}

		public string ResourceName = "";

		public void AppendText(string Text)
		{
		}

		public void PrepareGlyphs()
		{
		}

		public void CreateTrueTypeFont(SBLists.ArrayList FontList, SBLists.ArrayList FontObjectList, int Tag)
		{
		}

		public string EncodeText(string Text)
		{
			return Text;
		}

		public int GetTextWidth(string Text)
		{
			return 0;
		}

		public double GetTextWidth(string Text, double FontSize)
		{
			return 0;
		}

		public bool IsAllGlyphsAvailable()
		{
			return false;
		}
	}
}

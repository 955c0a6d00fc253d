/*
 * Captures one PDF page's size, rotation and crop and media box corners as integers; Import fills
 * them from a TElPDFPageInfo and the Get methods read them back.
 */
namespace CadesSigning
{
	using System;
	using SBPDF;

	public class PdfPageGeometry : SettingsItem
	{
		public int CropLeft;
		public int CropBottom;
		public int CropRight;
		public int CropTop;
		public int Height;
		public int Width;
		public int Rotation;
		public int MediaLeft;
		public int MediaBottom;
		public int MediaRight;
		public int MediaTop;
		/// <summary>
		/// Height, Width and Rotation are copied outside the try block, so a failure inside it
		/// still leaves those three updated.
		/// </summary>
		public void Import(TElPDFPageInfo Page)
		{
			Height = Page.Height;
			Width = Page.Width;
			Rotation = Page.Rotate;
			try
			{
				// Math.Round with no mode rounds halves to even: 595.5 becomes 596 and 612.5
				// becomes 612.
				CropLeft = (int)Math.Round(Page.CropLLX);
				CropBottom = (int)Math.Round(Page.CropLLY);
				CropRight = (int)Math.Round(Page.CropURX);
				CropTop = (int)Math.Round(Page.CropURY);
				MediaLeft = (int)Math.Round(Page.MediaLLX);
				MediaBottom = (int)Math.Round(Page.MediaLLY);
				MediaRight = (int)Math.Round(Page.MediaURX);
				MediaTop = (int)Math.Round(Page.MediaURY);
			}
			catch (Exception ex)
			{
				// The exception is rethrown only when the default handler returns true; otherwise
				// it is swallowed, and fields set before the failing statement keep their new
				// values while the rest keep their old ones.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
			}
		}
		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new PdfPageGeometry();
			return item;
		}
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is PdfPageGeometry))
			{
				ErrorUtils.RaiseInvalidSource();
			}
		}
		public PdfPageGeometry()
		{
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		public int GetCropLeft()
		{
			int result = CropLeft;
			return result;
		}
		public int GetCropBottom()
		{
			int result = CropBottom;
			return result;
		}
		public int GetCropRight()
		{
			int result = CropRight;
			return result;
		}
		public int GetCropTop()
		{
			int result = CropTop;
			return result;
		}
		public int GetHeight()
		{
			int result = Height;
			return result;
		}
		public int GetWidth()
		{
			int result = Width;
			return result;
		}
		public int GetRotation()
		{
			int result = Rotation;
			return result;
		}
		public int GetMediaLeft()
		{
			int result = MediaLeft;
			return result;
		}
		public int GetMediaBottom()
		{
			int result = MediaBottom;
			return result;
		}
		public int GetMediaRight()
		{
			int result = MediaRight;
			return result;
		}
		public int GetMediaTop()
		{
			int result = MediaTop;
			return result;
		}
	}
}

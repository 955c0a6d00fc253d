/*
 * Stores a PDF page's size, its rotation, and its crop and media box bounds as integers. Import
 * takes these values from a TElPDFPageInfo, and each field is read back through its own getter.
 */
using SBBaseClasses;
using Pdf;
using System;

namespace Core
{
	public class PDFPageInfo : CloneableItem
	{
		public int CropLLX;
		public int CropLLY;
		public int CropURX;
		public int CropURY;
		public int Height;
		public int Width;
		public int Rotate;
		public int MediaLLX;
		public int MediaLLY;
		public int MediaURX;
		public int MediaURY;


		/// <summary>
		/// Height, Width and Rotate are copied before the try block, so they are set even when a
		/// bound conversion fails.
		/// </summary>
		public void Import(TElPDFPageInfo Page)
		{
			this.Height = Page.Height;
			this.Width = Page.Width;
			this.Rotate = Page.Rotate;
			
			try 
			{
				// By default Math.Round rounds halves to the nearest even number, so 612.5 becomes
				// 612 and 613.5 becomes 614 before the cast to int.
				this.CropLLX = (int)Math.Round(Page.CropLLX);
				this.CropLLY = (int)Math.Round(Page.CropLLY);
				this.CropURX = (int)Math.Round(Page.CropURX);
				this.CropURY = (int)Math.Round(Page.CropURY);
				this.MediaLLX = (int)Math.Round(Page.MediaLLX);
				this.MediaLLY = (int)Math.Round(Page.MediaLLY);
				this.MediaURX = (int)Math.Round(Page.MediaURX);
				this.MediaURY = (int)Math.Round(Page.MediaURY);
			}
			catch (Exception localException) 
			{
				// The exception is rethrown only when the handler returns true. Otherwise it is
				// dropped, the bounds assigned before the failing one keep their new values, and
				// the rest keep their old ones.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(localException, ""))
					throw;
			}
		}
		
		public override CloneableItem NewInstance()
		{
			CloneableItem result = (new PDFPageInfo());

			return result;
		}

		public override void CopyFrom(CloneableItem Source)
		{
			if (!(Source is PDFPageInfo))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
		}

		public PDFPageInfo()
		{
		}

		public int GetCropLLX()
		{
			int result = CropLLX;

			return result;
		}

		public int GetCropLLY()
		{
			int result = CropLLY;

			return result;
		}

		public int GetCropURX()
		{
			int result = CropURX;

			return result;
		}

		public int GetCropURY()
		{
			int result = CropURY;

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

		public int GetRotate()
		{
			int result = Rotate;

			return result;
		}

		public int GetMediaLLX()
		{
			int result = MediaLLX;

			return result;
		}

		public int GetMediaLLY()
		{
			int result = MediaLLY;

			return result;
		}

		public int GetMediaURX()
		{
			int result = MediaURX;

			return result;
		}

		public int GetMediaURY()
		{
			int result = MediaURY;

			return result;
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

	}
}

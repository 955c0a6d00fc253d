using System;
using System.ComponentModel;

using Core;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Read-only view of PDFPageInfo that turns internal SecureBlackboxException2 into the public
	/// SecureBlackboxException.
	/// </summary>
	public class PDFPage : ICloneable, IDisposable, IDesignerProperties
	{
		private PDFPageInfo obj;

		public PDFPage()
		{
			obj = new PDFPageInfo();
		}


		/// <summary>
		/// Shares the given PDFPageInfo instead of copying it, so later changes to it show through
		/// this wrapper.
		/// </summary>
		internal PDFPage(PDFPageInfo obj)
		{
			this.obj = obj;
		}

		internal PDFPageInfo Unwrap()
		{
			return obj;
		}
			
		/// <summary>
		///   The page crop region's left bound.
		/// </summary>
		[DefaultValue(0)]
		public int CropLLX
		{
			get {
				try
				{
					return obj.GetCropLLX();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page crop region's bottom bound.
		/// </summary>
		[DefaultValue(0)]
		public int CropLLY
		{
			get {
				try
				{
					return obj.GetCropLLY();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page crop region's right bound.
		/// </summary>
		[DefaultValue(0)]
		public int CropURX
		{
			get {
				try
				{
					return obj.GetCropURX();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page crop region's upper bound.
		/// </summary>
		[DefaultValue(0)]
		public int CropURY
		{
			get {
				try
				{
					return obj.GetCropURY();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page height.
		/// </summary>
		[DefaultValue(0)]
		public int Height
		{
			get {
				try
				{
					return obj.GetHeight();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page media region's left bound.
		/// </summary>
		[DefaultValue(0)]
		public int MediaLLX
		{
			get {
				try
				{
					return obj.GetMediaLLX();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page media region's bottom bound.
		/// </summary>
		[DefaultValue(0)]
		public int MediaLLY
		{
			get {
				try
				{
					return obj.GetMediaLLY();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page media region's right bound.
		/// </summary>
		[DefaultValue(0)]
		public int MediaURX
		{
			get {
				try
				{
					return obj.GetMediaURX();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page media region's upper bound.
		/// </summary>
		[DefaultValue(0)]
		public int MediaURY
		{
			get {
				try
				{
					return obj.GetMediaURY();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The clockwise rotation angle for displaying the page.
		/// </summary>
		[DefaultValue(0)]
		public int Rotate
		{
			get {
				try
				{
					return obj.GetRotate();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		///   The page width.
		/// </summary>
		[DefaultValue(0)]
		public int Width
		{
			get {
				try
				{
					return obj.GetWidth();
				}
				catch (SecureBlackboxException2 ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}
		


		/// <summary>
		/// After Dispose obj is null, so any property or Clone call then throws
		/// NullReferenceException, which the catch blocks do not convert.
		/// </summary>
		public void Dispose()
		{
			// The is check already fails for null, so the null test only makes the intent plain.
			if(this.obj != null && this.obj is IDisposable)
				((IDisposable)this.obj).Dispose();
			this.obj = null;
		}

		public Object Clone()
		{
			// Clone relies on CloneObject returning a PDFPageInfo; any other type throws
			// InvalidCastException.
			return new PDFPage((PDFPageInfo)obj.CloneObject());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Falls back to an empty array rather than null when the inner object has no designer
			// properties.
			if(obj is IDesignerProperties)
				return ((IDesignerProperties)obj).GetDescriptiveProps();
			return new string[] {};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return obj is IDesignerProperties && ((IDesignerProperties)obj).GetShouldSerialize();
		}

	}
}

/*
 * Holds one raster image with its encoding type, size, colour settings and an optional mask, and
 * writes it into an opened PDF document as an image XObject stream. AddToDocument checks the type
 * combination and fills the stream dictionary from the fields. It then writes either a mask image,
 * first as its own indirect object, or a colour-key array, and keeps the resulting object and
 * generation numbers in FObjNum and FGenNum. Setting ImageType also resets colour space and bits
 * per component, so explicit values for those must be set after the type.
 */
using System;
using System.Collections;

namespace Pdf
{
	public partial class TElPDFImage : SBBaseClasses.TSBDisposableBase
	{
		protected internal TSBPDFImageType FImageType;
		
		protected internal byte[] FData;
		
		protected internal int FWidth;
		
		protected internal int FHeight;
		
		protected internal TElPDFImage FMaskImage;
		
		protected internal string FResourceName;
		
		/// <summary>
		/// Flat list that alternates minimum and maximum values, so range n sits at indices 2n and
		/// 2n+1. It stays null until the first range is added.
		/// </summary>
		protected internal SBLists.ArrayList FMaskColorComponents;
		
		protected internal int FBitsPerComponent;
		
		protected internal TSBPDFColorSpaceType FColorSpaceType;
		
		protected internal bool FInterpolate;
		
		/// <summary>
		/// Filled by Doc.CreateIndirectObject when the image is written; Clear sets both back to 0.
		/// </summary>
		protected internal int FObjNum;
		
		protected internal int FGenNum;
		
		protected internal SBPDFCore.TElPDFIndirect AddToDocument(TElPDFDocument Doc)
		{
			SBPDFCore.TElPDFIndirect result = null;
			if (!Doc.Opened)
			{
				throw new SBPDFCore.EElPDFError(720967, "Document is not opened");
			}
			// Only these five types can be written; any other FImageType is rejected before
			// anything is added to the document.
			if ((FImageType != TSBPDFImageType.pitJPEG2000) && (FImageType != TSBPDFImageType.pitJPEG) && (FImageType != TSBPDFImageType.pitCustom) && (FImageType != TSBPDFImageType.pitMask) && (FImageType != TSBPDFImageType.pitMaskInverted))
			{
				throw new SBPDFCore.EElPDFError(720981, "Unsupported image type");
			}
			bool maskImageHasData = (FMaskImage != null) && ((FMaskImage.FData != null) && (((FMaskImage.FData.Length) > 0)));
			// A mask, whether an image with data or colour-key ranges, is allowed only on
			// JPEG2000, JPEG or custom images, and a mask image must itself be pitMask or
			// pitMaskInverted. For example, a pitMask image carrying colour ranges fails here, and
			// so does a JPEG image whose mask image is JPEG.
			if ((maskImageHasData || ((FMaskColorComponents != null) && (FMaskColorComponents.Count > 0))) && (((FImageType != TSBPDFImageType.pitJPEG2000) && (FImageType != TSBPDFImageType.pitJPEG) && (FImageType != TSBPDFImageType.pitCustom)) || (maskImageHasData && (FMaskImage.FImageType != TSBPDFImageType.pitMask) && (FMaskImage.FImageType != TSBPDFImageType.pitMaskInverted))))
			{
				throw new SBPDFCore.EElPDFError(720982, "Unsupported mask image type");
			}
			SBPDFCore.TElPDFStream ImageStream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
			SBPDFCore.TElPDFDictionary ImageDictionary = ImageStream.Dict;
			SBPDFCore.__Global.AddNameObjectToDictionary(ImageDictionary, "Type", "XObject");
			SBPDFCore.__Global.AddNameObjectToDictionary(ImageDictionary, "Subtype", "Image");
			SBPDFCore.__Global.AddIntObjectToDictionary(ImageDictionary, "Width", FWidth);
			SBPDFCore.__Global.AddIntObjectToDictionary(ImageDictionary, "Height", FHeight);
			if (FImageType == TSBPDFImageType.pitJPEG2000)
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(ImageDictionary, "Filter", "JPXDecode");
			}
			if (FImageType == TSBPDFImageType.pitJPEG)
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(ImageDictionary, "Filter", "DCTDecode");
				// JPEG with no bit depth set gets 8 written here. A positive FBitsPerComponent is
				// written further down instead, so the key appears once either way.
				if (FBitsPerComponent <= 0)
				{
					SBPDFCore.__Global.AddIntObjectToDictionary(ImageDictionary, "BitsPerComponent", 8);
				}
			}
			// pcstNone leaves out the ColorSpace key; any value other than RGB, CMYK or gray stops
			// the write with an error.
			if (FColorSpaceType != TSBPDFColorSpaceType.pcstNone)
			{
				string csType;
				if (FColorSpaceType == TSBPDFColorSpaceType.pcstRGB)
				{
					csType = "DeviceRGB";
				}
				else if (FColorSpaceType == TSBPDFColorSpaceType.pcstCMYK)
				{
					csType = "DeviceCMYK";
				}
				else if (FColorSpaceType == TSBPDFColorSpaceType.pcstGray)
				{
					csType = "DeviceGray";
				}
				else
				{
					throw new SBPDFCore.EElPDFError(720983, "Unsupported color space type");
				}
				SBPDFCore.__Global.AddNameObjectToDictionary(ImageDictionary, "ColorSpace", csType);
				SBUtils.__Global.ReleaseString(ref csType);
			}
			if (FBitsPerComponent > 0)
			{
				SBPDFCore.__Global.AddIntObjectToDictionary(ImageDictionary, "BitsPerComponent", FBitsPerComponent);
			}
			if (FInterpolate)
			{
				SBPDFCore.__Global.AddBooleanObjectToDictionary(ImageDictionary, "Interpolate", true);
			}
			SBPDFCore.TElPDFArray DictArray;
			// Stencil masks get Decode [0 1] for pitMask and [1 0] for pitMaskInverted, so the
			// inverted type flips which sample value paints.
			if ((FImageType == TSBPDFImageType.pitMask) || (FImageType == TSBPDFImageType.pitMaskInverted))
			{
				SBPDFCore.__Global.AddBooleanObjectToDictionary(ImageDictionary, "ImageMask", true);
				DictArray = new SBPDFCore.TElPDFArray(Doc.FPDFFile);
				if (FImageType == TSBPDFImageType.pitMask)
				{
					SBPDFCore.__Global.AddIntObjectToArray(DictArray, 0);
					SBPDFCore.__Global.AddIntObjectToArray(DictArray, 1);
				}
				else
				{
					SBPDFCore.__Global.AddIntObjectToArray(DictArray, 1);
					SBPDFCore.__Global.AddIntObjectToArray(DictArray, 0);
				}
				ImageDictionary.Add("Decode", DictArray);
			}
			bool maskImageHasData2 = (FMaskImage != null) && ((FMaskImage.FData != null) && (((FMaskImage.FData.Length) > 0)));
			// The mask image is written first, recursively, so its object number exists before the
			// reference to it is added. A mask image without data is skipped, and colour-key
			// ranges are used instead if any exist.
			if (maskImageHasData2)
			{
				SBPDFCore.TElPDFIndirect MaskRef = FMaskImage.AddToDocument(Doc);
				SBPDFCore.__Global.AddReferenceToDictionary(ImageDictionary, "Mask", Doc.CreateReference(MaskRef.ObjNumber, MaskRef.GenNumber));
			}
			else if ((FMaskColorComponents != null) && ((FMaskColorComponents.Count > 0)))
			{
				DictArray = new SBPDFCore.TElPDFArray(Doc.FPDFFile);
				int last = FMaskColorComponents.Count - 1;
				int i = 0;
				// Copies every stored value in order, so the array holds min, max pairs. For
				// example, ranges (10,20) and (200,255) become [10 20 200 255].
				if (i <= last)
				{
					last++;
					do
					{
						SBPDFCore.__Global.AddIntObjectToArray(DictArray, ((int) FMaskColorComponents[i]));
						i++;
					}
					while (i != last);
				}
				ImageDictionary.Add("Mask", DictArray);
			}
			ImageStream.Stream = FData;
			// JPEG and JPEG2000 data are stored as given; custom and mask data go through
			// CompressStream.
			if ((FImageType == TSBPDFImageType.pitCustom) || (FImageType == TSBPDFImageType.pitMask) || (FImageType == TSBPDFImageType.pitMaskInverted))
			{
				SBPDFCore.__Global.CompressStream(ImageStream, false);
			}
			// The numbers are passed by reference, so the assigned object and generation numbers
			// stay on this image after the call.
			result = Doc.CreateIndirectObject(ImageStream, ref FObjNum, ref FGenNum);
			return result;
		}
		
		protected internal int GetMaskColorComponentCount()
		{
			int result = 0;
			if (FMaskColorComponents != null)
			{
				// Each range takes two entries, so six stored values give a count of 3.
				result = FMaskColorComponents.Count >> 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		protected internal TElPDFImage GetMaskImage()
		{
			// Created on first access, so MaskImage never returns null. AddToDocument treats it as
			// a mask only once it has data.
			if (FMaskImage == null)
			{
				FMaskImage = new TElPDFImage();
			}
			TElPDFImage result = FMaskImage;
			return result;
		}
		
		protected internal void SetImageType(TSBPDFImageType Value)
		{
			FImageType = Value;
			// JPEG and custom default to RGB and every other type to no colour space. Depth
			// becomes 0 for JPEG2000, 1 for the two mask types and 8 otherwise.
			if ((FImageType == TSBPDFImageType.pitJPEG) || (FImageType == TSBPDFImageType.pitCustom))
			{
				FColorSpaceType = TSBPDFColorSpaceType.pcstRGB;
			}
			else
			{
				FColorSpaceType = TSBPDFColorSpaceType.pcstNone;
			}
			if (ImageType == TSBPDFImageType.pitJPEG2000)
			{
				FBitsPerComponent = 0;
			}
			else if ((ImageType == TSBPDFImageType.pitMask) || (ImageType == TSBPDFImageType.pitMaskInverted))
			{
				FBitsPerComponent = 1;
			}
			else
			{
				FBitsPerComponent = 8;
			}
		}
		
		public TElPDFImage()
		{
			FObjNum = 0;
			FGenNum = 0;
			FImageType = TSBPDFImageType.pitJPEG2000;
			FColorSpaceType = TSBPDFColorSpaceType.pcstNone;
			FBitsPerComponent = 0;
			FResourceName = SBStrUtils.__Global.EmptyString;
			FInterpolate = false;
			FMaskColorComponents = null;
			FMaskImage = null;
			SBUtils.__Global.SetLength(ref FData, 0);
			FWidth = 0;
			FHeight = 0;
		}
		
		public override void Destroy()
		{
			object maskImage = FMaskImage;
			SBUtils.__Global.FreeAndNil(ref maskImage);
			FMaskImage = (TElPDFImage) (maskImage);
			object maskColorComponents = FMaskColorComponents;
			SBUtils.__Global.FreeAndNil(ref maskColorComponents);
			FMaskColorComponents = (SBLists.ArrayList) (maskColorComponents);
			SBUtils.__Global.ReleaseString(ref FResourceName);
			SBUtils.__Global.ReleaseArray(ref FData);
			base.Destroy();
		}
		
		public void Clear()
		{
			FObjNum = 0;
			FGenNum = 0;
			FImageType = TSBPDFImageType.pitJPEG2000;
			FColorSpaceType = TSBPDFColorSpaceType.pcstNone;
			FBitsPerComponent = 0;
			FResourceName = SBStrUtils.__Global.EmptyString;
			FInterpolate = false;
			// The mask list and mask image are emptied but kept, so later CopyTo or
			// AddMaskColorComponent calls reuse them.
			if (FMaskColorComponents != null)
			{
				FMaskColorComponents.Clear();
			}
			if (FMaskImage != null)
			{
				FMaskImage.Clear();
			}
			SBUtils.__Global.SetLength(ref FData, 0);
			FWidth = 0;
			FHeight = 0;
		}
		
		public void CopyTo(TElPDFImage DestImage)
		{
			// The destination is cleared first so its old mask ranges do not mix with the copied
			// ones. Object and generation numbers are not copied and stay 0.
			DestImage.Clear();
			DestImage.FImageType = FImageType;
			DestImage.FColorSpaceType = FColorSpaceType;
			DestImage.FBitsPerComponent = FBitsPerComponent;
			DestImage.FResourceName = FResourceName;
			DestImage.FInterpolate = FInterpolate;
			if (FMaskColorComponents != null)
			{
				if (DestImage.FMaskColorComponents == null)
				{
					DestImage.FMaskColorComponents = new SBLists.ArrayList();
				}
				int last = FMaskColorComponents.Count - 1;
				int i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						DestImage.FMaskColorComponents.Add(FMaskColorComponents[i]);
						i++;
					}
					while (i != last);
				}
			}
			if (FMaskImage != null)
			{
				if (DestImage.FMaskImage == null)
				{
					DestImage.FMaskImage = new TElPDFImage();
				}
				FMaskImage.CopyTo(DestImage.FMaskImage);
			}
			// Pixel data is cloned here, whereas the Data setter keeps the caller's own array.
			DestImage.FData = SBBufferUtils.__Global.CloneArray(FData);
			DestImage.FWidth = FWidth;
			DestImage.FHeight = FHeight;
		}
		
		public int AddMaskColorComponent(int MinCC, int MaxCC)
		{
			int result = 0;
			if (FMaskColorComponents == null)
			{
				FMaskColorComponents = new SBLists.ArrayList();
			}
			// Returns the index of the new range: with two ranges stored (four entries), the new
			// one gets index 2.
			result = FMaskColorComponents.Count >> 1;
			FMaskColorComponents.Add(MinCC);
			FMaskColorComponents.Add(MaxCC);
			return result;
		}
		
		public TSBPDFImageType ImageType
		{
			get
			{
				return FImageType;
			}
			set
			{
				SetImageType(value);
			}
		}

		public byte[] Data
		{
			get
			{
				return FData;
			}
			set
			{
				FData = value;
			}
		}

		public int Width
		{
			get
			{
				return FWidth;
			}
			set
			{
				FWidth = value;
			}
		}

		public int Height
		{
			get
			{
				return FHeight;
			}
			set
			{
				FHeight = value;
			}
		}

		public TElPDFImage MaskImage
		{
			get
			{
				return GetMaskImage();
			}
		}

		public int MaskColorComponentCount
		{
			get
			{
				return GetMaskColorComponentCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("MaskColorComponentsMin")]
		public int this[int Index]
		{
			get
			{
				return GetMaskColorComponentsMin(Index);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int get_MaskColorComponentsMax(int Index)
		{
			return GetMaskColorComponentsMax(Index);
		}

		public int BitsPerComponent
		{
			get
			{
				return FBitsPerComponent;
			}
			set
			{
				FBitsPerComponent = value;
			}
		}

		public TSBPDFColorSpaceType ColorSpaceType
		{
			get
			{
				return FColorSpaceType;
			}
			set
			{
				FColorSpaceType = value;
			}
		}

		public bool Interpolate
		{
			get
			{
				return FInterpolate;
			}
			set
			{
				FInterpolate = value;
			}
		}

		public string ResourceName
		{
			get
			{
				return FResourceName;
			}
			set
			{
				FResourceName = value;
			}
		}
	}
}

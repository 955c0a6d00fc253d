/*
 * Wraps one PDF signature from the SBPDF library as a managed element: it owns its own
 * TElPDFSignature instance (PDFSig) plus extra fields for signature type, level, coverage,
 * timestamp data and custom attributes. SetSig fills the wrapper from a signature read out of a
 * document and derives SigType and SigLevel from its security handler. CopyTo pushes the stored
 * settings onto a target signature of a new document, adjusting widget offsets, the auto-sizing
 * flags and the pages the widget appears on. GetObjProperty and SetObjProperty expose further
 * settings as named string properties, and IsPropertyIgnored lists those same names. The
 * constructor creates PDFSig, NewObject frees and recreates it, and ReleaseObject frees it;
 * PDFSignatureList is the typed collection of these elements.
 */
using System;

namespace sbx240J
{
	[SecureBlackboxManagedComponent("PDFSignature", 2049, "")]
	public class PDFSignature : SignatureObject
	{
		/// <summary>
		/// Owned instance that most accessors read and write through. It is created in the
		/// constructor and in NewObject, and freed in NewObject and ReleaseObject, so accessors
		/// rely on it being live between those calls.
		/// </summary>
		public SBPDF.TElPDFSignature PDFSig;

		/// <summary>
		/// Defaults to 2. SetSig sets 1 for a plain public-key handler or PAdES type 0, 2 for PAdES
		/// type 1 and 3 for PAdES type 2; any other handler or type value leaves it unchanged.
		/// </summary>
		public int SigType;

		/// <summary>
		/// Kept apart from PDFSig.FullSignatureName. GetFullSignatureName returns this field, while
		/// SetSig writes the library's value only into PDFSig, so the two can differ.
		/// </summary>
		public string FullSigName;

		/// <summary>
		/// Defaults to 2. SetSig sets it to 1, 6 or 7 depending on the handler and on whether a
		/// signature policy is included.
		/// </summary>
		public int SigLevel;

		/// <summary>
		/// SetSig sets this when the source SignatureType equals 2. CopyTo only ever raises the
		/// target's SignatureType to 2 from it and never lowers it.
		/// </summary>
		public bool IsSignatureType2;

		/// <summary>
		/// Holds the int form of the source's CoverageEndsAt as read by SetSig. It is 0 until
		/// SetSig runs and -1 when reading or converting that value throws.
		/// </summary>
		public int CoverageEnd;

		public bool StateFlag;

		/// <summary>
		/// The DTS fields and the custom attribute strings are reached only through the named
		/// property accessors and are copied by AssignElement. SetObjProperty has no branch for the
		/// DTS names, so setting them goes to the base class.
		/// </summary>
		public long DTSAccuracy;

		public string DTSSerialNumber;

		public string DTSTSAName;

		public string DTSTime;

		public string CustomSignedAttributes;

		public string CustomUnsignedAttributes;

		/// <summary>
		/// Copies metadata, build properties and the widget settings from a signature read from a
		/// document into PDFSig. It then caches the signing time, coverage end and type flag, and
		/// picks SignatureValue, SigType and SigLevel from the handler type.
		/// </summary>
		public void SetSig(SBPDF.TElPDFSignature _Sig)
		{
			PDFSig.AuthorName = _Sig.AuthorName;
			PDFSig.Invisible = _Sig.Invisible;
			PDFSig.Location = _Sig.Location;
			PDFSig.Reason = _Sig.Reason;
			PDFSig.SignatureName = _Sig.SignatureName;
			PDFSig.FullSignatureName = _Sig.FullSignatureName;
			PDFSig.AlternateName = _Sig.AlternateName;
			PDFSig.MappingName = _Sig.MappingName;
			PDFSig.ContactInfo = _Sig.ContactInfo;
			PDFSig.AllowedChanges = _Sig.AllowedChanges;
			PDFSig.EmptyField = _Sig.EmptyField;
			// The byte array is cloned, so later changes to the source signature's buffer do not
			// reach PDFSig.
			PDFSig.CustomData = SBBufferUtils.__Global.CloneArray(_Sig.CustomData);
			// The signing time is stored in the inherited DateTime member, which CopyTo writes
			// back as SigningTime.
			DateTime = _Sig.SigningTime;
			// Any exception while reading or converting CoverageEndsAt is swallowed and recorded
			// as -1 rather than aborting the copy.
			try
			{
				CoverageEnd = (int)_Sig.CoverageEndsAt;
			}
			catch (Exception)
			{
				CoverageEnd = -1;
			}
			IsSignatureType2 = (_Sig.SignatureType == 2);
			// Build properties are copied into PDFSig's existing object rather than replacing it.
			_Sig.BuildProperties.CopyTo(PDFSig.BuildProperties);
			PDFSig.WidgetProps.AlgorithmInfo = _Sig.WidgetProps.AlgorithmInfo;
			PDFSig.WidgetProps.AutoFontSize = _Sig.WidgetProps.AutoFontSize;
			PDFSig.WidgetProps.AutoSize = _Sig.WidgetProps.AutoSize;
			PDFSig.WidgetProps.AutoPos = _Sig.WidgetProps.AutoPos;
			PDFSig.WidgetProps.AutoStretchBackground = _Sig.WidgetProps.AutoStretchBackground;
			PDFSig.WidgetProps.Header = _Sig.WidgetProps.Header;
			PDFSig.WidgetProps.HeightReal = _Sig.WidgetProps.HeightReal;
			PDFSig.WidgetProps.WidthReal = _Sig.WidgetProps.WidthReal;
			PDFSig.WidgetProps.Locked = _Sig.WidgetProps.Locked;
			PDFSig.WidgetProps.LockedContents = _Sig.WidgetProps.LockedContents;
			PDFSig.WidgetProps.NoRotate = _Sig.WidgetProps.NoRotate;
			PDFSig.WidgetProps.NoView = _Sig.WidgetProps.NoView;
			PDFSig.WidgetProps.NoZoom = _Sig.WidgetProps.NoZoom;
			PDFSig.WidgetProps.Print = _Sig.WidgetProps.Print;
			PDFSig.WidgetProps.ReadOnly = _Sig.WidgetProps.ReadOnly;
			PDFSig.WidgetProps.ToggleNoView = _Sig.WidgetProps.ToggleNoView;
			PDFSig.WidgetProps.ShowTimestamp = _Sig.WidgetProps.ShowTimestamp;
			PDFSig.WidgetProps.SignerInfo = _Sig.WidgetProps.SignerInfo;
			PDFSig.WidgetProps.OffsetXReal = _Sig.WidgetProps.OffsetXReal;
			PDFSig.WidgetProps.OffsetYReal = _Sig.WidgetProps.OffsetYReal;
			PDFSig.WidgetProps.TitleFontSize = _Sig.WidgetProps.TitleFontSize;
			PDFSig.WidgetProps.TimestampFontSize = _Sig.WidgetProps.TimestampFontSize;
			PDFSig.WidgetProps.SectionTitleFontSize = _Sig.WidgetProps.SectionTitleFontSize;
			PDFSig.WidgetProps.SectionTextFontSize = _Sig.WidgetProps.SectionTextFontSize;
			// Image bytes are cloned like CustomData, so the two signatures do not share the
			// buffer.
			PDFSig.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(_Sig.WidgetProps.Background.Data);
			PDFSig.WidgetProps.Background.Width = _Sig.WidgetProps.Background.Width;
			PDFSig.WidgetProps.Background.Height = _Sig.WidgetProps.Background.Height;
			PDFSig.WidgetProps.Background.ImageType = _Sig.WidgetProps.Background.ImageType;
			PDFSig.WidgetProps.Background.ColorSpaceType = _Sig.WidgetProps.Background.ColorSpaceType;
			PDFSig.WidgetProps.Background.BitsPerComponent = _Sig.WidgetProps.Background.BitsPerComponent;
			PDFSig.WidgetProps.Background.Interpolate = _Sig.WidgetProps.Background.Interpolate;
			PDFSig.WidgetProps.BackgroundStyle = _Sig.WidgetProps.BackgroundStyle;
			PDFSig.WidgetProps.StretchX = _Sig.WidgetProps.StretchX;
			PDFSig.WidgetProps.StretchY = _Sig.WidgetProps.StretchY;
			PDFSig.WidgetProps.Rotate = _Sig.WidgetProps.Rotate;
			PDFSig.WidgetProps.SignerCaption = _Sig.WidgetProps.SignerCaption;
			PDFSig.WidgetProps.AlgorithmCaption = _Sig.WidgetProps.AlgorithmCaption;
			PDFSig.WidgetProps.DateCaptionFormat = _Sig.WidgetProps.DateCaptionFormat;
			PDFSig.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(_Sig.WidgetProps.CustomAppearance);
			PDFSig.WidgetProps.HideDefaultText = _Sig.WidgetProps.HideDefaultText;
			PDFSig.WidgetProps.CompressWidgetData = _Sig.WidgetProps.CompressWidgetData;
			PDFSig.WidgetProps.CustomBackgroundContentStream = _Sig.WidgetProps.CustomBackgroundContentStream;
			PDFSig.WidgetProps.ShowVisualStatus = _Sig.WidgetProps.ShowVisualStatus;
			PDFSig.WidgetProps.CustomVisualStatusMatrix = _Sig.WidgetProps.CustomVisualStatusMatrix;
			PDFSig.WidgetProps.IgnoreExistingAppearance = _Sig.WidgetProps.IgnoreExistingAppearance;
			PDFSig.WidgetProps.BackgroundPosition = _Sig.WidgetProps.BackgroundPosition;
			PDFSig.WidgetProps.BackgroundOffsetX = _Sig.WidgetProps.BackgroundOffsetX;
			PDFSig.WidgetProps.BackgroundOffsetY = _Sig.WidgetProps.BackgroundOffsetY;
			PDFSig.WidgetProps.PositionAnchor = _Sig.WidgetProps.PositionAnchor;
			PDFSig.WidgetProps.AutoRotate = _Sig.WidgetProps.AutoRotate;
			PDFSig.WidgetProps.UseLegacyVisualStyle = _Sig.WidgetProps.UseLegacyVisualStyle;
			PDFSig.WidgetProps.AutoReverseRTLText = _Sig.WidgetProps.AutoReverseRTLText;
			PDFSig.WidgetProps.AutoReshapeArabicSymbols = _Sig.WidgetProps.AutoReshapeArabicSymbols;
			PDFSig.WidgetProps.CustomText.Assign(_Sig.WidgetProps.CustomText);
			PDFSig.WidgetProps.ShowOnAllPages = _Sig.WidgetProps.ShowOnAllPages;
			// The count is assigned before the per-page flags are written. The loop takes its
			// bound from the source, so indices 0 to count-1 are copied one by one.
			PDFSig.WidgetProps.PagesToPlaceOnCount = _Sig.WidgetProps.PagesToPlaceOnCount;
			int count = _Sig.WidgetProps.PagesToPlaceOnCount;
			for (int i = 0; i < count; i++)
			{
				PDFSig.WidgetProps[i] = _Sig.WidgetProps[i];
			}
			// Only public-key handlers supply a signature value. Any other handler gets empty
			// bytes and leaves SigType and SigLevel at their previous values.
			if (_Sig.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SignatureValue = SBBufferUtils.__Global.CloneArray((_Sig.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler).SignatureContents);
				if (_Sig.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
				{
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = _Sig.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
					// For PAdES type 1, the CMS count is checked before CMS[0] is indexed, so an
					// empty CMS gives level 6. If the first signature's policy is included the
					// level is 7, otherwise 6.
					if ((int)handler.PAdESSignatureType == 0)
					{
						SigType = 1;
						SigLevel = 1;
					}
					else if ((int)handler.PAdESSignatureType == 1)
					{
						SigType = 2;
						if (handler.CMS.SignatureCount > 0 && handler.CMS[0].SignaturePolicy.Included)
						{
							SigLevel = 7;
						}
						else
						{
							SigLevel = 6;
						}
					}
					else if ((int)handler.PAdESSignatureType == 2)
					{
						SigType = 3;
						SigLevel = 1;
					}
				}
				else
				{
					SigType = 1;
					SigLevel = 1;
				}
			}
			else
			{
				SignatureValue = Helpers.EmptyBytes();
			}
		}

		/// <summary>
		/// Writes the stored settings onto _Sig for _NewDoc. _IsYCoordTop turns negative offsets
		/// into distances from the page's far edge, and _InvisSignatureEventArgs, when given,
		/// drives AutoPos and per-page placement. Several plain copies are later overridden, so the
		/// order of steps matters.
		/// </summary>
		public void CopyTo(SBPDF.TElPDFSignature _Sig, SBPDF.TElPDFDocument _NewDoc, bool _IsYCoordTop, InvisibleSignatureEventArgs _InvisSignatureEventArgs)
		{
			_Sig.AuthorName = PDFSig.AuthorName;
			_Sig.Invisible = PDFSig.Invisible;
			_Sig.Location = PDFSig.Location;
			_Sig.Reason = PDFSig.Reason;
			_Sig.SignatureName = PDFSig.SignatureName;
			_Sig.AlternateName = PDFSig.AlternateName;
			_Sig.MappingName = PDFSig.MappingName;
			_Sig.ContactInfo = PDFSig.ContactInfo;
			_Sig.AllowedChanges = PDFSig.AllowedChanges;
			_Sig.EmptyField = PDFSig.EmptyField;
			_Sig.CustomData = SBBufferUtils.__Global.CloneArray(PDFSig.CustomData);
			_Sig.SigningTime = DateTime;
			// When the flag is false the target's SignatureType is left as it was, not reset.
			if (IsSignatureType2)
			{
				_Sig.SignatureType = 2;
			}
			// This value comes only from SetObjProperty or the library default, because SetSig
			// does not read it from the source.
			_Sig.MDPHashAlgorithm = PDFSig.MDPHashAlgorithm;
			PDFSig.BuildProperties.CopyTo(_Sig.BuildProperties);
			_Sig.WidgetProps.AlgorithmInfo = PDFSig.WidgetProps.AlgorithmInfo;
			_Sig.WidgetProps.AutoFontSize = PDFSig.WidgetProps.AutoFontSize;
			_Sig.WidgetProps.AutoSize = PDFSig.WidgetProps.AutoSize;
			_Sig.WidgetProps.AutoPos = PDFSig.WidgetProps.AutoPos;
			_Sig.WidgetProps.AutoStretchBackground = PDFSig.WidgetProps.AutoStretchBackground;
			_Sig.WidgetProps.Header = PDFSig.WidgetProps.Header;
			_Sig.WidgetProps.HeightReal = PDFSig.WidgetProps.HeightReal;
			_Sig.WidgetProps.WidthReal = PDFSig.WidgetProps.WidthReal;
			_Sig.WidgetProps.Locked = PDFSig.WidgetProps.Locked;
			_Sig.WidgetProps.LockedContents = PDFSig.WidgetProps.LockedContents;
			_Sig.WidgetProps.NoRotate = PDFSig.WidgetProps.NoRotate;
			_Sig.WidgetProps.NoView = PDFSig.WidgetProps.NoView;
			_Sig.WidgetProps.NoZoom = PDFSig.WidgetProps.NoZoom;
			_Sig.WidgetProps.Print = PDFSig.WidgetProps.Print;
			_Sig.WidgetProps.ReadOnly = PDFSig.WidgetProps.ReadOnly;
			_Sig.WidgetProps.ToggleNoView = PDFSig.WidgetProps.ToggleNoView;
			_Sig.WidgetProps.ShowTimestamp = PDFSig.WidgetProps.ShowTimestamp;
			_Sig.WidgetProps.SignerInfo = PDFSig.WidgetProps.SignerInfo;
			// With _IsYCoordTop, a negative X offset is measured from the right edge of the first
			// page. For example, width 612 and offset -100 give 512. With no pages the offset
			// becomes 100, and otherwise the value is copied unchanged.
			if (PDFSig.WidgetProps.OffsetXReal < 0.0 && _IsYCoordTop)
			{
				if (_NewDoc.PageInfoCount > 0)
				{
					_Sig.WidgetProps.OffsetXReal = _NewDoc[0].Width + PDFSig.WidgetProps.OffsetXReal;
				}
				else
				{
					_Sig.WidgetProps.OffsetXReal = -PDFSig.WidgetProps.OffsetXReal;
				}
			}
			else
			{
				_Sig.WidgetProps.OffsetXReal = PDFSig.WidgetProps.OffsetXReal;
			}
			// The same conversion applies vertically. For example, first page height 792 and
			// offset -50 give 742.
			if (PDFSig.WidgetProps.OffsetYReal < 0.0 && _IsYCoordTop)
			{
				if (_NewDoc.PageInfoCount > 0)
				{
					_Sig.WidgetProps.OffsetYReal = _NewDoc[0].Height + PDFSig.WidgetProps.OffsetYReal;
				}
				else
				{
					_Sig.WidgetProps.OffsetYReal = -PDFSig.WidgetProps.OffsetYReal;
				}
			}
			else
			{
				_Sig.WidgetProps.OffsetYReal = PDFSig.WidgetProps.OffsetYReal;
			}
			// This must follow the AutoPos copy above. It tests the stored offsets, so negative
			// offsets converted above do not switch AutoPos off, while any positive offset or a
			// non-zero page mapping style does.
			if (PDFSig.WidgetProps.OffsetXReal > 0.0 || PDFSig.WidgetProps.OffsetYReal > 0.0 || (_InvisSignatureEventArgs != null && _InvisSignatureEventArgs.PageMappingStyle != 0))
			{
				_Sig.WidgetProps.AutoPos = false;
			}
			// This overrides the AutoSize copied earlier whenever either stored dimension is
			// positive.
			if (PDFSig.WidgetProps.WidthReal > 0.0 || PDFSig.WidgetProps.HeightReal > 0.0)
			{
				_Sig.WidgetProps.AutoSize = false;
			}
			_Sig.WidgetProps.TitleFontSize = PDFSig.WidgetProps.TitleFontSize;
			_Sig.WidgetProps.TimestampFontSize = PDFSig.WidgetProps.TimestampFontSize;
			_Sig.WidgetProps.SectionTitleFontSize = PDFSig.WidgetProps.SectionTitleFontSize;
			_Sig.WidgetProps.SectionTextFontSize = PDFSig.WidgetProps.SectionTextFontSize;
			// Sizes at or below 1E-05, zero included, count as unset. Any larger size disables
			// automatic font sizing, overriding the earlier copy.
			if (_Sig.WidgetProps.TitleFontSize > 1E-05 || _Sig.WidgetProps.TimestampFontSize > 1E-05 || _Sig.WidgetProps.SectionTitleFontSize > 1E-05 || _Sig.WidgetProps.SectionTextFontSize > 1E-05)
			{
				_Sig.WidgetProps.AutoFontSize = false;
			}
			_Sig.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(PDFSig.WidgetProps.Background.Data);
			_Sig.WidgetProps.Background.Width = PDFSig.WidgetProps.Background.Width;
			_Sig.WidgetProps.Background.Height = PDFSig.WidgetProps.Background.Height;
			_Sig.WidgetProps.Background.ImageType = PDFSig.WidgetProps.Background.ImageType;
			_Sig.WidgetProps.Background.ColorSpaceType = PDFSig.WidgetProps.Background.ColorSpaceType;
			_Sig.WidgetProps.Background.BitsPerComponent = PDFSig.WidgetProps.Background.BitsPerComponent;
			_Sig.WidgetProps.Background.Interpolate = PDFSig.WidgetProps.Background.Interpolate;
			_Sig.WidgetProps.BackgroundStyle = PDFSig.WidgetProps.BackgroundStyle;
			_Sig.WidgetProps.StretchX = PDFSig.WidgetProps.StretchX;
			_Sig.WidgetProps.StretchY = PDFSig.WidgetProps.StretchY;
			_Sig.WidgetProps.Rotate = PDFSig.WidgetProps.Rotate;
			_Sig.WidgetProps.SignerCaption = PDFSig.WidgetProps.SignerCaption;
			_Sig.WidgetProps.AlgorithmCaption = PDFSig.WidgetProps.AlgorithmCaption;
			_Sig.WidgetProps.DateCaptionFormat = PDFSig.WidgetProps.DateCaptionFormat;
			_Sig.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(PDFSig.WidgetProps.CustomAppearance);
			_Sig.WidgetProps.HideDefaultText = PDFSig.WidgetProps.HideDefaultText;
			_Sig.WidgetProps.CompressWidgetData = PDFSig.WidgetProps.CompressWidgetData;
			_Sig.WidgetProps.CustomBackgroundContentStream = PDFSig.WidgetProps.CustomBackgroundContentStream;
			_Sig.WidgetProps.ShowVisualStatus = PDFSig.WidgetProps.ShowVisualStatus;
			_Sig.WidgetProps.CustomVisualStatusMatrix = PDFSig.WidgetProps.CustomVisualStatusMatrix;
			_Sig.WidgetProps.IgnoreExistingAppearance = PDFSig.WidgetProps.IgnoreExistingAppearance;
			_Sig.WidgetProps.BackgroundPosition = PDFSig.WidgetProps.BackgroundPosition;
			_Sig.WidgetProps.BackgroundOffsetX = PDFSig.WidgetProps.BackgroundOffsetX;
			_Sig.WidgetProps.BackgroundOffsetY = PDFSig.WidgetProps.BackgroundOffsetY;
			_Sig.WidgetProps.PositionAnchor = PDFSig.WidgetProps.PositionAnchor;
			_Sig.WidgetProps.AutoRotate = PDFSig.WidgetProps.AutoRotate;
			_Sig.WidgetProps.UseLegacyVisualStyle = PDFSig.WidgetProps.UseLegacyVisualStyle;
			_Sig.WidgetProps.AutoReverseRTLText = PDFSig.WidgetProps.AutoReverseRTLText;
			_Sig.WidgetProps.AutoReshapeArabicSymbols = PDFSig.WidgetProps.AutoReshapeArabicSymbols;
			_Sig.WidgetProps.CustomText.Assign(PDFSig.WidgetProps.CustomText);
			// The mask is copied only when its data is non-empty. A null Data makes the comparison
			// false, so the mask is skipped.
			if (PDFSig.WidgetProps.Background.MaskImage.Data?.Length > 0)
			{
				_Sig.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(PDFSig.WidgetProps.Background.MaskImage.Data);
				_Sig.WidgetProps.Background.MaskImage.Width = PDFSig.WidgetProps.Background.MaskImage.Width;
				_Sig.WidgetProps.Background.MaskImage.Height = PDFSig.WidgetProps.Background.MaskImage.Height;
				_Sig.WidgetProps.Background.MaskImage.ImageType = PDFSig.WidgetProps.Background.MaskImage.ImageType;
				_Sig.WidgetProps.Background.MaskImage.ColorSpaceType = PDFSig.WidgetProps.Background.MaskImage.ColorSpaceType;
				_Sig.WidgetProps.Background.MaskImage.BitsPerComponent = PDFSig.WidgetProps.Background.MaskImage.BitsPerComponent;
				_Sig.WidgetProps.Background.MaskImage.Interpolate = PDFSig.WidgetProps.Background.MaskImage.Interpolate;
			}
			// Each image is deep-copied into a fresh TElPDFImage. Images already added to the
			// target stay there if a later one fails.
			int count = PDFSig.WidgetProps.Images.Count;
			for (int i = 0; i < count; i++)
			{
				SBPDF.TElPDFImage image = new SBPDF.TElPDFImage();
				// A failed copy frees the fresh image and rethrows, so it is neither added nor
				// kept. An entry that is not a TElPDFImage yields null from as, and its CopyTo
				// call throws into this same handler.
				try
				{
					(PDFSig.WidgetProps.Images[i] as SBPDF.TElPDFImage).CopyTo(image);
					_Sig.WidgetProps.Images.Add(image);
				}
				catch (Exception)
				{
					// FreeObject takes an object by ref, so the image passes through an object
					// variable and is cast back.
					object imageObject = image;
					Helpers.FreeObject(ref imageObject);
					image = (SBPDF.TElPDFImage)imageObject;
					throw;
				}
			}
			// Without event args, the target's per-page flags and ShowOnAllPages are not changed
			// here. CopyTo does not copy them from PDFSig either.
			if (_InvisSignatureEventArgs != null)
			{
				// "all" or "*", compared case-insensitively, selects every page.
				if (!SBStrUtils.__Global.StringEqualsIgnoreCase(_InvisSignatureEventArgs.PagesToSignVisibly, "all") && !SBStrUtils.__Global.StringEqualsIgnoreCase(_InvisSignatureEventArgs.PagesToSignVisibly, "*"))
				{
					string text = SBStrUtils.__Global.StringToLower(_InvisSignatureEventArgs.PagesToSignVisibly);
					text = SBStrUtils.__Global.StringReplace(text, "first", "0");
					// Keywords become zero-based indices using the target's page count. With 5
					// pages, "first,last" becomes "0,4"; with 0 pages, "last" becomes "-1".
					text = SBStrUtils.__Global.StringReplace(text, "last", SBStrUtils.__Global.IntToStr(_Sig.WidgetProps.PagesToPlaceOnCount - 1));
					int[] pages = Helpers.ParsePageList(text);
					// A non-empty list first clears every flag and then sets only the in-range
					// indices, silently dropping others. If none lands in range, ShowOnAllPages is
					// turned off. A null or empty list only turns ShowOnAllPages off and leaves
					// the flags as they were.
					if (pages?.Length > 0)
					{
						count = _Sig.WidgetProps.PagesToPlaceOnCount;
						for (int i = 0; i < count; i++)
						{
							_Sig.WidgetProps[i] = false;
						}
						bool placed = false;
						for (int i = 0; i < pages.Length; i++)
						{
							if (pages[i] >= 0 && pages[i] < _Sig.WidgetProps.PagesToPlaceOnCount)
							{
								_Sig.WidgetProps[pages[i]] = true;
								placed = true;
							}
						}
						if (!placed)
						{
							_Sig.WidgetProps.ShowOnAllPages = false;
						}
					}
					else
					{
						_Sig.WidgetProps.ShowOnAllPages = false;
					}
				}
				else
				{
					count = _Sig.WidgetProps.PagesToPlaceOnCount;
					for (int i = 0; i < count; i++)
					{
						_Sig.WidgetProps[i] = true;
					}
					_Sig.WidgetProps.ShowOnAllPages = true;
				}
			}
		}

		public string GetAuthor()
		{
			return PDFSig.AuthorName;
		}

		public void SetAuthor(string value)
		{
			PDFSig.AuthorName = value;
		}

		public string GetLocation()
		{
			return PDFSig.Location;
		}

		public void SetLocation(string value)
		{
			PDFSig.Location = value;
		}

		public string GetReason()
		{
			return PDFSig.Reason;
		}

		public void SetReason(string value)
		{
			PDFSig.Reason = value;
		}

		/// <summary>
		/// This reads the wrapper's own FullSigName, whereas FullSignatureName2 returns the
		/// library's FullSignatureName.
		/// </summary>
		public string GetFullSignatureName()
		{
			return FullSigName;
		}

		public void SetFullSignatureName(string value)
		{
			FullSigName = value;
		}

		public string GetSignatureName()
		{
			return PDFSig.SignatureName;
		}

		public void SetSignatureName(string value)
		{
			PDFSig.SignatureName = value;
		}

		public string FullSignatureName2()
		{
			return PDFSig.FullSignatureName;
		}

		public int GetSignatureType()
		{
			return SigType;
		}

		/// <summary>
		/// The value is stored without range checking; the attribute only names the enumeration it
		/// belongs to.
		/// </summary>
		public void SetSignatureType([EnumName("PDFSignatureTypes")] int value)
		{
			SigType = value;
		}

		public int GetSignatureLevel()
		{
			return SigLevel;
		}

		public void SetSignatureLevel([EnumName("PAdESSignatureLevels")] int value)
		{
			SigLevel = value;
		}

		public string GetContactInfo()
		{
			return PDFSig.ContactInfo;
		}

		public void SetContactInfo(string value)
		{
			PDFSig.ContactInfo = value;
		}

		public int GetAllowedChanges()
		{
			return PDFSig.AllowedChanges;
		}

		/// <summary>
		/// Only bits 1 and 2 survive: 7 becomes 3 and 4 becomes 0. AssignElement goes through this
		/// setter as well.
		/// </summary>
		public void SetAllowedChanges([EnumName("PDFSignatureAllowedChange")] int value)
		{
			short num = 0;
			if ((value & 1) != 0)
			{
				num |= 1;
			}
			if ((value & 2) != 0)
			{
				num |= 2;
			}
			PDFSig.AllowedChanges = num;
		}

		public bool GetEmptyField()
		{
			return PDFSig.EmptyField;
		}

		public void SetEmptyField(bool value)
		{
			PDFSig.EmptyField = value;
		}

		/// <summary>
		/// This returns PDFSig's array itself, so callers that change it change the stored data.
		/// The setter, by contrast, clones its input.
		/// </summary>
		public byte[] GetCustomData()
		{
			return PDFSig.CustomData;
		}

		public void SetCustomData(byte[] value)
		{
			PDFSig.CustomData = SBBufferUtils.__Global.CloneArray(value);
		}

		public bool GetHasSignatureType2()
		{
			return IsSignatureType2;
		}

		public void SetHasSignatureType2(bool value)
		{
			IsSignatureType2 = value;
		}

		/// <summary>
		/// Returns the value cached by SetSig rather than asking the library.
		/// </summary>
		public int CoverageEndsAt()
		{
			return CoverageEnd;
		}

		/// <summary>
		/// These integer widget accessors use the library's integer properties. The named
		/// properties WidgetHeight, WidgetWidth, WidgetOffsetX and WidgetOffsetY in GetObjProperty
		/// and SetObjProperty use the Real variants instead.
		/// </summary>
		public int WidgetHeight()
		{
			return PDFSig.WidgetProps.Height;
		}

		public void SetWidgetHeight(int value)
		{
			PDFSig.WidgetProps.Height = value;
		}

		public int WidgetWidth()
		{
			return PDFSig.WidgetProps.Width;
		}

		public void SetWidgetWidth(int value)
		{
			PDFSig.WidgetProps.Width = value;
		}

		public int WidgetOffsetX()
		{
			return PDFSig.WidgetProps.OffsetX;
		}

		public void SetWidgetOffsetX(int value)
		{
			PDFSig.WidgetProps.OffsetX = value;
		}

		public int WidgetOffsetY()
		{
			return PDFSig.WidgetProps.OffsetY;
		}

		public void SetWidgetOffsetY(int value)
		{
			PDFSig.WidgetProps.OffsetY = value;
		}

		/// <summary>
		/// An invisible signature reports page -1 whatever PDFSig.Page holds.
		/// </summary>
		public int WidgetPage()
		{
			if (PDFSig.Invisible)
			{
				return -1;
			}
			return PDFSig.Page;
		}

		/// <summary>
		/// Adds these names to the base class's ignored set. Each of them has a branch in
		/// GetObjProperty, so a new named property needs entries in this list and in the accessors.
		/// </summary>
		protected internal override bool IsPropertyIgnored(string PropName)
		{
			return base.IsPropertyIgnored(PropName)
				|| Helpers.SameText(PropName, "DTSAccuracy")
				|| Helpers.SameText(PropName, "DTSSerialNumber")
				|| Helpers.SameText(PropName, "DTSTSAName")
				|| Helpers.SameText(PropName, "DTSTime")
				|| Helpers.SameText(PropName, "CustomSignedAttributes")
				|| Helpers.SameText(PropName, "CustomUnsignedAttributes")
				|| Helpers.SameText(PropName, "WidgetHeight")
				|| Helpers.SameText(PropName, "WidgetWidth")
				|| Helpers.SameText(PropName, "WidgetOffsetX")
				|| Helpers.SameText(PropName, "WidgetOffsetY")
				|| Helpers.SameText(PropName, "BuildProperties")
				|| Helpers.SameText(PropName, "BuildApplicationName")
				|| Helpers.SameText(PropName, "BuildApplicationVersion")
				|| Helpers.SameText(PropName, "MDPHashAlgorithm")
				|| Helpers.SameText(PropName, "AlternateName")
				|| Helpers.SameText(PropName, "MappingName");
		}

		/// <summary>
		/// Names are matched with Helpers.SameText, and most values are encoded through the default
		/// PropertyConverter. Unmatched names fall through to the base class.
		/// </summary>
		protected internal override string GetObjProperty(string PropName)
		{
			if (Helpers.SameText(PropName, "DTSAccuracy"))
			{
				return PropertyConverter.Default.Get().Encode(DTSAccuracy);
			}
			if (Helpers.SameText(PropName, "DTSSerialNumber"))
			{
				return PropertyConverter.Default.Get().Encode(DTSSerialNumber);
			}
			if (Helpers.SameText(PropName, "DTSTSAName"))
			{
				return PropertyConverter.Default.Get().Encode(DTSTSAName);
			}
			if (Helpers.SameText(PropName, "DTSTime"))
			{
				return PropertyConverter.Default.Get().Encode(DTSTime);
			}
			if (Helpers.SameText(PropName, "CustomSignedAttributes"))
			{
				return PropertyConverter.Default.Get().Encode(CustomSignedAttributes);
			}
			if (Helpers.SameText(PropName, "CustomUnsignedAttributes"))
			{
				return PropertyConverter.Default.Get().Encode(CustomUnsignedAttributes);
			}
			if (Helpers.SameText(PropName, "WidgetHeight"))
			{
				return PropertyConverter.Default.Get().Encode(PDFSig.WidgetProps.HeightReal);
			}
			if (Helpers.SameText(PropName, "WidgetWidth"))
			{
				return PropertyConverter.Default.Get().Encode(PDFSig.WidgetProps.WidthReal);
			}
			if (Helpers.SameText(PropName, "WidgetOffsetX"))
			{
				return PropertyConverter.Default.Get().Encode(PDFSig.WidgetProps.OffsetXReal);
			}
			if (Helpers.SameText(PropName, "WidgetOffsetY"))
			{
				return PropertyConverter.Default.Get().Encode(PDFSig.WidgetProps.OffsetYReal);
			}
			if (Helpers.SameText(PropName, "BuildProperties"))
			{
				return PropertyConverter.Default.Get().Encode(PDFBuildPropertiesSerializer.Save(PDFSig.BuildProperties));
			}
			if (Helpers.SameText(PropName, "BuildApplicationName"))
			{
				return PropertyConverter.Default.Get().Encode(PDFSig.BuildProperties.Application.ModuleName);
			}
			if (Helpers.SameText(PropName, "BuildApplicationVersion"))
			{
				// RevisionNumberEx is preferred when present. Otherwise a non-zero RevisionNumber
				// is encoded as a number, for example 5, and if both are empty an encoded empty
				// string is returned.
				if (Helpers.IsEmptyStr(PDFSig.BuildProperties.Application.RevisionNumberEx))
				{
					if (PDFSig.BuildProperties.Application.RevisionNumber != 0)
					{
						long revision = PDFSig.BuildProperties.Application.RevisionNumber;
						return PropertyConverter.Default.Get().Encode(revision);
					}
					return PropertyConverter.Default.Get().Encode("");
				}
				return PropertyConverter.Default.Get().Encode(PDFSig.BuildProperties.Application.RevisionNumberEx);
			}
			// This branch returns a plain string, not an encoded one. Codes 1, 2, 253 and 254 map
			// to names and anything else gives "Unknown", which SetObjProperty rejects, so only
			// the four names round-trip.
			if (Helpers.SameText(PropName, "MDPHashAlgorithm"))
			{
				if (PDFSig.MDPHashAlgorithm == 1)
				{
					return "MD5";
				}
				if (PDFSig.MDPHashAlgorithm == 2)
				{
					return "SHA1";
				}
				if (PDFSig.MDPHashAlgorithm == 253)
				{
					return "auto";
				}
				if (PDFSig.MDPHashAlgorithm == 254)
				{
					return "none";
				}
				return "Unknown";
			}
			if (Helpers.SameText(PropName, "AlternateName"))
			{
				return PropertyConverter.Default.Get().Encode(PDFSig.AlternateName);
			}
			if (Helpers.SameText(PropName, "MappingName"))
			{
				return PropertyConverter.Default.Get().Encode(PDFSig.MappingName);
			}
			return base.GetObjProperty(PropName);
		}

		/// <summary>
		/// Decodes the string and writes it into the wrapper or PDFSig. Numeric widget values are
		/// decoded with 0.0 passed as the fallback argument, and unmatched names, the DTS ones
		/// included, go to the base class.
		/// </summary>
		protected internal override void SetObjProperty(string PropName, string Value)
		{
			if (Helpers.SameText(PropName, "CustomSignedAttributes"))
			{
				CustomSignedAttributes = PropertyConverter.Default.Get().Decode(Value);
			}
			else if (Helpers.SameText(PropName, "CustomUnsignedAttributes"))
			{
				CustomUnsignedAttributes = PropertyConverter.Default.Get().Decode(Value);
			}
			else if (Helpers.SameText(PropName, "WidgetHeight"))
			{
				PDFSig.WidgetProps.HeightReal = PropertyConverter.Default.Get().DecodeDouble(Value, 0.0);
			}
			else if (Helpers.SameText(PropName, "WidgetWidth"))
			{
				PDFSig.WidgetProps.WidthReal = PropertyConverter.Default.Get().DecodeDouble(Value, 0.0);
			}
			else if (Helpers.SameText(PropName, "WidgetOffsetX"))
			{
				PDFSig.WidgetProps.OffsetXReal = PropertyConverter.Default.Get().DecodeDouble(Value, 0.0);
			}
			else if (Helpers.SameText(PropName, "WidgetOffsetY"))
			{
				PDFSig.WidgetProps.OffsetYReal = PropertyConverter.Default.Get().DecodeDouble(Value, 0.0);
			}
			else if (Helpers.SameText(PropName, "BuildProperties"))
			{
				// The serialized text is loaded into PDFSig's existing BuildProperties object.
				PDFBuildPropertiesSerializer.Load(PropertyConverter.Default.Get().Decode(Value), PDFSig.BuildProperties);
			}
			else if (Helpers.SameText(PropName, "BuildApplicationName"))
			{
				PDFSig.BuildProperties.Application.ModuleName = PropertyConverter.Default.Get().Decode(Value);
			}
			else if (Helpers.SameText(PropName, "BuildApplicationVersion"))
			{
				// Only RevisionNumberEx is set, and the getter prefers it, so reading the property
				// back returns this string.
				PDFSig.BuildProperties.Application.RevisionNumberEx = PropertyConverter.Default.Get().Decode(Value);
			}
			else if (Helpers.SameText(PropName, "MDPHashAlgorithm"))
			{
				if (Helpers.SameText(Value, "MD5"))
				{
					PDFSig.MDPHashAlgorithm = 1;
				}
				else if (Helpers.SameText(Value, "SHA1"))
				{
					PDFSig.MDPHashAlgorithm = 2;
				}
				else if (Helpers.SameText(Value, "auto"))
				{
					PDFSig.MDPHashAlgorithm = 253;
				}
				else if (Helpers.SameText(Value, "none"))
				{
					PDFSig.MDPHashAlgorithm = 254;
				}
				else
				{
					// Any other name raises error 1048577 and leaves the algorithm unchanged.
					Helpers.RaiseError(1048577, "Invalid value");
				}
			}
			else if (Helpers.SameText(PropName, "AlternateName"))
			{
				PDFSig.AlternateName = PropertyConverter.Default.Get().Decode(Value);
			}
			else if (Helpers.SameText(PropName, "MappingName"))
			{
				PDFSig.MappingName = PropertyConverter.Default.Get().Decode(Value);
			}
			else
			{
				base.SetObjProperty(PropName, Value);
			}
		}

		/// <summary>
		/// Factory used by the managed-element framework to make a fresh signature wrapper.
		/// </summary>
		public override ManagedElement NewElement()
		{
			return new PDFSignature();
		}

		/// <summary>
		/// Copies from another PDFSignature, raising a class mismatch for any other type. It copies
		/// metadata through the setters, the four real-valued widget dimensions, and the extra
		/// fields, then calls the base class last. The remaining widget settings and the build
		/// properties are not copied.
		/// </summary>
		public override void AssignElement(ManagedElement Source)
		{
			if (!(Source is PDFSignature))
			{
				Helpers.RaiseClassMismatch();
			}
			PDFSignature source = Source as PDFSignature;
			SetAuthor(source.Author);
			SetLocation(source.Location);
			SetReason(source.Reason);
			SetFullSignatureName(source.FullSignatureName);
			SetSignatureName(source.SignatureName);
			PDFSig.AlternateName = source.PDFSig.AlternateName;
			PDFSig.MappingName = source.PDFSig.MappingName;
			SetSignatureType(source.SignatureType);
			SetSignatureLevel(source.SignatureLevel);
			SetContactInfo(source.ContactInfo);
			SetAllowedChanges(source.AllowedChanges);
			SetEmptyField(source.EmptyField);
			SetCustomData(source.CustomData);
			SetHasSignatureType2(source.HasSignatureType2);
			PDFSig.WidgetProps.HeightReal = source.PDFSig.WidgetProps.HeightReal;
			PDFSig.WidgetProps.WidthReal = source.PDFSig.WidgetProps.WidthReal;
			PDFSig.WidgetProps.OffsetXReal = source.PDFSig.WidgetProps.OffsetXReal;
			PDFSig.WidgetProps.OffsetYReal = source.PDFSig.WidgetProps.OffsetYReal;
			CoverageEnd = source.CoverageEnd;
			FullSigName = source.FullSigName;
			SigLevel = source.SigLevel;
			IsSignatureType2 = source.IsSignatureType2;
			CoverageEnd = source.CoverageEnd;
			StateFlag = source.StateFlag;
			DTSAccuracy = source.DTSAccuracy;
			DTSSerialNumber = source.DTSSerialNumber;
			DTSTSAName = source.DTSTSAName;
			DTSTime = source.DTSTime;
			CustomSignedAttributes = source.CustomSignedAttributes;
			CustomUnsignedAttributes = source.CustomUnsignedAttributes;
			base.AssignElement(Source);
		}

		/// <summary>
		/// Frees the current PDFSig, creates a new one, and restores the same defaults as the
		/// constructor, so the two lists of defaults must stay in step.
		/// </summary>
		public override void NewObject()
		{
			base.NewObject();
			object sigObject = PDFSig;
			Helpers.FreeObject(ref sigObject);
			PDFSig = (SBPDF.TElPDFSignature)sigObject;
			PDFSig = new SBPDF.TElPDFSignature(null);
			FullSigName = "";
			SigLevel = 2;
			SigType = 2;
			IsSignatureType2 = false;
			CoverageEnd = 0;
			StateFlag = false;
			DTSAccuracy = 0L;
			DTSSerialNumber = "";
			DTSTSAName = "";
			DTSTime = "";
			CustomSignedAttributes = "";
			CustomUnsignedAttributes = "";
		}

		/// <summary>
		/// Starts with a fresh library signature and defaults of type 2 and level 2, with empty
		/// strings and zero coverage.
		/// </summary>
		public PDFSignature()
		{
			PDFSig = new SBPDF.TElPDFSignature(null);
			FullSigName = "";
			SigLevel = 2;
			SigType = 2;
			IsSignatureType2 = false;
			CoverageEnd = 0;
			StateFlag = false;
			DTSAccuracy = 0L;
			DTSSerialNumber = "";
			DTSTSAName = "";
			DTSTime = "";
			CustomSignedAttributes = "";
			CustomUnsignedAttributes = "";
		}

		/// <summary>
		/// PDFSig is freed before the base release runs. Afterwards it holds whatever FreeObject
		/// leaves in the reference, until NewObject recreates it.
		/// </summary>
		public override void ReleaseObject()
		{
			object sigObject = PDFSig;
			Helpers.FreeObject(ref sigObject);
			PDFSig = (SBPDF.TElPDFSignature)sigObject;
			base.ReleaseObject();
		}

		/// <summary>
		/// These wrapper properties are read-only and call the getters. SignatureName is the only
		/// one that also has a setter.
		/// </summary>
		public string Author
		{
			get { return GetAuthor(); }
		}

		public string Location
		{
			get { return GetLocation(); }
		}

		public string Reason
		{
			get { return GetReason(); }
		}

		public string FullSignatureName
		{
			get { return GetFullSignatureName(); }
		}

		public string SignatureName
		{
			get { return GetSignatureName(); }
			set { SetSignatureName(value); }
		}

		public int SignatureType
		{
			get { return GetSignatureType(); }
		}

		public int SignatureLevel
		{
			get { return GetSignatureLevel(); }
		}

		public string ContactInfo
		{
			get { return GetContactInfo(); }
		}

		public int AllowedChanges
		{
			get { return GetAllowedChanges(); }
		}

		public bool EmptyField
		{
			get { return GetEmptyField(); }
		}

		public byte[] CustomData
		{
			get { return GetCustomData(); }
		}

		public bool HasSignatureType2
		{
			get { return GetHasSignatureType2(); }
		}

		/// <summary>
		/// Hands out the owned library instance itself, so changes through it affect this wrapper.
		/// ExposedProperty(false) marks it as not exposed as a property.
		/// </summary>
		[ExposedProperty(false)]
		public SBPDF.TElPDFSignature Signature
		{
			get { return PDFSig; }
		}
	}

	/// <summary>
	/// A typed list whose items are created by NewItem as PDFSignature elements.
	/// </summary>
	[SecureBlackboxManagedComponentCollection("PDFSignatureList", "PDFSignature")]
	public class PDFSignatureList : ManagedElementList, System.Collections.IList
	{
		public override ManagedList NewList()
		{
			return new PDFSignatureList();
		}

		public override ManagedElement NewItem()
		{
			return new PDFSignature();
		}

		/// <summary>
		/// Casts the stored element, so an element of another type throws InvalidCastException.
		/// </summary>
		public PDFSignature GetItem(int index)
		{
			return (PDFSignature)GetElement(index);
		}

		public PDFSignatureList()
		{
		}

		public override void ReleaseObject()
		{
			base.ReleaseObject();
		}

		/// <summary>
		/// Rejects any list that is not a PDFSignatureList before the base class copies the items.
		/// </summary>
		public override void AssignList(ManagedList Source)
		{
			if (!(Source is PDFSignatureList))
			{
				Helpers.RaiseClassMismatch();
			}
			base.AssignList(Source);
		}
	}
}

/*
 * Keeps a PDF signature object in FSignature, together with the settings and validation results
 * that object does not hold, and moves this state to and from library signatures. AssignSignature
 * reads a library signature into the wrapper and works out certificationSignature, signatureLevel,
 * coverageEndsAt and a cloned copy of the signature contents. AssignToSignature writes the wrapper
 * back onto a destination signature. Along the way it resolves negative widget offsets against the
 * first page and takes page placement from an associated widget. CopyFrom clones one wrapper into
 * another, mostly through the setters. The constructor creates FSignature and ReleaseNative frees
 * it, so FSignature must not be used after ReleaseNative.
 */
using System;

using SBPDF;
using SBPDFSecurity;
using SBX509;

namespace CadesSigning
{
	/// <summary>
	/// Joins a library signature object, which holds the author, reason, widget appearance and
	/// signing time, to fields of its own for level, policy, content id and validation results.
	/// Most named properties forward to Get/Set methods that read or write one of these two places.
	/// </summary>
	[
	ElementInfo("PDFSignature", 2049, "")
	]
	public class SignatureWrapper : SettingsItem
	{
		/// <summary>
		/// Created in the constructor and freed in ReleaseNative. Most getters and setters act on
		/// this object directly, so its lifetime bounds the wrapper's usefulness.
		/// </summary>
		public TElPDFSignature FSignature;
		public string signatureTitle;
		/// <summary>
		/// AssignSignature sets this to 0 for pastBasic or a non-advanced public-key handler, 1 or
		/// 2 for pastEnhanced, and 4 for pastDocumentTimestamp. Otherwise it keeps the value set
		/// through SetSignatureLevel.
		/// </summary>
		public int signatureLevel;
		/// <summary>
		/// True only when AssignSignature saw SignatureType 2. AssignToSignature writes it back as
		/// SignatureType 2.
		/// </summary>
		public bool certificationSignature;
		/// <summary>
		/// Holds the policy identifier in encoded OID form. An empty array reads back as "" through
		/// GetPolicyId.
		/// </summary>
		public byte[] policyIdBytes;
		public string displayName;
		public byte[] contentIdBytes;
		/// <summary>
		/// Starts at 0. AssignSignature stores -1 when the source signature's CoverageEndsAt cannot
		/// be read or cast.
		/// </summary>
		public int coverageEndsAt;
		public string signingTimeText;
		public DateTime signingDate;
		public string hashAlgorithm;
		/// <summary>
		/// Filled only from a public-key security handler. For any other handler AssignSignature
		/// leaves it empty.
		/// </summary>
		public byte[] signatureContents;
		public int validityCode;
		public bool isValidated;
		public int signatureValidityCode;
		/// <summary>
		/// Starts as cvChainUnvalidated. ChainValidity exposes it only after conversion by
		/// AlgorithmMapper.ConvertCertificateValidity.
		/// </summary>
		public TSBCertificateValidity FChainValidationResult;
		public int chainResultCode;
		public string validationMessage;
		public bool placeholderFlag;
		public bool isLoaded;
		public long placeholderTicks;
		public string placeholderText;
		public string placeholderNote;
		public string placeholderLabel;

		/// <summary>
		/// Copies a library signature into FSignature field by field. Byte arrays are cloned, while
		/// BuildProperties and CustomText are copied into FSignature's existing objects. It then
		/// derives the wrapper-only fields from the source's type and security handler.
		/// </summary>
		public void AssignSignature(TElPDFSignature Source)
		{
			FSignature.AuthorName = Source.AuthorName;
			FSignature.Invisible = Source.Invisible;
			FSignature.Location = Source.Location;
			FSignature.Reason = Source.Reason;
			FSignature.SignatureName = Source.SignatureName;
			FSignature.FullSignatureName = Source.FullSignatureName;
			FSignature.ContactInfo = Source.ContactInfo;
			FSignature.AllowedChanges = Source.AllowedChanges;
			FSignature.EmptyField = Source.EmptyField;
			// Cloning gives FSignature its own buffer, so later edits to Source.CustomData do not
			// show through the wrapper.
			FSignature.CustomData = SBBufferUtils.__Global.CloneArray(Source.CustomData);
			FSignature.SigningTime = Source.SigningTime;
			// Reading or casting CoverageEndsAt may throw. Any exception becomes -1, which callers
			// can tell apart from the constructor's default of 0.
			try
			{
				coverageEndsAt = (int)Source.CoverageEndsAt;
			}
			catch (Exception)
			{
				coverageEndsAt = -1;
			}
			certificationSignature = Source.SignatureType == 2;
			// CopyTo fills FSignature's existing BuildProperties object instead of sharing
			// Source's object.
			Source.BuildProperties.CopyTo(FSignature.BuildProperties);
			FSignature.WidgetProps.AlgorithmInfo = Source.WidgetProps.AlgorithmInfo;
			FSignature.WidgetProps.AutoFontSize = Source.WidgetProps.AutoFontSize;
			FSignature.WidgetProps.AutoSize = Source.WidgetProps.AutoSize;
			FSignature.WidgetProps.AutoPos = Source.WidgetProps.AutoPos;
			FSignature.WidgetProps.AutoStretchBackground = Source.WidgetProps.AutoStretchBackground;
			FSignature.WidgetProps.Header = Source.WidgetProps.Header;
			FSignature.WidgetProps.HeightReal = Source.WidgetProps.HeightReal;
			FSignature.WidgetProps.WidthReal = Source.WidgetProps.WidthReal;
			FSignature.WidgetProps.Locked = Source.WidgetProps.Locked;
			FSignature.WidgetProps.LockedContents = Source.WidgetProps.LockedContents;
			FSignature.WidgetProps.NoRotate = Source.WidgetProps.NoRotate;
			FSignature.WidgetProps.NoView = Source.WidgetProps.NoView;
			FSignature.WidgetProps.NoZoom = Source.WidgetProps.NoZoom;
			FSignature.WidgetProps.Print = Source.WidgetProps.Print;
			FSignature.WidgetProps.ReadOnly = Source.WidgetProps.ReadOnly;
			FSignature.WidgetProps.ToggleNoView = Source.WidgetProps.ToggleNoView;
			FSignature.WidgetProps.ShowTimestamp = Source.WidgetProps.ShowTimestamp;
			FSignature.WidgetProps.SignerInfo = Source.WidgetProps.SignerInfo;
			FSignature.WidgetProps.OffsetXReal = Source.WidgetProps.OffsetXReal;
			FSignature.WidgetProps.OffsetYReal = Source.WidgetProps.OffsetYReal;
			FSignature.WidgetProps.TitleFontSize = Source.WidgetProps.TitleFontSize;
			FSignature.WidgetProps.TimestampFontSize = Source.WidgetProps.TimestampFontSize;
			FSignature.WidgetProps.SectionTitleFontSize = Source.WidgetProps.SectionTitleFontSize;
			FSignature.WidgetProps.SectionTextFontSize = Source.WidgetProps.SectionTextFontSize;
			FSignature.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(Source.WidgetProps.Background.Data);
			FSignature.WidgetProps.Background.Width = Source.WidgetProps.Background.Width;
			FSignature.WidgetProps.Background.Height = Source.WidgetProps.Background.Height;
			FSignature.WidgetProps.Background.ImageType = Source.WidgetProps.Background.ImageType;
			FSignature.WidgetProps.Background.ColorSpaceType = Source.WidgetProps.Background.ColorSpaceType;
			FSignature.WidgetProps.Background.BitsPerComponent = Source.WidgetProps.Background.BitsPerComponent;
			FSignature.WidgetProps.Background.Interpolate = Source.WidgetProps.Background.Interpolate;
			FSignature.WidgetProps.BackgroundStyle = Source.WidgetProps.BackgroundStyle;
			FSignature.WidgetProps.StretchX = Source.WidgetProps.StretchX;
			FSignature.WidgetProps.StretchY = Source.WidgetProps.StretchY;
			FSignature.WidgetProps.Rotate = Source.WidgetProps.Rotate;
			FSignature.WidgetProps.SignerCaption = Source.WidgetProps.SignerCaption;
			FSignature.WidgetProps.AlgorithmCaption = Source.WidgetProps.AlgorithmCaption;
			FSignature.WidgetProps.DateCaptionFormat = Source.WidgetProps.DateCaptionFormat;
			FSignature.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(Source.WidgetProps.CustomAppearance);
			FSignature.WidgetProps.HideDefaultText = Source.WidgetProps.HideDefaultText;
			FSignature.WidgetProps.CompressWidgetData = Source.WidgetProps.CompressWidgetData;
			FSignature.WidgetProps.CustomBackgroundContentStream = Source.WidgetProps.CustomBackgroundContentStream;
			FSignature.WidgetProps.ShowVisualStatus = Source.WidgetProps.ShowVisualStatus;
			FSignature.WidgetProps.CustomVisualStatusMatrix = Source.WidgetProps.CustomVisualStatusMatrix;
			FSignature.WidgetProps.IgnoreExistingAppearance = Source.WidgetProps.IgnoreExistingAppearance;
			FSignature.WidgetProps.BackgroundPosition = Source.WidgetProps.BackgroundPosition;
			FSignature.WidgetProps.BackgroundOffsetX = Source.WidgetProps.BackgroundOffsetX;
			FSignature.WidgetProps.BackgroundOffsetY = Source.WidgetProps.BackgroundOffsetY;
			FSignature.WidgetProps.PositionAnchor = Source.WidgetProps.PositionAnchor;
			FSignature.WidgetProps.AutoRotate = Source.WidgetProps.AutoRotate;
			FSignature.WidgetProps.UseLegacyVisualStyle = Source.WidgetProps.UseLegacyVisualStyle;
			FSignature.WidgetProps.CustomText.Assign(Source.WidgetProps.CustomText);
			FSignature.WidgetProps.ShowOnAllPages = Source.WidgetProps.ShowOnAllPages;
			// The count is set before the loop so that indexes 0 to count-1 exist on FSignature's
			// widget. For example, a count of 3 copies the flags at 0, 1 and 2, and a count of 0
			// copies none.
			FSignature.WidgetProps.PagesToPlaceOnCount = Source.WidgetProps.PagesToPlaceOnCount;
			int i = 0;
			for (int lastIndex = Source.WidgetProps.PagesToPlaceOnCount - 1; i <= lastIndex; i++)
			{
				FSignature.WidgetProps[i] = Source.WidgetProps[i];
			}
			// Signature contents and level come only from a public-key handler. With any other
			// handler the contents become empty and signatureLevel stays as it was.
			if (Source.Handler is TElPDFPublicKeySecurityHandler)
			{
				signatureContents = SBBufferUtils.__Global.CloneArray((Source.Handler as TElPDFPublicKeySecurityHandler).SignatureContents);
				if (Source.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
				{
					// The level follows the handler's PAdES type. PAdES types other than the three
					// tested here leave signatureLevel unchanged.
					if ((Source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
					{
						signatureLevel = 0;
					}
					else if ((Source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastEnhanced)
					{
						// SignatureCount is checked before CMS[0] is indexed. An enhanced
						// signature with no signers therefore gets level 1 instead of indexing an
						// empty list. If the first signer's policy is included, the level is 2.
						if ((Source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS.SignatureCount > 0
						&& (Source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS[0].SignaturePolicy.Included)
						{
							signatureLevel = 2;
						}
						else
						{
							signatureLevel = 1;
						}
					}
					else if ((Source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp)
					{
						signatureLevel = 4;
					}
				}
				else
				{
					// A public-key handler that is not the advanced type always gets level 0.
					signatureLevel = 0;
				}
			}
			else
			{
				signatureContents = SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>
		/// Writes the wrapper's state onto Dest and leaves FSignature unchanged. The Auto* widget
		/// flags are copied first and then forced to false wherever an explicit offset, size, font
		/// size or anchor is present. Document is used only to resolve negative offsets, and
		/// AssociatedWidget only for the AutoPos check and page placement.
		/// </summary>
		public void AssignToSignature(TElPDFSignature Dest, TElPDFDocument Document, bool AdjustOffset, WidgetAnnotation AssociatedWidget)
		{
			Dest.AuthorName = FSignature.AuthorName;
			Dest.Invisible = FSignature.Invisible;
			Dest.Location = FSignature.Location;
			Dest.Reason = FSignature.Reason;
			Dest.SignatureName = FSignature.SignatureName;
			Dest.ContactInfo = FSignature.ContactInfo;
			Dest.AllowedChanges = FSignature.AllowedChanges;
			Dest.EmptyField = FSignature.EmptyField;
			Dest.CustomData = SBBufferUtils.__Global.CloneArray(FSignature.CustomData);
			Dest.SigningTime = FSignature.SigningTime;
			// A false flag leaves Dest's existing SignatureType as it is and does not reset it.
			if (certificationSignature)
			{
				Dest.SignatureType = 2;
			}
			FSignature.BuildProperties.CopyTo(Dest.BuildProperties);
			Dest.WidgetProps.AlgorithmInfo = FSignature.WidgetProps.AlgorithmInfo;
			Dest.WidgetProps.AutoFontSize = FSignature.WidgetProps.AutoFontSize;
			Dest.WidgetProps.AutoSize = FSignature.WidgetProps.AutoSize;
			Dest.WidgetProps.AutoPos = FSignature.WidgetProps.AutoPos;
			Dest.WidgetProps.AutoStretchBackground = FSignature.WidgetProps.AutoStretchBackground;
			Dest.WidgetProps.Header = FSignature.WidgetProps.Header;
			Dest.WidgetProps.HeightReal = FSignature.WidgetProps.HeightReal;
			Dest.WidgetProps.WidthReal = FSignature.WidgetProps.WidthReal;
			Dest.WidgetProps.Locked = FSignature.WidgetProps.Locked;
			Dest.WidgetProps.LockedContents = FSignature.WidgetProps.LockedContents;
			Dest.WidgetProps.NoRotate = FSignature.WidgetProps.NoRotate;
			Dest.WidgetProps.NoView = FSignature.WidgetProps.NoView;
			Dest.WidgetProps.NoZoom = FSignature.WidgetProps.NoZoom;
			Dest.WidgetProps.Print = FSignature.WidgetProps.Print;
			Dest.WidgetProps.ReadOnly = FSignature.WidgetProps.ReadOnly;
			Dest.WidgetProps.ToggleNoView = FSignature.WidgetProps.ToggleNoView;
			Dest.WidgetProps.ShowTimestamp = FSignature.WidgetProps.ShowTimestamp;
			Dest.WidgetProps.SignerInfo = FSignature.WidgetProps.SignerInfo;
			// With AdjustOffset, a negative X offset is measured back from the right edge of the
			// first page. For example, a page width of 612 and an offset of -100 give 512. With no
			// page info the sign is simply dropped, so -100 becomes 100. Document is read only in
			// this branch.
			if (FSignature.WidgetProps.OffsetXReal < 0 && AdjustOffset)
			{
				if (Document.PageInfoCount > 0)
				{
					Dest.WidgetProps.OffsetXReal = Document[0].Width + FSignature.WidgetProps.OffsetXReal;
				}
				else
				{
					Dest.WidgetProps.OffsetXReal = (-FSignature.WidgetProps.OffsetXReal);
				}
			}
			else
			{
				Dest.WidgetProps.OffsetXReal = FSignature.WidgetProps.OffsetXReal;
			}
			// Works the same way as X, using the first page's height. For example, a height of 792
			// and an offset of -50 give 742.
			if (FSignature.WidgetProps.OffsetYReal < 0 && AdjustOffset)
			{
				if (Document.PageInfoCount > 0)
				{
					Dest.WidgetProps.OffsetYReal = Document[0].Height + FSignature.WidgetProps.OffsetYReal;
				}
				else
				{
					Dest.WidgetProps.OffsetYReal = (-FSignature.WidgetProps.OffsetYReal);
				}
			}
			else
			{
				Dest.WidgetProps.OffsetYReal = FSignature.WidgetProps.OffsetYReal;
			}
			// Only positive stored offsets count here, judged before adjustment, or a widget
			// anchor other than ppaDefault. A negative offset alone leaves AutoPos as copied.
			if ((FSignature.WidgetProps.OffsetXReal > 0 || FSignature.WidgetProps.OffsetYReal > 0)
			|| (AssociatedWidget != null && AssociatedWidget.FPositionAnchor != TSBPDFWidgetPositionAnchor.ppaDefault))
			{
				Dest.WidgetProps.AutoPos = false;
			}
			// A positive width or height turns AutoSize off, so the explicit size is kept.
			if ((FSignature.WidgetProps.WidthReal > 0 || FSignature.WidgetProps.HeightReal > 0))
			{
				Dest.WidgetProps.AutoSize = false;
			}
			Dest.WidgetProps.TitleFontSize = FSignature.WidgetProps.TitleFontSize;
			Dest.WidgetProps.TimestampFontSize = FSignature.WidgetProps.TimestampFontSize;
			Dest.WidgetProps.SectionTitleFontSize = FSignature.WidgetProps.SectionTitleFontSize;
			Dest.WidgetProps.SectionTextFontSize = FSignature.WidgetProps.SectionTextFontSize;
			// A font size above 0.00001 counts as set. If any one of the four is set, AutoFontSize
			// is turned off. Zero and tiny values leave it as copied.
			if (Dest.WidgetProps.TitleFontSize > 0.000010 || Dest.WidgetProps.TimestampFontSize > 0.000010
			|| Dest.WidgetProps.SectionTitleFontSize > 0.000010 || Dest.WidgetProps.SectionTextFontSize > 0.000010)
			{
				Dest.WidgetProps.AutoFontSize = false;
			}
			Dest.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(FSignature.WidgetProps.Background.Data);
			Dest.WidgetProps.Background.Width = FSignature.WidgetProps.Background.Width;
			Dest.WidgetProps.Background.Height = FSignature.WidgetProps.Background.Height;
			Dest.WidgetProps.Background.ImageType = FSignature.WidgetProps.Background.ImageType;
			Dest.WidgetProps.Background.ColorSpaceType = FSignature.WidgetProps.Background.ColorSpaceType;
			Dest.WidgetProps.Background.BitsPerComponent = FSignature.WidgetProps.Background.BitsPerComponent;
			Dest.WidgetProps.Background.Interpolate = FSignature.WidgetProps.Background.Interpolate;
			Dest.WidgetProps.BackgroundStyle = FSignature.WidgetProps.BackgroundStyle;
			Dest.WidgetProps.StretchX = FSignature.WidgetProps.StretchX;
			Dest.WidgetProps.StretchY = FSignature.WidgetProps.StretchY;
			Dest.WidgetProps.Rotate = FSignature.WidgetProps.Rotate;
			Dest.WidgetProps.SignerCaption = FSignature.WidgetProps.SignerCaption;
			Dest.WidgetProps.AlgorithmCaption = FSignature.WidgetProps.AlgorithmCaption;
			Dest.WidgetProps.DateCaptionFormat = FSignature.WidgetProps.DateCaptionFormat;
			Dest.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(FSignature.WidgetProps.CustomAppearance);
			Dest.WidgetProps.HideDefaultText = FSignature.WidgetProps.HideDefaultText;
			Dest.WidgetProps.CompressWidgetData = FSignature.WidgetProps.CompressWidgetData;
			Dest.WidgetProps.CustomBackgroundContentStream = FSignature.WidgetProps.CustomBackgroundContentStream;
			Dest.WidgetProps.ShowVisualStatus = FSignature.WidgetProps.ShowVisualStatus;
			Dest.WidgetProps.CustomVisualStatusMatrix = FSignature.WidgetProps.CustomVisualStatusMatrix;
			Dest.WidgetProps.IgnoreExistingAppearance = FSignature.WidgetProps.IgnoreExistingAppearance;
			Dest.WidgetProps.BackgroundPosition = FSignature.WidgetProps.BackgroundPosition;
			Dest.WidgetProps.BackgroundOffsetX = FSignature.WidgetProps.BackgroundOffsetX;
			Dest.WidgetProps.BackgroundOffsetY = FSignature.WidgetProps.BackgroundOffsetY;
			Dest.WidgetProps.PositionAnchor = FSignature.WidgetProps.PositionAnchor;
			Dest.WidgetProps.AutoRotate = FSignature.WidgetProps.AutoRotate;
			Dest.WidgetProps.UseLegacyVisualStyle = FSignature.WidgetProps.UseLegacyVisualStyle;
			Dest.WidgetProps.CustomText.Assign(FSignature.WidgetProps.CustomText);
			// The mask image is copied only when it has data. Otherwise Dest's existing mask
			// settings are left alone.
			if (FSignature.WidgetProps.Background.MaskImage.Data != null && FSignature.WidgetProps.Background.MaskImage.Data.Length > 0)
			{
				Dest.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(FSignature.WidgetProps.Background.MaskImage.Data);
				Dest.WidgetProps.Background.MaskImage.Width = FSignature.WidgetProps.Background.MaskImage.Width;
				Dest.WidgetProps.Background.MaskImage.Height = FSignature.WidgetProps.Background.MaskImage.Height;
				Dest.WidgetProps.Background.MaskImage.ImageType = FSignature.WidgetProps.Background.MaskImage.ImageType;
				Dest.WidgetProps.Background.MaskImage.ColorSpaceType = FSignature.WidgetProps.Background.MaskImage.ColorSpaceType;
				Dest.WidgetProps.Background.MaskImage.BitsPerComponent = FSignature.WidgetProps.Background.MaskImage.BitsPerComponent;
				Dest.WidgetProps.Background.MaskImage.Interpolate = FSignature.WidgetProps.Background.MaskImage.Interpolate;
			}
			// Each widget image is copied into a new TElPDFImage and appended to Dest's list.
			// Images already in Dest stay, so calling this twice adds the images twice.
			int i = 0;
			for (int lastIndex = FSignature.WidgetProps.Images.Count - 1; i <= lastIndex; i++)
			{
				TElPDFImage newImage = new TElPDFImage();
				try
				{
					(FSignature.WidgetProps.Images[i] as TElPDFImage).CopyTo(newImage);
					Dest.WidgetProps.Images.Add(newImage);
				}
				catch (Exception)
				{
					// A copy that fails has not yet been added to Dest. It is freed here before
					// the exception is rethrown, while images added in earlier iterations remain
					// in Dest.
					object imageObject = newImage;
					ErrorUtils.FreeObject(ref imageObject);
					newImage = (TElPDFImage)imageObject;
					throw;
				}
			}
			// Page placement changes only when a widget is given. "all" or "*", matched without
			// regard to case, marks every page. Any other text is parsed as a page list.
			if (AssociatedWidget != null)
			{
				if (!SBStrUtils.__Global.StringEqualsIgnoreCase(AssociatedWidget.PagesToPlaceOn, "all")
				&& !SBStrUtils.__Global.StringEqualsIgnoreCase(AssociatedWidget.PagesToPlaceOn, new String('*', 1)))
				{
					// The text is lowercased, "first" becomes "0" and "last" becomes Dest's
					// PagesToPlaceOnCount minus one. With a count of 5, "first,last" becomes "0,4"
					// before parsing. The count is Dest's own value, because this method does not
					// copy it from FSignature.
					string DescArray = SBStrUtils.__Global.StringToLower(AssociatedWidget.PagesToPlaceOn);
					DescArray = SBStrUtils.__Global.StringReplace(DescArray, "first", new String('0', 1));
					DescArray = SBStrUtils.__Global.StringReplace(DescArray, "last", SBStrUtils.__Global.IntToStr(Dest.WidgetProps.PagesToPlaceOnCount - 1));
					int[] pages = ErrorUtils.ParsePageList(DescArray);
					// A null or empty parse result leaves the page flags untouched and only clears
					// ShowOnAllPages.
					if (pages != null && pages.Length > 0)
					{
						// Every flag is cleared and then each listed page inside 0..count-1 is
						// set. With a count of 3 and pages [1, 7], the flags become false, true,
						// false and 7 is ignored.
						i = 0;
						for (int lastIndex = Dest.WidgetProps.PagesToPlaceOnCount - 1; i <= lastIndex; i++)
						{
							Dest.WidgetProps[i] = false;
						}
						bool OldShowOnAllPages = false;
						if (pages != null)
						{
							for (i = 0; i < pages.Length; i++)
							{
								if (pages[i] >= 0 && pages[i] < Dest.WidgetProps.PagesToPlaceOnCount)
								{
									Dest.WidgetProps[pages[i]] = true;
									OldShowOnAllPages = true;
								}
							}
						}
						// The flag is true only if at least one listed page was in range. If none
						// were, ShowOnAllPages is cleared. If some were, ShowOnAllPages keeps its
						// current value.
						if (!OldShowOnAllPages)
						{
							Dest.WidgetProps.ShowOnAllPages = false;
						}
					}
					else
					{
						Dest.WidgetProps.ShowOnAllPages = false;
					}
				}
				else
				{
					// The "all" case sets every per-page flag as well as ShowOnAllPages, so both
					// stay consistent.
					i = 0;
					for (int lastIndex = Dest.WidgetProps.PagesToPlaceOnCount - 1; i <= lastIndex; i++)
					{
						Dest.WidgetProps[i] = true;
					}
					Dest.WidgetProps.ShowOnAllPages = true;
				}
			}
		}

		/// <summary>
		/// Returns a new wrapper holding only the constructor defaults, not a copy of this one.
		/// </summary>
		public override SettingsItem CreateEmpty()
		{
			SettingsItem RetVal = new SignatureWrapper();
			return RetVal;
		}

		/// <summary>
		/// Copies another wrapper into this one. Most signature fields go through the setters, so
		/// their normalization applies. For example, AllowedChanges is masked, PolicyId is passed
		/// through OID text and CustomData is cloned. Of the widget settings, only size and offsets
		/// are copied. Validation results are copied field by field.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			// A source of any other type is reported through RaiseInvalidTypecast before any field
			// is read.
			if (!(source is SignatureWrapper))
			{
				ErrorUtils.RaiseInvalidTypecast();
			}
			SetAuthorName((source as SignatureWrapper).AuthorName);
			SetLocation((source as SignatureWrapper).Location);
			SetReason((source as SignatureWrapper).Reason);
			SetSignatureTitle((source as SignatureWrapper).SignatureTitle);
			SetSignatureName((source as SignatureWrapper).SignatureName);
			SetSignatureLevel((source as SignatureWrapper).SignatureLevel);
			SetContactInfo((source as SignatureWrapper).ContactInfo);
			SetAllowedChanges((source as SignatureWrapper).AllowedChanges);
			SetEmptyField((source as SignatureWrapper).EmptyField);
			SetCustomData((source as SignatureWrapper).CustomData);
			SetCertificationSignature((source as SignatureWrapper).CertificationSignature);
			// PolicyId travels as text. The source's bytes are turned into a string by OIDToStr
			// and then back into bytes by StrToOID.
			SetPolicyId((source as SignatureWrapper).PolicyId);
			SetDisplayName((source as SignatureWrapper).DisplayName);
			SetContentId((source as SignatureWrapper).ContentId);
			FSignature.WidgetProps.HeightReal = (source as SignatureWrapper).FSignature.WidgetProps.HeightReal;
			FSignature.WidgetProps.WidthReal = (source as SignatureWrapper).FSignature.WidgetProps.WidthReal;
			FSignature.WidgetProps.OffsetXReal = (source as SignatureWrapper).FSignature.WidgetProps.OffsetXReal;
			FSignature.WidgetProps.OffsetYReal = (source as SignatureWrapper).FSignature.WidgetProps.OffsetYReal;
			coverageEndsAt = (source as SignatureWrapper).coverageEndsAt;
			signingTimeText = (source as SignatureWrapper).signingTimeText;
			// The DateTime is taken straight from the source's native signature. This avoids the
			// string round trip that the SigningTime property would add through DateToString and
			// StringToDate.
			FSignature.SigningTime = (source as SignatureWrapper).NativeSignature.SigningTime;
			signingDate = (source as SignatureWrapper).signingDate;
			isValidated = (source as SignatureWrapper).isValidated;
			hashAlgorithm = (source as SignatureWrapper).hashAlgorithm;
			// The contents are cloned, so the two wrappers do not share one buffer.
			signatureContents = SBBufferUtils.__Global.CloneArray((source as SignatureWrapper).signatureContents);
			signatureValidityCode = (source as SignatureWrapper).signatureValidityCode;
			validationMessage = (source as SignatureWrapper).validationMessage;
			FChainValidationResult = (source as SignatureWrapper).FChainValidationResult;
			chainResultCode = (source as SignatureWrapper).chainResultCode;
			isLoaded = (source as SignatureWrapper).isLoaded;
		}

		public string GetAuthorName()
		{
			string RetVal = FSignature.AuthorName;
			return RetVal;
		}

		public void SetAuthorName(string value)
		{
			FSignature.AuthorName = value;
		}

		public string GetLocation()
		{
			string RetVal = FSignature.Location;
			return RetVal;
		}

		public void SetLocation(string value)
		{
			FSignature.Location = value;
		}

		public string GetReason()
		{
			string RetVal = FSignature.Reason;
			return RetVal;
		}

		public void SetReason(string value)
		{
			FSignature.Reason = value;
		}

		public string GetSignatureTitle()
		{
			string RetVal = signatureTitle;
			return RetVal;
		}

		public void SetSignatureTitle(string value)
		{
			signatureTitle = value;
		}

		public string GetSignatureName()
		{
			string RetVal = FSignature.SignatureName;
			return RetVal;
		}

		public void SetSignatureName(string value)
		{
			FSignature.SignatureName = value;
		}

		public string GetFullSignatureName()
		{
			string RetVal = FSignature.FullSignatureName;
			return RetVal;
		}

		public int GetSignatureLevel()
		{
			int RetVal = signatureLevel;
			return RetVal;
		}

		public void SetSignatureLevel([ElementName("PDFSignatureLevel")] int value)
		{
			signatureLevel = value;
		}

		public string GetContactInfo()
		{
			string RetVal = FSignature.ContactInfo;
			return RetVal;
		}

		public void SetContactInfo(string value)
		{
			FSignature.ContactInfo = value;
		}

		public int GetAllowedChanges()
		{
			int RetVal = FSignature.AllowedChanges;
			return RetVal;
		}

		/// <summary>
		/// Keeps only bits 1 and 2 of the value and drops all others. For example, 7 becomes 3 and
		/// 4 becomes 0.
		/// </summary>
		public void SetAllowedChanges([ElementName("PDFSignatureAllowedChange")] int value)
		{
			short changes = 0;
			if ((value & 1) != 0)
			{
				changes = (short)(changes | 1);
			}
			if ((value & 2) != 0)
			{
				changes = (short)(changes | 2);
			}
			FSignature.AllowedChanges = changes;
		}

		public bool GetEmptyField()
		{
			bool RetVal = FSignature.EmptyField;
			return RetVal;
		}

		public void SetEmptyField(bool value)
		{
			FSignature.EmptyField = value;
		}

		public byte[] GetCustomData()
		{
			byte[] RetVal = FSignature.CustomData;
			return RetVal;
		}

		/// <summary>
		/// The array is cloned, so later changes to the caller's array do not reach the signature.
		/// </summary>
		public void SetCustomData(byte[] value)
		{
			FSignature.CustomData = SBBufferUtils.__Global.CloneArray(value);
		}

		/// <summary>
		/// Stores count bytes of data, starting at index, as the custom data.
		/// </summary>
		public void SetCustomDataRange(byte[] data, int index, int count)
		{
			FSignature.CustomData = SBBufferUtils.__Global.CloneArray(data, index, count);
		}

		public bool GetCertificationSignature()
		{
			bool RetVal = certificationSignature;
			return RetVal;
		}

		public void SetCertificationSignature(bool value)
		{
			certificationSignature = value;
		}

		/// <summary>
		/// Null or empty bytes return "" without calling OIDToStr.
		/// </summary>
		public string GetPolicyId()
		{
			string RetVal = policyIdBytes != null && policyIdBytes.Length > 0 ? SBStrUtils.__Global.OIDToStr(policyIdBytes) : "";
			return RetVal;
		}

		/// <summary>
		/// Null or empty text stores empty bytes. Any failure while converting non-empty text to an
		/// OID is reported through RaiseError with the message "Invalid PolicyID value".
		/// </summary>
		public void SetPolicyId(string value)
		{
			try
			{
				if (value == null || value.Length == 0)
				{
					policyIdBytes = ErrorUtils.EmptyBytes();
				}
				else
				{
					policyIdBytes = SBStrUtils.__Global.StrToOID(value);
				}
			}
			catch (Exception)
			{
				ErrorUtils.RaiseError(1048580, "Invalid PolicyID value");
			}
		}

		public string GetDisplayName()
		{
			string RetVal = displayName;
			return RetVal;
		}

		public void SetDisplayName(string value)
		{
			displayName = value;
		}

		/// <summary>
		/// Null bytes are passed with a length of 0, so a missing content id reads back as an empty
		/// conversion.
		/// </summary>
		public string GetContentId()
		{
			string RetVal = ErrorUtils.BytesToString(contentIdBytes, 0, contentIdBytes != null ? contentIdBytes.Length : 0);
			return RetVal;
		}

		/// <summary>
		/// Unlike SetPolicyId, a conversion failure does not raise an error here. It quietly stores
		/// empty bytes.
		/// </summary>
		public void SetContentId(string value)
		{
			try
			{
				contentIdBytes = AlgorithmCodec.StringToBytes(value);
			}
			catch (Exception)
			{
				contentIdBytes = ErrorUtils.EmptyBytes();
			}
		}

		/// <summary>
		/// Stores count bytes of data, starting at index, as the content id, skipping the string
		/// conversion.
		/// </summary>
		public void SetContentIdRange(byte[] data, int index, int count)
		{
			contentIdBytes = SBBufferUtils.__Global.CloneArray(data, index, count);
		}

		public byte[] GetSignatureContents()
		{
			byte[] RetVal = signatureContents;
			return RetVal;
		}

		public int GetCoverageEndsAt()
		{
			int RetVal = coverageEndsAt;
			return RetVal;
		}

		public string GetSigningTimeText()
		{
			string RetVal = signingTimeText;
			return RetVal;
		}

		/// <summary>
		/// Formats FSignature's signing time as text with ErrorUtils.DateToString. SetSigningTime
		/// parses text back with StringToDate.
		/// </summary>
		public string GetSigningTime()
		{
			string RetVal = ErrorUtils.DateToString(FSignature.SigningTime);
			return RetVal;
		}

		public void SetSigningTime(string value)
		{
			FSignature.SigningTime = ErrorUtils.StringToDate(value);
		}

		/// <summary>
		/// Formats signingDate, which is separate from FSignature.SigningTime. CopyFrom carries it
		/// over, while AssignSignature does not set it.
		/// </summary>
		public string GetSigningDateText()
		{
			string RetVal = ErrorUtils.DateToString(signingDate);
			return RetVal;
		}

		public bool GetIsValidated()
		{
			bool RetVal = isValidated;
			return RetVal;
		}

		public string GetHashAlgorithm()
		{
			string RetVal = hashAlgorithm;
			return RetVal;
		}

		/// <summary>
		/// An empty value falls back to "SHA256", the same default the constructor sets.
		/// </summary>
		public void SetHashAlgorithm(string value)
		{
			if (ErrorUtils.IsEmpty(value))
			{
				hashAlgorithm = "SHA256";
			}
			else
			{
				hashAlgorithm = value;
			}
		}

		/// <summary>
		/// The stored code is returned only after conversion by AlgorithmMapper.ConvertChainResult,
		/// so the value read differs from the stored field.
		/// </summary>
		public int GetChainResult()
		{
			int RetVal = AlgorithmMapper.ConvertChainResult(chainResultCode);
			return RetVal;
		}

		public int GetChainValidity()
		{
			int RetVal = AlgorithmMapper.ConvertCertificateValidity(FChainValidationResult);
			return RetVal;
		}

		public int GetSignatureValidity()
		{
			int RetVal = signatureValidityCode;
			return RetVal;
		}

		public string GetValidationMessage()
		{
			string RetVal = validationMessage;
			return RetVal;
		}

		public int GetValidityCode()
		{
			int RetVal = validityCode;
			return RetVal;
		}

		/// <summary>
		/// These integer accessors use Height, Width, OffsetX and OffsetY. AssignToSignature and
		/// CopyFrom use the Real variants instead.
		/// </summary>
		public int GetWidgetHeight()
		{
			int RetVal = FSignature.WidgetProps.Height;
			return RetVal;
		}

		public void SetWidgetHeight(int value)
		{
			FSignature.WidgetProps.Height = value;
		}

		public int GetWidgetWidth()
		{
			int RetVal = FSignature.WidgetProps.Width;
			return RetVal;
		}

		public void SetWidgetWidth(int value)
		{
			FSignature.WidgetProps.Width = value;
		}

		public int GetWidgetOffsetX()
		{
			int RetVal = FSignature.WidgetProps.OffsetX;
			return RetVal;
		}

		public void SetWidgetOffsetX(int value)
		{
			FSignature.WidgetProps.OffsetX = value;
		}

		public int GetWidgetOffsetY()
		{
			int RetVal = FSignature.WidgetProps.OffsetY;
			return RetVal;
		}

		public void SetWidgetOffsetY(int value)
		{
			FSignature.WidgetProps.OffsetY = value;
		}

		/// <summary>
		/// An invisible signature reports page -1 whatever FSignature.Page holds.
		/// </summary>
		public int GetPage()
		{
			int RetVal = FSignature.Invisible ? -1 : FSignature.Page;
			return RetVal;
		}

		/// <summary>
		/// Creates FSignature with a null argument and sets each wrapper-only field to its default
		/// value.
		/// </summary>
		public SignatureWrapper()
		{
			FSignature = new TElPDFSignature(null);
			signatureTitle = "";
			signatureLevel = 0;
			certificationSignature = false;
			policyIdBytes = SBUtils.__Global.EmptyArray();
			displayName = "";
			contentIdBytes = SBUtils.__Global.EmptyArray();
			coverageEndsAt = 0;
			signingTimeText = "";
			signingDate = SBDateUtils.__Global.EmptyDateTime();
			hashAlgorithm = "SHA256";
			signatureContents = SBUtils.__Global.EmptyArray();
			validityCode = -1;
			isValidated = false;
			isLoaded = false;
			signatureValidityCode = 1;
			validationMessage = "";
			FChainValidationResult = TSBCertificateValidity.cvChainUnvalidated;
			chainResultCode = 0;
			placeholderFlag = false;
			placeholderTicks = 0;
			placeholderText = "";
			placeholderNote = "";
			placeholderLabel = "";
		}

		/// <summary>
		/// FSignature is freed before base.ReleaseNative runs. FreeObject receives it through a
		/// local object reference, and whatever it leaves there is stored back into FSignature.
		/// </summary>
		public override void ReleaseNative()
		{
			object signatureObject = FSignature;
			ErrorUtils.FreeObject(ref signatureObject);
			FSignature = (TElPDFSignature)signatureObject;
			base.ReleaseNative();
		}

		public string AuthorName
		{
			get	
			{
				return GetAuthorName();
			}
			set
			{
				SetAuthorName(value);
			}
		}

		public string Location
		{
			get	
			{
				return GetLocation();
			}
			set
			{
				SetLocation(value);
			}
		}

		public string Reason
		{
			get	
			{
				return GetReason();
			}
			set
			{
				SetReason(value);
			}
		}

		public string SignatureTitle
		{
			get	
			{
				return GetSignatureTitle();
			}
			set
			{
				SetSignatureTitle(value);
			}
		}

		public string SignatureName
		{
			get	
			{
				return GetSignatureName();
			}
			set
			{
				SetSignatureName(value);
			}
		}

		public string FullSignatureName
		{
			get	
			{
				return GetFullSignatureName();
			}
		}

		public int SignatureLevel
		{
			get	
			{
				return GetSignatureLevel();
			}
			set
			{
				SetSignatureLevel(value);
			}
		}

		public string ContactInfo
		{
			get	
			{
				return GetContactInfo();
			}
			set
			{
				SetContactInfo(value);
			}
		}

		/// <summary>
		/// Setting this property masks the value through SetAllowedChanges, so reading it back may
		/// give a smaller number.
		/// </summary>
		public int AllowedChanges
		{
			get	
			{
				return GetAllowedChanges();
			}
			set
			{
				SetAllowedChanges(value);
			}
		}

		public bool EmptyField
		{
			get	
			{
				return GetEmptyField();
			}
			set
			{
				SetEmptyField(value);
			}
		}

		public byte[] CustomData
		{
			get	
			{
				return GetCustomData();
			}
			set
			{
				SetCustomData(value);
			}
		}

		public bool CertificationSignature
		{
			get	
			{
				return GetCertificationSignature();
			}
			set
			{
				SetCertificationSignature(value);
			}
		}

		/// <summary>
		/// The getter and setter convert between OID text and the encoded bytes held in
		/// policyIdBytes.
		/// </summary>
		public string PolicyId
		{
			get	
			{
				return GetPolicyId();
			}
			set
			{
				SetPolicyId(value);
			}
		}

		public string DisplayName
		{
			get	
			{
				return GetDisplayName();
			}
			set
			{
				SetDisplayName(value);
			}
		}

		public string ContentId
		{
			get	
			{
				return GetContentId();
			}
			set
			{
				SetContentId(value);
			}
		}

		/// <summary>
		/// Reads and writes the signing time as text through DateToString and StringToDate.
		/// </summary>
		public string SigningTime
		{
			get	
			{
				return GetSigningTime();
			}
			set
			{
				SetSigningTime(value);
			}
		}

		public string HashAlgorithm
		{
			get	
			{
				return GetHashAlgorithm();
			}
			set
			{
				SetHashAlgorithm(value);
			}
		}

		public int WidgetHeight
		{
			get	
			{
				return GetWidgetHeight();
			}
			set
			{
				SetWidgetHeight(value);
			}
		}

		public int WidgetWidth
		{
			get	
			{
				return GetWidgetWidth();
			}
			set
			{
				SetWidgetWidth(value);
			}
		}

		public int WidgetOffsetX
		{
			get	
			{
				return GetWidgetOffsetX();
			}
			set
			{
				SetWidgetOffsetX(value);
			}
		}

		public int WidgetOffsetY
		{
			get	
			{
				return GetWidgetOffsetY();
			}
			set
			{
				SetWidgetOffsetY(value);
			}
		}

		/// <summary>
		/// Read-only, and -1 for an invisible signature.
		/// </summary>
		public int Page
		{
			get	
			{
				return GetPage();
			}
		}

		/// <summary>
		/// Read-only. The value is -1 when AssignSignature could not read the coverage end.
		/// </summary>
		public int CoverageEnd
		{
			get	
			{
				return GetCoverageEndsAt();
			}
		}

		public string SigningTimeText
		{
			get	
			{
				return GetSigningTimeText();
			}
		}

		public string SigningDateText
		{
			get	
			{
				return GetSigningDateText();
			}
		}

		public bool IsValidated
		{
			get	
			{
				return GetIsValidated();
			}
		}
		/// <summary>
		/// SignatureValidity returns signatureValidityCode, which the constructor sets to 1 and
		/// CopyFrom copies, unconverted.
		/// </summary>
		[ElementName("SignatureValidity")]
		public int SignatureValidity
		{
			get	
			{
				return GetSignatureValidity();
			}
		}

		public string ValidationMessage
		{
			get	
			{
				return GetValidationMessage();
			}
		}
		/// <summary>
		/// ChainValidity and ChainResult return converted values, not the stored fields.
		/// </summary>
		[ElementName("ChainValidity")]
		public int ChainValidity
		{
			get	
			{
				return GetChainValidity();
			}
		}

		public int ChainResult
		{
			get	
			{
				return GetChainResult();
			}
		}
		/// <summary>
		/// Returns the FSignature object this wrapper owns. ReleaseNative frees that object, so
		/// callers must not keep using it afterwards.
		/// </summary>
		[HiddenMember(false)]

		public TElPDFSignature NativeSignature
		{
			get	
			{
				return FSignature;
			}
		}
	}
}

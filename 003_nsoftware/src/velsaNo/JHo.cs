/*
 * Holds a PDF signature object in J plus extra signature state, and moves that data between
 * library signatures and named string properties. q reads an existing signature into J and derives
 * fnr, fnt, f, S and eqt from it and its security handler. U writes J's settings onto a target
 * signature, adjusting negative widget offsets against the first page and switching off automatic
 * position, size and font size when explicit values are present, then applies a page selection
 * from options. EH, Ed and d add extra named properties on top of the base class's set. ES copies
 * one instance into another, xA resets to the constructor's defaults, and xC releases J before the
 * base class.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace velsaNo
{
	[aJ("PDFSignature", 2049, "")]
	public class JHo : oJ
	{
		/// <summary>
		/// Wrapped signature that most getters and setters read and write directly; the constructor
		/// and xA create it, and xA and xC pass it to aT.j.
		/// </summary>
		public SBPDF.TElPDFSignature J;

		/// <summary>
		/// Type code set by q from the handler: 1 for a plain public-key handler or PAdES type 0, 2
		/// for PAdES type 1, 3 for PAdES type 2. Starts at 2.
		/// </summary>
		public int fnr;

		/// <summary>
		/// Kept only on this object, never in J, so U does not write it to the target signature.
		/// </summary>
		public string fns;

		/// <summary>
		/// Level code derived by q (0, 1, 2, 6 or 7); starts at 2 and is reset to 0 at the start of
		/// q's handler checks.
		/// </summary>
		public int fnt;

		/// <summary>
		/// True when the source's SignatureType is 2; U sets the target's type to 2 only when this
		/// is true.
		/// </summary>
		public bool S;

		/// <summary>
		/// Reported by Ed under "IsLTVEnabled"; q resets it to false and d has no branch that sets
		/// it.
		/// </summary>
		public bool V;

		/// <summary>
		/// CoverageEndsAt cast to int, or -1 when that read or cast throws; q only considers level
		/// 2 when this is above zero.
		/// </summary>
		public int f;

		public bool x;

		/// <summary>
		/// Returned by Ed as "DTSAccuracy"; together with O, P and fnv it has no branch in d and is
		/// set only directly or through ES.
		/// </summary>
		public long fnu;

		public string O;

		public string P;

		public string fnv;

		/// <summary>
		/// Text of "CustomSignedAttributes"; it and T can be both read through Ed and written
		/// through d.
		/// </summary>
		public string E;

		public string T;

		/// <summary>
		/// Loads every setting from source into J and derives this object's extra state. Byte
		/// arrays go through CloneArray rather than plain assignment. Passing skipCertificateCheck
		/// as true skips the check that can produce level 2, so a PAdES type 1 handler then always
		/// ends at level 6 or 7.
		/// </summary>
		public void q(SBPDF.TElPDFSignature source, bool skipCertificateCheck)
		{
			this.J.AuthorName = source.AuthorName;
			this.J.Invisible = source.Invisible;
			this.J.Location = source.Location;
			this.J.Reason = source.Reason;
			this.J.SignatureName = source.SignatureName;
			this.J.FullSignatureName = source.FullSignatureName;
			this.J.AlternateName = source.AlternateName;
			this.J.MappingName = source.MappingName;
			this.J.ContactInfo = source.ContactInfo;
			this.J.AllowedChanges = source.AllowedChanges;
			this.J.EmptyField = source.EmptyField;
			this.J.CustomData = SBBufferUtils.__Global.CloneArray(source.CustomData);
			this.eqq = source.SigningTime;
			// Reading CoverageEndsAt can fail; -1 keeps f non-positive so the level-2 test below
			// is not met.
			try
			{
				this.f = (int)source.CoverageEndsAt;
			}
			catch (Exception)
			{
				this.f = -1;
			}
			this.S = (source.SignatureType == 2);
			// Direction is source into J, the reverse of the CopyTo call in U.
			source.BuildProperties.CopyTo(this.J.BuildProperties);
			this.J.WidgetProps.AlgorithmInfo = source.WidgetProps.AlgorithmInfo;
			this.J.WidgetProps.AutoFontSize = source.WidgetProps.AutoFontSize;
			this.J.WidgetProps.AutoSize = source.WidgetProps.AutoSize;
			this.J.WidgetProps.AutoPos = source.WidgetProps.AutoPos;
			this.J.WidgetProps.AutoStretchBackground = source.WidgetProps.AutoStretchBackground;
			this.J.WidgetProps.Header = source.WidgetProps.Header;
			this.J.WidgetProps.HeightReal = source.WidgetProps.HeightReal;
			this.J.WidgetProps.WidthReal = source.WidgetProps.WidthReal;
			this.J.WidgetProps.Locked = source.WidgetProps.Locked;
			this.J.WidgetProps.LockedContents = source.WidgetProps.LockedContents;
			this.J.WidgetProps.NoRotate = source.WidgetProps.NoRotate;
			this.J.WidgetProps.NoView = source.WidgetProps.NoView;
			this.J.WidgetProps.NoZoom = source.WidgetProps.NoZoom;
			this.J.WidgetProps.Print = source.WidgetProps.Print;
			this.J.WidgetProps.ReadOnly = source.WidgetProps.ReadOnly;
			this.J.WidgetProps.ToggleNoView = source.WidgetProps.ToggleNoView;
			this.J.WidgetProps.ShowTimestamp = source.WidgetProps.ShowTimestamp;
			this.J.WidgetProps.SignerInfo = source.WidgetProps.SignerInfo;
			this.J.WidgetProps.OffsetXReal = source.WidgetProps.OffsetXReal;
			this.J.WidgetProps.OffsetYReal = source.WidgetProps.OffsetYReal;
			this.J.WidgetProps.TitleFontSize = source.WidgetProps.TitleFontSize;
			this.J.WidgetProps.TimestampFontSize = source.WidgetProps.TimestampFontSize;
			this.J.WidgetProps.SectionTitleFontSize = source.WidgetProps.SectionTitleFontSize;
			this.J.WidgetProps.SectionTextFontSize = source.WidgetProps.SectionTextFontSize;
			this.J.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(source.WidgetProps.Background.Data);
			this.J.WidgetProps.Background.Width = source.WidgetProps.Background.Width;
			this.J.WidgetProps.Background.Height = source.WidgetProps.Background.Height;
			this.J.WidgetProps.Background.ImageType = source.WidgetProps.Background.ImageType;
			this.J.WidgetProps.Background.ColorSpaceType = source.WidgetProps.Background.ColorSpaceType;
			this.J.WidgetProps.Background.BitsPerComponent = source.WidgetProps.Background.BitsPerComponent;
			this.J.WidgetProps.Background.Interpolate = source.WidgetProps.Background.Interpolate;
			this.J.WidgetProps.BackgroundStyle = source.WidgetProps.BackgroundStyle;
			this.J.WidgetProps.StretchX = source.WidgetProps.StretchX;
			this.J.WidgetProps.StretchY = source.WidgetProps.StretchY;
			this.J.WidgetProps.Rotate = source.WidgetProps.Rotate;
			this.J.WidgetProps.SignerCaption = source.WidgetProps.SignerCaption;
			this.J.WidgetProps.AlgorithmCaption = source.WidgetProps.AlgorithmCaption;
			this.J.WidgetProps.DateCaptionFormat = source.WidgetProps.DateCaptionFormat;
			this.J.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(source.WidgetProps.CustomAppearance);
			this.J.WidgetProps.HideDefaultText = source.WidgetProps.HideDefaultText;
			this.J.WidgetProps.CompressWidgetData = source.WidgetProps.CompressWidgetData;
			this.J.WidgetProps.CustomBackgroundContentStream = source.WidgetProps.CustomBackgroundContentStream;
			this.J.WidgetProps.ShowVisualStatus = source.WidgetProps.ShowVisualStatus;
			this.J.WidgetProps.CustomVisualStatusMatrix = source.WidgetProps.CustomVisualStatusMatrix;
			this.J.WidgetProps.IgnoreExistingAppearance = source.WidgetProps.IgnoreExistingAppearance;
			this.J.WidgetProps.BackgroundPosition = source.WidgetProps.BackgroundPosition;
			this.J.WidgetProps.BackgroundOffsetX = source.WidgetProps.BackgroundOffsetX;
			this.J.WidgetProps.BackgroundOffsetY = source.WidgetProps.BackgroundOffsetY;
			this.J.WidgetProps.PositionAnchor = source.WidgetProps.PositionAnchor;
			this.J.WidgetProps.AutoRotate = source.WidgetProps.AutoRotate;
			this.J.WidgetProps.UseLegacyVisualStyle = source.WidgetProps.UseLegacyVisualStyle;
			this.J.WidgetProps.AutoReverseRTLText = source.WidgetProps.AutoReverseRTLText;
			this.J.WidgetProps.AutoReshapeArabicSymbols = source.WidgetProps.AutoReshapeArabicSymbols;
			this.J.WidgetProps.UseArabicLigature = source.WidgetProps.UseArabicLigature;
			this.J.WidgetProps.CustomText.Assign(source.WidgetProps.CustomText);
			this.J.WidgetProps.ShowOnAllPages = source.WidgetProps.ShowOnAllPages;
			this.J.WidgetProps.PagesToPlaceOnCount = source.WidgetProps.PagesToPlaceOnCount;
			// Loop idiom used throughout: lastIndex starts at count - 1, the guard skips an empty
			// list, and lastIndex is bumped so the do/while stops after the last index. With count
			// 3, lastIndex goes 2 to 3 and indices 0, 1 and 2 are copied.
			int lastIndex = source.WidgetProps.PagesToPlaceOnCount - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					this.J.WidgetProps[index] = source.WidgetProps[index];
					index++;
				}
				while (index != lastIndex);
			}
			// Reset before the handler checks: a non-public-key handler leaves fnt at 0 and fnr
			// unchanged.
			this.fnt = 0;
			this.V = false;
			// Only public-key handlers supply signature contents; any other handler gets the value
			// from aT.P() instead.
			if (source.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				this.eqt = SBBufferUtils.__Global.CloneArray((source.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler).SignatureContents);
				if (source.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
				{
					// PAdESSignatureType 0 gives fnr 1/fnt 1, 1 gives fnr 2 with a derived level,
					// and 2 gives fnr 3/fnt 1; any other value leaves fnr as it was and fnt at 0.
					if ((int)(source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == 0)
					{
						this.fnr = 1;
						this.fnt = 1;
					}
					else if ((int)(source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == 1)
					{
						this.fnr = 2;
						SBCMS.TElSignedCMSMessage telSignedCMSMessage = (source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS;
						if (!skipCertificateCheck)
						{
							// Level 2 needs all of these: at least one CMS signature,
							// signing-certificate IDs on the first one, a PDF signing time that is
							// set while the CMS signing time is empty, and f above zero.
							if (telSignedCMSMessage.SignatureCount > 0 && telSignedCMSMessage[0].SigningCertificate.CertIDCount > 0 && !SBDateUtils.__Global.IsEmptyDateTime(source.SigningTime) && SBDateUtils.__Global.IsEmptyDateTime(telSignedCMSMessage[0].SigningTime) && this.f > 0)
							{
								bool hasSignerIdentifier = false;
								SBCMS.TElCMSSignature telCMSSignature = telSignedCMSMessage[0];
								lastIndex = telCMSSignature.SigningCertificate.CertIDCount - 1;
								index = 0;
								if (index <= lastIndex)
								{
									// Stops at the first identifier of type 0 or 2; one match is
									// enough for level 2.
									lastIndex++;
									do
									{
										SBCMS.TElCMSSignerIdentifier telCMSSignerIdentifier = telCMSSignature.SigningCertificate[index];
										if ((int)telCMSSignerIdentifier.SignerIdentifierType == 0 || (int)telCMSSignerIdentifier.SignerIdentifierType == 2)
										{
											hasSignerIdentifier = true;
											break;
										}
										index++;
									}
									while (index != lastIndex);
								}
								if (hasSignerIdentifier)
								{
									this.fnt = 2;
								}
							}
						}
						// Runs whenever level 2 was not reached, including when the check was
						// skipped: 7 if the first CMS signature includes a signature policy, else
						// 6.
						if (this.fnt == 0)
						{
							if (telSignedCMSMessage.SignatureCount > 0 && telSignedCMSMessage[0].SignaturePolicy.Included)
							{
								this.fnt = 7;
							}
							else
							{
								this.fnt = 6;
							}
						}
					}
					else if ((int)(source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == 2)
					{
						this.fnr = 3;
						this.fnt = 1;
					}
				}
				else
				{
					this.fnr = 1;
					this.fnt = 1;
				}
			}
			else
			{
				this.eqt = aT.P();
			}
		}

		/// <summary>
		/// Writes J's settings onto signature. document supplies the first page's size when
		/// adjustNegativeOffsets is true, and options, which may be null, controls auto-position
		/// and page placement. Unlike q, it also copies MDPHashAlgorithm.
		/// </summary>
		public void U(SBPDF.TElPDFSignature signature, SBPDF.TElPDFDocument document, bool adjustNegativeOffsets, JHl options)
		{
			SBPDF.TElPDFSignature telPDFSignature = signature;
			telPDFSignature.AuthorName = this.J.AuthorName;
			telPDFSignature.Invisible = this.J.Invisible;
			telPDFSignature.Location = this.J.Location;
			telPDFSignature.Reason = this.J.Reason;
			telPDFSignature.SignatureName = this.J.SignatureName;
			telPDFSignature.AlternateName = this.J.AlternateName;
			telPDFSignature.MappingName = this.J.MappingName;
			telPDFSignature.ContactInfo = this.J.ContactInfo;
			telPDFSignature.AllowedChanges = this.J.AllowedChanges;
			telPDFSignature.EmptyField = this.J.EmptyField;
			telPDFSignature.CustomData = SBBufferUtils.__Global.CloneArray(this.J.CustomData);
			telPDFSignature.SigningTime = this.eqq;
			// When S is false the target's SignatureType is left untouched rather than reset.
			if (this.S)
			{
				telPDFSignature.SignatureType = 2;
			}
			telPDFSignature.MDPHashAlgorithm = this.J.MDPHashAlgorithm;
			this.J.BuildProperties.CopyTo(telPDFSignature.BuildProperties);
			telPDFSignature.WidgetProps.AlgorithmInfo = this.J.WidgetProps.AlgorithmInfo;
			telPDFSignature.WidgetProps.AutoFontSize = this.J.WidgetProps.AutoFontSize;
			telPDFSignature.WidgetProps.AutoSize = this.J.WidgetProps.AutoSize;
			telPDFSignature.WidgetProps.AutoPos = this.J.WidgetProps.AutoPos;
			telPDFSignature.WidgetProps.AutoStretchBackground = this.J.WidgetProps.AutoStretchBackground;
			telPDFSignature.WidgetProps.Header = this.J.WidgetProps.Header;
			telPDFSignature.WidgetProps.HeightReal = this.J.WidgetProps.HeightReal;
			telPDFSignature.WidgetProps.WidthReal = this.J.WidgetProps.WidthReal;
			telPDFSignature.WidgetProps.Locked = this.J.WidgetProps.Locked;
			telPDFSignature.WidgetProps.LockedContents = this.J.WidgetProps.LockedContents;
			telPDFSignature.WidgetProps.NoRotate = this.J.WidgetProps.NoRotate;
			telPDFSignature.WidgetProps.NoView = this.J.WidgetProps.NoView;
			telPDFSignature.WidgetProps.NoZoom = this.J.WidgetProps.NoZoom;
			telPDFSignature.WidgetProps.Print = this.J.WidgetProps.Print;
			telPDFSignature.WidgetProps.ReadOnly = this.J.WidgetProps.ReadOnly;
			telPDFSignature.WidgetProps.ToggleNoView = this.J.WidgetProps.ToggleNoView;
			telPDFSignature.WidgetProps.ShowTimestamp = this.J.WidgetProps.ShowTimestamp;
			telPDFSignature.WidgetProps.SignerInfo = this.J.WidgetProps.SignerInfo;
			// With adjustNegativeOffsets, a negative offset counts back from the first page's far
			// edge: width 612 and OffsetXReal -200 give 412. With no pages the sign is flipped, so
			// -200 becomes 200. Without the flag, negative values are copied as they are.
			if (this.J.WidgetProps.OffsetXReal < 0.0 && adjustNegativeOffsets)
			{
				if (document.PageInfoCount > 0)
				{
					telPDFSignature.WidgetProps.OffsetXReal = document[0].Width + this.J.WidgetProps.OffsetXReal;
				}
				else
				{
					telPDFSignature.WidgetProps.OffsetXReal = -this.J.WidgetProps.OffsetXReal;
				}
			}
			else
			{
				telPDFSignature.WidgetProps.OffsetXReal = this.J.WidgetProps.OffsetXReal;
			}
			if (this.J.WidgetProps.OffsetYReal < 0.0 && adjustNegativeOffsets)
			{
				if (document.PageInfoCount > 0)
				{
					telPDFSignature.WidgetProps.OffsetYReal = document[0].Height + this.J.WidgetProps.OffsetYReal;
				}
				else
				{
					telPDFSignature.WidgetProps.OffsetYReal = -this.J.WidgetProps.OffsetYReal;
				}
			}
			else
			{
				telPDFSignature.WidgetProps.OffsetYReal = this.J.WidgetProps.OffsetYReal;
			}
			// Tests J's original offsets, not the adjusted ones, so a negative offset alone does
			// not turn off AutoPos; a nonzero options.fnn does. This must follow the AutoPos copy
			// above, which it overrides.
			if ((this.J.WidgetProps.OffsetXReal > 0.0 || this.J.WidgetProps.OffsetYReal > 0.0) || (options != null && options.fnn != 0))
			{
				telPDFSignature.WidgetProps.AutoPos = false;
			}
			// Any positive width or height means an explicit size, so AutoSize, copied earlier, is
			// switched off.
			if (this.J.WidgetProps.WidthReal > 0.0 || this.J.WidgetProps.HeightReal > 0.0)
			{
				telPDFSignature.WidgetProps.AutoSize = false;
			}
			telPDFSignature.WidgetProps.TitleFontSize = this.J.WidgetProps.TitleFontSize;
			telPDFSignature.WidgetProps.TimestampFontSize = this.J.WidgetProps.TimestampFontSize;
			telPDFSignature.WidgetProps.SectionTitleFontSize = this.J.WidgetProps.SectionTitleFontSize;
			telPDFSignature.WidgetProps.SectionTextFontSize = this.J.WidgetProps.SectionTextFontSize;
			// Sizes at or below 1E-05 count as unset; any one size above it turns off
			// AutoFontSize.
			if (telPDFSignature.WidgetProps.TitleFontSize > 1E-05 || telPDFSignature.WidgetProps.TimestampFontSize > 1E-05 || telPDFSignature.WidgetProps.SectionTitleFontSize > 1E-05 || telPDFSignature.WidgetProps.SectionTextFontSize > 1E-05)
			{
				telPDFSignature.WidgetProps.AutoFontSize = false;
			}
			telPDFSignature.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(this.J.WidgetProps.Background.Data);
			telPDFSignature.WidgetProps.Background.Width = this.J.WidgetProps.Background.Width;
			telPDFSignature.WidgetProps.Background.Height = this.J.WidgetProps.Background.Height;
			telPDFSignature.WidgetProps.Background.ImageType = this.J.WidgetProps.Background.ImageType;
			telPDFSignature.WidgetProps.Background.ColorSpaceType = this.J.WidgetProps.Background.ColorSpaceType;
			telPDFSignature.WidgetProps.Background.BitsPerComponent = this.J.WidgetProps.Background.BitsPerComponent;
			telPDFSignature.WidgetProps.Background.Interpolate = this.J.WidgetProps.Background.Interpolate;
			telPDFSignature.WidgetProps.BackgroundStyle = this.J.WidgetProps.BackgroundStyle;
			telPDFSignature.WidgetProps.StretchX = this.J.WidgetProps.StretchX;
			telPDFSignature.WidgetProps.StretchY = this.J.WidgetProps.StretchY;
			telPDFSignature.WidgetProps.Rotate = this.J.WidgetProps.Rotate;
			telPDFSignature.WidgetProps.SignerCaption = this.J.WidgetProps.SignerCaption;
			telPDFSignature.WidgetProps.AlgorithmCaption = this.J.WidgetProps.AlgorithmCaption;
			telPDFSignature.WidgetProps.DateCaptionFormat = this.J.WidgetProps.DateCaptionFormat;
			telPDFSignature.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(this.J.WidgetProps.CustomAppearance);
			telPDFSignature.WidgetProps.HideDefaultText = this.J.WidgetProps.HideDefaultText;
			telPDFSignature.WidgetProps.CompressWidgetData = this.J.WidgetProps.CompressWidgetData;
			telPDFSignature.WidgetProps.CustomBackgroundContentStream = this.J.WidgetProps.CustomBackgroundContentStream;
			telPDFSignature.WidgetProps.ShowVisualStatus = this.J.WidgetProps.ShowVisualStatus;
			telPDFSignature.WidgetProps.CustomVisualStatusMatrix = this.J.WidgetProps.CustomVisualStatusMatrix;
			telPDFSignature.WidgetProps.IgnoreExistingAppearance = this.J.WidgetProps.IgnoreExistingAppearance;
			telPDFSignature.WidgetProps.BackgroundPosition = this.J.WidgetProps.BackgroundPosition;
			telPDFSignature.WidgetProps.BackgroundOffsetX = this.J.WidgetProps.BackgroundOffsetX;
			telPDFSignature.WidgetProps.BackgroundOffsetY = this.J.WidgetProps.BackgroundOffsetY;
			telPDFSignature.WidgetProps.PositionAnchor = this.J.WidgetProps.PositionAnchor;
			telPDFSignature.WidgetProps.AutoRotate = this.J.WidgetProps.AutoRotate;
			telPDFSignature.WidgetProps.UseLegacyVisualStyle = this.J.WidgetProps.UseLegacyVisualStyle;
			telPDFSignature.WidgetProps.AutoReverseRTLText = this.J.WidgetProps.AutoReverseRTLText;
			telPDFSignature.WidgetProps.AutoReshapeArabicSymbols = this.J.WidgetProps.AutoReshapeArabicSymbols;
			telPDFSignature.WidgetProps.UseArabicLigature = this.J.WidgetProps.UseArabicLigature;
			telPDFSignature.WidgetProps.CustomText.Assign(this.J.WidgetProps.CustomText);
			// A null mask array is treated as length 0, and the mask's properties are copied only
			// when it holds data.
			byte[] data = this.J.WidgetProps.Background.MaskImage.Data;
			int maskLength;
			if (data != null)
			{
				maskLength = data.Length;
			}
			else
			{
				maskLength = 0;
			}
			if (maskLength > 0)
			{
				telPDFSignature.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(this.J.WidgetProps.Background.MaskImage.Data);
				telPDFSignature.WidgetProps.Background.MaskImage.Width = this.J.WidgetProps.Background.MaskImage.Width;
				telPDFSignature.WidgetProps.Background.MaskImage.Height = this.J.WidgetProps.Background.MaskImage.Height;
				telPDFSignature.WidgetProps.Background.MaskImage.ImageType = this.J.WidgetProps.Background.MaskImage.ImageType;
				telPDFSignature.WidgetProps.Background.MaskImage.ColorSpaceType = this.J.WidgetProps.Background.MaskImage.ColorSpaceType;
				telPDFSignature.WidgetProps.Background.MaskImage.BitsPerComponent = this.J.WidgetProps.Background.MaskImage.BitsPerComponent;
				telPDFSignature.WidgetProps.Background.MaskImage.Interpolate = this.J.WidgetProps.Background.MaskImage.Interpolate;
			}
			// Each image is copied into a new TElPDFImage and appended to the target's list;
			// existing target images are kept. If the copy or add throws, the new image goes
			// through aT.j and the exception is rethrown.
			int lastIndex = this.J.WidgetProps.Images.Count - 1;
			int index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					SBPDF.TElPDFImage telPDFImage = new SBPDF.TElPDFImage();
					try
					{
						(this.J.WidgetProps.Images[index] as SBPDF.TElPDFImage).CopyTo(telPDFImage);
						telPDFSignature.WidgetProps.Images.Add(telPDFImage);
					}
					catch (Exception)
					{
						object imageObject = telPDFImage;
						aT.j(ref imageObject);
						telPDFImage = (SBPDF.TElPDFImage)imageObject;
						throw;
					}
					index++;
				}
				while (index != lastIndex);
			}
			if (options != null)
			{
				// "all" or "*", in any case, marks every page index and sets ShowOnAllPages. The
				// range is the target's own PagesToPlaceOnCount, which U does not take from J.
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(options.fnm, "all") || SBStrUtils.__Global.StringEqualsIgnoreCase(options.fnm, "*"))
				{
					lastIndex = telPDFSignature.WidgetProps.PagesToPlaceOnCount - 1;
					index = 0;
					if (index <= lastIndex)
					{
						lastIndex++;
						do
						{
							telPDFSignature.WidgetProps[index] = true;
							index++;
						}
						while (index != lastIndex);
					}
					telPDFSignature.WidgetProps.ShowOnAllPages = true;
				}
				else
				{
					// Other specs are lowercased, then "first" becomes "0" and "last" the last
					// index; with 5 pages "last" becomes "4". The text is then handed to aT.I to
					// get page numbers.
					string pageSpec = SBStrUtils.__Global.StringToLower(options.fnm);
					pageSpec = SBStrUtils.__Global.StringReplace(pageSpec, "first", "0");
					pageSpec = SBStrUtils.__Global.StringReplace(pageSpec, "last", SBStrUtils.__Global.IntToStr(telPDFSignature.WidgetProps.PagesToPlaceOnCount - 1));
					int[] pages = aT.I(pageSpec);
					int[] pagesToCount = pages;
					int pageCount;
					if (pages != null)
					{
						pageCount = pagesToCount.Length;
					}
					else
					{
						pageCount = 0;
					}
					// When any numbers came back, every flag is cleared and only in-range numbers
					// are set; others are ignored. With 3 pages and numbers {1, 5}, only page 1 is
					// marked.
					if (pageCount > 0)
					{
						lastIndex = telPDFSignature.WidgetProps.PagesToPlaceOnCount - 1;
						index = 0;
						if (index <= lastIndex)
						{
							lastIndex++;
							do
							{
								telPDFSignature.WidgetProps[index] = false;
								index++;
							}
							while (index != lastIndex);
						}
						bool placed = false;
						int[] pagesToScan = pages;
						int scanCount;
						if (pages != null)
						{
							scanCount = pagesToScan.Length;
						}
						else
						{
							scanCount = 0;
						}
						lastIndex = scanCount - 1;
						index = 0;
						if (index <= lastIndex)
						{
							lastIndex++;
							do
							{
								if (pages[index] >= 0 && pages[index] < telPDFSignature.WidgetProps.PagesToPlaceOnCount)
								{
									telPDFSignature.WidgetProps[pages[index]] = true;
									placed = true;
								}
								index++;
							}
							while (index != lastIndex);
						}
						// None of the numbers was in range, so every flag stays cleared and
						// ShowOnAllPages is turned off.
						if (!placed)
						{
							telPDFSignature.WidgetProps.ShowOnAllPages = false;
						}
					}
					else
					{
						// No numbers at all: ShowOnAllPages is turned off and the existing flags
						// are left as they were.
						telPDFSignature.WidgetProps.ShowOnAllPages = false;
					}
				}
			}
		}

		/// <summary>
		/// The getter/setter pairs from here on act on J or on fields of this object; changes reach
		/// a target signature only on the next call to U.
		/// </summary>
		public string uu()
		{
			return this.J.AuthorName;
		}

		public void c(string value)
		{
			this.J.AuthorName = value;
		}

		public string ur()
		{
			return this.J.Location;
		}

		public void b(string value)
		{
			this.J.Location = value;
		}

		public string uO()
		{
			return this.J.Reason;
		}

		public void o(string value)
		{
			this.J.Reason = value;
		}

		public string uA()
		{
			return this.fns;
		}

		public void e(string value)
		{
			this.fns = value;
		}

		public string uV()
		{
			return this.J.SignatureName;
		}

		public void X(string value)
		{
			this.J.SignatureName = value;
		}

		/// <summary>
		/// There is no setter here for FullSignatureName; only q changes it, by copying from a
		/// source.
		/// </summary>
		public string uC()
		{
			return this.J.FullSignatureName;
		}

		public int uy()
		{
			return this.fnr;
		}

		/// <summary>
		/// The value is stored without any range check.
		/// </summary>
		public void G([ar("PDFSignatureTypes")] int value)
		{
			this.fnr = value;
		}

		public int ug()
		{
			return this.fnt;
		}

		/// <summary>
		/// Overrides the level q derived; the value is stored without any range check.
		/// </summary>
		public void K([ar("PAdESSignatureLevels")] int value)
		{
			this.fnt = value;
		}

		public string um()
		{
			return this.J.ContactInfo;
		}

		public void w(string value)
		{
			this.J.ContactInfo = value;
		}

		public int uN()
		{
			return (int)this.J.AllowedChanges;
		}

		/// <summary>
		/// Keeps only bits 1 and 2 of value: 7 becomes 3, and 4 becomes 0.
		/// </summary>
		public void v([ar("PDFSignatureAllowedChange")] int value)
		{
			short changes = 0;
			if ((value & 1) != 0)
			{
				changes |= 1;
			}
			if ((value & 2) != 0)
			{
				changes |= 2;
			}
			this.J.AllowedChanges = changes;
		}

		public bool uT()
		{
			return this.J.EmptyField;
		}

		public void n(bool value)
		{
			this.J.EmptyField = value;
		}

		/// <summary>
		/// Returns J's own array, while L passes its input through CloneArray before storing it.
		/// </summary>
		public byte[] uH()
		{
			return this.J.CustomData;
		}

		public void L(byte[] value)
		{
			this.J.CustomData = SBBufferUtils.__Global.CloneArray(value);
		}

		public bool ud()
		{
			return this.S;
		}

		public void h(bool value)
		{
			this.S = value;
		}

		/// <summary>
		/// Read-only; f changes only through q, ES and reset.
		/// </summary>
		public int uS()
		{
			return this.f;
		}

		/// <summary>
		/// These use the integer WidgetProps members, while Ed, d, ES and U work with the Real
		/// ones.
		/// </summary>
		public int up()
		{
			return this.J.WidgetProps.Height;
		}

		public void a(int value)
		{
			this.J.WidgetProps.Height = value;
		}

		public int uW()
		{
			return this.J.WidgetProps.Width;
		}

		public void s(int value)
		{
			this.J.WidgetProps.Width = value;
		}

		public int uQ()
		{
			return this.J.WidgetProps.OffsetX;
		}

		public void bc(int value)
		{
			this.J.WidgetProps.OffsetX = value;
		}

		public int ul()
		{
			return this.J.WidgetProps.OffsetY;
		}

		public void bb(int value)
		{
			this.J.WidgetProps.OffsetY = value;
		}

		/// <summary>
		/// Returns -1 for an invisible signature regardless of J.Page.
		/// </summary>
		public int uF()
		{
			int result;
			if (this.J.Invisible)
			{
				result = -1;
			}
			else
			{
				result = this.J.Page;
			}
			return result;
		}

		/// <summary>
		/// Adds this class's extra property names to those the base class reports; names are
		/// matched with aT.EW.
		/// </summary>
		protected internal override bool EH(string name)
		{
			return base.EH(name) || aT.EW(name, "DTSAccuracy") || aT.EW(name, "DTSSerialNumber") || aT.EW(name, "DTSTSAName") || aT.EW(name, "DTSTime") || aT.EW(name, "CustomSignedAttributes") || aT.EW(name, "CustomUnsignedAttributes") || aT.EW(name, "WidgetHeight") || aT.EW(name, "WidgetWidth") || aT.EW(name, "WidgetOffsetX") || aT.EW(name, "WidgetOffsetY") || aT.EW(name, "BuildProperties") || aT.EW(name, "BuildApplicationName") || aT.EW(name, "BuildApplicationVersion") || aT.EW(name, "MDPHashAlgorithm") || aT.EW(name, "AlternateName") || aT.EW(name, "MappingName") || aT.EW(name, "IsLTVEnabled");
		}

		/// <summary>
		/// Returns the named property as text. Most values pass through aN.sd.R().xA;
		/// MDPHashAlgorithm returns a bare algorithm name, and names not matched here go to
		/// base.Ed.
		/// </summary>
		protected internal override string Ed(string name)
		{
			string result;
			if (aT.EW(name, "DTSAccuracy"))
			{
				result = aN.sd.R().xA(this.fnu);
			}
			else if (aT.EW(name, "DTSSerialNumber"))
			{
				result = aN.sd.R().xA(this.O);
			}
			else if (aT.EW(name, "DTSTSAName"))
			{
				result = aN.sd.R().xA(this.P);
			}
			else if (aT.EW(name, "DTSTime"))
			{
				result = aN.sd.R().xA(this.fnv);
			}
			else if (aT.EW(name, "CustomSignedAttributes"))
			{
				result = aN.sd.R().xA(this.E);
			}
			else if (aT.EW(name, "CustomUnsignedAttributes"))
			{
				result = aN.sd.R().xA(this.T);
			}
			else if (aT.EW(name, "WidgetHeight"))
			{
				result = aN.sd.R().xA(this.J.WidgetProps.HeightReal);
			}
			else if (aT.EW(name, "WidgetWidth"))
			{
				result = aN.sd.R().xA(this.J.WidgetProps.WidthReal);
			}
			else if (aT.EW(name, "WidgetOffsetX"))
			{
				result = aN.sd.R().xA(this.J.WidgetProps.OffsetXReal);
			}
			else if (aT.EW(name, "WidgetOffsetY"))
			{
				result = aN.sd.R().xA(this.J.WidgetProps.OffsetYReal);
			}
			else if (aT.EW(name, "BuildProperties"))
			{
				result = aN.sd.R().xA(JVr.qE(this.J.BuildProperties));
			}
			else if (aT.EW(name, "BuildApplicationName"))
			{
				result = aN.sd.R().xA(this.J.BuildProperties.Application.ModuleName);
			}
			else if (aT.EW(name, "BuildApplicationVersion"))
			{
				// When aT.a accepts RevisionNumberEx, the numeric RevisionNumber is used if
				// nonzero, and an empty string otherwise; in all other cases RevisionNumberEx
				// itself is returned.
				if (aT.a(this.J.BuildProperties.Application.RevisionNumberEx))
				{
					if (this.J.BuildProperties.Application.RevisionNumber != 0)
					{
						result = aN.sd.R().xA((long)this.J.BuildProperties.Application.RevisionNumber);
					}
					else
					{
						result = aN.sd.R().xA("");
					}
				}
				else
				{
					result = aN.sd.R().xA(this.J.BuildProperties.Application.RevisionNumberEx);
				}
			}
			else if (aT.EW(name, "MDPHashAlgorithm"))
			{
				switch (this.J.MDPHashAlgorithm)
				{
					case 1:
						result = "MD5";
						break;
					case 2:
						result = "SHA1";
						break;
					case 3:
						result = "SHA256";
						break;
					case 4:
						result = "SHA384";
						break;
					case 5:
						result = "SHA512";
						break;
					case 6:
						result = "RIPEMD160";
						break;
					case 7:
						result = "SHA3_256";
						break;
					case 8:
						result = "SHA3_384";
						break;
					case 9:
						result = "SHA3_512";
						break;
					case 10:
						result = "SHAKE_256";
						break;
					default:
						// Codes outside 1-10 are checked for 253 ("auto") and 254 ("none");
						// anything else gives "Unknown".
						switch (this.J.MDPHashAlgorithm)
						{
							case 253:
								result = "auto";
								break;
							case 254:
								result = "none";
								break;
							default:
								result = "Unknown";
								break;
						}
						break;
				}
			}
			else if (aT.EW(name, "AlternateName"))
			{
				result = aN.sd.R().xA(this.J.AlternateName);
			}
			else if (aT.EW(name, "MappingName"))
			{
				result = aN.sd.R().xA(this.J.MappingName);
			}
			else if (aT.EW(name, "IsLTVEnabled"))
			{
				result = aN.sd.R().xA(this.V);
			}
			else
			{
				result = base.Ed(name);
			}
			return result;
		}

		/// <summary>
		/// Sets a named property from text. The DTS names and "IsLTVEnabled" have no branch here,
		/// so they fall through to base.d even though EH lists them.
		/// </summary>
		protected internal override void d(string name, string value)
		{
			if (aT.EW(name, "CustomSignedAttributes"))
			{
				this.E = aN.sd.R().L(value);
			}
			else if (aT.EW(name, "CustomUnsignedAttributes"))
			{
				this.T = aN.sd.R().L(value);
			}
			else if (aT.EW(name, "WidgetHeight"))
			{
				// The size and offset values go to the Real widget members, parsed by aN.sd.R().I
				// with 0.0 as the second argument.
				this.J.WidgetProps.HeightReal = aN.sd.R().I(value, 0.0);
			}
			else if (aT.EW(name, "WidgetWidth"))
			{
				this.J.WidgetProps.WidthReal = aN.sd.R().I(value, 0.0);
			}
			else if (aT.EW(name, "WidgetOffsetX"))
			{
				this.J.WidgetProps.OffsetXReal = aN.sd.R().I(value, 0.0);
			}
			else if (aT.EW(name, "WidgetOffsetY"))
			{
				this.J.WidgetProps.OffsetYReal = aN.sd.R().I(value, 0.0);
			}
			else if (aT.EW(name, "BuildProperties"))
			{
				// JVr.K writes the parsed text into J's BuildProperties, the counterpart of JVr.qE
				// in Ed.
				JVr.K(aN.sd.R().L(value), this.J.BuildProperties);
			}
			else if (aT.EW(name, "BuildApplicationName"))
			{
				this.J.BuildProperties.Application.ModuleName = aN.sd.R().L(value);
			}
			else if (aT.EW(name, "BuildApplicationVersion"))
			{
				this.J.BuildProperties.Application.RevisionNumberEx = aN.sd.R().L(value);
			}
			else if (aT.EW(name, "MDPHashAlgorithm"))
			{
				if (aT.EW(value, "MD5"))
				{
					this.J.MDPHashAlgorithm = 1;
				}
				else if (aT.EW(value, "SHA1"))
				{
					this.J.MDPHashAlgorithm = 2;
				}
				else if (aT.EW(value, "SHA256"))
				{
					this.J.MDPHashAlgorithm = 3;
				}
				else if (aT.EW(value, "SHA384"))
				{
					this.J.MDPHashAlgorithm = 4;
				}
				else if (aT.EW(value, "SHA512"))
				{
					this.J.MDPHashAlgorithm = 5;
				}
				else if (aT.EW(value, "RIPEMD160"))
				{
					this.J.MDPHashAlgorithm = 6;
				}
				else if (aT.EW(value, "SHA3_256") || aT.EW(value, "SHA3-256"))
				{
					this.J.MDPHashAlgorithm = 7;
				}
				else if (aT.EW(value, "SHA3_384") || aT.EW(value, "SHA3-384"))
				{
					this.J.MDPHashAlgorithm = 8;
				}
				else if (aT.EW(value, "SHA3_512") || aT.EW(value, "SHA3-512"))
				{
					this.J.MDPHashAlgorithm = 9;
				}
				else if (aT.EW(value, "SHAKE_256") || aT.EW(value, "SHAKE-256"))
				{
					this.J.MDPHashAlgorithm = 10;
				}
				else if (aT.EW(value, "auto"))
				{
					this.J.MDPHashAlgorithm = 253;
				}
				else if (aT.EW(value, "none"))
				{
					this.J.MDPHashAlgorithm = 254;
				}
				else
				{
					// Unrecognised names go to aT.Ed with this code and message; MDPHashAlgorithm
					// is left unchanged.
					aT.Ed(1048577, "Invalid value");
				}
			}
			else if (aT.EW(name, "AlternateName"))
			{
				this.J.AlternateName = aN.sd.R().L(value);
			}
			else if (aT.EW(name, "MappingName"))
			{
				this.J.MappingName = aN.sd.R().L(value);
			}
			else
			{
				base.d(name, value);
			}
		}

		/// <summary>
		/// A new instance starts in the constructor's defaults and copies nothing from this one.
		/// </summary>
		public override aw xV()
		{
			return new JHo();
		}

		/// <summary>
		/// Copies all state from source, another JHo; any other type goes through aT.c() first.
		/// Fields copied through the setters keep their rules, so v masks allowed changes and L
		/// clones custom data. Only the four Real widget size and offset values are taken from the
		/// widget settings. base.ES runs last.
		/// </summary>
		public override void ES(aw source)
		{
			JHo self = this;
			if (!(source is JHo))
			{
				aT.c();
			}
			self.c((source as JHo).ui());
			self.b((source as JHo).uB());
			self.o((source as JHo).uZ());
			self.e((source as JHo).rJ());
			self.X((source as JHo).rE());
			this.J.AlternateName = (source as JHo).J.AlternateName;
			this.J.MappingName = (source as JHo).J.MappingName;
			self.G((source as JHo).rx());
			self.K((source as JHo).rk());
			self.w((source as JHo).ru());
			self.v((source as JHo).rr());
			self.n((source as JHo).rO());
			self.L((source as JHo).rA());
			self.h((source as JHo).rV());
			this.J.WidgetProps.HeightReal = (source as JHo).J.WidgetProps.HeightReal;
			this.J.WidgetProps.WidthReal = (source as JHo).J.WidgetProps.WidthReal;
			this.J.WidgetProps.OffsetXReal = (source as JHo).J.WidgetProps.OffsetXReal;
			this.J.WidgetProps.OffsetYReal = (source as JHo).J.WidgetProps.OffsetYReal;
			this.f = (source as JHo).f;
			this.fns = (source as JHo).fns;
			this.fnt = (source as JHo).fnt;
			this.S = (source as JHo).S;
			this.V = (source as JHo).V;
			this.f = (source as JHo).f;
			this.x = (source as JHo).x;
			this.fnu = (source as JHo).fnu;
			this.O = (source as JHo).O;
			this.P = (source as JHo).P;
			this.fnv = (source as JHo).fnv;
			this.E = (source as JHo).E;
			this.T = (source as JHo).T;
			base.ES(source);
		}

		/// <summary>
		/// Runs base.xA first, then releases J via aT.j, replaces it with a new signature and
		/// restores every field to the constructor's defaults; keep the two lists in step.
		/// </summary>
		public override void xA()
		{
			base.xA();
			object signatureObject = this.J;
			aT.j(ref signatureObject);
			this.J = (SBPDF.TElPDFSignature)signatureObject;
			this.J = new SBPDF.TElPDFSignature(null);
			this.fns = "";
			this.fnr = 2;
			this.fnt = 2;
			this.S = false;
			this.V = false;
			this.f = 0;
			this.x = false;
			this.fnu = 0L;
			this.O = "";
			this.P = "";
			this.fnv = "";
			this.E = "";
			this.T = "";
		}

		/// <summary>
		/// fnr and fnt start at 2, and the string fields start empty rather than null.
		/// </summary>
		public JHo()
		{
			this.J = new SBPDF.TElPDFSignature(null);
			this.fns = "";
			this.fnr = 2;
			this.fnt = 2;
			this.S = false;
			this.V = false;
			this.f = 0;
			this.x = false;
			this.fnu = 0L;
			this.O = "";
			this.P = "";
			this.fnv = "";
			this.E = "";
			this.T = "";
		}

		/// <summary>
		/// J is released before base.xC runs and then holds whatever aT.j left in the reference.
		/// </summary>
		public override void xC()
		{
			object signatureObject = this.J;
			aT.j(ref signatureObject);
			this.J = (SBPDF.TElPDFSignature)signatureObject;
			base.xC();
		}

		/// <summary>
		/// Each of these one-line methods forwards to a getter above; ES reads the source through
		/// them.
		/// </summary>
		public string ui()
		{
			JHo self = this;
			return self.uu();
		}

		public string uB()
		{
			JHo self = this;
			return self.ur();
		}

		public string uZ()
		{
			JHo self = this;
			return self.uO();
		}

		public string rJ()
		{
			JHo self = this;
			return self.uA();
		}

		public string rE()
		{
			JHo self = this;
			return self.uV();
		}

		/// <summary>
		/// Forwards to X, the SignatureName setter.
		/// </summary>
		public void bo(string value)
		{
			JHo self = this;
			self.X(value);
		}

		public int rx()
		{
			JHo self = this;
			return self.uy();
		}

		public int rk()
		{
			JHo self = this;
			return self.ug();
		}

		public string ru()
		{
			JHo self = this;
			return self.um();
		}

		public int rr()
		{
			JHo self = this;
			return self.uN();
		}

		public bool rO()
		{
			JHo self = this;
			return self.uT();
		}

		public byte[] rA()
		{
			JHo self = this;
			return self.uH();
		}

		public bool rV()
		{
			JHo self = this;
			return self.ud();
		}

		[af(false)]
		public SBPDF.TElPDFSignature x_
		{
			get
			{
				return this.J;
			}
		}
	}
}

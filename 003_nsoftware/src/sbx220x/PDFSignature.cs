/*
 * Holds the settings and validation results of one PDF signature as a storage object: most
 * signature and widget settings live in an owned TElPDFSignature, and the rest live in public
 * fields. The constructor creates that object, so it exists before any other method runs. LoadFrom
 * copies a library signature into it and derives the level and contents from the security handler.
 * ApplyTo writes the stored settings onto another library signature, turning negative offsets into
 * edge-relative ones, clearing auto flags and choosing the pages the widget is placed on. The
 * Get/Set methods and read-only properties wrap these values, turning OIDs, hashes and times into
 * strings.
 */
using System;
using SBUtils;
using SBPDF;
using SBPDFSecurity;
using SBStrUtils;
using SBX509;

namespace sbx220x
{
	/// <summary>
	/// Declares PDFSignature as a CustomStorage subclass, so lists and copies go through the
	/// overrides Ec, yb and Es below.
	/// </summary>
	[StorageClass("PDFSignature", 2049, "")]
	public class PDFSignature : CustomStorage
	{
		/// <summary>
		/// Created in the constructor and never replaced except in Es; most getters and setters
		/// read or write through it, so it must not be null while they run.
		/// </summary>
		public TElPDFSignature signature;
		public string label;
		/// <summary>
		/// LoadFrom assigns 0, 1, 2 or 4 depending on the PAdES type; SetLevel accepts any integer.
		/// </summary>
		public int level;
		/// <summary>
		/// True when the source SignatureType is 2; ApplyTo writes 2 back only when it is set and
		/// otherwise leaves the target's type unchanged.
		/// </summary>
		public bool altSignatureType;
		public byte[] policyId;
		public string policyHashAlgorithm;
		public byte[] policyHash;
		/// <summary>
		/// Set to -1 by LoadFrom when reading the source's coverage end fails.
		/// </summary>
		public int coverageEndsAt;
		public string infoText;
		public DateTime validationTime;
		public string hashAlgorithm;
		/// <summary>
		/// Cloned from a public-key handler in LoadFrom, and empty for any other handler.
		/// </summary>
		public byte[] signatureContents;
		/// <summary>
		/// Starts at -1; nothing in this class changes it.
		/// </summary>
		public int index;
		public bool validated;
		public int signatureValidity;
		public TSBCertificateValidity chainValidity;
		public int status;
		public string message;
		public bool pending;
		public bool marked;
		public long position;
		public string extraText;
		public string extraValue;
		public string extraInfo;

		/// <summary>
		/// Copies the descriptive fields, the widget appearance and the per-page placement flags
		/// from source into the owned signature. Byte arrays are cloned, so later changes to source
		/// do not reach this object. FullSignatureName, ShowOnAllPages and the page flags are
		/// copied here but are not written by ApplyTo, and MaskImage and Images are written only by
		/// ApplyTo.
		/// </summary>
		public void LoadFrom(TElPDFSignature source)
		{
			signature.AuthorName = source.AuthorName;
			signature.Invisible = source.Invisible;
			signature.Location = source.Location;
			signature.Reason = source.Reason;
			signature.SignatureName = source.SignatureName;
			signature.FullSignatureName = source.FullSignatureName;
			signature.ContactInfo = source.ContactInfo;
			signature.AllowedChanges = source.AllowedChanges;
			signature.EmptyField = source.EmptyField;
			signature.CustomData = SBBufferUtils.__Global.CloneArray(source.CustomData);
			signature.SigningTime = source.SigningTime;
			// A failed read leaves -1 as a marker instead of aborting the whole copy.
			try
			{
				coverageEndsAt = (int)source.CoverageEndsAt;
			}
			catch (Exception)
			{
				coverageEndsAt = -1;
			}
			altSignatureType = (source.SignatureType == 2);
			signature.WidgetProps.AlgorithmInfo = source.WidgetProps.AlgorithmInfo;
			signature.WidgetProps.AutoFontSize = source.WidgetProps.AutoFontSize;
			signature.WidgetProps.AutoSize = source.WidgetProps.AutoSize;
			signature.WidgetProps.AutoPos = source.WidgetProps.AutoPos;
			signature.WidgetProps.AutoStretchBackground = source.WidgetProps.AutoStretchBackground;
			signature.WidgetProps.Header = source.WidgetProps.Header;
			signature.WidgetProps.HeightReal = source.WidgetProps.HeightReal;
			signature.WidgetProps.WidthReal = source.WidgetProps.WidthReal;
			signature.WidgetProps.Locked = source.WidgetProps.Locked;
			signature.WidgetProps.LockedContents = source.WidgetProps.LockedContents;
			signature.WidgetProps.NoRotate = source.WidgetProps.NoRotate;
			signature.WidgetProps.NoView = source.WidgetProps.NoView;
			signature.WidgetProps.NoZoom = source.WidgetProps.NoZoom;
			signature.WidgetProps.Print = source.WidgetProps.Print;
			signature.WidgetProps.ReadOnly = source.WidgetProps.ReadOnly;
			signature.WidgetProps.ToggleNoView = source.WidgetProps.ToggleNoView;
			signature.WidgetProps.ShowTimestamp = source.WidgetProps.ShowTimestamp;
			signature.WidgetProps.SignerInfo = source.WidgetProps.SignerInfo;
			signature.WidgetProps.OffsetXReal = source.WidgetProps.OffsetXReal;
			signature.WidgetProps.OffsetYReal = source.WidgetProps.OffsetYReal;
			signature.WidgetProps.TitleFontSize = source.WidgetProps.TitleFontSize;
			signature.WidgetProps.TimestampFontSize = source.WidgetProps.TimestampFontSize;
			signature.WidgetProps.SectionTitleFontSize = source.WidgetProps.SectionTitleFontSize;
			signature.WidgetProps.SectionTextFontSize = source.WidgetProps.SectionTextFontSize;
			signature.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(source.WidgetProps.Background.Data);
			signature.WidgetProps.Background.Width = source.WidgetProps.Background.Width;
			signature.WidgetProps.Background.Height = source.WidgetProps.Background.Height;
			signature.WidgetProps.Background.ImageType = source.WidgetProps.Background.ImageType;
			signature.WidgetProps.Background.ColorSpaceType = source.WidgetProps.Background.ColorSpaceType;
			signature.WidgetProps.Background.BitsPerComponent = source.WidgetProps.Background.BitsPerComponent;
			signature.WidgetProps.Background.Interpolate = source.WidgetProps.Background.Interpolate;
			signature.WidgetProps.BackgroundStyle = source.WidgetProps.BackgroundStyle;
			signature.WidgetProps.StretchX = source.WidgetProps.StretchX;
			signature.WidgetProps.StretchY = source.WidgetProps.StretchY;
			signature.WidgetProps.Rotate = source.WidgetProps.Rotate;
			signature.WidgetProps.SignerCaption = source.WidgetProps.SignerCaption;
			signature.WidgetProps.AlgorithmCaption = source.WidgetProps.AlgorithmCaption;
			signature.WidgetProps.DateCaptionFormat = source.WidgetProps.DateCaptionFormat;
			signature.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(source.WidgetProps.CustomAppearance);
			signature.WidgetProps.HideDefaultText = source.WidgetProps.HideDefaultText;
			signature.WidgetProps.CompressWidgetData = source.WidgetProps.CompressWidgetData;
			signature.WidgetProps.CustomBackgroundContentStream = source.WidgetProps.CustomBackgroundContentStream;
			signature.WidgetProps.ShowVisualStatus = source.WidgetProps.ShowVisualStatus;
			signature.WidgetProps.CustomVisualStatusMatrix = source.WidgetProps.CustomVisualStatusMatrix;
			signature.WidgetProps.IgnoreExistingAppearance = source.WidgetProps.IgnoreExistingAppearance;
			signature.WidgetProps.BackgroundPosition = source.WidgetProps.BackgroundPosition;
			signature.WidgetProps.BackgroundOffsetX = source.WidgetProps.BackgroundOffsetX;
			signature.WidgetProps.BackgroundOffsetY = source.WidgetProps.BackgroundOffsetY;
			signature.WidgetProps.PositionAnchor = source.WidgetProps.PositionAnchor;
			signature.WidgetProps.AutoRotate = source.WidgetProps.AutoRotate;
			signature.WidgetProps.UseLegacyVisualStyle = source.WidgetProps.UseLegacyVisualStyle;
			// Assign copies the text contents into the existing CustomText object, so the two
			// signatures do not share it.
			signature.WidgetProps.CustomText.Assign(source.WidgetProps.CustomText);
			signature.WidgetProps.ShowOnAllPages = source.WidgetProps.ShowOnAllPages;
			// The count is set before the flag loop, so the indexer below covers exactly that many
			// pages.
			signature.WidgetProps.PagesToPlaceOnCount = source.WidgetProps.PagesToPlaceOnCount;
			// The loop runs for pages 0 to count-1: with a count of 3 it copies flags 0, 1 and 2,
			// and with a count of 0 it copies nothing.
			int last = (int)source.WidgetProps.PagesToPlaceOnCount - 1;
			int page = 0;
			if (page <= last)
			{
				last++;
				do
				{
					signature.WidgetProps[page] = source.WidgetProps[page];
					page++;
				}
				while (page != last);
			}
			// Only public-key handlers carry signature contents; for any other handler the
			// contents become empty and level keeps its previous value.
			if (source.Handler is TElPDFPublicKeySecurityHandler)
			{
				signatureContents = SBBufferUtils.__Global.CloneArray((source.Handler as TElPDFPublicKeySecurityHandler).SignatureContents);
				// An advanced handler maps its PAdES type to a level. Basic gives 0, enhanced
				// gives 1 or 2, and a document timestamp gives 4. Any other type leaves level
				// unchanged.
				if (source.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
				{
					if ((source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
					{
						level = 0;
					}
					else if ((source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastEnhanced)
					{
						// Level 2 needs at least one CMS signature whose first signer has an
						// included signature policy; the count check keeps CMS[0] from being read
						// when there are no signatures.
						if ((source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS.SignatureCount > 0 && (source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS[0].SignaturePolicy.Included)
						{
							level = 2;
						}
						else
						{
							level = 1;
						}
					}
					else if ((source.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp)
					{
						level = 4;
					}
				}
				else
				{
					// A plain public-key handler, not the advanced one, always gives level 0.
					level = 0;
				}
			}
			else
			{
				signatureContents = SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>
		/// Writes the stored settings onto target. Negative offsets are resolved against the first
		/// page of document when relativeOffsets is set. The AutoPos, AutoSize and AutoFontSize
		/// flags are cleared whenever explicit values make them moot. When signatures is non-null,
		/// its n string picks the pages that carry the widget. The auto flags are copied before
		/// they are overridden, so the overrides must stay after the copies.
		/// </summary>
		public void ApplyTo(TElPDFSignature target, TElPDFDocument document, bool relativeOffsets, PDFSignatures signatures)
		{
			target.AuthorName = signature.AuthorName;
			target.Invisible = signature.Invisible;
			target.Location = signature.Location;
			target.Reason = signature.Reason;
			target.SignatureName = signature.SignatureName;
			target.ContactInfo = signature.ContactInfo;
			target.AllowedChanges = signature.AllowedChanges;
			target.EmptyField = signature.EmptyField;
			target.CustomData = SBBufferUtils.__Global.CloneArray(signature.CustomData);
			target.SigningTime = signature.SigningTime;
			// Only the alternative type is forced; otherwise target keeps whatever SignatureType
			// it already has.
			if (altSignatureType)
			{
				target.SignatureType = 2;
			}
			target.WidgetProps.AlgorithmInfo = signature.WidgetProps.AlgorithmInfo;
			target.WidgetProps.AutoFontSize = signature.WidgetProps.AutoFontSize;
			target.WidgetProps.AutoSize = signature.WidgetProps.AutoSize;
			target.WidgetProps.AutoPos = signature.WidgetProps.AutoPos;
			target.WidgetProps.AutoStretchBackground = signature.WidgetProps.AutoStretchBackground;
			target.WidgetProps.Header = signature.WidgetProps.Header;
			target.WidgetProps.HeightReal = signature.WidgetProps.HeightReal;
			target.WidgetProps.WidthReal = signature.WidgetProps.WidthReal;
			target.WidgetProps.Locked = signature.WidgetProps.Locked;
			target.WidgetProps.LockedContents = signature.WidgetProps.LockedContents;
			target.WidgetProps.NoRotate = signature.WidgetProps.NoRotate;
			target.WidgetProps.NoView = signature.WidgetProps.NoView;
			target.WidgetProps.NoZoom = signature.WidgetProps.NoZoom;
			target.WidgetProps.Print = signature.WidgetProps.Print;
			target.WidgetProps.ReadOnly = signature.WidgetProps.ReadOnly;
			target.WidgetProps.ToggleNoView = signature.WidgetProps.ToggleNoView;
			target.WidgetProps.ShowTimestamp = signature.WidgetProps.ShowTimestamp;
			target.WidgetProps.SignerInfo = signature.WidgetProps.SignerInfo;
			// A negative offset with relativeOffsets counts from the right edge of page 0. With a
			// width of 600 and an offset of -150, the result is 450. With no page info, -150
			// becomes 150.
			if (signature.WidgetProps.OffsetXReal < 0.0 && relativeOffsets)
			{
				if (document.PageInfoCount > 0)
				{
					target.WidgetProps.OffsetXReal = document[0].Width + signature.WidgetProps.OffsetXReal;
				}
				else
				{
					target.WidgetProps.OffsetXReal = -signature.WidgetProps.OffsetXReal;
				}
			}
			else
			{
				target.WidgetProps.OffsetXReal = signature.WidgetProps.OffsetXReal;
			}
			// The same rule applies vertically, measured from the height of page 0.
			if (signature.WidgetProps.OffsetYReal < 0.0 && relativeOffsets)
			{
				if (document.PageInfoCount > 0)
				{
					target.WidgetProps.OffsetYReal = document[0].Height + signature.WidgetProps.OffsetYReal;
				}
				else
				{
					target.WidgetProps.OffsetYReal = -signature.WidgetProps.OffsetYReal;
				}
			}
			else
			{
				target.WidgetProps.OffsetYReal = signature.WidgetProps.OffsetYReal;
			}
			// This reads the stored offsets, not the translated ones, so a negative relative
			// offset alone does not clear AutoPos. A nonzero signatures.H clears it no matter what
			// the offsets are.
			if (signature.WidgetProps.OffsetXReal > 0.0 || signature.WidgetProps.OffsetYReal > 0.0 || (signatures != null && (int)signatures.H != 0))
			{
				target.WidgetProps.AutoPos = false;
			}
			// Any positive explicit width or height turns off automatic sizing.
			if (signature.WidgetProps.WidthReal > 0.0 || signature.WidgetProps.HeightReal > 0.0)
			{
				target.WidgetProps.AutoSize = false;
			}
			target.WidgetProps.TitleFontSize = signature.WidgetProps.TitleFontSize;
			target.WidgetProps.TimestampFontSize = signature.WidgetProps.TimestampFontSize;
			target.WidgetProps.SectionTitleFontSize = signature.WidgetProps.SectionTitleFontSize;
			target.WidgetProps.SectionTextFontSize = signature.WidgetProps.SectionTextFontSize;
			// Sizes at or below 1E-05 count as unset, so only a real font size turns off
			// AutoFontSize.
			if (target.WidgetProps.TitleFontSize > 1E-05 || target.WidgetProps.TimestampFontSize > 1E-05 || target.WidgetProps.SectionTitleFontSize > 1E-05 || target.WidgetProps.SectionTextFontSize > 1E-05)
			{
				target.WidgetProps.AutoFontSize = false;
			}
			target.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(signature.WidgetProps.Background.Data);
			target.WidgetProps.Background.Width = signature.WidgetProps.Background.Width;
			target.WidgetProps.Background.Height = signature.WidgetProps.Background.Height;
			target.WidgetProps.Background.ImageType = signature.WidgetProps.Background.ImageType;
			target.WidgetProps.Background.ColorSpaceType = signature.WidgetProps.Background.ColorSpaceType;
			target.WidgetProps.Background.BitsPerComponent = signature.WidgetProps.Background.BitsPerComponent;
			target.WidgetProps.Background.Interpolate = signature.WidgetProps.Background.Interpolate;
			target.WidgetProps.BackgroundStyle = signature.WidgetProps.BackgroundStyle;
			target.WidgetProps.StretchX = signature.WidgetProps.StretchX;
			target.WidgetProps.StretchY = signature.WidgetProps.StretchY;
			target.WidgetProps.Rotate = signature.WidgetProps.Rotate;
			target.WidgetProps.SignerCaption = signature.WidgetProps.SignerCaption;
			target.WidgetProps.AlgorithmCaption = signature.WidgetProps.AlgorithmCaption;
			target.WidgetProps.DateCaptionFormat = signature.WidgetProps.DateCaptionFormat;
			target.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(signature.WidgetProps.CustomAppearance);
			target.WidgetProps.HideDefaultText = signature.WidgetProps.HideDefaultText;
			target.WidgetProps.CompressWidgetData = signature.WidgetProps.CompressWidgetData;
			target.WidgetProps.CustomBackgroundContentStream = signature.WidgetProps.CustomBackgroundContentStream;
			target.WidgetProps.ShowVisualStatus = signature.WidgetProps.ShowVisualStatus;
			target.WidgetProps.CustomVisualStatusMatrix = signature.WidgetProps.CustomVisualStatusMatrix;
			target.WidgetProps.IgnoreExistingAppearance = signature.WidgetProps.IgnoreExistingAppearance;
			target.WidgetProps.BackgroundPosition = signature.WidgetProps.BackgroundPosition;
			target.WidgetProps.BackgroundOffsetX = signature.WidgetProps.BackgroundOffsetX;
			target.WidgetProps.BackgroundOffsetY = signature.WidgetProps.BackgroundOffsetY;
			target.WidgetProps.PositionAnchor = signature.WidgetProps.PositionAnchor;
			target.WidgetProps.AutoRotate = signature.WidgetProps.AutoRotate;
			target.WidgetProps.UseLegacyVisualStyle = signature.WidgetProps.UseLegacyVisualStyle;
			target.WidgetProps.CustomText.Assign(signature.WidgetProps.CustomText);
			// The mask is copied only when its data is non-empty; otherwise target keeps the mask
			// it already had.
			byte[] maskData = signature.WidgetProps.Background.MaskImage.Data;
			int maskLength;
			if (maskData != null)
			{
				maskLength = maskData.Length;
			}
			else
			{
				maskLength = 0;
			}
			if (maskLength > 0)
			{
				target.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(signature.WidgetProps.Background.MaskImage.Data);
				target.WidgetProps.Background.MaskImage.Width = signature.WidgetProps.Background.MaskImage.Width;
				target.WidgetProps.Background.MaskImage.Height = signature.WidgetProps.Background.MaskImage.Height;
				target.WidgetProps.Background.MaskImage.ImageType = signature.WidgetProps.Background.MaskImage.ImageType;
				target.WidgetProps.Background.MaskImage.ColorSpaceType = signature.WidgetProps.Background.MaskImage.ColorSpaceType;
				target.WidgetProps.Background.MaskImage.BitsPerComponent = signature.WidgetProps.Background.MaskImage.BitsPerComponent;
				target.WidgetProps.Background.MaskImage.Interpolate = signature.WidgetProps.Background.MaskImage.Interpolate;
			}
			// Each stored image is copied into a fresh TElPDFImage before it is added, so target
			// never holds the stored instances.
			int last = (int)signature.WidgetProps.Images.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					TElPDFImage image = new TElPDFImage();
					try
					{
						(signature.WidgetProps.Images[i] as TElPDFImage).CopyTo(image);
						target.WidgetProps.Images.Add(image);
					}
					catch (Exception)
					{
						// On failure the image that was not added goes to zQ.T and the exception
						// is rethrown. Images added earlier stay in target.
						object released = image;
						zQ.T(ref released);
						image = (TElPDFImage)released;
						throw;
					}
					i++;
				}
				while (i != last);
			}
			// Without a signatures object, page placement on target is left as it was.
			if (signatures == null)
			{
				return;
			}
			// "all" or "*", in any case, selects every page; any other text is treated as a page
			// list.
			if (!SBStrUtils.__Global.StringEqualsIgnoreCase(signatures.n, "all") && !SBStrUtils.__Global.StringEqualsIgnoreCase(signatures.n, "*"))
			{
				// Lowercasing lets "First" and "LAST" match. With a target count of 5,
				// "First,Last" becomes "0,4" before zQ.S parses it.
				string pages = SBStrUtils.__Global.StringToLower(signatures.n);
				pages = SBStrUtils.__Global.StringReplace(pages, "first", "0");
				pages = SBStrUtils.__Global.StringReplace(pages, "last", SBStrUtils.__Global.IntToStr((int)target.WidgetProps.PagesToPlaceOnCount - 1));
				int[] pageNumbers = zQ.S(pages);
				int pageNumberCount;
				if (pageNumbers != null)
				{
					pageNumberCount = pageNumbers.Length;
				}
				else
				{
					pageNumberCount = 0;
				}
				// A non-empty list first clears every page flag, so only the listed pages end up
				// set.
				if (pageNumberCount > 0)
				{
					last = (int)target.WidgetProps.PagesToPlaceOnCount - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							target.WidgetProps[i] = false;
							i++;
						}
						while (i != last);
					}
					bool placed = false;
					last = pageNumberCount - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							// Numbers outside 0 to count-1 are skipped instead of indexing past
							// the flags. With a count of 5, a list of 2 and 9 sets only page 2.
							if (pageNumbers[i] >= 0 && pageNumbers[i] < (int)target.WidgetProps.PagesToPlaceOnCount)
							{
								target.WidgetProps[pageNumbers[i]] = true;
								placed = true;
							}
							i++;
						}
						while (i != last);
					}
					// If no listed page was in range, ShowOnAllPages is turned off and every flag
					// stays cleared.
					if (!placed)
					{
						target.WidgetProps.ShowOnAllPages = false;
					}
				}
				else
				{
					// An empty or null parse result turns off ShowOnAllPages but leaves the
					// existing page flags untouched.
					target.WidgetProps.ShowOnAllPages = false;
				}
			}
			else
			{
				// Every flag from 0 to count-1 is set, along with ShowOnAllPages.
				last = (int)target.WidgetProps.PagesToPlaceOnCount - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						target.WidgetProps[i] = true;
						i++;
					}
					while (i != last);
				}
				target.WidgetProps.ShowOnAllPages = true;
			}
		}

		/// <summary>
		/// Returns a new PDFSignature with the default values from the constructor.
		/// </summary>
		public override CustomStorage Ec()
		{
			return new PDFSignature();
		}

		/// <summary>
		/// Copies another PDFSignature's settings and validation results into this one, calling
		/// zQ.o first when other has a different type. Several values go through the setters, so
		/// allowed changes are masked again, custom data is cloned, and the policy ID and hash are
		/// re-parsed from their string forms. Only height, width and the two offsets are copied
		/// from the widget.
		/// </summary>
		public override void yb(CustomStorage other)
		{
			PDFSignature _ = this;
			if (!(other is PDFSignature))
			{
				zQ.o();
			}
			_.SetAuthorName((other as PDFSignature).AuthorName);
			_.SetLocation((other as PDFSignature).Location);
			_.SetReason((other as PDFSignature).Reason);
			_.SetLabel((other as PDFSignature).Label);
			_.SetSignatureName((other as PDFSignature).SignatureName);
			_.SetLevel((other as PDFSignature).Level);
			_.SetContactInfo((other as PDFSignature).ContactInfo);
			_.SetAllowedChanges((other as PDFSignature).AllowedChanges);
			_.SetEmptyField((other as PDFSignature).EmptyField);
			_.SetCustomData((other as PDFSignature).CustomData);
			_.SetAltSignatureType((other as PDFSignature).AltSignatureType);
			_.SetPolicyId((other as PDFSignature).PolicyId);
			_.SetPolicyHashAlgorithm((other as PDFSignature).PolicyHashAlgorithm);
			_.SetPolicyHash((other as PDFSignature).PolicyHash);
			// Real-valued geometry is copied directly, so the integer getters and setters are not
			// involved.
			signature.WidgetProps.HeightReal = (other as PDFSignature).signature.WidgetProps.HeightReal;
			signature.WidgetProps.WidthReal = (other as PDFSignature).signature.WidgetProps.WidthReal;
			signature.WidgetProps.OffsetXReal = (other as PDFSignature).signature.WidgetProps.OffsetXReal;
			signature.WidgetProps.OffsetYReal = (other as PDFSignature).signature.WidgetProps.OffsetYReal;
			coverageEndsAt = (other as PDFSignature).coverageEndsAt;
			infoText = (other as PDFSignature).infoText;
			// Reads through the Signature property of other, which returns its owned signature
			// object.
			signature.SigningTime = (other as PDFSignature).Signature.SigningTime;
			validationTime = (other as PDFSignature).validationTime;
			validated = (other as PDFSignature).validated;
			hashAlgorithm = (other as PDFSignature).hashAlgorithm;
			signatureContents = SBBufferUtils.__Global.CloneArray((other as PDFSignature).signatureContents);
			signatureValidity = (other as PDFSignature).signatureValidity;
			message = (other as PDFSignature).message;
			chainValidity = (other as PDFSignature).chainValidity;
			status = (other as PDFSignature).status;
			marked = (other as PDFSignature).marked;
		}

		/// <summary>
		/// Reads the author name from the owned signature, not from a separate field.
		/// </summary>
		public string GetAuthorName()
		{
			return signature.AuthorName;
		}

		public void SetAuthorName(string value)
		{
			signature.AuthorName = value;
		}

		public string GetLocation()
		{
			return signature.Location;
		}

		public void SetLocation(string value)
		{
			signature.Location = value;
		}

		public string GetReason()
		{
			return signature.Reason;
		}

		public void SetReason(string value)
		{
			signature.Reason = value;
		}

		/// <summary>
		/// The label is stored only in this object and is never passed to the owned signature.
		/// </summary>
		public string GetLabel()
		{
			return label;
		}

		public void SetLabel(string value)
		{
			label = value;
		}

		public string GetSignatureName()
		{
			return signature.SignatureName;
		}

		public void SetSignatureName(string value)
		{
			signature.SignatureName = value;
		}

		/// <summary>
		/// Read-only here: FullSignatureName is set only by LoadFrom.
		/// </summary>
		public string GetFullSignatureName()
		{
			return signature.FullSignatureName;
		}

		public int GetLevel()
		{
			return level;
		}

		public void SetLevel([EnumType("PDFSignatureLevel")] int value)
		{
			level = value;
		}

		public string GetContactInfo()
		{
			return signature.ContactInfo;
		}

		public void SetContactInfo(string value)
		{
			signature.ContactInfo = value;
		}

		public int GetAllowedChanges()
		{
			return signature.AllowedChanges;
		}

		/// <summary>
		/// Keeps only bits 1 and 2 of value. For example, 7 becomes 3 and 4 becomes 0.
		/// </summary>
		public void SetAllowedChanges([EnumType("PDFSignatureAllowedChange")] int value)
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
			signature.AllowedChanges = changes;
		}

		public bool GetEmptyField()
		{
			return signature.EmptyField;
		}

		public void SetEmptyField(bool value)
		{
			signature.EmptyField = value;
		}

		public byte[] GetCustomData()
		{
			return signature.CustomData;
		}

		/// <summary>
		/// Stores a clone, so the caller can reuse its array afterwards.
		/// </summary>
		public void SetCustomData(byte[] value)
		{
			signature.CustomData = SBBufferUtils.__Global.CloneArray(value);
		}

		public bool GetAltSignatureType()
		{
			return altSignatureType;
		}

		public void SetAltSignatureType(bool value)
		{
			altSignatureType = value;
		}

		/// <summary>
		/// Returns the dotted text of the stored OID, or an empty string when the array is null or
		/// empty.
		/// </summary>
		public string GetPolicyId()
		{
			byte[] bytes = policyId;
			int length;
			if (bytes != null)
			{
				length = bytes.Length;
			}
			else
			{
				length = 0;
			}
			if (length > 0)
			{
				return SBStrUtils.__Global.OIDToStr(policyId);
			}
			return "";
		}

		/// <summary>
		/// A null or empty value stores zQ.g() instead of parsing. Any exception from parsing is
		/// caught and passed to zQ.o with the code and message shown.
		/// </summary>
		public void SetPolicyId(string value)
		{
			try
			{
				string text = value;
				int length;
				if (value != null)
				{
					length = text.Length;
				}
				else
				{
					length = 0;
				}
				if (length == 0)
				{
					policyId = zQ.g();
				}
				else
				{
					policyId = SBStrUtils.__Global.StrToOID(value);
				}
			}
			catch (Exception)
			{
				zQ.o(1048580, "Invalid PolicyID value");
			}
		}

		public string GetPolicyHashAlgorithm()
		{
			return policyHashAlgorithm;
		}

		public void SetPolicyHashAlgorithm(string value)
		{
			policyHashAlgorithm = value;
		}

		/// <summary>
		/// Passes the whole array, from offset 0 to its length, to zQ.w, and uses a length of 0
		/// when the array is null.
		/// </summary>
		public string GetPolicyHash()
		{
			byte[] bytes = policyHash;
			int start = 0;
			byte[] lengthSource = policyHash;
			int length;
			if (lengthSource != null)
			{
				length = lengthSource.Length;
			}
			else
			{
				length = 0;
			}
			return zQ.w(bytes, start, length);
		}

		/// <summary>
		/// A value that fails in PA.o stores zQ.g() instead of letting the exception out.
		/// </summary>
		public void SetPolicyHash(string value)
		{
			try
			{
				policyHash = PA.o(value);
			}
			catch (Exception)
			{
				policyHash = zQ.g();
			}
		}

		public byte[] GetSignatureContents()
		{
			return signatureContents;
		}

		public int GetCoverageEndsAt()
		{
			return coverageEndsAt;
		}

		public string GetInfoText()
		{
			return infoText;
		}

		/// <summary>
		/// The time is formatted by zQ.g and parsed back by zQ.w in SetSigningTime.
		/// </summary>
		public string GetSigningTime()
		{
			return zQ.g(signature.SigningTime);
		}

		public void SetSigningTime(string value)
		{
			signature.SigningTime = zQ.w(value);
		}

		public string GetValidationTime()
		{
			return zQ.g(validationTime);
		}

		public bool GetValidated()
		{
			return validated;
		}

		public string GetHashAlgorithm()
		{
			return hashAlgorithm;
		}

		/// <summary>
		/// When zQ.C(value) is true, this falls back to "SHA256", the same default the constructor
		/// sets.
		/// </summary>
		public void SetHashAlgorithm(string value)
		{
			if (zQ.C(value))
			{
				hashAlgorithm = "SHA256";
			}
			else
			{
				hashAlgorithm = value;
			}
		}

		/// <summary>
		/// The stored status goes through mnK.R before it is returned, so the caller does not get
		/// the raw field.
		/// </summary>
		public int GetStatus()
		{
			return mnK.R(status);
		}

		/// <summary>
		/// The library enum goes through mnK.S and is returned as an int.
		/// </summary>
		public int GetChainValidity()
		{
			return mnK.S(chainValidity);
		}

		public int GetSignatureValidity()
		{
			return signatureValidity;
		}

		public string GetMessage()
		{
			return message;
		}

		public int GetIndex()
		{
			return index;
		}

		/// <summary>
		/// These integer getters and setters use Height, Width, OffsetX and OffsetY, while
		/// LoadFrom, ApplyTo and yb copy the Real variants.
		/// </summary>
		public int GetHeight()
		{
			return signature.WidgetProps.Height;
		}

		public void SetHeight(int value)
		{
			signature.WidgetProps.Height = value;
		}

		public int GetWidth()
		{
			return signature.WidgetProps.Width;
		}

		public void SetWidth(int value)
		{
			signature.WidgetProps.Width = value;
		}

		public int GetOffsetX()
		{
			return signature.WidgetProps.OffsetX;
		}

		public void SetOffsetX(int value)
		{
			signature.WidgetProps.OffsetX = value;
		}

		public int GetOffsetY()
		{
			return signature.WidgetProps.OffsetY;
		}

		public void SetOffsetY(int value)
		{
			signature.WidgetProps.OffsetY = value;
		}

		/// <summary>
		/// An invisible signature always reports page -1, whatever its Page value.
		/// </summary>
		public int GetPage()
		{
			if (signature.Invisible)
			{
				return -1;
			}
			return (int)signature.Page;
		}

		/// <summary>
		/// Sets defaults that other code relies on: index -1, signatureValidity 1, an unvalidated
		/// chain, SHA256 as the hash and empty arrays instead of nulls.
		/// </summary>
		public PDFSignature()
		{
			signature = new TElPDFSignature(null);
			label = "";
			level = 0;
			altSignatureType = false;
			policyId = SBUtils.__Global.EmptyArray();
			policyHashAlgorithm = "";
			policyHash = SBUtils.__Global.EmptyArray();
			coverageEndsAt = 0;
			infoText = "";
			validationTime = SBDateUtils.__Global.EmptyDateTime();
			hashAlgorithm = "SHA256";
			signatureContents = SBUtils.__Global.EmptyArray();
			index = -1;
			validated = false;
			marked = false;
			signatureValidity = 1;
			message = "";
			chainValidity = TSBCertificateValidity.cvChainUnvalidated;
			status = 0;
			pending = false;
			position = 0L;
			extraText = "";
			extraValue = "";
			extraInfo = "";
		}

		/// <summary>
		/// Hands the owned signature to zQ.T by reference, stores whatever comes back, and only
		/// then runs the base Es.
		/// </summary>
		public override void Es()
		{
			object released = signature;
			zQ.T(ref released);
			signature = (TElPDFSignature)released;
			base.Es();
		}

		/// <summary>
		/// The properties below are read-only views over the Get methods; SignatureName is the only
		/// one with a setter.
		/// </summary>
		public string AuthorName
		{
			get
			{
				PDFSignature _ = this;
				return _.GetAuthorName();
			}
		}

		public string Location
		{
			get
			{
				PDFSignature _ = this;
				return _.GetLocation();
			}
		}

		public string Reason
		{
			get
			{
				PDFSignature _ = this;
				return _.GetReason();
			}
		}

		public string Label
		{
			get
			{
				PDFSignature _ = this;
				return _.GetLabel();
			}
		}

		public string SignatureName
		{
			get
			{
				PDFSignature _ = this;
				return _.GetSignatureName();
			}
			set
			{
				PDFSignature _ = this;
				_.SetSignatureName(value);
			}
		}

		public int Level
		{
			get
			{
				PDFSignature _ = this;
				return _.GetLevel();
			}
		}

		public string ContactInfo
		{
			get
			{
				PDFSignature _ = this;
				return _.GetContactInfo();
			}
		}

		public int AllowedChanges
		{
			get
			{
				PDFSignature _ = this;
				return _.GetAllowedChanges();
			}
		}

		public bool EmptyField
		{
			get
			{
				PDFSignature _ = this;
				return _.GetEmptyField();
			}
		}

		public byte[] CustomData
		{
			get
			{
				PDFSignature _ = this;
				return _.GetCustomData();
			}
		}

		public bool AltSignatureType
		{
			get
			{
				PDFSignature _ = this;
				return _.GetAltSignatureType();
			}
		}

		public string PolicyId
		{
			get
			{
				PDFSignature _ = this;
				return _.GetPolicyId();
			}
		}

		public string PolicyHashAlgorithm
		{
			get
			{
				PDFSignature _ = this;
				return _.GetPolicyHashAlgorithm();
			}
		}

		public string PolicyHash
		{
			get
			{
				PDFSignature _ = this;
				return _.GetPolicyHash();
			}
		}

		public string HashAlgorithm
		{
			get
			{
				PDFSignature _ = this;
				return _.GetHashAlgorithm();
			}
		}

		/// <summary>
		/// The getter returns the plain field, which is 1 until something sets it.
		/// </summary>
		[EnumType("SignatureValidity")]
		public int SignatureValidity
		{
			get
			{
				PDFSignature _ = this;
				return _.GetSignatureValidity();
			}
		}

		[EnumType("ChainValidity")]
		public int ChainValidity
		{
			get
			{
				PDFSignature _ = this;
				return _.GetChainValidity();
			}
		}

		/// <summary>
		/// Exposes the owned signature itself rather than a copy, so changes made through it change
		/// this object.
		/// </summary>
		[Published(false)]
		public TElPDFSignature Signature
		{
			get
			{
				return this.signature;
			}
		}
	}
}

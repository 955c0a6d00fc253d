/*
 * Wraps a PDF signature object from the SecureBlackbox library together with settings and
 * validation results that are kept as plain fields beside it. LoadFrom copies a library signature
 * into the entity's own signature object and derives the coverage end, the certification flag, a
 * text list of pages and a PAdES level. SaveTo writes the state back onto a target signature; on
 * the way it resolves negative widget offsets against the first page and turns the page-list text
 * into per-page flags. Assign copies one entity into another, mostly through the setters, so their
 * conversions and side effects apply. Most getters and setters read and write through the owned
 * signature, which the constructor creates and Release frees.
 */
#pragma warning disable 1573
namespace nsoftware.SecureBlackbox.Core {
using System;

/// <summary>
///   The PDFSignatureEntity class holds the settings and validation results of a PDF signature.
/// </summary>
[EntityType("PDFSignature", 2049, "")]
public class PDFSignatureEntity : ManagedEntity {
	/// <summary>
	/// Multicast delegate that AddChangeHandler extends; in this class only SetBackgroundData
	/// invokes it, after the background style has been adjusted.
	/// </summary>
	public EntityChangedHandler changeHandler;
	/// <summary>
	/// Signature object owned by this entity. The constructor creates it, Release frees it, and
	/// most accessors read and write its fields and WidgetProps directly.
	/// </summary>
	public SBPDF.TElPDFSignature signature;
	public string filterName;
	/// <summary>
	/// PAdES level as an integer. LoadFrom sets it to 0, 1, 2 or 4 from the handler's signature
	/// type, and Assign copies it through SetLevel.
	/// </summary>
	public int level;
	/// <summary>
	/// True only when the loaded signature's SignatureType is 2. SaveTo writes SignatureType 2 when
	/// it is set.
	/// </summary>
	public bool certification;
	/// <summary>
	/// Policy identifier stored as OID bytes. GetPolicyID and SetPolicyID convert between these
	/// bytes and text with OIDToStr and StrToOID.
	/// </summary>
	public byte[] policyId;
	public string policyHashAlgorithm;
	/// <summary>
	/// Raw policy hash bytes. They are exposed as hex text, and an invalid hex string is stored as
	/// an empty array.
	/// </summary>
	public byte[] policyHash;
	/// <summary>
	/// Starts at 0. LoadFrom sets it to -1 when reading or converting CoverageEndsAt throws.
	/// </summary>
	public int coverageEndsAt;
	public string signatureInfo;
	public DateTime validatedSigningTime;
	public bool timestamped;
	public string hashAlgorithm;
	public string signatureContents;
	/// <summary>
	/// Starts at 1 in the constructor. It is returned as is, with no conversion.
	/// </summary>
	public int signatureValidity;
	/// <summary>
	/// Kept as the library enum and mapped to an integer by ValidityConverter.ToChainValidity when
	/// read.
	/// </summary>
	public SBX509.TSBCertificateValidity chainValidity;
	public int chainValidationDetails;
	public string validationLog;
	public int qualifiedStatus;
	public bool processed;
	/// <summary>
	/// Page index kept outside the signature object. SaveTo writes it to o.Page.
	/// </summary>
	public int page;
	/// <summary>
	/// When true, SaveTo sets ShowOnAllPages on the target and ignores pagesToPlaceOn.
	/// </summary>
	public bool showOnAllPages;
	/// <summary>
	/// Text list of page indexes. LoadFrom builds it from the per-page flags, and SaveTo parses it
	/// back, also accepting "all", "first" and "last".
	/// </summary>
	public string pagesToPlaceOn;
	/// <summary>
	/// When not empty, SaveTo registers a simple font with this base name on the target widget.
	/// </summary>
	public string fontName;

	/// <summary>
	/// Copies fields from o into this entity's own signature object rather than keeping a reference
	/// to o, so the entity still owns and frees its own object. Byte arrays are cloned, so the two
	/// objects share no buffers.
	/// </summary>
	public void LoadFrom(SBPDF.TElPDFSignature o) {
		signature.AuthorName = o.AuthorName;
		signature.Invisible = o.Invisible;
		signature.Location = o.Location;
		signature.Reason = o.Reason;
		signature.SignatureName = o.SignatureName;
		signature.FullSignatureName = o.FullSignatureName;
		signature.ContactInfo = o.ContactInfo;
		signature.AllowedChanges = o.AllowedChanges;
		signature.EmptyField = o.EmptyField;
		// CloneArray gives a separate copy, so later changes to o.CustomData do not reach this
		// entity.
		signature.CustomData = SBUtils.__Global.CloneArray(o.CustomData);
		signature.SigningTime = o.SigningTime;
		// If reading or casting CoverageEndsAt throws, loading carries on with -1 stored in place
		// of a value.
		try {
			coverageEndsAt = (int)o.CoverageEndsAt;
		} catch (Exception) {
			coverageEndsAt = -1;
		}
		// Any SignatureType other than 2 leaves certification false.
		certification = o.SignatureType == 2;
		signature.WidgetProps.AlgorithmInfo = o.WidgetProps.AlgorithmInfo;
		signature.WidgetProps.AutoText = o.WidgetProps.AutoText;
		signature.WidgetProps.AutoFontSize = o.WidgetProps.AutoFontSize;
		signature.WidgetProps.AutoSize = o.WidgetProps.AutoSize;
		signature.WidgetProps.AutoPos = o.WidgetProps.AutoPos;
		signature.WidgetProps.AutoStretchBackground = o.WidgetProps.AutoStretchBackground;
		signature.WidgetProps.Header = o.WidgetProps.Header;
		signature.WidgetProps.Height = o.WidgetProps.Height;
		signature.WidgetProps.Width = o.WidgetProps.Width;
		signature.WidgetProps.Locked = o.WidgetProps.Locked;
		signature.WidgetProps.LockedContents = o.WidgetProps.LockedContents;
		signature.WidgetProps.NoRotate = o.WidgetProps.NoRotate;
		signature.WidgetProps.NoView = o.WidgetProps.NoView;
		signature.WidgetProps.NoZoom = o.WidgetProps.NoZoom;
		signature.WidgetProps.Print = o.WidgetProps.Print;
		signature.WidgetProps.ReadOnly = o.WidgetProps.ReadOnly;
		signature.WidgetProps.ToggleNoView = o.WidgetProps.ToggleNoView;
		signature.WidgetProps.ShowTimestamp = o.WidgetProps.ShowTimestamp;
		signature.WidgetProps.SignerInfo = o.WidgetProps.SignerInfo;
		signature.WidgetProps.OffsetX = o.WidgetProps.OffsetX;
		signature.WidgetProps.OffsetY = o.WidgetProps.OffsetY;
		signature.WidgetProps.TitleFontSize = o.WidgetProps.TitleFontSize;
		signature.WidgetProps.TimestampFontSize = o.WidgetProps.TimestampFontSize;
		signature.WidgetProps.SectionTitleFontSize = o.WidgetProps.SectionTitleFontSize;
		signature.WidgetProps.SectionTextFontSize = o.WidgetProps.SectionTextFontSize;
		signature.WidgetProps.Background.ImageType = o.WidgetProps.Background.ImageType;
		// The background image bytes are cloned, not shared with o. The mask image is not read
		// here.
		signature.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(o.WidgetProps.Background.Data);
		signature.WidgetProps.Background.Width = o.WidgetProps.Background.Width;
		signature.WidgetProps.Background.Height = o.WidgetProps.Background.Height;
		signature.WidgetProps.BackgroundStyle = o.WidgetProps.BackgroundStyle;
		signature.WidgetProps.StretchX = o.WidgetProps.StretchX;
		signature.WidgetProps.StretchY = o.WidgetProps.StretchY;
		signature.WidgetProps.Rotate = o.WidgetProps.Rotate;
		signature.WidgetProps.SignerCaption = o.WidgetProps.SignerCaption;
		signature.WidgetProps.AlgorithmCaption = o.WidgetProps.AlgorithmCaption;
		signature.WidgetProps.DateCaptionFormat = o.WidgetProps.DateCaptionFormat;
		signature.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(o.WidgetProps.CustomAppearance);
		signature.WidgetProps.HideDefaultText = o.WidgetProps.HideDefaultText;
		signature.WidgetProps.CompressWidgetData = o.WidgetProps.CompressWidgetData;
		signature.WidgetProps.CustomBackgroundContentStream = o.WidgetProps.CustomBackgroundContentStream;
		signature.WidgetProps.ShowVisualStatus = o.WidgetProps.ShowVisualStatus;
		signature.WidgetProps.CustomVisualStatusMatrix = o.WidgetProps.CustomVisualStatusMatrix;
		signature.WidgetProps.IgnoreExistingAppearance = o.WidgetProps.IgnoreExistingAppearance;
		// Assign copies the contents of o's custom text into the existing collection instead of
		// replacing the reference to it.
		signature.WidgetProps.CustomText.Assign(o.WidgetProps.CustomText);
		// The page number and the all-pages flag go into entity fields, not into the signature,
		// because SaveTo writes them from there.
		page = o.Page;
		showOnAllPages = o.WidgetProps.ShowOnAllPages;
		// Reset first so that a list from an earlier load does not remain when the new signature
		// shows on all pages or has no page flags.
		pagesToPlaceOn = "";
		// The list is built only when the signature is not shown on all pages and at least one
		// page flag exists; otherwise it stays "".
		if (!showOnAllPages && o.WidgetProps.PagesToPlaceOnCount > 0) {
			// Every index from 0 up to the second to last is written only when its flag is set,
			// each followed by a comma. For example, with 4 pages and flags set on 0 and 2, the
			// text becomes "0,2," before the next line appends the final index when its flag is
			// set, or drops the trailing comma when it is not.
			for (int index = 0; index <= o.WidgetProps.PagesToPlaceOnCount - 2; index++) {
				// Indexes follow the zero-based flag positions of WidgetProps, the same positions
				// SaveTo sets.
				if (o.WidgetProps[index]) pagesToPlaceOn = string.Concat(pagesToPlaceOn, Helpers.IntToString(index), ",");
			}
			if (o.WidgetProps[o.WidgetProps.PagesToPlaceOnCount - 1]) pagesToPlaceOn += Helpers.IntToString(o.WidgetProps.PagesToPlaceOnCount - 1);
			else if (pagesToPlaceOn.EndsWith(",")) pagesToPlaceOn = pagesToPlaceOn.Substring(0, pagesToPlaceOn.Length - 1);
		}
		// The font name is cleared, not read from o, so SaveTo adds a font only if one is set
		// after loading.
		fontName = "";
		// The as-cast yields null for other handler types. In that case signatureContents becomes
		// "" and level keeps its previous value.
		SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = o.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
		if (publicKeyHandler != null) {
			// The handler's signature contents are stored as text through BinaryToString.
			signatureContents = SBUtils.__Global.BinaryToString(publicKeyHandler.SignatureContents);
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler advancedHandler = o.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			if (advancedHandler != null) {
				// Maps the PAdES type to level: 0 gives 0, 1 gives 1 or 2, and 2 gives 4. Any
				// other value leaves level unchanged.
				int padesType = (int)advancedHandler.PAdESSignatureType;
				if (padesType == 0) {
					level = 0;
				} else if (padesType == 1) {
					// SignatureCount is checked before indexing CMS[0], so a CMS with no
					// signatures gives level 1 and does not throw. Level 2 needs the first
					// signature's policy to be included.
					if (advancedHandler.CMS.SignatureCount > 0 && advancedHandler.CMS[0].SignaturePolicy.Included) level = 2; else level = 1;
				} else if (padesType == 2) {
					level = 4;
				}
			} else level = 0;
		} else signatureContents = "";
	}

	/// <summary>
	/// Writes this entity's state onto o. document is read only for the size of its first page, and
	/// only when a negative offset has to be adjusted.
	/// </summary>
	public void SaveTo(SBPDF.TElPDFSignature o, SBPDF.TElPDFDocument document, bool adjustNegativeOffsets) {
		o.AuthorName = signature.AuthorName;
		o.Invisible = signature.Invisible;
		o.Location = signature.Location;
		o.Reason = signature.Reason;
		o.SignatureName = signature.SignatureName;
		o.ContactInfo = signature.ContactInfo;
		o.AllowedChanges = signature.AllowedChanges;
		// Page comes from the entity field, not from the owned signature.
		o.Page = page;
		o.EmptyField = signature.EmptyField;
		o.CustomData = SBUtils.__Global.CloneArray(signature.CustomData);
		o.SigningTime = signature.SigningTime;
		// When certification is false, SignatureType is not written and keeps whatever value o
		// already had.
		if (certification) o.SignatureType = 2;
		o.WidgetProps.AlgorithmInfo = signature.WidgetProps.AlgorithmInfo;
		o.WidgetProps.AutoText = signature.WidgetProps.AutoText;
		o.WidgetProps.AutoFontSize = signature.WidgetProps.AutoFontSize;
		o.WidgetProps.AutoSize = signature.WidgetProps.AutoSize;
		o.WidgetProps.AutoPos = signature.WidgetProps.AutoPos;
		o.WidgetProps.AutoStretchBackground = signature.WidgetProps.AutoStretchBackground;
		o.WidgetProps.Header = signature.WidgetProps.Header;
		o.WidgetProps.Height = signature.WidgetProps.Height;
		o.WidgetProps.Width = signature.WidgetProps.Width;
		o.WidgetProps.Locked = signature.WidgetProps.Locked;
		o.WidgetProps.LockedContents = signature.WidgetProps.LockedContents;
		o.WidgetProps.NoRotate = signature.WidgetProps.NoRotate;
		o.WidgetProps.NoView = signature.WidgetProps.NoView;
		o.WidgetProps.NoZoom = signature.WidgetProps.NoZoom;
		o.WidgetProps.Print = signature.WidgetProps.Print;
		o.WidgetProps.ReadOnly = signature.WidgetProps.ReadOnly;
		o.WidgetProps.ToggleNoView = signature.WidgetProps.ToggleNoView;
		o.WidgetProps.ShowTimestamp = signature.WidgetProps.ShowTimestamp;
		o.WidgetProps.SignerInfo = signature.WidgetProps.SignerInfo;
		// A negative OffsetX counts from the right edge of the first page. With a page width of
		// 612 and OffsetX -50, the written offset is 562. With no page info the sign is dropped,
		// giving 50. When adjustNegativeOffsets is false the value is copied unchanged.
		if (signature.WidgetProps.OffsetX < 0 && adjustNegativeOffsets) {
			// The width is always taken from document[0], whatever page the signature is placed
			// on.
			if (document.PageInfoCount > 0) o.WidgetProps.OffsetX = document[0].Width + signature.WidgetProps.OffsetX;
			else o.WidgetProps.OffsetX = -signature.WidgetProps.OffsetX;
		} else o.WidgetProps.OffsetX = signature.WidgetProps.OffsetX;
		// The same rule applies vertically. A first-page height of 792 and OffsetY -100 give 692,
		// and with no page info the result is 100.
		if (signature.WidgetProps.OffsetY < 0 && adjustNegativeOffsets) {
			if (document.PageInfoCount > 0) o.WidgetProps.OffsetY = document[0].Height + signature.WidgetProps.OffsetY;
			else o.WidgetProps.OffsetY = -signature.WidgetProps.OffsetY;
		} else o.WidgetProps.OffsetY = signature.WidgetProps.OffsetY;
		o.WidgetProps.TitleFontSize = signature.WidgetProps.TitleFontSize;
		o.WidgetProps.TimestampFontSize = signature.WidgetProps.TimestampFontSize;
		o.WidgetProps.SectionTitleFontSize = signature.WidgetProps.SectionTitleFontSize;
		o.WidgetProps.SectionTextFontSize = signature.WidgetProps.SectionTextFontSize;
		o.WidgetProps.Background.ImageType = signature.WidgetProps.Background.ImageType;
		o.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(signature.WidgetProps.Background.Data);
		o.WidgetProps.Background.Width = signature.WidgetProps.Background.Width;
		o.WidgetProps.Background.Height = signature.WidgetProps.Background.Height;
		o.WidgetProps.BackgroundStyle = signature.WidgetProps.BackgroundStyle;
		o.WidgetProps.StretchX = signature.WidgetProps.StretchX;
		o.WidgetProps.StretchY = signature.WidgetProps.StretchY;
		o.WidgetProps.Rotate = signature.WidgetProps.Rotate;
		o.WidgetProps.SignerCaption = signature.WidgetProps.SignerCaption;
		o.WidgetProps.AlgorithmCaption = signature.WidgetProps.AlgorithmCaption;
		o.WidgetProps.DateCaptionFormat = signature.WidgetProps.DateCaptionFormat;
		o.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(signature.WidgetProps.CustomAppearance);
		o.WidgetProps.HideDefaultText = signature.WidgetProps.HideDefaultText;
		o.WidgetProps.CompressWidgetData = signature.WidgetProps.CompressWidgetData;
		o.WidgetProps.CustomBackgroundContentStream = signature.WidgetProps.CustomBackgroundContentStream;
		o.WidgetProps.ShowVisualStatus = signature.WidgetProps.ShowVisualStatus;
		o.WidgetProps.CustomVisualStatusMatrix = signature.WidgetProps.CustomVisualStatusMatrix;
		o.WidgetProps.IgnoreExistingAppearance = signature.WidgetProps.IgnoreExistingAppearance;
		o.WidgetProps.CustomText.Assign(signature.WidgetProps.CustomText);
		// The mask is copied only when it has data. An empty or null mask leaves o's mask fields
		// as they were.
		byte[] maskData = signature.WidgetProps.Background.MaskImage.Data;
		int maskLength = maskData != null ? maskData.Length : 0;
		if (maskLength > 0) {
			o.WidgetProps.Background.MaskImage.Data = SBUtils.__Global.CloneArray(signature.WidgetProps.Background.MaskImage.Data);
			o.WidgetProps.Background.MaskImage.Width = signature.WidgetProps.Background.MaskImage.Width;
			o.WidgetProps.Background.MaskImage.Height = signature.WidgetProps.Background.MaskImage.Height;
			o.WidgetProps.Background.MaskImage.ImageType = signature.WidgetProps.Background.MaskImage.ImageType;
		}
		// Page placement: "all" sets every flag, any other text is parsed as a list of indexes,
		// and showOnAllPages true sets only the ShowOnAllPages flag.
		if (!showOnAllPages) {
			// The comparison ignores case. This branch sets every per-page flag but does not touch
			// ShowOnAllPages.
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(pagesToPlaceOn, "all")) {
				for (int index = 0; index < o.WidgetProps.PagesToPlaceOnCount; index++) {
					o.WidgetProps[index] = true;
				}
			} else {
				// Lowercasing lets the "first" and "last" keywords match in any case. With 5 page
				// flags, "First,LAST" becomes "0,4" before it is parsed.
				string pageList = SBStrUtils.__Global.StringToLower(pagesToPlaceOn);
				pageList = SBStrUtils.__Global.StringReplace(pageList, "first", "0");
				pageList = SBStrUtils.__Global.StringReplace(pageList, "last", SBStrUtils.__Global.IntToStr(o.WidgetProps.PagesToPlaceOnCount - 1));
				// When parsing gives null or an empty array, no flags change and ShowOnAllPages is
				// set to false.
				int[] pageNumbers = Helpers.ParsePageList(pageList);
				int pageNumberCount = pageNumbers != null ? pageNumbers.Length : 0;
				if (pageNumberCount > 0) {
					// All flags are cleared first, so only the listed pages stay marked, whatever
					// o had before.
					for (int index = 0; index < o.WidgetProps.PagesToPlaceOnCount; index++) {
						o.WidgetProps[index] = false;
					}
					bool placed = false;
					for (int index = 0; index < pageNumberCount; index++) {
						// Indexes outside 0 to count-1 are skipped. With 3 flags, the list "1,5"
						// marks page 1 only.
						if (pageNumbers[index] >= 0 && pageNumbers[index] < o.WidgetProps.PagesToPlaceOnCount) {
							o.WidgetProps[pageNumbers[index]] = true;
							placed = true;
						}
					}
					// If every listed index was out of range, all flags end up false and
					// ShowOnAllPages is turned off as well.
					if (!placed) o.WidgetProps.ShowOnAllPages = false;
				} else o.WidgetProps.ShowOnAllPages = false;
			}
		} else o.WidgetProps.ShowOnAllPages = true;
		// The font is registered only for a non-empty name, and AutoAdjustEncoding is switched on
		// together with it.
		if (!Helpers.IsEmpty(fontName)) {
			o.WidgetProps.AutoAdjustEncoding = true;
			SBPDF.TElPDFSimpleFont font = new SBPDF.TElPDFSimpleFont();
			font.BaseFont = fontName;
			o.WidgetProps.AddFont(font);
		}
	}

	public override ManagedEntity CreateNew() => new PDFSignatureEntity();

	/// <summary>
	/// Settings are copied through the setters, so their conversions and side effects run. The
	/// PolicyID round-trips through OID text. AllowedChanges keeps only bits 1 and 2.
	/// SetBackgroundData may change the style and fires the change handler.
	/// </summary>
	public override void Assign(ManagedEntity source) {
		// Any source that is not a PDFSignatureEntity goes to RaiseTypeMismatch before the cast.
		if (!(source is PDFSignatureEntity)) Helpers.RaiseTypeMismatch();
		PDFSignatureEntity other = source as PDFSignatureEntity;
		SetAuthorName(other.AuthorName);
		SetInvisible(other.Invisible);
		SetLocation(other.Location);
		SetReason(other.Reason);
		SetFilterName(other.FilterName);
		SetSignatureName(other.SignatureName);
		SetLevel(other.Level);
		SetContactInfo(other.ContactInfo);
		SetAllowedChanges(other.AllowedChanges);
		SetPage(other.Page);
		SetEmptyField(other.EmptyField);
		SetCustomData(other.CustomData);
		SetCertification(other.Certification);
		SetPolicyID(other.PolicyID);
		SetPolicyHashAlgorithm(other.PolicyHashAlgorithm);
		SetPolicyHash(other.PolicyHash);
		SetAlgorithmInfo(other.AlgorithmInfo);
		SetAutoText(other.AutoText);
		SetAutoFontSize(other.AutoFontSize);
		SetAutoSize(other.AutoSize);
		SetAutoPos(other.AutoPos);
		SetAutoStretchBackground(other.AutoStretchBackground);
		SetHeader(other.Header);
		SetHeight(other.Height);
		SetWidth(other.Width);
		SetLocked(other.Locked);
		SetLockedContents(other.LockedContents);
		SetNoRotate(other.NoRotate);
		SetNoView(other.NoView);
		SetNoZoom(other.NoZoom);
		SetPrint(other.Print);
		SetReadOnly(other.ReadOnly);
		SetToggleNoView(other.ToggleNoView);
		SetShowTimestamp(other.ShowTimestamp);
		SetSignerInfo(other.SignerInfo);
		SetOffsetX(other.OffsetX);
		SetOffsetY(other.OffsetY);
		SetTitleFontSize(other.TitleFontSize);
		SetTimestampFontSize(other.TimestampFontSize);
		SetSectionTitleFontSize(other.SectionTitleFontSize);
		SetSectionTextFontSize(other.SectionTextFontSize);
		SetBackgroundImageType(other.BackgroundImageType);
		// Order matters: SetBackgroundData may switch the style, and SetBackgroundStyle right
		// after restores the source's style. SetBackgroundWidth and SetBackgroundHeight also size
		// the mask, then SetBackgroundMask and SetInvertMask settle the mask type.
		SetBackgroundData(other.BackgroundData);
		SetBackgroundWidth(other.BackgroundWidth);
		SetBackgroundHeight(other.BackgroundHeight);
		SetBackgroundStyle(other.BackgroundStyle);
		SetBackgroundMask(other.BackgroundMask);
		SetInvertMask(other.InvertMask);
		SetStretchX(other.StretchX);
		SetStretchY(other.StretchY);
		SetRotate(other.Rotate);
		SetSignerCaption(other.SignerCaption);
		SetAlgorithmCaption(other.AlgorithmCaption);
		SetDateCaptionFormat(other.DateCaptionFormat);
		SetCustomAppearance(other.CustomAppearance);
		SetHideDefaultText(other.HideDefaultText);
		SetCompressWidgetData(other.CompressWidgetData);
		SetCustomBackgroundContentStream(other.CustomBackgroundContentStream);
		SetShowVisualStatus(other.ShowVisualStatus);
		SetCustomVisualStatusMatrix(other.CustomVisualStatusMatrix);
		SetIgnoreExistingAppearance(other.IgnoreExistingAppearance);
		SetShowOnAllPages(other.ShowOnAllPages);
		SetPagesToPlaceOn(other.PagesToPlaceOn);
		// Validation results have no setters, so they are copied field by field.
		coverageEndsAt = other.coverageEndsAt;
		signatureInfo = other.signatureInfo;
		// The signing time is copied between the signature objects directly, skipping the round
		// trip through text that SetSigningTime would make.
		signature.SigningTime = other.Signature.SigningTime;
		validatedSigningTime = other.validatedSigningTime;
		timestamped = other.timestamped;
		hashAlgorithm = other.hashAlgorithm;
		signatureContents = other.signatureContents;
		signatureValidity = other.signatureValidity;
		validationLog = other.validationLog;
		chainValidity = other.chainValidity;
		chainValidationDetails = other.chainValidationDetails;
		qualifiedStatus = other.qualifiedStatus;
	}

	public string GetAuthorName() => signature.AuthorName;
	public void SetAuthorName(string value) => signature.AuthorName = value;
	public bool GetInvisible() => signature.Invisible;
	public void SetInvisible(bool value) => signature.Invisible = value;
	public string GetLocation() => signature.Location;
	public void SetLocation(string value) => signature.Location = value;
	public string GetReason() => signature.Reason;
	public void SetReason(string value) => signature.Reason = value;
	public string GetFilterName() => filterName;
	public void SetFilterName(string value) => filterName = value;
	public string GetSignatureName() => signature.SignatureName;
	public void SetSignatureName(string value) => signature.SignatureName = value;
	public string GetFullSignatureName() => signature.FullSignatureName;
	public int GetLevel() => level;
	public void SetLevel([EnumType("PDFSignatureLevel")] int value) => level = value;
	public string GetContactInfo() => signature.ContactInfo;
	public void SetContactInfo(string value) => signature.ContactInfo = value;
	public int GetAllowedChanges() => signature.AllowedChanges;
	/// <summary>
	/// Only bits 1 and 2 of value are kept. For example, 7 is stored as 3 and 4 is stored as 0.
	/// </summary>
	public void SetAllowedChanges([EnumType("PDFSignatureAllowedChange")] int value) {
		short changes = 0;
		if ((value & 1) != 0) changes |= 1;
		if ((value & 2) != 0) changes |= 2;
		signature.AllowedChanges = changes;
	}
	public int GetPage() => page;
	public void SetPage(int value) => page = value;
	public bool GetEmptyField() => signature.EmptyField;
	public void SetEmptyField(bool value) => signature.EmptyField = value;
	public byte[] GetCustomData() => signature.CustomData;
	public void SetCustomData(byte[] value) => signature.CustomData = SBUtils.__Global.CloneArray(value);
	public bool GetCertification() => certification;
	public void SetCertification(bool value) => certification = value;
	/// <summary>
	/// A null or empty policy identifier is returned as "", not passed to OIDToStr.
	/// </summary>
	public string GetPolicyID() {
		int length = policyId != null ? policyId.Length : 0;
		if (length > 0) return SBStrUtils.__Global.OIDToStr(policyId); else return "";
	}
	/// <summary>
	/// Null or empty text stores an empty array. Text that StrToOID rejects raises error 1048580
	/// and leaves policyId as it was.
	/// </summary>
	public void SetPolicyID(string value) {
		try {
			int length = value != null ? value.Length : 0;
			if (length == 0) policyId = Helpers.EmptyBytes(); else policyId = SBStrUtils.__Global.StrToOID(value);
		} catch (Exception) {
			Helpers.RaiseError(1048580, "Invalid PolicyID value");
		}
	}
	public string GetPolicyHashAlgorithm() => policyHashAlgorithm;
	public void SetPolicyHashAlgorithm(string value) => policyHashAlgorithm = value;
	/// <summary>
	/// The length is taken as 0 for a null array, so BytesToHex gets a valid range.
	/// </summary>
	public string GetPolicyHash() {
		int length = policyHash != null ? policyHash.Length : 0;
		return Helpers.BytesToHex(policyHash, 0, length);
	}
	/// <summary>
	/// Input that HexToBytes rejects is stored as an empty array, with no error raised.
	/// </summary>
	public void SetPolicyHash(string value) {
		try {
			policyHash = Helpers.HexToBytes(value);
		} catch (Exception) {
			policyHash = Helpers.EmptyBytes();
		}
	}
	public int GetCoverageEndsAt() => coverageEndsAt;
	public string GetSignatureInfo() => signatureInfo;
	/// <summary>
	/// The signing time is held as a DateTime on the signature and exposed as text through Helpers
	/// conversions.
	/// </summary>
	public string GetSigningTime() => Helpers.DateTimeToString(signature.SigningTime);
	public void SetSigningTime(string value) => signature.SigningTime = Helpers.StringToDateTime(value);
	public string GetValidatedSigningTime() => Helpers.DateTimeToString(validatedSigningTime);
	public bool GetTimestamped() => timestamped;
	public string GetHashAlgorithm() => hashAlgorithm;
	/// <summary>
	/// Empty input falls back to "SHA256", the same value the constructor sets.
	/// </summary>
	public void SetHashAlgorithm(string value) {
		if (Helpers.IsEmpty(value)) hashAlgorithm = "SHA256"; else hashAlgorithm = value;
	}
	/// <summary>
	/// The stored integer is converted by ValidityConverter before it is returned.
	/// </summary>
	public int GetChainValidationDetails() => ValidityConverter.ToValidationDetails(chainValidationDetails);
	public int GetChainValidity() => ValidityConverter.ToChainValidity(chainValidity);
	public int GetSignatureValidity() => signatureValidity;
	public string GetValidationLog() => validationLog;
	public string GetAlgorithmInfo() => signature.WidgetProps.AlgorithmInfo;
	public void SetAlgorithmInfo(string value) => signature.WidgetProps.AlgorithmInfo = value;
	public bool GetAutoText() => signature.WidgetProps.AutoText;
	public void SetAutoText(bool value) => signature.WidgetProps.AutoText = value;
	public bool GetAutoFontSize() => signature.WidgetProps.AutoFontSize;
	public void SetAutoFontSize(bool value) => signature.WidgetProps.AutoFontSize = value;
	public bool GetAutoSize() => signature.WidgetProps.AutoSize;
	public void SetAutoSize(bool value) => signature.WidgetProps.AutoSize = value;
	public bool GetAutoPos() => signature.WidgetProps.AutoPos;
	public void SetAutoPos(bool value) => signature.WidgetProps.AutoPos = value;
	public bool GetAutoStretchBackground() => signature.WidgetProps.AutoStretchBackground;
	public void SetAutoStretchBackground(bool value) => signature.WidgetProps.AutoStretchBackground = value;
	public string GetHeader() => signature.WidgetProps.Header;
	public void SetHeader(string value) => signature.WidgetProps.Header = value;
	public int GetHeight() => signature.WidgetProps.Height;
	public void SetHeight(int value) => signature.WidgetProps.Height = value;
	public int GetWidth() => signature.WidgetProps.Width;
	public void SetWidth(int value) => signature.WidgetProps.Width = value;
	public bool GetLocked() => signature.WidgetProps.Locked;
	public void SetLocked(bool value) => signature.WidgetProps.Locked = value;
	public bool GetLockedContents() => signature.WidgetProps.LockedContents;
	public void SetLockedContents(bool value) => signature.WidgetProps.LockedContents = value;
	public bool GetNoRotate() => signature.WidgetProps.NoRotate;
	public void SetNoRotate(bool value) => signature.WidgetProps.NoRotate = value;
	public bool GetNoView() => signature.WidgetProps.NoView;
	public void SetNoView(bool value) => signature.WidgetProps.NoView = value;
	public bool GetNoZoom() => signature.WidgetProps.NoZoom;
	public void SetNoZoom(bool value) => signature.WidgetProps.NoZoom = value;
	public bool GetPrint() => signature.WidgetProps.Print;
	public void SetPrint(bool value) => signature.WidgetProps.Print = value;
	public bool GetReadOnly() => signature.WidgetProps.ReadOnly;
	public void SetReadOnly(bool value) => signature.WidgetProps.ReadOnly = value;
	public bool GetToggleNoView() => signature.WidgetProps.ToggleNoView;
	public void SetToggleNoView(bool value) => signature.WidgetProps.ToggleNoView = value;
	public bool GetShowTimestamp() => signature.WidgetProps.ShowTimestamp;
	public void SetShowTimestamp(bool value) => signature.WidgetProps.ShowTimestamp = value;
	public string GetSignerInfo() => signature.WidgetProps.SignerInfo;
	public void SetSignerInfo(string value) => signature.WidgetProps.SignerInfo = value;
	public int GetOffsetX() => signature.WidgetProps.OffsetX;
	public void SetOffsetX(int value) => signature.WidgetProps.OffsetX = value;
	public int GetOffsetY() => signature.WidgetProps.OffsetY;
	public void SetOffsetY(int value) => signature.WidgetProps.OffsetY = value;
	/// <summary>
	/// The four font sizes are floats on the widget and are exposed as text through FloatToString
	/// and StringToFloat.
	/// </summary>
	public string GetTitleFontSize() => Helpers.FloatToString(signature.WidgetProps.TitleFontSize);
	public void SetTitleFontSize(string value) => signature.WidgetProps.TitleFontSize = Helpers.StringToFloat(value);
	public string GetTimestampFontSize() => Helpers.FloatToString(signature.WidgetProps.TimestampFontSize);
	public void SetTimestampFontSize(string value) => signature.WidgetProps.TimestampFontSize = Helpers.StringToFloat(value);
	public string GetSectionTitleFontSize() => Helpers.FloatToString(signature.WidgetProps.SectionTitleFontSize);
	public void SetSectionTitleFontSize(string value) => signature.WidgetProps.SectionTitleFontSize = Helpers.StringToFloat(value);
	public string GetSectionTextFontSize() => Helpers.FloatToString(signature.WidgetProps.SectionTextFontSize);
	public void SetSectionTextFontSize(string value) => signature.WidgetProps.SectionTextFontSize = Helpers.StringToFloat(value);
	/// <summary>
	/// JPEG2000 maps to 0 and JPEG to 1. Every other image type, custom included, maps to 2.
	/// </summary>
	public int GetBackgroundImageType() {
		switch (signature.WidgetProps.Background.ImageType) {
		case SBPDF.TSBPDFImageType.pitJPEG2000:
			return 0;
		case SBPDF.TSBPDFImageType.pitJPEG:
			return 1;
		}
		return 2;
	}
	/// <summary>
	/// Only 0, 1 and 2 are accepted. Any other value raises error 1048580 and leaves the image type
	/// unchanged.
	/// </summary>
	public void SetBackgroundImageType([EnumType("PDFWidgetImageType")] int value) {
		switch (value) {
		case 0:
			signature.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
			break;
		case 1:
			signature.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
			break;
		case 2:
			signature.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitCustom;
			break;
		default:
			Helpers.RaiseError(1048580, "Unsupported background image type");
			break;
		}
	}
	public byte[] GetBackgroundMask() => signature.WidgetProps.Background.MaskImage.Data;
	/// <summary>
	/// Non-empty mask data sets the mask type to pitMask unless it is already pitMask or
	/// pitMaskInverted, so an inversion set earlier is kept. Empty data leaves the type as it is.
	/// </summary>
	public void SetBackgroundMask(byte[] value) {
		signature.WidgetProps.Background.MaskImage.Data = SBUtils.__Global.CloneArray(value);
		int length = value != null ? value.Length : 0;
		if (length > 0
			&& signature.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMaskInverted
			&& signature.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMask)
			signature.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
	}
	/// <summary>
	/// Inversion is not stored separately; it is read from the mask image type.
	/// </summary>
	public bool GetInvertMask() => signature.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMaskInverted;
	/// <summary>
	/// Writing false always sets pitMask, even when there is no mask data.
	/// </summary>
	public void SetInvertMask(bool value) {
		if (value) signature.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMaskInverted; else signature.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
	}
	public byte[] GetBackgroundData() => signature.WidgetProps.Background.Data;
	/// <summary>
	/// The style follows the data. Non-empty data moves the pbsDefault style to pbsCustom, and
	/// empty or null data moves pbsCustom back to pbsDefault. Data is re-read after the clone, so
	/// the checks see what was actually stored. The change handler then runs.
	/// </summary>
	public void SetBackgroundData(byte[] value) {
		signature.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(value);
		byte[] data = signature.WidgetProps.Background.Data;
		int length = data != null ? data.Length : 0;
		if (length > 0 && signature.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault) signature.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
		data = signature.WidgetProps.Background.Data;
		length = data != null ? data.Length : 0;
		if (length == 0 && signature.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom) signature.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
		if (changeHandler != null) changeHandler.Invoke(this);
	}
	public int GetBackgroundWidth() => signature.WidgetProps.Background.Width;
	/// <summary>
	/// The width is written to the mask image too, so the mask and the background stay the same
	/// size.
	/// </summary>
	public void SetBackgroundWidth(int value) {
		signature.WidgetProps.Background.Width = value;
		signature.WidgetProps.Background.MaskImage.Width = value;
	}
	public int GetBackgroundHeight() => signature.WidgetProps.Background.Height;
	/// <summary>
	/// The height is written to the mask image too, for the same reason as the width.
	/// </summary>
	public void SetBackgroundHeight(int value) {
		signature.WidgetProps.Background.Height = value;
		signature.WidgetProps.Background.MaskImage.Height = value;
	}
	/// <summary>
	/// Any style outside the three known ones reads as 0, the same as pbsDefault.
	/// </summary>
	public int GetBackgroundStyle() {
		switch (signature.WidgetProps.BackgroundStyle) {
		case SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault:
			return 0;
		case SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground:
			return 1;
		case SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom:
			return 2;
		default:
			return 0;
		}
	}
	/// <summary>
	/// Only 0, 1 and 2 are accepted. Other values raise error 1048580 and leave the style
	/// unchanged.
	/// </summary>
	public void SetBackgroundStyle([EnumType("PDFWidgetBackgroundStyle")] int value) {
		switch (value) {
		case 0:
			signature.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
			break;
		case 1:
			signature.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground;
			break;
		case 2:
			signature.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
			break;
		default:
			Helpers.RaiseError(1048580, "Unsupported widget background style");
			break;
		}
	}
	/// <summary>
	/// The stretch factors are floats on the widget and are exposed as text.
	/// </summary>
	public string GetStretchX() => Helpers.FloatToString(signature.WidgetProps.StretchX);
	public void SetStretchX(string value) => signature.WidgetProps.StretchX = Helpers.StringToFloat(value);
	public string GetStretchY() => Helpers.FloatToString(signature.WidgetProps.StretchY);
	public void SetStretchY(string value) => signature.WidgetProps.StretchY = Helpers.StringToFloat(value);
	public int GetRotate() => signature.WidgetProps.Rotate;
	public void SetRotate(int value) => signature.WidgetProps.Rotate = value;
	public string GetSignerCaption() => signature.WidgetProps.SignerCaption;
	public void SetSignerCaption(string value) => signature.WidgetProps.SignerCaption = value;
	public string GetAlgorithmCaption() => signature.WidgetProps.AlgorithmCaption;
	public void SetAlgorithmCaption(string value) => signature.WidgetProps.AlgorithmCaption = value;
	public string GetDateCaptionFormat() => signature.WidgetProps.DateCaptionFormat;
	public void SetDateCaptionFormat(string value) => signature.WidgetProps.DateCaptionFormat = value;
	public byte[] GetCustomAppearance() => signature.WidgetProps.CustomAppearance;
	public void SetCustomAppearance(byte[] value) => signature.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(value);
	public bool GetHideDefaultText() => signature.WidgetProps.HideDefaultText;
	public void SetHideDefaultText(bool value) => signature.WidgetProps.HideDefaultText = value;
	public bool GetCompressWidgetData() => signature.WidgetProps.CompressWidgetData;
	public void SetCompressWidgetData(bool value) => signature.WidgetProps.CompressWidgetData = value;
	public string GetCustomBackgroundContentStream() => signature.WidgetProps.CustomBackgroundContentStream;
	public void SetCustomBackgroundContentStream(string value) => signature.WidgetProps.CustomBackgroundContentStream = value;
	public bool GetShowVisualStatus() => signature.WidgetProps.ShowVisualStatus;
	public void SetShowVisualStatus(bool value) => signature.WidgetProps.ShowVisualStatus = value;
	public string GetCustomVisualStatusMatrix() => signature.WidgetProps.CustomVisualStatusMatrix;
	public void SetCustomVisualStatusMatrix(string value) => signature.WidgetProps.CustomVisualStatusMatrix = value;
	public bool GetIgnoreExistingAppearance() => signature.WidgetProps.IgnoreExistingAppearance;
	public void SetIgnoreExistingAppearance(bool value) => signature.WidgetProps.IgnoreExistingAppearance = value;
	public bool GetShowOnAllPages() => showOnAllPages;
	public void SetShowOnAllPages(bool value) => showOnAllPages = value;
	public string GetPagesToPlaceOn() => pagesToPlaceOn;
	public void SetPagesToPlaceOn(string value) => pagesToPlaceOn = value;
	public string GetFontName() => fontName;
	public void SetFontName(string value) => fontName = value;
	public int GetQualifiedStatus() => qualifiedStatus;

	/// <summary>
	/// Sets defaults: empty strings and arrays, level 0, SHA256 as the hash algorithm, signature
	/// validity 1 and an unvalidated chain.
	/// </summary>
	public PDFSignatureEntity() {
		// The signature object is created here and owned by this entity until Release.
		signature = new SBPDF.TElPDFSignature(null);
		filterName = "";
		level = 0;
		certification = false;
		policyId = SBUtils.__Global.EmptyArray();
		policyHashAlgorithm = "";
		policyHash = SBUtils.__Global.EmptyArray();
		coverageEndsAt = 0;
		signatureInfo = "";
		validatedSigningTime = SBUtils.__Global.EmptyDateTime();
		timestamped = false;
		hashAlgorithm = "SHA256";
		signatureContents = "";
		signatureValidity = 1;
		validationLog = "";
		// The chain counts as unvalidated until validation results are assigned.
		chainValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
		chainValidationDetails = 0;
		qualifiedStatus = 0;
		processed = false;
		page = 0;
		showOnAllPages = false;
		pagesToPlaceOn = "";
		fontName = "";
	}

	/// <summary>
	/// The signature is freed through an object reference because FreeAndNil takes one by ref. The
	/// result is cast back into the field before the base release runs.
	/// </summary>
	public override void Release() {
		object instance = signature;
		Helpers.FreeAndNil(ref instance);
		signature = (SBPDF.TElPDFSignature)instance;
		base.Release();
	}

	/// <summary>
	/// Most properties are read-only wrappers over the getters. Only SignatureName and SigningTime
	/// also have setters.
	/// </summary>
	public string AuthorName { get { return GetAuthorName(); } }
	public bool Invisible { get { return GetInvisible(); } }
	public string Location { get { return GetLocation(); } }
	public string Reason { get { return GetReason(); } }
	public string FilterName { get { return GetFilterName(); } }
	public string SignatureName {
		get { return GetSignatureName(); }
		set { SetSignatureName(value); }
	}
	public int Level { get { return GetLevel(); } }
	public string ContactInfo { get { return GetContactInfo(); } }
	public int AllowedChanges { get { return GetAllowedChanges(); } }
	public int Page { get { return GetPage(); } }
	public bool EmptyField { get { return GetEmptyField(); } }
	public byte[] CustomData { get { return GetCustomData(); } }
	public bool Certification { get { return GetCertification(); } }
	public string PolicyID { get { return GetPolicyID(); } }
	public string PolicyHashAlgorithm { get { return GetPolicyHashAlgorithm(); } }
	public string PolicyHash { get { return GetPolicyHash(); } }
	public string SigningTime {
		get { return GetSigningTime(); }
		set { SetSigningTime(value); }
	}
	public string HashAlgorithm { get { return GetHashAlgorithm(); } }
	public string AlgorithmInfo { get { return GetAlgorithmInfo(); } }
	public bool AutoText { get { return GetAutoText(); } }
	public bool AutoFontSize { get { return GetAutoFontSize(); } }
	public bool AutoSize { get { return GetAutoSize(); } }
	public bool AutoPos { get { return GetAutoPos(); } }
	public bool AutoStretchBackground { get { return GetAutoStretchBackground(); } }
	public string Header { get { return GetHeader(); } }
	public int Height { get { return GetHeight(); } }
	public int Width { get { return GetWidth(); } }
	public bool Locked { get { return GetLocked(); } }
	public bool LockedContents { get { return GetLockedContents(); } }
	public bool NoRotate { get { return GetNoRotate(); } }
	public bool NoView { get { return GetNoView(); } }
	public bool NoZoom { get { return GetNoZoom(); } }
	public bool Print { get { return GetPrint(); } }
	public bool ReadOnly { get { return GetReadOnly(); } }
	public bool ToggleNoView { get { return GetToggleNoView(); } }
	public bool ShowTimestamp { get { return GetShowTimestamp(); } }
	public string SignerInfo { get { return GetSignerInfo(); } }
	public int OffsetX { get { return GetOffsetX(); } }
	public int OffsetY { get { return GetOffsetY(); } }
	public string TitleFontSize { get { return GetTitleFontSize(); } }
	public string TimestampFontSize { get { return GetTimestampFontSize(); } }
	public string SectionTitleFontSize { get { return GetSectionTitleFontSize(); } }
	public string SectionTextFontSize { get { return GetSectionTextFontSize(); } }
	public int BackgroundImageType { get { return GetBackgroundImageType(); } }
	public byte[] BackgroundMask { get { return GetBackgroundMask(); } }
	public bool InvertMask { get { return GetInvertMask(); } }
	public byte[] BackgroundData { get { return GetBackgroundData(); } }
	public int BackgroundWidth { get { return GetBackgroundWidth(); } }
	public int BackgroundHeight { get { return GetBackgroundHeight(); } }
	public int BackgroundStyle { get { return GetBackgroundStyle(); } }
	public string StretchX { get { return GetStretchX(); } }
	public string StretchY { get { return GetStretchY(); } }
	public int Rotate { get { return GetRotate(); } }
	public string SignerCaption { get { return GetSignerCaption(); } }
	public string AlgorithmCaption { get { return GetAlgorithmCaption(); } }
	public string DateCaptionFormat { get { return GetDateCaptionFormat(); } }
	public byte[] CustomAppearance { get { return GetCustomAppearance(); } }
	public bool HideDefaultText { get { return GetHideDefaultText(); } }
	public bool CompressWidgetData { get { return GetCompressWidgetData(); } }
	public string CustomBackgroundContentStream { get { return GetCustomBackgroundContentStream(); } }
	public bool ShowVisualStatus { get { return GetShowVisualStatus(); } }
	public string CustomVisualStatusMatrix { get { return GetCustomVisualStatusMatrix(); } }
	public bool IgnoreExistingAppearance { get { return GetIgnoreExistingAppearance(); } }
	public bool ShowOnAllPages { get { return GetShowOnAllPages(); } }
	public string PagesToPlaceOn { get { return GetPagesToPlaceOn(); } }
	public string ValidatedSigningTime { get { return GetValidatedSigningTime(); } }
	public bool Timestamped { get { return GetTimestamped(); } }

	[EnumType("SignatureValidity")]
	public int SignatureValidity {
		get { return GetSignatureValidity(); }
	}

	public string ValidationLog { get { return GetValidationLog(); } }

	[EnumType("ChainValidity")]
	public int ChainValidity {
		get { return GetChainValidity(); }
	}

	[EnumType("QualifiedStatus")]
	public int QualifiedStatus {
		get { return GetQualifiedStatus(); }
	}

	/// <summary>
	/// The underlying library object is returned as is, without a copy, so changes made through it
	/// change this entity.
	/// </summary>
	[Exposed(false)]
	public SBPDF.TElPDFSignature Signature {
		get { return signature; }
	}

	/// <summary>
	/// Delegate.Combine keeps existing handlers and adds this one, so repeated calls pile up
	/// handlers that all run on each background-data change.
	/// </summary>
	public void AddChangeHandler(EntityChangedHandler handler) {
		changeHandler = (EntityChangedHandler)Delegate.Combine(changeHandler, handler);
	}
}
}
#pragma warning restore 1573

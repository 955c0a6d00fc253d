/*
 * Exposes the look of a PDF signature widget as flat values, mostly string- and integer-coded, and
 * maps them onto the WidgetProps of an attached Pdf.TElPDFSignature. Most accessors read or write
 * straight through FSignature, so it must be assigned before they are called. Captions, the
 * position anchor and the background position live in this object instead. Several setters keep
 * related settings in step: background data drives the background style, mask data forces a mask
 * image type, and stretch values drive automatic background stretching. CopyFrom replays the
 * setters from another instance in an order that lets explicit values override those automatic
 * adjustments.
 */
using System;

namespace Core
{
	public class PdfSignatureAppearance : CloneableItem
	{
		/// <summary>
		/// Nearly every accessor below reads or writes through this field. The constructor leaves
		/// it null, and only ResetProps checks for null, so it must be set before other calls.
		/// </summary>
		public Pdf.TElPDFSignature FSignature;
		/// <summary>
		/// Kept locally rather than on FSignature, and read and written through PrimaryCaption and
		/// SecondaryCaption.
		/// </summary>
		public string PrimaryText;
		public string SecondaryText;
		/// <summary>
		/// The anchor and the background position are held here, not in WidgetProps, and are read
		/// through the code-based accessors further down.
		/// </summary>
		public Pdf.TSBPDFWidgetPositionAnchor FPositionAnchor;
		public Pdf.TSBPDFWidgetBackgroundPosition FBackgroundPosition;
		/// <summary>
		/// The offsets apply only when FBackgroundPosition is pbpCustom; in the center case they
		/// keep whatever value they last had.
		/// </summary>
		public double BackgroundOffsetX;
		public double BackgroundOffsetY;

		/// <summary>
		/// Raised by SetBackgroundData alone, after the data and style have been updated, with this
		/// instance as the argument.
		/// </summary>
		public event SimpleEventHandler BackgroundChanged;

		public PdfSignatureAppearance()
		{
			FSignature = null;
			PrimaryText = "";
			SecondaryText = "";
			FPositionAnchor = Pdf.TSBPDFWidgetPositionAnchor.ppaDefault;
			FBackgroundPosition = Pdf.TSBPDFWidgetBackgroundPosition.pbpCenter;
			BackgroundOffsetX = 0d;
			BackgroundOffsetY = 0d;
		}

		public bool GetInvisible()
		{
			return FSignature.Invisible;
		}

		public void SetInvisible(bool value)
		{
			FSignature.Invisible = value;
		}

		public string GetAlgorithmInfo()
		{
			return FSignature.WidgetProps.AlgorithmInfo;
		}

		public void SetAlgorithmInfo(string value)
		{
			FSignature.WidgetProps.AlgorithmInfo = value;
		}

		public string GetHeader()
		{
			return FSignature.WidgetProps.Header;
		}

		public void SetHeader(string value)
		{
			FSignature.WidgetProps.Header = value;
		}

		/// <summary>
		/// Packs six widget booleans into bits: NoRotate 1, NoView 2, NoZoom 4, Print 8, ReadOnly
		/// 16, ToggleNoView 32. With NoView and Print set, the result is 2 | 8 = 10.
		/// </summary>
		public int GetWidgetFlags()
		{
			int flags = 0;
			if (FSignature.WidgetProps.NoRotate)
				flags |= 1;
			if (FSignature.WidgetProps.NoView)
				flags |= 2;
			if (FSignature.WidgetProps.NoZoom)
				flags |= 4;
			if (FSignature.WidgetProps.Print)
				flags |= 8;
			if (FSignature.WidgetProps.ReadOnly)
				flags |= 16;
			if (FSignature.WidgetProps.ToggleNoView)
				flags |= 32;
			return flags;
		}

		/// <summary>
		/// This reverses GetWidgetFlags. Every one of the six flags is overwritten, so a bit left
		/// clear turns its flag off: SetWidgetFlags(10) sets NoView and Print and clears the other
		/// four. Bits from 64 upward are ignored.
		/// </summary>
		public void SetWidgetFlags(int value)
		{
			FSignature.WidgetProps.NoRotate = (value & 1) == 1;
			FSignature.WidgetProps.NoView = (value & 2) == 2;
			FSignature.WidgetProps.NoZoom = (value & 4) == 4;
			FSignature.WidgetProps.Print = (value & 8) == 8;
			FSignature.WidgetProps.ReadOnly = (value & 16) == 16;
			FSignature.WidgetProps.ToggleNoView = (value & 32) == 32;
		}

		public bool GetShowTimestamp()
		{
			return FSignature.WidgetProps.ShowTimestamp;
		}

		public void SetShowTimestamp(bool value)
		{
			FSignature.WidgetProps.ShowTimestamp = value;
		}

		public string GetSignerInfo()
		{
			return FSignature.WidgetProps.SignerInfo;
		}

		public void SetSignerInfo(string value)
		{
			FSignature.WidgetProps.SignerInfo = value;
		}

		/// <summary>
		/// Font sizes cross this interface as strings, converted by ValueUtilities.DoubleToString
		/// and ParseDouble on each get and set.
		/// </summary>
		public string GetTitleFontSize()
		{
			return ValueUtilities.DoubleToString(FSignature.WidgetProps.TitleFontSize);
		}

		public void SetTitleFontSize(string value)
		{
			FSignature.WidgetProps.TitleFontSize = ValueUtilities.ParseDouble(value);
		}

		public string GetTimestampFontSize()
		{
			return ValueUtilities.DoubleToString(FSignature.WidgetProps.TimestampFontSize);
		}

		public void SetTimestampFontSize(string value)
		{
			FSignature.WidgetProps.TimestampFontSize = ValueUtilities.ParseDouble(value);
		}

		public string GetSectionTitleFontSize()
		{
			return ValueUtilities.DoubleToString(FSignature.WidgetProps.SectionTitleFontSize);
		}

		public void SetSectionTitleFontSize(string value)
		{
			FSignature.WidgetProps.SectionTitleFontSize = ValueUtilities.ParseDouble(value);
		}

		public string GetSectionTextFontSize()
		{
			return ValueUtilities.DoubleToString(FSignature.WidgetProps.SectionTextFontSize);
		}

		public void SetSectionTextFontSize(string value)
		{
			FSignature.WidgetProps.SectionTextFontSize = ValueUtilities.ParseDouble(value);
		}

		/// <summary>
		/// The codes are 0 for JPEG2000 and 1 for JPEG; any other stored image type, pitCustom
		/// included, reads back as 2.
		/// </summary>
		public int GetBackgroundImageType()
		{
			switch (FSignature.WidgetProps.Background.ImageType)
			{
				case Pdf.TSBPDFImageType.pitJPEG2000:
					return 0;
				case Pdf.TSBPDFImageType.pitJPEG:
					return 1;
				default:
					return 2;
			}
		}

		public void SetBackgroundImageType([Label("PDFWidgetImageType")] int value)
		{
			switch (value)
			{
				case 0:
					FSignature.WidgetProps.Background.ImageType = Pdf.TSBPDFImageType.pitJPEG2000;
					break;
				case 1:
					FSignature.WidgetProps.Background.ImageType = Pdf.TSBPDFImageType.pitJPEG;
					break;
				case 2:
					FSignature.WidgetProps.Background.ImageType = Pdf.TSBPDFImageType.pitCustom;
					break;
				default:
					// Codes outside 0..2 are rejected through ThrowWithCode instead of being
					// mapped to a default.
					ValueUtilities.ThrowWithCode(1048580, "Unsupported background image type");
					break;
			}
		}

		public byte[] GetMaskImageData()
		{
			return FSignature.WidgetProps.Background.MaskImage.Data;
		}

		/// <summary>
		/// The array is cloned, so later changes to the caller's buffer do not reach the widget.
		/// Non-empty mask data forces the mask image type to pitMask unless it is already pitMask
		/// or pitMaskInverted, so an earlier inverted choice survives. Null or empty data leaves
		/// the type as it was.
		/// </summary>
		public void SetMaskImageData(byte[] value)
		{
			FSignature.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(value);
			int length = value != null ? value.Length : 0;
			Pdf.TSBPDFImageType maskType = FSignature.WidgetProps.Background.MaskImage.ImageType;
			if (length > 0 && maskType != Pdf.TSBPDFImageType.pitMaskInverted && maskType != Pdf.TSBPDFImageType.pitMask)
				FSignature.WidgetProps.Background.MaskImage.ImageType = Pdf.TSBPDFImageType.pitMask;
		}

		/// <summary>
		/// Clones the count bytes starting at offset and passes them through SetMaskImageData, so
		/// the same mask type rule applies.
		/// </summary>
		public void SetMaskImageRange(byte[] data, int offset, int count)
		{
			SetMaskImageData(SBBufferUtils.__Global.CloneArray(data, offset, count));
		}

		public bool GetMaskImageInverted()
		{
			return FSignature.WidgetProps.Background.MaskImage.ImageType == Pdf.TSBPDFImageType.pitMaskInverted;
		}

		/// <summary>
		/// Only toggles between the two mask types; false always selects pitMask, even when no mask
		/// data is present.
		/// </summary>
		public void SetMaskImageInverted(bool value)
		{
			if (value)
				FSignature.WidgetProps.Background.MaskImage.ImageType = Pdf.TSBPDFImageType.pitMaskInverted;
			else
				FSignature.WidgetProps.Background.MaskImage.ImageType = Pdf.TSBPDFImageType.pitMask;
		}

		public byte[] GetBackgroundData()
		{
			return FSignature.WidgetProps.Background.Data;
		}

		/// <summary>
		/// Besides storing a clone, this keeps the style in step with the data. Non-empty data
		/// turns pbsDefault into pbsCustom, empty or null data turns pbsCustom back into
		/// pbsDefault, and pbsNoBackground is left alone in both cases. For example, assigning 100
		/// bytes while the style is pbsDefault leaves it pbsCustom.
		/// </summary>
		public void SetBackgroundData(byte[] value)
		{
			FSignature.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(value);
			// The length is taken from the stored clone, so null and a zero-length array both
			// count as empty.
			byte[] data = FSignature.WidgetProps.Background.Data;
			int length = data != null ? data.Length : 0;
			if (length > 0 && FSignature.WidgetProps.BackgroundStyle == Pdf.TSBPDFWidgetBackgroundStyle.pbsDefault)
				FSignature.WidgetProps.BackgroundStyle = Pdf.TSBPDFWidgetBackgroundStyle.pbsCustom;
			if (length == 0 && FSignature.WidgetProps.BackgroundStyle == Pdf.TSBPDFWidgetBackgroundStyle.pbsCustom)
				FSignature.WidgetProps.BackgroundStyle = Pdf.TSBPDFWidgetBackgroundStyle.pbsDefault;
			if (BackgroundChanged != null)
				BackgroundChanged(this);
		}

		/// <summary>
		/// Stores only the cloned slice; the style adjustment and the BackgroundChanged
		/// notification done in SetBackgroundData do not happen on this path.
		/// </summary>
		public void SetBackgroundDataRange(byte[] data, int offset, int count)
		{
			FSignature.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(data, offset, count);
		}

		public int GetBackgroundWidth()
		{
			return FSignature.WidgetProps.Background.Width;
		}

		/// <summary>
		/// Also sizes the mask image, so the mask takes the background width set here;
		/// SetBackgroundHeight does the same for height.
		/// </summary>
		public void SetBackgroundWidth(int value)
		{
			FSignature.WidgetProps.Background.Width = value;
			FSignature.WidgetProps.Background.MaskImage.Width = value;
		}

		public int GetBackgroundHeight()
		{
			return FSignature.WidgetProps.Background.Height;
		}

		public void SetBackgroundHeight(int value)
		{
			FSignature.WidgetProps.Background.Height = value;
			FSignature.WidgetProps.Background.MaskImage.Height = value;
		}

		/// <summary>
		/// The codes are 0 for pbsDefault, 1 for pbsNoBackground and 2 for pbsCustom; any other
		/// stored style reads as 0.
		/// </summary>
		public int GetBackgroundStyleCode()
		{
			switch (FSignature.WidgetProps.BackgroundStyle)
			{
				case Pdf.TSBPDFWidgetBackgroundStyle.pbsDefault:
					return 0;
				case Pdf.TSBPDFWidgetBackgroundStyle.pbsNoBackground:
					return 1;
				case Pdf.TSBPDFWidgetBackgroundStyle.pbsCustom:
					return 2;
				default:
					return 0;
			}
		}

		public void SetBackgroundStyleCode([Label("PDFWidgetBackgroundStyle")] int value)
		{
			switch (value)
			{
				case 0:
					FSignature.WidgetProps.BackgroundStyle = Pdf.TSBPDFWidgetBackgroundStyle.pbsDefault;
					break;
				case 1:
					FSignature.WidgetProps.BackgroundStyle = Pdf.TSBPDFWidgetBackgroundStyle.pbsNoBackground;
					break;
				case 2:
					FSignature.WidgetProps.BackgroundStyle = Pdf.TSBPDFWidgetBackgroundStyle.pbsCustom;
					break;
				default:
					ValueUtilities.ThrowWithCode(1048580, "Unsupported widget background style");
					break;
			}
		}

		/// <summary>
		/// Returns "center" for the centred case. Otherwise it returns the two offsets, each
		/// formatted by DoubleToString and joined by one space, which SetBackgroundPosition can
		/// parse back.
		/// </summary>
		public string GetBackgroundPosition()
		{
			if (FBackgroundPosition == Pdf.TSBPDFWidgetBackgroundPosition.pbpCenter)
				return "center";
			return ValueUtilities.DoubleToString(BackgroundOffsetX) + " " + ValueUtilities.DoubleToString(BackgroundOffsetY);
		}

		/// <summary>
		/// An empty value, "center" or "centre" means centred, in any case and with surrounding
		/// whitespace trimmed, and leaves the offsets untouched. Anything else must split into
		/// exactly two parts, X then Y.
		/// </summary>
		public void SetBackgroundPosition(string value)
		{
			string normalized = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
			if (ValueUtilities.IsNullOrEmptyString(normalized)
				|| SBStrUtils.__Global.StringEquals(normalized, "center", true)
				|| SBStrUtils.__Global.StringEquals(normalized, "centre", true))
			{
				FBackgroundPosition = Pdf.TSBPDFWidgetBackgroundPosition.pbpCenter;
				return;
			}

			string[] parts = SBStrUtils.__Global.StringSplit(normalized, ' ', true);
			int count = parts != null ? parts.Length : 0;
			// Any other part count, such as "10" or "1 2 3", is rejected via ThrowWithCode.
			if (count != 2)
				ValueUtilities.ThrowWithCode(1048580, "Invalid value");

			// A part that fails to parse becomes 0 rather than failing the call: "abc 5" gives X =
			// 0 and Y = 5, and the position still switches to pbpCustom.
			try
			{
				BackgroundOffsetX = ValueUtilities.ParseDouble(parts[0]);
			}
			catch (Exception)
			{
				BackgroundOffsetX = 0d;
			}

			try
			{
				BackgroundOffsetY = ValueUtilities.ParseDouble(parts[1]);
			}
			catch (Exception)
			{
				BackgroundOffsetY = 0d;
			}

			FBackgroundPosition = Pdf.TSBPDFWidgetBackgroundPosition.pbpCustom;
		}

		/// <summary>
		/// Codes 1 to 5 map to bottom-left, bottom-right, top-left, top-right and center;
		/// ppaDefault and any other anchor read as 0.
		/// </summary>
		public int GetPositionAnchorCode()
		{
			if (FPositionAnchor == Pdf.TSBPDFWidgetPositionAnchor.ppaBottomLeft)
				return 1;
			if (FPositionAnchor == Pdf.TSBPDFWidgetPositionAnchor.ppaBottomRight)
				return 2;
			if (FPositionAnchor == Pdf.TSBPDFWidgetPositionAnchor.ppaTopLeft)
				return 3;
			if (FPositionAnchor == Pdf.TSBPDFWidgetPositionAnchor.ppaTopRight)
				return 4;
			if (FPositionAnchor == Pdf.TSBPDFWidgetPositionAnchor.ppaCenter)
				return 5;
			return 0;
		}

		/// <summary>
		/// Unlike the other code setters, an unknown code does not fail here; it falls back to
		/// ppaDefault, the same as 0.
		/// </summary>
		public void SetPositionAnchorCode(int value)
		{
			switch (value)
			{
				case 1:
					FPositionAnchor = Pdf.TSBPDFWidgetPositionAnchor.ppaBottomLeft;
					break;
				case 2:
					FPositionAnchor = Pdf.TSBPDFWidgetPositionAnchor.ppaBottomRight;
					break;
				case 3:
					FPositionAnchor = Pdf.TSBPDFWidgetPositionAnchor.ppaTopLeft;
					break;
				case 4:
					FPositionAnchor = Pdf.TSBPDFWidgetPositionAnchor.ppaTopRight;
					break;
				case 5:
					FPositionAnchor = Pdf.TSBPDFWidgetPositionAnchor.ppaCenter;
					break;
				default:
					FPositionAnchor = Pdf.TSBPDFWidgetPositionAnchor.ppaDefault;
					break;
			}
		}

		public string GetStretchX()
		{
			return ValueUtilities.DoubleToString(FSignature.WidgetProps.StretchX);
		}

		/// <summary>
		/// After storing X, this recomputes AutoStretchBackground from both axes, and it is on when
		/// either stretch is 0. StretchX "1.5" with StretchY 0 gives true; once StretchY is set to
		/// "2", SetStretchY recomputes it as false.
		/// </summary>
		public void SetStretchX(string value)
		{
			FSignature.WidgetProps.StretchX = ValueUtilities.ParseDouble(value);
			FSignature.WidgetProps.AutoStretchBackground = FSignature.WidgetProps.StretchX == 0d || FSignature.WidgetProps.StretchY == 0d;
		}

		public string GetStretchY()
		{
			return ValueUtilities.DoubleToString(FSignature.WidgetProps.StretchY);
		}

		public void SetStretchY(string value)
		{
			FSignature.WidgetProps.StretchY = ValueUtilities.ParseDouble(value);
			FSignature.WidgetProps.AutoStretchBackground = FSignature.WidgetProps.StretchX == 0d || FSignature.WidgetProps.StretchY == 0d;
		}

		public int GetRotation()
		{
			return FSignature.WidgetProps.Rotate;
		}

		public void SetRotation(int value)
		{
			FSignature.WidgetProps.Rotate = value;
		}

		public string GetSignerCaption()
		{
			return FSignature.WidgetProps.SignerCaption;
		}

		public void SetSignerCaption(string value)
		{
			FSignature.WidgetProps.SignerCaption = value;
		}

		public string GetAlgorithmCaption()
		{
			return FSignature.WidgetProps.AlgorithmCaption;
		}

		public void SetAlgorithmCaption(string value)
		{
			FSignature.WidgetProps.AlgorithmCaption = value;
		}

		public string GetDateCaptionFormat()
		{
			return FSignature.WidgetProps.DateCaptionFormat;
		}

		public void SetDateCaptionFormat(string value)
		{
			FSignature.WidgetProps.DateCaptionFormat = value;
		}

		public byte[] GetCustomAppearance()
		{
			return FSignature.WidgetProps.CustomAppearance;
		}

		/// <summary>
		/// Stores a clone of the given bytes; SetCustomAppearanceRange clones only the count bytes
		/// starting at offset.
		/// </summary>
		public void SetCustomAppearance(byte[] value)
		{
			FSignature.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(value);
		}

		public void SetCustomAppearanceRange(byte[] data, int offset, int count)
		{
			FSignature.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(data, offset, count);
		}

		public bool GetHideDefaultText()
		{
			return FSignature.WidgetProps.HideDefaultText;
		}

		public void SetHideDefaultText(bool value)
		{
			FSignature.WidgetProps.HideDefaultText = value;
		}

		public bool GetCompressWidgetData()
		{
			return FSignature.WidgetProps.CompressWidgetData;
		}

		public void SetCompressWidgetData(bool value)
		{
			FSignature.WidgetProps.CompressWidgetData = value;
		}

		public string GetCustomBackgroundContentStream()
		{
			return FSignature.WidgetProps.CustomBackgroundContentStream;
		}

		public void SetCustomBackgroundContentStream(string value)
		{
			FSignature.WidgetProps.CustomBackgroundContentStream = value;
		}

		public bool GetShowVisualStatus()
		{
			return FSignature.WidgetProps.ShowVisualStatus;
		}

		public void SetShowVisualStatus(bool value)
		{
			FSignature.WidgetProps.ShowVisualStatus = value;
		}

		public string GetCustomVisualStatusMatrix()
		{
			return FSignature.WidgetProps.CustomVisualStatusMatrix;
		}

		public void SetCustomVisualStatusMatrix(string value)
		{
			FSignature.WidgetProps.CustomVisualStatusMatrix = value;
		}

		public bool GetIgnoreExistingAppearance()
		{
			return FSignature.WidgetProps.IgnoreExistingAppearance;
		}

		public void SetIgnoreExistingAppearance(bool value)
		{
			FSignature.WidgetProps.IgnoreExistingAppearance = value;
		}

		/// <summary>
		/// Captions are stored on this object only and are not pushed into WidgetProps here.
		/// </summary>
		public string GetPrimaryCaption()
		{
			return PrimaryText;
		}

		public void SetPrimaryCaption(string value)
		{
			PrimaryText = value;
		}

		public string GetSecondaryCaption()
		{
			return SecondaryText;
		}

		public void SetSecondaryCaption(string value)
		{
			SecondaryText = value;
		}

		public bool GetLocked()
		{
			return FSignature.WidgetProps.Locked;
		}

		public void SetLocked(bool value)
		{
			FSignature.WidgetProps.Locked = value;
		}

		public bool GetLockedContents()
		{
			return FSignature.WidgetProps.LockedContents;
		}

		public void SetLockedContents(bool value)
		{
			FSignature.WidgetProps.LockedContents = value;
		}

		/// <summary>
		/// The new instance has a null FSignature, so a signature must be attached before CopyFrom
		/// or any WidgetProps accessor is used on it.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			return new PdfSignatureAppearance();
		}

		/// <summary>
		/// The source must be a PdfSignatureAppearance, or ThrowInvalidObjectType is called. Both
		/// objects need a non-null FSignature, since values are read and written through
		/// WidgetProps.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			PdfSignatureAppearance other = source as PdfSignatureAppearance;
			if (other == null)
				ValueUtilities.ThrowInvalidObjectType();

			SetInvisible(other.Invisible);
			SetAlgorithmInfo(other.AlgorithmInfo);
			SetHeader(other.Header);
			SetWidgetFlags(other.WidgetFlags);
			SetShowTimestamp(other.ShowTimestamp);
			SetSignerInfo(other.SignerInfo);
			SetTitleFontSize(other.TitleFontSize);
			SetTimestampFontSize(other.TimestampFontSize);
			SetSectionTitleFontSize(other.SectionTitleFontSize);
			SetSectionTextFontSize(other.SectionTextFontSize);
			SetBackgroundImageType(other.BackgroundImageType);
			// Background data is set before the style code so that the copied style wins over the
			// automatic style change. SetBackgroundData also raises BackgroundChanged on this
			// instance during the copy.
			SetBackgroundData(other.BackgroundData);
			SetBackgroundWidth(other.BackgroundWidth);
			SetBackgroundHeight(other.BackgroundHeight);
			SetBackgroundStyleCode(other.BackgroundStyle);
			SetMaskImageData(other.MaskImageData);
			// This must follow SetMaskImageData, which can force pitMask; setting the inverted
			// flag afterwards restores the source's choice.
			SetMaskImageInverted(other.MaskImageInverted);
			// Copying X while Y still holds the old value is fine, because SetStretchY recomputes
			// AutoStretchBackground from both final values.
			SetStretchX(other.StretchX);
			SetStretchY(other.StretchY);
			SetRotation(other.Rotation);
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
			SetPrimaryCaption(other.PrimaryCaption);
			SetSecondaryCaption(other.SecondaryCaption);
			SetLocked(other.Locked);
			SetLockedContents(other.LockedContents);
			// The offsets are copied directly first because SetBackgroundPosition returns early
			// for "center" without touching them. For a custom position they are then parsed again
			// from the formatted string.
			BackgroundOffsetX = other.BackgroundOffsetX;
			BackgroundOffsetY = other.BackgroundOffsetY;
			SetPositionAnchorCode(other.GetPositionAnchorCode());
			SetBackgroundPosition(other.GetBackgroundPosition());
		}

		/// <summary>
		/// Resets WidgetProps on the attached signature and does nothing when none is attached. The
		/// caption, anchor and background position fields are left as they are.
		/// </summary>
		public void ResetProps()
		{
			if (FSignature != null)
				FSignature.WidgetProps.Reset();
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		/// <summary>
		/// Each property forwards to its Get/Set pair, so the conversions and side effects above
		/// apply; CopyFrom reads the source through them.
		/// </summary>
		public bool Invisible
		{
			get { return GetInvisible(); }
			set { SetInvisible(value); }
		}

		public string AlgorithmInfo
		{
			get { return GetAlgorithmInfo(); }
			set { SetAlgorithmInfo(value); }
		}

		public string Header
		{
			get { return GetHeader(); }
			set { SetHeader(value); }
		}

		public bool ShowTimestamp
		{
			get { return GetShowTimestamp(); }
			set { SetShowTimestamp(value); }
		}

		public string SignerInfo
		{
			get { return GetSignerInfo(); }
			set { SetSignerInfo(value); }
		}

		public string TitleFontSize
		{
			get { return GetTitleFontSize(); }
			set { SetTitleFontSize(value); }
		}

		public string TimestampFontSize
		{
			get { return GetTimestampFontSize(); }
			set { SetTimestampFontSize(value); }
		}

		public string SectionTitleFontSize
		{
			get { return GetSectionTitleFontSize(); }
			set { SetSectionTitleFontSize(value); }
		}

		public string SectionTextFontSize
		{
			get { return GetSectionTextFontSize(); }
			set { SetSectionTextFontSize(value); }
		}

		public int BackgroundImageType
		{
			get { return GetBackgroundImageType(); }
			set { SetBackgroundImageType(value); }
		}

		public byte[] MaskImageData
		{
			get { return GetMaskImageData(); }
			set { SetMaskImageData(value); }
		}

		public bool MaskImageInverted
		{
			get { return GetMaskImageInverted(); }
			set { SetMaskImageInverted(value); }
		}

		public byte[] BackgroundData
		{
			get { return GetBackgroundData(); }
			set { SetBackgroundData(value); }
		}

		public int BackgroundWidth
		{
			get { return GetBackgroundWidth(); }
			set { SetBackgroundWidth(value); }
		}

		public int BackgroundHeight
		{
			get { return GetBackgroundHeight(); }
			set { SetBackgroundHeight(value); }
		}

		/// <summary>
		/// Exposes the integer style code rather than the enum, matching the 0..2 range of
		/// SetBackgroundStyleCode.
		/// </summary>
		public int BackgroundStyle
		{
			get { return GetBackgroundStyleCode(); }
			set { SetBackgroundStyleCode(value); }
		}

		/// <summary>
		/// String-valued, so a stretch is parsed on set; setting either axis updates
		/// AutoStretchBackground.
		/// </summary>
		public string StretchX
		{
			get { return GetStretchX(); }
			set { SetStretchX(value); }
		}

		public string StretchY
		{
			get { return GetStretchY(); }
			set { SetStretchY(value); }
		}

		public int Rotation
		{
			get { return GetRotation(); }
			set { SetRotation(value); }
		}

		public string SignerCaption
		{
			get { return GetSignerCaption(); }
			set { SetSignerCaption(value); }
		}

		public string AlgorithmCaption
		{
			get { return GetAlgorithmCaption(); }
			set { SetAlgorithmCaption(value); }
		}

		public string DateCaptionFormat
		{
			get { return GetDateCaptionFormat(); }
			set { SetDateCaptionFormat(value); }
		}

		public byte[] CustomAppearance
		{
			get { return GetCustomAppearance(); }
			set { SetCustomAppearance(value); }
		}

		public bool HideDefaultText
		{
			get { return GetHideDefaultText(); }
			set { SetHideDefaultText(value); }
		}

		public bool CompressWidgetData
		{
			get { return GetCompressWidgetData(); }
			set { SetCompressWidgetData(value); }
		}

		public string CustomBackgroundContentStream
		{
			get { return GetCustomBackgroundContentStream(); }
			set { SetCustomBackgroundContentStream(value); }
		}

		public bool ShowVisualStatus
		{
			get { return GetShowVisualStatus(); }
			set { SetShowVisualStatus(value); }
		}

		public string CustomVisualStatusMatrix
		{
			get { return GetCustomVisualStatusMatrix(); }
			set { SetCustomVisualStatusMatrix(value); }
		}

		public bool IgnoreExistingAppearance
		{
			get { return GetIgnoreExistingAppearance(); }
			set { SetIgnoreExistingAppearance(value); }
		}

		public string PrimaryCaption
		{
			get { return GetPrimaryCaption(); }
			set { SetPrimaryCaption(value); }
		}

		public string SecondaryCaption
		{
			get { return GetSecondaryCaption(); }
			set { SetSecondaryCaption(value); }
		}

		/// <summary>
		/// An integer bit set, laid out as in GetWidgetFlags.
		/// </summary>
		public int WidgetFlags
		{
			get { return GetWidgetFlags(); }
			set { SetWidgetFlags(value); }
		}

		public bool Locked
		{
			get { return GetLocked(); }
			set { SetLocked(value); }
		}

		public bool LockedContents
		{
			get { return GetLockedContents(); }
			set { SetLockedContents(value); }
		}
	}
}

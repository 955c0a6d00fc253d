/*
 * Wraps PDF security, page and signature-widget objects from the SBPDF library as flat records of
 * ints, strings and byte arrays that derive from aw. Each record has a matching ac list type whose
 * xg creates its elements. PDFEncryptionInfo and PDFPageInfo copy a snapshot out of a library
 * object in Load. PDFSignatureWidget keeps no copy: it reads and writes straight through its
 * signature's WidgetProps, except for the anchor, background position and two extra settings,
 * which live only in its own fields. Library enumerations are turned into small integers in both
 * directions.
 */
namespace velsaNo {
	/// <summary>
	/// Sorts Jsz items by the string from JS in descending ordinal order. Both arguments are cast
	/// to Jsz, and right is passed first to string.CompareOrdinal, which reverses the usual order.
	/// For example, with JS values "a" and "b", Compare(a, b) returns CompareOrdinal("b", "a") &gt;
	/// 0, so b sorts first. Ordinal means comparison by UTF-16 code unit, so in ascending terms "Z"
	/// (90) precedes "a" (97); here that order is reversed.
	/// </summary>
	internal sealed class DescendingOrdinalComparer : System.Collections.IComparer {
		public int Compare(object x, object y) {
			Jsz left = x as Jsz;
			Jsz right = y as Jsz;
			return string.CompareOrdinal(right.JS(), left.JS());
		}
	}
	/// <summary>
	/// These empty classes carry only an ai attribute holding their own name. The same names appear
	/// in ar attributes on setter parameters, such as SetBackgroundImageType and SetBackgroundStyle
	/// further down.
	/// </summary>
	[ai("PDFSignatureTypes")]
	public class PDFSignatureTypes {
	}
	[ai("PAdESSignatureLevels")]
	public class PAdESSignatureLevels {
	}
	[ai("PDFSignatureAllowedChange")]
	public class PDFSignatureAllowedChange {
	}
	[ai("PDFWidgetImageType")]
	public class PDFWidgetImageType {
	}
	[ai("PDFWidgetBackgroundStyle")]
	public class PDFWidgetBackgroundStyle {
	}
	[ai("PDFWidgetPositionAnchor")]
	public class PDFWidgetPositionAnchor {
	}
	[ai("PDFSignatureSizeEstimationStrategy")]
	public class PDFSignatureSizeEstimationStrategy {
	}
	[ai("PDFEncryptionType")]
	public class PDFEncryptionType {
	}
	[ai("PDFTextObjectEncoding")]
	public class PDFTextObjectEncoding {
	}
	[ai("PDFEncryptionPermissions")]
	public class PDFEncryptionPermissions {
	}
	[ai("PDFWidgetRenderOptions")]
	public class PDFWidgetRenderOptions {
	}
	/// <summary>
	/// Snapshot of a PDF security handler's settings, filled by Load and read through the Get
	/// methods. Fields hold library codes as plain ints, and Reset restores the default state.
	/// </summary>
	public class PDFEncryptionInfo : aw {
		public za onChange;
		public int encryptionType;
		public int algorithm;
		public bool encryptMetadata;
		public int keyBits;
		public string customName;
		public bool revisionSupported;
		public int permissions;
		/// <summary>
		/// Returns every field except onChange to its empty state; algorithm goes to 32767 rather
		/// than 0. The constructor and Load with a null handler both rely on this.
		/// </summary>
		public void Reset() {
			encryptionType = 0;
			encryptMetadata = false;
			this.permissions = 0;
			algorithm = 32767;
			keyBits = 0;
			customName = "";
			revisionSupported = false;
		}
		/// <summary>
		/// Fills the fields from handler. A null handler is the only case in which Reset runs, so
		/// every other path overwrites only the fields assigned below.
		/// </summary>
		public void Load(SBPDF.TElPDFSecurityHandler handler) {
			PDFEncryptionInfo self = this;
			if (handler == null) self.Reset(); else {
				// encryptionType is 1 for a password handler and 2 for any other non-null handler;
				// 0 remains possible only after Reset.
				if (handler is SBPDFSecurity.TElPDFPasswordSecurityHandler) encryptionType = 1; else encryptionType = 2;
				encryptMetadata = handler.EncryptMetadata;
				algorithm = handler.StreamEncryptionAlgorithm;
				// keyBits is copied from the handler only when the stream algorithm is 28673. For
				// any other algorithm it is forced to 0, so a stale value from an earlier Load
				// cannot survive.
				if (algorithm == 28673) keyBits = handler.StreamEncryptionKeyBits; else keyBits = 0;
				customName = handler.CustomName;
				// revisionSupported is decided by the password handler's RevisionNumber only when
				// the algorithm is 28679 and the handler is a password handler; then it is true
				// just for revision 6. Every other combination sets it to true.
				if (algorithm != 28679 ? false : handler is SBPDFSecurity.TElPDFPasswordSecurityHandler) revisionSupported = (handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6; else revisionSupported = true;
				// permissions is converted through JVr.qw only for password handlers. For other
				// handlers this line is skipped, so permissions keeps whatever value it had before
				// Load, such as 0 from the constructor.
				if (handler is SBPDFSecurity.TElPDFPasswordSecurityHandler) this.permissions = JVr.qw((handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).Permissions);
			}
		}
		public override aw xV() => new PDFEncryptionInfo();
		/// <summary>
		/// Checks only that source is a PDFEncryptionInfo, passing control to aT.c when it is not;
		/// no field is assigned here.
		/// </summary>
		public override void ES(aw source) {
			if (!(source is PDFEncryptionInfo)) aT.c();
		}
		public PDFEncryptionInfo() {
			PDFEncryptionInfo self = this;
			onChange = null;
			self.Reset();
		}
		public override void xC() => base.xC();
		public int GetEncryptionType() => encryptionType;
		/// <summary>
		/// The code 29956 is answered with the literal "AES256-GCM" before any lookup; every other
		/// code, including the 32767 set by Reset, goes to JfV.kc.
		/// </summary>
		public string GetAlgorithm() {
			if (algorithm == 29956) return "AES256-GCM"; else return JfV.kc(algorithm);
		}
		public bool GetEncryptMetadata() => encryptMetadata;
		public int GetPermissions() => this.permissions;
	}
	/// <summary>
	/// List of PDFEncryptionInfo elements. xy returns a new empty list of this type, and xg returns
	/// a new element for it.
	/// </summary>
	public class PDFEncryptionInfoList : ac, System.Collections.IList {
		public override ac xy() => new PDFEncryptionInfoList();
		public override aw xg() => new PDFEncryptionInfo();
		public PDFEncryptionInfoList() {
		}
		public override void xC() => base.xC();
		/// <summary>
		/// Calls aT.c when source is another list type, then hands the source to the base Ep.
		/// </summary>
		public override void Ep(ac source) {
			if (!(source is PDFEncryptionInfoList)) aT.c();
			base.Ep(source);
		}
	}
	/// <summary>
	/// Snapshot of one page's size, rotation and crop and media boxes, with every coordinate held
	/// as an int.
	/// </summary>
	public class PDFPageInfo : aw {
		public int cropLLX;
		public int cropLLY;
		public int cropURX;
		public int cropURY;
		public int height;
		public int width;
		public int rotate;
		public int mediaLLX;
		public int mediaLLY;
		public int mediaURX;
		public int mediaURY;
		/// <summary>
		/// Height, width and rotate are copied outside the try block, so they are set even when a
		/// box coordinate fails later.
		/// </summary>
		public void Load(SBPDF.TElPDFPageInfo page) {
			height = page.Height;
			width = page.Width;
			rotate = page.Rotate;
			// System.Math.Round with no mode argument rounds halves to the even neighbour before
			// the int cast, so 2.5 gives 2, 3.5 gives 4 and 10.4 gives 10.
			try {
				cropLLX = (int) System.Math.Round(page.CropLLX);
				cropLLY = (int) System.Math.Round(page.CropLLY);
				cropURX = (int) System.Math.Round(page.CropURX);
				cropURY = (int) System.Math.Round(page.CropURY);
				mediaLLX = (int) System.Math.Round(page.MediaLLX);
				mediaLLY = (int) System.Math.Round(page.MediaLLY);
				mediaURX = (int) System.Math.Round(page.MediaURX);
				mediaURY = (int) System.Math.Round(page.MediaURY);
			} catch (System.Exception ex) {
				// A failure is passed to DefaultExceptionHandler with an empty message and
				// rethrown only when the handler returns true. Otherwise Load returns normally:
				// coordinates assigned before the failing one keep their new values, and the rest
				// keep their old ones.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
			}
		}
		public override aw xV() => new PDFPageInfo();
		public override void ES(aw source) {
			if (!(source is PDFPageInfo)) aT.c();
		}
		public PDFPageInfo() {
		}
		public override void xC() => base.xC();
		public int GetCropLLX() => cropLLX;
		public int GetCropLLY() => cropLLY;
		public int GetCropURX() => cropURX;
		public int GetCropURY() => cropURY;
		public int GetHeight() => height;
		public int GetWidth() => width;
		public int GetRotate() => rotate;
		public int GetMediaLLX() => mediaLLX;
		public int GetMediaLLY() => mediaLLY;
		public int GetMediaURX() => mediaURX;
		public int GetMediaURY() => mediaURY;
	}
	/// <summary>
	/// List of PDFPageInfo elements. Its xy, xg and Ep follow the same pattern as
	/// PDFEncryptionInfoList.
	/// </summary>
	public class PDFPageInfoList : ac, System.Collections.IList {
		public override ac xy() => new PDFPageInfoList();
		public override aw xg() => new PDFPageInfo();
		public PDFPageInfoList() {
		}
		public override void xC() => base.xC();
		public override void Ep(ac source) {
			if (!(source is PDFPageInfoList)) aT.c();
			base.Ep(source);
		}
	}
	/// <summary>
	/// Front end over a library signature's widget appearance. Almost every accessor dereferences
	/// signature.WidgetProps, so signature, which the constructor leaves null, must be assigned
	/// before any of them or ES is used.
	/// </summary>
	public class PDFSignatureWidget : aw {
		/// <summary>
		/// Raised with this widget as argument, only by SetBackgroundData; AddBackgroundChanged
		/// appends handlers to it.
		/// </summary>
		public zT backgroundChanged;
		public SBPDF.TElPDFSignature signature;
		/// <summary>
		/// Plain strings kept only on the wrapper; no code here passes them to the signature.
		/// </summary>
		public string extraSetting1;
		public string extraSetting2;
		/// <summary>
		/// Anchor and background placement are stored only in these wrapper fields, not in
		/// WidgetProps, and are translated to and from integers or strings by the accessors below.
		/// </summary>
		public SBPDF.TSBPDFWidgetPositionAnchor positionAnchor;
		public SBPDF.TSBPDFWidgetBackgroundPosition backgroundPosition;
		/// <summary>
		/// Offsets used only when backgroundPosition is pbpCustom. SetBackgroundPosition leaves
		/// them untouched when switching to center.
		/// </summary>
		public double backgroundPositionX;
		public double backgroundPositionY;
		public bool GetInvisible() => signature.Invisible;
		public void SetInvisible(bool value) => signature.Invisible = value;
		public string GetAlgorithmInfo() => signature.WidgetProps.AlgorithmInfo;
		public void SetAlgorithmInfo(string value) => signature.WidgetProps.AlgorithmInfo = value;
		public string GetHeader() => signature.WidgetProps.Header;
		public void SetHeader(string value) => signature.WidgetProps.Header = value;
		/// <summary>
		/// Packs six WidgetProps flags into a bit mask: NoRotate 1, NoView 2, NoZoom 4, Print 8,
		/// ReadOnly 16 and ToggleNoView 32. For example, NoRotate and Print set with the rest clear
		/// gives 1 | 8 = 9.
		/// </summary>
		public int GetRenderOptions() {
			int options = 0;
			if (signature.WidgetProps.NoRotate) options |= 1;
			if (signature.WidgetProps.NoView) options |= 2;
			if (signature.WidgetProps.NoZoom) options |= 4;
			if (signature.WidgetProps.Print) options |= 8;
			if (signature.WidgetProps.ReadOnly) options |= 16;
			if (signature.WidgetProps.ToggleNoView) options |= 32;
			return options;
		}
		/// <summary>
		/// Sets every one of the six flags from its bit, so bits that are clear switch flags off.
		/// Passing 9 turns on NoRotate and Print and clears the other four; bits above 32 are
		/// ignored.
		/// </summary>
		public void SetRenderOptions(int value) {
			signature.WidgetProps.NoRotate = (value & 1) == 1;
			signature.WidgetProps.NoView = (value & 2) == 2;
			signature.WidgetProps.NoZoom = (value & 4) == 4;
			signature.WidgetProps.Print = (value & 8) == 8;
			signature.WidgetProps.ReadOnly = (value & 16) == 16;
			signature.WidgetProps.ToggleNoView = (value & 32) == 32;
		}
		public bool GetShowTimestamp() => signature.WidgetProps.ShowTimestamp;
		public void SetShowTimestamp(bool value) => signature.WidgetProps.ShowTimestamp = value;
		public string GetSignerInfo() => signature.WidgetProps.SignerInfo;
		public void SetSignerInfo(string value) => signature.WidgetProps.SignerInfo = value;
		/// <summary>
		/// The four font sizes are exposed as strings: the getter passes the stored number through
		/// aT.qP, and the setter stores what aT.qk returns for the given text.
		/// </summary>
		public string GetTitleFontSize() => aT.qP(signature.WidgetProps.TitleFontSize);
		public void SetTitleFontSize(string value) => signature.WidgetProps.TitleFontSize = aT.qk(value);
		public string GetTimestampFontSize() => aT.qP(signature.WidgetProps.TimestampFontSize);
		public void SetTimestampFontSize(string value) => signature.WidgetProps.TimestampFontSize = aT.qk(value);
		public string GetSectionTitleFontSize() => aT.qP(signature.WidgetProps.SectionTitleFontSize);
		public void SetSectionTitleFontSize(string value) => signature.WidgetProps.SectionTitleFontSize = aT.qk(value);
		public string GetSectionTextFontSize() => aT.qP(signature.WidgetProps.SectionTextFontSize);
		public void SetSectionTextFontSize(string value) => signature.WidgetProps.SectionTextFontSize = aT.qk(value);
		/// <summary>
		/// JPEG2000 maps to 0 and JPEG to 1. Every other library image type, not just pitCustom,
		/// reports 2.
		/// </summary>
		public int GetBackgroundImageType() {
			switch (signature.WidgetProps.Background.ImageType) {
				case SBPDF.TSBPDFImageType.pitJPEG2000: return 0;
				case SBPDF.TSBPDFImageType.pitJPEG: return 1;
			}
			return 2;
		}
		/// <summary>
		/// Accepts only 0, 1 or 2. Any other value goes to aT.Ed with code 1048580 and a message,
		/// and the image type is not assigned.
		/// </summary>
		public void SetBackgroundImageType([ar("PDFWidgetImageType")] int value) {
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
					aT.Ed(1048580, "Unsupported background image type");
					break;
			}
		}
		public byte[] GetBackgroundMask() => signature.WidgetProps.Background.MaskImage.Data;
		/// <summary>
		/// Stores the result of CloneArray, but measures the length of the argument itself; a null
		/// argument counts as length 0.
		/// </summary>
		public void SetBackgroundMask(byte[] value) {
			signature.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(value);
			byte[] data = value;
			int length;
			if (value != null) length = data.Length; else {
				length = 0;
			}
			// A non-empty mask whose type is neither pitMask nor pitMaskInverted is switched to
			// pitMask, so an existing inversion survives a new mask. An empty or null mask leaves
			// the type as it was.
			if (length > 0 && signature.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMaskInverted && signature.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMask) signature.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
		}
		/// <summary>
		/// Only pitMaskInverted reads as true; pitMask or any other type reads as false.
		/// </summary>
		public bool GetInvertMask() => signature.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMaskInverted;
		/// <summary>
		/// Always assigns one of the two mask types, so false forces pitMask even if the mask type
		/// was something else before.
		/// </summary>
		public void SetInvertMask(bool value) {
			if (value) (signature.WidgetProps.Background.MaskImage.ImageType) = SBPDF.TSBPDFImageType.pitMaskInverted; else (signature.WidgetProps.Background.MaskImage.ImageType) = SBPDF.TSBPDFImageType.pitMask;
		}
		public byte[] GetBackgroundData() => signature.WidgetProps.Background.Data;
		/// <summary>
		/// Keeps BackgroundStyle consistent with the stored data, then notifies backgroundChanged
		/// listeners.
		/// </summary>
		public void SetBackgroundData(byte[] value) {
			signature.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(value);
			byte[] data = signature.WidgetProps.Background.Data;
			int length;
			if (data != null) length = data.Length; else {
				length = 0;
			}
			// Storing non-empty data while the style is pbsDefault switches it to pbsCustom.
			// pbsNoBackground is left alone, so that choice wins over new data.
			if (length > 0 && signature.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault) signature.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
			byte[] current = signature.WidgetProps.Background.Data;
			int currentLength;
			if (current != null) currentLength = current.Length; else {
				currentLength = 0;
			}
			// The reverse rule: if the stored data is empty or null while the style is pbsCustom,
			// the style falls back to pbsDefault. Clearing the image therefore resets the style
			// only when it is custom.
			if (currentLength == 0 && signature.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom) signature.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
			if (backgroundChanged != null) backgroundChanged(this);
		}
		public int GetBackgroundWidth() => signature.WidgetProps.Background.Width;
		/// <summary>
		/// Width and height are written to both the background and its mask, so the two stay the
		/// same size. The getters read only the background's value.
		/// </summary>
		public void SetBackgroundWidth(int value) {
			signature.WidgetProps.Background.Width = value;
			signature.WidgetProps.Background.MaskImage.Width = value;
		}
		public int GetBackgroundHeight() => signature.WidgetProps.Background.Height;
		public void SetBackgroundHeight(int value) {
			signature.WidgetProps.Background.Height = value;
			signature.WidgetProps.Background.MaskImage.Height = value;
		}
		/// <summary>
		/// Translates the library style to 0, 1 or 2. Any unlisted style also reports 0, the same
		/// as pbsDefault.
		/// </summary>
		public int GetBackgroundStyle() {
			switch (signature.WidgetProps.BackgroundStyle) {
				case SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault: return 0;
				case SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground: return 1;
				case SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom: return 2;
			}
			return 0;
		}
		/// <summary>
		/// Same contract as SetBackgroundImageType: 0, 1 and 2 are accepted, and other values go to
		/// aT.Ed with code 1048580.
		/// </summary>
		public void SetBackgroundStyle([ar("PDFWidgetBackgroundStyle")] int value) {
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
					aT.Ed(1048580, "Unsupported widget background style");
					break;
			}
		}
		/// <summary>
		/// Center is reported as the word "center". Any other position is reported as X and Y
		/// passed through aT.qP and joined by a single space, the form SetBackgroundPosition reads
		/// back.
		/// </summary>
		public string GetBackgroundPosition() {
			if (backgroundPosition == SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter) return "center"; else return aT.qP(backgroundPositionX) + " " + aT.qP(backgroundPositionY);
		}
		/// <summary>
		/// Parses either a centering keyword or an "X Y" pair into backgroundPosition and the two
		/// offsets.
		/// </summary>
		public void SetBackgroundPosition(string value) {
			string text = aT.qh(aT.b(value));
			// The text is first passed through aT.b and then aT.qh. If aT.a accepts the result, or
			// it matches "center" or "centre" through StringEquals, the position becomes center
			// and returns early with the offsets unchanged.
			if (aT.a(text) || SBStrUtils.__Global.StringEquals(text, "center", true) || SBStrUtils.__Global.StringEquals(text, "centre", true)) {
				backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
				return;
			}
			// Splits the text on single spaces, with StringSplit's third argument set to true; a
			// null result counts as zero parts.
			string[] parts = SBStrUtils.__Global.StringSplit(text, ' ', true);
			string[] partsCopy = parts;
			int count;
			if (parts != null) count = partsCopy.Length; else {
				count = 0;
			}
			// Any count other than two parts goes to aT.Ed with code 1048580 and "Invalid value".
			if (count != 2) aT.Ed(1048580, "Invalid value");
			// Each coordinate is parsed on its own, and a throw from aT.qk turns just that
			// coordinate into 0. For example, if "abc 20" makes aT.qk throw on "abc", X becomes 0
			// and Y becomes what aT.qk returns for "20". Either way the position becomes
			// pbpCustom.
			try {
				backgroundPositionX = aT.qk(parts[0]);
			} catch (System.Exception) {
				backgroundPositionX = 0;
			}
			try {
				backgroundPositionY = aT.qk(parts[1]);
			} catch (System.Exception) {
				backgroundPositionY = 0;
			}
			backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCustom;
		}
		/// <summary>
		/// Maps the five named anchors to 1 through 5. ppaDefault, and any other value, reports 0.
		/// </summary>
		public int GetPositionAnchor() {
			if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft) return 1; else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight) return 2; else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft) return 3; else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight) return 4; else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter) return 5; else return 0;
		}
		/// <summary>
		/// Unlike the background setters, this never rejects input: 0, negatives and anything above
		/// 5 all become ppaDefault.
		/// </summary>
		public void SetPositionAnchor(int value) {
			switch (value) {
				case 1:
					positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft;
					break;
				case 2:
					positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight;
					break;
				case 3:
					positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft;
					break;
				case 4:
					positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight;
					break;
				case 5:
					positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter;
					break;
				default:
					positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
					break;
			}
		}
		public string GetStretchX() => aT.qP(signature.WidgetProps.StretchX);
		public void SetStretchX(string value) {
			signature.WidgetProps.StretchX = aT.qk(value);
			// AutoStretchBackground is recomputed after either stretch changes and is true
			// whenever at least one stretch is 0. For example, StretchX 2 with StretchY 0 gives
			// true; setting StretchY to 3 then makes it false.
			signature.WidgetProps.AutoStretchBackground = signature.WidgetProps.StretchX == 0 || signature.WidgetProps.StretchY == 0;
		}
		public string GetStretchY() => aT.qP(signature.WidgetProps.StretchY);
		public void SetStretchY(string value) {
			signature.WidgetProps.StretchY = aT.qk(value);
			signature.WidgetProps.AutoStretchBackground = signature.WidgetProps.StretchX == 0 || signature.WidgetProps.StretchY == 0;
		}
		public int GetRotate() => signature.WidgetProps.Rotate;
		public void SetRotate(int value) => signature.WidgetProps.Rotate = value;
		public string GetSignerCaption() => signature.WidgetProps.SignerCaption;
		public void SetSignerCaption(string value) => signature.WidgetProps.SignerCaption = value;
		public string GetAlgorithmCaption() => signature.WidgetProps.AlgorithmCaption;
		public void SetAlgorithmCaption(string value) => signature.WidgetProps.AlgorithmCaption = value;
		public string GetDateCaptionFormat() => signature.WidgetProps.DateCaptionFormat;
		public void SetDateCaptionFormat(string value) => signature.WidgetProps.DateCaptionFormat = value;
		public byte[] GetCustomAppearance() => signature.WidgetProps.CustomAppearance;
		public void SetCustomAppearance(byte[] value) => signature.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(value);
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
		public string GetExtraSetting1() => extraSetting1;
		public void SetExtraSetting1(string value) => extraSetting1 = value;
		public string GetExtraSetting2() => extraSetting2;
		public void SetExtraSetting2(string value) => extraSetting2 = value;
		public bool GetLocked() => signature.WidgetProps.Locked;
		public void SetLocked(bool value) => signature.WidgetProps.Locked = value;
		public bool GetLockedContents() => signature.WidgetProps.LockedContents;
		public void SetLockedContents(bool value) => signature.WidgetProps.LockedContents = value;
		public override aw xV() => new PDFSignatureWidget();
		/// <summary>
		/// Copies another widget's settings into this one, going through the setters, so each
		/// setter's side rules also run here. Both widgets' signatures must be set, because every
		/// read goes through source's properties and every write through this one's WidgetProps.
		/// </summary>
		public override void ES(aw source) {
			PDFSignatureWidget self = this;
			if (!(source is PDFSignatureWidget)) aT.c();
			// Passes control to aT.c above when source is not a PDFSignatureWidget; the casts on
			// this and the following lines assume that check has been passed.
			self.SetInvisible((source as PDFSignatureWidget).Invisible);
			self.SetAlgorithmInfo((source as PDFSignatureWidget).AlgorithmInfo);
			self.SetHeader((source as PDFSignatureWidget).Header);
			self.SetRenderOptions((source as PDFSignatureWidget).RenderOptions);
			self.SetShowTimestamp((source as PDFSignatureWidget).ShowTimestamp);
			self.SetSignerInfo((source as PDFSignatureWidget).SignerInfo);
			self.SetTitleFontSize((source as PDFSignatureWidget).TitleFontSize);
			self.SetTimestampFontSize((source as PDFSignatureWidget).TimestampFontSize);
			self.SetSectionTitleFontSize((source as PDFSignatureWidget).SectionTitleFontSize);
			self.SetSectionTextFontSize((source as PDFSignatureWidget).SectionTextFontSize);
			self.SetBackgroundImageType((source as PDFSignatureWidget).BackgroundImageType);
			// SetBackgroundData may switch the style and always raises backgroundChanged.
			// SetBackgroundStyle runs after it, so the source's style wins over that automatic
			// switch.
			self.SetBackgroundData((source as PDFSignatureWidget).BackgroundData);
			self.SetBackgroundWidth((source as PDFSignatureWidget).BackgroundWidth);
			self.SetBackgroundHeight((source as PDFSignatureWidget).BackgroundHeight);
			self.SetBackgroundStyle((source as PDFSignatureWidget).BackgroundStyle);
			// The mask comes before InvertMask because SetBackgroundMask may force pitMask;
			// SetInvertMask then sets the source's exact inversion.
			self.SetBackgroundMask((source as PDFSignatureWidget).BackgroundMask);
			self.SetInvertMask((source as PDFSignatureWidget).InvertMask);
			// After both stretch setters run, AutoStretchBackground reflects the source's two
			// stretch values rather than a mix of old and new.
			self.SetStretchX((source as PDFSignatureWidget).StretchX);
			self.SetStretchY((source as PDFSignatureWidget).StretchY);
			self.SetRotate((source as PDFSignatureWidget).Rotate);
			self.SetSignerCaption((source as PDFSignatureWidget).SignerCaption);
			self.SetAlgorithmCaption((source as PDFSignatureWidget).AlgorithmCaption);
			self.SetDateCaptionFormat((source as PDFSignatureWidget).DateCaptionFormat);
			self.SetCustomAppearance((source as PDFSignatureWidget).CustomAppearance);
			self.SetHideDefaultText((source as PDFSignatureWidget).HideDefaultText);
			self.SetCompressWidgetData((source as PDFSignatureWidget).CompressWidgetData);
			self.SetCustomBackgroundContentStream((source as PDFSignatureWidget).CustomBackgroundContentStream);
			self.SetShowVisualStatus((source as PDFSignatureWidget).ShowVisualStatus);
			self.SetCustomVisualStatusMatrix((source as PDFSignatureWidget).CustomVisualStatusMatrix);
			self.SetIgnoreExistingAppearance((source as PDFSignatureWidget).IgnoreExistingAppearance);
			self.SetExtraSetting1((source as PDFSignatureWidget).ExtraSetting1);
			self.SetExtraSetting2((source as PDFSignatureWidget).ExtraSetting2);
			self.SetLocked((source as PDFSignatureWidget).Locked);
			self.SetLockedContents((source as PDFSignatureWidget).LockedContents);
			// The offsets are copied directly because a centered source's "center" string makes
			// SetBackgroundPosition return early, and these copies are what carry the offsets
			// across in that case.
			backgroundPositionX = (source as PDFSignatureWidget).backgroundPositionX;
			backgroundPositionY = (source as PDFSignatureWidget).backgroundPositionY;
			self.SetPositionAnchor((source as PDFSignatureWidget).GetPositionAnchor());
			// Round-trips the source's position through its string form. A custom position
			// therefore ends up as whatever aT.qP and then aT.qk produce from the source's
			// offsets.
			self.SetBackgroundPosition((source as PDFSignatureWidget).GetBackgroundPosition());
		}
		/// <summary>
		/// Resets the signature's WidgetProps only; the wrapper's anchor, position and extra
		/// settings keep their values, and nothing happens while signature is null.
		/// </summary>
		public void Reset() {
			if (signature != null) signature.WidgetProps.Reset();
		}
		/// <summary>
		/// Starts unattached, with center placement, zero offsets, the default anchor and empty
		/// extra settings.
		/// </summary>
		public PDFSignatureWidget() {
			signature = null;
			extraSetting1 = "";
			extraSetting2 = "";
			positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
			backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
			backgroundPositionX = 0;
			backgroundPositionY = 0;
		}
		public override void xC() => base.xC();
		/// <summary>
		/// These properties only call the matching Get methods and give ES a uniform way to read a
		/// source widget. All are read-only except Locked and LockedContents, whose setters call
		/// SetLocked and SetLockedContents.
		/// </summary>
		public bool Invisible {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetInvisible();
			}
		}
		public string AlgorithmInfo {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetAlgorithmInfo();
			}
		}
		public string Header {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetHeader();
			}
		}
		public bool ShowTimestamp {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetShowTimestamp();
			}
		}
		public string SignerInfo {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetSignerInfo();
			}
		}
		public string TitleFontSize {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetTitleFontSize();
			}
		}
		public string TimestampFontSize {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetTimestampFontSize();
			}
		}
		public string SectionTitleFontSize {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetSectionTitleFontSize();
			}
		}
		public string SectionTextFontSize {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetSectionTextFontSize();
			}
		}
		public int BackgroundImageType {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetBackgroundImageType();
			}
		}
		public byte[] BackgroundMask {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetBackgroundMask();
			}
		}
		public bool InvertMask {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetInvertMask();
			}
		}
		public byte[] BackgroundData {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetBackgroundData();
			}
		}
		public int BackgroundWidth {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetBackgroundWidth();
			}
		}
		public int BackgroundHeight {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetBackgroundHeight();
			}
		}
		public int BackgroundStyle {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetBackgroundStyle();
			}
		}
		public string StretchX {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetStretchX();
			}
		}
		public string StretchY {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetStretchY();
			}
		}
		public int Rotate {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetRotate();
			}
		}
		public string SignerCaption {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetSignerCaption();
			}
		}
		public string AlgorithmCaption {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetAlgorithmCaption();
			}
		}
		public string DateCaptionFormat {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetDateCaptionFormat();
			}
		}
		public byte[] CustomAppearance {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetCustomAppearance();
			}
		}
		public bool HideDefaultText {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetHideDefaultText();
			}
		}
		public bool CompressWidgetData {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetCompressWidgetData();
			}
		}
		public string CustomBackgroundContentStream {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetCustomBackgroundContentStream();
			}
		}
		public bool ShowVisualStatus {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetShowVisualStatus();
			}
		}
		public string CustomVisualStatusMatrix {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetCustomVisualStatusMatrix();
			}
		}
		public bool IgnoreExistingAppearance {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetIgnoreExistingAppearance();
			}
		}
		public string ExtraSetting1 {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetExtraSetting1();
			}
		}
		public string ExtraSetting2 {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetExtraSetting2();
			}
		}
		public int RenderOptions {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetRenderOptions();
			}
		}
		public bool Locked {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetLocked();
			}
			set {
				PDFSignatureWidget widget = this;
				widget.SetLocked(value);
			}
		}
		public bool LockedContents {
			get {
				PDFSignatureWidget widget = this;
				return widget.GetLockedContents();
			}
			set {
				PDFSignatureWidget widget = this;
				widget.SetLockedContents(value);
			}
		}
		/// <summary>
		/// Delegate.Combine appends handler to the invocation list, so handlers run in the order
		/// added, and one added twice runs twice. Combining with a null list simply yields the
		/// handler.
		/// </summary>
		public void AddBackgroundChanged(zT handler) => backgroundChanged = (zT) System.Delegate.Combine(backgroundChanged, handler);
	}
	/// <summary>
	/// List of PDFSignatureWidget elements. Elements created through xg have no signature, so one
	/// must be assigned before their accessors are used.
	/// </summary>
	public class PDFSignatureWidgetList : ac, System.Collections.IList {
		public override ac xy() => new PDFSignatureWidgetList();
		public override aw xg() => new PDFSignatureWidget();
		public PDFSignatureWidgetList() {
		}
		public override void xC() => base.xC();
		public override void Ep(ac source) {
			if (!(source is PDFSignatureWidgetList)) aT.c();
			base.Ep(source);
		}
	}
}

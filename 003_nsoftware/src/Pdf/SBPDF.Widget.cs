// SBPDF's signature widget classes and the revocation-info container, absent from the repo: written from their
// callers (the document's widget drawing in Pdf/*, the PDF engines' widget settings in Core): only the members they use.
using System;
using SBPDFCore;

namespace Pdf
{
	public delegate void TSBPDFLookupGlyphWidthEvent(object Sender, int CharCode, ref int Width);

	public delegate string TSBPDFLookupGlyphNameEvent(object Sender, int CharCode);

	public delegate byte[] TSBPDFConvertStringToAnsiEvent(object Sender, string Value);

	/// <summary>A custom text line of the widget: its text, font (standard or TrueType) and placement.</summary>
	public class TElPDFSignatureWidgetText : SBBaseClasses.TSBDisposableBase
	{
		public string Text = "";
		public string CustomData = "";
		public double X, Y, FontSizeX = 10, FontSizeY = 10;
		public string FontResourceName = "";
		public TSBPDFStandardType1Font StandardFont = TSBPDFStandardType1Font.psfUnknown;
		public SBOpenTypeFont.TElOTFFileInfo TrueTypeFont;
		protected internal SBOpenTypeFont.TElOTFSubset FFontSubset;
	}

	/// <summary>The visible widget of a signature: placement, texts, fonts, images and the field's annotation flags.</summary>
	public class TElPDFSignatureWidgetProps : SBBaseClasses.TSBDisposableBase
	{
		public TElPDFImage Background = new TElPDFImage();
		public TElPDFSignatureWidgetTextList CustomText = new TElPDFSignatureWidgetTextList();
		public TSBPDFWidgetBackgroundStyle BackgroundStyle;
		public TSBPDFWidgetBackgroundPosition BackgroundPosition;
		public TSBPDFWidgetPositionAnchor PositionAnchor;
		public TSBPDFStandardType1Font StandardFont = TSBPDFStandardType1Font.psfHelvetica;
		public SBOpenTypeFont.TElOTFFileInfo TrueTypeFont;
		public double OffsetXReal, OffsetYReal, WidthReal, HeightReal, StretchX, StretchY, BackgroundOffsetX, BackgroundOffsetY;
		public double TitleFontSize, SectionTitleFontSize, SectionTextFontSize, TimestampFontSize;
		public string CustomBackgroundContentStream = "";
		public byte[] CustomAppearance = new byte[0];
		public string CustomVisualStatusMatrix = "";
		public string SignerInfo = "", SignerCaption = "Signed by: ", AlgorithmInfo = "", AlgorithmCaption = "Algorithm: ", Header = "", DateCaptionFormat = "";
		public bool HideDefaultText, ShowVisualStatus, ShowTimestamp = true, AutoStretchBackground = true, AutoSize = true, UseLegacyVisualStyle,
			AutoPos = true, AutoFontSize, CompressWidgetData = true, AutoRotate, AutoReverseRTLText, AutoReshapeArabicSymbols, UseArabicLigature,
			AutoAdjustEncoding, UseExistingSize, ShowOnAllPages, IgnoreExistingAppearance;
		public bool Print = true, NoZoom, NoRotate, NoView, ReadOnly, Locked, LockedContents, ToggleNoView;
		public int Rotate, PagesToPlaceOnCount;
		public DateTime SigningTime;
		protected internal bool FSaveStringsInUnicodeEncoding, FIgnoreExistingAppearance;
		protected internal SBOpenTypeFont.TElOTFSubset FFontSubset;
		protected internal SBLists.ArrayList FFontList = new SBLists.ArrayList();
		protected internal SBLists.ArrayList FFontObjectList = new SBLists.ArrayList();
		protected internal SBLists.ArrayList FImageList = new SBLists.ArrayList();
		protected internal TSBPDFLookupGlyphWidthEvent FOnLookupGlyphWidth;
		protected internal TSBPDFLookupGlyphNameEvent FOnLookupGlyphName;
		protected internal TSBPDFConvertStringToAnsiEvent FOnConvertStringToAnsi;

		public int OffsetX { get { return (int)OffsetXReal; } set { OffsetXReal = value; } }
		public int OffsetY { get { return (int)OffsetYReal; } set { OffsetYReal = value; } }
		public int Width { get { return (int)WidthReal; } set { WidthReal = value; } }
		public int Height { get { return (int)HeightReal; } set { HeightReal = value; } }
		public SBLists.ArrayList Images { get { return FImageList; } }
		protected internal System.Collections.Generic.HashSet<int> FPages = new System.Collections.Generic.HashSet<int>();

		/// <summary>Whether the widget is placed on the page of that index.</summary>
		public bool this[int Page] { get { return ShowOnAllPages || FPages.Contains(Page); } set { if (value) FPages.Add(Page); else FPages.Remove(Page); } }

		/// <summary>True when the widget is placed on more than one page.</summary>
		public bool ShowOnMoreThanOnePage() { return ShowOnAllPages || FPages.Count > 1; }

		public void AddFont(TElPDFCustomFont Font) { FFontList.Add(Font); }

		public void AddFontObject(TElPDFCustomFontObject Obj) { FFontObjectList.Add(Obj); }

		/// <summary>Adds an image drawn at (X, Y) with the given size.</summary>
		public void AddImage(TElPDFImage Image, double X, double Y, double Width, double Height)
		{
			FImageList.Add(new object[] { Image, X, Y, Width, Height });
		}

		public void ClearFonts() { FFontList.Clear(); }

		public void ClearFontObjects() { FFontObjectList.Clear(); }

		public void ClearImages() { FImageList.Clear(); }

		public void Reset()
		{
			TElPDFSignatureWidgetProps d = new TElPDFSignatureWidgetProps();
			BackgroundStyle = d.BackgroundStyle; BackgroundPosition = d.BackgroundPosition; PositionAnchor = d.PositionAnchor;
			StandardFont = d.StandardFont; TrueTypeFont = null; OffsetXReal = OffsetYReal = WidthReal = HeightReal = 0;
			StretchX = StretchY = BackgroundOffsetX = BackgroundOffsetY = 0;
			TitleFontSize = SectionTitleFontSize = SectionTextFontSize = TimestampFontSize = 0;
			CustomBackgroundContentStream = ""; CustomAppearance = new byte[0]; CustomVisualStatusMatrix = "";
			SignerInfo = d.SignerInfo; SignerCaption = d.SignerCaption; AlgorithmInfo = d.AlgorithmInfo; AlgorithmCaption = d.AlgorithmCaption;
			Header = d.Header; DateCaptionFormat = d.DateCaptionFormat;
			HideDefaultText = d.HideDefaultText; ShowVisualStatus = d.ShowVisualStatus; ShowTimestamp = d.ShowTimestamp;
			AutoStretchBackground = d.AutoStretchBackground; AutoSize = d.AutoSize; UseLegacyVisualStyle = d.UseLegacyVisualStyle;
			AutoPos = d.AutoPos; AutoFontSize = d.AutoFontSize; CompressWidgetData = d.CompressWidgetData; AutoRotate = d.AutoRotate;
			AutoReverseRTLText = AutoReshapeArabicSymbols = UseArabicLigature = AutoAdjustEncoding = UseExistingSize = ShowOnAllPages = IgnoreExistingAppearance = false;
			Print = d.Print; NoZoom = NoRotate = NoView = ReadOnly = Locked = LockedContents = ToggleNoView = false;
			Rotate = PagesToPlaceOnCount = 0; SigningTime = DateTime.MinValue; FPages.Clear();
			CustomText.Clear(); ClearFonts(); ClearFontObjects(); ClearImages();
			d.Dispose();
		}

		public override void Destroy()
		{
			Background.Dispose();
			CustomText.Dispose();
			base.Destroy();
		}
	}

	/// <summary>Revocation values (certificates, CRLs, OCSP responses) kept for a signature or the document security store.</summary>
	public class TElPDFPublicKeyRevocationInfo : SBBaseClasses.TSBDisposableBase
	{
		public SBCustomCertStorage.TElMemoryCertStorage Certificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		protected internal SBLists.ArrayList FCRLs = new SBLists.ArrayList();
		protected internal SBLists.ArrayList FOCSPResponses = new SBLists.ArrayList();

		public int AddCRL() { return FCRLs.Add(new SBCRL.TElCertificateRevocationList()); }

		public SBCRL.TElCertificateRevocationList this[int Index] { get { return (SBCRL.TElCertificateRevocationList)FCRLs[Index]; } }

		public int CRLCount { get { return FCRLs.Count; } }

		public int OCSPResponseCount { get { return FOCSPResponses.Count; } }

		public byte[] get_OCSPResponses(int Index) { return (byte[])FOCSPResponses[Index]; }

		public void RemoveCRL(int Index) { FCRLs.RemoveAt(Index); }

		public int AddOCSPResponse() { return FOCSPResponses.Add(new byte[0]); }

		public void set_OCSPResponses(int Index, byte[] Value) { FOCSPResponses[Index] = Value; }

		public void Clear()
		{
			Certificates.Clear();
			FCRLs.Clear();
			FOCSPResponses.Clear();
		}
	}
}

/*
 * Wraps a PDF signature object, X, and exposes its widget appearance settings as getter and setter
 * pairs that convert between plain ints, strings and booleans and the SBPDF enums and numbers.
 * Most settings are read from and written to X.WidgetProps, so X must be assigned before any
 * accessor other than L runs. The anchor, background position, offsets and two strings live in
 * this object's own fields instead. vc copies settings from another kUL by passing each of its
 * forwarding getters to the matching setter. Setting background data runs the handlers in delegate
 * a, which BB adds to.
 */
namespace sbx220a
{
	public class kUL : xH
	{
		/// <summary>
		/// Handlers called with this instance at the end of kB, each time background data is set.
		/// </summary>
		public zR a;
		/// <summary>
		/// Signature being wrapped; null after construction.
		/// </summary>
		public SBPDF.TElPDFSignature X;
		/// <summary>
		/// fdt and v are kept on this object rather than on X, and are read and written only
		/// through TO/kj and Tv/kq.
		/// </summary>
		public  string fdt;
		public  string v;
		/// <summary>
		/// Anchor kept locally and mapped to the ints 0 to 5 by Tg and ky.
		/// </summary>
		public  SBPDF.TSBPDFWidgetPositionAnchor  fdu;
		/// <summary>
		/// pbpCenter or pbpCustom; when it is custom, U and e hold the two offsets that TA prints
		/// and km parses.
		/// </summary>
		public  SBPDF.TSBPDFWidgetBackgroundPosition  fdv;
		public  double  U;
		public  double  e;
		/// <summary>
		/// A source that is not a kUL goes to xx.Q(). Order matters: ka runs before kk, and kk
		/// always writes the mask type last, so the inverted flag wins. kB fires delegate a during
		/// the copy. U and e are assigned directly and then re-derived when km parses TA's output,
		/// so a centered source leaves the copied offsets untouched.
		/// </summary>
		public override xH of() { return new kUL(); } public override void vc(xH b) { kUL self = this; if (!(b is kUL)) sbx220a.xx.Q(); self.B((b as kUL).Tz()); self.h((b as kUL).KL()); self.y((b as kUL).KT()); self.T((b as kUL).xP()); self.W((b as kUL).KK()); self.R((b as kUL).Kx()); self.O((b as kUL).KP()); self.i((b as kUL).KB()); self.G((b as kUL).KA()); self.j((b as kUL).Kg()); self.C((b as kUL).KU()); self.kB((b as kUL).Kw()); self.kP((b as kUL).KN()); self.kf((b as kUL).Kq()); self.kh((b as kUL).Kh()); self.ka((b as kUL).KS()); self.kk((b as kUL).Ky()); self.kD((b as kUL).Km()); self.kl((b as kUL).Kf()); self.kT((b as kUL).KI()); self.kU((b as kUL).KD()); self.kW((b as kUL).Kc()); self.kR((b as kUL).Kj()); self.kO((b as kUL).KO()); self.kS((b as kUL).Kv()); self.ki((b as kUL).Kr()); self.ke((b as kUL).KE()); self.kX((b as kUL).Kz()); self.kn((b as kUL).xL()); self.kG((b as kUL).xT()); self.kj((b as kUL).xK()); self.kq((b as kUL).xx()); self.kv((b as kUL).xB()); self.kC((b as kUL).xA()); this.U = (b as kUL).U;e = (b as kUL).e;self.ky((b as kUL).Tg());self.km((b as kUL).TA()); }
		/// <summary>
		/// Does nothing while X is null.
		/// </summary>
		public void L() { if (X != null) X.WidgetProps.Reset(); }
		public bool T()  {return X.Invisible;}
		public void B(bool b)  {X.Invisible = b;}
		public  string K()  {return X.WidgetProps.AlgorithmInfo;}
		public void h(string b)  {X.WidgetProps.AlgorithmInfo = b;}
		public  string x()  {return X.WidgetProps.Header;}
		public void y(string b)  {X.WidgetProps.Header = b;}
		/// <summary>
		/// Packs six widget flags into bits 1, 2, 4, 8, 16 and 32; for example NoView plus Print
		/// gives 2|8 = 10.
		/// </summary>
		public  int B()  {int b = 0;if (X.WidgetProps.NoRotate)b = b | 1;if (X.WidgetProps.NoView)b = b | 2;if (X.WidgetProps.NoZoom)b = b | 4;if (X.WidgetProps.Print) b = b | 8;if (X.WidgetProps.ReadOnly)b = b | 16;if (X.WidgetProps.ToggleNoView)b = b | 32;return b;}
		/// <summary>
		/// Each flag is set from its own bit, so 10 sets NoView and Print and clears the other
		/// four; bits above 32 are ignored.
		/// </summary>
		public void T(int b)  {X.WidgetProps.NoRotate = (b & 1) == 1;X.WidgetProps.NoView = ((b & 2) == 2);X.WidgetProps.NoZoom = ((b & 4) == 4);X.WidgetProps.Print = ((b & 8) == 8);X.WidgetProps.ReadOnly = ((b & 16) == 16);X.WidgetProps.ToggleNoView = ((b & 32) == 32);}
		public  bool A()  {return X.WidgetProps.ShowTimestamp;}
		public void W(bool b)  {X.WidgetProps.ShowTimestamp = b;}
		public  string y()  {return X.WidgetProps.SignerInfo;}
		public void R(string b)  {X.WidgetProps.SignerInfo = b;}
		/// <summary>
		/// Font sizes are numbers on X, read as text through xx.gm and written back through xx.gH;
		/// the same pattern is used for the next three sizes.
		/// </summary>
		public  string N()  {return sbx220a.xx.gm(X.WidgetProps.TitleFontSize);}
		public void O(string b)  {X.WidgetProps.TitleFontSize = (sbx220a.xx.gH(b));}
		public  string h()  {return sbx220a.xx.gm(X.WidgetProps.TimestampFontSize);}
		public void i(string b)  {X.WidgetProps.TimestampFontSize = (sbx220a.xx.gH(b));}
		public  string j()  {return sbx220a.xx.gm(X.WidgetProps.SectionTitleFontSize);}
		public void G(string b)  {X.WidgetProps.SectionTitleFontSize = (sbx220a.xx.gH(b));}
		public  string O()  {return sbx220a.xx.gm(X.WidgetProps.SectionTextFontSize);}
		public void j(string b)  {X.WidgetProps.SectionTextFontSize = (sbx220a.xx.gH(b));}
		/// <summary>
		/// JPEG2000 reads as 0, JPEG as 1 and any other type as 2, which C writes back as
		/// pitCustom.
		/// </summary>
		public  int E()  {switch (X.WidgetProps.Background.ImageType){case SBPDF.TSBPDFImageType.pitJPEG2000:	return 0;case SBPDF.TSBPDFImageType.pitJPEG:	return 1;default:	return 2;}}
		/// <summary>
		/// Any other value is reported to xx.T with code 1048580, and no image type is assigned.
		/// </summary>
		public void C([xc("PDFWidgetImageType")] int b)  {switch(b){case 0:	X.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;break;case 1:	X.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG;break;case 2:	X.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitCustom;break;default:	sbx220a.xx.T(1048580, "Unsupported background image type");break;}}
		public  byte[]  TL()  {return X.WidgetProps.Background.MaskImage.Data;}
		/// <summary>
		/// Stores a copy of the bytes. When the given array is non-empty and the mask type is
		/// neither inverted nor indexed, the type becomes pitMask; null or empty input leaves the
		/// type unchanged.
		/// </summary>
		public void ka(byte[] b)  {X.WidgetProps.Background.MaskImage.Data = (SBBufferUtils.__Global.CloneArray((System.Byte[])(b)));byte[] maskData = b;int maskLength;if (maskData != null) maskLength = maskData.Length; else maskLength = 0;if ((maskLength > 0) && (X.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMaskInverted) && (X.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMaskIndexed))	X.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;}
		public  bool TT()  {return X.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMaskInverted;}
		/// <summary>
		/// False always writes pitMask, so an indexed mask type is replaced as well.
		/// </summary>
		public void kk(bool b)  {if (b) X.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMaskInverted;else X.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;}
		public  byte[]  TK()  {return X.WidgetProps.Background.Data;}
		/// <summary>
		/// Stores a copy and then keeps the style in step with the data: non-empty data on
		/// pbsDefault switches to pbsCustom, and empty or null data on pbsCustom switches back to
		/// pbsDefault. pbsNoBackground is never changed here.
		/// </summary>
		public void kB(byte[] b)  {X.WidgetProps.Background.Data = (SBBufferUtils.__Global.CloneArray((System.Byte[])(b)));byte[] data = X.WidgetProps.Background.Data;int dataLength;if (data != null) dataLength = data.Length; else dataLength = 0;if (dataLength > 0 && X.WidgetProps.BackgroundStyle ==	SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault)	X.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;byte[] currentData = X.WidgetProps.Background.Data;int currentLength;if (currentData != null) currentLength = currentData.Length; else currentLength = 0;if (currentLength == 0 && X.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom) X.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;if (a != null) a.Invoke(this);}
		public  int Tx()  {return X.WidgetProps.Background.Width;}
		/// <summary>
		/// Width goes to both the background and its mask so their sizes match; kf does the same
		/// for height.
		/// </summary>
		public void kP(int b)  {X.WidgetProps.Background.Width = b;X.WidgetProps.Background.MaskImage.Width = b;}
		public  int TP()  {return X.WidgetProps.Background.Height;}
		public void kf(int b)  {X.WidgetProps.Background.Height = b;X.WidgetProps.Background.MaskImage.Height = b;}
		/// <summary>
		/// Any style outside the three known ones reads as 0.
		/// </summary>
		public  int TB()  {switch (X.WidgetProps.BackgroundStyle){case SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault:	return 0;case SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground:	return 1;case SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom:	return 2;default:	return 0;}}
		public void kh([xc("PDFWidgetBackgroundStyle")] int b)  {switch(b){case 0:	X.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;break;case 1:	X.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground;break;case 2:	X.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;break;default:	sbx220a.xx.T(1048580, "Unsupported widget background style");break;}}
		/// <summary>
		/// Returns "center" for a centered background; otherwise returns both offsets formatted by
		/// xx.gm with one space between them, in the form that km parses back.
		/// </summary>
		public  string TA()  {if (fdv == SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter) return "center"; else return (sbx220a.xx.gm(U)) + " " + (sbx220a.xx.gm(e));}
		/// <summary>
		/// The input is normalized through xx.B and xx.gU. Empty text, as judged by xx.K, or
		/// "center"/"centre" in any case selects center and leaves U and e as they are. Otherwise
		/// the text must split on spaces into exactly two parts, and a count other than two goes to
		/// xx.T. A part that xx.gH fails to parse becomes 0, and the position becomes custom.
		/// </summary>
		public void km(string b)  {string value = sbx220a.xx.gU(sbx220a.xx.B(b));if ((sbx220a.xx.K(value)) || (SBStrUtils.__Global.StringEquals(value, "center", true)) || (SBStrUtils.__Global.StringEquals(value, "centre", true))){	fdv = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;return;}string[] parts = SBStrUtils.__Global.StringSplit(value, ' ', true);string[] items = parts;int count;if (items != null) count = items.Length; else count = 0;if (count != 2) sbx220a.xx.T(1048580, "Invalid value");try {	U = sbx220a.xx.gH(parts[0]);} catch (System.Exception) {	U = 0;}try {	e = sbx220a.xx.gH(parts[1]);} catch (System.Exception) {	e = 0;}fdv = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCustom;}
		/// <summary>
		/// The five named anchors read as 1 to 5; ppaDefault and any other value read as 0.
		/// </summary>
		public  int Tg()  {if (fdu == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft) return 1; else if (fdu == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight) return 2; else if (fdu == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft) return 3; else if (fdu == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight) return 4; else if (fdu == SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter) return 5; else return 0;}
		/// <summary>
		/// 0 and every value outside 1 to 5 select ppaDefault, so a value from Tg passed back in
		/// gives the same anchor.
		/// </summary>
		public void ky(int b)  {switch(b){case 1:	fdu = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft;break;case 2:	fdu = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight;break;case 3:	fdu = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft;break;case 4:	fdu = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight;break;case 5:	fdu = SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter;break;default:	fdu = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;break;}}
		public  string TU()  {return sbx220a.xx.gm(X.WidgetProps.StretchX);}
		/// <summary>
		/// Auto-stretch is recomputed from both axes whenever either one is set: StretchX 0 with
		/// StretchY 1.5 turns it on, and two non-zero values turn it off.
		/// </summary>
		public void kD(string b)  {X.WidgetProps.StretchX = sbx220a.xx.gH(b);X.WidgetProps.AutoStretchBackground = ((X.WidgetProps.StretchX == 0) || (X.WidgetProps.StretchY == 0));}
		public  string TS()  {return sbx220a.xx.gm(X.WidgetProps.StretchY);}
		/// <summary>
		/// Same rule as kD, evaluated after StretchY changes.
		/// </summary>
		public void kl(string b)  {X.WidgetProps.StretchY = sbx220a.xx.gH(b);X.WidgetProps.AutoStretchBackground = ((X.WidgetProps.StretchX == 0) || (X.WidgetProps.StretchY == 0));}
		public  int Ty()  {return X.WidgetProps.Rotate;}
		public void kT(int b)  {X.WidgetProps.Rotate = b;}
		public  string Tw()  {return X.WidgetProps.SignerCaption;}
		public void kU(string b)  {X.WidgetProps.SignerCaption = b;}
		public  string TN()  {return X.WidgetProps.AlgorithmCaption;}
		public void kW(string b)  {X.WidgetProps.AlgorithmCaption = b;}
		public  string Tq()  {return X.WidgetProps.DateCaptionFormat;}
		public void kR(string b)  {X.WidgetProps.DateCaptionFormat = b;}
		public  byte[]  Th()  {return X.WidgetProps.CustomAppearance;}
		/// <summary>
		/// Stores a copy of the caller's array.
		/// </summary>
		public void kO(byte[] b)  {X.WidgetProps.CustomAppearance = (SBBufferUtils.__Global.CloneArray((System.Byte[])(b)));}
		public  bool Tm()  {return X.WidgetProps.HideDefaultText;}
		public void kS(bool b)  {X.WidgetProps.HideDefaultText = b;}
		public  bool Tf()  {return X.WidgetProps.CompressWidgetData;}
		public void ki(bool b)  {X.WidgetProps.CompressWidgetData = b;}
		public  string TI()  {return X.WidgetProps.CustomBackgroundContentStream;}
		public void ke(string b)  {X.WidgetProps.CustomBackgroundContentStream = b;}
		public  bool TD()  {return X.WidgetProps.ShowVisualStatus;}
		public void kX(bool b)  {X.WidgetProps.ShowVisualStatus = b;}
		public  string Tc()  {return X.WidgetProps.CustomVisualStatusMatrix;}
		public void kn(string b)  {X.WidgetProps.CustomVisualStatusMatrix = b;}
		public  bool Tj()  {return X.WidgetProps.IgnoreExistingAppearance;}
		public void kG(bool b)  {X.WidgetProps.IgnoreExistingAppearance = b;}
		public  string TO()  {return fdt;}
		/// <summary>
		/// Only changes the local field; X is not touched.
		/// </summary>
		public void kj(string b)  {fdt = b;}
		public  string Tv()  {return v;}
		public void kq(string b)  {v = b;}
		public  bool Tr()  {return X.WidgetProps.Locked;}
		public void kv(bool b)  {X.WidgetProps.Locked = b;}
		public  bool TE()  {return X.WidgetProps.LockedContents;}
		public void kC(bool b)  {X.WidgetProps.LockedContents = b;}
		/// <summary>
		/// X starts out null, so the caller must assign it before using the WidgetProps accessors.
		/// Position defaults to center with zero offsets, and the anchor to ppaDefault.
		/// </summary>
		public kUL() { X = null;
      fdt = "";
      v = "";
      fdu = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
      fdv = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
      U = ((double)(0));
      e = ((double)(0)); }
		/// <summary>
		/// Adds nothing to the base behavior.
		/// </summary>
		public override void oI() { base.oI(); }
		/// <summary>
		/// This and the following parameterless methods forward to the getters above; vc reads the
		/// source through them.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public  bool Tz() { kUL self = this; return
      self.T(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string KL() { kUL self = this; return
      self.K(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string KT() { kUL self = this; return
      self.x(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool KK() { kUL self = this; return
      self.A(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string Kx() { kUL self = this; return
      self.y(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string KP() { kUL self = this; return
      self.N(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string KB() { kUL self = this; return
      self.h(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string KA() { kUL self = this; return
      self.j(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string Kg() { kUL self = this; return
      self.O(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  int KU() { kUL self = this; return
      self.E(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  byte[]  KS() { kUL self = this; return
      self.TL(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool Ky() { kUL self = this; return
      self.TT(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  byte[]  Kw() { kUL self = this; return
      self.TK(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  int KN() { kUL self = this; return
      self.Tx(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  int Kq() { kUL self = this; return
      self.TP(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  int Kh() { kUL self = this; return
      self.TB(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string Km() { kUL self = this; return
      self.TU(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string Kf() { kUL self = this; return
      self.TS(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  int KI() { kUL self = this; return
      self.Ty(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string KD() { kUL self = this; return
      self.Tw(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string Kc() { kUL self = this; return
      self.TN(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string Kj() { kUL self = this; return
      self.Tq(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  byte[]  KO() { kUL self = this; return
      self.Th(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool Kv() { kUL self = this; return
      self.Tm(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool Kr() { kUL self = this; return
      self.Tf(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string KE() { kUL self = this; return
      self.TI(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool Kz() { kUL self = this; return
      self.TD(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string xL() { kUL self = this; return
      self.Tc(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool xT() { kUL self = this; return
      self.Tj(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string xK() { kUL self = this; return
      self.TO(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  string xx() { kUL self = this; return
      self.Tv(); }
		/// <summary>
		/// Forwards to kq, the setter for v.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void kz(string b) { kUL self = this; self.kq(
      b); }
		/// <summary>
		/// Returns the packed flag bits from B.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public  int xP() { kUL self = this; return
      self.B(); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool xB() { kUL self = this; return
      self.Tr(); }
		/// <summary>
		/// Forwards to kv, which sets Locked.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Ba(bool b) { kUL self = this; self.kv(
      b); }
		[System.Runtime.CompilerServices.SpecialName]
		public  bool xA() { kUL self = this; return
      self.TE(); }
		/// <summary>
		/// Forwards to kC, which sets LockedContents.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Bk(bool b) { kUL self = this; self.kC(
      b); }
		/// <summary>
		/// Appends b to delegate a. Adding the same handler twice makes kB call it twice.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void BB(zR b)  {a = (System.Delegate.Combine(a, b)) as zR;}
	}
}

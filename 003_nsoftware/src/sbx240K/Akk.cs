/*
 * Wraps the visual widget settings of a PDF signature behind integer, string, bool and byte-array
 * accessors. Most getters and setters read and write t.WidgetProps directly, so t must be assigned
 * before they are used. The anchor, the background position and the two strings k and ffv live in
 * this object's own fields instead. Several setters keep related widget properties consistent:
 * background style follows background data, mask size follows background size, and auto-stretch
 * follows the two stretch factors. Ad copies another instance by reading each value through
 * forwarding getters and replaying it through the setters in an order that lets those side effects
 * settle. C is raised when background data changes.
 */
using System;
using System.Runtime.CompilerServices;
namespace sbx240k
{
	/// <summary>
	/// Derives from fh and overrides BU, Ad and BV, so instances can be created and copied through
	/// the base type's members.
	/// </summary>
	public class Akk : fh
	{
		/// <summary>
		/// Signature whose WidgetProps most members use. It starts null and is not assigned in this
		/// class, so it must be set from outside before any accessor other than vX, vW/QX, vI/QR,
		/// vS/QQ and vU/QB runs.
		/// </summary>
		public SBPDF.TElPDFSignature t = null;
		/// <summary>
		/// Handler list raised with this instance after W stores background data. QW appends to it,
		/// and it is null while nothing is attached.
		/// </summary>
		public Ih C;
		public string k = "";
		public string ffv = "";
		/// <summary>
		/// Anchor read and written only by vU and QB. The value stays in this object and is not
		/// written to t here.
		/// </summary>
		public SBPDF.TSBPDFWidgetPositionAnchor n = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
		/// <summary>
		/// Background placement mode. pbpCenter makes vS report "center" and ignore r and ffw,
		/// while QQ switches it to pbpCustom once it has handled a coordinate pair.
		/// </summary>
		public SBPDF.TSBPDFWidgetBackgroundPosition m = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
		/// <summary>
		/// Custom background coordinates, meaningful only while m is pbpCustom. r comes from the
		/// first token QQ parses and ffw from the second.
		/// </summary>
		public double r = 0;
		public double ffw = 0;
		public bool v()
		{
			return t.Invisible;
		}

		public void i(bool h)
		{
			t.Invisible = h;
		}

		public string L()
		{
			return t.WidgetProps.AlgorithmInfo;
		}

		public void D(string h)
		{
			t.WidgetProps.AlgorithmInfo = h;
		}

		public string b()
		{
			return t.WidgetProps.Header;
		}

		public void e(string h)
		{
			t.WidgetProps.Header = h;
		}

		/// <summary>
		/// Packs six widget flags into bits: NoRotate 1, NoView 2, NoZoom 4, Print 8, ReadOnly
		/// 0x10, ToggleNoView 0x20. For example, NoView and Print set gives 2 + 8 = 10.
		/// </summary>
		public int g()
		{
			int flags;
			flags = 0;
			if (t.WidgetProps.NoRotate)
				flags += 1;
			if (t.WidgetProps.NoView)
				flags += 2;
			if (t.WidgetProps.NoZoom)
				flags += 4;
			if (t.WidgetProps.Print)
				flags += 8;
			if (t.WidgetProps.ReadOnly)
				flags += 0x10;
			if (t.WidgetProps.ToggleNoView)
				flags += 0x20;
			return flags;
		}

		/// <summary>
		/// Reverses g: each flag becomes true only when its bit is set, and bits above 0x20 are
		/// ignored. So 0x51 gives NoRotate and ReadOnly and clears the other four.
		/// </summary>
		public void c(int h)
		{
			t.WidgetProps.NoRotate = (h & 1) == 1;
			t.WidgetProps.NoView = (h & 2) == 2;
			t.WidgetProps.NoZoom = (h & 4) == 4;
			t.WidgetProps.Print = (h & 8) == 8;
			t.WidgetProps.ReadOnly = (h & 0x10) == 0x10;
			t.WidgetProps.ToggleNoView = (h & 0x20) == 0x20;
		}

		public bool R()
		{
			return t.WidgetProps.ShowTimestamp;
		}

		public void P(bool h)
		{
			t.WidgetProps.ShowTimestamp = h;
		}

		public string P()
		{
			return t.WidgetProps.SignerInfo;
		}

		public void s(string h)
		{
			t.WidgetProps.SignerInfo = h;
		}

		/// <summary>
		/// The four font-size members pass the stored size through fo.HK when read and the incoming
		/// string through fo.HD when written.
		/// </summary>
		public string N()
		{
			return fo.HK(t.WidgetProps.TitleFontSize);
		}

		public void L(string h)
		{
			t.WidgetProps.TitleFontSize = fo.HD(h);
		}

		public string c()
		{
			return fo.HK(t.WidgetProps.TimestampFontSize);
		}

		public void a(string h)
		{
			t.WidgetProps.TimestampFontSize = fo.HD(h);
		}

		public string H()
		{
			return fo.HK(t.WidgetProps.SectionTitleFontSize);
		}

		public void u(string h)
		{
			t.WidgetProps.SectionTitleFontSize = fo.HD(h);
		}

		public string W()
		{
			return fo.HK(t.WidgetProps.SectionTextFontSize);
		}

		public void O(string h)
		{
			t.WidgetProps.SectionTextFontSize = fo.HD(h);
		}

		/// <summary>
		/// Maps the background image type to 0 for JPEG 2000, 1 for JPEG and 2 for anything else. A
		/// type other than those two therefore reads back as 2, and R(2) would turn it into
		/// pitCustom.
		/// </summary>
		public int F()
		{
			switch (t.WidgetProps.Background.ImageType)
			{
				case SBPDF.TSBPDFImageType.pitJPEG2000:
					return 0;
				case SBPDF.TSBPDFImageType.pitJPEG:
					return 1;
				default:
					return 2;
			}
		}

		/// <summary>
		/// Inverse of F. An integer outside 0 to 2 leaves ImageType unchanged and goes to fo.m
		/// instead.
		/// </summary>
		public void R([fU("PDFWidgetImageType")]int h)
		{
			switch (h)
			{
				case 0:
					t.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
					
					break;
				case 1:
					t.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
					
					break;
				case 2:
					t.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitCustom;
					
					break;
				default:
					fo.m(0x00100004,"Unsupported background image type");
					break;
			}
		}

		public byte[] y()
		{
			return t.WidgetProps.Background.MaskImage.Data;
		}

		/// <summary>
		/// Stores a copy of the mask bytes. When they are non-empty and the mask type is neither
		/// pitMask nor pitMaskInverted, the type is forced to pitMask, which keeps an already
		/// chosen inverted setting intact.
		/// </summary>
		public void F(byte[] h)
		{
			t.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(h);
			if (h != null && h.Length > 0 && t.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMaskInverted && t.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMask)
				t.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
		}

		public bool J()
		{
			return t.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMaskInverted;
		}

		/// <summary>
		/// Sets the mask type outright, so false selects pitMask even if the type was something
		/// else. Ad calls this after F so the copied inversion wins.
		/// </summary>
		public void g(bool h)
		{
			if (h)
				t.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMaskInverted;
			else
				t.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
		}

		public byte[] q()
		{
			return t.WidgetProps.Background.Data;
		}

		/// <summary>
		/// Stores a copy of the background bytes and keeps BackgroundStyle in step. Non-empty data
		/// turns pbsDefault into pbsCustom, empty or null data turns pbsCustom back into
		/// pbsDefault, and pbsNoBackground is not changed here.
		/// </summary>
		public void W(byte[] h)
		{
			t.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(h);
			if (t.WidgetProps.Background.Data != null && t.WidgetProps.Background.Data.Length > 0 && t.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault)
				t.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
			if ((t.WidgetProps.Background.Data == null || t.WidgetProps.Background.Data.Length == 0) && t.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom)
				t.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
			// Listeners run only after the style adjustment, so they see the final data and style
			// together.
			if (C != null)
				C(this);
		}

		public int Z()
		{
			return t.WidgetProps.Background.Width;
		}

		/// <summary>
		/// The width and height setters also size the mask image, keeping it the same dimensions as
		/// the background.
		/// </summary>
		public void T(int h)
		{
			t.WidgetProps.Background.Width = h;
			t.WidgetProps.Background.MaskImage.Width = h;
		}

		public int vk()
		{
			return t.WidgetProps.Background.Height;
		}

		public void Z(int h)
		{
			t.WidgetProps.Background.Height = h;
			t.WidgetProps.Background.MaskImage.Height = h;
		}

		/// <summary>
		/// Maps background style to 0, 1 or 2. Any other style value reads as 0, the same as
		/// pbsDefault.
		/// </summary>
		public int vv()
		{
			switch (t.WidgetProps.BackgroundStyle)
			{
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

		public void Qi([fU("PDFWidgetBackgroundStyle")]int h)
		{
			switch (h)
			{
				case 0:
					t.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
					
					break;
				case 1:
					t.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground;
					
					break;
				case 2:
					t.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
					
					break;
				default:
					fo.m(0x00100004,"Unsupported widget background style");
					break;
			}
		}

		/// <summary>
		/// Returns "center" in center mode. Otherwise it returns the two coordinates joined by one
		/// space, which is the form QQ splits back apart.
		/// </summary>
		public string vS()
		{
			if (m == SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter)
				return "center";
			else
				return fo.HK(r) + " " + fo.HK(ffw);
		}

		public void QQ(string h)
		{
			// An input for which fo.H holds, or the word center or centre in any letter case,
			// selects centered placement and leaves r and ffw unchanged.
			h = fo.HJ(fo.g(h));
			if (fo.H(h) || h.Equals("center", StringComparison.OrdinalIgnoreCase) || h.Equals("centre", StringComparison.OrdinalIgnoreCase))
			{
				m = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
				return;
			}

			// Splitting on spaces with empty entries removed lets runs of spaces separate the
			// coordinates, so "10   20" yields the two tokens "10" and "20".
			string[] res = h.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			if (res == null || res.Length != 2)
				fo.m(0x00100004,"Invalid value");
			// Each coordinate is converted on its own, and a token whose conversion throws becomes
			// 0. If only the second token fails, r keeps its converted value, ffw becomes 0 and
			// the mode still becomes pbpCustom.
			try
			{
				r = fo.HD(res[0]);
			}
			catch(Exception)
			{
				r = 0;
			}
			
			try
			{
				ffw = fo.HD(res[1]);
			}
			catch(Exception)
			{
				ffw = 0;
			}
			
			m = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCustom;
		}

		/// <summary>
		/// Maps the anchor to 1 bottom-left, 2 bottom-right, 3 top-left, 4 top-right and 5 center;
		/// ppaDefault or any other value maps to 0.
		/// </summary>
		public int vU()
		{
			if (n == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft)
				return 1;
			if (n == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight)
				return 2;
			if (n == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft)
				return 3;
			if (n == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight)
				return 4;
			if (n == SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter)
				return 5;
			return 0;
		}

		/// <summary>
		/// Inverse of vU. Both 0 and every integer outside 1 to 5 select ppaDefault without raising
		/// an error.
		/// </summary>
		public void QB(int h)
		{
			switch (h)
			{
				case 1:
					n = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft;
					
					break;
				case 2:
					n = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight;
					
					break;
				case 3:
					n = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft;
					
					break;
				case 4:
					n = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight;
					
					break;
				case 5:
					n = SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter;
					
					break;
				default:
					n = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
					
					break;
			}
		}

		public string vM()
		{
			return fo.HK(t.WidgetProps.StretchX);
		}

		/// <summary>
		/// Both stretch setters recompute AutoStretchBackground as true whenever either factor is
		/// 0. For example, StretchX 1.5 with StretchY 0 keeps auto-stretch on until both factors
		/// are non-zero.
		/// </summary>
		public void QD(string h)
		{
			t.WidgetProps.StretchX = fo.HD(h);
			t.WidgetProps.AutoStretchBackground = (t.WidgetProps.StretchX == 0) || (t.WidgetProps.StretchY == 0);
		}

		public string vL()
		{
			return fo.HK(t.WidgetProps.StretchY);
		}

		public void QY(string h)
		{
			t.WidgetProps.StretchY = fo.HD(h);
			t.WidgetProps.AutoStretchBackground = (t.WidgetProps.StretchX == 0) || (t.WidgetProps.StretchY == 0);
		}

		public int vb()
		{
			return t.WidgetProps.Rotate;
		}

		public void Qe(int h)
		{
			t.WidgetProps.Rotate = h;
		}

		public string vo()
		{
			return t.WidgetProps.SignerCaption;
		}

		public void Qc(string h)
		{
			t.WidgetProps.SignerCaption = h;
		}

		public string vg()
		{
			return t.WidgetProps.AlgorithmCaption;
		}

		public void QP(string h)
		{
			t.WidgetProps.AlgorithmCaption = h;
		}

		public string vE()
		{
			return t.WidgetProps.DateCaptionFormat;
		}

		public void Qs(string h)
		{
			t.WidgetProps.DateCaptionFormat = h;
		}

		public byte[] vR()
		{
			return t.WidgetProps.CustomAppearance;
		}

		public void QL(byte[] h)
		{
			t.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(h);
		}

		public bool vP()
		{
			return t.WidgetProps.HideDefaultText;
		}

		public void Qa(bool h)
		{
			t.WidgetProps.HideDefaultText = h;
		}

		public bool vt()
		{
			return t.WidgetProps.CompressWidgetData;
		}

		public void Qu(bool h)
		{
			t.WidgetProps.CompressWidgetData = h;
		}

		public string vN()
		{
			return t.WidgetProps.CustomBackgroundContentStream;
		}

		public void QV(string h)
		{
			t.WidgetProps.CustomBackgroundContentStream = h;
		}

		public bool vd()
		{
			return t.WidgetProps.ShowVisualStatus;
		}

		public void QO(bool h)
		{
			t.WidgetProps.ShowVisualStatus = h;
		}

		public string vc()
		{
			return t.WidgetProps.CustomVisualStatusMatrix;
		}

		public void QM(string h)
		{
			t.WidgetProps.CustomVisualStatusMatrix = h;
		}

		public bool vH()
		{
			return t.WidgetProps.IgnoreExistingAppearance;
		}

		public void Qk(bool h)
		{
			t.WidgetProps.IgnoreExistingAppearance = h;
		}

		/// <summary>
		/// k and ffv are held in this object only; their getters and setters touch nothing on t.
		/// </summary>
		public string vW()
		{
			return k;
		}

		public void QX(string h)
		{
			k = h;
		}

		public string vI()
		{
			return ffv;
		}

		public void QR(string h)
		{
			ffv = h;
		}

		public bool vA()
		{
			return t.WidgetProps.Locked;
		}

		public void Qn(bool h)
		{
			t.WidgetProps.Locked = h;
		}

		public bool vF()
		{
			return t.WidgetProps.LockedContents;
		}

		public void QF(bool h)
		{
			t.WidgetProps.LockedContents = h;
		}

		/// <summary>
		/// Creates an empty instance for the base type's copy path; its t is still null.
		/// </summary>
		public override fh BU()
		{
			return new sbx240k.Akk();
		}

		/// <summary>
		/// Copies every setting from another Akk by reading through the forwarding getters and
		/// writing through the setters. The setters' side effects therefore apply on this instance,
		/// and t must be set on both objects.
		/// </summary>
		public override void Ad(fh h)
		{
			sbx240k.Akk self = this;
			if (!(h is sbx240k.Akk))
				fo.x();
			self.i((h as sbx240k.Akk).vy());
			self.D((h as sbx240k.Akk).vJ());
			self.e((h as sbx240k.Akk).vq());
			self.c((h as sbx240k.Akk).Uv());
			self.P((h as sbx240k.Akk).vZ());
			self.s((h as sbx240k.Akk).Sk());
			self.L((h as sbx240k.Akk).Sv());
			self.a((h as sbx240k.Akk).SS());
			self.u((h as sbx240k.Akk).SU());
			self.O((h as sbx240k.Akk).SM());
			self.R((h as sbx240k.Akk).SL());
			// Background data is written before width, height and style. W may switch the style
			// between pbsDefault and pbsCustom, and the later Qi call then overwrites it with the
			// source's exact style. This call also raises C.
			self.W((h as sbx240k.Akk).Sg());
			self.T((h as sbx240k.Akk).SE());
			self.Z((h as sbx240k.Akk).SR());
			self.Qi((h as sbx240k.Akk).SP());
			// Mask data comes before the inversion flag because F can force pitMask; g then
			// restores the source's inverted or normal setting.
			self.F((h as sbx240k.Akk).Sb());
			self.g((h as sbx240k.Akk).So());
			// After both stretch setters run, AutoStretchBackground reflects the pair of copied
			// factors.
			self.QD((h as sbx240k.Akk).St());
			self.QY((h as sbx240k.Akk).SN());
			self.Qe((h as sbx240k.Akk).Sd());
			self.Qc((h as sbx240k.Akk).Sc());
			self.QP((h as sbx240k.Akk).SH());
			self.Qs((h as sbx240k.Akk).SW());
			self.QL((h as sbx240k.Akk).SI());
			self.Qa((h as sbx240k.Akk).SA());
			self.Qu((h as sbx240k.Akk).SF());
			self.QV((h as sbx240k.Akk).SX());
			self.QO((h as sbx240k.Akk).Sy());
			self.QM((h as sbx240k.Akk).SJ());
			self.Qk((h as sbx240k.Akk).Sq());
			self.QX((h as sbx240k.Akk).SZ());
			self.QR((h as sbx240k.Akk).Uk());
			self.Qn((h as sbx240k.Akk).US());
			self.QF((h as sbx240k.Akk).UU());
			// r and ffw are copied directly, then QQ receives the source's vS text. "center"
			// restores center mode, while a coordinate pair goes through QQ's parsing again and
			// sets pbpCustom.
			this.r = (h as sbx240k.Akk).r;
			this.ffw = (h as sbx240k.Akk).ffw;
			self.QB((h as sbx240k.Akk).vU());
			self.QQ((h as sbx240k.Akk).vS());
		}

		/// <summary>
		/// Resets the widget properties on t and does nothing while t is null. The local anchor,
		/// position, k and ffv fields are left as they are.
		/// </summary>
		public void vX()
		{
			if (this.t != null)
				this.t.WidgetProps.Reset();
		}

		public Akk()
		{
		}

		public override void BV()
		{
			base.BV();
		}

		/// <summary>
		/// This and the following parameterless members forward to the getters above; Ad reads the
		/// source through them.
		/// </summary>
		public bool vy()
		{
			sbx240k.Akk self = this;
			return self.v();
		}

		public string vJ()
		{
			sbx240k.Akk self = this;
			return self.L();
		}

		public string vq()
		{
			sbx240k.Akk self = this;
			return self.b();
		}

		public bool vZ()
		{
			sbx240k.Akk self = this;
			return self.R();
		}

		public string Sk()
		{
			sbx240k.Akk self = this;
			return self.P();
		}

		public string Sv()
		{
			sbx240k.Akk self = this;
			return self.N();
		}

		public string SS()
		{
			sbx240k.Akk self = this;
			return self.c();
		}

		public string SU()
		{
			sbx240k.Akk self = this;
			return self.H();
		}

		public string SM()
		{
			sbx240k.Akk self = this;
			return self.W();
		}

		public int SL()
		{
			sbx240k.Akk self = this;
			return self.F();
		}

		public byte[] Sb()
		{
			sbx240k.Akk self = this;
			return self.y();
		}

		public bool So()
		{
			sbx240k.Akk self = this;
			return self.J();
		}

		public byte[] Sg()
		{
			sbx240k.Akk self = this;
			return self.q();
		}

		public int SE()
		{
			sbx240k.Akk self = this;
			return self.Z();
		}

		public int SR()
		{
			sbx240k.Akk self = this;
			return self.vk();
		}

		public int SP()
		{
			sbx240k.Akk self = this;
			return self.vv();
		}

		public string St()
		{
			sbx240k.Akk self = this;
			return self.vM();
		}

		public string SN()
		{
			sbx240k.Akk self = this;
			return self.vL();
		}

		public int Sd()
		{
			sbx240k.Akk self = this;
			return self.vb();
		}

		public string Sc()
		{
			sbx240k.Akk self = this;
			return self.vo();
		}

		public string SH()
		{
			sbx240k.Akk self = this;
			return self.vg();
		}

		public string SW()
		{
			sbx240k.Akk self = this;
			return self.vE();
		}

		public byte[] SI()
		{
			sbx240k.Akk self = this;
			return self.vR();
		}

		public bool SA()
		{
			sbx240k.Akk self = this;
			return self.vP();
		}

		public bool SF()
		{
			sbx240k.Akk self = this;
			return self.vt();
		}

		public string SX()
		{
			sbx240k.Akk self = this;
			return self.vN();
		}

		public bool Sy()
		{
			sbx240k.Akk self = this;
			return self.vd();
		}

		public string SJ()
		{
			sbx240k.Akk self = this;
			return self.vc();
		}

		public bool Sq()
		{
			sbx240k.Akk self = this;
			return self.vH();
		}

		public string SZ()
		{
			sbx240k.Akk self = this;
			return self.vW();
		}

		public string Uk()
		{
			sbx240k.Akk self = this;
			return self.vI();
		}

		public int Uv()
		{
			sbx240k.Akk self = this;
			return self.g();
		}

		public bool US()
		{
			sbx240k.Akk self = this;
			return self.vA();
		}

		/// <summary>
		/// Qj and Qg are alternate setters for Locked and LockedContents.
		/// </summary>
		public void Qj(bool h)
		{
			sbx240k.Akk self = this;
			self.Qn(h);
		}

		public bool UU()
		{
			sbx240k.Akk self = this;
			return self.vF();
		}

		public void Qg(bool h)
		{
			sbx240k.Akk self = this;
			self.QF(h);
		}

		/// <summary>
		/// Adds a handler to C with Delegate.Combine, so earlier handlers stay attached and all of
		/// them run in the order they were added.
		/// </summary>
		public void QW(Ih h)
		{
			C = ((Ih)Delegate.Combine(C, h));
		}
	}
}

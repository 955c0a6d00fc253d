/*
 * Holds a TElPDFSignature in f, plus extra state, so that its signing and widget settings can be
 * read and written through paired accessor methods. N pulls settings from an existing signature
 * into this object and derives the signature level, page list text, coverage value and signature
 * contents text on the way. x pushes them back onto a target signature. It resolves negative
 * offsets against the document's first page and turns the page text into per-page placement flags.
 * tG copies another instance through the same getter and setter pairs, then assigns the remaining
 * fields directly. Setting background data through pg invokes the t delegate, and callers add
 * handlers to it through fp.
 */
using System;
using System.Runtime.CompilerServices;

using SBPDF;
using SBPDFSecurity;
using SBPAdES;
using SBX509;
using SBUtils;
using SBStrUtils;

namespace sbx200N
{

#pragma warning disable 1591

/// <summary>
/// Accessors either forward to f and its WidgetProps or read and write the fields below. N and x
/// are the only members that take a separate TElPDFSignature and translate between it and this
/// object.
/// </summary>
[ff("PDFSignature", 2049, "")]
public class vBW : Dy {

	/// <summary>
	/// Multicast delegate invoked with this instance after pg stores new background data. fp adds
	/// handlers to it, and it stays null until fp is first called.
	/// </summary>
	public fy t;
	/// <summary>
	/// Signature object built in the constructor. Most getters and setters forward to it or to its
	/// WidgetProps, and el_ hands out this same reference.
	/// </summary>
	public SBPDF.TElPDFSignature f;
	public string n;
	/// <summary>
	/// Signature level number. N derives it from the PAdES type of the source's security handler,
	/// and M sets it directly without range checks.
	/// </summary>
	public int H;
	/// <summary>
	/// Set by N when the source SignatureType equals 2. x writes 2 back only when this is true;
	/// otherwise it leaves the target's type as it was.
	/// </summary>
	public bool dte;
	public byte[] dtf;
	public string dtg;
	/// <summary>
	/// Bytes behind YY and xx, which convert them through Di helpers. A failing conversion in xx
	/// leaves Di.w() here.
	/// </summary>
	public byte[] C;
	/// <summary>
	/// Coverage value taken by N, or -1 when reading the source CoverageEndsAt throws. tG copies it
	/// and YS reads it.
	/// </summary>
	public int dth;
	public string dti;
	public DateTime k;
	public bool dtj;
	public string dtk;
	/// <summary>
	/// Text form of the public-key handler's SignatureContents, captured in N. It is empty when the
	/// source uses any other handler type.
	/// </summary>
	public string Q;
	public int dtl;
	public TSBCertificateValidity dtm;
	public int F;
	public string dtn;
	public int dto;
	public bool dtp;
	/// <summary>
	/// Page index copied from the source Page in N and written back to the target Page in x.
	/// </summary>
	public int dtq;
	/// <summary>
	/// When true, x sets ShowOnAllPages and never reads the page text in dts.
	/// </summary>
	public bool dtr;
	/// <summary>
	/// Page selection text. N writes zero-based indexes separated by commas. x also accepts "all"
	/// and the words "first" and "last".
	/// </summary>
	public string dts;
	/// <summary>
	/// Font name. N resets it to empty, and x adds a TElPDFSimpleFont with this BaseFont only when
	/// Di.N(R) returns false.
	/// </summary>
	public string R;
		
		
	/// <summary>
	/// Copies the given signature's settings into f, and into fields that f does not carry. It then
	/// derives dts, Q and H from the source's page flags and security handler. Byte arrays are
	/// passed through CloneArray instead of being assigned directly.
	/// </summary>
	public void N(TElPDFSignature a){
		f.AuthorName = a.AuthorName;
		f.Invisible = a.Invisible;
        f.Location = a.Location;
        f.Reason = a.Reason;
        f.SignatureName = a.SignatureName;
        f.FullSignatureName = a.FullSignatureName;
        f.ContactInfo = a.ContactInfo;
        f.AllowedChanges = a.AllowedChanges;
        f.EmptyField = a.EmptyField;
        f.CustomData = (byte[])(SBUtils.__Global.CloneArray(a.CustomData));
        f.SigningTime = a.SigningTime;
        // If reading or converting CoverageEndsAt throws, dth becomes -1, so the rest of the copy
        // still runs.
        try {
            dth = (int)a.CoverageEndsAt;
        }
        catch (Exception) {
            dth = -1;
        }
        dte = a.SignatureType == 2;
        f.WidgetProps.AlgorithmInfo = a.WidgetProps.AlgorithmInfo;
        f.WidgetProps.AutoText = a.WidgetProps.AutoText;
        f.WidgetProps.AutoFontSize = a.WidgetProps.AutoFontSize;
        f.WidgetProps.AutoSize = a.WidgetProps.AutoSize;
        f.WidgetProps.AutoPos = a.WidgetProps.AutoPos;
        f.WidgetProps.AutoStretchBackground = a.WidgetProps.AutoStretchBackground;
        f.WidgetProps.Header = a.WidgetProps.Header;
        f.WidgetProps.Height = a.WidgetProps.Height;
        f.WidgetProps.Width = a.WidgetProps.Width;
        f.WidgetProps.Locked = a.WidgetProps.Locked;
        f.WidgetProps.LockedContents = a.WidgetProps.LockedContents;
        f.WidgetProps.NoRotate = a.WidgetProps.NoRotate;
        f.WidgetProps.NoView = a.WidgetProps.NoView;
        f.WidgetProps.NoZoom = a.WidgetProps.NoZoom;
        f.WidgetProps.Print = a.WidgetProps.Print;
        f.WidgetProps.ReadOnly = a.WidgetProps.ReadOnly;
        f.WidgetProps.ToggleNoView = a.WidgetProps.ToggleNoView;
        f.WidgetProps.ShowTimestamp = a.WidgetProps.ShowTimestamp;
        f.WidgetProps.SignerInfo = a.WidgetProps.SignerInfo;
        f.WidgetProps.OffsetX = a.WidgetProps.OffsetX;
        f.WidgetProps.OffsetY = a.WidgetProps.OffsetY;
        f.WidgetProps.TitleFontSize = a.WidgetProps.TitleFontSize;
        f.WidgetProps.TimestampFontSize = a.WidgetProps.TimestampFontSize;
        f.WidgetProps.SectionTitleFontSize = a.WidgetProps.SectionTitleFontSize;
        f.WidgetProps.SectionTextFontSize = a.WidgetProps.SectionTextFontSize;
        f.WidgetProps.Background.ImageType = a.WidgetProps.Background.ImageType;
        f.WidgetProps.Background.Data = (byte[])(SBUtils.__Global.CloneArray(a.WidgetProps.Background.Data));
        f.WidgetProps.Background.Width = a.WidgetProps.Background.Width;
        f.WidgetProps.Background.Height = a.WidgetProps.Background.Height;
        f.WidgetProps.BackgroundStyle = a.WidgetProps.BackgroundStyle;
        f.WidgetProps.StretchX = a.WidgetProps.StretchX;
        f.WidgetProps.StretchY = a.WidgetProps.StretchY;
        f.WidgetProps.Rotate = a.WidgetProps.Rotate;
        f.WidgetProps.SignerCaption = a.WidgetProps.SignerCaption;
        f.WidgetProps.AlgorithmCaption = a.WidgetProps.AlgorithmCaption;
        f.WidgetProps.DateCaptionFormat = a.WidgetProps.DateCaptionFormat;
        f.WidgetProps.CustomAppearance = (byte[])(SBUtils.__Global.CloneArray(a.WidgetProps.CustomAppearance));
        f.WidgetProps.HideDefaultText = a.WidgetProps.HideDefaultText;
        f.WidgetProps.CompressWidgetData = a.WidgetProps.CompressWidgetData;
        f.WidgetProps.CustomBackgroundContentStream = a.WidgetProps.CustomBackgroundContentStream;
        f.WidgetProps.ShowVisualStatus = a.WidgetProps.ShowVisualStatus;
        f.WidgetProps.CustomVisualStatusMatrix = a.WidgetProps.CustomVisualStatusMatrix;
        f.WidgetProps.IgnoreExistingAppearance = a.WidgetProps.IgnoreExistingAppearance;
        // CustomText is filled by Assign on the existing object rather than by replacing the
        // reference.
        f.WidgetProps.CustomText.Assign(a.WidgetProps.CustomText);

        dtq = a.Page;
        dtr = a.WidgetProps.ShowOnAllPages;
		// Cleared first so that page text from an earlier call never remains when the widget shows
		// on all pages or the source has no page flags.
		dts = "";
        // This builds the page list only when the widget is not shown on every page and the source
        // has page flags. Pages 0 to count-2 are added when flagged, each followed by a comma. The
        // last index is then added only when flagged; otherwise the trailing comma is removed.
        // Example: with 4 flags and pages 0 and 2 set, dts becomes "0,2".
        if(!dtr && a.WidgetProps.PagesToPlaceOnCount > 0)
        {
            // The loop bound is count-2, so when count is 1 the loop is skipped and "0" is
            // written only when flagged.
            int last = a.WidgetProps.PagesToPlaceOnCount - 2, page = 0;
            if(page <= last)
            {
                // Raising last by one makes it the exclusive stop value that the do-while compares
                // page against.
                last++;
                do
                {
                    // WidgetProps is indexed by page number, and each flagged index is appended as
                    // text through Di.xL.
                    if(a.WidgetProps[page])
						dts += Di.xL(page) + ",";
					page++;
                }
                while(page != last);
            }
            if(a.WidgetProps[a.WidgetProps.PagesToPlaceOnCount - 1])
                dts += Di.xL(a.WidgetProps.PagesToPlaceOnCount - 1);
            else
                dts = dts.TrimEnd(',');
        }
		// Resetting R drops any font name set before N. x therefore adds no font until a name is
		// set again through pz.
		R = "";
        // Only public-key handlers supply Q and H. With any other handler, Q becomes empty and H
        // keeps its earlier value.
        if(a.Handler is TElPDFPublicKeySecurityHandler)
        {
            Q = SBUtils.__Global.BinaryToString(((TElPDFPublicKeySecurityHandler)(a.Handler)).SignatureContents);
            if(a.Handler is TElPDFAdvancedPublicKeySecurityHandler)
            {
                // The level comes from the raw PAdES type: 0 gives 0, and 2 gives 4. Type 1 gives
                // 2 when the CMS holds a signature and the first one includes its signature
                // policy, otherwise 1. Any other type leaves H unchanged.
                if((int)((TElPDFAdvancedPublicKeySecurityHandler)(a.Handler)).PAdESSignatureType == 0)
                {
                    H = 0;
                }
                else if((int)((TElPDFAdvancedPublicKeySecurityHandler)(a.Handler)).PAdESSignatureType == 1)
                {
                    // SignatureCount is tested before CMS[0] is read, so an empty CMS
                    // short-circuits to level 1 instead of indexing an absent entry.
                    if(((TElPDFAdvancedPublicKeySecurityHandler)(a.Handler)).CMS.SignatureCount > 0 && ((TElPDFAdvancedPublicKeySecurityHandler)(a.Handler)).CMS[0].SignaturePolicy.Included)
                        H = 2;
					else
                        H = 1;
                }
                else if((int)((TElPDFAdvancedPublicKeySecurityHandler)(a.Handler)).PAdESSignatureType == 2)
                    H = 4;
                }
            else
                H = 0;
        }
        else
            Q = "";
    }
		
		
	/// <summary>
	/// Writes this object's settings onto target signature a. When e is true, negative offsets are
	/// resolved against the first page of d. The page text in dts becomes the per-page flags of a,
	/// and a font named by R is added. Q, H, dth and FullSignatureName are not written to a.
	/// </summary>
	public void x( TElPDFSignature a,  TElPDFDocument d,  bool e){
        a.AuthorName = f.AuthorName;
        a.Invisible = f.Invisible;
        a.Location = f.Location;
        a.Reason = f.Reason;
        a.SignatureName = f.SignatureName;
        a.ContactInfo = f.ContactInfo;
        a.AllowedChanges = f.AllowedChanges;
        a.Page = dtq;
        a.EmptyField = f.EmptyField;
        a.CustomData = (byte[])(SBUtils.__Global.CloneArray(f.CustomData));
        a.SigningTime = f.SigningTime;
        if(dte)
            a.SignatureType = 2;
        a.WidgetProps.AlgorithmInfo = f.WidgetProps.AlgorithmInfo;
        a.WidgetProps.AutoText = f.WidgetProps.AutoText;
        a.WidgetProps.AutoFontSize = f.WidgetProps.AutoFontSize;
        a.WidgetProps.AutoSize = f.WidgetProps.AutoSize;
        a.WidgetProps.AutoPos = f.WidgetProps.AutoPos;
        a.WidgetProps.AutoStretchBackground = f.WidgetProps.AutoStretchBackground;
        a.WidgetProps.Header = f.WidgetProps.Header;
        a.WidgetProps.Height = f.WidgetProps.Height;
        a.WidgetProps.Width = f.WidgetProps.Width;
        a.WidgetProps.Locked = f.WidgetProps.Locked;
        a.WidgetProps.LockedContents = f.WidgetProps.LockedContents;
        a.WidgetProps.NoRotate = f.WidgetProps.NoRotate;
        a.WidgetProps.NoView = f.WidgetProps.NoView;
        a.WidgetProps.NoZoom = f.WidgetProps.NoZoom;
        a.WidgetProps.Print = f.WidgetProps.Print;
        a.WidgetProps.ReadOnly = f.WidgetProps.ReadOnly;
        a.WidgetProps.ToggleNoView = f.WidgetProps.ToggleNoView;
        a.WidgetProps.ShowTimestamp = f.WidgetProps.ShowTimestamp;
        a.WidgetProps.SignerInfo = f.WidgetProps.SignerInfo;
        // A negative OffsetX with e set is added to page 0's width: width 612 and offset -100 give
        // 512. Without page info the sign is flipped, so -100 becomes 100. With e false the value
        // is copied as is.
        if((f.WidgetProps.OffsetX < 0 && e))
            if(d.PageInfoCount > 0)
                a.WidgetProps.OffsetX = d[0].Width + f.WidgetProps.OffsetX;
            else
                a.WidgetProps.OffsetX = -f.WidgetProps.OffsetX;
        else
            a.WidgetProps.OffsetX = f.WidgetProps.OffsetX;
        // OffsetY follows the same rule against page 0's Height: height 792 and offset -50 give
        // 742, and with no pages -50 becomes 50.
        if((f.WidgetProps.OffsetY < 0 && e))
            if(d.PageInfoCount > 0)
                a.WidgetProps.OffsetY = d[0].Height + f.WidgetProps.OffsetY;
            else
                a.WidgetProps.OffsetY = -f.WidgetProps.OffsetY;
        else
            a.WidgetProps.OffsetY = f.WidgetProps.OffsetY;
        a.WidgetProps.TitleFontSize = f.WidgetProps.TitleFontSize;
        a.WidgetProps.TimestampFontSize = f.WidgetProps.TimestampFontSize;
        a.WidgetProps.SectionTitleFontSize = f.WidgetProps.SectionTitleFontSize;
        a.WidgetProps.SectionTextFontSize = f.WidgetProps.SectionTextFontSize;
        a.WidgetProps.Background.ImageType = f.WidgetProps.Background.ImageType;
        a.WidgetProps.Background.Data = (byte[])(SBUtils.__Global.CloneArray(f.WidgetProps.Background.Data));
        a.WidgetProps.Background.Width = f.WidgetProps.Background.Width;
        a.WidgetProps.Background.Height = f.WidgetProps.Background.Height;
        a.WidgetProps.BackgroundStyle = f.WidgetProps.BackgroundStyle;
        a.WidgetProps.StretchX = f.WidgetProps.StretchX;
        a.WidgetProps.StretchY = f.WidgetProps.StretchY;
        a.WidgetProps.Rotate = f.WidgetProps.Rotate;
        a.WidgetProps.SignerCaption = f.WidgetProps.SignerCaption;
        a.WidgetProps.AlgorithmCaption = f.WidgetProps.AlgorithmCaption;
        a.WidgetProps.DateCaptionFormat = f.WidgetProps.DateCaptionFormat;
        a.WidgetProps.CustomAppearance = (byte[])(SBUtils.__Global.CloneArray(f.WidgetProps.CustomAppearance));
        a.WidgetProps.HideDefaultText = f.WidgetProps.HideDefaultText;
        a.WidgetProps.CompressWidgetData = f.WidgetProps.CompressWidgetData;
        a.WidgetProps.CustomBackgroundContentStream = f.WidgetProps.CustomBackgroundContentStream;
        a.WidgetProps.ShowVisualStatus = f.WidgetProps.ShowVisualStatus;
        a.WidgetProps.CustomVisualStatusMatrix = f.WidgetProps.CustomVisualStatusMatrix;
        a.WidgetProps.IgnoreExistingAppearance = f.WidgetProps.IgnoreExistingAppearance;
        a.WidgetProps.CustomText.Assign(f.WidgetProps.CustomText);

        // Mask settings are copied only when the mask has data. Otherwise the target's mask image,
        // including its size and type, is left untouched.
        if((((byte[])(f.WidgetProps.Background.MaskImage.Data)) != null ? ((byte[])(f.WidgetProps.Background.MaskImage.Data)).Length : 0) > 0)
        {
            a.WidgetProps.Background.MaskImage.Data = (byte[])(SBUtils.__Global.CloneArray(f.WidgetProps.Background.MaskImage.Data));
            a.WidgetProps.Background.MaskImage.Width = f.WidgetProps.Background.MaskImage.Width;
            a.WidgetProps.Background.MaskImage.Height = f.WidgetProps.Background.MaskImage.Height;
            a.WidgetProps.Background.MaskImage.ImageType = f.WidgetProps.Background.MaskImage.ImageType;
        }
        // With dtr false, the page text decides the flags. With dtr true, ShowOnAllPages is set
        // and dts is ignored.
        if(!dtr)
            if(SBStrUtils.__Global.StringEqualsIgnoreCase(dts, "all"))
            {
                // For "all", matched without regard to case, every flag from 0 to count-1 is set.
                // ShowOnAllPages is not changed in this branch, and a count of 0 skips the loop.
                int last = a.WidgetProps.PagesToPlaceOnCount - 1, page = 0;
                if(page <= last)
                {
                    last++;
                    do
                    {
                        a.WidgetProps[page] = true;
                        page++;
                    }
                    while(page != last);
                }
            }
            else
            {
                // The text is lowercased before the words are replaced, so "First" and "LAST"
                // match too. With 5 flags, "first,last" becomes "0,4" before it is passed to Di.M.
                string pageText = SBStrUtils.__Global.StringToLower(dts);
                pageText = SBStrUtils.__Global.StringReplace(pageText, "first", "0");
                pageText = SBStrUtils.__Global.StringReplace(pageText, "last", SBStrUtils.__Global.IntToStr(a.WidgetProps.PagesToPlaceOnCount - 1));
                int[] pageList = Di.M(pageText);
                // Existing flags are cleared only when Di.M yields at least one value. A null or
                // empty result leaves them and turns ShowOnAllPages off.
                if((pageList != null ? pageList.Length : 0) > 0)
                {
                    int last = a.WidgetProps.PagesToPlaceOnCount - 1, page = 0;
                    if(page <= last)
                    {
                        last++;
                        do
                        {
                            a.WidgetProps[page] = false;
							page++;
                        }
                        while(page != last);
                    }
                    // placed records whether any listed index fell inside the flag range.
                    bool placed = false;
                    int count;
                    if(pageList != null)
                        count = pageList.Length;
					else
                        count = 0;
                    last = count - 1;
                    int index = 0;
                    if(index <= last)
                    {
                        last++;
                        do
                        {
                            // Indexes below 0, or at or above the flag count, are skipped. With 3
                            // flags, the list 1,7 sets only flag 1.
                            if(pageList[index] >= 0 && pageList[index] < a.WidgetProps.PagesToPlaceOnCount)
                            {
                                a.WidgetProps[pageList[index]] = true;
                                placed = true;
                            }
							index++;
                        }
                        while(index != last);
                    }
                    // If every listed index was out of range, all flags stay cleared and
                    // ShowOnAllPages is turned off.
                    if(!placed)
                        a.WidgetProps.ShowOnAllPages = false;
                }
                else
                    a.WidgetProps.ShowOnAllPages = false;
            }
		else
            a.WidgetProps.ShowOnAllPages = true;
        // A new TElPDFSimpleFont carrying only BaseFont from R is created on each call, and
        // AutoAdjustEncoding is set before it is added.
        if(!Di.N(R))
        {
            a.WidgetProps.AutoAdjustEncoding = true;
            TElPDFSimpleFont font = new TElPDFSimpleFont();
            font.BaseFont = R;
            a.WidgetProps.AddFont(font);
        }
    }

	/// <summary>
	/// Returns a blank instance with the constructor defaults, which tG can then fill from another
	/// object.
	/// </summary>
	public override Dy oG() {
        return new vBW();
    }

	/// <summary>
	/// Copies another instance's settings into this one. Most values go through this class's own
	/// getter and setter pairs, so setter side effects apply: pg invokes t, and pR may change the
	/// mask type.
	/// </summary>
	public override void tG( Dy a) {
		// Di.D is called when a is not a vBW, before the cast with as.
		if(!(a is vBW))
			Di.D();
		vBW source = a as vBW;
        x(source.MX());
        T(source.Mb());
        g(source.MV());
        b(source.MK());
        L(source.Mc());
        w(source.MJ());
        M(source.Mh());
        K(source.MG());
        q(source.Mq());
        // S sets dtq, the page index, from the source's Ma getter.
        S(source.Ma());
        E(source.Md());
        j(source.MU());
        A(source.ME());
        O(source.Mn());
        xN(source.MO());
        xx(source.Mf());
        xR(source.rY());
        xT(source.rS());
        xg(source.rM());
        xu(source.rr());
        xC(source.rP());
        xb(source.rl());
        xL(source.rw());
        xh(source.rI());
        xv(source.rX());
        xw(source.rb());
        xM(source.rV());
        xK(source.rK());
        xi(source.rc());
        xq(source.rJ());
        xS(source.rh());
        xE(source.rG());
        xd(source.rq());
        xj(source.ra());
        xA(source.rd());
        xO(source.rU());
        xY(source.rE());
        xz(source.rn());
        pN(source.rO());
        px(source.rf());
        pp(source.rz());
        // pf runs before pg and pb runs after it, so any style change made inside pg is
        // overwritten by the source's own style.
        pf(source.PT());
        pg(source.PM());
        pu(source.Pr());
        pC(source.PP());
        pb(source.Pl());
        // pR can set the mask type to pitMask, so pT runs next and sets the type from the source's
        // Sc result.
        pR(source.PY());
        pT(source.PS());
        pL(source.Pw());
        ph(source.PI());
        pv(source.PX());
        pw(source.Pb());
        pM(source.PV());
        pK(source.PK());
        pi(source.Pc());
        pq(source.PJ());
        pS(source.Ph());
        pE(source.PG());
        pd(source.Pq());
        pj(source.Pa());
        pA(source.Pd());
        pO(source.PU());
        pY(source.PE());
        // The remaining fields are assigned directly, without setters. SigningTime is taken from
        // the source's el_ as a DateTime instead of going through the text conversion of fx.
        dth = source.dth;
        dti = source.dti;
        f.SigningTime = source.el_.SigningTime;
        k = source.k;
        dtj = source.dtj;
        dtk = source.dtk;
        Q = source.Q;
        dtl = source.dtl;
        dtn = source.dtn;
        dtm = source.dtm;
        F = source.F;
        dto = source.dto;
    }

	/// <summary>
	/// From here on each getter and setter forwards to f or to a field. Setter names do not follow
	/// getter names, and tG shows which setter matches each getter.
	/// </summary>
	public string T() {
        return f.AuthorName;
    }

	public void x( string a) {
        f.AuthorName = a;
    }

	public bool S() {
        return f.Invisible;
    }

	public void T( bool a) {
        f.Invisible = a;
    }

	public string M() {
        return f.Location;
    }

	public void g( string a) {
        f.Location = a;
    }

	public string r() {
        return f.Reason;
    }

	public void b( string a) {
        f.Reason = a;
    }

	/// <summary>
	/// Unlike their neighbours, P and L use the field n instead of a property of f.
	/// </summary>
	public string P() {
        return n;
    }

	public void L( string a) {
        n = a;
    }

	public string w() {
        return f.SignatureName;
    }

	public void w( string a) {
        f.SignatureName = a;
    }

	/// <summary>
	/// FullSignatureName has no setter here; only N fills it, from the source signature.
	/// </summary>
	public string I() {
        return f.FullSignatureName;
    }

	public int b() {
        return H;
    }

	public void M([DX("PDFSignatureLevel")]int a) {
        H = a;
    }

	public string V() {
        return f.ContactInfo;
    }

	public void K( string a) {
        f.ContactInfo = a;
    }

	public int K() {
        return f.AllowedChanges;
    }

	/// <summary>
	/// Only bits 1 and 2 of a are kept and all other bits are dropped, so 7 becomes 3 and 4 becomes
	/// 0.
	/// </summary>
	public void q([DX("PDFSignatureAllowedChange")]int a) {
        short num = 0;
        if((a & 1) != 0)
            num |= 1;
        if((a & 2) != 0)
            num |= 2;
        f.AllowedChanges = num;
    }

	public int c() {
        return dtq;
    }

	public void S( int a) {
        dtq = a;
    }

	public bool q() {
        return f.EmptyField;
    }

	public void E( bool a) {
        f.EmptyField = a;
    }

	public byte[] U() {
        return f.CustomData;
    }

	/// <summary>
	/// CustomData is stored through CloneArray, as in N and x.
	/// </summary>
	public void j( byte[] a) {
        f.CustomData = (byte[])(SBUtils.__Global.CloneArray(a));
    }

	public bool E() {
        return dte;
    }

	public void A( bool a) {
        dte = a;
    }

	/// <summary>
	/// Returns the text form of the dtf bytes, or an empty string when dtf is null or empty.
	/// </summary>
	public string O() {
        return (((byte[])(dtf)) != null ? ((byte[])(dtf)).Length : 0) > 0 ? SBStrUtils.__Global.OIDToStr(dtf) : "";
    }

	/// <summary>
	/// A null or empty a stores Di.w() without calling StrToOID. A conversion exception is caught
	/// and passed to Di.w as code 1048580 with a message.
	/// </summary>
	public void O( string a) {
        try {
            if(((a != null ? a.Length : 0)) == 0)
                dtf = Di.w();
            else
                dtf = SBStrUtils.__Global.StrToOID(a);
        }
        catch (Exception) {
            Di.w(1048580, "Invalid PolicyID value");
        }
    }

	public string YT() {
        return dtg;
    }

	public void xN( string a) {
        dtg = a;
    }

	public string YY() {
        return Di.Q(C, 0, ((byte[])(C)) != null ? ((byte[])(C)).Length : 0);
    }

	/// <summary>
	/// A failing Di.xS sets C to Di.w() rather than keeping the previous bytes.
	/// </summary>
	public void xx( string a) {
        try {
            C = Di.xS(a);
        }
        catch (Exception) {
            C = Di.w();
        }
    }

	public int YS() {
        return dth;
    }

	public string YM() {
        return dti;
    }

	/// <summary>
	/// SigningTime is exposed as text through Di.g, and xp sets it from text through Di.b.
	/// </summary>
	public string Yr() {
        return Di.g(f.SigningTime);
    }

	public void xp( string a) {
        f.SigningTime = Di.b(a);
    }

	public string YP() {
        return Di.g(k);
    }

	public bool Yl() {
        return dtj;
    }

	public string Yw() {
        return dtk;
    }

	/// <summary>
	/// When Di.N(a) is true, the value falls back to "SHA256", the same default the constructor
	/// sets.
	/// </summary>
	public void xf( string a) {
        if(Di.N(a))
            dtk = "SHA256";
        else
            dtk = a;
    }

	/// <summary>
	/// F and dtm are passed through ZX before being returned as an int.
	/// </summary>
	public int YI() {
        return ZX.N(F);
    }

	public int YX() {
        return ZX.A(dtm);
    }

	public int Yb() {
        return dtl;
    }

	public string YV() {
        return dtn;
    }

	public string YK() {
        return f.WidgetProps.AlgorithmInfo;
    }

	public void xR(string a) {
        f.WidgetProps.AlgorithmInfo = a;
    }

	public bool Yc() {
        return f.WidgetProps.AutoText;
    }

	public void xT(bool a) {
        f.WidgetProps.AutoText = a;
    }

	public bool YJ() {
        return f.WidgetProps.AutoFontSize;
    }

	public void xg(bool a) {
        f.WidgetProps.AutoFontSize = a;
    }

	public bool Yh() {
        return f.WidgetProps.AutoSize;
    }

	public void xu(bool a) {
        f.WidgetProps.AutoSize = a;
    }

	public bool YG() {
        return f.WidgetProps.AutoPos;
    }

	public void xC(bool a) {
        f.WidgetProps.AutoPos = a;
    }

	public bool Yq() {
        return f.WidgetProps.AutoStretchBackground;
    }

	public void xb(bool a) {
        f.WidgetProps.AutoStretchBackground = a;
    }

	public string Ya() {
        return f.WidgetProps.Header;
    }

	public void xL(string a) {
        f.WidgetProps.Header = a;
    }

	public int Yd() {
        return f.WidgetProps.Height;
    }

	public void xh(int a) {
        f.WidgetProps.Height = a;
    }

	public int YU() {
        return f.WidgetProps.Width;
    }

	public void xv(int a) {
        f.WidgetProps.Width = a;
    }

	public bool YE() {
        return f.WidgetProps.Locked;
    }

	public void xw(bool a) {
        f.WidgetProps.Locked = a;
    }

	public bool Yn() {
        return f.WidgetProps.LockedContents;
    }

	public void xM(bool a) {
        f.WidgetProps.LockedContents = a;
    }

	public bool YO() {
        return f.WidgetProps.NoRotate;
    }

	public void xK(bool a) {
        f.WidgetProps.NoRotate = a;
    }

	public bool Yf() {
        return f.WidgetProps.NoView;
    }

	public void xi(bool a) {
        f.WidgetProps.NoView = a;
    }

	public bool Yz() {
        return f.WidgetProps.NoZoom;
    }

	public void xq(bool a) {
        f.WidgetProps.NoZoom = a;
    }

	public bool ST() {
        return f.WidgetProps.Print;
    }

	public void xS(bool a) {
        f.WidgetProps.Print = a;
    }

	public bool SY() {
        return f.WidgetProps.ReadOnly;
    }

	public void xE(bool a) {
        f.WidgetProps.ReadOnly = a;
    }

	public bool SS() {
        return f.WidgetProps.ToggleNoView;
    }

	public void xd(bool a) {
        f.WidgetProps.ToggleNoView = a;
    }

	public bool SM() {
        return f.WidgetProps.ShowTimestamp;
    }

	public void xj(bool a) {
        f.WidgetProps.ShowTimestamp = a;
    }

	public string Sr() {
        return f.WidgetProps.SignerInfo;
    }

	public void xA(string a) {
        f.WidgetProps.SignerInfo = a;
    }

	public int SP() {
        return f.WidgetProps.OffsetX;
    }

	public void xO(int a) {
        f.WidgetProps.OffsetX = a;
    }

	public int Sl() {
        return f.WidgetProps.OffsetY;
    }

	public void xY(int a) {
        f.WidgetProps.OffsetY = a;
    }

	/// <summary>
	/// Font sizes, and the stretch factors further down, are exchanged as strings through Di.xK and
	/// Di.xM.
	/// </summary>
	public string Sw() {
        return Di.xK(f.WidgetProps.TitleFontSize);
    }

	public void xz( string a) {
        f.WidgetProps.TitleFontSize = Di.xM(a);
    }

	public string SI() {
        return Di.xK(f.WidgetProps.TimestampFontSize);
    }

	public void pN( string a) {
        f.WidgetProps.TimestampFontSize = Di.xM(a);
    }

	public string SX() {
        return Di.xK(f.WidgetProps.SectionTitleFontSize);
    }

	public void px( string a) {
        f.WidgetProps.SectionTitleFontSize = Di.xM(a);
    }

	public string Sb() {
        return Di.xK(f.WidgetProps.SectionTextFontSize);
    }

	public void pp( string a) {
        f.WidgetProps.SectionTextFontSize = Di.xM(a);
    }

	/// <summary>
	/// JPEG2000 maps to 0, JPEG to 1, and every other type to 2. A mask or any other type therefore
	/// reads back as 2, which pf turns into pitCustom.
	/// </summary>
	public int SV() {
        if(f.WidgetProps.Background.ImageType == TSBPDFImageType.pitJPEG2000)
            return 0;
		else if(f.WidgetProps.Background.ImageType == TSBPDFImageType.pitJPEG)
            return 1;
		else
            return 2;
    }

	/// <summary>
	/// Values outside 0 to 2 reach Di.w with code 1048580 and leave ImageType unchanged.
	/// </summary>
	public void pf([DX("PDFWidgetImageType")]int a) {
        switch(a) {
        case 0:
            f.WidgetProps.Background.ImageType = TSBPDFImageType.pitJPEG2000;
            break;
		case 1:
            f.WidgetProps.Background.ImageType = TSBPDFImageType.pitJPEG;
            break;
        case 2:
            f.WidgetProps.Background.ImageType = TSBPDFImageType.pitCustom;
            break;
        default:
            Di.w(1048580, "Unsupported background image type");
            break;
        }
    }

	public byte[] SK() {
        return f.WidgetProps.Background.MaskImage.Data;
    }

	/// <summary>
	/// Non-empty data sets the mask type to pitMask unless its raw value is already 2 or 3. Empty
	/// or null data leaves the type as it was.
	/// </summary>
	public void pR( byte[] a) {
        f.WidgetProps.Background.MaskImage.Data = (byte[])(SBUtils.__Global.CloneArray(a));
        if((((byte[])(a)) != null ? ((byte[])(a)).Length : 0) > 0 && (int)f.WidgetProps.Background.MaskImage.ImageType != 3 && (int)f.WidgetProps.Background.MaskImage.ImageType != 2)
            f.WidgetProps.Background.MaskImage.ImageType = TSBPDFImageType.pitMask;
    }

	/// <summary>
	/// Compares the raw mask type with 3. pT writes pitMaskInverted for true and pitMask for false.
	/// </summary>
	public bool Sc() {
        return (int)f.WidgetProps.Background.MaskImage.ImageType == 3;
    }

	public void pT( bool a) {
        if(a)
            f.WidgetProps.Background.MaskImage.ImageType = TSBPDFImageType.pitMaskInverted;
        else
            f.WidgetProps.Background.MaskImage.ImageType = TSBPDFImageType.pitMask;
    }

	public byte[] SJ() {
        return f.WidgetProps.Background.Data;
    }

	/// <summary>
	/// After the data is stored, the style is adjusted. Non-empty data with raw style 0 switches to
	/// pbsCustom, and empty data with raw style 2 switches to pbsDefault. Handlers in t are then
	/// called with this instance.
	/// </summary>
	public void pg( byte[] a) {
        f.WidgetProps.Background.Data = (byte[])(SBUtils.__Global.CloneArray(a));
        if((((byte[])(f.WidgetProps.Background.Data)) != null ? ((byte[])(f.WidgetProps.Background.Data)).Length : 0) > 0 && (int)f.WidgetProps.BackgroundStyle == 0)
            f.WidgetProps.BackgroundStyle = TSBPDFWidgetBackgroundStyle.pbsCustom;
        if((((byte[])(f.WidgetProps.Background.Data)) != null ? ((byte[])(f.WidgetProps.Background.Data)).Length : 0) == 0 && (int)f.WidgetProps.BackgroundStyle == 2)
            f.WidgetProps.BackgroundStyle = TSBPDFWidgetBackgroundStyle.pbsDefault;
        // The null check skips the call when fp has never added a handler.
        if(t != null)
            t(this);
    }

	public int Sh() {
        return f.WidgetProps.Background.Width;
    }

	/// <summary>
	/// Width is written to the mask as well, keeping background and mask the same size; pC does the
	/// same for height.
	/// </summary>
	public void pu( int a) {
        f.WidgetProps.Background.Width = a;
        f.WidgetProps.Background.MaskImage.Width = a;
    }

	public int SG() {
        return f.WidgetProps.Background.Height;
    }

	public void pC( int a) {
        f.WidgetProps.Background.Height = a;
        f.WidgetProps.Background.MaskImage.Height = a;
    }

	/// <summary>
	/// Raw styles 0 to 2 pass through unchanged, and any other raw value reads as 0.
	/// </summary>
	public int Sq() {
        switch((int)f.WidgetProps.BackgroundStyle) {
        case 0:
            return 0;
		case 1:
            return 1;
        case 2:
            return 2;
		default:
            return 0;
        }
	}

	/// <summary>
	/// Unknown values reach Di.w with code 1048580 and leave the style unchanged.
	/// </summary>
	public void pb([DX("PDFWidgetBackgroundStyle")]int a) {
        switch(a) {
        case 0:
            f.WidgetProps.BackgroundStyle = TSBPDFWidgetBackgroundStyle.pbsDefault;
            break;
		case 1:
            f.WidgetProps.BackgroundStyle = TSBPDFWidgetBackgroundStyle.pbsNoBackground;
            break;
        case 2:
            f.WidgetProps.BackgroundStyle = TSBPDFWidgetBackgroundStyle.pbsCustom;
            break;
        default:
            Di.w(1048580, "Unsupported widget background style");
            break;
        }
    }

	public string Sa() {
        return Di.xK(f.WidgetProps.StretchX);
    }

	public void pL( string a) {
        f.WidgetProps.StretchX = Di.xM(a);
    }

	public string Sd() {
        return Di.xK(f.WidgetProps.StretchY);
    }

	public void ph( string a) {
        f.WidgetProps.StretchY = Di.xM(a);
    }

	public int SU() {
        return f.WidgetProps.Rotate;
    }

	public void pv( int a) {
        f.WidgetProps.Rotate = a;
    }

	public string SE() {
        return f.WidgetProps.SignerCaption;
    }

	public void pw( string a) {
        f.WidgetProps.SignerCaption = a;
    }

	public string Sn() {
        return f.WidgetProps.AlgorithmCaption;
    }

	public void pM( string a) {
        f.WidgetProps.AlgorithmCaption = a;
    }

	public string SO() {
        return f.WidgetProps.DateCaptionFormat;
    }

	public void pK( string a) {
        f.WidgetProps.DateCaptionFormat = a;
    }

	public byte[] Sf() {
        return f.WidgetProps.CustomAppearance;
    }

	public void pi( byte[] a) {
        f.WidgetProps.CustomAppearance = (byte[])(SBUtils.__Global.CloneArray(a));
    }

	public bool Sz() {
        return f.WidgetProps.HideDefaultText;
    }

	public void pq( bool a) {
        f.WidgetProps.HideDefaultText = a;
    }

	public bool MT() {
        return f.WidgetProps.CompressWidgetData;
    }

	public void pS( bool a) {
        f.WidgetProps.CompressWidgetData = a;
    }

	public string MY() {
        return f.WidgetProps.CustomBackgroundContentStream;
    }

	public void pE( string a) {
        f.WidgetProps.CustomBackgroundContentStream = a;
    }

	public bool MS() {
        return f.WidgetProps.ShowVisualStatus;
    }

	public void pd( bool a) {
        f.WidgetProps.ShowVisualStatus = a;
    }

	public string MM() {
        return f.WidgetProps.CustomVisualStatusMatrix;
    }

	public void pj( string a) {
        f.WidgetProps.CustomVisualStatusMatrix = a;
    }

	public bool Mr() {
        return f.WidgetProps.IgnoreExistingAppearance;
    }

	public void pA( bool a) {
        f.WidgetProps.IgnoreExistingAppearance = a;
    }

	/// <summary>
	/// dtr and dts are only kept here; they reach the signature's page flags in x.
	/// </summary>
	public bool MP() {
        return dtr;
    }

	public void pO( bool a) {
        dtr = a;
    }

	public string Ml() {
        return dts;
    }

	public void pY( string a) {
        dts = a;
    }

	public string Mw() {
        return R;
    }

	/// <summary>
	/// pz is the only setter for R. N clears R, so pz must be called after N for x to add a font.
	/// </summary>
	public void pz( string a) {
        R = a;
    }

	/// <summary>
	/// dto is set only by the constructor and tG, and B reads it through MI.
	/// </summary>
	public int MI() {
        return dto;
    }

	/// <summary>
	/// dtk starts at "SHA256", dtl at 1 and dtm at cvChainUnvalidated. The byte arrays start empty,
	/// the other strings start empty, and f is built with a null argument.
	/// </summary>
	public vBW() {
        f = new TElPDFSignature(null);
        n = "";
        H = 0;
        dte = false;
        dtf = SBUtils.__Global.EmptyArray();
        dtg = "";
        C = SBUtils.__Global.EmptyArray();
        dth = 0;
        dti = "";
        k = SBUtils.__Global.EmptyDateTime();
        dtj = false;
        dtk = "SHA256";
        Q = "";
        dtl = 1;
        dtn = "";
        dtm = TSBCertificateValidity.cvChainUnvalidated;
        F = 0;
        dto = 0;
        dtp = false;
        dtq = 0;
        dtr = false;
        dts = "";
        R = "";
    }

	/// <summary>
	/// Di.L takes f by reference as an object, so the resulting reference is cast back into f
	/// before base.oh runs.
	/// </summary>
	public override void oh() {
        object signature = f;
        Di.L(ref signature);
        f = (TElPDFSignature)signature;
        base.oh();
    }

		/// <summary>
		/// Each SpecialName method forwards to one accessor above through a local copy of this; tG
		/// reads the source through them.
		/// </summary>
		[SpecialName]
		public string MX() {
			vBW a = this;
			return a.T();
		}
		
		[SpecialName]
		public bool Mb() {
			vBW a = this;
			return a.S();
		}
		
		[SpecialName]
		public string MV() {
			vBW a = this;
			return a.M();
		}
		
		[SpecialName]
		public string MK() {
			vBW a = this;
			return a.r();
		}
		
		[SpecialName]
		public string Mc() {
			vBW a = this;
			return a.P();
		}
		
		[SpecialName]
		public string MJ() {
			vBW a = this;
			return a.w();
		}
		
		/// <summary>
		/// fN and fx forward to setters: fN to w(string) and fx to xp.
		/// </summary>
		[SpecialName]
		public void fN( string a) {
			vBW b = this;
			b.w(a);
		}
		
		[SpecialName]
		public int Mh() {
			vBW a = this;
			return a.b();
		}
		
		[SpecialName]
		public string MG() {
			vBW a = this;
			return a.V();
		}
		
		[SpecialName]
		public int Mq() {
			vBW a = this;
			return a.K();
		}
		
		[SpecialName]
		public int Ma() {
			vBW a = this;
			return a.c();
		}
		
		[SpecialName]
		public bool Md() {
			vBW a = this;
			return a.q();
		}
		
		[SpecialName]
		public byte[] MU() {
			vBW a = this;
			return a.U();
		}
		
		[SpecialName]
		public bool ME() {
			vBW a = this;
			return a.E();
		}
		
		[SpecialName]
		public string Mn() {
			vBW a = this;
			return a.O();
		}
		
		[SpecialName]
		public string MO() {
			vBW a = this;
			return a.YT();
		}
		
		[SpecialName]
		public string Mf() {
			vBW a = this;
			return a.YY();
		}
		
		/// <summary>
		/// Mz and Pn return the signing time and k as text. tG copies both values directly instead
		/// of through these methods.
		/// </summary>
		[SpecialName]
		public string Mz() {
			vBW a = this;
			return a.Yr();
		}
		
		[SpecialName]
		public void fx( string a) {
			vBW b = this;
			b.xp(a);
		}
		
		[SpecialName]
		public string rT() {
			vBW a = this;
			return a.Yw();
		}
		
		[SpecialName]
		public string rY() {
			vBW a = this;
			return a.YK();
		}
		
		[SpecialName]
		public bool rS() {
			vBW a = this;
			return a.Yc();
		}
		
		[SpecialName]
		public bool rM() {
			vBW a = this;
			return a.YJ();
		}
		
		[SpecialName]
		public bool rr() {
			vBW a = this;
			return a.Yh();
		}
		
		[SpecialName]
		public bool rP() {
			vBW a = this;
			return a.YG();
		}
		
		[SpecialName]
		public bool rl() {
			vBW a = this;
			return a.Yq();
		}
		
		[SpecialName]
		public string rw() {
			vBW a = this;
			return a.Ya();
		}
		
		[SpecialName]
		public int rI() {
			vBW a = this;
			return a.Yd();
		}
		
		[SpecialName]
		public int rX() {
			vBW a = this;
			return a.YU();
		}
		
		[SpecialName]
		public bool rb() {
			vBW a = this;
			return a.YE();
		}
		
		[SpecialName]
		public bool rV() {
			vBW a = this;
			return a.Yn();
		}
		
		[SpecialName]
		public bool rK() {
			vBW a = this;
			return a.YO();
		}
		
		[SpecialName]
		public bool rc() {
			vBW a = this;
			return a.Yf();
		}
		
		[SpecialName]
		public bool rJ() {
			vBW a = this;
			return a.Yz();
		}
		
		[SpecialName]
		public bool rh() {
			vBW a = this;
			return a.ST();
		}
		
		[SpecialName]
		public bool rG() {
			vBW a = this;
			return a.SY();
		}
		
		[SpecialName]
		public bool rq() {
			vBW a = this;
			return a.SS();
		}
		
		[SpecialName]
		public bool ra() {
			vBW a = this;
			return a.SM();
		}
		
		[SpecialName]
		public string rd() {
			vBW a = this;
			return a.Sr();
		}
		
		[SpecialName]
		public int rU() {
			vBW a = this;
			return a.SP();
		}
		
		[SpecialName]
		public int rE() {
			vBW a = this;
			return a.Sl();
		}
		
		[SpecialName]
		public string rn() {
			vBW a = this;
			return a.Sw();
		}
		
		[SpecialName]
		public string rO() {
			vBW a = this;
			return a.SI();
		}
		
		[SpecialName]
		public string rf() {
			vBW a = this;
			return a.SX();
		}
		
		[SpecialName]
		public string rz() {
			vBW a = this;
			return a.Sb();
		}
		
		[SpecialName]
		public int PT() {
			vBW a = this;
			return a.SV();
		}
		
		[SpecialName]
		public byte[] PY() {
			vBW a = this;
			return a.SK();
		}
		
		[SpecialName]
		public bool PS() {
			vBW a = this;
			return a.Sc();
		}
		
		[SpecialName]
		public byte[] PM() {
			vBW a = this;
			return a.SJ();
		}
		
		[SpecialName]
		public int Pr() {
			vBW a = this;
			return a.Sh();
		}
		
		[SpecialName]
		public int PP() {
			vBW a = this;
			return a.SG();
		}
		
		[SpecialName]
		public int Pl() {
			vBW a = this;
			return a.Sq();
		}
		
		[SpecialName]
		public string Pw() {
			vBW a = this;
			return a.Sa();
		}
		
		[SpecialName]
		public string PI() {
			vBW a = this;
			return a.Sd();
		}
		
		[SpecialName]
		public int PX() {
			vBW a = this;
			return a.SU();
		}
		
		[SpecialName]
		public string Pb() {
			vBW a = this;
			return a.SE();
		}
		
		[SpecialName]
		public string PV() {
			vBW a = this;
			return a.Sn();
		}
		
		[SpecialName]
		public string PK() {
			vBW a = this;
			return a.SO();
		}
		
		[SpecialName]
		public byte[] Pc() {
			vBW a = this;
			return a.Sf();
		}
		
		[SpecialName]
		public bool PJ() {
			vBW a = this;
			return a.Sz();
		}
		
		[SpecialName]
		public bool Ph() {
			vBW a = this;
			return a.MT();
		}
		
		[SpecialName]
		public string PG() {
			vBW a = this;
			return a.MY();
		}
		
		[SpecialName]
		public bool Pq() {
			vBW a = this;
			return a.MS();
		}
		
		[SpecialName]
		public string Pa() {
			vBW a = this;
			return a.MM();
		}
		
		[SpecialName]
		public bool Pd() {
			vBW a = this;
			return a.Mr();
		}
		
		/// <summary>
		/// PU and PE expose dtr and dts, which tG copies last through pO and pY.
		/// </summary>
		[SpecialName]
		public bool PU() {
			vBW a = this;
			return a.MP();
		}
		
		[SpecialName]
		public string PE() {
			vBW a = this;
			return a.Ml();
		}
		
		[SpecialName]
		public string Pn() {
			vBW a = this;
			return a.YP();
		}
		
		[SpecialName]
		public bool PO() {
			vBW a = this;
			return a.Yl();
		}

		/// <summary>
		/// J, ek_ and B expose dtl, the ZX form of dtm, and dto as read-only properties.
		/// </summary>
		[DX("SignatureValidity")]
		public int J {
			get {
				vBW a = this;
				return a.Yb();
			}
		}
		
		[SpecialName]
		public string Pz() {
			vBW a = this;
			return a.YV();
		}

		[DX("ChainValidity")]
		public int ek_ {
			get {
				vBW a = this;
				return a.YX();
			}
		}

		[DX("QualifiedStatus")]
		public int B {
			get {
				vBW a = this;
				return a.MI();
			}
		}
		
		/// <summary>
		/// Returns f itself, so changes made through el_ are seen by every accessor of this object.
		/// </summary>
		[fD(false)]
		public TElPDFSignature el_ {
			get {
				return f;
			}
		}
		
		/// <summary>
		/// Delegate.Combine appends a to the invocation list. When t is null, Combine returns a, so
		/// the first call simply stores it.
		/// </summary>
		[SpecialName]
		public void fp( fy a) {
        	t = (fy)(Delegate.Combine(t, a));
		}
	
}

#pragma warning restore 1591

}

/*
 * Mirrors a PDF signature's properties into a component-side object and writes them back when
 * signing. oRY keeps most values on a private TElPDFSignature (k) and holds the rest in its own
 * fields, such as the level, the policy OID, the hash algorithm and validation results. n fills k
 * from a library signature found in a document. U copies k onto a signature that is about to be
 * created, resolving negative offsets and the page list and font taken from an oRd. wK copies one
 * oRY into another through its getter/setter pairs, and oRT is the typed list that creates and
 * returns oRY items.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using SBBase;
using SBTSPClient;
using SBAttributeCertificates;
using SBCustomCertStorage;
using SBPDF;
using SBPDFSecurity;
using SBPAdES;
using SBX509;
using SBUtils;

namespace sbx220G
{
    /// <summary>
    /// Most properties live on k. The fields declared on this class hold values that
    /// TElPDFSignature does not store, or that this class derives itself.
    /// </summary>
    [ff("PDFSignature", 2049, "")]
    public class oRY : Hq
    {
        /// <summary>
        /// Backing store for author, reason, location, allowed changes, custom data, signing time
        /// and every widget property. The constructor creates it with a null argument, so it is a
        /// standalone holder rather than a signature inside a document.
        /// </summary>
        public SBPDF.TElPDFSignature k;
        public string esn;
        /// <summary>
        /// Level value. n derives it from the PAdES profile: 0 for baseline B or for a public-key
        /// handler that is not the advanced one, 1 or 2 for baseline T, and 4 for LT. Any other
        /// profile leaves the previous value in place.
        /// </summary>
        public int G;
        /// <summary>
        /// True when the source signature's SignatureType is 2. U writes type 2 back only when this
        /// is set, and otherwise leaves the target's type alone.
        /// </summary>
        public bool t;
        /// <summary>
        /// Policy identifier held as encoded OID bytes. UU turns it back into dotted text, and a,
        /// the setter, parses text into it.
        /// </summary>
        public byte[] eso;
        public string esp;
        /// <summary>
        /// Set by nn from the result of Hl.tJ. If that call throws, nn stores the result of Hl.tC()
        /// instead.
        /// </summary>
        public byte[] u;
        /// <summary>
        /// k is passed to Hl.NK by reference as an object and then cast back, so k becomes whatever
        /// object that call leaves in the variable. This happens before the base class's own NV
        /// runs.
        /// </summary>
        public override void NV()
        {
            object signature = k;
            Hl.NK(ref signature);
            k = (SBPDF.TElPDFSignature)signature;

            base.NV();
        }
        /// <summary>
        /// Reads esx through UK. The constructor sets esx to 1.
        /// </summary>
        [He("SignatureValidity")]
        public int w { get { return UK(); } }
        /// <summary>
        /// Reads esy through UO, converted by Zw.b.
        /// </summary>
        [He("ChainValidity")]
        public int aa_ { get { return UO(); } }
        /// <summary>
        /// Copies a signature read from a document into k. Byte arrays and CustomText are
        /// duplicated, so k does not share buffers with e. FullSignatureName is copied here but U
        /// does not write it back.
        /// </summary>
        public void n(SBPDF.TElPDFSignature e)
        {
            k.AuthorName = e.AuthorName;
            k.Invisible = e.Invisible;
            k.Location = e.Location;
            k.Reason = e.Reason;
            k.SignatureName = e.SignatureName;
            k.FullSignatureName = e.FullSignatureName;
            k.ContactInfo = e.ContactInfo;
            k.AllowedChanges = e.AllowedChanges;
            k.EmptyField = e.EmptyField;
            k.CustomData = SBBufferUtils.__Global.CloneArray(e.CustomData);

            k.SigningTime = e.SigningTime;
            // If reading CoverageEndsAt or converting it to int throws, esq becomes -1 instead,
            // and the copy carries on.
            try
            {
                esq = (int)(e.CoverageEndsAt);
            }
            catch (Exception)
            {
                esq = -1;
            }

            t = (e.SignatureType == 2);

            // Widget properties are copied one field at a time. U copies the same set in the other
            // direction and adds the mask image and the adjustments for page, offset and font.
            k.WidgetProps.AlgorithmInfo = e.WidgetProps.AlgorithmInfo;
            k.WidgetProps.AutoFontSize = e.WidgetProps.AutoFontSize;
            k.WidgetProps.AutoSize = e.WidgetProps.AutoSize;
            k.WidgetProps.AutoPos = e.WidgetProps.AutoPos;
            k.WidgetProps.AutoStretchBackground = e.WidgetProps.AutoStretchBackground;
            k.WidgetProps.Header = e.WidgetProps.Header;
            k.WidgetProps.Height = e.WidgetProps.Height;
            k.WidgetProps.Width = e.WidgetProps.Width;
            k.WidgetProps.Locked = e.WidgetProps.Locked;
            k.WidgetProps.LockedContents = e.WidgetProps.LockedContents;
            k.WidgetProps.NoRotate = e.WidgetProps.NoRotate;
            k.WidgetProps.NoView = e.WidgetProps.NoView;
            k.WidgetProps.NoZoom = e.WidgetProps.NoZoom;
            k.WidgetProps.Print = e.WidgetProps.Print;
            k.WidgetProps.ReadOnly = e.WidgetProps.ReadOnly;
            k.WidgetProps.ToggleNoView = e.WidgetProps.ToggleNoView;
            k.WidgetProps.ShowTimestamp = e.WidgetProps.ShowTimestamp;
            k.WidgetProps.SignerInfo = e.WidgetProps.SignerInfo;
            k.WidgetProps.OffsetX = e.WidgetProps.OffsetX;
            k.WidgetProps.OffsetY = e.WidgetProps.OffsetY;
            k.WidgetProps.TitleFontSize = e.WidgetProps.TitleFontSize;
            k.WidgetProps.TimestampFontSize = e.WidgetProps.TimestampFontSize;
            k.WidgetProps.SectionTitleFontSize = e.WidgetProps.SectionTitleFontSize;
            k.WidgetProps.SectionTextFontSize = e.WidgetProps.SectionTextFontSize;
            k.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(e.WidgetProps.Background.Data);
            k.WidgetProps.Background.Width = e.WidgetProps.Background.Width;
            k.WidgetProps.Background.Height = e.WidgetProps.Background.Height;
            k.WidgetProps.Background.ImageType = e.WidgetProps.Background.ImageType;
            k.WidgetProps.Background.ColorSpaceType = e.WidgetProps.Background.ColorSpaceType;
            k.WidgetProps.Background.BitsPerComponent = e.WidgetProps.Background.BitsPerComponent;
            k.WidgetProps.Background.Interpolate = e.WidgetProps.Background.Interpolate;
            k.WidgetProps.BackgroundStyle = e.WidgetProps.BackgroundStyle;
            k.WidgetProps.StretchX = e.WidgetProps.StretchX;
            k.WidgetProps.StretchY = e.WidgetProps.StretchY;
            k.WidgetProps.Rotate = e.WidgetProps.Rotate;
            k.WidgetProps.SignerCaption = e.WidgetProps.SignerCaption;
            k.WidgetProps.AlgorithmCaption = e.WidgetProps.AlgorithmCaption;
            k.WidgetProps.DateCaptionFormat = e.WidgetProps.DateCaptionFormat;
            k.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(e.WidgetProps.CustomAppearance);
            k.WidgetProps.HideDefaultText = e.WidgetProps.HideDefaultText;
            k.WidgetProps.CompressWidgetData = e.WidgetProps.CompressWidgetData;
            k.WidgetProps.CustomBackgroundContentStream = e.WidgetProps.CustomBackgroundContentStream;
            k.WidgetProps.ShowVisualStatus = e.WidgetProps.ShowVisualStatus;
            k.WidgetProps.CustomVisualStatusMatrix = e.WidgetProps.CustomVisualStatusMatrix;
            k.WidgetProps.IgnoreExistingAppearance = e.WidgetProps.IgnoreExistingAppearance;
            k.WidgetProps.BackgroundPosition = e.WidgetProps.BackgroundPosition;
            k.WidgetProps.BackgroundOffsetX = e.WidgetProps.BackgroundOffsetX;
            k.WidgetProps.BackgroundOffsetY = e.WidgetProps.BackgroundOffsetY;
            k.WidgetProps.PositionAnchor = e.WidgetProps.PositionAnchor;
            k.WidgetProps.AutoRotate = e.WidgetProps.AutoRotate;
            k.WidgetProps.UseLegacyVisualStyle = e.WidgetProps.UseLegacyVisualStyle;
            k.WidgetProps.CustomText.Assign(e.WidgetProps.CustomText);

            // The count is set on k before the loop, which then writes k's per-page flags 0 to
            // count-1 from e. When the count is 0 or less, the if guard stops the do-while from
            // running even once.
            k.WidgetProps.ShowOnAllPages = e.WidgetProps.ShowOnAllPages;
            k.WidgetProps.PagesToPlaceOnCount = e.WidgetProps.PagesToPlaceOnCount;
            int lastIndex = e.WidgetProps.PagesToPlaceOnCount - 1;
            int index = 0;
            if (index <= lastIndex)
                do
                {
                    k.WidgetProps[index] = e.WidgetProps[index];
                    index++;
                } while (index != lastIndex + 1);

            // For a public-key handler, the raw signature contents are cloned into esu. For any
            // other handler, esu is set to an empty array, and G is left unchanged.
            if (e.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
            {
                esu = SBBufferUtils.__Global.CloneArray((e.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler).SignatureContents);
                if (e.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
                {
                    // Example: a baseline-T signature whose CMS holds at least one signature,
                    // where the first one's policy has Included true, gives G = 2. With no CMS
                    // signatures, or Included false, it gives G = 1.
                    if ((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == PAdESSignatureTypes.ptPAdESBaselineProfileB)
                        G = 0;
                    else
                    if ((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == PAdESSignatureTypes.ptPAdESBaselineProfileT)
                        G = ((((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS.SignatureCount > 0) &&
                              (e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS[0].SignaturePolicy.Included == true)
                              ? 2
                              : 1);
                    else
                    if ((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == PAdESSignatureTypes.ptPAdESBaselineProfileLT)
                        G = 4;
                }
                else
                    G = 0;
            }
            else
                esu = SBUtils.__Global.EmptyArray();
        }
        /// <summary>
        /// Writes the stored values onto signature e, which is being created in document i. The
        /// flag l turns on the rule that a negative offset counts back from the first page's edge.
        /// p is optional and supplies the page list, a flag for automatic positioning, and a font
        /// name.
        /// </summary>
        public void U(SBPDF.TElPDFSignature e, SBPDF.TElPDFDocument i, bool l, oRd p)
        {
            e.AuthorName = k.AuthorName;
            e.Invisible = k.Invisible;
            e.Location = k.Location;
            e.Reason = k.Reason;
            e.SignatureName = k.SignatureName;
            e.ContactInfo = k.ContactInfo;
            e.AllowedChanges = k.AllowedChanges;
            e.EmptyField = k.EmptyField;
            e.CustomData = SBBufferUtils.__Global.CloneArray(k.CustomData);
            e.SigningTime = k.SigningTime;
            if (t)
                e.SignatureType = 2;
            e.WidgetProps.AlgorithmInfo = k.WidgetProps.AlgorithmInfo;
            e.WidgetProps.AutoFontSize = k.WidgetProps.AutoFontSize;
            e.WidgetProps.AutoSize = k.WidgetProps.AutoSize;
            e.WidgetProps.AutoPos = k.WidgetProps.AutoPos;
            e.WidgetProps.AutoStretchBackground = k.WidgetProps.AutoStretchBackground;
            e.WidgetProps.Header = k.WidgetProps.Header;
            e.WidgetProps.Height = k.WidgetProps.Height;
            e.WidgetProps.Width = k.WidgetProps.Width;
            e.WidgetProps.Locked = k.WidgetProps.Locked;
            e.WidgetProps.LockedContents = k.WidgetProps.LockedContents;
            e.WidgetProps.NoRotate = k.WidgetProps.NoRotate;
            e.WidgetProps.NoView = k.WidgetProps.NoView;
            e.WidgetProps.NoZoom = k.WidgetProps.NoZoom;
            e.WidgetProps.Print = k.WidgetProps.Print;
            e.WidgetProps.ReadOnly = k.WidgetProps.ReadOnly;
            e.WidgetProps.ToggleNoView = k.WidgetProps.ToggleNoView;
            e.WidgetProps.ShowTimestamp = k.WidgetProps.ShowTimestamp;
            e.WidgetProps.SignerInfo = k.WidgetProps.SignerInfo;
            // Example: OffsetX -100 with a first page 612 wide gives 512. If the document has no
            // page info, the value becomes +100. When l is false, a negative offset is copied
            // unchanged.
            if (k.WidgetProps.OffsetX < 0 && l)
            {
                if (i.PageInfoCount > 0)
                    e.WidgetProps.OffsetX = i[0].Width + k.WidgetProps.OffsetX;
                else
                    e.WidgetProps.OffsetX = -k.WidgetProps.OffsetX;
            }
            else
                e.WidgetProps.OffsetX = k.WidgetProps.OffsetX;
            if (k.WidgetProps.OffsetY < 0 && l)
            {
                if (i.PageInfoCount > 0)
                    e.WidgetProps.OffsetY = i[0].Height + k.WidgetProps.OffsetY;
                else
                    e.WidgetProps.OffsetY = -k.WidgetProps.OffsetY;
            }
            else
                e.WidgetProps.OffsetY = k.WidgetProps.OffsetY;
            // This test reads k's stored offsets, not the adjusted values written above. So a
            // negative offset that was converted to a positive one does not by itself turn AutoPos
            // off. The low byte of p.w being nonzero also turns it off.
            if ((k.WidgetProps.OffsetX > 0) || (k.WidgetProps.OffsetY > 0) || (p != null && (((byte)(p.w))) != 0))
                e.WidgetProps.AutoPos = false;
            // An explicit positive width or height turns automatic sizing off. Otherwise the
            // AutoSize value copied from k stays.
            if ((k.WidgetProps.Width > 0) || (k.WidgetProps.Height > 0))
                e.WidgetProps.AutoSize = false;
            e.WidgetProps.TitleFontSize = k.WidgetProps.TitleFontSize;
            e.WidgetProps.TimestampFontSize = k.WidgetProps.TimestampFontSize;
            e.WidgetProps.SectionTitleFontSize = k.WidgetProps.SectionTitleFontSize;
            e.WidgetProps.SectionTextFontSize = k.WidgetProps.SectionTextFontSize;
            e.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(k.WidgetProps.Background.Data);
            e.WidgetProps.Background.Width = k.WidgetProps.Background.Width;
            e.WidgetProps.Background.Height = k.WidgetProps.Background.Height;
            e.WidgetProps.Background.ImageType = k.WidgetProps.Background.ImageType;
            e.WidgetProps.Background.ColorSpaceType = k.WidgetProps.Background.ColorSpaceType;
            e.WidgetProps.Background.BitsPerComponent = k.WidgetProps.Background.BitsPerComponent;
            e.WidgetProps.Background.Interpolate = k.WidgetProps.Background.Interpolate;
            e.WidgetProps.BackgroundStyle = k.WidgetProps.BackgroundStyle;
            e.WidgetProps.StretchX = k.WidgetProps.StretchX;
            e.WidgetProps.StretchY = k.WidgetProps.StretchY;
            e.WidgetProps.Rotate = k.WidgetProps.Rotate;
            e.WidgetProps.SignerCaption = k.WidgetProps.SignerCaption;
            e.WidgetProps.AlgorithmCaption = k.WidgetProps.AlgorithmCaption;
            e.WidgetProps.DateCaptionFormat = k.WidgetProps.DateCaptionFormat;
            e.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(k.WidgetProps.CustomAppearance);
            e.WidgetProps.HideDefaultText = k.WidgetProps.HideDefaultText;
            e.WidgetProps.CompressWidgetData = k.WidgetProps.CompressWidgetData;
            e.WidgetProps.CustomBackgroundContentStream = k.WidgetProps.CustomBackgroundContentStream;
            e.WidgetProps.ShowVisualStatus = k.WidgetProps.ShowVisualStatus;
            e.WidgetProps.CustomVisualStatusMatrix = k.WidgetProps.CustomVisualStatusMatrix;
            e.WidgetProps.IgnoreExistingAppearance = k.WidgetProps.IgnoreExistingAppearance;
            e.WidgetProps.BackgroundPosition = k.WidgetProps.BackgroundPosition;
            e.WidgetProps.BackgroundOffsetX = k.WidgetProps.BackgroundOffsetX;
            e.WidgetProps.BackgroundOffsetY = k.WidgetProps.BackgroundOffsetY;
            e.WidgetProps.PositionAnchor = k.WidgetProps.PositionAnchor;
            e.WidgetProps.AutoRotate = k.WidgetProps.AutoRotate;
            e.WidgetProps.UseLegacyVisualStyle = k.WidgetProps.UseLegacyVisualStyle;
            e.WidgetProps.CustomText.Assign(k.WidgetProps.CustomText);
            // The mask image is copied only when k has mask data. Otherwise e's mask properties
            // are left as they were.
            byte[] maskData = k.WidgetProps.Background.MaskImage.Data;
            if ((maskData == null ? 0 : (maskData).Length) > 0)
            {
                e.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(k.WidgetProps.Background.MaskImage.Data);
                e.WidgetProps.Background.MaskImage.Width = k.WidgetProps.Background.MaskImage.Width;
                e.WidgetProps.Background.MaskImage.Height = k.WidgetProps.Background.MaskImage.Height;
                e.WidgetProps.Background.MaskImage.ImageType = k.WidgetProps.Background.MaskImage.ImageType;
                e.WidgetProps.Background.MaskImage.ColorSpaceType = k.WidgetProps.Background.MaskImage.ColorSpaceType;
                e.WidgetProps.Background.MaskImage.BitsPerComponent = k.WidgetProps.Background.MaskImage.BitsPerComponent;
                e.WidgetProps.Background.MaskImage.Interpolate = k.WidgetProps.Background.MaskImage.Interpolate;
            }
            // With no p, the page flags and fonts already on e stay untouched.
            if (p != null)
            {
                int lastIndex, index;
                // "all" or "*", in any letter case, sets every per-page flag and ShowOnAllPages.
                if ((SBStrUtils.__Global.StringEqualsIgnoreCase(p.f, "all")) || SBStrUtils.__Global.StringEqualsIgnoreCase(p.f, "*"))
                {
                    lastIndex = e.WidgetProps.PagesToPlaceOnCount - 1;
                    index = 0;
                    if (index <= lastIndex)
                        do
                        {
                            e.WidgetProps[index] = true;
                            index++;
                        } while (index != lastIndex + 1);
                    e.WidgetProps.ShowOnAllPages = true;
                }
                else
                {
                    // The list is lowercased, then "first" becomes 0 and "last" becomes the count
                    // minus 1. Example: with 5 pages, "First,Last" becomes "0,4" before Hl.NJ
                    // turns it into indices.
                    string pageList = SBStrUtils.__Global.StringToLower(p.f);
                    pageList = SBStrUtils.__Global.StringReplace(pageList, "first", "0");
                    pageList = SBStrUtils.__Global.StringReplace(pageList, "last", SBStrUtils.__Global.IntToStr(e.WidgetProps.PagesToPlaceOnCount - 1));
                    int[] pages = Hl.NJ(pageList);
                    // When indices come back, all flags are cleared first, then each index within
                    // 0 to count-1 is set. Out-of-range indices are skipped. If none was in range,
                    // or no indices came back at all, ShowOnAllPages is switched off. In the
                    // second case the existing flags are left as they are.
                    if ((pages == null ? 0 : (pages).Length) > 0)
                    {
                        lastIndex = e.WidgetProps.PagesToPlaceOnCount - 1;
                        index = 0;
                        if (index <= lastIndex)
                            do
                            {
                                e.WidgetProps[index] = false;
                                index++;
                            } while (index != lastIndex + 1);
                        bool placed = false;
                        lastIndex = ((pages == null ? 0 : (pages).Length) - 1);
                        index = 0;
                        if (index <= lastIndex)
                            do
                            {
                                if ((pages[index] >= 0) && (pages[index] < e.WidgetProps.PagesToPlaceOnCount))
                                {
                                    e.WidgetProps[pages[index]] = true;
                                    placed = true;
                                }
                                index++;
                            } while (index != lastIndex + 1);
                        if (!placed)
                            e.WidgetProps.ShowOnAllPages = false;
                    }
                    else
                        e.WidgetProps.ShowOnAllPages = false;
                }
                // When Hl.NV(p.esj) is false, a simple font with that base name is added to the
                // widget, and automatic encoding adjustment is turned on.
                if (!Hl.NV(p.esj))
                {
                    e.WidgetProps.AutoAdjustEncoding = true;
                    SBPDF.TElPDFSimpleFont font = new SBPDF.TElPDFSimpleFont();
                    font.BaseFont = p.esj;
                    e.WidgetProps.AddFont(font);
                }
            }
        }
        /// <summary>
        /// Returns a new instance with the constructor defaults, not a copy. wK does the copying.
        /// </summary>
        public override Hq Ne()
        {
            return new oRY();
        }
        /// <summary>
        /// If e is not an oRY, Hl.ti is called before anything else. Values go through the paired
        /// getters and setters, so the setters' rules apply again: D masks the allowed changes, a
        /// reparses the policy OID and may call Hl.x, and nn reparses u. The remaining fields are
        /// assigned directly.
        /// </summary>
        public override void wK(Hq e)
        {
            oRY target = this;
            if (!(e is oRY)) Hl.ti();
            target.L((e as oRY).UT());
            target.O((e as oRY).UA());
            target.q((e as oRY).Ug());
            target.S((e as oRY).UC());
            target.x((e as oRY).Uz());
            target.P((e as oRY).bw());
            target.y((e as oRY).bU());
            target.D((e as oRY).bb());
            target.b((e as oRY).bx());
            target.E((e as oRY).bY());
            target.j((e as oRY).bL());
            target.a((e as oRY).bh());
            target.nt((e as oRY).bV());
            target.nn((e as oRY).bR());
            target.nV((e as oRY).bM());
            target.nq((e as oRY).bd());
            target.nS((e as oRY).bO());
            target.nx((e as oRY).bK());
            esq = (e as oRY).esq;
            esr = (e as oRY).esr;
            // c returns the source's k, so this copies the source's signing time.
            k.SigningTime = (e as oRY).c.SigningTime;
            ess = (e as oRY).ess;
            esw = (e as oRY).esw;
            est = (e as oRY).est;
            // Cloned so that the two instances do not share the signature-contents buffer.
            esu = SBBufferUtils.__Global.CloneArray((e as oRY).esu);
            esx = (e as oRY).esx;
            Y = (e as oRY).Y;
            esy = (e as oRY).esy;
            esz = (e as oRY).esz;
            etb = (e as oRY).etb;
        }
        /// <summary>
        /// Overloads share names but not targets. L() reads Reason while L(string) writes
        /// AuthorName, x() reads Location while x(string) writes SignatureName, and b() reads
        /// AuthorName while b(bool) writes EmptyField.
        /// </summary>
        public string b() { return k.AuthorName; }
        public void L(string e) { k.AuthorName = e; }
        public string x() { return k.Location; }
        public void O(string e) { k.Location = e; }
        public string L() { return k.Reason; }
        public void q(string e) { k.Reason = e; }
        public string h() { return esn; }
        public void S(string e) { esn = e; }
        public string R() { return k.SignatureName; }
        public void x(string e) { k.SignatureName = e; }
        public string F() { return k.FullSignatureName; }
        public int O() { return G; }
        /// <summary>
        /// Stores the level as given, with no range check. n is the only method here that derives
        /// it.
        /// </summary>
        public void P([He("PDFSignatureLevel")] int e) { G = e; }
        public string j() { return k.ContactInfo; }
        public void y(string e) { k.ContactInfo = e; }
        public int E() { return k.AllowedChanges; }
        /// <summary>
        /// Only bits 1 and 2 are kept. Example: 7 is stored as 3, and 4 is stored as 0.
        /// </summary>
        public void D([He("PDFSignatureAllowedChange")] int e)
        {
            short i = 0;
            if ((e & 1) != 0)
                i |= 1;
            if ((e & 2) != 0)
                i |= 2;
            k.AllowedChanges = i;
        }
        public bool T() { return k.EmptyField; }
        public void b(bool e) { k.EmptyField = e; }
        public byte[] z() { return k.CustomData; }
        public void E(byte[] e) { k.CustomData = SBBufferUtils.__Global.CloneArray(e); }
        public bool Uw() { return t; }
        public void j(bool e) { t = e; }
        /// <summary>
        /// An empty or null OID gives an empty string rather than a parse.
        /// </summary>
        public string UU() {
            byte[] policy = eso;
            return (policy == null ? 0 : (policy).Length) > 0 ? SBStrUtils.__Global.OIDToStr(eso) : "";
        }
        /// <summary>
        /// Null or empty text stores the result of Hl.tC(). Text that StrToOID rejects is reported
        /// through Hl.x with the message shown, and eso keeps its previous value.
        /// </summary>
        public void a(string e) {
            try
            {
                string value = e;
                if ((value == null ? 0 : (value).Length) == 0)
                    eso = Hl.tC();
                else
                    eso = SBStrUtils.__Global.StrToOID(e);
            }
            catch (Exception)
            {
                Hl.x(1048580, "Invalid PolicyID value");
            }
        }
        public string Ub() { return esp; }
        public void nt(string e) { esp = e; }
        /// <summary>
        /// A null u is passed with length 0.
        /// </summary>
        public string Ux() { return Hl.R(u, 0, u == null ? 0 : u.Length); }
        public void nn(string e)
        {
            try
            {
                u = Hl.tJ(e);
            }
            catch (Exception)
            {
                u = Hl.tC();
            }
        }
        public byte[] UY() { return esu; }
        public int UL() { return esq; }
        public string Uh() { return esr; }
        /// <summary>
        /// The signing time is converted to text by Hl.Ne, and the setter below parses it back with
        /// Hl.No.
        /// </summary>
        public string UV() { return Hl.Ne(k.SigningTime); }
        public void nL(string e) { k.SigningTime = Hl.No(e); }
        public string UR() { return Hl.Ne(ess); }
        public bool UF() { return esw; }
        public string UM() { return est; }
        /// <summary>
        /// When Hl.NV(e) is true, the value falls back to "SHA256", the same as the constructor's
        /// default.
        /// </summary>
        public void nO(string e) { if (Hl.NV(e)) est = "SHA256"; else est = e; }
        /// <summary>
        /// esz and esy are not returned as they are stored. They are converted by Zw.F and Zw.b.
        /// </summary>
        public int Ud() { return Zw.F(esz); }
        public int UO() { return Zw.b(esy); }
        public int UK() { return esx; }
        public string UN() { return Y; }
        /// <summary>
        /// The constructor sets this to -1. This class declares no setter for it.
        /// </summary>
        public int Uj() { return esv; }
        public int Ui() { return k.WidgetProps.Height; }

        public void nV(int e) { k.WidgetProps.Height = e; }
        public int Us() { return k.WidgetProps.Width; }
        public void nq(int e) { k.WidgetProps.Width = e; }
        public int UE() { return k.WidgetProps.OffsetX; }
        public void nS(int e) { k.WidgetProps.OffsetX = e; }
        public int Up() { return k.WidgetProps.OffsetY; }
        public void nx(int e) { k.WidgetProps.OffsetY = e; }
        /// <summary>
        /// An invisible signature reports -1 instead of its page number.
        /// </summary>
        public int UQ() {
            return k.Invisible ? (-1) : k.Page;
        }
        /// <summary>
        /// These forwarders expose the same values under the names wK reads from the source.
        /// </summary>
        public string UT() { return b(); }
        public string UA() { return x(); }
        public string Ug() { return L(); }
        public string UC() { return h(); }
        public string Uz() { return R(); }
        /// <summary>
        /// Forwards to x(string), so it sets SignatureName, not Location.
        /// </summary>
        public void nP(string e) { x(e); }
        public int bw() { return O(); }
        public string bU() { return j(); }
        public int bb() { return E(); }
        public bool bx() { return T(); }
        public byte[] bY() { return z(); }
        public bool bL() { return Uw(); }
        public string bh() { return UU(); }
        public string bV() { return Ub(); }
        public string bR() { return Ux(); }
        public string bF() { return UM(); }
        public int bM() { return Ui(); }
        public int bd() { return Us(); }
        public int bO() { return UE(); }
        public int bK() { return Up(); }
        /// <summary>
        /// Defaults: SHA256 as the hash name, chain unvalidated, esx 1, esv -1, and empty arrays
        /// and strings instead of nulls.
        /// </summary>
        public oRY()
            : base()
        {
            k = new SBPDF.TElPDFSignature(null);
            esn = "";
            G = (int)(0);
            t = false;
            eso = SBUtils.__Global.EmptyArray();
            esp = "";
            u = SBUtils.__Global.EmptyArray();
            esq = (int)(0);
            esr = "";
            ess = SBDateUtils.__Global.EmptyDateTime();
            est = "SHA256";
            esu = SBUtils.__Global.EmptyArray();
            esv = (int)(-1);
            esw = false;
            etb = false;
            esx = 1;
            Y = "";
            esy = SBX509.TSBCertificateValidity.cvChainUnvalidated;
            esz = (int)(0);
            eta = false;
        }
        /// <summary>
        /// Apart from esq and esu, which n also sets, these fields are assigned in this class only
        /// by the constructor and by wK. Everywhere else in this class they are only read, through
        /// the getters above.
        /// </summary>
        public int esq;
        public string esr;
        public DateTime ess;
        public string est;
        public byte[] esu;
        public int esv;
        public bool esw;
        public int esx;
        public string Y;
        public SBX509.TSBCertificateValidity esy;
        public int esz;
        public bool eta;
        /// <summary>
        /// Exposes the backing signature itself, so changes made through c show up in every getter
        /// that reads k.
        /// </summary>
        [fH(false)]
        public SBPDF.TElPDFSignature c { get { return k; } }
        public bool etb;
    }
    /// <summary>
    /// Typed list of oRY items. NK creates its elements as oRY, and a casts the result of E back to
    /// oRY.
    /// </summary>
    [fw("PDFSignatureList", "PDFSignature")]
    public class oRT : Hm, System.Collections.IList
    {
        public override Hm No()
        {
            return new oRT();
        }
        public override Hq NK()
        {
            return new oRY();
        }
        public oRY a(int e)
        {
            oRT list = this;
            return (oRY)list.E(e);
        }
        public override void NV()
        {
            base.NV();
        }
        /// <summary>
        /// If e is not an oRT, Hl.ti is called before the base class copy runs.
        /// </summary>
        public override void wC(Hm e)
        {
            if (!(e is oRT)) Hl.ti();
            base.wC(e);
        }

    }
}
#pragma warning restore 1591

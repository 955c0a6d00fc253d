/*
 * Wraps an SBPDF.TElPDFSignature held in drg and exposes its fields and widget appearance settings
 * as get and set methods over plain strings, ints, bools and byte arrays. N loads a signature into
 * drg and also derives extra state into fields: coverage end, signature level, a page list string
 * and signature contents. k writes drg and that state onto a target signature. On the way it
 * resolves negative widget offsets against the first page size and turns the page list string into
 * per-page flags. Wp copies another instance through its getter and setter pairs, which is what
 * most of the one-line forwarders near the end of the class supply.
 */
using System;

namespace sbx200m
{
    [lY("PDFSignature", 2049, "")]
    public class WAO : le
    {
        /// <summary>
        /// Handlers combined by Vt. cL invokes them with this instance once the background bytes
        /// and style have been updated.
        /// </summary>
        public ee A;

        /// <summary>
        /// The wrapped signature that most getters and setters read and write directly. It is
        /// created in the constructor with a null argument, filled by N and copied onto a target by
        /// k. MS passes it by reference to lj.MY, and that is the only place besides the
        /// constructor where it is reassigned.
        /// </summary>
        public SBPDF.TElPDFSignature drg;
        /// <summary>
        /// Plain string read by U and written by w; empty after construction and copied by Wp.
        /// </summary>
        public string i;
        /// <summary>
        /// Signature level, either stored as given by g or derived by N from the security handler
        /// as 0, 1, 2 or 4. N leaves it unchanged when the handler matches none of its branches.
        /// </summary>
        public int drh;
        /// <summary>
        /// True when N saw SignatureType 2. k writes SignatureType 2 to the target only when this
        /// is true; otherwise it leaves the target's type as it was.
        /// </summary>
        public bool Y;
        /// <summary>
        /// Policy identifier kept in binary OID form; wI and dc convert it to and from dotted text.
        /// </summary>
        public byte[] dri;
        public string F;
        /// <summary>
        /// Bytes that dE fills from a string through lj.DQ, or from lj.g() when that call throws.
        /// wF turns the whole array back into a string with lj.n.
        /// </summary>
        public byte[] V;
        /// <summary>
        /// Taken from CoverageEndsAt in N, or -1 when reading or casting that value throws; read by
        /// wV.
        /// </summary>
        public int u;
        public string T;
        /// <summary>
        /// Read as text through wQ via lj.MG; starts as EmptyDateTime.
        /// </summary>
        public System.DateTime m;
        public bool G;
        /// <summary>
        /// Hash algorithm name. SHA256 is both the constructor default and the value dX stores
        /// whenever lj.MA reports its argument true.
        /// </summary>
        public string drj;
        /// <summary>
        /// Signature contents of a public-key security handler, turned into a string with
        /// BinaryToString by N. Empty when the handler is of any other kind.
        /// </summary>
        public string r;
        /// <summary>
        /// Exposed through wX and the ed_ property; starts at 1, while q and B start at 0.
        /// </summary>
        public int v;
        /// <summary>
        /// Starts as cvChainUnvalidated; we and the R property map it to an int through Zk.Mt.
        /// </summary>
        public SBX509.TSBCertificateValidity drk;
        /// <summary>
        /// Returned by wJ only after mapping through Zk.Mk; Wp copies the raw field.
        /// </summary>
        public int q;
        public string drl;
        /// <summary>
        /// Returned unchanged by Mz and the C property.
        /// </summary>
        public int B;

        public bool drm;
        /// <summary>
        /// Page number copied from the source in N and set by I; k writes it to the target's Page
        /// instead of using drg.
        /// </summary>
        public int drn;
        /// <summary>
        /// When true, k marks the target to show on all pages and ignores h. When false, k applies
        /// h to the target's per-page flags.
        /// </summary>
        public bool n;
        /// <summary>
        /// Comma-separated page list, built by N from the per-page flags or set by Vd. Besides
        /// numbers, k accepts the word all and the words first and last.
        /// </summary>
        public string h;
        /// <summary>
        /// Font name. N resets it to empty, and k adds a simple font with this base name only when
        /// lj.MA(dro) is false.
        /// </summary>
        public string dro;

        /// <summary>
        /// Loads signature a into drg field by field. Besides the plain copies it derives u, Y,
        /// drn, n, h and r and clears dro, so those always describe the last signature passed in.
        /// drh is the exception: it keeps its previous value when the handler matches none of the
        /// branches at the end.
        /// </summary>
        public void N /* MarshalSignature */(SBPDF.TElPDFSignature a)
        {
            drg.AuthorName = a.AuthorName;
            drg.Invisible = a.Invisible;
            drg.Location = a.Location;
            drg.Reason = a.Reason;
            drg.SignatureName = a.SignatureName;
            drg.FullSignatureName = a.FullSignatureName;
            drg.ContactInfo = a.ContactInfo;
            drg.AllowedChanges = a.AllowedChanges;
            drg.EmptyField = a.EmptyField;
            // CustomData, Background.Data and CustomAppearance are passed through CloneArray
            // rather than assigned directly, both here and in k.
            drg.CustomData = SBUtils.__Global.CloneArray(a.CustomData);
            drg.SigningTime = a.SigningTime;

            try
            {
                // The cast sits in a try, so any exception while reading or converting
                // CoverageEndsAt yields -1 instead of leaving N.
                u = (int)(a.CoverageEndsAt);
            }
            catch (Exception)
            {
                u = -1;
            }

            // Only SignatureType 2 sets the flag; every other type gives false.
            Y = a.SignatureType == 2;

            drg.WidgetProps.AlgorithmInfo = a.WidgetProps.AlgorithmInfo;
            drg.WidgetProps.AutoText = a.WidgetProps.AutoText;
            drg.WidgetProps.AutoFontSize = a.WidgetProps.AutoFontSize;
            drg.WidgetProps.AutoSize = a.WidgetProps.AutoSize;
            drg.WidgetProps.AutoPos = a.WidgetProps.AutoPos;
            drg.WidgetProps.AutoStretchBackground = a.WidgetProps.AutoStretchBackground;
            drg.WidgetProps.Header = a.WidgetProps.Header;
            drg.WidgetProps.Height = a.WidgetProps.Height;
            drg.WidgetProps.Width = a.WidgetProps.Width;
            drg.WidgetProps.Locked = a.WidgetProps.Locked;
            drg.WidgetProps.LockedContents = a.WidgetProps.LockedContents;
            drg.WidgetProps.NoRotate = a.WidgetProps.NoRotate;
            drg.WidgetProps.NoView = a.WidgetProps.NoView;
            drg.WidgetProps.NoZoom = a.WidgetProps.NoZoom;
            drg.WidgetProps.Print = a.WidgetProps.Print;
            drg.WidgetProps.ReadOnly = a.WidgetProps.ReadOnly;
            drg.WidgetProps.ToggleNoView = a.WidgetProps.ToggleNoView;
            drg.WidgetProps.ShowTimestamp = a.WidgetProps.ShowTimestamp;
            drg.WidgetProps.SignerInfo = a.WidgetProps.SignerInfo;
            drg.WidgetProps.OffsetX = a.WidgetProps.OffsetX;
            drg.WidgetProps.OffsetY = a.WidgetProps.OffsetY;
            drg.WidgetProps.TitleFontSize = a.WidgetProps.TitleFontSize;
            drg.WidgetProps.TimestampFontSize = a.WidgetProps.TimestampFontSize;
            drg.WidgetProps.SectionTitleFontSize = a.WidgetProps.SectionTitleFontSize;
            drg.WidgetProps.SectionTextFontSize = a.WidgetProps.SectionTextFontSize;
            drg.WidgetProps.Background.ImageType = a.WidgetProps.Background.ImageType;
            drg.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(a.WidgetProps.Background.Data);
            drg.WidgetProps.Background.Width = a.WidgetProps.Background.Width;
            drg.WidgetProps.Background.Height = a.WidgetProps.Background.Height;
            drg.WidgetProps.BackgroundStyle = a.WidgetProps.BackgroundStyle;
            drg.WidgetProps.StretchX = a.WidgetProps.StretchX;
            drg.WidgetProps.StretchY = a.WidgetProps.StretchY;
            drg.WidgetProps.Rotate = a.WidgetProps.Rotate;
            drg.WidgetProps.SignerCaption = a.WidgetProps.SignerCaption;
            drg.WidgetProps.AlgorithmCaption = a.WidgetProps.AlgorithmCaption;
            drg.WidgetProps.DateCaptionFormat = a.WidgetProps.DateCaptionFormat;
            drg.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(a.WidgetProps.CustomAppearance);
            drg.WidgetProps.HideDefaultText = a.WidgetProps.HideDefaultText;
            drg.WidgetProps.CompressWidgetData = a.WidgetProps.CompressWidgetData;
            drg.WidgetProps.CustomBackgroundContentStream = a.WidgetProps.CustomBackgroundContentStream;
            drg.WidgetProps.ShowVisualStatus = a.WidgetProps.ShowVisualStatus;
            drg.WidgetProps.CustomVisualStatusMatrix = a.WidgetProps.CustomVisualStatusMatrix;
            drg.WidgetProps.IgnoreExistingAppearance = a.WidgetProps.IgnoreExistingAppearance;
            // CustomText is filled through Assign on drg's own list rather than by taking the
            // source's reference.
            drg.WidgetProps.CustomText.Assign(a.WidgetProps.CustomText);

            drn = a.Page;
            n = a.WidgetProps.ShowOnAllPages;
            // h starts empty and stays empty when ShowOnAllPages is set or the source has no page
            // slots.
            h = "";
            if (!n && a.WidgetProps.PagesToPlaceOnCount > 0)
            {
                // Slots 0 to count-2 are added only if their flag is set. The last index, count-1,
                // is appended without a trailing comma only if its flag is set; otherwise the
                // trailing comma is dropped. With 4 slots and flags on 0 and 2, h becomes slot 0,
                // then slot 2.
                int i = a.WidgetProps.PagesToPlaceOnCount - 2;
                for (int j = 0; j <= i; ++j)
                    if (a.WidgetProps[j])
                        h += lj.DD(j) + ",";

                // The last slot is handled apart from the loop so no comma follows it. With a
                // single slot the loop runs zero times, because its bound is -1, and only this
                // check applies.
                if (a.WidgetProps[a.WidgetProps.PagesToPlaceOnCount - 1])
                    h += lj.DD(a.WidgetProps.PagesToPlaceOnCount - 1);
                else if (h.Length > 0)
                    h = h.Substring(0, h.Length - 1);
            }

            // The font name is never read from the source signature, so it stays empty after N
            // until Vc sets it.
            dro = "";

            // Only a public-key handler supplies signature contents and a level. For any other
            // handler r becomes empty and drh keeps its previous value.
            if (a.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
            {
                r = SBUtils.__Global.BinaryToString((a.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler).SignatureContents);

                // A plain public-key handler gives level 0, while an advanced handler takes its
                // level from the PAdES type. For the enhanced type the level is 2 only when the
                // CMS holds at least one signature and the first one's policy is included;
                // otherwise it is 1. The count check keeps CMS[0] from being read on an empty
                // list. Any other PAdES type leaves drh untouched.
                if (a.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
                {
                    if ((a.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
                        drh = 0;
                    else
                        if ((a.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastEnhanced)
                        drh = (((a.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS.SignatureCount > 0) &&
                                (a.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS[0].SignaturePolicy.Included) ? 2 : 1;
                    else
                    if ((a.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp)
                        drh = 4;
                }
                else
                    drh = 0;
            }
            else
                r = "";
        }

        /// <summary>
        /// Writes the state held here onto signature a, largely mirroring N, with e supplying page
        /// sizes and j enabling the negative-offset rule. Every value comes from drg or the fields,
        /// so call it after N or the setters have filled this instance. FullSignatureName, which N
        /// reads, is not written to a.
        /// </summary>
        public void k /* UnmarshalSignature */(SBPDF.TElPDFSignature a, SBPDF.TElPDFDocument e, bool j)
        {
            a.AuthorName = drg.AuthorName;
            a.Invisible = drg.Invisible;
            a.Location = drg.Location;
            a.Reason = drg.Reason;
            a.SignatureName = drg.SignatureName;
            a.ContactInfo = drg.ContactInfo;
            a.AllowedChanges = drg.AllowedChanges;
            a.Page = drn;
            a.EmptyField = drg.EmptyField;
            a.CustomData = SBUtils.__Global.CloneArray(drg.CustomData);
            a.SigningTime = drg.SigningTime;

            // A false Y leaves the target's existing SignatureType in place rather than resetting
            // it.
            if (Y)
                a.SignatureType = 2;

            a.WidgetProps.AlgorithmInfo = drg.WidgetProps.AlgorithmInfo;
            a.WidgetProps.AutoText = drg.WidgetProps.AutoText;
            a.WidgetProps.AutoFontSize = drg.WidgetProps.AutoFontSize;
            a.WidgetProps.AutoSize = drg.WidgetProps.AutoSize;
            a.WidgetProps.AutoPos = drg.WidgetProps.AutoPos;
            a.WidgetProps.AutoStretchBackground = drg.WidgetProps.AutoStretchBackground;
            a.WidgetProps.Header = drg.WidgetProps.Header;
            a.WidgetProps.Height = drg.WidgetProps.Height;
            a.WidgetProps.Width = drg.WidgetProps.Width;
            a.WidgetProps.Locked = drg.WidgetProps.Locked;
            a.WidgetProps.LockedContents = drg.WidgetProps.LockedContents;
            a.WidgetProps.NoRotate = drg.WidgetProps.NoRotate;
            a.WidgetProps.NoView = drg.WidgetProps.NoView;
            a.WidgetProps.NoZoom = drg.WidgetProps.NoZoom;
            a.WidgetProps.Print = drg.WidgetProps.Print;
            a.WidgetProps.ReadOnly = drg.WidgetProps.ReadOnly;
            a.WidgetProps.ToggleNoView = drg.WidgetProps.ToggleNoView;
            a.WidgetProps.ShowTimestamp = drg.WidgetProps.ShowTimestamp;
            a.WidgetProps.SignerInfo = drg.WidgetProps.SignerInfo;

            // With j set, a negative offset is counted back from the far edge of the first page:
            // width 612 and OffsetX -100 give 512. With no page info the sign is simply dropped,
            // giving 100. A zero or positive offset, or j false, is copied unchanged.
            if (drg.WidgetProps.OffsetX < 0 && j)
            {
                if (e.PageInfoCount > 0)
                    a.WidgetProps.OffsetX = e[0].Width + drg.WidgetProps.OffsetX;
                else
                    a.WidgetProps.OffsetX = -drg.WidgetProps.OffsetX;
            }
            else
                a.WidgetProps.OffsetX = drg.WidgetProps.OffsetX;

            // Same rule vertically against the first page height: height 792 and OffsetY -50 give
            // 742, or 50 when the document has no page info.
            if (drg.WidgetProps.OffsetY < 0 && j)
            {
                if (e.PageInfoCount > 0)
                    a.WidgetProps.OffsetY = e[0].Height + drg.WidgetProps.OffsetY;
                else
                    a.WidgetProps.OffsetY = -drg.WidgetProps.OffsetY;
            }
            else
                a.WidgetProps.OffsetY = drg.WidgetProps.OffsetY;

            a.WidgetProps.TitleFontSize = drg.WidgetProps.TitleFontSize;
            a.WidgetProps.TimestampFontSize = drg.WidgetProps.TimestampFontSize;
            a.WidgetProps.SectionTitleFontSize = drg.WidgetProps.SectionTitleFontSize;
            a.WidgetProps.SectionTextFontSize = drg.WidgetProps.SectionTextFontSize;
            a.WidgetProps.Background.ImageType = drg.WidgetProps.Background.ImageType;
            a.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(drg.WidgetProps.Background.Data);
            a.WidgetProps.Background.Width = drg.WidgetProps.Background.Width;
            a.WidgetProps.Background.Height = drg.WidgetProps.Background.Height;
            a.WidgetProps.BackgroundStyle = drg.WidgetProps.BackgroundStyle;
            a.WidgetProps.StretchX = drg.WidgetProps.StretchX;
            a.WidgetProps.StretchY = drg.WidgetProps.StretchY;
            a.WidgetProps.Rotate = drg.WidgetProps.Rotate;
            a.WidgetProps.SignerCaption = drg.WidgetProps.SignerCaption;
            a.WidgetProps.AlgorithmCaption = drg.WidgetProps.AlgorithmCaption;
            a.WidgetProps.DateCaptionFormat = drg.WidgetProps.DateCaptionFormat;
            a.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(drg.WidgetProps.CustomAppearance);
            a.WidgetProps.HideDefaultText = drg.WidgetProps.HideDefaultText;
            a.WidgetProps.CompressWidgetData = drg.WidgetProps.CompressWidgetData;
            a.WidgetProps.CustomBackgroundContentStream = drg.WidgetProps.CustomBackgroundContentStream;
            a.WidgetProps.ShowVisualStatus = drg.WidgetProps.ShowVisualStatus;
            a.WidgetProps.CustomVisualStatusMatrix = drg.WidgetProps.CustomVisualStatusMatrix;
            a.WidgetProps.IgnoreExistingAppearance = drg.WidgetProps.IgnoreExistingAppearance;
            a.WidgetProps.CustomText.Assign(drg.WidgetProps.CustomText);

            // The mask is copied only when drg holds mask bytes. Otherwise the target's own mask
            // data, size and type are left as they were.
            if ((drg.WidgetProps.Background.MaskImage.Data != null ? drg.WidgetProps.Background.MaskImage.Data.Length : 0) > 0)
            {
                a.WidgetProps.Background.MaskImage.Data = SBUtils.__Global.CloneArray(drg.WidgetProps.Background.MaskImage.Data);
                a.WidgetProps.Background.MaskImage.Width = drg.WidgetProps.Background.MaskImage.Width;
                a.WidgetProps.Background.MaskImage.Height = drg.WidgetProps.Background.MaskImage.Height;
                a.WidgetProps.Background.MaskImage.ImageType = drg.WidgetProps.Background.MaskImage.ImageType;
            }

            // n decides whether h is used at all. When n is true, the page list is skipped and the
            // target is marked to show on all pages.
            if (!n)
            {
                // The word all, in any letter case, switches on every page slot of the target and
                // leaves its ShowOnAllPages setting as it was.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(h, "all"))
                {
                    for (int i = 0; i <= (a.WidgetProps.PagesToPlaceOnCount - 1); ++i)
                        a.WidgetProps[i] = true;
                }
                else
                {
                    // Otherwise the list is lowercased and the words first and last are replaced
                    // by page indexes before lj.MQ turns it into integers. With 5 slots,
                    // first,last becomes 0,4 before parsing.
                    String str = SBStrUtils.__Global.StringToLower(h);

                    str = SBStrUtils.__Global.StringReplace(str, "first", "0");
                    str = SBStrUtils.__Global.StringReplace(str, "last", SBStrUtils.__Global.IntToStr(a.WidgetProps.PagesToPlaceOnCount - 1));

                    int[] arr = lj.MQ(str);

                    // When lj.MQ gives at least one number, every slot is cleared first so only
                    // listed pages end up set. Indexes below 0, or at or past the slot count, are
                    // skipped. If no listed index is in range, ShowOnAllPages is turned off and
                    // every slot stays cleared. An empty or null result also turns ShowOnAllPages
                    // off, without touching the slots.
                    if ((arr != null ? arr.Length : 0) > 0)
                    {
                        for (int i = 0; i <= (a.WidgetProps.PagesToPlaceOnCount - 1); ++i)
                            a.WidgetProps[i] = false;

                        Boolean found = false;

                        for (int i = 0; i <= ((arr != null ? arr.Length : 0) - 1); ++i)
                        {
                            if (arr[i] >= 0 && arr[i] < a.WidgetProps.PagesToPlaceOnCount)
                            {
                                a.WidgetProps[arr[i]] = true;
                                found = true;
                            }
                        }
                        if (!found)
                            a.WidgetProps.ShowOnAllPages = false;
                    }
                    else
                        a.WidgetProps.ShowOnAllPages = false;
                }
            }
            else
                a.WidgetProps.ShowOnAllPages = true;

            // Adding the font also turns on AutoAdjustEncoding for the widget. Neither happens
            // when lj.MA(dro) is true.
            if (!lj.MA(dro))
            {
                a.WidgetProps.AutoAdjustEncoding = true;
                SBPDF.TElPDFSimpleFont font = new SBPDF.TElPDFSimpleFont();
                font.BaseFont = dro;
                a.WidgetProps.AddFont(font);
            }
        }

        /// <summary>
        /// Override from le returning a new WAO in its constructor state; nothing is copied from
        /// this instance.
        /// </summary>
        public override le Mp()
        {
            return new WAO();
        }

        /// <summary>
        /// Copies another WAO into this one; lj.L is called when a is not a WAO. Most values go
        /// through a getter on the source and the matching setter here, so the setter rules still
        /// apply. J masks allowed changes to two bits, dc and dE reparse their text, and cL raises
        /// A. u, T, m, G, drj, r and the status fields are copied directly. SigningTime goes
        /// straight between the wrapped signatures through S.
        /// </summary>
        public override void /* Assign */ Wp(le a)
        {
            if (!(a is WAO))
                lj.L();

            d((a as WAO).FL());
            c((a as WAO).Fw());
            E((a as WAO).FI());
            f((a as WAO).FM());
            w((a as WAO).FF());
            L((a as WAO).FV());
            g((a as WAO).Fs());
            s((a as WAO).FU());
            J((a as WAO).FQ());
            I((a as WAO).FN());
            K((a as WAO).Fo());
            dN((a as WAO).FJ());
            dd((a as WAO).Fe());
            dc((a as WAO).FX());
            dV((a as WAO).FA());
            dE((a as WAO).FH());
            df((a as WAO).Ft());
            dw((a as WAO).Fk());
            dL((a as WAO).FC());
            dO((a as WAO).Fb());
            dM((a as WAO).FR());
            du((a as WAO).Fp());
            dg((a as WAO).FY());
            ds((a as WAO).Fz());
            dp((a as WAO).VL());
            dJ((a as WAO).Vw());
            dB((a as WAO).VI());
            dI((a as WAO).VM());
            dA((a as WAO).VF());
            dQ((a as WAO).VV());
            dK((a as WAO).Vs());
            dY((a as WAO).VU());
            dh((a as WAO).VQ());
            dR((a as WAO).VN());
            dZ((a as WAO).Vo());
            cN((a as WAO).VJ());
            cd((a as WAO).Ve());
            cc((a as WAO).VX());
            cV((a as WAO).VA());
            cE((a as WAO).VH());
            ct((a as WAO).Vd());
            cX((a as WAO).VG());
            cL((a as WAO).VC());
            cO((a as WAO).Vb());
            cM((a as WAO).VR());
            cu((a as WAO).Vp());
            cf((a as WAO).Vt());
            cw((a as WAO).Vk());
            cg((a as WAO).VY());
            cs((a as WAO).Vz());
            cp((a as WAO).sL());
            cJ((a as WAO).sw());
            cB((a as WAO).sI());
            cI((a as WAO).sM());
            cA((a as WAO).sF());
            cQ((a as WAO).sV());
            cK((a as WAO).ss());
            cY((a as WAO).sU());
            ch((a as WAO).sQ());
            cR((a as WAO).sN());
            cZ((a as WAO).so());
            VN((a as WAO).sJ());
            Vd((a as WAO).se());
            u = (a as WAO).u;
            T = (a as WAO).T;
            drg.SigningTime = (a as WAO).S.SigningTime;
            m = (a as WAO).m;
            G = (a as WAO).G;
            drj = (a as WAO).drj;
            r = (a as WAO).r;
            v = (a as WAO).v;
            drl = (a as WAO).drl;
            drk = (a as WAO).drk;
            q = (a as WAO).q;
            B = (a as WAO).B;
        }

        public string /* GetAuthorName */ L()
        {
            return drg.AuthorName;
        }

        public void d /* SetAuthorName */ (string a)
        {
            drg.AuthorName = a;
        }

        public bool /* GetInvisible */ w()
        {
            return drg.Invisible;
        }

        public void c /* SetInvisible */ (bool a)
        {
            drg.Invisible = a;
        }

        public string /* GetLocation */ I()
        {
            return drg.Location;
        }

        public void E /* SetLocation */ (string a)
        {
            drg.Location = a;
        }

        public string /* GetReason */ s()
        {
            return drg.Reason;
        }

        public void f /* SetReason */ (string a)
        {
            drg.Reason = a;
        }

        public string U()
        {
            return i;
        }

        public void w(string a)
        {
            i = a;
        }

        public string /* GetSignatureName */ N()
        {
            return drg.SignatureName;
        }

        public void L /* SetSignatureName */ (string a)
        {
            drg.SignatureName = a;
        }

        public string o /* GetFullSignatureName */()
        {
            return drg.FullSignatureName;
        }

        public int /* GetSignatureLevel */ J()
        {
            return drh;
        }

        /// <summary>
        /// Stores any int as given; only N limits the derived values to 0, 1, 2 or 4.
        /// </summary>
        public void g /* SetSignatureLevel */ ([lk("PDFSignatureLevel")] int a)
        {
            drh = a;
        }

        public string /* GetContactInfo */ H()
        {
            return drg.ContactInfo;
        }

        public void s /* SetContactInfo */ (string a)
        {
            drg.ContactInfo = a;
        }

        public int /* GetAllowedChanges */ d()
        {
            return drg.AllowedChanges;
        }

        /// <summary>
        /// Keeps only bits 1 and 2 of the value and stores them as a short, dropping every other
        /// bit. For example, 7 stores 3 and 4 stores 0.
        /// </summary>
        public void J /* SetAllowedChanges */ ([lk("PDFSignatureAllowedChange")] int a)
        {
            short b = 0;
            if ((a & 1) != 0)
                b = (short)(b | 0x01);

            if ((a & 2) != 0)
                b = (short)(b | 0x02);

            drg.AllowedChanges = b;
        }

        public int /* GetPage */ b()
        {
            return drn;
        }

        public void I /* SetPage */ (int a)
        {
            drn = a;
        }

        public bool /* GetEmptyField */ z()
        {
            return drg.EmptyField;
        }

        public void K /* SetEmptyField */ (bool a)
        {
            drg.EmptyField = a;
        }

        public byte[] /* GetCustomData */ wL()
        {
            return drg.CustomData;
        }

        public void dN /* SetCustomData */ (byte[] a)
        {
            drg.CustomData = SBUtils.__Global.CloneArray(a);
        }

        public bool ww()
        {
            return Y;
        }

        public void dd(bool a)
        {
            Y = a;
        }

        /// <summary>
        /// An empty or null identifier reads as an empty string; otherwise the OID bytes are turned
        /// into dotted text.
        /// </summary>
        public string /* GetPolicyId */ wI()
        {
            return (dri != null ? dri.Length : 0) > 0 ? SBStrUtils.__Global.OIDToStr(dri) : "";
        }

        /// <summary>
        /// A null or empty string stores lj.g(), and any other value must parse through StrToOID.
        /// If parsing throws, the exception is caught, lj.H is called with a message, and dri keeps
        /// its previous value.
        /// </summary>
        public void dc /* SetPolicyId */ (string a)
        {
            try
            {
                String str = a;
                dri = ((str != null ? str.Length : 0) == 0 ? lj.g() : SBStrUtils.__Global.StrToOID(a));
            }
            catch (Exception)
            {
                lj.H(1048580, "Invalid PolicyID value");
            }
        }

        public string wM()
        {
            return F;
        }

        public void dV(string a)
        {
            F = a;
        }

        public string wF()
        {
            return lj.n(V, 0, (V != null ? V.Length : 0));
        }

        /// <summary>
        /// When lj.DQ throws, V becomes lj.g() and the exception does not leave this setter.
        /// </summary>
        public void dE(string a)
        {
            try
            {
                V = lj.DQ(a);
            }
            catch (Exception)
            {
                V = lj.g();
            }
        }

        public int wV()
        {
            return u;
        }

        public string ws()
        {
            return T;
        }

        /// <summary>
        /// Signing time is exchanged as text, formatted by lj.MG on read and parsed by lj.MO in dt;
        /// wQ uses lj.MG for m as well.
        /// </summary>
        public string /* GetSigningTime */ wU()
        {
            return lj.MG(drg.SigningTime);
        }

        public void dt /* SetSigningTime */ (string a)
        {
            drg.SigningTime = lj.MO(a);
        }

        public string wQ()
        {
            return lj.MG(m);
        }

        public bool wN()
        {
            return G;
        }

        public string /* GetHashAlgorithm */ wo()
        {
            return drj;
        }

        public void dX /* SetHashAlgorithm */ (string a)
        {
            if (lj.MA(a))
                drj = "SHA256";
            else
                drj = a;
        }

        /// <summary>
        /// Returns q only after mapping it through Zk.Mk, so callers see the mapped value rather
        /// than the raw field.
        /// </summary>
        public int /* GetValidationStatus */ wJ()
        {
            return Zk.Mk(q);
        }

        public int /* GetChainValidationResult */ we()
        {
            return Zk.Mt(drk);
        }

        public int /* GetSignatureValidity */ wX()
        {
            return v;
        }

        public string wA()
        {
            return drl;
        }

        public string /* GetAlgorithmInfo */ wH()
        {
            return drg.WidgetProps.AlgorithmInfo;
        }

        public void df /* SetAlgorithmInfo */ (string a)
        {
            drg.WidgetProps.AlgorithmInfo = a;
        }

        public bool /* GetAutoText */ wd()
        {
            return drg.WidgetProps.AutoText;
        }

        public void dw /* SetAutoText */ (bool a)
        {
            drg.WidgetProps.AutoText = a;
        }

        public bool /* GetAutoFontSize */ wG()
        {
            return drg.WidgetProps.AutoFontSize;
        }

        public void dL /* SetAutoFontSize */ (bool a)
        {
            drg.WidgetProps.AutoFontSize = a;
        }

        public bool /* GetAutoSize */ wt()
        {
            return drg.WidgetProps.AutoSize;
        }

        public void dO /* SetAutoSize */ (bool a)
        {
            drg.WidgetProps.AutoSize = a;
        }

        public bool /* GetAutoPos */ wk()
        {
            return drg.WidgetProps.AutoPos;
        }

        public void dM /* SetAutoPos */ (bool a)
        {
            drg.WidgetProps.AutoPos = a;
        }

        public bool /* GetAutoStretchBackground */ wC()
        {
            return drg.WidgetProps.AutoStretchBackground;
        }

        public void du /* SetAutoStretchBackground */ (bool a)
        {
            drg.WidgetProps.AutoStretchBackground = a;
        }

        public string /* GetHeader */ wb()
        {
            return drg.WidgetProps.Header;
        }

        public void dg /* SetHeader */ (string a)
        {
            drg.WidgetProps.Header = a;
        }

        public int /* GetHeight */ wR()
        {
            return drg.WidgetProps.Height;
        }

        public void ds /* SetHeight */ (int a)
        {
            drg.WidgetProps.Height = a;
        }

        public int /* GetWidth */ wp()
        {
            return drg.WidgetProps.Width;
        }

        public void dp /* SetWidth */ (int a)
        {
            drg.WidgetProps.Width = a;
        }

        public bool /* GetLocked */ wY()
        {
            return drg.WidgetProps.Locked;
        }

        public void dJ /* SetLocked */ (bool a)
        {
            drg.WidgetProps.Locked = a;
        }

        public bool /* GetLockedContents */ wz()
        {
            return drg.WidgetProps.LockedContents;
        }

        public void dB /* SetLockedContents */ (bool a)
        {
            drg.WidgetProps.LockedContents = a;
        }

        public bool /* GetNoRotate */ IL()
        {
            return drg.WidgetProps.NoRotate;
        }

        public void dI /* SetNoRotate */ (bool a)
        {
            drg.WidgetProps.NoRotate = a;
        }

        public bool /* GetNoView */ Iw()
        {
            return drg.WidgetProps.NoView;
        }

        public void dA /* SetNoView */ (bool a)
        {
            drg.WidgetProps.NoView = a;
        }

        public bool /* GetNoZoom */ II()
        {
            return drg.WidgetProps.NoZoom;
        }

        public void dQ /* SetNoZoom */ (bool a)
        {
            drg.WidgetProps.NoZoom = a;
        }

        public bool /* GetPrint */ IM()
        {
            return drg.WidgetProps.Print;
        }

        public void dK /* SetPrint */ (bool a)
        {
            drg.WidgetProps.Print = a;
        }

        public bool /* GetReadOnly */ IF()
        {
            return drg.WidgetProps.ReadOnly;
        }

        public void dY /* SetReadOnly */ (bool a)
        {
            drg.WidgetProps.ReadOnly = a;
        }

        public bool /* GetToggleNoView */ IV()
        {
            return drg.WidgetProps.ToggleNoView;
        }

        public void dh /* SetToggleNoView */ (bool a)
        {
            drg.WidgetProps.ToggleNoView = a;
        }

        public bool /* GetShowTimestamp */ Is()
        {
            return drg.WidgetProps.ShowTimestamp;
        }

        public void dR /* SetShowTimestamp */ (bool a)
        {
            drg.WidgetProps.ShowTimestamp = a;
        }

        public string /* GetSignerInfo */ IU()
        {
            return drg.WidgetProps.SignerInfo;
        }

        public void dZ /* SetSignerInfo */ (string a)
        {
            drg.WidgetProps.SignerInfo = a;
        }

        public int /* GetOffsetX */ IQ()
        {
            return drg.WidgetProps.OffsetX;
        }

        public void cN /* SetOffsetX */ (int a)
        {
            drg.WidgetProps.OffsetX = a;
        }

        public int /* GetOffsetY */ IN()
        {
            return drg.WidgetProps.OffsetY;
        }

        public void cd /* SetOffsetY */ (int a)
        {
            drg.WidgetProps.OffsetY = a;
        }

        /// <summary>
        /// The widget keeps this size in a non-string form that lj.DO converts on read and lj.DG on
        /// write. The same pair serves the other three font sizes and both stretch factors.
        /// </summary>
        public string /* GetTitleFontSize */ Io()
        {
            return lj.DO(drg.WidgetProps.TitleFontSize);
        }

        public void cc /* SetTitleFontSize */ (string a)
        {
            drg.WidgetProps.TitleFontSize = lj.DG(a);
        }

        public string /* GetTimestampFontSize */ IJ()
        {
            return lj.DO(drg.WidgetProps.TimestampFontSize);
        }

        public void cV /* SetTimestampFontSize */ (string a)
        {
            drg.WidgetProps.TimestampFontSize = lj.DG(a);
        }

        public string /* GetSectionTitleFontSize */ Ie()
        {
            return lj.DO(drg.WidgetProps.SectionTitleFontSize);
        }

        public void cE /* SetSectionTitleFontSize */ (string a)
        {
            drg.WidgetProps.SectionTitleFontSize = lj.DG(a);
        }

        public string /* GetSectionTextFontSize */ IX()
        {
            return lj.DO(drg.WidgetProps.SectionTextFontSize);
        }

        public void ct /* SetSectionTextFontSize */ (string a)
        {
            drg.WidgetProps.SectionTextFontSize = lj.DG(a);
        }

        /// <summary>
        /// JPEG2000 reads as 0 and JPEG as 1. pitCustom and every other type, including the mask
        /// types, read as 2.
        /// </summary>
        public int /* GetBackgroundImageType */ IA()
        {
            switch (drg.WidgetProps.Background.ImageType)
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
        /// Only 0, 1 and 2 are accepted. Any other value calls lj.H with a message and leaves
        /// ImageType unchanged.
        /// </summary>
        public void cX /* SetBackgroundImageType */ ([lk("PDFWidgetImageType")] int a)
        {
            switch (a)
            {
                case 0:
                    drg.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
                    break;
                case 1:
                    drg.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
                    break;
                case 2:
                    drg.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitCustom;
                    break;
                default:
                    lj.H(1048580, "Unsupported background image type");
                    break;
            }
        }

        public byte[] /* GetBackgroundMaskData */ IH()
        {
            return drg.WidgetProps.Background.MaskImage.Data;
        }

        /// <summary>
        /// When the new bytes are non-empty and the mask type is neither plain nor inverted, the
        /// type is set to a plain mask. An inverted type chosen earlier through cw survives, so cw
        /// may be called before or after this setter.
        /// </summary>
        public void cf /* SetBackgroundMaskData */ (byte[] a)
        {
            drg.WidgetProps.Background.MaskImage.Data = SBUtils.__Global.CloneArray(a);

            if (a != null && a.Length > 0
                && drg.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMaskInverted
                && drg.WidgetProps.Background.MaskImage.ImageType != SBPDF.TSBPDFImageType.pitMask)
            {
                drg.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
            }
        }

        public bool /* GetBackgroundMaskInvert */ Id()
        {
            return drg.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMaskInverted;
        }

        /// <summary>
        /// False always selects a plain mask, so cw(false) changes the mask type even when no mask
        /// data is set.
        /// </summary>
        public void cw /* SetBackgroundMaskInvert */ (bool a)
        {
            if (a)
                drg.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMaskInverted;
            else
                drg.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
        }

        public byte[] /* GetBackgroundData */ IG()
        {
            return drg.WidgetProps.Background.Data;
        }

        /// <summary>
        /// Keeps the background style in step with the data: non-empty data turns the default style
        /// into custom, and empty or null data turns custom back into default. The no-background
        /// style is never changed here.
        /// </summary>
        public void cL /* SetBackgroundData */ (byte[] a)
        {
            drg.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(a);

            if ((drg.WidgetProps.Background.Data != null ? drg.WidgetProps.Background.Data.Length : 0) > 0 &&
                drg.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault)
                drg.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;

            if ((drg.WidgetProps.Background.Data != null ? drg.WidgetProps.Background.Data.Length : 0) == 0 &&
                drg.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom)
                drg.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;

            // The null check is needed because invoking a delegate with no handlers attached
            // throws.
            if (A != null)
                A(this);
        }

        public int /* GetBackgroundWidth */ It()
        {
            return drg.WidgetProps.Background.Width;
        }

        /// <summary>
        /// Width goes to both the background and its mask image so the two stay the same size; cM
        /// does the same for height.
        /// </summary>
        public void cO /* SetBackgroundWidth */ (int a)
        {
            drg.WidgetProps.Background.Width = a;
            drg.WidgetProps.Background.MaskImage.Width = a;
        }

        public int /* GetBackgroundHeight */ Ik()
        {
            return drg.WidgetProps.Background.Height;
        }

        public void cM /* SetBackgroundHeight */ (int a)
        {
            drg.WidgetProps.Background.Height = a;
            drg.WidgetProps.Background.MaskImage.Height = a;
        }

        /// <summary>
        /// Any style value outside the three known ones reads back as 0, the same as the default
        /// style.
        /// </summary>
        public int /* GetBackgroundStyle */ IC()
        {
            switch (drg.WidgetProps.BackgroundStyle)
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

        /// <summary>
        /// Only 0, 1 and 2 are accepted. Any other value calls lj.H with a message and leaves the
        /// style unchanged.
        /// </summary>
        public void cu /* SetBackgroundStyle */ ([lk("PDFWidgetBackgroundStyle")] int a)
        {
            switch (a)
            {
                case 0:
                    drg.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
                    break;
                case 1:
                    drg.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground;
                    break;
                case 2:
                    drg.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
                    break;
                default:
                    lj.H(1048580, "Unsupported widget background style");
                    break;
            }
        }

        public string /* GetStretchX */ Ib()
        {
            return lj.DO(drg.WidgetProps.StretchX);
        }

        public void cg /* SetStretchX */ (string a)
        {
            drg.WidgetProps.StretchX = lj.DG(a);
        }

        public string /* GetStretchY */ IR()
        {
            return lj.DO(drg.WidgetProps.StretchY);
        }

        public void cs /* SetStretchY */ (string a)
        {
            drg.WidgetProps.StretchY = lj.DG(a);
        }

        public int /* GetRotate */ Ip()
        {
            return drg.WidgetProps.Rotate;
        }

        public void cp /* SetRotate */ (int a)
        {
            drg.WidgetProps.Rotate = a;
        }

        public string /* GetSignerCaption */ IY()
        {
            return drg.WidgetProps.SignerCaption;
        }

        public void cJ /* SetSignerCaption */ (string a)
        {
            drg.WidgetProps.SignerCaption = a;
        }

        public string /* GetAlgorithmCaption */ Iz()
        {
            return drg.WidgetProps.AlgorithmCaption;
        }

        public void cB /* SetAlgorithmCaption */ (string a)
        {
            drg.WidgetProps.AlgorithmCaption = a;
        }

        public string /* GetDateCaptionFormat */ ML()
        {
            return drg.WidgetProps.DateCaptionFormat;
        }

        public void cI /* SetDateCaptionFormat */ (string a)
        {
            drg.WidgetProps.DateCaptionFormat = a;
        }

        public byte[] /* GetCustomAppearance */ Mw()
        {
            return drg.WidgetProps.CustomAppearance;
        }

        public void cA /* SetCustomAppearance */ (byte[] a)
        {
            drg.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(a);
        }

        public bool /* GetHideDefaultText */ MI()
        {
            return drg.WidgetProps.HideDefaultText;
        }

        public void cQ /* SetHideDefaultText */ (bool a)
        {
            drg.WidgetProps.HideDefaultText = a;
        }

        public bool /* GetCompressWidgetData */ Ms()
        {
            return drg.WidgetProps.CompressWidgetData;
        }

        public void cK /* SetCompressWidgetData */ (bool a)
        {
            drg.WidgetProps.CompressWidgetData = a;
        }

        public string /* GetCustomBackgroundContentStream */ MU()
        {
            return drg.WidgetProps.CustomBackgroundContentStream;
        }

        public void cY /* SetCustomBackgroundContentStream */ (string a)
        {
            drg.WidgetProps.CustomBackgroundContentStream = a;
        }

        public bool /* GetShowVisualStatus */ MN()
        {
            return drg.WidgetProps.ShowVisualStatus;
        }

        public void ch /* SetShowVisualStatus */ (bool a)
        {
            drg.WidgetProps.ShowVisualStatus = a;
        }

        public string /* GetCustomVisualStatusMatrix */ Mo()
        {
            return drg.WidgetProps.CustomVisualStatusMatrix;
        }

        public void cR /* SetCustomVisualStatusMatrix */ (string a)
        {
            drg.WidgetProps.CustomVisualStatusMatrix = a;
        }

        public bool /* GetIgnoreExistingAppearance */ MJ()
        {
            return drg.WidgetProps.IgnoreExistingAppearance;
        }

        public void cZ /* SetIgnoreExistingAppearance */ (bool a)
        {
            drg.WidgetProps.IgnoreExistingAppearance = a;
        }

        public bool /* GetShowOnAllPages */ MH()
        {
            return n;
        }

        public void VN /* SetShowOnAllPages */ (bool a)
        {
            n = a;
        }

        public string /* GetPagesToPlaceOn */ Md()
        {
            return h;
        }

        /// <summary>
        /// Stored as given. The list is only interpreted later by k, so an unparsable value is not
        /// reported here.
        /// </summary>
        public void Vd /* SetPagesToPlaceOn */ (string a)
        {
            h = a;
        }

        public string /* GetFontName */ Mb()
        {
            return dro;
        }

        /// <summary>
        /// Only k reads this, and N clears it, so it must be set after any call to N.
        /// </summary>
        public void Vc /* SetFontName */ (string a)
        {
            dro = a;
        }

        public int /* GetQualifiedStatus */ Mz()
        {
            return B;
        }

        /// <summary>
        /// Defaults are empty strings and byte arrays, level 0, hash algorithm SHA256, v at 1 and
        /// chain validity cvChainUnvalidated.
        /// </summary>
        public WAO()
        {
            drg = new SBPDF.TElPDFSignature(null);
            i = "";
            drh = 0;
            Y = false;
            dri = SBUtils.__Global.EmptyArray();
            F = "";
            V = SBUtils.__Global.EmptyArray();
            u = 0;
            T = "";
            m = SBUtils.__Global.EmptyDateTime();
            G = false;
            drj = "SHA256";
            r = "";
            v = 1;
            drl = "";
            drk = SBX509.TSBCertificateValidity.cvChainUnvalidated;
            q = 0;
            B = 0;

            drm = false;
            drn = 0;
            n = false;
            h = "";
            dro = "";
        }

        /// <summary>
        /// drg goes through an object variable because a ref argument must match the parameter's
        /// type exactly. The result is cast back to the signature type before base.MS runs.
        /// </summary>
        public override void MS()
        {
            object objrdrg = drg;
            lj.MY(ref objrdrg);
            drg = (SBPDF.TElPDFSignature)objrdrg;

            base.MS();
        }

        /// <summary>
        /// One-line forwarders to the getters above; most of them are what Wp reads from the source
        /// instance.
        /// </summary>
        public string FL() { return L(); }

        public bool Fw() { return w(); }

        public string FI() { return I(); }

        public string FM() { return s(); }

        public string FF() { return this.U(); }

        public string FV() { return N(); }

        /// <summary>
        /// VV with a string sets the signature name, while VV with no arguments returns NoZoom; the
        /// overloads share only the name.
        /// </summary>
        public void VV(string a) { this.L(a); }

        public int Fs() { return this.J(); }

        public string FU() { return H(); }

        public int FQ() { return d(); }

        public int FN() { return this.b(); }

        public bool Fo() { return this.z(); }

        public byte[] FJ() { return wL(); }

        public bool Fe() { return ww(); }

        public string FX() { return wI(); }

        public string FA() { return wM(); }

        public string FH() { return wF(); }

        public string Fd() { return wU(); }

        public void VE(string a) { dt(a); }

        public string FG() { return wo(); }

        public string Ft() { return wH(); }

        public bool Fk() { return wd(); }

        public bool FC() { return wG(); }

        public bool Fb() { return wt(); }

        public bool FR() { return wk(); }

        public bool Fp() { return wC(); }

        public string FY() { return wb(); }

        public int Fz() { return wR(); }

        public int VL() { return wp(); }

        public bool Vw() { return wY(); }

        public bool VI() { return wz(); }

        public bool VM() { return IL(); }

        public bool VF() { return Iw(); }

        public bool VV() { return II(); }

        public bool Vs() { return IM(); }

        public bool VU() { return IF(); }

        public bool VQ() { return IV(); }

        public bool VN() { return Is(); }

        public string Vo() { return IU(); }

        public int VJ() { return IQ(); }

        public int Ve() { return IN(); }

        public string VX() { return Io(); }

        public string VA() { return IJ(); }

        public string VH() { return Ie(); }

        public string Vd() { return IX(); }

        public int VG() { return IA(); }

        public byte[] Vt() { return IH(); }

        public bool Vk() { return Id(); }

        public byte[] VC() { return IG(); }

        public int Vb() { return It(); }

        public int VR() { return Ik(); }

        public int Vp() { return IC(); }

        public string VY() { return Ib(); }

        public string Vz() { return IR(); }

        public int sL() { return Ip(); }

        public string sw() { return IY(); }

        public string sI() { return Iz(); }

        public string sM() { return ML(); }

        public byte[] sF() { return Mw(); }

        public bool sV() { return MI(); }

        public bool ss() { return Ms(); }

        public string sU() { return MU(); }

        public bool sQ() { return MN(); }

        public string sN() { return Mo(); }

        public bool so() { return MJ(); }

        public bool sJ() { return MH(); }

        public string se() { return Md(); }

        public string sX() { return wQ(); }

        public bool sA() { return wN(); }

        /// <summary>
        /// Read-only view of v through wX.
        /// </summary>
        [lk("SignatureValidity")]
        public int ed_
        {
            get
            {
                return wX();
            }
        }

        public string sd() { return wA(); }

        /// <summary>
        /// Chain validity as an int, mapped from drk through Zk.Mt.
        /// </summary>
        [lk("ChainValidity")]
        public int R
        {
            get
            {
                return we();
            }
        }

        [lk("QualifiedStatus")]
        public int C
        {
            get
            {
                return Mz();
            }
        }

        /// <summary>
        /// Gives direct access to the wrapped signature. Edits made through it bypass the setter
        /// rules above, such as the allowed-change mask and the background style sync.
        /// </summary>
        [lB(false)]
        public SBPDF.TElPDFSignature S
        {
            get { return drg; }
        }

        /// <summary>
        /// Adds a handler to A with Delegate.Combine. Adding the same handler twice makes it run
        /// twice on each call of cL.
        /// </summary>
        public void Vt(ee a) { this.A = ((ee)(System.Delegate.Combine(this.A, a))); }
    }
}

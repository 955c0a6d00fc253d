/*
 * Holds the settings of one PDF signature. It wraps a Pdf.TElPDFSignature kept in FSignature, and
 * plain fields hold the values that object does not carry. AssignSignature reads an existing
 * signature into this object: it copies the descriptive and widget properties, then sorts the
 * signature into signatureType and padesLevel by inspecting its security handler and CMS data.
 * AssignToSignature runs the other way and writes the stored values onto a destination signature,
 * adjusting offsets, auto-layout flags and per-page placement as it goes. Accessor methods,
 * properties and named string config options read and write FSignature or the fields. The
 * constructor and ResetState build a fresh FSignature with defaults, and DisposeManaged releases
 * it.
 */
using System;

namespace Core {

/// <summary>
/// The fields below, other than FSignature, exist only in this class. CopyFrom copies them, and the
/// constructor and ResetState set their defaults, so a new field must be added in all three places.
/// </summary>
[ParamInfo("PDFSignature", 2049, "")]
        public class PdfSignatureSettings : SignatureConfig {
            /// <summary>
            /// The wrapped signature object, owned by this instance. It is created in the
            /// constructor, passed to DisposeAndNull and recreated in ResetState, and passed to
            /// DisposeAndNull again in DisposeManaged. Most accessors read and write its properties
            /// directly, so they rely on it being set.
            /// </summary>
            public Pdf.TElPDFSignature FSignature;

            /// <summary>
            /// AssignSignature sets this to 1, 2 or 3 according to the PAdES type of the handler,
            /// and it defaults to 2. AssignToSignature does not write it out; only isTimestamp
            /// affects Dest.SignatureType there.
            /// </summary>
            public int signatureType;

            /// <summary>
            /// Held only here and never written into FSignature, so AssignSignature and
            /// AssignToSignature leave it alone.
            /// </summary>
            public string titleText;

            /// <summary>
            /// AssignSignature derives this as 0, 1, 2, 6 or 7, and it defaults to 2. Outside
            /// AssignSignature it changes only through SetPadesLevel, CopyFrom and the reset paths.
            /// </summary>
            public int padesLevel;

            /// <summary>
            /// AssignSignature sets this to true when the source SignatureType equals exactly 2.
            /// When it is true, AssignToSignature sets Dest.SignatureType to 2. When it is false,
            /// Dest.SignatureType keeps whatever value it already had.
            /// </summary>
            public bool isTimestamp;

            /// <summary>
            /// AssignSignature, ResetState and the constructor reset this to false, and CopyFrom
            /// can carry over another instance's value. It is exposed read-only through the
            /// IsLTVEnabled config option.
            /// </summary>
            public bool ltvEnabled;

            /// <summary>
            /// Set from Source.CoverageEndsAt in AssignSignature, or to -1 when reading or
            /// converting that value throws. It defaults to 0. Only a value greater than 0 allows
            /// padesLevel 2.
            /// </summary>
            public int coverageEndsAt;

            /// <summary>
            /// Copied by CopyFrom and cleared by the reset paths.
            /// </summary>
            public bool isSealed;

            /// <summary>
            /// This field and the three string fields after it are read through the DTS* config
            /// options. SetConfigProperty does not handle those names, so a write to them falls
            /// through to the base class.
            /// </summary>
            public long timestampAccuracy;

            public string timestampSerialNumber;

            public string timestampTsaName;

            public string timestampTime;

            /// <summary>
            /// This field and the next are written raw through SetConfigProperty and read back
            /// through GetConfigProperty under the same option names.
            /// </summary>
            public string customSignedAttributes;

            public string customUnsignedAttributes;

            /// <summary>
            /// Loads this object from an existing signature. The identity fields, the build
            /// properties and the widget properties are copied into FSignature, the signing time
            /// goes into CreationDate, and then signatureType, padesLevel and SignedDataBytes are
            /// chosen from Source.Handler. When PreferLegacyLevels is true, the check that can
            /// produce padesLevel 2 is skipped, so an enhanced signature always ends at level 6 or
            /// 7.
            /// </summary>
            public void AssignSignature(Pdf.TElPDFSignature Source, bool PreferLegacyLevels) {
                FSignature.AuthorName = Source.AuthorName;
                FSignature.Invisible = Source.Invisible;
                FSignature.Location = Source.Location;
                FSignature.Reason = Source.Reason;
                FSignature.SignatureName = Source.SignatureName;
                FSignature.FullSignatureName = Source.FullSignatureName;
                FSignature.AlternateName = Source.AlternateName;
                FSignature.MappingName = Source.MappingName;
                FSignature.ContactInfo = Source.ContactInfo;
                FSignature.AllowedChanges = Source.AllowedChanges;
                FSignature.EmptyField = Source.EmptyField;
                // Byte buffers go through CloneArray here, while scalar and string properties are
                // assigned directly.
                FSignature.CustomData = SBBufferUtils.__Global.CloneArray(Source.CustomData);
                // CreationDate is an inherited member. AssignToSignature writes it back out as
                // Dest.SigningTime.
                CreationDate = Source.SigningTime;
                // Any exception while reading or converting the coverage value is absorbed. The
                // resulting -1 fails the coverageEndsAt > 0 test below, so such a signature cannot
                // reach padesLevel 2.
                try {
                    coverageEndsAt = (int)Source.CoverageEndsAt;
                } catch (Exception) {
                    coverageEndsAt = -1;
                }
                isTimestamp = Source.SignatureType == 2;
                // The copy runs from Source into FSignature. AssignToSignature uses the same call
                // in the opposite direction.
                Source.BuildProperties.CopyTo(FSignature.BuildProperties);
                // Widget properties are copied one by one, in the same order AssignToSignature
                // writes them back. PagesToPlaceOnCount is copied before the loop below, so that
                // loop writes only indexes within the count just set.
                FSignature.WidgetProps.AlgorithmInfo = Source.WidgetProps.AlgorithmInfo;
                FSignature.WidgetProps.AutoFontSize = Source.WidgetProps.AutoFontSize;
                FSignature.WidgetProps.AutoSize = Source.WidgetProps.AutoSize;
                FSignature.WidgetProps.AutoPos = Source.WidgetProps.AutoPos;
                FSignature.WidgetProps.AutoStretchBackground = Source.WidgetProps.AutoStretchBackground;
                FSignature.WidgetProps.Header = Source.WidgetProps.Header;
                FSignature.WidgetProps.HeightReal = Source.WidgetProps.HeightReal;
                FSignature.WidgetProps.WidthReal = Source.WidgetProps.WidthReal;
                FSignature.WidgetProps.Locked = Source.WidgetProps.Locked;
                FSignature.WidgetProps.LockedContents = Source.WidgetProps.LockedContents;
                FSignature.WidgetProps.NoRotate = Source.WidgetProps.NoRotate;
                FSignature.WidgetProps.NoView = Source.WidgetProps.NoView;
                FSignature.WidgetProps.NoZoom = Source.WidgetProps.NoZoom;
                FSignature.WidgetProps.Print = Source.WidgetProps.Print;
                FSignature.WidgetProps.ReadOnly = Source.WidgetProps.ReadOnly;
                FSignature.WidgetProps.ToggleNoView = Source.WidgetProps.ToggleNoView;
                FSignature.WidgetProps.ShowTimestamp = Source.WidgetProps.ShowTimestamp;
                FSignature.WidgetProps.SignerInfo = Source.WidgetProps.SignerInfo;
                FSignature.WidgetProps.OffsetXReal = Source.WidgetProps.OffsetXReal;
                FSignature.WidgetProps.OffsetYReal = Source.WidgetProps.OffsetYReal;
                FSignature.WidgetProps.TitleFontSize = Source.WidgetProps.TitleFontSize;
                FSignature.WidgetProps.TimestampFontSize = Source.WidgetProps.TimestampFontSize;
                FSignature.WidgetProps.SectionTitleFontSize = Source.WidgetProps.SectionTitleFontSize;
                FSignature.WidgetProps.SectionTextFontSize = Source.WidgetProps.SectionTextFontSize;
                // The background image buffer is cloned, and its dimensions and format values are
                // copied next to it. The mask image is not copied here, although AssignToSignature
                // does copy it.
                FSignature.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(Source.WidgetProps.Background.Data);
                FSignature.WidgetProps.Background.Width = Source.WidgetProps.Background.Width;
                FSignature.WidgetProps.Background.Height = Source.WidgetProps.Background.Height;
                FSignature.WidgetProps.Background.ImageType = Source.WidgetProps.Background.ImageType;
                FSignature.WidgetProps.Background.ColorSpaceType = Source.WidgetProps.Background.ColorSpaceType;
                FSignature.WidgetProps.Background.BitsPerComponent = Source.WidgetProps.Background.BitsPerComponent;
                FSignature.WidgetProps.Background.Interpolate = Source.WidgetProps.Background.Interpolate;
                FSignature.WidgetProps.BackgroundStyle = Source.WidgetProps.BackgroundStyle;
                FSignature.WidgetProps.StretchX = Source.WidgetProps.StretchX;
                FSignature.WidgetProps.StretchY = Source.WidgetProps.StretchY;
                FSignature.WidgetProps.Rotate = Source.WidgetProps.Rotate;
                FSignature.WidgetProps.SignerCaption = Source.WidgetProps.SignerCaption;
                FSignature.WidgetProps.AlgorithmCaption = Source.WidgetProps.AlgorithmCaption;
                FSignature.WidgetProps.DateCaptionFormat = Source.WidgetProps.DateCaptionFormat;
                FSignature.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(Source.WidgetProps.CustomAppearance);
                FSignature.WidgetProps.HideDefaultText = Source.WidgetProps.HideDefaultText;
                FSignature.WidgetProps.CompressWidgetData = Source.WidgetProps.CompressWidgetData;
                FSignature.WidgetProps.CustomBackgroundContentStream = Source.WidgetProps.CustomBackgroundContentStream;
                FSignature.WidgetProps.ShowVisualStatus = Source.WidgetProps.ShowVisualStatus;
                FSignature.WidgetProps.CustomVisualStatusMatrix = Source.WidgetProps.CustomVisualStatusMatrix;
                FSignature.WidgetProps.IgnoreExistingAppearance = Source.WidgetProps.IgnoreExistingAppearance;
                FSignature.WidgetProps.BackgroundPosition = Source.WidgetProps.BackgroundPosition;
                FSignature.WidgetProps.BackgroundOffsetX = Source.WidgetProps.BackgroundOffsetX;
                FSignature.WidgetProps.BackgroundOffsetY = Source.WidgetProps.BackgroundOffsetY;
                FSignature.WidgetProps.PositionAnchor = Source.WidgetProps.PositionAnchor;
                FSignature.WidgetProps.AutoRotate = Source.WidgetProps.AutoRotate;
                FSignature.WidgetProps.UseLegacyVisualStyle = Source.WidgetProps.UseLegacyVisualStyle;
                FSignature.WidgetProps.AutoReverseRTLText = Source.WidgetProps.AutoReverseRTLText;
                FSignature.WidgetProps.AutoReshapeArabicSymbols = Source.WidgetProps.AutoReshapeArabicSymbols;
                FSignature.WidgetProps.UseArabicLigature = Source.WidgetProps.UseArabicLigature;
                // CustomText is copied through Assign rather than by assigning the reference.
                FSignature.WidgetProps.CustomText.Assign(Source.WidgetProps.CustomText);
                FSignature.WidgetProps.ShowOnAllPages = Source.WidgetProps.ShowOnAllPages;
                FSignature.WidgetProps.PagesToPlaceOnCount = Source.WidgetProps.PagesToPlaceOnCount;
                int i;
                SBCMS.TElSignedCMSMessage ElCms;
                SBCMS.TElCMSSignature Signature;
                int j;
                bool Exists;
                SBCMS.TElCMSSignerIdentifier CMSSignerIdentifier;
                // Copies the per-page placement flags for indexes 0 through PagesToPlaceOnCount -
                // 1. The if and do-while form acts as a counted loop. With a count of 3, stmpi_
                // starts at 2 and becomes 3, so i takes the values 0, 1 and 2. With a count of 0,
                // stmpi_ is -1, the if fails and nothing runs.
                int stmpi_ = Source.WidgetProps.PagesToPlaceOnCount - 1;
                i = 0;
                if (i <= stmpi_)
                {
                    stmpi_ += 1;
                    do
                    {
                        FSignature.WidgetProps[i] = Source.WidgetProps[i];
                        i += 1;
                    } while (i != stmpi_);
                }
                // Both values are reset before classification, so a handler that matches no branch
                // below leaves padesLevel at 0. signatureType is not reset and keeps its earlier
                // value in those cases.
                padesLevel = 0;
                ltvEnabled = false;
                // Any handler of the public-key type supplies the signed bytes. Handlers of other
                // types fall to the else branch at the end and get empty bytes.
                if (Source.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
                {
                    SignedDataBytes = SBBufferUtils.__Global.CloneArray((Source.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler).SignatureContents);
                    // A handler that also matches the advanced type is classified by its
                    // PAdESSignatureType. One that does not is treated as basic in the final else
                    // branch.
                    if (Source.Handler is PAdES.TElPDFAdvancedPublicKeySecurityHandler)
                    {
                        // pastBasic gives signatureType 1 and padesLevel 1.
                        if ((Source.Handler as PAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == PAdES.TSBPAdESSignatureType.pastBasic)
                        {
                            signatureType = 1;
                            padesLevel = 1;
                        }
                        else
                        {
                            // pastEnhanced gives signatureType 2. The level is then either 2 from
                            // the checks below, or 6 or 7 from the fallback.
                            if ((Source.Handler as PAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == PAdES.TSBPAdESSignatureType.pastEnhanced)
                            {
                                signatureType = 2;
                                ElCms = (Source.Handler as PAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS;
                                // Level 2 requires every part of the following test: at least one
                                // CMS signature, and the first one has at least one signing
                                // certificate ID. The PDF-level signing time must be set while the
                                // CMS signing time is empty, and coverageEndsAt must be positive.
                                // The SignatureCount check comes first, so ElCms[0] is never read
                                // on an empty message.
                                if (!PreferLegacyLevels)
                                {
                                    if (ElCms.SignatureCount > 0 && ElCms[0].SigningCertificate.CertIDCount > 0 && !SBDateUtils.__Global.IsEmptyDateTime(Source.SigningTime) && SBDateUtils.__Global.IsEmptyDateTime(ElCms[0].SigningTime) && coverageEndsAt > 0)
                                    {
                                        Exists = false;
                                        Signature = ElCms[0];

                                        // Scans the first signature's certificate identifiers and
                                        // stops at the first one of type sitESSCertID or
                                        // sitESSCertIDV2. The loop form matches the one above, and
                                        // since CertIDCount > 0 was already checked, it runs at
                                        // least once.
                                        int stmpj_ = Signature.SigningCertificate.CertIDCount - 1;
                                        j = 0;
                                        if (j <= stmpj_)
                                        {
                                            stmpj_ += 1;
                                            do
                                            {
                                                CMSSignerIdentifier = Signature.SigningCertificate[j];
                                                if (CMSSignerIdentifier.SignerIdentifierType == SBCMS.TSBCMSSignerIdentifierType.sitESSCertID || CMSSignerIdentifier.SignerIdentifierType == SBCMS.TSBCMSSignerIdentifierType.sitESSCertIDV2)
                                                {
                                                    Exists = true;
                                                    break;
                                                }
                                                j += 1;
                                            } while (j != stmpj_);
                                        }
                                        // If no identifier of either type is found, padesLevel
                                        // stays 0 and the fallback below picks it.
                                        if (Exists)
                                        {
                                            padesLevel = 2;
                                        }
                                    }
                                }
                                // This runs when the level-2 test failed or was skipped. The
                                // result is 7 when the first CMS signature has an included
                                // signature policy, and 6 otherwise, including when the message
                                // has no signatures.
                                if (padesLevel == 0)
                                {
                                    if (ElCms.SignatureCount > 0 && ElCms[0].SignaturePolicy.Included)
                                    {
                                        padesLevel = 7;
                                    }
                                    else
                                    {
                                        padesLevel = 6;
                                    }
                                }
                            }
                            else
                            {
                                // pastDocumentTimestamp gives signatureType 3 and padesLevel 1.
                                // Any other PAdES type leaves padesLevel 0 and signatureType
                                // unchanged.
                                if ((Source.Handler as PAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == PAdES.TSBPAdESSignatureType.pastDocumentTimestamp)
                                {
                                    signatureType = 3;
                                    padesLevel = 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A public-key handler that does not match the advanced type is recorded
                        // as signatureType 1 and padesLevel 1.
                        signatureType = 1;
                        padesLevel = 1;
                    }
                }
                else
                {
                    // When there is no public-key handler, SignedDataBytes is set to an empty
                    // array. signatureType keeps its earlier value and padesLevel stays 0.
                    SignedDataBytes = ValueUtilities.EmptyBytes();
                }
            }

            /// <summary>
            /// Writes the stored settings onto Dest. Document is read only when AdjustOffset is
            /// true and an offset is negative. AssociatedWidget, when not null, can turn off
            /// automatic positioning and controls the per-page placement at the end. The auto flags
            /// are copied first and then may only be switched off, depending on the explicit sizes,
            /// offsets and font sizes.
            /// </summary>
            public void AssignToSignature(Pdf.TElPDFSignature Dest, Pdf.TElPDFDocument Document, bool AdjustOffset, PdfSignatureAppearance AssociatedWidget) {
                Dest.AuthorName = FSignature.AuthorName;
                Dest.Invisible = FSignature.Invisible;
                Dest.Location = FSignature.Location;
                Dest.Reason = FSignature.Reason;
                Dest.SignatureName = FSignature.SignatureName;
                Dest.AlternateName = FSignature.AlternateName;
                Dest.MappingName = FSignature.MappingName;
                Dest.ContactInfo = FSignature.ContactInfo;
                Dest.AllowedChanges = FSignature.AllowedChanges;
                Dest.EmptyField = FSignature.EmptyField;
                Dest.CustomData = SBBufferUtils.__Global.CloneArray(FSignature.CustomData);
                // The signing time comes from the inherited CreationDate, which AssignSignature
                // filled from Source.SigningTime.
                Dest.SigningTime = CreationDate;
                if (isTimestamp)
                {
                    Dest.SignatureType = 2;
                }
                // MDPHashAlgorithm is written here but not read in AssignSignature. Its value is
                // set through the MDPHashAlgorithm config option.
                Dest.MDPHashAlgorithm = FSignature.MDPHashAlgorithm;

                FSignature.BuildProperties.CopyTo(Dest.BuildProperties);

                Dest.WidgetProps.AlgorithmInfo = FSignature.WidgetProps.AlgorithmInfo;
                Dest.WidgetProps.AutoFontSize = FSignature.WidgetProps.AutoFontSize;
                Dest.WidgetProps.AutoSize = FSignature.WidgetProps.AutoSize;
                Dest.WidgetProps.AutoPos = FSignature.WidgetProps.AutoPos;
                Dest.WidgetProps.AutoStretchBackground = FSignature.WidgetProps.AutoStretchBackground;
                Dest.WidgetProps.Header = FSignature.WidgetProps.Header;
                Dest.WidgetProps.HeightReal = FSignature.WidgetProps.HeightReal;
                Dest.WidgetProps.WidthReal = FSignature.WidgetProps.WidthReal;
                Dest.WidgetProps.Locked = FSignature.WidgetProps.Locked;
                Dest.WidgetProps.LockedContents = FSignature.WidgetProps.LockedContents;
                Dest.WidgetProps.NoRotate = FSignature.WidgetProps.NoRotate;
                Dest.WidgetProps.NoView = FSignature.WidgetProps.NoView;
                Dest.WidgetProps.NoZoom = FSignature.WidgetProps.NoZoom;
                Dest.WidgetProps.Print = FSignature.WidgetProps.Print;
                Dest.WidgetProps.ReadOnly = FSignature.WidgetProps.ReadOnly;
                Dest.WidgetProps.ToggleNoView = FSignature.WidgetProps.ToggleNoView;
                Dest.WidgetProps.ShowTimestamp = FSignature.WidgetProps.ShowTimestamp;
                Dest.WidgetProps.SignerInfo = FSignature.WidgetProps.SignerInfo;
                // A negative offset with AdjustOffset set is measured back from the far edge of
                // the first page. For example, a page 612 wide with OffsetXReal -100 gives 512.
                // When the document has no page info, the sign is simply flipped, so -100 becomes
                // 100. Without AdjustOffset, or for a zero or positive value, the offset is copied
                // unchanged.
                if (FSignature.WidgetProps.OffsetXReal < 0.0 && AdjustOffset)
                {
                    if (Document.PageInfoCount > 0)
                    {
                        Dest.WidgetProps.OffsetXReal = Document[0].Width + FSignature.WidgetProps.OffsetXReal;
                    }
                    else
                    {
                        Dest.WidgetProps.OffsetXReal = -FSignature.WidgetProps.OffsetXReal;
                    }
                }
                else
                {
                    Dest.WidgetProps.OffsetXReal = FSignature.WidgetProps.OffsetXReal;
                }
                // Same rule for the vertical offset, using the first page's Height. For example, a
                // height of 792 and an offset of -50 gives 742.
                if (FSignature.WidgetProps.OffsetYReal < 0.0 && AdjustOffset)
                {
                    if (Document.PageInfoCount > 0)
                    {
                        Dest.WidgetProps.OffsetYReal = Document[0].Height + FSignature.WidgetProps.OffsetYReal;
                    }
                    else
                    {
                        Dest.WidgetProps.OffsetYReal = -FSignature.WidgetProps.OffsetYReal;
                    }
                }
                else
                {
                    Dest.WidgetProps.OffsetYReal = FSignature.WidgetProps.OffsetYReal;
                }
                // The test reads FSignature's offsets, not the adjusted Dest values, so a negative
                // offset that was turned positive above does not by itself switch AutoPos off. A
                // position anchor other than ppaDefault on the associated widget also switches it
                // off.
                if (FSignature.WidgetProps.OffsetXReal > 0.0 || FSignature.WidgetProps.OffsetYReal > 0.0 || (AssociatedWidget != null && AssociatedWidget.FPositionAnchor != Pdf.TSBPDFWidgetPositionAnchor.ppaDefault))
                {
                    Dest.WidgetProps.AutoPos = false;
                }
                // Any positive stored width or height switches AutoSize off, and zero or negative
                // sizes leave the copied flag as it was. SetConfigProperty stores 0.0 as its
                // fallback for these sizes, and a zero size does not switch AutoSize off.
                if (FSignature.WidgetProps.WidthReal > 0.0 || FSignature.WidgetProps.HeightReal > 0.0)
                {
                    Dest.WidgetProps.AutoSize = false;
                }
                Dest.WidgetProps.TitleFontSize = FSignature.WidgetProps.TitleFontSize;
                Dest.WidgetProps.TimestampFontSize = FSignature.WidgetProps.TimestampFontSize;
                Dest.WidgetProps.SectionTitleFontSize = FSignature.WidgetProps.SectionTitleFontSize;
                Dest.WidgetProps.SectionTextFontSize = FSignature.WidgetProps.SectionTextFontSize;
                // A font size above 0.00001 counts as explicitly set. Any one of the four such
                // sizes switches AutoFontSize off, while sizes at or near zero leave it as copied.
                if (Dest.WidgetProps.TitleFontSize > 9.9999999999999995E-06 || Dest.WidgetProps.TimestampFontSize > 9.9999999999999995E-06 || Dest.WidgetProps.SectionTitleFontSize > 9.9999999999999995E-06 || Dest.WidgetProps.SectionTextFontSize > 9.9999999999999995E-06)
                {
                    Dest.WidgetProps.AutoFontSize = false;
                }
                Dest.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(FSignature.WidgetProps.Background.Data);
                Dest.WidgetProps.Background.Width = FSignature.WidgetProps.Background.Width;
                Dest.WidgetProps.Background.Height = FSignature.WidgetProps.Background.Height;
                Dest.WidgetProps.Background.ImageType = FSignature.WidgetProps.Background.ImageType;
                Dest.WidgetProps.Background.ColorSpaceType = FSignature.WidgetProps.Background.ColorSpaceType;
                Dest.WidgetProps.Background.BitsPerComponent = FSignature.WidgetProps.Background.BitsPerComponent;
                Dest.WidgetProps.Background.Interpolate = FSignature.WidgetProps.Background.Interpolate;
                Dest.WidgetProps.BackgroundStyle = FSignature.WidgetProps.BackgroundStyle;
                Dest.WidgetProps.StretchX = FSignature.WidgetProps.StretchX;
                Dest.WidgetProps.StretchY = FSignature.WidgetProps.StretchY;
                Dest.WidgetProps.Rotate = FSignature.WidgetProps.Rotate;
                Dest.WidgetProps.SignerCaption = FSignature.WidgetProps.SignerCaption;
                Dest.WidgetProps.AlgorithmCaption = FSignature.WidgetProps.AlgorithmCaption;
                Dest.WidgetProps.DateCaptionFormat = FSignature.WidgetProps.DateCaptionFormat;
                Dest.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(FSignature.WidgetProps.CustomAppearance);
                Dest.WidgetProps.HideDefaultText = FSignature.WidgetProps.HideDefaultText;
                Dest.WidgetProps.CompressWidgetData = FSignature.WidgetProps.CompressWidgetData;
                Dest.WidgetProps.CustomBackgroundContentStream = FSignature.WidgetProps.CustomBackgroundContentStream;
                Dest.WidgetProps.ShowVisualStatus = FSignature.WidgetProps.ShowVisualStatus;
                Dest.WidgetProps.CustomVisualStatusMatrix = FSignature.WidgetProps.CustomVisualStatusMatrix;
                Dest.WidgetProps.IgnoreExistingAppearance = FSignature.WidgetProps.IgnoreExistingAppearance;
                Dest.WidgetProps.BackgroundPosition = FSignature.WidgetProps.BackgroundPosition;
                Dest.WidgetProps.BackgroundOffsetX = FSignature.WidgetProps.BackgroundOffsetX;
                Dest.WidgetProps.BackgroundOffsetY = FSignature.WidgetProps.BackgroundOffsetY;
                Dest.WidgetProps.PositionAnchor = FSignature.WidgetProps.PositionAnchor;
                Dest.WidgetProps.AutoRotate = FSignature.WidgetProps.AutoRotate;
                Dest.WidgetProps.UseLegacyVisualStyle = FSignature.WidgetProps.UseLegacyVisualStyle;
                Dest.WidgetProps.AutoReverseRTLText = FSignature.WidgetProps.AutoReverseRTLText;
                Dest.WidgetProps.AutoReshapeArabicSymbols = FSignature.WidgetProps.AutoReshapeArabicSymbols;
                Dest.WidgetProps.UseArabicLigature = FSignature.WidgetProps.UseArabicLigature;
                Dest.WidgetProps.CustomText.Assign(FSignature.WidgetProps.CustomText);
                // The mask image is copied only when its data has at least one byte, with null
                // counted as length 0. Otherwise Dest's mask image is left as it was.
                if ((FSignature.WidgetProps.Background.MaskImage.Data != null ? ((Array)(FSignature.WidgetProps.Background.MaskImage.Data)).Length : 0) > 0)
                {
                    Dest.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(FSignature.WidgetProps.Background.MaskImage.Data);
                    Dest.WidgetProps.Background.MaskImage.Width = FSignature.WidgetProps.Background.MaskImage.Width;
                    Dest.WidgetProps.Background.MaskImage.Height = FSignature.WidgetProps.Background.MaskImage.Height;
                    Dest.WidgetProps.Background.MaskImage.ImageType = FSignature.WidgetProps.Background.MaskImage.ImageType;
                    Dest.WidgetProps.Background.MaskImage.ColorSpaceType = FSignature.WidgetProps.Background.MaskImage.ColorSpaceType;
                    Dest.WidgetProps.Background.MaskImage.BitsPerComponent = FSignature.WidgetProps.Background.MaskImage.BitsPerComponent;
                    Dest.WidgetProps.Background.MaskImage.Interpolate = FSignature.WidgetProps.Background.MaskImage.Interpolate;
                }
                int i;
                Pdf.TElPDFImage NewImage;
                bool Exists;

                // Each stored image is copied into a new TElPDFImage and appended, so images
                // already on Dest stay. If CopyTo or Add throws, the new image is passed to
                // DisposeAndNull and the exception is rethrown. Images appended before the failure
                // remain on Dest.
                int stmpi_ = FSignature.WidgetProps.Images.Count - 1;
                i = 0;
                if (i <= stmpi_)
                {
                    stmpi_ += 1;
                    do
                    {
                        NewImage = new Pdf.TElPDFImage();
                        try
                        {
                            (FSignature.WidgetProps.Images[i] as Pdf.TElPDFImage).CopyTo(NewImage);
                            Dest.WidgetProps.Images.Add(NewImage);
                        }
                        catch (System.Exception)
                        {
                            object auto = NewImage;
                            ValueUtilities.DisposeAndNull(ref auto);
                            NewImage = (Pdf.TElPDFImage)auto;
                            throw;
                        }
                        i += 1;
                    } while (i != stmpi_);
                }
                // Page placement is set only when there is an associated widget, and its
                // PrimaryText is the page selector. The flag count comes from Dest's own
                // PagesToPlaceOnCount, because this method does not copy that count from
                // FSignature.
                if (AssociatedWidget != null)
                {
                    // "all" or "*", compared without regard to case, sets every page flag and
                    // ShowOnAllPages.
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(AssociatedWidget.PrimaryText, "all") || SBStrUtils.__Global.StringEqualsIgnoreCase(AssociatedWidget.PrimaryText, new string('*', 1)))
                    {
                        int stmpi_0 = Dest.WidgetProps.PagesToPlaceOnCount - 1;
                        i = 0;
                        if (i <= stmpi_0)
                        {
                            stmpi_0 += 1;
                            do
                            {
                                Dest.WidgetProps[i] = true;
                                i += 1;
                            } while (i != stmpi_0);
                        }
                        Dest.WidgetProps.ShowOnAllPages = true;
                    }
                    else
                    {
                        string TempS;
                        int[] InputPages;

                        // Turns the selector into a list of indexes starting from 0. After
                        // lowering the case, "first" becomes "0" and "last" becomes the last
                        // index. With a count of 5, "last" becomes "4". With a count of 0 it
                        // becomes "-1", which the range check below rejects. Because the
                        // replacement works on substrings, the words are replaced wherever they
                        // appear.
                        TempS = SBStrUtils.__Global.StringToLower(AssociatedWidget.PrimaryText);
                        TempS = SBStrUtils.__Global.StringReplace(TempS, "first", new string('0', 1));
                        TempS = SBStrUtils.__Global.StringReplace(TempS, "last", SBStrUtils.__Global.IntToStr(Dest.WidgetProps.PagesToPlaceOnCount - 1));
                        InputPages = ValueUtilities.ParseIntegerList(TempS);
                        // When parsing yields at least one value, every flag is cleared and then
                        // only the listed indexes are set. Values outside 0 to count - 1 are
                        // skipped.
                        if ((InputPages != null ? ((Array)(InputPages)).Length : 0) > 0)
                        {
                            int stmpi_0 = Dest.WidgetProps.PagesToPlaceOnCount - 1;
                            i = 0;
                            if (i <= stmpi_0)
                            {
                                stmpi_0 += 1;
                                do
                                {
                                    Dest.WidgetProps[i] = false;
                                    i += 1;
                                } while (i != stmpi_0);
                            }
                            Exists = false;
                            if (InputPages != null)
                            {
                                for (i = 0; i < InputPages.Length; i++)
                                {
                                    if (InputPages[i] >= 0 && InputPages[i] < Dest.WidgetProps.PagesToPlaceOnCount)
                                    {
                                        Dest.WidgetProps[InputPages[i]] = true;
                                        Exists = true;
                                    }
                                }
                            }
                            // If no listed index was in range, ShowOnAllPages is turned off. If at
                            // least one was, ShowOnAllPages keeps Dest's existing value.
                            if (!Exists)
                            {
                                Dest.WidgetProps.ShowOnAllPages = false;
                            }
                        }
                        else
                        {
                            // An empty or null parse result turns ShowOnAllPages off and leaves
                            // the page flags untouched.
                            Dest.WidgetProps.ShowOnAllPages = false;
                        }
                    }
                }
            }

            /// <summary>
            /// The author name, location, reason, signature name and contact info exist only in
            /// FSignature. These accessors read and write it directly, with no copy held in this
            /// class.
            /// </summary>
            public string GetAuthorName() {
                string a = FSignature.AuthorName;
                return a;
            }

            public void SetAuthorName(string a) {
                FSignature.AuthorName = a;
            }

            public string GetLocation() {
                string a = FSignature.Location;
                return a;
            }

            public void SetLocation(string a) {
                FSignature.Location = a;
            }

            public string GetReason() {
                string a = FSignature.Reason;
                return a;
            }

            public void SetReason(string a) {
                FSignature.Reason = a;
            }

            /// <summary>
            /// titleText, unlike its neighbours, lives in this class rather than in FSignature.
            /// </summary>
            public string GetTitleText() {
                string a = titleText;
                return a;
            }

            public void SetTitleText(string a) {
                titleText = a;
            }

            public string GetSignatureName() {
                string a = FSignature.SignatureName;
                return a;
            }

            public void SetSignatureName(string a) {
                FSignature.SignatureName = a;
            }

            /// <summary>
            /// There is no setter. The value reaches FSignature only through AssignSignature.
            /// </summary>
            public string GetFullSignatureName() {
                string a = FSignature.FullSignatureName;
                return a;
            }

            public int GetSignatureType() {
                int a = signatureType;
                return a;
            }

            /// <summary>
            /// Stored as given, with no range check. The Label attribute names the list of values
            /// this setting takes.
            /// </summary>
            public void SetSignatureType([Label("PDFSignatureTypes")] int a) {
                signatureType = a;
            }

            public int GetPadesLevel() {
                int a = padesLevel;
                return a;
            }

            /// <summary>
            /// Stored as given, with no range check. AssignSignature overwrites it when a signature
            /// is loaded.
            /// </summary>
            public void SetPadesLevel([Label("PAdESSignatureLevels")] int a) {
                padesLevel = a;
            }

            public string GetContactInfo() {
                string a = FSignature.ContactInfo;
                return a;
            }

            public void SetContactInfo(string a) {
                FSignature.ContactInfo = a;
            }

            public int GetAllowedChanges() {
                int a = FSignature.AllowedChanges;
                return a;
            }

            /// <summary>
            /// Only bits 1 and 2 of the input survive, and the result is stored as a short. For
            /// example, 7 becomes 3, 2 stays 2, and 4 becomes 0.
            /// </summary>
            public void SetAllowedChanges([Label("PDFSignatureAllowedChange")] int a) {
                short b = (short)0;

                if ((a & 1) != 0) {
                    b |= 1;
                }
                if ((a & 2) != 0) {
                    b |= 2;
                }
                FSignature.AllowedChanges = b;
            }

            public bool GetEmptyField() {
                bool a = FSignature.EmptyField;
                return a;
            }

            public void SetEmptyField(bool a) {
                FSignature.EmptyField = a;
            }

            /// <summary>
            /// Returns the array held by FSignature itself. The setters, by contrast, pass their
            /// input through CloneArray.
            /// </summary>
            public byte[] GetCustomData() {
                byte[] a = FSignature.CustomData;
                return a;
            }

            public void SetCustomData(byte[] a) {
                FSignature.CustomData = SBBufferUtils.__Global.CloneArray(a);
            }

            /// <summary>
            /// This overload forwards its two integer arguments to CloneArray unchanged.
            /// </summary>
            public void SetCustomData(byte[] a, int b, int c) {
                FSignature.CustomData = SBBufferUtils.__Global.CloneArray(a, b, c);
            }

            public bool GetIsTimestamp() {
                bool a = isTimestamp;
                return a;
            }

            public void SetIsTimestamp(bool a) {
                isTimestamp = a;
            }

            /// <summary>
            /// Read-only. It is set by AssignSignature or CopyFrom, and otherwise stays at 0 after
            /// construction or reset.
            /// </summary>
            public int GetCoverageEndsAt() {
                int a = coverageEndsAt;
                return a;
            }

            /// <summary>
            /// These integer widget accessors use WidgetProps.Height, Width, OffsetX and OffsetY.
            /// The config options of the same names, AssignToSignature and CopyFrom use the Real
            /// variants instead.
            /// </summary>
            public int GetWidgetHeight() {
                int a = FSignature.WidgetProps.Height;
                return a;
            }

            public void SetWidgetHeight(int a) {
                FSignature.WidgetProps.Height = a;
            }

            public int GetWidgetWidth() {
                int a = FSignature.WidgetProps.Width;
                return a;
            }

            public void SetWidgetWidth(int a) {
                FSignature.WidgetProps.Width = a;
            }

            public int GetWidgetOffsetX() {
                int a = FSignature.WidgetProps.OffsetX;
                return a;
            }

            public void SetWidgetOffsetX(int a) {
                FSignature.WidgetProps.OffsetX = a;
            }

            public int GetWidgetOffsetY() {
                int a = FSignature.WidgetProps.OffsetY;
                return a;
            }

            public void SetWidgetOffsetY(int a) {
                FSignature.WidgetProps.OffsetY = a;
            }

            /// <summary>
            /// Returns -1 for an invisible signature whatever FSignature.Page holds. Otherwise it
            /// returns FSignature.Page.
            /// </summary>
            public int GetPage() {
                int a;

                if (FSignature.Invisible) {
                    a = -1;
                } else {
                    a = FSignature.Page;
                }
                return a;
            }

            /// <summary>
            /// The names are matched without regard to case and combined with the base class's
            /// names. Each name listed here has a branch in GetConfigProperty, but the DTS* names
            /// and IsLTVEnabled have no branch in SetConfigProperty.
            /// </summary>
            protected internal override bool HasConfigProperty(string a) {
                bool b = base.HasConfigProperty(a)
                    || ValueUtilities.EqualsIgnoreCase(a, "DTSAccuracy")
                    || ValueUtilities.EqualsIgnoreCase(a, "DTSSerialNumber")
                    || ValueUtilities.EqualsIgnoreCase(a, "DTSTSAName")
                    || ValueUtilities.EqualsIgnoreCase(a, "DTSTime")
                    || ValueUtilities.EqualsIgnoreCase(a, "CustomSignedAttributes")
                    || ValueUtilities.EqualsIgnoreCase(a, "CustomUnsignedAttributes")
                    || ValueUtilities.EqualsIgnoreCase(a, "WidgetHeight")
                    || ValueUtilities.EqualsIgnoreCase(a, "WidgetWidth")
                    || ValueUtilities.EqualsIgnoreCase(a, "WidgetOffsetX")
                    || ValueUtilities.EqualsIgnoreCase(a, "WidgetOffsetY")
                    || ValueUtilities.EqualsIgnoreCase(a, "BuildProperties")
                    || ValueUtilities.EqualsIgnoreCase(a, "BuildApplicationName")
                    || ValueUtilities.EqualsIgnoreCase(a, "BuildApplicationVersion")
                    || ValueUtilities.EqualsIgnoreCase(a, "MDPHashAlgorithm")
                    || ValueUtilities.EqualsIgnoreCase(a, "AlternateName")
                    || ValueUtilities.EqualsIgnoreCase(a, "MappingName")
                    || ValueUtilities.EqualsIgnoreCase(a, "IsLTVEnabled");
                return b;
            }

            /// <summary>
            /// Tests the names in turn and formats the matching value through the default value
            /// converter. A name with no match is passed to the base class.
            /// </summary>
            protected internal override string GetConfigProperty(string a) {
                string b;

                if (ValueUtilities.EqualsIgnoreCase(a, "DTSAccuracy")) {
                    b = ComponentBase.ValueConverter.Default.FormatLong(timestampAccuracy);
                } else {
                    if (ValueUtilities.EqualsIgnoreCase(a, "DTSSerialNumber")) {
                        b = ComponentBase.ValueConverter.Default.FormatString(timestampSerialNumber);
                    } else {
                        if (ValueUtilities.EqualsIgnoreCase(a, "DTSTSAName")) {
                            b = ComponentBase.ValueConverter.Default.FormatString(timestampTsaName);
                        } else {
                            if (ValueUtilities.EqualsIgnoreCase(a, "DTSTime")) {
                                b = ComponentBase.ValueConverter.Default.FormatString(timestampTime);
                            } else {
                                if (ValueUtilities.EqualsIgnoreCase(a, "CustomSignedAttributes")) {
                                    b = ComponentBase.ValueConverter.Default.FormatString(customSignedAttributes);
                                } else {
                                    if (ValueUtilities.EqualsIgnoreCase(a, "CustomUnsignedAttributes")) {
                                        b = ComponentBase.ValueConverter.Default.FormatString(customUnsignedAttributes);
                                    } else {
                                        if (ValueUtilities.EqualsIgnoreCase(a, "WidgetHeight")) {
                                            // The widget options report the Real values, not the
                                            // integer ones used by the WidgetHeight-style
                                            // properties.
                                            b = ComponentBase.ValueConverter.Default.FormatDouble(FSignature.WidgetProps.HeightReal);
                                        } else {
                                            if (ValueUtilities.EqualsIgnoreCase(a, "WidgetWidth")) {
                                                b = ComponentBase.ValueConverter.Default.FormatDouble(FSignature.WidgetProps.WidthReal);
                                            } else {
                                                if (ValueUtilities.EqualsIgnoreCase(a, "WidgetOffsetX")) {
                                                    b = ComponentBase.ValueConverter.Default.FormatDouble(FSignature.WidgetProps.OffsetXReal);
                                                } else {
                                                    if (ValueUtilities.EqualsIgnoreCase(a, "WidgetOffsetY")) {
                                                        b = ComponentBase.ValueConverter.Default.FormatDouble(FSignature.WidgetProps.OffsetYReal);
                                                    } else {
                                                        if (ValueUtilities.EqualsIgnoreCase(a, "BuildProperties")) {
                                                            b = ComponentBase.ValueConverter.Default.FormatString(PdfOptionHelper.BuildPropertiesToJson(FSignature.BuildProperties));
                                                        } else {
                                                            if (ValueUtilities.EqualsIgnoreCase(a, "BuildApplicationName")) {
                                                                b = ComponentBase.ValueConverter.Default.FormatString(FSignature.BuildProperties.Application.ModuleName);
                                                            } else {
                                                                if (ValueUtilities.EqualsIgnoreCase(a, "BuildApplicationVersion")) {
                                                                    // The version string RevisionNumberEx takes
                                                                    // priority. If it is empty, a non-zero
                                                                    // RevisionNumber is formatted as a number. Otherwise
                                                                    // the result is an empty string. For example,
                                                                    // RevisionNumberEx "" with RevisionNumber 12 yields
                                                                    // the formatted 12.
                                                                    if (ValueUtilities.IsNullOrEmptyString(FSignature.BuildProperties.Application.RevisionNumberEx)) {
                                                                        if (FSignature.BuildProperties.Application.RevisionNumber != 0) {
                                                                            b = ComponentBase.ValueConverter.Default.FormatLong(FSignature.BuildProperties.Application.RevisionNumber);
                                                                        } else {
                                                                            b = ComponentBase.ValueConverter.Default.FormatString("");
                                                                        }
                                                                    } else {
                                                                        b = ComponentBase.ValueConverter.Default.FormatString(FSignature.BuildProperties.Application.RevisionNumberEx);
                                                                    }
                                                                } else {
                                                                    if (ValueUtilities.EqualsIgnoreCase(a, "MDPHashAlgorithm")) {
                                                                        // Maps the stored numeric code to the same names
                                                                        // SetConfigProperty accepts, giving the underscore
                                                                        // form for SHA-3 and SHAKE. Any other code yields
                                                                        // "Unknown". These results are returned directly,
                                                                        // without the value converter.
                                                                        switch (FSignature.MDPHashAlgorithm) {
                                                                        case 253:
                                                                            b = "auto";
                                                                            break;
                                                                        case 254:
                                                                            b = "none";
                                                                            break;
                                                                        case 1:
                                                                            b = "MD5";
                                                                            break;
                                                                        case 2:
                                                                            b = "SHA1";
                                                                            break;
                                                                        case 3:
                                                                            b = "SHA256";
                                                                            break;
                                                                        case 4:
                                                                            b = "SHA384";
                                                                            break;
                                                                        case 5:
                                                                            b = "SHA512";
                                                                            break;
                                                                        case 6:
                                                                            b = "RIPEMD160";
                                                                            break;
                                                                        case 7:
                                                                            b = "SHA3_256";
                                                                            break;
                                                                        case 8:
                                                                            b = "SHA3_384";
                                                                            break;
                                                                        case 9:
                                                                            b = "SHA3_512";
                                                                            break;
                                                                        case 10:
                                                                            b = "SHAKE_256";
                                                                            break;
                                                                        default:
                                                                            b = "Unknown";
                                                                            break;
                                                                        }
                                                                    } else {
                                                                        if (ValueUtilities.EqualsIgnoreCase(a, "AlternateName")) {
                                                                            b = ComponentBase.ValueConverter.Default.FormatString(FSignature.AlternateName);
                                                                        } else {
                                                                            if (ValueUtilities.EqualsIgnoreCase(a, "MappingName")) {
                                                                                b = ComponentBase.ValueConverter.Default.FormatString(FSignature.MappingName);
                                                                            } else {
                                                                                // Reports ltvEnabled, which AssignSignature and the
                                                                                // reset paths set to false.
                                                                                if (ValueUtilities.EqualsIgnoreCase(a, "IsLTVEnabled")) {
                                                                                    b = ComponentBase.ValueConverter.Default.FormatBool(ltvEnabled);
                                                                                } else {
                                                                                    b = base.GetConfigProperty(a);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return b;
            }

            /// <summary>
            /// Handles only a subset of the names reported by HasConfigProperty. The DTS* names,
            /// IsLTVEnabled and any unmatched name go to the base class.
            /// </summary>
            protected internal override void SetConfigProperty(string a, string b) {
                if (ValueUtilities.EqualsIgnoreCase(a, "CustomSignedAttributes")) {
                    customSignedAttributes = ComponentBase.ValueConverter.Default.FormatRaw(b);
                } else {
                    if (ValueUtilities.EqualsIgnoreCase(a, "CustomUnsignedAttributes")) {
                        customUnsignedAttributes = ComponentBase.ValueConverter.Default.FormatRaw(b);
                    } else {
                        if (ValueUtilities.EqualsIgnoreCase(a, "WidgetHeight")) {
                            // 0.0 is passed as the fallback value for all four size and offset
                            // options. A stored zero is not positive, so it does not switch
                            // AutoSize or AutoPos off in AssignToSignature.
                            FSignature.WidgetProps.HeightReal = ComponentBase.ValueConverter.Default.ParseDoubleValueOr(b, 0.0);
                        } else {
                            if (ValueUtilities.EqualsIgnoreCase(a, "WidgetWidth")) {
                                FSignature.WidgetProps.WidthReal = ComponentBase.ValueConverter.Default.ParseDoubleValueOr(b, 0.0);
                            } else {
                                if (ValueUtilities.EqualsIgnoreCase(a, "WidgetOffsetX")) {
                                    FSignature.WidgetProps.OffsetXReal = ComponentBase.ValueConverter.Default.ParseDoubleValueOr(b, 0.0);
                                } else {
                                    if (ValueUtilities.EqualsIgnoreCase(a, "WidgetOffsetY")) {
                                        FSignature.WidgetProps.OffsetYReal = ComponentBase.ValueConverter.Default.ParseDoubleValueOr(b, 0.0);
                                    } else {
                                        if (ValueUtilities.EqualsIgnoreCase(a, "BuildProperties")) {
                                            // The JSON text fills FSignature.BuildProperties
                                            // through PdfOptionHelper, which is also used for the
                                            // reverse conversion in GetConfigProperty.
                                            PdfOptionHelper.BuildPropertiesFromJson(ComponentBase.ValueConverter.Default.FormatRaw(b), FSignature.BuildProperties);
                                        } else {
                                            if (ValueUtilities.EqualsIgnoreCase(a, "BuildApplicationName")) {
                                                FSignature.BuildProperties.Application.ModuleName = ComponentBase.ValueConverter.Default.FormatRaw(b);
                                            } else {
                                                if (ValueUtilities.EqualsIgnoreCase(a, "BuildApplicationVersion")) {
                                                    // The version is stored as the RevisionNumberEx
                                                    // string. Since GetConfigProperty prefers a
                                                    // non-empty RevisionNumberEx, a value such as "1.2"
                                                    // reads back as written.
                                                    FSignature.BuildProperties.Application.RevisionNumberEx = ComponentBase.ValueConverter.Default.FormatRaw(b);
                                                } else {
                                                    if (ValueUtilities.EqualsIgnoreCase(a, "MDPHashAlgorithm")) {
                                                        // Names are matched without regard to case. The
                                                        // SHA-3 and SHAKE names accept either a hyphen or an
                                                        // underscore. Any other name calls ThrowWithCode,
                                                        // and FSignature.MDPHashAlgorithm is not changed.
                                                        if (ValueUtilities.EqualsIgnoreCase(b, "MD5")) {
                                                            FSignature.MDPHashAlgorithm = 1;
                                                        } else {
                                                            if (ValueUtilities.EqualsIgnoreCase(b, "SHA1")) {
                                                                FSignature.MDPHashAlgorithm = 2;
                                                            } else {
                                                                if (ValueUtilities.EqualsIgnoreCase(b, "SHA256")) {
                                                                    FSignature.MDPHashAlgorithm = 3;
                                                                } else {
                                                                    if (ValueUtilities.EqualsIgnoreCase(b, "SHA384")) {
                                                                        FSignature.MDPHashAlgorithm = 4;
                                                                    } else {
                                                                        if (ValueUtilities.EqualsIgnoreCase(b, "SHA512")) {
                                                                            FSignature.MDPHashAlgorithm = 5;
                                                                        } else {
                                                                            if (ValueUtilities.EqualsIgnoreCase(b, "RIPEMD160")) {
                                                                                FSignature.MDPHashAlgorithm = 6;
                                                                            } else {
                                                                                if (ValueUtilities.EqualsIgnoreCase(b, "SHA3_256") || ValueUtilities.EqualsIgnoreCase(b, "SHA3-256")) {
                                                                                    FSignature.MDPHashAlgorithm = 7;
                                                                                } else {
                                                                                    if (ValueUtilities.EqualsIgnoreCase(b, "SHA3_384") || ValueUtilities.EqualsIgnoreCase(b, "SHA3-384")) {
                                                                                        FSignature.MDPHashAlgorithm = 8;
                                                                                    } else {
                                                                                        if (ValueUtilities.EqualsIgnoreCase(b, "SHA3_512") || ValueUtilities.EqualsIgnoreCase(b, "SHA3-512")) {
                                                                                            FSignature.MDPHashAlgorithm = 9;
                                                                                        } else {
                                                                                            if (ValueUtilities.EqualsIgnoreCase(b, "SHAKE_256") || ValueUtilities.EqualsIgnoreCase(b, "SHAKE-256")) {
                                                                                                FSignature.MDPHashAlgorithm = 10;
                                                                                            } else {
                                                                                                if (ValueUtilities.EqualsIgnoreCase(b, "auto")) {
                                                                                                    FSignature.MDPHashAlgorithm = 253;
                                                                                                } else {
                                                                                                    if (ValueUtilities.EqualsIgnoreCase(b, "none")) {
                                                                                                        FSignature.MDPHashAlgorithm = 254;
                                                                                                    } else {
                                                                                                        ValueUtilities.ThrowWithCode(1048577, "Invalid value");
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    } else {
                                                        if (ValueUtilities.EqualsIgnoreCase(a, "AlternateName")) {
                                                            FSignature.AlternateName = ComponentBase.ValueConverter.Default.FormatRaw(b);
                                                        } else {
                                                            if (ValueUtilities.EqualsIgnoreCase(a, "MappingName")) {
                                                                FSignature.MappingName = ComponentBase.ValueConverter.Default.FormatRaw(b);
                                                            } else {
                                                                base.SetConfigProperty(a, b);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns an instance with constructor defaults, with nothing copied from this one.
            /// </summary>
            public override CloneableItem NewInstance() {
                CloneableItem a = new PdfSignatureSettings();

                return a;
            }

            /// <summary>
            /// Rejects any argument that is not a PdfSignatureSettings. Most values go through the
            /// setters, so AllowedChanges is masked again and CustomData goes through CloneArray.
            /// Only the four Real size and offset values of the widget are copied. The remaining
            /// fields are assigned directly, and the base class copies its part last.
            /// </summary>
            public override void CopyFrom(CloneableItem a) {
                PdfSignatureSettings b = this;

                if (!(a is PdfSignatureSettings)) {
                    ValueUtilities.ThrowInvalidObjectType();
                }
                b.SetAuthorName((a as PdfSignatureSettings).AuthorName);
                b.SetLocation((a as PdfSignatureSettings).Location);
                b.SetReason((a as PdfSignatureSettings).Reason);
                b.SetTitleText((a as PdfSignatureSettings).TitleText);
                b.SetSignatureName((a as PdfSignatureSettings).SignatureName);
                FSignature.AlternateName = (a as PdfSignatureSettings).FSignature.AlternateName;
                FSignature.MappingName = (a as PdfSignatureSettings).FSignature.MappingName;
                b.SetPadesLevel((a as PdfSignatureSettings).PadesLevel);
                b.SetContactInfo((a as PdfSignatureSettings).ContactInfo);
                b.SetAllowedChanges((a as PdfSignatureSettings).AllowedChanges);
                b.SetEmptyField((a as PdfSignatureSettings).EmptyField);
                b.SetCustomData((a as PdfSignatureSettings).CustomData);
                b.SetIsTimestamp((a as PdfSignatureSettings).IsTimestamp);
                FSignature.WidgetProps.HeightReal = (a as PdfSignatureSettings).FSignature.WidgetProps.HeightReal;
                FSignature.WidgetProps.WidthReal = (a as PdfSignatureSettings).FSignature.WidgetProps.WidthReal;
                FSignature.WidgetProps.OffsetXReal = (a as PdfSignatureSettings).FSignature.WidgetProps.OffsetXReal;
                FSignature.WidgetProps.OffsetYReal = (a as PdfSignatureSettings).FSignature.WidgetProps.OffsetYReal;
                coverageEndsAt = (a as PdfSignatureSettings).coverageEndsAt;
                titleText = (a as PdfSignatureSettings).titleText;
                signatureType = (a as PdfSignatureSettings).signatureType;
                padesLevel = (a as PdfSignatureSettings).padesLevel;
                isTimestamp = (a as PdfSignatureSettings).isTimestamp;
                ltvEnabled = (a as PdfSignatureSettings).ltvEnabled;
                coverageEndsAt = (a as PdfSignatureSettings).coverageEndsAt;
                isSealed = (a as PdfSignatureSettings).isSealed;
                timestampAccuracy = (a as PdfSignatureSettings).timestampAccuracy;
                timestampSerialNumber = (a as PdfSignatureSettings).timestampSerialNumber;
                timestampTsaName = (a as PdfSignatureSettings).timestampTsaName;
                timestampTime = (a as PdfSignatureSettings).timestampTime;
                customSignedAttributes = (a as PdfSignatureSettings).customSignedAttributes;
                customUnsignedAttributes = (a as PdfSignatureSettings).customUnsignedAttributes;
                base.CopyFrom(a);
            }

            /// <summary>
            /// The base state is reset first. Then the current FSignature is passed to
            /// DisposeAndNull and replaced by a new one, so widget, build and MDP settings held on
            /// the old object are lost. The field defaults match the constructor, and references
            /// taken earlier through NativeSignature still point to the old object.
            /// </summary>
            public override void ResetState() {
                base.ResetState();
                object auto = FSignature;
                ValueUtilities.DisposeAndNull(ref auto);
                FSignature = (Pdf.TElPDFSignature)auto;
                FSignature = new Pdf.TElPDFSignature(null);
                titleText = "";
                signatureType = 2;
                padesLevel = 2;
                isTimestamp = false;
                ltvEnabled = false;
                coverageEndsAt = 0;
                isSealed = false;
                timestampAccuracy = 0L;
                timestampSerialNumber = "";
                timestampTsaName = "";
                timestampTime = "";
                customSignedAttributes = "";
                customUnsignedAttributes = "";
            }

            /// <summary>
            /// Creates the wrapped signature and sets the defaults that ResetState also uses. Both
            /// signatureType and padesLevel start at 2.
            /// </summary>
            public PdfSignatureSettings() {
                FSignature = new Pdf.TElPDFSignature(null);
                titleText = "";
                signatureType = 2;
                padesLevel = 2;
                isTimestamp = false;
                ltvEnabled = false;
                coverageEndsAt = 0;
                isSealed = false;
                timestampAccuracy = 0L;
                timestampSerialNumber = "";
                timestampTsaName = "";
                timestampTime = "";
                customSignedAttributes = "";
                customUnsignedAttributes = "";
            }

            /// <summary>
            /// Passes FSignature to DisposeAndNull before the base class releases its own part.
            /// FSignature then holds whatever that call leaves in its ref argument.
            /// </summary>
            public override void DisposeManaged() {
                object auto = FSignature;
                ValueUtilities.DisposeAndNull(ref auto);
                FSignature = (Pdf.TElPDFSignature)auto;
                base.DisposeManaged();
            }

            /// <summary>
            /// Each property below forwards to its Get or Set method, so any rule in those methods,
            /// such as masking in SetAllowedChanges, also applies through the property.
            /// </summary>
            public string AuthorName {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetAuthorName();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetAuthorName(value);
                }
            }

            public string Location {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetLocation();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetLocation(value);
                }
            }

            public string Reason {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetReason();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetReason(value);
                }
            }

            public string TitleText {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetTitleText();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetTitleText(value);
                }
            }

            public string SignatureName {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetSignatureName();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetSignatureName(value);
                }
            }

            public string FullSignatureName {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetFullSignatureName();
                }
            }

            public int SignatureType {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetSignatureType();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetSignatureType(value);
                }
            }

            public int PadesLevel {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetPadesLevel();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetPadesLevel(value);
                }
            }

            public string ContactInfo {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetContactInfo();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetContactInfo(value);
                }
            }

            public int AllowedChanges {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetAllowedChanges();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetAllowedChanges(value);
                }
            }

            public bool EmptyField {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetEmptyField();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetEmptyField(value);
                }
            }

            public byte[] CustomData {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetCustomData();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetCustomData(value);
                }
            }

            public bool IsTimestamp {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetIsTimestamp();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetIsTimestamp(value);
                }
            }

            /// <summary>
            /// The four widget properties use the integer accessors, not the Real values used by
            /// the config options.
            /// </summary>
            public int WidgetHeight {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetWidgetHeight();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetWidgetHeight(value);
                }
            }

            public int WidgetWidth {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetWidgetWidth();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetWidgetWidth(value);
                }
            }

            public int WidgetOffsetX {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetWidgetOffsetX();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetWidgetOffsetX(value);
                }
            }

            public int WidgetOffsetY {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetWidgetOffsetY();
                }
                set {
                    PdfSignatureSettings a = this;
                    a.SetWidgetOffsetY(value);
                }
            }

            /// <summary>
            /// Read-only. It returns -1 for invisible signatures, as GetPage does.
            /// </summary>
            public int Page {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetPage();
                }
            }

            public int CoverageEndsAt {
                get {
                    PdfSignatureSettings a = this;
                    return a.GetCoverageEndsAt();
                }
            }

            /// <summary>
            /// Returns the live wrapped object, so changes made through it change this settings
            /// object. After ResetState it returns a different object.
            /// </summary>
            [PropertyInfo(false)]
            public Pdf.TElPDFSignature NativeSignature {
                get {
                    return FSignature;
                }
            }
        }
}

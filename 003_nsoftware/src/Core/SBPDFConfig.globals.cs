/*
 * Converts the PDF component's configuration values between their text form and the flag integers,
 * enums, permission objects and build-property objects that the PDF layer uses. It also finds
 * system font folders and TrueType font names, and caches both lists in shared static strings on
 * CommonHelpers so that later calls skip the disk scan. It prepares a writable working stream from
 * a file, a stream or a byte array, copying through a temp file when a temp directory is given.
 * Temp paths are recorded in a caller-owned list that DeleteTemporaryFiles later empties. Invalid
 * names and values raise the library's base error with a numeric code.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime;

using SBUtils;
using SBTypes;


using SBBaseClasses;
using SBConstants;
using SBX509;
using SBStrUtils;
using SBStreams;






using SBCustomCertStorage;

using SBMIME;





using SBCRL;
using SBASN1Tree;
using SBASN1;

using SBMessages;

using SBCryptoProv;


using SBRDN;

using SBAlgorithmIdentifier;



using SBPKCS7;



using SBWinCertStorage;

using SBSSLCommon;


using SBHTTPSClient;












using SBCustomFSAdapter;
using SBDiskFSAdapter;



using SBSSHKeyStorage;









using SBHashFunction;




using SBRSA;
using SBDSA;








using SBSHA3;



using SBMLDSA;










using SBCertValidator;

using SBSSLClient;

using SBSSLServer;
using SBPGPKeys;







using SBCAdES;




using SBJWCrypto;







using SBPKCS12;
using SBXMLDefs;



using SBJSON;



















using SBTSPCommon;
using SBTSPClient;























using SBPDFUtils;


















using System.Runtime.CompilerServices;
using SBCRLStorage;









using SBAES;



using SBSSLConstants;

































namespace Core {
    /// <summary>
    /// Stateless static helper. Each flag parser reads a comma-separated list of option names, and
    /// its matching ToString method writes the same bits back in a fixed order, so a parsed value
    /// survives a round trip even though the order and case of the input names do not.
    /// </summary>
    internal class PdfOptionHelper
    {
        /// <summary>
        /// Delimited String -> Acrobat compatibility flags
        /// </summary>
        /// <param name="Value">values: '[AcrobatFriendlyAcroForm,][AdjustTimesToUTC]'</param>
        public static int ParseAcrobatOptions(string Value)
        {
            // The input is trimmed and lowercased first. Later comparisons also ignore case, so
            // "ADJUSTTIMESTOUTC" is accepted as well.
            string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(Value));
            string item;
            int separatorPos, result;
            // A null, empty or whitespace-only value, or the single word "none", gives 0 and never
            // reaches the loop. "none" inside a longer list is treated as an unknown name and
            // throws.
            if (!ValueUtilities.IsNullOrEmptyString(rest) ? SBStrUtils.__Global.StringEquals(rest, "none", true) : true)
            {
                result = 0;
                return result;
            }
            result = 0;
            while (!ValueUtilities.IsNullOrEmptyString(rest))
            {
                // Takes one item off the front of the list on each pass. The item before the first
                // comma is trimmed, and the remainder after it is trimmed too, so spaces around
                // commas are allowed.
                separatorPos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
                if (separatorPos >= ValueUtilities.Zero())
                {
                    item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), separatorPos - ValueUtilities.Zero()));
                    rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, separatorPos + 1));
                }
                else
                {
                    // When no comma is left, the whole remainder is the last item. Clearing rest
                    // ends the loop.
                    item = rest;
                    rest = "";
                }
                // Example: "AdjustTimesToUTC, AcrobatFriendlyAcroForm" gives 2 | 1 = 3. A repeated
                // name ORs in the same bit again, so duplicates do no harm.
                if (SBStrUtils.__Global.StringEquals(item, "AcrobatFriendlyAcroForm", true))
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "AdjustTimesToUTC", true))
                {
                    result |= 2;
                }
                else
                {
                    // An unknown name throws. So does an empty item between two commas, as in
                    // "a,,b", because "" matches no name. A trailing comma is accepted, since the
                    // trimmed remainder is empty and the loop stops.
                    throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
            }
            return result;
        }

        /// <summary>
        /// Delimited String <- Acrobat compatibility flags
        /// </summary>
        /// <param name="Value">values: 'AcrobatFriendlyAcroForm,AdjustTimesToUTC'</param>
        /// <returns>Empty, or a comma-delimited subset of above</returns>
        public static string AcrobatOptionsToString(int Value)
        {
            // Only bits 1 and 2 are read, and any other set bits are dropped silently. Example: 3
            // gives "AcrobatFriendlyAcroForm,AdjustTimesToUTC", and 0 gives "" rather than "none".
            string result = "";
            if ((1 & Value) > 0)
            {
                result = "AcrobatFriendlyAcroForm";
            }
            if ((2 & Value) > 0)
            {
                // A comma is written only when a name is already present, so there is never a
                // leading or trailing separator.
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "AdjustTimesToUTC";
            }
            return result;
        }

        /// <summary>
        /// Delimited String -> creation flags
        /// </summary>
        /// <param name="Value">values: '[SuppressEmptyAuthorName,][AddAnnotationForInvisibleSignature]'</param>
        public static int ParseCreationOptions(string Value)
        {
            // Same parsing scheme as ParseAcrobatOptions: the input is trimmed and lowercased,
            // empty or "none" gives 0, and a comma-separated list of names is ORed into bits 1 and
            // 2.
            string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(Value));
            string item;
            int separatorPos, result;
            if (!ValueUtilities.IsNullOrEmptyString(rest) ? SBStrUtils.__Global.StringEquals(rest, "none", true) : true)
            {
                result = 0;
                return result;
            }
            result = 0;
            while (!ValueUtilities.IsNullOrEmptyString(rest))
            {
                // Splits off the next comma-delimited item and trims both parts.
                separatorPos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
                if (separatorPos >= ValueUtilities.Zero())
                {
                    item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), separatorPos - ValueUtilities.Zero()));
                    rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, separatorPos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                if (SBStrUtils.__Global.StringEquals(item, "SuppressEmptyAuthorName", true))
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "AddAnnotationForInvisibleSignature", true))
                {
                    result |= 2;
                }
                else
                {
                    // An unrecognised or empty item rejects the whole value. No partial result is
                    // returned.
                    throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
            }
            return result;
        }

        /// <summary>
        /// Delimited String <- creation flags
        /// </summary>
        /// <param name="Value">values: 'SuppressEmptyAuthorName,AddAnnotationForInvisibleSignature'</param>
        /// <returns>Empty, or a comma-delimited subset of above</returns>
        public static string CreationOptionsToString(int Value)
        {
            // Writes bits 1 and 2 in that order and ignores every other bit. Example: 2 gives
            // "AddAnnotationForInvisibleSignature".
            string result = "";
            if ((1 & Value) > 0)
            {
                result = "SuppressEmptyAuthorName";
            }
            if ((2 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "AddAnnotationForInvisibleSignature";
            }
            return result;
        }

        /// <summary>
        /// Delimited String -> PDFSigningFlags
        /// </summary>
        /// <param name="Value">values: '[UseSigningCertificateV2,][IncludeAllRevInfoToDSS,][CreateVRIDictionaries,][UseUndefBEREncoding,][TolerateMissingSigningCertificate,][CompressDSS,][CreatePBADCompatibleSignature,][EnforcePDFACompliance]'</param>
        public static int ParseSignatureOptions(string Value)
        {
            // Same parsing scheme as the other flag parsers, but with eight names mapped to bits 1
            // through 128 in the order they are tested below.
            string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(Value));
            string item;
            int separatorPos, result;
            // Empty, null, whitespace-only or "none" gives 0.
            if (!ValueUtilities.IsNullOrEmptyString(rest) ? SBStrUtils.__Global.StringEquals(rest, "none", true) : true)
            {
                result = 0;
                return result;
            }
            result = 0;
            while (!ValueUtilities.IsNullOrEmptyString(rest))
            {
                // Takes the next item off the front; trimming allows input such as "CompressDSS ,
                // EnforcePDFACompliance".
                separatorPos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
                if (separatorPos >= ValueUtilities.Zero())
                {
                    item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), separatorPos - ValueUtilities.Zero()));
                    rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, separatorPos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                // Example: "CompressDSS,UseSigningCertificateV2" gives 32 | 1 = 33. Order in the
                // input does not matter.
                if (SBStrUtils.__Global.StringEquals(item, "UseSigningCertificateV2", true))
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "IncludeAllRevInfoToDSS", true))
                {
                    result |= 2;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "CreateVRIDictionaries", true))
                {
                    result |= 4;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "UseUndefBEREncoding", true))
                {
                    result |= 8;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "TolerateMissingSigningCertificate", true))
                {
                    result |= 16;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "CompressDSS", true))
                {
                    result |= 32;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "CreatePBADCompatibleSignature", true))
                {
                    result |= 64;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "EnforcePDFACompliance", true))
                {
                    result |= 128;
                }
                else
                {
                    // Any name outside the eight listed, including an empty item, throws with the
                    // invalid-value code.
                    throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
            }
            return result;
        }

        /// <summary>
        /// Delimited String <- PDFSigningFlags
        /// </summary>
        /// <param name="Value">values: 'UseSigningCertificateV2,IncludeAllRevInfoToDSS,CreateVRIDictionaries,UseUndefBEREncoding,TolerateMissingSigningCertificate,CompressDSS,CreatePBADCompatibleSignature,EnforcePDFACompliance'</param>
        /// <returns>Empty, or a comma-delimited subset of above</returns>
        public static string SignatureOptionsToString(int Value)
        {
            // Names are written in ascending bit order whatever order they were parsed in.
            // Example: 33 gives "UseSigningCertificateV2,CompressDSS". Bits above 128 are ignored.
            string result = "";
            if ((1 & Value) > 0)
            {
                result = "UseSigningCertificateV2";
            }
            if ((2 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "IncludeAllRevInfoToDSS";
            }
            if ((4 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "CreateVRIDictionaries";
            }
            if ((8 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "UseUndefBEREncoding";
            }
            if ((16 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "TolerateMissingSigningCertificate";
            }
            if ((32 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "CompressDSS";
            }
            if ((64 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "CreatePBADCompatibleSignature";
            }
            if ((128 & Value) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "EnforcePDFACompliance";
            }
            return result;
        }

        /// <summary>
        /// String -> TSBPAdESExtensionIdentifierMode
        /// </summary>
        /// <param name="Value">values: 'none, NoExtensionIdentifier, ESIC, ADBE, ADBEIfNotPresent, Both'</param>
        public static PAdES.TSBPAdESExtensionIdentifierMode ExtensionIdentifierModeFromString(string Value)
        {
            // Unlike the flag parsers, this value is neither trimmed nor split, so " ESIC" with a
            // leading space throws.
            PAdES.TSBPAdESExtensionIdentifierMode result;
            // Null, empty, "none" and "NoExtensionIdentifier" (case-insensitive) all select
            // peimNoExtensionIdentifier. The nested conditional tests emptiness or "none" first
            // and "NoExtensionIdentifier" only after that.
            if (!(!ValueUtilities.IsNullOrEmptyString(Value) ? SBStrUtils.__Global.StringEquals(Value, "none", true) : true) ? SBStrUtils.__Global.StringEquals(Value, "NoExtensionIdentifier", true) : true)
            {
                result = PAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
            }
            else if (SBStrUtils.__Global.StringEquals(Value, "ESIC", true))
            {
                result = PAdES.TSBPAdESExtensionIdentifierMode.peimESIC;
            }
            else if (SBStrUtils.__Global.StringEquals(Value, "ADBE", true))
            {
                result = PAdES.TSBPAdESExtensionIdentifierMode.peimADBE;
            }
            else if (SBStrUtils.__Global.StringEquals(Value, "ADBEIfNotPresent", true))
            {
                result = PAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent;
            }
            else if (SBStrUtils.__Global.StringEquals(Value, "Both", true))
            {
                result = PAdES.TSBPAdESExtensionIdentifierMode.peimBoth;
            }
            else
            {
                // Any other text throws the invalid-value error.
                throw new SecureBlackboxErrorBase(1048580, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// String <- TSBPAdESExtensionIdentifierMode
        /// </summary>
        /// <param name="Value">values: 'none, ESIC, ADBE, ADBEIfNotPresent, Both'</param>
        public static string ExtensionIdentifierModeToString(PAdES.TSBPAdESExtensionIdentifierMode Value)
        {
            // Every value not listed below, including peimNoExtensionIdentifier, is written as
            // "none", which the parser maps back to peimNoExtensionIdentifier.
            string result;
            if (Value == PAdES.TSBPAdESExtensionIdentifierMode.peimESIC)
            {
                result = "ESIC";
            }
            else if (Value == PAdES.TSBPAdESExtensionIdentifierMode.peimADBE)
            {
                result = "ADBE";
            }
            else if (Value == PAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent)
            {
                result = "ADBEIfNotPresent";
            }
            else if (Value == PAdES.TSBPAdESExtensionIdentifierMode.peimBoth)
            {
                result = "Both";
            }
            else
            {
                result = "none";
            }
            return result;
        }

        /// <summary>
        /// String -> TSBPDFColorSpaceType
        /// </summary>
        /// <param name="Value">values: 'none, RGB, Gray, CMYK'</param>
        public static Pdf.TSBPDFColorSpaceType ImageColorSpaceTypeFromString(string Value)
        {
            // Comparison ignores case, and the value is not trimmed.
            Pdf.TSBPDFColorSpaceType result;
            // Null or empty selects pcstNone here. The later branches therefore only ever see
            // non-empty text, and for them the conditional reduces to a case-insensitive name
            // match.
            if (!ValueUtilities.IsNullOrEmptyString(Value) ? ValueUtilities.EqualsIgnoreCase(Value, "none") : true)
            {
                result = Pdf.TSBPDFColorSpaceType.pcstNone;
            }
            else if (!ValueUtilities.IsNullOrEmptyString(Value) ? ValueUtilities.EqualsIgnoreCase(Value, "RGB") : true)
            {
                result = Pdf.TSBPDFColorSpaceType.pcstRGB;
            }
            else if (!ValueUtilities.IsNullOrEmptyString(Value) ? ValueUtilities.EqualsIgnoreCase(Value, "Gray") : true)
            {
                result = Pdf.TSBPDFColorSpaceType.pcstGray;
            }
            else if (!ValueUtilities.IsNullOrEmptyString(Value) ? ValueUtilities.EqualsIgnoreCase(Value, "CMYK") : true)
            {
                result = Pdf.TSBPDFColorSpaceType.pcstCMYK;
            }
            else
            {
                // Names other than none, RGB, Gray and CMYK throw.
                throw new SecureBlackboxErrorBase(1048580, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// String <- TSBPDFColorSpaceType
        /// </summary>
        /// <param name="Value">values: 'RGB, Gray, CMYK', or empty</param>
        public static string ImageColorSpaceTypeToString(Pdf.TSBPDFColorSpaceType Value)
        {
            // pcstNone, and any value not listed, becomes an empty string, which
            // ImageColorSpaceTypeFromString reads back as pcstNone.
            string result;
            if (Value == Pdf.TSBPDFColorSpaceType.pcstRGB)
            {
                result = "RGB";
            }
            else if (Value == Pdf.TSBPDFColorSpaceType.pcstGray)
            {
                result = "Gray";
            }
            else if (Value == Pdf.TSBPDFColorSpaceType.pcstCMYK)
            {
                result = "CMYK";
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Delimited String -> output intent profile flags
        /// </summary>
        /// <param name="Value">values: '[GTS_PDFA1.sRGB,][GTS_PDFX.sRGB]'</param>
        public static int ParseOutputIntentProfiles(string Value)
        {
            // Same list parser as the option flags: empty or "none" gives 0, and the names map to
            // bits 1 and 2.
            string rest = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(Value));
            string item;
            int separatorPos, result;
            if (!ValueUtilities.IsNullOrEmptyString(rest) ? SBStrUtils.__Global.StringEquals(rest, "none", true) : true)
            {
                result = 0;
                return result;
            }
            result = 0;
            while (!ValueUtilities.IsNullOrEmptyString(rest))
            {
                // Splits on the first comma and trims. The dot inside a profile name is an
                // ordinary character here.
                separatorPos = ValueUtilities.IndexOfOrdinal(rest, new string(',', 1));
                if (separatorPos >= ValueUtilities.Zero())
                {
                    item = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(rest, ValueUtilities.Zero(), separatorPos - ValueUtilities.Zero()));
                    rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(rest, separatorPos + 1));
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                // Example: "gts_pdfx.srgb" gives 2, because the input is lowercased and the
                // comparison ignores case.
                if (SBStrUtils.__Global.StringEquals(item, "GTS_PDFA1.sRGB", true))
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "GTS_PDFX.sRGB", true))
                {
                    result |= 2;
                }
                else
                {
                    // An unknown or empty profile name throws.
                    throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
            }
            return result;
        }

        /// <summary>
        /// Delimited String <- output intent profile flags
        /// </summary>
        /// <param name="Value">values: 'GTS_PDFA1.sRGB,GTS_PDFX.sRGB'</param>
        /// <returns>Empty, or a comma-delimited subset of above</returns>
        public static string OutputIntentProfilesToString(int Value)
        {
            // Writes the profile names for bits 1 and 2 in that order. Other bits are ignored.
            string result = "";
            if ((Value & 1) > 0)
            {
                result = "GTS_PDFA1.sRGB";
            }
            if ((Value & 2) > 0)
            {
                if (!ValueUtilities.IsNullOrEmptyString(result))
                {
                    result += ",";
                }
                result += "GTS_PDFX.sRGB";
            }
            return result;
        }

        /// <summary>
        /// Fills Paths with the folders to search for fonts. The first non-empty result is cached
        /// as newline text in CommonHelpers.DefaultEmptyValue and replayed on every later call.
        /// </summary>
        public static void GetSystemFontPaths(SBStringList.TElStringList Paths)
        {
            PdfOptionHelper.FontSearchState state;
            string dir;
            PdfOptionHelper.FontSearchState empty;
            // The state struct only wraps the caller's list, so everything added through it,
            // including by LoadFontPathsFromConfig, lands in Paths.
            empty = default;
            state = empty;
            state.Paths = Paths;
            // Cache hit: Text replaces the list's whole contents with the cached lines, and the
            // platform probing below is skipped.
            if (!ValueUtilities.IsNullOrEmptyString(CommonHelpers.DefaultEmptyValue))
            {
                state.Paths.Text = CommonHelpers.DefaultEmptyValue;
                return;
            }
            if (SBUtils.__Global.IsWindowsOS())
            {
                // Uses the system Windows directory from windir, falling back to SystemRoot. When
                // both are empty the system Fonts folder is left out.
                dir = System.Environment.GetEnvironmentVariable("windir");
                if (ValueUtilities.IsNullOrEmptyString(dir))
                {
                    dir = System.Environment.GetEnvironmentVariable("SystemRoot");
                }
                if (!ValueUtilities.IsNullOrEmptyString(dir))
                {
                    state.Paths.Add(System.IO.Path.Combine(dir, "Fonts"));
                }
                dir = "";
                // The per-user font folder under LOCALAPPDATA is added only when that variable is
                // set.
                dir = System.Environment.GetEnvironmentVariable("LOCALAPPDATA");
                if (!ValueUtilities.IsNullOrEmptyString(dir))
                {
                    state.Paths.Add(System.IO.Path.Combine(dir, "Microsoft\\Windows\\Fonts"));
                }
            }
            else if (SBUtils.__Global.IsMacOS())
            {
                // Three fixed macOS folders are added. The "~" is stored literally and is not
                // expanded here.
                state.Paths.Add("/System/Library/Fonts/");
                state.Paths.Add("/Library/Fonts/");
                state.Paths.Add("~/Library/Fonts/");
            }
            else
            {
                // On other systems, font folders come from the <dir> entries of the two fontconfig
                // files, and a missing file is simply skipped.
                LoadFontPathsFromConfig(ref state, "/etc/fonts/fonts.conf");
                LoadFontPathsFromConfig(ref state, "/usr/local/etc/fonts/fonts.conf");
                // "/system/fonts" is appended only if no config already listed it. This also means
                // the non-Windows result is never empty, so it is always cached.
                if (state.Paths.IndexOf("/system/fonts") < 0)
                {
                    state.Paths.Add("/system/fonts");
                }
            }
            // The list is cached as-is. Paths is not cleared before adding, so anything already in
            // it becomes part of the cache. An empty list on Windows caches nothing, so it is
            // recomputed next time.
            CommonHelpers.DefaultEmptyValue = state.Paths.Text;
        }

        /// <summary>
        /// Builds a name=file list of the TrueType fonts found in the system font folders. The
        /// first non-empty result is cached in CommonHelpers.EmptyValueAlt and replayed on later
        /// calls.
        /// </summary>
        public static void GetSystemFontNames(SBStringList.TElStringList Names)
        {
            if (!ValueUtilities.IsNullOrEmptyString(CommonHelpers.EmptyValueAlt))
            {
                Names.Text = CommonHelpers.EmptyValueAlt;
                return;
            }
            SBStringList.TElStringList paths;
            SBDiskFSAdapter.TElDiskFileSystemAdapter fsAdapter;
            string fontFile, fontName;
            SBCustomFSAdapter.TElVFSEntryInformationList entries=null;
            // The path list and disk adapter are owned here and released in the outer finally,
            // whichever way the scan ends.
            paths = new SBStringList.TElStringList();
            fsAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            // Case-insensitive matching lets the "*.*" mask and the extension test work with
            // mixed-case file names.
            fsAdapter.CaseSensitive = false;
            SBOpenTypeFont.TElOTFFileInfo fontInfo;
            int pathIndex, entryIndex, errorCode, pathCount, entryCount;
            object obj;
            try
            {
                GetSystemFontPaths(paths);
                // Counted loop written as do-while: the upper bound is Count-1, the guard skips an
                // empty list, and then the bound is raised to Count so the loop runs while the
                // index is not equal to Count. Example: with 3 paths it visits indexes 0, 1 and 2.
                pathCount = paths.Count - 1;
                pathIndex = 0;
                if (pathIndex <= pathCount)
                {
                    pathCount++;
                    do
                    {
                        System.Exception ex;
                        try
                        {
                            try
                            {
                                // A non-zero result from the enumeration becomes an exception. The
                                // per-directory catch below then decides whether to skip that
                                // folder or abort.
                                errorCode = fsAdapter.EnumDirectoryEntries(paths[pathIndex], "*.*", false, out entries);
                                if (errorCode != 0)
                                {
                                    ValueUtilities.ThrowWithCode(errorCode, "Failed to enumerate directory");
                                }
                                entryCount = entries.Count - 1;
                                entryIndex = 0;
                                if (entryIndex <= entryCount)
                                {
                                    entryCount++;
                                    do
                                    {
                                        // Only regular files whose extension is "ttf" in any case
                                        // are opened. Folders and other font formats are skipped.
                                        if (entries[entryIndex].FileType == SBCustomFSAdapter.TSBFileType.sftFile ? ValueUtilities.EqualsIgnoreCase(SBStrUtils.__Global.SBExtractFileExt(entries[entryIndex].FullName, false), "ttf") : false)
                                        {
                                            try
                                            {
                                                fontInfo = new SBOpenTypeFont.TElOTFFileInfo();
                                                try
                                                {
                                                    // The full path is rebuilt from the search folder
                                                    // and the entry name using the adapter's separator,
                                                    // and GetFullPath normalises it.
                                                    fontFile = System.IO.Path.GetFullPath(paths[pathIndex] + new string(fsAdapter.PathSeparator, 1) + entries[entryIndex].FullName);
                                                    fontInfo.LoadFromFile(fontFile, false);
                                                    // The full font name is preferred, with the
                                                    // PostScript name as a fallback. A font with neither
                                                    // is not listed.
                                                    fontName = fontInfo.FullFontName;
                                                    if (ValueUtilities.IsNullOrEmptyString(fontName))
                                                    {
                                                        fontName = fontInfo.PostscriptName;
                                                    }
                                                    if (!ValueUtilities.IsNullOrEmptyString(fontName))
                                                    {
                                                        // Stores the font under its name, with the file path
                                                        // as the value.
                                                        Names.SetValue(fontName, fontFile);
                                                    }
                                                }
                                                finally
                                                {
                                                    // Disposes the font reader after each file, so at
                                                    // most one is open at a time.
                                                    obj = fontInfo;
                                                    ValueUtilities.DisposeAndNull(ref obj);
                                                    fontInfo = (SBOpenTypeFont.TElOTFFileInfo)obj;
                                                }
                                            }
                                            catch (System.Exception fontEx)
                                            {
                                                // A file that cannot be read is passed to the
                                                // default handler, and the scan goes on with the
                                                // next file unless the handler asks for a rethrow.
                                                ex = fontEx;
                                                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                                                {
                                                    throw;
                                                }
                                            }
                                        }
                                        entryIndex++;
                                    } while (entryIndex != entryCount);
                                }
                            }
                            finally
                            {
                                // Releases this folder's entry list before moving to the next
                                // path.
                                obj = entries;
                                ValueUtilities.DisposeAndNull(ref obj);
                                entries = (SBCustomFSAdapter.TElVFSEntryInformationList)obj;
                            }
                        }
                        catch (System.Exception dirEx)
                        {
                            // A folder that cannot be listed, such as one that does not exist,
                            // goes to the default handler and is skipped unless the handler asks
                            // for a rethrow.
                            ex = dirEx;
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                            {
                                throw;
                            }
                        }
                        pathIndex++;
                    } while (pathIndex != pathCount);
                }
            }
            finally
            {
                obj = fsAdapter;
                ValueUtilities.DisposeAndNull(ref obj);
                fsAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
                obj = paths;
                ValueUtilities.DisposeAndNull(ref obj);
                paths = (SBStringList.TElStringList)obj;
            }
            // Only a non-empty result will short-circuit the next call, so a machine with no .ttf
            // files rescans every time.
            CommonHelpers.EmptyValueAlt = Names.Text;
        }

        /// <summary>
        /// Converts the information about PDF application, that created signatures, to JSON
        /// </summary>
        /// <param name="BuildProps"></param>
        public static string BuildPropertiesToJson(Pdf.TElPDFBuildProperties BuildProps)
        {
            // Produces a JSON object with up to four keys, "App", "Filter", "PubSec" and "SigQ"; a
            // section is written only when it is not empty.
            SBJSON.TElJsonObject json;
            string result = default;
            // Entirely empty build properties give "" rather than "{}". BuildPropertiesFromJson
            // treats "" as "nothing to load".
            if (BuildProps.IsEmpty())
            {
                result = "";
                return result;
            }
            try
            {
                json = new SBJSON.TElJsonObject();
                try
                {
                    if (!BuildProps.Application.IsEmpty())
                    {
                        // The application section uses its own writer, which also writes the REx
                        // field on top of the common fields.
                        json.SetObject("App", ApplicationBuildDataToJson(BuildProps.Application));
                    }
                    if (!BuildProps.Filter.IsEmpty())
                    {
                        json.SetObject("Filter", BuildDataToJson(BuildProps.Filter));
                    }
                    if (!BuildProps.PubSec.IsEmpty())
                    {
                        json.SetObject("PubSec", BuildDataToJson(BuildProps.PubSec));
                    }
                    if (!BuildProps.SigQ.IsEmpty())
                    {
                        // The SigQ section adds the Preview flag to the common fields.
                        json.SetObject("SigQ", SigQBuildDataToJson(BuildProps.SigQ));
                    }
                    result = json.Write();
                }
                finally
                {
                    // The JSON object is disposed whether or not writing succeeded. Every child
                    // object was attached to it, so none of them is released separately here.
                    object obj = json;
                    ValueUtilities.DisposeAndNull(ref obj);
                    json = (SBJSON.TElJsonObject)obj;
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                StreamUtils.ThrowWithMessage(ex, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Loads PDF application build info from the provided JSON string.
        /// </summary>
        /// <param name="JsonValue"></param>
        /// <param name="BuildProps"></param>
        public static void BuildPropertiesFromJson(string JsonValue, Pdf.TElPDFBuildProperties BuildProps)
        {
            // The target is cleared before anything else, so even empty input resets it. Fields
            // missing from the JSON keep their cleared defaults.
            BuildProps.Clear();
            SBJSON.TElJsonObject json;
            SBJSON.TElJsonEntity entity;
            // Whitespace-only input counts as empty and leaves BuildProps cleared without raising
            // an error.
            string text = ValueUtilities.TrimOrEmpty(JsonValue);
            if (ValueUtilities.IsNullOrEmptyString(text))
            {
                return;
            }
            try
            {
                // Parses the text and requires the top level to be an object; malformed JSON
                // surfaces through the rewrapping catch below.
                json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(text), true);
                try
                {
                    // Each section is optional. When present it must be a JSON object, otherwise
                    // the whole load fails with the invalid-value code.
                    entity = json.GetValueIfExists("App");
                    if (StreamUtils.IsNotNull(entity))
                    {
                        if (!(entity is SBJSON.TElJsonObject))
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Invalid value");
                        }
                        // Sections that were loaded before a later failure stay in BuildProps.
                        LoadApplicationBuildDataFromJson((entity) as SBJSON.TElJsonObject, BuildProps.Application);
                    }
                    entity = json.GetValueIfExists("Filter");
                    if (StreamUtils.IsNotNull(entity))
                    {
                        if (!(entity is SBJSON.TElJsonObject))
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Invalid value");
                        }
                        LoadBuildDataFromJson((entity) as SBJSON.TElJsonObject, BuildProps.Filter);
                    }
                    entity = json.GetValueIfExists("PubSec");
                    if (StreamUtils.IsNotNull(entity))
                    {
                        if (!(entity is SBJSON.TElJsonObject))
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Invalid value");
                        }
                        LoadBuildDataFromJson((entity) as SBJSON.TElJsonObject, BuildProps.PubSec);
                    }
                    entity = json.GetValueIfExists("SigQ");
                    if (StreamUtils.IsNotNull(entity))
                    {
                        if (!(entity is SBJSON.TElJsonObject))
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Invalid value");
                        }
                        LoadSigQBuildDataFromJson((entity) as SBJSON.TElJsonObject, BuildProps.SigQ);
                    }
                }
                finally
                {
                    object obj = json;
                    ValueUtilities.DisposeAndNull(ref obj);
                    json = (SBJSON.TElJsonObject)obj;
                }
            }
            catch (SecureBlackboxErrorBase)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                StreamUtils.ThrowWithCode(ex, 1048577, "Invalid value");
            }
        }

        /// <summary>
        /// Packs the eight permission booleans into bits 1 through 128, in the same bit layout that
        /// SavePermissions reads back. Example: Annotations plus HighQualityPrint gives 1 | 32 =
        /// 33.
        /// </summary>
        public static int LoadPermissions(SBPDFUtils.TElPDFPermissions Permissions)
        {
            int result = 0;
            if (Permissions.Annotations)
            {
                result |= 1;
            }
            if (Permissions.Assemble)
            {
                result |= 2;
            }
            if (Permissions.Extract)
            {
                result |= 4;
            }
            if (Permissions.ExtractAcc)
            {
                result |= 8;
            }
            if (Permissions.FillInForms)
            {
                result |= 16;
            }
            if (Permissions.HighQualityPrint)
            {
                result |= 32;
            }
            if (Permissions.LowQualityPrint)
            {
                result |= 64;
            }
            if (Permissions.Modify)
            {
                result |= 128;
            }
            return result;
        }

        /// <summary>
        /// Unpacks the bit mask into the permission object. DisableAll runs first so that any
        /// permission the object carries beyond these eight ends up off as well.
        /// </summary>
        public static void SavePermissions(int Value, SBPDFUtils.TElPDFPermissions Permissions)
        {
            Permissions.DisableAll();
            // Each test compares the masked value with the bit itself. Example: Value 33 turns on
            // Annotations and HighQualityPrint and turns the rest off. Bits above 128 are ignored.
            Permissions.Annotations = (1 & Value) == 1;
            Permissions.Assemble = (2 & Value) == 2;
            Permissions.Extract = (4 & Value) == 4;
            Permissions.ExtractAcc = (8 & Value) == 8;
            Permissions.FillInForms = (16 & Value) == 16;
            Permissions.HighQualityPrint = (32 & Value) == 32;
            Permissions.LowQualityPrint = (64 & Value) == 64;
            Permissions.Modify = (128 & Value) == 128;
        }

        /// <summary>
        /// Answers indexed read-only page queries by property name. "PageInfoCount" gives the page
        /// count, and names starting with "PageInfo" give a field of one page.
        /// </summary>
        public static string GetPageInfoConfigProp(Pdf.TElPDFDocument PDFDocument, string PropName)
        {
            int index = 0;
            string rest;
            string subProp = null;
            Pdf.TElPDFPageInfo pageInfo;
            string result = default;
            // The exact count name is tested before the "PageInfo" prefix, because it also starts
            // with that prefix.
            if (ValueUtilities.EqualsIgnoreCase(PropName, "PageInfoCount"))
            {
                if (PDFDocument == null)
                {
                    // With no document loaded, the count reads as 0 and every per-page property
                    // reads as an empty string instead of throwing.
                    result = ComponentBase.ValueConverter.Default.FormatLong(0L);
                }
                else
                {
                    result = ComponentBase.ValueConverter.Default.FormatLong(PDFDocument.PageInfoCount);
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(PropName, "PageInfo", true))
            {
                if (PDFDocument == null)
                {
                    result = ComponentBase.ValueConverter.Default.FormatString("");
                }
                else
                {
                    // Removes the 8-character "PageInfo" prefix. ParsePropertyIndex then splits
                    // what remains into the page index and the sub-property name, checked against
                    // PageInfoCount.
                    rest = SBStrUtils.__Global.StringRemove(PropName, 0, 8);
                    CommonHelpers.ParsePropertyIndex(rest, PDFDocument.PageInfoCount, ref index, ref subProp);
                    pageInfo = PDFDocument[index];
                    if (ValueUtilities.EqualsIgnoreCase(subProp, "Width"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(pageInfo.Width);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "Height"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(pageInfo.Height);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "Rotate"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(pageInfo.Rotate);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "CropBoxEmpty"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatBool(pageInfo.CropBoxEmpty());
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "CropLLX"))
                    {
                        // Box coordinates are doubles and are rounded to whole numbers. Math.Round
                        // uses banker's rounding by default, so 10.5 becomes 10 and 11.5 becomes
                        // 12.
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.CropLLX));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "CropLLY"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.CropLLY));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "CropURX"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.CropURX));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "CropURY"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.CropURY));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "MediaLLX"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.MediaLLX));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "MediaLLY"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.MediaLLY));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "MediaURX"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.MediaURX));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "MediaURY"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong((int)System.Math.Round(pageInfo.MediaURY));
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "UserUnit"))
                    {
                        // UserUnit is the only sub-property kept as a double.
                        result = ComponentBase.ValueConverter.Default.FormatDouble(pageInfo.UserUnit);
                    }
                    else
                    {
                        // An unknown sub-property after a valid prefix throws the same
                        // invalid-property error as an unknown prefix.
                        ValueUtilities.ThrowWithCode(1048580, "Invalid property name");
                    }
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(1048580, "Invalid property name");
            }
            return result;
        }

        /// <summary>
        /// Answers read-only queries about unsigned signature fields by property name.
        /// "EmptySignatureFieldCount" gives the count, and names with the "EmptySignatureField"
        /// prefix give one field's settings, with multi-bit settings rendered as lowercase comma
        /// lists.
        /// </summary>
        public static string GetEmptySignatureFieldConfigProp(Pdf.TElPDFDocument PDFDocument, string PropName)
        {
            int index = 0;
            string rest, list;
            string subProp = null;
            Pdf.TElPDFPageInfo pageInfo;
            Pdf.TElPDFSignatureInfo field;
            int algIndex;
            string result = default;
            if (ValueUtilities.EqualsIgnoreCase(PropName, "EmptySignatureFieldCount"))
            {
                // With no document loaded, the count is 0 and any field property is an empty
                // string.
                if (PDFDocument == null)
                {
                    result = ComponentBase.ValueConverter.Default.FormatLong(0L);
                }
                else
                {
                    result = ComponentBase.ValueConverter.Default.FormatLong(PDFDocument.EmptySignatureFieldCount);
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(PropName, "EmptySignatureField", true))
            {
                if (PDFDocument == null)
                {
                    result = ComponentBase.ValueConverter.Default.FormatString("");
                }
                else
                {
                    // Removes the 19-character "EmptySignatureField" prefix before the index and
                    // sub-property are parsed.
                    rest = SBStrUtils.__Global.StringRemove(PropName, 0, 19);
                    CommonHelpers.ParsePropertyIndex(rest, PDFDocument.EmptySignatureFieldCount, ref index, ref subProp);
                    field = PDFDocument.get_EmptySignatureFields(index);
                    if (ValueUtilities.EqualsIgnoreCase(subProp, "Width"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(field.Width);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "Height"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(field.Height);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "ViewWidth"))
                    {
                        // ViewWidth depends on page rotation, so the field's page index is checked
                        // against the page count first. A field without a valid page reports its
                        // plain Width.
                        if (field.Page < 0 ? false : field.Page < PDFDocument.PageInfoCount)
                        {
                            pageInfo = PDFDocument[field.Page];
                            // For rotations of exactly 90 or 270 the sides are swapped. Example:
                            // Width 200 and Height 50 on a page rotated 90 give ViewWidth 50.
                            // Rotations of 0, 180 or any other value leave Width as is.
                            if (pageInfo.Rotate != 90 ? pageInfo.Rotate == 270 : true)
                            {
                                result = ComponentBase.ValueConverter.Default.FormatLong(field.Height);
                            }
                            else
                            {
                                result = ComponentBase.ValueConverter.Default.FormatLong(field.Width);
                            }
                        }
                        else
                        {
                            result = ComponentBase.ValueConverter.Default.FormatLong(field.Width);
                        }
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "ViewHeight"))
                    {
                        if (field.Page < 0 ? false : field.Page < PDFDocument.PageInfoCount)
                        {
                            pageInfo = PDFDocument[field.Page];
                            // This is the mirror of ViewWidth. With Width 200 and Height 50 on a
                            // page rotated 270, ViewHeight is 200.
                            if (pageInfo.Rotate != 90 ? pageInfo.Rotate == 270 : true)
                            {
                                result = ComponentBase.ValueConverter.Default.FormatLong(field.Width);
                            }
                            else
                            {
                                result = ComponentBase.ValueConverter.Default.FormatLong(field.Height);
                            }
                        }
                        else
                        {
                            result = ComponentBase.ValueConverter.Default.FormatLong(field.Height);
                        }
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "OffsetX"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(field.OffsetX);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "OffsetY"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(field.OffsetY);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "Page"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatLong(field.Page);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "Invisible"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatBool(field.Invisible);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "AddRevInfo"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatBool(field.AddRevInfo);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "LegalAttestations"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.LegalAttestations.Text);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "TimestampRequired"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatBool(field.TimestampRequired);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "TSPURL"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.TSPURL);
                    }
                    else if (!ValueUtilities.EqualsIgnoreCase(subProp, "FieldName") ? ValueUtilities.EqualsIgnoreCase(subProp, "Name") : true)
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.FieldName);
                    }
                    else if (!ValueUtilities.EqualsIgnoreCase(subProp, "FieldFlags") ? ValueUtilities.EqualsIgnoreCase(subProp, "Flags") : true)
                    {
                        list = "";
                        if ((field.FieldFlags & 1) > 0)
                        {
                            list = "readonly";
                        }
                        if ((field.FieldFlags & 2) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "required";
                        }
                        if ((field.FieldFlags & 4) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "noexport";
                        }
                        result = ComponentBase.ValueConverter.Default.FormatString(list);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "MappingName"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.MappingName);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "AlternateName"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.AlternateName);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredConstraints"))
                    {
                        // Bits 1 through 256 are written in ascending order as lowercase
                        // constraint names. Example: 1 | 8 gives "filter,reasons". Higher bits are
                        // not shown.
                        list = "";
                        if ((field.RequiredConstraints & 1) > 0)
                        {
                            list = "filter";
                        }
                        if ((field.RequiredConstraints & 2) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "subfilter";
                        }
                        if ((field.RequiredConstraints & 4) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "v";
                        }
                        if ((field.RequiredConstraints & 8) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "reasons";
                        }
                        if ((field.RequiredConstraints & 16) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "legalattestation";
                        }
                        if ((field.RequiredConstraints & 32) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "addrevinfo";
                        }
                        if ((field.RequiredConstraints & 64) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "digestmethod";
                        }
                        if ((field.RequiredConstraints & 128) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "lockdocument";
                        }
                        if ((field.RequiredConstraints & 256) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "appearancefilter";
                        }
                        result = ComponentBase.ValueConverter.Default.FormatString(list);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredFilter"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.RequiredFilter);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredSubfilters"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.RequiredSubfilters.Text);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredDigestAlgorithms"))
                    {
                        list = "";
                        // A null algorithm array is treated as empty and gives "".
                        int[] digestAlgs = field.RequiredDigestAlgorithms;
                        int algCount;
                        if (digestAlgs != null)
                        {
                            algCount = digestAlgs.Length;
                        }
                        else
                        {
                            algCount = 0;
                        }
                        int lastIndex = algCount - 1;
                        algIndex = 0;
                        if (algIndex <= lastIndex)
                        {
                            lastIndex++;
                            do
                            {
                                // Entries equal to 32767 are skipped. Every other identifier is
                                // turned into a name by GetHashAlgorithmName and comma-joined in
                                // array order.
                                if (field.RequiredDigestAlgorithms[algIndex] != 32767)
                                {
                                    if (!ValueUtilities.IsNullOrEmptyString(list))
                                    {
                                        list += ",";
                                    }
                                    list += CryptoHelpers.GetHashAlgorithmName(field.RequiredDigestAlgorithms[algIndex]);
                                }
                                algIndex++;
                            } while (algIndex != lastIndex);
                        }
                        result = ComponentBase.ValueConverter.Default.FormatString(list);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredReasons"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.RequiredReasons.Text);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredLockAction"))
                    {
                        // Lock actions 1, 2 and 3 become "all", "include" and "exclude". Any other
                        // value, including 0, gives "".
                        if (field.RequiredLockAction == 1)
                        {
                            list = "all";
                        }
                        else if (field.RequiredLockAction == 2)
                        {
                            list = "include";
                        }
                        else if (field.RequiredLockAction == 3)
                        {
                            list = "exclude";
                        }
                        else
                        {
                            list = "";
                        }
                        result = ComponentBase.ValueConverter.Default.FormatString(list);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredLockFields"))
                    {
                        result = ComponentBase.ValueConverter.Default.FormatString(field.RequiredLockFields.Text);
                    }
                    else if (ValueUtilities.EqualsIgnoreCase(subProp, "RequiredAllowedChanges"))
                    {
                        list = "";
                        // Only bits 1 and 2 are reported, as "fillinforms" and "comment".
                        if ((field.RequiredAllowedChanges & 1) > 0)
                        {
                            list = "fillinforms";
                        }
                        if ((field.RequiredAllowedChanges & 2) > 0)
                        {
                            if (!ValueUtilities.IsNullOrEmptyString(list))
                            {
                                list += ",";
                            }
                            list += "comment";
                        }
                        result = ComponentBase.ValueConverter.Default.FormatString(list);
                    }
                    else
                    {
                        // An unknown sub-property throws the invalid-property error.
                        ValueUtilities.ThrowWithCode(1048580, "Invalid property name");
                    }
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(1048580, "Invalid property name");
            }
            return result;
        }

        /// <summary>
        /// Picks a path in TempPath that no file currently occupies, named after FileName with its
        /// extension changed. The file is not created here; callers create it right after.
        /// </summary>
        public static string GetUniqueTempPath(string FileName, string TempPath)
        {
            string baseName;
            if (!ValueUtilities.IsNullOrEmptyString(FileName))
            {
                // Only the file-name part of FileName is used, so its directory never leaks into
                // the temp path. With no name, "temp.tmp" is the base.
                baseName = SBStrUtils.__Global.SBExtractFileName(FileName);
            }
            else
            {
                baseName = "temp.tmp";
            }
            int counter;
            // First candidate example: FileName "C:\docs\a.pdf" gives TempPath + "a.tmp".
            string path = SBStrUtils.__Global.PathConcatenate(TempPath, SBStrUtils.__Global.ReplaceExt(baseName, "tmp"));
            counter = 0;
            // On each collision the counter goes into the extension, so the next candidates are
            // "a.tmp1", "a.tmp2" and so on until one does not exist.
            while (System.IO.File.Exists(path))
            {
                counter++;
                path = SBStrUtils.__Global.PathConcatenate(TempPath, SBStrUtils.__Global.ReplaceExt(baseName, "tmp" + ValueUtilities.IntToString(counter)));
            }
            return path;
        }

        /// <summary>
        /// Makes a random, currently unused file path of the form Dir\sbxtXXXXXXXX.tmp, with eight
        /// hex digits.
        /// </summary>
        public static string GenerateTempFilePath(string Dir)
        {
            string prefix = Dir;
            // A backslash separator is appended unless Dir already ends with one.
            if (!SBStrUtils.__Global.StringEndsWith(prefix, "\\"))
            {
                prefix += "\\";
            }
            prefix += "sbxt";
            // The random number sets the starting hex part. Example: 255 gives "sbxt000000FF.tmp".
            int number = (int)SBRandom.__Global.SBRndGenerate(2147483647u);
            string path = prefix + SBUtils.__Global.IntToHex(number, 8) + ".tmp";
            // On a collision the number is incremented and re-formatted until no file has that
            // name. Nothing is created here.
            while (System.IO.File.Exists(path))
            {
                number++;
                path = prefix + SBUtils.__Global.IntToHex(number, 8) + ".tmp";
            }
            return path;
        }

        /// <summary>
        /// Deletes every listed temp file that still exists and then empties the list, so the same
        /// list can be reused for the next operation.
        /// </summary>
        public static void DeleteTemporaryFiles(SBStringList.TElStringList TempFiles)
        {
            try
            {
                int index;
                int lastIndex = TempFiles.Count - 1;
                index = 0;
                if (index <= lastIndex)
                {
                    lastIndex++;
                    do
                    {
                        // Each file is handled on its own; a failed delete goes to the default
                        // handler and the loop continues unless the handler asks for a rethrow.
                        try
                        {
                            if (ValueUtilities.FileExists(TempFiles[index]))
                            {
                                ValueUtilities.TryDeleteFile(TempFiles[index]);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                            {
                                throw;
                            }
                        }
                        index++;
                    } while (index != lastIndex);
                }
            }
            finally
            {
                // The list is cleared even when a rethrown error ends the loop early, so names of
                // undeleted files are dropped as well.
                TempFiles.Clear();
            }
        }

        /// <summary>
        /// Returns a stream positioned at 0 that the caller may read and write, built from exactly
        /// one of InputFile, InputStream or InputBytes. With a TempPath, a temp copy is used
        /// instead of memory, and its path is added to TempFiles for DeleteTemporaryFiles. The
        /// caller owns and must dispose the returned stream.
        /// </summary>
        public static System.IO.Stream OpenPDFStreamForModifying(string InputFile, System.IO.Stream InputStream, byte[] InputBytes, string TempPath, SBStringList.TElStringList TempFiles)
        {
            bool noInput;
            // There is no input only when the file name is empty, the stream is null and the byte
            // array is null or has length 0.
            if (!ValueUtilities.IsNullOrEmptyString(InputFile) ? false : InputStream == null)
            {
                byte[] bytes = InputBytes;
                int byteCount;
                if (InputBytes != null)
                {
                    byteCount = bytes.Length;
                }
                else
                {
                    byteCount = 0;
                }
                noInput = byteCount == 0;
            }
            else
            {
                noInput = false;
            }
            if (noInput)
            {
                ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
            }
            // A file name together with a stream is rejected. Bytes given along with either one
            // are not checked; they are just ignored.
            if (ValueUtilities.IsNullOrEmptyString(InputFile) ? false : !(InputStream == null))
            {
                ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
            }
            // A named input file must already exist, checked before any copy is attempted.
            if (ValueUtilities.IsNullOrEmptyString(InputFile) ? false : !System.IO.File.Exists(InputFile))
            {
                ValueUtilities.ThrowWithCode(26214401, "The input file does not exist");
            }
            System.IO.Stream fileStream;
            string tempFile = "";
            System.IO.Stream result;
            object obj;
            System.Exception ex;
            // Inputs are used in this order: the file if named, then the bytes when no stream is
            // given, then the stream.
            if (!ValueUtilities.IsNullOrEmptyString(InputFile))
            {
                if (ValueUtilities.IsNullOrEmptyString(TempPath))
                {
                    // Without a temp folder the whole file is copied into memory and the file
                    // handle is closed at once, so the original file is never modified.
                    fileStream = StreamUtils.OpenReadStream(InputFile);
                    try
                    {
                        result = new System.IO.MemoryStream();
                        SBStreams.__Global.CopyStream(fileStream, result, 0L, SBStreams.__Global.StreamSize(fileStream), false);
                        SBStreams.__Global.SetStreamPosition(result, 0L);
                    }
                    finally
                    {
                        obj = fileStream;
                        ValueUtilities.DisposeAndNull(ref obj);
                        fileStream = (System.IO.Stream)obj;
                    }
                }
                else
                {
                    try
                    {
                        try
                        {
                            // The temp path is registered in TempFiles before the copy, so
                            // DeleteTemporaryFiles can remove a partly written copy if the copy
                            // then fails.
                            tempFile = GetUniqueTempPath(InputFile, TempPath);
                            TempFiles.Add(tempFile);
                        }
                        catch (System.Exception pathEx)
                        {
                            ex = pathEx;
                            StreamUtils.ThrowWithMessage(ex, "Failed to create a temporary file");
                        }
                        // Copies the file into the temp path, overwriting anything there. Later
                        // edits go to this copy and not to InputFile.
                        System.IO.File.Copy(InputFile, tempFile, true);
                    }
                    catch (System.Exception copyEx)
                    {
                        ex = copyEx;
                        StreamUtils.ThrowWithMessage(ex, "Failed to create a temporary file");
                    }
                    // The temp copy is opened for read and write; the caller's changes are saved
                    // there.
                    result = StreamUtils.OpenExistingReadWriteStream(tempFile);
                }
            }
            else if (InputStream == null)
            {
                // Byte-array input becomes a memory stream; it is reached only when no file and no
                // stream were given.
                result = StreamUtils.CreateMemoryStream(InputBytes);
            }
            else if (ValueUtilities.IsNullOrEmptyString(TempPath))
            {
                result = new System.IO.MemoryStream();
                // Copies the caller's stream into memory and rewinds it, so the caller's stream
                // itself is not written to.
                SBStreams.__Global.CopyStream(InputStream, result, 0L, SBStreams.__Global.StreamSize(InputStream), true);
                SBStreams.__Global.SetStreamPosition(result, 0L);
            }
            else
            {
                try
                {
                    // No file name is given here, so the temp file gets the base "temp.tmp", which
                    // becomes "temp.tmp" in TempPath or a numbered variant.
                    tempFile = GetUniqueTempPath("", TempPath);
                    TempFiles.Add(tempFile);
                }
                catch (System.Exception tempEx)
                {
                    ex = tempEx;
                    StreamUtils.ThrowWithMessage(ex, "Failed to create a temporary file");
                }
                // Creates the temp file, copies the input into it and rewinds, giving a
                // disk-backed working copy.
                result = StreamUtils.CreateReadWriteStream(tempFile);
                SBStreams.__Global.CopyStream(InputStream, result, 0L, SBStreams.__Global.StreamSize(InputStream), true);
                SBStreams.__Global.SetStreamPosition(result, 0L);
            }
            return result;
        }

        /// <summary>
        /// Turns a version stored as major*100 + minor into text. Example: 170 gives "1.7", 112
        /// gives "1.12" and 200 gives "2.0".
        /// </summary>
        public static string FormatVersion(int Value)
        {
            int minor = Value % 100;
            // A two-digit minor with a trailing zero is shortened to one digit, which is how 170
            // prints as "1.7" and not "1.70".
            if (minor % 10 == 0)
            {
                minor /= 10;
            }
            string result = ValueUtilities.IntToString(Value / 100) + "." + ValueUtilities.IntToString(minor);
            return result;
        }

        /// <summary>
        /// The inverse of FormatVersion: text becomes major*100 + minor, and a single-digit minor
        /// counts as tenths. Example: "1.7" gives 170 and "1.12" gives 112.
        /// </summary>
        public static int ParseVersion(string Value)
        {
            int dotPos = ValueUtilities.IndexOfOrdinal(Value, new string('.', 1));
            int result;
            if (dotPos < ValueUtilities.Zero())
            {
                // Without a dot the text is a major version only. Example: "2" gives 200.
                result = ValueUtilities.ParseInt(Value) * 100;
            }
            else
            {
                string text = Value;
                int length;
                if (Value != null)
                {
                    length = text.Length;
                }
                else
                {
                    length = 0;
                }
                // If nothing follows the dot, the minor defaults to 1, so "1." gives 110.
                if (length > dotPos + ValueUtilities.One())
                {
                    result = ValueUtilities.ParseInt(ValueUtilities.SubstringFrom(Value, dotPos + 1));
                }
                else
                {
                    result = 1;
                }
                // Minors below 10 are scaled to tenths, so "1.0" gives 100 and "1.5" gives 150.
                if (result < 10)
                {
                    result *= 10;
                }
                // The text before the dot is the major part, multiplied by 100 and added to the
                // minor.
                result += ValueUtilities.ParseInt(ValueUtilities.SubstringSafe(Value, ValueUtilities.Zero(), dotPos - ValueUtilities.Zero())) * 100;
            }
            return result;
        }
        public PdfOptionHelper()
        {
        }

        /// <summary>
        /// Adds the text of each &lt;dir&gt; element that is a direct child of the fontconfig root
        /// to State.Paths. A missing or unreadable file leaves the list unchanged.
        /// </summary>
        internal static void LoadFontPathsFromConfig(ref PdfOptionHelper.FontSearchState State, string ConfigFile)
        {
            if (!ValueUtilities.FileExists(ConfigFile))
            {
                return;
            }
            try
            {
                SBXMLCore.TElXMLDOMDocument doc = new SBXMLCore.TElXMLDOMDocument();
                try
                {
                    doc.LoadFromFile(ConfigFile);
                    // A file with no root element adds nothing.
                    if (StreamUtils.IsNotNull(doc.DocumentElement))
                    {
                        for (SBXMLCore.TElXMLDOMNode node = doc.DocumentElement.FirstChild; StreamUtils.IsNotNull(node); node = node.NextSibling)
                        {
                            // Only element nodes (node type 1) named "dir" count. Other elements,
                            // such as includes, are not followed, and nested <dir> elements are
                            // not searched.
                            if (node.NodeType == 1 ? node.LocalName == "dir" : false)
                            {
                                // The directory text is added exactly as written in the config,
                                // with no expansion or check that it exists.
                                State.Paths.Add(SBXMLUtils.__Global.GetTextFromXMLElement((node) as SBXMLCore.TElXMLDOMElement));
                            }
                        }
                    }
                }
                finally
                {
                    // The XML document is released even when parsing fails part-way.
                    object obj = doc;
                    ValueUtilities.DisposeAndNull(ref obj);
                    doc = (SBXMLCore.TElXMLDOMDocument)obj;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Writes the fields shared by all build-data sections into a new JSON object that the
        /// caller owns. Optional fields are written only when set, so the output stays minimal.
        /// </summary>
        internal static SBJSON.TElJsonObject BuildDataToJson(Pdf.TElPDFBuildData Data)
        {
            SBJSON.TElJsonObject json = new SBJSON.TElJsonObject();
            // The module name is always handed to the writer, even when it is empty.
            SBJWCrypto.__Global.SaveStringToJSON(json, "Name", Data.ModuleName);
            // The date is written only when it is not the zero date. LoadBuildDataFromJson reads
            // it back with ParseDateTime.
            if (!ValueUtilities.IsZeroDate(Data.BuildDate))
            {
                SBJWCrypto.__Global.SaveStringToJSON(json, "Date", ValueUtilities.FormatDateTime(Data.BuildDate));
            }
            if (Data.RevisionNumber != 0)
            {
                // The revision number goes under the single-letter key "R", and a zero revision is
                // left out.
                json.SetIntegerValue(new string('R', 1), Data.RevisionNumber);
            }
            // PreRelease, NonEFontNoWarn and TrustedMode each have an IsSet guard, so an explicit
            // false is written but a flag that was never set is not.
            if (Data.PreReleaseIsSet)
            {
                json.SetBooleanValue("PreRelease", Data.PreRelease);
            }
            if (Data.OSes.Count > 0)
            {
                SBJWCrypto.__Global.SaveStringListToJSON(json, "OS", Data.OSes);
            }
            if (Data.NonEmbeddedFontsNoWarnIsSet)
            {
                json.SetBooleanValue("NonEFontNoWarn", Data.NonEmbeddedFontsNoWarn);
            }
            if (Data.TrustedModeIsSet)
            {
                json.SetBooleanValue("TrustedMode", Data.TrustedMode);
            }
            if (Data.MinimumVersionNumber != 0)
            {
                // The minimum version goes under the key "V", and zero is left out.
                json.SetIntegerValue(new string('V', 1), Data.MinimumVersionNumber);
            }
            return json;
        }

        /// <summary>
        /// Writes the shared build fields, then adds the extended revision string under "REx".
        /// </summary>
        internal static SBJSON.TElJsonObject ApplicationBuildDataToJson(Pdf.TElPDFApplicationBuildData Data)
        {
            SBJSON.TElJsonObject json = BuildDataToJson(Data);
            SBJWCrypto.__Global.SaveStringToJSON(json, "REx", Data.RevisionNumberEx);
            return json;
        }

        /// <summary>
        /// Writes the shared build fields, then adds "Preview" only when that flag was set.
        /// </summary>
        internal static SBJSON.TElJsonObject SigQBuildDataToJson(Pdf.TElPDFSigQBuildData Data)
        {
            SBJSON.TElJsonObject json = BuildDataToJson(Data);
            if (Data.PreviewIsSet)
            {
                json.SetBooleanValue("Preview", Data.Preview);
            }
            return json;
        }

        /// <summary>
        /// Returns the entity's text, and throws the invalid-value code for null, for non-value
        /// entities and for any JSON type other than string.
        /// </summary>
        internal static string JsonEntityToString(SBJSON.TElJsonEntity Ent)
        {
            if ((Ent is SBJSON.TElJsonValue ? !((Ent as SBJSON.TElJsonValue).ValueType == SBJSON.TSBJsonType.jsonString) : true))
            {
                ValueUtilities.ThrowWithCode(1048577, "Invalid value");
            }
            string result = (Ent as SBJSON.TElJsonValue).AsString;
            return result;
        }

        /// <summary>
        /// Accepts only a JSON number and narrows it to int.
        /// </summary>
        internal static int JsonEntityToInt(SBJSON.TElJsonEntity Ent)
        {
            if ((Ent is SBJSON.TElJsonValue ? !((Ent as SBJSON.TElJsonValue).ValueType == SBJSON.TSBJsonType.jsonNumber) : true))
            {
                ValueUtilities.ThrowWithCode(1048577, "Invalid value");
            }
            int result = (int)(Ent as SBJSON.TElJsonValue).AsInteger;
            return result;
        }

        /// <summary>
        /// Accepts only a JSON boolean. A string such as "true" is rejected.
        /// </summary>
        internal static bool JsonEntityToBool(SBJSON.TElJsonEntity Ent)
        {
            if ((Ent is SBJSON.TElJsonValue ? !((Ent as SBJSON.TElJsonValue).ValueType == SBJSON.TSBJsonType.jsonBoolean) : true))
            {
                ValueUtilities.ThrowWithCode(1048577, "Invalid value");
            }
            bool result = (Ent as SBJSON.TElJsonValue).AsBoolean;
            return result;
        }

        /// <summary>
        /// Copies the shared build fields from Obj into Dest. Keys that are absent leave the
        /// matching Dest field untouched, and a key whose type is wrong throws.
        /// </summary>
        internal static void LoadBuildDataFromJson(SBJSON.TElJsonObject Obj, Pdf.TElPDFBuildData Dest)
        {
            SBJSON.TElJsonEntity entity = Obj.GetValueIfExists("Name");
            if (StreamUtils.IsNotNull(entity))
            {
                Dest.ModuleName = JsonEntityToString(entity);
            }
            entity = Obj.GetValueIfExists("Date");
            if (StreamUtils.IsNotNull(entity))
            {
                // The date text must be in a form ParseDateTime accepts.
                Dest.BuildDate = ValueUtilities.ParseDateTime(JsonEntityToString(entity));
            }
            entity = Obj.GetValueIfExists(new string('R', 1));
            if (StreamUtils.IsNotNull(entity))
            {
                Dest.RevisionNumber = JsonEntityToInt(entity);
            }
            entity = Obj.GetValueIfExists("PreRelease");
            if (StreamUtils.IsNotNull(entity))
            {
                Dest.PreRelease = JsonEntityToBool(entity);
            }
            // The OS list is appended to, not replaced. Every element must be a string, or the
            // load stops with an error.
            SBJSON.TElJsonArray osArray = Obj.GetArrayIfExists("OS");
            if (StreamUtils.IsNotNull(osArray))
            {
                int index;
                // Same counted do-while pattern as elsewhere, so an empty array adds nothing.
                int lastIndex = osArray.Length - 1;
                index = 0;
                if (index <= lastIndex)
                {
                    lastIndex++;
                    do
                    {
                        Dest.OSes.Add(JsonEntityToString(osArray[index]));
                        index++;
                    } while (index != lastIndex);
                }
            }
            entity = Obj.GetValueIfExists("NonEFontNoWarn");
            if (StreamUtils.IsNotNull(entity))
            {
                Dest.NonEmbeddedFontsNoWarn = JsonEntityToBool(entity);
            }
            entity = Obj.GetValueIfExists("TrustedMode");
            if (StreamUtils.IsNotNull(entity))
            {
                Dest.TrustedMode = JsonEntityToBool(entity);
            }
            entity = Obj.GetValueIfExists(new string('V', 1));
            if (StreamUtils.IsNotNull(entity))
            {
                // Reads "V" into MinimumVersionNumber, matching the key BuildDataToJson writes.
                Dest.MinimumVersionNumber = JsonEntityToInt(entity);
            }
        }

        /// <summary>
        /// Reads the application-only "REx" field, then the shared fields, into the same
        /// destination.
        /// </summary>
        internal static void LoadApplicationBuildDataFromJson(SBJSON.TElJsonObject Obj, Pdf.TElPDFApplicationBuildData Dest)
        {
            SBJSON.TElJsonEntity entity = Obj.GetValueIfExists("REx");
            if (StreamUtils.IsNotNull(entity))
            {
                Dest.RevisionNumberEx = JsonEntityToString(entity);
            }
            LoadBuildDataFromJson(Obj, Dest);
        }

        /// <summary>
        /// Reads the SigQ-only "Preview" flag, then the shared fields.
        /// </summary>
        internal static void LoadSigQBuildDataFromJson(SBJSON.TElJsonObject Obj, Pdf.TElPDFSigQBuildData Dest)
        {
            SBJSON.TElJsonEntity entity = Obj.GetValueIfExists("Preview");
            if (StreamUtils.IsNotNull(entity))
            {
                Dest.Preview = JsonEntityToBool(entity);
            }
            LoadBuildDataFromJson(Obj, Dest);
        }
        /// <summary>
        /// Carries the caller's path list by reference into LoadFontPathsFromConfig, so config
        /// folders are added straight to the list passed to GetSystemFontPaths.
        /// </summary>
        internal struct FontSearchState
        {
            public SBStringList.TElStringList Paths;
        }
    }
}

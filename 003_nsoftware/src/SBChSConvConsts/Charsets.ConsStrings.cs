/*
 * Shared string constants for the charset conversion code: two format templates for encoding and
 * decoding errors, an illegal-character message, category labels for grouping charsets, and
 * display names for the Unicode forms, 7-bit US-ASCII and ISO-8859-1. These are const fields, so
 * their values are copied into each calling assembly at compile time. After changing a value here,
 * rebuild every assembly that reads it, or that assembly keeps the old text.
 */
namespace SBChSConvConsts
{
    public class __Global
    {
        /// <summary>
        /// {0} takes the charset name and {1} the detail. For example,
        /// string.Format(SDecodingError, "UTF-8", SIllegalCharacter) gives "UTF-8 decoding error:
        /// Illegal character".
        /// </summary>
        public const string SEncodingError = "{0} ecoding error: {1}";
        public const string SDecodingError = "{0} decoding error: {1}";
        public const string SIllegalCharacter = "Illegal character";
        public const string SUnicodeCategory = "Unicode";
        public const string SArabicCategory = "Arabic";
        public const string SBalticCategory = "Baltic";
        public const string SCelticCategory = "Celtic";
        public const string SCyrillicCategory = "Cyrillic";
        public const string SGreekCategory = "Greek";
        public const string SHebrewCategory = "Hebrew";
        public const string SNordicCategory = "Nordic";
        public const string SIcelandicCategory = "Icelandic";
        public const string STurkishCategory = "Turkish";
        public const string SRomanianCategory = "Romanian";
        public const string SVietnameseCategory = "Vietnamese";
        public const string SGeorgianCategory = "Georgian";
        public const string SArmenianCategory = "Armenian";
        public const string STajikCategory = "Tajik";
        public const string SThaiCategory = "Thai";
        public const string SUSCategory = "United States";
        public const string SCentralEuropeanCategory = "Central European";
        public const string SSouthEuropeanCategory = "South European";
        public const string SWesternEuropeanCategory = "Western European";
        public const string SChineseCategory = "Chinese";
        public const string SJapaneseCategory = "Japanese";
        public const string SKoreanCategory = "Korean";
        public const string SUTF32 = "Unicode (UTF-32)";
        public const string SUTF32BE = "Unicode (UTF-32 Big Endian)";
        public const string SUTF16 = "Unicode (UTF-16)";
        public const string SUTF16BE = "Unicode (UTF-16 Big Endian)";
        public const string SUTF8 = "Unicode (UTF-8)";
        public const string SUTF7 = "Unicode (UTF-7)";
        public const string UsAsciiName = "US-ASCII (7 bit)";
        public const string SISO_8859_1 = "Western European (ISO-8859-1)";
    }

    /// <summary>
    /// Unit adds nothing of its own. Because it derives from __Global, each inherited constant can
    /// also be reached as Unit.SUTF8 and so on.
    /// </summary>
    public class Unit : __Global
    {
    }
}

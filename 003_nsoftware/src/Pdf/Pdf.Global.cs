/*
 * Holds the PDF layer's shared definitions: aliases of the core enum values, integer option and
 * bit-flag sets, and error message strings. It also keeps a registry of security handler instances
 * and provides font helpers. RegisterSecurityHandler and UnregisterSecurityHandler create a
 * handler from its metaclass only to learn its name, then add it to or remove it from
 * KnownSecurityHandlers under the write lock of KnownSecurityHandlersSynchronizer. Both the list
 * and its synchronizer must already exist before either is called. GetPDFTextWidth maps a standard
 * Type 1 font to a glyph width table, or to the fixed Courier width, and returns the widest line
 * in thousandths of the font size. The double overload scales that by the font size.
 */
using System;
using System.Text;


using SBUtils;
using SBConstants;
using SBPDFCore;


using SBX509;
using SBRandom;
using SBHashFunction;

using SBCustomCertStorage;

using SBPKCS7;
using SBCMS;
using SBStrUtils;


using System.Collections;

namespace Pdf
{
	public partial class __Global
	{
		/// <summary>
		/// Aliases of the core image type values, so callers of this namespace can use them without
		/// qualifying the enum.
		/// </summary>
		public const TSBPDFImageType pitJPEG2000 = TSBPDFImageType.pitJPEG2000;
		public const TSBPDFImageType pitJPEG = TSBPDFImageType.pitJPEG;
		public const TSBPDFImageType pitMask = TSBPDFImageType.pitMask;
		public const TSBPDFImageType pitMaskInverted = TSBPDFImageType.pitMaskInverted;
		public const TSBPDFImageType pitCustom = TSBPDFImageType.pitCustom;
		
		/// <summary>
		/// Colour space aliases; pcstNone is a real member of the set, so it must not be confused
		/// with an unknown value.
		/// </summary>
		public const TSBPDFColorSpaceType pcstNone = TSBPDFColorSpaceType.pcstNone;
		public const TSBPDFColorSpaceType pcstGray = TSBPDFColorSpaceType.pcstGray;
		public const TSBPDFColorSpaceType pcstRGB = TSBPDFColorSpaceType.pcstRGB;
		public const TSBPDFColorSpaceType pcstCMYK = TSBPDFColorSpaceType.pcstCMYK;
		
		/// <summary>
		/// Aliases for the fourteen standard Type 1 fonts plus psfUnknown.
		/// GetPDFStandardType1FontName and GetPDFStandardType1Font convert between these values and
		/// the PDF base font names.
		/// </summary>
		public const SBPDFCore.TSBPDFStandardType1Font psfUnknown = SBPDFCore.TSBPDFStandardType1Font.psfUnknown;
		public const SBPDFCore.TSBPDFStandardType1Font psfHelvetica = SBPDFCore.TSBPDFStandardType1Font.psfHelvetica;
		public const SBPDFCore.TSBPDFStandardType1Font psfTimesRoman = SBPDFCore.TSBPDFStandardType1Font.psfTimesRoman;
		public const SBPDFCore.TSBPDFStandardType1Font psfCourier = SBPDFCore.TSBPDFStandardType1Font.psfCourier;
		public const SBPDFCore.TSBPDFStandardType1Font psfHelveticaBold = SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBold;
		public const SBPDFCore.TSBPDFStandardType1Font psfTimesBold = SBPDFCore.TSBPDFStandardType1Font.psfTimesBold;
		public const SBPDFCore.TSBPDFStandardType1Font psfCourierBold = SBPDFCore.TSBPDFStandardType1Font.psfCourierBold;
		public const SBPDFCore.TSBPDFStandardType1Font psfHelveticaOblique = SBPDFCore.TSBPDFStandardType1Font.psfHelveticaOblique;
		public const SBPDFCore.TSBPDFStandardType1Font psfTimesItalic = SBPDFCore.TSBPDFStandardType1Font.psfTimesItalic;
		public const SBPDFCore.TSBPDFStandardType1Font psfCourierOblique = SBPDFCore.TSBPDFStandardType1Font.psfCourierOblique;
		public const SBPDFCore.TSBPDFStandardType1Font psfHelveticaBoldOblique = SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBoldOblique;
		public const SBPDFCore.TSBPDFStandardType1Font psfTimesBoldItalic = SBPDFCore.TSBPDFStandardType1Font.psfTimesBoldItalic;
		public const SBPDFCore.TSBPDFStandardType1Font psfCourierBoldOblique = SBPDFCore.TSBPDFStandardType1Font.psfCourierBoldOblique;
		public const SBPDFCore.TSBPDFStandardType1Font psfSymbol = SBPDFCore.TSBPDFStandardType1Font.psfSymbol;
		public const SBPDFCore.TSBPDFStandardType1Font psfZapfDingbats = SBPDFCore.TSBPDFStandardType1Font.psfZapfDingbats;
				
		public const TSBPDFWidgetBackgroundStyle pbsDefault = TSBPDFWidgetBackgroundStyle.pbsDefault;
		public const TSBPDFWidgetBackgroundStyle pbsNoBackground = TSBPDFWidgetBackgroundStyle.pbsNoBackground;
		public const TSBPDFWidgetBackgroundStyle pbsCustom = TSBPDFWidgetBackgroundStyle.pbsCustom;
		
		public const TSBPDFWidgetBackgroundPosition pbpCenter = TSBPDFWidgetBackgroundPosition.pbpCenter;
		public const TSBPDFWidgetBackgroundPosition pbpCustom = TSBPDFWidgetBackgroundPosition.pbpCustom;
		
		public const TSBPDFWidgetPositionAnchor ppaDefault = TSBPDFWidgetPositionAnchor.ppaDefault;
		public const TSBPDFWidgetPositionAnchor ppaBottomLeft = TSBPDFWidgetPositionAnchor.ppaBottomLeft;
		public const TSBPDFWidgetPositionAnchor ppaBottomRight = TSBPDFWidgetPositionAnchor.ppaBottomRight;
		public const TSBPDFWidgetPositionAnchor ppaTopLeft = TSBPDFWidgetPositionAnchor.ppaTopLeft;
		public const TSBPDFWidgetPositionAnchor ppaTopRight = TSBPDFWidgetPositionAnchor.ppaTopRight;
		public const TSBPDFWidgetPositionAnchor ppaCenter = TSBPDFWidgetPositionAnchor.ppaCenter;
		
		/// <summary>
		/// Aliases for the encryption methods a security handler can use. emUnknown is separate
		/// from emNone, so "not encrypted" and "unrecognised" stay distinct.
		/// </summary>
		public const SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod emNone = SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod.emNone;
		public const SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod emV2 = SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod.emV2;
		public const SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod emAESV2 = SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod.emAESV2;
		public const SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod emAESV3 = SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod.emAESV3;
		public const SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod emAESV4 = SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod.emAESV4;
		public const SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod emUnknown = SBPDFCore.TSBPDFSecurityHandlerEncryptionMethod.emUnknown;
		
		/// <summary>
		/// Marks whether a stream or a string is being encrypted.
		/// </summary>
		public const SBPDFCore.TSBPDFEncryptionSubject esStream = SBPDFCore.TSBPDFEncryptionSubject.esStream;
		public const SBPDFCore.TSBPDFEncryptionSubject esString = SBPDFCore.TSBPDFEncryptionSubject.esString;	
		
		/// <summary>
		/// The name check runs before the write lock is taken. A name that is already present
		/// raises EElPDFError with code 721153, the first code in the range that RegisterErrors
		/// gives SecErrorDescriptions.
		/// </summary>
		public static void RegisterSecurityHandler(TElPDFSecurityHandler.MetaClass HandlerClass)
		{
			// The metaclass builds a new handler instance. That instance is stored in the list, so
			// the registry holds objects, not classes.
			TElPDFSecurityHandler SecurityHandler = HandlerClass.@new() as TElPDFSecurityHandler;
			if (FindSecurityHandlerClass(SecurityHandler.GetName(), true, true) != null)
				throw new SBPDFCore.EElPDFError(721153, SPDFSecurityHandlerAlreadyRegistered);
			
			// Every change to KnownSecurityHandlers is bracketed by WaitToWrite and a Done in
			// finally, so the lock is released even if Add throws.
			KnownSecurityHandlersSynchronizer.WaitToWrite();
			try
			{
				KnownSecurityHandlers.Add(SecurityHandler);
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
		}
		
		/// <summary>
		/// Matches by name, not by instance, because the handler created here is a fresh object
		/// that is never in the list. If no name matches, the list is left unchanged and no error
		/// is raised.
		/// </summary>
		public static void UnregisterSecurityHandler(TElPDFSecurityHandler.MetaClass HandlerClass)
		{
			TElPDFSecurityHandler SecurityHandler = HandlerClass.@new() as TElPDFSecurityHandler;
			KnownSecurityHandlersSynchronizer.WaitToWrite();
			try
			{
				for (int i = 0; i <= KnownSecurityHandlers.Count - 1; i++)
				{
					// CompareStr returning 0 counts as a name match between the stored handler and
					// the new instance.
					if (SBStrUtils.__Global.CompareStr(((TElPDFSecurityHandler) (KnownSecurityHandlers[i])).GetName(), SecurityHandler.GetName()) == 0)
					{
						// Only the first match is removed. The break also stops the loop before it
						// reads indices that RemoveAt has shifted down.
						KnownSecurityHandlers.RemoveAt( i);
						break;
					}
				}
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
		}
		
		/// <summary>
		/// Returns the PDF base font name for a standard font. psfUnknown, and any value not
		/// listed, gives an empty string, so callers should test for "" rather than null.
		/// </summary>
		public static string GetPDFStandardType1FontName(SBPDFCore.TSBPDFStandardType1Font Font)
		{
			string Result;
			switch ( Font )
			{
				case SBPDFCore.TSBPDFStandardType1Font.psfHelvetica  :
					Result = "Helvetica";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfTimesRoman  :
					Result = "Times-Roman";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfCourier  :
					Result = "Courier";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBold  :
					Result = "Helvetica-Bold";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfTimesBold  :
					Result = "Times-Bold";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfCourierBold  :
					Result = "Courier-Bold";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfHelveticaOblique  :
					Result = "Helvetica-Oblique";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfTimesItalic  :
					Result = "Times-Italic";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfCourierOblique  :
					Result = "Courier-Oblique";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBoldOblique  :
					Result = "Helvetica-BoldOblique";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfTimesBoldItalic  :
					Result = "Times-BoldItalic";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfCourierBoldOblique  :
					Result = "Courier-BoldOblique";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfSymbol  :
					Result = "Symbol";
					break;
				case SBPDFCore.TSBPDFStandardType1Font.psfZapfDingbats  :
					Result = "ZapfDingbats";
					break;
				// The empty-string fallback covers psfUnknown and any value cast into the enum
				// outside the named members.
				default:
					Result = "";
					break;
			}
			return Result;
		}
		
		/// <summary>
		/// Inverse of GetPDFStandardType1FontName, matched without regard to case. For example,
		/// "times-bold" gives psfTimesBold, which converts back to "Times-Bold". Any other text
		/// gives psfUnknown.
		/// </summary>
		public static SBPDFCore.TSBPDFStandardType1Font GetPDFStandardType1Font(string Font)
		{
			SBPDFCore.TSBPDFStandardType1Font Result;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Helvetica"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfHelvetica;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Times-Roman"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfTimesRoman;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Courier"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfCourier;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Helvetica-Bold"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBold;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Times-Bold"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfTimesBold;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Courier-Bold"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfCourierBold;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Helvetica-Oblique"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfHelveticaOblique;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Times-Italic"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfTimesItalic;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Courier-Oblique"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfCourierOblique;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Helvetica-BoldOblique"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBoldOblique;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Times-BoldItalic"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfTimesBoldItalic;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Courier-BoldOblique"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfCourierBoldOblique;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "Symbol"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfSymbol;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Font, "ZapfDingbats"))
				Result = SBPDFCore.TSBPDFStandardType1Font.psfZapfDingbats;
			else
				Result = SBPDFCore.TSBPDFStandardType1Font.psfUnknown;
			// The names are tested one by one in order. Each accepts only an exact name apart from
			// case, so "Helvetica Bold" with a space is psfUnknown.
			return Result;
		}

		/// <summary>
		/// Glyph width tables for the proportional standard fonts. GetPDFTextWidth selects one by
		/// font and reads it through GetFontGlyphWidth with the character code.
		/// </summary>
		internal static readonly ushort[] Helvetica_FontGlyphWidths;

		internal static readonly ushort[] HelveticaBold_FontGlyphWidths;

		internal static readonly ushort[] HelveticaOblique_FontGlyphWidths;

		internal static readonly ushort[] HelveticaBoldOblique_FontGlyphWidths;

		internal static readonly ushort[] TimesRoman_FontGlyphWidths;

		internal static readonly ushort[] TimesBold_FontGlyphWidths;

		internal static readonly ushort[] TimesItalic_FontGlyphWidths;

		internal static readonly ushort[] TimesBoldItalic_FontGlyphWidths;

		/// <summary>
		/// Message tables that RegisterErrors passes to the error registry with their numeric code
		/// ranges.
		/// </summary>
		internal static readonly string[] ErrorDescriptions;
		
		internal static readonly string[] SecErrorDescriptions;
		
		/// <summary>
		/// Registry of handler instances added by RegisterSecurityHandler. It is read and changed
		/// only with KnownSecurityHandlersSynchronizer held.
		/// </summary>
		internal static SBLists.ArrayList KnownSecurityHandlers;
		/// <summary>
		/// Lock that guards KnownSecurityHandlers; writers pair WaitToWrite with Done.
		/// </summary>
		internal static SBSharedResource.TElSharedResource KnownSecurityHandlersSynchronizer;

		/// <summary>
		/// Returns the width of the widest line in glyph units, where 1000 equals the font size.
		/// For example, in Courier "ab\ncde" gives lines of 2×600 = 1200 and 3×600 = 1800, so the
		/// result is 1800. A null or empty Text gives 0.
		/// </summary>
		public static int GetPDFTextWidth(string Text, SBPDFCore.TSBPDFStandardType1Font Type1Font = SBPDFCore.TSBPDFStandardType1Font.psfHelvetica)
		{
			int MaxPDFTextWidth = 0;
			string s = null;
			
			try
			{
				s = Text;
				// Symbol, ZapfDingbats and psfUnknown are rejected with EElPDFError. No width
				// table is chosen for them below, and the finally block still runs.
				if (Type1Font == SBPDFCore.TSBPDFStandardType1Font.psfSymbol || 
					Type1Font == SBPDFCore.TSBPDFStandardType1Font.psfZapfDingbats || 
					Type1Font == SBPDFCore.TSBPDFStandardType1Font.psfUnknown)
					throw new SBPDFCore.EElPDFError("Bad parameters");
				
				int CurrentPDFTextWidth;
				bool isMonoSpaced = false;
				
				// The four Courier variants are monospaced, so they skip the table lookup and use
				// one constant width.
				switch (Type1Font)
				{
					case SBPDFCore.TSBPDFStandardType1Font.psfCourier :
					case SBPDFCore.TSBPDFStandardType1Font.psfCourierBold :
					case SBPDFCore.TSBPDFStandardType1Font.psfCourierOblique :
					case SBPDFCore.TSBPDFStandardType1Font.psfCourierBoldOblique :
						isMonoSpaced = true;
						break;
					default:
					         break;
				}

				if (isMonoSpaced)
				{
					// Every Courier glyph counts as Courier_FontGlyphWidth (600), whatever the
					// character.
					int GlyphWidth = Courier_FontGlyphWidth;
					
					CurrentPDFTextWidth = 0;
					
					int j = 0;
					
					while (s != null && j < s.Length)
					{
						// UTF16ToUCS reads one code point starting at j and moves j forward by
						// ref; j is not advanced anywhere else in this loop.
						uint next = SBStrUtils.__Global.UTF16ToUCS(s, ref j);
						// A result of 0xFFFF is skipped without adding any width, as the existing
						// comment marks it an error.
						if (next == 0xFFFF)
							continue;  //Error
						
						// CR or LF ends a line: the line width is kept if it is the largest so
						// far, then the count restarts. With CR LF, the LF compares a zero width,
						// so it changes nothing.
						if (next == 0x0D || next == 0x0A)
						{
							if (MaxPDFTextWidth < CurrentPDFTextWidth)
								MaxPDFTextWidth = CurrentPDFTextWidth;
							CurrentPDFTextWidth = 0;
						}
						else
						{
							CurrentPDFTextWidth = CurrentPDFTextWidth + GlyphWidth;	
						}
					}
				}
				else
				{
					ushort[] GlyphWidths;
					uint Ch;
					int GlyphWidth;
					
					// Only the eight Helvetica and Times variants reach this switch. The null
					// default cannot be hit, because the other fonts were either rejected or
					// handled as Courier.
					switch (Type1Font)
					{
						case SBPDFCore.TSBPDFStandardType1Font.psfHelvetica :
							GlyphWidths =  Helvetica_FontGlyphWidths; 
							break;
						case SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBold :
							GlyphWidths =  HelveticaBold_FontGlyphWidths; 
							break;
						case SBPDFCore.TSBPDFStandardType1Font.psfHelveticaOblique :
							GlyphWidths =  HelveticaOblique_FontGlyphWidths; 
							break;
						case SBPDFCore.TSBPDFStandardType1Font.psfHelveticaBoldOblique :
							GlyphWidths =  HelveticaBoldOblique_FontGlyphWidths; 
							break;
						case SBPDFCore.TSBPDFStandardType1Font.psfTimesRoman :
							GlyphWidths =  TimesRoman_FontGlyphWidths; 
							break;
						case SBPDFCore.TSBPDFStandardType1Font.psfTimesBold :
							GlyphWidths =  TimesBold_FontGlyphWidths; 
							break;
						case SBPDFCore.TSBPDFStandardType1Font.psfTimesItalic :
							GlyphWidths =  TimesItalic_FontGlyphWidths; 
							break;
						case SBPDFCore.TSBPDFStandardType1Font.psfTimesBoldItalic :
							GlyphWidths =  TimesBoldItalic_FontGlyphWidths; 
							break;
						default:
							GlyphWidths = null;
							break;
					}
					
					CurrentPDFTextWidth = 0;
					
					int j = 0;
					
					while (s != null && j < s.Length)
					{
						Ch = SBStrUtils.__Global.UTF16ToUCS(s, ref j);
						if (Ch == 0xFFFF)
							continue;  //Error
						
						// The width is looked up for CR and LF as well, but it is only added in
						// the else branch, so line breaks add no width.
						GlyphWidth = GetFontGlyphWidth(GlyphWidths, Ch);
						
						if (Ch == 0x0D || Ch == 0x0A)
						{
							if (MaxPDFTextWidth < CurrentPDFTextWidth)
								MaxPDFTextWidth = CurrentPDFTextWidth;
							CurrentPDFTextWidth = 0;
						}
						else
						{
							CurrentPDFTextWidth = CurrentPDFTextWidth + GlyphWidth;	
						}
					}
				}
				
				// The last line has no trailing CR or LF, so it must be compared here, or
				// single-line text would always return 0.
				if (MaxPDFTextWidth < CurrentPDFTextWidth)
					MaxPDFTextWidth = CurrentPDFTextWidth;
			}
			finally
			{
				// ReleaseString is applied to the local copy s in finally, so it also runs when
				// the bad-font exception is thrown.
				SBUtils.__Global.ReleaseString(ref s);
			}
			return MaxPDFTextWidth;
		}
		
		/// <summary>
		/// Scales the glyph-unit width to user units: units / 1000 × FontSizeX. For example, 1800
		/// units at size 10 gives 1800 / 1000 × 10 = 18.0. The division is done in double, so no
		/// precision is lost.
		/// </summary>
		public static double GetPDFTextWidth(string Text, double FontSizeX, SBPDFCore.TSBPDFStandardType1Font Type1Font = SBPDFCore.TSBPDFStandardType1Font.psfHelvetica)
		{
			double Result = (double) ( ((double) GetPDFTextWidth( Text, Type1Font) ) 
				/ 1000 * ( FontSizeX));
			return Result;
		}
		
		/// <summary>
		/// Has an empty body; calling it does nothing.
		/// </summary>
		public static void Initialize()
		{ }
		
		/// <summary>
		/// Links each message table to its code range: 720966 to 720984 (19 codes) for
		/// ErrorDescriptions and 721153 to 721212 (60 codes) for SecErrorDescriptions.
		/// </summary>
		public static void RegisterErrors()
		{
			SBErrors.__Global.RegisterErrors((string[]) ErrorDescriptions, 720966, 720984);
			SBErrors.__Global.RegisterErrors((string[]) SecErrorDescriptions, 721153, 721212);
		}
		
		/// <summary>
		/// Signature type values, numbered from 1, with 255 reserved for unknown.
		/// </summary>
		public const int stDocument = 1;
		public const int stMDP = 2;
		public const int stUsageRights = 3;
		public const int stObject = 4;
		public const int stUnknown = 255;
		
		// Hash stuff
		public const int dmMD5 = 1;
		/// <summary>
		/// Digest algorithm codes are 1 to 10. The values 253, 254 and 255 are the special cases
		/// auto, none and unknown, kept apart from the real algorithms.
		/// </summary>
		public const int dmSHA1 = 2;
		public const int dmSHA256 = 3;
		public const int dmSHA384 = 4;
		public const int dmSHA512 = 5;
		public const int dmRIPEMD160 = 6;
		public const int dmSHA3_256 = 7;
		public const int dmSHA3_384 = 8;
		public const int dmSHA3_512 = 9;
		public const int dmSHAKE256 = 10;
		public const int dmAuto = 253;
		public const int dmNone = 254;
		public const int dmUnknown = 255;
		
		// Document modification policy for idMDP signatures
		public const int tmDocMDP = 1;
		/// <summary>
		/// Follows the stated policy set with tmDocMDP = 1; 255 means unknown.
		/// </summary>
		public const int tmUR = 2;
		public const int tmFieldMDP = 3;
		public const int tmIdentity = 4;
		public const int tmUR3 = 5;
		public const int tmUnknown = 255;
		
		/// <summary>
		/// Field selection modes for field MDP: all fields, listed fields included, or listed
		/// fields excluded; 255 means unknown.
		/// </summary>
		public const int fmaAll = 1;
		public const int fmaInclude = 2;
		public const int fmaExclude = 3;
		public const int fmaUnknown = 255;
		
		// Document modification specific actions for idUR signatures
		public const int sacFillInForms = 1;
		/// <summary>
		/// Follows sacFillInForms = 1 in the idUR action values.
		/// </summary>
		public const int sacComment = 2;
		
		// Document decryption mode
		public const int dmFull = 0;
		/// <summary>
		/// Decryption mode values start at 0 and share the dm prefix with the digest codes, so the
		/// two sets must not be mixed: dmFull is 0 while dmNone is 254.
		/// </summary>
		public const int dmOnDemand = 1;
		public const int dmSign = 2;

		/// <summary>
		/// Single-bit option flags that may be combined with bitwise OR.
		/// </summary>
		public const int aoAcrobatFriendlyAcroForm = 0x0001;
		public const int aoAdjustTimesToUTC = 0x0002;
		public const int aoSplitHybridReferenceSection = 0x0004;

		/// <summary>
		/// Nine single-bit flags, 0x0001 to 0x0100, so any combination fits in one int mask.
		/// </summary>
		public const int svdcFilter = 0x0001;
		public const int svdcSubFilter = 0x0002;
		public const int svdcV = 0x0004;
		public const int svdcReasons = 0x0008;
		public const int svdcLegalAttestation = 0x0010;
		public const int svdcAddRevInfo = 0x0020;
		public const int svdcDigestMethod = 0x0040;
		public const int svdcLockDocument = 0x0080;
		public const int svdcAppearanceFilter = 0x0100;
		
		/// <summary>
		/// Field flag bits, combinable with OR.
		/// </summary>
		public const int ffReadOnly = 0x0001;
		public const int ffRequired = 0x0002;
		public const int ffNoExport = 0x0004;
		
		/// <summary>
		/// Single-bit options combinable with OR.
		/// </summary>
		public const int psoSuppressEmptyAuthorName = 0x0001;
		public const int psoAddAnnotationForInvisibleSignature = 0x0002;
		
		/// <summary>
		/// Sequential values, not bit flags; exactly one is used at a time.
		/// </summary>
		public const int sroFull = 0;
		public const int sroKeepField = 1;
		public const int sroKeepAppearance = 2;
		
		/// <summary>
		/// Sequential values 0 to 5, not bit flags.
		/// </summary>
		public const int afrNone = 0;
		public const int afrSource = 1;
		public const int afrData = 2;
		public const int afrAlternative = 3;
		public const int afrSupplement = 4;
		public const int afrCustom = 5;
		
		/// <summary>
		/// Plain message strings with no placeholders.
		/// </summary>
		public const string SPDFInvalidSecurityHandlerInformation = "Invalid security handler information";
		public const string SPDFInvalidPassword = "Invalid password";
		public const string SPDFNoDecryptionKeyFound = "No decryption key found";
		public const string SPDFCannotTimestampEncryptedDocument = "Cannot timestamp encrypted document";
		public const string SPDFCannotModifyDocumentAfterSignatureUpdate = "Cannot modify document after signature update";
		public const string SPDFCannotUpdateSignatureInEncryptedDocument = "Cannot update signature in encrypted document";
		public const string SPDFUnsupportedTimestampType = "Unsupported timestamp type";
		
		public const string SPDFBadAsyncState = "Bad asynchronous operation state";
		
		public const string SPDFSecurityHandlerNotFound = "Security handler not found";
		public const string SPDFDCModuleUnavailable = "Distributed Cryptography module is not available";
		
		/// <summary>
		/// The message names TElPDFSignature.ExtraSpace as the property to enlarge when the
		/// signature does not fit its window.
		/// </summary>
		public const string SPDFSignatureSizeEstimatedIncorrectly = "Signature is too large to fit in the allocated window. Please consider extending the window by assigning the number of bytes to add to the TElPDFSignature.ExtraSpace property before closing the document.";
		public const string SPDFCannotChangeDecryptionModePropertyForOpenedDocument = "Cannot change DecryptionMode property for opened document";
		
        /// <summary>
        /// SF-prefixed messages contain a {0} placeholder, so they must be passed to String.Format
        /// with one argument.
        /// </summary>
        public const string SFPDFUnsupportedSecurityHandlerSubfilter = "Unsupported security handler subfilter ({0})";
        public const string SFPDFInternalError = "Internal error {0}";
        public const string SFPDFIndexOutOfBounds = "Index out of bounds ({0})";

        /// <summary>
        /// Signature flag bits 0x1 and 0x2, combinable with OR.
        /// </summary>
        public const int SB_PDF_SIGFLAG_SIGNATURES_EXIST = 0x00000001;
        public const int SB_PDF_SIGFLAG_APPEND_ONLY = 0x00000002;

        /// <summary>
        /// This flag set starts at bit 0x4; the values 0x1 and 0x2 are not used in it.
        /// </summary>
        public const int SB_PDF_SWP_PRINT = 0x00000004;
        public const int SB_PDF_SWP_NO_ZOOM = 0x00000008;
        public const int SB_PDF_SWP_NO_ROTATE = 0x00000010;
        public const int SB_PDF_SWP_NO_VIEW = 0x00000020;
        public const int SB_PDF_SWP_READONLY = 0x00000040;
        public const int SB_PDF_SWP_LOCKED = 0x00000080;
        public const int SB_PDF_SWP_TOGGLE_NO_VIEW = 0x00000100;
        public const int SB_PDF_SWP_LOCKED_CONTENTS = 0x00000200;

		/// <summary>
		/// Width of every Courier glyph in glyph units, used by the monospaced branch of
		/// GetPDFTextWidth.
		/// </summary>
		public const int Courier_FontGlyphWidth = 600;
		
		/// <summary>
		/// Used by RegisterSecurityHandler when a handler with the same name is already registered.
		/// </summary>
		public const string SPDFSecurityHandlerAlreadyRegistered = "Security handler already registered";
		public const string SPDFUnsupportedDigestAlgorithm = "Unsupported digest algorithm";
		public const string SPDFEncodingHandlerNotFound = "Encoding handler not found";
		public const string SPDFUnsupportedDocumentFormat = "Unsupported document format";
		public const string SPDFInvalidLinearizationDictionary = "Invalid linearization dictionary";
		public const string SPDFNoSecurityHandlerAvailable = "No security handler available";
		public const string SPDFDocumentNotAvailable = "Document not available";
		public const string SPDFInvalidSignatureInformation = "Invalid signature information";
		public const string SPDFHandlerNotIntendedForSigning = "Security handler not intended for signing";
		public const string SPDFHandlerNotAssigned = "Security handler is not assigned";
		public const string SPDFInvalidEncryptedData = "Invalid encrypted data";
		public const string SPDFInvalidBlockCipherPadding = "Invalid block cipher padding";
		public const string SPDFInvalidRootEntry = "Invalid ROOT entry";
		public const string SPDFInvalidAcroFormEntry = "Invalid AcroForm entry";
		public const string SPDFDocumentNotEncrypted = "Document is not encrypted";
		public const string SPDFInvalidSignatureReference = "Invalid signature reference";
		public const string SPDFInvalidDigest = "Invalid digest";
		public const string SPDFInvalidDocumentID = "Invalid document ID";
		public const string SPDFCannotEncryptSignedDocument = "Cannot encrypt signed document";
		public const string SPDFCannotSignEncryptedDocument = "Cannot sign encrypted document";
		public const string SPDFCannotEncryptEncryptedDocument = "Cannot encrypt encrypted document";
		public const string SPDFCannotSignAndEncryptDocumentMoreSig = "Cannot sign and encrypt document with more than one signature.";
		public const string SPDFObjectNotEncrypted = "Object is not encrypted";
		public const string SPDFBadInfoDictionary = "Bad information dictionary";
		public const string SPDFBadDocumentCatalog = "Bad document catalog";
		public const string SPDFInvalidPagesDictionary = "Invalid pages dictionary";
		public const string SPDFInvalidRequirementsDictionary = "Invalid requirements dictionary";
		public const string SPDFInvalidNamesDictionary = "Invalid names dictionary";
		public const string SPDFInvalidAnnotation = "Invalid annotation";
		public const string SPDFDocumentNotFound = "Document not found";
		public const string SPDFDocumentNotOpened = "Document is not opened";
		public const string SPDFInvalidSignatureContents = "Invalid signature contents";
		public const string SPDFInvalidSignatureByteRange = "Invalid signature byte range";
		public const string SPDFByteRangeDoesNotCoverDocument = "Byte range does not cover the entire document";
		public const string SPDFCannotAddMoreThanOneSignature = "Cannot add more than one signature";
		/// <summary>
		/// One of the longer messages; it also states the rule that the single MDP signature must
		/// be the first signature over the document.
		/// </summary>
		public const string SPDFMDPSigIndexError = "There is only one MDP signature allowed (it should be a first signature over a document)";
		public const string SPDFUnsupportedImageType = "Unsupported image type";
		public const string SPDFUnsupportedMaskImageType = "Unsupported mask image type";
		public const string SPDFUnsupportedColorSpaceType = "Unsupported color space type";
		public const string SPDFCannotModifyVersionSigned = "Cannot modify version in signed document";
		public const string SPDFNoEnoughSpaceForTimestamp = "No enough space to place the timestamp";
		public const string SPDFInvalidDecryptionMode = "Invalid decryption mode";
		public const string SPDFCannotSignInvalidDecryptionMode = "Cannot sign encrypted document. Invalid decryption mode.";
		public const string SPDFNoEnoughSpaceForSignature = "No enough space for signature";
		public const string SPDFInvalidRotationValue = "The number of degrees must be a multiple of 90.";
		public const string SPDFFailedToReloadSignature = "Failed to reload a signature";
		
		/// <summary>
		/// Warning text naming the Adobe8Compatibility property as the setting to change.
		/// </summary>
		public const string SPDFAdobe8CompatibilityPropertyWarning = "Current signature settings will make existent MDP signature invalid in Adobe Acrobat 8 and lower. Please either disable compatibility mode (Adobe8Compatibility property) or make signature invisible.";
		
		/// <summary>
		/// These messages take one argument, filled through the {0} placeholder.
		/// </summary>
		public const string SFPDFCannotDecryptObject = "Cannot decrypt object {0}";
		public const string SFPDFCannotDecodeObject = "Cannot decode object {0}";
		public const string SFPDFUnsupportedEncryptionAlgorithm = "Unsupported encryption algorithm: {0}";
		
		/// <summary>
		/// Takes a single detail argument in place of {0}, shown in parentheses.
		/// </summary>
		public const string SFPDFInvalidDocument = "Invalid document ({0})";
	}
}

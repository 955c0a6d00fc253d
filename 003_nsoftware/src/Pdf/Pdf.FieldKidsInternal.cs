/*
 * Builds the font width table and the content-stream text for a signature widget's appearance, in
 * two layouts. FillSimpleFontWidths fills a simple font's Widths from the built-in standard-font
 * tables and the FOnLookupGlyphWidth callback. BuildFixedLayoutContent and
 * BuildScaledLayoutContent both read the shared AppearanceContext and the signature's WidgetProps,
 * work out font sizes, scale factors and text positions, and substitute them into the four
 * caller-supplied format templates. Both build the result in the same order: begin template,
 * optional main text, custom text items, end template.
 */
using System;


using SBUtils;
using SBConstants;

using SBASN1Tree;

using SBX509;

using SBPDFCore;


using SBStrUtils;
using SBCryptoProv;
using SBHashFunction;

using SBTypes;
using SBBaseClasses;

namespace Pdf
{
	public partial class TElPDFDocument : TSBControlBase
	{
		/// <summary>
		/// Fills Widths for codes FirstChar..127, then one entry per encoding difference at codes
		/// 128 and up. Entry 128+i holds the width of glyph EncodingDiff[i]. For example, FirstChar
		/// 32 and EncodingCount 3 give LastChar 130 and 3+128-32 = 99 entries: index 0 is code 32
		/// and indexes 96..98 are codes 128..130.
		/// </summary>
		internal static void FillSimpleFontWidths(ref TElPDFDocument.AppearanceContext context, TElPDFSignature Sig, TElPDFSimpleFont SimpleFont)
		{
			int[] WidthsArr = null;
			ushort[] Arr;
			int CW;
			// Symbol, ZapfDingbats and fonts that aren't standard have no built-in table, so their
			// widths come only from the callback.
			TSBPDFStandardType1Font F1 = __Global.GetPDFStandardType1Font(SimpleFont.BaseFont);
			if (F1 == TSBPDFStandardType1Font.psfSymbol || F1 == TSBPDFStandardType1Font.psfZapfDingbats || F1 == TSBPDFStandardType1Font.psfUnknown)
			{
				// With no callback for such a font, FirstChar, LastChar and Widths are all left
				// unchanged.
				if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
				{
					SimpleFont.FirstChar = context.FirstChar;
					SimpleFont.LastChar = 127 + context.EncodingCount;
					SBUtils.__Global.SetLength(ref WidthsArr, context.EncodingCount + 128 - context.FirstChar);
					{
						int stop = 127;
						// The do-while with stop incremented runs i from FirstChar to 127
						// inclusive and is skipped when FirstChar exceeds 127.
						int i = context.FirstChar;
						if (i <= stop)
						{
							stop++;
							do
							{
								CW = 0;
								// CW starts at 0 here, so any code the callback leaves alone is
								// written as width 0.
								Sig.WidgetProps.FOnLookupGlyphWidth.Invoke(context.Document, i, ref CW);
								WidthsArr[i - context.FirstChar] = CW;
								i++;
							} while (i != stop);
						}
					}
					{
						int stop1 = context.EncodingCount - 1;
						int i1 = 0;
						if (i1 <= stop1)
						{
							stop1++;
							do
							{
								CW = 0;
								// The callback gets the glyph code from EncodingDiff rather than
								// the character code 128+i1, so one handler serves both loops.
								Sig.WidgetProps.FOnLookupGlyphWidth.Invoke(context.Document, ((int)(context.EncodingDiff[i1])), ref CW);
								WidthsArr[128 + i1 - context.FirstChar] = CW;
								i1++;
							} while (i1 != stop1);
						}
					}
					SimpleFont.Widths = WidthsArr;
				}
			}
			else
			{
				// The range and length math matches the callback-only branch, so FirstChar,
				// LastChar and the length of Widths stay consistent.
				SimpleFont.FirstChar = context.FirstChar;
				SimpleFont.LastChar = 127 + context.EncodingCount;
				SBUtils.__Global.SetLength(ref WidthsArr, context.EncodingCount + 128 - context.FirstChar);
				// Every Courier variant is monospaced, so each code starts at width 600 before the
				// callback can override it.
				if (F1 == TSBPDFStandardType1Font.psfCourier || F1 == TSBPDFStandardType1Font.psfCourierBold || F1 == TSBPDFStandardType1Font.psfCourierOblique || F1 == TSBPDFStandardType1Font.psfCourierBoldOblique)
				{
					{
						int stop2 = 127;
						int i2 = context.FirstChar;
						if (i2 <= stop2)
						{
							stop2++;
							do
							{
								CW = 600;
								if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
								{
									Sig.WidgetProps.FOnLookupGlyphWidth.Invoke(context.Document, i2, ref CW);
								}
								WidthsArr[i2 - context.FirstChar] = CW;
								i2++;
							} while (i2 != stop2);
						}
					}
					{
						int stop3 = context.EncodingCount - 1;
						int i3 = 0;
						if (i3 <= stop3)
						{
							stop3++;
							do
							{
								CW = 600;
								if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
								{
									Sig.WidgetProps.FOnLookupGlyphWidth.Invoke(context.Document, ((int)(context.EncodingDiff[i3])), ref CW);
								}
								WidthsArr[128 + i3 - context.FirstChar] = CW;
								i3++;
							} while (i3 != stop3);
						}
					}
				}
				else
				{
					// Picks the built-in width table for the Helvetica or Times variant, and the
					// loops below read it through GetFontGlyphWidth.
					switch (F1)
					{
						case TSBPDFStandardType1Font.psfHelvetica:
							{
								Arr = ((ushort[])(object)__Global.Helvetica_FontGlyphWidths);
								break;
							}

						case TSBPDFStandardType1Font.psfHelveticaBold:
							{
								Arr = ((ushort[])(object)__Global.HelveticaBold_FontGlyphWidths);
								break;
							}

						case TSBPDFStandardType1Font.psfHelveticaOblique:
							{
								Arr = ((ushort[])(object)__Global.HelveticaOblique_FontGlyphWidths);
								break;
							}

						case TSBPDFStandardType1Font.psfHelveticaBoldOblique:
							{
								Arr = ((ushort[])(object)__Global.HelveticaBoldOblique_FontGlyphWidths);
								break;
							}

						case TSBPDFStandardType1Font.psfTimesRoman:
							{
								Arr = ((ushort[])(object)__Global.TimesRoman_FontGlyphWidths);
								break;
							}

						case TSBPDFStandardType1Font.psfTimesBold:
							{
								Arr = ((ushort[])(object)__Global.TimesBold_FontGlyphWidths);
								break;
							}

						case TSBPDFStandardType1Font.psfTimesItalic:
							{
								Arr = ((ushort[])(object)__Global.TimesItalic_FontGlyphWidths);
								break;
							}

						case TSBPDFStandardType1Font.psfTimesBoldItalic:
							{
								Arr = ((ushort[])(object)__Global.TimesBoldItalic_FontGlyphWidths);
								break;
							}

						// Any other font value passes a null table to GetFontGlyphWidth.
						default:
							{
								Arr = null;
								break;
							}
					}
					{
						int stop4 = 127;
						int i4 = context.FirstChar;
						if (i4 <= stop4)
						{
							stop4++;
							do
							{
								// The table value is the default, and the callback receives it by
								// ref and may replace it.
								CW = __Global.GetFontGlyphWidth(Arr, (uint)(i4));
								if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
								{
									Sig.WidgetProps.FOnLookupGlyphWidth.Invoke(context.Document, i4, ref CW);
								}
								WidthsArr[i4 - context.FirstChar] = CW;
								i4++;
							} while (i4 != stop4);
						}
					}
					{
						int stop5 = context.EncodingCount - 1;
						int i5 = 0;
						if (i5 <= stop5)
						{
							stop5++;
							do
							{
								// Encoded entries are looked up by their glyph code from
								// EncodingDiff, the same code that is passed to the callback
								// below.
								CW = __Global.GetFontGlyphWidth(Arr, context.EncodingDiff[i5]);
								if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
								{
									Sig.WidgetProps.FOnLookupGlyphWidth.Invoke(context.Document, ((int)(context.EncodingDiff[i5])), ref CW);
								}
								WidthsArr[128 + i5 - context.FirstChar] = CW;
								i5++;
							} while (i5 != stop5);
						}
					}
				}
				SimpleFont.Widths = WidthsArr;
			}
		}

		/// <summary>
		/// Lays out the widget in a design space about 67 units wide by 70 high. The begin template
		/// gets {0}=SSX, {1}=PSX, {2}=background commands, {3}/{4}=PXFactor/PYFactor and
		/// {5}/{6}=DateX/DateY.
		/// </summary>
		internal static string BuildFixedLayoutContent(ref TElPDFDocument.AppearanceContext context, TElPDFSignature Sig, string TemplateBegin, string TemplateEnd, string TemplateMainText, string TemplateCustomText)
		{
			string result = SBStrUtils.__Global.EmptyString;
			string WidgetLineStr = default;
			string HeaderStr = default;
			string DateStr = default;
			string KeySectionStr = default;
			string AlgSectionStr = default;
			string AlgTextStr = default;
			string BgCmd = default;
			string TimestampStr = default;
			double KeyFZ;
			double TimestampFZ1;
			double HeaderFZ;
			double TextFZ;
			double PSX;
			double SSX;
			double PXFactor;
			double PYFactor;
			double DateX;
			double DateY;
			double SigPDX;
			double SigPDY;
			int offsetX;
			int offsetY;
			int i;
			TElPDFSignatureWidgetText CTItem;
			try
			{
				// For a rotation of 90 or 270 the widget's width and height are swapped, so the
				// layout works in the unrotated frame.
				if (context.WidgetRotate % 180 == 90)
				{
					SigPDX = context.WidgetHeight;
					SigPDY = context.WidgetWidth;
				}
				else
				{
					SigPDX = context.WidgetWidth;
					SigPDY = context.WidgetHeight;
				}
				// Auto font size keeps fixed font sizes and positions in the 70-unit space and
				// lets PXFactor/PYFactor scale the whole block to the widget.
				if (Sig.WidgetProps.AutoFontSize)
				{
					HeaderFZ = 8.77;
					TimestampFZ1 = 4.89;
					KeyFZ = 7;
					TextFZ = 5;
					if (Sig.WidgetProps.AutoSize)
					{
						PXFactor = 1;
						PYFactor = 1;
					}
					else
					{
						// For example, a 134 by 140 widget gives PXFactor 134/67 = 2 and PYFactor
						// 140/70 = 2.
						PXFactor = (double)(1 * SigPDX) / (double)67;
						PYFactor = (double)(1 * SigPDY) / (double)70;
					}
					if (Sig.WidgetProps.AutoStretchBackground)
					{
						SSX = PXFactor;
						PSX = PYFactor;
					}
					else
					{
						// When the background isn't auto-stretched, the stretch sizes are turned
						// into factors of the 70-unit base. A StretchX of 140 gives 2.
						SSX = (Sig.WidgetProps.StretchX / 70);
						PSX = (Sig.WidgetProps.StretchY / 70);
					}
					DateX = 66;
					DateY = 66;
					offsetX = 70;
					offsetY = 70;
				}
				else
				{
					// A font size of 0.00001 or less counts as unset and falls back to the
					// auto-size default.
					if (Sig.WidgetProps.TitleFontSize <= 0.00001)
					{
						HeaderFZ = 8.77;
					}
					else
					{
						HeaderFZ = Sig.WidgetProps.TitleFontSize;
					}
					if (Sig.WidgetProps.TimestampFontSize <= 0.00001)
					{
						TimestampFZ1 = 4.89;
					}
					else
					{
						TimestampFZ1 = Sig.WidgetProps.TimestampFontSize;
					}
					if (Sig.WidgetProps.SectionTitleFontSize <= 0.00001)
					{
						KeyFZ = 7;
					}
					else
					{
						KeyFZ = Sig.WidgetProps.SectionTitleFontSize;
					}
					if (Sig.WidgetProps.SectionTextFontSize <= 0.00001)
					{
						TextFZ = 5;
					}
					else
					{
						TextFZ = Sig.WidgetProps.SectionTextFontSize;
					}
					PXFactor = 1;
					PYFactor = 1;
					if (Sig.WidgetProps.AutoStretchBackground)
					{
						SSX = ((double)(1 * SigPDX) / (double)70);
						PSX = ((double)(1 * SigPDY) / (double)70);
					}
					else
					{
						SSX = (Sig.WidgetProps.StretchX / 70);
						PSX = (Sig.WidgetProps.StretchY / 70);
					}
					// Without auto font size nothing is scaled, so the date anchor and the top
					// offsets are placed at 66/67 of the widget width and 66/70 of its height.
					DateX = ((double)(66 * SigPDX) / (double)67);
					DateY = ((double)(66 * SigPDY) / (double)70);
					offsetX = System.Convert.ToInt32(System.Math.Floor((double)(66 * SigPDX) / (double)67));
					offsetY = System.Convert.ToInt32(System.Math.Floor((double)(66 * SigPDY) / (double)70));
				}

				// Each section's baseline is stepped down from the previous one, so these offsetY
				// updates must stay in this order. With auto font size: 70 - ceil(8.77) - 1 = 60
				// for the header.
				offsetY = offsetY - System.Convert.ToInt32(System.Math.Ceiling(HeaderFZ)) - 1;
				HeaderStr = __Global.FormatTransformationMatrix(HeaderFZ, HeaderFZ, 1, ((double)(offsetY)));

				if (Sig.WidgetProps.ShowTimestamp)
				{
					// The timestamp goes 10 font sizes left of offsetX, just under the header.
					// With auto sizes that is x = 70 - 48.9 = 21.1 and y = 60 - 4.89 - 1.1 =
					// 54.01.
					TimestampStr = __Global.FormatTransformationMatrix(TimestampFZ1, TimestampFZ1, ((double)(offsetX)) - 10 * TimestampFZ1, ((double)(offsetY)) - TimestampFZ1 - 1.1);
				}
				else
				{
					// A hidden timestamp still fills its template slot, with an all-zero matrix
					// that scales its text to nothing.
					TimestampStr = "0 0 0 0 0 0";
				}

				// Continuing the trace: 60 - 9 - 7 - 1 = 43 for the signer caption, then 41 for
				// the signer lines.
				offsetY = offsetY - System.Convert.ToInt32(System.Math.Ceiling(HeaderFZ)) - System.Convert.ToInt32(System.Math.Ceiling(KeyFZ)) - 1;
				DateStr = __Global.FormatTransformationMatrix(KeyFZ, KeyFZ, 1, ((double)(offsetY)));

				offsetY = offsetY - 2;
				KeySectionStr = __Global.FormatTransformationMatrix(TextFZ, TextFZ, TextFZ, ((double)(offsetY)));

				WidgetLineStr = SBStrUtils.__Global.EmptyString;

				// Signer lines are joined with T* (move to next line). An empty line still adds T*
				// but no Tj, so ["A","","B"] keeps a blank line between A and B.
				for (int stop = (context.SignerInfoLines != null ? context.SignerInfoLines.Length : 0), i1 = 0; i1 < stop; ++i1)
				{
					i = i1;
					if (i > 0)
					{
						WidgetLineStr = WidgetLineStr + "T*\r\n";
					}
					if (!SBStrUtils.__Global.StringIsEmpty(context.SignerInfoLines[i]))
					{
						WidgetLineStr += EncodeWidgetString(ref context, context.SignerInfoLines[i], Sig.WidgetProps, null) + "Tj\r\n";
					}
				}

				// No background emits nothing. Custom uses the caller's content stream, or else
				// draws the /SBBgImg XObject scaled to 66 units. Any other style draws the
				// built-in filled-path emblem clipped to a 66-unit box.
				switch (Sig.WidgetProps.BackgroundStyle)
				{
					case TSBPDFWidgetBackgroundStyle.pbsNoBackground:
						{
							BgCmd = SBStrUtils.__Global.EmptyString;
							break;
						}

					case TSBPDFWidgetBackgroundStyle.pbsCustom:
						{
							if ((Sig.WidgetProps.CustomBackgroundContentStream != null ? Sig.WidgetProps.CustomBackgroundContentStream.Length : 0) > 0)
							{
								BgCmd = Sig.WidgetProps.CustomBackgroundContentStream;
							}
							else
							{
								BgCmd = "q 66 0 0 66 0 0 cm /SBBgImg Do Q\r\n";
							}
							break;
						}

					default:
						{
							BgCmd = "q\r\n1.5 1 66.001 66.001 re\r\nW* n\r\nq\r\n0.6666718 0 0 0.6666718 1.4997559 0.3330841 cm\r\n0.83 0.9 0.9 rg\r\n0 i\r\n48.0 1.0 m\r\n96.0 48.0 l\r\n48.0 96.0 l\r\n1.0 48.0 l\r\n48.0 1.0 l\r\n55.0 16.0 m\r\n87.0 48.0 l\r\n55.0 80.0 l\r\n24.0 48.0 l\r\n55.0 16.0 l\r\nh\r\nf*\r\n55.0 26.0 m\r\n77.0 48.0 l\r\n55.0 70.0 l\r\n47.0 62.0 l\r\n61.5 48.0 l\r\n47.0 34.0 l\r\n55.0 26.0 l\r\nh\r\nf\r\nQ\r\nQ\r\n\r\n";
							break;
						}
				}
				// Five text lines are reserved for signer info before the algorithm section. With
				// auto sizes: 41 - 25 - 7 - 1 = 8, then the algorithm text goes at 8 - 5 - 2 = 1.
				offsetY = offsetY - System.Convert.ToInt32((double)(5 * System.Math.Ceiling(TextFZ))) - System.Convert.ToInt32(System.Math.Ceiling(KeyFZ)) - 1;
				AlgSectionStr = __Global.FormatTransformationMatrix(KeyFZ, KeyFZ, 1, ((double)(offsetY)));

				offsetY = offsetY - System.Convert.ToInt32(System.Math.Ceiling(TextFZ)) - 2;
				AlgTextStr = __Global.FormatTransformationMatrix(TextFZ, TextFZ, TextFZ, ((double)(offsetY)));
				result = string.Format(TemplateBegin, SBPDFCore.__Global.FormatPDFDouble(SSX), SBPDFCore.__Global.FormatPDFDouble(PSX), BgCmd, SBPDFCore.__Global.FormatPDFDouble(PXFactor), SBPDFCore.__Global.FormatPDFDouble(PYFactor), SBPDFCore.__Global.FormatPDFDouble(DateX), SBPDFCore.__Global.FormatPDFDouble(DateY));

				// HideDefaultText drops the header, date, signer and algorithm blocks. The
				// background and custom text are still written.
				if (!Sig.WidgetProps.HideDefaultText)
				{
					result += string.Format(TemplateMainText, HeaderStr, EncodeWidgetString(ref context, context.Header, Sig.WidgetProps, null), TimestampStr, EncodeWidgetString(ref context, context.DateValue, Sig.WidgetProps, null), DateStr, EncodeWidgetString(ref context, context.SignerCaption, Sig.WidgetProps, null), KeySectionStr, WidgetLineStr, AlgSectionStr, EncodeWidgetString(ref context, context.AlgorithmCaption, Sig.WidgetProps, null), AlgTextStr, EncodeWidgetString(ref context, context.AlgorithmInfo, Sig.WidgetProps, null));
				}

				// Each custom item may add raw content (CustomData) and/or a text run. The text
				// run is placed at the item's own X/Y and font sizes, not at the offsets computed
				// above.
				for (int stop1 = Sig.WidgetProps.CustomText.Count, i2 = 0; i2 < stop1; ++i2)
				{
					i = i2;
					CTItem = Sig.WidgetProps.CustomText[i];
					if ((CTItem.CustomData != null ? CTItem.CustomData.Length : 0) > 0)
					{
						result += CTItem.CustomData;
					}
					if ((CTItem.Text != null ? CTItem.Text.Length : 0) > 0)
					{
						// Custom text first goes through ProcessCaptionText and then
						// EncodeWidgetString with the item itself. The template receives {0}=font
						// resource name, {1}=matrix and {2}=encoded text.
						result += string.Format(TemplateCustomText, CTItem.FontResourceName, __Global.FormatTransformationMatrix(CTItem.FontSizeX, CTItem.FontSizeY, CTItem.X, CTItem.Y), EncodeWidgetString(ref context, ProcessCaptionText(ref context, CTItem.Text, Sig.WidgetProps), Sig.WidgetProps, CTItem));
					}
				}
				result += TemplateEnd;
			}
			finally
			{
				// Intermediate strings are released even when an exception occurs. result is left
				// alone because it is returned.
				SBUtils.__Global.ReleaseString(ref WidgetLineStr);
				SBUtils.__Global.ReleaseString(ref BgCmd);
				SBUtils.__Global.ReleaseString(ref HeaderStr);
				SBUtils.__Global.ReleaseString(ref TimestampStr);
				SBUtils.__Global.ReleaseString(ref DateStr);
				SBUtils.__Global.ReleaseString(ref KeySectionStr);
				SBUtils.__Global.ReleaseString(ref AlgSectionStr);
				SBUtils.__Global.ReleaseString(ref AlgTextStr);
			}
			return result;
		}

		/// <summary>
		/// Scales the default layout to the widget size, keeping a 2-unit margin. The begin
		/// template gets {0}/{1}=PXFactor/PYFactor, {2}/{3}=PSX/SSX, {4}=background commands and
		/// {5}/{6}=widget width/height.
		/// </summary>
		internal static string BuildScaledLayoutContent(ref TElPDFDocument.AppearanceContext context, TElPDFSignature Sig, string TemplateBegin, string TemplateEnd, string TemplateMainText, string TemplateCustomText)
		{
			string result = SBStrUtils.__Global.EmptyString;
			string WidgetLineStr = default;
			string HeaderStr = default;
			string DateStr = default;
			string KeySectionStr = default;
			string KeyTextStr = default;
			string AlgSectionStr = default;
			string AlgTextStr = default;
			string BgCmd = default;
			double KeyFZ;
			double TimestampFZ1;
			double HeaderFZ;
			double TextFZ;
			double PSX;
			double SSX;
			double PXFactor;
			double PYFactor;
			double SigPDX;
			double SigPDY;
			double MinSigDim;
			double Margin;
			double SiyFix;
			int i;
			TElPDFSignatureWidgetText CTItem;
			try
			{
				if (context.WidgetRotate % 180 == 90)
				{
					SigPDX = context.WidgetHeight;
					SigPDY = context.WidgetWidth;
				}
				else
				{
					SigPDX = context.WidgetWidth;
					SigPDY = context.WidgetHeight;
				}
				Margin = 2;
				// MinSigDim depends only on height: it is the scale of the widget against a
				// 70-unit-high design with the margin removed. A height of 136 gives (136-4)/66 =
				// 2.
				MinSigDim = ((double)(1 * (SigPDY - 2 * Margin)) / (double)(70 - 2 * Margin));
				if (Sig.WidgetProps.AutoFontSize)
				{
					HeaderFZ = 8.4 * MinSigDim;
					TimestampFZ1 = 4.7 * MinSigDim;
					KeyFZ = 6.7 * MinSigDim;
					TextFZ = 4.8 * MinSigDim;
				}
				else
				{
					// Only the default sizes scale with MinSigDim. A font size set explicitly is
					// used as is.
					if (Sig.WidgetProps.TitleFontSize <= 0.00001)
					{
						HeaderFZ = 8.4 * MinSigDim;
					}
					else
					{
						HeaderFZ = Sig.WidgetProps.TitleFontSize;
					}
					if (Sig.WidgetProps.TimestampFontSize <= 0.00001)
					{
						TimestampFZ1 = 4.7 * MinSigDim;
					}
					else
					{
						TimestampFZ1 = Sig.WidgetProps.TimestampFontSize;
					}
					if (Sig.WidgetProps.SectionTitleFontSize <= 0.00001)
					{
						KeyFZ = 6.7 * MinSigDim;
					}
					else
					{
						KeyFZ = Sig.WidgetProps.SectionTitleFontSize;
					}
					if (Sig.WidgetProps.SectionTextFontSize <= 0.00001)
					{
						TextFZ = 4.8 * MinSigDim;
					}
					else
					{
						TextFZ = Sig.WidgetProps.SectionTextFontSize;
					}
				}
				// The default emblem is 97 units square, placed 2 units in on each side and
				// stretched to the rest. A widget 101 wide gives PXFactor (101-4)/97 = 1.
				if (Sig.WidgetProps.BackgroundStyle == TSBPDFWidgetBackgroundStyle.pbsDefault)
				{
					PSX = 2;
					SSX = 2;
					PXFactor = ((double)(1 * (SigPDX - 4)) / (double)97);
					PYFactor = ((double)(1 * (SigPDY - 4)) / (double)97);
				}
				else if (Sig.WidgetProps.BackgroundStyle == TSBPDFWidgetBackgroundStyle.pbsCustom)
				{
					// Auto-stretch fills the widget from its origin. A 200-wide widget with a
					// 100-pixel-wide image gives PXFactor 2.
					if (Sig.WidgetProps.AutoStretchBackground)
					{
						PSX = 0;
						SSX = 0;
						if (Sig.WidgetProps.Background.Width > 0 && Sig.WidgetProps.Background.Height > 0)
						{
							PXFactor = ((double)(1 * SigPDX) / (double)Sig.WidgetProps.Background.Width);
							PYFactor = ((double)(1 * SigPDY) / (double)Sig.WidgetProps.Background.Height);
						}
						else
						{
							PXFactor = 1;
							PYFactor = 1;
						}
					}
					else
					{
						if (Sig.WidgetProps.BackgroundPosition == TSBPDFWidgetBackgroundPosition.pbpCenter)
						{
							// Centering uses half of the space the stretched image leaves free.
							// As in the auto-stretch branch, a zero-sized image falls back
							// to 1 below.
							PSX = ((1 * SigPDX - Sig.WidgetProps.StretchX) / 2);
							SSX = ((1 * SigPDY - Sig.WidgetProps.StretchY) / 2);
						}
						else
						{
							// Without centering, the image is placed at the explicit background
							// offsets. PSX is the x offset and SSX the y offset.
							PSX = Sig.WidgetProps.BackgroundOffsetX;
							SSX = Sig.WidgetProps.BackgroundOffsetY;
						}
						if (Sig.WidgetProps.Background.Width > 0 && Sig.WidgetProps.Background.Height > 0)
						{
							// The scale maps the image's pixel size onto the requested stretch
							// size. A StretchX of 150 for a 100-pixel image gives 1.5.
							PXFactor = (Sig.WidgetProps.StretchX / Sig.WidgetProps.Background.Width);
							PYFactor = (Sig.WidgetProps.StretchY / Sig.WidgetProps.Background.Height);
						}
						else
						{
							PXFactor = 1;
							PYFactor = 1;
						}
					}
				}
				else
				{
					// No background needs no placement, so the identity scale and a zero offset
					// are used.
					PSX = 0;
					SSX = 0;
					PXFactor = 1;
					PYFactor = 1;
				}

				// Text is placed from the top edge downward. With height 136 and HeaderFZ 16.8 the
				// header sits at 136 - 16.8 - 2 = 117.2.
				SiyFix = ((double)(1 * SigPDY) - HeaderFZ - Margin);
				HeaderStr = __Global.FormatTransformationMatrix(HeaderFZ, HeaderFZ, Margin, SiyFix);

				if (Sig.WidgetProps.ShowTimestamp)
				{
					// The timestamp is right-aligned by estimating each character at half the font
					// size. A 19-character date at size 9.4 starts 20 × 4.7 = 94 units left of the
					// right margin, at y = 117.2 - 9.4 - 2.2 = 105.6.
					DateStr = __Global.FormatTransformationMatrix(TimestampFZ1, TimestampFZ1, ((double)(1 * SigPDX) - Margin) - ((context.DateValue != null ? context.DateValue.Length : 0) + 1) * TimestampFZ1 / 2, SiyFix - TimestampFZ1 - MinSigDim * 1.1);
				}
				else
				{
					// A hidden timestamp still fills its template slot, with an all-zero matrix.
					DateStr = "0 0 0 0 0 0";
				}

				// Continuing the trace: 117.2 - 16.8 - 13.4 - 2 = 85 for the signer caption, then
				// 81 for the signer lines, which are indented by one text size.
				SiyFix = SiyFix - HeaderFZ - KeyFZ - MinSigDim;
				KeySectionStr = __Global.FormatTransformationMatrix(KeyFZ, KeyFZ, Margin, SiyFix);

				SiyFix = SiyFix - 2 * MinSigDim;
				KeyTextStr = __Global.FormatTransformationMatrix(TextFZ, TextFZ, Margin + TextFZ, SiyFix);

				WidgetLineStr = SBStrUtils.__Global.EmptyString;

				for (int stop = (context.SignerInfoLines != null ? context.SignerInfoLines.Length : 0), i1 = 0; i1 < stop; ++i1)
				{
					i = i1;
					if (i > 0)
					{
						WidgetLineStr = WidgetLineStr + "T*\r\n";
					}
					if (!SBStrUtils.__Global.StringIsEmpty(context.SignerInfoLines[i]))
					{
						WidgetLineStr += EncodeWidgetString(ref context, context.SignerInfoLines[i], Sig.WidgetProps, null) + "Tj\r\n";
					}
				}

				switch (Sig.WidgetProps.BackgroundStyle)
				{
					case TSBPDFWidgetBackgroundStyle.pbsNoBackground:
						{
							BgCmd = SBStrUtils.__Global.EmptyString;
							break;
						}

					case TSBPDFWidgetBackgroundStyle.pbsCustom:
						{
							if ((Sig.WidgetProps.CustomBackgroundContentStream != null ? Sig.WidgetProps.CustomBackgroundContentStream.Length : 0) > 0)
							{
								BgCmd = Sig.WidgetProps.CustomBackgroundContentStream;
							}
							else
							{
								// The image XObject is drawn at its own pixel size, and
								// PXFactor/PYFactor passed to the begin template scale it.
								BgCmd = string.Format("q {0} 0 0 {1} 0 0 cm /SBBgImg Do Q\r\n", Sig.WidgetProps.Background.Width, Sig.WidgetProps.Background.Height);
							}
							break;
						}

					default:
						{
							BgCmd = "q\r\n0 0 97.0 97.0 re\r\nW* n\r\nq\r\n0.83 0.9 0.9 rg\r\n0 i\r\n48.0 1.0 m\r\n96.0 48.0 l\r\n48.0 96.0 l\r\n1.0 48.0 l\r\n48.0 1.0 l\r\n55.0 16.0 m\r\n87.0 48.0 l\r\n55.0 80.0 l\r\n24.0 48.0 l\r\n55.0 16.0 l\r\nh\r\nf*\r\n55.0 26.0 m\r\n77.0 48.0 l\r\n55.0 70.0 l\r\n47.0 62.0 l\r\n61.5 48.0 l\r\n47.0 34.0 l\r\n55.0 26.0 l\r\nh\r\nf\r\nQ\r\nQ\r\n\r\n";
							break;
						}
				}
				// As in the fixed layout, five signer-info lines are reserved. The trace gives 81
				// - 48 - 13.4 - 2 = 17.6, and the algorithm text goes at 17.6 - 9.6 - 4 = 4.
				SiyFix = SiyFix - 5 * TextFZ - KeyFZ - MinSigDim;
				AlgSectionStr = __Global.FormatTransformationMatrix(KeyFZ, KeyFZ, Margin, SiyFix);

				SiyFix = SiyFix - TextFZ - 2 * MinSigDim;
				AlgTextStr = __Global.FormatTransformationMatrix(TextFZ, TextFZ, Margin + TextFZ, SiyFix);
				result = string.Format(TemplateBegin, SBPDFCore.__Global.FormatPDFDouble(PXFactor), SBPDFCore.__Global.FormatPDFDouble(PYFactor), SBPDFCore.__Global.FormatPDFDouble(PSX), SBPDFCore.__Global.FormatPDFDouble(SSX), BgCmd, SBPDFCore.__Global.FormatPDFDouble(1 * SigPDX), SBPDFCore.__Global.FormatPDFDouble(1 * SigPDY));

				if (!Sig.WidgetProps.HideDefaultText)
				{
					result += string.Format(TemplateMainText, HeaderStr, EncodeWidgetString(ref context, context.Header, Sig.WidgetProps, null), DateStr, EncodeWidgetString(ref context, context.DateValue, Sig.WidgetProps, null), KeySectionStr, EncodeWidgetString(ref context, context.SignerCaption, Sig.WidgetProps, null), KeyTextStr, WidgetLineStr, AlgSectionStr, EncodeWidgetString(ref context, context.AlgorithmCaption, Sig.WidgetProps, null), AlgTextStr, EncodeWidgetString(ref context, context.AlgorithmInfo, Sig.WidgetProps, null));
				}

				for (int stop1 = Sig.WidgetProps.CustomText.Count, i2 = 0; i2 < stop1; ++i2)
				{
					i = i2;
					CTItem = Sig.WidgetProps.CustomText[i];
					if ((CTItem.CustomData != null ? CTItem.CustomData.Length : 0) > 0)
					{
						result += CTItem.CustomData;
					}
					if ((CTItem.Text != null ? CTItem.Text.Length : 0) > 0)
					{
						// Custom items are encoded and placed exactly as in the fixed layout, at
						// their own absolute coordinates.
						result += string.Format(TemplateCustomText, CTItem.FontResourceName, __Global.FormatTransformationMatrix(CTItem.FontSizeX, CTItem.FontSizeY, CTItem.X, CTItem.Y), EncodeWidgetString(ref context, ProcessCaptionText(ref context, CTItem.Text, Sig.WidgetProps), Sig.WidgetProps, CTItem));
					}
				}
				result += TemplateEnd;
			}
			finally
			{
				// Releases the intermediate strings even when an exception occurs. The returned
				// result is not released.
				SBUtils.__Global.ReleaseString(ref WidgetLineStr);
				SBUtils.__Global.ReleaseString(ref BgCmd);
				SBUtils.__Global.ReleaseString(ref HeaderStr);
				SBUtils.__Global.ReleaseString(ref DateStr);
				SBUtils.__Global.ReleaseString(ref KeySectionStr);
				SBUtils.__Global.ReleaseString(ref KeyTextStr);
				SBUtils.__Global.ReleaseString(ref AlgSectionStr);
				SBUtils.__Global.ReleaseString(ref AlgTextStr);
			}
			return result;
		}
	}
}

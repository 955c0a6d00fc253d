/*
 * Builds the visible appearance of a signature widget and stores it as the AP entry of the widget
 * dictionary V. The normal appearance N draws a wrapper form FRM. FRM draws the layer forms named
 * n0 and n2, plus n1 and n3 when a visual status is shown. Fonts are then resolved for the default
 * and custom text: standard Type 1 fonts share resource names, TrueType fonts get subsets, and
 * other characters go into a shared encoding-differences table. The layer named n2 then receives
 * generated or custom content. The finally block frees the subsets and trims the widget's font
 * lists back to their starting sizes.
 */
using System;

using SBPDFCore;
using SBOpenTypeFont;
using SBUtils;
using SBStrUtils;
using SBLists;

#pragma warning disable 1591

namespace Pdf
{
	/// <summary>
	///	The class containing PDF-specific properties and methods of the toolkit.
	/// </summary>
	public partial class TElPDFDocument
	{
		// This method helps draw visual representation for PDF signature.
		internal static void BuildWidgetAppearance(ref AppearanceContext loc, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary V)
		{
			SBPDFCore.TElPDFDictionary rft;
			SBPDFCore.TElPDFDictionary rfm;
			SBPDFCore.TElPDFDictionary d;
			SBPDFCore.TElPDFDictionary e;
			SBPDFCore.TElPDFStream bbf;
			SBPDFCore.TElPDFStream unknownStatus;
			SBPDFCore.TElPDFStream n0;
			SBPDFCore.TElPDFStream n1;
			SBPDFCore.TElPDFStream n2;
			SBPDFCore.TElPDFStream n3;
			int i = 0;
			int j = 0;
			int lcv;
			int InitialFontCount;
			int InitialFontObjectCount;
			SBPDFCore.TElPDFArray ma;
			SBPDFCore.TElPDFArray bb;
			SBPDFCore.TElPDFArray pa;
			SBPDFCore.TElPDFIndirect ind;
			SBPDFCore.TElPDFDictionary xo;
			TElPDFCustomFont fnt;
			TElPDFSimpleFont sfnt;
			TElPDFCustomFontObject fntObj;
			TElPDFEncoding defEnc;
			TElPDFImage img;
			SBOpenTypeFont.TElOTFSubset fontSubsetObject;
			ArrayList fontSubsetList = null;
			// These counts let the finally block remove only the fonts and font objects added
			// during this call, so entries present before the call stay in the lists.
			InitialFontCount = Sig.WidgetProps.FFontList.Count;
			InitialFontObjectCount = Sig.WidgetProps.FFontObjectList.Count;
			// The captions in loc are cleared before PrepareWidgetText runs, so text left from an
			// earlier build is never fed into subsets or encoding differences.
			loc.SignerCaption = "";
			loc.AlgorithmCaption = "";
			loc.Header = "";
			SBUtils.__Global.SetLength(ref loc.SignerInfoLines, 0);
			loc.AlgorithmInfo = "";
			loc.DateValue = "";
			TElPDFSignatureWidgetText txt;
			string s;
			bool hasDefault;
			bool hasCustom;
			bool found;
			try
			{
				// rft becomes the new appearance dictionary; any existing AP entry is removed
				// first, so V holds exactly one.
				rft = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
				if (V.GetItemByName("AP") != null)
				{
					V.RemoveItemByName("AP");
				}

				V.Add("AP", rft);
				// CreateIndirectObject returns the object and generation numbers through i and j.
				// CreateReference must therefore run right after it, before i and j are reused for
				// the next indirect object.
				n0 = SBPDFCore.__Global.CreateStream(loc.Document.FPDFFile);
				loc.Document.CreateIndirectObject(n0, ref i, ref j);
				rft.Add("" + 'N' + "", loc.Document.CreateReference(i, j));
				SBPDFCore.__Global.AddNameObjectToDictionary(n0.Dict, "Subtype", "Form");
				// Identity matrix [1 0 0 1 0 0]: form space equals widget space.
				ma = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				n0.Dict.Add("Matrix", ma);
				SBPDFCore.__Global.AddNameObjectToDictionary(n0.Dict, "Type", "XObject");
				// The bounding box covers the whole widget; a 200 by 50 widget gives [0 0 200 50].
				bb = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				SBPDFCore.__Global.AddRealObjectToArray(bb, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(bb, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetWidth);
				SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetHeight);
				n0.Dict.Add("BBox", bb);
				SBPDFCore.__Global.AddIntObjectToDictionary(n0.Dict, "FormType", 1);
				d = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
				n0.Dict.Add("Resources", d);
				rfm = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
				bbf = SBPDFCore.__Global.CreateStream(loc.Document.FPDFFile);
				loc.Document.CreateIndirectObject(bbf, ref i, ref j);
				rfm.Add("FRM", loc.Document.CreateReference(i, j));
				d.Add("XObject", rfm);
				pa = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToArray(pa, "PDF");
				d.Add("ProcSet", pa);
				// The normal appearance only paints FRM, under an identity cm inside q/Q.
				n0.Stream = SBUtils.__Global.BytesOfString("q 1 0 0 1 0 0 cm /FRM Do Q\r\n");
				SBPDFCore.__Global.AddNameObjectToDictionary(bbf.Dict, "Subtype", "Form");
				ma = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
				bbf.Dict.Add("Matrix", ma);
				SBPDFCore.__Global.AddNameObjectToDictionary(bbf.Dict, "Type", "XObject");
				bb = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				SBPDFCore.__Global.AddRealObjectToArray(bb, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(bb, 0.0);
				SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetWidth);
				SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetHeight);
				bbf.Dict.Add("BBox", bb);
				SBPDFCore.__Global.AddIntObjectToDictionary(bbf.Dict, "FormType", 1);
				d = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
				bbf.Dict.Add("Resources", d);
				rfm = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
				// The resource names in FRM's XObject dictionary do not match the variable names.
				// "n0" is stream n2 (a blank marker), "n1" is n1, "n2" is stream n3 (the real
				// content layer) and "n3" is the unknown-status form.
				n2 = CreateAppearanceForm(ref loc);
				loc.Document.CreateIndirectObject(n2, ref i, ref j);
				rfm.Add("n0", loc.Document.CreateReference(i, j));
				if (Sig.WidgetProps.ShowVisualStatus)
				{
					n1 = CreateAppearanceForm(ref loc);
					loc.Document.CreateIndirectObject(n1, ref i, ref j);
					rfm.Add("n1", loc.Document.CreateReference(i, j));
					n1.Stream = SBUtils.__Global.BytesOfString("% DSBlank\r\n\r\n");
				}

				n3 = SBPDFCore.__Global.CreateStream(loc.Document.FPDFFile);
				loc.Document.CreateIndirectObject(n3, ref i, ref j);
				rfm.Add("n2", loc.Document.CreateReference(i, j));
				if (Sig.WidgetProps.ShowVisualStatus)
				{
					unknownStatus = CreateAppearanceForm(ref loc);
					loc.Document.CreateIndirectObject(unknownStatus, ref i, ref j);
					rfm.Add("n3", loc.Document.CreateReference(i, j));
					unknownStatus.Stream = SBUtils.__Global.BytesOfString("% DSUnknown\r\n\r\n");
				}

				d.Add("XObject", rfm);
				pa = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToArray(pa, "PDF");
				d.Add("ProcSet", pa);
				if (Sig.WidgetProps.ShowVisualStatus)
				{
                    // Status layers are drawn with matrix s. The default scales them to a quarter
                    // at the origin, so on a 200 by 50 widget they occupy 50 by 12.5 at the lower
                    // left. A non-empty CustomVisualStatusMatrix is inserted verbatim before cm,
                    // so it must hold the six numbers of a matrix.
                    if ((Sig.WidgetProps.CustomVisualStatusMatrix?.Length ?? 0) > 0)
                        s = Sig.WidgetProps.CustomVisualStatusMatrix;
					else
						s = "0.25 0 0 0.25 0 0";
					// Layers are painted in the order n0, n1, n2, n3, and each later layer paints
					// over the earlier ones.
					bbf.Stream = SBUtils.__Global.BytesOfString("q 1 0 0 1 0 0 cm /n0 Do Q\r\nq " + s + " cm /n1 Do Q\r\n" + "q 1 0 0 1 0 0 cm /n2 Do Q\r\nq " + s + " cm /n3 Do Q\r\n\r\n");

				}
				else 
				{
					// Without a visual status, only n0 and n2 are painted, matching rfm, which
					// then has no n1 or n3 entries.
					bbf.Stream = SBUtils.__Global.BytesOfString("q 1 0 0 1 0 0 cm /n0 Do Q\r\nq 1 0 0 1 0 0 cm /n2 Do Q\r\n\r\n");

				}

				// The blank layer holds only a PDF comment and paints nothing.
				n2.Stream = SBUtils.__Global.BytesOfString("% DSBlank\r\n\r\n");
				SBPDFCore.__Global.AddNameObjectToDictionary(n3.Dict, "Subtype", "Form");
				ma = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				// This matrix maps rotated form space onto the widget. For 90 it is [0 -1 1 0 0
				// H], which sends (x, y) to (y, H - x). The form box [0 0 H W] therefore lands
				// exactly on [0 0 W H]. Any rotation other than 90, 180 or 270, such as 0 or 360,
				// gets the identity.
				if (loc.WidgetRotate == 90)
				{
					SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
					SBPDFCore.__Global.AddRealObjectToArray(ma, -1.0);
					SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
					SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
					SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
					SBPDFCore.__Global.AddRealObjectToArray(ma, loc.WidgetHeight);
				}
				else
					if (loc.WidgetRotate == 180)
					{
						SBPDFCore.__Global.AddRealObjectToArray(ma, -1.0);
						SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
						SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
						SBPDFCore.__Global.AddRealObjectToArray(ma, -1.0);
						SBPDFCore.__Global.AddRealObjectToArray(ma, loc.WidgetWidth);
						SBPDFCore.__Global.AddRealObjectToArray(ma, loc.WidgetHeight);
					}
					else
						if (loc.WidgetRotate == 270)
						{
							SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, -1.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, loc.WidgetWidth);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
						}
						else
						{
							SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 1.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
							SBPDFCore.__Global.AddRealObjectToArray(ma, 0.0);
						}

				n3.Dict.Add("Matrix", ma);
				SBPDFCore.__Global.AddNameObjectToDictionary(n3.Dict, "Type", "XObject");
				bb = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				// For rotations of 90 and 270 the box takes height as its width and width as its
				// height, so content is laid out upright in rotated space. The legacy style also
				// insets it by 1 on every side, so 200 by 50 becomes [1 1 199 49].
				if (Sig.WidgetProps.UseLegacyVisualStyle)
				{
					SBPDFCore.__Global.AddRealObjectToArray(bb, 1.0);
					SBPDFCore.__Global.AddRealObjectToArray(bb, 1.0);
					if ((loc.WidgetRotate % 180) == 90)
					{
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetHeight - 1.0);
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetWidth - 1.0);
					}
					else
					{
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetWidth - 1.0);
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetHeight - 1.0);
					}
				}
				else
				{
					SBPDFCore.__Global.AddRealObjectToArray(bb, 0.0);
					SBPDFCore.__Global.AddRealObjectToArray(bb, 0.0);
					if ((loc.WidgetRotate % 180) == 90)
					{
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetHeight);
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetWidth);
					}
					else
					{
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetWidth);
						SBPDFCore.__Global.AddRealObjectToArray(bb, loc.WidgetHeight);
					}
				}
				n3.Dict.Add("BBox", bb);
				SBPDFCore.__Global.AddIntObjectToDictionary(n3.Dict, "FormType", 1);
				d = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
				n3.Dict.Add("Resources", d);
				// Every existing font and font object gets FObjNum 0. The loops after the font
				// setup add each one with FObjNum 0 to this document, so none keeps an object
				// number from an earlier build.
				lcv = Sig.WidgetProps.FFontObjectList.Count - 1;
				for (i = 0; i <= lcv; i++)
				{
					(Sig.WidgetProps.FFontObjectList[i] as TElPDFCustomFontObject).FObjNum = 0;
				}

				lcv = Sig.WidgetProps.FFontList.Count - 1;
				for (i = 0; i <= lcv; i++)
				{
					(Sig.WidgetProps.FFontList[i] as TElPDFCustomFont).FObjNum = 0;
				}

				// Captions must be prepared before font selection, because their characters are
				// later appended to subsets or collected as encoding differences.
				PrepareWidgetText(ref loc, Sig);
				hasDefault = false;
				hasCustom = false;
				// This branch is entered when either a standard font or a TrueType font is set.
				// When both are set, the TrueType font wins and the standard font is cleared.
				if ((Sig.WidgetProps.StandardFont == TSBPDFStandardType1Font.psfUnknown) ? Sig.WidgetProps.TrueTypeFont != null : true)
				{
					if (Sig.WidgetProps.TrueTypeFont != null)
					{
						Sig.WidgetProps.StandardFont = TSBPDFStandardType1Font.psfUnknown;
					}

					hasDefault = !Sig.WidgetProps.HideDefaultText;
					lcv = Sig.WidgetProps.CustomText.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						txt = Sig.WidgetProps.CustomText[i];
						// A custom text with non-empty text, no font of its own, and no resource
						// name (or the name T1_0) inherits the widget's default font.
						if ((txt.StandardFont == TSBPDFStandardType1Font.psfUnknown && txt.TrueTypeFont == null && !SBStrUtils.__Global.StringIsEmpty(txt.Text)) && (SBStrUtils.__Global.StringIsEmpty(txt.FontResourceName) || (txt.FontResourceName == "T1_0")))
						{
							txt.StandardFont = Sig.WidgetProps.StandardFont;
							txt.TrueTypeFont = Sig.WidgetProps.TrueTypeFont;
						}
					}

					// Hiding default text clears the widget fonts only after custom texts have
					// inherited them, so those texts keep their font but no default-text font is
					// produced.
					if (Sig.WidgetProps.HideDefaultText)
					{
						Sig.WidgetProps.TrueTypeFont = null;
						Sig.WidgetProps.StandardFont = TSBPDFStandardType1Font.psfUnknown;
					}

					// hasCustom marks use of a standard Type 1 font, which requires the
					// encoding-difference pass further down; hasDefault marks that some text needs
					// font resources at all.
					if (Sig.WidgetProps.StandardFont != TSBPDFStandardType1Font.psfUnknown)
					{
						hasCustom = true;
					}
				}

				// Each custom text is normalized: a TrueType font overrides a standard font, and
				// empty text loses both fonts, so it never gets a resource name or subset.
				lcv = Sig.WidgetProps.CustomText.Count - 1;
				for (i = 0; i <= lcv; i++)
				{
					txt = Sig.WidgetProps.CustomText[i];
					if (txt.TrueTypeFont != null)
					{
						txt.StandardFont = TSBPDFStandardType1Font.psfUnknown;
					}

					if (SBStrUtils.__Global.StringIsEmpty(txt.Text))
					{
						txt.TrueTypeFont = null;
						txt.StandardFont = TSBPDFStandardType1Font.psfUnknown;
					}
					else
					{
						if ((txt.StandardFont == TSBPDFStandardType1Font.psfUnknown) ? txt.TrueTypeFont != null : true)
						{
							hasDefault = true;
						}

						if (txt.StandardFont != TSBPDFStandardType1Font.psfUnknown)
						{
							hasCustom = true;
						}
					}
				}

				if (hasDefault)
				{
					// The widget's standard font is always registered as T1_0, the name the
					// built-in text templates select with Tf.
					if (Sig.WidgetProps.StandardFont != TSBPDFStandardType1Font.psfUnknown)
					{
						sfnt = new TElPDFSimpleFont();
						sfnt.BaseFont = __Global.GetPDFStandardType1FontName(Sig.WidgetProps.StandardFont);
						sfnt.ResourceName = "T1_0";
						Sig.WidgetProps.AddFont(sfnt);
					}

					lcv = Sig.WidgetProps.CustomText.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						txt = Sig.WidgetProps.CustomText[i];
						// Resource names for standard fonts are chosen in three steps. A text
						// using the widget default gets T1_0; otherwise it reuses the name of an
						// earlier text with the same font; otherwise a new "TS_" + (i+1) font is
						// added. For example, if entries 0 and 2 both use a non-default font,
						// entry 0 creates TS_1 and entry 2 reuses TS_1.
						if ((txt.StandardFont != TSBPDFStandardType1Font.psfUnknown && !SBStrUtils.__Global.StringIsEmpty(txt.Text)))
						{
							found = false;
							if (txt.StandardFont == Sig.WidgetProps.StandardFont)
							{
								txt.FontResourceName = "T1_0";
								found = true;
							}

							if (!found)
							{
								for (j = 0; j <= i - 1; j++)
								{
									if (Sig.WidgetProps.CustomText[j].StandardFont == txt.StandardFont)
									{
										txt.FontResourceName = Sig.WidgetProps.CustomText[j].FontResourceName;
										found = true;
									}
								}
							}

							if (!found)
							{
								txt.FontResourceName = "TS_" + SBStrUtils.__Global.IntToStr(i + 1);
								sfnt = new TElPDFSimpleFont();
								sfnt.BaseFont = __Global.GetPDFStandardType1FontName(txt.StandardFont);
								sfnt.ResourceName = txt.FontResourceName;
								Sig.WidgetProps.AddFont(sfnt);
							}
						}
					}

					// fontSubsetList is created only when hasDefault is true, and its being
					// non-null is what the finally block tests before freeing subsets.
					fontSubsetList = new ArrayList();
					if (Sig.WidgetProps.TrueTypeFont != null)
					{
						fontSubsetObject = new SBOpenTypeFont.TElOTFSubset(Sig.WidgetProps.TrueTypeFont);
						fontSubsetObject.ResourceName = "T1_0";
						Sig.WidgetProps.FFontSubset = fontSubsetObject;
						fontSubsetList.Add(fontSubsetObject);
					}

					// TrueType texts follow the same naming scheme as standard fonts: T1_0 and the
					// widget subset for the default font, a shared subset from an earlier text
					// with the same font, or a new "TT_" + (i+1) subset.
					lcv = Sig.WidgetProps.CustomText.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						txt = Sig.WidgetProps.CustomText[i];
						if (txt.TrueTypeFont != null && !SBStrUtils.__Global.StringIsEmpty(txt.Text))
						{
							found = false;
							if (txt.TrueTypeFont == Sig.WidgetProps.TrueTypeFont)
							{
								txt.FontResourceName = "T1_0";
								txt.FFontSubset = Sig.WidgetProps.FFontSubset;
								found = true;
							}

							if (!found)
							{
								for (j = 0; j <= i - 1; j++)
								{
									if (Sig.WidgetProps.CustomText[j].TrueTypeFont == txt.TrueTypeFont)
									{
										txt.FontResourceName = Sig.WidgetProps.CustomText[j].FontResourceName;
										txt.FFontSubset = Sig.WidgetProps.CustomText[j].FFontSubset;
										found = true;
									}
								}
							}

							if (!found)
							{
								txt.FontResourceName = "TT_" + SBStrUtils.__Global.IntToStr(i + 1);
								fontSubsetObject = new SBOpenTypeFont.TElOTFSubset(txt.TrueTypeFont);
								fontSubsetObject.ResourceName = txt.FontResourceName;
								txt.FFontSubset = fontSubsetObject;
								fontSubsetList.Add(fontSubsetObject);
							}
						}
					}
				}

				// Helvetica is used as a fallback when no font or subset exists and there is
				// something to show: default text that is not hidden, or at least one custom text.
				// It gets no resource name here; it is named T1_0 when the font dictionary is
				// built.
				if (((Sig.WidgetProps.FFontList.Count == 0) && ((fontSubsetList != null) ? fontSubsetList.Count == 0 : true)) && (Sig.WidgetProps.HideDefaultText ? Sig.WidgetProps.CustomText.Count > 0 : true))
				{
					sfnt = new TElPDFSimpleFont();
					sfnt.BaseFont = "Helvetica";
					Sig.WidgetProps.AddFont(sfnt);
				}

				// AutoAdjustEncoding survives only when the first font is a simple font without
				// its own encoding object. It then forces the encoding pass through hasCustom; in
				// every other case it is switched off.
				if (((Sig.WidgetProps.AutoAdjustEncoding && Sig.WidgetProps.FFontList.Count > 0) && Sig.WidgetProps.FFontList[0] as TElPDFCustomFont is TElPDFSimpleFont) && !((Sig.WidgetProps.FFontList[0] as TElPDFCustomFont as TElPDFSimpleFont).EncodingObject != null))
				{
					hasCustom = true;
				}
				else
				{
					Sig.WidgetProps.AutoAdjustEncoding = false;
				}

				loc.EncodingCount = 0;
				// With a widget TrueType subset, caption text is appended to that subset so its
				// glyphs get embedded. Otherwise CollectEncodingDiffs records the characters in
				// loc.EncodingDiff and loc.EncodingCount. Custom texts are first run through
				// ProcessCaptionText and then go to their own subset or to the shared differences.
				if (hasCustom || (fontSubsetList != null && fontSubsetList.Count > 0))
				{
					if (Sig.WidgetProps.FFontSubset != null)
					{
						Sig.WidgetProps.FFontSubset.AppendText(loc.SignerCaption);
						Sig.WidgetProps.FFontSubset.AppendText(loc.AlgorithmCaption);
						Sig.WidgetProps.FFontSubset.AppendText(loc.Header);
						Sig.WidgetProps.FFontSubset.AppendText(loc.DateValue);
						Sig.WidgetProps.FFontSubset.AppendText(loc.AlgorithmInfo);
                        string[] signerLines = loc.SignerInfoLines;
						int signerLineCount;
                        if (loc.SignerInfoLines != null)
						{
							signerLineCount = (signerLines).Length;
						}
						else
						{
							signerLineCount = 0;
						}

						lcv = signerLineCount - 1;
						for (i = 0; i <= lcv; i++)
						{
							Sig.WidgetProps.FFontSubset.AppendText(loc.SignerInfoLines[i]);
						}
					}
					else
					{
                        CollectEncodingDiffs(ref loc, loc.SignerCaption, Sig.WidgetProps);
                        CollectEncodingDiffs(ref loc, loc.AlgorithmCaption, Sig.WidgetProps);
                        CollectEncodingDiffs(ref loc, loc.Header, Sig.WidgetProps);
                        CollectEncodingDiffs(ref loc, loc.DateValue, Sig.WidgetProps);
                        CollectEncodingDiffs(ref loc, loc.AlgorithmInfo, Sig.WidgetProps);
                        string[] signerLines = loc.SignerInfoLines;
						int signerLineCount;
                        if (loc.SignerInfoLines != null)
						{
							signerLineCount = (signerLines).Length;
						}
						else
						{
							signerLineCount = 0;
						}

						lcv = signerLineCount - 1;
						for (i = 0; i <= lcv; i++)
						{
                            CollectEncodingDiffs(ref loc, loc.SignerInfoLines[i], Sig.WidgetProps);
						}
					}

					lcv = Sig.WidgetProps.CustomText.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						txt = Sig.WidgetProps.CustomText[i];
						if (!SBStrUtils.__Global.StringIsEmpty(txt.Text))
						{
							if (txt.FFontSubset != null)
							{
								txt.FFontSubset.AppendText(ProcessCaptionText(ref loc, txt.Text, Sig.WidgetProps));
							}
							else
							{
                                CollectEncodingDiffs(ref loc, ProcessCaptionText(ref loc, txt.Text, Sig.WidgetProps), Sig.WidgetProps);
							}
						}
					}

					if (loc.EncodingCount > 0)
					{
						// One WinAnsiEncoding-based encoding is shared, with entry k of
						// EncodingDiff mapped to code 128 + k. The glyph name comes from the
						// lookup callback, then from GetGlyphNameByUCS, and finally from "uni"
						// plus four hex digits; for example, an unnamed 0x1234 becomes uni1234.
						defEnc = new TElPDFEncoding();
						Sig.WidgetProps.AddFontObject(defEnc);
						defEnc.BaseEncoding = "WinAnsiEncoding";
						lcv = loc.EncodingCount - 1;
						for (i = 0; i <= lcv; i++)
						{
							s = "";
							if (Sig.WidgetProps.FOnLookupGlyphName != null)
							{
								s = Sig.WidgetProps.FOnLookupGlyphName(loc.Document, (int)loc.EncodingDiff[i]);
							}

							string glyphName = s;
							int glyphNameLength = (glyphName == null) ? 0 : glyphName.Length;
							if (glyphNameLength == 0)
							{
								s = __Global.GetGlyphNameByUCS((int)loc.EncodingDiff[i]);
							}

							string ucsGlyphName = s;
							int ucsGlyphNameLength = (ucsGlyphName == null) ? 0 : ucsGlyphName.Length;
							if (ucsGlyphNameLength == 0)
							{
								s = "uni" + SBUtils.__Global.IntToHex((int)loc.EncodingDiff[i], 4);
							}

							defEnc[128 + i] = s;
						}

						// Only simple fonts without an encoding receive the shared encoding. Their
						// widths are refilled because codes from 128 upward now map to different
						// glyphs.
						lcv = Sig.WidgetProps.FFontList.Count - 1;
						for (i = 0; i <= lcv; i++)
						{
							if (Sig.WidgetProps.FFontList[i] as TElPDFCustomFont is TElPDFSimpleFont)
							{
								sfnt = Sig.WidgetProps.FFontList[i] as TElPDFSimpleFont;
								if (sfnt.EncodingObject == null)
								{
									sfnt.EncodingObject = defEnc;
									FillSimpleFontWidths(ref loc, Sig, sfnt);
								}
							}
						}
					}

					if (fontSubsetList != null)
					{
						lcv = fontSubsetList.Count - 1;
						for (i = 0; i <= lcv; i++)
						{
							fontSubsetObject = fontSubsetList[i] as TElOTFSubset;
							fontSubsetObject.PrepareGlyphs();
							// Each subset keeps only its collected glyphs and then adds its font
							// objects to the widget lists. The last argument combines the
							// signature entry count and the subset index; for example, 2 entries
							// and subset 1 give 2*26+1 = 53.
							fontSubsetObject.CreateTrueTypeFont(Sig.WidgetProps.FFontList, Sig.WidgetProps.FFontObjectList, loc.Document.FSignatureEntries.Count * 26 + i);
						}
					}
				}

				if (Sig.WidgetProps.FFontList.Count > 0)
				{
					// Font objects such as encodings are added to the document before the fonts
					// themselves, and only those still lacking an object number are added.
					lcv = Sig.WidgetProps.FFontObjectList.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						if ((Sig.WidgetProps.FFontObjectList[i] as TElPDFCustomFontObject).FObjNum == 0)
						{
							(Sig.WidgetProps.FFontObjectList[i] as TElPDFCustomFontObject).AddToDocument(loc.Document);
						}
					}

					e = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
					found = false;
					lcv = Sig.WidgetProps.FFontList.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						fnt = Sig.WidgetProps.FFontList[i] as TElPDFCustomFont;
						if (fnt.FObjNum == 0)
						{
							fnt.AddToDocument(loc.Document);
						}

						if (fnt is TElPDFCIDFont)
						{
							// The file version is raised to at least 130 when a CID font is
							// present and is never lowered.
							loc.Document.FPDFFile.Version = (int)SBUtils.__Global.Max((long)loc.Document.FPDFFile.Version, 130);
						}

						string fntFResourceName = fnt.FResourceName;
						int resourceNameLength = (fntFResourceName == null) ? 0 : fntFResourceName.Length;
                        // Only fonts that have a resource name enter the Font dictionary. If none
                        // has one, the first font is named T1_0, so the built-in templates' /T1_0
                        // operator always resolves.
                        if (resourceNameLength > 0)
                        {
                            SBPDFCore.__Global.AddReferenceToDictionary(e, fnt.ResourceName, loc.Document.CreateReference(fnt.FObjNum, fnt.FGenNum));
							found = true;
						}
					}

					if (!found)
					{
						fnt = Sig.WidgetProps.FFontList[0] as TElPDFCustomFont;
						fnt.FResourceName = "T1_0";
						SBPDFCore.__Global.AddReferenceToDictionary(e, fnt.ResourceName, loc.Document.CreateReference(fnt.FObjNum, fnt.FGenNum));
					}

					d.Add("Font", e);
				}

				// The content layer declares both PDF and Text procedure sets, since it draws
				// text.
				pa = new SBPDFCore.TElPDFArray(loc.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToArray(pa, "PDF");
				SBPDFCore.__Global.AddNameObjectToArray(pa, "Text");
				d.Add("ProcSet", pa);
				// An XObject dictionary is built when there are images or a custom background. The
				// background is referenced as SBBgImg and images under their own names. Images
				// without a name are still added to the document but are not referenced.
				if ((Sig.WidgetProps.FImageList.Count <= 0) ? Sig.WidgetProps.BackgroundStyle == TSBPDFWidgetBackgroundStyle.pbsCustom : true)
				{
					xo = new SBPDFCore.TElPDFDictionary(loc.Document.FPDFFile);
					if (Sig.WidgetProps.BackgroundStyle == TSBPDFWidgetBackgroundStyle.pbsCustom)
					{
						ind = Sig.WidgetProps.Background.AddToDocument(loc.Document);
						SBPDFCore.__Global.AddReferenceToDictionary(xo, "SBBgImg", loc.Document.CreateReference(ind.ObjNumber, ind.GenNumber));
					}

					lcv = Sig.WidgetProps.FImageList.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						img = Sig.WidgetProps.FImageList[i] as TElPDFImage;
						img.AddToDocument(loc.Document);
						string imgResourceName = img.ResourceName;
						int imageNameLength = (imgResourceName == null) ? 0 : imgResourceName.Length;
						if (imageNameLength > 0)
						{
							SBPDFCore.__Global.AddReferenceToDictionary(xo, img.ResourceName, loc.Document.CreateReference(img.FObjNum, img.FGenNum));
						}
					}

					d.Add("XObject", xo);
				}

				// Non-empty CustomAppearance bytes replace the generated content completely, while
				// the font and image resources built above stay in place.
				byte[] customAppearance = Sig.WidgetProps.CustomAppearance;
				int customAppearanceLength;
                if (Sig.WidgetProps.CustomAppearance != null)
				{
					customAppearanceLength = (customAppearance).Length;
				}
				else
				{
					customAppearanceLength = 0;
				}

				if (customAppearanceLength == 0)
				{
					// Both layouts receive the same six built-in text templates drawn with /T1_0,
					// plus a per-custom-text template whose {0} is the text's resource name. The
					// legacy variant translates by 1 1, while the scaled variant takes its offset
					// from the helper.
					if (Sig.WidgetProps.UseLegacyVisualStyle)
					{
						n3.Stream = SBUtils.__Global.BytesOfString(BuildFixedLayoutContent(ref loc, Sig, "q\r\n{0} 0 0 {1} 1 1 cm\r\n{2}Q\r\nq\r\n{3} 0 0 {4} 1 1 cm\r\n1 1 {5} {6} re\r\nW* n\r\nq\r\n1 0 0 1 1 1 cm\r\n0 0 {5} {6} re\r\nW n\r\n1 0 0 1 -1 -1 cm\r\n0 g\r\n1 i\r\n", "Q\r\nQ\r\n\r\n", "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {0} Tm\r\n{1}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {2} Tm\r\n{3}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {4} Tm\r\n{5}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {6} Tm\r\n0 -1.2 TD\r\n{7}ET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {8} Tm\r\n{9}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {10} Tm\r\n{11}Tj\r\nET\r\nQ\r\n", "q\r\nBT\r\n/{0} 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {1} Tm\r\n{2}Tj\r\nET\r\nQ\r\n"));
					}
					else
					{
						n3.Stream = SBUtils.__Global.BytesOfString(BuildScaledLayoutContent(ref loc, Sig, "q\r\n{0} 0 0 {1} {2} {3} cm\r\n{4}Q\r\nq\r\n1 0 0 1 0 0 cm\r\n0 0 {5} {6} re\r\nW* n\r\nq\r\n1 0 0 1 1 1 cm\r\n0 0 {5} {6} re\r\nW n\r\n1 0 0 1 -1 -1 cm\r\n0 g\r\n1 i\r\n", "Q\r\nQ\r\n\r\n", "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {0} Tm\r\n{1}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {2} Tm\r\n{3}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {4} Tm\r\n{5}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {6} Tm\r\n0 -1.2 TD\r\n{7}ET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {8} Tm\r\n{9}Tj\r\nET\r\nQ\r\n" + "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {10} Tm\r\n{11}Tj\r\nET\r\nQ\r\n", "q\r\nBT\r\n/{0} 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {1} Tm\r\n{2}Tj\r\nET\r\nQ\r\n"));
					}
				}
				else
				{
					n3.Stream = Sig.WidgetProps.CustomAppearance;
				}

				// Only the content layer is compressed; the wrapper and marker forms stay
				// uncompressed.
				if (Sig.WidgetProps.CompressWidgetData)
				{
					SBPDFCore.__Global.CompressStream(n3, false);
				}
			}
			finally
			{
				object TempObj;
				// The finally block runs even if building fails. References to the subsets are
				// cleared from WidgetProps and every custom text before the subsets are freed, so
				// nothing points to a freed subset.
				if (fontSubsetList != null)
				{
					Sig.WidgetProps.FFontSubset = null;
					lcv = Sig.WidgetProps.CustomText.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						txt = Sig.WidgetProps.CustomText[i];
						txt.FFontSubset = null;
					}

					lcv = fontSubsetList.Count - 1;
					for (i = 0; i <= lcv; i++)
					{
						fontSubsetObject = fontSubsetList[i] as TElOTFSubset;
						fontSubsetList[i] = null;
						TempObj = fontSubsetObject;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						fontSubsetObject = (TElOTFSubset)TempObj;
					}

					TempObj = fontSubsetList;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					fontSubsetList = (ArrayList)TempObj;
				}

				// Fonts are removed from the end until the starting count is reached, so fonts
				// present before the call keep their places. This includes fallback and subset
				// fonts added here.
				while (InitialFontCount < Sig.WidgetProps.FFontList.Count)
				{
					i = Sig.WidgetProps.FFontList.Count - 1;
					fnt = Sig.WidgetProps.FFontList[i] as TElPDFCustomFont;
					Sig.WidgetProps.FFontList.RemoveAt(i);
					TempObj = fnt;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					fnt = (TElPDFCustomFont)TempObj;
				}

				// Font objects added during this call, such as the shared encoding and subset
				// objects, are trimmed the same way.
				while (InitialFontObjectCount < Sig.WidgetProps.FFontObjectList.Count)
				{
					i = Sig.WidgetProps.FFontObjectList.Count - 1;
					fntObj = Sig.WidgetProps.FFontObjectList[i] as TElPDFCustomFontObject;
					Sig.WidgetProps.FFontObjectList.RemoveAt(i);
					TempObj = fntObj;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					fntObj = (TElPDFCustomFontObject)TempObj;
				}

				// The caption strings and signer lines held in loc are released once the
				// appearance is built.
				SBUtils.__Global.ReleaseString(ref loc.SignerCaption);
				SBUtils.__Global.ReleaseString(ref loc.AlgorithmCaption);
				SBUtils.__Global.ReleaseString(ref loc.Header);
				SBUtils.__Global.ReleaseArray(ref loc.SignerInfoLines);
				SBUtils.__Global.ReleaseString(ref loc.AlgorithmInfo);
				SBUtils.__Global.ReleaseString(ref loc.DateValue);
			}
		}
	}
}

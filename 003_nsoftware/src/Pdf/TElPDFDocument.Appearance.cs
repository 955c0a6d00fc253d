/*
 * Builds and patches the PDF objects needed when a signature field is added to a loaded document:
 * an empty form XObject, a fresh appearance dictionary, a unique field name, AcroForm default
 * resources, per-page annotation arrays and structure-tree entries. Most static helpers take an
 * AppearanceContext whose Document supplies the FPDFFile that owns every new object, plus
 * CreateIndirectObject and CreateReference for wiring them together. Existing indirect objects
 * edited in place are flagged through XrefAdd on their holder. The instance methods hash byte
 * ranges of FStream, make the two-part file identifier, and reload the file after a save. After
 * any reload, ReloadSignatureObjects rebinds the cached signature objects to the newly parsed
 * ones, and MatchesExtension and CreateExtensionDictionary read and write extension entries from
 * one VersionInfo.
 */
using System;
using SBBaseClasses;

#pragma warning disable 1591

namespace Pdf
{
	public partial class TElPDFDocument : TSBControlBase
	{
		/// <summary>
		/// Returns a new, contentless Form XObject stream whose matrix is the identity [1 0 0 1 0
		/// 0] and whose bounding box is fixed at 0 0 100 100 whatever the context holds; its only
		/// resource is a ProcSet array naming PDF.
		/// </summary>
		internal static SBPDFCore.TElPDFStream CreateAppearanceForm(ref AppearanceContext a)
		{
			SBPDFCore.TElPDFDictionary Resources;
			SBPDFCore.TElPDFArray Matrix, BBox, ProcSet;
			
			SBPDFCore.TElPDFStream Result = SBPDFCore.__Global.CreateStream(a.Document.FPDFFile);
			
			// Matrix, BBox, FormType and Resources are added directly to the stream dictionary, so
			// they are written inline rather than as separate indirect objects.
			SBPDFCore.__Global.AddNameObjectToDictionary(Result.Dict, "Subtype", "Form");
			Matrix = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
			SBPDFCore.__Global.AddRealObjectToArray(Matrix, 1);
			SBPDFCore.__Global.AddRealObjectToArray(Matrix, 0);
			SBPDFCore.__Global.AddRealObjectToArray(Matrix, 0);
			SBPDFCore.__Global.AddRealObjectToArray(Matrix, 1);
			SBPDFCore.__Global.AddRealObjectToArray(Matrix, 0);
			SBPDFCore.__Global.AddRealObjectToArray(Matrix, 0);
			
			Result.Dict.Add("Matrix", Matrix);
			SBPDFCore.__Global.AddNameObjectToDictionary(Result.Dict, "Type", "XObject");
			BBox = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
			SBPDFCore.__Global.AddRealObjectToArray(BBox, 0);
			SBPDFCore.__Global.AddRealObjectToArray(BBox, 0);
			SBPDFCore.__Global.AddRealObjectToArray(BBox, 100);
			SBPDFCore.__Global.AddRealObjectToArray(BBox, 100);
			Result.Dict.Add("BBox", BBox);
			SBPDFCore.__Global.AddIntObjectToDictionary(Result.Dict, "FormType", 1);
			
			Resources = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
			
			Result.Dict.Add("Resources", Resources);
			ProcSet = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
			SBPDFCore.__Global.AddNameObjectToArray(ProcSet, "PDF");
			Resources.Add("ProcSet", ProcSet);
			
			return Result;
		}

		/// <summary>
		/// Replaces the AP entry of V with a new empty dictionary, so every earlier appearance
		/// stream reachable through the old entry is dropped from V.
		/// </summary>
		internal static void ResetAnnotationAppearance(ref AppearanceContext a, SBPDFCore.TElPDFDictionary V)
		{
			SBPDFCore.TElPDFDictionary AP;
			
			AP = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
			
			// The old AP is removed before the new one is added, which leaves V with exactly the
			// freshly created entry.
			if (V.GetItemByName("AP") != null)
			{
				V.RemoveItemByName("AP");
			}
			
			V.Add("AP", AP);
		}

		/// <summary>
		/// Returns the first name in the sequence Signature1, Signature2, and so on that
		/// FUsedSignatureNames does not yet hold, and records it there so a later call cannot
		/// return it again; for example, with Signature1 and Signature2 taken, the result is
		/// Signature3.
		/// </summary>
		internal static String GenerateSignatureName(ref AppearanceContext a)
		{
			String Result = default(String);
			String SigFieldName = default(String);
				try
				{
					int I;
					
					I = 1;
					// The loop only stops once a free name is found; each pass builds one
					// candidate and checks it against the whole list.
					for (;;)
					{
						SigFieldName = "Signature" + SBStrUtils.__Global.IntToStr(I);
						if (a.Document.FUsedSignatureNames.IndexOf(SigFieldName) == -1)
						{
							Result = SigFieldName;
							a.Document.FUsedSignatureNames.Add(SigFieldName);
							break;
						}
						
						I++;
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref SigFieldName);
				}
			
			return Result;
		}

		/// <summary>
		/// Makes sure FormDict has a default appearance string and, when it has no DR entry, builds
		/// a default-resources dictionary and stores it in the context's AcroForm.
		/// </summary>
		internal static void AddFormDefaultResources(ref AppearanceContext a, SBPDFCore.TElPDFDictionary FormDict)
		{
			SBPDFCore.TElPDFDictionary DR, Font, Encoding;
			SBPDFCore.TElPDFArray Differences;
			int EncodingNumber = 0;
			int Font1Number = 0;
			int Font2Number = 0;
			int EncodingGen = 0;
			int Font1Gen = 0;
			int Font2Gen = 0;
			byte[] DA;
			DA = SBPDFCore.__Global.GetStringObjectFromDictionary(FormDict, "DA", false);
			
			// A missing or zero-length DA is replaced with a string selecting the Helv font at
			// size 0 and gray level 0; an existing non-empty DA is kept unchanged.
			if (DA == null || DA.Length == 0)
			{
				SBPDFCore.__Global.AddStringObjectToDictionary(FormDict, "DA", SBUtils.__Global.BytesOfString("/Helv 0 Tf 0 g "), SBPDFCore.TPDFStringEncoding.seBinary);
			}
			
			DR = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(FormDict, "DR", false);
			// Resources are built only when DR is absent, so an existing DR is never merged with
			// or extended by the entries below.
			if (DR == null)
			{
				// One indirect Encoding dictionary with an empty Differences array is created
				// first, because both the Helv font and the PDFDocEncoding entry of DR point to it
				// by reference.
				Encoding = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToDictionary(Encoding, "Type", "Encoding");
				Differences = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
				Encoding.Add("Differences", Differences);
				a.Document.CreateIndirectObject(Encoding, ref EncodingNumber, ref EncodingGen);
				Font = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "Subtype", "Type1");
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "Name", "Helv");
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "BaseFont", "Helvetica");
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "Type", "Font");
				Font.Add("Encoding", a.Document.CreateReference(EncodingNumber, EncodingGen));
				a.Document.CreateIndirectObject(Font, ref Font1Number, ref Font1Gen);
				// The ZaDb font gets no Encoding entry, unlike Helv above.
				Font = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "Subtype", "Type1");
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "Name", "ZaDb");
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "BaseFont", "ZapfDingbats");
				SBPDFCore.__Global.AddNameObjectToDictionary(Font, "Type", "Font");
				a.Document.CreateIndirectObject(Font, ref Font2Number, ref Font2Gen);
				
				// DR maps the resource names Helv and ZaDb to the two indirect font objects, and
				// PDFDocEncoding to the shared encoding object.
				DR = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				
				Font = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddReferenceToDictionary(Font, "Helv", a.Document.CreateReference(Font1Number, Font1Gen));
				SBPDFCore.__Global.AddReferenceToDictionary(Font, "ZaDb", a.Document.CreateReference(Font2Number, Font2Gen));
				
				DR.Add("Font", Font);
				
				Encoding = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddReferenceToDictionary(Encoding, "PDFDocEncoding", a.Document.CreateReference(EncodingNumber, EncodingGen));
				
				DR.Add("Encoding", Encoding);
				
				((SBPDFCore.TElPDFDictionary) a.AcroForm).Add("DR", DR);
			}
		}

		/// <summary>
		/// When page P refers to an indirect Annots array, gives every other page that refers to
		/// that same array object its own new indirect copy, so later changes to P's array no
		/// longer show on those pages.
		/// </summary>
		internal static void UpdatePageAnnotations(ref AppearanceContext a, SBPDFCore.TElPDFObject P)
		{
			SBPDFCore.TElPDFObject Annot, Annots1, NewAnnots;
			
			SBPDFCore.TElPDFArray Annots;
			
			int NewAnnotsNumber = 0;
			int NewAnnotsGen = 0;
			
			// Returns early when P is not indirect, when it has no Annots, when Annots is an
			// inline array rather than a reference, or when the reference does not lead to an
			// array.
			if (!(P is SBPDFCore.TElPDFIndirect))
			{
				return ;
			}
			
			Annots1 = ((SBPDFCore.TElPDFDictionary) ((SBPDFCore.TElPDFIndirect) P).Obj).GetItemByName("Annots");
			if (Annots1 == null)
			{
				return ;
			}
			
			if (!(Annots1 is SBPDFCore.TElPDFRef))
			{
				return ;
			}
			
			Annots1 = ((SBPDFCore.TElPDFRef) Annots1).Obj;
			if (Annots1 != null && ((SBPDFCore.TElPDFIndirect)Annots1).Obj is SBPDFCore.TElPDFArray)
			{
                Annots = (SBPDFCore.TElPDFArray)((SBPDFCore.TElPDFIndirect)Annots1).Obj;
			}
			else
			{
				return ;
			}
			
			
			int i, stop;
			SBPDFCore.TElPDFObject FAnnot, Parent;
			
			i = 0;
			// This loop shape visits indexes 0 to PageInfoCount minus 1 and runs no pass when the
			// count is zero; the same pattern is used for every loop in this file.
			stop = a.Document.PageInfoCount - 1;
			if (i <= stop)
			{
				stop++;
				do 
				{
					FAnnot = a.Document[i].FPageObj;
					Parent = FAnnot.Parent;
					// Pages are skipped when their holder is the context page itself or is not an
					// indirect object.
					if (Parent != a.Page && Parent is SBPDFCore.TElPDFIndirect)
					{
						Annot = ((SBPDFCore.TElPDFDictionary) ((SBPDFCore.TElPDFIndirect) Parent).Obj).GetItemByName("Annots");
						if (Annot != null)
						{
							if (Annot is SBPDFCore.TElPDFRef)
							{
								// Sharing is detected by object identity: the other page's Annots
								// reference must resolve to the very same indirect wrapper found
								// for P.
								if (((SBPDFCore.TElPDFRef) Annot).Obj == Annots1)
								{
									
									NewAnnots = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
									
									int sti, stop1;
									
									sti = 0;
									stop1 = (int) (Annots.Count - 1);
									if (sti <= stop1)
									{
										stop1++;
										do 
										{
											// Only reference entries are copied into the new
											// array, as fresh references with the same object and
											// generation numbers; any non-reference entries are
											// left out of the copy.
											if (Annots[sti] is SBPDFCore.TElPDFRef)
											{
												((SBPDFCore.TElPDFArray) NewAnnots).Add(a.Document.CreateReference(((SBPDFCore.TElPDFRef) Annots[sti]).ObjNumber, ((SBPDFCore.TElPDFRef) Annots[sti]).GenNumber));
											}
											
											sti++;
										} while (sti != stop1);
									}
									
									// The copy becomes its own indirect object, the other page's
									// Annots is pointed at it, and that page object is flagged
									// with XrefAdd because it was edited in place.
									a.Document.CreateIndirectObject(NewAnnots, ref NewAnnotsNumber, ref NewAnnotsGen);
									((SBPDFCore.TElPDFDictionary) ((SBPDFCore.TElPDFIndirect) Parent).Obj).SetItemByName("Annots", a.Document.CreateReference(NewAnnotsNumber, NewAnnotsGen));
									((SBPDFCore.TElPDFIndirect) Parent).XrefAdd();
								}
							}
						}
					}
					
					i++;
				} while (i != stop);
			}
		}

		/// <summary>
		/// Returns true when FieldObj occurs among the top-level entries of the array FieldsObj, or
		/// among the list produced by ExpandFields from those entries; any non-array FieldsObj
		/// gives false.
		/// </summary>
		internal static bool ContainsFieldObject(ref AppearanceContext a, SBPDFCore.TElPDFObject FieldsObj, SBPDFCore.TElPDFObject FieldObj)
		{
			bool Result = false;
			SBLists.ArrayList Fields;
			
			if (!(FieldsObj is SBPDFCore.TElPDFArray))
			{
				return Result;
			}
			
			// The temporary list is freed in the finally block, so it is released on both
			// early-return paths and on an exception.
			Fields = new SBLists.ArrayList();
			try
			{
				SBPDFCore.TElPDFArray TypedFieldsObj;
					TypedFieldsObj = ((SBPDFCore.TElPDFArray) FieldsObj);
					
					int i, stop;
					SBPDFCore.TElPDFObject Field;
					
					i = 0;
					stop = (int) (TypedFieldsObj.Count - 1);
					if (i <= stop)
					{
						stop++;
						do 
						{
							Field = TypedFieldsObj[i];
							
							// A reference entry is replaced by the object inside its indirect
							// wrapper (Obj.Obj); a reference whose target is missing becomes null
							// and can only match a null FieldObj.
							if (Field is SBPDFCore.TElPDFRef)
							{
								if (((SBPDFCore.TElPDFRef) Field).Obj != null)
								{
									Field = ((SBPDFCore.TElPDFRef) Field).Obj.Obj;
								}
								else
								{
									Field = null;
								}
							}
							
							if (Field == FieldObj)
							{
								Result = true;
								
								return Result;
							}
							
							// Only dictionary entries are kept for the second pass, after the
							// direct comparison has already failed for them.
							if (Field is SBPDFCore.TElPDFDictionary)
							{
								Fields.Add(Field);
							}
							
							i++;
						} while (i != stop);
					}
					
					// ExpandFields works on the collected dictionaries, and the search below
					// compares FieldObj against everything left in the list afterwards.
					a.Document.ExpandFields(Fields);
					
					stop = Fields.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do 
						{
							Field = Fields[i] as SBPDFCore.TElPDFObject;
							if (Field == FieldObj)
							{
								Result = true;
								
								return Result;
							}
							
							i++;
						} while (i != stop);
					}
			}
			finally
			{
				object FieldsToFree = Fields;
				SBUtils.__Global.FreeAndNil(ref FieldsToFree);
				Fields = (SBLists.ArrayList) FieldsToFree;
			}
			
			return Result;
		}

		/// <summary>
		/// Adds the signature widget to the document's tagged structure when Root has a
		/// StructTreeRoot dictionary: an object reference to the annotation, a Form structure
		/// element that holds it, a link from a parent element, and a ParentTree entry keyed by the
		/// widget's StructParent.
		/// </summary>
		internal static void LinkSignatureToStructTree(ref AppearanceContext a, SBPDFCore.TElPDFDictionary Root, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary SigWidget, SBPDFCore.TElPDFObject LastAnnot, TElPDFPageInfo PageInfo)
		{
			SBPDFCore.TElPDFDictionary StructTreeRoot, MCR, StructElem, Attribute, ParentTree, KidTree1;
			SBPDFCore.TElPDFArray Limits, Nums1, Kids1, KArray;
			SBPDFCore.TElPDFObject KidRef, ParentElem, KObj;
			int ParentTreeNextKey;
			int KidTreeNumber = 0;
			int KidTreeGen = 0;
			int ParentTreeNumber = 0;
			int ParentTreeGen = 0;
			
			Nums1 = default(SBPDFCore.TElPDFArray);
			
			SBPDFCore.TElPDFObject P;
			SBPDFCore.TElPDFDictionary ParentTreeDict;
				
			P = Root.GetItemByName("StructTreeRoot");
			P = SBPDFCore.__Global.UnwrapPDFObject(P);
			if (P is SBPDFCore.TElPDFDictionary)
			{
				StructTreeRoot = (SBPDFCore.TElPDFDictionary) P;
				
				// A missing or non-numeric ParentTreeNextKey counts as 0. The key read here is
				// given to the widget, and the stored value is raised by one; for example, 7 gives
				// the widget StructParent 7, leaves 8 in the root, and later adds key 7 to the
				// parent tree.
				ParentTreeNextKey = 0;
				P = StructTreeRoot.GetItemByName("ParentTreeNextKey");
				P = SBPDFCore.__Global.UnwrapPDFObject(P);
				if (P is SBPDFCore.TElPDFReal)
				{
					ParentTreeNextKey = (int) (((SBPDFCore.TElPDFReal) P).IntValue);
				}
				
				if (StructTreeRoot.GetItemByName("ParentTreeNextKey") != null)
				{
					StructTreeRoot.RemoveItemByName("ParentTreeNextKey");
				}
				
				SBPDFCore.__Global.AddIntObjectToDictionary(StructTreeRoot, "ParentTreeNextKey", ParentTreeNextKey + 1);
				
				if (SigWidget.GetItemByName("StructParent") != null)
				{
					SigWidget.RemoveItemByName("StructParent");
				}
				
				SBPDFCore.__Global.AddIntObjectToDictionary(SigWidget, "StructParent", ParentTreeNextKey);
				
				// The OBJR dictionary points at LastAnnot only when it is a reference; otherwise
				// the dictionary is created without an Obj entry.
				MCR = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToDictionary(MCR, "Type", "OBJR");
				if (LastAnnot is SBPDFCore.TElPDFRef)
				{
					SBPDFCore.__Global.AddReferenceToDictionary(MCR, "Obj", (SBPDFCore.TElPDFRef) LastAnnot);	
				}
    
				a.Document.CreateIndirectObject(MCR, ref KidTreeNumber, ref KidTreeGen);
				KidRef = a.Document.CreateReference(KidTreeNumber, KidTreeGen);
				
				// The structure element is titled with the signature name, carries a Layout
				// attribute with Block placement, and is made indirect further down so other
				// objects can refer to it.
				StructElem = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToDictionary(StructElem, "Type", "StructElem");
				SBPDFCore.__Global.AddNameObjectToDictionary(StructElem, "S", "Form");
				SBPDFCore.__Global.AddStringObjectToDictionary(StructElem, "T", SBPDFCore.__Global.EncodeTextString(Sig.SignatureName), SBPDFCore.TPDFStringEncoding.seBinary);
				Attribute = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
				SBPDFCore.__Global.AddNameObjectToDictionary(Attribute, "O", "Layout");
				SBPDFCore.__Global.AddNameObjectToDictionary(Attribute, "Placement", "Block");
				StructElem.Add("A", Attribute);
				// The page reference for both the element and the OBJR comes from the widget's P
				// entry first, then from the context page, then from the page holder in PageInfo;
				// when none of these applies, no Pg entry is written.
				P = SigWidget.GetItemByName("P");
				if (P is SBPDFCore.TElPDFRef)
				{
					SBPDFCore.__Global.AddReferenceToDictionary(StructElem, "Pg", a.Document.CreateReference(((SBPDFCore.TElPDFRef) P).ObjNumber, ((SBPDFCore.TElPDFRef) P).GenNumber));
					SBPDFCore.__Global.AddReferenceToDictionary(MCR, "Pg", a.Document.CreateReference(((SBPDFCore.TElPDFRef) P).ObjNumber, ((SBPDFCore.TElPDFRef) P).GenNumber));
				}
				else if (a.Page is SBPDFCore.TElPDFIndirect)
				{
					SBPDFCore.__Global.AddReferenceToDictionary(StructElem, "Pg", a.Document.CreateReference(((SBPDFCore.TElPDFIndirect) a.Page).ObjNumber, ((SBPDFCore.TElPDFIndirect) a.Page).GenNumber));
					SBPDFCore.__Global.AddReferenceToDictionary(MCR, "Pg", a.Document.CreateReference(((SBPDFCore.TElPDFIndirect) a.Page).ObjNumber, ((SBPDFCore.TElPDFIndirect) a.Page).GenNumber));
				}
				else if ((PageInfo != null && PageInfo.FPageObj != null) && PageInfo.FPageObj.Parent is SBPDFCore.TElPDFIndirect)
				{
					SBPDFCore.__Global.AddReferenceToDictionary(StructElem, "Pg", a.Document.CreateReference(((SBPDFCore.TElPDFIndirect) PageInfo.FPageObj.Parent).ObjNumber, ((SBPDFCore.TElPDFIndirect) PageInfo.FPageObj.Parent).GenNumber));
					SBPDFCore.__Global.AddReferenceToDictionary(MCR, "Pg", a.Document.CreateReference(((SBPDFCore.TElPDFIndirect) PageInfo.FPageObj.Parent).ObjNumber, ((SBPDFCore.TElPDFIndirect) PageInfo.FPageObj.Parent).GenNumber));
				}
    
				ParentElem = null;
				
				// The new element's parent is the first kid of the root's K array, or K itself
				// when it is a single reference or dictionary; with no usable K, ParentElem stays
				// null.
				P = StructTreeRoot.GetItemByName("K");
				if (P != null)
				{
					if (P is SBPDFCore.TElPDFArray)
					{
						if (((SBPDFCore.TElPDFArray) P).Count > 0)
						{
							ParentElem = ((SBPDFCore.TElPDFArray) P)[0];
						}
					}
					else if ((P is SBPDFCore.TElPDFRef) || (P is SBPDFCore.TElPDFDictionary))
					{
						ParentElem = P;
					}
				}
				
				// The P entry of the element can only hold a reference, so a parent that is an
				// inline dictionary falls back to the StructTreeRoot reference, and so does a null
				// parent.
				if (ParentElem is SBPDFCore.TElPDFRef)
				{
					SBPDFCore.__Global.AddReferenceToDictionary(StructElem, "P", (SBPDFCore.TElPDFRef) ParentElem);
				}
				else
				{
					P = Root.GetItemByName("StructTreeRoot");
					if (P is SBPDFCore.TElPDFRef)
					{
						SBPDFCore.__Global.AddReferenceToDictionary(StructElem, "P", (SBPDFCore.TElPDFRef) P);
					}
				}
				
				KArray = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
				KArray.Add(KidRef);
				StructElem.Add("K", KArray);
				// KidTreeNumber and KidRef are reused: from here on KidRef refers to the new
				// structure element rather than to the OBJR.
				a.Document.CreateIndirectObject(StructElem, ref KidTreeNumber, ref KidTreeGen);
				KidRef = a.Document.CreateReference(KidTreeNumber, KidTreeGen);
				
				if (ParentElem != null)
				{
					ParentTreeDict = null;
					
					P = SBPDFCore.__Global.UnwrapPDFObject(ParentElem);
					if (P is SBPDFCore.TElPDFDictionary)
					{
						ParentTreeDict = (SBPDFCore.TElPDFDictionary) P;
					}
					
					// The parent's K entry is extended in one of three ways: created as a one-item
					// array when missing, appended to when it is already an array, or turned into
					// a two-item array holding the old single kid followed by the new element.
					if (ParentTreeDict != null)
					{
						P = ParentTreeDict.GetItemByName("K");
						if (P == null)
						{
							Nums1 = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
							((SBPDFCore.TElPDFArray) Nums1).Add(KidRef);
							ParentTreeDict.Add("K", Nums1);
						}
						else
						{
							KObj = SBPDFCore.__Global.UnwrapPDFObject(P);
							if (KObj is SBPDFCore.TElPDFArray)
							{
								((SBPDFCore.TElPDFArray) KObj).Add(KidRef);
								if (KObj.Parent != null && KObj.Parent is SBPDFCore.TElPDFIndirect)
								{
									((SBPDFCore.TElPDFIndirect) KObj.Parent).XrefAdd();
								}
							}
							else
							{
								Nums1 = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
								((SBPDFCore.TElPDFArray) Nums1).Add(P);
								((SBPDFCore.TElPDFArray) Nums1).Add(KidRef);
								ParentTreeDict.RemoveItemByName("K");
								ParentTreeDict.Add("K", Nums1);
							}
						}
						
						if (ParentTreeDict.Parent != null && ParentTreeDict.Parent is SBPDFCore.TElPDFIndirect)
						{
							((SBPDFCore.TElPDFIndirect) ParentTreeDict.Parent).XrefAdd();
						}
					}
				}
				else
				{
					// With no parent element, the new element is attached to the root's own K
					// entry using the same three cases.
					P = StructTreeRoot.GetItemByName("K");
					if (P == null)
					{
						Nums1 = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
						((SBPDFCore.TElPDFArray) Nums1).Add(KidRef);
						StructTreeRoot.Add("K", Nums1);
					}
					else
					{
						KObj = SBPDFCore.__Global.UnwrapPDFObject(P);
						if (KObj is SBPDFCore.TElPDFArray)
						{
							((SBPDFCore.TElPDFArray) KObj).Add(KidRef);
							if (KObj.Parent != null && KObj.Parent is SBPDFCore.TElPDFIndirect)
							{
								((SBPDFCore.TElPDFIndirect) KObj.Parent).XrefAdd();
							}
						}
						else
						{
							Nums1 = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
							((SBPDFCore.TElPDFArray) Nums1).Add(P);
							((SBPDFCore.TElPDFArray) Nums1).Add(KidRef);
							StructTreeRoot.RemoveItemByName("K");
							StructTreeRoot.Add("K", Nums1);
						}
					}
				}
				
				const string ParentTreeStr = "ParentTree";
				
				P = StructTreeRoot.GetItemByName(ParentTreeStr);
				KObj = SBPDFCore.__Global.UnwrapPDFObject(P);
				
				// A missing or non-dictionary ParentTree is replaced with a new indirect one that
				// starts with an empty Nums array, so the Nums branch below always handles a tree
				// created here.
				if (KObj is SBPDFCore.TElPDFDictionary)
				{
					ParentTree = (SBPDFCore.TElPDFDictionary) KObj;
				}
				else
				{
					ParentTree = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
					a.Document.CreateIndirectObject(ParentTree, ref ParentTreeNumber, ref ParentTreeGen);
					StructTreeRoot.Add("ParentTree", a.Document.CreateReference(ParentTreeNumber, ParentTreeGen));
					
					ParentTree.Add("Nums", new SBPDFCore.TElPDFArray(a.Document.FPDFFile));
				}
				
				if (ParentTree != null)
				{
					P = ParentTree.GetItemByName("Nums");
					
					// A flat number tree gets the pair key, element reference appended to its Nums
					// array; for example, key 7 adds 7 and a reference to the new element.
					if (P != null)
					{
						P = SBPDFCore.__Global.UnwrapPDFObject(P);
						if (P is SBPDFCore.TElPDFArray)
						{
							Nums1 = (SBPDFCore.TElPDFArray) P;
							SBPDFCore.__Global.AddIntObjectToArray(Nums1, ParentTreeNextKey);
							Nums1.Add(KidRef);
							if (Nums1.Parent != null && Nums1.Parent is SBPDFCore.TElPDFIndirect)
							{
								((SBPDFCore.TElPDFIndirect) Nums1.Parent).XrefAdd();
							}
						}
					}
					else
					{
						// For a tree that has no Nums entry, a new indirect leaf whose Limits are
						// [key key] and whose Nums holds that single pair is added to the existing
						// Kids array, or to a new Kids array when there is none.
						P = ParentTree.GetItemByName("Kids");
						if (P != null)
						{
							P = SBPDFCore.__Global.UnwrapPDFObject(P);
							if (P is SBPDFCore.TElPDFArray)
							{
								Kids1 = (SBPDFCore.TElPDFArray) P;
							}
							else
							{
								Kids1 = null;
							}
						}
						else
						{
							Kids1 = null;
						}
						
						KidTree1 = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
						Limits = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
						
						SBPDFCore.__Global.AddIntObjectToArray(Limits, ParentTreeNextKey);
						SBPDFCore.__Global.AddIntObjectToArray(Limits, ParentTreeNextKey);
						KidTree1.Add("Limits", Limits);
						Nums1 = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
						SBPDFCore.__Global.AddIntObjectToArray(Nums1, ParentTreeNextKey);
						Nums1.Add(KidRef);
						KidTree1.Add("Nums", Nums1);
						a.Document.CreateIndirectObject(KidTree1, ref KidTreeNumber, ref KidTreeGen);
						if (Kids1 != null)
						{
							Kids1.Add(a.Document.CreateReference(KidTreeNumber, KidTreeGen));
							if (Kids1.Parent != null && Kids1.Parent is SBPDFCore.TElPDFIndirect)
							{
								((SBPDFCore.TElPDFIndirect) Kids1.Parent).XrefAdd();
							}
						}
						else
						{
							Kids1 = new SBPDFCore.TElPDFArray(a.Document.FPDFFile);
							Kids1.Add(a.Document.CreateReference(KidTreeNumber, KidTreeGen));
							ParentTree.Add("Kids", Kids1);
						}
					}
					
					if (ParentTree.Parent != null && ParentTree.Parent is SBPDFCore.TElPDFIndirect)
					{
						((SBPDFCore.TElPDFIndirect) ParentTree.Parent).XrefAdd();
					}
				}
				
				// The structure tree root's holder is flagged last, after all edits to the root
				// dictionary are complete.
				if (StructTreeRoot.Parent != null && StructTreeRoot.Parent is SBPDFCore.TElPDFIndirect)
				{
					((SBPDFCore.TElPDFIndirect) StructTreeRoot.Parent).XrefAdd();
				}
			}
		}

		/// <summary>
		/// Feeds Count bytes of FStream, starting at StartOffset, to Handler.HashBlock in chunks of
		/// at most 8192 bytes; for example, Count 20000 is hashed as 8192, 8192 and 3616.
		/// </summary>
		internal void HashStreamRange(TElPDFSecurityHandler Handler, int StartOffset, int Count)
		{
			int IntermediateCount;
			byte[] Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, 8192);
			try
			{
				FStream.Position = StartOffset;
				
				while (Count > 0)
				{
					IntermediateCount = SBStreams.__Global.StreamReadAvailable(FStream, Buffer, 0, (int) (SBUtils.__Global.Min(Count, (Buffer != null ? Buffer.Length : 0))));
					Handler.HashBlock(Buffer, 0, IntermediateCount);
					Count = (int) (Count - IntermediateCount);
					
					// A read that returns zero bytes ends the loop, so a range running past the
					// end of the stream hashes only the bytes that exist rather than looping
					// forever.
					if (IntermediateCount == 0)
					{
						break;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Appends two hex-encoded byte strings to Obj, both set to the same 16-byte MD5 digest of
		/// the current date and time, the stream size and the tick count.
		/// </summary>
		internal void AddFileIdentifier(SBPDFCore.TElPDFArray Obj)
		{
			SBPDFCore.TElPDFString Number, Date;
			SBTypes.TMessageDigest128 Digest;
			string TmpStr = default(string);
			byte[] Arr = null;
			
			Number = new SBPDFCore.TElPDFString(FPDFFile);
			Date = new SBPDFCore.TElPDFString(FPDFFile);
			try
			{
				TmpStr = SBDateUtils.__Global.DateTimeToString(SBDateUtils.__Global.DateTimeNow());
				TmpStr = TmpStr + SBStrUtils.__Global.IntToStr(SBStreams.__Global.StreamSize(FStream));
				// The tick count is formatted as eight hex digits, so two identifiers made within
				// the same second from streams of equal size still differ whenever the tick count
				// has changed.
				TmpStr = TmpStr + SBDateUtils.__Global.GetTickCount().ToString("X8");
				
				Digest = SBMD.__Global.HashMD5(SBUtils.__Global.BytesOfString(TmpStr));
				SBUtils.__Global.SetLength(ref Arr, 16);
				SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray128(Digest), 0, Arr, 0, 16);
				
				Number.Encoding = SBPDFCore.TPDFStringEncoding.seHexadecimal;
				Date.Encoding = SBPDFCore.TPDFStringEncoding.seHexadecimal;
				// Number and Date receive the same byte array, so the two parts of the identifier
				// are always equal when first created.
				Number.BinaryValue = Arr;
				Date.BinaryValue = Arr;
				Obj.Add(Number);
				Obj.Add(Date);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref TmpStr);
				SBUtils.__Global.ReleaseArray(ref Arr);
			}
		}

		/// <summary>
		/// Re-reads document information and then rebinds the cached annotation objects of empty
		/// signature fields and the cached objects of signature entries to the matching objects in
		/// the newly parsed file, looked up by object and generation number.
		/// </summary>
		internal void ReloadSignatureObjects()
		{
			TElPDFDocument ThisCtl = this;
			SBPDFCore.TElPDFObject ObjWC;
			
			// The used signature names are saved before ExtractFileInformation and written back
			// afterwards, so the list left after the call is exactly the saved one and names
			// handed out earlier stay reserved.
			string oldSigNames = FUsedSignatureNames.Text;
			try
			{
				ThisCtl.ExtractFileInformation();
				FUsedSignatureNames.Text = oldSigNames;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref oldSigNames);
			}
			
			SBPDFCore.TElPDFIndirect ObjAbs;
			
			int cki, stop;
			
			stop = FEmptySigFields.Count - 1;
			
			cki = 0;
			
			if (cki <= stop)
			{
				stop++;
				do 
				{
					if ((FEmptySigFields[cki] as TElPDFSignatureInfo).FAnnotObject != null)
					{
						ObjWC = (FEmptySigFields[cki] as TElPDFSignatureInfo).FAnnotObject;
						// Only objects held by an indirect wrapper can be looked up; inline
						// objects keep their old instances.
						if (ObjWC.Parent is SBPDFCore.TElPDFIndirect)
						{
							ObjAbs = ThisCtl.PDFFile.FindObj(((SBPDFCore.TElPDFIndirect) ObjWC.Parent).ObjNumber, ((SBPDFCore.TElPDFIndirect) ObjWC.Parent).GenNumber);
							// An indirect object that cannot be found after the reload, or that
							// has no body, aborts the whole operation with an exception, and any
							// entries not yet handled keep their old instances.
							if (ObjAbs == null || ObjAbs.Obj == null)
							{
								throw new EElPDFSignatureError(721179, "Failed to reload a signature");
							}
							
							(FEmptySigFields[cki] as TElPDFSignatureInfo).FAnnotObject = ObjAbs.Obj;
						}
					}
					
					cki++;
				} while (cki != stop);
			}
			
			stop = FSignatureEntries.Count - 1;
			
			cki = 0;
			
			if (cki <= stop)
			{
				stop++;
				do 
				{
					if ((FSignatureEntries[cki] as TElPDFSignature).FObject != null)
					{
						ObjWC = (FSignatureEntries[cki] as TElPDFSignature).FObject;
						if (ObjWC.Parent is SBPDFCore.TElPDFIndirect)
						{
							ObjAbs = ThisCtl.PDFFile.FindObj(((SBPDFCore.TElPDFIndirect) ObjWC.Parent).ObjNumber, ((SBPDFCore.TElPDFIndirect) ObjWC.Parent).GenNumber);
							if (ObjAbs == null || ObjAbs.Obj == null)
							{
								throw new EElPDFSignatureError(721179, "Failed to reload a signature");
							}
							
							(FSignatureEntries[cki] as TElPDFSignature).FObject = ObjAbs.Obj;
						}
					}
					
					cki++;
				} while (cki != stop);
			}
		}

		/// <summary>
		/// Rewinds FTempStream, saves the file unless SavePDFFile is false, then clears and reloads
		/// the parsed PDF and switches assembly to atAppendChanges before signature objects are
		/// rebound.
		/// </summary>
		internal void SaveAndReopen(bool SavePDFFile = true, bool SignEncrypted = false)
		{
			
			TElPDFDocument ThisCtl = this;
			FTempStream.Position = 0;
			
			if (SavePDFFile)
			{
				FPDFFile.Save();
			}
			
			FPDFFile.Clear(false);
			FPDFFile.Load();
			FPDFFile.AssembleType = SBPDFCore.TPDFAssembleType.atAppendChanges;
			// For an unencrypted file the cached signature objects are rebound at once; an
			// encrypted file is rebound here only when SignEncrypted is true, in the branch below.
			if (!(FPDFFile.Encrypted))
			{
				ThisCtl.ReloadSignatureObjects();
			}
			
			// For encrypted signing, security information is extracted, strings and streams are
			// decrypted through DecryptCallback, the count of document-root entries is stored in
			// FDecryptedObjectsCount, objects are rebound, and only then is EncryptCallback run
			// over the same content.
			if (SignEncrypted)
			{
				ThisCtl.ExtractSecurityInformation(false);
				FPDFFile.OnDecryptStream += new SBPDFCore.TSBPDFCallbackFunc(DecryptCallback);
				ThisCtl.EnumerateStringsAndStreams(new SBPDFCore.TSBPDFCallbackFunc(DecryptCallback), true, false, 0, false, null, true);
				FPDFFile.OnDecryptStream += new SBPDFCore.TSBPDFCallbackFunc(DecryptCallback);
				FDecryptedObjectsCount = (int) (ThisCtl.DocumentRoot.Count);
				
				ThisCtl.ReloadSignatureObjects();
				
				ThisCtl.EnumerateStringsAndStreams(new SBPDFCore.TSBPDFCallbackFunc(EncryptCallback), true, false, 0, false, null, false);
			}
		}

		/// <summary>
		/// Returns true only when BaseVersion, ExtensionLevel, the developer-extension flag and
		/// ExtensionRevision of ExtDict all equal the values in a; a missing name or level is read
		/// as an empty string or 0 before comparing.
		/// </summary>
		internal static bool MatchesExtension(ref VersionInfo a, SBPDFCore.TElPDFDictionary ExtDict)
		{
			bool Result = false;
			if (SBPDFCore.__Global.GetNameObjectFromDictionary(ExtDict, "BaseVersion", "", false) != a.BaseVersion)
			{
				return Result;
			}
			
			if (SBPDFCore.__Global.GetIntObjectFromDictionary(ExtDict, "ExtensionLevel", 0, false) != a.ExtensionLevel)
			{
				return Result;
			}
			
			
			// The flag matches when Type equals DeveloperExtensions exactly as
			// a.DeveloperExtension requires; a missing Type therefore matches only a false flag.
			if ((SBPDFCore.__Global.GetNameObjectFromDictionary(ExtDict, "Type", "", false)  == "DeveloperExtensions") != a.DeveloperExtension)
			{
				return Result;
			}
			
			if (SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(ExtDict, "ExtensionRevision", false)) != a.ExtensionRevision)
			{
				return Result;
			}
			
			Result = true;
			
			return Result;
		}

		/// <summary>
		/// Builds the dictionary MatchesExtension checks: Type appears only for developer
		/// extensions, BaseVersion and ExtensionLevel are always written, and ExtensionRevision and
		/// URL are added only when they are non-empty, as encoded text strings.
		/// </summary>
		internal static SBPDFCore.TElPDFDictionary CreateExtensionDictionary(ref VersionInfo a)
		{
			SBPDFCore.TElPDFDictionary Result = new SBPDFCore.TElPDFDictionary(a.Document.FPDFFile);
			if (a.DeveloperExtension)
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(Result, "Type", "DeveloperExtensions", false);
			}
			
			SBPDFCore.__Global.AddNameObjectToDictionary(Result, "BaseVersion", a.BaseVersion, false);
			
			
			SBPDFCore.__Global.AddIntObjectToDictionary(Result, "ExtensionLevel", a.ExtensionLevel, false);
			if (!SBStrUtils.__Global.StringIsEmpty(a.ExtensionRevision))
			{
				SBPDFCore.__Global.AddStringObjectToDictionary(Result, "ExtensionRevision", SBPDFCore.__Global.EncodeTextString(a.ExtensionRevision), SBPDFCore.TPDFStringEncoding.seBinary);
			}
			
			
			if (!SBStrUtils.__Global.StringIsEmpty(a.URL))
			{
				SBPDFCore.__Global.AddStringObjectToDictionary(Result, "URL", SBPDFCore.__Global.EncodeTextString(a.URL), SBPDFCore.TPDFStringEncoding.seBinary);
			}
			
			return Result;
		}
	}
}

#pragma warning restore 1591

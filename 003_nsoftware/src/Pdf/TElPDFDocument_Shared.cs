/*
 * Helpers of the PDF document class for two jobs: cleaning up the object tree after signatures are
 * removed, and building a new signature's dictionary and the text of its visible widget. The
 * cleanup helpers share a CleanupState: Processed keeps objects from being visited twice, Removed
 * collects references whose objects were freed, and Changed records that something was dropped.
 * RemoveSignatureFromField adds to Removed, and PurgeRemovedReferences reads it to strip matching
 * references from arrays. The signing helpers share an AppearanceContext: FillSignatureDictionary
 * writes the signature dictionary and its reference entries, while PrepareWidgetText,
 * CollectEncodingDiffs and EncodeWidgetString build caption lines, a table of non-ASCII codes and
 * the encoded caption strings.
 */
using System;

using SBUtils;
using SBConstants;
using SBPDFCore;
using SBStrUtils;
using SBDateUtils;
using SBOpenTypeFont;
using SBBaseClasses;
using SBLists;
using SBDictionary;
using SBBufferUtils;

namespace Pdf
{
	public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Walks an object tree depth-first and takes every object it meets out of
		/// OpaqueObjHashSet. Streams are walked through their dictionary, and dictionaries and
		/// arrays through their items. Other objects, such as names, numbers and strings, are only
		/// removed themselves. There is no visited set, so each branch is followed to its leaves.
		/// </summary>
		internal static void RemoveOpaqueObjects(ref TElPDFDocument.CopyOptions options, SBDictionary.TElHashSet OpaqueObjHashSet, SBPDFCore.TElPDFObject Obj)
		{
			OpaqueObjHashSet.Remove(Obj);
			SBPDFCore.TElPDFDictionary Dict;
			int i, stop;
			if (Obj is SBPDFCore.TElPDFStream)
			{
				Dict = (Obj as SBPDFCore.TElPDFStream).Dict;
				// Count is cast through uint and then widened, so an empty container gives stop =
				// -1 and the do-while body is skipped.
				stop = (int)((uint)Dict.Count - 1L);
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						TElPDFDocument.RemoveOpaqueObjects(ref options, OpaqueObjHashSet, Dict[i]);
						i++;
					}
					while (i != stop);
				}
			}
			else if (Obj is SBPDFCore.TElPDFDictionary)
			{
				Dict = Obj as SBPDFCore.TElPDFDictionary;
				stop = (int)((uint)Dict.Count - 1L);
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						TElPDFDocument.RemoveOpaqueObjects(ref options, OpaqueObjHashSet, Dict[i]);
						i++;
					}
					while (i != stop);
				}
			}
			else if (Obj is SBPDFCore.TElPDFArray)
			{
				stop = (int)((uint)(Obj as SBPDFCore.TElPDFArray).Count - 1L);
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						TElPDFDocument.RemoveOpaqueObjects(ref options, OpaqueObjHashSet, (Obj as SBPDFCore.TElPDFArray)[i]);
						i++;
					}
					while (i != stop);
				}
			}
		}

		/// <summary>
		/// Looks for a field, or any of its Kids, whose signature is on the document's
		/// FRemovedSignatures list, and detaches it from FieldArray. Returns true when this call
		/// removed a field entry that its caller still has to record.
		/// </summary>
		internal static bool RemoveSignatureFromField(ref TElPDFDocument.CleanupState state, SBPDFCore.TElPDFObject FieldRef, SBPDFCore.TElPDFArray FieldArray)
		{
			SBPDFCore.TElPDFObject V;
			SBPDFCore.TElPDFObject Field;
			SBPDFCore.TElPDFObject Obj;
			SBPDFCore.TElPDFObject Annot;
			TElPDFRemovedSignatureInfo RemSig;
			int i;
			int stop;
			short option;
			bool Result = false;
			Obj = SBPDFCore.__Global.UnwrapPDFObject(FieldRef);
			// Anything that is not a dictionary, or a dictionary already in Processed, is skipped.
			// This also stops loops in the Kids graph.
			if (Obj is SBPDFCore.TElPDFDictionary ? state.Processed.Contains(Obj) : true)
			{
				return Result;
			}
			state.Processed.Add(Obj);
			Field = (Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
			Field = SBPDFCore.__Global.UnwrapPDFObject(Field);
			if (Field is SBPDFCore.TElPDFArray)
			{
				stop = 0;
				// Kids are walked from the last index down, so removing a child from the Kids
				// array does not shift the entries not yet visited. For example, with 3 kids i
				// runs 2, 1, 0 and stops at -1.
				i = (int)((uint)(Field as SBPDFCore.TElPDFArray).Count - 1L);
				if (i >= stop)
				{
					stop--;
					do
					{
						// Once a child has reported a removal, Result stays true and the rest of
						// the kids are not visited in this pass.
						Result = !Result ? TElPDFDocument.RemoveSignatureFromField(ref state, (Field as SBPDFCore.TElPDFArray)[i], (Field as SBPDFCore.TElPDFArray)) : true;
						i--;
					}
					while (i != stop);
				}
				// A child changed the Kids array. The change is recorded by calling XrefAdd on the
				// nearest indirect object, first Kids itself and otherwise this field. Result is
				// then cleared so that callers do not act on it again.
				if (Result)
				{
					Field = (Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
					if (Field is SBPDFCore.TElPDFRef ? (Field as SBPDFCore.TElPDFRef).Obj != null : false)
					{
						(Field as SBPDFCore.TElPDFRef).Obj.XrefAdd();
						Result = false;
					}
					else if (FieldRef is SBPDFCore.TElPDFRef ? (FieldRef as SBPDFCore.TElPDFRef).Obj != null : false)
					{
						(FieldRef as SBPDFCore.TElPDFRef).Obj.XrefAdd();
						Result = false;
					}
				}
			}
			// The V value is compared with each pending removed signature. Only the first entry
			// that matches is handled, because of the break at the end of the loop.
			V = (Obj as SBPDFCore.TElPDFDictionary).GetItemByName(new string('V', 1));
			V = SBPDFCore.__Global.UnwrapPDFObject(V);
			stop = state.Document.FRemovedSignatures.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				if (V is SBPDFCore.TElPDFDictionary ? (state.Document.FRemovedSignatures[i] as TElPDFRemovedSignatureInfo).Signature != null : false)
				{
					Field = ((state.Document.FRemovedSignatures[i] as TElPDFRemovedSignatureInfo).Signature.FObject as SBPDFCore.TElPDFDictionary).GetItemByName("Contents");
					Annot = (V as SBPDFCore.TElPDFDictionary).GetItemByName("Contents");
					// A signature entry matches when its object is this V itself, or when both
					// carry Contents with equal bytes. On a match, the indirect object behind V is
					// freed.
					if ((object)(state.Document.FRemovedSignatures[i] as TElPDFRemovedSignatureInfo).Signature.FObject != (object)V ? 
						(Field != null ? !(Annot == null) : false) && SBBufferUtils.__Global.CompareMem(Field.Data, Annot.Data) : true)
					{
						V = (Obj as SBPDFCore.TElPDFDictionary).GetItemByName(new string('V', 1));
						if ((V is SBPDFCore.TElPDFRef ? (V as SBPDFCore.TElPDFRef).Obj != null : false))
						{
							(V as SBPDFCore.TElPDFRef).Obj.XrefFree();
						}
					}
					else
					{
						continue;
					}
				}
				else if ((state.Document.FRemovedSignatures[i] as TElPDFRemovedSignatureInfo).SignatureInfo != null ? !((object)(state.Document.FRemovedSignatures[i] as TElPDFRemovedSignatureInfo).SignatureInfo.FAnnotObject == (object)Obj) : true)
				{
					continue;
				}
				option = (state.Document.FRemovedSignatures[i] as TElPDFRemovedSignatureInfo).RemoveOption;
				// Options 0 and 1 both drop the appearance dictionary "AP". Its indirect object
				// and the normal appearance "N" are freed before the key is removed.
				if (option == 0 || option == 1)
				{
					Field = (Obj as SBPDFCore.TElPDFDictionary).GetItemByName("AP");
					if (Field != null)
					{
						if ((Field is SBPDFCore.TElPDFRef ? (Field as SBPDFCore.TElPDFRef).Obj != null : false))
						{
							(Field as SBPDFCore.TElPDFRef).Obj.XrefFree();
							Field = (Field as SBPDFCore.TElPDFRef).Obj.Obj;
						}
						if (Field is SBPDFCore.TElPDFDictionary)
						{
							Annot = (Field as SBPDFCore.TElPDFDictionary).GetItemByName(new string('N', 1));
							if ((Annot is SBPDFCore.TElPDFRef ? (Annot as SBPDFCore.TElPDFRef).Obj != null : false))
							{
								(Annot as SBPDFCore.TElPDFRef).Obj.XrefFree();
							}
						}
						(Obj as SBPDFCore.TElPDFDictionary).RemoveItemByName("AP");
					}
				}
				// Only option 0 also frees the field object itself. Its reference goes into
				// state.Removed so that PurgeRemovedReferences can later strip other references to
				// it.
				if (option == 0)
				{
					if ((FieldRef is SBPDFCore.TElPDFRef ? (FieldRef as SBPDFCore.TElPDFRef).Obj != null : false))
					{
						(FieldRef as SBPDFCore.TElPDFRef).Obj.XrefFree();
						state.Removed.Add(FieldRef);
					}
				}
				// For every matching option the field is taken out of its parent array. The
				// matched entry is then freed and removed from the list, so it cannot match again.
				FieldArray.Remove(FieldRef);
				RemSig = state.Document.FRemovedSignatures[i] as TElPDFRemovedSignatureInfo;
				object tmp = RemSig;
				SBUtils.__Global.FreeAndNil(ref tmp);
				RemSig = (TElPDFRemovedSignatureInfo)tmp;
				state.Document.FRemovedSignatures.RemoveAt(i);
				state.Changed = true;
				Result = true;
				break;
			}
			return Result;
		}

		/// <summary>
		/// Removes from arrays any reference whose object and generation numbers equal an entry in
		/// state.Removed, and walks into the other elements. Returns true when an array changed and
		/// no indirect wrapper has yet recorded the change.
		/// </summary>
		internal static bool PurgeRemovedReferences(ref TElPDFDocument.CleanupState state, SBPDFCore.TElPDFObject Ref)
		{
			SBPDFCore.TElPDFObject Obj;
			SBPDFCore.TElPDFObject CurRef;
			int i, k;
			bool skip;
			bool Result = false;
			Obj = SBPDFCore.__Global.UnwrapPDFObject(Ref);
			// A null object, or one already in Processed, yields false. This ends the recursion on
			// cycles and shared objects.
			if (Obj != null ? state.Processed.Contains(Obj) : true)
			{
				return Result;
			}
			state.Processed.Add(Obj);
			if (Obj is SBPDFCore.TElPDFArray)
			{
				int stop = 0;
				// Array elements are visited from the end backwards, so Remove calls do not shift
				// the indices still to be visited.
				i = (int)((uint)(Obj as SBPDFCore.TElPDFArray).Count - 1L);
				if (i >= stop)
				{
					stop--;
					do
					{
						CurRef = (Obj as SBPDFCore.TElPDFArray)[i];
						skip = false;
						if (CurRef is SBPDFCore.TElPDFRef)
						{
							int lastRemoved = state.Removed.Count - 1;
							k = 0;
							if (k <= lastRemoved)
							{
								lastRemoved++;
								do
								{
									// A reference is matched on both its object number and its
									// generation number. A different generation of the same object
									// number is kept.
									if ((CurRef as SBPDFCore.TElPDFRef).ObjNumber == (state.Removed[k] as SBPDFCore.TElPDFRef).ObjNumber ? (CurRef as SBPDFCore.TElPDFRef).GenNumber == (state.Removed[k] as SBPDFCore.TElPDFRef).GenNumber : false)
									{
										skip = true;
										break;
									}
									k++;
								}
								while (k != lastRemoved);
							}
						}
						if (skip)
						{
							if (Obj is SBPDFCore.TElPDFDictionary ? SBStrUtils.__Global.CompareStr(SBPDFCore.__Global.GetNameObjectFromDictionary(Obj as SBPDFCore.TElPDFDictionary, "Type", "", false), "OBJR") == 0 : false)
							{
								(Obj as SBPDFCore.TElPDFArray).Clear();
								if (Obj.Parent != null ? Obj.Parent is SBPDFCore.TElPDFArray : false)
								{
									(Obj.Parent as SBPDFCore.TElPDFArray).Remove(Obj);
								}
								else if (Ref is SBPDFCore.TElPDFRef)
								{
									state.Removed.Add(Ref);
								}
								Result = true;
								break;
							}
							else
							{
								(Obj as SBPDFCore.TElPDFArray).Remove(CurRef);
								Result = true;
							}
						}
						else
						{
							try
							{
								if (TElPDFDocument.PurgeRemovedReferences(ref state, CurRef))
								{
									Result = true;
								}
							}
							catch (System.Exception ex)
							{
								// An exception from a nested element is passed to the shared
								// handler. It is rethrown only when the handler returns true;
								// otherwise the rest of the array is still processed.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, state.Document.InternalObjectID))
								{
									throw;
								}
							}
						}
						i--;
					}
					while (i != stop);
				}
			}
			else if (Obj is SBPDFCore.TElPDFStream)
			{
				// Only arrays are scanned for references. A stream forwards its dictionary to this
				// method.
				Result = TElPDFDocument.PurgeRemovedReferences(ref state, (Obj as SBPDFCore.TElPDFStream).Dict);
			}
			// When the changed array was reached through an indirect reference, XrefAdd is called
			// on that object and false is returned, so the change is recorded once, at the
			// innermost indirect object.
			if (Result ? Ref is SBPDFCore.TElPDFRef : false)
			{
				(Ref as SBPDFCore.TElPDFRef).Obj.XrefAdd();
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Builds the annotation flag word from the widget's boolean properties, with one bit per
		/// property as defined by the PDF annotation flags. For example, Print plus Locked gives 4
		/// | 128 = 132. With no property set the result is 0.
		/// </summary>
		internal static uint GetWidgetFlags(ref TElPDFDocument.AppearanceContext context, TElPDFSignatureWidgetProps P)
		{
			uint Result = 0;
			if (P.Print)
			{
				Result |= (uint)(4U);
			}
			if (P.NoZoom)
			{
				Result |= (uint)(8U);
			}
			if (P.NoRotate)
			{
				Result |= (uint)(16U);
			}
			if (P.NoView)
			{
				Result |= (uint)(32U);
			}
			if (P.ReadOnly)
			{
				Result |= (uint)(64U);
			}
			if (P.Locked)
			{
				Result |= (uint)(128U);
			}
			if (P.LockedContents)
			{
				Result |= (uint)(512U);
			}
			if (P.ToggleNoView)
			{
				Result |= (uint)(256U);
			}
			return Result;
		}

		/// <summary>
		/// Maps AllowedChanges to a permission level of 1, 2 or 3, and bit 2 takes priority over
		/// bit 1. For example, AllowedChanges = 3 gives 3, 1 gives 2, and 0 gives 1.
		/// </summary>
		internal static int GetDocMDPPermission(ref TElPDFDocument.AppearanceContext context, short AllowedChanges)
		{
			int Result;
			if ((2 & AllowedChanges) == 2)
			{
				Result = 3;
			}
			else if ((1 & AllowedChanges) == 1)
			{
				Result = 2;
			}
			else
			{
				Result = 1;
			}
			return Result;
		}

		/// <summary>
		/// Passes Alg through unchanged unless it is the value 253. In that case documents whose
		/// DocumentVersion is 160 or more get 254, and older ones get 1.
		/// </summary>
		internal static short ResolveDigestMethod(ref TElPDFDocument.AppearanceContext context, short Alg)
		{
			short Result;

			if (Alg != 253)
			{
				Result = Alg;
			}
			else if (context.Document.DocumentVersion >= 160)
			{
				Result = (short)(254);
			}
			else
			{
				Result = (short)(1);
			}
			// For the results 7 to 10, on a document whose DocumentVersion is at most 200, a
			// vendor extension entry is added to the document. Every caller of this method can
			// therefore change the document's extensions.
			if ((Result == 7 || Result == 8 || Result == 9 || Result == 10) ? context.Document.DocumentVersion <= 200 : false)
			{
				context.Document.AddVendorExtension("ISO_", true, "2.0", (int)(32001), ":2022", "https://www.iso.org/standard/45874.html", false);
			}
			return Result;
		}

		/// <summary>
		/// Builds the "Reference" array of a certification signature. Each entry is created through
		/// Sig.AddEntry, so it is also kept on the signature, and is written out with CreateDict.
		/// </summary>
		internal static void AddCertificationReferences(ref TElPDFDocument.AppearanceContext context, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary V)
		{
			SBPDFCore.TElPDFArray Refs = new SBPDFCore.TElPDFArray(context.Document.FPDFFile);
			TElPDFSigRefEntry ref_;
			// Without an explicit element, two entries are written. The first, transform 1,
			// carries the permission from AllowedChanges. The second, transform 3, lists the
			// locked fields.
			if (!Sig.FExplicitElementSignature)
			{
				ref_ = Sig.AddEntry();
				ref_.FTransformMethod = 1;
				ref_.FDigestMethod = TElPDFDocument.ResolveDigestMethod(ref context, Sig.FMDPHashAlgorithm);
				ref_.FP = TElPDFDocument.GetDocMDPPermission(ref context, Sig.AllowedChanges);
				Refs.Add(ref_.CreateDict(context.Document));
				ref_ = Sig.AddEntry();
				ref_.FTransformMethod = 3;
				ref_.FDigestMethod = TElPDFDocument.ResolveDigestMethod(ref context, Sig.FMDPHashAlgorithm);
				// LockAction 255 is treated as unset. The entry then uses action 2 with the
				// signature's own field name as its only field.
				if (Sig.LockAction == 255)
				{
					ref_.FAction = 2;
					ref_.FFields.Add(Sig.FSignatureName);
				}
				else
				{
					ref_.FAction = Sig.LockAction;
					ref_.FFields.Text = Sig.LockFields.Text;
				}
				Refs.Add(ref_.CreateDict(context.Document));
			}
			else
			{
				// With an explicit element, only one entry is written: transform 3 with action 1,
				// carrying FExplicitElement as its data.
				ref_ = Sig.AddEntry();
				ref_.FTransformMethod = 3;
				ref_.FDigestMethod = TElPDFDocument.ResolveDigestMethod(ref context, Sig.FMDPHashAlgorithm);
				ref_.FAction = 1;
				ref_.FData = Sig.FExplicitElement;
				Refs.Add(ref_.CreateDict(context.Document));
			}
			V.Add("Reference", Refs);
		}

		/// <summary>
		/// For an approval signature, adds a "Reference" array with a single field-lock entry, but
		/// only when LockAction is not 255. Its permission comes from LockAllowedChanges rather
		/// than AllowedChanges.
		/// </summary>
		internal static void AddFieldLockReference(ref TElPDFDocument.AppearanceContext context, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary V)
		{
			if (Sig.LockAction != 255)
			{
				SBPDFCore.TElPDFArray Refs = new SBPDFCore.TElPDFArray(context.Document.FPDFFile);
				TElPDFSigRefEntry ref_ = Sig.AddEntry();
				ref_.FTransformMethod = 3;
				ref_.FDigestMethod = TElPDFDocument.ResolveDigestMethod(ref context, Sig.FMDPHashAlgorithm);
				ref_.FData = Sig.FExplicitElement;
				ref_.FAction = Sig.LockAction;
				ref_.FFields.Text = Sig.LockFields.Text;
				ref_.FP = TElPDFDocument.GetDocMDPPermission(ref context, Sig.LockAllowedChanges);
				Refs.Add(ref_.CreateDict(context.Document));
				V.Add("Reference", Refs);
			}
		}

		/// <summary>
		/// Fills the signature dictionary V for a signature that has not been computed yet. Fixed
		/// entries are written, and the placeholders for Contents and ByteRange are kept on Sig so
		/// their values can be filled in later.
		/// </summary>
		internal static void FillSignatureDictionary(ref TElPDFDocument.AppearanceContext context, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary V)
		{
			SBPDFCore.TElPDFString Contents;
			int i, k;
			SBPDFCore.TPDFStringEncoding StrEncoding;
			string s = null;
			byte[] Blank = null;
			try
			{
				if (SBDateUtils.__Global.IsEmptyDateTime(Sig.SigningTime))
				{
					// A missing signing time is set to the current UTC time here, so the "M" entry
					// below, and any later reader of Sig.SigningTime, get the same value.
					Sig.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
				}
				Sig.Handler.SaveCustomSignatureProps(V);
				Sig.Handler.SaveBaseSignatureProps(V);
				if (V.GetItemByName("Type") == null)
				{
					SBPDFCore.__Global.AddNameObjectToDictionary(V, "Type", "Sig");
				}
				// The Contents placeholder is a zero-filled buffer of the handler's estimated size
				// plus FExtraSpace bytes, written in hexadecimal.
				i = Sig.Handler.GetEstimatedSignatureSize(context.Document.FAsyncMode);
				i += Sig.FExtraSpace;
				SBUtils.__Global.SetLength(ref Blank, i);
				SBBufferUtils.__Global.FillChar(Blank, i, (byte)(0), 0);
				Contents = SBPDFCore.__Global.AddStringObjectToDictionary(V, "Contents", Blank, SBPDFCore.TPDFStringEncoding.seHexadecimal);
				Sig.FContentsObj = Contents;
				// ByteRange starts as four zeros. Each number is followed by ten spaces, leaving
				// room for wider values, and the array is followed by CRLF.
				Sig.FByteRangeObj = SBPDFCore.__Global.AddRectangleObjectToDictionary(V, "ByteRange", 0, 0, 0, 0);
				Sig.FByteRangeObj.Before = SBUtils.__Global.EmptyArray();
				Sig.FByteRangeObj.After = (byte[])(SBConstants.__Global.CRLFByteArray);
				i = (int)((uint)Sig.FByteRangeObj.Count - 1L);
				k = 0;
				if (k <= i)
				{
					i++;
					do
					{
						Sig.FByteRangeObj[k].After = SBUtils.__Global.BytesOfString("          ");
						k++;
					}
					while (k != i);
				}
				if (Sig.FUseHexEncoding)
				{
					StrEncoding = SBPDFCore.TPDFStringEncoding.seHexadecimal;
				}
				else
				{
					StrEncoding = SBPDFCore.TPDFStringEncoding.seBinary;
				}
				// The Name entry falls back to "Not specified" unless bit 1 of Options is set. In
				// that case s is empty and no Name is written.
				if (!string.IsNullOrEmpty(Sig.AuthorName))
				{
					s = Sig.AuthorName;
				}
				else if ((1 & Sig.Options) == 1)
				{
					s = SBStrUtils.__Global.EmptyString;
				}
				else
				{
					s = "Not specified";
				}
				if (!string.IsNullOrEmpty(s))
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(V, "Name", SBPDFCore.__Global.EncodeTextString(s), StrEncoding);
				}
				SBPDFCore.__Global.AddStringObjectToDictionary(V, new string('M', 1), SBUtils.__Global.BytesOfString(SBPDFCore.__Global.EncodePDFDate(Sig.SigningTime, (2 & context.Document.FAssemblyOptions) == 2)), SBPDFCore.TPDFStringEncoding.seBinary);
				if (!string.IsNullOrEmpty(Sig.Location))
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(V, "Location", SBPDFCore.__Global.EncodeTextString(Sig.Location), StrEncoding);
				}
				// Whenever this check is nonzero, any Reason set by the caller is replaced by a
				// fixed notice that includes the number of remaining days.
				if (1u - SBUtils.__Global.GetTimeLen() != 0u)
				{
					Sig.Reason = "This signature was generated with a TIME-LIMITED version of SecureBlackbox that will expire in " + SBUtils.__Global.GetRemainingDays() + " days.";
				}
				if (!string.IsNullOrEmpty(Sig.Reason))
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(V, "Reason", SBPDFCore.__Global.EncodeTextString(Sig.Reason), StrEncoding);
				}
				if (!string.IsNullOrEmpty(Sig.ContactInfo))
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(V, "ContactInfo", SBPDFCore.__Global.EncodeTextString(Sig.ContactInfo), StrEncoding);
				}
				// SignatureType 2 adds the certification references and 1 adds the field-lock
				// reference. Any other type gets no Reference entry.
				if (Sig.SignatureType == 2)
				{
					TElPDFDocument.AddCertificationReferences(ref context, Sig, V);
				}
				else if (Sig.SignatureType == 1)
				{
					TElPDFDocument.AddFieldLockReference(ref context, Sig, V);
				}
				if (!Sig.BuildProperties.IsEmpty())
				{
					V.Add("Prop_Build", Sig.BuildProperties.CreateDict(context.Document));
				}
				if (Sig.CustomData != null && Sig.CustomData.Length > 0)
				{
					// Custom data is stored under the key named by the document's
					// FSignatureCustomDataName, in the encoding chosen by the signature.
					SBPDFCore.__Global.AddStringObjectToDictionary(V, context.Document.FSignatureCustomDataName, Sig.CustomData, Sig.CustomDataEncoding);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Blank);
				SBUtils.__Global.ReleaseString(ref s);
			}
		}

		/// <summary>
		/// Formats D as a zero-padded "yyyy.MM.dd HH:mm:ss" string. For example, year 5 becomes
		/// "0005", and hour 9 with minute 7 becomes "09:07". No time zone conversion is done.
		/// </summary>
		internal static string FormatPdfDate(ref TElPDFDocument.AppearanceContext context, System.DateTime D)
		{
			string Result = SBStrUtils.__Global.EmptyString;
			string Buf = default(string);
			try
			{
				ushort Year, Month, Day, Hour, Minute, Second;
				Year = (ushort)(D.Year);
				Month = (ushort)(D.Month);
				Day = (ushort)(D.Day);
				Hour = (ushort)(D.Hour);
				Minute = (ushort)(D.Minute);
				Second = (ushort)(D.Second);
				Buf = SBStrUtils.__Global.IntToStr(Year);
				while (Buf.Length < 4)
				{
					Buf = '0' + Buf;
				}
				Result = Buf + '.';
				Buf = SBStrUtils.__Global.IntToStr(Month);
				while (Buf.Length < 2)
				{
					Buf = '0' + Buf;
				}
				Result = Result + Buf + '.';
				Buf = SBStrUtils.__Global.IntToStr(Day);
				while (Buf.Length < 2)
				{
					Buf = '0' + Buf;
				}
				Result = Result + Buf + ' ';
				Buf = SBStrUtils.__Global.IntToStr(Hour);
				while (Buf.Length < 2)
				{
					Buf = '0' + Buf;
				}
				Result = Result + Buf + ':';
				Buf = SBStrUtils.__Global.IntToStr(Minute);
				while (Buf.Length < 2)
				{
					Buf = '0' + Buf;
				}
				Result = Result + Buf + ':';
				Buf = SBStrUtils.__Global.IntToStr(Second);
				while (Buf.Length < 2)
				{
					Buf = '0' + Buf;
				}
				Result = Result + Buf;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Buf);
			}
			return Result;
		}

		/// <summary>
		/// Reverses the text only when AutoReverseRTLText is on and the text is detected as
		/// right-to-left. Arabic reshaping, when enabled, is applied whether or not that reversal
		/// happened.
		/// </summary>
		internal static string ProcessCaptionText(ref TElPDFDocument.AppearanceContext context, string Str, TElPDFSignatureWidgetProps Props)
		{
			string Result = Str;
			if (Props.AutoReverseRTLText ? SBStrUtils.__Global.IsRTLText(Str) : false)
			{
				Result = SBStrUtils.__Global.ReverseRTLText(Result);
			}
			if (Props.AutoReshapeArabicSymbols)
			{
				Result = SBStrUtils.__Global.ReshapeArabicSymbols(Result, Props.UseArabicLigature);
			}
			return Result;
		}

		/// <summary>
		/// Fills the context with the processed captions, the header, up to four signer-info lines,
		/// the algorithm text and the date text that the widget appearance uses.
		/// </summary>
		internal static void PrepareWidgetText(ref TElPDFDocument.AppearanceContext context, TElPDFSignature Sig)
		{
			int i, pos;
			System.DateTime dt;
			string signer, info, algorithm, signerInfo, s, tmp;
			context.SignerCaption = TElPDFDocument.ProcessCaptionText(ref context, Sig.WidgetProps.SignerCaption, Sig.WidgetProps);
			context.AlgorithmCaption = TElPDFDocument.ProcessCaptionText(ref context, Sig.WidgetProps.AlgorithmCaption, Sig.WidgetProps);
			context.Header = Sig.WidgetProps.Header;
			signerInfo = Sig.WidgetProps.SignerInfo;
			context.AlgorithmInfo = Sig.WidgetProps.AlgorithmInfo;
			// Evaluates to true when any of Header, SignerInfo or AlgorithmInfo is "#auto". The
			// handler is then asked once, and only the "#auto" fields are replaced.
			if (!(!SBStrUtils.__Global.StringEquals("#auto", context.Header) ? SBStrUtils.__Global.StringEquals("#auto", signerInfo) : true) ? SBStrUtils.__Global.StringEquals("#auto", context.AlgorithmInfo) : true)
			{
				signer = "";
				info = "";
				algorithm = "";
				// A missing handler, or a failed GetSignatureInfo call, gives the fixed fallback
				// texts instead.
				if (Sig.Handler != null ? !Sig.Handler.GetSignatureInfo(ref signer, ref info, ref algorithm) : true)
				{
					signer = "UNKNOWN SIGNER";
					info = "Not available";
					algorithm = "Unknown";
				}
				if (SBStrUtils.__Global.StringEquals("#auto", context.Header))
				{
					context.Header = signer;
				}
				if (SBStrUtils.__Global.StringEquals("#auto", signerInfo))
				{
					signerInfo = info;
				}
				if (SBStrUtils.__Global.StringEquals("#auto", context.AlgorithmInfo))
				{
					context.AlgorithmInfo = algorithm;
				}
			}
			// The line array gets four slots, and is cut to the number of lines filled after the
			// loop.
			SBUtils.__Global.SetLength(ref context.SignerInfoLines, 4);
			i = 0;
			// Splits signerInfo at CRLF. For example, "a\r\nb" gives ["a", "b"]. Lines after the
			// fourth are dropped, and a trailing CRLF adds no empty line.
			while (!string.IsNullOrEmpty(signerInfo))
			{
				pos = SBStrUtils.__Global.StringIndexOf(signerInfo, "\r\n");
				if (pos >= 0)
				{
					tmp = SBStrUtils.__Global.StringSubstring(signerInfo, 0, pos - 0);
					signerInfo = SBStrUtils.__Global.StringSubstring(signerInfo, pos + 2, signerInfo.Length - pos - 0);
				}
				else
				{
					tmp = signerInfo;
					signerInfo = SBStrUtils.__Global.EmptyString;
				}
				context.SignerInfoLines[i] = TElPDFDocument.ProcessCaptionText(ref context, tmp, Sig.WidgetProps);
				i++;
				if (i >= 4 || string.IsNullOrEmpty(signerInfo))
				{
					break;
				}
			}
			SBUtils.__Global.SetLength(ref context.SignerInfoLines, i);
			context.Header = TElPDFDocument.ProcessCaptionText(ref context, context.Header, Sig.WidgetProps);
			context.AlgorithmInfo = TElPDFDocument.ProcessCaptionText(ref context, context.AlgorithmInfo, Sig.WidgetProps);
			if (Sig.WidgetProps.ShowTimestamp)
			{
				if (!SBDateUtils.__Global.IsEmptyDateTime(Sig.WidgetProps.SigningTime))
				{
					dt = Sig.WidgetProps.SigningTime;
				}
				else if (!SBDateUtils.__Global.IsEmptyDateTime(Sig.SigningTime))
				{
					dt = Sig.SigningTime;
				}
				else
				{
					dt = SBDateUtils.__Global.DateTimeUtcNow();
				}
				// A DateCaptionFormat of "L" converts to local time and uses the default format.
				// "L:fmt" converts to local time and formats with fmt. An empty format uses
				// FormatPdfDate, and any other value is used as a .NET DateTime format string.
				s = Sig.WidgetProps.DateCaptionFormat;
				if (SBStrUtils.__Global.StringEquals(s, new string('L', 1), true))
				{
					dt = SBDateUtils.__Global.UTCTimeToLocalTime(dt);
					s = "";
				}
				else if (SBStrUtils.__Global.StringStartsWith(s, "L:", true))
				{
					dt = SBDateUtils.__Global.UTCTimeToLocalTime(dt);
					s = SBStrUtils.__Global.StringSubstring(s, 2);
				}
				if (string.IsNullOrEmpty(s))
				{
					context.DateValue = TElPDFDocument.FormatPdfDate(ref context, dt);
				}
				else
				{
					context.DateValue = dt.ToString(s);
				}
				context.DateValue = TElPDFDocument.ProcessCaptionText(ref context, context.DateValue, Sig.WidgetProps);
			}
			else
			{
				context.DateValue = SBStrUtils.__Global.EmptyString;
			}
		}

		/// <summary>
		/// Adds each distinct code point of Str at or above 128 to context.EncodingDiff, keeping
		/// the order in which codes first appear. Codes below 128, and 0xFFFF, only lower
		/// context.FirstChar.
		/// </summary>
		internal static void CollectEncodingDiffs(ref TElPDFDocument.AppearanceContext context, string Str, TElPDFSignatureWidgetProps Props)
		{
			string buf = default(string);
			try
			{
				uint code;
				int last, Pos, i;
				bool found;
				buf = Str;
				Pos = 0;
				// UTF16ToUCS moves Pos past each code point it reads. Collecting stops as soon as
				// the EncodingDiff array is full, and the rest of the string is then ignored.
				while (Pos <= (buf != null ? buf.Length : 0) - 1 && context.EncodingCount < (context.EncodingDiff != null ? context.EncodingDiff.Length : 0))
				{
					code = SBStrUtils.__Global.UTF16ToUCS(buf, ref Pos);
					if (code < 128 || code == 0xFFFF)
					{
						if (context.FirstChar > (int)(code))
						{
							context.FirstChar = (int)(code);
						}
					}
					else
					{
						found = false;
						last = context.EncodingCount - 1;
						i = 0;
						if (i <= last)
						{
							last++;
							do
							{
								if (context.EncodingDiff[i] == code)
								{
									found = true;
									break;
								}
								i++;
							}
							while (i != last);
						}
						// A repeated character is stored only once. For example, "éé" adds one
						// entry and raises EncodingCount by 1.
						if (!found)
						{
							context.EncodingDiff[context.EncodingCount] = code;
							context.EncodingCount = context.EncodingCount + 1;
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref buf);
			}
		}

		/// <summary>
		/// Turns Str into a PDF string operand for the widget's font. A font subset, taken from
		/// TextData if given and otherwise from Props, takes priority over every other mode.
		/// </summary>
		internal static string EncodeWidgetString(ref TElPDFDocument.AppearanceContext context, string Str, TElPDFSignatureWidgetProps Props, TElPDFSignatureWidgetText TextData)
		{
			string buf = default(string);
			TSBPDFStandardType1Font standardFont;
			SBOpenTypeFont.TElOTFSubset fontSubset;
			uint code;
			int index, last, pos;
			string Result = SBStrUtils.__Global.EmptyString;
			try
			{
				if (TextData != null)
				{
					standardFont = TextData.StandardFont;
					fontSubset = TextData.FFontSubset;
				}
				else
				{
					standardFont = Props.StandardFont;
					fontSubset = Props.FFontSubset;
				}
				if (fontSubset != null)
				{
					Result = fontSubset.EncodeText(Str);
					return Result;
				}
				// This branch is taken when AutoAdjustEncoding is on or a standard font is set. It
				// relies on the codes that an earlier CollectEncodingDiffs call stored in
				// context.EncodingDiff.
				if (!Props.AutoAdjustEncoding ? !(standardFont == TSBPDFStandardType1Font.psfUnknown) : true)
				{
					buf = Str;
					pos = 0;
					while (pos <= (buf != null ? buf.Length : 0) - 1)
					{
						code = SBStrUtils.__Global.UTF16ToUCS(buf, ref pos);
						if (code < 128)
						{
							Result = Result + new string((char)code, 1);
						}
						else if (code != 0xFFFF)
						{
							last = context.EncodingCount - 1;
							index = 0;
							if (index <= last)
							{
								last++;
								do
								{
									if (context.EncodingDiff[index] == code)
									{
										// A non-ASCII code is written as byte 128 plus its slot in
										// EncodingDiff. For example, the code in slot 2 becomes
										// char 130. Codes that were never collected, and 0xFFFF,
										// produce no output.
										Result = Result + new string((char)(128 + index), 1);
									}
									index++;
								}
								while (index != last);
							}
						}
					}
					// Parentheses are escaped before the text is wrapped, so the literal string
					// stays balanced.
					Result = Result.Replace(new string('(', 1), "\\(");
					Result = Result.Replace(new string(')', 1), "\\)");
					Result = '(' + Result + ')';
				}
				else if (!Props.FSaveStringsInUnicodeEncoding)
				{
					// Without Unicode output, an optional callback converts the text to ANSI
					// bytes. Otherwise the string is used as it is.
					if (Props.FOnConvertStringToAnsi != null)
					{
						Result = SBUtils.__Global.StringOfBytes(Props.FOnConvertStringToAnsi(context.Document, Str));
					}
					else
					{
						Result = Str;
					}
					Result = Result.Replace(new string('(', 1), "\\(");
					Result = Result.Replace(new string(')', 1), "\\)");
					Result = '(' + Result + ')';
				}
				else
				{
					buf = Str;
					last = (buf != null ? buf.Length : 0) - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							// In Unicode mode, each UTF-16 code unit is written as four hex digits
							// inside angle brackets. For example, "A" gives "<0041>".
							Result = Result + SBUtils.__Global.IntToHex(buf[index], 4);
							index++;
						}
						while (index != last);
					}
					Result = '<' + Result + '>';
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref buf);
			}
			return Result;
		}
	}
}

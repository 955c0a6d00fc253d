/*
 * Holds an owned, ordered list of signature widget text entries that can be added by value, as a
 * whole object or as blank entries. Items are read through a bounds-checked indexer and freed by
 * Delete, Clear and Destroy. Assign rebuilds the list as a field-by-field copy of another.
 */
using System;
using SBUtils;
using SBPDFCore;

namespace Pdf {	public 

	class TElPDFSignatureWidgetTextList : SBBaseClasses.TSBDisposableBase {
		protected internal SBLists.ArrayList FTextDataList;

		protected internal int GetCount() {
			int Result;
			Result = FTextDataList.Count;
			return Result;
		}

		protected internal TElPDFSignatureWidgetText GetTextData(int Index) {
			TElPDFSignatureWidgetText Result;
			// Valid indices run from 0 to Count-1, so with 3 items, index 3 raises error 720899.
			if (Index >= 0 && Index < Count)
				Result = (FTextDataList[Index] as TElPDFSignatureWidgetText);
			else
				throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
			return Result;
		}

		public TElPDFSignatureWidgetTextList() : base () {
			FTextDataList = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			// Items are freed before the list object itself is released.
			Clear();
			object List = FTextDataList;
			SBUtils.__Global.FreeAndNil(ref List);
			FTextDataList = (SBLists.ArrayList)List;
			base.Destroy();
		}

		public void Assign(TElPDFSignatureWidgetTextList Source) {
			int I, J;
			this.Clear();
			int stop_1 = Source.Count - 1;
			I = 0;
			if (I <= stop_1) {
				// stop_1 is raised to Count so the do-while covers I = 0 to Count-1, and the if
				// skips an empty source.
				stop_1++;
				do {
					// Each copy is a new blank entry filled field by field, so the two lists hold
					// different item objects.
					J = this.Add();
					this [J].Text = Source [I].Text;
					this [J].FontSizeX = Source [I].FontSizeX;
					this [J].FontSizeY = Source [I].FontSizeY;
					this [J].X = Source [I].X;
					this [J].Y = Source [I].Y;
					this [J].FontResourceName = Source [I].FontResourceName;
					this [J].CustomData = Source [I].CustomData;
					this [J].StandardFont = Source [I].StandardFont;
					this [J].TrueTypeFont = Source [I].TrueTypeFont;
					I++;
				} while (!(I == stop_1));
			}
			
		}

		public int Add(string Text, double X, double Y, double FontSize) {
			int Result;
			// One size serves both axes: 12 gives FontSizeX = FontSizeY = 12.
			Result = this.Add(Text, X, Y, FontSize, FontSize);
			return Result;
		}

		public int Add(string Text, double X, double Y, double FontSizeX, double FontSizeY) {
			int Result;
			TElPDFSignatureWidgetText TextData;
			TextData = new TElPDFSignatureWidgetText();
			TextData.Text = Text;
			TextData.X = X;
			TextData.Y = Y;
			TextData.FontSizeX = FontSizeX;
			TextData.FontSizeY = FontSizeY;
			Result = this.Add(TextData);
			return Result;
		}

		public int Add(TElPDFSignatureWidgetText ATextData) {
			int Result;
			// A null item is not stored, and -1 is returned instead of an index.
			if (ATextData != null)
				Result = FTextDataList.Add(ATextData);
			else
				Result = -1;
			return Result;
		}

		public int Add() {
			int Result;
			Result = FTextDataList.Add(new TElPDFSignatureWidgetText());
			return Result;
		}

		public void Delete(int Index) {
			TElPDFSignatureWidgetText TextData;
			if (Index >= 0 && Index < Count) {
				// The item is freed, then removed, so later items shift down by one index.
				TextData = (FTextDataList[Index] as TElPDFSignatureWidgetText);
				object Item = TextData;
				SBUtils.__Global.FreeAndNil(ref Item);
				TextData = (TElPDFSignatureWidgetText)Item;
				FTextDataList.RemoveAt(Index);
			}
			else
				throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
		}

		public void Clear() {
			int I;
			TElPDFSignatureWidgetText TextData;
			int stop_1 = FTextDataList.Count - 1;
			I = 0;
			if (I <= stop_1) {
				stop_1++;
				do {
					TextData = (FTextDataList[I] as TElPDFSignatureWidgetText);
					// Each slot is nulled before its item is freed, and the emptied list is
					// cleared after the loop.
					FTextDataList[I] = null;
					object Item = TextData;
					SBUtils.__Global.FreeAndNil(ref Item);
					TextData = (TElPDFSignatureWidgetText)Item;
					I++;
				} while (!(I == stop_1));
			}
			FTextDataList.Clear();
		}

		public int Count 
		{
			get {
				return this.GetCount();
			}
		}

		/// <summary>
		/// The getter returns the stored item itself, so changing its fields changes the list's
		/// entry.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("TextData")]
		public TElPDFSignatureWidgetText this[int Index]
		{
			get {
				return this.GetTextData(Index);
			}
		}

	}
}

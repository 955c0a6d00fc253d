/*
 * Removes pending signatures from the form fields found through the trailer's Root and AcroForm
 * entries, using one CleanupState across every call. Each field in the Fields array goes to
 * RemoveSignatureFromField, then PurgeRemovedReferences runs over the trailer if Removed collected
 * anything. Processed and Removed exist only during the walk and are freed afterwards.
 */
using System;
using SBTypes;

namespace Pdf
{
  public partial class TElPDFDocument: SBBaseClasses.TSBControlBase
  {
    protected internal void RemoveDeletedSignatures()
    {
      CleanupState state;
      int i;
      SBPDFCore.TElPDFObject root;
      SBPDFCore.TElPDFObject acroForm;
      SBPDFCore.TElPDFObject fields;

      state = default(CleanupState);
      state.Document = this;
      if (FRemovedSignatures.Count <= 0)
        return;
      // If Root is not a reference to a dictionary, the whole block is skipped, Changed stays
      // false and nothing is saved.
      root = FPDFFile.Trailer.GetItemByName("Root");
      state.Changed = false;
      if (root != null && root is SBPDFCore.TElPDFRef && (root as SBPDFCore.TElPDFRef).Obj != null && (root as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary)
      {
        (root as SBPDFCore.TElPDFRef).Obj.XrefAdd();
        root = (root as SBPDFCore.TElPDFRef).Obj.Obj;
        acroForm = (root as SBPDFCore.TElPDFDictionary).GetItemByName("AcroForm");
        if (acroForm is SBPDFCore.TElPDFRef && (acroForm as SBPDFCore.TElPDFRef).Obj != null && (acroForm as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary)
        {
          (acroForm as SBPDFCore.TElPDFRef).Obj.XrefAdd();
          acroForm = (acroForm as SBPDFCore.TElPDFRef).Obj.Obj;
        }
        else
        {
          // A null or missing AcroForm also lands here and throws, since null is not a
          // TElPDFDictionary.
          if (!(acroForm is SBPDFCore.TElPDFDictionary))
            throw new EElPDFDocumentError(720969, "Invalid AcroForm entry");
        }

        fields = (acroForm as SBPDFCore.TElPDFDictionary).GetItemByName("Fields");
        if (fields is SBPDFCore.TElPDFRef && (fields as SBPDFCore.TElPDFRef).Obj != null && (fields as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFArray)
        {
          (fields as SBPDFCore.TElPDFRef).Obj.XrefAdd();
          fields = (fields as SBPDFCore.TElPDFRef).Obj.Obj;
        }
        else
        {
          // The same check covers a missing Fields entry, and it reuses the AcroForm error code
          // and message.
          if (!(fields is SBPDFCore.TElPDFArray))
            throw new EElPDFDocumentError(720969, "Invalid AcroForm entry");
        }

        state.Processed = new SBDictionary.TElHashSet();
        state.Removed = new SBLists.ArrayList();
        try
        {
          int lowBound = 0;
          i = (int)((fields as SBPDFCore.TElPDFArray).Count - 1);
          if (i >= lowBound)
          {
            // Indices run from last to first. With Count 3, i takes the values 2, 1 and 0, and the
            // loop stops at -1. An empty array gives i = -1, so the loop is skipped.
            lowBound = lowBound - 1;
            do
            {
              TElPDFDocument.RemoveSignatureFromField(ref state, (fields as SBPDFCore.TElPDFArray)[i], (fields as SBPDFCore.TElPDFArray));
              i--;
            }
            while (i != lowBound);
          }

          // Processed is cleared so that PurgeRemovedReferences starts with an empty set.
          state.Processed.Clear();
          if (state.Removed.Count > 0)
            TElPDFDocument.PurgeRemovedReferences(ref state, FPDFFile.Trailer);
        }
        finally
        {
          // FreeAndNil takes an object by reference, so each field goes through a temporary and is
          // cast back.
          object TempObj = state.Processed;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          state.Processed = (SBDictionary.TElHashSet)TempObj;
          TempObj = state.Removed;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          state.Removed = (SBLists.ArrayList)TempObj;
        }
      }

      if (state.Changed)
        FPDFFile.Save();
    }
  }
}

/*
 * Extends the PDF build data with an optional Preview flag that round-trips through a PDF
 * dictionary. A separate is-set flag tracks whether the flag was given at all, and it decides
 * whether the value is written, whether the object counts as empty, and what is copied.
 */
using Core;
using SBPDFCore;
using System;
using System.Collections.Generic;

namespace Pdf
{
    public class TElPDFSigQBuildData : TElPDFBuildData
    {
        /// <summary>
        /// FPreviewIsSet is kept apart from the value so that an explicit false Preview is still
        /// written out.
        /// </summary>
        protected internal bool FPreview; protected internal bool FPreviewIsSet;
        protected internal void SetPreview(bool Value)
        {
            this.FPreview =  Value;
            this.FPreviewIsSet =  true;
        }
        protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc)
        {
            TElPDFDictionary Result = base.CreateDict(Doc);
            // When the flag is unset, the Preview key is left out of the dictionary entirely.
            if (this.FPreviewIsSet) { SBPDFCore.__Global.AddBooleanObjectToDictionary((TElPDFDictionary)(Result), "Preview", this.FPreview); }
            return Result;
        }
        protected internal override void LoadFromDict(TElPDFDictionary Dict)
        {
            base.LoadFromDict(Dict);
            SBPDFCore.TElPDFObject Obj =  Dict.GetItemByName("Preview");
            // A missing or non-boolean Preview entry leaves both fields unchanged, so Clear is
            // needed first for a fresh load.
            if (Obj is TElPDFBoolean) { this.FPreview =  ((TElPDFBoolean)(Obj)).Bool; this.FPreviewIsSet =  true; }
        }
        public override void Clear()
        {
            base.Clear();
            this.FPreview =  false; this.FPreviewIsSet =  false;
        }
        public override void CopyTo(TElPDFBuildData DestData)
        {
            base.CopyTo(DestData);
            // Other TElPDFBuildData subclasses receive only the base data.
            if (DestData is TElPDFSigQBuildData)
            {
                ((TElPDFSigQBuildData)(DestData)).FPreview = this.FPreview;
                ((TElPDFSigQBuildData)(DestData)).FPreviewIsSet = this.FPreviewIsSet;
            }
        }
        public override bool IsEmpty()
        {
            bool Result = base.IsEmpty();
            Result = Result &&  !(this.FPreviewIsSet);
            return Result;
        }
        public bool Preview { get {  return this.FPreview; } set {  TElPDFSigQBuildData tempThis = this;tempThis.SetPreview(value); } }
        /// <summary>
        /// Setting this to false keeps FPreview. CreateDict then stops writing it, and IsEmpty can
        /// return true.
        /// </summary>
        public bool PreviewIsSet { get {  return this.FPreviewIsSet; } set {  this.FPreviewIsSet = value; } }
    }
}

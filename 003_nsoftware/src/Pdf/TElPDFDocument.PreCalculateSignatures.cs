/*
 * Prepares the PDF object graph for the first signature entry that is not yet calculated. It
 * checks where MDP-type entries may appear, then makes sure the catalog has an AcroForm with a
 * Fields array, a DA string and SigFlags. Next it creates or reuses one signature field per
 * widget, places and styles each widget on its page, and attaches one shared signature dictionary
 * to all those fields. A single AppearanceContext value is filled in and passed by reference to
 * the helpers (naming, flags, appearance, struct-tree linking), so they share the document,
 * AcroForm, current page and widget size. Objects edited in place have their indirect wrapper
 * passed to XrefAdd, and new objects go through CreateIndirectObject before a reference to them is
 * stored.
 */
namespace Pdf {
  public partial class TElPDFDocument: SBBaseClasses.TSBControlBase {
    /// <summary>
    /// Throws on a misplaced type-2 entry, a malformed catalog, AcroForm or Fields entry, a missing
    /// or non-signing handler, or an Adobe 8 conflict; nothing done before the throw is undone.
    /// </summary>
    protected internal void PreCalculateSignatures(bool IncrementalUpdate) {
      AppearanceContext ctx;
      int sigIndex, idx, pos, found;
      TElPDFSignature sig;
      SBPDFCore.TElPDFObject root, item, fields, pageRef, annot, newObj, kid;
      SBPDFCore.TElPDFDictionary field, widget, sigDict;
      TElPDFPageInfo pageInfo;
      int objNum, genNum, refCount;
      string sigName, existingName;
      SBPDFCore.TElPDFObject[] newRefs;
      SBPDFCore.TElPDFObject fieldRef;
      double left, bottom, right, top, offsetX, offsetY, pageWidth, pageHeight;
      TSBPDFWidgetPositionAnchor anchor;
      SBPDFCore.TElPDFDictionary lockDict, perms;
      SBLists.ArrayList processedAnnots, fieldObjects;
      bool lastWidget;
      object tmp;
      // The context starts zeroed; FirstChar and the 128-slot EncodingDiff array are set for the
      // helpers that receive ctx, and EncodingDiff is released in the finally block.
      ctx=default(AppearanceContext);
      ctx.Document=this;
      objNum=0;
      genNum=0;
      sigName=null;
      newRefs=null;
      ctx.FirstChar=32;
      SBUtils.__Global.SetLength(ref ctx.EncodingDiff,128);
      // Collects the field dictionary of every widget pass so that each one can later receive the
      // same V reference to the signature dictionary.
      fieldObjects=new SBLists.ArrayList();
      try {
        // CRLF line endings are set on the file before any new object is created here.
        FPDFFile.NewLine="\r\n";
        pos=0;
        // Advances pos to the first entry whose SignatureType is 2 or 1, passing over other types;
        // the && stops at pos == Count without indexing past the list.
        while (!(pos<FSignatureEntries.Count&&!((FSignatureEntries[pos]as TElPDFSignature).SignatureType==2))?false:!((FSignatureEntries[pos]as TElPDFSignature).SignatureType==1)) {
          pos++;
        }
        // After that first type-1-or-2 entry, any type-2 entry not yet calculated is rejected.
        // Example: types [0, 2, 1] pass because the type-2 entry comes first of its kind, while
        // [1, 2] with the second entry uncalculated throws 721181.
        for (sigIndex=pos+1; sigIndex<=FSignatureEntries.Count-1; sigIndex++) {
          if ((FSignatureEntries[sigIndex]as TElPDFSignature).SignatureType==2?!(FSignatureEntries[sigIndex]as TElPDFSignature).FCalculated:false) {
            throw new SBPDFCore.EElPDFError(721181,"There is only one MDP signature allowed (it should be a first signature over a document)");
          }
        }
        root=FPDFFile.Trailer.GetItemByName("Root");
        // The trailer's Root must be a reference whose target is a dictionary; anything else
        // reaches the 720970 error. After this, root holds the catalog dictionary itself, which
        // the Perms and struct-tree steps rely on.
        if (root!=null&&root is SBPDFCore.TElPDFRef&&(root as SBPDFCore.TElPDFRef).Obj!=null?(root as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary:false) {
          (root as SBPDFCore.TElPDFRef).Obj.XrefAdd();
          root=(root as SBPDFCore.TElPDFRef).Obj.Obj;
          ctx.AcroForm=(root as SBPDFCore.TElPDFDictionary).GetItemByName("AcroForm");
          // A missing AcroForm, or a reference that resolves to nothing, is replaced by a new
          // indirect dictionary; the dangling entry is removed before the new reference is added.
          if (ctx.AcroForm!=null?ctx.AcroForm is SBPDFCore.TElPDFRef&&(ctx.AcroForm as SBPDFCore.TElPDFRef).Obj==null:true) {
            if (!(ctx.AcroForm is SBPDFCore.TElPDFRef)?false:!((ctx.AcroForm as SBPDFCore.TElPDFRef).Obj!=null)) {
              (root as SBPDFCore.TElPDFDictionary).RemoveItemByName("AcroForm");
            }
            ctx.AcroForm=new SBPDFCore.TElPDFDictionary(FPDFFile);
            CreateIndirectObject(ctx.AcroForm,ref objNum,ref genNum);
            (root as SBPDFCore.TElPDFDictionary).Add("AcroForm",CreateReference(objNum,genNum));
          }
          else if (ctx.AcroForm is SBPDFCore.TElPDFRef&&(ctx.AcroForm as SBPDFCore.TElPDFRef).Obj!=null?(ctx.AcroForm as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary:false) {
            (ctx.AcroForm as SBPDFCore.TElPDFRef).Obj.XrefAdd();
            // From here ctx.AcroForm holds the dictionary itself; a direct dictionary is kept as
            // is and any other type throws 720969.
            ctx.AcroForm=(ctx.AcroForm as SBPDFCore.TElPDFRef).Obj.Obj;
          }
          else if (!(ctx.AcroForm is SBPDFCore.TElPDFDictionary)) {
            throw new EElPDFDocumentError(720969,"Invalid AcroForm entry");
          }
          // DA is added only when it is missing or not a string; under the PDF form rules /Helv 0
          // Tf selects the Helv font at automatic size and 0 g a black fill.
          if (!((ctx.AcroForm as SBPDFCore.TElPDFDictionary).GetItemByName("DA")is SBPDFCore.TElPDFString)) {
            SBPDFCore.__Global.AddStringObjectToDictionary(ctx.AcroForm as SBPDFCore.TElPDFDictionary,"DA",SBUtils.__Global.BytesOfString("/Helv 0 Tf 0 g "),SBPDFCore.TPDFStringEncoding.seBinary);
          }
          // Fields is resolved like AcroForm: created as a new indirect array when absent,
          // unwrapped when it refers to an array, kept when it is a direct array. A reference to a
          // missing or non-array target throws here.
          fields=(ctx.AcroForm as SBPDFCore.TElPDFDictionary).GetItemByName("Fields");
          if (fields==null) {
            fields=new SBPDFCore.TElPDFArray(FPDFFile);
            CreateIndirectObject(fields,ref objNum,ref genNum);
            (ctx.AcroForm as SBPDFCore.TElPDFDictionary).Add("Fields",CreateReference(objNum,genNum));
          }
          else if (fields is SBPDFCore.TElPDFRef&&(fields as SBPDFCore.TElPDFRef).Obj!=null?(fields as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFArray:false) {
            (fields as SBPDFCore.TElPDFRef).Obj.XrefAdd();
            fields=(fields as SBPDFCore.TElPDFRef).Obj.Obj;
          }
          else if (!(fields is SBPDFCore.TElPDFArray)) {
            throw new EElPDFDocumentError(720969,"Invalid AcroForm entry");
          }
          (fields as SBPDFCore.TElPDFArray).Between=(byte[])SBConstants.__Global.SpaceByteArray;
          // SigFlags is forced to 3 whether or not it existed, which under the PDF specification
          // sets both SignaturesExist and AppendOnly; an existing value of another object type
          // counts as a malformed AcroForm.
          item=(ctx.AcroForm as SBPDFCore.TElPDFDictionary).GetItemByName("SigFlags");
          if (item==null) {
            item=new SBPDFCore.TElPDFReal(FPDFFile);
            (item as SBPDFCore.TElPDFReal).IntValue=3L;
            (ctx.AcroForm as SBPDFCore.TElPDFDictionary).Add("SigFlags",item);
          }
          else if (item is SBPDFCore.TElPDFReal) {
            (item as SBPDFCore.TElPDFReal).IntValue=3L;
          }
          else {
            throw new EElPDFDocumentError(720969,"Invalid AcroForm entry");
          }
          // Bit 0 of AssemblyOptions decides whether default form resources are added to the
          // AcroForm.
          if ((1&AssemblyOptions)==1) {
            AddFormDefaultResources(ref ctx,ctx.AcroForm as SBPDFCore.TElPDFDictionary);
          }
        }
        else {
          throw new EElPDFDocumentError(720970,"Invalid ROOT entry");
        }
        // The first entry with FCalculated false is prepared, and the break at the end of this
        // block leaves the loop, so later pending entries are left for another call.
        for (sigIndex=0; sigIndex<=FSignatureEntries.Count-1; sigIndex++) {
          if (!(FSignatureEntries[sigIndex]as TElPDFSignature).FCalculated) {
            sig=FSignatureEntries[sigIndex]as TElPDFSignature;
            // Empty-field entries only get a field and widget: the handler checks and
            // PreInitializeSigning are skipped, and so is the signature dictionary after the
            // widget loop.
            if (!sig.FEmptyField) {
              if (sig.Handler==null) {
                throw new EElPDFDocumentError(721157,"Security handler is not assigned");
              }
              if (!sig.Handler.IsSignatureHandler()) {
                throw new EElPDFDocumentError(721162,"Security handler not intended for signing");
              }
              sig.Handler.PreInitializeSigning(FPDFFile);
            }
            // Each pass builds one field and widget. lastWidget starts true, so without an
            // OnPrepareSignatureWidget handler there is exactly one pass; a handler sets it false
            // to request another widget for the same signature.
            do {
              // From the second pass on, the field object and name are cleared, so a new field is
              // created unless the handler assigns one.
              if (fieldObjects.Count>0) {
                sig.FObject=null;
                sig.SignatureName="";
              }
              lastWidget=true;
              if (FOnPrepareSignatureWidget!=null) {
                FOnPrepareSignatureWidget(this,sig,ref lastWidget);
              }
              // A type-2 signature is limited to one field: the break after its first pass ends
              // the loop, and this check rejects a later pass where the handler reports type 2.
              if (fieldObjects.Count>0&&sig.SignatureType==2) {
                throw new SBPDFCore.EElPDFError(721181,"There is only one MDP signature allowed (it should be a first signature over a document)");
              }
              // A new field becomes an indirect dictionary listed in AcroForm Fields. Only this
              // branch sets fieldRef, and fieldRef is what later goes into page Annots arrays, so
              // a reused field is not appended to any Annots here.
              if (sig.FObject==null) {
                field=new SBPDFCore.TElPDFDictionary(FPDFFile);
                CreateIndirectObject(field,ref objNum,ref genNum);
                (fields as SBPDFCore.TElPDFArray).Add(CreateReference(objNum,genNum));
                refCount=newRefs!=null?newRefs.Length:0;
                if (newRefs==null) {
                  newRefs=new SBPDFCore.TElPDFObject[refCount+1];
                }
                else {
                  tmp=newRefs;
                  SBUtils.__Global.SetLength(ref tmp,refCount+1);
                  newRefs=(SBPDFCore.TElPDFObject[])tmp;
                }
                fieldRef=CreateReference(objNum,genNum);
                newRefs[refCount]=fieldRef;
                sig.FObject=field;
              }
              else {
                field=sig.FObject as SBPDFCore.TElPDFDictionary;
                fieldRef=null;
                // A reused field held in an indirect object is added to Fields only when
                // ContainsFieldObject does not find it, which keeps duplicates out. Its wrapper
                // then goes to XrefAdd because the field is about to be edited.
                if (field.Parent is SBPDFCore.TElPDFIndirect&&!ContainsFieldObject(ref ctx,fields,field)) {
                  (fields as SBPDFCore.TElPDFArray).Add(CreateReference((field.Parent as SBPDFCore.TElPDFIndirect).ObjNumber,(field.Parent as SBPDFCore.TElPDFIndirect).GenNumber));
                }
                if (field.Parent is SBPDFCore.TElPDFIndirect) {
                  (field.Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
                }
              }
              sigName=sig.FSignatureName;
              // Without preserved field info the field is wiped, typed as a Sig field and given T
              // from FSignatureName, or from a generated name when that is empty. TM and TU are
              // written only for non-empty mapping and alternate names.
              if (!sig.FPreserveFieldInfo) {
                field.Clear();
                SBPDFCore.__Global.AddNameObjectToDictionary(field,"FT","Sig");
                if (string.IsNullOrEmpty(sigName)) {
                  sigName=GenerateSignatureName(ref ctx);
                  sig.FSignatureName=sigName;
                }
                SBPDFCore.__Global.AddStringObjectToDictionary(field,'T'.ToString(),SBPDFCore.__Global.EncodeTextString(sigName),SBPDFCore.TPDFStringEncoding.seBinary);
                if (!SBStrUtils.__Global.StringIsEmpty(sig.FMappingName)) {
                  SBPDFCore.__Global.AddStringObjectToDictionary(field,"TM",SBPDFCore.__Global.EncodeTextString(sig.FMappingName),SBPDFCore.TPDFStringEncoding.seBinary);
                }
                if (!SBStrUtils.__Global.StringIsEmpty(sig.FAlternateName)) {
                  SBPDFCore.__Global.AddStringObjectToDictionary(field,"TU",SBPDFCore.__Global.EncodeTextString(sig.FAlternateName),SBPDFCore.TPDFStringEncoding.seBinary);
                }
              }
              else {
                // With preserved field info, the existing T is kept only when no name was
                // requested. Example: existing "A" and requested "" give sigName "A"; existing "A"
                // and requested "B" rewrite T to "B"; both empty generate a name and write it.
                existingName=SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(field,'T'.ToString(),false));
                if (existingName!=sigName) {
                  if (!string.IsNullOrEmpty(sigName)) {
                    SBPDFCore.__Global.AddStringObjectToDictionary(field,'T'.ToString(),SBPDFCore.__Global.EncodeTextString(sigName),SBPDFCore.TPDFStringEncoding.seBinary,true);
                  }
                  else {
                    sigName=existingName;
                    sig.FSignatureName=sigName;
                  }
                }
                else {
                  if (string.IsNullOrEmpty(sigName)) {
                    sigName=GenerateSignatureName(ref ctx);
                    sig.FSignatureName=sigName;
                    SBPDFCore.__Global.AddStringObjectToDictionary(field,'T'.ToString(),SBPDFCore.__Global.EncodeTextString(sigName),SBPDFCore.TPDFStringEncoding.seBinary,true);
                  }
                }
              }
              // Only the first empty LockFields entry is filled with the signature's own name;
              // later empty entries stay empty.
              for (idx=0; idx<=sig.LockFields.Count-1; idx++) {
                if (string.IsNullOrEmpty(sig.LockFields[idx])) {
                  sig.LockFields[idx]=sigName;
                  break;
                }
              }
              // A lock dictionary is built for type-2 signatures, and for type-1 signatures unless
              // LockAction is 255. For type 2, an explicit element signature gets action 1 and P
              // 1. LockAction 255 locks just this signature's own name with action 2, and any
              // other LockAction uses the LockFields list.
              lockDict=null;
              if (sig.SignatureType==2) {
                lockDict=new SBPDFCore.TElPDFDictionary(FPDFFile);
                if (!sig.FExplicitElementSignature) {
                  if (sig.LockAction==255) {
                    __Global.AddFieldMDPActionToDictionary(lockDict,2);
                    __Global.AddFieldMDPFieldsToDictionary(this,lockDict,sig.FSignatureName);
                  }
                  else {
                    __Global.AddFieldMDPActionToDictionary(lockDict,sig.LockAction);
                    __Global.AddFieldMDPFieldsToDictionary(this,lockDict,sig.LockFields);
                  }
                }
                else {
                  __Global.AddFieldMDPActionToDictionary(lockDict,1);
                  SBPDFCore.__Global.AddIntObjectToDictionary(lockDict,'P'.ToString(),1);
                }
              }
              else if (sig.SignatureType==1?!(sig.LockAction==255):false) {
                lockDict=new SBPDFCore.TElPDFDictionary(FPDFFile);
                __Global.AddFieldMDPActionToDictionary(lockDict,sig.LockAction);
                __Global.AddFieldMDPFieldsToDictionary(this,lockDict,sig.LockFields);
                // Type-1 locks also carry a P value that GetDocMDPPermission derives from
                // LockAllowedChanges.
                SBPDFCore.__Global.AddIntObjectToDictionary(lockDict,'P'.ToString(),GetDocMDPPermission(ref ctx,sig.LockAllowedChanges));
              }
              // The lock dictionary becomes an indirect object of type SigFieldLock, and any
              // earlier Lock entry on the field is removed before the new reference is stored.
              if (lockDict!=null) {
                SBPDFCore.__Global.AddNameObjectToDictionary(lockDict,"Type","SigFieldLock");
                CreateIndirectObject(lockDict,ref objNum,ref genNum);
                item=field.GetItemByName("Lock");
                if (item!=null) {
                  field.Remove(item);
                }
                SBPDFCore.__Global.AddReferenceToDictionary(field,"Lock",CreateReference(objNum,genNum));
              }
              // A preserved field takes its page from the matching EmptySignatureFields entry,
              // found by comparing annotation objects by reference.
              if (sig.FPreserveFieldInfo) {
                for (idx=0; idx<=EmptySignatureFieldCount-1; idx++) {
                  if (get_EmptySignatureFields(idx).FAnnotObject==sig.FObject) {
                    sig.Page=get_EmptySignatureFields(idx).Page;
                    break;
                  }
                }
              }
              // Clamps the page index to the valid range. Example: Page 7 in a 5-page document
              // becomes 4. With zero pages it becomes -1, the range test below fails, and pageInfo
              // and ctx.Page end up null, so no widget is built.
              if (sig.Page<0) {
                sig.Page=0;
              }
              if (sig.Page>=PageInfoCount) {
                sig.Page=PageInfoCount-1;
              }
              if (sig.Page>=0&&sig.Page<PageInfoCount) {
                // ctx.Page holds the indirect wrapper of the page dictionary rather than the
                // dictionary; a page stored as a direct object leaves ctx.Page null, which also
                // skips the widget.
                pageInfo=this[sig.Page];
                ctx.Page=pageInfo.FPageObj;
                ctx.Page=ctx.Page.Parent;
                if (!(ctx.Page is SBPDFCore.TElPDFIndirect)) {
                  ctx.Page=null;
                }
              }
              else {
                pageInfo=null;
                ctx.Page=null;
              }
              // UpdatePageAnnotations runs for the current page only when the widget is not shown
              // on several pages, or when the signature is type 2.
              if (!sig.WidgetProps.ShowOnMoreThanOnePage()||sig.SignatureType==2) {
                UpdatePageAnnotations(ref ctx,ctx.Page);
              }
              widget=null;
              // The widget is built only for a known page, and for a preserved field only when its
              // existing appearance is to be ignored. By default the field dictionary doubles as
              // the widget; a preserved field that is not itself an Annot uses its first Kids
              // entry whose Type is Annot.
              if (ctx.Page!=null&&(sig.FPreserveFieldInfo?sig.WidgetProps.FIgnoreExistingAppearance:true)) {
                widget=field;
                if (sig.FPreserveFieldInfo&&SBPDFCore.__Global.GetNameObjectFromDictionary(widget,"Type","",false)!="Annot") {
                  item=SBPDFCore.__Global.GetArrayObjectFromDictionary(widget,"Kids",false);
                  item=SBPDFCore.__Global.UnwrapPDFObject(item);
                  if (item is SBPDFCore.TElPDFArray) {
                    for (idx=0; idx<=(int)((item as SBPDFCore.TElPDFArray).Count-1); idx++) {
                      kid=(item as SBPDFCore.TElPDFArray)[idx];
                      kid=SBPDFCore.__Global.UnwrapPDFObject(kid);
                      if (kid is SBPDFCore.TElPDFDictionary && SBPDFCore.__Global.GetNameObjectFromDictionary(kid as SBPDFCore.TElPDFDictionary,"Type","",false)=="Annot") {
                        widget=kid as SBPDFCore.TElPDFDictionary;
                        if (kid.Parent is SBPDFCore.TElPDFIndirect) {
                          (kid.Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
                        }
                        break;
                      }
                    }
                  }
                }
                SBPDFCore.__Global.AddNameObjectToDictionary(widget,"Type","Annot",true);
                SBPDFCore.__Global.AddNameObjectToDictionary(widget,"Subtype","Widget",true);
                // When the first entry is a type-2 signature and this is a later one, flags are
                // written only on new fields. Under Adobe8Compatibility the widget must be
                // invisible and gets F 128, and a visible one throws 721182; without that mode
                // GetWidgetFlags decides.
                if (sigIndex>0&&(FSignatureEntries[0] as TElPDFSignature).FSignatureType==2) {
                  if (!sig.FPreserveFieldInfo) {
                    if (FAdobe8Compatibility) {
                      if (sig.Invisible) {
                        SBPDFCore.__Global.AddIntObjectToDictionary(widget,'F'.ToString(),128,true);
                      }
                      else {
                        throw new EElPDFSignatureError(721182,"Current signature settings will make existent MDP signature invalid in Adobe Acrobat 8 and lower. Please either disable compatibility mode (Adobe8Compatibility property) or make signature invisible.");
                      }
                    }
                    else {
                      SBPDFCore.__Global.AddIntObjectToDictionary(widget,'F'.ToString(),(int)GetWidgetFlags(ref ctx,sig.WidgetProps),true);
                    }
                  }
                }
                else if (sigIndex!=0?!sig.FPreserveFieldInfo:true) {
                  // In the remaining cases flags come from GetWidgetFlags, except for a preserved
                  // field on a non-first entry, whose existing F is left alone.
                  SBPDFCore.__Global.AddIntObjectToDictionary(widget,'F'.ToString(),(int)GetWidgetFlags(ref ctx,sig.WidgetProps),true);
                }
                // P links the widget back to its page through a reference built from the page's
                // object and generation numbers.
                item=CreateReference((ctx.Page as SBPDFCore.TElPDFIndirect).ObjNumber,(ctx.Page as SBPDFCore.TElPDFIndirect).GenNumber);
                SBPDFCore.__Global.AddReferenceToDictionary(widget,'P'.ToString(),item as SBPDFCore.TElPDFRef,true);
                // An invisible widget keeps this all-zero rectangle.
                left=0;
                bottom=0;
                right=0;
                top=0;
                if (!sig.Invisible) {
                  // AutoSize with AutoFontSize uses a fixed 70 by 70 box. Otherwise a square is
                  // derived from the font sizes. For title 10, section title 8 and text 6, the
                  // legacy style gives 2*10+2*8+6*6+8 = 80, and the newer formula gives ceil(4 +
                  // 72*66/59) = ceil(84.54) = 85.
                  if (sig.WidgetProps.AutoSize) {
                    if (sig.WidgetProps.AutoFontSize) {
                      ctx.WidgetWidth=70;
                      ctx.WidgetHeight=70;
                    }
                    else {
                      if (sig.WidgetProps.UseLegacyVisualStyle) {
                        ctx.WidgetHeight=System.Convert.ToInt32(2*System.Math.Ceiling(sig.WidgetProps.TitleFontSize)+2*System.Math.Ceiling(sig.WidgetProps.SectionTitleFontSize)+6*System.Math.Ceiling(sig.WidgetProps.SectionTextFontSize))+8;
                      }
                      else {
                        ctx.WidgetHeight=System.Convert.ToInt32(System.Math.Ceiling(4d+(2*sig.WidgetProps.TitleFontSize+2*sig.WidgetProps.SectionTitleFontSize+6*sig.WidgetProps.SectionTextFontSize)*66d/59d));
                      }
                      ctx.WidgetWidth=ctx.WidgetHeight;
                    }
                  }
                  else {
                    ctx.WidgetWidth=sig.WidgetProps.WidthReal;
                    ctx.WidgetHeight=sig.WidgetProps.HeightReal;
                  }
                  // With AutoRotate the widget rotation is made relative to the page. Example:
                  // page Rotate 90 and widget Rotate 0 give (360-90+0)%360 = 270.
                  ctx.WidgetRotate=sig.WidgetProps.Rotate;
                  if (sig.WidgetProps.AutoRotate) {
                    ctx.WidgetRotate=(360-pageInfo.Rotate+ctx.WidgetRotate)%360;
                  }
                  // At 90 or 270 degrees width and height are swapped, with left as a temporary.
                  // The anchor switch below reassigns left in every case, so the borrowed value
                  // never reaches Rect.
                  if (ctx.WidgetRotate%180==90) {
                    left=ctx.WidgetWidth;
                    ctx.WidgetWidth=ctx.WidgetHeight;
                    ctx.WidgetHeight=left;
                  }
                  // For a preserved field with AutoSize and UseExistingSize, the size of the
                  // matching empty field replaces the computed and swapped size.
                  if (sig.FPreserveFieldInfo&&sig.WidgetProps.AutoSize&&sig.WidgetProps.UseExistingSize) {
                    for (idx=0; idx<=EmptySignatureFieldCount-1; idx++) {
                      if (get_EmptySignatureFields(idx).FAnnotObject==sig.FObject) {
                        ctx.WidgetWidth=get_EmptySignatureFields(idx).Width;
                        ctx.WidgetHeight=get_EmptySignatureFields(idx).Height;
                        break;
                      }
                    }
                  }
                  // The page extent is the page width and height when there is no crop box,
                  // otherwise the crop box's upper-right coordinates.
                  if (pageInfo.CropBoxEmpty()) {
                    pageWidth=pageInfo.Width;
                    pageHeight=pageInfo.Height;
                  }
                  else {
                    pageWidth=pageInfo.CropURX;
                    pageHeight=pageInfo.CropURY;
                  }
                  // AutoPos without AutoRotate sets the lower-left corner directly. On a 612 by
                  // 792 page with an 85-unit widget, offsetX = 612-85-55 = 472 and offsetY =
                  // 792-85-45 = 662, floored at 0; a crop corner is rounded to an integer first.
                  // With AutoRotate the anchor becomes top-right with offsets 55 and 45.
                  if (sig.WidgetProps.AutoPos) {
                    if (!sig.WidgetProps.AutoRotate) {
                      anchor=TSBPDFWidgetPositionAnchor.ppaDefault;
                      if (pageInfo.CropBoxEmpty()) {
                        offsetX=SBUtils.__Global.Max(0d,pageInfo.Width-ctx.WidgetWidth-55);
                        offsetY=SBUtils.__Global.Max(0d,pageInfo.Height-ctx.WidgetHeight-45);
                      }
                      else {
                        offsetX=SBUtils.__Global.Max(0d,(int)System.Math.Round(pageInfo.CropURX)-ctx.WidgetWidth-55);
                        offsetY=SBUtils.__Global.Max(0d,(int)System.Math.Round(pageInfo.CropURY)-ctx.WidgetHeight-45);
                      }
                    }
                    else {
                      anchor=TSBPDFWidgetPositionAnchor.ppaTopRight;
                      offsetX=55;
                      offsetY=45;
                    }
                  }
                  else {
                    anchor=sig.WidgetProps.PositionAnchor;
                    offsetX=sig.WidgetProps.OffsetXReal;
                    offsetY=sig.WidgetProps.OffsetYReal;
                  }
                  // Remaps the anchor for page rotation; rotations other than 90, 180 and 270 keep
                  // it. Example: top-left on a page rotated 90 becomes bottom-right. Center keeps
                  // its anchor and flips the sign of offsetY at 90, of both offsets at 180 and of
                  // offsetX at 270.
                  switch (anchor) {
                    case TSBPDFWidgetPositionAnchor.ppaTopLeft: {
                      switch (pageInfo.Rotate) {
                        case 90: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaBottomRight;
                          break;
                        }
                        
                        case 180: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaTopRight;
                          break;
                        }
                        
                        case 270: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaTopLeft;
                          break;
                        }
                      }
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaTopRight: {
                      switch (pageInfo.Rotate) {
                        case 90: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaTopRight;
                          break;
                        }
                        
                        case 180: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaTopLeft;
                          break;
                        }
                        
                        case 270: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaBottomLeft;
                          break;
                        }
                      }
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaBottomLeft: {
                      switch (pageInfo.Rotate) {
                        case 90: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaBottomLeft;
                          break;
                        }
                        
                        case 180: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaBottomRight;
                          break;
                        }
                        
                        case 270: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaTopRight;
                          break;
                        }
                      }
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaBottomRight: {
                      switch (pageInfo.Rotate) {
                        case 90: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaTopLeft;
                          break;
                        }
                        
                        case 180: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaBottomLeft;
                          break;
                        }
                        
                        case 270: {
                          anchor=TSBPDFWidgetPositionAnchor.ppaBottomRight;
                          break;
                        }
                      }
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaCenter: {
                      switch (pageInfo.Rotate) {
                        case 90: {
                          offsetY=-offsetY;
                          break;
                        }
                        
                        case 180: {
                          offsetX=-offsetX;
                          offsetY=-offsetY;
                          break;
                        }
                        
                        case 270: {
                          offsetX=-offsetX;
                          break;
                        }
                      }
                      break;
                    }
                  }
                  // On pages rotated 90 or 270 the two offsets are swapped for every anchor except
                  // the default, whose offsets are used unchanged as the lower-left corner.
                  if (anchor!=TSBPDFWidgetPositionAnchor.ppaDefault&&pageInfo.Rotate%180==90) {
                    left=offsetX;
                    offsetX=offsetY;
                    offsetY=left;
                  }
                  // Turns anchor and offsets into the lower-left corner. Example with a 612-wide
                  // page, 85-wide widget and offsetX 55: top-right gives left = 612-85-55 = 472
                  // and bottom = offsetY. Bottom-left and bottom-right measure offsetY down from
                  // pageHeight, and center gives (612-85)/2+offsetX. Right-based, bottom-based and
                  // centered results are clamped at 0, top-left and default are not.
                  switch (anchor) {
                    case TSBPDFWidgetPositionAnchor.ppaTopLeft: {
                      left=offsetX;
                      bottom=offsetY;
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaTopRight: {
                      left=SBUtils.__Global.Max(0d,pageWidth-ctx.WidgetWidth-offsetX);
                      bottom=offsetY;
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaBottomLeft: {
                      left=offsetX;
                      bottom=SBUtils.__Global.Max(0d,pageHeight-ctx.WidgetHeight-offsetY);
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaBottomRight: {
                      left=SBUtils.__Global.Max(0d,pageWidth-ctx.WidgetWidth-offsetX);
                      bottom=SBUtils.__Global.Max(0d,pageHeight-ctx.WidgetHeight-offsetY);
                      break;
                    }
                    
                    case TSBPDFWidgetPositionAnchor.ppaCenter: {
                      left=SBUtils.__Global.Max(0d,(pageWidth-ctx.WidgetWidth)/2+offsetX);
                      bottom=SBUtils.__Global.Max(0d,(pageHeight-ctx.WidgetHeight)/2+offsetY);
                      break;
                    }
                    
                    default: {
                      left=offsetX;
                      bottom=offsetY;
                      break;
                    }
                  }
                  right=left+ctx.WidgetWidth;
                  top=bottom+ctx.WidgetHeight;
                  // BuildWidgetAppearance runs once ctx holds the final widget size and rotation.
                  BuildWidgetAppearance(ref ctx,sig,widget);
                  if (!sig.FPreserveFieldInfo) {
                    SBPDFCore.__Global.AddStringObjectToDictionary(widget,"DA",SBUtils.__Global.BytesOfString("/Helv 0 Tf 0 g "),SBPDFCore.TPDFStringEncoding.seBinary);
                  }
                  // An empty MK dictionary is added only when the widget has none, so existing MK
                  // content is kept.
                  if (widget.GetItemByName("MK")==null) {
                    item=new SBPDFCore.TElPDFDictionary(FPDFFile);
                    widget.Add("MK",item);
                  }
                }
                else {
                  // An invisible widget has its appearance reset through ResetAnnotationAppearance
                  // instead of being built.
                  ResetAnnotationAppearance(ref ctx,widget);
                }
                // A new field goes into the page's Annots when it is visible, or when it is
                // invisible and bit 1 of Options is set. A reference to a missing object is
                // dropped and treated as absent, and an absent entry becomes a new array holding
                // fieldRef.
                if (sig.Invisible?(2&sig.Options)==2:true) {
                  if (fieldRef!=null&&ctx.Page!=null) {
                    item=((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Annots");
                    if (!(item is SBPDFCore.TElPDFRef)?false:!((item as SBPDFCore.TElPDFRef).Obj!=null)) {
                      ((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).RemoveItemByName("Annots");
                      item=null;
                    }
                    if (item==null) {
                      item=new SBPDFCore.TElPDFArray(FPDFFile);
                      (item as SBPDFCore.TElPDFArray).Add(fieldRef);
                      ((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).Add("Annots",item);
                    }
                    else {
                      // An Annots reference is replaced in the page dictionary by the array from
                      // CreateCopy, or by an empty array when the target is not an array, before
                      // fieldRef is appended.
                      if (item is SBPDFCore.TElPDFRef?(item as SBPDFCore.TElPDFRef).Obj!=null:false) {
                        item=(item as SBPDFCore.TElPDFRef).Obj.Obj;
                        if (item is SBPDFCore.TElPDFArray) {
                          newObj=(item as SBPDFCore.TElPDFArray).CreateCopy();
                        }
                        else {
                          newObj=new SBPDFCore.TElPDFArray(FPDFFile);
                        }
                        ((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).RemoveItemByName("Annots");
                        ((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).Add("Annots",newObj);
                        item=newObj;
                      }
                      // A direct Annots array is appended to, and its owner goes to XrefAdd when
                      // it is an indirect object.
                      if (item is SBPDFCore.TElPDFArray) {
                        (item as SBPDFCore.TElPDFArray).Add(fieldRef);
                        if (item.Parent!=null&&item.Parent is SBPDFCore.TElPDFIndirect) {
                          ((item as SBPDFCore.TElPDFArray).Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
                        }
                      }
                    }
                    if (item is SBPDFCore.TElPDFArray) {
                      (item as SBPDFCore.TElPDFArray).Between=(byte[])SBConstants.__Global.SpaceByteArray;
                    }
                  }
                  else if (ctx.Page!=null) {
                    // Even when nothing is appended, an Annots reference on a known page is
                    // replaced by an inline array in the same way.
                    item=((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Annots");
                    if (item is SBPDFCore.TElPDFRef&&(item as SBPDFCore.TElPDFRef).Obj!=null) {
                      item=(item as SBPDFCore.TElPDFRef).Obj.Obj;
                      if (item is SBPDFCore.TElPDFArray) {
                        newObj=(item as SBPDFCore.TElPDFArray).CreateCopy();
                      }
                      else {
                        newObj=new SBPDFCore.TElPDFArray(FPDFFile);
                      }
                      ((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).RemoveItemByName("Annots");
                      ((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).Add("Annots",newObj);
                      (newObj as SBPDFCore.TElPDFArray).Between=(byte[])SBConstants.__Global.SpaceByteArray;
                    }
                  }
                }
                // Rect is rewritten from the computed corners unless a preserved field uses
                // AutoPos, in which case its existing Rect stays; the page then goes to XrefAdd.
                if (sig.FPreserveFieldInfo?!sig.WidgetProps.AutoPos:true) {
                  if (widget.GetItemByName("Rect")!=null) {
                    widget.RemoveItemByName("Rect");
                  }
                  SBPDFCore.__Global.AddRealRectangleObjectToDictionary(widget,"Rect",left,bottom,right,top);
                }
                (ctx.Page as SBPDFCore.TElPDFIndirect).XrefAdd();
              }
              // PDF/UA struct-tree linking needs the catalog dictionary and a built widget;
              // fieldRef is null here for a reused field.
              if (FAutoUpdatePDFUAStructureTagging&&root is SBPDFCore.TElPDFDictionary&&widget!=null) {
                LinkSignatureToStructTree(ref ctx,root as SBPDFCore.TElPDFDictionary,sig,widget,fieldRef,pageInfo);
              }
              // For multi-page widgets, the same field reference is added to the Annots of every
              // other page selected in WidgetProps. processedAnnots records arrays that already
              // received it, seeded with the current page's array while its Annots is still a
              // reference, so an array shared by several pages gets the reference once.
              if (sig.WidgetProps.ShowOnMoreThanOnePage()) {
                processedAnnots=new SBLists.ArrayList();
                try {
                  item=((ctx.Page as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Annots");
                  if (item is SBPDFCore.TElPDFRef&&(item as SBPDFCore.TElPDFRef).Obj!=null) {
                    processedAnnots.Add((item as SBPDFCore.TElPDFRef).Obj.Obj);
                  }
                  for (idx=0; idx<=PageInfoCount-1; idx++) {
                    if (sig.WidgetProps[idx]) {
                      pageRef=this[idx].FPageObj;
                      pageRef=pageRef.Parent;
                      // The current page was handled above and is skipped here, as are pages
                      // stored as direct objects.
                      if (pageRef==ctx.Page) {
                        continue;
                      }
                      if (pageRef is SBPDFCore.TElPDFIndirect) {
                        if (fieldRef!=null) {
                          item=((pageRef as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Annots");
                          // A page without Annots gets a new array holding fieldRef; that array is
                          // not recorded in processedAnnots.
                          if (item==null) {
                            item=new SBPDFCore.TElPDFArray(FPDFFile);
                            (item as SBPDFCore.TElPDFArray).Add(fieldRef);
                            ((pageRef as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).Add("Annots",item);
                          }
                          else {
                            // As on the current page, a referenced Annots array is replaced by an
                            // inline copy before it is appended to.
                            if (item is SBPDFCore.TElPDFRef?(item as SBPDFCore.TElPDFRef).Obj!=null:false) {
                              item=(item as SBPDFCore.TElPDFRef).Obj.Obj;
                              if (item is SBPDFCore.TElPDFArray) {
                                newObj=(item as SBPDFCore.TElPDFArray).CreateCopy();
                              }
                              else {
                                newObj=new SBPDFCore.TElPDFArray(FPDFFile);
                              }
                              ((pageRef as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).RemoveItemByName("Annots");
                              ((pageRef as SBPDFCore.TElPDFIndirect).Obj as SBPDFCore.TElPDFDictionary).Add("Annots",newObj);
                              item=newObj;
                            }
                            found=processedAnnots.IndexOf(item);
                            if (item is SBPDFCore.TElPDFArray&&found<0) {
                              (item as SBPDFCore.TElPDFArray).Add(fieldRef);
                              if (item.Parent!=null&&item.Parent is SBPDFCore.TElPDFIndirect) {
                                ((item as SBPDFCore.TElPDFArray).Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
                              }
                              processedAnnots.Add(item);
                            }
                          }
                          if (item is SBPDFCore.TElPDFArray) {
                            (item as SBPDFCore.TElPDFArray).Between=(byte[])SBConstants.__Global.SpaceByteArray;
                          }
                        }
                        (pageRef as SBPDFCore.TElPDFIndirect).XrefAdd();
                      }
                    }
                  }
                }
                finally {
                  // The list is freed even when a page edit throws.
                  tmp=processedAnnots;
                  SBUtils.__Global.FreeAndNil(ref tmp);
                  processedAnnots=(SBLists.ArrayList)tmp;
                }
              }
              // Each pass records its field; a type-2 signature leaves after its first pass, and
              // other types repeat until the handler reports the last widget.
              fieldObjects.Add(sig.FObject);
              if (sig.SignatureType==2) {
                break;
              }
            } while (!lastWidget);
            // One signature dictionary is filled and made indirect, and each field collected in
            // the widget loop receives a V reference to it, so all widgets of this signature share
            // one value.
            if (!sig.FEmptyField) {
              sigDict=new SBPDFCore.TElPDFDictionary(FPDFFile);
              FillSignatureDictionary(ref ctx,sig,sigDict);
              CreateIndirectObject(sigDict,ref objNum,ref genNum);
              for (idx=0; idx<=fieldObjects.Count-1; idx++) {
                (fieldObjects[idx] as SBPDFCore.TElPDFDictionary).Add('V'.ToString(),CreateReference(objNum,genNum));
              }
              // Type-1 signatures have their byte ranges cleared.
              if (sig.SignatureType==1) {
                sig.ClearByteRanges();
              }
              else if (sig.SignatureType==2) {
                // For type 2 the catalog's Perms gets a DocMDP reference to the signature
                // dictionary; Perms is created as a direct dictionary when the catalog has none.
                perms=SBPDFCore.__Global.GetDictionaryObjectFromDictionary(root as SBPDFCore.TElPDFDictionary,"Perms",false);
                if (perms!=null) {
                  perms.Add("DocMDP",CreateReference(objNum,genNum));
                }
                else {
                  perms=new SBPDFCore.TElPDFDictionary(FPDFFile);
                  perms.Add("DocMDP",CreateReference(objNum,genNum));
                  (root as SBPDFCore.TElPDFDictionary).Add("Perms",perms);
                }
                // Every annotation on every page whose FT is not Sig and whose NM is missing or
                // empty receives a GUID string as NM, and its indirect wrapper goes to XrefAdd.
                for (idx=0; idx<=PageInfoCount-1; idx++) {
                  item=this[idx].FPageObj.GetItemByName("Annots");
                  item=SBPDFCore.__Global.UnwrapPDFObject(item);
                  if (item is SBPDFCore.TElPDFArray) {
                    for (pos=0; pos<=(int)((item as SBPDFCore.TElPDFArray).Count-1); pos++) {
                      annot=(item as SBPDFCore.TElPDFArray)[pos];
                      annot=SBPDFCore.__Global.UnwrapPDFObject(annot);
                      if (SBPDFCore.__Global.GetNameObjectFromDictionary(annot as SBPDFCore.TElPDFDictionary,"FT","",false)=="Sig") {
                        continue;
                      }
                      byte[] annotName=annot is SBPDFCore.TElPDFDictionary?SBPDFCore.__Global.GetStringObjectFromDictionary(annot as SBPDFCore.TElPDFDictionary,"NM",false):null;
                      if (annot is SBPDFCore.TElPDFDictionary&&(annotName==null||annotName.Length==0)) {
                        newObj=SBPDFCore.__Global.AddStringObjectToDictionary(annot as SBPDFCore.TElPDFDictionary,"NM",SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID()),SBPDFCore.TPDFStringEncoding.seBinary);
                        if ((annot as SBPDFCore.TElPDFDictionary).Parent is SBPDFCore.TElPDFIndirect) {
                          ((annot as SBPDFCore.TElPDFDictionary).Parent as SBPDFCore.TElPDFIndirect).XrefAdd();
                        }
                        // The new NM string goes to EncryptCallback when FSignAndEncrypt is set,
                        // or else when FDecrypted is set.
                        if (!FSignAndEncrypt?FDecrypted:true) {
                          EncryptCallback(newObj);
                        }
                      }
                    }
                  }
                }
              }
            }
            // Leaves the outer loop after the first uncalculated entry, whatever its type.
            break;
          }
        }
      }
      finally {
        // Runs on success and on any error thrown above, freeing the field list, the encoding
        // array in ctx and the signature name.
        tmp=fieldObjects;
        SBUtils.__Global.FreeAndNil(ref tmp);
        fieldObjects=(SBLists.ArrayList)tmp;
        SBUtils.__Global.ReleaseArray(ref ctx.EncodingDiff);
        SBUtils.__Global.ReleaseString(ref sigName);
      }
    }
  }
}

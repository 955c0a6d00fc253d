/*
 * Writes EDI output one segment at a time, inside a nesting of interchange (level 1), functional
 * group (level 2) and transaction (level 3) that currentLevel tracks. Callers open a level with a
 * Start...Header call, begin segments with StartSegment or x, fill them with element, component
 * and sub-component writes, and close levels with the Create...Footer calls. Opening a level first
 * closes any deeper open ones, and starting a segment flushes the one before it. FlushSegment
 * renders the pending segment through the handler from base.F(), passes the text and the encoding
 * setting to Pb.fo, writes the resulting bytes to the output stream, raises an output event, then
 * adds the configured line ending. PrepareOutput picks the output stream when a level opens from
 * level 0, and cs reads and writes settings by name.
 */
namespace ibe160C
{
   using System;
   using System.IO;

   internal sealed class EdiWriterEngine : Ivq {

    /// <summary>
    /// Line-ending choice used by WriteLineEnding: 0 adds nothing, 1 adds "\r", 2 adds "\n", and
    /// any other value adds "\r\n". SetSuffix only changes it while no interchange is open.
    /// </summary>
    private int suffixMode;

    /// <summary>
    /// Kept in the range 0 to 2 by SetFileWriteMode. PrepareOutput refuses some existing files when
    /// it is 0, and only 2 passes true as the second FileOutputStream argument.
    /// </summary>
    private int fileWriteMode;

    /// <summary>
    /// When close is true this finishes the output: any open levels are closed with their footers,
    /// and an owned stream is closed. Every exception, including an EdiEngineException from a
    /// footer, is caught and dropped here.
    /// </summary>
    public override void W(Boolean close) {
        try {
            if (close) {
                FinishOutput();
            }
        } catch (Exception) {

        }
    }

    public Boolean GetCrossFieldValidation() {
        return crossFieldValidation;
    }

    public void SetCrossFieldValidation(Boolean value) {
        crossFieldValidation = value;
    }

    public int GetFileWriteMode() {
        return fileWriteMode;
    }

    /// <summary>
    /// Any value outside 0..2 falls back to 0. For example, 5 or -1 both end up stored as 0.
    /// </summary>
    public void SetFileWriteMode(int value) {
        fileWriteMode = value;
        if (!(fileWriteMode < 0 ? false : fileWriteMode <= 2)) {
            fileWriteMode = 0;
        }
    }

    public Boolean GetTransactionOnly() {
        return transactionOnly;
    }

    public void SetTransactionOnly(Boolean value) {
        transactionOnly = value;
    }

    public Boolean GetIncludeEmptyElements() {
        return includeEmptyElements;
    }

    public void SetIncludeEmptyElements(Boolean value) {
        includeEmptyElements = value;
    }

    public Boolean GetExpandQualifierValues() {
        return expandQualifierValues;
    }

    public void SetExpandQualifierValues(Boolean value) {
        expandQualifierValues = value;
    }

    public string GetUNH2ControllingAgency() {
        return controllingAgency;
    }

    public void SetUNH2ControllingAgency(string value) {
        controllingAgency = value;
    }

    public string GetEncoding() {
        return encoding;
    }

    public void SetEncoding(string value) {
        encoding = value;
    }

    public string GetOutputFile() {
        return outputFile;
    }

    /// <summary>
    /// A new target file clears serviceStringWritten, so the next interchange header writes the
    /// service string again when IncludeUNA is on.
    /// </summary>
    public void SetOutputFile(string value) {
        outputFile = value;
        this.serviceStringWritten = false;
    }

    public int GetSuffix() {
        return suffixMode;
    }

    /// <summary>
    /// Ignored while currentLevel is not 0, so the line ending cannot change partway through an
    /// interchange.
    /// </summary>
    public void SetSuffix(int value) {
        if (currentLevel == 0) {
            suffixMode = value;
        }
    }

    public Boolean GetIncludeUNA() {
        return includeServiceString;
    }

    public void SetIncludeUNA(Boolean value) {
        includeServiceString = value;
    }

    /// <summary>
    /// Sets serviceStringWritten directly. Passing true keeps StartInterchangeHeader from writing
    /// the service string; passing false lets it write the string again.
    /// </summary>
    public void e(Boolean value) {
        this.serviceStringWritten = value;
    }

    /// <summary>
    /// Only has an effect under EDI standard 2 with a handler present. The handler is then cast to
    /// Iuv and the value is passed to its U method.
    /// </summary>
    public void Z(Boolean value) {
        if (!(base.GetEDIStandard() != 2 || base.F() == null)) {
            Iuv xmlSyntax = (Iuv)(object)base.F();
            xmlSyntax.U(value);
        }
    }

    /// <summary>
    /// If output goes to a MemoryOutputStream, its current bytes are first copied into outputData
    /// via d. This also works while an interchange is still open, not just after FinishOutput.
    /// </summary>
    public byte[] GetOutputDataB() {
        if (!(outputStream == null || !((object)outputStream is MemoryOutputStream))) {
            outputData.d(((MemoryOutputStream)(object)outputStream).x());
        }
        return outputData.e();
    }

    public Boolean GetCloseStreamAfterInterchange() {
        return closeStreamAfterInterchange;
    }

    public void SetCloseStreamAfterInterchange(Boolean value) {
        closeStreamAfterInterchange = value;
    }

    public void oo(Boolean value) {
        skipMemoryOutput = value;
    }

    /// <summary>
    /// Runs Reset, which clears output state and closes any stream. Encoding, IncludeUNA,
    /// TransactionOnly and the other option fields keep their values.
    /// </summary>
    public void DoReset() {
        Reset();
    }

    /// <summary>
    /// Writes out any pending segment, then calls EX on the stream. An IOException from EX is
    /// rethrown through Iul.wf.
    /// </summary>
    public void Flush() {
        Boolean skip = currentSegment == null ? true : false;
        if (!skip) {
            FlushSegment();
        }

        skip = outputStream == null ? true : false;
        if (!skip) {
            try {
                outputStream.EX();
            } catch (IOException ex) {
                throw Iul.wf(ex);
            }
        }
    }

    /// <summary>
    /// Closes everything still open (group, transaction, interchange) before starting, so calling
    /// this twice produces two complete interchanges. An EdiEngineException is reported through
    /// FireError in the finally block and then rethrown. Other exception types pass through without
    /// being reported.
    /// </summary>
    public void StartInterchangeHeader(string version) {
        EdiStandardHandler syntax = base.F();
        EdiEngineException failure = null;
        CloseLevelsAbove(0);
        try {
            PrepareOutput();

            // For standards other than 2, a segment delimiter equal to the zero char (the value
            // GetSegmentDelimiter returns), together with suffixMode 0, is rejected unless
            // syntax.pL() is positive. Without that check, segments would run together with
            // nothing between them.
            Boolean skip = base.GetEDIStandard() == 2 ? true : false;
            if (!skip) {
                skip = !(this.l().m() == 0 && suffixMode == 0) || syntax.pL() > 0 ? true : false;
                if (!skip) {
                    throw new EdiEngineException(1010, "Suffix is required when segment delimiter is empty.");
                }
            }

            syntax.QL(version);

            // The service string from syntax.ph() is written at most once per output target.
            // SetOutputFile, SetOutputStream, Reset and e(false) clear the flag.
            skip = !includeServiceString || this.serviceStringWritten ? true : false;
            if (!skip) {
                this.serviceStringWritten = true;
                WriteText(syntax.ph());
            }

            currentLevel = 1;

            // The interchange header segment is created only when syntax.pp() is true. It stays
            // pending as currentSegment until the next flush, so callers can still fill its
            // elements.
            skip = !syntax.pp() ? true : false;
            if (!skip) {
                interchangeHeader = segmentFactory.x();
                syntax.Qa(interchangeHeader);
                BeginSegment(interchangeHeader);
            }

            // groupCount is reset here, so CreateInterchangeFooter counts only the groups of this
            // interchange.
            groupCount = 0;
        } catch (EdiEngineException ex) {
            failure = ex;
        } finally {
            Boolean succeeded = failure == null ? true : false;
            if (!succeeded) {
                FireError(failure.U(), failure.w());
            }
        }

        Boolean noFailure = failure == null ? true : false;
        if (!noFailure) {
            throw failure;
        }
    }

    /// <summary>
    /// Closes any open group or transaction first, so a new group always follows the previous
    /// group's trailer. Errors are reported and rethrown in the same way as StartInterchangeHeader.
    /// </summary>
    public void StartFunctionalGroupHeader() {
        EdiEngineException failure = null;
        EdiStandardHandler syntax = base.F();
        CloseLevelsAbove(1);
        try {
            PrepareOutput();

            // The pending segment is flushed unless the level is 1 under standard 5 and
            // currentSegment.i() is not positive. In that case the interchange header is left
            // pending instead of being written.
            Boolean skip = currentSegment == null || currentLevel == 1 && base.GetEDIStandard() == 5 && !(currentSegment.i() > 0) ? true : false;
            if (!skip) {
                FlushSegment();
            }

            currentLevel = 2;
            groupHeader = segmentFactory.x();
            syntax.Qz(groupHeader);
            BeginSegment(groupHeader);
            // The new group starts with transactionCount at 0, and groupCount goes up by one. For
            // example, the third group opened in an interchange sets groupCount to 3.
            transactionCount = 0;
            groupCount++;
        } catch (EdiEngineException ex) {
            failure = ex;
        } finally {
            Boolean succeeded = failure == null ? true : false;
            if (!succeeded) {
                FireError(failure.U(), failure.w());
            }
        }

        Boolean noFailure = failure == null ? true : false;
        if (!noFailure) {
            throw failure;
        }
    }

    /// <summary>
    /// Closes any open transaction (but not the group) before opening the new one, so a transaction
    /// can sit inside a group or directly inside an interchange.
    /// </summary>
    public void StartTransactionHeader(string transactionId) {
        EdiEngineException failure = null;
        EdiStandardHandler syntax = base.F();
        CloseLevelsAbove(2);
        string message;
        try {
            PrepareOutput();

            Boolean skip = currentSegment == null || currentLevel == 1 && base.GetEDIStandard() == 5 && !(currentSegment.i() > 0) ? true : false;
            if (!skip) {
                FlushSegment();
            }

            transactionSchema = j(transactionId);

            // A missing schema is reported as error 1005 but does not stop the transaction. With
            // transactionSchema null, later segments are built by x without a schema lookup.
            skip = !(transactionSchema == null) ? true : false;
            if (!skip) {
                message = "Could not find schema for transaction set " + transactionId;
                FireError(1005, message);
            }

            // The level the transaction was opened from (1 or 2) is remembered here.
            // CreateTransactionFooter returns to it, and CreateInterchangeFooter uses it to decide
            // whether a group also needs closing.
            levelBeforeTransaction = currentLevel;
            currentLevel = 3;

            skip = !syntax.pX() ? true : false;
            if (!skip) {
                transactionHeader = segmentFactory.x();
                // The controlling agency setting is passed to the handler's own type when pg() is
                // 1 or 2. Other values skip this step.
                skip = !(syntax.pg() == 1) ? true : false;
                if (!skip) {
                    ((EdifactStandardHandler)(object)syntax).S(GetUNH2ControllingAgency());
                } else {
                    skip = !(syntax.pg() == 2) ? true : false;
                    if (!skip) {
                        ((Iuv)(object)syntax).r(GetUNH2ControllingAgency());
                    }
                }

                syntax.cB(transactionSchema, transactionId, transactionHeader);
                BeginSegment(transactionHeader);

                // The header counts as the first segment. For example, a header, three body
                // segments and the trailer give the trailer count 1 + 3 + 1 = 5.
                segmentCount = 1;
            } else {
                segmentCount = 0;
            }

            transactionCount++;
            // Each transaction starts with an empty loop stack, so loops never carry over from one
            // transaction to the next.
            loopStack = new EngineArrayList();
        } catch (EdiEngineException ex) {
            failure = ex;
        } finally {
            Boolean succeeded = failure == null ? true : false;
            if (!succeeded) {
                FireError(failure.U(), failure.w());
            }
        }

        Boolean noFailure = failure == null ? true : false;
        if (!noFailure) {
            throw failure;
        }
    }

    public void StartSegment(string segmentId) {
        x(segmentId, null, null, false);
    }

    /// <summary>
    /// TA1 segments may only be created at interchange level. Any other segment needs an open
    /// transaction, unless allowOutsideTransaction is true, which lets header-level segments be
    /// written outside a transaction.
    /// </summary>
    public void x(string segmentId, string displayName, string qualifier, Boolean allowOutsideTransaction) {
        EdifactSegment segmentSchema = null;
        EdiSegment segment = null;

        Boolean allowed = !segmentId.Equals("TA1") ? true : false;
        if (!allowed) {
            allowed = currentLevel == 1 ? true : false;
            if (!allowed) {
                throw Iul.ww("Cannot create a new TA1 segment before creating a interchange first.");
            }
        } else {
            allowed = currentLevel == 3 || allowOutsideTransaction ? true : false;
            if (!allowed) {
                throw Iul.ww("Cannot create a new segment before creating a transaction first.");
            }
        }

        allowed = currentSegment == null ? true : false;
        if (!allowed) {
            FlushSegment();
        }

        // With a transaction schema, the segment definition comes first from the transaction and
        // then from base.F().QW. If neither has it, Iul.wX(segmentId) is thrown before any segment
        // is begun, although the previous segment has already been flushed.
        allowed = transactionSchema == null ? true : false;
        if (!allowed) {
            segmentSchema = transactionSchema.F(segmentId);
            allowed = segmentSchema != null ? true : false;
            if (!allowed) {
                segmentSchema = base.F().QW(segmentId);
            }

            allowed = segmentSchema != null ? true : false;
            if (!allowed) {
                throw Iul.wX(segmentId);
            }

            segment = segmentFactory.x();
            segment.QL(segmentSchema);

            allowed = Iul.w(displayName) ? true : false;
            if (!allowed) {
                segment.QN(displayName);
            }

            allowed = Iul.w(qualifier) ? true : false;
            if (!allowed) {
                segment.QB(qualifier);
            }

            BeginSegment(segment);
        } else {
            segment = segmentFactory.x();
            // Without a schema, the segment gets segmentId as its name whenever Iul.w(displayName)
            // is true, and displayName otherwise.
            segment.QN(Iul.w(displayName) ? segmentId : displayName);

            allowed = Iul.w(qualifier) ? true : false;
            if (!allowed) {
                segment.QB(qualifier);
            }

            BeginSegment(segment);
        }

        // The count goes up for every segment started here, including TA1 and segments written
        // outside a transaction. The transaction trailer count is taken from this value.
        segmentCount++;
    }

    public void EndSegment() {
        FlushSegment();
    }

    /// <summary>
    /// Writes the transaction trailer only when a transaction is open and syntax.pR() is true. The
    /// count passed includes the trailer itself. The schema and header are cleared even when no
    /// trailer is written.
    /// </summary>
    public void CreateTransactionFooter() {
        FlushSegment();

        EdiStandardHandler syntax = base.F();
        Boolean skip = currentLevel != 3 || !syntax.pR() ? true : false;
        if (!skip) {
            segmentCount++;
            currentSegment = segmentFactory.x();
            syntax.cg(transactionSchema, transactionHeader, currentSegment, segmentCount);
            FlushSegment();
        }

        transactionSchema = null;
        transactionHeader = null;

        // In TransactionOnly mode the whole output is finished after each transaction and the
        // level drops to 0. Otherwise control returns to the interchange or group level saved in
        // levelBeforeTransaction.
        skip = GetTransactionOnly() ? true : false;
        if (!skip) {
            currentLevel = levelBeforeTransaction;
        } else {
            currentLevel = 0;
            FinishOutput();
        }
    }

    public void CreateFunctionalGroupFooter() {
        FlushSegment();

        // An open transaction is closed first. The level must then be exactly 2, otherwise this
        // throws "There is no open functional group". That also happens when the transaction had
        // been opened directly under the interchange.
        Boolean skip = !(currentLevel == 3) ? true : false;
        if (!skip) {
            CreateTransactionFooter();
        }

        skip = currentLevel == 2 ? true : false;
        if (!skip) {
            throw Iul.ww("There is no open functional group");
        }

        EdiStandardHandler syntax = base.F();
        // No group trailer is written when syntax.pg() is 5. The level still returns to 1 and the
        // group header is cleared.
        skip = syntax.pg() == 5 ? true : false;
        if (!skip) {
            currentSegment = segmentFactory.x();
            syntax.cJ(groupHeader, currentSegment, transactionCount);
            FlushSegment();
        }

        currentLevel = 1;
        groupHeader = null;
    }

    public void CreateInterchangeFooter() {
        FlushSegment();

        // At level 3, the open transaction is closed together with its group if it was opened from
        // level 2, and on its own otherwise. This leaves the engine at level 1, unless
        // TransactionOnly already dropped it to 0.
        Boolean skip = !(currentLevel == 2) ? true : false;
        if (!skip) {
            CreateFunctionalGroupFooter();
        } else {
            skip = !(currentLevel == 3) ? true : false;
            if (!skip) {
                skip = !(levelBeforeTransaction == 2) ? true : false;
                if (!skip) {
                    CreateFunctionalGroupFooter();
                } else {
                    CreateTransactionFooter();
                }
            }
        }

        EdiStandardHandler syntax = base.F();
        skip = currentLevel != 1 || !syntax.pV() ? true : false;
        if (!skip) {
            currentSegment = segmentFactory.x();
            // The trailer count is the number of groups. When no group was opened, the number of
            // transactions is used instead. For example, 4 transactions with no groups give 4, and
            // 2 groups give 2.
            syntax.cf(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
            FlushSegment();
        }

        currentLevel = 0;
        interchangeHeader = null;

        // FinishOutput runs after every interchange. It flushes the stream, and it closes the
        // stream if the engine owns it.
        FinishOutput();
    }

    /// <summary>
    /// With previousElement true this targets the element just closed by EndElement (elementIndex -
    /// 1). When the position is at or past currentSegment.i(), or no element exists there,
    /// pO(position) is called first, and the element is then fetched again before its value is set.
    /// </summary>
    public void b(string value, Boolean previousElement) {
        int position = previousElement ? elementIndex - 1 : elementIndex;

        Ivm element = null;
        Boolean skip = position >= currentSegment.i() ? true : false;
        if (!skip) {
            element = currentSegment.Qu(position);
        }

        skip = element != null ? true : false;
        if (!skip) {
            currentSegment.pO(position);
            element = currentSegment.Qu(position);
        }

        element.S(value);
    }

    /// <summary>
    /// Loops may only be started inside a transaction, and the pending segment is flushed before
    /// the name is pushed on the loop stack. Under standard 2, when this.g(loopName, "*") is
    /// non-zero, an opening tag with type="Loop" is written as raw text.
    /// </summary>
    public void oF(string loopName) {
        string text;

        Boolean skip = currentLevel == 3 ? true : false;
        if (!skip) {
            throw Iul.ww("Cannot start a loop before creating a transaction first.");
        }

        skip = currentSegment == null ? true : false;
        if (!skip) {
            FlushSegment();
        }

        loopStack.Add(loopName);

        skip = base.GetEDIStandard() != 2 || this.g(loopName, "*") == 0 ? true : false;
        if (!skip) {
            text = "<" + loopName + " type=\"Loop\">";
            WriteText(text);
        }
    }

    /// <summary>
    /// Throws when no loop is open. Otherwise it flushes, pops the last loop name, and under the
    /// same standard 2 condition as oF writes the matching closing tag.
    /// </summary>
    public void dx() {
        string loopName;

        Boolean skip = !(loopStack.j() == 0) ? true : false;
        if (!skip) {
            throw Iul.ww("No loop need to end.");
        }

        skip = currentSegment == null ? true : false;
        if (!skip) {
            FlushSegment();
        }

        loopName = (string)(loopStack.r());
        loopStack.y(loopStack.j() - 1);

        skip = base.GetEDIStandard() != 2 || this.g(loopName, "*") == 0 ? true : false;
        if (!skip) {
            WriteText("</" + loopName + ">");
        }
    }

    /// <summary>
    /// Opens the element at elementIndex, stores the value there, and closes it, which moves
    /// elementIndex forward by one. An element left open before this call is closed first by
    /// StartElement.
    /// </summary>
    public void WriteElementString(string value) {
        CheckSegmentStarted();
        StartElement();

        currentSegment.y(elementIndex, value);
        EndElement();
    }

    /// <summary>
    /// Moves past one element without a value, leaving that position empty in the segment.
    /// </summary>
    public void SkipElement() {
        CheckSegmentStarted();
        StartElement();
        EndElement();
    }

    /// <summary>
    /// Leaves a gap in the composite, because WriteComponentString increments before writing. For
    /// example, after StartElement componentIndex is -1; SkipComponent sets it to 0, and the next
    /// WriteComponentString writes at position 1.
    /// </summary>
    public void SkipComponent() {
        CheckSegmentStarted();
        componentIndex++;
        subComponentIndex = -1;
    }

    /// <summary>
    /// An element that is still open is closed first, which moves elementIndex forward before the
    /// new one opens.
    /// </summary>
    public void StartElement() {
        CheckSegmentStarted();

        IvA elementSchema;
        Boolean skip = !elementOpen ? true : false;
        if (!skip) {
            EndElement();
        }

        elementSchema = currentSegment.QW(elementIndex);
        // The position is rejected only when the segment has a schema (w() is not null) and no
        // element is defined at elementIndex. Segments without a schema accept any position.
        skip = elementSchema != null || currentSegment.w() == null ? true : false;
        if (!skip) {
            throw new EdiEngineException(1010, "Transaction schema does not include a data element at position " + elementIndex);
        }

        // The component and sub-component indexes start at -1, so the first write at each level
        // lands on position 0.
        componentIndex = -1;
        subComponentIndex = -1;
        elementOpen = true;
    }

    public void EndElement() {
        CheckSegmentStarted();

        if (elementOpen) {
            elementIndex++;
            elementOpen = false;
        }
    }

    public void RepeatElement() {
        CheckSegmentStarted();

        EdiStandardHandler syntax = base.F();
        Boolean supported = syntax.pQ() ? true : false;
        if (!supported) {
            throw new EdiEngineException(1010, "The current EDI standard/version does not support repeatable elements.");
        }

        // The repetition char (the value GetRepetitionChar returns) must not be the zero char,
        // otherwise repeats would have no separator.
        supported = !(this.l().S() == 0) ? true : false;
        if (!supported) {
            throw new EdiEngineException(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
        }

        // Once the element has been closed, elementIndex has already moved past it. Stepping back
        // one makes the repeat apply to that same element, and the next StartElement then reopens
        // it without advancing.
        if (!elementOpen) {
            elementIndex--;
        }

        Ivm element = currentSegment.Qu(elementIndex);
        element.gC();

        componentIndex = -1;
        subComponentIndex = -1;
    }

    public void WriteComponentString(string value) {
        CheckSegmentStarted();

        if (!elementOpen) {
            throw new EdiEngineException(1010, "StartElement must be called before calling WriteComponentString.");
        }

        // The component index goes up before the write, and the sub-component index is reset so
        // that sub-components of this component start again at 0.
        currentSegment.e(elementIndex, componentIndex = componentIndex + 1, value);
        subComponentIndex = -1;
    }

    public void ol(string value) {
        CheckSegmentStarted();

        if (!elementOpen) {
            throw new EdiEngineException(1010, "StartElement must be called before calling WriteComponentString.");
        }

        // Writes into the current component at the next sub-component position. It needs a
        // component already written or skipped, because componentIndex is not moved here.
        currentSegment.r(elementIndex, componentIndex, subComponentIndex = subComponentIndex + 1, value);
    }

    /// <summary>
    /// Writes caller-supplied text as a whole transaction, with a line ending added by WriteText.
    /// This is refused while a transaction is open. It does not open the output, and it adds to
    /// transactionCount without touching segmentCount.
    /// </summary>
    public void WriteTransaction(string text) {
      FlushSegment();
      Boolean inTransaction = currentLevel == 3 ? true : false;
      if (!inTransaction)
      {
         transactionSchema = null;
         transactionHeader = null;

         WriteText(text);
         transactionCount++;
      }
      else
      {
         throw Iul.ww("Cannot write a new transaction until the previous one has been closed.");
      }
    }

    /// <summary>
    /// The engine owns a caller-supplied stream only when CloseStreamAfterInterchange is set. The
    /// choice is made when PrepareOutput next runs.
    /// </summary>
    public void SetOutputStream(EngineStream stream) {
        outputStream = stream;
        this.serviceStringWritten = false;
    }

    /// <summary>
    /// Each branch matches a setting name with setting.w. When setting.r() is true the current
    /// value is returned as text; C# renders booleans as "True" or "False". Otherwise the value is
    /// applied and the method returns "". Delimiter and suffix setters do nothing while a level is
    /// open. Names not handled here go to base.cs.
    /// </summary>
    protected internal override string cs(qz setting) {
      Boolean skip = !setting.w("ElementDelimiter") ? true : false;
      if(!skip)
      {
         skip = !setting.r() ? true : false;
         if(!skip)
         {
            return "" + GetElementDelimiter() +"";
            
         }
         this.SetElementDelimiter(v(setting)); 
         
      }
      else{
             
      skip = !setting.w("SegmentDelimiter") ? true : false;
         if(!skip)
         {
            skip = !setting.r() ? true : false;
            if(!skip)
            {
               return "" + GetSegmentDelimiter() +"";
               
            }
            this.SetSegmentDelimiter(o(setting, true)); 
            
         }
         else{
             
         skip = !setting.w("ComponentDelimiter") ? true : false;
            if(!skip)
            {
               skip = !setting.r() ? true : false;
               if(!skip)
               {
                  return "" + GetComponentDelimiter() +"";
                  
               }
               this.SetComponentDelimiter(v(setting)); 
               
            }
            else{
             
            skip = !setting.w("ReleaseChar") ? true : false;
               if(!skip)
               {
                  skip = !setting.r() ? true : false;
                  if(!skip)
                  {
                     return "" + GetReleaseChar() +"";
                     
                  }
                  this.SetReleaseChar(v(setting)); 
                  
               }
               else{
             
               skip = !setting.w("RepetitionChar") ? true : false;
                  if(!skip)
                  {
                     skip = !setting.r() ? true : false;
                     if(!skip)
                     {
                        return "" + GetRepetitionChar() +"";
                        
                     }
                     this.SetRepetitionChar(v(setting)); 
                     
                  }
                  else{
             
                  skip = !setting.w("IncludeUNA") ? true : false;
                     if(!skip)
                     {
                        skip = !setting.r() ? true : false;
                        if(!skip)
                        {
                           return "" + GetIncludeUNA() +"";
                           
                        }
                        this.SetIncludeUNA(setting.x()); 
                        
                     }
                     else{
             
                     skip = !setting.w("EdifactSyntaxVersion") ? true : false;
                        if(!skip)
                        {
                           skip = !setting.r() ? true : false;
                           if(!skip)
                           {
                              return "" + GetSyntaxVersion() +"";
                              
                           }
                           this.SetSyntaxVersion(setting.m()); 
                           
                        }
                        else{
             
                        skip = !setting.w("SegmentSuffix") ? true : false;
                           if(!skip)
                           {
                              skip = !setting.r() ? true : false;
                              if(!skip)
                              {
                                 return "" + GetSuffix() +"";
                                 
                              }
                              this.SetSuffix(setting.m()); 
                              
                           }
                           else{
             
                           skip = !setting.w("encoding") ? true : false;
                              if(!skip)
                              {
                                 skip = !setting.r() ? true : false;
                                 if(!skip)
                                 {
                                    return GetEncoding();
                                    
                                 }
                                 this.SetEncoding(setting.U()); 
                                 
                              }
                              else{
             
                              skip = !setting.w("CloseStreamAfterInterchange") ? true : false;
                                 if(!skip)
                                 {
                                    skip = !setting.r() ? true : false;
                                    if(!skip)
                                    {
                                       return "" + GetCloseStreamAfterInterchange() +"";
                                       
                                    }
                                    this.SetCloseStreamAfterInterchange(setting.x()); 
                                    
                                 }
                                 else{
             
                                 skip = !setting.w("CrossFieldValidationEnabled") ? true : false;
                                    if(!skip)
                                    {
                                       skip = !setting.r() ? true : false;
                                       if(!skip)
                                       {
                                          return "" + GetCrossFieldValidation() +"";
                                          
                                       }
                                       this.SetCrossFieldValidation(setting.x()); 
                                       
                                    }
                                    else{
             
                                    skip = !setting.w("TransactionOnly") ? true : false;
                                       if(!skip)
                                       {
                                          skip = !setting.r() ? true : false;
                                          if(!skip)
                                          {
                                             return "" + GetTransactionOnly() +"";
                                             
                                          }
                                          this.SetTransactionOnly(setting.x()); 
                                          
                                       }
                                       else{
             
                                       skip = !setting.w("IncludeEmptyElements") ? true : false;
                                          if(!skip)
                                          {
                                             skip = !setting.r() ? true : false;
                                             if(!skip)
                                             {
                                                return "" + GetIncludeEmptyElements() +"";
                                                
                                             }
                                             this.SetIncludeEmptyElements(setting.x()); 
                                             
                                          }
                                          else{
             
                                          skip = !setting.w("ExpandQualifierValues") ? true : false;
                                             if(!skip)
                                             {
                                                skip = !setting.r() ? true : false;
                                                if(!skip)
                                                {
                                                   return "" + GetExpandQualifierValues() +"";
                                                   
                                                }
                                                this.SetExpandQualifierValues(setting.x()); 
                                                
                                             }
                                             else{
             
                                             skip = !setting.w("UNH2ControllingAgency") ? true : false;
                                                if(!skip)
                                                {
                                                   skip = !setting.r() ? true : false;
                                                   if(!skip)
                                                   {
                                                      return GetUNH2ControllingAgency();
                                                      
                                                   }
                                                   this.SetUNH2ControllingAgency(setting.U()); 
                                                }
                                                else{
                                                   return base.cs(setting); 
                                                }
                                             }
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
      }
      return "";
    }

    /// <summary>
    /// When both the element and the segment have schemas, elementIndex is moved forward until the
    /// schema at that position matches (ku) the element's schema. Iul.wX(element.e()) is thrown
    /// when the index reaches segmentSchema.j(). This lets the writer skip optional positions that
    /// were not supplied.
    /// </summary>
    public void S(Ivm element, string value) {
        var segmentSchema = currentSegment.w();
        var elementSchema = element.v();
        if (!(elementSchema == null || segmentSchema == null))
        {
            var position = currentSegment.QW(elementIndex);
            while (!position.ku(elementSchema))
            {
                elementIndex = elementIndex + 1;
                if (elementIndex >= segmentSchema.j())
                {
                    throw Iul.wX(element.e());
                }
                position = currentSegment.QW(elementIndex);
            }
        }

        // A simple element is written once when QM() is 0 or less. Otherwise each repeat is
        // selected with o(repeat) and written, with RepeatElement before every repeat after the
        // first. For example, QM() of 3 gives three writes and two repeat markers.
        if (!element.Qe())
        {
            var repeatCount = element.QM();
            if (repeatCount <= 0)
            {
                WriteElementString(element.i());
            }
            else
            {
                int repeat;
                for (repeat = 0; repeat < repeatCount; repeat++)
                {
                    element.o(repeat);
                    if (repeat > 0)
                    {
                        RepeatElement();
                    }
                    WriteElementString(element.i());
                }
            }
        }
        else
        {
            var repeatCount = element.QM();
            if (repeatCount <= 0)
            {
                StartElement();
                var components = element.C();
                // A composite without components is written as a single component holding the
                // element's own text.
                if (components == null || components.e() <= 0)
                {
                    WriteComponentString(element.i());
                }
                else
                {
                    for (int componentPos = 0; componentPos < components.e(); componentPos++)
                    {
                        var component = components.q(componentPos);
                        var hasSubComponents = component.A();
                        // A component with sub-components (A() true) is written as an empty
                        // component, then filled through ol. If r() is 0 or less, the component's
                        // own text becomes its only sub-component.
                        WriteComponentString(hasSubComponents ? "" : component.l());

                        if (hasSubComponents)
                        {
                            var subCount = component.r();
                            if (subCount <= 0)
                            {
                                ol(component.l());
                            }
                            else
                            {
                                for (int subPos = 0; subPos < ((IvP)component).e(); subPos++)
                                {
                                    var subComponent = component.q(subPos);
                                    ol(subComponent.l());
                                }
                            }
                        }
                    }
                }

                EndElement();
            }
            else
            {
                // With repeats, the element is opened once. RepeatElement does not step back while
                // the element is open, so every repeat goes into the same element, and one
                // EndElement closes it.
                StartElement();
                for (int repeat = 0; repeat < repeatCount; repeat++)
                {
                    element.o(repeat);
                    if (repeat > 0)
                    {
                        RepeatElement();
                    }

                    var components = element.C();
                    if (components == null || components.e() <= 0)
                    {
                        WriteComponentString(element.i());
                    }
                    else
                    {
                        for (int componentPos = 0; componentPos < components.e(); componentPos++)
                        {
                            var component = components.q(componentPos);
                            var hasSubComponents = component.A();
                            WriteComponentString(hasSubComponents ? "" : component.l());

                            if (hasSubComponents)
                            {
                                var subCount = component.r();
                                if (subCount <= 0)
                                {
                                    ol(component.l());
                                }
                                else
                                {
                                    for (int subPos = 0; subPos < ((IvP)component).e(); subPos++)
                                    {
                                        var subComponent = component.q(subPos);
                                        ol(subComponent.l());
                                    }
                                }
                            }
                        }
                    }
                }

                EndElement();
            }
        }

        // The value is then set on the element just written, at elementIndex - 1 because
        // EndElement has already advanced the index.
        b(value, true);
    }

    /// <summary>
    /// Clears file, suffix, loop and buffer state and calls SetSchemaFormat(0). It then closes any
    /// stream, whoever owns it, ignoring an IOException from EV, and drops the reference.
    /// </summary>
    private void Reset() {
        suffixMode = 0;
        fileWriteMode = 0;
        serviceStringWritten = false;
        levelBeforeTransaction = 0;
        transactionSchema = null;
        loopStack = null;
        outputFile = "";

        outputData.C();

        SetSchemaFormat(0);
        ResetState();

        if (outputStream != null) {
            try {
                outputStream.EV();
            } catch (IOException) {

            }

            outputStream = null;
        }
    }

    /// <summary>
    /// Clears the level, counters, pending segment and header segments so a new output starts at
    /// zero. Options and the output target stay as they are.
    /// </summary>
    private void ResetState() {
        currentLevel = 0;
        segmentSequence = 0;
        segmentCount = 0;
        groupCount = 0;
        transactionCount = 0;

        currentSegment = null;
        groupHeader = null;
        interchangeHeader = null;
        transactionHeader = null;

        elementIndex = 0;
        componentIndex = 0;
        subComponentIndex = 0;
        elementOpen = false;
    }

    protected internal char GetComponentDelimiter() {
        return this.l().b();
    }

    /// <summary>
    /// Like the other delimiter setters, this only takes effect while no level is open, so a
    /// document never mixes delimiters.
    /// </summary>
    protected internal void SetComponentDelimiter(char value) {
        if (currentLevel == 0) {
            this.l().C(value);
        }
    }

    protected internal char GetElementDelimiter() {
        return this.l().i();
    }

    protected internal void SetElementDelimiter(char value) {
        if (currentLevel == 0) {
            this.l().P(value);
        }
    }

    protected internal char GetSegmentDelimiter() {
        return this.l().m();
    }

    protected internal void SetSegmentDelimiter(char value) {
        if (currentLevel == 0) {
            this.l().S(value);
        }
    }

    protected internal char GetRepetitionChar() {
        return this.l().S();
    }

    protected internal void SetRepetitionChar(char value) {
        if (currentLevel == 0) {
            this.l().b(value);
        }
    }

    protected internal char GetReleaseChar() {
        return this.l().y();
    }

    protected internal void SetReleaseChar(char value) {
        if (currentLevel == 0) {
            this.l().T(value);
        }
    }

    /// <summary>
    /// Only standard 1 has a syntax version; its handler is cast to EdifactStandardHandler. For
    /// every other standard the getter returns 0 and the setter does nothing.
    /// </summary>
    private int GetSyntaxVersion() {
        if (base.GetEDIStandard() == 1) {
            return ((EdifactStandardHandler)(object)base.F()).U();
        }
        return 0;
    }

    private void SetSyntaxVersion(int value) {
        if (base.GetEDIStandard() == 1) {
            ((EdifactStandardHandler)(object)base.F()).w(value);
        }
    }

    /// <summary>
    /// Runs only when no level is open, so it runs once per interchange, or per group or
    /// transaction opened at level 0. Error 306 is thrown when a file name is set, FileWriteMode is
    /// 0, and Iul.wv(outputFile) returns true.
    /// </summary>
    private void PrepareOutput() {
        Boolean skip = currentLevel == 0 ? true : false;
        if (!skip) {
            return;
        }

        skip = !(outputFile.Length > 0 && GetFileWriteMode() == 0) || !Iul.wv(outputFile) ? true : false;
        if (!skip) {
            throw new EdiEngineException(306, "File \"" + outputFile + "\" exists and FileWriteMode is not set to overwrite or append.");
        }

        // Counters and header segments restart for each new output, before the stream is chosen.
        ResetState();

        ownsStream = false;

        // Stream choice: a caller stream is kept, otherwise a file stream is opened when
        // outputFile is set, otherwise a MemoryOutputStream is used unless skipMemoryOutput is on.
        // A stream the engine creates is always owned. With no stream at all, data still reaches
        // listeners through oI.
        skip = outputStream != null ? true : false;
        if (!skip) {
            skip = outputFile.Length <= 0 ? true : false;
            if (!skip) {
                try {
                    outputStream = new FileOutputStream(outputFile, GetFileWriteMode() == 2);
                } catch (FileNotFoundException ex) {
                    throw new EdiEngineException(306, "An I/O exception has occurred: " + EdiEngineException.G(ex));
                }
            } else {
                skip = skipMemoryOutput;
                if (!skip) {
                    outputStream = new MemoryOutputStream();
                }
            }
            ownsStream = true;
        } else {
            ownsStream = closeStreamAfterInterchange;
        }
    }

    /// <summary>
    /// Closes any open levels, then flushes. Only an owned stream is closed and released. An
    /// in-memory stream's bytes are copied to outputData before closing, so GetOutputDataB() can still return
    /// them afterwards.
    /// </summary>
    private void FinishOutput() {
        // Any levels still open get their footers first. This is a no-op when called from
        // CreateInterchangeFooter, which has already set the level to 0.
        CloseLevelsAbove(0);

        try {
            Boolean skip = outputStream == null ? true : false;
            if (!skip) {
                outputStream.EX();
                skip = !ownsStream ? true : false;
                if (!skip) {
                    skip = !((object)outputStream is MemoryOutputStream) ? true : false;
                    if (!skip) {
                        outputData.d(((MemoryOutputStream)(object)outputStream).x());
                    }

                    outputStream.EV();
                    outputStream = null;
                }
            }
        } catch (IOException) {
            // Any IOException from flushing, copying or closing is reported as error 306 and its
            // details are dropped.
            throw new EdiEngineException(306, "Error writing data.");
        }
    }

    /// <summary>
    /// Each CloseCurrentLevel call lowers currentLevel through a footer method, which is what ends
    /// the loop. For example, from level 3 with a group open, CloseLevelsAbove(0) writes the
    /// transaction, group and interchange trailers in that order.
    /// </summary>
    private void CloseLevelsAbove(int level) {
        while (currentLevel > level) {
            CloseCurrentLevel();
        }
    }

    private void CheckSegmentStarted() {
        if (currentSegment == null) {
            throw new EdiEngineException(1010, "A new segment must be started before writing elements or components to it.");
        }
    }

    /// <summary>
    /// Levels other than 1 to 3 leave currentLevel unchanged here.
    /// </summary>
    private void CloseCurrentLevel() {
        FlushSegment();

        switch (currentLevel) {
            case 1:
                CreateInterchangeFooter();
                break;
            case 2:
                CreateFunctionalGroupFooter();
                break;
            case 3:
                CreateTransactionFooter();
                break;
        }
    }

    /// <summary>
    /// Under standard 2, the text is rendered by the Iuv handler with a per-segment line ending:
    /// "\r" for suffix 1, "\n" for 2, none for 0 and "\r\n" otherwise. WriteLineEnding then adds
    /// its own ending too. Other standards render through the segment's P method with the
    /// delimiters from l().
    /// </summary>
    private void FlushSegment() {
        var writer = new TextBuilder();
        string lineEnding = "";
        Iuv xmlSyntax = null;
        int headerFlag = 0;

        try {
            byte[] data;

            Boolean skip = currentSegment == null ? true : false;
            if (!skip) {
                FinalizeHeaderSegment();

                // Validation runs only when base.GetStrictValidation() is non-zero. Cross-field checks run only
                // after the per-segment validation, and only when GetCrossFieldValidation() is set.
                skip = base.GetStrictValidation() == 0 ? true : false;
                if (!skip) {
                    currentSegment.S(this, true);
                    skip = !GetCrossFieldValidation() ? true : false;
                    if (!skip) {
                        currentSegment.pg(this);
                    }
                }

                skip = !(base.GetEDIStandard() == 2) ? true : false;
                if (!skip) {
                    skip = !(suffixMode == 1) ? true : false;
                    if (!skip) {
                        lineEnding = "\r";
                    } else {
                        skip = !(suffixMode == 2) ? true : false;
                        if (!skip) {
                            lineEnding = "\n";
                        } else {
                            skip = suffixMode == 0 ? true : false;
                            if (!skip) {
                                lineEnding = "\r\n";
                            }
                        }
                    }

                    xmlSyntax = (Iuv)(object)base.F();
                    xmlSyntax.e(base.GetUseXMLComments());
                    xmlSyntax.P(currentSegment, lineEnding, GetIncludeEmptyElements(), GetExpandQualifierValues(), writer);
                } else if (base.GetEDIStandard() == 5) {
                    // Under standard 5, headerFlag becomes 1 when Iul.T holds for the segment tag
                    // and the expected name at the current level: "FHS" at 1, "BHS" at 2 or "MSH"
                    // at 3. The flag is passed to P.
                    if ((currentLevel == 1 && Iul.T(currentSegment.T(), "FHS")) || (currentLevel == 2 && Iul.T(currentSegment.T(), "BHS")) || (currentLevel == 3 && Iul.T(currentSegment.T(), "MSH")))
                    {
                        headerFlag = 1;
                    }

                    currentSegment.P(l(), headerFlag, GetIncludeEmptyElements(), writer);
                } else {
                    currentSegment.P(l(), headerFlag, GetIncludeEmptyElements(), writer);
                }

                data = Pb.fo(writer.H(), GetEncoding());

                if (outputStream != null) {
                    outputStream.cz(data);
                }

                // Listeners receive the same bytes that went to the stream, and also receive them
                // when there is no stream.
                oI(data);

                currentSegment = null;

                WriteLineEnding();
            }
        } catch (IOException ex) {
            throw Iul.wf(ex);
        } finally {
            // The pending segment and its indexes are cleared even on failure, so a segment that
            // fails validation or writing is dropped instead of being retried by the next flush.
            currentSegment = null;
            elementIndex = 0;
            componentIndex = -1;
            subComponentIndex = -1;
        }
    }

    /// <summary>
    /// Only the interchange, group or transaction header segments are passed to base.F().ps before
    /// being written. Body segments skip this step.
    /// </summary>
    private void FinalizeHeaderSegment() {
        if (!(currentSegment != interchangeHeader && currentSegment != groupHeader && currentSegment != transactionHeader)) {
            base.F().ps(currentSegment);
        }
    }

    /// <summary>
    /// Each segment gets the next value of segmentSequence. This counter is reset only by
    /// ResetState, so it keeps rising across transactions and groups within one output.
    /// </summary>
    private void BeginSegment(EdiSegment segment) {
        currentSegment = segment;
        subComponentIndex = -1;
        componentIndex = -1;
        elementIndex = 0;
        elementOpen = false;
        segment.QI(segmentSequence++);
    }

    private void WriteText(string text) {
        byte[] data = Pb.fo(text, GetEncoding());
        WriteBytes(data, 0, data.Length);
    }

    /// <summary>
    /// Empty or null data is ignored completely, with no line ending and no event. Otherwise the
    /// data goes to the stream if there is one, then to listeners, followed by the configured line
    /// ending.
    /// </summary>
    private void WriteBytes(byte[] data, int offset, int count) {
        try {
            Boolean skip = data == null || count <= 0 ? true : false;
            if (!skip) {
                skip = outputStream == null ? true : false;
                if (!skip) {
                    outputStream.Q(data, offset, count);
                }
                oI(data);
                WriteLineEnding();
            }
        } catch (IOException ex) {
            throw Iul.wf(ex);
        }
    }

    /// <summary>
    /// suffixMode 0 writes nothing, 1 writes "\r", 2 writes "\n", and any other value writes
    /// "\r\n". Each ending goes both to the stream and to listeners.
    /// </summary>
    private void WriteLineEnding() {
        byte[] data;

        Boolean skip = !(suffixMode == 1) ? true : false;
        if (!skip) {
            data = Pb.fo("\r", GetEncoding());
        } else {
            skip = !(suffixMode == 2) ? true : false;
            if (!skip) {
                data = Pb.fo("\n", GetEncoding());
            } else {
                skip = !(suffixMode == 0) ? true : false;
                if (!skip) {
                    return;
                }
                data = Pb.fo("\r\n", GetEncoding());
            }
        }

        skip = outputStream == null ? true : false;
        if (!skip) {
            outputStream.cz(data);
        }

        oI(data);
    }

    /// <summary>
    /// Errors are only passed on to the event sink. Without one they are dropped, and the thrown
    /// exception stays the caller's only signal.
    /// </summary>
    public override void FireError(int code, string message) {
        if (events != null) {
            events.FireError(code, message);
        }
    }

    /// <summary>
    /// Forwards the warning to p, dropping technicalErrorCode.
    /// </summary>
    public override void c(int code, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string elementPosition, string componentPosition, int errorCode) {
        p(code, message, segmentNumber, segmentTag, elementPosition, componentPosition, errorCode);
    }

    public void p(int code, string message, int segmentNumber, string segmentTag, string elementPosition, string componentPosition, int errorCode) {
        if (events != null) {
            events.FireWarning(code, message, segmentNumber, segmentTag, elementPosition, componentPosition, errorCode);
        }
    }

    public void oI(byte[] data) {
        if (events != null) {
            events.FireOutput(data);
        }
    }

      /// <summary>
      /// Nesting depth: 0 none, 1 interchange, 2 functional group, 3 transaction. Delimiter and
      /// suffix setters only act at 0.
      /// </summary>
      private int currentLevel;
      private int levelBeforeTransaction;
      private int groupCount;
      private int transactionCount;
      private int segmentCount;
      private int segmentSequence;
      /// <summary>
      /// elementIndex is the position of the next element to open. componentIndex and
      /// subComponentIndex hold the last position written and sit at -1 before the first write.
      /// </summary>
      private int elementIndex;
      private int componentIndex;
      private int subComponentIndex;
      private Boolean elementOpen;
      private EngineArrayList loopStack;
      private EdiSegment currentSegment;
      private EdiSegment interchangeHeader;
      private EdiSegment groupHeader;
      private EdiSegment transactionHeader;
      private EdifactMessageDescriptor transactionSchema;
      private Boolean includeServiceString;
      private Boolean transactionOnly;
      private Boolean includeEmptyElements;
      private Boolean expandQualifierValues;
      private string controllingAgency;
      private string encoding;
      private Boolean crossFieldValidation;
      private Boolean skipMemoryOutput;

      /// <summary>
      /// True once the service string has been written to the current output target. It stops a
      /// second copy from being written.
      /// </summary>
      private Boolean serviceStringWritten = false;
      /// <summary>
      /// Holds bytes copied from an in-memory stream, so GetOutputDataB can return them after
      /// FinishOutput has closed that stream.
      /// </summary>
      private TextValue outputData = new TextValue();
      private IlC segmentFactory = new IlC();
      private EngineStream outputStream = null;
      /// <summary>
      /// When true, FinishOutput closes the stream and drops it. When false, the stream is only
      /// flushed and stays assigned.
      /// </summary>
      private Boolean ownsStream = false;
      private string outputFile = "";
      private Ivt events = null;
      private Boolean closeStreamAfterInterchange = false;

      /// <summary>
      /// Events are sent only when eventSink is an Ivt; otherwise every event is silently skipped.
      /// Reset runs before the option defaults are set, so the defaults below (ASCII encoding,
      /// service string on, empty elements included, agency "UN") apply to the new engine.
      /// </summary>
      public EdiWriterEngine(object eventSink, object settings) : base(settings) {
         if(!(eventSink == null || !(eventSink is Ivt))) {
            events = (Ivt) eventSink;
         }
         Reset();
         encoding = "ascii";
         includeServiceString = true;
         transactionOnly = false;
         includeEmptyElements = true;
         expandQualifierValues = false;
         controllingAgency = "UN";
         crossFieldValidation = false;
         closeStreamAfterInterchange = false;
         skipMemoryOutput = false;
      }
   }
}

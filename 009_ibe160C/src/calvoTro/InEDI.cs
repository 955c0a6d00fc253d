/*
 * Builds EDI output one piece at a time, and names and writes log files. EdiWriterEngine tracks
 * nesting in a numeric state: 0 is nothing open, 1 is an interchange, 2 is a functional group and
 * 3 is a transaction. Each Start call first closes any deeper open level. Segments are assembled
 * in currentSegment, and FlushSegment encodes and writes each one when the next segment or level
 * begins, so callers must start a segment before writing elements or components to it. EdiLogFile
 * picks a free log file name from a pattern with %-parameters and copies logged bytes to that file
 * and to an optional sink.
 */
using System;
using System.IO;

namespace calvoTro
{
	internal sealed class EdiWriterEngine : XuV
	{
		/// <summary>
		/// Line ending written after every write: 0 writes none, 1 writes "\r", 2 writes "\n", and
		/// any other value writes "\r\n".
		/// </summary>
		private int segmentSuffix;
		private int fileWriteMode;
		private bool unaWritten;
		/// <summary>
		/// Nesting level 0 to 3; CloseTo relies on the numeric order, so a higher value must always
		/// mean a deeper level.
		/// </summary>
		private int state;
		/// <summary>
		/// Level that was open when the current transaction started (1 or 2), restored by
		/// EndTransaction and used by EndInterchange to decide whether a group must also be closed.
		/// </summary>
		private int stateBeforeTransaction;
		private int groupCount;
		private int transactionCount;
		/// <summary>
		/// Segments in the current transaction, counting the header and the trailer; it becomes the
		/// trailer's first element.
		/// </summary>
		private int segmentCount;
		/// <summary>
		/// Running number stamped on each segment by BeginSegment; ResetState sets it back to 0
		/// only when a new output begins.
		/// </summary>
		private int segmentNumber;
		private int elementIndex;
		private int componentIndex;
		/// <summary>
		/// True between StartElement and EndElement; it guards elementIndex against being advanced
		/// twice.
		/// </summary>
		private bool elementOpen;
		private Xwa currentSegment;
		private Xwa interchangeHeader;
		private Xwa groupHeader;
		private Xwa transactionHeader;
		private Xaf transactionSchema;
		private bool includeUna;
		private bool transactionOnly;
		private bool includeEmptyElements;
		private bool crossFieldValidation;
		private fg fileName = new fg();
		private fg outputData = new fg();
		private fO loopStack = new fO();
		private Xwp segmentFactory = new Xwp();
		private pX outputStream = null;
		/// <summary>
		/// When true, FinishOutput releases outputStream and clears it; PrepareOutput sets it for
		/// each new output.
		/// </summary>
		private bool ownsStream = false;
		private Xud owner = null;
		private fg unh2ControllingAgency = new fg();
		private fg encoding = new fg();
		private bool closeStreamAfterInterchange = false;

		public EdiWriterEngine(object caller, object parent) : base(parent)
		{
			// Only an Xud caller becomes the owner; with any other caller, errors, warnings and
			// output events are dropped silently.
			if (caller != null && caller is Xud)
			{
				owner = (Xud)caller;
			}
			ResetAll();
			encoding.N("ascii");
			includeUna = true;
			transactionOnly = false;
			includeEmptyElements = true;
			unh2ControllingAgency.N("UN");
			crossFieldValidation = false;
			closeStreamAfterInterchange = false;
		}

		/// <summary>
		/// Finishes any open output only when finish is true, and swallows every exception so this
		/// call cannot throw.
		/// </summary>
		public override void p(bool finish)
		{
			try
			{
				if (finish)
				{
					FinishOutput();
				}
			}
			catch (Exception)
			{
			}
		}

		public bool GetCrossFieldValidationEnabled()
		{
			return crossFieldValidation;
		}

		public void SetCrossFieldValidationEnabled(bool value)
		{
			crossFieldValidation = value;
		}

		public int GetFileWriteMode()
		{
			return fileWriteMode;
		}

		public void SetFileWriteMode(int value)
		{
			fileWriteMode = value;
			// Values outside 0 to 2 fall back to 0, the mode that refuses to write to an existing
			// file.
			if (!(fileWriteMode >= 0 && fileWriteMode <= 2))
			{
				fileWriteMode = 0;
			}
		}

		public bool GetTransactionOnly()
		{
			return transactionOnly;
		}

		public void SetTransactionOnly(bool value)
		{
			transactionOnly = value;
		}

		public bool GetIncludeEmptyElements()
		{
			return includeEmptyElements;
		}

		public void SetIncludeEmptyElements(bool value)
		{
			includeEmptyElements = value;
		}

		public string GetUnh2ControllingAgency()
		{
			return unh2ControllingAgency.e();
		}

		public void SetUnh2ControllingAgency(string value)
		{
			unh2ControllingAgency.N(value);
		}

		public string GetEncoding()
		{
			return encoding.e();
		}

		public void SetEncoding(string value)
		{
			encoding.N(value);
		}

		public string GetOutputFile()
		{
			return fileName.e();
		}

		public void SetOutputFile(string value)
		{
			fileName.N(value);
			// A new file target needs its own UNA, so the written flag is cleared.
			unaWritten = false;
		}

		public int GetSegmentSuffix()
		{
			return segmentSuffix;
		}

		public void SetSegmentSuffix(int value)
		{
			// Ignored once an interchange is open, so the suffix stays the same throughout one
			// output.
			if (state == 0)
			{
				segmentSuffix = value;
			}
		}

		public bool GetIncludeUna()
		{
			return includeUna;
		}

		public void SetIncludeUna(bool value)
		{
			includeUna = value;
		}

		public void SetUnaWritten(bool value)
		{
			unaWritten = value;
		}

		public void SetEnvelopeOption(bool value)
		{
			// Only applies when base.P() returns 2, the case in which base.M() can be cast to XHB.
			if (base.P() == 2 && base.M() != null)
			{
				XHB envelope = (XHB)base.M();
				envelope.l(value);
			}
		}

		public byte[] GetOutputData()
		{
			// While the engine still holds an Lf stream, its current bytes are copied first, so
			// data is returned even before FinishOutput runs.
			if (outputStream != null && outputStream is Lf)
			{
				outputData.j(((Lf)outputStream).e());
			}
			return outputData.P();
		}

		public bool GetCloseStreamAfterInterchange()
		{
			return closeStreamAfterInterchange;
		}

		public void SetCloseStreamAfterInterchange(bool value)
		{
			closeStreamAfterInterchange = value;
		}

		public void Reset()
		{
			ResetAll();
		}

		public void Flush()
		{
			// A pending segment is written first, so everything added so far reaches
			// outputStream.Eo; IOExceptions are rethrown as XHJ.Gq exceptions.
			if (currentSegment != null)
			{
				FlushSegment();
			}
			if (outputStream != null)
			{
				try
				{
					outputStream.Eo();
				}
				catch (IOException ex)
				{
					throw XHJ.Gq(ex);
				}
			}
		}

		public void StartInterchange(string header)
		{
			fg unaSegment = new fg();
			XHd envelope = base.M();
			XHO delimiters = new XHO();

			// Starting an interchange closes every open level, writing their trailers, and
			// finishes any previous output.
			CloseTo(0);

			try
			{
				PrepareOutput();
				if (base.P() != 2)
				{
					Y(delimiters);
					// When base.P() is not 2, an empty segment delimiter with suffix 0 would leave
					// nothing between segments, so it is refused with error 1010.
					if (delimiters.G() == 0 && segmentSuffix == 0)
					{
						throw new VC(1010, "Suffix is required when segment delimiter is empty.");
					}
				}
				envelope.RD(header);
				// The UNA text is written at most once per output target, so a second interchange
				// written to the same stream or file gets none.
				if (includeUna && !unaWritten)
				{
					unaWritten = true;
					envelope.Rs(unaSegment);
					WriteString(unaSegment.e());
				}
				state = 1;
				interchangeHeader = segmentFactory.G();
				envelope.RW(interchangeHeader);
				BeginSegment(interchangeHeader);
				groupCount = 0;
			}
			catch (VC ex)
			{
				// VC errors reach the owner's error event and are then rethrown unchanged.
				FireError(ex.S(), ex.O());
				throw;
			}
		}

		public void StartFunctionalGroup()
		{
			XHd envelope = base.M();

			// Closes an open group or transaction; if no interchange is open, the state still
			// becomes 2 without an interchange header.
			CloseTo(1);

			try
			{
				PrepareOutput();
				if (currentSegment != null)
				{
					FlushSegment();
				}
				state = 2;
				groupHeader = segmentFactory.G();
				envelope.RB(groupHeader);
				BeginSegment(groupHeader);
				// The transaction count restarts for each group, because the group trailer reports
				// only this group's transactions.
				transactionCount = 0;
				groupCount++;
			}
			catch (VC ex)
			{
				FireError(ex.S(), ex.O());
				throw;
			}
		}

		public void StartTransaction(string transactionSet)
		{
			XHd envelope = base.M();

			CloseTo(2);

			try
			{
				PrepareOutput();
				if (currentSegment != null)
				{
					FlushSegment();
				}
				transactionSchema = T(transactionSet);
				// A missing schema is reported as error 1005 but not thrown; the transaction
				// continues with a null schema, and StartSegment then takes its no-schema branch.
				if (transactionSchema == null)
				{
					fg message = new fg();
					message.b("Could not find schema for transaction set ");
					message.b(transactionSet);
					FireError(1005, message.e());
				}
				stateBeforeTransaction = state;
				state = 3;
				transactionHeader = segmentFactory.G();
				// The controlling agency is passed in a different way depending on which envelope
				// kind Ry reports.
				if (envelope.Ry() == 1)
				{
					XHR edifactEnvelope = (XHR)envelope;
					edifactEnvelope.Rp(GetUnh2ControllingAgency());
				}
				else if (envelope.Ry() == 2)
				{
					XHB otherEnvelope = (XHB)envelope;
					otherEnvelope.d(GetUnh2ControllingAgency());
				}
				envelope.Lt(transactionSchema, transactionSet, transactionHeader);
				BeginSegment(transactionHeader);
				// Starts at 1 because the header segment built just above counts toward the
				// trailer total.
				segmentCount = 1;
				transactionCount++;
				// Loops never carry over from one transaction to the next.
				loopStack.V();
			}
			catch (VC ex)
			{
				FireError(ex.S(), ex.O());
				throw;
			}
		}

		public void StartSegment(string segmentTag)
		{
			StartSegment(segmentTag, null, null, false);
		}

		/// <summary>
		/// Any segment other than TA1 needs an open transaction unless ignoreState is true, and TA1
		/// needs the state to be exactly 1 (interchange open, no group or transaction). With a
		/// schema, the tag must have a definition or XHJ.N throws. Without one, the name defaults
		/// to the tag.
		/// </summary>
		public void StartSegment(string segmentTag, string segmentName, string segmentReference, bool ignoreState)
		{
			Xwa segment;

			if (segmentTag.Equals("TA1"))
			{
				if (state != 1)
				{
					throw XHJ.P("Cannot create a new TA1 segment before creating a interchange first.");
				}
			}
			else if (state != 3 && !ignoreState)
			{
				throw XHJ.P("Cannot create a new segment before creating a transaction first.");
			}

			// The previous segment is written before the new one replaces it.
			if (currentSegment != null)
			{
				FlushSegment();
			}

			if (transactionSchema != null)
			{
				Xaw definition = transactionSchema.gi(segmentTag);
				if (definition == null)
				{
					throw XHJ.N(segmentTag);
				}
				segment = segmentFactory.G();
				segment.e(definition);
				if (!XHJ.G(segmentName))
				{
					segment.a(segmentName);
				}
				if (!XHJ.G(segmentReference))
				{
					segment.S(segmentReference);
				}
				BeginSegment(segment);
			}
			else
			{
				segment = segmentFactory.G();
				segment.a(XHJ.G(segmentName) ? segmentTag : segmentName);
				if (!XHJ.G(segmentReference))
				{
					segment.S(segmentReference);
				}
				BeginSegment(segment);
			}

			// Counted only after the segment has been built successfully, so a rejected tag does
			// not change the trailer count.
			segmentCount++;
		}

		public void EndSegment()
		{
			FlushSegment();
		}

		/// <summary>
		/// Writes the trailer only while state is 3. Its first element is segmentCount after the
		/// trailer is counted. For example, a header, three StartSegment calls and the trailer give
		/// 1 + 3 + 1 = 5.
		/// </summary>
		public void EndTransaction()
		{
			FlushSegment();

			if (state == 3)
			{
				segmentCount++;
				currentSegment = segmentFactory.G();
				XHd envelope = base.M();
				envelope.LJ(transactionSchema, transactionHeader, currentSegment);
				currentSegment.e(0, segmentCount);
				FlushSegment();
			}

			transactionSchema = null;
			transactionHeader = null;

			// With TransactionOnly set, each transaction finishes the whole output and leaves no
			// enclosing level open.
			if (GetTransactionOnly())
			{
				state = 0;
				FinishOutput();
			}
			else
			{
				state = stateBeforeTransaction;
			}
		}

		public void EndFunctionalGroup()
		{
			FlushSegment();

			// An open transaction is closed first, so its trailer comes before the group trailer.
			if (state == 3)
			{
				EndTransaction();
			}

			// Thrown when the transaction was opened directly under an interchange, because
			// restoring the state then gives 1, not 2.
			if (state != 2)
			{
				throw XHJ.P("There is no open functional group");
			}

			currentSegment = segmentFactory.G();
			XHd envelope = base.M();
			envelope.ER(groupHeader, currentSegment);
			currentSegment.e(0, transactionCount);
			FlushSegment();
			state = 1;
			groupHeader = null;
		}

		public void EndInterchange()
		{
			FlushSegment();

			if (state == 2)
			{
				EndFunctionalGroup();
			}
			else if (state == 3)
			{
				// A transaction opened inside a group is closed through EndFunctionalGroup, which
				// writes both trailers.
				if (stateBeforeTransaction == 2)
					EndFunctionalGroup();
				else
					EndTransaction();
			}

			if (state == 1)
			{
				currentSegment = segmentFactory.G();
				XHd envelope = base.M();
				envelope.Eh(interchangeHeader, currentSegment);
				// Reports the number of groups, or the number of transactions when no group was
				// ever opened.
				currentSegment.e(0, groupCount == 0 ? transactionCount : groupCount);
				FlushSegment();
			}

			state = 0;
			interchangeHeader = null;
			// Runs even when no interchange trailer was written, so output always finishes here.
			FinishOutput();
		}

		public void SetElementValue(string value, bool previousElement)
		{
			// previousElement targets the element that EndElement has just closed, which is one
			// position before elementIndex.
			int index = previousElement ? elementIndex - 1 : elementIndex;

			Xug element = null;

			// Throws if no segment is open, because currentSegment is dereferenced without the
			// EnsureSegment check.
			if (index < currentSegment.N())
			{
				element = currentSegment.V(index);
			}

			// A position that does not exist yet is created with Z before the value is set.
			if (element == null)
			{
				currentSegment.Z(index);
				element = currentSegment.V(index);
			}

			element.w(value);
		}

		public void StartLoop(string loopName)
		{
			if (state != 3)
				throw XHJ.P("Cannot start a loop before creating a transaction first.");

			if (currentSegment != null)
			{
				FlushSegment();
			}

			loopStack.b(loopName);

			// When base.P() returns 2, an opening markup tag named after the loop is written
			// straight to the output. For example, "N1" gives <N1 type="Loop">.
			if (base.P() == 2)
			{
				fg tag = new fg();
				tag.b("<");
				tag.b(loopName);
				tag.b(" ");
				tag.b("type");
				tag.b("=\"");
				tag.b("Loop");
				tag.b("\">");
				WriteString(tag.e());
			}
		}

		public void EndLoop()
		{
			if (loopStack.w() == 0)
				throw XHJ.P("No loop need to end.");

			if (currentSegment != null)
			{
				FlushSegment();
			}

			// The name on top of the stack is read before it is popped, so that the matching
			// closing tag can be written.
			string loopName = loopStack.x(loopStack.w() - 1);

			loopStack.l();

			if (base.P() == 2)
			{
				fg tag = new fg();
				tag.b("</");
				tag.b(loopName);
				tag.b(">");
				WriteString(tag.e());
			}
		}

		public void WriteElementString(string value)
		{
			EnsureSegment();
			StartElement();
			currentSegment.b(elementIndex, value);
			EndElement();
		}

		public void SkipElement()
		{
			EnsureSegment();
			StartElement();
			EndElement();
		}

		/// <summary>
		/// Moves to the next component without writing it. For example, after StartElement sets
		/// componentIndex to -1, one SkipComponent raises it to 0, and the next
		/// WriteComponentString writes at position 1.
		/// </summary>
		public void SkipComponent()
		{
			EnsureSegment();
			componentIndex++;
		}

		public void StartElement()
		{
			EnsureSegment();

			// An element left open is closed first, so the new element takes the next position.
			if (elementOpen)
			{
				EndElement();
			}

			XuX definition = currentSegment.M(elementIndex);
			// When the segment has a definition but no element exists at this position, error 1010
			// is thrown, reporting the position.
			if (definition == null && currentSegment.w() != null)
			{
				fg message = new fg();
				message.N("Transaction schema does not include a data element at position ");
				message.M(elementIndex);
				throw new VC(1010, message.e());
			}

			// Starts at -1 because WriteComponentString pre-increments, so the first component
			// lands at 0.
			componentIndex = -1;
			elementOpen = true;
		}

		public void EndElement()
		{
			EnsureSegment();

			// Advances only when an element is open, so a second EndElement does not skip a
			// position.
			if (elementOpen)
			{
				elementIndex++;
				elementOpen = false;
			}
		}

		public void StartRepetition()
		{
			EnsureSegment();

			XHd envelope = base.M();
			// Repetition needs both support in the envelope and a non-zero repetition character.
			if (!envelope.Rp())
			{
				throw new VC(1010, "The current EDI standard/version does not support repeatable elements.");
			}

			XHO delimiters = new XHO();
			Y(delimiters);
			if (delimiters.M() == '\0')
			{
				throw new VC(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
			}

			// After EndElement, elementIndex already points past the element being repeated, so it
			// steps back by one and the repetition attaches to that element.
			if (!elementOpen)
			{
				elementIndex--;
			}

			Xug element = currentSegment.V(elementIndex);
			element.KN();
			componentIndex = -1;
		}

		public void WriteComponentString(string value)
		{
			EnsureSegment();

			if (!elementOpen)
			{
				throw new VC(1010, "StartElement must be called before calling WriteComponentString.");
			}

			// Pre-increment fills components in order: 0, 1, 2 and so on after each StartElement
			// or StartRepetition.
			currentSegment.l(elementIndex, ++componentIndex, value);
		}

		public void WriteRawTransaction(string data)
		{
			FlushSegment();

			// Raw text cannot be mixed into an open transaction. Outside one, the text is written
			// as given and counted as one transaction for the trailers.
			if (state == 3)
			{
				throw XHJ.P("Cannot write a new transaction until the previous one has been closed.");
			}

			transactionSchema = null;
			transactionHeader = null;
			WriteString(data);
			transactionCount++;
		}

		public void SetOutputStream(pX stream)
		{
			outputStream = stream;
			// A new stream target needs its own UNA.
			unaWritten = false;
		}

		protected internal override string z(VY setting)
		{
			// Each named setting is read when setting.I() is true, and is otherwise assigned from
			// the setting; an assignment returns "", and names not listed here go to base.z.
			if (setting.O("ElementDelimiter"))
			{
				if (setting.I())
				{
					return "" + GetElementDelimiter();
				}
				SetElementDelimiter(N(setting));
			}
			else if (setting.O("SegmentDelimiter"))
			{
				if (setting.I())
				{
					return "" + GetSegmentDelimiter();
				}
				SetSegmentDelimiter(O(setting, true));
			}
			else if (setting.O("ComponentDelimiter"))
			{
				if (setting.I())
				{
					return "" + GetComponentDelimiter();
				}
				SetComponentDelimiter(N(setting));
			}
			else if (setting.O("ReleaseChar"))
			{
				if (setting.I())
				{
					return "" + GetReleaseChar();
				}
				SetReleaseChar(N(setting));
			}
			else if (setting.O("RepetitionChar"))
			{
				if (setting.I())
				{
					return "" + GetRepetitionChar();
				}
				SetRepetitionChar(N(setting));
			}
			else if (setting.O("IncludeUNA"))
			{
				if (setting.I())
				{
					// Booleans are turned into text with C# bool formatting, giving "True" or
					// "False".
					return "" + GetIncludeUna();
				}
				SetIncludeUna(setting.G());
			}
			else if (setting.O("EdifactSyntaxVersion"))
			{
				if (setting.I())
				{
					return "" + GetEdifactSyntaxVersion();
				}
				SetEdifactSyntaxVersion(setting.r());
			}
			else if (setting.O("SegmentSuffix"))
			{
				if (setting.I())
				{
					return "" + GetSegmentSuffix();
				}
				SetSegmentSuffix(setting.r());
			}
			else if (setting.O("encoding"))
			{
				if (setting.I())
				{
					return GetEncoding();
				}
				SetEncoding(setting.T());
			}
			else if (setting.O("CloseStreamAfterInterchange"))
			{
				if (setting.I())
				{
					return "" + GetCloseStreamAfterInterchange();
				}
				SetCloseStreamAfterInterchange(setting.G());
			}
			else if (setting.O("CrossFieldValidationEnabled"))
			{
				if (setting.I())
				{
					return "" + GetCrossFieldValidationEnabled();
				}
				SetCrossFieldValidationEnabled(setting.G());
			}
			else if (setting.O("TransactionOnly"))
			{
				if (setting.I())
				{
					return "" + GetTransactionOnly();
				}
				SetTransactionOnly(setting.G());
			}
			else if (setting.O("IncludeEmptyElements"))
			{
				if (setting.I())
				{
					return "" + GetIncludeEmptyElements();
				}
				SetIncludeEmptyElements(setting.G());
			}
			else if (setting.O("UNH2ControllingAgency"))
			{
				if (setting.I())
				{
					return GetUnh2ControllingAgency();
				}
				SetUnh2ControllingAgency(setting.T());
			}
			else
			{
				return base.z(setting);
			}
			return "";
		}

		/// <summary>
		/// When both the element and the segment have definitions, elementIndex advances until the
		/// position's definition matches (hs) the element's. Running past the segment's element
		/// count throws. The element's text is then written as a composite or a simple element,
		/// with one repetition per value of O(). Finally the value is set on the element just
		/// closed.
		/// </summary>
		public void WriteElement(Xug element, string value)
		{
			Xaw segmentDefinition = currentSegment.w();
			XuX elementDefinition = element.N();

			if (elementDefinition != null && segmentDefinition != null)
			{
				XuX positionDefinition = currentSegment.M(elementIndex);
				while (!positionDefinition.hs(elementDefinition))
				{
					elementIndex++;
					if (elementIndex >= segmentDefinition.e())
					{
						throw XHJ.N(element.e());
					}
					positionDefinition = currentSegment.M(elementIndex);
				}
			}

			int repetitions = element.O();
			Xum components;

			// Composite: a single StartElement covers every repetition, and each repetition writes
			// its components, or element.I() as a single component when there are none.
			if (element.KK())
			{
				StartElement();
				if (repetitions > 0)
				{
					for (int repetition = 0; repetition < repetitions; repetition++)
					{
						element.Y(repetition);
						if (repetition > 0)
						{
							StartRepetition();
						}
						components = element.T();
						if (components != null && components.O() > 0)
						{
							for (int component = 0; component < components.O(); component++)
							{
								XuY componentValue = components.Y(component);
								WriteComponentString(componentValue.l());
							}
						}
						else
						{
							WriteComponentString(element.I());
						}
					}
				}
				else
				{
					components = element.T();
					if (components != null && components.O() > 0)
					{
						for (int component = 0; component < components.O(); component++)
						{
							XuY componentValue = components.Y(component);
							WriteComponentString(componentValue.l());
						}
					}
					else
					{
						WriteComponentString(element.I());
					}
				}
				EndElement();
			}
			else
			{
				// Simple element: each repetition after the first goes through StartRepetition, so
				// later values attach to the same position rather than to new elements.
				if (repetitions > 0)
				{
					for (int repetition = 0; repetition < repetitions; repetition++)
					{
						element.Y(repetition);
						if (repetition > 0)
						{
							StartRepetition();
						}
						WriteElementString(element.I());
					}
				}
				else
				{
					WriteElementString(element.I());
				}
			}

			// The value is applied to the position that the closing EndElement or
			// WriteElementString has just passed.
			SetElementValue(value, true);
		}

		/// <summary>
		/// Restores every setting that ResetAll itself handles and drops the current output. The
		/// stream is released even when the caller supplied it, and IOExceptions from that are
		/// ignored.
		/// </summary>
		private void ResetAll()
		{
			segmentSuffix = 0;
			fileWriteMode = 0;
			unaWritten = false;
			stateBeforeTransaction = 0;
			transactionSchema = null;
			loopStack.V();
			segmentFactory.a();
			fileName.I();
			outputData.I();
			F(0);
			ResetState();
			if (outputStream != null)
			{
				try
				{
					outputStream.ED();
				}
				catch (IOException)
				{
				}
				outputStream = null;
			}
		}

		/// <summary>
		/// Clears only per-output counters and segments; options such as delimiters and encoding
		/// are kept.
		/// </summary>
		private void ResetState()
		{
			state = 0;
			segmentNumber = 0;
			segmentCount = 0;
			groupCount = 0;
			transactionCount = 0;
			currentSegment = null;
			groupHeader = null;
			interchangeHeader = null;
			transactionHeader = null;
			elementIndex = 0;
			componentIndex = 0;
			elementOpen = false;
		}

		protected internal char GetComponentDelimiter()
		{
			XHO delimiters = new XHO();
			Y(delimiters);
			return delimiters.P();
		}

		protected internal void SetComponentDelimiter(char value)
		{
			// Like the other delimiter setters, this fills a fresh XHO through Y, changes one
			// field and passes it to x. It is ignored while any level is open.
			if (state == 0)
			{
				XHO delimiters = new XHO();
				Y(delimiters);
				delimiters.P(value);
				x(delimiters);
			}
		}

		protected internal char GetElementDelimiter()
		{
			XHO delimiters = new XHO();
			Y(delimiters);
			return delimiters.r();
		}

		protected internal void SetElementDelimiter(char value)
		{
			if (state == 0)
			{
				XHO delimiters = new XHO();
				Y(delimiters);
				delimiters.r(value);
				x(delimiters);
			}
		}

		protected internal char GetSegmentDelimiter()
		{
			XHO delimiters = new XHO();
			Y(delimiters);
			return delimiters.G();
		}

		protected internal void SetSegmentDelimiter(char value)
		{
			if (state == 0)
			{
				XHO delimiters = new XHO();
				Y(delimiters);
				delimiters.G(value);
				x(delimiters);
			}
		}

		protected internal char GetRepetitionChar()
		{
			XHO delimiters = new XHO();
			Y(delimiters);
			return delimiters.M();
		}

		protected internal void SetRepetitionChar(char value)
		{
			if (state == 0)
			{
				XHO delimiters = new XHO();
				Y(delimiters);
				delimiters.M(value);
				x(delimiters);
			}
		}

		protected internal char GetReleaseChar()
		{
			XHO delimiters = new XHO();
			Y(delimiters);
			return delimiters.N();
		}

		protected internal void SetReleaseChar(char value)
		{
			if (state == 0)
			{
				XHO delimiters = new XHO();
				Y(delimiters);
				delimiters.N(value);
				x(delimiters);
			}
		}

		/// <summary>
		/// Returns the syntax version for a UNA segment.
		/// </summary>
		private int GetEdifactSyntaxVersion()
		{
			if (base.P() == 1)
			{
				XHR envelope = (XHR)base.M();
				return envelope.S();
			}
			else return 0;
		}

		private void SetEdifactSyntaxVersion(int value)
		{
			if (base.P() == 1)
			{
				XHR envelope = (XHR)base.M();
				envelope.Rf(value);
			}
		}

		private void PrepareOutput()
		{
			// Runs only when nothing is open, so calls from nested Start methods reuse the current
			// output.
			if (state != 0) return;

			// Mode 0 refuses to write to a file that already exists, reporting error 306 with the
			// file name.
			if (fileName.a() > 0 && GetFileWriteMode() == 0 && XHJ.Gh(fileName.e()))
			{
				fg message = new fg();
				message.b("File \"");
				message.G(fileName.e(), fileName.a());
				message.b("\" exists and FileWriteMode is not set to overwrite or append.");
				throw new VC(306, message.e());
			}

			ResetState();

			ownsStream = false;

			if (outputStream == null)
			{
				if (fileName.a() > 0)
				{
					try
					{
						// Mode 2 passes true as Li's second argument; modes 0 and 1 pass false.
						outputStream = new Li(fileName.e(), GetFileWriteMode() == 2);
					}
					catch (FileNotFoundException ex)
					{
						throw new VC(306, "An I/O exception has occurred: " + VC.Q(ex));
					}
				}
				else
				{
					outputStream = new Lf();
				}
				// Streams created here are always owned. A caller's stream is owned, and so
				// released after each output, only when CloseStreamAfterInterchange is set.
				ownsStream = true;
			}
			else
			{
				ownsStream = closeStreamAfterInterchange;
			}
		}

		private void FinishOutput()
		{
			// Closes any level still open, writing its trailers, before the stream is handled.
			CloseTo(0);

			try
			{
				if (outputStream != null)
				{
					outputStream.Eo();

					if (ownsStream)
					{
						// The bytes of an owned Lf stream are kept in outputData before the stream
						// is dropped, so GetOutputData still returns them.
						if (outputStream is Lf)
						{
							outputData.j(((Lf)outputStream).e());
						}

						outputStream.ED();

						outputStream = null;
					}
				}
			}
			catch (IOException)
			{
				// Any IOException becomes a VC with code 306.
				throw new VC(306, "Error writing data.");
			}
		}

		private void CloseTo(int level)
		{
			// Each pass closes the deepest open level. For example, from state 3, CloseTo(1)
			// closes the transaction, and then the group if the state is still above 1.
			while (state > level)
			{
				CloseCurrentLevel();
			}
		}

		private void EnsureSegment()
		{
			if (currentSegment == null)
			{
				throw new VC(1010, "A new segment must be started before writing elements or components to it.");
			}
		}

		private void CloseCurrentLevel()
		{
			FlushSegment();

			switch (state)
			{
				case 1:
					EndInterchange();
					break;

				case 2:
					EndFunctionalGroup();
					break;

				case 3:
					EndTransaction();
					break;
			}
		}

		/// <summary>
		/// Registers the segment with the envelope unless it is a header, processes it, and runs
		/// cross-field checks when enabled. It then serializes the segment into data through the
		/// envelope (when base.P() returns 2) or through the delimiters, writes the bytes and
		/// raises the output event. Nothing is written when no segment is pending.
		/// </summary>
		private void FlushSegment()
		{
			fg data = new fg();
			string lineEnding = "";
			XHB envelope = null;
			XHO delimiters = new XHO();

			try
			{
				if (currentSegment != null)
				{
					RegisterSegment();
					currentSegment.T(this, true);

					if (GetCrossFieldValidationEnabled())
					{
						currentSegment.Pe(this);
					}

					if (base.P() == 2)
					{
						// Only for the base.P() == 2 path is the suffix passed to the envelope as
						// text; the mapping is the same as in WriteLineEnding.
						if (segmentSuffix == 1)
							lineEnding = "\r";
						else if (segmentSuffix == 2)
							lineEnding = "\n";
						else if (segmentSuffix != 0)
							lineEnding = "\r\n";

						envelope = (XHB)base.M();
						envelope.S(base.F());
						envelope.N(currentSegment, lineEnding, GetIncludeEmptyElements(), data);
					}
					else
					{
						Y(delimiters);
						currentSegment.e(delimiters, GetIncludeEmptyElements(), data);
					}

					outputStream.C(data.P(), 0, data.a());
					byte[] encoded = Vm.XJ(data.e(), GetEncoding());
					RaiseOutput(encoded);
					currentSegment = null;
					WriteLineEnding();
				}
			}
			catch (IOException ex)
			{
				throw XHJ.Gq(ex);
			}
			finally
			{
				// Runs even on failure, so a segment that fails is discarded and writing restarts
				// at element 0.
				currentSegment = null;
				elementIndex = 0;
				componentIndex = -1;
			}
		}

		private void RegisterSegment()
		{
			// The three envelope headers are excluded by reference, so only body segments and
			// trailers are registered.
			if (currentSegment != interchangeHeader && currentSegment != groupHeader && currentSegment != transactionHeader)
			{
				XHd envelope = base.M();
				envelope.RA(currentSegment);
			}
		}

		private void BeginSegment(Xwa segment)
		{
			currentSegment = segment;
			componentIndex = -1;
			elementIndex = 0;
			elementOpen = false;
			// Post-increment gives the segment the current number and then advances it, so
			// segments are numbered 0, 1, 2 and so on within one output.
			segment.P(segmentNumber++);
		}

		private void WriteString(string text)
		{
			byte[] bytes = Vm.XJ(text, GetEncoding());
			WriteBytes(bytes, 0, bytes.Length);
		}

		private void WriteBytes(byte[] bytes, int offset, int count)
		{
			try
			{
				// Null or empty input writes nothing, not even a line ending. Otherwise each
				// write, including the UNA and loop tags, is followed by the suffix.
				if (bytes != null && count > 0)
				{
					outputStream.C(bytes, offset, count);
					RaiseOutput(bytes);
					WriteLineEnding();
				}
			}
			catch (IOException ex)
			{
				throw XHJ.Gq(ex);
			}
		}

		private void WriteLineEnding()
		{
			fg ending = new fg();

			// Suffix 1 and 2 write one character, and any other non-zero value writes two
			// characters, encoded with the current encoding.
			if (segmentSuffix == 1)
			{
				ending.j(Vm.XJ("\r", GetEncoding()));
			}
			else if (segmentSuffix == 2)
			{
				ending.j(Vm.XJ("\n", GetEncoding()));
			}
			else if (segmentSuffix != 0)
			{
				ending.j(Vm.XJ("\r\n", GetEncoding()));
			}
			else
			{
				return;
			}

			outputStream.LX(ending.P());
			RaiseOutput(ending.P());
		}

		public override void FireError(int code, string message)
		{
			if (owner != null)
			{
				owner.FireError(code, message);
			}
		}

		public override void L(int level, string message, int segmentNumber, string segmentTag, string technicalMessage, string elementPosition, string componentPosition, int errorCode)
		{
			// The technicalMessage argument is not passed on to the warning event.
			RaiseWarning(level, message, segmentNumber, segmentTag, elementPosition, componentPosition, errorCode);
		}

		public void RaiseWarning(int level, string message, int segmentNumber, string segmentTag, string elementPosition, string componentPosition, int errorCode)
		{
			if (owner != null)
			{
				owner.FireWarning(level, message, segmentNumber, segmentTag, elementPosition, componentPosition, errorCode);
			}
		}

		public void RaiseOutput(byte[] data)
		{
			if (owner != null)
			{
				owner.FireOutput(data);
			}
		}
	}

	/// <summary>
	/// Log files share a prefix chosen by CreateLogFile, and each write appends to prefix + suffix.
	/// The same bytes also go to the XXN sink under an upper-case extension name.
	/// </summary>
	internal sealed class EdiLogFile : Oz
	{
		public static string Timestamp()
		{
			return aJ.e("");
		}

		public static string DefaultTimestamp()
		{
			return aJ.e("");
		}

		/// <summary>
		/// A null or blank format falls back to DefaultTimestamp.
		/// </summary>
		public static string FormatTimestamp(string format)
		{
			if (format == null || format.Trim().Length == 0)
			{
				return DefaultTimestamp();
			}
			return aJ.e(format);
		}

		/// <summary>
		/// Directory and base name chosen by CreateLogFile, without an extension; while it is
		/// empty, no log file is written.
		/// </summary>
		private string logPrefix = "";
		/// <summary>
		/// Directory after %-parameter expansion; it is set by CreateLogFile or by the caller.
		/// </summary>
		private string resolvedLogDirectory = "";
		private string logDirectory = "";
		private bool extendedLogging = false;
		private string logFileNameFormat = "%Timestamp%";
		private XXN logSink = null;

		public EdiLogFile(XXN sink)
		{
			logSink = sink;
		}

		public void ClearLogPrefix()
		{
			logPrefix = "";
		}

		public bool IsLogging()
		{
			return !logPrefix.Equals("");
		}

		public bool IsLogDirectoryEmpty()
		{
			return logDirectory.Length == 0;
		}

		public string GetLogPrefix()
		{
			return logPrefix;
		}

		public string GetEffectiveLogDirectory()
		{
			// Once logging has begun, the expanded directory is returned; before that, the
			// configured pattern is returned.
			if (IsLogging()) return resolvedLogDirectory; else return logDirectory;
		}

		public void SetResolvedLogDirectory(string value)
		{
			resolvedLogDirectory = value;
		}

		public string GetLogDirectory()
		{
			return logDirectory;
		}

		public void SetLogDirectory(string value)
		{
			logDirectory = value;
		}

		public string GetLogFileNameFormat()
		{
			return logFileNameFormat;
		}

		public void SetLogFileNameFormat(string value)
		{
			logFileNameFormat = value;
		}

		public void LogText(string suffix, string text)
		{
			// Null or empty text is ignored. Text goes to the sink with leading and trailing
			// line-break pairs trimmed, while the file receives it unchanged.
			if (text == null || text.Length == 0)
				return;
			byte[] bytes = Vm.UG(text);
			WriteLogFile(suffix, bytes, 0, bytes.Length);
			NotifySink(suffix, bytes, 0, bytes.Length, true);
		}

		public void LogBytes(string suffix, byte[] data)
		{
			LogBytes(suffix, data, 0, data.Length);
		}

		public void LogBytes(string suffix, byte[] data, int offset, int count)
		{
			// An offset at or beyond the end, or a count that is not positive, logs nothing.
			// Otherwise count is clipped to the bytes that remain. For example, length 10, offset
			// 8 and count 5 log 2 bytes.
			bool valid = data != null && offset < data.Length && count > 0;
			if (!valid)
				return;
			count = Math.Min(data.Length - offset, count);
			if (count <= 0)
				return;
			WriteLogFile(suffix, data, offset, count);
			NotifySink(suffix, data, offset, count, false);
		}

		/// <summary>
		/// Expands and normalizes the directory, appending the gC.tc() separator when it is
		/// missing, and calls ta on it. It then expands the name pattern and looks for a free
		/// ".log" name. The chosen prefix switches logging on.
		/// </summary>
		public void CreateLogFile()
		{
			resolvedLogDirectory = ExpandFileName(logSink, logDirectory);
			string directory = resolvedLogDirectory;
			string baseName;
			gC logFile;

			try
			{
				directory = new gC(directory).u();
				if (!directory.EndsWith("" + gC.tc()))
				{
					directory = directory + gC.tc();
				}
				gC folder = new gC(directory);
				folder.ta();
			}
			catch (Exception ex)
			{
				throw new VC(701, "Cannot create log directory \"" + directory + "\": " + VC.Q(ex));
			}

			baseName = logFileNameFormat;
			if (baseName == null || baseName.Length == 0)
				baseName = "%Timestamp%";

			baseName = directory + ExpandFileName(logSink, baseName);

			// The lock is static, so instances never choose a name at the same time, and two
			// instances cannot pick the same file.
			lock (FileLock)
			{
				logFile = new gC(baseName + ".log");
				try
				{
					// When the first candidate fails the c/V check, the numbered names -2 through
					// -2000 are tried, and the first that passes is used. For example, with
					// base.log failing and base-2.log passing, the prefix becomes base-2. If none
					// passes, error 701 is thrown.
					if (!(!logFile.c() && logFile.V()))
					{
						int number;
						bool found = false;
						for (number = 2; number <= 2000; number++)
						{
							logFile = new gC(baseName + "-" + number + ".log");
							if (!logFile.c() && logFile.V())
							{
								found = true;
								break;
							}
						}

						if (!found)
						{
							throw new VC(701, "Cannot create log file in directory \"" + directory +
								"\": access denied or too many duplicate logs detected.");
						}

						baseName = baseName + "-" + number;
					}
				}
				catch (IOException ex)
				{
					throw new VC(701, "Cannot create log file in directory \"" + directory + "\": " + VC.Q(ex));
				}
			}

			logPrefix = baseName;
		}

		public string GetLogFilePath(string suffix)
		{
			if (!logPrefix.Equals(""))
			{
				return logPrefix + suffix;
			}
			else return Path.Combine(Path.GetTempPath(), Timestamp() + suffix);
		}

		/// <summary>
		/// Replaces each %name% with its value: Timestamp, Date (yyyy-MM-dd), date:format, or
		/// whatever the sink supplies for that name. Text of length 0 or 1 is returned unchanged.
		/// </summary>
		private string ExpandFileName(XXN sink, string text)
		{
			if (text == null || text.Length <= 1) return text;

			Lt result = new Lt();
			Lt parameter = new Lt();
			bool inParameter = false;
			char[] chars = text.ToCharArray();

			for (int index = 0; index < chars.Length; index++)
			{
				char ch = chars[index];

				if (inParameter)
				{
					if (ch == '%')
					{
						inParameter = false;
						string name = parameter.Cm();
						parameter.x(0);

						if (Vm.XR(name, "Timestamp"))
						{
							result.Cq(Timestamp());
						}
						else if (Vm.XR(name, "Date"))
						{
							result.Cq(aJ.e("yyyy-MM-dd"));
						}
						else if (name.ToLower().StartsWith("date:"))
						{
							// The characters after "date:" are used as the format, so
							// "%date:HHmm%" gives the time formatted as HHmm.
							string format = Vm.XY(name, 5);
							result.Cq(aJ.e(format));
						}
						else if (!sink.LX(result, name))
						{
							// An unknown name is copied back with its percent sign, and the
							// closing percent opens a new parameter. For example, "%foo%bar" is
							// returned as "%foo%bar", restored by the end-of-text handling below.
							result.Cq("%" + name);
							inParameter = true;
						}
					}
					else
					{
						parameter.Cq(ch);
					}
				}
				else if (ch == '%')
				{
					inParameter = true;
				}
				else
				{
					result.Cq(ch);
				}
			}

			// An unclosed parameter is restored as a percent sign followed by its collected text.
			if (inParameter) result.Cq('%');

			if (parameter.UX() > 0)
			{
				result.Cq(parameter.Cm());
			}

			return result.Cm();
		}

		private string ToExtensionName(string suffix)
		{
			// A leading dot is dropped and the rest is upper-cased, so ".log" becomes "LOG". The
			// suffix must have at least one character.
			return suffix[0] == '.' ? Vm.XY(suffix, 1).ToUpper() : suffix.ToUpper();
		}

		private void WriteLogFile(string suffix, byte[] data, int offset, int count)
		{
			if (logPrefix.Length == 0) return;

			Li file = null;

			try
			{
				// Every write opens prefix + suffix, passing true to Li, and releases it in
				// finally. Errors while releasing are ignored, and write failures become error
				// 701.
				file = new Li(logPrefix + suffix, true);
				file.C(data, offset, count);
			}
			catch (Exception ex)
			{
				throw new VC(701, "Unable to write log file " + logPrefix + ": " + VC.Q(ex));
			}
			finally
			{
				if (file != null)
				{
					try
					{
						file.ED();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void NotifySink(string suffix, byte[] data, int offset, int count, bool trimLineBreaks)
		{
			if (logSink == null) return;

			if (trimLineBreaks)
			{
				// Leading and then trailing two-byte pairs equal to fm.H[0] and fm.H[1] are
				// stripped repeatedly. For example, 6 bytes that start and end with such a pair
				// keep the middle 2. If nothing remains, nothing is sent.
				while (count >= 2)
				{
					if (data[offset] == fm.H[0] && data[offset + 1] == fm.H[1])
					{
						offset += 2;
						count -= 2;
					}
					else if (data[offset + count - 2] == fm.H[0] && data[offset + count - 1] == fm.H[1])
					{
						count -= 2;
					}
					else
					{
						break;
					}
				}
				if (count <= 0) return;
			}

			// The array is passed as it is only when the whole array is logged; otherwise the
			// range is copied into a new array of exactly count bytes.
			if (offset == 0 && count == data.Length)
			{
				logSink.Lz(ToExtensionName(suffix), data);
			}
			else
			{
				byte[] part = new byte[count];
				gm.e(data, offset, part, 0, count);
				logSink.Lz(ToExtensionName(suffix), part);
			}
		}

		public void LogData(string suffix, byte[] data, int offset, int count)
		{
			// ".dat" is put in front of the suffix, so ".in" writes to prefix + ".dat.in", and the
			// sink sees "DAT.IN".
			LogBytes(".dat" + suffix, data, offset, count);
		}

		public void Write(string suffix, byte[] data, int offset, int count)
		{
			LogBytes(suffix, data, offset, count);
		}

		public bool GetExtendedLogging()
		{
			return extendedLogging;
		}

		public void SetExtendedLogging(bool value)
		{
			extendedLogging = value;
		}

		private static object FileLock = new object();
	}
}

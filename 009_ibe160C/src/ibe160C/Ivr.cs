/*
 * Runs one translation between an EDI layout and the layout of kind-2 formatters, which take the
 * namespace and metadata XML, in either direction. i() checks and sets a busy flag, resets the
 * validator and writer, and picks the reader and writer standards from componentType and
 * translationType. It then feeds characters from a stream, a file or a string into the validator,
 * which was registered with this object at construction. The segment callbacks (Qs, Qc, QE, QO,
 * Qg, Qh, Qk, QB, QQ) do four things: track open blocks in the openBlocks bit mask, keep a stack
 * of frame names, raise status events on the events sink, and pass segments to the writer. Writer
 * bytes arrive in FireOutput and go either to outputStream or to the outputData buffer.
 */
using System;
using System.Text;
using System.IO;

namespace ibe160C
{
	sealed class Ivr: Ivq, Ivt, IvO
	{
		/// <summary>
		/// Stays null when the constructor argument is not an IuO; every event method then does
		/// nothing.
		/// </summary>
		private IuO events;
		private string inputData = "";
		private string inputFile = "";
		/// <summary>
		/// Collects output bytes in FireOutput when there is no output stream; P() returns its
		/// content.
		/// </summary>
		private TextValue outputData = new TextValue();
		private string outputFile = "";
		/// <summary>
		/// Filled with defaults by InitDelimiters and overwritten by the delimiter properties in
		/// cs, each of which also sets delimitersSet.
		/// </summary>
		private EdiDelimiters delimiters = new EdiDelimiters();
		private string renamingRulesData = "";
		private string encoding = "ASCII";
		private string outputEncoding = "";
		private string ixMetaXml = "";
		private string gsMetaXml = "";
		private string txMetaXml = "";
		private string xmlNamespace = "http://www.nsoftware.com";
		private bool overwrite = false;
		/// <summary>
		/// 0 makes the writer use standard 2 with the namespace, and 1 makes the reader use
		/// standard 2; other values leave both standards untouched in PrepareTranslation.
		/// </summary>
		private int translationType = 0;
		private int inputType = 0;
		private bool includeFooters = true;
		private bool closeStreamAfterTranslate = true;
		private int index = -1;
		/// <summary>
		/// Selects the default delimiters in InitDelimiters (0 to 2) and the reader/writer standard
		/// pair in PrepareTranslation (0 to 4).
		/// </summary>
		private int componentType = 0;
		private int writerLevel = 3;
		/// <summary>
		/// Bit mask of open blocks: 1 is interchange, 2 is group, 4 is transaction. Header
		/// callbacks set the bits, trailer callbacks clear them, and CheckComplete tests them.
		/// </summary>
		private int openBlocks = 0;
		/// <summary>
		/// True only after a delimiter property was set since the last InitDelimiters. When it is
		/// false, WriteInterchangeStart may copy the input delimiters to the writer instead.
		/// </summary>
		private bool delimitersSet = false;
		private bool useSchemaId = false;
		private bool preserveWhitespace = false;
		private bool allowShortIsa = false;
		/// <summary>
		/// Set for the duration of i(), so a second call to i() during a translation throws code
		/// 1100.
		/// </summary>
		private bool busy = false;
		private Iud validator;
		private EdiWriterEngine writer;
		/// <summary>
		/// Stack of open frame names, pushed by Qk and popped by QB; GetFullPath joins them into
		/// element paths.
		/// </summary>
		private EngineArrayList frames = new EngineArrayList();
		/// <summary>
		/// Parallel with renameTo: an entry's index in renameFrom selects its replacement in
		/// renameTo.
		/// </summary>
		private EngineArrayList renameFrom = new EngineArrayList();
		private EngineArrayList renameTo = new EngineArrayList();
		private EngineArrayList cache = new EngineArrayList();
		private EngineArrayList pending = new EngineArrayList();
		private TextValue buffer = new TextValue();

		// Variables used for output
		private EngineStream inputStream = null;
		/// <summary>
		/// When null and outputFile is given, i() creates a file stream here for the call.
		/// </summary>
		private EngineStream outputStream = null;
		
		/// <summary>
		/// An events argument of the wrong type is silently ignored. ResetState runs after
		/// InitDelimiters, so delimitersSet ends up false either way.
		/// </summary>
		public Ivr(object events, object owner) : base(owner)
		{
			if ((events != null) && (events is IuO))
			{
				this.events = (IuO)events;
			}
			this.validator = new Iud(this);
			// Hands this object to the validator as the Ivw it reports to.
			this.validator.A((Ivw)this);
			this.writer = new EdiWriterEngine(this, new object());
			this.closeStreamAfterTranslate = true;
			this.includeFooters = true;
			this.encoding = "ASCII";
			this.xmlNamespace = "http://www.nsoftware.com";
			InitDelimiters();
			ResetState();
		}

		/// <summary>
		/// Restores per-run defaults. Encoding, outputEncoding, closeStreamAfterTranslate,
		/// includeFooters, renamingRulesData, the delimiter values, the metadata XML and the
		/// namespace are left as they are; w() also resets the last two groups.
		/// </summary>
		private void ResetState()
		{
			this.overwrite = false;
			this.translationType = 0;
			this.inputType = 0;
			this.inputData = "";
			this.inputFile = "";
			this.outputData.C();
			this.outputFile = "";
			// Only the references are dropped; neither stream is closed here.
			this.inputStream = null;
			this.outputStream = null;
			this.index = -1;
			this.componentType = 0;
			this.writerLevel = 3;
			this.openBlocks = 0;
			this.delimitersSet = false;
			this.useSchemaId = false;
			this.preserveWhitespace = false;
			this.allowShortIsa = false;
			this.busy = false;
			this.frames.Clear();
			this.renameFrom.Clear();
			this.renameTo.Clear();
			this.pending.Clear();
			this.validator.C();
			this.writer.DoReset();
			this.cache.Clear();
			this.buffer.C();
		}

		public void v(string s)
		{
			inputFile = s;
		}

		public string P()
		{
			return this.outputData.x();
		}

		public string x()
		{
			return encoding;
		}

		public void e(string s)
		{
			encoding = s;
		}

		public string q()
		{
			return outputEncoding;
		}

		public void r(string s)
		{
			this.outputEncoding = s;
		}

		public int T()
		{
			return this.componentType;
		}

		/// <summary>
		/// Delimiters are re-initialised only when the type actually changes. Setting the same type
		/// keeps custom delimiters; a change discards them by clearing delimitersSet.
		/// </summary>
		public void G(int i)
		{
			if (this.componentType != i)
			{
				this.componentType = i;
				InitDelimiters();
			}
		}

		public void U(int i)
		{
			this.translationType = i;
		}

        /// <summary>
        /// Maps the standard number to a component type (0→1, 1→0, 3→2, 4→3, 5→4), and any other
        /// value such as 2 keeps the current type. Because G(j) may call InitDelimiters, a type
        /// change clears delimitersSet before the check below, so custom delimiters are not applied
        /// in that case.
        /// </summary>
        public override void SetEDIStandard(int i)
        {
			int j = this.componentType;
			switch(i)
			{
				case 0: j = 1; break;
				case 1: j = 0; break;
				case 3: j = 2; break;
				case 4: j = 3; break;
				case 5: j = 4; break;
			}
			G(j);
            base.SetEDIStandard(i);
			EdiStandardHandler u = base.F();
			// Only formatters of kind 2 take the metadata XML, the UseXMLComments value from base.GetUseXMLComments() and the
			// whitespace flag.
			if (u.pg() == 2)
			{
				Iuv v = (Iuv)u;
				v.n(this.ixMetaXml);
				v.d(this.gsMetaXml);
				v.v(this.txMetaXml);
				v.e(base.GetUseXMLComments());
				v.b(this.preserveWhitespace);
			}

			// Custom delimiters override the defaults of the newly chosen reader formatter.
			if (this.delimitersSet)
			{
				u.QI(this.delimiters);
			}
            
			this.validator.r(u);
        }

		/// <summary>
		/// Order matters: the busy check comes first, then the reset of the validator and writer,
		/// then PrepareTranslation configures the standards before any input is fed. busy is
		/// cleared in finally so that a failed run does not lock the component.
		/// </summary>
		public void i()
		{
			this.CheckBusy();
			this.CleanupTranslation();
			this.PrepareTranslation();
			this.outputData.C();
			this.busy = true;
			// A caller-supplied stream is closed only when CloseStreamAfterTranslate is true. A
			// stream created from outputFile below is always closed, because closeStreamNoThrow is
			// forced to true.
			bool closeStreamNoThrow = this.closeStreamAfterTranslate;
			try
			{
				if (this.outputStream == null && !Iul.w(this.outputFile))
				{
					closeStreamNoThrow = true;
					this.outputStream = this.CreateOutputStream(this.outputFile);
				}
				// Input precedence: the stream first, then the file name, then the inputData
				// string, which is used even when it is empty.
				if (this.inputStream != null)
				{
					this.ParseStream(this.inputStream);
				}
				else if (!Iul.w(this.inputFile))
				{
					this.ParseFile(this.inputFile);
				}
				else
				{
					this.ParseString(this.inputData);
				}
				// Runs only when parsing returned normally. It turns leftover text or unclosed
				// blocks into exceptions.
				this.CheckComplete();
			}
			finally
			{
				this.busy = false;
				if (closeStreamNoThrow && this.outputStream != null)
				{
					// The reference is cleared only if EV() succeeds. An IOException while closing
					// is discarded so that it does not hide an exception thrown by the try block.
					try { this.outputStream.EV(); this.outputStream = null; } catch (IOException) { }
				}
			}
		}

		/// <summary>
		/// A full reset: it also clears the metadata XML and restores the default namespace, which
		/// ResetState alone keeps.
		/// </summary>
		public void w()
		{
			this.ixMetaXml = "";
			this.gsMetaXml = "";
			this.txMetaXml = "";
			this.xmlNamespace = "http://www.nsoftware.com";
			ResetState();
		}

		/// <summary>
		/// Loads the schema into both the reader (base) and the writer, so both see the same
		/// definitions.
		/// </summary>
		public override void LoadSchema(string n)
		{
			base.LoadSchema(n);
			this.writer.LoadSchema(n);
		}

		public override void kM(IJg g)
		{
			base.kM(g);
			this.writer.kM(g);
		}

		public override void LoadSchemaStream(EngineStream s)
		{
			base.LoadSchemaStream(s);
			// The stream is read only by base; the writer receives base.T() instead of reading the
			// stream again.
			this.writer.kM(base.T());
		}

		/// <summary>
		/// Property dispatcher. When P.r() is true it returns the value as a string; otherwise it
		/// applies the new value and returns "". Names not handled here go to base.cs(P).
		/// </summary>
		protected internal override string cs(qz P)
		{
			// This is a separate if, not part of the chain below. Setting Encoding therefore also
			// continues through the chain, matches nothing, and ends in base.cs(P), whose result
			// is returned.
			if(P.w("Encoding"))
			{
				if(P.r()) return x();
				e(P.U());
			}
			if(P.w("OutputEncoding"))
			{
				if(P.r()) return q();
				r(P.U());
			}
			else if(P.w("CrossFieldValidationEnabled"))
			{
				if(P.r()) return ("" + this.validator.l());
				this.validator.x(P.x());
				this.writer.SetCrossFieldValidation(P.x()); // same flag is used both for the reader and writer
			}
            else if(P.w("RenamingRulesData"))
			{
				if(P.r()) return this.renamingRulesData;
				this.renamingRulesData = P.U();
			}
			else if(P.w("CloseStreamAfterTranslate"))
			{
				if(P.r()) return ("" + this.closeStreamAfterTranslate);
				this.closeStreamAfterTranslate = P.x();
			}
			else if(P.w("ComponentType"))
			{
				if(P.r()) return "" + T();
				G(P.m());
			}
			else if(P.w("IXMetaXML"))
			{
				if(P.r()) return this.ixMetaXml;
				this.ixMetaXml = P.U();
			}
			else if(P.w("GSMetaXML"))
			{
				if(P.r()) return this.gsMetaXml;
				this.gsMetaXml = P.U();
			}
			else if(P.w("TXMetaXML"))
			{
				if(P.r()) return this.txMetaXml;
				this.txMetaXml = P.U();
			}
			else if (P.w("XsdLoopIdentifier") || P.w("XsdRootElement") ||
				P.w("SchemaDictionaryFile") || P.w("UseXMLComments"))
			{
				// Forwarded to the writer as well, so reader and writer hold the same value; only
				// the base result is returned.
				this.writer.cs(P);
				return base.cs(P);
			}
			else if(P.w("IncludeFooters"))
			{
				if(P.r()) return "" + this.includeFooters;
				this.includeFooters = P.x();
			}
			else if(P.w("AllowShortISA"))
			{
				if(P.r()) return "" + this.allowShortIsa;
				this.allowShortIsa = P.x();
			}
			else if(P.w("AllowTrailingSeparator"))
			{
				if(P.r()) return "" + this.validator.A();
				this.validator.i(P.x());
			}
			else if(P.r() && P.w("EDIStandardVersion"))
			{
				return GetEDIStandardVersion();
			}
			else if(P.w("ElementDelimiter"))
			{
				if(P.r()) return "" + this.delimiters.i();
				// Each delimiter set marks delimitersSet. The value persists until componentType
				// changes or a reset runs.
				this.delimiters.P(this.v(P));
				this.delimitersSet = true;
			}
			else if(P.w("SegmentDelimiter"))
			{
				if(P.r()) return "" + this.delimiters.m();
				this.delimiters.S(o(P, true));
				this.delimitersSet = true;
			}
			else if(P.w("ComponentDelimiter"))
			{
				if(P.r()) return "" + this.delimiters.b();
				this.delimiters.C(this.v(P));
				this.delimitersSet = true;
			}
			else if(P.w("ReleaseChar"))
			{
				if(P.r()) return "" + this.delimiters.y();
				this.delimiters.T(this.v(P));
				this.delimitersSet = true;
			}
			else if(P.w("RepetitionChar"))
			{
				if(P.r()) return "" + this.delimiters.S();
				this.delimiters.b(o(P, true));
				this.delimitersSet = true;
			}
			else if(P.w("IncludeUNA") || P.w("IncludeEmptyElements") || 
				P.w("ExpandQualifierValues"))
			{
				// Writer-only settings; the writer's answer is returned for both get and set.
				return this.writer.cs(P);
			}
			else if(P.w("Namespace"))
			{
				if(P.r()) return this.xmlNamespace;
				this.xmlNamespace = P.U();
			}
			else if(P.w("UseSchemaId"))
			{
				if(P.r()) return "" + this.useSchemaId;
				this.useSchemaId = P.x();
			}
			else if(P.w("PreserveWhitespace"))
			{
				if(P.r()) return "" + this.preserveWhitespace;
				this.preserveWhitespace = P.x();
			}
			else
            {
				return base.cs(P);
            }
			// Every set handled above returns an empty string.
			return "";
		}

		//////////////////////////////////////////////////////////////////////////
		// Private member functions
		//////////////////////////////////////////////////////////////////////////
		////////// Startup ///////////////////////////////////////////////////////
		private void InitDelimiters()
		{
			// For componentType 3 or 4 no branch matches, so the delimiter values are left as they
			// were and only the flag is cleared.
			this.delimitersSet = false;
			if (this.componentType == 0)		// standard
			{
                EdifactStandardHandler st = new EdifactStandardHandler();
				st.QN(this.delimiters);
			}
			else if (this.componentType == 1)	// interchange
			{
                X12StandardHandler x = new X12StandardHandler();
				x.QN(this.delimiters);
			}
			else if (this.componentType == 2)	// schema
			{
				ICg a = new ICg();
				a.QN(this.delimiters);
			}
		}

		/// <summary>
		/// Returns 0 for a segment with no elements; otherwise returns the first element's value
		/// passed through Iul.v. QO and Qh use it for the count in their trailer events.
		/// </summary>
		private int GetCount(EdiSegment v)
		{
			if (v.i() <= 0) return 0;
			
			Ivm ss = v.Qu(0);
			return Iul.v(ss.i());
		}

		////////// HELPERS ///////////////////////////////////////////////////////
		// Checks if the component is busy, throws an exception if it is
		private void CheckBusy()
		{
			if (this.busy) throw new EdiEngineException(1100, "Component is busy.");
		}

		/// <summary>
		/// H() and K() bracket the feeding of characters; an empty string still calls both.
		/// </summary>
		private void ParseString(string sData)
		{
			this.validator.H();
			for(int x = 0; x < sData.Length; x++)
				this.validator.Qe(sData[x]);
			this.validator.K();
		}

		private void ParseStream(EngineStream iStream)
		{
			StreamReader s = null;
			try
			{
				// Encoding.GetEncoding throws ArgumentException for an unknown name. That
				// exception is not an IOException, so it passes out unwrapped.
				Encoding ed = System.Text.Encoding.GetEncoding(this.encoding);
				s = new StreamReader(iStream, ed);
				Char[] bufc = new Char[10000];
				int num_read = 0;

				this.validator.H();
				while((num_read = s.Read(bufc, 0, bufc.Length)) > 0)
				{
					for(int u = 0; u < num_read; u++)
						this.validator.Qe(bufc[u]);

					// Called after each chunk of up to 10000 chars, but only on the stream path.
					this.ch(0);
				}
				this.validator.K();
			}
			catch(IOException e)
			{
				// IOExceptions are wrapped with code 303. The stream itself is not closed here,
				// since its closing is decided in i().
				throw new EdiEngineException(e, 303, EdiEngineException.G(e));
			}
		}

		private void ParseFile(string sFileName)
		{
			TextReader s = null;
			try
			{
				s = wx.cs(new FileInputStream(sFileName), this.encoding);

				Char[] bufc = new Char[10000];
				int num_read = 0;

				this.validator.H();
				while((num_read = s.Read(bufc, 0, bufc.Length)) > 0)
				{
					for(int u = 0; u < num_read; u++)
						this.validator.Qe(bufc[u]);
				}
				this.validator.K();
			}
			catch(IOException e)
			{
				throw new EdiEngineException(e, 303, 
				                   "Could not parse EDI file: " + EdiEngineException.G(e));
			}
			finally
			{
				// The reader opened here is always closed; errors on close are ignored.
				if(s != null)
				{
					try
					{
						s.Close();
						s = null;
					}
					catch(IOException /* ignore any errors */) {}
				}
				
			}
		}

		private void CheckComplete()
		{
			// The residue is trimmed, so trailing whitespace alone does not count as an incomplete
			// segment.
			string sResidue = this.validator.r().Trim();
			if (sResidue.Length > 0)
				throw new EdiEngineException(1014, "Document contains incomplete segments.");

			// The innermost open block is reported first. For example, openBlocks = 7 (all three
			// open) gives the open transaction set message.
			if ((this.openBlocks & 4) != 0)
				throw new EdiEngineException(1015, "Document contains an open transaction set.");
			if ((this.openBlocks & 2) != 0)
				throw new EdiEngineException(1015, "Document contains an open functional group.");
			if ((this.openBlocks & 1) != 0)
				throw new EdiEngineException(1015, "Document contains an open interchange.");
		}

		////////// Translation preparation ///////////////////////////////////////
		private void PrepareTranslation()
		{
			// The writer uses outputEncoding when it is non-empty, otherwise the input encoding.
			this.writer.SetEncoding((this.outputEncoding.Length > 0 ? q() : x()));
			this.writer.SetCheckQualifiers(this.GetCheckQualifiers());
			
			if (this.inputType == 2 || this.translationType == 2)
				throw new EdiEngineException(1105, 
								"JSON support is not yet implemented.");

			// Format the user data for whichever output we need
			if (this.componentType == 0)		// standard
			{
				if (this.translationType == 0)
				{
					this.SetEDIStandard(1);
					this.writer.SetEDIStandard(2);
					Iuv m = (Iuv)((Ivq)this.writer).F();
					m.q(1);
					m.w(this.xmlNamespace);
				}
				else if (this.translationType == 1)
				{
					this.SetEDIStandard(2);
					this.writer.SetEDIStandard(1);
				}
			}
			else if (this.componentType == 1)	// interchange
			{
				if (this.translationType == 0)
				{
					this.SetEDIStandard(0);
					this.writer.SetEDIStandard(2);
					Iuv m = (Iuv)((Ivq)this.writer).F();
					m.q(0);
					m.w(this.xmlNamespace);
				}
				else if (this.translationType == 1)
				{
					this.SetEDIStandard(2);
					this.writer.SetEDIStandard(0);
				}
			}
			else if (this.componentType == 2)	// schema
			{
				if (this.translationType == 0)
				{
					this.SetEDIStandard(3);
					this.writer.SetEDIStandard(2);
					Iuv m = (Iuv)((Ivq)this.writer).F();
					m.q(3);
					m.w(this.xmlNamespace);
				}
				else if (this.translationType == 1)
				{
					this.SetEDIStandard(2);
					this.writer.SetEDIStandard(3);
				}
			}
			else if (this.componentType == 3)
			{
				if (this.translationType == 0)
				{
					this.SetEDIStandard(4);
					this.writer.SetEDIStandard(2);
					Iuv m = (Iuv)((Ivq)this.writer).F();
					m.q(4);
					m.w(this.xmlNamespace);
				}
				else if (this.translationType == 1)
				{
					this.SetEDIStandard(2);
					this.writer.SetEDIStandard(4);
					// force the layout to TX
					Iuv m = (Iuv)base.F();
					m.q(4);
				}
			}
			else if (this.componentType == 4)
			{
				if (this.translationType == 0)
				{
					this.SetEDIStandard(5);
					this.writer.SetEDIStandard(2);
					Iuv m = (Iuv)((Ivq)this.writer).F();
					m.q(5);
					m.w(this.xmlNamespace);
				}
				else if (this.translationType == 1)
				{
					this.SetEDIStandard(2);
					this.writer.SetEDIStandard(5);
					Iuv m = (Iuv)base.F();
					m.q(5);
				}
			}

			// Custom delimiters go to the writer only when set. Otherwise WriteInterchangeStart
			// may copy the input delimiters.
			if (this.delimitersSet)
			{
				this.writer.P(this.delimiters);
			}
			this.writer.SetSuffix(this.writerLevel);
			this.writer.Z(this.useSchemaId);
			this.writer.oo(true);
			this.writer.SetStrictValidation(this.GetStrictValidation());
			// The cross field validation writer gets same metadata
			this.validator.v(this.GetStrictValidation());
			this.validator.H(this.allowShortIsa);
		}

		////////// Translation cleanup ///////////////////////////////////////////
		private void CleanupTranslation()
		{
			this.validator.C();
			this.writer.DoReset();
			this.busy = false;
			this.openBlocks = 0;
			this.frames.Clear();
		}

	    ////////// Translation output ////////////////////////////////////////////
		private string RenameElement(string sIn)
		{
			if (this.translationType == 0)
			{
				int num = this.renameFrom.j();
				for (int x = 0; x < num; x++)
				{
					if (sIn.Equals(renameFrom.T(x)))
						return (string)renameTo.T(x);
				}
			}
			return sIn;	// not found or not checked
		}

		/// <summary>
		/// Joins the frame stack with slashes. For example, frames A and B with sIn C give "A/B/C";
		/// an empty stack returns sIn unchanged.
		/// </summary>
		private string GetFullPath(string sIn)
		{
			// get the full context
			int num = this.frames.j();
			if (num == 0)
				return sIn;

			string s = "";
			for (int x = 0; x < num; x++)
				s = s + ((string)frames.T(x) + "/");
			s += sIn;
			return s;
		}

		private EngineStream CreateOutputStream(string sFileName)
		{
			if (Iul.w(sFileName))
				throw new EdiEngineException(1000, 
								"The file name can not be empty.");

			// With overwrite false, an existing file is rejected with code 304 before any stream
			// is opened.
			if (!this.overwrite && Iul.wv(sFileName))
				throw new EdiEngineException(304, 
								"File exists and overwrite is set to false.");

			EngineStream outStream = null;
			try
			{
				outStream = new FileOutputStream(sFileName);	
			}
			catch(Exception /* bind all errors */)
			{
				// Any failure to open the file becomes code 304, and the original exception is not
				// attached.
				throw new EdiEngineException(304, 
								"Failed to create output stream for the file '" + 
								sFileName + "'.");
			}

			return outStream;
		}

        // called at an outbound interchange header
		private void WriteInterchangeStart(EdiSegment mc)
		{
            // The header's own elements are written only when the output formatter's pp() is true.
            EdiStandardHandler outFormatter = ((Ivq)this.writer).F();

			// This path runs when the validator reports F() and the writer reports GetIncludeUNA(). With no
			// user delimiters, the output delimiters are copied from the input formatter.
			if (this.validator.F() && 
				this.writer.GetIncludeUNA())
			{
				this.writer.SetIncludeUNA(true);

				if (!this.delimitersSet)
				{
					EdiStandardHandler inFormatter = base.F();
					outFormatter.QI(inFormatter.j());	// set based on input
				}
				// This early return skips the second, plain header start below.
				this.writer.StartInterchangeHeader("");
	
				if (outFormatter.pp())
				{
					this.WriteElements(mc);
				}
				return;
			}

            this.writer.StartInterchangeHeader("");
			if(outFormatter.pp())
			{
				this.WriteElements(mc);
			}
		}
		// called at an interchange trailer
        private void WriteInterchangeEnd(EdiSegment mc)
		{
			if (this.validator.F())
			{
				this.validator.e(false);
			}

			EdiStandardHandler cmf = base.F();
            // The input formatter's pI() is used when it is non-null, otherwise the formatter
            // itself.
            EdiStandardHandler inFormatter = cmf.pI() != null ? cmf.pI() : cmf;
			// The trailer segment is written when footers apply to translationType 0, or when the
			// input formatter's pE accepts it. The interchange footer itself is always created.
			if ((cmf.pV() && this.includeFooters && this.translationType == 0) ||
				(inFormatter.pE(mc)))
			{
				this.WriteElement(mc, true);
			}
			this.writer.CreateInterchangeFooter();
			this.writer.e(false);
		}
		// called at a group header
        private void WriteGroupStart(EdiSegment anodei)
		{
			this.writer.StartFunctionalGroupHeader();
			this.WriteElements(anodei);
		}
		// called at a group trailer
        private void WriteGroupEnd(EdiSegment mc)
		{
			EdiStandardHandler cmf = base.F();
            EdiStandardHandler inFormatter = cmf.pI() != null ? cmf.pI() : cmf;
			// Same rule as the interchange end but without the pV() check.
			if ((this.includeFooters && this.translationType == 0) ||
				(inFormatter.pE(mc)))
			{
				this.WriteElement(mc, true);
			}

			this.writer.CreateFunctionalGroupFooter();
		}
		// called at a transaction set header
        private void WriteTransactionStart(EdiSegment mc)
		{
			EdiStandardHandler cmf = base.F();
			EdiStandardHandler tlp = ((Ivq)this.writer).F(); // outbound component data
			string sPrefix = cmf.QB(mc);
			// The output formatter receives the input formatter's pO() before the header starts,
			// so the header is built with it.
			tlp.QL(cmf.pO());
			this.writer.StartTransactionHeader(sPrefix);
			if (tlp.pX())
			{
				this.WriteElements(mc);
			}
		}
		// called at a transaction set trailer
        private void WriteTransactionEnd(EdiSegment mc)
		{
			EdiStandardHandler cmf = base.F();
			// Unlike the group and interchange ends, there is no pE fallback; the trailer is
			// written only under these three conditions.
			if (((cmf.pR() && this.includeFooters && 
					this.translationType == 0)))
			{
				this.WriteElement(mc, true);
			}
			this.writer.CreateTransactionFooter();
		}

		private void WriteFrameStart(string sMetaData)
		{
			this.writer.oF(sMetaData);
		}

		private void WriteFrameEnd()
		{
			this.writer.dx();
		}

        private void WriteSegment(EdiSegment mc)
		{
			this.WriteElement(mc, false);
		}
		
		private void WriteElement(EdiSegment mc, bool bForceChildren)
		{
			// An element with no w() that holds a EdiEngineException in y() rethrows that EdiEngineException.
			if (mc.w() == null && mc.y() != null && mc.y() is EdiEngineException)
			{
				throw (EdiEngineException)mc.y();
			}

			// get this element name as the user wants it
			string sOrig = this.RenameElement(mc.x());
			// A non-null name for which base.v returns 0 is skipped entirely; a null name is still
			// written.
			if (!(sOrig == null || base.v(sOrig) != 0))
			{
				return;
			}

			string sFullPath;
            
			// we only use the full path when we are using XML to write out to X12
			if (this.translationType == 0)
			{
				sFullPath = GetFullPath(mc.x());

				// For translationType 0, the path uses the original name. The renamed and original
				// names go to the writer only when g(...) is nonzero.
				if (this.g(sOrig, mc.x()) == 0)
				{
					this.writer.x(sFullPath, null, null, bForceChildren);
				}
				else
				{
					this.writer.x(sFullPath, sOrig, mc.x(), bForceChildren);
				}
			}
			else
			{
				sFullPath = GetFullPath(sOrig);
				this.writer.x(sFullPath, null, null, bForceChildren);
			}

			this.WriteElements(mc);
			this.writer.EndSegment();
		}

        private void WriteElements(EdiSegment mc)
		{
			// Any exception ends the loop and is discarded, so the remaining elements of that
			// segment are not written and the translation goes on.
			try
			{
				int num = mc.i();
				for (int x = 0; x < num; x++)
				{
					Ivm qRef = mc.Qu(x);
					string sOrig = this.RenameElement(qRef.e());
					if (sOrig == null || base.v(sOrig) != 0)
					{
						this.writer.S(qRef, sOrig);
					}
				}
			}
			catch (Exception)
			{
				// eat it
			}
		}

		////////// Major translation methods /////////////////////////////////////
		// ISA
        #region Methods
        public void Qs(EdiSegment v)
		{
			// The interchange bit is set before any event or write, so CheckComplete sees the
			// block even if a later step throws.
			this.openBlocks |= 1;	// set the interchange bit
			EdiStandardHandler cmf = ((Ivq)this.writer).F();
			EdiStandardHandler hj = base.F();

			// When the reader and writer formatters are of kinds 1 and 2 in either order, a value
			// is copied from the kind-1 or kind-2 input handler to the output handler.
			if (cmf.pg() == 2 && hj.pg() == 1)
			{
				Iuv a = (Iuv)cmf;
				EdifactStandardHandler jgc = (EdifactStandardHandler)hj;
				a.S(jgc.U());
			}
			else if (cmf.pg() == 1 && hj.pg() == 2)
			{
				EdifactStandardHandler hgd = (EdifactStandardHandler)cmf;
				Iuv jj = (Iuv)hj;
				hgd.w(jj.m());
			}
			string eRef = hj.Qf(v);
			this.r(v.T(), eRef, this.validator.r());
			this.WriteInterchangeStart(v);
		}
		// IEA
		public void Qc(EdiSegment v)
		{
			// The bit is cleared before the control number is read, so a missing number does not
			// leave the interchange marked open.
			this.openBlocks &= ~1;	// clear the interchange bit
			EdiStandardHandler cmf = base.F();
			string sCtlNum ="";
			try
			{
				sCtlNum = cmf.pc(v);
			}
			catch(EdiEngineException)
			{
				// A missing control number is reported with code 10 and the translation continues
				// with an empty number; the last argument is the segment's element count plus one.
				this.s(10, "IX End Control Number is missing.", v.C(), 
				v.T(), "000", "8", "1", v.i() + 1);
			}
			this.x(v.T(), sCtlNum, this.validator.r());
			this.WriteInterchangeEnd(v);
		}
		// GS
		public void QE(EdiSegment v)
		{
			this.openBlocks |= 2;	// set the group bit
			EdiStandardHandler cmf = base.F();
			// QJ(v) gives the group control number passed to the group start event.
			string sCtlNum = cmf.QJ(v);
			this.P(v.T(), sCtlNum, this.validator.r());
			this.WriteGroupStart(v);
		}
		// GE
		public void QO(EdiSegment v)
		{
			this.openBlocks &= ~2;	// clear the group bit
			EdiStandardHandler cmf = base.F();
			string sCtlNum ="";
			try
			{
				sCtlNum = cmf.pc(v);
			}
			catch(EdiEngineException)
			{
				this.s(10, "GS End Control Number is missing.", v.C(), 
				v.T(), "000", "8", "1", v.i() + 1);
			}
			// The count comes from the trailer's first element, through GetCount.
			this.C(v.T(), sCtlNum, this.GetCount(v), this.validator.r());
			this.WriteGroupEnd(v);
		}
		// ST
		public void Qg(EdiSegment v)
		{
			this.openBlocks |= 4;	// set the transaction bit
			EdiStandardHandler cmf = base.F();
			// For UNH segments the controlling agency resets to "" for each message. It is taken
			// from the fourth component (index 3) of the second element only when that element has
			// at least four components.
			if ("UNH".Equals(v.T()))
			{
				this.writer.SetUNH2ControllingAgency("");		// by default
				if (v.i() >= 2)		// It has UNH and something else.
				{
					Ivm x = v.Qu(1);
					if(x.Qr() >= 4)
					{
						Ivg y = x.m(3);			// 4'th, Index 3
						this.writer.SetUNH2ControllingAgency(y.l());
					}
				}
			}
			string sSetID = cmf.Qu(v);
			string sCtlNum = cmf.QB(v);
			// Raises the transaction start event with the set id and control number from the input
			// formatter.
			this.x(v.T(), sSetID, sCtlNum, this.validator.r());
			this.WriteTransactionStart(v);
		}
		// SE
		public void Qh(EdiSegment v)
		{
			this.openBlocks &= ~4;	// clear the transaction bit
			EdiStandardHandler cmf = base.F();
			string sCtrl = "";
			try
			{
				sCtrl = cmf.pc(v);
			}
			catch(EdiEngineException)
			{
				this.s(10, "TX End Control Number is missing.", v.C(), 
				v.T(), "000", "8", "1", v.i() + 1);
			}
			// The transaction end event gets the trailer's count from GetCount.
			this.e(v.T(), sCtrl, this.GetCount(v), this.validator.r());
			this.WriteTransactionEnd(v);
		}
		// Begin Frame Line
		public void Qk(string sDefName)
		{
			// Order: the frame event first, then the writer, then the push, so the frame is on the
			// path only for elements written after it opened.
			this.Dk(sDefName);
			this.WriteFrameStart(sDefName);
			this.frames.Add(sDefName);
		}
		// End Frame Line
		public void QB()
		{
			// Pops the most recently pushed frame name after notifying the event sink and the
			// writer.
			this.hx();
			this.WriteFrameEnd();
			this.frames.y(this.frames.j() - 1);
		}

		// body or footer
        public void QQ(EdiSegment v)
		{
			// Raises the segment event with tag, name and b() before the segment is written.
			this.w(v.T(), v.x(), v.b(), this.validator.r());
			this.WriteSegment(v);
		}

		public void Qp(string V)
		{
		}

		public void QV(EdiSegment V)
		{
		}

		#endregion
		#region Old Methods

		////////// core event methods ////////////////////////////////////////////
		public void Ek(EdiStandardHandler am, string s)
		{
			EdifactMessageDescriptor anoden2 = this.j(s);
			// If no entry is found, Ek(s, GetEDIStandardVersion()) is called and the lookup is retried. The result may
			// still be null.
			if(anoden2 == null) // Not found
			{
				this.Ek(s, this.GetEDIStandardVersion());
				anoden2 = this.j(s);
			}

			// The validator receives whatever the second lookup returns.
			this.validator.C(anoden2);
		}

		public void FireOutput(byte[] data)
		{
			// With a stream, each chunk is written and EX() is called on it at once; any failure
			// becomes code 1000. Without one, bytes build up in outputData for P().
			if(this.outputStream != null)
			{
				try
				{
					this.outputStream.cz(data);
					this.outputStream.EX();
				}
				catch(Exception)
				{
					throw new EdiEngineException(1000, 
					"Failed to write output data to output stream.");
				}
			}
			else
				this.outputData.q(data);
		}

		public override void FireError(int e, string s)
		{
			if(this.events != null)
				this.events.s(e, s);
		}
		
		public void Ek(string sErrChars, string s)
		{
			if (this.events != null)
				this.events.c(sErrChars, s);
		}

		public override void c(int e, string s, int n, string s1, string s2, string s3, string s4, int n2)
		{
			if(this.events != null)
				this.events.T(e, s, n, s1, s2, s3, s4, n2);
		}
		// WARNING
		public void FireWarning(int e, string s, int n, string s2, string s3, string s4, int n3)
		{
			// Forwards through the same event as c(...), with "000" in the fourth argument.
			if (this.events != null)
				this.events.T(e, s, n, s2, "000", s3, s4, n3);
		}
			
		//STATUS EVENTS
		// ISA
		public void r(string s, string s1, string s2)
		{
			// Status events for headers, trailers, frames and segments forward their arguments
			// unchanged and do nothing when there is no events sink.
			if (this.events != null)
				this.events.h(s, s1, s2);
		}
		// GS
		public void P(string s, string s1, string s2)
		{
			if(this.events != null)
				this.events.o(s, s1, s2);
		}
		// ST
		public void x(string s, string s1, string s2, string s3)
		{
			if(this.events != null)
				this.events.X(s, s1, s2, s3);
		}

		public void Dk(string s)
		{
			if (this.events != null)
				this.events.T(s);
		}

		public void hx()
		{
			if (this.events != null)
				this.events.X();
		}

		// SE
		public void e(string s, string s1, int n, string s2)
		{
			if (this.events != null)
				this.events.T(s, s1, n, s2);
		}
		// GE
		public void C(string s, string s1, int n, string s2)
		{	if(this.events != null)
				this.events.K(s, s1, n, s2);
		}
		// IEA
		public void x(string s, string s1, string s2)
		{
			if(this.events != null)
				this.events.x(s, s1, s2);
		}
		// Body,Footer tags
		public void w(string s, string s1, string s2, string s3)
		{
			if(this.events != null)
				this.events.L(s, s1, s2, s3);
		}

		#endregion
	}
}

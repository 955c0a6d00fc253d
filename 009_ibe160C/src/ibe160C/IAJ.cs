/*
 * Turns input into written output. PerformTransform picks a source and passes it in chunks to
 * writeChars, and the overridden parser callbacks turn each parse event into a numbered
 * captureData call, whose text reaches writeOutput through sink and writeEvent. Sources are tried
 * in a fixed order: m_inputStream when EQ() is positive, then the key callback, then the m_source
 * or workingDoc file, then m_inputText. feedWithProgress copies raw input to a file or to
 * m_inputText, and writeOutput sends text to outputXMLStream, the callback, a named file or
 * m_output, and to Transform. A final writeChars call with bFinished true triggers
 * finishOutputStream.
 */
using System;
using System.IO;
using System.Text;

namespace ibe160C 
{
	internal class IAJ : IAu 
	{
		private int ActivationProperty;
		private bool saveOutputs;
		private bool ActivateOnPropertyChange;
		private bool DebugData;
		private bool overwrite;
		private long outputStreamLength;
		private IAY Transform;
		private ut m_source = new ut();
		private ut workingDoc = new ut();
		private ut m_outFileName = new ut();
		private ut m_inputText = new ut();
		private ut m_output = new ut();
		protected internal Cl m_inputStream = null;
		protected internal Cl outputXMLStream = null;
		private Cl m_outFileStream = null;
		private Cl fileOut = null;

		/// <summary>
		/// Ok is dispatched virtually, so a subclass override also runs here; a PA it throws is
		/// swallowed.
		/// </summary>
		public IAJ(object p, object pForm) : base(p, pForm) {
            try {
                this.Ok();
            } catch (PA) {
            }
        }

		/// <summary>
		/// Reads the stream in 4096-char blocks, decoded with the encoding GetEncoding returns for
		/// ((um)this).S(), and passes each block to both feedWithProgress and writeChars. The
		/// closing calls with true end the copy and the output. An IOException becomes PA 305.
		/// </summary>
		private void XMLparse(Cl txtInpStm) {
			int cnt = 0;
			try {
                System.IO.StreamReader sr = new System.IO.StreamReader((Stream)txtInpStm, Encoding.GetEncoding(((um)this).S()));
                char[] readData = new char [4*1024];

                while ((cnt = sr.Read(readData, 0, readData.Length)) > 0) {
                    this.feedWithProgress(new string(readData, 0, cnt), false);
                    this.writeChars(readData, cnt, false);
                }
                this.feedWithProgress("", true);
                this.writeChars(readData, 0, true);
			} catch (IOException ex) {
				throw new PA(ex, 305, PA.G(ex));
			}
		}

		public string GetInputText()
		{
			return this.m_inputText.x();
		}

		public bool isOverwrite()
		{
			return this.overwrite;
		}

		public void SetInputText(string sText)
		{
			this.m_inputText.H(sText);
		}

		public void SetActivationProperty(int iProperty)
		{
			this.ActivationProperty = iProperty;
		}

		public void ActivateOnChange(bool bVal)
		{
			this.ActivateOnPropertyChange = bVal;
		}

		public void debug(bool bVal)
		{
			this.DebugData = bVal;
		}

		public void SetTransform(IAY xTransform) 
		{
			this.Transform = xTransform;
		}
		
		/// <summary>
		/// Handles a whole text in one call; b decides whether the output is finished afterwards.
		/// </summary>
		public void prepareSimpleDocSink(string sSource, bool b)
		{
			this.feedWithProgress(sSource, b);
			this.write(sSource, this.v(sSource), b);
		}

		public void PerformTransform()
		{
			int iErr;

			if (this.m_inputStream != null)
			{
				// -1 stays in place if EQ throws, so an unreadable stream falls through to the
				// other sources.
				iErr = -1;
				try 
				{
					iErr = this.m_inputStream.EQ();
				} 
				catch (IOException) 
				{
				}

				if (iErr > 0) 
				{
					// Returning here skips every other source once the stream is used.
					XMLparse(this.m_inputStream);
					return;
				}
			}

			IAq gp = this.getKeyCallback();

            // The callback becomes the source only when gp.K() holds and gp.q() does not.
            if (gp != null && gp.K() && !gp.q())
            {
                this.finishSource();
            } 
            else if (this.m_source.w() > 0)
            {
                this.parseFile(this.m_source.x());
            }
            else if (this.workingDoc.w() > 0)
            {
                this.parseFile(this.workingDoc.x());
            }
            else if (this.m_inputText.w() > 0)
            {
                // Text set through SetInputText is written directly, without going through
                // feedWithProgress.
                this.write(this.m_inputText.x(), this.m_inputText.w(), true);
            }
        }

		/// <summary>
		/// DebugData, overwrite and the name and text fields keep their values across this reset.
		/// </summary>
		public override void Ok() {
			base.Ok();
			this.l(true);
			this.F(true);
			this.ActivationProperty = -1;
			this.saveOutputs = true;
			this.ActivateOnPropertyChange = false;
			this.outputStreamLength = 0L;
			this.Transform = null;
			this.KeyCallback = null;
		}

		/// <summary>
		/// length is passed on as given, so it must not exceed the length of source; callers pass
		/// this.v(source).
		/// </summary>
		private void write(string source, int length, bool bFinished)
		{
			writeChars(source.ToCharArray(), length, bFinished);
		}

		/// <summary>
		/// Unlike XMLparse, nothing is copied through feedWithProgress. After each 10000-char
		/// block, ((um)this).H() is called, and the trailing zero-length call with true finishes
		/// the output. The reader is closed in finally whatever happens, with close errors ignored.
		/// An IOException while reading becomes PA 303.
		/// </summary>
		private void parseFile(string sFile)
		{
            System.IO.TextReader reader = null;
            char[] buf;

            try
            {
                reader = wx.cs((Cl)(Stream)new Ow((Stream)(Cl)new Kl(sFile)),
                        ((um)this).S());
                buf = new char[10000];
                int len;
                while ((len = reader.Read(buf,0,buf.Length)) > 0)
                {
                    this.writeChars(buf, len, false);
                    ((um)this).H();
                }
                this.writeChars(buf, 0, true);
            }
            catch (IOException ex)
            {
                throw new PA(ex, 303, "Could not parse XML file: " + PA.G(ex));
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

		/// <summary>
		/// Pulls text from the callback until cb.s(-1, 1, bValue) leaves bValue[0] true. The text
		/// read in that last round is still processed, so the final block is not lost. With no
		/// callback set, nothing is finished.
		/// </summary>
		private void finishSource()
		{
			IAq cb  = this.getKeyCallback();
			bool[] bValue;

			if (cb == null) return;

			bValue = new bool[2];
			bValue[0]=false;
			while (!bValue[0])
			{
				cb.s("");
				cb.s(-1,1,bValue);
				string Buff = cb.T();
				this.feedWithProgress (Buff, false);
				this.write (Buff, this.v (Buff), false);
			}
			
			// cb.c(true) runs before the final empty calls that close the copy and the output.
			cb.c (true);
			this.feedWithProgress ("", true);
			this.write ("", 0, true);
		}

		/// <summary>
		/// Acts only when DebugData is set or m_source.w() is positive. The target is the m_source
		/// path, or the workingDoc path if m_source is empty. When this.v of the target is positive
		/// the text goes to the file; otherwise it is appended to m_inputText. fileOut is opened on
		/// the first chunk and stays open until a bFinished call closes and clears it, so the next
		/// run starts the file anew.
		/// </summary>
		private void feedWithProgress (string source, bool bFinished) {
            string outFile;
            System.Exception ex;
            
            if (this.DebugData || this.m_source.w() > 0) 
            {
                outFile = this.m_source.w() > 0 ? this.m_source.x() : this.workingDoc.x();
                
                if (this.v(outFile) > 0)
                {
                    try 
                    {
                        if (this.fileOut == null) {
                            this.fileOut = new KE(outFile);
                        }
                        this.fileOut.cz(Pb.Dw(source));
                        this.fileOut.EX();
                        
                        if (bFinished && this.fileOut != null) 
                        {
                            try {
                                this.fileOut.EV();
                            } catch (System.Exception eX) {
                                ex = eX;
                            }
                            this.fileOut = null;
                        }
                    } catch (System.Exception eX) {
                        ex = eX;
                        try {
                            this.fileOut.EV();
                        } catch (System.Exception) {
                        }
                        this.fileOut = null;
                        throw new PA(607, this.format("Failed to write XML to file \"{0}\": {1}.", outFile, PA.G(ex)));
                    }
                } 
                else {
                    this.m_inputText.T (source);
                }             
            }
		}

		/// <summary>
		/// Event codes: EJ 0, R 1, t 2, EW 3, ED 4, EM 5, cc 6 and Ea 7. Codes 1 and 2 are the ones
		/// IAC handles as element start and end. Each call passes this.S() as the text, and cc
		/// hands its value in the localName slot. z, Eu, cs and FireError drop their events.
		/// </summary>
		public override void EJ(string target) {
			this.captureData(0, this.S(), target, null, null);
		}
		
		public override void z(string name, string qName) {
		}			
		
		public override void Eu(string name)
		{
		}

		public override void ED(string name) {
			this.captureData(4, this.S(), name, null, null);
		}

		public override void cs(string name, KI numBytesRead) {			
		}

		public override void R(string name, string localName, string qName, bool isEmptyTag) {
			this.captureData(1, this.S(), name, localName, qName);
		}

		public override void t(string name, string localName, string qName, bool isEmptyTag) {
			this.captureData(2, this.S(), name, localName, qName);
		}

		public override void EM(string name) {
			this.captureData(5, this.S(), name, null, null);
		}

		public override void EW(string name) {
			this.captureData(3, this.S(), name, null, null);
		}
		
		public override void cc(string name, string value) {
			this.captureData(6, this.S(), name, value, null);
		}
		
		public override void Ea(string name) {
			this.captureData(7, this.S(), name, null, null);
		}

		public override void FireError(int a, string name) {
		}
		
		/// <summary>
		/// Here every event goes straight to sink; overrides such as IAC's decide which events
		/// pass.
		/// </summary>
		protected internal virtual void captureData(int eventType, string text, string name, string localName, string qname) {
			this.sink(eventType, text, name, localName, qname);
		}
		
		protected internal virtual void sink(int eventType, string text, string name, string localName, string qname) {
			this.writeEvent(eventType, text);
		}
		
		/// <summary>
		/// A leading U+FEFF byte order mark is dropped only from the first chunk of a stream, while
		/// outputStreamLength is 0. A 5-char first chunk that starts with it is passed as 4 chars
		/// from index 1, and the counter becomes 4. closeOutput sets the counter back to 0, so the
		/// next stream is checked again.
		/// </summary>
		protected internal virtual void writeChars(char[] str, int length, bool bFinished) {
			int iFrom = 0;
			if (this.outputStreamLength == 0L && length > 0)
			{
				if (str[0] == 65279) 
				{
					iFrom = iFrom + 1;
					length = length - 1;
				}
			}
			this.outputStreamLength += length;
			this.T(str, iFrom, length);
			if (bFinished) this.finishOutputStream();
		}
		
		protected internal virtual void writeEvent(int eventType, string text) {
			this.writeOutput(text);
		}
		
		/// <summary>
		/// The output file is closed before the callback is told. The callback receives P("") and
		/// s(-1, 2, ...) with bValue[0] true, then x(false). Transform's kB with ActivationProperty
		/// comes last.
		/// </summary>
		protected internal virtual void finishOutputStream() {
			this.n();
			this.closeOutput();
			IAq cb = this.getKeyCallback();
			bool[] bValue;
			if (cb != null && cb.H() && cb.a())
			{
				bValue = new bool[2];
				bValue[0]=true;
				cb.P("");
				cb.s(-1,2, bValue);
				cb.x(false);
			}
			if (this.Transform != null) this.Transform.kB(this.ActivationProperty);
		}

		/// <summary>
		/// Only m_outFileStream is closed here; outputXMLStream is not touched.
		/// </summary>
		protected internal void closeOutput() {
            if (this.m_outFileStream != null) {
                try {
                    this.m_outFileStream.EV();
                } catch (System.Exception) {
                }
                this.m_outFileStream = null;
			}
			this.outputStreamLength = 0L;	
		}
		
		/// <summary>
		/// With saveOutputs false, only Transform sees the text. When outputXMLStream is set it
		/// takes the text, and the return skips the callback, the file and Transform.EO; m_output
		/// then collects the text only when ActivateOnPropertyChange is set.
		/// </summary>
		protected internal void writeOutput(string str) {
            System.Exception ex;

            if (this.saveOutputs) {
                if (this.outputXMLStream != null) {
                    try {
                        this.outputXMLStream.cz(Pb.Dw(str));
                        this.outputXMLStream.EX();
                    } catch (System.Exception eX) {
                        ex = eX;
                        throw new PA (607, format ("Failed to write XML to output stream \"{0}\".", PA.G(ex)));
                    }

                    if (this.ActivateOnPropertyChange) this.m_output.T(str);
                    return;
                }

                IAq cb = this.getKeyCallback();
                bool[] bValue;
                if (cb != null && cb.H() && cb.a())
                {
                    bValue = new bool[2];
                    bValue[0]=false;
                    cb.P(str);
                    cb.s(-1, 2, bValue);
                }
                if (this.m_outFileName.w() > 0)
                {
                    // The existence check runs only before the file is first opened for a stream.
                    // So with overwrite false, an existing file is refused at the first write.
                    if (this.m_outFileStream == null && !this.isOverwrite() &&
                        new OE(this.m_outFileName.x()).v())
                    {
                        throw new PA(111, "OutputFile already exists and Overwrite is False.");
                    }
                    try {
                        if (this.m_outFileStream == null) {
                            this.m_outFileStream = new KE(this.m_outFileName.x());
                        }
                        this.m_outFileStream.cz(Pb.Dw(str));
                        this.m_outFileStream.EX();
                    } catch (System.Exception eX) {
                        ex = eX;
                        // closeOutput also resets outputStreamLength, so a later write is treated
                        // as the start of a new stream.
                        this.closeOutput();
                        throw new PA(607, this.format("Failed to write XML to file \"{0}\": {1}.", this.m_outFileName.x(), PA.G(ex)));
                    }
                            
                    if (this.ActivateOnPropertyChange)
                    {
                        this.m_output.T(str);
                    }
                }
                else
                {
                    // With no file name, the text always builds up in m_output.
                    this.m_output.T(str);
                }
            }
            if (this.Transform != null)
            {
                this.Transform.EO(this.ActivationProperty, str);
            }
        }
	}
}

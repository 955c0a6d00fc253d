/*
 * Parses SEF text line by line into a fresh ICb. A line starting with a dot switches the current
 * section through checkSection. Every other non-blank line goes to checkRule, which passes it to
 * that section's ICE factory and adds the result to the validator. G opens a file and closes the
 * reader when done. The section and loopType fields carry state from a header line to the rule
 * lines below it.
 */
using System;
using System.IO;

namespace ibe160C
{
	//IBEValidatorParser class parses .SEF format files and creates IBEValidatorX12 or
	//IBEValidatorEdifact exlusion rule object structures
	internal sealed class ICl : uK 
	{
		private ICb validator;
		/// <summary>
		/// Stays -1 until the first header; rule lines before it match no branch in checkRule and
		/// are dropped.
		/// </summary>
		private int section = -1;
		private int loopType = -1;
		internal static byte[] ki;
		
		//Reads an SEF file and parses it into a validator object
		public ICl() 
		{
			this.section = -1;
			this.loopType = -1;
		}

        public ICb G(string fileName) 
        {
            TextReader tr = new StreamReader((Stream)(EngineStream) new FileInputStream(fileName));
		    return (validate(tr, true));
        }
        
		public ICb y(EngineStream sourceFileStream) 
		{
			TextReader tr = new StreamReader((Stream) sourceFileStream);
			return (validate(tr, false));
		}

		private ICb validate(TextReader tr, bool closeObject)
		{
			int lineNum = 0;

			try
			{
				string rule;
			
				this.section = -1;
				this.validator = new ICb();

				while ((rule = tr.ReadLine()) != null) 
				{
					lineNum++;

					if (rule.StartsWith(".")) 
					{
						this.section = checkSection(rule);
					}
						//ignore non rule lines
					else if (rule.Trim().Length > 0) 
					{
						checkRule(rule, lineNum);
					}
				}
			}
			catch (EdiEngineException) 
			{
				// Engine exceptions pass through unchanged; any other exception is wrapped with
				// code 1000 and the current line number.
				throw;
			}
			catch (System.Exception e) 
			{
				throw new EdiEngineException(1000, "Error while parsing SEF file at line " + lineNum + ": " + EdiEngineException.G(e));
			}
			finally 
			{
				if (tr != null && closeObject)
				{
					tr.Close();
				}
			}

            return validator;
		}
		
		private int checkSection(string rule)
		{
			int spacePos = rule.IndexOf(' ');

			if (spacePos < 0) spacePos = rule.Length;

			string section = Pb.W(rule, 1, spacePos).ToUpper();
			
			if (section.Equals("INI"))
				return 0;
			
			if (section.Equals("SETS"))
				return 1;
			
				if (section.Equals("SEGS"))
				return 2;
			
			if (section.Equals("COMS"))
				return 3;
			
			if (section.Equals("ELMS"))
				return 4;
			
			if (section.Equals("CODES"))
				return 5;
			
			// Exact names are tested first. A TEXT name ending in SETS, SEGS, COMS or ELMS sets
			// loopType to 0, 1, 2 or 3 and yields 6; any other TEXT name yields 7.
			if (section.StartsWith("TEXT"))
			{
				if (section.EndsWith("SETS"))
				this.loopType = 0;
				else if (section.EndsWith("SEGS"))
				this.loopType = 1;
				else if (section.EndsWith("COMS"))
				this.loopType = 2;
				else if (section.EndsWith("ELMS"))
				this.loopType = 3;
				else
				return 7;
				
				return 6;
			}
			
			// 7 has no branch in checkRule, so lines in unknown sections are skipped.
			return 7;
		}
						
		private void checkRule(string srule, int lineNum)
		{
			EdiStringTokenizer rule = new EdiStringTokenizer(srule, lineNum);

			if (this.section == 0) 
			{ // INI
				setIni(srule);
			}
			else if (this.section == 1) 
			{ // SETS
				validator.m(ICE.m(rule));
			}
			else if (this.section == 2) 
			{ // SEGS
				validator.P(ICE.i(rule));
			}
			else if (this.section == 3) 
			{ // COMS
				validator.F(ICE.b(rule));
			}
			else if (this.section == 4) 
			{ // ELMS
				validator.r(ICE.y(rule));
			}
			else if (this.section == 5) 
			{ // CODES
				validator.v(ICE.S(rule));
			}
			else if (this.section == 6) 
			{ // ExclTEXT
				validator.XT(ICE.P(rule, this.loopType));
			}
		}
		
		//sets the INI section
		private void setIni(string rule) 
		{
			// b must run before C, because C builds the dictionary version differently when
			// envType is X12 (0).
			string[] infoList = Pb.P(rule, ",", true, true);
			validator.T(infoList[0].Trim());
			validator.b(infoList[3].Trim());
			validator.C(infoList[2].Trim());
		}
	}
}

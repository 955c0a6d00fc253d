/*
 * Verifies DKIM-Signature header fields of a mail message in stages that must run in order:
 * header, then body, then Verify. ProcessHeader parses the header and builds one TElDKSignature
 * per usable DKIM-Signature field. It feeds the fields named in each signature's header list into
 * that signature's non-body hash and moves FState from 0 to 1. ProcessBodyLine then feeds
 * canonicalized body lines into each signature's body hash, holding back empty lines and honouring
 * an optional length limit. ProcessMessage drives both stages from a stream. Verify lazily hashes
 * the signature field itself and checks the result against a DNS key record, and Reset clears
 * everything so the object can be reused.
 */
using System;
using System.Text;

namespace SBDomainKeys {

	public class TElDomainKeysVerifier : TElDomainKeysClass
	{
		/// <summary>
		/// Guards Dispose so the owned objects are freed only once.
		/// </summary>
		internal bool FDisposed;
		internal TElDKSignature[] FSignatures;
		/// <summary>
		/// Only cleared by Reset; the per-signature counters in FSigEmptyLines are what
		/// ProcessBodyLine uses.
		/// </summary>
		internal int FEmptyLines;
		/// <summary>
		/// Count of held-back empty body lines per signature index, allocated by ProcessHeader once
		/// the signature count is known.
		/// </summary>
		private int[] FSigEmptyLines;
		/// <summary>
		/// 0 while waiting for the header, 1 once ProcessHeader has succeeded and body lines are
		/// accepted.
		/// </summary>
		internal short FState;
		internal SBMIME.TElMessageHeader FParsedHeader;
		/// <summary>
		/// Raw header lines kept from ProcessHeader so that Verify can later locate and hash the
		/// DKIM-Signature field.
		/// </summary>
		internal SBStringList.TElStringList FHeaders;
		internal string FDomain;
		internal string FUserIdentity;

		public TElDomainKeysVerifier(SBBaseClasses.TSBComponentBase AOwner) 
		{
			FHeaders = new SBStringList.TElStringList();
			FParsedHeader = new SBMIME.TElMessageHeader();
			FParsedHeader.ParseAddresses = false;
			FDisposed = false;
			FSignatures = new TElDKSignature[0];
			// Runs last so a new verifier starts in the header state with no signatures.
			Reset();
		}

		/// <summary>
		/// Returns 0 on success, 1 when called outside the header state, 2 when the header cannot
		/// be parsed, 4 when no usable signature was found, and 9 for a non-numeric t= or x= value.
		/// A field whose ParseSignature call fails is dropped without failing the call.
		/// </summary>
		public int ProcessHeader(SBStringList.TElStringList Header)
		{
			int result;
			int i, j;
			if (FState != 0)
			{
				result = 1; // Incorrect state
				return result;
			}
	
			// Kept because HashSignature needs the same raw lines when Verify runs.
			FHeaders.Assign(Header);
			string charset;
			charset = "us-ascii";
			if (FParsedHeader.Parse(SBUtils.__Global.AnsiStringOfString(Header.Text), ref charset, false) != 0)
			{
				result = 2; // Error in the message header
				return result;
			}
	
			// search for signatures
			for (i = 0; i <= FParsedHeader.HeaderFields.Count - 1; i++)
			{
				SBMIME.TElMessageHeaderField field = FParsedHeader.GetField(i);
				if ((field == null) || (string.Compare(field.Name, "DKIM-Signature", SBConstants.__Global.BoolStringCompareOption[1]) != 0))
					continue;
	
				// h= is a colon-separated list of header names, split below.
				StringBuilder l = new StringBuilder(__Global.ExtractParamValue(field, "h"));
				// FDomain and FUserIdentity are overwritten by each field that has d=, so
				// afterwards they hold the last such field's values. Verify reads the domain and
				// identity of each signature itself.
				FDomain = __Global.ExtractParamValue(field, "d");
	
				if (SBStrUtils.__Global.StringIsEmpty(FDomain))
					continue;
	
				FUserIdentity = __Global.ExtractParamValue(field, "i");
				// With no i= the identity defaults to the domain, for example d=example.org gives
				// "@example.org".
				if (SBStrUtils.__Global.StringIsEmpty(FUserIdentity))
					FUserIdentity = "@" + FDomain;
	
				if (l.Length > 0)
				{
					SBStringList.TElStringList headers = new SBStringList.TElStringList();
					while ((l != null) && (l.Length > 0))
					{
						// Splits the list one name at a time, for example "From : To" yields
						// "From" and then "To" after trimming.
						j = l.ToString().IndexOf(':');
						string header;
						if (j < 0)
						{
							header = l.ToString();
							l = null;
						}
						else
						{
							header = l.ToString().Substring(0, j - 0);
							l.Remove(0, j + 1);
						}
	
						headers.Add(SBStrUtils.__Global.StringTrim(header));
					}
	
					if (headers.Count <= 0)
						continue;
	
					headers.Sort();
	
					TElDKSignature sig = new TElDKSignature();
					result = __Global.ParseSignature(field, sig);
					if (result == 0)
					{
						object arr = FSignatures;
						// Grows the array by one and stores the new signature in the last slot.
						SBUtils.__Global.SetLength(ref arr, (int)(FSignatures?.Length ?? 0) + 1);
						FSignatures = (TElDKSignature[])arr;
						FSignatures[(int)(FSignatures?.Length ?? 0) - 1] = sig;
						sig.FAvailable = true;
						// Records the field's position in the parsed header.
						sig.FIndex = i;
						sig.BodyHashLimit = __Global.ExtractParamValue(field, "l");
                        sig.VerifierBodyHashLimit = __Global.ExtractParamValue(field, "bh");
						sig.FSignatureField = field.Clone();
						sig.Domain = FDomain;
						string str = __Global.ExtractParamValue(field, "t");
						// t= is read only when it is non-empty and at most 12 characters long; a
						// longer value is ignored rather than rejected.
						if ((str != "") && ((str?.Length ?? 0) <= 12))
						{
							if (!__Global.IsNumeric(str))
							{
								result = 9; // incorrect signature parameters
								return result;
							}
	
							// The value is taken as a count of seconds and narrowed to uint before
							// conversion.
							sig.SignatureTime = __Global.GetDateTimeFromSecondsCount((uint)SBStrUtils.__Global.StrToInt64(str));
						}
	
						str = __Global.ExtractParamValue(field, "x");
						if ((str != "") && ((str?.Length ?? 0) <= 12))
						{
							if (!__Global.IsNumeric(str))
							{
								result = 9; // incorrect signature parameters
								return result;
							}
	
							sig.SignatureExpired = __Global.GetDateTimeFromSecondsCount((uint)SBStrUtils.__Global.StrToInt64(str));
						}
					}
					else
					{
						object o = sig;
						// A signature that failed to parse is freed and not added.
						SBUtils.__Global.FreeAndNil(ref o);
						sig = (TElDKSignature)o;
					}
				}
			}
	
			if ((int)(FSignatures?.Length ?? 0) == 0)
			{
				result = 4; // No signatures found
				return result;
			}
	
			// Each signature hashes its listed header fields now, before any body line arrives.
			for (i = 0; i <= (int)(FSignatures?.Length ?? 0) - 1; i++)
			{
				HashHeader(Header, FSignatures[i]);
			}
	
			// One empty-line counter per signature, all starting at zero.
			FSigEmptyLines = new int[(int)(FSignatures?.Length ?? 0)];
			FState = 1; // body
	
			result = 0;
	
			return result;
		}

		public int ProcessHeader(string Source)
		{
			SBStringList.TElStringList sl = new SBStringList.TElStringList();
			try
			{
				sl.Text = Source;
				return ProcessHeader(sl);
			}
			finally
			{
				object o = sl;
				SBUtils.__Global.FreeAndNil(ref o);
				sl = (SBStringList.TElStringList)o;
			}
		}

		/// <summary>
		/// Must be called once per signature index for every body line, in order. Returns 1 outside
		/// the body state and 4 for an index past the end of the array.
		/// </summary>
		public int ProcessBodyLine(string S, int SignatureIndex)
		{
			int result;
			byte[] buf;
            SBMath.TLInt limitRest;
            int chop = 0;
			buf = null;
	
			if (FState != 1)
			{
				result = 1;// Incorrect state
				return result;
			}
	
			if (SignatureIndex + 1 > (int)(FSignatures?.Length ?? 0))
			{
				result = 4;// Incorrect signature index
				return result;
			}
	
			string line;
			// Relaxed canonicalization (1) strips whitespace first, so a line of only whitespace
			// counts as empty.
			if (FSignatures[SignatureIndex].BodyCanonicalization == 1)
				line = __Global.RemoveWhiteSpaces(S);
			else
				line = S;
	
			if (line == "\r\n")
				line = "";
	
			SBUtils.__Global.SetLength(ref buf, 0);
            SBMath.__Global.LCreate(out limitRest);
            // Empty lines are only counted here. They are hashed later, when a non-empty line
            // follows, so trailing empty lines at the body end are never hashed. The counter is
            // kept per signature index.
            if (SBStrUtils.__Global.StringIsEmpty(line))
				FSigEmptyLines[SignatureIndex]++;
			else
			{
				// A non-empty line releases the held-back empty lines, one CRLF each, before the
				// line itself is hashed.
				while (FSigEmptyLines[SignatureIndex] > 0)
				{
					if (!SBMath.__Global.LNull(FSignatures[SignatureIndex].FBodyHashLimit))
					{
						// With a limit, a CRLF is hashed only if it fits: for limit 10 and 9 bytes
						// done, 9+2 exceeds 10, so it is skipped but still counted off.
						SBMath.__Global.LInit(ref limitRest, "2");
						SBMath.__Global.LAdd(limitRest, FSignatures[SignatureIndex].FBodyHashDone, ref limitRest);
						if (!SBMath.__Global.LGreater(limitRest, FSignatures[SignatureIndex].FBodyHashLimit))
						{
							SBMath.__Global.LInit(ref limitRest, "2"); 
							SBMath.__Global.LAdd(limitRest, FSignatures[SignatureIndex].FBodyHashDone, ref FSignatures[SignatureIndex].FBodyHashDone);
		                    AddCrlfBodyHash(FSignatures[SignatureIndex], true);
						}
					}
					else
						AddCrlfBodyHash(FSignatures[SignatureIndex], true);
	
					FSigEmptyLines[SignatureIndex]--;
				}
	
				// The byte count to hash is the canonical line plus CRLF, for example "abc" under
				// simple canonicalization gives 5.
				StringBuilder s0 = new StringBuilder(__Global.RemoveWhiteSpaces(S));
				s0.Append("\r\n");
				StringBuilder s1 = new StringBuilder(S);
				s1.Append("\r\n");
	
				switch (FSignatures[SignatureIndex].BodyCanonicalization)
				{
					case 0:  // simple
						chop = s1.Length;
						break;
		
					case 1:  // relaxed
						chop = s0.Length;
						break;
		
				}
	
				// The big-number values travel as hex strings through DecToHex and HexToInt.
				if (!SBMath.__Global.LNull(FSignatures[SignatureIndex].FBodyHashLimit))
				{
					SBMath.__Global.LInit(ref limitRest, SBMath.__Global.DecToHex((uint)chop));
					SBMath.__Global.LAdd(limitRest, FSignatures[SignatureIndex].FBodyHashDone, ref limitRest);
					// Truncates to what the limit allows: with limit 100, 97 done and chop 5, chop
					// becomes 3, so only "abc" without its CRLF is hashed and the done count
					// reaches 100. Later lines get chop 0 and add nothing.
					if (SBMath.__Global.LGreater(limitRest, FSignatures[SignatureIndex].FBodyHashLimit))
					{
						SBMath.__Global.LSub(FSignatures[SignatureIndex].FBodyHashLimit, FSignatures[SignatureIndex].FBodyHashDone, ref limitRest);
						chop = __Global.HexToInt(SBMath.__Global.LToStr(limitRest));
					}
	
					SBMath.__Global.LInit(ref limitRest, SBMath.__Global.DecToHex((uint)chop));
					SBMath.__Global.LAdd(limitRest, FSignatures[SignatureIndex].FBodyHashDone, ref FSignatures[SignatureIndex].FBodyHashDone);
				}
	
				switch (FSignatures[SignatureIndex].BodyCanonicalization)
				{
						case 0: // simple
							buf = SBUtils.__Global.BytesOfString(s1.ToString());
							// Cuts the buffer to chop bytes so a partial line can be hashed at the
							// limit.
							SBUtils.__Global.SetLength(ref buf, chop);
							AddHash(FSignatures[SignatureIndex], buf, true);
							break;
			
						case 1: // relaxed
							buf = SBUtils.__Global.BytesOfString(s0.ToString());
							SBUtils.__Global.SetLength(ref buf, chop);
							AddHash(FSignatures[SignatureIndex], buf, true);
							break;
				}
			}

            // Early returns above happen before limitRest is created, so it is destroyed on every
            // path that made it.
            SBMath.__Global.LDestroy(ref limitRest);
            result = 0;
	
			return result;
		}

		/// <summary>
		/// Resets first, then reads the stream in 1024-byte chunks and splits it on CRLF. Header
		/// lines collect until an empty line triggers ProcessHeader, and each later line goes to
		/// ProcessBodyLine for every signature. Returns 7 when a read yields nothing before the
		/// end, and 2 when more than 1024 characters accumulate without a CRLF. Otherwise it
		/// returns the first non-zero stage result, or 0.
		/// </summary>
		public int ProcessMessage(System.IO.Stream Stream)
		{
			int result = 7;
			int read;
			int pos;

            string str;
			byte[] buf;
			StringBuilder l;
			long oldpos;
			SBStringList.TElStringList messageHeaders;
			Reset();
	
			// Position and Length are read and Position is restored, so the stream must support
			// seeking.
			oldpos = Stream.Position;
			messageHeaders = new SBStringList.TElStringList();
			try
			{
				l = new StringBuilder();
				for (; ; )
				{
					buf = new byte[1024];
					read = Stream.Read(buf, 0, (int)(buf?.Length ?? 0));
					SBUtils.__Global.SetLength(ref buf, read);
					if (read == 0)
					{
						if (Stream.Position == Stream.Length)
							break; // eof - success
		
						return result;
					}
	
					l.Append(SBUtils.__Global.StringOfBytes(buf));
	
					do
					{
						// Lines are split on CRLF. A final fragment without a CRLF is
						// processed as a body line at the end of the stream.
						pos = l.ToString().IndexOf(SBConstants.__Global.CRLF);
						if (pos >= 0)
						{
							str = l.ToString(0, pos - 0);
							l.Remove(0, pos + 2);
							switch (FState)
							{
									case 0: // reading header
										// The empty line that ends the header is added before
										// ProcessHeader sees the list.
										messageHeaders.Add(str);
										if (SBStrUtils.__Global.StringIsEmpty(str))
										{
											result = ProcessHeader(messageHeaders);
											if (result != 0)
												return result;
										}
										break;
					
									case 1: // reading body
										for (int i = 0; i <= (int)(FSignatures?.Length ?? 0) - 1; i++)
										{
											result = ProcessBodyLine(str, i);
											if (result != 0)
												return result;
										}
										break;

							}
						}
						else
							if (l.Length > 1024)
						{
							result = 2;
							return result;
						}
					} while (pos >= 0);
				}
	
				// A final fragment with no CRLF is still treated as a body line.
				if ((FState == 1) && (l.Length > 0))
				{
					str = l.ToString();
					for (int i = 0; i <= (int)(FSignatures?.Length ?? 0) - 1; i++)
					{
						result = ProcessBodyLine(str, i);
						if (result != 0)
							return result;
					}
				}

				result = 0;
			}
			finally
			{
				// Restored on every exit so the caller can reread the stream.
				Stream.Position = oldpos;
			}
		
			return result;
		}

		/// <summary>
		/// Returns 5 for an out-of-range index, otherwise the signature's own Verify result. A
		/// result of 1 becomes 9 when the record is in exact mode and the i= identity is outside
		/// the d= domain, and 10 when the identity fails the record's key granularity.
		/// </summary>
		public short Verify(int SigIndex, TElDKDNSRecord DNSRec)
		{
			short result;
			result = (short)5;
			if (SigIndex + 1 > (int)(FSignatures?.Length ?? 0))
			{
				return result;
			}
	
			// Hashes the signature field once; Hashed stays false if HashSignature cannot find the
			// field.
			if (!FSignatures[SigIndex].Hashed)
				HashSignature(FHeaders, FSignatures[SigIndex]);
	
			result = FSignatures[SigIndex].Verify(DNSRec);
	
			string sigDomain = FSignatures[SigIndex].Domain;
			string sigIdentity = __Global.ExtractParamValue(FSignatures[SigIndex].FSignatureField, "i");
			if (SBStrUtils.__Global.StringIsEmpty(sigIdentity))
				sigIdentity = "@" + sigDomain;

			if ((result == 1) && DNSRec.ExactMode && !__Global.SameDomainOrSubdomain(sigDomain, sigIdentity, true))
				result = (short)9; // domain and i= don't match
			if ((result == 1) && !__Global.MatchMail(DNSRec.KeyGranularity, sigIdentity))
				result = (short)10; // hashed local part doesn't match
	
			return result;
		}

		public void Reset()
		{
			// Reset global properties
			FEmptyLines = 0;
			// Returns to the header state so ProcessHeader is accepted again.
			FState = 0; // waiting for headers
			FDomain = "";
			FUserIdentity = "";
	
			// Reset dynamic structures
			for (int i = 0; i <= (int)(FSignatures?.Length ?? 0) - 1; i++)
			{
				// Frees each signature before shrinking the array so none outlives the reset.
				object o = FSignatures[i];
				SBUtils.__Global.FreeAndNil(ref o);
				FSignatures[i] = (TElDKSignature)o;
			}
	
			object arr = FSignatures;
			SBUtils.__Global.SetLength(ref arr, 0);
			FSignatures = (TElDKSignature[])arr;
	
			// Reset handling structures
			FParsedHeader.Clear();
			FHeaders.Clear();
		}

		/// <summary>
		/// Exposes the indexer under the name Signatures; an out-of-range index gives null rather
		/// than an exception.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElDKSignature this[int Index] => FReadSignature(Index);

		public int SignaturesCount => FGetSignaturesCount();

		#region Internal methods

		#region ReadSignature

		internal TElDKSignature FReadSignature(int Index)
		{
			TElDKSignature result;
			if (Index + 1 > (int)(FSignatures?.Length ?? 0))
			{
				result = null;
			}
			else
			{
				result = FSignatures[Index];
			}
	
			return result;
		}

		#endregion

		#region GetSignaturesCount

		internal int FGetSignaturesCount()
		{
			int result;
			result = (int)(FSignatures?.Length ?? 0);
			return result;
		}

		#endregion

		/// <summary>
		/// First unfolds continuation lines, so ["Subject: a", " b"] becomes ["Subject: a\r\n b"].
		/// Then, for each name in the signature's header list in order, it takes the bottom-most
		/// line starting with "name:" and removes it. A repeated name therefore picks the next
		/// earlier instance.
		/// </summary>
		protected internal void HashHeader(SBStringList.TElStringList Header, TElDKSignature Signature)
		{
			SBStringList.TElStringList curHeader = new SBStringList.TElStringList();
			curHeader.Clear();
			curHeader.Assign(Header);

            for (int i = 1, j = 0; i < curHeader.Count; i++, j++)
            {
                while ((i <= curHeader.Count - 1) && 
				    (curHeader[i].Length > 0) && 
				    ((curHeader[i].StartsWith(new String('\t', 1))) || (curHeader[i].StartsWith(new String(' ', 1)))))
                {
                    curHeader[j] = curHeader[j] + "\r\n" + curHeader[i];
					curHeader.RemoveAt(i);
                }
            }
	
			string[] fields;
			string temp;
			string temp2;
			fields = SBStrUtils.__Global.StringSplit(Signature.FHeaderFields, ':', true);
			if (fields != null)
            {
                for (int i = 0, j = fields.Length - 1; i <= j; i++)
                    {
                        temp = fields[i] + ":";
                        for (int k = curHeader.Count - 1; k >= 0; k--)
						{
							temp2 = curHeader[k];
							if (SBStrUtils.__Global.StringStartsWith(temp2, temp, true))
							{
								curHeader.RemoveAt(k);
								// Simple mode hashes the line as is plus CRLF.
								if (Signature.HeaderCanonicalization == 0)
								{
									// simple
									temp2 += "\r\n";
									AddHash(Signature, SBUtils.__Global.BytesOfString(temp2), false);
								}
								else
								{
									// Relaxed mode passes the value after the colon through
									// RemoveWhiteSpaces and drops one leading space. It then
									// prefixes the lowercased, trimmed name and colon and appends
									// CRLF.
									temp2 = SBStrUtils.__Global.StringSubstring(temp2, (SBStrUtils.__Global.StringIsEmpty(temp) ? 0 : temp.Length));
									temp2 = __Global.RemoveWhiteSpaces(temp2);
									if ((temp2.Length > 0) && (temp2[0] == ' '))
										temp2 = SBStrUtils.__Global.StringSubstring(temp2, 1);
					
									temp2 = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringToLower(temp)) + temp2 + "\r\n";
									AddHash(Signature, SBUtils.__Global.BytesOfString(temp2), false);
								}
								break;							
							}
						}
                    }
                SBUtils.__Global.ReleaseArray(ref fields);		
            }
		}

		/// <summary>
		/// Unfolds the header the same way as HashHeader. It then finds the first line whose
		/// whitespace-stripped text contains the b= value and hashes that line with the b= value
		/// removed and no trailing CRLF.
		/// </summary>
		protected internal void HashSignature(SBStringList.TElStringList Header, TElDKSignature Signature)
		{
			SBStringList.TElStringList curHeader;
			curHeader = new SBStringList.TElStringList();
			curHeader.Clear();
			curHeader.Assign(Header);
            for (int i = 1, j = 0; i < curHeader.Count; i++, j++)
            {
                while ((i <= curHeader.Count - 1) && 
				    (curHeader[i].Length > 0) && ((curHeader[i].StartsWith(new String('\t', 1))) || (curHeader[i].StartsWith(new String(' ', 1)))))
                {
                    curHeader[j] = curHeader[j] + "\r\n" + curHeader[i];
					curHeader.RemoveAt(i);
                }
            }
	
            if (Signature.FSignatureField != null)
            {
                string sHdrValue = Signature.FSignatureField.GetParamValue("b");

                // search for the signature in the header
                var i = 0;
                while ((i < curHeader.Count) && (SBStrUtils.__Global.StringIndexOf(__Global.RemoveWhiteSpaces(curHeader[i]), sHdrValue) < 0))
                    i++;

                // When no line carries the b= value, nothing is hashed and Hashed stays false.
                if (i >= curHeader.Count)
                    return;

                const string fieldName = "DKIM-Signature:";

                string line;
                if (Signature.HeaderCanonicalization != 0)
                {
                    // relaxed
                    line = curHeader[i];
                    // Relaxed mode drops the field name by its length, normalizes whitespace and
                    // puts back the name in lower case.
                    line = SBStrUtils.__Global.StringSubstring(line, (fieldName == null ? 0 : fieldName.Length), (line == null ? 0 : line.Length));
                    line = __Global.RemoveWhiteSpaces(line);
                    if (line[0] == ' ')
                        line = SBStrUtils.__Global.StringSubstring(line, 1, (line == null ? 0 : line.Length));
                
                   line = __Global.LowerCase(fieldName) + line;
                }
                else
                    line = curHeader[i];

				// The signature value itself must not be part of its own hash, so it is cut out.
				line = line.Replace(sHdrValue, "");
				AddHash(Signature, SBUtils.__Global.BytesOfString(line), false);
                Signature.Hashed = true;
            }
		}
	
		protected internal void AddHash(TElDKSignature Signature, byte[] Data, bool BodyHash)
		{
			// Digest 0 selects SHA-1 and 1 selects SHA-256; any other value hashes nothing.
			// BodyHash chooses the body hash object over the header one.
			switch (Signature.DigestAlgorithm)
			{
					case 0: // sha1  
						if (BodyHash)
							Signature.FHashSHA1_L.Update(Data);
						else
							Signature.FHashSHA1.Update(Data);
						
						break;
			
					case 1: // sha256
						if (BodyHash)
							Signature.FHashSHA256_L.Update(Data);
						else
							Signature.FHashSHA256.Update(Data);

						break;

			}
		}

		internal void AddCrlfBodyHash(TElDKSignature Signature, bool BodyHash)
		{
			AddHash(Signature, SBConstants.__Global.CRLFByteArray, BodyHash);
		}

		#endregion

		protected internal override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						int i, l;
						{
							object o = FParsedHeader;
							SBUtils.__Global.FreeAndNil(ref o);
							FParsedHeader = (SBMIME.TElMessageHeader)o;
						}
						{
                            object o = FHeaders;
							SBUtils.__Global.FreeAndNil(ref o);
							FHeaders = (SBStringList.TElStringList)o;
						}						
						l = (int)(FSignatures?.Length ?? 0);
						// Frees signatures 0 through length-1 using a 1-based counter.
						if (1 <= l)
						{
							l++;
							i = 1;
							do
							{
								object o = FSignatures[i - 1];
								SBUtils.__Global.FreeAndNil(ref o);
								FSignatures[i - 1] = (TElDKSignature)o;
								i++;
							} while (i != l);
						}
					}
					FDisposed = true;
				}
				finally
				{
					// Runs even if freeing throws, so the base class always disposes.
					base.Dispose(Disposing);
				}
			}
		}


	}

}

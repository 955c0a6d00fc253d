/*
 * Represents one MIME header field as a name, a value, optional comments and a list of
 * TElFieldParam name/value structs. Parse unfolds the raw bytes of one field at Offset into a
 * single line, then calls DoParse repeatedly as a state machine over a TElParseContext until the
 * state is psEnd; GetLexToken feeds it one character or CRLF at a time, and TrimFields finally
 * trims and unquotes the pieces. CombineParameters and ConvertNonAsciiValues decode values through
 * charsets after parsing, and Assemble writes the field back out as bytes. fBody holds the raw
 * text after the colon, and every setter empties it unless fParsing is set.
 */
using System;
namespace SBMIME
{
	
	//Type Definitions
	public class TElMessageHeaderField : SBBaseClasses.TSBDisposableBase
	{
		//Field Declarations
		protected internal bool fAllowLongHeaderLines;
		/// <summary>
		/// Raw text after the colon, cut out by SetBodyFromPosition during parsing. Assemble writes
		/// it verbatim for address-list fields while it is non-empty, which is why every edit made
		/// outside parsing empties it.
		/// </summary>
		protected internal string fBody;
		protected internal string fComments;
		protected internal bool FEncodedWords;
		/// <summary>
		/// When true, Assemble wraps each encoded parameter value in quotation marks.
		/// </summary>
		protected internal bool FQuotedParams;
		protected internal string fName;
		protected internal SBLists.ArrayList fParams;
		/// <summary>
		/// True only between the start and end of Parse, so the setters and ClearParams called
		/// while parsing keep fBody intact.
		/// </summary>
		protected internal bool fParsing;
		protected internal string fValue;
		/// <summary>
		/// Wraps a copy of the context so GetLexToken can hand it to IsCrlfAtCursor by reference;
		/// GetLexToken copies it back in its finally block.
		/// </summary>
		internal struct ParseCursor
		{
			public TElParseContext Context;
		}
		
		protected internal int GetParamsCount()
		{
			int result = fParams.Count;
			return result;
		}
		
		/// <summary>
		/// Like the other setters, any edit made outside parsing empties fBody, so Assemble
		/// rebuilds the field from its parts instead of writing the stale raw text.
		/// </summary>
		protected internal void SetComments(string AValue)
		{
			if (!fParsing)
			{
				fBody = "";
			}
			fComments = AValue;
		}
		
		protected internal void SetName(string AValue)
		{
			if (!fParsing)
			{
				fBody = "";
			}
			fName = AValue;
		}
		
		protected internal void SetValue(string AValue)
		{
			if (!fParsing)
			{
				fBody = "";
			}
			fValue = AValue;
		}
		
		/// <summary>
		/// Runs one step of the parser for the current Context.State. Nested states (quoted string,
		/// encoded word, comment) are handled by recursive calls that return their collected text
		/// in Context.tmpStr. A return after a state change lets Parse's loop call again in the new
		/// state.
		/// </summary>
		protected internal void DoParse(ref TElParseContext Context, string Charset, bool IgnoreNativeCharset, ref int ParseResult)
		{
			TElMessageHeaderField _this = this;
			TElLexToken s;
			bool hv;
			string wsTemp, wsTemp2, wsAttrValue;
			char wChar;
			int tokPos = 0;
			TElFieldParam tPar;
			bool itemExists;
			tPar = default(TElFieldParam);
			wChar = '\0';
			wsTemp = "";
			wsTemp2 = "";
			// Starting at ltEos means a state that reads nothing, such as the default branch or
			// psParamValue without a parameter, falls through to the end block and moves the
			// context to psEnd.
			s = TElLexToken.ltEos;
			switch (Context.State)
			{
				case TElParseState.psFieldName:
					//Getting field name
					
					s = _this.GetLexToken(ref Context, ref tokPos);
					while (s != TElLexToken.ltEos)
					{
						// On the colon, the position just after it is recorded as the body start
						// and the value state begins; the colon is not added to the name. For
						// "Subject: Hi" with a zero source offset, the colon is at 7 and the
						// cursor has moved to 8.
						if (tokPos > 0 && Context.Source[tokPos] == ':')
						{
							//exit on value separator
							SetBodyFromPosition(ref Context, true, Context.SouceOffset + Context.Offset);
							Context.State = TElParseState.psFieldValue;
							return;
						}
						fName += new string(Context.Source[tokPos], 1);
						s = _this.GetLexToken(ref Context, ref tokPos);
					}
					// Without a colon the collected name is discarded and parsing ends, leaving
					// the field empty.
					if (s == TElLexToken.ltEos)
					{
						//string end reached without a colon
						fName = "";
						Context.State = TElParseState.psEnd;
					}
					return;
				case TElParseState.psFieldValue:
					//Getting field value
					
					hv = false;
					// hv becomes true once a parameter-starting semicolon is seen; from then on
					// characters go to wsTemp as a pending parameter name instead of to fValue.
					while (1 == 1)
					{
						s = _this.GetLexToken(ref Context, ref tokPos);
						if (s == TElLexToken.ltEos || tokPos == 0)
						{
							break;
						}
						switch (Context.Source[tokPos])
						{
							// A second semicolon with no '=' in between returns the collected text
							// to the value. In unstructured fields semicolons stay ordinary value
							// characters. In either case the semicolon itself is stored by the
							// block below, so wsTemp starts with ';'.
							case ';':
								if (hv)
								{
									//We've finished the value for the
									//previous attribute, try to read in
									//the attribute itself.
									fValue += wsTemp;
									wsTemp = "";
								}
								else
								{
									//Irregular semicolon occured
									if (__Global.IsUnstructuredField(fName))
									{
										hv = false;
									}
									else
									{
										hv = true;
									}
								}
								break;
							// An '=' after a semicolon closes the name. For "text/plain;
							// charset=us-ascii", fValue is "text/plain" and wsTemp is "; charset";
							// stripping the ';' and trimming gives "charset". An empty-valued
							// parameter is added and the state becomes psParamValue. An '=' before
							// any semicolon stays in the value.
							case '=':
								if (hv)
								{
									Context.State = TElParseState.psParamValue;
									if (SBStrUtils.__Global.StringStartsWith(wsTemp, new string(';', 1)))
									{
										wsTemp = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(wsTemp, 1));
									}
									tPar.Name = wsTemp;
									SBUtils.__Global.ReleaseString(ref wsTemp);
									tPar.Value = "";
									fParams.Add(tPar);
									return;
								}
								break;
							// "=?" opens an encoded word. The '=' is already in the value and the
							// nested call collects from after this '?' through the closing "?=",
							// so the '?' is added back here. wChar becomes '=' because the word
							// ended with that character.
							case '?':
								if (wChar == '=')
								{
									Context.State = TElParseState.psEncodedWord;
									_this.DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);
									fValue = fValue + "?" + Context.tmpStr;
									Context.tmpStr = "";
									wChar = '=';
									continue;
								}
								break;
							
							case '\t':
							case ' ':
								// Leading whitespace, before any character has been stored, is
								// dropped. In address-list fields, whitespace following
								// whitespace, '@' or '.' is also dropped, which collapses runs.
								if (wChar == 0)
								{
									continue;
								}
								if (__Global.IsAddressListField(fName, false) && SBStrUtils.__Global.StringIndexOf("\0\t @.", wChar) >= 0)
								{
									continue;
								}
								break;
							
							case '.':
							case '@':
								// A space or tab just before '.' or '@' is removed from whichever
								// buffer is collecting. Together with the rule above, an
								// address-list value "user @ host" becomes "user@host".
								if (wChar == '\t' || wChar == ' ')
								{
									if (hv)
									{
										SBUtils.__Global.SetLength(ref wsTemp, (wsTemp != null ? wsTemp.Length : 0) - 1);
									}
									else
									{
										SBUtils.__Global.SetLength(ref fValue, (fValue != null ? fValue.Length : 0) - 1);
									}
								}
								break;
							
							default: 
								// An unescaped double quote starts a quoted string, except in
								// address-list fields. The quoted text keeps its quotes here, and
								// TrimFields strips them later.
								if (Context.Source[tokPos] == '"' && wChar != '\\' && !__Global.IsAddressListField(fName, false))
								{
									Context.State = TElParseState.psQuotedString;
									_this.DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);
									Context.State = TElParseState.psFieldValue;
									fValue += Context.tmpStr;
									Context.tmpStr = "";
									wChar = '"';
									continue;
								}
								break;
							
						}
						// A CRLF token while a parameter tail is pending is not stored and leaves
						// wChar unchanged.
						if (s == TElLexToken.ltCRLF && hv)
						{
							//Irregular string was finished, add what we have
							//to the attribute value
						}
						else
						{
							wChar = Context.Source[tokPos];
							if (hv)
							{
								wsTemp += new string(wChar, 1);
							}
							else
							{
								fValue += new string(wChar, 1);
							}
						}
					}
					// At end of input a tail that never reached '=' is kept in the value, unless
					// it is only the bare ";" (as in "text/plain;").
					if (s == TElLexToken.ltEos && hv && !SBStrUtils.__Global.StringIsEmpty(wsTemp) && !Equals(wsTemp, new string(';', 1)))
					{
						fValue += wsTemp;
					}
					break;
				case TElParseState.psQuotedString:
					// wsTemp2 is seeded with the opening quote, so the last-character index below
					// is never negative. The string ends at a quote whose preceding collected
					// character is not a backslash; for input a\"b" the result is "a\"b" with both
					// outer quotes. If input ends first, tmpStr is left unset.
					wsTemp2 = new string('"', 1);
					while (1 == 1)
					{
						s = _this.GetLexToken(ref Context, ref tokPos);
						if (s == TElLexToken.ltEos || tokPos == 0)
						{
							break;
						}
						if (Context.Source[tokPos] == '"')
						{
							String tempAs = wsTemp2;
							String tempAs2 = wsTemp2;
							if (tempAs[(tempAs2 != null ? tempAs2.Length : 0) - 1] != '\\')
							{
								wsTemp2 += "\"";
								Context.tmpStr = wsTemp2;
								SBUtils.__Global.ReleaseString(ref wsTemp2);
								return ;
							}
						}
						wsTemp2 += new string(Context.Source[tokPos], 1);
					}
					break;
				case TElParseState.psEncodedWord:
					wsAttrValue = "";
					// Reset so the '?' read by the caller cannot pair with the first character
					// here.
					wChar = '\0';
					while (1 == 1)
					{
						s = _this.GetLexToken(ref Context, ref tokPos);
						if (s == TElLexToken.ltEos || tokPos == 0)
						{
							break;
						}
						Context.tmpStr = Context.tmpStr + new string(Context.Source[tokPos], 1);
						// tokPos is never 0 here, because position 0 ends the loop above. The
						// word ends at the first "?=".
						if (Context.Source[tokPos] == '=' && wChar == '?')
						{
							return ;
						}
						wChar = Context.Source[tokPos];
					}
					break;
				// Continues the parameter most recently added by an '=' case. tPar is a struct
				// copy, so it is written back into fParams before each exit.
				case TElParseState.psParamValue:
					if (fParams.Count > 0)
					{
						tPar = (TElFieldParam)fParams[fParams.Count - 1];
						itemExists = true;
					}
					else
					{
						itemExists = false;
					}
					if (itemExists)
					{
						hv = false;
						while (1 == 1)
						{
							s = _this.GetLexToken(ref Context, ref tokPos);
							if (s == TElLexToken.ltEos || tokPos == 0)
							{
								break;
							}
							switch (Context.Source[tokPos])
							{
								// The first semicolon only switches to tail collection. A later
								// semicolon appends the pending tail, including its leading ';',
								// to the value. For "a=1;b;c=2" this gives a value of "1;b" and
								// then a new parameter c.
								case ';':
									if (hv)
									{
										tPar.Value = tPar.Value + wsTemp;
										wsTemp = "";
									}
									hv = true;
									break;
								// Stores the finished parameter, then starts the next one the same
								// way as the field-value case. The state is set back to
								// psParamValue because nested calls may have changed it to
								// psFieldValue.
								case '=':
									if (hv)
									{
										fParams[fParams.Count - 1] = tPar;
										Context.State = TElParseState.psParamValue;
										if (SBStrUtils.__Global.StringStartsWith(wsTemp, new string(';', 1)))
										{
											wsTemp = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(wsTemp, 1));
										}
										tPar.Name = wsTemp;
										SBUtils.__Global.ReleaseString(ref wsTemp);
										tPar.Value = "";
										fParams.Add(tPar);
										return ;
									}
									break;
								// The psComment branch returns at once without reading, so the net
								// effect is that '(' is dropped and the following characters are
								// read by this loop as usual.
								case '(':
									Context.State = TElParseState.psComment;
									_this.DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);
									Context.State = TElParseState.psFieldValue;
									continue;
								
								case '\t':
								case ' ':
									// In parameter values of every field kind, whitespace at the
									// start or after whitespace, '@' or '.' is dropped.
									if (SBStrUtils.__Global.StringIndexOf("\0\t @.", wChar) >= 0)
									{
										continue;
									}
									break;
								
								case '.':
								case '@':
									if (wChar == '\t' || wChar == ' ')
									{
										if (hv)
										{
											SBUtils.__Global.SetLength(ref wsTemp, (wsTemp != null ? wsTemp.Length : 0) - 1);
										}
										else
										{
											SBUtils.__Global.SetLength(ref tPar.Value, (tPar.Value != null ? tPar.Value.Length : 0) - 1);
										}
									}
									break;
								
								default: 
									if (Context.Source[tokPos] == '"' && wChar != '\\')
									{
										Context.State = TElParseState.psQuotedString;
										_this.DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);
										Context.State = TElParseState.psFieldValue;
										if (hv)
										{
											wsTemp += Context.tmpStr;
										}
										else
										{
											tPar.Value = tPar.Value + Context.tmpStr;
										}
										Context.tmpStr = "";
										wChar = '"';
										continue;
									}
									break;
								
							}
							if (s == TElLexToken.ltCRLF && hv)
							{
								//Irregular string was finished, add what we have
								//to the attribute value
							}
							else
							{
								wChar = Context.Source[tokPos];
								if (hv)
								{
									wsTemp += new string(wChar, 1);
								}
								else
								{
									tPar.Value = tPar.Value + new string(wChar, 1);
								}
							}
						}
						// A tail starting with ';' becomes a new empty-valued parameter when
						// anything remains after the ';' once trimmed. For example, "a=1; flag"
						// yields a=1 and flag="".
						if (s == TElLexToken.ltEos && hv)
						{
							//there are comments after the last attribute
							if (SBStrUtils.__Global.StringStartsWith(wsTemp, new string(';', 1)))
							{
								fParams[fParams.Count - 1] = tPar;
								wsTemp = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(wsTemp, 1));
								if ((wsTemp != null ? wsTemp.Length : 0) != 0)
								{
									tPar.Name = wsTemp;
									SBUtils.__Global.ReleaseString(ref wsTemp);
									tPar.Value = "";
									fParams.Add(tPar);
								}
							}
							else
							{
								tPar.Value = tPar.Value + wsTemp;
							}
						}
						// Final write-back of the struct copy; no parameters can have been
						// removed, so the last index is still this parameter.
						fParams[fParams.Count - 1] = tPar;
					}
					break;
				
				case TElParseState.psComment:
					return ;
				
				default: 
					break;
				
			}
			// End of input ends the whole parse and cuts fBody from the recorded start up to the
			// final position.
			if (s == TElLexToken.ltEos)
			{
				// last symbol read, break
				
				Context.State = TElParseState.psEnd;
				SetBodyFromPosition(ref Context, false, Context.SouceOffset + Context.Offset);
			}
		}
		/// <summary>
		/// Reads one token at the absolute position SouceOffset+Offset and advances Offset. Past
		/// Length-1 it returns ltEos with TokenPos 0, and callers also stop on TokenPos 0. A CR
		/// that IsCRLF accepts as a CRLF yields ltCRLF and consumes two characters, except in
		/// comment state. Anything else is ltChar and consumes one character.
		/// </summary>
		protected internal TElLexToken GetLexToken(ref TElParseContext Context, ref int TokenPos)
		{
			TElLexToken result;
			ParseCursor cursor = default(ParseCursor);
			cursor.Context = Context;
			try
			{
				if (cursor.Context.SouceOffset + cursor.Context.Offset > cursor.Context.Length - 1)
				{
					TokenPos = 0;
					result = TElLexToken.ltEos;
					return result;
				}
				else if (cursor.Context.Source[cursor.Context.SouceOffset + cursor.Context.Offset] == '\r')
				{
					if (!IsCrlfAtCursor(ref cursor) || cursor.Context.State == TElParseState.psComment)
					{
						TokenPos = cursor.Context.SouceOffset + cursor.Context.Offset;
						cursor.Context.Offset = cursor.Context.Offset + 1;
						result = TElLexToken.ltChar;
					}
					else
					{
						TokenPos = cursor.Context.SouceOffset + cursor.Context.Offset;
						cursor.Context.Offset = cursor.Context.Offset + 2;
						result = TElLexToken.ltCRLF;
					}
				}
				else
				{
					TokenPos = cursor.Context.SouceOffset + cursor.Context.Offset;
					cursor.Context.Offset = cursor.Context.Offset + 1;
					result = TElLexToken.ltChar;
				}
			}
			finally
			{
				// Copies the advanced cursor back into the caller's context, even if the read
				// throws.
				Context = cursor.Context;
			}
			return result;
		}
		/// <summary>
		/// Trims name, value and comments. Unstructured fields return before any unquoting. For
		/// other fields, quotation marks are removed from the value and from each trimmed parameter
		/// value, and each struct copy is written back.
		/// </summary>
		protected internal void TrimFields()
		{
			fName = SBStrUtils.__Global.StringTrim(fName);
			fValue = SBStrUtils.__Global.StringTrim(fValue);
			fComments = SBStrUtils.__Global.StringTrim(fComments);
			if (__Global.IsUnstructuredField(fName))
			{
				// no parameters in unstructured fields
				
				return;
			}
			__Global.DeleteQuotationMarks(ref fValue);
			int i;
			TElFieldParam tmpParam;
			int step = 0;
			// Walks from the last index down to 0; step becomes -1 as the stop value. With no
			// parameters the body is skipped.
			i = fParams.Count - 1;
			if (i >= step)
			{
				step--;
				do
				{
					tmpParam = (TElFieldParam) fParams[i];
					tmpParam.Name = SBStrUtils.__Global.StringTrim(tmpParam.Name);
					tmpParam.Value = SBStrUtils.__Global.StringTrim(tmpParam.Value);
					__Global.DeleteQuotationMarks(ref tmpParam.Value);
					fParams[i] = tmpParam;
					i--;
				}
				while (i != step);
			}
		}
		/// <summary>
		/// Joins one folded field starting at Offset into a single line. The first line has its
		/// trailing spaces and tabs trimmed. Each continuation line must start with a space or tab,
		/// and that run of whitespace becomes one space. "Subject: a\r\n  b\r\nTo:" yields
		/// "Subject: a b", with Offset left at "To".
		/// </summary>
		protected internal byte[] Unfold(byte[] ASource, ref int Offset)
		{
			byte[] result;
			int ps, i, Length;
			byte[] part, tmpResult;
			byte[] tmp = SBUtils.__Global.EmptyAnsiString();
			// A null source or an Offset outside it returns an empty result and leaves Offset
			// unchanged.
			if (Offset < 0 || Offset > (ASource != null ? ((System.Array) ASource).Length : 0) - 1)
			{
				result = tmp;
				return result;
			}
			Length = (ASource != null ? ((System.Array) ASource).Length : 0) - 1;
			while (1 == 1)
			{
				ps = SBStrUtils.__Global.PosExSafe((byte[]) SBConstants.__Global.CRLFByteArray, ASource, Offset, - 1);
				// A result of 0 or less ends the loop and returns whatever has been joined so far.
				if (ps <= 0)
				{
					result = tmp;
					return result;
				}
				if ((tmp != null ? ((System.Array) tmp).Length : 0) == 0)
				{
					//Result is empty - just copying data
					
					i = ps - 1;
					// Trims trailing whitespace; an all-blank line leaves i below Offset, so the
					// copy length is 0.
					while (i >= Offset && (ASource[i] == '\t' || ASource[i] == ' '))
					{
						i--;
					}
					tmp = SBStrUtils.__Global.SBCopy(ASource, Offset, i - Offset + 1);
				}
				else
				{
					//Result is not empty - we have the folding, concatenating data
					
					i = Offset;
					//skipping leading spaces
					
					if (ASource[i] != '\t' && ASource[i] != ' ')
					{
						//malformed header field format
						
						return tmp;
					}
					do
					{
						i += 1;
					}
					while (!(i == Length || ASource[i] != '\t' && ASource[i] != ' '));
					tmpResult = tmp;
					tmp = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, (byte) ' ');
					SBUtils.__Global.ReleaseString(ref tmpResult);
					part = SBStrUtils.__Global.SBCopy(ASource, i, ps - i);
					tmpResult = tmp;
					tmp = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, part);
					SBUtils.__Global.ReleaseString(ref tmpResult);
					SBUtils.__Global.ReleaseString(ref part);
				}
				// Moves past the two CRLF bytes so the next search starts at the following line.
				Offset = ps + 2;
			}//.while
		
		
		}
		/// <summary>
		/// Converts the value and then each parameter value through ConvertString with the same
		/// charset settings. One counter is shared by reference across all calls.
		/// </summary>
		protected internal void ConvertNonAsciiValues(string Charset, bool IgnoreEmbeddedCharset)
		{
			TElMessageHeaderField _this = this;
			int i;
			string s;
			int step = 0;
			fValue = __Global.ConvertString(fValue, Charset, IgnoreEmbeddedCharset, ref step);
			int parent = _this.ParamsCount - 1;
			i = 0;
			if (i <= parent)
			{
				parent++;
				do
				{
					s = __Global.ConvertString(_this.GetParamValue(i), Charset, IgnoreEmbeddedCharset, ref step);
					_this.SetParamValue(i, s);
					SBUtils.__Global.ReleaseString(ref s);
					i++;
				}
				while (i != parent);
			}
		}
		/// <summary>
		/// Converts the value, then walks the parameters by name. A name without '*' is converted
		/// in place. A name ending in '*' holds charset'language'text, which is split and
		/// percent-decoded. Pieces named name*0, name*1 and so on (optionally with a trailing '*')
		/// are gathered in index order, decoded, joined and removed. The joined result is appended
		/// under the bare name, converted with its charset. For title*0*=us-ascii'en'A%20 and
		/// title*1=B the result is title="A B".
		/// </summary>
		protected internal void CombineParameters(string DefaultCharset, bool IgnoreEmbeddedCharset)
		{
			TElMessageHeaderField _this = this;
			int p, ep, idx, idx2, added;
			TElFieldParam param;
			string tmps, n, tmpsExt, buf;
			bool exists, shifted;
			string priorCharset = "";
			string[] divPar;
			int recCharset = 0;
			fValue = __Global.ConvertString(fValue, DefaultCharset, IgnoreEmbeddedCharset, ref recCharset);
			p = 0;
			// Combined parameters are appended at the end and already converted, so the loop
			// stops before them.
			added = 0;
			while (p < fParams.Count - added)
			{
				param = (TElFieldParam)fParams[p];
				shifted = false;
				n = param.Name;
				buf = "";
				ep = SBStrUtils.__Global.StringIndexOf(n, '*');
				if (ep < 0)
				{
					// simple parameter
					
					buf = __Global.ConvertString(param.Value, DefaultCharset, IgnoreEmbeddedCharset, ref recCharset);
					_this.SetParamValue(p, buf);
					SBUtils.__Global.ReleaseString(ref buf);
					p++;
				}
				else
				{
					if (ep == (n != null ? n.Length : 0) - 1)
					{
						// single extended parameter
						
						n = SBStrUtils.__Global.StringRemove(n, (n != null ? n.Length : 0) - 1);
						divPar = SBStrUtils.__Global.StringSplit(param.Value, '\'');
						// A value with no apostrophe is decoded with no charset. A count other
						// than 1 or 3 leaves the parameter untouched and moves on.
						if ((divPar != null ? ((System.Array) divPar).Length : 0) == 1)
						{
							priorCharset = SBStrUtils.__Global.EmptyString;
							buf = SBEncoding.__Global.URLDecode(divPar[0], false);
						}
						else
						{
							if ((divPar != null ? ((System.Array) divPar).Length : 0) != 3)
							{
								p++;
								continue;
							}
							priorCharset = divPar[0];
							buf = SBEncoding.__Global.URLDecode(divPar[2], "-none", false);
						}
						// Removal slides the next parameter into index p, so shifted keeps p from
						// advancing.
						fParams.RemoveAt(p);
						shifted = true;
						param.Dispose();
					}
					else
					{
						// The base name is the text before the first '*'; the search for pieces
						// starts at p.
						n = SBStrUtils.__Global.StringSubstring(n, 0, ep - 0);
						idx = 0;
						while (1 == 1)
						{
							tmps = n + "*" + SBStrUtils.__Global.IntToStr(idx);
							tmpsExt = tmps + "*";
							exists = false;
							idx2 = p;
							int parent = fParams.Count - 1;
							if (idx2 <= parent)
							{
								parent++;
								do
								{
									param = (TElFieldParam)fParams[idx2];
									if (SBStrUtils.__Global.StringEquals(param.Name, tmps, true) || SBStrUtils.__Global.StringEquals(param.Name, tmpsExt, true))
									{
										divPar = SBStrUtils.__Global.StringSplit(param.Name, '*', false);
										ep = (divPar != null ? ((System.Array) divPar).Length : 0);
										// ep is reused, first as the count of '*'-separated parts
										// and then as the parsed index. A piece matches only with
										// 2 or 3 parts and an index equal to idx. Three parts mark
										// an extended piece, which is percent-decoded; only piece
										// 0 may carry the charset prefix.
										if (ep >= 2 && ep <= 3 && SBStrUtils.__Global.TryStrToInt(divPar[1], out ep) && ep == idx)
										{
											if ((divPar != null ? ((System.Array) divPar).Length : 0) == 3)
											{
												if (idx == 0)
												{
													divPar = SBStrUtils.__Global.StringSplit(param.Value, '\'', false);
													if ((divPar != null ? ((System.Array) divPar).Length : 0) == 1)
													{
														priorCharset = SBStrUtils.__Global.EmptyString;
														buf += SBEncoding.__Global.URLDecode(divPar[0], "-none", false);
													}
													else if ((divPar != null ? ((System.Array) divPar).Length : 0) == 3)
													{
														priorCharset = divPar[0];
														buf += SBEncoding.__Global.URLDecode(divPar[2], "-none", false);
													}
												} //idx <> 0
												else
												{
													buf += SBEncoding.__Global.URLDecode(param.Value, "-none", false);
												}
											}
											else
											{
												// A piece without a trailing '*' is taken as plain
												// text: only its quotation marks are removed, with
												// no percent-decoding.
												tmps = param.Value;
												__Global.DeleteQuotationMarks(ref tmps);
												buf += tmps;
											}
											//removing this part, it has been processed
											
											fParams.RemoveAt(idx2);
											// If the removed piece sat at p, another parameter now
											// occupies p, so p must not advance.
											if (idx2 == p)
											{
												shifted = true;
											}
											param.Dispose();
											exists = true;
											break;
										}
									}
									idx2++;
								}
								while (idx2 != parent);
							}
							// Gathering stops at the first missing index. With title*0 and title*2
							// but no title*1, title*2 stays in the list; when the walk reaches it,
							// no piece 0 is found and it is skipped unchanged.
							if (!exists)
							{
								break;
							}
							idx++;
						}//.while
					
					}//.else
					
					// An empty joined text adds nothing, although the consumed pieces are already
					// gone. The charset falls back to DefaultCharset, or to iso-8859-1 when that
					// is empty, whenever the embedded charset is absent or ignored.
					if (!SBStrUtils.__Global.StringIsEmpty(buf))
					{
						param.Name = n;
						if (IgnoreEmbeddedCharset || SBStrUtils.__Global.StringIsEmpty(priorCharset))
						{
							if (SBStrUtils.__Global.StringIsEmpty(DefaultCharset))
							{
								priorCharset = "iso-8859-1";
							}
							else
							{
								priorCharset = DefaultCharset;
							}
						}
						recCharset = 0;
						param.Value = __Global.ConvertString(buf, priorCharset, ref recCharset);
						fParams.Add(param);
						added++;
					}
					if (!shifted)
					{
						p++;
					}
				}
			}//.while
		}
		/// <summary>
		/// Writes "Name: " followed by the value, the comments in parentheses after a space, and
		/// the parameters. Each part is encoded by AssemblePart through a utf-16 to Charset
		/// converter. The raw path returns 0. Otherwise the result is AssemblePart's return for the
		/// last part, replaced by the value part's return (outLen) whenever a later part returns 0.
		/// </summary>
		protected internal int Assemble(ref byte[] sResult, string Charset, TElHeaderEncoding Encoding)
		{
			int result;
			//if the header is an address list, line continuation MUST be inserted
			//at a folding point or otherwise the parser would incorrectly treat
			//the continuation as a new header field.
			
			int outLen, i;
			string str;
			byte[] bbuf;
			TElFieldParam param;
			byte[] tmpResult, tmp1, tmp2;
			if (__Global.IsAddressListField(fName, false) && !SBStrUtils.__Global.StringIsEmpty(fBody))
			{
				tmpResult = SBUtils.__Global.AnsiStringOfString(fName + ": ");
				tmp1 = SBUtils.__Global.AnsiStringOfString(fBody);
				tmp2 = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, tmp1);
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tmp2, (byte[]) SBConstants.__Global.CRLFByteArray);
				SBUtils.__Global.ReleaseString(ref tmpResult);
				SBUtils.__Global.ReleaseString(ref tmp1);
				SBUtils.__Global.ReleaseString(ref tmp2);
				result = 0;
				return result;
			} //if
			sResult = SBUtils.__Global.AnsiStringOfString(fName + ": ");
			TElConverter converter = null;
			SBMIMEStream.TWideStringMIMEStream accLine = new SBMIMEStream.TWideStringMIMEStream(0L);
			try
			{
				converter = new TElConverter("utf-16", Charset);
				accLine.WideData = fValue;
				result = __Global.AssemblePart(accLine, ref sResult, Charset, converter, Encoding, fAllowLongHeaderLines);
				outLen = result;
				if ((fComments != null ? fComments.Length : 0) > 0)
				{
					tmpResult = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, (byte) ' ');
					SBUtils.__Global.ReleaseString(ref tmpResult);
					str = "(" + fComments + ")";
					accLine.WideData = str;
					result = __Global.AssemblePart(accLine, ref sResult, Charset, converter, Encoding, fAllowLongHeaderLines);
					SBUtils.__Global.ReleaseString(ref str);
					if (result == 0)
					{
						result = outLen;
					}
				} //if Comments
				
				// A ';' follows the value, and each parameter is written as separator, name, '='
				// and its encoded value, with ';' between parameters and none after the last. The
				// separator is CRLF plus TAB, folding each parameter onto its own line, unless
				// long lines are allowed, in which case it is a space.
				if (fParams.Count != 0)
				{
					tmpResult = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, (byte) ';');
					SBUtils.__Global.ReleaseString(ref tmpResult);
					int parent = fParams.Count - 1;
					i = 0;
					if (i <= parent)
					{
						parent++;
						do
						{
							param = (TElFieldParam) fParams[i];
							tmpResult = sResult;
							tmp1 = SBUtils.__Global.AnsiStringOfString(param.Name);
							if (!fAllowLongHeaderLines)
							{
								tmp2 = (byte[]) SBConstants.__Global.CRLFTABByteArray;
							}
							else
							{
								tmp2 = (byte[]) SBConstants.__Global.SpaceByteArray;
							}
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, tmp2, tmp1, (byte[]) SBConstants.__Global.EqualCharByteArray);
							SBUtils.__Global.ReleaseString(ref tmpResult);
							SBUtils.__Global.ReleaseString(ref tmp1);
							str = param.Value;
							accLine.WideData = str;
							
							// The value is encoded into its own buffer so it can be put in
							// quotation marks before being appended.
							bbuf = SBUtils.__Global.EmptyAnsiString();
							result = __Global.AssemblePart(accLine, ref bbuf, Charset, converter, Encoding, fAllowLongHeaderLines);
							str = SBUtils.__Global.StringOfAnsiString(bbuf);
							SBUtils.__Global.ReleaseString(ref bbuf);
							if (FQuotedParams)
							{
								__Global.SetInQuotationMarks(ref str);
							}
							tmpResult = sResult;
							tmp1 = SBUtils.__Global.AnsiStringOfString(str);
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, tmp1);
							SBUtils.__Global.ReleaseString(ref tmpResult);
							SBUtils.__Global.ReleaseString(ref tmp1);
							SBUtils.__Global.ReleaseString(ref str);
							if (result == 0)
							{
								result = outLen;
							}
							if (i < fParams.Count - 1)
							{
								tmpResult = sResult;
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, (byte) ';');
								SBUtils.__Global.ReleaseString(ref tmpResult);
							} // if
							i++;
						}
						while (i != parent);
					}
				} // if
				
				tmpResult = sResult;
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tmpResult, (byte[]) SBConstants.__Global.CRLFByteArray);
				SBUtils.__Global.ReleaseString(ref tmpResult);
			}
			finally
			{
				// Frees the converter and the stream even when AssemblePart throws.
				object tempObject = converter;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				converter = (TElConverter) tempObject;
				tempObject = accLine;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				accLine = (SBMIMEStream.TWideStringMIMEStream) tempObject;
			}
			return result;
		}
		/// <summary>
		/// Clears the field, sets fParsing, unfolds the bytes at Offset and runs DoParse until
		/// psEnd. It then deletes every '(' and ')' from the comments and trims the fields. Offset
		/// ends at the start of the next field, as Unfold leaves it. The method always returns 0.
		/// </summary>
		protected internal int Parse(byte[] ASource, ref int Offset, string Charset, bool IgnoreNativeCharset = false)
		{
			TElMessageHeaderField _this = this;
			int Result;
			byte[] bbuf;
			string buf;
			TElParseContext Context;
			int count;
			Context = default(TElParseContext);
			int recCount = 0;
			buf = "";
			_this.Clear();
			fParsing = true;
			bbuf = _this.Unfold(ASource, ref Offset);
			buf = SBUtils.__Global.StringOfAnsiString(bbuf);
			SBUtils.__Global.ReleaseString(ref bbuf);
			__Global.InitParseContext(ref Context, buf, 0);
			while (Context.State != TElParseState.psEnd)
			{
				_this.DoParse(ref Context, Charset, IgnoreNativeCharset, ref recCount);
			}
			if (!SBStrUtils.__Global.StringIsEmpty(fComments))
			{
				count = 0;
				// count only advances when nothing was removed, because a removal shifts the next
				// character into index count.
				while (count <= (fComments != null ? fComments.Length : 0) - 1)
				{
					if (fComments[count] == '(' || fComments[count] == ')')
					{
						fComments = SBStrUtils.__Global.StringRemove(fComments, count, 1);
					}
					else
					{
						count++;
					}
				}
			}
			_this.TrimFields();
			fParsing = false;
			Result = 0;
			return Result;
		}
		
		//methods
		
		public TElMessageHeaderField() : base()
		{
			// Defaults: folded parameter lines, encoded words on and quoted parameter values.
			fParams = new SBLists.ArrayList();
			fAllowLongHeaderLines = false;
			FEncodedWords = true;
			FQuotedParams = true;
			fParsing = false;
		}
		
		public TElMessageHeaderField(string AName, string AValue) : this()
		{
			TElMessageHeaderField _this = this;
			_this.Name = AName;
			_this.Value = AValue;
		}
		
		/// <summary>
		/// Parses immediately, advancing the caller's Offset past the consumed field.
		/// </summary>
		public TElMessageHeaderField(byte[] Source, ref int Offset, string Charset, bool IgnoreNativeCharset = false) : this()
		{
			TElMessageHeaderField _this = this;
			_this.Parse(Source, ref Offset, Charset, IgnoreNativeCharset);
		}
		
		public override void Destroy()
		{
			TElMessageHeaderField _this = this;
			// Clears the contents before freeing the list that ClearParams still uses.
			_this.Clear();
			object tempObject = fParams;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			fParams = (SBLists.ArrayList) tempObject;
			SBUtils.__Global.ReleaseString(ref fBody);
			SBUtils.__Global.ReleaseString(ref fComments);
			SBUtils.__Global.ReleaseString(ref fName);
			SBUtils.__Global.ReleaseString(ref fValue);
			base.Destroy();
		}
		
		/// <summary>
		/// fBody is not reset here directly; ClearParams empties it only outside parsing. During
		/// Parse the old body stays until SetBodyFromPosition replaces it, and a source without a
		/// colon leaves the old body in place.
		/// </summary>
		public void Clear()
		{
			TElMessageHeaderField _this = this;
			fName = "";
			fValue = "";
			fComments = "";
			_this.ClearParams();
		}
		
		/// <summary>
		/// Copies name, body, value, comments and the long-line flag. FEncodedWords and
		/// FQuotedParams keep the constructor defaults. Each parameter struct is unboxed and added
		/// again, so the clone's list holds its own copies.
		/// </summary>
		public TElMessageHeaderField Clone()
		{
			TElMessageHeaderField result;
			int i;
			TElFieldParam param;
			TElMessageHeaderField tmp;
			tmp = new TElMessageHeaderField();
			tmp.fName = fName;
			tmp.fBody = fBody;
			tmp.fValue = fValue;
			tmp.fComments = fComments;
			tmp.fAllowLongHeaderLines = fAllowLongHeaderLines;
			int parent = fParams.Count - 1;
			i = 0;
			if (i <= parent)
			{
				parent++;
				do
				{
					param = (TElFieldParam) fParams[i];
					tmp.fParams.Add(param);
					i++;
				}
				while (i != parent);
			}
			result = tmp;
			return result;
		}
		
		/// <summary>
		/// Appends without checking for an existing name, so duplicates are possible;
		/// SetParamValue(string, string) updates an existing name or adds a new one.
		/// </summary>
		public void AddParam(string ParamName, string ParamValue)
		{
			if (!fParsing)
			{
				fBody = "";
			}
			TElFieldParam param;
			param.Name = ParamName;
			param.Value = ParamValue;
			fParams.Add(param);
		}
		
		/// <summary>
		/// Nulls each slot from last to first before clearing the list. fBody is emptied even when
		/// the list is null, provided no parse is running.
		/// </summary>
		public void ClearParams()
		{
			if (fParams != null)
			{
				int i;
				int step = 0;
				i = fParams.Count - 1;
				if (i >= step)
				{
					step--;
					do
					{
						fParams[i] = null;
						i--;
					}
					while (i != step);
				}
				fParams.Clear();
			} //if
			
			if (!fParsing)
			{
				fBody = "";
			}
		}
		
		public void DeleteParam(int Index)
		{
			// The struct is read before removal so Dispose can be called on the removed copy
			// afterwards.
			TElFieldParam temp = (TElFieldParam) fParams[Index];
			if (!fParsing)
			{
				fBody = "";
			}
			fParams.RemoveAt(Index);
			temp.Dispose();
		}
		
		/// <summary>
		/// Removes only the first parameter whose name matches by WideSameText.
		/// </summary>
		public void DeleteParam(string ParamName)
		{
			int i;
			TElFieldParam param;
			int parent = fParams.Count - 1;
			i = 0;
			if (i <= parent)
			{
				parent++;
				do
				{
					param = (TElFieldParam) fParams[i];
					if (__Global.WideSameText(param.Name, ParamName))
					{
						if (!fParsing)
						{
							fBody = "";
						}
						fParams.RemoveAt(i);
						param.Dispose();
						break;
					}
					i++;
				}
				while (i != parent);
			}
		}
		
		/// <summary>
		/// Returns the first index whose name matches using the compare option stored at index 1 of
		/// BoolStringCompareOption, or -1. ParamExists and SetParamValue(string, string) use this
		/// lookup, while GetParamValue(string) and DeleteParam(string) use WideSameText.
		/// </summary>
		public int GetParamIndexByName(string ParamName)
		{
			int result;
			int i;
			TElFieldParam param;
			result = -1;
			int parent = fParams.Count - 1;
			i = 0;
			if (i <= parent)
			{
				parent++;
				do
				{
					param = (TElFieldParam) fParams[i];
					if (String.Compare(param.Name, ParamName, SBConstants.__Global.BoolStringCompareOption[1]) == 0)
					{
						result = i;
						return result;
					}
					i++;
				}
				while (i != parent);
			}
			return result;
		}
		
		public string GetParamName(int Index)
		{
			string result;
			TElFieldParam param;
			// An Index at or past Count yields an empty string instead of an error.
			if (Index < fParams.Count)
			{
				param = (TElFieldParam) fParams[Index];
				result = param.Name;
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		public string GetParamValue(int Index)
		{
			string result;
			TElFieldParam param;
			if (Index < fParams.Count)
			{
				param = (TElFieldParam) fParams[Index];
				result = param.Value;
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		/// <summary>
		/// Returns the first match's value, or an empty string when no name matches.
		/// </summary>
		public string GetParamValue(string ParamName)
		{
			string result;
			int i;
			TElFieldParam param;
			result = "";
			int parent = fParams.Count - 1;
			i = 0;
			if (i <= parent)
			{
				parent++;
				do
				{
					param = (TElFieldParam) fParams[i];
					if (__Global.WideSameText(param.Name, ParamName))
					{
						result = param.Value;
						return result;
					}
					i++;
				}
				while (i != parent);
			}
			return result;
		}
		
		public bool ParamExists(string ParamName)
		{
			TElMessageHeaderField _this = this;
			bool result = _this.GetParamIndexByName(ParamName) >= 0;
			return result;
		}
		
		public void SetParamValue(int Index, string wsValue)
		{
			// An out-of-range index is ignored. The struct is copied out, changed and stored back,
			// because changing an unboxed copy alone would not update the list.
			if (Index >= 0 && Index < fParams.Count)
			{
				if (!fParsing)
				{
					fBody = "";
				}
				TElFieldParam temp = (TElFieldParam) fParams[Index];
				temp.Value = wsValue;
				fParams[Index] = temp;
			} //if
		}
		
		public void SetParamValue(string ParamName, string wsValue)
		{
			TElMessageHeaderField _this = this;
			int i = _this.GetParamIndexByName(ParamName);
			if (i >= 0)
			{
				_this.SetParamValue(i, wsValue);
			}
			else
			{
				_this.AddParam(ParamName, wsValue);
			}
		}
		
		//end of methods
		
		//properties
		
		public string Body
		{
			get
			{
				return fBody;
			}
			// Stores raw text directly without clearing anything; for address-list fields Assemble
			// then writes it in place of the value and parameters.
			set
			{
				fBody = value;
			}
		}
		
		public string Comments
		{
			get
			{
				return fComments;
			}
			set
			{
				TElMessageHeaderField _this = this;
				_this.SetComments(value);
			}
		}
		
		public bool EncodedWords
		{
			get
			{
				return FEncodedWords;
			}
			set
			{
				FEncodedWords = value;
			}
		}
		
		public bool QuotedParams
		{
			get
			{
				return FQuotedParams;
			}
			set
			{
				FQuotedParams = value;
			}
		}
		
		public string Name
		{
			get
			{
				return fName;
			}
			set
			{
				TElMessageHeaderField _this = this;
				_this.SetName(value);
			}
		}
		
		public int ParamsCount
		{
			get
			{
				TElMessageHeaderField _this = this;
				int result = _this.GetParamsCount();
				return result;
			}
		}
		
		public string Value
		{
			get
			{
				return fValue;
			}
			set
			{
				TElMessageHeaderField _this = this;
				_this.SetValue(value);
			}
		}
		//end of properties
		internal void SetBodyFromPosition(ref TElParseContext Context, bool bBodyPosBegin, int Position)
		{
			// With bBodyPosBegin set, only the start index is recorded. Otherwise the body runs
			// from that start, skipping one leading space, up to Position. An unset or
			// out-of-range start empties fBody. For "Subject: Hi" with a zero offset, start 8
			// becomes 9, and an end of 11 gives "Hi".
			if (bBodyPosBegin)
			{
				Context.FirstBodyIndex = Position;
			}
			else if (Context.FirstBodyIndex >= 0 && Context.FirstBodyIndex <= (Context.Source != null ? Context.Source.Length : 0) - 1)
			{
				if (Context.Source[Context.FirstBodyIndex] == ' ')
				{
					Context.FirstBodyIndex = Context.FirstBodyIndex + 1;
				}
				fBody = SBStrUtils.__Global.StringSubstring(Context.Source, Context.FirstBodyIndex, Position - Context.FirstBodyIndex);
			}
			else
			{
				fBody = "";
			}
		}
		
		internal static bool IsCrlfAtCursor(ref ParseCursor cursor)
		{
			// Checks for CR LF at the cursor's absolute position, bounded by the context length.
			bool result = __Global.IsCRLF(cursor.Context.Source, cursor.Context.SouceOffset + cursor.Context.Offset, cursor.Context.Length);
			return result;
		}
	}
}

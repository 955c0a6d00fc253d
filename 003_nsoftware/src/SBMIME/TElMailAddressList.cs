/*
 * Parses the body of a mail address header into separate addresses and named groups, and writes
 * such a list back out as header bytes. Parse repeatedly calls DoParse, a recursive character
 * state machine. DoParse pulls one character at a time through GetLexToken and hands quoted
 * strings, encoded words, comments, group bodies and address specs to nested calls. Those calls
 * share one parse context and one text buffer, and any oddity they find is recorded as a result
 * code of 1. Addresses outside a group go to fAddresses, and each group holds its own members.
 * Assemble walks both lists in that order and delegates each entry to AssembleAddress, which
 * chooses quoting and starts a new line with CRLF plus a space once the line would pass 81
 * characters.
 */
using System;
using SBUtils;
using SBConstants;
using SBLists;

using SBMIMEStream;

namespace SBMIME
{
	/// <summary>
	/// Owns every address and group object in its two lists, because Clear, DeleteAddress,
	/// DeleteGroup and Destroy free them with FreeAndNil.
	/// </summary>
	public class TElMailAddressList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Top-level addresses (TElMailAddress items) in the order they were parsed or added; group
		/// members are kept in their groups, not here.
		/// </summary>
		protected internal ArrayList fAddresses;
		/// <summary>
		/// Raw text last passed to Parse, exposed read-only as FieldBody; Clone does not copy it.
		/// </summary>
		protected internal string fFieldBody;
		protected internal string fFieldName;
		/// <summary>
		/// Named groups (TElMailAddressGroup items), kept after all top-level addresses in both
		/// lookup order and output order.
		/// </summary>
		protected internal ArrayList fGroups;
		/// <summary>
		/// Reports 0 instead of failing when the list object is null.
		/// </summary>
		protected internal int GetCount()
		{
			int result;
			if (fAddresses != null)
				result = fAddresses.Count;
			else
				result = 0;
			return result;
		}
		
		protected internal int GetGroupsCount()
		{
			int result;
			if (fGroups != null)
				result = fGroups.Count;
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Sums the top-level count and the AddressesCount of each non-null group; with 2 top-level
		/// addresses and groups of 3 and 1 members the result is 6.
		/// </summary>
		protected internal int GetTotalCount()
		{
			int result;
			TElMailAddressGroup cGroup;
			int iIndex;
			int iTotal;
			iTotal = fAddresses.Count;
			// The do/while visits indexes 0 through Count - 1 and is skipped entirely when there
			// are no groups.
			iIndex = fGroups.Count - 1;
			result = 0;
			if (result <= iIndex)
			{
				iIndex++;
				do
				{
					{
						cGroup = (TElMailAddressGroup) fGroups[result];
						if (cGroup != null)
							iTotal = iTotal + cGroup.AddressesCount;
					}
					result++;
				} while (!(result == iIndex));
			}
			return iTotal;
		}

		/// <summary>
		/// Runs the parser state held in Context.State, reading characters through GetLexToken and
		/// building text in wsParseStr, which is shared by reference with the caller. Nested states
		/// are handled by setting Context.State and calling itself. The nested call does not
		/// restore the caller's state, but each loop here keeps running regardless of it.
		/// ParseResult is only ever set to 1 here and never reset, so one anomaly anywhere marks
		/// the whole parse.
		/// </summary>
		protected internal void DoParse(ref TElParseContext Context, ref string wsParseStr, ref int ParseResult,
			string Charset, bool IgnoreNativeCharset)
		{
			TElMailAddressList _this = this;
			char cPrev;
			TElMailAddress cAddress;
			TElMailAddressGroup cGroup;
			TElLexToken LexToken;
			int iTokenPos;
			char cNext;
			string wsTmp;
			int iLvl;
			bool bGotAddress = false;

			// cPrev is the previous character seen by this invocation only, and it starts at 0 in
			// every call, including nested ones.
			iTokenPos = 0;
			cPrev = (char)0;
			cAddress = null;
			switch (Context.State)
			{
				// Copies a quoted string up to and including the closing quote; the caller has
				// already appended the opening quote.
				case TElParseState.psQuotedString:
					while (true)
					{
						LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
						if (!((LexToken != TElLexToken.ltEos) && (iTokenPos != 0)))
							break;
						// A quote preceded by a backslash does not end the string, and the
						// backslash itself is kept in the text.
						if ((Context.Source[iTokenPos - 1] == '"') && (cPrev != '\\'))
						{
							wsParseStr = wsParseStr + '"';
							break;
						}
						// Runs of tabs and spaces collapse to their first character, so "a   b"
						// inside quotes becomes "a b".
						if (__Global.IsTabOrSpace(Context.Source[iTokenPos - 1]))
						{
							if (!__Global.IsTabOrSpace(cPrev))
								wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
						}
						else
							wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
						cPrev = Context.Source[iTokenPos - 1];
					}
					break;
				// Copies an encoded word after its "=?" opener until the next "?=" pair and keeps
				// it undecoded. For "=?x?Q?ab?=" the caller supplies "=" and "?" and this loop
				// adds "x?Q?ab?=".
				case TElParseState.psEncodedWord:
					while (true)
					{
						LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
						if (!((LexToken != TElLexToken.ltEos) && (iTokenPos != 0)))
							break;
						// The closing "=" is appended before stopping, so the word ends with "?=".
						if ((Context.Source[iTokenPos - 1] == '=') && (cPrev == '?'))
						{
							wsParseStr = wsParseStr + '=';
							break;
						}
						cPrev = Context.Source[iTokenPos - 1];
						wsParseStr = wsParseStr + (char)(cPrev);
					}
					break;
				// Entered after a ':' with the group's display name waiting in wsParseStr. This
				// code creates the group, then collects members until a ';' or the end of input.
				// Member handling follows the psMain cases, but new addresses go to the group's
				// own list.
				case TElParseState.psGroup:
					// Seeding cPrev with ':' makes the whitespace rule drop blanks right after the
					// colon.
					cPrev = ':';
					cGroup = new TElMailAddressGroup();
					fGroups.Add(cGroup);
					cGroup.Name = __Global.ConvertString(wsParseStr, Charset, IgnoreNativeCharset, ref ParseResult);
					SBUtils.__Global.ReleaseString(ref wsParseStr);
					while (true)
					{
						// cPrev becomes ';' when a nested address spec stopped on the group
						// terminator, which ends the group.
						if (cPrev == ';')
							break;
						LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
						// A ';' read directly here is consumed and ends the group without being
						// added to any text.
						if ((LexToken == TElLexToken.ltEos) || (iTokenPos == 0) ||
							((cPrev != ';') && (Context.Source[iTokenPos - 1] == ';')))
						{
							break;
						}
						switch (Context.Source[iTokenPos - 1])
						{
							case '"':
								if (cPrev != '\\')
								{
									Context.State = TElParseState.psQuotedString;
									wsParseStr = wsParseStr + '"';
									_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								}
								else
									wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
								break;
							// Same handling of a bare address as in psMain. Here continue skips
							// the cPrev update at the loop end, so cPrev keeps the terminator from
							// the address spec, and a trailing ';' ends the group on the next
							// pass.
							case '@':
								wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr) + '@';
								Context.State = TElParseState.psNameAddr;
								_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								cPrev = wsParseStr[wsParseStr.Length - 1];
								bGotAddress = true;
								if ((cPrev == ',') || (cPrev == ';') || (cPrev == '>'))
								{
									bGotAddress = false;
									SBUtils.__Global.SetLength(ref wsParseStr, wsParseStr.Length - 1);
								}
								cAddress = new TElMailAddress();
								cGroup.fAddresses.Add(cAddress);
								cAddress.Address = wsParseStr;
								wsParseStr = "";
								cAddress = null;
								continue;
							// Same angle-address handling as in psMain, but against the group's
							// member list.
							case '<':
								if ((bGotAddress) && (cGroup.fAddresses.Count != 0))
								{
									cAddress = cGroup.fAddresses[cGroup.fAddresses.Count - 1] as TElMailAddress;
									if (!SBStrUtils.__Global.StringIsEmpty(cAddress.fAddress))
									{
										cAddress.fAlias = __Global.ConvertString(cAddress.fAddress,
											Charset, IgnoreNativeCharset, ref ParseResult);
										cAddress.fAddress = SBStrUtils.__Global.EmptyString;
									}
									bGotAddress = false;
								}
								else
								{
									cAddress = new TElMailAddress();
									cGroup.fAddresses.Add(cAddress);
									wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
									if (__Global.IsInQuotationMarks(wsParseStr))
										__Global.DeleteQuotationMarks(ref wsParseStr);
									if (!string.IsNullOrEmpty(wsParseStr))
										cAddress.Alias = __Global.ConvertString(wsParseStr, Charset,
											IgnoreNativeCharset, ref ParseResult);
								}
								wsParseStr = "";
								Context.State = TElParseState.psNameAddr;
								_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								if (!string.IsNullOrEmpty(wsParseStr))
									cPrev = wsParseStr[wsParseStr.Length - 1];
								else
									cPrev = (char)0;
								if (cPrev == '>')
									SBUtils.__Global.SetLength(ref wsParseStr, wsParseStr.Length - 1);
								else if (cPrev == ';')
								{
									SBUtils.__Global.SetLength(ref wsParseStr, wsParseStr.Length - 1);
									LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
									if ((LexToken != TElLexToken.ltEos) && (iTokenPos != 0) &&
										(Context.Source[iTokenPos - 1] != '>'))
										--Context.Offset;
								}
								else
									ParseResult = 1;
								cAddress.fAddress = wsParseStr;
								wsParseStr = "";
								cAddress = null;
								continue;
							// Same comment handling as in psMain; the comment text is attached to
							// the current group member.
							case '(':
								Context.State = TElParseState.psComment;
								wsTmp = "";
								_this.DoParse(ref Context, ref wsTmp, ref ParseResult, Charset, IgnoreNativeCharset);
								if (cAddress == null)
								{
									cAddress = new TElMailAddress();
									cGroup.fAddresses.Add(cAddress);
									wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
									if (!string.IsNullOrEmpty(wsParseStr))
									{
										cAddress.fAlias = __Global.ConvertString(wsParseStr, Charset,
											IgnoreNativeCharset, ref ParseResult);
										SBUtils.__Global.ReleaseString(ref wsParseStr);
										bGotAddress = true;
									}
								}
								wsParseStr = __Global.ConvertString(wsTmp, Charset, IgnoreNativeCharset,
									ref ParseResult);
								SBUtils.__Global.ReleaseString(ref wsTmp);
								if (string.IsNullOrEmpty(cAddress.Comments))
									cAddress.Comments = wsParseStr;
								else
									cAddress.Comments = cAddress.Comments + "\r\n" + wsParseStr;
								SBUtils.__Global.ReleaseString(ref wsParseStr);
								// The nested comment scan has advanced Context.Offset, so
								// iTokenPos is reset from it before cPrev is taken.
								iTokenPos = Context.Offset;
								break;
							case '\t':
							case ' ':
								if (!string.IsNullOrEmpty(wsParseStr) && (cPrev != '.') && (cPrev != ':') &&
									!__Global.IsTabOrSpace(cPrev))
								{
									wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
								}
								break;
							case ',':
								bGotAddress = false;
								break;
							default:
								wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
								break;
						}
						cPrev = Context.Source[iTokenPos - 1];
					}
					break;
				// Reads an address spec until a space, a ',', a ';' or a '>'. The ',', ';' or '>'
				// is appended to wsParseStr so the caller can see why reading stopped.
				case TElParseState.psNameAddr:
					while (true)
					{
						LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
						if (!((LexToken != TElLexToken.ltEos) && (iTokenPos != 0)))
							break;
						// Backing Context.Offset up by one lets the caller read the space again,
						// for example as the gap before a '<'.
						if (Context.Source[iTokenPos - 1] == ' ')
						{
							--Context.Offset;
							break;
						}
						// A quoted local part is copied whole through a nested psQuotedString
						// call, and the state is then set back to psNameAddr.
						if (Context.Source[iTokenPos - 1] == '"')
						{
							wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
							Context.State = TElParseState.psQuotedString;
							_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							Context.State = TElParseState.psNameAddr;
						}
						else
						if ((Context.Source[iTokenPos - 1] == ',') ||
							(Context.Source[iTokenPos - 1] == ';') ||
							(Context.Source[iTokenPos - 1] == '>'))
						{
							wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
							break;
						}
						else
						if (__Global.IsTabOrSpace(Context.Source[iTokenPos - 1]))
						{
							if ((cPrev == '@') || (cPrev == '.'))
							{
								ParseResult = 1;
							}
							cPrev = Context.Source[iTokenPos - 1];
						}
						else
						{
							// A visible character that follows tab-like whitespace inside an
							// address spec also marks the parse with 1.
							if (__Global.IsTabOrSpace(cPrev))
							{
								ParseResult = 1;
							}
							wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
							cPrev = Context.Source[iTokenPos - 1];
						}
					}
					break;
				// Top-level state. It splits the whole header into addresses and groups, and it is
				// the only state that sets psEnd, which stops the loop in Parse.
				case TElParseState.psMain:
					wsParseStr = "";
					while (true)
					{
						LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
						if (!((LexToken != TElLexToken.ltEos) && (iTokenPos != 0)))
							break;
						switch (Context.Source[iTokenPos - 1])
						{
							// "=?" starts an encoded word. The text collected so far, which
							// already ends with "=", is saved and put back in front of the word
							// afterwards.
							case '?':
								if (cPrev == '=')
								{
									Context.State = TElParseState.psEncodedWord;
									wsTmp = wsParseStr;
									wsParseStr = "?";
									_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
									if (!string.IsNullOrEmpty(wsTmp))
									{
										wsParseStr = wsTmp + wsParseStr;
										SBUtils.__Global.ReleaseString(ref wsTmp);
									}
								}
								else
									wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
								break;
							// Text collected before an unescaped quote is kept in front of the
							// quoted string, with one space added between them.
							case '"':
								if (cPrev != '\\')
								{
									Context.State = TElParseState.psQuotedString;
									wsTmp = wsParseStr;
									wsParseStr = new String('"', 1);
									_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
									if (!string.IsNullOrEmpty(wsTmp))
									{
										wsParseStr = wsTmp + " " + wsParseStr;
										SBUtils.__Global.ReleaseString(ref wsTmp);
									}
								}
								else
									wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
								break;
							// Whatever text was collected before the colon becomes the group name,
							// and the buffer is cleared once the group is done.
							case ':':
								Context.State = TElParseState.psGroup;
								_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								wsParseStr = "";
								break;
							// Reaching '@' means the collected text was a local part. It is
							// trimmed, '@' is added, and psNameAddr reads the rest of the address.
							case '@':
								wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr) + '@';
								Context.State = TElParseState.psNameAddr;
								_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								cNext = wsParseStr[wsParseStr.Length - 1];
								iTokenPos = Context.Offset;
								// bGotAddress stays true only when the address ended on a space,
								// so a following '<' can still turn this bare address into a
								// display name.
								bGotAddress = true;
								if ((cNext == ',') || (cNext == ';') || (cNext == '>'))
								{
									bGotAddress = false;
									SBUtils.__Global.SetLength(ref wsParseStr, wsParseStr.Length - 1);
								}
								cAddress = new TElMailAddress();
								fAddresses.Add(cAddress);
								cAddress.fAddress = wsParseStr;
								wsParseStr = "";
								cAddress = null;
								break;
							// Handles an angle address. For "a@b <c@d>", the bare "a@b" added by
							// the '@' case is moved into that entry's alias, and "c@d" becomes its
							// address. Otherwise, a new entry takes the trimmed, unquoted text
							// collected so far as its alias.
							case '<':
								if ((bGotAddress) && (fAddresses.Count != 0))
								{
									cAddress = fAddresses[fAddresses.Count - 1] as TElMailAddress;
									if (!SBStrUtils.__Global.StringIsEmpty(cAddress.fAddress))
									{
										cAddress.fAlias = __Global.ConvertString(cAddress.fAddress, Charset,
											IgnoreNativeCharset, ref ParseResult);
										cAddress.fAddress = SBStrUtils.__Global.EmptyString;
									}
									bGotAddress = false;
								}
								else
								{
									cAddress = new TElMailAddress();
									fAddresses.Add(cAddress);
									wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
									if (__Global.IsInQuotationMarks(wsParseStr))
										__Global.DeleteQuotationMarks(ref wsParseStr);
									if (!string.IsNullOrEmpty(wsParseStr))
										cAddress.Alias = __Global.ConvertString(wsParseStr, Charset,
											IgnoreNativeCharset, ref ParseResult);
								}
								wsParseStr = "";
								Context.State = TElParseState.psNameAddr;
								_this.DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								if (!string.IsNullOrEmpty(wsParseStr))
									cNext = wsParseStr[wsParseStr.Length - 1];
								else
									cNext = (char)0;
								// A trailing '>' is simply removed. A trailing ';' is also
								// removed, and the next character is consumed only if it is '>'.
								// Any other ending, including end of input or a space, marks the
								// parse with 1.
								if (cNext == '>')
									SBUtils.__Global.SetLength(ref wsParseStr, wsParseStr.Length - 1);
								else if (cNext == ';')
								{
									SBUtils.__Global.SetLength(ref wsParseStr, wsParseStr.Length - 1);
									LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
									if ((LexToken != TElLexToken.ltEos) && (iTokenPos != 0) &&
										(Context.Source[iTokenPos - 1] != '>'))
										--Context.Offset;
								}
								else
									ParseResult = 1;
								cAddress.fAddress = wsParseStr;
								wsParseStr = "";
								cAddress = null;
								break;
							// A ';' at the top level only adds pending text to the alias of the
							// current entry, if one exists, and then clears it. cAddress is
							// non-null here only after a comment.
							case ';':
								if (!string.IsNullOrEmpty(wsParseStr))
								{
									if (cAddress != null)
									{
										if (!string.IsNullOrEmpty(cAddress.Alias))
											cAddress.Alias = cAddress.Alias + wsParseStr;
										else
											cAddress.Alias = wsParseStr;
									}
									wsParseStr = "";
									cAddress = null;
								}
								break;
							// Reads a nested comment into wsTmp. If no entry is current, a new one
							// is created with the pending text as its alias. The comment is added
							// to that entry's Comments, joined to earlier ones by CRLF, and the
							// entry stays current for later comments.
							case '(':
								Context.State = TElParseState.psComment;
								wsTmp = SBStrUtils.__Global.EmptyString;
								_this.DoParse(ref Context, ref wsTmp, ref ParseResult, Charset, IgnoreNativeCharset);
								if (cAddress == null)
								{
									cAddress = new TElMailAddress();
									fAddresses.Add(cAddress);
									wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
									if (!string.IsNullOrEmpty(wsParseStr))
									{
										cAddress.fAlias = __Global.ConvertString(wsParseStr, Charset,
											IgnoreNativeCharset, ref ParseResult);
										SBUtils.__Global.ReleaseString(ref wsParseStr);
										bGotAddress = true;
									}
								}
								wsParseStr = __Global.ConvertString(wsTmp, Charset, IgnoreNativeCharset,
									ref ParseResult);
								SBUtils.__Global.ReleaseString(ref wsTmp);
								if (string.IsNullOrEmpty(cAddress.Comments))
									cAddress.Comments = wsParseStr;
								else
									cAddress.Comments = cAddress.Comments + "\r\n" + wsParseStr;
								SBUtils.__Global.ReleaseString(ref wsParseStr);
								iTokenPos = Context.Offset;
								break;
							// A tab or space is kept only when it follows visible text that is not
							// '.' or ':'. This drops leading blanks, collapses runs and removes
							// blanks after dots and colons.
							case '\t':
							case ' ':
								if (!string.IsNullOrEmpty(wsParseStr) && (cPrev != '.') && (cPrev != ':') &&
									!__Global.IsTabOrSpace(cPrev))
								{
									wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
								}
								break;
							// A comma only ends the chance for a following '<' to reuse the
							// previous bare address; the separator itself is not stored.
							case ',':
								bGotAddress = false;
								break;
							default:
								wsParseStr = wsParseStr + (char)(Context.Source[iTokenPos - 1]);
								break;
						}
						cPrev = Context.Source[iTokenPos - 1];
					} // *** while ...

					// At end of input, leftover text is added to the alias of the current entry.
					// If there is none, it becomes a new entry's address in raw mode, so
					// AssembleAddress later writes it back as a phrase.
					if (LexToken == TElLexToken.ltEos)
					{
						Context.State = TElParseState.psEnd;
						if (!string.IsNullOrEmpty(wsParseStr))
						{
							if (cAddress != null)
							{
								if (!string.IsNullOrEmpty(cAddress.Alias))
									cAddress.Alias = cAddress.Alias + wsParseStr;
								else
									cAddress.Alias = wsParseStr;
							}
							else
							{
								cAddress = new TElMailAddress();
								fAddresses.Add(cAddress);
								cAddress.fAddress = wsParseStr;
								cAddress.FRawMode = true;
							}
							wsParseStr = "";
						}
					}
					break;
				// Collects comment text until the matching ')', counting nesting levels. "(a (b)
				// c)" yields "a (b) c", without the outer parentheses.
				case TElParseState.psComment:
					iLvl = 1;
					while (true)
					{
						LexToken = _this.GetLexToken(ref Context, ref iTokenPos);
						if (!((LexToken != TElLexToken.ltEos) && (iTokenPos != 0)))
							break;
						cPrev = Context.Source[iTokenPos - 1];
						if (cPrev == ')')
						{
							--iLvl;
							if (iLvl == 0)
								return;
						}
						else if (cPrev == '(')
							++iLvl;
						wsParseStr = wsParseStr + (char)cPrev;
					}
					break;
				// An unknown state only marks the parse with 1.
				default:
					ParseResult = 1;
					break;
			}
		}

		/// <summary>
		/// Consumes one character by advancing Context.Offset. Callers read Source[TokenPos - 1],
		/// and a TokenPos of 0 together with ltEos means the input is used up.
		/// </summary>
		protected internal TElLexToken GetLexToken(ref TElParseContext Context, ref int TokenPos)
		{
			TElLexToken result;
			if (Context.Length != Context.Offset)
			{
				TokenPos = Context.SouceOffset + Context.Offset;
				++Context.Offset;
				result = TElLexToken.ltChar;
			}
			else
			{
				TokenPos = 0;
				result = TElLexToken.ltEos;
			}
			return result;
		}

		/// <summary>
		/// Appends one address to sResult. A raw entry is written as a phrase; an alias is written
		/// as a phrase followed by "&lt;address&gt;"; otherwise the bare address is written.
		/// Returns 1 when the entry has neither address nor alias, otherwise the result of
		/// AssemblePart.
		/// </summary>
		protected internal int AssembleAddress(TWideStringMIMEStream smWideStr, TElMailAddress Address,
			ref byte[] sResult, string Charset, TElConverter Conv, TElHeaderEncoding Encoding,
			bool AllowLongHeaderLines = false)
		{
			int result;
			string wsData;
			byte[] baTmp;
			int iLnLen;
			// An entry with neither part adds nothing to sResult.
			if (!Address.IsAddress() && !Address.IsAlias())
			{
				result = 1;
				return result;
			}
			result = 0;
			// Raw-mode text is written as a phrase only, and the method returns before any address
			// part.
			if (Address.RawMode)
			{
				iLnLen = __Global.GetCharCount(sResult);
				// When the length reported by GetCharCount plus the text length would pass 81,
				// CRLF plus a space is added first, so the text starts on a new line.
				if (iLnLen + (Address.Address != null ? Address.Address.Length : 0) > 81)
				{
					baTmp = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, SBConstants.__Global.CRLFSPACEByteArray);
					SBUtils.__Global.ReleaseString(ref baTmp);
				}
				wsData = Address.Address;
				// Encoding is a value parameter, so switching from auto-detect to 8-bit affects
				// only this entry. Text that needs no encoding is always quoted. Text that needs
				// encoding is also quoted when 8-bit was requested.
				if (Encoding == TElHeaderEncoding.heAutoDetect)
				{
					if (!__Global.IsEncodingRequired(wsData))
					{
						Encoding = TElHeaderEncoding.he8bit;
						__Global.SetInQuotationMarks(ref wsData);
					}
				}
				else if ((Encoding == TElHeaderEncoding.he8bit) || !__Global.IsEncodingRequired(wsData))
					__Global.SetInQuotationMarks(ref wsData);
				smWideStr.WideData = wsData;
				SBUtils.__Global.ReleaseString(ref wsData);
				result = __Global.AssemblePart(smWideStr, ref sResult, Charset, Conv, Encoding, AllowLongHeaderLines);
				return result;
			}
			else if (Address.IsAlias())
			{
				iLnLen = __Global.GetCharCount(sResult);
				if (iLnLen + (Address.Alias != null ? Address.Alias.Length : 0) > 81)
				{
					baTmp = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, SBConstants.__Global.CRLFSPACEByteArray);
					SBUtils.__Global.ReleaseString(ref baTmp);
				}
				wsData = Address.Alias;
				// Comments are written only on this alias path, and they are added before quoting
				// is decided, so they become part of the same phrase.
				if (!string.IsNullOrEmpty(Address.Comments))
					wsData = wsData + " (" + Address.Comments + ")";
				if (Encoding == TElHeaderEncoding.heAutoDetect)
				{
					if (!__Global.IsEncodingRequired(wsData))
					{
						Encoding = TElHeaderEncoding.he8bit;
						__Global.SetInQuotationMarks(ref wsData);
					}
				}
				else if ((Encoding == TElHeaderEncoding.he8bit) || !__Global.IsEncodingRequired(wsData))
					__Global.SetInQuotationMarks(ref wsData);
				smWideStr.WideData = wsData;
				SBUtils.__Global.ReleaseString(ref wsData);
				result = __Global.AssemblePart(smWideStr, ref sResult, Charset, Conv, Encoding, AllowLongHeaderLines);
			}
			// Before the address, the line is folded if it would pass 81 characters. Otherwise one
			// space is added unless the buffer already ends with one.
			iLnLen = __Global.GetCharCount(sResult);
			if (iLnLen + (Address.Address != null ? Address.Address.Length : 0) > 81)
			{
				baTmp = sResult;
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, SBConstants.__Global.CRLFSPACEByteArray);
				SBUtils.__Global.ReleaseString(ref baTmp);
			}
			else if (((sResult != null) && (sResult.LongLength > 0)) && (sResult[sResult.LongLength - 1] != ' '))
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, (byte)' ');
			// Angle brackets are used only when a display name was written before the address.
			if (Address.IsAlias() && !string.IsNullOrEmpty(Address.Address))
				wsData = "<" + Address.Address + ">";
			else
				wsData = Address.Address;
			// The address goes through BytesOfString and is not passed to the charset converter
			// used for phrases.
			baTmp = SBUtils.__Global.BytesOfString(wsData);
			sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, baTmp);
			return result;
		}
		/// <summary>
		/// Both lists always exist after construction, which the other members rely on.
		/// </summary>
		public TElMailAddressList() : base()
		{
			fAddresses = new ArrayList();
			fGroups = new ArrayList();
		}
		/// <summary>
		/// Parses Source right away; the result code from Parse is not kept.
		/// </summary>
		public TElMailAddressList(string Source)
			: this()
		{
			TElMailAddressList _this = this;
			_this.Parse(Source);
		}
		/// <summary>
		/// Frees every owned address and group through Clear before freeing the lists themselves.
		/// </summary>
		public override void Destroy()
		{
			TElMailAddressList _this = this;
			_this.Clear();
			object tmpObj1 = fAddresses;
			SBUtils.__Global.FreeAndNil(ref tmpObj1);
			fAddresses = (ArrayList)tmpObj1;
			tmpObj1 = fGroups;
			SBUtils.__Global.FreeAndNil(ref tmpObj1);
			fGroups = (ArrayList)tmpObj1;
			SBUtils.__Global.ReleaseString(ref fFieldName);
			base.Destroy();
		}

		/// <summary>
		/// Nulls each slot before freeing its object, then empties the list. Objects passed in
		/// through AddGroup without copying are freed too.
		/// </summary>
		public void Clear()
		{
			int i;
			TElMailAddress a;
			TElMailAddressGroup g;
			int tmpObj1;
			object tmpObj2;
			if (fAddresses != null)
			{
				tmpObj1 = fAddresses.Count - 1;
				i = 0;
				if (i <= tmpObj1)
				{
					tmpObj1++;
					do
					{
						{
							a = fAddresses[i] as TElMailAddress;
							fAddresses[i] = null;
							tmpObj2 = a;
							SBUtils.__Global.FreeAndNil(ref tmpObj2);
							a = (TElMailAddress)tmpObj2;
						}
						i++;
					} while (!(i == tmpObj1));
				}
				fAddresses.Clear();
			}
			if (fGroups != null)
			{
				tmpObj1 = fGroups.Count - 1;
				i = 0;
				if (i <= tmpObj1)
				{
					tmpObj1++;
					do
					{
						{
							g = fGroups[i] as TElMailAddressGroup;
							fGroups[i] = null;
							tmpObj2 = g;
							SBUtils.__Global.FreeAndNil(ref tmpObj2);
							g = (TElMailAddressGroup)tmpObj2;
						}
						i++;
					} while (!(i == tmpObj1));
				}
				fGroups.Clear();
			}
		}

		/// <summary>
		/// Makes a new list with the same FieldName, holding clones of every non-null address and
		/// group. FieldBody is not carried over.
		/// </summary>
		public TElMailAddressList Clone()
		{
			TElMailAddressList _this = this;
			int i;
			TElMailAddress a;
			TElMailAddressGroup g;
			TElMailAddressList r;
			r = new TElMailAddressList();
			r.FieldName = _this.FieldName;
			int tmpObj1;
			if (fAddresses.Count > 0)
			{
				tmpObj1 = fAddresses.Count - 1;
				i = 0;
				if (i <= tmpObj1)
				{
					tmpObj1++;
					do
					{
						{
							a = fAddresses[i] as TElMailAddress;
							if (a != null)
							{
								a = a.Clone();
								r.fAddresses.Add(a);
							}
						}
						i++;
					} while (!(i == tmpObj1));
				}
			}
			if (fGroups.Count > 0)
			{
				tmpObj1 = fGroups.Count - 1;
				i = 0;
				if (i <= tmpObj1)
				{
					tmpObj1++;
					do
					{
						{
							g = fGroups[i] as TElMailAddressGroup;
							if (g != null)
							{
								g = g.Clone();
								r.fGroups.Add(g);
							}
						}
						i++;
					} while (!(i == tmpObj1));
				}
			}
			return r;
		}

		/// <summary>
		/// Builds the header as bytes: the field name and ':', then each top-level address preceded
		/// by a space, then each group as its name, ':', its members and ';'. A comma follows each
		/// entry except the last. For addresses a@b, then a group with x@y and z@w, the result is
		/// "To: a@b, NAME: x@y, z@w;" plus CRLF, where NAME is the group name as written by
		/// AssemblePart.
		/// </summary>
		public int Assemble(string FieldName, ref byte[] sResult, string Charset, TElHeaderEncoding Encoding,
			bool AllowLongHeaderLines)
		{
			TElMailAddressList _this = this;
			int I;
			int J;
			int PrevResult;
			int Result = 0;
			TElConverter Conv;
			TWideStringMIMEStream AssStream;
			TElMailAddressGroup Group;
			string wsTmp;
			byte[] baTmp;
			sResult = SBUtils.__Global.EmptyAnsiString();
			baTmp = SBUtils.__Global.AnsiStringOfString(FieldName);
			sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)':');
			SBUtils.__Global.ReleaseString(ref baTmp);
			PrevResult = Result;
			AssStream = null;
			// One converter from UTF-16 to Charset and one stream are shared by every part and
			// freed in the finally block.
			Conv = new TElConverter("utf-16", Charset);
			try
			{
				AssStream = new TWideStringMIMEStream(0);
				int tmpObj1;
				tmpObj1 = fAddresses.Count - 1;
				I = 0;
				if (I <= tmpObj1)
				{
					tmpObj1++;
					do
					{
						{
							baTmp = sResult;
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)' ');
							SBUtils.__Global.ReleaseString(ref baTmp);
							PrevResult = Result;
							Result = _this.AssembleAddress(AssStream, fAddresses[I] as TElMailAddress,
								ref sResult, Charset, Conv, Encoding, AllowLongHeaderLines);
							// A zero result does not hide an earlier nonzero one, so the latest
							// nonzero result is returned.
							if (Result == 0)
								Result = PrevResult;
							// The last top-level address still gets a comma when groups follow it.
							if ((I < fAddresses.Count - 1) || (fGroups.Count > 0))
							{
								baTmp = sResult;
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)',');
								SBUtils.__Global.ReleaseString(ref baTmp);
							}
						}
						I++;
					} while (!(I == tmpObj1));
				}
				tmpObj1 = fGroups.Count - 1;
				I = 0;
				if (I <= tmpObj1)
				{
					tmpObj1++;
					do
					{
						{
							baTmp = sResult;
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)' ');
							SBUtils.__Global.ReleaseString(ref baTmp);
							Group = fGroups[I] as TElMailAddressGroup;
							if (!string.IsNullOrEmpty(Group.Name))
							{
								wsTmp = Group.Name;
								// A group name is quoted unless Base64 or quoted-printable was
								// requested and the name actually needs encoding.
								if (((Encoding != TElHeaderEncoding.heBase64) &&
									(Encoding != TElHeaderEncoding.heQuotedPrintable)) ||
									!__Global.IsEncodingRequired(wsTmp))
								{
									__Global.SetInQuotationMarks(ref wsTmp);
								}
								AssStream.WideData = wsTmp;
								SBUtils.__Global.ReleaseString(ref wsTmp);
								if (Group.Name.Length + __Global.GetCharCount(sResult) > 81)
								{
									baTmp = sResult;
									sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp,
										SBConstants.__Global.CRLFSPACEByteArray);
									SBUtils.__Global.ReleaseString(ref baTmp);
								}
								// Group names are always written with AllowLongHeaderLines set to
								// false.
								Result = __Global.AssemblePart(AssStream, ref sResult, Charset, Conv, Encoding, false);
								if (Result == 0)
									Result = PrevResult;
								baTmp = sResult;
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)':');
								SBUtils.__Global.ReleaseString(ref baTmp);
							}
							int tmpObj2;
							tmpObj2 = Group.AddressesCount - 1;
							J = 0;
							if (J <= tmpObj2)
							{
								tmpObj2++;
								do
								{
									{
										baTmp = sResult;
										sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)' ');
										SBUtils.__Global.ReleaseString(ref baTmp);
										PrevResult = Result;
										Result = _this.AssembleAddress(AssStream, Group[J], ref sResult, Charset,
											Conv, Encoding, AllowLongHeaderLines);
										if (Result == 0)
											Result = PrevResult;
										if (J != Group.AddressesCount - 1)
										{
											baTmp = sResult;
											sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)',');
											SBUtils.__Global.ReleaseString(ref baTmp);
										}
									}
									J++;
								} while (!(J == tmpObj2));
							}
							// Every group is closed with ';', even when it has no name or no
							// members.
							baTmp = sResult;
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)';');
							SBUtils.__Global.ReleaseString(ref baTmp);
							if (I < fGroups.Count - 1)
							{
								baTmp = sResult;
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, (byte)',');
								SBUtils.__Global.ReleaseString(ref baTmp);
							}
						}
						I++;
					} while (!(I == tmpObj1));
				}
				// CRLF is added only for a named field, so an empty FieldName yields just the body
				// after ':'.
				if (!string.IsNullOrEmpty(FieldName))
				{
					baTmp = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(baTmp, SBConstants.__Global.CRLFByteArray);
					SBUtils.__Global.ReleaseString(ref baTmp);
				}
			}
			finally
			{
				object tmpObj3;
				tmpObj3 = Conv;
				SBUtils.__Global.FreeAndNil(ref tmpObj3);
				Conv = (TElConverter)tmpObj3;
				tmpObj3 = AssStream;
				SBUtils.__Global.FreeAndNil(ref tmpObj3);
				AssStream = (TWideStringMIMEStream)tmpObj3;
			}
			return Result;
		}
		/// <summary>
		/// Parses with an empty charset and IgnoreNativeCharset false.
		/// </summary>
		public int Parse(string wsSource)
		{
			TElMailAddressList _this = this;
			int r;
			r = _this.Parse(wsSource, SBStrUtils.__Global.EmptyString, false);
			return r;
		}
		/// <summary>
		/// Runs DoParse until it reports psEnd and returns 0, or 1 if anything looked malformed.
		/// Existing entries are not cleared, so new results are added after them.
		/// </summary>
		public int Parse(string wsSource, string Charset, bool IgnoreNativeCharset)
		{
			TElMailAddressList _this = this;
			TElParseContext Context;
			string wsData;
			TElMailAddressGroup Group;
			TElMailAddress Addr;
			int I;
			int J;
			int Result;
			TElParseContext tmpStruct1;
			tmpStruct1 = new TElParseContext();
			Context = tmpStruct1;
			// FieldBody keeps the raw input even when parsing reports a problem.
			fFieldBody = wsSource;
			Result = 0;
			__Global.InitParseContext(ref Context, wsSource, 1);
			wsData = "";
			while (Context.State != TElParseState.psEnd)
			{
				_this.DoParse(ref Context, ref wsData, ref Result, Charset, IgnoreNativeCharset);
			}
			// If parsing left text containing '@' after its first character and produced no
			// top-level address, that text is added as one address.
			if ((Result == 0) && (fAddresses.Count == 0) && !string.IsNullOrEmpty(wsData) &&
				(SBStrUtils.__Global.StringIndexOf(wsData, '@') > 0))
			{
				Addr = new TElMailAddress();
				Addr.Address = wsData;
				fAddresses.Add(Addr);
			}
			int tmpObj1;
			tmpObj1 = 0;
			// Removes quotation marks from each group name and each member alias, walking both
			// lists from the last item to the first.
			I = fGroups.Count - 1;
			if (I >= tmpObj1)
			{
				tmpObj1--;
				do
				{
					{
						Group = fGroups[I] as TElMailAddressGroup;
						wsData = Group.Name;
						__Global.DeleteQuotationMarks(ref wsData);
						Group.Name = wsData;
						SBUtils.__Global.ReleaseString(ref wsData);
						int tmpObj2;
						tmpObj2 = 0;
						J = Group.AddressesCount - 1;
						if (J >= tmpObj2)
						{
							tmpObj2--;
							do
							{
								{
									Addr = Group[J];
									wsData = Addr.Alias;
									__Global.DeleteQuotationMarks(ref wsData);
									Addr.Alias = wsData;
									SBUtils.__Global.ReleaseString(ref wsData);
								}
								J--;
							} while (!(J == tmpObj2));
						}
					}
					I--;
				} while (!(I == tmpObj1));
			}
			return Result;
		}

		/// <summary>
		/// Adds a new top-level entry built from the given alias and address, and returns it still
		/// owned by this list.
		/// </summary>
		public TElMailAddress AddAddress(string Alias, string Address)
		{
			TElMailAddress result = new TElMailAddress(Alias, Address);
			fAddresses.Add(result);
			return result;
		}

		/// <summary>
		/// Removes the entry and then frees it. An index out of range makes ArrayList throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void DeleteAddress(int Index)
		{
			TElMailAddress address = fAddresses[Index] as TElMailAddress;
			fAddresses.RemoveAt(Index);
			object tmpObj1 = address;
			SBUtils.__Global.FreeAndNil(ref tmpObj1);
			address = (TElMailAddress)tmpObj1;
		}

		/// <summary>
		/// Returns null instead of throwing when Index is out of range.
		/// </summary>
		public TElMailAddress GetAddress(int Index)
		{
			TElMailAddress result;
			if ((Index >= 0) && (Index < fAddresses.Count))
				result = fAddresses[Index] as TElMailAddress;
			else
				result = null;
			return result;
		}

		public int IndexOfAddress(TElMailAddress Address)
		{
			int result = fAddresses.IndexOf(Address);
			return result;
		}

		/// <summary>
		/// With bMakeCopy false, the caller's group object itself is stored and will be freed by
		/// this list.
		/// </summary>
		public TElMailAddressGroup AddGroup(TElMailAddressGroup Group, bool bMakeCopy)
		{
			TElMailAddressGroup result;
			if (bMakeCopy)
				result = Group.Clone();
			else
				result = Group;
			fGroups.Add(result);
			return result;
		}

		public void DeleteGroup(int Index)
		{
			TElMailAddressGroup group = fGroups[Index] as TElMailAddressGroup;
			fGroups.RemoveAt(Index);
			object tmpObj1 = group;
			SBUtils.__Global.FreeAndNil(ref tmpObj1);
			group = (TElMailAddressGroup)tmpObj1;
		}

		/// <summary>
		/// Removes and frees only the first group whose name matches under WideSameText, and does
		/// nothing if none matches.
		/// </summary>
		public void DeleteGroup(string GroupName)
		{
			int I; TElMailAddressGroup Group;
			int tmpObj1;
			tmpObj1 = fGroups.Count - 1;
			I = 0;
			if (I <= tmpObj1)
			{
				tmpObj1++;
				do
				{
					{
						Group = fGroups[I] as TElMailAddressGroup;
						if (__Global.WideSameText(Group.Name, GroupName))
						{
							fGroups.RemoveAt(I);
							object tmpObj2;
							tmpObj2 = Group;
							SBUtils.__Global.FreeAndNil(ref tmpObj2);
							Group = (TElMailAddressGroup)tmpObj2;
							break;
						}
					}
					I++;
				} while (!(I == tmpObj1));
			}
		}

		public TElMailAddressGroup GetGroup(int Index)
		{
			TElMailAddressGroup result;
			if ((Index >= 0) && (Index < fGroups.Count))
				result = fGroups[Index] as TElMailAddressGroup;
			else
				result = null;
			return result;
		}

		public string GetGroupName(int Index)
		{
			string result;
			if ((Index >= 0) && (Index < fGroups.Count))
				result = (fGroups[Index] as TElMailAddressGroup).Name;
			else
				result = "";
			return result;
		}

		/// <summary>
		/// Indexes all addresses as one sequence: top-level entries first, then each group's
		/// members in order. With 2 top-level addresses and groups of 3 and 1 members, Index 4
		/// returns member 2 of the first group, Index 5 returns member 0 of the second, and Index 6
		/// returns null.
		/// </summary>
		public TElMailAddress GetAddressFromAll(int Index)
		{
			TElMailAddressList _this = this;
			int I;
			TElMailAddressGroup Group;
			int Total;
			TElMailAddress result = null;
			if (Index < 0)
				return result;
			if (Index < fAddresses.Count)
				result = fAddresses[Index] as TElMailAddress;
			else if (Index < _this.TotalCount)
			{
				Total = fAddresses.Count;
				int tmpObj1;
				tmpObj1 = fGroups.Count - 1;
				I = 0;
				if (I <= tmpObj1)
				{
					tmpObj1++;
					do
					{
						{
							Group = fGroups[I] as TElMailAddressGroup;
							if (Group.AddressesCount > Index - Total)
							{
								result = Group[Index - Total];
								return result;
							}
							Total = Total + Group.AddressesCount;
						}
						I++;
					} while (!(I == tmpObj1));
				}
			}
			return result;
		}
		public int Count
		{
			get
			{
				TElMailAddressList _this = this;
				return _this.GetCount();
			}
		}
		/// <summary>
		/// Holds the text last passed to Parse, not text rebuilt from the current entries.
		/// </summary>
		public string FieldBody
		{
			get
			{
				return fFieldBody;
			}
		}
		public string FieldName
		{
			get
			{
				return fFieldName;
			}
			set
			{
				fFieldName = value;
			}
		}
		public int GroupsCount
		{
			get
			{
				TElMailAddressList _this = this;
				return _this.GetGroupsCount();
			}
		}
		/// <summary>
		/// Counts top-level addresses plus all group members, which is the range accepted by
		/// GetAddressFromAll.
		/// </summary>
		public int TotalCount
		{
			get
			{
				TElMailAddressList _this = this;
				return _this.GetTotalCount();
			}
		}
	}
}

/*
 * Scans XML markup in Q as a character-by-character state machine, forwards events to the lwg
 * handler, and reads or writes named settings. vU moves lvz forward up to a caller-given end and
 * dispatches on the state held in lve. Each state consumes characters, records start and end
 * indexes in fields such as lwa, lwb, lwc and lwd, and calls methods like XQ, WD, Wi, Wn and Xy
 * when a piece of markup ends. lve, lvz and the index fields live on the instance, so a call that
 * runs out of input returns and the next call carries on in the same state. The Public API methods
 * pass their arguments to lwg when it is set, in synchronous and awaitable forms, and H gets or
 * sets a setting by name.
 */
using ipw240P;
using System;
using System.Threading.Tasks;

namespace ipw240P
{
	#pragma warning disable CS1591

	internal partial class dFV : Md
	{
		/// <summary>
		/// Runs the state machine from lvz until lvz reaches end, or until lwo is seen set, in
		/// which case it calls pL() and stops. The current character lives only in the local ch, so
		/// each state must either use it or hand it on through reuseChar before it is lost.
		/// </summary>
		private void vU(int end)
		{
			// When set, the next state reuses the character already in ch instead of reading a new
			// one from Q.
			bool reuseChar = false;
			char ch = '\0';
			while (true)
			{
				if (!reuseChar)
				{
					if (lwo)
					{
						pL();
						return;
					}
					// Stopping here leaves lve and lvz unchanged, so the next call reads Q[lvz]
					// and continues in the same state.
					if (lvz == end) return;
					ch = Q[lvz++];
				}
				reuseChar = false;

				switch (lve)
				{
					case 8:
						// Skips characters whose A entry has bit 1 set, then handles the first
						// character that does not.
						while ((A[ch] & 1) != 0)
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						if (ch == '<' || !lvx)
						{
							// Peeks at Q[lvz] only when lvz < end, so "</" counts as closing only
							// when the '/' is already in the buffer and lwq is 1.
							bool closing = lvx && ch == '<' && lvz < end && Q[lvz] == '/' && lwq == 1;
							// lvz - 1 is the index of ch, so D, lwb and lwc all mark the character
							// that ended the skipped run.
							D = lvz - 1;
							lwb = lvz - 1;
							lwc = lvz - 1;
							XQ(closing && L ? 0 : 1);
						}
						lve = 0;
						reuseChar = true;
						continue;

					case 0:
						// Text runs until '<', or until '&' when lwi is false. When lwi is set,
						// '&' is kept as an ordinary text character.
						while (ch != '<' && (ch != '&' || lwi))
						{
							if (ch == '\n' && lvw)
							{
								D = lvz;
								lwb = lvz;
								XQ(3);
							}
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						// lwb marks the '&' and W the character after it, where the reference name
						// starts.
						if (ch == '&')
						{
							lwb = lvz - 1;
							W = lvz;
							lve = 14;
						}
						else
						{
							// D and lwb mark the '<' and lwc the character after it. State 2 then
							// decides whether this '<' really opens markup.
							D = lvz - 1;
							lwb = lvz - 1;
							lwc = lvz;
							XQ(2);
							lve = 2;
							lvk = true;
							if (!lwk) lvq = new dSJ();
						}
						continue;

					case 14:
						while (lve == 14)
						{
							// A reference ends at the first character that is neither '#' nor has
							// bit 4 set in A, usually ';'.
							if ((A[ch] & 4) == 0 && ch != '#')
							{
								D = lvz;
								lwe = lvz - 1;
								XQ(0);
								string entity = XJ(ch);
								lwb = lvz;
								Xg(entity);
								lve = 0;
								// If the terminator is not ';', lvz and lwa step back one so that
								// character is read again as text. For "&a<", the '<' is scanned
								// again in state 0 and opens a tag.
								if (ch != ';')
								{
									lwa--;
									lvz--;
									break;
								}
							}
							else
							{
								if (lvz == end) return;
								ch = Q[lvz++];
							}
						}
						continue;

					// States 15, 16 and 17 read a reference inside an unquoted, single-quoted or
					// double-quoted attribute value, then return to 7, 11 or 12. Text before the
					// reference and the XJ result are appended to lwf.
					case 15:
						while (lve == 15)
						{
							if ((A[ch] & 4) == 0 && ch != '#')
							{
								D = lvz;
								lwe = lvz - 1;
								string entity = XJ(ch);
								// The slice before the reference is appended only when lwd > lwc.
								if (lwd > lwc) lwf.CL(s(lwc, lwd));
								lwf.CL(entity);
								lve = 7;
								if (ch != ';')
								{
									lvz--;
									break;
								}
								// After a ';' terminator, value text resumes just past it.
								lwc = lvz;
							}
							else
							{
								if (lvz == end) return;
								ch = Q[lvz++];
							}
						}
						continue;

					case 16:
						while (lve == 16)
						{
							if ((A[ch] & 4) == 0 && ch != '#')
							{
								D = lvz;
								lwe = lvz - 1;
								string entity = XJ(ch);
								lwf.CL(s(lwc, lwd));
								lwf.CL(entity);
								// Without a ';', lwc stays at lwe, so the terminating character,
								// which is rescanned, starts the next text slice.
								lwd = lwe;
								lwc = lwe;
								lve = 11;
								if (ch != ';')
								{
									lvz--;
									break;
								}
								lwc = lvz;
							}
							else
							{
								if (lvz == end) return;
								ch = Q[lvz++];
							}
						}
						continue;

					case 17:
						while (lve == 17)
						{
							if ((A[ch] & 4) == 0 && ch != '#')
							{
								D = lvz;
								lwe = lvz - 1;
								string entity = XJ(ch);
								lwf.CL(s(lwc, lwd));
								lwf.CL(entity);
								lwd = lwe;
								lwc = lwe;
								lve = 12;
								if (ch != ';')
								{
									lvz--;
									break;
								}
								lwc = lvz;
							}
							else
							{
								if (lvz == end) return;
								ch = Q[lvz++];
							}
						}
						continue;

					case 21:
						while (lve == 21)
						{
							// Ends only on "?>": '>' with '?' right before it. lwd points at that
							// '?'.
							if (ch == '>' && Q[lvz - 2] == '?')
							{
								D = lvz;
								lwd = lvz - 2;
								WB();
								lve = 8;
								break;
							}
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						continue;

					// After "<!", a '-' must follow to start a comment. Otherwise the text is
					// scanned as a declaration in state 23.
					case 19:
						if (ch == '-')
						{
							lwc = lvz;
							lve = 20;
						}
						else
						{
							lve = 23;
						}
						continue;

					// States 20, 30 and 31 look for "--". A single '-' followed by anything else
					// returns to state 20.
					case 20:
						while (lve == 20)
						{
							if (ch == '-')
							{
								lve = 30;
								break;
							}
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						continue;

					case 30:
						lve = ch == '-' ? 31 : 20;
						continue;

					case 31:
						// With lvl set, runs of '-' and whitespace after "--" are accepted, so
						// "--->" does not throw. Whitespace directly after "--" also calls Wy.
						if (lvl)
						{
							if (ch == '-')
							{
								lve = 31;
								continue;
							}
							if (char.IsWhiteSpace(ch))
							{
								if (Q[lvz - 3] == '-' && Q[lvz - 2] == '-')
								{
									D = lvz;
									lwd = lvz - 3;
									Wy();
								}
								continue;
							}
						}
						// Without lvl, "--" must be followed by '>'. "<!-- a -- b -->" throws at
						// the space after the first "--".
						if (ch != '>')
						{
							throw new dxQ(204, "Invalid XML: extra characters in comment declaration.");
						}
						D = lvz;
						// lvz - 3 is the first '-' of "-->", the end of the comment text that
						// starts at lwc.
						lwd = lvz - 3;
						Wy();
						lwa = lvz;
						lve = 8;
						continue;

					// After "<![": a second '[' switches to state 24. A "]>" ends the section
					// early.
					case 25:
						while (lve == 25)
						{
							if (ch == '[')
							{
								lve = 24;
								lwa = lvz;
								lwd = lvz - 1;
								break;
							}
							if (ch == '>' && Q[lvz - 2] == ']')
							{
								D = lvz;
								lwd = lvz - 2;
								Wp();
								lve = 0;
								break;
							}
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						continue;

					case 24:
						while (lve == 24)
						{
							// Ends only on "]]>". For "<![CDATA[x]]>", lwb marks the first ']'
							// after 'x'. Unlike most markup, this returns to state 0 and not state
							// 8.
							if (ch == '>' && Q[lvz - 2] == ']' && Q[lvz - 3] == ']')
							{
								D = lvz;
								lwb = lvz - 3;
								Wp();
								lve = 0;
								break;
							}
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						continue;

					// Sorts "<!" constructs by their next character: '[' opens a bracketed
					// section, '-' a comment, '>' an empty declaration, and anything else a
					// declaration.
					case 22:
						switch (ch)
						{
							case '[':
								lwc = lvz;
								lve = 25;
								break;
							case '-':
								lve = 19;
								break;
							case '>':
								lwa = lvz;
								lve = 8;
								break;
							default:
								lve = 23;
								break;
						}
						continue;

					case 23:
						// A '>' ends the declaration only outside brackets and quotes. States 28,
						// 26 and 27 skip ahead to the matching ']', '\'' or '"', then return here.
						while (lve == 23)
						{
							switch (ch)
							{
								case '>':
									D = lvz;
									lwd = lvz - 1;
									Wq();
									lve = 8;
									break;
								case '[':
									lve = 28;
									break;
								case '"':
									lve = 27;
									break;
								case '\'':
									lve = 26;
									break;
								default:
									if (lvz == end) return;
									ch = Q[lvz++];
									break;
							}
						}
						continue;

					case 28:
						while (lve == 28)
						{
							if (ch == ']')
							{
								lve = 23;
							}
							else
							{
								if (lvz == end) return;
								ch = Q[lvz++];
							}
						}
						continue;

					case 26:
						while (lve == 26)
						{
							if (ch == '\'')
							{
								lve = 23;
							}
							else
							{
								if (lvz == end) return;
								ch = Q[lvz++];
							}
						}
						continue;

					case 27:
						while (lve == 27)
						{
							if (ch == '"')
							{
								lve = 23;
							}
							else
							{
								if (lvz == end) return;
								ch = Q[lvz++];
							}
						}
						continue;

					case 2:
						// ch is the character after '<', so T holds the index of the '<'. H
						// reports it as the current element offset.
						T = lvz - 2;
						// A '<' followed by a character without bit 2 that is not '/', '?' or '!'
						// is not markup. lvz steps back so that character is rescanned as text.
						if ((A[ch] & 2) == 0 && ch != '/' && ch != '?' && ch != '!')
						{
							lwa = lvz - 2;
							lve = 0;
							lvz--;
							if (!Wa() && lvi && Q[lvz - 1] == '<') throw new dxQ(204, "Unescaped character < in the XML");
							continue;
						}
						lve = 1;
						reuseChar = true;
						continue;

					case 1:
						// Skips characters with bit 4 set, the element name when this state is
						// entered from state 2.
						while ((A[ch] & 4) != 0)
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						D = lvz;
						if (ch == '!')
						{
							lwc = lvz;
							XQ(0);
							lve = 22;
							continue;
						}
						if (ch == '?')
						{
							lwc = lvz;
							XQ(0);
							lve = 21;
							continue;
						}
						// "</" with nothing between '<' and '/' starts an end tag.
						if (ch == '/' && Q[lvz - 2] == '<')
						{
							lve = 13;
							lwc = lvz;
							continue;
						}
						// When G is set, the '<' and name are given back to state 0 as text by
						// stepping lwa and lvz back.
						if (G)
						{
							lwa--;
							lve = 0;
							lvz--;
							continue;
						}
						// lwd marks the end of the name before WD runs. A '>' right away closes
						// the tag, and a '/' before it selects Wn instead of Xy(false).
						lwd = lvz - 1;
						WD();
						if (ch == '>')
						{
							lwa = lvz;
							if (Q[lvz - 2] == '/')
							{
								Wn();
							}
							else
							{
								Xy(false);
							}
							lve = 8;
						}
						else
						{
							lve = 3;
						}
						continue;

					case 3:
						// Skips characters with bit 1 and '/'. lwa follows each step, so it ends
						// past the last skipped character. For "<a/>", the '>' arrives here and Wn
						// is called.
						while ((A[ch] & 1) != 0 || ch == '/')
						{
							lwa = lvz;
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						if (ch == '>')
						{
							D = lvz;
							lwa = lvz;
							if (Q[lvz - 2] == '/')
							{
								Wn();
							}
							else
							{
								Xy(false);
							}
							lve = 8;
						}
						else
						{
							// Unless Wa() returns true, an attribute name must start with a
							// character that has bit 2 set.
							if (!Wa() && (A[ch] & 2) == 0) throw new dxQ(204, "Invalid character " + ch + " used as the Attribute Name");
							lwc = lvz - 1;
							lve = 4;
						}
						continue;

					case 4:
						// Unless Wa() returns true, every later name character must have bit 4
						// set.
						while ((A[ch] & 1) == 0 && ch != '>' && ch != '=' && ch != '/')
						{
							if (!Wa() && (A[ch] & 4) == 0) throw new dxQ(204, "Invalid character " + ch + " used as the Attribute Name");
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						{
							bool isSpace = (A[ch] & 1) != 0;
							bool isClose = ch == '>';
							bool isEquals = ch == '=';
							lwd = lvz - 1;
							WU();
							// Branches on the character that ended the name: a space goes to state
							// 5, '=' to state 6, and '>' or '/' ends a valueless attribute through
							// Wi.
							if (isSpace)
							{
								lve = 5;
								lwc = lvz;
							}
							else if (isEquals)
							{
								lve = 6;
							}
							else
							{
								lwd = lvz - 1;
								Wi();
								if (isClose)
								{
									lwa = lvz;
									if (Q[lvz - 2] == '/')
									{
										Wn();
									}
									else
									{
										Xy(false);
									}
									lve = 8;
								}
								else
								{
									lve = 3;
								}
							}
						}
						continue;

					case 5:
						while ((A[ch] & 1) != 0)
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						// After name and spaces, any character other than '>' or '=' ends the
						// earlier attribute without a value and starts a new name at lwc.
						lwc = lvz - 1;
						switch (ch)
						{
							case '>':
								D = lvz;
								lwd = lvz - 1;
								Wi();
								if (Q[lvz - 2] == '/')
								{
									Wn();
								}
								else
								{
									Xy(false);
								}
								lve = 8;
								break;
							case '=':
								lve = 6;
								break;
							default:
								lwd = lvz - 1;
								Wi();
								lwc = lvz - 1;
								lve = 4;
								break;
						}
						continue;

					case 6:
						while ((A[ch] & 1) != 0)
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						switch (ch)
						{
							case '>':
								// "name=>" throws when lvg is set. Otherwise the attribute ends
								// through Wi with lwd at the '>'.
								if (lvg)
								{
									throw new dxQ(204, "Invalid XML markup.");
								}
								D = lvz;
								lwd = lvz - 1;
								Wi();
								if (Q[lvz - 2] == '/')
								{
									Wn();
								}
								else
								{
									Xy(false);
								}
								lve = 8;
								break;
							case '\'':
								lve = 11;
								lwc = lvz;
								break;
							case '"':
								lve = 12;
								lwc = lvz;
								break;
							// A value that starts with '&' goes straight to state 15. N is set so
							// the lwf.Y(0) calls in states 7, 11 and 12 run only for the first
							// reference of a value.
							case '&':
								lve = 15;
								W = lvz;
								N = true;
								lwf.Y(0);
								break;
							default:
								lwc = lvz - 1;
								lve = 7;
								break;
						}
						continue;

					case 7:
						// Unquoted values end at '&', '>' or a character with bit 1 set.
						while (ch != '&' && (A[ch] & 1) == 0 && ch != '>')
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						if (ch == '&')
						{
							if (!N)
							{
								N = true;
								lwf.Y(0);
							}
							lwd = lvz - 1;
							lve = 15;
							W = lvz;
							continue;
						}
						{
							bool isClose = ch == '>';
							lwd = lvz - 1;
							bool selfClosing = Q[lvz - 2] == '/';
							// For "<a b=c/>", lwd moves back to the '/' so the value ends before
							// it.
							if (isClose && selfClosing)
							{
								lwd = lvz - 2;
							}
							D = lvz;
							Wi();
							if (isClose)
							{
								lwa = lvz;
								if (selfClosing)
								{
									Wn();
								}
								else
								{
									Xy(false);
								}
								lve = 8;
							}
							else
							{
								lve = 3;
							}
						}
						continue;

					case 11:
						// '&' starts a reference here only when lwi is false. The value ends at
						// the matching quote, which lwd marks.
						while (ch != '\'' && (ch != '&' || lwi))
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						if (ch == '&')
						{
							if (!N)
							{
								N = true;
								lwf.Y(0);
							}
							lwd = lvz - 1;
							W = lvz;
							lve = 16;
						}
						else
						{
							lwd = lvz - 1;
							Wi();
							lve = 3;
						}
						continue;

					case 12:
						while (ch != '"' && (ch != '&' || lwi))
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						if (ch == '&')
						{
							if (!N)
							{
								N = true;
								lwf.Y(0);
							}
							lwd = lvz - 1;
							W = lvz;
							lve = 17;
						}
						else
						{
							lwd = lvz - 1;
							Wi();
							lve = 3;
						}
						continue;

					case 13:
						// A character without bit 2 after "</" means this was not an end tag. lvz
						// and lwa step back so the text is rescanned in state 0.
						if (Q[lvz - 2] == '/' && (A[ch] & 2) == 0)
						{
							lwa--;
							lve = 0;
							lvz--;
							continue;
						}
						while ((A[ch] & 4) != 0)
						{
							if (lvz == end) return;
							ch = Q[lvz++];
						}
						lve = 29;
						lwd = lvz - 1;
						reuseChar = true;
						continue;

					case 29:
						// Characters with bit 1 after the end-tag name are skipped. The first
						// other character triggers Xs(false).
						if ((A[ch] & 1) == 0)
						{
							D = lvz;
							Xs(false);
							// State 18 consumes anything left before '>', and throws when lvg is
							// set.
							lve = ch != '>' ? 18 : 8;
						}
						continue;

					case 18:
						if (lvg)
						{
							throw new dxQ(204, "Invalid XML markup.");
						}
						if (ch == '>')
						{
							lve = 0;
						}
						continue;

					// Any other lve value reads characters until end without acting on them.
					default:
						continue;
				}
			}
		}

		/// <summary>
		/// Copy-on-write for A. While A is the same array object as lvd, it is replaced by a copy
		/// of lvd, so later writes to A do not change lvd. Once copied, calls do nothing.
		/// </summary>
		private void fR()
		{
			if (A == lvd)
			{
				A = new byte[lvd.Length];
				Array.Copy(lvd, 0, A, 0, lvd.Length);
			}
		}

		//
		// Public API
		//
		public virtual void EU(string text) { if (lwg != null) lwg.BM(text); }
		/// <summary>
		/// Each awaitable form copies lwg into a local first, so the handler that was null-checked
		/// is the one awaited, even if lwg changes.
		/// </summary>
		public virtual async Task Ej(string text) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.Df(text); }
		public virtual void MC(string first, string second) { if (lwg != null) lwg.jC(first, second); }
		public virtual async Task MT(string first, string second) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.Em(first, second); }
		public virtual void pL(string text) { if (lwg != null) lwg.BN(text); }
		public virtual async Task pZ(string text) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.FX(text); }
		public virtual void vh(string text) { if (lwg != null) lwg.By(text); }
		public virtual async Task vm(string text) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.D0(text); }
		/// <summary>
		/// The value is passed in a one-element array. Whatever values[0] holds after jT returns is
		/// handed back to buffer through Y(0) and CL.
		/// </summary>
		public virtual void MQ(string name, dSr buffer) { if (lwg != null) { string[] values = {buffer.Y()}; lwg.jT(name, values); buffer.Y(0); buffer.CL(values[0]); } }
		public virtual async Task MD(string name, dSr buffer) { var evtHandler = lwg; if (evtHandler != null) { string[] values = {buffer.Y()}; await evtHandler.Ek(name, values); buffer.Y(0); buffer.CL(values[0]); } }
		public virtual void jj(string first, string second, string third, bool flag) { if (lwg != null) lwg.a(first, second, third, flag); }
		public virtual async Task jM(string first, string second, string third, bool flag) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.g(first, second, third, flag); }
		public virtual void jN(string first, string second, string third, bool flag) { if (lwg != null) lwg.f(first, second, third, flag); }
		public virtual async Task jy(string first, string second, string third, bool flag) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.gR(first, second, third, flag); }
		public virtual void m(string first, string second) { if (lwg != null) { } }
		public virtual void vI(string text) { if (lwg != null) lwg.BB(text); }
		public virtual async Task vW(string text) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.Dn(text); }
		public virtual void vR(string text) { if (lwg != null) lwg.Bp(text); }
		public virtual async Task vT(string text) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.Dp(text); }
		public virtual void MW(string first, string second) { if (lwg != null) lwg.jW(first, second); }
		public virtual async Task MS(string first, string second) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.F1(first, second); }
		public virtual void vg(string text) { if (lwg != null) lwg.BE(text); }
		public virtual async Task va(string text) { var evtHandler = lwg; if (evtHandler != null) await evtHandler.DP(text); }

		public override void FireError(int code, string description) { if (lwg != null) lwg.FireError(code, description); }

		/// <summary>
		/// Checks settings by name in a fixed order. When setting.Dj() is true, the matched branch
		/// returns the current value as text. Otherwise it stores the value from DB, DN or Dp and
		/// returns "". Names that match no branch go to base.H.
		/// </summary>
		private async Task<string> H(dxV setting)
		{
			if (setting.u("IgnoreBadAttributePrefixes"))
			{
				if (setting.Dj()) return z().ToString() ?? "";
				z(setting.DB());
				return "";
			}
			else if (setting.u("IgnoreBadElementPrefixes"))
			{
				if (setting.Dj()) return LR().ToString() ?? "";
				fb(setting.DB());
				return "";
			}
			else if (setting.u("CacheContent"))
			{
				if (setting.Dj()) return Lj().ToString() ?? "";
				fs(setting.DB());
				return "";
			}
			else if (setting.u("DisableEvalEntityEvent"))
			{
				if (setting.Dj()) return c().ToString() ?? "";
				J(setting.DB());
				return "";
			}
			else if (setting.u("HTMLComments"))
			{
				if (setting.Dj()) return lvl.ToString() ?? "";
				lvl = setting.DB();
				return "";
			}
			else if (setting.u("ResolveXPathOnSet"))
			{
				if (setting.Dj()) return I.ToString() ?? "";
				I = setting.DB();
				return "";
			}
			else if (setting.u("CustomNamespace"))
			{
				if (setting.Dj()) return "";
				s(setting.DN());
				return "";
			}
			else if (setting.u("PreserveWhitespace"))
			{
				if (setting.Dj()) return lvx.ToString() ?? "";
				lvx = setting.DB();
				return "";
			}
			else if (setting.u("ErrorOnEmptyAttr"))
			{
				if (setting.Dj()) return lvy.ToString() ?? "";
				lvy = setting.DB();
				return "";
			}
			else if (setting.u("HasXPath") && !setting.Dj())
			{
				return Xm(setting.DN()).ToString() ?? "";
			}
			else if (setting.u("CheckPendingException"))
			{
				if (setting.Dj()) return E.ToString() ?? "";
				E = setting.DB();
				return "";
			}
			else if (setting.u("AllowLeadingDigit"))
			{
				if (setting.Dj()) return Lq().ToString() ?? "";
				Xb(setting.DB());
				return "";
			}
			else if (setting.u("XContents") && setting.Dj())
			{
				return WL();
			}
			else if (setting.u("RawText") && setting.Dj())
			{
				return Lf();
			}
			else if (setting.u("StringProcessingOptions"))
			{
				if (setting.Dj()) return q().ToString() ?? "";
				k(setting.Dp());
				return "";
			}
			else if (setting.u("CurrentElementOffset") && setting.Dj())
			{
				// Returns T alone when lvh is set. Otherwise it returns U plus T, where T is the
				// index of the last '<' recorded in state 2.
				return lvh ? T.ToString() : (U + T).ToString();
			}
			else if (setting.u("ValidateLessThanSign"))
			{
				if (setting.Dj()) return lvi.ToString() ?? "";
				lvi = setting.DB();
				return "";
			}
			else if (setting.u("AllowReservedCharacters"))
			{
				if (setting.Dj()) return lvj ? "True" : "False";
				lvj = setting.DB();
				return "";
			}
			else if (setting.u("TreatEntityAsText"))
			{
				if (setting.Dj()) return i().ToString() ?? "";
				R(setting.DB());
				return "";
			}
			return await base.H(setting);
		}
	}
}

/*
 * Runs an NNTP client session as numbered actions: RunAction marks one action busy in D, connects
 * and logs on when needed, sends a command and then reads the reply. SendCommand consumes status
 * lines, and ReceiveResponse sets the receive mode jsg and pumps XV until f drops jsg back to 0.
 * The data callback f parses article headers, body lines, LIST, XOVER and XPAT lines into the jte,
 * jtf and R collections and fires events on jtd. Calls must not overlap, because D, jsg, jsf and
 * jtb are shared by every action and by f.
 */
using System;

using nsoftware.IPWorks;
using ipw240p;

namespace ipw240p
{
	internal sealed partial class Ze : kJ
	{
		// Initializes the class.
		public override async System.Threading.Tasks.Task JT()
		{
			ResetState();
		}

		// Resets the class to its initial state.
		private void ResetState()
		{
			// jsf counts body bytes reported to transfer events; ReceiveResponse also zeroes it
			// before each response.
			jsf = 0;

			// D holds the action in progress; while it is nonzero RunAction rejects new actions
			// with error 187.
			D = 0;
			jsg = 0;
			jsh = 0;
			// b is the line width passed to the bmr header builders when posting; Q clamps
			// negative values to 0.
			b = 80;
			jsi = 0;
			o = 0;
			jsj = 0;
			jsk = 0;
			jsl = "";
			jsm = "";
			jsn = "";
			jso = "";
			jsp = "";
			jsq = "";
			N = "";
			X = "";
			jsr = null;
			jss = null;
			u = "";
			e = "";
			jst = "";
			jsu = "";
			jsv = "";
			// jsw is sent verbatim after NEWGROUPS by action 4, so it must already be in the form
			// the server expects.
			jsw = "000101 000000";
			// jsx is sent verbatim as the XOVER argument by action 5.
			jsx = "-";
			jsy = "";
			d = "";
			jsz = "";
			jta = new huT();
			jtb = false;
			jtc = "";
			a = "";
			jte = new hyB();
			R = new hyB();
			jtf = new hyB();
			// For y, jtg and jth, -1 means no limit and 0 stores nothing; the matching events
			// still fire either way.
			y = -1;
			jtg = -1;
			jth = -1;
			base.o = 119;
			iy(hZ.J);

			ClearArticle();
		}

		public override void Xh(object sender)
		{
			// jtd is only replaced when sender is an hGn; every event firer below checks jtd for
			// null first.
			if (sender is hGn) jtd = (hGn)sender;
			base.Xh(sender);
		}

		// Override the default implementation to access the custom params
		protected internal override async System.Threading.Tasks.Task<string> q(hus config)
		{
			// For each recognized key, config.y() true means a read that returns the current value
			// as text; otherwise config.t() is stored. Unrecognized keys go to the base class.
			if (config.l("MaxHeaderLength"))
			{
				if (config.y()) return Ah().ToString();
				else
					Q(config.t());
			}
			else if (config.l("ArticleInfoLimit"))
			{
				if (config.y()) return jtg.ToString();
				else
					jtg = config.t();
			}
			else if (config.l("GroupInfoLimit"))
			{
				if (config.y()) return jth.ToString();
				else
					jth = config.t();
			}
			else if (config.l("HeaderLimit"))
			{
				if (config.y()) return y.ToString();
				else
					y = config.t();
			}
			else return await base.q(config);

			// A successful set returns an empty string.
			return "";
		}

		// Connects and logs on to the news server.
		public override async System.Threading.Tasks.Task Jf()
		{
			await s(1);
		}

		// Disconnects from the news server.
		public override async System.Threading.Tasks.Task Jh()
		{
			await s(2);
		}

		// Retrieves the current article.
		public async System.Threading.Tasks.Task A()
		{
			await s(6);
		}

		// Retrieves the body of the current article.
		public async System.Threading.Tasks.Task I()
		{
			await s(8);
		}

		// Retrieves the headers of the current article.
		public async System.Threading.Tasks.Task M()
		{
			await s(7);
		}

		// Retrieves the overview of the current group.
		public async System.Threading.Tasks.Task Q()
		{
			await s(5);
		}

		// Searches the headers of the current group for a pattern.
		public async System.Threading.Tasks.Task v()
		{
			await s(11);
		}

		// Lists the newsgroups on the server.
		public async System.Threading.Tasks.Task x()
		{
			await s(3);
		}

		// Lists the newsgroups created since the given date.
		public async System.Threading.Tasks.Task c()
		{
			await s(4);
		}

		public async System.Threading.Tasks.Task<string> M(string value)
		{
			return sq.M(value);
		}

		// Posts the current article.
		public async System.Threading.Tasks.Task U()
		{
			await s(9);
		}

		// Clears the article properties.
		public async System.Threading.Tasks.Task p()
		{
			await s(10);
		}

		public async System.Threading.Tasks.Task p(hap hS)
		{
			l(hS);
			if (iew != null) ieu = "";
		}

		// Sends a raw command to the server.
		public async System.Threading.Tasks.Task l(string value)
		{
			// A null command becomes empty, and action 12 then sends nothing because it checks
			// X.Length.
			X = (value != null) ? value : "";
			await RunAction(12);
		}

		// Sends a command and reads the reply lines.
		private async System.Threading.Tasks.Task SendCommand(string command)
		{
			if (command != null)
			{
				// The log shows the password masked, while the real command still goes to base.l.
				// A null command, which ConnectAndLogon passes right after connecting, logs
				// nothing.
				Th(0, command.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ********" : command);
			}

			await base.l(command, "\r\n");
			bool protocolError = false;
			while (true)
			{
				Th(1, H);
				int replyLength = H.Length;
				// A reply line with '-' as its fourth character is a continuation and is skipped.
				// Otherwise the first digit decides: '1' keeps reading, '2' or '3' returns, and
				// anything else, or an empty line, raises error 181. For example, "211 ..."
				// returns and "480 ..." throws with the reply text.
				if (!((replyLength > 3) && (H[3] == '-')))
				{
					if (replyLength > 0)
					{
						switch (H[0])
						{
							case '1':
								break;
							case '2':
							case '3':
								return;
							default:
								protocolError = true;
								break;
						}
					}
					else protocolError = true;
				}

				if (protocolError) throw new hua(181, "NNTP protocol error. " + H + ".");

				// The loop continues only after informational or continuation lines.
				await Lo();
			}
		}

		// Receives the data that follows a command until the response is complete.
		private async System.Threading.Tasks.Task ReceiveResponse(int mode)
		{
			// The mode selects which list is emptied: 1 headers, 4 groups, 5 overview entries.
			// Modes 2 and 6 fill no list.
			switch (mode)
			{
				case 1:
					jte.Clear();
					break;
				case 4:
					jtf.Clear();
					break;
				case 5:
					R.Clear();
					break;
			}

			// f resets jsg to 0 on the terminating line. A connection that closes before then ends
			// with error 32000.
			jsg = mode;
			jsf = 0;
			jta.l();

			await Xq(true);

			while (jsg != 0)
			{
				if (!JS()) throw new hua(32000, "Connection closed.");
				await XV();
			}

			await Xq(false);
		}

		// Clears the article properties.
		private void ClearArticle()
		{
			// The current group jst and the article selector jsu are kept, as are the jte, jtf and
			// R lists.
			jsv = "";
			jsz = "";
			d = "";
			jsy = "";
			X = "";
			J = "";
			N = "";
			jsq = "";
			jsp = "";
			jso = "";
			jsn = "";
			a = "";
			jtc = "";
			jsm = "";
			jsl = "";
			jsr = null;
			jss = null;
			jsk = 0;
		}

		// Connects to the server and sends the logon information.
		private async System.Threading.Tasks.Task ConnectAndLogon()
		{
			// Does nothing if a connection already exists.
			if (JS()) return;

			Th(2, "Connecting to news server.");
			await LR();

			try
			{
				await SendCommand(null);
				// Credentials are sent only when nonempty, user before password, and each reply is
				// checked by SendCommand.
				if (u.Length > 0) await SendCommand("AUTHINFO USER " + u);
				if (e.Length > 0) await SendCommand("AUTHINFO PASS " + e);
			}
			catch (hua ex)
			{
				// Errors from the cleanup disconnect are swallowed so the logon error is what
				// reaches the caller.
				try
				{
					await Disconnect();
				}
				catch (hua) { }
				throw ex;
			}
		}

		// Sends QUIT if connected, then disconnects from the server.
		private async System.Threading.Tasks.Task Disconnect()
		{
			if (!JS()) return;

			try
			{
				Th(2, "Forcing disconnection from NNTP server.");
				// Even if QUIT fails, the finally block still closes the socket through Xd(false).
				await SendCommand("QUIT");
			}
			finally
			{
				await Xd(false);
			}
		}

		// Posts the current article to the server.
		private async System.Threading.Tasks.Task PostArticle()
		{
			// Checks run in order: From, then Subject, then a target group.
			if (jsl.Length == 0) throw new hua(184, "Please specify a sender (From).");
			if (jsn.Length == 0) throw new hua(185, "Please specify a subject (Subject).");
			if (jso.Length == 0 && jst.Length == 0) throw new hua(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");

			// The Newsgroups value jso takes precedence over the selected group jst.
			string newsgroups = (jso.Length > 0) ? jso : jst;

			await SendCommand("POST");

			hyZ headers = new hyZ();
			headers.So(bmr.g("From: ", jsl, b) + "\r\n");
			headers.So(bmr.g("Subject: ", jsn, b) + "\r\n");
			headers.So(bmr.c("Newsgroups: " + newsgroups, b) + "\r\n");
			// Content-Type is added only when bmr.U() is nonempty and N has no "content-type:" at
			// the start of a line, checked at its first occurrence. With N = "X-A:
			// 1\r\nContent-Type: x" the match at 8 follows "\r\n" at 6, so none is added. With N =
			// "X-Content-Type: x" the match at 2 has no preceding "\r\n", so one is added.
			if (bmr.U().Length > 0)
			{
				int contentTypeIndex = N.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
				if (contentTypeIndex == -1 || (contentTypeIndex > 0 && N.LastIndexOf("\r\n", contentTypeIndex, StringComparison.Ordinal) + 2 != contentTypeIndex)) headers.So(bmr.c("Content-Type: text/plain; charset=" + bmr.U(), b) + "\r\n");
			}
			if (jsm.Length > 0) headers.So(bmr.g("Reply-To: ", jsm, b) + "\r\n");
			if (jsp.Length > 0) headers.So(bmr.c("References: " + jsp, b) + "\r\n");
			if (jsq.Length > 0) headers.So(bmr.g("Organization: ", jsq, b) + "\r\n");
			if (N.Length > 0) headers.So(N);
			// The empty line ends the header block.
			headers.So("\r\n");

			await base.M(headers.y());

			// totalLength adds jss.k() when jss is set; it is stored in iez[0].s before JN(0) and
			// Jz(0) bracket the outgoing transfer.
			long bodyLength = s();
			long totalLength = bodyLength;
			if (jss != null) totalLength += jss.k();
			if (totalLength != 0)
			{
				iez[0].s = totalLength;
				iey = 0;
				JN(0);

				if (jss != null) await q(huy.YL(jss).y(), 2);
				if (bodyLength != 0) await base.p(J, 2, 1, false);

				Jz(0);
			}

			await A(hZ.J);
			// The lone "." terminates the posted article, and SendCommand checks the server's
			// final reply.
			await SendCommand(".");
		}

		// Sends XPAT command to server.
		private async System.Threading.Tasks.Task SendPatternSearch()
		{
			string arguments;
			// Parts are joined with single spaces even when empty, so empty fields leave extra
			// spaces in the command.
			arguments = jsy + " " + jsz + " " + d;

			await SendCommand("XPAT " + arguments);
		}

		// Selects the current group.
		private async System.Threading.Tasks.Task SelectGroup()
		{
			try
			{
				await SendCommand("GROUP " + jst);

				// Tokens are code, count, first, last. For example, "211 1234 3000 4233 g" gives
				// jsj=1234, jsi=3000, o=4233.
				hqw tokens = new hqw(H, " ");
				tokens.c();   // reply code
				jsj = long.Parse(tokens.c());   // number of articles
				jsi = long.Parse(tokens.c());   // first
				o = long.Parse(tokens.c());     // last
			}
			catch (FormatException)
			{
				// Any failure clears jst so no group stays marked as current.
				jst = "";
				throw new hua(181, "NNTP protocol error.");
			}
			catch (hua ex)
			{
				jst = "";
				throw ex;
			}
		}

		// Prepares the article properties for a new retrieval.
		private void PrepareArticle()
		{
			ClearArticle();
			// When cho is nonzero, jsr collects raw header text and jss collects the body;
			// otherwise both stay null and f skips storing them.
			if (cho != 0)
			{
				jsr = new hyZ();
				jss = new huT();
			}
		}

		private void ParseGroupLine(string line)
		{
			// The high mark precedes the low mark. For example, "g 4233 3000 y" reports first 3000
			// and last 4233. Unparseable numbers leave both at 0, but the group is still reported.
			hqw tokens = new hqw(line, " ");
			string group = tokens.c();  // group
			string highText = tokens.c();  // high water
			string lowText = tokens.c();  // low water
			bool canPost = huu.qm(tokens.c(), "Y");  // status

			long firstArticle = 0;
			long lastArticle = 0;
			try
			{
				firstArticle = long.Parse(lowText);
				lastArticle = long.Parse(highText);
			}
			catch (FormatException) { }

			p(group, firstArticle, lastArticle, canPost);
		}

		private void ParseOverviewLine(string line)
		{
			// Fields are tab separated. One try covers all three numbers, so a bad article number
			// also leaves size and lines at 0. Remaining fields go through tokens.p() as the final
			// argument.
			hqw tokens = new hqw(line, "\t");

			long articleNumber = 0;
			long articleSize = 0;
			long articleLines = 0;

			string numberText = tokens.c();
			string subject = bmr.Yu(tokens.c());
			string from = bmr.Yu(tokens.c());
			string date = tokens.c();
			string messageId = tokens.c();
			string references = tokens.c();
			string sizeText = tokens.c();
			string linesText = tokens.c();

			try
			{
				articleNumber = long.Parse(numberText);
				articleSize = long.Parse(sizeText);
				articleLines = long.Parse(linesText);
			}
			catch (FormatException) { }

			c(articleNumber, subject, from, date, messageId, references, articleSize, articleLines, tokens.p());
		}

		private void ParsePatternLine(string line)
		{
			try
			{
				// The first token must be the article number. Any exception is wrapped in hua,
				// which f reports through V.
				hyn tokens = new hyn(line);

				long articleNumber = long.Parse(tokens.y());

				A(articleNumber, tokens.y());
			}
			catch (Exception ex) { throw new hua(ex); }
		}

		// Resets any pending Socket connection (Timeout expired).
		internal override void Xi()
		{
			// RunAction calls Xi before every action, so bmr.H() also runs each time.
			base.Xi();
			bmr.H();
		}

		public async System.Threading.Tasks.Task s(int action)
		{
			await RunAction(action);
		}

		// Performs the given action.
		private async System.Threading.Tasks.Task RunAction(int action)
		{
			// Action 0 runs TJ and skips the busy check.
			if (action == 0)
			{
				await TJ();
				return;
			}

			if (D != 0) throw new hua(187, "Busy performing current action.");

			Xi();

			D = action;
			// Every action except connect (1), disconnect (2) and clear (10) connects first. A
			// failed connect releases D before rethrowing.
			if (!JS() && (action != 1) && (action != 2) && (action != 10))
			{
				try
				{
					await ConnectAndLogon();
				}
				catch
				{
					D = 0;
					throw;
				}
			}

			try
			{
				try
				{
					switch (action)
					{
						case 1:
							await ConnectAndLogon();
							break;
						case 2:
							await Disconnect();
							break;
						case 3:
							await SendCommand("LIST");
							await ReceiveResponse(4);
							break;
						case 4:
							await SendCommand("NEWGROUPS " + jsw);
							await ReceiveResponse(4);
							break;
						case 5:
							{
								// When bmr.O() returns 1, bmr.SR is given "ISO-2022-JP" before the
								// text is read.
								if (bmr.O() == 1) bmr.SR("ISO-2022-JP");
								await SendCommand("XOVER " + jsx);
								await ReceiveResponse(5);
								break;
							}
						case 6:
							{
								PrepareArticle();
								await SendCommand("ARTICLE " + jsu);
								await ReceiveResponse(1);
								break;
							}
						case 7:
							{
								PrepareArticle();
								await SendCommand("HEAD " + jsu);
								await ReceiveResponse(1);
								break;
							}
						case 8:
							{
								PrepareArticle();
								if (bmr.O() == 1) bmr.SR("ISO-2022-JP");
								await SendCommand("BODY " + jsu);
								// jtb starts true so the first body line is checked for a leading
								// dot.
								jtb = true;
								await ReceiveResponse(2);
								break;
							}
						case 9:
							await PostArticle();
							break;
						case 10:
							ClearArticle();
							break;
						case 11:
							{
								await SendPatternSearch();
								await ReceiveResponse(6);
								break;
							}
						case 12:
							{
								if (X.Length > 0) await SendCommand(X);
								break;
							}
						case 13:
							{
								await SelectGroup();
								break;
							}
						default:
							break;
					}
				}
				catch (hua ex)
				{
					// hua errors are handed to Y instead of propagating; other exception types
					// still propagate.
					Y(ex);
				}
			}
			finally
			{
				try
				{
					if (bms != null)
					{
						// When bms.c() reports 201 the socket is closed. The inner finally always
						// clears D, so a later action is not blocked.
						if (bms.c() == 201) await Xd(false);
						Tf();
					}
				}
				finally
				{
					D = 0;
				}
			}
		}

		// Selects the current group.
		public async System.Threading.Tasks.Task g(string value)
		{
			await t(value);
		}

		// Sets the current group and selects it on the server.
		public async System.Threading.Tasks.Task t(string value)
		{
			jst = (value != null) ? value : "";
			// An empty value clears the current group without contacting the server.
			if (jst.Length > 0) await RunAction(13);
		}

		public int Ah()
		{
			return b;
		}

		public void Q(int value)
		{
			b = value > 0 ? value : 0;
		}

		// Sends a raw command to the server.
		public async System.Threading.Tasks.Task pM(string value)
		{
			X = (value != null) ? value : "";
			await RunAction(12);
		}

		#region Event Firers

		public override void K(string name, int code, string text, string detail)
		{
			// Only name, code and text reach jtd; detail is not forwarded.
			if (jtd != null) jtd.M(name, code, text);
		}

		public override async System.Threading.Tasks.Task V(int code, string description)
		{
			// A nonzero code is reported as error 182 through V.
			if (code == 0)
			{
				Th(2, "Connected.");
			}
			else V(new hua(182, "Error communicating with server."));
		}

		public override async System.Threading.Tasks.Task i(int code, string description)
		{
			if (code == 0)
			{
				Th(2, "Disconnected.");
			}
			else V(new hua(182, "Error communicating with server."));
		}

		// Called when data is received from the server.
		public override async System.Threading.Tasks.Task f(byte[] data, bool lineEnd)
		{
			// jsg selects the parser: 0 not in a response, 1 headers, 2 first body line, 3 body,
			// and 4 to 6 list lines.
			switch (jsg)
			{
				case 0:
					await base.f(data, lineEnd);
					break;

				case 1:
					if (lineEnd)
					{
						// The blank line ends the headers. If ieu is set, j(0L) runs and any error
						// goes to Y and V. Parsing then switches to body mode at a line start.
						if (data.Length == 0)
						{
							if (ieu.Length != 0)
							{
								try
								{
									j(0L);
								}
								catch (hua ex)
								{
									Y(ex);
									V(ex);
								}
							}
							jtb = true;
							jsg = 2;
						}
						else if ((data.Length == 1) && (data[0] == '.'))
						{
							jsg = 0;
						}
						else
						{
							var header = huu.AB(data);
							string fieldName = hJT.H(header);
							string fieldValue = hJT.p(header);

							l(fieldName, fieldValue);

							// An empty field name marks a folded continuation line; jsv keeps the
							// last field name so the continuation joins the same property.
							if (fieldName.Length > 0) jsv = fieldName;

							if (jsr != null)
							{
								if (fieldName.Length > 0) jsr.So(fieldName).So(":");
								jsr.So(" ").So(fieldValue).So("\r\n");
							}

							if (huu.qm(jsv, "Content-Type"))
							{
								bmr.YC(fieldValue);
								if (jss != null) jss.l(bmr.B());
							}
							else if (huu.qm(jsv, "Subject") || huu.qm(jsv, "From") || huu.qm(jsv, "Reply-To"))
							{
								fieldValue = bmr.Yu(fieldValue);
							}

							// Values are appended, so folded lines extend the earlier text rather
							// than replacing it.
							if (huu.qm(jsv, "from")) jsl += fieldValue;
							else if (huu.qm(jsv, "reply-to")) jsm += fieldValue;
							else if (huu.qm(jsv, "newsgroups")) jso += fieldValue;
							else if (huu.qm(jsv, "references")) jsp += fieldValue;
							else if (huu.qm(jsv, "organization")) jsq += fieldValue;
							else if (huu.qm(jsv, "subject")) jsn += fieldValue;
							else if (huu.qm(jsv, "message-id")) a += fieldValue;
							else if (huu.qm(jsv, "date")) jtc += fieldValue;
						}
					}
					break;

				case 2:
					// The first body line fires JN(1) once and resets the line count. An empty
					// first line is not delivered.
					JN(1);
					jsg = 3;
					jsk = 0;
					if (data.Length == 0) break;

					goto case 3;

				case 3:
					// At a line start, a lone "." ends the body. Any other leading dot is removed,
					// so "..x" becomes ".x". jtb = lineEnd keeps partial chunks from being treated
					// as line starts.
					if ((jtb) && (data.Length != 0) && (data[0] == '.'))
					{
						if (data.Length == 1)
						{
							base.U();

							Jz(1);
							jsg = 0;
							break;
						}

						data = huu.c(data, 1, data.Length - 1);
					}

					jtb = lineEnd;
					try
					{
						await g(data, lineEnd ? hZ.J : hZ.bme);
					}
					catch (hua ex)
					{
						Y(ex);
						V(ex);
					}

					if (lineEnd) jsk++;

					if ((jss != null) && ((jsh == 0) || (jsk <= jsh)))
					{
						jss.x(data);
						if (lineEnd) jss.k(hZ.J);
					}

					// Each finished line adds 2 bytes for its stripped CRLF. For example, "abc"
					// with lineEnd adds 5.
					jsf += data.Length + (lineEnd ? 2 : 0);
					c(1, jsf, data, lineEnd);

					break;

				default:
					// jta joins partial chunks. An empty or "." line ends the list, and parse
					// errors are reported without ending it.
					jta.x(data);
					if ((jta.k() == 0) || ((jta.k() == 1) && (jta.x()[0] == '.')))
					{
						jsg = 0;
					}
					else if (lineEnd)
					{
						try
						{
							switch (jsg)
							{
								case 4:     // LIST
									ParseGroupLine(jta.M());
									break;
								case 5:     // XOVER
									ParseOverviewLine(jta.M());
									break;
								case 6:     // XPAT
									ParsePatternLine(jta.M());
									break;
							}
						}
						catch (hua ex)
						{
							V(ex);
						}

						// The buffer is emptied after every complete line.
						jta.l();
					}
					break;
			}
		}

		public override void JN(int direction)
		{
			if (jtd != null) jtd.h(direction);
		}

		public override void Jz(int direction)
		{
			if (jtd != null) jtd.I(direction);
		}

		public void c(int direction, int bytesTransferred, byte[] text, bool lineEnd)
		{
			if (jtd != null) jtd.M(direction, bytesTransferred, iez[direction].p(bytesTransferred), text, lineEnd);
		}

		public override void V(int direction, long bytesTransferred, byte[] text)
		{
			if (jtd != null) jtd.M(direction, bytesTransferred, iez[direction].p(bytesTransferred), text, false);
		}

		public override void T(int code, string description)
		{
			if (jtd != null) jtd.K(code, description);
		}

		public void l(string field, string value)
		{
			// An empty field name appends to the last stored header while within the limit;
			// otherwise a new entry is added only while the count is below y. The event fires
			// regardless.
			if ((field.Length == 0) && (y != 0) && ((y == -1) || (jte.Count <= y)))
			{
				((aq)hyw.H(jte)).v(value);
			}
			else if ((y == -1) || (jte.Count < y))
			{
				jte.Add(new aq(field, value));
			}

			if (jtd != null) jtd.H(field, value);
		}

		public void p(string group, long firstArticle, long lastArticle, bool canPost)
		{
			// A group is stored only while under jth, with -1 meaning unlimited. The event always
			// fires.
			if ((jth == -1) || (jtf.Count < jth))
			{
				ad groupInfo = new ad(group, firstArticle, lastArticle, canPost);
				jtf.Add(groupInfo);
			}

			if (jtd != null) jtd.c(group, firstArticle, lastArticle, canPost);
		}

		public void c(long articleNumber, string subject, string from, string articleDate, string messageId, string references, long articleSize, long articleLines, string otherHeaders)
		{
			// Overview entries follow the same rule, with jtg as the limit.
			if ((jtg == -1) || (R.Count < jtg))
			{
				nw articleInfo = new nw(articleNumber, subject, from, articleDate, messageId, references, articleSize, articleLines, otherHeaders);
				R.Add(articleInfo);
			}

			if (jtd != null) jtd.M(articleNumber, subject, from, articleDate, messageId, references, articleSize, articleLines, otherHeaders);
		}

		public void A(long articleNumber, string header)
		{
			if (jtd != null) jtd.l(articleNumber, header);
		}

		public override void Th(int direction, string message)
		{
			if (jtd != null) jtd.s(direction, message);
		}

		#endregion
	}
}

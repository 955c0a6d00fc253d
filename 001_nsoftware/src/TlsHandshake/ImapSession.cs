/*
 * Runs the client side of an IMAP exchange: it sends tagged commands, reads reply lines into the
 * shared field _rGb, and reads message bodies. SendCommand writes a command line and can follow it
 * with a literal. It then loops over reply lines until it sees the tagged completion, passing
 * untagged lines to handlers chosen by the state in _3Qd. ProcessResponse handles the pending line
 * for two of those states and clears it. ReadBody takes a body either from a "{n}" literal read
 * line by line or from a quoted value, and splits off the header when asked to. The four Execute
 * methods all end in SendCommand with reading enabled.
 */
using System;
using System.Text;
using Buffers;

namespace TlsHandshake {
	internal partial class ImapSession:ImapClientBase {
		/// <summary>
		/// An exception from _HkG in the _Nad state is held until _rGb is cleared and _2AB or _y4c
		/// has run. It is then rethrown with its original stack trace, so the follow-up call still
		/// happens when handling fails.
		/// </summary>
		async System.Threading.Tasks.Task ProcessResponse(Byte[] data, Boolean flag) {
			await this._H8f(data, flag);
			if (this._3Qd == _Nad) {
				if (this._rGb != null) {
					Boolean[] handled = new Boolean[1];
					Exception pendingError = null;
					try {
						this._HkG(this._rGb, handled);
					} catch(Exception ex) {
						pendingError = ex;
					}
					this._rGb = null;
					// _HkG reports through the one-element array; if it set true, _2AB(false)
					// runs, otherwise _y4c(true).
					if (handled[0]) { await this._2AB(false); } else { await this._y4c(true); }
					if (pendingError != null) {
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingError).Throw();
					}
				}
			} else if (this._3Qd == _GRf) {
				if (this._rGb != null) {
					// With tag "A5", "A5 OK done" passes but "A5 NO denied" is reported through
					// _U2e; either way the tag and state are reset.
					if (this._rGb.StartsWith(this._Czb + " ", StringComparison.Ordinal)) {
						this._N2D(1, this._rGb);
						if (!this._rGb.StartsWith(this._Czb + " OK ", StringComparison.Ordinal)) {
							this._U2e(new HandshakeException(_ije, "IMAP protocol error. " + this._rGb + "."));
						}
						this._Czb = "";
						this._3Qd = 0;
					} else {
						Boolean[] handledLine = new Boolean[1];
						this._HkG(this._rGb, handledLine);
						await this._y4c(true);
					}
					this._rGb = null;
				}
			}
			// _EWA counts down by each chunk's length and stops at zero: 100 left and 40 bytes
			// gives 60, while 30 left and 40 bytes gives 0 and calls _y4c(false).
			if (this._EWA._R1g() > 0) {
				this._EWA._KEF(Math.Max(0, this._EWA._R1g() - data.Length));
				if (this._EWA._R1g() == 0) {
					await this._y4c(false);
				}
			}
		}

		/// <summary>
		/// Does nothing when _ogc() is true.
		/// </summary>
		async System.Threading.Tasks.Task ReadBody() {
			if (!this._ogc()) {
				Int32 literalLength = -1;
				Int32 bytesRead = 0;
				if (this._rGb.EndsWith("}", StringComparison.Ordinal)) {
					// The length is the number between the last "{" and the closing "}", so "* 1
					// FETCH (BODY[] {342}" gives 342.
					literalLength = Int32.Parse(ByteArrayUtil._6db(this._rGb, this._rGb.LastIndexOf("{", StringComparison.Ordinal) + 1, this._rGb.Length - 1));
				} else {
					// Counts parenthesis depth outside quoted strings and skips the character
					// after a backslash inside quotes, so an escaped quote does not end the
					// string.
					Int32 depth = 0;
					Boolean inQuotes = false;
					for (Int32 i = 0; i < this._rGb.Length; i++) {
						char c = (char)this._rGb[i];
						if (c == '"') {
							inQuotes = !inQuotes;
						} else if (inQuotes && c == '\\') {
							i++;
						} else if (c == '(') {
							depth++;
						} else if (c == ')') {
							depth--;
						}
					}
					ImapStream parser = new ImapStream(ByteArrayUtil._1Of(this._rGb));
					String value = this._EPf(parser._HMh());
					// With balanced parentheses, a value found right after a quote in the line
					// becomes the body. Otherwise, or when _w4h accepts the value, nothing is
					// read.
					if (depth == 0) {
						if (ByteArrayUtil._w4h(value)) {
							return;
						} else {
							Int32 position = this._rGb.LastIndexOf(value, StringComparison.Ordinal);
							if (position > 0 && this._rGb[position-1] == '"') {
								this._rGb = value;
							} else {
								return;
							}
						}
					}
				}
				this._PWE = new ByteBuffer();
				if (this._9yd() && !this._5cB) {
					try {
						if (this._ake.Length != 0) {
							this._B5h(0);
						}
					} catch(HandshakeException ex) {
						this._U2e(ex);
						this._OY(ex);
					}
				}
				this._f8e[1]._qcG = literalLength;
				this._KtA(1);
				Boolean collectHeader = this._21f && !this._5cB;
				if (literalLength < 0) {
					// The header is the text before the first blank line, and the body resumes
					// after the four separator characters.
					if (collectHeader && this._rGb.Contains("\r\n\r\n")) {
						Int32 headerEnd = this._rGb.IndexOf("\r\n\r\n", StringComparison.Ordinal);
						this._JGe(ByteArrayUtil._6db(this._rGb, 0, headerEnd));
						this._rGb = ByteArrayUtil._sre(this._rGb, headerEnd + 4);
					}
					this._FEg(this._rGb, bytesRead);
				} else {
					StringBuilder headerBuffer = collectHeader ? new StringBuilder() : null;
					// Each line counts as its length plus 2 for the line ending. A line that
					// overruns is cut to what remains: with a literal of 10 and 8 already read,
					// "abcd" becomes "ab".
					while (bytesRead < literalLength) {
						await this._vVA();
						if (bytesRead + this._rGb.Length > literalLength) {
							this._rGb = ByteArrayUtil._6db(this._rGb, 0, literalLength - bytesRead);
						}
						bytesRead += this._rGb.Length + 2;
						// Lines are buffered until a blank line appears; after the header is
						// handed to _JGe, only a non-empty remainder goes to _FEg.
						if (collectHeader) {
							headerBuffer.Append(this._rGb + "\r\n");
							Int32 headerEnd = headerBuffer.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);
							if (headerEnd < 0) {
								continue;
							}
							this._rGb = headerBuffer.ToString();
							this._JGe(ByteArrayUtil._6db(this._rGb, 0, headerEnd));
							this._rGb = ByteArrayUtil._sre(this._rGb, headerEnd + 4);
							collectHeader = false;
							if (this._rGb.Length <= 0) {
								continue;
							}
						}
						this._FEg(this._rGb, bytesRead);
					}
					headerBuffer = null;
				}
				this._l9g(1);
				if (this._3Qd == _EOe && this._Tyh.Length > 0) {
					this._H9 = this._Tyh;
				} else if (this._b5d && this._7ph.Length > 0) {
					this._H9 = this._7ph;
				} else {
					this._H9 = "";
				}
			}
		}

		/// <summary>
		/// The capability line is fetched only while _YdB is empty. A match needs spaces around the
		/// name, or a space before it at the end, so "IMAP4rev1" does not match "IMAP4".
		/// </summary>
		async System.Threading.Tasks.Task<Boolean> HasCapability(String capability) {
			if (this._YdB.Length == 0) {
				await this._cT(_CdA);
			}
			return this._YdB.Contains(" " + capability + " ") || this._YdB.EndsWith(" " + capability, StringComparison.Ordinal);
		}

		async System.Threading.Tasks.Task SendCommand(String command, String argument, String secret, String literal, Boolean readUntilTagged) {
			CommandBuilder builder = new CommandBuilder();
			CommandBuilder masked = new CommandBuilder();
			String tag = ByteArrayUtil._kHe(++this._ERc);
			builder._ITH(tag)._P1f(' ');
			builder._ITH(command);
			// An empty argument or secret is sent as a pair of quotes.
			if(argument != null) builder._ITH(" ")._ITH(argument.Length > 0 ? argument : "\"\"");
			if(secret != null) {
				builder._ITH(" ");
				// The log copy holds the line so far plus one '*' per secret character, or two for
				// an empty secret to match the quotes that are sent.
				if (command.Equals("LOGIN") && this._XQG()) {
					masked._ITH(builder._DUd());
					Int32 len = secret.Length > 0 ? secret.Length : 2;
					for (int i = 0; i < len; i++) {
						masked._P1f('*');
					}
				}
				builder._ITH(secret.Length > 0 ? secret : "\"\"");
			}
			if(literal != null) {
				// The literal size is the length of the encoded bytes from _Vee, not the character
				// count.
				Int32 literalSize = this._Vee._U8e(literal).Length;
				builder._ITH(" {")._RJg(literalSize)._ITH("}");
			}
			String text = builder._DUd();
			if (command.Equals("LOGIN") && this._XQG()) {
				this._N2D(0, masked._DUd());
			} else {
				this._N2D(0, text);
			}
			await this._QXG(text + "\r\n");
			if (readUntilTagged) {
				await this._vVA();
			}
			// The reply that was just read is logged, then the literal is sent and followed by
			// _Fgb(ByteArrays._yGE).
			if (literal != null) {
				this._N2D(1, this._rGb);
				this._N2D(0, literal);
				await this._QXG(literal);
				await this._Fgb(ByteArrays._yGE);
			}
			// Only "+" in state 2 or the tagged OK ends the loop; a tagged reply without OK
			// throws. Other lines are skipped and the next line is read.
			while (readUntilTagged) {
				this._N2D(1, this._rGb);
				if (this._rGb.StartsWith("*", StringComparison.Ordinal)) {
					if (this._nF == _lCg) {
						if (this._3Qd == 9) {
							this._wdc = this._rGb;
						} else {
							// "* SORT 2 5 9" becomes "2,5,9", while any other untagged line gives
							// "".
							this._Wzc(this._rGb.StartsWith("* SORT ", StringComparison.Ordinal) ? ByteArrayUtil._sre(this._rGb, 7).Replace(' ', ',') : "");
						}
					} else {
						switch (this._3Qd) {
							case 1:
							case 4:
							case 5:
							case 52:
								this._M4F();
								break;
							case 9:
								if (this._nF == _wXF) {
									this._vqb();
								} else {
									if (!this._e3C("FETCH")) {
										this._wdc = this._rGb;
									}
								}
								break;
							case 15:
							case 16:
								this._zzb();
								break;
							case 19:
							case 50:
								this._vqb();
								break;
							case 20:
								this._3Vf();
								break;
							case 21:
							case 22:
								await this._TOD();
								break;
							case 31:
								this._iAA();
								break;
							case 51:
								this._4Pg();
								break;
							case 54:
								this._YdB = this._rGb;
								break;
						}
					}
				} else if (this._rGb.StartsWith("+", StringComparison.Ordinal)) {
					if (this._3Qd == 2) {
						break;
					}
				} else if (this._rGb.StartsWith(tag, StringComparison.Ordinal)) {
					if (this._rGb.StartsWith(tag + " OK ", StringComparison.Ordinal)) {
						break;
					} else {
						throw new HandshakeException(_ije, "IMAP protocol error. " + this._rGb + ".");
					}
				}
				await this._vVA();
			}
		}

		async System.Threading.Tasks.Task ExecuteOneArg(String command) {
			await this.ExecuteFourArg(command, null, null, null);
		}

		async System.Threading.Tasks.Task ExecuteTwoArg(String command, String argument) {
			await this.ExecuteFourArg(command, argument, null, null);
		}

		async System.Threading.Tasks.Task ExecuteThreeArg(String command, String argument, String secret) {
			await this.ExecuteFourArg(command, argument, secret, null);
		}

		async System.Threading.Tasks.Task ExecuteFourArg(String command, String argument, String secret, String literal) {
			await this.SendCommand(command, argument, secret, literal, true);
		}
	}
}

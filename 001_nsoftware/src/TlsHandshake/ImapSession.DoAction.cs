/*
 * Runs one IMAP action chosen by the integer Retries. A zero only awaits _LwB. Otherwise the call
 * is refused while _3Qd holds another action's code. For other codes it records the code in _3Qd
 * and connects through _vXF(2) when needed. A switch then builds the command text and sends it
 * through helpers such as _eaH, _wcC, _0w and _QJF. The finally block clears _3Qd and runs cleanup
 * on every exit from the switch, including exceptions.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal partial class ImapSession : ImapClientBase {
		// 
		/// Performs the requested IMAP action.
		// 
		private async Task DoActionAsync(int Retries, string Text) {
			if (Retries == 0) {
				await _LwB();
				return;
			}
			// When _3Qd holds _2Hg, no error is raised, and any nonzero call falls into the next
			// branch, which sends DONE instead of running its own action.
			if (_3Qd != 0 && Retries != 0 && _3Qd != _2Hg) {
				throw new HandshakeException(_MHF, "Busy performing current action.");
			}
			if (_3Qd == _2Hg) {
				await _QXG("DONE\r\n");
				_N2D(0, "DONE");
				return;
			}
			_Ohg();
			// Actions 2 and 3 handle the connection state themselves, so only the other codes call
			// _vXF(2) first when _lcD() is false.
			if (!_lcD() && Retries != 2 && Retries != 3) {
				await _vXF(2);
			}
			// The code is stored just before the try, so the finally block clears it on every path
			// through the switch.
			_3Qd = Retries;
			_nF = 0;

			ImapStream stream;
			string fetchItems, command, criteria, message, appendFlags;
			string challenge, response;
			PlainResponse plain;
			XOAuth2Token oauth;
			string digest, spn, charset;
			DigestMd5Client listener;
			string reason;
			bool isRunning;
			try {
				string item = "";
				switch (Retries) {
					case 1:
						await _eaH("NOOP");
						break;
					case 52:
						// The _YeA value and _EZ are saved before _gRf(0) and _I3D run; the
						// finally restores them through _gRf and _uKF even when IDLE fails.
						var attempt = _YeA();
						_gRf(0);
						var worker = _EZ;
						_I3D();
						try {
							await _eaH("IDLE");
						} finally {
							_gRf(attempt);
							_uKF(worker);
						}
						break;
					case 2:
						// The connect steps run only while _lcD() is false; the authentication
						// switch below runs in both cases.
						if (!_lcD()) {
							_N2D(2, "Connecting to IMAP server.");
							_YdB = "";
							_SsC = false;
							await _R9e();
							isRunning = false;
							// A mode of 0 becomes 2 when _3db() equals _vmG. Modes 0 and 1 call
							// _2LE directly. Mode 2 calls _vVA and sends STARTTLS before _2LE, and
							// isRunning records this so the check below does not call _vVA a
							// second time.
							int tlsMode = _zgA();
							if (tlsMode == 0 && _3db() == _vmG) {
								tlsMode = 2;
							}
							switch (tlsMode) {
								case 0:
								case 1:
									await _2LE();
									break;
								case 2:
									await _vVA();
									isRunning = true;
									_N2D(1, _rGb);
									await _eaH("STARTTLS");
									await _2LE();
									break;
							}
							if (!isRunning) {
								await _vVA();
								_N2D(1, _rGb);
							}
						}
						// _pbf picks the login method. Each AUTHENTICATE branch reads the server's
						// continuation line from _rGb and answers it with _tJE.
						switch (_pbf) {
							case 0:
								await _0w("LOGIN", ImapStream._FAF(_BGE, true), ImapStream._FAF(_ZPH, false));
								break;
							case 1:
								await _eaH("AUTHENTICATE CRAM-MD5");
								// _sre receives the index just past the first space of _rGb.
								challenge = ByteArrayUtil._sre(_rGb, _rGb.IndexOf(" ", StringComparison.Ordinal) + 1);
								response = ByteArrayUtil._Gyc(_oZF(ByteArrayUtil._VQG(challenge), _BGE, _ZPH));
								await _tJE(response, true);
								break;
							case 2:
								await _eaH("AUTHENTICATE NTLM");
								await _tJE(_bKG("NTLM", _BGE, _ZPH, _oND(), ""), false);
								await _tJE(_bKG("NTLM", _BGE, _ZPH, _oND(), ByteArrayUtil._sre(_rGb, _rGb.IndexOf(" ", StringComparison.Ordinal))), true);
								break;
							case 3:
							case 4:
								await _eaH("AUTHENTICATE PLAIN");
								plain = new PlainResponse();
								plain._jvB(1);
								await _tJE(plain._6ZC(_BGE, _ZPH, _c9D), true);
								break;
							case 7:
								oauth = new XOAuth2Token();
								oauth._jvB(1);
								await _wcC("AUTHENTICATE XOAUTH2", oauth._6ZC(_BGE, _ZPH, _c9D));
								// A reply starting with "+ " counts as failure. Its text is
								// trimmed and passed through _hmb and _Gyc, then a CRLF is sent
								// with _tJE before the exception carries that text.
								if (_rGb.StartsWith("+ ", StringComparison.Ordinal)) {
									reason = ByteArrayUtil._sre(_rGb, 2);
									reason = reason.Trim();
									reason = ByteArrayUtil._Gyc(ByteArrayUtil._hmb(reason));
									await _tJE("\r\n", false);
									throw new HandshakeException(_ije, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + reason + ".");
								}
								break;
							case 5:
								listener = new DigestMd5Client();
								listener._jvB(1);
								// The DIGEST-MD5 client gets "imap/" plus _frd() before the
								// challenge is passed to _Med.
								listener._vdf("imap/" + _frd());
								await _eaH("AUTHENTICATE DIGEST-MD5");
								listener._Med(ByteArrayUtil._sre(_rGb, _rGb.IndexOf(" ", StringComparison.Ordinal) + 1));
								digest = listener._6ZC(_BGE, _ZPH, _c9D);
								// CRLF pairs are stripped from the digest, then an empty response
								// is sent with the true flag.
								await _tJE(digest.Replace("\r\n", ""), false);
								await _tJE("", true);
								break;
							case 6:
								await _eaH("AUTHENTICATE GSSAPI");
								spn = _41B();
								// A null or empty _41B() falls back to "IMAP4/" followed by
								// _oND().
								if (spn == null || spn.Length == 0) {
									spn = "IMAP4/" + _oND();
								}
								await _tJE(_bKG("Kerberos", _BGE, _ZPH, spn, ""), false);
								await _tJE(_hYB(ByteArrayUtil._sre(_rGb, _rGb.IndexOf(" ", StringComparison.Ordinal) + 1), _BGE), true);
								break;
						}
						listener = null;
						break;
					case 3:
						// With _lcD() false there is nothing to log out of, so neither LOGOUT nor
						// _dEA(false) runs.
						if (!_lcD()) {
							break;
						}
						await _eaH("LOGOUT");
						_N2D(2, "Forcing disconnection from IMAP server.");
						await _dEA(false);
						break;
					case 4:
						// _SsC is set only when SELECT returns without throwing. EXAMINE below
						// follows the same pattern, except that it leaves _cje untouched.
						_9SC = "";
						_fWd = _KM = 0;
						_cje = "";
						await _wcC("SELECT", _wng(_MiE));
						_SsC = true;
						break;
					case 5:
						_9SC = "";
						_fWd = _KM = 0;
						await _wcC("EXAMINE", _wng(_MiE));
						_SsC = true;
						break;
					case 6:
						await _wcC("CREATE", _wng(_MiE));
						break;
					case 7:
						await _wcC("DELETE", _wng(_MiE));
						break;
					case 8:
						await _0w("RENAME", _wng(_MiE), _wng(_oGd));
						break;
					case 9:
						_hGF();
						_wdc = "";
						_KCG.Clear();
						command = "";
						criteria = _RSC;
						// Example: _luA "DATE", empty criteria and an empty _ej() give the command
						// "SORT (DATE) UTF-8" with criteria "ALL". With no sort keys, the criteria
						// go through _ypc and SEARCH is used.
						if (_luA.Length > 0) {
							charset = _ej();
							if (charset.Length == 0) {
								charset = "UTF-8";
							}
							command = "SORT (" + _luA + ") " + charset;
							if (criteria.Length == 0) {
								criteria = "ALL";
							}
						} else {
							command = "SEARCH";
							criteria = _ypc(criteria);
						}
						if (_P6C || _a9b) {
							command = "UID " + command;
						}
						await _wcC(command, criteria);
						// With _9Kh set, the listed fields are cleared and each item parsed from
						// _wdc goes to _rjh with blank values, so no FETCH is sent.
						if (_9Kh) {
							_0BG = _V7e = _Stf = _ttG = _aRF = _dx = _dpe = _aAA = _Y9d = _Iyg = _xLd = _C2D = _grc = _Ts = _7jD = "";
							_Upf("");
							_ZFD = 0L;
							_0MC.Clear();
							_bhC.Clear();
							stream = new ImapStream(ByteArrayUtil._1Of(_wdc));
							// Two _WL reads are consumed before the loop. The loop stops at the
							// first item for which _EPf returns an empty string.
							stream._WL();
							stream._WL();
							while ((item = _EPf(stream._WL())).Length > 0) {
								_ttG = item;
								_rjh(_ttG, "", "", "", "", 0L, "", "", "");
							}
							_ttG = "";
							break;
						}
						stream = new ImapStream(ByteArrayUtil._1Of(_wdc));
						stream._WL();
						stream._WL();
						_nF = _wXF;
						reason = (_P6C || _a9b) ? "UID FETCH" : "FETCH";
						while ((item = _EPf(stream._WL())).Length > 0) {
							await _0w(reason, item, _YAH);
						}
						reason = null;
						break;
					case 10:
						_hGF();
						message = (_0MC.Count > 0 ? _Vb(true) + "\r\n" : "") + _usB();
						appendFlags = null;
						// Example: _Jwb "abc" or "\"abc" both become "\"abc\"", placed after the
						// _3mD flags and a space when those flags are nonempty.
						if (_dpe != null && _dpe.Length > 0) {
							appendFlags = _3mD(_dpe);
						}
						if (_Jwb != null && _Jwb.Length > 0) {
							if (appendFlags != null && appendFlags.Length > 0) {
								appendFlags += " ";
							} else {
								appendFlags = "";
							}
							if (!_Jwb.StartsWith("\"", StringComparison.Ordinal)) {
								appendFlags += "\"";
							}
							appendFlags += _Jwb;
							if (!_Jwb.EndsWith("\"", StringComparison.Ordinal)) {
								appendFlags += "\"";
							}
						}
						await _QJF("APPEND", _wng(_MiE), appendFlags, message);
						break;
					case 11:
						_hGF();
						await _92E();
						await _0w(_P6C ? "UID COPY" : "COPY", _cJh, _wng(_MiE));
						break;
					case 26:
						_hGF();
						await _92E();
						// Only when _2DG contains that substring and _P6C is false is one MOVE
						// sent. Otherwise COPY and then STORE +FLAGS (\Deleted) run, which flags
						// the source messages but does not expunge them.
						if (_2DG.Contains("gmail") && !_P6C) {
							await _0w("MOVE", _cJh, _wng(_MiE));
						} else {
							await _0w(_P6C ? "UID COPY" : "COPY", _cJh, _wng(_MiE));
							await _0w(_P6C ? "UID STORE" : "STORE", _cJh, "+FLAGS (\\Deleted)");
						}
						break;
					case 27:
						_hGF();
						await _92E();
						await _0w(_P6C ? "UID STORE" : "STORE", _cJh, "+FLAGS (\\Deleted)");
						break;
					case 12:
						_hGF();
						await _eaH("CHECK");
						break;
					case 13:
						_hGF();
						await _eaH("EXPUNGE");
						break;
					case 14:
						_hGF();
						await _eaH("CLOSE");
						break;
					case 15:
						_RAA.Clear();
						await _wcC("LIST \"\"", _wng(_MiE));
						break;
					case 16:
						_RAA.Clear();
						await _wcC("LSUB \"\"", _wng(_MiE));
						break;
					case 17:
						await _wcC("SUBSCRIBE", _wng(_MiE));
						break;
					case 18:
						await _wcC("UNSUBSCRIBE", _wng(_MiE));
						break;
					case 19:
						_KCG.Clear();
						_1ZB();
						_hGF();
						await _92E();
						fetchItems = _cTb();
						await _0w(_P6C ? "UID FETCH" : "FETCH", _cJh, fetchItems);
						break;
					case 20:
						_hGF();
						await _92E();
						fetchItems = _9lB ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
						if (_a9b) {
							fetchItems = "(" + fetchItems + " UID)";
						}
						await _0w(_P6C ? "UID FETCH" : "FETCH", _cJh, fetchItems);
						break;
					case 21:
						_hGF();
						await _92E();
						// Worked values: _2zF 1 with _eXc 100 gives "<0.100>", _2zF 0 with _eXc 50
						// gives "<0.51>", and _2zF 5 with _eXc 0 gives "<4.0>".
						if (_2zF > 0 || _eXc > 0) {
							fetchItems = "BODY.PEEK[]<" + (_2zF == 0 ? 0 : _2zF - 1) + "." + (_eXc > 0 ? _eXc - _2zF + 1 : 0) + ">";
						} else if (_21f) {
							fetchItems = _9lB ? "BODY.PEEK[]" : "RFC822";
						} else {
							fetchItems = _9lB ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
						}
						if (_a9b) {
							fetchItems = "(" + fetchItems + " UID)";
						}
						await _0w(_P6C ? "UID FETCH" : "FETCH", _cJh, fetchItems);
						break;
					case 50:
						_hGF();
						// Example: _2zF 5 with _eXc 0 throws here, so an open-ended range is
						// rejected for part fetches.
						if (_HRB.Length == 0 || _eXc < _2zF) {
							throw new HandshakeException(_PiH, "A valid PartId is required for this Action.");
						}
						fetchItems = "BODY" + (_9lB ? ".PEEK" : "") + "[" + _HRB + ".MIME]";
						await _0w(_P6C ? "UID FETCH" : "FETCH", _cJh, fetchItems);
						break;
					case 22:
						_hGF();
						if (_HRB.Length == 0 || _eXc < _2zF) {
							throw new HandshakeException(_PiH, "A valid PartId is required for this Action.");
						}
						fetchItems = "BODY" + (_9lB ? ".PEEK" : "") + "[" + _HRB + "]";
						if (_2zF > 0 || _eXc > 0) {
							fetchItems = fetchItems + "<" + (_2zF == 0 ? 0 : _2zF - 1) + "." + (_eXc > 0 ? _eXc - _2zF + 1 : 0) + ">";
						}
						await _0w(_P6C ? "UID FETCH" : "FETCH", _cJh, fetchItems);
						break;
					case 23:
						_hGF();
						await _92E();
						await _0w(_P6C ? "UID STORE" : "STORE", _cJh, _liC(_naF));
						break;
					case 24:
						_hGF();
						await _92E();
						await _0w(_P6C ? "UID STORE" : "STORE", _cJh, _liC(_bAA));
						break;
					case 25:
						_hGF();
						await _92E();
						await _0w(_P6C ? "UID STORE" : "STORE", _cJh, _liC(_P6D));
						break;
					case 31:
						await _wcC("GETACL", _wng(_MiE));
						break;
					case 32:
						await _0w("DELETEACL", _wng(_MiE), _ssf);
						break;
					case 33:
						await _0w("SETACL", _wng(_MiE), _ssf + " " + _cX);
						break;
					case 51:
						_hGF();
						await _92E();
						_I3F = "";
						// Unlike action 50, the part identifier comes from the Text argument
						// rather than _HRB, and _I3F is emptied first.
						fetchItems = "BODY" + (_9lB ? ".PEEK" : "") + "[" + Text + ".MIME]";
						await _0w(_P6C ? "UID FETCH" : "FETCH", _cJh, fetchItems);
						break;
					case 28:
						await _eaH(_KeF);
						break;
					case 54:
						await _eaH("CAPABILITY");
						break;
				}
			} finally {
				// Clearing _3Qd first lets the next call pass the busy check even if the cleanup
				// below throws.
				_3Qd = 0;
				_I3D();
				_nF = 0;
				if (_44f != null) {
					// A status of 201 triggers _nye(false, false), and any HandshakeException from
					// it is swallowed so the action's own outcome is kept. _qDC runs whenever _44f
					// is not null.
					if (_44f._aWf() == 201) {
						try {
							await _nye(false, false);
						} catch (HandshakeException) {
						}
					}
					_qDC();
				}
				// Only the body-range fetch (21) and the part fetch (22) end with _wpb.
				if (Retries == 21 || Retries == 22) {
					_wpb();
				}
			}
		}
	}
}

/*
 * Runs one HTTP request in a loop that repeats while a retry or follow-up pass is allowed. Mode 0
 * goes straight to _WKB. Any other mode is stored in _8dA, which blocks overlapping calls until
 * the finally block resets it. Each pass clears state left by the previous pass, connects, checks
 * credentials and sends the verb chosen by the mode. It then picks keep-alive, retry and disposal.
 * ProcessRedirect decides whether to follow the location held in _V8b.
 */
namespace FtpClient {
	using System;
	using System.Globalization;
	using System.Threading.Tasks;

	internal partial class HttpConnection : ImapSessionBase {
		private async Task DoRequest(int mode) {
			// Mode 0 skips the busy check, the state resets and the finally block.
			if (mode == 0) {
				await _WKB();
				return;
			}
			// A nonzero _8dA means another request is running, because it is set to the mode below
			// and only cleared in finally.
			if (_8dA != 0) {
				throw new OAuthException(_6FI, "Busy performing other action.");
			}
			_bgb("URL: " + _ped(), _OiC);
			_4kF("UseFIPSCompliantAPI: " + Defaults._OaD.ToString(), _OiC);
			_8dA = mode;
			int retryCount = _v5c;
			bool shouldDispose = false;
			try {
				bool loopAgain;
				do {
					_ulH();
					// Per-pass state is reset here so that a retry never sees headers or status
					// text from the earlier pass.
					_0Ae.Clear();
					_Ke._6QC();
					_NEA = "";
					_V8b = "";
					_XGF = "";
					_xdf = 0;
					_wYB._thd();
					_h7e();
					try {
						if (_8dA != 4) {
							await _rAb(true);
							_tbB();
						}
						// Credential failures are reported through _CcE instead of being thrown,
						// so the retry logic below still runs.
						if (_8dA != 4 && _WJG.Length > 0 && _cFD.Length == 0) {
							_CcE(new OAuthException(_JEI, "Server requires authentication but valid authorization credentials could not be found."));
						} else if (_8dA != 4 && _Sd.Length > 0 && _3dH._LWE.Length == 0) {
							_CcE(new OAuthException(_JEI, "Server requires proxy authentication but valid proxy authorization credentials could not be found."));
						} else {
							// The mode maps to a verb: 1 GET, 2 POST, 5 PUT, 3 HEAD, 6 DELETE, 7
							// PATCH. Only POST, PUT and PATCH pass true.
							switch (_8dA) {
								case 1:
									await _lzc("GET", false);
									break;
								case 2:
									await _lzc("POST", true);
									break;
								case 5:
									await _lzc("PUT", true);
									break;
								case 3:
									await _lzc("HEAD", false);
									break;
								case 6:
									await _lzc("DELETE", false);
									break;
								case 7:
									await _lzc("PATCH", true);
									break;
								case 4:
									_Q4C();
									return;
							}
						}
					} catch (OAuthException ex) {
						_CcE(new OAuthException((Exception)ex));
					}

					if (_TJI.Length > 0 && _TJI.Contains(_K6f(_NEA)) && _AdB && _25C() == 5) {
						if (_cFD.ToLower(CultureInfo.InvariantCulture).StartsWith("negotiate", StringComparison.Ordinal)) {
							_cFD = "";
						}
						_WJG = "NTLM";
					}

					// A missing Connection header counts as keep-alive. A value of "close" in any
					// case does not.
					bool keepAlive = _BZB;
					if (keepAlive) {
						HeaderEntry connectionHeader = HeaderParser._Kgg(_0Ae, "Connection");
						keepAlive = connectionHeader == null || !StringUtil.EqualsIgnoreCase(connectionHeader._kDD(), "close");
					}
					bool[] retryFlags = new bool[] { !keepAlive };
					loopAgain = false;
					bool countedRetry = false;
					if (_eHI != null) {
						// For codes 151, 157 and 32000, a true result from _nHA uses up one
						// retryCount and resets _u5h. Failing that, _A5i may allow another pass,
						// and that pass is counted in _u5h. Code 201 forces the connection closed.
						switch (_eHI._GhA()) {
							case 151:
							case 157:
							case 32000:
								if (await _nHA(retryCount)) {
									retryCount--;
									_u5h = 0;
									loopAgain = true;
								} else if (_A5i(retryFlags)) {
									_u5h = _u5h + 1;
									loopAgain = true;
									countedRetry = true;
								}
								break;
							case 201:
								retryFlags[0] = true;
								break;
						}
					}

					// For example, with keepAlive false and no retry, shouldDispose is true.
					shouldDispose = !(keepAlive || retryFlags[0] || countedRetry);
					if (retryFlags[0]) {
						await _44D(false, false);
						shouldDispose = true;
					}
					if (shouldDispose) {
						while (_QjC() || _iZF != null && _iZF._pfe()) {
							await _mDE();
						}
					}
				} while (loopAgain);
			} finally {
				// Runs even after the mode 4 return or an exception. In both of those cases _Wbi
				// is skipped.
				if (shouldDispose) {
					await _uwC();
				}
				_8dA = 0;
				_MnH();
				_V8b = "";
				_WJG = "";
				_Sd = "";
				_Ke._6QC();
				_DeA();
			}
			_Wbi();
		}

		private async Task<bool> ProcessRedirect(int redirectsLeft) {
			if (_V8b.Length == 0) {
				string statusCode = "";
				try {
					// If parsing fails, statusCode stays empty and no error is raised.
					statusCode = _K6f(_NEA);
				} catch (Exception) { }
				if (_Pei != 0) {
					if (_8dA == 1 || _8dA == 3 || _8dA == 2 || _8dA == 7) {
						// For example, "302" without a location reports an error, while "304" and
						// "305" do not.
						if (statusCode.StartsWith("3", StringComparison.Ordinal) && !statusCode.Equals("304") && !statusCode.Equals("305")) {
							_CcE(null);
							_CcE(new OAuthException(_gHC, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
						}
					}
				}
				return false;
			}

			bool isRedirect;
			// Value 1 follows any location. Value 2 parses the location and follows it only when
			// its scheme matches _vee, ignoring case.
			switch (_Pei) {
				case 1:
					isRedirect = true;
					break;
				case 2:
					string[] scheme = new string[] { _vee };
					string[] target = new string[] { _BjI };
					int[] port = new int[] { _fUF };
					string[] path = new string[] { _HMF };
					string[] query = new string[] { _Ueg };
					string[] protocol = new string[] { _SpE };
					_EKi(_V8b, scheme, target, path, query, protocol, port, true);
					isRedirect = StringUtil.EqualsIgnoreCase(_vee, scheme[0]);
					break;
				default:
					isRedirect = false;
					break;
			}
			if (!isRedirect) {
				return false;
			}

			// A value of zero or below reports too many redirects and stops following.
			if (redirectsLeft <= 0) {
				_CcE(null);
				_CcE(new OAuthException(_qfB, "There were too many redirects."));
				return false;
			}

			// If _l5d leaves the flag true, the location is applied through _WhE before _mDE is
			// awaited.
			bool[] redirectResult = new bool[] { true };
			_l5d(_V8b, redirectResult);
			if (redirectResult[0]) {
				_CcE(null);
				_WhE(_V8b, true);
				await _mDE();
			}
			return redirectResult[0];
		}
	}
}

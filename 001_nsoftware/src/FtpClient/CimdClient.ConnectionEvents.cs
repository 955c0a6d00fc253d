/*
 * Handles traffic for one session: reading, binding and sending requests, and turning received
 * bytes into messages. _NLF parses incoming data in one of two ways, chosen by _9DF. When _9DF is
 * 1, it collects bytes one at a time into _Eog, and byte 3 ends a message. Otherwise, a state
 * machine in _4Pc (0 = header, 1 = body, 2 = complete) frames length-prefixed PDUs across calls,
 * and _XKh counts the bytes held so far. Connection events reach listeners through _c2i.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient {
	internal partial class CimdClient : SessionBase {
		internal async Task<byte[]> ReadBytes(int offset, byte[] buffer) {
			_DZb(-1);
			// ReadBytes only returns packet data for mode 0 when _PFb is set. Every other case
			// falls through to Defaults._fJg.
			if (_9DF == 0) {
				if (_PFb) {
					return (await _0fA(offset, new CimdPacket(buffer)))._uyA();
				}
				await _dbE(offset, new CimdPacket(buffer));
			} else if (_9DF == 1) {
				return await _ZGA(offset, buffer);
			}
			return Defaults._fJg;
		}

		internal async Task<string> Bind(byte[] payload) {
			_DZb(-1);
			bool wasNotConnected = false;
			try {
				// Bind connects first when _tXb is false. The finally block raises ReadyToSend
				// only if this call made the connection, and it does so even when the bind throws.
				wasNotConnected = !_tXb;
				if (wasNotConnected) {
					await _Cug(_1dh, _FrA);
				}
				if (_9DF == 0) {
					return await _cED(payload);
				} else if (_9DF == 1) {
					return await _S7f(payload);
				}
			} finally {
				if (wasNotConnected) {
					await RaiseReadyToSend();
				}
			}
			// Returned when _9DF is neither 0 nor 1.
			return "";
		}

		public async Task<string> Request(string text) {
			return await _axb(null, text, false, _jA);
		}

		private async Task SendOperation() {
			_DZb(0);
			await _gHI(6, null, true);
		}

		internal async Task RaiseConnected(int sessionId, string remoteAddress) {
			if (_c2i != null && _tXb) {
				_c2i.FireConnected(sessionId, remoteAddress);
			}
		}

		public override async Task _NLF(byte[] data) {
			int bufferOffset = 0; int bytesRemaining = data.Length;
			// _TPE runs before the message is dispatched. A message that _7vH does not accept is
			// queued in _u9e.
			if (_9DF == 1 && bytesRemaining > 0) {
				bufferOffset = 0;
				do {
					_Eog._egc(data[bufferOffset]);
					if (data[bufferOffset] == 3) {
						var msg = new CimdMessage(_Eog._ddF());
						_mkG(1, _Eog._ddF(), _Eog._Wpi(), msg.GetOperationCode(), msg.GetOperationName(), msg.GetErrorText(), msg.GetSequenceNumber());
						_Eog._TPE();
						if (!await _7vH(msg)) {
							_u9e.Add(msg);
						}
						msg = null;
					}
					else if (data[bufferOffset] == 2) {
						_L3c();
					}
					bufferOffset += 1;
				} while (bufferOffset < bytesRemaining);
			} else {
				while (bytesRemaining > 0) {
					if (_4Pc == 0 && bytesRemaining > 0) {
						// Collect the number of bytes needed into a local buffer.
						var count = Math.Min(_0SC.Length - _XKh, bytesRemaining);
						Array.Copy(data, bufferOffset, _0SC, _XKh, count);
						_XKh = _XKh + count;
						// Update position we're reading from and the amount left.
						bufferOffset += count; bytesRemaining -= count;
						if (_XKh == _0SC.Length) {
							// Got what we need - update the minimum size of the PDU from the first four bytes
							var lengthReceived = StringUtil._ykb(_0SC, 0, 4);
							// The state is reset and the rest of this chunk is dropped by the
							// return.
							if (lengthReceived < 16) {
								// The length must at least cover the PDU header; the stream cannot be framed any further.
								_4Pc = 0;
								_XKh = 0;
								_CcE(new OAuthException(_5Oc, "SMPP protocol error: invalid PDU length " + lengthReceived + "."));
								return;
							}
							_Oog = new byte[lengthReceived];
							// The bytes already gathered are copied to the start of _Oog, so _Oog
							// holds the whole PDU and _XKh keeps counting from there.
							Array.Copy(_0SC, 0, _Oog, 0, _XKh);
							_4Pc = 1;
						}
					}

					// This is the same as above, except the count of bytes to require.
					if (_4Pc == 1 && bytesRemaining > 0) {
						var count = Math.Min(_Oog.Length - _XKh, bytesRemaining);
						Array.Copy(data, bufferOffset, _Oog, _XKh, count);
						_XKh = _XKh + count;
						bufferOffset = bufferOffset + count; bytesRemaining = bytesRemaining - count;
					}
					// A PDU no longer than the header reaches state 2 here without reading any
					// body.
					if (_XKh == _Oog.Length) {
						_4Pc = 2;
					}

					// Once we've got everything, process the PDU.
					if (_4Pc == 2) {
						// The header holds four 4-byte fields: length, command, status and
						// sequence.
						var totalLength = StringUtil._ykb(_Oog, 0, 4);
						_9Wf = StringUtil._ykb(_Oog, 4, 4);
						_fme = StringUtil._ykb(_Oog, 8, 4);
						var sequenceNumber = StringUtil._ykb(_Oog, 12, 4);
						var commandName = GetCommandName(_9Wf);
						var statusText = _Vpe(_fme);
						_mkG(1, _Oog, totalLength, _9Wf, commandName, statusText, sequenceNumber);

						try {
							if (_fme != 0) {
								var error = "SMPP protocol error: " + _Vpe(_fme) + ".";
								_CcE(new OAuthException(_5Oc, error));
							}
							else if (_uJi && _9Wf == _06G && sequenceNumber == _BfE - 1) {
								_SVB = sequenceNumber;
								_5GF = StringUtil._9bH(_Oog);
								ArrayUtil._t1h(_tFf);
							} else if (_9Wf == 5) {
								// deliver_sm
								var sendLockToken = _MKh();
								try {
									var resultCode = _YCe(_Oog);
									_KeF = new CimdPacket();
									_KeF._Std(0);
									// A nonzero _xbD takes precedence and is cleared once used.
									// For example, _xbD 0 with resultCode 8 sends 8.
									if (_xbD != 0 || resultCode != 0) {
										var code = _xbD;
										_xbD = 0;
										if (code == 0)
											code = resultCode;

										await _5rF(-2147483643, sequenceNumber, code, _KeF);
									} else
										await _5rF(-2147483643, sequenceNumber, 0, _KeF);
									_CcE(null);
								} finally {
									// Return the lock in a 'finally'.
									_7ch(sendLockToken);
								}
							}
							// enquire_link
							else if (_9Wf == 21) {
								// Answers with status 0 and echoes the sequence number.
								await _5rF(-2147483627, sequenceNumber, 0, null);
							} else {
								// If we get here, it's just a normal async response from an earlier command.
								_SVB = sequenceNumber;
								_5GF = StringUtil._9bH(_Oog);
							}
						} catch (OAuthException ex) {
							_CcE(ex);
						}

						// Next time we're expecting a new PDU.
						_4Pc = 0;
						_XKh = 0;
					}
				}
			}
		}

		private async Task RaiseDisconnected(int sessionId, string reason) {
			// The flag is cleared before firing, so handlers already see the session as
			// disconnected.
			_tXb = false;
			if (_c2i != null) {
				_c2i.FireDisconnected(sessionId, reason);
			}
		}

		internal async Task RaiseReadyToSend() {
			if (_c2i != null) {
				_c2i.FireReadyToSend();
			}
		}
	}
}

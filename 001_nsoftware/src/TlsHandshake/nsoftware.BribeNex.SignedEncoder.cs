/*
 * Nested async state machines let SignedEncoder run its encoding, hashing and option steps as
 * tasks, each struct driving one await (two for hash-and-write) on members of the owning encoder.
 * They keep no stream state of their own and work on the owner's fields. Several pass _4cB, which
 * is read from, and _QUf, which is written to. Those that await share one State protocol: a value
 * not matching a resume point means first entry, a matching value (0, or 1 for hash-and-write)
 * means resumption, and -2 means the Builder has been completed. Line-end writing alternates two
 * line buffers so the tail of an over-long line becomes the start of the next, and option handling
 * answers a fixed set of names itself and passes any other to _2WG.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;

using Buffers;

namespace TlsHandshake {
	internal partial class SignedEncoder : DialerBase {
		/// <summary>
		/// Awaits _pWb over _4cB and _QUf with true as its last argument and completes when that
		/// task does.
		/// </summary>
		private struct FinishWriteStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			private TaskAwaiter _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					TaskAwaiter awaiter;
					// Any State other than 0 is a first entry; 0 means MoveNext was called again
					// after the stored awaiter's task finished.
					if (State != 0) {
						awaiter = owner._pWb(owner._4cB, owner._QUf, true).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							// State and _awaiter are stored before scheduling because the builder
							// resumes the machine it received by ref, and the resumed MoveNext
							// reads both back.
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						// Clearing the stored awaiter drops the reference to the finished task;
						// State -1 marks the machine as running again.
						_awaiter = default(TaskAwaiter);
						State = -1;
					}
					// GetResult rethrows a failure of the awaited task, so it reaches the catch
					// and faults Builder instead of escaping MoveNext.
					awaiter.GetResult();
				} catch (Exception ex) {
					// -2 marks the machine as finished; it is set on both the failure and success
					// paths before Builder is completed.
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			/// <summary>
			/// Forwards to the builder, which keeps the boxed copy of the machine used for later
			/// resumptions.
			/// </summary>
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Same single-await shape as the finishing writer, but awaits _Dpf with _0CE and the flags
		/// false and true.
		/// </summary>
		private struct WriteChunkStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			private TaskAwaiter _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					TaskAwaiter awaiter;
					if (State != 0) {
						awaiter = owner._Dpf(owner._4cB, owner._QUf, owner._0CE, false, true).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter);
						State = -1;
					}
					awaiter.GetResult();
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Produces a keyed hash of the encoder's input and returns it as the task result; KeyName
		/// selects the algorithm through HmacFactory._Djc.
		/// </summary>
		private struct ComputeHashStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder<byte[]> Builder;
			public string KeyName;
			public SignedEncoder Owner;
			private TaskAwaiter<byte[]> _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				byte[] result;
				try {
					TaskAwaiter<byte[]> awaiter;
					if (State != 0) {
						// A new hash object is made on each first entry and passed with _VwB to
						// _OAG before any data is hashed; ComputeHashAsync then reads the stream
						// from ContentStream._q3B(_4cB) to its end.
						KeyedHashAlgorithm hmac = HmacFactory._Djc(KeyName);
						HmacFactory._OAG(hmac, owner._VwB);
						awaiter = hmac.ComputeHashAsync(ContentStream._q3B(owner._4cB), default(CancellationToken)).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter<byte[]>);
						State = -1;
					}
					// The byte array from ComputeHashAsync becomes the task result unchanged.
					result = awaiter.GetResult();
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Reads or sets one named option: names known here are served by TryHandleOption without
		/// awaiting, any other name is awaited from the owner's _2WG.
		/// </summary>
		private struct ReadOptionStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			public CredentialRequest Options;
			public SignedEncoder Owner;
			private TaskAwaiter<string> _awaiter;

			/// <summary>
			/// Names are tested in order and the first match wins. When _Wth() is true the current
			/// value is returned as a string; otherwise the value taken from Options is stored on
			/// the owner and result stays empty. Returns false, with result empty, when no name
			/// matches.
			/// </summary>
			private bool TryHandleOption(out string result) {
				SignedEncoder owner = Owner;
				CredentialRequest options = Options;
				result = "";
				if (options._Qxb("MaxFileSize")) {
					if (options._Wth()) {
						result = owner._UIc().ToString();
					} else {
						owner._Bgf(options._9jA());
					}
					return true;
				}
				if (options._Qxb("HMACKey")) {
					if (options._Wth()) {
						result = owner._Zef();
					} else {
						owner._1rB(options._RIe());
					}
					return true;
				}
				if (options._Qxb("HMACAlgorithm")) {
					if (options._Wth()) {
						result = owner._MR();
					} else {
						owner._ilg(options._RIe());
					}
					return true;
				}
				if (options._Qxb("Base64LineLength")) {
					if (options._Wth()) {
						result = owner._DTd().ToString();
					} else {
						owner._SyE(options._2mE());
					}
					return true;
				}
				if (options._Qxb("Base64LineBreak")) {
					if (options._Wth()) {
						result = owner._VXg().ToString();
					} else {
						owner._wNH(options._Y2G());
					}
					return true;
				}
				if (options._Qxb("UseModifiedUTF7")) {
					if (options._Wth()) {
						result = owner._8DC().ToString();
					} else {
						owner._L1B(options._Y2G());
					}
					return true;
				}
				if (options._Qxb("UseExtendedHexBase32")) {
					if (options._Wth()) {
						result = owner._ild().ToString();
					} else {
						owner._Y9e(options._Y2G());
					}
					return true;
				}
				if (options._Qxb("RequireBase64Chars")) {
					if (options._Wth()) {
						result = owner._srB().ToString();
					} else {
						owner._7lb(options._Y2G());
					}
					return true;
				}
				// HandleProgress and EncodeHash write fields directly instead of going through
				// setter methods; _xic is the flag HashAndWrite checks before passing the hash
				// through _iZE.
				if (options._Qxb("HandleProgress")) {
					if (options._Wth()) {
						result = owner._Uug.ToString();
					} else {
						owner._Uug = options._Y2G();
					}
					return true;
				}
				if (options._Qxb("URLUnreservedChars")) {
					if (options._Wth()) {
						result = owner._AUf();
					} else {
						owner._Sue(options._RIe());
					}
					return true;
				}
				if (options._Qxb("EncodeHash")) {
					if (options._Wth()) {
						result = owner._xic.ToString();
					} else {
						owner._xic = options._Y2G();
					}
					return true;
				}
				// An unmatched name is not an error here; MoveNext hands the same Options to _2WG.
				return false;
			}

			void IAsyncStateMachine.MoveNext() {
				string result = null;
				try {
					// handled is only computed on first entry; on resumption it keeps false, which
					// fits because only the unmatched path ever suspends.
					bool handled = false;
					TaskAwaiter<string> awaiter = default(TaskAwaiter<string>);
					if (State != 0) {
						handled = TryHandleOption(out result);
						if (!handled) {
							awaiter = Owner._2WG(Options).GetAwaiter();
							if (!awaiter.IsCompleted) {
								State = 0;
								_awaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter<string>);
						State = -1;
					}
					// GetResult must be skipped for handled options: the awaiter is then the
					// default value with no task behind it.
					if (!handled) {
						result = awaiter.GetResult();
					}
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits _raf(1); the trailer machine below is identical except that it passes 2.
		/// </summary>
		private struct WriteHeaderStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			private TaskAwaiter _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					TaskAwaiter awaiter;
					if (State != 0) {
						awaiter = owner._raf(1).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter);
						State = -1;
					}
					awaiter.GetResult();
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits _raf(2), the trailer counterpart of the header machine.
		/// </summary>
		private struct WriteTrailerStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			private TaskAwaiter _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					TaskAwaiter awaiter;
					if (State != 0) {
						awaiter = owner._raf(2).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter);
						State = -1;
					}
					awaiter.GetResult();
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Calls _l6D and completes at once; nothing is awaited, so an exception from _l6D faults
		/// the returned task rather than being thrown to the caller.
		/// </summary>
		private struct FinishStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					owner._l6D();
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Clears _Gwg and _CvB, the fields the two setter machines below assign, resets _sZB and
		/// _zUC to ByteArrays._Gyf and empties _HFd and _a0A, completing without suspending.
		/// </summary>
		private struct ResetStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					owner._Gwg = null;
					owner._CvB = null;
					owner._sZB = owner._zUC = ByteArrays._Gyf;
					owner._HFd = owner._a0A = "";
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Stores Key in _Gwg as given, with no check; Reset sets the same field back to null.
		/// </summary>
		private struct SetKeyStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			public ContentStream Key;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					owner._Gwg = Key;
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Stores Algorithm in _CvB as given; Reset sets it back to null.
		/// </summary>
		private struct SetAlgorithmStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			public ContentStream Algorithm;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					owner._CvB = Algorithm;
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Ends the line pending in _mUE, whose first _Wgc bytes are waiting, by writing it with a
		/// terminator to _QUf. If it is too long, it breaks the line and carries the rest over to
		/// the next buffer.
		/// </summary>
		private struct WriteLineEndStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			/// <summary>
			/// The other of the two buffers in _0VC; it becomes _mUE only after the write succeeds.
			/// </summary>
			private byte[] _nextLine;
			private TaskAwaiter _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					TaskAwaiter awaiter;
					if (State != 0) {
						// 75 is the break point used when no '=' is found in the search window.
						int end = 75;
						// _0XF flips between 0 and 1, so consecutive calls alternate _0VC[0] and
						// _0VC[1] while _mUE holds the line being written.
						owner._0XF = 1 - owner._0XF;
						_nextLine = owner._0VC[owner._0XF];
						// Over 76 pending bytes: the search from index 73 to _Wgc-3 stops at the
						// first '=' (byte 61) so the break lands before it, else at 75. Example:
						// _Wgc 80 with no '=' there gives end 75, five bytes copied to _nextLine,
						// _Wgc 5, and a line of 75 bytes, '=', then the two terminator bytes.
						if (owner._Wgc > 76) {
							for (int i = 73; i < owner._Wgc - 2; i++) {
								if (owner._mUE[i] == 61) {
									end = i;
									break;
								}
							}
							owner._Wgc = owner._Wgc - end;
							Array.Copy(owner._mUE, end, _nextLine, 0, owner._Wgc);
							// This '=' says the line continues; it overwrites the first carried
							// byte, which was already copied out.
							owner._mUE[end++] = 61;
						} else if (owner._Wgc > 0) {
							end = owner._Wgc;
							owner._Wgc = 0;
							byte last = owner._mUE[end - 1];
							if (last == 32 || last == 9) {
								owner._mUE[end - 1] = 61;
								owner._mUE[end++] = (byte)_MzD[last >> 4 & _zbC];
								owner._mUE[end++] = (byte)_MzD[last & _zbC];
							}
						} else {
							// Nothing pending: only the terminator is written, giving an empty
							// line.
							end = 0;
						}
						// Every line ends with _Yvb then byte 10; end now counts exactly the
						// content plus these two bytes.
						owner._mUE[end++] = _Yvb;
						owner._mUE[end++] = 10;
						awaiter = owner._QUf._u3A(owner._mUE, 0, end).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter);
						State = -1;
					}
					awaiter.GetResult();
					// The swap happens only after a completed write, so the carried tail, already
					// at the start of _nextLine, begins the next line.
					owner._mUE = _nextLine;
				} catch (Exception ex) {
					State = -2;
					// _nextLine is cleared on both exits so the finished machine holds no buffer.
					_nextLine = null;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				_nextLine = null;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Returns a string from a short run of bytes in _uO, keeping Length bytes that start at
		/// Offset in front of newly read ones.
		/// </summary>
		private struct ReadResultStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			public SignedEncoder Owner;
			public int Offset;
			public int Length;
			private TaskAwaiter<int> _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				string result;
				try {
					TaskAwaiter<int> awaiter;
					if (State != 0) {
						// Moves the Length bytes at Offset to the start of _uO; the read then
						// fills from index Length with up to 63 - Length bytes, so at most 63
						// bytes are used and a Length above 63 gives a negative count.
						Array.Copy(owner._uO, Offset, owner._uO, 0, Length);
						awaiter = owner._4cB._MIE(owner._uO, Length, 63 - Length).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter<int>);
						State = -1;
					}
					int read = awaiter.GetResult();
					// -1 from _MIE counts as nothing read. Example: Offset 10, Length 3 and 20
					// bytes read convert bytes 0..22 of _uO; with -1 only bytes 0..2.
					if (read == -1) {
						read = 0;
					}
					result = ByteArrayUtil._zh(owner._uO, 0, read + Length);
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Hashes the _GTF stream of _4cB with what HmacFactory._g7 returns for KeyName, then
		/// writes the hash to _QUf; State 0 resumes after hashing, State 1 after writing.
		/// </summary>
		private struct HashAndWriteStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public string KeyName;
			public SignedEncoder Owner;
			private TaskAwaiter<byte[]> _hashAwaiter;
			private TaskAwaiter _writeAwaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					try {
						TaskAwaiter writeAwaiter;
						if (State == 1) {
							writeAwaiter = _writeAwaiter;
							_writeAwaiter = default(TaskAwaiter);
							State = -1;
						} else {
							TaskAwaiter<byte[]> hashAwaiter;
							if (State == 0) {
								hashAwaiter = _hashAwaiter;
								_hashAwaiter = default(TaskAwaiter<byte[]>);
								State = -1;
							} else {
								hashAwaiter = HmacFactory._g7(KeyName).ComputeHashAsync(owner._4cB._GTF, default(CancellationToken)).GetAwaiter();
								if (!hashAwaiter.IsCompleted) {
									State = 0;
									_hashAwaiter = hashAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref hashAwaiter, ref this);
									return;
								}
							}
							byte[] hash = hashAwaiter.GetResult();
							// With _xic set (the EncodeHash option), the hash goes through _iZE
							// with _R3h before writing; otherwise the raw hash bytes are written.
							byte[] output = owner._xic ? _iZE(hash, owner._R3h) : hash;
							writeAwaiter = owner._QUf._u3A(output, 0, output.Length).GetAwaiter();
							if (!writeAwaiter.IsCompleted) {
								State = 1;
								_writeAwaiter = writeAwaiter;
								Builder.AwaitUnsafeOnCompleted(ref writeAwaiter, ref this);
								return;
							}
						}
						writeAwaiter.GetResult();
					} catch (Exception inner) {
						throw new HandshakeException(inner);
					}
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits the static helper _7tf, passing _4cB, _QUf and the owner itself.
		/// </summary>
		private struct WriteSignatureStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			private TaskAwaiter _awaiter;

			void IAsyncStateMachine.MoveNext() {
				SignedEncoder owner = Owner;
				try {
					TaskAwaiter awaiter;
					if (State != 0) {
						awaiter = _7tf(owner._4cB, owner._QUf, owner).GetAwaiter();
						if (!awaiter.IsCompleted) {
							State = 0;
							_awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					} else {
						awaiter = _awaiter;
						_awaiter = default(TaskAwaiter);
						State = -1;
					}
					awaiter.GetResult();
				} catch (Exception ex) {
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		private partial struct PendingStateMachine : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public SignedEncoder Owner;
			/// <summary>
			/// Two ContentStream inputs and two byte arrays kept across awaits; two awaiter fields
			/// are needed because this machine awaits both a task without a result and one
			/// returning an int.
			/// </summary>
			public ContentStream FirstKey;
			public ContentStream SecondKey;
			private byte[] _firstBuffer;
			private byte[] _secondBuffer;
			private TaskAwaiter _writeAwaiter;
			private TaskAwaiter<int> _readAwaiter;
		}
	}
}

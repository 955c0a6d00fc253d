/*
 * Parses an incoming HTTP response piece by piece. GI receives each piece and uses cts to choose
 * between the header phase (1) and the body phase (2), ending at 3; ctt tracks how the body is
 * framed and b counts the bytes still owed. Gm runs the same handling as discrete steps, and d
 * picks the next read after each body piece. Body bytes go either into cwa (ctu 1) or through S
 * (ctu 2). G supplies cwi with a stream, and FO resets the transfer mode between two calls to xv.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;
using System.IO.Compression;
using System.Threading.Tasks;
using nsoftware.async.GardeLia;
using FtpClient;

namespace FtpClient {
	using FtpClient;
	internal partial class HttpClientConnection : FileAttachable {
		/// <summary>
		/// Handles one received piece. When cuy and cva are both "2.0" the bytes go straight to
		/// cvo; otherwise each branch ends by telling B, directly or through d, what to read next.
		/// </summary>
		private async Task GI(byte[] Buffer, bool IsFinal) {
			int bufferIndex;
			int bufferCount;
			string headerLine;
			string headerName;
			string chunkHeader;
			int status;
			EngineException error;
			bool isOkResponse;
			EngineException fault;
			object caught = null;
			int errorFlag;
			string chunkText;
			int position;
			EngineException firstError;
			EngineException closeError;
			EngineException chunkError;
			string headerLine2;
			string headerKey;
			string headerVal;
			int consumed;
			int dataLength;
			EngineException bodyError;
			// With HE set only the first azm bytes are valid, so every slice and count below uses
			// bufferIndex instead of Buffer.Length.
			bufferIndex = (HE ? azm : Buffer.Length);
			if (cuy.Equals("2.0") && cva.Equals("2.0")) {
				await cvo.q(Buffer, bufferIndex, IsFinal);
			} else {
				bufferCount = cts;
				switch (bufferCount) {
					case 1:
						// In the header phase a non-empty piece is one header line; an empty piece
						// ends the header block and falls through to status handling.
						if (bufferIndex > 0) {
							cvz.K(Buffer, 0, bufferIndex).C(ILicenseGate.Q);
							headerLine = ByteSlicer.cm(Buffer, 0, bufferIndex);
							headerName = HeaderCollection.w(headerLine);
							chunkHeader = HeaderCollection.o(headerLine);
							VV(headerLine, "ResponseHeaders");
							i(headerName, chunkHeader);
							headerLine = null;
							headerName = null;
							chunkHeader = null;
							break;
						}
						try {
							// An empty cux, or a 1xx status other than 101, is an interim
							// response: the framing state is reset and the method returns after
							// xv(false), so this header block is not taken as final. "100
							// Continue" takes this path, while "101" does not.
							if ((cux.Length == 0 ? true : KY(cux).StartsWith("1", StringComparison.Ordinal) && !KY(cux).StartsWith("101", StringComparison.Ordinal))) {
								ctt = 0;
								cts = 0;
								await xv(false);
								return;
							}
						} catch (EngineException fq) {
							error = fq;
							v(error);
						}
						status = System.Int32.Parse(KY(cux).Trim());
						I = (status == 401 || status == 407) && !cue;
						// No body follows a zero length under length framing (ctt 1), or a 204,
						// 304 or 101 status, so the message is complete at cts 3.
						if ((ctt == 1 && b == 0) || status == 204 || status == 304 || status == 101) {
							if (ctt == 1 && b == 0 && cud) {
								JU(1);
							}
							cts = 3;
							await B(true, 0);
						} else {
							cts = 2;
							if (cun.Length == 0) {
								isOkResponse = A();
								// isOkResponse is forced false only when the status is not 200,
								// 201 or 206 and cvu is empty. For example, a 404 with a non-empty
								// cvu keeps the result of A().
								if (status != 200 && status != 201 && (status != 206 && cvu.Length == 0)) {
									isOkResponse = false;
								}
								if (isOkResponse) {
									ctu = 2;
									if (dsl.Length != 0) {
										try {
											X(Hb());
										} catch (EngineException gl) {
											fault = gl;
											s(fault);
											v(fault);
										}
									}
								} else {
									ctu = 1;
								}
								JU(1);
							}
							// In chunked framing (ctt 2) no size is set here. Otherwise the read
							// is at most mB() bytes, or b when it is smaller: b = 100 with mB() =
							// 4096 asks for 100.
							if (ctt != 2) {
								if (ctt == 1 && b < mB()) {
									await B(false, b);
								} else {
									await B(false, mB());
								}
							}
						}
						break;
					case 2:
						// A final piece in chunked framing is a hex size line; any ";" extension
						// is cut off first. "1a;x=y" gives b = 26 and a 26-byte read (ctt 3),
						// while "0" moves to the trailers (ctt 4).
						if (ctt == 2 && IsFinal) {
							if (bufferIndex > 0) {
								errorFlag = 0;
								try {
									chunkText = ByteSlicer.cm(Buffer, 0, bufferIndex).Trim();
									if (cwp >= 3) {
										VV(chunkText, "ResponseBody");
									}
									position = chunkText.IndexOf(";", StringComparison.Ordinal);
									if (position > 0) {
										chunkText = ByteSlicer.g(chunkText, 0, position);
									}
									b = r(chunkText, 16);
									if (b == 0) {
										ctt = 4;
									} else {
										ctt = 3;
										await B(false, b);
									}
									chunkText = null;
								} catch (EngineException kf) {
									caught = kf;
									errorFlag = 1;
								}
								// After a parse failure the connection is closed with W(false,
								// false), ignoring any error from that close, and only then is the
								// first error raised through s.
								if (errorFlag == 1) {
									firstError = (EngineException)caught;
									try {
										await W(false, false);
									} catch (EngineException kl) {
										closeError = kl;
									}
									s(firstError);
									firstError = null;
								}
								caught = null;
							} else {
								chunkError = new EngineException(164, "Illegal or missing hexadecimal sequence in chunked-encoding.");
								x(chunkError.P(), chunkError.X());
								s(chunkError);
								chunkError = null;
							}
						} else {
							// Trailer lines after the last chunk are logged with a "Header: "
							// prefix and applied through Vw, and an empty line completes the
							// message.
							if (ctt == 4) {
								if (bufferIndex > 0) {
									cvz.K(Buffer, 0, bufferIndex).C(ILicenseGate.Q);
									headerLine2 = ByteSlicer.cm(Buffer, 0, bufferIndex);
									headerKey = HeaderCollection.w(headerLine2);
									headerVal = HeaderCollection.o(headerLine2);
									VV(string.Concat("Header: ", headerLine2), "ResponseHeaders");
									if (cun.Length == 0) {
										Vw(headerKey, headerVal);
									}
									headerLine2 = null;
									headerKey = null;
									headerVal = null;
								} else {
									cts = 3;
								}
							} else if (ctt == 5) {
								b = b - (int)Math.Min(bufferIndex, b);
								if (bufferIndex == 1) {
									cwb[1 - (int)b] = Buffer[0];
								}
								if (bufferIndex > 1) {
									cwb[0] = Buffer[0];
									cwb[1] = Buffer[1];
								}
								await d();
							} else if (cun.Length == 0) {
								consumed = bufferIndex;
								// Under length framing or inside a chunk, only the bytes still
								// owed count as data.
								if (ctt == 3 || ctt == 1) {
									consumed = (int)Math.Min(consumed, b);
									b = b - consumed;
								}
								dataLength = consumed;
								// When cwi.bt() is set, the data passes through cwi. If T returns
								// false, nothing is counted or written for this piece.
								if (cwi.bt() != null) {
									if (!cwi.T(Buffer, 0, bufferIndex)) {
										await d();
										return;
									} else {
										Buffer = cwi.bs();
										bufferIndex = cwi.bn();
										// Without HE the array length serves as the valid length,
										// so when it differs from bn() the array from bp() is used
										// instead.
										if (!HE) {
											if (Buffer.Length != bufferIndex) {
												Buffer = cwi.bp();
											}
										}
									}
								}
								// ctv counts the bytes as received and ctw counts them after cwi;
								// the progress calls report ctv.
								ctv = ctv + dataLength;
								ctw = ctw + bufferIndex;
								if (cwp >= 3) {
									VV(ByteSlicer.cX(Buffer, bufferIndex), "ResponseBody");
								}
								if (ctu == 1) {
									consumed = bufferIndex;
									// A positive cvv caps cwa. For example, with cvv = 1000 and
									// cwa.o() = 900 at most 100 bytes go in, and no room at all
									// writes nothing.
									if (cvv > 0) {
										consumed = System.Math.Min(consumed, (int)(cvv - cwa.o()));
									}
									if (consumed > 0) {
										cwa.K(Buffer, 0, consumed);
									}
									if (HE) cwq = (int)bufferIndex;
									if (!I && bufferIndex > 0) W(1, ctv, Buffer);
								} else if (ctu == 2) {
									try {
										await S(Buffer, 0, bufferIndex, ILicenseGate.D);
										if (!I && bufferIndex > 0) W(1, ctv, ILicenseGate.D);
									} catch (EngineException lt) {
										bodyError = lt;
										// Setting ctu to 0 stops further writes through S after
										// its first failure.
										ctu = 0;
										s(bodyError);
										v(bodyError);
									}
								}
								await d();
							} else {
								if (ctt == 3 || ctt == 1) {
									b = b - (int)Math.Min(bufferIndex, b);
								}
								ctv = ctv + bufferIndex;
								ctw = ctw + bufferIndex;
								if (cwp >= 3) {
									VV(ByteSlicer.cX(Buffer, bufferIndex), "ResponseBody");
								}
								await d();
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Step 0 takes a header name and value from an ObjectList, step 1 applies the status in
		/// cux, step 2 takes one body block, and step 3 completes the response.
		/// </summary>
		private async Task Gm(int Step, object Input) {
			string name;
			string value;
			byte[] bytes;
			int status;
			bool succeeded;
			EngineException statusError;
			byte[] bodyBytes;
			int bodyLength;
			int writeLength;
			int chunkLength;
			EngineException bodyFailure;
			if (Step == 0) {
				name = (string)((ObjectList)Input)[0];
				value = (string)((ObjectList)Input)[1];
				bytes = ByteSlicer.cg(name + ":" + value);
				cvz.d(bytes).C(ILicenseGate.Q);
				if (cwp >= 3) {
					VV(ByteSlicer.cr(bytes), "ResponseHeaders");
				}
				i(name, value);
				name = null;
				value = null;
				bytes = null;
			} else if (Step == 1) {
				Vc("Response: " + cux, "Info");
				status = int.Parse((KY(cux)).Trim());
				I = (status == 401 || status == 407) && !cue;
				if ((ctt == 1 && b == 0) || status == 204 || status == 304 || status == 101) {
					if (ctt == 1 && b == 0 && cud) {
						JU(1);
					}
					cts = 3;
				}
				if (cun.Length == 0) {
					succeeded = A();
					// Here only 200 and 206 keep the result of A() when cvu is empty.
					if (status != 200 && (status != 206 && cvu.Length == 0)) {
						succeeded = false;
					}
					if (succeeded) {
						ctu = 2;
						if (dsl.Length != 0) {
							try {
								X(Hb());
							} catch (EngineException cg) {
								statusError = cg;
								s(statusError);
								v(statusError);
							}
						}
					} else {
						ctu = 1;
					}
					JU(1);
				}
			} else if (Step == 2) {
				bodyBytes = (byte[])Input;
				if (cun.Length == 0) {
					bodyLength = bodyBytes.Length;
					writeLength = bodyBytes.Length;
					if (cwi.bt() != null) {
						cwi.T(bodyBytes, 0, bodyBytes.Length);
						bodyBytes = cwi.bs();
						writeLength = cwi.bn();
						if (!HE) {
							if (!(bodyBytes.Length == writeLength)) {
								bodyBytes = cwi.bp();
							}
						}
					}
					if (cwp >= 3) {
						VV(ByteSlicer.cX(bodyBytes, writeLength), "ResponseBody");
					}
					ctv = ctv + bodyLength;
					// ctw takes the length after cwi only when cwi is active and produced bytes;
					// otherwise it takes the raw length.
					ctw = ctw + (cwi.bt() != null && writeLength > 0 ? writeLength : bodyLength);
					if (ctu == 1) {
						chunkLength = writeLength;
						if (cvv > 0) {
							chunkLength = System.Math.Min(chunkLength, (int)(cvv - cwa.o()));
						}
						if (chunkLength > 0) {
							cwa.K(bodyBytes, 0, chunkLength);
						}
						if (HE) cwq = writeLength;
						if (!I && writeLength > 0) W(1, ctv, bodyBytes);
					} else if (ctu == 2) {
						try {
							await S(bodyBytes, 0, writeLength, ILicenseGate.D);
							if (!I && writeLength > 0) W(1, ctv, ILicenseGate.D);
						} catch (EngineException cy) {
							bodyFailure = cy;
							ctu = 0;
							s(bodyFailure);
							v(bodyFailure);
						}
					}
				} else {
					ctv = ctv + bodyBytes.Length;
					ctw = ctw + bodyBytes.Length;
				}
				bodyBytes = null;
			} else if (Step == 3) {
				// cts 4 marks the response finished, and the log line reports the byte count from
				// io().
				cts = 4;
				Vc("Response Received", "Info");
				tE("Response:" + cux + ", " + io().Length.ToString() + " Bytes Transferred");
				JO(1);
			}
		}

		/// <summary>
		/// Picks the next read from ctt and b. A size is passed to B only when b is below mB();
		/// otherwise no new size is set.
		/// </summary>
		private async Task d() {
			int phase;
			EngineException protocolError;
			phase = ctt;
			switch (phase) {
				case 1:
					if (b == 0) {
						cts = 3;
						await B(true, 0);
					} else {
						if (b < mB()) {
							await B(false, b);
						}
					}
					break;
				case 5:
					if (b == 0) {
						// The two closing bytes must equal ILicenseGate.Q. A mismatch is reported
						// as code 164, but reading still returns to the next size line (ctt 2).
						if (ByteBuffer.A(cwb, ILicenseGate.Q) == false) {
							protocolError = new EngineException(164, "Malformed encoding found in chunked-encoding.");
							x(protocolError.P(), protocolError.X());
							s(protocolError);
							protocolError = null;
						}
						ctt = 2;
						await B(true, 0);
					} else {
						if (b < mB()) {
							await B(false, b);
						}
					}
					break;
				case 3:
					if (b == 0) {
						// A fully read chunk moves to ctt 5, which asks for exactly two bytes into
						// a fresh cwb.
						ctt = 5;
						b = 2;
						cwb = new byte[2];
						await B(false, 2);
					} else {
						if (b < mB()) {
							await B(false, b);
						}
					}
					break;
			}
		}

		/// <summary>
		/// When cwi.bI() is null, cwi.F is called with dsj, or with a stream over dsk when dsj is
		/// null, and then cwi.bI() is returned.
		/// </summary>
		private async Task<StreamAdapter> G() {
			StreamAdapter stream;
			bool ownsStream;
			Exception disposeError;
			Exception compressError;
			if (cwi.bI() == null) {
				try {
					stream = dsj;
					ownsStream = axo;
					// A stream built here is owned and closed afterwards; dsj is closed only when
					// axo is set. Nothing is closed while cua is set, and errors during closing
					// are swallowed.
					if (stream == null && !ByteSlicer.qm(dsk)) {
						stream = new UploadStream(new ByteArrayStream(dsk));
						ownsStream = true;
					}
					try {
						await cwi.F(cvt, stream, cua);
					} finally {
						if (ownsStream && !cua) {
							try {
								stream.bt();
							} catch (Exception at) {
								disposeError = at;
							}
						}
					}
					stream = null;
				} catch (Exception au) {
					compressError = au;
					x(305, "Faield to compress the post data: " + EngineException.j(compressError));
					return null;
				}
			}
			return cwi.bI();
		}

		/// <summary>
		/// xv(false) is awaited before the text or binary mode and the byte count change. xv then
		/// runs again with the value mo() gave before the change.
		/// </summary>
		private async Task FO(bool isText, long byteCount) {
			bool allowRetry;
			allowRetry = mo();
			await xv(false);
			sa(isText);
			jB(isText ? ILicenseGate.Q : ILicenseGate.D);
			aws.al((int)byteCount);
			await xv(allowRetry);
		}

}
}

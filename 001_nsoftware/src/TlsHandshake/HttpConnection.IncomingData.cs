/*
 * Processes each incoming block of an HTTP response as a state machine. BytesSent selects the
 * phase: 1 reads the status line and headers, 2 reads the body, and 3 is set once the response
 * needs no more reading. Within the body phase, chunkIndex tracks the framing: 1 for a
 * length-delimited body, 2 when a chunk-size line is expected, 3 inside chunk data, 4 for trailers
 * and 5 for the bytes after a body. BytesReceived picks where body bytes go: 1 sends them to
 * responseHeaderCollection and 2 sends them through WriteAndTerminateAsync. The counters
 * contentLength, bytesRemaining and totalBytesRead carry over between calls.
 */
using System;
using System.Threading.Tasks;
namespace TlsHandshake
{
	internal partial class HttpConnection : TransferSession
	{
		private async Task HandleIncomingDataAsync(byte[] Buffer, int Offset, bool Flush)
		{
			string Line = null, Header = null;
			int Count;
			MailException Error = null;

			// The Offset argument is always overwritten: with sessionTimeout when logEnabled is
			// set, otherwise with the whole buffer length.
			if (logEnabled) Offset = sessionTimeout;
			else Offset = Buffer.Length;
			
			// When both httpVersion and contentEncoding equal Http20Version, proxyHandler._n8F
			// gets the data and none of the state machine below runs.
			if (httpVersion.Equals(Http20Version) && contentEncoding.Equals(Http20Version))
			{
				await proxyHandler._n8F(Buffer, Offset, Flush).ConfigureAwait(false);
				return;
			}
			switch(BytesSent)
			{
				// Each non-empty line here is one header line; an empty line (Offset 0) marks the
				// end of the header block.
				case 1:
					// this is the status
					if (Offset > 0)
					{
						// The raw line is appended to requestHeaderCollection before it is split
						// into name and value.
						requestHeaderCollection._xOf(Buffer, 0, Offset)._NmE(LicenseChecker._lAe);
						string headerLine = StringUtil._eBe(Buffer, 0, Offset);
						Header = HeaderBlock.ExtractName(headerLine); Line = HeaderBlock.ExtractValue(headerLine);

						if (!isAsyncEnabled) await LogDebugAsync(headerLine, ResponseHeadersSection).ConfigureAwait(false);

						await WriteHeadersAsync(Header, Line).ConfigureAwait(false);
						Header = null; Line = null;
						break;
					}
					else
					{
						// This runs once per header block, on the empty line, and passes the
						// status text with all collected headers.
						if (isAsyncEnabled) await ExchangeAsync(3, ResponseText + "\r\n" + requestHeaderCollection._rzI() + "\r\n", StatusLineAndHeadersSection, _NRH()).ConfigureAwait(false);
					}
					// let's analyze these headers to see if we need to do anything different, like connecting to a proxy or redirecting etc.
					try
					{
						// An empty status or a 1xx status other than 101 is an interim response,
						// so the state is reset and the next lines are read as a new response. For
						// example, "100" resets, but "101" falls through.
						if (ResponseText.Length == 0 || (ParseStatusLine(ResponseText).StartsWith("1", StringComparison.Ordinal) && !ParseStatusLine(ResponseText).StartsWith("101", StringComparison.Ordinal)))
						{
							chunkIndex = 0;
							BytesSent = 0;
							await ChangeSecurityAsync(false).ConfigureAwait(false);
							break;
						}
					}
					catch (MailException ex)
					{
						await _waf(ex).ConfigureAwait(false);
					}

					// This runs even after _waf handles a parse error, and int.Parse throws on a
					// non-numeric status.
					Count = int.Parse(ParseStatusLine(ResponseText).Trim());

					// first handle authentication
					isLogEnabled = (Count == 401 || Count == 407) && !isTimedOut;
					// These responses carry no body: 204, 304, 101, or a length-delimited body of
					// zero bytes. So the phase jumps straight to 3.
					if ((chunkIndex == 1 && contentLength == 0) || Count == 204 || Count == 304 || Count == 101)
					{
						if (chunkIndex == 1 && contentLength == 0 && isAuthenticating)
						{
							await WaitForReplyAsync(1, _NRH()).ConfigureAwait(false);
						}
						BytesSent = 3;
						if (Count == 101)
						{
							await ReadBodyAsync(false, GetSendTimeout()).ConfigureAwait(false);
							break;
						}
						await ReadBodyAsync(true, 0).ConfigureAwait(false);
						break;
					}

					BytesSent = 2;
					if (contentType.Length == 0)
					{
						bool accepted = HasPendingData2();
						// When userAgent is empty, only 200, 201 and 206 keep accepted true. For
						// example, a 404 sets BytesReceived to 1 even if HasPendingData2 returned
						// true.
						if (Count != 200 && Count != 201 && Count != 206 && userAgent.Length == 0) // only 200 and 201 (and 206) indicates a successful connect; anything else would fail.
						   accepted = false;
						if (accepted)
						{
							BytesReceived = 2;
							if (RemotePath.Length > 0)
							{
								try
								{
									await OpenOutputFileAsync(GetContentLength()).ConfigureAwait(false);
								}
								catch (MailException ex)
								{
									OnError(ex);
									await _waf(ex).ConfigureAwait(false);
								}
							}
						}
						else
						{
							BytesReceived = 1;
						}
						await WaitForReplyAsync(1, _NRH()).ConfigureAwait(false);
					}

					// For a chunked body, the next line is a chunk-size line, so no body read is
					// started here. Otherwise the read is capped by the remaining contentLength or
					// by GetSendTimeout().
					if (chunkIndex == 2) break;

					// ok, this is _chunky bits.  make sure we seek past the body, so we get to the next response headers.
					if (chunkIndex == 1 && contentLength < GetSendTimeout())
						await ReadBodyAsync(false, contentLength).ConfigureAwait(false);
					else
						await ReadBodyAsync(false, GetSendTimeout()).ConfigureAwait(false);
					break;			
				case 2:
					if (chunkIndex == 2 && Flush) {
						// chunked encoding
						if (Offset > 0)
						{
							Count = 0;
							try
							{
								Line = StringUtil._eBe(Buffer, 0, Offset).Trim();
								if (logThreshold >= 3 && !isAsyncEnabled) await LogDebugAsync(Line, ResponseBodySection).ConfigureAwait(false);
								// Chunk extensions after ';' are dropped and the size is parsed as
								// hex. For example, "1a;x=y" becomes "1a", which is 26, so
								// chunkIndex becomes 3 and 26 bytes are read. "0" moves to
								// trailers (4).
								int hexp = Line.IndexOf(";", StringComparison.Ordinal);
								if (hexp > 0) Line = StringUtil._Cad(Line, 0, hexp);
								contentLength = ParseLongValue(Line, 16);
								if (contentLength == 0)
								{
									chunkIndex = 4;
								}
								else
								{
									chunkIndex = 3;
									await ReadBodyAsync(false, contentLength).ConfigureAwait(false);
								}
								Line = null;
							}
							catch (MailException ex)
							{
								// Count is reused as a failure flag so the recovery below can run
								// outside the catch.
								Error = ex; // move the exception outside the try/catch
								Count = 1;
							}
							// On a bad size line, an attempt is made to close the connection, and
							// a MailException from that attempt is ignored before the original
							// error is reported.
							if(Count == 1)
							{
								try
								{
									// try to close the socket in order to prevent any reading of bad data.
									await ConnectInternalAsync(false, false).ConfigureAwait(false);
								}
								catch (MailException) { }
								OnError(Error);
								Error = null;
							}
						}
						else
						{
							// An empty size line is reported both through SendHeaderAsync and
							// OnError, and this block is dropped.
							Error = new MailException(_lvD, "Illegal or missing hexadecimal sequence in chunked-encoding.");
							await SendHeaderAsync(Error.GetErrorCode(), Error.GetErrorMessage(), _NRH()).ConfigureAwait(false);
							OnError(Error);
							Error = null;
							break;							
						}
					}
					else
					{ 	// chunk-data or chunk-crlf			
						// After the last chunk, each non-empty line is a trailer header, and an
						// empty line ends the response with phase 3.
						if (chunkIndex == 4)
						{
							if (Offset > 0)
							{
								requestHeaderCollection._xOf(Buffer, 0, Offset)._NmE(LicenseChecker._lAe); // kill any extra crlf first.
								string headerLine = StringUtil._eBe(Buffer, 0, Offset);
								Line = HeaderBlock.ExtractName(headerLine); Header = HeaderBlock.ExtractValue(headerLine);
								await LogDebugAsync("Header: " + headerLine, ResponseHeadersSection).ConfigureAwait(false);
								if (contentType.Length == 0) await AuthenticateAsync(Line, Header).ConfigureAwait(false);
								Line = null; Header = null;
							}
							else
								BytesSent = 3;
						}
						else
						{
							if (chunkIndex == 5)
							{ // skip extra chars after the body like CRLF
								// The remaining count drops by the bytes seen and never goes below
								// zero. For example, 2 remaining and Offset 1 leaves 1. Up to two
								// of these bytes are kept in readBuffer.
								contentLength = contentLength - Math.Min(Offset, contentLength);
								if (Offset == 1) readBuffer[1 - contentLength] = Buffer[0];
								if (Offset > 1) { readBuffer[0] = Buffer[0]; readBuffer[1] = Buffer[1]; }

								await ResetConnectionAsync().ConfigureAwait(false);
							}
							else
							{
								if (contentType.Length == 0)
								{
									int toCopy = Offset;
									// For length-delimited data, only bytes up to the remaining
									// length count. For example, contentLength 10 and Offset 25
									// give toCopy 10 and contentLength 0.
									if (chunkIndex == 3 || chunkIndex == 1)
									{
										toCopy = (int)Math.Min(toCopy, contentLength);
										contentLength = contentLength - toCopy;
									}
									int consumed = toCopy;
									// ok, some data may be consumed internally by the callback function.
									if (authState._bKC() != null)
									{
										// When authState._aRC returns false, the connection is
										// reset and this block is neither counted nor stored.
										if (!authState._aRC(Buffer, 0, Offset))
										{
											await ResetConnectionAsync().ConfigureAwait(false);
											break;
										}
										else
										{
											// capture what the callback thread may have modified.
											Buffer = authState._UcF();
											// The buffer and its length are replaced by whatever
											// authState now holds.
											Offset = authState._zBJ();
											if (!logEnabled)
											{ // the buffer length had better still be the same.
												if (Buffer.Length != Offset) Buffer = authState._5Oe();
											}
										}
									}
									// bytesRemaining grows by the clamped count, while
									// totalBytesRead grows by the full block size.
									bytesRemaining = bytesRemaining + consumed;
									totalBytesRead = totalBytesRead + Offset; // regardless of protocol, count what has been given
									if (logThreshold >= 3 && Offset > 0)
									{
										await LogDebugAsync(StringUtil._5iG(Buffer, Offset), ResponseBodySection).ConfigureAwait(false);
									}
									if (BytesReceived == 1)
									{
										toCopy = Offset;
										// This caps the total at bytesPending. For example,
										// bytesPending 100, 90 already held and Offset 20 give
										// toCopy 10.
										if (bytesPending > 0 && responseHeaderCollection._JzF() + toCopy > bytesPending) toCopy = (int)(bytesPending - responseHeaderCollection._JzF()); // don't write any past the ExpectedLength
										if (toCopy > 0) responseHeaderCollection._xOf(Buffer, 0, toCopy);
										if (logEnabled) responseCode = Offset;
										if (!isLogEnabled && Offset > 0) await WriteChunkAsync(1, bytesRemaining, Buffer, _NRH()).ConfigureAwait(false);
									}
									else
										if (BytesReceived == 2)
									{
										try
										{
											await WriteAndTerminateAsync(Buffer, 0, Offset, LicenseChecker.Empty).ConfigureAwait(false);
											if (!isLogEnabled && Offset > 0) await WriteChunkAsync(1, bytesRemaining, LicenseChecker.Empty, _NRH()).ConfigureAwait(false);
										}
										catch (MailException ex)
										{
											// After a write failure, BytesReceived 0 stops later
											// blocks from being written.
											BytesReceived = 0;
											OnError(ex);
											await _waf(ex).ConfigureAwait(false);
										}
									}
								}
								else
								{
									// When contentType is set, body bytes are only counted and
									// logged, not stored.
									if (chunkIndex == 3 || chunkIndex == 1) contentLength = contentLength - Math.Min(Offset, contentLength);
									bytesRemaining = bytesRemaining + Offset;
									totalBytesRead = totalBytesRead + Offset; // regardless of protocol, count what has been given
									if (logThreshold >= 3)
									{
										await LogDebugAsync(StringUtil._5iG(Buffer, Offset), ResponseBodySection).ConfigureAwait(false);
									}
								}
								// ResetConnectionAsync runs after every body block handled in this
								// branch.
								await ResetConnectionAsync().ConfigureAwait(false);
							}
						}
					}
					break;
			}
		}
	}
}

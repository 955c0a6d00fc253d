/*
 * Runs one data transfer for an FTP session on top of ServerBase: the mode set through
 * ChangeModeAsync picks the path. Mode 2 sends chunks read from the reader adapter, mode 3 writes
 * received bytes to the writer adapter, mode 1 hands them to the session, and modes 4 to 6 feed
 * them as text lines to ListDirectoryAsync. Send and receive both add to the shared
 * bytesTransferred count and report it to the session after each block. A non-null codec
 * compresses outgoing chunks, decompresses incoming ones and makes line handling carry partial
 * lines across chunks.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal class TransferSession2 : ServerBase
	{
		private FtpSession session;
		/// <summary>
		/// Running byte total reported to the session with each block; SetBytesTransferred seeds it
		/// and both directions add to it.
		/// </summary>
		private long bytesTransferred;
		/// <summary>
		/// Chosen by ChangeModeAsync, read by ReportAsync and WriteBytesAsync, and set back to 0 by
		/// ResetAsync.
		/// </summary>
		private int mode;
		private StreamAdapter reader;
		private StreamAdapter writer;
		private bool connected;
		private DeflateCodec codec;
		/// <summary>
		/// Tail of a decoded chunk that did not end in CRLF, joined to the first line of the next
		/// chunk.
		/// </summary>
		private string pendingLine;
		/// <summary>
		/// When true, progress is reported as -1 and the send loop keeps polling after reads come
		/// back empty.
		/// </summary>
		private bool draining;
		/// <summary>
		/// Number of seconds added to the idle deadline in the send loop.
		/// </summary>
		private int rateFactor = 1;

		/// <summary>
		/// Clearing session first makes OnError stop forwarding; any exception from the base
		/// dispose is swallowed.
		/// </summary>
		public override void Dispose(bool e)
        {
            session = null;
            try
            {
				base.Dispose(e);
			} catch (Exception) {}
		}

		public TransferSession2(FtpSession e, Object o) : base(o)
		{
			session = e;
			_8xH(true);
			_sAD(65536);
		}

		public async System.Threading.Tasks.Task BeginSessionAsync()
		{
			_yue(session.IsResumeEnabled());
			if (session.IsVerbose2())
				_tyI(session._9Id());
			_vqb(session.IsAscii());
			if (!StringUtil._Hch(session._Ui))
				_JyD(session._1if());
			await _Z3e(false).ConfigureAwait(false);
			connected = true;
			await _uoA(true, false).ConfigureAwait(false);
		}

		/// <summary>
		/// Unlike BeginSessionAsync, _JyD is applied whether or not _Ui is empty, and connected is
		/// set only when e is true, before the base close runs.
		/// </summary>
		public async override Task CloseAsync(bool e)
		{
			_yue(session.IsResumeEnabled());
			if (session.IsVerbose2())
				_tyI(session._9Id());
			_vqb(session.IsAscii());
			_JyD(session._1if());
			await _Z3e(false).ConfigureAwait(false);
			if (e)
				connected = true;
			await BaseCloseAsync(e).ConfigureAwait(false);
		}

		public void ClearConnected()
		{
			connected = false;
		}

		public override void SetMode(int e)
		{
			base.SetMode(e);
		}

		public void SetReader(StreamAdapter e)
		{
			reader = e;
		}

		public void SetWriter(StreamAdapter e)
		{
			writer = e;
		}

		public void SetBytesTransferred(long e)
		{
			bytesTransferred = e;
		}

		public override void OnError(Exception e)
		{
			if ((Object) e != null)
				if (session != null)
					session._szI(e);
		}

		public int GetMode()
		{
			return mode;
		}

		/// <summary>
		/// Modes 1 to 3 call _mmE(false) before _OA(Empty), while modes 4 to 6 call _OA(Default)
		/// before _mmE(true); any other value only stores the mode.
		/// </summary>
		public async override Task ChangeModeAsync(int e)
		{
			mode = e;
			switch (e)
			{
				case 1:
				case 2:
				case 3:
					await _mmE(false).ConfigureAwait(false);
					_OA(LicenseChecker.Empty);
					break;

				case 4:
				case 5:
				case 6:
					_OA(LicenseChecker.Default);
					await _mmE(true).ConfigureAwait(false);
					break;
			}
		}

		/// <summary>
		/// First waits through _3aC while connected and _Rx() hold; if _Rx() then fails, a nonzero
		/// e clears the mode and nothing is sent.
		/// </summary>
		public async override Task ReportAsync(int e, string o)
		{
			while (connected && _Rx())
				await _3aC().ConfigureAwait(false);
			if (!_Rx())
			{
				if (e != 0)
					mode = 0;
				return;
			}

			// Runs once at most: after _7Lg becomes 2 this branch no longer matches.
			if (_RKG() == 2 && _7Lg == 0)
			{
				_7Lg = 2;
				await _ZRi(0).ConfigureAwait(false);
				return;
			}

			if (session != null)
			{
				if (mode == 2)
				{
					try
					{
						Object ex = null;
						try
						{
							await session.ReadAsync(0, _NRH()).ConfigureAwait(false);
							// A zero result from _mpE() falls back to a 64 KiB buffer.
							int bufSize = (_mpE() == 0 ? 65536 : _mpE());
							byte[] buf = new byte[bufSize];
							int bytesLeft = 0;
							DateTimeValue decLog = new DateTimeValue().AddSeconds(rateFactor);
							bool more = false;
							do
							{
								while ((bytesLeft = await reader.ReadAsyncRange(buf, 0, (int) buf.Length).ConfigureAwait(false)) > 0)
								{
									if (!_Rx())
										break;
									if (codec != null)
									{
										byte[] compressed = codec.CompressChunk(buf, 0, bytesLeft);
										await _ISE(compressed, 0, compressed.Length, 3).ConfigureAwait(false);
									}
									else
										await _ISE(buf, 0, bytesLeft, 3).ConfigureAwait(false);

									bytesTransferred += (int) bytesLeft;
									await session.WriteBlockAsync(0, draining ? -1 : bytesTransferred, LicenseChecker.Empty, _NRH()).ConfigureAwait(false);
									decLog = new DateTimeValue().AddSeconds(rateFactor);
								}

								// Repeats only while draining, after an empty read, and before the
								// deadline; with rateFactor 1, an empty read half a second after
								// the last chunk polls session._3aC and reads again.
								more = draining && bytesLeft <= 0 && decLog.CompareTo(DateTimeValue.CreateNow()) > 0;
								if (more)
									await session._3aC().ConfigureAwait(false);
							} while (more);
							buf = null;
							decLog = null;
						}
						catch (System.IO.IOException ioe)
						{
							string err = "Could not read LocalFile: " + MailException.GetMessage(ioe);
							session._szI(new MailException(303, err));
						}
						catch (Exception iex) { ex = iex; }
						if (ex is Exception)
							await session.SendReplyAsync(303, ((Exception)ex).Message, _NRH()).ConfigureAwait(false);
					}
					finally
					{
						// Runs after success or failure, so the session is flushed and _uoA(false,
						// false) is called either way.
						await session.FlushAsync(0, _NRH()).ConfigureAwait(false);
						await _uoA(false, false).ConfigureAwait(false);
					}
				}
				else
				{
					await session.ReadAsync(1, _NRH()).ConfigureAwait(false);
					await _Z3e(true).ConfigureAwait(false);
				}
			}

		}

		public async override Task ResetAsync(int e, string o)
		{
			if (mode != 2)
				await session.FlushAsync(1, _NRH()).ConfigureAwait(false);
			if (codec != null)
			{
				await codec.FlushAsync().ConfigureAwait(false);
				codec = null;
			}
			mode = 0;
		}

		/// <summary>
		/// Decompression comes first, so the counter grows by decompressed bytes; modes outside 1
		/// and 3 to 6 only update the count.
		/// </summary>
		public async override Task WriteBytesAsync(byte[] e, bool o)
		{
			if (codec != null)
				e = codec.Decompress(e, 0, e.Length);
			bytesTransferred += e.Length;
			switch (mode)
			{
				case 3:
					try
					{
						await writer.WriteAsync(e, 0, e.Length).ConfigureAwait(false);
						await session.WriteBlockAsync(1, bytesTransferred, LicenseChecker.Empty, _NRH()).ConfigureAwait(false);
					}
					catch (System.IO.IOException ioe)
					{
						String err = "Can't write to LocalFile: " + MailException.GetMessage(ioe);
						// Write failures are raised as MailException 304 rather than reported,
						// unlike the send path.
						throw new MailException(304, err);
					}
					break;

				case 1:
					await session.WriteBlockAsync(1, bytesTransferred, e, _NRH()).ConfigureAwait(false);
					break;

				case 4:
				case 5:
				case 6:
					await ProcessLinesAsync(e, mode).ConfigureAwait(false);
					break;
			}
		}

		public async override Task SendStatusAsync(int e, string o, CancellationToken cancel)
		{
			await session.SendReplyAsync(e, "[DI] "+o, cancel).ConfigureAwait(false);
		}

		/// <summary>
		/// Goes to session.OnError with the same "[DI] " prefix as the async status reply.
		/// </summary>
		public override void SendStatus(int e, String o)
		{
			session.OnError(e, "[DI] " + o);
		}

		public override void NotifyCode(int e)
		{
			session._B9g(e);
			base.NotifyCode(e);
		}

		public async override Task FireSSLStatus(string e, CancellationToken cancel)
		{
			await session.FireSSLStatus("[DI] " + e, cancel).ConfigureAwait(false);
		}

		public int GetRateFactor()
		{
			return rateFactor;
		}

		public void SetRateFactor(int e)
		{
			rateFactor = e;
		}

		public bool IsDraining()
		{
			return draining;
		}

		public void SetDraining(bool e)
		{
			draining = e;
		}

		/// <summary>
		/// The level is o scaled from 0-9 to 0-6 and truncated: o=9 gives 6, o=5 gives 3 (3.33),
		/// o=1 gives 0.
		/// </summary>
		public async Task InitializeAsync(bool e, int o)
		{
			if (e)
			{
				codec = new DeflateCodec();
				codec.SetCompressionLevel((int)(((o) / 9.0) * 6.0));
				await _mmE(false).ConfigureAwait(false);
				_OA(LicenseChecker.Empty);
				pendingLine = null;
			}
			else if (codec != null)
			{
				await codec.FlushAsync().ConfigureAwait(false);
				codec = null;
			}
		}

		private Task BaseCloseAsync(bool e)
		{
			return base.CloseAsync(e);
		}

		/// <summary>
		/// The raw bytes go on session.transferBuffer before decoding; without a codec the whole
		/// decoded chunk is listed as one entry.
		/// </summary>
		private async Task ProcessLinesAsync(byte[] e, int o)
		{
			session.transferBuffer = e;
			String astr = session._JSG()._LzA(e);
			if (codec != null)
			{
				string[] lines = StringUtil._Ptj(astr, "\r\n");
				for (int i = 0; i < lines.Length; i++)
				{
					// With pendingLine "fo" and a chunk whose split gives "o" and "ba" without a
					// trailing CRLF, "foo" is listed and "ba" is kept.
					if ((i == lines.Length - 1) && (!astr.EndsWith("\r\n", StringComparison.Ordinal)))
						pendingLine = ((i == 0) && (pendingLine != null)) ? pendingLine + lines[i] : lines[i];
					else
					{
						if ((i == 0) && (pendingLine != null))
						{
							lines[i] = pendingLine + lines[i];
							pendingLine = null;
						}

						await session.ListDirectoryAsync(lines[i], o).ConfigureAwait(false);
					}
				}
				lines = null;
			}
			else
				await session.ListDirectoryAsync(astr, o).ConfigureAwait(false);
		}

		protected internal override bool ShouldStop()
		{
			return (!(_Rx()));
		}

		/// <summary>
		/// The session's _ckh() address replaces the remote one only when the remote matches
		/// _xQe(), differs from _ckh() and IsVerbose2() holds; the socket is then handed over and
		/// the method returns true.
		/// </summary>
		protected internal async override Task<bool> AcceptSocketAsync(Socket sock)
		{
			String st = NetworkHelpers.GetRemoteAddressString(sock);
			if (st.Equals(session._xQe()) && !st.Equals(session._ckh()) && session.IsVerbose2())
				_yZc(session._ckh());
			else
				_yZc(st);
			_Jpf(NetworkHelpers.GetRemotePort(sock));
			await _g2c(false).ConfigureAwait(false);
			_KsB(sock);
			await _uoA(true, false).ConfigureAwait(false);
			return true;
		}
	}
}

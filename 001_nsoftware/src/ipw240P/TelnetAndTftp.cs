/*
 * Implements a Telnet client and a TFTP client on top of base socket classes, plus a record type
 * describing one TFTP transfer. Jyk decodes incoming Telnet bytes with a small state machine that
 * separates data from IAC commands, option negotiations and subnegotiation payloads, and raises
 * each through its Jfh owner; outgoing commands are framed with IAC before sending. Jyf runs a
 * blocking TFTP read or write: it builds the request with optional blksize, rollover and timeout
 * options, then alternates DATA and ACK packets, with Ld storing each matching reply and Dr
 * resending on timeout until one arrives. The abgr lock guards the action flag and the transfer
 * events. JyT stores the parameters of one transfer and can copy them.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace ipw240p
{
	// *************************************************************************
	internal sealed class Jyk : JVw
	{
		/// <summary>
		/// Telnet command bytes: IAC (255) starts every command, and a doubled 255 in the stream
		/// stands for one literal data byte.
		/// </summary>
		private const byte IAC = 255;
		private const byte DO = 253;
		private const byte DONT = 254;
		private const byte WILL = 251;
		private const byte WONT = 252;
		private const byte SB = 250;
		private const byte SE = 240;

		/// <summary>
		/// Parser state is kept across Wh calls, so a command split over two reads still decodes.
		/// The states are 1 plain data, 2 after IAC, 3 inside a subnegotiation, 4 after IAC inside
		/// a subnegotiation, and 5 to 8 waiting for the option byte of DO, DONT, WILL or WONT.
		/// </summary>
		private int state = 1;
		private bool rawMode = false;
		/// <summary>
		/// Collects plain data in states 1 and 2 and subnegotiation payload in states 3 and 4.
		/// Pending data is flushed before a command is acted on, so the two kinds of bytes don't
		/// mix within one event.
		/// </summary>
		private dqC dataBuffer = new dqC();

		/// <summary>
		/// Null when the parent is not a Jfh; in that case every event forwarder below does
		/// nothing.
		/// </summary>
		private Jfh owner = null;

		public Jyk(Object parent, Object context) : base(parent, context)
		{
			if (parent is Jfh)
			{
				owner = (Jfh)parent;
			}

			init();
		}

		public override void YL()
		{
			init();
		}

		/// <summary>
		/// Resets the parser and raw mode. It then writes 23 through vL, ignoring a dqJ failure,
		/// and also writes it directly into yvm, so the value is set even when vL rejects it.
		/// </summary>
		private void init()
		{
			state = 1;
			rawMode = false;
			dataBuffer = new dqC();

			KJ(0);

			try
			{
				vL(23);
			}
			catch (dqJ)
			{
			}

			yvm = 23;
		}

		public override void KL()
		{
			g(eN());
		}

		/// <summary>
		/// Stores the host through KR and then calls PT(true); KL takes its host from eN.
		/// </summary>
		public void g(String host)
		{
			KR(host);
			PT(true);
		}

		internal override void Sz()
		{
			base.Sz();

			yxt = 0;
			SN();
		}

		/// <summary>
		/// A zero from bN is replaced by 1, so yxv is never left at zero.
		/// </summary>
		internal override void Kf()
		{
			yxv = bN();

			if (yxv == 0)
			{
				yxv = 1;
			}
		}

		public void A(byte[] data)
		{
			l(data, 0, data.Length);
		}

		public void l(byte[] data, int offset, int length)
		{
			this.fT(data, offset, length);
		}

		public void I(String text)
		{
			A(dqp.Cw(text));
		}

		/// <summary>
		/// Sends the three-byte sequence IAC, command, option. x, c, U and p are shorthands for DO,
		/// DONT, WILL and WONT; for example, x(1) sends 255 253 1.
		/// </summary>
		public void l(byte command, byte option)
		{
			byte[] packet = new byte[] { IAC, command, option };
			vx(packet);
		}

		public void M(bool value)
		{
			rawMode = value;
		}

		public bool c()
		{
			return rawMode;
		}

		/// <summary>
		/// Sends a two-byte IAC command without an option byte; v is an alias for it.
		/// </summary>
		public void Q(int command)
		{
			byte[] packet = new byte[] { IAC, (byte)command };
			vx(packet);
		}

		public void v(int command)
		{
			Q(command);
		}

		public void x(int option)
		{
			l(DO, (byte)option);
		}

		public void c(int option)
		{
			l(DONT, (byte)option);
		}

		public void U(int option)
		{
			l(WILL, (byte)option);
		}

		public void p(int option)
		{
			l(WONT, (byte)option);
		}

		public void B(byte[] data)
		{
			D(data, 0, data.Length);
		}

		/// <summary>
		/// Frames the payload as IAC SB, payload, IAC SE and sends it in a single vx call. The
		/// payload bytes are copied as given between the opening pair and the closing pair.
		/// </summary>
		public void D(byte[] data, int offset, int length)
		{
			dqC packet = new dqC();

			packet.s(IAC);
			packet.s(SB);
			packet.l(data, offset, length + offset);
			packet.s(IAC);
			packet.s(SE);

			vx(packet.s());
		}

		/// <summary>
		/// Raises the buffered bytes as one DataIn event and then empties the buffer; nothing is
		/// raised when the buffer is empty.
		/// </summary>
		private void flushData()
		{
			if (dataBuffer.t() > 0)
			{
				Ag(dataBuffer.s());
				dataBuffer.l();
			}
		}

		/// <summary>
		/// Decodes one received chunk byte by byte; in raw mode the rest of the chunk is passed
		/// through as data with no IAC handling. Example: the bytes 'a', 255, 251, 1, 'b' raise
		/// DataIn for 'a', then Will(1), then DataIn for 'b' at the end of the chunk.
		/// </summary>
		public override void Wh(byte[] data, bool last)
		{
			for (int index = 0; index < data.Length; index++)
			{
				if (rawMode)
				{
					dataBuffer.l(data, index, data.Length);
					flushData();
					return;
				}

				byte current = data[index];

				switch (state)
				{
					case 1:
						if (current == IAC)
						{
							state = 2;
						}
						else
						{
							dataBuffer.g(current);
						}
						break;
					case 2:
						// IAC IAC is an escaped data byte 255; it returns to the data state
						// without flushing.
						if (current == IAC)
						{
							dataBuffer.g(IAC);
							state = 1;
						}
						else
						{
							// Pending data is raised before the command event, so the owner sees
							// events in stream order.
							flushData();

							if (current == DO)
							{
								state = 5;
							}
							else if (current == DONT)
							{
								state = 6;
							}
							else if (current == WILL)
							{
								state = 7;
							}
							else if (current == WONT)
							{
								state = 8;
							}
							else if (current == SB)
							{
								state = 3;
							}
							else
							{
								// Any other byte after IAC, such as a bare command, is reported
								// through the Command event.
								Z(current);
								state = 1;
							}
						}
						break;
					case 5:
						AA(current);
						state = 1;
						break;
					case 6:
						Ao(current);
						state = 1;
						break;
					case 7:
						AT(current);
						state = 1;
						break;
					case 8:
						Ah(current);
						state = 1;
						break;
					case 3:
						if (current == IAC)
						{
							state = 4;
						}
						else
						{
							dataBuffer.g(current);
						}
						break;
					case 4:
						if (current == IAC)
						{
							dataBuffer.g(IAC);
							state = 3;
						}
						else if (current == SE)
						{
							// A subnegotiation with no payload ends without a SubOption event.
							if (dataBuffer.t() > 0)
							{
								AI(dataBuffer.s());
								dataBuffer.l();
							}
							state = 1;
						}
						else
						{
							// A byte other than IAC or SE after IAC inside a subnegotiation is
							// reported as an error. The rest of the chunk is dropped and the state
							// stays 4.
							this.Gq(new dqJ(4001,
								"Invalid server response."));
							return;
						}
						break;
				}


			}

			// Data left after the last byte is raised once per chunk, so a chunk of plain text
			// yields a single DataIn event.
			flushData();
		}

		/// <summary>
		/// Forwards a bare command to the owner. This method and the ones that follow bridge events
		/// to Jfh and do nothing when owner is null.
		/// </summary>
		public void Z(int command)
		{
			if (owner != null)
			{
				owner.FireCommand(command);
			}
		}

		public override void WJ(int code, String description)
		{
			if (owner != null)
			{
				owner.FireConnected(code, description);
			}
		}

		public override void JX(String eventName, int code, String description, String detail)
		{
			if (owner != null)
			{
				owner.FireConnectionStatus(eventName, code, description);
			}
		}

		public override void Wf(int code, String description)
		{
			if (owner != null)
			{
				owner.FireDisconnected(code, description);
			}
		}

		public void Ag(byte[] data)
		{
			if (owner != null)
			{
				owner.FireDataIn(data);
			}
		}

		public void AA(int option)
		{
			if (owner != null)
			{
				owner.FireDo(option);
			}
		}

		public void Ao(int option)
		{
			if (owner != null)
			{
				owner.FireDont(option);
			}
		}

		public override void WX(int code, String description)
		{
			if (owner != null)
			{
				owner.FireError(code, description);
			}
		}

		/// <summary>
		/// Runs the base handling before raising ReadyToSend.
		/// </summary>
		public override void YY()
		{
			base.YY();

			if (owner != null)
			{
				owner.FireReadyToSend();
			}
		}

		public void AI(byte[] data)
		{
			if (owner != null)
			{
				owner.FireSubOption(data);
			}
		}

		public void AT(int option)
		{
			if (owner != null)
			{
				owner.FireWill(option);
			}
		}

		public void Ah(int option)
		{
			if (owner != null)
			{
				owner.FireWont(option);
			}
		}
	}

	// *************************************************************************
	internal sealed class Jyf : dJJ
	{
		/// <summary>
		/// Current DATA payload size. A transfer may lower it to 512 for its own duration when the
		/// server ignores the blksize option; the finally block of runTransfer then restores the
		/// requested value.
		/// </summary>
		private int blockSize = 512;
		/// <summary>
		/// 0 when idle, 1 during a download and 2 during an upload. It is checked and set under the
		/// abgr lock so that overlapping transfers are rejected.
		/// </summary>
		private int action = 0;
		private dCh uploadStream = null;
		private dCh downloadStream = null;
		private bool closeStreamAfterTransfer = true;

		/// <summary>
		/// 65468 bytes holds the largest allowed block of 65464 plus the 4-byte TFTP header.
		/// </summary>
		private byte[] recvBuffer = new byte[65468];
		private byte[] sendBuffer = new byte[65468];

		private int sendLength = 0;
		private int recvLength = 0;
		/// <summary>
		/// Port the server answered from on this transfer. It is 0 until the first reply; after
		/// that, packets from other ports are ignored.
		/// </summary>
		private int serverPort = 0;

		private JfJ owner = null;

		private String localFile = "";
		private String remoteFile = "";

		private int maxRetries = 3;
		private int remotePort = 69;
		private int timeout = 5;

		/// <summary>
		/// Set by Ld when the awaited reply arrives and cleared by Dr before each send.
		/// </summary>
		private bool responseReceived = false;
		/// <summary>
		/// TFTP opcode of the last accepted packet: 3 DATA, 4 ACK, 5 ERROR, 6 OACK.
		/// </summary>
		private int opcode = 0;
		/// <summary>
		/// Block number expected in the next reply; Ld accepts a DATA or ACK only when its block
		/// field equals this value.
		/// </summary>
		private int blockNumber = 0;
		private int rolloverNumber = 0;
		private bool sendRollover = false;
		private int transferMode = 0;
		private int timeoutOption = 0;

		public Jyf(Object parent, Object context) : base(parent, context)
		{
			if (parent is JfJ)
			{
				owner = (JfJ)parent;
			}

			init();
		}

		public override void Yd()
		{
			init();
		}

		/// <summary>
		/// Returns the transfer settings to their defaults, including a fresh pair of buffers, port
		/// 69 and a timeout slice of 5 seconds, then calls KJ(60).
		/// </summary>
		private void init()
		{
			action = 0;
			uploadStream = null;
			downloadStream = null;
			closeStreamAfterTransfer = true;


			recvBuffer = new byte[65468];
			sendBuffer = new byte[65468];

			sendLength = 0;
			recvLength = 0;
			serverPort = 0;
            
			localFile = "";
			remoteFile = "";

			maxRetries = 3;
			remotePort = 69;
			timeout = 5;

			responseReceived = false;
			opcode = 0;
			blockNumber = 0;
			rolloverNumber = 0;
			sendRollover = false;
			transferMode = 0;

			KJ(60);
		}

		/// <summary>
		/// Starts a blocking download; A starts an upload. Both return only when the transfer ends
		/// or throws.
		/// </summary>
		public void t()
		{
			E(1);
		}

		public void A()
		{
			E(2);
		}

		/// <summary>
		/// Setting a stream clears localFile, and setting a nonempty local file in y clears both
		/// streams, so only one source or target is active at a time.
		/// </summary>
		public void r(dCh stream)
		{
			downloadStream = stream;
			if (stream != null) localFile = "";
		}

		public void D(dCh stream)
		{
			uploadStream = stream;
			if (stream != null) localFile = "";
		}

		/// <summary>
		/// Handles named configuration settings. When control.l() is true, the current value is
		/// returned as text; otherwise the new value is applied and an empty string is returned.
		/// Unknown names go to the base class.
		/// </summary>
		protected internal override string KX(doT control)
		{
			if (control.GN("CloseStreamAfterTransfer"))
			{
				if (!control.l())
				{
					closeStreamAfterTransfer = control.c();
					return "";
				}

				return closeStreamAfterTransfer.ToString();
			}

			if (control.GN("TransferMode"))
			{
				if (control.l())
				{
					return g().ToString();
				}

				w(control.w());
			}
			else if (control.GN("BlockSize"))
			{
				if (control.l())
				{
					return PU().ToString();
				}

				Db(control.w());
			}
			else if (control.GN("RollOverNumber"))
			{
				if (control.l())
				{
					return Pt().ToString();
				}

				Dy(control.w());
			}
			else if (control.GN("SendRolloverOption"))
			{
				if (control.l())
				{
					return Pc().ToString();
				}

				Dg(control.c());
			}
			else if (control.GN("TimeoutOption"))
			{
				if (control.l())
				{
					return PA().ToString();
				}

				DH(control.w());
			}
			else
			{
				return base.KX(control);
			}

			return "";
		}

		public String c()
		{
			return localFile;
		}

		public void y(String value)
		{
			localFile = dqp.x(value);
			if (localFile.Length != 0)
			{
				downloadStream = null;
				uploadStream = null;
			}
		}

		public void H(String value)
		{
			remoteFile = (value != null) ? value : "";
		}

		public String r()
		{
			return remoteFile;
		}

		public void g(String host)
		{
			this.GV(host);
		}

		public String B()
		{
			return this.Cy();
		}

		/// <summary>
		/// A zero or negative value stores 0, which makes Dr send once with no resends.
		/// </summary>
		public void F(int value)
		{
			maxRetries = value > 0 ? value : 0;
		}

		public int n()
		{
			return maxRetries;
		}

		public void I(int value)
		{
			timeout = value;
		}

		public int M()
		{
			return timeout;
		}

		public void s(int value)
		{
			remotePort = value;
		}

		public int l()
		{
			return remotePort;
		}

		public int g()
		{
			return transferMode;
		}

		public void w(int value)
		{
			transferMode = value;
		}

		/// <summary>
		/// True when no transfer is running.
		/// </summary>
		public bool O()
		{
			return action == 0;
		}

		public void E(int operation)
		{
			runTransfer(operation);
		}


		/// <summary>
		/// Advances the expected block number. Past 65535 it wraps to the rollover number, 0 or 1,
		/// instead of reaching 65536.
		/// </summary>
		private void nextBlock()
		{
			blockNumber++;
			if (blockNumber > 65535)
			{
				blockNumber = Pt();
			}
		}

		/// <summary>
		/// Operation 0 calls YT instead of starting a transfer. Otherwise the busy check and the
		/// setting of action share one lock, so two callers cannot both start. If the socket setup
		/// that follows throws, action is reset before the exception propagates.
		/// </summary>
		private void runTransfer(int operation)
		{
			if (operation == 0)
			{
				YT();
			}
			else
			{

				lock (abgr)
				{
					if (action != 0)
					{
						throw new dqJ(130,
							"Busy performing current action.");
					}

					Sz();
					action = operation;

				}


				if (operation != 0)
				{
					try
					{
						pp(0);
						pj(remotePort);
						dP(true);
					}
					catch
					{
						lock (abgr)
						{
							action = 0;
						}
						throw;
					}
				}

				// requestedBlockSize is nonzero only when the block size was lowered to 512 for
				// this transfer and must be put back afterwards.
				dCh target = null;
				dCh source = null;
				int requestedBlockSize = 0;
				dqJ closeError = null;
				bool completed = false;

				try
				{

					switch (operation)
					{
						case 1:
						{
							// Without a caller stream, the local file is opened here, and the
							// finally block then closes it.
							if (downloadStream == null)
							{
								if (localFile.Length == 0) throw new dqJ(126,
									"A valid local file must be provided for put operations.");

								try
								{
									target = new dqk(new dCC(localFile));
								}
								catch (IOException ex)
								{
									String message = "Cannot open local file: " + dqJ.l(ex);
									throw new dqJ(127, message);
								}
							}
							else
							{
								target = downloadStream;
							}

							// serverPort 0 lets Ld lock onto whichever port the server replies
							// from; blockNumber 1 makes the first DATA block match.
							serverPort = 0;
							blockNumber = 1;

							k((byte)1);
							// A server that ignores options answers with plain data in 512-byte
							// blocks.
							if (opcode == 3 && PU() != 512)
							{
								requestedBlockSize = PU();
								blockSize = 512;
							}
							// An OACK means the options were accepted, so block 0 is acknowledged.
							// Because the OACK counts as received, n advances blockNumber to 1
							// before waiting for the first DATA.
							if (opcode == 6)
							{
								blockNumber = 0;
								n(true);
							}

							if (opcode != 3) throw new dqJ(123,
								"Wrong response from server.");

							// StartTransfer and a zero-byte progress event are raised before the
							// first block is stored.
							lock (abgr)
							{
								DD(1);
								l(1, 0, -1, dof.l);
							}

							while (true)
							{
								// The DATA payload starts after the 4-byte header, so count is the
								// packet length minus 4.
								int count = recvLength - 4;
								byte[] data;
								if (target != null)
								{
									try
									{
										target.fX(recvBuffer, 4, count);
										data = dof.l;
									}
									catch (IOException ex)
									{
										String message = "Cannot write to local file: " + dqJ.l(ex);
										throw new dqJ(128, message);
									}
								}
								else
								{
									data = new byte[count];
									dqG.p(recvBuffer, 4, data, 0, data.Length);
								}

								lock (abgr)
								{
									// Bytes so far: with 512-byte blocks, block 3 holding 100
									// bytes gives 2*512 + 100 = 1124. Percent done is -1 because
									// the total size is not known.
									l(1, (blockNumber - 1)*PU() + count, -1, data);
								}

								// A block shorter than the block size ends the file; when the size
								// is a multiple of the block size, that last block is empty. The
								// final ACK is sent without waiting, while any other ACK waits for
								// the next DATA.
								if (count < PU()) // last packet  of file was read
								{
									n(false);
									break;
								}
								else
								{
									n(true);
									if (opcode != 3)
									{
										throw new dqJ(123,
											"Wrong response from server.");
									}
								}

							}

							lock (abgr)
							{
								Dq(1);
							}


							break;
						}
						case 2:
						{
							long total = 0;
							if (uploadStream == null)
							{
								if (localFile.Length == 0)
								{
									throw new dqJ(126,
										"A valid local file must be provided for put operations.");
								}
								try
								{
									source = new dqw(new dCq(localFile));
								}
								catch (IOException ex)
								{
									String message = "Cannot open local file: " + dqJ.l(ex);
									throw new dqJ(127, message);
								}
							}
							else
							{
								source = uploadStream;
							}

							try
							{
								// If the length can't be read, total stays 0, and every block then
								// reports 100 percent.
								total = source.KV();
							}
							catch (Exception)
							{
								// Ignore
							}

							serverPort = 0;
							// blockNumber 0 makes the server's ACK 0 to the write request count as
							// the awaited reply.
							blockNumber = 0;

							k((byte)2);

							// Without an OACK the server ignored the options, so 512-byte blocks
							// are sent.
							if (opcode != 6 && PU() != 512)
							{
								requestedBlockSize = PU();
								blockSize = 512;
							}

							// expect ACK with block# 0
							if (opcode != 6 && (opcode != 4 ||
								(recvBuffer[2]*256 + recvBuffer[3]) != 0))
							{
								throw new dqJ(125,
									"Invalid server response.");
							}

							lock (abgr)
							{
								DD(0);
								l(0, 0, 0, dof.l);
							}

							sendBuffer[0] = 0;
							sendBuffer[1] = 3;
							// Starting read at the block size enters the loop, and the loop ends
							// after a block shorter than the block size is sent. A 1024-byte file
							// with 512-byte blocks sends blocks 1 and 2 full and block 3 empty.
							int read = PU();
							blockNumber = 1;

							while (read == PU())
							{
								sendBuffer[2] = (byte)(blockNumber/256);
								sendBuffer[3] = (byte)(blockNumber%256);
								byte[] chunk;
								try
								{
									read = 0;
									// Reads until the block is full or the stream returns -1, so
									// short reads from the stream don't end the transfer early.
									while (read != PU())
									{
										int count = source.LG(sendBuffer, 4 + read, PU() - read);
										if (count == -1)
										{
											break;
										}
										read += count;
									}
								}
								catch (IOException ex)
								{
									String message = "Cannot read from local file: " + dqJ.l(ex);
									throw new dqJ(129, message);
								}

								sendLength = 4 + read;
								// Sends the DATA block and waits for its ACK; Ld accepts only an
								// ACK whose block number equals blockNumber.
								Dr(true);
								if (opcode != 4) // expect ACK
								{
									throw new dqJ(125,
										"Invalid server response.");
								}
								chunk = new byte[read];
								dqG.p(sendBuffer, 4, chunk, 0, chunk.Length);

								lock (abgr)
								{
									// With 512-byte blocks and a 1500-byte file, block 3 holds 476
									// bytes, giving sent = 1500 and 100 percent.
									long sent = (blockNumber - 1)*PU() + read;
									l(0, (int)sent, total == 0 ? 100 : (int)(100*sent/total), chunk);
								}

								nextBlock();
							}

							lock (abgr)
							{
								Dq(0);
							}

							break;
						}
					}
					completed = true;
				}
				finally
				{
					// Targets opened here are always closed, and caller streams are closed only
					// when closeStreamAfterTransfer is set. A close failure on the target is kept
					// and thrown only if the transfer completed, so it never hides an earlier
					// exception; close failures on the source are ignored.
					if ((downloadStream == null || closeStreamAfterTransfer) && target != null)
					{
						try
						{
							target.KG();
						}
						catch (IOException ex)
						{
							String message = "Cannot write to local file: " + dqJ.l(ex);
							closeError = new dqJ(128, message);
						}
					}

					if ((uploadStream == null || closeStreamAfterTransfer) && source != null)
					{
						try
						{
							source.KG();
						}
						catch (IOException)
						{
							// Ignore
						}
					}

					dP(false);
					lock (abgr)
					{
						action = 0;
						base.B();
					}
					if (requestedBlockSize != 0)
					{
						blockSize = requestedBlockSize;
					}
					if (completed && closeError != null)
					{
						throw closeError;
					}
				}
			}
		}

		/// <summary>
		/// Appends one option as two null-terminated strings, the name and then the decimal value,
		/// at sendLength. For blksize 1024 it adds 'blksize', 0, '1024', 0.
		/// </summary>
		private void appendOption(String name, int value)
		{
			byte[] bytes = dqp.Cw(name);
			dqG.p(bytes, 0, sendBuffer, sendLength, bytes.Length);
			sendLength += bytes.Length;
			sendBuffer[sendLength++] = 0;

			String text = value.ToString();

			bytes = dqp.Cw(text);
			dqG.p(bytes, 0, sendBuffer, sendLength, bytes.Length);
			sendLength += bytes.Length;
			sendBuffer[sendLength++] = 0;
		}

		/// <summary>
		/// Builds and sends a read (1) or write (2) request: the two-byte opcode, then the remote
		/// file name and the mode, each null-terminated, followed by any options. The mode is
		/// 'netascii' when transferMode is 1 and 'octet' otherwise. It waits for a reply and turns
		/// an ERROR packet into an exception carrying the server's code and message.
		/// </summary>
		internal void k(byte requestCode)
		{

			sendLength = 0;
			sendBuffer[sendLength++] = 0;
			sendBuffer[sendLength++] = requestCode;

			byte[] fileBytes = dqp.Cw(remoteFile);
			dqG.p(fileBytes, 0, sendBuffer, sendLength, fileBytes.Length);
			sendLength += fileBytes.Length;
			sendBuffer[sendLength++] = 0;

			String mode = (g() == 1) ? "netascii" : "octet";
			byte[] modeBytes = dqp.Cw(mode);
			dqG.p(modeBytes, 0, sendBuffer, sendLength, modeBytes.Length);
			sendLength += modeBytes.Length;
			sendBuffer[sendLength++] = 0;

			// Options are added only when they differ from the protocol defaults: blksize when not
			// 512, rollover when enabled, and timeout when positive.
			if (PU() != 512)
			{
				appendOption("blksize", PU());
			}

			if (Pc())
			{
				appendOption("rollover", Pt());
			}

			if (PA() > 0)
			{
				appendOption("timeout", PA());
			}

			Dr(true);
			if (opcode == 5)
			{
				// The error code sits in bytes 2 and 3 and the message starts at byte 4; the
				// length passed here leaves out the message's trailing null.
				int errorCode = dqp.A(recvBuffer, 2, 2);

				String message = "Server error. [" + errorCode.ToString() + "] ";
				message += dqp.Cl(recvBuffer, 4, recvLength - 4 - 1) + ".";

				throw new dqJ(124, message);
			}

		}

		/// <summary>
		/// Sends an ACK for the current blockNumber. If the previous reply was accepted,
		/// blockNumber is advanced after the ACK bytes are built, so the following wait expects the
		/// next DATA. With wait false, as for the last block, it returns right after sending.
		/// </summary>
		internal void n(bool wait)
		{
			sendLength = 0;
			sendBuffer[sendLength++] = 0;
			sendBuffer[sendLength++] = 4;
			sendBuffer[sendLength++] = (byte)(blockNumber/256);
			sendBuffer[sendLength++] = (byte)(blockNumber%256);

			if (responseReceived)
			{
				nextBlock();
			}

			Dr(wait);

			if (!wait) return;


			if (opcode == 5)
			{
				int errorCode = dqp.A(recvBuffer, 2, 2);
				String message = "Server error. [" + errorCode.ToString() + "] ";
				message += dqp.Cl(recvBuffer, 4, recvLength - 4) + ".";

				throw new dqJ(124, message);
			}

		}

		/// <summary>
		/// Sends sendBuffer and, when wait is true, blocks until Ld flags a matching reply,
		/// resending after each timeout slice. pI(true) stays in effect for the whole call and is
		/// turned off in finally, whether the call returns or throws.
		/// </summary>
		internal void Dr(bool wait)
		{
			try
			{
				int retries = maxRetries;
				responseReceived = false;

				mY(sendBuffer, 0, sendLength);

				pI(true);

				// A reply can arrive during the send itself; in that case Kh(1) is called at once.
				if (responseReceived) Kh(1);

				if (!wait) return;

				// Each wait slice lasts the timeout in seconds; when the deadline passes the same
				// packet is resent and the deadline restarted. With timeout 5 and maxRetries 3 the
				// call gives up after roughly 20 seconds and throws "Timeout.".
				long deadline = dqG.M() + timeout*1000;

				while (!responseReceived && retries >= 0)
				{
					base.B();

					lock (abgr)
					{
						Kh(timeout*1000 + 1);
					}
					if (dqG.M() >= deadline)
					{
						if (retries > 0)
						{
							mY(sendBuffer, 0, sendLength);
							deadline = dqG.M() + timeout*1000;
						}
						retries--;
					}
				}

				if (!responseReceived) throw new dqJ(201, "Timeout.");

			}
			finally
			{
				pI(false);
			}
		}

		/// <summary>
		/// Handles each incoming packet. Packets from another host are dropped, and only the first
		/// reply sets serverPort, so packets from other ports are then ignored for this transfer.
		/// </summary>
		public override void Ld(byte[] packet, String host, int port)
		{
			if (!host.Equals(this.CM())) return;

			// A packet larger than the header plus the block size is rejected unless it is an
			// OACK, whose length depends on its options.
			if (packet.Length > 4 + PU() && (dqp.A(packet, 0, 2) != 6))
			{
				WX(122, "Packet too large.");
				return;
			}

			if (serverPort != port)
			{
				if (serverPort != 0) return;

				serverPort = port;
				try
				{
					// From here on, packets go to the server's reply port; a dqJ thrown by pj is
					// ignored.
					pj(serverPort);
				}
				catch (dqJ)
				{
				}
			}

			// Once the awaited reply is in, later packets are left until the next send.
			if (responseReceived)
			{
				return;
			}
			recvLength = packet.Length;
			dqG.p(packet, 0, recvBuffer, 0, recvLength);
			opcode = dqp.A(recvBuffer, 0, 2);
			// Accepted replies are any ERROR, any OACK, or a DATA or ACK whose block field equals
			// blockNumber. Anything else, such as a repeat of an earlier block, leaves
			// responseReceived false, so Dr keeps waiting.
			responseReceived = (opcode == 5) || (blockNumber == dqp.A(recvBuffer, 2, 2)) || (opcode == 6);

			if (PU() != 512)
			{
				if (opcode == 6)
				{

					// Only an OACK whose first option is blksize is understood. The name is read
					// from bytes 2 to 8, byte 9 is its terminator, and up to five digits follow
					// from byte 10. For '1024', the value 1024 is passed to Db, whose range check
					// can reject it.
					String text = dqp.p(recvBuffer, 2, 7);

					if (!dqp.qi(text, "blksize"))
					{
						WX(131, "Unknown blocksize ack package.");
						return;
					}

					byte[] digits = new byte[5];
					int count = 0;
					for (int index = 0; index < digits.Length; index++)
					{

						if (recvBuffer[10 + index] == 0)
						{
							break;
						}
						count++;
						digits[index] = recvBuffer[10 + index];
					}
					try
					{
						text = dqp.p(digits, 0, count);
						int size = Int32.Parse(text);
						Db(size);
					}
					catch (Exception)
					{
						WX(131, "Unknown blocksize number.");
						return;
					}
				}
			}

			// Wakes the thread waiting in Dr through abgr and ends the receive wait.
			if (responseReceived)
			{
				pI(false);
				dqd.g(abgr);
			}
		}


		public void DD(int direction)
		{
			if (owner != null) owner.FireStartTransfer(direction);
		}

		public void l(int direction, int bytesTransferred, int percentDone, byte[] text)
		{
			if (owner != null) owner.FireTransfer(direction, bytesTransferred, percentDone, text);
		}

		public void Dq(int direction)
		{
			if (owner != null) owner.FireEndTransfer(direction);
		}

		public override void WX(int code, String description)
		{
			if (owner != null) owner.FireError(code, description);
		}

		public int PU()
		{
			return blockSize;
		}

		/// <summary>
		/// Accepts 8 to 65464; the upper limit plus the 4-byte header equals the buffer size.
		/// </summary>
		public void Db(int value)
		{
			if (value > 65464 || value < 8)
			{
				throw new dqJ("Block size must be between " +
					(8).ToString() +
					" and " +
					(65464).ToString() +
					" .");
			}

			blockSize = value;
		}

		public int Pt()
		{
			return rolloverNumber;
		}

		/// <summary>
		/// Rollover is the block number that follows 65535 in nextBlock, so only 0 and 1 are
		/// accepted.
		/// </summary>
		public void Dy(int value)
		{
			if (value != 0 && value != 1)
			{
				throw new dqJ(
					"RollOverNumber must be 1 or 0 ");
			}
			rolloverNumber = value;
		}

		public int PA()
		{
			return timeoutOption;
		}

		public void DH(int value)
		{
			timeoutOption = value;
		}

		public bool Pc()
		{
			return sendRollover;
		}

		public void Dg(bool value)
		{
			sendRollover = value;
		}
	}

	// *************************************************************************
	internal sealed class JyT : dof
	{
		//***** fields *****

		private String fileName = "";
		private int operation = 0;
		private String requestPath = "";
		private String localFile = "";
		private String remoteFile = "";
		private dCh uploadStream = null;
		private dCh downloadStream = null;
		private bool closeStreamAfterTransfer = false;
		private int blockSize = 512;
		/// <summary>
		/// The last packet stored through A or M; it starts as dof.l.
		/// </summary>
		private byte[] lastPacket = dof.l;

		/// <summary>
		/// Of these public fields, the constructor sets only v (from host), aajn (from port) and
		/// aajp (from index); the rest keep their initial values.
		/// </summary>
		public int aajn = 0;
		public String v = "";
		public int aajo = 0;
		public long s = 0;
		public long q = 0;
		public int aajp = -1;
		public int f = 0;
		public int N = 0;
		public int X = 0;
		public byte[] J = null;
		public dCh aajq = null;
		public dCh P = null;
		public String aajr = "";

		// Constructors
		public JyT() : base(new Object())
		{
		}

		public JyT(String host, String name, int op, String path, dCh download, dCh upload, String local, String remote, bool closeAfter, int size, int port, int index)
			: base(new Object())
		{
			fileName = name;
			operation = op;
			requestPath = path;
			localFile = local;
			remoteFile = remote;
			downloadStream = download;
			uploadStream = upload;
			closeStreamAfterTransfer = closeAfter;
			blockSize = size;
			v = host;
			aajn = port;
			aajp = index;
		}

		//***** accessors / mutators *****

		public String bV()
		{
			return v;
		}

		public String bG()
		{
			return requestPath;
		}

		public String bi()
		{
			return remoteFile;
		}

		public String bo()
		{
			return localFile;
		}

		public String ba()
		{
			return fileName;
		}

		public int bR()
		{
			return operation;
		}

		public dCh bN()
		{
			return downloadStream;
		}

		public dCh bz()
		{
			return uploadStream;
		}

		public bool eu()
		{
			return closeStreamAfterTransfer;
		}

		public int eT()
		{
			return blockSize;
		}

		public byte[] eX()
		{
			return lastPacket;
		}

		public void M(dCh stream)
		{
			downloadStream = stream;
		}

		public void I(dCh stream)
		{
			uploadStream = stream;
		}

		public void c(String path)
		{
			requestPath = path;
		}

		public void A(byte[] packet)
		{
			lastPacket = packet;
		}

		public void M(byte[] data, int offset, int length)
		{
			lastPacket = dqp.l(data, offset, length);
		}

		// create copy

		public object eJ()
		{
			// The copy carries only the constructor values. In the copy, lastPacket and every
			// public field other than v, aajn and aajp start from their defaults, while both
			// stream references are shared with the original.
			return new JyT(v, fileName, operation, requestPath, downloadStream, uploadStream, localFile, remoteFile, closeStreamAfterTransfer, blockSize, aajn, aajp);
		}
	}
}

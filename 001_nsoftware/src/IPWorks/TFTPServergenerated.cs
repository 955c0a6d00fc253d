/*
 * Runs a TFTP server over UDP. Each incoming datagram enters through qC and goes to
 * ProcessPacketIn, which decodes read and write requests, DATA, ACK and ERROR packets and keeps
 * one JOX record per peer in a Hashtable keyed by a hash of host and port. Replies are built in
 * one shared outBuf, and every handler and sender runs under the same lock, so packet handling and
 * retries never interleave. Starting to listen also starts a background thread that polls every
 * 500 ms: it resends unacknowledged DATA and drops transfers whose deadline has passed. Events go
 * to the Jrd control when one was supplied. OptionParser splits comma- or semicolon-separated name
 * and value lists.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;

namespace ipworks
{
	/// <summary>
	/// Holds the per-peer transfer state and the two timers, vpe and vpf, that the packet handlers
	/// set and the Run thread checks.
	/// </summary>
	internal sealed class TFTPServerResender : KCQ
	{
		/// <summary>
		/// Stays null unless the constructor receives a Jrd; every Fire method then does nothing.
		/// </summary>
		private Jrd control = null;
		/// <summary>
		/// Together with timeout, this sets the overall deadline, (maxAttempts + 1) * timeout *
		/// 1000 added to KQE.o(), so by default 4 * 5 * 1000 = 20000.
		/// </summary>
		private int maxAttempts = 3;
		/// <summary>
		/// Multiplied by 1000 wherever a deadline is computed. It is used whenever a client's own
		/// timeout (JOX.e) is zero or less.
		/// </summary>
		private int timeout = 5;
		/// <summary>
		/// Default passed to JOX when the request carries no usable blksize option.
		/// </summary>
		private int blockSize = 512;
		/// <summary>
		/// Default rollover value, readable and settable through Lm as DefaultRollOverNumber.
		/// </summary>
		private int rollOverNumber = 0;
		/// <summary>
		/// Keyed by GetKey(host, port). Run and DisconnectClient both change it, so it must only be
		/// touched under the lock.
		/// </summary>
		private Hashtable clientHashTable = new Hashtable();
		/// <summary>
		/// Reused for every incoming packet, which is one reason ProcessPacketIn holds the lock for
		/// its whole run.
		/// </summary>
		private JSv inBuf = new JSv();
		/// <summary>
		/// Shared by all packet builders. Each builder resets it first, and none may run outside
		/// the lock.
		/// </summary>
		private JSv outBuf = new JSv();
		/// <summary>
		/// Root directory that ResolveLocalFile confines requested names to. An empty value means
		/// the current directory.
		/// </summary>
		private string localPath = "";
		/// <summary>
		/// When true, DisconnectClient also closes streams that JOX supplied rather than ones this
		/// class opened.
		/// </summary>
		private bool closeStreamAfterTransfer = true;

		// Thread fields
		private Thread resenderThread = null;

		/// <summary>
		/// When true, a client's timeout option is neither used nor echoed in the OACK.
		/// </summary>
		private bool ignoreClientTimeout = false;

		public TFTPServerResender(object control, object controlObj) : base(control, controlObj)
		{
			if(control is Jrd)
				this.control = (Jrd)control;

			// Passes 69, the standard TFTP port number, to Cp.
			this.Cp(69);
		}

		public void StartListen()
		{
			// Goes through the CL override below, so the resender thread starts as well.
			CL(true);
		}

		public void StopListen()
		{
			// The resender thread is not stopped here; it exits on its own once NC() turns false.
			CL(false);
		}

		public bool IsListening()
		{
			return NC();
		}

		public int GetMaxAttempts()
		{
			return maxAttempts;
		}

		public void SetMaxAttempts(int maxAttempts)
		{
			this.maxAttempts = maxAttempts;
		}

		public int GetTimeout()
		{
			return timeout;
		}

		public void SetTimeout(int timeout)
		{
			this.timeout = timeout;
		}

		public string GetLocalPath()
		{
			return localPath;
		}

		public void SetLocalPath(string localPath)
		{
			this.localPath = localPath;
		}

		public Hashtable GetClients()
		{
			return clientHashTable;
		}

		/// <summary>
		/// Any exception from packet handling is passed to hI, so one bad datagram does not stop
		/// the receive path.
		/// </summary>
		public override void qC(byte[] data, string remoteHost, int remotePort)
		{
			try
			{
				ProcessPacketIn(data, remoteHost, remotePort);
			}
			catch (Exception ex)
			{
				this.hI(ex);
			}
		}

		private void ProcessPacketIn(byte[] data, string remoteHost, int remotePort)
		{
			// This lock is shared with every sender, DisconnectClient and the Run thread. C# locks
			// are reentrant, so the nested lock calls below do not deadlock.
			lock (((KKz)this).v)
			{
				inBuf.y(data);
				inBuf.B();

				// Opcodes follow TFTP: 1 RRQ, 2 WRQ, 3 DATA, 4 ACK, 5 ERROR. Any other value
				// matches no case and the packet is dropped silently.
				int opcode = inBuf.V();
				switch (opcode)
				{
					case 1:
						// read request
						string fileName1 = ReadString(inBuf);
						string mode1 = ReadString(inBuf);
						int blockSize1 = this.blockSize;
						int rollOverNumber1 = this.rollOverNumber;
						int transferTimeout = -1;
						bool tsizeOption = false;
						KQl options1 = new KQl();
						// Reads name/value pairs until the buffer is empty. A parse failure
						// reports error 124 and ends the loop, but the request continues with the
						// options gathered so far.
						while (inBuf.i() > 0)
						{
							try
							{
								string name = ReadString(inBuf);
								string val = ReadString(inBuf);
								if (name.ToLower(CultureInfo.InvariantCulture).Equals("blksize"))
								{
									try
									{
										blockSize1 = int.Parse(val);
										// Values below 8 are dropped. The continue skips the Add
										// calls, so the option is not echoed and the default block
										// size applies.
										if (blockSize1 < 8)
										{
											blockSize1 = this.blockSize;
											continue;
										}
										// Larger values are capped and the capped value is echoed.
										// A client asking for 70000 gets 65464 in the OACK.
										if (blockSize1 > 65464)
										{
											blockSize1 = 65464;
											val = "65464";
										}
										options1.Add(name);
										options1.Add(val);
									}
									catch (Exception)
									{
									}

								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("rollover"))
								{
									// Unlike blksize, this has no inner try. A non-numeric value
									// reaches the outer catch and ends option reading.
									rollOverNumber1 = int.Parse(val);
									options1.Add(name);
									options1.Add(val);
								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("tsize"))
								{
									// Echoed with the client's own value unless the server opens
									// the file itself, in which case the value is replaced with
									// the file size below.
									tsizeOption = true;
									options1.Add(name);
									options1.Add(val);
								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
								{
									// Stored in JOX and later used in place of this.timeout when
									// it is greater than zero.
									transferTimeout = int.Parse(val);
									options1.Add(name);
									options1.Add(val);
								}
							}
							catch (Exception e)
							{
								tI(124, "Failed to read options：" + KQQ.Q(e));
								break;
							}
						}

						string key1 = GetKey(remoteHost, remotePort);
						if (clientHashTable.ContainsKey(key1))
						{
							JOX pending = (JOX)KQd.H(clientHashTable, key1);
							// A repeated RRQ is honoured only while a source stream exists and no
							// DATA buffer (vpg) has been filled yet. Every other existing entry
							// makes the packet be ignored.
							if (pending == null || pending.vph == null || pending.vpg != null)
							{
								Log(key1, "Ignore [RRQ] packet because the connection already be connected.");
								return;
							}
							// the client repeated its request before any data was sent (its OACK was lost): start it over
							DisconnectClient(key1, 0, "Request repeated.");
						}
						TfLogPacket(key1, false, "[RRQ]", data);

						// An array lets the ConnectionRequest handler clear accept[0]. A refused
						// peer gets ERROR code 0, and no state is kept for it.
						bool[] accept1 = new bool[]{true};
						FireConnectionRequest(remoteHost, remotePort, fileName1, mode1, 0, accept1);
						if(!accept1[0])
						{
							CloseWithError(remoteHost, remotePort, 0, "server refuse the client");
						}
                        else
                        {
                            // ResolveLocalFile returns an empty string for names that leave
                            // localPath. That leads to the "valid local file" error below when no
                            // other source is supplied.
                            JOX client1 = new JOX(key1, remoteHost, remotePort,
                                ResolveLocalFile(fileName1), null, null, fileName1, mode1, true, blockSize1,
                                rollOverNumber1, transferTimeout);
                            // Registered before the checks below so that DisconnectClient can find
                            // the entry and fire EndTransfer and Disconnected on failure.
                            KQd.s(clientHashTable, key1, client1);
                            FireConnected(key1, 0, "OK");
                            Log(key1, "[CONNECTED] OK");

                            // Call FireStartTransfer().
                            FireStartTransfer(key1, 1);

                            // Picks the source in this order: the bytes from Pm() wrapped in Kdd,
                            // then the stream from Nb(), and only then a file opened at the string
                            // from NA().
                            if (client1.Pm() == null || client1.Pm().Length == 0)
                            {
                                if (client1.Nb() == null)
                                {
                                    if (client1.NA().Length == 0)
                                    {
                                        CloseWithError(remoteHost, remotePort, 1,
                                            "A valid local file must be provided for RRQ operations.");
                                        DisconnectClient(key1, 126,
                                            "A valid local file must be provided for RRQ operations.");
                                        return;
                                    }

                                    try
                                    {
                                        // Only an IOException is caught here. Any other exception
                                        // escapes to qC.
                                        client1.vph = (KdK)(System.IO.Stream)new KQW((System.IO.Stream)new KdY(client1.NA()));
                                    }
                                    catch (System.IO.IOException)
                                    {
                                        CloseWithError(remoteHost, remotePort, 1,
                                            "A valid local file must be provided for RRQ operations.");
                                        DisconnectClient(key1, 126,
                                            "A valid local file must be provided for RRQ operations.");
                                        return;
                                    }

                                    if (tsizeOption)
                                    {
                                        // Replaces the value that follows "tsize" in the
                                        // alternating name/value list with the KQF(...).Cx()
                                        // result, so the OACK carries that figure.
                                        string transferFileSize = new KQF(client1.NA()).Cx().ToString() ?? "";
                                        for (int j = 0; j < options1.Count; j += 2)
                                        {
                                            if (((string) options1[j]).ToLower(CultureInfo.InvariantCulture).Equals("tsize"))
                                            {
                                                options1.i(transferFileSize, j + 1);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    client1.vph = client1.Nb();
                                }
                            }
                            else
                            {
                                client1.vph = new Kdd(client1.Pm());
                            }

                            try
                            {
                                // f becomes the divisor for percent done in Send. If LY() throws,
                                // f keeps its prior value.
                                client1.f = client1.vph.LY();
                            }
                            catch (Exception)
                            {
                            }

                            // Arms the idle deadline before anything is sent. If the client never
                            // ACKs the OACK, Run drops it once vpf passes while vpe is still
                            // unset.
                            SetIdleDeadline(client1);
                            // With options, the first DATA waits for the client's ACK 0 (see case
                            // 4). Without options, block 1 is sent at once.
                            if (options1.Count > 0)
                            {
                                SendOACK(client1, remoteHost, remotePort, options1);
                            }
                            else
                            {
                                Send(client1, false);
                            }
                        }

						break;

					case 2:
						// write request
						string fileName2 = ReadString(inBuf);
						string mode2 = ReadString(inBuf);
						int blockSize2 = this.blockSize;
						int rollOverNumber2 = this.rollOverNumber;
						int transferTimeout2 = -1;
						KQl options2 = new KQl();

						while (inBuf.i() > 0)
						{
							try
							{
								string name = ReadString(inBuf);
								string val = ReadString(inBuf);
								if (name.ToLower(CultureInfo.InvariantCulture).Equals("blksize"))
								{
									try
									{
										blockSize2 = int.Parse(val);
										if (blockSize2 < 8)
										{
											blockSize2 = this.blockSize;
											continue;
										}
										if (blockSize2 > 65464)
										{
											blockSize2 = 65464;
											val = "65464";
										}
										options2.Add(name);
										options2.Add(val);
									}
									catch (Exception)
									{
									}

								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("rollover"))
								{
									rollOverNumber2 = int.Parse(val);
									options2.Add(name);
									options2.Add(val);
								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
								{
									transferTimeout2 = int.Parse(val);
									options2.Add(name);
									options2.Add(val);
								}
							}
							catch (Exception e)
							{
								tI(124, "Failed to read options：" + KQQ.Q(e));
								break;
							}
						}
						string key2 = GetKey(remoteHost, remotePort);
						// Unlike RRQ, any existing entry for this peer makes a WRQ be ignored,
						// even a repeated one.
						if (clientHashTable.ContainsKey(key2))
						{
							Log(key2, "Ignore [WRQ] packet because the connection already be connected.");
							return;
						}

						TfLogPacket(key2, false, "[WRQ]", data);
						bool[] accept2 = new bool[]{true};
						FireConnectionRequest(remoteHost, remotePort, fileName2, mode2, 1, accept2);

						if(!accept2[0])
						{
							CloseWithError(remoteHost, remotePort, 0, "server refuse the client");
						}
                        else
                        {
                            JOX client2 = new JOX(key2, remoteHost, remotePort, ResolveLocalFile(fileName2), null, null, fileName2, mode2, false, blockSize2, rollOverNumber2, transferTimeout2);
                            KQd.s(clientHashTable, key2, client2);
                            FireConnected(key2, 0, "OK");
                            Log(key2, "[CONNECTED] OK");

                            // Call FireStartTransfer().
                            FireStartTransfer(key2, 0);

                            // Writes to the stream from NO() if there is one. Otherwise a KdS is
                            // created at the path from NA().
                            if (client2.NO() == null)
                            {
                                if (client2.NA().Length == 0)
                                {
                                    CloseWithError(remoteHost, remotePort, 1,
                                        "A valid local file must be provided for WRQ operations.");
                                    DisconnectClient(key2, 126,
                                        "A valid local file must be provided for WRQ operations.");
                                    return;
                                }

                                try
                                {
                                    client2.b = new KdS(client2.NA());
                                }
                                catch (System.IO.IOException)
                                {
                                    CloseWithError(remoteHost, remotePort, 1,
                                        "A valid local file must be provided for WRQ operations.");
                                    DisconnectClient(key2, 126,
                                        "A valid local file must be provided for WRQ operations.");
                                    return;
                                }
                            }
                            else
                            {
                                client2.b = client2.NO();
                            }

                            // Write transfers never call Send, so vpe stays unset and only this
                            // idle deadline, refreshed by each DATA, ends a stalled upload.
                            SetIdleDeadline(client2);
                            if (options2.Count > 0)
                            {
                                SendOACK(client2, remoteHost, remotePort, options2);
                            }
                            else
                            {
                                // ACK 0 invites the client to send DATA block 1.
                                SendACK(remoteHost, remotePort, 0);
                            }
                        }

						break;
					case 3:
						// Data with 512-byte(default) block.
						string key3 = GetKey(remoteHost, remotePort);
						int block = (int)(inBuf.bP(2) & 0xFFFFFFFFL);
						byte[] data3 = inBuf.e();

						// Add valid check to check whether a connection has been created.
						if (!clientHashTable.ContainsKey(key3))
						{
							Log(key3, "Ignore [DATA]<" + block + "> packet because the connection does not exist.");
							CloseWithError(remoteHost, remotePort, 0, "the connection does not exist");
							return;
						}
						TfLogPacket(key3, false, "[DATA]<" + block + ">", data);
						JOX client3 = (JOX)KQd.H(clientHashTable, key3);

						try
						{
							// The expected block is L + 1, or vpc once L has reached 65535. With L
							// = 4, only block 5 is written.
							if (block != (client3.L == 65535 ? client3.vpc : client3.L + 1))
							{
								tI(124, "[" + key3 + "] Ignore duplicate block <" + block + "> on the connection");
								// Any other block is acknowledged again without writing it, so a
								// client whose ACK was lost can move on.
								SendACK(remoteHost, remotePort, block);
								break;
							}

							// Write data to output stream.
							client3.b.NO(data3);

							SendACK(remoteHost, remotePort, block);
							IncreaseBlock(client3);
							SetIdleDeadline(client3);

							// Byte count assumes all earlier blocks were full. For block 3 with
							// PE() at 512 and 100 bytes, it is 2 * 512 + 100 = 1124.
							FireTransfer(key3, 0, (block - 1) * client3.PE() + data3.Length, -1, data3);

							// Call FireEndTransfer() if last packet.
							if (data3.Length < client3.PE())
							{
								DisconnectClient(key3, 0, "OK");
							}
						}
						catch(Exception e)
						{
							string error = "[" + key3 + "] Failed to write file: " + KQQ.Q(e);
							CloseWithError(remoteHost, remotePort, 0, error);
							DisconnectClient(key3, 128, error);
							return;
						}

						break;
					case 4:
						// ACK
						string key4 = GetKey(remoteHost, remotePort);
						int ackBlock = (int)(inBuf.bP(2) & 0xFFFFFFFFL);
						if (clientHashTable.ContainsKey(key4))
						{
							TfLogPacket(key4, false, "[ACK]<" + ackBlock + ">", data);
							JOX client4 = (JOX)KQd.H(clientHashTable, key4);
							// An ACK for the block just sent either sends the next block or, if
							// the last chunk was shorter than PE(), ends the transfer. ACKs for
							// any other block are ignored.
							if (ackBlock == client4.L)
							{
								if (ackBlock == 0 && client4.vpg == null)
								{
									// First ack in read mode.
									Send(client4, false);
								}
								else if (client4.vpg.Length < client4.PE())
								{
									DisconnectClient(key4, 0, "OK");
									break;
								}
								else
								{
									Send(client4, false);
								}
							}
							else if (ackBlock == client4.L - 1)
							{
								Log(client4.m, "resend the [DATA]<" + client4.L + "> packet (previous ACK is received again)...");
								string host = client4.NW();
								int port = client4.Nr();
								SendDATA(host, port, client4.L, client4.vpg);
							}
						}
						else
						{
							Log(key4, "Ignore [ACK] packet because the connection does not exist.");
						}

						break;
					case 5:
						// ERROR
						string key5 = GetKey(remoteHost, remotePort);
						int val5 = inBuf.V();
						// When only the terminator is left, the message is empty. The terminator
						// is skipped so the standard text from GetErrorString is used instead.
						if (inBuf.i() == 1)
							inBuf.e(1);
						string msg5 = (inBuf.i() == 0) ? GetErrorString(val5) : ReadString(inBuf);
						if (clientHashTable.ContainsKey(key5))
						{
							TfLogPacket(key5, false, "[ERROR]", data);
							// The peer's error code and message become the disconnect status.
							DisconnectClient(key5, val5, msg5);
						}
						else
						{
							Log(key5, "Ignore [ERROR] packet because the connection does not exist.");
						}

						break;
				}
			}
		}

		/// <summary>
		/// Returns Path.Combine(localPath, fileName) only when the normalised full path stays under
		/// the normalised base plus a trailing separator, compared case-insensitively. With base
		/// /srv and name ../etc/x, the full path /etc/x fails the check and "" is returned, as it
		/// is when any path call throws.
		/// </summary>
		private string ResolveLocalFile(string fileName)
		{
			try
			{
				string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(this.localPath) ? "." : this.localPath);
				string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName));
				// The trailing separator keeps a sibling such as /srv2 from matching the base
				// /srv.
				string prefix = basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + System.IO.Path.DirectorySeparatorChar;
				if (fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				{
					return System.IO.Path.Combine(this.localPath ?? "", fileName);
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// Masks the string hash of "host:port" to 32 unsigned bits and formats it as a decimal
		/// string. A hash of -1 becomes "4294967295".
		/// </summary>
		private string GetKey(string host, int port)
		{
			return ((long)(host + ":" + port).GetHashCode() & 0xFFFFFFFFL).ToString() ?? "";
		}

		/// <summary>
		/// Does nothing for unknown keys, so repeated calls for the same peer are harmless.
		/// </summary>
		private void DisconnectClient(string key, int err, string desc)
		{
			lock (((KKz)this).v)
			{
				if (clientHashTable.ContainsKey(key))
				{
					JOX client = (JOX)KQd.H(clientHashTable, key);
					// u is cleared on success (err 0) and set to desc on failure.
					client.u = err == 0 ? "" : desc;
					// EndTransfer fires while the streams are still open. Direction 1 is passed
					// when Nz() is true, otherwise 0.
					FireEndTransfer(key, client.Nz() ? 1 : 0);

					if (client.vph != null)
					{
						// A stream obtained from Nb() is left open unless CloseStreamAfterTransfer
						// is set. Streams opened here are always closed, and the field is cleared
						// even if closing throws.
						if (client.Nb() == null || closeStreamAfterTransfer)
						{
                            try
                            {
                                client.vph.LA();
                            }
                            catch (Exception)
                            {
                                // do nothing
                            }
                            finally
                            {
                                client.vph = null;
                            }
                        }
                    }
					// Same rule for the write side, using NO().
					if (client.b != null)
					{
						if (client.NO() == null || closeStreamAfterTransfer)
						{
                            try
                            {
                                client.b.LA();
                            }
                            catch (Exception)
                            {
                                // do nothing
                            }
                            finally
                            {
                                client.b = null;
                            }
                        }
                    }

					// Fire error event.
					if (err != 0)
					{
						tI(err, "[" + key + "] Error: " + desc);
					}

					// The entry is removed before Disconnected fires, so a handler no longer finds
					// this key in GetClients().
					clientHashTable.Remove(key);
					FireDisconnected(key, err, desc);
					Log(key, "[DISCONNECT] " + desc);
				}
			}
		}

		/// <summary>
		/// Builds an ERROR packet (opcode 5, code, zero-terminated text). It only sends; the client
		/// table is left alone, so callers pair it with DisconnectClient when needed.
		/// </summary>
		private void CloseWithError(string remoteHost, int remotePort, int error, string desc)
		{
			lock (((KKz)this).v)
			{
				outBuf.xh();
				outBuf.qo(5); // error code
				outBuf.qo(error);
				WriteString(outBuf, desc);
				GY(remoteHost);
				JC(remotePort);
				u(outBuf.c());
				TfLogPacket(GetKey(remoteHost, remotePort), true, "[ERROR]", outBuf.c());
			}
		}

		/// <summary>
		/// Builds opcode 4 followed by the block number, sent to the given peer.
		/// </summary>
		private void SendACK(string remoteHost, int remotePort, int block)
		{
			lock (((KKz)this).v)
			{
				outBuf.xh();
				outBuf.qo(4);  // ACK
				outBuf.qo(block);
				GY(remoteHost);
				JC(remotePort);
				u(outBuf.c());
				TfLogPacket(GetKey(remoteHost, remotePort), true, "[ACK]<" + block + ">", outBuf.c());
			}
		}

		/// <summary>
		/// With isResend false, reads and sends the next chunk and starts the retry timers. With
		/// isResend true, resends the buffered chunk or gives up with error 124.
		/// </summary>
		private void Send(JOX client, bool isResend)
		{
			lock (((KKz)this).v)
			{
				string remoteHost = client.NW();
				int remotePort = client.Nr();
				// The buffer is allocated once at PE() bytes. It may be trimmed below, and after a
				// short read the transfer ends.
				if (client.vpg == null) client.vpg = new byte[client.PE()];
				if (!isResend)
				{
					try
					{
						// Reading fills vpg, so the same bytes are used for any resend and for the
						// repeated-ACK case in ProcessPacketIn.
						int actualRead = client.vph.Nm(client.vpg);

						// A short read trims the buffer. With PE() at 512 and 200 bytes left, a
						// 200-byte final block is sent.
						if (actualRead < client.vpg.Length)
							client.vpg = KQJ.o(client.vpg, 0, actualRead);

						IncreaseBlock(client);
						SendDATA(remoteHost, remotePort, client.L, client.vpg);
						// vpe is the next resend time, one timeout from now. vpf is the give-up
						// time, maxAttempts + 1 timeouts from now.
						client.vpe = KQE.o() + (client.e > 0 ? client.e : this.timeout) * 1000;
						if (client.e <= 0)
						{
							client.vpf = KQE.o() + (this.maxAttempts + 1) * this.timeout * 1000;
						}
						else
						{
							client.vpf = KQE.o() + (this.maxAttempts + 1) * client.e * 1000;
						}

						client.vpd = 1;
						// J accumulates bytes read. With f = 2048 and J = 512, percent done is 25;
						// without a positive f it is -1.
						client.J += actualRead;
						FireTransfer(client.m, 1, client.J, client.f > 0 ? 100 * client.J / client.f : -1, client.vpg);
					}
					catch(Exception e)
					{
						string error = "[" + client.m + "] Failed to read file: " + KQQ.Q(e);
						CloseWithError(remoteHost, remotePort, 0, error);
						DisconnectClient(client.m, 129, error);
					}

				}
				else
				{
					// Each resend pushes vpe one timeout further until it reaches vpf. With
					// timeout 5 and maxAttempts 3 that is roughly three resends at 5, 10 and 15
					// seconds, then a timeout at 20.
					if (client.vpe < client.vpf)
					{
						Log(client.m, "resend the [DATA]<" + client.L + "> packet (ACK is not received)...");
						SendDATA(remoteHost, remotePort, client.L, client.vpg);
						client.vpe = KQE.o() + (client.e > 0 ? client.e : this.timeout) * 1000;
					}
					else
					{
						CloseWithError(remoteHost, remotePort, 0, "Timeout.");
						DisconnectClient(client.m, 124, "Timeout.");
					}
				}
			}
		}


		/// <summary>
		/// Writes opcode 6, then every list item in order as a zero-terminated string, so the list
		/// must alternate names and values.
		/// </summary>
		private void SendOACK(JOX client, string remoteHost, int remotePort, KQl options)
		{
			lock (((KKz)this).v)
			{
				outBuf.xh();
				outBuf.qo(6); // OACK
				for (int i = 0; i < options.Count; i++)
				{
					WriteString(outBuf, (string) options[i]);
				}

				GY(remoteHost);
				JC(remotePort);
				u(outBuf.c());
				TfLogPacket(GetKey(remoteHost, remotePort), true, "[OACK]", outBuf.c());
			}
		}

		/// <summary>
		/// Builds opcode 3, the block number and the payload.
		/// </summary>
		private void SendDATA(string remoteHost, int remotePort, int block, byte[] data3)
		{
			lock (((KKz)this).v)
			{
				outBuf.xh();
				outBuf.qo(3); // DATA
				outBuf.qo(block);
				outBuf.c(data3);
				GY(remoteHost);
				JC(remotePort);
				u(outBuf.c());
				TfLogPacket(GetKey(remoteHost, remotePort), true, "[DATA]<" + block + ">", outBuf.c());
			}
		}

		/// <summary>
		/// Wraps past 65535 to vpc. With vpc 0, block 65535 is followed by 0; with vpc 1, it is
		/// followed by 1.
		/// </summary>
		private void IncreaseBlock(JOX client)
		{
			client.L++;
			if (client.L > 65535)
			{
				client.L = client.vpc;
			}
		}

		/// <summary>
		/// Uses the client's own timeout when it is positive. With e = 2 and maxAttempts 3, the
		/// deadline is 4 * 2 * 1000 = 8000 after KQE.o().
		/// </summary>
		private void SetIdleDeadline(JOX client)
		{
			client.vpf = KQE.o() + (this.maxAttempts + 1) * (client.e <= 0 ? this.timeout : client.e) * 1000;
		}

		/// <summary>
		/// Scans ahead to the next zero byte, takes the bytes before it, then steps over the
		/// terminator. An empty field returns "" and consumes one byte.
		/// </summary>
		private String ReadString(JSv buf)
		{
			int length = 0;
			int offset = buf.s();

			while (buf.M(offset + length) != 0) length++;

			byte[] result = buf.bt(length);
			buf.e(1); // skip one byte
			return KQJ.eQ(result);
		}

		/// <summary>
		/// Appends the encoded text and a zero terminator, the string format that ReadString
		/// expects.
		/// </summary>
		private void WriteString(JSv buf, String s)
		{
			byte[] data4 = KQJ.eD(s);
			buf.c(data4);
			buf.qK(0);
		}

		private void Log(string key, string msg)
		{
			// General messages go out at log level 1 with type "Info".
			FireLog(key, 1, msg, "Info");
		}

		private void TfLogPacket(string key, bool sent, string headMsg, byte[] data)
		{

			// Packet traces go out at level 3 with type "PITrail", with the bytes formatted by KKO
			// after a direction and length header.
			KKO converter = new KKO();
			converter.rH(data);
			FireLog(key, 3, headMsg + (sent ? " Send " : " Recv ") + data.Length + " bytes\r\n" + converter.Q(), "PITrail");
		}

		private void StartSenderThread()
		{
			// The null check under the lock ensures only one resender thread runs. Run clears the
			// field on exit, so listening again starts a new thread.
			lock (((KKz)this).v)
			{
				if (resenderThread == null)
				{
					resenderThread = new Thread(new ThreadStart(Run));
					resenderThread.IsBackground = tpd;
					resenderThread.Name = "TFTPServer-Resender-Thread";
					resenderThread.Start();
					Log("", "start sender thread.");
				}
			}
		}

		/// <summary>
		/// Polls every 500 ms while NC() is true, so retry and timeout times are accurate only to
		/// about half a second.
		/// </summary>
		private void Run()
		{
			try
			{
				while (NC())
				{
					lock (((KKz)this).v)
					{
						// Iterates over a copy of the keys, because DisconnectClient removes
						// entries during the loop, and changing a Hashtable while enumerating it
						// throws.
						IEnumerator it = new ArrayList(clientHashTable.Keys).GetEnumerator();
						while (it.MoveNext())
						{
							object key = (it.Current);
							JOX client = null;
							try
							{
								client = (JOX)KQd.H(clientHashTable, key);
							}
							catch (Exception)
							{
								// do nothing
							}

							// Clients with no pending resend (vpe unset) are dropped only when
							// their idle deadline vpf has passed.
							if (client != null && client.vpe <= 0 && client.vpf > 0 && KQE.o() >= client.vpf)
							{
								CloseWithError(client.NW(), client.Nr(), 0, "Timeout.");
								DisconnectClient(client.m, 124, "Timeout.");
								continue;
							}
							if (client == null || client.vpe <= 0)
								continue;
							// A client whose resend time has come gets Send(client, true), which
							// either resends or times it out.
							if (KQE.o() >= client.vpe)
							{
								Send(client, true);
							}
						}
					}

					try
					{
						Thread.Sleep(500);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				// Runs on any exit, including an exception, so StartSenderThread can create a
				// fresh thread later.
				resenderThread = null;
				Log("", "stop sender thread.");
			}
		}

		private string GetErrorString(int errorNumber)
		{
			// Standard TFTP error texts for codes 0 to 7. Any other code gives "Unknown.".
			switch (errorNumber)
			{
				case 0:
					return "Not defined.";
				case 1:
					return "File not found.";
				case 2:
					return "Access violation.";
				case 3:
					return "Disk full or allocation exceeded.";
				case 4:
					return "Illegal TFTP operation.";
				case 5:
					return "Unknown transfer ID.";
				case 6:
					return "File already exists.";
				case 7:
					return "No such user.";
				default:
					return "Unknown.";
			}
		}

		/// <summary>Sets the listing status.</summary>
		public override void CL(bool newValue)
		{
			base.CL(newValue);
			// The thread is started only after base.CL, since Run loops only while NC() is true.
			if (newValue) StartSenderThread();
		}

		protected internal override string Lm(KQX ev)
		{
			// For each recognised setting, when ev.Cq() is true the current value is returned as
			// text; otherwise the new value is taken from ev. Unknown names go to the base class,
			// and setters return "".
			if (ev.s("DefaultRollOverNumber"))
			{
				if (ev.Cq())
				{
					return rollOverNumber + "";
				}
				rollOverNumber = ev.CU();
			}
			else if (ev.s("CloseStreamAfterTransfer"))
			{
				if (ev.Cq())
				{
					return closeStreamAfterTransfer + "";
				}
				closeStreamAfterTransfer = ev.Cd();
			}
			else if (ev.s("IgnoreClientTimeout"))
			{
				if (ev.Cq())
				{
					return ignoreClientTimeout + "";
				}
				ignoreClientTimeout = ev.Cd();
			}
			else
			{
				return base.Lm(ev);
			}

			return "";
		}

        /// <summary>
        /// Each Fire method forwards to the Jrd control and does nothing when there is none.
        /// </summary>
        public void FireConnected(string connectionId, int statusCode, string description)
        {
            if (control != null) control.FireConnected(connectionId, statusCode, description);
        }

        public void FireConnectionRequest(string remoteHost, int remotePort, string fileName, string mode, int operationType, bool[] accept)
        {
            if (control != null) control.FireConnectionRequest(remoteHost, remotePort, fileName, mode, operationType, accept);
        }

        public void FireDisconnected(string connectionId, int statusCode, string description)
        {
            if (control != null) control.FireDisconnected(connectionId, statusCode, description);
        }

        /// <summary>
        /// Error reports from this class and its base are turned into the control's Error event.
        /// </summary>
        public override void tI(int errorCode, string description)
        {
            if (control != null) control.FireError(errorCode, description);
        }

        public void FireStartTransfer(string connectionId, int direction)
        {
            if (control != null) control.FireStartTransfer(connectionId, direction);
        }

        public void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            if (control != null) control.FireTransfer(connectionId, direction, bytesTransferred, percentDone, text);
        }

        public void FireEndTransfer(string connectionId, int direction)
        {
            if (control != null) control.FireEndTransfer(connectionId, direction);
        }

        public void FireLog(string connectionId, int logLevel, string message, string logType)
        {
            if (control != null) control.FireLog(connectionId, logLevel, message, logType);
        }
	}

	/// <summary>
	/// Splits a string such as `a &lt;b&gt;, c` into pairs, here ("a", "b") and then ("", "c").
	/// Commas or semicolons separate entries, and angle brackets mark a value that follows a name.
	/// </summary>
	internal sealed class OptionParser
	{
		private const int StateInit = 0;
		private const int StateName = 1;
		private const int StateUri = 2;

		/// <summary>
		/// Replaces, rather than adds to, every JIt whose K() equals dirIn, so entries for other
		/// directions are kept.
		/// </summary>
		public static void Set(KQl newOptions, string optionsString, int dirIn)
        {
            OptionParser parser;
            // Runs backwards so RemoveAt does not shift entries that have not been checked yet.
            for (int i = newOptions.Count - 1; i >= 0; i--)
            {
                if (((JIt) newOptions[i]).K() == dirIn)
                {
                    newOptions.RemoveAt(i);
                }
            }

            parser = new OptionParser(optionsString);
            while (parser.parseNext())
            {
                newOptions.Add(new JIt(parser.Name(), parser.Value(), "", dirIn));
            }
        }

		/// <summary>
		/// Joins e() of every entry for the given direction with ", ". No matching entries give ""
		/// from KdJ.X().
		/// </summary>
		public static string Get(KQl options, int dirIn)
		{
			KdJ result = new KdJ();
			for (int i = 0; i < options.Count; i++)
			{
				JIt newOption = (JIt)options[i];
				if (newOption.K() == dirIn)
				{
					if (result.s() != 0)
					{
						result.GO(", ");
					}

					result.GO(newOption.e());
				}
			}

			return result.X();
		}

		/// <summary>
		/// Parse state that lives across parseNext calls: pos moves forward only, and curState
		/// carries over between calls.
		/// </summary>
		private int curState = StateInit;
		private int pos = 0;
		private int len = 0;
		private char[] chs = null;
		private string nextValue = "";
		private string nextName = "";

		internal OptionParser(string optionString)
		{
			// A null optionString throws here.
			chs = optionString.ToCharArray();
			len = chs.Length;
		}

		/**
		 * Parse options
		 * @return false if no more option exists, otherwise return true.
		 */

		public bool parseNext()
		{
			// Returns false once the input is used up. Input made only of separators and
			// whitespace also ends with false, since nothing moves startPos or endPos.
			if (pos == len)
			{
				//reach the end
				return false;
			}
			else
			{
				// Both results are reset, so an entry without a name reports "" for Name().
				nextName = nextValue = "";

				int startPos = pos; //position for option name
				int endPos = pos;
				bool inQuote = false;

				while (pos < len)
				{
					char c = chs[pos++];
					// Whitespace never moves endPos, so spaces before a separator are left out,
					// while spaces between other characters stay in.
					if (char.IsWhiteSpace(c))
						continue;	//skip whitespace

					if (curState == StateInit)
					{
						//skip delimiters at the beginning of the name
						if (c == ',' || c == ';') continue;
						// The entry starts at its first character that is neither whitespace nor a
						// separator.
						startPos = pos - 1;
						curState = StateName;
					}

					if (curState == StateName)
					{
						// A '<' outside quotes, after at least one name character, closes the name
						// (with surrounding quotes removed) and starts the value.
						if (c == '<' && endPos > startPos && !inQuote)
						{
							//String name ends, and URI begins.
							if (chs[startPos] == '\"')
							{
								startPos++;
							}

							if (chs[endPos - 1] == '\"')
							{
								endPos--;
							}

							nextName = new string(chs, startPos, endPos - startPos);

							startPos = pos - 1;
							curState = StateUri;
						}
						else if (!char.IsWhiteSpace(c))
						{
							if (c == '\"')
							{
								inQuote = !inQuote;
							}

							// A separator before any '<' ends an entry that has only a value, with
							// enclosing angle brackets removed. A semicolon ends it even inside
							// quotes; a comma does not.
							if ((!inQuote && c == ',') || c == ';')
							{
								//no URI for this nameValuePair
								if (chs[startPos] == '<')
								{
									startPos++;
								}

								if (chs[endPos - 1] == '>')
								{
									endPos--;
								}

								nextValue = new string(chs, startPos, endPos - startPos);
								curState = StateInit;
								return true;
							}

							// Inside quotes, a backslash skips the next character, so an escaped
							// quote does not end the quoted part.
							if (c == '\\' && inQuote && pos < len) pos++;
						}

						// endPos follows the last character consumed, so a later separator can cut
						// the entry there.
						endPos = pos;
					}
					else if (curState == StateUri)
					{
						if (!char.IsWhiteSpace(c))
						{
							// In the value part, the first comma or semicolon ends the entry, and
							// one pair of enclosing angle brackets is stripped.
							if (c == ',' || c == ';')
							{
								if (chs[startPos] == '<')
								{
									startPos++;
								}

								if (chs[endPos - 1] == '>')
								{
									endPos--;
								}

								nextValue = new string(chs, startPos, endPos - startPos);
								curState = StateInit;
								return true;
							}
						}

						endPos = pos;
					}
				} //while

				// Input ending without a separator still yields its last value, with brackets
				// stripped the same way.
				if (startPos != endPos)
				{
					if (chs[startPos] == '<')
					{
						startPos++;
					}

					if (chs[endPos - 1] == '>')
					{
						endPos--;
					}

					nextValue = new string(chs, startPos, endPos - startPos);
				}

				// True when the final entry had content. For "x", this call gives Name() "" and
				// Value() "x", and the next call returns false.
				return startPos != endPos;
			}
		}

		public string Value()
		{
			return nextValue;
		}

		public string Name()
		{
			return nextName;
		}
	}

	/// <summary>
	/// Exposes only a constructor that forwards both arguments to KCQ.
	/// </summary>
	internal sealed class TFTPServer : KCQ
	{
		//Constructors.
		public TFTPServer(object control, object controlObj) : base(control, controlObj)
		{
		}
	}
}

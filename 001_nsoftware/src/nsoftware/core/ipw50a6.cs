/*
 * Runs a TFTP transfer over UDP in octet mode. Action 1 downloads remoteFile, acknowledging each
 * DATA block and either writing it to localFile or passing a copy to the listener. Action 2
 * uploads localFile as 512-byte DATA blocks, each sent only after the previous one is
 * acknowledged. Every request, acknowledgment and data packet goes out through a(bool), which
 * resends sendBuffer on timeout until the packet handler a(byte[], ipw50v, int) sets replyReceived
 * for a packet whose block number equals blockNumber. Only one action runs at a time, and action 0
 * interrupts it by storing an error in hp, which the waiting loop throws.
 */
using nsoftware.core.j2cs;
using System.IO;
namespace nsoftware.core
{
	internal class ipw50a6 : ipw50bd
	{
		/// <summary>
		/// Passed to a(bool) as waitForReply: true waits for a matching reply, while !AwaitReply
		/// sends the final ACK of a download without waiting.
		/// </summary>
		private static bool AwaitReply = true;
		private static byte OpReadRequest = 1;
		private static byte OpWriteRequest = 2;
		private static byte OpData = 3;
		private static byte OpAck = 4;
		private static byte OpError = 5;
		private const int DefaultPort = 69;
		/// <summary>
		/// Action codes for e(int): ajn (0) interrupts and also marks currentAction as idle, ajo
		/// (1) downloads and ajp (2) uploads.
		/// </summary>
		internal const int ajn = 0;
		internal const int ajo = 1;
		internal const int ajp = 2;
		private const int HeaderSize = 4;
		private const int BlockSize = 512;
		/// <summary>
		/// A 4-byte header (opcode, block number) plus at most 512 data bytes; the packet handler
		/// rejects larger incoming packets.
		/// </summary>
		private const int MaxPacketSize = 516;
		private byte[] receiveBuffer = new byte[516];
		private byte[] sendBuffer = new byte[516];
		private int sendLength;
		private int receiveLength;
		/// <summary>
		/// Stays 0 until the first accepted reply. That reply's source port then becomes the only
		/// port accepted for the rest of the transfer.
		/// </summary>
		private int transferPort;
		private ipw50ca listener;
		private ipw50v localFile = ipw50v.a("");
		private ipw50v remoteFile = ipw50v.a("");
		private ipw50v remoteHost = ipw50v.a("");
		/// <summary>
		/// Number of resends after the first send: with 3, a packet goes out at most four times
		/// before error 201.
		/// </summary>
		private int maxRetransmits = 3;
		private int serverPort = 69;
		private long startTime;
		private int retransmitTimeout = 5;
		private bool replyReceived;
		private int lastOpcode = 0;
		/// <summary>
		/// An incoming packet must carry this block number to count as the awaited reply; the ACK
		/// and DATA builders also read it.
		/// </summary>
		private int blockNumber;
		private int currentAction = 0;
		public ipw50a6(object source, object context) : base(source, context)
		{
			if (source is ipw50ca)
			{
				listener = (ipw50ca)source;
			}
			s(60);
		}
		public void f()
		{
			e(1);
		}
		public void k()
		{
			e(0);
		}
		public void m()
		{
			e(2);
		}
		public void c(ipw50v fileName)
		{
			localFile = (fileName != null ? fileName : ipw50q.l);
		}
		public ipw50v c()
		{
			ipw50v result = localFile;
			return result;
		}
		public void b(ipw50v fileName)
		{
			remoteFile = (fileName != null ? fileName : ipw50q.l);
		}
		public ipw50v a()
		{
			ipw50v result = remoteFile;
			return result;
		}
		public void a(ipw50v host)
		{
			b(ipw50v.a(host));
			try
			{
				// Stores the resolved address as a string so the packet handler can compare it
				// with each packet's source address. If resolution throws ipw50o, the host text is
				// kept as given.
				remoteHost = ipw50v.a(ipw50h.c(host).ToString());
			}
			catch (ipw50o)
			{
				remoteHost = host;
			}
		}
		public ipw50v l()
		{
			ipw50v result = ipw50v.a(af());
			return result;
		}
		public void b(int count)
		{
			// Negative counts become 0, which means a single send with no resend.
			maxRetransmits = count > 0 ? count : 0;
		}
		public int h()
		{
			int result = maxRetransmits;
			return result;
		}
		public void d(int seconds)
		{
			retransmitTimeout = seconds;
		}
		public int i()
		{
			int result = retransmitTimeout;
			return result;
		}
		public void c(int port)
		{
			serverPort = port;
		}
		public int d()
		{
			int result = serverPort;
			return result;
		}
		/// <summary>
		/// Interrupt: records error 301 unless an error is already pending, then calls ipw50b.a on
		/// ho so the loop in a(bool) can see hp and throw it.
		/// </summary>
		internal void j()
		{
			lock (ho)
			{
				if (hp == null)
				{
					hp = new ipw50ax(301);
				}
				try
				{
					base.e(false);
				}
				catch (ipw50ax)
				{
				}
				ipw50b.a(ho);
			}
		}
		internal void n()
		{
			lock (ho)
			{
				// A start time of 0 is stored when the limit is 0, and the overall-limit check
				// is skipped in that case.
				startTime = (((ipw50al)this).d == 0 ? 0 : ipw50s.a());
				// Clearing hp here lets a new action start even after an earlier interrupt or
				// error.
				hp = null;
			}
		}
		public void e(int action)
		{
			Execute(action);
		}
		private void Execute(int action)
		{
			if (action == ajn)
			{
				j();
			}
			else
			{
				lock (ho)
				{
					// A second download or upload fails with 130 while one is running; interrupts
					// take the other branch and skip this check.
					if (currentAction != ajn)
					{
						throw new ipw50ax(130);
					}
					n();
					currentAction = action;
				}
				ipw50n output = null;
				ipw50n input = null;
				try
				{
					if (action != ajn)
					{
						x(0);
						y(serverPort);
						base.e(true);
					}
					switch (action)
					{
						case 1:
							transferPort = 0;
							// With an empty local file name no file is opened, and each block is
							// copied out and passed to the listener instead.
							if (localFile.d() > 0)
							{
								try
								{
									output = new ipw50l(ipw50v.a(localFile));
								}
								catch (IOException)
								{
									throw new ipw50ax(8127);
								}
							}
							// The reply to a read request must be DATA block 1, because the
							// handler only accepts a block number equal to blockNumber.
							blockNumber = 1;
							a(OpReadRequest);
							if (lastOpcode != OpData)
							{
								throw new ipw50ax(123);
							}
							b();
							for (; ; )
							{
								// Overall time limit in seconds from ((ipw50al)this).d, measured
								// from the startTime set in n(); once it has passed, error 201 is
								// thrown.
								if (((ipw50al)this).d != 0 && startTime + ((ipw50al)this).d * 1000 - ipw50s.a() <= 0L)
								{
									throw new ipw50ax(201);
								}
								int dataLength = receiveLength - 4;
								byte[] data;
								if (output != null)
								{
									try
									{
										output.b(receiveBuffer, 4, dataLength);
										data = ipw50q.j;
									}
									catch (IOException)
									{
										throw new ipw50ax(128);
									}
								}
								else
								{
									data = new byte[dataLength];
									ipw50s.a(receiveBuffer, 4, data, 0, data.Length);
								}
								// Position is the byte count so far: block 3 holding 100 bytes
								// gives 2 * 512 + 100 = 1124.
								a((blockNumber - 1) * 512 + dataLength, data);
								// A block under 512 bytes is the last one, and its ACK is sent
								// without waiting. Otherwise the ACK goes out and the loop waits
								// for the next DATA block, whose number b(bool) has already put in
								// blockNumber.
								if (dataLength < 512)
								{
									b(!AwaitReply);
									break;
								}
								b(AwaitReply);
								if (lastOpcode != OpData)
								{
									throw new ipw50ax(123);
								}
							}
							g();
							break;
						case 2:
							if (localFile.d() == 0)
							{
								throw new ipw50ax(126);
							}
							transferPort = 0;
							try
							{
								input = new ipw50f(ipw50v.a(localFile));
							}
							catch (IOException)
							{
								throw new ipw50ax(8127);
							}
							// A server accepts a write request with ACK block 0, so blockNumber
							// must be 0 while the request waits.
							blockNumber = 0;
							a(OpWriteRequest);
							if (lastOpcode != OpAck || receiveBuffer[2] * 256 + receiveBuffer[3] != 0)
							{
								throw new ipw50ax(125);
							}
							b();
							sendBuffer[0] = 0;
							sendBuffer[1] = OpData;
							int readCount = -1;
							blockNumber = 1;
							// readCount starts at -1 so the loop runs at least once. A DATA block
							// shorter than 512 bytes, including an empty one at end of file, ends the
							// loop after its ACK. For example, a file of exactly 1024 bytes sends
							// blocks 1, 2 and an empty block 3.
							while (readCount < 0 || readCount == 512)
							{
								if (((ipw50al)this).d != 0 && startTime + ((ipw50al)this).d * 1000 - ipw50s.a() <= 0L)
								{
									throw new ipw50ax(201);
								}
								// Block number in big-endian order: block 300 is stored as the
								// bytes 1 and 44.
								sendBuffer[2] = (byte)(blockNumber / 256);
								sendBuffer[3] = (byte)(blockNumber % 256);
								try
								{
									readCount = input.a(sendBuffer, 4, 512);
								}
								catch (IOException)
								{
									throw new ipw50ax(129);
								}
								// End of stream counts as an empty block, which ends the loop
								// after its ACK.
								if (readCount == -1)
								{
									readCount = 0;
								}
								sendLength = 4 + readCount;
								a(AwaitReply);
								if (lastOpcode != OpAck)
								{
									throw new ipw50ax(125);
								}
								byte[] chunk = new byte[readCount];
								ipw50s.a(sendBuffer, 4, chunk, 0, chunk.Length);
								a((blockNumber - 1) * 512 + readCount, chunk);
								blockNumber++;
							}
							g();
							break;
					}
				}
				finally
				{
					// A failure closing the download file becomes error 128; a failure closing the
					// upload file is ignored. After that, currentAction is reset and any error
					// left in hp is thrown.
					if (output != null)
					{
						try
						{
							output.a();
						}
						catch (IOException)
						{
							throw new ipw50ax(128);
						}
					}
					if (input != null)
					{
						try
						{
							input.a();
						}
						catch (IOException)
						{
						}
					}
					base.e(false);
					lock (ho)
					{
						currentAction = ajn;
						if (hp != null)
						{
							throw hp;
						}
					}
				}
			}
		}
		public int e()
		{
			int result = currentAction;
			return result;
		}
		/// <summary>
		/// Builds a read or write request as a zero byte, the opcode, the file name, a zero byte,
		/// "octet" and a zero byte, then sends it and waits for the matching reply.
		/// </summary>
		internal void a(byte opcode)
		{
			sendLength = 0;
			sendBuffer[sendLength++] = 0;
			sendBuffer[sendLength++] = opcode;
			byte[] fileName = ipw50bm.c(remoteFile);
			ipw50s.a(fileName, 0, sendBuffer, sendLength, fileName.Length);
			sendLength += fileName.Length;
			sendBuffer[sendLength++] = 0;
			byte[] mode = ipw50bm.c(ipw50v.a("octet"));
			ipw50s.a(mode, 0, sendBuffer, sendLength, mode.Length);
			sendLength += mode.Length;
			sendBuffer[sendLength++] = 0;
			a(AwaitReply);
			if (lastOpcode == OpError)
			{
				// An ERROR reply carries its code in bytes 2-3 and its message after them. Both go
				// into error 124, e.g. "Code: [2] " followed by the message and a period.
				int errorCode = ((receiveBuffer[2] & 255) << 8) + (receiveBuffer[3] & 255);
				throw new ipw50ax(124, ipw50v.a(ipw50v.a(ipw50v.a("Code: [" + errorCode + "] "), ipw50bm.a(receiveBuffer, 4, receiveLength - 4)), ipw50v.a(".")));
			}
		}
		/// <summary>
		/// Builds an ACK for blockNumber and then increments blockNumber, so after ACK 1 the
		/// handler waits for DATA block 2.
		/// </summary>
		internal void b(bool waitForReply)
		{
			sendLength = 0;
			sendBuffer[sendLength++] = 0;
			sendBuffer[sendLength++] = OpAck;
			sendBuffer[sendLength++] = (byte)(blockNumber / 256);
			sendBuffer[sendLength++] = (byte)(blockNumber % 256);
			blockNumber++;
			a(waitForReply);
			if (waitForReply && lastOpcode == OpError)
			{
				int errorCode = ((receiveBuffer[2] & 255) << 8) + (receiveBuffer[3] & 255);
				throw new ipw50ax(124, ipw50v.a(ipw50v.a(ipw50v.a("Code: [" + errorCode + "] "), ipw50bm.a(receiveBuffer, 4, receiveLength - 4)), ipw50v.a(".")));
			}
		}
		/// <summary>
		/// Sends sendBuffer once. When waiting, it resends each time retransmitTimeout seconds pass
		/// without a match, until maxRetransmits resends are used up.
		/// </summary>
		internal void a(bool waitForReply)
		{
			try
			{
				int retriesLeft = maxRetransmits;
				replyReceived = false;
				a(sendBuffer, 0, sendLength);
				g(true);
				if (!waitForReply)
				{
					return;
				}
				long deadline = ipw50s.a() + retransmitTimeout * 1000;
				while (!replyReceived && retriesLeft >= 0)
				{
					// An interrupt or error stored in hp ends the wait at once.
					if (hp != null)
					{
						throw hp;
					}
					lock (ho)
					{
						// Waits on ho for slightly longer than one timeout period.
						ab(retransmitTimeout * 1000 + 1);
					}
					// Only a passed deadline uses up a retry. With maxRetransmits 3, retriesLeft
					// goes 3, 2 and 1 with a resend each, then 0 without a resend, and -1 ends the
					// loop.
					if (ipw50s.a() >= deadline)
					{
						if (retriesLeft > 0)
						{
							a(sendBuffer, 0, sendLength);
							deadline = ipw50s.a() + retransmitTimeout * 1000;
						}
						retriesLeft--;
					}
				}
				if (!replyReceived)
				{
					throw new ipw50ax(201);
				}
			}
			finally
			{
				g(false);
			}
		}
		public override void a(byte[] packet, ipw50v sourceAddress, int sourcePort)
		{
			// Packets from any other address are ignored.
			if (!sourceAddress.c(ipw50v.a(remoteHost)))
			{
				return;
			}
			// Oversized packets are reported to the listener as error 122 and dropped.
			if (packet.Length > 516)
			{
				a(new ipw50ax(122, ipw50v.a("Packet too large.")));
			}
			else
			{
				// The first reply's port is adopted and passed to y; later packets from any other
				// port are dropped.
				if (transferPort != sourcePort)
				{
					if (transferPort != 0)
					{
						return;
					}
					transferPort = sourcePort;
					try
					{
						y(transferPort);
					}
					catch (ipw50ax)
					{
					}
				}
				receiveLength = packet.Length;
				ipw50s.a(packet, 0, receiveBuffer, 0, receiveLength);
				lastOpcode = ((receiveBuffer[0] & 255) << 8) + (receiveBuffer[1] & 255);
				// Bytes 0-1 give the opcode and bytes 2-3 the block number, both big-endian. Only
				// a block number equal to blockNumber counts as the awaited reply, e.g. bytes 0,
				// 3, 0, 2 while waiting for block 2.
				replyReceived = blockNumber == ((receiveBuffer[2] & 255) << 8) + (receiveBuffer[3] & 255);
				if (replyReceived)
				{
					g(false);
					ipw50b.a(ho);
				}
			}
		}
		/// <summary>
		/// The event forwarders hold ho and stay silent when an error is pending in hp or no
		/// listener was given.
		/// </summary>
		public virtual void b()
		{
			lock (ho)
			{
				if (hp == null && listener != null)
				{
					listener.b();
				}
			}
		}
		public virtual void a(int position, byte[] data)
		{
			lock (ho)
			{
				if (hp == null && listener != null)
				{
					listener.a(position, data);
				}
			}
		}
		public virtual void g()
		{
			lock (ho)
			{
				if (hp == null && listener != null)
				{
					listener.a();
				}
			}
		}
		public override void a(ipw50ax error)
		{
			lock (ho)
			{
				if (hp == null && listener != null)
				{
					listener.a(error.b(), error.c());
				}
			}
		}
	}
}

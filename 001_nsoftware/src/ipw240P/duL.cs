/*
 * Runs the client side of a TFTP exchange. A get (action 1) writes incoming data blocks to a
 * caller stream or local file. A put (action 2) reads a stream or file and sends it block by
 * block. Transfer sends the request through e and then loops over data and acknowledgement
 * packets, with u handling the send, wait and retransmit steps. Q takes each incoming packet,
 * filters it, copies it into receiveBuffer and sets opcode and packetReceived, which u, V and
 * Transfer then read. Progress goes out through the owner's events, and currentAction, guarded by
 * a lock on bgm, allows only one transfer at a time.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ipw240P;

namespace ipw240P
{
	internal sealed class duL : Bu {

		// control params
		private int blockSize = 512;
		/// <summary>
		/// 0 means idle, 1 a get and 2 a put; z() reports idle only when this is 0.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Source for puts; setting a non-empty local file through l clears both streams.
		/// </summary>
		private dSy inputStream = null;
		private dSy outputStream = null;
		/// <summary>
		/// Only governs caller-supplied streams; streams opened from localFile are closed in every
		/// case.
		/// </summary>
		private bool closeStreamAfterTransfer = true;


		// internal params
		private byte[] receiveBuffer = new byte[65468]; // receiving buffer
		/// <summary>
		/// 65468 is the largest block size, 65464, plus the 4-byte opcode and block header.
		/// </summary>
		private byte[] sendBuffer    = new byte[65468];
		private int sendLength = 0;
		private int receiveLength = 0;
		/// <summary>
		/// 0 until the first accepted reply; Q then keeps only packets from that source port.
		/// </summary>
		private int transferPort = 0; // server port of the current transfer.
		
		private dBu     owner = null;
		
		private string localFile = ""; // LocalFile
		private string remoteFile = ""; // RemoteFile
		private int    maxRetransmits = 3;  // MaxRetransmits
		private int    remotePort = 69;   // RemotePort		
		private int retransmitTimeout = 5; // Ack timeout in seconds
		/// <summary>
		/// Set by Q when a matching packet arrives and cleared by u before each send.
		/// </summary>
		private bool packetReceived = false; // true if the expected packet is received.
		private int  opcode = 0; // opcode of received packet.
		
		//current block number.
		private int blockNumber = 0;	
		/// <summary>
		/// Value the block counter wraps to after 65535; ss allows only 0 or 1.
		/// </summary>
		private int rolloverNumber = 0;
		private bool sendRolloverOption = false;
		/// <summary>
		/// Any value other than 1 selects octet mode in e.
		/// </summary>
		private int transferMode = 0; // 1 for netascii.
		/// <summary>
		/// Sent as the timeout option only when it is greater than zero.
		/// </summary>
		private int timeoutOption = 0; //timeout option.
	
		/// <summary>
		/// The owner is kept only when sender is a dBu; without it, the event methods do nothing.
		/// </summary>
		public duL(object sender, object ipworks) : base(sender, ipworks) {
			if (sender is dBu) {
				owner = (dBu)sender;
			}
			Initialize();
		}
		
		public override async Task r() {
			Initialize();
		}
		
		/// <summary>
		/// blockSize and timeoutOption are not reset here and keep their current values.
		/// </summary>
		private void Initialize() { // Initializes the tftp data from the constructor
			currentAction = 0;
			inputStream = null;
			outputStream = null;
			closeStreamAfterTransfer = true;
			receiveBuffer = new byte[65468];
			sendBuffer    = new byte[65468];
			sendLength = 0;
			receiveLength = 0;
			transferPort = 0;
			localFile = "";
			remoteFile = "";
			maxRetransmits = 3;
			remotePort = 69;
			retransmitTimeout = 5;
			packetReceived = false;
			opcode = 0;
			blockNumber = 0;
			rolloverNumber = 0;
			sendRolloverOption = false;
			transferMode = 0;
			jf(60);
		}
		
		public async Task X() { // GETs a file from the server.
			await g(1);
		}
		
		public async Task k() { // PUTs a file on the server.
			await g(2);
		}
		
		/// <summary>
		/// A null stream leaves localFile as it was.
		/// </summary>
		public async Task s(dSy stream) {
			outputStream = stream;
			if (stream != null) localFile = "";
		}
		
		public async Task R(dSy stream) {
			inputStream = stream;
			if (stream != null) localFile = "";
		}
		
		/// <summary>
		/// For each known name, Dj() selects a read that returns the value as a string, and
		/// otherwise the value is stored and "" is returned; unknown names go to the base class.
		/// </summary>
		protected internal override async Task<string> H(dxV config) {
			if (config.u("CloseStreamAfterTransfer")) {
				if (!config.Dj()) {
					closeStreamAfterTransfer = config.DB();
					return "";
				}
				return closeStreamAfterTransfer.ToString();
			}
			if (config.u("TransferMode")) {
				if (config.Dj()) {
					return b().ToString();
				}
				n(config.Dp());
				return "";
			}
			if (config.u("BlockSize")) {
				if (config.Dj()) {
					return SS().ToString();
				}
				sQ(config.Dp());
				return "";
			}
			if (config.u("RollOverNumber")) {
				if (config.Dj()) {
					return SX().ToString();
				}
				ss(config.Dp());
				return "";
			}
			if (config.u("SendRolloverOption")) {
				if (config.Dj()) {
					return SL().ToString();
				}
				sI(config.DB());
				return "";
			}
			if (config.u("TimeoutOption")) {
				if (config.Dj()) {
					return Sy().ToString();
				}
				sR(config.Dp());
				return "";
			}
			return await base.H(config);
		}
		
		public string q() {
			return localFile;
		}
		
		/// <summary>
		/// A non-empty file name takes over from any stream that was set.
		/// </summary>
		public void l(string value) {
			localFile = dxa.R(value);
			if (localFile.Length != 0) {
				outputStream = null;
				inputStream = null;
			}
		}
		
		public void c(string value) {
			remoteFile = value != null ? value : "";
		}
		
		public string P() {
			return remoteFile;
		}
		
		public void b(string value) {
			I(value);
		}
		
		public string n() {
			return Ls();
		}
		
		public void F(int value) {
			// Negative values clamp to 0, which allows one send and no resends before u throws a
			// timeout.
			maxRetransmits = value > 0 ? value : 0;
		}
		
		public int d() {
			return maxRetransmits;
		}
		
		public void m(int value) {
			retransmitTimeout = value;
		}
		
		public int c() {
			return retransmitTimeout;
		}
		
		public void h(int value) {
			remotePort = value;
		}
		
		public int i() {
			return remotePort;
		}
		
		public int b() {
			return transferMode;
		}
		
		public void n(int value) {
			transferMode = value;
		}
		
		public bool z() {
			return currentAction == 0;
		}
		
		public async Task g(int action) {
			await Transfer(action);
		}
		
		/// <summary>
		/// Example: 65535 becomes 65536, which is out of the 16-bit range, so the counter restarts
		/// at the rollover value of 0 or 1.
		/// </summary>
		private void IncrementBlock() {
			blockNumber++;
			if (blockNumber > 65535) {
				blockNumber = SX();
			}
		}
		
		private async Task Transfer(int action) {
			// Action 0 calls jB and leaves currentAction untouched.
			if (action == 0) {
				await jB();
				return;
			}

			// The check and the set share one lock, so a second concurrent call throws 130 instead
			// of running alongside the first.
			lock (bgm) {
				if (currentAction != 0) {throw new dxQ(130, "Busy performing current action.");}
				Ma();
				currentAction = action;
			}

			try {
				tY(0);
				tm(remotePort);
				await f(true);
			} catch {
				lock (bgm) {
					currentAction = 0;
				}
				throw;
			}

			dSy outStream = null;
			dSy inStream = null;
			byte[] data = null;
			int length;
			int requestedBlockSize = 0;
			dxQ closeError = null;
			bool completed = false;
			
			try {
				switch (action) {
				case 1:
					if (outputStream == null) {
						if (localFile.Length == 0) throw new dxQ(126, "A valid local file must be provided for put operations.");
						try {
							outStream = new dSQ(new dSx(localFile));
						} catch (System.IO.IOException ex) {
							string afErrorMessage = "Cannot open local file: " + dxQ.g(ex);
							throw new dxQ(127, afErrorMessage);
						}
					} else {
						outStream = outputStream;
					}

					transferPort = 0;
					// The first DATA packet must carry block 1 for Q to accept it.
					blockNumber = 1;
					await e(1);
					// A server that ignores options answers with plain data in 512-byte blocks.
					if (opcode == 3 && SS() != 512) {
						// The requested size is saved so the finally block can restore it after
						// this transfer has fallen back to 512.
						requestedBlockSize = SS();
						blockSize = 512;
					}
					// For an option acknowledgement, V acks block 0, and because packetReceived is
					// still true it advances blockNumber to 1 before waiting for data.
					if (opcode == 6) {
						blockNumber = 0;
						await V(true);
					}
					if (opcode != 3) throw new dxQ(123, "Wrong response from server.");

					lock (bgm) {
						t(1);
						R(1, 0, -1, Md.bfx);
					}

					while (true) {
						// Payload length excludes the 4-byte header.
						length = receiveLength - 4;
						if (outStream != null) {
							try {
								await outStream.Bj(receiveBuffer, 4, length);
								data = Md.bfx;
							} catch (System.IO.IOException ex) {
								string afErrorMessage = "Cannot write to local file: " + dxQ.g(ex);
								throw new dxQ(128, afErrorMessage);
							}
						} else {
							data = new byte[length];
							System.Array.Copy(receiveBuffer, 4, data, 0, data.Length);
						}

						lock (bgm) {
							// The byte offset is reported with percent -1. Example: block 3 of 100
							// bytes at size 512 gives 2*512+100 = 1124.
							R(1, (blockNumber - 1) * SS() + length, -1, data);
						}

						// A short block, including an empty one when the data is an exact multiple
						// of the block size, ends the get; the final ack is sent without waiting.
						if (length < SS()) {
							await V(false);
							break;
						} else {
							await V(true);
							if (opcode != 3) {
								throw new dxQ(123, "Wrong response from server.");
							}
						}
					}

					lock (bgm) {
						z(1);
					}
					break;

				case 2:
					long fileSize = 0;
					
					if (inputStream == null) {
						if (localFile.Length == 0) {
							throw new dxQ(126, "A valid local file must be provided for put operations.");
						}
						try {
							inStream = new dSF(new dST(localFile));
						} catch (System.IO.IOException ex) {
							string afErrorMessage = "Cannot open local file: " + dxQ.g(ex);
							throw new dxQ(127, afErrorMessage);
						}
					} else {
						inStream = inputStream;
					}
					
					try {
						// If the size can't be read, fileSize stays 0 and every progress event
						// reports 100 percent.
						fileSize = inStream.yE();
					} catch (Exception) {
					}

					transferPort = 0;
					// A write request is answered by an ACK of block 0, so Q must expect 0 here.
					blockNumber = 0;		
					await e(2);
					// Without an option acknowledgement the server ignored the options, so
					// 512-byte blocks are sent.
					if (opcode != 6 && SS() != 512) {
						requestedBlockSize = SS();
						blockSize = 512;
					}
					// Only an option acknowledgement or an ACK carrying block 0 is accepted.
					if (opcode != 6 && (opcode != 4 || receiveBuffer[2] * 256 + receiveBuffer[3] != 0)) {
						throw new dxQ(125, "Invalid server response.");
					}

					lock (bgm) {
						t(0);
						R(0, 0, 0, Md.bfx);
					}

					sendBuffer[0] = 0;
					sendBuffer[1] = 3;

					// Seeding length with the block size makes the loop run at least once; it
					// stops after the first short block, so an exact multiple of the block size
					// ends with an empty block.
					length = SS();

					blockNumber = 1;

					while (length == SS()) {
						sendBuffer[2] = (byte)(blockNumber / 256);
						sendBuffer[3] = (byte)(blockNumber % 256);

						try {
							int afReturnLen = 0;
							
							length = 0;
							// Reads until the block is full or BB returns -1 at end of input.
							while (length < SS()) {
								afReturnLen = await inStream.BB(sendBuffer, 4 + length, SS() - length);
								if (afReturnLen == -1) break;
								length = length + afReturnLen;
							}
						} catch (System.IO.IOException ex) {
							string afErrorMessage = "Cannot read from local file: " + dxQ.g(ex);
							throw new dxQ(129, afErrorMessage);
						}

						sendLength = length + 4;

						await u(true);
						
						if (opcode != 4) {
							throw new dxQ(125, "Invalid server response.");
						}

						data = new byte[length];
						System.Array.Copy(sendBuffer, 4, data, 0, data.Length);
						
						lock(bgm) {
							long transferred = (blockNumber - 1) * SS() + length;
							// Example: fileSize 1536, block 3 of 512 bytes gives 1536 transferred
							// and 100 percent.
							R(0, (int)transferred, fileSize == 0 ? 100 : (int)(100L * transferred / fileSize), data);
						}
						data = null;
						// The ack for this block arrived, so the counter moves on to the next
						// block to send and to expect.
						IncrementBlock(); //Increase block counter.
					}

					lock (bgm) {
						z(0);
					}
					break;
				}
				completed = true;
			} finally {
				// Streams opened here are always closed; caller streams are closed only when
				// closeStreamAfterTransfer is set.
				if ((outputStream == null || closeStreamAfterTransfer) && outStream != null) {
					try {
						outStream.yD();
					} catch (System.IO.IOException ex) {
						string afErrorMessage = "Cannot write to local file: " + dxQ.g(ex);
						closeError = new dxQ(128, afErrorMessage);
					}
				}

				if ((inputStream == null || closeStreamAfterTransfer) && inStream != null) {
					try {
						inStream.yD();
					} catch (System.IO.IOException) {
						// Ignore error.
					}
				}
				
				await f(false);
				
				lock (bgm) {
					currentAction = 0;
					l();
				}
				// Undoes the fallback to 512 so the next request asks for the configured size
				// again.
				if (requestedBlockSize != 0) {
					blockSize = requestedBlockSize;
				}
				// The close error is thrown only after success, so it never hides an exception
				// already in flight.
				if (completed && closeError != null) {
					throw closeError;
				}
			}
		}
		
		/// <summary>
		/// Writes name, a zero byte, the decimal value and a zero byte at sendLength, then advances
		/// it.
		/// </summary>
		private void AppendOption(string name, int value) {
			byte[] bytes = dxa.so(name);
			System.Array.Copy(bytes, 0, sendBuffer, sendLength, bytes.Length);
			sendLength += bytes.Length;
			sendBuffer[sendLength++] = 0;
			bytes = dxa.so(value.ToString());
			System.Array.Copy(bytes, 0, sendBuffer, sendLength, bytes.Length);
			sendLength += bytes.Length;
			sendBuffer[sendLength++] = 0;
		}
		
		/// <summary>
		/// Layout: 2-byte opcode, remote file name and zero, mode and zero, then any options.
		/// </summary>
		internal async Task e(byte requestOpcode) { // send a read or write request.
			sendLength = 0;
			
			sendBuffer[sendLength++] = 0;
			sendBuffer[sendLength++] = requestOpcode;
			byte[] nameBytes = dxa.so(remoteFile);
			System.Array.Copy(nameBytes, 0, sendBuffer, sendLength, nameBytes.Length);
			sendLength += nameBytes.Length;
			sendBuffer[sendLength++] = 0;
			
			string mode = b() == 1 ? "netascii" : "octet";

			byte[] modeBytes = dxa.so(mode);
			System.Array.Copy(modeBytes, 0, sendBuffer, sendLength, modeBytes.Length);
			sendLength += modeBytes.Length;
			sendBuffer[sendLength++] = 0;

			if (512 != this.SS()) { // Send blocksize if set to something else than 512.
				AppendOption("blksize", this.SS());
			}
			if (SL()) {
				AppendOption("rollover", SX());
			}
			if (Sy() > 0) {
				AppendOption("timeout", Sy());
			}
			
			await u(true);
			
			// An error reply carries its code in bytes 2 and 3 and a message from byte 4, minus
			// the trailing zero.
			if (opcode == 5) {
				int errorCode = dxa.m(receiveBuffer, 2, 2);
				string afErrorMessage = "Server error. [" + errorCode.ToString() + "] ";
				afErrorMessage += dxa.sQ(receiveBuffer, 4, Math.Max(0, receiveLength - 4 - 1)) + ".";

				throw new dxQ(124, afErrorMessage);
			}
			
		}
		
		/// <summary>
		/// The ack carries the current blockNumber; after a matching packet the counter advances so
		/// Q then expects the next block.
		/// </summary>
		internal async Task V(bool waitForReply) { // send an acknowledgement.
			sendLength = 0;
			sendBuffer[sendLength++] = 0;
			sendBuffer[sendLength++] = 4;
			sendBuffer[sendLength++] = (byte)(blockNumber / 256);
			sendBuffer[sendLength++] = (byte)(blockNumber % 256);
			if (packetReceived) {
				IncrementBlock();
			}
			
			await u(waitForReply);
			
			if (!waitForReply) return;
			if (opcode == 5) {
				int errorCode = dxa.m(receiveBuffer, 2, 2);
				string afErrorMessage = "Server error. [" + errorCode.ToString() + "] ";
				afErrorMessage += dxa.sQ(receiveBuffer, 4, receiveLength - 4) + ".";

				throw new dxQ(124, afErrorMessage);
			}
		}
		
		internal async Task u(bool waitForReply) { // send the packet and wait for the reply.
			int retries = maxRetransmits;
			try {
				packetReceived = false;
				await E(sendBuffer, 0, sendLength);
				await jv(true);
				if (packetReceived) {
					await jr(1);
				}
				if (!waitForReply) return;
				
				// retransmitTimeout is in seconds and is scaled by 1000 to match the dxS.V()
				// values.
				long deadline = dxS.V() + retransmitTimeout * 1000;
				// Example with maxRetransmits 3: one first send plus three resends, each given a
				// full timeout, then a timeout error once retries drops below 0.
				while (!packetReceived && retries >= 0) {
					l();
					await jr(retransmitTimeout * 1000 + 1);
					if (dxS.V() >= deadline) {
						if (retries > 0) {
							await E(sendBuffer, 0, sendLength);
							deadline = dxS.V() + retransmitTimeout * 1000;
						}
						retries--;
					}
				}
				if (!packetReceived) throw new dxQ(201, "Timeout.");
			} finally {
				await jv(false);
			}
		}
		
		public override async Task Q(byte[] packet, string host, int port) {
			if (!host.Equals(LU())) return;
			if (packet.Length < 4) return;
			// Option acknowledgements are exempt from the block-size limit because their length
			// does not depend on it.
			if (packet.Length > receiveBuffer.Length || (packet.Length > 4 + SS() && dxa.m(packet, 0, 2) != 6)) {
				FireError(122, "Packet too large.");
				return;
			}
			if (transferPort != port) {
				// Packets from any other port are dropped once a port is fixed.
				if (transferPort != 0) return;
				transferPort = port;
				try {
					tm(transferPort);
				} catch (dxQ) {
				}
			}
			// Once the awaited reply is in, later packets are left until the next send.
			if (packetReceived) {
				return;
			}
			receiveLength = packet.Length;
			System.Array.Copy(packet, 0, receiveBuffer, 0, receiveLength);
			opcode = dxa.m(receiveBuffer, 0, 2);
			// Error and option-acknowledgement packets are always taken; data and acks only when
			// their block field equals blockNumber.
			packetReceived = opcode == 5 || blockNumber == dxa.m(receiveBuffer, 2, 2) || opcode == 6;
			if (512 != SS()) {
				if (opcode == 6) {
					// There must be room for the 7 bytes of "blksize" after the opcode.
					if (receiveLength < 2 + 7) {
						FireError(131, "Unknown blocksize ack package.");
						return;
					}
					string option = dxa.z(receiveBuffer, 2, 7);
					if (!dxa.sF(option, "blksize")) {
						FireError(131, "Unknown blocksize ack package.");
						return;
					}
					byte[] value = new byte[5];
					int count = 0;
					// Reads up to 5 digits from offset 10 (opcode 2, name 7, zero 1), stopping at
					// a zero byte.
					for (int index = 0; index < value.Length && 10 + index < receiveLength; index++) {
						if (receiveBuffer[10 + index] == 0) {
							break;
						}
						count++;
						value[index] = receiveBuffer[10 + index];
					}
					try {
						option = dxa.z(value, 0, count);
						int size = int.Parse(option);
						// The server's size is adopted; a value sQ rejects, or one that doesn't
						// parse, is reported as error 131.
						sQ(size);
					} catch (Exception) {
						FireError(131, "Unknown blocksize number.");
						return;
					}
				}
			}
			if (packetReceived) {
				await jv(false);
				MM.f(bgm);
			}
		}
		
		public void t(int direction) {
			if (owner != null) owner.FireStartTransfer(direction);
		}
		
		public void R(int direction, int bytesTransferred, int percentDone, byte[] text) {
			if (owner != null) owner.FireTransfer(direction, bytesTransferred, percentDone, text);
		}
		
		public void z(int direction) {
			if (owner != null) owner.FireEndTransfer(direction);
		}
		
		public override void FireError(int errorCode, string description) {
			if (owner != null) owner.FireError(errorCode, description);
		}
		
		public int SS() {
			return blockSize;
		}
		
		public void sQ(int value) {
			// Values are limited to 8 through 65464 so a block plus its header fits in the
			// buffers.
			if (value > 65464 || value < 8) {
				throw new dxQ("Block size must be between " + 8.ToString() + " and " + 65464.ToString() + " .");
			}
			blockSize = value;
		}
		
		public int SX() {
			return rolloverNumber;
		}
		
		public void ss(int value) {
			if (value != 0 && value != 1) {
				throw new dxQ("RollOverNumber must be 1 or 0 ");
			}
			rolloverNumber = value;
		}
		
		public int Sy() {
			return timeoutOption;
		}
		
		public void sR(int value) {
			timeoutOption = value;
		}
		
		public bool SL() {
			return sendRolloverOption;
		}
		
		public void sI(bool value) {
			sendRolloverOption = value;
		}
	}
}

/*
 * Runs a TFTP transfer over UDP: a read request that downloads into a file or stream, or a write
 * request that uploads from one. DoAction drives the exchange on the caller's thread, building
 * each packet in sendBuffer and sending it through Yd, which retransmits until Ey, the receive
 * callback, stores a matching reply in receiveBuffer and signals wtk. blockNumber, lastOpcode and
 * replyReceived are shared by both sides and tell the waiter what arrived. A block size the server
 * ignores falls back to 512 for that transfer only.
 */
using System;
using System.IO;
using System.Threading;
using melnoLor;

namespace melnoLor {
	internal sealed class RSc : melnoLor.RYE {
		private int blockSize = 512;
		private int currentAction = 0;
		private melnoLor.RiR uploadStream = null;
		private melnoLor.RiR downloadStream = null;
		private bool closeStreamAfterTransfer = true;
		/// <summary>
		/// Sized for the largest block YR accepts, 65464, plus the 4-byte opcode and block-number
		/// header: 65468.
		/// </summary>
		private byte[] receiveBuffer = new byte[65468];
		private byte[] sendBuffer = new byte[65468];
		private int sendLength = 0;
		private int receiveLength = 0;
		private int serverPort = 0;
		
		private melnoLor.Rll owner = null;
		private string localFile = "";
		private string remoteFile = "";
		private int maxRetransmits = 3;
		private int remotePort = 69;
		private int retransmitTimeout = 5;
		private bool replyReceived = false;
		private int lastOpcode = 0;
		private int blockNumber = 0;
		/// <summary>
		/// Kept to 0 or 1 by Yp; it is the block number that follows 65535 and the value offered as
		/// the rollover option.
		/// </summary>
		private int rollOverNumber = 0;
		private bool sendRolloverOption = false;
		private int transferMode = 0;
		private int timeoutOption = 0;
		public RSc(object component, object context) : base(component, context) {
			if (component is melnoLor.Rll) {
				owner = (melnoLor.Rll) component;
			}
			Reset();
		}
		
		public override void AN() {
			Reset();
		}
		
		private void Reset() {
			currentAction = 0;
			uploadStream = null;
			downloadStream = null;
			closeStreamAfterTransfer = true;
			receiveBuffer = new byte[65468];
			this.sendBuffer = new byte[65468];
			sendLength = 0;
			receiveLength = 0;
			this.serverPort = 0;
			localFile = "";
			remoteFile = "";
			maxRetransmits = 3;
			remotePort = 69;
			retransmitTimeout = 5;
			replyReceived = false;
			lastOpcode = 0;
			blockNumber = 0;
			rollOverNumber = 0;
			sendRolloverOption = false;
			transferMode = 0;
			AK(60);
		}
		
		public void Y() {
			X(1);
		}
		
		public void w() {
			X(2);
		}
		
		public void q(melnoLor.RiR stream) {
			downloadStream = stream;
			if (stream != null) localFile = "";
		}
		
		public void Y(melnoLor.RiR stream) {
			uploadStream = stream;
			if (stream != null) localFile = "";
		}
		/// <summary>
		/// When setting.H() is true the current value is returned as text; otherwise the value is
		/// applied and an empty string returned. Unknown names go to the base class.
		/// </summary>
		protected internal override string AR(melnoLor.RoW setting) {
			if (setting.X("CloseStreamAfterTransfer")) {
				if (!setting.H()) {
					closeStreamAfterTransfer = setting.G();
					return "";
				}
				else {
					return closeStreamAfterTransfer.ToString() ?? "";
				}
			}
			else  {
				if (setting.X("TransferMode")) {
					if (setting.H()) {
						return this.i().ToString() ?? "";
					}
					this.S(setting.U());
				}
				else if (setting.X("BlockSize")) {
					if (setting.H()) {
						return G().ToString() ?? "";
					}
					this.YR(setting.U());
				}
				else if (setting.X("RollOverNumber")) {
					if (setting.H()) {
						return H().ToString() ?? "";
					}
					this.Yp(setting.U());
				}
				else if (setting.X("SendRolloverOption")) {
					if (setting.H()) {
						return L().ToString() ?? "";
					}
					Yg(setting.G());
				}
				else if (setting.X("TimeoutOption")) {
					if (setting.H()) {
						return e().ToString() ?? "";
					}
					YN(setting.U());
				}
				else  {
					return base.AR(setting);
				}
				return "";
			}
		}
		public string P() {
			return localFile;
		}
		
		/// <summary>
		/// A non-empty local file replaces any stream set through q or Y, and those clear
		/// localFile, so whichever was set last is used.
		/// </summary>
		public void w(string value) {
			localFile = melnoLor.Roz.Y(value);
			if (localFile.Length != 0) {
				downloadStream = null;
				uploadStream = null;
			}
		}
		
		public void k(string value) {
			remoteFile = (object) value != null ? value : "";
		}
		public string o() {
			return remoteFile;
		}
		
		public void m(string value) {
			jg(value);
		}
		public string k() {
			return aQ();
		}
		
		public void a(int value) {
			// Negative counts become 0, which still gives one send and one timeout period in Yd.
			maxRetransmits = value > 0 ? value : 0;
		}
		public int D() {
			return maxRetransmits;
		}
		
		public void o(int value) {
			retransmitTimeout = value;
		}
		public int U() {
			return retransmitTimeout;
		}
		
		public void i(int value) {
			remotePort = value;
		}
		public int q() {
			return remotePort;
		}
		public int i() {
			return transferMode;
		}
		public void S(int value) {
			transferMode = value;
		}
		public bool a() {
			return currentAction == 0;
		}
		
		public void X(int action) {
			DoAction(action);
		}
		
		/// <summary>
		/// Wraps past 65535 to the rollover number: with RollOverNumber 1 the block after 65535 is
		/// 1, with 0 it is 0.
		/// </summary>
		private void NextBlockNumber() {
			blockNumber++;
			if (blockNumber > 65535) {
				blockNumber = H();
			}
		}
		
		private void DoAction(int action) {
			if (action == 0) {
				xA();
			}
			else {
				// Only one transfer runs at a time: currentAction is claimed under wtk and cleared
				// in the finally block, or at once if setup fails.
				lock (wtk) {
					if (currentAction != 0) {
						throw new melnoLor.RMF(130, "Busy performing current action.");
					}
					this.xl();
					currentAction = action;
				}
				if (action != 0) {
					try {
						qA(0);
						this.qx(remotePort);
						IV(true);
					}
					catch {
						lock (wtk) {
							currentAction = 0;
						}
						throw;
					}
				}
				melnoLor.RiR output = null;
				melnoLor.RiR input = null;
				int requestedBlockSize = 0;
				melnoLor.RMF closeError = null;
				bool completed = false;
				try {
					byte[] chunk;
					long totalSize;
					int bytesRead;
					switch (action) {
					case 1:
						if (downloadStream == null) {
							if (localFile.Length == 0) throw new melnoLor.RMF(126, "A valid local file must be provided for put operations.");
							try {
								output = (melnoLor.RiR) (System.IO.Stream) new melnoLor.RMV((System.IO.Stream) (melnoLor.RiR) new melnoLor.RiS(localFile));
							}
							catch (System.IO.IOException ex) {
								string message = "Cannot open local file: " + melnoLor.RMF.L(ex);
								throw new melnoLor.RMF(127, message);
							}
						}
						else  {
							output = downloadStream;
						}
						// Zeroed so Ey adopts the port of the first reply as the server port for
						// this transfer.
						this.serverPort = 0;
						blockNumber = 1;
						this.Yq(1);
						// A server that ignores options answers with plain data in 512-byte blocks.
						if (lastOpcode == 3 && G() != 512) {
							requestedBlockSize = G();
							blockSize = 512;
						}
						// An option acknowledgement is answered with an ACK of block 0; YY then
						// advances blockNumber to 1 and waits for the first DATA.
						if (lastOpcode == 6) {
							blockNumber = 0;
							this.YY(true);
						}
						if (!(lastOpcode == 3)) throw new melnoLor.RMF(123, "Wrong response from server.");
						lock (wtk) {
							this.Yh(1);
							v(1, 0, -1, melnoLor.RoB.j);
						}
						while (true) {
							// Each DATA packet carries a 4-byte header, so the payload is
							// everything after it.
							int dataLength = receiveLength - 4;
							if (output != null) {
								try {
									output.Ef(receiveBuffer, 4, dataLength);
									chunk = melnoLor.RoB.j;
								}
								catch (System.IO.IOException ex) {
									string message = "Cannot write to local file: " + melnoLor.RMF.L(ex);
									throw new melnoLor.RMF(128, message);
								}
							}
							else  {
								chunk = new byte[dataLength];
								melnoLor.RMa.U(receiveBuffer, 4, chunk, 0, chunk.Length);
							}
							lock (wtk) {
								// blockNumber is the block just received, so a third 512-byte
								// block carrying 100 bytes reports 2 * 512 + 100 = 1124.
								v(1, (blockNumber - 1) * G() + dataLength, -1, chunk);
							}
							// A block shorter than the block size ends the transfer and its ACK is
							// sent without waiting; otherwise YY(true) acknowledges and waits for
							// the next DATA.
							if (dataLength < G()) {
								this.YY(false);
								break;
							}
							this.YY(true);
							if (!(lastOpcode == 3)) {
								throw new melnoLor.RMF(123, "Wrong response from server.");
							}
						}
						lock (wtk) {
							this.Yl(1);
						}
						break;
					case 2:
						totalSize = 0L;
						if (uploadStream == null) {
							if (localFile.Length == 0) {
								throw new melnoLor.RMF(126, "A valid local file must be provided for put operations.");
							}
							try {
								input = (melnoLor.RiR) (System.IO.Stream) new melnoLor.RMq((System.IO.Stream) (melnoLor.RiR) new melnoLor.Rit(localFile));
							}
							catch (System.IO.IOException ex) {
								string message = "Cannot open local file: " + melnoLor.RMF.L(ex);
								throw new melnoLor.RMF(127, message);
							}
						}
						else  {
							input = uploadStream;
						}
						// A size that cannot be read leaves totalSize at 0, and progress is then
						// reported as 100 percent.
						try {
							totalSize = input.cN();
						}
						catch (System.Exception) {
						}
						this.serverPort = 0;
						blockNumber = 0;
						this.Yq(2);
						// Without an OACK the server ignored the options, so 512-byte blocks are
						// sent.
						if (lastOpcode != 6 && G() != 512) {
							requestedBlockSize = G();
							blockSize = 512;
						}
						// The request must be answered by an OACK or by an ACK of block 0.
						if (lastOpcode != 6 && (lastOpcode != 4 || receiveBuffer[2] * 256 + receiveBuffer[3] != 0)) {
							throw new melnoLor.RMF(125, "Invalid server response.");
						}
						lock (wtk) {
							this.Yh(0);
							v(0, 0, 0, melnoLor.RoB.j);
						}
						this.sendBuffer[0] = 0;
						this.sendBuffer[1] = 3;
						// Seeding bytesRead with the block size enters the loop once; it repeats
						// while a full block was read. A 1024-byte file with 512-byte blocks sends
						// blocks 1 and 2 full and block 3 empty, which marks the end.
						bytesRead = G();
						blockNumber = 1;
						for (; bytesRead == G(); NextBlockNumber()) {
							this.sendBuffer[2] = (byte) (blockNumber / 256);
							this.sendBuffer[3] = (byte) (blockNumber % 256);
							byte[] sentData;
							try {
								bytesRead = 0;
								// The stream may return fewer bytes per call, so reads repeat
								// until the block is full or -1 marks the end.
								while (!(bytesRead == G())) {
									int count = input.El(this.sendBuffer, 4 + bytesRead, G() - bytesRead);
									if (count == -1) {
										break;
									}
									bytesRead += count;
								}
							}
							catch (System.IO.IOException ex) {
								string message = "Cannot read from local file: " + melnoLor.RMF.L(ex);
								throw new melnoLor.RMF(129, message);
							}
							sendLength = 4 + bytesRead;
							// Yd waits for a reply with this block number; an ERROR reply is
							// accepted too and then fails the opcode check.
							this.Yd(true);
							if (!(lastOpcode == 4)) {
								throw new melnoLor.RMF(125, "Invalid server response.");
							}
							sentData = new byte[bytesRead];
							melnoLor.RMa.U(this.sendBuffer, 4, sentData, 0, sentData.Length);
							lock (wtk) {
								long transferred = (blockNumber - 1) * G() + bytesRead;
								v(0, (int) transferred, totalSize == 0L ? 100 : (int) (100L * transferred / totalSize), sentData);
							}
						}
						lock (wtk) {
							this.Yl(0);
						}
						break;
					}
					completed = true;
				}
				finally {
					// Only streams this method opened, or caller streams when
					// CloseStreamAfterTransfer is set, are closed. An error closing the output is
					// thrown only if the transfer finished, so it never hides an exception already
					// in flight; input close errors are ignored.
					if ((downloadStream == null || closeStreamAfterTransfer) && output != null) {
						try {
							output.cB();
						}
						catch (System.IO.IOException ex) {
							string message = "Cannot write to local file: " + melnoLor.RMF.L(ex);
							closeError = new melnoLor.RMF(128, message);
						}
					}
					if ((uploadStream == null || closeStreamAfterTransfer) && input != null) {
						try {
							input.cB();
						}
						catch (System.IO.IOException) {
						}
					}
					IV(false);
					lock (wtk) {
						currentAction = 0;
						((melnoLor.RoB) this).q();
					}
					// Restores the block size replaced by 512 when the server ignored the option.
					if (requestedBlockSize != 0) {
						blockSize = requestedBlockSize;
					}
					if (completed && closeError != null) {
						throw closeError;
					}
				}
			}
		}
		
		/// <summary>
		/// Appends name, NUL, decimal value, NUL at sendLength; blksize 1024 adds the bytes of
		/// blksize, 0, 1024, 0.
		/// </summary>
		private void AppendOption(string name, int value) {
			byte[] bytes = melnoLor.Roz.YX(name);
			melnoLor.RMa.U(bytes, 0, this.sendBuffer, sendLength, bytes.Length);
			sendLength += bytes.Length;
			this.sendBuffer[sendLength++] = 0;
			string text = value.ToString() ?? "";
			bytes = melnoLor.Roz.YX(text);
			melnoLor.RMa.U(bytes, 0, this.sendBuffer, sendLength, bytes.Length);
			sendLength += bytes.Length;
			this.sendBuffer[sendLength++] = 0;
		}
		
		/// <summary>
		/// Builds the request from scratch: opcode, remote file name, NUL, mode, NUL, then only
		/// options that differ from defaults. An ERROR reply becomes exception 124 with the
		/// server's code from bytes 2 and 3 and its text from byte 4 minus the trailing NUL.
		/// </summary>
		internal void Yq(byte requestOpcode) {
			sendLength = 0;
			this.sendBuffer[sendLength++] = 0;
			this.sendBuffer[sendLength++] = requestOpcode;
			byte[] nameBytes = melnoLor.Roz.YX(remoteFile);
			melnoLor.RMa.U(nameBytes, 0, this.sendBuffer, sendLength, nameBytes.Length);
			sendLength += nameBytes.Length;
			this.sendBuffer[sendLength++] = 0;
			string mode = this.i() == 1 ? "netascii" : "octet";
			byte[] modeBytes = melnoLor.Roz.YX(mode);
			melnoLor.RMa.U(modeBytes, 0, this.sendBuffer, sendLength, modeBytes.Length);
			sendLength += modeBytes.Length;
			this.sendBuffer[sendLength++] = 0;
			if (!(512 == G())) {
				this.AppendOption("blksize", G());
			}
			if (L()) {
				this.AppendOption("rollover", H());
			}
			if (e() > 0) {
				this.AppendOption("timeout", e());
			}
			this.Yd(true);
			if (lastOpcode == 5) {
				int errorCode = melnoLor.Roz.k(receiveBuffer, 2, 2);
				string message = "Server error. [" + errorCode.ToString() + "] ";
				message = message + melnoLor.Roz.z(receiveBuffer, 4, receiveLength - 4 - 1) + ".";
				throw new melnoLor.RMF(124, message);
			}
		}
		
		/// <summary>
		/// Builds an ACK for the current blockNumber, then advances it only when the previous send
		/// got its reply, so the following wait matches the next DATA block.
		/// </summary>
		internal void YY(bool waitForReply) {
			sendLength = 0;
			this.sendBuffer[sendLength++] = 0;
			this.sendBuffer[sendLength++] = 4;
			this.sendBuffer[sendLength++] = (byte) (blockNumber / 256);
			this.sendBuffer[sendLength++] = (byte) (blockNumber % 256);
			if (replyReceived) {
				NextBlockNumber();
			}
			this.Yd(waitForReply);
			if (!waitForReply) return;
			if (lastOpcode == 5) {
				int errorCode = melnoLor.Roz.k(receiveBuffer, 2, 2);
				string message = "Server error. [" + errorCode.ToString() + "] ";
				message = message + melnoLor.Roz.z(receiveBuffer, 4, receiveLength - 4) + ".";
				throw new melnoLor.RMF(124, message);
			}
		}
		
		/// <summary>
		/// Sends sendBuffer and, if asked, waits for Ey to flag a reply, resending each time
		/// retransmitTimeout * 1000 passes on RMa.q() while retries last. With maxRetransmits 3 the
		/// packet is resent three times and the fourth expired deadline drives retries to -1,
		/// ending in a timeout after four periods.
		/// </summary>
		internal void Yd(bool waitForReply) {
			try {
				int retries = maxRetransmits;
				replyReceived = false;
				sV(this.sendBuffer, 0, sendLength);
				qN(true);
				if (replyReceived) this.cB(1);
				if (!waitForReply) return;
				long deadline = melnoLor.RMa.q() + retransmitTimeout * 1000;
				while (!replyReceived && retries >= 0) {
					((melnoLor.RoB) this).q();
					lock (wtk) {
						this.cB(retransmitTimeout * 1000 + 1);
					}
					if (!(melnoLor.RMa.q() < deadline)) {
						if (retries > 0) {
							sV(this.sendBuffer, 0, sendLength);
							deadline = melnoLor.RMa.q() + retransmitTimeout * 1000;
						}
						retries--;
					}
				}
				if (!replyReceived) throw new melnoLor.RMF(201, "Timeout.");
			}
			finally {
				qN(false);
			}
		}
		
		/// <summary>
		/// Datagrams from any host but aH() are dropped, and one longer than header plus block size
		/// is reported as error 122 unless it is an OACK.
		/// </summary>
		public override void Ey(byte[] data, string host, int port) {
			if (!host.Equals(aH())) return;
			if (data.Length > 4 + G() && !(melnoLor.Roz.k(data, 0, 2) == 6)) {
				this.dc(122, "Packet too large.");
			}
			else {
				// The first reply fixes the server port and qx switches to it; later packets from
				// any other port are dropped. A failure in qx is swallowed.
				if (!(this.serverPort == port)) {
					if (this.serverPort != 0) return;
					this.serverPort = port;
					try {
						this.qx(this.serverPort);
					}
					catch (melnoLor.RMF) {
					}
				}
				// Once the awaited reply is in, later packets are left until the next send.
				if (replyReceived) return;
				receiveLength = data.Length;
				melnoLor.RMa.U(data, 0, receiveBuffer, 0, receiveLength);
				lastOpcode = melnoLor.Roz.k(receiveBuffer, 0, 2);
				// A reply matches when it is an ERROR or OACK, or when bytes 2 and 3 carry the
				// awaited block number; anything else is still stored but keeps Yd waiting.
				replyReceived = !(lastOpcode != 5 && blockNumber != melnoLor.Roz.k(receiveBuffer, 2, 2)) || lastOpcode == 6;
				if (!(512 == G())) {
					if (lastOpcode == 6) {
						// An OACK is read only for block size: the 7 bytes after the opcode must
						// pass Roz.Di against blksize, and up to 5 digits are taken from offset
						// 10, after the name's NUL. For blksize NUL 1024 NUL, YR applies 1024;
						// failures report 131 and return without the signal below.
						string optionText = melnoLor.Roz.H(receiveBuffer, 2, 7);
						if (!melnoLor.Roz.Di(optionText, "blksize")) {
							this.dc(131, "Unknown blocksize ack package.");
							return;
						}
						byte[] digits = new byte[5];
						int digitCount = 0;
						for (int i = 0; i < digits.Length; i++) {
							if (receiveBuffer[10 + i] == 0) {
								break;
							}
							digitCount++;
							digits[i] = receiveBuffer[10 + i];
						}
						try {
							optionText = melnoLor.Roz.H(digits, 0, digitCount);
							int newBlockSize = int.Parse(optionText);
							this.YR(newBlockSize);
						}
						catch (System.Exception) {
							this.dc(131, "Unknown blocksize number.");
							return;
						}
					}
				}
				if (replyReceived) {
					qN(false);
					melnoLor.RMR.X(wtk);
				}
			}
		}
		
		public void Yh(int direction) {
			if (owner != null) owner.FireStartTransfer(direction);
		}
		
		public void v(int direction, int bytesTransferred, int percentDone, byte[] text) {
			if (owner != null) owner.FireTransfer(direction, bytesTransferred, percentDone, text);
		}
		
		public void Yl(int direction) {
			if (owner != null) owner.FireEndTransfer(direction);
		}
		
		public override void dc(int errorCode, string description) {
			if (owner != null) owner.FireError(errorCode, description);
		}
		public int G() {
			return blockSize;
		}
		
		public void YR(int value) {
			if (value > 65464 || value < 8) {
				throw new melnoLor.RMF("Block size must be between " + 8.ToString() + " and " + 65464.ToString() + " .");
			}
			blockSize = value;
		}
		public int H() {
			return rollOverNumber;
		}
		
		public void Yp(int value) {
			if (value != 0 && !(value == 1)) {
				throw new melnoLor.RMF("RollOverNumber must be 1 or 0 ");
			}
			rollOverNumber = value;
		}
		public int e() {
			return timeoutOption;
		}
		
		public void YN(int value) {
			timeoutOption = value;
		}
		public bool L() {
			return sendRolloverOption;
		}
		
		public void Yg(bool value) {
			sendRolloverOption = value;
		}
	}
}

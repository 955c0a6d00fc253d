/*
 * Runs one accepted OFTP connection for the parent server. It turns incoming bytes into packets,
 * acts on each command, tracks session state and which side may speak, and sends or receives files
 * through an optional sign, compress and encrypt pipeline. Bytes arrive in Q, which collects a
 * 4-byte header and then the body into packetBuffer, and passes the finished packet to
 * UpdatePacketState and ProcessIncomingPacket. Every outgoing packet goes through WritePacket,
 * which also calls UpdatePacketState, so state and speaker changes apply in both directions.
 * Public calls such as A, s and tz go through FK and FF, which hold the lock adf, run one
 * operation and may loop on fp() until the turn comes back. Events and decisions go to the parent
 * server tagged with amd, and handlers answer through one-element arrays.
 */
using System;
using System.IO;

namespace ibe160C
{
	/// <summary>
	/// Holds the protocol state of a single connection. Per-file fields are overwritten by each
	/// start-file command, so only one transfer per connection is tracked at a time.
	/// </summary>
	internal sealed class OftpConnectionEngine : TcpServerConnection
	{
		private OftpServerEngine parentClass = null;
		/// <summary>
		/// Holds the packet being assembled or the last one completed, header included. Byte 4 is
		/// the command byte that the dispatcher and the state tracker read, and Q replaces the
		/// array for every packet.
		/// </summary>
		private byte[] packetBuffer = um.X;
		/// <summary>
		/// Collects the 4-byte header, possibly over several reads. Q reads the packet length from
		/// bytes 1 to 3.
		/// </summary>
		private byte[] headerBuffer = new byte[4];
		/// <summary>
		/// Holds the 20 random bytes sent encrypted in reply to command 74. An incoming command 83
		/// must return exactly these bytes.
		/// </summary>
		private byte[] challengeNonce = um.X;
		private int packetPos = 0;
		private int headerPos = 0;
		/// <summary>
		/// Selects the read phase in Q: 0 while the header is collected, 1 while the body is
		/// collected.
		/// </summary>
		private int readState = 0;
		/// <summary>
		/// Records the FF mode that is running. FF saves the previous value and restores it in its
		/// finally block, so nested FK calls leave it unchanged.
		/// </summary>
		private int currentOperation = 0;
		private int encryptionAlgorithm = 0;
		private int receiptHashAlgorithm = 0;
		private int securityLevel = 0;
		/// <summary>
		/// Version 3 is the only level that enables compression, file security, signed receipts and
		/// secure authentication. Versions below 2 reject command 78 and change how dates are
		/// formatted.
		/// </summary>
		private int protocolVersion = 3;
		private bool compress = false;
		private bool overwrite = false;
		private bool inTransfer = false;
		private bool endFileReceived = false;
		private bool signedReceipt = false;
		/// <summary>
		/// Flipped by SwitchSpeaker each time a command 82 packet is sent or received. Sending a
		/// file requires it to be true.
		/// </summary>
		private bool isSpeaker = false;
		private bool fileIncoming = false;
		private bool sending = false;
		/// <summary>
		/// Chooses whether the end-file answer asks for a receipt ("Y"). ProcessEndFile sets it to
		/// true and then lets the handler change it.
		/// </summary>
		private bool sendReceipt = true;
		private bool changeDirectionAfterReceipt = true;
		private bool receiptAcknowledged = false;
		private string encodedFile = "";
		private string processedFile = "";
		private string originator = "";
		private string destination = "";
		private string tempPath = "";
		private string downloadDirectory = ".";
		/// <summary>
		/// A one-element array, so the start-file handler can replace the local path by reference.
		/// An empty entry means received data is counted but not written to a file.
		/// </summary>
		private string[] localFiles = new string[1];
		private string tempReceiveFile = "";
		private ByteBuffer sendDigest = new ByteBuffer();
		private string fileDescription = "";
		private string localFile = "";
		private string virtualFileName = "";
		/// <summary>
		/// Counts data packets received since the last credit packet. ProcessDataBuffer compares it
		/// with the credit value te().
		/// </summary>
		private int creditCounter = 0;
		private int maxRecordSize = 0;
		private int recordCount = 0;
		private int restartPosition = 0;
		private int recordFormat = 0;
		private long bytesSent = 0L;
		private long bytesReceived = 0L;
		private FileOutputStream outputFile = null;

		// Partner certificates.
		private CertificateObject fileEncryptCert = null;
		/// <summary>
		/// Partner certificate slots. KF fills them according to parentClass.y(). Encryption uses
		/// fileEncryptCert and extraEncryptCert, verification uses fileVerifyCert and
		/// extraVerifyCert, receipt checks use receiptVerifyCert, and the authentication challenge
		/// uses authRecipientCert.
		/// </summary>
		private CertificateObject fileVerifyCert = null;
		private CertificateObject receiptVerifyCert = null;
		private CertificateObject authRecipientCert = null;
		private CertificateObject extraEncryptCert = null;
		private CertificateObject extraVerifyCert = null;

		// Local certificate stores.
		private string decryptCertStore = null;
		/// <summary>
		/// Each local slot is described by a store, a type, a password and a subject. F, v, m and G
		/// set them for the slot chosen by certIndex, and K turns a slot into a certificate object
		/// only when its store is not null.
		/// </summary>
		private int decryptCertStoreType = 0;
		private string decryptCertStorePassword = null;
		private string decryptCertSubject = null;
		private string extraCertStore = null;
		private string extraCertStorePassword = null;
		private string extraCertSubject = null;
		private int extraCertStoreType = 0;
		private string receiptCertStore = null;
		private string receiptCertStorePassword = null;
		private string receiptCertSubject = null;
		private int receiptCertStoreType = 0;
		private string signCertStore = null;
		private int signCertStoreType = 0;
		private string signCertStorePassword = null;
		private string signCertSubject = null;
		private string authCertStore = null;
		private int authCertStoreType = 0;
		private string authCertStorePassword = null;
		private string authCertSubject = null;

		/// <summary>
		/// Chooses the local slot that the next calls to F, v, m and G change. A value of 0 writes
		/// all four main slots at once and clears the extra slot.
		/// </summary>
		private int certIndex = 0;
		private CA fileDateTime = null;
		/// <summary>
		/// When not empty, this string replaces fileDateTime as the date in the outgoing start-file
		/// command.
		/// </summary>
		private string sendingFileDateTime = "";
		private OftpStartFile outgoingStartFile = new OftpStartFile();
		private OftpStartFile incomingStartFile = new OftpStartFile();
		private OftpStartSession localSession = new OftpStartSession();
		private OftpStartSession remoteSession = new OftpStartSession();
		private OftpEndResponse outgoingReceipt = new OftpEndResponse();
		private OftpEndResponse incomingReceipt = new OftpEndResponse();
		private OftpEndSession endSession = new OftpEndSession();
		private string partnerSsid = "";
		private string partnerPassword = "";
		private string answerReasonCode = "";
		private string answerReasonText = "";
		private bool retryIndicator = false;
		private bool partnerRetry = false;
		/// <summary>
		/// Protocol state, set only by UpdatePacketState and by the shortcuts in SendCommand(52),
		/// ProcessEndFilePositive and SwitchSpeaker. It becomes 1 after command 73, 2 after sending
		/// 88, 3 after start file, 4 after its answer, 5 after end file, 6 after the end-file
		/// answer, 7 after a receipt and 8 after end session.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// SendFileData picks its source in this order: uploadStream, then uploadData, then the
		/// file at localFile.
		/// </summary>
		private EngineStream uploadStream = null;
		private byte[] uploadData = null;
		private byte[] recipientCertStore = um.X;
		private string recipientCertStorePassword = "";
		private string recipientCertSubject = "";
		private int recipientCertStoreType = 0;
		private string localFileNameFormat = null;

		/// <summary>
		/// Ba(4) is called with the header size before anything else, so the first bytes read are
		/// parsed as a packet header. The default remote port is 3305, and ca clears the per-file
		/// fields.
		/// </summary>
		internal OftpConnectionEngine(OftpServerEngine parentClass, System.Net.Sockets.Socket aSocket, object newSync, string localHostIP)
			: base(parentClass, aSocket, newSync, localHostIP)
		{
			this.parentClass = parentClass;
			Ba(4);
			SetRemotePort(3305);
			ca();
		}

		/// <summary>
		/// Sets the stream to upload. SendFileData and GetUploadSizeInKB use it in place of
		/// localFile when it is not null.
		/// </summary>
		public override void Es(EngineStream stream)
		{
			uploadStream = stream;
		}

		public OftpStartFile A() { return incomingStartFile; }
		public OftpStartSession w() { return localSession; }
		public OftpStartSession m() { return remoteSession; }
		public int d() { return certIndex; }
		public void x(int index) { certIndex = index; }

		/// <summary>
		/// Builds the certificate for a slot from the local store fields. Slots 0 and 1 both give
		/// the authentication store, 2 decryption, 3 signing, 4 receipt and 10 extra. If the slot
		/// has no store, the parent's o(index) supplies the certificate. A locally built one is
		/// passed to parentClass.U instead. With no parent and no store, the result is null.
		/// </summary>
		public CertificateObject K(int index)
		{
			CertificateObject cert = null;
			switch (index)
			{
				case 0:
					if (authCertStore != null) cert = new CertificateObject(authCertStoreType, authCertStore, authCertStorePassword, authCertSubject);
					break;
				case 1:
					if (authCertStore != null) cert = new CertificateObject(authCertStoreType, authCertStore, authCertStorePassword, authCertSubject);
					break;
				case 2:
					if (decryptCertStore != null) cert = new CertificateObject(decryptCertStoreType, decryptCertStore, decryptCertStorePassword, decryptCertSubject);
					break;
				case 3:
					if (signCertStore != null) cert = new CertificateObject(signCertStoreType, signCertStore, signCertStorePassword, signCertSubject);
					break;
				case 4:
					if (receiptCertStore != null) cert = new CertificateObject(receiptCertStoreType, receiptCertStore, receiptCertStorePassword, receiptCertSubject);
					break;
				case 10:
					if (extraCertStore != null) cert = new CertificateObject(extraCertStoreType, extraCertStore, extraCertStorePassword, extraCertSubject);
					break;
			}

			if (parentClass != null)
			{
				if (cert == null)
					cert = parentClass.o(index);
				else
					parentClass.U(cert);
			}

			return cert;
		}

		/// <summary>
		/// Sets the store path for the slot chosen by certIndex. Slot 0 copies the value into the
		/// authentication, decryption, signing and receipt slots and sets the extra store to null.
		/// Any slot number not listed is ignored.
		/// </summary>
		public void F(string value)
		{
			switch (certIndex)
			{
				case 0:
					receiptCertStore = signCertStore = decryptCertStore = authCertStore = value;
					extraCertStore = null;
					break;
				case 1:
					authCertStore = value;
					break;
				case 2:
					decryptCertStore = value;
					break;
				case 3:
					signCertStore = value;
					break;
				case 4:
					receiptCertStore = value;
					break;
				case 10:
					extraCertStore = value;
					break;
			}
		}

		/// <summary>
		/// Sets the store type for the slot chosen by certIndex, following the same slot rules as
		/// F. Slot 0 resets the extra type to 0.
		/// </summary>
		public void v(int value)
		{
			switch (certIndex)
			{
				case 0:
					receiptCertStoreType = signCertStoreType = decryptCertStoreType = authCertStoreType = value;
					extraCertStoreType = 0;
					break;
				case 1:
					authCertStoreType = value;
					break;
				case 2:
					decryptCertStoreType = value;
					break;
				case 3:
					signCertStoreType = value;
					break;
				case 4:
					receiptCertStoreType = value;
					break;
				case 10:
					extraCertStoreType = value;
					break;
			}
		}

		/// <summary>
		/// Sets the store password for the slot chosen by certIndex. Slot 0 sets the extra password
		/// to null.
		/// </summary>
		public void m(string value)
		{
			switch (certIndex)
			{
				case 0:
					receiptCertStorePassword = signCertStorePassword = decryptCertStorePassword = authCertStorePassword = value;
					extraCertStorePassword = null;
					break;
				case 1:
					authCertStorePassword = value;
					break;
				case 2:
					decryptCertStorePassword = value;
					break;
				case 3:
					signCertStorePassword = value;
					break;
				case 4:
					receiptCertStorePassword = value;
					break;
				case 10:
					extraCertStorePassword = value;
					break;
			}
		}

		/// <summary>
		/// Sets the certificate subject for the slot chosen by certIndex. Slot 0 sets the extra
		/// subject to null.
		/// </summary>
		public void G(string value)
		{
			switch (certIndex)
			{
				case 0:
					receiptCertSubject = signCertSubject = decryptCertSubject = authCertSubject = value;
					extraCertSubject = null;
					break;
				case 1:
					authCertSubject = value;
					break;
				case 2:
					decryptCertSubject = value;
					break;
				case 3:
					signCertSubject = value;
					break;
				case 4:
					receiptCertSubject = value;
					break;
				case 10:
					extraCertSubject = value;
					break;
			}
		}

		public bool H() { return compress; }
		public void U(bool value) { compress = value; }

		public string n() { return downloadDirectory; }
		/// <summary>
		/// A null value becomes "". With an empty directory ProcessStartFile leaves the local path
		/// empty, so incoming data is never written to disk.
		/// </summary>
		public void y(string value)
		{
			if (value == null)
			{
				value = "";
			}
			downloadDirectory = value;
		}

		public int G() { return encryptionAlgorithm; }
		public void j(int value) { encryptionAlgorithm = value; }

		/// <summary>
		/// Only 0, 1 and 2 are accepted. BuildStartFile combines this value with
		/// encryptionAlgorithm to choose the cipher suite.
		/// </summary>
		public void l(int value)
		{
			if (value < 0 || value > 2) throw new EdiEngineException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			receiptHashAlgorithm = value;
		}

		public int e() { return maxRecordSize; }
		public void Kx(int value) { maxRecordSize = value; }

		public string b() { return fileDescription; }
		public void KK(string value) { fileDescription = value; }

		/// <summary>
		/// A file may be sent only when this side holds the turn and the session sits in state 2,
		/// between transfers.
		/// </summary>
		public bool i() { return isSpeaker && state == 2; }

		/// <summary>
		/// Hands the certificate to the parent and stores it in the partner slot chosen by
		/// parentClass.y(), not by certIndex. Slot 0 fills all four main partner slots and clears
		/// both extra slots. Here 10 is the extra encryption slot and 11 the extra verification
		/// slot.
		/// </summary>
		public void KF(CertificateObject cert)
		{
			if (parentClass == null) return;
			parentClass.U(cert);
			switch (parentClass.y())
			{
				case 0:
					receiptVerifyCert = fileVerifyCert = fileEncryptCert = authRecipientCert = cert;
					extraVerifyCert = extraEncryptCert = null;
					break;
				case 1:
					authRecipientCert = cert;
					break;
				case 2:
					fileEncryptCert = cert;
					break;
				case 3:
					fileVerifyCert = cert;
					break;
				case 4:
					receiptVerifyCert = cert;
					break;
				case 11:
					extraVerifyCert = cert;
					break;
				case 10:
					extraEncryptCert = cert;
					break;
			}
		}

		public string r() { return recipientCertSubject; }
		/// <summary>
		/// Builds a certificate from the recipient store fields and the given subject, and stores
		/// it through KF. It then replaces the stored subject with the value that cert.pT()
		/// returns.
		/// </summary>
		public void KW(string subject)
		{
			recipientCertSubject = subject;
			CertificateObject cert = new CertificateObject(recipientCertStoreType, recipientCertStore, recipientCertStorePassword, recipientCertSubject);
			KF(cert);
			recipientCertSubject = cert.pT();
		}

		public byte[] q() { return recipientCertStore; }
		public void Kv(byte[] store)
		{
			recipientCertStore = Pb.G(store);
		}
		public void b(byte[] store, int offset, int length)
		{
			recipientCertStore = Pb.o(store, offset, length);
		}

		public int tJ() { return recipientCertStoreType; }
		public void Ks(int value) { recipientCertStoreType = value; }

		public string tt() { return recipientCertStorePassword; }
		public void Km(string value) { recipientCertStorePassword = value; }

		public bool tk() { return changeDirectionAfterReceipt; }
		public void KO(bool value) { changeDirectionAfterReceipt = value; }

		public bool tA() { return retryIndicator; }
		public void KB(bool value) { retryIndicator = value; }

		public bool tw() { return partnerRetry; }
		public void KG(bool value) { partnerRetry = value; }

		/// <summary>
		/// Sends a packet starting with "R". Writing it passes through UpdatePacketState, which
		/// hands the turn to the partner.
		/// </summary>
		public void tV()
		{
			SendCommand(82);
		}

		public bool tm() { return localSession.HasAuthentication(); }
		public void KU(bool value) { localSession.SetAuthentication(value); }

		public string tf() { return localSession.GetPassword(); }
		public void Kc(string value) { localSession.SetPassword(value); }

		public string td() { return destination; }
		public void KQ(string value) { destination = value; }

		public string tO() { return localSession.GetSsidCode(); }
		public void KD(string value) { localSession.SetSsidCode(value); }

		public bool tH() { return signedReceipt; }
		public void KR(bool value) { signedReceipt = value; }

		public string tu() { return tempPath; }
		public void KN(string value) { tempPath = value; }

		/// <summary>
		/// Reads and writes the same originator field as tG and Kt.
		/// </summary>
		public string tn() { return tG(); }
		public void Ky(string value) { Kt(value); }

		public string tG() { return originator; }
		public void Kt(string value) { originator = value; }

		public string ts() { return partnerSsid; }
		public void KI(string value) { partnerSsid = value; }

		public int te() { return localSession.GetCredit(); }
		public void Ka(int value) { localSession.SetCredit(value); }

		public bool tp() { return vl() != 3; }

		public int tb() { return protocolVersion; }
		/// <summary>
		/// Also stores the level in localSession, so the start-session packet this side sends uses
		/// the same version.
		/// </summary>
		public void KE(int value)
		{
			protocolVersion = value;
			localSession.SetLevel(value);
		}

		/// <summary>
		/// Returns "" when no date is set. For versions below 2 the date is written as "MM/dd/yyyy
		/// HH:mm:ss" and parsed back before it is formatted with parentClass.m(). Newer versions
		/// format it directly.
		/// </summary>
		public string ti()
		{
			if (fileDateTime == null) return "";
			if (protocolVersion < 2)
			{
				string value = fileDateTime.l("MM/dd/yyyy HH:mm:ss");
				return new CA(CA.L(value, false)).l(parentClass.m());
			}
			return fileDateTime.l(parentClass.m());
		}
		/// <summary>
		/// An empty string clears the date, so BuildStartFile then gets a null date unless A sets
		/// one.
		/// </summary>
		public void Kh(string value)
		{
			fileDateTime = value.Length == 0 ? null : new CA(CA.L(value, false));
		}

		public int tY() { return recordFormat; }
		/// <summary>
		/// Values outside 0 to 3 are stored as 0. For example, 5 becomes 0, which cs reports as
		/// "U".
		/// </summary>
		public void Kj(int value)
		{
			if (value < 0 || value > 3) value = 0;
			recordFormat = value;
		}

		public int tX() { return securityLevel; }
		public void Kl(int value) { securityLevel = value; }

		public void Kp(bool value)
		{
			outgoingReceipt.SetIncludeCreator(value);
			incomingReceipt.SetIncludeCreator(value);
		}

		public string tr() { return localFiles.Length > 0 ? localFiles[0] : ""; }

		public string tL() { return localFileNameFormat; }
		public void Kz(string value) { localFileNameFormat = value; }

		public int tc() { return outgoingReceipt.GetReasonCode(); }
		public string tq() { return outgoingReceipt.GetReasonText(); }

		/// <summary>
		/// Checks settings before work starts and throws with codes 688 or 689. Mode 0 covers
		/// secure authentication, and mode 1 covers a file about to be sent. Relayed files skip the
		/// receipt and file-security checks because they are passed on unchanged. For example,
		/// securityLevel 3 at version 3 needs both K(3) and an encryption certificate.
		/// </summary>
		private void CheckSecurityParams(int mode)
		{
			if (mode == 0)
			{
				if (tm())
				{
					if (protocolVersion < 3)
					{
						throw new EdiEngineException(688, "SecureAuthentication is only supported when using OFTP version 2.0.");
					}
					if (K(1) == null && K(10) == null)
					{
						throw new EdiEngineException(689, "Certificate must be set for secure authentication.");
					}
					if (authRecipientCert == null)
					{
						throw new EdiEngineException(689, "RecipientCert must be set for secure authentication.");
					}
				}
			}
			if (mode == 1)
			{
				if (signedReceipt && !IsRelayedFile())
				{
					if (protocolVersion < 3)
					{
						throw new EdiEngineException(688, "SignedReceipt is only supported when using OFTP version 2.0.");
					}
					if (receiptVerifyCert == null)
					{
						throw new EdiEngineException(689, "RecipientCert must be set for receipt signature verification.");
					}
				}
				if (securityLevel != 0 && !IsRelayedFile())
				{
					if (protocolVersion < 3)
					{
						throw new EdiEngineException(688, "VirtualFileSecurityLevel is only supported when using OFTP version 2.0.");
					}
					if (UseFileSigning() && K(3) == null)
					{
						throw new EdiEngineException(689, "Certificate must be set in order to sign the file.");
					}
					if (UseFileEncryption() && fileEncryptCert == null && extraEncryptCert == null)
					{
						throw new EdiEngineException(689, "RecipientCert must be set in order to encrypt the file.");
					}
				}
			}
		}

		/// <summary>
		/// Sends one file. It checks the file settings, calls DoEvents if the partner holds the
		/// turn after the session has started, and throws 687 if this side still cannot send. An
		/// empty virtualFile takes the name derived from the local path, and a null virtualFile
		/// fails on Length. FK(7) then runs the exchange.
		/// </summary>
		public void A(string originator, string localFile, string virtualFile)
		{
			CheckSecurityParams(1);
			if (!isSpeaker && state != 0)
				DoEvents();
			if (!i())
			{
				throw new EdiEngineException(687, "The client is not ready to receive files.");
			}
			this.originator = originator;
			this.localFile = (localFile == null) ? "" : localFile;
			string defaultName = String.IsNullOrEmpty(localFile) ? "" : new FilePath(localFile).j();
			virtualFileName = (virtualFile.Length == 0) ? defaultName : virtualFile;

			// Without a date the start-file command gets a new CA value.
			if (fileDateTime == null)
			{
				fileDateTime = new CA();
			}

			partnerRetry = false;
			FK(7);
		}

		/// <summary>
		/// Fills the outgoing receipt from the arguments and sends it through FK(4). It then loops
		/// on fp() until a command 80 packet sets receiptAcknowledged in ProcessIncomingPacket.
		/// </summary>
		public void s(string virtualFile, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature)
		{
			outgoingReceipt.SetVirtualFileName(virtualFile);
			outgoingReceipt.SetDateTime(dateTime, protocolVersion);
			outgoingReceipt.SetDestination(destination);
			outgoingReceipt.SetOriginator(originator);
			outgoingReceipt.SetCreator(creator);
			outgoingReceipt.SetReasonCode(reasonCode);
			outgoingReceipt.SetReasonText(reasonText);
			outgoingReceipt.SetFileHash(fileHash);
			outgoingReceipt.SetSignature(signature);
			receiptAcknowledged = false;
			FK(4);
			while (!receiptAcknowledged) fp();
		}

		/// <summary>
		/// Runs mode 8. When this side holds the turn it ends the session; otherwise it hands the
		/// turn to the partner.
		/// </summary>
		public void tz()
		{
			FK(8);
		}

		/// <summary>
		/// Clears the per-file values between transfers, so the next send does not reuse the old
		/// names or dates.
		/// </summary>
		public override void ca()
		{
			localFile = virtualFileName = "";
			fileDateTime = null;
			sendingFileDateTime = "";
		}

		/// <summary>
		/// Mode 6 interrupts a transfer. Receiving ends the session with reason 99. Sending clears
		/// the flag that SendFileData and mode 7 check.
		/// </summary>
		internal override void cY() { FK(6); }

		/// <summary>
		/// Reads or writes named configuration fields. When field.r() is true the current value is
		/// returned; otherwise the value from the field is stored and "" is returned. Names not
		/// handled here, except a read of ReceivedFileDateTime, go to the base class.
		/// </summary>
		protected internal override string cs(qz field)
		{
			if (field.w("SFIDFormat"))
			{
				if (field.r())
				{
					// Maps record formats to letters: 0 "U", 1 "T", 2 "F", 3 "V". When setting, an
					// unknown letter leaves the format unchanged.
					switch (recordFormat)
					{
						case 0: return "U";
						case 1: return "T";
						case 2: return "F";
						case 3: return "V";
					}
				}
				string value = field.U();
				if (value.Equals("U"))
				{
					Kj(0);
				}
				else if (value.Equals("T"))
				{
					Kj(1);
				}
				else if (value.Equals("V"))
				{
					Kj(3);
				}
				else if (value.Equals("F"))
				{
					Kj(2);
				}
			}
			else if (field.w("RestartSupported"))
			{
				if (field.r())
				{
					return localSession.GetRestart();
				}
				localSession.SetRestart(field.U());
			}
			else if (field.w("RestartPosition"))
			{
				if (field.r())
				{
					return "" + restartPosition;
				}
				restartPosition = field.m();
			}
			else if (field.w("MaxRecordSize"))
			{
				if (field.r())
				{
					return "" + maxRecordSize;
				}
				maxRecordSize = field.m();
			}
			else if (field.w("RecordCount"))
			{
				if (field.r())
				{
					return "" + recordCount;
				}
				recordCount = field.m();
			}
			else if (field.w("CreditCount"))
			{
				if (field.r())
				{
					return "" + te();
				}
				Ka(field.m());
			}
			else if (field.w("FileDescription"))
			{
				if (field.r())
				{
					return fileDescription;
				}
				fileDescription = field.j();
			}
			else if (field.w("TempPath"))
			{
				if (field.r())
				{
					return tempPath;
				}
				tempPath = field.j();
			}
			else if (field.w("EncodeFile"))
			{
				// Runs the outgoing sign, compress and encrypt pipeline on the named file with
				// saveResult set to true, and returns the path left in encodedFile. Any failure is
				// rethrown as 679, and the input stream is closed whatever happens.
				if (!field.r())
				{
					string fileName = field.j();
					EngineStream fileStream = null;
					try
					{
						fileStream = new FileInputStream(fileName);
						ProcessOutgoingFile(fileStream, fileName, true);
					}
					catch (Exception exc)
					{
						throw new EdiEngineException(679, "Error encoding file: " + EdiEngineException.G(exc));
					}
					finally
					{
						if (fileStream != null)
						{
							try
							{
								fileStream.EV();
							}
							catch (Exception)
							{
							}
							fileStream = null;
						}
					}
					return encodedFile;
				}
			}
			else if (field.w("DecodeFile"))
			{
				// Decodes in place, with the same path as source and target, using the current
				// security and compression settings.
				if (!field.r())
				{
					string fileName = field.j();
					return DecodeReceivedFile(fileName, fileName);
				}
			}
			else if (field.w("ConnectionType"))
			{
				if (field.r())
				{
					return "" + localSession.GetSendReceive();
				}
				localSession.SetSendReceive(field.m());
			}
			else if (field.w("SendingFileDateTime"))
			{
				if (field.r()) return sendingFileDateTime;
				sendingFileDateTime = field.U();
			}
			else
			{
				if (field.w("ReceivedFileDateTime") && field.r())
				{
					// The incoming start file's date and time strings are joined with no
					// separator.
					return incomingStartFile.GetVirtualFileDate() + incomingStartFile.GetVirtualFileTime();
				}
				return base.cs(field);
			}
			return "";
		}

		/// <summary>
		/// The public entry point for the protocol operations that FF runs.
		/// </summary>
		public void FK(int mode)
		{
			FF(mode);
		}

		/// <summary>
		/// Runs one protocol operation under the lock adf. Mode 0 only calls cY(). Every other mode
		/// first calls oG() and stops if of() returns false. Errors of type EdiEngineException are
		/// passed to z instead of being thrown. The finally block restores currentOperation and
		/// calls vH(), even when the operation failed.
		/// </summary>
		private void FF(int mode)
		{
			int previousOperation = currentOperation;
			lock (adf)
			{
				if (mode == 0)
				{
					cY();
					return;
				}
				oG();
				if (!of())
				{
					return;
				}
				currentOperation = mode;
				try
				{
					switch (mode)
					{
						case 5:
							SendCommand(22);
							break;
						case 2:
							// Sends the start-file command, then branches on the command byte now
							// in packetBuffer. A 50 starts the data, and a 51 goes to
							// ProcessStartFileNegative, which always throws.
							BuildStartFile();
							SendCommand(72);
							switch (packetBuffer[4])
							{
								case 50:
									SendFileData();
									break;
								case 51:
									ProcessStartFileNegative();
									FK(2);
									break;
								default:
									ProcessIncomingPacket();
									break;
							}
							break;
						case 3:
							// Mode 3 hands the turn over if this side holds it. The transfer is
							// marked finished when of() is false or the last packet was command
							// 82.
							if (isSpeaker) SendCommand(82);
							if (!of() || packetBuffer[4] == 82)
							{
								inTransfer = false;
							}
							break;
						case 4:
							// A receipt may only go out while this side holds the turn, so this
							// loops on fp() until the partner hands it over.
							while (!isSpeaker)
							{
								fp();
							}
							// A non-zero reason code sends a negative receipt (78); zero sends a
							// positive one (69). When parentClass.w() is true, the sent receipt is
							// also reported with direction 1.
							if (outgoingReceipt.GetReasonCode() != 0)
							{
								SendCommand(78);
							}
							else
							{
								SendCommand(69);
							}
							if (parentClass != null && parentClass.w())
							{
								v(outgoingReceipt.GetVirtualFileName(), outgoingReceipt.GetFormattedDateTime(parentClass.m()), outgoingReceipt.GetDestination(), outgoingReceipt.GetOriginator(), outgoingReceipt.GetCreator(),
									outgoingReceipt.GetReasonCode(), outgoingReceipt.GetReasonText(), new string[] { outgoingReceipt.GetFileHashString() }, outgoingReceipt.GetSignatureString(), 1);
							}
							break;
						case 6:
							if (fileIncoming)
							{
								SendEndSession(99, "Server interrupt.");
								fileIncoming = false;
							}
							else if (sending)
							{
								sending = false;
							}
							break;
						case 7:
							// Sets the flag that lets SendFileData continue and that an interrupt
							// through mode 6 clears.
							sending = true;
							BuildStartFile();
							SendCommand(72);
							try
							{
								// Loops on fp() until the transfer and receipt exchange bring the
								// session back to state 2 with this side holding the turn. If the
								// flag was cleared along the way, the send was interrupted and
								// fails with 671.
								while (!i())
								{
									fp();
								}
								if (!sending)
								{
									throw new EdiEngineException(671, "Unspecified OFTP protocol error. (Server interrupt.)");
								}
							}
							finally
							{
								sending = false;
							}
							break;
						case 8:
							// The side holding the turn ends the session and, when parentClass.n()
							// is true, closes it. Otherwise it can only hand the turn over.
							if (isSpeaker)
							{
								SendCommand(70);
								if (parentClass != null && parentClass.n()) CloseSession();
							}
							else
							{
								SendCommand(82);
							}
							break;
					}
				}
				catch (EdiEngineException exc)
				{
					z(exc);
				}
				try
				{
					if (adc != null)
					{
						// A code of 201 from adc gets a call to base.P(false, true), with errors
						// ignored, before base.H(). ProcessEndSession uses 201 when it reports
						// reason 9.
						if (adc.U() == 201)
						{
							try
							{
								base.P(false, true);
							}
							catch (EdiEngineException)
							{
							}
						}
						base.H();
					}
				}
				finally
				{
					currentOperation = previousOperation;
					vH();
				}
			}
		}

		/// <summary>
		/// Acts on the command byte of the packet just completed. Codes with an empty case, and
		/// codes not listed, are accepted without action.
		/// </summary>
		private void ProcessIncomingPacket()
		{
			int opCode = packetBuffer[4];
			switch (opCode)
			{
				case 73:
					break;
				case 88:
					{
						// Takes over the partner's session parameters and asks the handler whether
						// to accept. The handler may change the version through the array, and KE
						// applies it before the reply. A rejected session ends with the handler's
						// reason; an accepted one is answered with this side's start-session
						// packet.
						ProcessStartSession();
						int[] version = new int[] { tb() };
						bool[] accept = new bool[] { true };
						int[] reasonCode = new int[1];
						string[] reasonText = new string[] { "" };
						x(partnerSsid, partnerPassword, tb(), version, accept, reasonCode, reasonText);
						KE(version[0]);
						if (!accept[0])
						{
							SendEndSession(reasonCode[0], reasonText[0]);
						}
						else
						{
							SendCommand(88);
						}
						break;
					}
				case 72:
					ProcessStartFile();
					break;
				case 50:
					SendFileData();
					break;
				case 51:
					ProcessStartFileNegative();
					break;
				case 52:
					ProcessEndFilePositive();
					break;
				// A negative end-file answer closes the session and then reports the reason
				// through ProcessEndFileNegative.
				case 53:
					inTransfer = false;
					CloseSession();
					ProcessEndFileNegative();
					break;
				case 65:
					ProcessAuthChallenge();
					break;
				case 67:
					break;
				// A received receipt is checked and reported, then acknowledged with a "P" packet.
				case 69:
					ProcessEndToEndResponse();
					SendCommand(80);
					break;
				// Answers a secure-authentication request. The 20 random bytes are encrypted to
				// authRecipientCert with 3DES (0) or AES-CBC-256 (1) and sent after "A" with a
				// two-byte big-endian length. The nonce is kept for the check made when command 83
				// arrives.
				case 74:
					{
						if (authRecipientCert == null)
						{
							throw new EdiEngineException(671, "Authentication failed: session authentication certificate is not set.");
						}
						byte[] challenge = new byte[20];
						CryptoFactory.G(challenge);
						tO encryptor = new tO(new SmimeErrorHandler(this), new object());
						encryptor.Z(false);
						encryptor.Config("IncludeHeaders=false");
						encryptor.Config("IncludeInternalHeaders=false");
						encryptor.Br(challenge);
						encryptor.oE().Add(authRecipientCert);
						switch (encryptionAlgorithm)
						{
							case 0:
								encryptor.d("3DES");
								break;
							case 1:
								encryptor.d("AESCBC256");
								break;
						}
						encryptor.o();
						byte[] encrypted = encryptor.jE();
						OftpPacket response = new OftpPacket(true);
						response.WriteString("A");
						// Length as high byte then low byte. For example, 300 bytes of ciphertext
						// are written as 1 and 44.
						response.Write(encrypted.Length >> 8 & 255);
						response.Write(encrypted.Length & 255);
						response.Write(encrypted);
						WritePacket(response);
						challengeNonce = challenge;
						break;
					}
				case 78:
					ProcessNegativeEndResponse();
					SendCommand(80);
					break;
				// Once a file has been fully received, the partner's turn change is the signal to
				// send the receipt. The receipt fields are copied from the incoming start file,
				// and endFileReceived is cleared so that a later turn change does not send the
				// receipt again.
				case 82:
					if (endFileReceived)
					{
						if (sendReceipt)
						{
							outgoingReceipt.CopyFrom(incomingStartFile);
							FK(4);
						}
						endFileReceived = false;
					}
					break;
				// Receipt acknowledged. This side gives the turn back only when it holds it and
				// changeDirectionAfterReceipt is set. The flag set here ends the wait loop in s.
				case 80:
					if (isSpeaker && changeDirectionAfterReceipt)
					{
						SendCommand(82);
					}
					receiptAcknowledged = true;
					break;
				case 70:
					inTransfer = false;
					CloseSession();
					ProcessEndSession();
					break;
				// The partner finished sending. The file is closed and decoded, and the end-file
				// answer (52) goes back at once.
				case 84:
					ProcessEndFile();
					SendCommand(52);
					break;
				case 68:
					ProcessDataBuffer();
					break;
				case 83:
					{
						// The 20 bytes after the command byte must equal the nonce sent earlier.
						// On a match a "J" packet confirms the authentication.
						byte[] response = Pb.o(packetBuffer, 5, 20);
						if (!ByteBuffer.G(response, challengeNonce))
						{
							throw new EdiEngineException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
						}
						SendCommand(74);
						break;
					}
				case 66:
					break;
				case 71:
					break;
				case 75:
					break;
				case 76:
					break;
				case 77:
					break;
				case 79:
					break;
				case 81:
					break;
				case 85:
					break;
				case 86:
					break;
				case 87:
					break;
			}
		}

		/// <summary>
		/// Called after every command 82 in either direction. A turn change after a receipt (state
		/// 7), or after an end-file answer that asked for no receipt (state 6), returns the session
		/// to state 2. If this side may then send, AG tells the parent.
		/// </summary>
		private void SwitchSpeaker()
		{
			isSpeaker = !isSpeaker;
			if (state == 7) state = 2;
			if (state == 6 && !sendReceipt) state = 2;
			if (i()) AG();
		}

		/// <summary>
		/// Below version 3 every security feature counts as off, whatever the settings.
		/// securityLevel 1 means encrypt, 2 sign and 3 both. For example, level 3 at version 3
		/// makes UseFileSigning and UseFileEncryption both true.
		/// </summary>
		private bool UseCompression() { return compress && !(protocolVersion < 3); }
		private bool UseSignedReceipt() { return signedReceipt && !(protocolVersion < 3); }
		private bool UseFileSigning() { return (securityLevel == 2 || securityLevel == 3) && !(protocolVersion < 3); }
		private bool UseFileEncryption() { return (securityLevel == 1 || securityLevel == 3) && !(protocolVersion < 3); }
		private bool UseFileSecurity() { return securityLevel != 0 && !(protocolVersion < 3); }

		/// <summary>
		/// Only applies when parentClass.i() is true. A file then counts as relayed when the local
		/// SSID differs from the destination, and it is passed on without processing or hash
		/// checks.
		/// </summary>
		private bool IsRelayedFile()
		{
			if (parentClass != null && parentClass.i())
			{
				return !tO().Equals(td());
			}
			return false;
		}

		private bool IsBatchedProgress() { return parentClass != null && parentClass.Dv(); }

		/// <summary>
		/// Returns whole kilobytes, rounded down. For example, 2047 bytes give 1, and
		/// BuildStartFile adds 1, so 2. If the size cannot be read, error 688 is raised and 0 is
		/// used.
		/// </summary>
		private int GetUploadSizeInKB()
		{
			if (uploadStream != null)
			{
				try
				{
					return uploadStream.EQ() / 1024;
				}
				catch (Exception exc)
				{
					FireError(688, "Failed to get the size of upload stream.(" + EdiEngineException.G(exc) + ")");
					return 0;
				}
			}
			else
			{
				try
				{
					return (int)(new FilePath(localFile).b() / 1024L);
				}
				catch (Exception exc)
				{
					FireError(688, "Failed to get the size of sending file.(" + EdiEngineException.G(exc) + ")");
					return 0;
				}
			}
		}

		/// <summary>
		/// Fills the outgoing start-file command from the current settings after a reset. When
		/// security or compression is used, the record format is sent as 0, because the data then
		/// travels enveloped. sendingFileDateTime, when set, replaces the date taken from
		/// fileDateTime.
		/// </summary>
		private void BuildStartFile()
		{
			outgoingStartFile.Reset();
			outgoingStartFile.SetVirtualFileName(virtualFileName);
			outgoingStartFile.SetDateTime(fileDateTime, protocolVersion);
			outgoingStartFile.SetDestination(destination);
			outgoingStartFile.SetOriginator(originator);
			outgoingStartFile.SetFileFormat((UseFileSecurity() || UseCompression()) ? 0 : recordFormat);
			outgoingStartFile.SetMaxRecordSize(IEl.x(recordFormat, UseCompression() || UseFileSecurity(), maxRecordSize));
			if (sendingFileDateTime.Length > 0) outgoingStartFile.SetDateTime(sendingFileDateTime, protocolVersion);

			if (protocolVersion != 3)
			{
				outgoingStartFile.SetFileSize(GetUploadSizeInKB() + 1);
				outgoingStartFile.SetRestartPosition(restartPosition);
			}
			else
			{
				outgoingStartFile.SetFileSize(GetUploadSizeInKB() + 1);
				// The original size is set to the same kilobyte count as the file size, both
				// measured on the unprocessed source.
				outgoingStartFile.SetOriginalFileSize(GetUploadSizeInKB() + 1);
				outgoingStartFile.SetRestartPosition(restartPosition);
				outgoingStartFile.SetSecurityLevel(securityLevel);
				if (UseFileSecurity() || UseSignedReceipt())
				{
					// Cipher suite table: 3DES with SHA1, SHA256 or SHA512 gives 1, 3 or 5, and
					// AES gives 2, 4 or 6. For example, encryptionAlgorithm 1 with
					// receiptHashAlgorithm 1 gives 4. Any other algorithm value leaves the suite
					// as it was after the reset.
					switch (encryptionAlgorithm)
					{
						case 0:
							if (receiptHashAlgorithm == 0) outgoingStartFile.SetCipherSuite(1);
							else if (receiptHashAlgorithm == 1) outgoingStartFile.SetCipherSuite(3);
							else if (receiptHashAlgorithm == 2) outgoingStartFile.SetCipherSuite(5);
							else throw new EdiEngineException(682, "Invalid receipt hash algorithm.");
							break;
						case 1:
							if (receiptHashAlgorithm == 0) outgoingStartFile.SetCipherSuite(2);
							else if (receiptHashAlgorithm == 1) outgoingStartFile.SetCipherSuite(4);
							else if (receiptHashAlgorithm == 2) outgoingStartFile.SetCipherSuite(6);
							else throw new EdiEngineException(682, "Invalid receipt hash algorithm.");
							break;
					}
				}
				else
				{
					outgoingStartFile.SetCipherSuite(0);
				}
				outgoingStartFile.SetCompression(UseCompression() ? 1 : 0);
				if (UseFileSecurity() || UseCompression())
				{
					outgoingStartFile.SetEnvelopingFormat(1);
				}
				else
				{
					outgoingStartFile.SetEnvelopingFormat(0);
				}
				outgoingStartFile.SetSignedEerpRequest(UseSignedReceipt() ? "Y" : "N");
				outgoingStartFile.SetDescription(fileDescription);
			}
		}

		/// <summary>
		/// The length must be updated before the bytes are taken. Every sent packet is then passed
		/// to UpdatePacketState, so sent commands change state, get logged and can switch the
		/// speaker.
		/// </summary>
		private void WritePacket(OftpPacket packet)
		{
			packet.UpdateLength();
			n(packet.GetBytes(), 1);
			UpdatePacketState(1, packet.GetBytes());
		}

		/// <summary>
		/// Relayed files go out exactly as received, with no signing, compression or encryption.
		/// </summary>
		private EngineStream PrepareOutgoingStream(EngineStream inputStream)
		{
			if (IsRelayedFile()) return inputStream;
			return ProcessOutgoingFile(inputStream, "", false);
		}

		/// <summary>
		/// Applies sign, then compress, then encrypt, each step writing basePath plus a suffix.
		/// Each step closes its input, deletes the previous intermediate file and reopens its own
		/// output as the next input. With saveResult the final file is renamed with ".processed"
		/// and recorded in encodedFile, and null is returned. Otherwise processedFile names the
		/// intermediate so SendFileData can delete it later.
		/// </summary>
		private EngineStream ProcessOutgoingFile(EngineStream inputStream, string fileName, bool saveResult)
		{
			string basePath = "";
			string currentFile = "";

			if (UseFileSecurity() || UseCompression())
			{
				// A temporary base path is only needed when at least one step will write an
				// intermediate file.
				basePath = IEl.o(tempPath, fileName, adf);
			}

			// Sign the file.
			if (UseFileSigning())
			{
				if (K(3) == null)
				{
					throw new EdiEngineException(686, "No certificate was specified.");
				}
				FileOutputStream signedFile = new FileOutputStream(basePath + ".signed");
				tO signer = new tO(new SmimeErrorHandler(this), new object());
				signer.Z(false);
				signer.Config("IncludeHeaders=false");
				signer.Config("IncludeInternalHeaders=false");
				signer.o(false);
				signer.w(K(3));
				signer.m(inputStream);
				signer.F(signedFile);
				signer.j();
				inputStream.EV();
				signedFile.EV();
				// currentFile is empty before the first step, so the caller's source file is never
				// deleted, only intermediates.
				if (currentFile.Length > 0)
				{
					new FilePath(currentFile).P();
				}
				currentFile = basePath + ".signed";
				inputStream = new FileInputStream(currentFile);
			}

			// Compress the file.
			if (UseCompression())
			{
				EngineStream compressedFile = new FileOutputStream(basePath + ".compressed");
				inputStream = new Kr(inputStream, "");
				int count;
				byte[] chunk = new byte[65536];
				while ((count = inputStream.k(chunk, 0, chunk.Length)) > 0)
				{
					compressedFile.Q(chunk, 0, count);
				}
				inputStream.EV();
				compressedFile.EV();
				if (currentFile.Length > 0)
				{
					new FilePath(currentFile).P();
				}
				currentFile = basePath + ".compressed";
				inputStream = new FileInputStream(currentFile);
			}

			// Encrypt the file.
			if (UseFileEncryption())
			{
				if (fileEncryptCert == null && extraEncryptCert == null)
				{
					throw new EdiEngineException(685, "No certificate was specified.");
				}
				FileOutputStream encryptedFile = new FileOutputStream(basePath + ".encrypted");
				tO encryptor = new tO(new SmimeErrorHandler(this), new object());
				encryptor.Z(false);
				encryptor.Config("IncludeHeaders=false");
				encryptor.Config("IncludeInternalHeaders=false");
				encryptor.m(inputStream);
				encryptor.F(encryptedFile);
				if (fileEncryptCert != null) encryptor.oE().Add(fileEncryptCert);
				if (extraEncryptCert != null) encryptor.oE().Add(extraEncryptCert);
				switch (encryptionAlgorithm)
				{
					case 0:
						encryptor.d("3DES");
						break;
					case 1:
						encryptor.d("AESCBC256");
						break;
				}
				encryptor.o();
				inputStream.EV();
				encryptedFile.EV();
				if (currentFile.Length > 0)
				{
					new FilePath(currentFile).P();
				}
				currentFile = basePath + ".encrypted";
				inputStream = new FileInputStream(currentFile);
			}

			// Save the file.
			if (saveResult)
			{
				inputStream.EV();
				FilePath resultFile = new FilePath(currentFile);
				wx.W(resultFile, new FilePath(Path.Combine(resultFile.w(), fileName + ".processed")));
				encodedFile = resultFile.wv();
				inputStream = null;
			}
			else
			{
				processedFile = currentFile;
			}
			return inputStream;
		}

		/// <summary>
		/// Streams the prepared file as data packets. The parent is told the transfer started, the
		/// source is chosen, run through the pipeline and split into records, and each record into
		/// subrecords packed into "D" packets. At the end the parent is told the totals and the
		/// end-file command ("T") is sent. The hash for a signed receipt covers the bytes as sent,
		/// after processing.
		/// </summary>
		private void SendFileData()
		{
			sendDigest.x();
			bytesSent = 0L;
			string dateTime = ti();
			b(1, new string[] { localFile }, virtualFileName, dateTime, outgoingStartFile.GetDestination(), outgoingStartFile.GetOriginator());
			EngineStream input = uploadStream;
			try
			{
				try
				{
					if (input == null && uploadData != null)
					{
						input = new MemoryInputStream(uploadData);
					}
					else if (input == null && uploadData == null)
					{
						input = new FileInputStream(localFile);
					}

					if (UseSignedReceipt() && !IsRelayedFile())
					{
						outgoingStartFile.InitHash();
					}

					processedFile = "";
					input = PrepareOutgoingStream(input);
					string sentFile = (processedFile.Length > 0) ? processedFile : localFile;
					int readCount = 0;
					bytesSent = recordCount = 0;

					// A record size of 0 falls back to a 4096-byte read buffer. Record ends then
					// come from recordReader.T() rather than from the size.
					int recordSize = IEl.x(recordFormat, UseCompression() || UseFileSecurity(), maxRecordSize);
					byte[] record = (recordSize > 0) ? new byte[recordSize] : new byte[4096];
					OftpRecordReader recordReader = new OftpRecordReader(input);
					input = recordReader;
					OftpPacket dataBuild = new OftpPacket(true);
					dataBuild.WriteString("D");
					while (true)
					{
						readCount = input.ca(record);
						if (readCount < 0)
							break;
						int byteNumber = 0;
						int maxPayloadSize = localSession.GetBufferSize();
						bytesSent += readCount;
						while (byteNumber < readCount)
						{
							// An interrupt stops the transfer between subrecords. The end-file
							// command still goes out with the counts so far, and the finally block
							// cleans up, but the parent is not given the completion report.
							if (!sending)
							{
								SendCommand(84);
								return;
							}
							// A subrecord holds at most 63 bytes, the limit of its 6-bit length
							// field. It must also fit the packet, counting its one header byte.
							// For example, with a buffer size of 100 and a payload of 90, only
							// min(63, 100 - 91) = 9 bytes go in.
							int packetLen = Math.Min(63, readCount - byteNumber);
							packetLen = Math.Min(packetLen, maxPayloadSize - (dataBuild.PayloadLength() + 1));
							// For fixed-size records, the subrecord that finishes the record
							// carries the end flag and counts as one record.
							bool endOfRecord = recordSize != 0 && byteNumber + packetLen >= readCount;
							if (endOfRecord)
							{
								recordCount++;
							}
							if (recordSize == 0)
							{
								endOfRecord = byteNumber + packetLen >= readCount && !recordReader.T();
							}
							dataBuild.Write(EncodeSubrecordHeader(endOfRecord, false, packetLen));

							if (UseSignedReceipt() && !IsRelayedFile())
							{
								outgoingStartFile.UpdateHash(Pb.o(record, byteNumber, packetLen));
							}

							dataBuild.Write(record, byteNumber, packetLen);
							byteNumber += packetLen;

							// A full packet goes out under the lock adf, so it does not interleave
							// with commands sent by other threads. bytesSent already includes the
							// whole record, so the progress figure subtracts the bytes of this
							// record not yet packed.
							if (dataBuild.PayloadLength() >= maxPayloadSize)
							{
								lock (adf)
								{
									WritePacket(dataBuild);
								}
								int remaining = readCount - byteNumber;
								Q(1, sentFile, virtualFileName, dateTime, outgoingStartFile.GetDestination(), outgoingStartFile.GetOriginator(), bytesSent - remaining, um.X);
								dataBuild = new OftpPacket(true);
								dataBuild.WriteString("D");
							}
						}
					}
					// The payload always starts with "D", so a length of 1 means there is no data
					// left to flush.
					if (dataBuild.PayloadLength() > 1)
					{
						WritePacket(dataBuild);
						Q(1, sentFile, virtualFileName, dateTime, outgoingStartFile.GetDestination(), outgoingStartFile.GetOriginator(), bytesSent, um.X);
					}
				}
				catch (Exception exc)
				{
					throw new EdiEngineException(679, "Error sending files specified: " + EdiEngineException.G(exc));
				}
			}
			finally
			{
				if (input != null && parentClass.afs)
				{
					try
					{
						input.EV();
						// Processed files are temporary.
						if (v(processedFile) > 0) new FilePath(processedFile).P();
					}
					catch (IOException)
					{
					}
					input = null;
				}
				// The hash is finished even after an error, so the receipt check uses whatever was
				// hashed.
				if (UseSignedReceipt() && !IsRelayedFile())
				{
					outgoingStartFile.FinishHash();
				}
			}

			x(1, localFile, virtualFileName, dateTime, outgoingStartFile.GetDestination(), outgoingStartFile.GetOriginator(), 0, "", bytesSent, outgoingStartFile.GetFileHashString(), new bool[] { true });
			SendCommand(84);
		}

		/// <summary>
		/// Bit 7 marks the end of a record, bit 6 compression, and the low 6 bits hold the length.
		/// For example, an end-of-record subrecord of 40 bytes gives 128 + 40 = 168. Lengths above
		/// 63 lose their high bits, so callers keep them at 63 or below.
		/// </summary>
		private byte EncodeSubrecordHeader(bool endOfRecord, bool compressed, int length)
		{
			int header = 0;
			header += endOfRecord ? 128 : 0;
			header += compressed ? 64 : 0;
			header += length & 63;
			return (byte)header;
		}

		/// <summary>
		/// Resetting after the write stops a later end-session command (70) from repeating this
		/// reason.
		/// </summary>
		private void SendEndSession(int reasonCode, string reasonText)
		{
			OftpPacket packet = new OftpPacket(true);
			endSession.SetReasonCode(reasonCode);
			endSession.SetReasonText(reasonText);
			endSession.Write(packet, protocolVersion);
			WritePacket(packet);
			endSession.Reset();
		}

		/// <summary>
		/// Builds the packet for a command code and sends it. Command 78 is refused below version
		/// 2. Any failure while building or writing is rethrown as 678.
		/// </summary>
		private void SendCommand(int command)
		{
			if (command == 78 && protocolVersion < 2)
			{
				throw new EdiEngineException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			}
			OftpPacket packet = new OftpPacket(true);
			try
			{
				switch (command)
				{
					case 22:
						// The ready banner text is followed by the bytes of um.K.
						packet.WriteString("IODETTE FTP READY ");
						packet.Write(um.K);
						packet.UpdateLength();
						break;
					case 88:
						localSession.Write(packet);
						break;
					case 72:
						outgoingStartFile.Write(packet, protocolVersion);
						break;
					case 82:
						packet.WriteString("R");
						break;
					case 67:
						packet.WriteString("C");
						packet.WriteField("", 2, "Reserved");
						break;
					case 50:
						// Positive start-file answer: "2" followed by a zero field of 17 digits at
						// version 3, otherwise 9.
						if (protocolVersion == 3)
						{
							packet.WriteString("2");
							packet.WriteNumber(0L, 17, "");
						}
						else
						{
							packet.WriteString("2");
							packet.WriteNumber(0L, 9, "");
						}
						break;
					case 51:
						// Negative start-file answer: "3", the reason code, the retry flag, and at
						// version 3 a three-digit text length followed by the text.
						packet.WriteString("3");
						packet.WriteString(answerReasonCode);
						packet.WriteString(retryIndicator ? "Y" : "N");
						if (protocolVersion == 3)
						{
							packet.WriteNumber(answerReasonText.Length, 3, "Answer Reason Length");
							packet.WriteString(answerReasonText);
						}
						break;
					case 53:
						packet.WriteString("5");
						packet.WriteNumber(99L, 2, "");
						break;
					case 52:
						packet.WriteString("4");
						packet.WriteString(sendReceipt ? "Y" : "N");
						// When no receipt is requested there is no receipt exchange, so the
						// session goes straight back to state 2.
						if (!sendReceipt) state = 2;
						break;
					case 84:
						// End file: "T" with the record count and byte count, 17 digits each at
						// version 3, otherwise 9 and 12 digits.
						if (protocolVersion == 3)
						{
							packet.WriteString("T");
							packet.WriteNumber(recordCount, 17, "");
							packet.WriteNumber(bytesSent, 17, "Total Sent");
						}
						else
						{
							packet.WriteString("T");
							packet.WriteNumber(recordCount, 9, "");
							packet.WriteNumber(bytesSent, 12, "Total Sent");
						}
						break;
					case 80:
						packet.WriteString("P");
						break;
					case 70:
						endSession.Write(packet, protocolVersion);
						endSession.Reset();
						break;
					case 69:
						{
							// Receipts are signed with the receipt certificate K(4) only when
							// signed receipts are in use. The relayed flag is passed to the
							// receipt writer.
							CertificateObject receiptCert = UseSignedReceipt() ? K(4) : null;
							outgoingReceipt.WriteEerp(packet, protocolVersion, receiptCert, adf, IsRelayedFile());
							break;
						}
					case 78:
						{
							CertificateObject receiptCert = UseSignedReceipt() ? K(4) : null;
							outgoingReceipt.WriteNerp(packet, protocolVersion, receiptCert, adf, IsRelayedFile());
							break;
						}
					case 74:
						packet.WriteString("J");
						break;
				}
				WritePacket(packet);
			}
			catch (Exception exc)
			{
				throw new EdiEngineException(678, "Error building packet to send: " + EdiEngineException.G(exc));
			}
		}

		private void CloseSession()
		{
			if (tp()) vD();
			ov();
		}

		/// <summary>
		/// Takes over the partner's level, credentials, buffer size, restart setting and credit. A
		/// credit above 999 is a protocol error. At version 3 the local authentication flag follows
		/// the partner's.
		/// </summary>
		private void ProcessStartSession()
		{
			remoteSession.Parse(packetBuffer, 4);
			KE(remoteSession.GetLevel());
			partnerSsid = remoteSession.GetSsidCode();
			partnerPassword = remoteSession.GetPassword();
			localSession.SetBufferSize(remoteSession.GetBufferSize());
			localSession.SetRestart(remoteSession.GetRestart());
			if (remoteSession.GetCredit() > 999)
			{
				throw new EdiEngineException(671, "OFTP protocol error.");
			}
			Ka(remoteSession.GetCredit());
			if (protocolVersion == 3)
			{
				KU(remoteSession.HasAuthentication());
			}
		}

		/// <summary>
		/// Answers the partner's challenge. The ciphertext length is read from bytes 5 and 6, the
		/// ciphertext from byte 7 on, and it is decrypted with K(1) plus the extra key K(10). The
		/// plaintext goes back after "S" for the partner to compare with its nonce. A failure fires
		/// 671 and then throws it.
		/// </summary>
		private void ProcessAuthChallenge()
		{
			int length = OftpPacket.ToInt16(packetBuffer[5], packetBuffer[6]);
			byte[] challenge = Pb.o(packetBuffer, 7, length);
			tO decryptor = new tO(new SmimeErrorHandler(this), new object());
			try
			{
				decryptor.Br(challenge);
				decryptor.w(K(1));
				decryptor.q(K(10));
				decryptor.Config("parseInternalHeaders=false");
				decryptor.v();
			}
			catch (Exception exc)
			{
				FireError(671, "Authentication failed: " + EdiEngineException.G(exc));
				throw new EdiEngineException(671, "Authentication failed: " + EdiEngineException.G(exc));
			}
			OftpPacket response = new OftpPacket(true);
			response.WriteString("S");
			response.Write(decryptor.jE());
			WritePacket(response);
		}

		/// <summary>
		/// Takes over the partner's file parameters, chooses the local path and asks the handler
		/// whether to accept. The handler may change the path, the overwrite choice, and the reason
		/// code and text. An empty answer code accepts with command 50; otherwise a negative answer
		/// (51) is sent.
		/// </summary>
		private void ProcessStartFile()
		{
			fileIncoming = true;
			endFileReceived = false;
			incomingStartFile.Parse(packetBuffer, 4, protocolVersion);
			originator = incomingStartFile.GetOriginator();
			destination = incomingStartFile.GetDestination();
			recordFormat = incomingStartFile.GetFileFormat();
			// Formats 2 and 3 count records on receipt, so their count starts again at zero.
			if (recordFormat == 2 || recordFormat == 3)
			{
				recordCount = 0;
			}
			maxRecordSize = incomingStartFile.GetMaxRecordSize();
			if (protocolVersion == 3)
			{
				restartPosition = incomingStartFile.GetRestartPosition();
				securityLevel = incomingStartFile.GetSecurityLevel();
				compress = incomingStartFile.GetCompression() == 1;
				signedReceipt = Pb.fq(incomingStartFile.GetSignedEerpRequest(), "Y");
				fileDescription = incomingStartFile.GetDescription();
			}
			else
			{
				restartPosition = incomingStartFile.GetRestartPosition();
			}
			// The name comes from localFileNameFormat with macros replaced, or from the virtual
			// file name when no format is set. GetDownloadPath keeps the result inside
			// downloadDirectory.
			localFiles[0] = (downloadDirectory.Length <= 0) ? "" : GetDownloadPath(String.IsNullOrEmpty(localFileNameFormat) ? incomingStartFile.GetSafeVirtualFileName() : incomingStartFile.ReplaceMacros(localFileNameFormat));

			bool[] accept = new bool[] { true };
			bool[] overwriteFile = new bool[] { overwrite };
			int[] reasonCode = new int[1];
			string[] reasonText = new string[] { "" };
			c(incomingStartFile.GetVirtualFileName(), incomingStartFile.FormatDate(parentClass.m()), incomingStartFile.GetDestination(), incomingStartFile.GetOriginator(), accept, localFiles, overwriteFile, reasonCode, reasonText);
			if (UseSignedReceipt() && !IsRelayedFile())
			{
				incomingStartFile.InitHash();
			}
			overwrite = overwriteFile[0];
			answerReasonCode = "";
			if (!accept[0])
			{
				// A rejected file gets its reason text from the handler, or from IEl.QY for the
				// code when the handler gave none.
				answerReasonCode = IEl.QI(reasonCode[0]);
				answerReasonText = reasonText[0];
				if (String.IsNullOrEmpty(answerReasonText))
				{
					answerReasonText = IEl.QY(answerReasonCode);
				}
			}
			else if (!overwriteFile[0] && new FilePath(localFiles[0]).v())
			{
				answerReasonCode = "13";
				answerReasonText = "File exists and overwrite is set to false.";
			}

			if (answerReasonCode.Length > 0)
			{
				SendCommand(51);
			}
			else
			{
				b(0, localFiles, incomingStartFile.GetVirtualFileName(), incomingStartFile.FormatDate(parentClass.m()), incomingStartFile.GetDestination(), incomingStartFile.GetOriginator());
				creditCounter = 0;
				SendCommand(50);
			}
		}

		/// <summary>
		/// Rejects names that lead outside the download directory. For example, "../x" under "/in"
		/// resolves to "/x", which does not start with "/in/". The trailing separator stops a
		/// sibling such as "/in2" from matching, and the comparison ignores case.
		/// </summary>
		private string GetDownloadPath(string fileName)
		{
			string path = Path.Combine(downloadDirectory, fileName);
			string baseDir = Path.GetFullPath(downloadDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
			{
				throw new EdiEngineException(671, "Virtual file name resolves to a location outside the download directory.");
			}
			return path;
		}

		/// <summary>
		/// Always throws. It reads a two-digit reason from offset 5 and a retry flag from offset 7,
		/// which sets partnerRetry. At version 3 a non-empty text (three-digit length at offset 8,
		/// text at 11) gives the message "code: text". Otherwise IEl.QN supplies it, with reason 13
		/// given fixed text.
		/// </summary>
		private void ProcessStartFileNegative()
		{
			int reasonCode = int.Parse(Pb.U(packetBuffer, 5, 2));
			string retry = Pb.U(packetBuffer, 7, 1);
			if (Pb.fq(retry, "y"))
			{
				partnerRetry = true;
			}
			if (protocolVersion == 3)
			{
				int textLength = int.Parse(Pb.U(packetBuffer, 8, 3));
				if (textLength > 0)
				{
					string reasonText = textLength > 0 ? Pb.U(packetBuffer, 11, textLength) : "";
					throw new EdiEngineException(671, reasonCode + ": " + reasonText);
				}
			}
			string message = IEl.QN(reasonCode);
			if (reasonCode == 13) message = "File exists and overwrite is set to false.";
			throw new EdiEngineException(671, message);
		}

		/// <summary>
		/// Byte 5 tells whether the partner wants the turn. When parentClass.DD() is true the turn
		/// is always handed over; otherwise the session returns to state 2 and the send loop in
		/// mode 7 can finish.
		/// </summary>
		private void ProcessEndFilePositive()
		{
			string changeDirection = Pb.U(packetBuffer, 5, 1);
			bool forceChange = parentClass != null && parentClass.DD();
			if (changeDirection.Equals("Y") || forceChange)
			{
				SendCommand(82);
			}
			else
			{
				state = 2;
			}
		}

		/// <summary>
		/// Reports the receipt to the handler with the hash in a one-element array, so the handler
		/// can supply the expected value. When that value is not empty and the file is not relayed,
		/// it is compared with the receipt's hash, and the signature is checked against
		/// receiptVerifyCert. Both failures fire errors, 682 and 683, instead of throwing.
		/// </summary>
		private void ProcessEndToEndResponse()
		{
			incomingReceipt.ParseEerp(packetBuffer, 4, protocolVersion);
			KQ(incomingReceipt.GetDestination());
			Kt(incomingReceipt.GetOriginator());
			string[] fileHash = new string[] { incomingReceipt.GetFileHashString() };
			v(incomingReceipt.GetVirtualFileName(), incomingReceipt.GetFormattedDateTime(parentClass.m()), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(),
				incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), fileHash, incomingReceipt.GetSignatureString(), 0);
			byte[] expectedHash = Pb.j(fileHash[0]);
			byte[] signature = incomingReceipt.GetSignature();
			if (expectedHash.Length > 0 && !IsRelayedFile())
			{
				if (!ByteBuffer.G(expectedHash, incomingReceipt.GetFileHash()))
				{
					FireError(682, "Invalid hash.");
				}
				try
				{
					tO verifier = new tO(new SmimeErrorHandler(this), new object());
					verifier.Z(false);
					verifier.Br(signature);
					verifier.v(receiptVerifyCert);
					verifier.Config("parseInternalHeaders=false");
					verifier.d();
				}
				catch (Exception exc)
				{
					FireError(683, EdiEngineException.G(exc));
				}
			}
		}

		/// <summary>
		/// Handles a negative receipt like a positive one, with the same hash and signature checks.
		/// For files that are not relayed it also fires 671 with the message for the receipt's
		/// reason code.
		/// </summary>
		private void ProcessNegativeEndResponse()
		{
			incomingReceipt.ParseNerp(packetBuffer, 4, protocolVersion);
			KQ(incomingReceipt.GetDestination());
			Kt(incomingReceipt.GetOriginator());
			string[] fileHash = new string[] { incomingReceipt.GetFileHashString() };
			v(incomingReceipt.GetVirtualFileName(), incomingReceipt.GetFormattedDateTime(parentClass.m()), incomingReceipt.GetDestination(), incomingReceipt.GetOriginator(), incomingReceipt.GetCreator(),
				incomingReceipt.GetReasonCode(), incomingReceipt.GetReasonText(), fileHash, incomingReceipt.GetSignatureString(), 0);
			byte[] expectedHash = Pb.j(fileHash[0]);
			byte[] signature = incomingReceipt.GetSignature();
			if (expectedHash.Length > 0 && !IsRelayedFile())
			{
				if (!ByteBuffer.G(expectedHash, incomingReceipt.GetFileHash()))
				{
					FireError(682, "Invalid hash.");
				}
				try
				{
					tO verifier = new tO(new SmimeErrorHandler(this), new object());
					verifier.Z(false);
					verifier.Br(signature);
					verifier.v(receiptVerifyCert);
					verifier.Config("parseInternalHeaders=false");
					verifier.d();
				}
				catch (Exception exc)
				{
					FireError(683, EdiEngineException.G(exc));
				}
			}
			if (!IsRelayedFile())
			{
				string message = IEl.Qf(incomingReceipt.GetReasonCode());
				FireError(671, message);
			}
		}

		/// <summary>
		/// Turns the two-digit reason at offset 5 into a message. At version 3, a text whose
		/// three-digit length is at offset 7 and which starts at offset 10 is added in brackets.
		/// Reasons 3, 4 and 9 fire 675, 677 and 201, the other listed reasons fire 671, and
		/// unlisted reasons fire nothing.
		/// </summary>
		private void ProcessEndSession()
		{
			int reasonCode = int.Parse(Pb.U(packetBuffer, 5, 2));
			string message = "";
			switch (reasonCode)
			{
				case 1:
					message += "Command not recognized.";
					break;
				case 2:
					message += "Protocol violation.";
					break;
				case 3:
					message += "Invalid client SSID code.";
					break;
				case 4:
					message += "Invalid client password.";
					break;
				case 5:
					message += "Local site emergency close down.";
					break;
				case 6:
					message += "Command contained invalid data.";
					break;
				case 7:
					message += "Exchange Buffer size error.";
					break;
				case 8:
					message += "Resources not available.";
					break;
				case 9:
					message += "Timeout.";
					break;
				case 10:
					message += "Mode or capabilities incompatible.";
					break;
				case 11:
					message += "Invalid challenge response.";
					break;
				case 12:
					message += "Secure authentication requirements incompatible";
					break;
				case 99:
					message += "Unspecified OFTP protocol error.";
					break;
			}
			if (protocolVersion == 3 && packetBuffer.Length > 10)
			{
				int textLength = int.Parse(Pb.U(packetBuffer, 7, 3));
				string reasonText = Pb.U(packetBuffer, 10, textLength);
				if (reasonText.Length > 0) message = message + " (" + reasonText + ")";
			}
			switch (reasonCode)
			{
				case 3:
					FireError(675, message);
					break;
				case 4:
					FireError(677, message);
					break;
				case 9:
					FireError(201, message);
					break;
				case 1:
				case 2:
				case 5:
				case 6:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 99:
					FireError(671, message);
					break;
			}
			inTransfer = false;
		}

		/// <summary>
		/// Builds "[EFNA:code] " plus the text for the code, adds the partner's text at version 3
		/// and fires 671. It does not throw.
		/// </summary>
		private void ProcessEndFileNegative()
		{
			int reasonCode = int.Parse(Pb.U(packetBuffer, 5, 2));
			string message = "[EFNA:" + reasonCode + "] ";
			message += IEl.QB(reasonCode);
			if (protocolVersion == 3 && packetBuffer.Length > 10)
			{
				int textLength = int.Parse(Pb.U(packetBuffer, 7, 3));
				string reasonText = Pb.U(packetBuffer, 10, textLength);
				if (reasonText.Length > 0) message = message + " (" + reasonText + ")";
			}
			FireError(671, message);
			inTransfer = false;
		}

		private static int GetSubrecordLength(byte[] header)
		{
			return header[0] & 63;
		}

		/// <summary>
		/// Unpacks one data packet. Starting at offset 5, each subrecord is one header byte
		/// followed by that many data bytes, and each is hashed and written. Packets that arrive
		/// when no file is incoming are treated as the end of the file.
		/// </summary>
		private void ProcessDataBuffer()
		{
			if (!fileIncoming)
			{
				if (!endFileReceived) ProcessEndFile();
				return;
			}

			if (outputFile == null)
			{
				// A local target that already exists is refused before the first write when
				// overwrite is false.
				if (!overwrite && localFiles[0].Length > 0 && new FilePath(localFiles[0]).v())
				{
					throw new EdiEngineException(681, "Local file exists and overwrite is set to false.");
				}
			}
			creditCounter++;
			int pos = 5;
			while (pos < packetBuffer.Length)
			{
				if (!fileIncoming)
				{
					if (!endFileReceived) ProcessEndFile();
					return;
				}
				int length = GetSubrecordLength(Pb.o(packetBuffer, pos, 1));
				pos++;
				if (UseSignedReceipt() && !IsRelayedFile())
				{
					incomingStartFile.UpdateHash(Pb.o(packetBuffer, pos, length));
				}
				WriteReceivedData(packetBuffer, pos, length);
				pos += length;
				// Unprocessed fixed or variable records get one count per subrecord.
				if (!(UseFileSecurity() || UseCompression()) && (recordFormat == 2 || recordFormat == 3))
				{
					recordCount++;
				}
			}
			if (IsBatchedProgress())
			{
				Q(0, localFiles[0], incomingStartFile.GetVirtualFileName(), incomingStartFile.FormatDate(parentClass.m()), incomingStartFile.GetDestination(), incomingStartFile.GetOriginator(), bytesReceived, um.X);
			}
			// After as many packets as the negotiated credit, a "C" credit packet lets the partner
			// send the next group. For example, with a credit of 7 the seventh packet sends one
			// and resets the counter.
			if (creditCounter >= te())
			{
				try
				{
					OftpPacket credit = new OftpPacket(true);
					credit.WriteString("C");
					credit.WriteField("", 2, "Reserved");
					WritePacket(credit);
					creditCounter = 0;
				}
				catch (Exception exc)
				{
					throw new EdiEngineException(678, "Error sending packet: " + EdiEngineException.G(exc));
				}
			}
		}

		/// <summary>
		/// Finishes a received file. The hash is completed, the output closed, and processed files
		/// decoded from their temporary copy. The handler then gets the totals and may turn off the
		/// receipt. endFileReceived makes the next turn change send the receipt.
		/// </summary>
		private void ProcessEndFile()
		{
			if (UseSignedReceipt() && !IsRelayedFile())
			{
				incomingStartFile.FinishHash();
			}
			try
			{
				if (outputFile != null)
				{
					outputFile.EV();
				}
				outputFile = null;
				if (tempReceiveFile.Length > 0)
				{
					DecodeReceivedFile(localFiles[0], tempReceiveFile);
				}
			}
			catch (Exception exc)
			{
				FireError(679, "Error closing file: " + EdiEngineException.G(exc));
				throw new EdiEngineException(679, "Error closing file: " + EdiEngineException.G(exc));
			}
			sendReceipt = true;
			bool[] receipt = new bool[] { sendReceipt };
			x(0, localFiles[0], incomingStartFile.GetVirtualFileName(), incomingStartFile.FormatDate(parentClass.m()), incomingStartFile.GetDestination(), incomingStartFile.GetOriginator(),
				outgoingReceipt.GetReasonCode(), outgoingReceipt.GetReasonText(), bytesReceived, incomingStartFile.GetFileHashString(), receipt);
			sendReceipt = receipt[0];
			// Known file names addressed to this side's SSID are passed to the parent with their
			// index.
			if (incomingStartFile.IsKnownFileName() && incomingStartFile.GetDestination().Equals(localSession.GetSsidCode()))
			{
				d(localFiles[0], incomingStartFile.GetKnownFileNameIndex());
			}
			endFileReceived = true;
			inTransfer = false;
			wx.i(adf);
		}

		/// <summary>
		/// Undoes the sender's steps in reverse order: decrypt, then decompress, then verify. Each
		/// step writes a temporary file, deletes its input and passes its output on. A failure sets
		/// the receipt reason (33, 32 or 31), fires 671 and skips the later steps. Processed files
		/// are then moved onto targetFile, or deleted on failure when parentClass.DQ() is true.
		/// </summary>
		private string DecodeReceivedFile(string targetFile, string sourceFile)
		{
			FileInputStream input = null;
			FileOutputStream output = null;
			bool failed = false;
			string decryptedFile = "";
			string decompressedFile = "";
			string verifiedFile = "";
			try
			{
				if (UseFileEncryption())
				{
					try
					{
						decryptedFile = IEl.o(tempPath, targetFile + ".decrypted", adf);
						tO decryptor = new tO(new SmimeErrorHandler(this), new object());
						decryptor.w(K(2));
						decryptor.q(K(10));
						decryptor.Config("parseInternalHeaders=false");
						decryptor.BI(sourceFile);
						decryptor.Bs(decryptedFile);
						decryptor.v();
						new FilePath(sourceFile).P();
						sourceFile = decryptedFile;
					}
					catch (Exception exc)
					{
						outgoingReceipt.SetReasonCode(33);
						outgoingReceipt.SetReasonText(IEl.Qf(33));
						FireError(671, 33 + ":" + IEl.Qf(33) + " (" + EdiEngineException.G(exc) + ")");
						failed = true;
					}
					finally
					{
						// A step that did not finish deletes its partial output, because
						// sourceFile still names its input.
						if (!sourceFile.Equals(decryptedFile)) IEl.QM(decryptedFile);
					}
				}

				if (!failed && UseCompression())
				{
					try
					{
						decompressedFile = IEl.o(tempPath, targetFile + ".decompressed", adf);
						input = new FileInputStream(sourceFile);
						output = new FileOutputStream(decompressedFile);
						// The raw stream is handed to tC as compressed-data content through the
						// Content-Type line.
						tC decompressor = new tC((Kt)null, adf, output);
						decompressor.a(cp());
						decompressor.hf(false);
						decompressor.hW(false);
						decompressor.hJ(false);
						decompressor.o("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);
						input.EV();
						input = null;
						output.EV();
						output = null;
						new FilePath(sourceFile).P();
						sourceFile = decompressedFile;
					}
					catch (Exception exc)
					{
						outgoingReceipt.SetReasonCode(32);
						outgoingReceipt.SetReasonText(IEl.Qf(32));
						FireError(671, 32 + ":" + IEl.Qf(32) + " (" + EdiEngineException.G(exc) + ")");
						failed = true;
					}
					finally
					{
						if (input != null)
						{
							try
							{
								input.EV();
								input = null;
							}
							catch (IOException)
							{
							}
						}
						if (output != null)
						{
							try
							{
								output.EV();
								output = null;
							}
							catch (IOException)
							{
							}
						}
						if (!sourceFile.Equals(decompressedFile)) IEl.QM(decompressedFile);
					}
				}

				if (!failed && UseFileSigning())
				{
					try
					{
						verifiedFile = IEl.o(tempPath, targetFile + ".verified", adf);
						input = new FileInputStream(sourceFile);
						output = new FileOutputStream(verifiedFile);
						tO verifier = new tO(new SmimeErrorHandler(this), new object());
						if (fileVerifyCert != null) verifier.v(fileVerifyCert);
						if (extraVerifyCert != null) verifier.v(extraVerifyCert);
						verifier.m(input);
						verifier.F(output);
						verifier.Config("parseInternalHeaders=false");
						verifier.d();
						input.EV();
						input = null;
						output.EV();
						output = null;
						new FilePath(sourceFile).P();
						sourceFile = verifiedFile;
					}
					catch (Exception exc)
					{
						outgoingReceipt.SetReasonCode(31);
						outgoingReceipt.SetReasonText(IEl.Qf(31));
						FireError(671, 31 + ":" + IEl.Qf(31) + " (" + EdiEngineException.G(exc) + ")");
						failed = true;
					}
					finally
					{
						if (input != null)
						{
							try
							{
								input.EV();
								input = null;
							}
							catch (IOException)
							{
							}
						}
						if (output != null)
						{
							try
							{
								output.EV();
								output = null;
							}
							catch (IOException)
							{
							}
						}
						if (!sourceFile.Equals(verifiedFile)) IEl.QM(verifiedFile);
					}
				}

				if (UseFileSecurity() || UseCompression())
				{
					if (failed)
					{
						if (parentClass.DQ()) new FilePath(sourceFile).P();
					}
					else
					{
						// With overwrite set, any old target is removed first, so the move can
						// take its place.
						if (overwrite) new FilePath(targetFile).P();
						if (!wx.W(new FilePath(sourceFile), new FilePath(targetFile)))
						{
							FireError(679, "Error processing file: Failed to move the result file from '" + sourceFile + "' to '" + targetFile + "'.");
							throw new EdiEngineException(679, "Error processing file: Failed to move the result file from '" + sourceFile + "' to '" + targetFile + "'.");
						}
					}
				}
			}
			catch (Exception exc)
			{
				FireError(679, "Error processing file: " + EdiEngineException.G(exc));
				throw new EdiEngineException(679, "Error processing file: " + EdiEngineException.G(exc));
			}
			return targetFile;
		}

		/// <summary>
		/// Opens the output when the first data arrives. Processed files that are not relayed go to
		/// a temporary ".tmp" file for DecodeReceivedFile; everything else is written straight to
		/// the target. With no local path the bytes are only counted and reported.
		/// </summary>
		private void WriteReceivedData(byte[] data, int offset, int length)
		{
			try
			{
				if (outputFile == null && localFiles[0].Length > 0)
				{
					bytesReceived = 0L;
					string fileName = localFiles[0];
					if ((UseFileSecurity() || UseCompression()) && !IsRelayedFile())
					{
						fileName = IEl.o(tempPath, fileName + ".tmp", adf);
						tempReceiveFile = fileName;
					}
					else
					{
						tempReceiveFile = "";
					}
					outputFile = new FileOutputStream(fileName);
				}
				bytesReceived += length;
				string currentFile = (tempReceiveFile.Length > 0) ? tempReceiveFile : localFiles[0];
				// Without batched progress every subrecord is reported with its data; otherwise
				// ProcessDataBuffer reports once per packet.
				if (!IsBatchedProgress())
				{
					Q(0, currentFile, incomingStartFile.GetVirtualFileName(), incomingStartFile.FormatDate(parentClass.m()), incomingStartFile.GetDestination(), incomingStartFile.GetOriginator(), bytesReceived, Pb.o(data, offset, length));
				}
				if (outputFile != null)
				{
					outputFile.Q(data, offset, length);
				}
			}
			catch (Exception exc)
			{
				FireError(679, "Error writing data to file: " + EdiEngineException.G(exc));
				throw new EdiEngineException(679, "Error writing data to file: " + EdiEngineException.G(exc));
			}
		}

		/// <summary>
		/// Collects a packet from the incoming bytes. In phase 0 the 4 header bytes are gathered,
		/// and the length in bytes 1 to 3 includes the header. Ba is called with the count still
		/// missing. For example, a length of 10 gives Ba(6) for the body.
		/// </summary>
		public override void Q(byte[] data, bool flag)
		{
			try
			{
				switch (readState)
				{
					case 0:
						EngineClock.t(data, 0, headerBuffer, headerPos, data.Length);
						headerPos += data.Length;
						if (headerPos < headerBuffer.Length)
						{
							Ba(headerBuffer.Length - headerPos);
						}
						else
						{
							readState = 1;
							int packetLength = (int)Pb.m(headerBuffer, 1, 3);
							packetBuffer = new byte[packetLength];
							EngineClock.t(headerBuffer, 0, packetBuffer, 0, headerBuffer.Length);
							Ba(packetLength - headerPos);
							packetPos = 4;
						}
						break;
					case 1:
						EngineClock.t(data, 0, packetBuffer, packetPos, data.Length);
						packetPos += data.Length;
						if (packetPos < packetBuffer.Length)
						{
							Ba(packetBuffer.Length - packetPos);
						}
						else
						{
							// The reader is reset to the header phase before the packet is
							// handled, so an exception while handling it does not leave the reader
							// inside a packet.
							UpdatePacketState(0, packetBuffer);
							Ba(4);
							readState = 0;
							headerPos = 0;
							ProcessIncomingPacket();
						}
						break;
				}
			}
			catch (Exception exc)
			{
				// Errors are passed to z and the session is ended with reason 99. A failure to
				// send that end-session packet is ignored.
				EdiEngineException protocolError = exc as EdiEngineException;
				z(protocolError ?? new EdiEngineException(exc));
				string message = exc.Message;
				try
				{
					SendEndSession(99, message);
				}
				catch (Exception)
				{
				}
			}
			wx.i(adf);
			base.Q(data, flag);
		}

		/// <summary>
		/// Closes any open output and deletes the temporary receive file before the base class
		/// handles the close.
		/// </summary>
		public override void V(int code, string description)
		{
			try
			{
				if (outputFile != null)
				{
					outputFile.EV();
				}
				outputFile = null;
				if (tempReceiveFile.Length > 0) new FilePath(tempReceiveFile).P();
			}
			catch (Exception exc)
			{
				FireError(679, "Error closing file: " + EdiEngineException.G(exc));
				throw new EdiEngineException(679, "Error closing file: " + EdiEngineException.G(exc));
			}
			base.V(code, description);
		}

		/// <summary>
		/// Moves the state machine for every packet sent (1) or received (0), then logs it through
		/// the parent. Start-file answer 51 and end-file answer 53 fire 687 in both directions; 78
		/// fires it only when received. Start-session packets are passed through IlK.HU before
		/// logging when parentClass.vY() is true, and all packets through IlK.Hg when
		/// parentClass.De() is true.
		/// </summary>
		private void UpdatePacketState(int direction, byte[] packet)
		{
			int opCode = packet[4];
			bool incoming = direction == 0;
			switch (opCode)
			{
				case 73:
					state = 1;
					break;
				case 88:
					// Only the start-session packet this side sends completes the session setup
					// and enables sending.
					if (!incoming) state = 2;
					break;
				case 72:
					state = 3;
					break;
				case 50:
					state = 4;
					break;
				case 51:
					state = 4;
					FireError(687, "File was not accepted by the destination.");
					break;
				case 68:
					break;
				case 67:
					break;
				case 84:
					state = 5;
					break;
				case 52:
					state = 6;
					break;
				case 53:
					state = 6;
					FireError(687, "File was not successfully received by the destination.");
					break;
				case 70:
					state = 8;
					break;
				case 82:
					break;
				case 69:
					state = 7;
					break;
				case 78:
					state = 7;
					if (incoming) FireError(687, "The file was not processed successfully by the destination.");
					break;
				case 80:
					break;
				case 74:
					break;
				case 65:
					break;
				case 83:
					break;
				case 66:
					break;
				case 71:
					break;
				case 75:
					break;
				case 76:
					break;
				case 77:
					break;
				case 79:
					break;
				case 81:
					break;
				case 85:
					break;
				case 86:
					break;
				case 87:
					break;
			}

			if (parentClass.vY() && opCode == 88)
			{
				packet = IlK.HU(packet);
			}

			if (parentClass != null && parentClass.De())
			{
				packet = IlK.Hg(packet);
			}

			x(direction, packet, opCode, IEl.QD(opCode));

			// The turn changes after logging, for both sent and received command 82 packets.
			if (opCode == 82)
			{
				SwitchSpeaker();
			}
		}

		/// <summary>
		/// When the connection starts, Ba is called with the header size and the ready banner (22)
		/// is sent.
		/// </summary>
		public override void Eg()
		{
			Ba(4);
			SendCommand(22);
		}

		/// <summary>
		/// Tells the parent, with this connection's amd, that this side may now send a file.
		/// </summary>
		public void AG()
		{
			parentClass.ER(amd);
		}

		/// <summary>
		/// Asks the parent to accept a session. newVersion, accept, reasonCode and reasonText are
		/// one-element arrays the handler may change.
		/// </summary>
		public void x(string ssid, string password, int version, int[] newVersion, bool[] accept, int[] reasonCode, string[] reasonText)
		{
			parentClass.M(amd, ssid, password, version, newVersion, accept, reasonCode, reasonText);
		}

		/// <summary>
		/// Asks the parent to accept an incoming file. The handler may change the accept flag,
		/// local path, overwrite choice and reason through the arrays.
		/// </summary>
		public void c(string virtualFile, string dateTime, string destination, string originator, bool[] accept, string[] localFile, bool[] overwriteFile, int[] reasonCode, string[] reasonText)
		{
			parentClass.P(amd, virtualFile, dateTime, destination, originator, accept, localFile, overwriteFile, reasonCode, reasonText);
		}

		public void x(int direction, byte[] packet, int command, string commandName)
		{
			parentClass.b(amd, direction, packet, command, commandName);
		}

		public void b(int direction, string[] localFile, string virtualFile, string dateTime, string destination, string originator)
		{
			parentClass.X(amd, direction, localFile, virtualFile, dateTime, destination, originator);
		}

		/// <summary>
		/// Reports progress to the parent: direction 1 for sending, 0 for receiving, with the byte
		/// count so far.
		/// </summary>
		public void Q(int direction, string localFile, string virtualFile, string dateTime, string destination, string originator, long bytesTransferred, byte[] data)
		{
			parentClass.h(amd, direction, localFile, virtualFile, dateTime, destination, originator, bytesTransferred, data);
		}

		/// <summary>
		/// Reports a finished transfer. On receive the handler may turn off the receipt through
		/// sendReceipt.
		/// </summary>
		public void x(int direction, string localFile, string virtualFile, string dateTime, string destination, string originator, int reasonCode, string reasonText,
							 long bytesTransferred, string fileHash, bool[] sendReceipt)
		{
			parentClass.M(amd, direction, localFile, virtualFile, dateTime, destination, originator, reasonCode, reasonText, bytesTransferred, fileHash, sendReceipt);
		}

		/// <summary>
		/// Reports a receipt to the parent: direction 0 for received, 1 for sent. The handler may
		/// put the expected hash in fileHash.
		/// </summary>
		public void v(string virtualFile, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction)
		{
			parentClass.X(amd, virtualFile, dateTime, destination, originator, creator, reasonCode, reasonText, fileHash, signature, direction);
		}

		public void d(string localFile, int option)
		{
			parentClass.i(amd, localFile, option);
		}
	}
}

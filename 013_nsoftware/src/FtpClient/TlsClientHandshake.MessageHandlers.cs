/*
 * Runs the TLS/SSL handshake message steps for both client and server roles. These methods read
 * incoming handshake messages, check them against the handshake state in bkg, and build and send
 * ClientHello (SSL2 or later) and ServerHello messages. They share the parameter objects bkf and
 * bke, the reader a, and the stored Finished values blt and blu. Send methods reset bkg to 0,
 * ServerHelloDone moves it to 8, Finished requires 8, and OnHandshakeComplete ends at 0x0A. An
 * unexpected message sends an alert and throws, so later steps never run.
 */
namespace FtpClient {
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

internal sealed partial class TlsClientHandshake : IEncryptionStream {
	#region Private Methods

	// Processes the RSA parameters of a ServerKeyExchange message.
	private async Task OnServerRsaKeyExchange(ByteReader Message) {
		RSAParameters RsaParams = new RSAParameters();
		// Cursor marks where the modulus starts, so Bytes below covers the modulus and exponent
		// exactly as they were encoded, which h receives with the hash choice.
		int Cursor = Message.Jy();
		RsaParams.Modulus = Message.sq(Message.ba());
		RsaParams.Exponent = Message.sq(Message.ba());

		int Length = Message.Jy();
		byte[] Bytes = Message.xD(Cursor, Length - Cursor);

		bool Flag = false;
		// Sets the default hash before TLS 1.2. It is kept whenever the index read below is
		// unknown, and that case is only logged.
		string Name = bkf.readState.y.cX() ? "MD5SHA1" : "SHA1";
		if (bkf.IsTls12()) {
			int Index = Message.ba();

			if (bkf.readState.y.cX()) {
				Name = "SHA256";
				if (bkf.hashAlgorithm == 2) {
					Name = "SHA384";
				}
			}

			// Maps the index to a hash name, and sets Flag for the second group of values. For
			// example, 1025 gives SHA256 with Flag false, and 2053 gives SHA384 with Flag true.
			if (Index == 513) {
				Name = "SHA1";
			} else if (Index == 1025) {
				Name = "SHA256";
			} else if (Index == 1281) {
				Name = "SHA384";
			} else if (Index == 1537) {
				Name = "SHA512";
			} else if (Index == 2052 || Index == 2057) {
				Name = "SHA256";
				Flag = true;
			} else if (Index == 2053 || Index == 2058) {
				Name = "SHA384";
				Flag = true;
			} else if (Index == 2054 || Index == 2059) {
				Name = "SHA512";
				Flag = true;
			} else {
				TP("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + ByteSlicer.cA(Index));
			}
		}

		await h(Bytes, Message, Name, Flag);
		// The RSA parameters are stored only after h completes, so if h throws they are never set.
		bkf.SetRsaParameters(RsaParams);
	}

	// Handles a ServerHelloDone message
	private async Task OnServerHelloDone(int Phase) {
		TP("ServerHelloDone message received");
		bkg = 8;
		Di();

		// The steps run in this order. DB and xg run only for exportable parameters, and DA runs
		// in finally even if a step throws.
		try {
			if (bkf.isExportable) {
				await DB();
			}
			await xA();
			if (bkf.isExportable) {
				await xg();
			}
			await DT();
			await Ie(bkf);
		} finally {
			await DA();
		}
	}

	// Expects a Finished message
	private async Task OnFinished(ByteReader Message, int Length) {
		if (bma) {
			Dj();
		}

		// OnUnexpectedMessage always throws, so no verification happens unless the state is 8,
		// which OnServerHelloDone sets.
		if (bkg != 8) {
			await OnUnexpectedMessage("Finished");
		}

		byte[] theirVerify = Message.sq(Length);
		Dn("theirVerify", theirVerify);

		byte[] label = bke.GetLabelBytes(false);
		Dn("label", label);

		byte[] ourVerify = X(bke, label, false);
		Dn("ourVerify", ourVerify);

		// If the locally computed value differs from the peer's value, an alert is sent and the
		// handshake fails with code 286.
		if (!ByteSlicer.i(ourVerify, theirVerify)) {
			await Dj(2, 40);
			throw new EngineException(286, "Could not verify the Finished message received");
		}

		// The verified value goes to blu or blt depending on K(). SendServerHello later builds the
		// Renegotiation Info extension from these two values.
		if (K()) {
			blu = theirVerify;
		} else {
			blt = theirVerify;
		}

		TP("Finished message received and verified successfully");
	}

	// Expects a ClientKeyExchange message and completes key exchange.
	private async Task OnClientKeyExchange(ByteReader Message, int Flags) {
		// Accepts state 8 or 4. The key exchange type then picks the parser.
		if (bkg != 8 && bkg != 4) {
			await OnUnexpectedMessage("ClientKeyExchange");
		}
		int keyExchangeType = bkf.readState.y.j();

		switch(keyExchangeType) {
			case 1:
			case 2:
				DA(Message, Flags);
				break;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				Ik(Message);
				break;
			default:
				DV(Message, Flags);
				break;
		}
	}

	// Logs the negotiated parameters and completes the handshake.
	private async Task OnHandshakeComplete() {
		string logLine = "Negotiated SSL parameters:";
		logLine += " Protocol: ";

		string versionName = "";
		short protocolVersion = bke.ProtocolVersion;
		switch (protocolVersion) {
			case 0x0300:
				versionName = "SSL3";
				break;
			case 0x0301:
				versionName = "TLS1";
				break;
			case 0x0302:
				versionName = "TLS1.1";
				break;
			case 0x0303:
				versionName = "TLS1.2";
				break;
			case 0x0304:
				versionName = "TLS1.3";
				break;
			default:
				versionName = "";
				break;
		}
		logLine += versionName;

		CipherNames cipher = bke.readState.y;
		logLine += " Cipher: " + cipher.V();
		// h() is multiplied by 8, so a value of 16 is reported as 128.
		logLine += " Cipher strength: " + (cipher.h() * 8);

		if (!cipher.cc()) {
			logLine += " Hash: " + cipher.cD();
			logLine += " Hash Strength: " + ByteSlicer.cV(cipher.P(), 4);
		}

		string keyExchangeName = "";
		if (blc) {
			// TLS 1.3
			keyExchangeName = HostnameMatcher.B(bke.CustomKeyInfo.o());
		} else {
			keyExchangeName = cipher.L();
		}
		logLine += " Key exchange: " + keyExchangeName + " Key exchange strength: " + bke.GetRsaKeySize();

		// The signature schemes are logged only on the blc path. A value of 0 is shown as None.
		if (blc) {
			logLine += " Local Signature scheme: " + (bke.SignatureAlgorithm == 0 ? "None" : HostnameMatcher.X(bke.SignatureAlgorithm));
			logLine += " Remote Signature scheme: " + (bke.ClientHashLabel == 0 ? "None" : HostnameMatcher.X(bke.ClientHashLabel));
		}

		ThreadWaiter.c(bls, "SSLNegotiatedVersion", versionName);
		ThreadWaiter.c(bls, "SSLNegotiatedCipher", cipher.V());
		ThreadWaiter.c(bls, "SSLNegotiatedCipherSuite", cipher.cK());
		ThreadWaiter.c(bls, "SSLNegotiatedKeySize", Convert.ToString(cipher.h() * 8));
		ThreadWaiter.c(bls, "SSLNegotiatedKeyExchange", keyExchangeName);
		ThreadWaiter.c(bls, "SSLNegotiatedKeyExchangeSize", Convert.ToString(bke.GetRsaKeySize()));

		if (blc) {
			try {
				// On the blc path, ServerKeyBlock is derived from a hash of the bytes in a, before
				// a is cleared below. Any failure here is wrapped in EngineException.
				byte[] buffer = bke.ComputeFinishedHash(a.Jl());
				bke.ServerKeyBlock = CipherNames.N(bke.readState.y.cP(), bke.ServerRandom, HostnameMatcher.ss, buffer, HostnameMatcher.sj);
			} catch (Exception exception) {
				throw new EngineException(exception);
			}

			if (x == null) {
				x = new ResumableSession(ILicenseGate.D, ILicenseGate.D);
			}
		}

		TP(logLine);
		a = null;
		bkg = 0x0A;
		bke.IsResumed = false;

		// Completion is reported through Ts. If blb.duq requires resumption and bkl is false, it
		// fails with code 293. A rehandshake (S) only clears the flag and logs, without calling
		// Ts.
		if (blb.duq && !bkl) {
			await Ts(new EngineException(293, "TLS session is not resumed"));
		} else if (S) {
			S = false;
			TP("Rehandshake done");
		} else {
			await Ts(null);
		}
	}

	// Sends an unexpected_message alert and aborts.
	private async Task OnUnexpectedMessage(string AlertName) {
		await Dj(2, 10);
		TP("Unexpected " + AlertName + " message received from peer. Aborting.");
		throw new EngineException(276, AlertName);
	}

	private async Task FlushPending() {
		// Dn is used only when A() is true and g() is false; every other case uses Dl.
		if (A() && !g()) {
			await Dn();
		} else {
			await Dl();
		}
	}

	// Create an SSL2 ClientHello message and send it across.
	private async Task SendSsl2ClientHello() {
		bkg = 0;
		bkp = null;
		a = new ByteReader();
		bkf = xo();

		ByteReader Message = new ByteReader();
		Message.sj(0);
		Message.ss(1);
		bkf.NegotiatedCipher = xB();
		Message.sG(bkf.NegotiatedCipher);

		TP(mm());
		// Each entry is written as three bytes, so the length field that precedes the list is the
		// entry count times 3.
		int[] cipherSuites = CipherNames.q(k, (int)bkf.NegotiatedCipher, bkt, b, ILicenseGate.alk);

		byte[] sessionId = bkf.ClientRandom;
		if (sessionId == null) {
			sessionId = ILicenseGate.D;
		}

		Message.sj(cipherSuites.Length * 3);
		Message.sj(sessionId.Length);
		Message.sj(16);

		for (int index = 0; index < cipherSuites.Length; index++) {
			Message.so(cipherSuites[index]);
		}
		TP(IV(cipherSuites));

		Message.B(sessionId);

		for (int paddingIndex = 0; paddingIndex < 16; paddingIndex++) {
			// Zeroes the first 16 bytes of MasterSecret before the bytes are added to the message.
			bkf.MasterSecret[paddingIndex] = 0;
		}
		Message.F(bkf.MasterSecret, 16, 16);

		// Length
		int length = Message.JR() - 2;
		// The length is kept to 15 bits and the top bit is set. For example, JR() of 50 gives 48,
		// which becomes 0x8030 and is written at offset 0.
		length = length & 0x7FFF;
		length = length | 0x8000;
		Message.l(0, length);

		// Packet Length
		a.F(Message.Jf(), 2, Message.JR() - 2);

		await TG(Message);
		TP("ClientHello (SSL2) message sent");
	}

	// Create a ClientHello message and send it across.
	private async Task SendClientHello() {
		bkg = 0;
		bkp = null;
		// A new reader and new parameters are created when a is null, when g() is false, or when
		// bkf exists and is not resumed. Otherwise the resumed state is reused.
		if (a == null || !g() || bkf != null && !bkf.IsResumed) {
			a = new ByteReader();
			bkf = xo();
		}

		bkf.NegotiatedCipher = xB();
		if (!blc && !bkf.IsResumed) {
			bkf.ProtocolVersion = bkf.NegotiatedCipher;
		}

		// When g() is true, the list is built for version 772 instead of the negotiated version.
		ble = CipherNames.q(k, (!g() ? bkf.NegotiatedCipher : 772), bkt, b, ILicenseGate.alk);

		TP(mm());
		TP(IV(ble));

		blj.Clear();
		bli.Clear();

		// mx runs only when session x holds data and x.h() is true.
		if (g() && mD()) {
			if (x.V().Length > 0 && x.h()) {
				mx();
			}
		}

		ByteReader Message = Dg();
		if(bkx) Dn("ClientHello", Message.Jl());
		await Td(Message);
		TP("ClientHello message sent");
	}

	// Create and send a ServerHello message.
	private async Task SendServerHello(TlsSecurityParameters Parameters) {
		bool useLegacyVersion = TlsSecurityParameters.IsTls13Version((int)Parameters.ProtocolVersion);
		ByteReader Message = TL(2);

		// For TLS 1.3 versions, a fixed 0x303 is written here, and the real version is carried in
		// the Supported Versions extension below.
		if (useLegacyVersion) {
			Message.sj(0x303);
		} else {
			Message.sG(Parameters.ProtocolVersion);
		}
		Message.B(Parameters.SessionIdentifier);
		Message.sx(Parameters.ClientRandom.Length);
		Message.B(Parameters.ClientRandom);
		int cipherCode = Parameters.readState.y.ch();
		Message.sj(cipherCode);

		ByteReader Extensions = new ByteReader();

		if (blc) {
			Message.sx(Parameters.readState.j());

			// Key Share extension
			Extensions.sj(51);
			ByteReader keyShareMessage = new ByteReader();
			keyShareMessage.sj(Parameters.CustomKeyInfo.o());
			byte[] keyShareBytes = Parameters.CustomKeyInfo.HQ();
			keyShareMessage.sj(keyShareBytes.Length);
			keyShareMessage.B(keyShareBytes);

			Extensions.sj(keyShareMessage.JR());
			Extensions.B(keyShareMessage.Jl());

			// Supported Versions extension
			keyShareMessage.Jc();
			keyShareMessage.sG(Parameters.ProtocolVersion);
			Extensions.sj(43);
			Extensions.sj(keyShareMessage.JR());
			Extensions.B(keyShareMessage.Jl());

			// The pre-shared key extension is added only when blm is non-negative. Its 2-byte body
			// holds blm.
			if (blm >= 0) {
				// Pre-shared key extension
				Extensions.sj(41);
				Extensions.sj(2);
				Extensions.sj(blm);
			}
		} else { // < TLS 1.3
			Message.sx(Parameters.readState.j());

			// Elliptic Curve Point Formats (optional)
			if (CipherNames.A(cipherCode)) {
				ByteReader supportedGroupsMessage = new ByteReader();
				for (int index = 0; index < bjy.Length; index++) {
					supportedGroupsMessage.sx(bjy[index]);
				}
				A(Extensions, 0x000B, supportedGroupsMessage.Jl(), 1);
			}

			// Renegotiation Info
			if (N) {
				// An empty blt produces an empty extension value. Otherwise the value is built
				// from both stored Finished values.
				if (blt.Length == 0) {
					A(Extensions, 65281, ILicenseGate.D, 1);
				} else {
					A(Extensions, 65281, ByteSlicer.ci(blt, blu), 1);
				}
			}

			// Extended Master Secret
			if (blp) {
				// Written as raw bytes with an empty body, rather than through A.
				Extensions.B(new byte[] { 0x00, 0x17, 0x00, 0x00 });
			}
		}

		int extensionsLength = Extensions.JR();
		// The extensions block and its length are written only when at least one extension was
		// added.
		if (extensionsLength > 0) {
			Message.sj(extensionsLength);
			Message.B(Extensions.Jl());
		}

		await Td(Message);

		if (bkx) {
			Dn("ServerHello", Message.Jl());
		}
		TP("ServerHello message sent");
	}

	#endregion
}
}

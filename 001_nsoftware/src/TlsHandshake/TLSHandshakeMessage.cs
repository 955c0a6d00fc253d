/*
 * Builds and parses the bodies of TLS handshake and alert messages as byte arrays through
 * ByteBuffer2, with one class per message: a certificate request, a server key exchange, an alert
 * and a session ticket. Each class keeps its fields public. Encode writes them in a fixed order,
 * and Decode reads them back in the same order from a buffer or an array. ServerKeyExchange needs
 * its key exchange type at construction, because both its encoding and its decoding branch on it.
 */
namespace TlsHandshake {
	using System;
	using Common;

	class CertificateRequest2
	{
		public CertificateRequest2() {}

		public byte[] Encode(TextBuffer log) {
			ByteBuffer2 buffer = new ByteBuffer2();
			// Writes the count of certificate types ahead of the type values, and Decode reads
			// this count back masked to 0..255.
			buffer._1Ed(CertificateTypes.Length);
			int i,
				j;
			for (i = 0; i < CertificateTypes.Length; i++) {
				buffer._1Ed(CertificateTypes[i]);
			}
			// The length is given in bytes, two per algorithm, so 3 algorithms give 6, and Decode
			// divides by 2 to get the count of 3 back.
			buffer._AeF(2 * SignatureAlgorithms.Length);
			for (j = 0; j < SignatureAlgorithms.Length; j++) {
				buffer._AeF(SignatureAlgorithms[j]);
			}

			i = buffer._7hf(); // Save position to update later
			buffer._AeF(0); // 2 Bytes length of the total acceptable CAs byte length. Update later
			j = 0;
			for (int k = 0; k < CertificateAuthorities.Count; k++) {
				byte[] name = (byte[]) CertificateAuthorities[k];
				// Stops before a name would push the buffer past 16384 bytes. For example, at
				// position 16000 a 400-byte name gives 16402 and ends the loop, so the later names
				// are dropped.
				if (buffer._7hf() + name.Length + 2 > 16384) {
					log._kFd("CA certificates list exceeds 16K. The list will be truncated.");
					break;
				}
				buffer._AeF(name.Length); // 2 bytes length of next Distinguished name
				buffer._IhC(name); // n bytes acceptable Distinguished Name
				// Counts each name plus its 2-byte length prefix, so the patched total matches
				// only the names actually written.
				j += name.Length + 2;
			}

			buffer._fid(i, j); // Update position with the real value of clientCaList length
			return buffer._9RC();
		}

		public void Decode(ByteBuffer2 buffer) {
			int i = buffer._XmD() & 0xFF;
			CertificateTypes = new int[i];
			int j,
				k;
			for (j = 0; j < i; j++)
				CertificateTypes[j] = buffer._XmD();

			j = (buffer._RgJ() & 0xFFFF) / 2;
			SignatureAlgorithms = new int[j];

			for (k = 0; k < SignatureAlgorithms.Length; k++)
				SignatureAlgorithms[k] = buffer._RgJ();

			k = buffer._RgJ() & 0xFFFF;

			// Each name takes its length plus its 2-byte prefix off the total, and the loop ends
			// once the remainder reaches zero or drops below it.
			while (k > 0) {
				int nameLength = buffer._RgJ() & 0xFFFF;
				CertificateAuthorities.Add(buffer._dLf(nameLength));
				k -= nameLength + 2;
			}
		}

		public int[]      CertificateTypes = new int[0];
		public int[]      SignatureAlgorithms = new int[0];
		public ObjectList CertificateAuthorities = new ObjectList();
	};

	class ServerKeyExchange
	{
		public ServerKeyExchange(int type)
		{
			// The type must be set here, because BuildParams and Decode both choose their field
			// layout from it.
			KeyExchangeType = type;
		}

		public byte[] BuildParams()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			// Types 1 and 2 carry an RSA modulus and exponent, types 5 to 10 a DH prime, generator
			// and public key, and types 11, 12 and 15 a curve point; any other type yields an
			// empty array.
			switch (KeyExchangeType)
			{
				case 1:
				case 2:
					buffer._AeF(RsaModulus.Length);
					buffer._IhC(RsaModulus);
					buffer._AeF(RsaExponent.Length);
					buffer._IhC(RsaExponent);
					break;
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
					buffer._AeF(DhPrime.Length);
					buffer._IhC(DhPrime);
					buffer._AeF(DhGenerator.Length);
					buffer._IhC(DhGenerator);
					buffer._AeF(DhPublicKey.Length);
					buffer._IhC(DhPublicKey);
					break;
				case 11:
				case 12:
				case 15:
					buffer._1Ed(CurveType);
					buffer._AeF(CurveId);
					buffer._1Ed(EcPublicKey.Length);
					buffer._IhC(EcPublicKey);
					break;
			}
			return buffer._9RC();
		}

		public byte[] Encode()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			// The parameters come first, then Lifetime and the length-prefixed signature, which is
			// the order Decode reads them in.
			buffer._IhC(BuildParams());
			buffer._AeF(Lifetime);
			buffer._AeF(Signature.Length);
			buffer._IhC(Signature);
			return buffer._9RC();
		}

		public void Decode(ByteBuffer2 buffer)
		{
			// Marks where the parameters start, so the exact bytes consumed can be copied into
			// SignedParams afterwards.
			int mark = buffer._7hf();
			switch (KeyExchangeType)
			{
				case 1:
				case 2:
					RsaModulus = buffer._dLf((int) buffer._RgJ());
					RsaExponent = buffer._dLf((int) buffer._RgJ());
					break;

				case 11:
				case 12: // Server parameters for ECDHE message
				case 15:
					CurveType = buffer._XmD();
					// Only curve type 3 is accepted, and any other value throws before the
					// remaining bytes are read.
					if (CurveType == 3) {
					    CurveId    = buffer._RgJ() & 0xFFFF;
						EcPublicKey = buffer._dLf((int) buffer._XmD() & 0xFF);
						break;
					}
					throw new MailException("Unsupported curve type: " + CurveType);

				case 13:
				case 14:
					break;

				// Every type not listed above, including ones outside 5 to 10, is parsed as DH
				// parameters.
				default:
					DhPrime = buffer._dLf((int) buffer._RgJ());
					DhGenerator = buffer._dLf((int) buffer._RgJ());
					DhPublicKey = buffer._dLf((int) buffer._RgJ());
					break;
			}

			// Copies the raw parameter bytes read since the mark, before the lifetime and
			// signature are read; for types 13 and 14 this copy is empty.
			SignedParams = buffer._JFg(mark, buffer._7hf() - mark);

			Lifetime = buffer._RgJ();
			Signature = buffer._dLf((int) buffer._RgJ());
		}

		public byte[] SignedParams = LicenseChecker.Empty;

		// Key exchange type
		public int KeyExchangeType;
		public int Lifetime;
		
		// ECDH parameters
		public int    CurveType;
		public int    CurveId;
		
		// Server message parameters (server key exchange
		// message)
		public byte[] Signature = LicenseChecker.Empty;
		public byte[] DhPrime = LicenseChecker.Empty;
		public byte[] DhGenerator = LicenseChecker.Empty;
		public byte[] DhPublicKey = LicenseChecker.Empty;

		public byte[] EcPublicKey = LicenseChecker.Empty;
		public byte[] RsaModulus = LicenseChecker.Empty;
		public byte[] RsaExponent = LicenseChecker.Empty;
	};

	/*
	* Alert message
	*/
	class Alert
	{
		public bool IsFatal()
		{
			// 2 is the TLS fatal alert level.
			return Level == 2;
		}

		public bool IsCloseNotify()
		{
			// 0 is the TLS close_notify description.
			return (Description == 0);
		}

		public String GetDescriptionName()
		{
			return TlsConstants._kDc(Description);
		}

		public byte[] Encode()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer._1Ed((int) Level);
			buffer._1Ed((int) Description);
			return buffer._9RC();
		}

		public void Decode(byte[] data)
		{
			ByteBuffer2 buffer = new ByteBuffer2(data);
			Level = (int) buffer._XmD();
			Description = (int) buffer._XmD();
		}

		/*
		* Alert level
		*/

		public int Level;

		/*
		* The exact alert message
		*/
		public int Description;
	};

	class SessionTicket
	{
		public SessionTicket() {}

		public byte[] Encode()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer._1Ed((int) LifetimeHint);
			// With no ticket, a length of 1 and a _JjB(1) call are written in place of the ticket
			// bytes.
			if (Ticket.Length != 0)
			{
				buffer._AeF(Ticket.Length);
				buffer._IhC(Ticket);
			}
			else
			{
				buffer._AeF(1);
				buffer._JjB((int) 1);
			}

			buffer._JjB((int) 16);

			return buffer._9RC();
		}

		public void Decode(byte[] data)
		{
			ByteBuffer2 buffer = new ByteBuffer2(data);
			// Reads the lifetime hint with _XmD and the length with _RgJ, then reads that many
			// ticket bytes.
			LifetimeHint = buffer._XmD();
			int i = buffer._RgJ();
			Ticket = buffer._dLf(i);
		}

		internal byte[] Ticket = LicenseChecker.Empty;

		public int LifetimeHint;
	};
}

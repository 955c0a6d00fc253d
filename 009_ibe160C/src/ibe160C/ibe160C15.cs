using System;
using System.Security.Cryptography;
namespace ibe160C
{

	/// <summary>
	/// This class represents an OpenPGP user ID packet. 
	/// </summary>
	internal sealed class IbA : IbI
	{
		#region Constructors
		public IbA() : base()
		{
			U(13, 1);
		}
		#endregion

		#region Class functions
		public string v()
		{
			return y();
		}
		#endregion
	}

	/// <summary>
	/// This class represents an OpenPGP marker packet.
	/// </summary>
	internal sealed class Ibf : zq
	{
		#region Constructors
		public Ibf() : base()
		{
			r(10);
		}
		#endregion
	}
	
	/// <summary>
	/// This class represents an OpenPGP trust packet.
	/// </summary>
	internal sealed class Ibv : IbI
	{
		#region Constructors
		public Ibv() : base()
		{
			U(12, 4);
		}
		#endregion
	}

	/// <summary>
	/// This class represents an OpenPGP user attribute packet.
	/// </summary>
	internal sealed class Ibl : zq
	{
		#region Constructors
		public Ibl() : base()
		{
			r(17);
		}
		#endregion
	}
	

	/// <summary>
	/// This class represents an OpenPGP modification detection code packet.
	/// </summary>
	internal sealed class IbE : IbI
	{
        #region Constructors
		public IbE() : base()
		{
			U(19, 4);
		}
		#endregion
	}

	/// <summary>
	/// This class represents the OpenPGP packet factory.
	/// </summary>
	/// 
	/// <remarks>
	/// This class is a kind of factory class, and for PGP internal use only.
	/// </remarks>
	internal sealed class Ibu
	{
		#region Class functions

		// generate OpenPGP packet depend on the tag byte
		public static zq v(byte header)
		{
			bool isNewFormat;
			int tag;

			isNewFormat = IIg.i(header, 6);
			// The tag is taken from the header byte; only 1 to 19 map to a packet class here, and
			// anything outside that range returns null so callers report an unknown packet.
			tag = IIg.tJ(header);
			if (!(tag > 0 && tag < 20))
				return null;

			zq packet = null;
			switch (tag)
			{
				case 1:
					packet = new IbJ();
					break;
				case 11:
					packet = new zz();
					break;
				case 8:
					packet = new zg();
					break;
				case 3:
					packet = new IIP();
					break;
				case 4:
					packet = new Ibb();
					break;
				case 9:
					packet = new IIw();
					break;
				case 18:
					packet = new IIq();
					break;
				case 5:
					packet = new IbY();
					break;
				case 7:
					packet = new Ibw();
					break;
				case 14:
					packet = new Ibn();
					break;
				case 6:
					packet = new IbC();
					break;
				case 2:
					packet = new Ibq();
					break;
				case 17:
					packet = new Ibl();
					break;
				case 12:
					packet = new Ibv();
					break;
				case 10:
					packet = new Ibf();
					break;
				case 19:
					packet = new IbE();
					break;
				case 13:
					packet = new IbA();
					break;
				// Unreachable for 1 to 19 as every tag in that range has a case, but it keeps the
				// factory total by falling back to a plain packet carrying the raw tag.
				default:
					packet = new zq();
					packet.r(tag);
					break;
			}
			// Format must be set before any length is decoded, because length parsing branches on
			// it.
			packet.P(isNewFormat);
			return packet;
		}

		// whether it is an old packet or not
		public static bool e(zq packet)
		{
			return packet.w() <= 0;
		}

		// create new Message according to the given compressed octets
		public static void o(CI packets, byte[] data, int length)
		{
			K(packets, data, 0, length);
		}

		// create new Message according to the given compressed octets
		public static void K(CI packets, byte[] data, int offset, int count)
		{
			int lengthBytes, index, bodyLength, end;
			zq packet;
			byte tagByte;
			
			// Offset plus count is the exclusive end; the buffer must hold at least that many
			// bytes or nothing is parsed.
			end = offset + count;
			if (!(data != null && IIg.r(data) >= end))
				return;

			ut body = new ut();
			byte[] header = new byte[5];

			while (offset < end)
			{
				// clear the status
				body.C();

				// read tag first
				tagByte = data[offset++];
				// Bit 7 of every packet header must be set; a clear bit means the stream is not
				// aligned on a packet boundary.
				if (!(IIg.i(tagByte, 7)))
					throw new PA(105, IIg.tf(105));

				// packets in one partial body must be same packet
				packet = v(tagByte);
				if (null == packet)
				{
					throw new PA(107, IIg.tf(107));
				}

				// New-format packets may be split into partial bodies, each with its own length
				// header; the loop gathers all chunks into one body until a chunk header is not a
				// partial length.
				do
				{
					// read the package body
					if (packet.m())
						header[0] = data[offset++];
					else header[0] = tagByte;

					// calculate the length of packet
					lengthBytes = zq.cu(header, packet.m(), true);
					index = 0;
					while (index < lengthBytes)
					{
						header[index + 1] = data[offset++];
						++index;
					}
					bodyLength = (zq.cu(header, packet.m(), false));

					// add packet into array
					// is old packet, we don't know the length of packet
					// body
					if (packet.m() || bodyLength >= 0)
					{
						body.q(Pb.o(data, offset, bodyLength));

						// jump to next
						offset += bodyLength;
					}
					else
					{
						body.q(Pb.o(data, offset, end - offset));
						offset = end;
					}
				}
					// if header[0] is beginning of a partial packet, then ...
				while (packet.m() && zq.F(header[0]));

				// set fields of packet object
				packet.r(body.e(), body.w());
				packets.Add(packet);
			}
		}

		// read multiple OpenPGP packets one by one
		public static void x(zI input, CI packets)
		{
			zq packet = null;
			int read = 0, lengthBytes, index, bodyLength;
			byte tagByte = 0;
			byte[] header, buffer;
			ut body;
			zP streamPacket;
			zz literal;
			
			// read OpenPGP packet from stream one by one
			read = input.kt();
			if (read > 0)
			{
				tagByte = (byte)(read & 0xff);
				if (!(IIg.i(tagByte, 7)))
					throw new PA(105, IIg.tf(105));

				// generate new packet and add into list
				packet = v(tagByte);
				if (null == packet)
				{
					throw new PA(107, IIg.tf(107));
				}
				packets.Add(packet);

				header = new byte[5];
				// Bodies are copied in chunks of at most 131072 bytes to bound memory per read.
				buffer = new byte[131072];
				body = new ut();
				do
				{
					// read new packet field
					// packets in one partial body must be same packet
					if (packet.m())
					{
						read = input.kt();
						if (read < 0)
							throw new PA(105, IIg.tf(105));
						header[0] = (byte)read;
					}
					else header[0] = tagByte;

					lengthBytes = zq.cu(header, packet.m(), true);
					index = 0;
					while (index < lengthBytes)
					{
						read = input.kt();
						if (read < 0)
							throw new PA(105, IIg.tf(105));
						header[index + 1] = (byte)read;
						++index;
					}
					bodyLength = zq.cu(header, packet.m(), false);

					// read data field
					if (packet.kI())
					{
						streamPacket = (zP)packet;
						streamPacket.F(input);
						if (packet.m())
						{
                            // Records whether more partial chunks follow, so the streamed reader
                            // knows to keep reading length headers.
                            streamPacket.m(zq.F(header[0]));
						}
						// A literal packet prefix has variable size: the fixed part is read first,
						// then the file name length found in it is added. Remaining length is the
						// total minus both; e.g. total 100, fixed 6, name 4 leaves 90 bytes still
						// in the stream.
						if (packet.d() == 11)
						{
							literal = (zz)packet;
							read = input.ca(buffer, streamPacket.kN());
							if (read < streamPacket.kN())
								throw new PA(105, IIg.tf(105));
							streamPacket.K(bodyLength - streamPacket.kN() - literal.n(buffer));
							bodyLength = literal.n(buffer);
							body.o(buffer, streamPacket.kN());
						}
						else
						{
							streamPacket.K(bodyLength - streamPacket.kN());
							bodyLength = streamPacket.kN();
						}
						// Any negative length skips the loop, so for streamed packets nothing
						// beyond the prefix is copied.
						while (bodyLength > 0)
						{
							if ((read = input.ca(buffer, (bodyLength == -1 || bodyLength >= 131072) ? 131072 : bodyLength)) > 0)
							{
								body.o(buffer, read);
								bodyLength -= read;
							}
							else
								throw new PA(105, IIg.tf(105));
						}
					}
					else
					{
						// Length -1 means read until the stream ends; running out of data is then
						// normal, while running out with a known length left is an error.
						while (bodyLength > 0 || bodyLength == -1)
						{
							if ((read = input.ca(buffer, (bodyLength == -1 || bodyLength >= 131072) ? 131072 : bodyLength)) > 0)
							{
								body.o(buffer, read);
								bodyLength = bodyLength == -1 ? bodyLength : bodyLength - read;
							}
							else
							{
								if (bodyLength == -1)
									break;
								else
									throw new PA(105, IIg.tf(105));
							}
						}
					}
				}
					// if header[0] is beginning of a partial packet, then ...
				while (!packet.kI() && packet.m() && zq.F(header[0]));

				// set fields of packet object
				packet.r(body.e(), body.w());
			}
		}

		// write multi packet to stream buffer
		public static void S(CI packets, ut output)
		{
			if (null == packets)
				return;
			m(packets, 0, packets.j(), output);
		}

		// write multi packet to stream buffer according to the index and 
		// range
		public static void m(CI packets, int start, int end, ut output)
		{
			ut body = new ut();
			int index = start;

			// write OpenPGP packet to stream one by one
			while (null != packets && index < end)
			{
				zq packet = (zq)packets.T(index);
				int tag = 0x80, lengthSize;

				// encode the length of packet, depending on whether the packet
				// uses the new format with the partial body length encoding
				body.g(packet.A(), packet.w());
				// New format: bits 7 and 6 set, six-bit tag, then a new-format length.
				if (packet.m())
				{
					tag |= 0x40;
					tag |= (packet.d() & 0x3f);
					output.i((byte)(tag & 0xff));
					zq.cD(output, body.w(), false);
				}
				else
				{
					// Old format: four-bit tag in bits 5..2 and the length type in bits 1..0: 0
					// for one byte, 1 for two, 2 for four. A 300-byte body gets type 1 and two
					// length bytes.
					lengthSize = 0;
					tag |= ((packet.d() & 0x0f) << 2);
					if (body.w() > 0xffff)
					{
						tag |= 0x02;
						lengthSize = 4;
					}
					else if (body.w() > 0xff)
					{
						tag |= 0x01;
						lengthSize = 2;
					}
					else
						lengthSize = 1;

					// write tag to buffer
					output.i((byte)(tag & 0xff));
					IIg.r(output, body.w(), lengthSize);
				}
				// write data field
				output.o(body.e(), body.w());
				++index;
			}
		}

		#endregion
	}

	/// <summary>
	/// This class represents the OpenPGP public key encrypted session key packet.
	/// </summary>
	internal sealed class IbJ : zq
	{
		#region Contained Data Objects

		// version
		private int version;

		// key identifier of the public key
		private ut keyId = new ut();

		// Public-key algorithm
		private int publicKeyAlgorithm;

		// first encrypted field (RSA and ElGamal)
		private ut field1 = new ut();

		// second encrypted field (ElGamal)
		private ut field2 = new ut();

		// Symmetric algorithm
		private byte symmetricAlgorithm;

		// the session key
		private ut sessionKey = new ut();

		#endregion

		#region Constructors
		public IbJ() : base()
		{
			r(1);
			// Defaults are version 3, algorithm 1 and symmetric algorithm 3; decoding rejects any
			// version but 3.
			version = 3;
			publicKeyAlgorithm = 1;
			symmetricAlgorithm = 3;
		}
		#endregion

		#region Class Functions

		// get version
		public int i()
		{
			e();
			return version;
		}

		// get key id
		public byte[] K()
		{
			e();
			return keyId.e();
		}
		/// <summary>
		/// The packet is marked changed only when the key id differs, so re-setting an equal value
		/// keeps any cached encoding.
		/// </summary>
		public void m(byte[] data, int length)
		{
			if (!keyId.C(data, length))
			{
				keyId.g(data, length);
				b();
			}
		}

		// get public key algorithm
		public int w()
		{
			e();
			return publicKeyAlgorithm;
		}

		public void v(int algorithm)
		{
			if (!(publicKeyAlgorithm == algorithm))
			{
				publicKeyAlgorithm = algorithm;
				b();
			}
		}
		public byte[] A()
		{
			e();
			return field1.e();
		}
		public int m()
		{
			e();
			return field1.w();
		}

		// for RSA
		public void F(byte[] data, int length)
        {
			field1.g(data, length);
			b();
		}
		public byte[] l()
		{
			e();
			return field2.e();
		}
		public int U()
		{
			e();
			return field2.w();
		}

		// for DSA and DH
		public void w(byte[] data, int length)
		{
			field2.g(data, length);
			b();
		}

		// get symmetric key algorithm
		public byte x()
		{
			return symmetricAlgorithm;
		}

		public void C(byte algorithm)
		{
			if (!(symmetricAlgorithm == algorithm))
			{
				symmetricAlgorithm = algorithm;
				b();
			}
		}
		public byte[] o()
		{
			return  sessionKey.e();
		}
		public int v()
		{
			return  sessionKey.w();
		}
		public void P(byte[] data, int length)
		{
			if (! sessionKey.C(data, length))
			{
				sessionKey.g(data, length);
				b();
			}
		}

		// decrypt session key: m = c^d mod p
		public void w(object key)
		{
			// Decryption yields one algorithm byte, then the session key, then a 2-byte checksum;
			// anything shorter than 3 bytes cannot hold that layout.
			ut decrypted = new ut();

            if (w() == 16)
            {
				// no FIPS
				if (IIg.m()) {
                    throw new PA(109, "ElGamal is not a FIPS compliant algorithm.");
				}

                if (!(key is fI)) {
                    throw new PA(508,"Mismatch key and algorithm, should not happen!");
                }

                // ElGamal
                Az elGamal = (Az)Im.D("ElGamal");
                elGamal.J((fI)key);
                decrypted.d(elGamal.N(new byte[][] {A(), l()}));
            }
            else if(w() == 1 || w() == 2 || w() == 3) {
                // RSA algorithm ids 1, 2 and 3 all expect RSAParameters; any other key object is
                // rejected before import.
                if (!(key is RSAParameters))
                {
                    throw new PA(508, "Mismatch key and algorithm, should not happen!");
                }

                // RSA
                RSA rsa = (RSA)Im.D("RSA");
                rsa.ImportParameters((RSAParameters)key);
                // Encrypt and Decrypt are called with false, selecting PKCS#1 v1.5 padding.
                if (rsa is System.Security.Cryptography.RSACryptoServiceProvider)
                {
                    decrypted.d(((System.Security.Cryptography.RSACryptoServiceProvider)rsa).Decrypt(A(), false));
                }
                else
                {
                    decrypted.d(rsa.DecryptValue(A()));
                }
            } else {
				throw new PA(508,"Unsupported asymmetric algorithm, should not happen!");
			}

			if (decrypted.w() < 3) {
				throw new PA(508,"Invalid session key data, should not happen!");
			}

			// The first byte is the symmetric cipher algorithm used.
			symmetricAlgorithm = decrypted.e()[0];
			ut checksum, keyData, computed;
			checksum = new ut();
			keyData = new ut();
			computed = new ut();

			// The next two octets are a checksum of the session key values.
			checksum.g(decrypted.qg(decrypted.w() - 2), 2);

			// The other octets, up to the checksum, are the session key.
			keyData.g(decrypted.qg(1), decrypted.w() - 3);
			IIg.n(keyData.e(), keyData.w(), computed);
			// A checksum mismatch means wrong key or corrupted data, so the session key is left
			// unchanged.
			if (!computed.C(checksum.e(), checksum.w())) {
				throw new PA(130,"Invalid public key session key.");
			}

			sessionKey.qO(keyData);
		}

		// encrypt session key: c = m^e mod p
		public void b(object key)
		{
			// Plaintext is built in the same layout decryption expects: algorithm byte, session
			// key, then the checksum appended by the helper.
			var message = new ut();
			message.i(x());
			message.o(sessionKey.e(), sessionKey.w());
			IIg.n(sessionKey.e(), sessionKey.w(), message);
			if (w() == 16)
			{
				// no FIPS
				if (IIg.m())
				{
					throw new PA(109, "ElGamal is not a FIPS compliant algorithm.");
				}

                if (!(key is fI)) {
                    throw new PA(508,"Mismatch key and algorithm, should not happen!");
                }

                // ElGamal
                Az elGamal = (Az)Im.D("ElGamal");
                elGamal.J((fI)key);
                byte[][] encrypted;
                encrypted = elGamal.B(message.e());
                F(encrypted[0], encrypted[0].Length);
                w(encrypted[1], encrypted[1].Length);
            }
            else if (w() == 1 || w() == 2 || w() == 3)
            {
				if (!(key is RSAParameters)) {
					throw new PA(508,"Mismatch key and algorithm, should not happen!");
				}

                // RSA
                RSA rsa = (RSA)Im.D("RSA");
                rsa.ImportParameters((RSAParameters)key);
                ut result;
                result = new ut();
                if (rsa is System.Security.Cryptography.RSACryptoServiceProvider)
                {
                    result.d(((System.Security.Cryptography.RSACryptoServiceProvider)rsa).Encrypt(message.e(), false));
                }
                else
                {
                    result.d(rsa.EncryptValue(message.e()));
                }
				F(result.e(), result.w());
				// RSA uses a single encrypted value, so the second field is cleared to keep a
				// stale ElGamal value from being encoded.
				w(uO.r, 0);
			} else {
				throw new PA(508,"Unsupported asymmetric algorithm, should not happen!");
			}
		}

		// encode all data
		protected internal override void kY(ut output)
		{
			zq.cN(output, version, 1);
			zq.cf(output, keyId.e(), keyId.w());
			zq.cN(output, publicKeyAlgorithm, 1);
			// An empty first field means the session key was never encrypted, so encoding is
			// refused.
			if (!(field1.w() > 0)) {
				throw new PA(113,IIg.tf(113));
			}
            if (publicKeyAlgorithm == 1 || publicKeyAlgorithm == 2 || publicKeyAlgorithm == 3)
            {
				zq.cB(output, field1.e(), field1.w());
			} else if (publicKeyAlgorithm == 16) {
				zq.cB(output, field1.e(), field1.w());
				zq.cB(output, field2.e(), field2.w());
			} else {
				ut message = new ut();
				message.H("Unsupport public-key algorithms: ");
				message.T(IIg.tY(publicKeyAlgorithm));
				throw new PA(109, message.x());
			}
		}

		// decode all data
		protected internal override void kY()
		{
			version = x(1);
			if (version != 3)
				throw new PA(108,
					"Unsupport version of Public-Key Encrypted Session Key Packet.");

			// Fields are cleared before reading so values from an earlier decode do not remain.
			// Unknown algorithms leave both fields empty instead of failing.
			keyId.C();
			T(keyId);
			publicKeyAlgorithm = x(1);
			field1.C();
			field2.C();
            if (publicKeyAlgorithm == 1 || publicKeyAlgorithm == 2 || publicKeyAlgorithm == 3)
            {
				q(field1);
			} else if (publicKeyAlgorithm == 16) {
				q(field1);
				q(field2);
			}
		}
		public override string ToString()
		{
			base.ToString();
			W.T("\r\n\tVersion: ");
			W.x(i());
			W.T("\r\n\tKeyId: ");
			IIg.tk(K(), 8, W);
			W.T("\r\n\tPublic-key algorithm: ");
			W.T(IIg.tY(w()));
			W.T("\r\n\tSymmetric algorithm: ");
			W.T(IIg.tL(x()));
            if (w() == 1 || w() == 2 || w() == 3)
            {
				W.T("\r\n\tField1: ");
				IIg.tk(A(), m(), W);
			} else if (w() == 16) {
				W.T("\r\n\tField1: ");
				IIg.tk(A(), m(), W);
				W.T("\r\n\tField2: ");
				IIg.tk(l(), U(), W);
			} else {
				W.T("\r\nUnsupported public-key algorithm!!!");
			}
			return W.x();
		}
		#endregion
	}

	/// <summary>
	/// This class represents the OpenPGP public key packet.
	/// </summary>
	internal class IbC : zq
	{
		#region Contained data structures

		// version
		private int version;

		// created time
		private long createdTime;

		// valid period
		private int validDays;

		// Public-key algorithm
		protected internal byte v;

		// cached fingerprint
		private ut fingerprint = new ut();

		// Multiprecision integer n (RSA)
		protected internal ut I = new ut();

		// Multiprecision integer e (RSA)
		protected internal ut cho = new ut();

		// Multiprecision integer p (DSA, ElGamal)
		protected internal ut f = new ut();

		// Multiprecision integer q (DSA)
		protected internal ut chp = new ut();

		// Multiprecision integer g (DSA, ElGamal)
		protected internal ut chq = new ut();

		// Multiprecision integer y (DSA, ElGamal)
		protected internal ut E = new ut();

		#endregion

		#region Create
		public IbC() : base()
		{
			r(6);
			version = 4;
			// New keys default to version 4, the current time, RSA, and no expiry.
			createdTime = IIg.w();
			v = 1;
			validDays = 0;
		}

		#endregion

		#region Class functions

		// get version
		public int b()
		{
			// get flag
			e();

			return version;
		}

		// get created time
		public long U()
		{
			// get flag
			e();

			return createdTime;
		}

		// get valid days
		public int F()
		{
			// get flag
			e();

			return validDays;
		}

		// get public key algorithm
		public byte K()
		{
			// get flag
			e();
			return this.v;
		}

		// set public key algorithm
		public void T(byte algorithm)
		{
			if (this.v != algorithm)
			{
				this.v = algorithm;

				// change member flag
				base.b();
			}
		}

		// get Multiprecision integer n
		public byte[] A()
		{
			// get flag
			e();
			return this.I.e();
		}

		// get Multiprecision integer n length
		public int j()
		{
			// get flag
			e();
			return this.I.w();
		}

		// set Multiprecision integer n
		public void G(byte[] data, int length)
		{
			this.I.g(data, length);

			// change member flag
			base.b();
		}

		// get m Multiprecision integer e
		public byte[] m()
		{
			// get flag
			e();
			return cho.e();
		}

		// get m Multiprecision integer e length
		public int i()
		{
			// get flag
			e();
			return cho.w();
		}

		// set Multiprecision integer e
		public void y(byte[] data, int length)
		{
			cho.g(data, length);

			// change member flag
			base.b();
		}

		// get Multiprecision integer p
		public byte[] H()
		{
			// get flag
			e();
			return this.f.e();
		}

		// get Multiprecision integer p length
		public int P()
		{
			// get flag
			e();
			return this.f.w();
		}

		// set Multiprecision integer p
		public void l(byte[] data, int length)
		{
			this.f.g(data, length);

			// change member flag
			base.b();
		}

		// get Multiprecision integer q
		public byte[] l()
		{
			// get flag
			e();
			return chp.e();
		}

		// get Multiprecision integer q length
		public int r()
		{
			// get flag
			e();
			return chp.w();
		}

		// set Multiprecision integer q
		public void A(byte[] data, int length)
		{
			chp.g(data, length);

			// change member flag
			base.b();
		}

		// get Multiprecision integer g
		public byte[] G()
		{
			// get flag
			e();
			return chq.e();
		}

		// get Multiprecision integer g length
		public int T()
		{
			// get flag
			e();
			return chq.w();
		}

		// set Multiprecision integer g
		public void x(byte[] data, int length)
		{
			chq.g(data, length);

			// change member flag
			base.b();
		}

		// get Multiprecision integer y
		public byte[] o()
		{
			// get flag
			e();
			return E.e();
		}

		// get Multiprecision integer y length
		public int x()
		{
			// get flag
			e();
			return E.w();
		}

		// set Multiprecision integer y
		public void T(byte[] data, int length)
		{
			E.g(data, length);

			// change member flag
			base.b();
		}

		/// <summary>
		/// Length of the encoded body; used as the 2-byte length in the version 4 fingerprint
		/// prefix.
		/// </summary>
		public virtual int ku()
		{
			return base.w();
		}
		public object w()
		{
			// Returns a key object matching the algorithm: RSAParameters, DSAParameters, or fI for
			// ElGamal.
			CheckVersion(b());
            switch (this.K())
            {
                // RSA
                case 1:
                case 2:
                case 3:
                    return new RSAParameters() { Modulus = A(), Exponent = m() };

                // DSA
                case 17:
                    return new System.Security.Cryptography.DSAParameters() { Y = o(), P = H(), G = G(), Q = l() };
                // ElGamal
                case 16:
                    var elGamal = new fI();
                    elGamal.w = H();
                    elGamal.E = G();
                    elGamal.a = o();
                    return elGamal;
                default:
                    ut message = new ut();
                    message.H("Unsupport public-key algorithms: ");
                    message.T(IIg.tY(K()));
                    throw new PA(109, message.x());
            }
        }

		// set public key
		public virtual void kN(object key)
		{
            if (key is RSAParameters)
            {
                var rsa = (RSAParameters)key;
                // Leading zero bytes are stripped from the modulus so the stored integer has no
                // padding; this also affects the version 3 key id, taken from the modulus tail.
                while (rsa.Modulus[0] == 0)
                {
					var trimmed = new byte[rsa.Modulus.Length - 1];
					wx.X(rsa.Modulus, 1, trimmed, 0, trimmed.Length);
					rsa.Modulus = trimmed;
				}
				G(rsa.Modulus, rsa.Modulus.Length);
				y(rsa.Exponent, rsa.Exponent.Length);
				T((byte)1);
			} else if (key is DSAParameters) {
				var dsa = (DSAParameters)key;
				T(dsa.Y, dsa.Y.Length);
				l(dsa.P, dsa.P.Length);
				x(dsa.G, dsa.G.Length);
				A(dsa.Q, dsa.Q.Length);
				T((byte)17);
			} else if (key is fI) {
				var elGamal = (fI)key;
				l(elGamal.w, elGamal.w.Length);
				x(elGamal.E, elGamal.E.Length);
				T(elGamal.a, elGamal.a.Length);
				T((byte)16);
			} else {
				var message = new ut();
				message.H("Unsupport public-key algorithms: ");
				message.T(IIg.tY(this.K()));
				throw new PA(109, message.x());
			}
		}

		// get key id
		public void q(ut output)
		{
			CheckVersion(b());

			ut data = new ut();
			// Version 4 key id is the last 8 bytes of the 20-byte fingerprint; versions 2 and 3
			// use the low 8 bytes of the modulus n.
			if (b() == 4)
			{
				x(data);
				data.qF(data.w() - 8);
				output.o(data.e(), 8);
			}
			else
			{
				e();
				output.o(I.qg(I.w() - 8), 8);
			}
		}

		// get fingerprint
        public void x(ut output)
        {
			CheckVersion(b());
            // The fingerprint is cached and recomputed only when empty or when the change flag
            // reports modification.
            if (!(fingerprint.w() > 0) || q()) {
				ut data = new ut();

				// only version 4 public key will calculate 20-byte fingerprint 
				// by SHA-1 method
				if (b() == 4)
				{
					data.i(0x99);
					zq.cN(data, ku(), 2);
				}
				HashAlgorithm hash = IIg.d(b() == 4 ? 2 : 1);
				try
				{
					if (b() == 4)
					{
						data.o(base.A(), ku());
					}
					// Version 3 public key and public sub key.
					else if (b() == 2 || b() == 3)
					{
						// write n
						data.o(A(), j());

						// write e
						data.o(m(), i());
					}
					IIg.w(hash, data.e(), data.w());
					IIg.A(hash, fingerprint);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new PA(ex);
				}
			}
			output.g(fingerprint.e(), fingerprint.w());
		}

		// determine the public key version
		private void CheckVersion(int keyVersion)
		{
			if(!(keyVersion == 2 || keyVersion == 3 || keyVersion == 4))
			{
				ut message = new ut();
				message.H("Do not support version ");
				message.x(keyVersion);
				message.T(" public key or public-subkey packet");
				throw new PA(108, message.x());
			}
		}

		// encode all data
		protected internal override void kY(ut output)
		{
			CheckVersion(version);
			zq.cN(output, version, 1);
			zq.C(output, createdTime);
			// Versions 2 and 3 write the two-byte validity days, matching what decoding reads.
			if (version == 2 || version == 3)
			{
				zq.cN(output, validDays, 2);
			}
			zq.cN(output, this.v, 1);

            // Integer order must match decoding: RSA n, e; DSA p, q, g, y; ElGamal p, g, y.
            switch (this.v)
            {
                // RSA
                case 1:
                case 2:
                case 3:
                    zq.cB(output, this.I.e(), this.I.w());
                    zq.cB(output, cho.e(), cho.w());
                    break;

                // DSA
                case 17:
                    zq.cB(output, this.f.e(), this.f.w());
                    zq.cB(output, chp.e(), chp.w());
                    zq.cB(output, chq.e(), chq.w());
                    zq.cB(output, E.e(), E.w());
                    break;
                // ElGamal
                case 16:
                    zq.cB(output, this.f.e(), this.f.w());
                    zq.cB(output, chq.e(), chq.w());
                    zq.cB(output, E.e(), E.w());
                    break;
                default:
                    ut message = new ut();
                    message.T("Unsupport public-key algorithms: ");
                    message.T(IIg.tY(this.v));
                    throw new PA(109, message.x());
            }
        }

		// decode all data
		protected internal override void kY()
		{
			version = x(1);
			CheckVersion(version);
			createdTime = this.tw();
            if (version == 2 || version == 3) {
				validDays = x(2);
			}
			this.v = (byte) x(1);

            // Unknown algorithms leave all integers unread, so the remaining body is not
            // interpreted.
            switch (this.v)
            {
                // RSA
                case 1:
                case 2:
                case 3:
                    this.I.C();
                    cho.C();
                    base.q(this.I);
                    base.q(cho);
                    break;
                // DSA
                case 17:
                    this.f.C();
                    chp.C();
                    chq.C();
                    E.C();
                    base.q(this.f);
                    base.q(chp);
                    base.q(chq);
                    base.q(E);
                    break;
                // ElGamal
                case 16:
                    this.f.C();
                    chq.C();
                    E.C();
                    base.q(this.f);
                    base.q(chq);
                    base.q(E);
                    break;
            }
        }
		public override string ToString()
		{
			base.ToString();
			W.T("\r\n\tKeyId: ");
			ut buffer = new ut();
			q(buffer);
			IIg.tk(buffer.e(), buffer.w(), W);
			W.T("\r\n\tFingerPrint: ");
			buffer.C();
			x(buffer);
			IIg.tk(buffer.e(), buffer.w(), W);
			W.T("\r\n\tVersion: ");
			W.x(b());
			W.T("\r\n\tCreated Time: ");
			IIg.tt(U(), "dd-MMM-yyyy HH:mm:ss", W);
			if (b() == 2 || b() == 3)
			{
				W.T("\r\n\tExpire Days: ");
				W.x(this.F());
			}
			W.T("\r\n\tAlgorithm: ");
			W.T(IIg.tY(this.K()));
			switch (this.K())
			{
				// RSA
				case 1:
				case 2:
				case 3:
				{
					W.T("\r\n\tn: ");
					IIg.tk(A(), j(), W);
					W.T("\r\n\te: ");
					IIg.tk(m(), i(), W);
				}
					break;

				// DSA
				case 17:
				{
					W.T("\r\n\tp: ");
					IIg.tk(H(), P(), W);
					W.T("\r\n\tq: ");
					IIg.tk(l(), r(), W);
					W.T("\r\n\tg: ");
					IIg.tk(G(), T(), W);
					W.T("\r\n\ty: ");
					IIg.tk(o(), x(), W);
				}
					break;

				// ElGamal
				case 16:
				{
					W.T("\r\n\tp: ");
					IIg.tk(H(), P(), W);
					W.T("\r\n\tg: ");
					IIg.tk(G(), T(), W);
					W.T("\r\n\ty: ");
					IIg.tk(o(), x(), W);
				}
					break;

				default:
					W.T("\r\n\tUnsupported public-key algorithm!!!");
					break;
			}
			return W.x();
		}
		#endregion
	}

	/// <summary>
	/// This class represents the OpenPGP public subkey packet.
	/// </summary>
	internal sealed class Ibn : IbC
	{
		#region Constructors
		/// <summary>
		/// A subkey shares the public key layout and differs only in tag 14.
		/// </summary>
		public Ibn() : base()
		{
			r(14);
		}
		#endregion
	}
}

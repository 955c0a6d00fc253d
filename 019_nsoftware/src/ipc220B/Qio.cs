/*
 * Runs operations on bytes with an asymmetric algorithm object obtained under the name "elgamal".
 * Input comes from a supplied stream, a file or inputData, and output goes to a supplied stream, a
 * file or outputData. H reads all input, optionally decodes it and splits it into two equal halves
 * for elGamal.wo using key. d loads recipientKey, passes the input to elGamal.wv, and writes each
 * of the two returned parts sized to the key length in bytes. Both wrap their work in OpenStreams
 * and CloseStreams, and c generates a new key into key.
 */
namespace ipc220B
{
	using System.IO;
	using System.Security.Cryptography;

	using nsoftware.System.IO;
	using nsoftware.System.Collections;

	internal sealed class Qio : jAQ
	{

		private ipc220B.jmH elGamal;
		private bool overwrite;
		private bool useEncoding;
		private int keySize;
		private bool closeInputStreamAfterProcessing;
		private bool closeOutputStreamAfterProcessing;
		private ipc220B.QiR key = new ipc220B.QiR();
		private ipc220B.QiR recipientKey = new ipc220B.QiR();
		private jEW inputData = new jEW();
		private jEW outputData = new jEW();
		private jEW inputFile = new jEW();
		private jEW outputFile = new jEW();
		private QEE inputStream = null;
		private QEE outputStream = null;
		private ipc220B.QvN owner = null;
		private bool closeInputStream = false;
		private bool closeOutputStream = false;
		

		public Qio(object parent, object config) : base(config)
		{
			if (parent is ipc220B.QvN)
			{
				owner = (ipc220B.QvN)parent;
			}
			elGamal = (ipc220B.jmH)(object)ipc220B.Qvj.T("elgamal");
			closeInputStreamAfterProcessing = true;
			closeOutputStreamAfterProcessing = true;
			// B calls elGamal.G, so it must run after elGamal is assigned. keySize and the
			// close-after-processing flags are set outside B, so later resets keep them.
			this.B();
			this.keySize = 1024;
		}

		public byte[] W()
		{
			return inputData.H();
		}

		public void T(byte[] value)
		{
			inputData.p(value);
		}

		public byte[] x()
		{
			return outputData.H();
		}

		public string L()
		{
			return inputFile.Q();
		}

		public void e(string value)
		{
			inputFile.W(value);
		}

		public string N()
		{
			return outputFile.Q();
		}

		public void s(string value)
		{
			outputFile.W(value);
		}

		public bool e()
		{
			return overwrite;
		}

		public void a(bool value)
		{
			overwrite = value;
		}

		public bool U()
		{
			return useEncoding;
		}

		public void O(bool value)
		{
			useEncoding = value;
		}

		public ipc220B.QiR K()
		{
			return key;
		}

		public void K(ipc220B.QiR value)
		{
			key = value;
		}

		public ipc220B.QiR V()
		{
			return recipientKey;
		}

		public void x(ipc220B.QiR value)
		{
			recipientKey = value;
		}

		/// <summary>
		/// Known settings return their value as text when setting.H() is true and store a new value
		/// otherwise. Writes to ExchangeAlgorithm and SignatureAlgorithm are ignored and return an
		/// empty string.
		/// </summary>
		protected internal override string wX(jAT setting)
		{
			if (setting.B("CloseInputStreamAfterProcessing"))
			{
				if (setting.H())
				{
					return closeInputStreamAfterProcessing.ToString() ?? "";
				}
				closeInputStreamAfterProcessing = setting.Y();
			}
			else if (setting.B("KeySize"))
			{
				if (setting.H())
				{
					return this.keySize.ToString() ?? "";
				}
				this.keySize = setting.e();
			}
			else if (setting.B("CloseOutputStreamAfterProcessing"))
			{
				if (setting.H())
				{
					return closeOutputStreamAfterProcessing.ToString() ?? "";
				}
				closeOutputStreamAfterProcessing = setting.Y();
			}
			else if (setting.B("ExchangeAlgorithm"))
			{
				if (setting.H())
				{
					return "";
				}
			}
			else if (setting.B("SignatureAlgorithm"))
			{
				if (setting.H())
				{
					return "http://www.w3.org/2000/09/xmldsig#elgamal";
				}
			}
			else
			{
				return base.wX(setting);
			}
			return "";
		}

		public void c()
		{
			try
			{
				// The configured size is applied before G so that the generated key uses it.
				SetKeySize(this.keySize);
				elGamal.G();
				jmv keyData = elGamal.d(true, false);
				this.key.x(keyData);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new jAv(ex);
			}
		}

		public void H()
		{
			jEW input = new jEW();
			jEW buffer = new jEW();
			int half = 0;
			this.OpenStreams();
			try
			{
				this.ReadAll(input);
				// The decoded bytes replace input, and buffer is then cleared so it can hold the
				// result.
				if (useEncoding)
				{
					Qvj.M(input.Q(), buffer);
					input.c(buffer.H(), buffer.N());
					buffer.a();
				}
				// The input must split evenly: 256 bytes gives two 128-byte parts at offsets 0 and
				// 128, while 255 bytes fails with code 112.
				if (input.N() % 2 == 1)
				{
					throw new jAv(112, "Invalid input message length.");
				}

				half = input.N() / 2;
				byte[][] parts = new byte[2][];
				parts[0] = new byte[half];
				parts[1] = new byte[half];
				Qko.W(input.H(), 0, parts[0], 0, half);
				Qko.W(input.H(), half, parts[1], 0, half);
				this.LoadKey();
				buffer.s(elGamal.wo(parts));
				outputStream.oC(buffer.H());
			}
			catch (System.IO.IOException ex)
			{
				throw new jAv(104, "An I/O exception has occurred: " + jAv.d(ex));
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new jAv(ex);
			}
			finally
			{
				// This runs on success and on failure, and CloseStreams also captures in-memory
				// output into outputData.
				CloseStreams();
			}
		}

		public void d()
		{
			byte[][] parts;
			jEW buffer = new jEW();
			int blockLength = 0;
			int padding = 0;

			this.OpenStreams();
			try
			{
				this.LoadRecipientKey();
				this.ReadAll(buffer);
				parts = elGamal.wv(buffer.H());
				// Because LoadRecipientKey ran first, this reflects the loaded key. With 1024
				// bits, each part is brought to 128 bytes.
				blockLength = GetKeySize() / 8;
				for (int i = 0; i < 2; i++)
				{
					buffer.a();
					// A 126-byte part gives padding 2, which goes to buffer.p with a zero
					// character before the part is appended. A 130-byte part is appended whole,
					// and QF then receives the excess of 4.
					padding = blockLength - parts[i].Length;
					if (padding > 0)
					{
						buffer.p(padding, '\u0000');
					}
					buffer.O(parts[i], parts[i].Length);
					if (padding < 0)
					{
						buffer.QF(-padding);
					}
					// Each part is encoded on its own, so two separate blocks reach the output one
					// after the other.
					if (useEncoding)
					{
						jEW raw = new jEW();
						raw.c(buffer.H(), buffer.N());
						buffer.a();
						ipc220B.Qvj.p(raw.H(), raw.N(), buffer);
					}
					outputStream.oC(buffer.H());
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new jAv(104, "An I/O exception has occurred: " + jAv.d(ex));
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new jAv(ex);
			}
			finally
			{
				CloseStreams();
			}
		}

		public void G()
		{
			this.B();
		}

		public void Q(QEE value)
		{
			inputStream = value;
		}

		/// <summary>
		/// Leaves inputStream, outputStream, keySize and both close-after-processing settings as
		/// they are.
		/// </summary>
		protected internal void B()
		{
			elGamal.G();
			key.Dk();
			recipientKey.Dk();
			inputData.a();
			outputData.a();
			inputFile.a();
			outputFile.a();
			overwrite = false;
			useEncoding = false;
		}

		/// <summary>
		/// Fails with code 102 when key is empty. Otherwise the key is exported into a new jmv and
		/// imported into elGamal, and keySize is synced to the loaded key's size.
		/// </summary>
		private void LoadKey()
		{
			if (key.Dz())
			{
				throw new jAv(102, "No Key specified.");
			}
			ipc220B.jmv keyData = new ipc220B.jmv();
			key.Q(keyData);
			try
			{
				elGamal.wn(keyData);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new jAv(ex);
			}
			this.keySize = GetKeySize();
		}

		private void LoadRecipientKey()
		{
			if (recipientKey.Dz())
			{
				throw new jAv(102, "No RecipientKey specified.");
			}
			jmv keyData = new jmv();
			recipientKey.Q(keyData);
			try
			{
				elGamal.wn(keyData);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new jAv(ex);
			}
			this.keySize = GetKeySize();
		}

		private void OpenStreams()
		{
			// The overwrite check applies only when no output stream was supplied and an output
			// file name is set.
			if (outputStream == null && outputFile.N() > 0 && !overwrite && ipc220B.Qvj.W(outputFile.Q()))
			{
				throw new jAv(111, "OutputFile already exists and Overwrite is False.");
			}
			// A stream created here is always closed afterwards. A caller-supplied stream is
			// closed only if its AfterProcessing setting says so.
			this.closeInputStream = closeOutputStream = false;
			if (inputStream == null)
			{
				this.closeInputStream = true;
				if (inputFile.N() > 0)
				{
					try
					{
						inputStream = new QES(inputFile.Q());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new jAv(305, "An I/O exception has occurred: " + jAv.d(ex));
					}
				}
				else
				{
					inputStream = new ipc220B.QEG(inputData.H());
				}
			}
			else
			{
				this.closeInputStream = closeInputStreamAfterProcessing;
			}
			if (outputStream == null)
			{
				closeOutputStream = true;
				if (outputFile.N() > 0)
				{
					try
					{
						outputStream = new ipc220B.QEX(outputFile.Q());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						// The input stream may already be open, so it is released before the error
						// is thrown.
						CloseStreams();
						throw new jAv(306, "An I/O exception has occurred: " + jAv.d(ex));
					}
				}
				else
				{
					// This in-memory stream's bytes are copied into outputData when CloseStreams
					// runs.
					outputStream = new ipc220B.QEA();
				}
			}
			else
			{
				closeOutputStream = closeOutputStreamAfterProcessing;
			}
		}

		private void CloseStreams()
		{
			try
			{
				// A closed stream is set to null so that the next OpenStreams builds a new one. A
				// supplied stream that was left open is reused.
				if (this.closeInputStream && inputStream != null)
				{
					inputStream.vP();
					inputStream = null;
				}
				if (closeOutputStream && outputStream != null)
				{
					if (outputStream is ipc220B.QEA)
					{
						// The bytes are taken before vP is called on the stream.
						outputData.p(((ipc220B.QEA)outputStream).T());
					}
					outputStream.vP();
					outputStream = null;
				}
			}
			catch (System.IO.IOException)
			{
				throw new jAv(304, "Error writing data.");
			}
		}

		private void ReadAll(jEW target)
		{
			// Reads in 256 KiB chunks until ow returns zero or less, appending only the bytes
			// actually read.
			byte[] chunk = new byte[262144];
			int read = 0;
			do
			{
				read = inputStream.ow(chunk);
				if (read > 0)
				{
					target.O(chunk, read);
				}
			} while (read > 0);
		}

		private int GetKeySize()
		{
			try
			{
				return ipc220B.jvY.a(elGamal);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new jAv(ex);
			}
		}

		private void SetKeySize(int size)
		{
			try
			{
				// jvY.V takes its argument by ref as AsymmetricAlgorithm, so the field is passed
				// through a local of that type.
				System.Security.Cryptography.AsymmetricAlgorithm algorithm = elGamal;
				ipc220B.jvY.V(ref algorithm, size);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new jAv(ex);
			}
		}

		public override void FireError(int b, string g)
		{
			// Errors are forwarded only when the constructor received a QvN parent; otherwise they
			// are dropped.
			if (owner != null)
			{
				owner.FireError(b, g);
			}
		}
	}
}

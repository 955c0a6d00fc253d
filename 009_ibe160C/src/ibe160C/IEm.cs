/*
 * Holds one MIME attachment: its header values, transfer encoding and up to three content buffers
 * (plain content, encrypted content and transfer-encoded content), all created in tempDirectory.
 * Content comes from a file path, a source stream or bytes given directly. It is then encrypted by
 * K, decrypted by x and digested by q, and serialized either all at once by XS or byte by byte by
 * i. The header block is built once and cached in headerBytes. EncodeContent reads
 * encryptedContent in place of content when K has filled it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ibe160C
{
	internal sealed class IEm : uK
	{
		private TextValue description = new TextValue();

		private TextValue disposition = new TextValue();

		private TextValue contentId = new TextValue();

		private TextValue location = new TextValue();

		private TextValue contentType = new TextValue();

		private TextValue name = new TextValue();

		private TextValue fileName = new TextValue();

		private TextValue partInfo = new TextValue();

		/// <summary>
		/// Only the value 2 is special: BuildHeaders writes it as "base64" and the codec runs in
		/// that case, while every other value, including the default -1, is written as "binary" and
		/// copied raw.
		/// </summary>
		private int transferEncoding = -1;

		private TextValue digestAlgorithm = new TextValue();

		private TextValue signatureTransform = new TextValue();

		private TextValue encryptionType = new TextValue();

		private bool selected = false;

		private TextValue tempDirectory = new TextValue();

		private IEr content = null;

		private IEr encryptedContent = null;

		private IEr encodedContent = null;

		/// <summary>
		/// When set, n and the load paths read from this stream before falling back to content. UU
		/// closes it only when closeSource is true.
		/// </summary>
		private EngineStream sourceStream = null;

		private bool closeSource = true;

		private bool referenced = false;

		private bool enabled = true;

		private bool option = false;

		private TextValue fileSource = new TextValue();

		private TextValue headerBytes = new TextValue();

		/// <summary>
		/// Cursor for i; positions below the header length index headerBytes, and later positions
		/// read from readStream.
		/// </summary>
		private long readPosition = 0L;

		private EngineStream readStream = null;

		private bool initialized = false;

		private bool quoteParameters = true;

		public IEm()
		{
			// Transform 0 picks the content-only signature transform; the encryption type defaults
			// to content-only and the digest to sha256.
			Xu(0);
			encryptionType.H("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");
			this.digestAlgorithm.H("sha256");
		}

		public IEm(string path)
		    : this()
		{
			fileSource.H(path);
		}

		public void T(string directory)
		{
			// Guarded so that a second call cannot replace content or tempDirectory.
			if (initialized)
			{
				return;
			}
			initialized = true;
			tempDirectory.H(directory);
			if (fileSource.w() > 0)
			{
				content = new IEr(fileSource.ToString());
				content.K(tempDirectory.x());
			}
			else
			{
				content = new IEr(tempDirectory.x(), "");
			}
		}

		public void b(bool value)
		{
			quoteParameters = value;
		}

		public void C(TextValue value)
		{
			value.qO(description);
		}

		public void m(TextValue value)
		{
			value.qO(disposition);
		}

		public void P(TextValue value)
		{
			value.qO(this.location);
		}

		public void S(TextValue value)
		{
			value.qO(contentId);
		}

		public void F(string value)
		{
			contentId.H(value);
		}

		public void H(TextValue value)
		{
			value.qO(contentType);
		}

		public void r(string value)
		{
			contentType.H(value);
			// Resets the cached header block so that BuildHeaders rebuilds it with the new content
			// type on its next call.
			headerBytes.C();
		}

		public void n(ByteBuffer document)
		{
			if (sourceStream != null)
			{
				IEt.C(sourceStream, document);
			}
			else
			{
				try
				{
					T().x(document);
				}
				catch (IOException e)
				{
					throw new EdiEngineException(e);
				}
			}
		}

		public void T(byte[] buffer, int offset, int count)
		{
			// Passes false so that the write never triggers EncodeContent; the bytes go straight
			// into the encoded buffer, as when reading an already encoded part.
			GetEncodedContent(false).T().Q(buffer, offset, count);
		}

		public bool v(string id)
		{
			if (Pb.Dp(id))
			{
				return true;
			}
			// Both ids are given the same bracketed form before comparison: ownId "x" and id "<x>"
			// both become "<x>".
			string ownId = contentId.x();
			if (!ownId.StartsWith("<"))
			{
				ownId = "<" + ownId + ">";
			}
			if (!id.StartsWith("<"))
			{
				id = "<" + id + ">";
			}
			return Pb.fq(ownId, id);
		}

		public void o(TextValue headers)
		{
			TextValue descriptionValue = new TextValue();
			C(descriptionValue);
			// The description is run through MimeHeaders.T before it is written.
			descriptionValue.H(MimeHeaders.T(descriptionValue.x()));
			if (descriptionValue.w() > 0)
			{
				headers.T("Content-Description: ");
				headers.q(descriptionValue.e());
				headers.q(uO.a);
			}
			TextValue dispositionValue = new TextValue();
			this.m(dispositionValue);
			if (dispositionValue.w() > 0)
			{
				headers.T("Content-Disposition: ");
				headers.q(dispositionValue.e());
				headers.q(uO.a);
			}
			TextValue idValue = new TextValue();
			this.S(idValue);
			if (idValue.w() > 0)
			{
				if (!idValue.l("<") && !idValue.n(">"))
				{
					TextValue wrapped = new TextValue();
					wrapped.T("<");
					wrapped.T(idValue.x());
					wrapped.T(">");
					idValue.qO(wrapped);
				}
				headers.T("Content-ID: ");
				headers.q(idValue.e());
				headers.q(uO.a);
			}
			TextValue locationValue = new TextValue();
			this.P(locationValue);
			if (locationValue.w() > 0)
			{
				locationValue.H(MimeHeaders.T(locationValue.x()));
				headers.T("Content-Location: ");
				headers.q(locationValue.e());
				headers.q(uO.a);
			}
			TextValue typeValue = new TextValue();
			H(typeValue);
			if (typeValue.w() > 0)
			{
				headers.T("Content-Type: ");
				headers.q(typeValue.e());
				headers.q(uO.a);
			}
		}

		public bool U()
		{
			return selected;
		}

		public void XT(bool value)
		{
			selected = value;
		}

		public void XX(string value)
		{
			this.digestAlgorithm.H(value);
		}

		public void Xb(string value)
		{
			signatureTransform.H(value);
		}

		public string m()
		{
			return signatureTransform.x();
		}

		public void Xu(int transform)
		{
			// Only 1 selects the complete-signature transform; 0 and any other value fall back to
			// the content-only transform.
			switch (transform)
			{
				case 0:
					signatureTransform.H("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
					break;
				case 1:
					signatureTransform.H("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
					break;
				default:
					signatureTransform.H("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
					break;
			}
		}

		public void XC(string value)
		{
			encryptionType.H(value);
		}

		public EngineStream U(bool loadSource, ByteBuffer document)
		{
			IEr buffer = T();
			// Source bytes are pulled into content only when loadSource is set, a source stream
			// exists and content.H() is true.
			if (loadSource && UW() != null && content.H())
			{
				LoadSourceIntoContent();
			}
			EngineStream stream = buffer.d();
			buffer.K();
			// For "text/xml" or "application/xml" content the stream is passed to IEt.C with
			// document, and the result is canonicalized with exclusive XML canonicalization.
			// content is then overwritten with those canonical bytes and reopened, so the stream
			// returned covers the canonical form.
			if (Xa(contentType.x()))
			{
				IEt.C(stream, document);
				string canonical = IEt.x(document.K(), "", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
				buffer.S(Pb.Dy(canonical));
				buffer.K();
				stream = buffer.d();
			}
			return stream;
		}

		public bool q(TextValue digest, bool loadSource, TextValue canonicalDigest)
		{
			// The header block is built only on the loading path, where the cached headers must
			// exist before serialization.
			if (loadSource)
			{
				BuildHeaders();
			}
			ByteBuffer document = new ByteBuffer();
			EngineStream stream = U(loadSource, document);
			HashAlgorithm hash = null;
			HashAlgorithm canonicalHash = null;
			try
			{
				hash = CryptoFactory.h(this.digestAlgorithm.x());
				// A second hash runs only when U left data in document, which it does only for XML
				// content types; canonicalDigest is filled only in that case.
				if (document.U() > 0)
				{
					canonicalHash = CryptoFactory.h(this.digestAlgorithm.x());
				}
				// Under the complete-signature transform the MIME header lines from o, followed by
				// um.Y, are hashed ahead of the body, so a header change alters the digest.
				if (signatureTransform.K("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform"))
				{
					TextValue headers = new TextValue();
					o(headers);
					byte[] headerData = headers.e();
					hash.TransformBlock(headerData, 0, headerData.Length, null, 0);
					hash.TransformBlock(um.Y, 0, um.Y.Length, null, 0);
					if (canonicalHash != null)
					{
						canonicalHash.TransformBlock(headerData, 0, headerData.Length, null, 0);
						canonicalHash.TransformBlock(um.Y, 0, um.Y.Length, null, 0);
					}
				}
			}
			catch (CryptographicException)
			{
				// A failure to create the hash or to feed it reports false rather than throwing;
				// any exception while hashing the body is treated the same way.
				return false;
			}
			try
			{
				hash.ComputeHash((Stream)stream);
				if (canonicalHash != null)
				{
					canonicalHash.ComputeHash(document.S());
				}
			}
			catch (Exception)
			{
				return false;
			}
			digest.d(CryptoFactory.y(hash));
			if (canonicalHash != null && canonicalDigest != null)
			{
				canonicalDigest.d(CryptoFactory.y(canonicalHash));
			}
			return true;
		}

		public void Xm(MimePart part)
		{
			contentType.H(part.x());
			contentId.H(part.m());
			disposition.H(part.v());
			for (int i = 0; i < part.M.j(); i++)
			{
				HeaderField header = (HeaderField)part.M.T(i);
				// Header names are matched with exact, case-sensitive Equals, and only location
				// and description are taken from the list; the other values come from MimePart's
				// own accessors.
				if (header.v().Equals("Content-Location"))
				{
					this.location.H(header.C());
				}
				else if (header.v().Equals("Content-Description"))
				{
					description.H(header.C());
				}
			}
			this.partInfo.H(part.P());
			transferEncoding = part.S();
			name.H(part.H());
			fileName.H(part.EN());
		}

		public void Xk(TextValue value)
		{
			value.qO(this.partInfo);
		}

		public void XQ(int value)
		{
			transferEncoding = value;
		}

		public IEr T()
		{
			if (content == null)
			{
				content = new IEr(tempDirectory.x(), "");
			}
			return content;
		}

		public void XP(IEr value)
		{
			// The old buffer gets F() only when it is a different instance, so reassigning the
			// same buffer does not pass the live content to F.
			if (content != null && !ReferenceEquals(content, value))
			{
				content.F();
			}
			content = value;
		}

		private void LoadSourceIntoContent()
		{
			ByteBuffer document = new ByteBuffer();
			IEt.C(UW(), document);
			content.S(document.S());
		}

		private IEr GetEncryptedContent()
		{
			if (encryptedContent == null)
			{
				encryptedContent = new IEr(tempDirectory.x(), "");
			}
			return encryptedContent;
		}

		private void EncodeContent()
		{
			EngineStream input = null;
			IEr encrypted = GetEncryptedContent();
			// Encrypted content is preferred whenever K produced it (encrypted.H() false);
			// otherwise plain content is used, loaded from the source stream if needed.
			if (!encrypted.H())
			{
				encrypted.K();
				input = encrypted.d();
			}
			if (input == null)
			{
				if (UW() != null && T().H())
				{
					LoadSourceIntoContent();
				}
				content.K();
				input = content.d();
			}
			EngineStream output = encodedContent.T();
			encodedContent.m();
			DataCodec encoder = new DataCodec(null, new object());
			encoder.H(input);
			encoder.P(output);
			// For base64 the codec does the whole transfer via b(); any other encoding copies the
			// bytes unchanged in 4096-byte chunks.
			if (transferEncoding == 2)
			{
				encoder.C(1);
				encoder.b();
				return;
			}
			byte[] chunk = new byte[4096];
			int read;
			while ((read = input.ca(chunk)) > 0)
			{
				output.Q(chunk, 0, read);
			}
		}

		/// <summary>
		/// Inverse of EncodeContent: the encoded buffer is decoded back into content, with w() for
		/// base64 and a raw chunk copy otherwise.
		/// </summary>
		public void r()
		{
			encodedContent.K();
			EngineStream input = encodedContent.d();
			EngineStream output = T().T();
			content.m();
			DataCodec decoder = new DataCodec(null, new object());
			decoder.H(input);
			decoder.P(output);
			if (transferEncoding == 2)
			{
				decoder.C(1);
				decoder.w();
				return;
			}
			byte[] chunk = new byte[4096];
			int read;
			while ((read = input.ca(chunk)) > 0)
			{
				output.Q(chunk, 0, read);
			}
		}

		private void BuildDisposition()
		{
			// Runs only when a name or a file name exists, and then overwrites any disposition
			// already set. For example, name "a" and fileName "b.txt" with quoting give
			// attachment; name="a"; filename="b.txt".
			if (name.w() <= 0 && fileName.w() <= 0)
			{
				return;
			}
			disposition.H("attachment");
			if (name.w() > 0)
			{
				if (quoteParameters)
				{
					disposition.T("; name=\"" + name.x() + "\"");
				}
				else
				{
					disposition.T("; name=" + name.x());
				}
			}
			if (fileName.w() > 0)
			{
				if (quoteParameters)
				{
					disposition.T("; filename=\"" + fileName.x() + "\"");
				}
				else
				{
					disposition.T("; filename=" + fileName.x());
				}
			}
		}

		private void BuildHeaders()
		{
			// Built once; r(string) resets it. uO.a is appended twice, ending the
			// transfer-encoding line and then adding one more after it, before the body.
			if (headerBytes.w() == 0)
			{
				BuildDisposition();
				o(headerBytes);
				headerBytes.q(Pb.Dy("Content-Transfer-Encoding: "));
				if (transferEncoding == 2)
				{
					headerBytes.q(Pb.Dy("base64"));
				}
				else
				{
					headerBytes.q(Pb.Dy("binary"));
				}
				headerBytes.q(uO.a);
				headerBytes.q(uO.a);
			}
		}

		private IEr GetEncodedContent(bool encode)
		{
			if (encodedContent == null)
			{
				encodedContent = new IEr(tempDirectory.x(), "");
			}
			// With encode true, content is encoded on demand only when encodedContent.H() holds,
			// so data written earlier through T(byte[],int,int) is kept.
			if (encode && encodedContent.H())
			{
				this.EncodeContent();
			}
			return encodedContent;
		}

		public void XS(EngineStream output)
		{
			BuildHeaders();
			output.cz(headerBytes.e());
			IEr encoded = GetEncodedContent(true);
			byte[] chunk = new byte[4096];
			encoded.K();
			EngineStream input = encoded.d();
			int read;
			while ((read = input.ca(chunk)) > 0)
			{
				output.Q(chunk, 0, read);
			}
			// F() is called on the encoded buffer once it has been written out.
			encoded.F();
		}

		public int i()
		{
			BuildHeaders();
			// Example: with a 40-byte header, calls 1–40 return header bytes. On the 41st call
			// readPosition equals 40, so the encoded body is opened, and that call and every later
			// one read from readStream. readPosition keeps growing, so the body is opened only
			// once.
			if (readPosition >= 0L && readPosition < headerBytes.w())
			{
				int value = headerBytes.e()[(int)readPosition];
				readPosition++;
				return value;
			}
			if (readPosition == headerBytes.w())
			{
				IEr encoded = GetEncodedContent(true);
				encoded.K();
				readStream = encoded.d();
			}
			readPosition++;
			if (readStream != null)
			{
				return readStream.Ep();
			}
			// Reached only when the body stream was never opened.
			return -1;
		}

		public void x(ur decryptor, string algorithm, TextValue result)
		{
			if (encryptedContent != null)
			{
				encryptedContent.F();
			}
			// The current content becomes the encrypted source, and any earlier encrypted buffer
			// is released first. On a decryption failure the partial output gets F() and the error
			// is wrapped.
			encryptedContent = content;
			encryptedContent.K();
			IEr decrypted = new IEr(tempDirectory.x(), "");
			try
			{
				IEt.C(encryptedContent.d(), decrypted.T(), algorithm, decryptor);
			}
			catch (Exception ex)
			{
				decrypted.F();
				throw new EdiEngineException(ex);
			}
			// With the complete-attachment type the decrypted data carries its own MIME headers.
			// They are parsed and applied to this part through IEK.A, and the body is written by
			// IEK.b into a temporary encodedContent that becomes content. The previous
			// encodedContent is restored afterwards, and decrypted gets F() in every case.
			if (encryptionType.K("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete"))
			{
				decrypted.K();
				try
				{
					wl reader = new wl(decrypted.d(), uO.x);
					reader.G(false);
					reader.y(uO.x);
					byte[] headers = reader.C();
					MimeHeaderCodec headerList = new MimeHeaderCodec(false);
					if (headers == null || !IEK.A(this, headers, headerList))
					{
						throw new EdiEngineException(1224, "Can not parse the decrypted attachment heaaders.");
					}
					try
					{
						IEr previous = encodedContent;
						encodedContent = new IEr(tempDirectory.x(), "");
						IEK.b(this, reader, result);
						content = encodedContent;
						encodedContent = previous;
					}
					catch (IOException)
					{
						throw new EdiEngineException(1224, "Can not parse the decrypted attachment content.");
					}
				}
				finally
				{
					decrypted.F();
				}
			}
			else
			{
				content = decrypted;
			}
		}

		public void K(ur encryptor, string algorithm)
		{
			// Encrypts the plain content, loaded from the source stream first when needed, into
			// the encrypted buffer that EncodeContent then prefers.
			if (UW() != null && content.H())
			{
				LoadSourceIntoContent();
			}
			content.K();
			EngineStream input = content.d();
			EngineStream output = GetEncryptedContent().T();
			IEt.w(input, output, algorithm, encryptor);
		}

		public bool j()
		{
			return referenced;
		}

		public void XL(bool value)
		{
			referenced = value;
		}

		public bool Z()
		{
			return enabled;
		}

		public void Xg(bool value)
		{
			option = value;
		}

		public EngineStream UW()
		{
			return sourceStream;
		}

		public void XJ(EngineStream value)
		{
			sourceStream = value;
		}

		public void XY(byte[] data)
		{
			T().S(data);
		}

		public void XF(ByteBuffer document)
		{
			T().x(document);
		}

		public void UU()
		{
			// With closeSource false the stream is neither closed nor cleared. A close failure
			// (IOException) is ignored, and the reference is still dropped.
			if (closeSource && sourceStream != null)
			{
				try
				{
					sourceStream.EV();
				}
				catch (IOException)
				{
				}
				sourceStream = null;
			}
		}

		public override string ToString()
		{
			return contentId.x() + ":" + contentType.x();
		}

		public void Uf()
		{
			// Calls F() on all three content buffers before handing the source stream to UU.
			if (content != null)
			{
				content.F();
			}
			if (encryptedContent != null)
			{
				encryptedContent.F();
			}
			if (encodedContent != null)
			{
				encodedContent.F();
			}
			UU();
		}

		public void XH(TextValue value)
		{
			value.qO(name);
		}

		public void Xr(string value)
		{
			name.H(value);
		}

		public void Xn(TextValue value)
		{
			value.qO(fileName);
		}

		public void Xv(string value)
		{
			fileName.H(value);
		}

		public static bool Xa(string type)
		{
			// Only these two types go through the canonicalization path in U.
			return Pb.fq(type, "text/xml") || Pb.fq(type, "application/xml");
		}

		public void Xo(bool value)
		{
			closeSource = value;
		}
	}
}

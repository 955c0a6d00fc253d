using System;

namespace lorrezo
{
	/* Summary: Decrypts the EncryptedData elements of the input XML and passes the result on. */
	internal sealed class Cme : Cmk
	{
		private CmB consumer;
		private Cwo encryptedDataList;
		private Cwo encryptedKeyList;
		private oeS symmetricKey;
		private oQm certificate;
		// The index of the current entry in the EncryptedData list.
		private int dataIndex;
		// The index of the current EncryptedKey.
		private int keyIndex;
		private bool inEncryptedKey;
		private bool inEncryptedData;
		// The XML element holds the encrypted data.
		private bool inCipherValue;
		private Cmw decryptor = new Cmw();
		private owz decryptedXml = new owz();

		public Cme() : base(null, new object())
		{
		}

		public void g(CmB consumer, Cwo encryptedDataList, Cwo encryptedKeyList, oeS symmetricKey, oQm certificate)
		{
			this.consumer = consumer;
			this.encryptedDataList = encryptedDataList;
			this.encryptedKeyList = encryptedKeyList;
			this.symmetricKey = symmetricKey;
			this.certificate = certificate;
			dataIndex = -1;
			keyIndex = -1;
			inEncryptedKey = false;
			inEncryptedData = false;
			inCipherValue = false;
			decryptedXml.s();

			base.K("Starting to decrypt EncryptedData content.");
			base.h();
			base.K("EncryptedData content decrypted.");
			LogDecryptedXml();
		}

		private void LogDecryptedXml()
		{
			base.I("Decrypted XML:");
			base.I(decryptedXml.F());
			decryptedXml.s();
		}

		protected internal override void wj(int eventType, string text, string prefix, string elementName, string tagText)
		{
			bool skipOutput = false;

			if (eventType == 1) // Start tag.
			{
				if (e(elementName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
					inEncryptedKey = true;

				if (e(elementName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
				{
					inEncryptedData = true;
					base.K("Found EncryptedData element start tag, starting to decrypt.");
					StartDecryption();
				}

				if (e(elementName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#")
					&& inEncryptedData && !inEncryptedKey)
					inCipherValue = true;
			}

			if (eventType == 0 && inCipherValue) // Data tag.
				DecryptText(text);

			if (inEncryptedKey || inEncryptedData)
				skipOutput = true;

			if (eventType == 2) // End tag.
			{
				if (e(elementName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
					inEncryptedKey = false;

				if (e(elementName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
				{
					inEncryptedData = false;
					FinishDecryption();
					base.K("Found EncryptedData element end tag, decrypt succeeded.");
				}

				if (e(elementName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#")
					&& inEncryptedData && !inEncryptedKey)
					inCipherValue = false;
			}

			if (skipOutput == false)
				base.wj(eventType, text, prefix, elementName, tagText);
		}

		// Finds the settings of the current EncryptedData element and gets the key to decrypt it.
		private void StartDecryption()
		{
			owz dataId = new owz();
			dataId.I(((oTe)this).W("Id"));
			Cmp encryptedData = FindEncryptedData(dataId.F());

			Cmp encryptedKey = FindEncryptedKey(encryptedData.n.F());

			string algorithm = F(encryptedData.q.F());

			// Define digest algorithm.
			owz digestAlgorithm = new owz();
			if (encryptedKey != null)
				qp(encryptedKey.f.F(), digestAlgorithm);

			base.K(Gb("Algorithm: {0}", algorithm));
			base.K(Gb("DigestMethod Algorithm: {0}", digestAlgorithm.F()));

			consumer.xu(algorithm);

			if (encryptedKey != null)
				consumer.xY(encryptedKey.g.mgb.F());
			else if (encryptedData.g.mgb.a() > 0)
				consumer.xY(encryptedData.g.mgb.F());

			consumer.FireEncryptedDataInfo(encryptedData.n.F(),
				  Q(encryptedData.mgc.F()),
				  encryptedData.W.F());

			if (encryptedKey == null)
			{
				decryptor.s(this,
					symmetricKey,
					algorithm);
			}
			else
			{
				oeS decryptedKey = new oeS();
				oeS encryptedKeyBytes = new oeS();
				bool useOaep = false;

				encryptedKeyBytes.J(encryptedKey.l.F());
				encryptedKeyBytes.g();
				if (J("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", encryptedKey.q.F()) == 0
					|| J("http://www.w3.org/2009/xmlenc11#rsa-oaep", encryptedKey.q.F()) == 0)
				{
					base.K("Using OAEP.");
					useOaep = true;
				}

				Cue rsa = new Cue(null, new object());

				base.K("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
				rsa.s(useOaep);

				if (useOaep)
				{
					// The MGF1 hash algorithm.
					owz mgfAlgorithm = new owz();
					ql(encryptedKey.k.F(), mgfAlgorithm);
					if (mgfAlgorithm.a() == 0)
					{
						ql("0705002b0e03021601", mgfAlgorithm);
					}
					rsa.g(mgfAlgorithm.F());

					if (encryptedKey.r.a() > 0)
					{
						// OAEP parameter.
						owz oaepParams = new owz();
						owz oaepParamBytes = new owz();
						oaepParams.s(encryptedKey.r.F());
						oaepParams.W();
						CJk.t(oaepParams.Q(), oaepParams.a(), oaepParamBytes);
						rsa.W(oaepParamBytes.F());
					}
				}

				rsa.h(encryptedKeyBytes.e());

				if (digestAlgorithm.a() > 0)
					rsa.Q(base.s(digestAlgorithm.F()));
				else
					rsa.Q(base.s("SHA1"));

				rsa.m(certificate);

				rsa.Jx();
				decryptedKey.B(rsa.a());

				base.K("SymmetricKey decrypted.");
				decryptor.s(this,
					decryptedKey,
					algorithm);
			}
		}

		// After the XML element has been decrypted.
		private void FinishDecryption()
		{
			decryptor.kf();
		}

		private void DecryptText(string text)
		{
			decryptor.Yv(text);
		}

		// Gets the encryption settings with the given Id, or the next one.
		private Cmp FindEncryptedData(string dataId)
		{
			for (int i = 0; i < encryptedDataList.Count; i++)
			{
				Cmp encryptedData = (Cmp)encryptedDataList[i];

				if (((oeV)this).I(dataId) > 0 && J(dataId, encryptedData.n.F()) == 0)
				{
					dataIndex = i;
					return encryptedData;
				}
			}

			// Not found, take the next one.
			if (dataIndex + 1 < encryptedDataList.Count)
			{
				dataIndex++;
				return (Cmp)encryptedDataList[dataIndex];
			}
			else
			{
				return null;
			}
		}

		// Gets the EncryptedKey that refers to the data.
		private Cmp FindEncryptedKey(string dataId)
		{
			if (((oeV)this).I(dataId) == 0)
			{
				// If the Id is not specified, return the next EncryptedKey anyway.
				if (keyIndex + 1 < encryptedKeyList.Count)
				{
					keyIndex++;
					return (Cmp)encryptedKeyList[keyIndex];
				}
				else
					return null;
			}

			for (int i = 0; i < encryptedKeyList.Count; i++)
			{
				Cmp encryptedKey = (Cmp)encryptedKeyList[i];
				// Check whether the key refers to the data.
				if (!(encryptedKey.mgd.h(dataId) == -1))
					return encryptedKey;
			}

			return null;
		}

		protected internal override void Ek()
		{
			base.Ek();
			consumer.Ek();
		}

		// Append the decrypted data on to the return value.
		protected internal override void qT(int eventType, string text)
		{
			if (((Cmo)this).h() != null
				&& ((Cmo)this).h().En() == 3)
			{
				decryptedXml.s(text);
			}

			consumer.qT(eventType, text);
		}
	}
}

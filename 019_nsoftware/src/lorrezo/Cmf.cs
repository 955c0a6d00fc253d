namespace lorrezo
{
	/// <summary> Encrypts the XML elements named in the encryption list.
	/// </summary>
	internal sealed class Cmf : CmB
	{
		private CmB consumer;
		private Cwo encryptionList;
		private oeS symmetricKey;
		private oQm recipientCert;
		// The EncryptedKey elements to be inserted at an XPath.
		private oeo encryptedKeys;
		// The XPaths the EncryptedKey elements go to.
		private oeo encryptedKeyXPaths;
		// The index of the current matched entry in the encryption list.
		private int currentIndex;
		// Is in the process of encrypting an XML element.
		private bool encrypting;
		// The scope of the current encryption.
		private int currentScope;
		// One flag per entry in the encryption list, set once its element was encrypted.
		private oeo encryptedFlags = new oeo();
		// The XML elements encrypted.
		private owz encryptedElements = new owz();

		private CmQ dataEncryptor = new CmQ();
		private Cmp encryptedData = new Cmp();
		private owz encryptedXml = new owz();
		// The RSA hash algorithm.
		private owz rsaHashAlgorithm = new owz();
		// The hash algorithm used with MGF1.
		private owz mgf1HashAlgorithm = new owz();
		// OAEP parameters.
		private owz oaepParams = new owz();

		public Cmf() : base(null, new object())
		{
		}

		public void f(CmB consumer,
						  Cwo encryptionList,
						  oeS symmetricKey,
						  oQm recipientCert,
						  oeo encryptedKeys,
						  oeo encryptedKeyXPaths
						 )
		{
			base.K("Starting to generate EncryptedData content.");
			base.K(Gb("Output file path: {0}.", J()));

			this.consumer = consumer;
			this.encryptionList = encryptionList;
			this.symmetricKey = symmetricKey;
			this.recipientCert = recipientCert;
			this.encryptedKeyXPaths = encryptedKeyXPaths;
			this.encryptedKeys = encryptedKeys;
			currentIndex = -1;
			encrypting = false;
			currentScope = -1;

			int count = encryptionList.Count;
			encryptedFlags.W();
			encryptedKeyXPaths.W();
			encryptedKeys.W();
			// Need to find at least one element for each entry in the list.
			encryptedFlags.m(count);

			encryptedElements.s();
			encryptedXml.s();

			for (int i = 0; i < encryptedFlags.V(); i++)
			{
				encryptedFlags.r(i, 0);
			}

			owz overview = new owz();
			// Group all the encrypt operations to the output overview.
			for (int i = 0; i < encryptionList.Count; i++)
			{
				Cml entry = (Cml)encryptionList[i];
				if (overview.a() > 0) overview.s(",");
				overview.s(entry.K());
			}
			if (encryptionList.Count == 0)
				overview.s("/");

			J(overview.F());

			F(2);

			GE(0, 0);
			h();
			GE(100, 0);

			base.K("EncryptedData content generated.");
			LogEncryptedXml();
		}

		private void LogEncryptedXml()
		{
			I("EncryptedData XML:");
			I(encryptedXml.F());
			encryptedXml.s();
		}

		// Return the index of the entry in the encryption list that holds the XPath.
		private int FindListIndex(string xPath)
		{
			for (int i = 0; i < encryptionList.Count; i++)
			{
				Cml entry = (Cml)encryptionList[i];
				oeo xPaths = new oeo();
				J(entry.K(), ",", xPaths);
				for (int j = 0; j < xPaths.V(); j++)
				{
					if (J(xPaths.g(j), xPath) == 0)
					{
						return i;
					}
				}
			}
			return -1;
		}

		protected internal override void wj(int eventType, string text, string prefix, string elementName, string tagText)
		{
			Gj(oeu.aT(text).Length, 0);

			Cur path = ((Cmk)this).Q();

			int listIndex = -1;
			int scope = 0;
			string xPath = null;
			bool matches = path != null && path.K();
			if (matches)
			{
				xPath = ((Cmk)this).e();
				listIndex = FindListIndex(xPath);
			}
			if (listIndex != -1)
			{
				Cml entry = (Cml)encryptionList[listIndex];
				scope = entry.c();
			}

			// This element is to be encrypted, and it's the start of the element.
			bool startTagWritten = false;
			if (eventType == 1)
			{
				if (matches)
				{
					if (encrypting == false)
					{
						encrypting = true;
						currentIndex = listIndex;
						currentScope = scope;

						if (currentScope == 1)
						{
							// Put the start tag onto the output buffer.
							base.wj(eventType, text, prefix, elementName, tagText);
							startTagWritten = true;
						}

						base.K(Gb("Current XML element matches encrypted data, XML element: {0}.", xPath));
						StartElementEncryption();
					}
					else
					{
						// Support one element encrypt one time.
						if (currentIndex != listIndex)
						{
							throw new oeJ(610, "Invalid encrypted data.");
						}
					}
				}
			}

			// Flag if the data goes to the encryption.
			bool dataEncrypted = false;
			if (encrypting)
			{
				if (currentScope == 0)
				{
					// Encrypt the whole element.
					dataEncrypted = true;
				}
				else if (currentScope == 1)
				{
					// Encrypt the content only.
					dataEncrypted = (matches == false) || !(eventType == 1 || eventType == 2);
				}

				if (dataEncrypted)
					AppendElementData(text);
			}

			if (eventType == 2) // END_TAG
			{
				if (matches)
				{
					// Record the encrypted element.
					if (encryptedElements.a() > 0)
						encryptedElements.s(",");
					encryptedElements.s(xPath);

					if (IsElementFinished())
					{
						encryptedElements.s();

						if (currentIndex != -1)
							encryptedFlags.r(currentIndex, 1);

						FinishElementEncryption();

						base.K(Gb("XML element \"{0}\" encrypted data generated.", xPath));
						currentIndex = -1;
						encrypting = false;
					}
				}
			}

			if ((dataEncrypted || startTagWritten) == false)
				base.wj(eventType, text, prefix, elementName, tagText);
		}

		private void GenerateSymmetricKey(string algorithm, oeS key)
		{
			int keySize = 0;
			if (Cmo.GM(algorithm, "3DES"))
				keySize = 192;
			else if (Cmo.GM(algorithm, "AES128"))
				keySize = 128;
			else if (Cmo.GM(algorithm, "DES"))
				keySize = 64;
			else if (Cmo.GM(algorithm, "AES192"))
				keySize = 192;
			else
				keySize = 256;

			keySize /= 8;

			owz randomBytes = new owz();
			key.Q();
			// Generate a random number.
			CJk.s(randomBytes, keySize);
			key.N(randomBytes.Q(), randomBytes.a());
		}

		// Encrypt the current registered element.
		private void StartElementEncryption()
		{
			Cml entry = null;
			if (currentIndex != -1)
				entry = (Cml)encryptionList[currentIndex];

			string algorithm = consumer.ES();

			owz encryptedKeyXml = new owz();

			this.encryptedData.kp();

			if (currentIndex == -1)
			{
				this.encryptedData.n.I("");
			}
			else
			{
				this.encryptedData.n.I(entry.P());
				this.encryptedData.W.I(entry.r());
			}

			oeS key = null;
			oeS generatedKey = new oeS();
			if (symmetricKey.B() > 0)
			{
				key = symmetricKey;
			}
			else if (recipientCert != null)
			{
				// Generate a symmetric key.
				base.K("SymmetricKey is empty, generating SymmetricKey using random bytes.");
				GenerateSymmetricKey(algorithm, generatedKey);
				key = generatedKey;
			}

			// Encrypt the Symmetric Key.
			if (recipientCert != null)
			{
				base.K("Starting to encrypt SymmetricKey using RecipientCert.");
				base.K(Gb("Algorithm: RSA. Using OAEP: {0}", consumer.ER() ? "True" : "False"));

				owz cipherValue = new owz();
				Cue rsa = new Cue(null, new object());
				rsa.vj(recipientCert);
				rsa.s(consumer.ER());
				rsa.h(key.e());

				if (mgf1HashAlgorithm.a() > 0)
					rsa.g(mgf1HashAlgorithm.F());
				else
					rsa.g("SHA1");

				if (rsaHashAlgorithm.a() > 0)
					rsa.Q(s(rsaHashAlgorithm.F()));
				else
					rsa.Q(s("SHA1"));

				if (oaepParams.a() > 0)
					rsa.W(oaepParams.F());

				rsa.JW();
				oeS encryptedKeyBytes = new oeS();
				encryptedKeyBytes.B(rsa.a());
				cipherValue.I(oeu.al(oeu.a(encryptedKeyBytes.e(), false)));

				base.K("SymmetricKey encrypted.");
				I(Gb("Cipher value: {0}", cipherValue.F()));

				// Build the EncryptedKey element.
				Cmp encryptedKey = new Cmp();
				encryptedKey.mge = true;

				if (((oeV)this).I(consumer.Ev()) > 0)
					encryptedKey.g.mgb.I(consumer.Ev());

				if (currentIndex != -1 && ((oeV)this).I(entry.P()) > 0)
					encryptedKey.mgd.r(entry.P());

				encryptedKey.q.I(consumer.ER()
							  ? "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p"
							  : "http://www.w3.org/2001/04/xmlenc#rsa-1_5");

				if (rsaHashAlgorithm.a() > 0)
				{
					owz digestMethod = new owz();
					qZ(rsaHashAlgorithm.F(), digestMethod);
					encryptedKey.f.I(digestMethod.F());
				}

				if (mgf1HashAlgorithm.a() > 0)
				{
					owz mgfMethod = new owz();
					Cmo.Gq(mgf1HashAlgorithm.F(), mgfMethod);
					encryptedKey.k.I(mgfMethod.F());
				}

				if (oaepParams.a() > 0)
				{
					owz oaepParamBytes = new owz();
					CJk.Q(oaepParams.F(), oaepParamBytes);
					encryptedKey.r.s();
					encryptedKey.r.iZ(oaepParamBytes.Q(), oaepParamBytes.a());
				}

				encryptedKey.l.I(cipherValue.F());

				encryptedKey.m(encryptedKeyXml);

				base.K("EncryptedKey element generated.");
				I(Gb("EncryptedKey element: {0}", encryptedKeyXml.F()));

				if (((oeV)this).I(consumer.EZ()) == 0)
					this.encryptedData.g.m.I(encryptedKeyXml.F());
				else
				{
					// Add the encrypted key to the "to output" list.
					encryptedKeys.r(encryptedKeyXml.F());
					encryptedKeyXPaths.r(consumer.EZ());
				}
			}
			else
			{
				if (symmetricKey.B() == 0)
				{
					throw new oeJ(612, "SymmetricKey or RecipientCert must be set.");
				}

				key = symmetricKey;

				if (((oeV)this).I(consumer.Ev()) > 0)
					this.encryptedData.g.mgb.I(consumer.Ev());
			}

			//
			// Encrypt the xml element.
			//
			GG(algorithm, this.encryptedData.q);

			Go(currentScope, this.encryptedData.mgc);

			this.encryptedData.mge = false;
			owz startXml = new owz();
			this.encryptedData.V(startXml);
			qT(0, startXml.F());

			dataEncryptor.e(this, key, algorithm);
		}

		private void AppendElementData(string text)
		{
			dataEncryptor.g(text);
		}

		// Called at the end of the encrypted element.
		private void FinishElementEncryption()
		{
			owz endXml = new owz();

			dataEncryptor.J();
			this.encryptedData.a(endXml);

			qT(0, endXml.F());
		}

		// If all the registered elements of the current entry have been encrypted.
		private bool IsElementFinished()
		{
			if (encryptedElements.K("/") || currentIndex == -1) // Encrypt all the XML document.
				return true;

			oeo done = new oeo();
			oeo registered = new oeo();
			oeo flags = new oeo();

			Cml entry = (Cml)encryptionList[currentIndex];

			J(encryptedElements.F(), ",", done);
			J(entry.K(), ",", registered);
			if (registered.V() != done.V())
				return false;

			flags.m(registered.V());

			// Reset the encrypted flag.
			for (int i = 0; i < flags.V(); i++)
			{
				flags.r(i, 0);
			}

			// For each element registered, check if the element has been encrypted.
			for (int i = 0; i < done.V(); i++)
			{
				int position = registered.h(done.g(i));
				if (position != -1)
					flags.r(position, 1);
			}
			for (int i = 0; i < flags.V(); i++)
			{
				if (flags.K(i) == 0)
					return false;
			}
			return true;
		}

		// Checks that each entry in the encryption list found an element.
		protected internal override void Ek()
		{
			for (int i = 0; i < this.encryptedFlags.V(); i++)
			{
				if (encryptedFlags.K(i) == 0)
				{
					Cml entry = (Cml)(encryptionList[i]);
					throw new oeJ(610, Gb("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", entry.K()));
				}
			}

			base.Ek();
		}

		protected internal override void qT(int eventType, string text)
		{
			if (((Cmo)this).h() != null
				&& ((Cmo)this).h().En() == 3)
			{
				encryptedXml.s(text);
			}

			base.qT(eventType, text);
		}

		public void t(string value)
		{
			rsaHashAlgorithm.I(value);
		}

		public void a(string value)
		{
			mgf1HashAlgorithm.I(value);
		}

		public void D(string value)
		{
			oaepParams.I(value);
		}
	}
}

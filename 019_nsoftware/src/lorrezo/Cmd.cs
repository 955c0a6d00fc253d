/*
 * Drives XML encryption and decryption as chains of passes. I() runs a Cmf pass that encrypts the
 * elements named by the Cml entries in encryptionList. It then runs a Cmx pass that places the
 * EncryptedKey fragments Cmf left in encryptedKeys and encryptedKeyXPaths, so insertion depends on
 * encryption having filled those lists. N() has a CmH reader collect EncryptedData and
 * EncryptedKey elements, parses them into Cmp lists, and then a Cme pass decrypts them. Helpers
 * call back here for settings and events.
 */
namespace lorrezo
{
	/// <summary> Encrypts and decrypts XML and forwards the events.
	/// </summary>
	internal sealed class Cmd : CmB, Cni, CJB
	{
		private bool useOaep;
		private oQm decryptionCert;
		private oQm recipientCert;
		private oeo encryptedDataElements = new oeo();
		private oeo encryptedKeyElements = new oeo();
		private oeS symmetricKey = new oeS();
		private owz keyName = new owz();
		private owz encryptedKeyXPath = new owz();
		private oeo encryptedKeyXPaths = new oeo();
		/// <summary>
		/// Parallel to encryptedKeyXPaths: item i is an EncryptedKey fragment to be placed at XPath
		/// i. Cmf clears both and fills them only when EncryptedKeyXPath is set; otherwise it
		/// stores the fragment on its EncryptedData Cmp instead.
		/// </summary>
		private oeo encryptedKeys = new oeo();
		private owz outputData = new owz();
		private owz algorithm = new owz();
		private owz rsaHashAlgorithm = new owz();
		private owz mgf1HashAlgorithm = new owz();
		private owz oaepParams = new owz();
		// To ensure the registry orders.
		private Cwo encryptionList = new Cwo();
		private Cwo encryptedDataList = new Cwo();
		private Cwo encryptedKeyList = new Cwo();

		private Cni eventSink = null;

		/// <summary>
		/// Events reach the owner only when it implements Cni; otherwise the Fire overrides do
		/// nothing. An oeJ thrown by the reset in kC is swallowed so construction still completes.
		/// </summary>
		public Cmd(object owner, object state) : base(owner, state)
		{
			if (owner is Cni)
				eventSink = (Cni)owner;

			try
			{
				kC();
			}
			catch (oeJ)
			{
			}
		}

		public override void FireError(int errorCode, string description)
		{
			if (eventSink != null) eventSink.FireError(errorCode, description);
		}

		public override void FireEncryptedDataInfo(string encryptedDataId, int scope, string mimeType)
		{
			if (eventSink != null) eventSink.FireEncryptedDataInfo(encryptedDataId, scope, mimeType);
		}

		public override void FireStatus(string message)
		{
			if (eventSink != null) eventSink.FireStatus(message);
		}

		public override void FireProgress(long bytesProcessed, int percentProcessed, int operation, bool[] cancel)
		{
			if (eventSink != null) eventSink.FireProgress(bytesProcessed, percentProcessed, operation, cancel);
		}

		public oQm e()
		{
			return recipientCert;
		}

		public void h(oQm certificate)
		{
			recipientCert = certificate;
		}

		public oQm F()
		{
			return decryptionCert;
		}

		public void c(oQm certificate)
		{
			decryptionCert = certificate;
		}

		public byte[] Q()
		{
			return symmetricKey.e();
		}

		/// <summary>
		/// Returns the list object itself; the Cml entries callers add are what Cmf encrypts, and
		/// Cmf throws 610 at the end for any entry that matched no element.
		/// </summary>
		public Cwo s()
		{
			return encryptionList;
		}

		/// <summary>
		/// When this key is empty, Cmf generates a random key sized for the algorithm if a
		/// recipient certificate is set, and throws 612 if neither is set.
		/// </summary>
		public void K(byte[] key)
		{
			symmetricKey.B(key);
		}

		public override string ES()
		{
			return algorithm.F();
		}

		public override void xu(string value)
		{
			algorithm.I(value);
		}

		public override void xb(bool value)
		{
			useOaep = value;
		}

		public override bool ER()
		{
			return useOaep;
		}

		public override void xY(string value)
		{
			keyName.I(value);
		}

		public override string Ev()
		{
			return keyName.F();
		}

		public override void xk(string value)
		{
			encryptedKeyXPath.I(value);
		}

		public override string EZ()
		{
			return encryptedKeyXPath.F();
		}

		public void P(string value)
		{
			rsaHashAlgorithm.I(value);
		}

		public string a()
		{
			return rsaHashAlgorithm.F();
		}

		public string h()
		{
			return mgf1HashAlgorithm.F();
		}

		public void r(string value)
		{
			mgf1HashAlgorithm.I(value);
		}

		public string K()
		{
			return oaepParams.F();
		}

		public void J(string value)
		{
			oaepParams.I(value);
		}

		public void I()
		{
			h("Starting to encrypt XML.");
			base.Q();
			try
			{
				W(outputData);
				c(0, 100, 0, 0);
				EncryptElements();
				InsertEncryptedKeys();
				c(0, 100, 100, 0);
			}
			finally
			{
				h("Finished encrypting XML.");
				m(outputData.F());
				outputData.s();
			}
		}

		public void N()
		{
			h("Starting to decrypt XML.");
			base.Q();

			try
			{
				if (mfk != null
					|| mfx)
				{
					owz buffer = new owz();
					W(buffer);
					W(buffer.F());
				}
				c(0, 100, 0, 0);
				ReadEncryptedElements();
				DecryptElements();
				c(0, 100, 100, 0);
			}
			finally
			{
				h("Finished decrypting XML.");
				m(base.K());
				W("");
			}
		}

		// Reset values.
		public override void kC()
		{
			base.kC();
			if (encryptedKeyElements == null) encryptedKeyElements = new oeo();
			if (encryptedDataElements == null) encryptedDataElements = new oeo();
			if (encryptionList == null) encryptionList = new Cwo();
			if (encryptedDataList == null) encryptedDataList = new Cwo();
			if (encryptedKeyList == null) encryptedKeyList = new Cwo();

			if (symmetricKey == null) symmetricKey = new oeS();
			if (keyName == null) keyName = new owz();
			if (encryptedKeyXPaths == null) encryptedKeyXPaths = new oeo();
			if (encryptedKeys == null) encryptedKeys = new oeo();
			if (encryptedKeyXPath == null) encryptedKeyXPath = new owz();
			if (outputData == null) outputData = new owz();
			if (algorithm == null) algorithm = new owz();
			if (rsaHashAlgorithm == null) rsaHashAlgorithm = new owz();
			if (mgf1HashAlgorithm == null) mgf1HashAlgorithm = new owz();
			if (oaepParams == null) oaepParams = new owz();
			// Only the decryption certificate is cleared here; recipientCert keeps its value
			// across a reset.
			decryptionCert = null;
			useOaep = false;

			// Defaults after a reset: 3DES for data, SHA1 for both the RSA and MGF1 hashes, no
			// OAEP parameters, no key name and an empty symmetric key.
			algorithm.I("3DES");
			encryptedKeyElements.W();
			encryptedDataElements.W();
			encryptedKeyXPaths.W();
			encryptedKeys.W();
			rsaHashAlgorithm.I("SHA1");
			mgf1HashAlgorithm.I("SHA1");
			oaepParams.s();

			encryptionList.Clear();
			encryptedDataList.Clear();
			encryptedKeyList.Clear();

			symmetricKey.Q();
			keyName.s();
			encryptedKeyXPath.s();
			outputData.s();

			F(2);
		}

		// Reads the EncryptedData and EncryptedKey elements of the input.
		private void ReadEncryptedElements()
		{
			CmH reader = new CmH();

			// The values given to N and r rise from pass to pass: 5 to 20, 25 to 40, 45 to 55,
			// then 60 to 95 in DecryptElements.
			N(5);
			((Cmo)this).r(20);

			reader.a(((Cmo)this).h());
			reader.z(this);
			reader.h(encryptedDataElements, encryptedKeyElements);
			if (encryptedDataElements.V() == 0)
			{
				throw new oeJ(609, "Required element \"<EncryptedData>\" is missing.");
			}

			// Cleared before refilling so a second decryption on the same object keeps no entries
			// parsed from earlier input.
			encryptedDataList.Clear();
			encryptedKeyList.Clear();

			N(25);
			((Cmo)this).r(40);

			for (int i = 0; i < encryptedDataElements.V(); i++)
			{
				Cmp item = new Cmp();
				encryptedDataList.Add(item);
				Cmp encryptedData = (Cmp)encryptedDataList[encryptedDataList.Count - 1];

				// The values passed to GE split 0 to 15 by element count with integer division;
				// for 3 elements the steps are 0 to 5, 5 to 10 and 10 to 15.
				int start = 15 * i / encryptedDataElements.V();
				int done = 15 * (i + 1) / encryptedDataElements.V();

				GE(start, 0);
				encryptedData.qC(encryptedDataElements.g(i), false);
				GE(done, 0);
			}

			N(45);
			((Cmo)this).r(55);

			for (int i = 0; i < encryptedKeyElements.V(); i++)
			{
				Cmp item = new Cmp();
				encryptedKeyList.Add(item);
				Cmp encryptedKey = (Cmp)encryptedKeyList[encryptedKeyList.Count - 1];

				int start = 10 * i / encryptedKeyElements.V();
				int done = 10 * (i + 1) / encryptedKeyElements.V();

				GE(start, 0);
				encryptedKey.qC(encryptedKeyElements.g(i), true);
				GE(done, 0);
			}
		}

		private void EncryptElements()
		{
			Cmf encryptor = new Cmf();

			xG(5);
			xo(70);

			((Cmo)encryptor).a(((Cmo)this).h());
			encryptor.z(this);
			encryptor.r(outputData.F());
			encryptor.a(mgf1HashAlgorithm.F());
			encryptor.t(rsaHashAlgorithm.F());
			encryptor.D(oaepParams.F());

			// Cmf reads the algorithm, OAEP flag, key name and EncryptedKeyXPath back from this
			// object through ES, ER, Ev and EZ, and refills encryptedKeys and encryptedKeyXPaths
			// for InsertEncryptedKeys.
			encryptor.f(this,
						encryptionList,
						symmetricKey,
						recipientCert,
						encryptedKeys,
						encryptedKeyXPaths);
		}

		private void InsertEncryptedKeys()
		{
			Cmx inserter = new Cmx();

			xG(75);
			xo(95);
			xi(true);

			inserter.a(((Cmo)this).h());
			inserter.P(outputData.F());

			// Cmx inserts each fragment after the end tag of its XPath; when one XPath is "/" only
			// that fragment is placed.
			inserter.g(this,
						encryptedKeys,
						encryptedKeyXPaths
					   );
		}

		private void DecryptElements()
		{
			Cme decryptor = new Cme();

			N(60);
			((Cmo)this).r(95);
			xi(true);

			decryptor.a(((Cmo)this).h());
			decryptor.z(this);

			// Cme writes back, through xu and xY, the algorithm and key name read from each
			// EncryptedData, so these settings change during decryption.
			decryptor.g(this,
						  encryptedDataList,
						  encryptedKeyList,
						  symmetricKey,
						  decryptionCert
						 );
		}

		protected internal override string ub(oei option)
		{
			// A recognised name returns its current value when option.I() is true, or else stores
			// the new value and returns an empty string. The OAEP-prefixed names share fields with
			// their plain names, and other names go to the base.
			if (option.e("KeyName"))
			{
				if (option.I())
				{
					return Ev();
				}
				xY(option.L());
			}
			else if (option.e("EncryptedKeyXPath"))
			{
				if (option.I())
				{
					return encryptedKeyXPath.F();
				}
				encryptedKeyXPath.I(option.L());
			}
			else if (option.e("RSAHashAlgorithm") || option.e("OAEPRSAHashAlgorithm"))
			{
				if (option.I())
				{
					return a() ?? "";
				}
				P(option.m());
			}
			else if (option.e("MGF1HashAlgorithm") || option.e("OAEPMGF1HashAlgorithm"))
			{
				if (option.I())
				{
					return h() ?? "";
				}
				r(option.m());
			}
			else if (option.e("OAEPParams"))
			{
				if (option.I())
				{
					return K() ?? "";
				}
				J(option.m());
			}
			else
			{
				return base.ub(option);
			}
			return "";
		}
	}
}

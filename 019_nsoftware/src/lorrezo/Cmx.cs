/*
 * Runs a second pass over the encrypted XML that passes every event on and adds the EncryptedKey
 * fragments Cmf collected. Items of encryptedKeys and encryptedKeyXPaths pair up by index. A
 * fragment is sent through qT right after the end tag of its XPath has been passed to the base. qT
 * keeps a copy for the log when h().En() is 3.
 */
namespace lorrezo
{
	/* Summary: Inserts the EncryptedKey elements at their XPaths. */
	internal sealed class Cmx : Cmk
	{
		private CmB consumer;
		private oeo encryptedKeys;
		private oeo encryptedKeyXPaths;
		private owz encryptedXml = new owz();

		public Cmx() : base(null, new object())
		{
		}

		public void g(CmB consumer,
						 oeo encryptedKeys,
						 oeo encryptedKeyXPaths
						)
		{
			this.consumer = consumer;
			this.encryptedKeys = encryptedKeys;
			this.encryptedKeyXPaths = encryptedKeyXPaths;

			owz overview = new owz();

			// Group all the XPaths to the overview.
			for (int i = 0; i < encryptedKeyXPaths.V(); i++)
			{
				if (overview.a() > 0) overview.s(",");
				overview.s(encryptedKeyXPaths.g(i));
			}

			// The XPaths are joined with commas and given to J before h() is called.
			J(overview.F());
			F(2);
			encryptedXml.s();

			K(Gb("Starting to insert EncryptedKeys. XPaths: {0}.", overview.F()));
			GE(0, 0);
			h();
			GE(100, 0);

			K("EncryptedData generated.");
			LogEncryptedXml();
		}

		// Log the XML content with the encrypted keys.
		private void LogEncryptedXml()
		{
			I("Encrypted XML with encrypted keys:");
			I(encryptedXml.F());
			encryptedXml.s();
		}

		protected internal override void wj(int eventType, string text, string prefix, string elementName, string tagText)
		{
			Gj(oeu.aT(text).Length, 0);

			base.wj(eventType, text, prefix, elementName, tagText);

			// When "/" is among the XPaths, only its fragment is placed, after an end tag seen
			// while F() returns 1; fragments for the other XPaths are then not inserted.
			if (encryptedKeyXPaths.h("/") != -1)
			{
				if (eventType == 2
				&& F() == 1)
				{
					string encryptedKey = encryptedKeys.g(encryptedKeyXPaths.h("/"));
					K(Gb("Inserting EncryptedKey at XPath \"/\", content: {0}.", encryptedKey));
					qT(0, encryptedKey);
				}
			}
			else
			{
				if (eventType == 2) // End tag.
				{
					Cur path = Q();
					if (path.K())
					{
						string encryptedKey = encryptedKeys.g(encryptedKeyXPaths.h(e()));
						K(this.m("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", e(), encryptedKey));
						qT(0, encryptedKey);
					}
				}
			}
		}

		protected internal override void Ek()
		{
			base.Ek();
			consumer.Ek();
		}

		protected internal override void qT(int eventType, string text)
		{
			if (((Cmo)this).h() != null && ((Cmo)this).h().En() == 3)
			{
				encryptedXml.s(text);
			}
			consumer.qT(eventType, text);
		}
	}
}

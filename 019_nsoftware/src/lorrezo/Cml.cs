/*
 * Holds one encryption target for Cmf. It has an XPath that may list several paths separated by
 * commas, plus the Id and MIME type written to the EncryptedData. It also has a scope, where 0
 * encrypts the whole element and 1 only its content.
 */
using System;

namespace lorrezo
{
	/// <summary>
	/// Describes one XML element to be encrypted.
	/// </summary>
	internal sealed class Cml : System.ICloneable
	{
		private int scope;

		private owz xPath = new owz();
		private owz encryptedDataId = new owz();
		private owz mimeType = new owz();

		public Cml(string encryptedDataId,
			string xPath,
			int scope,
			string mimeType)
		{
			this.scope = scope;
			this.xPath.I(xPath);
			this.encryptedDataId.I(encryptedDataId);
			this.mimeType.I(mimeType);
		}

		public Cml()
		{
			// Defaults: scope 0 and XPath "/", which Cmf treats as the whole document, with an
			// empty Id and MIME type.
			h();
		}

		public void h()
		{
			this.scope = 0;
			xPath.I("/");
			encryptedDataId.s();
			this.mimeType.s();
		}

		public int c()
		{
			return this.scope;
		}

		public string K()
		{
			return xPath.F();
		}

		public void V(int value)
		{
			this.scope = value;
		}

		public void W(string value)
		{
			xPath.I(value);
		}

		public string P()
		{
			return encryptedDataId.F();
		}

		public void r(string value)
		{
			encryptedDataId.I(value);
		}

		public string r()
		{
			return this.mimeType.F();
		}

		public void c(string value)
		{
			this.mimeType.I(value);
		}

		public object Clone()
		{
			// Copies the values into a new Cml through the constructor.
			Cml newObj = new Cml(encryptedDataId.F(),
										   xPath.F(),
										   this.scope,
										   this.mimeType.F());
			return newObj;
		}
	}
}

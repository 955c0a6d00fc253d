using System.IO;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Pkcs;
using SBXMLCore;
using Xunit;

namespace Tests003
{
	public class XMLEncryptorKeyTransportTests
	{
		static Core.CertificateEntry Entry(Org.BouncyCastle.X509.X509Certificate cert, Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair key)
		{
			byte[] der = cert.GetEncoded();
			var entry = new Core.CertificateEntry(der, 0, der.Length);
			if (key != null) entry.NativeCertificate.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());
			return entry;
		}

		// The unit's decryptor as the XML decryptor engine drives it, the steps after Decrypt's licence check.
		static int Decrypt(string xml, Core.CertificateEntry entry, out SBXMLEnc.TElXMLDecryptor dec)
		{
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "", true);
			dec = new SBXMLEnc.TElXMLDecryptor();
			dec.Load((TElXMLDOMElement)doc.DocumentElement.FindNode("EncryptedData", false));
			dec.KeyEncryptionKeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false) { Certificate = entry.NativeCertificate };
			return dec.InternalDecrypt(doc);
		}

		[Fact]
		public void ElementEncryptedForCertificateWithOaepIsDecryptedWithItsKey()
		{
			var (key, cert) = Pkcs7MessageTests.MakeCert(0x61);
			Core.XmlEncryptor e = new Core.XmlEncryptor(null, null);
			e.SetInputData(Encoding.UTF8.GetBytes("<order xmlns=\"urn:shop\"><card Id=\"c1\">4111 1111</card><item>book</item></order>"));
			e.SetEncryptionCertificate(Entry(cert, null));
			e.SetKeyTransportMethod(1);
			e.SetTargetElement("#c1");
			e.Encrypt();
			string encrypted = new StreamReader(new MemoryStream(e.GetOutputData())).ReadToEnd();
			Assert.Contains("xmlenc#rsa-oaep-mgf1p", encrypted);
			Assert.DoesNotContain("4111", encrypted);

			// The framework's EncryptedXml decrypts the session key with the certificate's key (OAEP), then the element.
			XmlDocument xd = new XmlDocument { PreserveWhitespace = true };
			xd.LoadXml(encrypted);
			EncryptedKey ek = new EncryptedKey();
			ek.LoadXml((XmlElement)xd.GetElementsByTagName("EncryptedKey", EncryptedXml.XmlEncNamespaceUrl)[0]);
			var rsa = Org.BouncyCastle.Security.DotNetUtilities.ToRSA((Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)key.Private);
			EncryptedData ed = new EncryptedData();
			ed.LoadXml((XmlElement)xd.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl)[0]);
			var aes = new System.Security.Cryptography.RijndaelManaged { Key = EncryptedXml.DecryptKey(ek.CipherData.CipherValue, rsa, true) };
			Assert.Contains("4111 1111", Encoding.UTF8.GetString(new EncryptedXml(xd).DecryptData(ed, aes)));

			Assert.Equal(0, Decrypt(encrypted, Entry(cert, key), out var dec));
			Assert.Equal("<card Id=\"c1\">4111 1111</card>", dec.DecryptedNode.OuterXML);

			// Another certificate's key does not decrypt the session key.
			var (otherKey, other) = Pkcs7MessageTests.MakeCert(0x62);
			Assert.Equal(34128, Decrypt(encrypted, Entry(other, otherKey), out dec));
		}

		[Fact]
		public void KeyOnlyEncryptionRunsTwiceOnOneEncryptor()
		{
			var (_, cert) = Pkcs7MessageTests.MakeCert(0x63);
			Core.XmlEncryptor e = new Core.XmlEncryptor(null, null);
			e.SetEncryptionCertificate(Entry(cert, null));
			e.SetConfig("EncryptedKeyOnly", "true");
			e.SetConfig("EncryptedKeyXMLElement", "#k1");
			for (int i = 0; i < 2; i++)
			{
				e.SetInputData(Encoding.UTF8.GetBytes("<order xmlns=\"urn:shop\"><keys Id=\"k1\"></keys><item>book</item></order>"));
				e.Encrypt();
				string encrypted = new StreamReader(new MemoryStream(e.GetOutputData())).ReadToEnd();
				Assert.Contains("EncryptedKey", encrypted);
				Assert.Contains("<item>book</item>", encrypted);
			}
		}
	}
}

using System;
using System.IO;
using SBOfficeBinaryCore;
using SBOfficeCommon;
using SBOfficeXMLCore;
using SBXMLCore;
using static SBOfficeSecurity.__Global;

namespace SBOfficeSecurity
{
	/// <summary>
	/// The agile handler's members absent from the first commit (written from their callers): loading the XML
	/// encryption descriptor and the cipher setter.
	/// </summary>
	public partial class TElOfficeOpenXMLAgileEncryptionHandler
	{
		internal void SetCipherAlgorithm(int Value)
		{
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");
			AgileEncryptionCipherAlgorithmToString(Value);
			FCipherAlgorithm = Value;
			FKeyBits = Value == 28677 ? 128 : Value == 28678 ? 192 : 256;
			FBlockSize = 16;
		}

		/// <summary>
		/// Reads the 4.4 EncryptionInfo body (reserved 0x40 and the XML descriptor): key data, data integrity and
		/// the password key encryptors (other key encryptors are skipped).
		/// </summary>
		protected internal override void LoadFromStream(Stream Stream)
		{
			Reset();
			TElOfficeEncryptionInfoV4 encInfo = new TElOfficeEncryptionInfoV4();
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			TElOfficeXMLEncryption xml = new TElOfficeXMLEncryption();
			try
			{
				encInfo.LoadFromStream(Stream);
				doc.LoadFromStream(new MemoryStream(encInfo.XmlEncryptionDescriptor));
				xml.LoadFromXML(doc.DocumentElement);
				FKeyBits = xml.KeyData.KeyBits;
				FCipherAlgorithm = AgileEncryptionCipherAlgorithmFromString(xml.KeyData.CipherAlgorithm, FKeyBits);
				FBlockSize = xml.KeyData.BlockSize;
				FCipherChaining = AgileEncryptionCipherChainingFromString(xml.KeyData.CipherChaining);
				FHashAlgorithm = AgileEncryptionHashAlgorithmFromString(xml.KeyData.HashAlgorithm);
				FHashSize = xml.KeyData.HashSize;
				FSaltSize = xml.KeyData.SaltSize;
				FSaltValue = xml.KeyData.SaltValue;
				if ((FSaltValue == null ? 0 : FSaltValue.Length) != FSaltSize)
					throw new EElOfficeSecurityError(733451, "Invalid salt size");
				FEncryptedHmacKey = xml.DataIntegrity.EncryptedHmacKey;
				FEncryptedHmacValue = xml.DataIntegrity.EncryptedHmacValue;
				for (int i = 0; i < xml.KeyEncryptors.Count; i++)
				{
					if (!(xml.KeyEncryptors[i] is TElOfficeXMLPasswordKeyEncryptor))
						continue;
					TElOfficeOpenXMLPasswordKeyEncryptor encryptor = new TElOfficeOpenXMLPasswordKeyEncryptor(this);
					encryptor.LoadFromXMLKeyEncryptor(xml.KeyEncryptors[i]);
					FKeyEncryptors.Add(encryptor);
				}
			}
			finally
			{
				xml.Free();
				doc.Free();
				encInfo.Free();
			}
		}
	}
}

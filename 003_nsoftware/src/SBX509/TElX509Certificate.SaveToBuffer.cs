namespace SBX509 {

using System;

using SBBaseClasses;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBSymmetricCrypto;
using SBPKCS7;

/// <summary>
/// A wrapper class for an X.509 certificate.
/// The class should be used to issue certificate requests, export keys and accomplish other tasks.
/// </summary>
/// <remarks><para>
/// The class should be used to handle X.509 certificates: for instance, issue certificate requests, export keys, examine certificate characteristics etc. Typically, the class is instantiated first:
/// </para>
/// <para>
/// <token><link file="clr_certs_conv.xml" topic="UsingMethod">class=SBX509,TElX509Certificate,1</link></token>
/// </para>
/// <para>
/// Then, the most commonly used functions and properties include:
/// </para>
/// <para>
/// <list type="Bullet"><item><b>GetPublicKeyAlgorithm</b> - for instance:<br/><br/>
/// <token><link file="clr_certs_conv.xml" topic="UsingMethod">class=SBX509,TElX509Certificate,11</link></token></item><item><b>PublicKeyLen</b> - returns the public key length in bits. For instance, a value of 1024 for a 1024-bit RSA key.</item><item><b>PrivateKeyExists</b> - usually, there is no point in working with certificates that do not have an associated private key.</item>
///  
/// <item><b>KeyMaterial</b> - the key material. This can be used to export the key into the standardized formats (such as X.509 or PKCS#8), as well as create a representation that can be used with other component function calls. </item>
///  
/// <item><b>LoadFromFileAuto</b> - for instance:
/// <br/><br/>
/// <token><link file="clr_certs_conv.xml" topic="UsingMethod">class=SBX509,TElX509Certificate,31</link></token>
/// </item>
/// <item><b>LoadKeyFromFileAuto</b> - This function is used to load a private key from the specified file.<br/><br/><token><link file="clr_certs_conv.xml" topic="UsingMethod">class=SBX509,TElX509Certificate,34</link></token></item><item><b>SaveToBufferPEM</b> - This function exports the certificate into the PEM format, a de-facto standard on the Internet.<br/><br/><token><link file="clr_certs_conv.xml" topic="UsingMethod">class=SBX509,TElX509Certificate,26</link></token></item><item><b>SaveKeyToBufferPFX</b> - This function exports the key material into the PKCS#12 data structure of the ASN.1 format.<br/><br/><token><link file="clr_certs_conv.xml" topic="UsingMethod">class=SBX509,TElX509Certificate,18</link></token></item>
/// </list>
/// </para>
/// <para>
/// It should be noted that as of v.8.2, the work with smart cards and other Windows Crypto API key sources moved to the <see cref="SBWinCertStorage.TElWinCertStorage">TElWinCertStorage</see> class.
/// </para>
/// </remarks>
public partial class TElX509Certificate : TSBControlBase
{

	/// <summary>
	/// Automatically detects the contents of the file and handles it accordingly.
	/// </summary>
	/// <param name="Filename">
	/// Name of the file.
	/// </param>
	/// <param name="Password">
	/// Password for the file.
	/// </param>
	/// <returns>An integer value that indicates the operation result.</returns>
	/// <remarks> 
	/// Call this method to detect the file contents.
	/// 
	/// Many certificate handling functions return or accept an error code. The return code zero indicates success. A bitwise OR operation of error codes indicates consecutive function calls.
	/// The following list provides a translation of error codes to names, as well as brief explanation of each:
	/// 
	/// <list type="table">
	/// <listheader><description>Constant</description><description>Value</description><description>Description</description></listheader>
	/// <item><description><b>SB_ERROR_OUT_OF_MEMORY</b></description><description>1</description><description>A memory allocation error occurred.</description></item>
	/// <item><description><b>SB_CERT_ERROR_INVALID_VALUE</b></description><description>7960</description><description>One of the parameters filled with an invalid value.</description></item>
	/// <item><description><b>SB_CERT_ERROR_INPUT_INVALID_PROPS</b></description><description>7961</description><description>A call property is invalid.</description></item>
	/// <item><description><b>SB_CERT_ERROR_BLOCK_TOO_SMALL</b></description><description>7956</description><description>The input buffer is too small.</description></item>
	/// </list>
	/// </remarks>
	/// <seealso cref="LoadKeyFromFileAuto"/>
	public int LoadFromFileAuto(string Filename, string Password)
	{
		
		// The file is opened read-only with FileShare.Read, so other readers can still open it
		// while it is being loaded.
		System.IO.FileStream fs = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
		try
		{
			return LoadFromStreamAuto(fs, Password, 0);
		}
		finally
		{
			// The file is closed even if the loader throws on bad content or a wrong password.
			fs.Close();
			object obj = fs;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
	}

	/// <summary>
	/// Automatically loads a private key out of a file with the specified password.
	/// </summary>
	/// <param name="Filename">Name of the file.</param>
	/// <param name="Password">Password for the file.</param>
	/// <returns>An integer value that indicates the operation result. The mapping of codes to names can be found <see cref="LoadFromFileAuto">here</see>.</returns>
	/// <remarks> 
	/// Call this method to automatically loads a private key out of a file with the specified password.
	/// </remarks>
	/// <seealso cref="LoadFromFileAuto"/>
	public int LoadKeyFromFileAuto(string Filename, string Password)
	{
		
		System.IO.FileStream fs = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
		try
		{
			return LoadKeyFromStreamAuto(fs, Password, 0);
		}
		finally
		{
			// The file is closed even if key detection fails or throws.
			fs.Close();
			object obj = fs;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
	}

	/// <summary>
	/// Stores the certificate to the buffer.
	/// </summary>
	/// <param name="Buffer">
	/// Buffer to receive certificate
	/// </param>
	/// <returns>
	/// True on success
	/// </returns>
	/// <remarks>
	/// <para>
	/// The routine stores the certificate to the supplied buffer as an ASN.1 DER-encoded byte array. It can then be imported with the LoadFromBuffer method.
	/// </para>
	/// </remarks>
	public bool SaveToBuffer(out byte[] Buffer)
	{
		
		bool result;
		Buffer = null;
		//AllSize contains the total length of an entire certificate.
		SBUtils.__Global.SetLength(ref Buffer, FAllSize);
		// FAllSize is the total encoded length of the certificate, so the whole encoding is
		// copied.
		SBBufferUtils.__Global.SBMove(FPData, 0, Buffer, 0, FAllSize);
		result = true;
		return result;
	}

	///<summary>
	///<para>Stores the certificate to the buffer.</para>
	///</summary>
	///<param name="Buffer">buffer to store certificate. Must be at least "Size" bytes long.</param>
	///<param name="Size">size of Buffer, on exit contains size needed to save certificate</param>
	///<returns>
	///<para>
	///A <see langword="Boolean" /> value indicating whether or not the certificate was saved successfully.
	///</para>
	///<para>
	///If the method returns <see langword="false" />, <c>Size</c> contains the size needed to save the certificate.
	///</para>
	///</returns>
	public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
	{
		bool result = true;
		// If the capacity is too small, Size receives the full certificate length and nothing is
		// copied.
		if (Size < FAllSize)
		{
			Size = FAllSize;
			result = false;
		}
		else
		{
			Size = FAllSize;
			SBBufferUtils.__Global.SBMove(FPData, 0, Buffer, 0, FAllSize);
		}
		return result;
	}

	/// <summary>
	/// Stores the certificate to the buffer in a specified format with the given password.
	/// </summary>
	/// <param name="Password">Password to use</param>
	/// <param name="Format">A constant indicating the certificate format to be used:
	/// <list type="table">
	/// <listheader><description>Constant</description><description>Value</description><description>Description</description></listheader>
	/// <item><description><b>SB_CERT_FORMAT_DER</b></description><description>1</description><description>DER encoded X.509 certificate.</description></item>
	/// <item><description><b>SB_CERT_FORMAT_PEM</b></description><description>2</description><description>PEM encoded X.509 certificate.</description></item>
	/// <item><description><b>SB_CERT_FORMAT_PFX</b></description><description>3</description><description>PKCS#12 PFX blob.</description></item>
	/// <item><description><b>SB_CERT_FORMAT_SPC</b></description><description>4</description><description>Microsoft SPC blob.</description></item>
	/// </list>
	/// </param>
	/// <returns>
	/// Buffer to receive certificate
	/// </returns>
	/// <remarks>
	/// <para>
	/// Usage of this method is similar to the certificate assignment options - for instance, this method can be used to produce a base64 encoded PEM file in memory.
	/// </para>
	/// </remarks>
	public byte[] SaveToBuffer(string Password, int Format)
	{
		


		byte[] Buffer = default(byte[]);
		int Size;
		switch (Format)
		{
			// Each case measures with Size 0, allocates, writes, then trims to the length reported
			// by the write. Formats 1 and 4 ignore Password.
			case 1: //DER
				Size = 0;
				SaveToBuffer(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveToBuffer(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);

				break;
			case 2: //Base64 text
				Size = 0;
				SaveToBufferPEM(ref Buffer, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveToBufferPEM(ref Buffer, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);

				break;
			case 3: //PKCS#12 container
				Size = 0;
				// The PFX path writes from offset 0 of the buffer.
				SaveToBufferPFX(ref Buffer, 0, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveToBufferPFX(ref Buffer, 0, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);

				break;
			case 4: //Microsoft Software Publisher certificate
				Size = 0;
				SaveToBufferSPC(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveToBufferSPC(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);

				break;
			default:
				// Only the four documented format values are accepted. Any other value throws
				// instead of returning a code.
				throw new EElX509Error("Unsupported certificate format");
		}
		return Buffer;
	}
	///<summary>
	///Stores the key in the specified buffer.
	///</summary>
	///<param name="Buffer">
	///buffer to receive key
	///</param>
	///<returns>
	///try if operation completed successfully
	///</returns>
	///<remarks>
	///Call this method to store a private key in a buffer.
	///</remarks>
	public bool SaveKeyToBuffer(out byte[] Buffer)
	{
		// -1 selects the self-sizing branch of SaveKeyToBuffer, so no size has to be known in
		// advance.
		int Size = -1;
		Buffer = null;
		bool result = SaveKeyToBuffer(ref Buffer, ref Size);
		return result;
	}

	public bool SaveKeyToBuffer(ref byte[] Buffer, ref int Size)
	{
		bool result;
		try
		{
			if (SBUtils.__Global.IsAlive(FKeyMaterial))
			{
				// Size -1 means "allocate for me". Any other value is the caller's capacity: the
				// key is measured first, into a scratch array, and written only if it fits. Either
				// way, Size ends up holding the required length.
				if (Size != -1)
				{
					int i = 0;
					byte[] s = null;
					FKeyMaterial.StoreFormat = FOutputStoreFormat;
					// A null buffer with length 0 only measures the key, so i receives the needed
					// size.
					FKeyMaterial.SaveSecret(ref s, 0, ref i);
					if (i <= Size)
					{
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref i);
						result = true;
					}
					else
						result = false;
					Size = i;
				}
				else
				{
					int i = 0;
					FKeyMaterial.SaveSecret(ref Buffer, 0, ref i);
					// In self-sizing mode the key is measured, the buffer is allocated, the key is
					// written, and the buffer is trimmed to the length actually written.
					SBUtils.__Global.SetLength(ref Buffer, i);
					FKeyMaterial.SaveSecret(ref Buffer, 0, ref i);
					SBUtils.__Global.SetLength(ref Buffer, i);
					Size = i;
					result = true;

				}
			}
			else
				result = false;
		}
		catch (Exception E)
		{
			// The global handler decides whether the exception propagates. If it does not, the
			// call simply reports false.
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in a specified format, optionally encrypting, and using the specified password.
	/// </summary>
	/// <param name="Password">Password to use</param>
	/// <param name="Format">A constant indicating the certificate format to be used:
	/// <list type="table">
	/// <listheader><description>Constant</description><description>Value</description><description>Description</description></listheader>
	/// <item><description><b>SB_KEY_FORMAT_SSLEAY_CLEAR</b></description><description>1</description><description>SSLeay binary key in clear.</description></item>
	/// <item><description><b>SB_KEY_FORMAT_SSLEAY_PEM</b></description><description>2</description><description>SSLeay PEM encoded key.</description></item>
	/// <item><description><b>SB_KEY_FORMAT_MS_PVK</b></description><description>4</description><description>Microsoft strongly encrypted PVK binary key.</description></item>
	/// <item><description><b>SB_KEY_FORMAT_NET</b></description><description>5</description><description>NET XML key.</description></item>
	/// <item><description><b>SB_KEY_FORMAT_PKCS8</b></description><description>6</description><description>PKCS#8 binary key.</description></item>
	/// </list>
	/// </param>
	/// <returns>
	/// Buffer to receive key
	/// </returns>
	/// <remarks>
	/// <para>
	/// Usage of this method is similar to the key assignment options - for instance, this method can be used to produce a base64 encoded PEM file in memory.
	/// </para>
	/// </remarks>
	public byte[] SaveKeyToBuffer(string Password, int Format)
	{
		byte[] Buffer = default(byte[]);
		int Size;
		switch (Format)
		{
			// Same measure, allocate, write, trim sequence as the certificate formats. Formats 1
			// and 5 ignore Password.
			case 1: //SSLeay binary (PKCS#1 for RSA)
				Size = 0;
				SaveKeyToBuffer(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveKeyToBuffer(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);

				break;
			case 2: //Base64 with header
				Size = 0;
				SaveKeyToBufferPEM(ref Buffer, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveKeyToBufferPEM(ref Buffer, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				break;
			case 4: //Microsoft PVK
				Size = 0;
				SaveKeyToBufferPVK(ref Buffer, ref Size, Password, true);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveKeyToBufferPVK(ref Buffer, ref Size, Password, true);
				SBUtils.__Global.SetLength(ref Buffer, Size);

				break;
			case 5: //XML key blob
				Size = 0;
				SaveKeyToBufferNET(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveKeyToBufferNET(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);

				break;
			case 6: //PKCS#8 standard format
				Size = 0;
				SaveKeyToBufferPKCS8(ref Buffer, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				SaveKeyToBufferPKCS8(ref Buffer, ref Size, Password);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				break;
			default:
				// Values 3 and anything above 6 throw.
				throw new EElX509Error("Unsupported private key format");
		}
		return Buffer;
	}

	/// <summary>
	/// Stores the certificate to the buffer in PEM format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection.</param>
	/// <param name="PassPhrase">Password for the certificate in PEM format.</param>
	/// <returns>True on success</returns>
	/// <remarks><para>
	/// Call this method to stora the certificate to the buffer in PEM format.
	/// </para></remarks>
	public bool SaveToBufferPEM(out byte[] Buffer, string PassPhrase)
	{
		int Size = -1;
		Buffer = null;
		bool result = SaveToBufferPEM(ref Buffer, ref Size, PassPhrase);
		return result;
	}

	/// <summary>
	/// Stores the certificate to the buffer in PEM format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection.</param>
	/// <param name="Size">Size of buffer.</param>
	/// <param name="PassPhrase">Password for the certificate in PEM format.</param>
	/// <returns>True on success</returns>
	/// <remarks><para>
	/// Call this method to stora the certificate to the buffer in PEM format.
	/// </para></remarks>
	public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string PassPhrase)
	{
		byte[] plainText = null;
		SBUtils.__Global.SetLength(ref plainText, FAllSize);
		int itemp = FAllSize;
		SaveToBuffer(ref plainText, ref itemp);
		// Encryption is requested only for a non-empty passphrase; a null or empty one gives a
		// plain CERTIFICATE block.
		bool doEncrypt = !SBStrUtils.__Global.StringIsEmpty(PassPhrase);

		int temp = Size;
		bool result = SBPEM.__Global.Encode(plainText, ref Buffer, ref temp, "CERTIFICATE", doEncrypt, PassPhrase);
		Size = temp;

		// The DER copy is released once the PEM encoding has been produced.
		SBUtils.__Global.ReleaseArray(ref plainText);
		return result;
	}

	public bool SaveKeyToBufferPEM(out byte[] Buffer, string PassPhrase)
	{
		Buffer = null;
		byte[] keyBuffer = null;
		// Starting from 0 makes the first call report the needed size. If it stays 0 (for example
		// with no key), Buffer stays null and false is returned.
		int Size = 0;
		bool result = SaveKeyToBufferPEM(ref keyBuffer, ref Size, PassPhrase);
		if (Size > 0)
		{
			SBUtils.__Global.SetLength(ref keyBuffer, Size);
			result = SaveKeyToBufferPEM(ref keyBuffer, ref Size, PassPhrase);
			if (result)
			{
				SBUtils.__Global.SetLength(ref keyBuffer, Size);
				Buffer = keyBuffer;
			}
		}
		return result;
	}

	public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, string PassPhrase)
	{
		int EncryptionAlgorithm;
		// A non-empty passphrase and an empty one select different algorithm identifiers. The mode
		// is always CBC.
		if (!SBStrUtils.__Global.StringIsEmpty(PassPhrase))
		{
			EncryptionAlgorithm = 28677;
		}
		else
		{
			EncryptionAlgorithm = 28682;
		}
		bool result = SaveKeyToBufferPEM(ref Buffer, ref Size, EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, PassPhrase);
		return result;
	}

	public bool SaveKeyToBufferPEM (ref byte[] Buffer, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
	{
		byte[] keyBuffer = null;
		int Size = 0;
		// Same two-pass sizing as above, but with an explicit algorithm and mode. Buffer is
		// assigned only when the second pass succeeds.
		bool result = SaveKeyToBufferPEM(ref keyBuffer, ref Size, EncryptionAlgorithm, EncryptionMode, PassPhrase);
		if (Size > 0) {
			SBUtils.__Global.SetLength(ref keyBuffer, Size);
			result = SaveKeyToBufferPEM(ref keyBuffer, ref Size, EncryptionAlgorithm, EncryptionMode, PassPhrase);
			if (result) {
				SBUtils.__Global.SetLength(ref keyBuffer, Size);
				Buffer = keyBuffer;
			}
		}
		return result;
	}

	public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
	{
		byte[] plainText = null;
		byte[] header;
		int plainTextSize;
		int headerSize;
		int l;
		byte[] encoded = null;
		bool result;

		plainTextSize = 0;
		SBUtils.__Global.SetLength(ref plainText, 0);
		SaveKeyToBuffer(ref plainText, ref plainTextSize);
		SBUtils.__Global.SetLength(ref plainText, plainTextSize);
		SaveKeyToBuffer(ref plainText, ref plainTextSize);

		// With no key material the key length stays 0. The method then reports Size 0 and fails
		// without encoding anything.
		if (plainTextSize == 0)
		{
			Size = 0;
			return false;
		}

		header = SBUtils.__Global.EmptyArray();
		// The EC PARAMETERS block is prepended only when it is switched on, the key is EC and a
		// curve OID is present. The OID is encoded with tag 6, the ASN.1 OBJECT IDENTIFIER tag,
		// then base64-encoded between its begin and end lines.
		if (FSaveECParameters && (KeyMaterial is TElECKeyMaterial) && (((TElECKeyMaterial)KeyMaterial).CurveOID != null) && (((TElECKeyMaterial)KeyMaterial).CurveOID.Length > 0))
		{
			header = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBX509Ext.__Global.PEM_EC_PARAMETERS_BEGIN_LINE, (byte[])SBConstants.__Global.CRLFByteArray,
				SBStrUtils.__Global.StrToUTF8(SBEncoding.__Global.Base64EncodeArray(SBASN1Tree.__Global.FormatAttributeValue(6, ((TElECKeyMaterial)KeyMaterial).CurveOID), true)), (byte[])SBConstants.__Global.CRLFByteArray,
				(byte[])SBX509Ext.__Global.PEM_EC_PARAMETERS_END_LINE, (byte[])SBConstants.__Global.CRLFByteArray });
		}
		if (header != null)
			headerSize = header.Length;
		else
			headerSize = 0;

		// The PEM body gets whatever room is left after the optional EC parameters block. On
		// return, l holds the body length the encoder wrote or needs.
		l = Size - headerSize;
		string dataHeader;
		// Algorithms 0, 11 and 12 all share the RSA label. Any algorithm not listed falls back to
		// the generic label.
		if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 0 || FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 11 || FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 12)
			dataHeader = "RSA PRIVATE KEY";
		else if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 4)
			dataHeader = "DSA PRIVATE KEY";
		else if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 6)
			dataHeader = "DH PRIVATE KEY";
		else if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 21)
			dataHeader = "EC PRIVATE KEY";
		else
			dataHeader = "PRIVATE KEY"; // PKCS#8

		SBUtils.__Global.SetLength(ref encoded, l);
		result = SBPEM.__Global.EncodeEx(plainText, ref encoded, ref l, dataHeader, EncryptionAlgorithm, EncryptionMode, PassPhrase);

		// Nothing is copied unless the encoder succeeded and produced output. The header always
		// goes first, and the body starts at offset headerSize.
		if (result && l > 0)
		{
			if (headerSize > 0)
			{
				SBBufferUtils.__Global.SBMove(header, 0, Buffer, 0, headerSize);
			}
			SBBufferUtils.__Global.SBMove(encoded, 0, Buffer, headerSize, l);
		}
		// The reported size always counts the header as well as the body, on success and on
		// failure. Callers resize to this value before their second pass. For example, a 58-byte
		// header and a 1700-byte body give 1758.
		Size = l + headerSize;
		return result;
	}

	public int SaveToBufferPFX(out byte[] Buffer, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
	{
		int Size = 0;
		int result;
		Buffer = null;
		// A 4096-byte array is allocated, but Size is passed as 0, so the first call normally
		// reports 7956 with the required size. Only a 7956 result triggers the resize and retry. A
		// result of 0 trims the buffer, and any other code is returned with the buffer untrimmed.
		SBUtils.__Global.SetLength(ref Buffer, 0x1000);
		result = SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
		switch (result)
		{
			case 7956:
				SBUtils.__Global.SetLength(ref Buffer, Size);
				result = SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
				break;
			case 0:
				SBUtils.__Global.SetLength(ref Buffer, Size);
				break;
		}
		return result;
	}

	/// <summary>
	/// Stores the certificate to the buffer in PKCS#12 PFX format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>.
	/// <param name="Size">Size of buffer.</param>
	/// <param name="Password">Password for PKCS#12 PFX format.</param>
	/// <param name="KeyEncryptionAlgorithm">Key encryption algorithm.</param>
	/// <param name="CertEncryptionAlgorithm">Certificate encryption algorithm.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="PFX Format"]/*' /></remarks>
	public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
	{
		int result = SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, 28679, 28929);
		return result;
	}

	/// <summary>
	/// Stores the certificate to the buffer in PKCS#12 PFX format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>.
	/// <param name="Size">Size of buffer.</param>
	/// <param name="Password">Password for PKCS#12 PFX format.</param>
	/// <param name="KeyEncryptionAlgorithm">Pre-encryption algorithm for key.</param>
	/// <param name="CertEncryptionAlgorithm">Pre-encryption algorithm for certificate.</param>
	/// <param name="PBESEncryptionAlgorithm">Encryption algorithm.</param>
	/// <param name="PBESHashAlgorithm">Hashing algorithm.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="PFX Format"]/*' /></remarks>
	public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password, int KeyEncryptionAlgorithm,
		int CertEncryptionAlgorithm,
		int PBESEncryptionAlgorithm, int PBESHashAlgorithm)
	{
		if (SBUtils.__Global.IsAlive(FKeyMaterial))
		{
			// The key is packed in raw form inside the PKCS#12 container. This store format
			// remains set on FKeyMaterial after the call returns.
			FKeyMaterial.StoreFormat = SBPublicKeyCrypto.TSBKeyStoreFormat.ksfRaw;
		}
		SBPKCS12.TElPKCS12Message message = new SBPKCS12.TElPKCS12Message();
		// The iteration count is fixed here and cannot be chosen by callers of these overloads.
		message.Iterations = 2048;
		message.KeyEncryptionAlgorithm = KeyEncryptionAlgorithm;
		message.CertEncryptionAlgorithm = CertEncryptionAlgorithm;
		message.PBES2EncryptionAlgorithm = PBESEncryptionAlgorithm;
		message.PBES2HashAlgorithm = PBESHashAlgorithm;
		message.CryptoProviderManager = FCryptoProviderManager;
		message.Password = Password;
		try
		{
			// ExportKey decides whether the private key goes into the container alongside the
			// certificate.
			message.Certificates.Add(this, ExportKey);
			int result = message.SaveToBuffer(ref Buffer, ref Size);
			return result;
		}
		finally
		{
			// The message is freed even if adding the certificate or saving it throws.
			object obj = message;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
	}

	/// <summary>
	/// Stores the certificate to the buffer in PKCS#12 PFX format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="StartIndex">Index to start writing at.</param>
	/// <param name="Size">Size of buffer. On success, contains size written, else contains size needed for this buffer.</param>
	/// <param name="Password">Password for PKCS#12 PFX format.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="PFX Format"]/*' /></remarks>
	public int SaveToBufferPFX(ref byte[] Buffer, int StartIndex, ref int Size, string Password)
	{
		byte[] pfxResult;
		// The whole PFX is built in a temporary array first, then copied to StartIndex. On 7956,
		// Size holds the full blob length. On any other failure, Size is left unchanged.
		int result = SaveToBufferPFX(out pfxResult, Password, 29187, 29189);

		 if (result == 0)
		 {
			 int bufferSize = 0;
			 if (pfxResult != null)
				 bufferSize = pfxResult.Length;
			 if (bufferSize > Size)
			 {
				 Size = (pfxResult != null) ? pfxResult.Length : 0;
				 result = 7956;
			 }
			 else
			 {
				 Size = (pfxResult != null) ? pfxResult.Length : 0;
				 SBBufferUtils.__Global.SBMove(pfxResult, 0, Buffer, StartIndex, Size);
			 }
		 }
		 // The temporary PFX bytes are released on every path, including the too-small one.
		 SBUtils.__Global.ReleaseArray(ref pfxResult);
		 return result;
	}

	/// <summary>
	/// Stores the certificate to the buffer in SoftWare Publisher Certificate format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="SPC Format"]/*' /></remarks>
	public int SaveToBufferSPC(out byte[] Buffer)
	{
		int Size = 0;
		Buffer = null;
		SaveToBufferSPC(ref Buffer, ref Size);
		SBUtils.__Global.SetLength(ref Buffer, Size);
		int result = SaveToBufferSPC(ref Buffer, ref Size);
		SBUtils.__Global.SetLength(ref Buffer, Size);
		return result;
	}

	/// <summary>
	/// Stores the certificate to the buffer in SoftWare Publisher Certificate format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="Size">Size of buffer.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks>
	/// Call this method to store the certificate in a buffer in the SoftWare Publisher Certificate (SPC) format.
	/// </remarks>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="SPC Format"]/*' /></remarks>
	public int SaveToBufferSPC(ref byte[] Buffer, ref int Size)
	{
		int result;
		TElPKCS7Message message = new TElPKCS7Message();
		try
		{
			// The container is signed data holding only this certificate, with version 1.
			message.ContentType = TSBPKCS7ContentType.ctSignedData;
			message.SignedData.Version = 1;
			message.SignedData.Certificates.Add(this, true);
			// Every failure from the message is reported as the single code 20487, so a too-small
			// buffer cannot be told apart from other errors.
			if (message.SaveToBuffer(ref Buffer, ref Size))
				result = 0;
			else
				result = 20487;
		}
		finally
		{
			object obj = message;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in Microsoft Key BLOB format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="MSKB Format"]/*' /></remarks>
	public int SaveKeyToBufferMS(out byte[] Buffer)
	{
		int Size = -1;
		Buffer = null;
		int result = SaveKeyToBufferMS(ref Buffer, ref Size);
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in Microsoft Key BLOB format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="Size">Size of buffer.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="MSKB Format"]/*' /></remarks>
	public int SaveKeyToBufferMS(ref byte[] Buffer, ref int Size)
	{
		byte[] key = null;
		int result;
		try
		{
			if (!SaveKeyToBuffer(out key))
			{
				result = 8453;
				return result;
			}
			bool saved;
			// itemp keeps the caller's capacity, because WriteMSKeyBlob overwrites Size. If the
			// reported size grew past that capacity the result is 8452, otherwise 8450, so a size
			// shortfall can be told apart from other failures.
			int itemp = Size;
			// Only algorithms 0 and 4 have a blob type here, 1 and 2 respectively. All others give
			// 8454.
			if (PublicKeyAlgorithm == 0)
			{
				saved = SBMSKeyBlob.__Global.WriteMSKeyBlob(key, ref Buffer, ref Size, 1);
			}
			else if (PublicKeyAlgorithm == 4)
			{
				saved = SBMSKeyBlob.__Global.WriteMSKeyBlob(key, ref Buffer, ref Size, 2);
			}
			else
			{
				result = 8454;
				return result;
			}
			if (saved)
			{
				result = 0;
			}
			else
			{
				if (itemp < Size)
					result = 8452;
				else
					result = 8450;
			}
		}
		finally {
			// The clear key bytes are released even on the early returns above.
			SBUtils.__Global.ReleaseArray(ref key);
		}
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in Microsoft .NET format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <returns>A result code.</returns>
	/// <remarks>
	/// <para>
	/// This member always returns -1.
	/// </para>
	/// </remarks>
	public int SaveKeyToBufferNET(out byte[] Buffer)
	{
		Buffer = null;
		int result = -1;
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in Microsoft .NET format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="Size">Size of buffer.</param>
	/// <returns>A result code.</returns>
	/// <remarks>
	/// <para>
	/// This member always returns -1.
	/// </para>
	/// </remarks>
	public int SaveKeyToBufferNET(ref byte[] Buffer, ref int Size)
	{
		int result = -1;
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in PVK format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="UseStrongEncryption">Indicates whether to use the 128-bit RC4 encryption or not.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="PVK Format"]/*' /></remarks>
	public int SaveKeyToBufferPVK(out byte[] Buffer, string Password, bool UseStrongEncryption = true)
	{
		int Size = 0;
		int result;
		Buffer = null;
		SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
		SBUtils.__Global.SetLength(ref Buffer, Size);
		result = SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
		SBUtils.__Global.SetLength(ref Buffer, Size);
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in PVK format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="Size">Size of buffer.</param>
	/// <param name="UseStrongEncryption">Indicates whether to use the 128-bit RC4 encryption or not.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="PVK Format"]/*' /></remarks>
	public int SaveKeyToBufferPVK(ref byte[] Buffer, ref int Size, string Password, bool UseStrongEncryption = true)
	{
		byte[] key = null;
		byte[] blob = null;
		int keySize;
		int keyLen;
		byte pubKeyAlg;
		byte[] salt = null;
		byte[] encBuffer = null;
		TPVKHeader Header = default(TPVKHeader);
		int result;
		keySize = 0;
		// This first call runs with keySize 0, so it only measures the key. A zero length or a
		// missing private key stops the export with 20483.
		SaveKeyToBuffer(ref key, ref keySize);
		if ((keySize == 0) || (!PrivateKeyExists))
		{
			result = 20483;
			return result;
		}
		SBUtils.__Global.SetLength(ref key, keySize);
		if (!SaveKeyToBuffer(ref key, ref keySize))
		{
			result = 20483;
			return result;
		}
		SBUtils.__Global.SetLength(ref key, keySize);

		if (PublicKeyAlgorithm == 0)
		{
			pubKeyAlg = 1;
		}
		else if (PublicKeyAlgorithm == 4)
		{
			pubKeyAlg = 2;
		}
		else
		{
			result = 20484;
			return result;
		}

		keyLen = 0;
		SBMSKeyBlob.__Global.WriteMSKeyBlob(key, ref blob, ref keyLen, pubKeyAlg);
		SBUtils.__Global.SetLength(ref blob, keyLen);
		if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(key, ref blob, ref keyLen, pubKeyAlg))
		{
			result = 20485;
			return result;
		}

		// Encryption keeps the first 8 blob bytes in clear, so a shorter blob cannot be laid out.
		if (keyLen < 8)
		{
			result = 20492;
			return result;
		}
		if (!SBStrUtils.__Global.StringIsEmpty(Password))
		{
			// kind of encrypted PVK
			if (Size < (keyLen + 16 + 24))
			{
				result = 20487;
				Size = keyLen + 16 + 24;
				return result;
			}
			salt = GenerateRandomBlock();

			// UseStrongEncryption is passed inverted, so true gives false to the derivation's
			// third parameter.
			byte[] encKey = __Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), salt, !UseStrongEncryption);


			// Only the blob bytes after the first 8 are encrypted; the first 8 stay in clear. That
			// is why blobs shorter than 8 bytes are rejected above.
			SBUtils.__Global.SetLength(ref encBuffer, keyLen - 8);
			SBBufferUtils.__Global.SBMove(blob, 8, encBuffer, 0, (encBuffer != null) ? encBuffer.Length : 0);
			TransformRc4(encKey, ref encBuffer);
			SBBufferUtils.__Global.SBMove(encBuffer, 0, blob, 8, keyLen - 8);

			Header.encrypted = 1;
			Header.saltlen = 16;
		}
		else
		{
			// kind of unencrypted PVK
			if (Size < (keyLen + 24))
			{
				result = 20487;
				Size = keyLen + 24;
				return result;
			}
			Header.encrypted = 0;
			Header.saltlen = 0;
		}
		Header.magic = 0xB0B5F11E;
		Header.reserved = 0;
		if (pubKeyAlg == 1)
		{
			// keytype mirrors the blob type chosen above: 1 for algorithm 0 and 2 for algorithm 4.
			Header.keytype = 1;
		}
		else
		{
			Header.keytype = 2;
		}
		Header.keylen = (uint)keyLen;

		SBBufferUtils.__Global.SBMove(__Global.PVKHeaderToByteArray(Header), 0, Buffer, 0, 24);
		// The salt goes straight after the 24-byte header. When the key is not encrypted, saltlen
		// is 0, so the null salt array is never read.
		SBBufferUtils.__Global.SBMove(salt, 0, Buffer, 24, Convert.ToInt32(Header.saltlen));
		SBBufferUtils.__Global.SBMove(blob, 0, Buffer, 24 + Convert.ToInt32(Header.saltlen), keyLen);

		// The total is header + salt + blob. With the 596-byte example that is 636 encrypted or
		// 620 in clear.
		Size = 24 + Convert.ToInt32(Header.saltlen) + keyLen;

		result = 0;
		return result;
	}

	/// <summary>
	/// Stores the private key to the buffer in the PKCS#8 format.
	/// </summary>
	/// <param name="Password">Password to store the key.</param>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="PKCS#8 Format"]/*' /></remarks>
	public int SaveKeyToBufferPKCS8(out byte[] Buffer, string Password)
	{
		int Size = 0;
		int result;
		Buffer = null;
		// A null password is passed as an empty string to both passes.
		SaveKeyToBufferPKCS8(ref Buffer, ref Size, Password ?? "");
		SBUtils.__Global.SetLength(ref Buffer, Size);
		result = SaveKeyToBufferPKCS8(ref Buffer, ref Size, Password ?? "");
		SBUtils.__Global.SetLength(ref Buffer, Size);
		return result;

	}

	/// <summary>
	/// Stores the private key to the buffer in the PKCS#8 format.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="Size">Size of buffer.</param>
	/// <param name="Password">Password to store the key.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	/// <remarks><include file="doc_more.xml" path='docs/more-info[@more-info="PKCS#8 Format"]/*' /></remarks>
	public int SaveKeyToBufferPKCS8(ref byte[] Buffer, ref int Size, string Password)
	{
		SBPKCS8.TElPKCS8PrivateKey prKey;
		int result;
		int keySize;
		byte[] key = null;
		prKey = new SBPKCS8.TElPKCS8PrivateKey();
		try
		{
			keySize = 0;
			SaveKeyToBuffer(ref key, ref keySize);
			SBUtils.__Global.SetLength(ref key, keySize);
			SaveKeyToBuffer(ref key, ref keySize);
			SBUtils.__Global.SetLength(ref key, keySize);

			// The PKCS#8 structure takes its algorithm OID from the certificate's public key
			// algorithm identifier. The key bytes come from SaveKeyToBuffer in the current store
			// format.
			prKey.KeyAlgorithm = PublicKeyAlgorithmIdentifier.AlgorithmOID;
			prKey.KeyMaterial = key;
			result = prKey.SaveToBuffer(Buffer, 0, ref Size, Password, false);
			SBUtils.__Global.ReleaseArray(ref key);
		}
		finally
		{
			// prKey is freed even if measuring or saving the key throws.
			object obj = prKey;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
		return result;
	}

	/// <summary>
	/// Stores the secret key value to the buffer.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	public bool SaveKeyValueToBuffer(out byte[] Buffer)
	{
		int Size = 0;
		Buffer = null;
		// The array has 4096 bytes, but Size is 0. So the first call fails for any non-empty value
		// and reports the length, which drives the resize and retry.
		SBUtils.__Global.SetLength(ref Buffer, 0x1000);
		bool result = SaveKeyValueToBuffer(ref Buffer, ref Size);
		if (!result)
		{
			SBUtils.__Global.SetLength(ref Buffer, Size);
			result = SaveKeyValueToBuffer(ref Buffer, ref Size);
		}
		else if (result)
		{
			SBUtils.__Global.SetLength(ref Buffer, Size);
		}
		return result;
	}

	/// <summary>
	/// Stores the secret key value to the buffer.
	/// </summary>
	/// <param name="Buffer">Pointer to a mutable binary string collection</param>
	/// <param name="Size">Size of buffer.</param>
	/// <returns><include file="docs.xml" path='docs/return-result/value[@value="SuccessCodes"]'/></returns>
	public bool SaveKeyValueToBuffer(ref byte[] Buffer, ref int Size)
	{
		byte[] Value = null;
		if (!SBUtils.__Global.IsAlive(FKeyMaterial))
		{
			return false;
		}
		SBUtils.__Global.SetLength(ref Value, 0);
		// The key material must be of the type matching PublicKeyAlgorithm. With the "as" casts, a
		// mismatch gives null and the property access throws NullReferenceException.
		switch (PublicKeyAlgorithm)
		{
			case 0:
				Value = (FKeyMaterial as TElRSAKeyMaterial).PrivateExponent;
				break;
			case 4:
				Value = (FKeyMaterial as TElDSAKeyMaterial).X;
				break;
			case 6:
				Value = (FKeyMaterial as TElDHKeyMaterial).X;
				break;
			case 21:
				Value = (FKeyMaterial as TElECKeyMaterial).D;
				break;
			case 23:
				// GOST values are byte-reversed before output, unlike the other algorithms.
				Value = SBBufferUtils.__Global.GetReverseByteArray((FKeyMaterial as TElGOST94KeyMaterial).X);
				break;
			case 24:
				Value = SBBufferUtils.__Global.GetReverseByteArray((FKeyMaterial as TElGOST2001KeyMaterial).D);
				break;
			default:
				// For an unsupported algorithm the value is empty. The call then succeeds with
				// Size 0 for any non-negative capacity.
				Value = SBUtils.__Global.EmptyArray();
				break;
		}
		// If the value fits, it is copied and Size becomes its length. Otherwise Size reports the
		// length needed and false is returned.
		if (Size >= ((Value != null) ? Value.Length : 0))
		{
			Size = (Value != null) ? Value.Length : 0;
			SBBufferUtils.__Global.SBMove(Value, 0, Buffer, 0, Size);
			return true;
		}
		else
		{
			Size = (Value != null) ? Value.Length : 0;
			return false;
		}
	}

	/// <summary>
	/// Stores the certificate to the stream.
	/// </summary>
	/// <param name="Stream">Stream to store certificate in.</param>
	/// <remarks>
	/// This method stores the certificate in the given stream in DER format.
	/// It can then be imported with the LoadFromStream method.
	/// </remarks>
	public void SaveToStream(System.IO.Stream Stream)
	{
		byte[] buf = null;
		int actualSize = 0;
		SaveToBuffer(ref buf, ref actualSize);
		SBUtils.__Global.SetLength(ref buf, actualSize);
		SaveToBuffer(ref buf, ref actualSize);
		SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
	}

	/// <summary>
	/// Stores the key material to the stream.
	/// </summary>
	/// <param name="Stream">Stream to store the key.</param>
	public void SaveKeyToStream(System.IO.Stream Stream)
	{
		byte[] buf = null;

		// Size starts at 0, not -1, so the first call takes the measuring branch and only reports
		// the length.
		int actualSize = 0;
		SBUtils.__Global.SetLength(ref buf, actualSize);
		SaveKeyToBuffer(ref buf, ref actualSize);
		SBUtils.__Global.SetLength(ref buf, actualSize);
		SaveKeyToBuffer(ref buf, ref actualSize);

		SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
		SBUtils.__Global.ReleaseArray(ref buf);
	}
	/// <summary>
	/// Stores the certificate to the stream in PEM format.
	/// </summary>
	/// <param name="Stream">Stream to store certificate in PEM format.</param>
	/// <param name="PassPhrase">Password for the certificate in PEM format.</param>
	/// <remarks>
	/// This method stores the certificate in the given stream in PEM format.
	/// It can then be imported with the LoadFromStreamPEM method.
	/// </remarks>
	public void SaveToStreamPEM(System.IO.Stream Stream, string PassPhrase)
	{
		byte[] buf = null;
		// A single pass, sized by estimate. Base64 grows data by about 4/3 plus line breaks and
		// armour lines, so four times the DER size leaves room. For example, 1200 DER bytes become
		// about 1600 characters, against 4800 reserved.
		SBUtils.__Global.SetLength(ref buf, FAllSize * 4/*big reserve*/);
		int actualSize = (buf != null) ? buf.Length : 0;
		SaveToBufferPEM(ref buf, ref actualSize, PassPhrase);
		SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
		SBUtils.__Global.ReleaseArray(ref buf);
	}

	/// <summary>
	/// Stores the private key to the stream in PEM format.
	/// </summary>
	/// <param name="Stream">Stream to store the key in.</param>
	/// <param name="PassPhrase">Password for the key in PEM format.</param>
	public void SaveKeyToStreamPEM(System.IO.Stream Stream, string PassPhrase)
	{
		byte[] buf = null;
		int actualSize = 0;

		SBUtils.__Global.SetLength(ref buf, actualSize);
		// The first pass with an empty buffer only reports the total size, including any EC
		// parameters block. The second pass writes.
		SaveKeyToBufferPEM(ref buf, ref actualSize, PassPhrase);
		SBUtils.__Global.SetLength(ref buf, actualSize);
		SaveKeyToBufferPEM(ref buf, ref actualSize, PassPhrase);

		SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
		SBUtils.__Global.ReleaseArray(ref buf);
	}

	public void SaveKeyToStreamPEM(System.IO.Stream Stream, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
	{
		byte[] buf = null;
		int actualSize = 0;

		SBUtils.__Global.SetLength(ref buf, actualSize);
		SaveKeyToBufferPEM(ref buf, ref actualSize, EncryptionAlgorithm, EncryptionMode, PassPhrase);
		SBUtils.__Global.SetLength(ref buf, actualSize);
		SaveKeyToBufferPEM(ref buf, ref actualSize, EncryptionAlgorithm, EncryptionMode, PassPhrase);

		SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
		SBUtils.__Global.ReleaseArray(ref buf);
	}

	public int SaveToStreamPFX(System.IO.Stream Stream, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
	{
		int result = SaveToStreamPFX(Stream, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, 28679, 28929);
		return result;
	}

	public int SaveToStreamPFX(System.IO.Stream Stream, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm, int PBESEncryptionAlgorithm, int PBESHashAlgorithm)
	{
		byte[] buf = null;
		int actualSize = 0;

		SBUtils.__Global.SetLength(ref buf, 0);
		SaveToBufferPFX(ref buf, ref actualSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, PBESEncryptionAlgorithm, PBESHashAlgorithm);
		SBUtils.__Global.SetLength(ref buf, actualSize);
		int result = SaveToBufferPFX(ref buf, ref actualSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, PBESEncryptionAlgorithm, PBESHashAlgorithm);
		// The stream is written only when the PFX was produced. Otherwise the error code is
		// returned and the stream is left untouched.
		if (result == 0)
		{
			SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
		}
		SBUtils.__Global.ReleaseArray(ref buf);
		return result;
	}

	public int SaveToStreamPFX(System.IO.Stream Stream, string Password)
	{
		int result = SaveToStreamPFX(Stream, Password, 29187, 29189);
		return result;
	}

	public int SaveToStreamSPC(System.IO.Stream Stream)
	{
		byte[] buf = null;
		int actualSize = 0;

		SaveToBufferSPC(ref buf, ref actualSize);
		SBUtils.__Global.SetLength(ref buf, actualSize);
		int result = SaveToBufferSPC(ref buf, ref actualSize);
		// Only a successful second pass writes to the stream.
		if (result == 0)
		{
			SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
		}
		SBUtils.__Global.ReleaseArray(ref buf);
		return result;
	}

	public int SaveKeyToStreamMS(System.IO.Stream Stream)
	{
		byte[] buf = null;
		int actualSize = 0;

		SaveKeyToBufferMS(ref buf, ref actualSize);
		SBUtils.__Global.SetLength(ref buf, actualSize);
		int result = SaveKeyToBufferMS(ref buf, ref actualSize);
		// Only a successful second pass writes to the stream. A key type without an MS blob leaves
		// the stream untouched.
		if (result == 0)
		{
			SBStreams.__Global.StreamWrite(Stream, buf, 0, actualSize);
		}
		SBUtils.__Global.ReleaseArray(ref buf);
		return result;
	}

	public int SaveKeyToStreamNET(System.IO.Stream Stream, string Password)
	{
		int result = -1;
		return result;
	}

} // TElX509Certificate
} // SBX509

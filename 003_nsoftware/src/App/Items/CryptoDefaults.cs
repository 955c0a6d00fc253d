/*
 * Default encoding, cipher and hash names as string constants.
 */
namespace App.Items
{
	public class CryptoDefaults
	{
		public const string Utf8Encoding = "utf-8";
		public const string DefaultCipherName = "AES128";
		public const string DefaultHashName = "SHA256";
	}
}

// Minimal declaration: the members of the CryptoKeyManager engine that Core.SshKeyManager (KeyMaterial, ExportKeyBytes) and
// CryptoKeyStorage's engine Core.Pkcs11KeyStorage (ImportKeyBytes/FromFile/FromStream) name. The first-commit Core/CryptoKeyManager2.cs
// (3,480 lines, the CryptoKeyManager component's engine) stays out of the build: its key-property members name ~35 members absent from
// the DH/ElGamal/GOST/SRP/DSA key materials. The import members follow its code for RSA and EC keys (PEM, DER, PKCS#8); other
// algorithms, JWK and export raise "unsupported".
namespace Core
{
	public class CryptoKeyManager2 : ProviderSettings
	{
		public CryptoKeyManager2(object owner, object context) : base(owner, context)
		{
		}

		public CryptoKey2 KeyMaterial { get; set; }

		protected internal void LoadRsaKey(byte[] data, int keyType, string password)
		{
			SBPublicKeyCrypto.TElRSAKeyMaterial key = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			int length = data != null ? data.Length : 0;
			key.Passphrase = password ?? "";
			bool loaded;
			switch (keyType)
			{
				case 1:
					loaded = false;
					try
					{
						key.LoadPublic(data, 0, length);
						loaded = true;
					}
					catch (System.Exception) { }
					if (!loaded)
					{
						key.RawPublicKey = !key.RawPublicKey;
						key.LoadPublic(data, 0, length);
					}
					break;
				case 2:
					key.LoadSecret(data, 0, length);
					break;
				default:
					loaded = false;
					try
					{
						key.LoadSecret(data, 0, length);
						loaded = true;
					}
					catch (System.Exception) { }
					if (!loaded)
					{
						try
						{
							key.LoadPublic(data, 0, length);
							loaded = true;
						}
						catch (System.Exception) { }
						if (!loaded)
						{
							key.RawPublicKey = !key.RawPublicKey;
							key.LoadPublic(data, 0, length);
						}
					}
					break;
			}
			AssignKey(key);
		}

		protected internal void LoadEcKey(byte[] data, string curve, int keyType, string password)
		{
			SBPublicKeyCrypto.TElECKeyMaterial key = new SBPublicKeyCrypto.TElECKeyMaterial();
			int length = data != null ? data.Length : 0;
			key.Passphrase = password ?? "";
			key.Curve = CryptoHelpers.FindEcCurveId(curve);
			switch (keyType)
			{
				case 1:
					key.LoadPublic(data, 0, length);
					break;
				case 2:
					for (int attempt = 0; attempt <= 1; attempt++)
					{
						key.UseStandardFormat = (attempt == 0);
						try
						{
							key.LoadSecret(data, 0, length);
							break;
						}
						catch (System.Exception)
						{
							if (attempt == 1)
								throw;
						}
					}
					break;
				default:
					bool loaded = true;
					try
					{
						key.LoadSecret(data, 0, length);
					}
					catch (System.Exception)
					{
						loaded = false;
					}
					if (!loaded)
						key.LoadPublic(data, 0, length);
					break;
			}
			AssignKey(key);
		}

		void AssignKey(SBCustomCrypto.TElKeyMaterial key)
		{
			if (KeyMaterial == null)
				KeyMaterial = new CryptoKey2();
			KeyMaterial.AssignKey(key);
		}

		// Format 3 (PEM) and PEM data in the default format: by algorithm name, or RSA then EC when none is named.
		protected internal void ImportKeyByAlgorithm(byte[] data, string algorithm, string curve, int keyType, string password)
		{
			int algorithmId = CryptoHelpers.GetPublicKeyAlgorithmId(algorithm);
			if (algorithmId == 29697)
				LoadRsaKey(data, keyType, password);
			else if ((algorithmId == 29702) || (algorithmId == 29701) || (algorithmId == 29705))
				LoadEcKey(data, curve, keyType, password);
			else if (SBStrUtils.__Global.StringIsEmpty(algorithm))
			{
				try
				{
					LoadRsaKey(data, keyType, password);
					return;
				}
				catch (System.Exception) { }
				try
				{
					LoadEcKey(data, curve, keyType, password);
					return;
				}
				catch (System.Exception) { }
				ValueUtilities.ThrowWithCode(1048580, "Invalid key data");
			}
			else
				ValueUtilities.ThrowWithCode(1048580, "Unsupported key algorithm");
		}

		public void ImportKeyBytes(byte[] data, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
		{
			// Format 4 is JWK (Pkcs11KeyStorage tries it as a key set first); 2, 3 and the default go to the RSA/EC loaders.
			if (format == 4)
				ValueUtilities.ThrowWithCode(1048577, "Unsupported operation: the CryptoKeyManager engine is not built");
			try
			{
				ImportKeyByAlgorithm(data, algorithm, curve, keyType, password);
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to import a key");
			}
		}

		public void ImportKeyFromFile(string fileName, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
		{
			System.IO.Stream stream = ValueUtilities.OpenFileRead(fileName);
			try
			{
				ImportKeyFromStream(stream, format, algorithm, curve, schemeParams, keyType, password);
			}
			finally
			{
				object disposable = stream;
				ValueUtilities.DisposeAndNull(ref disposable);
			}
		}

		public void ImportKeyFromStream(System.IO.Stream stream, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
		{
			ImportKeyBytes(SBStreams.__Global.StreamReadAllFromCurrentPosition(stream), format, algorithm, curve, schemeParams, keyType, password);
		}

		public byte[] ExportKeyBytes(int format, int keyType, string password)
		{
			ValueUtilities.ThrowWithCode(1048577, "Unsupported operation: the CryptoKeyManager engine is not built");
			return null;
		}
	}
}

using System;
using SBOfficeCommon;
using SBOffice;

namespace SBOfficeSecurity
{
	/// <summary>
	/// Minimal declarations of the binary RC4, RC4 CryptoAPI and OpenDocument encryption handlers (their first-commit
	/// files are not built: the OpenDocument handler base and RC4 in the built-in provider are absent). Only the
	/// members Core.EncryptionEngine and Core.OfficeDecryptor name: settings are held, the password check raises.
	/// TElOfficeDocument never creates them, so these branches of the engines are not reached.
	/// </summary>
	public abstract class TElOfficeUnsupportedEncryptionHandler : TElOfficeCustomEncryptionHandler
	{
		public TElOfficeUnsupportedEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public string Password { get; set; }

		public bool IsPasswordValid()
		{
			throw new EElOfficeSecurityError(733202, "Unsupported encryption handler: " + GetName());
		}

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { return (TElOfficeCustomSecurityHandler)GetMetaClass().@new(null); }

		public override void Reset() { }

		protected internal override bool IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat) { return false; }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw new EElOfficeSecurityError(733202, "Unsupported encryption handler: " + GetName()); }
	}

	public class TElOfficeBinaryRC4EncryptionHandler : TElOfficeUnsupportedEncryptionHandler
	{
		public TElOfficeBinaryRC4EncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public override string GetName() { return "RC4"; }
	}

	public class TElOfficeBinaryRC4CryptoAPIEncryptionHandler : TElOfficeUnsupportedEncryptionHandler
	{
		public TElOfficeBinaryRC4CryptoAPIEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { KeyLength = 128; }

		public override string GetName() { return "RC4CryptoAPI"; }

		public int KeyLength { get; set; }

		public bool EncryptDocumentProperties { get; set; }

		public bool HardenedKeyGeneration { get; set; }
	}

	public class TElOpenOfficeEncryptionHandler : TElOfficeUnsupportedEncryptionHandler
	{
		public TElOpenOfficeEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public override string GetName() { return "OpenOffice"; }

		public int EncryptionAlgorithm { get; set; }

		public int ChecksumAlgorithm { get; set; }

		public int StartKeyGenerationAlgorithm { get; set; }
	}
}

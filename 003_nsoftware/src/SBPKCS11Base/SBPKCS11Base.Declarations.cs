// Minimal declaration: the PKCS#11 base unit is absent from the first commit. Only the members the storage
// engines (Core.UrlCertificateStorage, Core.Pkcs11KeyStorage) name; no PKCS#11 module is ever loaded here: LoadModule and
// every session operation raise EElPKCS11Error "unsupported", so a pkcs11:// storage fails to open.
namespace SBPKCS11Base
{
	public enum TSBPKCS11TextEncodingMode { temStandard, temANSI, temSmart }
	public enum TSBPKCS11ProcAccess { ppaAuto }
	public enum TSBPKCS11ThreadingMode { ptmDefault, ptmEnforceSingleThreaded }
	public enum TSBPKCS11TokenAccessMode { tamFull, tamCompatible }

	public class EElPKCS11Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS11Error(string AMessage) : base(AMessage) { }
	}

	public class TElPKCS11SlotInfo
	{
		static void Unsupported() { throw new EElPKCS11Error("PKCS#11 is not supported"); }

		public bool TokenPresent { get { return false; } }
		public bool LoggedIn { get { return false; } }
		public bool ReadOnly { get { return true; } }
		public string SlotDescription { get { return ""; } }
		public string SlotManufacturerID { get { return ""; } }
		public string TokenLabel { get { return ""; } }
		public string TokenManufacturerID { get { return ""; } }
		public string TokenModel { get { return ""; } }
		public string TokenSerial { get { return ""; } }
		public uint TokenFlags { get { return 0; } }
		public bool PinNeeded() { return false; }
		public bool LoginRequired() { return false; }
		public void Refresh() { Unsupported(); }
		public void RefreshSlot() { Unsupported(); }
	}

	public class TElPKCS11SessionInfo
	{
		static void Unsupported() { throw new EElPKCS11Error("PKCS#11 is not supported"); }

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider { get { return null; } }
		public uint Handle { get { return 0; } }
		public TSBPKCS11TokenAccessMode TokenAccessMode { get; set; }
		public TSBPKCS11TextEncodingMode TextEncodingMode { get; set; }
		public void Login(int UserType, string Pin) { Unsupported(); }
		public void Login(int UserType, string Pin, bool EnforceProtectedPath) { Unsupported(); }
		public void Logout() { Unsupported(); }
		public void Close() { Unsupported(); }
		public void InitPIN(string Pin) { Unsupported(); }
		public void SetPIN(string OldPin, string NewPin) { Unsupported(); }
	}

	public class TElPKCS11Module
	{
		static void Unsupported() { throw new EElPKCS11Error("PKCS#11 is not supported"); }

		public int SlotCount { get { return 0; } }
		public string ProviderDescription { get { return ""; } }
		public string ManufacturerID { get { return ""; } }
		public int ProviderVersion { get { return 0; } }
		public int SessionCount { get { return 0; } }
		public TElPKCS11SlotInfo get_Slot(int Index) { throw new System.ArgumentOutOfRangeException("Index"); }
		public TElPKCS11SessionInfo this[int Index] { get { throw new System.ArgumentOutOfRangeException("Index"); } }
		public TElPKCS11SessionInfo OpenSessionEx(int SlotIndex, bool ReadOnly, object Reserved, bool Exclusive) { Unsupported(); return null; }
		public void CloseSession(TElPKCS11SessionInfo Session) { Unsupported(); }
	}

	public class TElPKCS11ModuleList
	{
		public TElPKCS11Module LoadModule(string ModulePath, TSBPKCS11ProcAccess ProcAccess, TSBPKCS11ThreadingMode ThreadingMode, bool A, bool B, bool C, bool D)
		{
			throw new EElPKCS11Error("PKCS#11 is not supported");
		}

		public void UnloadModule(TElPKCS11Module Module)
		{
		}
	}

	public class __Global
	{
		public static readonly TElPKCS11ModuleList ModuleList = new TElPKCS11ModuleList();
	}
}

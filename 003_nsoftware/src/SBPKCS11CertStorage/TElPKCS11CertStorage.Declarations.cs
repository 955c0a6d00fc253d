// Minimal declaration: the first-commit TElPKCS11CertStorage.cs stays out (it needs the absent PKCS#11 base
// unit). Only the settings the storage engine names are held; Open and the session operations raise "unsupported".
namespace SBPKCS11CertStorage
{
	public enum TSBPKCS11CertStorageImportOrder { csioAuto, csioKeyFirst, csioCertificateFirst, csioPublicKeyFirst }
	public enum TSBPKCS11SlotEventMonitoringMode { semStandard, semSynchronous, semNoMonitoring }

	public delegate void TElPKCSSlotEventEvent(object Sender, SBPKCS11Base.TElPKCS11SlotInfo Slot);

	public class TElPKCS11CertStorage : SBCustomCertStorage.TElCustomCertStorage
	{
		public TElPKCS11CertStorage(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		protected internal override int GetCount()
		{
			return 0;
		}

		protected internal override SBX509.TElX509Certificate GetCertificate(int Index)
		{
			throw new System.ArgumentOutOfRangeException("Index");
		}

		public override int Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey)
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}

		public override void Remove(int Index)
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}

		public override void Clear()
		{
		}

		public void Open()
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}

		public SBPKCS11Base.TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly)
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}

		public void Close()
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}

		public void CloseSession(SBPKCS11Base.TElPKCS11SessionInfo Session)
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}

		public void RefreshCertificateContexts(SBPKCS11Base.TElPKCS11SessionInfo Session)
		{
			throw new SBPKCS11Base.EElPKCS11Error("PKCS#11 is not supported");
		}

		public SBPKCS11Base.TElPKCS11Module Module { get { return null; } }
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider { get; set; }
		public string DLLName { get; set; }
		public int PKCS11Options { get; set; }
		public TElPKCS11NSSParams NSSParams { get; } = new TElPKCS11NSSParams();
		public TSBPKCS11CertStorageImportOrder ImportOrder { get; set; }
		public TSBPKCS11SlotEventMonitoringMode SlotEventMonitoringMode { get; set; }
		public int SlotEventMonitoringDelay { get; set; }
		public bool SynchronizeGUI { get; set; }
		public bool TrySingleThreadedMode { get; set; }
		public SBPKCS11Base.TSBPKCS11ThreadingMode ThreadingMode { get; set; }
		public SBPKCS11Base.TSBPKCS11TokenAccessMode TokenAccessMode { get; set; }
		public int PlatformPointerSize { get; set; }
		public int PlatformLongIntSize { get; set; }
		public int PlatformAlignment { get; set; }
		public event TElPKCSSlotEventEvent OnSlotEvent;
	}

	public class TElPKCS11NSSParams
	{
		public bool UseNSSMode;
		public string ConfigDir;
		public string CertPrefix;
		public string KeyPrefix;
		public string SecMod;
		public string Flags;
		public string RawParamsStr;
	}
}

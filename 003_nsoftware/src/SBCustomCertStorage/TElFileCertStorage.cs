// Absent from the first commit, written from its caller (Core.SigningWebServer's key and certificate
// storages): a storage whose certificates (with their private keys) are kept in a file, as a PKCS#12 (PFX) blob protected
// by Password. Reload replaces the held certificates with the file's; Save writes them back. FindByHashSHA256 (on the
// storage base, which the server also calls on the system/PKCS#11 storages) is the index of the certificate whose DER
// has that SHA-256 hash, or -1.
namespace SBCustomCertStorage
{
	public partial class TElCustomCertStorage
	{
		public int FindByHashSHA256(SBTypes.TMessageDigest256 Hash)
		{
			for (int i = 0; i < Count; i++)
				if (SBBufferUtils.__Global.CompareContent(this[i].GetHashSHA256().Bytes, Hash.Bytes))
					return i;
			return -1;
		}
	}

	public class TElFileCertStorage : TElMemoryCertStorage
	{
		public string FileName = "";
		public string Password = "";

		public void Reload()
		{
			byte[] data = System.IO.File.ReadAllBytes(FileName);
			Clear();
			int result = LoadFromBufferPFX(data, Password);
			if (result != 0)
				throw new EElCertStorageError("Failed to load certificate storage " + FileName + " (error " + result + ")");
		}

		public void Save()
		{
			byte[] data = null;
			int size = 0;
			SaveToBufferPFX(ref data, 0, ref size, Password);
			data = new byte[size];
			int result = SaveToBufferPFX(ref data, 0, ref size, Password);
			if (result != 0)
				throw new EElCertStorageError("Failed to save certificate storage " + FileName + " (error " + result + ")");
			System.IO.File.WriteAllBytes(FileName, SBBufferUtils.__Global.CloneArray(data, 0, size));
		}
	}
}

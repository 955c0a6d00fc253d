// Written from their callers (the SSH client unit SBSSHClient): the key members the client reads, absent from
// the first commit. Additive partial of TElSSHKey.
namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		public int MLParamSet { get { return FMLParamSet; } set { FMLParamSet = value; } }
		public byte[] MLPublic { get { return FMLPublic; } }
		public byte[] CertBody { get { return FCertBody; } }

		/// <summary>Empties the key.</summary>
		public void Clear()
		{
			ResetKey();
			FAlgorithm = 65535;
		}

		/// <summary>Loads the public key from its wire blob (AlgName, then the key's values) at Blob[Index..Index+Size); 0 when loaded.</summary>
		public int LoadPublicKeyFromBlob(string AlgName, byte[] Blob, int Index, int Size)
		{
			return LoadPublicKeyFromWire(SBBufferUtils.__Global.CloneArray(Blob, Index, Size), Size) ? 0 : ErrorInvalidKeyData;
		}
	}
}

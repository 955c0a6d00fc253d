// Written from its callers and subclasses (the built-in provider's context, SBPublicKeyCrypto, SBSymmetricCrypto): the base crypto
// context of the provider framework is absent from the first commit. Only the members overridden or used; a member a provider does
// not override raises ERROR_CP_METHOD_NOT_IMPLEMENTED.
namespace SBCryptoProv
{
	public class TElCustomCryptoContext : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCustomCryptoProvider FProvider;

		protected internal virtual int GetAlgorithm() { TElCustomCryptoKey.NotImplemented(); return 0; }
		protected internal virtual int GetAlgorithmClass() { TElCustomCryptoKey.NotImplemented(); return 0; }
		protected internal virtual int GetKeySize() { TElCustomCryptoKey.NotImplemented(); return 0; }
		protected internal virtual void SetKeySize(int Value) { TElCustomCryptoKey.NotImplemented(); }
		protected internal virtual int GetBlockSize() { TElCustomCryptoKey.NotImplemented(); return 0; }
		protected internal virtual void SetBlockSize(int Value) { TElCustomCryptoKey.NotImplemented(); }
		protected internal virtual int GetDigestSize() { TElCustomCryptoKey.NotImplemented(); return 0; }
		protected internal virtual void SetDigestSize(int Value) { TElCustomCryptoKey.NotImplemented(); }
		protected internal virtual int GetMode() { TElCustomCryptoKey.NotImplemented(); return 0; }
		protected internal virtual void SetMode(int Value) { TElCustomCryptoKey.NotImplemented(); }
		protected internal virtual int GetPadding() { TElCustomCryptoKey.NotImplemented(); return 0; }
		protected internal virtual void SetPadding(int Value) { TElCustomCryptoKey.NotImplemented(); }

		public virtual long EstimateOutputSize(long InSize) { TElCustomCryptoKey.NotImplemented(); return 0; }
		public virtual TElCustomCryptoContext Clone(TElCPParameters AParams = null) { TElCustomCryptoKey.NotImplemented(); return null; }
		public virtual byte[] GetContextProp(byte[] PropID, byte[] Default = null) { TElCustomCryptoKey.NotImplemented(); return null; }
		public virtual void SetContextProp(byte[] PropID, byte[] Value) { TElCustomCryptoKey.NotImplemented(); }

		public int Algorithm { get { return GetAlgorithm(); } }
		public int AlgorithmClass { get { return GetAlgorithmClass(); } }
		public int KeySize { get { return GetKeySize(); } set { SetKeySize(value); } }
		public int BlockSize { get { return GetBlockSize(); } set { SetBlockSize(value); } }
		public int DigestSize { get { return GetDigestSize(); } set { SetDigestSize(value); } }
		public int Mode { get { return GetMode(); } set { SetMode(value); } }
		public int Padding { get { return GetPadding(); } set { SetPadding(value); } }
		public TElCustomCryptoProvider CryptoProvider { get { return FProvider; } }
	}
}

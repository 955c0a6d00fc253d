// Written from its subclasses (the built-in provider's options) and callers: the base provider options are absent from the first
// commit. Only the members overridden or read: Init (called by the constructor) sets the defaults, Assign copies them.
namespace SBCryptoProv
{
	public class TElCustomCryptoProviderOptions : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FMaxPublicKeySize;
		protected internal bool FAutoGenerateKeyIDs;

		public TElCustomCryptoProviderOptions() : base()
		{
			Init();
		}

		/// <summary>No limit on public key size (0), key IDs generated for new keys.</summary>
		protected internal virtual void Init()
		{
			FMaxPublicKeySize = 0;
			FAutoGenerateKeyIDs = true;
		}

		public virtual void Assign(TElCustomCryptoProviderOptions Options)
		{
			FMaxPublicKeySize = Options.FMaxPublicKeySize;
			FAutoGenerateKeyIDs = Options.FAutoGenerateKeyIDs;
		}

		/// <summary>The largest public key, in bits, the provider accepts; 0 is no limit.</summary>
		public int MaxPublicKeySize { get { return FMaxPublicKeySize; } set { FMaxPublicKeySize = value; } }
		public bool AutoGenerateKeyIDs { get { return FAutoGenerateKeyIDs; } set { FAutoGenerateKeyIDs = value; } }
	}
}

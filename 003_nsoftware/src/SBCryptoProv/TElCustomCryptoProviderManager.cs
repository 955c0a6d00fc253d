// Written from its callers (SBPublicKeyCrypto, SBSymmetricCrypto, SBCustomCrypto, SBCryptoProvDefault) and its subclass (the
// FIPS-compliant manager): the base provider manager is absent from the first commit. Only the members called. It keeps the
// registered providers and answers the callers' "which provider can do this" questions: the default provider first, then the
// registered ones in registration order, each only when enabled and allowed.
using System.Collections.Generic;

namespace SBCryptoProv
{
	public class TElCustomCryptoProviderManager : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<TElCustomCryptoProvider> FProviders = new List<TElCustomCryptoProvider>();
		protected internal TElCustomCryptoProvider FDefaultProvider;
		protected internal TElCustomCryptoProvider.MetaClass FDefaultProviderType;

		public TElCustomCryptoProviderManager() : base()
		{
			Init();
		}

		public override void Destroy()
		{
			Deinit();
			base.Destroy();
		}

		public virtual void Init()
		{
		}

		public virtual void Deinit()
		{
			FProviders.Clear();
		}

		public void RegisterCryptoProvider(TElCustomCryptoProvider Prov)
		{
			if (Prov != null && !FProviders.Contains(Prov))
				FProviders.Add(Prov);
		}

		public void UnregisterCryptoProvider(TElCustomCryptoProvider Prov)
		{
			if (Prov == FDefaultProvider && Prov != null)
				throw new EElCryptoProviderManagerError(__Global.ERROR_CP_CANT_UNREG_DEFAULT, "Cannot unregister the default crypto provider");
			FProviders.Remove(Prov);
		}

		/// <summary>New default providers are made of this type (the previous instance stays registered).</summary>
		public void SetDefaultCryptoProviderType(TElCustomCryptoProvider.MetaClass Value)
		{
			FDefaultProviderType = Value;
			FDefaultProvider = null;
		}

		public TElCustomCryptoProvider DefaultCryptoProvider
		{
			get
			{
				if (FDefaultProvider == null && FDefaultProviderType != null)
				{
					FDefaultProvider = (TElCustomCryptoProvider)FDefaultProviderType.@new();
					RegisterCryptoProvider(FDefaultProvider);
				}
				return FDefaultProvider;
			}
		}

		public virtual bool IsProviderAllowed(TElCustomCryptoProvider Prov)
		{
			return Prov != null && Prov.Enabled;
		}

		IEnumerable<TElCustomCryptoProvider> Candidates()
		{
			TElCustomCryptoProvider Def = DefaultCryptoProvider;
			if (Def != null && IsProviderAllowed(Def))
				yield return Def;
			foreach (TElCustomCryptoProvider P in FProviders.ToArray())
				if (P != Def && IsProviderAllowed(P))
					yield return P;
		}

		static TElCustomCryptoProvider NoSuitable()
		{
			throw new EElCryptoProviderManagerError(__Global.ERROR_CP_NO_SUITABLE_PROV, "No suitable crypto provider found");
		}

		public TElCustomCryptoProvider GetSuitableProvider(int Operation, int Algorithm, uint Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			foreach (TElCustomCryptoProvider P in Candidates())
				if (P.IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
					return P;
			return NoSuitable();
		}

		public TElCustomCryptoProvider GetSuitableProvider3(int Algorithm, int Mode)
		{
			foreach (TElCustomCryptoProvider P in Candidates())
				if (P.IsAlgorithmSupported(Algorithm, Mode))
					return P;
			return NoSuitable();
		}

		public TElCustomCryptoProvider GetSuitableProvider4(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			foreach (TElCustomCryptoProvider P in Candidates())
				if (P.IsAlgorithmSupported(AlgOID, AlgParams, Mode))
					return P;
			return NoSuitable();
		}

		public bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			foreach (TElCustomCryptoProvider P in Candidates())
				if (P.IsAlgorithmSupported(Algorithm, Mode))
					return true;
			return false;
		}

		public bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			foreach (TElCustomCryptoProvider P in Candidates())
				if (P.IsAlgorithmSupported(AlgOID, AlgParams, Mode))
					return true;
			return false;
		}
	}
}

/*
 * Sets up a crypto provider manager that, on Init, registers one Win32 provider switched to FIPS
 * mode and enabled for every operation kind. On Deinit it unregisters and frees that provider.
 * IsProviderAllowed admits only Win32 providers whose options have FIPSMode set. Deinit depends on
 * the field that Init stores, so Init must run first.
 */
using SBCryptoProv;
using SBCryptoProvWin32;

namespace SBCryptoProvManager
{
    public class TElFIPSCompliantCryptoProviderManager : TElCustomCryptoProviderManager
    {
        protected internal TElCustomCryptoProvider FFIPSCompliantCryptoProvider;

        public override void Init()
        {
            base.Init();

            TElCustomCryptoProvider provider = new TElWin32CryptoProvider();
            provider.Enabled = true;

            (provider.Options as TElWin32CryptoProviderOptions).FIPSMode = true;
            (provider.Options as TElWin32CryptoProviderOptions).UseForPublicKeyOperations = true;
            (provider.Options as TElWin32CryptoProviderOptions).UseForSymmetricKeyOperations = true;
            (provider.Options as TElWin32CryptoProviderOptions).UseForHashingOperations = true;
            (provider.Options as TElWin32CryptoProviderOptions).UseForNonPrivateOperations = true;

            // The provider is kept here so that Deinit can unregister and free it.
            FFIPSCompliantCryptoProvider = provider;
            RegisterCryptoProvider(provider);
        }

        public override void Deinit()
        {
            // The default reference is cleared before the provider below is freed.
            FDefaultProvider = null;
            UnregisterCryptoProvider(FFIPSCompliantCryptoProvider);
            // FreeAndNil takes an object by ref, so the field goes through a local and the nulled
            // result is written back.
            object provider = FFIPSCompliantCryptoProvider;
            SBUtils.__Global.FreeAndNil(ref provider);
            FFIPSCompliantCryptoProvider = provider as TElCustomCryptoProvider;

            base.Deinit();
        }

        public override bool IsProviderAllowed(TElCustomCryptoProvider Prov)
        {
            // Any non-Win32 provider, or a Win32 provider with FIPSMode off, yields false.
            return (Prov is TElWin32CryptoProvider) && (Prov.Options as TElWin32CryptoProviderOptions).FIPSMode;
        }

        public TElFIPSCompliantCryptoProviderManager()
        {
        }
    }
}

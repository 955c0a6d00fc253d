/*
 * Key container whose material is built as a ProviderKeyMaterial from its crypto provider and
 * parameters, then exposed with that concrete type.
 */
namespace SbxInternal
{
    internal sealed class ProviderKeyContainer : ProviderKeyContainerBase
    {
        protected internal override KeyMaterial CreateMaterial() => new ProviderKeyMaterial(Provider, this.Parameters);
        /// <summary>
        /// The "as" cast yields null whenever Material is not a ProviderKeyMaterial.
        /// </summary>
        protected internal ProviderKeyMaterial GetTypedMaterial() => Material as ProviderKeyMaterial;
        [System.Runtime.CompilerServices.SpecialName]
        public ProviderKeyMaterial TypedMaterial() => this.GetTypedMaterial();
        public ProviderKeyContainer(SBCryptoProv.TElCustomCryptoProvider provider, KeyParameters parameters) : base(provider, parameters) { }
    }
}

/*
 * Three sealed block cipher classes follow one pattern. Each overrides the CustomBlockCipher
 * context factory to build its own context type from the inherited provider and algorithm info,
 * and exposes that context through accessors typed to it. These accessors read the inherited
 * context field, so they return a usable value only once that field holds a context of the
 * matching type.
 */
using SBConstants;
using SBMath;
using SBUtils;
using SBCryptoProv;
using SBX509;

namespace velsaNo
{
    /// <summary>
    /// Block cipher that works on a <see cref="FirstBlockCipherContext"/>.
    /// </summary>
	internal sealed class FirstBlockCipher : CustomBlockCipher
	{
        /// <summary>
        /// This override ties the cipher to its context class, handing the context the same
        /// provider and algorithm info the constructor passed to the base.
        /// </summary>
        protected internal override CustomCipherContext CreateContext()
        {
            return new FirstBlockCipherContext(cryptoProvider, algorithmInfo);
        }

        new protected internal FirstBlockCipherContext GetTypedContext()
        {
            // The as cast returns null, with no exception, when the field is unset or holds
            // another context type.
            return this.context as FirstBlockCipherContext;
        }

        [System.Runtime.CompilerServices.SpecialName]
        new public FirstBlockCipherContext GetContext()
        {
            return GetTypedContext();
        }

        public FirstBlockCipher(SBCryptoProv.TElCustomCryptoProvider provider, CipherAlgorithmInfo info) : base(provider, info)
        {
        }
    }

    /// <summary>
    /// Block cipher that works on a <see cref="SecondBlockCipherContext"/>.
    /// </summary>
    internal sealed class SecondBlockCipher : CustomBlockCipher
	{
        protected internal override CustomCipherContext CreateContext()
        {
            // Same pattern as the first class, built around SecondBlockCipherContext.
            return new SecondBlockCipherContext(cryptoProvider, algorithmInfo);
        }

        new protected internal SecondBlockCipherContext GetTypedContext()
        {
            return this.context as SecondBlockCipherContext;
        }

        [System.Runtime.CompilerServices.SpecialName]
        new public SecondBlockCipherContext GetContext()
        {
            return GetTypedContext();
        }

        public SecondBlockCipher(SBCryptoProv.TElCustomCryptoProvider provider, CipherAlgorithmInfo info) : base(provider, info)
        {
        }
    }

	/// <summary>
	/// Block cipher that works on a <see cref="ThirdBlockCipherContext"/>.
	/// </summary>
	internal sealed class ThirdBlockCipher : CustomBlockCipher
	{
        protected internal override CustomCipherContext CreateContext()
        {
            // Same pattern again, built around ThirdBlockCipherContext.
            return new ThirdBlockCipherContext(cryptoProvider, algorithmInfo);
        }

        new protected internal ThirdBlockCipherContext GetTypedContext()
        {
            return this.context as ThirdBlockCipherContext;
        }

        [System.Runtime.CompilerServices.SpecialName]
        new public ThirdBlockCipherContext GetContext()
        {
            return GetTypedContext();
        }
        
		public ThirdBlockCipher(SBCryptoProv.TElCustomCryptoProvider provider, CipherAlgorithmInfo info) : base(provider, info)
        {
        }
	}
}

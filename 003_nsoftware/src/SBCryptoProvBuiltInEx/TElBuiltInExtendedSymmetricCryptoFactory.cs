/*
 * Extends the built-in symmetric crypto factory. It registers every class the base factory
 * registers and, when the global IDEA switch is on, also registers the built-in IDEA symmetric
 * crypto class.
 */
namespace SBCryptoProvBuiltInEx {
	using SBBufferUtils;
	using SBUtils;
	using SBASN1;
	using SBProviderInterfaces;
	using SBSystem;
	using SBCustomCrypto;
	using SBAlgorithm;
	using SBStrUtils;
	using SBPKCS5;
	using SBXMLUtils;
	using SBLDAP;
	using SBDNEncode;
	using SBGeneralNames;
	using SBX509;
	using SBKeyStoreCore;
	using SBPEM;
	using SBProvCommon;
	using SBCryptoProvConst;
	using SBCryptoProv;
	using SBCryptoProvSym;
	using SBCryptoProvBuiltIn;
	using SBCryptoProvBuiltInSym;
	using SBIDEA;
 	
	
	
	
	public class TElBuiltInExtendedSymmetricCryptoFactory : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory {
		
		
		/// <summary>
		/// Runs the base registration first, then adds the IDEA class. IdeaEnabled is read only
		/// here, at the moment registration runs, so the IDEA class is registered only if the flag
		/// is true at that point.
		/// </summary>
		protected internal override void RegisterDefaultClasses() {
			base.RegisterDefaultClasses();
			
			if (SBIDEA.__Global.IdeaEnabled) {
				RegisterClass(SBCryptoProvBuiltInSym.TElBuiltInIDEASymmetricCrypto.MetaClass.Instance);
			}
		}
		
		
		public TElBuiltInExtendedSymmetricCryptoFactory() : base() {
		}
		
		public TElBuiltInExtendedSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy) : base(HardwareCryptoUsePolicy) {
		}
		
	}
}

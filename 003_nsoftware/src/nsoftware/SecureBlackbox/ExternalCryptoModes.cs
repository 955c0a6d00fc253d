
/*
 * Five named values numbered 0 to 4 in declaration order, so an uninitialized field reads as
 * ecmDefault.
 */
namespace nsoftware.SecureBlackbox {
  public enum ExternalCryptoModes { ecmDefault
	   
	   , ecmDisabled
	   
	   , ecmGeneric
	   
	   , ecmDCAuth
	   
	   , ecmDCAuthJSON
	   };
}

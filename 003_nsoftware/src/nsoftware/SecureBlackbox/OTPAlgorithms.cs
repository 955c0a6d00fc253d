
/*
 * Three values numbered 0 to 2 in order; oaNone is zero and so is the default.
 */
namespace nsoftware.SecureBlackbox {
  public enum OTPAlgorithms { oaNone
	   
	   , oaHmac
	   
	   , oaTime
	   };
}

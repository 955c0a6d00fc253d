

/*
 * Four values numbered 0 to 3 by declaration order; psacNone is zero and so is the default.
 */
namespace nsoftware.SecureBlackbox {
  public enum PDFSignatureAllowedChanges { psacNone
	   
	   , psacFillInForms
	   
	   , psacComment
	   
	   , psacAll
	   };
}

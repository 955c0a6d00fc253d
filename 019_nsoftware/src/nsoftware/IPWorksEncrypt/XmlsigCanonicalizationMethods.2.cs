/*
 * Six canonicalization choices, numbered 0 to 5, with each plain form followed by its Comments
 * form.
 */
using nsoftware.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
	public enum XmlsigCanonicalizationMethods {
		cmC14N,
		cmC14NComments,
		cmC14N11,
		cmC14N11Comments,
		cmExcC14N,
		cmExcC14NComments
	}
}

/*
 * Three certificate-inclusion levels, numbered 0 to 2: none, signer certificates, or signer
 * certificates plus chain.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum CmsIncludeCertificates {
		icsNone,
		icsSignerCerts,
		icsSignerCertsAndChain
	}
}

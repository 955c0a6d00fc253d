/*
 * Typed list of QKc signature entries built on the zm collection base. Lq supplies a new QKc as
 * the element instance, Lc supplies a new empty list, and the two indexed readers cast the base
 * E(index) result to QKc. Copying from another list checks that the source is a QKT before handing
 * it to the base copy.
 */
using xf=nsoftware.GardeLia.xf;
using SBBufferUtils=nsoftware.GardeLia.SBBufferUtils;
using SBStrUtils=nsoftware.GardeLia.SBStrUtils;
using SBDateUtils=nsoftware.GardeLia.SBDateUtils;
using SBUtils=nsoftware.GardeLia.SBUtils;
using SBCustomCertStorage=nsoftware.GardeLia.SBCustomCertStorage;
using ASN1=nsoftware.GardeLia.ASN1;
using SBPDF=nsoftware.GardeLia.SBPDF;
using SBASN1Tree=nsoftware.GardeLia.SBASN1Tree;
using SBTSP=nsoftware.GardeLia.SBTSP;
using SBX509=nsoftware.GardeLia.SBX509;
using SBPDFSecurity=nsoftware.GardeLia.SBPDFSecurity;
using SBPKCS12=nsoftware.GardeLia.SBPKCS12;
using SBMIME=nsoftware.GardeLia.SBMIME;
using SBOCSP=nsoftware.GardeLia.SBOCSP;
using SBCustomCrypto=nsoftware.GardeLia.SBCustomCrypto;
using SBXMLSec=nsoftware.GardeLia.SBXMLSec;
using SBPDFCore=nsoftware.GardeLia.SBPDFCore;
using SBCMSMIME=nsoftware.GardeLia.SBCMSMIME;
using SBPDFEncryptionInfo=nsoftware.GardeLia.SBPDFEncryptionInfo;
using SBCMS=nsoftware.GardeLia.SBCMS;
using SBPDFXDoc=nsoftware.GardeLia.SBPDFXDoc;
using SBPDFXFDF=nsoftware.GardeLia.SBPDFXFDF;
using SBPDFXMPMeta=nsoftware.GardeLia.SBPDFXMPMeta;
using SBSecureBlackbox=nsoftware.GardeLia.SBSecureBlackbox;
using SBPDFXTM=nsoftware.GardeLia.SBPDFXTM;
using SBPDFXObject=nsoftware.GardeLia.SBPDFXObject;
using SBPDFXSO=nsoftware.GardeLia.SBPDFXSO;
using SBTSPCli=nsoftware.GardeLia.SBTSPCli;
using SBAttributeCollection=nsoftware.GardeLia.SBAttributeCollection;
using SBCryptoProvider=nsoftware.GardeLia.SBCryptoProvider;
using SBDNSCli=nsoftware.GardeLia.SBDNSCli;
using SBErrors=nsoftware.GardeLia.SBErrors;
using SBFTPCli=nsoftware.GardeLia.SBFTPCli;
using SBHTTPCli=nsoftware.GardeLia.SBHTTPCli;
using SBHTTPSCli=nsoftware.GardeLia.SBHTTPSCli;
using SBHTTPUtils=nsoftware.GardeLia.SBHTTPUtils;
using SBLDAPCli=nsoftware.GardeLia.SBLDAPCli;
using SBLDAPMessages=nsoftware.GardeLia.SBLDAPMessages;
using SBProgress=nsoftware.GardeLia.SBProgress;
using SBSecureZipUtils=nsoftware.GardeLia.SBSecureZipUtils;
using SBSettings=nsoftware.GardeLia.SBSettings;
using SBSettingsUtils=nsoftware.GardeLia.SBSettingsUtils;
using SBSMTPCli=nsoftware.GardeLia.SBSMTPCli;
using SBSMTPUtils=nsoftware.GardeLia.SBSMTPUtils;
using SBSPDYCli=nsoftware.GardeLia.SBSPDYCli;
using SBSSH2Cli=nsoftware.GardeLia.SBSSH2Cli;
using SBSSH2Utils=nsoftware.GardeLia.SBSSH2Utils;
using SBSSHKeyManagement=nsoftware.GardeLia.SBSSHKeyManagement;
using SBSocket=nsoftware.GardeLia.SBSocket;
using SBSocket2=nsoftware.GardeLia.SBSocket2;
using SBSocketUtils=nsoftware.GardeLia.SBSocketUtils;
using SBTCPClient=nsoftware.GardeLia.SBTCPClient;
using SBTCPClient2=nsoftware.GardeLia.SBTCPClient2;
using SBXMPP=nsoftware.GardeLia.SBXMPP;
using SBXMPPUtils=nsoftware.GardeLia.SBXMPPUtils;

namespace sbx220w {
#region QKT

/// <summary>
/// The attribute pairs this list's name with the element name that QKc declares in its own zG
/// attribute.
/// </summary>
[zr("PDFSignatureList", "PDFSignature")]
public class QKT : zm, System.Collections.IList {
	public override zm Lc() => new QKT();
	/// <summary>
	/// II is a second entry point that forwards to IL, so both return the same element for the same
	/// index.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public QKc II(int index) {
		QKT self = this;
		return self.IL(index);
	}
	/// <summary>
	/// Element factory: returns a default-constructed QKc, with the defaults its constructor sets.
	/// </summary>
	public override zs Lq() => new QKc();
	/// <summary>
	/// A non-null element that is not a QKc makes this cast throw InvalidCastException.
	/// </summary>
	public QKc IL(int index) {
		QKT self = this;
		return (QKc)self.E(index);
	}
	public QKT() {
	}

	/// <summary>
	/// Adds nothing to base.Lu; the per-element release of the wrapped signature lives in QKc.Lu.
	/// </summary>
	public override void Lu() => base.Lu();

	/// <summary>
	/// Calls zE.Y() when source is not a QKT, then hands source to base.ku.
	/// </summary>
	public override void ku(zm source) {
		if (!(source is QKT)) zE.Y();
		base.ku(source);
	}
}
#endregion //QKT
}

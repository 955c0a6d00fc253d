/*
 * Wraps one SBPDF TElPDFSignature (ewy) together with extra per-signature state kept in plain
 * fields, such as the policy OID, a hash, the hash algorithm name, validity codes and the PAdES
 * level. Most accessors read or write ewy directly. V fills ewy and the derived fields from a
 * signature taken from a document, and u writes ewy back onto a target signature, resolving
 * negative offsets and the page selection from a QKU. ko copies one QKc into another through the
 * public accessors, so setter normalisation applies, and Lu hands ewy to zE.J before the base
 * cleanup.
 */
using System;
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
using SBPAdES=nsoftware.GardeLia.SBPAdES;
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
#region QKc

/// <summary>
/// Registers this class under the element name used by QKT's zr attribute.
/// </summary>
[zG("PDFSignature", 2049, "")]
public class QKc : zs {
	/// <summary>
	/// Wrapped library signature created in the constructor; most accessors below read and write it
	/// directly, and Lu replaces it with whatever zE.J returns.
	/// </summary>
	public SBPDF.TElPDFSignature ewy;
	public string U() => ewy.AuthorName;

	public void R(string value) => ewy.AuthorName = value;
	public string O() => ewy.Location;

	public void J(string value) => ewy.Location = value;
	public string Q() => ewy.Reason;

	public void Y(string value) => ewy.Reason = value;
	public string p() => A;
	/// <summary>
	/// A is held only in this field, not in ewy, so V leaves it untouched.
	/// </summary>
	public string A;

	public void K(string value) => A = value;
	public string E() => ewy.SignatureName;

	public void S(string value) => ewy.SignatureName = value;
	public string R() => ewy.FullSignatureName;
	public int M() => F;

	public void g([zJ("PDFSignatureLevel")] int value) => F = value;
	/// <summary>
	/// F holds the level code: V sets it to 0, 1, 2 or 4 from the PAdES handler, while g stores any
	/// value without a check.
	/// </summary>
	public int F;
	public string t() => ewy.ContactInfo;

	public void H(string value) => ewy.ContactInfo = value;
	public int d() => ewy.AllowedChanges;

	/// <summary>
	/// Keeps only bits 1 and 2 of value and drops the rest; for example, 7 becomes 3 and 4 becomes
	/// 0.
	/// </summary>
	public void l([zJ("PDFSignatureAllowedChange")] int value) {
		short changes = 0;
		if ((value & 1) != 0) changes |= 1;
		if ((value & 2) != 0) changes |= 2;
		ewy.AllowedChanges = changes;
	}
	public bool n() => ewy.EmptyField;

	public void p(bool value) => ewy.EmptyField = value;
	public byte[] x() => ewy.CustomData;

	/// <summary>
	/// The incoming array is cloned before it is stored, so the caller can change its array
	/// afterwards without affecting ewy.
	/// </summary>
	public void E(byte[] value) => ewy.CustomData = SBBufferUtils.__Global.CloneArray(value);
	public bool a() => X;

	public void O(bool value) => X = value;
	public bool X;
	/// <summary>
	/// Renders the policy OID bytes in ewz as text, and returns an empty string when ewz is null or
	/// has no bytes.
	/// </summary>
	public string Y() {
		byte[] oid = ewz;
		int length;
		if (oid != null) length = ((Array)oid).Length; else {
			length = 0;
		}
		if (length > 0) return SBStrUtils.__Global.OIDToStr(ewz); else return "";
	}

	/// <summary>
	/// A null or empty string stores zE.d() in ewz; any other string goes through StrToOID. An
	/// exception there is caught and turned into a zE.R call with code 1048580, and ewz then keeps
	/// its previous value.
	/// </summary>
	public void f(string value) {
		try {
			string text = value;
			int length;
			if (value != null) length = text.Length; else {
				length = 0;
			}
			if (length == 0) ewz = zE.d(); else ewz = SBStrUtils.__Global.StrToOID(value);
		} catch (Exception) {
			zE.R(1048580, "Invalid PolicyID value");
		}
	}
	public byte[] ewz;
	public string V() => P;

	public void Z(string value) => P = value;
	public string P;
	/// <summary>
	/// Encodes all of C through zE.H, starting at offset 0, with a length of 0 when C is null.
	/// </summary>
	public string f() {
		byte[] hash = C;
		int offset = 0;
		byte[] buffer = C;
		int length;
		if (buffer != null) length = ((Array)buffer).Length; else {
			length = 0;
		}
		return zE.H(hash, offset, length);
	}

	/// <summary>
	/// Counterpart of f(): xf.i decodes the text into C, and any exception during decoding sets C
	/// to zE.d() instead.
	/// </summary>
	public void VB(string value) {
		try {
			C = xf.i(value);
		} catch (Exception) {
			C = zE.d();
		}
	}
	public byte[] C;
	/// <summary>
	/// V fills k from CoverageEndsAt, or sets it to -1 when that read or conversion throws.
	/// </summary>
	public int k;
	public byte[] Uj() => exb;
	public int UU() => k;
	public string UO() => exa;
	public string exa;
	public string Uk() => zE.M(ewy.SigningTime);

	/// <summary>
	/// zE.i converts the text into the DateTime stored in ewy.SigningTime, and Uk formats it back
	/// with zE.M.
	/// </summary>
	public void VV(string value) => ewy.SigningTime = zE.i(value);
	/// <summary>
	/// Formats B with zE.M, the same formatter Uk uses for ewy.SigningTime.
	/// </summary>
	public string UQ() => zE.M(B);
	public System.DateTime B;
	public bool UG() => G;
	public string Up() => q;

	/// <summary>
	/// When zE.l(value) holds, q falls back to "SHA256", the same default the constructor sets;
	/// otherwise value is stored as given.
	/// </summary>
	public void VR(string value) {
		if (zE.l(value)) q = "SHA256"; else q = value;
	}
	public string q;
	/// <summary>
	/// exb holds a clone of the signature contents that V takes from a public-key handler, or an
	/// empty array otherwise; ko clones it again when copying.
	/// </summary>
	public byte[] exb;
	public int L;
	public bool G;
	public int I;
	public string exd;
	public SBX509.TSBCertificateValidity exc;
	public int D;
	public bool exe;
	public bool exf;

	public int UL() => QOG.C(D);

	public int UE() => QOG.d(exc);

	public int UR() => I;

	public string UB() => exd;

	public int Uw() => L;

	/// <summary>
	/// These integer accessors use WidgetProps Height, Width, OffsetX and OffsetY, whereas V, u and
	/// ko copy the Real variants.
	/// </summary>
	public int UM() => ewy.WidgetProps.Height;

	public void VI(int value) => ewy.WidgetProps.Height = value;

	public int Us() => ewy.WidgetProps.Width;

	public void VJ(int value) => ewy.WidgetProps.Width = value;

	public int Uc() => ewy.WidgetProps.OffsetX;

	public void VY(int value) => ewy.WidgetProps.OffsetX = value;

	public int UI() => ewy.WidgetProps.OffsetY;

	public void VK(int value) => ewy.WidgetProps.OffsetY = value;

	/// <summary>
	/// -1 stands for an invisible signature; otherwise the page number stored in ewy is returned.
	/// </summary>
	public int Ut() {
		if (ewy.Invisible) return -1; else return ewy.Page;
	}
	/// <summary>
	/// Read-only view of I, which the constructor starts at 1.
	/// </summary>
	[zJ("SignatureValidity")]
	public int v_ {
		get {
			QKc self = this;
			return self.UR();
		}
	}
	[zJ("ChainValidity")]
	public int o {
		get {
			QKc self = this;
			return self.UE();
		}
	}
	public long N;
	public string h;
	public string exg;
	public string T;
	/// <summary>
	/// Exposes the wrapped signature itself, so changes made through it show up in every accessor
	/// of this object.
	/// </summary>
	[zw(false)]
	public SBPDF.TElPDFSignature w_ {
		get => ewy;
	}

	/// <summary>
	/// Loads this wrapper from a signature e: basic fields, build properties and widget settings
	/// are copied into ewy, byte arrays are cloned, and the local fields k, X, exb and F are
	/// derived from e.
	/// </summary>
	public void V(SBPDF.TElPDFSignature e) {
		ewy.AuthorName = e.AuthorName;
		ewy.Invisible = e.Invisible;
		ewy.Location = e.Location;
		ewy.Reason = e.Reason;
		ewy.SignatureName = e.SignatureName;
		ewy.FullSignatureName = e.FullSignatureName;
		ewy.ContactInfo = e.ContactInfo;
		ewy.AllowedChanges = e.AllowedChanges;
		ewy.EmptyField = e.EmptyField;
		ewy.CustomData = SBBufferUtils.__Global.CloneArray(e.CustomData);
		ewy.SigningTime = e.SigningTime;
		// A CoverageEndsAt value that throws while being read or cast leaves k at -1, and the rest
		// of the copy still runs.
		try {
			k = (int)e.CoverageEndsAt;
		} catch (Exception) {
			k = -1;
		}
		// X records only whether e is a usage-rights signature; u sets stUsageRights back when X
		// is true and leaves the type alone when it is false.
		X = e.SignatureType == SBPDF.TSBPDFSignatureType.stUsageRights;
		e.BuildProperties.CopyTo(ewy.BuildProperties);
		ewy.WidgetProps.AlgorithmInfo = e.WidgetProps.AlgorithmInfo;
		ewy.WidgetProps.AutoFontSize = e.WidgetProps.AutoFontSize;
		ewy.WidgetProps.AutoSize = e.WidgetProps.AutoSize;
		ewy.WidgetProps.AutoPos = e.WidgetProps.AutoPos;
		ewy.WidgetProps.AutoStretchBackground = e.WidgetProps.AutoStretchBackground;
		ewy.WidgetProps.Header = e.WidgetProps.Header;
		ewy.WidgetProps.HeightReal = e.WidgetProps.HeightReal;
		ewy.WidgetProps.WidthReal = e.WidgetProps.WidthReal;
		ewy.WidgetProps.Locked = e.WidgetProps.Locked;
		ewy.WidgetProps.LockedContents = e.WidgetProps.LockedContents;
		ewy.WidgetProps.NoRotate = e.WidgetProps.NoRotate;
		ewy.WidgetProps.NoView = e.WidgetProps.NoView;
		ewy.WidgetProps.NoZoom = e.WidgetProps.NoZoom;
		ewy.WidgetProps.Print = e.WidgetProps.Print;
		ewy.WidgetProps.ReadOnly = e.WidgetProps.ReadOnly;
		ewy.WidgetProps.ToggleNoView = e.WidgetProps.ToggleNoView;
		ewy.WidgetProps.ShowTimestamp = e.WidgetProps.ShowTimestamp;
		ewy.WidgetProps.SignerInfo = e.WidgetProps.SignerInfo;
		ewy.WidgetProps.OffsetXReal = e.WidgetProps.OffsetXReal;
		ewy.WidgetProps.OffsetYReal = e.WidgetProps.OffsetYReal;
		ewy.WidgetProps.TitleFontSize = e.WidgetProps.TitleFontSize;
		ewy.WidgetProps.TimestampFontSize = e.WidgetProps.TimestampFontSize;
		ewy.WidgetProps.SectionTitleFontSize = e.WidgetProps.SectionTitleFontSize;
		ewy.WidgetProps.SectionTextFontSize = e.WidgetProps.SectionTextFontSize;
		ewy.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(e.WidgetProps.Background.Data);
		ewy.WidgetProps.Background.Width = e.WidgetProps.Background.Width;
		ewy.WidgetProps.Background.Height = e.WidgetProps.Background.Height;
		ewy.WidgetProps.Background.ImageType = e.WidgetProps.Background.ImageType;
		ewy.WidgetProps.Background.ColorSpaceType = e.WidgetProps.Background.ColorSpaceType;
		ewy.WidgetProps.Background.BitsPerComponent = e.WidgetProps.Background.BitsPerComponent;
		ewy.WidgetProps.Background.Interpolate = e.WidgetProps.Background.Interpolate;
		ewy.WidgetProps.BackgroundStyle = e.WidgetProps.BackgroundStyle;
		ewy.WidgetProps.StretchX = e.WidgetProps.StretchX;
		ewy.WidgetProps.StretchY = e.WidgetProps.StretchY;
		ewy.WidgetProps.Rotate = e.WidgetProps.Rotate;
		ewy.WidgetProps.SignerCaption = e.WidgetProps.SignerCaption;
		ewy.WidgetProps.AlgorithmCaption = e.WidgetProps.AlgorithmCaption;
		ewy.WidgetProps.DateCaptionFormat = e.WidgetProps.DateCaptionFormat;
		ewy.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(e.WidgetProps.CustomAppearance);
		ewy.WidgetProps.HideDefaultText = e.WidgetProps.HideDefaultText;
		ewy.WidgetProps.CompressWidgetData = e.WidgetProps.CompressWidgetData;
		ewy.WidgetProps.CustomBackgroundContentStream = e.WidgetProps.CustomBackgroundContentStream;
		ewy.WidgetProps.ShowVisualStatus = e.WidgetProps.ShowVisualStatus;
		ewy.WidgetProps.CustomVisualStatusMatrix = e.WidgetProps.CustomVisualStatusMatrix;
		ewy.WidgetProps.IgnoreExistingAppearance = e.WidgetProps.IgnoreExistingAppearance;
		ewy.WidgetProps.BackgroundPosition = e.WidgetProps.BackgroundPosition;
		ewy.WidgetProps.BackgroundOffsetX = e.WidgetProps.BackgroundOffsetX;
		ewy.WidgetProps.BackgroundOffsetY = e.WidgetProps.BackgroundOffsetY;
		ewy.WidgetProps.PositionAnchor = e.WidgetProps.PositionAnchor;
		ewy.WidgetProps.AutoRotate = e.WidgetProps.AutoRotate;
		ewy.WidgetProps.UseLegacyVisualStyle = e.WidgetProps.UseLegacyVisualStyle;
		ewy.WidgetProps.AutoReverseRTLText = e.WidgetProps.AutoReverseRTLText;
		ewy.WidgetProps.AutoReshapeArabicSymbols = e.WidgetProps.AutoReshapeArabicSymbols;
		ewy.WidgetProps.CustomText.Assign(e.WidgetProps.CustomText);
		ewy.WidgetProps.ShowOnAllPages = e.WidgetProps.ShowOnAllPages;
		// The count is set first so that the loop can write indices 0 to count-1 of ewy's page
		// flags; with a count of 0 the loop body never runs.
		ewy.WidgetProps.PagesToPlaceOnCount = e.WidgetProps.PagesToPlaceOnCount;
		int i = e.WidgetProps.PagesToPlaceOnCount - 1;
		int j = 0;
		if (j <= i) {
			i++;
			do {
				ewy.WidgetProps[j] = e.WidgetProps[j];
				j++;
			} while (j != i);
		}
		// exb depends on the handler type: any public-key handler gives a clone of its
		// SignatureContents, and any other handler gives an empty array and leaves F as it was.
		if (e.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
			exb = SBBufferUtils.__Global.CloneArray((e.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler).SignatureContents);
			if (e.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) {
				// On the advanced handler, pastBasic gives F 0, and pastEnhanced gives 2 when the
				// CMS has a first signature whose SignaturePolicy is included, 1 otherwise.
				// pastDocumentTimestamp gives 4, and any other PAdES type leaves F unchanged. A
				// public-key handler that is not the advanced one gives F 0.
				if ((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic) F = 0; else if ((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastEnhanced) if ((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS.SignatureCount > 0 && (e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS[0].SignaturePolicy.Included) F = 2; else F = 1; else if ((e.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp) F = 4;
			} else F = 0;
		} else exb = SBUtils.__Global.EmptyArray();
	}

	/// <summary>
	/// Writes this wrapper onto the target e. When j is true, document i supplies the page size for
	/// negative offsets, and v, when not null, supplies ewv and the page selection P.
	/// FullSignatureName and the page count are not written, so the page indices below use e's own
	/// PagesToPlaceOnCount.
	/// </summary>
	public void u(SBPDF.TElPDFSignature e, SBPDF.TElPDFDocument i, bool j, QKU v) {
		e.AuthorName = ewy.AuthorName;
		e.Invisible = ewy.Invisible;
		e.Location = ewy.Location;
		e.Reason = ewy.Reason;
		e.SignatureName = ewy.SignatureName;
		e.ContactInfo = ewy.ContactInfo;
		e.AllowedChanges = ewy.AllowedChanges;
		e.EmptyField = ewy.EmptyField;
		e.CustomData = SBBufferUtils.__Global.CloneArray(ewy.CustomData);
		e.SigningTime = ewy.SigningTime;
		if (X) e.SignatureType = SBPDF.TSBPDFSignatureType.stUsageRights;
		ewy.BuildProperties.CopyTo(e.BuildProperties);
		e.WidgetProps.AlgorithmInfo = ewy.WidgetProps.AlgorithmInfo;
		e.WidgetProps.AutoFontSize = ewy.WidgetProps.AutoFontSize;
		e.WidgetProps.AutoSize = ewy.WidgetProps.AutoSize;
		e.WidgetProps.AutoPos = ewy.WidgetProps.AutoPos;
		e.WidgetProps.AutoStretchBackground = ewy.WidgetProps.AutoStretchBackground;
		e.WidgetProps.Header = ewy.WidgetProps.Header;
		e.WidgetProps.HeightReal = ewy.WidgetProps.HeightReal;
		e.WidgetProps.WidthReal = ewy.WidgetProps.WidthReal;
		e.WidgetProps.Locked = ewy.WidgetProps.Locked;
		e.WidgetProps.LockedContents = ewy.WidgetProps.LockedContents;
		e.WidgetProps.NoRotate = ewy.WidgetProps.NoRotate;
		e.WidgetProps.NoView = ewy.WidgetProps.NoView;
		e.WidgetProps.NoZoom = ewy.WidgetProps.NoZoom;
		e.WidgetProps.Print = ewy.WidgetProps.Print;
		e.WidgetProps.ReadOnly = ewy.WidgetProps.ReadOnly;
		e.WidgetProps.ToggleNoView = ewy.WidgetProps.ToggleNoView;
		e.WidgetProps.ShowTimestamp = ewy.WidgetProps.ShowTimestamp;
		e.WidgetProps.SignerInfo = ewy.WidgetProps.SignerInfo;
		// With j true, a negative offset is measured from the far edge of the first page: a width
		// of 612 and an OffsetXReal of -200 give 412. When i has no page info, the sign is simply
		// dropped, giving 200. With j false, or a non-negative offset, the value is copied as is.
		if (ewy.WidgetProps.OffsetXReal < 0 & j) if (i.PageInfoCount > 0) e.WidgetProps.OffsetXReal = i[0].Width + ewy.WidgetProps.OffsetXReal; else e.WidgetProps.OffsetXReal = -ewy.WidgetProps.OffsetXReal; else e.WidgetProps.OffsetXReal = ewy.WidgetProps.OffsetXReal;
		if (ewy.WidgetProps.OffsetYReal < 0 & j) if (i.PageInfoCount > 0) e.WidgetProps.OffsetYReal = i[0].Height + ewy.WidgetProps.OffsetYReal; else e.WidgetProps.OffsetYReal = -ewy.WidgetProps.OffsetYReal; else e.WidgetProps.OffsetYReal = ewy.WidgetProps.OffsetYReal;
		// AutoPos is turned off for an explicit positive offset or a non-zero v.ewv. The test
		// reads ewy's offsets, so an offset made positive just above does not by itself turn
		// AutoPos off.
		if (ewy.WidgetProps.OffsetXReal > 0 || ewy.WidgetProps.OffsetYReal > 0 || (v != null && v.ewv != 0)) e.WidgetProps.AutoPos = false;
		// Any positive width or height counts as an explicit size, so AutoSize is turned off.
		if (ewy.WidgetProps.WidthReal > 0 | ewy.WidgetProps.HeightReal > 0) e.WidgetProps.AutoSize = false;
		e.WidgetProps.TitleFontSize = ewy.WidgetProps.TitleFontSize;
		e.WidgetProps.TimestampFontSize = ewy.WidgetProps.TimestampFontSize;
		e.WidgetProps.SectionTitleFontSize = ewy.WidgetProps.SectionTitleFontSize;
		e.WidgetProps.SectionTextFontSize = ewy.WidgetProps.SectionTextFontSize;
		// Each font size above 0.00001 counts as set, and one such size is enough to turn
		// AutoFontSize off; sizes of 0 or below leave the copied flag alone.
		if (e.WidgetProps.TitleFontSize > 0.00001 | e.WidgetProps.TimestampFontSize > 0.00001 | e.WidgetProps.SectionTitleFontSize > 0.00001 | e.WidgetProps.SectionTextFontSize > 0.00001) e.WidgetProps.AutoFontSize = false;
		e.WidgetProps.Background.Data = SBBufferUtils.__Global.CloneArray(ewy.WidgetProps.Background.Data);
		e.WidgetProps.Background.Width = ewy.WidgetProps.Background.Width;
		e.WidgetProps.Background.Height = ewy.WidgetProps.Background.Height;
		e.WidgetProps.Background.ImageType = ewy.WidgetProps.Background.ImageType;
		e.WidgetProps.Background.ColorSpaceType = ewy.WidgetProps.Background.ColorSpaceType;
		e.WidgetProps.Background.BitsPerComponent = ewy.WidgetProps.Background.BitsPerComponent;
		e.WidgetProps.Background.Interpolate = ewy.WidgetProps.Background.Interpolate;
		e.WidgetProps.BackgroundStyle = ewy.WidgetProps.BackgroundStyle;
		e.WidgetProps.StretchX = ewy.WidgetProps.StretchX;
		e.WidgetProps.StretchY = ewy.WidgetProps.StretchY;
		e.WidgetProps.Rotate = ewy.WidgetProps.Rotate;
		e.WidgetProps.SignerCaption = ewy.WidgetProps.SignerCaption;
		e.WidgetProps.AlgorithmCaption = ewy.WidgetProps.AlgorithmCaption;
		e.WidgetProps.DateCaptionFormat = ewy.WidgetProps.DateCaptionFormat;
		e.WidgetProps.CustomAppearance = SBBufferUtils.__Global.CloneArray(ewy.WidgetProps.CustomAppearance);
		e.WidgetProps.HideDefaultText = ewy.WidgetProps.HideDefaultText;
		e.WidgetProps.CompressWidgetData = ewy.WidgetProps.CompressWidgetData;
		e.WidgetProps.CustomBackgroundContentStream = ewy.WidgetProps.CustomBackgroundContentStream;
		e.WidgetProps.ShowVisualStatus = ewy.WidgetProps.ShowVisualStatus;
		e.WidgetProps.CustomVisualStatusMatrix = ewy.WidgetProps.CustomVisualStatusMatrix;
		e.WidgetProps.IgnoreExistingAppearance = ewy.WidgetProps.IgnoreExistingAppearance;
		e.WidgetProps.BackgroundPosition = ewy.WidgetProps.BackgroundPosition;
		e.WidgetProps.BackgroundOffsetX = ewy.WidgetProps.BackgroundOffsetX;
		e.WidgetProps.BackgroundOffsetY = ewy.WidgetProps.BackgroundOffsetY;
		e.WidgetProps.PositionAnchor = ewy.WidgetProps.PositionAnchor;
		e.WidgetProps.AutoRotate = ewy.WidgetProps.AutoRotate;
		e.WidgetProps.UseLegacyVisualStyle = ewy.WidgetProps.UseLegacyVisualStyle;
		e.WidgetProps.AutoReverseRTLText = ewy.WidgetProps.AutoReverseRTLText;
		e.WidgetProps.AutoReshapeArabicSymbols = ewy.WidgetProps.AutoReshapeArabicSymbols;
		e.WidgetProps.CustomText.Assign(ewy.WidgetProps.CustomText);
		// The mask image is copied only when its data has at least one byte; otherwise e keeps its
		// own mask settings.
		byte[] ec = ewy.WidgetProps.Background.MaskImage.Data;
		int ed;
		if (ec != null) ed = ((Array)ec).Length; else {
			ed = 0;
		}
		if (ed > 0) {
			e.WidgetProps.Background.MaskImage.Data = SBBufferUtils.__Global.CloneArray(ewy.WidgetProps.Background.MaskImage.Data);
			e.WidgetProps.Background.MaskImage.Width = ewy.WidgetProps.Background.MaskImage.Width;
			e.WidgetProps.Background.MaskImage.Height = ewy.WidgetProps.Background.MaskImage.Height;
			e.WidgetProps.Background.MaskImage.ImageType = ewy.WidgetProps.Background.MaskImage.ImageType;
			e.WidgetProps.Background.MaskImage.ColorSpaceType = ewy.WidgetProps.Background.MaskImage.ColorSpaceType;
			e.WidgetProps.Background.MaskImage.BitsPerComponent = ewy.WidgetProps.Background.MaskImage.BitsPerComponent;
			e.WidgetProps.Background.MaskImage.Interpolate = ewy.WidgetProps.Background.MaskImage.Interpolate;
		}
		// Each widget image is cloned into a new TElPDFImage and appended, so images already on e
		// are kept. If CopyTo or Add throws, the new image goes to zE.J and the exception is
		// rethrown, leaving the images added earlier in place.
		int w = ewy.WidgetProps.Images.Count - 1;
		int y = 0;
		if (y <= w) {
			w++;
			do {
				SBPDF.TElPDFImage z = new SBPDF.TElPDFImage();
				try {
					(ewy.WidgetProps.Images[y] as SBPDF.TElPDFImage).CopyTo(z);
					e.WidgetProps.Images.Add(z);
				} catch (Exception) {
					object cg = z;
					zE.J(ref cg);
					z = (SBPDF.TElPDFImage)cg;
					throw;
				}
				y++;
			} while (y != w);
		}
		// A null v ends the method here. P equal to "all" or "*", in any letter case, marks every
		// page of e and sets ShowOnAllPages.
		if (v != null) if (!SBStrUtils.__Global.StringEqualsIgnoreCase(v.P, "all") ? SBStrUtils.__Global.StringEqualsIgnoreCase(v.P, "*") : true) {
			w = e.WidgetProps.PagesToPlaceOnCount - 1;
			y = 0;
			if (y <= w) {
				w++;
				do {
					e.WidgetProps[y] = true;
					y++;
				} while (y != w);
			}
			e.WidgetProps.ShowOnAllPages = true;
		} else {
			// Otherwise "first" becomes 0 and "last" becomes count-1 before zE.n turns the text
			// into indices; with 5 pages, "first,last" becomes "0,4". With 0 pages, "last" becomes
			// -1, which the range check below skips.
			string ch = SBStrUtils.__Global.StringToLower(v.P);
			ch = SBStrUtils.__Global.StringReplace(ch, "first", "0");
			ch = SBStrUtils.__Global.StringReplace(ch, "last", SBStrUtils.__Global.IntToStr(e.WidgetProps.PagesToPlaceOnCount - 1));
			int[] cj = zE.n(ch);
			int[] eg = cj;
			int eh;
			if (cj != null) eh = ((Array)eg).Length; else {
				eh = 0;
			}
			if (eh > 0) {
				w = e.WidgetProps.PagesToPlaceOnCount - 1;
				y = 0;
				if (y <= w) {
					w++;
					do {
						e.WidgetProps[y] = false;
						y++;
					} while (y != w);
				}
				// All flags were cleared above, and each index from 0 to count-1 is set here while
				// any other index is skipped. ShowOnAllPages is cleared when no index was in range
				// or zE.n returned none; otherwise it keeps e's value.
				bool db = false;
				int[] ei = cj;
				int ej;
				if (cj != null) ej = ((Array)ei).Length; else {
					ej = 0;
				}
				w = ej - 1;
				y = 0;
				if (y <= w) {
					w++;
					do {
						if (cj[y] >= 0 & cj[y] < e.WidgetProps.PagesToPlaceOnCount) {
							e.WidgetProps[cj[y]] = true;
							db = true;
						}
						y++;
					} while (y != w);
				}
				if (!db) e.WidgetProps.ShowOnAllPages = false;
			} else e.WidgetProps.ShowOnAllPages = false;
		}
	}
	/// <summary>
	/// Element factory returning a default-constructed QKc.
	/// </summary>
	public override zs Lj() => new QKc();

	/// <summary>
	/// Copies from another QKc, calling zE.Y() first when source is of another type. Values pass
	/// through the getter and setter pairs, so l masks the allowed changes again, the policy OID is
	/// rebuilt from its text form, and C is decoded again from the text that f() produces.
	/// </summary>
	public override void ko(zs source) {
		QKc self = this;
		if (!(source is QKc)) zE.Y();
		self.R((source as QKc).Ud());
		self.J((source as QKc).Un());
		self.Y((source as QKc).Ux());
		self.K((source as QKc).Ua());
		self.S((source as QKc).Uh());
		self.g((source as QKc).UY());
		self.H((source as QKc).UV());
		self.l((source as QKc).Uf());
		self.p((source as QKc).Uz());
		self.E((source as QKc).Oj());
		self.O((source as QKc).OU());
		self.f((source as QKc).OO());
		self.Z((source as QKc).Ok());
		self.VB((source as QKc).OQ());
		// Real-valued geometry comes straight from the source's ewy, and the remaining fields are
		// copied directly. Fields not named here, such as L, exe, N, h, exg and T, keep this
		// instance's values, and exb is cloned rather than shared.
		ewy.WidgetProps.HeightReal = (source as QKc).ewy.WidgetProps.HeightReal;
		ewy.WidgetProps.WidthReal = (source as QKc).ewy.WidgetProps.WidthReal;
		ewy.WidgetProps.OffsetXReal = (source as QKc).ewy.WidgetProps.OffsetXReal;
		ewy.WidgetProps.OffsetYReal = (source as QKc).ewy.WidgetProps.OffsetYReal;
		k = (source as QKc).k;
		exa = (source as QKc).exa;
		ewy.SigningTime = (source as QKc).w_.SigningTime;
		B = (source as QKc).B;
		G = (source as QKc).G;
		q = (source as QKc).q;
		exb = SBBufferUtils.__Global.CloneArray((source as QKc).exb);
		I = (source as QKc).I;
		exd = (source as QKc).exd;
		exc = (source as QKc).exc;
		D = (source as QKc).D;
		exf = (source as QKc).exf;
	}
	public QKc() {
		ewy = new SBPDF.TElPDFSignature(null);
		A = "";
		F = 0;
		X = false;
		ewz = SBUtils.__Global.EmptyArray();
		P = "";
		C = SBUtils.__Global.EmptyArray();
		k = 0;
		exa = "";
		B = SBDateUtils.__Global.EmptyDateTime();
		q = "SHA256";
		exb = SBUtils.__Global.EmptyArray();
		L = -1;
		G = false;
		exf = false;
		I = 1;
		exd = "";
		exc = SBX509.TSBCertificateValidity.cvChainUnvalidated;
		D = 0;
		exe = false;
		N = 0;
		h = "";
		exg = "";
		T = "";
	}

	/// <summary>
	/// ewy is passed to zE.J by reference and the returned value is stored back before base.Lu
	/// runs, so this object's own signature is handled first.
	/// </summary>
	public override void Lu() {
		object signature = ewy;
		zE.J(ref signature);
		ewy = (SBPDF.TElPDFSignature)signature;
		base.Lu();
	}
	/// <summary>
	/// These SpecialName forwarders map the names that ko reads onto the short accessors; OG
	/// forwards to Up, and Vu forwards to the SignatureName setter S.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public string Ud() => U();
	[System.Runtime.CompilerServices.SpecialName]
	public string Un() => O();
	[System.Runtime.CompilerServices.SpecialName]
	public string Ux() => Q();
	[System.Runtime.CompilerServices.SpecialName]
	public string Ua() => p();
	[System.Runtime.CompilerServices.SpecialName]
	public string Uh() => E();
	[System.Runtime.CompilerServices.SpecialName]
	public void Vu(string value) => S(value);
	[System.Runtime.CompilerServices.SpecialName]
	public int UY() => M();
	[System.Runtime.CompilerServices.SpecialName]
	public string UV() => t();
	[System.Runtime.CompilerServices.SpecialName]
	public int Uf() => d();
	[System.Runtime.CompilerServices.SpecialName]
	public bool Uz() => n();
	[System.Runtime.CompilerServices.SpecialName]
	public byte[] Oj() => x();
	[System.Runtime.CompilerServices.SpecialName]
	public bool OU() => a();
	[System.Runtime.CompilerServices.SpecialName]
	public string OO() => Y();
	[System.Runtime.CompilerServices.SpecialName]
	public string Ok() => V();
	[System.Runtime.CompilerServices.SpecialName]
	public string OQ() => f();
	[System.Runtime.CompilerServices.SpecialName]
	public string OG() => Up();
}
#endregion //QKc
}

// The public-key (certificate) security handler (issue 21) exists in no file of the repo; written from its callers (the
// unit's own __Global, its error classes, Core/CommonHelpers.cs (handler registration), the PDF engines). It registers
// under its filter name; as an encryption handler it is a declaration: adding recipients, encrypting or decrypting with
// it raise "unsupported". Its signing half (CMS signatures over the signed byte ranges) is
// TElPDFPublicKeySecurityHandler.Signing.cs. Replaces TElPDFPublicKeySecurityHandler.Declarations.cs.
namespace SBPDFSecurity
{
	public enum TSBPDFPublicKeySignatureType { pstPKCS7SHA1, pstPKCS1SHA1, pstX509RSASHA1 }

	public class EElPDFPublicKeySecurityHandlerError : Pdf.EElPDFSecurityHandlerError
	{
		public EElPDFPublicKeySecurityHandlerError() : base(__Global.SPDFUnsupportedFeature) { }
	}

	public partial class TElPDFPublicKeySecurityHandler : Pdf.TElPDFSecurityHandler
	{
		public new class MetaClass : Pdf.TElPDFSecurityHandler.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			public override object @new() { return new TElPDFPublicKeySecurityHandler(); }
		}

		public override Pdf.TElPDFSecurityHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public override string GetName() { return "Adobe.PubSec"; }

		public override bool IsEncryptionHandler() { return true; }

		public int AddRecipientGroup()
		{
			throw new EElPDFPublicKeySecurityHandlerError();
		}

		public TElPDFPublicKeyRecipientGroup this[int Index]
		{
			get { throw new EElPDFPublicKeySecurityHandlerError(); }
		}

		public int RecipientGroupCount
		{
			get { throw new EElPDFPublicKeySecurityHandlerError(); }
		}

	}

	public class TElPDFPublicKeyRecipientGroup : SBBaseClasses.TSBDisposableBase
	{
		public SBPDFUtils.TElPDFPermissions Permissions = new SBPDFUtils.TElPDFPermissions();

		public void AddRecipient(SBX509.TElX509Certificate Certificate)
		{
			throw new EElPDFPublicKeySecurityHandlerError();
		}

		public int RecipientInfoCount
		{
			get { throw new EElPDFPublicKeySecurityHandlerError(); }
		}

		public SBPKCS7Utils.TElPKCS7Issuer get_RecipientInfos(int Index)
		{
			throw new EElPDFPublicKeySecurityHandlerError();
		}

		public bool RecipientInfoMatch(int Index, SBX509.TElX509Certificate Certificate)
		{
			throw new EElPDFPublicKeySecurityHandlerError();
		}
	}
}

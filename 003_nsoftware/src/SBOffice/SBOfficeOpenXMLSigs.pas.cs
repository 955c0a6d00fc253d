/*
 * Abstract base for a signature view that holds its Office Open XML package and current signature
 * handler. Setting a handler goes through the package, which does the attaching, so the view needs
 * a package first.
 */
using SBConstants;
using SBXMLDefs;
using SBMIME;
using SBBaseClasses;
using SBOfficeCommon;

namespace SBOffice
{
	public abstract class TElOfficeOpenXMLSignatureView : TSBDisposableBase
	{
		protected internal TElOfficeOpenXMLPackage FPackage;
		protected internal TElOfficeOpenXMLCustomSignatureHandler FSignatureHandler;
		
		protected internal void SetSignatureHandler(TElOfficeOpenXMLCustomSignatureHandler  Value)
		{
			// Fails when the view has no package, such as after Destroy or when built with null.
			if (FPackage == null)
				throw new EElOfficeDocumentError((733205), "The signature handler is not attached to a document");
			FPackage.AttachSignatureHandlerToSignatureView(Value, this);
		}

		public TElOfficeOpenXMLSignatureView(TElOfficeOpenXMLPackage APackage) : base()
		{
			this.FPackage = APackage;
			FSignatureHandler = null;
		}

		public override void Destroy()
		{
			// Only clears references; the package and handler are not destroyed here.
			FPackage = null;
			FSignatureHandler = null;
			base.Destroy();
		}

		public TElOfficeOpenXMLCustomSignatureHandler SignatureHandler
		{
			get
			{
				return FSignatureHandler;
			}
			set
			{
				this.SetSignatureHandler(value);
			}
		}
		
		public TElOfficeOpenXMLPackage Package
		{
			get
			{
				return FPackage;
			}
		}
	}
}

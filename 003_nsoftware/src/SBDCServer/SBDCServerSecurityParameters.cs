/*
 * Declares server-side security settings, a single RequireSignature flag, and a base handler for
 * validating request signatures whose ValidateSignature and GetName both throw an
 * unsupported-operation error until a subclass overrides them.
 */
using SBDC;
using SBDCServer;
using SBDCEnc;
using SBUtils;
using SBBaseClasses;
using SBRDN;

namespace SBDCServer
{
	public class TElDCServerSecurityParameters : TSBDisposableBase
	{
		protected internal bool FRequireSignature;
		
		public TElDCServerSecurityParameters()
		{
		}

		public override void Destroy()
		{
			base.Destroy(); 
		}
		
		public bool RequireSignature
		{
			get { return FRequireSignature; }
			set { FRequireSignature = value; }
		}
	}
	
	public class TElDCServerRequestSignatureHandler : TSBDisposableBase
	{
		public virtual void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, SBStringList.TElStringList SigParams)
		{
			throw new EElDCServerError("Unsupported operation");
		}
		
		public virtual string GetName()
		{
			throw new EElDCServerError("Unsupported operation");
		}
	}
}

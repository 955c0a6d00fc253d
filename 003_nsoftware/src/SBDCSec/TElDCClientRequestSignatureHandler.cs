// SBDCSec's client request-signature handler base, moved unchanged out of SbDCClientTemplates.pas.cs (which
// stays out: it repeats SBBaseClasses.Component; its AsyncStateReplyHelper.FindStateByDocumentID is in Core/AsyncStateReplyHelper.FindState.cs
// now).
using System;
using System.IO;
namespace SBDCSec
{
	/// <summary>
	/// Base handler whose operations all throw, so a subclass must override each operation it
	/// supports.
	/// </summary>
	public class TElDCClientRequestSignatureHandler : SBBaseClasses.TSBDisposableBase {
		public virtual byte[] SignHash(byte[] Hash, TElDCParameters Pars, SBStringList.TElStringList SigParams)
		{
			 throw new EElDCSigningError("Unsupported operation");
		}
		
		public virtual string GetName()
		{
			 throw new EElDCSigningError("Unsupported operation");
		}
	}
}

using System;
using System.IO;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// (Replaces TElOfficeDocument.SigningSide.Declarations.cs: the document's signing side is TElOfficeDocument.Signing.cs
	/// now.) Minimal declarations of the sub-documents the Office signer/verifier engines name whose units are not built
	/// (TElOfficeBinaryDocument; the OpenDocument document is TElOpenOfficeDocument.cs now) and the binary invalid signature handler: the document never
	/// makes them.
	/// </summary>
	public class TElOfficeBinaryInvalidSignatureHandler : TElOfficeCustomSignatureHandler
	{
		public TElOfficeBinaryInvalidSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public string ErrorMessage { get; set; }

		public override string GetName() { return "BinaryInvalid"; }

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { throw new EElOfficeError(733197, "Unsupported signature handler: " + GetName()); }

		public override void Reset() { }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw new EElOfficeError(733197, "Unsupported signature handler: " + GetName()); }
	}

	/// <summary>Declaration of the unbuilt first-commit TElOfficeBinaryDocument (no member is named).</summary>
	public class TElOfficeBinaryDocument
	{
	}
}

/*
 * Holds three things: a signature requirement's handler type and script name, an exception type
 * for signature errors, and an internal record that pairs a removed signature, or its info, with a
 * removal option. The handler's two strings start empty and are exposed only through getters. The
 * exception adds no behaviour and passes each constructor's arguments straight to EElPDFError. The
 * removal record takes ownership of the object it is given and frees it in its own Destroy.
 */
using System;

using SBBaseClasses;
using SBPDFCore;

namespace Pdf
{

/// <summary>
/// A class for handling signature requirement dictionary.
/// </summary>
public class TElPDFRequirementHandler	: TSBDisposableBase
{
	// Fields
	/// <summary>HandlerType holder field.</summary>
	protected internal string FHandlerType;
	/// <summary>ScriptName holder field.</summary>
	protected internal string FScriptName;

	/// <summary>
	/// The constructor of the class.
	/// </summary>
	public TElPDFRequirementHandler() : base()
	{
		// Both strings start empty rather than null. With no setters, they change only through the
		// protected internal fields.
		FHandlerType = SBStrUtils.__Global.EmptyString;
		FScriptName = SBStrUtils.__Global.EmptyString;
	}

	public override void Destroy()
	{
		// Each string is released before base.Destroy runs.
		SBUtils.__Global.ReleaseString(ref FHandlerType);
		SBUtils.__Global.ReleaseString(ref FScriptName);
		base.Destroy();
	}

	/// <summary>
	/// A string indicating the type of signature requirement handler.
	/// </summary>
	public string HandlerType
	{
		get
		{
			// Returns the field as stored, which is empty unless something sets FHandlerType
			// directly.
			return FHandlerType;
		}
	}
	/// <summary>
	/// The script, associated with the handler.
	/// </summary>
	public string ScriptName
	{
		get
		{
			return FScriptName;
		}
	}
}

/// <summary>
/// Being a distinct subtype lets a catch block tell signature failures apart from other EElPDFError
/// cases, while every base constructor shape stays available.
/// </summary>
public class EElPDFSignatureError	: SBPDFCore.EElPDFError
{

public EElPDFSignatureError(string AMessage) : base(AMessage) {
}

public EElPDFSignatureError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
}

public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
}

public EElPDFSignatureError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
}

public EElPDFSignatureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
}

public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
}

public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
}

public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
}

public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
}

public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
}

public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
}
}

/// <summary>
/// Each constructor fills just one of FSignature and FSignatureInfo, so the other stays null for
/// the life of the instance.
/// </summary>
internal class TElPDFRemovedSignatureInfo	: TSBDisposableBase
{
	private TElPDFSignature FSignature;
	private TElPDFSignatureInfo FSignatureInfo;
	/// <summary>
	/// Stored exactly as passed in. Nothing in this class reads or checks the value.
	/// </summary>
	private short FRemoveOption;

	public TElPDFRemovedSignatureInfo(TElPDFSignature ASignature, short ARemoveOption) :
		base()
	{
		// The passed object becomes owned here and is freed in Destroy, so the caller must not
		// free or use it after this record is destroyed.
		FSignature = ASignature;
		FRemoveOption = ARemoveOption;
	}

	public TElPDFRemovedSignatureInfo(TElPDFSignatureInfo ASignatureInfo, short ARemoveOption) :
		base()
	{
		FSignatureInfo = ASignatureInfo;
		FRemoveOption = ARemoveOption;
	}

	public override void Destroy()
	{
		object obj;

		// FreeAndNil works on an object by ref. Each field is therefore copied into obj, freed,
		// and then written back from obj.
		obj = FSignature;
		SBUtils.__Global.FreeAndNil(ref obj);
		FSignature = (TElPDFSignature)obj;
		obj = FSignatureInfo;
		SBUtils.__Global.FreeAndNil(ref obj);
		FSignatureInfo = (TElPDFSignatureInfo)obj;
		// Both fields are handled before base.Destroy, whichever constructor was used.
		base.Destroy();
	}

	public TElPDFSignature Signature
	{
		get
		{
			return FSignature;
		}
	}
		
	public TElPDFSignatureInfo SignatureInfo
	{
		get
		{
			return FSignatureInfo;
		}
	}

	public short RemoveOption
	{
		get
		{
			return FRemoveOption;
		}
	}
}

}

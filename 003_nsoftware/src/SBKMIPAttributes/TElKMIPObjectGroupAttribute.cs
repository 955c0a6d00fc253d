using System;

using SBKMIPAttributes;
using SBKMIPEncodingCommon;
using SBKMIPConstants;

using SBBufferUtils;

namespace SBKMIPAttributes
{
using SBKMIPEncodingCommon;
using SBBufferUtils;
using SBKMIPConstants;
using System;

/// <summary>
///   <para>ObjectGroup attribute describes user group the KMIP object is assigned to.</para>
/// </summary>
/// <remarks>
///   <para>ObjectGroup attribute describes user group the KMIP object is assigned to.</para>
/// </remarks>
public class TElKMIPObjectGroupAttribute : TElKMIPStringAttribute
{
	
	/// <summary>
	/// The value is stored without any check. FMultiple allows several groups per object, and Index
	/// tells them apart.
	/// </summary>
	public TElKMIPObjectGroupAttribute(string Value = "", int Index = 0) : base()
	{
		this.FValue = Value;
		this.FName = "Object Group";
		this.FMultiple = true;
		this.FIndex = Index;
	}
	public override bool IsSet()
	{
		bool fn;
		fn = base.IsSet();
		return fn;
	}
}
}

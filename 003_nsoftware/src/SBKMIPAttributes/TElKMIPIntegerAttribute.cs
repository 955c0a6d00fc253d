/*
 * Base for attributes whose value is a single int kept in FValue. The Value property routes writes
 * through the virtual SetValue, so subclasses can range-check them, and Clear resets the value to
 * 0.
 */
using SBKMIPAttributes;
using SBKMIPEncodingCommon;
using SBKMIPConstants;

using SBBufferUtils;

namespace SBKMIPAttributes
{
using SBKMIPEncodingCommon;
using SBBufferUtils;
using SBKMIPConstants;

/// <summary>
///   <para>Attributes with integer-based value </para>
/// </summary>
/// <remarks>
///   <para>Attributes with integer-based value </para>
/// </remarks>
public class TElKMIPIntegerAttribute : TElKMIPAttribute
{
	protected internal int FValue;
	
	protected internal virtual void SetValue(int Value)
	{
		FValue = Value;
	}
	
	protected internal override void Clear()
	{
		base.Clear();
		FValue = 0;
	}
	public override bool IsSet()
	{
		bool fn;
		fn = base.IsSet();
		return fn;
	}
	
	/// <summary>
	/// Copies the source's stored integer straight into FValue, so a subclass's SetValue check does
	/// not run on assignment. A source that is not an integer attribute throws.
	/// </summary>
	public override void Assign(TElKMIPAttribute Source)
	{
		if (!(Source is TElKMIPIntegerAttribute))
		{
			throw new EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FValue = (Source as TElKMIPIntegerAttribute).Value;
	}

	public int Value
	{
		get
		{
			return FValue;
		}
		set
		{
			SetValue(value);
		}
	}

    public TElKMIPIntegerAttribute()
    {

    }
}
}

/*
 * Holds a name with its hashed form under a salt, iteration count and zone. The constructor,
 * SetName and Validate each store their inputs and then call Recalc, which overwrites Value, Text
 * and Domain so these stay in step.
 */
namespace SBDNSSEC
{
	#pragma warning disable 109, 114, 219, 429, 168, 162
	internal class TElNSEC3Hash : SBBaseClasses.TSBDisposableBase
	{
	private string FDomain;
	
	private ushort FIterations;
	
	private string FName;
	
	private byte[] FSalt;
	
	private string FText;
	
	private byte[] FValue;
	
	private string FZone;

	/// <summary>
	/// Value must be computed first, because Text and Domain are both derived from it.
	/// </summary>
	internal void Recalc() 
	{
		FValue = __Global.HashNSEC3ToBuffer(FName, FSalt, FIterations);
		FText = __Global.NSEC3HashToString(FValue, true);
		FDomain = __Global.NSEC3HashToDomainName(FValue, FZone, true);
	}
	
	
	/// <summary>
	/// A name that SameText matches to the current one leaves the cached results untouched, so no
	/// rehash happens.
	/// </summary>
	internal void SetName(string AValue) 
	{
		if (!SBStrUtils.__Global.SameText(FName, AValue))
		{
			FName = AValue;
			Recalc();
		}
	}
	
	
	public TElNSEC3Hash(string AName, string AZone, byte[] ASalt, ushort AIterations)
	{
		FIterations = AIterations;
		FName = AName;
		FSalt = SBBufferUtils.__Global.CloneArray(ASalt);
		FZone = AZone;
		Recalc();
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FDomain);
		SBUtils.__Global.ReleaseString(ref FName);
		SBUtils.__Global.ReleaseArray(ref FSalt);
		SBUtils.__Global.ReleaseString(ref FText);
		SBUtils.__Global.ReleaseArray(ref FValue);
		SBUtils.__Global.ReleaseString(ref FZone);
	}
	
	/// <summary>
	/// Rehashes only when the iteration count or the salt contents differ, so identical parameters
	/// cost nothing.
	/// </summary>
	public void Validate(byte[] ASalt, ushort AIterations)
	{
		if ((FIterations != AIterations) || (!SBBufferUtils.__Global.CompareMem(FSalt, ASalt)))
		{
			FIterations = AIterations;
			FSalt = SBBufferUtils.__Global.CloneArray(ASalt);
			Recalc();
		}
	}
	
	public string Domain { get { return FDomain; } }
	
	public ushort Iterations { get { return FIterations; } }
	
	public string Name { get { return FName; } set { SetName(value); } }
	
	public byte[] Salt { get { return FSalt; } }
	
	public string Text { get { return FText; } }
	
	public byte[] Value { get { return FValue; } }
	
	public string Zone { get { return FZone; } }
	}
}

/*
 * Holds one entry's fields (type, mode, time, flags, name, value, version and comment) as the item
 * type of TElMailWriterEntryList. New entries start from InitDefaults, Assign copies another entry
 * or resets, and the getters expose the fields, with the time returned as text.
 */
using System;

namespace SecureBlackbox
{

public class TElMailWriterEntry : TmpSBItem
{
	protected internal int FEntryType;
	protected internal int FMode;
	protected internal System.DateTime FTime;
	protected internal bool FEnabled;
	protected internal string FName;
	protected internal string FValue;
	protected internal int FVersion;
	protected internal bool FRequired;
	protected internal string FComment;

	/// <summary>
	/// Defaults are mode 3 and version 1, disabled and not required, with an empty time and empty
	/// strings.
	/// </summary>
	protected internal void InitDefaults()
	{
		FEntryType = 0;
		FMode = 3;
		FTime = SBBase.EmptyDateTime();
		FEnabled = false;
		FName = System.String.Empty;
		FValue = System.String.Empty;
		FVersion = 1;
		FRequired = false;
		FComment = System.String.Empty;
	}

	/// <summary>
	/// A null source resets to defaults, and a source of another type raises an invalid cast.
	/// Otherwise base data is copied first, then every field, with the time cloned.
	/// </summary>
	public override void Assign(TmpSBItem ASource)
	{
		if (ASource == null){
			InitDefaults();
			return;
		}

		if (!(ASource is TElMailWriterEntry))
			SBBase.RaiseInvalidCast();
		base.Assign(ASource);
		TElMailWriterEntry source = ASource as TElMailWriterEntry;
		FEntryType = source.FEntryType;
		FMode = source.FMode;
		FTime = SBDateUtils.__Global.DateTimeClone(source.FTime);
		FEnabled = source.FEnabled;
		FName = source.FName;
		FValue = source.FValue;
		FVersion = source.FVersion;
		FRequired = source.FRequired;
		FComment = source.FComment;
	}

	public override TmpSBItem CreateNew()
	{
		return new TElMailWriterEntry();
	}

	public TElMailWriterEntry()
	{
		InitDefaults();
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public int GetEntryType()
	{
		return FEntryType;
	}

	public int GetMode()
	{
		return FMode;
	}

	/// <summary>
	/// Returns the time as text through DateTimeToStr rather than as a DateTime.
	/// </summary>
	public string GetTime()
	{
		return SBBase.DateTimeToStr(FTime);
	}

	public bool GetEnabled()
	{
		return FEnabled;
	}

	public string GetName()
	{
		return FName;
	}

	public string GetValue()
	{
		return FValue;
	}

	public int GetVersion()
	{
		return FVersion;
	}

	public bool GetRequired()
	{
		return FRequired;
	}

	public string GetComment()
	{
		return FComment;
	}

	/// <summary>
	/// These aliases return the same values as their getters.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]public int EntryTypeValue()
	{
	return GetEntryType();
	}

	[System.Runtime.CompilerServices.SpecialName]public int ModeValue()
	{
	return GetMode();
	}

	[System.Runtime.CompilerServices.SpecialName]public int VersionValue()
	{
	return GetVersion();
	}
}  // class TElMailWriterEntry
} // namespace body

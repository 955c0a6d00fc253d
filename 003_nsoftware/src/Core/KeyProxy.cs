/*
 * Wraps an optional IValueHolder and exposes its four int slots, three string slots, one bool slot
 * and one byte-array slot as get/set method pairs and matching properties. Every accessor checks
 * handle first. With no holder attached, getters return 0, an empty string, false or
 * ValueUtilities.EmptyBytes(), and setters do nothing. Attach swaps in a new holder, while Detach
 * and DisposeManaged clear it. Values are therefore kept only in the holder and never in fields of
 * this class.
 */
namespace Core;

[ParamInfo("SSHTerm", 2384, "")]
public class KeyProxy : CloneableItem
{
	/// <summary>
	/// The backing holder, where null means detached. It is public, so code can also assign it
	/// directly without going through Attach.
	/// </summary>
	public IValueHolder handle;

	public KeyProxy()
	{
		handle = null;
	}

	public int GetPrimaryInt()
	{
		// Each int getter reads the holder slot with the same ordinal: GetPrimaryInt reads
		// GetIntValue1 and GetFourthInt reads GetIntValue4.
		return handle != null ? handle.GetIntValue1() : 0;
	}

	public void SetPrimaryInt(int value)
	{
		// Writes made while detached are dropped silently, and a holder attached later will not
		// see them.
		if (handle != null) { handle.SetIntValue1(value); }
	}

	public int GetSecondaryInt()
	{
		return handle != null ? handle.GetIntValue2() : 0;
	}

	public void SetSecondaryInt(int value)
	{
		if (handle != null) { handle.SetIntValue2(value); }
	}

	public int GetThirdInt()
	{
		return handle != null ? handle.GetIntValue3() : 0;
	}

	public void SetThirdInt(int value)
	{
		if (handle != null) { handle.SetIntValue3(value); }
	}

	public int GetFourthInt()
	{
		return handle != null ? handle.GetIntValue4() : 0;
	}

	public void SetFourthInt(int value)
	{
		if (handle != null) { handle.SetIntValue4(value); }
	}

	public string GetFirstText()
	{
		return handle != null ? handle.GetStringValue1() : "";
	}

	public void SetFirstText(string value)
	{
		if (handle != null) { handle.SetStringValue1(value); }
	}

	public string GetSecondText()
	{
		return handle != null ? handle.GetStringValue2() : "";
	}

	public void SetSecondText(string value)
	{
		if (handle != null) { handle.SetStringValue2(value); }
	}

	public string GetThirdText()
	{
		return handle != null ? handle.GetStringValue3() : "";
	}

	public void SetThirdText(string value)
	{
		if (handle != null) { handle.SetStringValue3(value); }
	}

	public bool GetFlag()
	{
		return handle != null ? handle.GetBoolValue1() : false;
	}

	public void SetFlag(bool value)
	{
		if (handle != null) { handle.SetBoolValue1(value); }
	}

	public byte[] GetBytes()
	{
		// A detached read comes from ValueUtilities.EmptyBytes() rather than being null.
		return handle != null ? handle.GetBytesValue1() : ValueUtilities.EmptyBytes();
	}

	public void SetBytes(byte[] value)
	{
		if (handle != null) { handle.SetBytesValue1(value); }
	}

	public override void DisposeManaged()
	{
		// This class only drops its reference to the holder before the base cleanup runs.
		handle = null;
		base.DisposeManaged();
	}

	public void Attach(object value)
	{
		// Detach runs first, so an argument that is not an IValueHolder (null included) leaves the
		// proxy detached instead of keeping the previous holder.
		Detach();
		if (value is IValueHolder holder) { handle = holder; }
	}

	public void Detach()
	{
		handle = null;
	}

	/// <summary>
	/// The properties forward to the method pairs, so they share the same detached defaults.
	/// </summary>
	public int PrimaryInt
	{
		get { return GetPrimaryInt(); }
		set { SetPrimaryInt(value); }
	}

	public int SecondaryInt
	{
		get { return GetSecondaryInt(); }
		set { SetSecondaryInt(value); }
	}

	public int ThirdInt
	{
		get { return GetThirdInt(); }
		set { SetThirdInt(value); }
	}

	public int FourthInt
	{
		get { return GetFourthInt(); }
		set { SetFourthInt(value); }
	}

	public string FirstText
	{
		get { return GetFirstText(); }
		set { SetFirstText(value); }
	}

	public string SecondText
	{
		get { return GetSecondText(); }
		set { SetSecondText(value); }
	}

	public string ThirdText
	{
		get { return GetThirdText(); }
		set { SetThirdText(value); }
	}

	public bool Flag
	{
		get { return GetFlag(); }
		set { SetFlag(value); }
	}

	public byte[] Bytes
	{
		get { return GetBytes(); }
		set { SetBytes(value); }
	}
}

/*
 * Holds one device's seven public fields, all set by the constructor, and compares devices by
 * value across all seven.
 */
namespace FtpClient
{       
internal sealed class DeviceRecord
{
	public int Number;
	public string Code;
	public string Group;
	public bool IsActive;
	public string Name;
	public string Model;
	public string SerialNumber;
	public DeviceRecord(int number, string code, string group, bool isActive, string name, string model, string serialNumber) {
		Number = number; Code = code; Group = group; IsActive = isActive; Name = name; Model = model; SerialNumber = serialNumber;
	}

	/// <summary>
	/// Code and IsActive are omitted: number 3, name A, model M, serial S, group G gives "3: A(M,
	/// s/n: S, G)".
	/// </summary>
	public override string ToString()
	{
		return Number.ToString() + ": " + Name + "(" + Model + ", s/n: " + SerialNumber + ", " + Group + ")";
	}

	public override bool Equals(object obj)
	{
		DeviceRecord other = obj as DeviceRecord;
		if (other == null) return false;
		else return Number == other.Number && Code == other.Code && Group == other.Group && IsActive == other.IsActive && Name == other.Name && Model == other.Model && SerialNumber == other.SerialNumber;
	}

	/// <summary>
	/// XORs all seven field hashes, matching Equals; every string field must be non-null or this
	/// throws.
	/// </summary>
	public override int GetHashCode()
	{
		return Number.GetHashCode() ^ Code.GetHashCode() ^ Group.GetHashCode() ^ IsActive.GetHashCode() ^ Name.GetHashCode() ^ Model.GetHashCode() ^ SerialNumber.GetHashCode();
	}
}

}

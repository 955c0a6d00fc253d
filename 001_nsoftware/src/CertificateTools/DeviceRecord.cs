/*
 * Holds descriptive fields for one device and gives it value equality and a one-line text form.
 */
using System;

namespace CertificateTools {
internal class DeviceRecord {
	public int Index;
	public string Title;
	public string Location;
	public bool IsActive;
	public string Model;
	public string Vendor;
	public string SerialNumber;
	public long Id;

	public DeviceRecord(int index, string title, string location, bool isActive, string model, string vendor, string serialNumber, long id) {
		Index = index;
		Title = title;
		Location = location;
		IsActive = isActive;
		Model = model;
		Vendor = vendor;
		SerialNumber = serialNumber;
		Id = id;
	}

	/// <summary>
	/// With Index 2, Model M, Vendor V, SerialNumber S and Location L, this yields "2: M(V, s/n: S,
	/// L)". Title, IsActive and Id are left out.
	/// </summary>
	public override string ToString() {
		return (Index.ToString() + ": " + Model + "(" + Vendor + ", s/n: " + SerialNumber + ", " + Location + ")");
	}

	public override bool Equals(object obj) {
		DeviceRecord other = obj as DeviceRecord;
		if ((object) other == null) {
			return false;
		}
		// Id takes no part in equality. GetHashCode2 combines the same seven fields, so equal
		// records hash alike.
		return Index == other.Index && Title == other.Title && Location == other.Location && IsActive == other.IsActive && Model == other.Model && Vendor == other.Vendor && SerialNumber == other.SerialNumber;
	}

	public override int GetHashCode() {
		return GetHashCode2();
	}

	public int GetHashCode2() {
		return Index.GetHashCode() ^ Title.GetHashCode() ^ Location.GetHashCode() ^ IsActive.GetHashCode() ^ Model.GetHashCode() ^ Vendor.GetHashCode() ^ SerialNumber.GetHashCode();
	}
} // DeviceRecord
} // end of namespace CertificateTools

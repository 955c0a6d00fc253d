/*
 * Plain record of one device: index, category, location, enabled flag, name, model and serial
 * number, with value equality over all seven fields. ToString gives one line such as "2: Cam(X1,
 * s/n: 77, USB)", leaving out the category and the enabled flag.
 */
using System;
using System.ComponentModel.Design;

namespace XmlEncryption
{
    internal sealed class DeviceInfo2
    {
    	public int Index;
    	public string Category;
    	public string Location;
    	public bool Enabled;
    	public string Name;
    	public string Model;
    	public string SerialNumber;
    	public DeviceInfo2(int index, string category, string location, bool enabled, string name, string model, string serialNumber)
    	{
    		this.Index = index;
    		this.Category = category;
    		this.Location = location;
    		this.Enabled = enabled;
    		this.Name = name;
    		this.Model = model;
    		this.SerialNumber = serialNumber;
    	}
    	public override string ToString()
    	{
    		return (this.Index).ToString() + ": " + this.Name + "(" + this.Model + ", s/n: " + this.SerialNumber + ", " + this.Location + ")";
    	}
    	public override bool Equals(object obj)
    	{
    		DeviceInfo2 other = obj as DeviceInfo2;
    		if (other == null) return false;
    		// String fields compare by content, so separately built instances with the same values
    		// are equal.
    		return (this.Index == other.Index && this.Category == other.Category && this.Location == other.Location && this.Enabled == other.Enabled && this.Name == other.Name && this.Model == other.Model && this.SerialNumber == other.SerialNumber);
    	}
    	public override int GetHashCode()
    	{
    		// XOR of all seven field hashes, so equal instances hash alike; a null string field
    		// throws NullReferenceException here.
    		return (this.Index).GetHashCode() ^ 
    			(this.Category).GetHashCode() ^ 
    			(this.Location).GetHashCode() ^ 
    			(this.Enabled).GetHashCode() ^ 
    			(this.Name).GetHashCode() ^ 
    			(this.Model).GetHashCode() ^ 
    			(this.SerialNumber).GetHashCode();
    	}
    
    }
}

/*
 * Mutable record of a name, an address, a type and a port, with a display form and value equality.
 * WriteToString gives the quoted name followed by the address in angle brackets, or just the
 * address when the name is empty. Equals and GetHashCode look only at address and port, so entries
 * that differ only in name or type compare equal and hash alike.
 */
using euQ = AeadCipher.CloneableBase;
using System;
using ipw240P;

namespace ipw240P {
    internal sealed class Mye : euQ {

	/// <summary>
	/// The shorter constructors leave name and type empty and the port 0 unless one is given.
	/// </summary>
	public Mye() : this("", "", "", 0) {
	}

	public Mye(String addr) : this("", addr, "", 0) {
	}

	public Mye(String addr, int port) : this("", addr, "", port) {
	}

	private String name="";
	private String addr="";
	private String type="";
	private int port=0;

	public Mye(String name, String addr, String type, int port){
		this.name = name;
		this.addr = addr;
		this.type = type;
		this.port = port;
	}

	public String GetName() {
		return name;
	}

	public String GetAddress() {
		return addr;
	}

	public String GetAddressType() {
		return type;
	}

	public int GetPort() {
		return port;
	}

	public void SetName(String name) {
		this.name = name;
	}

	public void SetAddress(String addr) {
		this.addr = addr;
	}

	public void SetType(String type) {
		this.type = type;
	}

	public void SetPort(int port) {
		this.port = port;
	}

	public String WriteToString(){
		if (name.Length>0){
			return "\""+name+"\" <"+addr+">";
		}
		else {
			return addr;
		}
	}

	public override bool Equals(Object a) {
		if(a is Mye) {
			Mye AI = (Mye)a;
			return (addr.Equals(AI.GetAddress()) &&
				port == AI.GetPort());
		}
		return false;
	}

	/// <summary>
	/// The hash is the address hash times 31 plus the port, with a null address counting as 0.
	/// </summary>
	public override int GetHashCode() {
		return (addr == null ? 0 : addr.GetHashCode()) * 31 + port;
	}

	public override object Clone() {
		return MemberwiseClone();
	}
    }
}

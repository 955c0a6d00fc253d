using KKp = AeadCipher.CloneableBase;
namespace zalveZo {
	/// <summary>
	/// Holds a name together with a port number.
	/// </summary>
	internal sealed class IPPort : KKp {
		private string name;
		/// <summary>
		/// Stored exactly as given, with no range check.
		/// </summary>
		private int port;


/// <summary>
/// Creates a new instance of IPPort.
/// </summary>
public IPPort() : this("", 0) { }

/// <summary>
/// Creates a new instance of IPPort.
/// This overload sets the name.
/// </summary>
public IPPort(string s) : this(s, 0) { }

/// <summary>
/// Creates a new instance of IPPort.
/// This overload sets the value of all members.
/// </summary>
public IPPort(string s, int i) {
	name = s;
	port = i;
}
///<summary>
///Gets the name.
///</summary>
public string GetName() { return name; }

///<summary>
///Gets the port number.
///</summary>
public int GetPort() { return port; }


///<summary>
///Sets the name.
///</summary>
public void SetName(string value) { name = value; }

///<summary>
///Sets the port number.
///</summary>
public void SetPort(int value) { port = value; }

/// <summary> Creates a new copy of this IPPort.</summary>
public override object Clone() {
	// A shallow copy suffices: the fields are an immutable string and an int, so setting either on
	// the copy never changes the original.
	return MemberwiseClone();
}
	}
}

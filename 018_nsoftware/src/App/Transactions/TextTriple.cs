using System;

namespace App.Transactions {
	/// <summary>
	/// Holds an identifier, a name and a description as plain strings. The parameterless
	/// constructor starts all three as empty strings.
	/// </summary>
	internal sealed class TextTriple: System.ICloneable{

  public TextTriple(): this("", "", ""){
  }

	private string identifier = ""; 
	
	private string name = ""; 
	
	private string description = ""; 


	/**********************************/
	/**********PUBLIC METHODS***********/
	/**********************************/

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="name"></param>
	/// <param name="description"></param>
	/// <param name="id"></param>
	public TextTriple(string name, string description, string id) {

		// The constructor arguments are in the order name, description, id, while the
		// parameterless constructor passes three empty strings, so the order there has no effect.
		this.identifier = id;

		this.name = name;

		this.description = description;

	}

	/// <summary>
	/// Creates a copy of the current instance.
	/// </summary>
	/// <returns>The copy of the current instance.</returns>
	public object Clone() {
		// A shallow copy is enough because every field is an immutable string.
		return this.MemberwiseClone();
	}


	public string GetName() {
		return this.name;
	}

	public string GetDescription() {
		return description; 
	}

	public string GetIdentifier() {
		return this.identifier;
	}

	}
}

using System;


namespace Collections {
	/// <summary>
	/// Used as the data type of PasswordNeeded's delegate
	/// </summary>
	/// <param name="Sender">Type: System.Object.</param>
	/// <param name="NeededFor">Type: System.String.</param>
	/// <param name="Password">Type: System.String.</param>
	/// <param name="Cancel">Type: System.Boolean.</param>
	public delegate void PasswordNeededHandler(object Sender, string NeededFor, ref string Password, ref bool Cancel);
}

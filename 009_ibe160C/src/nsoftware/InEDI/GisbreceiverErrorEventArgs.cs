using System;
namespace nsoftware.InEDI
{
	/// <summary>
	/// Data supplied in an Error event.
	/// </summary>
	public class GisbreceiverErrorEventArgs : EventArgs
	{

	#region Public Properties

	/// <summary><para>A code indicating the reason for the error.</para></summary>
	public int ErrorCode
	{
		// This is zero unless the component fills in the internal field before raising the event.
		get
		{
			return _ErrorCode;
		}
	}

	/// <summary><para>The reason for the error.</para></summary>
	public string Description
	{
		get
		{
			return _Description;
		}
	}

	#endregion
	#region Constructors/Destructors

    ///<exclude/>
    public GisbreceiverErrorEventArgs() {}

    #endregion

	#region Private Internal Fields

	/// <summary>
	/// The error event leaves this null. Only the log event uses a charset to decode text.
	/// </summary>
	internal String Charset = null;
	internal Int32 _ErrorCode = 0;
	internal String _Description = null;

	#endregion
	} // GisbreceiverErrorEventArgs
}

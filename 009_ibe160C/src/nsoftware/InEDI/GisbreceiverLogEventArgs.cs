using System;
namespace nsoftware.InEDI
{
	/// <summary>
	/// Data supplied in an Log event.
	/// </summary>
	public class GisbreceiverLogEventArgs : EventArgs
	{

	#region Public Properties

	/// <summary><para>The type of log message this is.</para></summary>
	public string LogType
	{
		get
		{
			return _LogType;
		}
	}

	/// <summary><para>Current log message.</para></summary>
	public byte[] LogMessageB
	{
		get
		{
			return _LogMessageB;
		}
	}

	/// <summary><para>Current log message.</para></summary>
	public string LogMessage
	{
		// The text is decoded from LogMessageB on every read, using the charset captured when the
		// event was raised, so repeated reads allocate new strings.
		get
		{
      return ibe160C.Kb.U(LogMessageB, Charset);
		}
	}

	#endregion
	#region Constructors/Destructors

    ///<exclude/>
    public GisbreceiverLogEventArgs() {}

    #endregion

	#region Private Internal Fields

	internal String Charset = null;
	internal String _LogType = null;
	/// <summary>
	/// This holds the raw bytes handed to FireLog. The array is stored as given, not cloned.
	/// </summary>
	internal byte[] _LogMessageB = null;

	#endregion
	} // GisbreceiverLogEventArgs
}

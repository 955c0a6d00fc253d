namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// A Win32 error code returned by a system call, with the system's text for it.
	/// </summary>
	public class CSystemException : System.ComponentModel.Win32Exception
	{
		public CSystemException(int error) : base(error)
		{
		}
	}
}

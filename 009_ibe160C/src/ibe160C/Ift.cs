using System.ComponentModel;
using static ibe160C.Pb;

namespace ibe160C {
	/// <summary>
	/// Placeholder handler passed to the base class; SSL events arriving before an owner is wired
	/// up are discarded.
	/// </summary>
	internal sealed class Ift : JS {
    #region JS Members

    /// <summary>
    /// Required function to implement the JS interface
    /// </summary>
    public void FireSSLStatus(string a){}

		/// <summary>
		/// Required function to implement the JS interface
		/// </summary>
		public void FireSSLServerAuthentication(byte[] a, string b, string c, string d, bool[] e){}

    #endregion
  }
}

using ibe163O;
using System.ComponentModel;
using System.Web.Services;
using static ibe160C.Pb;
using static ibe081B.MessageBoxWithApplicationModal;
using static ibe168H.Licensing;
using static ibe166J.Runtime;
using static ibe108B.Holder;
using static ibe153C.Protocol;
using static ibe061A.Component;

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

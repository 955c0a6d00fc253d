using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// The information for a store.
	/// </summary>
	public class CertmgrStoreListEventArgs : EventArgs {
    internal string Charset = null;

    /// <summary>
    /// Null until the component assigns the store path.
    /// </summary>
    internal string _CertStore = null;
    /// <summary>
    /// The path for the store.
    /// </summary>
    public string CertStore { get {
      return _CertStore;
    } }

  }
}

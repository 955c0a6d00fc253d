using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data for a pending sign request, with the same method, hash, key and parameter fields
	/// as the completed form, plus Allow, the only value a handler can set.
	/// </summary>
	public class DCAuthSignRequestEventArgs : EventArgs 
	{
		internal string Charset;
		internal int _Method;
		internal string _HashAlgorithm;
		internal byte[] _Hash;
		internal string _KeyID;
		internal string _Pars;
		internal string _MethodPars;
		/// <summary>
		/// A bool field starts as false, so Allow reads false unless code in the assembly or a
		/// handler sets it.
		/// </summary>
		internal bool _Allow;
		public int Method
		{
			get { return _Method; }
		}
		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}
		public byte[] Hash
		{
			get { return _Hash; }
		}
		public string KeyID
		{
			get { return _KeyID; }
		}
		public string Pars
		{
			get { return _Pars; }
		}
		public string MethodPars
		{
			get { return _MethodPars; }
		}
		public bool Allow
		{
			get { return _Allow; }
			set
			{
				_Allow = value;
			}
		}
	}
}

/*
 * Event data describing a finished sign request: method code, hash algorithm, hash bytes, key id,
 * parameters and signature bytes, all read-only to handlers.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthSignRequestCompletedEventArgs : EventArgs 
	{
		internal string Charset;
		internal int _Method;
		internal string _HashAlgorithm;
		internal byte[] _Hash;
		internal string _KeyID;
		internal string _Pars;
		internal string _MethodPars;
		internal byte[] _Signature;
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
		/// <summary>
		/// Returns the stored array itself, not a copy, so a handler that changes its elements
		/// changes them for every holder of that array.
		/// </summary>
		public byte[] Signature
		{
			get { return _Signature; }
		}
	}
}

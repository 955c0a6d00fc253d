/*
 * Describes a received host key by its algorithm name, key size in bits and SHA-256 fingerprint
 * string. Handlers can only read these values.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientKnownKeyReceivedEventArgs : System.EventArgs {
		internal String Charset;

      internal String _Algorithm;
public String Algorithm { get { return _Algorithm; } }
      internal int _Bits;
public int Bits { get { return _Bits; } }
      internal String _FingerprintSHA256;
public String FingerprintSHA256 { get { return _FingerprintSHA256; } }
public SFTPClientKnownKeyReceivedEventArgs() {}
	}
}

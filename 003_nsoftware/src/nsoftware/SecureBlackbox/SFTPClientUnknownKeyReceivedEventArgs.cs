/*
 * Describes a host key by its algorithm, bit size and SHA-256 fingerprint. A handler chooses a
 * response by setting the integer Action.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientUnknownKeyReceivedEventArgs : System.EventArgs {
		internal String Charset;

      internal String _Algorithm;
public String Algorithm { get { return _Algorithm; } }
      internal int _Bits;
public int Bits { get { return _Bits; } }
      internal String _FingerprintSHA256;
public String FingerprintSHA256 { get { return _FingerprintSHA256; } }
      /// <summary>
      /// If nothing assigns it, it stays 0, the int default.
      /// </summary>
      internal int _Action;
public int Action { get { return _Action; } set { _Action = value; } }
public SFTPClientUnknownKeyReceivedEventArgs() {}
	}
}

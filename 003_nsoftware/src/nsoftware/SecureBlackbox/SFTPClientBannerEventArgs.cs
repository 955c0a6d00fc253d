/*
 * Carries a banner's text and language tag as raw byte arrays, so decoding the characters is left
 * to the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SFTPClientBannerEventArgs : System.EventArgs {
		internal String Charset;

      /// <summary>
      /// The getter returns this same array reference, so any change a handler makes to its
      /// contents is seen by later reads.
      /// </summary>
      internal byte[] _Text;
public byte[] Text { get { return _Text; } }
      internal byte[] _Language;
public byte[] Language { get { return _Language; } }
public SFTPClientBannerEventArgs() {}
	}
}

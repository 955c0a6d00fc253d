/*
 * Event data for chain-validation progress. EventKind and the two RDN strings are read-only to
 * handlers and filled from inside the assembly. Action has a public setter, so a handler can
 * change it and the raising code can read it back.
 */
using System;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerChainValidationProgressEventArgs : System.EventArgs
	{
		internal string Charset = null;

		public string EventKind
		{
			get
			{
				return _EventKind;
			}
		}
		internal string _EventKind = (string)null;

		public string CertRDN
		{
			get
			{
				return _CertRDN;
			}
		}
		internal string _CertRDN = (string)null;

		public string CACertRDN
		{
			get
			{
				return _CACertRDN;
			}
		}
		internal string _CACertRDN = (string)null;

		public int Action
		{
			get
			{
				return _Action;
			}
			set
			{
				_Action = value;
			}
		}
		/// <summary>
		/// Action starts at 0 unless assembly code or a handler assigns another value.
		/// </summary>
		internal int _Action = (int)0;

    public AsicsignerChainValidationProgressEventArgs() : base()
    {


    }
	}
}

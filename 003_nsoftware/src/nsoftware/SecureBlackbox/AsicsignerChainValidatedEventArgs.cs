/*
 * Event data for a chain-validated notification. Each public property is a getter over an internal
 * field, so handlers can only read the values, and only code in this assembly can assign them.
 */
using System;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerChainValidatedEventArgs : System.EventArgs
	{
		internal string Charset = null;

		public int Index
		{
			get
			{
				return _Index;
			}
		}
		internal int _Index = (int)0;

		public string SubjectRDN
		{
			get
			{
				return _SubjectRDN;
			}
		}
		internal string _SubjectRDN = (string)null;

		public int ValidationResult
		{
			get
			{
				return _ValidationResult;
			}
		}
		/// <summary>
		/// ValidationResult and ValidationDetails stay 0 until assembly code assigns them, so a 0
		/// may also mean the field was never set.
		/// </summary>
		internal int _ValidationResult = (int)0;

		public int ValidationDetails
		{
			get
			{
				return _ValidationDetails;
			}
		}
		internal int _ValidationDetails = (int)0;

    public AsicsignerChainValidatedEventArgs() : base()
    {


    }
	}
}

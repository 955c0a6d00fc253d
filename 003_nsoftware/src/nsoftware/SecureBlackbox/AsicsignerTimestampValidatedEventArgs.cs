/*
 * Event data for a validated timestamp. It carries the identifying values Index, IssuerRDN,
 * SerialNumber and SubjectKeyID together with the time and three integer outcomes. None of its
 * properties has a public setter, so handlers can only read these values, and only code in this
 * assembly can assign them.
 */
using System;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerTimestampValidatedEventArgs : System.EventArgs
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

		public string IssuerRDN
		{
			get
			{
				return _IssuerRDN;
			}
		}
		internal string _IssuerRDN = (string)null;

		public byte[] SerialNumber
		{
			get
			{
				return _SerialNumber;
			}
		}
		internal byte[] _SerialNumber = (byte[])null;

		public byte[] SubjectKeyID
		{
			get
			{
				return _SubjectKeyID;
			}
		}
		internal byte[] _SubjectKeyID = (byte[])null;

		public string Time
		{
			get
			{
				return _Time;
			}
		}
		/// <summary>
		/// Time is held as a plain string, and nothing in this class parses or checks its format.
		/// </summary>
		internal string _Time = (string)null;

		public int ValidationResult
		{
			get
			{
				return _ValidationResult;
			}
		}
		internal int _ValidationResult = (int)0;

		public int ChainValidationResult
		{
			get
			{
				return _ChainValidationResult;
			}
		}
		internal int _ChainValidationResult = (int)0;

		public int ChainValidationDetails
		{
			get
			{
				return _ChainValidationDetails;
			}
		}
		/// <summary>
		/// The three result fields start at 0, the same value they hold when never assigned.
		/// </summary>
		internal int _ChainValidationDetails = (int)0;

    public AsicsignerTimestampValidatedEventArgs() : base()
    {


    }
	}
}

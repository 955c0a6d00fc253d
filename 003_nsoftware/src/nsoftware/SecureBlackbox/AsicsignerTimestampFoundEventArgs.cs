/*
 * Event data for a found timestamp. It mirrors the signature-found arguments, with
 * ValidateTimestamp in place of ValidateSignature. Index, IssuerRDN, SerialNumber, SubjectKeyID
 * and CertFound have only getters, so assembly code fills them. The two Validate flags have public
 * setters, start false and can be turned on by a handler.
 */
using System;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerTimestampFoundEventArgs : System.EventArgs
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
				// This getter returns the internal array reference, not a copy, so any edit to its
				// bytes is visible through later reads.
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

		public bool CertFound
		{
			get
			{
				return _CertFound;
			}
		}
		internal bool _CertFound = (bool)false;

		public bool ValidateTimestamp
		{
			get
			{
				return _ValidateTimestamp;
			}
			set
			{
				_ValidateTimestamp = value;
			}
		}
		internal bool _ValidateTimestamp = (bool)false;

		public bool ValidateChain
		{
			get
			{
				return _ValidateChain;
			}
			set
			{
				_ValidateChain = value;
			}
		}
		internal bool _ValidateChain = (bool)false;

    public AsicsignerTimestampFoundEventArgs() : base()
    {


    }
	}
}

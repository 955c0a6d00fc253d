/*
 * Event data for a found signature. Index, IssuerRDN, SerialNumber, SubjectKeyID and CertFound are
 * read-only to handlers and set only within the assembly. ValidateSignature and ValidateChain have
 * public setters, so a handler can change these choices, which the raising code can then read
 * back. Both flags start false, so nothing is requested unless it is set.
 */
using System;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerSignatureFoundEventArgs : System.EventArgs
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
				// The getter returns the stored array itself rather than a copy, so a caller that
				// changes its bytes changes what this object holds.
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

		public bool ValidateSignature
		{
			get
			{
				return _ValidateSignature;
			}
			set
			{
				_ValidateSignature = value;
			}
		}
		internal bool _ValidateSignature = (bool)false;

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

    public AsicsignerSignatureFoundEventArgs() : base()
    {


    }
	}
}

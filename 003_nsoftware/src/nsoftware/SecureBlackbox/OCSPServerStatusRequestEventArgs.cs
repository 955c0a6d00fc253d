using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Request fields are read-only; the handler answers by setting CertStatus, Reason and the
	/// three time strings.
	/// </summary>
	public class OCSPServerStatusRequestEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionId;
    internal String _HashAlgorithm;
    /// <summary>
    /// Hashes are produced with HashAlgorithm, so matching them needs the same algorithm.
    /// </summary>
    internal byte[] _IssuerNameHash;
    internal byte[] _IssuerKeyHash;
    /// <summary>
    /// Returned as the same array the component stored, so changing its bytes changes what later
    /// readers see.
    /// </summary>
    internal byte[] _CertificateSerial;
		/// <summary>
		/// Per the property remarks, 2 means revoked; only then do Reason and RevocationTime apply.
		/// </summary>
		internal int _CertStatus;
		internal int _Reason;
    /// <summary>
    /// Times are plain strings; their format is not checked here.
    /// </summary>
    internal String _RevocationTime;
    internal String _ThisUpdate;
		internal string _NextUpdate;
		/// <summary>
		///   The id of the server connection the request was received on.
		/// </summary>
		public long ConnectionId
		{
			get
			{
				return _ConnectionId;
			}
		}

		/// <summary>
		///   The hash function to use to compute the hashes of the elements of the certificate ID.
		/// </summary>
		public string HashAlgorithm
		{
			get
			{
				return _HashAlgorithm;
			}
		}

		/// <summary>
		///   A hash of CA's subject name.
		/// </summary>
		public byte[] IssuerNameHash
		{
			get
			{
				return _IssuerNameHash;
			}
		}

		/// <summary>
		///   A hash of CA's public key.
		/// </summary>
		public byte[] IssuerKeyHash
		{
			get
			{
				return _IssuerKeyHash;
			}
		}

		/// <summary>
		///   The serial number of the certificate to check.
		/// </summary>
		public byte[] CertificateSerial
		{
			get
			{
				return _CertificateSerial;
			}
		}

		/// <summary>
		///   The status of the certificate.
		/// </summary>
		public int CertStatus
		{
			get
			{
				return _CertStatus;
			}
			set
			{
				_CertStatus = value;
			}
		}

		/// <summary>
		///   If the certificate has been revoked (CertStatus=2), this parameter holds the reason why it has been revoked (one of the crXXX constants).
		/// </summary>
		public int Reason
		{
			get
			{
				return _Reason;
			}
			set
			{
				_Reason = value;
			}
		}

		/// <summary>
		///   The time when the certificate has been revoked.
		/// </summary>
		public string RevocationTime
		{
			get
			{
				return _RevocationTime;
			}
			set
			{
				_RevocationTime = value;
			}
		}

		/// <summary>
		///   Indicates the time of the last update of the status information.
		/// </summary>
		public string ThisUpdate
		{
			get
			{
				return _ThisUpdate;
			}
			set
			{
				_ThisUpdate = value;
			}
		}

		/// <summary>
		///   Indicates the time before which the certificate may be polled again.
		/// </summary>
		public string NextUpdate
		{
			get
			{
				return _NextUpdate;
			}
			set
			{
				_NextUpdate = value;
			}
		}

	}
}

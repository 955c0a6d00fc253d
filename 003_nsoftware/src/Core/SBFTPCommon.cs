namespace Core
{
    /// <summary>
    /// <para>A list of possible FTP transfer types.</para>
    /// </summary>
	[ClassName("FtpTransferType")]
	public class FtpTransferType
	{
		/// <summary>
		/// Zero, so a default value selects ASCII transfers.
		/// </summary>
		public const int Ascii = 0;
		public const int Binary = 1;
	}

    /// <summary>
    /// <para>A list of possible authentication commands.</para>
    /// </summary>
	[ClassName("FtpAuthCmd")]
	public class FtpAuthCmd
	{
		/// <summary>
		/// Auto is zero, so an unset value means automatic negotiation.
		/// </summary>
		public const int Auto = 0;
		public const int Tls = 1;
		public const int Ssl = 2;
		/// <summary>
		/// Implicit variants start encryption at connect time rather than by an explicit command.
		/// </summary>
		public const int TlsImplicit = 3;
		public const int SslImplicit = 4;
	}

    /// <summary>
    /// <para>A list of possible FTP options.</para>
    /// </summary>
    /// <remarks>Any combination of flags is allowed, that is, they may be OR-combined, and, therefore, FTP option may be set to any combination in the range from 0 to 31 inclusively.</remarks>
	[ClassName("FtpOption")]
	public class FtpOption
	{
		/// <summary>
		/// Values are distinct powers of two, so options may be OR-combined; all five set gives 31.
		/// </summary>
		public const int Passive = 1;
		public const int ImplicitSsl = 2;
		public const int ExplicitTls = 4;
		public const int Compression = 8;
		public const int Utf8 = 16;
	}

    /// <summary>
    /// <para>A list of possible event origins.</para>
    /// </summary>
	[ClassName("FtpEventOrigin")]
	public class FtpEventOrigin
	{
		public const int Client = 0;
		public const int Server = 1;
		/// <summary>
		/// Both is its own value, not Client OR Server; do not test these as flags.
		/// </summary>
		public const int Both = 2;
	}
}

// Written from their callers: the FTPS client's code values as Core.SecureFtpClient names them (the unit keeps
// them as short properties: TransferType, AuthCmd, TElFTPFileInfo.FileType), and the error that ends a multi-file
// operation a handler cancelled.
namespace SBSimpleFTPS
{
	/// <summary>TransferType: 0 is an ASCII (TYPE A) transfer, 1 binary (TYPE I), as Receive/PrepareTransfer read it.</summary>
	public static class TSBFtpTransferType
	{
		public const short ftDefault = 0;
		public const short ftBinary = 1;
	}

	/// <summary>AuthCmd: the AUTH argument of an explicit TLS session (auto tries TLS, then SSL).</summary>
	public static class TSBFtpAuthCmd
	{
		public const short acAuthAuto = 0;
		public const short acAuthTLS = 1;
		public const short acAuthSSL = 2;
		public const short acAuthTLSP = 3;
		public const short acAuthTLSC = 4;
	}

	/// <summary>The entry type an MLST fact line reports for a folder.</summary>
	public static class TSBFtpLineType
	{
		public const short ftVFolder = SBFTPUtils.__Global.ftDirectory;
	}

	public class EElFTPInternalMultipleFileOperationCancellationException : EElFTPSError
	{
		public EElFTPInternalMultipleFileOperationCancellationException(string AMessage) : base(AMessage)
		{
		}
	}
}

// Minimal declaration: the concurrent-download manager TElSimpleFTPSClient.Receive creates when several
// connections are allowed. The class is in no file of the repo; running it raises "unsupported".
namespace SBSimpleFTPS
{
	public class TElFTPSTransferManager : SBBaseClasses.TSBDisposableBase
	{
		public TElFTPSTransferManager(TElSimpleFTPSClient Owner, string FileName, string RemoteDir, System.IO.Stream Stream, long StartPos, long EndPos)
		{
		}

		public void Execute()
		{
			throw new EElFTPSError(0x1200001, "Concurrent transfers are not supported");
		}
	}
}

/*
 * Asynchronous contract for four file operations that each take one path string, plus connecting
 * and disconnecting a session; every member returns a Task and accepts a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IAsyncStringOps {
	Task DeleteFile(string path, CancellationToken cancellationToken);
	Task CopyFile(string path, CancellationToken cancellationToken);
	Task MoveFile(string path, CancellationToken cancellationToken);
	Task RenameFile(string path, CancellationToken cancellationToken);
	Task ConnectSession(CancellationToken cancellationToken);
	Task DisconnectSession(CancellationToken cancellationToken);
}
}

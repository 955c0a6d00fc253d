using System;

namespace CertificateTools {
  // One queued FtpSession event. With SynchronizeEvents on, an event raised on the data connection's
  // thread is parked here and run by the session's own thread (WaitAndKeepAlive), while the raising
  // thread waits for the slot to clear. Absent here, written from FtpSession; its async twin is
  // TlsHandshake's FtpOperation.
  internal class EventQueue {
    private const int ActionNone = 0;
    private const int ActionStartTransfer = 1;
    private const int ActionTransfer = 2;
    private const int ActionEndTransfer = 3;
    private const int ActionDirEntry = 4;

    private readonly FtpSession session;
    private readonly object handle;
    private int pendingAction;
    private int direction;
    private long position;
    private byte[] data = ByteConstants.Empty;
    private string entry = "", fileName = "", fileTime = "";
    private bool isDir;
    private long fileSize;

    public EventQueue(FtpSession owner, object syncHandle) {
      session = owner;
      handle = syncHandle;
    }

    public bool _DoA() { return pendingAction == ActionNone; }

    public void _qWD(int direction) {
      this.direction = direction;
      pendingAction = ActionStartTransfer;
    }

    public void _dWF(int direction, long position, byte[] data) {
      this.direction = direction;
      this.position = position;
      this.data = data;
      pendingAction = ActionTransfer;
    }

    public void _rOF(int direction) {
      this.direction = direction;
      pendingAction = ActionEndTransfer;
    }

    public void _eDe(string entry, string fileName, bool isDir, long fileSize, string fileTime) {
      this.entry = entry;
      this.fileName = fileName;
      this.isDir = isDir;
      this.fileSize = fileSize;
      this.fileTime = fileTime;
      pendingAction = ActionDirEntry;
    }

    // Runs the queued event on the calling (session) thread. The slot is cleared first, so a new
    // event can be queued while this one runs; the waiting thread is woken afterwards.
    public void _w0j() {
      int action = pendingAction;
      pendingAction = ActionNone;
      try {
        switch (action) {
          case ActionStartTransfer:
            session.RaiseStartTransfer(direction);
            break;
          case ActionTransfer:
            session.RaiseTransfer(direction, position, data);
            break;
          case ActionEndTransfer:
            session.RaiseEndTransfer(direction);
            break;
          case ActionDirEntry:
            session.AddDirEntry(entry, fileName, isDir, fileSize, fileTime);
            break;
        }
      } finally {
        ThreadWaiter.NotifyAll(handle);
      }
    }
  }
}

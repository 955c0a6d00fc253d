using System;
using System.Collections.Generic;

namespace CertificateTools {
	// Absent event relay of TcpClientControl, written from its callers: an event raised on another thread
	// than the control's active one is queued here; Flush, run on the active thread, raises the queued
	// events there (the control's methods then see the right thread) while the raising thread waits for
	// IsDone.
	internal class DeferredEventRelay {
		private readonly TcpClientControl control;
		private readonly Queue<Action> queue = new Queue<Action>();
		private int running;

		public DeferredEventRelay(TcpClientControl control) { this.control = control; }

		private void Queue(Action a) { lock (queue) queue.Enqueue(a); }
		public void QueueSslStatus(string status) { Queue(() => control.FireSSLStatus(status)); }
		public void QueueServerAuthentication(byte[] cert, string subject, string issuer, string status, bool[] accept) { Queue(() => control.FireSSLServerAuthentication(cert, subject, issuer, status, accept)); }
		public void QueueSslHandshake(NativeException error) { Queue(() => control.OnSslHandshakeComplete(error)); }
		public void QueueSslNegotiation(NativeException error, object sessionState, object context) { Queue(() => control.OnSslNegotiationDone(error, sessionState, context)); }
		public void QueueConnected(NativeException error) { Queue(() => control.OnConnectResult(error)); }
		public void QueueDisconnected(NativeException error) { Queue(() => control.OnDisconnectResult(error)); }
		public void QueueConnectionStatus(string message, NativeException error) { Queue(() => control.FireStatus(message, error)); }

		public bool IsDone() { lock (queue) return queue.Count == 0 && running == 0; }

		public void Flush() {
			while (true) {
				Action a;
				lock (queue) {
					if (queue.Count == 0) break;
					a = queue.Dequeue();
					running++;
				}
				try { a(); }
				finally {
					lock (queue) running--;
					ThreadWaiter.NotifyAll(control.GetSyncRoot());
				}
			}
		}
	}
}

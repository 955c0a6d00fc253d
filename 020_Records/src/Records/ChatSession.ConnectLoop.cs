/*
 * Drives a session's connect step and its timeout handling. ConnectLoop starts the base
 * connection, closes it when a computed deadline has passed, then hands off to the state object.
 * TimeoutWatcher races a delay against a completion source that it publishes in the shared
 * ConnectCompletion field.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Records {
	internal partial class ChatSession : ClientBase, IClient {
#region Methods
  	private static string[] cipherNames = new string[] { "", "General SOCKS server failure.", "Connection not allowed by ruleset.", "Network unreachable.", "Host unreachable.", "Connection refused.", "TTL expired.", "Command not supported.", "Address type not supported." };
	private static string[] IdentErrorMessages = new string[] { "", "Request rejected or failed.", "Request rejected because SOCKS server cannot connect to identd on the client.", "Request rejected because the client program and identd report different user-ids." };
   private Task SendRequestAsync(int timeout) => base.StartAsync(timeout);
	private Task<string> ResolveHostAsync(ReadRequest request) => base.ReadStringAsync(request);
	private async Task ConnectLoop(int target) {
		await SendRequestAsync(target);
		if ((aoh > 0) && (aoi > 0) && IsConnected()) {
			// Deadline check: with aoi=100, aoh=2 and V=10 the limit is 120; if Clock.C() returns
			// 130, the result is -10 and the session closes.
			long remainingTime = aoi + aoh * V - Clock.C();
			if (remainingTime <= 0) await CloseCoreAsync(false, false);
		}
		// Runs only when state is set, and only after the deadline check.
		if (state != null) await ((ConnectionBase)state).Y(target);
	}
	private async void TimeoutWatcher(int timeoutSeconds) {
		TaskCompletionSource<int> attemptCompletion = new TaskCompletionSource<int>();
		// Publishes this attempt's completion source so other code can finish it and stop the
		// watcher early.
		TaskCompletionSource<int> previousCompletion = Interlocked.Exchange(ref ConnectCompletion, attemptCompletion);
		// Converts seconds to milliseconds, so 5 becomes 5000.
		Task delayTask = Task.Delay(timeoutSeconds * 1000);
		Task completedTask = await Task.WhenAny(delayTask, attemptCompletion.Task);
		if (completedTask == delayTask) {
			if (IsConnected()) {
				// Clears the field only if it still holds this attempt, so a newer attempt's
				// source stays in place.
				Interlocked.CompareExchange(ref ConnectCompletion, null, attemptCompletion);
				attemptCompletion.TrySetResult(1);
				await IsConnectedCore();
				if (IsConnected() && aoh > 0) W(aoh);
			}
		}
	}
	private async Task ShutdownRunner() {
		W();
	}
	public override void NotifyStatus(int code, string message) {
		if (traceSink != null) traceSink.i(code, message);
	}
		public virtual void OnResponse(int code, string name, string value) {}
#endregion
#region Props
		private static int tls13SupportCache = -1;
#endregion
	}
}

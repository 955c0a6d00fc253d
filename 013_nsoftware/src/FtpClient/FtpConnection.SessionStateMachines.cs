/*
 * Async state machines for FtpConnection. In each one, MoveNext starts a private RunAsync and,
 * when that task ends, Complete passes its outcome to Builder. DataChannelOpener first copies
 * Owner's settings onto connectionHandler. It then sets up the FTP data connection: passively, by
 * sending EPSV or PASV and parsing host and port from the reply, or actively, by sending EPRT or
 * PORT with a locally built argument. ConnectionReleaser awaits bX and afterwards may call
 * dataChannel.u(). SecureSessionNegotiator sends AUTH, PBSZ, PROT and HOST as the value of DT()
 * requires.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
namespace FtpClient {
	internal sealed partial class FtpConnection : FileAttachable {
		private sealed partial class DataChannelOpener : IAsyncStateMachine {
			void IAsyncStateMachine.MoveNext() {
				Task pending = this.Builder.Task;
				// Each call to MoveNext starts a new RunAsync; Complete runs synchronously on
				// whichever thread finishes that task.
				this.RunAsync().ContinueWith(this.Complete, TaskContinuationOptions.ExecuteSynchronously);
			}
			/// <summary>
			/// State becomes -2 before Builder is completed. A cancelled run is reported as
			/// TaskCanceledException, and a faulted run passes on only the first inner exception of
			/// its AggregateException.
			/// </summary>
			private void Complete(Task run) {
				this.State = -2;
				if (run.IsCanceled) {
					this.Builder.SetException(new TaskCanceledException(run));
				}
				else if (run.IsFaulted) {
					this.Builder.SetException(run.Exception.InnerException);
				}
				else {
					this.Builder.SetResult();
				}
			}
			private async Task RunAsync() {
				this.Owner.connectionHandler.jf("");
				await this.Owner.connectionHandler.W(false, false);
				// Polls until mn() returns true, awaiting xI() and then R(20) on each pass.
				while (!this.Owner.connectionHandler.mn()) {
					await this.Owner.xI();
					await this.Owner.connectionHandler.R(20);
				}
				this.Owner.connectionHandler.xE();
				// When DT() returns 3 or passiveMode is set, sh(3) is used and none of the
				// settings below are copied; otherwise sh(2) is used and Owner's settings,
				// including the SSLSecurityFlags and SSLAlgorithmList strings, are pushed onto the
				// handler.
				if (this.Owner.DT() == 3 || this.Owner.passiveMode) {
					this.Owner.connectionHandler.sh(3);
				}
				else {
					this.Owner.connectionHandler.sh(2);
					this.Owner.connectionHandler.jG(this.Owner.xT());
					this.Owner.connectionHandler.jW(this.Owner.mx());
					this.Owner.connectionHandler.jE(this.Owner.mu());
					this.Owner.connectionHandler.jx(this.Owner.mD());
					this.Owner.connectionHandler.jV(this.Owner.mR());
					this.Owner.connectionHandler.jj(this.Owner.xg());
					this.Owner.connectionHandler.sf(this.Owner);
					CommandSender.S<string>(this.Owner.connectionHandler.k("SSLSecurityFlags=" + this.Owner.k("SSLSecurityFlags").Result));
					CommandSender.S<string>(this.Owner.connectionHandler.k("SSLAlgorithmList=" + this.Owner.k("SSLAlgorithmList").Result));
					this.Owner.connectionHandler.h(((DataTransferBase)this.Owner).T());
					this.Owner.connectionHandler.B(this.Owner.B());
					this.Owner.connectionHandler.sG(this.Owner.Du());
					this.Owner.connectionHandler.so(this.Owner.DW());
					this.Owner.connectionHandler.sV(this.Owner.DK());
					this.Owner.connectionHandler.L(((DataTransferBase)this.Owner).A());
					this.Owner.connectionHandler.sT(this.Owner.DC());
					this.Owner.connectionHandler.sn(this.Owner.Ds());
				}
				this.Owner.connectionHandler.sm(true);
				this.Owner.connectionHandler.q(((DataTransferBase)this.Owner).C());
				// hasQuote selects EPSV over PASV and isDone selects EPRT over PORT; when Di() is
				// true, both are forced on and the handler gets sL(true).
				this.hasQuote = this.Owner.cancelled;
				this.isDone = this.Owner.paused;
				if (this.Owner.Di()) {
					this.hasQuote = (this.isDone = true);
					this.Owner.connectionHandler.sL(true);
				}
				if (!ByteSlicer.qm(this.Owner.awp)) {
					this.Owner.connectionHandler.xm(this.Owner.xZ());
				}
				this.Owner.connectionHandler.P(this.Owner.debugTrace, this.Owner.cmd);
				this.Owner.connectionHandler.xI(this.Owner.bytesTransferred);
				this.Owner.connectionHandler.U(((ITimeoutProvider)this.Owner).o());
				try {
					// mustReconnect picks the passive path, where the server names the address;
					// otherwise the active path sends this side's address.
					if (this.Owner.mustReconnect) {
						if (this.hasQuote) {
							await this.Owner.SendAsync("EPSV");
						}
						else {
							await this.Owner.SendAsync("PASV");
						}
						string reply = ((FileAttachable)this.Owner).a;
						// Only a reply starting with "22" is parsed; any other reply is reported
						// through x with code 141 and nothing is connected.
						if (reply[0] == '2' && reply[1] == '2') {
							if (this.Owner.axa == null) {
								this.Owner.connectionHandler.jK(null);
							}
							else {
								// A failing Clone is stored in failure rather than thrown, and the
								// reply is still processed.
								try {
									this.Owner.connectionHandler.jK((FirewallSettings2)this.Owner.axa.Clone());
								}
								catch (Exception ex) {
									this.failure = ex;
								}
							}
							this.hostStart = reply.IndexOf("(", StringComparison.Ordinal) + 1;
							this.hostEnd = reply.IndexOf(")", this.hostStart, StringComparison.Ordinal);
							// For PASV, a missing "(" leaves hostStart at 0, so parsing starts at
							// 4, just past the three-digit code and space. Non-digits are then
							// trimmed from both ends. For "227 Entering Passive Mode
							// 192,168,1,2,19,137." the text kept runs from the first "1" to the
							// final "7".
							if (!this.hasQuote) {
								if (this.hostStart == 0) {
									this.hostStart = 4;
								}
								if (this.hostEnd == -1) {
									this.hostEnd = reply.Length;
								}
								while (this.hostStart < reply.Length && !char.IsDigit(reply[this.hostStart])) {
									this.hostStart++;
								}
								while (this.hostEnd > this.hostStart && !char.IsDigit(reply[this.hostEnd - 1])) {
									this.hostEnd--;
								}
							}
							this.hostText = ByteSlicer.g(reply, this.hostStart, this.hostEnd);
							this.dataPort = 0;
							this.dataHost = "";
							if (this.hasQuote) {
								this.epsvParts = ByteSlicer.X(this.hostText, "|", true, true);
								// Fewer than four fields means the EPSV reply cannot supply a
								// port, so engine error 141 is thrown; the outer catch then wraps
								// it.
								if (this.epsvParts.Length < 4) {
									this.epsvMessage = "FTP protocol error: invalid server response to EPSV command.";
									throw new EngineException(141, this.epsvMessage);
								}
								// An empty second field makes mj() supply the host instead of the
								// reply.
								if (this.epsvParts[1].Length > 0) {
									this.dataHost = this.epsvParts[2];
								}
								else {
									this.dataHost = this.Owner.mj();
								}
								try {
									this.dataPort = int.Parse(this.epsvParts[3]);
								}
								catch (FormatException ex) {
									this.epsvFormatError = ex;
									this.epsvErrorText = "FTP protocol error: cannot parse port (" + EngineException.j(this.epsvFormatError) + ").";
									throw new EngineException(141, this.epsvErrorText);
								}
								this.epsvParts = null;
							}
							else {
								this.parts = ByteSlicer.j(this.hostText, ",", true);
								// PASV needs six comma fields; the last two form the port.
								if (this.parts.Length < 6) {
									this.code = "FTP protocol error: invalid server response to PASV command.";
									throw new EngineException(141, this.code);
								}
								try {
									// Port is high*256+low: for fields 19 and 137, 0*256+19 = 19,
									// then 19*256+137 = 5001.
									for (this.count = 0; this.count < 2; this.count++) {
										this.dataPort *= 256;
										this.dataPort += int.Parse(this.parts[4 + this.count]);
									}
								}
								catch (FormatException ex) {
									this.formatError = ex;
									this.message = "FTP protocol error: cannot parse port (" + EngineException.j(this.formatError) + ").";
									throw new EngineException(141, this.message);
								}
								// useBinary passes both mj() and the reply's four address fields
								// to S; hasData uses mj() alone; otherwise only the reply's
								// address fields are used.
								if (this.Owner.useBinary) {
									this.dataHost = this.Owner.S(this.Owner.mj(), ByteSlicer.h(".", this.parts, 0, 4));
								}
								else if (this.Owner.hasData) {
									this.dataHost = this.Owner.mj();
								}
								else {
									this.dataHost = ByteSlicer.h(".", this.parts, 0, 4);
								}
								this.parts = null;
							}
							if (this.Owner.connectionHandler.DQ() && this.Owner.GetSkipHidden() && this.dataHost.Equals(this.Owner.mC()) && !this.Owner.mj().Equals(this.Owner.mC())) {
								this.Owner.connectionHandler.jf(this.Owner.mj());
							}
							this.Owner.connectionHandler.xE(this.dataHost);
							this.Owner.connectionHandler.jR(this.dataPort);
							this.Owner.F(this.dataPort, null, false);
							this.bindFailed = 0;
							// If T() fails with an EngineException, the failure is logged through
							// x, the value set by xm is cleared, and T() is retried once. A second
							// failure reaches the outer catch.
							try {
								await this.Owner.connectionHandler.T();
							}
							catch (EngineException ex) {
								this.caughtError = ex;
								this.bindFailed = 1;
							}
							if (this.bindFailed == 1) {
								this.ftpError = (EngineException)this.caughtError;
								this.Owner.x(this.ftpError.P(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
								this.Owner.connectionHandler.xm("");
								await this.Owner.connectionHandler.T();
								this.ftpError = null;
							}
							this.caughtError = null;
							// When busy is set, waits until ax() is true, awaiting xI() between
							// checks.
							if (this.Owner.busy) {
								while (!this.Owner.connectionHandler.ax()) {
									await this.Owner.xI();
								}
							}
							this.hostText = null;
							this.dataHost = null;
						}
						else {
							this.Owner.x(141, "Unexpected server reply.");
						}
					}
					else {
						// Active mode: lastListing, if set, is sent as is; otherwise the argument
						// is built from aD() and either rawListing or xZ().
						await this.Owner.connectionHandler.Jl(true);
						this.portArgument = this.Owner.lastListing;
						if (this.portArgument == null || this.portArgument.Length == 0) {
							this.portNumber = this.Owner.connectionHandler.aD();
							this.extra = (ByteSlicer.qm(this.Owner.rawListing) ? this.Owner.connectionHandler.xZ() : this.Owner.rawListing);
							// EPRT form is "|family|host|port|", with family 1, or 2 when Di() is
							// true; in the latter case, any "%" suffix is cut from the host first.
							if (this.isDone) {
								this.addressFamily = 1;
								if (this.Owner.Di()) {
									this.addressFamily = 2;
									this.scopeIndex = this.extra.IndexOf("%", StringComparison.Ordinal);
									if (this.scopeIndex > -1) {
										this.extra = ByteSlicer.g(this.extra, 0, this.scopeIndex);
									}
								}
								this.portArgument = string.Concat(new string[]
								{
									"|",
									this.addressFamily.ToString(),
									"|",
									this.extra,
									"|",
									this.portNumber.ToString(),
									"|"
								});
							}
							else {
								// PORT form is the address octets joined by commas, then port/256
								// and port%256; port 5001 adds ",19,137".
								this.addressOctets = ByteSlicer.j(this.extra, ".", true);
								this.portArgument = string.Concat(new string[]
								{
									ByteSlicer.A(",", this.addressOctets),
									",",
									(this.portNumber / 256).ToString(),
									",",
									(this.portNumber % 256).ToString()
								});
								this.addressOctets = null;
							}
							this.extra = null;
						}
						// F receives 0 and the argument here, whereas the passive path gave it the
						// port and null.
						this.Owner.F(0, this.portArgument, this.isDone);
						if (this.isDone) {
							await this.Owner.ReplaceFileAsync("EPRT", this.portArgument);
						}
						else {
							await this.Owner.ReplaceFileAsync("PORT", this.portArgument);
						}
						this.portArgument = null;
					}
				}
				catch (Exception ex) {
					this.error = ex;
					this.Owner.connectionHandler.T(0);
					throw new EngineException(this.error);
				}
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine asm) {
			}
		}
		private sealed class ConnectionReleaser : IAsyncStateMachine {
			/// <summary>
			/// State is set to -2 when Complete runs; argument is passed unchanged to bX.
			/// </summary>
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public int argument;
			public FtpConnection client;
			void IAsyncStateMachine.MoveNext() {
				Task pending = this.Builder.Task;
				this.RunAsync().ContinueWith(this.Complete, TaskContinuationOptions.ExecuteSynchronously);
			}
			private void Complete(Task run) {
				this.State = -2;
				if (run.IsCanceled) {
					this.Builder.SetException(new TaskCanceledException(run));
				}
				else if (run.IsFaulted) {
					this.Builder.SetException(run.Exception.InnerException);
				}
				else {
					this.Builder.SetResult();
				}
			}
			private async Task RunAsync() {
				try {
					await this.client.bX(this.argument);
				}
				finally {
					if (object.ReferenceEquals(ThreadWaiter.T(), this.client.apd) && !this.client.dataChannel.K()) {
						this.client.dataChannel.u();
					}
				}
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine asm) {
			}
		}
		private sealed class SecureSessionNegotiator : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public FtpConnection client;
			private bool authSent;
			private bool hostSent;
			private int securityMode;
			void IAsyncStateMachine.MoveNext() {
				Task pending = this.Builder.Task;
				this.RunAsync().ContinueWith(this.Complete, TaskContinuationOptions.ExecuteSynchronously);
			}
			private void Complete(Task run) {
				this.State = -2;
				if (run.IsCanceled) {
					this.Builder.SetException(new TaskCanceledException(run));
				}
				else if (run.IsFaulted) {
					this.Builder.SetException(run.Exception.InnerException);
				}
				else {
					this.Builder.SetResult();
				}
			}
			private async Task RunAsync() {
				await this.client.bE();
				this.authSent = false;
				this.hostSent = false;
				this.securityMode = this.client.DT();
				// The AUTH branch is taken when DT() returns 2, or when it returns 0 and ms()
				// returns 21. Any other 0 or 1 only calls xV(), and any remaining value skips
				// both.
				bool explicitAuth = this.securityMode == 2 || (this.securityMode == 0 && this.client.ms() == 21);
				if (explicitAuth) {
					await this.client.SetPassiveAsync(false);
					this.authSent = true;
					// keepAlive picks "SSL" over "TLS". In that case HOST, iT(), PBSZ and PROT are
					// skipped inside this branch, though HOST can still be sent at the end.
					await this.client.ReplaceFileAsync("AUTH", this.client.keepAlive ? "SSL" : "TLS");
					await this.client.xV();
					if (!this.client.keepAlive) {
						if (!ByteSlicer.qm(this.client.lastCommand)) {
							await this.client.ReplaceFileAsync("HOST", this.client.lastCommand);
							this.hostSent = true;
						}
						await this.client.iT();
						// PBSZ 0 then PROT P are sent only when passiveMode is false.
						if (!this.client.passiveMode) {
							await this.client.SendAsync("PBSZ 0");
							await this.client.SendAsync("PROT P");
						}
					}
				}
				else if (this.securityMode == 0 || this.securityMode == 1) {
					await this.client.xV();
				}
				// SetPassiveAsync(false) and HOST each run at most once: the flags stop the
				// closing steps from repeating what the AUTH branch already sent.
				if (!this.authSent) {
					await this.client.SetPassiveAsync(false);
				}
				if (!this.hostSent && !ByteSlicer.qm(this.client.lastCommand)) {
					await this.client.ReplaceFileAsync("HOST", this.client.lastCommand);
				}
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine asm) {
			}
		}
		private sealed partial class LoginSequence : IAsyncStateMachine {
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public FtpConnection Session;
			private string text;
			private int atSignIndex;
			private TaskAwaiter awaiter;
			private TaskAwaiter<bool> boolAwaiter;
		}
	}
}

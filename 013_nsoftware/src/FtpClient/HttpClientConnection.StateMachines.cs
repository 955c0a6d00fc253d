/*
 * Async state machines that run steps of an HTTP exchange for HttpClientConnection, each
 * implementing IAsyncStateMachine over an AsyncTaskMethodBuilder that completes its task through
 * SetResult or SetException. Each MoveNext reads State: a negative value means a fresh entry, a
 * non-negative value names the await being resumed, and -2 marks completion. When an awaited task
 * is unfinished, the machine stores the awaiter, sets State, registers itself with
 * AwaitUnsafeOnCompleted and returns, and the builder calls MoveNext again later. All machines
 * read and write Owner's fields directly, so the caller must set Owner and the public inputs, with
 * State at -1, before the first MoveNext.
 */
using System;

namespace FtpClient {
	internal partial class HttpClientConnection : FileAttachable
	{
		/// <summary>
		/// Awaits Owner.Kw(index) and then sets Owner.cve to zero. The reset sits in a finally
		/// block, so it runs whether Kw's task succeeds or throws. It is skipped only on the
		/// suspending return, when num is 0.
		/// </summary>
		private sealed class RetryCounterReset : System.Runtime.CompilerServices.IAsyncStateMachine 
		{
			public int 
				State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder 
				Builder;
			/// <summary>
			/// Argument passed unchanged to Owner.Kw.
			/// </summary>
			public int 
				index;
			public HttpClientConnection 
				Owner;
			private System.Runtime.CompilerServices.TaskAwaiter 
				awaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int num = State;
				try
				{
					try
					{
						System.Runtime.CompilerServices.TaskAwaiter waiter;
						if (num != 0)
						{
							waiter = Owner.Kw(index).GetAwaiter();
							if (!waiter.IsCompleted)
							{
								// Both State and the local num become 0 before returning, because
								// the finally below checks num, and a non-negative num keeps it
								// from resetting Owner.cve while the await is still pending.
								this.State = num = 0;
								this.awaiter = waiter;
								RetryCounterReset machine = this;
								Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
								return;
							}
						}
						else
						{
							waiter = awaiter;
							// Clears the stored awaiter once it is taken back, so the machine no
							// longer holds the finished task.
							awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
							this.State = num = -1;
						}
						// GetResult rethrows any fault of Kw's task. The exception passes through
						// the finally (num is -1, so cve is still reset) and then faults this
						// machine's task.
						waiter.GetResult();
					}
					finally { if (num < 0) { Owner.cve = 0; } }
				}
				catch (Exception e)
				{
					// State -2 marks the machine finished, so no further MoveNext is expected.
					this.State = -2; this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Awaits Owner.Hi() for a StreamAdapter and completes with that adapter's bH() value. A
		/// null adapter gives 0. An exception thrown by Hi, by its task or by bH is caught by the
		/// inner handler, kept in error, and also gives 0, so the returned task does not fault on
		/// those failures.
		/// </summary>
		private sealed class ResponseSizeReader : System.Runtime.CompilerServices.IAsyncStateMachine 
		{
			public int 
				State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<int>
				Builder;
			public HttpClientConnection 
				Owner;
			private StreamAdapter 
				response;
			private StreamAdapter  
				tempResponse;
			private System.Exception 
				error;
			private System.Runtime.CompilerServices.TaskAwaiter<StreamAdapter>
				awaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int num = this.State;
				int result;
				try
				{
					try
					{
						System.Runtime.CompilerServices.TaskAwaiter<StreamAdapter> waiter;
						if (num != 0)
						{
							waiter = Owner.Hi().GetAwaiter();
							if (!waiter.IsCompleted)
							{
								this.State = num = 0;
								this.awaiter = waiter;
								ResponseSizeReader machine = this;
								Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
								return;
							}
						}
						else
						{
							waiter = awaiter;
							awaiter = default(System.Runtime.CompilerServices.TaskAwaiter<StreamAdapter>);
							this.State = num = -1;
						}
						// The result goes through tempResponse into response, and tempResponse is
						// cleared straight away. Only response keeps the adapter.
						tempResponse = waiter.GetResult();
						this.response = tempResponse;
						tempResponse = null;
						result = this.response == null ? 0 : this.response.bH();
					}
					catch (System.Exception e)
					{
						// A failure gives the same 0 as a missing response. The exception itself
						// stays only in this field.
						this.error = e;
						result = 0;
					}
				}
				catch (Exception e)
				{
					this.State = -2; this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult(result);
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Decides whether Owner follows a redirect and completes with true only when a follow was
		/// attempted and success[0] stayed true through Owner.xa. An empty Owner.cun never follows.
		/// Owner.cum selects the case: 1 always follows, 2 follows only if ByteSlicer.cP holds for
		/// Owner.u and the URL slot after Owner.S, and any other value does not follow. The count
		/// in redirectsLeft must be above zero.
		/// </summary>
		private sealed class RedirectFollower : System.Runtime.CompilerServices.IAsyncStateMachine 
		{
			public int 
				State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder
				<bool>Builder;
			/// <summary>
			/// Redirect budget from the caller. At zero or below, a follow attempt records
			/// EngineException 310 and yields false.
			/// </summary>
			public int 
				redirectsLeft;
			public HttpClientConnection 
				Owner;
			private bool 
				followRedirect;
			private string[] 
				urls;
			private string[] 
				referers;
			private int[] 
				ports;
			private string[] 
				paths;
			private string[] 
				methods;
			private string[] 
				queries;
			private int 
				redirectStatus;
			private bool[] 
				success;
			private string 
				location;
			private System.Exception 
				lastError;
			private System.Runtime.CompilerServices.TaskAwaiter 
				awaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int num = this.State;
				bool result;
				try
				{
					System.Runtime.CompilerServices.TaskAwaiter waiter;
					if (num == 0)
					{
						waiter = awaiter;
						awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = num = -1;
						waiter.GetResult();
						// Resumed after Owner.xI() finished. The result is the flag Owner.xa left
						// in success[0].
						result = this.success[0];
					}
					else if (Owner.cun.Length == 0)
					{
						// Starts as an empty string, so if KY throws, the StartsWith check below
						// is false and no protocol error is recorded.
						location = "";
						try
						{
							location = Owner.KY(Owner.cux);
						}
						catch (Exception error)
						{
							this.lastError = error;
						}
						// Applies only when cum is non-zero and ctr is 1, 2 or 3. A value such as
						// "302" triggers the error, while "304", "305" and anything not starting
						// with "3" do not.
						if (Owner.cum != 0 && (Owner.ctr == 1 || Owner.ctr == 3 || Owner.ctr == 2) && location.StartsWith("3", System.StringComparison.Ordinal) && !location.Equals("304") && !location.Equals("305"))
						{
							// Owner.s is called with null before the new EngineException 151. The
							// same two-call order appears wherever this file records an error
							// after a failed redirect.
							Owner.s((Exception)null);
							Owner.s(new EngineException(151, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
						}
						location = null;
						result = false;
					}
					else
					{
						this.followRedirect = false;
						redirectStatus = Owner.cum;
						// Example: cum 1 follows without touching the URL fields, cum 2 runs the
						// Owner.S path, and cum 0 or 3 leaves followRedirect false.
						switch (redirectStatus)
						{
						case 1:
							this.followRedirect = true;
							break;
						case 2:
							// Each Owner field is wrapped in a one-element array before the call
							// to Owner.S. urls[0] is read again after the call to decide the
							// follow.
							this.urls = new string[]{Owner.u};
							this.referers = new string[]{Owner.cuh};
							ports = new int[]{Owner.cvq};
							this.paths = new string[]{Owner.cui};
							this.methods = new string[]{Owner.cuo};
							queries = new string[]{Owner.cup};
							Owner.S(Owner.cun, this.urls, this.referers, this.paths, this.methods, queries, ports, true);
							this.followRedirect = ByteSlicer.cP(Owner.u, this.urls[0]);
							break;
						default:
							this.followRedirect = false;
							break;
						}
						// The arrays are dropped before any await, so they are not kept in the
						// machine while it is suspended.
						this.urls = null;
						this.referers = null;
						ports = null;
						this.paths = null;
						this.methods = null;
						queries = null;
						if (!this.followRedirect)
						{
							result = false;
						}
						else if (redirectsLeft <= 0)
						{
							// No redirects are left. The error is recorded through Owner.s rather
							// than thrown, and the task completes with false.
							Owner.s((Exception)null);
							Owner.s(new EngineException(310, "There were too many redirects."));
							result = false;
						}
						else
						{
							// Starts true and is passed to Owner.xa as a one-element array. The
							// value read back decides whether Owner.K and xI run at all.
							this.success = new bool[]{true};
							Owner.xa(Owner.cun, this.success);
							if (this.success[0])
							{
								Owner.s((Exception)null);
								Owner.K(Owner.cun, true);
								// If xI's task is still pending, the machine suspends in state 0.
								// The resume branch at the top then reads success[0] as the
								// result.
								waiter = Owner.xI().GetAwaiter();
								if (!waiter.IsCompleted)
								{
									this.State = num = 0;
									awaiter = waiter;
									RedirectFollower machine = this;
									Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
									return;
								}
								waiter.GetResult();
							}
							result = this.success[0];
						}
					}
				}
				catch (Exception e)
				{
					this.State = -2; this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult(result);
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Builds the Authorization value in Owner.cuq for one scheme chosen from Owner.dso, and
		/// logs it through Owner.KC when verbose is set. It does nothing unless Owner.cuf is true.
		/// Mode 0 is labelled Basic, 1 Digest, 4 NTLM and 5 Negotiate, and any other mode leaves
		/// cuq untouched. Only the Negotiate path through Owner.cwo can suspend.
		/// </summary>
		private sealed class AuthorizationHeaderBuilder : System.Runtime.CompilerServices.IAsyncStateMachine 
		{
			public int 
				State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder 
				Builder;
			public bool 
				verbose;
			public HttpClientConnection 
				Owner;
			private int 
				authMode;
			private int 
				step;
			private string 
				spn;
			private string 
				logHeader;
			private System.Runtime.CompilerServices.TaskAwaiter 
				awaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int num = this.State;
				try
				{
					// A fresh entry with Owner.cuf false skips everything and completes at once. A
					// resume (num 0) always continues with the Negotiate tail.
					if (num == 0 || Owner.cuf)
					{
						System.Runtime.CompilerServices.TaskAwaiter waiter;
						if (num != 0)
						{
							Owner.cwn = false;
							authMode = Owner.dso;
							// Example: with vJ true, mode 5 and cvf "NTLM, Negotiate", the
							// lowercased text contains "ntlm", so mode 4 is used instead.
							if (Owner.vJ && authMode == 5 && Owner.cvf.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("ntlm", System.StringComparison.Ordinal) > -1)
							{
								authMode = 4;
							}
							// Owner.cvh is cleared whenever Owner.ax() is false. The NTLM and
							// Negotiate branches below read it.
							if (!Owner.ax())
							{
								Owner.cvh = "";
							}
							step = authMode;
							// Cases 0, 1, 4 and 5 each clear cuq first, so a failed condition
							// leaves an empty header rather than a stale one.
							switch (step)
							{
							case 0:
								Owner.cuq = "";
								if (Owner.cuo.Length != 0 || Owner.cup.Length != 0)
								{
									if (verbose)
									{
										Owner.Vc("AuthScheme: Basic", "Info");
									}
									// Needs either cuo or cup to be non-empty. The pair is joined
									// with ':' and passed through ByteSlicer.K(1, ...).
									Owner.cuq = "Basic " + ByteSlicer.K(1, Owner.cuo + ":" + Owner.cup);
								}
								break;
							case 1:
								Owner.cuq = "";
								// Digest also needs something from the server: a non-empty cvf or
								// the cvm flag.
								if ((Owner.cuo.Length != 0 || Owner.cup.Length != 0) && (Owner.cvf.Length > 0 || Owner.cvm))
								{
									if (verbose)
									{
										Owner.Vc("AuthScheme: Digest", "Info");
									}
									Owner.m.r(Owner.cuo, Owner.cup);
									Owner.m.i(Owner.ue, Owner.Ho(), Owner.Hr());
									Owner.cuq = Owner.m.o();
								}
								break;
							case 4:
								Owner.cuq = "";
								// Runs when cvi is set with no cvh yet, or when cvf is non-empty.
								// The scheme word is taken from cvg instead of a fixed string.
								if ((Owner.cvi && Owner.cvh.Length == 0) || Owner.cvf.Length > 0)
								{
									if (verbose)
									{
										Owner.Vc("AuthScheme: NTLM", "Info");
									}
									Owner.cuq = Owner.cvg + " " + Owner.m(Owner.cvg, Owner.cuo, Owner.cup, Owner.cuh, Owner.cvh);
									if (verbose)
									{
										Owner.Vc(Owner.V(), "Info");
									}
								}
								break;
							case 5:
								Owner.cuq = "";
								if (Owner.cvi || Owner.cvf.Length > 0)
								{
									if (verbose)
									{
										Owner.Vc("AuthScheme: Negotiate", "Info");
									}
									spn = Owner.DH();
									// If Owner.DH() gives null or empty, the fallback is "HTTP/"
									// plus Owner.cuh.
									if (spn == null || spn.Length == 0)
									{
										spn = "HTTP/" + Owner.cuh;
									}
									// The cwo path is taken when ve is set or ByteSlicer.qm is
									// false for cwo.X(). Otherwise the token comes synchronously
									// from Owner.m, as in the NTLM case.
									if (Owner.ve || !ByteSlicer.qm(Owner.cwo.X()))
									{
										if (ByteSlicer.qm(Owner.cwo.X()) && ByteSlicer.qm(Owner.cwo.e()))
										{
											Owner.cwo.g(Owner.cup);
										}
										Owner.cwo.e(spn);
										Owner.cwo.S(Owner.cuo);
										if (!ByteSlicer.qm(Owner.azn))
										{
											Owner.cwo.h(Owner.azn);
										}
										else
										{
											Owner.cwo.h(Owner.cuh);
										}
										Owner.cwo.C(true);
										waiter = Owner.cwo.kD().GetAwaiter();
										if (!waiter.IsCompleted)
										{
											this.State = num = 0;
											awaiter = waiter;
											AuthorizationHeaderBuilder machine = this;
											Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
											return;
										}
										waiter.GetResult();
										Owner.cuq = ByteSlicer.cL(Owner.cwo.q());
									}
									else
									{
										Owner.cuq = Owner.m("Negotiate", Owner.cuo, Owner.cup, spn, Owner.cvh);
										if (verbose)
										{
											Owner.Vc(Owner.V(), "Info");
										}
									}
									// cwn is set from the raw token before the "Negotiate " prefix
									// is added. The prefix must come after this call.
									Owner.cwn = NtlmSecurityContext.V(Owner.cuq);
									Owner.cuq = "Negotiate " + Owner.cuq;
									spn = null;
								}
								break;
							}
						}
						else
						{
							// Resume point after cwo.kD() finished. It repeats the tail of the
							// Negotiate case because the code after the await inside the switch is
							// not re-entered.
							waiter = awaiter;
							awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
							this.State = num = -1;
							waiter.GetResult();
							Owner.cuq = ByteSlicer.cL(Owner.cwo.q());
							Owner.cwn = NtlmSecurityContext.V(Owner.cuq);
							Owner.cuq = "Negotiate " + Owner.cuq;
							spn = null;
						}
						if (verbose)
						{
							// The header goes through Owner.KC before logging, and the temporary
							// string is dropped straight after.
							this.logHeader = Owner.KC(Owner.cuq);
							Owner.Vc("Authorization: " + this.logHeader, "Info");
							this.logHeader = null;
						}
					}
				}
				catch (Exception e)
				{
					this.State = -2; this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Runs a full request cycle on Owner. With authAttempt 0 it only awaits Owner.W().
		/// Otherwise it rejects the call when Owner.ctr is already non-zero, stores authAttempt in
		/// ctr, sends the request chosen by that value, and repeats the pass while retry handling
		/// allows. At the end it resets ctr and several Owner fields. Failures are held in
		/// pendingException until that cleanup has run, then rethrown.
		/// </summary>
		private sealed class RequestPipeline : System.Runtime.CompilerServices.IAsyncStateMachine 
		{
			public int 
				State;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder 
				Builder;
			/// <summary>
			/// Operation code copied into Owner.ctr. 1 is GET, 2 POST, 3 HEAD, 5 PUT and 6 DELETE.
			/// 4 calls Owner.bD and ends the loop with no request, and 0 takes the Owner.W()
			/// shortcut.
			/// </summary>
			public int 
				authAttempt;
			public HttpClientConnection 
				Owner;
			/// <summary>
			/// Starts from Owner.cwk and goes down by one only when Owner.KL reports true.
			/// </summary>
			private int 
				retriesLeft;
			private bool 
				shouldContinue;
			private object 
				pendingException;
			/// <summary>
			/// Set to 1 only by operation 4. It breaks the retry loop and later skips the final
			/// ILicenseGate call.
			/// </summary>
			private int 
				finishedFlag;
			private bool 
				keepAlive;
			/// <summary>
			/// One-element array so Owner.Kn receives it as an array. It starts as !keepAlive, and
			/// status 201 forces it true.
			/// </summary>
			private bool[] 
				canRetry;
			private bool 
				retried;
			private bool 
				counted;
			private string 
				authMessage;
			private string 
				proxyMessage;
			private int 
				authMode;
			private EngineException 
				protocolError;
			private FilterRule 
				connectionHeader;
			private int 
				statusCode;
			private bool 
				retryResult;
			private System.Runtime.CompilerServices.TaskAwaiter 
				awaiter;
			private System.Runtime.CompilerServices.TaskAwaiter<bool> 
				retryAwaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
			{
				int num = this.State;
				try
				{
					System.Runtime.CompilerServices.TaskAwaiter waiter;
					// Resume states: 0 is the W() shortcut, 1 is tt(true), 2 to 6 are the request
					// verbs, 7 is KL, 8 is W(false,false), 9 is the xI drain loop and 10 is Dp.
					if (num == 0)
					{
						waiter = awaiter;
						awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						this.State = num = -1;
						waiter.GetResult();
					}
					else if (num < 0 && authAttempt == 0)
					{
						waiter = Owner.W().GetAwaiter();
						if (!waiter.IsCompleted)
						{
							this.State = num = 0;
							awaiter = waiter;
							RequestPipeline machine = this;
							Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
							return;
						}
						waiter.GetResult();
					}
					else
					{
						if (num < 0)
						{
							// Busy check. A non-zero ctr means another operation is running, so
							// the call fails at once with EngineException 143, before ctr is
							// changed.
							if (Owner.ctr != 0)
							{
								throw new EngineException(143, "Busy performing other action.");
							}
							Owner.Vc("URL: " + Owner.HE(), "Info");
							Owner.VV("UseFIPSCompliantAPI: " + ILicenseGate.alk, "Info");
							// ctr keeps the operation code until the cleanup after the loop sets
							// it back to 0.
							Owner.ctr = authAttempt;
							retriesLeft = Owner.cwk;
							shouldContinue = false;
							pendingException = null;
							finishedFlag = 0;
						}
						if (num != 10)
						{
							try
							{
								while (true)
								{
									bool checkRetry = false;
									System.Runtime.CompilerServices.TaskAwaiter<bool> retryWaiter = default(System.Runtime.CompilerServices.TaskAwaiter<bool>);
									// Each fresh pass, including a retry, clears the
									// response-related Owner fields before sending again.
									if (num < 0)
									{
										Owner.xE();
										Owner.cwh.Clear();
										Owner.cwi.bb();
										Owner.cux = "";
										Owner.cun = "";
										Owner.uY = "";
										Owner.cts = 0;
										Owner.cvz.F();
										Owner.il();
									}
									if (num < 7)
									{
										try
										{
											if (num == 1)
											{
												waiter = awaiter;
												awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
												this.State = num = -1;
												waiter.GetResult();
												Owner.Hn();
											}
											else if (num < 0 && Owner.ctr != 4)
											{
												// Operation 4 skips the tt(true) and Hn step.
												waiter = Owner.tt(true).GetAwaiter();
												if (!waiter.IsCompleted)
												{
													this.State = num = 1;
													awaiter = waiter;
													RequestPipeline machine = this;
													Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
													return;
												}
												waiter.GetResult();
												Owner.Hn();
											}
											// num above 1 here can only be one of the request
											// states 2 to 6, because state 1 was already turned
											// back to -1 above.
											if (num > 1)
											{
												waiter = awaiter;
												awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
												this.State = num = -1;
												waiter.GetResult();
											}
											else if (Owner.ctr != 4 && Owner.cvf.Length > 0 && Owner.cuq.Length == 0)
											{
												// This is recorded through Owner.s, not thrown, so
												// the pass goes on to the retry checks with no
												// request sent.
												authMessage = "Server requires authentication but valid authorization credentials could not be found.";
												Owner.s(new EngineException(160, authMessage));
												authMessage = null;
											}
											else if (Owner.ctr != 4 && Owner.f.Length > 0 && Owner.cwc.g.Length == 0)
											{
												proxyMessage = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
												Owner.s(new EngineException(160, proxyMessage));
												proxyMessage = null;
											}
											else
											{
												// An operation code outside 1 to 6 sends nothing and
												// leaves finishedFlag at 0.
												authMode = Owner.ctr;
												System.Threading.Tasks.Task request = null;
												int requestState = 0;
												switch (authMode)
												{
												case 1:
													request = Owner.T("GET", false);
													requestState = 2;
													break;
												case 2:
													request = Owner.T("POST", true);
													requestState = 3;
													break;
												case 5:
													request = Owner.T("PUT", true);
													requestState = 4;
													break;
												case 3:
													request = Owner.T("HEAD", false);
													requestState = 5;
													break;
												case 6:
													request = Owner.T("DELETE", false);
													requestState = 6;
													break;
												case 4:
													Owner.bD();
													finishedFlag = 1;
													break;
												}
												if (request != null)
												{
													waiter = request.GetAwaiter();
													if (!waiter.IsCompleted)
													{
														this.State = num = requestState;
														awaiter = waiter;
														RequestPipeline machine = this;
														Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
														return;
													}
													waiter.GetResult();
												}
											}
										}
										catch (EngineException error)
										{
											// An EngineException from sending is wrapped in a new
											// EngineException and handed to Owner.s. The retry
											// logic below still runs.
											protocolError = error;
											Owner.s(new EngineException(protocolError));
										}
										if (finishedFlag == 1)
										{
											break;
										}
										// When the value from KY for cux is listed in uR, vv is
										// set and HW() is 5, a Negotiate header is dropped and cvf
										// becomes "NTLM" for the next pass.
										if (Owner.uR.Length > 0 && Owner.uR.Contains(Owner.KY(Owner.cux)) && Owner.vv && Owner.HW() == 5)
										{
											if (Owner.cuq.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("negotiate", System.StringComparison.Ordinal))
											{
												Owner.cuq = "";
											}
											Owner.cvf = "NTLM";
										}
										// keepAlive starts from Owner.ctx and is turned off when a
										// Connection header exists for which ByteSlicer.cP holds
										// with "close".
										keepAlive = Owner.ctx;
										if (keepAlive)
										{
											connectionHeader = HeaderCollection.Y(Owner.cwh, "Connection");
											keepAlive = (connectionHeader == null || !ByteSlicer.cP(connectionHeader.GetText(), "close"));
											connectionHeader = null;
										}
										canRetry = new bool[]
										{
											!keepAlive
										};
										retried = false;
										counted = false;
										if (Owner.alo != null)
										{
											statusCode = Owner.alo.P();
											// Status values 151, 157 and 32000 ask Owner.KL
											// whether to retry. 201 only marks the connection for
											// the W(false,false) step.
											switch (statusCode)
											{
											case 151:
											case 157:
											case 32000:
												retryWaiter = Owner.KL(retriesLeft).GetAwaiter();
												if (!retryWaiter.IsCompleted)
												{
													this.State = num = 7;
													retryAwaiter = retryWaiter;
													RequestPipeline machine = this;
													Builder.AwaitUnsafeOnCompleted(ref retryWaiter, ref machine);
													return;
												}
												checkRetry = true;
												break;
											case 201:
												canRetry[0] = true;
												break;
											}
										}
									}
									if (num == 7)
									{
										retryWaiter = retryAwaiter;
										retryAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter<bool>);
										this.State = num = -1;
										checkRetry = true;
									}
									if (checkRetry)
									{
										retryResult = retryWaiter.GetResult();
										// A true from KL uses up one retry and resets cve.
										// Otherwise a true from Kn raises cve and sets counted,
										// which also suppresses the shouldContinue path below.
										if (retryResult)
										{
											retriesLeft--;
											Owner.cve = 0;
											retried = true;
										}
										else if (Owner.Kn(canRetry))
										{
											Owner.cve++;
											retried = true;
											counted = true;
										}
									}
									if (num == 8)
									{
										waiter = awaiter;
										awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
										this.State = num = -1;
										waiter.GetResult();
										shouldContinue = true;
									}
									else if (num < 0)
									{
										// Example: keepAlive true, no status and counted false
										// gives shouldContinue false, so nothing is drained and Dp
										// is skipped. When canRetry[0] is true, shouldContinue
										// turns true once W(false,false) finishes.
										shouldContinue = !(keepAlive || canRetry[0] || counted);
										if (canRetry[0])
										{
											waiter = Owner.W(false, false).GetAwaiter();
											if (!waiter.IsCompleted)
											{
												this.State = num = 8;
												awaiter = waiter;
												RequestPipeline machine = this;
												Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
												return;
											}
											waiter.GetResult();
											shouldContinue = true;
										}
									}
									if (shouldContinue)
									{
										if (num == 9)
										{
											waiter = awaiter;
											awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
											this.State = num = -1;
											waiter.GetResult();
										}
										// Awaits Owner.xI() repeatedly while ax() is true or axa
										// reports bD(). Each pending round suspends in state 9.
										while (Owner.ax() || (Owner.axa != null && Owner.axa.bD()))
										{
											waiter = Owner.xI().GetAwaiter();
											if (!waiter.IsCompleted)
											{
												this.State = num = 9;
												awaiter = waiter;
												RequestPipeline machine = this;
												Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
												return;
											}
											waiter.GetResult();
										}
									}
									// Without a retry the loop ends here. Otherwise canRetry is
									// dropped and the next pass starts from the reset block.
									if (!retried)
									{
										break;
									}
									canRetry = null;
								}
							}
							catch (Exception failure)
							{
								// Any exception from the loop is held until after Dp and the field
								// cleanup, so Owner is never left with a non-zero ctr.
								pendingException = failure;
							}
							// shouldContinue keeps its value from the last pass that set it, even
							// when the loop ended by an exception.
							if (shouldContinue)
							{
								waiter = Owner.Dp().GetAwaiter();
								if (!waiter.IsCompleted)
								{
									this.State = num = 10;
									awaiter = waiter;
									RequestPipeline machine = this;
									Builder.AwaitUnsafeOnCompleted(ref waiter, ref machine);
									return;
								}
								waiter.GetResult();
							}
						}
						else
						{
							waiter = awaiter;
							awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
							this.State = num = -1;
							waiter.GetResult();
						}
						// Cleanup runs on both success and failure. ctr 0 lets the next pipeline
						// pass the busy check.
						Owner.ctr = 0;
						((ITimeoutProvider)Owner).K();
						Owner.cun = "";
						Owner.cvf = "";
						Owner.f = "";
						Owner.cwi.bb();
						((FileAttachable)Owner).j();
						Exception pending = pendingException as Exception;
						if (pending != null)
						{
							// Rethrows through ExceptionDispatchInfo, so the original stack trace
							// survives the deferred throw.
							System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pending).Throw();
						}
						// Skipped for operation 4, which set finishedFlag to 1.
						if (finishedFlag != 1)
						{
							pendingException = null;
							((ILicenseGate)Owner).V();
						}
					}
				}
				catch (Exception e)
				{
					this.State = -2; Builder.SetException(e);
					return;
				}
				this.State = -2;
				Builder.SetResult();
			}

			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
			{
			}
		}

		private sealed partial class KerberosTokenStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine 
		{
			public int 
				State;
			/// <summary>
			/// The task completes with a string result.
			/// </summary>
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>
				Builder;
			public HttpClientConnection 
				Owner;
			private NativeEngine 
				request;
			private ConnectionOptions 
				httpRequest;
			private string 
				httpVersion;
			private byte[] 
				bytes;
			private int 
				integrityFlag;
			private int 
				confidentialityFlag;
			private int 
				length;
			private int 
				bytesRead;
			private int 
				mutualFlag;
			private string 
				binaryExchangeToken;
			private string 
				header;
			private string 
				contextId;
			private string 
				envelope;
			private string 
				encodedRequest;
			private byte[] 
				buffer;
			private string 
				securityContext;
			private string 
				checksumResponse;
			private ConnectionOptions 
				checksumRequest;
			private string 
				checksumValue;
			private ConnectionOptions 
				encryptionTypesRequest;
			private string 
				encryptionTypes;
			private string 
				proofKeyResponse;
			/// <summary>
			/// Two awaiter fields: this one for awaits that return a string, and innerAwaiter for
			/// awaits with no result.
			/// </summary>
			private System.Runtime.CompilerServices.TaskAwaiter<string>
				awaiter;
			private System.Runtime.CompilerServices.TaskAwaiter 
				innerAwaiter;
		}
	}
	
}

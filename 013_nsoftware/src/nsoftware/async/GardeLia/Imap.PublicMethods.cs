/*
 * Exposes IMAP operations as async methods, each forwarding one call to the engine held in obj,
 * and uses per-operation guards to decide which calls may overlap. Apart from the literal keys
 * that Config answers directly, every method runs RTKCheck, checks the disposed flag, awaits a
 * guard with the caller's token, gives that token to obj.c, awaits one engine call, and then in
 * finally gives CancellationToken.None to obj.c and releases the guard if it was taken and the
 * component is still not disposed. An EngineException is passed to CheckCancelException and then
 * rethrown as GardeLiaImapException, while other exceptions, such as a cancelled guard wait, pass
 * through unwrapped. Methods sharing a guard run one at a time, and methods on different guards
 * can overlap. Parameterless overloads delegate with CancellationToken.None.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using FtpClient;

namespace nsoftware.@async.GardeLia {

	/// <summary>
	///   The Imap component is used to interface IMAP email servers.
	/// </summary>
	/// <remarks>
	///   The Imap component connects to an internet mail server and supports
	///   common IMAP4 commands, including selecting and deleting mailboxes,
	///   deleting, and moving messages.
	/// </remarks>
	public partial class Imap : System.ComponentModel.Component, IImapEvents, ISslEvents {

		/// <summary>
		/// Static, so a single object is shared by every Imap instance in the process, and readonly
		/// keeps that reference from being replaced.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static and initially null, so any value stored here is shared by every Imap instance
		/// rather than kept per component.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		///   Requests the access control list of the mailbox.
		/// </summary>
		public async Task GetMailboxACL(CancellationToken cancellationToken)
		{
			// RTKCheck runs before the disposed test and before the guard wait, so it is reached
			// even on a disposed component.
			RTKCheck();

			// Tracks whether this call actually took the guard, so finally never releases a guard
			// that the call did not acquire, as when the component was disposed or the wait was
			// cancelled.
			bool acquired = false;
			try
			{
				// A disposed component returns here without waiting on the guard, but finally
				// still runs and passes CancellationToken.None to obj.c.
				if (this.disposed) return;
				// A cancelled wait throws before acquired is set, and that exception is not an
				// EngineException, so it reaches the caller unwrapped and nothing is released.
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				// obj.c receives the caller's token just before the engine call; the finally block
				// passes CancellationToken.None to it on every exit path.
				this.obj.c(cancellationToken);
				await this.obj.gs();
			}
			catch (EngineException cex)
			{
				// CheckCancelException runs first, so a cancellation can surface as its own
				// exception. Any other engine failure is wrapped as GardeLiaImapException.
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				// Runs after a normal return, after the early disposed return, and after an
				// exception, so obj.c is always left with CancellationToken.None when the method
				// ends.
				this.obj.c(System.Threading.CancellationToken.None);
				// If the component became disposed while this call held the guard, the release is
				// skipped even though acquired is true.
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* GetMailboxACL */

		/// <summary>
		///   Interrupts the current action.
		/// </summary>
		public Task Interrupt()
		{
			// With CancellationToken.None, neither the guard wait nor the engine call can be
			// cancelled by the caller.
			return Interrupt(CancellationToken.None);
		}

		public async Task Interrupt(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				// Interrupt waits on AddMessageFlagsGuard, not CheckMailboxGuard. It therefore
				// does not queue behind an operation holding CheckMailboxGuard, but it does wait
				// while AddMessageFlags, ResetMessageFlags or UnsetMessageFlags holds its guard.
				await this.AddMessageFlagsGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.hb();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.AddMessageFlagsGuard.Release();
			}
		} /* Interrupt */

		/// <summary>
		///   Lists the mailboxes on the IMAP Server.
		/// </summary>
		public Task ListMailboxes()
		{
			return ListMailboxes(CancellationToken.None);
		}

		public async Task ListMailboxes(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				// ListMailboxes, ListSubscribedMailboxes and the other CheckMailboxGuard methods
				// exclude one another, so two listings on the same component never run at once.
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.list();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* ListMailboxes */

		/// <summary>
		///   Lists the subscribed mailboxes on the IMAP Server.
		/// </summary>
		public Task ListSubscribedMailboxes()
		{
			return ListSubscribedMailboxes(CancellationToken.None);
		}

		public async Task ListSubscribedMailboxes(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.ji();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* ListSubscribedMailboxes */

		/// <summary>
		///   Converts the DateTime to a local timezone (if possible).
		/// </summary>
		public Task<string> LocalizeDate(string dateTime)
		{
			return LocalizeDate(dateTime, CancellationToken.None);
		}

		public async Task<string> LocalizeDate(string dateTime, CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				// A disposed component yields an empty string, and dateTime never reaches the
				// engine.
				if (this.disposed) return "";
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				// The return sits inside try, so finally still runs after the engine result is
				// produced, resetting obj.c and releasing the guard before the caller receives the
				// string.
				return await this.obj.l(dateTime);
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* LocalizeDate */

		/// <summary>
		///   Moves the message to a different mailbox.
		/// </summary>
		public Task MoveToMailbox()
		{
			return MoveToMailbox(CancellationToken.None);
		}

		public async Task MoveToMailbox(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.mx();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* MoveToMailbox */

		/// <summary>
		///   Does nothing but make sure the server stays responsive.
		/// </summary>
		public Task Noop()
		{
			return Noop(CancellationToken.None);
		}

		public async Task Noop(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				// Noop holds CheckMailboxGuard like the other mailbox calls, so a periodic Noop
				// waits for any such call in progress to finish.
				await this.obj.mz();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* Noop */

		/// <summary>
		///   Renames a specified mailbox.
		/// </summary>
		public Task RenameMailbox(string newName)
		{
			return RenameMailbox(newName, CancellationToken.None);
		}

		public async Task RenameMailbox(string newName, CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				// newName is forwarded as given; this method does not check it for null or empty
				// values.
				await this.obj.nf(newName);
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* RenameMailbox */

		/// <summary>
		///   Resets the component's settings to their default values.
		/// </summary>
		public Task Reset()
		{
			return Reset(CancellationToken.None);
		}

		public async Task Reset(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				// Reset shares CheckMailboxGuard, so it cannot start while a mailbox operation on
				// that guard is still running.
				await this.obj.ng();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* Reset */

		/// <summary>
		///   Resets the flags on the specified mailbox messages.
		/// </summary>
		public Task ResetMessageFlags()
		{
			return ResetMessageFlags(CancellationToken.None);
		}

		public async Task ResetMessageFlags(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				// Shares AddMessageFlagsGuard with AddMessageFlags, UnsetMessageFlags and
				// Interrupt, so these four run one at a time.
				await this.AddMessageFlagsGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.nr();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.AddMessageFlagsGuard.Release();
			}
		} /* ResetMessageFlags */

		/// <summary>
		///   Searches for the specified criteria in the currently selected mailbox.
		/// </summary>
		/// <param name="searchCriteria">The criteria for the search.</param>
		public Task SearchMailbox(string searchCriteria)
		{
			return SearchMailbox(searchCriteria, CancellationToken.None);
		}

		public async Task SearchMailbox(string searchCriteria, CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				// searchCriteria is passed to the engine unchanged, with no validation in this
				// method.
				await this.obj.lc(searchCriteria);
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* SearchMailbox */

		/// <summary>
		///   Selects the current mailbox.
		/// </summary>
		public Task SelectMailbox()
		{
			return SelectMailbox(CancellationToken.None);
		}

		public async Task SelectMailbox(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.oy();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* SelectMailbox */

		/// <summary>
		///   Sends the specified IMAP command.
		/// </summary>
		/// <param name="command">Command to send to the server.</param>
		public Task SendCommand(string command)
		{
			return SendCommand(command, CancellationToken.None);
		}

		public async Task SendCommand(string command, CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				// This call uses the name c with a string argument, so overload resolution picks a
				// different member from the token calls around it, and its result is awaited. The
				// command text is forwarded verbatim.
				await this.obj.c(command);
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* SendCommand */

		/// <summary>
		///   Sets the ACL for the specified mailbox and user.
		/// </summary>
		public Task SetMailboxACL(string user, string rights)
		{
			return SetMailboxACL(user, rights, CancellationToken.None);
		}

		public async Task SetMailboxACL(string user, string rights, CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				// user and rights are forwarded without validation here.
				await this.obj.ta(user, rights);
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* SetMailboxACL */

		/// <summary>
		///   The data being copied to or appended to a mailbox.
		/// </summary>
		public Task SetMessageStream(Stream messageStream)
		{
			return SetMessageStream(messageStream, CancellationToken.None);
		}

		public async Task SetMessageStream(Stream messageStream, CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				// Uses AppendToMailboxGuard, the same guard as AppendToMailbox, so replacing the
				// stream cannot overlap an append that holds that guard.
				await this.AppendToMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				obj.c(cancellationToken);
				// This method neither checks messageStream for null nor closes it.
				await this.obj.u7(messageStream);
			} catch(EngineException ex) {
				this.CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			}
			finally {
				this.obj.c(CancellationToken.None);
				if (!this.disposed && acquired) this.AppendToMailboxGuard.Release();
			}
		} /* SetMessageStream */

		/// <summary>
		///   Starts an IDLE. 
		/// </summary>
		public Task StartIdle()
		{
			return StartIdle(CancellationToken.None);
		}

		public async Task StartIdle(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				// StopIdle takes this same guard, so it can begin only after StartIdle has
				// returned and released it.
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.mv();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* StartIdle */

		/// <summary>
		///   Stops the current IDLE.
		/// </summary>
		public Task StopIdle()
		{
			return StopIdle(CancellationToken.None);
		}

		public async Task StopIdle(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				// If a StartIdle call still holds CheckMailboxGuard, this wait lasts until that
				// call returns, or until cancellationToken is cancelled.
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.jl();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* StopIdle */

		/// <summary>
		///   Subscribes to the specified mailbox.
		/// </summary>
		public Task SubscribeMailbox()
		{
			return SubscribeMailbox(CancellationToken.None);
		}

		public async Task SubscribeMailbox(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.tl();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* SubscribeMailbox */

		/// <summary>
		///   Unsets the flags on the specified mailbox messages.
		/// </summary>
		public Task UnsetMessageFlags()
		{
			return UnsetMessageFlags(CancellationToken.None);
		}

		public async Task UnsetMessageFlags(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				// Same guard as AddMessageFlags and ResetMessageFlags, so the flag-changing calls
				// never overlap one another.
				await this.AddMessageFlagsGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.tt();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.AddMessageFlagsGuard.Release();
			}
		} /* UnsetMessageFlags */

		/// <summary>
		///   Unsubscribes to the specified mailbox.
		/// </summary>
		public Task UnsubscribeMailbox()
		{
			return UnsubscribeMailbox(CancellationToken.None);
		}

		public async Task UnsubscribeMailbox(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				if (this.disposed) return;
				await this.CheckMailboxGuard.WaitAsync(cancellationToken);
				acquired = true;

				this.obj.c(cancellationToken);
				await this.obj.tu();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* UnsubscribeMailbox */

		/// <summary>
		///   Adds the specified flags to the mailbox messages.
		/// </summary>
		public async Task AddMessageFlags(string flags, CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				// Unlike the methods above, a disposed component does not return early here. The
				// guard is skipped, acquired stays false, and the engine call below still runs.
				if (!this.disposed) { await this.AddMessageFlagsGuard.WaitAsync(cancellationToken); acquired = true; }

				this.obj.c(cancellationToken);
				await this.obj.j(flags);
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.AddMessageFlagsGuard.Release();
			}
		} /* AddMessageFlags */

		/// <summary>
		///   Appends the message to the mailbox.
		/// </summary>
		public async Task AppendToMailbox(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				// On a disposed component, the guard is skipped and the engine call below still
				// runs, as in AddMessageFlags.
				if (!this.disposed) { await this.AppendToMailboxGuard.WaitAsync(cancellationToken); acquired = true; }

				this.obj.c(cancellationToken);
				await this.obj.g();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.AppendToMailboxGuard.Release();
			}
		} /* AppendToMailbox */

		/// <summary>
		///   Checks the mailbox.
		/// </summary>
		public async Task CheckMailbox(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				// The same disposed handling as AddMessageFlags applies: no guard wait, acquired
				// stays false, and the engine call still follows.
				if (!this.disposed) { await this.CheckMailboxGuard.WaitAsync(cancellationToken); acquired = true; }

				this.obj.c(cancellationToken);
				await this.obj.q();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CheckMailboxGuard.Release();
			}
		} /* CheckMailbox */

		/// <summary>
		///   Closes the mailbox.
		/// </summary>
		public async Task CloseMailbox(CancellationToken cancellationToken)
		{
			RTKCheck();

			bool acquired = false;
			try
			{
				// CloseMailbox has its own guard, so it does not wait for operations holding
				// CheckMailboxGuard. It can run while one of them is in progress.
				if (!this.disposed) { await this.CloseMailboxGuard.WaitAsync(cancellationToken); acquired = true; }

				this.obj.c(cancellationToken);
				await this.obj.M();
			}
			catch (EngineException cex)
			{
				CheckCancelException(cex);
				throw new GardeLiaImapException(cex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.CloseMailboxGuard.Release();
			}
		} /* CloseMailbox */

		/// <summary>
		///   Get the value of a config.
		/// </summary>
		/// <param name="configurationString">Configuration name</param>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			// These exact, case-sensitive keys are answered before RTKCheck, without a guard and
			// without the engine. A null key or a key in different case falls through to the
			// checks below.
			if (configurationString == "NodeID") {return NodeIdentity2.g();}
			// A fixed literal is returned for this key, so it stays the same whatever the engine
			// state is.
			if (configurationString == "BuildInfo") {return "22.0.8648";}
			if (configurationString == "MajorVersion") {return "22";}
			// Returns the result of LicenseHelper.j directly, so this key never reaches obj.
			if (configurationString == "LicenseInfo") {return LicenseHelper.j(31, typeof(Imap), runtimeKey, "");}
			// Example: "UseFIPSCompliantAPI=true" matches the case-insensitive prefix and has '='
			// at index 19, which is greater than 0, so LicenseHelper.t runs; the string then
			// continues to the engine like any other key. A bare "UseFIPSCompliantAPI" has no '=',
			// so IndexOf returns -1 and the call is skipped. A null key fails the first test, so
			// TrimStart is never called on null.
			if ((configurationString != null) && (configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)) && (configurationString.IndexOf('=') > 0)) LicenseHelper.t(runtimeKey);
			RTKCheck();

			bool acquired = false;
			try
			{
				// ConfigGuard is used only by Config in this file, so a configuration read or
				// write can overlap mailbox, flag or append operations.
				if (!this.disposed) { await this.ConfigGuard.WaitAsync(cancellationToken); acquired = true; }

				this.obj.c(cancellationToken);
				// Returns the engine's string for any key not handled above. The return is inside
				// try, so finally still resets obj.c and releases ConfigGuard.
				return await this.obj.k(configurationString);

			}
			catch (EngineException ex)
			{
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			}
			finally
			{
				this.obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.ConfigGuard.Release();
			}
		}

		/// <summary>
		///   Connects to the mail server.
		/// </summary>
		public async Task Connect(CancellationToken cancellationToken){
			RTKCheck();

			bool acquired = false;
			try
			{
				// ConnectGuard is separate from the mailbox guards, so two Connect calls exclude
				// each other, but a Connect can overlap a call that holds another guard.
				if (!this.disposed) { await this.ConnectGuard.WaitAsync(cancellationToken); acquired = true; }

				obj.c(cancellationToken);
				await this.obj.xl();

			}
			catch (EngineException ex)
			{
				// Called through this, like CheckCancelException in the other methods, so a
				// cancellation reported by the engine is handled the same way during connection.
				this.CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			}
			finally
			{
				this.obj.c(CancellationToken.None);
				if (!this.disposed && acquired) this.ConnectGuard.Release();
			}
		}
	} // Imap
}

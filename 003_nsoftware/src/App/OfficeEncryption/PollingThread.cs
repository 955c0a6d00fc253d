/*
 * Runs a worker loop that, until terminated, takes at most one queued work item per pass from the
 * dispatcher, hands its data to the channel matching the item's id and kind, and releases the
 * item, then polls the dispatcher and sleeps 10 ms.
 */
namespace App.OfficeEncryption {
	#pragma warning disable 1591
	public class PollingThread : WorkerThread {
protected internal override void Initialize() {
 		}

protected internal override void Execute() {
 PollingThread d = this;
						
while (!d.Terminated) {
				WorkItem a = d.Dispatcher.DequeueWorkItem();

if (a != null) {
						Channel b = d.Dispatcher.GetChannel(a.ChannelId, a.ChannelKind);
								b.Deliver(a.Data);
				object c = a;
						EncryptionHelpers.FreeAndNil(ref c);
		a = (WorkItem)c;
					}
				// Checked again after delivery, so a termination request made meanwhile skips the
				// poll and sleep.
				if (d.Terminated) {
					return;
				}
			d.Dispatcher.Poll();
			System.Threading.Thread.Sleep(10);
		}
	}
public PollingThread(ThreadOwner a) : base(a, false)
 {
 		}
//================================= nested types section ============================

public class ThreadMeta : WorkerThread.ThreadMetaBase {
	// nested types section
	public static readonly PollingThread.ThreadMeta Instance;
	//explicit static constructor
	static ThreadMeta() {
	 		Instance = new PollingThread.ThreadMeta();
	}
	protected internal ThreadMeta() {
	 	 	}
	public override System.Type ActualType() {
	 	 		return typeof(PollingThread);
	}
	/// <summary>
	/// Lets the metaclass build a polling thread for an owner.
	/// </summary>
	public object CreateInstance(ThreadOwner a) {
		return new PollingThread(a);
	}
}
	public override SBThreading.TElThread.MetaClass GetMetaClass() {
			return PollingThread.ThreadMeta.Instance;
	}
}
}

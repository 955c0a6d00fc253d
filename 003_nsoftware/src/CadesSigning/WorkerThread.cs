/*
 * Runs a loop that takes queued items from the shared context, sends each item's data over the
 * connection the context finds for its key and kind, frees the item, then lets the context process
 * pending work and pauses before repeating until terminated. A nested singleton metaclass reports
 * the thread type and creates instances for a context.
 */
using System;

namespace CadesSigning
{
    public class WorkerThread : ThreadBase
    {
        protected internal override void Startup()
        {
        }

        protected internal override void RunLoop()
        {
            WorkerThread self = this;
            while (!self.Terminated)
            {
                QueueItem item = self.Context.DequeueItem();
                if (item != null)
                {
                    Connection connection = self.Context.FindConnection(item.Key, item.Kind);
                    connection.Send(item.Data);
                    object obj = item;
                    // The item goes through an object reference and is cast back, so the local
                    // holds whatever FreeAndNil leaves in it.
                    ErrorUtils.FreeAndNil(ref obj);
                    item = (QueueItem)obj;
                }

                // Checked again after sending, so a termination during the send skips pending
                // processing and the sleep.
                if (self.Terminated)
                {
                    return;
                }

                self.Context.ProcessPending();
                // The 10 ms pause keeps the loop from spinning when the queue is empty.
                System.Threading.Thread.Sleep(10);
            }
        }

        public WorkerThread(ThreadContext context) : base(context, false)
        {
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return WorkerThread.ThreadMeta.Instance;
        }

        public class ThreadMeta : ThreadBase.MetaClass2
        {
            public static readonly WorkerThread.ThreadMeta Instance;

            protected internal ThreadMeta()
            {
            }

            static ThreadMeta()
            {
                WorkerThread.ThreadMeta.Instance = new WorkerThread.ThreadMeta();
            }

            public override Type ActualType()
            {
                return typeof(WorkerThread);
            }

            public object CreateInstance(ThreadContext context)
            {
                return new WorkerThread(context);
            }
        }
    }
}

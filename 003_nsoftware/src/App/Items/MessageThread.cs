/*
 * Runs a worker loop that takes items from the base thread's queue, passes each payload to a
 * processor picked by the item's target and options, and releases the item. It then runs the
 * queue's idle work and sleeps 10 ms, repeating until Terminated is set; a nested singleton
 * metaclass reports this type and builds instances.
 */
using System;
using System.Threading;

namespace App.Items
{
    public class MessageThread : WorkerThreadBase
    {
        protected internal override void Initialize()
        {
        }

        protected internal override void Execute()
        {
            MessageThread thread = this;
            while (!thread.Terminated)
            {
                // A null item skips processing, but idle work and the sleep still run.
                WorkItem item = thread.Queue.Dequeue();
                if (item != null)
                {
                    ItemProcessor processor = thread.Queue.GetProcessor(item.Target, item.Options);
                    processor.Process(item.Payload);
                    // Release takes a ref Object, so the item goes through a local and is cast
                    // back.
                    Object obj = item;
                    ApiHelper.Release(ref obj);
                    item = (WorkItem)obj;
                }
                // A termination set during processing skips the idle work and the sleep.
                if (thread.Terminated)
                    break;
                thread.Queue.ProcessIdle();
                Thread.Sleep(10);
            }
        }

        public MessageThread(ThreadContext context)
            : base(context, false)
        {
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return MessageThread.ThreadMetaClass.Instance;
        }

        public class ThreadMetaClass : WorkerThreadBase.WorkerMetaClass
        {
            public static readonly MessageThread.ThreadMetaClass Instance;

            protected internal ThreadMetaClass()
            {
            }

            /// <summary>
            /// Runs once, before Instance is first read.
            /// </summary>
            static ThreadMetaClass()
            {
                MessageThread.ThreadMetaClass.Instance = new MessageThread.ThreadMetaClass();
            }

            public override Type ActualType()
            {
                return typeof(MessageThread);
            }

            public Object CreateInstance(ThreadContext context)
            {
                return new MessageThread(context);
            }
        }
    }
}

/*
 * Runs a worker loop that dequeues work items, finds a handler by each item's kind and key, passes
 * the item's data to it and frees the item. Each pass then lets the queue process pending work and
 * sleeps 10 ms until the thread is terminated. A singleton metaclass reports the thread type and
 * builds instances.
 */
namespace Collections
{
    using System;
    using SBThreading;

		public class QueueWorkerThread : ThreadBase
		{
			protected internal override void Initialize()
			{
			}
			protected internal override void Execute()
			{
				while (!this.Terminated)
				{
					WorkItem item = this.Queue.Dequeue();
					if (item != null)
					{
						ItemHandler handler = this.Queue.GetHandler(item.HandlerKind, item.Key);
						handler.Handle(item.Data);
						object itemObj = item;
						CollectionHelper.FreeAndNil(ref itemObj);
					}
					// Checked again after handling, so a stop request seen during Handle skips
					// ProcessPending and the sleep.
					if (this.Terminated)
						return;
					this.Queue.ProcessPending();
					// Stops an empty queue from being polled in a tight loop.
					System.Threading.Thread.Sleep(10);
				}
			}
			public QueueWorkerThread(ThreadContext context) : base(context, false)
			{
			}
			public override TElThread.MetaClass GetMetaClass()
			{
				return QueueWorkerThread.QueueWorkerMetaClass.Instance;
			}
			
			public class QueueWorkerMetaClass : ThreadBase.ThreadMetaClass
			{
				public readonly static QueueWorkerThread.QueueWorkerMetaClass Instance;
				
				protected internal QueueWorkerMetaClass()
				{
				}
				static QueueWorkerMetaClass()
				{
					Instance = new QueueWorkerThread.QueueWorkerMetaClass();
				}
				public override System.Type ActualType()
				{
					return typeof(QueueWorkerThread);
				}
				public object CreateInstance(ThreadContext context)
				{
					return new QueueWorkerThread(context);
				}
			}
		}
}

/*
 * Runs one ThreadedOperation on a library thread, with its metaclass reporting OperationThread as
 * the actual type.
 */
using System;
using SBThreading;

namespace SecureBlackbox.Internal
{
	public class OperationThread : TElThread
	{
		protected ThreadedOperation operation;

		/// <summary>
		/// Any exception from the operation is caught here and not rethrown, so it never leaves the
		/// thread body.
		/// </summary>
		protected override void Execute()
		{
			try
			{
				operation.Run();
			}
			catch (Exception)
			{
			}
		}

		public OperationThread(ThreadedOperation operation) : base(true)
		{
			this.operation = operation;
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return ThreadMetaClass.Instance;
		}

		public class ThreadMetaClass : TElThread.MetaClass
		{
			internal static readonly ThreadMetaClass Instance = new ThreadMetaClass();

			public ThreadMetaClass()
			{
			}

			public override Type get_ActualType()
			{
				return typeof(OperationThread);
			}
		}
	}
}

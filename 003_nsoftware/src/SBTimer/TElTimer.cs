using System;
using System.Threading;
using SBBaseClasses;
using SBTypes;

namespace SBTimer
{
	/// <summary>
	/// The unit's timer (absent from every file; written from its callers): while Enabled, OnTimer fires every Interval
	/// milliseconds on a pool thread. Setting Interval or Enabled restarts the period. RecreateThreads is held.
	/// </summary>
	public class TElTimer : TSBDisposableBase
	{
		protected internal Timer FTimer;
		protected internal int FInterval = 1000;
		protected internal bool FEnabled;

		public bool RecreateThreads;

		public event TNotifyEvent OnTimer;

		public int Interval
		{
			get { return FInterval; }
			set { FInterval = value; Restart(); }
		}

		public bool Enabled
		{
			get { return FEnabled; }
			set { FEnabled = value; Restart(); }
		}

		protected internal void Restart()
		{
			lock (this)
			{
				if (FTimer != null)
					FTimer.Dispose();
				FTimer = FEnabled && FInterval > 0 ? new Timer(Tick, null, FInterval, FInterval) : null;
			}
		}

		protected internal void Tick(object State)
		{
			TNotifyEvent Handler = OnTimer;
			if (FEnabled && Handler != null)
				Handler(this);
		}

		public override void Destroy()
		{
			FEnabled = false;
			Restart();
			base.Destroy();
		}
	}
}

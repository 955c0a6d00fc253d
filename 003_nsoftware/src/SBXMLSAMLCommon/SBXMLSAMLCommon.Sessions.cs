// Written from the callers: SBXMLSAMLCommon's session manager and artifact storage, absent from every file.
// Callers: TElSimpleSAMLServer (Find/Add/ReleaseSession), the SP/IdP providers (Remove/ReleaseSession/Add), the SP/IdP
// server hosts (TElMemorySessionManager, TElMemoryArtifactStorage, Clear, Lock/Unlock, ResetCachedMetadata,
// IgnoreRefCountsWhenDisposing, DisposedStickAroundTime), the providers' artifact code (Add/Get by the artifact's message handle).
using System;
using System.Collections.Generic;

namespace SBXMLSAMLCommon
{
	/// <summary>
	/// Keeps sign-on sessions by their ID. Find, Remove and Add(…, true) hand out a reference that the caller gives
	/// back with ReleaseSession; a session removed from the manager is freed when its last reference is released.
	/// </summary>
	public abstract class TElCustomSessionManager : SBBaseClasses.TSBDisposableBase
	{
		protected internal readonly object FLock = new object();

		public abstract TElSAMLSession Find(string SessionID);
		/// <summary>The first stored session Match accepts (referenced as Find does; the SP looks sessions up by their SAML session).</summary>
		public abstract TElSAMLSession FindFirst(Predicate<TElSAMLSession> Match);
		public abstract void Add(TElSAMLSession Session, bool AddRef);
		public abstract TElSAMLSession Remove(string SessionID);
		public abstract void ReleaseSession(TElSAMLSession Session);
		public abstract void Clear();

		public virtual void Lock()
		{
			System.Threading.Monitor.Enter(FLock);
		}

		public virtual void Unlock()
		{
			System.Threading.Monitor.Exit(FLock);
		}

		/// <summary>Metadata cached for the sessions; the base keeps none.</summary>
		public virtual void ResetCachedMetadata()
		{
		}
	}

	public class TElMemorySessionManager : TElCustomSessionManager
	{
		protected internal Dictionary<string, TElSAMLSession> FSessions = new Dictionary<string, TElSAMLSession>();
		protected internal bool FIgnoreRefCountsWhenDisposing;

		public override TElSAMLSession Find(string SessionID)
		{
			lock (FLock)
			{
				TElSAMLSession result;
				if (SessionID == null || !FSessions.TryGetValue(SessionID, out result))
					return null;
				// An expired session is dropped rather than handed out.
				if (result.Expires != DateTime.MinValue && result.Expires < SBDateUtils.__Global.UTCNow())
				{
					FSessions.Remove(SessionID);
					Dispose(result, false);
					return null;
				}
				result.FRefCount++;
				return result;
			}
		}

		public override TElSAMLSession FindFirst(Predicate<TElSAMLSession> Match)
		{
			lock (FLock)
			{
				foreach (TElSAMLSession s in FSessions.Values)
					if (Match(s))
						return Find(s.Session);
				return null;
			}
		}

		public override void Add(TElSAMLSession Session, bool AddRef)
		{
			lock (FLock)
			{
				FSessions[Session.Session] = Session;
				if (AddRef)
					Session.FRefCount++;
			}
		}

		public override TElSAMLSession Remove(string SessionID)
		{
			lock (FLock)
			{
				TElSAMLSession result;
				if (SessionID == null || !FSessions.TryGetValue(SessionID, out result))
					return null;
				FSessions.Remove(SessionID);
				result.FRefCount++;
				return result;
			}
		}

		public override void ReleaseSession(TElSAMLSession Session)
		{
			lock (FLock)
			{
				if (Session.FRefCount > 0)
					Session.FRefCount--;
				TElSAMLSession held;
				bool stored = FSessions.TryGetValue(Session.Session ?? "", out held) && held == Session;
				if (!stored)
					Dispose(Session, false);
			}
		}

		public override void Clear()
		{
			lock (FLock)
			{
				foreach (TElSAMLSession s in new List<TElSAMLSession>(FSessions.Values))
					Dispose(s, FIgnoreRefCountsWhenDisposing);
				FSessions.Clear();
			}
		}

		// A session still referenced is left to its holders (their ReleaseSession frees it), unless ref counts are ignored.
		// A disposed session is kept (marked with its disposal tick) for DisposedStickAroundTime milliseconds before it
		// is destroyed, so a late holder still finds a live object.
		void Dispose(TElSAMLSession Session, bool Force)
		{
			if ((Force || Session.FRefCount <= 0) && Session.FDisposedAt == 0)
			{
				Session.FDisposedAt = (uint)Environment.TickCount | 1;
				FDisposed.Add(Session);
			}
			for (int i = FDisposed.Count - 1; i >= 0; i--)
				if ((uint)Environment.TickCount - FDisposed[i].FDisposedAt >= (uint)FDisposedStickAroundTime)
				{
					FDisposed[i].Destroy();
					FDisposed.RemoveAt(i);
				}
		}

		protected internal List<TElSAMLSession> FDisposed = new List<TElSAMLSession>();
		protected internal int FDisposedStickAroundTime;

		public int DisposedStickAroundTime
		{
			get { return FDisposedStickAroundTime; }
			set { FDisposedStickAroundTime = value; }
		}

		public bool IgnoreRefCountsWhenDisposing
		{
			get { return FIgnoreRefCountsWhenDisposing; }
			set { FIgnoreRefCountsWhenDisposing = value; }
		}
	}

	/// <summary>Messages kept for artifact resolution, keyed by the artifact's message handle.</summary>
	public abstract class TElCustomArtifactStorage : SBBaseClasses.TSBDisposableBase
	{
		public abstract void Add(byte[] MessageHandle, string Message);
		public abstract string Get(byte[] MessageHandle);
		public abstract void Clear();
	}

	public class TElMemoryArtifactStorage : TElCustomArtifactStorage
	{
		protected internal Dictionary<string, string> FMessages = new Dictionary<string, string>();

		static string Key(byte[] Handle)
		{
			return Handle == null ? "" : BitConverter.ToString(Handle);
		}

		public override void Add(byte[] MessageHandle, string Message)
		{
			lock (FMessages)
				FMessages[Key(MessageHandle)] = Message;
		}

		/// <summary>An artifact resolves once (SAML 2.0 bindings, 3.6.4): the message is removed as it is returned; an unknown handle gives an empty string.</summary>
		public override string Get(byte[] MessageHandle)
		{
			lock (FMessages)
			{
				string result;
				if (!FMessages.TryGetValue(Key(MessageHandle), out result))
					return SBStrUtils.__Global.EmptyString;
				FMessages.Remove(Key(MessageHandle));
				return result;
			}
		}

		public override void Clear()
		{
			lock (FMessages)
				FMessages.Clear();
		}
	}
}

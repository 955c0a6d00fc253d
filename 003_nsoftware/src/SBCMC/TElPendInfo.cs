/*
 * Holds a pending token and time in a disposable object that keeps its own copy of the token, and
 * declares a body part reference whose tag save and load throw unless a subclass overrides them.
 */
using System;

namespace SBCMC
{
	public class TElPendInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FPendToken;
		protected internal DateTime FPendTime;

		internal byte[] GetPendToken()
		{
			return FPendToken;
		}

		internal void SetPendToken(byte[] Value)
		{
			// Stores a clone, so later edits to the caller's array do not change the stored token.
			FPendToken = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal DateTime GetPendTime()
		{
			return FPendTime;
		}

		internal void SetPendTime(DateTime Value)
		{
			FPendTime = Value;
		}

		public override void Destroy()
		{
			// Frees the token buffer before base teardown runs.
			SBUtils.__Global.ReleaseArray(ref FPendToken);
			base.Destroy();
		}

		public byte[] PendToken
		{
			get { return GetPendToken(); }
			set { SetPendToken(value); }
		}

		public DateTime PendTime
		{
			get { return GetPendTime(); }
			set { SetPendTime(value); }
		}

		public TElPendInfo() : base()
		{
		}
	}

	public class TElBodyPartReference : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// The base version always throws, so each subclass that is saved or loaded must override
		/// this pair.
		/// </summary>
		protected internal virtual void SaveToTag(SBASN1Tree.TElASN1CustomTag Tag)
		{
			throw new SBPKCS10.EElCertificateRequestError("Not implemented");
		}

		protected internal virtual void LoadFromTag(SBASN1Tree.TElASN1CustomTag Tag)
		{
			throw new SBPKCS10.EElCertificateRequestError("Not implemented");
		}

		public TElBodyPartReference() : base()
		{
		}
	}
}

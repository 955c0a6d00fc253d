/*
 * Identifies an OCSP responder by a relative distinguished name and a SHA-1 key hash. The
 * constructor creates the name object and Destroy frees it. The Name property returns that same
 * object, so callers edit it in place, and Clear empties it without replacing it. The hash is
 * stored through CloneArray.
 */
using SBRDN;
using SBBufferUtils;
using SBUtils;

namespace SBOCSPClient
{
	#region TElOCSPResponderID

	public class TElOCSPResponderID : SBBaseClasses.TSBLightweightDisposableBase
	{
		protected internal TElRelativeDistinguishedName FName;
		protected internal byte[] FSHA1KeyHash;

		protected internal void SetSHA1KeyHash(byte[] V)
		{
			FSHA1KeyHash = SBBufferUtils.__Global.CloneArray(V);
		}

		public TElOCSPResponderID() : base()
		{
			FName = new TElRelativeDistinguishedName();
		}

		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so the field has to pass through an object local and
			// then be cast back into FName.
			object nameObject = FName; SBUtils.__Global.FreeAndNil(ref nameObject); FName = (TElRelativeDistinguishedName)nameObject;
			base.Destroy();
		}

		public void Clear()
		{
			FSHA1KeyHash = SBUtils.__Global.EmptyArray();
			FName.Clear();
		}

		public TElRelativeDistinguishedName Name 
		{
			get 
			{
				return FName;
			}
		}

		public byte[] SHA1KeyHash 
		{
			get 
			{
				return FSHA1KeyHash;
			}
			set 
			{
				SetSHA1KeyHash(value);
			}
		}
	}

	#endregion
}

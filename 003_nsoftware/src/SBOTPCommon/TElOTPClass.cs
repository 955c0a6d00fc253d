/*
 * Base component for one-time-password classes, holding a key and a password length. The key is
 * read through the virtual GetKeySecret and stored by SetKeySecret as the result of CloneArray.
 */
using SBBaseClasses;


namespace SBOTPCommon
{
	public class TElOTPClass : TSBComponentBase
	{
		protected internal byte[] FKeySecret;
		
		protected internal int FPasswordLen;
		

		protected internal virtual byte[] GetKeySecret()
		{
			byte[] result;
			
			result = FKeySecret;
			
			return result;
		}
		
		protected internal virtual void SetKeySecret(byte[] Value)
		{
			FKeySecret = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		
		public TElOTPClass(TSBComponentBase AOwner)
		{
		}
		
		public TElOTPClass() : this(null)
		{
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}

/*
 * Exception that carries a server error's code and description as read-only properties. Its short
 * constructor delegates with a supplementary code of 0.
 */
using SBJSON;

namespace SBOneDriveDataStorageV1
{	
	public partial class EElOneDriveServerError : SBBaseClasses.ESecureBlackboxError
	{
		protected string FCode;
		
  		protected string FDescription;

		public EElOneDriveServerError(int AErrorCode, TElJsonObject AError) : this(AErrorCode, 0, AError)
		{
		}
		
		public string Code
		{
			get { return FCode; }
		}
		
		public string Description
		{
			get { return FDescription; }
		}
	}
}

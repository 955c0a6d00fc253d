/*
 * Base class for server operation handlers: Process rejects every request with EElDCServerError
 * and IsOperationSupported answers false, so subclasses override both, while the
 * accepted-operation-ID list is created in the constructor and freed in Destroy for subclasses to
 * consult.
 */
using SBDC; using TSBDCOperation = Messaging.TSBDCOperation; using TSBDCRequestedCertificatesOption = Messaging.TSBDCRequestedCertificatesOption;
using SBStringList;
namespace SBDCServer
{
	public class TElDCOperationHandler: SBBaseClasses.TSBDisposableBase
	{
		protected internal SBStringList.TElStringList FAcceptedOperationIDs;
		protected internal virtual TElDCBaseMessage Process(TElDCOperationRequestMessage Msg)
		{
		    throw new EElDCServerError("Unsupported operation");
		}
		protected internal virtual bool IsOperationSupported(TSBDCOperation Operation, string OperationID)
		{
			bool result = default(bool);
			result = false;
			return result;
		}
		public TElDCOperationHandler() : base()
		{
			FAcceptedOperationIDs = new SBStringList.TElStringList();
		}
		
		public override void Destroy()
		{
			object list = FAcceptedOperationIDs;
			SBUtils.__Global.FreeAndNil(ref list);
			// FreeAndNil takes a ref object, so the field goes through a local and the value it
			// leaves there is cast back before base.Destroy runs.
			FAcceptedOperationIDs = (SBStringList.TElStringList)list;
			base.Destroy();
		}
		

    	public SBStringList.TElStringList AcceptedOperationIDs
    	{
    		get
    		{
    			return FAcceptedOperationIDs;
    		}
    	}
	}
}

/*
 * Declares the abstract contract shared by key-value kinds: report whether it is complete, write
 * itself to a KMIP node, read itself back, and copy from another instance.
 */
using SBConstants;
using SBUtils;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public abstract class TElKMIPKeyValue : SBBaseClasses.TSBDisposableBase
	{
		
		public abstract bool IsSet();
	    
	    public abstract void SaveToNode(TElKMIPNode ANode);
	    
	    public abstract void LoadFromNode(TElKMIPNode ANode);

        public abstract void Assign(TElKMIPKeyValue Source);

		protected internal TElKMIPKeyValue()
		{
		}
	}
}

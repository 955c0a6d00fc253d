// Moved from SBCRLStorage.pas.cs (out of the build), the retriever type named where it is built (SBCertRetriever).
namespace SBCRLStorage
{
	
public abstract class TElCustomCRLRetrieverFactory
{
	public abstract bool Supports(SBX509Ext.TSBGeneralName NameType, string Location);
	public abstract SBCertRetriever.TElCustomCRLRetriever GetRetrieverInstance(object Validator);
	protected internal TElCustomCRLRetrieverFactory() : base()
	{
	}
	
}

}

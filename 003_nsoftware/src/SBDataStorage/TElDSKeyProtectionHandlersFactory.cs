/*
 * Keeps a registry of key-protection handler objects, each identified by an OID, and creates new
 * handler instances for a given OID. The constructor fills the registry with three default
 * handlers, and RegisterHandler adds more, rejecting any whose OID is already present.
 * CreateInstance scans the registry for a matching OID and asks that registered handler for a
 * fresh instance. The factory frees the handlers it holds when they are unregistered or when
 * Destroy runs.
 */
using System;


namespace SBDataStorage
{

	

	// -- TElDSKeyProtectionHandlersFactory ----------------------------------------
	
	public class TElDSKeyProtectionHandlersFactory : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Registered handlers, in registration order; the factory frees each one on unregister or
		/// Destroy.
		/// </summary>
		protected internal SBLists.ArrayList FList;
		
		protected internal int GetRegisteredHandlerCount()
		{
			int result = FList.Count;
			
			return result;
		}
		
        protected internal void RegisterDefaultHandlers()
        {
        	// The defaults take indexes 0, 1 and 2 in this order.
        	RegisterHandler(TElDSEnvelopedDataKeyProtectionHandler.MetaClass.Instance);
        	RegisterHandler(TElDSEncryptedDataKeyProtectionHandler.MetaClass.Instance);
        	RegisterHandler(TElDSPlainKeyProtectionHandler.MetaClass.Instance);
      	}
      	
        protected internal TElDSCustomKeyProtectionHandler GetRegisteredHandler(int Index)
        {
        	TElDSCustomKeyProtectionHandler result = FList[Index] as TElDSCustomKeyProtectionHandler;
        	
        	return result;
      	}
      	
      	public TElDSKeyProtectionHandlersFactory() : base()
      	{
      		FList = new SBLists.ArrayList();
			RegisterDefaultHandlers();
		}
		
      	public override void Destroy()
      	{
			int i;
			
			// Handlers are freed first, because after FreeAndNil the list is no longer reachable.
			int stop = FList.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				(FList[i] as TElDSCustomKeyProtectionHandler).Free();
			}
			// FreeAndNil needs an object by reference, so the field goes through a temporary and
			// is written back, leaving FList null.
			object tmpRefParam4 = FList;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam4);
			FList = (SBLists.ArrayList)tmpRefParam4;
			base.Destroy();
      	}
      	
      	public void RegisterHandler(TElDSCustomKeyProtectionHandler.MetaClass Cls)
      	{
			// The instance is created before the duplicate check so that its OID can be compared;
			// the catch frees it on any failure, including a duplicate.
			TElDSCustomKeyProtectionHandler Handler = Cls.@new() as TElDSCustomKeyProtectionHandler;
			try
			{
				int i;
				
				int stop = this.RegisteredHandlerCount - 1;
				for (i = 0; i <= stop; i++)
				{
					// Compares the bytes, so two separate arrays holding the same OID count as a
					// match.
					if (SBBufferUtils.__Global.CompareContent(this[i].GetOID(), Handler.GetOID()))
					{
						throw new EElKeyProtectionHandlerError(String.Format("The handler ({0}) already registered", SBStrUtils.__Global.OIDToStr(Handler.GetOID())));
					}
				}
				FList.Add(Handler);
			}
			catch (Exception)
			{
				object tmpRefParam5 = Handler;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam5);
				Handler = (TElDSCustomKeyProtectionHandler)tmpRefParam5;
				throw;
			}
      	}
      	
      	public void UnregisterHandler(int Index)
      	{
        	(FList[Index] as TElDSCustomKeyProtectionHandler).Free();
        	// Later handlers shift down one index after removal.
        	FList.RemoveAt(Index);
      	}
      	
        public TElDSCustomKeyProtectionHandler CreateInstance(byte[] OID)
        {
        	TElDSCustomKeyProtectionHandler result = null;
        	int i;
        	
			int stop = this.RegisteredHandlerCount - 1;
			for (i = 0; i <= stop; i++)
			{
				// Registration rejects duplicate OIDs, so at most one handler matches; an unknown
				// OID throws instead of returning null.
				if (SBBufferUtils.__Global.CompareContent(this[i].GetOID(), OID))
				{
					// Returns a new object from the handler, not the registered handler itself.
					result = this[i].CreateInstance();
					return result;
				}
			}
			throw new EElKeyProtectionHandlerError(String.Format("The handler ({0}) not found", SBStrUtils.__Global.OIDToStr(OID)));
      	}
      	
      	[System.Runtime.CompilerServices.IndexerName("RegisteredHandlers")]
        public TElDSCustomKeyProtectionHandler this[int Index]
        {
			get
			{
				return GetRegisteredHandler(Index);
			}
      	}
      	
        public int RegisteredHandlerCount
        {
			get
			{
				return GetRegisteredHandlerCount();
			}
      	}
	} /*class TElDSKeyProtectionHandlersFactory*/
	
} /*namespace SBDataStorage*/

/*
 * Holds a snapshot of a POP3 server's capability flags and values, copied from TElPOP3Client so
 * they stay readable after the client is gone. Update resets everything, then copies the client's
 * Ext* properties and sets Loaded. Pop3Session calls Update after Open and after Login, and calls
 * Reset on Disconnect and when building a client. CopyFrom supports copying through the
 * SettingsItem base, and the Get* methods and matching read-only properties expose each field.
 */
namespace CadesSigning
{
	using nsoftware.SecureBlackbox;
  
  public class ServerCapabilities : SettingsItem
  {
    /// <summary>
    /// Each field mirrors one Ext* property of the client. HasData, exposed as Loaded, tells a real
    /// false apart from values never read.
    /// </summary>
    protected internal bool ApopAllowed;
    protected internal bool HasData;
    /// <summary>
    /// ExpireTime is -1 after Reset; a value supplied by the client is copied as is.
    /// </summary>
    protected internal int ExpireTime;
    protected internal bool ExpireAllowed;
    protected internal bool ImplementationAllowed;
    protected internal int LoginDelayValue;
    protected internal bool LoginDelayAllowed;
    protected internal bool RespCodesAllowed;
    protected internal bool SaslAllowed;
    protected internal string ImplementationName;
    protected internal bool TopAllowed;
    protected internal bool UidlAllowed;
    protected internal bool UserAllowed;

    /// <summary>
    /// Calling Reset here gives the start values that differ from field defaults, notably
    /// ExpireTime -1 and an ImplementationName from _MbC.
    /// </summary>
    public ServerCapabilities()
    {
      ServerCapabilities localTSBPOP3ExtensionSet = this;
      localTSBPOP3ExtensionSet.Reset();
    }
    
    public override void ReleaseReferences() { base.ReleaseReferences(); }

    /// <summary>
    /// Restores the "nothing known" state. It is used by the constructor, by Update, by CopyFrom
    /// with null, and by Pop3Session in Disconnect and CreateClient.
    /// </summary>
    protected internal void Reset()
    {
      ApopAllowed = false;
      HasData = false;
      ExpireTime = -1;
      ExpireAllowed = false;
      ImplementationAllowed = false;
      LoginDelayValue = 0;
      LoginDelayAllowed = false;
      RespCodesAllowed = false;
      SaslAllowed = false;
      ImplementationName = ErrorUtils._MbC();
      TopAllowed = false;
      UidlAllowed = false;
      UserAllowed = false;
    }
    
    /// <summary>
    /// Reset runs first, so a null client leaves a cleared, not-loaded snapshot instead of values
    /// from an earlier connection. With a client, every field is overwritten and Loaded becomes
    /// true.
    /// </summary>
    protected internal void Update(SBPOP3Client.TElPOP3Client Client)
    {
      ServerCapabilities localTSBPOP3ExtensionSet = this;
      localTSBPOP3ExtensionSet.Reset();
      if (Client == null)
      {
        return;
      }
      HasData = true;
      ApopAllowed = Client.ExtAPOPSupported;
      ExpireTime = Client.ExtExpire;
      ExpireAllowed = Client.ExtEXPIRESupported;
      ImplementationAllowed = Client.ExtIMPLEMENTATIONSupported;
      LoginDelayValue = Client.ExtLoginDelay;
      LoginDelayAllowed = Client.ExtLOGIN_DELAYSupported;
      RespCodesAllowed = Client.ExtRESP_CODESSupported;
      SaslAllowed = Client.ExtSASLSupported;
      ImplementationName = Client.ExtImplementation;
      TopAllowed = Client.ExtTOPSupported;
      UidlAllowed = Client.ExtUIDLSupported;
      UserAllowed = Client.ExtUSERSupported;
    }


    /// <summary>
    /// A null source clears this object. A source of another type goes to ErrorUtils._OIc before
    /// the casts below. After base.CopyFrom the fields are copied one by one, HasData included, so
    /// a copy of an unloaded set also reports not loaded.
    /// </summary>
    public override void CopyFrom(SettingsItem paramSrc)
    {
      ServerCapabilities localTSBPOP3ExtensionSet = this;
      
      if (paramSrc == null)
      {
        localTSBPOP3ExtensionSet.Reset();
        return;
      }
      
      if (!(paramSrc is ServerCapabilities))
      {
        ErrorUtils._OIc();
      }

			base.CopyFrom(paramSrc);

			ApopAllowed = ((ServerCapabilities) paramSrc).ApopAllowed;
			HasData = ((ServerCapabilities) paramSrc).HasData;
			ExpireTime = ((ServerCapabilities) paramSrc).ExpireTime;
			ExpireAllowed = ((ServerCapabilities) paramSrc).ExpireAllowed;
			ImplementationAllowed = ((ServerCapabilities) paramSrc).ImplementationAllowed;
			LoginDelayValue = ((ServerCapabilities) paramSrc).LoginDelayValue;
			LoginDelayAllowed = ((ServerCapabilities) paramSrc).LoginDelayAllowed;
			RespCodesAllowed = ((ServerCapabilities) paramSrc).RespCodesAllowed;
			SaslAllowed = ((ServerCapabilities) paramSrc).SaslAllowed;
			ImplementationName = ((ServerCapabilities) paramSrc).ImplementationName;
			TopAllowed = ((ServerCapabilities) paramSrc).TopAllowed;
			UidlAllowed = ((ServerCapabilities) paramSrc).UidlAllowed;
			UserAllowed = ((ServerCapabilities) paramSrc).UserAllowed;
		}

    /// <summary>
    /// Returns a new instance that its constructor has already Reset.
    /// </summary>
    public override SettingsItem CreateEmpty() {
      SettingsItem localTBaseEntry = new ServerCapabilities();
      return localTBaseEntry;
    }
    

    /// <summary>
    /// Plain reads of the stored fields, whose values come from Reset, Update or CopyFrom.
    /// </summary>
    public bool GetApopSupported()
    {
      bool extAPOPSupported = ApopAllowed;
      return extAPOPSupported;
    }

    public bool GetLoaded()
    {
      bool extExpireSupported = HasData;
      return extExpireSupported;
    }
    
    public int GetExpire()
    {
      int extExpire = ExpireTime;
      return extExpire;
    }

    public bool GetExpireSupported()
    {
      bool extEXPIRESupported = ExpireAllowed;
      return extEXPIRESupported;
    }

    public bool GetImplementationSupported()
    {
      bool extIMPLEMENTATIONSupported = ImplementationAllowed;
      return extIMPLEMENTATIONSupported;
    }

    public int GetLoginDelay()
    {
      int extLoginDelay = LoginDelayValue;
      return extLoginDelay;
    }

    public bool GetLoginDelaySupported()
    {
      bool extLOGIN_DELAYSupported = LoginDelayAllowed;
      return extLOGIN_DELAYSupported;
    }
    
    public bool GetRespCodesSupported()
    {
      bool extRESP_CODESSupported = RespCodesAllowed;
      return extRESP_CODESSupported;
    }

    public bool GetSaslSupported()
    {
      bool extSASLSupported = SaslAllowed;
      return extSASLSupported;
    }
    
    public string GetImplementation()
    {
      string extImplementation = ImplementationName;
      return extImplementation;
    }

    public bool GetTopSupported()
    {
      bool extTOPSupported = TopAllowed;
      return extTOPSupported;
    }

    public bool GetUidlSupported()
    {
      bool extUIDLSupported = UidlAllowed;
      return extUIDLSupported;
    }

    public bool GetUserSupported()
    {
      bool extUSERSupported = UserAllowed;
      return extUSERSupported;
    }

    /// <summary>
    /// Read-only properties that forward to the Get* methods. Callers get the stored snapshot, not
    /// a live query of the server.
    /// </summary>
    public bool ApopSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetApopSupported();
      }

    }
    /// <summary>
    /// False means no client data has been copied in, or it was cleared, so the other values are
    /// the Reset defaults.
    /// </summary>
    public bool Loaded
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetLoaded();
      }

    }
    /// <summary>
    /// Expire stays -1 until a client's value is copied.
    /// </summary>
    public int Expire
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetExpire();
      }

    }
    public bool ExpireSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetExpireSupported();
      }

    }
    public bool ImplementationSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetImplementationSupported();
      }

    }
    /// <summary>
    /// LoginDelay stays 0 until a client's value is copied.
    /// </summary>
    public int LoginDelay
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetLoginDelay();
      }

    }
    public bool LoginDelaySupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetLoginDelaySupported();
      }

    }
    public bool RespCodesSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetRespCodesSupported();
      }

    }
    public bool SaslSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetSaslSupported();
      }

    }
    public bool TopSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetTopSupported();
      }

    }
    public bool UidlSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetUidlSupported();
      }

    }
    public bool UserSupported
    {
      get
      {
        ServerCapabilities localTSBPOP3ExtensionSet = this;
        return localTSBPOP3ExtensionSet.GetUserSupported();
      }

    }
  }
}

using System;
using SBBaseClasses;
using SBUtils;

using SBKMIPBuiltInServer;
using SBCustomCertStorage;
using SBX509;
using System.Collections.Generic;
using System.Resources;


namespace SBKMIPSimpleServer
{
  public partial class TElKMIPSimpleServer : TSBComponentBase
  {
    /// <summary>
    /// Verify and after-verify MAC handlers are kept in separate fields, so subscribing to one
    /// never affects the other.
    /// </summary>
    public event TSBKMIPBuiltInVerifyMACEvent OnVerifyMAC
    {
        // Combine with a null field returns value itself, so the first subscription simply stores
        // the handler. Adding null returns the field unchanged. The as cast cannot yield null from
        // a mismatch here, since the compiler already forces value to this delegate type.
        add { FOnVerifyMAC = Delegate.Combine(FOnVerifyMAC, value) as TSBKMIPBuiltInVerifyMACEvent; }
        // Remove drops only the last occurrence of value, so a handler added twice must be removed
        // twice. Removing a handler that was never added leaves the field unchanged, and removing
        // the sole handler sets it to null.
        remove { FOnVerifyMAC = Delegate.Remove(FOnVerifyMAC, value) as TSBKMIPBuiltInVerifyMACEvent; }
    }
    public event TSBKMIPBuiltInAfterVerifyMACEvent OnAfterVerifyMAC
    {
        add { FOnAfterVerifyMAC = Delegate.Combine(FOnAfterVerifyMAC, value) as TSBKMIPBuiltInAfterVerifyMACEvent; }
        remove { FOnAfterVerifyMAC = Delegate.Remove(FOnAfterVerifyMAC, value) as TSBKMIPBuiltInAfterVerifyMACEvent; }
    }
    /// <summary>
    /// The three lease events use three separate fields, so a handler attached to one stage of the
    /// lease is not invoked by subscribing to another.
    /// </summary>
    public event TSBKMIPBuiltInBeforeObtainLeaseEvent OnBeforeObtainLease
    {
        // Each add appends to the end of the invocation list. For example, subscribing A then B
        // gives the list A, B, and a later removal of A leaves just B.
        add { FOnBeforeObtainLease = Delegate.Combine(FOnBeforeObtainLease, value) as TSBKMIPBuiltInBeforeObtainLeaseEvent; }
        remove { FOnBeforeObtainLease = Delegate.Remove(FOnBeforeObtainLease, value) as TSBKMIPBuiltInBeforeObtainLeaseEvent; }
    }
    public event TSBKMIPBuiltInObtainLeaseEvent OnObtainLease
    {
        add { FOnObtainLease = Delegate.Combine(FOnObtainLease, value) as TSBKMIPBuiltInObtainLeaseEvent; }
        remove { FOnObtainLease = Delegate.Remove(FOnObtainLease, value) as TSBKMIPBuiltInObtainLeaseEvent; }
    }
    public event TSBKMIPBuiltInAfterObtainLeaseEvent OnAfterObtainLease
    {
        add { FOnAfterObtainLease = Delegate.Combine(FOnAfterObtainLease, value) as TSBKMIPBuiltInAfterObtainLeaseEvent; }
        remove { FOnAfterObtainLease = Delegate.Remove(FOnAfterObtainLease, value) as TSBKMIPBuiltInAfterObtainLeaseEvent; }
    }
    /// <summary>
    /// From here the events use the simple-server delegate types instead of the built-in ones, but
    /// the accessors follow exactly the same combine and remove pattern.
    /// </summary>
    public event TSBKMIPSimpleServerCheckEvent OnCheck
    {
        add { FOnCheck = Delegate.Combine(FOnCheck, value) as TSBKMIPSimpleServerCheckEvent; }
        remove { FOnCheck = Delegate.Remove(FOnCheck, value) as TSBKMIPSimpleServerCheckEvent; }
    }
    public event TSBKMIPSimpleServerGetAttributeListEvent OnGetAttributeList
    {
        add { FOnGetAttributeList = Delegate.Combine(FOnGetAttributeList, value) as TSBKMIPSimpleServerGetAttributeListEvent; }
        remove { FOnGetAttributeList = Delegate.Remove(FOnGetAttributeList, value) as TSBKMIPSimpleServerGetAttributeListEvent; }
    }
    public event TSBKMIPSimpleServerDeleteAttributeEvent OnDeleteAttribute
    {
        add { FOnDeleteAttribute = Delegate.Combine(FOnDeleteAttribute, value) as TSBKMIPSimpleServerDeleteAttributeEvent; }
        remove { FOnDeleteAttribute = Delegate.Remove(FOnDeleteAttribute, value) as TSBKMIPSimpleServerDeleteAttributeEvent; }
    }
    /// <summary>
    /// Any code that reads one of these fields to raise the event must treat null as having no
    /// subscribers, because the remove accessors can leave it null.
    /// </summary>
    public event TSBKMIPSimpleServerGetUsageAllocationEvent OnGetUsageAllocation
    {
        add { FOnGetUsageAllocation = Delegate.Combine(FOnGetUsageAllocation, value) as TSBKMIPSimpleServerGetUsageAllocationEvent; }
        remove { FOnGetUsageAllocation = Delegate.Remove(FOnGetUsageAllocation, value) as TSBKMIPSimpleServerGetUsageAllocationEvent; }
    }
    public event TSBKMIPSimpleServerActivateObjectEvent OnActivateObject
    {
        add { FOnActivateObject = Delegate.Combine(FOnActivateObject, value) as TSBKMIPSimpleServerActivateObjectEvent; }
        remove { FOnActivateObject = Delegate.Remove(FOnActivateObject, value) as TSBKMIPSimpleServerActivateObjectEvent; }
    }
    public event TSBKMIPSimpleServerRevokeObjectEvent OnRevokeObject
    {
        add { FOnRevokeObject = Delegate.Combine(FOnRevokeObject, value) as TSBKMIPSimpleServerRevokeObjectEvent; }
        remove { FOnRevokeObject = Delegate.Remove(FOnRevokeObject, value) as TSBKMIPSimpleServerRevokeObjectEvent; }
    }
    public event TSBKMIPSimpleServerArchiveObjectEvent OnArchiveObject
    {
        add { FOnArchiveObject = Delegate.Combine(FOnArchiveObject, value) as TSBKMIPSimpleServerArchiveObjectEvent; }
        remove { FOnArchiveObject = Delegate.Remove(FOnArchiveObject, value) as TSBKMIPSimpleServerArchiveObjectEvent; }
    }
    public event TSBKMIPSimpleServerRecoverObjectEvent OnRecoverObject
    {
        add { FOnRecoverObject = Delegate.Combine(FOnRecoverObject, value) as TSBKMIPSimpleServerRecoverObjectEvent; }
        remove { FOnRecoverObject = Delegate.Remove(FOnRecoverObject, value) as TSBKMIPSimpleServerRecoverObjectEvent; }
    }
    /// <summary>
    /// Adding the same method instance again does not replace it, it adds a second entry, so that
    /// method will be called twice per raise.
    /// </summary>
    public event TSBKMIPSimpleServerValidateEvent OnValidate
    {
        add { FOnValidate = Delegate.Combine(FOnValidate, value) as TSBKMIPSimpleServerValidateEvent; }
        remove { FOnValidate = Delegate.Remove(FOnValidate, value) as TSBKMIPSimpleServerValidateEvent; }
    }
    public event TSBKMIPSimpleServerCancelEvent OnCancel
    {
        add { FOnCancel = Delegate.Combine(FOnCancel, value) as TSBKMIPSimpleServerCancelEvent; }
        remove { FOnCancel = Delegate.Remove(FOnCancel, value) as TSBKMIPSimpleServerCancelEvent; }
    }
    public event TSBKMIPSimpleServerPollEvent OnPoll
    {
        add { FOnPoll = Delegate.Combine(FOnPoll, value) as TSBKMIPSimpleServerPollEvent; }
        remove { FOnPoll = Delegate.Remove(FOnPoll, value) as TSBKMIPSimpleServerPollEvent; }
    }
    /// <summary>
    /// Both random number events follow the same accessor pattern; only the delegate type and the
    /// backing field differ.
    /// </summary>
    public event TSBKMIPSimpleServerRNGRetrieveEvent OnRNGRetrieve
    {
        add { FOnRNGRetrieve = Delegate.Combine(FOnRNGRetrieve, value) as TSBKMIPSimpleServerRNGRetrieveEvent; }
        remove { FOnRNGRetrieve = Delegate.Remove(FOnRNGRetrieve, value) as TSBKMIPSimpleServerRNGRetrieveEvent; }
    }
    /// <summary>
    /// Removing a handler from one field never touches another. OnRNGSeed therefore keeps its own
    /// list even when the same method is subscribed to OnRNGRetrieve.
    /// </summary>
    public event TSBKMIPSimpleServerRNGSeedEvent OnRNGSeed
    {
        add { FOnRNGSeed = Delegate.Combine(FOnRNGSeed, value) as TSBKMIPSimpleServerRNGSeedEvent; }
        remove { FOnRNGSeed = Delegate.Remove(FOnRNGSeed, value) as TSBKMIPSimpleServerRNGSeedEvent; }
    }
  }
}

/*
 * Declares the identity provider's public events and a static helper that picks an endpoint from a
 * list. Each event uses explicit add and remove accessors that fold handlers into a private
 * delegate field of the same event type with Delegate.Combine and Delegate.Remove. The endpoint
 * helper makes two passes over the list: the first finds the highest Priority, and the second
 * prefers an endpoint at that priority whose Binding matches the requested one.
 */
using System;
using SBUtils;
using SBXMLSAMLMetadata;
using SBXMLSAMLCommon;
using SBXMLUtils;
using SBX509;
using SBConstants;
using SBTypes;
using System.Collections.Generic;

namespace SBSAMLIdentityProvider
{
  /// <summary>
  /// The SAML IdP class definition
  /// </summary>
  public partial class TElSAMLIdentityProvider : TElSAMLBaseProvider
  {
    /// <summary>
    /// Every event below follows the same pattern: each accessor reassigns its backing field.
    /// Adding to a null field yields the new handler alone, and removing the last handler sets the
    /// field back to null.
    /// </summary>
    public event TSBSAMLMessagePreparedEvent OnSAMLMessagePrepared
    {
      add
      {
        // Delegate.Combine returns a new multicast delegate, so the field is replaced rather than
        // changed in place; the as cast restores the event's type.
        FOnSAMLMessagePrepared = Delegate.Combine(FOnSAMLMessagePrepared, value) as TSBSAMLMessagePreparedEvent;
      }
      remove
      {
        // Removing a handler that was never added leaves the field as it was; removing the only
        // handler makes it null.
        FOnSAMLMessagePrepared = Delegate.Remove(FOnSAMLMessagePrepared, value) as TSBSAMLMessagePreparedEvent;
      }
    }

    public event TSBSAMLRetrieveSessionStateEvent OnRetrieveSessionState
    {
      add
      {
        FOnRetrieveSessionState = Delegate.Combine(FOnRetrieveSessionState, value) as TSBSAMLRetrieveSessionStateEvent;
      }
      remove
      {
        FOnRetrieveSessionState = Delegate.Remove(FOnRetrieveSessionState, value) as TSBSAMLRetrieveSessionStateEvent;
      }
    }

    public event TSBSAMLSaveSessionStateEvent OnSaveSessionState
    {
      add
      {
          FOnSaveSessionState = Delegate.Combine(FOnSaveSessionState, value) as TSBSAMLSaveSessionStateEvent;
        }
        remove
        {
          FOnSaveSessionState = Delegate.Remove(FOnSaveSessionState, value) as TSBSAMLSaveSessionStateEvent;
      }
    }

    public event TSBSAMLSessionInfoNeededEvent OnSessionInfoNeeded
    {
      add
      {
        FOnSessionInfoNeeded = Delegate.Combine(FOnSessionInfoNeeded, value) as TSBSAMLSessionInfoNeededEvent;
       }
      remove
      {
        FOnSessionInfoNeeded = Delegate.Remove(FOnSessionInfoNeeded, value) as TSBSAMLSessionInfoNeededEvent;
      }
    }

    public event TSBSAMLIdPLoginFormPreparedEvent OnLoginFormPrepared
    {
      add
      {
        FOnLoginFormPrepared = Delegate.Combine(FOnLoginFormPrepared, value) as TSBSAMLIdPLoginFormPreparedEvent;
      }
      remove
      {
        FOnLoginFormPrepared = Delegate.Remove(FOnLoginFormPrepared, value) as TSBSAMLIdPLoginFormPreparedEvent;
      }
    }

    public event TSBSAMLIdPAssertionPreparedEvent OnAssertionPrepared
    {
      add
      {
        FOnAssertionPrepared = Delegate.Combine(FOnAssertionPrepared, value) as TSBSAMLIdPAssertionPreparedEvent;
      }
      remove
      {
        FOnAssertionPrepared = Delegate.Remove(FOnAssertionPrepared, value) as TSBSAMLIdPAssertionPreparedEvent;
      }
    }

    public event TSBSAMLIdPAuthnRequestReceivedEvent OnAuthnRequestReceived
    {
      add
      {
        FOnAuthnRequestReceived = Delegate.Combine(FOnAuthnRequestReceived, value) as TSBSAMLIdPAuthnRequestReceivedEvent;
      }
      remove
      {
        FOnAuthnRequestReceived = Delegate.Remove(FOnAuthnRequestReceived, value) as TSBSAMLIdPAuthnRequestReceivedEvent;
      }
    }

    public event TSBSAMLIdPLoginFormReceivedEvent OnLoginFormReceived
    {
      add
      {
        FOnLoginFormReceived = Delegate.Combine(FOnLoginFormReceived, value) as TSBSAMLIdPLoginFormReceivedEvent;
      }
      remove
      {
        FOnLoginFormReceived = Delegate.Remove(FOnLoginFormReceived, value) as TSBSAMLIdPLoginFormReceivedEvent;
      }
    }

    public event TSBSAMLIdPServiceProviderInfoUpdateEvent OnServiceProviderInfoUpdate
    {
      add
      {
        FOnServiceProviderInfoUpdate = Delegate.Combine(FOnServiceProviderInfoUpdate, value) as TSBSAMLIdPServiceProviderInfoUpdateEvent;
      }
      remove
      {
        FOnServiceProviderInfoUpdate = Delegate.Remove(FOnServiceProviderInfoUpdate, value) as TSBSAMLIdPServiceProviderInfoUpdateEvent;
      }
    }

    public event TSBSAMLIdPLogoutRequestReceivedEvent OnLogoutRequestReceived
    {
      add
      {
        FOnLogoutRequestReceived = Delegate.Combine(FOnLogoutRequestReceived, value) as TSBSAMLIdPLogoutRequestReceivedEvent;
      }
      remove
      {
        FOnLogoutRequestReceived = Delegate.Remove(FOnLogoutRequestReceived, value) as TSBSAMLIdPLogoutRequestReceivedEvent;
      }
    }

    public event TSBSAMLIdPLogoutResponsePreparedEvent OnLogoutResponsePrepared
    {
      add
      {
        FOnLogoutResponsePrepared = Delegate.Combine(FOnLogoutResponsePrepared, value) as TSBSAMLIdPLogoutResponsePreparedEvent;
      }
      remove
      {
        FOnLogoutResponsePrepared = Delegate.Remove(FOnLogoutResponsePrepared, value) as TSBSAMLIdPLogoutResponsePreparedEvent;
      }
    }

    public event TSBSAMLIdPLogoutCompletedEvent OnLogoutCompleted
    {
      add
      {
        FOnLogoutCompleted = Delegate.Combine(FOnLogoutCompleted, value) as TSBSAMLIdPLogoutCompletedEvent;
      }
      remove
      {
        FOnLogoutCompleted = Delegate.Remove(FOnLogoutCompleted, value) as TSBSAMLIdPLogoutCompletedEvent;
      }
    }

    /// <summary>
    /// Returns the first endpoint at the highest priority whose Binding equals BindingType. If none
    /// matches, it returns the last endpoint at that priority instead, and null only when the list
    /// is empty.
    /// </summary>
    internal static TElSAMLEndpoint SelectEndpointByBinding(SBLists.ArrayList List, short BindingType)
    {
      // Find the highest priority value
      int HighestPriority = -1;

      // HighestPriority stays -1 when the list is empty or no Priority exceeds -1.
      for (int i = 0; i < List.Count; i++)
      {
        if ((List[i] as TElSAMLEndpoint).Priority > HighestPriority)
          HighestPriority = (List[i] as TElSAMLEndpoint).Priority;
      }

      TElSAMLEndpoint result = null;

      // Second pass: result is overwritten by each candidate, so after the loop it holds the last
      // one examined.
      for (int i = 0; i < List.Count; i++)
      {
        // With HighestPriority still -1, every endpoint counts as a candidate, whatever its own
        // Priority.
        if (((List[i] as TElSAMLEndpoint).Priority == HighestPriority) || (HighestPriority == -1))
        {
          // Storing the candidate before testing its binding is what lets a non-matching endpoint
          // become the fallback.
          result = List[i] as TElSAMLEndpoint;

          // Match the found endpoint's binding to that of the request
          if (result.Binding == BindingType)
            return result;
        }
      }

      // Reached when no candidate matched. For priorities [1, 3, 3] with bindings [A, B, C] and a
      // request for A, the highest priority is 3, index 0 is skipped, and indexes 1 and 2 do not
      // match, so the endpoint at index 2 is returned.
      return result;
    }
  }
}

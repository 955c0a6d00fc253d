/*
 * Declares the callback signatures and enums a WebDAV server component uses to hand each kind of
 * request to application code: copy, rename, remove, collection and calendar creation, locking,
 * property access, upload and download, ACLs, free-busy and calendar expansion, and address-book
 * and calendar checks. Most callbacks take the sender plus a path or URL. They return their
 * outcome through ref parameters such as ErrorCode, Success, LockFound, Token or Privileges, so
 * the caller sees whatever the handler stored there. Transfers are split into a start callback
 * carrying a restart position, a buffer callback and a completed callback.
 */
using System;
using SBWebDAVCommon;
namespace SBWebDAVServer
{
    public delegate SBVCard.TElVCalendar TSBWebDAVCalculateFreeBusyEvent(object Sender, String URL, DateTime StartRange, DateTime EndRange);
    public delegate void TSBWebDAVCheckIfAddressBookEvent(object Sender, String URL, ref bool Success);
    public delegate void TSBWebDAVCheckIfCalendarEvent(object Sender, String URL, ref bool Success);
    public delegate void TSBWebDAVCopyResourceEvent(object Sender, String OldName, String NewName, bool Overwrite, TSBWebDAVDepth Depth, ref int ErrorCode);
    public delegate void TSBWebDAVCreateCalendarEvent(object Sender, String Path, ref int ErrorCode);
    public delegate void TSBWebDAVCreateCollectionEvent(object Sender, String Path, ref int ErrorCode);
    public delegate void TSBWebDAVCustomRequestEvent(object Sender, String RequestMethod, String Path, ref int ErrorCode);
    public delegate void TSBWebDAVDownloadResourceCompletedEvent(object Sender, String Path, ref int ErrorCode);
    /// <summary>
    /// The read-resource callback that follows a download start has no path parameter. A handler
    /// must therefore keep the resource chosen here in its own state to serve the later buffer
    /// reads.
    /// </summary>
    public delegate void TSBWebDAVDownloadResourceEvent(object Sender, String Path, long RestartAt, ref int ErrorCode);
    public delegate SBVCard.TElVCalendar TSBWebDAVExpandCalendarEvent(object Sender, String URL, SBVCard.TElVCalendar Calendar, TElWebDAVExpand ExpandPeriod, int Index, int MaxRecurrenceInstances);
    /// <summary>
    /// The upload callback receives OpenMode as a UInt32 rather than this enum, so handlers compare
    /// against these explicit numbers, 0 and 1.
    /// </summary>
    public enum TSBWebDAVFileOpenMode
    {
        wdfmOpenRead = 0,
        wdfmOpenWrite = 1,
    }
    public delegate void TSBWebDAVGetACLEvent(object Sender, String URL, TElWebDAVPrincipal Principal, SBLists.ArrayList List, ref bool OwnList);
    public delegate void TSBWebDAVGetACLRestrictionsEvent(object Sender, String URL, TElWebDAVPrincipal Principal, SBWebDAVCommon.TElWebDAVACLRestrictions Restrictions);
    /// <summary>
    /// Privilege arrives as an Int16 code, and the handler supplies both the description text and
    /// its language through the two ref strings.
    /// </summary>
    public delegate void TSBWebDAVGetPrivilegeDescriptionEvent(object Sender, Int16 Privilege, ref String Description, ref String Language);
    public delegate void TSBWebDAVGetURLSetEvent(object Sender, String URL, TElWebDAVPrincipal Principal, SBStringList.TElStringList List);
    public enum TSBWebDAVIfListType
    {
        ltNoTagged = 0,
        ltTagged = 1,
        ltUnknown = 2,
    }
    public enum TSBWebDAVIfStateType
    {
        stLockToken = 0,
        stEtag = 1,
    }
    public delegate void TSBWebDAVListPropertiesEvent(object Sender, String Path, SBStringList.TElStringList Properties);
    public delegate void TSBWebDAVListSubresourcesEvent(object Sender, String Path, bool Recursive, SBStringList.TElStringList Entries, ref int ErrorCode);
    /// <summary>
    /// The new lock token reaches the caller only through ref Token. Timeout is a 64-bit value, and
    /// Scope comes from the common WebDAV unit.
    /// </summary>
    public delegate void TSBWebDAVLockResourceEvent(object Sender, String Path, String Owner, SBWebDAVCommon.TSBWebDAVLockScope Scope, TSBWebDAVDepth Depth, long Timeout, ref String Token);
    public delegate void TSBWebDAVPropertyAfterReadValueEvent(object Sender, String URL, String NS, String Name, ref String Value, SBXMLCore.TElXMLDOMElement Element);
    public delegate void TSBWebDAVPropertyBeforeWriteValueEvent(object Sender, String URL, String NS, String Name, ref String Value, ref bool Success);
    public enum TSBWebDAVPropfindMode
    {
        pfmProp = 0,
        pfmPropname = 1,
        pfmAllprop = 2,
    }
    /// <summary>
    /// The callback carries no path or URL argument, so the handler returns the same Available and
    /// Used figures whatever resource the request named.
    /// </summary>
    public delegate void TSBWebDAVQueryQuotaEvent(object Sender, ref long Available, ref long Used);
    public delegate void TSBWebDAVReadOwnerEvent(object Sender, String URL, ref TElWebDAVPrincipal Principal);
    public delegate void TSBWebDAVReadPrivilegesEvent(object Sender, String URL, TElWebDAVPrincipal Principal, ref int Privileges);
    public delegate void TSBWebDAVReadPropertyEvent(object Sender, String Path, String NS, String Name, ref String Value, ref int ErrorCode);
    /// <summary>
    /// Because Written is an out parameter, C# forces every handler to assign it before returning,
    /// error paths included. Buffer is ref, so a handler may hand back a different array than it
    /// received.
    /// </summary>
    public delegate void TSBWebDAVReadResourceEvent(object Sender, ref byte[] Buffer, int MaxSize, out int Written, ref int ErrorCode);
    public delegate void TSBWebDAVReadSupportedPrivilegesEvent(object Sender, String URL, TElWebDAVPrincipal Principal, ref int Privileges);
    /// <summary>
    /// Refresh and unlock both match on Path plus Token and report through ref LockFound whether
    /// the handler had such a lock.
    /// </summary>
    public delegate void TSBWebDAVRefreshLockEvent(object Sender, String Path, String Token, long Timeout, ref bool LockFound);
    public delegate void TSBWebDAVRemovePropertyEvent(object Sender, String Path, String NS, String Name, ref int ErrorCode);
    public delegate void TSBWebDAVRemoveResourceEvent(object Sender, String Path, ref int ErrorCode);
    public delegate void TSBWebDAVRenameResourceEvent(object Sender, String OldName, String NewName, bool Overwrite, ref int ErrorCode);
    /// <summary>
    /// The request and response hooks receive the raw HTTP parameter objects together with the body
    /// as a MemoryStream.
    /// </summary>
    public delegate void TSBWebDAVRequestEvent(object Sender, SBHTTPSServer.TElHTTPServerRequestParams Params, System.IO.MemoryStream Data);
    public delegate void TSBWebDAVResponseEvent(object Sender, SBHTTPSServer.TElHTTPServerResponseParams Params, System.IO.MemoryStream Data);
    public delegate void TSBWebDAVSetACLEvent(object Sender, String URL, TElWebDAVPrincipal Principal, SBLists.ArrayList List, ref TSBWebDAVACLError Error, ref int StatusCode);
    public delegate void TSBWebDAVSetAsAddressBookEvent(object Sender, String URL, TElWebDAVPrincipal Principal, ref bool Success);
    public delegate void TSBWebDAVSetAsCalendarEvent(object Sender, String URL, TElWebDAVPrincipal Principal, ref bool Success);
    /// <summary>
    /// ref StatusCode lets the handler replace the status with both the request and response
    /// parameters in view.
    /// </summary>
    public delegate void TSBWebDAVStatusCodeEvent(object Sender, ref int StatusCode, SBHTTPSServer.TElHTTPServerRequestParams ReqParams, SBHTTPSServer.TElHTTPServerResponseParams RespParams);
    public delegate void TSBWebDAVUnlockResourceEvent(object Sender, String Path, String Token, ref bool LockFound);
    public delegate void TSBWebDAVUploadResourceCompletedEvent(object Sender, String Path, ref int ErrorCode);
    public delegate void TSBWebDAVUploadResourceEvent(object Sender, String Path, long RestartAt, UInt32 OpenMode, ref int ErrorCode);
    public delegate void TSBWebDAVWritePropertyEvent(object Sender, String Path, String NS, String Name, String Value, ref int ErrorCode);
    /// <summary>
    /// Unlike the read callback, Buffer is passed by value here, so the handler consumes it and
    /// answers only through ErrorCode.
    /// </summary>
    public delegate void TSBWebDAVWriteResourceEvent(object Sender, byte[] Buffer, ref int ErrorCode);
}

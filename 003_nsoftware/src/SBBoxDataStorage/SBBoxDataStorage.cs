/*
 * Converts fixed text tokens to and from enum values for user status, user and group roles, sync
 * state, shared-link access, object status, and collaboration role and status, and parses ISO 8601
 * timestamps into DateTime. Each string-to-enum parser takes a fallback from the caller and
 * returns it for any input it does not match. Each enum-to-string formatter returns null for a
 * value it has no case for, so callers must handle both outcomes. The two date parsers share one
 * pattern: empty input short-circuits, and a parse failure goes to DefaultExceptionHandler, which
 * decides whether to rethrow or fall back. All members are static helpers on __Global, also
 * reachable through the empty Unit subclass.
 */
using System;

namespace SBBoxDataStorage
{
  public class __Global
  {
    /// <summary>
    /// Empty input returns EmptyDateTime without attempting a parse, so blank fields never reach
    /// the ISO 8601 converter.
    /// </summary>
    internal static DateTime BoxParseDate(string a)
    {
      if (SBStrUtils.__Global.StringIsEmpty(a)) return SBDateUtils.__Global.EmptyDateTime();
      try 
      {
        return SBDateUtils.__Global.ISO8601TimeToDateTime(a);
      }
      catch (Exception __exception__)
      {
        // When DefaultExceptionHandler returns true, the original exception propagates unchanged.
        // Otherwise a malformed timestamp becomes EmptyDateTime instead of an error.
        if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception__, "")) throw;
        return SBDateUtils.__Global.EmptyDateTime();
      }
    }

    /// <summary>
    /// Follows the same flow as BoxParseDate, but both the empty case and the failed-parse case
    /// return the caller's fallback b. For example, BoxParseDateDef("", d) returns d untouched.
    /// </summary>
    internal static DateTime BoxParseDateDef(string a, DateTime b)
    {
      if (SBStrUtils.__Global.StringIsEmpty(a)) return b;
      try 
      {
        return SBDateUtils.__Global.ISO8601TimeToDateTime(a);
      }
      catch (Exception __exception__)
      {
        if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception__, "")) throw;
        return b;
      }
    }

    /// <summary>
    /// Only the two exact tokens are matched through StringEquals. Any other text, including an
    /// empty string, returns fallback b, so the caller decides what an unknown status means.
    /// </summary>
    internal static TSBBoxUserStatus BoxStrToUserStatus(string a, TSBBoxUserStatus b)
    {
      if (SBStrUtils.__Global.StringEquals(a, "active")) return TSBBoxUserStatus.busActive;
      else if (SBStrUtils.__Global.StringEquals(a, "inactive")) return TSBBoxUserStatus.busInactive;
      else return b;
    }

    internal static String BoxUserStatusToStr(TSBBoxUserStatus a)
    {
      // The result starts as null, and an enum value with no case below leaves it null, which is
      // what the caller receives.
      string b = default(string);
      switch (a)
      {
        case TSBBoxUserStatus.busActive: b = "active"; break;
        case TSBBoxUserStatus.busInactive: b = "inactive"; break;
      }
      return b;
    }

    /// <summary>
    /// Three tokens map to user roles and anything else returns b. The token "admin" maps here to a
    /// user role, while BoxStrToGroupRole maps the same token to a group role.
    /// </summary>
    internal static TSBBoxUserRole BoxStrToUserRole(string a, TSBBoxUserRole b)
    {
      if (SBStrUtils.__Global.StringEquals(a, "admin")) return TSBBoxUserRole.burAdmin;
      else if (SBStrUtils.__Global.StringEquals(a, "coadmin")) return TSBBoxUserRole.burCoadmin;
      else if (SBStrUtils.__Global.StringEquals(a, "user")) return TSBBoxUserRole.burUser;
      else return b;
    }

    internal static String BoxUserRoleToStr(TSBBoxUserRole a)
    {
      string b = default(string);
      switch (a)
      {
        case TSBBoxUserRole.burAdmin: b = "admin"; break;
        case TSBBoxUserRole.burCoadmin: b = "coadmin"; break;
        case TSBBoxUserRole.burUser: b = "user"; break;
      }
      return b;
    }

    /// <summary>
    /// Only "admin" and "member" are recognised; every other input, empty included, returns b.
    /// </summary>
    internal static TSBBoxGroupRole BoxStrToGroupRole(string a, TSBBoxGroupRole b)
    {
      if (SBStrUtils.__Global.StringEquals(a, "admin")) return TSBBoxGroupRole.bgrAdmin;
      else if (SBStrUtils.__Global.StringEquals(a, "member")) return TSBBoxGroupRole.bgrMember;
      else return b;
    }

    internal static String BoxGroupRoleToStr(TSBBoxGroupRole a)
    {
      string b = default(string);
      switch (a)
      {
        case TSBBoxGroupRole.bgrMember: b = "member"; break;
        case TSBBoxGroupRole.bgrAdmin: b = "admin"; break;
      }
      return b;
    }

    /// <summary>
    /// This is the inverse of BoxStrToSyncState, so each output parses back to its original state.
    /// For example, bssPartiallySynced becomes "partially_synced", which parses back to
    /// bssPartiallySynced.
    /// </summary>
    internal static String BoxSyncStateToStr(TSBBoxSyncState a)
    {
      string b = default(string);
      switch (a)
      {
        case TSBBoxSyncState.bssNotSynced: b = "not_synced"; break;
        case TSBBoxSyncState.bssPartiallySynced: b = "partially_synced"; break;
        case TSBBoxSyncState.bssSynced: b = "synced"; break;
      }
      return b;
    }

    internal static TSBBoxSyncState BoxStrToSyncState(string a, TSBBoxSyncState b)
    {
      if (SBStrUtils.__Global.StringEquals(a, "not_synced")) return TSBBoxSyncState.bssNotSynced;
      else if (SBStrUtils.__Global.StringEquals(a, "partially_synced")) return TSBBoxSyncState.bssPartiallySynced;
      else if (SBStrUtils.__Global.StringEquals(a, "synced")) return TSBBoxSyncState.bssSynced;
      else return b;
    }

    /// <summary>
    /// Text outside the three access tokens, including an empty string, returns the fallback b.
    /// </summary>
    internal static TSBBoxSharedLinkAccess BoxStrToSharedLinkAccess(string a, TSBBoxSharedLinkAccess b)
    {
      if (SBStrUtils.__Global.StringEquals(a, "open")) return TSBBoxSharedLinkAccess.bslOpen;
      else if (SBStrUtils.__Global.StringEquals(a, "collaborators")) return TSBBoxSharedLinkAccess.bslCollaborators;
      else if (SBStrUtils.__Global.StringEquals(a, "company")) return TSBBoxSharedLinkAccess.bslCompany;
      else return b;
    }

    internal static TSBBoxObjectStatus BoxStrToObjectStatus(string a, TSBBoxObjectStatus b)
    {
      if (SBStrUtils.__Global.StringEquals(a, "active")) return TSBBoxObjectStatus.bosActive;
      else if (SBStrUtils.__Global.StringEquals(a, "trashed")) return TSBBoxObjectStatus.bosTrashed;
      else return b;
    }

    internal static String BoxCollaborationRoleToStr(TSBBoxCollaborationRole a)
    {
      string b = default(string);
      switch (a)
      {
        case TSBBoxCollaborationRole.bcrEditor: b = "editor"; break;
        case TSBBoxCollaborationRole.bcrViewer: b = "viewer"; break;
        case TSBBoxCollaborationRole.bcrPreviewer: b = "previewer"; break;
        case TSBBoxCollaborationRole.bcrUploader: b = "uploader"; break;
        // Multi-word roles use a single space as separator, so parsing must receive exactly
        // "previewer uploader" to map back.
        case TSBBoxCollaborationRole.bcrPreviewerUploader: b = "previewer uploader"; break;
        case TSBBoxCollaborationRole.bcrViewerUploader: b = "viewer uploader"; break;
        case TSBBoxCollaborationRole.bcrCoOwner: b = "co-owner"; break;
      }
      return b;
    }

    /// <summary>
    /// Each check is an independent exact match, so their order does not matter. Every token
    /// produced by BoxCollaborationRoleToStr parses back to the same role.
    /// </summary>
    internal static TSBBoxCollaborationRole BoxStrToCollaborationRole(string a, TSBBoxCollaborationRole b)
    {
      if (SBStrUtils.__Global.StringEquals(a, "editor")) return TSBBoxCollaborationRole.bcrEditor;
      else if (SBStrUtils.__Global.StringEquals(a, "viewer")) return TSBBoxCollaborationRole.bcrViewer;
      else if (SBStrUtils.__Global.StringEquals(a, "previewer")) return TSBBoxCollaborationRole.bcrPreviewer;
      else if (SBStrUtils.__Global.StringEquals(a, "uploader")) return TSBBoxCollaborationRole.bcrUploader;
      else if (SBStrUtils.__Global.StringEquals(a, "previewer uploader")) return TSBBoxCollaborationRole.bcrPreviewerUploader;
      else if (SBStrUtils.__Global.StringEquals(a, "viewer uploader")) return TSBBoxCollaborationRole.bcrViewerUploader;
      else if (SBStrUtils.__Global.StringEquals(a, "co-owner")) return TSBBoxCollaborationRole.bcrCoOwner;
      else return b;
    }

    internal static String BoxCollaborationStatusToStr(TSBBoxCollaborationStatus a)
    {
      string b = default(string);
      switch (a)
      {
        case TSBBoxCollaborationStatus.bcsPending: b = "pending"; break;
        case TSBBoxCollaborationStatus.bcsRejected: b = "rejected"; break;
        case TSBBoxCollaborationStatus.bcsAccepted: b = "accepted"; break;
      }
      return b;
    }

    internal static TSBBoxCollaborationStatus BoxStrToCollaborationStatus(string a, TSBBoxCollaborationStatus b)
    {
      // These checks run in a different order from BoxCollaborationStatusToStr's cases. This has
      // no effect because the three tokens are distinct.
      if (SBStrUtils.__Global.StringEquals(a, "accepted")) return TSBBoxCollaborationStatus.bcsAccepted;
      else if (SBStrUtils.__Global.StringEquals(a, "pending")) return TSBBoxCollaborationStatus.bcsPending;
      else if (SBStrUtils.__Global.StringEquals(a, "rejected")) return TSBBoxCollaborationStatus.bcsRejected;
      else return b;
    }
  }

  /// <summary>
  /// An empty subclass that exposes the inherited static helpers under the name Unit as well as
  /// __Global.
  /// </summary>
  public class Unit : __Global 
  {
  }
}

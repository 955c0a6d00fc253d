/*
 * Converts Google Drive text values into typed values and back. ISO 8601 timestamps become
 * DateTime values, and user-role and permission-scope names map to and from their enum members.
 * The role and scope lookups use a caller-supplied fallback for unknown text, while the reverse
 * direction has no fallback. Unit only inherits these static helpers.
 */
using System;
using System.Security;

namespace SBGoogleDriveDataStorage {

public class __Global {
	/// <summary>
	/// Empty input returns EmptyDateTime without parsing. A parse exception goes to
	/// DefaultExceptionHandler: if it returns true the exception is rethrown, otherwise the empty
	/// date is returned, so callers must accept either outcome for malformed text.
	/// </summary>
	static internal System.DateTime ParseDateTime(string value) { if (SBStrUtils.__Global.StringIsEmpty(value)) return SBDateUtils.__Global.EmptyDateTime(); else { try { return SBDateUtils.__Global.ISO8601TimeToDateTime(value); } catch (Exception _ex) { if (SBBaseClasses.__Global.DefaultExceptionHandler(_ex, "")) throw; return SBDateUtils.__Global.EmptyDateTime(); } }  }
	/// <summary>
	/// Reader, writer, owner, organizer and commenter are recognised, ignoring case; any other
	/// text yields defaultRole.
	/// </summary>
	static internal TSBGoogleDriveUserRole StrToUserRole(string value, TSBGoogleDriveUserRole defaultRole) { if (SBStrUtils.__Global.StringEquals(value, "reader", true)) return TSBGoogleDriveUserRole.gdurReader; else if (SBStrUtils.__Global.StringEquals(value, "writer", true)) return TSBGoogleDriveUserRole.gdurWriter; else if (SBStrUtils.__Global.StringEquals(value, "owner", true)) return TSBGoogleDriveUserRole.gdurOwner; else if (SBStrUtils.__Global.StringEquals(value, "organizer", true)) return TSBGoogleDriveUserRole.gdurOrganizer; else if (SBStrUtils.__Global.StringEquals(value, "commenter", true)) return TSBGoogleDriveUserRole.gdurCommenter; else return defaultRole; }
	/// <summary>
	/// A role that is not one of the five listed cases leaves result at default(string), which is
	/// null, so callers writing the value out must handle a null name.
	/// </summary>
	static internal string UserRoleToStr(TSBGoogleDriveUserRole role) { string result = default(string); switch (role) { case TSBGoogleDriveUserRole.gdurReader: result = "reader"; break; case TSBGoogleDriveUserRole.gdurWriter: result = "writer"; break; case TSBGoogleDriveUserRole.gdurOwner: result = "owner"; break; case TSBGoogleDriveUserRole.gdurOrganizer: result = "organizer"; break; case TSBGoogleDriveUserRole.gdurCommenter: result = "commenter"; break; } return result; }
	/// <summary>
	/// Matching ignores case, as for roles, so "Anyone" gives gdpsAnyone, while text such as
	/// "public" falls through to defaultScope.
	/// </summary>
	static internal TSBGoogleDrivePermissionScope StrToPermissionScope(string value, TSBGoogleDrivePermissionScope defaultScope) { if (SBStrUtils.__Global.StringEquals(value, "user", true)) return TSBGoogleDrivePermissionScope.gdpsUser; else if (SBStrUtils.__Global.StringEquals(value, "group", true)) return TSBGoogleDrivePermissionScope.gdpsGroup; else if (SBStrUtils.__Global.StringEquals(value, "domain", true)) return TSBGoogleDrivePermissionScope.gdpsDomain; else if (SBStrUtils.__Global.StringEquals(value, "anyone", true)) return TSBGoogleDrivePermissionScope.gdpsAnyone; else return defaultScope; }
	/// <summary>
	/// A scope outside the four listed cases returns null from default(string), not defaultScope,
	/// so this is not an exact inverse of StrToPermissionScope.
	/// </summary>
	static internal string PermissionScopeToStr(TSBGoogleDrivePermissionScope scope) { string result = default(string); switch (scope) { case TSBGoogleDrivePermissionScope.gdpsUser: result = "user"; break; case TSBGoogleDrivePermissionScope.gdpsGroup: result = "group"; break; case TSBGoogleDrivePermissionScope.gdpsDomain: result = "domain"; break; case TSBGoogleDrivePermissionScope.gdpsAnyone: result = "anyone"; break; } return result; }
}

/// <summary>
/// Declares no members of its own, so these internal helpers are reached through it only by
/// inheritance from __Global.
/// </summary>
public class Unit : __Global {
}

} // namespace SBGoogleDriveDataStorage

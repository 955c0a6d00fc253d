/*
 * Declares the same four text-type enums in the async namespace with equal values, so an int cast
 * maps each member to its same-named counterpart.
 */
using nsoftware.IPWorks;
using KerberosClient;

namespace nsoftware.async.IPWorks {
public enum EntryContentTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
public enum EntryRightsTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
public enum EntrySummaryTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
public enum EntryTitleTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
}

/*
 * Defines four enums with identical members, mapping plain text, HTML and XHTML to 0, 1 and 2.
 */
using nsoftware.IPWorks;
using KerberosClient;

namespace nsoftware.IPWorks {
public enum EntryContentTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
public enum EntryRightsTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
public enum EntrySummaryTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
public enum EntryTitleTextTypes { ttText = 0, ttHTML = 1, ttXHTML = 2 } 
}

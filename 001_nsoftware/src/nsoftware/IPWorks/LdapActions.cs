/*
 * Lists the LDAP actions as members numbered 0 to 9, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum LdapActions {
		ldapIdle = 0,
		ldapBind = 1,
		ldapUnbind = 2,
		ldapSearch = 3,
		ldapModify = 4,
		ldapModifyRDN = 5,
		ldapAdd = 6,
		ldapDelete = 7,
		ldapCompare = 8,
		ldapAbandon = 9
	}

}

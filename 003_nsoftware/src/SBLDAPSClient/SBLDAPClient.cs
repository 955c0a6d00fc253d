/*
 * Provides two LDAP client helpers: a container that owns a list of LDAP messages, and a parser
 * that splits an LDAP URL into host, port, base DN, attributes, scope, filter and extensions.
 * TElLDAPURL does all of its parsing in the constructor, so its read-only properties are fixed
 * once the object exists, and an invalid URL makes the constructor throw EElLDAPSClientError with
 * code 84. TElLDAPResponse frees every message still in its list when it is destroyed.
 */
using System;

using System.IO;




using SBBaseClasses;

using SBConstants;

using SBDumper;

using SBEncoding;





using SBLDAPSCore;



using SBLists;

using SBPEM;

using SBSharedResource;

using SBStrUtils;

using SBStringList;

using SBUtils;

namespace SBLDAPSClient
{
	/// <summary>
	/// Ordered collection of LDAP messages that owns the messages it holds.
	/// </summary>
	public class TElLDAPResponse : TSBDisposableBase
	{
		internal SBLists.ArrayList FMessages;
		
		#region Property implementations
		
		internal SBLDAPSCore.TElLDAPMessage GetMessage(int Index)
		{
			// The "as" cast yields null for a stored item that is not a TElLDAPMessage.
			SBLDAPSCore.TElLDAPMessage Result = FMessages[Index] as SBLDAPSCore.TElLDAPMessage;
			return Result;
		}
		
		internal int GetMessagesCount()
		{
			int Result = FMessages.Count;
			return Result;
		}
		#endregion
		
		public TElLDAPResponse() : base()
		{
            FMessages = new SBLists.ArrayList();
		}
		
		/// <summary>
		/// Frees each message still in the list, then the list itself; a message added with Add
		/// therefore belongs to the response.
		/// </summary>
		public override void Destroy()
		{
			SBLDAPSCore.TElLDAPMessage Msg;

            int Last = FMessages.Count - 1;
            for (int i = 0; i <= Last; i++)
            {
                Msg = FMessages[i] as SBLDAPSCore.TElLDAPMessage;
                object TempObj = Msg;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Msg = (SBLDAPSCore.TElLDAPMessage)TempObj;
            }

			object TempObj2 = FMessages;
			SBUtils.__Global.FreeAndNil(ref  TempObj2);
			FMessages = (SBLists.ArrayList) TempObj2;
			base.Destroy();
		}
		
		public void Add(ref SBLDAPSCore.TElLDAPMessage Msg)
		{
			FMessages.Add(Msg);
		}
		
		/// <summary>
		/// Takes the message out of the list without freeing it, so afterwards the caller is
		/// responsible for it.
		/// </summary>
		public void Remove(ref SBLDAPSCore.TElLDAPMessage Msg)
		{
			FMessages.Remove(Msg);
		}
		
		[System.Runtime.CompilerServices.IndexerName("Messages")]
		public SBLDAPSCore.TElLDAPMessage this[int Index]
		{
			get
			 {
				return GetMessage(Index);
			}
		}
		
		public int Count
		{
			get
			 {
				return GetMessagesCount();
			}
		}
	}
	
	public class TElLDAPURL : TSBDisposableBase
	{
		internal string FURL;
		
		internal string FHost;

        internal ushort FPort;

        internal string FDN;

        internal SBStringList.TElStringList FAttributes;

        internal SBLDAPSCore.TSBLDAPScope FScope;

        internal string FFilter;

        internal string FExtensions;
		
		/// <summary>
		/// Parses an already decoded LDAP URL into the ref outputs and throws error 84 when the
		/// scheme, part count or scope is not accepted.
		/// </summary>
		internal void ParseLdapUrl(string URL, ref string vHost, ref ushort vPort, ref string vDN, ref SBStringList.TElStringList vAttributes, ref SBLDAPSCore.TSBLDAPScope vScope, ref string vFilter, ref string vExtensions)
		{
			string Proto = null;
			string U = null;
			string P = null;

			string Path = null;
			string Query = null;
			string Anchor = null;

			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "URL: " + URL);
			SBStringList.TElStringList Components = new SBStringList.TElStringList();
            int i, Len;
            int n;

			try
			{
				SBStrUtils.__Global.ParseURL(URL, true, ref Proto, ref U, ref P, ref vHost, ref vPort, ref Path, ref Query, ref Anchor, "");
				// A URL without an explicit port gets 389, the standard LDAP port.
				if (vPort == 0)
					vPort = 389;
				// Only the scheme "ldap" in any case is accepted, so "ldaps" URLs throw here.
				if (Proto.ToUpper(System.Globalization.CultureInfo.InvariantCulture) != "LDAP")
					throw new SBLDAPSCore.EElLDAPSClientError(84, "Invalid LDAP URL %s", URL);
				
				// The leading slash is removed so the first '?'-separated part is the bare DN.
				if ((Path != null) && Path.Length > 0 && (Path[0] == '/'))
					Path = SBStrUtils.__Global.StringRemove(Path, 0, 1);
				
				// Splits on '?' into the positional parts DN, attributes, scope, filter and
				// extensions. For example "cn=CA?cACertificate?sub" gives three parts: DN "cn=CA",
				// attributes ["cACertificate"] and scope sub.
				__Global.Split(Path + Anchor, '?', new char[0], ref Components);
				n = Components.Count;
				if (!((n >= 1) & (n <= 5)))
					throw new SBLDAPSCore.EElLDAPSClientError(84, "Invalid LDAP URL %s", URL);
				
				vDN = Components[0];
				if (Components.Count >= 2)
					__Global.Split(Components[1], ',', new char[] {' '}, ref vAttributes);
				else
					this.Attributes.Add("certificateRevocationList");
				
				if (Components.Count >= 3)
				{
					// Scope names match exactly and in lower case only; any other value throws,
					// and a missing scope part means base.
					if (Components[2] == "base")
						vScope = SBLDAPSCore.TSBLDAPScope.scBase;
					else if (Components[2] == "one")
						vScope = SBLDAPSCore.TSBLDAPScope.scOneLevel;
					else if (Components[2] == "sub")
						vScope = SBLDAPSCore.TSBLDAPScope.scSubTree;
					else
						throw new SBLDAPSCore.EElLDAPSClientError(84, "Invalid LDAP URL %s", URL);
				}
				else
					vScope = SBLDAPSCore.TSBLDAPScope.scBase;
				
				if (Components.Count >= 4)
				{
					vFilter = Components[3];
					Len = (vFilter != null) ? vFilter.Length : 0;
					// A bare filter is wrapped in parentheses, so "objectClass=*" becomes
					// "(objectClass=*)".
					if ((Len > 0) && (vFilter[0] != '(') && (vFilter[Len - 1] != ')'))
						vFilter = '(' + vFilter + ')';
				}
				
				if (Components.Count == 5)
					vExtensions = Components[4];
			}
			finally
			{
				// Runs whether parsing succeeds or throws: frees the temporary part list and
				// blanks the local strings.
				object TempObj = Components;
				SBUtils.__Global.FreeAndNil(ref  TempObj);
				Components = (SBStringList.TElStringList) TempObj;
				Proto = "";
				U = "";
				P = "";
				Path = "";
				Query = "";
				Anchor = "";
			}
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vHost: " + vHost);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vPort: " + SBStrUtils.__Global.IntToStr(vPort));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vDN: " + vDN);
				if (vAttributes != null)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vAttributes: " + SBStrUtils.__Global.IntToStr(vAttributes.Count));
					for (i = 0; i <= vAttributes.Count - 1; i++)
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", vAttributes[i]);
				}
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vScope: " + SBStrUtils.__Global.IntToStr((int) vScope));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vFilter: " + vFilter);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vExtensions: " + vExtensions);
			}
		}
		
		/// <summary>
		/// Every field gets a default before parsing so that parts the URL leaves out still have
		/// values; URL keeps the undecoded input, and only the decoded copy is parsed.
		/// </summary>
		public TElLDAPURL(string URL) : base()
		{
			FURL = URL;
			FAttributes = new SBStringList.TElStringList();
			FHost = "";
			FDN = "";
			FFilter = "";
			FExtensions = "";
			FScope = SBLDAPSCore.TSBLDAPScope.scBase;
			ParseLdapUrl(SBEncoding.__Global.URLDecode(URL, false), ref FHost, ref FPort, ref FDN, ref FAttributes, ref FScope, ref FFilter, ref FExtensions);
		}
		
		/// <summary>
		/// Frees the attribute list and resets the string fields before the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FAttributes;
			SBUtils.__Global.FreeAndNil(ref  TempObj);
			FAttributes = (SBStringList.TElStringList) TempObj;
			FHost = "";
			FDN = "";
			FFilter = "";
			FExtensions = "";
			base.Destroy();
		}
		
		public string URL
		{
			get
			 {
				return FURL;
			}
		}
		
		public string Host
		{
			get
			 {
				return FHost;
			}
		}
		
		public ushort Port
		{
			get
			 {
				return FPort;
			}
		}
		
		public string DN
		{
			get
			 {
				return FDN;
			}
		}
		
		public SBStringList.TElStringList Attributes
		{
			get
			 {
				return FAttributes;
			}
		}
		
		public SBLDAPSCore.TSBLDAPScope Scope
		{
			get
			 {
				return FScope;
			}
		}
		
		public string Filter
		{
			get
			 {
				return FFilter;
			}
		}
		
		public string Extensions
		{
			get
			 {
				return FExtensions;
			}
		}
	}
}

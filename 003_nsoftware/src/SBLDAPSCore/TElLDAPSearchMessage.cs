/*
 * Builds the ASN.1 tree of an LDAP search request in its constructor. The operation tag receives,
 * in order: base DN, scope, alias dereferencing, size limit, time limit, attributes-only flag,
 * filter and the list of requested attributes, as the LDAP SearchRequest defines them. Filter
 * errors are rethrown unchanged. Other failures go through DefaultExceptionHandler and are
 * otherwise wrapped as client error 81.
 */
using System;
using SBConstants;
using SBBaseClasses;
using SBHTTPSClient;
using SBMessages;
using SBTypes;
using SBLDAPSClient;
using SBX509;
using SBASN1Tree;
using SBUtils;
using SBLists;
using SBStrUtils;
using SBMIME;
using SBLDAPSCore;

namespace SBLDAPSCore
{
	public class TElLDAPSearchMessage : TElLDAPMessage
	{
		/// <summary>
		/// The constrained tag that holds the filter, exposed through FilterTag so callers can fill
		/// or inspect it after construction.
		/// </summary>
		internal SBASN1Tree.TElASN1ConstrainedTag FFilterTag;
		
		public TElLDAPSearchMessage(int MessageID, string BaseDN, TSBLDAPScope Scope, string Filter, string[] Attrs, bool AttrsOnly)
			: base(MessageID, 99)
		{
			
			
			try
			{
				FOpTag = FRootTag.GetField(FRootTag.AddField(true));
				SBASN1Tree.TElASN1ConstrainedTag ConstrainedTag = (FOpTag as SBASN1Tree.TElASN1ConstrainedTag);
				ConstrainedTag.TagId = 99;
				SBASN1Tree.TElASN1SimpleTag SimpleTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				SimpleTag.TagId = 4;
				SimpleTag.Content = SBStrUtils.__Global.StrToUTF8(BaseDN);
				SimpleTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				// Scope is written as 0, 1 or 2 for base, one level and subtree. The tag is set to
				// 10, enumerated, after writing, which overrides whatever tag the integer writer
				// used.
				switch (Scope)
				{
					case TSBLDAPScope.scBase:
					{
						SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, 0);
						break;
					}
					
					case TSBLDAPScope.scOneLevel:
					{
						SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, 1);
						break;
					}
					
					case TSBLDAPScope.scSubTree:
					{
						SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, 2);
						break;
					}
				}
				
				SimpleTag.TagId = 10;
				SimpleTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				// Alias dereferencing 0, then size and time limits of 0, which LDAP reads as no
				// client-side limit.
				SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, 0);
				SimpleTag.TagId = 10;
				SimpleTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				SimpleTag.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, 0);
				SimpleTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				SimpleTag.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteInteger(SimpleTag, 0);
				SimpleTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				SimpleTag.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteBoolean(SimpleTag, AttrsOnly);
				// An empty filter becomes "(objectclass=*)", which matches every entry in scope.
				if (SBStrUtils.__Global.StringIsEmpty(Filter))
				{
					Filter = "(objectclass=*)";
				}
				
				SBASN1Tree.TElASN1ConstrainedTag CTag;
				CTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				CTag.TagId = 160;
				FFilterTag = CTag;
				// The filter "---" leaves the filter tag empty, for a caller to fill through
				// FilterTag.
				if (!SBStrUtils.__Global.StringEquals(Filter, "---"))
				{
					SBLDAPSCore.__Global.PutFilterList(ref CTag, Filter);
				}
				
				
				CTag = (ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				CTag.TagId = 48;
				// A null Attrs leaves the attribute sequence empty; each name is stored with
				// BytesOfString, not the UTF-8 conversion used for BaseDN.
				if (Attrs != null)
				{
					
					int I = 0;
					for (I = 0; I <= ((Attrs != null) ? (((Array)Attrs).Length - 1) : -1); I++)
					{
						SimpleTag = (CTag.GetField(CTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
						SimpleTag.TagId = 4;
						byte[] TArr = null;
						TArr = SBUtils.__Global.BytesOfString(Attrs[I]);
						SimpleTag.Content = TArr;
						SBUtils.__Global.ReleaseArray(ref TArr);
					}
				}
			}
			catch (EElLDAPSFilterError)
			{
				throw;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public SBASN1Tree.TElASN1ConstrainedTag FilterTag
		{
			get { return FFilterTag; }
		}
	}
}

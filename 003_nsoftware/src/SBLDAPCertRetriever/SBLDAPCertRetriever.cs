/*
 * Factory that tells the certificate retrieval framework which locations LDAP can serve and
 * creates an LDAP certificate retriever for them.
 */
using System;




using SBCertRetriever;

using SBDumper;

using SBEncoding;

using SBLDAPSClient;


using SBPEM;

using SBSharedResource;

using SBStrUtils;

using SBUtils;

using SBX509Ext;


namespace SBLDAPCertRetriever
{
	public class TElLDAPCertificateRetrieverFactory : TElCustomCertificateRetrieverFactory
	{
		public override bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string URI)
		{
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetrieverFactory", "SupportsLocation", "NameType: " + SBStrUtils.__Global.IntToStr((int) NameType));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetrieverFactory", "SupportsLocation", "URI: " + URI);
			}
			
			bool Result = ((NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier) && (URI != null) && (URI.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("LDAP") == 0)) || (NameType == SBX509Ext.TSBGeneralName.gnDirectoryName);
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetrieverFactory", "SupportsLocation", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			return Result;
		}
		
		/// <summary>
		/// Returns a new TElLDAPCertificateRetriever on each call.
		/// </summary>
		public override SBCertRetriever.TElCustomCertificateRetriever GetClientInstance(object Validator)
		{
			SBCertRetriever.TElCustomCertificateRetriever Result = new TElLDAPCertificateRetriever();
			return Result;
		}
	}
	
	public class Unit : __Global
	{
	}
}

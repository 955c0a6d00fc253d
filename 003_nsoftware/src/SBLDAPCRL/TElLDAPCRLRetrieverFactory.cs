using System;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBTypes;
using SBLists;
using SBASN1Tree;
using SBX509;
using SBWinCertStorage;
using SBRDN;
using SBLDAPSClient;
using SBLDAPSCore;
using SBStrUtils;
using SBMIME;
using SBMessages;
using SBDumper;
using SBCRLStorage;
using SBLDAPCRL;

namespace SBLDAPCRL
{
	public class TElLDAPCRLRetrieverFactory : SBCRLStorage.TElCustomCRLRetrieverFactory
	{
		public override bool Supports(SBX509Ext.TSBGeneralName NameType, string Location)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCRL", "TElLDAPCRLRetrieverFactory", "Supports", "NameType: " + SBStrUtils.__Global.IntToStr((Int32)(NameType)));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCRL", "TElLDAPCRLRetrieverFactory", "Supports", "Location: " + Location);
			}
			
			
			bool Result = (((NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)) && ((Location != null)) && ((Location.ToUpper(System.Globalization.CultureInfo.InvariantCulture).IndexOf("LDAP") == 0))) || ((NameType == SBX509Ext.TSBGeneralName.gnDirectoryName));
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCRL", "TElLDAPCRLRetrieverFactory", "Supports", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			
			return Result;
		}
		
		public override SBCertRetriever.TElCustomCRLRetriever GetRetrieverInstance(object Validator)
		{
			// Validator is ignored, and each call returns a fresh retriever owned by the caller.
			SBCertRetriever.TElCustomCRLRetriever Result = new TElLDAPCRLRetriever();
			return Result;
		}
	}
}

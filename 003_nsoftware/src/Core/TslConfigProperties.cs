/*
 * Answers string-valued configuration queries about a trusted service status list, one of its
 * service providers, one of that provider's services and, optionally, a historical instance of
 * that service. GetQualifiedInfoConfigProp matches the requested name case-insensitively against a
 * long else-if chain. Plain names return a scalar field or the OuterXML of the matching element.
 * Names of the form Name[arg] have their argument cut out by ExtractBracketArgument and are
 * resolved either by a language lookup or by a numeric index. Two join helpers run XPath queries
 * over an extension list's XML and build comma-separated URI lists, and IsElementPropertyName
 * decides whether an unmatched name yields an empty string or an error.
 */
using System;

namespace Core
{
    public partial class TslConfigProperties
    {
        // ServiceStatusToCode and IsTslConfigProperty moved unchanged to TslConfigProperties.Status.cs.

        public static string GetQualifiedInfoConfigProp(string PropName, SBTrustedList.TElTrustServiceStatusList TSL, SBTrustedListCore.TElTSLTSPType TSP, SBTrustedListCore.TElTSLTSPService TSPService, SBTrustedListCore.TElTSLServiceHistoryInstance HistoryInstance)
        {
            // The query struct starts from its default value and only carries the requested name,
            // which is then passed by reference to the bracket and lookup helpers below.
            PropertyQuery query = default(PropertyQuery);
            query.PropertyName = PropName;
            int index;
            string result;
            // The two log names are answered from the global list manager before the null checks,
            // so they work even when no list, provider or service is supplied.
            if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLsRetrieveLog", true))
            {
                return SBTrustedList.__Global.TSLManager().RetrieveLog.Text;
            }
            if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLsValidationLog", true))
            {
                return SBTrustedList.__Global.TSLManager().ValidationLog.Text;
            }
            result = "";
            // Every other name needs the list, the provider and the service, so a missing one of
            // them returns an empty string without checking whether the name is known at all.
            if (!StreamUtils.IsNotNull(TSL) || !StreamUtils.IsNotNull(TSP) || !StreamUtils.IsNotNull(TSPService))
            {
                return result;
            }
            if (SBStrUtils.__Global.StringEquals(query.PropertyName, "QualifiedStatus", true))
            {
                // A supplied history instance takes precedence, so QualifiedStatus reports the
                // historical status rather than the service's current one.
                if (StreamUtils.IsNotNull(HistoryInstance))
                {
                    result = HistoryInstance.ServiceStatus;
                }
                else
                {
                    result = TSPService.ServiceInformation.ServiceStatus;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLXML", true))
            {
                result = TSL.XMLDocument.DocumentElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLVersionIdentifier", true))
            {
                result = ValueUtilities.IntToString(TSL.SchemeInformation.TSLVersionIdentifier);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSequenceNumber", true))
            {
                result = ValueUtilities.IntToString(TSL.SchemeInformation.TSLSequenceNumber);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLType", true))
            {
                result = TSL.SchemeInformation.TSLType;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSchemeName", true) && StreamUtils.IsNotNull(TSL.SchemeInformation.SchemeName.XMLElement))
            {
                // This branch is reached only when the element exists. When XMLElement is null the
                // exact-name test fails and the bracket test below cannot match a name without
                // '['. The chain then runs on to the final branches, which yield an empty string
                // because IsElementPropertyName lists this name. The same pattern holds for every
                // exact name guarded by an XMLElement check.
                result = TSL.SchemeInformation.SchemeName.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLSchemeName[", true))
            {
                // The bracket argument is a language code matched case-insensitively, and the
                // first entry with that language wins. For example, TSLSchemeName['EN'] reduces to
                // EN and returns the value of an entry tagged en; a language with no entry gives
                // an empty string.
                result = FindInternationalName(ref query, TSL.SchemeInformation.SchemeName, ExtractBracketArgument(ref query, "TSLSchemeName["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSchemeOperatorName", true) && StreamUtils.IsNotNull(TSL.SchemeInformation.SchemeOperatorName.XMLElement))
            {
                result = TSL.SchemeInformation.SchemeOperatorName.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLSchemeOperatorName[", true))
            {
                result = FindInternationalName(ref query, TSL.SchemeInformation.SchemeOperatorName, ExtractBracketArgument(ref query, "TSLSchemeOperatorName["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSchemeOperatorAddress", true) && StreamUtils.IsNotNull(TSL.SchemeInformation.SchemeOperatorAddress.XMLElement))
            {
                result = TSL.SchemeInformation.SchemeOperatorAddress.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSchemeInformationURI", true) && StreamUtils.IsNotNull(TSL.SchemeInformation.SchemeInformationURI.XMLElement))
            {
                result = TSL.SchemeInformation.SchemeInformationURI.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLSchemeInformationURI[", true))
            {
                result = FindMultiLangUri(ref query, TSL.SchemeInformation.SchemeInformationURI, ExtractBracketArgument(ref query, "TSLSchemeInformationURI["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLStatusDeterminationApproach", true))
            {
                result = TSL.SchemeInformation.StatusDeterminationApproach;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSchemeTypeCommunityRules", true) && StreamUtils.IsNotNull(TSL.SchemeInformation.SchemeTypeCommunityRules.XMLElement))
            {
                result = TSL.SchemeInformation.SchemeTypeCommunityRules.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLSchemeTypeCommunityRules[", true))
            {
                result = FindMultiLangUri(ref query, TSL.SchemeInformation.SchemeTypeCommunityRules, ExtractBracketArgument(ref query, "TSLSchemeTypeCommunityRules["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSchemeTerritory", true))
            {
                result = TSL.SchemeInformation.SchemeTerritory;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLPolicies", true))
            {
                // Each policy's OuterXML is appended with no separator, so the result is the XML
                // fragments back to back, and an empty policy list leaves the empty string.
                for (int i = 0; i < TSL.SchemeInformation.PolicyOrLegalNotice.TSLPolicies.Count; i++)
                {
                    result = result + TSL.SchemeInformation.PolicyOrLegalNotice.TSLPolicies[i].XMLElement.OuterXML;
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLPolicies[", true))
            {
                // Unlike TSLLegalNotices[...], which uses FindMultiLangString and returns a text
                // value, the policy lookup goes through FindMultiLangUri and returns the URI of
                // the matching language entry.
                result = FindMultiLangUri(ref query, TSL.SchemeInformation.PolicyOrLegalNotice.TSLPolicies, ExtractBracketArgument(ref query, "TSLPolicies["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLLegalNotices", true))
            {
                for (int i = 0; i < TSL.SchemeInformation.PolicyOrLegalNotice.TSLLegalNotices.Count; i++)
                {
                    result = result + TSL.SchemeInformation.PolicyOrLegalNotice.TSLLegalNotices[i].XMLElement.OuterXML;
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLLegalNotices[", true))
            {
                result = FindMultiLangString(ref query, TSL.SchemeInformation.PolicyOrLegalNotice.TSLLegalNotices, ExtractBracketArgument(ref query, "TSLLegalNotices["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLHistoricalInformationPeriod", true))
            {
                result = ValueUtilities.IntToString(TSL.SchemeInformation.HistoricalInformationPeriod);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLListIssueDateTime", true))
            {
                // Date values are converted to text by FormatDateTime rather than returned as XML.
                result = ValueUtilities.FormatDateTime(TSL.SchemeInformation.ListIssueDateTime);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLNextUpdate", true))
            {
                result = ValueUtilities.FormatDateTime(TSL.SchemeInformation.NextUpdate.Value);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLDistributionPoints", true) && StreamUtils.IsNotNull(TSL.SchemeInformation.DistributionPoints.XMLElement))
            {
                result = TSL.SchemeInformation.DistributionPoints.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLDistributionPoints[", true))
            {
                // A non-numeric argument parses to the default of -1, which fails the range test
                // just like an index past the end, so both leave the result empty instead of
                // raising an error. For example, TSLDistributionPoints[1] on a list of two points
                // returns the second one.
                index = (int)ValueUtilities.ParseLongOrDefault(ExtractBracketArgument(ref query, "TSLDistributionPoints["), -1L);
                if (index >= 0 && index < TSL.SchemeInformation.DistributionPoints.Count)
                {
                    // Distribution points are returned as the stored item itself, not as OuterXML
                    // like the extension indexes below.
                    result = TSL.SchemeInformation.DistributionPoints[index];
                }
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLSchemeExtensions", true) && StreamUtils.IsNotNull(TSL.SchemeInformation.SchemeExtensions.XMLElement))
            {
                result = TSL.SchemeInformation.SchemeExtensions.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLSchemeExtensions[", true))
            {
                index = (int)ValueUtilities.ParseLongOrDefault(ExtractBracketArgument(ref query, "TSLSchemeExtensions["), -1L);
                if (index >= 0 && index < TSL.SchemeInformation.SchemeExtensions.Count)
                {
                    result = TSL.SchemeInformation.SchemeExtensions[index].XMLElement.OuterXML;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPXML", true) && StreamUtils.IsNotNull(TSP.XMLElement))
            {
                // The provider and service branches read from the TSP and TSPService arguments, so
                // the same name gives different answers depending on which provider and service
                // the caller passes.
                result = TSP.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPName", true) && StreamUtils.IsNotNull(TSP.TSPInformation.TSPName.XMLElement))
            {
                result = TSP.TSPInformation.TSPName.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPName[", true))
            {
                result = FindInternationalName(ref query, TSP.TSPInformation.TSPName, ExtractBracketArgument(ref query, "TSLTSPName["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPTradeName", true) && StreamUtils.IsNotNull(TSP.TSPInformation.TSPTradeName.XMLElement))
            {
                result = TSP.TSPInformation.TSPTradeName.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPTradeName[", true))
            {
                result = FindInternationalName(ref query, TSP.TSPInformation.TSPTradeName, ExtractBracketArgument(ref query, "TSLTSPTradeName["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPInformationURI", true) && StreamUtils.IsNotNull(TSP.TSPInformation.TSPInformationURI.XMLElement))
            {
                result = TSP.TSPInformation.TSPInformationURI.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPInformationURI[", true))
            {
                result = FindMultiLangUri(ref query, TSP.TSPInformation.TSPInformationURI, ExtractBracketArgument(ref query, "TSLTSPInformationURI["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPAddress", true) && StreamUtils.IsNotNull(TSP.TSPInformation.TSPAddress.XMLElement))
            {
                result = TSP.TSPInformation.TSPAddress.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPInformationExtensions", true) && StreamUtils.IsNotNull(TSP.TSPInformation.TSPInformationExtensions.XMLElement))
            {
                result = TSP.TSPInformation.TSPInformationExtensions.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPInformationExtensions[", true))
            {
                index = (int)ValueUtilities.ParseLongOrDefault(ExtractBracketArgument(ref query, "TSLTSPInformationExtensions["), -1L);
                if (index >= 0 && index < TSP.TSPInformation.TSPInformationExtensions.Count)
                {
                    result = TSP.TSPInformation.TSPInformationExtensions[index].XMLElement.OuterXML;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceXML", true) && StreamUtils.IsNotNull(TSPService.XMLElement))
            {
                result = TSPService.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceTypeIdentifier", true))
            {
                result = TSPService.ServiceInformation.ServiceTypeIdentifier;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceName", true) && StreamUtils.IsNotNull(TSPService.ServiceInformation.ServiceName.XMLElement))
            {
                result = TSPService.ServiceInformation.ServiceName.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPServiceName[", true))
            {
                result = FindInternationalName(ref query, TSPService.ServiceInformation.ServiceName, ExtractBracketArgument(ref query, "TSLTSPServiceName["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceStatus", true))
            {
                result = TSPService.ServiceInformation.ServiceStatus;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceStatusStartingTime", true))
            {
                result = ValueUtilities.FormatDateTime(TSPService.ServiceInformation.StatusStartingTime);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPSchemeServiceDefinitionURI", true) && StreamUtils.IsNotNull(TSPService.ServiceInformation.SchemeServiceDefinitionURI.XMLElement))
            {
                result = TSPService.ServiceInformation.SchemeServiceDefinitionURI.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPSchemeServiceDefinitionURI[", true))
            {
                result = FindMultiLangUri(ref query, TSPService.ServiceInformation.SchemeServiceDefinitionURI, ExtractBracketArgument(ref query, "TSLTSPSchemeServiceDefinitionURI["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceDefinitionURI", true) && StreamUtils.IsNotNull(TSPService.ServiceInformation.TSPServiceDefinitionURI.XMLElement))
            {
                result = TSPService.ServiceInformation.TSPServiceDefinitionURI.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPServiceDefinitionURI[", true))
            {
                result = FindMultiLangUri(ref query, TSPService.ServiceInformation.TSPServiceDefinitionURI, ExtractBracketArgument(ref query, "TSLTSPServiceDefinitionURI["));
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceSupplyPoints", true) && StreamUtils.IsNotNull(TSPService.ServiceInformation.ServiceSupplyPoints.XMLElement))
            {
                result = TSPService.ServiceInformation.ServiceSupplyPoints.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceInformationExtensions", true) && StreamUtils.IsNotNull(TSPService.ServiceInformation.ServiceInformationExtensions.XMLElement))
            {
                result = TSPService.ServiceInformation.ServiceInformationExtensions.XMLElement.OuterXML;
            }
            else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPServiceInformationExtensions[", true))
            {
                index = (int)ValueUtilities.ParseLongOrDefault(ExtractBracketArgument(ref query, "TSLTSPServiceInformationExtensions["), -1L);
                if (index >= 0 && index < TSPService.ServiceInformation.ServiceInformationExtensions.Count)
                {
                    result = TSPService.ServiceInformation.ServiceInformationExtensions[index].XMLElement.OuterXML;
                }
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPServiceQualifiers", true))
            {
                // Qualifier URIs come from the service's information extensions and are joined
                // with commas. An extension list without an XML element gives an empty string.
                result = JoinQualifierUris(ref query, TSPService.ServiceInformation.ServiceInformationExtensions);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPAdditionalServiceInformation", true))
            {
                result = JoinAdditionalServiceUris(ref query, TSPService.ServiceInformation.ServiceInformationExtensions);
            }
            else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstance", true))
            {
                // This check reports presence as the literal strings True and False rather than
                // throwing when the instance is null.
                if (StreamUtils.IsNotNull(HistoryInstance))
                {
                    result = "True";
                }
                else
                {
                    result = "False";
                }
            }
            else if (StreamUtils.IsNotNull(HistoryInstance))
            {
                // All history-instance names are handled only inside this branch. When an instance
                // is present, any name not matched here, including an unknown one, leaves the
                // result as an empty string and no error is raised.
                if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceXML", true) && StreamUtils.IsNotNull(HistoryInstance.XMLElement))
                {
                    result = HistoryInstance.XMLElement.OuterXML;
                }
                else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceServiceTypeIdentifier", true))
                {
                    result = HistoryInstance.ServiceTypeIdentifier;
                }
                else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceServiceName", true) && StreamUtils.IsNotNull(HistoryInstance.ServiceName.XMLElement))
                {
                    result = HistoryInstance.ServiceName.XMLElement.OuterXML;
                }
                else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPHistoryInstanceServiceName[", true))
                {
                    result = FindInternationalName(ref query, HistoryInstance.ServiceName, ExtractBracketArgument(ref query, "TSLTSPHistoryInstanceServiceName["));
                }
                else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceServiceStatus", true))
                {
                    result = HistoryInstance.ServiceStatus;
                }
                else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceServiceStatusStartingTime", true))
                {
                    result = ValueUtilities.FormatDateTime(HistoryInstance.StatusStartingTime);
                }
                else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceServiceInformationExtensions", true) && StreamUtils.IsNotNull(HistoryInstance.ServiceInformationExtensions.XMLElement))
                {
                    result = HistoryInstance.ServiceInformationExtensions.XMLElement.OuterXML;
                }
                else if (SBStrUtils.__Global.StringStartsWith(query.PropertyName, "TSLTSPHistoryInstanceServiceInformationExtensions[", true))
                {
                    index = (int)ValueUtilities.ParseLongOrDefault(ExtractBracketArgument(ref query, "TSLTSPHistoryInstanceServiceInformationExtensions["), -1L);
                    if (index >= 0 && index < HistoryInstance.ServiceInformationExtensions.Count)
                    {
                        result = HistoryInstance.ServiceInformationExtensions[index].XMLElement.OuterXML;
                    }
                }
                else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceQualifiers", true))
                {
                    result = JoinQualifierUris(ref query, HistoryInstance.ServiceInformationExtensions);
                }
                else if (SBStrUtils.__Global.StringEquals(query.PropertyName, "TSLTSPHistoryInstanceAdditionalServiceInformation", true))
                {
                    result = JoinAdditionalServiceUris(ref query, HistoryInstance.ServiceInformationExtensions);
                }
            }
            else if (!IsElementPropertyName(query.PropertyName))
            {
                // An error is raised only when no history instance is given and the name is
                // neither matched above nor one of the element names whose branch can fall through
                // on a null XMLElement.
                ValueUtilities.ThrowError("Unknown config property name: " + query.PropertyName);
            }
            return result;
        }

        /// <summary>
        /// Instances carry no state; all members of this part of the class are static.
        /// </summary>
        public TslConfigProperties()
        {
        }

        private static bool IsElementPropertyName(string name)
        {
            // These are the exact names whose branches also require a non-null XMLElement. Listing
            // them lets such a name, when the element is missing, return an empty string instead
            // of being reported as unknown. The array is rebuilt on each call and compared
            // case-insensitively.
            string[] names = { "TSLSchemeName", "TSLSchemeOperatorName", "TSLSchemeOperatorAddress", "TSLSchemeInformationURI", "TSLSchemeTypeCommunityRules", "TSLDistributionPoints", "TSLSchemeExtensions", "TSLTSPXML", "TSLTSPName", "TSLTSPTradeName", "TSLTSPInformationURI", "TSLTSPAddress", "TSLTSPInformationExtensions", "TSLTSPServiceXML", "TSLTSPServiceName", "TSLTSPSchemeServiceDefinitionURI", "TSLTSPServiceDefinitionURI", "TSLTSPServiceSupplyPoints", "TSLTSPServiceInformationExtensions" };
            foreach (string known in names)
            {
                if (SBStrUtils.__Global.StringEquals(name, known, true))
                {
                    return true;
                }
            }
            return false;
        }

        internal static string ExtractBracketArgument(ref PropertyQuery query, string prefix)
        {
            // A null prefix counts as length zero, so the argument is taken from the text after
            // the prefix length within the query's property name.
            int prefixLength = prefix != null ? prefix.Length : 0;
            string argument = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(query.PropertyName, prefixLength + ValueUtilities.Zero()));
            // One trailing ']' is removed if present. A name missing its closing bracket is still
            // accepted, with whatever follows the '[' used as the argument.
            if (SBStrUtils.__Global.StringEndsWith(argument, "]"))
            {
                int length = argument != null ? argument.Length : 0;
                argument = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(argument, ValueUtilities.Zero(), length - 1));
            }
            // One trailing quote is stripped, then one leading quote, each independently and
            // followed by a trim. Mismatched or unpaired quote marks are therefore also removed:
            // "en' and en" both reduce to en, as does 'EN' ].
            if (SBStrUtils.__Global.StringEndsWith(argument, "'") || SBStrUtils.__Global.StringEndsWith(argument, "\""))
            {
                int length = argument != null ? argument.Length : 0;
                argument = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(argument, ValueUtilities.Zero(), length - 1));
            }
            if (SBStrUtils.__Global.StringStartsWith(argument, "'") || SBStrUtils.__Global.StringStartsWith(argument, "\""))
            {
                // Only one leading quote character is removed, so an argument such as ''en keeps
                // one quote.
                argument = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(argument, ValueUtilities.Zero() + 1));
            }
            return argument;
        }

        internal static string FindInternationalName(ref PropertyQuery query, SBTrustedListCore.TElTSLInternationalNames IntNames, string Lang)
        {
            // The scan is linear and returns the first entry whose language matches
            // case-insensitively. Later duplicates of the same language are never reached, and an
            // empty list or no match yields an empty string.
            for (int i = 0; i < IntNames.Count; i++)
            {
                if (SBStrUtils.__Global.StringEquals(IntNames[i].Language, Lang, true))
                {
                    return IntNames[i].Value;
                }
            }
            return "";
        }

        internal static string FindMultiLangString(ref PropertyQuery query, SBTrustedListCore.TElTSLMultiLangStringList StringList, string Lang)
        {
            // This uses the same first-match, case-insensitive rule as FindInternationalName but
            // applies it to a multi-language string list, returning the entry's Value.
            for (int i = 0; i < StringList.Count; i++)
            {
                if (SBStrUtils.__Global.StringEquals(StringList[i].Language, Lang, true))
                {
                    return StringList[i].Value;
                }
            }
            return "";
        }

        internal static string FindMultiLangUri(ref PropertyQuery query, SBTrustedListCore.TElTSLMultiLangURIList URIList, string Lang)
        {
            // This uses the same first-match rule, returning the entry's URI instead of a text
            // value.
            for (int i = 0; i < URIList.Count; i++)
            {
                if (SBStrUtils.__Global.StringEquals(URIList[i].Language, Lang, true))
                {
                    return URIList[i].URI;
                }
            }
            return "";
        }

        internal static string JoinQualifierUris(ref PropertyQuery query, SBTrustedListCore.TElTSLExtensionList Extensions)
        {
            string result = "";
            // Without an XML element there is nothing to query, so the method returns the empty
            // string before creating the namespace map.
            if (!StreamUtils.IsNotNull(Extensions.XMLElement))
            {
                return result;
            }
            // The namespace map must be filled before SelectNodes, because the XPath below uses
            // the tsl and ext prefixes and resolves them only through this map.
            SBXMLCore.TElXMLNamespaceMap namespaces = new SBXMLCore.TElXMLNamespaceMap();
            object disposable;
            try
            {
                namespaces.AddNamespace("tsl", "http://uri.etsi.org/02231/v2#");
                namespaces.AddNamespace("ext", "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#");
                // The path walks from each Extension through Qualifications, QualificationElement
                // and Qualifiers down to every Qualifier element, across all extensions in the
                // list.
                SBXMLCore.TElXMLNodeSet nodes = Extensions.XMLElement.SelectNodes("tsl:Extension/ext:Qualifications/ext:QualificationElement/ext:Qualifiers/ext:Qualifier", namespaces);
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Nodes that are not DOM elements are skipped by the as-cast rather than
                        // causing an error.
                        SBXMLCore.TElXMLDOMElement element = nodes[i] as SBXMLCore.TElXMLDOMElement;
                        if (element != null)
                        {
                            // The value is taken from each qualifier's uri attribute, and
                            // qualifiers without a non-empty uri are left out of the list.
                            string uri = element["uri"];
                            if (!ValueUtilities.IsNullOrEmptyString(uri))
                            {
                                // Every kept URI is followed by a comma; the single trailing comma
                                // is cut off after the loop. For example, qualifiers a and b build
                                // a,b, and then become a,b.
                                result = string.Concat(result, uri, ",");
                            }
                        }
                    }
                }
                finally
                {
                    // The node set is disposed in its own finally block before the outer finally
                    // disposes the namespace map. If SelectNodes throws, the namespace map is
                    // still released.
                    disposable = nodes;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
            finally
            {
                disposable = namespaces;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
            // The trailing comma is trimmed only when at least one URI was collected, so an empty
            // result is not shortened.
            if (!ValueUtilities.IsNullOrEmptyString(result))
            {
                result = ValueUtilities.SubstringSafe(result, ValueUtilities.Zero(), result.Length - 1);
            }
            return result;
        }

        internal static string JoinAdditionalServiceUris(ref PropertyQuery query, SBTrustedListCore.TElTSLExtensionList Extensions)
        {
            string result = "";
            // As in JoinQualifierUris, a missing XML element ends the method early with an empty
            // string.
            if (!StreamUtils.IsNotNull(Extensions.XMLElement))
            {
                return result;
            }
            SBXMLCore.TElXMLNamespaceMap namespaces = new SBXMLCore.TElXMLNamespaceMap();
            object disposable;
            try
            {
                namespaces.AddNamespace("tsl", "http://uri.etsi.org/02231/v2#");
                // Only the tsl prefix is registered, since this path stays in that namespace,
                // matching each URI child of AdditionalServiceInformation in every extension.
                SBXMLCore.TElXMLNodeSet nodes = Extensions.XMLElement.SelectNodes("tsl:Extension/tsl:AdditionalServiceInformation/tsl:URI", namespaces);
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        SBXMLCore.TElXMLDOMElement element = nodes[i] as SBXMLCore.TElXMLDOMElement;
                        if (element != null)
                        {
                            // Here the URI is the element's text content rather than an attribute,
                            // and empty texts are skipped as in JoinQualifierUris.
                            string uri = element.TextContent;
                            if (!ValueUtilities.IsNullOrEmptyString(uri))
                            {
                                result = string.Concat(result, uri, ",");
                            }
                        }
                    }
                }
                finally
                {
                    // Disposal order mirrors JoinQualifierUris: the node set is released first,
                    // then the namespace map, whether or not the query succeeded.
                    disposable = nodes;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            }
            finally
            {
                disposable = namespaces;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
            if (!ValueUtilities.IsNullOrEmptyString(result))
            {
                // One trailing comma is dropped, so two URIs x and y give x,y and a single URI
                // gives just that URI.
                result = ValueUtilities.SubstringSafe(result, ValueUtilities.Zero(), result.Length - 1);
            }
            return result;
        }

        /// <summary>
        /// This struct holds the requested property name and is passed by reference from
        /// GetQualifiedInfoConfigProp into the bracket parser and lookup helpers.
        /// ExtractBracketArgument reads its PropertyName to locate the text after the prefix.
        /// </summary>
        internal struct PropertyQuery
        {
            public string PropertyName;
        }
    }
}

/*
 * Adds the result of one request to the server's pending response message, FResponseMessage, and
 * can trace every argument first. When a global dumper exists and its level is not ddlNone, each
 * value is written at ddlDebug: arrays become comma-separated lines and each entry of the
 * information lists is written field by field. The method then appends a batch item for operation
 * code 24 with ResultStatus, casts it to TElKMIPQueryResponse and copies the arrays, strings and
 * lists into it. If the filled item fails its IsSet check, the item is removed and an EElKMIPError
 * is thrown.
 */
using System;

namespace SBKMIPServer
{
public abstract partial class TElKMIPBaseServer : SBBaseClasses.TSBComponentBase
{
  /// <summary>
  /// Every argument other than ResultStatus is optional. A null array adds nothing to the response
  /// and is traced as "empty". A null or empty list is traced as "NULL". If the finished item fails
  /// the IsSet check, the item added here is removed before the exception leaves the method.
  /// </summary>
  public void Query(int ResultStatus, int[] Operations = default(int[]), int[] ObjectTypes = default(int[]), string VendorIdentification = "", string ServerInformation = "", string[] ApplicationNamespaces = default(string[]), SBKMIPCommon.TElKMIPExtensionInformationList ExtensionInformations = default(SBKMIPCommon.TElKMIPExtensionInformationList), int[] AttestationTypes = default(int[]), SBKMIPAttributes.TElKMIPRNGParametersList RNGParameters = default(SBKMIPAttributes.TElKMIPRNGParametersList), SBKMIPCommon.TElKMIPProfileInformationList ProfileInformations = default(SBKMIPCommon.TElKMIPProfileInformationList), SBKMIPCommon.TElKMIPValidationInformationList ValidationInformations = default(SBKMIPCommon.TElKMIPValidationInformationList), SBKMIPCommon.TElKMIPCapabilityInformationList CapabilityInformations = default(SBKMIPCommon.TElKMIPCapabilityInformationList), int[] ClientRegistrationMethods = default(int[]), byte[] UniqueID = default(byte[]), SBKMIPOperations.TElKMIPMessageExtension MessageExtension = default(SBKMIPOperations.TElKMIPMessageExtension), byte[] AsynchronousCorrelationValue = default(byte[]))
  {
    // These counters are shared by all the loops below. i indexes every array and list, and j
    // holds the exclusive end bound for the do-while loops over the information lists.
    int i = 0;
    int j = 0;
    // Tracing runs only when a dumper is installed and its level is not ddlNone. Nothing in this
    // block touches FResponseMessage, so the same response item is built whether or not tracing
    // runs.
    if (SBDumper.__Global.Dumper() != null &&
        SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
    {
      // Every trace line uses ddlDebug, the same component, unit, class and method labels, and
      // this object's InternalObjectID, so all lines from one call can be told apart from other
      // objects' output.
      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Creating response message with result for Query request");
      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
      // The length check protects the last-element access below. For an empty array, Length - 1
      // would be -1 and indexing with it would throw, so null and empty arrays both go to the
      // "empty" line instead.
      if (Operations != null && ((System.Array)Operations).Length > 0)
      {
        var s1 = "Operations: ";
        if (Operations != null)
        {
          i = 0;
          // The loop appends every element except the last, each followed by ", ", and the last is
          // added after the loop with no separator. For Operations = {1, 5, 9} the loop adds "1,
          // 5, " and the final line is "Operations: 1, 5, 9". With a single element the loop body
          // never runs.
          for (; i != Operations.Length - 1; i++)
            s1 += SBStrUtils.__Global.IntToStr(Operations[i]) + ", ";
        }
        s1 = s1 + SBStrUtils.__Global.IntToStr(Operations[((System.Array)Operations).Length - 1]);
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", s1);
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Operations: empty");
      // This uses the same joining rule as Operations: comma-separated values, or "ObjectTypes:
      // empty" for a null or zero-length array.
      if (ObjectTypes != null && ((System.Array)ObjectTypes).Length > 0)
      {
        var s2 = "ObjectTypes: ";
        if (ObjectTypes != null)
        {
          i = 0;
          for (; i != ObjectTypes.Length - 1; i++)
            s2 += SBStrUtils.__Global.IntToStr(ObjectTypes[i]) + ", ";
        }
        s2 = s2 + SBStrUtils.__Global.IntToStr(ObjectTypes[((System.Array)ObjectTypes).Length - 1]);
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", s2);
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "ObjectTypes: empty");
      // Both strings are appended as given. A null value concatenates as an empty string, so the
      // line then ends right after the label.
      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Vendor Identification: " + VendorIdentification);
      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Server Information: " + ServerInformation);
      // Namespaces are already strings, so they are appended directly instead of through IntToStr.
      // Otherwise the same last-element rule and the same "empty" fallback apply.
      if (ApplicationNamespaces != null && ((System.Array)ApplicationNamespaces).Length > 0)
      {
        var s3 = "Application Namespaces: ";
        if (ApplicationNamespaces != null)
        {
          i = 0;
          for (; i != ApplicationNamespaces.Length - 1; i++)
            s3 += ApplicationNamespaces[i] + ", ";
        }
        s3 = s3 + ApplicationNamespaces[((System.Array)ApplicationNamespaces).Length - 1];
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", s3);
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Application Namespaces: empty");
      // Each list is traced as a header line followed by one line per field of each entry. A null
      // or empty list produces a single line ending in "NULL", unlike the arrays, which print
      // "empty".
      if (ExtensionInformations != null &&
           ExtensionInformations.Count > 0)
      {
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Extension Informations:");
        {
          // stop is the last valid index, and the i <= stop test keeps the do-while body from
          // running when there is no entry to read.
          int stop = ExtensionInformations.Count - 1;
          i = 0;
          if (i <= stop)
          {
            // j = stop + 1 equals Count, so the loop covers i = 0 through Count - 1. With Count =
            // 3, stop is 2 and j is 3, so three entries are traced and the loop ends when i
            // reaches 3.
            j = stop + 1;
            do
            {
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Name: " + ExtensionInformations[i].ExtensionName);
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Tag: " + SBStrUtils.__Global.IntToStr(ExtensionInformations[i].ExtensionTag));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Type: " + SBStrUtils.__Global.IntToStr(ExtensionInformations[i].ExtensionType));
              i++;
            }
            while (!(i == j));
          }
        }
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Extension Informations: NULL");
      // Attestation types use the array pattern: comma-joined integers, or the "empty" line for a
      // null or zero-length array.
      if (AttestationTypes != null && ((System.Array)AttestationTypes).Length > 0)
      {
        var s4 = "Attestation Types: ";
        if (AttestationTypes != null)
        {
          i = 0;
          for (; i != AttestationTypes.Length - 1; i++)
            s4 += SBStrUtils.__Global.IntToStr(AttestationTypes[i]) + ", ";
        }
        s4 = s4 + SBStrUtils.__Global.IntToStr(AttestationTypes[((System.Array)AttestationTypes).Length - 1]);
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", s4);
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Attestation Types: empty");
      // Each RNG parameter entry is written as eight lines. Seven numeric fields go through
      // IntToStr, and PredictionResistance goes through SBBoolToStr.
      if (RNGParameters != null &&
           RNGParameters.Count > 0)
      {
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "RNG Parameters:");
        {
          // The bounds match the extension loop: i runs from 0 to Count - 1, with j as the
          // exclusive end.
          int stop = RNGParameters.Count - 1;
          i = 0;
          if (i <= stop)
          {
            j = stop + 1;
            do
            {
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "RNG Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].RNGAlgorithm));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].CryptographicAlgorithm));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Cryptographic Length: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].CryptographicLength));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Hash Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].HashAlgorithm));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "DRBG Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].DRBGAlgorithm));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Recommended Curve: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].RecommendedCurve));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "FIPS186 Variation: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].FIPS186Variation));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Prediction Resistance: " + SBUtils.__Global.SBBoolToStr(RNGParameters[i].PredictionResistance));
              i++;
            }
            while (!(i == j));
          }
        }
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "RNG Parameters: NULL");
      // Each profile entry gives three lines. ServerURI is appended as text, while ProfileName and
      // ServerPort are converted with IntToStr.
      if (ProfileInformations != null &&
           ProfileInformations.Count > 0)
      {
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Profile Informations:");
        {
          int stop = ProfileInformations.Count - 1;
          i = 0;
          if (i <= stop)
          {
            j = stop + 1;
            do
            {
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Profile Name: " + SBStrUtils.__Global.IntToStr(ProfileInformations[i].ProfileName));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Server URI: " + ProfileInformations[i].ServerURI);
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Server Port: " + SBStrUtils.__Global.IntToStr(ProfileInformations[i].ServerPort));
              i++;
            }
            while (!(i == j));
          }
        }
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Profile Informations: NULL");
      // Each validation entry gives ten lines. Integer fields are converted with IntToStr, and the
      // country, URI and certificate identifier fields are appended as strings.
      if (ValidationInformations != null &&
           ValidationInformations.Count > 0)
      {
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Validation Informations:");
        {
          int stop = ValidationInformations.Count - 1;
          i = 0;
          if (i <= stop)
          {
            j = stop + 1;
            do
            {
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Authority Type: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationAuthorityType));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Authority Country: " + ValidationInformations[i].ValidationAuthorityCountry);
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Authority URI: " + ValidationInformations[i].ValidationAuthorityURI);
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Version Major: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationVersionMajor));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Version Minor: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationVersionMinor));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Type: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationType));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Level: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationLevel));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Certificate Identifier: " + ValidationInformations[i].ValidationCertificateIdentifier);
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Certificate URI: " + ValidationInformations[i].ValidationCertificateURI);
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Vendor URI: " + ValidationInformations[i].ValidationVendorURI);
              i++;
            }
            while (!(i == j));
          }
        }
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Validation Informations: NULL");
      // Each capability entry prints three boolean flags through SBBoolToStr and four integer
      // fields through IntToStr.
      if (CapabilityInformations != null &&
           CapabilityInformations.Count > 0)
      {
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Capability Informations:");
        {
          int stop = CapabilityInformations.Count - 1;
          i = 0;
          if (i <= stop)
          {
            j = stop + 1;
            do
            {
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Streaming Capability: " + SBUtils.__Global.SBBoolToStr(CapabilityInformations[i].StreamingCapability));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Asynchronous Capability: " + SBUtils.__Global.SBBoolToStr(CapabilityInformations[i].AsynchronousCapability));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Attestation Capability: " + SBUtils.__Global.SBBoolToStr(CapabilityInformations[i].AttestationCapability));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Unwrap Mode: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].UnwrapMode));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Destroy Action: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].DestroyAction));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Shredding Algorithm: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].ShreddingAlgorithm));
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "RNG Mode: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].RNGMode));
              i++;
            }
            while (!(i == j));
          }
        }
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Capability Informations: NULL");
      // Client registration methods follow the same array joining rule and the same "empty"
      // fallback as Operations.
      if (ClientRegistrationMethods != null && ((System.Array)ClientRegistrationMethods).Length > 0)
      {
        var s5 = "Client Registration Methods: ";
        if (ClientRegistrationMethods != null)
        {
          i = 0;
          for (; i != ClientRegistrationMethods.Length - 1; i++)
            s5 += SBStrUtils.__Global.IntToStr(ClientRegistrationMethods[i]) + ", ";
        }
        s5 = s5 + SBStrUtils.__Global.IntToStr(ClientRegistrationMethods[((System.Array)ClientRegistrationMethods).Length - 1]);
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", s5);
      }
      else
        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Client Registration Methods: empty");
      // Byte arrays are traced as a label line followed by a binary dump, not joined into text
      // like the integer arrays.
      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "UniqueID:");
      // A null UniqueID is passed with a count of 0 instead of being dereferenced for its length.
      // A non-null value is dumped from offset 0 over its full length.
      SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", UniqueID, 0, UniqueID != null ? ((System.Array)UniqueID).Length : 0);
      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", "Asynchronous Correlation Value:");
      SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Query", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
    }
    // AddBatchItem returns the index of the new item. Every statement below reaches that item
    // through FResponseMessage[resp]. The operation code 24 and ResultStatus are both passed to it
    // here.
    int resp = FResponseMessage.AddBatchItem(24, ResultStatus);
    // UniqueID is assigned as given, null included, on the base item before any typed fields are
    // filled.
    FResponseMessage[resp].UniqueID = UniqueID;
    // Each cast to TElKMIPQueryResponse below depends on the item created above being of that
    // type; otherwise the cast throws InvalidCastException. Null arrays are skipped, and the
    // elements of a non-null array are added one at a time in array order.
    if (Operations != null)
    {
      i = 0;
      for (; i < Operations.Length; i++)
      {
        ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).AddOperation(Operations[i]);
      }
    }
    // Object types follow the same rule: a null array adds nothing, and otherwise each value is
    // added in order through AddObjectType.
    if (ObjectTypes != null)
    {
      i = 0;
      for (; i < ObjectTypes.Length; i++)
      {
        ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).AddObjectType(ObjectTypes[i]);
      }
    }
    ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).VendorIdentification = VendorIdentification;
    ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).ServerInformation = ServerInformation;
    // Namespace strings go straight into the item's ApplicationNamespaces collection rather than
    // through an Add method, one per element in array order.
    if (ApplicationNamespaces != null)
    {
      i = 0;
      for (; i < ApplicationNamespaces.Length; i++)
      {
        ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).ApplicationNamespaces.Add(ApplicationNamespaces[i]);
      }
    }
    ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).ExtensionInformations.Assign(ExtensionInformations);
    if (AttestationTypes != null)
    {
      i = 0;
      for (; i < AttestationTypes.Length; i++)
      {
        ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).AddAttestationType(AttestationTypes[i]);
      }
    }
    ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).RNGParameters.Assign(RNGParameters);
    ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).ProfileInformations.Assign(ProfileInformations);
    ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).ValidationInformations.Assign(ValidationInformations);
    ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).CapabilityInformations.Assign(CapabilityInformations);
    // Client registration methods are added in order. A null array leaves the item with none added
    // by this call.
    if (ClientRegistrationMethods != null)
    {
      i = 0;
      for (; i < ClientRegistrationMethods.Length; i++)
      {
        ((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[resp])).AddClientRegistrationMethod(ClientRegistrationMethods[i]);
      }
    }
    // A null MessageExtension leaves whatever extension the item already holds, instead of
    // overwriting it with null.
    if (MessageExtension != null)
    {
      FResponseMessage[resp].MessageExtension = MessageExtension;
    }
    // Unlike MessageExtension, AsynchronousCorrelationValue is assigned even when it is null.
    FResponseMessage[resp].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
    // The check runs only after every field has been copied, so IsSet judges the complete item
    // rather than a partly filled one.
    if (!(FResponseMessage[resp]).IsSet())
    {
      // The item is removed before the throw, so FResponseMessage does not keep the rejected
      // entry. The caller then gets an EElKMIPError and the message holds no partial result from
      // this call.
      FResponseMessage.RemoveBatchItem(resp);
      throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
    }
  }
}
} // namespace SBKMIPServer

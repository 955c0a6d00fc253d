/*
 * Builds readable messages from Azure File Service error responses. The response body is parsed as
 * XML, and the Code and Message texts under an Error root are read through GetNodeText. Both are
 * then appended to the status and reason line.
 */
namespace SBAzureFileServiceDataStorage {
public class __Global {
/// <summary>
/// Returns the empty string for a null or non-element node, so a missing child leaves that field
/// blank.
/// </summary>
internal static string GetNodeText(SBXMLCore.TElXMLDOMNode node)
{return
(node != null) && (node is SBXMLCore.TElXMLDOMElement) ?
  (node as SBXMLCore.TElXMLDOMElement).TextContent
 :
  SBStrUtils.__Global.EmptyString;}


internal static string FormatServerError(int statusCode, string reasonPhrase)
{return
System.String.Format("AzureFileService server reports the following error: {0} \"{1}\"", statusCode, reasonPhrase);}


internal static string FormatServerErrorFromStream(int statusCode, string reasonPhrase, System.IO.Stream responseStream){
  string result;
  // With no body there is nothing to parse, so only the status and reason are reported.
  if (responseStream == null)
    result = FormatServerError(statusCode, reasonPhrase);
  else
  {
    string errorCode = SBStrUtils.__Global.EmptyString;
    string summary = SBStrUtils.__Global.EmptyString;
    SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
    try
    {
      try
      {document.LoadFromStream(responseStream, false, 4, "utf-8", false);}
      catch(System.Exception)
      {
        // If the body fails to parse, the short message is returned, and the finally block still
        // frees the document.
        return FormatServerError(statusCode, reasonPhrase);
      }
      // A root other than Error leaves both fields empty, but the long format is still used.
      if (SBStrUtils.__Global.CompareStr(document.DocumentElement.LocalName, "Error")==0)
      {
        SBXMLCore.TElXMLDOMNode node = 
document.DocumentElement.FindNode("Code");
        errorCode = SBAzureFileServiceDataStorage.__Global.GetNodeText(node);
        node = document.DocumentElement.FindNode("Message");
        summary = SBAzureFileServiceDataStorage.__Global.GetNodeText(node);
      }
    }
    finally
    {
      object ___tmp = document;
      SBUtils.__Global.FreeAndNil(ref ___tmp);
      document = (SBXMLCore.TElXMLDOMDocument) ___tmp;
    }
    result = System.String.Format("AzureFileService server reports the following error: {0} " +
"\"{1}\"\u000d\u000aError code: {2}\u000d\u000aSummary: {3}", statusCode, reasonPhrase, errorCode, summary);
  }
  return result;
}


}
public  class Unit : __Global {
}
} // SBAzureFileServiceDataStorage

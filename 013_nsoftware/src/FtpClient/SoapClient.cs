namespace FtpClient {
using System;

internal sealed class SoapClient : HttpEngine {
  private const int ParamFormatText = 0;
  private const int ParamFormatXml = 1;
  private const int ParamFormatElement = 2;
  private const int Soap11 = 0;
  private const int Soap12 = 1;

  private const int OperationCancel = 0;
  private const int OperationExecute = 1;
  private const int OperationReset = 2;
  private const int OperationBuildRequest = 3;
  private const int OperationSendAndReceive = 4;
  private const int OperationReceiveResponse = 5;

  private int busyOperation = 0; // used to ensure we don't call any methods while previous method is executing
  private int paramFormat = ParamFormatXml;
  private string encodingStyle = "http://schemas.xmlsoap.org/soap/encoding/"; //Encoding style for SOAP message.
  private string headerXml ="";
  private string methodName = ""; //Method name to invoke.
  private string methodNamespace = ""; //URI to use for the method namespace.
  private string soapAction = ""; // Complete format URI as "MethodURI#MethodName". For setting the SOAP action.
  private int soapVersion = Soap11;
  private DirEntryList2 parameters = new DirEntryList2();
  private string methodNamespacePrefix = "m";
  private string encodingStyleAttribute = "encodingStyle";
  private string methodAttributes = "";
  protected internal bool parseResponse = true;

  private XmlTextParser parser = null;
  private ISoapHost host = null;

  public SoapClient(object owner, object context) : base(owner, context)
  {
	
	if(owner is ISoapHost) host = (ISoapHost) owner;
	InitializeOffset(0L);
    parser = new XmlTextParser(null, context);
    try
    {
      parser.SetWellFormed(true);
      parser.SetBuildTree(true);
      SetParameterCount(0);
    }
    catch (EngineException2)
    {
    }

	SetBufferTransfers(true);
  }

  public override void Dispose(bool disposing)
  {
    if (parser != null) parser.Dispose();
    base.Dispose(disposing); 
  }
  
  public string GetRequestText()
  {
    return ByteArrayHelper.ToText(GetPostData());
  }

  protected internal override string GetOptionValue(SettingAccessor setting)
  {
    if (setting.Is("IgnoreBadAttributePrefixes") ||
        setting.Is("IgnoreBadElementPrefixes") ||
        setting.Is("CacheContent") ||
        setting.Is("PreserveWhitespace"))
    {
      return parser.GetSetting(setting);
    }
    else if (setting.Is("MethodNamespacePrefix"))
    {
      if (setting.IsRead()) return methodNamespacePrefix;
      methodNamespacePrefix = setting.GetText(); // Namespace Prefix of the method to invoke.
    }
    else if (setting.Is("EncodingStyleNamespacePrefix"))
    {
      if (setting.IsRead()) return encodingStyleAttribute;
      encodingStyleAttribute = setting.GetText();
    }
    else if ((setting.Is("XSubTree")) && (setting.IsRead()))
    {
      return GetRawResponse();
    }
    else if ((setting.Is("RequestPacket")) && (setting.IsRead()))
    {
      return GetRequestText();
    }
    else if (setting.Is("MethodAttributes")) 
    {
		if (setting.IsRead()) return methodAttributes;
		methodAttributes = setting.GetText();
    }
    else if (setting.Is("ParseResponse"))
    {
      if (setting.IsRead()) return parseResponse.ToString() ?? "";
      parseResponse = setting.GetBool();
    }
    else return base.GetOptionValue(setting);
    return "";
  }

  public void SendEnvelope()
  {
    RunOperation(OperationBuildRequest); // call method
  }

  public void ReceiveResponse()
  {
    RunOperation(OperationReceiveResponse); // call method
  }

  public override void Cancel()
  {
    RunOperation(OperationCancel); // call method
  }

  public override void Reset()
  {
    RunOperation(OperationReset); // call method
  }

  public void SendAndReceive()
  {
    RunOperation(OperationSendAndReceive); // call method
  }

  public void Execute()
  {
    RunOperation(OperationExecute); // call method
  }

  public string GetParameter(string name)
  {
    for (int i = 0; i < parameters.Count; i++)
    {
      SoapParameter o = (SoapParameter) parameters[i];
      if ((o.GetName().Equals(name)))
      {
        return o.GetValue();
      }
    }
    throw new EngineException2(174, "The requested parameter was not found.");
  }
  
  public void AddNamespaceDeclaration(string prefix, string uri)
  {
    parser.GetNamespaceList().Add(new XmlNamespace(uri, prefix));
  }
  
  public void AddParameter(string name, string value)
  {
    parameters.Add(new SoapParameter(name, value));
  }

public override int GetStatus()
{
  return busyOperation;
}

  /* SOAP action of the request. */
  public string GetSoapAction()
  {
    return soapAction;
  }

  /* SOAP action of the request. */
  public void SetSoapAction(string value)
  {
    soapAction = value ?? "";
  }

  /* Method name to invoke. */
  public string GetMethodName()
  {
    return methodName;
  }

  /* Method name to invoke. */
  public void SetMethodName(string value)
  {
    methodName = value ?? "";
    if ((methodNamespace.Length > 0) || (methodName.Length > 0))
    {
    soapAction = methodNamespace + "#" + methodName;
    }
  }

  /* URI to use for the method namespace. */
  public string GetMethodNamespace()
  {
    return methodNamespace;
  }

  /* URI to use for the method namespace. */
  public void SetMethodNamespace(string value)
  {
    methodNamespace = value ?? "";
    if ((methodNamespace.Length > 0) || (methodName.Length > 0))
    {
    soapAction = methodNamespace + "#" + methodName;
    }
  }

  /* SOAP Version
  Read Only. */
  public int GetSoapVersion()
  {
    return soapVersion;
  }

  /* The complete SOAP document returned by the server.
  Read Only. */
  public string GetRawResponse()
  {
    return parser.GetTagText();
  }

  /* The namespace declarations added to the envelope. */
  public DirEntryList2 GetNamespaceDeclarations()
  {
    return parser.GetNamespaceList();
  }

  /* The collection of parameters (SoapParameter objects).
  Read Only. */
  public DirEntryList2 GetParameters()
  {
    return parameters;
  }

  /* Number of items in the method parameter collection. */
  private void SetParameterCount(int count)
  {
    if (count < 0)
    {
      throw new EngineException2(202, "SOAPParamCount must be greater than or equal to 0.");
    }
    parameters.SetCount(count);
  }

  public string SelectString(string path)
  {
    return parser.LookupAttribute(path);
  }

  public bool HasNode(string path)
  {
    return parser.ExistsPath(path);
  }

  public bool NodeExists(string path)
  {
    return parser.TrySelectPath(path);
  }

/* The first parameter value. */
public string GetFirstParameterValue()
{
  if (parameters.Count == 0) return ""; 
  SoapParameter param = (SoapParameter)parameters[0];
  return param != null ? param.GetValue() : "";
}

/* Encoding style for SOAP message. */
public string GetEncodingNamespace()
{
  return encodingStyle;
}

/* Encoding style for SOAP message. */
public void SetEncodingNamespace(string value)
{
  encodingStyle = value ?? "";
}

/* Message headers. May contain WS-Addressing headers, WS-Security etc. */
public string GetHeaderXml()
{
  return headerXml;
}

/* Message headers. May contain WS-Addressing headers, WS-Security etc. */
public void SetHeaderXml(string value)
{
  headerXml = value ?? "";
}

/* The received data as a string, or the data to send when nothing was received. */
public string GetEnvelopeText()
{
  byte[] packet = GetTransferredData();
  return ByteArrayHelper.ToText(packet.Length > 0 ? packet : GetPostData());
}

/* The full data being sent to the server as a string. */
public void SetRequestText(string value)
{
  SetPostData(value != null ? ByteArrayHelper.ToBytes(value) : ISyncRootProvider.EmptyBytes);
}

/* Format of the parameter values. */
public int GetParameterFormat()
{
  return paramFormat;
}

/* Format of the parameter values. */
public void SetParameterFormat(int value)
{
  paramFormat = value;
}

public DirEntryList2 GetResponseHeaders()
{
  return parser.GetAttributeList();
}

public DirEntryList2 GetResponseNodes()
{
  return parser.GetNodeAttributes();
}

/* The name of the current response element. */
public string GetResponseElementName()
{
  return parser.GetNodeName();
}

/* The prefix of the current response element. */
public string GetResponseValue()
{
  return parser.GetNodePrefix();
}

/* The name of the parent of the current response element. */
public string GetResponsePrefix()
{
  return parser.GetParentName();
}

public string GetResponseNamespace()
{
  return parser.GetLastValue();
}

/* Selects the current response element by its path. */
public void SetResponseNamespace(string path)
{
  parser.ValidatePath(path);
} 

/* The namespace of the current response element. */
public string GetResponseName()
{
  return parser.GetNodeNamespace();
}

  /* The text of the current response element formatted according to the parameter format. */
  public string GetResultText()
  {
    string SOAPParameters = "";

    switch (paramFormat)
    {
      case ParamFormatText:
        SOAPParameters = EscapeXml(parser.GetNodeText(), false);
        break;
      case ParamFormatXml:
        SOAPParameters = (parser.GetNodeText());
        break;
      case ParamFormatElement: 
        SOAPParameters = GetResponseElementXml();
        break;
    }
    return SOAPParameters;
  }
  
public string GetResponseElementXml()
{
  if (parser.GetNodeText().Length > 0)
  {
    return "<" + parser.GetNodeName() + ">" +
      parser.GetNodeText() + "</" + parser.GetNodeName() + ">";
  }
  return "<" + parser.GetNodeName() + "/>";
}

public string GetSoapEnvelopeNamespace()
{
  if (GetSoapVersion() == Soap12)
  {
    return "http://www.w3.org/2003/05/soap-envelope";
  }
  return "http://schemas.xmlsoap.org/soap/envelope/";
}
 
public string GetContentType()
{
  if (GetSoapVersion() == Soap12)
  {
    return "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";  
  }
  return "text/xml;charset=UTF-8";

}

  public override void RunOperation(int operation)
  {
    ExecuteOperation(operation); // this moves all the operation stuff into another function, so we can do something if we're still busy
  }
  private static string EscapeXml(string text, bool escapeQuotes)
  {
    HeaderBuilder sb = new HeaderBuilder();
    for (int i = 0; i < text.Length; i++)
    {
      Char curChar = text[i];
      switch(curChar) 
      {
        case '\u0009':
        case '\u000A':
        case '\u000D':
        case '\u0020':
          sb.Append(curChar);
          break;
        case '\u003c':
          sb.Append("&lt;");
          break;
        case '\u003e':
          sb.Append("&gt;");
          break;
        case '\u0026':
          sb.Append("&amp;");
          break;
        case '\u0022':
          if (escapeQuotes){sb.Append("&quot;");}else{sb.Append(curChar);}
          break;
        default:
          sb.Append(curChar);
          break;
      }
    }
    return sb.Build();
  }

  private void ExecuteOperation(int operation) {
    if (operation == OperationCancel) { 
      Interrupt();
    } else {
      lock (syncRoot) {
        if (busyOperation != 0) {
          throw new EngineException2(168, "Busy performing current operation.");
        }
        ValidateState(); // Validate all attributes.
        busyOperation = operation; // busy
      }
      try {
        switch (operation) {
          /* DoRequest */ 
          case OperationExecute:
            {
              BuildRequest();
              try {
                base.RunOperation(2);
              } catch (EngineException2 requestError) {
                if ((requestError.GetCode() == 151) || (requestError.GetCode() == 163)) {
                  if (GetResponseContentType().IndexOf("xml", StringComparison.Ordinal) >= 0) {
                    SetPostData(GetTransferredData());
                    ReadResponseBody();
                  }
                }
                throw requestError;
              }
              if (parseResponse) {
                ReadResponseBody();
              }
            }
            break;

          /* Reset */ 
          case OperationReset:
            SetPostData(ISyncRootProvider.EmptyBytes);
            parser.ResetParser();
            SetParameterCount(0);
            base.RunOperation(4);
            break;

          /* GenPacket */ 
          case OperationBuildRequest:
            {
              BuildRequest();
            }
            break;


          /* SendAndReceive */ 
          case OperationSendAndReceive:
            {
              try {
                base.RunOperation(2);
              } catch (EngineException2 requestError) {
                  if ((requestError.GetCode() == 151) || (requestError.GetCode() == 163)) { //Redirect or Proxy-Redirect
                    if (GetResponseContentType().IndexOf("xml", StringComparison.Ordinal) >= 0) {
                      SetPostData(GetTransferredData());
                      ReadResponseBody();
                    }
                  }                
                throw requestError;
              }
            SetPostData(ISyncRootProvider.EmptyBytes);
            }
            break;

          /* ParseResponse */ 
          case OperationReceiveResponse:
            {
              ReadResponseBody();
            }
            break;
            
        }
      } catch (EngineException2 operationError) {
        SetPostData(ISyncRootProvider.EmptyBytes);
        StoreError(operationError);
      } finally {
        lock (syncRoot) {
          busyOperation = 0; // not busy
          if (lastError != null) {    // error thrown
            if (lastError.GetCode() == 201)
              ResetConnection(); //Host Unreachable          
            FireLastError(); // force a fire of the error event, now that we're not in a busy state.
          }
        }
      }
    }
  }

  protected internal override void AppendSoapAction(HeaderBuilder headers)
  {
    if (GetSoapVersion() == Soap11)
    {
      headers.Append("SOAPAction: " + soapAction + "\r\n"); // Indicates the intent of the SOAP HTTP request
    }
  }

  /* Prefix to use for the SOAP elements when building the packet. */
  private string GetSoapPrefix()
  {
    string envelopeNamespace = GetSoapEnvelopeNamespace();
    for (int i = 0; i < GetNamespaceDeclarations().Count; i++)
    {
      XmlNamespace declaration = (XmlNamespace) GetNamespaceDeclarations()[i];
      if (ByteArrayHelper.EqualsIgnoreCase(envelopeNamespace, declaration.GetUri()))
      {
        return declaration.GetPrefix();
      }
    }
    return "SOAP-ENV";
  }

  protected internal void BuildRequest()
  {
    /* Assemble SOAP packet */

    if (methodName.Length == 0)
    {
      throw new EngineException2(171, "No method name. Please specify a valid MethodName."); //Method not present
    }

    if (methodNamespace.Length == 0)
    {
      throw new EngineException2(172, "No method URI. Please specify a valid MethodURI."); //MethodURI not present
    }
    if (ByteArrayHelper.IsEmpty(GetRequestContentType()))                
      SetRequestContentType(GetContentType());

    string SOAPPrefix = GetSoapPrefix();
    string SOAPnamespace = GetSoapEnvelopeNamespace();

    BodyEncoder packet = new BodyEncoder();
    packet.SetCharset("UTF-8");

    packet.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
    packet.Append("<" + SOAPPrefix + ":Envelope xmlns:" + SOAPPrefix + "=\"" + SOAPnamespace + "\"");
    
    if (encodingStyle.Length > 0)
    {
      packet.Append(" " + SOAPPrefix + ":" + encodingStyleAttribute + "=\"" + encodingStyle + "\"");
    }

    for (int i = 0; i < parser.GetNamespaceCount(); i++)
    {
      XmlNamespace declaration = parser.GetNamespaceAt(i);
      if (!declaration.MatchesUri(SOAPnamespace))
      {
        packet.Append(" xmlns:" + declaration.GetPrefix() + "=\"" + declaration.GetUri() + "\""); //additional namespace declarations.
      }
    }
    
    packet.Append(">");

    if (headerXml.Length > 0)
    {
      packet.Append("<" + SOAPPrefix + ":Header>" + headerXml + "</" +
        SOAPPrefix + ":Header>");
    }

    packet.Append("<" + SOAPPrefix + ":Body><");
    if (methodNamespacePrefix.Length > 0)
    {
      packet.Append(methodNamespacePrefix + ":");
    }
    packet.Append(methodName);

    if (methodNamespace.Length > 0)
    {
      packet.Append(" xmlns"); 
      if (methodNamespacePrefix.Length > 0)
      {
       packet.Append(":" + methodNamespacePrefix); 
      }
      packet.Append("=\"" + methodNamespace + "\"");
    }

    if ((methodAttributes != null) && methodAttributes.Length > 0)
	{
      if (!methodAttributes.StartsWith(" ", System.StringComparison.Ordinal))
      {
        packet.Append(" "); 
      }
      packet.Append(methodAttributes);
	}
    packet.Append(">"); 

    for (int i = 0; i < parameters.Count; i++) 
    {
      SoapParameter param = (SoapParameter)parameters[i];
      if (param == null) continue;
      string name = param.GetName();
      if (name == null) name = "";
      string attributes = param.GetAttributes();
      if (attributes == null) attributes = "";
      else if (attributes.Length > 0)
      {
        if (paramFormat == ParamFormatXml) attributes = EscapeXml(attributes, true);
        attributes = " " + attributes;
      }

      packet.Append("<" + name + attributes +">");
      
      int length = param.GetValueLength();
      
      if (length == 0)
      {
        packet.Append("");
      }
      else if (paramFormat == ParamFormatText) {
        string value = param.GetValue();
        value = EscapeXml(value, false);
        packet.Append(value);
      }
      else
      {
        int offset, stream_length, chunk;
        offset = 0;
        stream_length = length;
        while (stream_length > 0 )
        {
          if (stream_length > 65536) chunk = 65536; else chunk = stream_length;
          packet.AppendBytes(param.GetChunk(offset, chunk));
          stream_length -= chunk;
          offset += chunk;
        }
      }
      packet.Append("</"+name+">");
    }

    if (methodNamespacePrefix.Length > 0)
    {
      packet.Append("</" + methodNamespacePrefix + ":");
    }
    else
    {
      packet.Append("</");
    }
    packet.Append(methodName + "></" + SOAPPrefix + ":Body>");

    //End the SOAP Packet.
    packet.Append("</" + SOAPPrefix + ":Envelope>");
    
    SetPostData(packet.ToArray());
  }

  protected internal void LoadResponseDocument()
  {
    parser.WriteFragment(GetEnvelopeText(), false);
  }

  protected internal void ReadResponseBody()
  {
    LoadResponseDocument();

    if (parser.HasPath("/Envelope/Body/Fault"))
    {
      parser.ValidatePath("/Envelope/Body/Fault");
      throw new EngineException2(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
    }
    
    SetParameterCount(0);

    if (!parser.TrySelectPath("/Envelope/Body/[1]"))
    {
      return;
    }

    int childCount = parser.GetNodeAttributes().Count;

    for (int i = 1; i <= childCount; i++)
    {
      if (!parser.TrySelectPath("/Envelope/Body/[1]/[" + i.ToString() + "]"))
      {
        return;
      }

      HeaderBuilder sb = new HeaderBuilder();
      bool first = true;

      for (int j = 0; j < parser.attributeList.Count; j++)
      {
        XmlAttribute attribute = (XmlAttribute) parser.attributeList[j];
        if (!first) sb.Append(' ');
        sb.Append(attribute.GetName()).Append("=\"").Append(attribute.GetValue()).Append("\"");
        first = false;
      }
      parameters.Add(new SoapParameter(parser.GetNodeName(), parser.GetNodeText(), sb.Build()));	
    }
  }
  
  public string GetFaultCode()
  {
    int version;
    version = GetSoapVersion();
    if(version == Soap12)
    {
      if (parser.HasPath("/Envelope/Body/Fault/Code/Value"))
      {
        parser.ValidatePath("/Envelope/Body/Fault/Code/Value");
        string code = parser.GetNodeText();
        if (parser.HasPath("../Subcode/Value"))
        {
          parser.ValidatePath("../Subcode/Value");
          code = code + " " + parser.GetNodeText();
        }
        return code;
      }
    }else{
      if (parser.HasPath("/Envelope/Body/Fault/faultcode"))
      {
        parser.ValidatePath("/Envelope/Body/Fault/faultcode");
        return parser.GetNodeText();
      }
    }
    return "";
  }
  
  public string GetFaultString()
  {
    int version;
    version = GetSoapVersion();
    if(version == Soap12)
    {
      if (parser.HasPath("/Envelope/Body/Fault/Reason/Text"))
      {
        parser.ValidatePath("/Envelope/Body/Fault/Reason/Text");
        return parser.GetNodeText();
      }
    }else{
      if (parser.HasPath("/Envelope/Body/Fault/faultstring"))
      {
        parser.ValidatePath("/Envelope/Body/Fault/faultstring");
        return parser.GetNodeText();
      }
    }
    return "";
  }
  
  public string GetFaultActor()
  {
    int version;
    version = GetSoapVersion();
    if(version == Soap12)
    {
      if (parser.HasPath("/Envelope/Body/Fault/Role"))
      {
        parser.ValidatePath("/Envelope/Body/Fault/Role");
        return parser.GetNodeText();
      }
    }else{
      if (parser.HasPath("/Envelope/Body/Fault/faultactor"))
      {
        parser.ValidatePath("/Envelope/Body/Fault/faultactor");
        return parser.GetNodeText();
      }
    }
    return "";
  }

  /*Description: Fires when a connection is established or when attempt to connect fails. ErrorCode 0 indicates success. */
  public override void OnConnected(int statusCode, string description)
  {
    if (host != null) host.FireConnected(statusCode, description);

  }
  /*Description: Fires as the connection status changes. */
  public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
  {
    if (host != null) host.FireConnectionStatus(connectionEvent, statusCode, description);
  }
  /*Description: Fires when the remote host requests redirection to another server. */
  public override void OnRedirect(string location, bool[] accept)
  {
    if (host != null) host.FireRedirect(location, accept);

  }
  /*Description: Fires when the connection to the HTTP server is closed. */
  public override void OnDisconnected(int statusCode, string description)
  {
    base.OnDisconnected(statusCode, description);
       
    if (host != null){
        host.FireDisconnected(statusCode, description);      
    }
  }
  /*Description: Fires every time a header line comes in. */
  public override void OnHeader(string field, string value)
  {
    if (host != null) host.FireHeader(field, value);

  }
  /*Description: Fires when a header with a "Set-Cookie" field is received. */
  public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
  {
    if (host != null) host.FireSetCookie(name, value, expires, domain, path, secure);

  }
  /*Description: This event is fired when the first block of data is transferred. */
  public override void OnStartTransfer(int direction)
  {
    if (direction == 1)
      if (host != null) host.FireStartTransfer(direction);
  }
  /*Description: This event is fired each time a block of data is transferred. */
  public override void OnTransfer(int direction, long bytesTransferred, byte[] text) 
  {
    if (direction == 1)
      if (host != null) host.FireTransfer(direction, bytesTransferred, transferBuffers[direction].GetBytes(bytesTransferred));
  }
  /*Description: This event is fired when the last block of data is received (after this the component will return to its Idle state). */
  public override void OnEndTransfer(int direction)
  {
    if (direction == 1)
      if (host != null) host.FireEndTransfer(direction);
  }
  /*Description: This event is fired in case of exceptional conditions occurring during the connection, such as an incorrectly formatted server response. */
  public override void OnError(int errorCode, string description)
  {
    if (host != null) host.FireError(errorCode, description);

  }
  
  public override void OnLog(int DirectionI, string MsgI, string Log)
  {
    if (host != null) {
      host.FireLog(DirectionI, MsgI, Log);
    }
  }
 }
}

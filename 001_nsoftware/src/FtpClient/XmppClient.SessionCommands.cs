/*
 * Implements the asynchronous session steps of an XMPP client: logging in and relogging, binding a
 * resource, in-band registration, answering subscription requests, picking an auth method, and
 * closing a secured stream. It also holds a string-keyed get/set dispatcher for options. Stanzas
 * are built by string concatenation and sent through SendSessionAsync or SendBindAsync. These
 * methods share client state such as _userJid, _isSecure, _session, the two readers and the stored
 * auth settings.
 */
using ByteFlags;
using nsoftware.IPWorks.System;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
namespace FtpClient {
internal partial class XmppClient : ImapSessionBase, IFtpCommands {
    #region StateMachines

/// <summary>
/// Forwards the entry's id, name and group to LogInAsync.
/// </summary>
private async Task ConnectAsync(Buddy entry){
  await LogInAsync(entry.GetId(), entry.GetName(), entry.GetGroup());
}

private async Task SendSubscribedAsync(string jid){
  // Reducing to the bare JID drops any resource part, so both stanzas go to the account address.
  jid = CreateJid(jid).Bare;
  // The approval is sent first, then a plain presence is sent to the same bare JID.
  await SendSessionAsync("<presence to='"+jid+"' type='subscribed'/>");
  await SendSessionAsync("<presence to='"+jid+"'/>");
}

private async Task StartLoginAsync(string userName, string authorizationId){
  // Waiting on the write semaphore and releasing it at once blocks until any write holding it
  // ends, without keeping the lock during login.
  await _writeSemaphore.WaitAsync();
  _writeSemaphore.Release();
  // The old full JID is emptied before the new user name and authorization id are stored and the
  // session is cleared.
  _userJid.Full = "";
  SetUserName(userName);
  SetAuthorizationId(authorizationId);
  ClearSession();
  try {
    await PollAsync();
  }
  catch(XmppException e){
    // On an XmppException, ReadAsync runs once more before the same exception object is thrown
    // again.
    await ReadAsync();
    throw e;
  }
}

private async Task ReloginAsync(){
  // Logs in again with the stored user name and authorization id.
  await LoginAsync(GetUserName(), GetAuthorizationId());
}

private async Task CloseStreamAsync(){
  // Does nothing unless the stream is secured.
  if (_isSecure){
    // Both readers are switched off before the end tag is sent. Then the flag is cleared, and any
    // session is closed and dropped.
    _inputReader.SetActive(false);
    _secureReader.SetActive(false);
    await SendSessionAsync(StreamEndTag);
    _isSecure = false;
    if(_session != null){
      await _session.CloseAsync();
    }
    _session = null;
  }
}

private async Task BindResourceAsync(){
  string bind = "";
  string iq;
  string resource;
  iq = "<iq type='set' id='"+NextIqId()+"'>";
  bind = "";
  resource = GetResource();
  // With no resource, an empty bind element is sent, which under the XMPP bind rules lets the
  // server assign one.
  if (resource.Length>0){
    bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>"+resource+"</resource></bind>";
  }
else {
    bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
  }
  await SendBindAsync(iq+bind+"</iq>");
}

private async Task RegisterAsync(string password){
  string request;
  // The password is XML-escaped with SecurityElement.Escape before it is placed in the register
  // query.
  request = "<iq from='"+GetTag()+"' type='set' id='"+NextIqId()+"'><query xmlns='jabber:iq:register'><username>"+_userJid.User+"</username><password>"+System.Security.SecurityElement.Escape(password)+"</password></query></iq>";
  await SendBindAsync(request);
}

private async Task SetAuthMethodAsync(int version, string method){
  _version = version;
  if (StringUtil.IsBlank(method)){
    // A blank method falls back to the default name for this version, so version must be a valid
    // index into _defaultMethodNames.
    method = _defaultMethodNames[version];
  }
  _authMethod = method;
  // A pending request makes the stream be read further right away.
  if (HasPendingRequest()){
    await ReceiveStreamAsync();
  }
}

private async Task SendUnsubscribedAsync(string jid){
  // Only an unsubscribed presence is sent, addressed to the bare JID.
  await SendSessionAsync("<presence to='"+CreateJid(jid).Bare+"' type='unsubscribed'/>");
}

/// <summary>
/// Keys are checked in order. A get returns the option as a string, and a set parses the value into
/// a field. Keys with only a getter ignore sets and return "". Any unmatched key goes to
/// ReadStringAsync.
/// </summary>
private async Task<string> ConfigAsync(RequestArgs request){
  string result = "";
  if(request.Is ("MessageXML")){
    if(request.IsGet()){
      result = GetNonce();
    }
  } else if(request.Is ("ParseHTML")){
    if(request.IsGet()){
      result = (_parseHtml.ToString() ?? "");
    } else {
      _parseHtml = request.GetBool();
    }
  } else if(request.Is ("AuthorizationIdentity")){
    if(request.IsGet()){
      result = GetServer();
    } else {
      SetServer(request.GetString());
    }
  } else if(request.Is ("DefaultAuthMethods")){
    if(request.IsGet()){
      result = GetAuthIqMethods();
    } else {
      SetAuthIqMethods(request.GetString());
    }
  } else if(request.Is ("IgnorePresence")){
    if(request.IsGet()){
      result = (_ignorePresence.ToString() ?? "");
    } else {
      _ignorePresence = request.GetBool();
    }
  } else if(request.Is ("RetrieveRoster")){
    if(request.IsGet()){
      result = (_retrieveRoster.ToString() ?? "");
    } else {
      _retrieveRoster = request.GetBool();
    }
  } else if(request.Is ("UseCompression")){
    if(request.IsGet()){
      result = (_useCompression.ToString() ?? "");
    } else {
      _useCompression = request.GetBool();
    }
  } else if(request.Is ("SendSubscriptionResponse")){
    if(request.IsGet()){
      result = (_sendSubscriptionResponse.ToString() ?? "");
    } else {
      _sendSubscriptionResponse = request.GetBool();
    }
  } else if(request.Is ("FireAsMessage")){
    if(request.IsGet()){
      result = ((_fireAsMessage.Length > 0) ? StringUtil.Slice(_fireAsMessage, 1, _fireAsMessage.Length - 1) : _fireAsMessage);
    } else {
      // Wraps the list in commas, so "a,b" is stored as ",a,b," and every name is comma-bounded.
      // The getter slices off the outer characters.
      _fireAsMessage = ","+request.GetString()+",";
    }
  } else if(request.Is ("FacebookAccessToken") || request.Is ("AccessToken")){
    if(request.IsGet()){
      result = _accessToken;
    } else {
      _accessToken = request.GetString();
    }
  } else if(request.Is ("FacebookAppId") || request.Is ("ClientId")){
    if(request.IsGet()){
      result = _clientId;
    } else {
      _clientId = request.GetString();
    }
  } else if(request.Is ("EscapeNameAndGroup")){
    if(request.IsGet()){
      result = (_escapeNameAndGroup.ToString() ?? "");
    } else {
      _escapeNameAndGroup = request.GetBool();
    }
  } else if(request.Is ("Overwrite")){
    if(request.IsGet()){
      result = (_overwrite.ToString() ?? "");
    } else {
      _overwrite = request.GetBool();
    }
  } else if(request.Is ("BlockSize")){
    if(request.IsGet()){
      result = (_bufferSize.ToString() ?? "");
    } else {
      _bufferSize = request.GetInt();
    }
  } else if(request.Is ("EnableMessageDeliveryReceipts")){
    if(request.IsGet()){
      result = (_enableMessageDeliveryReceipts.ToString() ?? "");
    } else {
      _enableMessageDeliveryReceipts = request.GetBool();
    }
  } else if(request.Is ("MessageDeliveryReceiptId")){
    if(request.IsGet()){
      result = _messageDeliveryReceiptId;
    }
  } else if(request.Is ("MessageId")){
    if(request.IsGet()){
      // MessageId maps straight onto requestCounter.
      result = (requestCounter.ToString() ?? "");
    } else {
      requestCounter = request.GetInt();
    }
  } else if(request.Is ("MessageDelayTimestamp")){
    if(request.IsGet()){
      result = GetRealm();
    }
  } else {
    result = await ReadStringAsync(request);
  }
  return result;
}
#endregion

}

}

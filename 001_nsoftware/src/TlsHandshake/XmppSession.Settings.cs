/*
 * Reads or writes named session settings and drives the session's connect, reconnect and run
 * loops. A settings request that is a flag query returns the current value as a string; any other
 * request stores its parsed value and returns an empty string. Keys not matched here go on to
 * SendStanzaAsync. OpenStreamAsync sets isSecure, which RunLoopAsync requires before it runs.
 * Several methods take and at once release writeLock, which only waits for any current holder to
 * finish.
 */
using System;

#pragma warning disable 1591

namespace TlsHandshake {
 internal partial class XmppSession : TransferSession, IRemoteCommands {
  /// <summary>
  /// Three keys are read-only: MessageXML, MessageDeliveryReceiptId and MessageDelayTimestamp. A
  /// non-flag request for one of them changes nothing and returns an empty string.
  /// </summary>
  private async System.Threading.Tasks.Task<string> GetSettingAsync(ConfigEntry request) {
   if (request.KeyEquals("MessageXML")) {
    if (request.IsFlag()) {
     return GetClientId();
    }
   }
   else if (request.KeyEquals("ParseHTML")) {
    if (request.IsFlag()) {
     return parseHtml.ToString();
    }
    parseHtml = request.GetBool();
   }
   else if (request.KeyEquals("AuthorizationIdentity")) {
    if (request.IsFlag()) {
     return GetPassword();
    }
    SetPassword(request.GetValue());
   }
   else if (request.KeyEquals("DefaultAuthMethods")) {
    if (request.IsFlag()) {
     return GetDefaultAuthMethods();
    }
    SetDefaultAuthMethods(request.GetValue());
   }
   else if (request.KeyEquals("IgnorePresence")) {
    if (request.IsFlag()) {
     return ignorePresence.ToString();
    }
    ignorePresence = request.GetBool();
   }
   else if (request.KeyEquals("RetrieveRoster")) {
    if (request.IsFlag()) {
     return setAvailable.ToString();
    }
    setAvailable = request.GetBool();
   }
   else if (request.KeyEquals("UseCompression")) {
    if (request.IsFlag()) {
     return hasQueuedMessages.ToString();
    }
    hasQueuedMessages = request.GetBool();
   }
   else if (request.KeyEquals("SendSubscriptionResponse")) {
    if (request.IsFlag()) {
     return sendSubscriptionResponse.ToString();
    }
    sendSubscriptionResponse = request.GetBool();
   }
   else if (request.KeyEquals("FireAsMessage")) {
    if (request.IsFlag()) {
     // The stored value carries a comma at each end, and reading drops the leading characters
     // through StringUtil.Substring. An empty stored value is returned as it is.
     return fireAsMessage.Length > 0 ? StringUtil.Substring(fireAsMessage, 1, fireAsMessage.Length - 1) : fireAsMessage;
    }
    // Setting "a,b" stores ",a,b,", and setting an empty value stores ",,".
    fireAsMessage = "," + request.GetValue() + ",";
   }
   else if (request.KeyEquals("FacebookAccessToken") || request.KeyEquals("AccessToken")) {
    if (request.IsFlag()) {
     return accessToken;
    }
    accessToken = request.GetValue();
   }
   else if (request.KeyEquals("FacebookAppId") || request.KeyEquals("ClientId")) {
    if (request.IsFlag()) {
     return clientId;
    }
    clientId = request.GetValue();
   }
   else if (request.KeyEquals("EscapeNameAndGroup")) {
    if (request.IsFlag()) {
     return escapeNameAndGroup.ToString();
    }
    escapeNameAndGroup = request.GetBool();
   }
   else if (request.KeyEquals("Overwrite")) {
    if (request.IsFlag()) {
     return overwrite.ToString();
    }
    overwrite = request.GetBool();
   }
   else if (request.KeyEquals("BlockSize")) {
    if (request.IsFlag()) {
     return bufferSize.ToString();
    }
    // The value is parsed by GetInt and stored without a range check.
    bufferSize = request.GetInt();
   }
   else if (request.KeyEquals("EnableMessageDeliveryReceipts")) {
    if (request.IsFlag()) {
     return enableDeliveryReceipts.ToString();
    }
    enableDeliveryReceipts = request.GetBool();
   }
   else if (request.KeyEquals("MessageDeliveryReceiptId")) {
    if (request.IsFlag()) {
     return lastMessage;
    }
   }
   else if (request.KeyEquals("MessageId")) {
    if (request.IsFlag()) {
     return iqCounter.ToString();
    }
    iqCounter = request.GetInt();
   }
   else if (request.KeyEquals("MessageDelayTimestamp")) {
    if (request.IsFlag()) {
     return GetServerKey();
    }
   }
   else {
    // Its result is returned directly for every unmatched key.
    return await SendStanzaAsync(request).ConfigureAwait(false);
   }
   // Every branch that stores a value ends here with an empty string.
   return "";
  }

  private async System.Threading.Tasks.Task SendStateAsync() {
   await SendCredentialsAsync(GetUserName(), GetProxyUser()).ConfigureAwait(false);
  }

  private async System.Threading.Tasks.Task ReconnectAsync(string identity, string resource) {
   await writeLock.WaitAsync();
   writeLock.Release();
   // The resource is cleared before the new identity and resource are stored, so negotiation
   // starts from these values.
   jid.Resource = "";
   SetUserName(identity);
   SetProxyUser(resource);
   RecordActivity();
   try {
    await NegotiateCompressionAsync().ConfigureAwait(false);
   }
   catch (MailException rethrowError) {
    await CloseAsync4().ConfigureAwait(false);
    throw rethrowError;
   }
  }

  private async System.Threading.Tasks.Task RunLoopAsync() {
   await writeLock.WaitAsync();
   writeLock.Release();
   // Nothing runs unless OpenStreamAsync has set isSecure and the connection is still up.
   if (isSecure && IsConnected()) {
    try {
     RecordActivity();
     DetachRosterItems();
     await SetSessionReady(false).ConfigureAwait(false);
     await RequestRosterAsync2().ConfigureAwait(false);
    }
    finally {
     // This runs even if a roster step throws, then keeps calling StartAsync until the connection
     // drops. After that, LastActivityTicks is reset to zero.
     await NegotiateFeaturesAsync().ConfigureAwait(false);
     while (IsConnected()) {
      await StartAsync().ConfigureAwait(false);
     }
     LastActivityTicks = 0;
    }
   }
  }

  private async System.Threading.Tasks.Task ReceiveLoopAsync() {
   DetachRosterItems();
   await ReadFeaturesAsync().ConfigureAwait(false);
  }

  private async System.Threading.Tasks.Task OpenStreamAsync() {
   string header = "<?xml version='1.0'?><stream:stream to='" + GetServerName2() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
   await AcknowledgeAsync(header).ConfigureAwait(false);
   isSecure = true;
   // The loop keeps calling StartAsync until isCompressed and featuresReceived are both true. It
   // has no timeout.
   while (!isCompressed || !featuresReceived) {
    await StartAsync().ConfigureAwait(false);
   }
  }

  private async System.Threading.Tasks.Task RemoveRosterItemAsync(string contact) {
   // A presence probe goes to the contact's bare JID, built by CreateJid.
   await AcknowledgeAsync("<presence type='probe' to='" + CreateJid(contact).BareJid + "'/>").ConfigureAwait(false);
  }
 }
}

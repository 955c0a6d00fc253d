/*
 * Handles named configuration settings for the IMAP client. ProcessOptionAsync matches the entry's
 * key one case at a time: when the entry is a flag (a query) it returns the current value as text,
 * and otherwise it stores the new value and returns an empty string. Some keys trigger protocol
 * work instead of storing a field, such as sending raw text, issuing a command or closing. Keys
 * not matched here go first to resultSink and then to ReadResponseAsync. The private helpers run
 * FetchMessageAsync stages, and CheckExtensionsAsync can send an ID command and abort when
 * clientId contains "gmail" but X-GM-EXT-1 is not reported.
 */
using System.Threading.Tasks;

namespace TlsHandshake {

internal partial class ImapClient : TransferSession, IMailSession {

  /// <summary>
  /// Most branches follow one pattern: IsFlag() selects a read, which formats the stored value with
  /// ToString(), so booleans come back as "True" or "False". A write parses the entry with GetBool,
  /// GetInt, GetLong, GetValue or GetRawValue and returns "". Branches are tested in order, and the
  /// first match wins.
  /// </summary>
  public async Task<string> ProcessOptionAsync(ConfigEntry entry) {
    if (entry.KeyEquals("AlwaysReturnUIDs")) {
      if (entry.IsFlag()) {
        return isDraft.ToString();
      }
      isDraft = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("PrivateSimpleSearch")) {
      if (entry.IsFlag()) {
        // Reading this key returns a line from ReadLineAsync2 rather than a stored field, while a
        // write is accepted and does nothing.
        return await ReadLineAsync2().ConfigureAwait(false);
      }
      return "";
    }
    if (entry.KeyEquals("FetchOption")) {
      if (entry.IsFlag()) {
        return fetchItems;
      }
      fetchItems = entry.GetValue();
      return "";
    }
    if (entry.KeyEquals("EnableIMAPIDLE")) {
      if (entry.IsFlag()) {
        return isSelected.ToString();
      }
      isSelected = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("MessagePartLimit")) {
      if (entry.IsFlag()) {
        return recipientIndex.ToString();
      }
      recipientIndex = entry.GetInt();
      return "";
    }
    if (entry.KeyEquals("MessageInfoLimit")) {
      if (entry.IsFlag()) {
        return mailboxIndex.ToString();
      }
      mailboxIndex = entry.GetInt();
      return "";
    }
    if (entry.KeyEquals("MailboxLimit")) {
      if (entry.IsFlag()) {
        return itemIndex.ToString();
      }
      itemIndex = entry.GetInt();
      return "";
    }
    if (entry.KeyEquals("HeaderLimit")) {
      if (entry.IsFlag()) {
        return selectedIndex.ToString();
      }
      selectedIndex = entry.GetInt();
      return "";
    }
    if (entry.KeyEquals("IgnoreEmptyHeaderFields")) {
      if (entry.IsFlag()) {
        return flagSeen.ToString();
      }
      flagSeen = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("AuthorizationIdentity")) {
      if (entry.IsFlag()) {
        // The null-coalescing operator makes an unset mailboxName read back as an empty string.
        return mailboxName ?? "";
      }
      mailboxName = entry.GetValue();
      return "";
    }
    if (entry.KeyEquals("AutoDecodeText")) {
      if (entry.IsFlag()) {
        return isCompleted.ToString();
      }
      isCompleted = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("AutoDecodeHeaders")) {
      if (entry.IsFlag()) {
        // Unlike most keys, this one reads and writes through IsEnvelopeEnabled and
        // SetEnvelopeEnabled instead of a field.
        return IsEnvelopeEnabled().ToString();
      }
      SetEnvelopeEnabled(entry.GetBool());
      return "";
    }
    if (entry.KeyEquals("FetchAfterSearch") || entry.KeyEquals("RetrieveAfterSearch")) {
      if (entry.IsFlag()) {
        // isFlagged holds the opposite of the option. For example, setting False stores true, and
        // a later read negates it back to "False".
        return (!isFlagged).ToString();
      }
      isFlagged = !entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("MessageSizeLong")) {
      if (entry.IsFlag()) {
        return bodySize.ToString();
      }
      bodySize = entry.GetLong();
      return "";
    }
    if (entry.KeyEquals("FetchMessageMIMEPartHeaders")) {
      if (entry.IsFlag()) {
        return "";
      }
      // A write sends the raw value through SendRawAsync and then returns the sender field instead
      // of an empty string, while a read returns empty.
      await SendRawAsync(entry.GetRawValue()).ConfigureAwait(false);
      return sender;
    }
    if (entry.KeyEquals("UTF7MailboxNames")) {
      if (entry.IsFlag()) {
        return isBusy.ToString();
      }
      isBusy = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("AppendToMailboxDateTime")) {
      if (entry.IsFlag()) {
        return commandText2;
      }
      commandText2 = entry.GetValue();
      return "";
    }
    // This key is read-only because IsFlag is part of the match, so a write to Capabilities falls
    // through to the handlers at the end.
    if (entry.KeyEquals("Capabilities") && entry.IsFlag()) {
      // While headerName is empty, CheckExistsAsync runs before the value is returned. Once it is
      // non-empty, the stored text is returned without that call.
      if (headerName.Length == 0) {
        await CheckExistsAsync("TEST").ConfigureAwait(false);
      }
      return headerName;
    }
    if (entry.KeyEquals("UseAttachmentNameParam")) {
      if (entry.IsFlag()) {
        return isAnswered.ToString();
      }
      isAnswered = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("UseMove")) {
      if (entry.IsFlag()) {
        return isExpunged.ToString();
      }
      isExpunged = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("AuthMechanism")) {
      if (entry.IsFlag()) {
        // Reads and writes go through GetTimeout6 and SetTimeout7, and the value is parsed as an
        // integer.
        return GetTimeout6().ToString();
      }
      SetTimeout7(entry.GetInt());
      return "";
    }
    if (entry.KeyEquals("IncludeHeaders")) {
      if (entry.IsFlag()) {
        return isIdle.ToString();
      }
      isIdle = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("FetchTextAndHeaders") || entry.KeyEquals("RetrieveTextAndHeaders")) {
      if (entry.IsFlag()) {
        return isEnabled.ToString();
      }
      isEnabled = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("SendIDCommand")) {
      if (entry.IsFlag()) {
        return isDisconnected.ToString();
      }
      isDisconnected = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("CharsetAlias")) {
      if (entry.IsFlag()) {
        // Reads serialize the stored pairs with BuildKeyValueString, and writes parse the text
        // with ParseKeyValuePairs.
        return BuildKeyValueString();
      }
      ParseKeyValuePairs(entry.GetValue());
      return "";
    }
    if (entry.KeyEquals("FetchMessageInfoResp")) {
      if (entry.IsFlag()) {
        return GetCurrentTag();
      }
      // A write sends the value through SendCommandAsync3, and a read returns GetCurrentTag()
      // rather than a stored setting.
      await SendCommandAsync3(entry.GetValue()).ConfigureAwait(false);
      return "";
    }
    if (entry.KeyEquals("MessageHeadersStringFolded")) {
      if (entry.IsFlag()) {
        return useTls ? "True" : "False";
      }
      useTls = entry.GetBool();
      return "";
    }
    if (entry.KeyEquals("IsIDLING") && entry.IsFlag()) {
      // This reads True only when IsConnected3 reports a connection and connectionState is
      // PhaseWrite or PhaseParse. Any other state, or no connection, reads False.
      if (IsConnected3() && (connectionState == PhaseWrite || connectionState == PhaseParse)) {
        return "True";
      }
      return "False";
    }
    // Writes go through SetProfile with the raw value, while reads return clientId, which
    // CheckExtensionsAsync also inspects.
    if (entry.KeyEquals("Profile")) {
      if (entry.IsFlag()) {
        return clientId;
      }
      SetProfile(entry.GetRawValue());
      return "";
    }
    if (entry.KeyEquals("GmailMessageLabels")) {
      if (entry.IsFlag()) {
        return loginUser;
      }
      loginUser = entry.GetRawValue();
      return "";
    }
    if (entry.KeyEquals("GmailMessageId")) {
      if (entry.IsFlag()) {
        return capabilities;
      }
      capabilities = entry.GetRawValue();
      return "";
    }
    if (entry.KeyEquals("GmailMessageThreadId")) {
      if (entry.IsFlag()) {
        return namespacePrefix;
      }
      namespacePrefix = entry.GetRawValue();
      return "";
    }
    if (entry.KeyEquals("GmailSearchCriteriaString")) {
      if (entry.IsFlag()) {
        return gmailRawQuery;
      }
      gmailRawQuery = entry.GetRawValue();
      return "";
    }
    if (entry.KeyEquals("GmailSearchCriteriaId")) {
      if (entry.IsFlag()) {
        return authMethod;
      }
      authMethod = entry.GetRawValue();
      return "";
    }
    if (entry.KeyEquals("GmailSearchCriteriaThreadId")) {
      if (entry.IsFlag()) {
        return authToken;
      }
      authToken = entry.GetRawValue();
      return "";
    }
    if (entry.KeyEquals("GmailSearchCriteriaLabels")) {
      if (entry.IsFlag()) {
        return certificate;
      }
      certificate = entry.GetRawValue();
      return "";
    }
    // A read of GmailResetMessageLabels runs ExpungeAsync2, a write of GmailAddMessageLabels runs
    // DeleteFolderAsync with the raw value, and a read of GmailUnsetMessageLabels runs
    // CloseAsync3. Each of these returns an empty string.
    if (entry.KeyEquals("GmailResetMessageLabels") && entry.IsFlag()) {
      await ExpungeAsync2().ConfigureAwait(false);
      return "";
    }
    if (entry.KeyEquals("GmailAddMessageLabels") && !entry.IsFlag()) {
      await DeleteFolderAsync(entry.GetRawValue()).ConfigureAwait(false);
      return "";
    }
    if (entry.KeyEquals("GmailUnsetMessageLabels") && entry.IsFlag()) {
      await CloseAsync3().ConfigureAwait(false);
      return "";
    }
    if (entry.KeyEquals("GmailId") && entry.IsFlag()) {
      // These per-item reads use GetIndex to pick an element of toList, which is cast to
      // RecordEntry, so an element of another type makes the cast throw.
      return ((RecordEntry)toList[entry.GetIndex()]).GetComment();
    }
    if (entry.KeyEquals("GmailLabels") && entry.IsFlag()) {
      return ((RecordEntry)toList[entry.GetIndex()]).GetExtra();
    }
    if (entry.KeyEquals("GmailThreadId") && entry.IsFlag()) {
      return ((RecordEntry)toList[entry.GetIndex()]).GetReference();
    }
    // Unmatched keys, including writes to read-only keys, go to resultSink when its CanHandle
    // accepts them, and otherwise to ReadResponseAsync, whose result is returned unchanged.
    if (resultSink.CanHandle(entry)) {
      return await resultSink.ProcessOptionAsync(entry).ConfigureAwait(false);
    }
    return await ReadResponseAsync(entry).ConfigureAwait(false);
  }

  /// <summary>
  /// Runs stage 2 of FetchMessageAsync first. The ID command is sent only when isDisconnected (the
  /// SendIDCommand option) is set and CheckExistsAsync also reports ID.
  /// </summary>
  private async Task CheckExtensionsAsync() {
    await FetchMessageAsync(2).ConfigureAwait(false);
    bool sendId = isDisconnected;
    if (sendId) {
      sendId = await CheckExistsAsync("ID").ConfigureAwait(false);
    }
    if (sendId) {
      string id = "ID (\"name\" \"IPWorksIMAP\")";
      await SetClientIdAsync(id).ConfigureAwait(false);
    }
    // string.Contains is ordinal and case-sensitive, so only a lowercase "gmail" in clientId
    // triggers the check. Without X-GM-EXT-1, CloseAsync4 runs before MailException is thrown, so
    // the caller sees the error after the connection is already closed.
    bool unsupported = clientId.Contains("gmail");
    if (unsupported) {
      unsupported = !await CheckExistsAsync("X-GM-EXT-1").ConfigureAwait(false);
    }
    if (unsupported) {
      await CloseAsync4().ConfigureAwait(false);
      throw new MailException(BufferLimit, "Gmail extensions are not supported: Connection aborted.");
    }
  }

  /// <summary>
  /// These wrappers each run one FetchMessageAsync stage: StageIdle, stage 6 and StageQuota.
  /// </summary>
  private async Task RunIdleStageAsync() {
    await FetchMessageAsync(StageIdle).ConfigureAwait(false);
  }

  private async Task RunStageSixAsync() {
    await FetchMessageAsync(6).ConfigureAwait(false);
  }

  private async Task RunQuotaStageAsync() {
    await FetchMessageAsync(StageQuota).ConfigureAwait(false);
  }
}

}

/*
 * Maps named configuration settings onto fields and calls of the ImapClient, and runs the steps
 * that follow a connection. ConfigAsync matches the request's name against a fixed chain of
 * settings: a query returns the current value as a string, and a set stores the parsed value or
 * passes it to a helper. Names that match no branch go to ExecuteFetchAsync. OnConnectedAsync and
 * the RunMode wrappers all work through FetchSummaryAsync, each passing its own mode.
 */
namespace FtpClient {
  using System.Runtime;
  using System.Runtime.InteropServices;
  using System.Security;
  using System;
  using System.Text;
  using System.Resources;
  using System.Threading.Tasks;

  internal partial class ImapClient : ImapSessionBase {
    /// <summary>
    /// Answers a query with the setting's current value. A set ends at the shared return of ""
    /// unless its branch returns earlier. Branches guarded by IsQuery() or !IsQuery() match only in
    /// that form, so the other form goes on down the chain and reaches ExecuteFetchAsync.
    /// </summary>
    public async Task<string> ConfigAsync(CommandRequest request) {
      if (request.IsNamed("AlwaysReturnUIDs")) {
        if (request.IsQuery()) {
          // A set stores into the same field that the query reads, so a later query returns the
          // value just set.
          return isDeleted.ToString() ?? "";
        }

        isDeleted = request.GetBool();
      } else if (request.IsNamed("PrivateSimpleSearch")) {
        if (request.IsQuery()) {
          // Only the query form does anything here: it returns the next line from ReadLineAsync. A
          // set returns "".
          return await ReadLineAsync();
        }
      } else if (request.IsNamed("FetchOption")) {
        if (request.IsQuery()) {
          return fetchItems;
        }

        fetchItems = request.GetString();
      } else if (request.IsNamed("EnableIMAPIDLE")) {
        if (request.IsQuery()) {
          return isSelected.ToString() ?? "";
        }

        isSelected = request.GetBool();
      } else if (request.IsNamed("MessagePartLimit")) {
        if (request.IsQuery()) {
          return lowestUid.ToString() ?? "";
        }

        lowestUid = request.GetInt();
      } else if (request.IsNamed("MessageInfoLimit")) {
        if (request.IsQuery()) {
          return highestUid.ToString() ?? "";
        }

        highestUid = request.GetInt();
      } else if (request.IsNamed("MailboxLimit")) {
        if (request.IsQuery()) {
          return lastUid.ToString() ?? "";
        }

        lastUid = request.GetInt();
      } else if (request.IsNamed("HeaderLimit")) {
        if (request.IsQuery()) {
          return currentIndex.ToString() ?? "";
        }

        currentIndex = request.GetInt();
      } else if (request.IsNamed("IgnoreEmptyHeaderFields")) {
        if (request.IsQuery()) {
          return isChanged.ToString() ?? "";
        }

        isChanged = request.GetBool();
      } else if (request.IsNamed("AuthorizationIdentity")) {
        if (request.IsQuery()) {
          return statusText ?? "";
        }

        statusText = request.GetString();
      } else if (request.IsNamed("AutoDecodeText")) {
        if (request.IsQuery()) {
          return isNotified.ToString() ?? "";
        }

        isNotified = request.GetBool();
      } else if (request.IsNamed("AutoDecodeHeaders")) {
        if (request.IsQuery()) {
          return IsEnabled().ToString() ?? "";
        }

        SetEnabled(request.GetBool());
      } else if (request.IsNamed("FetchAfterSearch") || request.IsNamed("RetrieveAfterSearch")) {
        if (request.IsQuery()) {
          // The field holds the inverse of the setting. Setting True stores false in isDraft, and
          // the query negates it again to give "True", so the value round-trips unchanged.
          return (!isDraft).ToString() ?? "";
        }

        isDraft = !request.GetBool();
      } else if (request.IsNamed("MessageSizeLong")) {
        if (request.IsQuery()) {
          return byteCount2.ToString() ?? "";
        }

        byteCount2 = request.GetLong();
      } else if (request.IsNamed("FetchMessageMIMEPartHeaders")) {
        if (request.IsQuery()) {
          // Query returns "" here.
          return "";
        }

        // A set passes the raw value to MoveAsync and then returns authMechanism instead of "".
        await MoveAsync(request.GetValue());
        return authMechanism;
      } else if (request.IsNamed("UTF7MailboxNames")) {
        if (request.IsQuery()) {
          return isConnected.ToString() ?? "";
        }

        isConnected = request.GetBool();
      } else if (request.IsNamed("AppendToMailboxDateTime")) {
        if (request.IsQuery()) {
          return hostName;
        }

        hostName = request.GetString();
      } else if (request.IsNamed("Capabilities") && request.IsQuery()) {
        // When namespaceRoot is empty, ValidateNameAsync("TEST") is awaited and its result
        // discarded. namespaceRoot is then returned as it stands, so each query repeats the call
        // for as long as the value stays empty.
        if (namespaceRoot.Length == 0) {
          _ = await ValidateNameAsync("TEST");
        }

        return namespaceRoot;
      } else if (request.IsNamed("UseAttachmentNameParam")) {
        if (request.IsQuery()) {
          return isIdleActive.ToString() ?? "";
        }

        isIdleActive = request.GetBool();
      } else if (request.IsNamed("UseMove")) {
        if (request.IsQuery()) {
          return isLoggedOut.ToString() ?? "";
        }

        isLoggedOut = request.GetBool();
      } else if (request.IsNamed("AuthMechanism")) {
        if (request.IsQuery()) {
          // Query and set go through separate members: GetAuthMechanismCode reads the value, and a
          // set hands the integer to HandleStatusChange.
          return GetAuthMechanismCode().ToString() ?? "";
        }

        HandleStatusChange(request.GetInt());
      } else if (request.IsNamed("IncludeHeaders")) {
        if (request.IsQuery()) {
          return isSubscribed.ToString() ?? "";
        }

        isSubscribed = request.GetBool();
      } else if (request.IsNamed("FetchTextAndHeaders") || request.IsNamed("RetrieveTextAndHeaders")) {
        if (request.IsQuery()) {
          return isRenamed.ToString() ?? "";
        }

        isRenamed = request.GetBool();
      } else if (request.IsNamed("SendIDCommand")) {
        if (request.IsQuery()) {
          return isCreated.ToString() ?? "";
        }

        isCreated = request.GetBool();
      } else if (request.IsNamed("CharsetAlias")) {
        if (request.IsQuery()) {
          // Query builds the string with BuildParameterString, and a set goes to
          // ParseExtraParameters; no field is read or written directly in this branch.
          return BuildParameterString();
        }

        ParseExtraParameters(request.GetString());
      } else if (request.IsNamed("FetchMessageInfoResp")) {
        if (request.IsQuery()) {
          return GetCommandTag();
        }

        await SendCommandAsync3(request.GetString());
      } else if (request.IsNamed("MessageHeadersStringFolded")) {
        if (request.IsQuery()) {
          // Literal strings are returned rather than ToString(), so the text is always exactly
          // "True" or "False".
          return isHtmlMode ? "True" : "False";
        }

        isHtmlMode = request.GetBool();
      } else if (request.IsNamed("IsIDLING") && request.IsQuery()) {
        // "True" needs two things: CanIdle() must succeed and connectionState must equal PartMixed
        // or PartAlternative. Every other case reaches the "False" below.
        if (CanIdle()) {
          if (connectionState == PartMixed || connectionState == PartAlternative) {
            return "True";
          }
        }

        return "False";
      } else if (request.IsNamed("Profile")) {
        if (request.IsQuery()) {
          return profile;
        }

        SetProfile(request.GetValue());
      } else if (request.IsNamed("GmailMessageLabels")) {
        if (request.IsQuery()) {
          return fetchResult;
        }

        fetchResult = request.GetValue();
      } else if (request.IsNamed("GmailMessageId")) {
        if (request.IsQuery()) {
          return authorizationId;
        }

        authorizationId = request.GetValue();
      } else if (request.IsNamed("GmailMessageThreadId")) {
        if (request.IsQuery()) {
          return messageReference;
        }

        messageReference = request.GetValue();
      } else if (request.IsNamed("GmailSearchCriteriaString")) {
        if (request.IsQuery()) {
          return gmailRaw;
        }

        gmailRaw = request.GetValue();
      } else if (request.IsNamed("GmailSearchCriteriaId")) {
        if (request.IsQuery()) {
          return gmailMessageId;
        }

        gmailMessageId = request.GetValue();
      } else if (request.IsNamed("GmailSearchCriteriaThreadId")) {
        if (request.IsQuery()) {
          return gmailThreadId;
        }

        gmailThreadId = request.GetValue();
      } else if (request.IsNamed("GmailSearchCriteriaLabels")) {
        if (request.IsQuery()) {
          return bodyStructureText;
        }

        bodyStructureText = request.GetValue();
      } else if (request.IsNamed("GmailResetMessageLabels") && request.IsQuery()) {
        // The next three labels only trigger calls, and each ends at the shared "". Reset and
        // Unset act only on a query, and Add acts only on a set, taking the value.
        await SyncAsync();
      } else if (request.IsNamed("GmailAddMessageLabels") && !request.IsQuery()) {
        await SelectAsync2(request.GetValue());
      } else if (request.IsNamed("GmailUnsetMessageLabels") && request.IsQuery()) {
        await DisconnectAsync2();
      } else if (request.IsNamed("GmailId") && request.IsQuery()) {
        // GetIndex picks an element of bcc, which is cast to ConnectionDetails. An element of
        // another type makes the cast throw. GmailId reads GetOption1, GmailLabels GetOption3 and
        // GmailThreadId GetOption2.
        return ((ConnectionDetails)bcc[request.GetIndex()]).GetOption1();
      } else if (request.IsNamed("GmailLabels") && request.IsQuery()) {
        return ((ConnectionDetails)bcc[request.GetIndex()]).GetOption3();
      } else if (request.IsNamed("GmailThreadId") && request.IsQuery()) {
        return ((ConnectionDetails)bcc[request.GetIndex()]).GetOption2();
      } else {
        // Any name not matched above, and any matched name used in a form its branch does not
        // accept, is handed here. Its result comes back as is.
        return await ExecuteFetchAsync(request);
      }

      return "";
    }

    /// <summary>
    /// Runs mode 2 of FetchSummaryAsync first. The ID command is sent only when isCreated is true,
    /// and because &amp;&amp; short-circuits, ValidateNameAsync("ID") is not called when isCreated
    /// is false.
    /// </summary>
    protected async Task OnConnectedAsync() {
      await FetchSummaryAsync(2);
      if (isCreated && await ValidateNameAsync("ID")) {
        string idCommand = "ID (\"name\" \"IPWorksIMAP\")";
        await SetFlagsAsync(idCommand);
      }

      // The check is a case-sensitive Contains on profile. A profile containing "gmail" requires
      // "X-GM-EXT-1" to validate; if it does not, StartTlsAsync is awaited before the
      // ProtocolException is thrown with SearchLimitCode.
      if (profile.Contains("gmail")) {
        if (!await ValidateNameAsync("X-GM-EXT-1")) {
          await StartTlsAsync();
          throw new ProtocolException(SearchLimitCode, "Gmail extensions are not supported: Connection aborted.");
        }
      }
    }

    /// <summary>
    /// Each RunMode wrapper calls FetchSummaryAsync with one fixed mode, a named constant or a
    /// literal.
    /// </summary>
    internal async Task RunModeMoveAsync() {
      await FetchSummaryAsync(ModeMove);
    }

    internal async Task RunModeSixAsync() {
      await FetchSummaryAsync(6);
    }

    internal async Task RunModeUidAsync() {
      await FetchSummaryAsync(ModeUid);
    }

    internal async Task RunModeSevenAsync() {
      await FetchSummaryAsync(7);
    }

    /// <summary>
    /// subject is assigned before FetchSummaryAsync(ModeSetFlags) runs, so anything that call reads
    /// from subject sees the new value.
    /// </summary>
    private async Task SetFlagsModeAsync(string value) {
      subject = value;
      await FetchSummaryAsync(ModeSetFlags);
    }
  }
}
